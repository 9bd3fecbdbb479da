using UnityEngine;

/// <summary>
/// The PvP energy bar of the PvP screens: the points of the "pvp" energy and the time to the next.
/// Short of energy for a game, the player is offered to fill it up with hard currency.
/// </summary>
public class UIEnergyBarPvP : MonoBehaviour
{
	public UILabel _energyLabel;
	public UILabel _timerLabel;

	void Update()
	{
		EnergyManager.EnergyCounter counter = EnergyManager.Instance.GetEnergyCounter("pvp");
		if (counter == null)
		{
			return;
		}
		_energyLabel.text = counter.energy_value + "/" + counter.max_point;
		_timerLabel.text = counter.energy_value >= counter.max_point ? string.Empty : UIUtils.GetBattleTimerString(counter.next_point - counter.timer);
	}

	/// <summary>Too little PvP energy for a game: offers to fill it up (YES fills it up with hard currency).</summary>
	public void OnAddPvPEnergy()
	{
		EnergyManager.EnergyCounter counter = EnergyManager.Instance.GetEnergyCounter("pvp");
		string wait = counter == null ? string.Empty : UIUtils.GetBattleTimerString(counter.next_point - counter.timer);
		UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_PVP_ENERGY_NOT_ENOUGH"), wait), string.Empty, MB_TYPE.MB_YESNO, delegate(ID_BUTTON button)
		{
			if (button == ID_BUTTON.ID_YES)
			{
				EnergyManager.Instance.Refill("pvp", null);
			}
		});
	}
}
