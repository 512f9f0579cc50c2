/*
 * Shows a found altar thing's text and sprite in a panel driven by an Active, Success, Wait state
 * machine. Each enable fades the graphics in and restarts the Active timer. A close request is
 * accepted only after a minimum time in Active. It then fades everything out, calls PreCloseVoice,
 * and once the fade time has passed calls CloseFoundThing and idles in Wait until enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoundThingController : MonoBehaviour
{
    /// <summary>
    /// Wait has no exit of its own; only OnEnable returns the controller to Active.
    /// </summary>
    public enum State
    {
        Active = 0,
        Success,
        Wait
    }
    
    #region Members

    // Found Thing
    [Header("Found Thing")]
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image foundThingBox;
    [SerializeField]
    private Image foundThingImage;
    [SerializeField]
    private Text foundThingText;

    // Constants
    static readonly float FADE_IN_TIME = 0.33f;
    static readonly float TIME_MIN = 0.3f;
    static readonly float SUCCESS_TIME = 0.33f;

    // Process
    private State state;
    private float timer = 0.0f;

    private float successTimer;
    #endregion

    // Controls
    public void SetFoundThing(AltarThingDefinition def)
    {
        this.foundThingText.text = SelfCareUtil.ChooseText(def.foundMoodText);
        // Removes trailing spaces only; leading spaces and other whitespace are kept.
        this.foundThingText.text = this.foundThingText.text.TrimEnd(" ".ToCharArray());

        this.foundThingImage.sprite = def.sprite;
    }

    public void TryCloseFoundThing()
    {
        // Need to wait a minimum period before closing the found thing.
        if ((this.state == State.Active) && (this.timer > FoundThingController.TIME_MIN))
        {
            AudioManager.Instance.PlayTutorialClick();
            StartSuccess();
        }
    }
    // ~Controls

    #region Unity Methods

    void Update()
    {
        switch (this.state)
        {
            case State.Active:
                {
                    UpdateActive();
                }
                break;

            case State.Success:
                {
                    UpdateSuccess();
                }
                break;

            case State.Wait:
                {
                    UpdateWait();
                }
                break;
        }
    }

    void OnEnable()
    {
        StartActive();
    }

    #endregion

    #region State Handling
    // FoundThingController: Active
    private void StartActive()
    {
        // Resetting the timer enforces the minimum wait again on every showing.
        this.timer = 0;

        // Each graphic is made nearly transparent and then cross-faded to opaque. Passing false
        // means the fade follows Time.timeScale.
        this.backgroundImage.canvasRenderer.SetAlpha(0.01f);
        this.backgroundImage.CrossFadeAlpha(1.0f, FoundThingController.FADE_IN_TIME, false);

        this.foundThingBox.canvasRenderer.SetAlpha(0.01f);
        this.foundThingBox.CrossFadeAlpha(1.0f, FoundThingController.FADE_IN_TIME, false);

        this.foundThingImage.canvasRenderer.SetAlpha(0.01f);
        this.foundThingImage.CrossFadeAlpha(1.0f, FoundThingController.FADE_IN_TIME, false);

        this.foundThingText.canvasRenderer.SetAlpha(0.01f);
        this.foundThingText.CrossFadeAlpha(1.0f, FoundThingController.FADE_IN_TIME, false);

        this.state = State.Active;
    }

    void UpdateActive()
    {
        // The timer advances only while Active, which is what TryCloseFoundThing measures.
        this.timer += Time.deltaTime;
    }

    // FoundThingController: Success
    private void StartSuccess()
    {
        // The countdown matches the fade-out length, so CloseFoundThing fires when the graphics
        // have just faded.
        successTimer = FoundThingController.SUCCESS_TIME;

        this.backgroundImage.CrossFadeAlpha(0.0f, FoundThingController.SUCCESS_TIME, false);
        this.foundThingBox.CrossFadeAlpha(0.0f, FoundThingController.SUCCESS_TIME, false);
        this.foundThingImage.CrossFadeAlpha(0.0f, FoundThingController.SUCCESS_TIME, false);
        this.foundThingText.CrossFadeAlpha(0.0f, FoundThingController.SUCCESS_TIME, false);
        
        GameFlowManager.Instance.PreCloseVoice();

        this.state = State.Success;
    }

    void UpdateSuccess()
    {
        successTimer -= Time.deltaTime;
        if (successTimer <= 0.0f)
        {
            GameFlowManager.Instance.CloseFoundThing();
            // Moving straight to Wait makes CloseFoundThing run only once.
            this.state = State.Wait;
        }
    }

    // FoundThingController: Wait
    private void UpdateWait()
    {
        // Do nothing.
    }
    #endregion
}
