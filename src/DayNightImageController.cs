/*
 * On enable, sets the required Image's sprite to the day sprite during local hours 7 to 17, and to
 * the night sprite otherwise.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Guarantees that GetComponent&lt;Image&gt;() below finds an Image.
/// </summary>
[RequireComponent(typeof(Image))]
public class DayNightImageController : MonoBehaviour 
{
    
    [SerializeField]
    private Sprite day;

    [SerializeField]
    private Sprite night;
    
    void OnEnable()
    {
        if (System.DateTime.Now.Hour > 6 && System.DateTime.Now.Hour < 18)
        {
            gameObject.GetComponent<Image>().sprite = day;
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = night;
        }
    }
}
