/*
 * Callback taking only a request id and returning nothing.
 */
namespace PlayHaven {
    public delegate void DidDisplayContentHandler(int requestId);
}
