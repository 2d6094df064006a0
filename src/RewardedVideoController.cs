/*
 * Runs rewarded-video and shop locking for the scene. One instance, published through Instance,
 * owns the currency balance, the lock and reward dialogs, and the lock items grouped by category.
 * Awake subscribes the dialog closers to AdMob's video-shown and not-shown events, gives each lock
 * item its index, multiplier and optional generated price, and then loads the saved balance. A
 * LockItem becomes current through SetLockItem. From there the Simple path waits for a video to
 * call the item's Unlock, while the Shop path spends currency through Buy. Each currency change is
 * saved at once, and Update moves the displayed balance toward the real one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class RewardedVideoController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake before the lock items initialize, since LockItem.InitLockItem reads it.
    /// </summary>
    public static RewardedVideoController Instance;

    [Header("Clear All Player Prefs")]
    public bool clearPrefsOnStart;
    public bool debug = false;

    [Header("LockItem Settings")]
    public bool noLockItems;
    public List<ListOfList> lockItems = new List<ListOfList>();
    /// <summary>
    /// Gives each item a multiplier by its position in its category list; that same position also
    /// drives the generated shop prices.
    /// </summary>
    public float[] itemsRewardMultiplier = new float[] { 1, 1.25f, 1.25f, 2, 3, 4, 5 };

    public LockItem currentLockItem;

    [Header("Shop Settings")]
    public bool autogenerateShopPrices;
    public bool useCustomCurrency;
    public int currency;
    public bool dontUseMultipliers;
    public UILabel multiplierLabel;
    public UILabel currencyLabel;
    public UILabel currentLockItemPriceLabel;
    public UILabel buyPriceLabel;

    [Header("Simple Lock UI")]
    public GameObject simpleLockUI;
    public GameObject simpleLockDialogUI;

    [Header("Shop Lock UI")]
    public GameObject shopLockUI;
    public GameObject shopLockDialogUI;
    public GameObject noMoneyDialogUI;

    [Header("Reward Settings")]
    public GameObject rewardDialogUI;
    public UILabel rewardAmountLabel;
    public GameObject rewardDialogUIFree;
    public UILabel rewardAmountLabelFree;

    /// <summary>
    /// Holds only one time-based item at a time; its OnVideoShown handler stays subscribed until
    /// ClearTimeBasedItem removes it.
    /// </summary>
    private TimeBasedItem currentTimeBasedItem;

    public int videoRewardAmount = 2000;
    public int freeRewardAmount = 500;

    [Header("Audio Settings")]
    public AudioClip successSound;
    public AudioClip denySound;
    public AudioClip addRewardSound;

    [HideInInspector]
    public AudioSource aSource;

    /// <summary>
    /// The reward amount as set in the inspector, captured in Awake so that price generation and
    /// CheckForVideoRewardIncrease work from the unchanged value.
    /// </summary>
    private int startVideoRewardAmount;
    private TypeOfReward currentRewardType;

    private int startCurrency;
    /// <summary>
    /// The balance drawn on the label, moved toward currency a little each frame.
    /// </summary>
    private float showedCurrencyValue;
    public float currencyUpdateSpeed = 100;

    public void FreeReward()
    {
        AddCurrency(freeRewardAmount);
    }
    public void VideoReward()
    {
        AddCurrency(videoRewardAmount);
    }

    public delegate void CurrencyChangeEvent(int value);
    public static event CurrencyChangeEvent OnCurrencyChange;

    public delegate void RVLoadedEvent();
    public static event RVLoadedEvent OnRewardedVideoControllerLoad;

    /// <summary>
    /// AdMob's events are static and would keep calling handlers on this destroyed object, so each
    /// subscription made in Awake is undone here.
    /// </summary>
    void OnDestroy()
    {
        AdMob.OnRewardedVideoShown -= CloseRewardDialog;
        AdMob.OnRewardedVideoShown -= CloseSimpleLockDialog;
        AdMob.OnRewardedVideoShown -= CloseShopLockDialog;
        AdMob.OnRewardedVideoNotShown -= PlayDeny;
        AdMob.OnRewardedVideoNotShown -= CloseRewardDialog;
        AdMob.OnRewardedVideoNotShown -= CloseSimpleLockDialog;
        AdMob.OnRewardedVideoNotShown -= CloseShopLockDialog;
    }

    void Awake()
    {
        Instance = this;

        AdMob.OnRewardedVideoShown += CloseRewardDialog;
        AdMob.OnRewardedVideoShown += CloseSimpleLockDialog;
        AdMob.OnRewardedVideoShown += CloseShopLockDialog;
        AdMob.OnRewardedVideoNotShown += PlayDeny;
        AdMob.OnRewardedVideoNotShown += CloseRewardDialog;
        AdMob.OnRewardedVideoNotShown += CloseSimpleLockDialog;
        AdMob.OnRewardedVideoNotShown += CloseShopLockDialog;

        // Must be captured before InitLockItems, because the generated prices are based on it.
        startVideoRewardAmount = videoRewardAmount;
        UpdateRewardLabel();
        UpdateRewardLabelFree();

        // If AdMob exists with rewarded video turned off, the controller deactivates itself, but
        // the rest of this Awake still runs.
        CheckForVideoAds();

        InitAudioSource();
        // Multipliers are assigned before InitLockItems, because the generated prices read
        // item.multiplier and useMultiplier.
        InitListItems();
        InitLockItems();

        startCurrency = currency;
        // The inspector value of currency is kept as startCurrency and replaced by the saved
        // balance, which defaults to 0.
        currency = PlayerPrefs.GetInt("shopcurrency", 0);

        // AddCurrency saves the balance, so after this grant the key exists and the starting grant
        // below is skipped.
        if (debug && currency == 0) AddCurrency(100000);

        if (useCustomCurrency)
        {
            if (!PlayerPrefs.HasKey("shopcurrency"))
            {
                // Granted only while no balance has ever been saved.
                AddCurrency(startCurrency);
            }
        }

        showedCurrencyValue = currency;
        currencyLabel.text = showedCurrencyValue.ToString();

        if (dontUseMultipliers)
            if (multiplierLabel)
                multiplierLabel.transform.parent.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Raised in Start, after this object's Awake has loaded the balance and set up the lock
        // items.
        if (OnRewardedVideoControllerLoad != null)
            OnRewardedVideoControllerLoad();

        CheckForVideoRewardIncrease();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateCurrencyUI();
    }

    void CheckForVideoAds()
    {
        if (AdMob.Instance != null && !AdMob.Instance.useRewardBasedVideo)
        {
            this.gameObject.SetActive(false);
        }
    }

    //LockItem Category

    public string GetLockItemCategoryName(LockItem lItem)
    {
        // Returned when the item is in no list. The break leaves only the inner loop, so if the
        // item sits in several lists, the last list's name wins.
        string categoryName = "NoNameCategory";

        for (int j = 0; j < lockItems.Count; j++)
        {
            foreach (ListItem item in lockItems[j].listItems)
            {
                if (item.lockItem == lItem)
                {
                    categoryName = lockItems[j].name;
                    break;
                }
            }
        }

        return categoryName;
    }

    void InitListItems()
    {
        for (int i = 0; i < lockItems.Count; i++)
        {
            int index = 0;
            foreach (ListItem item in lockItems[i].listItems)
            {
                item.useMultiplier = !dontUseMultipliers;

                // An item past the end of itemsRewardMultiplier keeps its previous multiplier and
                // an error is logged; index stops advancing.
                if (index < itemsRewardMultiplier.Length)
                {
                    item.multiplier = itemsRewardMultiplier[index];
                    index++;
                }
                else Debug.LogError("LockItems array length more than ItemsRewardMultiplier array length!! LockItems array #" + i);
            }
        }
    }

    void InitLockItems()
    {
        if (!noLockItems)
        {
            if (lockItems.Count == 0) Debug.LogError("Lock items array is empty!");
            else
            {
                for (int i = 0; i < lockItems.Count; i++)
                {
                    // counter numbers the shop items of a list for pricing, and itemIndex numbers
                    // every item. Both start at 2 when the list is shorter than
                    // itemsRewardMultiplier.
                    int counter = 1;
                    int itemIndex = 1;

                    if (lockItems[i].listItems.Count < itemsRewardMultiplier.Length)
                    {
                        counter++;
                        itemIndex++;
                    }

                    foreach (ListItem item in lockItems[i].listItems)
                    {
                        LockItem lockItem = item.lockItem;

                        // Example: the third item of list 1 gets 100 + 3 = 103, or 104 when the
                        // list is short. This value keys that item's PlayerPrefs entries.
                        lockItem.itemIndex = i * 100 + itemIndex;

                        lockItem.InitLockItem();
                        if (lockItem.typeLock == TypeOfLock.Shop)
                        {
                            if (autogenerateShopPrices)
                            {
                                float multUsing = 1;
                                if (item.useMultiplier) multUsing = item.multiplier;

                                // Example with freeRewardAmount 500, startVideoRewardAmount 2000,
                                // counter 2 and multiplier 1: 500 * 1 + (int)(1000 * 2) = 2500.
                                // The division startVideoRewardAmount / 2 is integer division,
                                // done before the float multiply.
                                item.price = lockItem.price = freeRewardAmount * (counter - 1) + (int)(((startVideoRewardAmount / 2) * (counter * multUsing)));
                            }
                            // Only shop items advance counter, so Simple items between them do not
                            // raise later prices.
                            counter++;
                        }

                        itemIndex++;
                    }
                }
            }

            CheckForVideoRewardIncrease();
        }
    }

    void InitAudioSource()
    {
        aSource = this.gameObject.AddComponent<AudioSource>();
        // A spatialBlend of 0 plays sounds fully 2D, independent of the listener's position.
        aSource.spatialBlend = 0;
    }

    /// <summary>
    /// When a global-lock item is already current, the call only clears it and stores nothing.
    /// Otherwise the item becomes current: Simple items get Unlock subscribed to the video-shown
    /// event, and Shop items fill the price labels.
    /// </summary>
    public void SetLockItem(LockItem item)
    {
        if (currentLockItem != null && currentLockItem.useGlobalLock)
        {
            ClearLockItem();
        }
        else
        {
            currentLockItem = item;

            if (currentLockItem.typeLock == TypeOfLock.Simple)
            {
                AdMob.OnRewardedVideoShown += currentLockItem.Unlock;
            }
            else if (currentLockItem.typeLock == TypeOfLock.Shop)
            {
                currentLockItemPriceLabel.text = currentLockItem.price.ToString();
                buyPriceLabel.text = "-" + currentLockItem.price.ToString();
            }

            // Unless multipliers are off, the label shows the item's multiplier for every item
            // except the one with itemIndex 1.
            if (!dontUseMultipliers)
                if (item.itemIndex != 1 && multiplierLabel)
                    foreach (ListOfList list in lockItems)
                        foreach (ListItem listItem in list.listItems)
                            if (listItem.lockItem == item)
                            {
                                multiplierLabel.text = listItem.multiplier.ToString();
                                multiplierLabel.transform.parent.gameObject.SetActive(true);
                            }
        }
    }

    public void ClearLockItem()
    {
        if (currentLockItem != null)
        {
            // Unsubscribing here stops a later video from unlocking an item that is no longer
            // current.
            AdMob.OnRewardedVideoShown -= currentLockItem.Unlock;
            currentLockItem = null;
        }
    }

    /// <summary>
    /// isClear chooses which AdMob event delivers the video result to the item:
    /// OnRewardedVideoShown_Clear when true, OnRewardedVideoShown otherwise.
    /// </summary>
    public void SetTimeBasedItem(TimeBasedItem item, bool isClear = true)
    {
        currentTimeBasedItem = item;

        if (!isClear) AdMob.OnRewardedVideoShown += currentTimeBasedItem.OnVideoShown;
        else AdMob.OnRewardedVideoShown_Clear += currentTimeBasedItem.OnVideoShown;
    }

    void ClearTimeBasedItem()
    {
        if (currentTimeBasedItem != null)
        {
            AdMob.OnRewardedVideoShown -= currentTimeBasedItem.OnVideoShown;
            // The handler is removed from both events, since which one it was added to is not
            // recorded.
            AdMob.OnRewardedVideoShown_Clear -= currentTimeBasedItem.OnVideoShown;
            currentTimeBasedItem = null;
        }
    }

    public void ShowVideoBanner()
    {
        if (AdMob.Instance)
            AdMob.Instance.ShowVideoBanner();
        else
            Debug.Log("Video Show");
    }

    void CheckForVideoRewardIncrease()
    {
        int inc = 0;

        int rounder = 100;
        if (startVideoRewardAmount < rounder)
            rounder = rounder / 10;

        // inc stays 0, so the amount is reset to its starting value and both labels are refreshed.
        videoRewardAmount = startVideoRewardAmount + inc;
        UpdateRewardLabel();
        UpdateRewardLabelFree();
    }

    void UpdateRewardLabel(int value = -1)
    {
        // A value of -1 means show the current field value; any other value is shown as given.
        if (value == -1)
        {
            rewardAmountLabel.text = "+" + videoRewardAmount;
        }
        else
        {
            rewardAmountLabel.text = "+" + value;
        }
    }

    void UpdateRewardLabelFree(int value = -1)
    {
        if (value == -1)
        {
            rewardAmountLabelFree.text = "+" + freeRewardAmount;
        }
        else
        {
            rewardAmountLabelFree.text = "+" + value;
        }
    }

    public void UpdateLockUI(TypeOfLock typeLock, bool flag)
    {
        // flag is the item's availability, so the overlay is active while the item is locked.
        if (typeLock == TypeOfLock.Simple) simpleLockUI.SetActive(!flag);
        else if (typeLock == TypeOfLock.Shop) shopLockUI.SetActive(!flag);
    }

    public void CloseLockUI(TypeOfLock typeLock)
    {
        if (typeLock == TypeOfLock.Simple)
        {
            if (simpleLockUI != null)
                simpleLockUI.SetActive(false);
        }
        else if (typeLock == TypeOfLock.Shop)
        {
            if (shopLockUI != null)
                shopLockUI.SetActive(false);
        }

        // The multiplier label is hidden whichever lock type is closed.
        if (multiplierLabel)
            multiplierLabel.transform.parent.gameObject.SetActive(false);
    }

    //SimpleLock UI

    public void ShowSimpleLockDialog()
    {
        simpleLockDialogUI.SetActive(true);

        if (MegaDraw.MainController.Instance != null)
            MegaDraw.MainController.Instance.ChangeState(MegaDraw.MainController_State.Pause);
    }
    public void CloseSimpleLockDialog()
    {
        simpleLockDialogUI.SetActive(false);

        // Local-lock items are released when the dialog closes, while a global-lock item stays
        // current with its Unlock subscription.
        if (currentLockItem != null)
            if (!currentLockItem.useGlobalLock)
                ClearLockItem();

        if (MegaDraw.MainController.Instance != null)
            MegaDraw.MainController.Instance.ChangeState(MegaDraw.MainController_State.Game);
    }
    public void SimpleLockDialogYes()
    {
        ClearTimeBasedItem();
        ShowVideoBanner();
    }

    //ShopLock UI
    public void ShowShopLockDialog()
    {
        if (MegaDraw.MainController.Instance != null)
            MegaDraw.MainController.Instance.ChangeState(MegaDraw.MainController_State.Pause);

        // No dialog is opened here. With enough currency the item is bought at once; otherwise the
        // deny sound plays. currentLockItem must already be set, as ShowLockDialog does.
        if (!CanBuy(currentLockItem.price))
        {
            CloseShopLockDialog();
            PlayDeny();
        }
        else
        {
            ShopLockDialogYes();
            PlaySound(addRewardSound);
        }
    }
    public void CloseShopLockDialog()
    {
        shopLockDialogUI.SetActive(false);
        noMoneyDialogUI.SetActive(false);

        if (MegaDraw.MainController.Instance != null)
            MegaDraw.MainController.Instance.ChangeState(MegaDraw.MainController_State.Game);
    }
    public void ShopLockDialogYes()
    {
        // Checked again because this public method can also be called on its own.
        if (CanBuy(currentLockItem.price))
        {
            CloseShopLockDialog();

            currentLockItem.Buy();

            // Resets the video reward amount and its labels after the purchase.
            CheckForVideoRewardIncrease();

            PlaySound(successSound);
        }
        else PlaySound(denySound);
    }

    //Reward UI

    public void ShowRewardDialog(TypeOfReward rewardType, bool changeRewardTypeOnly = false)
    {
        currentRewardType = rewardType;

        // With changeRewardTypeOnly set, only the type that RewardDialogYes reads later changes,
        // and no dialog opens.
        if (!changeRewardTypeOnly)
        {
            if (rewardType == TypeOfReward.Free)
            {
                UpdateRewardLabelFree(freeRewardAmount);
                rewardDialogUIFree.SetActive(true);
            }
            else if (rewardType == TypeOfReward.Video)
            {
                UpdateRewardLabel(videoRewardAmount);
                rewardDialogUI.SetActive(true);
            }

            if (MegaDraw.MainController.Instance != null)
                MegaDraw.MainController.Instance.ChangeState(MegaDraw.MainController_State.Pause);
        }
    }

    public void CloseRewardDialog()
    {
        ClearTimeBasedItem();
        AdMob.OnRewardedVideoShown -= PlayAddRewardSound;
        rewardDialogUI.SetActive(false);
        rewardDialogUIFree.SetActive(false);
        if (MegaDraw.MainController.Instance != null)
            MegaDraw.MainController.Instance.ChangeState(MegaDraw.MainController_State.Game);
    }

    public void RewardDialogYesInspector()
    {
        RewardDialogYes(true);
    }

    public void RewardDialogYes(bool useSoundOnVideoShown = true)
    {
        // The current item is cleared so that the coming video does not also trigger its Unlock.
        // The Free path restores it afterwards; the Video path leaves it cleared.
        LockItem lItem = currentLockItem;
        ClearLockItem();

        if (currentRewardType == TypeOfReward.Video)
        {
            if (useSoundOnVideoShown)
                AdMob.OnRewardedVideoShown += PlayAddRewardSound;
            ShowVideoBanner();
        }
        else if (currentRewardType == TypeOfReward.Free)
        {
            // The Free path needs a time-based item set through SetTimeBasedItem, because its
            // handler is called directly, with no video.
            currentTimeBasedItem.OnVideoShown();

            CloseRewardDialog();

            if (useSoundOnVideoShown)
                PlayAddRewardSound();

            currentLockItem = lItem;
        }
    }

    public void PlaySound(AudioClip clip)
    {
        aSource.PlayOneShot(clip);
    }

    public void PlayDeny()
    {
        PlaySound(denySound);
    }
    /// <summary>
    /// Each of these sound handlers unsubscribes itself, so one subscription plays its sound for
    /// one video only.
    /// </summary>
    public void PlaySuccess()
    {
        PlaySound(successSound);
        AdMob.OnRewardedVideoShown -= PlaySuccess;
    }
    public void PlayAddRewardSound()
    {
        PlaySound(addRewardSound);
        AdMob.OnRewardedVideoShown -= PlayAddRewardSound;
    }

    /// <summary>
    /// Shared static buffers that every call overwrites.
    /// </summary>
    static string result = string.Empty;
    static int secs = 0, mins = 0, hours = 0;
    public static string SecondsToTime(float seconds)
    {
        // Example: 3725 gives hours 1 and mins 62 - 60 = 2, so the result is "1h:02m"; 125 gives
        // "2m:05s". Exactly 3600 falls to the minutes branch and gives "60m:00s".
        if (seconds > 3600)
        {
            hours = (int)seconds / 3600;
            mins = ((int)seconds / 60) - (hours * 60);
            result = string.Format("{0:0}h:{1:00}m", hours, mins);
        }
        else
        {
            secs = (int)seconds % 60;
            mins = (int)seconds / 60;
            result = string.Format("{0:0}m:{1:00}s", mins, secs);
        }
        return result;
    }

    public int AddCurrency(int value, bool isAddAchievement = true)
    {
        // Listeners are told before the balance changes, so they still read the old currency.
        if (OnCurrencyChange != null)
            OnCurrencyChange(value);

        // The label moves at least 100 per second, or at the size of the change, so a change of
        // 100 or more takes about one second to show unless UpdateCurrencyUI raises the speed.
        currencyUpdateSpeed = Mathf.Max(100, Mathf.Abs(value));

        currency += value;

        SaveCurrency();

        // Spending passes a negative value, which never counts toward the collect-money
        // achievement.
        if (isAddAchievement && value > 0 && AchieveManager.Instance != null)
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.CollectMoney, value);

        return value;
    }

    public int GetItemRewardMultiplierByIndex(int itemIndex)
    {
        // Fractional multipliers are truncated, so 1.25 comes back as 1. itemIndex here is a
        // position in the array, not LockItem.itemIndex.
        return (int)itemsRewardMultiplier[itemIndex];
    }

    public bool CanBuy(int price)
    {
        if (currency >= price)
            return true;

        return false;
    }

    void UpdateCurrencyUI()
    {
        if (showedCurrencyValue != currency)
        {
            // Large gaps switch the speed to 10000 per second. Example: adding 2000 first sets the
            // speed to 2000, then this raises it to 10000, so the label catches up in 0.2 seconds.
            // The speed stays raised until the next AddCurrency.
            if (Math.Abs(showedCurrencyValue - currency) >= 1000)
            {
                currencyUpdateSpeed = 10000;
            }

            showedCurrencyValue = Mathf.MoveTowards(showedCurrencyValue, currency, RealTime.deltaTime * currencyUpdateSpeed);
            currencyLabel.text = ((int)showedCurrencyValue).ToString();
        }
    }

    public void SaveCurrency()
    {
        // Called from every AddCurrency, so the saved balance follows each change.
        PlayerPrefs.SetInt("shopcurrency", currency);
    }
}
