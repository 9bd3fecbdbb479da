/*
 * Response outcome with two values: SUCCESS at 0 and FAILURE at 1.
 */
namespace zenmetor.Telbeto {
    public enum GluonResponseStatus : int {
        SUCCESS = 0,
        FAILURE = 1,
    }
}
