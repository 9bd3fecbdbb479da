/*
 * Runs a tabbed leaderboard screen that switches between two UILeaderboardComponent instances, one
 * for all-time lists and one for tournament lists. CurLeaderboardComponent points at the active
 * one, and its LeaderboardType is the only record of which tab and list are open. Tab handlers
 * therefore set that type before calling helpers that read it back. Every tab change ends in
 * EnableTopPlayerLeaderboard, which reaches OnTopPlayersTap to load the final list. The static
 * _isInitOpenTournamentTab picks the first tab in OnInitialize and is cleared in OnDisable. The
 * components' events drive the my-rank button labels and lock all checkboxes while a list is
 * showing.
 */
using UnityEngine;

public class UILeaderBoard : MonoBehaviour
{
    public UIImageButton _myRankBtn;
    public GameObject _allTimeButton;
    public GameObject _tournamentButton;
    public GameObject _topPlayerButton;
    public GameObject _topGuildButton;
    public GameObject _tournamentFameButton;
    public GameObject _arenaFameButton;
    public WebTexture _tournamentBanner;
    public UILabel _tournamentBannerLabel;
    public GameObject _tournamentBannerButton;

    public GameObject _famePlayerLabel;
    public GameObject _fameGuildLabel;
    public GameObject _pvpFamePlayerLabel;
    public GameObject _pvpFameGuildLabel;

    public UITilePosition _tabButtonRoot;

    public UILeaderboardComponent _defaultLeaderboard;
    public UILeaderboardComponent _tournamentLeaderboard;

    /// <summary>
    /// Every UICheckbox found under this object during Awake; SetUICheckBoxesEnable enables or
    /// disables them together.
    /// </summary>
    private UICheckbox[] _checkBoxes;

    /// <summary>
    /// FOR SOLVE PROBLEM TO ENTER LEADERBOARD FROM TOURNAMENT SHOP
    /// HOW TO USE THIS?- SET VALUE 'TRUE' BEFORE LEADERBOARD ENABLE
    /// </summary>
    public static bool _isInitOpenTournamentTab = false;

    /// <summary>
    /// Holds either _defaultLeaderboard or _tournamentLeaderboard. ResetCurRankList in OnInitialize
    /// assigns it first, and Update and every handler dereference it, so OnInitialize has to run
    /// before any of them.
    /// </summary>
    private UILeaderboardComponent CurLeaderboardComponent
    {
        get;
        set;
    }

    void Awake()
    {
        // Both tabs start unchecked. OnInitialize then normally takes the path that sets isChecked
        // and lets the checkbox raise its own change, rather than calling the handler itself.
        UICheckbox gsTab = transform.FindChild("TabGroup/GSTabButton").GetComponent<UICheckbox>();
        gsTab.isChecked = false;
        UICheckbox tmTab = transform.FindChild("TabGroup/TournamentTabButton").GetComponent<UICheckbox>();
        tmTab.isChecked = false;

        if (_tournamentBannerButton != null)
        {
            // Sends banner clicks to OpenTournament on this object. The banner button is optional,
            // so a missing one is simply skipped.
            _tournamentBannerButton.GetComponent<UIButtonMessage>().target = gameObject;
            _tournamentBannerButton.GetComponent<UIButtonMessage>().functionName = "OpenTournament";
        }

        _checkBoxes = transform.GetComponentsInChildren<UICheckbox>();
    }

    public void OpenTournament()
    {
        // Reads the tab from the current list type: arena types open the PvP tournament and any
        // other type opens the normal one.
        if (IsShowingArenaTap())
        {
            UITopPanel.OpenTournament(TournamentTypes.PvP);
        }
        else
        {
            UITopPanel.OpenTournament(TournamentTypes.Normal);
        }

        KontagentManager.Instance.TrackNAV("ENTERED_TOURNAMENT_SCREEN", "Button");
    }

    private void OnInitialize()
    {
        // Each call adds one handler per event, and OnDisable removes one of each. The two calls
        // are expected to alternate; an extra OnInitialize would make every event reach its
        // handler twice.
        _defaultLeaderboard._onUpdateShowMyRankButtonState += UpdateShowMyRankButtonState;
        _tournamentLeaderboard._onUpdateShowMyRankButtonState += UpdateShowMyRankButtonState;
        _defaultLeaderboard._onShowingChange += OnShowingChange;
        _tournamentLeaderboard._onShowingChange += OnShowingChange;

        // Starts on the all-time component, because the tab handlers below read the tab from the
        // current component.
        ResetCurRankList();

        if (_isInitOpenTournamentTab)
        {
            UICheckbox tournamentTab = transform.FindChild("TabGroup/TournamentTabButton").GetComponent<UICheckbox>();
            // An already checked tab gets its handler called directly, since reassigning the same
            // value is not relied on to raise a change. Otherwise the assignment makes the
            // checkbox call the handler.
            if (tournamentTab.isChecked == true)
            {
                OnTournamentTab(true);
            }
            else
            {
                tournamentTab.isChecked = true;
            }
        }
        else
        {
            UICheckbox gsTab = transform.FindChild("TabGroup/GSTabButton").GetComponent<UICheckbox>();
            if (gsTab.isChecked == true)
            {
                OnGSTab(true);
            }
            else
            {
                gsTab.isChecked = true;
            }
        }

        // Registers OnBack on the back-key stack together with this owner, the calling method's
        // name and the source line. OnBack pops the entry again.
        BackKeyManager.Instance.Push(this,
                        gameObject,
                        OnBack,
                        System.Reflection.MethodInfo.GetCurrentMethod().Name,
                        new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
    }

    void OnDisable()
    {
        _defaultLeaderboard._onUpdateShowMyRankButtonState -= UpdateShowMyRankButtonState;
        _tournamentLeaderboard._onUpdateShowMyRankButtonState -= UpdateShowMyRankButtonState;

        _defaultLeaderboard._onShowingChange -= OnShowingChange;
        _tournamentLeaderboard._onShowingChange -= OnShowingChange;

        ReleaseWebTexture();

        // Clearing the flag here means it only affects the next opening after it was set.
        _isInitOpenTournamentTab = false;
    }

    void Update()
    {
        // Runs each frame so the banner countdown keeps moving. It acts only while the tournament
        // list is showing, and only for a tab whose tournament NeedShowTournament still accepts.
        if (CurLeaderboardComponent.IsShowingTournamentList())
        {
            TournamentData curTournament = null;
            if (IsShowingTournamentTap() && NeedShowTournament(TournamentTypes.Normal))
            {
                curTournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.Normal);
            }
            else if (IsShowingArenaTap() && NeedShowTournament(TournamentTypes.PvP))
            {
                curTournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
            }
            // A tab whose tournament has ended has no current tournament, so the label keeps the
            // end text from UpdateBannerTexture.
            if (curTournament != null)
            {
                UpdateTournamentTimeLabel(curTournament._endTime);
            }
        }
    }

    private void OnBack()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }

        // Clears both components before leaving, so reopening the screen starts from fresh lists.
        _defaultLeaderboard.ResetShowMoreButton();
        _tournamentLeaderboard.ResetShowMoreButton();

        ResetAllEntryList();

        UIManager.Instance.CloseUI("ScoreBoard");
        UIManager.Instance.OpenUI("TownHome");
    }

    private void OnShowMyRank()
    {
        if (CurLeaderboardComponent.IsShowingTournamentList())
        {
            // When the open tab's tournament is neither running nor has a current or last id, the
            // end message is shown instead of the request.
            if ((IsShowingTournamentTap() && NeedShowTournament(TournamentTypes.Normal) == false)
               || (IsShowingArenaTap() && NeedShowTournament(TournamentTypes.PvP) == false))
            {
                TournamentUnable();
                return;
            }
        }

        // The backToTop label is active when the list is not at its first part (see
        // UpdateShowMyRankButtonState). In that case the button reloads the current list from the
        // top; otherwise it calls ShowMyRank.
        if (_myRankBtn.transform.FindChild("label(backToTop)").gameObject.activeSelf)
        {
            CurLeaderboardComponent.ShowList(CurLeaderboardComponent.LeaderboardType);
        }
        else
        {
            CurLeaderboardComponent.ShowMyRank();
        }
    }

    private void OnShowMore()
    {
        if(CurLeaderboardComponent.IsShowingTournamentList())
        {
            // Uses the same guard as OnShowMyRank, so "show more" is refused for a tournament that
            // has nothing left to show.
            if ((IsShowingTournamentTap() && NeedShowTournament(TournamentTypes.Normal) == false)
               || (IsShowingArenaTap() && NeedShowTournament(TournamentTypes.PvP) == false))
            {
                TournamentUnable();
                return;
            }
        }
        CurLeaderboardComponent.ShowMore();
    }

    private void OnGSTab(bool state)
    {
        if (state == true)
        {
            // The type is set first because SetTournamentEnable and the IsShowing checks read the
            // tab from it. For example, PlayerGS matches neither the tournament nor the arena
            // group. SetTournamentEnable therefore keeps PlayerGS, switches to the default
            // component and writes PlayerGS onto it.
            CurLeaderboardComponent.LeaderboardType = LeaderboardTypes.PlayerGS;

            _defaultLeaderboard.ResetTitleObject();
            _tournamentLeaderboard.ResetTitleObject();

            SetTournamentEnable(false);
            EnableTopPlayerLeaderboard();
            _tournamentButton.SetActive(false);

            _famePlayerLabel.SetActive(false);
            _fameGuildLabel.SetActive(false);
            _pvpFamePlayerLabel.SetActive(false);
            _pvpFameGuildLabel.SetActive(false);
            _myRankBtn.gameObject.SetActive(true);
            _myRankBtn.isEnabled = true;
            SetFameEnable(false);

            // Re-lays out the tab buttons after the button visibility above has changed.
            _tabButtonRoot.StartNewPositionsWithUICheck();
        }
    }

    private void OnTournamentTab(bool state)
    {
        if (state == true)
        {
            // The tournament list opens only if the tournament has something to show and is open
            // with a current entry. A finished tournament that still has a last id opens on the
            // all-time list, with the tournament button still reachable.
            bool needShowTournament = NeedShowTournament(TournamentTypes.Normal);

            CurLeaderboardComponent.LeaderboardType = LeaderboardTypes.PlayerVP;

            _defaultLeaderboard.ResetTitleObject();
            _tournamentLeaderboard.ResetTitleObject();

            if (needShowTournament && TournamentActively(TournamentTypes.Normal))
            {
                OnTournament();
            }
            else
            {
                SetTournamentEnable(false);
                EnableTopPlayerLeaderboard();
            }

            _famePlayerLabel.SetActive(false);
            _fameGuildLabel.SetActive(false);
            _pvpFamePlayerLabel.SetActive(false);
            _pvpFameGuildLabel.SetActive(false);
            _myRankBtn.gameObject.SetActive(true);
            _myRankBtn.isEnabled = true;
            SetFameEnable(false);

            _tabButtonRoot.StartNewPositionsWithUICheck();
        }
    }

    private void OnArenaTab(bool state)
    {
        if (state == true)
        {
            // Follows the same flow as the tournament tab, using the PvP tournament and the arena
            // all-time type.
            bool needShowPvpTournament = NeedShowTournament(TournamentTypes.PvP);

            CurLeaderboardComponent.LeaderboardType = LeaderboardTypes.PvpPlayerAp;

            _defaultLeaderboard.ResetTitleObject();
            _tournamentLeaderboard.ResetTitleObject();

            if (needShowPvpTournament && TournamentActively(TournamentTypes.PvP))
            {
                OnTournament();
            }
            else
            {
                SetTournamentEnable(false);
                EnableTopPlayerLeaderboard();
            }

            _famePlayerLabel.SetActive(false);
            _fameGuildLabel.SetActive(false);
            _pvpFamePlayerLabel.SetActive(false);
            _pvpFameGuildLabel.SetActive(false);
            _myRankBtn.gameObject.SetActive(true);
            _myRankBtn.isEnabled = true;
            SetFameEnable(false);

            _tabButtonRoot.StartNewPositionsWithUICheck();
        }
    }

    private void OnFameTab(bool state)
    {
        if (state == true)
        {
            _defaultLeaderboard.ResetTitleObject();
            _tournamentLeaderboard.ResetTitleObject();

            _myRankBtn.gameObject.SetActive(false);
            // Switches back to the default component first, so the IsShowing check in
            // OnTournamentFame reads that component. OnTournamentFame then sets the player hall of
            // fame type on it.
            DisableTournament();
            OnTournamentFame();

            _tabButtonRoot.StartNewPositionsWithUICheck();
        }
    }

    private void OnAllTime()
    {
        // Ignored while the current list is showing. The checkboxes are also locked during that
        // time by OnShowingChange.
        if (CurLeaderboardComponent.IsShowing)
        {
            return;
        }

        SetTournamentEnable(false);
        EnableTopPlayerLeaderboard();
    }

    private void OnTournament()
    {
        if (CurLeaderboardComponent.IsShowing)
        {
            return;
        }

        // Reached from the tournament and arena tabs. Any other tab, or a tab with nothing to
        // show, gets the end message instead.
        if ((IsShowingTournamentTap() && NeedShowTournament(TournamentTypes.Normal))
            || (IsShowingArenaTap() && NeedShowTournament(TournamentTypes.PvP)))
        {
            SetTournamentEnable(true);
            EnableTopPlayerLeaderboard();
        }
        else
        {
            TournamentUnable();
        }
    }

    private void OnTopPlayersTap(bool state)
    {
        if (state == true)
        {
            // Starts from the current type, so a type outside every group below reshows its
            // current list. For example, the tournament tab with the tournament list open gives
            // PlayerTournament and loads the player banner.
            LeaderboardTypes tempLbType = CurLeaderboardComponent.LeaderboardType;

            if (IsShowingGearScoreTap())
            {
                tempLbType = LeaderboardTypes.PlayerGS;

				KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_GS", "Button", "PLAYER");
            }
            else if (IsShowingTournamentTap())
            {
                if (CurLeaderboardComponent.IsShowingTournamentList())
                {
                    tempLbType = LeaderboardTypes.PlayerTournament;
                    UpdateBannerTexture(tempLbType);

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_VP_TNMT", "Button", "PLAYER");
                }
                else
                {
                    tempLbType = LeaderboardTypes.PlayerVP;

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_VP_ALLTME", "Button", "PLAYER");
                }
            }
            else if (IsShowingArenaTap())
            {
                if (CurLeaderboardComponent.IsShowingTournamentList())
                {
                    tempLbType = LeaderboardTypes.PvpPlayerTournamentMmr;
                    UpdateBannerTexture(tempLbType);

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_PVP_TNMT", "Button", "PLAYER_MMR");
                }
                else
                {
                    tempLbType = LeaderboardTypes.PvpPlayerAp;

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_PVP_ALLTIME", "Button", "PLAYER");
                }
            }
            else if (IsShowingFameTap())
            {
                if (IsShowingPvpFame())
                {
                    tempLbType = LeaderboardTypes.PvpHallOfFamePlayer;
                    _famePlayerLabel.SetActive(false);
                    _pvpFamePlayerLabel.SetActive(true);
                    _fameGuildLabel.SetActive(false);
                    _pvpFameGuildLabel.SetActive(false);
                }
                else
                {
                    tempLbType = LeaderboardTypes.HallOfFamePlayer;
                    _famePlayerLabel.SetActive(true);
                    _pvpFamePlayerLabel.SetActive(false);
                    _fameGuildLabel.SetActive(false);
                    _pvpFameGuildLabel.SetActive(false);
                }
            }

            CurLeaderboardComponent.ShowList(tempLbType);
            // Hall of fame lists have no my-rank button.
            _myRankBtn.gameObject.SetActive(!IsShowingFameTap());
        }
    }

    private void OnTopGuildsTap(bool state)
    {
        if (state == true)
        {
            // Starts from the current type, like OnTopPlayersTap, but maps each group to its guild
            // list.
            LeaderboardTypes tempLbType = CurLeaderboardComponent.LeaderboardType;

            if (IsShowingGearScoreTap())
            {
                tempLbType = LeaderboardTypes.GuildGS;

				KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_GS", "Button", "GUILD");
            }
            else if (IsShowingTournamentTap())
            {
                if (CurLeaderboardComponent.IsShowingTournamentList())
                {
                    tempLbType = LeaderboardTypes.GuildTournament;
                    UpdateBannerTexture(tempLbType);

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_VP_TNMT", "Button", "GUILD");
                }
                else
                {
                    tempLbType = LeaderboardTypes.GuildVP;

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_VP_ALLTME", "Button", "GUILD");
                }
            }
            else if (IsShowingArenaTap())
            {
                if (CurLeaderboardComponent.IsShowingTournamentList())
                {
                    tempLbType = LeaderboardTypes.PvpGuildTournamentAp;
                    UpdateBannerTexture(tempLbType);

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_PVP_TNMT", "Button", "GUILD");
                }
                else
                {
                    tempLbType = LeaderboardTypes.PvpGuildAp;

                    KontagentManager.Instance.TrackNAV("ENTERED_LEADERBOARD_PVP_ALLTIME", "Button", "GUILD");
                }
            }
            else if (IsShowingFameTap())
            {
                if (IsShowingPvpFame())
                {
                    tempLbType = LeaderboardTypes.PvpHallOfFameGuild;
                    _famePlayerLabel.SetActive(false);
                    _pvpFamePlayerLabel.SetActive(false);
                    _fameGuildLabel.SetActive(false);
                    _pvpFameGuildLabel.SetActive(true);
                }
                else
                {
                    tempLbType = LeaderboardTypes.HallOfFameGuild;
                    _famePlayerLabel.SetActive(false);
                    _pvpFamePlayerLabel.SetActive(false);
                    _fameGuildLabel.SetActive(true);
                    _pvpFameGuildLabel.SetActive(false);
                }
            }

            CurLeaderboardComponent.ShowList(tempLbType);

            // The guild button appears only for a player with a guild name and outside the fame
            // tab; an empty or null guild name hides it.
            bool needShowMyGuildBtn = (string.IsNullOrEmpty(PlayerInfoManager.Singleton.LocalPlayerInfo._guildName) == false) && IsShowingFameTap() == false;
            _myRankBtn.gameObject.SetActive(needShowMyGuildBtn);
            if (needShowMyGuildBtn)
            {
                _myRankBtn.isEnabled = true;
            }
        }
    }

    private void OnTournamentFame()
    {
        if (CurLeaderboardComponent.IsShowing)
        {
            return;
        }

        // Hides the button for the fame list now being shown and shows the button that switches to
        // the other list.
        _tournamentFameButton.SetActive(false);
        _arenaFameButton.SetActive(true);
        _famePlayerLabel.SetActive(false);
        _fameGuildLabel.SetActive(false);

        CurLeaderboardComponent.LeaderboardType = LeaderboardTypes.HallOfFamePlayer;
        CurLeaderboardComponent.ResetTitleObject();

        EnableTopPlayerLeaderboard();
    }

    /// <summary>
    /// Mirrors OnTournamentFame with the PvP hall of fame, swapping which fame button is visible.
    /// </summary>
    private void OnArenaFame()
    {
        if (CurLeaderboardComponent.IsShowing)
        {
            return;
        }

        _tournamentFameButton.SetActive(true);
        _arenaFameButton.SetActive(false);
        _famePlayerLabel.SetActive(false);
        _fameGuildLabel.SetActive(true);

        CurLeaderboardComponent.LeaderboardType = LeaderboardTypes.PvpHallOfFamePlayer;
        CurLeaderboardComponent.ResetTitleObject();

        EnableTopPlayerLeaderboard();
    }

    /// <summary>
    /// Reaches OnTopPlayersTap either directly or through the checkbox change. As a result, every
    /// tab switch ends by showing the player list for the chosen type.
    /// </summary>
    private void EnableTopPlayerLeaderboard()
    {
        UICheckbox checkBox = _topPlayerButton.GetComponent<UICheckbox>();
        if (checkBox.isChecked == true)
        {
            OnTopPlayersTap(true);
        }
        else
        {
            checkBox.isChecked = true;
        }
    }

    #region common logic

    private void UpdateShowMyRankButtonState(bool isShowingFirst)
    {
        // Changes labels only while the button is visible. For example, isShowingFirst true on a
        // guild list shows myGuild and hides backToTop and myRank, while false shows only
        // backToTop.
        if (_myRankBtn.gameObject.activeSelf)
        {
            _myRankBtn.transform.FindChild("label(backToTop)").gameObject.SetActive(!isShowingFirst);
            _myRankBtn.transform.FindChild("label(myRank)").gameObject.SetActive(isShowingFirst && CurLeaderboardComponent.IsShowingPlayerList());
            _myRankBtn.transform.FindChild("label(myGuild)").gameObject.SetActive(isShowingFirst && CurLeaderboardComponent.IsShowingGuildList());
        }
    }

    private void SetTournamentEnable(bool isEnable)
    {
        // Read before the component switch, so GS and fame types carry over when no branch below
        // replaces them.
        LeaderboardTypes curLbType = CurLeaderboardComponent.LeaderboardType;

        _defaultLeaderboard.ResetShowMoreButton();
        _tournamentLeaderboard.ResetShowMoreButton();

        _allTimeButton.SetActive(isEnable);
        // The tournament button shows only when leaving the tournament list on a tab whose
        // tournament is running or still has a current or last id.
        bool needShowTournamentButton = ((IsShowingTournamentTap() && NeedShowTournament(TournamentTypes.Normal))
            || (IsShowingArenaTap() && NeedShowTournament(TournamentTypes.PvP)));
        _tournamentButton.SetActive(isEnable == false && needShowTournamentButton);

        _defaultLeaderboard.gameObject.SetActive(isEnable == false);
        _tournamentLeaderboard.gameObject.SetActive(isEnable);

        if (isEnable)
        {
            // Any tab other than the tournament tab, arena included, gets the PvP player
            // tournament type here.
            if (IsShowingTournamentTap())
            {
                curLbType = LeaderboardTypes.PlayerTournament;
            }
            else
            {
                curLbType = LeaderboardTypes.PvpPlayerTournamentMmr;
            }

            CurLeaderboardComponent = _tournamentLeaderboard;
        }
        else
        {

            if (IsShowingTournamentTap())
            {
                curLbType = LeaderboardTypes.PlayerVP;
                // tLabel and ltLabel belong to the normal tournament, and sLabel and lsLabel
                // belong to PvP. The other tab's pair is hidden, and one label of the tab's own
                // pair shows, depending on whether that tournament is running.
                _tournamentButton.transform.FindChild("sLabel").gameObject.SetActive(false);
                _tournamentButton.transform.FindChild("lsLabel").gameObject.SetActive(false);
                _tournamentButton.transform.FindChild("tLabel").gameObject.SetActive(TournamentActively(TournamentTypes.Normal));
                _tournamentButton.transform.FindChild("ltLabel").gameObject.SetActive(!TournamentActively(TournamentTypes.Normal));
            }
            else if (IsShowingArenaTap())
            {
                curLbType = LeaderboardTypes.PvpPlayerAp;
                _tournamentButton.transform.FindChild("tLabel").gameObject.SetActive(false);
                _tournamentButton.transform.FindChild("ltLabel").gameObject.SetActive(false);
                _tournamentButton.transform.FindChild("sLabel").gameObject.SetActive(TournamentActively(TournamentTypes.PvP));
                _tournamentButton.transform.FindChild("lsLabel").gameObject.SetActive(!TournamentActively(TournamentTypes.PvP));
            }

            ResetCurRankList();
        }

        // Clears both entry lists so the newly active component does not show rows from the
        // previous type.
        ResetAllEntryList();
        // Assigned last, onto the component that is now current, so the tab information moves with
        // the switch.
        CurLeaderboardComponent.LeaderboardType = curLbType;
    }

    private void ResetCurRankList()
    {
        CurLeaderboardComponent = _defaultLeaderboard;
    }

    private void ReleaseWebTexture()
    {
        // Destroys the banner texture before dropping the reference, then unloads unused assets.
        // This runs on disable and before each banner reload.
        Object.Destroy(_tournamentBanner.targetUITexture.mainTexture);
        _tournamentBanner.targetUITexture.mainTexture = null;
        Resources.UnloadUnusedAssets();
    }

    private void ResetAllEntryList()
    {
        _defaultLeaderboard.ResetEntryList();
        _tournamentLeaderboard.ResetEntryList();
    }

    #endregion

    #region normal version

    private void DisableTournament()
    {
        _defaultLeaderboard.ResetShowMoreButton();
        _tournamentLeaderboard.ResetShowMoreButton();
        // Also disables the my-rank button. The fame tab hides it anyway, so no rank request goes
        // out from there.
        _myRankBtn.isEnabled = false;
        _allTimeButton.SetActive(false);
        _tournamentButton.SetActive(false);

        _defaultLeaderboard.gameObject.SetActive(true);
        _tournamentLeaderboard.gameObject.SetActive(false);

        ResetCurRankList();
        ResetAllEntryList();
    }

    #endregion

    #region famer

    private void SetFameEnable(bool isEnable)
    {
        _tournamentFameButton.SetActive(isEnable);
        _arenaFameButton.SetActive(isEnable);
    }

    #endregion

    #region option method

    private bool NeedShowTournament(TournamentTypes t)
    {
        // True for a running tournament or one with a current or last id. This keeps a finished
        // tournament's results reachable.
        return TournamentActively(t) || string.IsNullOrEmpty(TournamentManager.Instance.GetCurOrLastTournamentIds(t)) == false;
    }

    private bool TournamentActively(TournamentTypes t)
    {
        // Both conditions are required: the tournament must be open and must have a current
        // TournamentData.
        return TournamentManager.IsTournamentOpen(t) && TournamentManager.Instance.GetCurrentTournament(t) != null;
    }

    private void TournamentUnable()
    {
        // Arena tabs use the season message; every other tab uses the tournament message.
        string message = "IDS_TOURNAMENT_END";
        if(IsShowingArenaTap())
        {
            message = "IDS_SEASON_END";
        }
        UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get(message), string.Empty, MB_TYPE.MB_OK);

        // Also hides the tournament button, resets both show-more buttons and disables my rank, so
        // no further requests are made for the ended tournament.
        _tournamentButton.SetActive(false);
        _defaultLeaderboard.ResetShowMoreButton();
        _tournamentLeaderboard.ResetShowMoreButton();
        _myRankBtn.isEnabled = false;
    }

    private void UpdateTournamentTimeLabel(System.DateTime endTime)
    {
        _tournamentBannerLabel.text = string.Format(Localization.instance.Get("IDS_ENDS_IN"), TimeUtils.GetSurplusTimeString(endTime));
    }

    private void OnShowingChange(bool showing)
    {
        // While a component reports showing, every collected checkbox is disabled, so the tab and
        // list cannot change before the list finishes.
        SetUICheckBoxesEnable(showing == false);
    }

    private void SetUICheckBoxesEnable(bool isEnable)
    {
        if (_checkBoxes != null)
        {
            foreach (var checkBox in _checkBoxes)
            {
                checkBox.enabled = isEnable;
            }
        }
    }

    /// <summary>
    /// Tabs are recognised by groups of LeaderboardType values on the current component; each group
    /// covers both player and guild lists.
    /// </summary>
    private bool IsShowingGearScoreTap()
    {
        return CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PlayerGS
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.GuildGS;
    }

    private bool IsShowingTournamentTap()
    {
        return CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PlayerVP
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.GuildVP
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PlayerTournament
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.GuildTournament;
    }

    private bool IsShowingArenaTap()
    {
        return CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpPlayerAp
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpGuildAp
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpPlayerTournamentMmr
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpGuildTournamentAp;
    }

    private bool IsShowingFameTap()
    {
        return CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.HallOfFamePlayer
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.HallOfFameGuild
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpHallOfFamePlayer
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpHallOfFameGuild;
    }

    private bool IsShowingPvpFame()
    {
        return CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpHallOfFamePlayer
            || CurLeaderboardComponent.LeaderboardType == LeaderboardTypes.PvpHallOfFameGuild;
    }

    private void UpdateBannerTexture(LeaderboardTypes lbType)
    {
        // Arena types use the PvP tournament; every other type uses the normal one.
        TournamentTypes tt = TournamentTypes.Normal;
        TournamentData tournamentData = null;
        if (IsShowingArenaTap())
        {
            tt = TournamentTypes.PvP;
        }
        tournamentData = TournamentManager.Instance.GetCurrentTournament(tt);
        // Player and guild tournament types load different banners. Any other type keeps the
        // previous banner name.
        if (lbType == LeaderboardTypes.PlayerTournament
            || lbType == LeaderboardTypes.PvpPlayerTournamentMmr)
        {
            _tournamentBanner.targetWebTextureName = TournamentManager.Instance.GetCurOrLastTournamentPL(tt);
        }
        else if (lbType == LeaderboardTypes.GuildTournament
            || lbType == LeaderboardTypes.PvpGuildTournamentAp)
        {
            _tournamentBanner.targetWebTextureName = TournamentManager.Instance.GetCurOrLastTournamentGL(tt);
        }

        // Releases the old texture and turns the web texture off and on again, so the newly set
        // name is actually loaded.
        ReleaseWebTexture();
        _tournamentBanner.InactiveWebTexture();
        _tournamentBanner.ActiveWebTexture();

        // Without a current tournament the label shows the end message instead of a countdown,
        // using the season text for PvP.
        if (tournamentData != null)
        {
            UpdateTournamentTimeLabel(tournamentData._endTime);
        }
        else
        {
            string message = "IDS_TOURNAMENT_END";
            if (tt == TournamentTypes.PvP)
            {
                message = "IDS_SEASON_END";
            }
            _tournamentBannerLabel.text = Localization.instance.Get(message);
        }
    }

    #endregion
}
