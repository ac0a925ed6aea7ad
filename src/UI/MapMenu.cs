/*
 * Runs the map scene's menu. Start scales the canvas and map, sets texts and button handlers and
 * shows the star, diamond and boost counts. After a short delay it enables clicks and opens at
 * most one window before fading in. The counters stay current through OnDiamondChange and
 * OnBoostChange, which the static CollectableChanged raises on the current instance. Each click
 * handler checks clickAllowed first and then plays a sound.
 */
using Prime31;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI {
	public class MapMenu : MonoBehaviour
	{
		public Transform canvasMenu;
		public RectTransform mapContent;
		public Canvas canvas;
		public CanvasScaler canvasScaler;
		public Button backButton;
		public Button endlessWindowButton;
		public Text endlessWindowButtonText;
		public Button upgradeWindowButton;
		public CanvasGroup upgradeWindowButtonCanvasGroup;
		public Text upgradeWindowButtonText;
		public Button shopButton;
		public Text boostAmount;
		public Button starsPopupButton;
		public Button diamondPopupButton;
		public Text diamondAmount;
		public Text starsAmount;
		public Popup starsExplanation;
		public Popup diamondsExplanation;
		public Font fontArial;
		public Popup purchasePopup;
		public delegate void OnIntChangedDelegate(int newVal);
		public event OnIntChangedDelegate OnDiamondChange;
		public event OnIntChangedDelegate OnBoostChange;
		internal static MapMenu instance{get;private set;}

		void Awake()
		{
			if(instance == null)
			{
				instance = this;
			}
		}
	
		IEnumerator Start(){
			if(Settings.isEditor){
				Loader.InitLoadData();
				yield return new WaitForSeconds(0.5f);
				Helper.Log("-- MapMenu --");
			}
			Helper.ScaleCanvas(canvas, canvasScaler);
			SetText();
			ScaleMapContent();
			SetButtonActions();
			SetBoostAmount(DataManager.GetCollectableAmount(CollectableTypes.boost, AmountTypes.all));
			// The handler is added after the initial value is written, so later boost changes
			// reported through CollectableChanged rewrite the same text.
			OnBoostChange += (int val) => {
				SetBoostAmount(val);
			};
			if(starsAmount != null){
				starsAmount.text = DataManager.GetTotalStars().ToString();
			}
			if(diamondAmount != null){
				diamondAmount.text = DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.all).ToString();
				// Subscribed only when the label exists, so the handler never writes to a missing
				// label.
				OnDiamondChange += (int val) => {
					diamondAmount.text = val.ToString();
				};
			}

			int diamondsAvailable = DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.all);
			int diamondsSpent = DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent);

			// Having 50 diamonds and none spent decides two things. Below 50 with nothing spent,
			// the upgrade button is hidden and cannot be clicked. At 50 or more with nothing
			// spent, the reminder window may open below. Once any diamond is spent, neither
			// applies.
			if(diamondsAvailable < 50 && diamondsSpent == 0 && upgradeWindowButtonCanvasGroup != null){
				upgradeWindowButtonCanvasGroup.interactable = false;
				upgradeWindowButtonCanvasGroup.blocksRaycasts = false;
				upgradeWindowButtonCanvasGroup.alpha = 0f;
			}

			UpgradeWindow.Init();

			yield return new WaitForSeconds(0.1f);
			// Clicks are enabled before any window opens and before the fade-in, unlike the main
			// menu, which enables them after its fade.
			InputManager.clickAllowed = true;

			// At most one window opens, in this priority. First comes the shop when the loader
			// asked for it, which records the level to return to and clears the flag. Next is the
			// boss-slain window right after the first victory on a boss level, checked by a
			// victory count of exactly 1. Otherwise the upgrade reminder opens.
			if(Loader.openShopOnMapLoad){
				if(ShopWindow.instance != null){
					if(GameManager.playData != null){
						ShopWindow.instance.levelReturn = GameManager.playData.level;
					}
					ShopWindow.instance.OpenWindow();
				}
				Loader.openShopOnMapLoad = false;
			}else if(
				BossSlainWindow.instance != null &&
				GameManager.playData != null &&
				GameManager.playData.bossLevel &&
				GameManager.playData.levelResult == LevelResults.victory &&
				DataManager.GetVictoryAmount(GameManager.playData.level) == 1
			){
				BossSlainWindow.instance.Show(GameManager.playData.level, GameManager.playData.bossType);
			}else if(
				diamondsAvailable >= 50 &&
				diamondsSpent == 0 &&
				UpgradeReminderWindow.instance != null
			){
				UpgradeReminderWindow.instance.OpenWindow();
			}

			yield return StartCoroutine(Loader.instance.ChangeFade(true));
		}


		void SetBoostAmount(int amount){
			if(boostAmount == null || boostAmount.text == null){
				return;
			}
			if(DataManager.IsFullVersion()){
				// The full version shows an infinity sign using rich-text size and bold tags, and
				// switches the alignment and, when assigned, the font. Otherwise the text is the
				// count over the maximum; for example, 3 gives "3/" followed by
				// Settings.maxBoostAmount.
				boostAmount.text = "<size=100><b>∞</b></size>";
				boostAmount.alignment = TextAnchor.LowerCenter;
				boostAmount.alignByGeometry = false;
				if(fontArial != null){
					boostAmount.font = fontArial;
				}
			}else{
				boostAmount.text = amount.ToString() + "/" + Settings.maxBoostAmount;
			}
		}

		void SetText(){ 
			if(endlessWindowButtonText != null){
				endlessWindowButtonText.SetText(TextTypes.endlessButton);
			}
			if(upgradeWindowButtonText != null){
				upgradeWindowButtonText.SetText(TextTypes.upgradeButton);
			}
			if(starsExplanation != null){
				starsExplanation.title.SetText(TextTypes.starsExplanationTitle, false);
				starsExplanation.message.SetText(TextTypes.starsExplanationText, false);
			}
			if(diamondsExplanation != null){
				diamondsExplanation.title.SetText(TextTypes.diamondsExplanationTitle, false);
				diamondsExplanation.message.SetText(TextTypes.diamondsExplanationText, false);
			}
		}

		void ScaleMapContent(){
			if(mapContent == null || canvas == null || canvasScaler == null){
				return;
			}
			if(!Mathf.Approximately(canvas.pixelRect.height, canvasScaler.referenceResolution.y)){
				// Applies only when the canvas pixel height differs from the reference height. The
				// multiplier is floored at 1, so the map can grow but never shrink, and each call
				// multiplies the current scale again.
				mapContent.localScale = mapContent.localScale * Mathf.Max(Helper.GetAspectMultiplier(canvas, canvasScaler), 1f);
			}
		}

		/// <summary>
		/// Static entry point for collectable changes. It does nothing without a live instance or
		/// subscribers, and ignores types other than diamond and boost.
		/// </summary>
		public static void CollectableChanged(CollectableTypes type, int val){
			if(instance == null){
				return;
			}
			if(type == CollectableTypes.diamond && instance.OnDiamondChange != null){
				instance.OnDiamondChange(val);
			}else if(type == CollectableTypes.boost && instance.OnBoostChange != null){
				instance.OnBoostChange(val);
			}
		}

		void SetButtonActions(){
			if(backButton != null){
				backButton.onClick.AddListener(Back);
			}
			if(endlessWindowButton != null){
				endlessWindowButton.onClick.AddListener(EndlessWindowOpen);
			}
			if(upgradeWindowButton != null){
				upgradeWindowButton.onClick.AddListener(UpgradeWindowOpen);
			}
			if(shopButton != null){
				shopButton.onClick.AddListener(ShopWindowOpen);
			}
			if(starsPopupButton != null){
				starsPopupButton.onClick.AddListener(StarsPopupOpen);
			}
			if(diamondPopupButton != null){
				diamondPopupButton.onClick.AddListener(DiamondsPopupOpen);
			}
		}
		void Back(){
			if(!InputManager.clickAllowed){
				return;
			}
			Loader.LoadScene(GameScenes.mainMenu);
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}

		/// <summary>
		/// Starts level 1 directly and plays the level-select sound instead of the click sound.
		/// </summary>
		void TestLevel(){
			if(!InputManager.clickAllowed){
				return;
			}
			GameManager.PlayLevel(1);
			AudioManager.PlayCollection((int)AudioTypes.mapLevelSelect, AudioKinds.general);
		}

		void EndlessWindowOpen(){
			if(!InputManager.clickAllowed){
				return;
			}
			if(EndlessWindow.instance != null){
				EndlessWindow.instance.OpenWindow();
			}
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}

		void UpgradeWindowOpen(){
			if(!InputManager.clickAllowed){
				return;
			}
			if(UpgradeWindow.instance != null){
				UpgradeWindow.instance.OpenWindow();
			}
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}

		void StarsPopupOpen(){
			if(!InputManager.clickAllowed){
				return;
			}
			if(starsExplanation != null){
				starsExplanation.Show();
			}
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}

		void DiamondsPopupOpen(){
			if(!InputManager.clickAllowed){
				return;
			}
			if(diamondsExplanation != null){
				diamondsExplanation.Show();
			}
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}
		public void ShopWindowOpen(){
			if(!InputManager.clickAllowed){
				return;
			}
			if(ShopWindow.instance != null){
				ShopWindow.instance.OpenWindow();
			}
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}
	}
}
