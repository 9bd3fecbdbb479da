using UnityEngine;

/// <summary>
/// A place where enemies are born; the enemy groups go from the easiest to the boss. The enemies it
/// brings are those of the level's enemy indices from StartEnemyIndex up to (not including)
/// EndEnemyIndex; its triggers count their deaths (ActivedTriggerInfo).
/// </summary>
public class BornPoint : MonoBehaviour
{
	public int StartEnemyIndex { get; set; }
	public int EndEnemyIndex { get; set; }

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
