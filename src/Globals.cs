using UnityEngine;
using System;
using System.Globalization;

public static class Globals
{
	public enum SCENE_FOR_MARKET {
		Dashboard = 1
	}

	private static bool bDebugging = false;

	public static string sDeviceId
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	/// <summary>
	/// Prints only while debugging: some callers log every frame.
	/// </summary>
	public static void Log(string sTag, string sMessage)
	{
		if (bDebugging) {
			Debug.Log(sTag + ": " + sMessage);
		}
	}

	public static bool isDebugging()
	{
		return bDebugging;
	}

	public static void SetDebugging(bool bDebug)
	{
		bDebugging = bDebug;
	}

	/// <summary>
	/// While debugging, a day of a threshold lasts a minute.
	/// </summary>
	public static long CHANGE_DAYS_TO_MINUTES_IF_DEBUGGING()
	{
		return bDebugging ? 1440 : 1;
	}

	public static string getLauncherURI()
	{
		return Application.absoluteURL;
	}

	public static bool LerpAtTarget(float current, float target, float tolerance)
	{
		return Mathf.Abs(current - target) <= tolerance;
	}

	/// <summary>
	/// All dates are milliseconds since 1970 in UTC.
	/// </summary>
	public static long TPDateTimeToMillisecondsNow()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	/// <summary>
	/// A day past the end of the month runs on into the next one, e.g. 31/2 gives 3/3.
	/// </summary>
	public static long TPDateTimeToMilliseconds(int day, int month, int year)
	{
		DateTime date = new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(day - 1);
		return new DateTimeOffset(date).ToUnixTimeMilliseconds();
	}

	public static DateTime MillisecondsToDateTime(long milliseconds)
	{
		return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime;
	}

	public static string MillisecondstoISO8601String(long milliseconds)
	{
		return MillisecondsToDateTime(milliseconds).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
	}

	public static long ISO8601StringToMilliseconds(string sDate)
	{
		return DateTimeOffset.Parse(sDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUnixTimeMilliseconds();
	}

	/// <summary>
	/// Type 0 is days, 1 weeks, 2 months and 3 years, with TPConstants' lengths.
	/// </summary>
	public static long GetMsFromTimeUnitWithType(int time, int timeType)
	{
		switch (timeType) {
		case 1:
			return time * 7 * TPConstants.DAY_TO_MS;
		case 2:
			return time * TPConstants.MONTH_TO_MS;
		case 3:
			return time * TPConstants.YEAR_TO_MS;
		default:
			return time * TPConstants.DAY_TO_MS;
		}
	}
}

public enum SyncType {
	NONE = TPConstants.LOG_NO,
	FB = TPConstants.LOG_FACEBOOK,
	EMAIL = TPConstants.LOG_WELNEZA
}

public enum APIResult {
	OK = 0,
	USER_EXISTS = 66
}

/// <summary>
/// Build indices: RESTORING_PASSWORD is the connect scene, which activates an account.
/// </summary>
public enum SceneNames {
	DASHBOARD = Scenes.dashboard,
	RESTORING_PASSWORD = Scenes.connect
}
