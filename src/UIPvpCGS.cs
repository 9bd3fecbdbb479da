/*
 * Runs a PvP matchmaking menu. On initialize it connects to Photon and, if a PvP tournament
 * exists, queues a "get_pvp_data" server request through ConnectManager; a successful reply fills
 * MultiplayerDataManager with rating values and matcher rules. Pressing match checks the "pvp"
 * energy counter against the tournament cost, opens a "finding match" box and queues a "base_info"
 * request. Matchmaking starts on Photon when the server's level, items and skills agree with the
 * local profile. MatchState gates the match button, and the finding box's cancel button, label and
 * prepare-complete subscription are all released together in CloseFindingMatchBox.
 */
using UnityEngine;
using System.Collections;

public class UIPvpCGS : MonoBehaviour
{
	private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("UIPvpCGS");
		}
	}
	
	/// <summary>
	/// Adle is the only state in which CheckFindMatchButton can enable the match button; the other
	/// two mark which server request is still outstanding.
	/// </summary>
	public enum MatchStates
	{
		Adle = 0,
		
		SendingGetPvpData = 1,
		
		SendingCheckBaseInfo = 2
	}
		
	protected delegate void OnCheckBaseInfoResult();

	protected delegate void OnGetPvpData();
	
	public UIEnergyBarPvP _energyBar		= null;
    public UIImageButton _matchImageButton  = null;
    protected UIMessageBox _findingMatchBox = null;
    protected UIImageButton _findingMacthBoxCancelButton = null;
    protected UIButtonMessage _findingMatchBoxCancelButtonMsg = null;
    protected UILabel _findingMatchLabel    = null;
    /// <summary>
    /// Frame counter for the animated dots in the finding box; it cycles through 0..79.
    /// </summary>
    private int _findingMatchCounter        = 0;
    /// <summary>
    /// Set true when there is no tournament or the pvp data request fails.
    /// </summary>
    protected bool _buttonEnabled           = false;
    /// <summary>
    /// Optional hooks; a null hook is skipped. The first runs after pvp data loads, the second
    /// after base info matches the local profile.
    /// </summary>
    protected OnGetPvpData       _onGetPvpData = null;
    protected OnCheckBaseInfoResult _onCheckBaseInfoSuccess = null;
    /// <summary>
    /// Static, so one failure hook is shared by every instance and can be reached from the static
    /// OnClickNoTournament.
    /// </summary>
    protected static OnCheckBaseInfoResult _onCheckBaseInfoFailed = null;


	/////////////////////////////////////////////////////////////////////////////////////////
	// General Pvp Matching Behavior
	// Plus the Get Pvp data process and Get BaseInfo Process
	/////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// The match state.
    /// </summary>
    protected MatchStates _matchState = MatchStates.Adle;
    /// <summary>
    /// Gets or sets the state of the match.
    /// </summary>
    /// <value>The state of the match.</value>
    public MatchStates MatchState
    {
        get { return _matchState; }
        set { _matchState = value; }
    }

    /// <summary>
    /// The need close menu.
    /// </summary>
    public static bool NeedCloseMenu { get; set; }

    /// <summary>
    /// Raises the initialize event.
    /// </summary>
	protected void OnInitialize()
	{
        GameManager.Instance.CurrGameMode = GameManager.EW_GAME_MODE.PVP;
        NeedCloseMenu = false;

        // Starts disabled; CheckFindMatchButton turns it on from Update once Photon is ready, the
        // state is Adle and no finding box is open.
        _matchImageButton.isEnabled = false;

        TournamentData tournamentData = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
        if (tournamentData != null)
        {
            ConnectPhotonCloud();

            // The state is set before the handler is registered, so the button stays off until
            // OnSendGetPvPData returns it to Adle.
            MatchState = MatchStates.SendingGetPvpData;
            // ConnectManager later calls SendGetPvPData; both response paths pass the same
            // delegate back to SendACK.
            ConnectManager.Instance.RegisterHandler(SendGetPvPData, true);
        }
        else
        {
            _buttonEnabled = true;
        }
		
		EnergyManager.Instance.UpdateEnergyStorage();
		GameManager.Instance.RefreshHcAndSc = true;
		
		// Removed again in OnDisable, so each initialize and disable pair leaves one subscription
		// at most.
		PhotonManager.Instance.OnMatchNotFoundTimeOut += OnMatchNotFoundTimeOut;
	}
	
	protected void OnDisable()
	{
		if(PhotonManager.Instance && PhotonManager.Instance.OnMatchNotFoundTimeOut != null)
		{
			PhotonManager.Instance.OnMatchNotFoundTimeOut -= OnMatchNotFoundTimeOut;
		}
		
		// Closing the box also drops the prepare-complete subscription and stops the not-found
		// timeout check.
		CloseFindingMatchBox();
	}
	
	protected void OnDestroy()
	{
		CloseFindingMatchBox();
	}
	
	protected void Update()
	{
		CheckFindingMatchBox();
        CheckFindMatchButton();
	}
	
	protected void OnClose()
	{
		MultiplayerDataManager.Instance.ClearPvpTournament();
	}
    
	/// <summary>
	/// Raises the match event.
	/// </summary>
	protected void OnMatch()
	{
        TournamentData tournamentData = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);

		EnergyManager.EnergyCounter energyCounter = EnergyManager.Instance.GetEnergyCounter("pvp");
		// Example: with energy 5 and a cost of 3 the search starts; with energy 2 the click goes
		// to the energy bar, if one is set.
		if (energyCounter.energy_value >= tournamentData._pvpData._energyCost)
		{
			MultiplayerDataManager.Instance.FindMatchStartTime = Time.realtimeSinceStartup;
			_findingMatchBox = UIMessageBoxManager.Instance.ShowMessageBox(
													Localization.instance.Get("IDS_PVP_FINDING_MATCH"),
													string.Empty,
													"IDS_BUTTON_CANCEL",
													string.Empty,
													MB_TYPE.MB_CANCEL,
													OnCancelFindingMatch).GetComponent<UIMessageBox>();
			
			_findingMacthBoxCancelButton = _findingMatchBox.transform.FindChild("Panel/Button(OK)").GetComponent<UIImageButton>();
			_findingMatchLabel = _findingMatchBox.transform.FindChild("Panel/Label(Text)").GetComponent<UILabel>();
			// The cancel button starts disabled; CheckFindingMatchBox enables it only while a room
			// exists and is not full.
			_findingMacthBoxCancelButton.isEnabled = false;
			_findingMatchBoxCancelButtonMsg = _findingMacthBoxCancelButton.GetComponent<UIButtonMessage>();
			_findingMatchCounter = 0;
			
			// This subscription is paired with the -= in CloseFindingMatchBox.
			PhotonManager.Instance.OnMatchMakingPrepareComplete += this.OnMatchMakingPrepareComplete;
			MatchState = MatchStates.SendingCheckBaseInfo;
			// While the base info request is pending, the state keeps the match button disabled
			// even after the box closes.
			ConnectManager.Instance.RegisterHandler(SendCheckBaseInfo, true);
			
			MultiplayerDataManager.Instance.InitPvpTournament();
		}
		else if (_energyBar != null)
        {
			_energyBar.OnAddPvPEnergy();
		}
		
		// The click is tracked whether or not there was enough energy.
		KontagentManager.Instance.TrackPvpMatchClick();
	}
	
	/// <summary>
	/// OK handler for the no-tournament box; it forwards to the shared failure hook.
	/// </summary>
	private static void OnClickNoTournament(ID_BUTTON button)
	{
		if (_onCheckBaseInfoFailed != null)
		{
        	_onCheckBaseInfoFailed();
		}
	}
	
	/// <summary>
	/// Returns true when a current PvP tournament exists. Otherwise it clears the stored tournament
	/// and shows a message whose OK runs the failure hook.
	/// </summary>
	public static bool CheckPvpTournament()
	{
        TournamentData tournamentData = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
        if (tournamentData == null)
		{
			MultiplayerDataManager.Instance.ClearPvpTournament();
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_PVP_NO_TOURNAMENT"), string.Empty, MB_TYPE.MB_OK, OnClickNoTournament);
		}
		
		return (tournamentData != null);
	}
	
	private void CheckFindingMatchBox()
	{
		if(_findingMatchBox != null)
		{
			if(PhotonNetwork.room != null)
			{
		      // A loading screen means the match is proceeding, so the box is closed instead of
		      // updated.
		      if (LoadingManager.Instance.IsLoading)
        {
          	CloseFindingMatchBox();
        }
				else
				{
					// Example: with 1 of 2 players the cancel button is enabled; with 2 of 2 it is
					// disabled, so a filled room cannot be left from here.
					bool isEnabled = PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers;
						
					_findingMacthBoxCancelButton.isEnabled = isEnabled;
					_findingMatchBoxCancelButtonMsg.enabled = isEnabled;
				}
			}
			else
			{
				// With no room, a Photon disconnect while idle cancels the search as if the user
				// had pressed cancel.
				if(PhotonManager.Instance.IsDisconnected() && MatchState == MatchStates.Adle)
				{
					OnCancelFindingMatch(ID_BUTTON.ID_CANCEL);
				}
			}
				
			++_findingMatchCounter;
			// Example: counter values 0, 20, 40 and 60 set the label to 0, 1, 2 or 3 dots; at 80
			// the counter resets to 0, which shows no dots.
			if(_findingMatchCounter >= 80)
			{
				_findingMatchCounter = 0;
			}
			
			if(_findingMatchCounter % 20 == 0 && _findingMatchLabel != null)
			{
				int dotCount = _findingMatchCounter / 20;
				string dotString = string.Empty;
				for(int i = 0; i < dotCount; ++i)
				{
				    dotString += ".";	
				}
				_findingMatchLabel.text = Localization.instance.Get("IDS_PVP_FINDING_MATCH") + dotString;
			}
		}
    }

    private void CheckFindMatchButton()
    {
		// All three conditions must hold; any pending request, open box or unready Photon keeps
		// the button off.
		if(PhotonManager.Instance.IsReadyForMatch() == true && MatchState == MatchStates.Adle && _findingMatchBox == null)
        {
            // The value is written only on change, although the method runs every frame.
            if (!_matchImageButton.isEnabled)
            {
                _matchImageButton.isEnabled = true;
            }
        }
        else
        {
            if (_matchImageButton.isEnabled)
            {
                _matchImageButton.isEnabled = false;
            }
        }
    }

    private void OnCancelFindingMatch(ID_BUTTON button)
    {
		// The room is left before the box closes, so the prepare-complete subscription is still
		// active during LeaveRoom.
		PhotonManager.Instance.LeaveRoom();
		
		CloseFindingMatchBox();
	}
	
	private void CloseFindingMatchBox()
	{
		if(_findingMatchBox != null)
		{
			UIMessageBoxManager.Instance.CloseMessageBox(_findingMatchBox.gameObject);
			_findingMatchBox = null;
			_findingMacthBoxCancelButton = null;
			_findingMatchBoxCancelButtonMsg = null;
			_findingMatchLabel = null;
			
			PhotonManager.Instance.OnMatchMakingPrepareComplete -= this.OnMatchMakingPrepareComplete;
			PhotonManager.Instance.StopCheckMatchNotFoundTimeOut();
		}
	}
	
	private void OnMatchMakingPrepareComplete()
	{
		// Matchmaking starts only while player profiles are not frozen.
		if(!MatchPlayerManager.Instance.IsPlayerProfilesFreezed)
        {
			DoStartMatchMaking();
		}
	}
	
	private void OnMatchNotFoundTimeOut()
	{
		// On timeout the search is cancelled only while a room exists and is still short of
		// players; a full room is left alone.
		if(PhotonNetwork.room != null && PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers)
		{
			OnCancelFindingMatch(ID_BUTTON.ID_CANCEL);
		}
	}
	
	private void DoStartMatchMaking()
	{
		// Disables cancel; while a room exists, CheckFindingMatchBox recomputes this every frame.
		_findingMacthBoxCancelButton.isEnabled = false;
		// Match player data is cleaned before Photon matchmaking begins.
		MatchPlayerManager.Instance.Clean();
        PhotonManager.Instance.StartMatchMaking();
	}
	
	protected void SendGetPvPData()
	{
		Hashtable item = new Hashtable();
		
		item.Add("messageType", "pvp");
		item.Add("op_type", "get_pvp_data");
		
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(item), GameManager.Instance.CGSID, OnSendGetPvPData);
	}
	
	private void OnSendGetPvPData(zenmetor.Telbeto.CustomGameServerMessageMessage msg)
	{
        // Outside PvP mode the request is acknowledged as handled and the reply is ignored.
        if (!GameManager.Instance.IsPVPMode)
        {
			ConnectManager.Instance.SendACK(SendGetPvPData, true, string.Empty, string.Empty, string.Empty);
			return;
		}
        if (msg.response.status == zenmetor.Telbeto.CustomGameServerResponse.Status.SUCCESS)
        {
			ConnectManager.Instance.SendACK(SendGetPvPData, true, string.Empty, string.Empty, string.Empty);
			
			// JSON numbers decode as double, so each value is unboxed as double before narrowing;
			// for example 1520.0 becomes 1520.
			Hashtable ret = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(msg.response.payload.ToString());
			MultiplayerDataManager.Instance.GroupLv = (int)(double)ret["group"];
			MultiplayerDataManager.Instance.MMR = (int)(double)ret["mmr"];
			MultiplayerDataManager.Instance.PvpLp = (int)(double)ret["pvp_lp"];
			MultiplayerDataManager.Instance.GroupSize = (int)(double)ret["mmr_s"];
			MultiplayerDataManager.Instance.GroupValue = (int)(double)ret["mmr_v"];
			int curRole = PlayerInfoManager.Singleton.AccountProfile._curRole;
			// max_gs is optional and is stored for the current role only.
			if(ret.ContainsKey("max_gs"))
			{
				PlayerInfoManager.Singleton.AccountProfile._playerGSMax[curRole]  = (int)(double)ret["max_gs"];
			}
			
			MultiplayerDataManager.Instance.MatchRetryCount = (int)DataManager.Instance.CurGlobalConfig.getConfig("match_retry_count");
			
            // Cleared first so rules from an earlier fetch don't accumulate.
            MultiplayerDataManager.Instance.PvPMatchRulerList.Clear();
            ArrayList arrlist = (ArrayList)ret["matcher"];
            foreach(string line in arrlist)
            {
                MultiplayerDataManager.Instance.PvPMatchRulerList.Add(line);
            }
			
			// Returning to Adle lets the match button come on at the next Update if Photon is
			// ready.
			MatchState = MatchStates.Adle;
			if(_onGetPvpData != null)
			{
				_onGetPvpData();
			}
		}
		else
		{
			string errorCode = Utils.GetCGSErrorCode(msg.response.payload);
			// Without an error code the ACK reports false with code "99999"; with one it reports
			// true and shows that code's message.
			if(string.IsNullOrEmpty(errorCode))
			{
            	ConnectManager.Instance.SendACK(SendGetPvPData, false, "99999", msg.response.errorType.ToString(), msg.response.description);
			}
			else
			{
            	ConnectManager.Instance.SendACK(SendGetPvPData, true, errorCode, msg.response.errorType.ToString(), msg.response.description);
			    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
			}
			
			// Both failure paths leave the state idle.
			MatchState = MatchStates.Adle;
			_buttonEnabled = true;
		}
	}

    protected void SendCheckBaseInfo() 
	{
        // Outside PvP mode nothing is sent; the handler is acknowledged right away.
        if (!GameManager.Instance.IsPVPMode)
        {
			ConnectManager.Instance.SendACK(SendCheckBaseInfo, true, string.Empty, string.Empty, string.Empty);
			return;
		}
		
        Hashtable SendItem = new Hashtable();
        SendItem.Add("messageType", "player");
        SendItem.Add("op_type", "base_info");

        Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(SendItem), GameManager.Instance.CGSID, OnSendCheckBaseInfo);
    }

    private void OnSendCheckBaseInfo(zenmetor.Telbeto.CustomGameServerMessageMessage msg) 
    {
        if (!GameManager.Instance.IsPVPMode)
        {
			ConnectManager.Instance.SendACK(SendCheckBaseInfo, true, string.Empty, string.Empty, string.Empty);
			return;
		}
        if (msg.response.status == zenmetor.Telbeto.CustomGameServerResponse.Status.SUCCESS)
        {
            // Reset before the profile comparison, so both the match and mismatch paths end idle.
            MatchState = MatchStates.Adle;
            ConnectManager.Instance.SendACK(SendCheckBaseInfo, true, string.Empty, string.Empty, string.Empty);
			
			Hashtable ret = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(msg.response.payload.ToString());
            int level =  (int)(double)ret["level"];
            // Level, equipment and skill state must all match the server's reply; any mismatch
            // takes the failure path.
            if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel == level && 
				PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.checkEquipment((ArrayList)ret["items"]) && 
				PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CheckSkillState((ArrayList)ret["skill"]))
			{
				if(_onCheckBaseInfoSuccess != null)
				{
					_onCheckBaseInfoSuccess();
				}
				
            	// The finding box stays open while Photon matchmaking runs.
            	DoStartMatchMaking();
			}
			else
			{
				if(_onCheckBaseInfoFailed != null)
				{
					_onCheckBaseInfoFailed();
				}
				
				// On mismatch the tournament data is cleared, a warning is shown and inventory
				// attributes are downloaded again.
				OnClose();
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_EQUIPMENT_ILLEGAL"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK, null);
				
				GluonManager.Instance.DownloadInventoryAttributes();
			}
		}
		else
		{
			string errorCode = Utils.GetCGSErrorCode(msg.response.payload);
			if(string.IsNullOrEmpty(errorCode))
			{
            	ConnectManager.Instance.SendACK(SendCheckBaseInfo, false, "99999", msg.response.errorType.ToString(), msg.response.description);
			}
			else
			{
            	ConnectManager.Instance.SendACK(SendCheckBaseInfo, true, errorCode, msg.response.errorType.ToString(), msg.response.description);
			    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
				// The refusal ends the search: its box closes and the match button comes back.
				MatchState = MatchStates.Adle;
				CloseFindingMatchBox();
			}
		}
    }
	
	protected void ConnectPhotonCloud()
	{
		// Connects only when Photon is not already ready for a match.
		if(PhotonManager.Instance.IsReadyForMatch() == false)
		{
			PhotonManager.Instance.ConnectToPhoton();
		}
	}
}
