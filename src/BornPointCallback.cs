/*
 * Counts down the living enemies of an activated trigger, but only for deaths whose index lies in
 * its start-inclusive, end-exclusive range; KillAllBornPoint succeeds at zero.
 */
using UnityEngine;

[System.Serializable]
public class ActivedTriggerInfo
{
	public BornPoint _trigger;
	public int _alived;
	
	public void OnEnemyDie(int index)
	{
		if (index >= _trigger.StartEnemyIndex &&
		    index < _trigger.EndEnemyIndex)
		{
			_alived--;
		}
	}
}

public class BornPointCallback
{
	public virtual bool OnCallback(ActivedTriggerInfo info)
	{
		return false;
	}
}

public class KillAllBornPoint : BornPointCallback
{
	public override bool OnCallback (ActivedTriggerInfo info)
	{
		return info._alived == 0;
	}
}
