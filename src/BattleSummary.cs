using UnityEngine;

/// <summary>The tally of the battle being played: what it has cost so far.</summary>
public class BattleSummary : MonoBehaviour
{
	public static BattleSummary Instance { get; private set; }

	/// <summary>Hard currency spent in this battle.</summary>
	public int HcCost;

	void Awake()
	{
		Instance = this;
	}
}
