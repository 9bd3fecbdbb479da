/*
 * Async operation that also exposes a progress value of a generic type.
 */
namespace Zenmetor.AsyncOperations {
    public interface IAsyncAction<OperationProgress> : IAsyncOperation
    {
        OperationProgress progress { get; }
        
    }
}
