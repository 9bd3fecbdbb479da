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

		public TestGame() : this(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"))) { }

		public TestGame(string dataPath)
		{
			PlayerLoop.Reset();
			zenmetor.Telbeto.Server.GameServer.Reset();
			zenmetor.Telbeto.Gluon.Reset();
			DataPath = dataPath;
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			Console.SetOut(_out);
			Program.Start();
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
