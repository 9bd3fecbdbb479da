/*
 * Drives the boss picker screen. It fills a grid with one UISelectBossItem per boss in the
 * manager's dictBossInfo, shows the fight cooldown and the buff price, and starts fights through
 * the manager. A boss item sets selectedBossID and then calls RequestFight. With no valid cooldown
 * the start request goes out straight away; otherwise a confirm box offers the fight for hard
 * currency, costing CDCost plus buffCost when the buff is on. Manager events drive navigation:
 * boss info rebuilds the screen, a cooldown end re-requests boss info, event end shows a message
 * and then goes back, and an event info update returns to the lobby.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

public class UISelectBoss : MonoBehaviour
{
    public UIPanel panel_main;

    #region RaidBoss ui
    public GameObject node_fightCD;
    public GameObject node_fightCD2;
    public GameObject node_fightNoCD;
    public GameObject node_fightNowMsgBox;

    public GameObject node_buyBuffSuccess;

    public GameObject commonUIPrefab;
    private UIRaidBossCommon commonUI;

    public GameObject bossItemPrefab;

    public UIGrid grid;
    public UIPanel panel;
    public UIDraggablePanel draggablePanel;
    public UIScrollBar scrollBar_Items;

    public UILabel lbl_fightCDLeft;
    public UILabel lbl_fightCDLeft2;
    public UILabel lbl_fightCDHCCost;
    public UILabel lbl_buffBonus;
    public UILabel lbl_buffHCCost;
    public UILabel lbl_buffHCCost2;
    public UILabel lbl_useBuff;
    public UICheckbox cb_useBuff;

	public GameObject _leftArrow;
	public GameObject _rightArrow;

    #endregion

    /// <summary>
    /// Mirrors cb_useBuff. RefreshUI resets it to false and the checkbox handler copies it; it is
    /// passed to both start requests and adds buffCost to the fight-now price.
    /// </summary>
    private bool useBuff = false;
    private bool clearCD = false;
    /// <summary>
    /// Set by UISelectBossItem.OnItemSelected just before RequestFight, and read by both
    /// start-request calls.
    /// </summary>
    public string selectedBossID
    {
        get;
        set;
    }

    /// <summary>
    /// Set when a break ends while this screen is open. It makes Back fetch fresh event info
    /// instead of reopening the lobby directly, and is cleared when that info arrives.
    /// </summary>
    private bool needRefreshData = false;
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
        GameObject obj = Instantiate(commonUIPrefab) as GameObject;
        obj.name = "node_commonui";
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3(0f, 0f, -5f);
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.layer = panel_main.gameObject.layer;
        commonUI = obj.GetComponent<UIRaidBossCommon>();
        UIButtonMessage uiBtnMsg = commonUI.btn_back.GetComponent<UIButtonMessage>();
        uiBtnMsg.target = gameObject;
        uiBtnMsg.functionName = "OnBtnClickedBack";

        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED, OnEventInfoUpdated);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED, OnBossInfoUpdated);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.CDTIMELEFT_UPDATED, OnUpdateCDTimeLeft);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENT_END, OnEventEnd);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, OnBreakEnd);
        RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.CD_END, OnCDEnd);
    }

    void OnDestroy()
    {
        if (RaidBossMgr != null)
        {
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED, OnEventInfoUpdated);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED, OnBossInfoUpdated);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.CDTIMELEFT_UPDATED, OnUpdateCDTimeLeft);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENT_END, OnEventEnd);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, OnBreakEnd);
            RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.CD_END, OnCDEnd);
        }
    }

    void Start()
    {
        // 相机
        foreach (UIAnchor anchor in this.GetComponentsInChildren<UIAnchor>()) {
            anchor.uiCamera = UIManager.Instance._UICamera.camera;
        }
    }

    void Update()
    {
        // The right arrow shows until the list is scrolled almost to its end, and the left arrow
        // once it leaves the start. At 0 only the right arrow shows; at 0.5 both show; at 1 only
        // the left shows.
        _rightArrow.gameObject.SetActive(scrollBar_Items.scrollValue <= 0.99f);
        _leftArrow.gameObject.SetActive(scrollBar_Items.scrollValue >= 0.01f);
    }

    void OnUpdateCDTimeLeft()
    {
        // Both cooldown layouts carry their own label, so each tick writes the same remaining-time
        // text to both.
        lbl_fightCDLeft.text = RaidBossMgr.eventInfo.CDTimer.TimeLeft;
        lbl_fightCDLeft2.text = RaidBossMgr.eventInfo.CDTimer.TimeLeft;
    }

    /// <summary>
    /// Also reached from OnInitialize when the event is no longer active. The header is refreshed,
    /// the end message is shown at most once through the shared flag, and closing it goes back.
    /// </summary>
    void OnEventEnd()
    {
        if (!UIManager.Instance.IsUIOpened("UISelectBoss"))
        {
            return;
        }

        commonUI.RefreshUI();

        if (!RaidBossMgr.ShowingMsgBoxEventEnd)
        {
            RaidBossMgr.ShowingMsgBoxEventEnd = true;
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_RAIDBOSS_END"), null, MB_TYPE.MB_OK, OnEventEndMsgCallback);
        }
    }

    void OnEventEndMsgCallback(ID_BUTTON buttonID)
    {
        RaidBossMgr.ShowingMsgBoxEventEnd = false;
        // Going back here respects needRefreshData, so a break that ended meanwhile still leads to
        // an event info request.
        OnBtnClickedBack();
    }

    void OnBreakEnd()
    {
        if (!UIManager.Instance.IsUIOpened("UISelectBoss"))
        {
            return;
        }

        // A break end does not reload the screen at once; it only marks that the next Back must
        // fetch fresh event info.
        needRefreshData = true;
    }

    void OnCDEnd()
    {
        if (!UIManager.Instance.IsUIOpened("UISelectBoss"))
        {
            return;
        }

        // When the cooldown runs out, boss info is requested again so the list and the cooldown
        // nodes can be redrawn. This is skipped while the end-of-event message is up.
        if (!RaidBossMgr.ShowingMsgBoxEventEnd)
            RaidBossMgr.RequestBossInfo();
    }

    void OnEventInfoUpdated()
    {
        if (!UIManager.Instance.IsUIOpened("UISelectBoss"))
        {
            return;
        }

        // Event info arriving, for example after Back requested it, closes the picker and opens
        // the lobby, so the refresh mark is no longer needed.
        needRefreshData = false;

        UIManager.Instance.CloseUI("UISelectBoss");
        UIManager.Instance.OpenUI("UIRaidBossMain");
    }

    void OnBossInfoUpdated()
    {
        if (!UIManager.Instance.IsUIOpened("UISelectBoss"))
        {
            return;
        }

        OnInitialize();
    }

    void OnInitialize()
    {
        // An inactive event goes through the end path and skips both the redraw and the back-key
        // push.
        if (!RaidBossMgr.eventInfo.IsActive)
        {
            OnEventEnd();
            return;
        }


        SetData();
        RefreshUI();

        if (BackKeyManager.Instance && !_initializedButNotPopped)
        {
            // As on the lobby, the flag keeps each boss info update from pushing this screen onto
            // the back-key stack again.
            BackKeyManager.Instance.Push(this, gameObject, OnBtnClickedBack, MethodBase.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());
            _initializedButNotPopped = true;
        }
    }

    void SetData()
    {
    }

    void RefreshUI()
    {
        commonUI.RefreshUI();

        // When the player's hard currency is below buffCost, the first price label is wrapped in
        // NGUI colour markup. For example, with 30 held and a cost of 50 it reads "[FF0000]x50[-]"
        // in red. The second label is always plain.
        lbl_buffBonus.text = "x" + RaidBossMgr.eventInfo.buffBonus;

        if (PlayerInfoManager.Singleton.AccountProfile.HardCurrency < RaidBossMgr.eventInfo.buffCost)
            lbl_buffHCCost.text = "[FF0000]x" + RaidBossMgr.eventInfo.buffCost + "[-]";
        else
            lbl_buffHCCost.text = "x" + RaidBossMgr.eventInfo.buffCost;

        lbl_buffHCCost2.text = "x" + RaidBossMgr.eventInfo.buffCost;

        // The buff checkbox is unticked on every redraw, so a buff choice never carries over to a
        // fresh boss list.
        cb_useBuff.isChecked = false;
        useBuff = cb_useBuff.isChecked;

        // A valid cooldown timer shows both cooldown nodes, otherwise the no-cooldown node; any
        // open fight-now confirm box is closed.
        node_fightCD.SetActive(RaidBossMgr.eventInfo.CDTimer.IsValid);
        node_fightCD2.SetActive(RaidBossMgr.eventInfo.CDTimer.IsValid);
        node_fightNoCD.SetActive(!RaidBossMgr.eventInfo.CDTimer.IsValid);
        node_fightNowMsgBox.SetActive(false);

        ClearGridItems();
        CreateGridItems();
    }

    void CreateGridItems()
    {
        // One card per value in dictBossInfo, named "bossitem" plus the boss ID, after which the
        // grid is laid out and scrolled back to its start.
        foreach (RaidBossInfo bossInfo in RaidBossMgr.dictBossInfo.Values)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, bossItemPrefab, true);
            obj.name = "bossitem" + bossInfo.ID;

            UISelectBossItem uiBossItem = obj.GetComponent<UISelectBossItem>();
            uiBossItem.SetData(this, bossInfo);
        }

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

    void OnBtnClickedCancelFightNow()
    {
        node_fightNowMsgBox.SetActive(false);
    }

    void OnBtnClickedFightNow()
    {
        // Example: CDCost 20 with the buff on at buffCost 50 gives 70. A player holding exactly 70
        // may fight, while one holding 60 gets the not-enough box.
        int hcNeed = RaidBossMgr.eventInfo.CDCost + (useBuff ? RaidBossMgr.eventInfo.buffCost : 0);

        if (PlayerInfoManager.Singleton.AccountProfile.HardCurrency >= hcNeed)
            RaidBossEventManager.Instance.CGSRequestStartFight(selectedBossID, useBuff, true);
        else
        {
            string title = Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL");
            string text = Localization.instance.Get("IDS_HC_NOT_ENOUGH");

            UIMessageBoxManager.Instance.ShowMessageBox(text, title, MB_TYPE.MB_OKCANCEL, OnPopupCallbackNotEnoughHC);
        }

        // The confirm box is closed on both branches.
        node_fightNowMsgBox.SetActive(false);
    }

    public void OnPopupCallbackNotEnoughHC(ID_BUTTON buttonID)
    {
        // OK opens the shortcut purchase flow, and Cancel asks the plugin manager for its
        // insufficient-currency display; any other button does nothing.
        if (buttonID == ID_BUTTON.ID_OK)
        {
            OnBtnClickedBuyHC();
        }
        else if (buttonID == ID_BUTTON.ID_CANCEL)
        {
            PluginManager.Instance.ShowPlayHaven_InsufficientHC();
        }
    }

    private void OnBtnClickedBuyHC()
    {
        // The two tracking calls run before the shortcut purchase box opens.
        KontagentManager.Instance.TrackIAP("HUD", "IAP_ADD_CURRENCY_CLICKED");
        KontagentManager.Instance.TrackEnterIAP();
        UIMessageBoxManager.Instance.ShowShortcutIAP();
    }

    void OnBtnClickedBack()
    {
        // The back-key entry is popped before the route is chosen, so both routes leave the stack
        // without this screen.
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
            _initializedButNotPopped = false;
        }

        if (needRefreshData)
        {
            RaidBossMgr.RequestEventInfo();
        }
        else
        {
            UIManager.Instance.CloseUI("UISelectBoss");
            UIManager.Instance.OpenUI("UIRaidBossMain");
        }
    }

    void OnCheckBoxClickedUseBuff()
    {
        useBuff = cb_useBuff.isChecked;
    }

    void OnBtnClickedUseBuff()
    {
        // Ticking the buff checks only buffCost against the player's hard currency, not any
        // cooldown cost. With enough, the box is ticked and the success node shows; without
        // enough, the not-enough box opens. Unticking always succeeds and shows a cancel notice.
        if (!cb_useBuff.isChecked)
        {
            if (PlayerInfoManager.Singleton.AccountProfile.HardCurrency < RaidBossMgr.eventInfo.buffCost)
            {
                string title = Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL");
                string text = Localization.instance.Get("IDS_HC_NOT_ENOUGH");
                UIMessageBoxManager.Instance.ShowMessageBox(text, title, MB_TYPE.MB_OKCANCEL, OnPopupCallbackNotEnoughHC);
            }
            else
            {
                cb_useBuff.isChecked = true;
                node_buyBuffSuccess.SetActive(true);
            }
        }
        else
        {
            cb_useBuff.isChecked = false;

            string title = Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL");
            string text = Localization.instance.Get("IDS_RAIDBOSS_BUFF_CANCEL");
            UIMessageBoxManager.Instance.ShowMessageBox(text, title, MB_TYPE.MB_OK);
        }
    }

    void OnBtnBuyBuffSuccessOK()
    {
        node_buyBuffSuccess.SetActive(false);
    }

    void ShowFightNowMsgBox()
    {
        // The box's price label shows CDCost alone; buffCost is added only in the check made by
        // OnBtnClickedFightNow.
        lbl_fightCDHCCost.text = "x" + RaidBossMgr.eventInfo.CDCost;

        node_fightNowMsgBox.SetActive(true);
    }

    public void RequestFight()
    {
        // An invalid timer means no cooldown is running, so the start request goes out at once
        // with false as its last argument. Otherwise the confirm box is shown, and its OK sends
        // the request with true.
        if (!RaidBossMgr.eventInfo.CDTimer.IsValid)
        {
            RaidBossEventManager.Instance.CGSRequestStartFight(selectedBossID, useBuff, false);
        }
        else
        {
            ShowFightNowMsgBox();
        }
    }
}
