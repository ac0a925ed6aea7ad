/*
 * Information window that localizes its title and two button labels and opens the support or
 * privacy page through Application.OpenURL, using addresses taken from Settings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class InfoWindow : Window
    {
        public Button supportButton;
        public Text supportButtonText;

        public Button privacyButton;
        public Text privacyButtonText;

        public static InfoWindow instance { get; private set; }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            // init Window
            InitWindow();

            SetText();

            if (supportButton != null)
            {
                supportButton.onClick.AddListener(OpenSupport);
            }

            if (privacyButton != null)
            {
                privacyButton.onClick.AddListener(OpenPrivacy);
            }
        }

        /// <summary>
        /// Public so the labels can be set again after Start; title has no null check, unlike the
        /// button labels, so it must be assigned.
        /// </summary>
        public void SetText()
        {
            title.SetText(TextTypes.infoWindowTitle, true);

            if (supportButtonText != null)
            {
                supportButtonText.SetText(TextTypes.infoWindowSupport, true);
            }

            if (privacyButtonText != null)
            {
                privacyButtonText.SetText(TextTypes.infoWindowPrivacy, true);
            }
        }

        private void OpenSupport()
        {
            Application.OpenURL(Settings.urlSupport);
        }

        private void OpenPrivacy()
        {
            Application.OpenURL(Settings.urlPrivacy);
        }
    }
}
