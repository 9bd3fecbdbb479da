/*
 * Contract requiring a cache request to describe itself as a debug string.
 */
namespace Zenmetor.ChartBoost.Utils {
    public interface ICacheRequest
    {
        string DebugDescription();
    }
}
