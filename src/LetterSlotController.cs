/*
 * Handles one letter slot in the books spelling game: it shows the slot and an expected letter,
 * accepts at most one dragged letter, and plays a success or fail sound depending on whether that
 * letter is in its target list. The owning game fills the target list and calls ActivateSlot,
 * ActivateTarget or FillTarget, and the slot's drop state resets when the component is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class LetterSlotController :
	MonoBehaviour,
	IDropHandler
{
	[Header("Slot")]

    [SerializeField]
	private GameObject slotImage;

    [SerializeField]
	private GameObject primaryTargetLetter;

	[SerializeField]
	private GameObject booksGameObject;

	[Header("Feedback")]

	[SerializeField]
	private GameObject successImage;

	[SerializeField]
	private AudioClip successClip;

	[SerializeField]
	private float successVolume;

	[SerializeField]
	private AudioClip failClip;

	[SerializeField]
	private float failVolume;

	private GameObject droppedLetter;

	/// <summary>
	/// Letters accepted as correct for this slot; IsTargetFilled and OnDrop test membership.
	/// </summary>
	private List<GameObject> targetLetters = new List<GameObject>();

	/// <summary>
	/// Pitch for the success sound, set per slot in ActivateSlot.
	/// </summary>
	private float successPitch;

	// get/set

	// Get the primary target letter.
	public GameObject GetPrimaryTargetLetter()
	{
		return primaryTargetLetter;
	}

	public GameObject GetDroppedLetter()
	{
		return droppedLetter;
	}

	// public methods

	public void ClearTargetLetters()
	{
		targetLetters.Clear();
	}

	public void AddTargetLetter(GameObject targetLetter)
	{
		targetLetters.Add(targetLetter);
	}

	public void ClearDroppedLetter()
	{
		droppedLetter = null;
	}

	public bool HasDroppedLetter()
	{
		return droppedLetter != null;
	}

	public bool IsTargetFilled()
	{
		return (droppedLetter != null) && (targetLetters.Contains(droppedLetter));
	}

	public void DeactivateSlot()
	{
	    slotImage.SetActive(false);
        primaryTargetLetter.SetActive(false);
	}

	/// <summary>
	/// Shows the slot and prepares the primary letter hidden, tinted reddish-pink and set to the
	/// given character, until ActivateTarget shows it.
	/// </summary>
	public void ActivateSlot(char letter, float pitch)
	{
	    slotImage.SetActive(true);
		successPitch = pitch;

        primaryTargetLetter.SetActive(false);
        primaryTargetLetter.GetComponentInChildren<UnityEngine.UI.Text>().color = new Color(255/255.0f, 120/255.0f, 142/255.0f);
        primaryTargetLetter.GetComponentInChildren<UnityEngine.UI.Text>().text = "" + letter;
    }

    public void ActivateTarget(Vector3 targetPosition)
    {
		primaryTargetLetter.transform.localPosition = targetPosition;
        primaryTargetLetter.SetActive(true);
    }

    /// <summary>
    /// Places the primary letter into the slot as already dropped, turns it white and stops it from
    /// blocking raycasts, so it no longer receives pointer events.
    /// </summary>
    public void FillTarget()
    {
		droppedLetter = primaryTargetLetter;
		droppedLetter.transform.position = transform.position;
        droppedLetter.GetComponent<LetterController>().currentSlot = gameObject;

        droppedLetter.GetComponent<CanvasGroup>().blocksRaycasts = false;

        primaryTargetLetter.SetActive(true);
        primaryTargetLetter.GetComponentInChildren<UnityEngine.UI.Text>().color = new Color(255/255.0f, 255/255.0f, 255/255.0f);
    }

	// private methods

    void Awake()
    {
		// Links the primary letter back to this slot.
		primaryTargetLetter.GetComponent<LetterController>().primaryTargetSlot = gameObject;
    }

	void OnDisable()
	{
		// Reset the slot.
		droppedLetter = null;

		// Re-enables drops on the slot image, which a correct drop switches off.
		gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
	}

	// IDropHandler interface

	public void OnDrop(PointerEventData eventData)
	{
		// The letter being dragged comes from BooksGame, not from eventData; a null letter is
		// reported through DebugUI and the drop is ignored.
		GameObject letter = booksGameObject.GetComponent<BooksGame>().GetActiveLetter();
		if (letter == null)
		{
			DebugUI.Instance.Assert(letter != null, "LetterSlotController.DropLetter: Active Letter is null.");
			return;
		}

		if (droppedLetter != null)
		{
			// already another letter dropped in this slot
			letter.GetComponent<LetterController>().OnDragFail();
			return;
		}

		droppedLetter = letter;

		droppedLetter.GetComponent<LetterController>().OnDrop(gameObject);

		if (targetLetters.Contains(droppedLetter))
		{
			// A correct drop stops the slot image taking raycasts, so the slot receives no further
			// drops.
			gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;

			AudioManager.Instance.PlayInteractionSoundsA(successClip, successVolume, successPitch);
		}
		else
		{
		    AudioManager.Instance.PlayInteractionSoundsA(failClip, failVolume, 1.0f);
		}
	}
}
