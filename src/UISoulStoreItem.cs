/*
 * Renders one store entry and handles input on it. FillItemData resets every visual part from a
 * SoulStoreItem and stores the owning UISoulStore and the 1-based index. Holding the entry still
 * for _pressTimeThreshold seconds opens the owner's detail panel; moving it before then cancels
 * the press, and releasing it closes an open panel. Buying checks the balance in the item's
 * currency, then bag space, then asks for confirmation; on OK it records the item as the owner's
 * CurBuyItem and sends the index to SoulStoreManager.Buy. A shortfall opens a message box, and for
 * hard currency it offers the purchase shortcut.
 */
using System;
using UnityEngine;

public class UISoulStoreItem : MonoBehaviour
{
	public UITexture _itemIcon;
	public UISprite _itemBG;
	public UISprite _itemBorder;
	public UILabel _sellPrice;
	public GameObject _hcIcon;
	public GameObject _ssIcon;
	public UILabel _sellCount;
	public GameObject _sellOutObj;
	public UILabel _gxMaxLabel;
	public GameObject _discountIconObj;
	public UIImageButton _buyBtn;
	public UISprite _buyIcon;
	private string _itemId;
	private SoulStoreItem _item;
	private bool _pressed;
	private float _pressTime;
	/// <summary>
	/// Seconds a press must last. At 60 frames per second, about 30 frames of deltaTime reach 0.5.
	/// </summary>
	public float _pressTimeThreshold = 0.5f;
	/// <summary>
	/// World-space distance the entry may drift while pressed. Any larger move, such as a scroll
	/// drag, cancels the press.
	/// </summary>
	public float _pressDistOffsetThreshold = 0.001f;
	private Vector3 _pressPos;

	public UISoulStore _uiSoulStore { get; set; }

	public int Index { get; set; }

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
	}

	private void OnDisable()
	{
	}

	private void Update()
	{
		this.ProcessItemTouch();
	}

	/// <summary>
	/// Every visual element is reset on each call because the store reuses widgets when it refills
	/// in place.
	/// </summary>
	public void FillItemData(SoulStoreItem item, int index, UISoulStore uistore)
	{
		this.Index = index;
		this._uiSoulStore = uistore;
		this._item = item;
		ItemData itemData = DataManager.Instance.GetItemData(item._itemid);
		this._itemId = item._itemid;
		int count = item._count;
		int currencyType = item._currencyType;
		// The sale price replaces the list price whenever _discount is positive.
		int price = (item._discount > 0) ? item._discount : item._prize;
		bool isToken = false;
		string[] k_token_names = EW_CONST.k_token_names;
		// Matches the item id against the token name list. A match gets the same border tier as
		// drills, runes, gems and drugs.
		for (int i = 0; i < k_token_names.Length; i++)
		{
			string tokenName = k_token_names[i];
			if (this._itemId == tokenName)
			{
				isToken = true;
				break;
			}
		}
		this._itemIcon.mainTexture = UIUtils.LoadTexture(itemData);
		this._hcIcon.SetActive(false);
		this._ssIcon.SetActive(false);
		if (currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE)
		{
			this._ssIcon.SetActive(true);
		}
		else if (currencyType == (int)SOUL_STORE_CURRENCY_TYPE.HC)
		{
			this._hcIcon.SetActive(true);
		}
		this._discountIconObj.SetActive(false);
		if (item._discount > 0)
		{
			this._discountIconObj.SetActive(true);
		}
		this._sellPrice.text = Utils.GetSplitNumberString(price);
		if (isToken || itemData._type == ItemType.Drill || itemData._type == ItemType.Rune || itemData._type == ItemType.Gem || itemData._type == ItemType.Drug)
		{
			UIUtils.SetBorder(this._itemBorder, 4, itemData._pvpPower > 0f);
		}
		else
		{
			UIUtils.SetBorder(this._itemBorder, 0, itemData._pvpPower > 0f);
		}
		this._sellOutObj.SetActive(false);
		this._sellCount.gameObject.SetActive(true);
		this._buyBtn.isEnabled = true;
		this._buyIcon.spriteName = "button1_green";
		// The stock count decides the layout: 3 shows "x3", 1 hides the count, and 0 or less marks
		// the entry sold out with a disabled button.
		if (count > 1)
		{
			this._sellCount.text = "x" + count;
		}
		else if (count == 1)
		{
			this._sellCount.gameObject.SetActive(false);
		}
		else
		{
			this._buyBtn.isEnabled = false;
			this._sellOutObj.SetActive(true);
			this._sellCount.text = string.Empty;
			this._buyIcon.spriteName = "button1_disabled";
		}
		// _rareLevel is used directly as an index into the colour sprite table.
		this._itemBG.spriteName = UIGlobalSettings._colorSprites[itemData._rareLevel];
		// Equipment gets a comparison text against the player's item equipped in the same part;
		// other items show none.
		if (ItemInventory.IsEquipment(itemData))
		{
			ItemInventory itemInventory = new ItemInventory();
			itemInventory._itemDataId = this._itemId;
			itemInventory._amount = 1;
			itemInventory._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
			itemInventory._isNew = true;
			PlayerProfile.CreateAttribute(itemData, itemInventory._equipAttList);
			ItemInventory currentEqupedItem = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetCurrentEqupedItem(itemData._part);
			string compareMaxScore = itemInventory.GetCompareMaxScore(currentEqupedItem);
			this._gxMaxLabel.text = compareMaxScore;
		}
		else
		{
			this._gxMaxLabel.text = string.Empty;
		}
	}

	private void ProcessItemTouch()
	{
		if (this._pressed)
		{
			// The distance check runs first, so an entry moved by scrolling is released before its
			// timer can reach the threshold.
			if (Vector3.Distance(this._pressPos, base.transform.position) >= this._pressDistOffsetThreshold)
			{
				this.OnItemReleased();
				return;
			}
			this._pressTime += Time.deltaTime;
			if (this._pressTime >= this._pressTimeThreshold)
			{
				this._uiSoulStore.ShowItemDetailPanel(this._item, base.transform);
				// _pressed is cleared so the panel opens once per press; _pressTime is reset only
				// on release.
				this._pressed = false;
			}
		}
	}

	private void OnItemPressed()
	{
		this._pressed = true;
		this._pressPos = base.transform.position;
	}

	private void OnItemReleased()
	{
		this._pressed = false;
		this._pressTime = 0f;
		if (this._uiSoulStore.DetailOpen)
		{
			this._uiSoulStore.CloseItemDetailPanel();
		}
	}

	private void OnClickBuy()
	{
		if (this.HaveEnoughSsAndHc(this._item))
		{
			ItemData itemData = DataManager.Instance.GetItemData(this._item._itemid);
			// Drugs and tokens skip the bag check. Other items need the inventory count to be
			// below BagSize; for example, 40 items in a bag of 40 blocks the purchase.
			if (itemData._type != ItemType.Drug && itemData._type != ItemType.Token && PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory.Count >= PlayerInfoManager.Singleton.AccountProfile.BagSize)
			{
				this.ShowInventoryFull();
				return;
			}
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(this.OnClickBuyButton), true);
			return;
		}
		this.ShowNotEnoughPopup(this._item);
	}

	public void OnClickBuyButton(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			this._uiSoulStore.CurBuyItem = this._item;
			// CurBuyItem is set before Buy because the owner's success handler reads it. The
			// second argument is 1 for a discounted item and 0 otherwise.
			SoulStoreManager.Instance.Buy(this.Index, (this._item._discount > 0) ? 1 : 0);
		}
	}

	private bool HaveEnoughSsAndHc(SoulStoreItem item)
	{
		AccountProfile accountProfile = PlayerInfoManager.Singleton.AccountProfile;
		int price = (item._discount > 0) ? item._discount : item._prize;
		if (item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE)
		{
			if (accountProfile.CurPlayerProfile.SoulShard >= price)
			{
				return true;
			}
		}
		else if (item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.HC && accountProfile.HardCurrency >= price)
		{
			return true;
		}
		// Any currency type other than soul slice or HC counts as unaffordable, and
		// ShowNotEnoughPopup shows nothing for such a type.
		return false;
	}

	public void ShowNotEnoughPopup(SoulStoreItem item)
	{
		if (item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE)
		{
			this.ShowSsHotEnough();
			return;
		}
		if (item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.HC)
		{
			this.ShowHcHotEnough();
		}
	}

	private void ShowSsHotEnough()
	{
		string msg = Localization.instance.Get("IDS_SS_NOT_ENOUGH");
		UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OK, null, true);
	}

	private void ShowHcHotEnough()
	{
		string msg = Localization.instance.Get("IDS_HC_NOT_ENOUGH");
		UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(this.HcHotEnoughCallBack), true);
	}

	private void HcHotEnoughCallBack(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			this.GotoHc();
			return;
		}
		if (buttonID == ID_BUTTON.ID_CANCEL)
		{
			PluginManager.Instance.ShowPlayHaven_InsufficientHC();
		}
	}

	public void GotoHc()
	{
		KontagentManager.Instance.TrackEnterIAP(true, false);
		UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
	}

	private void ShowInventoryFull()
	{
		string msg = Localization.instance.Get("IDS_CGS_ERROR_148");
		UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OK, null, true);
	}
}
