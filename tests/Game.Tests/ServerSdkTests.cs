/*
 * Drives developer and platform screens through TestGame: repeated sign-in, the CGS payload screen
 * and the fields it keeps, the wave test's XML reports, whisper chat, bundle downloads and ad
 * reward claims. Each test checks the printed screen or log together with what the GameServer fake
 * records. Where GameServer.RegisterOp is called, it swaps in a throwing handler to show how a
 * refused request surfaces in the game. The wave report test changes the process working directory
 * and puts it back in a finally block.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;
using Zenmetor.Gameplay;

namespace Game.Tests
{
	public class DeveloperScreenTests
	{
		[Fact]
		public void TestAuthenticateSignsInEveryTwentySeconds()
		{
			using (var game = new TestGame())
			{
				string log = game.Run("open TestAuthenticate", "wait 45");
				// In 45 seconds exactly two sign-in attempts begin, and both succeed.
				Assert.Equal(2, log.Split('\n').Count(l => l.Contains("[ZenmetorOn] begin")));
				Assert.Contains("[ZenmetorOn] success: 2 fail: 0", log);
			}
		}

		[Fact]
		public void CgsScreenSendsAPayloadAndKeepsItsFields()
		{
			string data;
			using (var game = new TestGame())
			{
				// The data path is kept so that a second TestGame opens the same saved state.
				data = game.DataPath;
				string shown = game.Run("open CGS", "wait 0.1", "show");
				Assert.Contains("{login:True}", shown);
				// Fills the cgs name and JSON payload fields that the second game must show again.
				game.Run("send GUI cgs MyCGS", "send GUI payload \"{\\\"messageType\\\":\\\"firstpay\\\",\\\"op_type\\\":\\\"state\\\"}\"");
				shown = game.Run("send GUI send", "wait 0.1", "show");
				Assert.Contains("\"active\":true", shown);
				shown = game.Run("send GUI create", "wait 0.1", "show");
				Assert.Contains("{create success}", shown);
				// Create leaves a mage_basic attribute on the server for this player.
				Assert.NotNull(GameServer.GetAttribute(Gluon.Instance.playerInfo.playerId, "mage_basic"));
			}
			using (var game = new TestGame(data))
			{
				string shown = game.Run("open CGS", "show");
				Assert.Contains("{MyCGS}", shown);
				Assert.Contains("firstpay", shown);
			}
		}

		[Fact]
		public void CgsWaveTestWritesItsReports()
		{
			// A fresh temp folder per run, so the file globs below match only this run's reports.
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string cwd = Environment.CurrentDirectory;
			try
			{
				// The reports land in the working directory, which is why it is switched to the
				// temp folder.
				Environment.CurrentDirectory = folder;
				using (var game = new TestGame())
				{
					PlayerPrefs.SetString("waveCount", "6");
					PlayerPrefs.SetString("batchString", "6");
					game.Run("open CgsTest", "wait 0.1", "send GUI \"Start test\"", "wait 1");
					string summary = Directory.GetFiles(folder, "*_wave_test_summary_tower_0_batch1.xml").Single();
					var doc = new XmlDocument();
					doc.Load(summary);
					XmlNodeList waves = doc.SelectNodes("/root/wave");
					// With six waves, the summary holds a Total node plus one node per wave: 1 + 6
					// = 7.
					Assert.Equal(7, waves.Count);
					Assert.Equal("Total", waves[0].Attributes["id"].Value);
					Assert.Single(Directory.GetFiles(folder, "*_groupTotal_*"));
					Assert.Single(Directory.GetFiles(folder, "*_detail_*"));
					var loot = new XmlDocument();
					loot.Load(Directory.GetFiles(folder, "*_loot_summary_*").Single());
					Assert.NotEmpty(loot.SelectNodes("/root/Enemy"));

					// From here on, every tower_wave_test request is refused with error 301.
					GameServer.RegisterOp("tower", "tower_wave_test", r => { throw new CgsError(301); });
					string shown = game.Run("wait 2", "send GUI \"Start test\"", "wait 1", "show");
					Assert.Contains("error_code", shown);
					// Refused waves end their batch too, and the test can be started again.
					Assert.Contains("[Start test]", shown);
				}
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
		}
	}

	public class WhisperChatTests
	{
		[Fact]
		public void WhispersGoBothWaysSortedByTime()
		{
			using (var game = new TestGame())
			{
				string peer = GameServer.CreatePlayer("Peer");
				game.Run("wait 0.1", "send ChatManager SetCurrentPeer " + peer, "send ChatManager SendWhisper hello");
				WhisperChat whisper = ChatManager.Instance.Whisper;
				Assert.Equal("hello", whisper.GetLatestMessage().message);

				GameServer.SendPrivateMessage(peer, Gluon.Instance.playerInfo.playerId, "hi back");
				game.Run("wait 0.1");
				// The town's chat bar has shown the peer's messages, which clears the new-message flag.
				Assert.False(whisper.HasNewMessage());
				// Both directions are merged in time order: the sent hello comes before the
				// received reply.
				whisper.SortMessagesByStamptime();
				Assert.Equal(new[] { "hello", "hi back" }, whisper.GetMessages().Select(m => m.message));

				whisper.Leave();
				GameServer.SendPrivateMessage(peer, Gluon.Instance.playerInfo.playerId, "unheard");
				game.Run("wait 0.1");
				// After Leave, incoming whispers are no longer added, so the count stays at 2.
				Assert.Equal(2, whisper.GetMessages().Count);

				// The player turns to another peer before the server answers: the whisper stays with its peer.
				ChatManager.Instance.SendWhisper("bye");
				ChatManager.Instance.SetCurrentPeer(GameServer.CreatePlayer("Other"));
				game.Run("wait 0.1");
				// The newly chosen peer has no message list yet.
				Assert.Null(whisper.GetMessages());
				game.Run("send ChatManager SetCurrentPeer " + peer);
				// The late answer to "bye" was filed under the peer it was sent to.
				Assert.Equal("bye", whisper.GetLatestMessage().message);
			}
		}
	}

	public class DynamicContentTests
	{
		[Fact]
		public void BundlesDownloadWithProgressAndLoadUnderAParent()
		{
			using (var game = new TestGame())
			{
				// The index is checked twice before bundles are listed by the world_ pattern.
				string log = game.Run("send DynamicContent CheckIndex content null null", "wait 0.5", "send DynamicContent CheckIndex content null null", "wait 0.5",
					"send DynamicContent GetAssetBundlesByRegex world_.*");
				Assert.Single(DynamicContent.GetAssetBundlesByRegex("world_survival"));
				Assert.Contains("assetBundleName=world_survival", log);
				Assert.DoesNotContain("ui_extras", log);
				// An unknown bundle name is requested alongside the outdated-bundle download and
				// must not stop it.
				game.Run("send DynamicContent CheckAndDownloadAssetBundle no_such_bundle null null", "send DynamicContent DownloadOutDatedAssetBundles null null", "wait 0.1");
				game.Run("wait 5");
				Assert.True(DynamicContent.GetAssetBundleInfo("world_raidboss").loaded);
				// After the downloads, three bundles are up to date, including the raid boss
				// bundle that is now loaded.
				Assert.Equal(3, DynamicContent.GetAssetBundlesUpToDate().Length);

				string shown = game.Run("open DynamicAssets", "show");
				Assert.NotNull(game.Find("DynamicAssets/SurvivalMap(Clone)"));
				Assert.NotNull(game.Find("DynamicAssets/RaidBossMap(Clone)"));

				var loader = ScriptableObject.CreateInstance<DynamicAssetLoader>();
				// The missing asset is skipped, so only LevelCounter is instantiated under the
				// parent.
				loader._assets = new[] { "NoSuchAsset", "LevelCounter" };
				var parent = new GameObject("Parent");
				loader.LoadAllAssets(parent.transform);
				Assert.Equal(new[] { "LevelCounter(Clone)" }, parent.transform.Cast<Transform>().Select(t => t.name));

				var config = Resources.Load<BundlesConfig>("BundlesConfig");
				Assert.Equal("world_survival", config.GetBundlesByWorld("Survival")._bundles[0]);
				// An unknown world gives null rather than an empty list.
				Assert.Null(config.GetBundlesByWorld("atlantis"));
			}
		}
	}

	public class AndroidPluginsTests
	{
		[Fact]
		public void AnAdRewardClaimIsGrantedAsTheServerAnswers()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1", "send AndroidPluginsManager onTapjoyPointsReceived 3", "wait 0.1");
				string me = Gluon.Instance.playerInfo.playerId;
				// The claim is settled by the server, and the account profile follows its answer.
				Assert.Equal(55, GameServer.GetCurrency(me, "hc"));
				Assert.Equal(55, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
				Assert.Contains("MessageBox/Text: You got 50 gems!", game.Run("show"));

				// A video ad's award claims what the networks awarded, no more.
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick");
				// The two awards of 3 and 2 hc are claimed together: 55 + 5 = 60.
				Zenmetor.Plugins.AAds.VideoAds.AwardForTest(new Zenmetor.Plugins.AAds.VideoAdsReward("adcolony", "hc", 3), new Zenmetor.Plugins.AAds.VideoAdsReward("flurry", "hc", 2));
				game.Run("wait 0.1");
				Assert.Equal(60, GameServer.GetCurrency(me, "hc"));
				// An award of nothing claims nothing and leaves no waiting box.
				Zenmetor.Plugins.AAds.VideoAds.AwardForTest();
				game.Run("wait 0.1");
				Assert.Empty(UIMessageBoxManager.Instance.OpenedBoxes);

				// Every Tapjoy claim is now refused with error 105, which shows an error box and
				// leaves the balance at 60.
				GameServer.RegisterOp("tapjoy", "claim_tapjoy", r => { throw new CgsError(105); });
				string shown = game.Run("send AndroidPluginsManager onTapjoyPointsReceived 3", "wait 0.1", "show");
				Assert.Contains("box MessageBox", shown);
				Assert.Contains("IDS_CGS_ERROR_105", shown);
				Assert.Equal(60, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
			}
		}
	}
}
