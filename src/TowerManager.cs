using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The towers of the survival mode: tower n opens once the player has finished the n-th campaign
/// level of the global config's "unlock_tower_levels"; the town tells of each newly opened tower
/// once. Entering the tower map goes through the server, which tells of each tower its checkpoints
/// (every interval waves), the tower energy an entry costs, and the farthest waves the player and
/// the friends cleared; entering a tower at a checkpoint and the end of a run go through it too.
/// </summary>
public class TowerManager : MonoBehaviour
{
	private const string TIP_SHOWED_KEY = "TowerUnlockTipShowed_";
	private const string TUTORIAL_FINISHED_KEY = "TowerTutorialFinished";

	// A tower as the server last told of it.
	private class TowerInfo
	{
		public int interval = 1;
		public int cost;
		public int best;
		public List<FriendData> friends = new List<FriendData>();
	}

	private readonly Dictionary<string, TowerInfo> _towers = new Dictionary<string, TowerInfo>();
	private Hashtable _savepointReward;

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
			if (cgsmm.succeeded)
			{
				TakeTowerMap(Decode(cgsmm));
			}
			if (OnEnterTowerCGS != null)
			{
				OnEnterTowerCGS(cgsmm.succeeded);
			}
		});
	}

	/// <summary>How many towers the map has (as the server last told).</summary>
	public int TowerCount
	{
		get { return _towers.Count; }
	}

	/// <summary>The waves between the tower's checkpoints.</summary>
	public int GetCheckPointInterval(string towerId)
	{
		return Info(towerId).interval;
	}

	/// <summary>The farthest wave the player has cleared in the tower (0 for none).</summary>
	public int GetFarestPositionIndex(string towerId)
	{
		return Info(towerId).best;
	}

	/// <summary>The tower energy an entry into the tower costs.</summary>
	public int GetTowerCost(string towerId)
	{
		return Info(towerId).cost;
	}

	/// <summary>The friends who cleared a wave in the tower, farthest first (or nearest first when ascending).</summary>
	public List<FriendData> GetFriendFatestPositionDataListInOrder(string towerId, bool ascending)
	{
		List<FriendData> friends = new List<FriendData>(Info(towerId).friends);
		friends.Sort((a, b) => ascending
			? a.towerFarsetPositionForSelectedTower.CompareTo(b.towerFarsetPositionForSelectedTower)
			: b.towerFarsetPositionForSelectedTower.CompareTo(a.towerFarsetPositionForSelectedTower));
		return friends;
	}

	/// <summary>The player's tower energy now (EnergyManager's "tower" counter).</summary>
	public int EnergyPoint
	{
		get
		{
			EnergyManager.EnergyCounter counter = EnergyManager.Instance.GetEnergyCounter("tower");
			return counter == null ? 0 : counter.energy_value;
		}
	}

	public int MaxEnergyPoint
	{
		get
		{
			EnergyManager.EnergyCounter counter = EnergyManager.Instance.GetEnergyCounter("tower");
			return counter == null ? 0 : counter.max_point;
		}
	}

	/// <summary>The seconds until the next point of tower energy fills.</summary>
	public int GetNextUpdateEnergyTimeInSeconds()
	{
		EnergyManager.EnergyCounter counter = EnergyManager.Instance.GetEnergyCounter("tower");
		return counter == null ? 0 : Mathf.Max(0, (int)Math.Ceiling(counter.next_point - counter.timer));
	}

	/// <summary>Asks the server for the energy again.</summary>
	public void UpdateEnergyPoint()
	{
		EnergyManager.Instance.UpdateEnergyStorage();
	}

	/// <summary>Whether the player has marked the survival mode's rules read (kept on this device).</summary>
	public bool IsTowerTutorialFinished()
	{
		return PlayerPrefs.GetInt(TUTORIAL_FINISHED_KEY, 0) == 1;
	}

	public void SetTowerTutorialFinised(bool finished)
	{
		PlayerPrefs.SetInt(TUTORIAL_FINISHED_KEY, finished ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Whether a tower has opened that the player was not told of yet, after a run in the tower up to
	/// the wave; towers open by the campaign levels, so this is any such tower (towerLevel set to it).
	/// </summary>
	public bool IsAnyNewTowerUnlockByTowerWave(string towerId, int wave, ref int towerLevel)
	{
		return IsAnyNewTowerUnlockByLevelName(ref towerLevel);
	}

	/// <summary>What the last run's new checkpoint gave (the server's reward: "items", "hc_current", ...), or null.</summary>
	public Hashtable GetSavepointReward()
	{
		return _savepointReward;
	}

	/// <summary>
	/// Asks the server to enter the tower at the wave (a checkpoint's first), spending tower energy;
	/// the waves it hands out become EndlessLevel's. done hears whether it let the player in (a
	/// refusal's error is shown).
	/// </summary>
	public void EnterTowerLevel(string towerId, int waveIndex, Action<bool> done)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "tower";
		request["op_type"] = "enter_level";
		request["tower_id"] = towerId;
		request["wave_index"] = waveIndex;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				Hashtable reply = Decode(cgsmm);
				EnergyManager.Instance.SetEnergyStorage(reply);
				EndlessLevel.ParseWaveData(reply["waves"]);
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(cgsmm.response.payload));
			}
			done(cgsmm.succeeded);
		});
	}

	/// <summary>
	/// Tells the server a run in the tower ended with the wave the farthest cleared; done hears
	/// whether that reached a new checkpoint, whose reward GetSavepointReward then holds, listed in
	/// GameManager's rewardItemList (false when the server did not take it, whose error is shown).
	/// </summary>
	public void FinishTower(string towerId, int wave, Action<bool> done)
	{
		_savepointReward = null;
		Hashtable request = new Hashtable();
		request["messageType"] = "tower";
		request["op_type"] = "finish";
		request["tower_id"] = towerId;
		request["wave_index"] = wave;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			bool newCheckpoint = false;
			if (cgsmm.succeeded)
			{
				Hashtable reply = Decode(cgsmm);
				TowerInfo info;
				if (_towers.TryGetValue(towerId, out info))
				{
					info.best = Convert.ToInt32(reply["best"]);
				}
				newCheckpoint = (bool)reply["new_checkpoint"];
				_savepointReward = reply["reward"] as Hashtable;
				// What the checkpoint gives, currencies too, is the summary's reward list.
				GameManager.Instance.rewardItemList.Clear();
				if (_savepointReward != null)
				{
					foreach (Hashtable reward in (ArrayList)_savepointReward["rewards"])
					{
						GameManager.Instance.rewardItemList.Add(new ItemInventory { _itemDataId = (string)reward["prop_id"], _amount = Convert.ToInt32(reward["count"]) });
					}
				}
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(cgsmm.response.payload));
			}
			done(newCheckpoint);
		});
	}

	// The tower map's reply: "towers_info" {id: {"interval", "cost", "best", "friends": [{"id", "nickname", "best"}]}} and the energy.
	private void TakeTowerMap(Hashtable reply)
	{
		EnergyManager.Instance.SetEnergyStorage(reply);
		Hashtable infos = reply["towers_info"] as Hashtable;
		if (infos == null)
		{
			return;
		}
		_towers.Clear();
		foreach (DictionaryEntry entry in infos)
		{
			Hashtable data = (Hashtable)entry.Value;
			TowerInfo info = new TowerInfo();
			info.interval = Mathf.Max(1, Convert.ToInt32(data["interval"]));
			info.cost = Convert.ToInt32(data["cost"]);
			info.best = Convert.ToInt32(data["best"]);
			foreach (Hashtable record in (ArrayList)data["friends"])
			{
				FriendData friend = new FriendData();
				friend.playerId = (string)record["id"];
				friend.nickName = (string)record["nickname"];
				friend.towerFarsetPositionForSelectedTower = Convert.ToInt32(record["best"]);
				info.friends.Add(friend);
			}
			_towers[(string)entry.Key] = info;
		}
	}

	// The tower as the server told of it; one it has not told of (the map not entered) reads as a
	// tower of one-wave checkpoints that costs nothing and has no record.
	private TowerInfo Info(string towerId)
	{
		TowerInfo info;
		return towerId != null && _towers.TryGetValue(towerId, out info) ? info : new TowerInfo();
	}

	private static Hashtable Decode(CustomGameServerMessageMessage cgsmm)
	{
		return Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
	}
}
