/*
 * Keeps the local player's friend list and invite-code state in step with the game servers,
 * through chains of asynchronous requests in which each callback starts the next request. Friend
 * loading runs in three steps: the list attribute, then each friend's player info, then online
 * state, and it ends with Changed set true. Invite-code loading runs info first, then either code
 * creation or straight to reward info, and it ends with the UI refresh flags set. Friend requests
 * and all invite operations are sent as JSON strings to a custom game server, tagged with AppID.
 * Results are exposed through Changed and the UINeedUpdate flags rather than callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.Utils;

/// <summary>
/// Holds one friend's id, nickname and online mark. The player info is created holding only the id,
/// and UIFriendCell downloads its other data later.
/// </summary>
public class FriendMessage
{
	public FriendMessage(PlayerInfo playerInfo)
	{
		PlayerId = playerInfo.playerId;
		Nickname = playerInfo.nickName;
		_ewPlayerInfo = new EWPlayerInfo();
		_ewPlayerInfo._id = playerInfo.playerId;
	}

	public string 	PlayerId{get;set;}
	public string 	Nickname{get;set;}
	/// <summary>
	/// Only OnGetOnlineStateResponse sets this, and only to true; new entries start false.
	/// </summary>
	public bool 	Online{get;set;}
	public EWPlayerInfo	_ewPlayerInfo;
}

public class FriendManager
{
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("Friend Manager");
        }
    }
    
    /// <summary>
    /// Cleared on each successful list response and refilled from the player-info response that
    /// follows it.
    /// </summary>
    public List<FriendMessage> _friendList = null;
    
    /// <summary>
    /// Cleared and refilled on each successful reward response, then sorted so that entries with
    /// larger Times come first.
    /// </summary>
    public List<InviteCodeRewardInfo> _inviteCodeRewardList = null;
    
    public InviteCodeInfo _inviteCodeInfo = null;
    
	/// <summary>
	/// Taken from the size of the decoded id array. It can differ from _friendList.Count until the
	/// player-info response has added the entries, and DeleteFriend leaves it unchanged.
	/// </summary>
	private int _friendCount = 0;

	private FriendMessage _selectedFriend = null;

	/// <summary>
	/// Set by SendFriendRequest and read by SendFriendRequestOp when it builds the JSON.
	/// </summary>
	private string _friendNicknameBySendFriendRequest = String.Empty;
	
	public FriendManager()
	{
		_friendCount = 0;
        _friendList = new List<FriendMessage>();
        _inviteCodeRewardList = new List<InviteCodeRewardInfo>();
        _inviteCodeInfo = new InviteCodeInfo();
        Changed = false;
	}

	public int FriendCount
	{
		get { return _friendCount; }
	}

    public FriendMessage SelectedFriend
    {
        get
        {
            return _selectedFriend;
        }
        set
        {
            _selectedFriend = value;
        }
    }
    
    /// <summary>
    /// Sorts by Times in descending order. For Times 3 and 5, Compare(3-entry, 5-entry) returns 1,
    /// so the 5-entry goes first. Equal Times compare as 0, and List.Sort does not keep a fixed
    /// order for those entries.
    /// </summary>
    private class RewardInfoComparerTimeDesc : IComparer<InviteCodeRewardInfo>
    {
        public int Compare(InviteCodeRewardInfo left, InviteCodeRewardInfo right)
        {
            if(left.Times < right.Times)
            {
                return 1;
            }
            else if(left.Times == right.Times)
            {
                return 0;
            }
            
            return -1;
        }
    }
    
    /// <summary>
    /// Tags each custom game server request with its environment. On the production endpoint this
    /// yields "production:" plus the push product id, and on any other endpoint "sandbox:" plus
    /// that id; for example, product id P gives "sandbox:P".
    /// </summary>
    private string AppID
    {
        get
        {
            string appID = string.Empty;
            if(GluonManager.CurEndPoint == Endpoint.PROD)
            {
                appID = "production:" + PushServerRegister.Instance.PRODUCT_ID;
            }
            else
            {
                appID = "sandbox:" + PushServerRegister.Instance.PRODUCT_ID;
            }
            return appID;
        }
    }

    /// <summary>
    /// Set true when the online-state response arrives, whether it succeeded or not, and when
    /// DeleteFriend removes an entry; nothing here resets it.
    /// </summary>
    public bool Changed
    {
        get; set;
    }

    /// <summary>
    /// The three UI flags are set true together, and NeedUpdateInviteCodeInfo set false, at the end
    /// of the invite-code chain.
    /// </summary>
    public bool UINeedUpdateInviteCodeInfo
    {
        get; set;
    }

    public bool UINeedUpdateFriend
    {
        get; set;
    }

    public bool UINeedUpdateTownHome
    {
        get; set;
    }

    public bool NeedUpdateInviteCodeInfo
    {
        get; set;
    }

    public bool SwitchCtrl
    {
        get; set;
    }

	// Run Friend UI
	public void TryToOpenFriendsUI(bool forceUpdate = true)
	{
        // The UI opens before the request is sent, so it first shows whatever list is already
        // held.
        UIManager.Instance.OpenUI ("SocialFriend");

		if (forceUpdate) 
		{
			SendGetFriendListRequest ();		
		}
	}

	// Gluon: Get all the players attribute by defining names of attributes
	public void SendGetFriendListRequest()
	{
        // The operation is registered with ConnectManager and acknowledged by SendACK in
        // OnGetFriendListResponse, on both success and failure.
        ConnectManager.Instance.RegisterHandler(SendGetFriendListRequestOp, true);
	}

    private void SendGetFriendListRequestOp()
    {
        List<string> attributeList = new List<string>();
        attributeList.Add("FriendList");

        // Only the local player's FriendList attribute is requested; its value is a JSON array of
        // friend player ids.
        Gluon.Instance.GetAttributes(Gluon.Instance.playerInfo.playerId, attributeList, OnGetFriendListResponse);
    }

	public void OnGetFriendListResponse(GetAttributesMessage getAttributesMessage)
	{
        Debug.LogError("NKM--OnGetFriendListResponse!");
		if (getAttributesMessage.succeeded) 
		{
            Debug.LogError("NKM--OnGetFriendListResponse! getAttributesMessage.succeeded");
            // The acknowledgement is sent as soon as success is seen, before any of the decoding
            // below runs.
            ConnectManager.Instance.SendACK(SendGetFriendListRequestOp, true);
             // The list stays empty until the player-info response refills it. If no attribute
             // comes back, it stays empty and _friendCount keeps its earlier value.
             _friendList.Clear();
			if (getAttributesMessage.response.attributes.Count > 0) 
			{
				PlayerAttribute playerAttribute = getAttributesMessage.response.attributes[0];
				// The attribute value is a JSON string that decodes to an ArrayList of id strings;
				// for example, ["a","b"] gives _friendCount 2.
				ArrayList friendListValue = (ArrayList)EW3Json.jsonDecode((string)playerAttribute.value);

				_friendCount = friendListValue.Count;
                Debug.LogError("NKM--OnGetFriendListResponse! getAttributesMessage.succeeded _friendCount: " + _friendCount);
				if (_friendCount > 0)
				{
                    // Runs on every successful response that holds at least one friend, not only
                    // when a friend is added.
                    QuestManager.instance.UpdateQuests(QuestTargetType.add_friend, null, 1);
                    AndroidAchievementsManager.Instance.AddProgressFriends();
				}
                
				List<string> friendIds = new List<string>();
				for (int i = 0; i < friendListValue.Count; ++i)
				{
					friendIds.Add((string)friendListValue[i]);
				}
				// Only loginTime is requested, but the callback uses each entry's playerInfo to
				// build the friend entries.
				Gluon.Instance.GetAttributeForPlayers(friendIds, "loginTime", OnGetFriendAttributeResponse);
			}
		}
        else
        {
            ConnectManager.Instance.SendACK(SendGetFriendListRequestOp, false, "99999", "OnGetFriendListResponse");
        }
	}

	public void OnGetFriendAttributeResponse(GetAttributeForPlayersMessage getAttributeForPlayersMessage)
	{
        if (getAttributeForPlayersMessage.succeeded)
        {
            foreach (PlayerAndAttributes pa in getAttributeForPlayersMessage.response.playerAndAttributesList)
            {
				// GetFriend prevents duplicates, so an id already in the list is not added twice.
				FriendMessage friend = GetFriend(pa.playerInfo.playerId);
				if (friend == null)
				{
					friend = new FriendMessage(pa.playerInfo);
					_friendList.Add(friend);
				}
            }

            // Get friend online state only if has friend
            if (_friendList.Count >= 1)
            {
                SendOnlineFriendsRequest();
            }
        }
   	}

	/// <summary>
	/// Requests the online state of every friend currently in _friendList.
	/// </summary>
	public void SendOnlineFriendsRequest()
	{
		List<string> playerIdList = new List<string>();

		foreach( FriendMessage fm in _friendList)
		{
			playerIdList.Add(fm.PlayerId);
		}
		Gluon.Instance.GetPlayersOnline(playerIdList, OnGetOnlineStateResponse);
	}

    public void OnGetOnlineStateResponse(GetPlayersOnlineMessage getPlayersOnlineMessage)
    {
        if (getPlayersOnlineMessage.succeeded)
        {
            // The response lists only online players; friends who are not listed keep their
            // current Online value.
            foreach (PlayerInfo pi in getPlayersOnlineMessage.response.players)
            {
                FriendMessage fm = GetFriend(pi.playerId);
                if (fm != null)
                {
                    fm.Online = true;
                }
            }
        }

        Changed = true;
    }

    /// <summary>
    /// A linear search that returns the first entry with the given id, or null when none matches.
    /// </summary>
    public FriendMessage GetFriend(string playerId)
    {
        foreach (FriendMessage fm in _friendList)
        {
            if (fm.PlayerId == playerId)
            {
                return fm;
            }   
        }

        return null;
    }

    public void DeleteFriend(string playerId)
    {
        foreach (FriendMessage fm in _friendList)
        {
            if (fm.PlayerId == playerId)
            {
                // Returning right after Remove stops the foreach from advancing over a list it has
                // just changed, which would throw.
                _friendList.Remove(fm);
                Changed = true;
                return;
            }
        }
    }
   
   // custom game server  
   public void SendFriendRequest(string friendNickname)
   {
        // Records a tracking event before the request is sent.
        KontagentManager.Instance.TrackFriend("FRIEND_INVITE");

		_friendNicknameBySendFriendRequest = friendNickname;
		SendFriendRequestOp();
   }
   
   /// <summary>
   /// The nickname goes into the JSON as an encoded string, so a quote or backslash in it stays text.
   /// </summary>
   private void SendFriendRequestOp()
   {
        string messageData = "{\"messageType\":\"friend\", \"op_type\": \"SendFriendRequest\", \"nickname\": " + 
			EW3Json.jsonEncode(_friendNicknameBySendFriendRequest) + ", \"app_id\": " + "\"" + AppID + "\"}";
        
        // The reply goes to OnAddFriendResponse; this request uses no ConnectManager registration
        // or acknowledgement.
        Utils.CustomGameServerMessage(messageData, GameManager.Instance.CGSID, OnAddFriendResponse);
   }
    
    private void OnAddFriendResponse(CustomGameServerMessageMessage cgsmm)
    {
        Debug.LogError("NKM--OnAddFriendResponse!");
        
        if (cgsmm.response.status == GluonResponseStatus.SUCCESS)
        {
            Debug.LogError("NKM--OnAddFriendResponse! cgsmm.response.status == GluonResponseStatus.SUCCESS");
            string title = Localization.instance.Get("IDS_ADD_FRIEND");
            string msgLine = Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC");
            string msg = String.Empty;
            // The payload is decoded as a JSON object. When it has no nickname key, msg stays
            // empty and an empty message box is still shown.
            Hashtable responseParams = (Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString());
            if(responseParams.ContainsKey("nickname"))
            {
                object nickname = responseParams["nickname"];
                msg = string.Format(msgLine, nickname);
            }
            UIMessageBoxManager.Instance.ShowMessageBox(msg, title, MB_TYPE.MB_OK);
        }
        else
        {
            // On failure, a box appears only when an error code can be read from the payload.
            string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
            if(!string.IsNullOrEmpty(cgsErrorCode))
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
            }
        }
    }

    /// <summary>
    /// Starts the invite-code chain. The operation is registered with ConnectManager and
    /// acknowledged in OnResponseGetInviteCodeInfo.
    /// </summary>
    public void SendGetInviteCodeInfo()
        {

            ConnectManager.Instance.RegisterHandler(SendGetInviteCodeInfoOp, false);
        }
        
        private void SendGetInviteCodeInfoOp()
        {
            string messageData = "{\"messageType\":\"invite\", \"op_type\": \"invite_code_info\", " + " \"app_id\": " + "\"" + AppID + "\"}";
            Utils.CustomGameServerMessage(messageData, GameManager.Instance.CGSID, OnResponseGetInviteCodeInfo);
        }
        
        private void OnResponseGetInviteCodeInfo(CustomGameServerMessageMessage cgsmm)
        {
            if (cgsmm.response.status == GluonResponseStatus.SUCCESS)
            {
                Hashtable responseParams = EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
                // Flags arrive as numbers, with 1 meaning true. A missing switch leaves SwtichOn
                // at its previous value.
                object switchNode = responseParams["switch"];
                // switch
                if(switchNode != null)
                {
                    _inviteCodeInfo.SwtichOn = (int.Parse(switchNode.ToString()) == 1) ? true : false;
                }
                // has code
                if(_inviteCodeInfo.SwtichOn)
                {
                    object hasCodeNode = responseParams["has_code"];
                    // If has_code is missing, no further request is made and the UI flags keep
                    // their earlier values.
                    if(hasCodeNode != null)
                    {
                        // With a code, the counts are stored and the rewards are fetched. Without
                        // one, the server is asked to create a code, and that response also ends
                        // in the reward request.
                        _inviteCodeInfo.HasCode = (int.Parse(hasCodeNode.ToString()) == 1) ? true : false;
                        if(_inviteCodeInfo.HasCode)
                        {
                            object currentCodeNode = responseParams["current_code"];
                            object usedTimesNode = responseParams["used_times"];
                            object remainTimesNode = responseParams["remain_times"];
                            // The code and counts are stored only when both the code and the
                            // remaining count are present.
                            if(currentCodeNode != null && remainTimesNode != null)
                            {
                                _inviteCodeInfo.Code = currentCodeNode.ToString();
                                _inviteCodeInfo.UseTimes = int.Parse(usedTimesNode.ToString());
                                _inviteCodeInfo.RemainTimes = int.Parse(remainTimesNode.ToString());
                            }
                            
                            SendGetInviteCodeRewardOp();
                        }
                        else
                        {
                            SendGetInviteCodeNowOp();
                        }
                    }
                }
                else
                {
                    // With the switch off there is nothing more to fetch, so the flags are set
                    // here instead of in the reward response.
                    UINeedUpdateInviteCodeInfo = true;
                    UINeedUpdateFriend = true;
                    UINeedUpdateTownHome = true;
                    NeedUpdateInviteCodeInfo = false;
                }

                // Sent after any follow-up request has gone out; the later responses in the chain
                // send no acknowledgement of their own.
                ConnectManager.Instance.SendACK(SendGetInviteCodeInfoOp, true);
            }
            else
            {
                string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
                if(!string.IsNullOrEmpty(cgsErrorCode))
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
                }

                ConnectManager.Instance.SendACK(SendGetInviteCodeInfoOp, false, "99999", "OnResponseGetInviteCodeInfo");
            }
        }
        
        private void SendGetInviteCodeRewardOp()
        {
            string messageData = "{\"messageType\":\"invite\", \"op_type\": \"invite_gift_info\", " + "\"app_id\": " + "\"" + AppID + "\"}";
            Utils.CustomGameServerMessage(messageData, GameManager.Instance.CGSID, OnResponseGetInviteCodeReward);
        }
        
        /// <summary>
        /// Expects info to map numeric keys to entries that each hold a gift_list. Each gift
        /// becomes one reward entry; for example, key 3 with two gifts adds two entries with index
        /// 3 and a memo formatted with 3. Gifts missing prop_id or count are skipped.
        /// </summary>
        private void ParseResponseGetInviteCodeReward(Hashtable table)
        {
            Hashtable info = table["info"] as Hashtable;
            if(info != null)
            {
                foreach(DictionaryEntry de in info)
                {
                    int index = int.Parse(de.Key.ToString());
                    Hashtable reward = de.Value as Hashtable;
                    ArrayList gifts = reward["gift_list"] as ArrayList;
                    foreach(object giftNode in gifts)
                    {
                        Hashtable g = giftNode as Hashtable;
                        object propId = g["prop_id"];
                        object count = g["count"];
                        if(propId != null && count != null)
                        {
                            string itemId = propId.ToString();
                            int itemCount = int.Parse(count.ToString());
                            string memo = string.Format(Localization.instance.Get("IDS_INVITECODE_INVITE_FRIEND"), index);
                            InviteCodeRewardInfo rewardInfo = new InviteCodeRewardInfo(0, memo, index, itemId, itemCount, InviteCodeRewardInfo.STATE.NONE);
                            _inviteCodeRewardList.Add(rewardInfo);
                        }
                    }
                }
            }
        }
        
        private void SortRewardInfoList()
        {
            _inviteCodeRewardList.Sort(new RewardInfoComparerTimeDesc());
        }
        
        private void OnResponseGetInviteCodeReward(CustomGameServerMessageMessage cgsmm)
        {
            if (cgsmm.response.status == GluonResponseStatus.SUCCESS)
            {
                // Clearing first makes a repeated fetch replace the list instead of appending to
                // it.
                _inviteCodeRewardList.Clear();
                Hashtable responseParams = EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
                ParseResponseGetInviteCodeReward(responseParams);

                SortRewardInfoList();

                // This is the successful end of the invite-code chain when a code exists or has
                // just been created.
                UINeedUpdateInviteCodeInfo = true;
                UINeedUpdateFriend = true;
                UINeedUpdateTownHome = true;
                NeedUpdateInviteCodeInfo = false;
            }
            else
            {
                string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
                if(!string.IsNullOrEmpty(cgsErrorCode))
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
                }
            }
        }
        
        /// <summary>
        /// Lets callers request a code directly; its response continues into the reward request,
        /// just as the chain does.
        /// </summary>
        public void SendGetInviteCodeNow()
        {
            SendGetInviteCodeNowOp();
        }
        
        private void SendGetInviteCodeNowOp()
        {
            string messageData = "{\"messageType\":\"invite\", \"op_type\": \"get_invite_code\", " + "\"app_id\": " + "\"" + AppID + "\"}";
            Utils.CustomGameServerMessage(messageData, GameManager.Instance.CGSID, OnSendGetInviteCodeNowResponse);
        }
        
        private void OnSendGetInviteCodeNowResponse(CustomGameServerMessageMessage cgsmm)
        {
            if (cgsmm.response.status == GluonResponseStatus.SUCCESS)
            {
                Hashtable responseParams = EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
                // This response names the code field "code", where the info response uses
                // "current_code".
                object codeNode = responseParams["code"];
                object usedTimesNode = responseParams["used_times"];
                object remainTimesNode = responseParams["remain_times"];
                // HasCode is set only when the code and the remaining count are present; the
                // reward request below is sent in either case.
                if(codeNode != null && remainTimesNode != null)
                {
                    string code = codeNode.ToString();
                    _inviteCodeInfo.HasCode = true;
                    _inviteCodeInfo.Code = code;
                    _inviteCodeInfo.UseTimes = int.Parse(usedTimesNode.ToString());
                    _inviteCodeInfo.RemainTimes = int.Parse(remainTimesNode.ToString());
                }

                SendGetInviteCodeRewardOp();
            }
            else
            {
                string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
                if(!string.IsNullOrEmpty(cgsErrorCode))
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
                }
            }
        }
        
        
        // inviter receive enterviter code message
        public void SendUseInviteCode(string inviteCode)
        {
            SendUseInviteCodeOp(inviteCode);
        }
        
        private void SendUseInviteCodeOp( string inviteCode )
        {
            // The entered code is JSON-encoded, so any quotes in it stay part of the string value.
            string messageData = "{\"messageType\":\"invite\", \"op_type\": \"enter_invite_code\", \"code\": " + EW3Json.jsonEncode(inviteCode) +
			", \"app_id\": " + "\"" + AppID + "\"}";
            Utils.CustomGameServerMessage(messageData, GameManager.Instance.CGSID, OnUseInviteCodeResponse);
        }
        
        private void OnUseInviteCodeResponse(CustomGameServerMessageMessage cgsmm)
        {
            if (cgsmm.response.status == GluonResponseStatus.SUCCESS)
            {
                Hashtable responseParams = EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
                object successNode = responseParams["success"];
                if(successNode != null)
                {
                    // A success value of 1 means the code was accepted and any other value shows
                    // the failure text; a missing success field shows no box at all.
                    bool succeeded = (int.Parse(successNode.ToString()) == 1) ? true : false;
                    string title = succeeded ? Localization.instance.Get("IDS_CONGRATULATION") : Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL");
                    string content = succeeded ? Localization.instance.Get("IDS_ENTER_CODE_SUCCEED") : Localization.instance.Get("IDS_ENTER_CODE_FAILED");
                    UIMessageBoxManager.Instance.ShowMessageBox(content, title, MB_TYPE.MB_OK);
                }

                // The tracking call reads pid from the payload whether or not the code was
                // accepted.
                KontagentManager.Instance.TrackEnterInviteCode(responseParams["pid"].ToString());
            }
            else
            {
                string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
                if(!string.IsNullOrEmpty(cgsErrorCode))
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
                }
            }
        }
}
