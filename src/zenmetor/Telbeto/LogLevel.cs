/*
 * Log levels rising in severity from debug at 0 to error at 3.
 */
namespace zenmetor.Telbeto {
    public enum LogLevel : int {
        LOG_LEVEL_DEBUG = 0,
        LOG_LEVEL_INFO = 1,
        LOG_LEVEL_WARN = 2,
        LOG_LEVEL_ERROR = 3,
    }
}
