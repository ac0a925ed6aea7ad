/*
 * Runs the dialog that unlocks a boss level. Show stores the level, compares the player's total
 * stars from DataManager with the requirement for that level's world, fills in the text, slider,
 * button and glow, and then opens the window. Unlock is attached to the button in Start; it plays
 * a sound, closes the window and starts the level that Show stored. Show must therefore run before
 * the button can be pressed.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class BossWindow : Window
    {
        public static BossWindow instance { get; private set; }

        public Text info;
        public Slider slider;
        public Text sliderText;
        public Image glow;
        public Button unlockButton;
        public Text unlockButtonText;

        int level;

        void Awake()
        {
            // Only the first BossWindow to wake becomes the shared instance, and later ones leave
            // it unchanged.
            if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            InitWindow();

            if (title != null)
            {
                title.SetText(TextTypes.bossWindowTitle);
            }

            if (unlockButton != null)
            {
                unlockButton.onClick.AddListener(Unlock);
            }
        }

        public void Show(int lv)
        {
            level = lv;

            //counter: stars, slider
            int starsAvailable = DataManager.GetTotalStars();
            int starsNeeded = GetLevelStarsNeeded(level);

            // The slider never goes past full. With 50 stars and 44 needed, it shows 44, and the
            // button is still allowed because 50 >= 44.
            int starsToShown = Mathf.Clamp(starsAvailable, 0, starsNeeded);
            bool unlockAllowed = (starsAvailable >= starsNeeded);

            if (info != null)
            {
                info.text = TextManager.GetText(TextTypes.bossWindowText).Replace("#amount", starsNeeded.ToString());
            }

            if (slider != null)
            {
                slider.maxValue = starsNeeded;
                slider.value = starsToShown;
            }

            if (sliderText != null)
            {
                sliderText.text = starsToShown + "/" + starsNeeded;
                // The font shrinks by one size per character, within 10 to 30. "20/44" has 5
                // characters, giving 42 - 5 = 37, which is clamped to 30. The text needs 13 or
                // more characters before the size drops below 30.
                sliderText.fontSize = Mathf.Clamp(42 - sliderText.text.Length, 10, 30);
            }

            //disable unlock button if we dont have enought stars to unlock boss level
            if (unlockButton != null)
            {
                // The debug setting makes the button clickable without enough stars. The text and
                // glow below still follow unlockAllowed.
                if (Settings.debug && Settings.alwaysAllowBossLevel)
                {
                    unlockButton.interactable = true;
                }
                else
                {
                    unlockButton.interactable = unlockAllowed;
                }
            }

            if (unlockButtonText != null)
            {
                if (unlockAllowed)
                {
                    unlockButtonText.SetText(TextTypes.bossWindowUnlock);

                    if (glow != null)
                    {
                        glow.enabled = true;
                    }
                }
                else
                {
                    unlockButtonText.SetText(TextTypes.bossWindowNotEnough);

                    if (glow != null)
                    {
                        glow.enabled = false;
                    }
                }
            }

            OpenWindow();
        }

        void Unlock()
        {
            AudioManager.PlayCollection((int)AudioTypes.bossUnlock, AudioKinds.general);

            CloseWindow();

            Helper.Log("Play level: " + level);

            GameManager.PlayLevel(level);
        }

        /// <summary>
        /// Integer division groups levels by world. Level 20 gives ((2-1)*8+6.63336)*3 = 43.9,
        /// rounded to 44; level 10 gives 19.9, rounded to 20.
        /// </summary>
        int GetLevelStarsNeeded(int level)
        {
            // Every level in the same block of levelsPerWorld gets the same requirement, because
            // the floor of the quotient picks the world.
            float count = ((Mathf.Floor(level / Settings.levelsPerWorld) - 1) * 8 + 6.63336f) * 3;
            return Mathf.RoundToInt(count);
        }
    }
}
