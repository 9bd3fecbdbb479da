using UnityEngine;

/// <summary>The player's progress toward the store's achievements, kept here on the device.</summary>
public class AndroidAchievementsManager : MonoBehaviour
{
	public static AndroidAchievementsManager Instance { get; private set; }

	public int FriendsProgress { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void AddProgressFriends()
	{
		FriendsProgress++;
	}
}
