/*
 * Loads and saves the whole game state as JSON under Application.persistentDataPath, keeps a
 * backup copy and mirrors each save to a CloudStoreManager on the same GameObject. A static
 * refCount, shared by every enabled instance, makes the first OnEnable initialize definitions and
 * load, and the last OnDisable save; pausing the app also saves. Loading tries the main file,
 * falls back to the backup only when reading throws, then prefers the cloud copy if it records
 * more total play time. The DEBUG_ methods change GameState.Instance directly for testing.
 */
using System;
using System.IO;
using UnityEngine;

public class GameStateManager : MonoBehaviour
{
	static private GameStateManager instance = null;
	static private int refCount = 0;

	static public GameStateManager Instance
	{
		get
		{
			if (instance == null)
			{
				// Found lazily in the scene and cached; if no GameStateManager exists it stays
				// null and the search runs again on the next call.
				instance = FindObjectOfType(typeof(GameStateManager)) as GameStateManager;
			}

			return instance;
		}
	}

    public const string JSON_DATA_FILE = "gameState.dat";
    public const string JSON_BACKUP_FILE = "backup_gameState.dat";
    private static CloudStoreManager cloudManager;

    public static CloudStoreManager CloudManager
    {
        get
        {
            if(cloudManager == null)
            {
                // Cached on first use, so Instance must be non-null and carry a CloudStoreManager
                // component by then.
                cloudManager = Instance.GetComponent<CloudStoreManager>();
            }
            return cloudManager;
        }
    }

    /// <summary>
    /// When true, OnEnable skips both DefinitionManager setup and loading.
    /// </summary>
    private bool DEBUG_DISABLE_LOAD = false;

    [SerializeField]
	private GameState gameState = null;
	[SerializeField]
	private GameObject gameRoot = null;
    [SerializeField]
    private GameObject DEBUG_ALTAR = null;

    private bool started = false;

    public GameObject GetGameRoot()
	{
		return gameRoot;
	}

	public void DEBUG_RESET_TUTORIALS()
	{
		GameState.Instance.tutorialState.ResetTutorials();
	}

	public void DEBUG_RESET_SAVE()
	{
		string dataFolder = GetOrCreateDataFolder();
		string dataFilePath = (dataFolder + "/" + JSON_DATA_FILE);

		System.IO.File.Delete (dataFilePath);

		// Raising refCount keeps the next OnDisable from reaching zero, so that disable does not
		// save.
		refCount++;

		GameState.Instance.ResetMood();
		GameState.Instance.ResetSelfCareObjects();
		GameState.Instance.progressionState.ResetProgression(GameState.Instance.state.GetMood());
		GameState.Instance.tutorialState.ResetTutorials();
		GameState.Instance.state.ResetSkinColor();
		GameState.Instance.state.tarotState.tarotReadings.Clear();
		GameState.Instance.state.journalState.journalEntries.Clear();
		GameState.Instance.state.altarState.altarThings.Clear();

		GameState.Instance.customizationState.ResetCustomization();
		GameState.Instance.optionsState.Reset();
	}

	public void DEBUG_ADD_MOOD()
	{
		float mood = GameState.Instance.state.GetMood();
		GameState.Instance.state.SetMood(mood + 10.0f);
	}

	public void DEBUG_REMOVE_MOOD()
	{
		float mood = GameState.Instance.state.GetMood();
		GameState.Instance.state.SetMood(mood - 10.0f);
	}

	public void DEBUG_ADD_DAY()
	{
		GameState.Instance.progressionState.DEBUG_AdvanceCalendar();
	}

	public void DEBUG_RESET_ALTAR()
	{
		GameState.Instance.state.altarState.altarThings.Clear();
	}

	public void DEBUG_ADD_ALTAR_THING()
	{
		GameState.Instance.state.altarState.InstantiateThing(DEBUG_ALTAR, string.Empty);
	}

	public void DEBUG_RESET_TAROT()
	{
		GameState.Instance.state.tarotState.tarotReadings.Clear();
		GameState.Instance.state.moonState.lastRevealTimeUtc = 0;
		GameState.Instance.state.plantReadingState.plantReadings.Clear();
	}

	// Use this for initialization


	void Start ()
	{
		started = true;

		SelfCareManager.Instance.DoWelcomeMessage(false);
		GameState.Instance.OnStart();
    }

    void OnEnable()
	{
		// Only the first enable, while refCount is zero, initializes definitions and loads; later
		// enables just count themselves.
		if (refCount == 0 && !DEBUG_DISABLE_LOAD)
		{
            DefinitionManager.Instance.Initialize();

            LoadGame();
		}

		gameState = GameState.Instance;
		refCount++;
	}

	void OnDisable()
	{
		refCount--;

		// Saves once the last counted instance is disabled.
		if (refCount == 0)
		{
			SaveGame();
		}
	}

	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			SaveGame();
			return;
		}

		// A resume that arrives before Start has run is ignored, since Start does the welcome
		// message and GameState.OnStart itself.
		if(!started)
		{
			return;
		}

		bool newDay = GameState.Instance.OnApplicationResumed();

		// The welcome message shows only while the flow is in the room's base state.
		if (GameFlowManager.GameFlowState.Room == GameFlowManager.Instance.state && GameFlowManager.Instance.roomState == GameFlowManager.RoomState.Base)
		{
			SelfCareManager.Instance.DoWelcomeMessage(newDay);
		}
	}

    public string GetOrCreateDataFolder()
    {
        // Returns the path as it is; no folder is created here.
        var folder = Application.persistentDataPath;

        return folder;
    }

	public void SaveGame()
	{
        string folder = GetOrCreateDataFolder();
        // GameState.Save runs before serialization; if serialization throws, the error is logged
        // and nothing is written.
        GameState.Save(GameState.Instance);

        string json = null;
        try
        {
            json = JsonUtility.ToJson(GameState.Instance, false);
        }
        catch (Exception e)
        {
            DebugUI.Log("GameStateManager.SaveGame: " + e);

            json = null;
        }

        if (!String.IsNullOrEmpty(json))
        {
            string backupPath = (folder + "/" + JSON_BACKUP_FILE);
            string savePath = (folder + "/" + JSON_DATA_FILE);

            
            // The previous save is copied over the backup before the new text is written, so a
            // failed write still leaves the last good file as the backup.
            if (File.Exists(savePath))
            {
                File.Copy(savePath, backupPath, true);
            }

            File.WriteAllText(savePath, json);
            CloudManager.StoreState(json);
        }
    }

    private void LoadGame()
    {
        string folder = GetOrCreateDataFolder();

        GameStateDeserializeResult result = GameStateDeserializeResult.LoadFailed;

        string filePath = (folder + "/" + JSON_DATA_FILE);
        try
        {
            // A missing file returns LoadFailed without throwing, so the backup is tried only when
            // reading or parsing the main file throws.
            result = TryDeserializeStateWithPath(filePath);
        }
        catch(System.Exception e)
        {
            Debug.LogWarning("Deserializing state failed, retrying backup: " + e);

            string backupPath = (folder + "/" + JSON_BACKUP_FILE);
            try
            {
                result = TryDeserializeStateWithPath(backupPath);
                if (result == GameStateDeserializeResult.Success)
                {
                    // A backup that loads is copied back over the broken main file.
                    System.IO.File.Copy(backupPath, filePath, true);
                }
            }
            catch (System.Exception e2)
            {
                Debug.LogWarning("Deserializing backup failed: " + e2);

                result = GameStateDeserializeResult.LoadFailed;

                // When both files fail, the main file is kept under an invalidState_ name stamped
                // with the current UTC time.
                System.IO.File.Copy(filePath, folder + "/invalidState_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss"), true);
            }
        }

        var cloudState = GetGameStateFromCloud();
        // Example: a local total play time of 120 and a cloud one of 300 load the cloud state as
        // Success; an equal or lower cloud value keeps the local state with the local result.
        if (cloudState != null && cloudState.state.totalPlayTime > GameState.Instance.state.totalPlayTime)
        {
            GameState.Load(ref cloudState, GameStateDeserializeResult.Success);
        }
        else
        {
            GameState.Load(ref GameState._instance, result);
        }
    }

    private GameState GetGameStateFromCloud()
    {
        var state = CloudManager.GetState();
        // A null string falls through to TryDeserializeStateFromJson, which also returns
        // LoadFailed, so both cases give null.
        if (state == string.Empty)
        {
            return null;
        }
        var gameState = new GameState();

        var result = TryDeserializeStateFromJson(state, gameState);
        if (result != GameStateDeserializeResult.Success)
        {
            return null;
        }
        return gameState;
    }

    private GameStateDeserializeResult TryDeserializeStateWithPath(string filePath)
    {
        if (File.Exists(filePath))
        {
            string gameStateJson = (File.ReadAllText(filePath));
            return TryDeserializeStateFromJson(gameStateJson, GameState.Instance);
        }

        return GameStateDeserializeResult.LoadFailed;
    }

    private GameStateDeserializeResult TryDeserializeStateFromJson(string json, GameState state)
    {
        if (!String.IsNullOrEmpty(json))
        {
            // FromJsonOverwrite fills the given object in place, so fields missing from the JSON
            // keep their current values.
            JsonUtility.FromJsonOverwrite(json, state);
            return GameStateDeserializeResult.Success;
        }

        return GameStateDeserializeResult.LoadFailed;
    }
}
