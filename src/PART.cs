/// <summary>
/// Part kinds from helm at 0 through rune at 14, with none placed last at 15.
/// </summary>
public enum PART : int {
    helm = 0,
    shoulder = 1,
    belt = 2,
    armpiece = 3,
    leggings = 4,
    weapon = 5,
    necklace = 6,
    ring = 7,
    drug = 8,
    element = 9,
    gem = 10,
    vanity = 11,
    pet = 12,
    drill = 13,
    rune = 14,
    none = 15,
}
