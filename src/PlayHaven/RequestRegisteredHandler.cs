/*
 * Callback receiving one int request id, with no return value.
 */
namespace PlayHaven {
    public delegate void RequestRegisteredHandler(int requestId);
}
