/*
 * Unity asset holding a purchase id string and an integer count.
 */
using UnityEngine;

public class MonthCardIAP : ScriptableObject
{
	public int count = 0;

	public string iap_id = string.Empty;
}
