/*
 * Shows the description of a special challenge level and starts it when accepted. Show stores the
 * level, looks up the text under the specialLevels entry for that level with "Desc" appended, and
 * opens the window. The accept button, wired in Start, plays a click, closes the window and starts
 * the stored level.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ChallengeWindow : Window
    {
        public static ChallengeWindow instance { get; private set; }

        public Text info;
        public Button acceptButton;
        public Text acceptButtonText;

        int level;

        void Awake()
        {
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
                title.SetText(TextTypes.challengeWindowTitle);
            }

            if (acceptButton != null)
            {
                acceptButton.onClick.AddListener(PlayLevel);
            }

            if (acceptButtonText != null)
            {
                acceptButtonText.SetText(TextTypes.challengeButtonAccept);
            }
        }

        public void Show(int lv)
        {
            level = lv;

            if (info != null)
            {
                // The level number is used directly as the index or key into
                // Settings.specialLevels, so Show is only valid for levels present there.
                info.text = TextManager.GetText(Settings.specialLevels[lv] + "Desc");
            }
            
            OpenWindow();
        }

        void PlayLevel()
        {
            AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);

            CloseWindow();

            Helper.Log("Play level: " + level);

            GameManager.PlayLevel(level);
        }
    }
}
