/// <summary>
/// Time display layouts: minutes and seconds, or hours, minutes and seconds.
/// </summary>
public enum TimeFormat {
    MinutesSeconds,
    HoursMinutesSeconds,
}
