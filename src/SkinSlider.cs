/*
 * Binds a UI Slider to one channel of the game state's skin colour, chosen by valueType.
 * OnValueChange writes the slider value into that channel. Refresh, run on every enable, copies
 * the stored channel back into the slider.
 */
using UnityEngine;

public class SkinSlider : MonoBehaviour
{

    public enum SkinValueType
    {
        R, G, B
    }

    public SkinValueType valueType;

    public void OnValueChange(float value)
    {
        switch (valueType)
        {
            case SkinValueType.R:
                GameState.Instance.state.skinColorR = value;
                break;
            case SkinValueType.G:
                GameState.Instance.state.skinColorG = value;
                break;
            case SkinValueType.B:
                GameState.Instance.state.skinColorB = value;
                break;
        }
    }

    public void Refresh()
    {
        switch (valueType)
        {
            case SkinValueType.R:
                gameObject.GetComponent<UnityEngine.UI.Slider>().value = GameState.Instance.state.skinColorR;
                break;
            case SkinValueType.G:
                gameObject.GetComponent<UnityEngine.UI.Slider>().value = GameState.Instance.state.skinColorG;
                break;
            case SkinValueType.B:
                gameObject.GetComponent<UnityEngine.UI.Slider>().value = GameState.Instance.state.skinColorB;
                break;
        }
    }

    /// <summary>
    /// Re-syncing on enable picks up channel values that changed while the slider was inactive.
    /// </summary>
    private void OnEnable()
    {
        Refresh();
    }

}
