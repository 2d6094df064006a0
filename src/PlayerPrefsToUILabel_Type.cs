/// <summary>
/// Value kinds Int, Float and String, matching the three PlayerPrefs value types.
/// </summary>
public enum PlayerPrefsToUILabel_Type {
    Int,
    Float,
    String,
}
