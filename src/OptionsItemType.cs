/// <summary>
/// Lists the settings shown as option items, with Undefined for none.
/// </summary>
[System.Serializable]
public enum OptionsItemType
{
  BreathePattern,
  MoonHemisphere,
  TarotReversals,
  CandleDuration,
  PlantReadingChance,
  Undefined
}
