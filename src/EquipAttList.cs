using UnityEngine;
using System.Collections.Generic;

/// <summary>The attributes of one owned item, made from its item data by PlayerProfile.CreateAttribute.</summary>
public class EquipAttList : ScriptableObject
{
	public List<EquipAtt> _attList = new List<EquipAtt>();

	/// <summary>The value of a stat at a fusion factor; 0 when the item lacks it.</summary>
	public int GetValue(EquipAttType type, float factor)
	{
		int value = 0;
		foreach (EquipAtt att in _attList)
		{
			if (att._type == type)
			{
				value += att.GetValue(factor);
			}
		}
		return value;
	}

	/// <summary>The gear score of the attributes at a fusion factor.</summary>
	public int GetScore(float factor)
	{
		return GetScore(_attList, factor);
	}

	public static int GetScore(IEnumerable<EquipAtt> atts, float factor)
	{
		float score = 0f;
		if (atts != null)
		{
			foreach (EquipAtt att in atts)
			{
				score += att.GetScore(factor);
			}
		}
		return Mathf.RoundToInt(score);
	}

	public void CopyDataFrom(EquipAttList target)
	{
		_attList.Clear();
		foreach (EquipAtt att in target._attList)
		{
			_attList.Add(new EquipAtt { _type = att._type, _value = att._value });
		}
	}
}
