/*
 * Shows a popup of actions on one selected guild member and carries them out. setup fills it for a
 * UIGuildMemberItem and enables each button from GuildManager rank checks and the friend list. The
 * click handlers then act on the stored _memberItem through GuildManager, the friend service, a
 * player-attribute request or the chat UI. The popup slides in and out through _tween, and
 * OnFinishTween deactivates it only after a hide. Because the popup is passed as the CGSCallback
 * to fireMember, a success removes the fired member from the panel.
 */
using UnityEngine;

public class UIGuildMemberPopup : MonoBehaviour,CGSCallback
{
	public UIImageButton _upBtn;
	public UIImageButton _downBtn;
	public UIImageButton _deleteBtn;
	public UIImageButton _friendBtn;
	public UIImageButton _upToGuildBtn;	
	public UIImageButton _chatBtn;
	
	public TweenPosition _tween;
	
	public UIGuildMemberPanel _memberPanel;

	/// <summary>
	/// Set by setup and read by every click handler. It is cleared after a successful fire, so the
	/// end of the hide tween does not deselect an item that was removed.
	/// </summary>
	private UIGuildMemberItem 	_memberItem;
	private bool 	_isMoving = false;	
	private bool _isShow = false;	
		
	private EWPlayerInfo 				_ewPlayer=null;
	
	public void OnCGSSuccess(CGSMessage msg) {
	    // The steps run in this order because removeMember still needs _memberItem. Nulling it
	    // before the hide tween ends makes OnFinishTween skip onSelect.
	    _memberPanel.removeMember(_memberItem._member);
	    OnClickHide();
	    _memberItem = null;
	    GuildManager.Instance.resetOnlineCount();

	    KontagentManager.Instance.TrackGuildCommon("GUILD_REMOVE");
	}
	
    public void OnCGSError(CGSMessage msg) {
        GluonCGSManager.Instance.popupConnectError();
    }
    
    public void OnCGSLogicError( string opType, int errorCode ){
        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox( errorCode.ToString(), null );
    }
    
	void Start ()
	{
	}
	
	void Update()
	{
	}
	
	void OnFinishTween()
	{
	    _isMoving = false;

	    if(!_isShow){
    		gameObject.SetActive(false);
    		
    		if(_memberItem!=null)
    		    _memberItem.onSelect(false);
		}
	}
	
	public void setup(UIGuildMemberItem item)
	{
		_isShow = true;
		_isMoving = true;
		_memberItem = item;
		    
	    _downBtn.isEnabled = GuildManager.Instance.canChangeRank(item._member, false);
	    _upBtn.isEnabled = GuildManager.Instance.canChangeRank(item._member, true);
	    _deleteBtn.isEnabled = GuildManager.Instance.canFire(item._member);
	    _friendBtn.isEnabled = false;
	    _upToGuildBtn.isEnabled = _upBtn.isEnabled;
	    _chatBtn.isEnabled = (GuildManager.Instance.SelfMember!=item._member);
	    // Only the owner, looking at another member whose role is at least RANKS[2], sees the
	    // promote-to-leader button in place of the plain up button; OnClickUp tests the same
	    // condition to choose its path.
	    if(GuildManager.Instance.OwnerMember == GuildManager.Instance.SelfMember
	    && GuildManager.Instance.SelfMember != item._member
	    && (int)item._member._attrs["role"] >= GuildManager.RANKS[2])
	    {
		    _upBtn.gameObject.SetActive(false);
	    	_upToGuildBtn.gameObject.SetActive(true);
	    }
	    else
	    {
	    	_upBtn.gameObject.SetActive(true);
	    	_upToGuildBtn.gameObject.SetActive(false);
	    }


        // The friend button starts disabled and is enabled only for a member who is neither self
        // nor already in the friend list.
        if(GluonManager.Instance.Friends.GetFriend(item._member._id)==null 
        && item._member._id != GuildManager.Instance.SelfMember._id)
        {
            _friendBtn.isEnabled = true;
        }
    }

    void OnClickUp()
    {
    	SoundManager.Instance.PlaySoundEffect("button_normal");
    	
    	if(GuildManager.Instance.OwnerMember == GuildManager.Instance.SelfMember 
    	&& GuildManager.Instance.SelfMember != _memberItem._member
    	&& (int)_memberItem._member._attrs["role"] >= GuildManager.RANKS[2])
    	{
    		string message = string.Format(Localization.instance.Get("IDS_GUILD_PROMOTION_TO_LEADER"),_memberItem._member._name);
    		// _isUpToLeader is true only on this leader-promotion path; the other up and down
    		// paths set it false before changeMemberRank receives the item.
    		_memberItem._isUpToLeader = true;
    		UIMessageBoxManager.Instance.ShowMessageBox(message,
            					Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"),MB_TYPE.MB_OKCANCEL,
            					confrimPromote,true);
    	}
    	else
    	{
    		_memberItem._isUpToLeader = false;
    		GuildManager.Instance.changeMemberRank(true,_memberItem._member,_memberItem);
    	}
    }

    private void confrimPromote(ID_BUTTON btn)
    {
        if(btn == ID_BUTTON.ID_OK)
        {
        	GuildManager.Instance.changeMemberRank(true,_memberItem._member,_memberItem);
        }
    }

    void OnClickDown()
    {
    	_memberItem._isUpToLeader = false;
    	SoundManager.Instance.PlaySoundEffect("button_normal");
    	GuildManager.Instance.changeMemberRank(false,_memberItem._member,_memberItem);
    }
    
    void OnClickDelete(){
    	SoundManager.Instance.PlaySoundEffect("button_normal");

		UIMessageBoxManager.Instance.ShowMessageBox( Localization.instance.Get("IDS_GUILD_MANAGE_KICK_OUT"),
			Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"),
			MB_TYPE.MB_YESNO,
			onConfirmFire );
    }
    
    void OnClickFriend()
    {
    	SoundManager.Instance.PlaySoundEffect("button_normal");

		GluonManager.Instance.Friends.SendFriendRequest( _memberItem._member._name );
    }
    
    void OnClickEquip(){
    	SoundManager.Instance.PlaySoundEffect("button_normal");

    	// A new EWPlayerInfo holding only the id is kept in _ewPlayer. ConnectManager then runs
    	// getSearchAttribute, whose response fills in the rest and opens TownPlayer.
    	_ewPlayer = new EWPlayerInfo();
		_ewPlayer._id=_memberItem._member._id;
		ConnectManager.Instance.RegisterHandler(getSearchAttribute);
    }
    
    void getSearchAttribute(){
    	zenmetor.Telbeto.Gluon.Instance.GetAttributes(_ewPlayer._id,
		GluonPlayerAttributes.GetAttributesForSearch(),
		OnGetPlayerInformationResponse,
		30f);
    }
    
    void OnGetPlayerInformationResponse(zenmetor.Telbeto.GetAttributesMessage getAttributesMessage){
        if(getAttributesMessage.succeeded)
        {
        	// The ACK names the same delegate that was passed to RegisterHandler: true on success
        	// here, and false with an error code and handler name in the failure branch.
        	ConnectManager.Instance.SendACK(getSearchAttribute, true);
			_ewPlayer.Nickname = getAttributesMessage.response.playerInfo.nickName;
			if(getAttributesMessage.response.attributes.Count>0)
				PlayerInfoManager.InitializePlayerAttributes(_ewPlayer, getAttributesMessage.response.attributes);
			
 			UITownPlayer._activePlayerInfo = _ewPlayer;
 			UITownPlayer._openShowPlayerClass=getMaxGSRole();
			UIManager.Instance.OpenUI("TownPlayer");
        }
        else 
        {
        	ConnectManager.Instance.SendACK(getSearchAttribute, false, "99999", "OnGetPlayerInformationResponse");
        }
    }
    
    /// <summary>
    /// Returns the index of the highest entry in _gs and keeps the earlier index on ties. If index
    /// 0 holds the highest value, change stays false and the current role is returned instead.
    /// Example: _gs {4, 9, 9} gives 1, while _gs {9, 3} gives _curRole.
    /// </summary>
    int getMaxGSRole(){
    	bool change = false;
    	int index =0;
    	for(int i=1; i<_memberItem._member._gs.Length; i++){
    		if(_memberItem._member._gs[i]>_memberItem._member._gs[index]){
    			index = i;
    			change=true;
    		}
    	}
    	if(change) return index;
    	return PlayerInfoManager.Singleton.AccountProfile._curRole;
    }
    
    void OnClickChat(){
    	UIManager.Instance.CloseUI("Guild");
    	UIGuildManagementHandler._isShow = false;
        zenmetor.Telbeto.PlayerInfo playerInfo = new zenmetor.Telbeto.PlayerInfo(_memberItem._member._id, _memberItem._member._name);
        UIManager.Instance.OpenUI("TownHome");
    	GameObject chat =UIManager.Instance.GetUI("UITownChat");
    	
    	UIChatHandler chatHandler = chat.GetComponent<UIChatHandler>();

        chatHandler.SelectPrivateChannel( playerInfo );
    }

    public void onConfirmFire(ID_BUTTON button)
    {
        if (button == ID_BUTTON.ID_YES)
        {
            GuildManager.Instance.fireMember(_memberItem._member, this);
		}

    }

    void OnClickHide()
    {
    	SoundManager.Instance.PlaySoundEffect("button_cancel");
    	// _isShow is cleared before the tween is reversed, so OnFinishTween deactivates the popup
    	// when the tween ends.
    	_isShow=false;
    	_tween.Play(false);
    }

}
