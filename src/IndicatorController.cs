using UnityEngine;

/// <summary>
/// Shows its indicator objects (e.g. a dot on the achievements button) while an achievement
/// reward waits to be claimed.
/// </summary>
public class IndicatorController : MonoBehaviour
{
    public static IndicatorController Instance;

    public GameObject[] indicators = new GameObject[0];

    private bool isDirty;
    private bool isOn;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Achievements call this while AchieveManager is still building its list, so by default the
    /// check waits for the end of the frame; immediately checks now.
    /// </summary>
    public void UpdateIndicators(bool immediately)
    {
        if (immediately)
            CheckIndicators();
        else
            isDirty = true;
    }

    /// <summary>
    /// Claiming an achievement's last tier does not call UpdateIndicators (Achieve.UpdateUI returns
    /// first), so shown indicators are checked again every frame.
    /// </summary>
    private void LateUpdate()
    {
        if (isDirty || isOn)
            CheckIndicators();
    }

    private void CheckIndicators()
    {
        isDirty = false;
        isOn = AchieveManager.Instance != null && AchieveManager.Instance.IsHaveAchieveCanTake();
        for (int i = 0; i < indicators.Length; i++)
        {
            indicators[i].SetActive(isOn);
        }
    }
}
