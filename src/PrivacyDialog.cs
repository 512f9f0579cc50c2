/*
 * First-run privacy prompt: Open shows it only while the accepted flag stored in PlayerPrefs is
 * still 0, and Accept sets that flag to 1 and starts a fade-out. Each frame Update advances the
 * shared Privacy state, copies its opt-out message and button state onto the dialog, and
 * deactivates the object once a closing fade has run out. Awake caches the child buttons and texts
 * that OnEnable and Update rely on.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyDialog : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key that holds 1 once the user has accepted; a missing key reads as 0, so the
    /// dialog counts as not yet accepted.
    /// </summary>
    public const string ACCEPTED_PREF_KEY = "PrivacyDialogAcceptedFlag";

    private CanvasGroup canvasGroup;
    private Button policyButton;
    private Button termsButton;
    private Button optOutButton;
    private Text optOutButtonLabel;
    private Text optOutText;
    private Button acceptButton;
    private Menu.State state;
    private float fadeTimer;

    public void Open()
    {
        int acceptedFlag = PlayerPrefs.GetInt(PrivacyDialog.ACCEPTED_PREF_KEY);

        if (acceptedFlag == 0)
        {
            base.gameObject.SetActive(true);
        }
    }

    public bool IsOpen()
    {
        return base.gameObject.activeSelf;
    }

    // Called externally by a UI Button
    public void Accept()
    {
        if (this.state == Menu.State.Active)
        {
            int acceptedFlag = PlayerPrefs.GetInt(PrivacyDialog.ACCEPTED_PREF_KEY);

            // The analytics event fires only on the first acceptance; later calls just write the
            // flag again.
            if (acceptedFlag == 0)
            {
                SelfCareAnalytics.PrivacyAccept();
            }

            PlayerPrefs.SetInt(PrivacyDialog.ACCEPTED_PREF_KEY, 1);
            // The value Menu.FadeOut returns becomes the countdown that Update uses to decide when
            // to hide the dialog.
            this.fadeTimer = Menu.FadeOut(this, this.canvasGroup);
            this.state = Menu.State.Closing;
        }
    }

    public void Awake()
    {
        this.canvasGroup = (CanvasGroup)base.gameObject.GetComponent(typeof(CanvasGroup));

        this.policyButton = Menu.GetChildButton(base.transform, "Policy Button");
        Menu.SetButtonListener(this.policyButton, Privacy.OpenPolicy);

        this.termsButton = Menu.GetChildButton(base.transform, "Terms of Use Button");
        Menu.SetButtonListener(this.termsButton, Privacy.OpenTermsOfUse);

        this.optOutButton = Menu.GetChildButton(base.transform, "Opt-out Button");
        Menu.SetButtonListener(this.optOutButton, Privacy.OpenOptOut);

        this.optOutButtonLabel = Menu.GetChildText(this.optOutButton.transform, "Text");
        this.optOutText = Menu.GetChildText(base.transform.Find("Opt-out Text"), "Text");
        this.optOutText.text = string.Empty;

        this.acceptButton = Menu.GetChildButton(base.transform, "Accept Button");
        Menu.SetButtonListener(this.acceptButton, this.Accept);
    }

    public void OnEnable()
    {
        // Re-enabling after a close resets the countdown and returns to Active, so Accept works
        // again.
        this.fadeTimer = 0f;
        this.canvasGroup.interactable = true;
        this.canvasGroup.alpha = 1f;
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
        Color color = this.optOutButtonLabel.color;
        color.a = this.optOutButton.interactable ? 1f : 0.5f;
        this.optOutButtonLabel.color = color;

        float t = this.fadeTimer - dt;

        // Only a closing dialog hides itself; while Active the timer keeps running below zero with
        // no effect.
        if (this.state == Menu.State.Closing && t <= 0)
        {
            base.gameObject.SetActive(false);
        }

        this.fadeTimer = t;
    }
}
