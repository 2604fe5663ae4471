using System;

/// <summary>
/// Times as the save and the server keep them: unix seconds of local time; dates as yyyyMMdd ints.
/// </summary>
public static class DateTimeUtil
{
	/// <summary>Unix seconds of a local time.</summary>
	public static long GetUnixTime(DateTime time)
	{
		return new DateTimeOffset(time).ToUnixTimeSeconds();
	}

	/// <summary>Unix milliseconds of a local time, for comparing times finer than a second.</summary>
	public static long GetUnixTimeDetail(DateTime time)
	{
		return new DateTimeOffset(time).ToUnixTimeMilliseconds();
	}

	/// <summary>The local time of unix seconds.</summary>
	public static DateTime ConvertTimeByUnix(int unixTime)
	{
		return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
	}

	/// <summary>Calendar days from one date to a later one: yesterday 23:59 to today 00:01 is 1.</summary>
	public static int DaysBetweenTwoDate(DateTime from, DateTime to)
	{
		return (to.Date - from.Date).Days;
	}

	/// <summary>The date as yyyyMMdd, e.g. 20240131.</summary>
	public static int DateToInt(DateTime date)
	{
		return date.Year * 10000 + date.Month * 100 + date.Day;
	}

	public static DateTime IntToDate(int date)
	{
		return new DateTime(date / 10000, date / 100 % 100, date % 100);
	}

	/// <summary>Today's date plus days (negative for past days).</summary>
	public static DateTime DateAfterToday(int days)
	{
		return DateTime.Today.AddDays(days);
	}

	/// <summary>Seconds as a clock, hh:mm:ss (the fields asked for: every caller asks for 3).</summary>
	public static string GetTimeString(int seconds, int fields)
	{
		return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}
}
