// The host's part of Unity: builds the range scene in code as the editor's scene holds it, out of the
// project's own classes with their fields set (art is blank), and sends the player's input to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Group = GameMode.GroupPart;

/// <summary>
/// Builds the range scene's object tree from the project's components, wires them to GameMode and
/// TouchPadWeapon, then steps frames and sends pointer events to objects found by name. Find,
/// Click, Drag and Show only work once Load has built the objects they look up.
/// </summary>
public static class RangeScene
{
    // partList and partItemList: index 0 takes every part off.
    static readonly (Group group, int id)[] parts =
    {
        (Group.none, 0), (Group.laser, 0), (Group.laser, 1), (Group.laser, 2), (Group.laser, 3), (Group.magazine, 0),
        (Group.silencer, 0), (Group.silencer, 1), (Group.scope, 0), (Group.scope, 1)
    };

    /// <summary>
    /// Sets up shared settings, builds every object under an inactive Range root, wires the fields
    /// between them, activates the root last and returns the GameMode.
    /// </summary>
    public static GameMode Load(int weapon)
    {
        SceneManager.LoadSceneAsync(1);
        // Wait(0) still advances one frame, because Wait always runs at least one, so the scene
        // switch above gets a frame before building starts.
        Wait(0);
        // Setting.Awake runs inside AddComponent, because this new object is active, and it sets
        // Inst. A later Load therefore keeps that Setting with its lock entries and only updates
        // choose below.
        if (Setting.Inst == null)
        {
            // Left by the menu scene: the settings and the ad service.
            var setting = new GameObject("Setting").AddComponent<Setting>();
            setting.gb = ScriptableObject.CreateInstance<GameBase>();
            setting.db = ScriptableObject.CreateInstance<DataBase>();
            // Part button 9, which the parts table maps to scope 1, gets cost -1, which
            // VButtonLock treats as unlocked by an ad. Camo button 2 costs 100 coins.
            setting.db.lockList.Add(new DataBase.ItemLock("part", 9, -1));
            setting.db.lockList.Add(new DataBase.ItemLock("camo", 2, 100));
            new GameObject("Ads").AddComponent<AdmobController>();
        }
        Setting.Inst.gb.choose = weapon;

        var scene = new GameObject("Range");
        // The root stays inactive until the end, so under Unity's rules no added component gets
        // Awake or OnEnable before its fields are set. VButtonLock.OnEnable, for instance, needs
        // lockObj.
        scene.SetActive(false);
        var root = scene.transform;

        var weapons = Obj("Weapons", root).transform;
        var pivot = Obj("pivot", weapons).transform;
        // The pistol gets 12 ammo and ammoPlus 20, with lasers 0 and 1. The rifle gets 30 and 45,
        // with lasers 2 and 3 and both silencers and scopes. Only the odd laser ids, 1 and 3,
        // carry a light.
        var pistol = MakeWeapon("pistol", pivot, Weapon.TypeWeapon.pistol, 12, 20, (Group.laser, 0), (Group.laser, 1),
            (Group.magazine, 0), (Group.silencer, 0), (Group.scope, 0));
        var rifle = MakeWeapon("rifle", pivot, Weapon.TypeWeapon.rifl, 30, 45, (Group.laser, 2), (Group.laser, 3),
            (Group.magazine, 0), (Group.silencer, 0), (Group.silencer, 1), (Group.scope, 0), (Group.scope, 1));
        rifle.aimCanvasObj = Obj("aim_canvas", rifle.transform, active: false);

        var mainCam = Add<Camera>("Main Camera", root, 0, 0, -3);
        mainCam.gameObject.tag = "MainCamera";
        var twirl = mainCam.gameObject.AddComponent<Twirl>();
        twirl.enabled = false;
        var weaponCam = Add<Camera>("Weapon Camera", root, 0, 1, -2);
        var crosshair = Add<SpriteRenderer>("crosshair", Obj("aim", root, 0, 1, 0).transform);
        var laserPoint = Obj("laser_point", crosshair.transform, active: false).transform;

        // Targets on rails before a back wall; rings nearer the centre stand out further.
        Add<BoxCollider>("wall", root, 0, 0, 30).size = new Vector3(60, 30, 1);
        var rails = new List<VStateAnimator>();
        var lamps = new List<MeshRenderer>();
        var sides = new[] { "target_left", "target_mid", "target_right" };
        for (int i = 0; i < 3; i++)
        {
            // The rails stand at x = -3, 0 and 3 ((i - 1) * 3), 1 up and 25 deep, which is five in
            // front of the wall at z 30.
            rails.Add(StateAnimator("target_rail_" + i, root, (i - 1) * 3, 1, 25));
            var target = StateAnimator(sides[i], rails[i].transform).transform;
            for (int ring = 10; ring >= 7; ring--)
            {
                var box = Add<BoxCollider>(ring.ToString(), target);
                box.gameObject.tag = "target";
                // Ring r is (11 - r) * 0.4 square and (r - 6) * 0.2 deep. Ring 10 is 0.4 wide and
                // 0.8 deep, and ring 7 is 1.6 wide and 0.2 deep. Each box is tagged target and
                // named by its ring number.
                box.size = new Vector3((11 - ring) * 0.4f, (11 - ring) * 0.4f, (ring - 6) * 0.2f);
            }
            var lamp = Add<MeshRenderer>("lamp", target, 0, 0.6f);
            lamp.material = new Material { name = "lamp" };
            lamp.gameObject.AddComponent<Light>();
            lamps.Add(lamp);
        }
        // This state animator, named target, has no rings. The static VStateAnimator helpers match
        // names exactly, so calls for target reach only this one and not target_left, target_mid
        // or target_right.
        StateAnimator("target", root);

        var prefabs = Obj("prefabs", root, active: false).transform;
        var shell = Add<Rigidbody>("shell", prefabs).transform;
        Obj("shell_handgun_2", shell, active: false);
        Obj("shell_rifle_2", shell, active: false);
        var decal = Obj("decal", prefabs);
        var decalBig = Obj("decal_big", prefabs);
        decal.tag = decalBig.tag = "decal";

        var hud = Obj("HUD", root).transform;
        Button("shot", hud);
        Button("reload_edit", hud);
        // Each of these buttons has two state children. VButton shows the child at the index its
        // state holds, so state 1 shows laser_on.
        Button("laser", hud, 0, "laser_off", "laser_on");
        Button("light", hud, 0, "light_off", "light_on");
        Button("ads_game", hud);
        Label("coin", hud);
        Label("ammo_edit", hud);

        var editCanvas = Add<CanvasGroup>("edit_canvas", root);
        // The edit-mode touch pad orbits the main camera around Weapons, shifted 0.8 along x while
        // its offset is on.
        var touchPad = Add<TouchPad>("touch_pad", editCanvas.transform);
        touchPad.gameObject.AddComponent<Image>();
        touchPad.camTrans = mainCam.transform;
        touchPad.targetTrans = weapons;
        touchPad.offsetV3 = new Vector3(0.8f, 0, 0);
        Button("back_gamemode", editCanvas.transform);
        Button("show_edit", editCanvas.transform);
        Button("show_camo", editCanvas.transform);
        Button("mode_fire", editCanvas.transform);
        var partPanel = Panel("parts", editCanvas.transform);
        Button("hide_edit", partPanel);
        var camoPanel = Panel("camo", editCanvas.transform);
        Button("hide_camo", camoPanel);

        var fireCanvas = Add<CanvasGroup>("fire_canvas", root);
        var touchPadWeapon = Add<TouchPadWeapon>("touch_pad_weapon", fireCanvas.transform);
        touchPadWeapon.gameObject.AddComponent<Image>();
        // The fire-mode touch pad starts off, so until something activates it Send logs that it
        // can't be touched.
        touchPadWeapon.gameObject.SetActive(false);
        Button("mode_edit", fireCanvas.transform);
        Button("aim", fireCanvas.transform, 0, "aim_off", "aim_on");
        Button("target_setting", fireCanvas.transform);
        var targetPanel = Panel("target_setting", fireCanvas.transform);
        Button("back_target_setting", targetPanel);
        for (int i = 0; i < 3; i++) Button("target_mode", targetPanel, i);

        var popup = Add<VAdsPopup>("ads_popup", root);
        // The popup starts hidden. VAdsPopup.Init finds it while inactive and shows type object 0,
        // 1 or 2.
        popup.gameObject.SetActive(false);
        for (int i = 0; i < 3; i++) popup.typeObjList.Add(Obj("type_" + i, popup.transform));
        popup.rewardText = Add<Text>("ads_reward", popup.transform);
        popup.costText = Add<Text>("ads_cost", popup.transform);
        popup.coinText = Add<Text>("ads_coin", popup.transform);
        Button("ads_ok", popup.transform);
        Button("ads_cancel", popup.transform);

        var game = Add<GameMode>("GameMode", root);
        game.touchPad = touchPad;
        game.touchPadWeapon = touchPadWeapon;
        game.weaponList.AddRange(new[] { pistol, rifle });
        for (int i = 0; i < parts.Length; i++)
        {
            // partList and partItemList share index i, and the button id is i as well. For
            // example, i = 9 gives button part_9 for scope 1, the part the lock list ties to an
            // ad.
            game.partList.Add(new GameMode.Part { groupPart = parts[i].group, id = parts[i].id, enName = parts[i].group + " " + parts[i].id });
            game.partItemList.Add(Item("part", i, partPanel, parts[i].group, parts[i].id));
        }
        for (int i = 0; i < 4; i++) game.camoItemList.Add(Item("camo", i, camoPanel, Group.camo, i));
        game.shellObj = shell.gameObject;
        game.mainWeaponTrans = weapons;
        // Index 0 is the edit canvas and index 1 the fire canvas. The start positions below follow
        // the same order, and the fire start is at (0, 0.7, -1).
        game.modeCanvasGroup = new[] { editCanvas, fireCanvas };
        game.startPositionTransList.AddRange(new[] { Obj("start_edit", root).transform, Obj("start_fire", root, 0, 0.7f, -1).transform });
        game.twirl = twirl;
        // Each list has two entries, in weaponList order. The second list doubles the ring values
        // of the first and uses reload 8 and 15 instead of 5 and 10.
        game.bulletCostList.AddRange(new[] { Cost(10, 6, 4, 2, 5), Cost(5, 3, 2, 1, 10) });
        game.bulletCost2List.AddRange(new[] { Cost(20, 12, 8, 4, 8), Cost(10, 6, 4, 2, 15) });

        touchPadWeapon.gameMode = game;
        touchPadWeapon.cam = touchPadWeapon.camWeapon = weaponCam;
        touchPadWeapon.trans = pivot;
        touchPadWeapon.camPositon = weaponCam.transform.localPosition;
        touchPadWeapon.decalShotPrefabM = new[] { decal, decalBig };
        touchPadWeapon.laserPointTrans = laserPoint;
        touchPadWeapon.rayCasterTrans = crosshair.transform;
        touchPadWeapon.kSensitivity = 1;
        touchPadWeapon.clampRayCasterPositionVector2 = new Vector2(3, 2);
        touchPadWeapon.shakeAimV2 = new Vector2(0.0003f, 0.0003f);
        touchPadWeapon.targetMesh = lamps.ToArray();
        touchPadWeapon.materialLightColor = touchPadWeapon.haloLightColor = new[] { new Color(0.2f, 0.2f, 0.2f), Color.white };
        touchPadWeapon.targetAnimatorList = rails;

        scene.SetActive(true);
        return game;
    }

    /// <summary>
    /// Builds a weapon with shot and reload clips, trigger and hammer animators, a magazine, camo
    /// meshes and flashes. It adds one Parts entry for each (group, id) given.
    /// </summary>
    static Weapon MakeWeapon(string name, Transform parent, Weapon.TypeWeapon type, int ammo, int ammoPlus,
        params (Group group, int id)[] partsOfWeapon)
    {
        var w = Add<Weapon>(name, parent);
        w.typeWeapon = type;
        w.ammo = ammo;
        w.ammoPlus = ammoPlus;
        w.timeShot = 0.1f;
        w.isHammer = true;
        w.animator = w.gameObject.AddComponent<Animator>();
        // The clip events call AnimaEvent with their name. The shot clip raises shell at 0.02 s of
        // its 0.2 s. The reload clip runs six steps, from magout at 0.2 s to reload at 1.3 s of
        // its 1.5 s.
        w.animator.clips.Add(Clip("isShot", 0.2f, (0.02f, "shell")));
        w.animator.clips.Add(Clip("isReload", 1.5f, (0.2f, "magout"), (0.3f, "magazine"), (0.8f, "magin"), (1.1f, "slider"),
            (1.2f, "hammer"), (1.3f, "reload")));
        // VAnimatorEvent must sit on the Animator's own GameObject, because Unity delivers
        // animation events to the components there.
        w.gameObject.AddComponent<VAnimatorEvent>();
        StateAnimator("trigger", w.transform);
        StateAnimator("hammer", w.transform);
        w.magazineObj = Add<MeshRenderer>("magazine", w.transform, 0, -0.1f).gameObject;
        w.shellPath = Obj("shell_path", w.transform, 0.05f, 0.05f).transform;
        foreach (var mesh in new[] { "body", "stock" })
        {
            var camo = Add<CamoItem>(mesh, w.transform);
            camo.gameObject.AddComponent<MeshRenderer>();
            // Each mesh gets four materials, camo_0 to camo_3, so CamoItem.SetMesh accepts camo
            // indices 0 to 3.
            for (int i = 0; i < 4; i++) camo.materialList.Add(new Material { name = "camo_" + i });
        }
        for (int i = 0; i < 3; i++) w.particleList.Add(Add<ParticleSystem>(i == 0 ? "muzzle_flash" : "silencer_flash_" + i, w.transform, 0, 0, 0.3f));
        w.fireModeCamPositon = new Vector3(0.2f, 0.7f, -1.5f);
        w.fireModeCamAimPositon = new Vector3(0, 0.8f, -1.6f);
        w.offsetCamAim = new Vector3[3];
        w.offsetAim = new[] { new Vector3(0, -0.05f, 0), new Vector3(0, -0.07f, 0), new Vector3(0, -0.06f, 0) };
        // One iron sight is shared: every scope part lists this same transform in its dopObjList.
        var ironSight = Obj("iron_sight", w.transform).transform;
        foreach (var (group, id) in partsOfWeapon)
        {
            var part = new Weapon.Parts { groupPart = group, id = id, mainObj = Obj(group + "_" + id, w.transform), dopObjList = new List<Transform>() };
            // A laser unit holds its beam; the second unit of a weapon also a light.
            if (group == Group.laser) part.dopObjList.Add(Obj("beam", part.mainObj.transform, active: false).transform);
            if (group == Group.laser && id % 2 == 1) part.dopObjList.Add(Add<Light>("light", part.mainObj.transform).transform);
            if (group == Group.scope) part.dopObjList.Add(ironSight);
            w.partsList.Add(part);
        }
        return w;
    }

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component, new() =>
        Obj(name, parent, x, y, z).AddComponent<T>();

    static AnimationClip Clip(string name, float length, params (float time, string name)[] events) => new AnimationClip
    {
        name = name, length = length,
        events = events.Select(e => new AnimationEvent { time = e.time, functionName = "AnimaEvent", stringParameter = e.name }).ToArray()
    };

    static VStateAnimator StateAnimator(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var g = Obj(name, parent, x, y, z);
        g.AddComponent<Animator>();
        // The Animator is added first because VStateAnimator.Awake fetches it with GetComponent.
        return g.AddComponent<VStateAnimator>();
    }

    static void Button(string name, Transform parent, int id = 0, params string[] states)
    {
        var g = Obj(name, parent);
        g.AddComponent<Image>();
        var b = g.AddComponent<VButton>();
        b.nameObject = name;
        b.id = id;
        foreach (var s in states) b.stateObjList.Add(Obj(s, g.transform));
    }

    static void Label(string name, Transform parent)
    {
        Add<Text>(name, parent).gameObject.AddComponent<VTextValue>();
    }

    static Transform Panel(string name, Transform parent)
    {
        var panel = Add<VUIAnimator>(name, parent);
        panel.gameObject.SetActive(false);
        return panel.transform;
    }

    static PartItem Item(string nameObject, int id, Transform parent, Group group, int partId)
    {
        // The object is named like part_9, but the button's nameObject stays part and its id is 9;
        // Find and the lock list match it on those two. chooseID stays 0.
        var g = Obj(nameObject + "_" + id, parent);
        g.AddComponent<Image>();
        var button = g.AddComponent<VButtonLock>();
        button.nameObject = nameObject;
        button.id = id;
        button.lockObj = Obj("lock", g.transform);
        var item = g.AddComponent<PartItem>();
        item.groupPart = group;
        item.id = partId;
        item.selectImage = Add<Image>("select", g.transform);
        return item;
    }

    static GameMode.BulletCost Cost(int m10, int m9, int m8, int m7, int reload) =>
        new GameMode.BulletCost { m10 = m10, m9 = m9, m8 = m8, m7 = m7, reload = reload };

    // The player's input, as the EventSystem hands it on, and the passing of time.
    public static void Wait(float seconds)
    {
        // Seconds become whole 1/60 s frames, rounded and never fewer than one. For example, 0.5
        // gives 30 frames, while 0, 0.001 and 0.01 each give one (0.6 rounds to 1).
        for (int i = Math.Max(1, (int)Math.Round(seconds * 60)); i > 0; i--) EngineLoop.Frame(1 / 60f);
    }

    /// <summary>
    /// Lookup order is: first a VButton with that nameObject (any id when id is negative), then a
    /// VButtonLock with that nameObject and exactly that id, then any Transform with that name,
    /// inactive objects included. First throws when nothing matches. Click("part") without an id
    /// therefore skips the lock buttons and throws, since no object is named part.
    /// </summary>
    public static GameObject Find(string name, int id = -1) =>
        Resources.FindObjectsOfTypeAll<VButton>().Where(b => b.nameObject == name && (id < 0 || b.id == id)).Select(b => b.gameObject)
            .Concat(Resources.FindObjectsOfTypeAll<VButtonLock>().Where(b => b.nameObject == name && b.id == id).Select(b => b.gameObject))
            .Concat(Resources.FindObjectsOfTypeAll<Transform>().Where(t => t.name == name).Select(t => t.gameObject))
            .First();

    static bool Send<T>(string name, Action<T> handler, int id = -1)
    {
        // ExecuteEvents.Execute returns false when the object has no active, enabled handler of
        // that type, such as one inside a hidden panel. The command is then only logged.
        if (ExecuteEvents.Execute(Find(name, id), handler)) return true;
        Debug.Log(name + " can't be touched now");
        return false;
    }

    public static void Down(string name) => Send<IPointerDownHandler>(name, h => h.OnPointerDown(new PointerEventData()));

    public static void Up(string name) => Send<IPointerUpHandler>(name, h => h.OnPointerUp(new PointerEventData()));

    public static void Click(string name, int id = -1)
    {
        var e = new PointerEventData();
        // One event object goes through all three calls. Up is sent only if down was taken, and
        // click only if both were.
        if (Send<IPointerDownHandler>(name, h => h.OnPointerDown(e), id) && Send<IPointerUpHandler>(name, h => h.OnPointerUp(e), id))
            Send<IPointerClickHandler>(name, h => h.OnPointerClick(e), id);
    }

    public static void Drag(string name, float dx, float dy)
    {
        var e = new PointerEventData();
        if (!Send<IBeginDragHandler>(name, h => h.OnBeginDrag(e))) return;
        // The whole move arrives in a single OnDrag, with position and delta both set to (dx, dy).
        // No end-drag event follows.
        e.position = e.delta = new Vector2(dx, dy);
        Send<IDragHandler>(name, h => h.OnDrag(e));
    }

    public static void Show(string name) => Print(Find(name).transform, "");

    static void Print(Transform t, string indent)
    {
        var text = t.GetComponent<Text>();
        var mesh = t.GetComponent<MeshRenderer>();
        // (off) reflects only the object's own active flag, not its parents'. Text and material
        // names are appended when present.
        Debug.Log(indent + t.name + (t.gameObject.activeSelf ? "" : " (off)") + (text != null ? ": " + text.text : "") +
                  (mesh != null && mesh.material != null ? " [" + mesh.material.name + "]" : ""));
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), indent + "  ");
    }
}
