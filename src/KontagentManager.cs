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

	public void TrackReceiveTournamentReward(string tournamentId, bool isGuild, ArrayList attachments)
	{
		Track("TOURNAMENT_REWARD_RECEIVE", tournamentId, isGuild ? "guild" : "player", Count(attachments));
	}

	public void TrackClaimTournamentReward(string tournamentId, int rank, bool isGuild, ArrayList attachments)
	{
		Track("TOURNAMENT_REWARD_CLAIM", tournamentId, rank + (isGuild ? " guild" : " player"), Count(attachments));
	}

	/// <summary>An economy event: a currency source or sink, what caused it and how much.</summary>
	public void TrackECO(string flow, string subtype, string source, int amount)
	{
		Track("ECO_" + flow, subtype, source, amount.ToString());
	}
}
