using UnityEngine;

/// <summary>The sale state of the gift packs.</summary>
public class GiftManager : MonoBehaviour
{
	public static GiftManager Instance { get; private set; }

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
}
