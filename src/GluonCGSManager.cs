using UnityEngine;
using System.Collections;
using zenmetor.Telbeto;

/// <summary>
/// Sends the custom game server requests whose outcome a CGSCallback hears: success with the reply,
/// a game error with its code, or no usable reply.
/// </summary>
public class GluonCGSManager : MonoBehaviour
{
	public enum CGSMessageOP
	{
		receive_gift,
		response_guild_invite,
		get_guild_info,
		guild_invite,
		leave_guild,
		promote_guild_member_count,
		change_guild_member_rank,
		fire_guild_member,
		gacha,
		buy_event_gacha,
		gacha_info,
	}

	public static GluonCGSManager Instance { get; private set; }

	/// <summary>The token the server gave the raid boss battle under way; its end is signed with it.</summary>
	public string BattleToken;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Claims the attachments of a mail.</summary>
	public void getMailAttachment(string mailId, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["mail_id"] = mailId;
		Send("mail", CGSMessageOP.receive_gift, request, callback);
	}

	public void Send(string messageType, CGSMessageOP op, Hashtable request, CGSCallback callback)
	{
		request["messageType"] = messageType;
		request["op_type"] = op.ToString();
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				callback.OnCGSSuccess(new CGSMessage(op.ToString(), Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload) as Hashtable));
				return;
			}
			string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
			if (string.IsNullOrEmpty(errorCode))
			{
				callback.OnCGSError(new CGSMessage(op.ToString(), null));
			}
			else
			{
				callback.OnCGSLogicError(op.ToString(), int.Parse(errorCode));
			}
		});
	}

	public void popupConnectError()
	{
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_NETWORK_ERROR"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK);
	}

	/// <summary>
	/// Tells the player that the hard (or soft) currency is too little; OK opens the gold store on that
	/// currency's page. source names the screen for the analytics.
	/// </summary>
	public void popupNotEnoughMoney(bool isHc, string source)
	{
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get(isHc ? "IDS_HC_NOT_ENOUGH" : "IDS_SC_NOT_ENOUGH_TIP"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OKCANCEL, delegate(ID_BUTTON button)
		{
			if (button == ID_BUTTON.ID_OK)
			{
				KontagentManager.Instance.TrackNAV("ENTERED_IAP_SCREEN", "NotEnough", source);
				UIMessageBoxManager.Instance.ShowShortcutIAP(null, isHc);
			}
		});
	}

	/// <summary>
	/// Draws from the gacha for the current class: count 1 or 10, or -1 for as many as its tokens held
	/// allow (10 at most), paid as costType says (2 tokens, 4 hard currency).
	/// </summary>
	public void gacha(CGSCallback callback, int count, int costType, string gachaId)
	{
		Hashtable request = new Hashtable();
		request["class"] = PlayerInfoManager.Singleton.AccountProfile._curRole;
		request["gacha_id"] = gachaId;
		request["count"] = count;
		request["gacha_type"] = costType;
		Send("gacha", CGSMessageOP.gacha, request, new GachaReply(callback));
	}

	/// <summary>Buys the gacha event's offer on the gacha, for the current class: its draws, for its price.</summary>
	public void gachaWithActivity(CGSCallback callback, string gachaId, string eventId)
	{
		Hashtable request = new Hashtable();
		request["class"] = PlayerInfoManager.Singleton.AccountProfile._curRole;
		request["gacha_id"] = gachaId;
		request["event_id"] = eventId;
		Send("gacha", CGSMessageOP.buy_event_gacha, request, new GachaReply(callback));
	}

	/// <summary>The player's gacha state ("gacha_info": the first-of-the-day prices used, the draws made) and tokens.</summary>
	public void gachaInfo(CGSCallback callback)
	{
		Send("gacha", CGSMessageOP.gacha_info, new Hashtable(), new GachaReply(callback));
	}

	// A gacha reply carries the tokens held ("tokens": {token id: count}); the profile takes them
	// before the caller hears of the reply.
	private class GachaReply : CGSCallback
	{
		private readonly CGSCallback _callback;

		public GachaReply(CGSCallback callback)
		{
			_callback = callback;
		}

		public void OnCGSSuccess(CGSMessage msg)
		{
			Hashtable tokens = msg.Table["tokens"] as Hashtable;
			if (tokens != null)
			{
				PlayerProfile profile = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile;
				foreach (DictionaryEntry token in tokens)
				{
					profile._gachaTokens[(string)token.Key] = System.Convert.ToInt32(token.Value);
				}
			}
			_callback.OnCGSSuccess(msg);
		}

		public void OnCGSError(CGSMessage msg)
		{
			_callback.OnCGSError(msg);
		}

		public void OnCGSLogicError(string opType, int errorCode)
		{
			_callback.OnCGSLogicError(opType, errorCode);
		}
	}
}
