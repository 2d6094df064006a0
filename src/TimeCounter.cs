/*
 * Adds up elapsed time while a counting type is set. Each time the total reaches saveTime, it
 * reports that total to the TimeInGame achievement and starts again from zero. ChangeType discards
 * time that has not been reported yet.
 */
using UnityEngine;

public class TimeCounter : MonoBehaviour
{
	public static TimeCounter Instance;
	public TimeCounterType type = TimeCounterType.None;
	public float saveTime;
	private float curTimer = 0;

	public void ChangeType(TimeCounterType _newType)
	{
		type = _newType;
		curTimer = 0;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if(type == TimeCounterType.None)
		{
			return;
		}

		UpdateTimer();
	}

	private void UpdateTimer()
	{
		curTimer += Time.deltaTime;

		if(curTimer < saveTime)
		{
			return;
		}

		// Without a manager instance the timer keeps growing, and the whole total is reported
		// later.
		if(AchieveManager.Instance == null)
		{
			return;
		}

		switch(type)
		{
			case TimeCounterType.InGameMD:
				AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.TimeInGame, curTimer);
				break;
		}

		curTimer = 0;
	}
}
