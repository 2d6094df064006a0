/*
 * Keeps one unlockable item's locked state in PlayerPrefs under a key built from itemIndex, and
 * drives either the shared lock overlay owned by RewardedVideoController or the item's own local
 * overlay. The controller assigns itemIndex and calls InitLockItem during its Awake; enabling the
 * object calls it again, and for global-lock items every shown rewarded video runs it once more.
 * Shop items unlock through Buy, which spends currency. Simple items need a count of shown videos:
 * the controller subscribes Unlock to the video event, and Unlock counts down until it reaches
 * zero.
 */
using UnityEngine;

public class LockItem : MonoBehaviour
{
    public TypeOfLock typeLock;
    public bool useGlobalLock = true;
    public bool lockOnStart = false;

    public bool available;

    public delegate void LockItemUnlock();
    public event LockItemUnlock OnLockItemUnlock;

    public delegate void LockItemUnlock_Static();
    public static event LockItemUnlock_Static OnLockItemUnlock_Static;

    public int itemIndex;
    public GameObject localLockUI;

    public RewardedVideoController RVC;

    [HideInInspector]
    public bool isInitialized = false;

    public UILabel priceLabel;
    public int price = 100;

    [Header("UI")]
    public UI2DSprite iconTypeLock;
    public Sprite iconType_Simple;
    public Sprite iconType_Lock;

    [Header("Name")]
    public string categoryName;

    [Header("TypeLock Simple Settings")]
    public int currentCountAds;
    public UILabel currentCountAdsLabelUI;
    public int startCountAds = 1;

    void Awake()
    {
        // A stored 1 means unlocked; a missing key reads as 0, so an item starts locked.
        available = PlayerPrefs.GetInt("lockitem_" + itemIndex, 0) == 1 ? true : false;
    }
    void OnEnable()
    {
        InitLockItem();
        if (useGlobalLock)
            AdMob.OnRewardedVideoShown += InitLockItem;
    }
    void OnDisable()
    {
        RVC.CloseLockUI(typeLock);
        RVC.ClearLockItem();
        if (useGlobalLock)
            AdMob.OnRewardedVideoShown -= InitLockItem;
    }

    /// <summary>
    /// The first call only marks the item as initialized, and applies the lock state only in debug
    /// mode. Later calls register global-lock items as the controller's current item and then lock
    /// or unlock. Calling Unlock on a Simple item here also spends one ad from its count.
    /// </summary>
    public virtual void InitLockItem()
    {
        RVC = RewardedVideoController.Instance;

        available = PlayerPrefs.GetInt("lockitem_" + itemIndex, 0) == 1 ? true : false;

        // Debug mode treats every item as unlocked, whatever value is saved.
        if (RVC.debug)
            available = true;

        //Analytics
        CreateAnalitycsEvent();

        if (isInitialized)
        {
            if (useGlobalLock)
                RVC.SetLockItem(this);

            if (lockOnStart && !available)
                Lock();
            else
                Unlock();
        }
        else
        {
            isInitialized = true;
            if (RVC.debug)
            {
                if (lockOnStart && !available)
                    Lock();
                else
                    Unlock();
            }
        }

        if (typeLock == TypeOfLock.Simple)
        {
            // Simple items show the remaining-ad counter instead of a price, so the price label's
            // parent is hidden.
            priceLabel.transform.parent.gameObject.SetActive(false);
            UpdateCountAdsLabel();
        }
        else
        {
            priceLabel.transform.parent.gameObject.SetActive(true);
            priceLabel.text = price + "";
        }

        if (iconTypeLock != null)
            iconTypeLock.sprite2D = typeLock == TypeOfLock.Simple ? iconType_Simple : iconType_Lock;
    }

    private void UpdateCountAdsLabel()
    {
        if (currentCountAdsLabelUI != null)
        {
            // The remaining count is stored under its own key and falls back to startCountAds when
            // nothing has been saved.
            currentCountAds = PlayerPrefs.GetInt("lockitem_" + itemIndex + "_CountAds", startCountAds);

            // The counter is shown only while the item is locked and at least one ad is
            // configured.
            if (startCountAds >= 1 && !available)
            {
                currentCountAdsLabelUI.transform.parent.gameObject.SetActive(true);
                currentCountAdsLabelUI.text = currentCountAds + "";
            }
            else
            {
                currentCountAdsLabelUI.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    void CreateAnalitycsEvent()
    {
    }

    /// <summary>
    /// flag is the item's availability, so the overlay is shown while the item is locked and hidden
    /// once it is available.
    /// </summary>
    private void UpdateLockUI(bool flag)
    {
        if (useGlobalLock)
        {
            if (RVC != null)
                RVC.UpdateLockUI(typeLock, flag);
        }
        else
        {
            if (localLockUI != null)
                localLockUI.SetActive(!flag);
            else
                Debug.LogWarning("Item's local LockUI not found!");
        }
    }

    /// <summary>
    /// The item is made current first, because the controller's dialogs read the price and the
    /// video subscription from currentLockItem.
    /// </summary>
    public virtual void ShowLockDialog()
    {
        if (RVC != null)
        {
            RVC.SetLockItem(this);
            if (typeLock == TypeOfLock.Simple)
                RVC.ShowSimpleLockDialog();
            else if (typeLock == TypeOfLock.Shop)
                RVC.ShowShopLockDialog();
        }
    }

    /// <summary>
    /// Example with startCountAds 3: the first two calls store 2 and 1 and return early, and the
    /// third stores 0 and unlocks. Shop items skip the count and unlock at once.
    /// </summary>
    public void Unlock()
    {
        if (typeLock == TypeOfLock.Simple)
        {
            currentCountAds--;
            PlayerPrefs.SetInt("lockitem_" + itemIndex + "_CountAds", currentCountAds);

            if (currentCountAds >= 1)
            {
                UpdateCountAdsLabel();
                return;
            }
        }

        available = true;
        PlayerPrefs.SetInt("lockitem_" + itemIndex, 1);
        UpdateLockUI(available);

        // Removes the video subscription added by SetLockItem, so later videos no longer reach
        // this item.
        AdMob.OnRewardedVideoShown -= Unlock;

        if (OnLockItemUnlock != null)
            OnLockItemUnlock();

        if (OnLockItemUnlock_Static != null)
            OnLockItemUnlock_Static();
    }

    public void Lock()
    {
        available = false;
        PlayerPrefs.SetInt("lockitem_" + itemIndex, 0);
        UpdateLockUI(available);
    }

    /// <summary>
    /// The negative amount passed to AddCurrency deducts the price, and CanBuy has already
    /// confirmed the balance covers it.
    /// </summary>
    public virtual void Buy()
    {
        if (RVC.CanBuy(price))
        {
            RVC.AddCurrency(-price);
            Unlock();
        }
    }
}
