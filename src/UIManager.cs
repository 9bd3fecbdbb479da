using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Opens and closes the screens by name. Each screen is built from its entry in UIViews; a name with
/// no entry opens as a blank placeholder. The last screen opened is the current one. Each screen
/// stands on a layer of its own under the UI camera; a screen whose layer or root is hidden is closed.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager Instance { get; private set; }

	private readonly List<GameObject> _opened = new List<GameObject>();

	/// <summary>The camera that draws the screens.</summary>
	public Camera MainCamera { get; private set; }

	/// <summary>The UI camera, which the screens' anchors follow: the one that draws the screens.</summary>
	public Camera _UICamera { get { return MainCamera; } }

	void Awake()
	{
		Instance = this;
		MainCamera = gameObject.AddComponent<Camera>();
	}

	/// <summary>The open screens, oldest first.</summary>
	public GameObject[] OpenedUIs
	{
		get
		{
			_opened.RemoveAll(ui => !ui);
			return _opened.Where(ui => ui.activeInHierarchy).ToArray();
		}
	}

	public string CurrentUI
	{
		get
		{
			GameObject[] opened = OpenedUIs;
			return opened.Length > 0 ? opened[opened.Length - 1].name : null;
		}
	}

	/// <summary>Opens the screen; the caller passes nothing for it here.</summary>
	public bool OpenUI(string name, object caller)
	{
		return OpenUI(name);
	}

	public bool OpenUI(string name)
	{
		GameObject ui = _opened.Find(o => o && o.name == name);
		if (ui != null && ui.activeInHierarchy)
		{
			// Opening an open screen brings it to the front.
			_opened.Remove(ui);
			_opened.Add(ui);
			return true;
		}
		if (ui == null)
		{
			// Built inactive, so that the screen's scripts wake with their fields set, as from a prefab.
			ui = UIViews.Build(name);
			ui.name = name;
			ui.transform.parent = new GameObject(name + "Layer").transform;
			ui.transform.parent.parent = transform;
		}
		else
		{
			// A hidden screen is shown again on its layer.
			_opened.Remove(ui);
			ui.transform.parent.gameObject.SetActive(true);
		}
		_opened.Add(ui);
		ui.SetActive(true);
		// Each screen sets itself up for the new opening in OnInitialize.
		ui.SendMessage("OnInitialize", null, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public void CloseUI(string name)
	{
		GameObject ui = GetUI(name);
		if (ui == null)
		{
			return;
		}
		_opened.Remove(ui);
		Destroy(ui.transform.parent.gameObject);
	}

	public bool IsUIOpened(string name)
	{
		return GetUI(name) != null;
	}

	public GameObject GetUI(string name)
	{
		foreach (GameObject ui in OpenedUIs)
		{
			if (ui.name == name)
			{
				return ui;
			}
		}
		return null;
	}
}
