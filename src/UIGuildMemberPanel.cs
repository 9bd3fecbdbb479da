using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The guild's member list: a row for each member of GuildManager.Members; tapping a row opens the
/// member popup on it.
/// </summary>
public class UIGuildMemberPanel : MonoBehaviour
{
	public UIGuildMemberItem _itemPrefab;
	public UIGrid _grid;
	public UIGuildMemberPopup _popup;

	private readonly List<UIGuildMemberItem> _items = new List<UIGuildMemberItem>();

	/// <summary>Builds the rows afresh from the guild's members; the popup starts hidden.</summary>
	public void show()
	{
		foreach (UIGuildMemberItem item in _items)
		{
			item.transform.parent = null;
			Destroy(item.gameObject);
		}
		_items.Clear();
		foreach (GuildMember member in GuildManager.Instance.Members)
		{
			UIGuildMemberItem item = NGUITools.AddChild(_grid.gameObject, _itemPrefab.gameObject).GetComponent<UIGuildMemberItem>();
			item.setup(member, this);
			// Named by place, so the grid keeps the server's order (leader first).
			item.name = _items.Count.ToString("D3");
			_items.Add(item);
		}
		_grid.Reposition();
		_popup.gameObject.SetActive(false);
	}

	/// <summary>Opens the popup on the row's member.</summary>
	public void selectItem(UIGuildMemberItem item)
	{
		foreach (UIGuildMemberItem other in _items)
		{
			other.onSelect(other == item);
		}
		_popup.gameObject.SetActive(true);
		_popup.setup(item);
		_popup._tween.Play(true);
	}

	/// <summary>Shows the members' roles again, and the popup's buttons for its member's new role.</summary>
	public void refresh(UIGuildMemberItem changed)
	{
		foreach (UIGuildMemberItem item in _items)
		{
			item.refresh();
		}
		if (_popup.gameObject.activeSelf)
		{
			_popup.setup(changed);
		}
	}

	/// <summary>Takes the member's row out of the list.</summary>
	public void removeMember(GuildMember member)
	{
		UIGuildMemberItem item = _items.Find(i => i._member == member);
		if (item == null)
		{
			return;
		}
		_items.Remove(item);
		item.transform.parent = null;
		Destroy(item.gameObject);
		_grid.Reposition();
	}
}
