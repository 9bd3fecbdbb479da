/*
 * Adds the current local time plus the FPS and memory values from a sibling FPSMemChecker looked
 * up in Awake, which logs an error if that component is missing.
 */
using UnityEngine;

[RequireComponent(typeof(FPSMemChecker))]
public class FPSMemDataBase : FPSMemDataAbstract {

	private FPSMemChecker _memChecker;

	protected override void Fill(FPSMemRecord record)
	{
		record.Add("timestamp", System.DateTime.Now);
		record.Add("fps", _memChecker.FPS);
		record.Add("mem", _memChecker.Memory);
	}

	private void Awake()
	{
		_memChecker = this.GetComponent<FPSMemChecker>();
		if(_memChecker==null)
		{
			Debug.LogError("FpsMemDataSimple requires FPSMemChecker component on same GameObject");
		}
	}
}
