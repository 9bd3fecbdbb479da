/// <summary>
/// Raid boss event kinds: three end events at 0 to 2, then seven update events at 3 to 9.
/// </summary>
public enum RAIDBOSS_EVENTTYPE : int {
    EVENT_END = 0,
    BREAK_END = 1,
    CD_END = 2,
    EVENTSTATE_UPDATED = 3,
    EVENTINFO_UPDATED = 4,
    BOSSINFO_UPDATED = 5,
    LEADERBOARD_UPDATED = 6,
    EVENTTIMELEFT_UPDATED = 7,
    BREAKTIMELEFT_UPDATED = 8,
    CDTIMELEFT_UPDATED = 9,
}
