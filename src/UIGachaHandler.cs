/*
 * Drives the screen for a single gacha machine. It shows the machine's loot pool in NGUI grids,
 * prices its pull buttons, runs the roll animation while waiting for the server, and stores the
 * server's result. OnEnter must run first: it sets _gachaItem, which setup10, setShowItem and
 * RefreshButtons all read, and it fills the grids. A pull goes through a price check, starts the
 * startRoll coroutine and sends the request, with this object as callback. OnCGSSuccess or
 * OnCGSLogicError then writes _receiveStep, which the coroutine polls before it plays the reveal
 * and clears _isInGacha. OnClickBack empties the grids, so the next OnEnter starts from empty
 * grids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using zenmetor.Telbeto;
using Zenmetor.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

#pragma warning disable 618

public class UIGachaHandler : MonoBehaviour, CGSCallback
{
    /// <summary>
    /// Cap on the player's inventory size. checkInventory blocks any pull once the count reaches
    /// it, and the buy-all offer never exceeds the free slots below it.
    /// </summary>
    public const int MAX_GACHA_INVENTORY = 200;
    /// <summary>
    /// Cost-type codes stored in _costType1, _costType10 and _costTypeActivity and passed to the
    /// gacha request. checkMoney treats any code other than TYPE_HC and TYPE_TOKEN as soft
    /// currency.
    /// </summary>
    const int TYPE_TOKEN =  2;
    const int TYPE_HC    =  4;
    const int TYPE_SC    =  3;
    /// <summary>
    /// Values for _receiveStep. OnCGSLogicError stores the raw server error code there, so
    /// startRoll must treat any value other than these as a failure.
    /// </summary>
    const int STEP_NO_RECEIVE = -1;
    const int STEP_OK         = -2;
    const int STEP_ERROR      = -3;
    /// <summary>
    /// RefreshButtons is re-run once this many real seconds have passed since its last run, so
    /// discount and promotion prices shown on the buttons stay current.
    /// </summary>
    const int UPDATE_TIME = 60; // seconds

    public GameObject _gachaItemPrefab;
    List<UIGachaItemHandle> _gachaList;
    public GameObject list1_node;
    public Transform list1NodeOffset;
    public GameObject list10_node;
    public Transform list10NodeOffset;
    UIGrid[] _uiGrids;
    /// <summary>
    /// Upper bound on items added to each grid by OnEnter; the total shown is this times the grid
    /// count.
    /// </summary>
    public int _ShowCountPerGrid;
    public UILabel _labelTimeLeft;
    public UILabel _labelUp;
    public UILabel _labelDown;
    public UIInventoryDetail detailUICtrl;
    public GameObject _nodeDetail;
    public GameObject _nodeDetailInfo;
    public UIImageButton _backBtn;
    public UIImageButton _open1;
    public UIImageButton _open10;
    public UIImageButton _openAll;
    public UIImageButton _openActivity;

    public UIGacha _gachaHome;
    public GameObject _buyAll;
    public UILabel _buyAllCount;
    public UILabel _buyAllText;
    public UITexture _buyAllIcon;
    public UILabel _buy10UpText;
    public UILabel _buyActivityUpText;
    public UILabel _discount1Count;
    public UILabel _discount10Count;
    public UILabel _discount1OffText;
    public UILabel _discount10OffText;
    public TweenAlpha _buyLabelTween;
    public GameObject _rollEffect;

    public UILabel _Info;    
    public UILabel _tips;
    UIGachaItemHandle _showItemUI;
    public Transform _showItemAnchor;
    public GameObject[] _effects;
    public GameObject[] _list10;
    public GameObject[] _list1;

    public UILabel _tokenAmount;
    public UILabel _open1Cost;
    public UILabel _open10Cost;
    public UILabel _openActivityCost;
    List<UIGachaItemHandle> _items;
    public GameObject _discount1;
    public GameObject _discount10;

    public UITexture _open1TokenIcon;
    public GameObject _open1ScIcon;
    public GameObject _open1HcIcon;
    public UITexture _open10TokenIcon;
    public GameObject _open10ScIcon;
    public GameObject _open10HcIcon;
    public UITexture _openActivityTokenIcon;
    public GameObject _openActivityScIcon;
    public GameObject _openActivityHcIcon;

    public Transform _shinLight;
    public Transform _shinEnd;
    public float _shinTime = 0.5f;
    Vector3 _shinStartPos;
    Vector3 _shinEndPos;
    public float _afterShinTime = 0.3f;
    public UILabel _discountText1;
    public UILabel _discountText10;
    bool _isShin;
    float _shinSpeed;
    public TweenAlpha _alphaTween;
    public GameObject[] _shinLines;
    public UITexture _godIcon;
    public BoxCollider _tutorialCollider;
    public Transform _godAnchor;

    public Transform _lineAnchor;
    public Transform _leftAnchor;
    public Transform _rightAnhcor;    
    /// <summary>
    /// Display rows for the loot pool, built in OnEnter in loot-list order. Other-class equipment
    /// is skipped, and missing items become question-mark rows.
    /// </summary>
    List<GachaItemShowData> _datas = new List<GachaItemShowData>();
    PlayerInventory _gachaInventory;
    
    private int _cost1;
    private int _cost10;
    private int _costActivity;
    private int _costType1;
    private int _costType10;
    private int _costTypeActivity;
    private GachaItem _gachaItem;

    public bool detailOpen { get; set; }

    public PlayerInventory GachaInventory
    {
        get { return _gachaInventory; }
    }

    GachaItemShowData _showData;

    bool _isBoardMoving = false;
    int _receiveStep = STEP_NO_RECEIVE;
    /// <summary>
    /// Per-part cache of the currently equipped item's score and max score, filled lazily by
    /// setEquipScores and cleared on each OnEnter.
    /// </summary>
    Dictionary<PART, int> _equipScores = new Dictionary<PART, int>();        
    Dictionary<PART, int> _equipMax = new Dictionary<PART, int>();
    bool _has10;
    bool _hasHit;
    float _lastUpdateTime = 0;

    Dictionary<string, GameObject> _effectDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Indexed by casting EnumRareLevel, so the order must match that enum's order.
    /// </summary>
    string[] _rare_type_name = new string[]{
        "IDS_RARE_WHITE", "IDS_RARE_GREEN", "IDS_RARE_BLUE", "IDS_RARE_PURPLE", "IDS_RARE_GOLDEN", "IDS_RARE_NONE"
    };
    /// <summary>
    /// Indexed by casting PART, so the order must match that enum's order.
    /// </summary>
    string[] _part_type_name = new string[]{
        "IDS_PART_HEAD", "IDS_PART_SHOULDER", "IDS_PART_BREAST", "IDS_PART_ARM", "IDS_PART_LEG", "IDS_PART_WEAPON",
        "IDS_PART_NECKLACE", "IDS_PART_RING", "IDS_PART_POTION", "IDS_PART_MATERIALS", "IDS_PART_GEMS", "IDS_PART_WING", "IDS_PART_PET",
        "IDS_PART_DRILL", "IDS_PART_RUNE",
        "IDS_PART_EQUIPMENT"
    };

    /// <summary>
    /// True only between OnOpenAll and the next OnCGSSuccess; it switches reward tracking to the
    /// open-all path.
    /// </summary>
    private bool _isOpneAll;
    /// <summary>
    /// Re-entry guard for all pull entry points, held from the first tap until startRoll finishes
    /// or a pre-check fails.
    /// </summary>
    bool _isInGacha = false;

    /// <summary>
    /// Set by startRoll so the hardware back key cannot leave the screen during a roll.
    /// </summary>
    public bool _blockBackKey = false;

    void Awake ()
    {		
		// Sets up lookup state before Start or OnEnter run.
		_datas = new List<GachaItemShowData>();
        _gachaInventory = new PlayerInventory();
        // Maps the 10-pull token item id to its background effect; OnEnter falls back to
        // _effects[3] for any other id, so _effects needs at least four entries.
        _effectDict["token_wood"] = _effects[0];
        _effectDict["token_iron"] = _effects[1];
        _effectDict["token_gold"] = _effects[2];

        // A single persistent cell for the featured hit item, parented at unit scale under
        // _showItemAnchor and filled by setShowItem.
        GameObject item = Instantiate(_gachaItemPrefab) as GameObject;
        item.transform.parent = _showItemAnchor;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = new Vector3(1, 1, 1);
        _showItemUI = item.GetComponent<UIGachaItemHandle>();
        _showItemUI._parentUI = this;
    }
    
    /// <summary>
    /// Drops texture references held by the pool rows and unloads the icons and the machine art
    /// before the screen goes away.
    /// </summary>
    public void OnClose()
    {
        foreach (var d in _datas)
        {
            d._tex = null;
        }

        foreach (var i in _items)
        {
            UIUtils.UnloadTexture(i._icon);
        }
        UIUtils.UnloadTexture(_godIcon);
    }

	// Use this for initialization
	void Start () 
	{		
        // Shine speed is distance over time. For example, a start x of -200, an end x of 300 and
        // _shinTime 0.5 give 1000 units per second along local x.
        _shinEndPos = _shinEnd.transform.localPosition;
        _shinStartPos = _shinLight.transform.localPosition;
        _shinSpeed = (_shinEndPos.x - _shinStartPos.x) / _shinTime;

        // Forces the left anchor's Start to run now, before its position is read.
        _leftAnchor.gameObject.SendMessage("Start");

        // Centres both list nodes halfway between the line anchor and the right anchor. With right
        // x 600 and line x 100, the offset is 250.
        Vector3 offset = list10NodeOffset.localPosition;
        offset.x = (_rightAnhcor.localPosition.x - _lineAnchor.localPosition.x) / 2;
        list10NodeOffset.localPosition = offset;

        offset = list1NodeOffset.localPosition;
        offset.x = (_rightAnhcor.localPosition.x - _lineAnchor.localPosition.x) / 2;
        list1NodeOffset.localPosition = offset;

        // The featured cell uses the same midpoint shifted 138 units left; with the example above
        // it lands at 112.
        offset = _showItemAnchor.localPosition;
        offset.x = (_rightAnhcor.localPosition.x - _lineAnchor.localPosition.x) / 2 - 138;
        _showItemAnchor.localPosition = offset;
	}

	// Update is called once per frame
	void Update ()
	{
	    if (_isShin)
	    {
	        // Frame-rate independent: the distance moved per frame scales with deltaTime.
	        _shinLight.Translate(new Vector3(_shinSpeed * Time.deltaTime, 0, 0), Space.Self);
        }

	    // Checked every frame, but it only does work once per UPDATE_TIME interval.
	    UpdateIfDiscount();
	}

    void OnDisable()
    {
        // Removes the handlers that RefreshButtons registers for gold-token events, so a hidden
        // screen stops receiving timer ticks.
        GachaEventManager.Instance.UnRegisterEvent(
            GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED,
            OnGachaActivityTimeLeftUpdate);

        GachaEventManager.Instance.UnRegisterEvent(
           GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENTEND,
           OnGachaActivityEventEnd);
    }

    /// <summary>
    /// Fills the comparison fields shown on a cell: the candidate's max and score minus those of
    /// the item equipped in the same part. For example, a score of 120 against an equipped 90 gives
    /// +30. With nothing equipped, the baseline is 0.
    /// </summary>
    void setEquipScores(GachaItemShowData gsd)
    {
        // Items without a score or max, such as materials, keep their comparison fields untouched.
        if (gsd._item._equipmentScore > 0 && gsd._max > 0)
        {
            // get current equiped
            if (!_equipScores.ContainsKey(gsd._item._part))
            {
                // Looked up only once per part between cache clears, so every cell of a part is
                // compared against the same baseline.
                ItemInventory invOld = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetCurrentEqupedItem(gsd._item._part);
                if (invOld == null)
                {
                    _equipMax[gsd._item._part] = 0;
                    _equipScores[gsd._item._part] = 0;
                }
                else
                {
                    int curMax = invOld.GetMaxScore();
                    _equipMax[gsd._item._part] = curMax;
                    _equipScores[gsd._item._part] = invOld.GetScore();
                }
            }
            gsd._compareMax = gsd._max - _equipMax[gsd._item._part];
            gsd._compareScore = gsd._item._equipmentScore - _equipScores[gsd._item._part];
        }
    }

    /// <summary>
    /// Picks the single or ten-pull layout. The ten-pull layout with its hit strip is used only
    /// when the machine sells a 10-pack and has a hit group other than "0".
    /// </summary>
    void setup10()
    {
        _has10 = _gachaItem._cost_10_itemCount > 0;
        _hasHit = _has10 && _gachaItem._hitGroup != "0";

        GameObject[] show = _hasHit ? _list10 : _list1;
        GameObject[] hide = _hasHit ? _list1 : _list10;
        foreach (GameObject list in show)
        {
            list.SetActive(true);
        }
        foreach (GameObject list in hide)
        {
            list.SetActive(false);
        }
        // Both offset nodes are hidden first, so exactly one ends up active whatever the previous
        // machine's layout was.
        list10NodeOffset.gameObject.SetActive(false);
        list1NodeOffset.gameObject.SetActive(false);
        if (_hasHit)
        {
            list10NodeOffset.gameObject.SetActive(true);
            // The grids collected here are the ones OnEnter fills and OnClickBack empties.
            _uiGrids = list10_node.GetComponentsInChildren<UIGrid>();
        }
        else
        {
            list1NodeOffset.gameObject.SetActive(true);
            _uiGrids = list1_node.GetComponentsInChildren<UIGrid>();            
        }
        // Any item detail left open from a previous visit is closed.
        _nodeDetail.SetActive(false);
    }

    private void RefreshStoreList()
    {
        // Sets NGUI's repositionNow flag, so each grid lays out its newly added children on its
        // next update.
        for (int iRow = 0; iRow < _uiGrids.Length; ++iRow)
        {
            _uiGrids[iRow].repositionNow = true;                
        }
    }

    /// <summary>
    /// Builds the featured hit item from the per-machine show index, which OnCGSSuccess stores from
    /// the server's current_times. It does nothing in the single-pull layout.
    /// </summary>
    void setShowItem()
    {
        if (!_hasHit)
        {
            return;
        }

        _showData = new GachaItemShowData();

        int index = PlayerInfoManager.Singleton.AccountProfile.getGachaShowItemIndex(_gachaItem._id);
        // Index 0 with a second hit group shows a placeholder whose type is NONE. ShowItemDetail
        // turns that type into the hit-2 panel.
        if (index == 0 && !String.IsNullOrEmpty(_gachaItem._hitGroup2))
        {
            _showData._isHit2 = true;
            ItemData mystery = new ItemData();
            mystery._type = ItemType.NONE;
            _showData._item = mystery; 
        }
        else
        {   
            GachaGroup group = DataManager.Instance.GetGachaGroup(_gachaItem._hitGroup);
            ItemData item = null;
            //Only the random equip gacha & scroll gacha need caculate index for multi-hit
            if( index >= group._lootList.Count - 2)
            {
                // Wraps the index into the range 0 to Count-3. With 7 loot entries the period is
                // 5, so an index of 12 becomes 12 - 2*5 = 2.
                int multiple = index / (group._lootList.Count - 2);
                index -= multiple * (group._lootList.Count - 2);
            }
            // Walks the loot list counting only entries the current role can receive. Equipment
            // for another class is stepped over without raising the count, so the loop stops on
            // the (index+1)-th usable entry; past the list's end the walk starts over at its first,
            // once it has found a usable entry.
            int size = 0;
            int lIndex = 0;
            while (size <= index && (lIndex < group._lootList.Count || size > 0))
            {
                item = DataManager.Instance.GetItemData(group._lootList[lIndex % group._lootList.Count]._itemId);
                if (item._type == ItemType.EQUIPMENT && item._class != PlayerInfoManager.Singleton.AccountProfile._curRole)
                    size--;

                size++;
                lIndex++;
            }
            // An empty loot list leaves item null and the featured cell unchanged.
            if (item == null)
            {
                return;
            }

            // If the item found is still another class's equipment, the index is advanced through
            // the loot list until it is not.
            while (item._type == ItemType.EQUIPMENT && item._class != PlayerInfoManager.Singleton.AccountProfile._curRole)
            {
                index++;
                item = DataManager.Instance.GetItemData(group._lootList[index]._itemId);
            }
            _showData._item = item;
            // The featured item gets the same texture and score comparison as the grid cells.
            _showData._max = (int)DataManager.Instance.getItemDataMaxScore(item);
            _showData._tex = UIUtils.LoadTexture(item);
            _showData._isHit = true;
            setEquipScores(_showData);
        }
        _showItemUI.setup(_showData);
    }

    public void UpdateIfDiscount()
    {
        // realtimeSinceStartup keeps counting when timeScale is paused, so the refresh interval is
        // unaffected by game pauses.
        if (Time.realtimeSinceStartup - _lastUpdateTime > UPDATE_TIME)
        {
            RefreshButtons();
        }
    }

    /// <summary>
    /// Recomputes the price, currency and label of the single, ten and activity buttons from the
    /// machine data and the player's tokens. It stores the chosen cost and type, which the DoOpen
    /// methods and checkMoney later use.
    /// </summary>
    public void RefreshButtons()
    {
        // Every control is reset first, and each branch below switches on only what it needs.
        _lastUpdateTime = Time.realtimeSinceStartup;
        _open1TokenIcon.gameObject.SetActive(false);
        _open10TokenIcon.gameObject.SetActive(false);
        _open1HcIcon.SetActive(false);
        _open10HcIcon.SetActive(false);
        _open1ScIcon.SetActive(false);
        _open10ScIcon.SetActive(false);
        _discount1.SetActive(false);
        _discount10.SetActive(false);        
        _open10Cost.gameObject.SetActive(true);
        _open1Cost.gameObject.SetActive(true);
        _buyAll.gameObject.SetActive(false);
        _open10.gameObject.SetActive(false);
        // Token count for the single-pull token. The ten-pull and buy-all branches below also
        // compare against this amount.
        int amount = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(_gachaItem._cost_1_itemId);
        // button 1 open
        if (_gachaItem._cost_1_itemCount > 0 && amount >= _gachaItem._cost_1_itemCount  || 
            _gachaItem._cost_1_itemCount > 0 && _gachaItem._cost_1_hc <= 0)
        {
            _costType1 = TYPE_TOKEN;
            _open1TokenIcon.gameObject.SetActive(true);
            UIUtils.UnloadTexture(_open1TokenIcon);
            UIUtils.LoadTexture(_open1TokenIcon, _gachaItem._cost_itemIcon);
            _open1Cost.text = _gachaItem._cost_1_itemCount.ToString();
            _cost1 = _gachaItem._cost_1_itemCount;
        }
        else if (_gachaItem._cost_1_hc > 0)
        {
            _costType1 = TYPE_HC;
            
            // Precedence is promotion price, then daily first-pull price, then list price. For
            // example, a list price of 300 with a promotion price of 200 sets _cost1 to 200 and
            // shows 300 as the crossed-out price.
            if(UIGachaItem.IsPromotion(_gachaItem))
            {
                _discount1.SetActive(true);
                _open1Cost.text = String.Empty;
                _cost1 = _gachaItem._cost_1_hc_discount;
                _discount1Count.text = _gachaItem._cost_1_hc_discount.ToString();
                _discount1OffText.text = _gachaItem._cost_1_hc.ToString();
                string promoLeftTime = UIGachaItem.GetPromotionLeftTime(_gachaItem);
                _discountText1.text = UIGachaItem.GetPromotionDiscountText(promoLeftTime,
                    UIGachaItem.GetPromotionDiscount(_gachaItem, 1));
            }
            else if(UIGachaItem.IsDailyDiscount(_gachaItem, 1))
            {
                _discount1.SetActive(true);
                _open1Cost.text = String.Empty;
                _cost1 = _gachaItem._1st_cost_1_hc;
                _discount1Count.text = _gachaItem._1st_cost_1_hc.ToString();
                _discount1OffText.text = _gachaItem._cost_1_hc.ToString();
                _discountText1.text = UIGachaItem.GetDailyDiscountText(
                    UIGachaItem.GetDailyDiscount(_gachaItem, 1));
            }
            else
            {
                _discount1.SetActive(false);
                _open1HcIcon.SetActive(true);
                _open1Cost.text = _gachaItem._cost_1_hc.ToString();
                _cost1 = _gachaItem._cost_1_hc;
            }
        }
        else
        { 
            // In this case _costType1 and _cost1 keep whatever the previous machine set.
            Debug.LogError("gacha must use token or hc: ["+_gachaItem._id+"]");
        }

        // Token path for ten pulls: the player has enough 10-pack tokens, or the machine has
        // neither a hard nor a soft ten price.
        if (_gachaItem._cost_10_itemCount > 0 && amount >= _gachaItem._cost_10_itemCount || 
            _gachaItem._cost_10_hc <= 0 && _gachaItem._cost_10_sc <= 0)
        {
            // Enough tokens for a full 10-pack: the ten button shows a token price. Its label
            // pulses as a batch pull only in the hit layout.
            if (_gachaItem._cost_10_itemCount > 0 && amount >= _gachaItem._cost_10_itemCount)
            {
                _costType10 = TYPE_TOKEN;
                _cost10 = _gachaItem._cost_10_itemCount;
                _open10.gameObject.SetActive(true);
                UIUtils.UnloadTexture(_open10TokenIcon);
                UIUtils.LoadTexture(_open10TokenIcon, _gachaItem._cost_itemIcon);
                _open10TokenIcon.gameObject.SetActive(true);
                _open10Cost.text = _gachaItem._cost_10_itemCount.ToString();
                if (_hasHit)
                {
                    _buy10UpText.text = Localization.instance.Get("IDS_GACHA_BATCH");
                    _buyLabelTween.enabled = true;
                }
                else
                {
                    _buy10UpText.text = string.Format (Localization.instance.Get("IDS_GACHA_CLAIM"), 10);
                    _buyLabelTween.enabled = false;
                    _buy10UpText.alpha = 1.0f;
                }
            }
            else if (_gachaItem._cost_10_itemCount == 0 && amount > 1)
            {
                int remain_count = MAX_GACHA_INVENTORY - PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory.Count;
                if (amount > 1 && remain_count > 0)
                {
                    _costType10 = TYPE_TOKEN;
                    _buyAll.SetActive(true);
                    UIUtils.UnloadTexture(_buyAllIcon);
                    UIUtils.LoadTexture(_buyAllIcon, _gachaItem._cost_itemIcon);
                    // For example, an inventory of 195 leaves 5 slots; with 8 tokens the offer is
                    // min(10, 5, 8) = 5 pulls costing 5 tokens.
                    amount = Mathf.Min(10, Mathf.Min(remain_count, amount));
                    _buyAllCount.text = amount.ToString();
                    _buyAllText.text = String.Format(Localization.instance.Get("IDS_GACHA_CLAIM"), amount);
                    _cost10 = amount;
                }
            }
        }
        else if (_gachaItem._cost_10_hc > 0)
        {
            _costType10 = TYPE_HC;
            _open10.gameObject.SetActive(true);
            if (_hasHit)
            {
                _buy10UpText.text = Localization.instance.Get("IDS_GACHA_BATCH");
                _buyLabelTween.enabled = true;
            }
            else
            {
                _buy10UpText.text = string.Format(Localization.instance.Get("IDS_GACHA_CLAIM"), 10);
                _buyLabelTween.enabled = false;
                _buy10UpText.alpha = 1.0f;
            }

            if(UIGachaItem.IsPromotion(_gachaItem))
            {
                _discount10.SetActive(true);
                _open10Cost.text = String.Empty;
                _cost10 = _gachaItem._cost_10_hc_discount;
                _discount10Count.text = _gachaItem._cost_10_hc_discount.ToString();
                _discount10OffText.text = _gachaItem._cost_10_hc.ToString();
                string promoLeftTime = UIGachaItem.GetPromotionLeftTime(_gachaItem);
                _discountText10.text = UIGachaItem.GetPromotionDiscountText(promoLeftTime,
                    UIGachaItem.GetPromotionDiscount(_gachaItem, 10));
            }
            else if (UIGachaItem.IsDailyDiscount(_gachaItem, 10))
            {
                _discount10.SetActive(true);
                _open10Cost.text = String.Empty;
                _cost10 = _gachaItem._1st_cost_10_hc;
                _discount10Count.text = _gachaItem._1st_cost_10_hc.ToString();
                _discount10OffText.text = _gachaItem._cost_10_hc.ToString();
                _discountText10.text = UIGachaItem.GetDailyDiscountText(
                    UIGachaItem.GetDailyDiscount(_gachaItem, 10));
            }
            else
            {
                _discount10.SetActive(false);
                _cost10 = _gachaItem._cost_10_hc;
                _open10HcIcon.SetActive(true);
                _open10Cost.text = _gachaItem._cost_10_hc.ToString();
            }
        }
        else
        {

            Debug.LogError("gacha must use token or hc: [" + _gachaItem._id + "]");
        }

        // By now, only corresponds to gold token
        if (GachaEventManager.Instance.CurrentEvent.IsActive && 
            _gachaItem._cost_1_itemId == "token_gold")
        {
            // event start.
            GachaEventManager.Instance.RegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED,
                OnGachaActivityTimeLeftUpdate);
            GachaEventManager.Instance.RegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENTEND,
                OnGachaActivityEventEnd);

            // Event data for this machine. It is cast below to the subtype that matches the event
            // type.
            GachaEventManager.GachaEventDataBase evt = GachaEventManager.Instance.CurrentEvent.GetGachaEventDataById(_gachaItem._id);

            int buyCountLimit = 0;
            string labelUpString = string.Empty;
            switch (GachaEventManager.Instance.CurrentEvent._gachaEventType)
            {
                // Weight events raise drop odds only. They have no special pull button, so
                // buyCountLimit stays 0 and no activity cost is computed.
                case GachaEventManager.GACHA_EVENT_TYPE.TYPE_WEIGHT:
                    {
                        _openActivity.gameObject.SetActive(false);
                        _labelDown.gameObject.SetActive(true);
                        _labelTimeLeft.gameObject.SetActive(true);

                         GachaEventManager.GachaEventWeightData eventItem = 
                             (GachaEventManager.GachaEventWeightData)evt;

                         string role_name;
                         // Class 9 is displayed as the all-parts label; any other class indexes
                         // the role-name keys.
                         if (eventItem._class == 9)
                         {
                             role_name = Localization.instance.Get("IDS_PART_ALL");
                         }
                         else
                         {
                             role_name = Localization.instance.Get(EW_CONST.ROLE_NAME_KEYS[eventItem._class]);
                         }
                        
                         var rareName = Localization.instance.Get(
                             _rare_type_name[(int)eventItem._color]);
                         var partName = Localization.instance.Get(
                             _part_type_name[(int)eventItem._part]);

                         // The label shows the larger of the two multipliers, part or colour.
                         string scale = Mathf.Max(eventItem._partFactor , eventItem._colorFactor).ToString();

                         labelUpString = string.Format(Localization.instance.Get("IDS_GACHA_ACTIVITY_WEIGHT"),
                             role_name, rareName, partName, scale);
                        break;
                    }

                // Hit events offer a bulk pull of _number draws; the label names the count and the
                // guaranteed rarity.
                case GachaEventManager.GACHA_EVENT_TYPE.TYPE_HIT:
                    {
                        
                        GachaEventManager.GachaEventHitData eventItem = 
                            (GachaEventManager.GachaEventHitData)evt;
                        buyCountLimit = eventItem._number;
                        EnumRareLevel color = eventItem._color;

                        labelUpString = string.Format(Localization.instance.Get("IDS_GACHA_HIT"),
                            buyCountLimit.ToString(), 
                            Localization.instance.Get(_rare_type_name[(int)color]));

                        _openActivity.gameObject.SetActive(true);
                        _labelDown.gameObject.SetActive(false);
                        _labelTimeLeft.gameObject.SetActive(true);
                        _buyActivityUpText.text = String.Format(
                                        Localization.instance.Get("IDS_GACHA_BUY_X"), buyCountLimit.ToString());
                        _buyActivityUpText.alpha = 1.0f;
                        break;
                    }

                // Reward events offer a bulk pull of _buyCount draws with _freeCount extra; both
                // numbers go into the label.
                case GachaEventManager.GACHA_EVENT_TYPE.TYPE_REWARD:
                    {
                        GachaEventManager.GachaEventRewardData eventItem = 
                            (GachaEventManager.GachaEventRewardData)evt;
                        buyCountLimit = eventItem._buyCount;

                        labelUpString = string.Format(Localization.instance.Get("IDS_GACHA_REWARD"),
                                buyCountLimit.ToString(), eventItem._freeCount.ToString());

                        _openActivity.gameObject.SetActive(true);
                        _labelDown.gameObject.SetActive(false);
                        _labelTimeLeft.gameObject.SetActive(true);
                        _buyActivityUpText.text = String.Format(
                            Localization.instance.Get("IDS_GACHA_BUY_X"), buyCountLimit.ToString());
                        _buyActivityUpText.alpha = 1.0f;
                        break;
                    }
                
                default:                
                    break;
            }

            // The activity price is the single price times the pull count. For example, 10 pulls
            // at 1 token each cost 10 tokens, and 10 pulls at 300 hard currency cost 3000.
            if (buyCountLimit > 0)
            {
                // The token branch is chosen when the player's token count reaches the pull count.
                if (amount >= buyCountLimit)
                {
                    _costTypeActivity = TYPE_TOKEN;
                    _costActivity = _gachaItem._cost_1_itemCount * buyCountLimit;
                    UIUtils.UnloadTexture(_openActivityTokenIcon);
                    UIUtils.LoadTexture(_openActivityTokenIcon, _gachaItem._cost_itemIcon);
                    _openActivityTokenIcon.gameObject.SetActive(true);
                    _openActivityCost.text = _costActivity.ToString();
                }
                else if (_gachaItem._cost_1_hc > 0)
                {
                    _costTypeActivity = TYPE_HC;
                    _costActivity = _gachaItem._cost_1_hc * buyCountLimit;
                    _openActivityTokenIcon.gameObject.SetActive(true);
                    _openActivityCost.gameObject.SetActive(true);
                    _openActivityCost.text = _costActivity.ToString();
                }
                else
                {
                    Debug.LogError(
                        "gacha must use token or hc: [" + _gachaItem._id + "]");
                }
            } // end calculation.
            // Weight, hit and reward events all replace the top title here; an unknown type clears
            // it.
            _labelUp.text = labelUpString;
        }
        else
        {
            // event not begin now or is not gold token gacha
            _openActivity.gameObject.SetActive(false);
            _labelDown.gameObject.SetActive(true);
            _labelTimeLeft.gameObject.SetActive(false);
            _labelUp.text = Localization.instance.Get("IDS_GACHA_TITLE_TOP");
        }        
    }

    private void OnGachaActivityTimeLeftUpdate()
    {
        // Mirrors the event timer's formatted remaining time into the label on each tick.
        var time = GachaEventManager.Instance.CurrentEvent._eventTimer.TimeLeft;        
        _labelTimeLeft.text = time;
    }

    /// <summary>
    /// When the event ends, both subscriptions are dropped. RefreshButtons then runs again, so the
    /// screen switches to plain pricing without waiting for the next interval.
    /// </summary>
    private void OnGachaActivityEventEnd()
    {
        GachaEventManager.Instance.UnRegisterEvent(
              GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED,
              OnGachaActivityTimeLeftUpdate);

        GachaEventManager.Instance.UnRegisterEvent(
            GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENTEND,
            OnGachaActivityEventEnd);

        RefreshButtons();
    }

    void setupButtons()
    {
        RefreshButtons();
    }

    /// <summary>
    /// Re-reads prices, the featured item and the token count without rebuilding the grids. It is
    /// used after the player's balance or show index changes.
    /// </summary>
    public void refresh()
    {
        setupButtons();
        setShowItem();

        if (_gachaItem._isHCToken)
        {
            _tokenAmount.text = String.Empty;
        }
        else
        {
            // Shows the held token count, plus the single-pull cost when it is more than one
            // token. For example, 5 tokens against a cost of 10 show as "X5/10", and against a
            // cost of 1 as "X5".
            var display = "X" + PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(_gachaItem._cost_1_itemId);
            if (_gachaItem._cost_1_itemCount > 1)
            {
                display = display + "/" + _gachaItem._cost_1_itemCount;
            }
            _tokenAmount.text = display;
        }
    }    

    /// <summary>
    /// Opens the screen for one machine. It registers the back key, chooses the layout and effect,
    /// builds the pool rows, fills the grids and prices the buttons. The grids must be empty on
    /// entry, which OnClickBack ensures.
    /// </summary>
    public void OnEnter(GachaItem gi)
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.SBackKeyInfo o = BackKeyManager.Instance.Top();
            // Pushes only when this screen is not already on top, so re-entering does not stack
            // duplicate back handlers.
            if (o._go != gameObject)
            {
                BackKeyManager.Instance.Push(this, gameObject, OnBack,
                                             MethodBase.GetCurrentMethod().Name,
                                             new StackFrame(0, true).GetFileLineNumber());
            }
        }

        // Must be assigned before setup10, setShowItem and RefreshButtons, which all read it.
        _gachaItem = gi;
        setup10();

        // Turns off every effect, then turns on only the one for this machine's 10-pack token.
        foreach (var e in _effects)
        {
            e.SetActive(false);
        }
        if (_effectDict.ContainsKey(gi._cost_10_itemId))
        {
            _effectDict[gi._cost_10_itemId].SetActive(true);
        }
        else
        {
            _effects[3].SetActive(true);
        }

        // Texture references from the previous machine's rows are released before the list is
        // rebuilt.
        foreach (var d in _datas)
        {
            d._tex = null;
        }
        _datas.Clear();
        enableButtons(true);

        UIUtils.UnloadTexture(_godIcon);
        UIUtils.LoadTexture(_godIcon, "Assets/UI/bundle/Gacha/" + _gachaItem._iconName + ".png");

        if (_gachaItem._isHCToken)
        {
            _tokenAmount.text = String.Empty;
        }
        else
        {
            var display = "X" + PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(_gachaItem._cost_1_itemId);
            if (_gachaItem._cost_1_itemCount > 1)
            {
                display = display + "/" + _gachaItem._cost_1_itemCount;
            }
            _tokenAmount.text = display;
        }

        // Only the chase group feeds the displayed pool.
        List<GachaGroup> groups = new List<GachaGroup>();
        groups.Add(DataManager.Instance.GetGachaGroup(gi._chase_group));
        
        setShowItem();

        // The equipment baseline cache is cleared, so comparisons reflect what the player wears
        // now.
        _equipMax.Clear();
        _equipScores.Clear();
        foreach (GachaGroup group in groups)
        {
            foreach (GachaLoot loot in group._lootList)
            {
                GachaItemShowData gsd = new GachaItemShowData();
                // Loot id "0" and ids with no item data both become question-mark cells, so their
                // slots still appear in the grid.
                if (loot._itemId == "0")
                {
                    gsd._isQuestion = true;
                    _datas.Add(gsd);
                    continue;
                }

                ItemData item = DataManager.Instance.GetItemData(loot._itemId);
                if (item == null)
                {
                    gsd._isQuestion = true;
                    _datas.Add(gsd);
                    continue;
                }                
                // Equipment for another class is left out completely, not shown as a placeholder.
                if (item._type == ItemType.EQUIPMENT && item._class != PlayerInfoManager.Singleton.AccountProfile._curRole)
                {
                    continue;
                }
                
                gsd._item = item;
                gsd._max = (int)DataManager.Instance.getItemDataMaxScore(gsd._item);
                gsd._tex = UIUtils.LoadTexture(gsd._item);
                setEquipScores(gsd);                                               
                _datas.Add(gsd);
            }            
        }

        // The previous cells' icon textures are detached before new cells are added.
        if (_items != null)
        {
            foreach (var item in _items)
            {
                item._icon.mainTexture = null;
            }
        }
        // Fills every grid up to _ShowCountPerGrid items while _datas has entries left.
        int i = 0;
        for (int row = 0; row < _uiGrids.Length; ++row)
        {            
            for (int idx = 0; idx < _ShowCountPerGrid && i < _datas.Count; ++idx)
            {                
                GameObject itemGo = NGUITools.AddChild(_uiGrids[row].gameObject, _gachaItemPrefab, true);
                UIGachaItemHandle item = itemGo.GetComponent<UIGachaItemHandle>();
                item.setup(_datas[i]);
                item._parentUI = this;

                i++;
                
                // Stops at the grids' total capacity. For example, 2 grids of 6 hold 12 rows, and
                // with 15 rows the last 3 are never shown.
                if (i >= _uiGrids.Length * _ShowCountPerGrid)
                    break;
            }
        }
        // The new children are laid out by the grids on their next update.
        RefreshStoreList();  
        _items = new List<UIGachaItemHandle>();  

        // Buttons are priced last, after setup10 has set _hasHit, which the ten-button label
        // depends on.
        setupButtons();

        tryShowTutorial();
    }

    /// <summary>
    /// Closes any running tutorial step first. If the home screen is still in tutorial mode, it
    /// turns on its blocker and arrow and moves this screen's collider forward to z = -30.
    /// </summary>
    private void tryShowTutorial()
    {
        _gachaHome.closeTutorial();
        if (_gachaHome._isInTutorial)
        {
            _gachaHome._tutorialCollider.SetActive(true);
            _gachaHome._gachaArrow.SetActive(true);

            _tutorialCollider.center = new Vector3(0, 0, -30);
        }
    }

    public void OnFillData(int index)
    {

    }

    /// <summary>
    /// Back-key handler registered in OnEnter; it is ignored while a roll has blocked the key.
    /// </summary>
    public void OnBack()
    {
        if (!_blockBackKey)
        {
            OnClickBack();
        }
    }

    /// <summary>
    /// Leaves the screen. It pops the back handler, destroys every grid cell so the next OnEnter
    /// starts from empty grids, and unloads the button icons.
    /// </summary>
    public void OnClickBack()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }

        for(int iRow = 0; iRow < _uiGrids.Length; ++iRow)
		{
			foreach (Transform item in _uiGrids[iRow].gameObject.transform)
	        {
	            Destroy(item.gameObject);
	        }
		}
        _gachaHome.BackFromChoice();
        SoundManager.Instance.PlaySoundEffect("button_cancel");

        UIUtils.UnloadTexture(_open1TokenIcon);
        UIUtils.UnloadTexture(_open10TokenIcon);
        UIUtils.UnloadTexture(_buyAllIcon);
    }

    /// <summary>
    /// Hides the white fade object and hands over to the result screen.
    /// </summary>
    void OnAlphaOver()
    {
        
        _alphaTween.gameObject.SetActive(false);
        _gachaHome.GotoResultScreen();        
    }
    
    /// <summary>
    /// Server reply to a pull. It sets _receiveStep so startRoll can leave its wait loop, then
    /// loads the drawn items into _gachaInventory, applies rewards and stores the new show index.
    /// </summary>
    public void OnCGSSuccess(CGSMessage msg)
    {
        _receiveStep = STEP_OK;
        // curGachaTimes is the pull count last set by DoOpen1, DoOpen10 or DoOpenActivity.
        AchievementManager.Instance.CheckAchievementByIncrement("EWARRIORS3_ACHIEVE_GACHA_A", curGachaTimes);
        AchievementManager.Instance.CheckAchievementByIncrement("EWARRIORS3_ACHIEVE_GACHA_B", curGachaTimes);
        AchievementManager.Instance.CheckAchievementByIncrement("EWARRIORS3_ACHIEVE_GACHA_C", curGachaTimes);

        _gachaInventory.Clear();        
        bool isGoldenHit = false;
        // Only the presence of the key is checked; its value is not read.
        if (msg.Table.ContainsKey("is_gold_hit"))
        {
            isGoldenHit = true;
        }
        ArrayList itemList = (ArrayList)msg.getValue("items");
        _gachaInventory.ChangeItems(itemList, false, true);
        
        ArrayList results =(ArrayList)msg.getValue("result");
        // resetForGacha reports the soft currency gained, which is tracked only when positive.
        int SCChange = _gachaInventory.resetForGacha(results);
        if (SCChange > 0)
            KontagentManager.Instance.TrackECO("SC_SOURCE", null, _gachaItem._kontagentId, SCChange);

        GameManager.Instance.ParseCommonReward(msg.Table, false, "gacha");
        PlayerInfoManager.Singleton.AccountProfile.LoadGachaJson((Hashtable) msg.getValue("gacha_info"));

        if (_isOpneAll)
        {
            KontagentManager.Instance.TrackGachaReward(_gachaItem._kontagentId, true, results.Count, _gachaInventory, isGoldenHit);
        }
        else
        {
            // A one-item result counts as a single pull. Non-token single and ten pulls each add a
            // discount use under the 10-pack token id, and a single pull also completes the
            // tutorial step.
            if (_gachaInventory._inventory.Count == 1)
            {
                if (_costType1 != TYPE_TOKEN)
                {
                    PlayerInfoManager.Singleton.AccountProfile.addGachaDiscount(_gachaItem._cost_10_itemId, 1);
                }
                _gachaHome.closeTutorial();
                TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_gacha_80);
                TutorialTownManager.Instance.SaveAfterCompleteTutorial();
            }
            else
            {
                if (_costType10 != TYPE_TOKEN)
                {
                    PlayerInfoManager.Singleton.AccountProfile.addGachaDiscount(_gachaItem._cost_10_itemId, 10);
                }
            }
        }

        if (msg.getValue("current_times") != null)
        {
            // JSON numbers arrive as double and are cast to int. The value becomes the show index
            // that setShowItem and DoOpen10 read.
            int index = (int)(double)msg.getValue("current_times");
            PlayerInfoManager.Singleton.AccountProfile.setGachaShowItemIndex(_gachaItem._id, index); 
        }

        // The result count picks which stored price to report: one result uses the single-pull
        // cost and type, and anything else uses the ten-pull ones.
        bool isToken = results.Count == 1 ? _costType1 == TYPE_TOKEN : _costType10 == TYPE_TOKEN;
        int cost = results.Count == 1 ? _cost1 : _cost10;

        if (!_isOpneAll)
        {
            KontagentManager.Instance.TrackGachaReward(_gachaItem._kontagentId, isToken, cost, _gachaInventory, isGoldenHit);
        }
       
        if (!_isOpneAll)
        {
            if (results.Count == 1)
            {
                if (_costType1 == TYPE_HC)
                {
                    KontagentManager.Instance.TrackECO("HC_SINK", "Gacha", _gachaItem._kontagentId, GameManager.Instance.HCDiff);
                }
            }
            else if (_costType10 == TYPE_HC)
            {
                KontagentManager.Instance.TrackECO("HC_SINK", "Gacha", _gachaItem._kontagentId, GameManager.Instance.HCDiff);
            }
        }

        // Cleared here, so the next pull tracks as a normal pull.
        _isOpneAll = false;

    }

    public void OnCGSError(CGSMessage msg)
    {

    }

    /// <summary>
    /// Writes the raw error code into _receiveStep. Any code other than -1 or -2 ends startRoll's
    /// wait and re-enables the buttons.
    /// </summary>
    public void OnCGSLogicError(string opType, int errorCode)
    {
        _receiveStep = errorCode;
        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode.ToString());
    }

    /// <summary>
    /// Returns whether the player can afford amount in the given currency, and shows the matching
    /// shortage popup when not. Tokens are always counted against the 10-pack token id.
    /// </summary>
    bool checkMoney(int type, int amount)
    {
        if (type == TYPE_HC)
        {
            if (PlayerInfoManager.Singleton.AccountProfile.HardCurrency >= amount)
            {
                return true;
            }
            GluonCGSManager.Instance.popupNotEnoughMoney(true, "Gacha");
            return false;
        }
        else if (type == TYPE_TOKEN)
        {
            if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(_gachaItem._cost_10_itemId) >= amount)
            {
                return true;
            }
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_TOKEN_NOT_ENOUGH"),
                                                    Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK);
            return false;
        }
        else
        {
            if (PlayerInfoManager.Singleton.AccountProfile.SoftCurrency >= amount)
            {
                return true;
            }
            GluonCGSManager.Instance.popupNotEnoughMoney(false, "Gacha");
            return false;
        }
    }

    void reduceMoney(int type, int amount)
    {
        if (type == TYPE_TOKEN)
        {
            PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.reduceGachaToken(_gachaItem._cost_10_itemId, amount);
        }
    }

    /// <summary>
    /// Blocks a pull once the inventory holds MAX_GACHA_INVENTORY items, and shows the server-style
    /// error box with code 148.
    /// </summary>
    bool checkInventory()
    {
        if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory.Count >= MAX_GACHA_INVENTORY)
        {
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox("148");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Buy-all entry. It sends a pull count of -1 with the token type and sets _isOpneAll, so
    /// OnCGSSuccess tracks the reward as an open-all.
    /// </summary>
    public void OnOpenAll()
    {
        if (_isInGacha)
        {
            return;
        }

        _isInGacha = true;
        SoundManager.Instance.PlaySoundEffect("gacha_button");
        // The coroutine starts before the request. Its first step resets _receiveStep
        // synchronously, so an early reply is not overwritten.
        StartCoroutine(startRoll());
        _isOpneAll = true;
        GluonCGSManager.Instance.gacha(this, -1, TYPE_TOKEN, _gachaItem._id);
    }

    public void OnOpen1()
    {
        if (_isInGacha)
        {
            return;
        }

        // Hard-currency pulls need confirmation; only an OK answer reaches DoOpen1.
        if (_costType1 == TYPE_HC)
        {
            UIMessageBoxManager.Instance.ShowMessageBox(
                Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), String.Empty,
                MB_TYPE.MB_OKCANCEL, OnClickOpen1);        }
        else
        {
            DoOpen1();
        }
    }

    private void DoOpen1()
    {
        // The guard is raised before the checks, so a second tap is ignored. It is lowered only
        // when a check fails or when startRoll completes.
        _isInGacha = true;
        SoundManager.Instance.PlaySoundEffect("gacha_button");
        // The press is tracked even if the inventory or money check then rejects the pull.
        KontagentManager.Instance.TrackGachaPress(_gachaItem._kontagentId, _costType1 == TYPE_TOKEN, _cost1, true, false);
        if (!checkInventory() || !checkMoney(_costType1, _cost1))
        {
            _isInGacha = false;
            return;
        }
        enableButtons(false);
        StartCoroutine(startRoll());
        // Recorded for the achievement increments in OnCGSSuccess.
        curGachaTimes = 1;
        GluonCGSManager.Instance.gacha(this, 1, _costType1, _gachaItem._id);
    }

    public void OnClickOpen1(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            DoOpen1();
        }
    }

    int curGachaTimes = 1;

    public void OnOpen10()
    {
        if (_isInGacha)
        {
            return;
        }

        if (_costType10 == TYPE_HC)
        {
            UIMessageBoxManager.Instance.ShowMessageBox(
                Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), String.Empty,
                    MB_TYPE.MB_OKCANCEL, OnClickOpen10);
        }
        else
        {
            DoOpen10();
        }
    }

    private void DoOpen10()
    {
        _isInGacha = true;
        SoundManager.Instance.PlaySoundEffect("gacha_button");
        // A second hit group with a show index of 0 marks this press as the hit-2 pull; the flag
        // only changes what is tracked.
        bool isHit2 = false;
        if (_gachaItem._hitGroup2 != "0")
        {
            int index = PlayerInfoManager.Singleton.AccountProfile.getGachaShowItemIndex(_gachaItem._id);
            if (index == 0)
            {
                isHit2 = true;
            }
        }
        if (isHit2)
        {
            KontagentManager.Instance.TrackGachaPress(_gachaItem._kontagentId, _costType10 == TYPE_TOKEN, _cost10, false, true);
        }
        else
        {
            KontagentManager.Instance.TrackGachaPress(_gachaItem._kontagentId, _costType10 == TYPE_TOKEN, _cost10, false, false);
        }
        if (!checkInventory() || !checkMoney(_costType10, _cost10))
        {
            _isInGacha = false;
            return;
        }
        enableButtons(false);
        StartCoroutine(startRoll());
        curGachaTimes = 10;
        GluonCGSManager.Instance.gacha(this, 10, _costType10, _gachaItem._id);
    }

    public void OnClickOpen10(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            DoOpen10();
        }
    }

    public void OnOpenActivity()
    {
        if (_isInGacha)
        {
            return;
        }

        if (_costTypeActivity == TYPE_HC)
        {
            UIMessageBoxManager.Instance.ShowMessageBox(
                Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), String.Empty,
                MB_TYPE.MB_OKCANCEL, OnClickOpenActivity);
        }
        else
        {
            DoOpenActivity();
        }
    }

    /// <summary>
    /// Same sequence as DoOpen1, but it uses the activity price and sends the event id instead of a
    /// pull count.
    /// </summary>
    private void DoOpenActivity()
    {
        _isInGacha = true;
        SoundManager.Instance.PlaySoundEffect("gacha_button");
        KontagentManager.Instance.TrackGachaPress(_gachaItem._kontagentId, 
            _costTypeActivity == TYPE_TOKEN, _costActivity, true, false);
        if (!checkInventory() || !checkMoney(_costTypeActivity, _costActivity))
        {
            _isInGacha = false;
            return;
        }
        enableButtons(false);
        StartCoroutine(startRoll());
        curGachaTimes = 1;
        GluonCGSManager.Instance.gachaWithActivity(this, _gachaItem._id, 
            GachaEventManager.Instance.CurrentEvent._eventId);
    }

    public void OnClickOpenActivity(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            DoOpenActivity();
        }
    }

    #region Test

    void OnGUI()
    {
    }

    /// <summary>
    /// Load test: it sends testCount activity pulls, each followed by a server reset of the gacha
    /// data, with 0.5 seconds between steps, so 100 rounds take about 100 seconds.
    /// </summary>
    IEnumerator SendTestActivityCommand()
    {
        ClearTestActivity();

        float delayTime = 0.5f;
        for (int i = 0; i < testCount; ++i)
        {
            this.TestActivityCGS();

            //Delay a while...
            yield return new WaitForSeconds(delayTime);

            this.ClearInventory();

            yield return new WaitForSeconds(delayTime);
        }
        yield break;
    }

    void TestActivityCGS()
    {
        Hashtable cgsmson = new Hashtable();

        // Weight events use the normal 10-pull message with type 4, the TYPE_HC value; other
        // events use the event purchase operation.
        if (GachaEventManager.Instance.CurrentEvent._gachaEventType ==
            GachaEventManager.GACHA_EVENT_TYPE.TYPE_WEIGHT)
        {
            cgsmson.Add("messageType", "gacha");
            cgsmson.Add("op_type", "gacha");
            cgsmson.Add("gacha_id", _gachaItem._id);
            cgsmson.Add("count", 10);
            cgsmson.Add("gacha_type", 4);
        }
        else
        {
            cgsmson.Add("messageType", "gacha");
            cgsmson.Add("op_type", "buy_event_gacha");
            cgsmson.Add("gacha_id", _gachaItem._id);
            cgsmson.Add("event_id", GachaEventManager.Instance.CurrentEvent._eventId);
        }

        string json = EW3Json.jsonEncode(cgsmson);
        Utils.CustomGameServerMessage(json,
            GameManager.Instance.CGSID,
            this.OnTestActivityCGSResponse);
    }

    /// <summary>
    /// Asks the server to reset gacha data between test pulls; no reply is handled.
    /// </summary>
    void ClearInventory()
    {
        Hashtable table = new Hashtable();
        table.Add("messageType", "gacha");
        table.Add("op_type", "clear_gacha_data");

        string json = EW3Json.jsonEncode(table);
        Utils.CustomGameServerMessage(json,
            GameManager.Instance.CGSID, null);
    }   

    void ClearTestActivity()
    {
        _successResponseCount = 0;
        _failResponseCount = 0;
        _testInventoryList.Clear();
    }

    /// <summary>
    /// Writes every collected test item to an XML file named from the local month, day, hour,
    /// minute and second joined by underscores, in the process's working directory.
    /// </summary>
    void OutputTestSummary()
    {
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement root = xmlDoc.CreateElement("root");
        xmlDoc.AppendChild(root);
        foreach (var i in _testInventoryList)
        {
            XmlElement item = xmlDoc.CreateElement("GachaItem");
            item.SetAttribute("id", i._itemDataId);
            item.SetAttribute("count", i._amount.ToString());
            item.SetAttribute("rare", i.DisplayRareLevel.ToString());
            item.SetAttribute("part", i.ItemData._part.ToString());
            root.AppendChild(item);
        }
        DateTime outputTime = DateTime.Now;
        string filenameHeader = outputTime.Month + "_" + outputTime.Day + "_" + outputTime.Hour + "_" + outputTime.Minute + "_" + outputTime.Second;

        string filename = filenameHeader + "_GachaSummary.xml";
        xmlDoc.Save(filename);
        // Logged at error level, so the message shows even in filtered logs.
        Debug.LogError("Gacha summary exported to: " + filenameHeader);
    }

    int _successResponseCount = 0;
    int _failResponseCount = 0;

    int testCount = 100;
    List<ItemInventory> _testInventoryList = new List<ItemInventory>(); 

    /// <summary>
    /// Counts test replies and collects the items from successful ones. The summary is written only
    /// when successes plus failures exactly reach testCount, so one missing reply means no file.
    /// </summary>
    void OnTestActivityCGSResponse(CustomGameServerMessageMessage cgsmm)
    {
        if (cgsmm.succeeded)
        {
            _successResponseCount++;
            Hashtable hashTable = (Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString());            

            if ( hashTable["items"] != null )
            {
                ArrayList items = (ArrayList)hashTable["items"];
                foreach (Hashtable item in items)
                {
                    ItemInventory ii = new ItemInventory();
                    ii.LoadFromJson(item);
                    _testInventoryList.Add(ii);
                }
            }
        }
        else
        {
            _failResponseCount++;
        }

        if (_successResponseCount + _failResponseCount == testCount)
        {
            //output summary...
            OutputTestSummary();           
        }
    }
    #endregion

    void activeShine(bool isEnable)
    {
        foreach(var l in _shinLines)
        {
            l.SetActive(isEnable);
        }

        _shinLight.gameObject.SetActive(isEnable);
    }

    /// <summary>
    /// Roll sequence. It blocks input, polls _receiveStep every 0.5 seconds until a reply arrives,
    /// then either plays the scroll and the white fade or re-enables the buttons on error.
    /// </summary>
    IEnumerator startRoll()
    {
        _blockBackKey = true;
        _receiveStep = STEP_NO_RECEIVE;
        enableButtons(false);

        while (_receiveStep == STEP_NO_RECEIVE)
        {
            yield return new WaitForSeconds(0.5f);
        }
        if (_receiveStep == STEP_OK)
        {
            // On success it scrolls at full speed for _waitReceiveTime seconds (2 by default),
            // then restarts the fade tween from its beginning.
            _isAutoRoll = true;
            _currentSpeed = _maxScrollSpeed;

            // hide show shin
            activeShine(false);
            SoundManager.Instance.PlaySoundEffect("gacha_scroll");

            yield return new WaitForSeconds(_waitReceiveTime);
            _isAutoRoll = false;
            _alphaTween.gameObject.SetActive(true);
            _alphaTween.Reset();
            _alphaTween.Play(true);
            SoundManager.Instance.PlaySoundEffect("gacha_white");
        }
        else if (_receiveStep == STEP_ERROR)
        {
            enableButtons(true);
        }
        else
        {            
            enableButtons(true);
        }

        // Cleared only here on the success and error paths, so no new pull can start until the
        // whole animation has run.
        _isInGacha = false;
    }

    public float _maxScrollSpeed = 30f;
    public float _waitReceiveTime = 2f;
    float _currentSpeed;
    bool _isAutoRoll = false;

    /// <summary>
    /// Returns the position of the first pool row with this item id, or -1 when none matches.
    /// </summary>
    int getRewardIndex(string id)
    {
        int index = 0;
        foreach (var d in _datas)
        {
            if (id == d._item._id)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    bool _isReachTarget;

    /// <summary>
    /// Buttons come back whatever the outcome; the target flag is set only after a successful
    /// reply.
    /// </summary>
    void OnStopScrollTo()
    {
        enableButtons(true);

        if (_receiveStep != STEP_OK)
        {
            return;
        }
        _isReachTarget = true;
    }

    /// <summary>
    /// Toggles the single, ten, back and buy-all buttons together.
    /// </summary>
    public void enableButtons(bool isEnable)
    {
        _open1.isEnabled = isEnable;
        _open10.isEnabled = isEnable;
        _backBtn.isEnabled = isEnable;
        _openAll.isEnabled = isEnable;
    }

    /// <summary>
    /// Opens the detail panel. A null item shows the mystery treasure, a NONE-type item shows the
    /// hit-2 panel, and any other item becomes a temporary single-item inventory entry with freshly
    /// generated attributes.
    /// </summary>
    public void ShowItemDetail(ItemData itemData)
    {
        if (itemData == null)
        {
            detailUICtrl.ShowMySteryTreasure();
            _nodeDetail.SetActive(true);
            detailOpen = true;
            return;
        }
        if (itemData._type == ItemType.NONE)
        {
            detailUICtrl.ShowGachaHit2();
            _nodeDetail.SetActive(true);
            detailOpen = true;
            return;
        }

        ItemInventory ii = new ItemInventory();
        ii._itemDataId = itemData._id;
        ii._amount = 1;
        ii._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();        
        ii._isNew = true;
        PlayerProfile.CreateAttribute(DataManager.Instance.GetItemData(ii._itemDataId),
                    ii._equipAttList);

        detailUICtrl.Show(ii);

        _nodeDetail.SetActive(true);
        detailOpen = true;
    }

    public void CloseItemDetail()
    {
        _nodeDetail.SetActive(false);
        detailOpen = false;
    }
}
