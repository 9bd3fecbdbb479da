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

	public static GameManager Instance { get; private set; }

	/// <summary>The id of the custom game server that answers the game's requests.</summary>
	public string CGSID = "ZenmetorBjEW3CGS_1";

	public EW_GAME_STEPS CurrentStep = EW_GAME_STEPS.GAME_TOWN;
	public bool IsPVPMode;

	void Awake()
	{
		Instance = this;
	}

	public void ParseCommonReward(Hashtable reward)
	{
		ParseCommonReward(reward, false, null);
	}

	/// <summary>
	/// Applies a server reward to the player's account: the server's new currency totals
	/// ("hc_current", "sc_current") and the items granted ("items": prop_id and count) into the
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
}
