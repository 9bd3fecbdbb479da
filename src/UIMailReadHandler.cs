/*
 * Fills and runs the mail reading screen. Each time it is enabled, it takes the mailbox's
 * ViewMail, marks it read and lays out the panels for the mail's type. Gift setup records
 * tournament, invite-tracking and currency state in fields that the claim and server callbacks
 * read later. Guild invites, gift claims and friend acceptances are sent to the server. The
 * replies come back through the CGSCallback methods or response delegates, which delete the mail
 * and close the screen on success.
 */
using UnityEngine;
using System.Collections;
using System;
using zenmetor.Telbeto;

public class UIMailReadHandler : MonoBehaviour, CGSCallback
{
	MultiUseMailMessage _mail;
	string _opcode;
	string _senderID;
	string _senderNickname;

    public UILabel _subject;
    public UILabel _sender;
    public UILabel _date;
    public UILabel _content;
    public GameObject _friendButtons;
    public GameObject _systemButtons;
    public GameObject _giftClaimBtn;
	public GameObject _giftDeleteBtn;
    public UISprite _titleIcon;
    public GameObject _guildButtons;
    public UIImageButton _guildYes;
    public UIImageButton _guildNo;
    public UILabel _systemButtonLabel;
    public UIButtonMessage _systemButtonMessage;
    public GameObject _attachment;
    public UIMailAttachItem[] _attachItems;

    /// <summary>
    /// Gift state written by setupGift and read after the server accepts a claim. A non-empty
    /// tournament id switches tracking and the reward save type to their tournament variants.
    /// </summary>
    string _tournamentId = string.Empty;
	string _tempGuildName;
	GIFTTYPE giftType = GIFTTYPE.NONE;
	int inviteCount = 0;
	int inviteLv = 0;
    int _tournamentRank = 0;
    bool _isGuildTournament = false;
    string _source = string.Empty;
    System.Collections.ArrayList _items;
    /// <summary>
    /// Plain and hard currency totals across the attachments. setupItems sums them, and
    /// getAttachment reports them after a claim.
    /// </summary>
    int _totalSc = 0;
    int _totalHc = 0;

	// Use this for initialization
	void Start () {
	
	}

	void OnEnable(){
        if (BackKeyManager.Instance)
        {
            // Registers OnClickBackToMailbox as the back-key action while this screen is open;
            // OnClickBackToMailbox pops it again.
            BackKeyManager.Instance.Push(this, this.gameObject, OnClickBackToMailbox, System.Reflection.MethodInfo.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }

        _mail = GluonManager.Instance.Mailbox.ViewMail;
		if(_mail != null)
		{
			// Marking the mail read here is what lets the list row show its delete button.
			GluonManager.Instance.Mailbox.MarkMailAsRead(_mail);
			string date = Localization.instance.Get("IDS_MAIL_DATE");
			// The localized date format takes year, month and day as arguments 0 to 2.
			_date.text = string.Format(date, _mail.createDate.Year, _mail.createDate.Month, _mail.createDate.Day);
            _titleIcon.spriteName = "mail_common";
            if (_mail.messageType == MultiUseMailMessage.MessageType.FRIEND_INVITE)
			{
				// A friend-invite body carries an opcode, a sender id and a nickname. The id stays
				// in _senderID so the mail can be accepted later.
				Utils.DecodeMailBody(_mail.body, out _opcode, out _senderID, out _senderNickname);
				_sender.text = _senderNickname;
				_attachment.SetActive(false);
				_guildButtons.SetActive(false);
				_systemButtons.SetActive(false);
                _titleIcon.spriteName = "mail_invitefriend";
				if (_opcode == "FriendRequest")
				{
					_subject.text = Localization.instance.Get("IDS_FRIENDS_INVITATION_TITLE");
					date = Localization.instance.Get("IDS_FRIENDS_INVITATION");
					_friendButtons.SetActive(true);
				}
				else if (_opcode == "FriendAccept")
				{
					_subject.text = Localization.instance.Get("IDS_FRIENDS_ACCEPT_TITLE");
					date = Localization.instance.Get("IDS_FRIENDS_ACCEPT");
					_friendButtons.SetActive(false);
				}
				// Both branches reuse date as the content format, with the sender's nickname as
				// argument 0.
				_content.text = string.Format(date, _senderNickname);
			} else
			{
				// Every panel starts hidden, and the setup methods switch on the ones their mail
				// type needs.
				_attachment.SetActive(false);
				_guildButtons.SetActive(false);
				_friendButtons.SetActive(false);
				_systemButtons.SetActive(false);
				MailBody mb = new MailBody(_mail.body);
				switch (_mail.messageType) {
					case MultiUseMailMessage.MessageType.GUILD_JOIN_APPROVE:
						setupGuildJoin (mb, true);
						break;
					case MultiUseMailMessage.MessageType.GUILD_JOIN_REJECT:
						setupGuildJoin (mb, false);
						break;
					case MultiUseMailMessage.MessageType.GUILD_FIRE:
						setupGuildFire (mb);
						break;
					case MultiUseMailMessage.MessageType.GUILD_INVITE:
						setupGuildInvite (mb, _mail);
						break;
					case MultiUseMailMessage.MessageType.SYSTEM_GIFT:
                    // Tournament rewards share the system gift layout; setupGift tells them apart
                    // by the body's t_id.
                    case MultiUseMailMessage.MessageType.TOURNAMENT_GIFT:
						setupGift (mb);
						break;
						
					case MultiUseMailMessage.MessageType.COMMON_MAIL:
						setupCommon(mb);
						break;

					default:
						break;
				}
			}
		}
	}
	
	
	void setupCommon(MailBody mb)
	{	
		// Common mails store localization keys for subject, sender and content rather than the
		// text itself.
		_subject.text = Localization.instance.Get( mb.getValue("subject").ToString() );
		_sender.text = Localization.instance.Get( mb.getValue("sender").ToString() );
		_content.text = Localization.instance.Get( mb.getValue("content").ToString() );
	}
	
	void setupGift(MailBody mb)
	{
		// Reset the invite tracking state and the rewards, since this component is reused for the
		// next mail.
		giftType = GIFTTYPE.NONE;
		inviteCount = 0;
		inviteLv = 0;
		_items = null;
		_totalSc = 0;
		_totalHc = 0;
        _titleIcon.spriteName = "mail_gift";
        object attachments = mb.getValue("attachments");
        // A non-empty attachment list shows the claim button; an empty list shows the delete
        // button instead.
        if (attachments != null)
        {
            _attachment.SetActive(true);
            _items = (System.Collections.ArrayList)attachments;
            setupItems(_items);
            if (((ArrayList)attachments).Count > 0)
            {
                _giftClaimBtn.SetActive(true);
				_giftDeleteBtn.SetActive(false);
            }
            else
            {
                _giftClaimBtn.SetActive(false);
				_giftDeleteBtn.SetActive(true);
            }
        }
        string curLang = Localization.instance.currentLanguage;
		_subject.text = mb.getValue("subject").ToString();
		_sender.text = mb.getValue("from").ToString();
		_content.text = mb.getValue("content").ToString();
		object gift_detail  = mb.getValue("gift_detail");
		// An invite_number entry takes precedence over level. The chosen kind and number go to
		// tracking when the gift is claimed.
		if(gift_detail != null){
			Hashtable point = gift_detail as Hashtable;
			object InviteNumber  = point["invite_number"];
			object minLevel  = point["level"];
			if(InviteNumber!= null){
				giftType = GIFTTYPE.INVITE_COUNT;
                inviteCount = int.Parse(InviteNumber.ToString());
			}else if(minLevel != null){	
				giftType = GIFTTYPE.INVITE_LV;
                inviteLv = int.Parse(minLevel.ToString());
            }
        }
        object objTournamentId = mb.getValue("t_id");
        if (objTournamentId != null)
        {
            _tournamentId = objTournamentId.ToString();
            // Numbers in the decoded body are boxed doubles, so they are unboxed as double before
            // narrowing. Unboxing straight to int would throw an InvalidCastException.
            _tournamentRank = (int)((double)mb.getValue("t_rank"));
            _isGuildTournament = mb.getValue("t_type").ToString() != "player";
        }
        else
        {
            _tournamentId = string.Empty;
        }
        object objSource = mb.getValue("source");
        if (objSource != null)
        {
            // Lowercased so that getAttachment's comparisons match any casing; for example, "PvP"
            // becomes "pvp".
            _source = objSource.ToString().ToLower();
        }
        else
        {
            _source = string.Empty;
        }
		_systemButtons.SetActive(true);
	}
	
	void setupGuildInvite(MailBody mb, MultiUseMailMessage mail){
		_subject.text = Localization.instance.Get("IDS_GUILD_INVITATION_TITLE");
		string name = (string)mb.getValue("name");
		// Kept so that OnCGSSuccess can tell GuildManager which guild was joined.
		_tempGuildName = name;
		_guildButtons.SetActive(true);
		_sender.text = mail.fromPlayerInfo.nickName;
		string body = Localization.instance.Get("IDS_GUILD_INVITE_MAIL");
		_content.text =string.Format( body,name);
        // With this check on, Yes is disabled for players who already have a guild. With it off,
        // Yes keeps whatever enabled state it already had.
        if (CheatManager._clientCheck)
        {
            if (GuildManager.Instance.HasGuild)
            {
                _guildYes.isEnabled = false;
            }
            else
            {
                _guildYes.isEnabled = true;
            }
        }
		_guildNo.isEnabled = true;
	}
	
	void setupGuildFire(MailBody mb){
		string name = (string)mb.getValue("name");
		_sender.text =  name;
		_guildButtons.SetActive(true);
		_content.text =  string.Format(Localization.instance.Get("{0} fired you"), name);
	}
	
	void setupGuildJoin(MailBody mb,bool isAccept){
		string name = (string)mb.getValue("name");
		_sender.text =  name;
		_systemButtons.SetActive(false);
		if(isAccept){
			_content.text = string.Format(Localization.instance.Get("{0} accept you request"),name);
		}else{			
			_content.text = string.Format(Localization.instance.Get("{0} reject you request"), name);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	#region UI Event Handler
	void OnClickBackToMailbox()
	{
        // Pops the entry pushed in OnEnable before closing, so the back key stops targeting this
        // screen.
        if(BackKeyManager.Instance)
            BackKeyManager.Instance.Pop();
		UIManager.Instance.CloseUI("ReadMail_Friend");
	}
	
	/// <summary>
	/// Both buttons are disabled until the server replies; OnCGSError and OnCGSLogicError re-enable
	/// them.
	/// </summary>
	void OnClickAcceptGuild()
	{
        MailBody mb = new MailBody(_mail.body);
		// This component passes itself as the callback, so the reply arrives in OnCGSSuccess or in
		// one of the two error methods.
		GuildManager.Instance.responseGuildInvite(true , mb.getValue("name").ToString(), mb.getValue("id").ToString(), _mail.fromPlayerInfo.playerId, this);
		_guildYes.isEnabled = false;
		_guildNo.isEnabled = false;

	}
	
	void OnClickDeclineGuild()
	{
        KontagentManager.Instance.TrackGuildCommon("GUILD_DECLINED");
		DeleteMail();
	}
	
	void OnClickDelete()
	{
		DeleteMail();
	}
	
	enum GIFTTYPE {
		NONE,
		INVITE_COUNT,
		INVITE_LV,
	}

    #region CGSCallback
    public void OnCGSSuccess(CGSMessage msg)
    {
        // Replies are told apart by their OP string, and any other OP is ignored.
        if (msg.OP == GluonCGSManager.CGSMessageOP.response_guild_invite.ToString())
        {
            // DeleteMail also closes this screen before the success box appears.
            DeleteMail();
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_GUILD_INVITE_SUCCESS"), "", MB_TYPE.MB_OK, null, true);
            GuildManager.Instance.OnNewJoinedGuild(_tempGuildName);
        }
        else if (msg.OP == GluonCGSManager.CGSMessageOP.receive_gift.ToString())
        {
            getAttachment(msg);
            // The claimed mail is dropped through DeleteMessageWithId instead of a delete request,
            // and then the screen closes. The tournament fields are still set at this point
            // because setupGift resets them only for the next gift mail.
            GluonManager.Instance.Mailbox.DeleteMessageWithId(_mail.id);
            OnClickBackToMailbox();
            if(!string.IsNullOrEmpty(_tournamentId))
            {
                KontagentManager.Instance.TrackClaimTournamentReward(_tournamentId, _tournamentRank, _isGuildTournament, _items);    
            }
        }
    }

    public void OnCGSError(CGSMessage msg)
    {
        // Both error paths re-enable the guild buttons so the player can try again.
        GluonCGSManager.Instance.popupConnectError();
        _guildYes.isEnabled = true;
        _guildNo.isEnabled = true;
    }
    
    public void OnCGSLogicError(string opType, int errorCode)
    {
        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode.ToString(), null);
        _guildYes.isEnabled = true;
        _guildNo.isEnabled = true;
    }
    #endregion

    void OnClickAcceptAdd()
    {
        #region accept friend request
        string opcode;
        string sender;
        string nickname;
        Utils.DecodeMailBody(_mail.body, out opcode, out sender, out nickname);
        if (_opcode == "FriendRequest")
        {
            KontagentManager.Instance.TrackFriend("FRIEND_ACCEPT");
            AcceptAndAddFriendRequestWithPlayerID(_senderID);
        }
        #endregion
    }

    void getAttachment(CGSMessage msg)
    {
        string rewardType = string.IsNullOrEmpty(_tournamentId) ? "SYSTEM_GIFT" : "TOURNAMENT_REWARD";
        string saveType = "mail";
        if (!string.IsNullOrEmpty(_tournamentId))
            saveType = "tnmnt";
        // A source overrides the save type. For example, a tournament gift with source "pvp" saves
        // as "tnmntPvP" while rewardType stays TOURNAMENT_REWARD. Unknown sources keep "mail", or
        // "tnmnt" when a tournament id is set.
        if (!string.IsNullOrEmpty(_source))
        {
            if(_source == "pvp")
                saveType = "tnmntPvP";
            else if(_source == "pvpaptag")
                saveType = "pvpTierReward";
            else if (_source == "consumecampaign")
            {
                saveType = "consumecampaign";  
            }
        }
        // Rewards are applied from the server reply. The totals from setupItems drive only the
        // hint and the tracking.
        GameManager.Instance.ParseCommonReward(msg.Table, true, saveType);

        if (_totalSc > 0)
        {
            // Plain currency is the only kind that gets an on-screen hint; hard currency is only
            // tracked.
            UIRewardHint.Instance.EnqueueDisplayItem("money", _totalSc);
            KontagentManager.Instance.TrackECO("SC_SOURCE", null, rewardType, _totalSc);
        }

        if (_totalHc > 0)
        {
            KontagentManager.Instance.TrackECO("HC_SOURCE", null, rewardType, _totalHc);
        }
    }
    void OnClickDecline()
    {
        DeleteMail();
    }

    void DeleteMail()
    {
        // Sends the delete request and leaves the screen at once, without waiting for the reply.
        GluonManager.Instance.Mailbox.RequestDeleteMail(_mail.id);
        OnClickBackToMailbox();
    }

    void AcceptFriendRequestWithPlayerID(string playerID)
    {
        string messageJsonString = "{\"messageType\":\"friend\", " +
                                    "\"op_type\": \"AcceptFriendRequest\", " +
                                    "\"playerid\":\"" + playerID + "\"}";

        Utils.CustomGameServerMessage(messageJsonString, GameManager.Instance.CGSID, OnAcceptFriendResponse);
    }

    void OnAcceptFriendResponse(CustomGameServerMessageMessage cgsmm)
    {
        // Continue is the status treated as success in both friend response handlers.
        if (cgsmm.response.status == CGSStatusCode.Continue)
        {
            DeleteMail();
        }
        else
        {
            string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
            string msgTitle = Localization.instance.Get("IDS_ADD_FRIEND");
            // The error code is appended to the key; for example, code "3" looks up
            // IDS_FRIENDS_MSG_INVITATION_FAIL3.
            string msg = Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_FAIL" + errorCode);
            UIMessageBoxManager.Instance.ShowMessageBox(msg, msgTitle, MB_TYPE.MB_OK, null, true);
        }
    }

	/// <summary>
	/// The registered handler takes no arguments, so the target player id is passed to it through
	/// this field.
	/// </summary>
	private string _playerIDAcceptAndAddFriendRequestWithPlayerID = string.Empty;

    void AcceptAndAddFriendRequestWithPlayerID(string playerID)
    {
		_playerIDAcceptAndAddFriendRequestWithPlayerID = playerID;
        // ConnectManager runs the op handler later. Each outcome of its reply is acknowledged
        // through SendACK for the same handler.
        ConnectManager.Instance.RegisterHandler(AcceptAndAddFriendRequestWithPlayerIDOp, true);
    }

	void AcceptAndAddFriendRequestWithPlayerIDOp()
    {
        string messageJsonString = "{\"messageType\":\"friend\", " +
                                    "\"op_type\": \"AcceptAndAddFriendRequest\", " +
                                    "\"playerid\":\"" + _playerIDAcceptAndAddFriendRequestWithPlayerID + "\"}";

        Utils.CustomGameServerMessage(messageJsonString, GameManager.Instance.CGSID, OnAcceptAndAddFriendResponse);
    }

    void OnAcceptAndAddFriendResponse(CustomGameServerMessageMessage cgsmm)
    {
        if (cgsmm.response.status == CGSStatusCode.Continue)
        {
            ConnectManager.Instance.SendACK(AcceptAndAddFriendRequestWithPlayerIDOp, true);
            DeleteMail();
        }
        else
        {
            string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);

            // If the payload has no error code, the ACK passes false with the fallback code
            // "99999" and no box is shown. If a code is found, the ACK passes true with that code
            // and the error box also appears.
            if (string.IsNullOrEmpty(errorCode))
            {
                ConnectManager.Instance.SendACK(AcceptAndAddFriendRequestWithPlayerIDOp, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
            }
            else
            {
                ConnectManager.Instance.SendACK(AcceptAndAddFriendRequestWithPlayerIDOp, true, errorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, null);
            }
        }
    }

	void OnClickDeleteGiftMail()
	{
		MailBody mb = new MailBody(_mail.body);
		
		// Mails without effective_time are claimed at once. Otherwise server time decides: at or
		// past expire_time the mail is deleted with an overdue notice, before effective_time only
		// a notice is shown, and in between the claim request is sent and answered in
		// OnCGSSuccess.
		if(mb.getValue("effective_time")!=null)
		{
			// Both timestamps are split on dash, space and colon.
			DateTime effectiveTime = TimeUtils.ConvertFromStringWithSplit(mb.getValue("effective_time").ToString(),"- :");
			DateTime expireTime = TimeUtils.ConvertFromStringWithSplit(mb.getValue("expire_time").ToString(),"- :");
			DateTime nowTime = GluonManager.Instance.serverTime;

			if (nowTime >= expireTime) {
				DeleteMail();
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_READMAIL_OVERDUE"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK, null, true);
			} else if (nowTime < effectiveTime) {
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_READMAIL_NOT_EFFECTIVE"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK, null, true);
			} else {
				GluonCGSManager.Instance.getMailAttachment(_mail.id, this);                
                TrackKontagentInviteCode();
			}
		}
		else
		{
			GluonCGSManager.Instance.getMailAttachment(_mail.id, this);
            TrackKontagentInviteCode();
		}
	}

    void TrackKontagentInviteCode()
    {
        // Reads the invite kind and number that setupGift recorded; NONE sends nothing.
        if (giftType == GIFTTYPE.INVITE_COUNT)
        {
            KontagentManager.Instance.TrackGetRewardForInviteCount(inviteCount);
        }
        else if (giftType == GIFTTYPE.INVITE_LV)
        {
            KontagentManager.Instance.TrackGetRewardForInviteLevel(inviteLv);
        }
    }

    void setupItems(System.Collections.ArrayList list)
    {
        _totalSc = 0;
        _totalHc = 0;
        int attachmentIndex = 0;
        int i = 0;
        // The loop runs once per slot plus once per skipped item. Currency totals count only the
        // items reached before every slot is filled or hidden.
        while (attachmentIndex < _attachItems.Length)
        {
            if (i >= list.Count)
            {
                _attachItems[attachmentIndex].gameObject.SetActive(false);
            }
            else
            {
                System.Collections.Hashtable item = (System.Collections.Hashtable)list[i];
                ItemData data = DataManager.Instance.GetItemData(item["prop_id"].ToString());
                if (data._id == "money")
                {
                    _totalSc += (int)((double)item["count"]);
                }
                if (data._id == "hard_currency")
                {
                    _totalHc += (int)((double)item["count"]);
                }
                // Character items for a class other than the current role are skipped. The
                // decrement cancels the increment below, so the next item fills the same slot. For
                // example, with three slots and [money, other-class character, sword], money takes
                // slot 0, the sword takes slot 1 and slot 2 is hidden.
                if (data._type == ItemType.ITEMTYPE_CHARACTER && data._class != PlayerInfoManager.Singleton.AccountProfile._curRole)
                {
                    attachmentIndex--;
                }
                else
                {
                    _attachItems[attachmentIndex].gameObject.SetActive(true);
                    _attachItems[attachmentIndex].setupItem(item["prop_id"].ToString(), (int)((double)item["count"]));
                }
            }
            attachmentIndex++;
            i++;
        }
    }
	#endregion
}
