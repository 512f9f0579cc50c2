/*
 * Applies one customization choice to a target object, either directly to its UI Image or by
 * recording the choice in saved game state. ApplyCustomization picks the path from type. The
 * interaction path finds the target's self-care object state and stores customizationID under the
 * given item type.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CustomizationAction
{
    public GameObject target;
    public Sprite sprite;
    public Color color = Color.white;
    public string customizationID;
    public CustomizationActionType type = CustomizationActionType.Undefined;

    public void ApplyCustomization(CustomizationItemType itemType)
    {
        // Undefined, the default, does nothing, as does any type not listed here; itemType matters
        // only for Interaction.
        switch (type)
        {
            case CustomizationActionType.Color:
                ApplyColor(target);
                break;
            case CustomizationActionType.Sprite:
                ApplySprite(target);
                break;
            case CustomizationActionType.Interaction:
                ApplyInteractionCustomization(target, itemType);
                break;
        }
    }

    /// <summary>
    /// The Color and Sprite paths expect an Image component on target.
    /// </summary>
    private void ApplyColor(GameObject target)
    {
        target.GetComponent<Image>().color = color;
    }

    private void ApplySprite(GameObject target)
    {
        target.GetComponent<Image>().sprite = sprite;
    }

    private void ApplyInteractionCustomization(GameObject target, CustomizationItemType itemType)
    {
        SelfCareObjectController controller = target.GetComponent<SelfCareObjectController>();
        if (controller == null)
        {
            return;
        }

        // The state is found by the hash of the controller's definition ID, and the method returns
        // quietly when either the controller or its state is missing.
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(controller.definitionID.GetHashCode());
        if (selfCareObjectState == null)
        {
            return;
        }

        // Reuses the entry for this item type when one exists, so applying again overwrites its ID
        // instead of adding another entry.
        SelfCareObjectState.CurrentCustomization customization = selfCareObjectState.customizations.Find(
            x => x.type == itemType
            );
        if (customization == null)
        {
            customization = new SelfCareObjectState.CurrentCustomization();
            customization.type = itemType;
            selfCareObjectState.customizations.Add(customization);
        }
        
        customization.customizationID = customizationID;
    }
}
