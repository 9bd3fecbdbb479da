/// <summary>
/// Four colors numbered 0 to 3; Count is 4, the number of colors before it.
/// </summary>
public enum PlayerColorTypes : int {
    Red = 0,
    Blue = 1,
    Green = 2,
    Yellow = 3,
    Count = 4,
}
