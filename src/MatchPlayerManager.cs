using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The players of the PvP match, in game order: the local player first, then each matched opponent as
/// its peer joins the match's room. Once the room is full the list is the game's and is frozen until
/// the next Clean.
/// </summary>
public class MatchPlayerManager : MonoBehaviour
{
	public static MatchPlayerManager Instance { get; private set; }

	public List<MatchPlayerProfile> _playersProfile = new List<MatchPlayerProfile>();

	// The matched opponents by player id, as the server described them, until their peers join.
	private readonly Dictionary<string, EWPlayerInfo> _matched = new Dictionary<string, EWPlayerInfo>();

	public bool IsPlayerProfilesFreezed { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Each matched opponent whose peer has joined the room takes its place in the list.</summary>
	public void TakeJoinedPlayers()
	{
		if (IsPlayerProfilesFreezed || PhotonNetwork.room == null)
		{
			return;
		}
		foreach (PhotonPlayer peer in PhotonNetwork.playerList)
		{
			EWPlayerInfo info;
			if (!peer.isLocal && _matched.TryGetValue(peer.userId, out info))
			{
				_matched.Remove(peer.userId);
				_playersProfile.Add(new MatchPlayerProfile(info));
			}
		}
	}

	public void Clean()
	{
		_playersProfile.Clear();
		_matched.Clear();
		IsPlayerProfilesFreezed = false;
	}

	/// <summary>
	/// A new search's players: the local player, and the opponents the server matched ([{"id",
	/// "nickname", "class", "level", "gs", "guild", "equipment": [{"id", "evolution_level"}]}]),
	/// who come into the list as they join.
	/// </summary>
	public void SetMatchedPlayers(ArrayList opponents)
	{
		Clean();
		_playersProfile.Add(new MatchPlayerProfile(LocalPlayer()));
		foreach (Hashtable entry in opponents)
		{
			EWPlayerInfo info = new EWPlayerInfo();
			info._id = (string)entry["id"];
			info.Nickname = (string)entry["nickname"];
			info._class = Convert.ToInt32(entry["class"]);
			info._guildName = (string)entry["guild"];
			info._tablePlayerProfile[info._class]._currentLevel = Convert.ToInt32(entry["level"]);
			info._tablePlayerProfile[info._class]._gearScore = Convert.ToInt32(entry["gs"]);
			foreach (Hashtable piece in (ArrayList)entry["equipment"])
			{
				info._equipIds.Add(new EWPlayerInfo.EquipmentIdx { _id = (string)piece["id"], _evolutionLevel = Convert.ToInt32(piece["evolution_level"]) });
			}
			info.UpdateCurrentClassData();
			info._haveDonwloadedData = true;
			_matched[info._id] = info;
		}
	}

	/// <summary>The room is full: these are the game's players.</summary>
	public void FreezePlayerProfiles()
	{
		IsPlayerProfilesFreezed = true;
	}

	public int GetPlayerCount()
	{
		return _playersProfile.Count;
	}

	/// <summary>The local player's index in the game.</summary>
	public int GetPlayerIndex()
	{
		return _playersProfile.FindIndex(p => p._playerInfo._id == Gluon.Instance.playerInfo.playerId);
	}

	public MatchPlayerProfile GetMatchPlayerProfile(int index)
	{
		return _playersProfile[index];
	}

	// The local player as the match shows it: the account's current class, its levels and gear
	// scores, the equipment it wears, and the player's name and guild.
	private static EWPlayerInfo LocalPlayer()
	{
		EWPlayerInfo info = new EWPlayerInfo();
		info.UpdateTableInfo();
		info._id = Gluon.Instance.playerInfo.playerId;
		info.Nickname = Gluon.Instance.playerInfo.nickName;
		info._guildName = PlayerInfoManager.Singleton.LocalPlayerInfo._guildName;
		foreach (ItemInventory item in PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._equipment)
		{
			info._equipIds.Add(new EWPlayerInfo.EquipmentIdx { _id = item._itemDataId, _evolutionLevel = item._evolutionLevel });
		}
		info._haveDonwloadedData = true;
		return info;
	}
}
