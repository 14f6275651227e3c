public static partial class App
{
	/// <summary>
	/// The flags reach ReplaceAll unchanged, in the order ignoreCase, wholeWord.
	/// </summary>
	public static string ReplaceWholeWord(string text, string find, string replacement, bool ignoreCase, bool wholeWord) => StringSearch.ReplaceAll(text, find, replacement, ignoreCase, wholeWord);
	/// <summary>
	/// all comes before the two matching flags and is passed through as it stands.
	/// </summary>
	public static string ReplaceOutsideStrings(string text, string find, string replacement, bool all, bool ignoreCase, bool wholeWord) => StringSearch.ReplaceText(text, find, replacement, all, ignoreCase, wholeWord);
	/// <summary>
	/// Both overloads search outside literals. The string overload hands !matchCase to StringSearch
	/// as ignoreCase and reorders the flags, so matchCase true means a case-sensitive search and
	/// wholeWord goes last.
	/// </summary>
	public static int FindWordPosition(string text, char value, int startIndex) => StringSearch.IndexOfOutsideLiterals(text, value, startIndex);
	public static int FindWordPosition(string text, string value, int startIndex, bool wholeWord, bool matchCase) => StringSearch.IndexOfOutsideLiterals(text, value, startIndex, !matchCase, wholeWord);
	public static int IndexOfWord(string text, string word, int startIndex, bool matchCase) => StringSearch.IndexOfWord(text, word, startIndex, matchCase);
	/// <summary>
	/// Calls LastIndexOfWord, so the match found is the last occurrence, not the first.
	/// </summary>
	public static int FindKeyword(string text, string word, int startIndex, bool matchCase) => StringSearch.LastIndexOfWord(text, word, startIndex, matchCase);
	/// <summary>
	/// Tests a match ending at endIndex through IsMatchEndingAt, not a match anywhere in the text.
	/// </summary>
	public static bool ContainsWholeWord(string text, int endIndex, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => StringSearch.IsMatchEndingAt(text, endIndex, value, skipWhitespace, ignoreCase, wholeWord);
	public static bool StartsWithWord(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => StringSearch.IsMatchAt(text, index, value, skipWhitespace, ignoreCase, wholeWord);
	public static bool StartsWithWord(string text, int index, char value, bool skipWhitespace) => StringSearch.IsMatchAt(text, index, value, skipWhitespace);
	/// <summary>
	/// Returns the next non-space character from index, which need not be the character at index.
	/// </summary>
	public static char GetCharAtIndex(string text, int index) => StringSearch.NextNonSpaceChar(text, index);
	public static char GetLastNonSpaceChar(string text, int index) => StringSearch.PreviousNonSpaceChar(text, index);
	public static string[] SplitToArray(string text, char separator, bool trim) => StringSearch.SplitOutside(text, separator, trim);
	public static string GetLeadingWhitespace(string text) => StringSearch.LeadingWhitespace(text);
	public static bool ContainsOnlyChars(string text, string chars) => StringSearch.ContainsOnlyChars(text, chars);
	/// <summary>
	/// count comes before text here, as in StringSearch.Repeat.
	/// </summary>
	public static string RepeatString(int count, string text) => StringSearch.Repeat(count, text);
	public static int CountChar(string text, char value) => StringSearch.CountChar(text, value);
}
