using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serves the game's data files from Resources/: what a new account starts with, the global
/// settings, the items and the gift packs.
/// </summary>
public class DataManager : MonoBehaviour
{
	public static DataManager Instance { get; private set; }

	public InitInformation _initInformation;
	public GlobalConfig CurGlobalConfig;
	public GiftDataList _giftDataList;

	private readonly ItemDataManager _items = new ItemDataManager();

	void Awake()
	{
		Instance = this;
		_initInformation = Resources.Load<InitInformation>("InitInformation") ?? ScriptableObject.CreateInstance<InitInformation>();
		CurGlobalConfig = GlobalConfig.Load();
		_items.SetData(new[] { Resources.Load<ItemDataList>("ItemDataList") });
		_giftDataList = Resources.Load<GiftDataList>("GiftDataList");
	}

	public ItemData GetItemData(string itemId)
	{
		return _items.GetItemData(itemId);
	}

	/// <summary>The gift pack with this id, or null.</summary>
	public GiftData GetGiftData(string giftId)
	{
		return System.Array.Find(_giftDataList._dataList, g => g._id == giftId);
	}
}
