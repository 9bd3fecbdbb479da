/*
 * Runs the main store screen: a horizontally scrolling grid of store entries with category
 * filters, top-bar currency buttons, ad buttons and a two-step buy tutorial. OnInitialize starts
 * the tutorial check and then InitStore, which waits for StoreDataManager, keeps entries visible
 * for the player's level and time, sorts them and records each category's first row.
 * InitStoreItems then spawns one UIStoreItem per entry, five per frame. Update eases the scroll
 * toward a filter target and serves requests posted through the static _gotoType, _refreshIAPPrice
 * and _refreshHcAndSc fields. OnBack and OnGachaButton both close through OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIStore : MonoBehaviour
{
    private const string potionHpSC = "potion_hp";

    private const string potionHpHC = "potion_hp_hc";

    public GameObject _ad1;

    public GameObject _ad2;

    public GameObject _moreGame;

    public GameObject _uiStoreItem;

    public UIGrid _uiGrid;

    public UIPanel _panel;

    public UIDraggablePanel _uiDraggablePanel;

    public UIScrollBar _scrollBar;

    public GameObject _backButton;

    public GameObject _gachaButton;

    public GameObject[] _filterButtons = new GameObject[7];

    /// <summary>
    /// Holds the sorted-list row where each StoreItemType first appears. It is sized to
    /// StoreItemType.MAX, so every category value below MAX is a valid index.
    /// </summary>
    private int[] _filterPositions = new int[(int)StoreItemType.MAX];

    private UITopPanel _uiTopPanel;

    private List<StoreData> _storeDataList = new List<StoreData>();

    private List<UIStoreItem> _iapStoreItems = new List<UIStoreItem>();

    public GameObject _leftArrow;

    public GameObject _rightArrow;

    /// <summary>
    /// A pending category to scroll to; MAX means no request. Update applies it once the grid is
    /// built, then resets it to MAX, so it is honoured once.
    /// </summary>
    public static StoreItemType _gotoType = StoreItemType.MAX;

    /// <summary>
    /// This and _refreshHcAndSc are one-shot requests: Update clears each flag on the frame it
    /// acts, so setting one twice before that frame gives a single refresh.
    /// </summary>
    public static bool _refreshIAPPrice;

    public static bool _refreshHcAndSc;

    /// <summary>
    /// Scroll easing state: the target value, the time since easing began, and whether easing is
    /// active.
    /// </summary>
    private float _scrollTarget;

    private float _scrollTimer;

    private bool _scrollFlag;

    /// <summary>
    /// True from OnInitialize until InitStoreItems finishes; it holds back _gotoType requests while
    /// the list and filter rows are incomplete.
    /// </summary>
    private bool _showing;

    private string[] filterMethods = new string[]
    {
        "OnFilter1",
        "OnFilter2",
        "OnFilter3",
        "OnFilter4",
        "OnFilter5",
        "OnFilter6",
        "OnFilter7"
    };

    public GameObject _tutorialColliderMask;

    public GameObject _backArrow;

    /// <summary>
    /// 0 means no tutorial, 1 means the first tip is showing, and 2 means the second tip is
    /// showing; it also drives UpdatePanel's drag lock.
    /// </summary>
    private int _tutorialStep;

    public GameObject[] _tutorialTips = new GameObject[2];

    /// <summary>
    /// OnFilter1 to OnFilter7 are parameterless wrappers so that button messages, which name a
    /// method, can select one category each.
    /// </summary>
    public void OnFilter1()
    {
        this.OnFilter(StoreItemType.POTION);
    }

    public void OnFilter2()
    {
        this.OnFilter(StoreItemType.TOKEN);
    }

    public void OnFilter3()
    {
        this.OnFilter(StoreItemType.GRID);
    }

    public void OnFilter4()
    {
        this.OnFilter(StoreItemType.HC);
    }

    public void OnFilter5()
    {
        this.OnFilter(StoreItemType.VANITY);
    }

    public void OnFilter6()
    {
        this.OnFilter(StoreItemType.PET);
    }

    public void OnFilter7()
    {
        this.OnFilter(StoreItemType.GACHA);
    }

    private void OnMoreGames()
    {
        PluginManager.Instance.ShowPlayHaven_MoreGame();
    }

    /// <summary>
    /// Turns a category's first row index into a scroll value. The visible width is the screen
    /// width minus 160, less soft-clip edges on both sides. The scrollable extent is the row count
    /// minus the number of cells that fit on screen. For example, 40 rows with 10 visible cells and
    /// a category starting at row 15 gives 15/30 = 0.5. The target is clamped to 1, because rows
    /// near the end cannot scroll to the left edge, and to 0 when all rows fit on screen.
    /// </summary>
    public void OnFilter(StoreItemType storeType)
    {
        int typeIndex = (int)storeType;
        int firstRow = this._filterPositions[typeIndex];
        float visibleWidth = (float)(UIUtils.GetScreenWidth() - 160);
        if (this._panel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            visibleWidth -= this._panel.clipSoftness.x * 2f;
        }
        float scrollableRows = (float)this._storeDataList.Count - visibleWidth / this._uiGrid.cellWidth;
        this._scrollTarget = (float)firstRow / scrollableRows;
        if (this._scrollTarget > 1f)
        {
            this._scrollTarget = 1f;
        }
        else if (!(this._scrollTarget > 0f))
        {
            // Fewer rows than fit on screen leave nothing to scroll (a negative or NaN target).
            this._scrollTarget = 0f;
        }
        this._scrollTimer = 0f;
        this._scrollFlag = true;
    }

    /// <summary>
    /// Sizes the clip area to the screen width minus 160 by 500 and shifts the grid left so the
    /// first cell's centre sits half a cell inside the left clip edge. For example, a 1024 screen
    /// gives width 864, and with 120-wide cells the grid x is -(432 - 60) = -372.
    /// </summary>
    private void AutoFitScreen()
    {
        int screenWidth = UIUtils.GetScreenWidth();
        int width = screenWidth - 160;
        this._panel.clipRange = new Vector4(0f, 0f, (float)width, 500f);
        float x = -((float)(width / 2) - this._uiGrid.cellWidth / 2f);
        this._uiGrid.transform.localPosition = new Vector3(x, -35f, 0f);
    }

    /// <summary>
    /// Lerp is called with t equal to the elapsed time, so t reaches 1 after one second and easing
    /// finishes within about a second. It snaps to the target once within 0.01.
    /// </summary>
    private void ScrollToTarget()
    {
        if (this._scrollFlag)
        {
            if (Mathf.Abs(this._scrollTarget - this._scrollBar.scrollValue) > 0.001f)
            {
                this._scrollTimer += Time.deltaTime;
                this._scrollBar.scrollValue = Mathf.Lerp(this._scrollBar.scrollValue, this._scrollTarget, this._scrollTimer / 1f);
                if (Mathf.Abs(this._scrollTarget - this._scrollBar.scrollValue) < 0.01f)
                {
                    this._scrollBar.scrollValue = this._scrollTarget;
                    this._scrollFlag = false;
                }
            }
            else
            {
                // Already within 0.001 of the target, so the target is set to the current value
                // and easing stops without moving.
                this._scrollTarget = this._scrollBar.scrollValue;
                this._scrollTimer = 0f;
                this._scrollFlag = false;
            }
        }
    }

    public void OnGachaButton()
    {
        this.OnClose();
        UIManager.Instance.OpenUI("Gacha", null);
        KontagentManager.Instance.TrackNAV("ENTERED_OFFERINGS_SCREEN", "Button");
    }

    public void OnHcButton()
    {
        KontagentManager.Instance.TrackIAP("HUD", "IAP_ADD_CURRENCY_CLICKED", null);
        KontagentManager.Instance.TrackEnterIAP(true, true);
        UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
    }

    public void OnScButton()
    {
        KontagentManager.Instance.TrackEnterIAP(false, true);
        UIMessageBoxManager.Instance.ShowShortcutIAP(null, false);
    }

    public void OnFreeButton()
    {
        TapjoyManager.OpenOfferwall();
    }

    public void RemoveUIStoreItem(GameObject storeItem)
    {
        // Detaching first takes the item out of the grid's children straight away, because Destroy
        // only takes effect at the end of the frame; the reposition requested next then skips it.
        storeItem.transform.parent = null;
        UnityEngine.Object.Destroy(storeItem);
        this.RefreshStoreList();
    }

    public void UpdateScAndHc()
    {
        this._uiTopPanel.UpdateScAndHc();
    }

    /// <summary>
    /// Points the top panel's free, soft-currency and hard-currency buttons at this object's
    /// handlers, and sets the shop title.
    /// </summary>
    private void InitTopPanel()
    {
        this._uiTopPanel = base.GetComponentInChildren<UITopPanel>();
        this._uiTopPanel._freeButton.GetComponent<UIButtonMessage>().target = base.gameObject;
        this._uiTopPanel._freeButton.GetComponent<UIButtonMessage>().functionName = "OnFreeButton";
        this._uiTopPanel._scButton.GetComponent<UIButtonMessage>().target = base.gameObject;
        this._uiTopPanel._scButton.GetComponent<UIButtonMessage>().functionName = "OnScButton";
        this._uiTopPanel._hcButton.GetComponent<UIButtonMessage>().target = base.gameObject;
        this._uiTopPanel._hcButton.GetComponent<UIButtonMessage>().functionName = "OnHcButton";
        this._uiTopPanel._title.text = Localization.instance.Get("IDS_BUTTON_SHOP");
    }

    private void Awake()
    {
        this._backButton.GetComponent<UIButtonMessage>().target = base.gameObject;
        this._backButton.GetComponent<UIButtonMessage>().functionName = "OnBack";
        this._gachaButton.GetComponent<UIButtonMessage>().target = base.gameObject;
        this._gachaButton.GetComponent<UIButtonMessage>().functionName = "OnGachaButton";
        this.InitTopPanel();
        // Sized once at Awake; a screen width change after this is not applied to the clip range.
        this.AutoFitScreen();
    }

    private void OnInitialize()
    {
        // The tutorial check runs before InitStore starts, because InitStoreItems reads
        // _tutorialStep to mark the HP potion item.
        UIStoreItem._canBuyFlag = true;
        this._showing = true;
        this.TryStartTutorial();
        PlayerInfoManager.Singleton.SaveFlag = false;
        this.UpdateScAndHc();
        base.StartCoroutine(this.InitStore());
        this.InitFreeGemsButtons();
        PluginManager.Instance.ShowPlayHaven_LaunchStore();
        if (BackKeyManager.Instance)
        {
            // Registers OnBack with the back-key stack, along with this method's name and line
            // number from the stack frame; OnBack pops it.
            BackKeyManager.Instance.Push(this, base.gameObject, new BackKeyManager.BackDelegate(this.OnBack), System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }
    }

    public void OnBack()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }
        // Clears the shared store-item callback, then closes the screen, ends any tutorial and
        // opens the town screen.
        UIStoreItem._callBack = null;
        this.OnClose();
        this.TryFinishTutorial();
        UIManager.Instance.OpenUI("TownHome", null);
    }

    private void OnClose()
    {
        PluginManager.Instance.ShowPlayHaven_CloseStore();
        // Every spawned store item is destroyed, so the grid is rebuilt from scratch when the
        // store next initializes.
        foreach (Transform child in this._uiGrid.gameObject.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        UIManager.Instance.CloseUI("Store");
    }

    /// <summary>
    /// Matches any id containing "potion_hp_hc". IsPotionHpSC takes the rest of the "potion_hp"
    /// ids, so "potion_hp_50" counts as SC and never as HC.
    /// </summary>
    public static bool IsPotionHpHC(string itemName)
    {
        return itemName.Contains("potion_hp_hc");
    }

    public static bool IsPotionHpSC(string itemName)
    {
        return itemName.Contains("potion_hp") && !itemName.Contains("potion_hp_hc");
    }

    /// <summary>
    /// Returns the first store id that is visible now for the player's level and matches the
    /// configured potion kind. If none matches, it falls back to a fixed SC or HC id.
    /// </summary>
    public static string GetHpStoreId()
    {
        DateTime dtNow = TimeUtils.GetPSTDateTime();
        StoreDataList storeDataList = StoreDataManager.Instance.GetStoreDataListByCurrentLanguage();
        bool isHcPotion = UIStore.IsHCPotionHp();
        UIStore.IsCorrectPotionHp isCorrectPotionHp = new UIStore.IsCorrectPotionHp(UIStore.IsPotionHpSC);
        string result = "potion_hp_50";
        if (isHcPotion)
        {
            isCorrectPotionHp = new UIStore.IsCorrectPotionHp(UIStore.IsPotionHpHC);
            result = "potion_hp_hc";
        }
        int currentLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel;
        foreach (StoreData storeData in storeDataList._dataList)
        {
            bool isVisibleTimeLimit = false;
            bool inTimeLimit = false;
            // A time window applies only when both the start and the end differ from "0";
            // otherwise the entry ignores time.
            if (storeData._visibleStartTime != "0" && storeData._visibleEndTime != "0")
            {
                isVisibleTimeLimit = true;
                inTimeLimit = TimeUtils.IsBetweenTime(dtNow, storeData._visibleStartTime, storeData._visibleEndTime);
            }
            if (storeData._isVisibleOnStore && (inTimeLimit || !isVisibleTimeLimit) && currentLevel >= storeData._visibleLevelMin && currentLevel <= storeData._visibleLevelMax && isCorrectPotionHp(storeData._id))
            {
                return storeData._id;
            }
        }
        return result;
    }

    public static bool IsHCPotionHp()
    {
        // Compared in lower case, so any casing of "hc" in the config selects hard-currency
        // potions.
        return "hc" == DataManager.Instance.CurGlobalConfig.getConfig("potion_of_enter_level_menu_is_hc_or_sc").ToString().ToLower();
    }

    private IEnumerator InitStore()
    {
        // Polls once per frame until store data is ready; nothing is listed before then.
        while (!StoreDataManager.Instance.IsReady)
        {
            yield return null;
        }
        DateTime dtNow = TimeUtils.GetPSTDateTime();
        StoreDataList storeDataList = StoreDataManager.Instance.GetStoreDataListByCurrentLanguage();
        this._storeDataList.Clear();
        int curLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel;
        foreach (StoreData storeData in storeDataList._dataList)
        {
            bool isVisibleTimeLimit = false;
            bool inTimeLimit = false;
            if (storeData._visibleStartTime != "0" && storeData._visibleEndTime != "0")
            {
                isVisibleTimeLimit = true;
                inTimeLimit = TimeUtils.IsBetweenTime(dtNow, storeData._visibleStartTime, storeData._visibleEndTime);
            }
            // Same visibility rules as GetHpStoreId, and currency entries are also left out of the
            // grid.
            if (storeData._isVisibleOnStore && !storeData.IsCurrency && (inTimeLimit || !isVisibleTimeLimit) && curLevel >= storeData._visibleLevelMin && curLevel <= storeData._visibleLevelMax)
            {
                this._storeDataList.Add(storeData);
            }
        }
        // The sort must come before RefreshFilterPosition, because filter rows are indices into
        // the sorted list.
        this.SortStoreDataList();
        this.RefreshFilterPosition();
        base.StartCoroutine(this.InitStoreItems());
        yield break;
    }

    private IEnumerator InitStoreItems()
    {
        int count = 0;
        this._iapStoreItems.Clear();
        foreach (StoreData storeData in this._storeDataList)
        {
            GameObject storeItemG = NGUITools.AddChild(this._uiGrid.gameObject, this._uiStoreItem, true);
            storeItemG.name = "StoreItem" + storeData._id;
            UIStoreItem uiStoreItem = storeItemG.GetComponent<UIStoreItem>();
            uiStoreItem.MyUIStore = this;
            uiStoreItem.MyStoreData = storeData;
            // The tutorial's first step points at the HP potion, whose purchase is the tutorial's.
            if (this._tutorialStep == 1 && storeData._id == UIStore.GetHpStoreId())
            {
                uiStoreItem.BeginStep1();
            }
            if (storeData.IsIAP)
            {
                this._iapStoreItems.Add(uiStoreItem);
            }
            UIInventory.InitItemPosition(this._uiGrid, storeItemG, count);
            count++;
            // Yields after every fifth item to spread instantiation over frames; for example, 12
            // entries pause after the 5th and the 10th.
            if (count % 5 == 0)
            {
                yield return null;
            }
        }
        this.RefreshStoreList();
        this._scrollBar.scrollValue = 0f;
        // Clearing this lets Update apply any _gotoType request that arrived during the build.
        this._showing = false;
        yield break;
    }

    private void RefreshStoreList()
    {
        // Only flags the grid; NGUI applies the layout on its own update.
        this._uiGrid.repositionNow = true;
    }

    public void RefreshOwnedCount()
    {
        UIStoreItem[] storeItems = this._uiGrid.GetComponentsInChildren<UIStoreItem>();
        foreach (UIStoreItem storeItem in storeItems)
        {
            storeItem.SetOwnCountInfo();
        }
    }

    private void SortStoreDataList()
    {
        this._storeDataList.Sort(new Comparison<StoreData>(this.StoreDataCompare));
    }

    /// <summary>
    /// Sorts ascending by _order. List.Sort is not stable, so entries with equal order may end up
    /// in any relative order.
    /// </summary>
    private int StoreDataCompare(StoreData left, StoreData right)
    {
        int leftOrder = left._order;
        int rightOrder = right._order;
        if (leftOrder > rightOrder)
        {
            return 1;
        }
        if (leftOrder == rightOrder)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Categories missing from the list take the next category's first row, or the row count for
    /// the last. For example, with four types and rows [A, A, C], positions go from [0, -1, 2, -1]
    /// to [0, 2, 2, 3].
    /// </summary>
    private void RefreshFilterPosition()
    {
        int typeCount = (int)StoreItemType.MAX;
        for (int i = 0; i < typeCount; i++)
        {
            this._filterPositions[i] = -1;
        }
        int row = 0;
        foreach (StoreData storeData in this._storeDataList)
        {
            int typeIndex = (int)storeData._storeType;
            if (this._filterPositions[typeIndex] == -1)
            {
                this._filterPositions[typeIndex] = row;
            }
            row++;
        }
        for (int j = typeCount - 1; j >= 0; j--)
        {
            if (this._filterPositions[j] == -1)
            {
                if (j == typeCount - 1)
                {
                    this._filterPositions[j] = row;
                }
                else
                {
                    this._filterPositions[j] = this._filterPositions[j + 1];
                }
            }
        }
    }

    private void Update()
    {
        this.ScrollToTarget();
        // Each goto request waits until _showing clears, so _filterPositions and the row count are
        // final before OnFilter uses them.
        if (UIStore._gotoType != StoreItemType.MAX && !this._showing)
        {
            this.OnFilter(UIStore._gotoType);
            UIStore._gotoType = StoreItemType.MAX;
        }
        if (UIStore._refreshIAPPrice)
        {
            UIStore._refreshIAPPrice = false;
            this.RefreshIAPPrice();
        }
        if (UIStore._refreshHcAndSc)
        {
            UIStore._refreshHcAndSc = false;
            this.UpdateScAndHc();
        }
        // The arrows hide near each end of the scroll range, with a 0.01 margin.
        if (this._scrollBar.scrollValue > 0.99f)
        {
            this._rightArrow.gameObject.SetActive(false);
        }
        else
        {
            this._rightArrow.gameObject.SetActive(true);
        }
        if (this._scrollBar.scrollValue < 0.01f)
        {
            this._leftArrow.gameObject.SetActive(false);
        }
        else
        {
            this._leftArrow.gameObject.SetActive(true);
        }
        this.UpdatePanel();
    }

    public void RefreshIAPPrice()
    {
        foreach (UIStoreItem storeItem in this._iapStoreItems)
        {
            storeItem.SetIAPPrice();
        }
    }

    /// <summary>
    /// Ad and more-games buttons appear only after every town tutorial is finished. Jailbroken
    /// devices and the China server then hide both ads, and a TStore build hides ad 1 and
    /// more-games.
    /// </summary>
    private void InitFreeGemsButtons()
    {
        bool allTutorialsFinished = TutorialTownManager.Instance.IfAllTutorialHaveFinish();
        this._ad1.SetActive(allTutorialsFinished);
        this._ad2.SetActive(allTutorialsFinished);
        this._moreGame.SetActive(allTutorialsFinished);
        if (Integrity.IsJailbroken() || EW3DownloadManager.ServerSelection == EW3DownloadManager.ServerSelectionType.SST_China)
        {
            this._ad1.SetActive(false);
            this._ad2.SetActive(false);
        }
        if (AJavaTools.Properties.IsBuildTStore())
        {
            this._ad1.SetActive(false);
            this._moreGame.SetActive(false);
        }
    }

    private void OnAD1Press()
    {
        PluginManager.Instance.ShowAdColony();
    }

    private void OnAD2Press()
    {
        TapjoyManager.OpenOfferwall();
    }

    /// <summary>
    /// During any tutorial step, setting the drag scale's x to 0 stops horizontal dragging, so the
    /// highlighted item stays in place.
    /// </summary>
    public void UpdatePanel()
    {
        if (this._tutorialStep != 0)
        {
            this._uiDraggablePanel.scale.x = 0f;
        }
        else
        {
            this._uiDraggablePanel.scale.x = 1f;
        }
    }

    /// <summary>
    /// Closes the tutorial, then begins it while the town's store step is under way.
    /// </summary>
    public void TryStartTutorial()
    {
        this.CloseTutorial();
        if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_buy_20) == 1)
        {
            this.BeginStep1();
        }
    }

    /// <summary>
    /// The mask's parent is enabled first, because the mask itself does not show while its parent
    /// is inactive.
    /// </summary>
    public void BeginStep1()
    {
        this._tutorialStep = 1;
        this._tutorialColliderMask.transform.parent.gameObject.SetActive(true);
        this._tutorialColliderMask.SetActive(true);
        this._tutorialTips[0].SetActive(true);
        this._tutorialTips[0].GetComponentInChildren<UILabel>().text = Localization.instance.Get("IDS_TU_BUY_STEP_1");
    }

    public void BeginStep2()
    {
        // Only advances from step 1, so calls at any other step are ignored.
        if (this._tutorialStep != 1)
        {
            return;
        }
        this._tutorialStep = 2;
        this._tutorialTips[0].SetActive(false);
        this._tutorialTips[1].SetActive(true);
        this._tutorialTips[1].GetComponentInChildren<UILabel>().text = Localization.instance.Get("IDS_TU_BUY_STEP_2");
        this._backArrow.SetActive(true);
        // Raises the back arrow's collider for this step; CloseTutorial makes the matching call
        // with false.
        Utils.ChangeColliderZPos(this._backArrow.transform.parent.gameObject, true, -2f, -30f);
    }

    public void TryFinishTutorial()
    {
        if (this._tutorialStep != 0)
        {
            this.CloseTutorial();
        }
    }

    public void CloseTutorial()
    {
        // Runs unconditionally, so TryStartTutorial can use it to reset everything before deciding
        // whether to begin.
        this._tutorialStep = 0;
        GameObject[] tutorialTips = this._tutorialTips;
        for (int i = 0; i < tutorialTips.Length; i++)
        {
            GameObject tip = tutorialTips[i];
            tip.SetActive(false);
        }
        this._tutorialColliderMask.SetActive(false);
        this._backArrow.SetActive(false);
        Utils.ChangeColliderZPos(this._backArrow.transform.parent.gameObject, false, -2f, -30f);
        this._tutorialColliderMask.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Signature of the id predicates that GetHpStoreId chooses between, IsPotionHpSC or
    /// IsPotionHpHC.
    /// </summary>
    public delegate bool IsCorrectPotionHp(string name);
}
