/*
 * Authentication states 0 to 2, with AUTHENTICATING as the zero default.
 */
namespace zenmetor.Telbeto {
    public enum AuthenticationState : int {
        AUTHENTICATING = 0,
        ALREADY_AUTHENTICATED = 1,
        ERROR = 2,
    }
}
