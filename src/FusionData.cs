using System;

/// <summary>
/// One fusion level of one evolution grade: the XP to reach the next level, the coins per XP of a
/// fusion, the XP a material at this level gives, and the factor its attributes grow by.
/// </summary>
[Serializable]
public class FusionData
{
	public int _evolutionLevel;
	public int _fusionLevel;
	public int _needXp;
	public int _needSc;
	public float _outputXp;
	public float _attFactor = 1f;
}
