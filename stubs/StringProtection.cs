// Stand-in for the product's string-protection module, whose real code is not part of these
// sources. It decodes nothing: every hidden string stays as the caller gave it, and no licence
// key is ever valid.
internal static class StringProtection
{
	public static string Unscramble(string text)
	{
		return text;
	}

	public static string Decode(string text)
	{
		return text;
	}

	public static bool IsValidKey(string key)
	{
		return false;
	}
}
