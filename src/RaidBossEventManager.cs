/*
 * Keeps the client-side state of a raid boss event and drives its server exchanges: event status,
 * event details, the boss list, a leaderboard page, and the start and end of a boss battle. Each
 * exchange follows one pattern: a public Request, Enter or Finish method registers a Do* method
 * with ConnectManager, the Do* method sends a JSON payload (a CGS message, or a Gluon leaderboard
 * call), and an OnResponse* handler acknowledges the result to ConnectManager, fills eventInfo,
 * dictBossInfo or dictPlayerInfo, and notifies subscribers. RegisterEvent routes subscribers
 * either to private events or to the end and update callbacks of the three timers in eventInfo,
 * and Update advances those timers each frame. The battle members depend on each other:
 * DoFinishRaidBossBattle signs with the token stored by a successful enter response, and
 * UpdateBattleTimer relies on StartTimer having seeded its clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor;
using zenmetor.Telbeto;

//------------------------------------------------------------------------
// RaidBossEventManager implement:
//------------------------------------------------------------------------
//   RaidBossEventManager data structure:
//     - eventInfo       : RaidBossEventInfo object
//                         it stores the current event information from
//                         CGS data request API
//
//     - dictBossInfo    : Dictionary<string, RaidBossInfo>
//                         it stores all bosses in the current event, bosses
//                         are shown in event's boss selection screen.
//
//     - dictPlayerInfo  : Dictionary<string, RaidBossPlayerInfo>  
//                         it stores all interested players' information 
//                         from LB data request API
//------------------------------------------------------------------------

public class RaidBossEventManager : MonoBehaviour
{
    /// <summary>
    /// Callback type for the battle enter and finish exchanges; it receives true when the server
    /// accepted the request (and, for enter, the equipment and skill check passed) and false on the
    /// failure paths that report one.
    /// </summary>
    public delegate void OnCGSFinishedDelegate(bool isSuccessed);
    public delegate void OnCGSMsgDelegate(CustomGameServerMessageMessage cgsmm);

    public RaidBossEventInfo                        eventInfo = new RaidBossEventInfo();
    public Dictionary<string, RaidBossInfo>         dictBossInfo = new Dictionary<string, RaidBossInfo>();
    public Dictionary<string, RaidBossPlayerInfo>   dictPlayerInfo = new Dictionary<string, RaidBossPlayerInfo>();


    /// <summary>
    /// Default rank range for RequestLeaderBoardInfo, giving ranks 1 through 10 when the caller
    /// passes no arguments.
    /// </summary>
    private const long                              defaultLBStartIndex = 1;
    private const long                              defaultLBEndIndex = 10;

    private static RaidBossEventManager             instance;

    /// <summary>
    /// Raised by the OnResponse handlers after their data is stored; subscribers attach through
    /// RegisterEvent, and ResetEvents clears all four.
    /// </summary>
    private event System.Action                     eventOnEventStateUpdated;
    private event System.Action                     eventOnEventInfoUpdated;
    private event System.Action                     eventOnBossInfoUpdated;
    private event System.Action                     eventOnLeaderBoardUpdated;

    public string[]                                 bundleGroupNames;
    public string                                   npcIconAssetPath;
    public string                                   sceneIconAssetPath;

    /// <summary>
    /// Rank range stored by RequestLeaderBoardInfo and read only when DoRequestLeaderBoardInfo
    /// runs, so a second call made before that handler runs replaces the range of the first.
    /// </summary>
    private long                                    LBStartIndex;       
    private long                                    LBEndIndex;
    private long                                    leaderBoardEntriesCount;
    /// <summary>
    /// Set by CGSRequestStartFight to drop repeated start calls; cleared by StartTimer or by a
    /// failed enter response, so it stays set while the level loads and the enter request is
    /// pending.
    /// </summary>
    private bool                                    requestingBattle;

    /// <summary>
    /// Battle clock state: timeElapsed accumulates real seconds since StartTimer, and lastTime
    /// holds the realtimeSinceStartup reading of the previous tick.
    /// </summary>
    private float                                   timeElapsed;
    private float                                   lastTime;

    /// <summary>
    /// Set through the write-only OnEnterRaidBossBattleCGS and OnFinishRaidBossBattleCGS properties
    /// and invoked by the enter and finish response handlers.
    /// </summary>
    private OnCGSFinishedDelegate                   OnEnterRaidBossBattleCGSFunc;
    private OnCGSFinishedDelegate                   OnFinishRaidBossBattleCGSFunc;

    /// <summary>
    /// Refers to whichever instance ran Awake last; it is null before Awake and after OnDestroy, so
    /// callers need to check it.
    /// </summary>
    public static RaidBossEventManager Instance { get { return instance; } }

    /// <summary>
    /// True only when every group in bundleGroupNames is downloaded, and an empty array gives true.
    /// The &amp;= keeps calling CheckDownloadByWorld for each remaining group even after one
    /// returns false, and a null array throws in the foreach.
    /// </summary>
    public bool                                     BundleGroupReady
    {
        get
        {
            bool bReady = true;
            foreach (string groupName in bundleGroupNames)
            {
                bReady &= LevelManager.Singleton.CheckDownloadByWorld(groupName);
            }
            return bReady;
        }
    }
    /// <summary>
    /// Reads the unlock level name from the global config under the key as spelled, converts it to
    /// a string and asks LevelManager whether that level has been finished.
    /// </summary>
    public bool                                     LevelUnlocked
    {
        get
        {
            string UnlockLevel = Convert.ToString(DataManager.Instance.CurGlobalConfig.getConfig("unclock_raid_boss_battle_level"));
            return LevelManager.Singleton.CheckLevelFinished(UnlockLevel);
        }
    }
    /// <summary>
    /// Because &amp;&amp; short-circuits, the bundle download check runs only once the unlock level
    /// is finished.
    /// </summary>
    public bool UIUnlocked
    {
        get
        {
            return LevelUnlocked && BundleGroupReady;
        }
    }
    /// <summary>
    /// Filled from the current_event flag of the get_status response.
    /// </summary>
    public bool townUIHasCurActiveEvent
    {
        get;
        set;
    }
    public bool EnterMainFromTownUI
    {
        get;
        set;
    }
    public bool                                     ShowingMsgBoxEventEnd
    {
        get;
        set;
    }



    private void FakeEventState()
    {
    }

    private void FakeEventInfo()
    {
    }
    private void FakeBreakTime()
    {
    }

    private void FakeCDInfo()
    {
    }
    private void FakeLeaderBoardInfo()
    {
    }
    private void FakeBossInfo()
    {
    }
    private void FakeBuffData()
    {
    }

    //--------------------------------------------------------------------
    //Event turn ON/OFF interface:
    //--------------------------------------------------------------------
    private void InitEvents()
    {
    }

    /// <summary>
    /// Removes every delegate RegisterEvent could have attached, both the four private events and
    /// the end and update callbacks on the event, break and CD timers.
    /// </summary>
    private void ResetEvents()
    {
        eventOnEventStateUpdated = null;
        eventOnEventInfoUpdated = null;
        eventOnBossInfoUpdated = null;
        eventOnLeaderBoardUpdated = null;

        eventInfo.eventTimer.CallbackEnd = null;
        eventInfo.breakTimer.CallbackEnd = null;
        eventInfo.CDTimer.CallbackEnd = null;

        eventInfo.eventTimer.CallbackUpdate = null;
        eventInfo.breakTimer.CallbackUpdate = null;
        eventInfo.CDTimer.CallbackUpdate = null;
    }

    /// <summary>
    /// Routes a callback by type: the first four types go to this class's private events, the three
    /// *_END types to CallbackEnd of the event, break and CD timers, and the three
    /// *TIMELEFT_UPDATED types to their CallbackUpdate. Any other value is ignored, and a delegate
    /// added twice is invoked twice.
    /// </summary>
    public void RegisterEvent(RAIDBOSS_EVENTTYPE type, System.Action callback)
    {
        if (type == RAIDBOSS_EVENTTYPE.EVENTSTATE_UPDATED)
        {
            eventOnEventStateUpdated += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED)
        {
            eventOnEventInfoUpdated += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED)
        {
            eventOnBossInfoUpdated += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.LEADERBOARD_UPDATED)
        {
            eventOnLeaderBoardUpdated += callback;
        }
        //--------------------------------------------------------------------------
        else if (type == RAIDBOSS_EVENTTYPE.EVENT_END)
        {
            this.eventInfo.eventTimer.CallbackEnd += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.BREAK_END)
        {
            this.eventInfo.breakTimer.CallbackEnd += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.CD_END)
        {
            this.eventInfo.CDTimer.CallbackEnd += callback;
        }        
        //--------------------------------------------------------------------------
        else if (type == RAIDBOSS_EVENTTYPE.EVENTTIMELEFT_UPDATED)
        {
            this.eventInfo.eventTimer.CallbackUpdate += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.BREAKTIMELEFT_UPDATED)
        {
            this.eventInfo.breakTimer.CallbackUpdate += callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.CDTIMELEFT_UPDATED)
        {
            this.eventInfo.CDTimer.CallbackUpdate += callback;
        }
    }

    /// <summary>
    /// Mirror of RegisterEvent; removal only takes effect for the same delegate under the same
    /// type, and removing one that was never added does nothing.
    /// </summary>
    public void DeregisterEvent(RAIDBOSS_EVENTTYPE type, System.Action callback)
    {
        if (type == RAIDBOSS_EVENTTYPE.EVENTSTATE_UPDATED)
        {
            eventOnEventStateUpdated -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED)
        {
            eventOnEventInfoUpdated -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED)
        {
            eventOnBossInfoUpdated -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.LEADERBOARD_UPDATED)
        {
            eventOnLeaderBoardUpdated -= callback;
        }
        //--------------------------------------------------------------------------
        else if (type == RAIDBOSS_EVENTTYPE.EVENT_END)
        {
            this.eventInfo.eventTimer.CallbackEnd -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.BREAK_END)
        {
            this.eventInfo.breakTimer.CallbackEnd -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.CD_END)
        {
            this.eventInfo.CDTimer.CallbackEnd -= callback;
        }        
        //--------------------------------------------------------------------------
        else if (type == RAIDBOSS_EVENTTYPE.EVENTTIMELEFT_UPDATED)
        {
            this.eventInfo.eventTimer.CallbackUpdate -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.BREAKTIMELEFT_UPDATED)
        {
            this.eventInfo.breakTimer.CallbackUpdate -= callback;
        }
        else if (type == RAIDBOSS_EVENTTYPE.CDTIMELEFT_UPDATED)
        {
            this.eventInfo.CDTimer.CallbackUpdate -= callback;
        }
    }

    //--------------------------------------------------------------------
    //RaidBossModule Initailize:
    //--------------------------------------------------------------------   
    void Awake()
    {
        instance = this;
        InitEvents();        
    }

    void OnDestroy()
    {
        ResetEvents();
        instance = null;
    }    
    
	// Use this for initialization
	void Start () 
    {
	}


    void Update()
    {
        UpdateTimer();
    }

    //---------------------------------------------------
    //Event Timer logic :
    //---------------------------------------------------
    private void UpdateTimer()
    {
        // The three timers are left untouched while GluonManager has no instance.
        if (GluonManager.Instance == null)
        {
            return;
        }

        eventInfo.eventTimer.UpdateTimer();
        eventInfo.breakTimer.UpdateTimer();
        eventInfo.CDTimer.UpdateTimer();
    }

    //----------------------------------------------------
    //TOWN :
    //----------------------------------------------------
    private void OnResponseCommon(CustomGameServerMessageMessage cgsmm, ConnectManager.sourceAPIDelegate dlgt)
    {        
        // Every CGS response handler calls this first, so ConnectManager gets the acknowledgement
        // for the Do* method that sent the request before any payload is parsed. On success the
        // ack carries true and empty strings.
        if (cgsmm.succeeded)
        {
            ConnectManager.Instance.SendACK(dlgt, true, string.Empty, string.Empty, string.Empty);
        }
        else
        {
            // Without a payload no error code can be read. A non-empty code counts as a detailed
            // error: the ack carries true and that code, and an error box is shown. An empty code
            // sends false with a fixed fallback code and no box. On failure the second ack
            // argument therefore tells whether a server error code was found.
            string errorcode = (cgsmm.response.payload == null) ? null : Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
            bool detailError = !String.IsNullOrEmpty(errorcode);
            ConnectManager.Instance.SendACK(dlgt, detailError, (detailError ? errorcode : "99999"), cgsmm.response.errorType.ToString(), cgsmm.response.description);
            if (detailError)
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorcode, OnErrorMsgOKClicked);
            }

            // Any failed CGS response clears ReturnFromRaidBoss, whichever request it belonged to.
            if (ReturnFromRaidBoss)
            {
                ReturnFromRaidBoss = false;
            }
        }
    }

    /// <summary>
    /// Only the OK button acts. In town, the raid boss main screen is closed if open, otherwise the
    /// boss selection screen, and the town home UI opens in either case. During a battle or its end
    /// screen, the game is unpaused and the level is exited.
    /// </summary>
    private void OnErrorMsgOKClicked(ID_BUTTON btn)
    {
        if (btn == ID_BUTTON.ID_OK)
        {
            if (GameManager.Instance.CurrentStep == GameManager.EW_GAME_STEPS.GAME_TOWN)
            {
                if (UIManager.Instance.IsUIOpened("UIRaidBossMain"))
                {
                    UIManager.Instance.CloseUI("UIRaidBossMain");
                }
                else if (UIManager.Instance.IsUIOpened("UISelectBoss"))
                {
                    UIManager.Instance.CloseUI("UISelectBoss");
                }

                UIManager.Instance.OpenUI("TownHome", null);
            }
            else if (GameManager.Instance.CurrentStep == GameManager.EW_GAME_STEPS.GAME_BATTLE_END ||
                GameManager.Instance.CurrentStep == GameManager.EW_GAME_STEPS.GAME_BATTLE)
            {
                GameManager.Instance.GamePaused = false;
                LevelManager.Singleton.ExitLevel();
            }
        }
    }

    //---------------------------------------------------
    //TOWN: Entry State
    //---------------------------------------------------
    public void RequestEventState()
    {
        // Passing the Do* method itself lets OnResponseCommon acknowledge that same handler later.
        ConnectManager.Instance.RegisterHandler(DoRequestEventState, false);
    }
    private void DoRequestEventState()
    {
        string payload = "{\"messageType\":\"raidboss\", \"op_type\": \"get_status\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnResponseEventState);
    }

    /// <summary>
    /// Stores the active-event flag and the cooldown timer. The CD timer runs from now to cd_time,
    /// or ends at DateTime.MinValue when cd_time is absent or null.
    /// </summary>
    private void OnResponseEventState(CustomGameServerMessageMessage cgsmm)
    {
        OnResponseCommon(cgsmm, DoRequestEventState);
        if (cgsmm.succeeded)
        {
            // Decoded JSON numbers arrive boxed as double, which is why this class unboxes them as
            // (double) before narrowing. A payload that does not decode to a Hashtable ends the
            // handler without notifying anyone.
            Hashtable MsgHash = Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString()) as Hashtable;
            if (MsgHash == null)
            {
                return;
            }

            // Unboxing to bool throws if current_event is missing or is not a boolean.
            this.townUIHasCurActiveEvent = (bool)MsgHash["current_event"];
            
            this.eventInfo.CDTimer.StartTime = TimeUtils.GetPSTDateTime();            
            this.eventInfo.CDTimer.EndTime = (MsgHash["cd_time"] != null) ? TimeUtils.ConvertFromUnixTimestamp((double)MsgHash["cd_time"]) : DateTime.MinValue;

            FakeEventState();

            this.eventInfo.CDTimer.Init();
            // Marks the event details stale after a status refresh; only the event info response
            // gates its notification on dataValid.
            this.eventInfo.dataValid = false;

            if (this.eventOnEventStateUpdated != null)
            {
                this.eventOnEventStateUpdated();
            }
        }
    }

    //---------------------------------------------------
    //TOWN: Get Event Info
    //---------------------------------------------------
    public void RequestEventInfo()
    {
        ConnectManager.Instance.RegisterHandler(DoRequestEventInfo, false);
    }
    private void DoRequestEventInfo()
    {
        string payload = "{\"messageType\":\"raidboss\", \"op_type\": \"enter\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnResponseEventInfo);
    }
    /// <summary>
    /// Handles the enter op: stores id, name, leaderboard name, rank and soulshard count, sets the
    /// event timer from the starttime and endtime Unix stamps, and sets the break timer from now
    /// until next_event_start_time, where 0 gives DateTime.MinValue.
    /// </summary>
    private void OnResponseEventInfo(CustomGameServerMessageMessage cgsmm)
    {
        OnResponseCommon(cgsmm, DoRequestEventInfo);
        if (cgsmm.succeeded)
        {
            Hashtable MsgHash = Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString()) as Hashtable;
            if (MsgHash == null)
            {
                return;
            }

            this.eventInfo.ID = MsgHash["id"].ToString();            
            
            this.eventInfo.eventTimer.StartTime = TimeUtils.ConvertFromUnixTimestamp((double)MsgHash["starttime"]);
            this.eventInfo.eventTimer.EndTime = TimeUtils.ConvertFromUnixTimestamp((double)MsgHash["endtime"]);

            this.eventInfo.name = MsgHash["event_name"].ToString();
            this.eventInfo.lbName = MsgHash["lb_name"].ToString();
            // (long)(double) first unboxes the stored double and then truncates it, so 12.0
            // becomes 12.
            this.eventInfo.myRank = (long)(double)MsgHash["my_rank"];
            this.eventInfo.mySS = (int)(double)MsgHash["soulshard"];
            
            this.eventInfo.breakTimer.StartTime = TimeUtils.GetPSTDateTime();
            this.eventInfo.breakTimer.EndTime = ((double)MsgHash["next_event_start_time"] != 0) ? TimeUtils.ConvertFromUnixTimestamp((double)MsgHash["next_event_start_time"]) : DateTime.MinValue;

            // progress is a pair of defeated and total counts; a list of any other length leaves
            // the previous counts in place. The boss list response reads the same pair.
            ArrayList wavesCounts = (ArrayList)MsgHash["progress"];
            if (wavesCounts != null && wavesCounts.Count == 2)
            {
                this.eventInfo.defeatBossCount = (int)(double)wavesCounts[0];
                this.eventInfo.totalBossCount = (int)(double)wavesCounts[1];
            }
            
            FakeEventInfo();
            FakeBreakTime();
            
            // Init runs after all timer bounds are set, so the IsActive and dataValid checks below
            // see the new values.
            this.eventInfo.Init();
                       
            // Config sanity check: while the event runs, the next event must not start before this
            // one ends. It only logs, and the data is still used.
            if (this.eventInfo.IsActive && this.eventInfo.breakTimer.EndTime < this.eventInfo.eventTimer.EndTime)
            {
                Debug.LogError("FATAL: event is active now but the next event start time is earlier than current event end time. CHECK EVENT CONFIG");
            }

            // Subscribers hear about new event info only when dataValid is true after Init.
            if ((this.eventInfo.dataValid) && (this.eventOnEventInfoUpdated != null))
            {
                this.eventOnEventInfoUpdated();
            }
        }
    }

    //-----------------------------------------------
    // TOWN: LeaderBoard Info
    //-----------------------------------------------    
    private void OnEntryAdded(SetLeaderboardEntryMessage msg)
    {
        print(msg.succeeded + msg.response.StatusToString());
    }

    /// <summary>
    /// Lets other code raise the leaderboard notification without sending a new request.
    /// </summary>
    public void InvokeEventLeaderBoardUpdated()
    {
        if (this.eventOnLeaderBoardUpdated != null)
        {
            this.eventOnLeaderBoardUpdated();
        }
    }

    /// <summary>
    /// Only stores the range and queues the request; with no arguments it asks for ranks 1 to 10.
    /// </summary>
    public void RequestLeaderBoardInfo(long startIndex = defaultLBStartIndex, long endIndex = defaultLBEndIndex)
    {        
        LBStartIndex = startIndex;
        LBEndIndex = endIndex;

        ConnectManager.Instance.RegisterHandler(DoRequestLeaderBoardInfo, false);        
    }
    private void DoRequestLeaderBoardInfo()
    {
        // Queries the leaderboard named by eventInfo.lbName, so an event info response must have
        // filled that name first.
        Gluon.Instance.GetLeaderboardEntriesByRankRange(eventInfo.lbName, LBStartIndex, LBEndIndex, EntityType.PLAYER, OnResponseLeaderBoardInfo);    
    }
    private void OnResponseLeaderBoardInfo(GetLeaderboardEntriesByRankRangeMessage lbMsg)
    {
        //Don't retry this API if it fails
        ConnectManager.Instance.SendACK(DoRequestLeaderBoardInfo, lbMsg.succeeded, string.Empty, string.Empty, string.Empty);

        if (lbMsg.succeeded)
        {
            // The dictionary is replaced, not merged, so players outside the requested range
            // disappear. Keys are owner ids, so a repeated owner keeps its last entry. Rank and
            // value are truncated to int.
            dictPlayerInfo.Clear();

            this.leaderBoardEntriesCount = lbMsg.response.totalEntries;
            foreach (RankedLeaderboardEntry entry in lbMsg.response.entries)
            {
                dictPlayerInfo[entry.ownerId] = new RaidBossPlayerInfo(entry.ownerId, entry.extraInfo, (int)entry.entryValueRank, (int)entry.value);
            }

            FakeLeaderBoardInfo();
            if (this.eventOnLeaderBoardUpdated != null)
            {
                this.eventOnLeaderBoardUpdated();
            }
        }
    }

    //---------------------------------------------------
    //TOWN: Boss List from CGS
    //---------------------------------------------------
    public void RequestBossInfo()
    {
        ConnectManager.Instance.RegisterHandler(DoRequestBossInfo, false);
    }

    private void DoRequestBossInfo()
    {
        string payload = "{\"messageType\":\"raidboss\", \"op_type\": \"get_waves_data\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnResponseBossInfo);
    }

    /// <summary>
    /// Rebuilds dictBossInfo and the CD, rank and price fields from get_waves_data. dictBossInfo is
    /// cleared only when a waves list exists, so a response without one keeps the previous bosses
    /// but still reinitialises the CD timer and notifies subscribers.
    /// </summary>
    private void OnResponseBossInfo(CustomGameServerMessageMessage cgsmm)
    {
        OnResponseCommon(cgsmm, DoRequestBossInfo);
        if (cgsmm.succeeded)
        {
            Hashtable MsgHash = Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString()) as Hashtable;
            if (MsgHash == null)
            {
                return;
            }
            
            // Each wave is a 10-element list: id, boss icon file, scene icon file, recommended
            // gear score, reward, level id, min and max player level, time limit and count. Lists
            // of any other length are skipped, and icon paths are the configured asset prefixes
            // plus these file names.
            ArrayList RaidBossList = (ArrayList)MsgHash["waves"];
            if (RaidBossList != null)
            {
                this.dictBossInfo.Clear();
                List<RaidBossInfo> RaidBosses = new List<RaidBossInfo>();
                foreach (ArrayList bossAttrs in RaidBossList)
                {
                    if (bossAttrs.Count == 10)
                    {
                        RaidBossInfo bi = new RaidBossInfo();
                        bi.ID = bossAttrs[0].ToString();
                        // The display name comes from local data looked up by the boss id, not
                        // from the response.
                        bi.name = DataManager.Instance.CurAcDataList.Find(bi.ID)._nameIds;
                        bi.bossTxtrPath = this.npcIconAssetPath + bossAttrs[1].ToString();
                        bi.sceneTxtrPath = this.sceneIconAssetPath + bossAttrs[2].ToString();
                        bi.recommendGS = (int)(double)bossAttrs[3];
                        bi.rewardAmount = (int)(double)bossAttrs[4];
                        bi.levelID = bossAttrs[5].ToString();
                        bi.minLevel = (int)(double)bossAttrs[6];
                        bi.maxLevel = (int)(double)bossAttrs[7];
                        bi.timeLimit = (float)(double)bossAttrs[8];
                        bi.count = (int)(double)bossAttrs[9];
                        RaidBosses.Add(bi);
                    }
                }
                // The first boss, in server order, whose level range includes the player's current
                // level is flagged recommended and added first. Removing it from the list inside
                // the foreach works only because the loop breaks at once; without the break the
                // next iteration would throw. Example: at level 25 with ranges 1-20, 21-30 and
                // 21-40, only the 21-30 boss is flagged.
                foreach (RaidBossInfo bi in RaidBosses)
                {
                    if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel >= bi.minLevel &&
                        PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel <= bi.maxLevel)
                    {
                        bi.lvRcmmd = true;

                        this.dictBossInfo.Add(bi.ID, bi);
                        RaidBosses.Remove(bi);
                        break;
                    }
                }
                // The remaining bosses are sorted by ascending recommendGS and added after the
                // recommended one. List.Sort is not stable, so bosses with equal scores may lose
                // their server order. Add throws if two bosses share an id.
                RaidBosses.Sort(delegate(RaidBossInfo a, RaidBossInfo b)
                {
                    if (a.recommendGS > b.recommendGS)
                        return 1;
                    if (a.recommendGS == b.recommendGS)
                        return 0;
                    return -1;
                });
                foreach (RaidBossInfo bi in RaidBosses)
                {
                    this.dictBossInfo.Add(bi.ID, bi);
                }

                ArrayList wavesCounts = (ArrayList)MsgHash["progress"];
                if (wavesCounts != null && wavesCounts.Count == 2)
                {
                    this.eventInfo.defeatBossCount = (int)(double)wavesCounts[0];
                    this.eventInfo.totalBossCount = (int)(double)wavesCounts[1];
                }

                this.eventInfo.CDTimer.StartTime = TimeUtils.GetPSTDateTime();
                // Here a cd_time of 0 means no cooldown and becomes DateTime.MinValue. Unlike in
                // get_status, the key must be present, because unboxing null throws.
                this.eventInfo.CDTimer.EndTime = (double)MsgHash["cd_time"] == 0 ? DateTime.MinValue : TimeUtils.ConvertFromUnixTimestamp((double)MsgHash["cd_time"]);
                this.eventInfo.myRank = (long)(double)MsgHash["my_rank"];
                
                // These prices are reported to analytics when a battle starts with the matching
                // purchase.
                this.eventInfo.CDCost = (int) (double)MsgHash["cd_price"];
                this.eventInfo.buffCost = (int)(double)MsgHash["buff_price"];
                this.eventInfo.buffBonus = (float)(double)MsgHash["display_buff"];
            }                        

            FakeBossInfo();
            FakeCDInfo();
            // Init runs even when no waves came back, restarting the cooldown timer with whatever
            // bounds it already holds.
            this.eventInfo.CDTimer.Init();

            if (this.eventOnBossInfoUpdated != null)
            {
                this.eventOnBossInfoUpdated();
            }
        }
    }

    //---------------------------------------------------
    //BATTLE: raidboss battle controlers
    //---------------------------------------------------    
    public RaidBossBuffData                         BuffData
    { get; set; }

    /// <summary>
    /// Result passed to the last FinishRaidBossBattle call; it decides the pass flag, the signature
    /// digit and which analytics event is sent.
    /// </summary>
    public bool                                     BattleWin
    { get; set; }
    
    /// <summary>
    /// Boss chosen in CGSRequestStartFight; it is sent in the start request, included in the finish
    /// signature and used to look up the attempt count.
    /// </summary>
    public string                                   SelectedBossID
    { get; set; }
    
    public bool                                     UseBuff
    { get; set; }
    
    public bool                                     BuyClearCD
    { get; set; }
    
    public RAIDBOSS_FAILREASON                      FailReason
    { get; set; }
    
    public int                                      OldSoulshard //stores soulshard before a raidboss battle
    { get; set; }
    
    /// <summary>
    /// Set to true by CGSRequestStartFight; nothing in this class sets it back to false.
    /// </summary>
    public bool                                     IsRaidBoss
    { get; set; }
    
    public bool                                     ReturnFromRaidBoss
    { get; set; }
    
    public bool                                     TimerCounting
    { get; set; }
    
    public float                                    TimeLimit
    { get; set; }

    /// <summary>
    /// Whole seconds left, truncated: with TimeLimit 90 and 30.7 s elapsed it gives (int)59.3 = 59.
    /// </summary>
    public int                                      RemainingTime
    {
        get
        {
            return (int)(TimeLimit - timeElapsed);
        }
    }

    public GameObject                               MsgBoxQuit
    { get; set; }

    private bool                                    finishReceived;

    /// <summary>
    /// Advances the clock by the real time since the previous call. Time.realtimeSinceStartup is
    /// not scaled by Time.timeScale, so slowing or stopping timeScale does not slow this clock.
    /// Once the limit is reached, counting stops, and a timeout is reported only if the level has
    /// not already been finished.
    /// </summary>
    public void UpdateBattleTimer()
    {
        if (TimerCounting)
        {
            timeElapsed += Time.realtimeSinceStartup - lastTime;
            if (timeElapsed >= TimeLimit)
            {
                TimerCounting = false;
                if (!LevelManager.Singleton.LevelFinishFlag)
                {
                    FailReason = RAIDBOSS_FAILREASON.TIMEOUT;
                    BattleSummary.Instance.OnRaidBossTimeOut();
                }
            }
            // lastTime is refreshed only while counting, which is why StartTimer seeds it before
            // turning counting on; otherwise the first tick would add all the time since the
            // previous battle.
            lastTime = Time.realtimeSinceStartup;
        }
    }
    
    /// <summary>
    /// Resets everything a new battle needs: clears the start guard, zeroes the clock, clears the
    /// fail reason and quit box, and re-enables FinishRaidBossBattle by clearing finishReceived.
    /// </summary>
    public void StartTimer()
    {
        requestingBattle = false;
        timeElapsed = 0.0f;
        lastTime = Time.realtimeSinceStartup;
        TimerCounting = true;
        
        FailReason = RAIDBOSS_FAILREASON.NONE;
        MsgBoxQuit = null;
        finishReceived = false;
    }

    public OnCGSFinishedDelegate                    OnEnterRaidBossBattleCGS
    { set { OnEnterRaidBossBattleCGSFunc = value; } }

    public OnCGSFinishedDelegate                    OnFinishRaidBossBattleCGS
    { set { OnFinishRaidBossBattleCGSFunc = value; } }

    //----------------------------------------
    // For lag protection when request battle
    //----------------------------------------
    public void CGSRequestStartFight(string bossID, bool buff, bool buyClearCD)
    {
        if (requestingBattle)
        {
            return;
        }

        requestingBattle = true;
        IsRaidBoss = true;
        SelectedBossID = bossID;
        UseBuff = buff;
        BuyClearCD = buyClearCD;

        // This call only loads the level chosen on the world map; the selection stored above is
        // what DoEnterRaidBossBattle later sends.
        LevelManager.Singleton.LoadLevelWithRandomConfig(WorldMapController.LevelName, WorldMapController.DifficultyLevel);
    }

    //----------------------------------------
    // Start raid boss fight request
    //----------------------------------------
    public void EnterRaidBossBattle()
    {
        ConnectManager.Instance.RegisterHandler(DoEnterRaidBossBattle, false);
    }
    private void DoEnterRaidBossBattle()
    {
        // Only the inner data table is passed through DesEncrypt and placed under data, while
        // messageType and op_type stay readable. The flags are sent as the strings 1 and 0.
        Hashtable RequestHash = new Hashtable();
        Hashtable DataHash = new Hashtable();
        DataHash.Add("boss_id", SelectedBossID);
        DataHash.Add("buff", UseBuff ? "1" : "0");
        DataHash.Add("clear_cd", BuyClearCD ? "1" : "0");
        string payload = Zenmetor.Utils.EW3Json.jsonEncode(DataHash);
        
        RequestHash.Clear();
        RequestHash.Add("messageType", "raidboss");
        RequestHash.Add("op_type", "battle_start");
        RequestHash.Add("data", Utils.DesEncrypt(payload));

        // send the json message
        string message = Zenmetor.Utils.EW3Json.jsonEncode(RequestHash);
        Utils.CustomGameServerMessage(message, GameManager.Instance.CGSID, OnResponseEnterRaidBossBattle);
    }

    private void OnResponseEnterRaidBossBattle(CustomGameServerMessageMessage cgsmm)
    {
        OnResponseCommon(cgsmm, DoEnterRaidBossBattle);
        if (cgsmm.succeeded)
        {
            // payload as string yields null for a non-string payload. The start is accepted only
            // if both the items list and the skill list match the local profile.
            Hashtable cgsData = Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
            if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.checkEquipment((ArrayList)cgsData["items"]) && PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CheckSkillState((ArrayList)cgsData["skill"]))
            {
                // This token later signs the finish request.
                GluonCGSManager.Instance.BattleToken = cgsData["token"].ToString();
                if (cgsData["enemyData"] != null)
                {
                    LevelManager.Singleton._enemyDataFromServer.ReadFrom(cgsData["enemyData"]);
                }

                // Hard currency is set to the server's hc_current value rather than adjusted
                // locally.
                PlayerInfoManager.Singleton.AccountProfile.HardCurrency = int.Parse(cgsData["hc_current"].ToString());

                // buff must be a 12-element list in this order: attack, attack speed, critical
                // chance, damage bonus, cdr, heal bonus, max hit points, max mana, restore rate,
                // relive bonus, enemy cdr bonus and enemy msd bonus. Any other length gives
                // default buff data.
                ArrayList bonus = cgsData["buff"] as ArrayList;
                if (bonus.Count == 12)
                {
                    float attack = float.Parse(bonus[0].ToString());
                    float attackSpeed = float.Parse(bonus[1].ToString());
                    float criticalProb = float.Parse(bonus[2].ToString());
                    float damageBonus = float.Parse(bonus[3].ToString());
                    float cdr = float.Parse(bonus[4].ToString());
                    float healAmountBonus = float.Parse(bonus[5].ToString());
                    float hitpointMax = float.Parse(bonus[6].ToString());
                    float manapowerMax = float.Parse(bonus[7].ToString());
                    float restoreRate = float.Parse(bonus[8].ToString());
                    float reliveBonus = float.Parse(bonus[9].ToString());
                    float enemyCDRBonus = float.Parse(bonus[10].ToString());
                    float enemyMsdBonus = float.Parse(bonus[11].ToString());

                    BuffData = new RaidBossBuffData(attack, attackSpeed, criticalProb, damageBonus, cdr, healAmountBonus, hitpointMax, manapowerMax, restoreRate, reliveBonus, enemyCDRBonus, enemyMsdBonus);
                }
                else
                {
                    BuffData = new RaidBossBuffData();
                }
                FakeBuffData();

                // Kontagent
                string bossID = SelectedBossID;
                // Analytics fields: attempt count from the boss list (0 when the boss is not in
                // it), formatted soulshard count, event time left, rank and gear score.
                string currAttemptCount = dictBossInfo.ContainsKey(bossID) ? dictBossInfo[bossID].count.ToString() : "0";
                string currSoulShardCount = Utils.GetSplitNumberString(PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard);
                string currentTimeRemaining = eventInfo.eventTimer.TimeLeft;
                string rank = eventInfo.myRank.ToString();
                string currGearScore = PlayerInfoManager.Singleton.AccountProfile.GetCurrentGS().ToString();

                int missionID = LevelManager.Singleton.LevelsConfig.GetLevelData(WorldMapController.LevelName)._missionId;
                KontagentManager.Instance.TrackRaidBossBattleStart(bossID, currAttemptCount, currSoulShardCount, currentTimeRemaining, rank, currGearScore, missionID);
                LevelManager.Singleton.SendBattleStartLog();

                // Each purchase chosen for this start is reported as a hard-currency sink at the
                // price from the last boss list response.
                if (UseBuff)
                {
                    KontagentManager.Instance.TrackRaidBossHC(
                        "HC_SINK", "buy_buff", "0",
                        missionID, eventInfo.buffCost);
                }
                if (BuyClearCD)
                {
                    KontagentManager.Instance.TrackRaidBossHC(
                        "HC_SINK", "buy_cd", "0",
                        missionID, eventInfo.CDCost);
                }

                // The success callback runs only after the token, enemy data, currency and
                // BuffData are stored, so its handlers can read them.
                if (OnEnterRaidBossBattleCGSFunc != null)
                {
                    OnEnterRaidBossBattleCGSFunc(true);
                }
            }
            else
            {
                // Mismatched equipment or skills: the player is told, the start guard is cleared
                // so another attempt can be made, and the inventory is downloaded again.
                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_EQUIPMENT_ILLEGAL"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK);
                requestingBattle = false;
                GluonManager.Instance.DownloadInventoryAttributes();

                if (OnEnterRaidBossBattleCGSFunc != null)
                {
                    OnEnterRaidBossBattleCGSFunc(false);
                }
            }
        }
        else
        {
            // Server failure: OnResponseCommon has already acknowledged it and may have shown an
            // error, so here only the guard is cleared and the caller told.
            requestingBattle = false;
            if (OnEnterRaidBossBattleCGSFunc != null)
            {
                OnEnterRaidBossBattleCGSFunc(false);
            }
        }
    }

    //----------------------------------------
    // issue the fight result to server
    //----------------------------------------
    public void FinishRaidBossBattle(bool IsFinish)
    {
        // finishReceived is set only by a successful finish response and cleared by StartTimer.
        // Calls are ignored once a result has been accepted for this battle, but calls made while
        // a request is still pending are not blocked here.
        if (finishReceived)
        {
            return;
        }
        
        this.BattleWin = IsFinish;
        // Unlike the other requests, this one registers its handler with true.
        ConnectManager.Instance.RegisterHandler(DoFinishRaidBossBattle, true);
    }

    private void DoFinishRaidBossBattle()
    {   
        Hashtable RequestHash = new Hashtable();
        RequestHash.Add("messageType", "raidboss");
        RequestHash.Add("op_type", "battle_end");

        Hashtable DataHash = new Hashtable();
        DataHash.Add("pass", BattleWin ? 1 : 0);
        // The signature hashes the boss id, the pass digit and the battle token joined as text:
        // for boss B7, a win and token abc, the input is B71abc. The token is whatever the last
        // successful enter response stored.
        DataHash.Add("sign", Utils.Md5Encryt(SelectedBossID + (BattleWin ? 1 : 0) + GluonCGSManager.Instance.BattleToken));

        // Costs spent during the battle, as tracked by BattleSummary.
        Hashtable costItems = new Hashtable();
        costItems.Add("hc", BattleSummary.Instance.HcCost);
        costItems.Add("hp", BattleSummary.Instance.HpCost);
        costItems.Add("mp", BattleSummary.Instance.MpCost);
        
        DataHash.Add("cost_items", costItems);
        
        string payload = Zenmetor.Utils.EW3Json.jsonEncode(DataHash);
        RequestHash.Add("data", Utils.DesEncrypt(payload));

        // send the json message
        string message = Zenmetor.Utils.EW3Json.jsonEncode(RequestHash);
        Utils.CustomGameServerMessage(message, GameManager.Instance.CGSID, OnResponseFinishRaidBossBattle);
    }

    private void OnResponseFinishRaidBossBattle(CustomGameServerMessageMessage cgsmm)
    {
        OnResponseCommon(cgsmm, DoFinishRaidBossBattle);
        if (cgsmm.succeeded)
        {
            finishReceived = true;
            
            Hashtable cgsData = Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
            // Soulshards are read before ParseCommonReward applies the rewards, so the difference
            // computed below is this battle's gain: 500 before and 530 after gives 30.
            OldSoulshard = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard;

            GameManager.Instance.ParseCommonReward(cgsData, false, "raidboss");
            GameManager.Instance.HandleTournamentVp(cgsData, false);

            // Kontagent
            string bossID = SelectedBossID;
            string currAttemptCount = dictBossInfo.ContainsKey(bossID) ? dictBossInfo[bossID].count.ToString() : "0";
            string currSoulShardCount = Utils.GetSplitNumberString(PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard);
            string currentTimeRemaining = eventInfo.eventTimer.TimeLeft;
            string rank = eventInfo.myRank.ToString();
            int currSoulShardChange = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard - OldSoulshard;
            string currGearScore = PlayerInfoManager.Singleton.AccountProfile.GetCurrentGS().ToString();
            string DidPassString = string.Empty;

            if (this.BattleWin)
            {
                KontagentManager.Instance.TrackRaidBossBattleComplete(bossID, currAttemptCount, currSoulShardCount, currentTimeRemaining, rank, currGearScore, currSoulShardChange);
            }
            else
            {            
                // The fail reason becomes the analytics text, and NONE leaves it empty.
                if (FailReason == RAIDBOSS_FAILREASON.KILLED)
                {
                    DidPassString = "Died";
                }
                else if (FailReason == RAIDBOSS_FAILREASON.TIMEOUT)
                {
                    DidPassString = "Out_of_time";
                }
                else if (FailReason == RAIDBOSS_FAILREASON.QUIT)
                {
                    DidPassString = "Quit";
                }

                KontagentManager.Instance.TrackRaidBossBattleFail(bossID, currAttemptCount, currSoulShardCount, currentTimeRemaining, rank, currGearScore, DidPassString);
                string difficultyString = KontagentManager.Instance.MissionDifficulty(LevelManager.Singleton.CurrentDifficultyLevel);                               
                LevelData levelD = LevelManager.Singleton.GetCurrentLevelData();                               
                // For levels in the Activity world, the level name is reported in place of the
                // difficulty text.
                if(levelD._worldName == "Activity")
                {
                    difficultyString = levelD._level;
                }

                KontagentManager.Instance.TrackMission("MISSION_FAILED", difficultyString, "Defeated", levelD._level, levelD._missionId); 
            }

            if (OnFinishRaidBossBattleCGSFunc != null)
            {
                OnFinishRaidBossBattleCGSFunc(true);
            }
        }
        else
        { 
            // Inventory is resynced and the caller told only when a server error code can be read;
            // otherwise no finish callback runs.
            string errorcode = Utils.GetCGSErrorCode(cgsmm.response.payload);
            if (!String.IsNullOrEmpty(errorcode))
            {
                // if disconnected after finish issued, big chance the result is granted.
                // sync inventory when return to town
                GluonManager.Instance.DownloadInventoryAttributes();

                if (OnFinishRaidBossBattleCGSFunc != null)
                {
                    OnFinishRaidBossBattleCGSFunc(false);
                }
            }
        }
    }

    /// <summary>
    /// Schedules a device notification 600 seconds before the break timer ends: with 3600 s left
    /// the delay is 3000 s, and with 600 s or less none is scheduled. Does nothing when the break
    /// timer is not valid.
    /// </summary>
    public void AddLocalPushNotication()
    {
        if(!eventInfo.breakTimer.IsValid)
            return;

        TimeSpan delta = eventInfo.breakTimer.EndTime.Subtract(TimeUtils.GetPSTDateTime());
        int delayTime =  (int)delta.TotalSeconds - 600;

        if(delayTime > 0)
        {
            PluginPushNotifications.AddLocalPushNotication(delayTime, Localization.instance.Get("IDS_LOCAL_NOTICE_RAIDBOSS_AVAILABLE"));
        }
    }

    /// <summary>
    /// Logger for this class; the constructor registers its name with LoggerSingleton.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            LoggerSingleton<Logger>.SetLoggerName("RaidBossEventManager");
        }
    }
}
