/*
 * Three error handling choices: discard, hold and resend, or fix and resend.
 */
namespace zenmetor.Telbeto {
    public enum ErrorAction : int {
        DISCARD = 0,
        HOLD_AND_RESEND = 1,
        FIX_AND_RESEND = 2,
    }
}
