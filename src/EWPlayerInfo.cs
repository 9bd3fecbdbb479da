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

	public string _id;
	public int _class;
	public string _guildName;
	public DateTime _lastLoginTime;
	public bool _haveDonwloadedData;
	public ClassProfile[] _tablePlayerProfile = { new ClassProfile(), new ClassProfile(), new ClassProfile() };

	/// <summary>The level of the class that _class names, as of the last UpdateCurrentClassData.</summary>
	public int CurrentLevel { get; private set; }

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
