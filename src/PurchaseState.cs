/*
 * Records purchased items by ID, reporting data version 1, adds each ID once and sends analytics
 * only for real purchases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PurchaseState
: SelfCareVersionedData
{
	#region Versioning

	public override uint GetCurrentVersion()
	{
		return 1;
	}

	#endregion

	[Serializable]
	public class PurchasableItemState
	{
		[SerializeField]
		private string purchasableID = string.Empty;

		public string GetPurchasableID()
		{
			// IDs are stored as given but read back lowercased, so comparisons through this getter
			// ignore case.
			return purchasableID.ToLower();
		}

		public void SetPurchasableID(string purchasableID)
		{
			this.purchasableID = purchasableID;
		}
	}

	[SerializeField]
	public List<PurchasableItemState> itemStates = new List<PurchasableItemState>();

	public void EnforceIntegrity()
	{
		// A null list is replaced with an empty one so OnPurchase can search it.
		if (itemStates == null)
		{
			itemStates = new List<PurchasableItemState>();
		}
	}

	public void OnPurchase(PurchasableItemDefinition def, bool realPurchase)
	{
		// Check if the product is already purchased
		var itemState = itemStates.Find(x => x.GetPurchasableID().GetHashCode() == def.GetPurchasableID().GetHashCode());

		if (itemState != null)
		{
			return;
		}

		// Make a new state object for this purchase
		var purchaseState = new PurchasableItemState();
		purchaseState.SetPurchasableID(def.GetPurchasableID());
		itemStates.Add(purchaseState);

		if (realPurchase)
		{
			// Analytics runs after the item is recorded, and only for a real purchase.
			SelfCareAnalytics.PurchaseItem(def.GetPurchasableID(), def.type, def.defaultName);
		}
	}
}
