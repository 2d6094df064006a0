using UnityEngine;

/// <summary>
/// Offers the star-rating window (StarsRateController) until the player has rated once.
/// StarsRateController sets isUserClickButtonRate on a rating; it is kept in PlayerPrefs.
/// </summary>
public class RateDialog : MonoBehaviour
{
    public static RateDialog Instance;

    /// <summary>
    /// An offer is open.
    /// </summary>
    public bool dialogOpened;

    public bool isUserClickButtonRate
    {
        get
        {
            return PlayerPrefs.GetInt("RateDialog_UserRated", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("RateDialog_UserRated", value ? 1 : 0);
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void TryShowDialog()
    {
        if (isUserClickButtonRate || StarsRateController.Instance == null)
        {
            return;
        }

        // An offer closed with the window's close or destroy button is over too.
        if (dialogOpened && StarsRateController.Instance.rateWindow != null && StarsRateController.Instance.rateWindow.activeSelf)
        {
            return;
        }

        dialogOpened = true;
        StarsRateController.Instance.OpenRateWindow();
    }
}
