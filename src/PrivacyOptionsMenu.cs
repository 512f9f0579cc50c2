/*
 * Privacy options panel with links to the policy, terms and opt-out page, plus a collapsible
 * heart-rate note. It fades in on enable, stays Active, and runs a closing fade after Close.
 * GameFlowManager is told when the fade-in ends (PostStartPrivacyOptions), when closing starts
 * (PreClosePrivacyOptions) and when the fade-out is over (ClosePrivacyOptions). Like
 * PrivacyDialog, Update advances the shared Privacy state each frame and mirrors its opt-out
 * message and button onto the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyOptionsMenu : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    private Button closeButton;
    private Button policyButton;
    private Button termsButton;
    private Button optOutButton;
    private Text optOutButtonLabel;
    private Text optOutText;
    private Button heartButton;
    private Text heartButtonLabel;
    private Button heartUnderline;
    private Button heartInfo;
    private Menu.State state;
    private float fadeTimer;

    public void Close()
    {
        if (this.state == Menu.State.Active)
        {
            // A close during the fade-in would skip the frame where Update sends
            // PostStartPrivacyOptions, so it is sent here, before PreClosePrivacyOptions.
            if (fadeTimer > 0)
            {
                GameFlowManager.Instance.PostStartPrivacyOptions();
            }

            this.fadeTimer = Menu.FadeOut(this, this.canvasGroup);
            GameFlowManager.Instance.PreClosePrivacyOptions();
            this.state = Menu.State.Closing;
        }
    }

    public void SetHeartInfoEnabled(bool enabled)
    {
        // The info text and its underline are shown and hidden together; the trailing dots on the
        // label mark the collapsed state.
        this.heartInfo.gameObject.SetActive(enabled);
        this.heartUnderline.gameObject.SetActive(enabled);
        this.heartButtonLabel.text = enabled ? "Heart Rate Info" : "Heart Rate Info...";
    }

    public void OnHeartInfoToggle()
    {
        // All three heart buttons share this toggle, so clicking the label, the underline or the
        // text itself flips the note.
        bool isActiveEnabled = this.heartInfo.gameObject.activeInHierarchy;
        SetHeartInfoEnabled(!isActiveEnabled);
    }

    public void Awake()
    {
        this.canvasGroup = (CanvasGroup)base.gameObject.GetComponent<CanvasGroup>();
        this.canvasGroup.interactable = false;

        this.closeButton = Menu.GetChildButton(base.transform, "Close Button");
        Menu.SetButtonListener(this.closeButton, this.Close);

        this.optOutButton = Menu.GetChildButton(base.transform, "Opt-out Button");
        Menu.SetButtonListener(this.optOutButton, Privacy.OpenOptOut);
        this.optOutButtonLabel = Menu.GetChildText(this.optOutButton.transform, "Text");
        this.optOutText = Menu.GetChildText(base.transform.Find("Opt-out Text"), "Text");
        this.optOutText.text = string.Empty;

        this.policyButton = Menu.GetChildButton(base.transform, "Policy Button");
        Menu.SetButtonListener(this.policyButton, Privacy.OpenPolicy);

        this.termsButton = Menu.GetChildButton(base.transform, "Terms of Use Button");
        Menu.SetButtonListener(this.termsButton, Privacy.OpenTermsOfUse);

        this.heartButton = Menu.GetChildButton(base.transform, "Heart Info Button");
        Menu.SetButtonListener(this.heartButton, this.OnHeartInfoToggle);
        this.heartButtonLabel = Menu.GetChildText(this.heartButton.transform, "Text");

        this.heartUnderline = Menu.GetChildButton(base.transform, "Heart Underline");
        Menu.SetButtonListener(this.heartUnderline, this.OnHeartInfoToggle);

        this.heartInfo = Menu.GetChildButton(base.transform, "Heart Info Text");
        Menu.SetButtonListener(this.heartInfo, this.OnHeartInfoToggle);

        SetHeartInfoEnabled(false);
    }

    public void OnEnable()
    {
        this.fadeTimer = Menu.FadeIn(this, this.canvasGroup);
        // Each opening starts with the heart note collapsed, whatever state it was in when last
        // closed.
        SetHeartInfoEnabled(false);
        this.state = Menu.State.Active;
    }

    // MonoBehaviour
    public void Update()
    {
        // fade effects
        float dt = Time.deltaTime;

        Privacy.Update(dt);
        PrivacyUi privacyUi = Privacy.GetUi();

        this.optOutText.text = privacyUi.msg;
        this.optOutButton.interactable = privacyUi.buttonEnabled;
        this.optOutButtonLabel.text = privacyUi.label;

        // Note: color is a struct so we need temp
        var color = this.optOutButtonLabel.color;
        color.a = this.optOutButton.interactable ? 1f : 0.5f;
        this.optOutButtonLabel.color = color;

        float t = this.fadeTimer - dt;

        if (this.state == Menu.State.Active)
        {
            // Fires only on the frame the fade-in countdown crosses zero: with 0.3 left and 0.2 s
            // frames, the timer goes 0.1 and then -0.1, which triggers; the next frame starts from
            // -0.1, so the outer test fails.
            if (fadeTimer > 0)
            {
                if(t <= 0)
                {
                    GameFlowManager.Instance.PostStartPrivacyOptions();
                }
            }
        }
        else if (this.state == Menu.State.Closing)
        {
            // From the frame the fade-out countdown reaches zero, GameFlowManager takes over
            // closing the panel.
            if (t <= 0)
            {
                GameFlowManager.Instance.ClosePrivacyOptions();
            }
        }

        this.fadeTimer = t;
    }
}
