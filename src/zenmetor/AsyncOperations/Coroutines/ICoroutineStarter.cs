/*
 * Starts a coroutine from an IEnumerator and returns its handle as an untyped object.
 */
using System.Collections;
namespace Zenmetor.AsyncOperations.Coroutines {
    public interface ICoroutineStarter
    {
        object StartCoroutine(IEnumerator enumerator);
    }
}
