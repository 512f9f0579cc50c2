/// <summary>
/// Identifies a self-care mini game by its name and index.
/// </summary>
public struct SelfCareMiniGameInfo
{
  public string name;
  public int index;
}
