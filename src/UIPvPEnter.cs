/*
 * Runs the PvP entry screen on top of UIPvpCGS. Awake routes the match, server-select, back and
 * optional banner buttons to methods on this object by name. OnInitialize hooks the base class's
 * PvP-data and base-info callbacks and the Photon cancel event before base.OnInitialize runs, then
 * shows the player leaderboard and tournament banner when a PvP tournament is current. Each
 * PvP-data callback refreshes the grade display and rebuilds the reward list. OnClose disconnects
 * Photon, clears match players, empties the leaderboard and reward rows and returns to TownHome,
 * while the static _isShowing flag tracks whether the screen is up.
 */
using UnityEngine;
using Zenmetor.Plugins.ASocial;
using System.Collections.Generic;
using System;
#pragma warning disable 618

public class UIPvPEnter : UIPvpCGS
{
    public GameObject _matchButton;

    public GameObject _backButton;

    public GameObject _selectServerButton;

    public GameObject _playerFameButton;

    public GameObject _guildFameButton;

    /// <summary>
    /// Repositioned each time a leaderboard tab is selected.
    /// </summary>
    public UITilePosition _tabButtonRoot;

	public WebTexture _tournamentBanner;
	
	public UILabel _tournamentBannerLabel;

	/// <summary>
	/// Optional: every use is null-checked. Its message target is switched off while loading.
	/// </summary>
	public GameObject _tournamentBannerButton;

    public UIImageButton _myRankBtn;

	public UILeaderboardComponent _defaultLeaderboard;
	
	public UIGrid _rewardGrid;

    /// <summary>
    /// Indexed by PvP grade, clamped to the array's bounds.
    /// </summary>
    public Texture[] _pvpIconList;

    public UITexture _portrait;

    public UISprite _portraitFrame;

    public UILabel _pvpGroup;

    /// <summary>
    /// Slot 0 is for group size 3, slot 1 for size 4, slot 2 for any other size, and slot 3 for
    /// grade 0. Only the chosen slot is shown.
    /// </summary>
    public GameObject[] _starGroupList;

    public UILabel _currentApLabel;
    
    public UILabel _energyCostLabel;

    /// <summary>
    /// One instance is added to _rewardGrid per reward row shown.
    /// </summary>
    public GameObject _pvpRewardPrefab;

    /// <summary>
    /// Static, so other code can ask through IsShowing whether the screen is up. It also keeps
    /// OnClose from resetting the lists twice.
    /// </summary>
    private static bool _isShowing;

    public static bool IsShowing
    {
        get { return _isShowing; }
    }
	
	void Awake()
    {
        // Starts unchecked so that OnInitialize can turn the player tab on.
        UICheckbox check = _playerFameButton.GetComponent<UICheckbox>();
        check.isChecked = false;
        _matchButton.GetComponent<UIButtonMessage>().target = gameObject;
        _matchButton.GetComponent<UIButtonMessage>().functionName = "OnMatch";

        _selectServerButton.GetComponent<UIButtonMessage>().target = gameObject;
        _selectServerButton.GetComponent<UIButtonMessage>().functionName = "OnSelectPhotonServer";

        _backButton.GetComponent<UIButtonMessage>().target = gameObject;
        _backButton.GetComponent<UIButtonMessage>().functionName = "OnClose";

		if (_tournamentBannerButton != null)
		{
			_tournamentBannerButton.GetComponent<UIButtonMessage>().target = gameObject;
	        _tournamentBannerButton.GetComponent<UIButtonMessage>().functionName = "OpenTournament";
			_tournamentBannerButton.GetComponent<UIButtonMessage>().enabled = true;
		}
	}

	void OnInitialize()
	{
        _onGetPvpData += OnGetPvpData;
        _onCheckBaseInfoSuccess += OnCheckBaseInfoSuccess;
        _onCheckBaseInfoFailed += OnCheckBaseInfoFailed;
        PhotonManager.Instance._onCancelConnectPhoton += OnClose;

        base.OnInitialize();

        _defaultLeaderboard._onUpdateShowMyRankButtonState += UpdateShowMyRankButtonState;
        
        _matchButton.SetActive(true);

        // Energy cost and banner come from the current PvP tournament. Without one, neither is
        // touched.
        TournamentData curTournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);

        if (curTournament != null)
        {
            UICheckbox check = _playerFameButton.GetComponent<UICheckbox>();
            // NGUI's checkbox only reports a change of state. If the box is already checked,
            // assigning true again would report nothing, so the tab handler is called directly.
            if (check.isChecked)
            {
                OnPlayerTab(true);
            }
            else
            {
                check.isChecked = true;                
            }

            ShowPvPTournament();

            _energyCostLabel.text = curTournament._pvpData._energyCost.ToString();
        }

		_isShowing = true;

        if (BackKeyManager.Instance)
        {
            // Registers OnClose as this screen's back-key handler. The caller's name and line are
            // passed along; GetFileLineNumber gives 0 when no debug symbols are available.
            BackKeyManager.Instance.Push(this, gameObject, OnClose, 
                System.Reflection.MethodBase.GetCurrentMethod().Name, 
                new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }
	}

	void Update()
	{
		base.Update();
		
		// The countdown text is rebuilt every frame from the tournament's end time.
		TournamentData tournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
		if (tournament != null)
		{
			UpdateTournamentTimeLabel (tournament._endTime);
		}

        // The flag is cleared before OnClose runs, so the close happens only once per request.
        if (NeedCloseMenu)
        {
            NeedCloseMenu = false;
            OnClose();
        }

        // The banner button is disabled during loading and enabled again once it is over.
        if (LoadingManager.Instance.IsLoading)
        {
            if (_tournamentBannerButton != null)
            {
                _tournamentBannerButton.GetComponent<UIButtonMessage>().enabled = false;
            }
        }
        else if (_tournamentBannerButton != null)
        {
            _tournamentBannerButton.GetComponent<UIButtonMessage>().enabled = true;
        }
    }

    void OnDisable()
    {
        base.OnDisable();

        // Undoes the subscriptions made in OnInitialize, so a later OnInitialize does not add a
        // second handler to each event.
        _defaultLeaderboard._onUpdateShowMyRankButtonState -= UpdateShowMyRankButtonState;

        _onGetPvpData -= OnGetPvpData;
        _onCheckBaseInfoSuccess -= OnCheckBaseInfoSuccess;
        _onCheckBaseInfoFailed -= OnCheckBaseInfoFailed;
        
        // The Photon manager may already be gone during teardown, hence the null check.
        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance._onCancelConnectPhoton -= OnClose;
        }

		_isShowing = false;
		// Frees the banner texture loaded by ShowPvPTournament.
		ReleaseWebTexture ();
    }

    void OnDestroy()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }

		_isShowing = false;
		base.OnDestroy();

        // Repeats the OnDisable unsubscriptions. Removing a handler that is not attached is a
        // no-op for C# delegates.
        _onGetPvpData -= OnGetPvpData;
        _onCheckBaseInfoSuccess -= OnCheckBaseInfoSuccess;
        _onCheckBaseInfoFailed -= OnCheckBaseInfoFailed;
        
        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance._onCancelConnectPhoton -= OnClose;
        }
    }

    private void OnClose()
	{
        base.OnClose();
       
       // Leaving the screen ends any Photon connection and drops the matched players before the UI
       // is torn down.
       if (PhotonNetwork.connected)
        {
            PhotonManager.Instance.Disconnect();
        }
        
        MatchPlayerManager.Instance.Clean();
        // The lists are reset only on the first close while showing, because OnDisable, OnDestroy
        // and this method all clear the flag.
        if(_isShowing)
        {
			_isShowing = false;
			_defaultLeaderboard.ResetShowMoreButton();
			_defaultLeaderboard.ResetEntryList();
			ResetRewardList();
		}

        // The back-key entry is popped only when this method actually closes the UI. This avoids
        // popping an entry that belongs to another screen.
        if (UIManager.Instance.IsUIOpened("UIPvPEnter"))
		{
			UIManager.Instance.CloseUI("UIPvPEnter");
            if (BackKeyManager.Instance)
            {
                BackKeyManager.Instance.Pop();
            }
        }

        if (!UIManager.Instance.IsUIOpened("TownHome"))
        {
            UIManager.Instance.OpenUI("TownHome");
        }        
	}
	
	private void OnMatch()
	{
		// Matchmaking starts only after CheckPvpTournament passes.
		if (!CheckPvpTournament())
			return;

        base.OnMatch();
	}

	
	
	private void ResetRewardList()
	{
		// Children are gathered first because detaching them while looping over the transform
		// would change the collection being enumerated.
		List<Transform> toDestroy = new List<Transform>();
		foreach (Transform item in _rewardGrid.transform)
		{
			toDestroy.Add(item);
		}
		foreach (Transform item in toDestroy)
		{
			// Detaching first removes each row from the grid at once, even if the destroy itself
			// is deferred. A rebuild in the same frame then does not count old rows.
			item.parent = null;
			NGUITools.Destroy(item.gameObject);
		}
		toDestroy.Clear();
	}

	#region Network Logic
	void OnGetPvpData()
	{
        // All values come from MultiplayerDataManager. The grade display and rewards are refreshed
        // together on every PvP-data callback.
        UpdatePlayerInfo(MultiplayerDataManager.Instance.GroupLv, MultiplayerDataManager.Instance.GroupSize, MultiplayerDataManager.Instance.GroupValue);
		UpdateReward(MultiplayerDataManager.Instance.PvpLp);
        // The score is sent to Google Play Games only on Google builds, only on devices that
        // support Play Services, and only when it is above zero.
        if (AJavaTools.Properties.IsBuildGoogle() && PlayGameServices.IsPlayServicesSupportedOnDevice() && MultiplayerDataManager.Instance.PvpLp > 0)
        {
            PlayGameServices.SubmitScore("EW3_TOTAL_PVP_AP", MultiplayerDataManager.Instance.PvpLp);
        }
    }

	void OnCheckBaseInfoSuccess()
	{

	}

	void OnCheckBaseInfoFailed()
	{
		// A failed base-info check leaves the screen entirely, through the same path as the back
		// button.
		OnClose();
	}

	void OnSelectPhotonServer()
	{
		UIManager.Instance.OpenUI("PhotonServerSelect");
	}
	#endregion

	#region UI Operation

    /// <summary>
    /// isShowingFirst true means the list is at its first page. The button then offers to jump to
    /// the player's row on the player list, or the guild's row on the guild list. Otherwise it
    /// offers to go back to the top.
    /// </summary>
    private void UpdateShowMyRankButtonState(bool isShowingFirst)
    {
        if (_myRankBtn.gameObject.activeSelf)
        {
            _myRankBtn.transform.FindChild("label(backToTop)").gameObject.SetActive(!isShowingFirst);
            _myRankBtn.transform.FindChild("label(myRank)").gameObject.SetActive(isShowingFirst && _defaultLeaderboard.IsShowingPlayerList());
            _myRankBtn.transform.FindChild("label(myGuild)").gameObject.SetActive(isShowingFirst && _defaultLeaderboard.IsShowingGuildList());
        }
    }

    private void OnShowMyRank()
    {
        // The label currently shown decides the action. With back-to-top visible, the current list
        // type is reloaded from its start.
        if (_myRankBtn.transform.FindChild("label(backToTop)").gameObject.activeSelf)
        {
            _defaultLeaderboard.ShowList(_defaultLeaderboard.LeaderboardType);
        }
        else
        {
            _defaultLeaderboard.ShowMyRank();
        }
    }

	private void OnShowMore()
	{
		_defaultLeaderboard.ShowMore();
	}

	private void OnPlayerTab(bool state)
	{
		// Only selection matters. A call with false, for the tab being left, does nothing.
		if (state)
		{
            _defaultLeaderboard.ShowList(LeaderboardTypes.PvpPlayerTournamentMmr);
            _tabButtonRoot.StartNewPositionsWithUICheck();
            _myRankBtn.gameObject.SetActive(true);
        }
    }
    
	private void OnGuildTab(bool state)
	{
		if(state)
		{
			_defaultLeaderboard.ShowList(LeaderboardTypes.PvpGuildTournamentAp);
            _tabButtonRoot.StartNewPositionsWithUICheck();
            // A player with no guild name has no row on the guild board, so the my-rank button is
            // hidden.
            bool playerInGuild = !string.IsNullOrEmpty(PlayerInfoManager.Singleton.LocalPlayerInfo._guildName);
            _myRankBtn.gameObject.SetActive(playerInGuild);
            if (playerInGuild)
            {
                _myRankBtn.isEnabled = true;
            }
        }
    }
    
	private void UpdateTournamentTimeLabel(DateTime endTime)
	{
		_tournamentBannerLabel.text = string.Format(Localization.instance.Get("IDS_ENDS_IN"), TimeUtils.GetSurplusTimeString(endTime));
    }
    
	private void ShowPvPTournament()
	{
		TournamentData curTournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
        if (curTournament != null)
        {
            // The new texture name is set first. The old texture is then freed, and the component
            // is cycled inactive and active so it loads the new one.
            _tournamentBanner.targetWebTextureName = curTournament._player_lb;
            ReleaseWebTexture();
            _tournamentBanner.InactiveWebTexture();
            _tournamentBanner.ActiveWebTexture();

            UpdateTournamentTimeLabel(curTournament._endTime);
        }
    }

    private void ReleaseWebTexture()
    {
        // Destroys the banner's current texture, clears the reference to it, and asks Unity to
        // unload assets nothing uses any more.
        Destroy(_tournamentBanner.targetUITexture.mainTexture);
        _tournamentBanner.targetUITexture.mainTexture = null;
        Resources.UnloadUnusedAssets();
    }

	private void OpenTournament()
	{
		UITopPanel.OpenTournament (TournamentTypes.PvP);
	}

    private void UpdatePlayerInfo(int groupLevel, int groupSize, int groupValue)
    {
        // For example, grade 7 with four icons clamps to index 3. A negative grade clamps to 0.
        _portrait.mainTexture = _pvpIconList[Mathf.Clamp(groupLevel, 0, _pvpIconList.Length - 1)];
        _pvpGroup.text = groupLevel.ToString();
        
        GameObject starGroup = _starGroupList[2];
        
        if (groupLevel == 0) starGroup = _starGroupList[3];
        else if (groupSize == 3) starGroup = _starGroupList[0];
        else if (groupSize == 4) starGroup = _starGroupList[1];
       
        foreach (GameObject obj in _starGroupList)
        {
            obj.SetActive(obj == starGroup);
        }
        if (groupLevel == 0)
        {
            // Grade 0 shows a count ("x" plus groupValue) instead of stars.
            starGroup.transform.FindChild("number").GetComponent<UILabel>().text = "x" + groupValue.ToString();
        }
        else
        {
            for (int i = 0; i < starGroup.transform.childCount; i++)
            {
                // Child i is gold when i <= groupValue. For example, groupValue 1 lights children
                // 0 and 1, and groupValue 0 lights only the first.
                starGroup.transform.GetChild(i).GetComponent<UISprite>().spriteName = (i <= groupValue) ? "star_gold" : "star_bg";
            }

        }
        
    }

    private void UpdateReward(int ap)
    {
		_currentApLabel.text = ap.ToString();
		
		TournamentData curTournament = TournamentManager.Instance.GetCurrentTournament (TournamentTypes.PvP);

		if(curTournament != null)
		{
			if(curTournament._pvpData != null)
			{
                // Scroll bar, clip offset, panel offset and drag position are all reset to the
                // start before new rows are added.
                _rewardGrid.transform.parent.GetComponentInChildren<UIScrollBar>().scrollValue = 0;
                UIPanel rewardPanel = _rewardGrid.transform.parent.GetComponent<UIPanel>();
                Vector4 rewardRange = rewardPanel.clipRange;
                rewardRange.x = 0;
                rewardPanel.clipRange = rewardRange;
                Vector3 rewardPos = rewardPanel.transform.localPosition;
			    rewardPos.x = 0;
			    rewardPanel.transform.localPosition = rewardPos;
                _rewardGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

				int curHeroIndex = PlayerInfoManager.Singleton.AccountProfile._curRole;
				// Rewards are filtered by the current hero's role name in lower case, or by the
				// class "all".
				string curHeroClass = EW_CONST.ROLE_NAMES[curHeroIndex].ToLower();

				int indexInList = 0;

				int nextStepLp = 0;
				// When the loop ends, nextStepLp holds the _lp of the last step, in list order,
				// that ap has not reached. It stays 0 if ap has reached every step.
				foreach (TournamentPvpStepReward stepData in curTournament._pvpData._setpRewardList)
				{
					if(ap < stepData._lp)
					{
						nextStepLp = stepData._lp;
					}
				}

				int line = 0;
				foreach (TournamentPvpStepReward stepData in curTournament._pvpData._setpRewardList)
				{
					// Only the first matching reward of each step is marked as starting a new
					// line.
					bool displayLine = true;

					foreach (TournamentReward reward in stepData._rewards)
					{
						if(reward._itemClass == "all" || reward._itemClass == curHeroClass)
						{
							// Counts the matching rewards that are not reached yet. This count
							// later sets how far the list is scrolled.
							if(ap < stepData._lp)
								line++;
							
							GameObject instance = NGUITools.AddChild(_rewardGrid.gameObject, _pvpRewardPrefab);
							
							UIPvPRewardItem rewardItem = instance.GetComponent<UIPvPRewardItem>();
							// The arguments say whether the row starts a line, whether ap has
							// reached its threshold, whether it is the next step, the threshold
							// itself, the reward, and a running index across all rows.
							rewardItem.SetData(displayLine, ap >= stepData._lp, nextStepLp == stepData._lp, stepData._lp, reward, indexInList++);

							if(displayLine)
								displayLine = false;
						}
					}
				}
                UIScrollBar scroll = _rewardGrid.transform.parent.GetComponentInChildren<UIScrollBar>();
                UIDraggablePanel panel = _rewardGrid.transform.parent.GetComponent<UIDraggablePanel>();
                _rewardGrid.Reposition();
                // Approximates the visible height from the content height times the scroll bar's
                // size.
                float panelHeight = panel.bounds.size.y * scroll.barSize;
                if (scroll.scrollValue <= 0.00001f)
                {
                    float offset = _rewardGrid.cellHeight * (line + 1) - panelHeight / 2;
                    SpringPanel.Begin(panel.gameObject, panel.transform.localPosition + Vector3.up * offset, 13);
                    panel.GetComponent<SpringPanel>().onFinished = OnRewardListSpringFinished;
                }
                
            }
		}
	}
    private void OnRewardListSpringFinished()
    {
        UIDraggablePanel panel = _rewardGrid.transform.parent.GetComponent<UIDraggablePanel>();
        // The callback is cleared so a later spring on this panel does not run it again. The panel
        // is then pulled back inside its content bounds.
        panel.GetComponent<SpringPanel>().onFinished = null;
        panel.RestrictWithinBounds(false);
    }
    #endregion
}
