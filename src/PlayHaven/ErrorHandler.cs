/*
 * Callback taking a request id and an Error object; it returns nothing.
 */
namespace PlayHaven {
    public delegate void ErrorHandler(int requestId, Error error);
}
