/*
 * Tests for the windows shown before a level. Each test boots through Play.Boot, optionally with
 * saved picks, starts a level with GameManager.PlayLevel and waits with Play.UntilSelect. Next
 * leads from the units or towers window to the boost wheel and then into the running level. There
 * the saved selection, the final selection the level uses and its game buttons are compared. The
 * wheel tests spend a bought boost and check which boost the level activates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 4: the select windows before a level (units, towers, skills saved as the selection) and
/// the boost wheel.
/// </summary>
[Collection("Game")]
public class SelectTests
{
    [Fact]
    public void APickedUnitIsSavedAndStartsTheLevelWithIt() {
        Play.Boot();
        // Level 1 unlocks the swordman while the archer stays locked, so two buttons can be
        // picked: farmer and swordman.
        DataManager.SetLevel(ObjectKinds.unit, (int)UnitTypes.swordman, 1, false);
        GameManager.PlayLevel(3);
        Play.UntilSelect();
        UI.SelectWindow units = Play.Window(ObjectKinds.unit);
        Assert.Equal(1f, units.window.alpha);
        Assert.Equal(new[] { UnitTypes.farmer, UnitTypes.swordman, UnitTypes.archer },
            units.selectButtons.Take(3).Select(b => (UnitTypes)b.objectType));
        Assert.DoesNotContain(units.selectButtons, b => b.objectType == (int)UnitTypes.player);
        Assert.Equal(2, units.selectButtons.Count(b => b.selectable));
        // Next stays off until a unit is picked.
        Assert.False(UI.SelectMenu.instance.nextButton.interactable);

        Assert.True(Host.Click(units.selectButtons[1].toggle));
        Assert.True(Host.Click(UI.SelectMenu.instance.nextButton));
        Assert.Equal(1f, Play.Window(ObjectKinds.boost).window.alpha);
        Assert.True(Host.Click(UI.SelectMenu.instance.nextButton));
        Assert.True(Host.RunUntil(Play.Running, 30f));

        Assert.Equal(new[] { (int)UnitTypes.swordman }, DataManager.GetSelected()[ObjectKinds.unit]);
        // The saved pick and the level's final list agree on the swordman alone, with one game
        // button for it.
        Assert.Equal(new[] { (int)UnitTypes.swordman }, UI.Level.GetSelectedFinal(ObjectKinds.unit));
        Assert.Single(UI.Level.instance.gameButtons[ObjectKinds.unit]);
        Assert.True(UI.Level.instance.canvasMenu.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ALockedUnitsButtonInitedAfterABoostStaysLocked() {
        Play.Boot();
        GameManager.PlayLevel(3);
        Play.UntilSelect();
        UI.SelectButton archer = Play.Window(ObjectKinds.unit).selectButtons.Single(b => b.objectType == (int)UnitTypes.archer);

        // The same button becomes a boost and then the locked archer again; the boost setup must
        // not leave it pickable or titled.
        archer.Init(ObjectKinds.boost, 0);
        archer.Init(ObjectKinds.unit, (int)UnitTypes.archer);

        Assert.False(archer.selectable);
        Assert.Equal("???", archer.title.text);
        Assert.False(Host.Click(archer.toggle));
    }

    [Fact]
    public void ARestoredPickHasItsToggleOnAndOneClickUnpicksIt() {
        // Play.Boot with a pair saves it as a pick, so the window opens with the swordman already
        // on.
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.swordman));
        GameManager.PlayLevel(3);
        Play.UntilSelect();
        UI.SelectButton swordman = Play.Window(ObjectKinds.unit).selectButtons.Single(b => b.objectType == (int)UnitTypes.swordman);
        Assert.True(swordman.toggle.isOn);

        Assert.True(Host.Click(swordman.toggle));

        Assert.False(swordman.toggle.isOn);
        Assert.Empty(UI.SelectMenu.instance.selected[ObjectKinds.unit]);
    }

    [Fact]
    public void BackFromTheFirstWindowLoadsTheMap() {
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.farmer));
        GameManager.PlayLevel(1);
        Play.UntilSelect();

        Assert.True(Host.Click(UI.SelectMenu.instance.backButton));

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "MapMenu", 10f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void OnlyFarmerLevelOffersNoUnitWindow() {
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.swordman), (ObjectKinds.tower, (int)TowerTypes.fire));
        GameManager.PlayLevel(15);
        Play.UntilSelect();

        // Level 15 hides the unit window and opens on towers; the saved swordman is dropped and
        // the level uses the farmer alone.
        Assert.Equal(0f, Play.Window(ObjectKinds.unit).window.alpha);
        Assert.Equal(1f, Play.Window(ObjectKinds.tower).window.alpha);
        Play.UntilRunning();
        Assert.Equal(new[] { (int)UnitTypes.farmer }, UI.Level.GetSelectedFinal(ObjectKinds.unit));
        Assert.Single(UI.Level.instance.gameButtons[ObjectKinds.unit]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void UsingTheLastBoostSpendsItAndActivatesTheWonBoost() {
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.farmer));
        DataManager.SetCollectableAmount(CollectableTypes.boost, AmountTypes.bought, 1);
        GameManager.PlayLevel(3);
        Play.UntilSelect();
        Host.Click(UI.SelectMenu.instance.nextButton);
        UI.SelectWindow wheel = Play.Window(ObjectKinds.boost);

        // With one bought boost the wheel spins, and the count is 0 at once, before the spin ends.
        Assert.True(Host.Click(wheel.boostUseButton));

        Assert.Equal(0, DataManager.GetCollectableAmount(CollectableTypes.boost));
        // Next comes back on when the spin has stopped.
        Assert.True(Host.RunUntil(() => UI.SelectMenu.instance.nextButton.interactable, 10f));
        // The won boost is the one on the wheel's third button and the only boost selected; no
        // type appears twice on the wheel.
        int won = wheel.selectButtons[2].objectType;
        Assert.Equal(new[] { won }, UI.SelectMenu.instance.selected[ObjectKinds.boost]);
        Assert.Equal(wheel.selectButtons.Count, wheel.selectButtons.Select(b => b.objectType).Distinct().Count());
        Host.Click(UI.SelectMenu.instance.nextButton);
        Assert.True(Host.RunUntil(Play.Running, 30f));
        // Only the won boost is active in the running level.
        Assert.True(GameManager.BoostActive((BoostTypes)won));
        Assert.Single(GameManager.boostActive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithNoBoostLeftTheUseButtonSpinsNothing() {
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.farmer));
        GameManager.PlayLevel(3);
        Play.UntilSelect();
        Host.Click(UI.SelectMenu.instance.nextButton);
        UI.SelectWindow wheel = Play.Window(ObjectKinds.boost);
        Assert.Equal(0, DataManager.GetCollectableAmount(CollectableTypes.boost));

        // With no boost the tap spends and selects nothing and leaves the button on, but it marks
        // the shop to open when the map loads next.
        Host.Click(wheel.boostUseButton);

        Assert.Equal(0, DataManager.GetCollectableAmount(CollectableTypes.boost, AmountTypes.spent));
        Assert.Empty(UI.SelectMenu.instance.selected[ObjectKinds.boost]);
        Assert.True(wheel.boostUseButton.interactable);
        Assert.True(Loader.openShopOnMapLoad);
    }
}
