/*
 * Serializable enemy placement data, plus group and possibility types for the older level config.
 */
using UnityEngine;

#region Enemy Config

//地编上用的2个数据
[System.Serializable]
public class EnemyInstanceInfo
{
	public string _enemyLabel; //标签, 程序指定用的
	public string _path;
	public int _grade; //绝对等级! 地编时指定, 策划填.
	public BornPoint.EnemyType _enemyType;
	public int _waveIndex;
	
	/// <summary>
	/// Writes every field into o, which must be non-null. The ref is never reassigned here.
	/// </summary>
	public void Copy(ref EnemyInstanceInfo o)
	{
		o._enemyLabel = _enemyLabel;
		o._path = _path;
		o._grade = _grade;
		o._enemyType = _enemyType;
		o._waveIndex = _waveIndex;
	}
}
#endregion

/******************************************************************************/
//老的关卡配置文件: LevelConfig

#region Enemy配置文件
[System.Serializable]
public class EnemyConfig
{
	public EnemyGroupConfig[] GroupConfigs;
	
	/// <summary>
	/// Defaults to 1.
	/// </summary>
	public int Possibility = 1;
}

[System.Serializable]
public class EnemyGroupConfig
{
	public string GroupName;
	
	/// <summary>
	/// DelayTime's unit is not set here.
	/// </summary>
	public int DelayTime;
}
#endregion
