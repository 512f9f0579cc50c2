/*
 * Is one cell of the altar picker: it shows the thing's sprite and, when its button is clicked,
 * raises OnThingClick with the thing given to AssociateThing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AltarThingGridElement : MonoBehaviour
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private Image image;

    private AltarState.AltarThing thingState;

    public Action<AltarState.AltarThing> OnThingClick;

    public void AssociateThing(AltarState.AltarThing thingState, AltarThingDefinition thingDef)
    {
        this.thingState = thingState;
        image.sprite = thingDef.sprite;
    }

    public void OnThingButtonClick()
    {
        if (OnThingClick != null)
        {
            OnThingClick(thingState);
        }
    }
}
