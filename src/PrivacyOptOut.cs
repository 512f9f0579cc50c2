/// <summary>
/// Holds the privacy opt-out flow: fetch state, its link, the collection status, and whether and
/// after what delay a status fetch runs.
/// </summary>
public struct PrivacyOptOut
{
  public PrivacyOptOutState state;
  public string url;
  public PrivacyOptOutStatus status;
  public bool statusFetching;
  public float statusFetchDelay;
}

public enum PrivacyOptOutState
{
  None,
  NoInternet,
  FetchingUrl,
  UrlValid
}

public enum PrivacyOptOutStatus
{
  None,
  CollectionDisabled,
  CollectionEnabled
}
