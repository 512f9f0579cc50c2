/*
 * Serializable shop catalogue. Each item carries a sort order, an image, a store ID, a purchase
 * type, a Unity IAP product type, a tint, default name and description text, social handles, a
 * customization type and a list of customization actions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class PurchasableItemDefinition
{
    // Order
    public int sortOrder = 0;

    // Image
    [Header("Image")]
    public Sprite image;

    // Product
    [Header("Purchasable")]
    [SerializeField]
    private string purchasableID = string.Empty;

    public PurchaseType purchaseType = PurchaseType.Free;

    public Color shopTint = Color.white;

    // Description
    [Header("Description")]
    public string defaultName = string.Empty;
    public string defaultDescription = string.Empty;

    public string instagram = string.Empty;
    public string website = string.Empty;
    public string twitter = string.Empty;
    public string facebook = string.Empty;

    // Action
    [Header("Action")]
    public ProductType productType = ProductType.NonConsumable;
    public CustomizationItemType type = CustomizationItemType.Undefined;
    public List<CustomizationAction> actions = new List<CustomizationAction>();

    /// <summary>
    /// Exposes the serialized ID in lower case without changing the stored field, so "Gem_Pack" and
    /// "gem_pack" both come back as "gem_pack".
    /// </summary>
    public string GetPurchasableID()
    {
        return purchasableID.ToLower();
    }
}

[System.Serializable]
public class PurchaseDefinition
{
    public List<PurchasableItemDefinition> purchasableItems = new List<PurchasableItemDefinition>();
}
