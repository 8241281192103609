/*
 * Drives the range scene through named buttons, pads and timed waits, one test per job, and checks
 * the resulting game state, UI texts and counted log lines. Each test first calls Load, which can
 * seed saved progress and then loads the scene. It then presses objects by name, with an item
 * index for lists, and uses Wait so animations and end-of-frame scene loads finish. It asserts on
 * GameMode fields, on PlayerPrefs read back as Saved, or on how often a log line appeared. Because
 * the base class gives each test its own prefs file and log, counts start from zero in every test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Group = GameMode.GroupPart;

// One test a job of the range (see JOBS.md), through the scene as the start loads it.
public class JobTests : RangeTest
{
    /// <summary>
    /// Reads the material name of the item-th CamoItem under the current weapon, in child order;
    /// the camo tests compare it with camo_N to see which camo index is applied.
    /// </summary>
    string CamoOf(int item) => game.currentWeapon.GetComponentsInChildren<CamoItem>()[item].GetComponent<MeshRenderer>().material.name;

    [Fact]
    public void OpenRange_LoadsProgressAndShowsTheChosenWeaponInEditMode()
    {
        // Seeds 70 coins, part 5 and camo 3 for both weapons, so every assertion below shows a
        // saved value being read back.
        Load(0, coins: 70, parts: new List<int> { 5 }, camo: 3);
        Assert.Equal("70", RangeScene.Find("coin").GetComponent<Text>().text);
        Assert.True(game.weaponList[0].gameObject.activeSelf);
        Assert.False(game.weaponList[1].gameObject.activeSelf);
        Assert.True(Part(Group.magazine, 0).mainObj.activeSelf);
        Assert.Equal("camo_3", CamoOf(0));
        // Ammo is 20 with part 5 fitted, while without parts the reload tests refill to 12.
        Assert.Equal(20, game.ammo.Value);
        Assert.Equal(20, game.ammoFake.Value);
        Assert.True(game.isEditMode.Value);
        // Exactly one, so starting the looping sound twice on load fails the test.
        Assert.Equal(1, Count("sound: fon (loop)"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Leave_AsksForTheMenuAndSaves(bool escape)
    {
        Load();
        Setting.Inst.COIN.Value = 30;
        // Escape arrives as a key released in the next frame; the other case goes through a
        // pointer click on the back button.
        if (escape) Input.keysUp.Add(KeyCode.Escape);
        else Click("back_gamemode");
        // LoadSceneAsync only takes effect at the end of a frame, so time must pass before the
        // active build index changes.
        Wait(0.1f);
        Assert.Equal(1, Count("load scene 0"));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // The coins were set directly on the setting, so finding them in PlayerPrefs shows that
        // leaving writes the save.
        Assert.Equal(30, Saved.coin);
    }

    [Fact]
    public void PartsPanel_ShowsThisWeaponsPartsAndShiftsTheView()
    {
        // Part 6 is fitted beforehand so its select mark can be checked, and the camera start is
        // recorded to measure the shift.
        Load(0, parts: new List<int> { 6 });
        var start = game.touchPad.camTrans.position;
        // The trigger is set first to prove that opening the panel releases it.
        game.isTrigger.Value = true;
        Click("show_edit");
        Wait(1);
        Assert.True(Active("hide_edit"));
        Assert.False(game.isTrigger.Value);
        // For weapon 0, item 1 is listed and item 3 is hidden.
        Assert.True(Active("part", 1));
        Assert.False(Active("part", 3));
        Assert.True(game.partItemList[6].selectImage.gameObject.activeSelf);
        Assert.False(game.partItemList[1].selectImage.gameObject.activeSelf);
        // While the panel is open the camera moves by offsetV3.x, and it returns to the start once
        // the panel closes.
        Assert.Equal(start.x + game.touchPad.offsetV3.x, game.touchPad.camTrans.position.x, 3);
        Click("hide_edit");
        Wait(1);
        Assert.False(Active("hide_edit"));
        Assert.Equal(start.x, game.touchPad.camTrans.position.x, 3);
    }

    [Fact]
    public void FitParts_ChangeTheWeaponAndAreSaved()
    {
        Load(0);
        Click("show_edit");
        // Fits 6, 5, 8 and 2 in turn; the assertions below tie 6 to the silencer, 5 to the
        // magazine, 8 to the scope and 2 to the laser and light unit.
        foreach (var part in new[] { 6, 5, 8, 2 }) Click("part", part);
        Assert.Equal(1, game.numEquipSilencer.Value);
        Assert.True(Part(Group.silencer, 0).mainObj.activeSelf);
        Assert.False(game.currentWeapon.magazineObj.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(20, game.ammoFake.Value);
        Assert.Equal("20/20", RangeScene.Find("ammo_edit").GetComponent<Text>().text);
        Assert.Equal(1, game.numEquipScope.Value);
        Assert.False(Part(Group.scope, 0).dopObjList[0].gameObject.activeSelf);
        Assert.True(Active("laser") && Active("light"));
        Click("hide_edit");
        // A shot after closing the panel checks that the silencer swaps the shot sound and the
        // muzzle flash.
        Click("shot");
        Wait(0.3f);
        Assert.Equal(1, Count("sound: pist_silencer"));
        Assert.Equal(1, Count("particles: silencer_flash_1"));
        Click("show_edit");
        // Clicking a fitted part again takes it off.
        Click("part", 6);
        Assert.Equal(0, game.numEquipSilencer.Value);
        Assert.False(Part(Group.silencer, 0).mainObj.activeSelf);
        Click("back_gamemode");
        Wait(0.1f);
        // After 6 is removed, the saved list keeps the remaining parts in fitting order.
        Assert.Equal(new[] { 5, 8, 2 }, Saved.partEquipLis[0].numEquipPart);
    }

    [Fact]
    public void Camo_PutsTheCamoOnEveryCamoItem()
    {
        Load(0);
        Click("show_camo");
        Assert.True(Active("hide_camo"));
        // One camo choice must reach every CamoItem, here the first two, and move the select mark
        // to that item.
        Click("camo", 1);
        Assert.Equal("camo_1", CamoOf(0));
        Assert.Equal("camo_1", CamoOf(1));
        Assert.True(game.camoItemList[1].selectImage.gameObject.activeSelf);
        Click("camo", 0);
        Assert.Equal("camo_0", CamoOf(1));
        // Slot 0 of camoEquipList is the current weapon's.
        Assert.Equal(0, Setting.Inst.ds.camoEquipList[0]);
        Click("hide_camo");
        Assert.False(Active("hide_camo"));
    }

    [Fact]
    public void LockedItems_OpenByAnAdThenFit()
    {
        // Weapon 1 has no save, so item 9 starts locked.
        Load(1);
        Click("show_edit");
        var lockMark = game.partItemList[9].GetComponent<VButtonLock>().lockObj;
        Assert.True(lockMark.activeSelf);
        // A locked item opens the type 2 ad popup instead of being fitted, so the weapon's parts
        // stay empty.
        Click("part", 9);
        Assert.True(Active("type_2"));
        Assert.Empty(Setting.Inst.ds.partEquipLis[1].numEquipPart);
        // Accepting the ad unlocks the item, hides its mark and saves one lock entry; only the
        // next click fits it, as scope 2.
        Click("ads_ok");
        Assert.False(Active("ads_popup"));
        Assert.False(lockMark.activeSelf);
        Assert.Single(Saved.itemLockList);
        Click("part", 9);
        Assert.Equal(2, game.numEquipScope.Value);
    }

    [Fact]
    public void DryFire_PistolFiresOncePerPull()
    {
        Load(0);
        // Holding the edit pad for a second still fires the pistol once, since each shot needs a
        // fresh pull.
        RangeScene.Down("touch_pad");
        Wait(1);
        RangeScene.Up("touch_pad");
        Wait(0.3f);
        Assert.Equal(1, Count("sound: wp_01_shot"));
        Assert.Equal(1, Count("particles: muzzle_flash"));
        // The shown counter drops from 12 to 11 while ammo stays at 12, so dry fire in edit mode
        // spends only the shown count.
        Assert.Equal(11, game.ammoFake.Value);
        Assert.Equal(12, game.ammo.Value);
        Assert.True(VLab.findChildObj(GameObject.Find("shell").transform, "shell_handgun_2").activeSelf);
    }

    [Fact]
    public void Reload_IsFreeInEditModeAndRefillsThroughTheAnimation()
    {
        Load(0);
        // The button's Image is read because raycastTarget false makes ExecuteEvents refuse the
        // click while a reload runs.
        var button = VButton.GetButton("reload_edit");
        Click("reload_edit");
        Assert.True(game.isCanReload.Value);
        Click("shot");
        Wait(0.3f);
        // After one shot the reload starts: the button stops taking raycasts, a loose magazine
        // rigidbody exists half a second in, and by the end the shown ammo is 12 and the button
        // works again.
        Click("reload_edit");
        Assert.False(button.image.raycastTarget);
        Wait(0.5f);
        Assert.Contains(Object.FindObjectsOfType<Rigidbody>(), r => r.name == "magazine");
        Wait(1);
        Assert.Equal(12, game.ammoFake.Value);
        Assert.True(button.image.raycastTarget);
        // The three reload sounds are summed, so the check only needs three plays in all.
        Assert.Equal(3, Count("sound: pist_magout") + Count("sound: pist_magin") + Count("sound: pist_slider"));
    }

    [Fact]
    public void LaserAndLight_ExcludeEachOtherOnTheFittedUnit()
    {
        // With part 2 fitted, laser unit 1 carries a laser at index 0 and a light at index 1.
        Load(0, parts: new List<int> { 2 });
        var unit = Part(Group.laser, 1).dopObjList;
        Click("laser");
        Assert.True(unit[0].gameObject.activeSelf);
        // Turning one of the two on turns the other off, so at most one is lit.
        Click("light");
        Assert.True(unit[1].gameObject.activeSelf);
        Assert.False(unit[0].gameObject.activeSelf);
        Click("laser");
        Assert.False(unit[1].gameObject.activeSelf);
        Click("show_edit");
        // Fitting part 1 swaps in laser 0, which has no light: the light button hides and the old
        // unit's laser goes off.
        Click("part", 1);
        Assert.True(Part(Group.laser, 0).dopObjList[0].gameObject.activeSelf);
        Assert.False(unit[0].gameObject.activeSelf);
        Assert.False(Active("light"));
    }

    [Fact]
    public void Modes_SwitchBetweenEditAndRange()
    {
        Load(0);
        // Fire enters range mode: the twirl stops, the weapon pad replaces the edit pad, the edit
        // group fades to 0 while the range group takes raycasts, and the weapon moves to the fire
        // camera depth.
        Fire();
        Assert.False(game.twirl.enabled);
        Assert.True(game.touchPadWeapon.gameObject.activeSelf);
        Assert.False(game.touchPad.gameObject.activeSelf);
        Assert.Equal(0, game.modeCanvasGroup[0].alpha);
        Assert.True(game.modeCanvasGroup[1].blocksRaycasts);
        Assert.Equal(game.currentWeapon.fireModeCamPositon.z, game.mainWeaponTrans.position.z, 3);
        Click("shot");
        Wait(0.3f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("decal"));
        // Edit mode shows a full 12/12 after a shot; returning to fire mode clears the decals and
        // shows the real 11/12.
        Click("mode_edit");
        Assert.True(game.twirl.enabled);
        Wait(1);
        Assert.True(game.touchPad.gameObject.activeSelf);
        Assert.Equal(1, game.modeCanvasGroup[0].alpha);
        Assert.Equal("12/12", RangeScene.Find("ammo_edit").GetComponent<Text>().text);
        Click("mode_fire");
        Wait(0.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("decal"));
        Assert.Equal("11/12", RangeScene.Find("ammo_edit").GetComponent<Text>().text);
    }

    [Fact]
    public void Shoot_RingsPayAndLeaveHoles()
    {
        Load(0);
        // Fire zeroes coins and aim shake, so a straight shot lands in ring 10, pays exactly 10,
        // and leaves its decal under that ring.
        Fire();
        Click("shot");
        Wait(0.3f);
        Assert.Equal(10, Coins);
        Assert.Equal("10", GameObject.FindGameObjectsWithTag("decal").Single().transform.parent.name);
        // A 30-unit drag misses the target; this last round hits the wall, pays nothing and leaves
        // a decal scaled 2, and the first target mesh's red channel is expected to read 0.2.
        RangeScene.Drag("touch_pad_weapon", 30, 0);
        game.ammo.Value = 1;
        Click("shot");
        Wait(0.5f);
        Assert.Equal(10, Coins);
        Assert.Contains(GameObject.FindGameObjectsWithTag("decal"), h => h.transform.parent.name == "wall" && h.transform.localScale.x == 2);
        Assert.Equal(0.2f, game.touchPadWeapon.targetMesh[0].material.color.r, 3);
    }

    [Fact]
    public void Aim_ZoomsAndMovesToTheSight()
    {
        Load(0);
        Fire();
        var tpw = game.touchPadWeapon;
        // Within a second, aiming eases to fieldOfViewAim and puts the sight offset at the ray
        // caster's height; a second press restores the normal field of view.
        Click("aim");
        Wait(1);
        Assert.Equal(tpw.fieldOfViewAim, tpw.camWeapon.fieldOfView, 3);
        Assert.True(Active("aim_on"));
        Assert.Equal(tpw.rayCasterTrans.position.y + game.currentWeapon.offsetAim[0].y, game.mainWeaponTrans.position.y, 3);
        Click("aim");
        Wait(1);
        Assert.Equal(tpw.fieldOfView, tpw.camWeapon.fieldOfView, 3);
        Assert.True(Active("aim_off"));
        // With every box collider off the drag hits nothing, so only the weapon turning toward the
        // ray caster is measured, to one decimal.
        foreach (var box in Object.FindObjectsOfType<BoxCollider>()) box.enabled = false;
        RangeScene.Drag("touch_pad_weapon", 30, 0);
        Wait(1);
        var ray = (tpw.rayCasterTrans.position - tpw.camWeapon.transform.position).normalized;
        Assert.Equal(ray.x, tpw.trans.forward.x, 1);
    }

    [Fact]
    public void TargetModes_StillRunningAndMines()
    {
        Load(0);
        Fire();
        var tpw = game.touchPadWeapon;
        // Counts targets whose colliders are all enabled, that is, the standing ones.
        int Up() => tpw.targetAnimatorList.Count(t => t.GetComponentsInChildren<BoxCollider>().All(c => c.enabled));
        Click("target_setting");
        Assert.True(Active("back_target_setting"));
        // Picking a mode closes the settings panel; mode 1 sets the moving flag.
        Click("target_mode", 1);
        Assert.True(tpw.isMoveTarget);
        Assert.False(Active("back_target_setting"));
        Click("target_setting");
        // In mode 2 the targets start down and rise one at a time: none right after the click, one
        // after a second.
        Click("target_mode", 2);
        Assert.Equal(0, Up());
        Wait(1);
        Assert.Equal(1, Up());
        Wait(0.5f);
        // Checked eight times, 3 seconds apart: every target's state value stays at 1.
        for (int i = 0; i < 8; i++, Wait(3))
            Assert.All(tpw.targetAnimatorList, t => Assert.Equal(1, t.stateValue.Value, 3));
        Click("target_setting");
        // Leaving through the back button keeps mode 2.
        Click("back_target_setting");
        Assert.False(Active("back_target_setting"));
        Assert.Equal(2, tpw.targetMode.Value);
        Click("target_setting");
        Click("target_mode", 0);
        // Mode 0 raises all three targets at once and clears the moving flag.
        Assert.Equal(3, Up());
        Assert.False(tpw.isMoveTarget);
        // The state value of the object named target is recorded in mode 0; after passing through
        // modes 2 and 1 and waiting two seconds, it must be unchanged.
        var mines = RangeScene.Find("target").GetComponent<VStateAnimator>().stateValue;
        float path = mines.Value;
        Click("target_setting");
        Click("target_mode", 2);
        Click("target_setting");
        Click("target_mode", 1);
        Wait(2);
        Assert.Equal(path, mines.Value);
    }

    [Fact]
    public void Coins_AnAdPaysCoinForAdsAndIsSaved()
    {
        Load(0);
        // The type 0 ad pays 50 on accept, updates the coin text and saves at once.
        Click("ads_game");
        Assert.True(Active("type_0"));
        Click("ads_ok");
        Assert.Equal(50, Coins);
        Assert.Equal("50", RangeScene.Find("coin").GetComponent<Text>().text);
        Assert.Equal(50, Saved.coin);
        Click("ads_game");
        // Cancelling hides the popup, so the next ads_ok click reaches an inactive object and the
        // coins stay at 50.
        Click("ads_cancel");
        Click("ads_ok");
        Assert.Equal(50, Coins);
    }

    [Fact]
    public void EditView_DragOrbitsTheWeapon()
    {
        Load(0);
        var cam = game.touchPad.camTrans;
        var start = cam.position;
        // A 100-unit drag orbits the camera: its x changes while its distance to the weapon stays
        // at defaultZoom, and toggling the camo panel brings it back within a second.
        RangeScene.Drag("touch_pad", 100, 0);
        Assert.NotEqual(start.x, cam.position.x, 2);
        Assert.Equal(game.touchPad.defaultZoom, Vector3.Distance(cam.position, game.mainWeaponTrans.position), 3);
        Click("show_camo");
        Click("hide_camo");
        Wait(1);
        Assert.Equal(start.x, cam.position.x, 3);
    }

    [Fact]
    public void Accounts_GiveTheNamedOneOrTheFirst()
    {
        // The account asset needs no scene: a known name returns its own list, and an unknown one
        // falls back to the first entry and logs one error line.
        var accounts = ScriptableObject.CreateInstance<AccountBase>();
        accounts.accountName = "SelteMex";
        Assert.Equal("com.seltemex.*", accounts.GetAccounts().value[0]);
        accounts.accountName = "nobody";
        Assert.Equal("JalsaZo", accounts.GetAccounts().code);
        Assert.Equal(1, Count("Error: Не заданн аккаунт"));
    }
}
