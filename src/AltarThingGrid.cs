/*
 * Shows a popup grid of altar things that are not on the altar yet, and lets the player pick one
 * or close it. Show sizes the cells for three columns, clones the template once per thing and
 * switches between the grid and the empty message. It then opens the popup as a nested menu. A
 * pick or a close both end in Hide, which passes the picked thing to OnExit (null after a close),
 * destroys the clones and closes the nested menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AltarThingGrid : MonoBehaviour
{
    [Header("General")]
    [SerializeField]
    private AltarThingGridElement thingTemplate;

    [SerializeField]
    private GameObject scrollableContent;

    private GridLayoutGroup gridLayout;

    [Header("If things in inventory")]
    [SerializeField]
    private ScrollRect scrollView;
    [SerializeField]
    private Text thingsText;
    [SerializeField]
    private GameObject CloseButton;

    [Header("Empty inventory")]
    [SerializeField]
    private GameObject emptyInvText;

    /// <summary>
    /// Holds the clones made by SpawnThing. Hide unsubscribes and destroys each one, so the list is
    /// empty between showings.
    /// </summary>
    private List<AltarThingGridElement> elements = new List<AltarThingGridElement>();

    /// <summary>
    /// Set only by OnThingClick just before it calls Hide, and reset inside Hide, so OnExit gets
    /// null when the close button was used.
    /// </summary>
    private AltarState.AltarThing selectedThing;

    public Action<AltarState.AltarThing> OnExit;

    public void Show(List<AltarState.AltarThing> things)
    {
        AdjustGridItemsToScreenSize();
        int count = 0;

        foreach (AltarState.AltarThing thing in things)
        {
            if (!thing.onAltar)
            {
                SpawnThing(thing, count++);
            }
        }

        ShowInventory(count);

        GameFlowManager.Instance.StartNestedMenu(this.gameObject);
        GameFlowManager.Instance.PostStartNestedMenu();
    }

    private void AdjustGridItemsToScreenSize()
    {
        gridLayout = scrollableContent.GetComponent<GridLayoutGroup>();

        RectTransform parentRectTransform = (RectTransform)gridLayout.transform;
        float horizontalPadding = gridLayout.padding.left + gridLayout.padding.right;
        float horizontalSpacingPadding = gridLayout.spacing.x;
        // Fits three square cells per row: the content width, minus both paddings and the two gaps
        // between three columns, divided by three. For width 600, padding 20+20 and spacing 10:
        // (600 - 40 - 20) / 3 = 180.
        float width = (parentRectTransform.rect.width - horizontalPadding - horizontalSpacingPadding * 2) / 3f;

        RectTransform rectTransform = (RectTransform) thingTemplate.transform;
        // The template and the grid cell get the same size, so clones made afterwards already
        // match the cell.
        rectTransform.sizeDelta = gridLayout.cellSize = new Vector2(width, width);
    }

    private void ShowInventory(int thingCount)
    {
        scrollView.gameObject.SetActive(thingCount > 0);
        thingsText.gameObject.SetActive(thingCount > 0);
        CloseButton.SetActive(thingCount > 0);
        emptyInvText.SetActive(thingCount == 0);
    }

    private void SpawnThing(AltarState.AltarThing thingState, int count)
    {
        AltarThingGridElement element = Instantiate(thingTemplate);
        AltarThingDefinition thingDef = AltarGameDefinitionUtil.FindThingDefinition(thingState.definitionID.GetHashCode());
        element.transform.SetParent(scrollableContent.transform);
        // SetParent keeps the world transform by default, which can change the local scale, so it
        // is reset to one under the content.
        element.transform.localScale = Vector3.one;
        element.AssociateThing(thingState, thingDef);
        element.gameObject.SetActive(true);

        elements.Add(element);

        element.OnThingClick += OnThingClick;
    }

    public void Hide()
    {
        // If the popup is not active, nothing happens: OnExit is not raised and the menu is not
        // closed a second time.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (OnExit != null)
        {
            OnExit(selectedThing);
        }

        selectedThing = null;

        foreach (AltarThingGridElement element in elements)
        {
            element.OnThingClick -= OnThingClick;
            Destroy(element.gameObject);
        }

        elements.Clear();

        GameFlowManager.Instance.PreCloseNestedMenu(false);
        GameFlowManager.Instance.CloseNestedMenu(this.gameObject);
    }

    private void OnThingClick(AltarState.AltarThing thingState)
    {
        selectedThing = thingState;
        Hide();
    }

    public void OnCloseButtonClick()
    {
        Hide();
    }

}
