using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The game's state across screens: the step the game is at, the custom game server it talks to, and
/// the rewards the server grants, applied to the player's account.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum EW_GAME_STEPS
	{
		CHARACTER_SELECT,
		GAME_TOWN,
		GAME_BATTLE,
		GAME_BATTLE_END,
	}

	public enum EW_GAME_MODE
	{
		SINGLE,
	}

	/// <summary>Flags of where within a step the game is; the town's world map one sends the player on to the map.</summary>
	[Flags]
	public enum EW_GAME_SUBSTEPS
	{
		GAME_DEFAULT = 0,
		GAME_TOWN_WORLDMAP = 1,
	}

	/// <summary>Where in the game the player is asked to rate the app.</summary>
	public enum RateAppPoint
	{
		AT_FUSION,
		AT_EVOLUTION,
	}

	/// <summary>Set when the player has done something worth asking a rating for, at the next point that asks.</summary>
	public static bool _showRateApp;

	public static GameManager Instance { get; private set; }

	/// <summary>The id of the custom game server that answers the game's requests.</summary>
	public string CGSID = "ZenmetorBjEW3CGS_1";

	public EW_GAME_STEPS CurrentStep = EW_GAME_STEPS.GAME_TOWN;
	public EW_GAME_SUBSTEPS CurrentSubStep = EW_GAME_SUBSTEPS.GAME_DEFAULT;
	public EW_GAME_MODE CurrGameMode = EW_GAME_MODE.SINGLE;
	public bool IsPVPMode;
	public bool GamePaused;
	/// <summary>Set when the currencies changed off the screen that shows them.</summary>
	public bool RefreshHcAndSc;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>The town screen is up: the game is at the town.</summary>
	public void InitTownUI()
	{
		CurrentStep = EW_GAME_STEPS.GAME_TOWN;
	}

	public void ParseCommonReward(Hashtable reward)
	{
		ParseCommonReward(reward, false, null);
	}

	/// <summary>
	/// Applies a server reward to the player's account: the server's new currency totals
	/// ("hc_current", "sc_current", "soul_current") and the items granted ("items": prop_id and count) into the
	/// current profile's inventory. A saved reward is written to the save data at once.
	/// </summary>
	public void ParseCommonReward(Hashtable reward, bool save, string source)
	{
		if (reward == null)
		{
			return;
		}
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		if (reward["hc_current"] != null)
		{
			account.HardCurrency = Convert.ToInt32(reward["hc_current"]);
		}
		if (reward["sc_current"] != null)
		{
			account.SoftCurrency = Convert.ToInt32(reward["sc_current"]);
		}
		if (reward["soul_current"] != null)
		{
			account.CurPlayerProfile.SoulShard = Convert.ToInt32(reward["soul_current"]);
		}
		ArrayList items = reward["items"] as ArrayList;
		if (items != null)
		{
			foreach (Hashtable item in items)
			{
				account.CurPlayerProfile._playerInventory.AddItem((string)item["prop_id"], Convert.ToInt32(item["count"]));
			}
		}
		if (save)
		{
			PlayerInfoManager.Singleton.SaveGameData();
		}
	}

	/// <summary>
	/// Asks the player, once, to rate the app; a yes is kept in the account. Either way the request
	/// to ask is used up.
	/// </summary>
	public void ShowRateApp(RateAppPoint point)
	{
		_showRateApp = false;
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		if (account._haveRate)
		{
			return;
		}
		Debug.Log("rate app asked " + point);
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_RATE_APP"), string.Empty, MB_TYPE.MB_YESNO, delegate(ID_BUTTON button)
		{
			if (button == ID_BUTTON.ID_YES)
			{
				account._haveRate = true;
				PlayerInfoManager.Singleton.SaveGameData();
			}
		});
	}

	/// <summary>
	/// Takes the tournament part of a server reply: "vp" ({tournament id: the player's VP in it})
	/// into the account, and "tournaments" (those the player is in) into TournamentManager. A saved
	/// reply is written to the save data at once.
	/// </summary>
	public void HandleTournamentVp(Hashtable reply, bool save)
	{
		if (reply == null)
		{
			return;
		}
		Hashtable vp = reply["vp"] as Hashtable;
		if (vp != null)
		{
			AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
			foreach (DictionaryEntry entry in vp)
			{
				account._tournamentVp[entry.Key] = Convert.ToInt32(entry.Value);
			}
		}
		ArrayList tournaments = reply["tournaments"] as ArrayList;
		if (tournaments != null)
		{
			TournamentManager.Instance.SetTournaments(tournaments);
		}
		if (save && (vp != null || tournaments != null))
		{
			PlayerInfoManager.Singleton.SaveGameData();
		}
	}
}
