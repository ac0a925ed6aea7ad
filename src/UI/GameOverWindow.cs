/*
 * Shows the end-of-level result panel. Start localizes the fixed labels, hides the banners, stars
 * and endless panel, closes the window and wires the replay and next buttons. DisplayResult then
 * reads GameManager.playData to fill either the normal-level view (victory or defeat, stars,
 * diamond bonus and totals) or the endless view (score and best score), and opens the window. The
 * buttons return to the map menu scene or restart the same level or endless map, and both ignore
 * clicks while InputManager.clickAllowed is false. DisplayResult has to run after playData holds
 * the finished level's result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GameOverWindow : Window
    {
        public Image glow;
        public Image[] starIcons;

        public Button replayButton;
        public Text replayButtonText;

        public Button nextButton;
        public Text nextButtonText;

        public Image victoryBanner;
        public Image defeatBanner;

        public CanvasGroup stars;
        public CanvasGroup normalScore;
        public Text diamondLevelBonusTitle;
        public Text diamondLevelBonus;
        public Text diamondCollectedTitle;
        public Text diamondCollected;
        public Text diamondTotalTitle;
        public Text diamondTotal;

        public CanvasGroup endlessScore;
        public Text bestScoreTile;
        public Text bestScoreAmount;

        public CanvasGroup canvas;

        /// <summary>
        /// Static handle set by the first instance to wake; a later instance leaves it unchanged
        /// and is not destroyed.
        /// </summary>
        public static GameOverWindow instance { get; private set; }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        /// <summary>
        /// Banners, endless panel and stars start hidden so DisplayResult can reveal only the parts
        /// that fit the finished level; the window is closed only after its labels are localized.
        /// </summary>
        void Start()
        {
            // init Window
            InitWindow();

            //init objects
            if (victoryBanner != null)
            {
                victoryBanner.enabled = false;
            }

            if (defeatBanner != null)
            {
                defeatBanner.enabled = false;
            }

            if (endlessScore != null)
            {
                endlessScore.alpha = 0f;
            }

            if (stars != null)
            {
                stars.alpha = 0f;
            }

            if (diamondLevelBonusTitle != null)
            {
                diamondLevelBonusTitle.SetText(TextTypes.diamondLevelBonus, false);
            }

            if (diamondCollectedTitle != null)
            {
                diamondCollectedTitle.SetText(TextTypes.diamondCollected, false);
            }

            if (diamondTotalTitle != null)
            {
                diamondTotalTitle.SetText(TextTypes.diamondTotal, false);
            }

            if (replayButtonText != null)
            {
                replayButtonText.SetText(TextTypes.replay, false);
            }

            if (nextButtonText != null)
            {
                nextButtonText.SetText(TextTypes.next, false);
            }

            // hide window
            CloseWindow();

            // Listeners are added in Start, so each window object attaches them once.
            SetButtonActions();
        }

        /// <summary>
        /// Returns without opening anything when playData is null. For a normal level it picks
        /// victory or defeat content, and a result that is neither still fills the diamond texts
        /// and shows the score panels. For endless it puts the run score in the title. Any other
        /// level type opens the window with whatever content it already has.
        /// </summary>
        public void DisplayResult()
        {
            if (GameManager.playData == null)
            {
                return;
            }

            // Read before the level-type branch because both the normal and endless views show it.
            int diamondCollectedAmount = GameManager.playData.collectAmount[CollectableTypes.diamond];
            int levelBonus = 0;

            if (GameManager.playData.levelType == LevelTypes.normal)
            {
                if (GameManager.playData.levelResult == LevelResults.victory)
                {
                    if (title != null)
                    {
                        title.SetText(TextTypes.victory, true);
                    }

                    if (victoryBanner != null)
                    {
                        victoryBanner.enabled = true;
                    }

                    if (glow != null)
                    {
                        glow.enabled = true;
                    }

                    // The star count is read from DataManager for this level rather than counted
                    // here.
                    SetStars(DataManager.GetLevelStarAmount(GameManager.playData.level));

                    // get level bonus if it was victory one time only
                    if (DataManager.GetVictoryAmount(GameManager.playData.level) == 1)
                    {
                        levelBonus = DataManager.lastBonus;
                    }
                }
                else if (GameManager.playData.levelResult == LevelResults.defeat)
                {
                    if (title != null)
                    {
                        title.SetText(TextTypes.defeat, true);
                    }

                    if (defeatBanner != null)
                    {
                        defeatBanner.enabled = true;
                    }

                    if (glow != null)
                    {
                        glow.enabled = false;
                    }

                    SetStars(0);
                }

                if (diamondLevelBonus != null)
                {
                    diamondLevelBonus.text = "+" + levelBonus;
                }

                if (diamondCollected != null)
                {
                    diamondCollected.text = "+" + diamondCollectedAmount;
                }

                if (diamondTotal != null)
                {
                    // The total adds DataManager.lastBonus to the collected amount, e.g. 12
                    // collected and a last bonus of 50 shows 62.
                    diamondTotal.text = (diamondCollectedAmount + DataManager.lastBonus).ToString();
                }

                if (normalScore != null)
                {
                    normalScore.alpha = 1f;
                }

                if (stars != null)
                {
                    stars.alpha = 1f;
                }
            }
            else if (GameManager.playData.levelType == LevelTypes.endless)
            {
                if (title != null)
                {
                    // In endless mode the title shows the raw score instead of a localized
                    // heading.
                    title.text = GameManager.playData.endlessScore.ToString();
                }

                if (bestScoreTile != null)
                {
                    bestScoreTile.SetText(TextTypes.bestScore, true);
                }

                if (bestScoreAmount != null)
                {
                    bestScoreAmount.text = DataManager.GetEndlessHighscore(GameManager.playData.mapType).ToString();
                }

                if (victoryBanner != null)
                {
                    victoryBanner.enabled = true;
                }

                if (glow != null)
                {
                    glow.enabled = true;
                }

                if (endlessScore != null)
                {
                    endlessScore.alpha = 1f;
                }

                if (normalScore != null)
                {
                    normalScore.alpha = 0f;
                }

                if (diamondTotal != null)
                {
                    // The endless total counts only collected diamonds, with no level bonus added.
                    diamondTotal.text = diamondCollectedAmount.ToString();
                }
            }

            OpenWindow();
        }

        /// <summary>
        /// Enables the first starsAmount icons and disables the rest, skipping null entries, e.g. 2
        /// stars with 3 icons enables indices 0 and 1 and disables 2; 0 hides all.
        /// </summary>
        private void SetStars(int starsAmount)
        {
            for (int i = 0; i < starIcons.Length; i++)
            {
                if (starIcons[i] != null)
                {
                    if (starsAmount > i)
                    {
                        starIcons[i].enabled = true;
                    }
                    else
                    {
                        starIcons[i].enabled = false;
                    }
                }
            }
        }

        private void SetButtonActions()
        {
            if (nextButton != null)
            {
                nextButton.onClick.AddListener(Next);
            }

            if (replayButton != null)
            {
                replayButton.onClick.AddListener(Replay);
            }
        }

        /// <summary>
        /// Loads the map menu scene, then stops effects, plays the click sound and switches to menu
        /// music.
        /// </summary>
        private void Next()
        {
            if (!InputManager.clickAllowed)
            {
                return;
            }

            Loader.LoadScene(GameScenes.mapMenu);

            AudioManager.StopAllSfx();
            AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);

            AudioManager.StartMusic(MusicTypes.menu, true, false);
        }

        private void Replay()
        {
            if (!InputManager.clickAllowed)
            {
                return;
            }

            AudioManager.StopAllSfx();
            AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);

            AudioManager.StartMusic(MusicTypes.menu, true, false);

            // Any level type other than normal is restarted as an endless run on the same map
            // type.
            if (GameManager.playData.levelType == LevelTypes.normal)
            {
                GameManager.PlayLevel(GameManager.playData.level);
            }
            else
            {
                GameManager.PlayEndlessLevel(GameManager.playData.mapType);
            }
        }
    }
}
