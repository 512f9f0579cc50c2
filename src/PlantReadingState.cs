/*
 * Serializable plant readings, each a UTC time, an answer type and placed nodes, plus a lookup for
 * a reading made within the last 30 minutes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlantReadingState
{
    [System.Serializable]
    public class PlantReading
    {
        [System.Serializable]
        public class Node
        {
            public float rotation;
            public Vector3 pos = new Vector3();
            public string answer = string.Empty;
        }

        public long timeUtc;
        public PlantReadingAnswerType answerType;
        public List<Node> nodes = new List<Node>();
    }

	public List<PlantReading> plantReadings = new List<PlantReading>();

    public void FirstInit()
    {
    }
}

public class PlantReadingStateUtil
{
    public static PlantReadingState.PlantReading CheckCurrentReading()
    {
        PlantReadingState plantState = GameState.Instance.state.plantReadingState;
		for (int i = 0; i < plantState.plantReadings.Count; i++)
		{
			System.DateTime time = SelfCareUtil.ToUtcDate(plantState.plantReadings[i].timeUtc);
			System.TimeSpan span = System.DateTime.UtcNow - time;
			double minutes = span.TotalMinutes;
			// The first reading in list order younger than 30 minutes wins, not necessarily the
			// newest; with readings 40 and 10 minutes old, the 10-minute one is returned. A
			// timestamp in the future gives negative minutes and also counts.
			if (minutes < 30)
			{
				return plantState.plantReadings[i];
			}
		}
         return null;
    }
}
