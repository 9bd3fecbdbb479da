using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class LevelTests
	{
		[Fact]
		public void Explore1()
		{
			using (var game = new TestGame())
			{
				string o = game.Run("wait 0.1");
				WorldMapController.LevelName = "level_1_3";
				WorldMapController.DifficultyLevel = 0;
				try {
				o += "\n#### open\n" + game.Run("open EnterLevel", "show", "wait 0.3", "show");
				o += "\n#### press\n" + game.Run("send EnterLevel/_nodeLoot/LootList/grid/loot_item_item_sword_01 OnItemPressed", "wait 0.6", "show");
				o += "\n#### release\n" + game.Run("send EnterLevel/_nodeLoot/LootList/grid/loot_item_item_sword_01 OnItemReleased", "send EnterLevel/_btn_lootPreview OnClick", "show");
				PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._difficultyLevel = 1;
				o += "\n#### reopen\n" + game.Run("send EnterLevel/_backButton OnClick", "open EnterLevel", "wait 0.2", "send EnterLevel/shieldHolder/shields1 OnClick", "wait 0.1", "show");
				o += "\n#### buy\n" + game.Run("send EnterLevel/_btn_lootPreview OnClick", "send EnterLevel/_nodeShop/_sellButton2 OnClick", "wait 0.2", "show");
				o += "\n#### start\n" + game.Run("send EnterLevel/shieldHolder/shields0 OnClick", "send EnterLevel/_startButtonWithEnergy OnClick", "wait 0.3", "show");
				o += "\n#### finish\n" + game.Run("wait 20", "send Battle FinishLevel true", "wait 0.3", "show");
				o += "\n#### tap\n" + game.Run("send BattleSummary/TapToContinue OnClick", "wait 0.3", "show");
				} finally { File.WriteAllText("/tmp/lv/1.txt", string.Join("\n", o.Split('\n').Where(l => !l.Contains("TownHome/") && !l.Contains("UITownChat")))); }
			}
		}
	}
}
