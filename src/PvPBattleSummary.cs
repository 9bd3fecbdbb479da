using UnityEngine;

/// <summary>The tally of the PvP battle being played: what it has cost so far.</summary>
public class PvPBattleSummary : MonoBehaviour
{
	public static PvPBattleSummary Instance { get; private set; }

	/// <summary>Hard currency spent in this battle.</summary>
	public int HcCost;

	void Awake()
	{
		Instance = this;
	}
}
