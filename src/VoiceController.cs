/*
 * Shows and hides a voice panel. OnEnable fades the menu background and voice group in.
 * UpdateActive notifies GameFlowManager once the fade-in ends and starts the end prompt after
 * TIME_MIN. An accepted TryCloseVoice fades both groups out and ends with
 * GameFlowManager.CloseVoice, and fadeTimer is reused for both fades.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VoiceController : MonoBehaviour
{
	////// Internal static /////////////
	private static readonly float FADE_IN_TIME = 0.67f;
	private static readonly float FADE_TIME = 0.33f;
	/// <summary>
	/// Minimum active time before TryCloseVoice is accepted, and also the delay before the end
	/// prompt appears.
	/// </summary>
	private static readonly float TIME_MIN = 0.3f;
	////// Enums ///////////////////////
	public enum State
	{
		Active,
		Success,
		Wait
	}

	////// Inspector ///////////////////
	[Header("Voice")]
	[SerializeField] private CanvasGroup menuBackground;
	[SerializeField] private CanvasGroup voiceGroup;
	[SerializeField] private Text voiceText;
	[SerializeField] private Color textColor;
	[Header("End Text")]
	[SerializeField] private GameObject endText;
	[SerializeField] private TextFader endFader;
	[SerializeField] private string endTextText;

	////// Private variables ///////////
	private VoiceController.State state = VoiceController.State.Wait;
	private float timer;
	private float endTextTimer;
	private float fadeTimer;

	////// Setup ///////////////////////
	public void SetVoice(string text) 
	{
		if (voiceText != null)
		{
			voiceText.text = text;
			// Only trailing spaces are trimmed; leading spaces and other whitespace stay.
			voiceText.text = voiceText.text.TrimEnd(" ".ToCharArray());
		}
	}

	public void TryCloseVoice()
	{
		if (state == State.Active)
		{
			// Example: a tap 0.2 s after opening is ignored, while a tap at 0.4 s closes the
			// panel.
			if (timer > TIME_MIN)
			{
				AudioManager.Instance.PlayTutorialClick();
				StartSuccess();
			}
		}
	}

	////// Updates /////////////////////
	private void Update()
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
			default:
				break;
		}
	}

	////// MonoBehaviour callbacks /////
	void OnEnable()
	{
		StartActive();
	}

	////// Methods /////////////////////
	public void OnTextFaderEnd(GameObject fader)
	{
		if (endFader.text.text != string.Empty)
		{
			endFader.StartText(endTextText, textColor);
		}
	}

	////// 'Private' Methods ///////////
	private void StartActive()
	{
		fadeTimer = FADE_IN_TIME;
		// The background fade runs as a coroutine on GameFlowManager, so it keeps going if this
		// object is disabled; both fades start from the current alpha.
		GameFlowManager.Instance.StartCoroutine(SelfCareUtil.FadeCanvas(menuBackground, menuBackground.alpha, 1.0f, FADE_IN_TIME, false));
		StartCoroutine(SelfCareUtil.FadeCanvas(voiceGroup, voiceGroup.alpha, 1.0f, FADE_IN_TIME, false));
		voiceGroup.interactable = true;
		timer = 0f;
		endTextTimer = TIME_MIN;
		endFader.ClearText();
		state = State.Active;
	}

	private void UpdateActive()
	{
		if (fadeTimer > 0)
		{
			fadeTimer -= Time.deltaTime;
			if (fadeTimer <= 0f)
			{
				GameFlowManager.Instance.PostStartVoice();
			}
		}

		timer += Time.deltaTime;
		if (endTextTimer > 0)
		{
			endTextTimer -= Time.deltaTime;
			if (endTextTimer <= 0f)
			{
				endFader.StartText(endTextText, textColor);
			}
		}
	}

	private void StartSuccess()
	{
		// If the panel closes before the 0.67 s fade-in ends (for example at 0.4 s, with 0.27 s
		// left), PostStartVoice is sent now, so it always comes before PreCloseVoice.
		if (fadeTimer > 0f)
		{
			GameFlowManager.Instance.PostStartVoice();
		}
		fadeTimer = FADE_TIME;
		GameFlowManager.Instance.StartCoroutine(SelfCareUtil.FadeCanvas(menuBackground, 1.0f, 0f, FADE_TIME, false));
		StartCoroutine(SelfCareUtil.FadeCanvas(voiceGroup, 1.0f, 0f, FADE_TIME, false));
		GameFlowManager.Instance.PreCloseVoice();
		
		state = State.Success;
	}

	private void UpdateSuccess()
	{
		fadeTimer -= Time.deltaTime;
		// After FADE_TIME the panel is reported closed and the state moves to Wait.
		if (fadeTimer <= 0f)
		{
			GameFlowManager.Instance.CloseVoice();
			state = State.Wait;
		}
	}

	private void UpdateWait()
	{
	}
}
