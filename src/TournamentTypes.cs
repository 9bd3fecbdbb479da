/// <summary>
/// Two tournament kinds; Count is 2, the number of kinds before it.
/// </summary>
public enum TournamentTypes : int {
    Normal = 0,
    PvP = 1,
    Count = 2,
}
