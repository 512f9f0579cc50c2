/*
 * Connects the game's purchasable item definitions to Unity Purchasing and turns completed
 * purchases into owned, selected customizations. With realPurchasing off, store setup is skipped
 * and Purchase grants the item immediately. With it on, InitializePurchasing registers every
 * definition with the store, OnInitialized keeps the controller and extension provider in static
 * fields, and Purchase only starts a store transaction. The store later calls ProcessPurchase,
 * which grants non-consumables through purchaseState and customizationState, the same path the
 * offline branch takes. Failures show a player message through GameFlowManager.
 */
using UnityEngine;
using UnityEngine.Purchasing;

// Deriving from IStoreListener enables this class to receive messages from Unity Purchasing.
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// When off, store setup is skipped and purchases are granted without a transaction, passing
    /// false to OnPurchase.
    /// </summary>
    public bool realPurchasing;
    // Singleton instance
    private static PurchaseManager instance;

    /// <summary>
    /// Static, so a store initialized once stays available to later instances, and Start does not
    /// initialize it again.
    /// </summary>
    static IStoreController m_StoreController;          // The Unity Purchasing system.
    static IExtensionProvider m_StoreExtensionProvider; // The store-specific Unity Purchasing subsystems.
    /// <summary>
    /// Store-specific product ID that every subscription is mapped to on the Apple App Store.
    /// </summary>
    static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    public static PurchaseManager Instance
    {
        get
        {
            // Searches the loaded scenes while no instance is cached; returns null if none exists.
            if (instance == null)
                instance = (PurchaseManager)FindObjectOfType(typeof(PurchaseManager));

            return instance;
        }
    }

    private void Start()
    {
        if (!realPurchasing)
        {
            return;
        }

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (!realPurchasing)
        {
            return;
        }

        if (IsInitialized())
        {
            return;
        }

        PurchaseDefinition purchaseDefinition = DefinitionManager.Instance.purchaseDefinition;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each item is registered under its GetPurchasableID. Subscriptions also carry the Apple
        // ID above, while consumables and non-consumables use that one ID on every store.
        foreach( PurchasableItemDefinition item in purchaseDefinition.purchasableItems)
        {
            switch (item.productType)
            {
                case ProductType.Consumable:
                case ProductType.NonConsumable:
                    builder.AddProduct(item.GetPurchasableID(), item.productType);
                    break;
                case ProductType.Subscription:
                    builder.AddProduct(item.GetPurchasableID(), item.productType, new IDs { { kProductNameAppleSubscription, AppleAppStore.Name } });
                    break;
            }
        }

        // Initialization is asynchronous; the result arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        if (!realPurchasing)
        {
            // Without real purchasing the store is reported as ready, so callers proceed without
            // it.
            return true;
        }

        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// With real purchasing on, returns empty until the store is ready or when the ID is unknown;
    /// otherwise returns the store's localized title.
    /// </summary>
    public string GetPurchasableName(string itemID)
    {
        if (!IsInitialized())
        {
            return string.Empty;
        }

        Product product = m_StoreController.products.WithID(itemID);
        if (product == null)
        {
            return string.Empty;
        }

        return product.metadata.localizedTitle;
    }

    public string GetPurchasableDescription(string itemID)
    {
        if (!IsInitialized())
        {
            return string.Empty;
        }

        Product product = m_StoreController.products.WithID(itemID);
        if (product == null)
        {
            return string.Empty;
        }

        return product.metadata.localizedDescription;
    }

    public string GetPurchasablePrice(string itemID)
    {
        if (!IsInitialized())
        {
            return string.Empty;
        }

        Product product = m_StoreController.products.WithID(itemID);
        if (product == null)
        {
            return string.Empty;
        }

        // localizedPrice is a decimal, so this string is the bare number without a currency
        // symbol.
        return product.metadata.localizedPrice.ToString();
    }

    public void Purchase(string purchasableID)
    {
        // Offline path: the item is matched by exact ID, recorded as owned and selected for its
        // type, and the customization info is closed, mirroring ProcessNonConsumable.
        if (!realPurchasing)
        {
            PurchasableItemDefinition item = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(x => (x.GetPurchasableID() == purchasableID));
            GameState.Instance.purchaseState.OnPurchase(item, false);
            GameState.Instance.customizationState.OnSelect(item.type, item.GetPurchasableID());
            GameFlowManager.Instance.TryCloseRoomCustomizationInfo();
            return;
        }

        // Buy the product.
        if (!IsInitialized())
        {
            GameFlowManager.Instance.StartPurchaseMessage("Hmm, we couldn't complete your purchase. Maybe check your connection and try again.");
            return;
        }

        // Look up the product.
        Product product = m_StoreController.products.WithID(purchasableID);

        // If the looked up product is available to purchase:
        if (product != null && product.availableToPurchase)
        {
            // Only starts the transaction; the result arrives later in ProcessPurchase or
            // OnPurchaseFailed.
            m_StoreController.InitiatePurchase(product);
        }
        else
        {
            DebugUI.Instance.Assert(false, "PurchaseManager: BuyItem FAIL. Not purchasing product, either is not found or is not available for purchase.");
        }
    }

    public void RestorePurchases()
    {
        if (!realPurchasing)
        {
            return;
        }

        // If Purchasing has not yet been set up...
        if (!IsInitialized())
        {
            GameFlowManager.Instance.StartPurchaseMessage("Hmm, we couldn't restore your purchases. Maybe check your connection and try again.");
            return;
        }

        // If we are running on an Apple device...
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Restored Apple transactions are delivered again through ProcessPurchase; this
            // callback only logs whether the restore call succeeded.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) =>
            {
                Debug.Log("PurchaseManager: RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            DebugUI.Instance.Assert(false, "PurchaseManager: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Reports the failure reason through the debug assert. Purchasing stays uninitialized, so
    /// later purchases show the connection message.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DebugUI.Instance.Assert(false, "OnInitializeFailed");
        DebugUI.Instance.Assert(false, "PurchaseManager: OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Matches the store product ID to a definition by comparing hash codes.
        PurchasableItemDefinition item = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(
            x => (x.GetPurchasableID().GetHashCode() == args.purchasedProduct.definition.id.GetHashCode()));

        if (item == null)
        {
            DebugUI.Instance.Assert(
                false,
                string.Format(
                    "PurchaseManager: ProcessPurchase FAIL. Unrecognized product: '{0}'",
                    args.purchasedProduct.definition.id));
            // Complete is returned even for unknown products, so the store stops redelivering the
            // purchase.
            return PurchaseProcessingResult.Complete;
        }

        // Dispatches on the store's product type, not on the type in the definition.
        switch (args.purchasedProduct.definition.type)
        {
            case ProductType.Consumable:
                return ProcessConsumable(item);
            case ProductType.NonConsumable:
                return ProcessNonConsumable(item);
            case ProductType.Subscription:
                return ProcessSubscription(item);
        }

        DebugUI.Instance.Assert(
            false,
            string.Format(
                "PurchaseManager: ProcessPurchase FAIL. Unrecognized product: '{0}'",
                args.purchasedProduct.definition.id));

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Shows the same message whatever the failure reason.
        GameFlowManager.Instance.StartPurchaseMessage("Hmm, we couldn't complete your purchase. Maybe check your connection and try again.");
    }

    /// <summary>
    /// Consumable and subscription purchases are completed without granting anything.
    /// </summary>
    private PurchaseProcessingResult ProcessConsumable(PurchasableItemDefinition def)
    {
        DebugUI.Instance.Assert(false, "PurchaseManager: Consumables not currently supported");
        return PurchaseProcessingResult.Complete;
    }

    private PurchaseProcessingResult ProcessNonConsumable(PurchasableItemDefinition def)
    {
        GameState.Instance.purchaseState.OnPurchase(def, true);
        GameState.Instance.customizationState.OnSelect(def.type, def.GetPurchasableID());
        GameFlowManager.Instance.TryCloseRoomCustomizationInfo();
        return PurchaseProcessingResult.Complete;
    }

    private PurchaseProcessingResult ProcessSubscription(PurchasableItemDefinition def)
    {
        DebugUI.Instance.Assert(false, "PurchaseManager: Subscriptions not currently supported");
        return PurchaseProcessingResult.Complete;
    }
}
