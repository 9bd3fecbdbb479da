using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// What the game shows of another player, downloaded from the player's attributes: guild, last login
/// and each class's level and gear score.
/// </summary>
public class EWPlayerInfo
{
	public const string ATTR_GUILD_NAME = "guildName";
	public const string ATTR_LOGIN_TIME = "loginTime";
	public const string ATTR_PROFILE = "playerProfile";

	[Serializable]
	public class ClassProfile
	{
		public int _currentLevel = 1;
		public int _gearScore;
	}

	/// <summary>A piece of equipment the player wears: the item and its evolution.</summary>
	public class EquipmentIdx
	{
		public string _id;
		public int _evolutionLevel;
	}

	public string _id;
	public string Nickname;
	/// <summary>The equipment its hero wears.</summary>
	public List<EquipmentIdx> _equipIds = new List<EquipmentIdx>();
	public int _class;
	public string _guildName;
	public DateTime _lastLoginTime;
	public bool _haveDonwloadedData;
	public ClassProfile[] _tablePlayerProfile = { new ClassProfile(), new ClassProfile(), new ClassProfile() };

	/// <summary>The level of the class that _class names, as of the last UpdateCurrentClassData.</summary>
	public int CurrentLevel { get; private set; }

	/// <summary>
	/// The lines of the player's card in the PvP summary: name, class, level, gear score, guild,
	/// then the name of each piece of equipment.
	/// </summary>
	public static List<string> GetPlayerInformationForPVP(EWPlayerInfo info)
	{
		List<string> lines = new List<string>();
		lines.Add(info.Nickname);
		lines.Add(EW_CONST.ROLE_NAMES[info._class]);
		lines.Add(string.Format(Localization.instance.Get("IDS_PVP_INFO_LEVEL"), info._tablePlayerProfile[info._class]._currentLevel));
		lines.Add(string.Format(Localization.instance.Get("IDS_PVP_INFO_GS"), info.GetGearScore(info._class)));
		lines.Add(string.Format(Localization.instance.Get("IDS_PVP_INFO_GUILD"), info._guildName));
		foreach (EquipmentIdx equipment in info._equipIds)
		{
			ItemData itemData = DataManager.Instance.GetItemData(equipment._id);
			lines.Add(itemData != null ? Localization.instance.Get(itemData._nameIds) : equipment._id);
		}
		return lines;
	}

	public int GetGearScore(int playerClass)
	{
		return _tablePlayerProfile[playerClass]._gearScore;
	}

	public void UpdateCurrentClassData()
	{
		CurrentLevel = _tablePlayerProfile[_class]._currentLevel;
	}

	/// <summary>The gear scores of all its classes together.</summary>
	public int GetTotalGS()
	{
		int total = 0;
		foreach (ClassProfile profile in _tablePlayerProfile)
		{
			total += profile._gearScore;
		}
		return total;
	}

	/// <summary>For the local player: takes each class's level and gear score from the account as it is now.</summary>
	public void UpdateTableInfo()
	{
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		for (int i = 0; i < _tablePlayerProfile.Length; i++)
		{
			_tablePlayerProfile[i]._currentLevel = account._playerProfiles[i].CurrentLevel;
			_tablePlayerProfile[i]._gearScore = account._playerGS[i];
		}
		_class = account._curRole;
		UpdateCurrentClassData();
	}

	/// <summary>Downloads the player's attributes; _haveDonwloadedData turns true when they are in.</summary>
	public void GetSelfInformation()
	{
		Gluon.Instance.GetAttributes(_id, new List<string> { ATTR_GUILD_NAME, ATTR_LOGIN_TIME, ATTR_PROFILE }, OnAttributes);
	}

	private void OnAttributes(GetAttributesMessage message)
	{
		if (!message.succeeded)
		{
			return;
		}
		foreach (PlayerAttribute attribute in message.response.attributes)
		{
			string value = attribute.value;
			if (attribute.name == ATTR_GUILD_NAME)
			{
				_guildName = value;
			}
			else if (attribute.name == ATTR_LOGIN_TIME)
			{
				_lastLoginTime = TimeUtils.ConvertFromUnixTimestamp(double.Parse(value));
			}
			else if (attribute.name == ATTR_PROFILE)
			{
				ArrayList classes = Zenmetor.Utils.EW3Json.jsonDecode(value) as ArrayList;
				for (int i = 0; classes != null && i < classes.Count && i < _tablePlayerProfile.Length; i++)
				{
					Hashtable entry = (Hashtable)classes[i];
					_tablePlayerProfile[i]._currentLevel = Convert.ToInt32(entry["level"]);
					_tablePlayerProfile[i]._gearScore = Convert.ToInt32(entry["gs"]);
				}
			}
		}
		UpdateCurrentClassData();
		_haveDonwloadedData = true;
	}
}
