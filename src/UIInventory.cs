using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Utils;
using zenmetor.Telbeto;

/// <summary>
/// The inventory screen: a grid of the current profile's items, the fusion panel of the item picked,
/// the choice of its fusion materials in the grid, and the fusion result. The list it shows is also
/// the server's copy of the inventory (the player attribute ATTR_INVENTORY), which the server's
/// item requests name items in by place.
/// </summary>
public class UIInventory : MonoBehaviour
{
	/// <summary>The sprite of the inventory filter an item falls under: its part.</summary>
	public static string GetFilterTypeIconName(ItemInventory itemInventory)
	{
		return "filter_" + itemInventory.ItemData._part;
	}

	/// <summary>Puts an item at its cell of the grid, as the grid's layout will.</summary>
	public static void InitItemPosition(UIGrid grid, GameObject item, int index)
	{
		item.transform.localPosition = grid.arrangement == UIGrid.Arrangement.Horizontal
			? new Vector3(index * grid.cellWidth, 0f, 0f)
			: new Vector3(0f, -index * grid.cellHeight, 0f);
	}

	/// <summary>
	/// Moves an icon to just left of a centred label's text, its width estimated at half the
	/// label's font size (its scale) a character.
	/// </summary>
	public static void IconLeftOfLabel(Transform icon, UILabel label)
	{
		Vector3 labelPos = label.transform.localPosition;
		float textWidth = label.text.Length * label.transform.localScale.x * 0.5f;
		icon.localPosition = new Vector3(labelPos.x - textWidth / 2f - icon.localScale.x / 2f, icon.localPosition.y, icon.localPosition.z);
	}

	/// <summary>The panel open over the list: none (browsing) or the fusion panel.</summary>
	public enum STATE
	{
		PREVIEW,
		FUSION,
		EVOLUTION,
	}

	/// <summary>The player attribute that holds the server's copy of the inventory.</summary>
	public const string ATTR_INVENTORY = "inventory";
	/// <summary>The player attribute that holds the gear scores the server works out: {"mage", "warrior", "monk"}.</summary>
	public const string ATTR_GEAR_SCORE = "gearscore";
	/// <summary>The most materials one fusion takes: the fusion panel's slots.</summary>
	public const int MAX_FUSION_ITEMS = 6;

	public static UIInventory Instance { get; private set; }

	public UIGrid _grid;
	public UIInventoryItem _itemPrefab;
	public UIFusion _fusion;
	/// <summary>The evolution panel (UIEvolution) of the item picked, and its button.</summary>
	public GameObject _evolutionPanel;
	public GameObject _evolutionButton;
	/// <summary>The combine-rune popup of the rune picked, and its button.</summary>
	public UIInventoryCombineRune _combineRune;
	public GameObject _combineRuneButton;
	/// <summary>The item detail panel; the evolution panel names items in its rarity colours.</summary>
	public UIInventoryDetail _detailPanel;
	public GameObject _fusionButton;
	/// <summary>The currency buttons and the close button at the top, locked while a fusion plays.</summary>
	public GameObject[] _topButtons;
	public UILabel _scLabel;
	public UILabel _hcLabel;
	/// <summary>Shown while materials are chosen: how many, the XP and coins they come to, and OK / Cancel.</summary>
	public GameObject _selectPanel;
	public UILabel _selectedInfo;
	public UILabel _selectXp;
	public UILabel _selectSc;
	public GameObject _selectOkButton;
	public GameObject _selectCancelButton;
	public GameObject _fusionResultPanel;
	public UILabel _fusionResultLevel;
	public UILabel[] _fusionResultAttributes = new UILabel[7];
	public GameObject _fusionResultCloseButton;
	/// <summary>The colour of each rarity, from the commonest.</summary>
	public Color[] _rareColors = { Color.white, new Color(0f, 1f, 0f), new Color(0f, 0.5f, 1f), new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };
	/// <summary>Set while the screen is closing; its panels ignore the back key then.</summary>
	public bool _isMovingOut;
	/// <summary>Set when the currencies changed; the labels are redrawn on the next frame.</summary>
	public bool _refreshHcAndSc;

	private STATE _state = STATE.PREVIEW;
	private bool _isSelecting;
	private List<UIInventoryItem> _items = new List<UIInventoryItem>();
	/// <summary>The materials chosen for the fusion (used up by UseFusionOrInsertRuneItems).</summary>
	private List<UIInventoryItem> _selectedItems = new List<UIInventoryItem>();
	private UIInventoryItem _currentItem;
	private int _selectTotalXp;
	private int _selectTotalSc;

	public GameObject EvolutionPanel
	{
		get { return _evolutionPanel; }
	}

	private static List<ItemInventory> Inventory
	{
		get { return PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory; }
	}

	void Awake()
	{
		Instance = this;
		_itemPrefab.gameObject.SetActive(false);
		_fusion.UIInventory = this;
		_fusion.gameObject.SetActive(false);
		_selectPanel.SetActive(false);
		_fusionResultPanel.SetActive(false);
		Wire(_fusionButton, "OnClickFusion");
		Wire(_selectOkButton, "OnClickSelectOK");
		Wire(_selectCancelButton, "OnClickSelectCancel");
		Wire(_fusionResultCloseButton, "OnClickCloseFusionResult");
		_evolutionPanel.SetActive(false);
		_combineRune.UIInventory = this;
		_combineRune.gameObject.SetActive(false);
		Wire(_evolutionButton, "OnClickEvolution");
		Wire(_combineRuneButton, "OnClickCombineRune");
	}

	private void Wire(GameObject button, string functionName)
	{
		UIButtonMessage message = button.GetComponent<UIButtonMessage>() ?? button.AddComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = functionName;
	}

	/// <summary>Each opening starts at the list, with the items and currencies as they are now.</summary>
	void OnInitialize()
	{
		_isMovingOut = false;
		OnEnterPreviewFromFusionOrInsertRune();
		UpdateScAndHc();
	}

	void Update()
	{
		if (_refreshHcAndSc)
		{
			_refreshHcAndSc = false;
			UpdateScAndHc();
		}
	}

	public void OnClose()
	{
		_isMovingOut = true;
		UIManager.Instance.CloseUI(gameObject.name);
	}

	/// <summary>Back to the town, which the inventory closed when it opened.</summary>
	public void OnBack()
	{
		OnClose();
		UIManager.Instance.OpenUI("TownHome");
	}

	public void UpdateScAndHc()
	{
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		_scLabel.text = account.SoftCurrency.ToString();
		_hcLabel.text = account.HardCurrency.ToString();
	}

	/// <summary>A switched-off button takes no clicks: its image button, button, or else its message.</summary>
	public static void ChangeButtonState(GameObject button, bool enable)
	{
		UIImageButton imageButton = button.GetComponent<UIImageButton>();
		UIButton uiButton = button.GetComponent<UIButton>();
		if (imageButton != null)
		{
			imageButton.isEnabled = enable;
		}
		if (uiButton != null)
		{
			uiButton.isEnabled = enable;
		}
		UIButtonMessage message = button.GetComponent<UIButtonMessage>();
		if (imageButton == null && uiButton == null && message != null)
		{
			message.enabled = enable;
		}
	}

	public void ChangeTopButton(bool enable)
	{
		foreach (GameObject button in _topButtons)
		{
			ChangeButtonState(button, enable);
		}
	}

	public Color GetRareColor(int rareLevel)
	{
		return _rareColors[Mathf.Clamp(rareLevel, 0, _rareColors.Length - 1)];
	}

	/// <summary>Opens the gold store on its coin page; when it closes, the currencies are redrawn and onFinish runs.</summary>
	public void OnScButton(UIStoreGold.OnIAPFinish onFinish)
	{
		UIMessageBoxManager.Instance.ShowShortcutIAP(null, false);
		UIStoreGold store = UIManager.Instance.GetUI("StoreGold").GetComponent<UIStoreGold>();
		store.OnBuyFinishCallback = delegate
		{
			UpdateScAndHc();
			if (onFinish != null)
			{
				onFinish();
			}
		};
	}

	/// <summary>Opens the gold store on its hard currency page; when it closes, the currencies are redrawn and onFinish runs.</summary>
	public void OnHcButton(UIStoreGold.OnIAPFinish onFinish)
	{
		UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
		UIStoreGold store = UIManager.Instance.GetUI("StoreGold").GetComponent<UIStoreGold>();
		store.OnBuyFinishCallback = delegate
		{
			UpdateScAndHc();
			if (onFinish != null)
			{
				onFinish();
			}
		};
	}

	// ---- the list ----

	/// <summary>Redraws each cell from its item, for items changed in place (evolved, combined); with reposition the grid is laid out again.</summary>
	public void UpdateScrollList(bool reposition)
	{
		foreach (UIInventoryItem cell in _items)
		{
			cell.Refresh();
		}
		if (reposition)
		{
			_grid.Reposition();
		}
	}

	/// <summary>
	/// Shows the profile's items in order, each at its inventory place: a cell is kept for an item
	/// still there, made for a new one and dropped for one gone. The server's copy is updated.
	/// </summary>
	public void RefreshScrollList()
	{
		List<ItemInventory> inventory = Inventory;
		List<UIInventoryItem> cells = new List<UIInventoryItem>();
		foreach (UIInventoryItem cell in _items)
		{
			if (inventory.Contains(cell.ObservedItem))
			{
				cells.Add(cell);
			}
			else
			{
				NGUITools.Destroy(cell.gameObject);
			}
		}
		_items.Clear();
		for (int pos = 0; pos < inventory.Count; pos++)
		{
			ItemInventory item = inventory[pos];
			item._inventoryPos = pos;
			UIInventoryItem cell = cells.Find(c => c.ObservedItem == item);
			if (cell == null)
			{
				GameObject go = NGUITools.AddChild(_grid.gameObject, _itemPrefab.gameObject);
				go.SetActive(true);
				Wire(go, "OnClickItem");
				cell = go.GetComponent<UIInventoryItem>();
			}
			cell.gameObject.name = "Item" + pos.ToString("D4");
			cell.ObservedItem = item;
			_items.Add(cell);
		}
		_selectedItems.RemoveAll(cell => !_items.Contains(cell));
		if (_currentItem != null && !_items.Contains(_currentItem))
		{
			_currentItem = null;
		}
		RefreshMarks();
		_grid.Reposition();
		UploadInventory();
	}

	/// <summary>
	/// The list during the fusion tutorial: the tutorial moves on to the choice of materials, and the
	/// fusion panel waits (its step 11) for them to point at the fusion button.
	/// </summary>
	public void RefreshScrollListTutorial()
	{
		RefreshScrollList();
		_fusion._tutorialStep = 11;
	}

	// The current item and the chosen materials are marked.
	private void RefreshMarks()
	{
		foreach (UIInventoryItem cell in _items)
		{
			cell._selected.SetActive(cell == _currentItem || _selectedItems.Contains(cell));
		}
	}

	/// <summary>
	/// Writes the list to the server's copy: {"class", "items": [items as LoadFromJson reads them,
	/// "equipped" when worn]}, from which the server works out the gear score (ATTR_GEAR_SCORE), which
	/// becomes the class's own; only when signed in (the sign-in writes it too).
	/// </summary>
	public static void UploadInventory()
	{
		if (!Gluon.Instance.IsAuthenticated())
		{
			return;
		}
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		ArrayList items = new ArrayList();
		foreach (ItemInventory item in Inventory)
		{
			Hashtable entry = item.SaveToJson();
			entry["equipped"] = account.CurPlayerProfile.IsWorn(item);
			items.Add(entry);
		}
		Hashtable record = new Hashtable();
		record["class"] = account._curRole;
		record["items"] = items;
		List<PlayerAttribute> attributes = new List<PlayerAttribute> { new PlayerAttribute(ATTR_INVENTORY, EW3Json.jsonEncode(record)) };
		int role = account._curRole;
		Gluon.Instance.SetAttributes(Gluon.Instance.playerInfo.playerId, attributes, delegate(SetAttributesMessage saved)
		{
			Gluon.Instance.GetAttributes(Gluon.Instance.playerInfo.playerId, new List<string> { ATTR_GEAR_SCORE }, delegate(GetAttributesMessage message)
			{
				Hashtable scores = message.succeeded && message.response.attributes.Count > 0 ? EW3Json.jsonDecode(message.response.attributes[0].value) as Hashtable : null;
				object score = scores == null ? null : scores[EW_CONST.ROLE_NAMES[role].ToLower()];
				if (score != null && account._playerGS[role] != System.Convert.ToInt32(score))
				{
					// What others see of the class is saved with its new score.
					account._playerGS[role] = System.Convert.ToInt32(score);
					PlayerInfoManager.Singleton.SaveGameData();
				}
			});
		});
	}

	/// <summary>A tap on an item: picks it and shows its detail while browsing, adds or takes it as a material while choosing.</summary>
	void OnClickItem(GameObject go)
	{
		UIInventoryItem cell = go.GetComponent<UIInventoryItem>();
		if (!_isSelecting)
		{
			if (_state == STATE.PREVIEW)
			{
				_currentItem = cell;
				RefreshMarks();
				_detailPanel.gameObject.SetActive(true);
				_detailPanel.Show(cell.ObservedItem);
			}
			return;
		}
		if (_selectedItems.Contains(cell))
		{
			_selectedItems.Remove(cell);
		}
		else if (cell != _fusion.CurrentItem && cell.ObservedItem.ItemData._defaultXp > 0 && !PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.IsWorn(cell.ObservedItem) && _selectedItems.Count < MAX_FUSION_ITEMS)
		{
			_selectedItems.Add(cell);
		}
		UpdateSelectInfo();
		RefreshMarks();
	}

	private void UpdateSelectInfo()
	{
		UIFusion.UpdateFusionInfo(_fusion.CurrentItem.ObservedItem, ref _selectTotalXp, ref _selectTotalSc, _selectedItems, _selectXp, _selectSc, _selectedInfo);
	}

	// ---- fusion ----

	/// <summary>Opens the fusion panel for the item picked, if it can still fuse.</summary>
	void OnClickFusion()
	{
		if (_currentItem == null || !_currentItem.ObservedItem.IsCanFusion())
		{
			return;
		}
		_state = STATE.FUSION;
		_selectedItems.Clear();
		_fusion.gameObject.SetActive(true);
		_fusion.EnterFusion(_currentItem);
		RefreshMarks();
	}

	/// <summary>The list becomes the choice of items for the panel open over it: the materials of the fusion.</summary>
	public void OnEnterFusionOrInsertRuneSelect(STATE state)
	{
		_state = state;
		_isSelecting = true;
		_selectPanel.SetActive(true);
		UpdateSelectInfo();
		RefreshMarks();
	}

	/// <summary>The chosen materials go to the fusion panel.</summary>
	void OnClickSelectOK()
	{
		_isSelecting = false;
		_selectPanel.SetActive(false);
		_fusion.FusionReady(new List<UIInventoryItem>(_selectedItems));
	}

	/// <summary>The choice is dropped, and the fusion panel starts over with no materials.</summary>
	void OnClickSelectCancel()
	{
		_isSelecting = false;
		_selectPanel.SetActive(false);
		_selectedItems.Clear();
		RefreshMarks();
		_fusion.FusionCancel();
	}

	/// <summary>Closes the panel over the list (and any choice of items), back to browsing.</summary>
	public void OnEnterPreviewFromFusionOrInsertRune()
	{
		_state = STATE.PREVIEW;
		_isSelecting = false;
		_selectPanel.SetActive(false);
		_selectedItems.Clear();
		_fusion.gameObject.SetActive(false);
		ChangeTopButton(true);
		RefreshScrollList();
	}

	/// <summary>The chosen materials are used up: one of each leaves the inventory, and the list is redrawn.</summary>
	public void UseFusionOrInsertRuneItems()
	{
		List<ItemInventory> inventory = Inventory;
		foreach (UIInventoryItem cell in _selectedItems)
		{
			ItemInventory item = cell.ObservedItem;
			item._amount--;
			if (item._amount <= 0)
			{
				inventory.Remove(item);
			}
		}
		_selectedItems.Clear();
		RefreshScrollList();
	}

	// ---- evolution ----

	/// <summary>Opens the evolution panel for the item picked, if it can still evolve and has a recipe.</summary>
	void OnClickEvolution()
	{
		if (_currentItem == null || !_currentItem.ObservedItem.IsCanEvolution())
		{
			return;
		}
		ItemInventory item = _currentItem.ObservedItem;
		if (DataManager.Instance.CurEvolutionDataList.FindMatch(item.ItemData._level, item.ItemData._rareLevel, item._evolutionLevel) == null)
		{
			return;
		}
		_state = STATE.EVOLUTION;
		_evolutionPanel.SetActive(true);
		UIEvolution evolution = _evolutionPanel.GetComponent<UIEvolution>();
		evolution.Init(this);
		evolution.ShowItem(_currentItem);
	}

	/// <summary>Closes the evolution panel, back to browsing.</summary>
	public void OnEnterPreviewFromEvolution()
	{
		_state = STATE.PREVIEW;
		_evolutionPanel.SetActive(false);
	}

	// ---- rune combining ----

	/// <summary>Opens the combine-rune popup for the rune picked, when it combines into another and enough of it is held.</summary>
	void OnClickCombineRune()
	{
		if (_currentItem == null || !_currentItem.ObservedItem.IsRune())
		{
			return;
		}
		RuneData rune = _currentItem.ObservedItem.ItemRuneData;
		if (rune == null || string.IsNullOrEmpty(rune._successItemId) || _currentItem.ObservedItem._amount < rune._upgradeCount)
		{
			return;
		}
		_combineRune.gameObject.SetActive(true);
		_combineRune.ShowCombineRune(_currentItem);
	}

	public void CloseCombineRunePanel()
	{
		_combineRune.gameObject.SetActive(false);
	}

	/// <summary>Shows what a fusion that levelled the item up did: its levels and the stats it gained.</summary>
	public void OpenFusionResultScreen(ItemInventory oldItem, ItemInventory newItem)
	{
		_fusionResultPanel.SetActive(true);
		_fusionResultLevel.text = Localization.instance.Get("IDS_FUSION_LEVEL") + " " + oldItem._fusionLevel + " > " + newItem._fusionLevel;
		UIUtils.DrawText(_fusionResultAttributes, oldItem.GetAttributesTextInFusion(newItem._fusionLevel - oldItem._fusionLevel));
	}

	/// <summary>Closes the result; a rating asked for by the fusion is asked now.</summary>
	void OnClickCloseFusionResult()
	{
		_fusionResultPanel.SetActive(false);
		if (GameManager._showRateApp)
		{
			GameManager.Instance.ShowRateApp(GameManager.RateAppPoint.AT_FUSION);
		}
	}
}
