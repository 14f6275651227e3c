using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The converter's text operations. Positions inside double-quoted literals (VB style, "" escapes
/// a quote) never match. Searches return -1 when nothing is found, char lookups return '\0'.
/// </summary>
internal static partial class StringSearch
{
	public static bool IsMatchAt(string text, int index, char value, bool skipWhitespace) => IsMatchAt(text, index, value.ToString(), skipWhitespace, false, false);

	public static bool IsMatchEndingAt(string text, int endIndex, char value, bool skipWhitespace) => IsMatchEndingAt(text, endIndex, value.ToString(), skipWhitespace, false, false);

	public static bool StartsWith(string text, string value) => text.StartsWith(value, StringComparison.Ordinal);

	public static bool StartsWith(string text, char value) => text.Length > 0 && text[0] == value;

	public static bool EndsWith(string text, char value) => text.Length > 0 && text[text.Length - 1] == value;

	public static bool Contains(string text, string value) => text.IndexOf(value, StringComparison.Ordinal) > -1;

	public static int IndexOfIgnoreCase(string text, string value) => text.IndexOf(value, StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Last match that lies wholly within [0, startIndex], as string.LastIndexOf.
	/// </summary>
	public static int LastIndexOf(string text, string value, int startIndex)
	{
		if (text.Length == 0 || startIndex < 0)
			return -1;
		return text.LastIndexOf(value, Math.Min(startIndex, text.Length - 1), StringComparison.Ordinal);
	}

	public static int IndexOfOutsideLiterals(string text, string value, int startIndex) => IndexOfOutsideLiterals(text, value, startIndex, false, false);

	public static int IndexOfOutsideLiterals(string text, char value, int startIndex) => IndexOfOutsideLiterals(text, value.ToString(), startIndex, false, false);

	/// <summary>
	/// Last match outside literals that starts at or before startIndex (past the end means the end).
	/// </summary>
	public static int LastIndexOfOutsideLiterals(string text, string value, int startIndex, bool ignoreCase, bool wholeWord)
	{
		if (startIndex < 0)
			return -1;
		int found = -1;
		for (int pos = IndexOfOutsideLiterals(text, value, 0, ignoreCase, wholeWord); pos > -1 && pos <= startIndex; pos = IndexOfOutsideLiterals(text, value, pos + 1, ignoreCase, wholeWord))
			found = pos;
		return found;
	}

	public static int LastIndexOfOutsideLiterals(string text, char value, int startIndex) => LastIndexOfOutsideLiterals(text, value.ToString(), startIndex, false, false);

	public static int IndexOfWord(string text, string word, int startIndex, bool matchCase) => IndexOfOutsideLiterals(text, word, startIndex, !matchCase, true);

	/// <summary>
	/// A startIndex of -1 searches from the end.
	/// </summary>
	public static int LastIndexOfWord(string text, string word, int startIndex, bool matchCase) => LastIndexOfOutsideLiterals(text, word, startIndex == -1 ? text.Length : startIndex, !matchCase, true);

	/// <summary>
	/// Index of the value before the first comment ("'" or "//" outside literals), or -1.
	/// </summary>
	public static int IndexOutsideComment(string text, string value)
	{
		int index = IndexOfOutsideLiterals(text, value, 0);
		return index < CommentStart(text) ? index : -1;
	}

	public static int CommentStart(string text)
	{
		int quote = IndexOfOutsideLiterals(text, "'", 0), slashes = IndexOfOutsideLiterals(text, "//", 0);
		int start = quote < 0 ? slashes : slashes < 0 ? quote : Math.Min(quote, slashes);
		return start < 0 ? text.Length : start;
	}

	/// <summary>
	/// Replaces find outside literals: every match when all is set, else only the first.
	/// </summary>
	public static string ReplaceText(string text, string find, string replacement, bool all, bool ignoreCase, bool wholeWord)
	{
		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
			return text;
		for (int pos = IndexOfOutsideLiterals(text, find, 0, ignoreCase, wholeWord); pos > -1; pos = IndexOfOutsideLiterals(text, find, pos + replacement.Length, ignoreCase, wholeWord))
		{
			text = text.Substring(0, pos) + replacement + text.Substring(pos + find.Length);
			if (!all)
				break;
		}
		return text;
	}

	public static string ReplaceAll(string text, string find, string replacement, bool ignoreCase, bool wholeWord) => ReplaceText(text, find, replacement, true, ignoreCase, wholeWord);

	public static string ReplaceRange(string text, int start, int length, string replacement) => text.Substring(0, start) + replacement + text.Substring(start + length);

	public static string ReplaceCharAt(string text, int index, string replacement) => ReplaceRange(text, index, 1, replacement);

	public static string ReplaceCharAt(string text, int index, char replacement) => ReplaceRange(text, index, 1, replacement.ToString());

	public static string RemoveWhitespace(string text) => new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());

	/// <summary>
	/// Runs of spaces outside literals become one space; the indentation is kept.
	/// </summary>
	public static void CollapseSpaces(ref string text)
	{
		string indent = LeadingWhitespace(text);
		var result = new StringBuilder(indent);
		bool[] literal = LiteralMask(text);
		for (int pos = indent.Length; pos < text.Length; pos++)
			if (literal[pos] || text[pos] != ' ' || pos == indent.Length || text[pos - 1] != ' ')
				result.Append(text[pos]);
		text = result.ToString();
	}

	public static int Count(string text, string value)
	{
		int count = 0;
		for (int pos = text.IndexOf(value, StringComparison.Ordinal); value.Length > 0 && pos > -1; pos = text.IndexOf(value, pos + value.Length, StringComparison.Ordinal))
			count++;
		return count;
	}

	public static int CountChar(string text, char value) => text.Count(c => c == value);

	public static string Repeat(int count, string text) => count > 0 ? new StringBuilder().Insert(0, text, count).ToString() : "";

	public static bool ContainsOnlyChars(string text, string chars) => text.All(c => chars.IndexOf(c) > -1);

	public static IEnumerable<string> SplitLines(string text) => text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

	/// <summary>
	/// Index of the first line from start that is not blank or an "ignore" placeholder (nor a
	/// comment line when skipComments is set), or -1.
	/// </summary>
	public static int NextLineIndex(List<string> lines, int start, bool skipComments)
	{
		for (int i = Math.Max(start, 0); i < lines.Count; i++)
		{
			string line = lines[i].Trim();
			if (line.Length > 0 && line != "ignore" && !(skipComments && (line[0] == '\'' || line[0] == '#' || line.StartsWith("//"))))
				return i;
		}
		return -1;
	}

	public static string LeadingWhitespace(string text)
	{
		int pos = 0;
		while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t'))
			pos++;
		return text.Substring(0, pos);
	}

	/// <summary>
	/// The indentation of the line being converted, kept for lines that the conversion inserts.
	/// </summary>
	public static string CurrentIndentation { get; set; } = "";

	public static string IndentUnit => Options.Dest.UseTabs ? "\t" : new string(' ', Options.Dest.NumberOfSpaces);

	public static void NormalizeIndentation(ref string line)
	{
		string indent = LeadingWhitespace(line);
		line = indent.Replace("\t", IndentUnit) + line.Substring(indent.Length);
	}

	public static char CharAt(string text, int index) => index >= 0 && index < text.Length ? text[index] : '\0';

	public static char NextNonSpaceChar(string text, int index)
	{
		for (index = Math.Max(index, 0); index < text.Length; index++)
			if (!char.IsWhiteSpace(text[index]))
				return text[index];
		return '\0';
	}

	public static char PreviousNonSpaceChar(string text, int index)
	{
		for (index = Math.Min(index, text.Length - 1); index >= 0; index--)
			if (!char.IsWhiteSpace(text[index]))
				return text[index];
		return '\0';
	}

	/// <summary>
	/// True while the text is past the cleanup pass, which doubles every backslash in a literal:
	/// a backslash in a literal then escapes the next character (the main pass writes a doubled
	/// quote as \"). Before it a backslash is an ordinary character, as in "C:\".
	/// </summary>
	public static bool BackslashEscapes { get; set; }

	/// <summary>
	/// Index of the quote that closes the literal opened at open, or -1 when it is not closed.
	/// </summary>
	public static int LiteralEndFrom(string text, int open)
	{
		for (int pos = open + 1; pos < text.Length; pos++)
			if (text[pos] == '\\' && BackslashEscapes)
				pos++;
			else if (text[pos] == '"')
			{
				if (pos + 1 < text.Length && text[pos + 1] == '"')
					pos++;
				else
					return pos;
			}
		return -1;
	}

	/// <summary>
	/// Marks the characters of each literal, its quotes included.
	/// </summary>
	public static bool[] LiteralMask(string text)
	{
		var mask = new bool[text.Length];
		for (int pos = 0; pos < text.Length; pos++)
			if (text[pos] == '"')
			{
				int end = LiteralEndFrom(text, pos);
				end = end < 0 ? text.Length - 1 : end;
				for (int i = pos; i <= end; i++)
					mask[i] = true;
				pos = end;
			}
		return mask;
	}

	public static bool IsInsideLiteral(string text, int index) => index >= 0 && index < text.Length && LiteralMask(text)[index];

	public static bool IsWithinLiteralOrComment(string text, int index) => IsInsideLiteral(text, index) || index >= CommentStart(text);

	/// <summary>
	/// Index of the closing quote of the literal that holds index (or opens there), else -1.
	/// </summary>
	public static int LiteralEnd(string text, int index)
	{
		for (int pos = 0; pos <= index && pos < text.Length; pos++)
			if (text[pos] == '"')
			{
				int end = LiteralEndFrom(text, pos);
				if (end < 0 || end >= index)
					return end;
				pos = end;
			}
		return -1;
	}

	public static bool IsStringLiteral(string text)
	{
		text = text.Trim();
		return text.Length > 1 && text[0] == '"' && LiteralEndFrom(text, 0) == text.Length - 1;
	}

	/// <summary>
	/// A one-character literal with the c suffix, such as "x"c.
	/// </summary>
	public static bool IsCharLiteral(string text)
	{
		text = text.Trim();
		return text.Length > 3 && char.ToLower(text[text.Length - 1]) == 'c' && IsStringLiteral(text.Substring(0, text.Length - 1)) && text.Substring(1, text.Length - 3).Replace("\"\"", "\"").Length == 1;
	}
}
