/*
 * Tests for the shop window, which OpenShop opens on the map after one won level with a chosen
 * number of bought boosts. Ads are made ready with a chosen result through
 * Advertisement.MakeReady, and a short run lets the shop notice them. Purchases and restores end
 * in a popup, whose text PopupText returns after checking that the popup is shown.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 9: the shop gives boosts for watched ads and sells the full version through the store,
/// whose stand-in never sells: the full version stays locked.
/// </summary>
[Collection("Game")]
public class ShopTests
{
    static UI.ShopWindow OpenShop(int boosts = 0) {
        Game.Boot();
        MapTests.Won(1);
        DataManager.SetCollectableAmount(CollectableTypes.boost, AmountTypes.bought, boosts);
        MapTests.OpenMap();
        Assert.True(Host.Click(Host.Find<UI.MapMenu>().shopButton));
        return UI.ShopWindow.instance;
    }

    static int Boosts() {
        return DataManager.GetCollectableAmount(CollectableTypes.boost);
    }

    static string PopupText() {
        UI.Popup popup = Host.Find<UI.MapMenu>().purchasePopup;
        Assert.Equal(1f, popup.window.alpha);
        return popup.message.text;
    }

    [Fact]
    public void AFinishedAdGivesABoostAndASkippedOneNone() {
        UI.ShopWindow shop = OpenShop();
        // The next ad reports Finished; half a second lets the shop pick it up.
        Advertisement.MakeReady(null, ShowResult.Finished);
        Host.Run(0.5f);

        Assert.True(Host.Click(shop.getBoostButton));
        Assert.Equal(1, Boosts());
        Assert.StartsWith("1/" + Settings.maxBoostAmount, shop.boostAmountText.text);
        // The shop and the map counters both show the new count.
        Assert.Equal("1/" + Settings.maxBoostAmount, Host.Find<UI.MapMenu>().boostAmount.text);

        Advertisement.MakeReady(null, ShowResult.Skipped);
        Host.Run(0.5f);
        Assert.True(Host.Click(shop.getBoostButton));
        // A skipped ad adds nothing: the count stays at 1.
        Assert.Equal(1, Boosts());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheGetBoostButtonIsInactiveWithoutAReadyAdAndAtTheCap() {
        UI.ShopWindow shop = OpenShop(Settings.maxBoostAmount - 1);
        Host.Run(0.5f);
        // With no ad ready the button is off even below the cap.
        Assert.False(shop.getBoostButton.interactable);

        Advertisement.MakeReady(null, ShowResult.Finished);
        Host.Run(0.5f);
        Assert.True(Host.Click(shop.getBoostButton));
        Host.Run(0.5f);

        Assert.Equal(Settings.maxBoostAmount, Boosts());
        Advertisement.MakeReady(null, ShowResult.Finished);
        Host.Run(0.5f);
        // At the cap the button stays off even though an ad is ready.
        Assert.False(shop.getBoostButton.interactable);
    }

    [Fact]
    public void BuyingTheFullVersionFailsUnpaidAndItStaysLocked() {
        UI.ShopWindow shop = OpenShop();
        UnityPurchasing.SetAvailableToPurchase(Settings.fullVersionItemID, true);

        Assert.True(Host.Click(shop.buyFullVersion));
        Host.Run(0.5f);

        // The store offers the item, but the purchase ends with the failure text and the full
        // version stays locked.
        Assert.StartsWith(TextManager.GetText(TextTypes.purchaseFailed), PopupText());
        Assert.False(DataManager.IsFullVersion());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RestoreFindsNothingToRestore() {
        UI.ShopWindow shop = OpenShop();

        Assert.True(Host.Click(shop.restoreButton));
        Host.Run(0.5f);

        Assert.Equal(TextManager.GetText(TextTypes.purchaseRestoreNotAvailable), PopupText());
        Assert.False(DataManager.IsFullVersion());
    }

    [Fact]
    public void TheShopOpenedFromALevelsResultReplaysThatLevelOnClose() {
        Game.Boot();
        MapTests.Won(7);
        GameManager.playData = new PlayData(7) { levelResult = LevelResults.defeat };
        Loader.openShopOnMapLoad = true;
        MapTests.OpenMap();
        Assert.Equal(1f, UI.ShopWindow.instance.window.alpha);
        // The map opens the shop on loading and clears the flag, so it shows only once.
        Assert.False(Loader.openShopOnMapLoad);

        // Closing leads back into level 7 instead of staying on the map.
        Assert.True(Host.Click(UI.ShopWindow.instance.closeButton));

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 5f));
        Assert.Equal(7, GameManager.playData.level);
        Assert.Empty(Host.errors);
    }
}
