/*
 * Callback receiving the id of a request, with no return value.
 */
namespace PlayHaven {
    public delegate void RequestCompletedHandler(int requestId);
}
