using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>The sale state of the gift packs.</summary>
public class GiftManager : MonoBehaviour
{
	public static GiftManager Instance { get; private set; }

	/// <summary>Set by CheckIfTriggerGift when a pack on sale has not been shown to the player yet.</summary>
	public bool _newGiftFlag;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>The state of the pack with this id, or null for an unknown pack.</summary>
	public GiftState GetGiftState(string giftId)
	{
		GiftData data = DataManager.Instance.GetGiftData(giftId);
		return data == null ? null : new GiftState(data);
	}

	/// <summary>Adds the packs on sale now to the list.</summary>
	public void GetActiveGift(List<GiftData> gifts)
	{
		foreach (GiftData gift in DataManager.Instance._giftDataList._dataList)
		{
			if (GetGiftState(gift._id).IsActive())
			{
				gifts.Add(gift);
			}
		}
	}

	/// <summary>
	/// Sets _newGiftFlag when a pack on sale has not been shown to the player yet, and counts those
	/// packs as shown from now on (kept in the account's gift information).
	/// </summary>
	public void CheckIfTriggerGift()
	{
		List<GiftData> gifts = new List<GiftData>();
		GetActiveGift(gifts);
		Hashtable shown = PlayerInfoManager.Singleton.AccountProfile._giftInformation;
		_newGiftFlag = false;
		foreach (GiftData gift in gifts)
		{
			if (!shown.ContainsKey(gift._id))
			{
				shown[gift._id] = true;
				_newGiftFlag = true;
			}
		}
		if (_newGiftFlag)
		{
			PlayerInfoManager.Singleton.SaveGameData();
		}
	}
}
