/*
 * Endpoint choices numbered 0 to 12, from LOCAL1 as the zero default through PROD last.
 */
namespace zenmetor.Telbeto {
    public enum Endpoint : int {
        LOCAL1 = 0,
        LOCAL2 = 1,
        STAGE1 = 2,
        STAGE2 = 3,
        STAGE3 = 4,
        STAGE4 = 5,
        PREPROD = 6,
        DEV = 7,
        TEST = 8,
        LOAD = 9,
        CERT = 10,
        SUBMISSION = 11,
        PROD = 12,
    }
}
