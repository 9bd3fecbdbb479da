// Stand-in for the Google Play games services plugin's PlayGamesManager and its game requests (gifts
// and wishes that players send each other through the Play service). This machine has no Google
// account, so the player is not signed in and no request arrives; a sign-in or a request sent is
// recorded in Analytics.Events. Tests play the Play service with the public ...ForTest hooks: sign
// the player in, deliver a request to the inbox, and accept it in the Play inbox as the player does.
// The service's state lasts for one run of the game (a fresh start of the game forgets it).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum RequestType
{
	GIFT_REQUEST,
	WISH_REQUEST,
}

/// <summary>A request another player sent: a gift to take, or a wish for one.</summary>
public class GameRequest
{
	public string RequestId;
	public RequestType Type;
	public string SenderPlayerId;
	public string SenderDisplayName;
	/// <summary>What the sender's game put in it, e.g. {"GiftRequest": "HEALTH_POTION"}.</summary>
	public Dictionary<string, string> PayLoad;
	/// <summary>Milliseconds since 1970 (UTC).</summary>
	public long RequestCreationTimestamp;
	public long RequestExpirationTimestamp;

	/// <summary>The game has taken the request: it leaves the player's accepted requests and the inbox.</summary>
	public void AcceptRequest()
	{
		PlayGamesManager.Consume(this);
	}
}

public static class PlayGamesManager
{
	/// <summary>A request the Play service keeps for 14 days.</summary>
	private const long EXPIRY_MS = 14L * 24 * 3600 * 1000;

	// The Play service's side for this run of the game, on its own object: a fresh start of the game
	// destroys it, and with it the account and the requests.
	private class Service : MonoBehaviour
	{
		public string playerId;
		public string displayName;
		// Received and not yet accepted by the player in the Play inbox.
		public readonly List<GameRequest> inbox = new List<GameRequest>();
		// Accepted by the player in the Play inbox, not yet taken by the game.
		public readonly List<GameRequest> accepted = new List<GameRequest>();
	}

	private static Service _service;
	private static int _requestCount;

	private static Service Play
	{
		get
		{
			if (!_service)
			{
				GameObject go = new GameObject("PlayGamesService");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_service = go.AddComponent<Service>();
			}
			return _service;
		}
	}

	public static bool IsSignedIn
	{
		get { return Play.playerId != null; }
	}

	/// <summary>Starts the sign-in; with no Google account here it does not sign in.</summary>
	public static void SignIn()
	{
		Analytics.Record("PlayGamesManager", "SignIn (no Google account on this machine)");
	}

	public static string GetPlayerID()
	{
		return Play.playerId;
	}

	public static string GetDisplayName()
	{
		return Play.displayName;
	}

	/// <summary>Sends a request to friends the player picks in the Play service's screen (up to maxRecipients).</summary>
	public static void SendGiftingRequest(RequestType type, string description, string iconName, IDictionary<string, string> payLoad, int maxRecipients)
	{
		List<string> entries = new List<string>();
		foreach (KeyValuePair<string, string> entry in payLoad)
		{
			entries.Add(entry.Key + "=" + entry.Value);
		}
		Analytics.Record("PlayGamesManager", "SendGiftingRequest " + type + " \"" + description + "\" icon " + iconName + " " + string.Join(",", entries.ToArray()) + " max " + maxRecipients);
	}

	/// <summary>The requests the player accepted in the Play inbox that the game has not taken yet; null when signed out.</summary>
	public static List<GameRequest> GetAcceptedRequests()
	{
		return IsSignedIn ? new List<GameRequest>(Play.accepted) : null;
	}

	/// <summary>The gifts in the player's inbox; null when signed out.</summary>
	public static List<GameRequest> GetGiftsFromInbox()
	{
		return Inbox(RequestType.GIFT_REQUEST);
	}

	/// <summary>The wishes in the player's inbox; null when signed out.</summary>
	public static List<GameRequest> GetWishesFromInbox()
	{
		return Inbox(RequestType.WISH_REQUEST);
	}

	private static List<GameRequest> Inbox(RequestType type)
	{
		return IsSignedIn ? Play.inbox.FindAll(request => request.Type == type) : null;
	}

	internal static void Consume(GameRequest request)
	{
		Play.accepted.Remove(request);
		Play.inbox.Remove(request);
	}

	/// <summary>Test hook: the player signs in to the Play service with this account.</summary>
	public static void SignInForTest(string playerId, string displayName)
	{
		Play.playerId = playerId;
		Play.displayName = displayName;
	}

	/// <summary>Test hook: a request from another player reaches the inbox, its payload {"GiftRequest": giftRequest}.</summary>
	public static GameRequest ReceiveRequestForTest(RequestType type, string senderPlayerId, string senderDisplayName, string giftRequest)
	{
		long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		GameRequest request = new GameRequest();
		request.RequestId = "request-" + (++_requestCount);
		request.Type = type;
		request.SenderPlayerId = senderPlayerId;
		request.SenderDisplayName = senderDisplayName;
		request.PayLoad = new Dictionary<string, string>();
		request.PayLoad["GiftRequest"] = giftRequest;
		request.RequestCreationTimestamp = now;
		request.RequestExpirationTimestamp = now + EXPIRY_MS;
		Play.inbox.Add(request);
		return request;
	}

	/// <summary>Test hook: the player accepts the request in the Play inbox; the game finds it among the accepted ones.</summary>
	public static void AcceptInInboxForTest(GameRequest request)
	{
		if (Play.inbox.Remove(request))
		{
			Play.accepted.Add(request);
		}
	}
}
