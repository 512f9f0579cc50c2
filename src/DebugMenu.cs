using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugMenu : MonoBehaviour
{
    public void Continue()
    {
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Deletes the save file, then reloads the game scene so it starts from fresh state.
    /// File.Delete does nothing if the file is absent. The state manager is disabled first: its
    /// last save happens then, not when the old scene is torn down after the delete.
    /// </summary>
    public void ResetSaveGame()
    {
        GameStateManager.Instance.enabled = false;
        File.Delete(Application.persistentDataPath + "/" + GameStateManager.JSON_DATA_FILE);
        Continue();
    }
}
