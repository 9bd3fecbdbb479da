/*
 * Two entity kinds: PLAYER at 0, which is the default, and GROUP at 1.
 */
namespace zenmetor.Telbeto {
    public enum EntityType : int {
        PLAYER = 0,
        GROUP = 1,
    }
}
