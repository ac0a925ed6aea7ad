/*
 * Offers the full-version purchase. Start sets the title and calls PrepareWindow. PrepareWindow
 * enables the buy button, builds its label from the store price, fills the five reason texts, and
 * attaches ShopWindow.BuyFullVersion to the button. The static BoughtCallback closes the window,
 * but only when an instance exists and the window is open.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class FullVersionWindow : Window
    {
        public static FullVersionWindow instance { get; private set; }

        public Text fullVersionReasonText1;
        public Text fullVersionReasonText2;
        public Text fullVersionReasonText3;
        public Text fullVersionReasonText4;
        public Text fullVersionReasonText5;
        public Button buyFullVersion;
        public Text fullVersionButtonText;

        //callbacks
        static UnityAction cw;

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
                title.SetText(TextTypes.fullVersionWindowTitle);
            }

            // PrepareWindow runs once here, and a second call would attach a second purchase
            // handler.
            PrepareWindow();
        }

        void PrepareWindow()
        {
            //enable buy button
            if (buyFullVersion != null)
            {
                buyFullVersion.interactable = true;
            }
            
            //button text
            if (fullVersionButtonText != null)
            {
                string localizedPrice = Purchaser.GetLocalizedPrice(Settings.fullVersionItemID);

                // When Purchaser returns null or an empty string, the fixed price from Settings is
                // shown instead.
                if (string.IsNullOrEmpty(localizedPrice))
                {
                    localizedPrice = Settings.fullVersionUnlocalizedPrice;
                }

                fullVersionButtonText.text = TextManager.GetText(TextTypes.shopFullVersionButtonPrePrice) + " " + localizedPrice.ToUpper();

                // The colour's RGB is kept but alpha is forced to 1, so the label is fully opaque
                // whatever alpha it started with.
                fullVersionButtonText.color = new Color(fullVersionButtonText.color.r, fullVersionButtonText.color.g, fullVersionButtonText.color.b, 1);
            }

            if (fullVersionReasonText1 != null)
            {
                fullVersionReasonText1.SetText(TextTypes.shopFullVersionReason1);
            }

            if (fullVersionReasonText2 != null)
            {
                fullVersionReasonText2.SetText(TextTypes.shopFullVersionReason2);
            }

            if (fullVersionReasonText3 != null)
            {
                fullVersionReasonText3.SetText(TextTypes.shopFullVersionReason3);
            }

            if (fullVersionReasonText4 != null)
            {
                fullVersionReasonText4.SetText(TextTypes.shopFullVersionReason4);
            }

            if (fullVersionReasonText5 != null)
            {
                fullVersionReasonText5.SetText(TextTypes.shopFullVersionReason5);
            }

            if (buyFullVersion != null)
            {
                buyFullVersion.onClick.AddListener(ShopWindow.BuyFullVersion);
            }
        }
        
        public static void BoughtCallback()
        {
            // Being static, this can be called from purchase code without a reference. It does
            // nothing when no instance exists or the window is closed.
            if (instance != null && instance.opened)
            {
                instance.CloseWindow();
            }
        }
    }
}
