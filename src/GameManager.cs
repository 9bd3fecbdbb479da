using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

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
		PVP,
	}

	/// <summary>Flags of where within a step the game is; the town's world map one sends the player on to the map.</summary>
	[Flags]
	public enum EW_GAME_SUBSTEPS
	{
		GAME_DEFAULT = 0,
		GAME_TOWN_WORLDMAP = 1,
	}

	/// <summary>What an item bought through BuyItem or BuyItems is for, for the analytics.</summary>
	public enum EnumBuyItemType
	{
		evolution_material,
	}

	/// <summary>Where in the game the player is asked to rate the app.</summary>
	public enum RateAppPoint
	{
		AT_FUSION,
		AT_EVOLUTION,
	}

	/// <summary>Set when the player has done something worth asking a rating for, at the next point that asks.</summary>
	public static bool _showRateApp;

	/// <summary>1 once the mage class is unlocked (bought on the character selection), else 0; kept in the save data.</summary>
	public static int _mageUnlock;

	public static GameManager Instance { get; private set; }

	/// <summary>The id of the custom game server that answers the game's requests.</summary>
	public string CGSID = "ZenmetorBjEW3CGS_1";

	public EW_GAME_STEPS CurrentStep = EW_GAME_STEPS.GAME_TOWN;
	public EW_GAME_SUBSTEPS CurrentSubStep = EW_GAME_SUBSTEPS.GAME_DEFAULT;
	public EW_GAME_MODE CurrGameMode = EW_GAME_MODE.SINGLE;
	/// <summary>Whether the game is in PvP mode: the PvP screens set the mode, the others set it back.</summary>
	public bool IsPVPMode
	{
		get { return CurrGameMode == EW_GAME_MODE.PVP; }
	}
	/// <summary>What the last battle gave the player, for its summary: items, and "money" for soft currency.</summary>
	public List<ItemInventory> rewardItemList = new List<ItemInventory>();
	public bool GamePaused;
	/// <summary>Set when the currencies changed off the screen that shows them.</summary>
	public bool RefreshHcAndSc;
	/// <summary>Where the last request sent here (an evolution, a purchase) stands; its screen waits while busy.</summary>
	public EnumCGSStatus CGSStatus = EnumCGSStatus.idle;
	/// <summary>The hard currency the last reward taken in cost: the balance before it less the balance after.</summary>
	public int HCDiff;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>The currencies changed off the screens that show them: each such screen redraws them on its next frame.</summary>
	void Update()
	{
		if (RefreshHcAndSc)
		{
			RefreshHcAndSc = false;
			UIStore._refreshHcAndSc = UIStoreGold._refreshHcAndSc = UISoulStore._refreshHcAndSc = CharacterSelector._refreshHcAndSc = true;
			GameObject inventory = UIManager.Instance.GetUI("Inventory");
			if (inventory != null)
			{
				inventory.GetComponent<UIInventory>()._refreshHcAndSc = true;
			}
		}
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
	/// current profile's inventory, after the items it used up ("used_items", the same) leave it. A
	/// saved reward is written to the save data at once.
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
			HCDiff = account.HardCurrency - Convert.ToInt32(reward["hc_current"]);
			account.HardCurrency = Convert.ToInt32(reward["hc_current"]);
		}
		if (reward["sc_current"] != null)
		{
			account.SoftCurrency = Convert.ToInt32(reward["sc_current"]);
		}
		RefreshHcAndSc |= reward["hc_current"] != null || reward["sc_current"] != null;
		if (reward["soul_current"] != null)
		{
			account.CurPlayerProfile.SoulShard = Convert.ToInt32(reward["soul_current"]);
		}
		ArrayList used = reward["used_items"] as ArrayList;
		if (used != null)
		{
			foreach (Hashtable item in used)
			{
				account.CurPlayerProfile._playerInventory.RemoveItem((string)item["prop_id"], Convert.ToInt32(item["count"]));
			}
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

	public void ResetCGSStatus()
	{
		CGSStatus = EnumCGSStatus.idle;
	}

	/// <summary>
	/// Evolves the item at that inventory place (messageType "evolution", op "do_evolution", or
	/// "do_tutorial" for the evolution tutorial's free one): the reply's item ("item") takes the
	/// item's place, after its materials ("used_items") and cost leave the account. CGSStatus is busy
	/// until the reply.
	/// </summary>
	public void EvolveItem(int inventoryPos, bool isTutorial)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "evolution";
		request["op_type"] = isTutorial ? "do_tutorial" : "do_evolution";
		request["inventoryPos"] = inventoryPos;
		ItemInventory item = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory[inventoryPos];
		SendCGS(request, delegate(Hashtable reply)
		{
			ParseCommonReward(reply);
			item.LoadFromJson((Hashtable)reply["item"]);
		});
	}

	/// <summary>Buys amount units of the store row's item (a unit is its row's count), for hard or soft currency as the row asks.</summary>
	public void BuyItem(StoreData storeData, int amount, EnumBuyItemType buyType, string uiType, Action onBought)
	{
		BuyItems(new List<StoreData> { storeData }, new[] { amount }, buyType, uiType, onBought);
	}

	/// <summary>
	/// Buys amounts[i] units of each store row's item in one purchase (messageType "store", op
	/// "buy_items"; rows of 0 units are left out); the items and the currencies left are taken from the
	/// reply, then onBought runs. CGSStatus is busy until the reply.
	/// </summary>
	public void BuyItems(List<StoreData> storeDatas, int[] amounts, EnumBuyItemType buyType, string uiType, Action onBought)
	{
		ArrayList ids = new ArrayList();
		ArrayList counts = new ArrayList();
		for (int i = 0; i < storeDatas.Count; ++i)
		{
			if (amounts[i] > 0)
			{
				ids.Add(storeDatas[i]._id);
				counts.Add(amounts[i]);
			}
		}
		Hashtable request = new Hashtable();
		request["messageType"] = "store";
		request["op_type"] = "buy_items";
		request["ids"] = ids;
		request["amounts"] = counts;
		request["buy_type"] = buyType.ToString();
		request["ui_type"] = uiType;
		SendCGS(request, delegate(Hashtable reply)
		{
			ParseCommonReward(reply);
			if (onBought != null)
			{
				onBought();
			}
		});
	}

	// Sends the request with CGSStatus busy; a success applies the reply and ends result_ok, a
	// refusal shows its error and ends result_error.
	private void SendCGS(Hashtable request, Action<Hashtable> onReply)
	{
		CGSStatus = EnumCGSStatus.busy;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), CGSID, delegate(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
		{
			if (!cgsmm.succeeded)
			{
				CGSStatus = EnumCGSStatus.result_error;
				string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
				if (string.IsNullOrEmpty(errorCode))
				{
					GluonCGSManager.Instance.popupConnectError();
				}
				else
				{
					UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
				}
				return;
			}
			onReply((Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload));
			CGSStatus = EnumCGSStatus.result_ok;
		});
	}

	/// <summary>Tells the player which currency a price is short of, hard before soft, and offers the gold store.</summary>
	public void ShowNotEnoughPopup(Cost cost)
	{
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		bool hcShort = cost._hardCurrency > 0 && cost._hardCurrency > account.HardCurrency;
		GluonCGSManager.Instance.popupNotEnoughMoney(hcShort, "Store");
	}
}
