/*
 * Adds the runtime platform to a record under the key "platform".
 */
using UnityEngine;

public class FPSMemDataPlatform : FPSMemDataAbstract{
	protected override void Fill(FPSMemRecord record)
	{
		record.Add("platform", Application.platform);
	}
}
