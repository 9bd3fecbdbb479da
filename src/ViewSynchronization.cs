/// <summary>
/// View synchronization modes 0 to 3, with Off at 0 as the default.
/// </summary>
public enum ViewSynchronization : int {
    Off = 0,
    ReliableDeltaCompressed = 1,
    Unreliable = 2,
    UnreliableOnChange = 3,
}
