using UnityEngine;

/// <summary>The skills screen.</summary>
public class UISkillsHandler : MonoBehaviour
{
	/// <summary>The key of the count of skills unlocked since the player last opened the screen.</summary>
	private const string NEW_SKILL_COUNT_KEY = "NewSkillCount";

	public static int GetNewSkillCount()
	{
		return PlayerPrefs.GetInt(NEW_SKILL_COUNT_KEY, 0);
	}
}
