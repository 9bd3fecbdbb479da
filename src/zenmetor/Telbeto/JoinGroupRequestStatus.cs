/*
 * Join request states, with PENDING first at 0, then accepted, rejected or error.
 */
namespace zenmetor.Telbeto {
    public enum JoinGroupRequestStatus : int {
        PENDING = 0,
        ACCEPTED = 1,
        REJECTED = 2,
        ERROR = 3,
    }
}
