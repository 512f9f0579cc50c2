/*
 * Types a string into a UI Text one letter every letterTime seconds in a coroutine, then sends
 * OnTextTyperEnd up the hierarchy. StartText resets and starts typing, NextStep reveals the rest
 * at once, and OnEnable restarts typing from empty if there is text to type.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextTyper : MonoBehaviour
{
  public Text text;
  public bool waitFirst;
  public float letterTime = 0.2f;
  public string textToType = string.Empty;

  public void StartText(string txt)
  {
    StopAllCoroutines();
    textToType = txt;
    // Trailing spaces are cut so no letter time is spent typing blanks at the end.
    textToType = textToType.TrimEnd(" ".ToCharArray());
    text.text = string.Empty;
    // A coroutine cannot start on an inactive object; OnEnable starts typing once it is enabled.
    if (gameObject.activeInHierarchy) {
      StartCoroutine(TypeText());
    }
  }

  public bool NextStep()
  {
    // Returns false when all text is already shown, true when typing was skipped to the end.
    if(text.text == textToType) {
      return false;
    }
    StopAllCoroutines();
    text.text = textToType;
    return true;
  }

  public void ClearText()
  {
    textToType = string.Empty;
    text.text = string.Empty;
  }

  // PRIVATE

	private void OnEnable()
	{
    if(textToType != string.Empty) {
      // Typing starts over, so the letters shown before the disable are not typed twice.
      text.text = string.Empty;
      StartCoroutine(TypeText());
    }
	}

	private IEnumerator TypeText()
  {
    if(textToType == string.Empty) {
      // Empty text still reports the end, so listeners are not left waiting.
      gameObject.SendMessageUpwards("OnTextTyperEnd", gameObject);
      yield break;
    }

    if (waitFirst) {
      yield return new WaitForSeconds(letterTime);
    }

    foreach (char letter in textToType.ToCharArray())
    {
      text.text += letter;
      yield return new WaitForSeconds(letterTime);
    }

    gameObject.SendMessageUpwards("OnTextTyperEnd", gameObject);
    yield return 0;
  }
}
