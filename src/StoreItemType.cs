/// <summary>
/// Store item kinds 0 to 6, with MAX at 7 and COMMON after it at 8.
/// </summary>
public enum StoreItemType : int {
    POTION = 0,
    TOKEN = 1,
    GRID = 2,
    HC = 3,
    VANITY = 4,
    PET = 5,
    GACHA = 6,
    MAX = 7,
    COMMON = 8,
}
