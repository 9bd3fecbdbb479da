/*
 * Drives one row of the in-game store: it renders a StoreData entry (icon, name, price, discount,
 * owned and sold counts, countdowns) and carries out a purchase when its buy button is pressed.
 * Assigning MyStoreData triggers UpdateInformation, which stops running coroutines and rebuilds
 * every widget through SetCommon, SetTimelimitInfo, SetOwnCountInfo, SetSellCountInfo and
 * SetSaleInfo in that order, because the later steps read the time-limit flags SetCommon sets. A
 * purchase either goes to IAPManager or, after bag, inventory and balance checks, through static
 * PreSendBuyRequest/SendBuyRequest/OnBuyResponse, which share the static store id, callback and
 * busy flag across all rows. The response's callback, BuyResult, refreshes the currency display
 * and owned counts, plays the buy effect and advances the store tutorial.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Diagnostics;
using System.Reflection;

public class UIStoreItem : MonoBehaviour
{
    /// <summary>
    /// Selects which layout this row fills: STORE rows use the name, old-price, own-count,
    /// discount-percent and tutorial widgets, while IAP rows blank the name and route currency
    /// shortcuts through MyUIStoreGold instead of the shortcut box.
    /// </summary>
    public enum STORE_ITEM_TYPE
    {
        STORE,
        IAP
    }

    public UILabel _nameText;
    public UILabel _descriptionText;
    public GameObject _buyButton;
    public UISprite _itemIcon;
    public UITexture _iconTexture;
    public UILabel _oldPrice;
    public UILabel _sellPrice;
    public UILabel _freePrice;
    public UILabel _oldPriceSlash;
    public UISprite _hcIcon;
    public UISprite _scIcon;
    public UISprite _smallHcIcon;
    public UISprite _smallScIcon;
    public UILabel _sellCount;
    public UILabel _ownCount;
    public UILabel _IAPSell;
    public UILabel _IAPBonus;
    public UISprite _IAPBonusBg;
    public UISprite _newIcon;
    public UISprite _hotIcon;
    public UILabel _hotText;
    public UILabel _timeLimitSaleText;
    public UISprite _discountIcon;
    public UILabel _discountText;
    public UISprite _sellHCIcon;
    public UISprite _sellSCIcon;

    public GameObject _tutorialArrow;
    /// <summary>
    /// Set on the prefab; defaults to the STORE layout.
    /// </summary>
    public STORE_ITEM_TYPE _itemType = STORE_ITEM_TYPE.STORE;

    private StoreData _myStoreData;
    private UIStore _myUIStore;
    private UIStoreGold _myUIStoreGold;

    /// <summary>
    /// True when the entry has a visible window (its _visibleStartTime is not "0"); a countdown
    /// then runs and removes the row when _visibleEndTime passes.
    /// </summary>
    private bool _isVisibleTimeLimit;
    private DateTime _visibleEndTime;
    /// <summary>
    /// True while the discount window is open; recomputed every second by
    /// CountDownTimeLimitDiscount, and read by SetSaleInfo to choose discounted prices.
    /// </summary>
    private bool _inDiscountTimeLimit;
    private DateTime _discountEndTime;

    /// <summary>
    /// The message box opened by ShowHcHotEnough, also pushed onto the back-key stack.
    /// </summary>
    private GameObject _hcNotEnough;

    /// <summary>
    /// Starts true, but UpdateInformation clears it through TryStartTutorial, so after data is
    /// assigned it is true only between BeginStep1 and the tutorial's finish; while true, OnBuy
    /// sends the tutorial request instead of a paid purchase.
    /// </summary>
    private bool _tutorialFlag = true;

    /// <summary>
    /// Shared by all rows: PreSendBuyRequest clears it and only OnBuyResponse sets it back, so a
    /// second normal purchase is refused while one is waiting for the server.
    /// </summary>
    public static bool _canBuyFlag = true;

    public delegate void OnBuyResult();
    /// <summary>
    /// Shared by all rows and overwritten by each PreSendBuyRequest or PreSendBuyRequest_tutorial
    /// call, so only the most recent caller's callback runs when a response arrives.
    /// </summary>
    public static OnBuyResult _callBack;
    /// <summary>
    /// Read when the request is actually sent and again in OnBuyResponse for the gift check, so it
    /// has to be stored before the handler is registered.
    /// </summary>
    private static string _send_storeId;

    public GameObject _firstPayEvtPrefab; //just assign from prefab
    public UIGrid _firstPayGrid; //just assign
    public GameObject _firstItembgObj; //just assign

    #region armage

    public StoreData MyStoreData
    {
        get
        {
            return _myStoreData;
        }
        // Assigning data redraws the whole row at once; every Set method dereferences
        // _myStoreData, so this must be set before UpdateInformation or any buy method is called.
        set
        {
            _myStoreData = value;
            UpdateInformation();
        }
    }

    public UIStore MyUIStore
    {
        get
        {
            return _myUIStore;
        }
        set
        {
            _myUIStore = value;
        }
    }

    public UIStoreGold MyUIStoreGold
    {
        get
        {
            return _myUIStoreGold;
        }
        set
        {
            _myUIStoreGold = value;
        }
    }

    #endregion

    void Awake()
    {
        // The reward background stays hidden until SetupFirstPayEvtUI has rewards to lay out.
        if (_firstItembgObj != null)
        {
            _firstItembgObj.SetActive(false);
        }
    }

    void OnDisable()
    {
        // Countdowns are not restarted on enable; only UpdateInformation (for example by
        // reassigning MyStoreData) starts them again.
        StopAllCoroutines();        
    }

    public void SetIAPPrice()
    {
        // The displayed price is whatever string IAPManager returns for this product id, so it
        // comes from the IAP side, not from StoreData.
        _sellPrice.text = IAPManager.Instance.GetProductPriceString(_myStoreData._iapInfo._iapId);
    }

    public void UpdateInformation()
    {
        // Runs before the redraw, so refreshing the data always hides the tutorial arrow and
        // clears _tutorialFlag; BeginStep1 must be called after data is assigned to show it again.
        TryStartTutorial();

        // Stops countdowns from a previous StoreData before SetCommon may start new ones for this
        // entry; it also stops a running first-pay reward setup.
        StopAllCoroutines();
        SetCommon();
        SetTimelimitInfo();
        SetOwnCountInfo();
        SetSellCountInfo();
        SetSaleInfo();
    }

    private void SetCommon()
    {
        if (_iconTexture != null)
        {
            // The texture path is built from _storeIconName under the Shop bundle folder with a
            // .png suffix.
            UIUtils.LoadTexture(_iconTexture, "Assets/UI/bundle/Shop/" + _myStoreData._storeIconName + ".png");
            _iconTexture.MakePixelPerfect();
        }

        if (_itemIcon != null)
        {
            _itemIcon.spriteName = _myStoreData._storeIconName;
            _itemIcon.MakePixelPerfect();
        }

        // Routes the button's click to OnBuy on this row by message name, so renaming OnBuy breaks
        // the button.
        _buyButton.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
        _buyButton.gameObject.GetComponent<UIButtonMessage>().functionName = "OnBuy";

        if (_itemType == STORE_ITEM_TYPE.STORE)
        {
             _nameText.text = Localization.instance.Get(_myStoreData._displayNameIds);
             _newIcon.gameObject.SetActive(_myStoreData._isNew);
        }
        else
        {
            // IAP rows show the recommend label with blank text and clear any name.
            _hotText.gameObject.SetActive(_myStoreData._isRecommend);

            _hotText.text = string.Empty;
 
            if(_nameText != null)
            {
                _nameText.text = string.Empty;
            }
        }

        // The name overrides run in order, so a month-card entry's name wins over this one when
        // both apply.
        if (_myStoreData.IsIAP && _myStoreData._iapInfo._iapId == UIStoreGold._lowerIapId && _nameText != null)
        {
            _nameText.text = Localization.instance.Get("IDS_ONCE_DEAL");
        }

        if (_descriptionText != null)
        {
            _descriptionText.text = string.Empty;
        }

        if (_myStoreData.IsMonthCard)
        {
            if (_nameText != null)
            {
                _nameText.text = Localization.instance.Get("IDS_MONTH_CARD_DESCRIPTION_BUTTON");
            }

            if (_descriptionText != null)
            {
                _descriptionText.text = string.Format(Localization.instance.Get("IDS_MONTH_CARD_DESCRIPTION"), StoreDataManager.Instance._monthCardIAP.count);
            }
        }
        
        _hotIcon.gameObject.SetActive(_myStoreData._isRecommend);

        // "0" marks an entry with no visible window; any other value starts the countdown that
        // removes the row at _visibleEndTime.
        if(_myStoreData._visibleStartTime != "0")
        {
            _isVisibleTimeLimit = true;

            _visibleEndTime = TimeUtils.ConvertFromStringWithSplit(_myStoreData._visibleEndTime, ",");

            StartCoroutine(CountDownTimeLimitSale());
        }
        else
        {
            _isVisibleTimeLimit = false;
        }


        // A discount counts only when it is above 0.001 and both window strings are longer than 6
        // characters; IsOnSale then decides whether the window is open now, and the countdown
        // starts only in that case.
        if (_myStoreData._discount > 0.001f &&  _myStoreData._discountStartTime.Length > 6 && _myStoreData._discountEndTime.Length > 6)
        {
            _inDiscountTimeLimit = _myStoreData.IsOnSale();

            if (_inDiscountTimeLimit)
            {
                _discountEndTime = TimeUtils.ConvertFromStringWithSplit(_myStoreData._discountEndTime, ",");

                StartCoroutine(CountDownTimeLimitDiscount());
            }                    
        }
        else
        {
            _inDiscountTimeLimit = false;
        }
    }

    public void SetTimelimitInfo()
    {
        // Both branches blank the countdown label; the running countdown coroutines fill it on
        // their next tick.
        if(_isVisibleTimeLimit || _inDiscountTimeLimit)
        {
            if (_itemType == STORE_ITEM_TYPE.STORE)
            {
                _discountIcon.gameObject.SetActive(true);
            }

            _timeLimitSaleText.text = string.Empty;  
        }
        else
        {
            _timeLimitSaleText.text = string.Empty;  
        }
    }

    public void SetSellCountInfo()
    {
        //iap
        if (_myStoreData.IsIAP)
        {
            _sellCount.text = string.Empty;            
        }
        else
        {
            int count = _myStoreData._normalInfo._count;
            // Counts of 1 or less show nothing. Example: count 5 shows "x5" on a STORE row and "5"
            // with the SC icon placed left of it on an IAP row.
            if (count > 1)
            {
                if (_itemType == STORE_ITEM_TYPE.STORE)
                {
                    _sellCount.text = "x" + count;
                }
                else
                {
                    _sellCount.text = (count).ToString();

                    if(_itemType == STORE_ITEM_TYPE.IAP)
                    {
                        _sellSCIcon.gameObject.SetActive(true);
                        _sellHCIcon.gameObject.SetActive(false);

                        UIInventory.IconLeftOfLabel(_sellSCIcon.transform, _sellCount);
                    }
                }
            }            
            else
            {
                _sellCount.text = string.Empty;
            }
        }   
    }

    public void SetOwnCountInfo()
    {
        // Owned counts are shown only on STORE rows; the store type picks the source.
        if (_itemType == STORE_ITEM_TYPE.STORE)
        {
            if (_myStoreData.IsIAP)
            {
                _ownCount.text = string.Empty;
            }

            if (_myStoreData._storeType == StoreItemType.GRID)
            {
                // Shows the account's _bagSize against the fixed text "/200".
                _ownCount.text = Localization.instance.Get("IDS_OWN") + PlayerInfoManager.Singleton.AccountProfile._bagSize.ToString() + "/200";
            }
            else if (_myStoreData._storeType == StoreItemType.TOKEN)
            {
                _ownCount.text = Localization.instance.Get("IDS_OWN") + PlayerInfoManager.Singleton.AccountProfile.SoftCurrency.ToString();
            }
            else if (_myStoreData._storeType == StoreItemType.GACHA)
            {
                string itemID = _myStoreData._normalInfo._itemID;
                // Gacha entries count tokens held under _itemID, while the final branch counts
                // inventory items with that id.
                int amount = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(itemID);               
                _ownCount.text = Localization.instance.Get("IDS_OWN") + amount.ToString();

            }
            else
            {
                string itemID = _myStoreData._normalInfo._itemID;
                int amount = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.GetItemCount(itemID);
                _ownCount.text = Localization.instance.Get("IDS_OWN") + amount.ToString();
            }        
        }
    }

    private void SetSaleInfo()
    {
        if (_myStoreData.IsIAP)
        {
            int sc = 0;  
            int hc = 0;  
            int extra = 0;  
            // GetIAPSellInfo fills the soft, hard and extra amounts; SC takes priority over HC, so
            // with sc 0 and hc 5000 the label shows 5000 in GetSplitNumberString form, and with
            // both 0 it shows 0.
            _myStoreData.GetIAPSellInfo(out sc, out hc, out extra);
            string scIconString = string.Empty;
            int sell = 0;
            
            if (sc > 0)
            {
                scIconString = Localization.instance.Get("IDS_IAP_GEMS");
                sell = sc;
            }
            else if (hc > 0)
            {
                scIconString = Localization.instance.Get("IDS_IAP_COINS");
                sell = hc;
            }            
            string priceString = Utils.GetSplitNumberString(sell);

            _IAPSell.text = priceString;

            if (_itemType == STORE_ITEM_TYPE.IAP)
            {
                _sellSCIcon.gameObject.SetActive(false);
                _sellHCIcon.gameObject.SetActive(true);

                UIInventory.IconLeftOfLabel(_sellHCIcon.transform, _IAPSell);
            }

            // The bonus background follows the extra amount, except that a month card forces it on
            // and replaces the bonus text below.
            if (extra > 0)
            {
                string bonusString = Utils.GetSplitNumberString(extra);

                string bonus = Localization.instance.Get("IDS_IAP_BONUS");
                _IAPBonus.text = string.Format(bonus, bonusString);
            }
            else
            {
                _IAPBonus.text =  string.Empty;
            }

            _IAPBonusBg.gameObject.SetActive(extra > 0);

            if (_myStoreData.IsMonthCard)
            {
                _IAPBonusBg.gameObject.SetActive(true);

                // With days remaining on the month card the remaining count is shown; otherwise
                // the daily amount from the month-card IAP is shown.
                if (UIMonthCard._remaining > 0)
                {
                    _IAPBonus.text = string.Format(Localization.instance.Get("IDS_MONTH_CARD_LEFT_TIME_IAP"), UIMonthCard._remaining);
                }
                else
                {
                    _IAPBonus.text = string.Format(Localization.instance.Get("IDS_MONTH_CARD_DAILY_BONUS"), StoreDataManager.Instance._monthCardIAP.count);
                }
            }

            if (_itemType == STORE_ITEM_TYPE.STORE)
            {
                // The percent is truncated to an int: a _discount of 0.25 gives "25% " plus the
                // IDS_BONUS text, and 0.155 gives 15.
                if(_inDiscountTimeLimit)
                {
                    _discountIcon.gameObject.SetActive(true);
                    float discountPercent = _myStoreData._discount * 100;
                    _discountText.text = ((int)discountPercent).ToString() + "% " + Localization.instance.Get("IDS_BONUS");
                }
                else
                {
                    _discountIcon.gameObject.SetActive(false);
                    _discountText.text = string.Empty;
                }

                // STORE rows hide their normal-currency price widgets for IAP entries, since the
                // price comes from SetIAPPrice.
                _freePrice.text = string.Empty;                
                _scIcon.gameObject.SetActive(false);                
                _smallScIcon.gameObject.SetActive(false);
                _oldPrice.text = string.Empty;
                _smallHcIcon.gameObject.SetActive(false);
            }
            else
            {
                if(_inDiscountTimeLimit)
                {
                    _discountIcon.gameObject.SetActive(true);

                    if (_itemType == STORE_ITEM_TYPE.STORE)
                    {
                        float discountPercent = _myStoreData._discount * 100;
                        _discountText.text = ((int)discountPercent).ToString() + "% " + Localization.instance.Get("IDS_SALE_OFF");
                    }
                    else
                    {
                        float discountPercent = _myStoreData._discount * 100;
                        string discount = Localization.instance.Get("IDS_IAP_NEW_DISCOUNT");

                        // IAP rows pass the raw float percent (0.25 gives 25) into the localized
                        // format instead of truncating it.
                        _discountText.text = string.Format(discount, discountPercent);
                    }
                }
                else
                {
                    _discountIcon.gameObject.SetActive(false);
                    _discountText.text = string.Empty;
                }
            }
            _hcIcon.gameObject.SetActive(false);

            SetIAPPrice();

            // This runs after the discount branches, so the lowest-priced IAP keeps its discount
            // icon even when no discount window is open.
            if (_myStoreData._iapInfo._iapId == UIStoreGold._lowerIapId)
            {
                _discountIcon.gameObject.SetActive(true);
            }
        }
        //store
        else
        {
            _IAPSell.text = string.Empty;
            _IAPBonus.text =  string.Empty;

            if (_itemType != STORE_ITEM_TYPE.STORE)
            {
                _IAPBonusBg.gameObject.SetActive(false);
            }

            _IAPBonusBg.gameObject.SetActive(false);

            // The badge shows for either a visible window or an open discount window.
            _discountIcon.gameObject.SetActive(_inDiscountTimeLimit || _isVisibleTimeLimit);

          
            string disCount = string.Empty;
            string freePrice = string.Empty;       
            string sellPrice = string.Empty;
            string oldPrice = string.Empty;
   
            bool scIcon = false;
            bool hcIcon = false;

            bool smallScIcon = false;
            bool smallHcIcon = false;

            Transform labelIcon = null;
            
            if (_inDiscountTimeLimit)
            {
                if (_itemType == STORE_ITEM_TYPE.STORE)
                {
                    float discountPercent = _myStoreData._discount * 100;
                    disCount = ((int)discountPercent).ToString() + "% " + Localization.instance.Get("IDS_SALE_OFF");
                }
                else
                {
                    float discountPercent = _myStoreData._discount * 100;
                    string discount = Localization.instance.Get("IDS_IAP_NEW_DISCOUNT");
                    
                    disCount = string.Format(discount, discountPercent);
                }
            }

            // An item is free when the price pair in force is all zero: the discounted HC and SC
            // during a sale, the normal ones otherwise.
            if ((_inDiscountTimeLimit && _myStoreData._normalInfo._dissountHardCurrency == 0 && _myStoreData._normalInfo._discountSoftCurrency == 0) ||
                (!_inDiscountTimeLimit && _myStoreData._normalInfo._hardCurrency == 0 && _myStoreData._normalInfo._softCurrency == 0))
            {
                freePrice = Localization.instance.Get("IDS_FREE");
            }
            else
            {
                // HC wins over SC, and the branch is chosen from the normal price even during a
                // sale. Example: normal HC 100, discounted 80 during a sale gives old price "100",
                // sell price "80", the small HC icon and the main HC icon.
                if (_myStoreData._normalInfo._hardCurrency > 0)
                {
                    if (_inDiscountTimeLimit)
                    {
                        oldPrice = Utils.GetSplitNumberString(_myStoreData._normalInfo._hardCurrency);
                        sellPrice = Utils.GetSplitNumberString(_myStoreData._normalInfo._dissountHardCurrency);
                        smallHcIcon = true;
                    }
                    else
                    {
                        sellPrice = Utils.GetSplitNumberString(_myStoreData._normalInfo._hardCurrency);
                    }

                    hcIcon = true;                  

                    labelIcon = _hcIcon.gameObject.transform;
                }
                else if (_myStoreData._normalInfo._softCurrency > 0)
                {
                    if (_inDiscountTimeLimit)
                    {
                        oldPrice = Utils.GetSplitNumberString(_myStoreData._normalInfo._softCurrency);
                        sellPrice = Utils.GetSplitNumberString(_myStoreData._normalInfo._discountSoftCurrency);
                        smallScIcon = true;
                    }
                    else
                    {
                        sellPrice = Utils.GetSplitNumberString(_myStoreData._normalInfo._softCurrency);
                    }

                    scIcon = true;
               
                    labelIcon = _scIcon.gameObject.transform;
                }
            }

            // Free items leave labelIcon null, so no icon is moved next to the price.
            SetSellDetails(disCount, freePrice, sellPrice, oldPrice, scIcon, hcIcon, smallScIcon, smallHcIcon, labelIcon);
        }
    }

    private void SetSellDetails(string disCount, string freePrice, string sellPrice, string oldPrice, bool scIcon, bool hcIcon, bool smallScIcon, bool smallHcIcon, Transform labelIcon)
    {
        // Fields touched only on STORE rows exist only in that layout; IAP rows show just the
        // discount text, sell price and HC icon.
        _discountText.text = disCount;

        if(_itemType == STORE_ITEM_TYPE.STORE)
        {
            _freePrice.text = freePrice;

            _scIcon.gameObject.SetActive(scIcon);
            _smallScIcon.gameObject.SetActive(smallScIcon);
            _oldPrice.text = oldPrice;
            // The strike line shows only when a small icon is on, which happens only for a paid
            // item during a sale.
            _oldPriceSlash.text = (smallScIcon || smallHcIcon) ? "_____" : string.Empty;
            _smallHcIcon.gameObject.SetActive(smallHcIcon);
        }

        _sellPrice.text = sellPrice;

        _hcIcon.gameObject.SetActive(hcIcon);

        if (labelIcon != null)
        {
            // Places the chosen currency icon to the left of the sell price label.
            UIInventory.IconLeftOfLabel(labelIcon, _sellPrice);
        }
    }

    IEnumerator CountDownTimeLimitSale()
    {
        while (true)
        {
            // Ticks once a second on the time TimeUtils.GetPSTDateTime returns. Example: end
            // 10:00:00 and now 09:58:30 gives a 1:30 span for GetTimeString.
            DateTime now = TimeUtils.GetPSTDateTime();

            if (now.CompareTo(_visibleEndTime) >= 0)
            {
                break;
            }

            TimeSpan span = _visibleEndTime.Subtract(now);

            _timeLimitSaleText.text = TimeUtils.GetTimeString(span);

            yield return new WaitForSeconds(1);        
        }

        // When the visible window ends the row asks _myUIStore to remove it; this coroutine stops
        // only by reaching that end or by StopAllCoroutines.
        _myUIStore.RemoveUIStoreItem(gameObject);
    }

    IEnumerator CountDownTimeLimitDiscount()
    {
        while (true)
        {
            DateTime now = TimeUtils.GetPSTDateTime();

            // The window is rechecked from the raw start and end strings each tick, so
            // _inDiscountTimeLimit turns false as soon as it closes.
            _inDiscountTimeLimit = TimeUtils.IsBetweenTime(now, _myStoreData._discountStartTime, _myStoreData._discountEndTime);

            if (!_inDiscountTimeLimit)
            {
                break;
            }

            TimeSpan span = _discountEndTime.Subtract(now);
            
            _timeLimitSaleText.text = TimeUtils.GetTimeString(span);

            yield return new WaitForSeconds(1);
        }

        // Redraws prices once the sale ends, now with _inDiscountTimeLimit false, so the normal
        // price and no discount text appear.
        SetSaleInfo();
    }

    #region buy

    public void IAPFinishCallBack(IAPManager.IAP_RESULT result)
    {
        // The result value is not inspected; the currency display is refreshed either way.
        if (_itemType == STORE_ITEM_TYPE.STORE)
        {
            _myUIStore.UpdateScAndHc();
        }
        else
        {
            GameManager.Instance.RefreshHcAndSc = true;
        }
    }

    void OnBuy()
    {
        // The store tutorial's purchase is the server's free one, whose answer ends the town's step.
        if (_tutorialFlag)
        {
            PreSendBuyRequest_tutorial(_myStoreData._id, BuyResult);
        }
        else if(_myStoreData.IsIAP)
        {
            if (IAPManager.Instance.IsTurnedOn())
            {
                IAPManager.Instance.BuyProduct(_myStoreData._iapInfo._iapId, IAPFinishCallBack);
            }
            else
            {
                ShowIAPNotTrunOn();
            }
        }
        else
        {
            // Three capacity checks come before the balance check: GRID purchases stop once
            // BagSize reaches GameSettings MaxBagSize, the "bag_10" entry stops at BagSize 195,
            // and VANITY or PET items stop when the inventory holds BagSize items or more.
            if (_myStoreData._storeType == StoreItemType.GRID && PlayerInfoManager.Singleton.AccountProfile.BagSize >= GameSettings.Instance.MaxBagSize)
            {
                ShowMaxGrid();
                return;
            }
            else if (_myStoreData._id == "bag_10" && PlayerInfoManager.Singleton.AccountProfile.BagSize >= 195)
            {
                ShowMaxGrid();
                return;
            }
            else if (_myStoreData._storeType == StoreItemType.VANITY || _myStoreData._storeType == StoreItemType.PET)
            {
                if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory.Count >= PlayerInfoManager.Singleton.AccountProfile.BagSize)
                {
                    ShowInventoryFull();
                    return;
                }
            }


            // HaveEnoughScAndHc fills cost even when it returns false, which ShowNotEnoughPopup
            // uses to pick the prompt.
            Cost cost = new Cost();

            if (HaveEnoughScAndHc(_myStoreData, cost))
            {
                // HC purchases are confirmed first; the others are bought at once.
                if (cost._hardCurrency > 0)
                {
                    UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), string.Empty, MB_TYPE.MB_OKCANCEL, OnClickBuyButton);
                }
                else
                {
                    OnClickBuyButton(ID_BUTTON.ID_OK);
                }
            }
            else
            {
                ShowNotEnoughPopup(cost);
            }
        }
    }

    void BuyResult()
    {
        // Runs as the shared _callBack after a successful server response, from either the normal
        // or the tutorial request.
        if (_itemType == STORE_ITEM_TYPE.STORE)
        {
            _myUIStore.UpdateScAndHc();
        }
        else
        {
            GameManager.Instance.RefreshHcAndSc = true;
        }

        // Owned counts are refreshed only for store types whose count SetOwnCountInfo reads from
        // the profile or inventory.
        if (_myStoreData._storeType == StoreItemType.COMMON || _myStoreData._storeType == StoreItemType.VANITY ||
            _myStoreData._storeType == StoreItemType.GRID || _myStoreData._storeType == StoreItemType.PET || 
            _myStoreData._storeType == StoreItemType.GACHA)
        {
            _myUIStore.RefreshOwnedCount();            
        }

        BuyEffect be = GetComponentInChildren<BuyEffect>();
        if(be != null)
        {
            // The animation text is "x " and the entry count, e.g. "x 3".
            string str = "x " + _myStoreData._normalInfo._count.ToString();
            be.DoAniamtion(str);
        }

        TryFinishTutorial();

        PlayerInfoManager.Singleton.SaveFlag = true;
        QuestManager.instance.UpdateQuests(QuestTargetType.purchase_item, _myStoreData._normalInfo._itemID, _myStoreData._normalInfo._count);

        // Records the entry's normal (not discounted) HC price as an HC_SINK event when it has
        // one, and otherwise its normal SC price as an SC_SINK event.
        if (_myStoreData._normalInfo._hardCurrency > 0)
        {
            KontagentManager.Instance.TrackECO("HC_SINK", "Store", _myStoreData._id, _myStoreData._normalInfo._hardCurrency);
        }
        else
        {
            KontagentManager.Instance.TrackECO("SC_SINK", "Store", _myStoreData._id, _myStoreData._normalInfo._softCurrency);
        }

        // some stores provide free sc
        if (_myStoreData._storeType == StoreItemType.TOKEN)
        {
            KontagentManager.Instance.TrackECO("SC_SOURCE", null, "Store", _myStoreData._normalInfo._count);
        }
    }

    void OnClick()
    {
        // Only recommended entries report clicks.
        if (_myStoreData._isRecommend)
        {
            KontagentManager.Instance.TrackRecommendItem("ITEM_RECOMMEND_CLICKED", "ITEM_RECOMMEND_CLICKED", _myStoreData._id);
        }
    }

    #region buy prompt

    public void GotoHc()
    {
        // Non-IAP rows open the shortcut box for HC; IAP rows delegate to MyUIStoreGold, which
        // must have been assigned.
        if(_itemType != STORE_ITEM_TYPE.IAP)
        {
            KontagentManager.Instance.TrackEnterIAP(true, false);
            UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
        }
        else
        {
            _myUIStoreGold.OnHCPress();
        }
    }

    public void GotoSc()
    {
        if(_itemType != STORE_ITEM_TYPE.IAP)
        {
            KontagentManager.Instance.TrackEnterIAP(false, false);
            UIMessageBoxManager.Instance.ShowShortcutIAP(null, false);
        }
        else
        {
            _myUIStoreGold.OnSCPress();
        }
    }

    #region hc prompt

    public void HcHotEnoughCallBack(ID_BUTTON buttonID)
    {
        // The box is closed and popped from the back-key stack before acting, so OK or Cancel
        // never leaves it open beneath the next screen.
        OnCloseHCNotEnough();

        if (buttonID == ID_BUTTON.ID_OK)
        {
            GotoHc();
        }
        else if (buttonID == ID_BUTTON.ID_CANCEL)
        {
            PluginManager.Instance.ShowPlayHaven_InsufficientHC();
        }
    }

    public void ScHotEnoughCallBack(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            GotoSc();
        }
    }

    #endregion

    #region show prompt

    /// <summary>
    /// All three prompts only show an OK box with a localized message and do not change state.
    /// </summary>
    public void ShowMaxGrid()
    {
        string message = Localization.instance.Get("IDS_CGS_ERROR_124");
        UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OK);
    }

    public void ShowInventoryFull()
    {
        string message = Localization.instance.Get("IDS_CGS_ERROR_148");
        UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OK);
    }

    public void ShowIAPNotTrunOn()
    {
        string message = Localization.instance.Get("IDS_IAP_NOT_TRUN_ON");
        UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OK);
    }

    public void ShowHcHotEnough()
    {
        string message = Localization.instance.Get("IDS_HC_NOT_ENOUGH");
        // The box's buttons go to HcHotEnoughCallBack; registering it with BackKeyManager,
        // together with the method name and stack-frame location, lets the back key close it
        // through OnCloseHCNotEnough.
        _hcNotEnough = UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OKCANCEL, HcHotEnoughCallBack);

        if(BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Push(this, _hcNotEnough, OnCloseHCNotEnough, MethodInfo.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());
        }
    }

    private void OnCloseHCNotEnough()
    {
        if(BackKeyManager.Instance)
        {
            // Closes whatever is on top of the back-key stack, so it assumes this box is still on
            // top; with no BackKeyManager this method closes nothing.
            BackKeyManager.SBackKeyInfo topBackKeyInfo = BackKeyManager.Instance.Top();

            UIMessageBoxManager.Instance.CloseMessageBox(topBackKeyInfo._go);

            BackKeyManager.Instance.Pop();
        }
    }

    public void ShowScNotEnough()
    {
        string message = Localization.instance.Get("IDS_SC_NOT_ENOUGH");
        UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OKCANCEL, ScHotEnoughCallBack);
    }

    public void ShowNotEnoughPopup(Cost cost)
    {
        // Chooses the HC prompt whenever the computed cost includes any HC, and the SC prompt
        // otherwise.
        if(cost._hardCurrency > 0)
        {
            ShowHcHotEnough();
        }
        else
        {
            ShowScNotEnough();
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// The price in force (discounted HC while IsOnSale, normal HC otherwise) is multiplied by
    /// amount and then by discount, truncated to int. Example: HC 150, amount 2, discount 0.9 gives
    /// 270; 99 at 0.5 gives 49. A cost of zero or less always passes. Only HC is filled in cost.
    /// </summary>
    public static bool HaveEnoughHCDiscount(StoreData storeData, Cost cost, float discount, int amount = 1)
    {
        if(storeData.IsOnSale())
        {
            cost._hardCurrency = storeData._normalInfo._dissountHardCurrency * amount;
        }
        else
        {
            cost._hardCurrency = storeData._normalInfo._hardCurrency * amount;
        }

        cost._hardCurrency = (int)(cost._hardCurrency * discount);

        if(cost._hardCurrency > 0 && cost._hardCurrency > PlayerInfoManager.Singleton.AccountProfile.HardCurrency)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fills cost with the HC and SC prices in force times amount and reports whether the balances
    /// cover both; HC is checked first, and zero or negative costs pass. Example: SC 500, amount 3,
    /// while not on sale needs 1500 SC.
    /// </summary>
    public static bool HaveEnoughScAndHc(StoreData storeData, Cost cost, int amount = 1)
    {
        if (storeData.IsOnSale())
        {
            cost._hardCurrency = storeData._normalInfo._dissountHardCurrency * amount;
            cost._softCurrency = storeData._normalInfo._discountSoftCurrency * amount;
        }
        else
        {
            cost._hardCurrency = storeData._normalInfo._hardCurrency * amount;
            cost._softCurrency = storeData._normalInfo._softCurrency * amount;
        }

        if(cost._hardCurrency > 0 && cost._hardCurrency > PlayerInfoManager.Singleton.AccountProfile.HardCurrency)
        {
            return false;
        }

        if(cost._softCurrency > 0 && cost._softCurrency > PlayerInfoManager.Singleton.AccountProfile.SoftCurrency)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sums HC over the list, using amounts[i] for sts[i], so amounts needs at least sts.Count
    /// entries; the discount is applied once to the total. Example: entries costing 100 and 50 with
    /// amounts 1 and 2 and discount 0.8 give (100+100)*0.8 = 160.
    /// </summary>
    public static bool HaveEnoughHCDiscount(System.Collections.Generic.List<StoreData> sts, Cost cost, int[] amounts, float discount)
    {
        cost._hardCurrency = 0;
        cost._softCurrency = 0;

        for(int i = 0; i < sts.Count; i ++)
        {
            if (sts[i].IsOnSale())
            {
                cost._hardCurrency += sts[i]._normalInfo._dissountHardCurrency * amounts[i];
            }
            else
            {
                cost._hardCurrency += sts[i]._normalInfo._hardCurrency * amounts[i];
            }
        }

        cost._hardCurrency = (int)(cost._hardCurrency * discount);

        if (cost._hardCurrency > 0 && cost._hardCurrency > PlayerInfoManager.Singleton.AccountProfile.HardCurrency)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Same parallel-array rule as above: both totals start at zero and add each entry's price in
    /// force times its amount before the balance checks.
    /// </summary>
    public static bool HaveEnoughScAndHc(System.Collections.Generic.List<StoreData> sts, Cost cost, int[] amounts)
    {
        cost._hardCurrency = 0;
        cost._softCurrency = 0;

        for (int i = 0; i < sts.Count; i++)
        {
            if (sts[i].IsOnSale())
            {
                cost._hardCurrency += sts[i]._normalInfo._dissountHardCurrency * amounts[i];
                cost._softCurrency += sts[i]._normalInfo._discountSoftCurrency * amounts[i];
            }
            else
            {
                cost._hardCurrency += sts[i]._normalInfo._hardCurrency * amounts[i];
                cost._softCurrency += sts[i]._normalInfo._softCurrency * amounts[i];
            }
        }
        
        if (cost._hardCurrency > 0 && cost._hardCurrency > PlayerInfoManager.Singleton.AccountProfile.HardCurrency)
        {
            return false;
        }

        if (cost._softCurrency > 0 && cost._softCurrency > PlayerInfoManager.Singleton.AccountProfile.SoftCurrency)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unlike PreSendBuyRequest this does not read or set _canBuyFlag; the store id is stored for
    /// DoSendBuyRequest_toturial, which the send call reaches through ConnectManager.
    /// </summary>
    public static void PreSendBuyRequest_tutorial(string storeId, OnBuyResult callBack)
    {
        _callBack = callBack;
        _send_storeId = storeId;
        ConnectManager.Instance.RegisterHandler(DoSendBuyRequest_toturial);
    }

    public static void DoSendBuyRequest_toturial()
    {
        SendBuyRequest_toturial(_send_storeId);
    }

    public static void SendBuyRequest_toturial(string storeId)
    {
        // The tutorial payload carries only the message and op types, no store id, so
        // _send_storeId is not sent.
        Hashtable payloadHashTable = new Hashtable();
        payloadHashTable.Add("messageType", "store");
        payloadHashTable.Add("op_type", "do_tutorial");

        string secString = Zenmetor.Utils.EW3Json.jsonEncode(payloadHashTable);

        Utils.CustomGameServerMessage(secString, GameManager.Instance.CGSID, OnBuyResponse_tutorial);
    }

    private static void OnBuyResponse_tutorial(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
    {
        // On success the reward payload is parsed, the callback runs, the handler is acknowledged,
        // and then the town tutorial's buy step is finished and saved.
        if (cgsmm.response.status == zenmetor.Telbeto.CustomGameServerMessageResponse.STATUS.SUCCESS)
        {
            Hashtable payload = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            GameManager.Instance.ParseCommonReward(payload);

            if (_callBack != null)
            {
                _callBack();
            }

            ConnectManager.Instance.SendACK(DoSendBuyRequest_toturial);

            TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_buy_20);
            TutorialTownManager.Instance.SaveAfterCompleteTutorial();
        }
        else
        {
            string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);

            if (string.IsNullOrEmpty(cgsErrorCode))
            {
                // Without a server error code the ACK is sent with "99999" and the response's
                // error type, and no box is shown; with a code the ACK carries it and the error
                // box appears.
                ConnectManager.Instance.SendACK(DoSendBuyRequest_toturial, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
            }
            else
            {
                ConnectManager.Instance.SendACK(DoSendBuyRequest_toturial, true, cgsErrorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
            }
        }
    }

    public static bool PreSendBuyRequest(string storeId, OnBuyResult callBack)
    {
        // Returns false and does nothing while another purchase is pending, which OnClickBuyButton
        // ignores, so a repeated tap is dropped.
        if (_canBuyFlag)
        {
            _canBuyFlag = false;
            _send_storeId = storeId;
            _callBack = callBack;
            ConnectManager.Instance.RegisterHandler(DoSendBuyRequest);

            return true;
        }

        return false;
    }

    public static void DoSendBuyRequest()
    {
        SendBuyRequest(_send_storeId);
    }

    public static void SendBuyRequest(string storeId)
    {
        Hashtable payloadHashTable = new Hashtable();
        payloadHashTable.Add("messageType", "store");

        // Any store id containing "gift" is sent as a gift purchase; OnBuyResponse applies the
        // same test to add the gift tracking.
        if(storeId.Contains("gift"))
        {
            payloadHashTable.Add("op_type", "buy_gift");
        }
        else
        {
            payloadHashTable.Add("op_type", "buy");
        }

        payloadHashTable.Add("id", storeId);

        string secString = Zenmetor.Utils.EW3Json.jsonEncode(payloadHashTable);

        Utils.CustomGameServerMessage(secString, GameManager.Instance.CGSID, OnBuyResponse);
    }

    private static void OnBuyResponse(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
    {
        // The busy flag is released before the status is checked, so both success and failure
        // allow the next purchase.
        _canBuyFlag = true;

        if (cgsmm.response.status == zenmetor.Telbeto.CustomGameServerMessageResponse.STATUS.SUCCESS)
        {
            Hashtable payload = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            GameManager.Instance.ParseCommonReward(payload);

            if (_callBack != null)
            {
                _callBack();
            }

            ConnectManager.Instance.SendACK(DoSendBuyRequest);

            if(_send_storeId.Contains("gift"))
            {
                // The gift's data is looked up by the same stored id and its HC is recorded as a
                // targetPack HC_SINK event.
                GiftData giftData = DataManager.Instance.GetGiftData(_send_storeId);

                KontagentManager.Instance.TrackBuyGift(giftData);
                KontagentManager.Instance.TrackECO("HC_SINK", "targetPack", giftData._id, giftData._hc);
            }
        }
        else
        {
            string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);

            if (string.IsNullOrEmpty(cgsErrorCode))
            {
                ConnectManager.Instance.SendACK(DoSendBuyRequest, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
            }
            else
            {
                ConnectManager.Instance.SendACK(DoSendBuyRequest, true, cgsErrorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode);
            }
        }
    }

    #endregion

    #region tutorial

    /// <summary>
    /// Despite its name this closes the arrow and clears the flag; the tutorial is shown only by
    /// BeginStep1.
    /// </summary>
    public void TryStartTutorial()
    {
        CloseTutorial();

        _tutorialFlag = false;
    }

    public void TryFinishTutorial_NotEnough()
    {
        // Hides the arrow but keeps _tutorialFlag set, then lets the store decide how the tutorial
        // ends.
        if (_tutorialFlag)
        {
            CloseTutorial();
            MyUIStore.TryFinishTutorial();
        }
    }

    public void TryFinishTutorial()
    {
        if (_tutorialFlag)
        {
            // The flag is cleared first so a further call does nothing, then the store moves to
            // its next step.
            _tutorialFlag = false;
            CloseTutorial();
            MyUIStore.BeginStep2();
        }
    }

    public void BeginStep1()
    {
        if (_itemType == STORE_ITEM_TYPE.STORE)
        {
            _tutorialFlag = true;
            _tutorialArrow.SetActive(true);

            // Shifts the collider z of the arrow's grandparent object so the highlighted row takes
            // the tap; CloseTutorial reverses it with false.
            Utils.ChangeColliderZPos(_tutorialArrow.transform.parent.parent.gameObject, true);
        }
    }

    public void CloseTutorial()
    {
        if (_itemType == STORE_ITEM_TYPE.STORE)
        {
            _tutorialArrow.SetActive(false);
            Utils.ChangeColliderZPos(_tutorialArrow.transform.parent.parent.gameObject, false);
        }
    }

    #endregion

    public void OnClickBuyButton(ID_BUTTON buttonID)
    {
        // Called directly for non-HC purchases and as the confirm box's callback for HC ones; any
        // button other than OK cancels.
        if (buttonID == ID_BUTTON.ID_OK)
        {
            PreSendBuyRequest(_myStoreData._id, BuyResult);
        }
    }

    #region firstpay evt ui

    public void ShowFirstPayEvtUI(FirstPayEventManager.RewardData rd)
    {
        // Rows without the first-pay grid or prefab assigned show nothing.
        if (_firstPayGrid == null || _firstPayEvtPrefab == null)
        {
            return;
        }

        // Started by name, so that a second call stops an earlier setup still running.
        StopCoroutine("SetupFirstPayEvtUI");
        StartCoroutine("SetupFirstPayEvtUI", rd);
    }

    private IEnumerator SetupFirstPayEvtUI(FirstPayEventManager.RewardData rd)
    {
        ClearFirstPayRewardItemList();

        // need to wait grid widgets removed
        while (_firstPayGrid.transform.childCount > 0)
        {
            yield return null;
        }

        if (rd == null)
        {
            yield break;
        }

        // A null reward set leaves the background hidden after the old items are cleared.
        _firstItembgObj.SetActive(true);

        foreach (FirstPayEventManager.RewardItem it in rd._rewardItemList)
        {
            // One child per reward item is added from the prefab and set up with MyUIStoreGold,
            // then the grid lays them out once.
            GameObject go = NGUITools.AddChild(_firstPayGrid.gameObject, _firstPayEvtPrefab);
            UIFirstPayRewardItem itemCtrl = go.GetComponent<UIFirstPayRewardItem>();
            itemCtrl.SetupItem(it._itemId, it._itemCount, _myUIStoreGold);
        }

        _firstPayGrid.Reposition();
    }

    private void ClearFirstPayRewardItemList()
    {
        _firstItembgObj.SetActive(false);

        foreach (Transform tr in _firstPayGrid.gameObject.transform)
        {
            // Unity destroys these at the end of the frame, which is why SetupFirstPayEvtUI waits
            // for the child count to reach zero.
            Destroy(tr.gameObject);
        }
    }
    #endregion
}
