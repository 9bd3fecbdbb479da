using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Utils;
using zenmetor.Telbeto;

/// <summary>
/// The game's connection to its server: signs the player in at the start and pumps the SDK every
/// frame, so that replies and notifications arrive.
/// </summary>
public class GluonManager : MonoBehaviour
{
	public const string GAME_ID = "com.zenmetor.ios.app_store.ew3";

	/// <summary>The server environment, from the GAME_ENDPOINT setting (PROD when unset).</summary>
	public static Endpoint CurEndPoint
	{
		get
		{
			string name = Environment.GetEnvironmentVariable("GAME_ENDPOINT");
			return string.IsNullOrEmpty(name) ? Endpoint.PROD : (Endpoint)Enum.Parse(typeof(Endpoint), name);
		}
	}

	public static GluonManager Instance { get; private set; }

	private bool _signingIn;

	/// <summary>The Facebook login the server SDK is given.</summary>
	private readonly BasicFacebook _facebook = new BasicFacebook();

	/// <summary>
	/// The role the character selection is to show, set at sign-in: the last class played, or -1
	/// (the three-role carousel) when none was; NotAvailable once the selection has taken it.
	/// </summary>
	public EnumRole SelectedRole = EnumRole.NotAvailable;

	/// <summary>The player's mail box and friends on the server.</summary>
	public Mailbox Mailbox { get; private set; }
	public FriendManager Friends { get; private set; }

	/// <summary>The signed-in player's id on the server, as leaderboards name their players.</summary>
	public string AccountName
	{
		get { return Gluon.Instance.playerInfo.playerId; }
	}

	/// <summary>The server's clock, in Pacific time as its timestamps are read (TimeUtils.ConvertFromUnixTimestamp); the server runs on this machine.</summary>
	public DateTime serverTime
	{
		get { return TimeUtils.GetPSTDateTime(); }
	}

	void Awake()
	{
		Instance = this;
		Mailbox = new Mailbox();
		Friends = new FriendManager();
	}

	void Start()
	{
		CheckLogin();
	}

	void Update()
	{
		Gluon.Instance.Think();
	}

	/// <summary>Signs in, unless signed in already or on the way.</summary>
	public void CheckLogin()
	{
		if (_signingIn || Gluon.Instance.IsAuthenticated())
		{
			return;
		}
		_signingIn = true;
		Gluon.Instance.InitGluon(GAME_ID, _facebook, null, OnDisconnected, null, CurEndPoint);
		Gluon.Instance.AuthenticatePlayer(OnAuthenticated, 60f);
	}

	/// <summary>
	/// Takes the server's copy of the inventory (UIInventory.ATTR_INVENTORY) in place of the local
	/// one, as after the server refused an item request: an item at the same place and of the same
	/// kind is updated in place. The inventory screen, if open, redraws its list.
	/// </summary>
	public void DownloadInventoryAttributes()
	{
		Gluon.Instance.GetAttributes(Gluon.Instance.playerInfo.playerId, new List<string> { UIInventory.ATTR_INVENTORY }, delegate(GetAttributesMessage message)
		{
			if (!message.succeeded || message.response.attributes.Count == 0)
			{
				return;
			}
			Hashtable record = (Hashtable)EW3Json.jsonDecode(message.response.attributes[0].value);
			PlayerProfile profile = PlayerInfoManager.Singleton.AccountProfile._playerProfiles[Convert.ToInt32(record["class"])];
			List<ItemInventory> inventory = profile._playerInventory._inventory;
			ArrayList items = (ArrayList)record["items"];
			List<ItemInventory> loaded = new List<ItemInventory>();
			for (int pos = 0; pos < items.Count; pos++)
			{
				Hashtable entry = (Hashtable)items[pos];
				ItemInventory item = pos < inventory.Count && inventory[pos]._itemDataId == (string)entry["prop_id"] ? inventory[pos] : new ItemInventory();
				item.LoadFromJson(entry);
				item._inventoryPos = pos;
				loaded.Add(item);
			}
			inventory.Clear();
			inventory.AddRange(loaded);
			if (UIInventory.Instance)
			{
				UIInventory.Instance.RefreshScrollList();
			}
		});
	}

	private void OnAuthenticated(bool success)
	{
		_signingIn = false;
		Debug.Log("sign-in: " + success);
		if (!success)
		{
			return;
		}
		SelectedRole = (EnumRole)PlayerInfoManager.Singleton.AccountProfile.LastUsedRole;
		// The balances are the server's (op "currency" of messageType "player").
		Utils.CustomGameServerMessage("{\"messageType\":\"player\",\"op_type\":\"currency\"}", GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				GameManager.Instance.ParseCommonReward((Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString()), true, null);
			}
		});
		// Signed in: the events kept on the server report their state.
		if (StarterDailyBonusManager.Instance)
		{
			StarterDailyBonusManager.Instance.Init();
		}
		if (TieredSpenderHcManager.Instance)
		{
			TieredSpenderHcManager.Instance.CheckTieredSpenderHcState();
		}
		TournamentManager.Instance.RequestTournaments();
		// The server's copy of the played class's inventory, whose worn items give the gear score.
		if (PlayerInfoManager.Singleton.IsPlayerUsed())
		{
			UIInventory.UploadInventory();
		}
	}

	/// <summary>Tells the server the class the player now plays (op "change_character" of messageType "player", "class").</summary>
	public void ChangeCharacter(int roleID)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "player";
		request["op_type"] = "change_character";
		request["class"] = roleID;
		Utils.CustomGameServerMessage(EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (!cgsmm.succeeded)
			{
				Debug.LogWarning("the server did not take the class change: " + cgsmm.response.description);
			}
		});
	}

	/// <summary>Logs in to Facebook; the callback hears whether it worked.</summary>
	public void LoginFacebook(Action<bool> onLoggedIn)
	{
		_facebook.Login(onLoggedIn);
	}

	public void LogoutFacebook()
	{
		_facebook.Logout();
	}

	private void OnDisconnected(DisconnectReason reason)
	{
		Debug.LogWarning("disconnected: " + reason);
	}
}
