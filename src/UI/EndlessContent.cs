/*
 * Fills one entry of the endless-mode map list. Init reads whether the map is unlocked and builds
 * an upper-case title from the map name and its world number. It shows the stored record, then
 * applies one of two looks. Unlocked entries get the level icon, a hidden lock, green status and a
 * live play button wired to Play. Locked entries get a visible lock, red status and an inactive
 * button. Play starts the endless level for the stored map type.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EndlessContent : MonoBehaviour
    {
        public MapTypes mapType;
        public Image icon;
        public Image lockIcon;
        public Text title;
        public Text highscore;
        public Text status;
        public Button playButton;

        /// <summary>
        /// Reddish orange is used for the locked status text and green for the unlocked one.
        /// </summary>
        Color colorLocked = new Color(0.74f, 0.19f, 0.07f);
        Color colorUnlocked = new Color(0.27f, 0.49f, 0f);

        bool unlocked { get; set; }

        public void Init(MapTypes type, int index)
        {
            unlocked = DataManager.IsMapUnlocked(type);

            //type
            mapType = type;

            //title
            if (title != null)
            {
                // index is zero-based, so the first entry shows world 1. The whole title is
                // upper-cased after the texts are joined.
                title.text = (TextManager.GetText(Helper.GetNameFromEnum(ObjectKinds.map, (int)type)) + " (" + TextManager.GetText(TextTypes.world) + " " + (index + 1) + ")").ToUpper();
            }

            //score
            if (highscore != null)
            {
                highscore.text = (TextManager.GetText(TextTypes.record) + "   " + DataManager.GetEndlessHighscore(type)).ToUpper();
            }

            //check if unlocked            
            if (unlocked || (Settings.debug && Settings.unlockAllEndlessLevels))
            {
                if (icon != null)
                {
                    icon.sprite = Icons.GetIcon(ObjectKinds.level, (int)mapType);
                }

                if (lockIcon != null)
                {
                    lockIcon.enabled = false;
                }

                if (status != null)
                {
                    status.SetText(TextTypes.unlocked);
                    status.color = colorUnlocked;
                }

                if (playButton != null)
                {
                    playButton.interactable = true;

                    // The listener is only added in the unlocked branch, so a locked entry has no
                    // click handler at all.
                    playButton.onClick.AddListener(Play);
                }
            }
            else
            {
                if (lockIcon != null)
                {
                    lockIcon.enabled = true;
                }

                if (status != null)
                {
                    status.SetText(TextTypes.locked);
                    status.color = colorLocked;
                }

                if (playButton != null)
                {
                    playButton.interactable = false;
                }
            }
        }

        void Play()
        {
            // Clicks are ignored while input is blocked. The sound plays only after the endless
            // level has been requested.
            if (!InputManager.clickAllowed) return;

            GameManager.PlayEndlessLevel(mapType);

            AudioManager.PlayCollection((int)AudioTypes.mapLevelSelect, AudioKinds.general);
        }
    }
}
