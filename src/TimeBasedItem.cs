using System;
using UnityEngine;

/// <summary>
/// An item usable once per period, e.g. a free reward. Clicking it offers its reward through
/// RewardedVideoController (free, or for a video); using it (OnVideoShown) pays the reward,
/// stores the time used in PlayerPrefs under "TimeBasedItem_" + itemName and makes it
/// unavailable until the period has passed. HintTimer spends it without a reward.
/// </summary>
public class TimeBasedItem : MonoBehaviour
{
    public string itemName;
    /// <summary>
    /// Seconds between uses.
    /// </summary>
    public float period = 3600;
    public TypeOfReward rewardType;

    public bool available;

    [Header("UI")]
    public GameObject[] availableObjects = new GameObject[0];
    public GameObject[] unavailableObjects = new GameObject[0];
    /// <summary>
    /// Time left until the item is available again.
    /// </summary>
    public UILabel timeLeftLabel;

    private void Awake()
    {
        available = GetTimeLeft() <= 0;
        UpdateEffect();
    }

    private void Update()
    {
        if (!available)
        {
            if (GetTimeLeft() <= 0)
                available = true;
            UpdateEffect();
        }
    }

    /// <summary>
    /// Called by NGUI's OnClick message to this object.
    /// </summary>
    void OnClick()
    {
        if (!available || RewardedVideoController.Instance == null)
            return;

        RewardedVideoController.Instance.SetTimeBasedItem(this);
        RewardedVideoController.Instance.ShowRewardDialog(rewardType);
    }

    /// <summary>
    /// The item is used: its reward is paid (free amount or video amount).
    /// </summary>
    public void OnVideoShown()
    {
        if (!available)
            return;

        if (rewardType == TypeOfReward.Free)
            RewardedVideoController.Instance.FreeReward();
        else
            RewardedVideoController.Instance.VideoReward();

        UpdateLastTime();
        available = false;
        UpdateEffect();
    }

    public void UpdateLastTime()
    {
        PlayerPrefs.SetString("TimeBasedItem_" + itemName, DateTime.Now.ToBinary().ToString());
    }

    private float GetTimeLeft()
    {
        if (!PlayerPrefs.HasKey("TimeBasedItem_" + itemName))
            return 0;

        DateTime lastTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("TimeBasedItem_" + itemName)));
        return period - (float)(DateTime.Now - lastTime).TotalSeconds;
    }

    /// <summary>
    /// Shows the item's state: its available or unavailable objects and the time left.
    /// </summary>
    public void UpdateEffect()
    {
        for (int i = 0; i < availableObjects.Length; i++)
            availableObjects[i].SetActive(available);
        for (int i = 0; i < unavailableObjects.Length; i++)
            unavailableObjects[i].SetActive(!available);

        if (timeLeftLabel != null)
            timeLeftLabel.text = available ? string.Empty : RewardedVideoController.SecondsToTime(Mathf.Max(0, GetTimeLeft()));
    }
}
