/*
 * Runs the header shared by raid boss screens, showing currencies, gear score, rank, shards
 * earned, event title, progress and a time-left label. Awake subscribes three handlers to
 * RaidBossEventManager events and OnDestroy unsubscribes the same three. The handlers update the
 * rank and the shared time-left label as events arrive. RefreshUI, called from outside, fills
 * every figure at once from the account profile and the manager's eventInfo.
 */
using UnityEngine;

public class UIRaidBossCommon : MonoBehaviour
{
    public UILabel lbl_myGS;
    public UILabel lbl_myPos;
    public UILabel lbl_mySSCurEvent;

    public GameObject node_eventProgressFigures;                                  // whether to show the figure of event progress (defeatBossCount : bossCount) 
    public UILabel lbl_eventTitle;
    public UILabel lbl_eventProgress;
    public UILabel lbl_eventCurEventTimeLeft;
    public UILabel lbl_eventNextEventTimeLeft;
    public UILabel lbl_eventTimeLeft;
    public UILabel lbl_eventProgressPerc;
    public UISlider slider_eventProgress;

    public UIImageButton btn_back;

    public UILabel lbl_myHC;
    public UIImageButton btn_buyHC;
    public UILabel lbl_mySC;
    public UIImageButton btn_buySC;
    public UILabel lbl_mySS;

    /// <summary>
    /// Reads the singleton on every access, which is why OnDestroy can test it for null before
    /// deregistering.
    /// </summary>
    private RaidBossEventManager RaidBossMgr
    {
        get { return RaidBossEventManager.Instance; }
    }

    void Awake()
    {
        // Each registration is matched by a deregistration in OnDestroy, so no handler is left
        // writing to labels of a destroyed object.
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.LEADERBOARD_UPDATED, OnLeaderBoardUpdated);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENTTIMELEFT_UPDATED, OnUpdateEventTimeLeft);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BREAKTIMELEFT_UPDATED, OnUpdateBreakTimeLeft);
    }

    void OnDestroy()
    {
        if (RaidBossMgr != null)
        {
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.LEADERBOARD_UPDATED, OnLeaderBoardUpdated);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENTTIMELEFT_UPDATED, OnUpdateEventTimeLeft);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BREAKTIMELEFT_UPDATED, OnUpdateBreakTimeLeft);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnLeaderBoardUpdated()
    {
        lbl_myPos.text = RaidBossMgr.eventInfo.myRank.ToString();
    }

    private void OnUpdateEventTimeLeft()
    {
        // The event timer and break timer share one label. Each handler writes only in its own
        // phase, so an update from the other timer cannot overwrite it.
        if (RaidBossMgr.eventInfo.IsActive)
            lbl_eventTimeLeft.text = RaidBossMgr.eventInfo.eventTimer.TimeLeft;
    }

    private void OnUpdateBreakTimeLeft()
    {
        if (!RaidBossMgr.eventInfo.IsActive)
            lbl_eventTimeLeft.text = RaidBossMgr.eventInfo.breakTimer.TimeLeft;
    }

    #region event handlers

    /// <summary>
    /// Buying hard currency records an extra tracking call that the soft currency button lacks;
    /// both open the shortcut purchase box with a flag for the currency.
    /// </summary>
    private void OnBtnClickedBuyHC()
    {
        KontagentManager.Instance.TrackIAP("HUD", "IAP_ADD_CURRENCY_CLICKED");
        KontagentManager.Instance.TrackEnterIAP(true, true);
        UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
    }

    private void OnBtnClickedBuySC()
    {
        KontagentManager.Instance.TrackEnterIAP(false, true);
        UIMessageBoxManager.Instance.ShowShortcutIAP(null, false);
    }
    #endregion

    public void RefreshUI()
    {
        var acProfile = PlayerInfoManager.Singleton.AccountProfile;
        // Both balances are capped at the display maximum before formatting; shards are not
        // capped.
        var hcVal = acProfile.HardCurrency > EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY ? EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY : acProfile.HardCurrency;
        var scVal = acProfile.SoftCurrency > EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY ? EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY : acProfile.SoftCurrency;
        lbl_myHC.text = Utils.GetSplitNumberString(hcVal);
        lbl_mySC.text = Utils.GetSplitNumberString(scVal);
        lbl_mySS.text = Utils.GetSplitNumberString(acProfile.CurPlayerProfile.SoulShard);

        lbl_myGS.text = PlayerInfoManager.Singleton.AccountProfile.GetCurrentGS().ToString();
        lbl_myPos.text = RaidBossMgr.eventInfo.myRank.ToString();
        lbl_mySSCurEvent.text = RaidBossMgr.eventInfo.mySS.ToString();

        lbl_eventTitle.text = Localization.instance.Get(RaidBossMgr.eventInfo.name);

        // Progress is zero when the event is inactive or has no bosses, which also avoids dividing
        // by zero. For 3 of 4 bosses defeated it is 0.75.
        float perc = RaidBossMgr.eventInfo.IsActive && RaidBossMgr.eventInfo.totalBossCount > 0
            ? Mathf.Clamp01((float)RaidBossMgr.eventInfo.defeatBossCount / (float)RaidBossMgr.eventInfo.totalBossCount)
            : 0f;
        slider_eventProgress.sliderValue = perc;

        // A negative defeat count is shown as 0; the total is shown as it stands, for example
        // "3/4".
        lbl_eventProgress.text = (RaidBossMgr.eventInfo.defeatBossCount >= 0 ? RaidBossMgr.eventInfo.defeatBossCount : 0) + "/" + RaidBossMgr.eventInfo.totalBossCount;
        // The cast truncates, so 2 of 3 bosses gives 66%.
        lbl_eventProgressPerc.text = (int)(perc * 100) + "%";

        // The active phase shows the progress figures and current-event time; the break phase
        // shows only the next-event time.
        node_eventProgressFigures.SetActive(RaidBossMgr.eventInfo.IsActive);                   // only show when event active
        lbl_eventCurEventTimeLeft.gameObject.SetActive(RaidBossMgr.eventInfo.IsActive);
        lbl_eventNextEventTimeLeft.gameObject.SetActive(!RaidBossMgr.eventInfo.IsActive);
    }
}
