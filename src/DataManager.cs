using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serves the game's data files from Resources/: what a new account starts with, the global
/// settings, the items, their fusion levels and runes, and the gift packs.
/// </summary>
public class DataManager : MonoBehaviour
{
	public static DataManager Instance { get; private set; }

	public InitInformation _initInformation;
	public GlobalConfig CurGlobalConfig;
	public GiftDataList _giftDataList;
	/// <summary>How fusions are priced by part.</summary>
	public UpgradeConfigData _upgradeConfigData;

	private readonly ItemDataManager _items = new ItemDataManager();
	private FusionDataList _fusionDataList;
	private RuneDataList _runeDataList;

	void Awake()
	{
		Instance = this;
		_initInformation = Resources.Load<InitInformation>("InitInformation") ?? ScriptableObject.CreateInstance<InitInformation>();
		CurGlobalConfig = GlobalConfig.Load();
		_items.SetData(new[] { Resources.Load<ItemDataList>("ItemDataList") });
		_giftDataList = Resources.Load<GiftDataList>("GiftDataList");
		_upgradeConfigData = Resources.Load<UpgradeConfigData>("UpgradeConfigData");
	}

	public ItemData GetItemData(string itemId)
	{
		return _items.GetItemData(itemId);
	}

	/// <summary>The fusion levels, read from their file on first use.</summary>
	private FusionData[] FusionDatas
	{
		get
		{
			if (_fusionDataList == null)
			{
				_fusionDataList = Resources.Load<FusionDataList>("FusionDataList");
			}
			return _fusionDataList._dataList;
		}
	}

	/// <summary>The data of the item's fusion level in its evolution grade, or null.</summary>
	public FusionData GetFusionData(ItemInventory item)
	{
		return System.Array.Find(FusionDatas, f => f._evolutionLevel == item._evolutionLevel && f._fusionLevel == item._fusionLevel);
	}

	/// <summary>The last fusion level of the item's evolution grade: the level it fuses up to.</summary>
	public int GetFusionLevelCount(ItemInventory item)
	{
		int count = 0;
		foreach (FusionData data in FusionDatas)
		{
			if (data._evolutionLevel == item._evolutionLevel && data._fusionLevel > count)
			{
				count = data._fusionLevel;
			}
		}
		return count;
	}

	/// <summary>The last fusion level of the last evolution grade, where items reach their highest score.</summary>
	public FusionData GetMaxFusionData()
	{
		FusionData max = null;
		foreach (FusionData data in FusionDatas)
		{
			if (max == null || data._evolutionLevel > max._evolutionLevel || data._evolutionLevel == max._evolutionLevel && data._fusionLevel > max._fusionLevel)
			{
				max = data;
			}
		}
		return max;
	}

	/// <summary>The rune data of the rune item with this id, or null.</summary>
	public RuneData GetRuneData(string itemId)
	{
		if (_runeDataList == null)
		{
			_runeDataList = Resources.Load<RuneDataList>("RuneDataList");
		}
		return System.Array.Find(_runeDataList._dataList, r => r._id == itemId);
	}

	/// <summary>The gift pack with this id, or null.</summary>
	public GiftData GetGiftData(string giftId)
	{
		return System.Array.Find(_giftDataList._dataList, g => g._id == giftId);
	}
}
