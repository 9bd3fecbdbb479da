/*
 * Exposes a Unity MonoBehaviour along with a Release method for callers to invoke.
 */
using UnityEngine;
namespace Zenmetor.PushNotifications.Routining {
    public interface IMonoBehaviourProvider
    {
        UnityEngine.MonoBehaviour monoBehaviour { get; }
        
        
        void Release();
    }
}
