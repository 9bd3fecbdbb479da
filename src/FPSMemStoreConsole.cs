using UnityEngine;

public class FPSMemStoreConsole : FPSMemStoreAbstract {

	public override void Store (FPSMemRecord[] records)
	{
		foreach( var record in records )
		{
			Log(record);
		}
	}

	private void Log(FPSMemRecord record)
	{
		var str = string.Empty;
		foreach(var pair in record.Data())
		{
			str += pair.Key + ": " + pair.Value.ToString() + ", ";
		}
		// Cuts the trailing ", " left by the loop, if any; one line per record.
		Debug.Log (str.Length > 0 ? str.Substring(0, str.Length-2) : str);
	}
}
