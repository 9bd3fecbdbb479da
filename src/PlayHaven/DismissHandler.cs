/*
 * Callback taking a request id and a DismissType value; it returns nothing.
 */
namespace PlayHaven {
    public delegate void DismissHandler(int requestId, DismissType dismissType);
}
