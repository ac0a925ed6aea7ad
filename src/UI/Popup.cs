/*
 * A Window that shows a message, either from a TextTypes entry or as raw text. Show opens the
 * window only when it is closed, so calling it again while open just replaces the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class Popup : Window
    {
        public Text message;

        void Start()
        {
            InitWindow();
        }

        public void Show()
        {
            if (!opened)
                OpenWindow();
        }

        public void Show(TextTypes textType)
        {
            message.SetText(textType, false);

            if (!opened)
                OpenWindow();
        }

        public void Show(string text)
        {
            message.text = text;

            if (!opened)
                OpenWindow();
        }
    }
}
