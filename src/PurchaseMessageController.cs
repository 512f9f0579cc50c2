/*
 * Shows a purchase message panel that fades in when enabled and fades out when the player closes
 * it. Update runs a three-state machine. Active counts up the time shown and, after TIME_MIN,
 * starts the end text. Success counts down the fade-out and then asks GameFlowManager to close the
 * message. Wait does nothing until the object is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseMessageController : MonoBehaviour
{
    public enum State
    {
        Active,
        Success,
        Wait
    }

    static readonly float FADE_IN_TIME = 0.67f;
    static readonly float FADE_TIME = 0.33f;
    static readonly float TIME_MIN = 0.3f;

    [Header("Purchase Message")]
    [SerializeField]
    CanvasGroup group;
    [SerializeField]
    Text text;
    [SerializeField]
    Color textColor;

    [Header("End Text")]
    [SerializeField]
    GameObject endText;
    [SerializeField]
    TextFader endFader;
    [SerializeField]
    string endTextText;

    float timer;
    float endTextTimer;
    float fadeTimer;
    State state = State.Wait;

    public void SetPurchaseMessage(string text)
    {
        // Null leaves the current text unchanged; trailing spaces are trimmed.
        if (text == null)
            return;

        this.text.text = text;
        this.text.text = this.text.text.TrimEnd(' ');
    }

    public void TryClosePurchaseMessage()
    {
        // Closing is ignored until the message has been active for more than 0.3 seconds, so an
        // early tap cannot dismiss it.
        if (state == State.Active && timer > TIME_MIN)
        {
            AudioManager.Instance.PlayTutorialClick();
            StartSuccess();
        }
    }

    void Update()
    {
        switch (state)
        {
            case State.Active:
                UpdateActive();
                break;
            case State.Success:
                UpdateSuccess();
                break;
            case State.Wait:
                UpdateWait();
                break;
        }
    }

    void OnEnable()
    {
        StartActive();
    }

    public void OnTextFaderEnd(GameObject fader)
    {
        // When called with text still showing, restarts the end text, so it repeats while the
        // message is open.
        if (endFader.text.text != string.Empty)
        {
            endFader.StartText(endTextText, textColor);
        }
    }

    void StartActive()
    {
        StartCoroutine(SelfCareUtil.FadeCanvas(group, group.alpha, 1.0f, FADE_IN_TIME));
        group.interactable = true;
        timer = 0.0f;
        // The end text appears TIME_MIN seconds after the panel starts fading in.
        endTextTimer = TIME_MIN;
        endFader.ClearText();
        state = State.Active;
    }

    void UpdateActive()
    {
        timer += Time.deltaTime;

        if (endTextTimer > 0.0f)
        {
            endTextTimer -= Time.deltaTime;
            if (endTextTimer <= 0.0f)
            {
                endFader.StartText(endTextText, textColor);
            }
        }
    }

    void StartSuccess()
    {
        // fadeTimer matches the fade coroutine's length, so the close request comes once the panel
        // is transparent.
        fadeTimer = FADE_TIME;
        StartCoroutine(SelfCareUtil.FadeCanvas(group, 1.0f, 0.0f, FADE_TIME));
        state = State.Success;
    }

    void UpdateSuccess()
    {
        fadeTimer -= Time.deltaTime;

        if (fadeTimer <= 0.0f)
        {
            GameFlowManager.Instance.ClosePurchaseMessage();
            state = State.Wait;
        }
    }

    void UpdateWait() { }
}
