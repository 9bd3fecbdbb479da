/*
 * Runs a store screen whose item list comes from SoulStoreManager. On opening, it subscribes to
 * the manager's access and purchase callbacks and to the raid-boss break events, then requests the
 * item data. A successful download starts InitSoulStoreItems, which either rebuilds the item
 * widgets across the grids or refills the existing ones in place. The same download raises the
 * static flag that makes Update redraw the currency labels. Purchases are made by UISoulStoreItem,
 * which stores the chosen item in CurBuyItem before asking the manager to buy; the success
 * callback reads it for tracking and downloads the list again. Closing removes every subscription
 * added on opening and returns to the screen selected by the static _openSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISoulStore : MonoBehaviour
{
	/// <summary>
	/// Selects where OnClose sends the player. It is stored in the static _openSource, which
	/// defaults to the raid-boss screen.
	/// </summary>
	public enum OpenSourceType
	{
		OpenSourceRaidBoss = 1,
		OpenSourceEvolution = 2,
	}

	public GameObject _uiSoulStoreItem;
	public UIGrid[] _uiGrids;
	public UIPanel _panel;
	public UIDraggablePanel _uiDraggablePanel;
	public UIScrollBar _scrollBar;
	public GameObject _backButton;
	public GameObject _resetButton;
	public GameObject _leftArrow;
	public GameObject _rightArrow;
	public UILabel _hcLabel;
	public UILabel _ssLabel;
	public UILabel _refreshCostLabel;
	public UILabel _hcRefreshCostLabel;
	public UILabel _refreshTimeLeft;
	public GameObject _itemDetailObj;
	public UIInventoryDetail _itemDetailPanel;
	public Transform _detailPanLeftPos;
	public Transform _detailPanRightPos;
	/// <summary>
	/// Item count at the last build. InitSoulStoreItems compares it with the new count to choose
	/// between rebuilding and refilling.
	/// </summary>
	private int _displayCount;
	/// <summary>
	/// Set by UISoulStoreItem just before it calls Buy and read by OnBuyStoreItemSuccess, so it
	/// must be assigned before any purchase can succeed.
	/// </summary>
	private SoulStoreItem _curBuyItem;
	private bool _showing;
	private bool _detailOpen;
	/// <summary>
	/// Widgets in creation order, so entry i shows store item i. The list is cleared together with
	/// the grid children.
	/// </summary>
	private List<UISoulStoreItem> _uiSoulStoreItems = new List<UISoulStoreItem>();
	public static UISoulStore.OpenSourceType _openSource = UISoulStore.OpenSourceType.OpenSourceRaidBoss;

	public SoulStoreItem CurBuyItem
	{
		get
		{
			return this._curBuyItem;
		}
		set
		{
			this._curBuyItem = value;
		}
	}

	public bool DetailOpen
	{
		get
		{
			return this._detailOpen;
		}
	}

	private RaidBossEventManager RaidBossMgr
	{
		get
		{
			return RaidBossEventManager.Instance;
		}
	}

	private void Awake()
	{
		this._backButton.GetComponent<UIButtonMessage>().target = base.gameObject;
		this._backButton.GetComponent<UIButtonMessage>().functionName = "OnBack";
		this._resetButton.GetComponent<UIButtonMessage>().target = base.gameObject;
		this._resetButton.GetComponent<UIButtonMessage>().functionName = "OnRefrshItems";
		this._defaultPanelPos = this._panel.transform.localPosition;
	}

	private void OnDestroy()
	{
		this.ClearStoreItem();
	}

	/// <summary>
	/// Static, so every instance shares it. It is raised when store data arrives and consumed by
	/// the next Update, which clears it before redrawing so that one raise gives one redraw.
	/// </summary>
	public static bool _refreshHcAndSc;
 
	/// <summary>
	/// Panel position captured in Awake and again before each in-place refill, then restored after
	/// the frame the panel spends at depth 1000.
	/// </summary>
	private Vector3 _defaultPanelPos;

	private void Update()
	{
		if (UISoulStore._refreshHcAndSc)
		{
			UISoulStore._refreshHcAndSc = false;
			this.UpdateScAndHc();
		}
		// With six or fewer items the arrows keep whatever state they had. Above six, each arrow
		// hides when the scroll bar is within 0.01 of its end; for example, a value of 0.995 hides
		// only the right arrow.
		if (this._uiSoulStoreItems.Count <= 6)
		{
			return;
		}
		if (this._scrollBar.scrollValue > 0.99f)
		{
			this._rightArrow.gameObject.SetActive(false);
		}
		else
		{
			this._rightArrow.gameObject.SetActive(true);
		}
		if (this._scrollBar.scrollValue < 0.01f)
		{
			this._leftArrow.gameObject.SetActive(false);
		}
		else
		{
			this._leftArrow.gameObject.SetActive(true);
		}
	}

	private void OnInitialize()
	{
		this._showing = true;
		KontagentManager.Instance.TrackNAV("ENTERED_ARMY_STORE", "Button");
		PlayerInfoManager.Singleton.SaveFlag = false;
		this.UpdateScAndHc();
		// Handlers are attached before InitSoulStore asks for the data, so the OK and fail
		// callbacks already have a listener when the manager reports.
		SoulStoreManager.Instance._onAccessOK += new SoulStoreManager.FUNCTION_VOID(this.OnGetSoulStoreItemsDataSucceed);
		SoulStoreManager.Instance._onAccessFail += new SoulStoreManager.FUNCTION_VOID(this.OnGetSoulStoreItemsDataFailed);
		SoulStoreManager.Instance._onBuySuccess += new SoulStoreManager.FUNCTION_VOID(this.OnBuyStoreItemSuccess);
		this.RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BREAKTIMELEFT_UPDATED, new Action(this.OnUpdateBreakTimeLeft));
		this.RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, new Action(this.OnBreakEnd));
		this.InitSoulStore();
		// The break timer is fetched only when it is not already valid. Its updates then arrive
		// through the BREAKTIMELEFT_UPDATED handler registered above.
		if (!this.RaidBossMgr.eventInfo.breakTimer.IsValid)
		{
			this.RaidBossMgr.RequestEventInfo();
		}
		// Stays blank until the first break-time update fills it.
		this._refreshTimeLeft.text = string.Empty;
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Push(this, base.gameObject, new BackKeyManager.BackDelegate(this.OnBack), System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
		}
	}

	private void OnClose()
	{
		this._showing = false;
		// Removing a freshly built delegate works because C# delegates compare equal by target and
		// method, so these lines detach exactly the handlers added in OnInitialize.
		SoulStoreManager.Instance._onAccessOK -= new SoulStoreManager.FUNCTION_VOID(this.OnGetSoulStoreItemsDataSucceed);
		SoulStoreManager.Instance._onAccessFail -= new SoulStoreManager.FUNCTION_VOID(this.OnGetSoulStoreItemsDataFailed);
		SoulStoreManager.Instance._onBuySuccess -= new SoulStoreManager.FUNCTION_VOID(this.OnBuyStoreItemSuccess);
		this.RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BREAKTIMELEFT_UPDATED, new Action(this.OnUpdateBreakTimeLeft));
		this.RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, new Action(this.OnBreakEnd));
		// The store's own back-key entry goes before the screen it returns to pushes its own.
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Pop();
		}
		// With the evolution source the store only closes itself. The inventory's evolution
		// materials are redrawn only if the Inventory UI is open.
		if (UISoulStore._openSource == UISoulStore.OpenSourceType.OpenSourceRaidBoss)
		{
			UIManager.Instance.CloseUI("SoulStore");
			UIManager.Instance.OpenUI("UIRaidBossMain", null);
		}
		else if (UISoulStore._openSource == UISoulStore.OpenSourceType.OpenSourceEvolution)
		{
			UIManager.Instance.CloseUI("SoulStore");
			if (UIManager.Instance.IsUIOpened("Inventory"))
			{
				this.RefreshEvolutionMaterials();
			}
		}
	}

	public void OnBack()
	{
		this.OnClose();
	}

	/// <summary>
	/// Walks from the Inventory UI to UIInventory, then to its evolution panel and its UIEvolution,
	/// returning silently at the first missing link.
	/// </summary>
	private void RefreshEvolutionMaterials()
	{
		GameObject inventoryUI = UIManager.Instance.GetUI("Inventory");
		if (inventoryUI == null)
		{
			return;
		}
		UIInventory inventory = inventoryUI.GetComponent<UIInventory>();
		if (inventory == null)
		{
			return;
		}
		GameObject evolutionPanel = inventory.EvolutionPanel;
		if (evolutionPanel == null)
		{
			return;
		}
		UIEvolution evolution = evolutionPanel.GetComponent<UIEvolution>();
		if (evolution == null)
		{
			return;
		}
		evolution.UpdateMaterialsDisplay();
	}

	public void OnRefrshItems()
	{
		int hardCurrency = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
		int refreshHC = SoulStoreManager.Instance._refreshHC;
		// An equal balance counts as enough: with 50 HC and a refresh cost of 50, the confirmation
		// box is shown.
		if (hardCurrency >= refreshHC)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_REFRESH_RAIDBOSS_STORE"), string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(this.OnTapRefreshBtn), true);
			return;
		}
		string msg = Localization.instance.Get("IDS_HC_NOT_ENOUGH");
		UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(this.HcHotEnoughCallBack), true);
	}

	public void OnTapRefreshBtn(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			KontagentManager.Instance.TrackECO("HC_SINK", "refrese_shop", "0", new int?(SoulStoreManager.Instance._refreshHC), null);
			// Passes true, where the plain fetch in InitSoulStore passes false.
			SoulStoreManager.Instance.DownloadSoulStoreAttributes(true);
		}
	}

	public void HcHotEnoughCallBack(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			KontagentManager.Instance.TrackEnterIAP(true, false);
			UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
		}
		else if (buttonID == ID_BUTTON.ID_CANCEL)
		{
			PluginManager.Instance.ShowPlayHaven_InsufficientHC();
		}
	}

	private void OnGetSoulStoreItemsDataSucceed()
	{
        // Widget construction runs as a coroutine because it waits a frame between clearing and
        // rebuilding.
        StartCoroutine(InitSoulStoreItems());

		UISoulStore._refreshHcAndSc = true;
	}

	private void OnGetSoulStoreItemsDataFailed()
	{
	}

	private void OnBuyStoreItemSuccess()
	{
		ItemData itemData = DataManager.Instance.GetItemData(this._curBuyItem._itemid);
		// _discount holds the sale price itself, not an amount off. A prize of 100 with a discount
		// of 80 logs 80; a discount of 0 logs 100.
		int price = (this._curBuyItem._discount > 0) ? this._curBuyItem._discount : this._curBuyItem._prize;
		if (this._curBuyItem._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE)
		{
			int shard = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard;
			KontagentManager.Instance.TrackSsECO("TC_SINK", itemData._type.ToString(), itemData._kontagentId, price, shard);
		}
		else if (this._curBuyItem._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.HC)
		{
			KontagentManager.Instance.TrackECO("HC_SINK", "army_store", itemData._kontagentId, new int?(price), null);
			TieredSpenderHcManager.Instance.CheckTieredSpenderHcState();
		}
		// Requests the list again, so the bought item's changed entry is drawn when the manager
		// reports success.
		this.InitSoulStore();
	}

	private void OnUpdateBreakTimeLeft()
	{
		string text = Localization.instance.Get("IDS_RAIDBOSS_STORE_REFRESH_TIME");
		string timeLeft = this.RaidBossMgr.eventInfo.breakTimer.TimeLeft;
		text = string.Format(text, timeLeft);
		this._refreshTimeLeft.text = text;
	}

	/// <summary>
	/// When the break ends, both the store list and the event info, which holds the break timer,
	/// are requested again.
	/// </summary>
	private void OnBreakEnd()
	{
		this.InitSoulStore();
		this.RaidBossMgr.RequestEventInfo();
	}

	private void InitSoulStore()
	{
		SoulStoreManager.Instance.DownloadSoulStoreAttributes(false);
	}

	/// <summary>
	/// Rebuilds or refills the item widgets from the manager's list, then resets the scroll bar and
	/// the layout. An empty list leaves everything as it was.
	/// </summary>
	private IEnumerator InitSoulStoreItems()
	{
		int count = SoulStoreManager.Instance._soulStoreItemList.Count;

		if (count <= 0)
		{
			yield break;
		}
		int refreshCost = SoulStoreManager.Instance._refreshHC;
		this._refreshCostLabel.text = Utils.GetSplitNumberString(refreshCost);
		// The per-grid count is count / grids + count % grids, and the loop stops once idx reaches
		// count. For example, 11 items in 2 grids give 5 + 1 = 6, so the first grid holds 6 and
		// the second 5; 7 items in 3 grids give 3, 3 and 1.
		int countInRow = count / this._uiGrids.Length + count % this._uiGrids.Length;
		// Widgets are rebuilt only when none exist or the item count changed. Otherwise the
		// existing widgets are refilled in place.
		if (this._uiSoulStoreItems.Count == 0 || count != this._displayCount)
		{
            this.ClearStoreItem();
			// Object.Destroy takes effect at the end of the frame. Waiting one frame lets the old
			// children leave the grids before new ones are added and repositioned.
			yield return null;
			int idx = 0;
			for (int i = 0; i < this._uiGrids.Length; i++)
			{
				for (int j = 0; j < countInRow; j++)
				{
					GameObject go = NGUITools.AddChild(this._uiGrids[i].gameObject, this._uiSoulStoreItem, true);
					SoulStoreItem item = SoulStoreManager.Instance._soulStoreItemList[idx];
					UISoulStoreItem uiSoulStoreItem = go.GetComponent<UISoulStoreItem>();
					this._uiSoulStoreItems.Add(uiSoulStoreItem);
					// The index is 1-based (idx + 1), and it is the value UISoulStoreItem later
					// passes to Buy.
					uiSoulStoreItem.FillItemData(item, idx + 1, this);
					idx++;
					if (idx == count)
					{
						break;
					}
				}
			}

		}
		else
		{

			this._defaultPanelPos = this._panel.transform.localPosition;
			// The panel is pushed to z 1000 for the frame in which the widgets are refilled, then
			// returned to the captured position.
			this._panel.transform.localPosition = new Vector3(this._defaultPanelPos.x, this._defaultPanelPos.y, 1000f);

			for (int i = 0; i < this._uiSoulStoreItems.Count; i++)
			{
				this._uiSoulStoreItems[i].FillItemData(SoulStoreManager.Instance._soulStoreItemList[i], i + 1, this);
			}
			yield return null;
			this._panel.transform.localPosition = this._defaultPanelPos;
		}
		this._displayCount = count;
		this._scrollBar.scrollValue = 0f;
		this.RefreshStoreList();
	}

	/// <summary>
	/// Clears the list before destroying the children. The destroyed objects stay in the hierarchy
	/// until the frame ends.
	/// </summary>
	private void ClearStoreItem()
	{
		this._uiSoulStoreItems.Clear();
		for (int i = 0; i < this._uiGrids.Length; i++)
		{
			foreach (Transform child in this._uiGrids[i].gameObject.transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	private void RefreshStoreList()
	{
		for (int i = 0; i < this._uiGrids.Length; i++)
		{
			this._uiGrids[i].Reposition();
		}
		this._uiDraggablePanel.ResetPosition();
	}

	public void UpdateScAndHc()
	{
		AccountProfile accountProfile = PlayerInfoManager.Singleton.AccountProfile;
		// Both values are capped for display only: a balance above MAX_CURRENCY_VALUE_FOR_DISPLAY
		// shows the cap, while purchase checks use the real amounts.
		int hc = (accountProfile.HardCurrency <= EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY) ? accountProfile.HardCurrency : EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY;
		int soulShard = accountProfile.CurPlayerProfile.SoulShard;
		soulShard = ((soulShard <= EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY) ? soulShard : EW_CONST.MAX_CURRENCY_VALUE_FOR_DISPLAY);
		this._hcLabel.text = Utils.GetSplitNumberString(hc);
		this._ssLabel.text = Utils.GetSplitNumberString(soulShard);
	}

	public void ShowItemDetailPanel(SoulStoreItem itemSoulStore, Transform itemTf)
	{
		this._detailOpen = true;
		this._itemDetailObj.SetActive(true);
		// Builds a one-unit inventory entry with generated attributes, so the detail panel can
		// show the store item as it shows an inventory item.
		ItemInventory itemInventory = new ItemInventory();
		itemInventory._itemDataId = itemSoulStore._itemid;
		itemInventory._amount = 1;
		itemInventory._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
		itemInventory._isNew = true;
		PlayerProfile.CreateAttribute(DataManager.Instance.GetItemData(itemInventory._itemDataId), itemInventory._equipAttList);
		// The item's position is converted into the scroll panel's parent space. At x >= 0 the
		// detail goes to the left anchor, otherwise to the right, which places it on the side
		// opposite the item.
		if (this._uiDraggablePanel.transform.parent.InverseTransformPoint(itemTf.position).x >= 0f)
		{
			this._itemDetailPanel.transform.localPosition = this._detailPanLeftPos.localPosition;
		}
		else
		{
			this._itemDetailPanel.transform.localPosition = this._detailPanRightPos.localPosition;
		}
		this._itemDetailPanel.Show(itemInventory);
	}

	public void CloseItemDetailPanel()
	{
		this._detailOpen = false;
		this._itemDetailObj.SetActive(false);
	}

	private void OnBtnClickedBuyHC()
	{
		KontagentManager.Instance.TrackIAP("HUD", "IAP_ADD_CURRENCY_CLICKED", null);
		KontagentManager.Instance.TrackEnterIAP(true, true);
		UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
	}
}
