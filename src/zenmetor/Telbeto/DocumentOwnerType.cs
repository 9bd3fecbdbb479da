/*
 * Document owner kinds numbered 0 to 3, with PLAYER as the default.
 */
namespace zenmetor.Telbeto {
    public enum DocumentOwnerType : int {
        PLAYER = 0,
        GAME = 1,
        GROUP = 2,
        ADMINISTRATOR = 3,
    }
}
