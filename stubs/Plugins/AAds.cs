// Stand-in for the maker's ads and offers plugin (Zenmetor.Plugins.AAds: Tapjoy, PlayHaven,
// ChartBoost, SponsorPay, video ads, gifting): there is no ad network on this machine, so no ad or
// offer is shown and no network answers, so nothing is granted; each call is recorded in
// Analytics.Events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AAds
{
	public static class AAds
	{
		/// <summary>Tapjoy's offerwall and points; its answers go as messages to the object named at Init.</summary>
		public static class Tapjoy
		{
			private static string _listener;

			public static void Init(string callbackObjectName, Hashtable connectFlags)
			{
				_listener = callbackObjectName;
				Analytics.Record("Tapjoy", "Init " + callbackObjectName);
			}

			// No Tapjoy account here: no points are ever reported back.
			public static void GetPoints()
			{
				Analytics.Record("Tapjoy", "GetPoints (no Tapjoy service: no points)");
			}

			public static void ClearPoints()
			{
				Analytics.Record("Tapjoy", "ClearPoints");
			}

			public static void Launch(bool showCloseButton)
			{
				Analytics.Record("Tapjoy", "Launch (no offerwall on this machine)");
			}
		}

		/// <summary>PlayHaven's content units; its answers go as messages to the object named at Init.</summary>
		public static class PlayHaven
		{
			private static string _listener;

			public static void Init(string callbackObjectName)
			{
				_listener = callbackObjectName;
				Analytics.Record("PlayHaven", "Init " + callbackObjectName);
			}

			public static void ReportResolution(string productId, int quantity, string resolution)
			{
				Analytics.Record("PlayHaven", "ReportResolution " + productId + " " + quantity + " " + resolution);
			}
		}

		public static class ChartBoost
		{
			public static void Init()
			{
				Analytics.Record("ChartBoost", "Init (no ads on this machine)");
			}
		}
	}

	/// <summary>SponsorPay's offerwall rewards.</summary>
	public static class SponsorPay
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init()
		{
			Analytics.Record("SponsorPay", "Init");
		}

		// No SponsorPay account here: the query finds no rewards and raises nothing.
		public static void QueryRewards()
		{
			Analytics.Record("SponsorPay", "QueryRewards (no SponsorPay service: no rewards)");
		}
	}

	/// <summary>The video ad networks (AdColony, Flurry...).</summary>
	public static class VideoAds
	{
		public static event EventHandler<VideoAdsAwardEventArgs> VideoAdsAwarded;

		public static void Init()
		{
			Analytics.Record("VideoAds", "Init (no video ads on this machine)");
		}

		/// <summary>Test hook: the networks award these rewards, as when the player has watched their ads.</summary>
		public static void AwardForTest(params VideoAdsReward[] rewards)
		{
			if (VideoAdsAwarded != null) VideoAdsAwarded(null, new VideoAdsAwardEventArgs(rewards));
		}
	}

	/// <summary>The gifting network's rewards.</summary>
	public static class Gifting
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init()
		{
			Analytics.Record("Gifting", "Init");
		}
	}

	/// <summary>A reward an offer network delivers: the game credits it, then confirms it so it is not sent again.</summary>
	public interface IReward
	{
		int Amount { get; }
		string Type { get; }
		void Confirm();
	}

	public class RewardsReceivedEventArgs : EventArgs
	{
		private readonly bool _successful;
		private readonly List<IReward> _rewards;

		public RewardsReceivedEventArgs(bool successful, IEnumerable<IReward> rewards)
		{
			_successful = successful;
			_rewards = rewards == null ? new List<IReward>() : new List<IReward>(rewards);
		}

		public bool Successful
		{
			get { return _successful; }
		}

		public IEnumerable<IReward> Rewards
		{
			get { return _rewards; }
		}
	}

	/// <summary>What one video ad network awarded.</summary>
	public class VideoAdsReward
	{
		private readonly string _network;
		private readonly string _currency;
		private readonly int _amount;

		public VideoAdsReward(string network, string currency, int amount)
		{
			_network = network;
			_currency = currency;
			_amount = amount;
		}

		/// <summary>The network's name: "adcolony", "flurry"...</summary>
		public string Network
		{
			get { return _network; }
		}

		public string Currency
		{
			get { return _currency; }
		}

		public int Amount
		{
			get { return _amount; }
		}
	}

	public class VideoAdsAwardEventArgs : EventArgs
	{
		private readonly List<VideoAdsReward> _rewards;
		private readonly int _sum;

		public VideoAdsAwardEventArgs(IEnumerable<VideoAdsReward> rewards)
		{
			_rewards = rewards == null ? new List<VideoAdsReward>() : new List<VideoAdsReward>(rewards);
			foreach (VideoAdsReward reward in _rewards) _sum += reward.Amount;
		}

		/// <summary>The amounts of all the rewards added up.</summary>
		public int Sum
		{
			get { return _sum; }
		}

		public IEnumerable<VideoAdsReward> Rewards
		{
			get { return _rewards; }
		}
	}
}
