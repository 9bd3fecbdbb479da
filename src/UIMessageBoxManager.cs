using UnityEngine;
using System.Collections.Generic;

public enum MB_TYPE
{
	MB_OK,
	MB_OKCANCEL,
	MB_YESNO,
	MB_CANCEL,
	MB_WAITING,
	MB_INPUT,
}

public enum ID_BUTTON
{
	ID_OK,
	ID_CANCEL,
	ID_YES,
	ID_NO,
}

/// <summary>
/// Shows the message boxes: each is an object with its title, text and the buttons of its type, kept
/// under this manager until a button closes it (or the code does).
/// </summary>
public class UIMessageBoxManager : MonoBehaviour
{
	public static UIMessageBoxManager Instance { get; private set; }

	private readonly List<GameObject> _boxes = new List<GameObject>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>The open boxes, oldest first.</summary>
	public GameObject[] OpenedBoxes
	{
		get
		{
			_boxes.RemoveAll(box => !box);
			return _boxes.ToArray();
		}
	}

	public bool hasBoxOpening()
	{
		return OpenedBoxes.Length > 0;
	}

	public GameObject ShowMessageBox(string text)
	{
		return ShowMessageBox(text, string.Empty, MB_TYPE.MB_OK, null, false);
	}

	public GameObject ShowMessageBox(string text, string title, MB_TYPE type)
	{
		return ShowMessageBox(text, title, type, null, false);
	}

	public GameObject ShowMessageBox(string text, string title, MB_TYPE type, UIMessageBox.OnClickCallback callback)
	{
		return ShowMessageBox(text, title, type, callback, false);
	}

	/// <summary>A box of the type's buttons; the button pressed closes it and is passed to the callback.</summary>
	public GameObject ShowMessageBox(string text, string title, MB_TYPE type, UIMessageBox.OnClickCallback callback, bool onTop)
	{
		var go = new GameObject("MessageBox");
		go.SetActive(false);
		go.transform.parent = transform;
		var box = go.AddComponent<UIMessageBox>();
		box._title = AddLabel(go, "Title", title);
		box._text = AddLabel(go, "Text", text);
		box._callback = callback;
		switch (type)
		{
			case MB_TYPE.MB_OK:
				AddButton(go, "OK", "OnClickOK");
				break;
			case MB_TYPE.MB_OKCANCEL:
				AddButton(go, "OK", "OnClickOK");
				AddButton(go, "Cancel", "OnClickCancel");
				break;
			case MB_TYPE.MB_YESNO:
				AddButton(go, "Yes", "OnClickYes");
				AddButton(go, "No", "OnClickNo");
				break;
			case MB_TYPE.MB_CANCEL:
				AddButton(go, "Cancel", "OnClickCancel");
				break;
		}
		_boxes.Add(go);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// A box whose buttons show these captions (text ids), laid out as the message box prefab is: a
	/// "Panel" holding "Label(Title)", "Label(Text)" and the buttons, "Button(OK)" first (OK, Yes, or
	/// a lone Cancel) and "Button(Cancel)" second (Cancel or No), each an image button with its
	/// caption label.
	/// </summary>
	public GameObject ShowMessageBox(string text, string title, string button1Text, string button2Text, MB_TYPE type, UIMessageBox.OnClickCallback callback)
	{
		var go = new GameObject("MessageBox");
		go.SetActive(false);
		go.transform.parent = transform;
		var panel = new GameObject("Panel");
		panel.transform.parent = go.transform;
		var box = go.AddComponent<UIMessageBox>();
		box._title = AddLabel(panel, "Label(Title)", title);
		box._text = AddLabel(panel, "Label(Text)", text);
		box._callback = callback;
		string[] functions;
		switch (type)
		{
			case MB_TYPE.MB_OKCANCEL: functions = new[] { "OnClickOK", "OnClickCancel" }; break;
			case MB_TYPE.MB_YESNO: functions = new[] { "OnClickYes", "OnClickNo" }; break;
			case MB_TYPE.MB_CANCEL: functions = new[] { "OnClickCancel" }; break;
			case MB_TYPE.MB_OK: functions = new[] { "OnClickOK" }; break;
			default: functions = new string[0]; break;
		}
		string[] names = { "Button(OK)", "Button(Cancel)" };
		string[] captions = { button1Text, button2Text };
		for (int i = 0; i < functions.Length; i++)
		{
			var button = new GameObject(names[i]);
			button.transform.parent = panel.transform;
			button.AddComponent<UIImageButton>();
			var message = button.AddComponent<UIButtonMessage>();
			message.target = go;
			message.functionName = functions[i];
			AddLabel(button, "Label", Localization.instance.Get(captions[i]));
		}
		_boxes.Add(go);
		go.SetActive(true);
		return go;
	}

	/// <summary>A box whose two buttons (OK or Yes, then Cancel or No) show these captions.</summary>
	public GameObject ShowMessageBox(string text, string title, string okText, string cancelText, MB_TYPE type, UIMessageBox.OnClickCallback callback, bool onTop)
	{
		GameObject box = ShowMessageBox(text, title, type, callback, onTop);
		string[] captions = { okText, cancelText };
		int index = 0;
		foreach (Transform child in box.transform)
		{
			if (child.GetComponent<UIButtonMessage>() != null && index < captions.Length)
			{
				AddLabel(child.gameObject, "Label", captions[index++]);
			}
		}
		return box;
	}

	/// <summary>The box for a custom game server error code, with the code's text.</summary>
	public GameObject ShowCGSErrorMessageBox(string errorCode)
	{
		return ShowCGSErrorMessageBox(errorCode, null);
	}

	public GameObject ShowCGSErrorMessageBox(string errorCode, UIMessageBox.OnClickCallback callback)
	{
		return ShowMessageBox(Localization.instance.Get("IDS_CGS_ERROR_" + errorCode), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK, callback, true);
	}

	/// <summary>A box with a line to type ("Input") and OK and Cancel; the callback gets the button and the text.</summary>
	public GameObject ShowInputBox(string text, string title, MB_TYPE type, UIInputBox.OnInputCallback callback)
	{
		var go = new GameObject("InputBox");
		go.SetActive(false);
		go.transform.parent = transform;
		var box = go.AddComponent<UIInputBox>();
		box._title = AddLabel(go, "Title", title);
		box._text = AddLabel(go, "Text", text);
		box._input = AddLabel(go, "Input", string.Empty);
		box._callback = callback;
		AddButton(go, "OK", "OnClickOK");
		AddButton(go, "Cancel", "OnClickCancel");
		_boxes.Add(go);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Shows the list of the game's current events, the "EventList" popup (no file of the project
	/// implements it, so it opens as the blank placeholder screen).
	/// </summary>
	public void ShowEventList()
	{
		UIManager.Instance.OpenUI("EventList");
	}

	/// <summary>The box offering the gift packs on sale: OK goes to them. Empty texts take the offer's own.</summary>
	public GameObject ShowTargetPromotionGift(string text, string title, UIMessageBox.OnClickCallback callback)
	{
		return ShowMessageBox(string.IsNullOrEmpty(text) ? Localization.instance.Get("IDS_TARGET_PROMOTION_GIFT") : text,
			string.IsNullOrEmpty(title) ? Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL") : title, MB_TYPE.MB_OKCANCEL, callback);
	}

	/// <summary>The box telling what runes are, shown once the player has one.</summary>
	public GameObject ShowRuneTutorial()
	{
		return ShowMessageBox(Localization.instance.Get("IDS_RUNE_TUTORIAL"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK);
	}

	/// <summary>The PvP tutorial box; its OK counts the tutorial done.</summary>
	public GameObject ShowPvpTutorial()
	{
		GameObject box = ShowMessageBox(Localization.instance.Get("IDS_PVP_TUTORIAL"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK, delegate(ID_BUTTON button)
		{
			MultiplayerDataManager.Instance.SetTowerTutorialFinished();
		});
		box.AddComponent<PvpTutorial>();
		return box;
	}

	/// <summary>The box offering to fill the tower energy up for hc; OK asks the server to.</summary>
	public GameObject ShowTowerBuyEnergy()
	{
		return ShowMessageBox(Localization.instance.Get("IDS_TOWER_BUY_ENERGY"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OKCANCEL, delegate(ID_BUTTON button)
		{
			if (button == ID_BUTTON.ID_OK)
			{
				EnergyManager.Instance.Refill("tower", null);
			}
		});
	}

	/// <summary>
	/// The survival mode's rules ("TowerTutorialText"), shown before entering a tower at the wave:
	/// OK enters, "Close" goes back, and the "DontShowAgain" box marks the rules read.
	/// </summary>
	public GameObject ShowTowerTutorialText(int enterLevelIndex)
	{
		var go = new GameObject("TowerTutorialText");
		go.SetActive(false);
		go.transform.parent = transform;
		go.AddComponent<TowerTutorialText>().EnterLevelIndex = enterLevelIndex;
		AddLabel(go, "Title", Localization.instance.Get("IDS_TOWER_TUTORIAL_TITLE"));
		AddLabel(go, "Text", Localization.instance.Get("IDS_TOWER_TUTORIAL_TEXT"));
		AddButton(go, "OK", "OnClickOK");
		AddButton(go, "Close", "Back");
		var dontShow = new GameObject("DontShowAgain");
		dontShow.transform.parent = go.transform;
		var checkbox = dontShow.AddComponent<UICheckbox>();
		checkbox.isChecked = TowerManager.Instance.IsTowerTutorialFinished();
		checkbox.eventReceiver = go;
		checkbox.functionName = "OnActivateWarn";
		_boxes.Add(go);
		go.SetActive(true);
		return go;
	}

	public void CloseTowerTutorialText(GameObject box)
	{
		CloseMessageBox(box);
	}

	/// <summary>Opens the gold store on its hard or soft currency page, to buy more.</summary>
	public void ShowShortcutIAP(GameObject caller = null, bool hc = true)
	{
		UIManager.Instance.OpenUI("StoreGold");
		UIManager.Instance.GetUI("StoreGold").SendMessage(hc ? "OnHCPress" : "OnSCPress");
	}

	public void CloseMessageBox(GameObject box)
	{
		if (box == null)
		{
			return;
		}
		_boxes.Remove(box);
		Destroy(box);
	}

	private static UILabel AddLabel(GameObject box, string name, string text)
	{
		var go = new GameObject(name);
		go.transform.parent = box.transform;
		var label = go.AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	private static void AddButton(GameObject box, string name, string functionName)
	{
		var go = new GameObject(name);
		go.transform.parent = box.transform;
		var message = go.AddComponent<UIButtonMessage>();
		message.target = box;
		message.functionName = functionName;
	}
}
