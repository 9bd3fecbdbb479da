/*
 * Callback given only an int request id, with no return value.
 */
namespace PlayHaven {
    public delegate void WillDisplayContentHandler(int requestId);
}
