/// <summary>
/// Holds the message, label and button enabled flag of the privacy UI.
/// </summary>
public struct PrivacyUi
{
  public string msg;
  public string label;
  public bool buttonEnabled;
}
