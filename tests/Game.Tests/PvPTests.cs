using System;
using System.IO;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class PvPTests
	{
		[Fact]
		public void Explore()
		{
			using (var game = new TestGame())
			{
				string o = game.Run("wait 0.1");
				string me = Gluon.Instance.playerInfo.playerId;
				GameServer.SetNickname(me, "Me");
				string ann = GameServer.CreatePlayer("Ann");
				GameServer.SetAttribute(ann, "hero", "{\"class\":1,\"equipment\":[]}");
				GameServer.SetAttribute(ann, "playerProfile", "[{\"level\":5,\"gs\":100},{\"level\":9,\"gs\":900},{\"level\":1,\"gs\":50}]");
				GameServer.SetAttribute(ann, "guildName", "Knights");
				o += "\n#### lobby\n" + game.Run("open UIPvPEnter", "wait 0.3", "show");
				o += "\n#### match\n" + game.Run("send UIPvPEnter/_matchButton OnClick", "wait 0.1", "show");
				o += "\n#### room\n" + game.Run("wait 0.5", "show");
				o += "\n#### kills\n" + game.Run("send pvp_arena AddKill 0", "send pvp_arena AddKill 1", "send pvp_arena AddKill 0", "show");
				o += "\n#### end\n" + game.Run("send pvp_arena AddKill 0", "send pvp_arena AddKill 0", "send pvp_arena AddKill 0", "wait 0.3", "show");
				o += "\n#### anim\n" + game.Run("wait 2.5", "show");
				File.WriteAllText("/tmp/pvp/1.txt", o);
			}
		}
	}
}
