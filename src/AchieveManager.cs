/*
 * Builds the achievements list and reports progress into it. On start it creates one UI entry for
 * each configured regular achievement, plus a daily subset chosen once per calendar day, all under
 * one shared grid. The daily choice and its reset state are stored in PlayerPrefs. Gameplay code
 * reports progress by achievement type through AddLevel or SetLevel, which go to the first entry
 * of that type. Flag-based achievements are recomputed after setup and again whenever a lock item
 * unlocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Links an achievement type to a set of PlayerPrefs flags. Its progress is the number of those
/// keys that hold 1.
/// </summary>
[System.Serializable]
public class ChangeableAchieveSettings
{
	public AchieveManager.TypeAchive _typeAchieve;
	public string[] playerPrefsKeys;
}
public class AchieveManager : MonoBehaviour
{
	public static AchieveManager Instance = null;
	[System.Serializable]
	public class AchieveInfo
	{
		public TypeAchive typeAchive;
		public Sprite icon;
		public float[] levels;
		public int[] rewards;
		public TypeRewardAchieve typeReward;
	}

	public enum TypeRewardAchieve
	{
		Money,
		Cristal,
	}

	public enum TypeAchive
	{
		PaintPixel	  = 0,
		BuySkin		  = 1,
		CompleteOfflineImage = 2,
		TimeInGame	   = 3,
		BuyColor	   = 4,
		CollectMoney	= 5,
		reserved_6	  = 6,
		reserved_7	  = 7,
		reserved_8	  = 8,
		reserved_9	  = 9,
		reserved_10	 = 10,
		reserved_11	 = 11,
		reserved_12	 = 12,
		reserved_13	 = 13,
		reserved_14	 = 14,
		reserved_15	 = 15,
		reserved_16	 = 16,
		reserved_17	 = 17,
		reserved_18	 = 18,
		reserved_19	 = 19,
		reserved_20	 = 20,
		reserved_21	 = 21,
		reserved_22	 = 22,
		reserved_23	 = 23,
		reserved_24	 = 24,
		reserved_25	 = 25,
		reserved_26	 = 26,
		reserved_27	 = 27,
		reserved_28	 = 28,
		reserved_29	 = 29,
	}

	private bool isInit = false;
	[Header("Prefabs")]
	public GameObject achievePrefab;
	public GameObject dailyAchievePrefab;
	[Header("Achievements")]
	public List<AchieveInfo> achieveInfos;
	public Achieve[] achieves;
	[Header("UI")]
	public GameObject achievementsWindow;
	public UIGrid achievesGrid;
	[Header("TypeRewardAchieve")]
	public Sprite spriteMoney;
	public Sprite spriteMoneyOff;
	public Sprite spriteCrystal;
	public Sprite spriteCrystalOff;

	// Daily Achievements
	[Header("Daily Achievements")]
	public int countDailyAchieves;
	public List<AchieveInfo> curDailyAchieveInfos;
	public Achieve[] achieves_Daily;
	// All daily Achievements
	[Header("All Daily Achievements")]
	public List<AchieveInfo> allDailyAchieveInfos;


	[Header("Debug")]
	public bool isDebug = false;

	private DateTime currentDate;
	private int tempInt;
	private bool tempBool;
	/// <summary>
	/// Marks the indexes in allDailyAchieveInfos that are already picked, so one day never gets the
	/// same daily achievement twice.
	/// </summary>
	private bool[] usingDailyAchieves;
	private Achieve tempAchieve;

	public void OpenAchievementsWindow()
	{
		if(!isInit)
		{
			return;
		}
		achievementsWindow.SetActive(true);
	}
	
	/// <summary>
	/// Sets a fixed block of 50 indexed daily keys (0 to 49) to zero. It runs only on a date
	/// change, after the new daily set has been stored.
	/// </summary>
	public void NewDay()
	{
		for(int i = 0; i < 50; i++)
		{
			PlayerPrefs.SetInt("Achieve_Daily_GameHG_DifferentGlasses_" + i, 0);
		}
	}
	public void CloseAchievementsWindow () 
	{
		achievementsWindow.SetActive(false);
	}

	[Header("Changeable Achievements Settings")]
	public ChangeableAchieveSettings[] cas;

	private void Awake()
	{
		Instance = this;
	}
	void Start ()
	{
		StartCoroutine(InitCor());
	}

	private IEnumerator InitCor()
	{
		Init();

		CheckChangeableAchievements();

		yield return null;
	}

	private void OnEnable()
	{
		// Because this is hooked up in OnEnable, unlocks recompute flag-based progress only while
		// the manager is enabled.
		LockItem.OnLockItemUnlock_Static += CheckChangeableAchievements;
	}

	private void OnDisable()
	{
		LockItem.OnLockItemUnlock_Static -= CheckChangeableAchievements;
	}

	private string prefTimeKey = "Current Daily Achieve Date";
	/// <summary>
	/// Picks countDailyAchieves distinct random indexes by rerolling until it gets an unused one.
	/// The retry loop relies on the caller's count check to end. Each pick is saved under its slot
	/// number, and the stored level and reward for its type are cleared.
	/// </summary>
	private void ResetDailyAchievement()
	{
		usingDailyAchieves = new bool[allDailyAchieveInfos.Count];

		for(int i = 0; i < countDailyAchieves; i++)
		{
			do
			{
				tempInt = UnityEngine.Random.Range(0, allDailyAchieveInfos.Count);
			}
			while (usingDailyAchieves[tempInt]);

			PlayerPrefs.SetInt("CurrentDailyAchieveInfosNum_" + i, tempInt);

			// Resets achievement
			PlayerPrefs.SetFloat("achieve_level_" + allDailyAchieveInfos[tempInt].typeAchive.ToString(), 0.0f);
			PlayerPrefs.SetInt("achieve_reward_" + allDailyAchieveInfos[tempInt].typeAchive.ToString(), 0);

			usingDailyAchieves[tempInt] = true;
		}
	}
	private void LoadCurrentDailyAchieveInfos()
	{
		curDailyAchieveInfos = new List<AchieveInfo>();
		usingDailyAchieves = new bool[allDailyAchieveInfos.Count];

		for(int i = 0; i < countDailyAchieves; i++)
		{
			// A missing key reads as index 0. A repeated index is logged and skipped, so the list
			// can come out shorter than countDailyAchieves.
			tempInt = PlayerPrefs.GetInt("CurrentDailyAchieveInfosNum_" + i, 0);

			if (usingDailyAchieves[tempInt])
			{
				Debug.LogError("Daily Achievements is same");
			}
			else
			{
				usingDailyAchieves[tempInt] = true;
				curDailyAchieveInfos.Add(allDailyAchieveInfos[tempInt]);
			}
		}
	}

	private void TryInitDailyAchievements()
	{
		if(allDailyAchieveInfos.Count < countDailyAchieves)
		{
			Debug.LogError("allDailyAchieveInfos.Count < countDailyAchieves");
			return;
		}
		//Check Datetime
		currentDate = System.DateTime.Now;
		long temp;
		DateTime date = System.DateTime.MinValue;
		// Reads the last stored date as ToBinary text. When nothing is saved it falls back to
		// DateTime.MinValue, so the first run always takes the new-day branch.
		temp = Convert.ToInt64(PlayerPrefs.GetString(prefTimeKey, date.ToBinary().ToString()));
		var oldDate = DateTime.FromBinary(temp);
		DebugLog(oldDate.ToShortDateString());

		// IT'S SAME DATE
		if (currentDate.ToShortDateString() == oldDate.ToShortDateString())
		{
			DebugLog("Dates match");

			LoadCurrentDailyAchieveInfos();
		}
		// IT'S NEW DATE
		else
		{
			DebugLog("Dates Not match");

			// The new picks must be written before LoadCurrentDailyAchieveInfos reads them back.
			ResetDailyAchievement();
			LoadCurrentDailyAchieveInfos();
			NewDay();

			PlayerPrefs.SetString(prefTimeKey, currentDate.ToBinary().ToString());
		}

		Init_DailyAchievements();
	}

	private void DebugLog(string log)
	{
	}

	private void Init_DailyAchievements()
	{
		// The array is sized by the loaded list, not by countDailyAchieves, because duplicate
		// picks may have been dropped. Each entry copies as many levels and rewards as its info
		// holds.
		achieves_Daily = new Achieve[curDailyAchieveInfos.Count];
		for(int i = 0; i < achieves_Daily.Length; i++)
		{
			achieves_Daily[i] = Instantiate(dailyAchievePrefab, achievesGrid.transform).GetComponent<Achieve>();
			achieves_Daily[i].type = curDailyAchieveInfos[i].typeAchive;
			achieves_Daily[i].achieveName = LanguageTexts.Instance.GetText("Achievement_" + (int)curDailyAchieveInfos[i].typeAchive);
			achieves_Daily[i].icon.sprite2D = curDailyAchieveInfos[i].icon;
			for(int j = 0; j < curDailyAchieveInfos[i].levels.Length; j++)
			{
				achieves_Daily[i].levels[j] = curDailyAchieveInfos[i].levels[j];
			}
			for(int j = 0; j < curDailyAchieveInfos[i].rewards.Length; j++)
			{
				achieves_Daily[i].rewards[j] = curDailyAchieveInfos[i].rewards[j];
			}
			achieves_Daily[i].typeReward = curDailyAchieveInfos[i].typeReward;
			achieves_Daily[i].Load();
		}
	}

	private void Init()
	{
		// Daily entries are created first and regular ones after, all parented to the same grid.
		TryInitDailyAchievements();

		achieves = new Achieve[achieveInfos.Count];
		for(int i = 0; i < achieves.Length; i++)
		{
			achieves[i] = Instantiate(achievePrefab, achievesGrid.transform).GetComponent<Achieve>();
			achieves[i].type = achieveInfos[i].typeAchive;
			achieves[i].achieveName = LanguageTexts.Instance.GetText("Achievement_" + (int)achieveInfos[i].typeAchive);
			achieves[i].icon.sprite2D = achieveInfos[i].icon;
			// Exactly five thresholds and five rewards are copied, so every item in achieveInfos
			// needs at least five of each.
			for(int j = 0; j < 5; j++)
			{
				achieves[i].levels[j] = achieveInfos[i].levels[j];
			}
			for(int j = 0; j < 5; j++)
			{
				achieves[i].rewards[j] = achieveInfos[i].rewards[j];
			}
			achieves[i].typeReward = achieveInfos[i].typeReward;
			achieves[i].Load();
		}
		
		// OpenAchievementsWindow does nothing until this is set.
		isInit = true;
	}
	/// <summary>
	/// Both overloads forward to the matching entry and ignore types that have no entry.
	/// TimeCounter uses this float form to report seconds.
	/// </summary>
	public void AddLevel(TypeAchive type, float val)
	{
		tempAchieve = GetAchieveWithType(type);
		if (tempAchieve != null)
		{
			tempAchieve.AddLevel(val);
		}
	}

	public void AddLevel(TypeAchive type, int val)
	{
		tempAchieve = GetAchieveWithType(type);
		if(tempAchieve != null)
		{
			tempAchieve.AddLevel(val);
		}
	}

	public void SetLevel(TypeAchive type, int val)
	{
		tempAchieve = GetAchieveWithType(type);
		if(tempAchieve != null)
		{
			tempAchieve.SetLevel(val);
		}
	}

	/// <summary>
	/// Regular achievements are searched before daily ones, so a type found in both only ever
	/// reaches the regular entry. Returns null when neither list has the type.
	/// </summary>
	private Achieve GetAchieveWithType(TypeAchive _type)
	{
		for(int i = 0; i < achieves.Length; i++)
		{	
			if(achieves[i].type == _type)
			{
				return achieves[i];
			}
		}

		for(int i = 0; i < achieves_Daily.Length; i++)
		{	
			if(achieves_Daily[i].type == _type)
			{
				return achieves_Daily[i];
			}
		}

		return null;
	}

	private void CheckChangeableAchievements()
	{
		Achieve achieve;
		int counter = 0;
		int res = 0;
		for(int i = 0; i < cas.Length; i++)
		{
			achieve = GetAchieveWithType(cas[i]._typeAchieve);

			if( achieve == null)
			{
				Debug.LogError("Achieve Not Found");
			}
			else
			{
				counter = cas[i].playerPrefsKeys.Length;
				res = 0;
				for(int j = 0; j < cas[i].playerPrefsKeys.Length; j++)
				{
					if(PlayerPrefs.GetInt(cas[i].playerPrefsKeys[j], 0) == 1)
					{
						res++;
					}
				}
				// Thresholds are 20%, 40%, 60%, 80% and 100% of the key count, truncated, with a
				// floor of 1. For example, 10 keys give 2, 4, 6, 8, 10, and 3 keys give 1, 1, 1,
				// 2, 3. Progress is then set to the number of keys set to 1, and the entry
				// reloads.
				for(int j = 0; j < 5; j++)
				{
					achieve.levels[j] = (int)(counter * 0.2f * (j + 1));
					if(achieve.levels[j] < 1)
					{
						achieve.levels[j] = 1;
					}
				}
				achieve.SetLevel(res);
				achieve.Load();
			}
		}
	}

	/// <summary>
	/// Returns true when any regular or daily entry reports isCanGet. The daily list is scanned
	/// only if no regular entry qualifies.
	/// </summary>
	public bool IsHaveAchieveCanTake()
	{
		tempBool = false;
		
		for(int i = 0; i < achieves.Length; i++)
		{
			if(achieves[i].isCanGet)
			{
				tempBool = true;
				break;
			}
		}
		
		if(!tempBool)
		{
			for(int i = 0; i < achieves_Daily.Length; i++)
			{
				if(achieves_Daily[i].isCanGet)
				{
					tempBool = true;
					break;
				}
			}
		}

		return tempBool;
	}
}
