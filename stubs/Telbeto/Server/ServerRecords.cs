// Stand-in for the game's server (in-process, behind the zenmetor.Telbeto SDK stand-in): the
// records it keeps in memory, the link to the device, and the error a request fails with.
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace zenmetor.Telbeto.Server
{
	public class ServerPlayer
	{
		public const string HC = "hc";
		public const string SC = "sc";
		public const string SOUL = "soul";

		public string id;
		public string nickName = string.Empty;
		public Dictionary<string, string> attributes = new Dictionary<string, string>();
		// Items granted by the server (gift mails, gift packs): count by item id.
		public Dictionary<string, int> items = new Dictionary<string, int>();
		// Players whose friend request waits for this player's answer.
		public HashSet<string> friendRequestsFrom = new HashSet<string>();
		// The player's own invite code (null until made) and how often others entered it.
		public string inviteCode;
		public int inviteCodeUses;
		// The code this player entered, or null.
		public string enteredInviteCode;
		// When the player was made (UTC); the first-pay event runs for some days from it.
		public DateTime createTime;
		// Whether the store tutorial's free purchase was made.
		public bool storeTutorialDone;
		// Whether the player bought the mage class.
		public bool mageUnlocked;
		// Order ids of the app-store purchases verified for this player; the first ends the first-pay event.
		public HashSet<string> iapOrders = new HashSet<string>();
		// The soul store's slots (null until first drawn) and how many paid refreshes drew a new set.
		public List<ServerSoulSlot> soulStore;
		public int soulStoreRefreshes;
		// The paid refreshes made on soulStoreRefreshDay (a UTC date).
		public int soulStoreRefreshesToday;
		public DateTime soulStoreRefreshDay;
		// The starter daily bonus's days (1 to 7, counted from the creation day, Pacific time) whose reward was claimed.
		public List<int> starterDaysClaimed = new List<int>();
		// Each hc taken (UTC time, amount), which the tiered spender campaign counts within its window,
		// and the tiers whose reward each campaign (by id) mailed.
		public List<KeyValuePair<DateTime, int>> hcSpent = new List<KeyValuePair<DateTime, int>>();
		public Dictionary<string, List<int>> campaignTiersReceived = new Dictionary<string, List<int>>();
		// Energy by type ("normal", "pvp", "tower"): the points, and when the point now filling began
		// to fill (UTC); a type not yet here is full.
		public Dictionary<string, int> energy = new Dictionary<string, int>();
		public Dictionary<string, DateTime> energyTime = new Dictionary<string, DateTime>();
		// The farthest wave cleared in each tower, by tower id.
		public Dictionary<string, int> towerBest = new Dictionary<string, int>();
		// PvP: the grade (0 the top one; -1 until the player's first PvP op, which puts it at the
		// lowest), the stars won in it, the matchmaking rating, and the points (LP) in each PvP
		// tournament, by tournament id.
		public int pvpGroup = -1;
		public int pvpStars;
		public int pvpMmr;
		public Dictionary<string, int> pvpLp = new Dictionary<string, int>();
		internal long seq;		// creation order, so the first of equal nicknames wins
		// A new player holds the hc that a new account holds in the game.
		private Dictionary<string, int> _currencies = new Dictionary<string, int> { { HC, 5 }, { SC, 0 }, { SOUL, 0 } };

		public int hc { get { return GetCurrency(HC); } }
		public int sc { get { return GetCurrency(SC); } }
		public int soul { get { return GetCurrency(SOUL); } }

		/// <summary>The balance of "hc" (hard currency), "sc" (soft currency) or "soul" (soul shards).</summary>
		public int GetCurrency(string currency)
		{
			if (!_currencies.ContainsKey(currency)) throw new ArgumentException("unknown currency " + currency);
			return _currencies[currency];
		}

		/// <summary>Adds amount (negative to take) and returns the new balance; hc taken is noted in hcSpent.</summary>
		public int AddCurrency(string currency, int amount)
		{
			int balance = _currencies[currency] = GetCurrency(currency) + amount;
			if (currency == HC && amount < 0) hcSpent.Add(new KeyValuePair<DateTime, int>(DateTime.UtcNow, -amount));
			return balance;
		}

		/// <summary>Adds count of the item and returns how many the player has now.</summary>
		public int AddItem(string itemId, int count)
		{
			int have;
			items.TryGetValue(itemId, out have);
			return items[itemId] = have + count;
		}

		public PlayerInfo ToPlayerInfo()
		{
			return new PlayerInfo(id, nickName);
		}
	}

	/// <summary>A slot of a player's soul store: an entry of the pool, priced in soul shards (currencyType 0) or hc (1).</summary>
	public class ServerSoulSlot
	{
		public const int SOUL = 0;
		public const int HC = 1;

		public string itemId;
		public int count;
		public int currencyType;
		public int price;
		public int discount;	// 0: none, else the price it sells at
		public bool sold;
	}

	public class ServerMail
	{
		public string id;
		public string fromId;	// null or empty: sent by the game itself
		public string toId;
		public string subject;
		public string body;
		public List<string> tags = new List<string>();
		public DateTime createDate;
		public bool isRead;
		internal long seq;		// send order, for mails sent in the same tick

		public MailMessage ToMailMessage()
		{
			return new MailMessage(id, GameServer.InfoOf(fromId), GameServer.InfoOf(toId), subject, body, isRead, createDate, new List<string>(tags));
		}
	}

	/// <summary>A group (a guild: type "clan"): members by player id with their role, and attributes.</summary>
	public class ServerGroup
	{
		public string name;
		public string type;
		public Dictionary<string, string> members = new Dictionary<string, string>();
		public Dictionary<string, object> attributes = new Dictionary<string, object>();
	}

	/// <summary>The device's link to the server: who is signed in on it, and where pushes go.</summary>
	internal class Connection
	{
		internal string playerId;
		internal bool open = true;
		internal Action<object> onPush;
		internal Action onClosed;
	}

	/// <summary>A request the server refuses; errorType and description go into the reply.</summary>
	public class ServerError : Exception
	{
		public ErrorType errorType;
		// A custom game server failure's reply text ({"error_code": N, "op_type": ...}).
		public string payload;

		public ServerError(ErrorType errorType, string description) : this(errorType, description, null)
		{
		}

		public ServerError(ErrorType errorType, string description, string payload) : base(description)
		{
			this.errorType = errorType;
			this.payload = payload;
		}
	}
}
