/// <summary>
/// Quest states 0 to 4, from inactive through completed to closed.
/// </summary>
public enum QuestStatus : int {
    inactive = 0,
    active = 1,
    inprogress = 2,
    completed = 3,
    closed = 4,
}
