/*
 * Shows the very-good-mood object while the level is VeryGoodMood and hides it at any other level.
 * It reacts to MoodManager's level-change event, which it subscribes to in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoodFeedbackController : MonoBehaviour
{
    [SerializeField] private GameObject veryGoodMoodObject;

    void Start()
    {
        MoodManager.Instance.OnMoodLevelChange += OnMoodLevelChange;

    }

    private void OnMoodLevelChange(SelfCareState.MoodLevel mood, SelfCareState.MoodLevel oldMood)
    {
        switch (mood)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:

                veryGoodMoodObject.SetActive(true);

                var cr = veryGoodMoodObject.GetComponent<CanvasRenderer>();
                // CrossFadeAlpha starts from the renderer's current alpha, so the alpha is set
                // near zero first to make the object fade in over one second.
                cr.SetAlpha(0.01f);
                veryGoodMoodObject.GetComponent<Image>().CrossFadeAlpha(1.0f, 1.0f, false);

                break;
            default:
                veryGoodMoodObject.SetActive(false);
                break;

        }
    }

}
