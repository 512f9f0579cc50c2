/*
 * Fills a detail panel for one purchasable customization item and acts when the player taps it.
 * SetPurchasableItem must run first. It stores the ID and owned flag that OnClickItem uses later,
 * looks up the item's definition by ID, and fills the title, image, description and social link
 * buttons, skipping any UI reference left unassigned. OnClickItem then either starts a store
 * purchase or applies and records the item, and in both cases asks the flow manager to close the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionCustomizationInfoMenu : MonoBehaviour
{
    [Header( "Menu" )]
    public Image background = null;
    public Text title = null;
    public Image image = null;
    public Text description = null;
    public Button instagram = null;
    public Button website = null;
    public Button twitter = null;
    public Button facebook = null;

	/// <summary>
	/// Owned flag passed in by SetPurchasableItem; an owned item is applied instead of bought, and
	/// its title leaves out the price.
	/// </summary>
	private bool purchased = false;

	[Header( "Debug" )]
	private string purchasableID = string.Empty;

	public void SetPurchasableItem( string purchasableID, bool purchased )
	{
		this.purchasableID = purchasableID;
		this.purchased = purchased;

		// Null when no definition has this ID; the sections below then fall back to the raw ID, a
		// blank white image and hidden link buttons.
		PurchasableItemDefinition purchasableDef = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find( x => x.GetPurchasableID() == purchasableID );

		if ( title != null )
		{
			if ( purchasableDef == null )
			{
				title.text = purchasableID;
			}
			else if ( purchasableDef.purchaseType != PurchaseType.Purchasable )
			{
				title.text = purchasableDef.defaultName;
			}
			else
			{
				// Only items sold through the store ask the purchase manager for a name; an empty
				// name means none is available, so the definition's default name is used.
				string purchasableName = PurchaseManager.Instance.GetPurchasableName( purchasableID );
				if ( purchasableName != string.Empty )
				{
					// An unowned item shows its price after the name, so a name of Hat reads 'Hat
					// | ' followed by the price text, while an owned one reads just 'Hat'.
					title.text = ( purchased ) ? ( purchasableName ) : ( purchasableName + " | " + PurchaseManager.Instance.GetPurchasablePrice( purchasableID ) );
				}
				else
				{
					title.text = purchasableDef.defaultName;
				}
			}
		}

		if ( image != null )
		{
			if ( purchasableDef != null )
			{
				image.sprite = purchasableDef.image;
				image.color = purchasableDef.shopTint;
			}
			else
			{
				image.sprite = null;
				image.color = Color.white;
			}
		}

        if ( description != null )
		{
			if ( purchasableDef == null )
			{
				description.text = purchasableID;
			}
			else if ( purchasableDef.purchaseType != PurchaseType.Purchasable )
			{
				description.text = purchasableDef.defaultDescription;
			}
			else
			{
				description.text = purchasableDef.defaultDescription;
			}
		}

		if ( instagram != null )
		{
			if ( purchasableDef == null || purchasableDef.instagram == string.Empty )
			{
				instagram.gameObject.SetActive( false );
			}
			else
			{
				instagram.gameObject.SetActive( true );
				// Cleared first so that repeated calls on the same panel leave one handler per
				// button rather than one per call.
				instagram.onClick.RemoveAllListeners();
				// The handler captures this call's definition, so the button opens the link of the
				// item shown most recently.
				instagram.onClick.AddListener( () => { GameFlowManager.Instance.OnSocialMediaButtonClick( purchasableDef.instagram ); } );
			}
		}

		if ( website != null )
		{
			if ( purchasableDef == null || purchasableDef.website == string.Empty )
			{
				website.gameObject.SetActive( false );
			}
			else
			{
				website.gameObject.SetActive( true );
				website.onClick.RemoveAllListeners();
				website.onClick.AddListener( () => { GameFlowManager.Instance.OnSocialMediaButtonClick( purchasableDef.website ); } );
			}
		}

		if ( twitter != null )
		{
			if ( purchasableDef == null || purchasableDef.twitter == string.Empty )
			{
				twitter.gameObject.SetActive( false );
			}
			else
			{
				twitter.gameObject.SetActive( true );
				twitter.onClick.RemoveAllListeners();
				twitter.onClick.AddListener( () => { GameFlowManager.Instance.OnSocialMediaButtonClick( purchasableDef.twitter ); } );
			}
		}

		if ( facebook != null )
		{
			if ( purchasableDef == null || purchasableDef.facebook == string.Empty )
			{
				facebook.gameObject.SetActive( false );
			}
			else
			{
				facebook.gameObject.SetActive( true );
				facebook.onClick.RemoveAllListeners();
				facebook.onClick.AddListener( () => { GameFlowManager.Instance.OnSocialMediaButtonClick( purchasableDef.facebook ); } );
			}
		}
	}

	public void OnClickItem()
	{
		// Looked up again from the stored ID, so SetPurchasableItem must already have been called
		// with an ID that has a definition.
		PurchasableItemDefinition purchasableDef = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find( x => x.GetPurchasableID() == purchasableID );

		if ( purchasableDef.purchaseType == PurchaseType.Purchasable && !purchased )
		{
			PurchaseManager.Instance.Purchase( purchasableID );
		}
		else
		{
			// Each action applies the customization for the item's type before the choice is
			// recorded in the game state.
			for ( int i = 0; i < purchasableDef.actions.Count; i++ )
			{
				purchasableDef.actions[ i ].ApplyCustomization( purchasableDef.type );
			}
			GameState.Instance.customizationState.OnSelect( purchasableDef.type, purchasableID );
		}

		// Runs on both branches, so the panel closes right after the purchase request or the
		// selection.
		TryCloseInteractionCustomizationInfo();
	}

	public void TryCloseInteractionCustomizationInfo()
	{
		GameFlowManager.Instance.TryCloseInteractionCustomizationInfo();
	}
}
