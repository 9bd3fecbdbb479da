/*
 * Credential kinds numbered 0 to 4, with LOCAL as the zero default.
 */
namespace zenmetor.Telbeto {
    public enum PlayerCredentialType : int {
        LOCAL = 0,
        EMAIL = 1,
        TWITTER = 2,
        FACEBOOK = 3,
        NICKNAME = 4,
    }
}
