/*
 * Shows the shop: a boost counter with slider and an ad button that earns one boost, plus buy and
 * restore buttons for the full version. Each open redraws both sections and starts AdReadyCheck,
 * which polls while the window stays open; closing with levelReturn set starts that level. The
 * static methods GiveAdReward and GiveFullVersion are entered from outside the window, change
 * DataManager data, save it, and redraw through instance only when the window is open. In the
 * editor, buying and restoring grant the full version directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
  public class ShopWindow : Window {
    /// <summary>
    /// Set by the first instance to wake; the static callbacks reach the window only through it.
    /// </summary>
    public static ShopWindow instance { get; private set; }

    public RectTransform container;
    public Text boostTitle;
    public Text boostAmountText;
    public Slider boostSlider;
    public Button getBoostButton;
    public Text getBoostButtonText;
    public Image getBoostButtonIcon;
    public Text fullVersionTitle;
    public Text fullVersionReasonText1;
    public Text fullVersionReasonText2;
    public Text fullVersionReasonText3;
    public Text fullVersionReasonText4;
    public Text fullVersionReasonText5;
    public Button buyFullVersion;
    public Text fullVersionButtonText;
    public Button restoreButton;
    public Text restoreButtonText;

    // Give back item input
    public int levelReturn = -1;

    // Currencies
		private Dictionary<CurrencyTypes, CurrencyContent> currencies { get; set; }

    private void Awake () {
      if (instance == null) instance = this;
    }

    // Start
    private void Start () {
      InitWindow ();
      
      // Content
      if (title != null) title.SetText (TextTypes.currencyWindowTitle);

      // Prepare!
      PrepareWindow ();
    }

    // Prepare window for presenting
    private void PrepareWindow () {
      if (boostTitle != null) boostTitle.SetText (TextTypes.shopBoostTitle);
      if (getBoostButtonText != null) getBoostButtonText.SetText (TextTypes.shopGetBoostsButton);
      if (getBoostButton != null) getBoostButton.onClick.AddListener (GetBoosts);

      // Full version
      if (fullVersionTitle != null) fullVersionTitle.SetText (TextTypes.shopFullVersionTitle);
      if (fullVersionReasonText1 != null) fullVersionReasonText1.SetText (TextTypes.shopFullVersionReason1);
      if (fullVersionReasonText2 != null) fullVersionReasonText2.SetText (TextTypes.shopFullVersionReason2);
      if (fullVersionReasonText3 != null) fullVersionReasonText3.SetText (TextTypes.shopFullVersionReason3);
      if (fullVersionReasonText4 != null) fullVersionReasonText4.SetText (TextTypes.shopFullVersionReason4);
      if (fullVersionReasonText5 != null) fullVersionReasonText5.SetText (TextTypes.shopFullVersionReason5);
      if (restoreButtonText != null) restoreButtonText.SetText (TextTypes.shopFullVersionRestore);
      if (buyFullVersion != null) buyFullVersion.onClick.AddListener (BuyFullVersion);
      if (restoreButton != null) restoreButton.onClick.AddListener (RestoreFullVersion);

      // Subscribed once, in Start, so every later open or close runs WindowToggle.
      this.OnWindowToggle += WindowToggle;
    }

    // Check availabilities
    private void WindowToggle (bool state) {
      if (state) {
        // Boost content
        SetBoostContent ();
        // Full version content
        SetFullVersionContent ();
        // Handles boost and full version button state
        StartCoroutine (AdReadyCheck ());

      } else if (this.levelReturn >= 0) {
        // Restart level
        GameManager.PlayLevel (levelReturn);
        // Reset after use so a later close does not relaunch the level; -1 means no level is
        // waiting.
        this.levelReturn = -1;
      }
    }

    // Set up boost content
    private void SetBoostContent () {
      // With the full version the count shows an infinity sign, the slider is full and the ad
      // button stays disabled, because AdReadyCheck does not loop in that case.
      if (DataManager.IsFullVersion ()) {
        if (this.boostAmountText != null) {
          boostAmountText.text = "<size=70><b>∞</b></size>";
          boostAmountText.alignment = TextAnchor.LowerCenter;
        }
        this.SetBoostSlider (Settings.maxBoostAmount);
        this.SetBoostButtonStatus (false);

      } else {
      // Normal content
        int boostAmount = DataManager.GetCollectableAmount (CollectableTypes.boost, AmountTypes.all);

        if (this.boostAmountText != null) {
          // With 3 boosts and a maximum of 5 this reads 3/5, a space, and the localized phrase.
          boostAmountText.text = boostAmount + "/" + Settings.maxBoostAmount + " " + TextManager.GetText (TextTypes.shopBoostsAvailable);
        }

        this.SetBoostSlider (boostAmount);
      }
    }

    private void SetBoostSlider (int val) {
      if (boostSlider != null) {
        // The maximum is set first because Slider clamps value to its range; setting value against
        // a smaller old maximum would cut it off.
        boostSlider.maxValue = Settings.maxBoostAmount;
        boostSlider.value = val;
      }
    }

    // Set boost button status
    private void SetBoostButtonStatus (bool state) {
      // Video available
      if (state) {
        if (getBoostButton != null) getBoostButton.interactable = true;
        // Only alpha changes and the colour channels are kept: enabled is fully opaque, disabled
        // fades the text to 0.65 and the icon to 0.6.
        if (getBoostButtonText != null) getBoostButtonText.color = new Color (getBoostButtonText.color.r, getBoostButtonText.color.g, getBoostButtonText.color.b, 255f/255f);
        if (getBoostButtonIcon != null) getBoostButtonIcon.color = new Color (getBoostButtonIcon.color.r, getBoostButtonIcon.color.g, getBoostButtonIcon.color.b, 255f/255f);
      } else {
        if (getBoostButton != null) getBoostButton.interactable = false;
        if (getBoostButtonText != null) getBoostButtonText.color = new Color (getBoostButtonText.color.r, getBoostButtonText.color.g, getBoostButtonText.color.b, 0.65f);
        if (getBoostButtonIcon != null) getBoostButtonIcon.color = new Color (getBoostButtonIcon.color.r, getBoostButtonIcon.color.g, getBoostButtonIcon.color.b, 0.6f);
      }
    }

    // Check ad availability while window is open
    private IEnumerator AdReadyCheck () {
      // The first check comes after a short wait, then one every 0.2 seconds until the window
      // closes or the full version is owned.
      yield return new WaitForSeconds (0.01f);

      // Handles boost advertisement button interactability
      while (opened && !DataManager.IsFullVersion ()) {
        int boostAmount = DataManager.GetCollectableAmount (CollectableTypes.boost, AmountTypes.all);

        // Usable only below the boost cap and with an ad ready; at the cap it stays off even when
        // an ad is available.
        if (boostAmount < Settings.maxBoostAmount && AdManager.IsAdReady (string.Empty)) this.SetBoostButtonStatus (true);
        else this.SetBoostButtonStatus (false);

        yield return new WaitForSeconds (0.2f);
      }
    }

    // Set up full version content
    private void SetFullVersionContent () {
      if (DataManager.IsFullVersion ()) {
        // Buttons
        if (buyFullVersion != null) buyFullVersion.interactable = false;
        if (restoreButton != null) restoreButton.interactable = false;
        if (restoreButtonText != null) restoreButtonText.color = new Color (restoreButtonText.color.r, restoreButtonText.color.g, restoreButtonText.color.b, 0.7f);

        if (fullVersionButtonText != null) {
          fullVersionButtonText.SetText (TextTypes.fullVersionUnlocked);
          fullVersionButtonText.color = new Color (fullVersionButtonText.color.r, fullVersionButtonText.color.g, fullVersionButtonText.color.b, 0.7f);
        }

      } else {
        // Buttons
        if (buyFullVersion != null) buyFullVersion.interactable = true;
        if (restoreButton != null) restoreButton.interactable = true;
        if (restoreButtonText != null) restoreButtonText.color = new Color (restoreButtonText.color.r, restoreButtonText.color.g, restoreButtonText.color.b, 255f/255f);

        if (fullVersionButtonText != null) {
          // Normal content
          string price = Purchaser.GetLocalizedPrice (Settings.fullVersionItemID);
          // Falls back to the fixed price string when the store gives no localized price, null or
          // empty.
          if (String.IsNullOrEmpty (price)) price = Settings.fullVersionUnlocalizedPrice;
          // The localized prefix and the price are joined by a space and upper-cased as a whole.
          fullVersionButtonText.text = (TextManager.GetText (TextTypes.shopFullVersionButtonPrePrice) + " " + price).ToUpper ();
          fullVersionButtonText.color = new Color (fullVersionButtonText.color.r, fullVersionButtonText.color.g, fullVersionButtonText.color.b, 255f/255f);
        }
      }
    }

    // Get boosts: Show ad
    private void GetBoosts () {
      if (!InputManager.clickAllowed) return;
      // Turn off close button while ad runs
      if (Settings.isEditor) this.closeButton.interactable = false;

      // In the editor the close button was disabled just before this; GiveAdReward re-enables it
      // through CloseButtonActivate.
      AdManager.ShowAd (string.Empty);
    }

    // Give ad reward. AdCallback calls this function
    public static void GiveAdReward () {
      // Boost reward audio
      AudioManager.PlayCollection ((int)AudioTypes.shopAdSuccess, AudioKinds.general);

      // The reward sound above plays even when the cap is already reached and nothing gets added.
      int boostAmount = DataManager.GetCollectableAmount (CollectableTypes.boost, AmountTypes.all);
        
      // One boost per ad, and only below the cap, so this path never takes the total past
      // maxBoostAmount.
      if (boostAmount < Settings.maxBoostAmount) {
        // add 1 boost
        DataManager.SetCollectableAmount (CollectableTypes.boost, AmountTypes.bought, 1, true);
        DataManager.Save ();
      }

      // instance is checked because this static callback can arrive when no shop exists or it is
      // closed.
      if (instance != null && instance.opened) instance.SetBoostContent ();
      
      // Close button
      if (Settings.isEditor && instance != null) instance.Invoke ("CloseButtonActivate", 0.05f);
    }

    // Activate close button
    private void CloseButtonActivate () {
      // Runs by name 0.05 seconds of scaled time after GiveAdReward schedules it.
      if (instance != null) instance.closeButton.interactable = true;
    }

    // Buy full version: Open purchase popup
    public static void BuyFullVersion () {
      if (!InputManager.clickAllowed) return;

      // The editor skips the store and grants the full version at once.
      if (Settings.isEditor) GiveFullVersion ();
      else Purchaser.BuyProduct (Settings.fullVersionItemID);
    }

    // Restore full version
    public static void RestoreFullVersion () {
      if (!InputManager.clickAllowed) return;

      if (Settings.isEditor) GiveFullVersion ();
      else Purchaser.RestorePurchases ();
    }

    // Full version reward
    public static void GiveFullVersion () {
        DataManager.SetFullVersion ();

        // Give max boosts because full version includes unlimited boosts
        int currentBoosts = DataManager.GetCollectableAmount (CollectableTypes.boost, AmountTypes.all);
        // Tops boosts up to the cap: with a maximum of 5 and 2 owned, 3 are added as bought.
        DataManager.SetCollectableAmount (CollectableTypes.boost, AmountTypes.bought, (Settings.maxBoostAmount - currentBoosts), true);

        DataManager.Save ();

      // Update window content
      if (instance != null && instance.opened) {
        // Reward audio
        AudioManager.PlayCollection ((int)AudioTypes.shopPurchaseSuccess, AudioKinds.general);

        // Both sections are redrawn, and the reward sound above plays, only when the shop is open;
        // the data change and save happen either way.
        instance.SetFullVersionContent ();
        instance.SetBoostContent ();
      }

      // Fullversion window callback - Close window if open
      FullVersionWindow.BoughtCallback ();
    }
  }
}
