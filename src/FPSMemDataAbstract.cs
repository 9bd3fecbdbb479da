/*
 * Base for components whose Fill adds fields to a shared record through Collect.
 */
using UnityEngine;

public abstract class FPSMemDataAbstract : MonoBehaviour {

	protected abstract void Fill(FPSMemRecord record);

	public void Collect(FPSMemRecord record)
	{
		Fill( record );
	}

}
