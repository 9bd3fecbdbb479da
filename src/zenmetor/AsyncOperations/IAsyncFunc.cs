/*
 * Async operation that exposes a result value of a generic result type.
 */
namespace Zenmetor.AsyncOperations {
    public interface IAsyncFunc<OperationResult> : IAsyncOperation
    {
        OperationResult result { get; }
        
    }
}
