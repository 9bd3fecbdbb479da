/*
 * Drives a daily bonus panel in which each group widget stands for one day, matched by list order
 * starting at 1. On initialize it registers a back-key close handler and fills every group from
 * StarterDailyBonusManager, and RefreshPackState later re-reads only the claimed and ready flags.
 * Pack items call ShowItemDetail on a long press, which builds a one-off inventory item for the
 * detail control and places the detail node beside the group; CloseLootItemDetail hides it again.
 * Update swaps the hint label between two texts every five seconds.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

public class UIStarterDailyBonus : MonoBehaviour {

    /// <summary>
    /// The detail node sits offset plus width from the anchor group's x, so 50 + 130 = 180 units to
    /// one side.
    /// </summary>
    private const float nodeDetailOffsetX = 50;
    private const float detailWidth = 130;
    
    public List<UIStarterGroup> _groupItemList = new List<UIStarterGroup>();
    public UIInventoryDetail _detailUICtrl;
    public GameObject _nodeDetail;

    public UILabel _hintLabel;
    /// <summary>
    /// Seconds between hint text swaps in Update.
    /// </summary>
    private const float _interval = 5f;
    /// <summary>
    /// Pack items read this through DetailOpen to decide whether releasing a press must close the
    /// detail node.
    /// </summary>
    private bool _detailOpen = false;
    public bool DetailOpen { get { return _detailOpen; } }
    private float _timer = 0;
    /// <summary>
    /// Static, so once ShowEventList sets it, later calls from any instance return early.
    /// </summary>
    public static bool _isOpen = false;

    /// <summary>
    /// 0 means the hold hint is shown next, 1 means the starter pack info is shown next.
    /// </summary>
    private int hintType = 0;

    private void Awake() {
        
    }
    private void Update() {
        // Any time past the interval is dropped when the timer resets to 0.
        _timer += Time.deltaTime;
        if (_timer >= _interval) {
            _timer = 0;
            ChangeTipText();
        }
       
    }

    private void OnInitialize()
    {
        // The back stack entry gets OnClose as its callback plus this method's name and line
        // number.
        if (BackKeyManager.Instance) {
            BackKeyManager.Instance.Push(this, gameObject, OnClose, MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0,true).GetFileLineNumber());            
        }

        _timer = 0f;
        // Resetting the timer makes the first hint swap come a full interval after opening.
        SetupIetm();
    }

    public void SetupIetm() {
        var bonusMgr = StarterDailyBonusManager.Instance;

        _nodeDetail.SetActive(false);

        // The first group is day 1; a group is ready only when its index equals ActiveDay while
        // IsBonusReady is true.
        int groupIndex = 1;
        foreach (var groupItem in _groupItemList) {
            var info = bonusMgr.GetConfigData(groupIndex);
            bool hasClaimed = bonusMgr.HasClaimed(groupIndex);
            bool bonusReady = false;
            int activeDay = bonusMgr.ActiveDay;
            if (bonusMgr.IsBonusReady && activeDay == groupIndex) {
                bonusReady = true;
            }
            // Passing this controller lets the group's items call ShowItemDetail.
            groupItem.SetupItem(info, hasClaimed, bonusReady, groupIndex, this);
            groupIndex++;
        }
    }

    /// <summary>
    /// Uses the same readiness rule as SetupIetm but keeps the existing reward items instead of
    /// rebuilding them.
    /// </summary>
    public void RefreshPackState() {
        var bonusMgr = StarterDailyBonusManager.Instance;
        int groupIndex = 1;
        foreach (var groupItem in _groupItemList) {
            bool hasClaimed = bonusMgr.HasClaimed(groupIndex);
            bool bonusReady = false;
            int activeDay = bonusMgr.ActiveDay;
            if (bonusMgr.IsBonusReady && activeDay == groupIndex) {
                bonusReady = true;
            }
            groupItem.RefreshPackState(hasClaimed, bonusReady);
            groupIndex++;
        }
    }

    private void OnClose()
    {
        if (BackKeyManager.Instance) {
            BackKeyManager.Instance.Pop();   
        }
        UIManager.Instance.CloseUI("StarterDailyBonus");
        UIManager.Instance.OpenUI("TownHome", null);
    }
    private void ShowEventList() {
        if (_isOpen) {
            return;
        }

        UIMessageBoxManager.Instance.ShowEventList();

        _isOpen = true;
    }
	
    /// <summary>
    /// index is the group's day index. The item is built with amount 1 and fresh attributes so the
    /// detail control has data to show.
    /// </summary>
    public void ShowItemDetail(string itemId, Transform anchorT, int index)
    {
        ItemInventory item = new ItemInventory();
        item._itemDataId = itemId;
        item._amount = 1;
        item._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
        item._isNew = true;
        PlayerProfile.CreateAttribute(DataManager.Instance.GetItemData(item._itemDataId), item._equipAttList);

        _detailUICtrl.Show(item);		
        _nodeDetail.SetActive(true);

        Vector3 pos = Vector3.zero;
        // Days 1 to 4 open the detail to the right of the anchor, later days to the left; with
        // anchor x = -200 on day 2 the node goes to -20, and with anchor x = 300 on day 6 it goes
        // to 120. The node keeps its own y and z.
        if (index <= 4) {
            pos = new Vector3(anchorT.localPosition.x + nodeDetailOffsetX + detailWidth, _nodeDetail.transform.localPosition.y, _nodeDetail.transform.localPosition.z);
        } else {
            pos = new Vector3(anchorT.localPosition.x - nodeDetailOffsetX - detailWidth, _nodeDetail.transform.localPosition.y, _nodeDetail.transform.localPosition.z);	
        }
        _nodeDetail.transform.localPosition = pos;
        _detailOpen = true;
    }
	
    public void CloseLootItemDetail()
    {
        _nodeDetail.SetActive(false);		
        _detailOpen = false;
    }

    /// <summary>
    /// Each call flips hintType between 0 and 1; any other value leaves the label unchanged.
    /// </summary>
    private void ChangeTipText() {
        if (hintType == 0) {
            _hintLabel.text = Localization.instance.Get("IDS_HOLD_SEE_DETAIL");
            hintType = 1;
        }
        else if (hintType == 1) {
            _hintLabel.text = Localization.instance.Get("IDS_STARTER_PACK_INFO");
            hintType = 0;
        }
    }
}
