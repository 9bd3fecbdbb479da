using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Google gifting screen: the gifts and wishes other players sent the player through the Play
/// service, as its inbox holds them.
/// </summary>
public class UIGoogleGifting : MonoBehaviour
{
	/// <summary>The inbox: a line for each gift, then each wish; a note when it is empty.</summary>
	public UILabel _inboxLabel;

	/// <summary>Lists the inbox: "IDS_GOOGLE_INBOX_GIFT" for a gift and "IDS_GOOGLE_INBOX_WISH" for a wish, each with its sender and what it is for.</summary>
	public void OnViewGiftingInbox()
	{
		List<string> lines = new List<string>();
		AddLines(lines, PlayGamesManager.GetGiftsFromInbox(), "IDS_GOOGLE_INBOX_GIFT");
		AddLines(lines, PlayGamesManager.GetWishesFromInbox(), "IDS_GOOGLE_INBOX_WISH");
		_inboxLabel.text = lines.Count > 0 ? string.Join("\n", lines.ToArray()) : Localization.instance.Get("IDS_GOOGLE_INBOX_EMPTY");
	}

	private static void AddLines(List<string> lines, List<GameRequest> requests, string key)
	{
		if (requests == null)
		{
			return;
		}
		foreach (GameRequest request in requests)
		{
			// The player's own requests are not the player's to take.
			if (request.SenderPlayerId == PlayGamesManager.GetPlayerID())
			{
				continue;
			}
			string what;
			if (request.PayLoad == null || !request.PayLoad.TryGetValue("GiftRequest", out what))
			{
				what = string.Empty;
			}
			lines.Add(string.Format(Localization.instance.Get(key), request.SenderDisplayName, what));
		}
	}
}
