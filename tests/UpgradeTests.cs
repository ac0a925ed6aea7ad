/*
 * Tests for the upgrade window. OpenUpgrades boots a save with twelve won levels, a chosen diamond
 * count and a chosen swordman level, opens the map and the window, and returns the row titled with
 * the name of the given kind and type. Each test taps the row's upgrade or calls it, then compares
 * the saved level, the spent diamonds and the texts of the row and both counters. Stat builds the
 * expected stat text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 8: diamonds raise the player's, units', towers' and skills' levels in the upgrade window;
/// the reminder window leads there.
/// </summary>
[Collection("Game")]
public class UpgradeTests
{
    static readonly int swordman = (int)UnitTypes.swordman;

    /// <summary>
    /// Boots with that many diamonds collected and the swordman at that level, then opens the map
    /// and its upgrade window on the category (0 player, 1 units) through their buttons.
    /// </summary>
    static UI.UpgradeContent OpenUpgrades(int diamonds, int swordmanLevel, int category, ObjectKinds kind, int type) {
        Game.Boot();
        MapTests.Won(12);
        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.collected, diamonds);
        DataManager.SetLevel(ObjectKinds.unit, swordman, swordmanLevel, false);
        MapTests.OpenMap();
        // The reminder can open on the map, as the last test shows, so it is closed before the
        // upgrade button is tapped.
        UI.UpgradeReminderWindow.instance.CloseWindow();
        Assert.True(Host.Click(Host.Find<UI.MapMenu>().upgradeWindowButton));
        Host.Click(UI.UpgradeWindow.instance.sideMenu.GetChild(category).GetComponent<Button>());
        string name = TextManager.GetText(Helper.GetNameFromEnum(kind, type));
        // The row is found by its shown title in the current language; Single fails if no row or
        // more than one matches.
        return Host.FindAll<UI.UpgradeContent>().Single(r => r.title.text == name);
    }

    static string Stat(float now, float next) {
        // For example, Stat(100, 120) gives "100 <color=#4A7E10FF>- 120</color>": the current
        // value, then the next level's value inside a colour tag.
        return now + " <color=#4A7E10FF>- " + next + "</color>";
    }

    [Fact]
    public void UpgradingTheSwordmanSpendsItsCostAndShowsTheNextLevelsStats() {
        UI.UpgradeContent row = OpenUpgrades(500, 1, 1, ObjectKinds.unit, swordman);
        // At level 1 the shown cost is the level-1 data's upgrade cost.
        int cost = GameData.GetNpcData(ObjectKinds.unit, swordman, 1).upgradeCost;
        int diamonds = DataManager.GetCollectableAmount(CollectableTypes.diamond);
        Assert.Equal(cost.ToString(), row.upgradeCostText.text);

        Assert.True(Host.Click(row.upgradeButton));

        Assert.Equal(2, DataManager.GetLevel(ObjectKinds.unit, swordman));
        Assert.Equal(cost, DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent));
        Assert.Equal((diamonds - cost).ToString(), Host.Find<UI.MapMenu>().diamondAmount.text);
        Assert.Equal((diamonds - cost).ToString(), UI.UpgradeWindow.instance.currencyAmount.text);
        Assert.StartsWith("RANK 2", row.lv.text);
        GameData.NpcData lv2 = GameData.GetNpcData(ObjectKinds.unit, swordman, 2), lv3 = GameData.GetNpcData(ObjectKinds.unit, swordman, 3);
        // After the upgrade, the first stat pairs level 2's value with level 3's, and the shown
        // cost is level 2's.
        Assert.Equal(Stat(lv2.hp, lv3.hp), row.UpgradeStats[0].statValue.text);
        Assert.Equal(lv2.upgradeCost.ToString(), row.upgradeCostText.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithTooFewDiamondsTheUpgradeChangesNothing() {
        UI.UpgradeContent row = OpenUpgrades(47, 1, 1, ObjectKinds.unit, swordman);
        // 47 collected and 25 spent leave 25 shown, too few for the upgrade.
        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent, 25);

        Assert.False(Host.Click(row.upgradeButton));
        // A direct call to Upgrade also changes nothing, so the check is in the method and not
        // only in the button's state.
        row.Upgrade();

        Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, swordman));
        Assert.Equal(25, DataManager.GetCollectableAmount(CollectableTypes.diamond));
    }

    [Fact]
    public void AtTheTopLevelNoUpgradeIsOffered() {
        UI.UpgradeContent row = OpenUpgrades(500, Settings.maxUpgradeLevel, 1, ObjectKinds.unit, swordman);

        Assert.False(row.upgradeButton.interactable);
        // At the top level, neither the button nor the call raises the level or spends anything.
        row.Upgrade();

        Assert.EndsWith("(MAX)", row.lv.text);
        Assert.Equal(Settings.maxUpgradeLevel, DataManager.GetLevel(ObjectKinds.unit, swordman));
        Assert.Equal(0, DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent));
    }

    [Fact]
    public void ThePlayersUpgradeRaisesThePlayersHpInTheNextLevelPlayed() {
        int player = (int)UnitTypes.player;
        UI.UpgradeContent row = OpenUpgrades(500, 1, 0, ObjectKinds.player, player);

        Assert.True(Host.Click(row.upgradeButton));
        // Booting again with the save kept shows that the raised level was saved.
        Game.Boot(keepSave: true);

        // What a level's player reads (Npc.NpcInit).
        int level = DataManager.GetLevel(ObjectKinds.player, player);
        Assert.Equal(2, level);
        Assert.True(GameData.GetNpcData(ObjectKinds.player, player, level).hp > GameData.GetNpcData(ObjectKinds.player, player, 1).hp);
    }

    [Fact]
    public void FiftyDiamondsNoneSpentOpenTheReminderWhichLeadsToTheUpgradeWindow() {
        Game.Boot();
        MapTests.Won(1);
        // The collected amount is the difference to 50, so the shown amount is 50 with nothing
        // spent, the case that opens the reminder.
        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.collected, 50 - DataManager.GetCollectableAmount(CollectableTypes.diamond));
        MapTests.OpenMap();
        Assert.Equal(1f, UI.UpgradeReminderWindow.instance.window.alpha);

        Assert.True(Host.Click(UI.UpgradeReminderWindow.instance.upgradeButton));

        Assert.Equal(0f, UI.UpgradeReminderWindow.instance.window.alpha);
        Assert.Equal(1f, UI.UpgradeWindow.instance.window.alpha);
        Assert.Empty(Host.errors);
    }
}
