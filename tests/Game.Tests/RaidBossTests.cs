using System;
using System.IO;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class RaidBossTests
	{
		[Fact]
		public void Explore()
		{
			using (var game = new TestGame())
			{
				string o = game.Run("wait 0.1");
				string me = Gluon.Instance.playerInfo.playerId;
				o += "\n#### locked\n" + game.Run("send TownHome/_raidBossBtnObj OnClick", "wait 0.2", "show");
				PlayerPrefs.SetInt("LevelFinished_level_1_3", 1);
				o += "\n#### unlocked\n" + game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send TownHome/_raidBossBtnObj OnClick", "wait 1", "send UIMessageBoxManager/MessageBox/OK OnClick", "send TownHome/_raidBossBtnObj OnClick", "wait 0.2", "show");
				int soul = GameServer.AddCurrency(me, "soul", 100);
				PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard = soul;
				File.WriteAllText("/tmp/rb/3.txt", o); o += "\n#### store\n" + game.Run("send UIRaidBossMain/btn_store OnClick", "wait 0.3", "show");
				o += "\n#### buy\n" + game.Run("send SoulStore/List/Row1/SoulStoreItem/_buyBtn OnClick", "show", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.3", "show");
				o += "\nserver soul " + GameServer.GetPlayer(me).GetCurrency("soul") + " client " + PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard + " potions " + PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01");
				o += "\n#### detail\n" + game.Run("send SoulStore/List/Row2/SoulStoreItem OnItemPressed", "wait 0.5", "show");
				o += "\n#### released\n" + game.Run("send SoulStore/List/Row2/SoulStoreItem OnItemReleased", "wait 0.1", "show");
				int hc = GameServer.AddCurrency(me, "hc", 15);
				PlayerInfoManager.Singleton.AccountProfile.HardCurrency = hc;
				o += "\n#### refresh\n" + game.Run("send SoulStore/Refresh OnClick", "show", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.3", "show");
				o += "\n#### refresh2\n" + game.Run("send SoulStore/Refresh OnClick", "show");
				o += "\n#### back\n" + game.Run("send UIMessageBoxManager/MessageBox/Cancel OnClick", "send SoulStore/Back OnClick", "wait 0.2", "show");
				File.WriteAllText("/tmp/rb/3.txt", o);
			}
		}
	}
}
