/*
 * Base for sinks that receive a batch of finished records.
 */
using UnityEngine;

public abstract class FPSMemStoreAbstract : MonoBehaviour {

	public abstract void Store(FPSMemRecord[] records);
}
