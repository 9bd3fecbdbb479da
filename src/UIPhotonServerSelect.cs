using UnityEngine;
using System;

/// <summary>
/// The Photon server pick ("PhotonServerSelect"): a button for each server the game lists, named as
/// PHOTON_SERVER_LIST names it. A pick is kept as MultiplayerDataManager.PhotonServerSelectIndex and
/// opens the PvP lobby; back leaves the pick, for the town unless the lobby lies under it.
/// </summary>
public class UIPhotonServerSelect : MonoBehaviour
{
	void OnSelectServer(GameObject button)
	{
		MultiplayerDataManager.Instance.PhotonServerSelectIndex = (int)Enum.Parse(typeof(PHOTON_SERVER_LIST), button.name);
		UIManager.Instance.CloseUI(name);
		UIManager.Instance.OpenUI("UIPvPEnter");
	}

	void OnBack()
	{
		UIManager.Instance.CloseUI(name);
		if (!UIManager.Instance.IsUIOpened("UIPvPEnter"))
		{
			UIManager.Instance.OpenUI("TownHome");
		}
	}
}
