using System.Collections.Generic;

public static class Utilities
{
	/// <summary>
	/// Reads a value of the server's answer as the type the caller expects.
	/// </summary>
	public static bool TryGetValue<T>(Dictionary<string, object> dictionary, string key, out T value)
	{
		object oValue;
		if (dictionary.TryGetValue(key, out oValue) && oValue is T) {
			value = (T)oValue;
			return true;
		}
		value = default(T);
		return false;
	}
}
