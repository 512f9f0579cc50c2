/// <summary>
/// Possible answers a plant reading can give: yes or no.
/// </summary>
[System.Serializable]
public enum PlantReadingAnswerType
{
  Yes,
  No
}
