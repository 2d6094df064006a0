/// <summary>
/// One text of LanguageTexts, e.g. key "Achievement_0" (AchieveManager.TypeAchive value 0).
/// </summary>
[System.Serializable]
public class LanguageTexts_Text
{
    public string key;
    public string russian;
    public string english;
}
