/// <summary>
/// Lists the smoothing curves a value change can follow, none included.
/// </summary>
[System.Serializable]
public enum SmoothType
{
  none,
  smoothstep,
  smootherstep,
  exponential,
  easeIn,
  easeOut
}
