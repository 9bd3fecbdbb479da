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
}
