/*
 * Defines the event a self-care mini game sends, game info plus a keyed data dictionary, and
 * numbers each mini game.
 */
using System.Collections.Generic;

public struct SelfCareMiniGameEvent
{
  public SelfCareMiniGameInfo gameInfo;
  public Dictionary<string, object> data;
}

public enum SelfCareMiniGameId
{
  /// <summary>
  /// Null is zero, so a default SelfCareMiniGameId means no game.
  /// </summary>
  Null = 0,
  Altar = 1,
  Books = 2,
  Bubbles = 3,
  Candle = 4,
  Cat = 5,
  Clothes = 6,
  Crystal = 7,
  Journal = 8,
  Massager = 9,
  Moon = 10,
  REMOVED_Oil = 11,
  PlantBreathe = 12,
  Tarot = 13,
  Painting = 14,
  PlantReading = 15,
}
