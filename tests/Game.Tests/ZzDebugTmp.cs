using System;
using System.Reflection;
using UnityEngine;
using Xunit;
namespace Game.Tests
{
	public class ZzDebugTmp
	{
		[Fact]
		public void Dbg()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				PlayGamesManager.SignInForTest("me-play", "Me");
				PlayGamesManager.ReceiveRequestForTest(RequestType.GIFT_REQUEST, "ann-play", "Ann", "IRON_TOKEN");
				game.Run("wait 0.1");
				var m = AndroidGoogleGiftingManager.Instance;
				string s = "";
				foreach (var f in typeof(AndroidGoogleGiftingManager).GetFields(BindingFlags.Instance|BindingFlags.NonPublic)) s += f.Name + "=" + f.GetValue(m) + "; ";
				s += " go=" + m.gameObject.name + " active=" + m.gameObject.activeInHierarchy + " enabled=" + m.enabled + " signed=" + PlayGamesManager.IsSignedIn + " step=" + GameManager.Instance.CurrentStep;
				throw new Exception(s);
			}
		}
	}
}
