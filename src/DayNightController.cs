/*
 * On each enable, shows the day object during local hours 7 to 17 and the night object otherwise.
 * It does not switch again while it stays enabled.
 */
using UnityEngine;

public class DayNightController : MonoBehaviour
{
    [SerializeField]
    private GameObject day;

    [SerializeField]
    private GameObject night;

    void OnEnable()
    {
        // Hours 6 and 18 both fall to night.
        if (System.DateTime.Now.Hour > 6 && System.DateTime.Now.Hour < 18)
        {
            day.SetActive(true);
            night.SetActive(false);
        } else 
        {
            day.SetActive(false);
            night.SetActive(true);
        }
    }
}
