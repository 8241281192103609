/*
 * Base for the scene tests. Each instance points PlayerPrefs at a fresh temp file and redirects
 * console output into its own log. Load can seed a save and then loads the scene, and the helpers
 * press and find objects by name and count log lines. Dispose loads scene 0 and deletes the file.
 * Parallel runs are disabled because the scene, the setting and PlayerPrefs are shared between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the range scene as the start does, with its own saved progress and its own log.
public abstract class RangeTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The GUID keeps each test's prefs file separate.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json");
    protected GameMode game;

    protected RangeTest()
    {
        PlayerPrefs.file = prefs;
        Console.SetOut(log);
    }

    protected void Load(int weapon = 0, int coins = 0, List<int> parts = null, int camo = 0)
    {
        // A save is written only when some value differs from the defaults, which the no-save
        // tests rely on; both weapon slots get the same parts and camo.
        if (coins > 0 || parts != null || camo > 0) PlayerPrefs.SetString("DataSave", JsonUtility.ToJson(new DataSave
        {
            coin = coins, itemLockList = new List<DataSave.ItemLock>(), camoEquipList = new List<int> { camo, camo },
            partEquipLis = new List<DataSave.PartSet> { new DataSave.PartSet(parts ?? new List<int>()), new DataSave.PartSet(parts ?? new List<int>()) }
        }));
        game = RangeScene.Load(weapon);
        // Lets the first frames run so the scene is set up before the test starts.
        Wait(0.1f);
    }

    protected static void Wait(float seconds) => RangeScene.Wait(seconds);
    protected static void Click(string name, int id = -1) => RangeScene.Click(name, id);
    protected static bool Active(string name, int id = -1) => RangeScene.Find(name, id).activeInHierarchy;
    protected static DataSave Saved => JsonUtility.FromJson<DataSave>(PlayerPrefs.GetString("DataSave"));
    protected static int Coins => Setting.Inst.COIN.Value;
    /// <summary>
    /// Matches whole trimmed lines, so a line that merely contains the text is not counted.
    /// </summary>
    protected int Count(string line) => log.ToString().Split('\n').Count(l => l.Trim() == line);
    protected Weapon.Parts Part(GameMode.GroupPart group, int id) => game.currentWeapon.partsList.First(p => p.groupPart == group && p.id == id);

    protected void Fire(int coins = 0)
    {
        Setting.Inst.COIN.Value = coins;
        // With zero shake, shots land exactly where the aim points, which the ring payouts depend
        // on.
        game.touchPadWeapon.shakeAimV2 = Vector2.zero;
        Click("mode_fire");
        Wait(1);
    }

    public void Dispose()
    {
        // Scene 0 unloads this test's objects at the end of the frame, before the prefs file is
        // removed.
        SceneManager.LoadSceneAsync(0);
        Wait(1);
        File.Delete(prefs);
    }
}
