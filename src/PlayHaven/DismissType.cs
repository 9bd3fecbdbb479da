/*
 * Dismissal kinds numbered 0 to 9, with Unknown at 0 as the default value.
 */
namespace PlayHaven {
    public enum DismissType : int {
        Unknown = 0,
        NoContent = 1,
        BackButton = 2,
        Emergency = 3,
        Launch = 4,
        NoThanks = 5,
        OptIn = 6,
        Purchase = 7,
        Reward = 8,
        SelfClose = 9,
    }
}
