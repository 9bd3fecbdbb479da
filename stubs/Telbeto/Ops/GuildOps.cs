// Stand-in for the game's custom game server ops of messageType "guild": the answer to a guild
// invite (a "g_invite" mail, sent by GameServer.SendGuildInvite); accepting joins the group.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class GuildOps : CgsOps
	{
		public const int ERROR_IN_A_GUILD = 501;
		public const int ERROR_NO_GUILD = 502;

		public const string GuildType = "clan";

		public override void Register()
		{
			GameServer.RegisterOp("guild", "response_guild_invite", RespondToInvite);
		}

		/// <summary>On accept the caller joins the guild as "member" and gets the attribute "guildName"; a decline changes nothing.</summary>
		private static Hashtable RespondToInvite(CgsRequest request)
		{
			bool accept = Accepts(request.payload["accept"]);
			string guildId = request.GetString("guild_id");
			if (accept)
			{
				if (GameServer.GroupOf(request.player.id, GuildType) != null) throw new CgsError(ERROR_IN_A_GUILD, "the caller is in a guild");
				ServerGroup group = GameServer.GetGroup(guildId);
				if (group == null || group.type != GuildType) throw new CgsError(ERROR_NO_GUILD, "no guild " + guildId);
				GameServer.SetGroupMember(group.name, request.player.id, "member");
				GameServer.SetAttribute(request.player.id, "guildName", group.name);
			}
			Hashtable reply = new Hashtable();
			reply["guild_name"] = request.GetString("guild_name") ?? guildId;
			reply["accept"] = accept;
			return reply;
		}

		// true, or 1 / "true" / "1"; false likewise; anything else is a bad payload.
		private static bool Accepts(object value)
		{
			if (value is bool) return (bool)value;
			if (value is double && ((double)value == 0 || (double)value == 1)) return (double)value == 1;
			string text = value as string;
			if (text == "true" || text == "1") return true;
			if (text == "false" || text == "0") return false;
			throw new CgsError(GameServer.ERROR_BAD_PAYLOAD, "accept is not true or false");
		}
	}
}
