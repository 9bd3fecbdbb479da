using UnityEngine;
using System;

/// <summary>
/// The data file of item upgrades: how a fusion's coin cost is weighed by the part of the item
/// fused; parts it does not list weigh _defaultFusionFactor.
/// </summary>
public class UpgradeConfigData : ScriptableObject
{
	[Serializable]
	public class PartFactor
	{
		public PART _part;
		public float _factor = 1f;
	}

	public float _defaultFusionFactor = 1f;
	public PartFactor[] _fusionFactors;

	public float GetFusionFactor(PART part)
	{
		PartFactor factor = Array.Find(_fusionFactors ?? new PartFactor[0], f => f._part == part);
		return factor == null ? _defaultFusionFactor : factor._factor;
	}
}
