/*
 * Shows the purchasable items of one customization type as pages in a fixed set of boxes. On
 * enable it fades in, builds a sorted item list from the definitions and the saved purchase state,
 * and fills page 0. On the first Update it highlights the box whose item is the current choice.
 * Update counts the fade timer down and reports to the flow manager when the fade-in ends or,
 * after OnCloseButton, when the fade-out ends. A customization change of this type rebuilds the
 * list and redraws the current page.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class InteractionCustomizationOptionsMenu : MonoBehaviour
{
	[Header( "Menu" )]
    [SerializeField] private CanvasGroup optionsMenuGroup = null;
    [SerializeField] public Text title = null;
    [SerializeField] private Button pageForward = null;
	[SerializeField] private Button pageBack = null;
	[SerializeField] private Text pageNumber = null;
	[SerializeField] private List<GameObject> boxes = new List<GameObject>();
    [SerializeField] private Sprite comingSoon = null;

	[Header("Runtime")]
	public CustomizationItemType customizationItemType;

	/// <summary>
	/// Sorted list built by InitializePurchasableItems; SwitchToPage reads four entries of it per
	/// page.
	/// </summary>
	private List<PurchasableItem> items = new List<PurchasableItem>();

	public class PurchasableItem
    {
        public PurchasableItemDefinition def;
        public bool purchased;
    }

    // menu
    public static readonly float FADE_TIME = 0.33f;
	State state = State.Active;
    /// <summary>
    /// Zero-based page index; page n shows items 4n through 4n+3.
    /// </summary>
    int currentIndex = 0;
	int currentPage = 0;
	/// <summary>
	/// Counts down from FADE_TIME; while Active it tracks the fade-in, and while in Success it
	/// tracks the fade-out.
	/// </summary>
	float fadeTimer = 0.0f;
	/// <summary>
	/// Set by OnEnable so that the selection highlight is applied once, on the next Update.
	/// </summary>
	bool firstUpdate = false;

    private enum State
    {
        Active,
        Success
    }

    void Start ()
	{
        // The event is static, so OnDestroy has to remove this handler or the event keeps a
        // reference to this component after it is destroyed.
        CustomizationStateHelper.OnCustomizationChange += new CustomizationStateHelper.CustomizationChangeEvent(OnCustomizationChange);
    }

    void OnDestroy()
    {
        CustomizationStateHelper.OnCustomizationChange -= OnCustomizationChange;
    }
	
    void OnEnable()
    {
		fadeTimer = FADE_TIME;
		StartCoroutine( SelfCareUtil.FadeCanvas( optionsMenuGroup, 0.1f, 1.0f, FADE_TIME ) );
		optionsMenuGroup.interactable = true;

		InitializePurchasableItems();
		SwitchToPage(0);

		firstUpdate = true;
		state = State.Active;
    }

	void Update ()
	{
		if ( firstUpdate )
		{
			UpdatePurchasableItemSelection();
			firstUpdate = false;
		}

        if ( state == State.Active )
        {
			if ( fadeTimer > 0.0f )
			{
				fadeTimer -= Time.deltaTime;
				// Fires once, on the frame the timer crosses zero, because the outer check stops
				// the countdown after that.
				if ( fadeTimer <= 0.0f )
				{
					GameFlowManager.Instance.PostStartInteractionCustomizationOptions();
				}
			}
        }
        else if ( state == State.Success )
        {
			// Unlike the Active branch there is no positive check here, so once the timer is spent
			// the close call repeats on every frame this component keeps updating in Success.
			fadeTimer -= Time.deltaTime;
			if ( fadeTimer <= 0.0f )
			{
				GameFlowManager.Instance.CloseInteractionCustomizationOptions();
			}
        }
	}

	public void OnCloseButton()
    {
		if ( state == State.Active )
		{
			if ( fadeTimer > 0.0f )
			{
				// we are still fading in so I need to make sure that the owner
				// object knows we were opened
				GameFlowManager.Instance.PostStartInteractionCustomizationOptions();
			}

			// Restarting the timer at FADE_TIME lets the Success branch of Update close the menu
			// when the fade-out ends.
			fadeTimer = FADE_TIME;
			StartCoroutine( SelfCareUtil.FadeCanvas( optionsMenuGroup, 1.0f, 0.1f, FADE_TIME ) );
			optionsMenuGroup.interactable = false;
            GameFlowManager.Instance.PreCloseInteractionCustomizationOptions();
			// Leaving Active makes later close taps do nothing and stops the Active branch of
			// Update, which is why the fade-in notice above has to be sent early.
			state = State.Success;
		}
    }

	void InitializePurchasableItems()
	{
		items.Clear();

		var purchasableDefinition = DefinitionManager.Instance.purchaseDefinition;
		var purchaseState = GameState.Instance.purchaseState;

		for (int i = 0; i < purchasableDefinition.purchasableItems.Count; ++i)
		{
            PurchasableItemDefinition purchasableDef = purchasableDefinition.purchasableItems[ i ];
            // Only definitions of this menu's customization type are listed.
            if (purchasableDef.type != customizationItemType)
			{
				continue;
			}

            // Matches the saved state to the definition by comparing the hash codes of the two
            // IDs; no match means the item has no saved purchase record.
            PurchaseState.PurchasableItemState purchasableState = purchaseState.itemStates.Find( x => x.GetPurchasableID().GetHashCode() == purchasableDef.GetPurchasableID().GetHashCode() );
			PurchasableItem item = new PurchasableItem();
			item.def = purchasableDef;
            // Consumable products are never shown as owned, even when a record exists, so tapping
            // them in the detail panel starts another purchase.
            if (purchasableState != null && purchasableDef.productType != ProductType.Consumable)
            {
                item.purchased = true;
            }
            else
            {
                item.purchased = false;
            }
            items.Add(item);
		}

		// This sort does 2 things:
		// Default goes first always, because default will always be purchased
		// Otherwise sorted by sort order
        items.Sort((PurchasableItem x, PurchasableItem y) =>
        {
            // default always goes first
            if (x.def.purchaseType == PurchaseType.Default && y.def.purchaseType != PurchaseType.Default)
                return -1;
            if (y.def.purchaseType == PurchaseType.Default && x.def.purchaseType != PurchaseType.Default)
                return 1;

            // Non-default items, and pairs of default items, fall through to sortOrder. List.Sort
            // is not stable, so items with equal sortOrder values may come out in either order.
            return x.def.sortOrder.CompareTo(y.def.sortOrder);
        });
    }

	void UpdatePurchasableItemSelection()
	{
		var purchasableDefinition = DefinitionManager.Instance.purchaseDefinition;

        // Checks each box against the ID it last received from SwitchToPage or Clear.
        for (int i = 0; i < boxes.Count && boxes.Count * currentPage + i < boxes.Count; ++i)
        {
			var icic = boxes[ i ].GetComponent<InteractionCustomizationItemController>();

            PurchasableItemDefinition purchasableDef = purchasableDefinition.purchasableItems.Find( x => x.GetPurchasableID() == icic.purchasableID );

            string customization = GameState.Instance.customizationState.GetCustomization(customizationItemType);

            if (purchasableDef != null && purchasableDef.type == customizationItemType)
			{
                // A box is highlighted when its ID's hash matches the saved choice, or when
                // nothing is saved and its item is a Default one. For example, with no saved
                // choice the default item's box lights up.
                icic.SetSelected((customization != string.Empty && purchasableDef.GetPurchasableID().GetHashCode() == customization.GetHashCode()) ||
                    (customization == string.Empty && purchasableDef.purchaseType == PurchaseType.Default));
            }
            else
            {
                icic.SetSelected(false);
            }
        }
	}

    void OnCustomizationChange(CustomizationItemType type, string oldPurchasableID, string purchasableID)
    {
        if (type != customizationItemType)
            return;

        // A purchase changes owned flags and titles, so the items and the page are rebuilt first.
        InitializePurchasableItems();
        // Redraws the same page so that owned flags and titles are refreshed in place.
        SwitchToPage(currentIndex);
        UpdatePurchasableItemSelection();
    }

	public void SwitchToPage( int index )
	{
		currentIndex = index;

        int i = 0;

        // Page size is fixed at four items, independent of boxes.Count. With 10 items and index 2,
        // boxes 0 and 1 get items 8 and 9, and i ends at 2.
        for ( i = 0; i < boxes.Count && 4 * currentIndex + i < items.Count; ++i )
        {
            boxes[ i ].GetComponent<InteractionCustomizationItemController>().SetPurchasableItem( items[ 4 * currentIndex + i ].def.GetPurchasableID(), items[ 4 * currentIndex + i ].purchased );
            boxes[ i ].GetComponent<Button>().interactable = true;
		}

		pageBack.interactable = currentIndex > 0;
		// Forward stays enabled only while items remain after this page; in the example above, 8 +
		// 2 < 10 is false, so the button is disabled.
		pageForward.interactable = 4 * currentIndex + i < items.Count;

		// Continues from where filling stopped and turns the unused boxes into disabled
		// coming-soon placeholders.
		for ( ; i < boxes.Count; i ++ )
		{
            GameObject box = boxes[ i ];
            box.GetComponent<InteractionCustomizationItemController>().Clear(comingSoon);
			box.GetComponent<Button>().interactable = false;
		}

		// Shown one-based, so index 2 reads 'Page 3'.
		pageNumber.text = "Page " + (index + 1);
	}
	
	public void OnPageBackClicked()
	{
		if ( currentIndex > 0 )
		{
			SwitchToPage( currentIndex - 1 );
        }
        // Runs even when the page did not change, refreshing the highlight for the boxes just
        // filled.
        UpdatePurchasableItemSelection();
    }

	public void OnPageForwardClicked()
	{
		if ( 4 * currentIndex < items.Count )
		{
			SwitchToPage( currentIndex + 1 );
        }
        UpdatePurchasableItemSelection();
    }
    public void OnRestorePurchases()
    {
        PurchaseManager.Instance.RestorePurchases();
    }
}
