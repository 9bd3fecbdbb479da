using System;

/// <summary>Date and time helpers for the server's time texts.</summary>
public static class TimeUtils
{
	/// <summary>
	/// A date from text whose numbers (year, month, day, hour, minute, second) are split by any of the
	/// given characters, e.g. "2026-12-14 08:30:00" with " -:".
	/// </summary>
	public static DateTime ConvertFromStringWithSplit(string text, string separators)
	{
		string[] parts = text.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		int[] n = new int[6];
		for (int i = 0; i < parts.Length && i < n.Length; i++)
		{
			n[i] = int.Parse(parts[i]);
		}
		return new DateTime(n[0], n[1], n[2], n[3], n[4], n[5]);
	}

	/// <summary>The Pacific time (GetPSTDateTime's clock) of a Unix timestamp in seconds, whatever the machine's time zone.</summary>
	public static DateTime ConvertFromUnixTimestamp(double timestamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp).AddHours(-8);
	}

	/// <summary>How long ago a player was last in the game, in minutes, hours or days.</summary>
	public static string GetLastLoginTimeText(DateTime lastLogin)
	{
		TimeSpan ago = GluonManager.Instance.serverTime - lastLogin;
		if (ago.TotalHours < 1)
		{
			return string.Format(Localization.instance.Get("IDS_LAST_LOGIN_MINUTES"), Math.Max(1, (int)ago.TotalMinutes));
		}
		if (ago.TotalDays < 1)
		{
			return string.Format(Localization.instance.Get("IDS_LAST_LOGIN_HOURS"), (int)ago.TotalHours);
		}
		return string.Format(Localization.instance.Get("IDS_LAST_LOGIN_DAYS"), (int)ago.TotalDays);
	}

	/// <summary>Pacific standard time now, the clock of the store's sales and windows.</summary>
	public static DateTime GetPSTDateTime()
	{
		return DateTime.UtcNow.AddHours(-8);
	}

	/// <summary>Whether the time lies in the window given as texts of numbers ("2026-12-01 00:00:00").</summary>
	public static bool IsBetweenTime(DateTime time, string start, string end)
	{
		return time >= ConvertFromStringWithSplit(start, " -:,") && time < ConvertFromStringWithSplit(end, " -:,");
	}

	/// <summary>Whether now (Pacific time) lies in the window from start up to end.</summary>
	public static bool IsBetweenTime(DateTime start, DateTime end)
	{
		DateTime now = GetPSTDateTime();
		return now >= start && now < end;
	}

	/// <summary>The time left until the end, Pacific time, as hh:mm:ss counting all the hours ("50:13:07"; "00:00:00" once past).</summary>
	public static string GetSurplusTimeString1(DateTime end)
	{
		TimeSpan left = end - GetPSTDateTime();
		if (left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
		}
		return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}

	/// <summary>The time left until the end, Pacific time, as days and hh:mm:ss.</summary>
	public static string GetSurplusTimeString(DateTime end)
	{
		TimeSpan left = end - GetPSTDateTime();
		if (left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
		}
		return left.Days > 0 ? left.Days + "d " + GetTimeString(left) : GetTimeString(left);
	}

	/// <summary>The time left until the end, Pacific time, as days, hours and minutes ("2d5h13m"; "0d0h0m" once past).</summary>
	public static string GetSurPlusTimeString2(DateTime end)
	{
		TimeSpan left = end - GetPSTDateTime();
		if (left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
		}
		return left.Days + "d" + left.Hours + "h" + left.Minutes + "m";
	}

	public static string GetTimeString(TimeSpan span)
	{
		return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
	}
}
