/*
 * Discards stored state; GetState always returns an empty string.
 */
using UnityEngine;

public class CloudStoreManager : MonoBehaviour
{
    public void StoreState(string data)
    {
    }

    public string GetState()
    {
        string data = string.Empty;


        return data;
    }
}
