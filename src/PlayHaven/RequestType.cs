/*
 * Request kinds numbered 0 to 4, with Open at 0 as the default.
 */
namespace PlayHaven {
    public enum RequestType : int {
        Open = 0,
        Metadata = 1,
        Content = 2,
        Preload = 3,
        CrossPromotionWidget = 4,
    }
}
