/*
 * Runs a starter daily-bonus event: it asks the game server for the current day, claim state and
 * claim history, then, while the event is active, fetches each day's reward list and refreshes the
 * town UI. Check calls share one in-flight flag, so a new request is dropped while one is pending.
 * State parsing must succeed before the gift data is requested, and only a successful gift fetch
 * marks the data as initialised. Claims go through the connection manager's handler and ACK flow.
 * The active flag is saved in PlayerPrefs so an ended event issues no requests on later launches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StarterDailyBonusManager : MonoBehaviour {
    /// <summary>
    /// Nested logger whose constructor only sets the name the shared singleton logger reports
    /// under.
    /// </summary>
    class Logger : LoggerSingleton<Logger> {
        public Logger() {
            SetLoggerName("StarterDailyBonusManager");
        }
    };
    /// <summary>
    /// One day's entry from the server's gift info: the day number, a resource id and the items
    /// paid out on that day.
    /// </summary>
    public class StarterDailyBonusData {
        public int _day;
        public string _resourceId;
        public List<StarterDailyBonusRewardItem> _rewardItemList = new List<StarterDailyBonusRewardItem>();
    }
    public class StarterDailyBonusRewardItem {
        public string _rewardItemId;
        public int _amount;
    }
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy; any later component of this type destroys
    /// itself.
    /// </summary>
    private static StarterDailyBonusManager _instance;

    /// <summary>
    /// 是否有奖励可以领取
    /// </summary>
    private bool _isBonusReady;

    /// <summary>
    /// 存储了starter bonus成长奖励的信息
    /// </summary>
    private List<StarterDailyBonusData> _bonusDataBase = new List<StarterDailyBonusData>();

    /// <summary>
    /// 当前可以领取的天数
    /// </summary>
    private int _activeDay = 0;

    /// <summary>
    /// 本地记录的服务器时间
    /// </summary>
    private double _syncRealTime;

    /// <summary>
    /// 是否正在网络请求过程中
    /// </summary>
    private bool _isRequseting;

    /// <summary>
    /// 数据是否初始化
    /// </summary>
    private bool _isInit;

    /// <summary>
    /// 是否激活
    /// </summary>
    private bool _isActive = true;

    /// <summary>
    /// 已经被领取过的天数
    /// </summary>
    private List<int> _claimDayList = new List<int>();
    /// <summary>
    /// Server time at the last successful state parse. It is paired with _syncRealTime so
    /// ServerTime can be advanced locally without new requests.
    /// </summary>
    private DateTime _lastSyncServerTime = DateTime.MinValue;
    /// <summary>
    /// Becomes true after any successful state parse and is never reset here.
    /// </summary>
    private bool _hasGetState = false;

    /// <summary>
    /// 请求服务器的时候，状态查询完成后，是否要自动打开界面
    /// </summary>
    private bool _autoOpenUI = false;

    /// <summary>
    /// 临时记录角色职业，以确认玩家在请求过程中是否发生过职业切换
    /// </summary>
    private int _curRole = -1;

    public static StarterDailyBonusManager Instance {
        get {
            return _instance;
        }
    }

    public List<StarterDailyBonusData> BonusDataBase {
        get {
            return _bonusDataBase;
        }
    }

    public bool IsBonusReady {
        get {
            return this._isBonusReady;
        }
    }

    public bool IsActive {
        get {
            return _isActive;
        }
    }

    public int ActiveDay {
        get {
            return _activeDay;
        }
    }

    public List<int> ClaimDayList {
        get {
            return _claimDayList;
        }
    }

    
    public bool HasGetState {
        get {
            return _hasGetState;
        }
    }

    /// <summary>
    /// The getter adds the real seconds elapsed since the last sync to the synced server time, e.g.
    /// synced at 10:00:00 plus 90 s of realtimeSinceStartup gives 10:01:30. The setter must record
    /// both values together, or the elapsed offset would be measured from the wrong moment.
    /// </summary>
    private DateTime ServerTime {
        get {
            return _lastSyncServerTime + TimeSpan.FromSeconds(Time.realtimeSinceStartup - _syncRealTime);
        }
        set {
            _lastSyncServerTime = value;
            _syncRealTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Destroy(this) removes only this component, not its GameObject, so the existing instance
    /// stays in place.
    /// </summary>
    void Awake() {
        if (_instance != null) {
            Destroy(this);
            return;
        }

        _instance = this;
    }

    void Start() {

    }

    void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        // When the key is absent, _isActive keeps its default of true. A stored 0 suppresses the
        // startup request entirely.
        if (PlayerPrefs.HasKey("StarterDailyBonusActive")) {
            _isActive = (PlayerPrefs.GetInt("StarterDailyBonusActive") > 0) ? true : false;
        }

        if (_isActive) {
            // A startup request that neither sets _isInit nor fetches gift data, so a later
            // CheckBonusState still goes through the full path.
            GetServerBonusStateOnly();
        }
    }

    /// <summary>
    /// 强制请求最新奖励状态，不受时间限制，带block和network
    /// </summary>
    /// <param name="isAutoOpenUI">是否自动打开UI</param>
    public void ForceCheckBonusStateWithBlock(bool isAutoOpenUI) {
        // Skips the IsNeedUpdate check, so it reaches the server even if today's data is already
        // loaded.
        if (!_isActive || _isRequseting) {
            return;
        }

        _autoOpenUI = isAutoOpenUI;
        GetServerBonusStateWithBlock();
    }

    /// <summary>
    /// 检查每日奖励状态
    /// </summary>
    /// <param name="isAutoOpenUI">是否自动打开UI</param>
    public void CheckBonusState(bool isAutoOpenUI) {
        if (!_isActive || _isRequseting) {
            return;
        }

        // Before initialisation a request is always sent. Afterwards one is sent only when the
        // server day has changed, so repeated calls on the same day do nothing.
        if (!_isInit) {
            _autoOpenUI = isAutoOpenUI;
            GetServerBonusState();
        } else {
            if (IsNeedUpdate()) {
                _autoOpenUI = isAutoOpenUI;
                GetServerBonusState();
            }
        }
    }

    /// <summary>
    /// 检查奖励状态，带block
    /// </summary>
    /// <param name="isAutoOpenUI">是否自动打开UI</param>
    public void CheckBonusStateWithBlock(bool isAutoOpenUI) {
        if (!_isActive || _isRequseting) {
            return;
        }

        if (!_isInit) {
            _autoOpenUI = isAutoOpenUI;
            GetServerBonusStateWithBlock();
        } else {
            if (IsNeedUpdate()) {
                _autoOpenUI = isAutoOpenUI;
                GetServerBonusStateWithBlock();
            }
        }
    }

    /// <summary>
    /// 判断是否需要获取最新的奖励状态
    /// </summary>
    public bool IsNeedUpdate() {
        // With no data yet, any caller is told to update.
        if (!_isInit) {
            return true;
        }

        // 用服务器时间判断，如果隔天，或者隔月，或者隔年，就请求最新数据
        if ((ServerTime - _lastSyncServerTime).Days >= 1 || ServerTime.Day != _lastSyncServerTime.Day) {
            return true;
        } else {
            return false;
        }
    }

    #region get bonus state

    /// <summary>
    /// 获取当前奖励状态，不弹出loading画面
    /// </summary>
    private void GetServerBonusStateOnly() {
        _isRequseting = true;
        RequestServerBonusStateOnly();
    }

    private void RequestServerBonusStateOnly() {
        string request = "{\"messageType\":\"starter\", \"op_type\": \"received_info\"}";

        Utils.CustomGameServerMessage(request, GameManager.Instance.CGSID, OnGetServerBonusStateOnly);
    }

    /// <summary>
    /// Unlike the other state callbacks, this one never continues to the gift request. It always
    /// clears the request flags, whether or not the call succeeded.
    /// </summary>
    private void OnGetServerBonusStateOnly(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm) {
        if (cgsmm.succeeded) {
            Hashtable responseHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            ParseBonusState(responseHT);

            PlayerPrefs.SetInt("StarterDailyBonusActive", _isActive ? 1 : 0);

            _hasGetState = true;
            // 如果已经结束，则请求bonus数据，这样生活点那边才能看到
            if (!_isActive) {
                // Once the starter event is over, the regular daily bonus is checked so its state
                // becomes available elsewhere. The UI is not opened from this startup path.
                DailyBonusManager.instance.CheckBonusState(false);
            }
        } else {
            // do nothing
        }

        _isRequseting = false;
        _autoOpenUI = false;
    }

    /// <summary>
    /// 获取bonus当前状态
    /// </summary>
    private void GetServerBonusState() {
        _isRequseting = true;
        RequestServerBonusState();
    }

    private void RequestServerBonusState() {
        string request = "{\"messageType\":\"starter\", \"op_type\": \"received_info\"}";

        Utils.CustomGameServerMessage(request, GameManager.Instance.CGSID, OnGetServerBonusState);
    }

    /// <summary>
    /// While active, the request flag stays set until OnGetServerBonusData clears it, so the state
    /// and gift requests act as one chained operation.
    /// </summary>
    private void OnGetServerBonusState(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm) {
        if (cgsmm.succeeded) {
            Hashtable responseHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            ParseBonusState(responseHT);

            PlayerPrefs.SetInt("StarterDailyBonusActive", _isActive ? 1 : 0);

            _hasGetState = true;
            // 如果活动还没结束，继续拉取数据
            if (_isActive) {
                GetBonusData();
            } else {
                // 如果已经结束，则请求bonus数据，这样生活点那边才能看到
                DailyBonusManager.instance.CheckBonusState(_autoOpenUI);
                _isRequseting = false;
                _autoOpenUI = false;
            }
        } else {
            _isRequseting = false;
            _autoOpenUI = false;
        }
    }

    /// <summary>
    /// 与网络请求block
    /// </summary>
    private void GetServerBonusStateWithBlock() {
        _isRequseting = true;
        // The request is not sent directly. It is registered with the connection manager, which
        // invokes RequestServerBonusStateWithBlock and is told the outcome through SendACK.
        ConnectManager.Instance.RegisterHandler(RequestServerBonusStateWithBlock, true);
    }

    private void RequestServerBonusStateWithBlock() {
        string request = "{\"messageType\":\"starter\", \"op_type\": \"received_info\"}";

        Utils.CustomGameServerMessage(request, GameManager.Instance.CGSID, OnGetServerBonusStateWithBlock);
    }

    private void OnGetServerBonusStateWithBlock(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm) {
        if (cgsmm.succeeded) {
            // The ACK references the same delegate that was registered, so the connection manager
            // can match it to the pending handler.
            ConnectManager.Instance.SendACK(RequestServerBonusStateWithBlock, true, string.Empty, string.Empty, string.Empty);

            Hashtable responseHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            ParseBonusState(responseHT);

            PlayerPrefs.SetInt("StarterDailyBonusActive", _isActive ? 1 : 0);

            _hasGetState = true;
            // 如果活动还没结束，继续拉取数据
            if (_isActive) {
                GetBonusData();
            } else {
                // 如果已经结束，则请求bonus数据，这样生活点那边才能看到
                DailyBonusManager.instance.CheckBonusState(_autoOpenUI);
                _isRequseting = false;
                _autoOpenUI = false;
            }
        } else {
            // With no payload, or a payload without a recognisable error code, the ACK reports
            // failure with the generic code "99999".
            if (null == cgsmm.response.payload) {
                ConnectManager.Instance.SendACK(RequestServerBonusStateWithBlock, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
            } else {
                string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
                if (string.IsNullOrEmpty(cgsErrorCode)) {
                    ConnectManager.Instance.SendACK(RequestServerBonusStateWithBlock, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
                } else {
                    // When the server returned a specific error code, the ACK is sent with true,
                    // the error is shown to the player, and the request flags are cleared.
                    ConnectManager.Instance.SendACK(RequestServerBonusStateWithBlock, true, cgsErrorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);

                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode, null);
                    _isRequseting = false;
                    _autoOpenUI = false;
                }
            }
        }
    }

    /// <summary>
    /// The JSON decoder yields numbers as double, so each numeric field is cast through double
    /// before int. A null table leaves every field unchanged.
    /// </summary>
    private void ParseBonusState(Hashtable ht) {
        if (null == ht) {
            return;
        }

        _activeDay = (int)(double)ht["current_day"];
        // Days 0 to 7 count as active. For example, current_day 7 keeps the event running, while 8
        // ends it and the flag is then saved as 0 by the callers.
        _isActive = (_activeDay < 8) ? true : false; // day是从0开始计算的
        _isBonusReady = ((double)ht["state"] > 0);
        // Assigning through the property also records the local real time, which resets the
        // elapsed offset used by ServerTime and IsNeedUpdate.
        ServerTime = TimeUtils.ConvertFromUnixTimestamp((double)ht["time"]);

        // The history is replaced, not merged, so the server's list is authoritative after each
        // sync.
        _claimDayList.Clear();
        ArrayList historyList = (ArrayList)ht["received_history"];
        foreach (var item in historyList) {
            _claimDayList.Add((int)(double)item);
        }
    }
    #endregion

    /// <summary>
    /// 获取bonus信息
    /// </summary>
    private void GetBonusData() {
        string request = "{\"messageType\":\"starter\", \"op_type\": \"gift_info\"}";

        Utils.CustomGameServerMessage(request, GameManager.Instance.CGSID, OnGetServerBonusData);
    }

    /// <summary>
    /// This is the only place _isInit becomes true. Whatever the result, it ends the chained
    /// request begun by the state callbacks.
    /// </summary>
    private void OnGetServerBonusData(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm) {
        if (cgsmm.succeeded) {
            _isInit = true;
            Hashtable responseHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            ParseBonusData(responseHT);

            // Remembers the player's current role as of this successful data load.
            _curRole = PlayerInfoManager.Singleton.AccountProfile._curRole;

            // 更新界面提示
            GameObject goTownHome = UIManager.Instance.GetUI("TownHome");
            if (null != goTownHome) {
                UITownHome clsTownHome = goTownHome.GetComponent<UITownHome>();
                if (null != clsTownHome) {
                    clsTownHome.RefreshDailyBonusTipUI();
                    // The panel is opened only if the call that started the chain asked for it,
                    // and the flag is cleared right after.
                    if (_autoOpenUI) {
                        clsTownHome.OpenDailyBonusPanel();
                    }
                }
            }
        } else {
            // do nothing and wait for retry
        }

        _isRequseting = false;

        _autoOpenUI = false;
    }

    /// <summary>
    /// Rebuilds the day table from the "info" object. A null response or a missing info field keeps
    /// the previous table.
    /// </summary>
    private void ParseBonusData(Hashtable ht) {
        if (null == ht) {
            return;
        }

        Hashtable infoHT = (Hashtable)ht["info"];
        if (null == infoHT) {
            return;
        }

        // 清除原有数据
        _bonusDataBase.Clear();

        // Hashtable enumeration order is unspecified, so _bonusDataBase is not sorted by day.
        // GetConfigData searches by _day rather than by index.
        foreach (DictionaryEntry entry in infoHT) {
            // 提取属性
            int day = 0;
            // Keys that are not numbers parse to 0 and, like any key of 0 or below, are skipped.
            int.TryParse(entry.Key.ToString(), out day);
            if (day > 0) {
                Hashtable itemList = (Hashtable)entry.Value;
                StarterDailyBonusData tempData = new StarterDailyBonusData();

                tempData._day = day;
                tempData._resourceId = (itemList["resourceId"]).ToString();
                // 获得奖励列表
                ArrayList giftList = (ArrayList)itemList["gift_list"];
                foreach (var item in giftList) {
                    Hashtable itemHT = (Hashtable)item;
                    string propId = itemHT["prop_id"].ToString();
                    // Counts arrive as doubles; a count of 3.0 becomes 3.
                    int count = (int)(double)itemHT["count"];

                    StarterDailyBonusRewardItem rewardItem = new StarterDailyBonusRewardItem();
                    rewardItem._rewardItemId = propId;
                    rewardItem._amount = count;
                    tempData._rewardItemList.Add(rewardItem);
                }

                _bonusDataBase.Add(tempData);
            }
        }
    }

    /// <summary>
    /// 获取今天是否已经领取
    /// </summary>
    /// <param name="targetDay"></param>
    public bool HasClaimed(int targetDay) {
        // 手机有不支持Linq的问题，所以改用常规方式
        foreach (int day in _claimDayList) {
            // Linear scan of the server history plus any locally added claims. Returns false for
            // an empty list.
            if (day == targetDay) {
                return true;
            }
        }

        return false;
    }

    #region bonus claim
    /// <summary>
    /// 领取每日bonus
    /// </summary>
    public void ClaimBonus() {
        // Follows the same register, request and ACK sequence as the blocking state check, with
        // ServerClaimBonus as the handler.
        _isRequseting = true;
        ConnectManager.Instance.RegisterHandler(ServerClaimBonus, true);
    }

    private void ServerClaimBonus() {
        string request = "{\"messageType\":\"starter\", \"op_type\": \"claim\"}";

        Utils.CustomGameServerMessage(request, GameManager.Instance.CGSID, OnClaimBonus);
    }

    private void OnClaimBonus(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm) {
        if (cgsmm.succeeded) {
            ConnectManager.Instance.SendACK(ServerClaimBonus, true, string.Empty, string.Empty, string.Empty);

            Hashtable responseHT = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());

            if (responseHT["sc_current"] != null) {
                // The gain is the server's new balance minus the local profile balance read before
                // ParseCommonReward runs. For example, 1500 on the server against 1200 locally
                // tracks 300.
                int sc_current = (int)(double)responseHT["sc_current"];
                int sc_gain = sc_current - PlayerInfoManager.Singleton.AccountProfile.SoftCurrency;
                if (AndroidAchievementsManager.Instance) {
                    AndroidAchievementsManager.Instance.UpdateCoinsAchievements(sc_gain);
                }
                KontagentManager.Instance.TrackECO("SC_SOURCE", null, "DailyRewards", sc_gain, null);
            }

            if (responseHT["hc_current"] != null) {
                int hc_current = (int)(double)responseHT["hc_current"];
                int hc_gain = hc_current - PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
                KontagentManager.Instance.TrackECO("HC_SOURCE", null, "DailyRewards", hc_gain, null);
            }


            // Reports the day being claimed, which is still the day from the last state sync.
            KontagentManager.Instance.TrackStarterBonus(_activeDay);

            // 更新奖励到本地数据
            GameManager.Instance.ParseCommonReward(responseHT, true, "loginBonus");

            // Marks today as claimed locally without a new state request, so HasClaimed and
            // IsBonusReady reflect the claim immediately.
            _isBonusReady = false;
            _claimDayList.Add(_activeDay);

            // 刷新界面
            GameObject goStarterDailyBonus = UIManager.Instance.GetUI("StarterDailyBonus");
            if (null != goStarterDailyBonus) {
                UIStarterDailyBonus clsStarterDailyBonus = goStarterDailyBonus.GetComponent<UIStarterDailyBonus>();
                if (null != clsStarterDailyBonus) {
                    clsStarterDailyBonus.RefreshPackState();
                }
            }
        } else {
            if (null == cgsmm.response.payload) {
                ConnectManager.Instance.SendACK(ServerClaimBonus, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
                // This early return skips the flag reset at the end of the method.
                return;
            } else {
                string cgsErrorCode = Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
                if (string.IsNullOrEmpty(cgsErrorCode)) {
                    ConnectManager.Instance.SendACK(ServerClaimBonus, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
                } else {
                    // A recognised server error code is acknowledged with true and shown in a
                    // message box. The flag reset below still runs.
                    ConnectManager.Instance.SendACK(ServerClaimBonus, true, cgsErrorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(cgsErrorCode, null);
                }
            }
        }

        _isRequseting = false;
    }
    #endregion

    #region 配置查询

    /// <summary>
    /// 获取每一天的数据信息
    /// </summary>
    public StarterDailyBonusData GetConfigData(int day) {
        // Returns null when no entry has that day, including before any gift data has loaded.
        foreach (StarterDailyBonusData data in _bonusDataBase) {
            if (data._day == day) {
                return data;
            }
        }

        return null;
    }

    private float GetExpireTimeSecond() {
        float fExpireTimeSecond = 0f;
        DateTime curTime = ServerTime;
        // The end of the current server day, built with a UTC kind. For example, ServerTime
        // 22:00:00 gives 23:59:59 and 7199 seconds.
        DateTime todayEnd = new DateTime(curTime.Year, curTime.Month, curTime.Day, 23, 59, 59, DateTimeKind.Utc);
        fExpireTimeSecond = (float)(todayEnd - curTime).TotalSeconds;
        return fExpireTimeSecond;
    }

    #endregion

    /// <summary>
    /// 添加本地通知
    /// </summary>
    public void AddLocalPushNotication() {
        // 只有在开启活动的情况下才推送通知
        int state = (int)DataManager.Instance.CurGlobalConfig.getConfig("starter_daily_switch");
        // Nothing is scheduled unless the event is active, gift data is loaded and the global
        // config switch is above zero.
        if (false == _isActive || false == _isInit || state <= 0) {
            return;
        }

        float fExpireTimeSecond = GetExpireTimeSecond();
        if (_isBonusReady) {
            // 有可领取的bonus就添加2条推送
            int expireSecond = (int)DataManager.Instance.CurGlobalConfig.getConfig("starter_bonus_expire_second");
            // Schedules the expiry warning expireSecond before the day ends. For example, 7199 -
            // 3600 gives 3599 seconds, while a negative result means the warning time has already
            // passed and no notice is set.
            float fExpireTimeBefore = fExpireTimeSecond - expireSecond;
            if (fExpireTimeBefore > 0f) {
                PluginPushNotifications.AddLocalPushNotication(fExpireTimeBefore, Localization.instance.Get("IDS_LOCAL_NOTICE_PACK_EXPIRED"));
            }
            // The day-end "available" notice is scheduled only while the current day index is
            // below the number of loaded day entries. For example, day 6 with 7 entries schedules
            // it.
            if (_activeDay < _bonusDataBase.Count) {
                PluginPushNotifications.AddLocalPushNotication(fExpireTimeSecond, Localization.instance.Get("IDS_LOCAL_NOTICE_PACK_AVAILABLE"));
            }
        } else {
            // When no reward is ready, only the day-end "available" notice is considered, under
            // the same index check.
            if (_activeDay < _bonusDataBase.Count) {
                PluginPushNotifications.AddLocalPushNotication(fExpireTimeSecond, Localization.instance.Get("IDS_LOCAL_NOTICE_PACK_AVAILABLE"));
            }
        }
    }
}
