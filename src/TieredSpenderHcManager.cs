/*
 * Holds client-side state for a spend-based reward campaign, filled from two game-server requests.
 * CheckTieredSpenderHcState, gated by a global config switch, asks for the campaign state only,
 * while GetTieredSpenderHcData registers a request with ConnectManager that fetches state plus
 * reward tiers. Both responses go through ParseTieredSpenderState, which sets the campaign id, end
 * time, points, received reward ids and tier thresholds. The full response then also goes through
 * ParseTieredSpenderData and refreshes the open panel. The Util methods scan the thresholds list
 * to find the tier boundaries around a point total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TieredSpenderHcManager : MonoBehaviour
{
    private class Logger : LoggerSingleton<Logger> {
        public Logger() {
            SetLoggerName("TieredSpenderHcManager");
        }
    }
    
    public class TieredSpenderHcRewardItem {
        public string _rewardItemId;
        public int _amount;
    }
    
    /// <summary>
    /// One reward tier: its spend threshold and the items for it, already filtered to the current
    /// role by ParseTieredSpenderData.
    /// </summary>
    public class TieredSpenderHcRewardData {
        public int _hcSpend;
        public List<TieredSpenderHcRewardItem> _rewardItemList = new List<TieredSpenderHcRewardItem>();
    }
    
    /// <summary>
    /// Set by the first instance to wake; any later instance removes itself in Awake.
    /// </summary>
    private static TieredSpenderHcManager _instance;

    private string _curCampaignId = null;
    private bool _hasNewReward = false;

    private bool _isActive = false;
    private DateTime _endTime = DateTime.MinValue;
    private int _curPoint = 0;
    private int _curLv = 0;
    /// <summary>
    /// Ids from the server's received list; their count becomes _curLv.
    /// </summary>
    private List<int> _curGetRewardId = new List<int>();
    private int _rewardCount = 0;
    /// <summary>
    /// Tier thresholds in server order, read from consume_levels.
    /// </summary>
    private List<int> _rewardPointDic = new List<int>();
    private List<TieredSpenderHcRewardData> _rewardDataList = new List<TieredSpenderHcRewardData>();

    private bool _isInit = false;
    /// <summary>
    /// Value of Time.realtimeSinceStartup at the last state parse, read by IsNeedUpdate.
    /// </summary>
    private double _lastSyncRealTime = 0f;

    private string _webPageUrl;
    private string _webTexName;

    public static TieredSpenderHcManager Instance
    {
        get
        {
            return _instance;
        }
    }
    public string CurCampaignId {
        get {
            return _curCampaignId;
        }
    }
    
    public List<int> CurGetRewardId {
        get {
            return _curGetRewardId;
        }
    }

    public List<int> RewardPointDic
    {
        get
        {
            return _rewardPointDic;
        }
    }

    public bool HasNewReward {
        get {
            return _hasNewReward;
        }
		set {
			_hasNewReward = value;
		}
    }
    
    public List<TieredSpenderHcRewardData> RewardDataList {
        get {
            return _rewardDataList;
        }
    }
    
    public bool IsActive {
        get {
            // Once initialised, an active campaign is switched off here when the GetPSTDateTime
            // clock passes _endTime. It stays off until a later state parse sets it again.
            if (_isActive == true && _isInit == true) {
                if(TimeUtils.GetPSTDateTime().CompareTo(_endTime) > 0) {
                    _isActive = false;
                }
            }
            return _isActive;
        }
    }
    
    public int CurPoint {
        get {
            return _curPoint;
        }
    }
    
    public int CurLv {
        get {
            return _curLv;
        }
    }
    
    public int RewardCount {
        get {
            return _rewardCount;
        }
    }
    
    public DateTime EndTime {
        get {
            return _endTime;
        }
    }
    
    public string WebPageUrl {
        get {
            return _webPageUrl;
        }
    }
    
    public string WebTexName {
        get {
            return _webTexName;
        }
    }
    
    
    void Awake()
    {
        if (_instance != null)
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
            return;
        }
        _instance = this;
    }
    
    void Start()
    {
    }

    void Update()
    {
    }

    #region Update the content of Tiered Spender HC Campaign

    public void GetTieredSpenderHcData()
    {
        // ConnectManager calls RequestTieredSpenderHcData, and the response handler acknowledges
        // with that same delegate.
        ConnectManager.Instance.RegisterHandler(RequestTieredSpenderHcData, true);
    }

    void RequestTieredSpenderHcData()
    {
        string payload = "{\"messageType\":\"campaign\", \"op_type\": \"campaign_gift_info\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnGetTieredSpenderHcData);
    }
    
    void OnGetTieredSpenderHcData(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
    {
        if (cgsmm.succeeded == true) {
            // The ACK goes out before parsing, so the request is acknowledged even if the payload
            // then fails to decode.
            ConnectManager.Instance.SendACK(RequestTieredSpenderHcData, true, string.Empty, string.Empty, string.Empty);

            Hashtable retHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            // State is parsed first because ParseTieredSpenderData returns early unless _isActive
            // is set.
            ParseTieredSpenderState(retHT);

            ParseTieredSpenderData(retHT);
            UpdatePanelUI();
        }
        else
        {
            // With no payload there is no error code to extract, so failure is reported with code
            // 99999.
            if (cgsmm.response.payload == null)
            {
                ConnectManager.Instance.SendACK(RequestTieredSpenderHcData, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);                
            }
            else
            {
                string payload = cgsmm.response.payload.ToString();
                string code = Utils.GetCGSErrorCode(payload);
                if (string.IsNullOrEmpty(code))
                {
                    ConnectManager.Instance.SendACK(RequestTieredSpenderHcData, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
                }
                else
                {
                    // A recognised server error code counts as handled: the ACK is marked true and
                    // the error is shown to the player.
                    ConnectManager.Instance.SendACK(RequestTieredSpenderHcData, true, code, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(code, null);
                }
            }
        }
    }

    #endregion Updated the content of Tiered Spender HC Campaign

    #region Sync Tiered Spender HC status

    public void CheckTieredSpenderHcState() {
        // A switch value of zero or less skips the state request.
        int switchCfg = (int)DataManager.Instance.CurGlobalConfig.getConfig("tiered_spender_hc_switch");
        if(switchCfg <= 0) {
            return;
        } else {
            RequestTieredSpenderHcState();
        }
    }
    
    private void RequestTieredSpenderHcState() {
        string payload = "{\"messageType\":\"campaign\", \"op_type\": \"state\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnGetTieredSpenderHcState);
    }

    private void OnGetTieredSpenderHcState(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm) {
        if (cgsmm.succeeded == true) {
            Hashtable retHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());
            
            ParseTieredSpenderState(retHT);
            
            // _isInit is set only here. The new-reward check in ParseTieredSpenderState, the
            // expiry check in IsActive and AddLocalPushNotication all wait for it.
            _isInit = true;
            UpdateNotificationUI();
        }
    }
    
    #endregion
    
    #region Parse daata
    
    private void ParseTieredSpenderState(Hashtable ht) {
        if (ht == null)
            return;

        _lastSyncRealTime = Time.realtimeSinceStartup;
        _curCampaignId = ht["campaign_id"] != null ? ht["campaign_id"].ToString() : null;
        // An empty or missing campaign id marks the campaign inactive and leaves the other fields
        // at their previous values.
        if(string.IsNullOrEmpty(_curCampaignId)) {
            _isActive = false;
            return;
        } else {
            if(ht["total_reward_count"] != null) {
                // JSON numbers decode as double, so each is cast through double to int; 5.0
                // becomes 5.
                _rewardCount = (int)(double)ht["total_reward_count"];
            }
            _isActive = true;
        }

        _endTime = TimeUtils.ConvertFromUnixTimestamp((double)ht["end_time"]);
        _curPoint = (int)(double)ht["consume_hc"];

        ArrayList recList = (ArrayList)ht["received_list"];
        // After initialisation, a received list longer than the stored one raises the new-reward
        // flag, which stays set until cleared through HasNewReward. Example: 2 ids stored, 3 sent,
        // so the flag becomes true.
        if (_hasNewReward == false && _isInit == true)
        {
            if (recList.Count > _curGetRewardId.Count)
                _hasNewReward = true;
        }

        _curGetRewardId.Clear();
        foreach (var item in recList)
        {
            _curGetRewardId.Add((int)(double)item);
        }

        // The level is the number of received entries, so 3 received ids give level 3.
        _curLv = _curGetRewardId.Count;

        _rewardPointDic.Clear();

        ArrayList consumeLvList = (ArrayList)ht["consume_levels"];
        foreach (var item in consumeLvList)
        {
            _rewardPointDic.Add((int)(double)item);
        }        
    }

    private void ParseTieredSpenderData(Hashtable ht)
    {
        if (ht == null)
            return;
        if(_isActive == false) {
            return;
        }

        // The role index picks the lower-cased role name that reward items are matched against.
        int _curRole = (int)PlayerInfoManager.Singleton.AccountProfile._curRole;

        _webPageUrl = ht["web_page"].ToString();
        _webTexName = ht["banner"].ToString();
        // This overwrites the value the state parse read from the same consume_hc field.
        _curPoint = (int)(double)ht["consume_hc"];

        ArrayList dataList = (ArrayList)ht["campaign_reward_data"];
        _rewardDataList.Clear();
        foreach (var item in dataList)
        {
            Hashtable iht = (Hashtable)item;
            TieredSpenderHcRewardData data = new TieredSpenderHcRewardData();
            data._hcSpend = (int)(double)iht["HCSpent"];

            ArrayList arrList = (ArrayList)iht["_muti_data"];
            foreach (var item2 in arrList)
            {
                Hashtable arrht = (Hashtable)item2;
                string rewardClz = arrht["itemClass"].ToString();
                string rewardRoleClz = EW_CONST.ROLE_NAMES[_curRole].ToLower();
                // Items tagged "all" go to every role and the rest only to the matching role, so a
                // tier can end up with an empty item list.
                if(rewardClz == "all" || rewardClz == rewardRoleClz) {
                    TieredSpenderHcRewardItem ritem = new TieredSpenderHcRewardItem();
                    ritem._rewardItemId = arrht["itemId"].ToString();
                    ritem._amount = (int)(double)arrht["itemCount"];
                    data._rewardItemList.Add(ritem);
                }
            }

            _rewardDataList.Add(data);
        }

        // Sorted by spend, highest first: tiers at 100, 500 and 300 become 500, 300, 100.
        _rewardDataList.Sort(CompareHcSpend);
    }

    private int CompareHcSpend(TieredSpenderHcRewardData data1, TieredSpenderHcRewardData data2) {
        return data2._hcSpend.CompareTo(data1._hcSpend);
    }

    private bool IsNeedUpdate()
    {
        // Before initialisation an update is always needed. After it, one is needed only when more
        // than 20 seconds of real time have passed since the last state parse.
        if (!_isInit)
            return true;

        double ts = Time.realtimeSinceStartup - _lastSyncRealTime;
        return ts > 20f;
    }

    public void AddLocalPushNotication() {
        int switchCfg = (int)DataManager.Instance.CurGlobalConfig.getConfig("tiered_spender_hc_switch");
        if(switchCfg <= 0) {
            return;
        }
        
        // Requires both an active campaign and a completed state sync.
        if (!_isActive || !_isInit)
            return;
        
        float diff = 0;
        DateTime pstTime = TimeUtils.GetPSTDateTime();
        TimeSpan sTime = this._endTime - pstTime;

        diff = (float)sTime.TotalSeconds;
        
        // Schedules reminders 12 and 24 hours before the end, skipping any whose moment has
        // already passed. Example: with 30 hours left, the delays are 18 and 6 hours.
        float tmpDiff = diff - 43200f;
        if (tmpDiff >= 0f)
            PluginPushNotifications.AddLocalPushNotication(tmpDiff, Localization.instance.Get("IDS_LOCAL_NOTICE_TIERD_SPENDER_HC_1"));
        
        tmpDiff = diff - 86400f;
        if (tmpDiff >= 0f)
            PluginPushNotifications.AddLocalPushNotication(tmpDiff, Localization.instance.Get("IDS_LOCAL_NOTICE_TIERD_SPENDER_HC_2"));
    }

    private void UpdateNotificationUI() {
        // Refreshes the town home HUD if its UI object exists. The change effect runs only while
        // that screen is open.
        GameObject go = UIManager.Instance.GetUI("TownHome");
        if(go != null) {
            UITownHome uiTownHome = go.GetComponent<UITownHome>();
            if(uiTownHome != null) {
                uiTownHome.RefreshTierSpenderHcUI();

                if (UIManager.Instance.IsUIOpened("TownHome"))
                    uiTownHome._tierSpenderHcHud.CheckShowChangeEff();
            }
        }
    }

    private void UpdatePanelUI()
    {
        // Only an open campaign panel is refreshed, using the current point total.
        bool opened = UIManager.Instance.IsUIOpened("TierSpenderHc");
        if (!opened)
            return;

        GameObject go = UIManager.Instance.GetUI("TierSpenderHc");
        if (go != null)
        {
            UITierSpenderHc uiTierSpenderHc = go.GetComponent<UITierSpenderHc>();
            if(uiTierSpenderHc != null)
            {
                uiTierSpenderHc.UpdateReward(_curPoint);
            }
        }
    }

    #endregion

    #region Util
    /// <summary>
    /// Returns the first threshold in list order that is above curPoint, or the largest threshold
    /// once all are reached. With [100, 300, 500], 250 gives 300 and 600 gives 500.
    /// </summary>
    public int GetCurLevelupPoint(int curPoint)
    {
        int nextPoint = 0;
        foreach (var item in _rewardPointDic)
        {
            if(curPoint < item)
            {
                nextPoint = item;
                return nextPoint;
            }
        }
        nextPoint = GetMaxLevelupPoint();
        return nextPoint;
    }

    public int GetLastLevelupPoint(int curPoint)
    {
        // Keeps the last threshold in list order that curPoint has reached and falls back to the
        // smallest when none is. With [100, 300, 500], 350 gives 300 and 50 gives 100.
        int lastPoint = 0;
        foreach (var item in _rewardPointDic)
        {
            if (curPoint >= item)
            {
                lastPoint = item;
            }
        }
        if (lastPoint == 0)
            lastPoint = GetMinLevelupPoint();

        return lastPoint;
    }

    public int GetMaxLevelupPoint()
    {
        // Returns 0 when the list is empty or holds no positive value.
        int maxPoint = 0;
        foreach (var item in _rewardPointDic)
        {
            if(item > maxPoint)
            {
                maxPoint = item;
            }
        }
        return maxPoint;
    }

    public int GetMinLevelupPoint()
    {
        // Returns Int32.MaxValue when the list is empty.
        int minPoint = Int32.MaxValue;
        foreach (var item in _rewardPointDic)
        {
            if(item < minPoint)
            {
                minPoint = item;
            }
        }
        return minPoint;
    }

    #endregion
}
