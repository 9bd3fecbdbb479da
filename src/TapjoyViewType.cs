/// <summary>
/// Four view kinds numbered 0 to 3, with OFFERWALL as the default.
/// </summary>
public enum TapjoyViewType : int {
    OFFERWALL = 0,
    FULL_SCREEN_AD = 1,
    DAILY_REWARD_AD = 2,
    VIDEO_AD = 3,
}
