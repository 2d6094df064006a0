/// <summary>
/// Type of time. In Game OR Offline
/// </summary>
public enum TimeCountType {
    /// <summary>
    /// Implicit values 0 to 2. Both is a third value, not a flag combination.
    /// </summary>
    InGame,
    Offline,
    Both,
}
