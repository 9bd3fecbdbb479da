/*
 * Four ways to treat an existing document, with REPLACE as the default.
 */
namespace zenmetor.Telbeto {
    public enum ExistingDocumentMode : int {
        REPLACE = 0,
        OVERWRITE = 1,
        ABORT = 2,
        IGNORE = 3,
    }
}
