using UnityEngine;
using System;

/// <summary>One attribute of an item: which stat it raises and by how much.</summary>
[Serializable]
public class EquipAtt
{
	public EquipAttType _type;
	public int _value;

	/// <summary>Gear score per point of each stat, in EquipAttType order.</summary>
	private static readonly float[] _scoreWeights = { 2f, 2f, 0.2f, 0.2f, 3f };

	/// <summary>The value once grown by a fusion factor, e.g. 40 at 1.1 is 44.</summary>
	public int GetValue(float factor)
	{
		return Mathf.RoundToInt(_value * factor);
	}

	public float GetScore(float factor)
	{
		return GetValue(factor) * _scoreWeights[(int)_type];
	}

	/// <summary>The stat's name as shown, from the localization key IDS_ATT_ and the stat.</summary>
	public static string GetName(EquipAttType type)
	{
		return Localization.instance.Get("IDS_ATT_" + type.ToString().ToUpper());
	}
}
