/*
 * An enemy tied to a placed spot. Active copies the spot's HP bar, death slow-motion and camera
 * lock flags into the AI settings, turns off the energy bar, then activates at the spot's
 * position.
 */
using UnityEngine;

[System.Serializable]
public class EnemyInstance : CharacterInstance
{
	public EnemyInstanceInfo _abilities;
	
	public bool _actived;
	
	public bool _dead;
	
	EnemySpot _enemySpot;
	
	public void Active(EnemySpot spot, float rotationY = 0)
	{
		_enemySpot = spot;
	                
		_actionController.AIUse.HaveHpBar = _enemySpot.needHPBar;
		_actionController.AIUse.SlowTimeWhenDead = _enemySpot.needDeathCameraEffect;
		_actionController.AIUse.LockByCamera = _enemySpot.needCameraLock;
		_actionController.AIUse.HaveEnergyBar = false;
		
		base.Active(_enemySpot.gameObject.transform.position, rotationY);
		
		_actived = true;
	}
}
