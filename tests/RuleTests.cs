/*
 * Checks the rules the job tests rest on: part groups, reload pricing, dry fire, trigger response,
 * ring payouts, lock purchases and a fresh start without a save. Each test uses the same
 * name-based clicks, waits and log counts as the job tests.
 */
using System.Collections.Generic;
using Xunit;
using Group = GameMode.GroupPart;

// The rules that the jobs rest on, related cases grouped.
public class RuleTests : RangeTest
{
    [Fact]
    public void Parts_OnePerGroupAndItemZeroClearsAll()
    {
        Load(1);
        Click("show_edit");
        Click("part", 6);
        // Silencer 7 replaces 6 in the same group, and 4 replaces the laser unit with a light-only
        // one; item 0 then empties the list and takes every part off.
        Click("part", 7);
        Click("part", 4);
        Assert.Equal(new[] { 7, 4 }, Setting.Inst.ds.partEquipLis[1].numEquipPart);
        Assert.Equal(2, game.numEquipSilencer.Value);
        Assert.False(Part(Group.silencer, 0).mainObj.activeSelf);
        Assert.False(Active("laser"));
        Assert.True(Active("light"));
        Click("part", 0);
        Assert.Empty(Setting.Inst.ds.partEquipLis[1].numEquipPart);
        Assert.Equal(0, game.numEquipSilencer.Value);
        Assert.False(Active("light"));
    }

    [Fact]
    public void Reload_InFireModeCostsThePriceOrOffersAnAd()
    {
        // With 9 coins and part 5, a reload on a full magazine is free, the next costs 8, leaving
        // 1, and refills to 20, and the third cannot be paid, so it opens the type 1 ad instead.
        Load(0, coins: 9, parts: new List<int> { 5 });
        Fire(coins: 9);
        // Aiming aside keeps shots off the target, so no payout mixes into the price checks.
        RangeScene.Drag("touch_pad_weapon", 30, 0);
        Click("reload_edit");
        Assert.Equal(9, Coins);
        Click("shot");
        Wait(0.3f);
        Click("reload_edit");
        Assert.Equal(1, Coins);
        Wait(2);
        Assert.Equal(20, game.ammo.Value);
        Click("shot");
        Wait(0.3f);
        Click("reload_edit");
        Assert.True(Active("type_1"));
        Assert.Equal(19, game.ammo.Value);
        Click("ads_ok");
        // The ad adds 50 to the 1 left, the total is saved, and one buy sound plays.
        Assert.Equal(51, Coins);
        Assert.Equal(51, Saved.coin);
        Assert.Equal(1, Count("sound: but_buy"));
    }

    [Fact]
    public void DryFire_AutomaticBurstEndsInOneEmptyClick()
    {
        // Held down, the automatic weapon fires all 30 rounds, then gives a single empty click.
        Load(1);
        RangeScene.Down("touch_pad");
        Wait(5);
        Assert.Equal(30, Count("sound: wp_02_shot"));
        Assert.Equal(1, Count("sound: atch_mag_empty"));
        Assert.Equal(0, game.ammoFake.Value);
    }

    [Fact]
    public void Trigger_RampsOnThePadAndJumpsOnTheShotButton()
    {
        Load(0);
        // On the pad the trigger rises partway by 0.03 s, is full by 0.13 s and falls to 0 after
        // release; the shot button sets it to 1 at once, and the open edit panel stops the pad
        // pressing it.
        RangeScene.Down("touch_pad");
        Wait(0.03f);
        Assert.InRange(game.triggerPush.Value, 0.1f, 0.9f);
        Wait(0.1f);
        Assert.Equal(1, game.triggerPush.Value);
        RangeScene.Up("touch_pad");
        Wait(0.2f);
        Assert.Equal(0, game.triggerPush.Value);
        RangeScene.Down("shot");
        Assert.Equal(1, game.triggerPush.Value);
        Click("show_edit");
        Assert.False(game.isTrigger.Value);
        RangeScene.Down("touch_pad");
        Assert.False(game.isTrigger.Value);
    }

    [Theory]
    [InlineData(0, 0, 10)]
    [InlineData(2, 0, 6)]
    [InlineData(4, 0, 4)]
    [InlineData(5, 0, 2)]
    [InlineData(0, 1, 20)]
    public void Shoot_RingsPayByTheStillOrMovingList(int aimRight, int targetMode, int pay)
    {
        Load(0);
        Fire();
        Click("target_setting");
        Click("target_mode", targetMode);
        RangeScene.Drag("touch_pad_weapon", aimRight, 0);
        Click("shot");
        Wait(0.3f);
        Assert.Equal(pay, Coins);
    }

    [Fact]
    public void Locks_CoinsPayOrOfferAnAd()
    {
        // Camo 2 costs more than the 0 coins held, so an ad is offered, and its 50 is still too
        // little; with 150 the click buys it for 100, saves 50 and a further click fits it.
        Load(0);
        Click("show_camo");
        var lockMark = game.camoItemList[2].GetComponent<VButtonLock>().lockObj;
        Click("camo", 2);
        Assert.True(Active("type_1"));
        Click("ads_ok");
        Assert.Equal(50, Coins);
        Assert.True(lockMark.activeSelf);
        Setting.Inst.COIN.Value = 150;
        Click("camo", 2);
        Assert.Equal(50, Coins);
        Assert.False(lockMark.activeSelf);
        Assert.Equal(50, Saved.coin);
        Click("camo", 2);
        Assert.Equal(2, Setting.Inst.ds.camoEquipList[0]);
    }

    [Fact]
    public void Setting_WithoutASaveStartsNewProgressForTheWeapon()
    {
        // Weapon 1 without a save starts with zero coins, a parts entry and camo 0 for each of the
        // two weapons, and nothing unlocked.
        Load(1);
        Assert.Equal(0, Coins);
        Assert.Equal(2, Setting.Inst.ds.partEquipLis.Count);
        Assert.Equal(new[] { 0, 0 }, Setting.Inst.ds.camoEquipList);
        Assert.Empty(Setting.Inst.ds.itemLockList);
    }
}
