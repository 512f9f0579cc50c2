/*
 * Stores the saved tarot readings and lets callers find the reading drawn today.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class TarotState
{
    [System.Serializable]
    public class TarotReading
    {
        public long timeUtc;
        public string cardDefinitionID;
        public bool reversed;
    }
    
    public List<TarotReading> tarotReadings = new List<TarotReading>();

    public TarotState()
    {

    }

    public void FirstInit()
    {

    }
}

public class TarotStateUtil
{
    /// <summary>
    /// Returns the first reading whose local calendar date matches today's, comparing Date parts
    /// only, so a reading at 23:59 yesterday does not count; returns null when none match.
    /// </summary>
    public static TarotState.TarotReading CheckTodaysReading()
    {
        TarotState tarotState = GameState.Instance.state.tarotState;
        
        int i;
        for (i = 0; i < tarotState.tarotReadings.Count; i++)
        {
            var date = SelfCareUtil.ToLocalDate(tarotState.tarotReadings[i].timeUtc);
            var now = System.DateTime.Now;
            if (date.Date == now.Date)  // Compare dates, ignores time!
            {

                return tarotState.tarotReadings[i];
            }
        }
        

        return null;
    }

    public TarotStateUtil()
    {
    }
}
