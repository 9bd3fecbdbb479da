using UnityEngine;

/// <summary>What the battle's AI shows and does for a character.</summary>
[System.Serializable]
public class AIUseData
{
	/// <summary>Whether a health bar shows over the character.</summary>
	public bool HaveHpBar;
	/// <summary>Whether the energy bar shows.</summary>
	public bool HaveEnergyBar;
	/// <summary>Whether time slows when it dies.</summary>
	public bool SlowTimeWhenDead;
	/// <summary>Whether the camera locks on it.</summary>
	public bool LockByCamera;
}

/// <summary>
/// The script that runs a character in the battle: its data (AcData, from which its health comes)
/// and what its AI shows; it takes the hits and dies at no health.
/// </summary>
public class ActionController : MonoBehaviour
{
	public AIUseData AIUse = new AIUseData();
	public AcData Data = new AcData();

	/// <summary>The health left; full (the data's total) when the character is activated.</summary>
	public int CurrentHp;

	/// <summary>
	/// Takes hp of health: whole when it ignores defense, else lessened by the physical resist (a
	/// percentage). A hit that may not kill (canKill false) leaves at least 1. The hit's looks
	/// (critical, skill, the number shown) belong to the battle's effects, not in the project.
	/// </summary>
	public void ACReduceHP(int hp, bool ignoreDefense, bool isCritical, bool fromSkill, bool showNumber, bool canKill)
	{
		int damage = ignoreDefense ? hp : Mathf.RoundToInt(hp * (1f - Mathf.Clamp(Data._physicalResist, 0f, 100f) / 100f));
		CurrentHp = Mathf.Max(canKill ? 0 : Mathf.Min(1, CurrentHp), CurrentHp - damage);
	}
}
