/*
 * Fills one player's PvP result card from summary data, then forwards a show-player request to its
 * owning summary using the stored match index.
 */
using UnityEngine;

[System.Serializable]
public class UISummaryPlayerCard : MonoBehaviour {
	public Texture[] _portraits;           // 0: mage, 1: warrior, 2: monk
	public UITexture _portrait;
	public UISprite _background;
	public UILabel _playerName;
	public UILabel _totalAP;
	public UILabel _winBonus;
	public UILabel _winBonus_key;
	public UILabel _matchBonus_key;
	public UILabel _nKills;
	public UILabel _killBonus;
	public UILabel _rankLevel;

	UIPvPBattleSummary					_pvpSummary;
	int									_matchPlayerIndex;

	/// <summary>
	/// The portrait is picked by sd._group, which must index into _portraits; the coefficient shows
	/// one decimal, so 2 becomes "(x 2.0)".
	/// </summary>
	public void Setup(int character, string name, PvPPlayerSummaryData sd, Color bgColor) {
		string[] _titles = {GameSettings.Instance._magePortraitName, GameSettings.Instance._warriorPortraitName, GameSettings.Instance._monkPortraitName};

		_playerName.text = name;
		_totalAP.text = sd._TotalLP.ToString();
		_winBonus.text = sd._BaseLP.ToString();
		_killBonus.text = sd._killsLP.ToString();
		_nKills.text = string.Format(Localization.instance.Get("IDS_PVP_SUMMARY_KILL_AP"), sd._kills);
		_background.color = bgColor;
		_portrait.mainTexture = _portraits[sd._group];
		_rankLevel.text = "(x " + string.Format("{0:0.0}", sd._coeff) + ")";

		// Exactly one key label is shown; only the exact result "win" shows the win key.
		_winBonus_key.gameObject.SetActive(sd._result == "win");
		_matchBonus_key.gameObject.SetActive(sd._result != "win");
	}

	public void SetMatchPlayerIndex(UIPvPBattleSummary pvpSummary, int matchPlayerIndex) {
		_pvpSummary = pvpSummary;
		_matchPlayerIndex = matchPlayerIndex;
	}

	/// <summary>
	/// SetMatchPlayerIndex must run first, or _pvpSummary is still null.
	/// </summary>
	public void OnShowPlayer() {
		_pvpSummary.OnShowPlayer(_matchPlayerIndex);
	}
}
