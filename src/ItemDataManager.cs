using System.Collections.Generic;

/// <summary>Finds item data by id over the item data files it is given.</summary>
public class ItemDataManager
{
	private readonly Dictionary<string, ItemData> _items = new Dictionary<string, ItemData>();

	public void SetData(ItemDataList[] lists)
	{
		_items.Clear();
		foreach (ItemDataList list in lists)
		{
			foreach (ItemData item in list._dataList)
			{
				_items[item._id] = item;
			}
		}
	}

	/// <summary>The item's data, or null for an unknown id.</summary>
	public ItemData GetItemData(string itemId)
	{
		ItemData item;
		return _items.TryGetValue(itemId, out item) ? item : null;
	}
}
