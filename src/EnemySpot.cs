/*
 * Scene marker whose flags EnemyInstance.Active copies into an enemy's AI settings.
 */
using UnityEngine;

public class EnemySpot : MonoBehaviour
{
	//需要设置敌人的类型： 控制杀光该怪物类型 通关
	public BornPoint.EnemyType _enemyType;
	
	public bool needHPBar;
	public bool needDeathCameraEffect;
	public bool needCameraLock;
}
