/// <summary>
/// Server regions 0 to 4; Count is 5, the number of entries before it.
/// </summary>
public enum PHOTON_SERVER_LIST : int {
    Asia = 0,
    Europe = 1,
    US = 2,
    Beijing = 3,
    PhotonTest = 4,
    Count = 5,
}
