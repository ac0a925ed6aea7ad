/*
 * Holds the score label shown during endless mode. Start fills any missing references from its own
 * components and hides the label by setting the canvas group's alpha to zero. The static Init
 * resets the text to "0" and shows the label, and UpdateScore writes each new score. Both static
 * calls do nothing when no instance has woken.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EndlessTimer : MonoBehaviour
    {
        public static EndlessTimer instance { get; private set; }
        
        public Text score;
        public CanvasGroup canvasgroup;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            //canvas group
            if (canvasgroup == null)
            {
                canvasgroup = GetComponent<CanvasGroup>();
            }

            //score
            if (score == null)
            {
                score = GetComponentInChildren<Text>();
            }

            // Hiding only changes alpha, so the object stays active and can still be updated while
            // invisible.
            Hide();
        }

        public static void Init()
        {
            if (instance == null)
            {
                return;
            }

            //value
            if (instance.score != null)
            {
                // Init resets the text before showing it, so a score from an earlier run never
                // appears.
                instance.score.text = "0";
            }
            
            instance.Show();
        }

        public static void UpdateScore(int score)
        {
            if (instance == null)
            {
                return;
            }

            // ToString adds no separators, so 1500 shows as "1500".
            instance.score.text = score.ToString();
        }

        public void Show()
        {
            if (canvasgroup == null)
            {
                return;
            }

            canvasgroup.alpha = 1f;
        }

        public void Hide()
        {
            if (canvasgroup == null)
            {
                return;
            }

            canvasgroup.alpha = 0;
        }
    }
}
