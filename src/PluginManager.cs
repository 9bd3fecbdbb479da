using UnityEngine;

/// <summary>Runs the plugins' share of the game: the ad placements and the play time the analytics report.</summary>
public class PluginManager : MonoBehaviour
{
	public static PluginManager Instance { get; private set; }

	/// <summary>Seconds played, carried over from the save data.</summary>
	public float PlayTimer;

	void Awake()
	{
		Instance = this;
	}

	// The ad and offer placements of the screens: the ad plugins show nothing here, so each asks for
	// its placement and the request is recorded.
	public void ShowAdColony() { Zenmetor.Plugins.AAds.AAds.Tapjoy.Launch(false); }
	public void ShowPlayHaven_LaunchStore() { ShowPlayHaven("store_launch"); }
	public void ShowPlayHaven_CloseStore() { ShowPlayHaven("store_close"); }
	public void ShowPlayHaven_LaunchBank() { ShowPlayHaven("bank_launch"); }
	public void ShowPlayHaven_CloseBank() { ShowPlayHaven("bank_close"); }
	public void ShowPlayHaven_InsufficientHC() { ShowPlayHaven("insufficient_hc"); }
	public void ShowPlayHaven_MoreGame() { ShowPlayHaven("more_games"); }

	/// <summary>Whether PlayHaven's session is open (InitPlayHaven ran).</summary>
	public bool PlayHavenOpened { get; private set; }

	/// <summary>Opens PlayHaven's session once a run; later calls change nothing.</summary>
	public void InitPlayHaven()
	{
		if (PlayHavenOpened)
		{
			return;
		}
		PlayHavenOpened = true;
		Analytics.Record("PlayHaven", "open");
	}

	/// <summary>The content of the game's launch placement, or of its return when it is not the launch.</summary>
	public void ShowPlayHaven_LaunchGame(bool launch) { ShowPlayHaven(launch ? "game_launch" : "game_resume"); }

	public void ShowPlayHaven(string placement)
	{
		Analytics.Record("PlayHaven", "content " + placement);
	}

	void Update()
	{
		PlayTimer += Time.deltaTime;
	}
}
