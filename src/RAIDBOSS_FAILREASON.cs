/// <summary>
/// Raid boss failure reasons 0 to 3, with NONE at 0 as the default.
/// </summary>
public enum RAIDBOSS_FAILREASON : int {
    NONE = 0,
    KILLED = 1,
    TIMEOUT = 2,
    QUIT = 3,
}
