using System;

/// <summary>The data of an actor of the battles (an enemy or a raid boss): its id and its name's text id.</summary>
[Serializable]
public class AcData
{
	public string _id;
	public string _nameIds;

	/// <summary>Its fighting values: speed, hit points, the damage and resist of each element, critical hits, threshold.</summary>
	public float _speed;
	public int HitPoint;
	public float _physicalDamage;
	public float _physicalResist;
	public float _iceDamage;
	public float _iceResist;
	public float _fireDamage;
	public float _fireResist;
	public float _thunderDamage;
	public float _thunderResist;
	public float _poisonDamage;
	public float _poisonResist;
	public float _critRate;
	public float _critDamage;
	public int _thresholdMax;

	/// <summary>What killing it gives: xp, vp and its drops.</summary>
	public int LootXp;
	public int _lootVp;
	public System.Collections.Generic.List<LootObjData> _lootItems = new System.Collections.Generic.List<LootObjData>();

	/// <summary>Its full health.</summary>
	public int TotalHp
	{
		get { return HitPoint; }
	}
}
