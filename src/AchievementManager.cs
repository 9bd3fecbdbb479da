using UnityEngine;

/// <summary>
/// The player's progress toward the platform's achievements (e.g. "EWARRIORS3_ACHIEVE_UPGRADE_A"),
/// counted in the save data; the platform's achievement service, not on this machine, unlocks them.
/// </summary>
public class AchievementManager
{
	private const string KEY_PREFIX = "achievement_";

	private static AchievementManager _instance;

	public static AchievementManager Instance
	{
		get { return _instance ?? (_instance = new AchievementManager()); }
	}

	private bool _initialDataChecked;

	/// <summary>
	/// Asks the platform's achievement service, once, for the player's achievements; the service is
	/// not on this machine, so the request is recorded.
	/// </summary>
	public void CheckInitialData()
	{
		if (_initialDataChecked)
		{
			return;
		}
		_initialDataChecked = true;
		Analytics.Record("Achievements", "load the player's achievements");
	}

	/// <summary>Raises the achievement's progress to value when value is higher (a best so far, such as a wave reached).</summary>
	public void CheckAchievementByValue(string achievementId, int value)
	{
		string key = KEY_PREFIX + achievementId;
		if (value > PlayerPrefs.GetInt(key, 0))
		{
			PlayerPrefs.SetInt(key, value);
		}
	}

	/// <summary>Adds amount to the achievement's progress.</summary>
	public void CheckAchievementByIncrement(string achievementId, int amount)
	{
		string key = KEY_PREFIX + achievementId;
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + amount);
	}
}
