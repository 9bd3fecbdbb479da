// Stand-in for the game server SDK (zenmetor.Telbeto): Gluon, the client. It talks to the in-process
// server (zenmetor.Telbeto.Server.GameServer); every reply and push waits in a queue that Think
// empties, as the real client delivers them on the next frame. Replies come at once, so none time out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto
{
	public class Gluon
	{
		private const string DeviceIdKey = "telbeto_device_id";
		private const float DefaultTimeout = 30f;

		private static Gluon _instance;

		private bool _initialized;
		private Connection _connection;
		private bool _authenticated;
		private FacebookWrapper _facebook;
		private Action<string, LogLevel, int> _onLog;
		private Action<DisconnectReason> _onDisconnected;
		private Action<Exception, List<StackFrame>> _onException;
		private Queue<Action> _inbox = new Queue<Action>();
		private List<Action<CustomGameServerNotification>> _cgsCallbacks = new List<Action<CustomGameServerNotification>>();
		private List<Type> _cgsTypes = new List<Type>();

		/// <summary>The signed-in player; empty id and nickname while signed out.</summary>
		public PlayerInfo playerInfo = new PlayerInfo(string.Empty, string.Empty);

		public static Gluon Instance
		{
			get { return _instance ?? (_instance = new Gluon()); }
		}

		/// <summary>Forgets the client and its subscribers, as a new start of the game does.</summary>
		public static void Reset()
		{
			_instance = null;
			TelbetoClient.Reset();
		}

		/// <summary>Starts a fresh client on the endpoint; every endpoint is the in-process server.</summary>
		public void InitGluon(string gameId, FacebookWrapper facebook, Action<string, LogLevel, int> onLog, Action<DisconnectReason> onDisconnected, Action<Exception, List<StackFrame>> onException, Endpoint endpoint)
		{
			if (_connection != null) GameServer.Disconnect(_connection);
			_connection = null;
			_authenticated = false;
			playerInfo = new PlayerInfo(string.Empty, string.Empty);
			_inbox.Clear();
			_cgsCallbacks.Clear();
			_cgsTypes.Clear();
			_facebook = facebook;
			_onLog = onLog;
			_onDisconnected = onDisconnected;
			_onException = onException;
			_initialized = true;
			Config.edgeDistribtorUri = "inprocess://" + endpoint;
			Connect();
			Log("game " + gameId + " connected to " + Config.edgeDistribtorUri);
		}

		private void Connect()
		{
			Connection c = null;
			c = GameServer.Connect(
				delegate(object notification) { _inbox.Enqueue(delegate { Publish(notification); }); },
				delegate { _inbox.Enqueue(delegate { OnServerClosed(c); }); });
			_connection = c;
		}

		private void OnServerClosed(Connection c)
		{
			if (c != _connection) return;
			SignedOut();
			if (_onDisconnected != null) _onDisconnected(DisconnectReason.ServerDisconnected);
		}

		private void SignedOut()
		{
			_connection = null;
			_authenticated = false;
			playerInfo = new PlayerInfo(string.Empty, string.Empty);
		}

		private void Log(string text)
		{
			if (_onLog != null) _onLog(text, LogLevel.LOG_LEVEL_INFO, 0);
		}

		/// <summary>Delivers the replies and pushes that came before this call.</summary>
		public void Think()
		{
			for (int count = _inbox.Count; count > 0 && _inbox.Count > 0; count--)
			{
				Action deliver = _inbox.Dequeue();
				try
				{
					deliver();
				}
				catch (Exception e)
				{
					if (_onException == null) throw;
					StackFrame[] frames = new StackTrace(e, true).GetFrames();
					_onException(e, frames == null ? new List<StackFrame>() : new List<StackFrame>(frames));
				}
			}
		}

		private void Publish(object notification)
		{
			CustomGameServerNotification cgs = notification as CustomGameServerNotification;
			if (cgs != null)
			{
				foreach (Action<CustomGameServerNotification> callback in _cgsCallbacks.ToArray()) callback(cgs);
			}
			TelbetoClient.Instance.Publish(notification);
		}

		// ---- sign-in ----

		/// <summary>Signs this device's player in (made on the first sign-in); the answer comes on the next Think.</summary>
		public void AuthenticatePlayer(Action<bool> onAuthenticated, float timeout)
		{
			if (!_initialized)
			{
				_inbox.Enqueue(delegate { if (onAuthenticated != null) onAuthenticated(false); });
				return;
			}
			if (_connection == null || !_connection.open) Connect();
			Connection c = _connection;
			PlayerInfo info = GameServer.SignIn(c, DeviceId()).ToPlayerInfo();
			_inbox.Enqueue(delegate
			{
				bool ok = c == _connection && c.open;
				if (ok)
				{
					playerInfo = info;
					_authenticated = true;
					Log("signed in as " + info.playerId);
				}
				if (onAuthenticated != null) onAuthenticated(ok);
			});
		}

		private static string DeviceId()
		{
			string id = PlayerPrefs.GetString(DeviceIdKey, string.Empty);
			if (id.Length == 0)
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(DeviceIdKey, id);
				PlayerPrefs.Save();
			}
			return id;
		}

		public bool IsAuthenticated()
		{
			return _authenticated;
		}

		public bool IsLoggedInToFacebook()
		{
			return _facebook != null && _facebook.status == FacebookStatus.COMPLETE;
		}

		/// <summary>Signs out and closes the link; AuthenticatePlayer connects again.</summary>
		public void Disconnect()
		{
			if (_connection == null) return;
			GameServer.Disconnect(_connection);
			SignedOut();
			if (_onDisconnected != null) _inbox.Enqueue(delegate { _onDisconnected(DisconnectReason.ClientInitiated); });
		}

		// ---- requests ----

		/// <summary>
		/// Runs the request on the server as the signed-in player and queues the reply: SUCCESS, or
		/// FAILURE with the server's error (NOT_CONNECTED, INVALID_SESSION before sign-in, ...).
		/// </summary>
		private void Send<T>(T message, GluonResponse response, Action<string> serve, Action<T> callback)
		{
			try
			{
				serve(GameServer.SessionPlayer(_connection));
				response.status = GluonResponseStatus.SUCCESS;
				response.errorType = ErrorType.NO_ERROR;
			}
			catch (ServerError e)
			{
				response.status = GluonResponseStatus.FAILURE;
				response.errorType = e.errorType;
				response.description = e.Message;
				CustomGameServerResponse cgs = response as CustomGameServerResponse;
				if (cgs != null) cgs.payload = e.payload;
			}
			if (callback != null) _inbox.Enqueue(delegate { callback(message); });
		}

		public void RegisterCGSType(Type type)
		{
			if (!_cgsTypes.Contains(type)) _cgsTypes.Add(type);
		}

		public void AddCustomGameServerCallback(Action<CustomGameServerNotification> callback)
		{
			_cgsCallbacks.Add(callback);
		}

		/// <summary>Sends a JSON op to the custom game server; the reply's payload is JSON text.</summary>
		public void CustomGameServerMessage(string payload, string cgsId, CustomGameServerMessageMessage.OnResponse callback, float timeout)
		{
			CustomGameServerMessageMessage m = new CustomGameServerMessageMessage();
			m.request = new CustomGameServerMessageMessage.Request();
			m.request.payload = payload;
			m.request.cgsId = cgsId;
			m.response.passthrough = m.request.passthrough;
			Send(m, m.response, delegate(string me) { m.response.payload = GameServer.RunOp(me, payload); }, callback == null ? null : new Action<CustomGameServerMessageMessage>(callback));
		}

		public void SetAttributes(string playerId, List<PlayerAttribute> attributes, SetAttributesMessage.OnResponse callback, float timeout = DefaultTimeout)
		{
			SetAttributesMessage m = new SetAttributesMessage();
			m.request = new SetAttributesMessage.Request();
			m.request.playerId = playerId;
			m.request.attributes = attributes;
			Send(m, m.response, delegate(string me)
			{
				if (playerId != me) throw new ServerError(ErrorType.INVALID_PLAYERID, "only the signed-in player's attributes can be set");
				foreach (PlayerAttribute a in attributes) GameServer.SetAttribute(me, a.name, a.value);
			}, callback == null ? null : new Action<SetAttributesMessage>(callback));
		}

		/// <summary>The player's attributes of the names asked for (all of them when none are named).</summary>
		public void GetAttributes(string playerId, List<string> names, Action<GetAttributesMessage> callback, float timeout = DefaultTimeout)
		{
			GetAttributesMessage m = new GetAttributesMessage();
			m.request = new GetAttributesMessage.Request();
			m.request.playerId = playerId;
			m.request.names = names;
			Send(m, m.response, delegate(string me)
			{
				PlayerAndAttributes pa = Attributes(GameServer.RequirePlayer(playerId), names);
				m.response.playerInfo = pa.playerInfo;
				m.response.attributes = pa.attributes;
			}, callback);
		}

		private static PlayerAndAttributes Attributes(ServerPlayer player, List<string> names)
		{
			PlayerAndAttributes pa = new PlayerAndAttributes();
			pa.playerInfo = player.ToPlayerInfo();
			foreach (KeyValuePair<string, string> a in player.attributes)
			{
				if (names == null || names.Count == 0 || names.Contains(a.Key)) pa.attributes.Add(new PlayerAttribute(a.Key, a.Value));
			}
			return pa;
		}

		// Known players of the list, each with the attributes of the names it has.
		private static void AttributesOfPlayers(List<string> playerIds, List<string> names, List<PlayerAndAttributes> into)
		{
			foreach (string id in playerIds)
			{
				ServerPlayer player = GameServer.GetPlayer(id);
				if (player != null) into.Add(Attributes(player, names));
			}
		}

		public void GetAttributeForPlayers(List<string> playerIds, string name, Action<GetAttributeForPlayersMessage> callback, float timeout = DefaultTimeout)
		{
			GetAttributeForPlayersMessage m = new GetAttributeForPlayersMessage();
			m.request = new GetAttributeForPlayersMessage.Request();
			m.request.playerIds = playerIds;
			m.request.name = name;
			Send(m, m.response, delegate { AttributesOfPlayers(playerIds, new List<string> { name }, m.response.playerAndAttributesList); }, callback);
		}

		public void GetAttributesForPlayers(List<string> playerIds, List<string> names, Action<GetAttributesForPlayersMessage> callback, float timeout = DefaultTimeout)
		{
			GetAttributesForPlayersMessage m = new GetAttributesForPlayersMessage();
			m.request = new GetAttributesForPlayersMessage.Request();
			m.request.playerIds = playerIds;
			m.request.names = names;
			Send(m, m.response, delegate { AttributesOfPlayers(playerIds, names, m.response.playerAndAttributesList); }, callback);
		}

		public void GetPlayersOnline(List<string> playerIds, Action<GetPlayersOnlineMessage> callback, float timeout = DefaultTimeout)
		{
			GetPlayersOnlineMessage m = new GetPlayersOnlineMessage();
			m.request = new GetPlayersOnlineMessage.Request();
			m.request.playerIds = playerIds;
			Send(m, m.response, delegate
			{
				foreach (string id in playerIds)
				{
					if (GameServer.GetPlayer(id) != null && GameServer.IsOnline(id)) m.response.players.Add(GameServer.InfoOf(id));
				}
			}, callback);
		}

		public void GetLeaderboardEntries(string leaderboardName, List<string> ownerIds, EntityType entityType, Action<GetLeaderboardEntriesMessage> callback, float timeout = DefaultTimeout)
		{
			GetLeaderboardEntriesMessage m = new GetLeaderboardEntriesMessage();
			m.request = new GetLeaderboardEntriesMessage.Request();
			m.request.leaderboardName = leaderboardName;
			m.request.ownerIds = ownerIds;
			m.request.entityType = entityType;
			Send(m, m.response, delegate { m.response.entries = GameServer.GetLeaderboardEntries(leaderboardName, ownerIds); }, callback);
		}

		public void GetLeaderboardEntriesByRankRange(string leaderboardName, long firstRank, long lastRank, EntityType entityType, Action<GetLeaderboardEntriesByRankRangeMessage> callback, float timeout = DefaultTimeout)
		{
			GetLeaderboardEntriesByRankRangeMessage m = new GetLeaderboardEntriesByRankRangeMessage();
			m.request = new GetLeaderboardEntriesByRankRangeMessage.Request();
			m.request.leaderboardName = leaderboardName;
			m.request.firstRank = firstRank;
			m.request.lastRank = lastRank;
			m.request.entityType = entityType;
			Send(m, m.response, delegate { m.response.entries = GameServer.GetLeaderboardRange(leaderboardName, firstRank, lastRank, out m.response.totalEntries); }, callback);
		}

		// ---- mail ----

		public void GetInboxStatus(Action<GetInboxStatusMessage> callback, float timeout = DefaultTimeout)
		{
			GetInboxStatusMessage m = new GetInboxStatusMessage();
			Send(m, m.response, delegate(string me) { GameServer.GetInboxStatus(me, out m.response.totalMailCount, out m.response.unreadMailCount); }, callback);
		}

		/// <summary>One page (pageIndex from 0) of the player's mail, newest first.</summary>
		public void GetMail(int pageIndex, int pageSize, bool unreadOnly, List<string> tags, Action<GetMailMessage> callback, float timeout = DefaultTimeout)
		{
			GetMailMessage m = new GetMailMessage();
			m.request = new GetMailMessage.Request();
			m.request.pageIndex = pageIndex;
			m.request.pageSize = pageSize;
			m.request.unreadOnly = unreadOnly;
			m.request.tags = tags;
			Send(m, m.response, delegate(string me)
			{
				foreach (ServerMail mail in GameServer.GetMail(me, pageIndex, pageSize, unreadOnly, tags)) m.response.messages.Add(mail.ToMailMessage());
			}, callback);
		}

		public void MarkMailAsRead(string mailId, Action<MarkMailAsReadMessage> callback, float timeout = DefaultTimeout)
		{
			MarkMailAsReadMessage m = new MarkMailAsReadMessage();
			m.request = mailId;
			Send(m, m.response, delegate(string me) { GameServer.MarkMailAsRead(me, mailId); }, callback);
		}

		public void DeleteMail(string mailId, Action<DeleteMailMessage> callback, float timeout = DefaultTimeout)
		{
			DeleteMailMessage m = new DeleteMailMessage();
			m.request = mailId;
			m.response.id = mailId;
			Send(m, m.response, delegate(string me) { GameServer.DeleteMail(me, mailId); }, callback);
		}

		/// <summary>Mails from the signed-in player (the server takes the sender from the session, not from).</summary>
		public void SendMail(string from, string to, string subject, string body, List<string> tags, Action<SendMailMessage> callback, float timeout = DefaultTimeout)
		{
			SendMailMessage m = new SendMailMessage();
			m.request = new SendMailMessage.Request();
			m.request.from = from;
			m.request.to = to;
			m.request.subject = subject;
			m.request.body = body;
			m.request.tags = tags;
			Send(m, m.response, delegate(string me) { m.response.id = GameServer.SendMail(me, to, subject, body, tags); }, callback);
		}

		// ---- chat and groups ----

		public void SendPrivateMessage(string toPlayerId, string message, Action<SendPrivateMessageMessage> callback, float timeout = DefaultTimeout)
		{
			SendPrivateMessageMessage m = new SendPrivateMessageMessage();
			m.request = new SendPrivateMessageMessage.Request();
			m.request.toPlayerId = toPlayerId;
			m.request.message = message;
			Send(m, m.response, delegate(string me) { GameServer.SendPrivateMessage(me, toPlayerId, message); }, callback);
		}

		public void SetGroupAttributes(string groupName, string groupType, List<GroupAttribute> attributes, Action<SetGroupAttributesMessage> callback, float timeout = DefaultTimeout)
		{
			SetGroupAttributesMessage m = new SetGroupAttributesMessage();
			m.request = new SetGroupAttributesMessage.Request();
			m.request.groupName = groupName;
			m.request.groupType = groupType;
			m.request.attributes = attributes;
			Send(m, m.response, delegate(string me) { GameServer.SetGroupAttributes(me, groupName, groupType, attributes); }, callback);
		}
	}
}
