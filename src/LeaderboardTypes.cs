/// <summary>
/// The kinds of leaderboard the screens list: gear score, victory points (all-time and tournament),
/// arena points and MMR, hall of fame, survival mode and raid boss, each for players or guilds.
/// </summary>
public enum LeaderboardTypes
{
	PlayerGS,
	GuildGS,
	PlayerVP,
	GuildVP,
	PlayerTournament,
	GuildTournament,
	HallOfFamePlayer,
	HallOfFameGuild,
	PvpPlayerAp,
	PvpGuildAp,
	PvpPlayerTournamentAp,
	PvpPlayerTournamentMmr,
	PvpGuildTournamentAp,
	PvpHallOfFamePlayer,
	PvpHallOfFameGuild,
	PlayerRankInSurvivalMode,
	RaidBoss,
}
