using UnityEngine;

/// <summary>One item shown in the inventory grid: its icon, rarity, count and whether it is chosen.</summary>
public class UIInventoryItem : MonoBehaviour
{
	public ItemInventory _itemInventory;
	public UITexture _icon;
	public UISprite _rareBg;
	public UILabel _count;
	/// <summary>The mark of an item chosen in the list (e.g. as a fusion material).</summary>
	public GameObject _selected;
	/// <summary>A background for each rarity shown, from the commonest; only the item's own shows.</summary>
	public UISprite[] _backgrounds = new UISprite[(int)EnumRareLevel.max];

	/// <summary>The item shown; setting it redraws the cell.</summary>
	public ItemInventory ObservedItem
	{
		get { return _itemInventory; }
		set
		{
			_itemInventory = value;
			Refresh();
		}
	}

	/// <summary>Draws the item: its icon, the background of its rarity and, for a stack, how many.</summary>
	public void Refresh()
	{
		UIUtils.LoadTexture(_icon, _itemInventory.ItemData);
		_rareBg.spriteName = "rare_bg_" + _itemInventory.DisplayRareLevel;
		for (int i = 0; i < _backgrounds.Length; ++i)
		{
			_backgrounds[i].spriteName = "rare_bg_" + i;
			_backgrounds[i].gameObject.SetActive(i == _itemInventory.DisplayRareLevel);
		}
		_count.text = _itemInventory._amount > 1 ? _itemInventory._amount.ToString() : string.Empty;
	}
}
