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
    /// File.Delete does nothing if the file is absent.
    /// </summary>
    public void ResetSaveGame()
    {
        File.Delete(Application.persistentDataPath + "/playerInfo.dat");
        Continue();
    }
}
