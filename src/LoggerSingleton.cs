/// <summary>
/// Base of the per-class loggers; each names itself when it is made.
/// </summary>
public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
{
	protected static string _loggerName;

	public static void SetLoggerName(string name)
	{
		_loggerName = name;
	}
}
