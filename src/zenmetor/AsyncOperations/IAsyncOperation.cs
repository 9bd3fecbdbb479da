/*
 * Base contract for async work: a finish flag, cancellation, an enumerator for stepping through
 * it, and any exception raised.
 */
using System;
using System.Collections;
namespace Zenmetor.AsyncOperations {
    public interface IAsyncOperation
    {
        bool isFinished { get; }
        
        
        void Cancel();
        
        
        IEnumerator GetEnumerator();
        
        Exception exception { get; }
        
    }
}
