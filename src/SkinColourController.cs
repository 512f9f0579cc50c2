using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Copies the saved skin colour onto this image every frame, so slider changes show at once.
/// </summary>
public class SkinColourController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SelfCareState state = GameState.Instance.state;
        // The stored components are used as-is in a 0 to 1 range with full opacity.
        Color col = new Color(state.skinColorR, state.skinColorG, state.skinColorB);
        gameObject.GetComponent<Image>().color = col;
    }

    // Update is called once per frame
    void Update()
    {
        SelfCareState state = GameState.Instance.state;
        Color col = new Color(state.skinColorR, state.skinColorG, state.skinColorB);
        gameObject.GetComponent<Image>().color = col;
    }
}
