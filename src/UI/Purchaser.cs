/*
 * Connects the game to Unity IAP for a single non-consumable product, the full version. Start
 * initializes the store once, and the static controller fields keep the connection for all static
 * calls. BuyProduct starts a purchase that ends in ProcessPurchase or OnPurchaseFailed. Receipts
 * are checked by ValidatePurchase before PurchaseSuccess grants the full version.
 * ownPurchaseAction marks purchases and restores the player started, and only those show success
 * or failure popups, and only in the map menu.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace UI
{
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static, so every instance and static method shares one store connection; IsInitialized
        /// needs both fields set by OnInitialized.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Set by BuyProduct and RestorePurchases and cleared at the end of ProcessPurchase. While
        /// it is false, as during the receipt check at startup, success and failure give no popup.
        /// </summary>
        private static bool ownPurchaseAction = false;

        void Start()
        {
            if (m_StoreController == null)
                InitializePurchasing();
        }

        public void InitializePurchasing()
        {
            if (IsInitialized())
                return;

            // Only the full version id is registered. Initialization finishes asynchronously
            // through OnInitialized or OnInitializeFailed.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(Settings.fullVersionItemID, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public static bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        /// <summary>
        /// Returns null unless the store is ready and the product has a price above 0.01 with a
        /// non-empty price string. A product priced at 0 also gives null.
        /// </summary>
        public static string GetLocalizedPrice(string productId)
        {
            string localizedPriceString = null;
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.metadata != null && (float)product.metadata.localizedPrice > 0.01f && !string.IsNullOrEmpty(product.metadata.localizedPriceString))
                    return product.metadata.localizedPriceString;
            }

            return localizedPriceString;
        }


        public static void BuyProduct(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Helper.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // Set before InitiatePurchase so the callbacks it triggers see a
                    // player-started purchase.
                    ownPurchaseAction = true;
                    m_StoreController.InitiatePurchase(product);
                    // The in-progress popup is opened here. A later success or failure message
                    // reuses the open popup, and Popup.Show only swaps its text.
                    ShowPopUp(TextTypes.purchaseInProgress);
                }
                else
                {
                    Helper.LogWarning("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    ShowPopUp(TextTypes.purchaseNotAvailable);
                }
            }
            else
            {
                Helper.LogWarning("BuyProductID FAIL. Not initialized.");
                ShowPopUp(TextTypes.purchaseNotAvailable);
            }
        }

        private static void ShowPopUp(TextTypes message)
        {
            // Outside the map menu, or without a popup there, messages are silently dropped.
            if (Loader.gameScene == GameScenes.mapMenu && MapMenu.instance != null && MapMenu.instance.purchasePopup != null)
                MapMenu.instance.purchasePopup.Show(message);
        }

        private static void ShowPopUp(string message)
        {
            if (Loader.gameScene == GameScenes.mapMenu && MapMenu.instance != null && MapMenu.instance.purchasePopup != null)
                MapMenu.instance.purchasePopup.Show(message);
        }

        private static void HidePopUp()
        {
            if (Loader.gameScene == GameScenes.mapMenu && MapMenu.instance != null && MapMenu.instance.purchasePopup != null)
                MapMenu.instance.purchasePopup.CloseWindow();
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public static void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Helper.LogWarning("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Fetch the Apple store-specific subsystem.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On any platform other than iPhone, macOS or Android the method does nothing
                // after the initialization check.
                Helper.Log("IAP RestorePurchases started ...");
                ownPurchaseAction = true;
                ShowPopUp(TextTypes.purchaseInProgress);

                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases.
                apple.RestoreTransactions((result) =>
                {
                    Helper.Log("IAP RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                    // A true result shows nothing here; any restored purchase is handled where the
                    // store reports purchases.
                    if (!result)
                        ShowPopUp(TextTypes.purchaseRestoreNotAvailable);
                    else
                        return;
                });
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                bool hasUnlock = false;
                if (m_StoreController != null)
                {

                    // Stops at the first product with a receipt that validates.
                    foreach (var prod in m_StoreController.products.all)
                    {
                        if (!DataManager.IsFullVersion() && prod.hasReceipt && ValidatePurchase(prod.definition.id, prod.receipt))
                        {
                            hasUnlock = true;
                            break;
                        }
                    }
                }

                if (hasUnlock)
                    PurchaseSuccess();
                else
                    ShowPopUp(TextTypes.purchaseRestoreNotAvailable);
            }
        }

        // --- IStoreListener
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Helper.Log("IAP OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            // For unlock state recovery on Android
            foreach (var prod in controller.products.all)
            {
                Helper.Log("IAP Product: " + prod.definition.id + ". Has reciept: " + prod.hasReceipt);

                // Recovers the unlock from existing receipts at startup. ownPurchaseAction is
                // still false, so this grants without a popup.
                if (!DataManager.IsFullVersion() && prod.hasReceipt)
                {
                    if (ValidatePurchase(prod.definition.id, prod.receipt))
                    {
                        PurchaseSuccess();
                        Helper.Log(string.Format("IAP RESTORE SUCCESS. Product: '{0}'", prod.definition.id));
                    }
                    else
                        Helper.Log(string.Format("IAP RESTORE FAILED. Product: '{0}'", prod.definition.id));
                }
            }
        }


        /// <summary>
        /// Failure is only logged; IsInitialized stays false, so BuyProduct later shows the
        /// not-available popup.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded.
            Helper.LogWarning("IAP OnInitializeFailed: " + error);
        }


        //intercept IAP results
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            //purchase complete
            if (args != null && args.purchasedProduct != null)
            {
                if (ValidatePurchase(args.purchasedProduct.definition.id, args.purchasedProduct.receipt))
                {
                    PurchaseSuccess();
                    Helper.Log(string.Format("IAP SUCCESS. Product: '{0}'", args.purchasedProduct.definition.id));
                }
                else
                    PurchaseFailed("Reciept validation failed");
            }
            else
                PurchaseFailed("Missing purchase response");

            // Cleared after the popup for this result has been shown, so later silent grants give
            // no popup.
            ownPurchaseAction = false;

            // Complete is returned on every path, including failed validation, so the store treats
            // the purchase as finished.
            return PurchaseProcessingResult.Complete;
        }

        private static bool ValidatePurchase(string productID, string receipt)
        {
            bool purchaseValid = false;
            // A new validator is built on each call from the tangle data and the application
            // identifier.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                IPurchaseReceipt[] result = validator.Validate(receipt);
                // For informational purposes, we list the receipt(s)
                Helper.Log("IAP Receipt is valid. Contents:");
                // Valid only with at least one receipt and every receipt's product matching. An
                // Apple receipt listing the full version and any other product fails. A null
                // result becomes an empty array so the loop can run, and validity stays false.
                purchaseValid = result != null && result.Length > 0;
                if (result == null)
                    result = new IPurchaseReceipt[0];
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Helper.Log(productReceipt.productID);
                    Helper.Log(productReceipt.purchaseDate.ToString());
                    Helper.Log(productReceipt.transactionID);

                    if (!ValidateProduct(productID, productReceipt.productID))
                    {
                        purchaseValid = false;
                        break;
                    }
                }
            }
            catch (IAPSecurityException) // thrown if authentication of the transaction failed.
            {
                purchaseValid = false;
                Helper.Log("IAP Invalid receipt, not unlocking content");
            }

            return purchaseValid;
        }

        private static bool ValidateProduct(string prodID, string recieptProdId)
        {
            // Both ids must equal the full version id exactly, case included, so a valid receipt
            // for any other product is rejected.
            if (string.Equals(prodID, Settings.fullVersionItemID, StringComparison.Ordinal)
                && string.Equals(recieptProdId, Settings.fullVersionItemID, StringComparison.Ordinal))
                return true;
            else
                Helper.Log(string.Format("IAP INVALID. Unrecognized product: '{0}', '{1}'", prodID, recieptProdId));

            return false;
        }

        /// <summary>
        /// Also called by the Android restore and startup recovery. The full version is granted
        /// whether or not the popup is shown.
        /// </summary>
        public static void PurchaseSuccess()
        {
            if (ownPurchaseAction)
                ShowPopUp(TextTypes.purchaseSuccess);

            ShopWindow.GiveFullVersion();
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A user cancel only closes the popup. Any other reason shows the failure message with
            // the reason.
            if (failureReason == PurchaseFailureReason.UserCancelled)
                HidePopUp();
            else
                PurchaseFailed(string.Format("Reason: {0}", failureReason));

            Helper.LogWarning(string.Format("IAP OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }

        private void PurchaseFailed(string failureReason = null)
        {
            if (ownPurchaseAction)
            {
                // Localized failure text, plus the reason on a new line in smaller rich text, e.g.
                // "(Reason: PaymentDeclined)" at size 20.
                string reason = TextManager.GetText(TextTypes.purchaseFailed);
                if (failureReason != null && failureReason.Length > 0)
                    reason += "\n" + "<size=\"20\">(" + failureReason + ")</size>";

                ShowPopUp(reason);
            }
        }
    }
}
