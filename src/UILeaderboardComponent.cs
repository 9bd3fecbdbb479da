/*
 * Shows a paged leaderboard inside a draggable panel, loading ranks from the server in pages of
 * the configured size. ShowList clears the rows and requests the first page through ShowDown and
 * ShowRange, which track the loaded window in _startIndex and _endIndex; ShowMore extends that
 * window downward, and dragging to the top extends it upward through ShowUp. IsShowing marks a
 * pending request, and new requests are refused while it is set. Rank responses go to AddItems,
 * except gear score pages, which first fetch each player's gearscore attribute. ShowMyRank looks
 * up the local entry and reloads the list centred on it.
 */
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Telbeto;

public class UILeaderboardComponent : MonoBehaviour 
{
	/// <summary>
	/// Per-type configuration: _scoreBoardNames is a format string whose {0} is filled by
	/// GetCurLeaderboardName, and _displayLineCount is the page size of each request.
	/// </summary>
	[System.Serializable]
	public class LeaderboardListData
	{
		public string				_typeName;
		public LeaderboardTypes		_type;
		public GameObject			_titlesPrefab;
		public GameObject			_itemPrefab;
		public string				_scoreBoardNames;
		public int					_displayLineCount;
    }
	public delegate void OnShowingChange(bool isEnable);
	public delegate void OnUpdateShowMyRankButtonState(bool isShowingFirst);
	/// <summary>
	/// Tells AddItems how to move the panel after the next page arrives; AddItems sets it back to
	/// None once done.
	/// </summary>
	public enum ScrollRollType
	{
		None,
		Default,
		Stop,
		GoToTarget,
		GoToMyRankTarget
	}
	
	public GameObject 			_rankList;
	public UIGrid 				_entryGrid;
	public GameObject			_titleAnchor;
	public GameObject 			_showMoreBtn;

	public LeaderboardTypes		_defaultType;
	public LeaderboardListData[] _listData;
	
	public OnShowingChange		_onShowingChange;
    public OnUpdateShowMyRankButtonState _onUpdateShowMyRankButtonState;

	public GameObject			_parentUIObj;

	private bool 				_isShowing = false;
	
	private LeaderboardTypes 	_leaderboardType;
	private GameObject			_titleObject;
	/// <summary>
	/// Absolute rank that AddItems scrolls to: the player's own rank for GoToMyRankTarget, or the
	/// previous first rank for Stop.
	/// </summary>
	private long 				_targetIndex;
	
	private ScrollRollType		_scrollRollType = ScrollRollType.Default;
	/// <summary>
	/// -1 until a response reports the total. _startIndex and _endIndex bound the loaded ranks, and
	/// _currentStartIndex is the first rank of the request in flight, used to turn page ranks into
	/// absolute ones.
	/// </summary>
	private long 				_totalEntries = -1;
	private long 				_currentStartIndex = 1;
	private long 				_startIndex = 1;
	private long 				_endIndex = 1;
	
	/// <summary>
	/// Hold a PlayerGS page between the rank response and the attribute response; both are cleared
	/// when the attribute response arrives.
	/// </summary>
	private Dictionary<string, string>	_playerExtraInfo			= new Dictionary<string, string>();
	private List<RankedLeaderboardEntry> _playerExtraEntries 		= new List<RankedLeaderboardEntry>();
	
	/// <summary>
	/// Acts as the busy flag, true while a request is pending; the callback fires only on an actual
	/// change.
	/// </summary>
	public bool IsShowing
	{	
		get
		{	
			return _isShowing;
		}
		set
		{	
			if (_isShowing != value)
			{
				_isShowing = value;
				if (_onShowingChange != null)
					_onShowingChange(value);
			}
		}
	}
	
	private LeaderboardListData GetLeaderboardListData()
	{
		return GetLeaderboardListData(_leaderboardType);
	}
	
	/// <summary>
	/// Linear search over _listData; returns null when no entry has the given type.
	/// </summary>
	private LeaderboardListData GetLeaderboardListData(LeaderboardTypes lt)
	{
		foreach (LeaderboardListData ls in _listData)
			if (ls._type == lt)
				return ls;
		return null;
	}
	
	public LeaderboardTypes LeaderboardType
	{
		get
		{
			return _leaderboardType;
		}
		set
		{
			_leaderboardType = value;
			
		}
	}
	
	void Awake()
	{
		// A tilde sorts after digits, letters and spaces in ordinal comparison, so this name
		// orders after the rows' padded hexadecimal names.
		_showMoreBtn.name = "~Show more button at end";
	}
	
	void OnEnable()
	{	
		// Every enable starts on the default type; the drag handler is added here and removed in
		// OnDisable, so it is subscribed once per enable.
		_leaderboardType = _defaultType;
		_rankList.GetComponent<UIDraggablePanel>().onDragFinished += OnDragFinished;
	}
	
	void OnDisable() 
	{
		// Clearing the busy flag makes the response handlers drop any reply that arrives after the
		// component is disabled.
		IsShowing = false;
		_rankList.GetComponent<UIDraggablePanel>().onDragFinished -= OnDragFinished;
	}
	
	/// <summary>
	/// When the loaded window starts at rank 1, it asks the server for the local player's or
	/// guild's entry, and OnGetEntryResponse reloads around it; otherwise it reloads from rank 1.
	/// The guild lookup is skipped when the player has no guild name.
	/// </summary>
	public void ShowMyRank() 
	{	
		if (IsShowing)
			return;
		if (_startIndex == 1)
		{	
			if (IsShowingPlayerList()) 
			{	
				IsShowing = true;
                List<string> names = new List<string>();
				names.Add(GluonManager.Instance.AccountName);
				Gluon.Instance.GetLeaderboardEntries(GetCurLeaderboardName(), names, 
				                                     EntityType.PLAYER, OnGetEntryResponse, 15f);
			} 
			else if (IsShowingGuildList() && !string.IsNullOrEmpty(PlayerInfoManager.Singleton.LocalPlayerInfo._guildName))
			{	
				IsShowing = true;
                List<string> names = new List<string>();
				names.Add(PlayerInfoManager.Singleton.LocalPlayerInfo._guildName);
                Gluon.Instance.GetLeaderboardEntries(GetCurLeaderboardName(), names, 
				                                     EntityType.PLAYER, OnGetEntryResponse, 15f);
			}
		} 
		else
			ShowList(_leaderboardType, 0, ScrollRollType.Default);
	}
	
	private void OnShowMore()
	{	
		ShowMore();
	}
	
	public void ShowMore()
	{	
		if (IsShowing)
			return;
		ShowDown(ScrollRollType.Default);
	}
	
	public void ShowList(LeaderboardTypes listType)
	{	
		ShowList(listType, 0, ScrollRollType.Default);
	}
	
	/// <summary>
	/// Clears the rows, rebuilds the title when the type changes or none exists, forgets the total,
	/// and loads the page after startIndex: with a page of 20, startIndex 40 sets _startIndex to 41
	/// and _endIndex to 40, then requests 41 to 60, while 0 or less requests 1 to 20.
	/// </summary>
	public void ShowList(LeaderboardTypes listType, long startIndex, ScrollRollType srt)
	{	
		if (IsShowing)
			return;
		ResetEntryList();
		if (_leaderboardType != listType || _titleObject == null)
		{	
			_leaderboardType = listType;
			ResetTitleObject();
			GameObject titlePrefab = GetLeaderboardListData(listType)._titlesPrefab;
			if (titlePrefab != null)
				_titleObject = NGUITools.AddChild(_titleAnchor, titlePrefab, true);
		}
		_totalEntries = -1;
		if (startIndex <= 0)
			startIndex = 0;
		_startIndex = startIndex + 1;
		_endIndex = startIndex;
		ShowDown(srt);
	}
	
	private void ShowUp(ScrollRollType srt)
	{	
		_scrollRollType = srt;
		// Requests the page before the loaded window: with _startIndex 41 and a page of 20 it asks
		// for 21 to 40, and ShowRange raises a start below 1 to 1.
		ShowRange(_startIndex - GetLeaderboardListData()._displayLineCount, _startIndex - 1);
	}
	
	private void ShowDown(ScrollRollType srt)
	{	
		_scrollRollType = srt;
		ShowRange(_endIndex + 1, _endIndex + GetLeaderboardListData()._displayLineCount);
	}
	
	/// <summary>
	/// Clamps the range to 1 through the known total and widens the loaded window to cover it
	/// before the request. With a total of 45 and _endIndex 40, ShowDown's 41 to 60 becomes 41 to
	/// 45; a start past the total sends nothing.
	/// </summary>
	private void ShowRange(long startIndex, long endIndex)
	{	
		if (IsShowing)
			return;
		if (_totalEntries >= 0 && startIndex > _totalEntries)
			return;
		if (startIndex <= 0)
			startIndex = 1;
		if (_startIndex > startIndex)
			_startIndex = startIndex;
		if (endIndex < startIndex)
			endIndex = startIndex;
		if (_totalEntries >= 0 && endIndex > _totalEntries)
			endIndex = _totalEntries;
		if (_endIndex < endIndex)
			_endIndex = endIndex;
		
		_currentStartIndex = startIndex;
		IsShowing = true;
		Gluon.Instance.GetLeaderboardEntriesByRankRange(GetCurLeaderboardName(), startIndex, endIndex, 
		                                                EntityType.PLAYER, OnGetRankListResponse, 15f);
	}
	
	private void OnGetRankListResponse(GetLeaderboardEntriesByRankRangeMessage getLeaderboardEntriesByRankRangeMessage)
	{	
		// A response arriving after the busy flag was cleared, for example by OnDisable, is
		// ignored.
		if (!IsShowing)
            return;
		if (getLeaderboardEntriesByRankRangeMessage.succeeded) 
		{
			_totalEntries = getLeaderboardEntriesByRankRangeMessage.response.totalEntries;
			// if player rank list also need player's extra info, another request should be send
            List<RankedLeaderboardEntry> entries = getLeaderboardEntriesByRankRangeMessage.response.entries;
            // Gear score rows need per-player attributes, so the entries are kept and a second
            // request asks for gearscore; IsShowing stays true until OnPlayerGSResponse.
            if (_leaderboardType == LeaderboardTypes.PlayerGS) 
			{	
				_playerExtraEntries.Clear();
				_playerExtraEntries.AddRange(entries);
                List<string> userIdList = new List<string>();
				foreach (RankedLeaderboardEntry entry in entries)
                    userIdList.Add(entry.ownerId);
                List<string> userAttributeList = new List<string>();
                userAttributeList.Add("gearscore");
				Gluon.Instance.GetAttributesForPlayers(userIdList, 
			    	                                   userAttributeList, OnPlayerGSResponse, 15f);
			} 
			else 
			{	
				AddItems(entries, null);
				IsShowing = false;
			}
		} 
		else
            IsShowing = false;
	}
	
	/// <summary>
	/// Maps each player id to its first attribute value as a string, or an empty string when it has
	/// none, then builds the kept entries. On failure no rows are added, but the busy flag is still
	/// cleared.
	/// </summary>
	public void OnPlayerGSResponse(GetAttributesForPlayersMessage getAttributesForPlayersMessage)
	{	
		_playerExtraInfo.Clear();
		if (getAttributesForPlayersMessage.succeeded) 
		{	
            List<PlayerAndAttributes> playerAndAttributesList = getAttributesForPlayersMessage.response.playerAndAttributesList;
            foreach (PlayerAndAttributes playerAndAttributes in playerAndAttributesList)
			{	
				if (playerAndAttributes.attributes.Count > 0)
					_playerExtraInfo[playerAndAttributes.playerInfo.playerId] = playerAndAttributes.attributes[0].value.ToString();
				else
					_playerExtraInfo[playerAndAttributes.playerInfo.playerId] = string.Empty;
			}
			AddItems(_playerExtraEntries, _playerExtraInfo);
		} 
		_playerExtraEntries.Clear();
		_playerExtraInfo.Clear();
		IsShowing = false;
	}
	
	private void AddItems(List<RankedLeaderboardEntry> entries, Dictionary<string, string> playerExtraInfo)
	{	
		foreach (RankedLeaderboardEntry entry in entries) 
		{
            GameObject leaderboardEntryObject = NGUITools.AddChild(_entryGrid.gameObject, GetLeaderboardListData()._itemPrefab, true);
		    if(_leaderboardType == LeaderboardTypes.RaidBoss)
			{
				UIRaidBossLeaderBoardItem raidBossLeaderboardItem = 
					leaderboardEntryObject.GetComponent<UIRaidBossLeaderBoardItem>();
				// Raid boss rows compute the absolute rank the same way as UILeaderBoardItem and
				// name the object identically.
				long rankNo = (entry.entryValueRank + _currentStartIndex - 1);
				leaderboardEntryObject.name = string.Format("{0,16:X}", rankNo);
			
				raidBossLeaderboardItem.SetData(_parentUIObj.GetComponent<UIRaidBossMain>(),
                                                new RaidBossPlayerInfo(
                                                    entry.ownerId, entry.extraInfo, (long)(int)rankNo, (int)entry.value));
				
				// When the local player's row shows a rank different from the stored one, the
				// event rank is updated and listeners are notified.
				if (GluonManager.Instance.AccountName == entry.ownerId &&
			    	RaidBossEventManager.Instance.eventInfo.myRank != rankNo)
				{
					RaidBossEventManager.Instance.eventInfo.myRank = rankNo;
					RaidBossEventManager.Instance.InvokeEventLeaderBoardUpdated();
				}
			}
			else
			{
				UILeaderBoardItem leaderboardItem = leaderboardEntryObject.GetComponent<UILeaderBoardItem>();
				string gsJsonValue = string.Empty;
				if (playerExtraInfo != null)
					gsJsonValue = playerExtraInfo[entry.ownerId];
				leaderboardItem.SetData(entry, _currentStartIndex, _leaderboardType, gsJsonValue);
			}
        }
        
		// The show more button goes into the grid while ranks past _endIndex remain; otherwise it
		// is parked back under this component.
		if (_endIndex < _totalEntries)
			AddShowMoreButton();
		else
			ResetShowMoreButton();
		
		UIScrollBar scrollBar = _rankList.GetComponentInChildren<UIScrollBar>();
		UIDraggablePanel draggablePanel = _rankList.GetComponent<UIDraggablePanel>();
		
		// Rows are repositioned before bounds are read, so the scroll math sees the new content.
		_entryGrid.Reposition();
		
		// Visible height is the content height times the scroll bar's size fraction.
		float panelHeight = draggablePanel.bounds.size.y * scrollBar.barSize;
		
		if (_scrollRollType == ScrollRollType.GoToTarget || _scrollRollType == ScrollRollType.GoToMyRankTarget)
		{	
			// after init list, goto middle of list
			float distance = _entryGrid.cellHeight * (_targetIndex - _startIndex + 1) - panelHeight/2;
			// Rank 57 in a window starting at 48 sits 10 cells down; the spring moves it to
			// mid-panel.
			SpringPanel.Begin(draggablePanel.gameObject, draggablePanel.transform.localPosition + Vector3.up * distance, 13);
		}
		else if (_scrollRollType == ScrollRollType.Stop)
		{	
			// Stop follows a prepend: _targetIndex holds the old first rank, so moving by the
			// difference keeps the previous top row in view (41 minus 21 gives 20 cells). The
			// panel disabled in OnDragFinished is re-enabled here.
			float distance = _entryGrid.cellHeight * (_targetIndex - _startIndex);
			draggablePanel.MoveRelative(new Vector3(0, distance, 0));
			draggablePanel.enabled = true;
		}
		else if (_scrollRollType == ScrollRollType.Default && scrollBar.scrollValue <= 0.00001f)
		{	
			// after expand list, keep current position
			float distance = panelHeight / 2;
			draggablePanel.MoveRelative(new Vector3(0, -distance, 0));
			draggablePanel.RestrictWithinBounds(false);
		}
		
		// Reports false after jumping to the player's rank; otherwise reports whether the window
		// starts at rank 1.
		if (_onUpdateShowMyRankButtonState != null)
            _onUpdateShowMyRankButtonState(_scrollRollType == ScrollRollType.GoToMyRankTarget ? false : _startIndex <= 1);
		
		// Reset so that later loads don't repeat this scroll unless a caller sets a mode again.
		_scrollRollType = ScrollRollType.None;
	}
	
	private void OnGetEntryResponse(GetLeaderboardEntriesMessage getLeaderboardEntriesMessage)
	{	
		// Drops the reply if nothing is pending. The flag must be cleared here, since ShowList
		// below refuses to run while it is set.
		if (IsShowing)
            IsShowing = false;
        else
        {
            return;
        }
		if (getLeaderboardEntriesMessage.succeeded) 
		{	
            List<RankedLeaderboardEntry> entries = getLeaderboardEntriesMessage.response.entries;
			// Exactly one entry centres a new list: rank 57 with a page of 20 starts at 47 and
			// loads 48 to 67, while rank 5 clamps to 1 through 20. Anything else shows the
			// cannot-find message.
			if (entries.Count == 1)
			{	
				foreach (RankedLeaderboardEntry entry in entries) 
				{	
					_targetIndex = entry.entryValueRank;
					ShowList(_leaderboardType, _targetIndex - GetLeaderboardListData()._displayLineCount / 2, 
                        ScrollRollType.GoToMyRankTarget);
					return;
				}
			}
		}
        UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CANNOT_FIND_MY_RANK"), string.Empty, MB_TYPE.MB_OK, null, true);
	}
	
	public void ResetEntryList()
	{	
		// The show more button is parked outside the grid first so it survives the row
		// destruction.
		ResetShowMoreButton();
		// Children are copied to a list before destruction so the transform is not modified while
		// it is being enumerated.
		List<Transform> transformList = new List<Transform>();
		foreach (Transform child in _entryGrid.transform)
			transformList.Add(child);
		foreach (Transform child in transformList) 
		{
			child.parent = null;	// UIGrid must be reset to null first !!!
            NGUITools.Destroy(child.gameObject);
		}
		transformList.Clear();
		// Scroll and clip offsets are reset only while the list is active in the hierarchy.
		if (_rankList.activeInHierarchy) 
		{
			_rankList.GetComponentInChildren<UIScrollBar>().scrollValue = 0;
			UIPanel panel = _rankList.GetComponent<UIPanel>();
			Vector4 clipRange = panel.clipRange;
			clipRange.x = 0f;
			panel.clipRange = clipRange;
			Vector3 position = panel.transform.localPosition;
			position.x = 0f;
			panel.transform.localPosition = position;
			_rankList.GetComponent<UIDraggablePanel>().ResetPosition();
		}
	}
	
	private void OnDragFinished()
	{	
		UIScrollBar scrollBar = _rankList.GetComponentInChildren<UIScrollBar>();
		UIDraggablePanel draggablePanel = _rankList.GetComponent<UIDraggablePanel>();
		float panelHeight = draggablePanel.bounds.size.y * scrollBar.barSize;
		// Acts only when earlier ranks exist and the scroll bar is at the top.
		if (_startIndex > 1 && scrollBar.scrollValue < 0.00001f)
		{	
				// Dragging back near the top while earlier ranks exist loads the previous page.
				// The load is only started when no request is pending, and dragging is paused while
				// it runs: its Stop-mode load enables the panel again.
				if (_rankList.transform.localPosition.y < panelHeight/4)
				{	
						if (!IsShowing)
						{
							draggablePanel.enabled = false;
							_rankList.GetComponent<SpringPanel>().enabled = false;
							// The current first rank becomes the Stop target, so AddItems can keep
							// it in view after the prepend.
							_targetIndex = _startIndex;
							ShowUp(ScrollRollType.Stop);
						}
				}
		}
	}
	
	public void ResetShowMoreButton()
	{	
		if (_showMoreBtn.activeSelf)
		{	
			// Reparented before hiding, so the grid no longer holds it.
			_showMoreBtn.transform.parent = this.transform;
			_showMoreBtn.SetActive(false);
		}
	}
	
	private void AddShowMoreButton()
	{	
		_showMoreBtn.transform.parent = _entryGrid.transform;
		_showMoreBtn.SetActive(true);
	}
	
	public void ResetTitleObject()
	{	
		if (_titleObject != null)
		{	
			Destroy(_titleObject);
			_titleObject = null;
		}
	}
	
	public bool IsShowingTournamentList()
	{	
		return _leaderboardType == LeaderboardTypes.GuildTournament || _leaderboardType == LeaderboardTypes.PlayerTournament
			|| _leaderboardType == LeaderboardTypes.PvpPlayerTournamentMmr || _leaderboardType == LeaderboardTypes.PvpPlayerTournamentAp || _leaderboardType == LeaderboardTypes.PvpGuildTournamentAp;
	}
	
	/// <summary>
	/// These player and guild type sets decide which identity ShowMyRank looks up.
	/// </summary>
	public bool IsShowingPlayerList()
	{	
		return _leaderboardType == LeaderboardTypes.PlayerGS || _leaderboardType == LeaderboardTypes.PlayerVP 
			|| _leaderboardType == LeaderboardTypes.PlayerTournament
			|| _leaderboardType == LeaderboardTypes.PvpPlayerTournamentAp || _leaderboardType == LeaderboardTypes.PvpPlayerTournamentMmr
			|| _leaderboardType == LeaderboardTypes.PvpPlayerAp || _leaderboardType == LeaderboardTypes.PlayerRankInSurvivalMode;
	}
	
	public bool IsShowingGuildList()
	{	
		return _leaderboardType == LeaderboardTypes.GuildGS || _leaderboardType == LeaderboardTypes.GuildVP 
			|| _leaderboardType == LeaderboardTypes.GuildTournament || _leaderboardType == LeaderboardTypes.PvpGuildAp || _leaderboardType == LeaderboardTypes.PvpGuildTournamentAp;
	}

    /// <summary>
    /// Fills {0} in the configured name with the raid event's leaderboard name when its data is
    /// valid, or with the PvP or normal tournament ids for tournament types; other types get an
    /// empty string.
    /// </summary>
    public string GetCurLeaderboardName()
    {
        string scoreBoardName = GetLeaderboardListData()._scoreBoardNames;
        string totalName = string.Empty;
        if (_leaderboardType == LeaderboardTypes.RaidBoss && 
                    RaidBossEventManager.Instance.eventInfo.dataValid)
        {
            totalName = RaidBossEventManager.Instance.eventInfo.lbName;
        }
        else if (IsShowingTournamentList())
        {
            if (_leaderboardType == LeaderboardTypes.PvpPlayerTournamentAp || 
                _leaderboardType == LeaderboardTypes.PvpPlayerTournamentMmr ||
                _leaderboardType == LeaderboardTypes.PvpGuildTournamentAp)
                totalName = TournamentManager.Instance.GetCurOrLastTournamentIds(TournamentTypes.PvP);
            else
                totalName = TournamentManager.Instance.GetCurOrLastTournamentIds(TournamentTypes.Normal);
        }
        scoreBoardName = string.Format(scoreBoardName, totalName);
        return scoreBoardName;
    }
}
