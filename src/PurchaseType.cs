/// <summary>
/// Marks an item as default, free, or to be purchased.
/// </summary>
[System.Serializable]
public enum PurchaseType
{
  Default,
  Free,
  Purchasable
}
