using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An item the player owns: which item and how many, and for equipment its attributes, fusion
/// level and XP, evolution level and rune socket.
/// </summary>
[Serializable]
public class ItemInventory
{
	/// <summary>Evolutions an item can go through: the three stars of the detail panel.</summary>
	public const int MAX_EVOLUTION_LEVEL = 3;

	public string _itemDataId;
	public int _amount;
	public bool _isNew;
	public EquipAttList _equipAttList;
	public int _fusionLevel;
	public int _fusionXp;
	public int _evolutionLevel;
	/// <summary>0: no socket, 1: an empty socket, 2: a rune in the socket.</summary>
	public int _socketState;
	/// <summary>The item id of the rune in the socket.</summary>
	public string _runeItemId;
	/// <summary>Its place in the profile's inventory, which the server's requests name it by; the inventory screen sets it.</summary>
	public int _inventoryPos;

	public ItemData ItemData
	{
		get { return DataManager.Instance.GetItemData(_itemDataId); }
	}

	/// <summary>The rune data of a rune item; null for other items.</summary>
	public RuneData ItemRuneData
	{
		get { return IsRune() ? DataManager.Instance.GetRuneData(_itemDataId) : null; }
	}

	/// <summary>The rarity its name and background are shown in, within the rarities shown.</summary>
	public int DisplayRareLevel
	{
		get { return Mathf.Clamp(ItemData._rareLevel, 0, (int)EnumRareLevel.max - 1); }
	}

	/// <summary>Worn gear with a score; vanity and pets are worn but have no score.</summary>
	public static bool IsEquipment(ItemData itemData)
	{
		return itemData._type == ItemType.EQUIPMENT && itemData._part != PART.vanity && itemData._part != PART.pet;
	}

	public bool IsEquipment()
	{
		return IsEquipment(ItemData);
	}

	public bool IsRune()
	{
		return ItemData._type == ItemType.Rune;
	}

	public bool IsVanityOrPet()
	{
		return ItemData._part == PART.vanity || ItemData._part == PART.pet;
	}

	/// <summary>Equipment below the last evolution can still evolve.</summary>
	public bool IsCanEvolution()
	{
		return UIUtils.IsCanEvolution(ItemData._type) && _evolutionLevel < MAX_EVOLUTION_LEVEL;
	}

	/// <summary>Equipment below the last fusion level of its grade can still fuse.</summary>
	public bool IsCanFusion()
	{
		return IsEquipment() && _fusionLevel < DataManager.Instance.GetFusionLevelCount(this);
	}

	/// <summary>How much its attributes have grown with its fusion level and grade.</summary>
	private float FusionFactor
	{
		get
		{
			FusionData fusionData = DataManager.Instance.GetFusionData(this);
			return fusionData == null ? 1f : fusionData._attFactor;
		}
	}

	private IEnumerable<EquipAtt> Attributes
	{
		get { return _equipAttList == null ? new List<EquipAtt>() : _equipAttList._attList; }
	}

	/// <summary>The gear score of its attributes at its fusion level, without the rune.</summary>
	public int GetScore()
	{
		return EquipAttList.GetScore(Attributes, FusionFactor);
	}

	/// <summary>The gear score it reaches at the last fusion level of the last evolution.</summary>
	public int GetMaxScore()
	{
		FusionData maxData = DataManager.Instance.GetMaxFusionData();
		return EquipAttList.GetScore(Attributes, maxData == null ? 1f : maxData._attFactor);
	}

	/// <summary>Its score and the difference from the equipped item, e.g. "120 (+20)"; an empty slot counts as 0.</summary>
	public string GetCompareScoreWithSelfValue(ItemInventory equipItem)
	{
		return CompareText(GetScore(), equipItem, equipItem == null ? 0 : equipItem.GetScore());
	}

	public string GetCompareMaxScoreWithSelfValue(ItemInventory equipItem)
	{
		return CompareText(GetMaxScore(), equipItem, equipItem == null ? 0 : equipItem.GetMaxScore());
	}

	/// <summary>How much higher its highest gear score is than the equipped item's, e.g. "+20"; an empty slot counts as 0.</summary>
	public string GetCompareMaxScore(ItemInventory equipItem)
	{
		return GetSignedString(GetMaxScore() - (equipItem == null ? 0 : equipItem.GetMaxScore()));
	}

	/// <summary>The value alone when compared with itself, else the value and the signed difference.</summary>
	private string CompareText(int value, ItemInventory equipItem, int equipValue)
	{
		if (equipItem == this)
		{
			return value.ToString();
		}
		return value + " (" + GetSignedString(value - equipValue) + ")";
	}

	private static string GetSignedString(int value)
	{
		return (value >= 0 ? "+" : string.Empty) + value;
	}

	/// <summary>
	/// A line for each attribute at its fusion level, with the difference from the item equipped
	/// in the same slot, e.g. "IDS_ATT_ATTACK 44 (+9)"; a stat only the equipped item has shows 0.
	/// </summary>
	public List<string> GetCompareAttributeTextWithSelf()
	{
		ItemInventory equipItem = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetCurrentEqupedItem(ItemData._part);
		bool compare = equipItem != null && equipItem != this;
		List<EquipAttType> types = new List<EquipAttType>();
		foreach (EquipAtt att in Attributes)
		{
			if (!types.Contains(att._type))
			{
				types.Add(att._type);
			}
		}
		if (compare)
		{
			foreach (EquipAtt att in equipItem.Attributes)
			{
				if (!types.Contains(att._type))
				{
					types.Add(att._type);
				}
			}
		}
		List<string> lines = new List<string>();
		foreach (EquipAttType type in types)
		{
			int value = GetAttValue(type);
			string line = EquipAtt.GetName(type) + " " + value;
			if (compare)
			{
				line += " (" + GetSignedString(value - equipItem.GetAttValue(type)) + ")";
			}
			lines.Add(line);
		}
		return lines;
	}

	private int GetAttValue(EquipAttType type)
	{
		return _equipAttList == null ? 0 : _equipAttList.GetValue(type, FusionFactor);
	}

	public string GetPvpPowerText()
	{
		return Localization.instance.Get("IDS_PVP_POWER") + " " + ItemData._pvpPower;
	}

	/// <summary>The rune data of the socketed rune; null without a rune in the socket.</summary>
	private RuneData SocketRuneData
	{
		get { return _socketState == 2 ? DataManager.Instance.GetRuneData(_runeItemId) : null; }
	}

	/// <summary>The score the socketed rune adds, e.g. " [00FF00]+30[-]"; empty without one.</summary>
	public string GetRuneScoreString()
	{
		RuneData runeData = SocketRuneData;
		if (runeData == null)
		{
			return string.Empty;
		}
		return " [00FF00]+" + EquipAttList.GetScore(runeData._attributes, 1f) + "[-]";
	}

	/// <summary>The socketed rune's attributes; empty without one.</summary>
	public string GetRuneAttributeString()
	{
		return GetRuneAttributeString(SocketRuneData);
	}

	public static string GetRuneAttributeString(RuneData runeData)
	{
		List<string> lines = new List<string>();
		AddRuneAttributeString(lines, runeData);
		return string.Join("\n", lines.ToArray());
	}

	/// <summary>Adds a line for each attribute the rune gives, e.g. "IDS_ATT_ATTACK +15".</summary>
	public static void AddRuneAttributeString(List<string> lines, RuneData runeData)
	{
		if (runeData == null || runeData._attributes == null)
		{
			return;
		}
		foreach (EquipAtt att in runeData._attributes)
		{
			lines.Add(EquipAtt.GetName(att._type) + " " + GetSignedString(att._value));
		}
	}

	/// <summary>A gain as shown after a value, e.g. " [00FF00]+2[-]".</summary>
	public static string GetUpString(string up)
	{
		return " [00FF00]+" + up + "[-]";
	}

	/// <summary>The attribute growth of the fusion level in its evolution grade (1 when the level has no data).</summary>
	private float FusionFactorAt(int fusionLevel)
	{
		ItemInventory atLevel = new ItemInventory();
		atLevel._evolutionLevel = _evolutionLevel;
		atLevel._fusionLevel = fusionLevel;
		FusionData fusionData = DataManager.Instance.GetFusionData(atLevel);
		return fusionData == null ? 1f : fusionData._attFactor;
	}

	/// <summary>A line for each of its stats at a fusion factor, e.g. "IDS_ATT_ATTACK 44".</summary>
	private List<string> GetAttributesText(float factor, float upFactor)
	{
		List<string> lines = new List<string>();
		List<EquipAttType> types = new List<EquipAttType>();
		foreach (EquipAtt att in Attributes)
		{
			if (types.Contains(att._type))
			{
				continue;
			}
			types.Add(att._type);
			int value = _equipAttList.GetValue(att._type, factor);
			string line = EquipAtt.GetName(att._type) + " " + value;
			if (upFactor > factor)
			{
				line += GetUpString((_equipAttList.GetValue(att._type, upFactor) - value).ToString());
			}
			lines.Add(line);
		}
		return lines;
	}

	/// <summary>
	/// A line for each stat at its fusion level; with levelUp above 0, each with what it gains
	/// levelUp levels higher, e.g. "IDS_ATT_ATTACK 40 [00FF00]+4[-]".
	/// </summary>
	public List<string> GetAttributesTextInFusion(int levelUp)
	{
		return GetAttributesText(FusionFactor, levelUp > 0 ? FusionFactorAt(_fusionLevel + levelUp) : FusionFactor);
	}

	/// <summary>A line for each stat at the last fusion level of its evolution grade.</summary>
	public List<string> GetAttributesTextInFusion_MaxLevel()
	{
		float maxFactor = FusionFactorAt(DataManager.Instance.GetFusionLevelCount(this));
		return GetAttributesText(maxFactor, maxFactor);
	}

	/// <summary>A line for each stat as it is now, before an evolution, e.g. "IDS_ATT_ATTACK 46".</summary>
	public List<string> GetAttributesForEvolution_1()
	{
		return GetAttributesText(FusionFactor, FusionFactor);
	}

	/// <summary>
	/// A line for each stat as the evolution leaves it (the next evolution grade, at its first fusion
	/// level), with what it gains, e.g. "IDS_ATT_ATTACK 50 [00FF00]+4[-]".
	/// </summary>
	public List<string> GetAttributesForEvolution_2()
	{
		ItemInventory evolved = new ItemInventory();
		evolved._evolutionLevel = _evolutionLevel + 1;
		evolved._fusionLevel = 0;
		FusionData evolvedData = DataManager.Instance.GetFusionData(evolved);
		float evolvedFactor = evolvedData == null ? FusionFactor : evolvedData._attFactor;
		List<string> lines = new List<string>();
		List<EquipAttType> types = new List<EquipAttType>();
		foreach (EquipAtt att in Attributes)
		{
			if (types.Contains(att._type))
			{
				continue;
			}
			types.Add(att._type);
			int value = _equipAttList.GetValue(att._type, evolvedFactor);
			int gain = value - _equipAttList.GetValue(att._type, FusionFactor);
			lines.Add(EquipAtt.GetName(att._type) + " " + value + (gain > 0 ? GetUpString(gain.ToString()) : string.Empty));
		}
		return lines;
	}

	/// <summary>Gives an item known by its id alone (no attributes yet) the attributes of its item data.</summary>
	public void ForceUpdateItemData()
	{
		ItemData itemData = ItemData;
		if (_equipAttList == null && itemData != null && itemData._attributes != null)
		{
			_equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
			PlayerProfile.CreateAttribute(itemData, _equipAttList);
		}
	}

	/// <summary>
	/// Reads an item as the server sends it: {"prop_id", "count", "fusion_level", "fusion_xp",
	/// "evolution_level"}, and when given "socket_state", "rune_id" and "pos" (its inventory
	/// place). Its attributes are those of its item data.
	/// </summary>
	public void LoadFromJson(Hashtable item)
	{
		_itemDataId = (string)item["prop_id"];
		_amount = item["count"] == null ? 1 : Convert.ToInt32(item["count"]);
		_fusionLevel = Convert.ToInt32(item["fusion_level"]);
		_fusionXp = Convert.ToInt32(item["fusion_xp"]);
		_evolutionLevel = Convert.ToInt32(item["evolution_level"]);
		_socketState = Convert.ToInt32(item["socket_state"]);
		_runeItemId = item["rune_id"] as string;
		if (item["pos"] != null)
		{
			_inventoryPos = Convert.ToInt32(item["pos"]);
		}
		_equipAttList = null;
		ForceUpdateItemData();
	}

	/// <summary>Writes the item as LoadFromJson reads it, without its inventory place.</summary>
	public Hashtable SaveToJson()
	{
		Hashtable entry = new Hashtable();
		entry["prop_id"] = _itemDataId;
		entry["count"] = _amount;
		entry["fusion_level"] = _fusionLevel;
		entry["fusion_xp"] = _fusionXp;
		entry["evolution_level"] = _evolutionLevel;
		entry["socket_state"] = _socketState;
		entry["rune_id"] = _runeItemId;
		return entry;
	}

	public void CopyDataFrom(ItemInventory target)
	{
		_itemDataId = target._itemDataId;
		_amount = target._amount;
		_isNew = target._isNew;
		_fusionLevel = target._fusionLevel;
		_fusionXp = target._fusionXp;
		_evolutionLevel = target._evolutionLevel;
		_socketState = target._socketState;
		_runeItemId = target._runeItemId;
		_equipAttList = null;
		if (target._equipAttList != null)
		{
			_equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
			_equipAttList.CopyDataFrom(target._equipAttList);
		}
	}
}
