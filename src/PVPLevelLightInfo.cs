using UnityEngine;

/// <summary>
/// Held by the PvP level: its summary scene (shown behind the summary screen, off during the game)
/// and the place on it where the winner's hero stands.
/// </summary>
public class PVPLevelLightInfo : MonoBehaviour
{
	public static GameObject s_PVPSummaryScene;
	public static Transform s_PVPHeroPos;

	public GameObject _summaryScene;
	public Transform _heroPos;

	void Awake()
	{
		s_PVPSummaryScene = _summaryScene;
		s_PVPHeroPos = _heroPos;
	}

	void OnDestroy()
	{
		if (s_PVPSummaryScene == _summaryScene)
		{
			s_PVPSummaryScene = null;
			s_PVPHeroPos = null;
		}
	}
}
