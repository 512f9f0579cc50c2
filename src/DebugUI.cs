using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen debug helpers: state asserts, a text panel and a value bar. Both the text and the bar
/// are optional; without the text, printed lines go to the log instead.
/// </summary>
public class DebugUI : MonoBehaviour
{
    #region Instantiation

    private static DebugUI instance = null;

    public static DebugUI Instance
    {
        get
        {
            if (instance == null)
            {
                // Lazily finds the scene instance; it stays null if none exists.
                instance = (DebugUI)GameObject.FindObjectOfType(typeof(DebugUI));
            }

            return instance;
        }
    }

    #endregion

    #region Settings

    [SerializeField]
    private Text debugText;
    [SerializeField]
    private Image bar;

    #endregion

    #region Unity Interface

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    #endregion

    #region Logging

    /// <summary>
    /// Returns condition unchanged, so callers can write `if (Assert(...) == false) return;`. A
    /// false condition is reported as an error with the message.
    /// </summary>
    public bool Assert(bool condition, string message)
    {
        if (!condition)
        {
            Debug.LogError("Assert failed: " + message);
        }

        return condition;
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Adds a line to the debug text, or logs it when there is no text.
    /// </summary>
    public void Print(string message)
    {
        if (debugText == null)
        {
            Log(message);
            return;
        }

        debugText.text = string.IsNullOrEmpty(debugText.text) ? message : debugText.text + "\n" + message;
    }

    /// <summary>
    /// Replaces the debug text with the message; an empty message just clears it.
    /// </summary>
    public void ClearAndPrint(string message)
    {
        if (debugText == null)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Log(message);
            }
            return;
        }

        debugText.text = message ?? string.Empty;
    }

    #endregion

    #region Bar

    /// <summary>
    /// Shows the bar filled to where value lies between min and max (through its x scale), in the
    /// given colour.
    /// </summary>
    public void ShowBar(float min, float max, float value, Color color)
    {
        if (bar == null)
        {
            return;
        }

        float fill = Mathf.InverseLerp(min, max, value);

        Vector3 scale = bar.transform.localScale;
        scale.x = fill;
        bar.transform.localScale = scale;
        bar.color = color;

        if (!bar.gameObject.activeSelf)
        {
            bar.gameObject.SetActive(true);
        }
    }

    public void HideBar()
    {
        if (bar == null)
        {
            return;
        }

        bar.gameObject.SetActive(false);
    }

    #endregion
}
