using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using zenmetor.Telbeto;

public class MultiUseMailMessage : MailMessage
{
    public enum MessageType
    {
        PLAYER_MESSAGE = 2,
        SYSTEM_MESSAGE = 4,
        FRIEND_INVITE = 8,
        GUILD_JOIN_APPROVE = 16,
        GUILD_JOIN_REJECT = 32,
        GUILD_FIRE = 64,
        GUILD_INVITE = 128,
        MAIL_ALL = 256,
        MAIL_UNREAD = 512,
        SYSTEM_GIFT = 1024,
        SYSTEM_OP = 2048,
		COMMON_MAIL = 4096,
        TOURNAMENT_GIFT = 8192,
    }

    public const string TAG_GIFT = "SystemGift";
    public const string TAG_TOURNAMENT = "Tournament";
	public const string TAG_COMMON = "common";
    public const string TAG_SYSTEM_OP = "system_op";
    public const string OP_REMOVE_FROM_GUILD = "leave_guild";
    public const string OP_IAP = "op_iap";
    public static bool _isInit = false;

    public bool _shouldShow = false;
    public MessageType messageType;
	static Dictionary<string,int> _KtRewardDict = new Dictionary<string,int>()
	{
		//	{RewardSourceKey, RewardValue}
#if INDIA_BUILD
		{"CointagAPI", 2500},
		{"FBInvite", 2500},
		{"ShareOnFBTW", 2500},
#else
		{"CointagAPI", 5000},
		{"FBInvite", 5000},
		{"ShareOnFBTW", 5000},
#endif
	};
    static Dictionary<string,int> _KtNoGeneCoinDict = new Dictionary<string,int>()
    {
        //	{RewardSourceKey, RewardValue}
        {"CointagAPI", 2500},
        {"FBInvite", 5000},
        {"ShareOnFBTW", 5000},
    };

	public MultiUseMailMessage(MailMessage mm)
	{
		this.id = mm.id;
		this.body = mm.body;
		this.subject = mm.subject;
        _shouldShow = true;
        if(mm.tags != null && mm.tags.Count > 0)
		    messageType = GetMessageTypeFromTag (mm.tags[0]);
        else
            messageType = MessageType.PLAYER_MESSAGE;
		this.createDate = mm.createDate;
		this.isRead = mm.isRead;
		this.toPlayerInfo = mm.toPlayerInfo;
		this.fromPlayerInfo = mm.fromPlayerInfo;
        if(mm.tags != null && mm.tags.Contains(TAG_TOURNAMENT) && !PlayerPrefs.HasKey(mm.id))
        {
            System.Collections.Hashtable astMessage = (System.Collections.Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(mm.body.ToString());
            if(astMessage.ContainsKey("t_id"))
            {
                bool isGuildTournament = astMessage["t_type"].ToString() != "player";
                KontagentManager.Instance.TrackReceiveTournamentReward(astMessage["t_id"].ToString(), isGuildTournament, (ArrayList)astMessage["attachments"]);
            }
            PlayerPrefs.SetString(mm.id, "1");
            PlayerPrefs.Save();
        }
        if(!_isInit && messageType == MessageType.SYSTEM_OP)
        {
            handleSystemOp();
        }

	}


	public MultiUseMailMessage(string id, PlayerInfo fromPlayerInfo, PlayerInfo toPlayerInfo,string subject, string body,bool isRead,DateTime createDate, List<string> tags)
		:base(id,fromPlayerInfo,toPlayerInfo,subject,body,isRead,createDate,tags)
	{
        if(tags.Count == 0)
            messageType = MessageType.PLAYER_MESSAGE;
        else
		    messageType = GetMessageTypeFromTag(tags[0]);

	}

	static string GROUP_TYPE ="clan";

	void handleSystemOp()
    {
        _shouldShow = false;
        Hashtable table = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(this.body);
        string op = table["op"].ToString();
        switch(op)
		{
			case OP_REMOVE_FROM_GUILD:
			{
                GuildManager.Instance.OnNewLeavedGuild();
                if(UIManager.Instance.CurrentUI == "Guild")
                {
                    UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_REMOVE_FROM_GUILD"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK, null, true);
                    UIManager.Instance.CloseUI("Guild");
                    UIManager.Instance.OpenUI("TownHome", null);
                }
			}
				break;
			default:
                break;
		}
        GluonManager.Instance.Mailbox.RequestDeleteMail(this.id);
    }

	MessageType GetMessageTypeFromTag(string tag)
	{
        MessageType messageType = MessageType.PLAYER_MESSAGE;
		switch(tag)
		{
            case "Server":
				messageType = MessageType.SYSTEM_MESSAGE;
				break;
            case "Friend":
				messageType = MessageType.FRIEND_INVITE;
				break;
            case "gj_approve":
				messageType = MessageType.GUILD_JOIN_APPROVE;
				break;
            case "gj_reject":
				messageType = MessageType.GUILD_JOIN_REJECT;
				break;
            case "g_fire":
				messageType = MessageType.GUILD_FIRE;
				break;
            case "g_invite":
                messageType = MessageType.GUILD_INVITE;
                break;
			case TAG_GIFT:
				messageType = MessageType.SYSTEM_GIFT;
				break;
            case TAG_TOURNAMENT:
                messageType = MessageType.TOURNAMENT_GIFT;
                break;
            case TAG_SYSTEM_OP:
                messageType = MessageType.SYSTEM_OP;
                break;

			default:
                messageType = MessageType.PLAYER_MESSAGE;
				break;
		}
		return messageType;
	}

	public object GetBaseMessage()
	{

		switch(messageType)
		{
			case MessageType.PLAYER_MESSAGE:
				return new MailMessage(id,fromPlayerInfo,toPlayerInfo,subject,body,isRead,createDate,tags);

			case MessageType.SYSTEM_MESSAGE:
				return new MailMessage(id,fromPlayerInfo,toPlayerInfo,subject,body,isRead,createDate,tags);

			case MessageType.FRIEND_INVITE:
				return new ReceivedGroupInvite(id, fromPlayerInfo, body, GROUP_TYPE, createDate);

			default:
				return this;
		}
	}
}
