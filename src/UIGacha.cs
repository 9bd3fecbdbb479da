using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The gacha screen: the list of gachas by tab, the page of the gacha entered (UIGachaHandler), and
/// the items of each draw.
/// </summary>
public class UIGacha : MonoBehaviour, CGSCallback
{
	/// <summary>Set before opening: the screen opens on the gold gacha, or on the gacha event, in place of its first page.</summary>
	public static bool _directlyGotoGlodGacha;
	public static bool _directlyGotoEventGacha;

	/// <summary>The tabs of the list: gacha of gear, gacha of runes.</summary>
	public UICheckbox _tabGear;
	public UICheckbox _tabRune;
	/// <summary>The list of gachas; its cells come from the prefab.</summary>
	public GameObject _homePanel;
	public UIGrid _grid;
	public UIGachaItem _gachaItemPrefab;
	public UILabel _hcLabel;
	public UILabel _scLabel;
	/// <summary>The page of one gacha, hidden until a gacha is entered.</summary>
	public UIGachaHandler _gachaHandler;
	/// <summary>The items of the last draw, in cells of the gacha page's item prefab.</summary>
	public GameObject _resultPanel;
	public UIGrid _resultGrid;
	/// <summary>The gacha tutorial: the collider over the screen and the arrow to the draw.</summary>
	public bool _isInTutorial;
	public GameObject _tutorialCollider;
	public GameObject _gachaArrow;

	private readonly List<UIGachaItem> _cells = new List<UIGachaItem>();

	void Awake()
	{
		_gachaItemPrefab.gameObject.SetActive(false);
		_tabGear.eventReceiver = gameObject;
		_tabGear.functionName = "OnTabGear";
		_tabRune.eventReceiver = gameObject;
		_tabRune.functionName = "OnTabRune";
	}

	/// <summary>Each opening starts at the list of gear gachas; the player's gacha state is asked for.</summary>
	void OnInitialize()
	{
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Push(this, gameObject, OnClickBack, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
		}
		_gachaHandler.gameObject.SetActive(false);
		_resultPanel.SetActive(false);
		_homePanel.SetActive(true);
		closeTutorial();
		_tabRune.isChecked = false;
		_tabGear.isChecked = true;
		ShowList();
		GluonCGSManager.Instance.gachaInfo(this);
	}

	/// <summary>The player's first-of-the-day prices used, draws made and tokens; then a gacha asked for at the opening is entered.</summary>
	public void OnCGSSuccess(CGSMessage msg)
	{
		PlayerInfoManager.Singleton.AccountProfile.LoadGachaJson((Hashtable)msg.getValue("gacha_info"));
		if (!_homePanel.activeSelf)
		{
			return;
		}
		ShowList();
		if (_directlyGotoGlodGacha || _directlyGotoEventGacha)
		{
			_directlyGotoGlodGacha = false;
			_directlyGotoEventGacha = false;
			GachaItem gold = System.Array.Find(DataManager.Instance.GetGachaItems(), gi => gi._cost_1_itemId == "token_gold");
			if (gold != null)
			{
				EnterGacha(gold);
			}
		}
	}

	public void OnCGSError(CGSMessage msg)
	{
		GluonCGSManager.Instance.popupConnectError();
	}

	public void OnCGSLogicError(string opType, int errorCode)
	{
		UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode.ToString());
	}

	// The two tabs act as one choice: checking one unchecks the other, and a tap on the checked one leaves it checked.
	void OnTabGear(bool isChecked)
	{
		OnTab(_tabGear, _tabRune, isChecked);
	}

	void OnTabRune(bool isChecked)
	{
		OnTab(_tabRune, _tabGear, isChecked);
	}

	private void OnTab(UICheckbox tab, UICheckbox other, bool isChecked)
	{
		if (!isChecked)
		{
			if (!other.isChecked)
			{
				tab.isChecked = true;
			}
			return;
		}
		other.isChecked = false;
		ShowList();
	}

	/// <summary>A cell for each gacha of the tab checked, in the data's order, and the currencies.</summary>
	private void ShowList()
	{
		string category = _tabRune.isChecked ? "rune" : "gear";
		foreach (UIGachaItem cell in _cells)
		{
			NGUITools.Destroy(cell.gameObject);
		}
		_cells.Clear();
		foreach (GachaItem gi in DataManager.Instance.GetGachaItems())
		{
			if (gi._category != category)
			{
				continue;
			}
			GameObject go = NGUITools.AddChild(_grid.gameObject, _gachaItemPrefab.gameObject);
			go.SetActive(true);
			go.name = "Gacha" + _cells.Count.ToString("D2");
			UIGachaItem cell = go.GetComponent<UIGachaItem>();
			cell.setup(gi, this);
			_cells.Add(cell);
		}
		_grid.Reposition();
		UpdateCurrencies();
	}

	private void UpdateCurrencies()
	{
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		_hcLabel.text = account.HardCurrency.ToString();
		_scLabel.text = account.SoftCurrency.ToString();
	}

	/// <summary>Opens the page of the gacha in place of the list.</summary>
	public void EnterGacha(GachaItem gi)
	{
		_homePanel.SetActive(false);
		_gachaHandler.gameObject.SetActive(true);
		_gachaHandler.OnEnter(gi);
	}

	/// <summary>The gacha's page was left: the list again, with its prices as they are now.</summary>
	public void BackFromChoice()
	{
		_gachaHandler.gameObject.SetActive(false);
		_homePanel.SetActive(true);
		ShowList();
	}

	/// <summary>After a draw: the items it gave, one cell each, in the order drawn, and the currencies left.</summary>
	public void GotoResultScreen()
	{
		foreach (Transform cell in _resultGrid.transform)
		{
			Destroy(cell.gameObject);
		}
		List<ItemInventory> drawn = _gachaHandler.GachaInventory._inventory;
		for (int i = 0; i < drawn.Count; ++i)
		{
			GachaItemShowData data = new GachaItemShowData();
			data._item = drawn[i].ItemData;
			data._count = drawn[i]._amount;
			data._tex = UIUtils.LoadTexture(data._item);
			data._max = (int)DataManager.Instance.getItemDataMaxScore(data._item);
			GameObject go = NGUITools.AddChild(_resultGrid.gameObject, _gachaHandler._gachaItemPrefab);
			go.name = "Result" + i.ToString("D2");
			UIGachaItemHandle cell = go.GetComponent<UIGachaItemHandle>();
			cell._parentUI = _gachaHandler;
			cell.setup(data);
		}
		_resultGrid.Reposition();
		_gachaHandler.gameObject.SetActive(false);
		_resultPanel.SetActive(true);
		UpdateCurrencies();
	}

	/// <summary>Back from the items drawn to the gacha's page, its prices and tokens as they are now.</summary>
	void OnClickCloseResult()
	{
		_resultPanel.SetActive(false);
		_gachaHandler.gameObject.SetActive(true);
		_gachaHandler._blockBackKey = false;
		_gachaHandler.refresh();
		_gachaHandler.enableButtons(true);
	}

	/// <summary>Hides the tutorial's collider and arrow; the tutorial runs while its town step is under way.</summary>
	public void closeTutorial()
	{
		_tutorialCollider.SetActive(false);
		_gachaArrow.SetActive(false);
		_isInTutorial = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_gacha_80) == 1;
	}

	/// <summary>Back to the town.</summary>
	void OnClickBack()
	{
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Pop();
		}
		UIManager.Instance.CloseUI(gameObject.name);
		UIManager.Instance.OpenUI("TownHome");
	}
}
