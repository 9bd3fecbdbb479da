using UnityEngine;

/// <summary>
/// A place where enemies are born; the enemy groups go from the easiest to the boss.
/// </summary>
public class BornPoint : MonoBehaviour
{
	public enum EnemyType
	{
		VeryEasy,
		Easy,
		Normal,
		Hard,
		Elite,
		Boss,
		Num,
	}
}
