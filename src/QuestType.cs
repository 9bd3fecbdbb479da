/// <summary>
/// Two quest kinds: main at 0, which is the default, and side at 1.
/// </summary>
public enum QuestType : int {
    main = 0,
    side = 1,
}
