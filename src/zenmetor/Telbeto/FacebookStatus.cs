/*
 * Facebook login states; ERROR, not NOT_STARTED, is the zero default.
 */
namespace zenmetor.Telbeto {
    public enum FacebookStatus : int {
        ERROR = 0,
        NOT_STARTED = 1,
        LOGGING_IN = 2,
        COMPLETE = 3,
    }
}
