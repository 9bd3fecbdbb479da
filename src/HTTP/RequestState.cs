/*
 * Request states numbered 0 to 2: waiting, reading, done; Waiting is the default.
 */
namespace HTTP {
    public enum RequestState : int {
        Waiting = 0,
        Reading = 1,
        Done = 2,
    }
}
