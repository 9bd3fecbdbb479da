using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using zenmetor.Telbeto;

/// <summary>
/// Keeps the local player's account, saved as JSON under the data path; a new player gets the
/// account that the init data describes.
/// </summary>
public class PlayerInfoManager : MonoBehaviour
{
	public static PlayerInfoManager Singleton { get; private set; }

	public AccountProfile AccountProfile { get; private set; }

	/// <summary>The same account, by its field's name.</summary>
	public AccountProfile _accountProfile
	{
		get { return AccountProfile; }
	}

	/// <summary>Set when the account changed and should be saved.</summary>
	public bool SaveFlag;

	/// <summary>What the player picked up in the level being played, shown on its summary.</summary>
	public PlayerInventory CombatInventory = new PlayerInventory();

	private readonly EWPlayerInfo _localPlayerInfo = new EWPlayerInfo();

	/// <summary>The local player as others see the player, its class table up to date with the account.</summary>
	public EWPlayerInfo LocalPlayerInfo
	{
		get
		{
			_localPlayerInfo.UpdateTableInfo();
			return _localPlayerInfo;
		}
	}

	private static string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, "account.json"); }
	}

	/// <summary>The save of what the common part leaves out: each class's profile, gear scores, hard currency, tournament VP.</summary>
	private static string ProfilesPath
	{
		get { return Path.Combine(Application.persistentDataPath, "profiles.json"); }
	}

	void Awake()
	{
		Singleton = this;
		AccountProfile = new AccountProfile();
		if (File.Exists(SavePath))
		{
			AccountProfile.LoadAccountCommonJson(File.ReadAllText(SavePath));
			LoadProfiles();
		}
		else
		{
			AccountProfile.CreateDefault();
		}
	}

	public void SaveGameData()
	{
		File.WriteAllText(SavePath, AccountProfile.SaveAccountCommonJson());
		File.WriteAllText(ProfilesPath, SaveProfilesJson());
		SendProfile();
	}

	/// <summary>Saves at once, wherever the game is (the debug keys and the gift deliveries save this way).</summary>
	public void CheatSaveGameData()
	{
		SaveGameData();
	}

	/// <summary>Whether any class of the account has been played.</summary>
	public bool IsPlayerUsed()
	{
		return AccountProfile.LastUsedRole >= 0;
	}

	/// <summary>Makes the class (0 mage, 1 warrior, 2 monk) the one played, and saves; the server's inventory copy is now the class's.</summary>
	public void SelectCharacter(int roleID)
	{
		AccountProfile._curRole = roleID;
		SaveGameData();
		UIInventory.UploadInventory();
	}

	/// <summary>
	/// {"_curRole", "_hardCurrency", "_mageUnlock" (GameManager._mageUnlock), "_playerGS" and
	/// "_playerGSMax" (by class), "_tournamentVp" ({tournament id: VP}), "_profiles" (by class, as
	/// PlayerProfile.SaveTo writes them)}.
	/// </summary>
	private string SaveProfilesJson()
	{
		Hashtable table = new Hashtable();
		table["_curRole"] = AccountProfile._curRole;
		table["_hardCurrency"] = AccountProfile.HardCurrency;
		table["_mageUnlock"] = GameManager._mageUnlock;
		table["_playerGS"] = new ArrayList(AccountProfile._playerGS);
		table["_playerGSMax"] = new ArrayList(AccountProfile._playerGSMax);
		table["_tournamentVp"] = AccountProfile._tournamentVp;
		ArrayList profiles = new ArrayList();
		foreach (PlayerProfile profile in AccountProfile._playerProfiles)
		{
			Hashtable entry = new Hashtable();
			profile.SaveTo(entry);
			profiles.Add(entry);
		}
		table["_profiles"] = profiles;
		return Zenmetor.Utils.EW3Json.jsonEncode(table);
	}

	/// <summary>Reads what SaveProfilesJson wrote; without it (or unreadable) the classes start as a new account's.</summary>
	private void LoadProfiles()
	{
		Hashtable table = File.Exists(ProfilesPath) ? Zenmetor.Utils.EW3Json.jsonDecode(File.ReadAllText(ProfilesPath)) as Hashtable : null;
		if (table == null)
		{
			Debug.LogWarning("no class profiles saved: the classes start anew");
			AccountProfile fresh = new AccountProfile();
			fresh.CreateDefault();
			for (int i = 0; i < AccountProfile._playerProfiles.Length; i++)
			{
				AccountProfile._playerProfiles[i].CopyDataFrom(fresh._playerProfiles[i]);
			}
			return;
		}
		AccountProfile._curRole = Convert.ToInt32(table["_curRole"]);
		AccountProfile.HardCurrency = Convert.ToInt32(table["_hardCurrency"]);
		GameManager._mageUnlock = Convert.ToInt32(table["_mageUnlock"]);
		LoadInts(AccountProfile._playerGS, table["_playerGS"] as ArrayList);
		LoadInts(AccountProfile._playerGSMax, table["_playerGSMax"] as ArrayList);
		AccountProfile._tournamentVp = table["_tournamentVp"] as Hashtable ?? new Hashtable();
		ArrayList profiles = table["_profiles"] as ArrayList ?? new ArrayList();
		for (int i = 0; i < profiles.Count && i < AccountProfile._playerProfiles.Length; i++)
		{
			AccountProfile._playerProfiles[i].LoadFrom((Hashtable)profiles[i]);
		}
	}

	private static void LoadInts(int[] values, ArrayList saved)
	{
		for (int i = 0; saved != null && i < saved.Count && i < values.Length; i++)
		{
			values[i] = Convert.ToInt32(saved[i]);
		}
	}

	/// <summary>
	/// Saves what others see of the player on the server (op "save_profile" of messageType "player":
	/// "classes", each class's [{"level", "gs"}] in class order); only when signed in.
	/// </summary>
	private void SendProfile()
	{
		if (!Gluon.Instance.IsAuthenticated())
		{
			return;
		}
		ArrayList classes = new ArrayList();
		for (int i = 0; i < AccountProfile._playerProfiles.Length; i++)
		{
			Hashtable entry = new Hashtable();
			entry["level"] = AccountProfile._playerProfiles[i].CurrentLevel;
			entry["gs"] = AccountProfile._playerGS[i];
			classes.Add(entry);
		}
		Hashtable request = new Hashtable();
		request["messageType"] = "player";
		request["op_type"] = "save_profile";
		request["classes"] = classes;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (!cgsmm.succeeded)
			{
				Debug.LogWarning("the profile was not saved on the server: " + cgsmm.response.description);
			}
		});
	}

	/// <summary>
	/// Fills the player's info from its attributes (EWPlayerInfo's guild name, last login, and each
	/// class's level and gear score: [{"level", "gs"}] in class order).
	/// </summary>
	public static void InitializePlayerAttributes(EWPlayerInfo info, List<PlayerAttribute> attributes)
	{
		foreach (PlayerAttribute attribute in attributes)
		{
			if (attribute.name == EWPlayerInfo.ATTR_GUILD_NAME)
			{
				info._guildName = attribute.value;
			}
			else if (attribute.name == EWPlayerInfo.ATTR_LOGIN_TIME)
			{
				info._lastLoginTime = TimeUtils.ConvertFromUnixTimestamp(double.Parse(attribute.value, CultureInfo.InvariantCulture));
			}
			else if (attribute.name == EWPlayerInfo.ATTR_PROFILE)
			{
				ArrayList classes = Zenmetor.Utils.EW3Json.jsonDecode(attribute.value) as ArrayList;
				for (int i = 0; classes != null && i < classes.Count && i < info._tablePlayerProfile.Length; i++)
				{
					Hashtable entry = (Hashtable)classes[i];
					info._tablePlayerProfile[i]._currentLevel = Convert.ToInt32(entry["level"]);
					info._tablePlayerProfile[i]._gearScore = Convert.ToInt32(entry["gs"]);
				}
			}
		}
		info.UpdateCurrentClassData();
		info._haveDonwloadedData = true;
	}
}
