/*
 * Purchase outcomes 0 to 5; the zero default is Bought, while Unset is 5.
 */
namespace PlayHaven {
    public enum PurchaseResolution : int {
        Bought = 0,
        Cancelled = 1,
        Error = 2,
        Invalid = 3,
        Owned = 4,
        Unset = 5,
    }
}
