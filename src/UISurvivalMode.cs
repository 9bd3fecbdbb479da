/*
 * Runs a survival-mode screen that lists towers, then shows an endlessly scrolling map of
 * checkpoint floors for the chosen tower, plus energy and hard-currency readouts. OnInitialize
 * opens the tower list; clicking an unlocked UISurvivalModeTowerItem calls TowerSelected, which
 * builds the map once, works out checkpoint, record and friend data, and fills the floor items
 * before switching panels. Update recycles floor items from one end of the list to the other as
 * they scroll away and refreshes energy widgets every frame. The static EnterCertainTower,
 * OnEnteredTower and EnterLevel share static fields so they can act without an instance reference.
 * UIBtnDiscount separately shows a normal or discounted price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.AssetBundles;

public class UISurvivalMode : MonoBehaviour {

	#region attributes

	public UIGrid _grid;
	public GameObject _towerTemplete;
	public UIDraggablePanel _draggablePanel;
	public string _towerPreviewTexturePathPrefix;
	public string _towerPrefix = "tower_";
	/// <summary>
	/// Static so the static EnterLevel can read the tower chosen by the last TowerSelected call.
	/// </summary>
	static string _selectedTowerName = null;
	GameObject[] _items;
	/// <summary>
	/// GoToPanel activates only the entry whose index matches; index 0 is the tower list and index
	/// 1 the endless map.
	/// </summary>
	public GameObject [] _panels;

	public GameObject _mapParentNode;
	public string _mapObjectPath;
	/// <summary>
	/// Kept in ascending local y and ascending level index: item 0 is the lowest floor shown, the
	/// last item the highest.
	/// </summary>
	List<UISurvivalModeEndlessItem> _endlessItemList = new List<UISurvivalModeEndlessItem>();
	UIDraggablePanel _endlessPanel;
	GameObject _mapObject;

	public GameObject _myRankButton;
	public GameObject _topButton;

	/// <summary>
	/// Panel-local y distance from the clip centre beyond which Update moves an item to the other
	/// end.
	/// </summary>
	public int _outOfBoundDistance;
	
	public string _energyUIPath;
	public Transform [] _energyUIParents;
	/// <summary>
	/// These three arrays stay null until InitEnergyComp fills them, and it fills all three
	/// together.
	/// </summary>
	UILabel [] _energyCnts;
	UILabel [] _energyTimer;
	UIImageButton [] _energyButton;

	public UILeaderboardComponent _globalLeaderboard;
	public string _towerNameKey;
	public string _leaderboardKey;

	public GameObject _friendsListPanel;
	public GameObject _friendListGrid;
	public GameObject _friendListItem;
	public UILabel _hcLabel;
	public UILocalize _towerName;
	
	public GameObject _tutorialCollider;

	/// <summary>
	/// Keys are section start waves (multiples of the checkpoint interval) that hold at least one
	/// friend record; the value is unused.
	/// </summary>
	private Hashtable _friendRecordTable = new Hashtable();

	private int _selectedTower;
	private int _selectedTowerCheckPoint;
	private int _selectedTowerCheckPointRecord;
	private int _selectedTowerEnergyCost;


	/// <summary>
	/// Static state carried from EnterCertainTower to its OnEnteredTower callback.
	/// </summary>
	private static GameObject _towerMessageBox;
	private static int _towerToEnter;
	#endregion attributes

	#region methods

	/// <summary>
	/// Shows the tower list, rebuilds its items and builds the energy widgets on first use; the
	/// currency subscription and back-key entry made here are undone in OnClose.
	/// </summary>
	void OnInitialize()
	{

		int hc = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
		_hcLabel.text = Utils.GetSplitNumberString(hc);
		
		GoToPanel (0);
		RefreshTowerList ();
		InitEnergyComp ();

		PlayerInfoManager.Singleton.AccountProfile._OnHardCurrencyChanged += OnHardCurrencyChanged;

		if( BackKeyManager.Instance ) 
			BackKeyManager.Instance.Push( this, gameObject, OnClose, System.Reflection.MethodInfo.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber() );
	}

	void ClearTowerList()
	{
		if( _items != null )
		{
			foreach (GameObject item in _items) {
				Destroy(item);
			}
		}
		_items = null;
	}

	void RefreshTowerList()
	{
		ClearTowerList ();
		
		int count = TowerManager.Instance.TowerCount;
		
		// A count of zero leaves an empty array and an empty grid.
		_items = new GameObject [count];
		
		for (int i=0; i<count; i++) {
			_items [i] = NGUITools.AddChild (_grid.gameObject, _towerTemplete);
			// Suffixes the template name with the index, e.g. template "Tower" gives "Tower0",
			// "Tower1".
			_items[i].name = _towerTemplete.name + i.ToString ();
			
			UISurvivalModeTowerItem item = _items[i].GetComponent<UISurvivalModeTowerItem>();
			// The index doubles as the tower id that TowerSelected later turns into a name.
			item.Init(this, i, TowerManager.Instance.IsTowerUnlocked(i));
		}
		_grid.Reposition ();

		_draggablePanel.SetDragAmount( 0.0f, 0.0f, false );
	}

	void InitEndlessList()
	{

		// Built once per opening; OnClose destroys the map and clears _endlessPanel so the next
		// selection rebuilds it.
		if( _endlessPanel == null )
		{
			//create map
     		GameObject mapRes = AssetBundles.Load(_mapObjectPath, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
			mapRes = NGUITools.AddChild(null, mapRes);
			_mapObject = mapRes;
			_endlessPanel = mapRes.GetComponentInChildren<UIDraggablePanel>();
			UISurvivalModeEndlessItem[] itemList = mapRes.GetComponentsInChildren<UISurvivalModeEndlessItem>();
			// Each item's _itemIndex must be a distinct value in 0..Length-1, or the store below
			// goes out of range or leaves a null slot.
			UISurvivalModeEndlessItem[] sortedItemList = new UISurvivalModeEndlessItem[ itemList.Length ];
			foreach (UISurvivalModeEndlessItem item in itemList) {
				sortedItemList[item._itemIndex] = item;
			}
			itemList = sortedItemList;
			_endlessItemList.Clear();
			UISurvivalModeEndlessItem currItem = null;
			// Stacks the items upward in index order: the first sits at the origin, each later one
			// just above its predecessor.
			foreach (UISurvivalModeEndlessItem item in itemList) {
				item._mgr = this;
				_endlessItemList.Add(item);
				item.Reposition(currItem);
				currItem = item;
			}

			Transform trans = mapRes.transform;
			trans.parent = _mapParentNode.transform;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;
			// Matches the parent's layer so the map renders alongside its parent node.
			mapRes.layer = _mapParentNode.layer;
			_endlessPanel.onDragFinished = OnFinishDragging;
		}
	}

	void InitEnergyComp()
	{
		// Only the first call builds the widgets; later calls reuse the arrays.
		if( _energyCnts == null && _energyTimer == null && _energyButton == null )
		{
			GameObject resObj = AssetBundles.Load(_energyUIPath, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
			List<UILabel> cntLabel = new List<UILabel>();
			List<UILabel> timerLabel = new List<UILabel>();
			List<UIImageButton> energyBtn = new List<UIImageButton>();
			foreach (Transform parent in _energyUIParents) {
				GameObject obj = Instantiate(resObj) as GameObject;
				Transform objTrans = obj.transform;
				objTrans.parent = parent;
				objTrans.localPosition = Vector3.zero;
				objTrans.localRotation = Quaternion.identity;
				objTrans.localScale = Vector3.one;
				obj.layer = parent.gameObject.layer;

				// A widget missing its "Count", "Timer" or "AddEnergy" child or component is
				// skipped, so the arrays can be shorter than _energyUIParents.
				Transform child = objTrans.FindChild("Count");
				if( child != null )
				{
					UILabel energyCnt = child.gameObject.GetComponent<UILabel>();
					if( energyCnt != null )
					{
						cntLabel.Add( energyCnt );
					}
				}

				child = objTrans.FindChild("Timer");
				if( child != null )
				{
					UILabel energyTimer = child.gameObject.GetComponent<UILabel>();
					if( energyTimer != null )
					{
						timerLabel.Add( energyTimer );
					}
				}
				child = objTrans.Find("AddEnergy");
				if( child != null )
				{
					UIButtonMessage btnMsg = child.gameObject.GetComponent<UIButtonMessage>();
					// Messages from the add-energy button are sent to this screen's object.
					btnMsg.target = gameObject;

					UIImageButton btn = child.gameObject.GetComponent<UIImageButton>();
					if( btn != null )
					{
						energyBtn.Add( btn );
					}
				}
			}
			_energyCnts = cntLabel.ToArray();
			_energyTimer = timerLabel.ToArray();
			_energyButton = energyBtn.ToArray();
		}
	}

	/// <summary>
	/// Only the tower items are destroyed here; the map stays until OnClose.
	/// </summary>
	void OnDisable() 
	{
		
		ClearTowerList();
	}

	void OnClose()
	{
		if( BackKeyManager.Instance )
		 	BackKeyManager.Instance.Pop();

		ClearTowerList();
		if( _mapObject != null )
		{
			NGUITools.Destroy(_mapObject);
			_mapObject = null;
			_endlessPanel = null;
		}
		UIManager.Instance.OpenUI( "TownHome" );
		UIManager.Instance.CloseUI( "UISurvivalMode" );

		// Pairs with the subscription made in OnInitialize.
		PlayerInfoManager.Singleton.AccountProfile._OnHardCurrencyChanged -= OnHardCurrencyChanged;
	}

	public void OnHardCurrencyChanged( int hc )
	{
		_hcLabel.text = Utils.GetSplitNumberString(hc);
	}

	/// <summary>
	/// An id outside the array deactivates every panel.
	/// </summary>
	void GoToPanel(int id)
	{
		for( int i=0; i<_panels.Length; ++i )
		{
			_panels[i].SetActive( id == i );
		}
	}

	public void TowerSelected(int id)
	{
		_selectedTower = id;
		InitEndlessList();
		// E.g. prefix "tower_" and id 3 give "tower_3".
		_selectedTowerName = _towerPrefix + _selectedTower.ToString();
		_selectedTowerCheckPoint = TowerManager.Instance.GetCheckPointInterval(_selectedTowerName);
		_selectedTowerCheckPointRecord = TowerManager.Instance.GetFarestPositionIndex(_selectedTowerName);
		_selectedTowerEnergyCost = TowerManager.Instance.GetTowerCost( _selectedTowerName );

		_friendRecordTable.Clear();
		List<FriendData> friendFatestPositionDataList = TowerManager.Instance.GetFriendFatestPositionDataListInOrder(_selectedTowerName, false);
		foreach (FriendData data in friendFatestPositionDataList) {
			int pos = data.towerFarsetPositionForSelectedTower;
			// Integer division rounds down to the section start: position 27 with interval 10
			// gives 20.
			int section = (pos/_selectedTowerCheckPoint)*_selectedTowerCheckPoint;
			if(!_friendRecordTable.Contains(section))
			{
				_friendRecordTable.Add(section, true);
			}
		}
		// Starts one section below the player's record: record 35 with interval 10 gives 2.
		int startLevelIndex = (_selectedTowerCheckPointRecord/_selectedTowerCheckPoint)-1;
		int firstItemIndex = _endlessItemList[0]._itemIndex;
		// Lowers the start by one when its parity differs from the first item's _itemIndex, then
		// clamps at 0: with first index 0, a start of 3 becomes 2, and record 5 gives -1, adjusted
		// to -2, clamped to 0.
		startLevelIndex = Mathf.Max(0, startLevelIndex-Mathf.Abs(firstItemIndex%2-startLevelIndex%2));
		foreach (UISurvivalModeEndlessItem item in _endlessItemList) {
			// Consecutive items get consecutive section waves, e.g. 20, 30, 40 for interval 10.
			SetDataToItem(item, startLevelIndex*_selectedTowerCheckPoint);
			startLevelIndex++;
		}
		string tn = string.Format(_towerNameKey, _selectedTower);
		_towerName.key = tn;
		_towerName.Localize();
		GoToPanel(1);
		
		// Points every leaderboard list at the selected tower's board.
		foreach (UILeaderboardComponent.LeaderboardListData data in _globalLeaderboard._listData) {
			data._scoreBoardNames = string.Format(_leaderboardKey, _selectedTower);
		}
		ShowTopRank();
	}

	void Update()
	{
		
		if( _endlessPanel && _endlessPanel.gameObject.activeInHierarchy )
		{
			Vector4 clipRange = _endlessPanel.panel.clipRange;
			UISurvivalModeEndlessItem lastItem = _endlessItemList[_endlessItemList.Count-1];
			// The last item's height above the clip centre in panel space.
			float lastItemDistance = _endlessPanel.panel.cachedTransform.InverseTransformPoint(lastItem.MyTransform.position).y - clipRange.y;
			// When the top item drifts too far above and the bottom floor is not level 0, the top
			// item moves below the bottom one with one section less, e.g. bottom 20, interval 10
			// gives 10; the level-0 test stops recycling below the ground floor.
			if( lastItemDistance > _outOfBoundDistance && _endlessItemList[0].LevelIndex > 0 )
			{
				_endlessItemList.Remove(lastItem);
				lastItem.Insert( _endlessItemList[0] );
				SetDataToItem(lastItem, _endlessItemList[0].LevelIndex-_selectedTowerCheckPoint);
				_endlessItemList.Insert(0, lastItem);
			}
			else
			{
				UISurvivalModeEndlessItem firstItem = _endlessItemList[0];
				float firstItemDistance = _endlessPanel.panel.cachedTransform.InverseTransformPoint(firstItem.MyTransform.position).y - clipRange.y;
				// Mirror case: when the bottom item drifts too far below, it moves above the top
				// one with one section more.
				if( firstItemDistance < -_outOfBoundDistance )
				{
					_endlessItemList.Remove(firstItem);
					firstItem.Reposition( _endlessItemList[_endlessItemList.Count-1] );
					SetDataToItem(firstItem, _endlessItemList[_endlessItemList.Count-1].LevelIndex+_selectedTowerCheckPoint);
					_endlessItemList.Add(firstItem);
				}
			}
		}

		int energy = TowerManager.Instance.EnergyPoint;
		foreach( UILabel label in _energyCnts )
		{
			label.text = energy.ToString();
		}
		string energyTimerString = Localization.instance.Get("IDS_FULL");
		// At or above the maximum the timer reads the full text and every add-energy button is
		// disabled.
		bool full = energy >= TowerManager.Instance.MaxEnergyPoint;
		if(  !full )
		{
			int timeGapSeconds = TowerManager.Instance.GetNextUpdateEnergyTimeInSeconds();
			energyTimerString = UIUtils.GetBattleTimerString(timeGapSeconds);
		}
		foreach( UILabel label in _energyTimer )
		{
			label.text = energyTimerString;
		}

		foreach( UIImageButton btn in _energyButton )
		{
			btn.isEnabled = !full;
		}
		
	}

	/// <summary>
	/// Bounds are enforced only while the ground floor is the lowest item, so the map cannot be
	/// dragged below level 0 but scrolls freely upward.
	/// </summary>
	public void OnFinishDragging()
	{
		if( _endlessItemList.Count > 0 && _endlessItemList[0].LevelIndex == 0 )
		{
			_endlessPanel.RestrictWithinBounds(false);
		}
	}

	/// <summary>
	/// A floor is unlocked when the record reaches its wave: record 35 unlocks 30 but not 40. The
	/// friend button shows when the section has a friend record.
	/// </summary>
	void SetDataToItem(UISurvivalModeEndlessItem item, int index)
	{
		bool passRewind = _selectedTowerCheckPointRecord >= index;
		item.SetInfo(index, _selectedTowerEnergyCost, passRewind, _friendRecordTable.Contains(index));
	}

	public static void EnterLevel(int index)
	{
		// The screen closes through its close handler, which also lets go of its back-key entry,
		// the hc change and the map.
		UIManager.Instance.GetUI( "UISurvivalMode" ).GetComponent<UISurvivalMode>().OnClose();
		
		// Flags for the endless run are set before the level loads.
		EndlessLevel._isEndlessLevel = true;
		RaidBossEventManager.Instance.IsRaidBoss = false;
		EndlessLevel._isTimeout = false;
		EndlessLevel._towerId = _selectedTowerName;
		EndlessLevel._startWaveIndex = index;
		
		LevelManager.Singleton.ClearBattleCounter();
		GameManager.Instance.CurrGameMode = GameManager.EW_GAME_MODE.SINGLE;
		LevelManager.Singleton.LoadLevelWithRandomConfig(_selectedTowerName, PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._difficultyLevel);
	}

	/// <summary>
	/// Takes the number after the last underscore, e.g. "tower_3" gives 3; a non-numeric last part
	/// makes Convert.ToInt32 throw FormatException.
	/// </summary>
	public static void EnterCertainTower( string TowerIndex )
	{
		string[] split = TowerIndex.Split(new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
		_towerToEnter = System.Convert.ToInt32(split[split.Length-1]);
		string waitingStr = Localization.instance.Get("IDS_GLUON_MSGBOX_RECONNECT_WAIT");
		_towerMessageBox = UIMessageBoxManager.Instance.ShowMessageBox(waitingStr,
		                                                              waitingStr,
		                                                              MB_TYPE.MB_WAITING);
		// Assignment replaces any handler set before, so only this callback receives the result.
		TowerManager.Instance.OnEnterTowerCGS = OnEnteredTower;
		TowerManager.Instance.EnterTowerMap();
	}

	/// <summary>
	/// Closes the waiting box in every case; only on success, and only if the screen opens, is the
	/// stored tower selected.
	/// </summary>
	public static void OnEnteredTower(bool succeeded)
	{
		if( _towerMessageBox != null )
		{
			UIMessageBoxManager.Instance.CloseMessageBox( _towerMessageBox );
			_towerMessageBox = null;
		}

		if( succeeded && UIManager.Instance.OpenUI( "UISurvivalMode") )
		{
			GameObject obj = UIManager.Instance.GetUI( "UISurvivalMode" );
			if( obj != null )
			{
				UISurvivalMode mgr = obj.GetComponent<UISurvivalMode>();
				if( mgr != null )
				{
					mgr.TowerSelected( _towerToEnter );
				}
			}
		}
	}

	/// <summary>
	/// wave is a section start; friends with positions in [wave, wave + interval) are listed, e.g.
	/// 20 to 29 for interval 10.
	/// </summary>
	public void OpenFriendRecord(int wave)
	{
		_friendsListPanel.SetActive(true);

		List<FriendData> friendFatestPositionDataList = TowerManager.Instance.GetFriendFatestPositionDataListInOrder(_selectedTowerName, false);
		int idx = 0;
		foreach (FriendData data in friendFatestPositionDataList) {
			if( data.towerFarsetPositionForSelectedTower >= wave 
			   && data.towerFarsetPositionForSelectedTower < wave+_selectedTowerCheckPoint )
			{
				GameObject obj = NGUITools.AddChild(_friendListGrid, _friendListItem);
				obj.name = _friendListItem.name + idx;
				UIFriendWaveLeaderBoardItem item = obj.GetComponent<UIFriendWaveLeaderBoardItem>();
				if( item != null )
				{
					item.SetData( data, _selectedTowerName, idx );
				}
				idx++;
			}
		}
		UIGrid grid = _friendListGrid.GetComponent<UIGrid>();
		if( grid != null )
		{
			grid.Reposition();
		}
	}

	/// <summary>
	/// Removes every row OpenFriendRecord added, so the next opening starts from an empty grid.
	/// </summary>
	public void CloseFriendRecord()
	{
		List<Transform> removeList = new List<Transform>();
		foreach (Transform child in _friendListGrid.transform) {
			removeList.Add( child );
		}
		foreach (Transform removeItem in removeList) {
			Destroy( removeItem.gameObject );
		}
		_friendsListPanel.SetActive(false);
	}
	
	public void OnBuyEnergy()
	{
		// Buying is offered only while energy is below the maximum.
		if( TowerManager.Instance.MaxEnergyPoint != TowerManager.Instance.EnergyPoint )
		{
			UIMessageBoxManager.Instance.ShowTowerBuyEnergy();
		}
	}

	/// <summary>
	/// The two buttons swap so the one shown always offers the other view.
	/// </summary>
	void ShowMyRank()
	{
		_myRankButton.SetActive(false);
		_topButton.SetActive(true);
		_globalLeaderboard.ShowMyRank();
	}
	
	void ShowTopRank()
	{
		_myRankButton.SetActive(true);
		_topButton.SetActive(false);
		_globalLeaderboard.ShowList(LeaderboardTypes.PlayerRankInSurvivalMode);
	}

	void OnClickBuyHC()
	{
		UIMessageBoxManager.Instance.ShowShortcutIAP( null, true );
	}

	#endregion methods
}

/// <summary>
/// One floor of the endless map; it positions itself against a neighbour, shows lock, path and
/// friend state, and handles selection and level entry.
/// </summary>
public class UISurvivalModeEndlessItem : MonoBehaviour {

	#region attributes

	public UISurvivalMode _mgr;
	public UILabel _levelNumber;
	public UILabel _energyCost;
	public int _itemIndex;

	public TweenScale _externalScale;
	public GameObject _friendListButton;
	public BoxCollider _mainButton;
	public GameObject _unselected;
	public GameObject _selected;
	public GameObject _locked;
	public GameObject _disabled;
	public GameObject _lockedPath;
	public GameObject _unlockedPath;

	public GameObject _groundFloorBorder;

	public GameObject _tutorial;
	public GameObject _tutorial_step2;

	BoxCollider _boxCollider;
	Transform _myTransform;
	int _levelIndex;
	int _energy;

	public int LevelIndex
	{
		get{ return _levelIndex; }
	}

	public Transform MyTransform
	{
		get{ return _myTransform; }
	}

	/// <summary>
	/// Shared by all floors so only one is selected at a time.
	/// </summary>
	static UISurvivalModeEndlessItem _selectedItem = null;

	#endregion attributes

	#region methods

	void Awake()
	{
		_boxCollider = GetComponent<BoxCollider>();
		_myTransform = transform;
	}

	/// <summary>
	/// Places this item just above previous using both box colliders; e.g. previous at y 0 and both
	/// heights 100 with zero centres gives y 100. A null previous puts it at the origin.
	/// </summary>
	public void Reposition( UISurvivalModeEndlessItem previous )
	{
		Vector3 position = Vector3.zero;
		if( previous != null )
		{
			position = previous._myTransform.localPosition;
			position.y -= previous._boxCollider.center.y;
			position.y += previous._boxCollider.size.y * 0.5f;
			position.y += _boxCollider.size.y * 0.5f;
			position.y += _boxCollider.center.y;
		}
		_myTransform.localPosition = position;
	}

	/// <summary>
	/// Places this item just below next; e.g. next at y 100 and both heights 100 with zero centres
	/// gives y 0.
	/// </summary>
	public void Insert( UISurvivalModeEndlessItem next )
	{
		Vector3 position = next._myTransform.localPosition;
		position.y += next._boxCollider.center.y;
		position.y -= next._boxCollider.size.y * 0.5f;
		position.y -= _boxCollider.size.y * 0.5f;
		position.y -= _boxCollider.center.y;
		
		_myTransform.localPosition = position;
	}

	/// <summary>
	/// Resets the item for a new wave; a recycled item may have been the selection, which is
	/// cleared here. Level 0 shows the ground border and no path.
	/// </summary>
	public void SetInfo(int index, int energy, bool passed, bool friendInfo)
	{
		_levelIndex = index;
		_levelNumber.text = _levelIndex.ToString();
		_energy = energy;
		_energyCost.text = "x"+energy.ToString();
		if( _selectedItem == this )
		{
			_selectedItem = null;
		}
		_mainButton.enabled = passed;
		_disabled.SetActive(!passed);
		_unselected.SetActive(passed);
		_locked.SetActive(!passed);
		_lockedPath.SetActive(!passed && index!=0 );
		_unlockedPath.SetActive(passed && index!=0);
		_selected.SetActive(false);
		_externalScale.gameObject.SetActive(false);
		if( index == 0 )
			_groundFloorBorder.SetActive(true);
		else
			_groundFloorBorder.SetActive(false);

		_friendListButton.SetActive(friendInfo);
	}
	
	/// <summary>
	/// Restores the previously selected floor's normal look, then selects this one, disabling its
	/// main button and replaying the scale tween.
	/// </summary>
	void OnClickExternalButton()
	{
		if( _selectedItem != null )
		{
			_selectedItem._externalScale.gameObject.SetActive(false);
			_selectedItem._unselected.SetActive(true);
			_selectedItem._selected.SetActive(false);
			_selectedItem._mainButton.enabled = true;
		}
		_selectedItem = this;
		_unselected.SetActive(false);
		_selected.SetActive(true);
		_selectedItem._mainButton.enabled = false;
		_selectedItem._externalScale.gameObject.SetActive(true);
		_selectedItem._externalScale.Reset();
		_selectedItem._externalScale.Play(true);

		if( _tutorial != null )
		{
			_tutorial.SetActive(false);
		}
	}

	/// <summary>
	/// With too little energy the buy-energy box opens; otherwise the tutorial text shows until the
	/// tutorial ends, then the run starts one past the floor's wave, e.g. floor 20 starts at 21.
	/// </summary>
	void OnClickEnterLevel()
	{
		if( TowerManager.Instance.EnergyPoint < _energy )
		{
			UIMessageBoxManager.Instance.ShowTowerBuyEnergy();
		}
		else
		{
			if( !TowerManager.Instance.IsTowerTutorialFinished() )
			{
				UIMessageBoxManager.Instance.ShowTowerTutorialText( _levelIndex + 1 );
			}
			else
			{
				EndlessLevel._isContinue = false;
				UISurvivalMode.EnterLevel(_levelIndex + 1);
			}
		}
	}

	void OnOpenFriendList()
	{
		_mgr.OpenFriendRecord( _levelIndex );
	}

	#endregion methods
}

/// <summary>
/// One tower card in the list; it loads its preview and localised texts and forwards clicks for
/// unlocked towers to the screen.
/// </summary>
public class UISurvivalModeTowerItem : MonoBehaviour {
	
	#region attributes
	
	public UIButtonMessage _btnMsg;
	public UITexture _texture;
	public GameObject _lockSprite;
	public UILocalize _towerName;
	public UILocalize _towerDesc;
	public GameObject _tutorial;
	
	UISurvivalMode _mgr;
	int _id;
	bool _isItemUnlocked;
	
	#endregion attributes
	
	#region methods
	
	public void Init(UISurvivalMode mgr, int id, bool isUnlocked )
	{
		_mgr = mgr;
		_id = id;
		_isItemUnlocked = isUnlocked;
		_lockSprite.SetActive( !isUnlocked );
		
		// Every "." in the prefix gets the id before it, e.g. "Textures/tower.png" with id 2
		// becomes "Textures/tower2.png".
		string previewTexturePath = mgr._towerPreviewTexturePathPrefix.Replace(".", _id.ToString() + ".");
		_texture.mainTexture = AssetBundles.Load(previewTexturePath, typeof(UnityEngine.Texture)) as UnityEngine.Texture;
		
		// The formatted key overwrites the template key, so the template is used up by the first
		// Init.
		string towerName = string.Format(_towerName.key, _id);
		_towerName.key = towerName;
		_towerName.Localize();
		towerName = string.Format(_towerDesc.key, _id);
		_towerDesc.key = towerName;
		_towerDesc.Localize();
	}
	
	void OnTowerSelected()
	{
		if( _isItemUnlocked )
		{
			_mgr.TowerSelected( _id );
		}
	}
	
	#endregion methods
}

/// <summary>
/// Shows either the plain price or a discounted price with its original price and discount text.
/// </summary>
public class UIBtnDiscount : MonoBehaviour
{
	#region attributes
	public GameObject node_normal;
	public GameObject node_discount;
	public UILabel lbl_normalPrice;
	public UILabel lbl_nowPrice;
	public UILabel lbl_orgPrice;
	public UILabel lbl_discount;
	private StoreDiscountData data;
	private int orgPrice;
	#endregion attributes

	void Awake()
	{

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetData(StoreDiscountData data, int orgPrice)
	{
		this.data = data;
		this.orgPrice = orgPrice;
		RefreshUI ();
	}

	private void RefreshUI()
	{
		node_discount.SetActive (false);
		node_normal.SetActive (false);

		if(data!=null)
		{
			// Truncates toward zero and lifts zero to 1: price 100 at 0.8 gives 80, price 1 at 0.5
			// gives 1.
			int nowPrice = (int)(orgPrice * data.discount);
			if(nowPrice==0) nowPrice = 1;
			lbl_nowPrice.text = nowPrice.ToString();
			lbl_orgPrice.text = orgPrice.ToString();
			// The percentage is the multiplier times 100, rounded, e.g. 0.8 shows "80%".
			lbl_discount.text = string.Format(Localization.instance.Get ("IDS_GACHA_PROMOTION_DISCOUNT"),
			                                           data.RemainTimeStr,(Mathf.RoundToInt(data.discount*100)+"%"));
			node_discount.SetActive (true);
		}
		else
		{
			lbl_normalPrice.text = orgPrice.ToString();
			node_normal.SetActive (true);
		}
	}
}
