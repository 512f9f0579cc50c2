/// <summary>
/// Result of loading game state; load and deserialize failures are told apart.
/// </summary>
public enum GameStateDeserializeResult
{
  LoadFailed,
  DeserializeFailed,
  Success
}
