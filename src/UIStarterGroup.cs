/*
 * Renders one day's reward group. SetupItem removes the grid's old children, stores the controller
 * and day index, applies the claim state, sets the day title and spawns one pack item per reward,
 * passing the group's transform as the detail anchor. RefreshPackState maps the claimed and ready
 * flags onto the button, flag and effect objects. OnTapCailm claims through the manager only while
 * the group is ready and unclaimed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStarterGroup : MonoBehaviour {
    public UIGrid _itemGrid;
    public UILabel _labeTile;
    public GameObject _itemPrefab;

    public UIDraggablePanel _dragPanel;
    public GameObject _claimBtnObj;
    public GameObject _claimFlagObj;
    public GameObject _claimEffObj;

    private bool _isBonusReady = false;
    private bool _hasClaim = false;

    private Transform _thisT;

    private UIStarterDailyBonus _uiStarterDailyBonusCtrl;
    private int _groupIndex;

    private void Awake() {
        _thisT = transform;
    }

	void Start () {
		
	}
	
    void OnDestroy()
    {
      
    }

    /// <summary>
    /// This must run before any tap or press, because it stores the controller and index that those
    /// handlers use.
    /// </summary>
    public void SetupItem(StarterDailyBonusManager.StarterDailyBonusData data, bool hasClaim,  bool isReady, int groupIndex, UIStarterDailyBonus ctrl)
    {
        ClearListItem();

        _uiStarterDailyBonusCtrl = ctrl;
        _groupIndex = groupIndex;

        RefreshPackState(hasClaim, isReady);

        // The localized format string receives data._day.
        _labeTile.text = string.Format(Localization.instance.Get("IDS_DAILY_BONUS_DAY"), data._day);

        foreach (var itemCtx in data._rewardItemList) {
            GameObject obj = NGUITools.AddChild(_itemGrid.gameObject, _itemPrefab, true);
            UIStarterPackItem item = obj.GetComponent<UIStarterPackItem>();
            item.SetupItem(itemCtx._rewardItemId, itemCtx._amount, groupIndex, ctrl, _thisT);
        }

        // The scroll position is reset and the grid laid out again after the children are added.
        _dragPanel.ResetPosition();
        _itemGrid.Reposition();
    }

    /// <summary>
    /// Claimed shows only the flag; ready and unclaimed shows an enabled button plus the effect;
    /// otherwise the button is shown disabled. All three are hidden first so no earlier state
    /// lingers.
    /// </summary>
    public void RefreshPackState(bool hasClaim, bool isReady) {
        _isBonusReady = isReady;
        _hasClaim = hasClaim;

        _claimBtnObj.SetActive(false);
        _claimFlagObj.SetActive(false);
        _claimEffObj.SetActive(false);

        if (_hasClaim) {
            _claimFlagObj.SetActive(true);
        }
        else {
            if (_isBonusReady) {
                _claimBtnObj.SetActive(true); 
                _claimBtnObj.GetComponent<UIImageButton>().isEnabled = true;

                _claimEffObj.SetActive(true);
            }else{
                _claimBtnObj.SetActive(true);
                _claimBtnObj.GetComponent<UIImageButton>().isEnabled = false;
            }    
          
        }      

    }

    private void ClearListItem()
    {
        // Children are copied into a list first, because detaching them while enumerating the
        // transform would change the collection being walked.
        List<Transform> items = new List<Transform>();
        foreach (Transform t in _itemGrid.transform)
        {
            items.Add(t);
        }
        foreach (Transform t in items)
        {
            // Detaching removes the child from the grid's hierarchy at once, whenever the
            // destruction itself completes.
            t.parent = null;
            NGUITools.Destroy(t.gameObject);
        }
        items.Clear();     
    }

    /// <summary>
    /// Clearing _isBonusReady locally makes further taps do nothing, but the visuals stay as they
    /// are until RefreshPackState is called.
    /// </summary>
    private void OnTapCailm() {
        if (_isBonusReady && !_hasClaim) {          
            StarterDailyBonusManager.Instance.ClaimBonus();
            _isBonusReady = false;
        }
    }
}
