/*
 * One tile in the customization options grid. SetCustomization fills its title and picture from
 * the item's definition, Clear turns it into an empty "coming soon" tile, and SetSelected toggles
 * its highlight. RoomCustomizationOptionsMenu reads the stored ID to decide the highlight, and
 * StartInfo passes the ID and owned flag on to open the detail panel.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// This script handles the RoomCustomizationItemController, which displays 1 item for the RoomCustomizationOptionsMenu menu
/// </summary>
public class RoomCustomizationItemController : MonoBehaviour
{
    #region Public Variables
    [Header("Menu")]

    // text box for item name
    public Text title;
    // image for item
    public Image image;

    // selection indicator
    public GameObject selection;
    #endregion

    [Header("Runtime")]
    // debug id variable, converted to string
    public string purchasableID = string.Empty;

    /// <summary>
    /// Set together with the ID; the options menu never marks a consumable product as owned.
    /// </summary>
    public bool purchased = false;

    #region Methods
    public void SetCustomization(string purchasableID, bool purchased)
    {
        this.purchasableID = purchasableID;
        this.purchased = purchased;

        PurchasableItemDefinition purchasableDef = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(x => x.GetPurchasableID() == purchasableID);

        // Same title rule as the info panel: the raw ID when unknown, the default name for
        // non-paid items, and the store name plus price while unowned.
        if (purchasableDef == null)
        {
            title.text = purchasableID;
        }
        else if (purchasableDef.purchaseType != PurchaseType.Purchasable)
        {
            title.text = purchasableDef.defaultName;
        }
        else
        {
            string text = PurchaseManager.Instance.GetPurchasableName(purchasableID);

            if (text != string.Empty)
            {
                title.text = purchased ? text : text + " | " + PurchaseManager.Instance.GetPurchasablePrice(purchasableID);
            }
            else
            {
                title.text = purchasableDef.defaultName;
            }
        }

        image.sprite = purchasableDef.image;
        image.color = purchasableDef.shopTint;
    }

    public void Clear(Sprite comingSoon)
    {
        // An empty ID marks the tile as holding no item; the options menu also makes such tiles
        // non-clickable.
        this.purchasableID = string.Empty;
        this.purchased = false;

        // clear text
        title.text = string.Empty;

        // clear image
        image.sprite = comingSoon;
        image.color = Color.white;
    }

    // show or hide the selection indicator
	public void SetSelected(bool selected)
    {
        selection.SetActive(selected);

    }

    public void StartInfo()
    {
        GameFlowManager.Instance.StartRoomCustomizationInfo(purchasableID, purchased);
    }
    #endregion
}
