// Stand-in for the game's custom game server ops "state" and "campaign_gift_info" of messageType
// "campaign": the tiered spender hc campaign (stubs/Telbeto/Data/tiered_spender.json). Rounds of
// round_days from first_start on the Pacific clock (UTC-8, as StarterBonusOps) are campaigns of their
// own; the hc a player spends within one (ServerPlayer.hcSpent) counts toward its tiers, and each
// tier reached mails the player its rewards once, as a "SystemGift" mail whose attachments the mail
// ops give. The reaching is settled whenever the player asks for the campaign. end_time goes out as
// Unix seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class TieredSpenderOps : CgsOps
	{
		private const string DataFile = "tiered_spender.json";
		// The classes' names in rewards' itemClass, by the role index the game keeps ("class" of the
		// player's inventory attribute, which FusionOps reads too).
		private static readonly string[] ClassNames = { "mage", "warrior", "monk" };

		private class Tier
		{
			public int id;
			public int hcSpent;
			public ArrayList rewards;	// {itemClass, itemId, itemCount}
		}

		public override void Register()
		{
			GameServer.RegisterOp("campaign", "state", State);
			GameServer.RegisterOp("campaign", "campaign_gift_info", GiftInfo);
		}

		/// <summary>
		/// {"campaign_id" (empty when none runs), and while one runs "end_time", "consume_hc": the
		/// hc spent in it, "received_list": the tiers (ids) reached, "consume_levels": the tiers' hc,
		/// ascending, "total_reward_count": the number of tiers}.
		/// </summary>
		private static Hashtable State(CgsRequest request)
		{
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			DateTime start;
			string campaignId = CurrentCampaign(out start);
			reply["campaign_id"] = campaignId ?? string.Empty;
			if (campaignId == null)
			{
				return reply;
			}
			DateTime end = start.AddDays(RoundDays());
			int spent = Spent(request.player, start, end);
			List<int> received = Settle(request.player, campaignId, spent);
			List<Tier> tiers = Tiers();
			ArrayList levels = new ArrayList();
			foreach (Tier tier in tiers)
			{
				levels.Add(tier.hcSpent);
			}
			reply["end_time"] = StarterBonusOps.UnixSeconds(end);
			reply["consume_hc"] = spent;
			reply["received_list"] = new ArrayList(received);
			reply["consume_levels"] = levels;
			reply["total_reward_count"] = tiers.Count;
			return reply;
		}

		/// <summary>
		/// The state and the campaign's dressing: "web_page", "banner", and "campaign_reward_data":
		/// [{"HCSpent", "_muti_data": [{itemClass, itemId, itemCount}]}] for each tier.
		/// </summary>
		private static Hashtable GiftInfo(CgsRequest request)
		{
			Hashtable reply = State(request);
			Hashtable data = ServerData.Load(DataFile);
			reply["web_page"] = data["web_page"] as string ?? string.Empty;
			reply["banner"] = data["banner"] as string ?? string.Empty;
			ArrayList rewardData = new ArrayList();
			if (!string.IsNullOrEmpty((string)reply["campaign_id"]))
			{
				foreach (Tier tier in Tiers())
				{
					Hashtable entry = new Hashtable();
					entry["HCSpent"] = tier.hcSpent;
					entry["_muti_data"] = tier.rewards;
					rewardData.Add(entry);
				}
			}
			reply["campaign_reward_data"] = rewardData;
			return reply;
		}

		/// <summary>The id of the round running now (null before the first) and its start, Pacific wall clock.</summary>
		private static string CurrentCampaign(out DateTime start)
		{
			Hashtable data = ServerData.Load(DataFile);
			string prefix = data["campaign_id"] as string;
			string first = data["first_start"] as string;
			DateTime firstStart;
			if (string.IsNullOrEmpty(prefix) || first == null || !DateTime.TryParseExact(first, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out firstStart))
			{
				throw new InvalidOperationException(DataFile + ": bad campaign_id or first_start");
			}
			DateTime now = StarterBonusOps.Pacific(DateTime.UtcNow);
			start = firstStart;
			if (now < firstStart)
			{
				return null;
			}
			int round = (int)Math.Floor((now - firstStart).TotalDays / RoundDays());
			start = firstStart.AddDays((double)round * RoundDays());
			return prefix + "_" + start.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		}

		private static int RoundDays()
		{
			object days = ServerData.Load(DataFile)["round_days"];
			if (!(days is double) || (double)days < 1 || (double)days != Math.Floor((double)days)) throw new InvalidOperationException(DataFile + ": bad round_days");
			return (int)(double)days;
		}

		// The hc the player spent from start to end (Pacific wall clock).
		private static int Spent(ServerPlayer player, DateTime start, DateTime end)
		{
			int spent = 0;
			foreach (KeyValuePair<DateTime, int> entry in player.hcSpent)
			{
				DateTime at = StarterBonusOps.Pacific(entry.Key);
				if (at >= start && at < end)
				{
					spent += entry.Value;
				}
			}
			return spent;
		}

		// Mails the rewards of each tier reached and not yet mailed; returns the tiers reached so far.
		private static List<int> Settle(ServerPlayer player, string campaignId, int spent)
		{
			List<int> received;
			if (!player.campaignTiersReceived.TryGetValue(campaignId, out received))
			{
				received = player.campaignTiersReceived[campaignId] = new List<int>();
			}
			foreach (Tier tier in Tiers())
			{
				if (spent >= tier.hcSpent && !received.Contains(tier.id))
				{
					received.Add(tier.id);
					SendReward(player, campaignId, tier);
				}
			}
			return received;
		}

		// A "SystemGift" mail from the game with the tier's rewards for the player's class as attachments.
		private static void SendReward(ServerPlayer player, string campaignId, Tier tier)
		{
			string playerClass = ClassNames[ClassOf(player)];
			ArrayList attachments = new ArrayList();
			foreach (Hashtable reward in tier.rewards)
			{
				string itemClass = (string)reward["itemClass"];
				if (itemClass == "all" || itemClass == playerClass)
				{
					attachments.Add(Rewards.Entry((string)reward["itemId"], Convert.ToInt32(reward["itemCount"])));
				}
			}
			if (attachments.Count == 0)
			{
				return;
			}
			Hashtable detail = new Hashtable();
			detail["campaign_id"] = campaignId;
			detail["hc_spent"] = tier.hcSpent;
			Hashtable body = new Hashtable();
			body["subject"] = "IDS_TIER_SPENDER_HC_REWARD_TITLE";
			body["from"] = "System";
			body["content"] = "IDS_TIER_SPENDER_HC_REWARD_CONTENT";
			body["attachments"] = attachments;
			body["gift_detail"] = detail;
			GameServer.SendMail(null, player.id, "Tiered spender reward", EW3Json.jsonEncode(body), new List<string> { "SystemGift" });
		}

		// The role the game last wrote in the player's inventory attribute; the first (mage) when none.
		private static int ClassOf(ServerPlayer player)
		{
			string text;
			if (!player.attributes.TryGetValue(FusionOps.InventoryAttribute, out text))
			{
				return 0;
			}
			Hashtable record = EW3Json.jsonDecode(text) as Hashtable;
			object role = record == null ? null : record["class"];
			int index = role is double ? (int)(double)role : 0;
			return index >= 0 && index < ClassNames.Length ? index : 0;
		}

		// The tiers, ascending by hc.
		private static List<Tier> Tiers()
		{
			ArrayList list = ServerData.Load(DataFile)["tiers"] as ArrayList;
			if (list == null || list.Count == 0) throw new InvalidOperationException(DataFile + " has no tiers");
			List<Tier> tiers = new List<Tier>();
			foreach (object e in list)
			{
				Hashtable entry = e as Hashtable;
				ArrayList rewards = entry == null ? null : entry["rewards"] as ArrayList;
				if (rewards == null || !(entry["id"] is double) || !(entry["hc_spent"] is double)) throw new InvalidOperationException(DataFile + ": bad tier");
				Tier tier = new Tier();
				tier.id = (int)(double)entry["id"];
				tier.hcSpent = (int)(double)entry["hc_spent"];
				tier.rewards = new ArrayList();
				foreach (object r in rewards)
				{
					Hashtable reward = r as Hashtable;
					if (reward == null || !(reward["itemClass"] is string) || string.IsNullOrEmpty(reward["itemId"] as string) || !(reward["itemCount"] is double) || (double)reward["itemCount"] < 1)
					{
						throw new InvalidOperationException(DataFile + ": bad reward of tier " + tier.id);
					}
					Hashtable copy = new Hashtable();
					copy["itemClass"] = reward["itemClass"];
					copy["itemId"] = reward["itemId"];
					copy["itemCount"] = (int)(double)reward["itemCount"];
					tier.rewards.Add(copy);
				}
				tiers.Add(tier);
			}
			tiers.Sort((a, b) => a.hcSpent.CompareTo(b.hcSpent));
			return tiers;
		}
	}
}
