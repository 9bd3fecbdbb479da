/// <summary>
/// Room property keys numbered 0 to 4, with NAME first, followed by the C-prefixed entries.
/// </summary>
public enum PHOTON_ROOM_PROPERTYS : int {
    NAME = 0,
    C0 = 1,
    C1 = 2,
    C5 = 3,
    C6 = 4,
}
