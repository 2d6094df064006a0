using UnityEngine;

/// <summary>
/// UI texts by key, in Russian on Russian systems and in English on every other, like
/// MessagesController. The texts are set on the component by the scene.
/// </summary>
public class LanguageTexts : MonoBehaviour
{
    public static LanguageTexts Instance;

    public LanguageTexts_Text[] texts = new LanguageTexts_Text[0];

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// An unknown key is returned as it is.
    /// </summary>
    public string GetText(string key)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i].key == key)
            {
                if (Application.systemLanguage == SystemLanguage.Russian)
                    return texts[i].russian;
                return texts[i].english;
            }
        }
        Debug.LogWarning("LanguageTexts: no text for key " + key);
        return key;
    }
}
