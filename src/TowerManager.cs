using UnityEngine;
using System;
using System.Collections;
using zenmetor.Telbeto;

/// <summary>
/// The towers of the survival mode: tower n opens once the player has finished the n-th campaign
/// level of the global config's "unlock_tower_levels"; the town tells of each newly opened tower
/// once. Entering the tower map goes through the server.
/// </summary>
public class TowerManager : MonoBehaviour
{
	private const string TIP_SHOWED_KEY = "TowerUnlockTipShowed_";

	public static TowerManager Instance { get; private set; }

	/// <summary>Hears whether the server let the player into the tower map.</summary>
	public Action<bool> OnEnterTowerCGS;

	void Awake()
	{
		Instance = this;
	}

	private static ArrayList UnlockLevels
	{
		get { return DataManager.Instance.CurGlobalConfig.getConfig("unlock_tower_levels") as ArrayList ?? new ArrayList(); }
	}

	public bool IsTowerUnlocked(int towerLevel)
	{
		ArrayList levels = UnlockLevels;
		return towerLevel >= 0 && towerLevel < levels.Count && LevelManager.Singleton.CheckLevelFinished((string)levels[towerLevel]);
	}

	/// <summary>Whether a tower has opened that the town has not told of yet; towerLevel is set to the first such.</summary>
	public bool IsAnyNewTowerUnlockByLevelName(ref int towerLevel)
	{
		for (int i = 0; i < UnlockLevels.Count; i++)
		{
			if (IsTowerUnlocked(i) && PlayerPrefs.GetInt(TIP_SHOWED_KEY + i, 0) == 0)
			{
				towerLevel = i;
				return true;
			}
		}
		return false;
	}

	public void SetTowerUnlockTipShowed(int towerLevel)
	{
		PlayerPrefs.SetInt(TIP_SHOWED_KEY + towerLevel, 1);
		PlayerPrefs.Save();
	}

	/// <summary>Asks the server to enter the tower map; OnEnterTowerCGS hears the answer.</summary>
	public void EnterTowerMap()
	{
		Utils.CustomGameServerMessage("{\"messageType\":\"tower\",\"op_type\":\"enter_map\"}", GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (OnEnterTowerCGS != null)
			{
				OnEnterTowerCGS(cgsmm.succeeded);
			}
		});
	}
}
