/*
 * Runs the guild overview tab. show fills the name, size, leader, rank, online, VP and GS labels
 * from GuildManager and, on the management tab, the leave, invite, allow-application and
 * buy-member-slot controls. Leave, invite and slot purchase go through GuildManager with this
 * panel as the CGSCallback, and OnCGSSuccess routes each result by its operation name. The
 * allow-application checkbox is sent to the group service through ConnectManager and is reverted
 * from the stored attribute if the server rejects it. A static label reference lets setOnlineCount
 * update the online count while the panel exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

public class UIGuildTotalPanel : MonoBehaviour,CGSCallback
{
	public UILabel _name;
    public UILabel _member;
	public UILabel _leader;
    public UILabel _rank;
	public UILabel _online;
	public UIImageButton _application;
	public UIImageButton _leaveButton;
	public UIImageButton _inviteButton;
	public GameObject _addMemberLimitBtn;
	public UILabel _addMemberLimitPrice;
	public UILabel _addMemberLimitBtnDes;
	public GameObject _chat;
	public GameObject _manager;
	public GameObject _notificationIcon;
	public UILabel _notificationLabel;
	public UICheckbox _allowApplication;
	public BoxCollider _checkboxCollider;
	public UIGuildManagementHandler _managePanel;
	
	/// <summary>
	/// Points at _online between show and OnDestroy so the static setOnlineCount can reach it; at
	/// any other time it is null, and setOnlineCount then does nothing.
	/// </summary>
	private static UILabel _onlineStatic;
	
    public UILabel _vpRank;
    public UILabel _vpText;
    public UILabel _vpAllTimeRank;
	public GameObject _tournament;

    public UILabel _alltimeGs;
    public UILabel _alltimeVp;

	/// <summary>
	/// Kept from the invite input so onInvite can report the invited name once the server confirms
	/// the invite.
	/// </summary>
	private string _invitePlayerName;

	public static void setOnlineCount()
	{
        if (_onlineStatic != null)
		{
			_onlineStatic.text = string.Format(Localization.instance.Get("IDS_GUILD_MEMBER_ONLINE"), GuildManager.Instance.OnlineMemberCount);
		}
	}
	
	void OnDestroy()
	{
		_onlineStatic = null;
	}
	
	public void OnCGSSuccess(CGSMessage msg) {
		if(msg.OP == GluonCGSManager.CGSMessageOP.leave_guild.ToString()){
            onLeave();
        }
        else if(msg.OP == GluonCGSManager.CGSMessageOP.guild_invite.ToString()){
            onInvite();
        }
        else if(msg.OP == GluonCGSManager.CGSMessageOP.promote_guild_member_count.ToString()){
			OnPromoteMemberCountSuccess(msg.Table);
		}
    }
	
    public void OnCGSError(CGSMessage msg) {
        GluonCGSManager.Instance.popupConnectError();
    }

    public void OnCGSLogicError( string opType, int errorCode ){
		// For this operation with code 516, max_size is set to the configured limit and the price
		// to 0, which makes RefreshPromoteGuildMemberCountUI hide the purchase button. The error
		// box is still shown for every logic error.
		if(opType == GluonCGSManager.CGSMessageOP.promote_guild_member_count.ToString() && errorCode == 516)
		{
			int configLimit = (int)DataManager.Instance.CurGlobalConfig.getConfig("guild_member_limit_count");
			GuildManager.Instance.setAttribute("max_size",configLimit);
			GuildManager.Instance.PromotePrice = 0;
			string members = Localization.instance.Get("IDS_GUILD_MEMBER_COUNT");
			_member.text = string.Format(members,GuildManager.Instance.guildSize + "/" + configLimit);
			RefreshPromoteGuildMemberCountUI();
		}
        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox( errorCode.ToString(), null );
    }
    
    private void onLeave()
    {
		KontagentManager.Instance.TrackGuildCommon("GUILD_LEAVE");

		// The guild data is cleared before the UI switches to TownHome and OnNewLeavedGuild runs.
		GuildManager.Instance.clearGuild();
        UIManager.Instance.CloseUI( "Guild" );
        UIManager.Instance.OpenUI( "TownHome" );
		GuildManager.Instance.OnNewLeavedGuild();
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_GUILD_LEAVE_SUCCESS"),
            			Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"),MB_TYPE.MB_OK,null,true);
    }
    
    private void onInvite()
    {        
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_GUILD_INVITE_SEND"),
            			Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"),MB_TYPE.MB_OK,null,true);
        KontagentManager.Instance.TrackGuildInvite( GuildManager.Instance.Name, _invitePlayerName );
    }
    
    public void show()
    {
		string members = Localization.instance.Get("IDS_GUILD_MEMBER_COUNT");
        // max_size is stored as an attribute and cast to int for the "current/max" text, for
        // example 12/30.
        _member.text = string.Format(members,GuildManager.Instance.guildSize + "/" +(int)GuildManager.Instance.getAttribute("max_size")); 
        
		string leader = Localization.instance.Get("IDS_GUILD_LEADER");
        _leader.text = string.Format(leader,GuildManager.Instance.OwnerMember._name);
		
		string guildGs = Localization.instance.Get("IDS_GUILD_RANK_GS");
        _rank.text = string.Format(guildGs, "#" + GuildManager.Instance.LeaderboardRank);
		
		
		// The label is registered here rather than in Start, so setOnlineCount reaches it only
		// after the panel has been shown.
		_onlineStatic = _online;
        _onlineStatic.text = string.Format(Localization.instance.Get("IDS_GUILD_MEMBER_ONLINE"), GuildManager.Instance.OnlineMemberCount);

        _name.text = GuildManager.Instance.Name;

		string vpRankStr = Localization.instance.Get("IDS_GUILD_VP_NUMBER");
        _vpText.text = string.Format(vpRankStr, GuildManager.Instance.CurrentVp);
		
		vpRankStr = Localization.instance.Get("IDS_GUILD_TOURNAMENT_RANK");
        _vpRank.text = string.Format(vpRankStr, "#" + GuildManager.Instance.CurrentVpRank);

		vpRankStr = Localization.instance.Get("IDS_GUILD_VP_LEADERBOARD");
        _vpAllTimeRank.text = string.Format(vpRankStr, "#" + GuildManager.Instance.AllTimeVpRank);

		_alltimeGs.text = Localization.instance.Get("IDS_GUILD") + "GS: " + GuildManager.Instance.TotalGs;
		_alltimeVp.text = Localization.instance.Get("IDS_GUILD") + "VP: " + GuildManager.Instance.TotalVp;

		if(TournamentManager.Instance.GetCurrentTournament(TournamentTypes.Normal) != null)
		    _tournament.SetActive(true);
		else
			_tournament.SetActive(false);

		// Tab 0 of the management panel shows the manager controls and sets them up; any other tab
		// shows chat instead.
		if(_managePanel._tabs[0].SelectedTab==0)
		{
			_chat.SetActive(false);
			_manager.SetActive(true);
			setupManager();
		}
		else
		{
			_chat.SetActive(true);
			_manager.SetActive(false);			
		}
    }
	
	private void setupManager()
	{
		// Shows the stored allow_application attribute.
		_allowApplication.isChecked = (int)GuildManager.Instance.getAttribute("allow_application") == 1;

		// These checks apply only while CheatManager._clientCheck is set. Then the owner of a
		// guild with more than one member cannot leave, and a member below RANKS[1] cannot invite.
		// With the flag unset, both buttons stay enabled.
		if(CheatManager._clientCheck && GuildManager.Instance.OwnerMember == GuildManager.Instance.SelfMember && GuildManager.Instance.guildSize > 1)
			_leaveButton.isEnabled = false;
		else
			_leaveButton.isEnabled = true;

		if(CheatManager._clientCheck && (int)GuildManager.Instance.SelfMember._attrs["role"] < GuildManager.RANKS[1])
			_inviteButton.isEnabled = false;
		else
			_inviteButton.isEnabled = true;	

		RefreshPromoteGuildMemberCountUI();
	}
	/// <summary>
	/// The buy button is shown only while the guild is under the configured limit and a price above
	/// 0 is known. Example: max_size 30, limit 50 and price 100 show "100" with PromoteCount in the
	/// description; max_size 50 or price 0 hides the button.
	/// </summary>
	private void RefreshPromoteGuildMemberCountUI()
	{
		int configLimit = (int)DataManager.Instance.CurGlobalConfig.getConfig("guild_member_limit_count");
		int memberLimit = (int)GuildManager.Instance.getAttribute("max_size");
		
		int priceTCount = GuildManager.Instance.PromotePrice;
		int priceCount = GuildManager.Instance.PromoteCount;
		
		if(memberLimit < configLimit && priceTCount > 0)
		{
			_addMemberLimitPrice.text = priceTCount.ToString();
			_addMemberLimitBtn.SetActive(true);
			
			string price = Localization.instance.Get("IDS_GUILD_BUTTON_ADD_MEM_LIMIT");
			_addMemberLimitBtnDes.text = string.Format(price,priceCount);
		}
		else
		{
			_addMemberLimitBtn.SetActive(false);
		}
	}
	
	void Start ()
	{
		// Starts the online label at 1; show later overwrites it with the count from GuildManager.
		_online.text = string.Format(Localization.instance.Get("IDS_GUILD_MEMBER_ONLINE"), 1);
	}
	
	void Update()
	{
	}
	
    void OnChangeCheckbox()
    {
		// The change is not sent here. ConnectManager runs sendChangeAllow, and its response
		// handler acknowledges the request by the same delegate.
		ConnectManager.Instance.RegisterHandler(sendChangeAllow);
    }
	
	void sendChangeAllow(){
        List<GroupAttribute> attributes = new List<GroupAttribute>();
        // The checkbox state is sent as 1 or 0, matching how setupManager reads the attribute
        // back.
        attributes.Add( new GroupAttribute( "allow_application", _allowApplication.isChecked ? 1 : 0 ));
        zenmetor.Telbeto.Gluon.Instance.SetGroupAttributes( GuildManager.Instance.Name, "clan", 
                            attributes, 
                            OnSendChangeAllow,15 );
	}
	
	void OnSendChangeAllow( SetGroupAttributesMessage msg ){
        if (msg.response.status == 0)
        {
			ConnectManager.Instance.SendACK(sendChangeAllow, true);
            
			// The local attribute is updated only after status 0, so the failure branch can
			// restore the checkbox from it.
			GuildManager.Instance.setAttribute("allow_application", 
				_allowApplication.isChecked ? 1 : 0 );
        }
        else
        {
			ConnectManager.Instance.SendACK(sendChangeAllow, false, "99999", "OnSendChangeAllow");
            GluonCGSManager.Instance.popupConnectError();
            //revert
            _allowApplication.isChecked = (int)GuildManager.Instance.getAttribute("allow_application") == 1 ;
        }
	}
	
    void OnClickApplication()
    {
    }
	
    void OnClickInvite()
    {
		SoundManager.Instance.PlaySoundEffect("button_normal");
		UIMessageBoxManager.Instance.ShowInputBox(string.Empty,
                    Localization.instance.Get("IDS_GUILD_BUTTON_INVITE"), MB_TYPE.MB_INPUT, OnConfirmInvite);
	}
	
	void OnConfirmInvite(ID_BUTTON btn, string text)
	{
		if(btn == ID_BUTTON.ID_OK)
		{
			_invitePlayerName = text;
			GuildManager.Instance.invite( text, this);
		}
	}	
	
    void OnClickLeave()
    {
		SoundManager.Instance.PlaySoundEffect("button_normal");
    	// The owner gets a different confirmation text from other members.
    	string msg = GuildManager.Instance.OwnerMember==GuildManager.Instance.SelfMember?"IDS_GUILD_LEAVE_LEADER":"IDS_GUILD_LEAVE";
        UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get(msg),
            Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"),MB_TYPE.MB_YESNO,
            onConfirmLeave,true);
    }
	
	void onConfirmLeave(ID_BUTTON btn){
		if(btn == ID_BUTTON.ID_YES)
        {
			GuildManager.Instance.leaveGuild(this);
        }
	}
	
	void OnAddMemberUpperLimit ()
	{
		// Hard currency is compared to PromotePrice before asking. If the player is short, the
		// in-app purchase offer is shown instead of the purchase confirmation.
		int pearlCount = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
		int priceCount = GuildManager.Instance.PromotePrice;
		if( pearlCount < priceCount )
		{
			string message = Localization.instance.Get("IDS_HC_NOT_ENOUGH");
			UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty,MB_TYPE.MB_OKCANCEL, 
										HcHotEnoughCallBack, true);
			return;
		}
		
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), string.Empty,MB_TYPE.MB_OKCANCEL, 
										OnPayPromoteMemCount, true);
	}
	
	void OnPayPromoteMemCount (ID_BUTTON buttonID)
	{
		if(buttonID == ID_BUTTON.ID_OK)
		{
			GuildManager.Instance.PromoteMemberCount(this);
		}
	}
	
	/// <summary>
	/// OK opens the in-app purchase shortcut and Cancel shows the insufficient-currency offer
	/// through PluginManager; any other button does nothing.
	/// </summary>
	public void HcHotEnoughCallBack(ID_BUTTON buttonID)
	{
        if (buttonID == ID_BUTTON.ID_OK)
        {
            KontagentManager.Instance.TrackEnterIAP(true);
            UIMessageBoxManager.Instance.ShowShortcutIAP(null);
        }
        else if (buttonID == ID_BUTTON.ID_CANCEL)
        {
            PluginManager.Instance.ShowPlayHaven_InsufficientHC();
        }
	}

	void OnPromoteMemberCountSuccess(Hashtable ht)
	{
		// The price is read before this response can overwrite PromotePrice, so the tracking call
		// below reports the price in effect before the response.
		int priceCount = GuildManager.Instance.PromotePrice;
		// Each key is applied only when present. Numeric fields arrive as doubles and are cast to
		// int, while hc_current goes through Convert.ToInt32.
		if(ht["max_size"] != null)
		{
			int maxMemCount = (int)((double)ht["max_size"]);
			GuildManager.Instance.setAttribute("max_size",maxMemCount);
			string members = Localization.instance.Get("IDS_GUILD_MEMBER_COUNT");
	
			_member.text = string.Format(members,GuildManager.Instance.guildSize + "/" + maxMemCount);
		}
		if(ht["hc_current"] != null)
		{
			PlayerInfoManager.Singleton.AccountProfile.HardCurrency = Convert.ToInt32(ht["hc_current"]);
			GameManager.Instance.RefreshHcAndSc = true;
		}
		if(ht["promote_count"] != null)
			GuildManager.Instance.PromoteCount = (int)((double)ht["promote_count"]);
		if(ht["price"] != null)
			GuildManager.Instance.PromotePrice = (int)((double)ht["price"]);
		
		RefreshPromoteGuildMemberCountUI();
		
		// Status 0 only shows a price-changed notice. Status 1 is tracked, adds the player's
		// nickname to PromoteMembers once, and reports the max_size read after the update above.
		if(ht["status"] != null)
		{
			int st = (int)((double)ht["status"]);
			int memberCount = (int)GuildManager.Instance.getAttribute("max_size");

			if(st == 0)
			{
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.Localize("IDS_PROMOTE_GUILD_MEMBER_COUNT_PRICE_CHANGE"), string.Empty, MB_TYPE.MB_OK);
			}
			else if(st == 1)
			{
				KontagentManager.Instance.TrackECO("HC_SINK", "BuyGuildMember", "0", priceCount);
				string myName = zenmetor.Telbeto.Gluon.Instance.playerInfo.nickName;
				if(!GuildManager.Instance.HasPromoteMemCount(myName))
				{
					GuildManager.Instance.PromoteMembers.Add(myName);
				}
				string message = Localization.instance.Get("IDS_PROMOTE_GUILD_MEMBER_COUNT_NOTIFICATION");
				message = string.Format(message, memberCount);	
				UIMessageBoxManager.Instance.ShowMessageBox(message, Localization.instance.Get("IDS_CONGRATULATION"), MB_TYPE.MB_OK);
			}
		}

	}

}
