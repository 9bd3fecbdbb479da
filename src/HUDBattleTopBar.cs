using UnityEngine;

/// <summary>The top bar of the HUD, with the victory points (VP) the player has scored in tournaments.</summary>
public class HUDBattleTopBar : MonoBehaviour
{
	public UILabel _vpLabel;

	public void UpdateVpDisplay()
	{
		_vpLabel.text = PlayerInfoManager.Singleton.AccountProfile.GetTotalVp().ToString();
	}
}
