/*
 * Receipt validation results numbered 0 to 6, with IS_VALID as the zero default value.
 */
namespace zenmetor.Telbeto {
    public enum ValidateIapReceiptResult : int {
        IS_VALID = 0,
        NOT_VALID = 1,
        DECODE_FAILED = 2,
        BAD_BID = 3,
        RETRIEVED_BID_MISMATCH = 4,
        VERIFY_EXCEPTION = 5,
        RETRIEVED_PLAYER_MISMATCH = 6,
    }
}
