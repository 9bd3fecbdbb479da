/*
 * Receipt states numbered 0 to 3: received, sent, denied, accepted.
 */
namespace zenmetor.Telbeto {
    public enum ReceiptState : int {
        RECEIVED = 0,
        SENT = 1,
        DENIED = 2,
        ACCEPTED = 3,
    }
}
