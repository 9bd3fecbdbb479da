/*
 * Shows a PvP battle HUD: a timer label and one flag per player slot with that player's kills out
 * of the tournament kill count, with the leader's win flag lit. Refresh rebuilds it all from
 * PvPBattleSummary and MultiplayerDataManager. It runs every frame until the battle finishes, and
 * on kill changes once OnInitialize subscribes; OnDisable removes that subscription.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDPvPProgressBar : MonoBehaviour
{
	public UILabel _timerLabel;
	
	/// <summary>
	/// Flag slots match PvPStatisticsList entries by index; slots past the list's count are hidden.
	/// </summary>
	public GameObject[] _flags = new GameObject[2];
	
	private int totalKill = 0;
	
	public HUDPvPProgressBar ()
	{
	}
	
	public void Refresh()
	{
		_timerLabel.text = UIUtils.GetBattleTimerString(PvPBattleSummary.Instance.TimeSurplus);
		int winIndex = PvPBattleSummary.Instance.GetPrecedePlayerIndex();
		List<PlayerPvPStatisticsData> list = MultiplayerDataManager.Instance.PvPStatisticsList;
		for (int i = 0; i < _flags.Length; i++)
		{
			if (i < list.Count)
			{
				_flags[i].SetActive(true);
				// totalKill stays 0 until OnInitialize runs, so 3 kills show as "3/0" before then.
				_flags[i].transform.FindChild("Label").GetComponent<UILabel>().text = list[i].Kills.ToString() + "/" + totalKill.ToString();
				_flags[i].transform.FindChild("winFlag").gameObject.SetActive(i == winIndex);
			}
			else
			{
				_flags[i].SetActive(false);
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once IsFinish is true, the label and flags keep their last values.
		if (false == PvPBattleSummary.Instance.IsFinish)
		{
			_timerLabel.text = UIUtils.GetBattleTimerString(PvPBattleSummary.Instance.TimeSurplus);
			Refresh();
		}
	}
	
    private void OnInitialize()
    {
		totalKill = MultiplayerDataManager.Instance.CurPvpTournament._pvpData._killCount;
		
		MultiplayerDataManager.Instance._onPlayerKillsChange += OnPlayerKillsChange;
    }
	
	private void OnDisable()
	{
		if(MultiplayerDataManager.Instance != null)
		{
			MultiplayerDataManager.Instance._onPlayerKillsChange -= OnPlayerKillsChange;
		}
	}
	
	private void OnPlayerKillsChange(int playerIndex, int kills)
	{
		Refresh();
	}
}
