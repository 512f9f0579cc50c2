/*
 * Records which purchasable item is chosen for each customization item type and applies that
 * item's actions. Each CustomizationItemState pairs one type with a purchasable ID, which is read
 * back lower-cased. OnSelect creates the entry on first use, applies the new item's actions and
 * raises CustomizationStateHelper's change event, while OnStart reapplies all stored choices. Item
 * definitions are matched by comparing the hash codes of their IDs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CustomizationState : SelfCareVersionedData
{
    [Serializable]
    private class CustomizationItemState
    {
        public CustomizationItemType type;
        [SerializeField]
        private string purchasableID = string.Empty;

        public void SetPurchasableID(string purchasableID)
        {
            this.purchasableID = purchasableID;
        }

        public string GetPurchasableID()
        {
            // Lower-cases on every read, so lookups and change checks use the lower-case form even
            // when a mixed-case ID was stored.
            return purchasableID.ToLower();
        }
    }

    [SerializeField]
    private List<CustomizationItemState> states = new List<CustomizationItemState>();

    public override uint GetCurrentVersion()
    {
        return 1;
    }

    public void EnforceIntegrity()
    {
        // Restores the list when deserialized data left it null, so later calls can use it without
        // checks.
        if (states == null)
        {
            states = new List<CustomizationItemState>();
        }
    }

    public void ResetCustomization()
    {
        states.Clear();
    }

    public void OnStart()
    {
        DefinitionManager definitionManager = DefinitionManager.Instance;

        // Reapplies each stored choice at startup; entries whose ID matches no item definition are
        // skipped.
        for (int i = 0; i < states.Count; i++)
        {
            PurchasableItemDefinition item = definitionManager.purchaseDefinition.purchasableItems.Find(x => (x.GetPurchasableID().GetHashCode() == states[i].GetPurchasableID().GetHashCode()));
            if (item == null)
            {
                continue;
            }

            for (int j = 0; j < item.actions.Count; j++)
            {
                item.actions[j].ApplyCustomization(states[i].type);
            }
        }
    }

    public void OnSelect(CustomizationItemType type, string purchasableID)
    {
        var state = states.Find(x => (x.type == type));
        // The first selection for a type creates its entry with an empty ID, so the old ID passed
        // to the change event is empty.
        if (state == null)
        {
            state = new CustomizationItemState();
            state.type = type;
            state.SetPurchasableID(string.Empty);
            states.Add(state);
        }
        
        string oldPurchasableID = state.GetPurchasableID();
        state.SetPurchasableID(purchasableID);

        // Looks up the lower-cased stored value, as OnStart does.
        PurchasableItemDefinition item = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(x => (x.GetPurchasableID().GetHashCode() == state.GetPurchasableID().GetHashCode()));
        if (item != null)
        {
            for (int i = 0; i < item.actions.Count; i++)
            {
                item.actions[i].ApplyCustomization(type);
            }
        }

        // The event fires only if the ID actually changed; reselecting the current item still
        // reapplies its actions above.
        CustomizationStateHelper.TryOnCustomizationChange(type, oldPurchasableID, state.GetPurchasableID());
    }

    public string GetCustomization(CustomizationItemType type)
    {
        var state = states.Find(x => (x.type == type));
        if (state == null)
        {
            return string.Empty;
        }

        return state.GetPurchasableID();
    }

    public string GetItemDisplayName(CustomizationItemType itemType, string defaultName)
    {
        // Falls back to defaultName when no item is selected for the type, or when the selected ID
        // matches no definition; for example, GetBedroomRugName returns Cream until a rug is
        // chosen.
        string displayName = defaultName;

        string purchasableID = GetCustomization(itemType);
        if (!string.IsNullOrEmpty(purchasableID))
        {
            int itemHash = purchasableID.GetHashCode();
            PurchasableItemDefinition item = DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(x => x.GetPurchasableID().GetHashCode() == itemHash);
            if (item != null)
            {
                displayName = item.defaultName;
            }
        }

        return displayName;
    }

    public string GetBedroomDuvetName()
    {
        return GetItemDisplayName(CustomizationItemType.BedroomDuvet, "Blank");
    }

    public string GetBedroomRugName()
    {
        return GetItemDisplayName(CustomizationItemType.BedroomRug, "Cream");
    }
}

/// <summary>
/// Static hub for customization change notifications; listeners subscribe to OnCustomizationChange.
/// </summary>
public class CustomizationStateHelper
{
    public delegate void CustomizationChangeEvent(CustomizationItemType type, string oldPurchasableID, string purchasableID);
    public static event CustomizationChangeEvent OnCustomizationChange;

    public static void TryOnCustomizationChange(CustomizationItemType type, string oldPurchasableID, string purchasableID)
    {
        // Compares the hash codes of the two IDs and skips the call when nobody is subscribed;
        // both IDs must be non-null.
        if (purchasableID.GetHashCode() != oldPurchasableID.GetHashCode() && OnCustomizationChange != null)
        {
            OnCustomizationChange(type, oldPurchasableID, purchasableID);
        }
    }
}
