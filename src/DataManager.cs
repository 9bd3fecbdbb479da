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

	private PLevelDataList _pLevelDataList;

	/// <summary>The current class's data of that level (Resources/PLevelDataList), or null.</summary>
	public PLevelData GetCurrentClassLevelData(int level)
	{
		if (_pLevelDataList == null)
		{
			_pLevelDataList = Resources.Load<PLevelDataList>("PLevelDataList");
		}
		int playerClass = PlayerInfoManager.Singleton.AccountProfile._curRole;
		return System.Array.Find(_pLevelDataList._dataList, d => d._class == playerClass && d._level == level);
	}

	private AcDataList _acDataList;

	/// <summary>The battles' actors (Resources/AcDataList), read on first use.</summary>
	public AcDataList CurAcDataList
	{
		get
		{
			if (_acDataList == null)
			{
				_acDataList = Resources.Load<AcDataList>("AcDataList");
			}
			return _acDataList;
		}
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

	/// <summary>The last fusion level of the evolution grade after the item's: the level it fuses up to once evolved.</summary>
	public int GetNextFusionLevelCount(ItemInventory item)
	{
		ItemInventory evolved = new ItemInventory();
		evolved._evolutionLevel = item._evolutionLevel + 1;
		return GetFusionLevelCount(evolved);
	}

	/// <summary>The gear score the item's attributes reach at the last fusion level of the last evolution; 0 for an item that is not worn gear.</summary>
	public float getItemDataMaxScore(ItemData itemData)
	{
		if (!ItemInventory.IsEquipment(itemData))
		{
			return 0f;
		}
		FusionData maxData = GetMaxFusionData();
		return EquipAttList.GetScore(itemData._attributes, maxData == null ? 1f : maxData._attFactor);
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

	private EvolutionDataList _evolutionDataList;

	/// <summary>The evolution recipes (Resources/EvolutionDataList), read on first use.</summary>
	public EvolutionDataList CurEvolutionDataList
	{
		get
		{
			if (_evolutionDataList == null)
			{
				_evolutionDataList = Resources.Load<EvolutionDataList>("EvolutionDataList");
			}
			return _evolutionDataList;
		}
	}

	private GachaItemList _gachaItemList;
	private GachaGroupList _gachaGroupList;

	/// <summary>The gachas (Resources/GachaItemList), in the order the gacha screen lists them.</summary>
	public GachaItem[] GetGachaItems()
	{
		if (_gachaItemList == null)
		{
			_gachaItemList = Resources.Load<GachaItemList>("GachaItemList");
		}
		return _gachaItemList._dataList;
	}

	/// <summary>The gacha group with this id (Resources/GachaGroupList), or null.</summary>
	public GachaGroup GetGachaGroup(string groupId)
	{
		if (_gachaGroupList == null)
		{
			_gachaGroupList = Resources.Load<GachaGroupList>("GachaGroupList");
		}
		return System.Array.Find(_gachaGroupList._dataList, g => g._id == groupId);
	}

	/// <summary>The gift pack with this id, or null.</summary>
	public GiftData GetGiftData(string giftId)
	{
		return System.Array.Find(_giftDataList._dataList, g => g._id == giftId);
	}
}
