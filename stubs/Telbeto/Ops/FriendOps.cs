// Stand-in for the game's custom game server ops of messageType "friend": friend requests by
// nickname, sent as "Friend" mails, and their acceptance into both players' "FriendList".
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class FriendOps : CgsOps
	{
		public const int ERROR_NO_SUCH_PLAYER = 201;
		public const int ERROR_ALREADY_FRIENDS = 202;
		public const int ERROR_SELF = 203;
		public const int ERROR_NO_REQUEST = 204;

		private const string Tag = "Friend";

		public override void Register()
		{
			GameServer.RegisterOp("friend", "SendFriendRequest", SendFriendRequest);
			GameServer.RegisterOp("friend", "AcceptFriendRequest", Accept);
			GameServer.RegisterOp("friend", "AcceptAndAddFriendRequest", AcceptAndAdd);
		}

		/// <summary>Records the request and mails it to the player of that nickname.</summary>
		private static Hashtable SendFriendRequest(CgsRequest request)
		{
			ServerPlayer me = request.player;
			ServerPlayer target = GameServer.GetPlayer(GameServer.FindPlayerByNickname(request.GetString("nickname")));
			if (target == null) throw new CgsError(ERROR_NO_SUCH_PLAYER, "no player of that nickname");
			if (target == me) throw new CgsError(ERROR_SELF, "that is the caller");
			if (GameServer.GetFriends(me.id).Contains(target.id)) throw new CgsError(ERROR_ALREADY_FRIENDS, "already friends");

			target.friendRequestsFrom.Add(me.id);
			// Sent again on a repeated request: the first mail may have been declined (deleted).
			SendFriendMail(me, target, "FriendRequest");
			Hashtable reply = new Hashtable();
			reply["nickname"] = target.nickName;
			return reply;
		}

		private static Hashtable Accept(CgsRequest request)
		{
			AcceptRequest(request);
			return new Hashtable();
		}

		// Accepts, and tells the requester with a "FriendAccept" mail.
		private static Hashtable AcceptAndAdd(CgsRequest request)
		{
			ServerPlayer requester = AcceptRequest(request);
			SendFriendMail(request.player, requester, "FriendAccept");
			return new Hashtable();
		}

		// Makes the caller and the player who asked friends; returns the one who asked.
		private static ServerPlayer AcceptRequest(CgsRequest request)
		{
			string fromId = request.GetString("playerid");
			ServerPlayer from = GameServer.GetPlayer(fromId);
			if (from == null || !request.player.friendRequestsFrom.Contains(fromId)) throw new CgsError(ERROR_NO_REQUEST, "no friend request from " + fromId);
			GameServer.AddFriends(request.player.id, from.id);
			return from;
		}

		// A "Friend" mail whose subject is the opcode and body {"opcode", "sender", "nickname"} of the sender.
		private static void SendFriendMail(ServerPlayer from, ServerPlayer to, string opcode)
		{
			Hashtable body = new Hashtable();
			body["opcode"] = opcode;
			body["sender"] = from.id;
			body["nickname"] = from.nickName;
			GameServer.SendMail(from.id, to.id, opcode, EW3Json.jsonEncode(body), new List<string> { Tag });
		}
	}
}
