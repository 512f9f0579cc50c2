/*
 * Drives one box in the customization grid. SetPurchasableItem shows an item's title and picture
 * and stores its ID and owned flag. Clear turns the box into an empty placeholder, SetSelected
 * toggles its highlight, and StartInfo opens the detail panel for the stored item.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionCustomizationItemController : MonoBehaviour
{

	[Header( "Menu" )]
	public Text title = null;
	public Image image = null;
    public GameObject selection = null;
    public bool purchased = false;

    [Header("Debug")]
	public string purchasableID = string.Empty;

	public void SetPurchasableItem( string purchasableID, bool purchased )
	{
		this.purchasableID = purchasableID;
		this.purchased = purchased;

		PurchasableItemDefinition purchasableDef = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find( x => x.GetPurchasableID() == purchasableID );

		if (purchasableDef == null)
		{
			title.text = purchasableID;
		}
		else if ( purchasableDef.purchaseType != PurchaseType.Purchasable )
		{
			title.text = purchasableDef.defaultName;
		}
		else
		{
			string purchasableName = PurchaseManager.Instance.GetPurchasableName( purchasableID );
			if ( purchasableName != string.Empty )
			{
				// Uses the same title rule as the detail panel: the price is appended only while
				// the item is unowned.
				title.text = ( purchased ) ? ( purchasableName ) : ( purchasableName + " | " + PurchaseManager.Instance.GetPurchasablePrice( purchasableID ) );
			}
			else
			{
				title.text = purchasableDef.defaultName;
			}
		}

		image.sprite = purchasableDef.image;
        image.color = purchasableDef.shopTint;
    }

	public void Clear( Sprite comingSoon )
	{
		// Resets the stored state as well as the visuals, so StartInfo on a cleared box passes an
		// empty ID and an unowned flag.
		purchasableID = string.Empty;
        purchased = false;
		title.text = string.Empty;
		image.sprite = comingSoon;
        image.color = Color.white;
    }
    
    public void SetSelected(bool selected)
    {
        selection.SetActive(selected);
    }

	public void StartInfo()
    {
        // Hands over this box's stored ID and owned flag, which SwitchToPage or Clear set last.
        GameFlowManager.Instance.StartInteractionCustomizationInfo(purchasableID, purchased);
    }
}
