using System;

/// <summary>
/// Text searches shared by the forms and the converter. The flags read the same in every method:
/// skipWhitespace starts the match after any spaces or tabs at the index, ignoreCase compares
/// without case, and wholeWord requires that a value ending in a word character is not followed
/// (or, for IsMatchEndingAt, preceded) by another.
/// </summary>
internal static partial class StringSearch
{
	public static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';

	public static bool IsMatchAt(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord)
	{
		if (index < 0 || text == null)
			return false;
		if (skipWhitespace)
			while (index < text.Length && (text[index] == ' ' || text[index] == '\t'))
				index++;
		if (index + value.Length > text.Length || string.Compare(text, index, value, 0, value.Length, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) != 0)
			return false;
		int after = index + value.Length;
		return !wholeWord || value.Length == 0 || !IsWordChar(value[value.Length - 1]) || after >= text.Length || !IsWordChar(text[after]);
	}

	/// <summary>
	/// An endIndex of -1 (or past the end) means the end of the text.
	/// </summary>
	public static bool IsMatchEndingAt(string text, int endIndex, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord)
	{
		if (endIndex == -1 || endIndex >= text.Length)
			endIndex = text.Length - 1;
		if (skipWhitespace)
			while (endIndex >= 0 && (text[endIndex] == ' ' || text[endIndex] == '\t'))
				endIndex--;
		int start = endIndex - value.Length + 1;
		if (start < 0 || !IsMatchAt(text, start, value, false, ignoreCase, false))
			return false;
		return !wholeWord || value.Length == 0 || !IsWordChar(value[0]) || start == 0 || !IsWordChar(text[start - 1]);
	}

	public static bool EndsWith(string text, string value) => IsMatchEndingAt(text, text.Length - 1, value, false, false, false);

	public static bool EndsWithIgnoreCase(string text, string value) => IsMatchEndingAt(text, text.Length - 1, value, false, true, false);

	public static bool CompareIgnoreCase(string text, string value) => string.Equals(text, value, StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// True when the character at the index follows an odd run of backslashes.
	/// </summary>
	public static bool IsEscaped(string text, int index)
	{
		int count = 0;
		for (int pos = index - 1; pos >= 0 && text[pos] == '\\'; pos--)
			count++;
		return count % 2 == 1;
	}

	public static bool IsBackslashEscaped(string text, int index) => IsEscaped(text, index);

	/// <summary>
	/// Finds the value outside double-quoted literals; a doubled quote inside a literal closes and
	/// reopens it, so it stays inside. A value starting with a quote matches an opening quote.
	/// </summary>
	public static int IndexOfOutsideLiterals(string text, string value, int startIndex, bool ignoreCase, bool wholeWord)
	{
		if (text == null || value == null)
			return -1;
		bool inLiteral = false;
		for (int pos = 0; pos < text.Length; pos++)
		{
			if (!inLiteral && pos >= startIndex && IsMatchAt(text, pos, value, false, ignoreCase, wholeWord) && (!wholeWord || !IsWordChar(value[0]) || pos == 0 || !IsWordChar(text[pos - 1])))
				return pos;
			if (inLiteral && text[pos] == '\\' && BackslashEscapes)
				pos++;
			else if (text[pos] == '"')
				inLiteral = !inLiteral;
		}
		return -1;
	}
}

internal static class TextUtil
{
	public static int IndexOfOrdinal(string text, string value, int startIndex = 0) => text.IndexOf(value, startIndex, StringComparison.Ordinal);
}
