using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game afresh as the host does, with its own data folder, and runs host commands.</summary>
	public sealed class TestGame : IDisposable
	{
		private readonly StringWriter _out = new StringWriter();
		private readonly TextWriter _console = Console.Out;

		/// <summary>The data folder of this run; a later run given it starts on the same device.</summary>
		public readonly string DataPath;

		/// <summary>
		/// Starts the game on the data folder (a new one when none is given; a later run given it starts
		/// on the same device) and, unless told not to, plays its start to the town (EnterTown).
		/// </summary>
		public TestGame(string dataPath = null, bool enterTown = true)
		{
			PlayerLoop.Reset();
			zenmetor.Telbeto.Server.GameServer.Reset();
			zenmetor.Telbeto.Gluon.Reset();
			// As in a new process: the last test's tower run is over.
			EndlessLevel._isEndlessLevel = false;
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
			Console.SetOut(_out);
			Program.Start();
			if (enterTown) EnterTown();
		}

		/// <summary>
		/// The start as a player plays it: after the sign-in the selection shows the class last played,
		/// whose start enters the town, or the carousel, whose warrior starts in the village level; won,
		/// its summary and rewards lead to the town.
		/// </summary>
		public void EnterTown()
		{
			Run("wait 0.1");
			if (PlayerInfoManager.Singleton.IsPlayerUsed())
			{
				Run("send CharacterSelector/stage_1/buttonStart1 OnClick", "wait 2");
				return;
			}
			Run("send CharacterSelector/stage_3/buttonStart3 OnClick", "wait 2", "send Battle FinishLevel true", "wait 1",
				"send BattleSummary/TapToContinue OnClick", "send BattleRewardsUI/Continue OnClick", "wait 0.1");
		}

		/// <summary>Signs in again, as after a lost connection: the server's balances come with it.</summary>
		public void SignInAgain()
		{
			zenmetor.Telbeto.Gluon.Instance.Disconnect();
			Run("send GluonManager CheckLogin", "wait 0.1");
		}

		/// <summary>The server grants the player "hc", "sc" or "soul", as another device's purchase would; a sign-in brings it.</summary>
		public void Give(string currency, int amount)
		{
			zenmetor.Telbeto.Server.GameServer.AddCurrency(zenmetor.Telbeto.Gluon.Instance.playerInfo.playerId, currency, amount);
			SignInAgain();
		}

		/// <summary>A gift mail from the system with items by id and count ("money" is sc), claimed through the town's mail box.</summary>
		public void ClaimGift(params object[] idsAndCounts)
		{
			var attachments = new System.Collections.Generic.List<string>();
			for (int i = 0; i < idsAndCounts.Length; i += 2) attachments.Add("{\"prop_id\":\"" + idsAndCounts[i] + "\",\"count\":" + idsAndCounts[i + 1] + "}");
			zenmetor.Telbeto.Server.GameServer.SendMail(null, zenmetor.Telbeto.Gluon.Instance.playerInfo.playerId, "Gift",
				"{\"subject\":\"Gift\",\"from\":\"System\",\"content\":\"\",\"attachments\":[" + string.Join(",", attachments) + "]}", new System.Collections.Generic.List<string> { "SystemGift" });
			Run("send TownHome/_offsetTransform/Button(Mail) OnClick", "wait 0.1", "send Mailbox/_grid/Mail00 OnClick", "send ReadMail_Friend/_systemButtons/_giftClaimBtn OnClick", "wait 0.1", "send Mailbox/Back OnClick", "wait 0.1");
		}

		/// <summary>Runs host commands, a line each, and returns what they printed.</summary>
		public string Run(params string[] lines)
		{
			int start = _out.GetStringBuilder().Length;
			foreach (string line in lines) Program.Run(line);
			return _out.ToString().Substring(start);
		}

		public GameObject Find(string path) { return Program.Find(path); }

		public void Dispose()
		{
			Console.SetOut(_console);
			PlayerLoop.Reset();
		}
	}
}
