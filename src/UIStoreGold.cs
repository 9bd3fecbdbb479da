/*
 * Drives a store screen with two tabs, one listing hard-currency (HC) offers and one listing token
 * offers. Each time it opens, it waits for store data, filters and sorts the entries into two
 * lists, and then builds one grid item per entry, a few per frame. Tab presses destroy the grid
 * and rebuild it from the other list. Static flags, which any code can set, are read in Update to
 * refresh prices, currency, or the lower-priced IAP entry. While the screen is open, it registers
 * for first-pay event callbacks and an entry on the back-key stack, and it releases both when it
 * closes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

public class UIStoreGold : MonoBehaviour
{
    /// <summary>
    /// Filled by InitStore and kept between tab switches, so a switch only rebuilds widgets and
    /// does not filter the data again.
    /// </summary>
    private List<StoreData> _storeDataHCList;
    private List<StoreData> _storeDataTokenList;
    public GameObject _firstIapBonus;
    public GameObject _uiStoreItem;
    public GameObject _uiStoreGold;
    public UIGrid _uiGrid;
    public UIPanel _panel;
    public UIDraggablePanel _uiDraggablePanel;
    public TabButton[] _tabs;
    public GameObject _AD1;
    public GameObject _AD2;
    public GameObject _hcButton;
    public GameObject _tokenButton;
    public GameObject _backButton;
    public GameObject _blankButton;
    private UITopPanel _uiTopPanel;

    /// <summary>
    /// Static, so any code can request a refresh without a reference to this instance; Update
    /// clears each flag before it does the work.
    /// </summary>
    public static bool _refreshIAPPrice = false;
    public static bool _refreshHcAndSc = false;
    public static bool _refreshLowerIap = false;
    /// <summary>
    /// The IAP id that is shown only while the account's _lowerIAP is 0, and that is removed from
    /// the grid and the HC list when _refreshLowerIap is raised.
    /// </summary>
    public static string _lowerIapId = "com.zenmetor.ewarriors3.HC_10";

    protected GameObject _thisObject;

    public UILabel _moreGold;
    public UILabel _moreCoins;
    public UILabel _watchVideo;
    public UILabel _getMore;
    public UILabel _free;
    public UILabel _freeWatch;
    public GameObject _arrowLeft;
    public GameObject _arrowRight;
    public UIAnchor[] _anchorList;
    public UIStretch _uiStretch;

    public Vector3 _defaultOffset = Vector3.zero;
    public static bool _UIIsActive;
    /// <summary>
    /// -1 means no tab is selected yet, so the first selectPage call always switches and highlights
    /// a tab.
    /// </summary>
    protected int _selectPage = -1;

    public GameObject ThisObject
    {
        get { return _thisObject; }
    }

    void Awake()
    {
        _thisObject = gameObject;
        _uiTopPanel = GetComponentInChildren<UITopPanel>();
        _storeDataHCList = new List<StoreData>();
        _storeDataTokenList = new List<StoreData>();

        // Button presses arrive as messages sent to this object by name, so each name must match a
        // method below.
        _hcButton.GetComponent<UIButtonMessage>().target = _thisObject;
        _hcButton.GetComponent<UIButtonMessage>().functionName = "OnHCPress";

        _tokenButton.GetComponent<UIButtonMessage>().target = _thisObject;
        _tokenButton.GetComponent<UIButtonMessage>().functionName = "OnSCPress";

        _backButton.GetComponent<UIButtonMessage>().target = _thisObject;
        _backButton.GetComponent<UIButtonMessage>().functionName = "OnBack";

        _blankButton.GetComponent<UIButtonMessage>().target = _thisObject;
        _blankButton.GetComponent<UIButtonMessage>().functionName = string.Empty;

        // This store build hides the first ad button and resizes the second one, and the "more
        // games" widget, to fill the freed space.
        if (AJavaTools.Properties.IsBuildTStore())
        {
            _AD1.SetActive(false);

            Transform[] allChildef = _AD2.GetComponentsInChildren<Transform>();
            for (int i = 0; i < allChildef.Length; ++i)
            {
                if (allChildef[i].gameObject.name == "VideoCamera")
                {
                    allChildef[i].gameObject.SetActive(false);
                }
                else if (allChildef[i].gameObject.name == "Background")
                {
                    // A width of 325 matches the collider size set on _AD2 below, so the visible
                    // background and the clickable area line up.
                    allChildef[i].localScale = new Vector3(325, allChildef[i].localScale.y, allChildef[i].localScale.z);
                }
                else if (allChildef[i].gameObject.name == "HC")
                {
                    allChildef[i].localScale = new Vector3(40, 35.64f, allChildef[i].localScale.z);
                    allChildef[i].localPosition = new Vector3(0, 1, allChildef[i].localPosition.z);
                }
                else if (allChildef[i].gameObject.name == "Free")
                {
                    allChildef[i].localScale = new Vector3(30, 30, allChildef[i].localScale.z);
                    allChildef[i].localPosition = new Vector3(20, 1, allChildef[i].localPosition.z);
                }
                else if (allChildef[i].gameObject.name == "GetMore")
                {
                    if (_getMore)
                    {
                        _getMore.lineHeight = 30;
                    }
                    allChildef[i].localScale = new Vector3(30, 30, allChildef[i].localScale.z);
                    allChildef[i].localPosition = new Vector3(-70, 1, allChildef[i].localPosition.z);
                }
            }

            BoxCollider adcollider = _AD2.GetComponent<BoxCollider>();
            adcollider.size = new Vector3(325, adcollider.size.y, adcollider.size.z);
            _AD2.transform.localPosition = new Vector3(-200, _AD2.transform.localPosition.y, _AD2.transform.localPosition.z);

            Transform[] allChild = _uiStoreGold.GetComponentsInChildren<Transform>();
            GameObject _moreGame = null;
            for (int i = 0; i < allChild.Length; ++i)
            {
                if (allChild[i].gameObject.name == "more games")
                {
                    _moreGame = allChild[i].gameObject;
                    break;
                }
            }
            // The widget is found by its child name "more games"; the loop stops at the first
            // match.
            Transform[] allMoreGamesChild = _moreGame.GetComponentsInChildren<Transform>();
            for (int i = 0; i < allMoreGamesChild.Length; ++i)
            {
                if (allMoreGamesChild[i].gameObject.name == "Background")
                {
                    allMoreGamesChild[i].localScale = new Vector3(250, allMoreGamesChild[i].localScale.y, allMoreGamesChild[i].localScale.z);
                }
            }

            BoxCollider collider = _moreGame.GetComponent<BoxCollider>();
            collider.size = new Vector3(250, collider.size.y, collider.size.z);
            _moreGame.transform.localPosition = new Vector3(90, _moreGame.transform.localPosition.y, _moreGame.transform.localPosition.z);

            if (AJavaTools.Properties.IsBuildTStore())
            {
                _moreGame.SetActive(false);
            }
        }

        _AD1.GetComponent<UIButtonMessage>().target = _thisObject;
        _AD1.GetComponent<UIButtonMessage>().functionName = "OnAD1Press";

        _AD2.GetComponent<UIButtonMessage>().target = _thisObject;
        _AD2.GetComponent<UIButtonMessage>().functionName = "OnAD2Press";

        _uiStoreGold.GetComponent<UIButtonMessage>().target = _thisObject;
        _uiStoreGold.GetComponent<UIButtonMessage>().functionName = "OnMoreGames";

        _selectPage = -1;
        _UIIsActive = false;

        // The first-pay event group stays hidden until OnGetFirsyPayEvtRewardData reports an
        // active event.
        _firstPayEvtUIGroup.SetActive(false);
    }

    private void OnInitializeWithFlag(int flag)
    {
        // Both ad buttons are hidden on jailbroken or rooted devices and when the China server is
        // selected.
        if (Integrity.IsJailbroken() || EW3DownloadManager.ServerSelection == EW3DownloadManager.ServerSelectionType.SST_China)
        {
            _AD1.SetActive(false);
            _AD2.SetActive(false);
        }
        
        if (AJavaTools.DeviceInfo.IsDeviceRooted())// Andriod or Kindle
        {
            _AD1.SetActive(false);
            _AD2.SetActive(false);           
        }

        _moreGold.text = Localization.instance.Get("IDS_IAP_NEW_TAB_HC");
        _moreCoins.text = Localization.instance.Get("IDS_IAP_NEW_TAB_SC");
        _watchVideo.text = Localization.instance.Get("IDS_IAP_NEW_FREE_VIDEO");
        _free.text = Localization.instance.Get("IDS_IAP_NEW_FREE");
        _getMore.text = Localization.instance.Get("IDS_IAP_NEW_FREE_PLUGINS");
        _freeWatch.text = Localization.instance.Get("IDS_IAP_NEW_FREE");

        // Flags above 1 pick a tab by parity and skip the mini-banner: 2 gives tab 0 (HC) and 3
        // gives tab 1 (tokens). Flags 0 and 1 show the banner and use the value directly.
        if (flag > 1)
        {
            flag %= 2;
        }
        else
        {
            // Tell PlayerHaven to open mini-banner
            PluginManager.Instance.ShowPlayHaven_LaunchBank();
        }
        selectPage(flag);
        // The old IAP item references are dropped here, because InitStore rebuilds the grid and
        // fills this list again.
        _iapStoreItems.Clear();
        UIStoreItem._canBuyFlag = true;
        PlayerInfoManager.Singleton.SaveFlag = false;
        UpdateScAndHc();

        StartCoroutine(InitStore());
        foreach (UIAnchor item in _anchorList)
        {
            // The anchors and the stretch use the camera on this object's grandparent, so the
            // screen must sit two levels under that camera.
            item.uiCamera = transform.parent.parent.GetComponent<Camera>();
        }
        _uiStretch.uiCamera = transform.parent.parent.GetComponent<Camera>();
        AutoFitScreen();

        _UIIsActive = true;
        UpdateFirstIapBonus();

        // Pushes OnBack onto the back-key stack, together with this method's name and source
        // position. OnClose pops it.
        BackKeyManager.Instance.Push(this, gameObject, OnBack, MethodBase.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());

    }

    private void OnInitialize()
    {
        OnInitializeWithFlag(0);
    }

    public void UpdateFirstIapBonus()
    {
        if (UIMonthCard._isOpen)
        {
            _firstIapBonus.SetActive(PlayerInfoManager.Singleton.AccountProfile._firstIAP == 0);
        }
        else
        {
            _firstIapBonus.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the grid's first cell at the left edge of the clip area. For example, with a clip width
    /// of 800 and a cell width of 200, x = -(400 - 100) = -300. The panel width is truncated to an
    /// int, so 801 still halves to 400.
    /// </summary>
    void AutoFitScreen()
    {
        // Grid
        int width = UIUtils.GetScreenWidth();
        int panelWidth = (int)_panel.clipRange.z;
        Vector4 clip = _panel.clipRange;
        clip.x = 0;
        _panel.clipRange = clip;
        float x = -(panelWidth /2 - _uiGrid.cellWidth/2);
        float y = _uiGrid.transform.localPosition.y;
        _uiGrid.transform.localPosition = new Vector3(x,y,0);

        // Stores the panel position after fitting, as the resting offset.
        _defaultOffset = _panel.transform.localPosition;
    }

    public void UpdateScAndHc()
    {
        _uiTopPanel.UpdateScAndHc(1);
    }

    void Init()
    {

    }

    /// <summary>
    /// Closing destroys all grid items, moves the panel x back to 0 (dragging shifts it), hides the
    /// parent object, and then undoes the event registration and the back-key push made during
    /// opening.
    /// </summary>
    void OnClose()
    {
        // Tell PlayerHaven to close mini-banner
        PluginManager.Instance.ShowPlayHaven_CloseBank();

        foreach (Transform child in _uiGrid.gameObject.transform)
        {
            Destroy(child.gameObject);
        }

        Vector3 pos = _panel.transform.localPosition;
        pos.x = 0f;
        _panel.transform.localPosition = pos;

        transform.parent.gameObject.SetActive(false);
        _UIIsActive = false;

        UnRegisterFirstPayEvent();

        BackKeyManager.Instance.Pop();
    }

    public void OnSCPress()
    {
        // Pressing the tab that is already selected does nothing, so repeated taps do not rebuild
        // the grid.
        if (_selectPage == 1)
        {
            return;
        }
        // Existing children are destroyed before the token items are built.
        foreach (Transform child in _uiGrid.gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        // The destroyed items must leave the IAP list too, or later price and event refreshes
        // would touch dead widgets.
        _iapStoreItems.Clear();
        StartCoroutine(InitStoreItems(_storeDataTokenList));
        selectPage(1);
    }

    void selectPage(int page)
    {
        // The tab is switched only on a real change, because onSwitch on the same index again
        // would be redundant.
        if (page != _selectPage)
        {
            _selectPage = page;
            _tabs[_selectPage].onSwitch();
        }
    }

    void OnAD1Press()
    {
        PluginManager.Instance.ShowAdColony();
    }

    void OnAD2Press()
    {
        TapjoyManager.OpenOfferwall();
    }

    void OnMoreGames()
    {
        PluginManager.Instance.ShowPlayHaven_MoreGame();
    }

    /// <summary>
    /// This mirrors OnSCPress for the HC tab (page 0).
    /// </summary>
    public void OnHCPress()
    {
        if (_selectPage == 0)
        {
            return;
        }
        foreach (Transform child in _uiGrid.gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        _iapStoreItems.Clear();
        StartCoroutine(InitStoreItems(_storeDataHCList));
        selectPage(0);
    }

    IEnumerator InitStore()
    {
        // Waits one frame at a time until the store data manager reports it is ready.
        while (!StoreDataManager.Instance.IsReady)
        {
            yield return null;
        }
        DateTime dtNow = TimeUtils.GetPSTDateTime();

        // All Store items
        StoreDataList origialList = StoreDataManager.Instance.GetStoreDataListByCurrentLanguage();

        // HCList and TokenList
         _storeDataHCList.Clear();
        _storeDataTokenList.Clear();

        int curLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel;
        foreach (StoreData mData in origialList._dataList)
        {
            bool isVisibleTimeLimit = false;
            bool inTimeLimit = false;
            // A visibility window applies only when both the start and end times differ from "0".
            // If either one is "0", the entry has no time limit.
            if (mData._visibleStartTime != "0" && mData._visibleEndTime != "0")
            {
                isVisibleTimeLimit = true;
                inTimeLimit = TimeUtils.IsBetweenTime(dtNow, mData._visibleStartTime, mData._visibleEndTime);
            }

            if (mData._isVisibleOnStore)
            {
                if (inTimeLimit || !isVisibleTimeLimit)
                {
                    // The level range is inclusive at both ends. For example, with min 5 and max
                    // 10, levels 5 and 10 both show the entry.
                    if (curLevel >= mData._visibleLevelMin && curLevel <= mData._visibleLevelMax)
                    {
                        if (mData._storeType == StoreItemType.HC)
                        {
                            // Month-card entries are listed only while the month card feature is
                            // open.
                            if (mData.IsMonthCard)
                            {
                                if (UIMonthCard._isOpen)
                                {
                                    _storeDataHCList.Add(mData);
                                }
                            }
                            else if (mData._iapInfo._iapId == _lowerIapId)
                            {
                                if (PlayerInfoManager.Singleton.AccountProfile._lowerIAP == 0)
                                {
                                    _storeDataHCList.Add(mData);
                                }
                            }
                            else
                            {
                                _storeDataHCList.Add(mData);
                            }
                        }
                        else if (mData._storeType == StoreItemType.TOKEN)
                        {
                            _storeDataTokenList.Add(mData);
                        }
                    }
                }
            }
        }

        SortStoreDataList();
        // The grid is built for whichever tab selectPage chose during opening, so that call must
        // come before this coroutine starts.
        if (_selectPage == 0)
        {
            StartCoroutine(InitStoreItems(_storeDataHCList));
        }
        else
        {
            StartCoroutine(InitStoreItems(_storeDataTokenList));
        }

        // Registration happens only after the lists are built, and the reward request follows it,
        // so the reply can reach the handlers and the IAP items.
        RegisterFirstPayEvent();
        FirstPayEventManager.Instance.RequestEventReward();
    }

    /// <summary>
    /// Builds one grid child per entry in list order and gives each item its data and a back
    /// reference to this screen. Every fifth item yields a frame to spread the instantiation cost.
    /// </summary>
    IEnumerator InitStoreItems(List<StoreData> orgDataList)
    {
        int count = 0;
        bool isIapGroup = false;

        foreach (StoreData mData in orgDataList)
        {
            GameObject go = NGUITools.AddChild(_uiGrid.gameObject, _uiStoreItem, true);
            go.name = "StoreItem" + mData._id;
            UIStoreItem uiStoreItem = go.GetComponent<UIStoreItem>();
            uiStoreItem.MyStoreData = mData;
            uiStoreItem.MyUIStoreGold = this;
            UIInventory.InitItemPosition(_uiGrid, go, count);
            count++;
            if (mData.IsIAP)
            {
                isIapGroup = true;
                // The Contains check keeps an item from being registered twice in the IAP list.
                if (!_iapStoreItems.Contains(uiStoreItem))
                {
                    _iapStoreItems.Add(uiStoreItem);
                }
            }

            if (count % 5 == 0)
            {
                yield return null;
            }
        }
        // One more frame passes before the grid is repositioned, so the last batch of children
        // exists first.
        yield return null;
        RefreshStoreList();
        // The scroll arrows appear only when there are more than 3 items.
        if (count > 3)
        {
            _arrowRight.SetActive(true);
            _arrowLeft.SetActive(true);
        }
        else
        {
            _arrowRight.SetActive(false);
            _arrowLeft.SetActive(false);
        }
        _uiDraggablePanel.ResetPosition();


        // Event reward markers are refreshed only when at least one IAP item was built.
        if (isIapGroup)
        {
            RefreshFirsyPayEvtRewardData();
        }
    }

    void RemoveLowerIapInHcList()
    {
        foreach (StoreData storedata in _storeDataHCList)
        {
            if (storedata._iapInfo._iapId == _lowerIapId)
            {
                // The loop breaks right after Remove, because continuing to enumerate a List after
                // changing it throws an exception. Only the first match is removed.
                _storeDataHCList.Remove(storedata);
                break;
            }
        }
    }

    /// <summary>
    /// Hides only the first matching grid child and then asks the grid to reposition, which closes
    /// the gap. Every child must carry a UIStoreItem with store data.
    /// </summary>
    void HideLowerIap()
    {
        foreach (Transform child in _uiGrid.transform)
        {
            UIStoreItem uiStoreItem = child.gameObject.GetComponent<UIStoreItem>();
            if (uiStoreItem.MyStoreData._iapInfo._iapId == _lowerIapId)
            {
                child.gameObject.SetActive(false);
                break;
            }
        }
        _uiGrid.repositionNow = true;
    }

    void SortStoreDataList()
    {
        _storeDataHCList.Sort(StoreDataCompare);
        _storeDataTokenList.Sort(StoreDataCompare);
    }

    /// <summary>
    /// The sort key is store type × 10000 + order. For example, type 0 with order 9999 gives 9999,
    /// which sorts before type 1 with order 5 (10005). The type decides only while _order stays
    /// under 10000.
    /// </summary>
    int StoreDataCompare(StoreData item1, StoreData item2)
    {
        int value1 = 0;
        int value2 = 0;
        int factor = 10000;
        value1 = (int)item1._storeType * factor + item1._order;
        value2 = (int)item2._storeType * factor + item2._order;
        if (value1 > value2)
        {
            return 1;
        }
        else if (value1 == value2)
        {
            return 0;
        }
        else
        {
            return -1;
        }
    }


    private void RefreshStoreList()
    {
        _uiGrid.repositionNow = true;
    }



    public delegate void OnIAPFinish();

    /// <summary>
    /// Invoked by OnBack after the screen closes, if it is set.
    /// </summary>
    public OnIAPFinish OnBuyFinishCallback;

    public void OnBack()
    {
        OnClose();
        if (OnBuyFinishCallback != null)
        {
            OnBuyFinishCallback();
        }
        UIInsertRune.isNeedUpdateSCLabel = true;
        GameObject pausedUI = UIManager.Instance.GetUI("UIGamePaused");
        // The game is unpaused only when no pause screen is showing, so a pause menu behind the
        // store keeps the game paused.
        if (pausedUI == null || pausedUI.activeInHierarchy == false)
        {
            GameManager.Instance.GamePaused = false;
        }
        SoundManager.Instance.PlaySoundEffect("button_cancel");
    }

    void Update()
    {
        if (_refreshIAPPrice)
        {
            _refreshIAPPrice = false;
            RefreshIAPPrice();
        }

        if (_refreshHcAndSc)
        {
            _refreshHcAndSc = false;
            UpdateScAndHc();
            UpdateFirstIapBonus();
        }

        // Both steps are needed: hiding removes the current widget, and removing the data stops a
        // later tab switch from rebuilding it.
        if (_refreshLowerIap)
        {
            _refreshLowerIap = false;
            HideLowerIap();
            RemoveLowerIapInHcList();
        }
    }

    public void RefreshIAPPrice()
    {
        // Null checks skip items destroyed since they were listed.
        foreach (UIStoreItem uiStoreItem in _iapStoreItems)
        {
            if (uiStoreItem != null)
            {
                uiStoreItem.SetIAPPrice();
            }
        }
    }

    #region Item Detail
    /// <summary>
    /// Set and cleared by ShowItemDetail and CloseLootItemDetail, and exposed read-only through
    /// DetailOpen.
    /// </summary>
    private bool _detailOpen = false;
    public bool DetailOpen
    {
        get { return _detailOpen; }
    }
    public UIInventoryDetail _itemDetailPanel;
    public GameObject _itemDetailObj;

    public Transform _detailPanLeftPos;
    public Transform _detailPanRightPos;
    #endregion

    #region FirstPayEvent
    /// <summary>
    /// Holds the built items whose store data is an IAP. Price and first-pay refreshes walk this
    /// list.
    /// </summary>
    private List<UIStoreItem> _iapStoreItems = new List<UIStoreItem>();

    public GameObject _firstPayEvtUIGroup;
    public UILabel _firstPayEvtTimeLeft;
    
    /// <summary>
    /// Each handler added here is removed by UnRegisterFirstPayEvent in OnClose, so the two methods
    /// must list the same pairs.
    /// </summary>
    void RegisterFirstPayEvent()
    {
        FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_GET_REWARD_DATA, OnGetFirsyPayEvtRewardData);
        FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENTEND, OnFirstPayEvtEnd);
        FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED, OnFirstPayEvtTimeLeftUpdate);  

    }

    void UnRegisterFirstPayEvent()
    {
        FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_GET_REWARD_DATA, OnGetFirsyPayEvtRewardData);
        FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENTEND, OnFirstPayEvtEnd);
        FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED, OnFirstPayEvtTimeLeftUpdate);  
    }

    void OnFirstPayEvtTimeLeftUpdate()
    {
        // Copies the current event's remaining-time text into the label each time the manager
        // reports an update.
        string timeLeft = FirstPayEventManager.Instance.CurrentEvent._eventTimer.TimeLeft;
        _firstPayEvtTimeLeft.text = timeLeft;
    }
   
    void OnGetFirsyPayEvtRewardData()
    {
        // Shows or hides the event group to match the event state, then updates the markers on
        // each IAP item.
        bool isEvtActive = FirstPayEventManager.Instance.CurrentEvent.IsActive;
        _firstPayEvtUIGroup.SetActive(isEvtActive);

        RefreshFirsyPayEvtRewardData();
    }

    void OnFirstPayEvtEnd()
    {
        // Hides the event group and clears the markers, since the refresh passes null once the
        // event is inactive.
        _firstPayEvtUIGroup.SetActive(false); 

        RefreshFirsyPayEvtRewardData();
    }

    public void ShowItemDetail(string itemId, Transform itemTf)
    {
        _detailOpen = true;
        _itemDetailObj.SetActive(true);

        // Builds a temporary one-item inventory entry for the id, with freshly generated
        // attributes, only so the detail panel can display it.
        ItemInventory itemInventory = new ItemInventory();
        itemInventory._itemDataId = itemId;
        itemInventory._amount = 1;
        itemInventory._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
        itemInventory._isNew = true;
        PlayerProfile.CreateAttribute(DataManager.Instance.GetItemData(itemInventory._itemDataId), itemInventory._equipAttList);

        // The item's x is measured in the draggable panel's parent space. An item at x of 0 or
        // more (centre or right) puts the panel at the left slot, and one left of centre puts it
        // at the right slot, so the panel does not cover the item.
        float localPosX = _uiDraggablePanel.transform.parent.InverseTransformPoint(itemTf.position).x;
        bool showLeftPanel = localPosX < 0 ? false : true;
        
        _itemDetailPanel.transform.localPosition = showLeftPanel ? _detailPanLeftPos.localPosition :  _detailPanRightPos.localPosition;
        _itemDetailPanel.Show(itemInventory);
    }

    public void CloseLootItemDetail()
    {
        _detailOpen = false;
        _itemDetailObj.SetActive(false);
    }

    /// <summary>
    /// When the event is active, each IAP item gets the reward data for its IAP id. Otherwise each
    /// item gets null, which clears its marker.
    /// </summary>
    void RefreshFirsyPayEvtRewardData()
    {
        bool isEvtActive = FirstPayEventManager.Instance.CurrentEvent.IsActive;

        foreach (UIStoreItem uiStoreItem in _iapStoreItems)
        {
            if (isEvtActive)
            {
                string iapId = uiStoreItem.MyStoreData._iapInfo._iapId;
                FirstPayEventManager.RewardData data = FirstPayEventManager.Instance.GetRewardDataById(iapId);
                uiStoreItem.ShowFirstPayEvtUI(data);
            }
            else
            {
                uiStoreItem.ShowFirstPayEvtUI(null);
            }
        }
    }

    #endregion

}
