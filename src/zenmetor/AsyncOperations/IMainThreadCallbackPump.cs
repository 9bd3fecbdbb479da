/*
 * Contract for handing an Action over to be run on the main thread.
 */
using System;
namespace Zenmetor.AsyncOperations {
    public interface IMainThreadCallbackPump
    {
        void CallOnMainThread(Action callback);
    }
}
