/*
 * Callback taking a request id and a badge string; it returns nothing.
 */
namespace PlayHaven {
    public delegate void BadgeUpdateHandler(int requestId, string badge);
}
