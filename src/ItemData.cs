using System;

/// <summary>The data of one kind of item, as the item data files hold it.</summary>
[Serializable]
public class ItemData
{
	public string _id;
	/// <summary>Localization keys of its name and description.</summary>
	public string _nameIds;
	public string _descriptionIds;
	public int _rareLevel;
	public ItemType _type;
	/// <summary>The slot it is worn in; none for items that are not worn.</summary>
	public PART _part = PART.none;
	/// <summary>The class that can use it, for class-only items.</summary>
	public int _class;
	/// <summary>The player level needed to wear it.</summary>
	public int _enableLevel;
	/// <summary>PvP power; above 0 the item is a PvP item.</summary>
	public int _pvpPower;
	/// <summary>The fusion XP it gives when fed to another item, before its fusion level's factor.</summary>
	public int _defaultXp;
	/// <summary>The id the analytics events name it by.</summary>
	public string _kontagentId;
	/// <summary>Its attributes before any fusion; each owned item gets a copy.</summary>
	public EquipAtt[] _attributes;
	/// <summary>Its level, which with its rarity picks its evolution recipe.</summary>
	public int _level;
	/// <summary>The level (and its difficulty) where it drops; "RefreshShop" for an item of the soul store.</summary>
	public string _levelName;
	public int _levelDifficulty;

	/// <summary>The gear score of its attributes before any fusion; 0 for an item that is not worn gear.</summary>
	public int _equipmentScore
	{
		get { return ItemInventory.IsEquipment(this) ? EquipAttList.GetScore(_attributes, 1f) : 0; }
	}

	/// <summary>The asset path of its icon as the class (role) sees it.</summary>
	public string GetIconPath(int role)
	{
		return "Assets/UI/bundle/Icon/" + EW_CONST.ROLE_NAMES[role] + "/" + _id + ".png";
	}
}
