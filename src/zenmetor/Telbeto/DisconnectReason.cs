/*
 * Three disconnect causes, with ClientInitiated at 0 as the default.
 */
namespace zenmetor.Telbeto {
    public enum DisconnectReason : int {
        ClientInitiated = 0,
        ServerDisconnected = 1,
        NetworkError = 2,
    }
}
