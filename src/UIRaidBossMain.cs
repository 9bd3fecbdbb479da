/*
 * Drives the raid boss lobby screen. It builds a shared header from a prefab, listens to the raid
 * boss event manager, and rebuilds the player's own rank row and a grid of player rows from the
 * manager's data. Handlers act only while the screen is open: event info updates and event end
 * re-run OnInitialize, a break end asks for fresh event info, and boss info arrival hands over to
 * the boss picker. OnInitialize pushes the screen onto the back-key stack once, and the back,
 * store and boss-info handlers each pop it and clear _initializedButNotPopped. A rules panel opens
 * on initialize until the player ticks its do-not-remind checkbox.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

public class UIRaidBossMain : MonoBehaviour
{
    public UIPanel panel_main;

    #region RaidBoss ui
    public GameObject commonUIPrefab;
    private UIRaidBossCommon commonUI;

    public GameObject playerItemPrefab;

    public UIGrid grid;
    public UIPanel panel;
    public UIDraggablePanel draggablePanel;
    public UIScrollBar scrollBar_Items;

    public GameObject node_myInfoItem;

    public UIImageButton btn_rules;
    public UIImageButton btn_store;
    public UIButton btn_enter;
    public GameObject fx_enter;
    public UISprite bg_enter;
    public UILabel lbl_rewardInfo;
    public UILabel lbl_mvp;

    public UILeaderboardComponent lb_raidboss;
    #endregion

    public UIPanel panel_rules;
    public UICheckbox checkBoxRemind;
    public UILabel _ruleTipLabel;

    /// <summary>
    /// True from the back-key push in OnInitialize until one of the leaving handlers pops that
    /// entry.
    /// </summary>
    private bool _initializedButNotPopped;

    private RaidBossEventManager RaidBossMgr
    {
        get
        {
            return RaidBossEventManager.Instance;
        }
    }

    void Awake()
    {
        // The shared header sits under this screen at z -5. It takes panel_main's layer so the
        // same UI camera draws it with the rest of the screen.
        GameObject obj = Instantiate(commonUIPrefab) as GameObject;
        obj.name = "node_commonui";
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3(0f, 0f, -5f);
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.layer = panel_main.gameObject.layer;
        commonUI = obj.GetComponent<UIRaidBossCommon>();
        // The header's back button sends its message by name to this object, so "OnBtnClickedBack"
        // must match the handler's method name exactly.
        UIButtonMessage uiBtnMsg = commonUI.btn_back.GetComponent<UIButtonMessage>();
        uiBtnMsg.target = gameObject;
        uiBtnMsg.functionName = "OnBtnClickedBack";

        // Each registration here is paired with a deregistration in OnDestroy, so the manager
        // keeps no handler of a destroyed screen.
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED, OnEventInfoUpdated);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED, OnBossInfoUpdated);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.LEADERBOARD_UPDATED, OnLeaderBoardUpdated);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENT_END, OnEventEnd);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, OnBreakEnd);

        lb_raidboss._parentUIObj = gameObject;

        // The rules panel starts hidden; OnInitialize reopens it unless the stored preference
        // suppresses it.
        panel_rules.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // If the manager singleton is already gone at teardown, deregistration is skipped.
        if (RaidBossMgr != null)
        {
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED, OnEventInfoUpdated);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED, OnBossInfoUpdated);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.LEADERBOARD_UPDATED, OnLeaderBoardUpdated);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENT_END, OnEventEnd);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, OnBreakEnd);
        }
    }

    void OnEventInfoUpdated()
    {
        // Handlers stay registered while the screen is closed, so each checks first that this
        // screen is the one open.
        if (!UIManager.Instance.IsUIOpened("UIRaidBossMain"))
        {
            return;
        }

        OnInitialize();
    }

    void OnLeaderBoardUpdated()
    {
        // Unlike the other handlers this one has no open check; it only rebuilds the own-rank row
        // from eventInfo.myRank and eventInfo.mySS.
        CreateMyItem();
    }

    void OnEventEnd()
    {
        if (!UIManager.Instance.IsUIOpened("UIRaidBossMain"))
        {
            return;
        }

        OnInitialize();
    }

    void OnBreakEnd()
    {
        if (!UIManager.Instance.IsUIOpened("UIRaidBossMain"))
        {
            return;
        }

        // After a break, fresh event info is requested rather than redrawing from the copy already
        // held.
        RaidBossEventManager.Instance.RequestEventInfo();
    }

    void OnBossInfoUpdated()
    {
        if (!UIManager.Instance.IsUIOpened("UIRaidBossMain"))
        {
            return;
        }

        // Boss info is only requested by the Enter button, so its arrival means this screen hands
        // over to the boss picker, leaving the back-key stack as it found it.
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
            _initializedButNotPopped = false;
        }
        UIManager.Instance.CloseUI("UIRaidBossMain");
        UIManager.Instance.OpenUI("UISelectBoss");
    }

    void Start()
    {
        // 相机
        foreach (UIAnchor anchor in this.GetComponentsInChildren<UIAnchor>()) {
            // Every anchor below this screen is pointed at the shared UI camera, so anchoring is
            // computed against the camera that actually renders the screen.
            anchor.uiCamera = UIManager.Instance._UICamera.camera;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Order matters: the leaderboard list is shown first, then the header, enter button and rows
    /// are rebuilt by RefreshUI, then the rules panel may open, and only then is the back-key entry
    /// pushed.
    /// </summary>
    void OnInitialize()
    {
        KontagentManager.Instance.TrackNAV("ENTERED_BOSS_RAID", "Button");

        lb_raidboss.ResetShowMoreButton();
        lb_raidboss.ShowList(LeaderboardTypes.RaidBoss);

        RaidBossMgr.EnterMainFromTownUI = false;

        SetData();
        RefreshUI();

        // A missing key counts the same as 0, so a first-time player always sees the rules;
        // OnBtnClickedRulesOK writes 1 or 0.
        if (!PlayerPrefs.HasKey("raidboss_dontremind") || PlayerPrefs.GetInt("raidboss_dontremind") == 0)
        {
            OnBtnClickedRules();
        }

        // The flag keeps repeated initializes, such as after each event info update, from pushing
        // this screen onto the back-key stack more than once; the handlers that close it clear it.
        if (BackKeyManager.Instance && !_initializedButNotPopped)
        {
            // The method name and the line number from StackFrame(0, true) are passed with the
            // push; the line number reads 0 when no debug symbols are present.
            BackKeyManager.Instance.Push(this, gameObject, OnBtnClickedBack, MethodBase.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());
            _initializedButNotPopped = true;
        }
    }

    void SetData()
    {
    }

    /// <summary>
    /// The enter button, its background and its effect all follow eventInfo.IsActive. When the
    /// event is over the button is disabled and its visuals are hidden.
    /// </summary>
    void RefreshUI()
    {
        commonUI.RefreshUI();

        bg_enter.gameObject.SetActive(RaidBossMgr.eventInfo.IsActive);
        fx_enter.gameObject.SetActive(RaidBossMgr.eventInfo.IsActive);
        btn_enter.isEnabled = RaidBossMgr.eventInfo.IsActive;

        CreateMyItem();

        ClearGridItems();
        CreateGridItems();
    }

    void CreateMyItem()
    {
        // Children are copied to a list first, because reparenting them while enumerating the
        // transform would change the collection being walked.
        List<Transform> listOfTrans = new List<Transform>();
        foreach (Transform tr in node_myInfoItem.transform)
        {
            listOfTrans.Add(tr);
        }
        foreach (Transform tr in listOfTrans)
        {
            // Detaching first takes the old row out of the hierarchy at once, since destruction
            // may be deferred to the end of the frame.
            tr.parent = null;
            NGUITools.Destroy(tr.gameObject);
        }

        // The own row is built from the player's nickname, passed for both of the first two
        // arguments, plus rank and mySS from the current event info.
        RaidBossPlayerInfo myInfo = new RaidBossPlayerInfo(zenmetor.Telbeto.Gluon.Instance.playerInfo.nickName,
                                                            zenmetor.Telbeto.Gluon.Instance.playerInfo.nickName,
                                                            RaidBossMgr.eventInfo.myRank,
                                                            RaidBossMgr.eventInfo.mySS);

        // The row is instantiated and then reparented by hand, with its local transform reset, so
        // it sits at the node's origin at unit scale.
        GameObject obj = Instantiate(playerItemPrefab) as GameObject;
        UIRaidBossLeaderBoardItem uiItem_player = obj.GetComponent<UIRaidBossLeaderBoardItem>();
        uiItem_player.SetData(this, myInfo);
        uiItem_player.transform.parent = node_myInfoItem.transform;
        uiItem_player.transform.localPosition = Vector3.zero;
        uiItem_player.transform.localRotation = Quaternion.identity;
        uiItem_player.transform.localScale = Vector3.one;
        // node_blueBG is switched on here, unlike the grid rows made in CreateGridItems.
        uiItem_player.node_blueBG.SetActive(true);
    }

    void CreateGridItems()
    {
        // One row per value in dictPlayerInfo, in the dictionary's enumeration order; an empty
        // dictionary leaves the grid empty. Rows are named "playeritem" plus the player's ID.
        foreach (RaidBossPlayerInfo pInfo in RaidBossMgr.dictPlayerInfo.Values)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, playerItemPrefab, true);
            obj.name = "playeritem" + pInfo.ID;

            UIRaidBossLeaderBoardItem uiItem = obj.GetComponent<UIRaidBossLeaderBoardItem>();
            uiItem.SetData(this, pInfo);
        }

        // Reposition lays out the newly added children, and a scroll value of 0 returns the list
        // to its start.
        grid.Reposition();

        scrollBar_Items.scrollValue = 0;
    }

    void ClearGridItems()
    {
        List<Transform> listOfTrans = new List<Transform>();

        foreach (Transform tr in grid.transform)
        {
            listOfTrans.Add(tr);
        }

        foreach (Transform tr in listOfTrans)
        {
            tr.parent = null;
            NGUITools.Destroy(tr.gameObject);
        }
    }

    void OnBtnClickedBack()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
            _initializedButNotPopped = false;
        }

        // Back returns to the town home screen after its back-key entry is popped.
        UIManager.Instance.CloseUI("UIRaidBossMain");
        UIManager.Instance.OpenUI("TownHome");
    }

    void OnBtnClickedRules()
    {
        // The checkbox mirrors the stored preference, and a missing key shows as unchecked.
        checkBoxRemind.isChecked = PlayerPrefs.HasKey("raidboss_dontremind") && PlayerPrefs.GetInt("raidboss_dontremind") == 1;
        panel_rules.gameObject.SetActive(true);

        if (EW3DownloadManager.ServerSelection == EW3DownloadManager.ServerSelectionType.SST_China)
        {
            _ruleTipLabel.text = Localization.instance.Get("IDS_RAIDBOSS_RULES2");
        }
        else if (EW3DownloadManager.ServerSelection == EW3DownloadManager.ServerSelectionType.SST_Global)
        {
            _ruleTipLabel.text = Localization.instance.Get("IDS_RAIDBOSS_RULES2");
        }
        else
        {
            _ruleTipLabel.text = Localization.instance.Get("IDS_RAIDBOSS_RULES2_GLOBAL");
        }
    }

    void OnBtnClickedStore()
    {
        // The open source is set before opening so the store knows it was reached from the raid
        // screen; this screen's back-key entry goes before the store pushes its own.
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
            _initializedButNotPopped = false;
        }
        UISoulStore._openSource = UISoulStore.OpenSourceType.OpenSourceRaidBoss;
        UIManager.Instance.OpenUI("SoulStore");
        UIManager.Instance.CloseUI("UIRaidBossMain");
    }

    void OnBtnClickedRulesOK()
    {
        // Save writes the preference to disk at once, so it outlives an unexpected quit.
        PlayerPrefs.SetInt("raidboss_dontremind", checkBoxRemind.isChecked ? 1 : 0);
        PlayerPrefs.Save();

        panel_rules.gameObject.SetActive(false);
    }

    /// <summary>
    /// While the event is active, boss info is requested, and its arrival in OnBossInfoUpdated
    /// switches to the boss picker. Otherwise the end message is shown, and the manager's shared
    /// ShowingMsgBoxEventEnd flag keeps this screen and the picker from stacking a second one.
    /// </summary>
    void OnBtnClickedEnter()
    {
        if (RaidBossMgr.eventInfo.IsActive)
        {
            RaidBossMgr.RequestBossInfo();

        }
        else
        {
            if (!RaidBossMgr.ShowingMsgBoxEventEnd)
            {
                RaidBossMgr.ShowingMsgBoxEventEnd = true;
                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_RAIDBOSS_END"), null, MB_TYPE.MB_OK, OnEventEndMsgCallback);
            }
        }
    }

    /// <summary>
    /// Whichever button closed the box, the shared flag is cleared and the screen is rebuilt for
    /// the ended event.
    /// </summary>
    void OnEventEndMsgCallback(ID_BUTTON buttonID)
    {
        RaidBossMgr.ShowingMsgBoxEventEnd = false;
        OnInitialize();
    }
}
