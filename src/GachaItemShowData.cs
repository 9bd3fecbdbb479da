using UnityEngine;

/// <summary>
/// One cell of the gacha screen: an item it can give (or gave), with its icon and how its score
/// compares with the item worn in the same slot; or a question mark.
/// </summary>
public class GachaItemShowData
{
	public ItemData _item;
	public int _count = 1;
	public Texture _tex;
	/// <summary>Its gear score at the last fusion level, and the differences from the worn item's.</summary>
	public int _max;
	public int _compareMax;
	public int _compareScore;
	public bool _isQuestion;
	/// <summary>The featured item of the ten-draw, and its mystery reward.</summary>
	public bool _isHit;
	public bool _isHit2;
}
