/*
 * Runs an on-screen tutorial as a queue of TutorialText steps. SetTutorialText replaces the queue
 * and shows its first entry, and QueueTutorialText appends to it. Each NextStep call either lets
 * the typer or fader finish the current text or advances textIndex. StartText shows a step through
 * the typer, the fader or straight to the end prompt, places an arrow, and applies the step's side
 * effects on GameFlowManager, TutorialManager and MoodManager. When the queue runs out,
 * GameFlowManager supplies a further batch or the panel fades out in the Success state, and
 * UpdateSuccess closes it after SUCCESS_TIME.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class TutorialController : MonoBehaviour
{
	////// Internal static /////////////
	private static readonly float FADE_IN_TIME = 0.5f;
	/// <summary>
	/// Seconds the panel fades out before UpdateSuccess closes the tutorial; successTimer starts
	/// its countdown from this value.
	/// </summary>
	private static readonly float SUCCESS_TIME = 0.5f;
	////// Enums ///////////////////////
	public enum State
	{
		Active,
		Success,
		Wait
	}

	////// Inspector ///////////////////
	[Header("Tutorial")]
	[SerializeField] private UnityEngine.UI.Image backgroundImage;
	[SerializeField] private UnityEngine.UI.Image voiceBox;
	[SerializeField] private Text voiceText;
	[SerializeField] private TextTyper typer;
	[SerializeField] private TextFader fader;
	[SerializeField] private Color textColor;
	[Header("End Text")]
	[SerializeField] private GameObject endText;
	[SerializeField] private TextFader endFader;
	[SerializeField] private string endTextText;

	////// Public variables ////////////
	[SerializeField] public List<GameObject> arrows = new List<GameObject>();

	////// Private variables ///////////
	private State state = State.Wait;
	/// <summary>
	/// Arrow shown by the current step, or null; it is kept so a later step can hide it or hand it
	/// to the fader.
	/// </summary>
	private GameObject activeArrow;
	private List<TutorialText> tutorialTexts = new List<TutorialText>();
	/// <summary>
	/// Index into tutorialTexts of the step on screen; NextStep and StartText read it directly, so
	/// it must point at a valid entry whenever they run.
	/// </summary>
	private int textIndex = 0;
	private float successTimer;
	/// <summary>
	/// Sorting order that ClearText restores on the top-level UI canvas, undoing the raise
	/// StartText applies for showTopLevel steps.
	/// </summary>
	private int topLevelSort = 301;

	public bool isShareable = false;
	public bool showShareAfterTutorialFinishes = false;

	////// Setup ///////////////////////
	public void SetTutorialText(TutorialText text)
	{
		// Clears all text and arrows and resets the top-level canvas order before the single text
		// replaces the queue.
		ClearText();
		tutorialTexts.Clear();
		if (activeArrow != null)
		{
			activeArrow.GetComponent<Image>().color = new Color(
				activeArrow.GetComponent<Image>().color.r,
				activeArrow.GetComponent<Image>().color.g,
				activeArrow.GetComponent<Image>().color.b,
				0f);
		}
		tutorialTexts.Add(text);
		textIndex = 0;
		StartText();
	}

	/// <summary>
	/// Unlike the single-text overload, this one hides the arrows but leaves the typer, fader and
	/// end text as they are; texts needs at least one entry because StartText reads index 0.
	/// </summary>
	public void SetTutorialText(List<TutorialText> texts)
	{
		tutorialTexts.Clear();
		foreach (GameObject arrow in arrows) 
		{
			arrow.GetComponent<Image>().color = new Color(
				arrow.GetComponent<Image>().color.r,
				arrow.GetComponent<Image>().color.g,
				arrow.GetComponent<Image>().color.b,
				0f);
		}
		tutorialTexts.AddRange(texts);
		textIndex = 0;
		StartText();
	}

	/// <summary>
	/// Appends without restarting, so the new text is reached only when NextStep moves past the
	/// entries before it.
	/// </summary>
	public void QueueTutorialText(TutorialText text)
	{
		tutorialTexts.Add(text);
	}

	public void QueueTutorialText(List<TutorialText> texts)
	{
		tutorialTexts.AddRange(texts);
	}
	
	////// Updates /////////////////////
	public void NextStep() 
	{
		// Input is ignored while the panel is fading out.
		if (state == State.Success)
		{
			return;
		}

		// A true result from the typer or fader keeps this text on screen and only starts the end
		// prompt; the index advances only on false, or when the display type has no matching
		// component.
		if (tutorialTexts[textIndex].displayType == TutorialText.TextDisplayType.Type && typer != null)
		{
			if (typer.NextStep())
			{
				endFader.StartText(endTextText, textColor);
				return;
			}
		}
		else if (tutorialTexts[textIndex].displayType == TutorialText.TextDisplayType.Fade && fader != null)
		{
			if (fader.NextStep())
			{
				endFader.StartText(endTextText, textColor);
				return;
			}
		}

		textIndex++;

		AudioManager.Instance.PlayTutorialClick();
		// Example: with three queued texts, moving textIndex from 1 to 2 starts the third text,
		// while moving from 2 to 3 asks GameFlowManager for the next batch instead.
		if (textIndex < tutorialTexts.Count)
		{
			endFader.ClearText();
			StartText();
		}
		else
		{
			List<TutorialText> newTutorialTexts = GameFlowManager.Instance.StepNextTutorial();
			// A null batch means nothing follows, so the panel fades out; a non-null batch
			// replaces the queue through the list overload.
			if (newTutorialTexts != null)
			{
				endFader.ClearText();
				SetTutorialText(newTutorialTexts);
			}
			else
			{
				StartSuccess();
			}
		}
	}

	public void OnTextTyperEnd(GameObject typer)
	{
		endFader.StartText(endTextText, textColor);
	}

	public void OnTextFaderEnd(GameObject fader)
	{
		if (typer != endFader.gameObject || endFader.text.text != string.Empty)
		{
			endFader.StartText(endTextText, textColor);
		}
	}

	public void ClearText()
	{
		typer.ClearText();
		fader.ClearText();
		endFader.ClearText();
		foreach (GameObject arrow in arrows) 
		{
			arrow.GetComponent<Image>().color = new Color(
				arrow.GetComponent<Image>().color.r,
				arrow.GetComponent<Image>().color.g,
				arrow.GetComponent<Image>().color.b,
				0f);
		}
		if (GameFlowManager.Instance != null && GameFlowManager.Instance.topLevelUserInterfaceCanvas != null)
		{
			GameFlowManager.Instance.topLevelUserInterfaceCanvas.GetComponent<Canvas>().sortingOrder = topLevelSort;
		}
	}

	////// MonoBehaviour callbacks /////
	void Update()
	{
		// Only the fade-out countdown needs per-frame work; the Active and Wait states are driven
		// by method calls.
		if (state == State.Success)
		{
			UpdateSuccess();
		}
	}

	void OnEnable()
	{
		// Forcing Wait first makes StartActive run its fade-in on every enable, because
		// StartActive skips the fade when the state is already Active.
		state = State.Wait;
		StartActive();
	}

	void OnDisable()
	{
		ClearText();
		state = State.Wait;
	}

	////// Methods /////////////////////
	public static void ShowObject(GameObject go)
	{
		go.SetActive(true);
		// SetActive(true) does not make the object active when a parent is inactive; in that case
		// no unlock analytics are sent.
		if (!go.activeInHierarchy)
		{
			return;
		}
		Transform parentTransform = go.transform.parent;
		if (parentTransform != null)
		{
			GameObject parentGameObject = parentTransform.gameObject;
			SelfCareObjectController controller = (SelfCareObjectController)parentGameObject.GetComponent(typeof(SelfCareObjectController));
			// unlockedThisPlaySession makes the unlock event fire at most once per controller per
			// session.
			if (controller != null && !controller.unlockedThisPlaySession)
			{
				controller.unlockedThisPlaySession = true; // ensures we don't double count during a session
				string itemId = SelfCareObjectController.GetItemId(controller);
				SelfCareMiniGameId minigameId = SelfCareObjectController.GetMiniGameId(controller);
				SelfCareAnalytics.ObjectUnlock(itemId, minigameId);
			}
		}
	}

	private void StartText()
	{
		// Kept for the fader, which receives both the outgoing and the incoming arrow.
		GameObject oldArrow = activeArrow;
		TutorialText currentText = tutorialTexts[textIndex];
		// The default arrowIndex of -1, or any index outside arrows, means the step shows no
		// arrow.
		if (currentText.arrowIndex >= 0 && currentText.arrowIndex < arrows.Count)
		{
			activeArrow = arrows[currentText.arrowIndex];
		}
		else
		{
			activeArrow = null;
		}
		
		if (currentText.displayType == TutorialText.TextDisplayType.Type && typer != null)
		{
			if (activeArrow != null)
			{
				// For typed text the arrow jumps into place and becomes fully opaque at once.
				activeArrow.transform.localPosition = currentText.arrowPosition;
				activeArrow.GetComponent<Image>().color = new Color(
					activeArrow.GetComponent<Image>().color.r,
					activeArrow.GetComponent<Image>().color.g,
					activeArrow.GetComponent<Image>().color.b,
					1f);
			}
			typer.StartText(currentText.tutorialText);
			endFader.ClearText();
		}
		else if (currentText.displayType == TutorialText.TextDisplayType.Fade && fader != null)
		{
			fader.arrowOut = oldArrow;
			fader.arrowIn = activeArrow;
			fader.arrowInPosition = currentText.arrowPosition;
			fader.StartText(currentText.tutorialText, textColor);
			endFader.ClearText();
		}
		else
		{
			// Normal steps, or a step whose typer or fader is missing, skip the animation and show
			// the end prompt at once.
			endFader.StartText(endTextText, textColor);
		}

		if (currentText.showTopLevel)
		{
			// Places the top-level canvas one above this canvas: if this canvas sorts at 250, the
			// top-level canvas goes to 251 until ClearText resets it to 301.
			GameFlowManager.Instance.topLevelUserInterfaceCanvas.GetComponent<Canvas>().sortingOrder =
					this.GetComponent<Canvas>().sortingOrder + 1;
		}
		if (currentText.pauseIntroductionTutorials)
		{
			// When both pause and unpause flags are set, pausing wins; the MoodManager flags below
			// follow the same rule.
			GameFlowManager.Instance.pauseIntroductionTutorials = true;
		}
		else if (currentText.unpauseIntroductionTutorials)
		{
			GameFlowManager.Instance.pauseIntroductionTutorials = false;
		}

		if (currentText.showObjectsA)
		{
			for (int i = 0; i < TutorialManager.Instance.tutorialObjectsA.Count; i++)
			{
				ShowObject(TutorialManager.Instance.tutorialObjectsA[i]);
			}
		}
		if (currentText.showObjectsB)
		{
			for (int i = 0; i < TutorialManager.Instance.tutorialObjectsB.Count; i++)
			{
				ShowObject(TutorialManager.Instance.tutorialObjectsB[i]);
            }
		}
		// Hides run after shows, so a step that sets both showObjectsA and hideObjectsA leaves
		// group A inactive, even though ShowObject has already sent any unlock analytics.
		if (currentText.hideObjectsA)
		{
			for (int i = 0; i < TutorialManager.Instance.tutorialObjectsA.Count; i++)
			{
				TutorialManager.Instance.tutorialObjectsA[i].SetActive(false);
			}
		}
		if (currentText.hideObjectsB)
		{
			for (int i = 0; i < TutorialManager.Instance.tutorialObjectsB.Count; i++)
			{
				TutorialManager.Instance.tutorialObjectsB[i].SetActive(false);
			}
		}
		if (currentText.pauseMoodManager)
		{
			MoodManager.Instance.Pause = true;
		}
		else if (currentText.unpauseMoodManager)
		{
			MoodManager.Instance.Pause = false;
		}
		// A zero scrollPosition means no scroll, so a step cannot scroll exactly to the origin;
		// only x and y are checked.
		if (currentText.scrollPosition.x != 0 || currentText.scrollPosition.y != 0)
		{
			TutorialManager.Instance.ScrollTo(currentText.scrollPosition);
		}
		if (currentText.finishStory)
		{
			GameFlowManager.Instance.FinishStory();
		}
		
		// Fades the panel in only if it is not already Active, so consecutive steps do not flash.
		StartActive();
	}

	private void StartActive()
	{
		// Each of the three graphics starts from 0.01 alpha and cross-fades to opaque over
		// FADE_IN_TIME.
		if (FADE_IN_TIME > 0 && state != State.Active)
		{
			backgroundImage.canvasRenderer.SetAlpha(0.01f);
			backgroundImage.CrossFadeAlpha(1.0f, FADE_IN_TIME, false);
			voiceBox.canvasRenderer.SetAlpha(0.01f);
			voiceBox.CrossFadeAlpha(1.0f, FADE_IN_TIME, false);
			voiceText.canvasRenderer.SetAlpha(0.01f);
			voiceText.CrossFadeAlpha(1.0f, FADE_IN_TIME, false);
		}

		state = State.Active;
	}

	private void StartSuccess()
	{
		successTimer = SUCCESS_TIME;
		if (SUCCESS_TIME > 0)
		{
			backgroundImage.CrossFadeAlpha(0, SUCCESS_TIME, false);
			voiceBox.CrossFadeAlpha(0, SUCCESS_TIME, false);
			voiceText.CrossFadeAlpha(0, SUCCESS_TIME, false);
			if (activeArrow != null)
			{
				activeArrow.GetComponent<Image>().color = new Color(
					activeArrow.GetComponent<Image>().color.r,
					activeArrow.GetComponent<Image>().color.g,
					activeArrow.GetComponent<Image>().color.b,
					0f);
			}
		}

		// The Success state makes NextStep ignore input and lets Update count successTimer down.
		state = State.Success;
	}

	private void UpdateSuccess()
	{
		successTimer -= Time.deltaTime;
		// After 0.5 s the tutorial is closed and reset to Wait, so the next OnEnable or StartText
		// fades the panel in again.
		if (successTimer <= 0f)
		{
			GameFlowManager.Instance.CloseTutorial();
			ClearText();
			state = State.Wait;

			// When both flags are set, the share button is hidden and then shown, so it ends up
			// visible.
			if(isShareable)
				ImageShareController.Instance.HideButton();

			if (showShareAfterTutorialFinishes)
			{
				ImageShareController.Instance.ShowButton ();
			}
		}
	}
}
