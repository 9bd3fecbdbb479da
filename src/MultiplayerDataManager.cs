using UnityEngine;

/// <summary>
/// The PvP side of the game: its data (Resources/PvPData), the Photon server the player picked and
/// whether the player has been through the PvP tutorial (both kept on this device).
/// </summary>
public class MultiplayerDataManager : MonoBehaviour
{
	private const string PHOTON_SERVER_KEY = "PhotonServerSelectIndex";
	private const string PVP_TUTORIAL_KEY = "PvpTutorialFinished";

	public static MultiplayerDataManager Instance { get; private set; }

	private PvPData _pvpData;

	void Awake()
	{
		Instance = this;
	}

	public PvPData PvPData
	{
		get
		{
			if (_pvpData == null)
			{
				_pvpData = Resources.Load<PvPData>("PvPData");
			}
			return _pvpData;
		}
	}

	/// <summary>The Photon server the player picked, -1 before the first pick.</summary>
	public int PhotonServerSelectIndex
	{
		get { return PlayerPrefs.GetInt(PHOTON_SERVER_KEY, -1); }
	}

	/// <summary>Whether the player has been through the PvP tutorial.</summary>
	public bool IsTowerTutorialFinished()
	{
		return PlayerPrefs.GetInt(PVP_TUTORIAL_KEY, 0) == 1;
	}

	public void SetTowerTutorialFinished()
	{
		PlayerPrefs.SetInt(PVP_TUTORIAL_KEY, 1);
		PlayerPrefs.Save();
	}
}
