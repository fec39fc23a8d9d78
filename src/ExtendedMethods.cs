using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Time-stamp and small platform helpers.
/// </summary>
public static class ExtendedMethods
{
	public enum TimeMeasure { Millisecond, Second, Minute, Hour, Day }

	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>Now, in Unix seconds (UTC).</summary>
	public static long GetUnixTimestamp()
	{
		return GetUnixTimestamp(TimeMeasure.Second, true);
	}

	/// <summary>
	/// Now in the given unit since the Unix epoch; utc false measures the local wall clock instead.
	/// </summary>
	public static long GetUnixTimestamp(TimeMeasure measure, bool utc)
	{
		return (long)Measure(utc ? DateTime.UtcNow : DateTime.Now, measure, false);
	}

	/// <summary>
	/// The date in the given unit since the Unix epoch, as invariant text. toUniversal converts a
	/// local date to UTC first; false counts the date's clock value as it is.
	/// </summary>
	public static string TimeToUnixTimestamp(DateTime date, TimeMeasure measure, bool toUniversal)
	{
		return Math.Floor(Measure(date, measure, toUniversal)).ToString("0", CultureInfo.InvariantCulture);
	}

	private static double Measure(DateTime date, TimeMeasure measure, bool toUniversal)
	{
		if (toUniversal && date.Kind != DateTimeKind.Utc)
			date = date.ToUniversalTime();
		TimeSpan span = new DateTime(date.Ticks, DateTimeKind.Utc) - UnixEpoch;
		switch (measure)
		{
			case TimeMeasure.Millisecond: return span.TotalMilliseconds;
			case TimeMeasure.Minute: return span.TotalMinutes;
			case TimeMeasure.Hour: return span.TotalHours;
			case TimeMeasure.Day: return span.TotalDays;
			default: return span.TotalSeconds;
		}
	}

	/// <summary>Unix seconds to a UTC date.</summary>
	public static DateTime TimeStampToDate(long timestamp)
	{
		return UnixEpoch.AddSeconds(timestamp);
	}

	/// <summary>A date to Unix seconds; a local date is converted to UTC first.</summary>
	public static long DateToTimeStamp(DateTime date)
	{
		return (long)Math.Floor(Measure(date, TimeMeasure.Second, true));
	}

	/// <summary>Goes from min to max and back as t grows, once every 2 units of t.</summary>
	public static float PingPong(float t, float min, float max)
	{
		float p = Math.Abs(t) % 2f;
		if (p > 1f)
			p = 2f - p;
		return min + p * (max - min);
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>The operating system's version, e.g. "10.0.19045".</summary>
	public static string GetPlatformVersion()
	{
		return Environment.OSVersion.Version.ToString();
	}
}
