/// <summary>
/// Names what a customization changes (a color, a sprite or an interaction) and lists the items
/// that can be customized.
/// </summary>
[System.Serializable]
public enum CustomizationActionType
{
  Color,
  Sprite,
  Interaction,
  Undefined
}

/// <summary>
/// Undefined closes the list as the item type for no item.
/// </summary>
[System.Serializable]
public enum CustomizationItemType
{
  BedroomDuvet,
  BedroomRug,
  AltarBackground,
  BreatheAnimation,
  BooksWordPack,
  BubblesShape,
  CandleGlow,
  CatEyes,
  CatCollar,
  CatTrinket,
  ClothesWardrobe,
  CrystalsPack,
  MassagerScene,
  PaintingPainting,
  TarotDeck,
  CandleWax,
  BedroomWalls,
  BedroomFootware,
  Undefined
}
