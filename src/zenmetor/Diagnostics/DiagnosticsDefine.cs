/*
 * Constant strings naming switches for logging, its levels and assertions; as const values they
 * are inlined into the code that uses them, so changing one means rebuilding that code.
 */
namespace Zenmetor.Diagnostics {
    public static class DiagnosticsDefine
    {
        public const string LoggingEnabled = "LOGGING_ENABLED";
        public const string LoggingLevelDebug = "LOGGING_LEVEL_DEBUG";
        public const string LoggingLevelInfo = "LOGGING_LEVEL_INFO";
        public const string LoggingLevelWarn = "LOGGING_LEVEL_WARN";
        public const string LoggingLevelError = "LOGGING_LEVEL_ERROR";
        public const string LoggingLevelCritical = "LOGGING_LEVEL_CRITICAL";
        public const string AssertionEnabled = "ASSERTION_ENABLED";
    }
}
