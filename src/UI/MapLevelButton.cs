/*
 * Represents one level on the map. Init stores the level number, hooks the click handler and sets
 * the button's look from saved progress. A click routes to the full-version window, the boss
 * window, the challenge window or straight into the level, in that priority.
 */
using Prime31;
using UnityEngine;
using UnityEngine.UI;

namespace UI {

	public class MapLevelButton : MonoBehaviour {

		public Button button;
		public Image flag;
		public Image flagLocked;
		public Image checkMarkIcon;
		public Image midLevelIcon;
		public Image endLevelIcon;
		public Image[] starIcons;
		public CanvasGroup glowCircle;

		public int level{get;private set;}
		/// <summary>
		/// Each call adds another click listener, so calling Init more than once makes one click
		/// act more than once.
		/// </summary>
		public void Init(int lv){
			level = lv;
			if(button == null){
				button = transform.GetComponent<Button>();
			}
			if(button != null){
				button.onClick.AddListener(ButtonAction);
			}
			if(glowCircle != null){
				glowCircle.alpha = 0f;
			}
			SetStatus();
		}

		void ButtonAction(){
			if(!InputManager.clickAllowed){
				return;
			}
			if(level >= Settings.fullVersionLevelLock && !DataManager.IsFullVersion() && FullVersionWindow.instance != null){
				FullVersionWindow.instance.OpenWindow();
			}else if(Map.endLevels.Contains(level) && !DataManager.HasLevelBeenPlayed(level) && BossWindow.instance != null){
				BossWindow.instance.Show(level);
			}else if(Settings.specialLevels.ContainsKey(level) && DataManager.GetVictoryAmount(level) == 0 && ChallengeWindow.instance != null){
				ChallengeWindow.instance.Show(level);
			}else{
				GameManager.PlayLevel(level);
				AudioManager.PlayCollection((int)AudioTypes.mapLevelSelect, AudioKinds.general);
			}
		}

		void SetStatus(){
			// The +1 makes the level after the highest won playable. With 7 the highest won,
			// levels 1 to 8 are unlocked, and level 8 glows if it has no stars.
			int highestVictoryLevelPlayed = Mathf.Max(DataManager.GetHighestVictoryLevelPlayed(), 0) + 1;

			if(level <= highestVictoryLevelPlayed){
				button.interactable = true;
				SetFlagIcon(true);
				if(level == highestVictoryLevelPlayed){
					int starAmount = DataManager.GetLevelStarAmount(level);
					if(starAmount == 0 && glowCircle != null){
						glowCircle.alpha = 1f;
					}
				}
			}else{
				SetFlagIcon(false);
			}
			// Runs for locked levels too, so mode icons show on locked buttons as well.
			SetLevelModeIcon();
		}
		void SetFlagIcon(bool unlocked){
			if(flag == null || flagLocked == null){
				return;
			}
			if(unlocked){
				flagLocked.enabled = false;
				flag.enabled = true;
				SetStarsIcon();
			}else{
				flagLocked.enabled = true;
				flag.enabled = false;
				HideStarsIcon();
			}
		}

		void HideStarsIcon(){
			foreach(Image icon in starIcons){
				if(icon != null){
					icon.enabled = false;
				}
			}					
		}
		void SetStarsIcon(){
			int starAmount = DataManager.GetLevelStarAmount(level);
			for(int i = 0; i < starIcons.Length; i++){
				// Shows the first starAmount icons and hides the rest. Example: 2 stars with three
				// icons shows the first two.
				if(i < starAmount){
					starIcons[i].enabled =true;
				}else{
					starIcons[i].enabled = false;
				}
			}
		}

		void SetLevelModeIcon(){
			if(midLevelIcon == null || endLevelIcon == null || checkMarkIcon == null){
				return;
			}
			midLevelIcon.enabled = false;
			endLevelIcon.enabled = false;
			checkMarkIcon.enabled = false;
			// A won level shows only the check mark, so mid and end icons appear only on levels
			// not yet won.
			if(DataManager.GetVictoryAmount(level) > 0){
				checkMarkIcon.enabled = true;
			}else if(Map.midLevels.Contains(level)){ 
				midLevelIcon.enabled = true;
			}else if(Map.endLevels.Contains(level)){ 
				endLevelIcon.enabled = true;
			}
		}
	}
}
