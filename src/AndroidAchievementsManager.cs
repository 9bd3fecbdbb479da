using UnityEngine;

/// <summary>The player's progress toward the store's achievements, kept here on the device.</summary>
public class AndroidAchievementsManager : MonoBehaviour
{
	public static AndroidAchievementsManager Instance { get; private set; }

	public int FriendsProgress { get; private set; }

	/// <summary>The fusions made, toward the fusion achievements.</summary>
	public int FusionCount { get; private set; }

	/// <summary>The soft currency (coins) earned, toward the coin achievements.</summary>
	public int CoinsProgress { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void AddProgressFriends()
	{
		FriendsProgress++;
	}

	public void UpdateFusionCount()
	{
		FusionCount++;
	}

	/// <summary>The evolutions made, toward the evolution achievements.</summary>
	public int EvolutionCount { get; private set; }

	public void UpdateEvolutionCount()
	{
		EvolutionCount++;
	}

	/// <summary>Adds the coins gained; a loss earns nothing.</summary>
	public void UpdateCoinsAchievements(int gain)
	{
		if (gain > 0)
		{
			CoinsProgress += gain;
		}
	}
}
