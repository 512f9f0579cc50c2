using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// This script handles the RoomCustomizationOptionsMenu, which displays a <see cref="CustomizationItemType"/> options to the user
/// </summary>
public class RoomCustomizationOptionsMenu : MonoBehaviour
{
    #region Public Variables
    [Header("Menu")]

    // container for UI elements
    [SerializeField] private CanvasGroup optionsMenuGroup;

    // text for the name of customization type
    [SerializeField] public Text title;

    // forward arrow next to page number
    [SerializeField] private Button pageForward;

    // back arrow next to page number
    [SerializeField] private Button pageBack;

    // indicates what page we are currently viewing
    [SerializeField] private Text pageNumber;

    // boxes for items going to be displayed
    [SerializeField] private List<GameObject> boxes = new List<GameObject>();

    // the 'coming soon' sprite for locked items
    [SerializeField] private Sprite comingSoon;
    #endregion

    //how long the fade animation to open and close the customization menu is in seconds
    public static readonly float FADE_TIME = 0.33f;

    #region Private Variables
    // current active state of the menu's functionality
    private State state;

    // current index in items that we are looking at
    private int currentIndex;

    // current page we are on
    private int currentPage;

    // animation timing for transitions/fades
    private float fadeTimer = 0f;

    // when this object is active, we need to compare the type in the purchaseState so we can hilight the currently selected item
    private bool firstUpdate = false;
    #endregion

    [Header("Runtime")]

    // the type of customizations we are viewing, one options menu per type
    public CustomizationItemType customizationItemType = CustomizationItemType.Undefined;

    /// <summary>
    /// Pairs a definition with its owned flag. This is built each time the menu is enabled and
    /// each time its type's customization changes.
    /// </summary>
    public class PurchasableItem
    {
        public PurchasableItemDefinition def;

        public bool purchased;
    }

    private enum State
    {
        Active = 0,
        Success = 1,
    }

    // reference to the purchasable items of customizationtype
    private List<PurchasableItem> items = new List<PurchasableItem>();

    #region Methods
    private void Start()
    {
        // Subscribing in Start rather than OnEnable adds the handler once per instance, not once
        // per opening.
        CustomizationStateHelper.OnCustomizationChange += OnCustomizationChange;
    }

    private void OnDestroy()
    {
        CustomizationStateHelper.OnCustomizationChange -= OnCustomizationChange;
    }

	// enable this object to open the options menu
	private void OnEnable()
    {
        // The timer matches the fade length, so Update sends PostStartRoomCustomizationOptions
        // when the fade from 0.1 to full alpha ends.
        fadeTimer = FADE_TIME;
        StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 0.1f, 1f, FADE_TIME, false));
        optionsMenuGroup.interactable = true;

        // update all customization items based on definition filter
        InitializePurchasableItems();

        // switch to page 0
        SwitchToPage(0);

        // The selection highlight is applied on the next Update rather than here.
        firstUpdate = true;
        this.state = State.Active;
	}

	private void Update()
	{
        // update current selection
        if(firstUpdate)
        {
            UpdatePurchasableItemSelection();
            firstUpdate = false;
        }

        // handle fade timers
        if (this.state == State.Active)
        {
            // The positive-timer check means the post-start call fires once per opening.
            if (this.fadeTimer > 0)
            {
                this.fadeTimer -= Time.deltaTime;
                if (this.fadeTimer <= 0)
                {
                     GameFlowManager.Instance.PostStartRoomCustomizationOptions();
                }
            }
        }
        else if (this.state == State.Success)
		{
            // Counts down the fade-out that OnCloseButton started.
            this.fadeTimer -= Time.deltaTime;
            if (this.fadeTimer <= 0)
            {
                GameFlowManager.Instance.CloseRoomCustomizationOptions();
            }
        }
    }

    // handle close menu click 
    public void OnCloseButton()
    {
        if (this.state == State.Active)
        {
            // Closing during the fade-in still sends the post-start call first, so it always comes
            // before PreCloseRoomCustomizationOptions.
            if (fadeTimer > 0)
            {
                GameFlowManager.Instance.PostStartRoomCustomizationOptions();
            }

            this.fadeTimer = FADE_TIME;
            StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 1f, 0.1f, FADE_TIME, false));
            // Turning off interaction and switching to Success makes further close clicks do
            // nothing.
            optionsMenuGroup.interactable = false;
            GameFlowManager.Instance.PreCloseRoomCustomizationOptions();
            this.state = State.Success;
        }
    }

    // Initialzes all available PurchasableItems available
    private void InitializePurchasableItems()
    {
        items.Clear();

        PurchaseDefinition purchaseDef = DefinitionManager.Instance.purchaseDefinition;
        PurchaseState purchaseState = GameState.Instance.purchaseState;

        for (int i = 0; i < purchaseDef.purchasableItems.Count; i++)
        {
            PurchasableItemDefinition purchasableDef = purchaseDef.purchasableItems[i];

            if (purchasableDef.type != this.customizationItemType)
                continue;

            PurchaseState.PurchasableItemState purchasableState = purchaseState.itemStates.Find(x => x.GetPurchasableID().GetHashCode() == purchasableDef.GetPurchasableID().GetHashCode());

            PurchasableItem pi = new PurchasableItem();

            pi.def = purchasableDef;

            // Consumables are never marked as purchased, so they always show their price.
            if (purchasableState != null && purchasableDef.productType != ProductType.Consumable)
            {
                pi.purchased = true;
            }
            else
            {
                pi.purchased = false;
            }
            items.Add(pi);
		}

        // Default items come first. The rest go by ascending sortOrder, for example 3, 1, 2
        // becomes 1, 2, 3.
        items.Sort((x, y) =>
        {
            if (x.def.purchaseType == PurchaseType.Default && y.def.purchaseType != PurchaseType.Default)
                return -1;
            if (y.def.purchaseType == PurchaseType.Default && x.def.purchaseType != PurchaseType.Default)
                return 1;

            return x.def.sortOrder.CompareTo(y.def.sortOrder);
        });
    }

    private void UpdatePurchasableItemSelection()
	{
        PurchaseDefinition purchaseDef = DefinitionManager.Instance.purchaseDefinition;

        for (int i = 0; i < boxes.Count && (boxes.Count * currentPage) + i < boxes.Count; i++)
        {
            RoomCustomizationItemController tic = boxes[i].GetComponent<RoomCustomizationItemController>();

            PurchasableItemDefinition purchasableDef = purchaseDef.purchasableItems.Find(x => x.GetPurchasableID() == tic.purchasableID);

            // An empty result means nothing has been chosen for this type yet.
            string selectedPurchasableID = GameState.Instance.customizationState.GetCustomization(customizationItemType);

            if (purchasableDef != null && purchasableDef.type == customizationItemType)
            {
                // A box is highlighted when its ID matches the stored choice, or when nothing is
                // stored and the item is the Default one.
                tic.SetSelected((selectedPurchasableID != string.Empty && purchasableDef.GetPurchasableID().GetHashCode() == selectedPurchasableID.GetHashCode()) || (selectedPurchasableID == string.Empty && purchasableDef.purchaseType == PurchaseType.Default));
            }
            else
            {
                tic.SetSelected(false);
            }
        }
	}

    private void OnCustomizationChange(CustomizationItemType type, string oldPurchasableID, string purchasableID)
	{
        // Each menu serves one type, so changes to other types are ignored.
        if (type != this.customizationItemType)
            return;

        // A purchase changes owned flags and titles, so the items and the page are rebuilt first.
        InitializePurchasableItems();
        SwitchToPage(currentIndex);
        UpdatePurchasableItemSelection();
    }

    // given an index of the items list, load necessary items to boxes
    public void SwitchToPage(int index)
    {
        // The index is a page number with 4 items per page. Page 2 shows items 8 to 11.
        currentIndex = index;

        int i = 0;
		for (; i < boxes.Count && (4 * currentIndex) + i < items.Count; i++)
        {
            boxes[i].GetComponent<RoomCustomizationItemController>().SetCustomization(items[(4 * currentIndex) + i].def.GetPurchasableID(), items[(4 * currentIndex) + i].purchased);
            boxes[i].GetComponent<Button>().interactable = true;
        }
        pageBack.interactable = (currentIndex > 0);
        // Forward stays enabled only if items remain after this page. With 10 items, page 1
        // reaches 8 (enabled) and page 2 reaches 10 (disabled).
        pageForward.interactable = ((4 * currentIndex) + i < items.Count);

        // if there are still boxes... clear them
        for (; i < boxes.Count; i++)
		{
            GameObject go = boxes[i];
            
            go.GetComponent<RoomCustomizationItemController>().Clear(comingSoon);
            go.GetComponent<Button>().interactable = false;
        }

        // The page label counts from 1.
        pageNumber.text = "Page " + (index + 1);
    }

	#region UI Methods
	// page buttonClick
	public void OnPageBackClicked()
    {
        if (currentIndex > 0)
        {
            SwitchToPage(currentIndex - 1);
        }
        // Boxes now hold different IDs, so the highlight has to be recomputed.
        UpdatePurchasableItemSelection();
    }

	// page buttonClick
	public void OnPageForwardClicked()
    {
        if (((4 * currentIndex)) < items.Count)
        {
            SwitchToPage(currentIndex + 1);
        }
        UpdatePurchasableItemSelection();
    }
    #endregion
    #endregion
}
