/// <summary>
/// Enum with a single member, KillAll, which is also the zero default.
/// </summary>
public enum TriggerActiveType : int {
    TriggerActiveType_KillAll = 0,
}
