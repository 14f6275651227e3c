using System;
using Microsoft.Win32;

/// <summary>
/// The program's settings store: named values under the current user's key for the company and
/// product. A value that is missing or does not parse gives the caller's default.
/// </summary>
internal static class mzRegistry
{
	private static string KeyPath => @"Software\" + App.CompanyName + " Inc\\" + App.ProductName;

	public static void SaveString(string name, string value)
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
			key.SetValue(name, value);
	}

	public static string RestoreString(string name, string defaultValue)
	{
		using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
			return key?.GetValue(name) as string ?? defaultValue;
	}

	public static void RemoveString(string name)
	{
		using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath, true))
			key?.DeleteValue(name, false);
	}

	public static void SaveBool(string name, bool value) => SaveString(name, value.ToString());

	public static bool RestoreBool(string name, bool defaultValue)
	{
		return bool.TryParse(RestoreString(name, ""), out bool value) ? value : defaultValue;
	}

	public static void SaveLong(string name, long value) => SaveString(name, value.ToString());

	public static long RestoreLong(string name, long defaultValue)
	{
		return long.TryParse(RestoreString(name, ""), out long value) ? value : defaultValue;
	}
}
