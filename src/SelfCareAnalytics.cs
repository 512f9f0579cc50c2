using System.Collections.Generic;

/// <summary>
/// The game's analytics events, sent as Unity Analytics custom events. Mini-game events carry the
/// game as a SelfCareMiniGameEvent: its name and index (the SelfCareMiniGameId value) plus the
/// event's own data.
/// </summary>
public static class SelfCareAnalytics
{
    #region Event Names

    private const string EVENT_MINI_GAME_START = "miniGameStart";
    private const string EVENT_MINI_GAME_END = "miniGameEnd";
    private const string EVENT_BEDROOM_END = "bedroomEnd";
    private const string EVENT_OBJECT_UNLOCK = "objectUnlock";
    private const string EVENT_TUTORIAL_DONE = "tutorialDone";
    private const string EVENT_PURCHASE_ITEM = "purchaseItem";
    private const string EVENT_PRIVACY_ACCEPT = "privacyAccept";
    private const string EVENT_ALTAR_THING_FOUND = "altarThingFound";
    private const string EVENT_ALTAR_THING_MOVED = "altarThingMoved";
    private const string EVENT_ALTAR_NOTE_WRITTEN = "altarNoteWritten";

    #endregion

    #region Mini-Games

    public static void MiniGameStart(SelfCareMiniGameId gameId)
    {
        SendMiniGameEvent(EVENT_MINI_GAME_START, CreateMiniGameEvent(gameId, null));
    }

    /// <summary>
    /// Sent when a mini-game is left: the seconds played and the game's customization settings
    /// (which may be null).
    /// </summary>
    public static void MiniGameEnd(SelfCareMiniGameId gameId, double playTime, Dictionary<string, object> settings)
    {
        SelfCareMiniGameEvent miniGameEvent = CreateMiniGameEvent(gameId, settings);
        miniGameEvent.data["playTime"] = playTime;

        SendMiniGameEvent(EVENT_MINI_GAME_END, miniGameEvent);
    }

    /// <summary>
    /// Sent when a room object becomes available, with the mini-game it starts (Null for none).
    /// </summary>
    public static void ObjectUnlock(string objectId, SelfCareMiniGameId gameId)
    {
        SelfCareMiniGameEvent miniGameEvent = CreateMiniGameEvent(gameId, null);
        miniGameEvent.data["objectId"] = objectId;

        SendMiniGameEvent(EVENT_OBJECT_UNLOCK, miniGameEvent);
    }

    #endregion

    #region Room and Progress

    /// <summary>
    /// Sent when the player leaves the bedroom for an interaction: the seconds spent there and the
    /// room's settings.
    /// </summary>
    public static void BedroomEnd(double playTime, Dictionary<string, object> settings)
    {
        Dictionary<string, object> data = CopyData(settings);
        data["playTime"] = playTime;

        Send(EVENT_BEDROOM_END, data);
    }

    public static void TutorialDone(string tutorialId)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["tutorialId"] = tutorialId;

        Send(EVENT_TUTORIAL_DONE, data);
    }

    public static void PurchaseItem(string itemId, CustomizationItemType itemType, string itemName)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["itemId"] = itemId;
        data["itemType"] = itemType.ToString();
        data["itemName"] = itemName;

        Send(EVENT_PURCHASE_ITEM, data);
    }

    public static void PrivacyAccept()
    {
        Send(EVENT_PRIVACY_ACCEPT, new Dictionary<string, object>());
    }

    #endregion

    #region Altar

    public static void AltarThingFound(string thingId, string thingType)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["thingId"] = thingId;
        data["thingType"] = thingType;

        Send(EVENT_ALTAR_THING_FOUND, data);
    }

    public static void AltarThingMoved()
    {
        Send(EVENT_ALTAR_THING_MOVED, new Dictionary<string, object>());
    }

    public static void AltarNoteWritten()
    {
        Send(EVENT_ALTAR_NOTE_WRITTEN, new Dictionary<string, object>());
    }

    #endregion

    #region Sending

    private static SelfCareMiniGameEvent CreateMiniGameEvent(SelfCareMiniGameId gameId, Dictionary<string, object> data)
    {
        SelfCareMiniGameInfo gameInfo = new SelfCareMiniGameInfo();
        gameInfo.name = gameId.ToString();
        gameInfo.index = (int)gameId;

        SelfCareMiniGameEvent miniGameEvent = new SelfCareMiniGameEvent();
        miniGameEvent.gameInfo = gameInfo;
        miniGameEvent.data = CopyData(data);

        return miniGameEvent;
    }

    private static void SendMiniGameEvent(string eventName, SelfCareMiniGameEvent miniGameEvent)
    {
        Dictionary<string, object> data = miniGameEvent.data;
        data["miniGame"] = miniGameEvent.gameInfo.name;
        data["miniGameIndex"] = miniGameEvent.gameInfo.index;

        Send(eventName, data);
    }

    /// <summary>
    /// A copy, so the caller's dictionary is never changed; null gives an empty one.
    /// </summary>
    private static Dictionary<string, object> CopyData(Dictionary<string, object> data)
    {
        if (data == null)
        {
            return new Dictionary<string, object>();
        }

        return new Dictionary<string, object>(data);
    }

    private static void Send(string eventName, Dictionary<string, object> data)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
    }

    #endregion
}
