using UnityEngine;

/// <summary>
/// Owns the share button that mini-games (Altar, Moon, Tarot) and shareable tutorials show. The
/// button's click takes a screenshot through GameFlowManager.TakeScreenshot with the title and
/// description of the last ShowButton. This component must sit on an object that stays active,
/// not on the button itself, because the button is hidden by deactivating it.
/// </summary>
public class ImageShareController : MonoBehaviour
{
    /// <summary>
    /// What is being shared. Stored as an integer in Tutorial.shareType.
    /// </summary>
    public enum ImageShare
    {
        Altar,
        Moon,
        Tarot
    }

    #region Instantiation

    private static ImageShareController instance = null;

    public static ImageShareController Instance
    {
        get
        {
            if (instance == null)
            {
                // Lazily finds the scene instance; it stays null if none exists.
                instance = (ImageShareController)GameObject.FindObjectOfType(typeof(ImageShareController));
            }

            return instance;
        }
    }

    #endregion

    #region Settings

    [SerializeField]
    private GameObject shareButton;

    /// <summary>
    /// True while the share button is shown. Menus and tutorials read it to hide the button and
    /// show it again when they close.
    /// </summary>
    public bool isShown = false;

    private string shareTitle = string.Empty;
    private string shareDescription = string.Empty;

    #endregion

    #region Unity Interface

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        // The button starts hidden until something is there to share.
        shareButton.SetActive(isShown);
    }

    #endregion

    #region Share Button

    /// <summary>
    /// Shows the button for a new picture; a later click shares it with this title and description.
    /// </summary>
    public void ShowButton(string title, string description, ImageShare type)
    {
        shareTitle = title;
        shareDescription = description;

        ShowButton();
    }

    /// <summary>
    /// Shows the button again for the last picture given to ShowButton.
    /// </summary>
    public void ShowButton()
    {
        isShown = true;
        shareButton.SetActive(true);
    }

    public void HideButton()
    {
        isShown = false;
        shareButton.SetActive(false);
    }

    public void OnShareButtonClick()
    {
        // TakeScreenshot hides the button for the capture and shows it again afterwards.
        GameFlowManager.Instance.TakeScreenshot(shareTitle, shareDescription, shareButton);
    }

    #endregion
}
