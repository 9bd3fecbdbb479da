using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Measures frames per second and memory; every Interval seconds each FPSMemDataAbstract on this
/// GameObject collects into one new record, and every FPSMemStoreAbstract there stores it; a
/// disabled source or store is left out.
/// </summary>
public class FPSMemChecker : MonoBehaviour {

	public float Interval = 1f;

	private int _frames;
	private float _elapsed;

	public float FPS { get; private set; }

	/// <summary>Managed memory in use, in bytes.</summary>
	public long Memory { get { return System.GC.GetTotalMemory(false); } }

	void Update()
	{
		_frames++;
		_elapsed += Time.deltaTime;
		if (_elapsed < Interval)
		{
			return;
		}
		FPS = _frames / _elapsed;
		_frames = 0;
		_elapsed = 0f;
		Sample();
	}

	private void Sample()
	{
		var record = new FPSMemRecord();
		foreach (var data in GetComponents<FPSMemDataAbstract>())
		{
			if (data.enabled) data.Collect(record);
		}
		var batch = new FPSMemRecord[] { record };
		foreach (var store in GetComponents<FPSMemStoreAbstract>())
		{
			if (store.enabled) store.Store(batch);
		}
	}
}
