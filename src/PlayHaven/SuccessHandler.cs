/*
 * Callback receiving a single int request id and returning nothing.
 */
namespace PlayHaven {
    public delegate void SuccessHandler(int requestId);
}
