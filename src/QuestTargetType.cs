/// <summary>
/// Quest target kinds numbered 0 to 12; max is 13, the count of entries before it.
/// </summary>
public enum QuestTargetType : int {
    complete_level = 0,
    kill_monster = 1,
    find_loot = 2,
    level_up = 3,
    evolution_up = 4,
    fusion_up = 5,
    purchase_item = 6,
    facebook_login = 7,
    join_guild = 8,
    add_friend = 9,
    survival_wave_clear = 10,
    survival_wave_any = 11,
    change_nickName = 12,
    max = 13,
}
