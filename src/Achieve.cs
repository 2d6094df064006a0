/*
 * Tracks one achievement's progress and reward tier, saves both in PlayerPrefs under keys built
 * from the type name, and redraws its NGUI widgets to match. Load reads the saved values, AddLevel
 * and SetLevel change progress, and GetReward pays the current tier and moves to the next; each of
 * these saves and then calls UpdateUI. The levels and rewards arrays are read with the same index,
 * rewardNum, so they line up tier by tier. Once rewardNum passes the last tier, the view switches
 * to a completed state.
 */
using System;
using UnityEngine;

public class Achieve : MonoBehaviour
{
    public AchieveManager.TypeAchive type;
    public AchieveManager.TypeRewardAchieve typeReward;
    public string achieveName;
    /// <summary>
    /// Progress needed for each tier; index rewardNum selects the tier currently being worked
    /// toward.
    /// </summary>
    public float[] levels;
    public int[] rewards;
    public GameObject btnGet;
    public GameObject btnGetParent;
    /// <summary>
    /// Only UpdateUI sets this, to true when progress has reached the current tier's threshold.
    /// </summary>
    public bool isCanGet = false;

    /// <summary>
    /// Total progress, which is not reset when a tier is claimed, so each threshold in levels is an
    /// absolute value.
    /// </summary>
    private float level;
    /// <summary>
    /// Index of the next unclaimed tier, which also equals the number of tiers already claimed.
    /// </summary>
    private int rewardNum;

    [Space(5)]
    public UI2DSprite icon;
    public UILabel label;
    public UILabel rewardAmount;
    public UI2DSprite statusFill;
    public GameObject[] dots;
    [Header("TypeRewardAchieve")]
    public UI2DSprite currencyIcon;
    public TweenScale currencyTweenScale;

    [Header("Complete Object")]
    public GameObject completeObject;

    [Header("RewardAmount Colors")]
    public Color rewardAmountColorOff;
    public Color rewardAmountColorOn;

    public void Load()
    {
        // For example, type TimeInGame reads key "achieve_level_TimeInGame"; a missing key starts
        // at zero.
        level = PlayerPrefs.GetFloat("achieve_level_" + type.ToString(), 0);
        rewardNum = PlayerPrefs.GetInt("achieve_reward_" + type.ToString(), 0);
        UpdateUI();
    }

    void OnEnable()
    {
        UpdateUI();
    }

    private void Save()
    {
        PlayerPrefs.SetFloat("achieve_level_" + type.ToString(), level);
        PlayerPrefs.SetInt("achieve_reward_" + type.ToString(), rewardNum);
    }

    public void AddLevel(float val)
    {
        level += val;
        Save();
        UpdateUI();
    }

    public void AddLevel(int val)
    {
        level += val;
        Save();
        UpdateUI();
    }

    public void SetLevel(int val)
    {
        level = val;
        Save();
        UpdateUI();
    }

    public void GetReward()
    {
        // Money rewards go through RewardedVideoController with a sound; other reward types are
        // added to custom currency only if that instance exists, but rewardNum still advances
        // either way.
        if (typeReward == AchieveManager.TypeRewardAchieve.Money)
        {
            RewardedVideoController.Instance.AddCurrency(rewards[rewardNum]);
            RewardedVideoController.Instance.aSource.PlayOneShot(RewardedVideoController.Instance.addRewardSound);
        }
        else
        {
            if (Pet.CustomCurrencyData.Instance)
            {
                Pet.CustomCurrencyData.Instance.AddCustomCurrency(rewards[rewardNum]);
            }
        }
        // Moving past the last index is what puts UpdateUI into its completed branch.
        rewardNum++;

        Save();
        UpdateUI();
    }

    public string TimeParser(float val)
    {
        // Seconds become hours:minutes:seconds, for example 3725 becomes 1:02:05.
        int seconds = (int)val % 60;
        int minutes = (int)val / 60 % 60;
        int hours = (int)val / 3600;
        return hours + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    public void UpdateUI()
    {
        if (rewardNum < levels.Length)
        {
            this.rewardAmount.text = this.rewards[rewardNum] + string.Empty;
            if (this.level < this.levels[rewardNum])
            {
                this.btnGet.SetActive(false);
                this.isCanGet = false;
            }
            else
            {
                this.btnGet.SetActive(true);
                this.isCanGet = true;
            }
            // For example, level 30 against a threshold of 50 gives 0.6.
            statusFill.fillAmount = this.level / this.levels[rewardNum];
            
            this.label.text = achieveName + ": " + this.level.ToString("0") + "/" + this.levels[rewardNum].ToString("0");
            if (this.type == AchieveManager.TypeAchive.TimeInGame)
            {
                this.label.text = achieveName + ": " + this.TimeParser(this.level) + "/" + this.TimeParser(this.levels[this.rewardNum]);
            }
            for (int i = 0; i < dots.Length; i++)
            {

                // Dot i lights once tier i is claimed, so rewardNum 2 lights dots 0 and 1.
                this.dots[i].SetActive(this.rewardNum > i);
            }
            if (this.completeObject != null)
            {
                this.completeObject.SetActive(false);
            }
        }

        else
        {
            isCanGet = false;

            this.rewardAmount.text = string.Empty;
            this.btnGetParent.SetActive(false);
            this.statusFill.transform.parent.gameObject.SetActive(false);
            this.statusFill.fillAmount = 1f;
            // In this branch rewardNum equals levels.Length, so rewardNum - 1 is the final tier's
            // threshold.
            this.label.text = achieveName + ": " + this.level.ToString("0") + "/" + this.levels[rewardNum - 1].ToString("0");
            if (this.type == AchieveManager.TypeAchive.TimeInGame)
            {
                this.label.text = achieveName + ": " + this.TimeParser(this.level) + "/" + this.TimeParser(this.levels[rewardNum - 1]);
            }
            for (int i = 0; i < dots.Length; i++)
            {
                this.dots[i].SetActive(true);
            }
            if (this.completeObject != null)
            {
                this.completeObject.SetActive(true);
            }
        }

        //Animation Scale
        currencyTweenScale.ResetToBeginning();
        // The currency tween plays only while the claim button is visible in the hierarchy.
        if (btnGet.activeInHierarchy)
            currencyTweenScale.PlayForward();
        else
            currencyTweenScale.enabled = false;

        //RewardIcon
        if (currencyIcon != null)
        {
            if (this.typeReward == AchieveManager.TypeRewardAchieve.Money)
                currencyIcon.sprite2D = isCanGet ? AchieveManager.Instance.spriteMoney : AchieveManager.Instance.spriteMoneyOff;
            else
                currencyIcon.sprite2D = isCanGet ? AchieveManager.Instance.spriteCrystal : AchieveManager.Instance.spriteCrystalOff;
        }

        //RewardAmount Color
        rewardAmount.color = isCanGet ? rewardAmountColorOn : rewardAmountColorOff;
        // Indicators are refreshed only when a current tier exists and its threshold is not zero.
        if (levels.Length <= rewardNum || levels[rewardNum] == 0)
        {
            return;
        }

        if (IndicatorController.Instance != null)
            IndicatorController.Instance.UpdateIndicators(false);
    }

}
