using System;

/// <summary>
/// What a rune item gives when socketed (its attributes), and what combining runes costs and
/// yields.
/// </summary>
[Serializable]
public class RuneData
{
	/// <summary>The rune's item id.</summary>
	public string _id;
	public EquipAtt[] _attributes;
	public int _upgradeCount;
	public string _successItemId;
	public int _successItemCount;
	public int _failItemCount;
	public float _scSuccessRate;
	public int _costSc;
	public int _costHc;
}
