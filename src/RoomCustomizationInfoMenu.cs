/*
 * Detail panel for one customization item. SetCustomization looks the ID up in the purchase
 * definitions and fills in the title, picture, description and social-link buttons, and
 * OnClickItem later acts on the same stored ID. An unowned paid item is sent to PurchaseManager to
 * buy; anything else has its customization actions applied and is recorded as the selection. After
 * either path the panel asks GameFlowManager to close. Every UI field is optional, so a missing
 * reference just skips that part.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script handles the RoomCustomizationInfoMenu, which displays information about the item that has been clicked on in the RoomCustomizationOptionsMenu
/// </summary>
public class RoomCustomizationInfoMenu : MonoBehaviour
{
    [Header("Menu")]

    // background image (set color to item's shop tint)
    public Image background;

    // text box for item name
    public Text title;

    // image for item
    public Image image;

    // text box for item description
    public Text description;

    // button used to open the item's instagram
    public Button instagram;

    // button used to open the item's website
    public Button website;

    // button used to open the item's twitter
    public Button twitter;

    // button used to open the item's facebook
    public Button facebook;

    /// <summary>
    /// Owned flag passed in with the ID; OnClickItem uses it to choose between buying and applying.
    /// </summary>
    private bool purchased;

    [Header("Debug")]
    // debug id variable, converted to string
    private string purchasableID = string.Empty;

    /// <summary>
    /// Display the given purchasable item
    /// </summary>
    public void SetCustomization(string purchasableID, bool purchased)
    {
        this.purchasableID = purchasableID;
        this.purchased = purchased;

        // Linear search by ID; the result is null when no definition matches, which the branches
        // below treat as an unknown item.
        PurchasableItemDefinition purchasableDef = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(x => x.GetPurchasableID() == purchasableID);

        // Title rule: an unknown ID shows the raw ID, non-paid items show their default name, and
        // paid items show the store name with the price appended while unowned, so name N and
        // price P give "N | P". An empty store name falls back to the default name.
        if (title != null)
        {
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
        }

        if (image != null && purchasableDef != null)
        {
            image.sprite = purchasableDef.image;
            image.color = purchasableDef.shopTint;
        }
        else if (image != null)
        {
            // Without a definition the image is reset rather than left showing the previous item.
            image.sprite = null;
            image.color = Color.white;
        }

        if (description != null)
        {
            // Any known definition shows its default description; an unknown ID shows the raw ID.
            if (purchasableDef == null)
            {
                description.text = purchasableID;
            }
            else if (purchasableDef.purchaseType != PurchaseType.Purchasable)
            {
                description.text = purchasableDef.defaultDescription;
            }
            else
            {
                description.text = purchasableDef.defaultDescription;
            }
        }

        if (instagram != null)
        {
            if (purchasableDef != null && purchasableDef.instagram != string.Empty)
            {
                instagram.gameObject.SetActive(true);
                // Listeners are cleared first because the same button is reused for each item
                // shown; otherwise one click would fire the links of every earlier item too.
                instagram.onClick.RemoveAllListeners();

                // The handler captures this item's definition, so the link it opens belongs to the
                // item the panel was filled with.
                instagram.onClick.AddListener(() =>
                {
                    GameFlowManager.Instance.OnSocialMediaButtonClick(purchasableDef.instagram);
                });
            }
            else
            {
                // Hidden when the item is unknown or its link is an empty string; the website,
                // twitter and facebook buttons below follow the same pattern.
                instagram.gameObject.SetActive(false);
            }
        }

        if (website != null)
        {
            if (purchasableDef != null && purchasableDef.website != string.Empty)
            {
                website.gameObject.SetActive(true);
                website.onClick.RemoveAllListeners();

                website.onClick.AddListener(() =>
                {
                    GameFlowManager.Instance.OnSocialMediaButtonClick(purchasableDef.website);
                });
            }
            else
            {
                website.gameObject.SetActive(false);
            }
        }

        if (twitter != null)
        {
            if (purchasableDef != null && purchasableDef.twitter != string.Empty)
            {
                twitter.gameObject.SetActive(true);
                twitter.onClick.RemoveAllListeners();

                twitter.onClick.AddListener(() =>
                {
                    GameFlowManager.Instance.OnSocialMediaButtonClick(purchasableDef.twitter);
                });
            }
            else
            {
                twitter.gameObject.SetActive(false);
            }
        }

        if (facebook != null)
        {
            if (purchasableDef != null && purchasableDef.facebook != string.Empty)
            {
                facebook.gameObject.SetActive(true);
                facebook.onClick.RemoveAllListeners();

                facebook.onClick.AddListener(() =>
                {
                    GameFlowManager.Instance.OnSocialMediaButtonClick(purchasableDef.facebook);
                });
            }
            else
            {
                facebook.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called by UI buttons.
    /// </summary>
    public void OnClickItem()
    {
        PurchasableItemDefinition purchasableDef = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(x => x.GetPurchasableID() == purchasableID);

        if(purchasableDef.purchaseType == PurchaseType.Purchasable && !purchased)
        {
            // purchase
            PurchaseManager.Instance.Purchase(this.purchasableID);
        }
        else
        {
            // Owned paid items and non-paid items both apply every action in order for the item's
            // type, then record this ID as the chosen one for that type.
            for (int i = 0; i < purchasableDef.actions.Count; i++)
            {
                purchasableDef.actions[i].ApplyCustomization(purchasableDef.type);
            }

            GameState.Instance.customizationState.OnSelect(purchasableDef.type, purchasableID);
        }

        // Both branches end by asking GameFlowManager to close the panel.
        TryCloseRoomCustomizationInfo();
    }

	public void TryCloseRoomCustomizationInfo()
    {
        GameFlowManager.Instance.TryCloseRoomCustomizationInfo();
    }
}
