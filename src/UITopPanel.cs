using UnityEngine;

/// <summary>
/// The bar at the top of the store screens: the title, the player's soft and hard currency, and the
/// free-gems, buy-SC and buy-HC buttons that the screen wires to itself.
/// </summary>
public class UITopPanel : MonoBehaviour
{
	public UILabel _title;
	public UILabel _scLabel;
	public UILabel _hcLabel;
	public GameObject _freeButton;
	public GameObject _scButton;
	public GameObject _hcButton;

	/// <summary>Opens the screen of the running tournament of the type.</summary>
	public static void OpenTournament(TournamentTypes type)
	{
		UIManager.Instance.OpenUI(type == TournamentTypes.PvP ? "PvPTournament" : "Tournament");
	}

	public void UpdateScAndHc()
	{
		AccountProfile account = PlayerInfoManager.Singleton.AccountProfile;
		_scLabel.text = Utils.GetSplitNumberString(account.SoftCurrency);
		_hcLabel.text = Utils.GetSplitNumberString(account.HardCurrency);
	}

	/// <summary>The same, with only the hard currency shown when showOnlyHc is not 0 (the gold store).</summary>
	public void UpdateScAndHc(int showOnlyHc)
	{
		UpdateScAndHc();
		_scLabel.gameObject.SetActive(showOnlyHc == 0);
	}
}
