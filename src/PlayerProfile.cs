using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One class's profile on the account: whether it is played, its soft currency, its starting
/// equipment and items, and its one-time tutorials.
/// </summary>
[Serializable]
public class PlayerProfile
{
	public int _class;
	public bool _used;
	public int _currentSC;
	public List<string> _equipment = new List<string>();
	public List<string> _items = new List<string>();
	public PlayerInventory _playerInventory = new PlayerInventory();
	public Dictionary<string, int> _tutorialStates = new Dictionary<string, int>();

	public delegate void OnProfileChanged(PlayerProfile profile);
	public OnProfileChanged _onSoftCurrencyChanged;

	public int CurrentSC
	{
		get { return _currentSC; }
		set
		{
			_currentSC = value;
			if (_onSoftCurrencyChanged != null)
			{
				_onSoftCurrencyChanged(this);
			}
		}
	}

	public void ClearDelegate()
	{
		_onSoftCurrencyChanged = null;
	}

	/// <summary>A new profile of this class: not yet played, with its starting equipment and items.</summary>
	public void CreateDefault(string[] equipment, string[] items)
	{
		_used = false;
		_equipment = new List<string>(equipment ?? new string[0]);
		_items = new List<string>(items ?? new string[0]);
	}

	public void CopyDataFrom(PlayerProfile target)
	{
		_used = target._used;
		_currentSC = target._currentSC;
		_equipment = new List<string>(target._equipment);
		_items = new List<string>(target._items);
		_tutorialStates = new Dictionary<string, int>(target._tutorialStates);
		_playerInventory = new PlayerInventory();
		foreach (ItemInventory item in target._playerInventory._inventory)
		{
			_playerInventory.AddItem(item._itemDataId, item._amount);
		}
	}

	/// <summary>The state of a tutorial shown once (2 when done), 0 when not started.</summary>
	public int GetTutorialStateForOnlyOnce(string tutorialId)
	{
		int state;
		return _tutorialStates.TryGetValue(tutorialId, out state) ? state : 0;
	}

	public void ShowDebugInfo()
	{
		Debug.Log("profile " + (EW_PLAYER_CLASS)_class + " used: " + _used + " sc: " + _currentSC + " items: " + string.Join(",", _items.ToArray()));
	}
}
