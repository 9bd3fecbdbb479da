/*
 * Drives a TestGame with text commands ("wait", "show", "open", "send") and checks either the
 * screen dump those commands return or the live objects behind it. The tests cover the first
 * screen after start, an FPS and memory sampler that logs and also posts its record to a URL given
 * by an environment variable, and sample networking scenes that lay out bricks, spawn a box with a
 * view id and copy a value from an owned object to its remote copy. Each test disposes its game
 * through using, so no game outlives its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheStartOpensTheTown()
		{
			using (var game = new TestGame())
			{
				string shown = game.Run("wait 0.2", "show");
				Assert.Contains("screen TownHome", shown);
				Assert.NotNull(game.Find("TownHome").GetComponent<UITownHome>());
				Assert.Contains("[TownHome/_offsetTransform/Button(Store)]", shown);
			}
		}
	}

	public class FPSMemTests
	{
		[Fact]
		public void TheSamplerLogsOneRecordASecond()
		{
			using (var game = new TestGame())
			{
				string log = game.Run("open FPSMem", "wait 3");
				string[] lines = log.Split('\n').Where(l => l.StartsWith("timestamp: ")).ToArray();
				Assert.Equal(3, lines.Length);
				// The pattern allows an fps of 20 or just under it written as 19.9…, a platform
				// name ending in Player and the scene Game.
				Assert.Matches(@"^timestamp: .+, fps: (20|19\.9+\d*), mem: \d+, platform: \w+Player, scene: Game\s*$", lines[0]);
			}
		}

		[Fact]
		public async System.Threading.Tasks.Task TheWebStorePostsTheSameKeys()
		{
			using (var listener = new HttpListener())
			{
				// Next's upper bound is exclusive, so the port falls between 20000 and 39999.
				int port = new Random().Next(20000, 40000);
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/fpsmem/");
				listener.Start();
				// The variable is set before the game is created and cleared in finally, so later
				// tests that make a game do not post here.
				Environment.SetEnvironmentVariable("GAME_FPSMEM_URL", "http://127.0.0.1:" + port + "/fpsmem/");
				try
				{
					using (var game = new TestGame())
					{
						// The wait for a request starts before the sampler is opened, so the first
						// post is what this task receives.
						var received = listener.GetContextAsync();
						game.Run("open FPSMem", "wait 1");
						// If no request arrives within 10 seconds, the delay finishes first and
						// Assert.Same fails instead of the test hanging.
						Assert.Same(received, await System.Threading.Tasks.Task.WhenAny(received, System.Threading.Tasks.Task.Delay(10000)));
						HttpListenerContext context = await received;
						string body = new StreamReader(context.Request.InputStream).ReadToEnd();
						context.Response.Close();
						// The body is read as form pairs split on & and =, and the keys must come
						// in exactly this order.
						var keys = body.Split('&').Select(p => p.Split('=')[0]).ToArray();
						Assert.Equal(new[] { "timestamp", "fps", "mem", "platform", "scene" }, keys);
					}
				}
				finally
				{
					Environment.SetEnvironmentVariable("GAME_FPSMEM_URL", null);
				}
			}
		}
	}

	public class PhotonSampleTests
	{
		[Fact]
		public void InstantiationLaysAGridOfBricks()
		{
			using (var game = new TestGame())
			{
				string shown = game.Run("open Instantiation", "show");
				// The clones are found among the root objects; 25 positions that are all distinct
				// mean no two bricks share a cell.
				var bricks = PlayerLoop.Roots.Where(g => g.name == "Brick(Clone)").Select(g => g.transform.position).ToList();
				Assert.Equal(25, bricks.Count);
				Assert.Contains(new Vector3(4, 1, 0), bricks);
				Assert.Equal(bricks.Count, bricks.Distinct().Count());
				Assert.Contains("object Brick(Clone) at (4.0, 4.0, 0.0)", shown);
			}
		}

		[Fact]
		public void SpawnBoxGivesTheCloneItsViewId()
		{
			using (var game = new TestGame())
			{
				string shown = game.Run("open AllocateTest", "send AllocateTest SpawnBox 7 1,2,3", "show");
				// The clone takes its position and view id 7 from the command's arguments.
				Assert.Contains("object Cube(Clone) at (1.0, 2.0, 3.0)\n  Cube(Clone) PhotonView viewID=7", shown);
				// The managers, kept across scenes, are not the scene's objects.
				Assert.DoesNotContain("object DataManager", shown);
			}
		}

		[Fact]
		public void TheRemoteCopyReadsWhatTheOwnerWrites()
		{
			using (var game = new TestGame())
			{
				game.Run("open AllocateSerialize");
				// Health is written on the owner's copy only; the 0.05 second wait lets it reach
				// the remote copy.
				game.Find("AllocateSerialize/Mine").GetComponent<AllocateSerialize>().currentHealth = 42;
				string shown = game.Run("wait 0.05", "show");
				Assert.Equal(42, game.Find("AllocateSerialize/Remote").GetComponent<AllocateSerialize>().currentHealth);
				Assert.Contains("AllocateSerialize/Remote AllocateSerialize currentHealth=42", shown);
			}
		}
	}
}
