/*
 * Helpers that the MPut and MGet forms share: their settings, kept per program under the current
 * user's registry key (Mono keeps it under ~/.mono/registry), and the splitting and formatting of
 * the text they show.
 */
using System;
using Microsoft.Win32;

public class DartSampleUtils
{
	/// <summary>
	/// The value saved under key for app, or defaultValue when there is none.
	/// </summary>
	public static object GetDartSampleSettingAsObject(string app, string key, object defaultValue)
	{
		using (RegistryKey settings = Registry.CurrentUser.OpenSubKey("Software\\" + app))
		{
			return settings == null ? defaultValue : settings.GetValue(key, defaultValue);
		}
	}

	public static void SaveDartSampleSettingAsObject(string app, string key, object value)
	{
		using (RegistryKey settings = Registry.CurrentUser.CreateSubKey("Software\\" + app))
		{
			settings.SetValue(key, value);
		}
	}

	/// <summary>
	/// The folder part of "folder + mask" text: "C:\Data\*.*" gives "C:\Data", "/home/u/data\*"
	/// gives "/home/u/data", "~/MGETTest" gives "~". A root keeps its separator.
	/// </summary>
	public static string GetPath(string text)
	{
		int last = text.LastIndexOfAny(new char[] { '\\', '/' });
		if (last < 0)
			return "";
		string path = text.Substring(0, last);
		return path == "" || path.EndsWith(":") ? text.Substring(0, last + 1) : path;
	}

	/// <summary>
	/// The mask or name after the last separator: "C:\Data\*.*" gives "*.*".
	/// </summary>
	public static string GetFilename(string text)
	{
		return text.Substring(text.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
	}

	/// <summary>
	/// part as a percentage of whole; 0 when whole is 0.
	/// </summary>
	public static double GetPercentage(long part, long whole)
	{
		return whole == 0 ? 0 : part * 100.0 / whole;
	}

	/// <summary>
	/// A rate in bytes per second as text, such as "512 B/s", "1.5 KB/s" or "2.0 MB/s".
	/// </summary>
	public static string GetTransferRate(long rate)
	{
		if (rate < 1024)
			return rate + " B/s";
		if (rate < 1048576)
			return (rate / 1024.0).ToString("0.0") + " KB/s";
		return (rate / 1048576.0).ToString("0.0") + " MB/s";
	}
}
