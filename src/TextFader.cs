using UnityEngine;
using UnityEngine.UI;

public class TextFader : MonoBehaviour {
	public Text text;
	public GameObject arrowOut;
	public GameObject arrowIn;
	public Vector3 arrowInPosition;

	private enum FadeState { FadeOut, FadeIn, Done };
	private FadeState state = FadeState.Done;
	private float fadeOutStartTime;
	private float fadeInStartTime;
	
    public float fadeTime = 0.2f;
	private readonly float SHORT_FADE_TIME = 0.5f;

    private Color fadedIn;
	private Color fadedOut = new Color(0, 0, 0, 0);
	// Sentence to display after fading out.
	private string textToFadeIn = string.Empty;

	public void StartText(string txt, Color color) {
		state = FadeState.FadeOut;

		// Remove trailing white space just in case of potential
		// hang-up leading UI to continue expanding textbox.
		// Note, UI Text's Horizontal Overflow property must be
		// set to Wrap to ensure this works.
		textToFadeIn = txt;
		textToFadeIn = textToFadeIn.TrimEnd(" ".ToCharArray());

		fadedIn = color;
		fadeOutStartTime = Time.time;
    }

	// Go to the next fading step. Return false when the fading
	// is already done.
	public bool NextStep() {
		if (state == FadeState.Done)
			return false;
			
		// The skip only applies when fadeTime exceeds 0.5, so at the default 0.2 this changes
		// nothing but still returns true. A skip ends the fade, so Update leaves the final colours.
		if (fadeTime > SHORT_FADE_TIME)
		{
			state = FadeState.Done;
			text.text = textToFadeIn; 

			text.color = fadedIn;
			if (arrowOut != null)
				arrowOut.GetComponent<Image>().color = fadedOut;
			
			if (arrowIn != null)
			{
				arrowIn.transform.localPosition = arrowInPosition;
				arrowIn.GetComponent<Image>().color = fadedIn;
			}
		}

		return true;
    }

	public void ClearText() {
		textToFadeIn = string.Empty;
		text.text = string.Empty;
	}

	// Perform fading state change.
	void Update() {
		float faded = 0;
		switch (state) {
		case FadeState.FadeOut:
			// Lerp clamps t to 1, so overshooting frames hold the end colour. With fadeTime 0.2,
			// 0.1s elapsed gives t = 0.5.
			faded = (Time.time - fadeOutStartTime) / fadeTime;
			text.color = Color.Lerp(fadedIn, fadedOut, faded);
			if (arrowOut != null)
				arrowOut.GetComponent<Image>().color = text.color;
			if (faded >= 1) {
				// The text is swapped only once it is fully transparent, so the change never
				// shows.
				text.text = textToFadeIn;
				fadeInStartTime = Time.time;
				state = FadeState.FadeIn;
			}
			break;
		case FadeState.FadeIn:
			faded = (Time.time - fadeInStartTime) / fadeTime;
			text.color = Color.Lerp(fadedOut, fadedIn, faded);
			if (arrowIn != null)
			{
				arrowIn.transform.localPosition = arrowInPosition;
				arrowIn.GetComponent<Image>().color = text.color;
			}
			if (faded >= 1) {
				state = FadeState.Done;
				// This notifies this object and every parent that has OnTextFaderEnd, passing this
				// object.
				gameObject.SendMessageUpwards("OnTextFaderEnd", gameObject);
			}
			break;
		case FadeState.Done:
			break;
		}
	}

	private void OnEnable() {
		// fadedOut keeps the enable-time RGB with alpha 0. StartText only replaces fadedIn, so a
		// new colour fades out toward the old hue.
		fadedIn = text.color;
		fadedOut = new Color(fadedIn.r , fadedIn.g, fadedIn.b, 0);
	}
}
