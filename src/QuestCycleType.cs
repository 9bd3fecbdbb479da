/// <summary>
/// Quest repeat cycles: once at 0, the default, then daily and weekly.
/// </summary>
public enum QuestCycleType : int {
    once = 0,
    daily = 1,
    weekly = 2,
}
