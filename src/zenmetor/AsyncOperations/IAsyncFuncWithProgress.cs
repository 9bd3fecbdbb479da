/*
 * Two-parameter IAsyncFunc exposing both a progress value and a result value.
 */
namespace Zenmetor.AsyncOperations {
    public interface IAsyncFunc<OperationProgress, OperationResult> : IAsyncOperation
    {
        OperationProgress progress { get; }
        OperationResult result { get; }
        
    }
}
