/// <summary>
/// Serializable record of the last moon reveal time in UTC.
/// </summary>
[System.Serializable]
public class MoonState
{
	public long lastRevealTimeUtc = 0;
}
