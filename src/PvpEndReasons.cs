/// <summary>
/// Three PvP end reasons numbered 0 to 2, with TimeUp as the default.
/// </summary>
public enum PvpEndReasons : int {
    TimeUp = 0,
    PlayerDropped = 1,
    KillReached = 2,
}
