/*
 * Sells consumable in-app products through Unity IAP and grants them only after Kongregate has
 * checked the Google Play receipt. Start builds product definitions from the game's shop data and
 * initializes the store, and OnInitialized then keeps the store handles in static fields and
 * refreshes the shop. BuyConsumable records the chosen item in _ptrProductPurchased and starts the
 * purchase. ProcessPurchase matches the returned product, stores it in _pendingPurchases by order
 * id and asks Kongregate to verify the receipt, while the store holds the transaction as pending.
 * OnReceiptVerificationComplete then grants valid purchases through FinishTransaction and confirms
 * each settled order with the store, and every step logs attempts, failures or transactions to
 * Kongregate and three analytics targets.
 */
using UnityEngine;
using Kongregate;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace NorvaDor2
{
    /// <summary>
    /// Listener for all store events. The store handles and pending orders are static fields, so
    /// every instance shares the same store state.
    /// </summary>
    public class Purchaser : IStoreListener
    {
        /// <summary>
        /// Set only in OnInitialized. Together with _storeExtensionProvider it decides
        /// IsInitialized, and it is the handle used to start and confirm purchases.
        /// </summary>
        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;
        /// <summary>
        /// Created on the first read of Instance; being public, it can also be assigned directly.
        /// </summary>
        public static Purchaser _instance;
        /// <summary>
        /// Holds products returned by ProcessPurchase that are awaiting Kongregate receipt
        /// verification, keyed by the receipt's orderId. A later purchase with the same order id
        /// replaces the earlier entry. The dictionary is created in Start, so Start must run before
        /// any purchase callback arrives.
        /// </summary>
        private static Dictionary<string, Product> _pendingPurchases;

        /// <summary>
        /// Fetched at the end of InitializePurchasing and used on every purchase path for analytics
        /// and receipt checks, so InitializePurchasing must have run before any purchase.
        /// </summary>
        private KongregateAPI kongregate;
        //PRODUCT.
        public ShopItemCommonStruct _ptrProductPurchased;

        /// <summary>
        /// Passed to the Google Play configuration in InitializePurchasing.
        /// </summary>
        private static string googleIAPKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        /// <summary>
        /// Raised with true after a verified purchase has been granted, and with false for an
        /// unrecognized product or an invalid receipt. OnPurchaseFailed does not raise it.
        /// </summary>
        public event Action<bool> OnPurchaseSuccess = null;

        /// <summary>
        /// Lazily created shared instance.
        /// </summary>
        public static Purchaser Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Purchaser();
                return _instance;
            }
        }

        //STORE.
        public void Start()
        {
            // Purchaser is not a MonoBehaviour, so this runs only when other code calls it. The
            // first call creates the pending dictionary, starts store initialization and
            // subscribes to Kongregate's verification event. Once the store controller exists, a
            // later call only re-initializes the shop view.
            if (_storeController == null)
            {
                _pendingPurchases = new Dictionary<string, Product>();

                InitializePurchasing();
                // Verification results arrive through this event, not as a return value of
                // VerifyGoogleReceipt, so the subscription must exist before ProcessPurchase runs.
                KongregateManager.eventReceiptVerificationComplete += OnReceiptVerificationComplete;
            }
            else
            {
                Hud.Instance().go_Shop.GetComponent<ShopController>().Init();
            }
        }

        /// <summary>
        /// Builds the store configuration and starts asynchronous initialization, whose result
        /// arrives later in OnInitialized or OnInitializeFailed. Returns at once if both store
        /// handles are already set.
        /// </summary>
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            PrintLog("<<Purchaser>> InitializePurchasing()");

            // StandardPurchasingModule selects the store for the platform the game runs on.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProducts(GetProductDefinitions());

            // Configures the store with whatever store(s) your app uses!
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey(googleIAPKey); //FROM GOOGLE PLAY CONSOLE.

            // Unity IAP reports back to this object, so the callbacks below run on this same
            // instance.
            UnityPurchasing.Initialize(this, builder);

            // Get a reference to the Kongregate API
            kongregate = KongregateAPI.GetAPI();
        }

        /// <summary>
        /// Turns the game's shop data into IAP product definitions. An item is included only when
        /// its iapIdentifier is non-empty. The store id used is productidAndroid, and every product
        /// is registered as consumable. For example, three shop items, one with an empty
        /// iapIdentifier, give two definitions.
        /// </summary>
        List<ProductDefinition> GetProductDefinitions()
        {
            List<ProductDefinition> lstProductDef = new List<ProductDefinition>();
            Dictionary<string, ShopItemCommonStruct> dictObj = GameInfoController.Instance().GetPurchasedDataDict();

            for (int i = 0; i < dictObj.Count; i++)
            {
                // ElementAt walks the dictionary from its start on each pass, and the key is then
                // used to fetch the item.
                string _ptrPurchasedStructKey = dictObj.ElementAt(i).Key;
                ShopItemCommonStruct _productData = dictObj[_ptrPurchasedStructKey];

                if (!string.IsNullOrEmpty(_productData.iapIdentifier))
                {
                    string productid = _productData.productidAndroid;

                    ProductDefinition productDefinition = new ProductDefinition(productid, ProductType.Consumable);
                    if (productDefinition != null)
                    {
                        lstProductDef.Add(productDefinition);
                    }
                    else
                    {
                    }
                }
            }

            return lstProductDef;
        }

        /// <summary>
        /// True only after OnInitialized has stored both the controller and the extension provider.
        /// </summary>
        bool IsInitialized()
        {
            return _storeController != null && _storeExtensionProvider != null;
        }

        /// <summary>
        /// Remembers the item so that later callbacks can read its rewards and analytics values,
        /// then buys it by its Android product id.
        /// </summary>
        public void BuyConsumable(ShopItemCommonStruct productData, Action<bool> callback = null)
        {
            string productId = productData.productidAndroid;

            _ptrProductPurchased = productData;

            BuyProductID(productId, callback);
        }

        public void BuyNonConsumable()
        {

        }

        public void BuySubscription()
        {

        }

        //BUTTON CLICK EVENTS.
        public void BuyProductID(string productId, Action<bool> callback = null)
        {
            // If Purchasing has been initialized ...
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            // These pairs describe the offer to Kongregate's purchase analytics. They are sent
            // with StartPurchase on success and with FinishPurchase on either failure path. They
            // read _ptrProductPurchased, so BuyConsumable or ProcessPurchase must have set it
            // first.
            pairs.Add("type", _ptrProductPurchased.title);
            pairs.Add("discount_percent", _ptrProductPurchased.discountPercentage);
            pairs.Add("context_of_offer","Storefront");

            // The wait panel goes up before any checks. Each failure branch below hides it again.
            // The success branch leaves it up until OnPurchaseFailed or receipt verification hides
            // it.
            Hud.Instance().EnableDisableConnectingStorepanel(true, false, 1f, LocalizationManager.Instance.GetText("PLEASE_WAIT"));
            if (IsInitialized())
            {

                // ... look up the Product reference with the general product identifier and the Purchasing system's products collection ...
                Product product = _storeController.products.WithID(productId);

                // ... and ask the user if they wish to buy the current consumable product.
                if (product != null && product.availableToPurchase)
                {
                    // Level, cost and dilithium amount of the attempted pack, sent as an attempt
                    // event to each of the three analytics targets.
                    Dictionary<string,object> eventDict = new Dictionary<string, object>();
                    eventDict.Add("Current_level", Hud.Instance()._currentLevel);
                    eventDict.Add("IAP_Cost", _ptrProductPurchased.cost);
                    eventDict.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_ATTEMPTS, eventDict, false);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_ATTEMPTS, eventDict, false);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_ATTEMPTS, eventDict, false);

                    // Quantity is always 1, matching the consumable product definitions.
                    kongregate.Analytics.StartPurchase(product.definition.storeSpecificId, 1, pairs);

                    PrintLog(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    // Starts the store flow. The outcome comes back later in ProcessPurchase or
                    // OnPurchaseFailed.
                    _storeController.InitiatePurchase(product);

                    // The callback receives true as soon as the purchase has started, not when it
                    // is granted. Grants are signalled through OnPurchaseSuccess.
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                    
                // Otherwise ...
                else
                {
                    // Clears hard_currency_bought on this failure path, as the other failure paths
                    // do.
                    STGameManager.Instance().hard_currency_bought = 0;

                    PrintLog("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

                    if (callback != null)
                    {
                        callback(false);
                    }

                    Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);

                    // ... report the product look-up failure situation  
                    PopUp.Instance().CreateAlertWithOneButton("TITLE_ERROR", "PRODUCT_NOT_AVAILABLE", "OK", null, false);
                    kongregate.Analytics.FinishPurchase("FAIL", "Product not found or available.", pairs);

                    // Same level, cost and dilithium fields as the attempt event, logged here as a
                    // failure.
                    Dictionary<string,object> eventDict = new Dictionary<string, object>();
                    eventDict.Add("Current_level", Hud.Instance()._currentLevel);
                    eventDict.Add("IAP_Cost", _ptrProductPurchased.cost);
                    eventDict.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_FAILS,eventDict, false);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);
                }
            }
            // Otherwise ...
            else
            {
                // Taken both while the store is still initializing and after OnInitializeFailed,
                // because the store handles stay null in either case.
                STGameManager.Instance().hard_currency_bought = 0;

                PrintLog("BuyProductID FAIL. Not initialized.");

                Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);

                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                PopUp.Instance().CreateAlertWithOneButton("TITLE_WARNING", "PURCHASE_NOT_INITIALISED", "OK", null, false);
                kongregate.Analytics.FinishPurchase("FAIL", "Purchasing not initialized.", pairs);

                Dictionary<string,object> eventDict = new Dictionary<string, object>();
                eventDict.Add("Current_level", Hud.Instance()._currentLevel);
                eventDict.Add("IAP_Cost", _ptrProductPurchased.cost);
                eventDict.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);
            }
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                PrintLog("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                PrintLog("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    PrintLog("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                PrintLog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        //CALLBACKS.
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Called by Unity IAP after initialization succeeds. Each product's localized price
            // string is stored under its product id in MainDriver so that the shop can show store
            // prices.
            PrintLog("OnInitialized: PASS");
            PrintLog("================ Products Data ================");

            foreach (Product product in controller.products.all)
            {
                // Keyed by definition id, which is the productidAndroid value given in
                // GetProductDefinitions.
                MainDriver.Instance()._dictInAppProductsLocalizedData.Add(product.definition.id, product.metadata.localizedPriceString);
                PrintLog("product Id: : " + product.definition.id);
                PrintLog("storeSpecific Id: : " + product.definition.storeSpecificId);
                PrintLog("productType: : " + product.definition.type);
                PrintLog("availableToPurchase: : " + product.availableToPurchase);
                PrintLog("definition: : " + product.definition);
                PrintLog("isoCurrencyCode: " + product.metadata.isoCurrencyCode);
                PrintLog("localizedTitle: " + product.metadata.localizedTitle);
                PrintLog("localizedDescription: " + product.metadata.localizedDescription);
                PrintLog("localizedPrice: " + product.metadata.localizedPrice);
                PrintLog("localizedPriceString: " + product.metadata.localizedPriceString);
            }

            //Store Interfaces.
            _storeController = controller;
            // IsInitialized becomes true only once both handles are set here, after the price
            // loop. Purchases started before this point take the not-initialized branch.
            _storeExtensionProvider = extensions;

            //UPDATE SHOP PRICES.
            Hud.Instance().go_Shop.GetComponent<ShopController>().Init();
        }

        /// <summary>
        /// Only logs the reason. The shop is still initialized so it can open, but the store
        /// handles stay null, so later purchases report that the store is not initialized.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            PrintLog("OnInitializeFailed InitializationFailureReason:" + error);

            switch (error)
            {
                case (InitializationFailureReason.AppNotKnown):
                    {
                        break;
                    }
                case (InitializationFailureReason.NoProductsAvailable):
                    {
                        break;
                    }
                case (InitializationFailureReason.PurchasingUnavailable):
                    {
                        break;
                    }
            }

            Hud.Instance().go_Shop.GetComponent<ShopController>().Init();
        }

        /// <summary>
        /// Called by Unity IAP for each completed purchase, including transactions it delivers
        /// again at launch or on restore. Finds the shop item whose productidAndroid equals the
        /// purchased id, makes it the current item and sends its Google Play receipt to Kongregate.
        /// Returning Pending keeps the transaction open until OnReceiptVerificationComplete
        /// confirms it. An unrecognized product returns Complete at once.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool isPurchaseOfProduct = false;
            string productId = string.Empty;

            Dictionary<string, ShopItemCommonStruct> dictObj = GameInfoController.Instance().GetPurchasedDataDict();
            for (int i = 0; i < dictObj.Count; i++)
            {
                string _ptrPurchasedStructKey = dictObj.ElementAt(i).Key;
                // Shows the wait panel on every pass of the loop, so it is up whichever item
                // matches. The no-match branch hides it.
                Hud.Instance().EnableDisableConnectingStorepanel(true, false, 1f, LocalizationManager.Instance.GetText("PLEASE_WAIT"));
                ShopItemCommonStruct _productData = dictObj[_ptrPurchasedStructKey];
                productId = _productData.productidAndroid;

                // Match the purchased product against the known shop items.
                if (String.Equals(args.purchasedProduct.definition.id, productId, StringComparison.Ordinal))
                {
                    //Assign the _productData to _ptrProductPurchased if the same as bought product id.
                    _ptrProductPurchased = _productData;
                    // Stays false when no shop item has the purchased id, which leads to the
                    // unrecognized-product branch below.
                    isPurchaseOfProduct = true;

                    PrintLog(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                    // Unity IAP's receipt is JSON whose Payload, on Google Play, is itself a JSON
                    // string holding the purchase data (json) and its signature. The purchase data
                    // is parsed once more to read the orderId.
                    Dictionary<string, object> parsedResponse = Json.Deserialize(args.purchasedProduct.receipt) as Dictionary<string, object>;
                    Dictionary<string, object> parsedPayload = Json.Deserialize(parsedResponse["Payload"] as string) as Dictionary<string, object>;
                    Dictionary<string, object> parsedJson    = Json.Deserialize(parsedPayload["json"] as string) as Dictionary<string, object>; 

                    // The raw json string and the signature are what Kongregate checks, so they
                    // are kept unparsed.
                    string json = parsedPayload["json"] as string;
                    string signature = parsedPayload["signature"] as string;
                    string orderId = parsedJson.ContainsKey("orderId") ? parsedJson["orderId"] as string : string.Empty;

                    // Stash this candidate away until we get verification results back.
                    _pendingPurchases[orderId] = args.purchasedProduct;

                    // Verification is asynchronous. The answer arrives through
                    // eventReceiptVerificationComplete, which Start subscribed.
                    kongregate.Mtx.VerifyGoogleReceipt(json, signature);
                    // Stops at the first match, so if two items share a product id, the one
                    // earlier in dictionary order is used.
                    break;
                }
            }

            // Unrecognized purchase.
            if(isPurchaseOfProduct == false)
            {
                // The null checks guard only the logging and alerts. Complete is returned either
                // way, so the store closes the unknown transaction instead of delivering it again.
                if(args != null && args.purchasedProduct != null)
                {
                    PrintLog(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
                    Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);
                    PopUp.Instance().CreateAlertWithOneButton("TITLE_WARNING", "PROCESS_PURCHASE_FAIL UNRECOGNIZED_PRODUCT", "OK", null, false);

                    //KONGREGATE ANALYTICS
                    kongregate.Analytics.FinishPurchase("FAIL", "Unrecognized product.", new Dictionary<string, object> { { "type", args.purchasedProduct.metadata.localizedTitle } });

                    // Cost and dilithium here come from the item last stored in
                    // _ptrProductPurchased, not from the unrecognized product.
                    Dictionary<string,object> eventDict = new Dictionary<string, object>();
                    eventDict.Add("Current_level", Hud.Instance()._currentLevel);
                    eventDict.Add("IAP_Cost", _ptrProductPurchased.cost);
                    eventDict.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                    if (OnPurchaseSuccess !=null)
                    {
                        OnPurchaseSuccess(false);
                    }
                }
                else
                {

                }
                return PurchaseProcessingResult.Complete;
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Called by Unity IAP when a started purchase fails or is cancelled. Clears
        /// hard_currency_bought, hides the wait panel and shows either a duplicate-transaction
        /// alert or a general failure alert, then logs a failure event.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            STGameManager.Instance().hard_currency_bought = 0;

            if (Hud.Instance())
            {
                Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);
            }

            if (failureReason == PurchaseFailureReason.DuplicateTransaction)
            {
                PopUp.Instance().CreateAlertWithOneButton("TITLE_ERROR", "PURCHASE_DUPLICATE", "OK", null, false);
            }
            else
            {
                PopUp.Instance().CreateAlertWithOneButton("TITLE_ERROR", "PURCHASE_NOT_SUCCESS", "OK", null, false);
            }

            PrintLog(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            // Cost and dilithium are read from _ptrProductPurchased, the item passed to the last
            // BuyConsumable call or matched in ProcessPurchase.
            Dictionary<string,object> eventDict = new Dictionary<string, object>();
            eventDict.Add("Current_level", Hud.Instance()._currentLevel);
            eventDict.Add("IAP_Cost", _ptrProductPurchased.cost);
            eventDict.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);
        }

        /// <summary>
        /// Handles Kongregate's verification event. Every order whose status is no longer
        /// PROCESSING is settled: VALID grants the item and INVALID shows an error. In either case,
        /// as with any other settled status, the store is told to confirm the transaction. Orders
        /// still PROCESSING go into a new dictionary that replaces _pendingPurchases at the end.
        /// </summary>
        private void OnReceiptVerificationComplete()
        {
            PrintLog("OnReceiptVerificationComplete");

            Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);

            // Reward amounts and offer details are read from _ptrProductPurchased, the item last
            // bought or matched, and the same pairs are sent for every order settled in this pass.
            int hardCurrencyChange = _ptrProductPurchased.dilithiumValue;
            int softCurrencyChange = _ptrProductPurchased.commandValue;
            int currency2Change = _ptrProductPurchased.researchValue;
            int currency3Change = _ptrProductPurchased.powerValue;
            Dictionary<string, int> resourceChange = null;

            // Kongregate transaction data
            var pairs = new Dictionary<string, object>();

            pairs.Add("hard_currency_change", hardCurrencyChange);
            pairs.Add("soft_currency_change", softCurrencyChange);
            pairs.Add("soft_currency_2_change", currency2Change);
            pairs.Add("soft_currency_3_change", currency3Change);
            // resources_change is always sent as null.
            pairs.Add("resources_change", resourceChange);
            pairs.Add("type", _ptrProductPurchased.title);
            pairs.Add("discount_percent", _ptrProductPurchased.discountPercentage);
            pairs.Add("context_of_offer", "Storefront");

            // Copy the pending purchases dictionary. This is because we can be iterating over it if the callback
            // comes in synchronously.
            Dictionary<string, Product> newDictionary = new Dictionary<string, Product>();
            foreach (string orderId in _pendingPurchases.Keys)
            {
                // Kongregate keeps a status per order id. PROCESSING means its check has not
                // finished yet.
                string status = kongregate.Mtx.ReceiptVerificationStatus(orderId);
                if (status != "PROCESSING")
                {
                    PrintLog("Verification for " + orderId + " is " + status);

                    Product thisProduct = _pendingPurchases[orderId];
                    string receipt = thisProduct.receipt;
                    // Parses the stored receipt the same way as ProcessPurchase to recover the
                    // json and signature for the Kongregate report.
                    var rec = Json.Deserialize(receipt) as Dictionary<string, object>;
                    var par = Json.Deserialize(rec["Payload"] as string) as Dictionary<string, object>;
                    string json = par["json"] as string;
                    string signature = par["signature"] as string;

                    // FinishTransaction grants the item before the SUCCESS report and before
                    // OnPurchaseSuccess is raised.
                    if (status == "VALID")
                    {
                        // This purchase worked, so grant the purchased pack.
                        FinishTransaction();

                        kongregate.Analytics.FinishPurchase("SUCCESS", json, pairs, signature);

                        Dictionary<string, object> eventPair = new Dictionary<string, object>();
                        eventPair.Add("Current_level", Hud.Instance()._currentLevel);
                        eventPair.Add("IAP_Cost", _ptrProductPurchased.cost);
                        eventPair.Add("Dilithium", _ptrProductPurchased.dilithiumValue);
                        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_TRANSACTIONS, eventPair, false);

                        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_TRANSACTIONS, eventPair, false);

                        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_TRANSACTIONS, eventPair, false);

                        if (OnPurchaseSuccess != null)
                        {
                            OnPurchaseSuccess(true);
                        }

                    }
                    else if (status == "INVALID")
                    {
                        Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);

                        // Tells the player that the receipt failed verification. Nothing is
                        // granted on this path.
                        PopUp.Instance().CreateAlertWithOneButton("TITLE_ERROR", "RECEIPT_VERIFICATION_STATUS_INVALID", "OK", null, false);

                        // Record this failure for debugging purposes
                        kongregate.Analytics.FinishPurchase("RECEIPT_FAIL", json, pairs);

                        Dictionary<string, object> eventDict = new Dictionary<string, object>();
                        eventDict.Add("Current_level", Hud.Instance()._currentLevel);
                        eventDict.Add("IAP_Cost", _ptrProductPurchased.cost);
                        eventDict.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

                        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_FAILS, eventDict, false);

                        if (OnPurchaseSuccess != null)
                        {
                            OnPurchaseSuccess(false);
                        }
                    }
                    // Runs for every settled status, valid or not, so the store closes the
                    // transaction that ProcessPurchase left pending. A status other than VALID or
                    // INVALID is confirmed with no grant and no alert.
                    _storeController.ConfirmPendingPurchase(thisProduct);
                }
                else
                {
                    // Still PROCESSING: the order is kept for the next verification event.
                    PrintLog("Still waiting on verification for " + orderId);
                    // Include this pending purchase in the new list.
                    newDictionary[orderId] = _pendingPurchases[orderId];
                }
            }
            // Keeps only the orders still processing, so settled orders are not handled again on
            // the next event.
            _pendingPurchases = newDictionary;
        }

        /// <summary>
        /// Grants the current item according to its resourceType. Plain dilithium packs are granted
        /// here, while the three other listed types pass the grant to the item's own callback. Any
        /// other type grants nothing here. Session files are uploaded in every case.
        /// </summary>
        private void FinishTransaction()
        {
            PrintLog("=====>>> resourceType: " + _ptrProductPurchased.resourceType);

            if (_ptrProductPurchased.resourceType == ShipView.RESOURCE.DILITHIUM)
            {
                PrintLog("packValue: " + _ptrProductPurchased.dilithiumValue);
                // Switches to the dilithium tab only if the shop has to be opened. An open shop
                // keeps its current tab.
                CheckAndOpenRespectiveStore("dilithium");
                // Adds dilithiumValue as the fourth amount. The meaning of the other arguments is
                // defined in Hud.
                Hud.Instance().UpdateResources(0, 0, 0, _ptrProductPurchased.dilithiumValue, false, false, true, true, false);
                Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("CONGRATULATION_TITLE") + " " + LocalizationManager.Instance.GetText("PURCHASED") + " " + LocalizationManager.Instance.GetText(_ptrProductPurchased.title), 5f, Color.green);

                StorePopUp.Instance().CreateStorePopUp("CONGRATULATION_TITLE", "PURCHASED", _ptrProductPurchased.title);
                // Rewires the popup's first button. RemoveAllListeners drops handlers left by
                // earlier popups, so a tap runs only this handler.
                Button okButton = StorePopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
                okButton.onClick.RemoveAllListeners();
                okButton.onClick.AddListener(() =>
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);
                    TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
                    StorePopUp.Instance().Destroy();
                    // The resource icon flies to the HUD from the button's position, read when the
                    // tap happens.
                    Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.DILITHIUM, okButton.transform.position);
                });

                Button button2 = StorePopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
                // Hides the second button so the purchase popup has a single button.
                button2.gameObject.SetActive(false);
                Hud.Instance().EnableDisableConnectingStorepanel(false, false, 1f, string.Empty);

                // Pack_Name is added only to this event, beside the usual level, cost and
                // dilithium fields.
                Dictionary<string, object> eventPair = new Dictionary<string, object>();
                eventPair.Add("Pack_Name", _ptrProductPurchased.title);
                eventPair.Add("Current_level", Hud.Instance()._currentLevel);
                eventPair.Add("IAP_Cost", _ptrProductPurchased.cost);
                eventPair.Add("Dilithium", _ptrProductPurchased.dilithiumValue);

                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_DILITHIUM, eventPair, false);

                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_DILITHIUM, eventPair, false);

                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_DILITHIUM, eventPair, false);
            }
            else if (_ptrProductPurchased.resourceType == ShipView.RESOURCE.OFFICER_AND_DILITHIUM)
            {
                PrintLog("packValue: " + _ptrProductPurchased.dilithiumValue);
                CheckAndOpenRespectiveStore("dilithium");
                // For this type the item's callback does the actual grant; without a callback,
                // nothing is added here.
                if (_ptrProductPurchased.callback != null)
                {
                    _ptrProductPurchased.callback();
                }
            }
            else if (_ptrProductPurchased.resourceType == ShipView.RESOURCE.DILITHIUM_RESOURCE_COMBO)
            {
                // Combo and multiplier offers open the shop on its offer zone tab, then grant
                // through the item's callback.
                CheckAndOpenRespectiveStore("offerzone");
                if (_ptrProductPurchased.callback != null)
                {
                    _ptrProductPurchased.callback();
                }
            }
            else if (_ptrProductPurchased.resourceType == ShipView.RESOURCE.RESOURCE_MULTIPLIER)
            {
                CheckAndOpenRespectiveStore("offerzone");
                if (_ptrProductPurchased.callback != null)
                {
                    _ptrProductPurchased.callback();
                }
            }

            // Runs after whichever branch was taken, including a resourceType that matched none of
            // them.
            SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.IAP);
        }

        /// <summary>
        /// Shows the shop and switches it to the named tab only when the shop object exists and is
        /// hidden. If the shop is already open, its current tab stays.
        /// </summary>
        void CheckAndOpenRespectiveStore(string onOpen)
        {
            if (Hud.Instance().go_Shop != null && !Hud.Instance().go_Shop.activeInHierarchy)
            {
                Hud.Instance().ShowShop();
                Hud.Instance().go_Shop.GetComponent<ShopController>().OnStoreToggleClick(onOpen);
            }
        }

        void PrintLog(string log)
        {
        }

        void PrintLogError(string log)
        {
        }
    }
}
