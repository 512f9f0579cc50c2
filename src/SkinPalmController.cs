/*
 * Hides the palm Image when the game state's skin colour has a greyscale above 0.85. It re-checks
 * only when that colour changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SkinPalmController : MonoBehaviour
{
    Color skinColor = new Color();

    void Start()
    {
        SelfCareState state = GameState.Instance.state;
        skinColor = new Color(state.skinColorR, state.skinColorG, state.skinColorB);
        // Greyscale weights R, G and B by 0.299, 0.587 and 0.114. White gives 1.0 and is hidden;
        // (0.9, 0.8, 0.7) gives about 0.82 and stays shown.
        gameObject.GetComponent<Image>().enabled = skinColor.grayscale <= 0.85f;
    }

    void Update()
    {

        SelfCareState state = GameState.Instance.state;
        Color col = new Color(state.skinColorR, state.skinColorG, state.skinColorB);

        if (skinColor != col)
        {
            skinColor = col;
            gameObject.GetComponent<Image>().enabled = skinColor.grayscale <= 0.85f;
        }

    }

}
