/// <summary>
/// Two counter kinds, None and InGameMD.
/// </summary>
public enum TimeCounterType {
    None,
    InGameMD,
}
