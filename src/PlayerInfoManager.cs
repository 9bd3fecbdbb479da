using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Keeps the local player's account, saved as JSON under the data path; a new player gets the
/// account that the init data describes.
/// </summary>
public class PlayerInfoManager : MonoBehaviour
{
	public static PlayerInfoManager Singleton { get; private set; }

	public AccountProfile AccountProfile { get; private set; }

	/// <summary>Set when the account changed and should be saved.</summary>
	public bool SaveFlag;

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

	void Awake()
	{
		Singleton = this;
		AccountProfile = new AccountProfile();
		if (File.Exists(SavePath))
		{
			AccountProfile.LoadAccountCommonJson(File.ReadAllText(SavePath));
		}
		else
		{
			AccountProfile.CreateDefault();
		}
	}

	public void SaveGameData()
	{
		File.WriteAllText(SavePath, AccountProfile.SaveAccountCommonJson());
	}
}
