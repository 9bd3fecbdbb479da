/*
 * Drives the level-entry screen. Each time the screen opens, OnInitialize reads the chosen level
 * and difficulty from the world map, loads three background textures and lays out one shield for
 * each difficulty tier the player has reached. It also fills in the potion shop prices and asks
 * the energy manager for the level's energy cost, showing a waiting box until the callback
 * arrives. Selecting a shield runs SetDifficultyLevel, which rebuilds the title, energy state and
 * loot preview grid for that tier; clicking the selected shield again starts the level through
 * OnStart. The fields _selectedDifficultyLevel, _levelEnergyInfo and _energyCounterInfo link these
 * paths, and Update refreshes the energy counter and start button every frame. Potion purchases go
 * through OnSell and BuyResult, or through a shortfall message box whose answer opens the quick
 * purchase screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class UIEnterLevel : MonoBehaviour
{
    public GameObject _nodeShop;
    public GameObject _nodeLoot;
    public GameObject _nodeDetail;
    public GameObject _nodeDetailInfo;
    public GameObject lootItemPrefab;
    public UIGrid grid;

    public UIInventoryDetail detailUICtrl;
    public Vector2 detailPosLimitX;
    public Vector2 detailPosLimitY;
    public Vector2 detailPosOffset;
    /// <summary>
    /// Flipped by OnSwitchLootShop to choose which pane to show next; SwitchLootShop itself does
    /// not change it.
    /// </summary>
    bool lootOpen = false;


    public GameObject _sellButton1;
    public GameObject _sellButton2;
    public GameObject _sellButton3;
    public GameObject _sellButton4;
    public GameObject _btn_lootPreview;

    public GameObject _backButton;
    public GameObject _startButton;
    public GameObject _startButtonWithEnergy;
    public UILabel _energyNeeded;
    public Transform _energyCounterParent;
    /// <summary>
    /// Asset-bundle path of the energy counter prefab that GetEnergyCounter instantiates once under
    /// _energyCounterParent.
    /// </summary>
    public string _counterPath;
    /// <summary>
    /// The counter instance and the three widgets below are created on the first energy callback
    /// and reused on later openings.
    /// </summary>
    private GameObject _energyCounter;
    private UIImageButton _buyButton;
    private UILabel _energyCnt;
    private UILabel _energyTimer;
    /// <summary>
    /// While this is non-null, Update redraws the counter and re-checks the start button every
    /// frame; OnClose clears it.
    /// </summary>
    private EnergyManager.EnergyCounter _energyCounterInfo;
    /// <summary>
    /// Null when the level has no energy cost, in which case the plain start button is used;
    /// SetDifficultyLevel replays it to refresh the cost for a new tier.
    /// </summary>
    private EnergyManager.LevelEnergyInfo _levelEnergyInfo;

    public UIButtonMessage _backgroundButton;

    public UILabel _name;
    public GameObject description;
    public UILabel _labelDescription;
    public GameObject lockHint;
    public GameObject[] shields;
    public Transform shieldHolder;
    public Texture[] _resultTextures;

    private string _levelName;
    /// <summary>
    /// The tier the player has picked, as opposed to _difficultyLevel below, which is the profile's
    /// reached tier and decides how many shields show.
    /// </summary>
    private int _selectedDifficultyLevel;
    private int _gearScore;
    private int _difficultyLevel;
    private EW_LEVEL_STATE _levelState;
    /// <summary>
    /// Blocks a second OnStart while the level loads; OnInitialize resets it.
    /// </summary>
    private bool _isStarting;

    public UITexture _texture;
    public UITexture _texture1;
    public UITexture _texture2;

    public UILabel _hcDisplay;

    private GameObject _waitingScreen;

    /// <summary>
    /// Looked up again on every access for the current level and selected tier, so it follows
    /// SetDifficultyLevel without caching; the result can be null.
    /// </summary>
    private LevelLootData curLevelLootData { get { return LevelManager.Singleton.GetLevelLootData(_levelName, _selectedDifficultyLevel); } }

    public bool detailOpen { get; set; }

    GameObject _buyObject;
    GameObject _hcNotEnough;

    /// <summary>
    /// Rebuilds the loot preview grid. When there is no loot data for the tier, it returns early
    /// and leaves the previous items in place.
    /// </summary>
    private void OnLevelLootChanged()
    {
        if (curLevelLootData == null)
            return;

        ClearLootGrid();
        RefreshLootGrid();
    }

    void ClearLootGrid()
    {
        // Children are copied into a list first, because reparenting them while enumerating
        // grid.transform would change the collection being walked.
        List<Transform> t = new List<Transform>();
        foreach (Transform item in grid.transform)
            t.Add(item);

        foreach (Transform child in t)
        {
            // Detaching first removes the child from the grid at once, since Unity destroys
            // objects only at the end of the frame; otherwise the Reposition call that follows
            // would still lay out the old items.
            child.parent = null;
            NGUITools.Destroy(child.gameObject);
        }
    }

    void RefreshLootGrid()
    {
        // Entries whose Valid flag is false are skipped; each valid entry gets one prefab instance
        // named after its item ID.
        foreach (LevelLootItemData itemData in curLevelLootData.lootItemDataDict.Values)
        {
            if (!itemData.Valid)
                continue;

            GameObject go = NGUITools.AddChild(grid.gameObject, lootItemPrefab, true);
            UILevelLootItem itemUI = go.GetComponent<UILevelLootItem>();
            go.name = "loot_item_" + itemData.itemID;
            itemUI.SetData(itemData, this);
        }

        // Lays out the new children, then scrolls the enclosing panel back to its start.
        grid.Reposition();
        ResetDragPanel();
    }

    void ResetDragPanel()
    {
        // Expects the grid's direct parent to carry the UIDraggablePanel.
        UIDraggablePanel dragPanel = grid.transform.parent.GetComponent<UIDraggablePanel>();
        dragPanel.ResetPosition();
    }

    /// <summary>
    /// Builds a throwaway inventory item with amount 1 and newly generated attributes, so the
    /// detail panel can show a loot entry the same way it shows an owned item.
    /// </summary>
    public void ShowILoottemDetail(UILevelLootItem itemUI)
    {
        ItemInventory item = new ItemInventory();
        item._itemDataId = itemUI.itemData._id;
        item._amount = 1;
        item._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
        item._isNew = true;

        // The stats shown come from this generation into the new attribute list, not from any item
        // the player owns.
        PlayerProfile.CreateAttribute(DataManager.Instance.GetItemData(item._itemDataId), item._equipAttList);
        detailUICtrl.Show(item);

        _nodeDetail.SetActive(true);

        //計算位置
        Vector3 uiPos = _nodeDetailInfo.transform.parent.InverseTransformPoint(itemUI.transform.position);
        float x = Mathf.Clamp(uiPos.x + detailPosOffset.x, detailPosLimitX.x, detailPosLimitX.y);
        float y = Mathf.Clamp(uiPos.y + detailPosOffset.y, detailPosLimitY.x, detailPosLimitY.y);
        // Depth is taken from _nodeDetail's local z rather than from the computed point.
        _nodeDetailInfo.transform.localPosition = new Vector3(x, y, _nodeDetail.transform.localPosition.z);

        detailOpen = true;
    }

    public void CloseLootItemDetail()
    {
        _nodeDetail.SetActive(false);
        detailOpen = false;
    }

    /// <summary>
    /// Routes each button's click to this object by method name, so the strings must match the
    /// handler names below exactly.
    /// </summary>
    private void Awake()
    {
        _backButton.GetComponent<UIButtonMessage>().target = gameObject;
        _backButton.GetComponent<UIButtonMessage>().functionName = "OnClose";

        _startButton.GetComponent<UIButtonMessage>().target = gameObject;
        _startButton.GetComponent<UIButtonMessage>().functionName = "OnStart";

        _sellButton1.GetComponent<UIButtonMessage>().target = gameObject;
        _sellButton1.GetComponent<UIButtonMessage>().functionName = "OnSell1";

        _sellButton2.GetComponent<UIButtonMessage>().target = gameObject;
        _sellButton2.GetComponent<UIButtonMessage>().functionName = "OnSell2";

        _sellButton3.GetComponent<UIButtonMessage>().target = gameObject;
        _sellButton3.GetComponent<UIButtonMessage>().functionName = "OnSell3";

        _sellButton4.GetComponent<UIButtonMessage>().target = gameObject;
        // Button 4 also calls OnSell1, which chooses button 1 or button 4 by the HP potion's
        // currency mode; OnInitialize keeps just one of the two active.
        _sellButton4.GetComponent<UIButtonMessage>().functionName = "OnSell1";

        // Icons are loaded here for the first three sell buttons.
        LoadTextureIcon(_sellButton1, "Assets/UI/bundle/Shop/RedBottle.png");
        LoadTextureIcon(_sellButton2, "Assets/UI/bundle/Shop/BlueBottle.png");
        LoadTextureIcon(_sellButton3, "Assets/UI/bundle/Shop/resurrection.png");

        _backgroundButton.target = gameObject;
        _backgroundButton.functionName = string.Empty;
    }

    /// <summary>
    /// Clears the static tutorial flag and removes the hard-currency handler that OnInitialize
    /// adds.
    /// </summary>
    private void OnDestroy()
    {
        _showTutorial = false;
        PlayerInfoManager.Singleton.AccountProfile._OnHardCurrencyChanged -= OnHardCurrencyChanged;
    }

    /// <summary>
    /// Does nothing when the object has no child named "Texture" or that child has no UITexture.
    /// </summary>
    public void LoadTextureIcon(GameObject sellObj, string path)
    {
        Transform trs = sellObj.transform.FindChild("Texture");
        if (trs != null)
        {
            UITexture utex = trs.gameObject.GetComponent<UITexture>();
            if (utex != null)
            {
                UIUtils.LoadTexture(utex, path);
            }
        }
    }

    /// <summary>
    /// Order matters here: _levelName and both difficulty fields must be set before SetupShields,
    /// and SetupShields selects a tier that the loot and energy refreshes then read.
    /// </summary>
    void OnInitialize()
    {
        UIStoreItem._canBuyFlag = true;
        TryStartTutorial();

        _levelName = WorldMapController.LevelName;
        _isStarting = false;

        LevelData levelData = LevelManager.Singleton.LevelsConfig.GetLevelData(_levelName);
        _name.text = GetLevelText(levelData);


        Texture2D texture2D = Zenmetor.AssetBundles.AssetBundles.Load(levelData._levelLoadingBGTexture) as Texture2D;
        // The two variants come from inserting a suffix before each dot; for example,
        // "bg/level.png" becomes "bg/level_1.png" and "bg/level_2.png". Every dot in the path is
        // replaced.
        Texture2D texture2D1 = Zenmetor.AssetBundles.AssetBundles.Load(levelData._levelLoadingBGTexture.Replace(".", "_1.")) as Texture2D;
        Texture2D texture2D2 = Zenmetor.AssetBundles.AssetBundles.Load(levelData._levelLoadingBGTexture.Replace(".", "_2.")) as Texture2D;

        // If any one of the three fails to load, all three fall back to the default set, so the
        // backgrounds stay a matching trio.
        if (texture2D == null || texture2D1 == null || texture2D2 == null)
        {
            texture2D = Zenmetor.AssetBundles.AssetBundles.Load(GameSettings.Instance.DefaultLoadingTexture) as Texture2D;
            texture2D1 = Zenmetor.AssetBundles.AssetBundles.Load(GameSettings.Instance.DefaultLoadingTexture.Replace(".", "_1.")) as Texture2D;
            texture2D2 = Zenmetor.AssetBundles.AssetBundles.Load(GameSettings.Instance.DefaultLoadingTexture.Replace(".", "_2.")) as Texture2D;
        }
        _texture.mainTexture = texture2D;
        _texture1.mainTexture = texture2D1;
        _texture2.mainTexture = texture2D2;


        // The HP potion is sold for hard currency on button 1 or soft currency on button 4; the
        // unused button is hidden and the price label uses the matching currency.
        bool isHcPhp = UIStore.IsHCPotionHp();
        _sellButton1.SetActive(isHcPhp);
        _sellButton4.SetActive(!isHcPhp);

        _potionHpId = UIStore.GetHpStoreId();

        if (isHcPhp)
            ChangePriceCount(_sellButton1, _potionHpId);
        else
            ChangePriceCount(_sellButton4, _potionHpId, false);

        ChangePriceCount(_sellButton2, "potion_mp_1");
        ChangePriceCount(_sellButton3, "potion_revive_1");

        _difficultyLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._difficultyLevel;
        _selectedDifficultyLevel = WorldMapController.DifficultyLevel;

        _levelState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetLevelState(_levelName, _difficultyLevel);

        SetupShields();

        _hcDisplay.text = Utils.GetSplitNumberString(PlayerInfoManager.Singleton.AccountProfile.HardCurrency).ToString();
        // Removed in OnDestroy.
        PlayerInfoManager.Singleton.AccountProfile._OnHardCurrencyChanged += OnHardCurrencyChanged;

        if (_energyCounter != null)
            _energyCounter.SetActive(false);

        // Both start buttons stay hidden until OnGetEnergyInfo decides which one applies.
        _startButton.SetActive(false);
        _startButtonWithEnergy.SetActive(false);
        // OnGetEnergyInfo closes the waiting box opened just below.
        EnergyManager.Instance.GetLevelEnergyInfo(_levelName, OnGetEnergyInfo);

        var text = Localization.instance.Get("IDS_GLUON_MSGBOX_RECONNECT_WAIT");
        var title = Localization.instance.Get("IDS_GLUON_MSGBOX_RECONNECT_WAIT");
        _waitingScreen = UIMessageBoxManager.Instance.ShowMessageBox(text, title, MB_TYPE.MB_WAITING);
        TowerManager.Instance.UpdateEnergyPoint();

        if (BackKeyManager.Instance)
            BackKeyManager.Instance.Push(this, gameObject, OnClose, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());

        SwitchLootShop(LevelManager.Singleton._levelLootPreviewEnabled);

        OnLevelLootChanged();

        CloseLootItemDetail();
    }

    /// <summary>
    /// A null info means the level costs no energy, so the plain start button is shown. Otherwise
    /// the cost and energy type are read at the selected tier's index, and the counter widget is
    /// set up for that type.
    /// </summary>
    void OnGetEnergyInfo(EnergyManager.LevelEnergyInfo info)
    {
        _levelEnergyInfo = info;
        _startButton.SetActive(info == null);
        _startButtonWithEnergy.SetActive(info != null);
        if (info != null)
        {
            int label = info.energyCost[_selectedDifficultyLevel];
            _energyNeeded.text = "X" + label;
            GetEnergyCounter(info.energyType[_selectedDifficultyLevel]);
            // The start button is enabled only when the current counter already holds at least the
            // cost; with no counter for the type there is none. Update re-evaluates this every frame
            // as energy regenerates.
            _startButtonWithEnergy.GetComponent<UIImageButton>().isEnabled = _energyCounterInfo != null && _energyCounterInfo.energy_value >= label;
        }

        if (_waitingScreen != null)
        {
            UIMessageBoxManager.Instance.CloseMessageBox(_waitingScreen);
            _waitingScreen = null;
        }
    }

    /// <summary>
    /// Creates the counter UI once and routes its buy button to OnBuyEnergy, then fetches the
    /// counter for the given energy type. The widget is hidden when the manager has no counter for
    /// that type.
    /// </summary>
    void GetEnergyCounter(string energyType)
    {
        if (_energyCounter == null)
        {
            GameObject obj = Zenmetor.AssetBundles.AssetBundles.Load(_counterPath) as GameObject;
            _energyCounter = Instantiate(obj) as GameObject;
            _energyCounter.transform.parent = _energyCounterParent;
            _energyCounter.transform.localPosition = Vector3.zero;
            _energyCounter.transform.localRotation = Quaternion.identity;
            _energyCounter.transform.localScale = Vector3.one;
            _buyButton = _energyCounter.GetComponentInChildren<UIImageButton>();
            UIButtonMessage msg = _energyCounter.GetComponentInChildren<UIButtonMessage>();
            msg.target = gameObject;
            msg.functionName = "OnBuyEnergy";
            _energyCnt = _energyCounter.transform.Find("Count").GetComponent<UILabel>();
            _energyTimer = _energyCounter.transform.Find("Timer").GetComponent<UILabel>();
        }

        _energyCounterInfo = EnergyManager.Instance.GetEnergyCounter(energyType);
        _energyCounter.SetActive(_energyCounterInfo != null);

        if (_energyCounterInfo != null)
            UpdateEnergyCounterUI(_energyCounterInfo);
    }

    void UpdateEnergyCounterUI(EnergyManager.EnergyCounter info)
    {
        // A full counter disables the buy button and shows the localized full text instead of a
        // countdown.
        bool full = info.energy_value >= info.max_point;
        _buyButton.isEnabled = !full;
        _energyCnt.text = info.energy_value.ToString();
        if (full)
        {
            _energyTimer.text = Localization.instance.Get("IDS_FULL");
        }
        else
        {
            // Seconds until the next point, clamped at zero. For example, next_point 125 with
            // timer 10.4 gives 114 seconds, so m=1, s=54 and the label reads "01:54".
            int time = (int)Mathf.Max(0, info.next_point - info.timer);
            int m = time / 60;
            int s = time - (m * 60);
            _energyTimer.text = string.Format("{0:D2}:{1:D2}", m, s);
        }
    }

    /// <summary>
    /// 體力計時器部分
    /// </summary>
    public void OnBuyEnergy()
    {
        // Opens the energy purchase dialog while the tower's energy is below its maximum; at the
        // maximum, the click does nothing.
        if (TowerManager.Instance.MaxEnergyPoint != TowerManager.Instance.EnergyPoint)
        {
            UIMessageBoxManager.Instance.ShowTowerBuyEnergy();
        }            
    }

    /// <summary>
    /// _levelEnergyInfo is set in the same callback that sets _energyCounterInfo, and OnClose
    /// clears both, so the cost lookup here has info to read.
    /// </summary>
    void Update()
    {
        if (_energyCounterInfo != null)
        {
            UpdateEnergyCounterUI(_energyCounterInfo);
            _startButtonWithEnergy.GetComponent<UIImageButton>().isEnabled = _energyCounterInfo.energy_value >= _levelEnergyInfo.energyCost[_selectedDifficultyLevel];
        }
    }

    void OnHardCurrencyChanged(int currency)
    {
        _hcDisplay.text = Utils.GetSplitNumberString(currency).ToString();
    }

    /// <summary>
    /// The localized format takes the level's localized name as {0} and its suggested level as {1}.
    /// </summary>
    string GetLevelText(LevelData levelData)
    {
        string text = Localization.instance.Get("IDS_LEVEL_SUGGEST");
        return string.Format(text, Localization.instance.Get(levelData._levelNameIDS), levelData._suggestLevel.ToString());
    }
    
    /// <summary>
    /// Shows shields for tiers 0 through _difficultyLevel, centred on x=0 and spaced 240 apart.
    /// Reached tier 2 gives x = -240, 0 and 240; tier 1 gives -120 and 120; tier 0 gives 0.
    /// Multiplying Vector3.down by -80 places them 80 units up.
    /// </summary>
    void SetupShields()
    {
        float start = 0.0f;
        float padding = 240.0f;

        if (_difficultyLevel == 1)
        {
            start = -padding / 2.0f;
        }
        else if (_difficultyLevel == 2)
        {
            start = -padding;
        }

        LevelData curLevel = LevelManager.Singleton.LevelsConfig.GetLevelData(_levelName);
        string preLevel = curLevel != null ? curLevel._preLevel : string.Empty;

        for (int i = 0; i < 3; i++)
        {
            if (i <= _difficultyLevel)
            {
                GameObject shield = shields[i];
                shield.SetActive(true);
                shield.transform.parent = shieldHolder;
                shield.transform.localPosition = Vector3.right * (start + i * padding) + Vector3.down * -80.0f;
                // A passed tier shows its rank image, picked from _resultTextures by the rank's
                // integer value, so the array must cover every rank.
                var levelState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetLevelState(WorldMapController.LevelName, i);

                UITexture shieldScore = shield.transform.FindChild("Score").GetComponent<UITexture>();
                if (levelState >= EW_LEVEL_STATE.PSSSED)
                {
                    LEVEL_RANK rank = BattleSummary.ChangeToLeveRank(levelState);
                    shieldScore.mainTexture = _resultTextures[(int)rank];
                    shieldScore.gameObject.SetActive(true);
                }
                else
                {
                    shieldScore.gameObject.SetActive(false);
                }
            }
            else
            {
                shields[i].SetActive(false);
            }
            
            // The lock icon is set for all three shields, hidden ones included, using the
            // prerequisite level for the check.
            shields[i].transform.FindChild("Lock").gameObject.SetActive(PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetLevelState(_levelName, i, preLevel) == EW_LEVEL_STATE.LOCKED);
        }

        // When the profile has no state for the reached tier, the state is derived locally from
        // the prerequisite level and the player's level.
        if (_levelState == EW_LEVEL_STATE.E)
            _levelState = GetLocalLevelState();

        SetDifficultyLevel(_levelState == EW_LEVEL_STATE.E && _selectedDifficultyLevel > 0 ? _selectedDifficultyLevel - 1 : _selectedDifficultyLevel);
        lockHint.SetActive(false);
    }

    /// <summary>
    /// Returns NEW_UNLOCK when the prerequisite level is passed and the player's level meets the
    /// unlock level, and LOCKED otherwise. When preLevel is null or shorter than two characters,
    /// the prerequisite check runs on E.
    /// </summary>
    EW_LEVEL_STATE GetLocalLevelState()
    {
        var curplayerProfile = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile;

        var levelData = LevelManager.Singleton.LevelsConfig.GetLevelData(WorldMapController.LevelName);
        var levelUnlockLevel = levelData._unlockLevel;
        var preLevel = levelData._preLevel;

        EW_LEVEL_STATE curLevelState = EW_LEVEL_STATE.E;
        if (preLevel != null && preLevel.Length > 1)
            curLevelState = curplayerProfile.GetLevelState(preLevel);

        if (curLevelState >= EW_LEVEL_STATE.PSSSED && curplayerProfile.CurrentLevel >= levelUnlockLevel)
            return EW_LEVEL_STATE.NEW_UNLOCK;

        return EW_LEVEL_STATE.LOCKED;
    }

    /// <summary>
    /// The first click on a shield selects that tier; a second click on the already selected shield
    /// starts the level. The three handlers differ only in the tier index.
    /// </summary>
    void OnShieldClick0()
    {
        if (_selectedDifficultyLevel == 0)
        {
            OnStart();
        }
        else
        {
            SetDifficultyLevel(0);
        }
    }

    void OnShieldClick1()
    {
        if (_selectedDifficultyLevel == 1)
        {
            OnStart();
        }
        else
        {
            SetDifficultyLevel(1);
        }
    }

    void OnShieldClick2()
    {
        if (_selectedDifficultyLevel == 2)
        {
            OnStart();
        }
        else
        {
            SetDifficultyLevel(2);
        }
    }

    /// <summary>
    /// Resets the fade tween so the hint replays from the start on each click.
    /// </summary>
    void ShowLockHint()
    {
        lockHint.SetActive(true);
        TweenAlpha alpha = lockHint.GetComponent<TweenAlpha>();
        alpha.Reset();
        alpha.enabled = true;
    }

    /// <summary>
    /// Shows the chosen shield at full size with its Warp1 effect and shrinks the others to 0.8. It
    /// then loads that tier's level config for the title and refreshes the energy state and loot
    /// grid for the tier.
    /// </summary>
    void SetDifficultyLevel(int level)
    {
        for (int i = 0; i < 3; i++)
        {
            var tweenObj = shields[i].transform.FindChild("Warp1").gameObject;
            if (i == level)
            {                
                tweenObj.SetActive(true);                
                shields[i].transform.localScale = Vector3.one;
            }
            else
            {                
                shields[i].transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);                
                tweenObj.SetActive(false);
            }                 
        }

        _selectedDifficultyLevel = level;

        var levelConfig = LevelManager.Singleton.LoadLevelConfigData(level);
        var levelData = levelConfig.GetLevelData(_levelName);
        _name.text = GetLevelText(levelData);

        // Replays the cached energy info so the cost label and start button match the new tier.
        if (_levelEnergyInfo != null)
        {
            OnGetEnergyInfo(_levelEnergyInfo);
        }

        OnLevelLootChanged();
    }

    void ChangePriceCount(GameObject go, string storeId)
    {
        ChangePriceCount(go, storeId, true);
    }

    /// <summary>
    /// The price label shows the hard-currency or soft-currency price depending on isHC, then the
    /// owned count is refreshed.
    /// </summary>
    void ChangePriceCount(GameObject go, string storeId, bool isHC)
    {
        StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);
        go.transform.FindChild("PriceCount").gameObject.GetComponent<UILabel>().text =
            isHC ? storeData._normalInfo._hardCurrency.ToString() : storeData._normalInfo._softCurrency.ToString();
        RefreshItemCount(go, storeId);
    }

    void RefreshItemCount(GameObject go, string storeId)
    {
        StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);
        // The owned count is looked up by the store entry's item ID, not by the store ID.
        int ownCount = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.GetItemCount(storeData._normalInfo._itemID);
        go.transform.FindChild("ownCount").gameObject.GetComponent<UILabel>().text = Localization.instance.Get("IDS_OWN") + ownCount.ToString();
    }

    /// <summary>
    /// Pops the back-key entry, opens the town screen unless the world map is open, and closes this
    /// screen. Clearing the energy references stops Update from touching the counter.
    /// </summary>
    void OnClose()
    {
        if (BackKeyManager.Instance)
            BackKeyManager.Instance.Pop();

        if (!UIManager.Instance.IsUIOpened("WorldMapHome"))
            UIManager.Instance.OpenUI("TownHome", null);

        UIManager.Instance.CloseUI("EnterLevel");
        _energyCounterInfo = null;
        _levelEnergyInfo = null;

        _showTutorial = false;
    }

    /// <summary>
    /// The lock check uses the selected tier. Global mode flags are reset to a normal single-player
    /// run before loading, and _isStarting stays true until the next OnInitialize.
    /// </summary>
    void OnStart()
    {
        if (_isStarting)
            return;

        if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetLevelState(_levelName, _selectedDifficultyLevel) == EW_LEVEL_STATE.LOCKED)
        {
            ShowLockHint();
            return;
        }
        
        _isStarting = true;


        EndlessLevel._isEndlessLevel = false;
        RaidBossEventManager.Instance.IsRaidBoss = false;
        LevelManager.Singleton.ClearBattleCounter(); 
        GameManager.Instance.CurrGameMode = GameManager.EW_GAME_MODE.SINGLE;    

        LevelManager.Singleton.LoadLevelWithRandomConfig(WorldMapController.LevelName, _selectedDifficultyLevel);

        if (BackKeyManager.Instance)
            BackKeyManager.Instance.Pop();
    }

    /// <summary>
    /// Hides all tutorial UI, then, when the static flag is set, starts the first of four tutorial
    /// steps whose state is 1, checked in a fixed order.
    /// </summary>
    public void TryStartTutorial()
    {
        CloseTutorial();

        if (!_showTutorial)
            return;

        var stepState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_map_30);
        if (stepState == 1)
        {
            BeginStep1();
        }
        else
        {
            stepState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_quest_41);
            if (stepState == 1)
            {
                BeginStep2();
            }
            else
            {
                stepState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_quest_52);
                if (stepState == 1)
                {
                    BeginStep3();
                }
                else
                {
                    stepState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_quest_61);
                    if (stepState == 1)
                    {
                        BeginStep4();
                    }
                }
            }
        }        
    }

    //===========新手教學相關==========================
    public static bool _showTutorial = false;

    /// <summary>
    /// 0 means no step; 1 to 4 tell TryFinishTutorial which tutorial key to complete.
    /// </summary>
    private int _tutorialStep = 0;

    /// <summary>
    /// CloseTutorial deactivates every entry, so each slot must be assigned.
    /// </summary>
    public GameObject[] _tutorialTips = new GameObject[1];

    public GameObject _tutorialColliderMask;

    public GameObject _startArrow;    

    /// <summary>
    /// Set from the store in OnInitialize and compared in OnSell1 and in the message box callback.
    /// </summary>
    private string _potionHpId = string.Empty;
    /// <summary>
    /// _buyStoreId and _buyObject record a sent purchase for BuyResult; _tryBuyStoreId records a
    /// purchase that failed for lack of currency, for the message box callback.
    /// </summary>
    private string _buyStoreId = string.Empty;
    private string _tryBuyStoreId = string.Empty;

    void OnSwitchLootShop()
    {
        if (lootOpen)
        {
            SwitchLootShop(false);
            lootOpen = false;
        }
        else
        {
            SwitchLootShop(true);
            lootOpen = true;
        }

    }

    void SwitchLootShop(bool showLoot)
    {
        if (!showLoot)
        {
            _nodeLoot.SetActive(false);
            _nodeShop.SetActive(true);
        }
        else
        {
            _nodeLoot.SetActive(true);
            _nodeShop.SetActive(false);
        }
    }

    void OnSell1()
    {
        bool isHc = UIStore.IsHCPotionHp();

        if(isHc)
            OnSell(_potionHpId, _sellButton1);
        else
            OnSell(_potionHpId, _sellButton4);
    }

    void OnSell2()
    {
        OnSell("potion_mp_1", _sellButton2);
    }

    void OnSell3()
    {
        OnSell("potion_revive_1", _sellButton3);
    }

    /// <summary>
    /// Cost is passed to the currency check and read afterwards to tell which currency fell short.
    /// The pending purchase is recorded only when the buy request is accepted for sending.
    /// </summary>
    void OnSell(string storeId, GameObject go)
    {
        StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);
        var cost = new Cost();

        if (UIStoreItem.HaveEnoughScAndHc(storeData, cost, 1))
        {
            if(UIStoreItem.PreSendBuyRequest(storeId, BuyResult))
            {
                _buyObject = go;
                _buyStoreId = storeId;
            }
        }
        else
        {
            string tip = "IDS_HC_NOT_ENOUGH";
            // The soft-currency message is used when the price includes soft currency; otherwise
            // the hard-currency message is shown.
            if (cost._softCurrency > 0)
                tip = "IDS_SC_NOT_ENOUGH";

            _tryBuyStoreId = storeId;

            var text = Localization.instance.Get(tip);
            _hcNotEnough = UIMessageBoxManager.Instance.ShowMessageBox(text, string.Empty, MB_TYPE.MB_OKCANCEL, OnMessageboxCallback);
            
            // The message is pushed on the back-key stack, which the box's callback pops.
            if (BackKeyManager.Instance)
                BackKeyManager.Instance.Push(this, _hcNotEnough, OnCloseHCNotEnough, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }        
    }

    /// <summary>
    /// Closes whatever box is on top of the back-key stack, then pops that entry.
    /// </summary>
    void OnCloseHCNotEnough()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.SBackKeyInfo msgBox = BackKeyManager.Instance.Top();

            UIMessageBoxManager.Instance.CloseMessageBox(msgBox._go);

            BackKeyManager.Instance.Pop();
        }        
    }

    /// <summary>
    /// Refreshes the owned count, plays the buy effect with a label such as "x3" built from the
    /// store count, and reports the hard-currency price as a sink event.
    /// </summary>
    void BuyResult()
    {
        RefreshItemCount(_buyObject, _buyStoreId);  
        StoreData storeData = StoreDataManager.Instance.GetStoreData(_buyStoreId);  
        BuyEffect buyVFX = _buyObject.GetComponentInChildren<BuyEffect>();    
        if (buyVFX != null)
        {
            string countMessage = "x" + storeData._normalInfo._count.ToString();
            buyVFX.DoAniamtion(countMessage);
        }

        KontagentManager.Instance.TrackECO("HC_SINK", storeData._storeType.ToString(), storeData._id, storeData._normalInfo._hardCurrency);
    }

    void OnMessageboxCallback(ID_BUTTON buttonId)
    {
        // The box's entry is popped before the shop opens and pushes its own.
        if (BackKeyManager.Instance)
            BackKeyManager.Instance.Pop();

        if (buttonId == ID_BUTTON.ID_OK)
        {
            // OK on the HP potion opens the quick purchase screen in the potion's currency mode;
            // any other item opens it for hard currency.
            if (_potionHpId == _tryBuyStoreId)
            {
                bool isHc = UIStore.IsHCPotionHp();
                UIMessageBoxManager.Instance.ShowShortcutIAP(null, isHc);

                KontagentManager.Instance.TrackEnterIAP(isHc, false);
                return;
            }
            else
            {
                KontagentManager.Instance.TrackEnterIAP(true, false);
                UIMessageBoxManager.Instance.ShowShortcutIAP(null);                
            }
        }
        else if (buttonId == ID_BUTTON.ID_CANCEL)
        {
            // Cancel recomputes the shortfall, and only a hard-currency shortfall shows the
            // insufficient-currency prompt.
            StoreData storeData = StoreDataManager.Instance.GetStoreData(_tryBuyStoreId);
            var cost = new Cost();
            UIStoreItem.HaveEnoughScAndHc(storeData, cost, 1);

            if (cost._hardCurrency > 0)
                PluginManager.Instance.ShowPlayHaven_InsufficientHC();
        }
    }

    /// <summary>
    /// Steps 1 and 2 show the collider mask and its parent to block other input; steps 3 and 4 hide
    /// the mask and show only the arrow. CloseTutorial reverses the collider change with false.
    /// </summary>
    public void BeginStep1()
    {
        _tutorialStep = 1;

        _tutorialColliderMask.transform.parent.gameObject.SetActive(true);
        _tutorialColliderMask.SetActive(true);
        _startArrow.SetActive(true);

        Utils.ChangeColliderZPos(_startArrow.transform.parent.gameObject, true);
    }

    public void BeginStep2()
    {
        _tutorialStep = 2;

        _tutorialColliderMask.transform.parent.gameObject.SetActive(true);
        _tutorialColliderMask.SetActive(true);
        _startArrow.SetActive(true);

        Utils.ChangeColliderZPos(_startArrow.transform.parent.gameObject, true);
    }

    public void BeginStep3()
    {
        _tutorialStep = 3;

        _tutorialColliderMask.transform.parent.gameObject.SetActive(false);
        _tutorialColliderMask.SetActive(false);
        _startArrow.SetActive(true);

        Utils.ChangeColliderZPos(_startArrow.transform.parent.gameObject, true);
    }

    public void BeginStep4()
    {
        _tutorialStep = 4;

        _tutorialColliderMask.transform.parent.gameObject.SetActive(false);
        _tutorialColliderMask.SetActive(false);
        _startArrow.SetActive(true);

        Utils.ChangeColliderZPos(_startArrow.transform.parent.gameObject, true);
    }

    /// <summary>
    /// Completes the tutorial key that matches the current step, then hides all tutorial UI; at
    /// step 0 it only hides the UI.
    /// </summary>
    public void TryFinishTutorial()
    {
        if (_tutorialStep == 1)
        {
            TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_map_30);
        }
        else if (_tutorialStep == 2)
        {
            TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_quest_41);
        }
        else if(_tutorialStep  == 3)
        {
            TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_quest_52);
        }
        else if (_tutorialStep == 4)
        {
            TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_quest_61);
        }

        CloseTutorial();
    }

    /// <summary>
    /// Resets the step and hides tips, mask, arrow and the mask's parent.
    /// </summary>
    public void CloseTutorial()
    {
        _tutorialStep = 0;

        foreach (var step in _tutorialTips)
            step.SetActive(false);

        _tutorialColliderMask.SetActive(false);
        _startArrow.SetActive(false);

        Utils.ChangeColliderZPos(_startArrow.transform.parent.gameObject, false);

        _tutorialColliderMask.transform.parent.gameObject.SetActive(false);
    }    
}
