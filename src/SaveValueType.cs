/// <summary>
/// Saved value kinds numbered 1 to 5, with Invalid at 0 as the default.
/// </summary>
public enum SaveValueType : int {
    Invalid = 0,
    Object = 1,
    Array = 2,
    String = 3,
    Number = 4,
    Bool = 5,
}
