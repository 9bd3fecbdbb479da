using UnityEngine;
using System.Collections;
using Zenmetor.Plugins.AStats;

/// <summary>
/// The game's analytics: each Track call sends one named event, with its values, to Kontagent.
/// </summary>
public class KontagentManager : MonoBehaviour
{
	public static KontagentManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	private static void Track(string eventName, string st1, string st2 = null, string st3 = null)
	{
		Kontagent.LogEvent(eventName, new KontagentEvent().St1(st1).St2(st2).St3(st3));
	}

	private static string Count(ArrayList items)
	{
		return items == null ? "0" : items.Count.ToString();
	}

	public void TrackFriend(string action) { Track("FRIEND", action); }
	public void TrackEnterInviteCode(string ownerId) { Track("INVITE_CODE_ENTER", ownerId); }
	public void TrackGetRewardForInviteCount(int count) { Track("INVITE_REWARD_COUNT", count.ToString()); }
	public void TrackGetRewardForInviteLevel(int level) { Track("INVITE_REWARD_LEVEL", level.ToString()); }
	public void TrackGuildCommon(string action) { Track("GUILD", action); }
	/// <summary>The starter daily bonus of that day (1 to 7) claimed.</summary>
	public void TrackStarterBonus(int day) { Track("STARTER_BONUS", day.ToString()); }

	public void TrackReceiveTournamentReward(string tournamentId, bool isGuild, ArrayList attachments)
	{
		Track("TOURNAMENT_REWARD_RECEIVE", tournamentId, isGuild ? "guild" : "player", Count(attachments));
	}

	public void TrackClaimTournamentReward(string tournamentId, int rank, bool isGuild, ArrayList attachments)
	{
		Track("TOURNAMENT_REWARD_CLAIM", tournamentId, rank + (isGuild ? " guild" : " player"), Count(attachments));
	}

	public void TrackBuyGift(GiftData gift) { Track("BUY_GIFT", gift._id, gift._hc.ToString()); }
	public void TrackEnterIAP(bool insufficientHC = false, bool fromStore = false) { Track("ENTER_IAP", insufficientHC ? "hc" : "sc", fromStore ? "store" : "other"); }
	public void TrackIAP(string place, string action, string productId = null) { Track("IAP", place, action, productId); }
	public void TrackNAV(string screen, string how, string detail = null) { Track("NAV", screen, how, detail); }
	public void TrackRecommendItem(string st1, string st2, string storeId) { Track("RECOMMEND_ITEM", st1, st2, storeId); }
	/// <summary>A survival tower event (e.g. "TOWER_UNLOCKED") of the tower ("tower_3"): its level, and the wave and score reached.</summary>
	public void TrackTower(string action, string towerId, string levelName, int wave, int score) { Track(action, towerId, levelName, wave + " " + score); }

	/// <summary>A fusion or evolution step of an item (e.g. "FUSION_SUCCESSFUL"): the item, the level it concerns and its evolution level.</summary>
	public void TrackUpdateItem(string action, int level, string itemKontagentId, int evolutionLevel)
	{
		Track(action, itemKontagentId, level.ToString(), evolutionLevel.ToString());
	}

	/// <summary>An economy event: a currency source or sink, what caused it and how much.</summary>
	public void TrackECO(string flow, string subtype, string source, int amount)
	{
		Track("ECO_" + flow, subtype, source, amount.ToString());
	}

	public void TrackECO(string flow, string subtype, string source, int? amount, string detail)
	{
		Track("ECO_" + flow, subtype, source + (detail == null ? string.Empty : " " + detail), amount.HasValue ? amount.Value.ToString() : "0");
	}
}
