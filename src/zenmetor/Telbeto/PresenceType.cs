/*
 * Presence values ONLINE, OFFLINE and EITHER, numbered 0 to 2.
 */
namespace zenmetor.Telbeto {
    public enum PresenceType : int {
        ONLINE = 0,
        OFFLINE = 1,
        EITHER = 2,
    }
}
