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
	/// <summary>The PvP match button tapped, with the PvP grade the player is at.</summary>
	public void TrackPvpMatchClick() { Track("PVP_MATCH_CLICK", MultiplayerDataManager.Instance.GroupLv.ToString()); }
	public void TrackGuildInvite(string guildName, string inviteeName) { Track("GUILD_INVITE", guildName, inviteeName); }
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
	/// <summary>The player entered the game with another class than the last one (its name, e.g. "Monk").</summary>
	public void TrackCharacterSwitched(string roleName) { Track("CHARACTER_SWITCHED", roleName); }
	/// <summary>The mage class bought with hard currency.</summary>
	public void TrackMageUnlock() { Track("MAGE_UNLOCK", "hc"); }

	/// <summary>When the play timed from TimingStart began (Time.time).</summary>
	public float TimingStartTime { get; private set; }

	/// <summary>Starts timing the play that follows, from entering the game.</summary>
	public void TimingStart()
	{
		TimingStartTime = Time.time;
		Track("TIMING_START", PlayerInfoManager.Singleton.AccountProfile._curRole.ToString());
	}

	/// <summary>Sends the current class's item find percentage: the share of its inventory entries found and not yet seen.</summary>
	public void CalcItemFindPercentage()
	{
		PlayerProfile profile = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile;
		int count = profile._playerInventory._inventory.Count;
		int percentage = count == 0 ? 0 : profile.HasNewItems() * 100 / count;
		Track("ITEM_FIND", percentage.ToString());
	}
	/// <summary>A survival tower event (e.g. "TOWER_UNLOCKED") of the tower ("tower_3"): its level, and the wave and score reached.</summary>
	public void TrackTower(string action, string towerId, string levelName, int wave, int score) { Track(action, towerId, levelName, wave + " " + score); }

	/// <summary>Hard currency spent (flow "HC_SINK") on an evolution material: the material, the item evolved and the amount.</summary>
	public void TrackEvolutionMaterial(string flow, string subtype, string materialKontagentId, string itemKontagentId, int amount)
	{
		Track(flow, subtype, materialKontagentId + " " + itemKontagentId, amount.ToString());
	}

	/// <summary>A gacha's draw button pressed: the gacha, paid in tokens or hard currency, the price, and whether one draw or the mystery ten-draw.</summary>
	public void TrackGachaPress(string gachaKontagentId, bool isToken, int cost, bool isOne, bool isHit2)
	{
		Track("GACHA_PRESS", gachaKontagentId, (isToken ? "token " : "hc ") + cost, (isOne ? "1" : "10") + (isHit2 ? " hit2" : string.Empty));
	}

	/// <summary>What a gacha draw gave: the gacha, its price (or draw count) and kind, each item drawn, and whether it hit gold.</summary>
	public void TrackGachaReward(string gachaKontagentId, bool isToken, int cost, PlayerInventory drawn, bool isGoldenHit)
	{
		string items = string.Join(",", drawn._inventory.ConvertAll(item => item._itemDataId).ToArray());
		Track("GACHA_REWARD", gachaKontagentId, (isToken ? "token " : "hc ") + cost + (isGoldenHit ? " gold_hit" : string.Empty), items);
	}

	/// <summary>A rune combine tried (its soft currency price), done (with which currency, for how much) or failed (tokens given).</summary>
	public void TrackRuneUpgradeAttempt(ItemData rune, int costSc)
	{
		Track("RUNE_UPGRADE_ATTEMPT", rune._kontagentId ?? rune._id, costSc.ToString());
	}

	public void TrackRuneUpgradeSuccess(ItemData rune, bool isHc, int cost)
	{
		Track("RUNE_UPGRADE_SUCCESS", rune._kontagentId ?? rune._id, (isHc ? "hc " : "sc ") + cost);
	}

	public void TrackRuneUpgradeFail(ItemData rune, int costSc, int tokens)
	{
		Track("RUNE_UPGRADE_FAIL", rune._kontagentId ?? rune._id, costSc.ToString(), tokens.ToString());
	}

	/// <summary>A fusion or evolution step of an item (e.g. "FUSION_SUCCESSFUL"): the item, the level it concerns and its evolution level.</summary>
	public void TrackUpdateItem(string action, int level, string itemKontagentId, int evolutionLevel)
	{
		Track(action, itemKontagentId, level.ToString(), evolutionLevel.ToString());
	}

	/// <summary>A raid boss fight begun: the boss, its fights left, the soul shards, the event's time left, the rank, the gear score and the level's mission.</summary>
	public void TrackRaidBossBattleStart(string bossId, string attemptCount, string soulShards, string timeLeft, string rank, string gearScore, int missionId)
	{
		Track("RAIDBOSS_BATTLE_START", bossId, attemptCount + " " + soulShards + " " + rank + " " + gearScore, timeLeft + " " + missionId);
	}

	/// <summary>A raid boss fight won, with the soul shards it brought.</summary>
	public void TrackRaidBossBattleComplete(string bossId, string attemptCount, string soulShards, string timeLeft, string rank, string gearScore, int soulShardChange)
	{
		Track("RAIDBOSS_BATTLE_COMPLETE", bossId, attemptCount + " " + soulShards + " " + rank + " " + gearScore, timeLeft + " " + soulShardChange);
	}

	/// <summary>A raid boss fight lost, with why ("Died", "Out_of_time", "Quit").</summary>
	public void TrackRaidBossBattleFail(string bossId, string attemptCount, string soulShards, string timeLeft, string rank, string gearScore, string reason)
	{
		Track("RAIDBOSS_BATTLE_FAIL", bossId, attemptCount + " " + soulShards + " " + rank + " " + gearScore, timeLeft + " " + reason);
	}

	/// <summary>Hard currency spent on a raid boss fight (e.g. "HC_SINK", "buy_buff"): the level's mission and the amount.</summary>
	public void TrackRaidBossHC(string flow, string subtype, string source, int missionId, int amount)
	{
		Track("ECO_" + flow, subtype, source + " " + missionId, amount.ToString());
	}

	/// <summary>The name a difficulty level (0 the first) is tracked by.</summary>
	public string MissionDifficulty(int difficultyLevel)
	{
		return "difficulty_" + difficultyLevel;
	}

	/// <summary>A level's mission event (e.g. "MISSION_FAILED") at a difficulty, with why, the level and its mission id.</summary>
	public void TrackMission(string action, string difficulty, string reason, string levelName, int missionId)
	{
		Track(action, difficulty, reason, levelName + " " + missionId);
	}

	/// <summary>A soul shard economy event: what was bought with them, the amount and the balance left.</summary>
	public void TrackSsECO(string flow, string subtype, string source, int amount, int balance)
	{
		Track("ECO_" + flow, subtype, source, amount + " " + balance);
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
