// Stand-in for the game's server (in-process, behind the zenmetor.Telbeto SDK stand-in): players,
// sign-in of the device, players online, currencies. Its public methods are plain server
// operations, so tests and ops can act as any player; Gluon calls them for the signed-in one.
using System;
using System.Collections.Generic;
using System.Globalization;
using zenmetor.Telbeto;

namespace zenmetor.Telbeto.Server
{
	public static partial class GameServer
	{
		private static Dictionary<string, ServerPlayer> _players = new Dictionary<string, ServerPlayer>();
		private static Dictionary<string, string> _deviceToPlayer = new Dictionary<string, string>();
		private static HashSet<string> _markedOnline = new HashSet<string>();
		// The one device that is connected (this process is one device).
		private static Connection _connection;

		/// <summary>Forgets everything, closes the device's link and reloads the ops.</summary>
		public static void Reset()
		{
			CloseConnection(true);
			_players.Clear();
			_deviceToPlayer.Clear();
			_markedOnline.Clear();
			ResetSocial();
			ResetRaidBoss();
			ResetOps();
		}

		public static string CreatePlayer(string nickName)
		{
			ServerPlayer player = new ServerPlayer();
			player.id = Guid.NewGuid().ToString("N");
			player.nickName = nickName ?? string.Empty;
			player.createTime = DateTime.UtcNow;
			player.seq = ++_seq;
			_players[player.id] = player;
			return player.id;
		}

		public static void SetNickname(string playerId, string nickName)
		{
			RequirePlayer(playerId).nickName = nickName ?? string.Empty;
		}

		/// <summary>The id of the player with exactly that nickname (the first made, if several), or null.</summary>
		public static string FindPlayerByNickname(string nickName)
		{
			if (string.IsNullOrEmpty(nickName)) return null;
			ServerPlayer found = null;
			foreach (ServerPlayer player in _players.Values)
			{
				if (player.nickName == nickName && (found == null || player.seq < found.seq)) found = player;
			}
			return found == null ? null : found.id;
		}

		/// <summary>The player's record, or null.</summary>
		public static ServerPlayer GetPlayer(string playerId)
		{
			ServerPlayer player;
			return playerId != null && _players.TryGetValue(playerId, out player) ? player : null;
		}

		/// <summary>Every player, in creation order.</summary>
		internal static List<ServerPlayer> AllPlayers()
		{
			List<ServerPlayer> players = new List<ServerPlayer>(_players.Values);
			players.Sort((a, b) => a.seq.CompareTo(b.seq));
			return players;
		}

		internal static ServerPlayer RequirePlayer(string playerId)
		{
			ServerPlayer player = GetPlayer(playerId);
			if (player == null) throw new ServerError(ErrorType.PLAYER_NOT_FOUND, "no player " + playerId);
			return player;
		}

		/// <summary>The player's info; an empty one for the game itself (null id) or an unknown id.</summary>
		public static PlayerInfo InfoOf(string playerId)
		{
			ServerPlayer player = GetPlayer(playerId);
			return player != null ? player.ToPlayerInfo() : new PlayerInfo(playerId ?? string.Empty, string.Empty);
		}

		public static void SetAttribute(string playerId, string name, string value)
		{
			ServerPlayer player = RequirePlayer(playerId);
			player.attributes[name] = value;
			// A new copy of the inventory may change the player's gear score, and so its rows.
			if (name == zenmetor.Telbeto.Ops.InventoryRecord.Attribute) zenmetor.Telbeto.Ops.Boards.OnInventory(player);
		}

		/// <summary>The attribute's value, or null when the player has none of that name.</summary>
		public static string GetAttribute(string playerId, string name)
		{
			string value;
			return RequirePlayer(playerId).attributes.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>How many of the item the server has granted the player (0 when none).</summary>
		public static int GetItemCount(string playerId, string itemId)
		{
			int count;
			return itemId != null && RequirePlayer(playerId).items.TryGetValue(itemId, out count) ? count : 0;
		}

		/// <summary>The player's balance of "hc", "sc" or "soul".</summary>
		public static int GetCurrency(string playerId, string currency)
		{
			return RequirePlayer(playerId).GetCurrency(currency);
		}

		/// <summary>Adds amount of "hc", "sc" or "soul" and returns the new balance.</summary>
		public static int AddCurrency(string playerId, string currency, int amount)
		{
			return RequirePlayer(playerId).AddCurrency(currency, amount);
		}

		/// <summary>Marks another player online or offline (the device's player is online while signed in).</summary>
		public static void SetOnline(string playerId, bool online)
		{
			RequirePlayer(playerId);
			if (online) _markedOnline.Add(playerId);
			else _markedOnline.Remove(playerId);
		}

		public static bool IsOnline(string playerId)
		{
			return _markedOnline.Contains(playerId) || (_connection != null && playerId != null && _connection.playerId == playerId);
		}

		/// <summary>The id of the player signed in on the device, or null.</summary>
		public static string DevicePlayerId
		{
			get { return _connection == null ? null : _connection.playerId; }
		}

		// ---- the device's link (Gluon) ----

		internal static Connection Connect(Action<object> onPush, Action onClosed)
		{
			CloseConnection(false);
			_connection = new Connection();
			_connection.onPush = onPush;
			_connection.onClosed = onClosed;
			return _connection;
		}

		/// <summary>Closes the link; byServer tells the device that the server dropped it.</summary>
		internal static void CloseConnection(bool byServer)
		{
			Connection c = _connection;
			if (c == null) return;
			_connection = null;
			c.open = false;
			c.playerId = null;
			if (byServer && c.onClosed != null) c.onClosed();
		}

		internal static void Disconnect(Connection c)
		{
			if (c == _connection) CloseConnection(false);
		}

		/// <summary>Signs the device in; its player is made on the first sign-in. Sets its "loginTime" (Unix seconds).</summary>
		internal static ServerPlayer SignIn(Connection c, string deviceId)
		{
			if (c != _connection || !c.open) throw new ServerError(ErrorType.NOT_CONNECTED, "not connected");
			string playerId;
			if (!_deviceToPlayer.TryGetValue(deviceId, out playerId) || GetPlayer(playerId) == null)
			{
				playerId = CreatePlayer(string.Empty);
				_deviceToPlayer[deviceId] = playerId;
			}
			c.playerId = playerId;
			SetAttribute(playerId, "loginTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture));
			return GetPlayer(playerId);
		}

		/// <summary>The player signed in on the link; fails when the link is closed or signed out.</summary>
		internal static string SessionPlayer(Connection c)
		{
			if (c == null || c != _connection || !c.open) throw new ServerError(ErrorType.NOT_CONNECTED, "not connected");
			if (c.playerId == null) throw new ServerError(ErrorType.INVALID_SESSION, "not signed in");
			return c.playerId;
		}

		/// <summary>Sends a notification to the player if the player is signed in on the device.</summary>
		internal static void Push(string playerId, object notification)
		{
			Connection c = _connection;
			if (c != null && c.open && playerId != null && c.playerId == playerId && c.onPush != null) c.onPush(notification);
		}
	}
}
