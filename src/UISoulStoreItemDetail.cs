/*
 * Shows the detail card for one soul store entry and sends a buy request for it. Show records the
 * entry, its list index and the owning store panel, and fills price, icon and border through
 * SetItemGroup. It then builds a temporary one-unit ItemInventory from the entry's item id, which
 * supplies either the non-equipment text or the equipment score, fusion and rune rows. BuyItem
 * checks currency and bag room before asking SoulStoreManager to buy by index. While enabled, the
 * component listens for the manager's success callback, which logs the spend and closes the card;
 * Update runs an eight-second fade cycle over the fusion labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISoulStoreItemDetail : MonoBehaviour
{
	public UILabel _name;
	public UILabel _description;
	public UILabel _description_rune;
	public UISprite _typeIcon;
	public UISprite _scoreIcon;
	public UILabel _scoreValue;
	public UILabel _maxScoreValue;
	public UILabel _fusionLevelValue;
	public UILabel _fusionLevelTitle;
	public UILabel _currentValue;
	public UISlider _progressBar;
	public UILabel _requireLevelValue;
	public UILabel _requireLevelValueOk;
	/// <summary>
	/// Show clears indices 0 to 6 of this array, so it must hold at least seven labels; attribute
	/// lines are drawn into the same array.
	/// </summary>
	public UILabel[] _attributes = new UILabel[7];
	public Color[] _nameColor = new Color[5];
	/// <summary>
	/// Set by Show for equipment when the current player level is below the item's enable level; it
	/// decides whether the requirement text is wrapped in a colour tag.
	/// </summary>
	private bool _showRequireLevel;
	private UIInventoryItem _currentUIItem;
	/// <summary>
	/// Seconds into the eight-second fade cycle; FadeEffect advances it each frame and Show resets
	/// it to 1.
	/// </summary>
	private float _time;
	private float _titleAlpha;
	private float _currentValueAlpha;
	public GameObject _socket;
	public UITexture _runeIcon;
	public UILabel _runeAttribute;
	public UITexture _itemIcon;
	public UISprite _itemBG;
	public UISprite _itemBorder;
	public GameObject _hcIcon;
	public GameObject _ssIcon;
	public UILabel _sellCount;
	public UILabel _sellPrice;
	public Color _discountPriceColor;
	public UIImageButton _buyBtn;

	private UIInventory _uiInventory;

	/// <summary>
	/// Write-only: the value is stored but nothing in this class reads it.
	/// </summary>
	public UIInventory UIInventory
	{
		set
		{
			this._uiInventory = value;
		}
	}

	private void OnEnable()
	{
		// Subscribes on enable and unsubscribes in OnDisable. Delegate.Remove matches by target
		// and method, so the new delegate built there removes this one, and a disabled card gets
		// no success calls.
		SoulStoreManager.Instance._onBuySuccess = (SoulStoreManager.FUNCTION_VOID)Delegate.Combine(SoulStoreManager.Instance._onBuySuccess, new SoulStoreManager.FUNCTION_VOID(this.OnBuyStoreItemSuccess));
	}

	private void OnDisable()
	{
		SoulStoreManager.Instance._onBuySuccess = (SoulStoreManager.FUNCTION_VOID)Delegate.Remove(SoulStoreManager.Instance._onBuySuccess, new SoulStoreManager.FUNCTION_VOID(this.OnBuyStoreItemSuccess));
	}

	public void Update()
	{
		this.FadeEffect();
	}

	/// <summary>
	/// Frame-driven cycle: the title and value fade in over seconds 0 to 1, hold until 3 and fade
	/// out by 4; the current value then fades in until 5, holds until 7 and fades out by 8. For
	/// example, _time 3.5 gives title alpha 0.5, and 7.25 gives current-value alpha 0.75.
	/// </summary>
	public void FadeEffect()
	{
		this._time += Time.deltaTime;
		// Wrapping to 0 restarts the cycle, so the title fades in again from alpha 0.
		if (this._time > 8f)
		{
			this._time = 0f;
		}
		if (this._time >= 0f && this._time < 1f)
		{
			this._titleAlpha = this._time;
			this._currentValueAlpha = 0f;
		}
		else if (this._time >= 1f && this._time < 3f)
		{
			this._titleAlpha = 1f;
			this._currentValueAlpha = 0f;
		}
		else if (this._time >= 3f && this._time < 4f)
		{
			this._titleAlpha = 4f - this._time;
			this._currentValueAlpha = 0f;
		}
		else if (this._time >= 4f && this._time < 5f)
		{
			this._titleAlpha = 0f;
			this._currentValueAlpha = this._time - 4f;
		}
		else if (this._time >= 5f && this._time < 7f)
		{
			this._titleAlpha = 0f;
			this._currentValueAlpha = 1f;
		}
		else if (this._time >= 7f && this._time < 8f)
		{
			this._titleAlpha = 0f;
			this._currentValueAlpha = 8f - this._time;
		}
		// Alphas are applied every frame, including for non-equipment, where these labels hold
		// empty text.
		this._currentValue.alpha = this._currentValueAlpha;
		this._fusionLevelTitle.alpha = this._titleAlpha;
		this._fusionLevelValue.alpha = this._titleAlpha;
	}

	private int _itemIndex;

	private SoulStoreItem _item;

	private UISoulStore _uiSoulStorePanel;

	/// <summary>
	/// Must run before BuyItem or a success callback, because both read _item, and the callback
	/// also reads the panel stored here.
	/// </summary>
	public void Show(SoulStoreItem item, int index, UISoulStore uiStorePanel)
	{
		this._itemIndex = index;
		this._item = item;
		this._uiSoulStorePanel = uiStorePanel;
		this.SetItemGroup(item);
		// A throwaway inventory entry with amount 1 and a fresh EquipAttList, used only to reuse
		// ItemInventory's text and score helpers for a store entry that the player does not own.
		ItemInventory itemInventory = new ItemInventory();
		itemInventory._itemDataId = item._itemid;
		itemInventory._amount = 1;
		itemInventory._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
		itemInventory._isNew = true;
		ItemData itemData = itemInventory.ItemData;
		// The item data and the new attribute list go to CreateAttribute before any attribute,
		// score or rune text below is read from the entry.
		PlayerProfile.CreateAttribute(itemData, itemInventory._equipAttList);
		this._name.text = Localization.instance.Get(itemData._nameIds);
		this._name.color = UIGlobalSettings.Instance.GetColorByEnum(itemInventory.DisplayRareLevel);
		// Non-equipment branch: every equipment row is blanked or hidden first, then runes,
		// vanity/pet items and other items each pick which description label and attribute lines
		// to show.
		if (!itemInventory.IsEquipment())
		{
			this._description.text = Localization.instance.Get(itemData._descriptionIds);
			if (this._description_rune != null)
			{
				this._description_rune.text = Localization.instance.Get(itemData._descriptionIds);
			}
			this._typeIcon.gameObject.SetActive(false);
			this._progressBar.gameObject.SetActive(false);
			this._scoreIcon.gameObject.SetActive(false);
			this._scoreValue.text = string.Empty;
			this._maxScoreValue.text = string.Empty;
			this._fusionLevelValue.text = string.Empty;
			this._fusionLevelTitle.text = string.Empty;
			this._currentValue.text = string.Empty;
			for (int i = 0; i < 7; i++)
			{
				this._attributes[i].text = string.Empty;
			}
			this._requireLevelValue.text = string.Empty;
			if (this._requireLevelValueOk != null)
			{
				this._requireLevelValueOk.text = string.Empty;
			}
			if (itemInventory.IsRune())
			{
				List<string> runeLines = new List<string>();
				ItemInventory.AddRuneAttributeString(runeLines, itemInventory.ItemRuneData);
				// Shows only the first rune attribute line. This relies on AddRuneAttributeString
				// adding at least one entry; an empty list throws here.
				this._attributes[0].text = runeLines[0];
				this._description.gameObject.SetActive(false);
				if (this._description_rune != null)
				{
					this._description_rune.gameObject.SetActive(true);
				}
			}
			else if (itemInventory.IsVanityOrPet())
			{
				List<string> attributeLines = itemInventory.GetCompareAttributeTextWithSelf();
				if (itemInventory.ItemData._pvpPower > 0f)
				{
					string pvpPowerText = itemInventory.GetPvpPowerText();
					attributeLines.Add(pvpPowerText);
				}
				// The plain description shows only when there are no attribute lines, so a vanity
				// or pet item with stats shows the stats instead.
				this._description.gameObject.SetActive(attributeLines.Count == 0);
				if (attributeLines.Count > 0)
				{
					UIUtils.DrawTextChangeLine(this._attributes, attributeLines);
				}
				if (this._description_rune != null)
				{
					this._description_rune.gameObject.SetActive(false);
				}
			}
			else
			{
				this._description.gameObject.SetActive(true);
				if (this._description_rune != null)
				{
					this._description_rune.gameObject.SetActive(false);
				}
			}
			this._socket.SetActive(false);
			this._runeIcon.gameObject.SetActive(false);
			this._runeAttribute.text = string.Empty;
		}
		else
		{
			this._description.text = string.Empty;
			if (this._description_rune != null)
			{
				this._description_rune.text = string.Empty;
			}
			this._typeIcon.gameObject.SetActive(true);
			this._progressBar.gameObject.SetActive(true);
			this._scoreIcon.gameObject.SetActive(true);
			UIFusion.UpdateFusionLevelInfo(itemInventory, this._currentValue, this._progressBar);
			UISprite barSprite = this._progressBar.foreground.GetComponent<UISprite>();
			// At full fusion (current level equal to the level count) the bar gets a different
			// foreground sprite from the one used for partial progress.
			if (itemInventory._fusionLevel == DataManager.Instance.GetFusionLevelCount(itemInventory))
			{
				barSprite.spriteName = "fusion_level_bg_blue";
			}
			else
			{
				barSprite.spriteName = "fusion_level_2";
			}
			this._typeIcon.spriteName = global::UIInventory.GetFilterTypeIconName(itemInventory);
			this._typeIcon.MakePixelPerfect();
			ItemInventory currentEqupedItem = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetCurrentEqupedItem(itemData._part);
			// The score is compared with whatever the player has equipped in the same part, and
			// the rune score string is appended to both the score and the max score.
			this._scoreValue.text = itemInventory.GetCompareScoreWithSelfValue(currentEqupedItem) + itemInventory.GetRuneScoreString();
			this._maxScoreValue.text = Localization.instance.Get("IDS_MAX") + ":" + itemInventory.GetCompareMaxScoreWithSelfValue(currentEqupedItem) + itemInventory.GetRuneScoreString();
			this._fusionLevelTitle.text = Localization.instance.Get("IDS_FUSION_LEVEL");
			this._fusionLevelValue.text = string.Concat(new object[]
			{
				itemInventory._fusionLevel,
				"/",
				DataManager.Instance.GetFusionLevelCount(itemInventory)
			});
			this._requireLevelValue.text = Localization.instance.Get("IDS_REQUIRE_LEVEL") + itemData._enableLevel.ToString();
			this._showRequireLevel = (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel < itemData._enableLevel);
			// The plain requirement label is always hidden here. When the Ok label exists it shows
			// the same text, wrapped in an NGUI colour tag when the player is under level, e.g.
			// level 10 against an enable level of 15.
			this._requireLevelValue.gameObject.SetActive(false);
			if (this._requireLevelValueOk != null)
			{
				string text = Localization.instance.Get("IDS_REQUIRE_LEVEL") + itemData._enableLevel.ToString();
				if (this._showRequireLevel)
				{
					text = "[FF0000]" + text + "[-]";
				}
				this._requireLevelValueOk.text = text;
				this._requireLevelValueOk.gameObject.SetActive(true);
			}
			this._fusionLevelValue.gameObject.SetActive(true);
			this._fusionLevelTitle.gameObject.SetActive(true);
			this._progressBar.gameObject.SetActive(true);
			this._currentValue.gameObject.SetActive(true);
			// Starting at 1 puts the cycle in the hold phase, so the fusion title appears fully at
			// once rather than fading in.
			this._time = 1f;
			List<string> attributeLines = itemInventory.GetCompareAttributeTextWithSelf();
			if (itemInventory.ItemData._pvpPower > 0f)
			{
				string pvpPowerText = itemInventory.GetPvpPowerText();
				attributeLines.Add(pvpPowerText);
			}
			UIUtils.DrawTextChangeLine(this._attributes, attributeLines);
			UIUtils.RefreshRune(itemInventory, this._socket, this._runeIcon, null);
			// Socket state 2 shows the inserted rune's attributes, 1 shows the empty-socket
			// message, and any other value clears the label.
			if (itemInventory._socketState == 2)
			{
				this._runeAttribute.text = itemInventory.GetRuneAttributeString();
			}
			else if (itemInventory._socketState == 1)
			{
				this._runeAttribute.text = Localization.instance.Get("IDS_DES_ITEM_DETAIL_NO_RUNE");
			}
			else
			{
				this._runeAttribute.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Fills the price block, icon, border and count, and decides whether the buy button starts
	/// enabled.
	/// </summary>
	private void SetItemGroup(SoulStoreItem item)
	{
		ItemData itemData = DataManager.Instance.GetItemData(item._itemid);
		int count = item._count;
		int currencyType = item._currencyType;
		// A positive discount replaces the base price. For example, prize 300 with discount 250
		// shows 250 in the discount colour; discount 0 shows 300 in white.
		int price = (item._discount <= 0) ? item._prize : item._discount;
		string itemid = item._itemid;
		bool isToken = false;
		// Tokens are recognised by an exact match of the item id against EW_CONST.k_token_names,
		// not by item type.
		foreach (string tokenName in EW_CONST.k_token_names)
		{
			if (itemid == tokenName)
			{
				isToken = true;
				break;
			}
		}
		this._itemIcon.mainTexture = UIUtils.LoadTexture(itemData);
		this._hcIcon.SetActive(false);
		this._ssIcon.SetActive(false);
		// Both currency icons are hidden first, so an unrecognised currency type shows neither.
		if (currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE)
		{
			this._ssIcon.SetActive(true);
		}
		else if (currencyType == (int)SOUL_STORE_CURRENCY_TYPE.HC)
		{
			this._hcIcon.SetActive(true);
		}
		this._sellPrice.color = Color.white;
		if (item._discount > 0)
		{
			this._sellPrice.color = this._discountPriceColor;
		}
		this._sellPrice.text = Utils.GetSplitNumberString(price);
		// Tokens and drill, rune, gem and drug items get border style 4 and everything else gets
		// 0; the flag passed marks items with PvP power.
		if (isToken || itemData._type == ItemType.Drill || itemData._type == ItemType.Rune || itemData._type == ItemType.Gem || itemData._type == ItemType.Drug)
		{
			UIUtils.SetBorder(this._itemBorder, 4, itemData._pvpPower > 0f);
		}
		else
		{
			UIUtils.SetBorder(this._itemBorder, 0, itemData._pvpPower > 0f);
		}
		// The count suffix appears only for bundles, e.g. 3 gives "x3"; a count of 1 or less
		// leaves it blank.
		if (count > 1)
		{
			this._sellCount.text = "x" + count;
		}
		else
		{
			this._sellCount.text = string.Empty;
		}
		// The background sprite is indexed by rare level, so the rare level must be a valid index
		// into _colorSprites.
		this._itemBG.spriteName = UIGlobalSettings._colorSprites[itemData._rareLevel];
		this._buyBtn.isEnabled = true;
		// Only soul-slice entries can start disabled. Hard-currency entries stay clickable so that
		// BuyItem can offer the purchase prompt.
		if (this._item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE && !this.HaveEnoughSsAndHc(this._item))
		{
			this._buyBtn.isEnabled = false;
		}
	}

	/// <summary>
	/// Checks run in order: currency, then bag space, then the buy request. Each failure returns
	/// before SoulStoreManager.Buy is called.
	/// </summary>
	public void BuyItem()
	{
		if (this._item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.SOUL_SLICE)
		{
			// A soul-slice shortfall returns with no message; the button is normally already
			// disabled by SetItemGroup in that case.
			if (!this.HaveEnoughSsAndHc(this._item))
			{
				return;
			}
		}
		else if (this._item._currencyType == (int)SOUL_STORE_CURRENCY_TYPE.HC && !this.HaveEnoughSsAndHc(this._item))
		{
			string text = Localization.instance.Get("IDS_SS_NOT_ENOUGH");
			UIMessageBoxManager.Instance.ShowMessageBox(text, string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(this.HcHotEnoughCallBack), true);
			return;
		}
		ItemData itemData = DataManager.Instance.GetItemData(this._item._itemid);
		// Drug and token purchases skip the bag-space check, so they can be bought with a full
		// bag.
		if (itemData._type != ItemType.Drug && itemData._type != ItemType.Token)
		{
			// The bag counts as full once the item count reaches BagSize, e.g. 60 items in a
			// 60-slot bag.
			if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory.Count >= PlayerInfoManager.Singleton.AccountProfile.BagSize)
			{
				this.ShowInventoryFull();
				return;
			}
		}
		// The second argument is 1 when the entry is discounted and 0 otherwise, matching the
		// price rule used for display.
		SoulStoreManager.Instance.Buy(this._itemIndex, (this._item._discount <= 0) ? 0 : 1);
	}

	/// <summary>
	/// Callback for the insufficient-currency prompt: OK opens the in-app purchase shortcut and is
	/// tracked, and Cancel shows the insufficient-HC placement.
	/// </summary>
	private void HcHotEnoughCallBack(ID_BUTTON buttonID)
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

	private void ShowInventoryFull()
	{
		string text = Localization.instance.Get("IDS_CGS_ERROR_148");
		UIMessageBoxManager.Instance.ShowMessageBox(text, string.Empty, MB_TYPE.MB_OK, null, true);
	}

	/// <summary>
	/// Uses the same discount-over-price rule as the display. For example, 200 shards against a
	/// price of 250 gives false; any currency type other than the two handled also gives false.
	/// </summary>
	private bool HaveEnoughSsAndHc(SoulStoreItem item)
	{
		AccountProfile accountProfile = PlayerInfoManager.Singleton.AccountProfile;
		int price = (item._discount <= 0) ? item._prize : item._discount;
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
		return false;
	}

	private void OnBuyStoreItemSuccess()
	{
		// Uses the entry stored by Show, so the logged amount is the discounted price when one
		// applies.
		ItemData itemData = DataManager.Instance.GetItemData(this._item._itemid);
		int price = (this._item._discount <= 0) ? this._item._prize : this._item._discount;
		KontagentManager.Instance.TrackECO("TC_SINK", itemData._type.ToString(), itemData._kontagentId, price, null);
		// The panel is null-checked because Show may have been given no panel; in that case the
		// card stays open.
		if (this._uiSoulStorePanel != null)
		{
			this._uiSoulStorePanel.CloseItemDetailPanel();
		}
	}
}
