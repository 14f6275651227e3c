/*
 * Gives the converter's many call styles one set of text helpers. The global using lines make
 * BracketType and GroupingType the same type as BracketKind, ChangeToType, OperatorPrecedence and
 * FindParsingDirection the same as OperatorLevel, and Comments the same as CommentHelper, in every
 * file of the project. Each static class turns its calls into StringSearch (S here), TextUtil,
 * CollectionHelper or PythonCode calls, adapting arguments on the way: a char becomes a
 * one-character string, matchCase is negated into ignoreCase, or a wholeWord or dotted-name flag
 * is fixed. The only state is StringSearch.CurrentIndentation, reached through StringHelper, and
 * OutputFileEncoding's flag.
 */
global using BracketType = BracketKind;
global using GroupingType = BracketKind;
global using ChangeToType = OperatorLevel;
global using OperatorPrecedence = OperatorLevel;
global using FindParsingDirection = OperatorLevel;
global using Comments = CommentHelper;
using System;
using System.Collections.Generic;
using S = StringSearch;

// The other names of the text operations. Each member forwards to the one implementation in
// StringSearch (or CommentHelper, Numbers, CodeGenerator); the flags keep the order
// skipWhitespace, ignoreCase, wholeWord, and a leading "all" flag on the six-argument replaces.

internal static class TextOperations
{
	/// <summary>
	/// True when the text holds a character that is not in chars.
	/// </summary>
	public static bool ContainsOtherChars(string text, string chars) => !S.ContainsOnlyChars(text, chars);
	/// <summary>
	/// The char is turned into a string and ignoreCase is fixed to false, leaving only wholeWord to
	/// the caller; the string overload below makes the same call.
	/// </summary>
	public static int LastIndexOf(string text, char value, int startIndex, bool wholeWord) => S.LastIndexOfOutsideLiterals(text, value.ToString(), startIndex, false, wholeWord);
	public static int LastIndexOf(string text, string value, int startIndex, bool wholeWord) => S.LastIndexOfOutsideLiterals(text, value, startIndex, false, wholeWord);
	/// <summary>
	/// Calls WordBefore with index -1 and the dotted-name flag set, the same call
	/// WordSearch.DottedNameBefore makes with a caller's index.
	/// </summary>
	public static string LastDottedName(string text) => S.WordBefore(text, -1, true);
	public static string Trim(string text) => text.Trim();
}

internal static class StringHelper
{
	/// <summary>
	/// Passes the index straight to PythonCode.LineRelative.
	/// </summary>
	public static string LineRelative(int lineIndex) => PythonCode.LineRelative(lineIndex);
	public static int IndexOfChar(string text, char value) => text.IndexOf(value);
	public static bool StartsWithWord(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchAt(text, index, value, skipWhitespace, ignoreCase, wholeWord);
	public static bool IsStringLiteral(string text) => S.IsStringLiteral(text);
	/// <summary>
	/// A one-character literal, with or without the c suffix: "a" or "a"c.
	/// </summary>
	public static bool IsCharLiteral(string text) => S.IsCharLiteral(text) || S.IsCharLiteral(text.Trim() + "c");
	/// <summary>
	/// Tests for value ending at index through IsMatchEndingAt, not starting there; LineStartsWith
	/// is the form that tests a match starting at index.
	/// </summary>
	public static bool HasCharAt(string text, int index, char value, bool skipWhitespace) => S.IsMatchEndingAt(text, index, value, skipWhitespace);
	public static char CharAt(string text, int index) => S.CharAt(text, index);
	/// <summary>
	/// Makes the same call as CharAt above.
	/// </summary>
	public static char CharAtOrDefault(string text, int index) => S.CharAt(text, index);
	/// <summary>
	/// Both accessors go straight to S.CurrentIndentation, so a value set here is seen by every
	/// other user of StringSearch.
	/// </summary>
	public static string CurrentIndentation { get => S.CurrentIndentation; set => S.CurrentIndentation = value; }
	public static bool EndsWith(string text, int endIndex, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchEndingAt(text, endIndex, value, skipWhitespace, ignoreCase, wholeWord);
	/// <summary>
	/// Compares through CompareIgnoreCase, so "end" and "End" count as equal.
	/// </summary>
	public static bool EqualsKeyword(string text, string keyword) => S.CompareIgnoreCase(text, keyword);
	public static string GetIndentation(string text) => S.LeadingWhitespace(text);
	public static string GetLeadingWhiteSpace(string text) => S.LeadingWhitespace(text);
	public static int IndexOf(string text, char value, int startIndex) => S.IndexOfOutsideLiterals(text, value, startIndex);
	/// <summary>
	/// Unlike the three-argument overload above, this one turns the char into a string and lets the
	/// caller set ignoreCase and wholeWord.
	/// </summary>
	public static int IndexOf(string text, char value, int startIndex, bool ignoreCase, bool wholeWord) => S.IndexOfOutsideLiterals(text, value.ToString(), startIndex, ignoreCase, wholeWord);
	public static int IndexOf(string text, string value, int startIndex, bool ignoreCase, bool wholeWord) => S.IndexOfOutsideLiterals(text, value, startIndex, ignoreCase, wholeWord);
	/// <summary>
	/// Makes the same call as the string IndexOf overload above.
	/// </summary>
	public static int IndexOfOutsideStrings(string text, string value, int startIndex, bool ignoreCase, bool wholeWord) => S.IndexOfOutsideLiterals(text, value, startIndex, ignoreCase, wholeWord);
	public static int IndexOfWord(string text, string word, int startIndex, bool matchCase) => S.IndexOfWord(text, word, startIndex, matchCase);
	/// <summary>
	/// The spaces come from Repeat(count, " "); with count 4, "x" becomes "    x".
	/// </summary>
	public static string InsertSpacesAtBeginning(string text, int count) => S.Repeat(count, " ") + text;
	public static int LastIndexOf(string text, char value, int startIndex) => S.LastIndexOfOutsideLiterals(text, value, startIndex);
	public static int LastIndexOf(string text, char value, int startIndex, bool wholeWord) => S.LastIndexOfOutsideLiterals(text, value.ToString(), startIndex, false, wholeWord);
	public static int LastIndexOf(string text, string value, int startIndex, bool wholeWord) => S.LastIndexOfOutsideLiterals(text, value, startIndex, false, wholeWord);
	public static bool LineStartsWith(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchAt(text, index, value, skipWhitespace, ignoreCase, wholeWord);
	public static bool LineStartsWith(string text, int index, char value, bool skipWhitespace) => S.IsMatchAt(text, index, value, skipWhitespace);
	public static char NextNonSpaceChar(string text, int index) => S.NextNonSpaceChar(text, index);
	public static char PreviousNonSpaceChar(string text, int index) => S.PreviousNonSpaceChar(text, index);
	/// <summary>
	/// text is passed by reference, so the caller's variable holds the collapsed text afterwards.
	/// </summary>
	public static void RemovePossibleDoubleSpaces(ref string text) => S.CollapseSpaces(ref text);
	/// <summary>
	/// Takes ignoreCase directly, while ReplaceWord below takes matchCase and negates it; passing a
	/// matchCase value here reverses the case rule.
	/// </summary>
	public static string ReplaceAll(string text, string find, string replacement, bool ignoreCase, bool wholeWord) => S.ReplaceAll(text, find, replacement, ignoreCase, wholeWord);
	public static string ReplaceExcept(string text, string find, string replacement, bool all, bool ignoreCase, bool wholeWord) => S.ReplaceText(text, find, replacement, all, ignoreCase, wholeWord);
	/// <summary>
	/// matchCase as in IndexOfWord: the passes match VB keywords in any case ("base.New" finds "base.new")
	/// and their own lowercase tokens exactly ("base(" is not a user's "Base(").
	/// </summary>
	public static string ReplaceFirst(string text, string find, string replacement, bool all, bool matchCase, bool wholeWord) => S.ReplaceText(text, find, replacement, all, !matchCase, wholeWord);
	public static string ReplaceWord(string text, string find, string replacement, bool matchCase, bool wholeWord) => S.ReplaceAll(text, find, replacement, !matchCase, wholeWord);
	public static IEnumerable<string> SplitLines(string text) => S.SplitLines(text);
	public static string[] SplitOutsideBrackets(string text, char separator, bool trim) => S.SplitOutside(text, separator, trim);
	public static bool StartsWith(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchAt(text, index, value, skipWhitespace, ignoreCase, wholeWord);
	/// <summary>
	/// string.TrimEnd with no arguments removes every trailing whitespace character, tabs and line
	/// breaks included.
	/// </summary>
	public static string TrimTrailingWhitespace(string text) => text.TrimEnd();
	public static string ReplaceAt(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
	/// <summary>
	/// A plain ordinal IndexOf with no literal skipping; string.IndexOf throws
	/// ArgumentOutOfRangeException when startIndex is negative or past text.Length.
	/// </summary>
	public static int IndexOfIgnoreCase(string text, string value, int startIndex) => text.IndexOf(value, startIndex, StringComparison.OrdinalIgnoreCase);
	public static bool StartsWith(string text, string value) => S.StartsWith(text, value);
	public static bool EndsWith(string text, string value) => S.EndsWith(text, value);
	/// <summary>
	/// Makes the same call as IndexOfOutsideStrings above.
	/// </summary>
	public static int FindTypeName(string text, string typeName, int startIndex, bool ignoreCase, bool wholeWord) => S.IndexOfOutsideLiterals(text, typeName, startIndex, ignoreCase, wholeWord);
}

internal static class OrdinalSearch
{
	/// <summary>
	/// startIndex defaults to 0, so the two-argument form searches from the start.
	/// </summary>
	public static int IndexOf(string text, string value, int startIndex = 0) => TextUtil.IndexOfOrdinal(text, value, startIndex);
}

internal static class Helpers
{
	/// <summary>
	/// IsIdentifierChar is the same S.IsWordChar test that SyntaxScanner.FindTokens uses for word
	/// characters.
	/// </summary>
	public static bool IsIdentifierChar(char c) => S.IsWordChar(c);
	public static bool IsIdentifierStartChar(char c) => S.IsIdentifierStartChar(c);
	/// <summary>
	/// The five bracket finders all make the same MatchingBracket call, so whichever is called, the
	/// result depends only on text and index.
	/// </summary>
	public static int findClosingAngleBracket(string text, int index) => S.MatchingBracket(text, index);
	public static int findClosingParen(string text, int index) => S.MatchingBracket(text, index);
	public static int findMatchingCloseParen(string text, int index) => S.MatchingBracket(text, index);
	public static int findOpeningBracket(string text, int index) => S.MatchingBracket(text, index);
	public static int findOpeningParen(string text, int index) => S.MatchingBracket(text, index);
	/// <summary>
	/// getLastWord and getVariableName differ in direction and in the dotted-name flag: WordBefore
	/// with false here, WordAt with true below.
	/// </summary>
	public static string getLastWord(string text, int index) => S.WordBefore(text, index, false);
	public static string getTrailingNonSpaceChars(string text, int index) => S.NonSpaceRunAt(text, index);
	public static string getVariableName(string text, int index) => S.WordAt(text, index, true);
	public static bool isInsideBrackets(string text, int index, BracketKind kind) => S.IsInside(text, index, kind);
	public static string sGetJustParamList(string text, int open, int close) => S.BracketContents(text, open, close);
	public static string sGetParamListAt(string text, int open) => S.BracketContents(text, open);
	/// <summary>
	/// Passes true for the flag that WordSearch.IsIdentifier and RegExForOther pass as false;
	/// Lexer.IsIdentifier and Statements.IsTypicalVar also pass true.
	/// </summary>
	public static bool variableNameIsValid(string text) => S.IsIdentifier(text, true);
}

internal static class StringUtils
{
	public static bool EndsWith(string text, char value) => S.EndsWith(text, value);
	public static bool EndsWith(string text, string value) => S.EndsWith(text, value);
	public static int IndexOf(string text, string value, int startIndex = 0) => TextUtil.IndexOfOrdinal(text, value, startIndex);
	/// <summary>
	/// Starts at 0 with matchCase true, so the search is case-sensitive from the start of text.
	/// </summary>
	public static int IndexOfWholeWord(string text, string word) => S.IndexOfWord(text, word, 0, true);
	public static int LastIndexOf(string text, string value, int startIndex) => S.LastIndexOf(text, value, startIndex);
	public static string RemoveWhitespace(string text) => S.RemoveWhitespace(text);
	/// <summary>
	/// This overload takes a char; Strings.ReplaceCharAt and Replace.SetCharAt also accept a
	/// string.
	/// </summary>
	public static string ReplaceCharAt(string text, int index, char replacement) => S.ReplaceCharAt(text, index, replacement);
	public static string ReplaceRange(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
	public static bool StartsWith(string text, string value) => S.StartsWith(text, value);
	public static bool StartsWith(string text, char value) => S.StartsWith(text, value);
}

internal static class StringTools
{
	/// <summary>
	/// The char becomes a one-character string before the Contains call.
	/// </summary>
	public static bool Contains(string text, char value) => S.Contains(text, value.ToString());
	public static bool EndsWith(string text, string value) => S.EndsWith(text, value);
	/// <summary>
	/// The value ending at or before index (the operand before an operator).
	/// </summary>
	public static int IndexOf(string text, string value, int index) => S.LastIndexOf(text, value, index);
	/// <summary>
	/// The start is index + 1 capped at text.Length. In "abcab", index 2 starts at 3, and index 4
	/// or more starts at 5, the length, so the start never passes the end.
	/// </summary>
	public static int IndexOfPostIndex(string text, string value, int index) => TextUtil.IndexOfOrdinal(text, value, Math.Min(index + 1, text.Length));
	public static string Replace(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
}

internal static class Parser
{
	public static char GetNextNonSpaceChar(string text, int index) => S.NextNonSpaceChar(text, index);
	public static string GetOnlyIndentSpaces(string text) => S.LeadingWhitespace(text);
	public static char GetPriorNonSpaceChar(string text, int index) => S.PreviousNonSpaceChar(text, index);
	public static int IndexOfFunction(string text, string value, int startIndex) => S.IndexOfOutsideLiterals(text, value, startIndex);
	public static int IndexOfFunction(string text, char value, int startIndex) => S.IndexOfOutsideLiterals(text, value, startIndex);
	public static int IndexOfFunction(string text, string value, int startIndex, bool ignoreCase, bool wholeWord) => S.IndexOfOutsideLiterals(text, value, startIndex, ignoreCase, wholeWord);
	/// <summary>
	/// Same call as StringHelper.IndexOfWord, where matchCase true means case-sensitive.
	/// </summary>
	public static int IndexOfMethod(string text, string word, int startIndex, bool matchCase) => S.IndexOfWord(text, word, startIndex, matchCase);
	/// <summary>
	/// IndexOutsideComment takes no start index.
	/// </summary>
	public static int IndexOfTextNotInsideComments(string text, string value) => S.IndexOutsideComment(text, value);
	public static bool IsFunction(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchAt(text, index, value, skipWhitespace, ignoreCase, wholeWord);
	/// <summary>
	/// IsFunction tests a match starting at index, IsFunctionBefore one ending at endIndex.
	/// </summary>
	public static bool IsFunctionBefore(string text, int endIndex, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchEndingAt(text, endIndex, value, skipWhitespace, ignoreCase, wholeWord);
	/// <summary>
	/// True when index lies in a string literal, so a '(' there is literal text, not an index.
	/// </summary>
	public static bool IsStringConcatenation(string text, int index) => S.IsInsideLiteral(text, index);
	public static bool IsStringLiteral(string text) => S.IsStringLiteral(text);
	public static string ReplaceKeyword(string text, string find, string replacement, bool ignoreCase, bool wholeWord) => S.ReplaceAll(text, find, replacement, ignoreCase, wholeWord);
	public static string ReplaceText(string text, string find, string replacement, bool all, bool ignoreCase, bool wholeWord) => S.ReplaceText(text, find, replacement, all, ignoreCase, wholeWord);
	public static string[] SplitAndPreserveGroupings(string text, char separator, bool trim) => S.SplitOutside(text, separator, trim);
}

internal static class Strings
{
	public static int IndexOf(string text, string value, int startIndex = 0) => TextUtil.IndexOfOrdinal(text, value, startIndex);
	public static int LastIndexOf(string text, string value, int startIndex) => S.LastIndexOf(text, value, startIndex);
	public static string RemoveSpaces(string text) => S.RemoveWhitespace(text);
	public static string ReplaceAt(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
	/// <summary>
	/// Takes the replacement as a string, unlike StringUtils.ReplaceCharAt.
	/// </summary>
	public static string ReplaceCharAt(string text, int index, string replacement) => S.ReplaceCharAt(text, index, replacement);
	public static bool StartsWith(string text, string value) => S.StartsWith(text, value);
	public static bool StartsWith(string text, char value) => S.StartsWith(text, value);
}

internal static class JavaCharIterator
{
	public static char CharAt(string text, int index) => S.CharAt(text, index);
	public static string Indentation(string text) => S.LeadingWhitespace(text);
	public static int IndexOf(string text, string value, int startIndex, bool ignoreCase, bool wholeWord) => S.IndexOfOutsideLiterals(text, value, startIndex, ignoreCase, wholeWord);
	public static int IndexOfWord(string text, string word, int startIndex, bool matchCase) => S.IndexOfWord(text, word, startIndex, matchCase);
	/// <summary>
	/// Tests a whole string literal through IsStringLiteral, not a single quote character.
	/// </summary>
	public static bool IsDoubleQuote(string text) => S.IsStringLiteral(text);
	public static bool IsSingleCharLiteral(string text) => S.IsCharLiteral(text);
	public static bool IsWithinStringOrComment(string text, int index) => S.IsWithinLiteralOrComment(text, index);
	public static void RemoveExtraSpaces(ref string text) => S.CollapseSpaces(ref text);
	public static string Replace(string text, string find, string replacement, bool all, bool ignoreCase, bool wholeWord) => S.ReplaceText(text, find, replacement, all, ignoreCase, wholeWord);
	public static string[] Split(string text, char separator, bool trim) => S.SplitOutside(text, separator, trim);
	/// <summary>
	/// Both StartsAt overloads test a match ending at endIndex through IsMatchEndingAt;
	/// StartsAtWord is the form that tests a match beginning at index.
	/// </summary>
	public static bool StartsAt(string text, int endIndex, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchEndingAt(text, endIndex, value, skipWhitespace, ignoreCase, wholeWord);
	public static bool StartsAt(string text, int endIndex, char value, bool skipWhitespace) => S.IsMatchEndingAt(text, endIndex, value, skipWhitespace);
	public static bool StartsAtWord(string text, int index, string value, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchAt(text, index, value, skipWhitespace, ignoreCase, wholeWord);
}

internal static class Parentheses
{
	public static int FindClosingParenthesis(string text, int index) => S.MatchingBracket(text, index);
	/// <summary>
	/// Both overloads and WithoutBeginningAndEnding call BracketContents; the two-argument form
	/// gives only the opening index.
	/// </summary>
	public static string GetContentsOfOuterParentheses(string text, int open, int close) => S.BracketContents(text, open, close);
	public static string GetContentsOfOuterParentheses(string text, int open) => S.BracketContents(text, open);
	public static int IndexOfClosing(string text, int index) => S.MatchingBracket(text, index);
	public static bool IsInsideGrouping(string text, int index, BracketKind kind) => S.IsInside(text, index, kind);
	public static string WithoutBeginningAndEnding(string text, int open, int close) => S.BracketContents(text, open, close);
}

internal static class WordSearch
{
	/// <summary>
	/// Each pair differs only in the dotted-name flag: WordAt and WordBefore pass false, the Dotted
	/// forms pass true.
	/// </summary>
	public static string WordAt(string text, int index) => S.WordAt(text, index, false);
	public static bool IsIdentifier(string text) => S.IsIdentifier(text, false);
	public static string WordBefore(string text, int index) => S.WordBefore(text, index, false);
	public static string DottedNameBefore(string text, int index) => S.WordBefore(text, index, true);
	public static string DottedNameAt(string text, int index) => S.WordAt(text, index, true);
}

internal static class CommentMarkers
{
	public static string SourceMarker => CommentHelper.SourceMarker;
	public static string CommentMarker => CommentHelper.CommentMarker;
	/// <summary>
	/// CommentPrefix returns CommentMarker, the same value as the property above.
	/// </summary>
	public static string CommentPrefix => CommentHelper.CommentMarker;
	/// <summary>
	/// line is changed in place through ref and comment comes back as an out value; the source and
	/// comment markers are always passed in that order.
	/// </summary>
	public static void SplitComment(ref string line, out string comment) => CommentHelper.SplitComment(ref line, out comment, CommentHelper.SourceMarker, CommentHelper.CommentMarker);
}

internal static class CommentHelpers
{
	public static string FormComment(string line) => CommentHelper.CommentOut(line);
}

internal static class StringHelper_Object
{
	/// <summary>
	/// The result of ExpressionBoundary is returned through the out parameter; backward picks the
	/// direction as passed.
	/// </summary>
	public static void BoundaryOfContaining(string text, int index, bool backward, out int boundary) => boundary = S.ExpressionBoundary(text, index, backward);
	/// <summary>
	/// FollowsOperator gives ExpressionAfter and PrecedesOperator gives ExpressionBefore, each with
	/// the caller's OperatorLevel; OperandFinder makes the same two calls.
	/// </summary>
	public static string FollowsOperator(string text, int index, OperatorLevel level) => S.ExpressionAfter(text, index, level);
	public static int NextLine(List<string> lines, int start) => S.NextLineIndex(lines, start, true);
	public static string NormalizeOperand(string text) => S.StripOuterParentheses(text);
	public static string PrecedesOperator(string text, int index, OperatorLevel level) => S.ExpressionBefore(text, index, level);

	/// <summary>
	/// The operand without the operator characters before and after it, or "" when it has none.
	/// </summary>
	public static string PreceedsAndFollowsOperator(string operand)
	{
		// Only the ends are trimmed of operator characters: " ==x " gives "x" and "-(a)" gives
		// "(a)". "x" and "a+b" come back unchanged in length and so give "". A text of operators
		// only, such as "+-", also gives "".
		string text = operand.Trim(), inner = text.Trim("=<>!+-*/\\^&%|~".ToCharArray()).Trim();
		return inner.Length == text.Length ? "" : inner;
	}

	/// <summary>
	/// True only when the bracket at 0 is matched by the last character, as MatchingBracket reports
	/// it. "(a+b)" passes, but "(a)+(b)" does not, since its first '(' is matched at 2. A length of
	/// 1 fails before any lookup.
	/// </summary>
	public static bool StartsEndsWithCurlyOrParen(string text) => text.Length > 1 && (text[0] == '(' || text[0] == '{') && S.MatchingBracket(text, 0) == text.Length - 1;
}

internal static partial class LineHelpers
{
	/// <summary>
	/// Passes false for the flag that Statements.GetNextCodeLineIndex calls skipComments, where
	/// StringHelper_Object.NextLine passes true.
	/// </summary>
	public static int NextNonBlankLineIndex(List<string> lines, int start) => S.NextLineIndex(lines, start, false);
}

internal static class TextHelper
{
	public static bool EndsWith(string text, string value) => S.EndsWith(text, value);
	public static string ReplaceRange(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
	public static int IndexOfFrom(string text, string value, int startIndex) => TextUtil.IndexOfOrdinal(text, value, startIndex);
	public static int LastIndexOfFrom(string text, string value, int startIndex) => S.LastIndexOf(text, value, startIndex);
	public static bool Contains(string text, string value) => S.Contains(text, value);
	public static bool EndsWith(string text, char value) => S.EndsWith(text, value);
	public static int IndexOf(string text, string value) => TextUtil.IndexOfOrdinal(text, value);
	/// <summary>
	/// matchCase is fixed to true.
	/// </summary>
	public static int LastIndexOfWord(string text, string word, int startIndex) => S.LastIndexOfWord(text, word, startIndex, true);
	public static string ReplaceAt(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
	public static bool StartsWith(string text, string value) => S.StartsWith(text, value);
}

internal static class Replace
{
	public static bool EndsWithChar(string text, char value) => S.EndsWith(text, value);
	public static int IndexOfText(string text, string value, int startIndex) => TextUtil.IndexOfOrdinal(text, value, startIndex);
	/// <summary>
	/// The search runs through LastIndexOf rather than a forward search.
	/// </summary>
	public static int IndexOfVariable(string text, string variable, int index) => S.LastIndexOf(text, variable, index);
	public static string SetCharAt(string text, int index, char replacement) => S.ReplaceCharAt(text, index, replacement);
	public static string SetCharAt(string text, int index, string replacement) => S.ReplaceCharAt(text, index, replacement);
	public static bool StartsWithText(string text, string value) => S.StartsWith(text, value);
	/// <summary>
	/// Takes a start, length and replacement and replaces that range.
	/// </summary>
	public static string StringAtIndex(string text, int start, int length, string replacement) => S.ReplaceRange(text, start, length, replacement);
}

internal static class OperandFinder
{
	public static string LeftOperand(string text, int index, OperatorLevel level) => S.ExpressionBefore(text, index, level);
	public static string RightOperand(string text, int index, OperatorLevel level) => S.ExpressionAfter(text, index, level);
	/// <summary>
	/// True when the operand is more than one term.
	/// </summary>
	public static bool NeedsParentheses(string operand) => S.TermEnd(operand.Trim(), 0) < operand.Trim().Length;
}

internal static class NumberLiteral
{
	public static bool IsNumber(string text) => Numbers.IsNumeric(text);
	public static bool StartsAsNonNumberLiteral(string text) => Numbers.StartsAsNonNumberLiteral(text);
}

internal static class IndexOf
{
	/// <summary>
	/// CloseBracket and CloseParen make the same MatchingBracket call.
	/// </summary>
	public static int CloseBracket(string text, int index) => S.MatchingBracket(text, index);
	public static int CloseParen(string text, int index) => S.MatchingBracket(text, index);
	public static int NestingLevel(string text, int index) => S.NestingLevel(text, index);
}

internal static class BracketHelper
{
	public static int FindMatchingCloseBracket(string text, int index) => S.MatchingBracket(text, index);
	public static int FindClosingBracket(string text, int index) => S.MatchingBracket(text, index);
	/// <summary>
	/// The only bracket helper that takes a BracketKind, which it passes to EnclosingBracket.
	/// </summary>
	public static int FindEnclosingBracket(string text, int index, BracketKind kind) => S.EnclosingBracket(text, index, kind);
	public static int FindOpeningBracket(string text, int index) => S.MatchingBracket(text, index);
	public static string GetBracketContents(string text, int open, int close) => S.BracketContents(text, open, close);
	public static string GetBracketContents(string text, int open) => S.BracketContents(text, open);
	public static string GetBracketContentsAt(string text, int open) => S.BracketContents(text, open);
}

internal static partial class Statements
{
	public static int GetNextCodeLineIndex(List<string> lines, int start, bool skipComments) => S.NextLineIndex(lines, start, skipComments);
	public static string GetVarOrInstantiationOrFunctionEnd(string text, int index, OperatorLevel level) => S.ExpressionBefore(text, index, level);
	/// <summary>
	/// The text is trimmed first, so a name with surrounding spaces still counts; the dotted-name
	/// flag is true.
	/// </summary>
	public static bool IsTypicalVar(string text) => S.IsIdentifier(text.Trim(), true);
	/// <summary>
	/// The same call as StringHelper_Object.NormalizeOperand.
	/// </summary>
	public static string OnlyUseParenthesesInGroupings(string text) => S.StripOuterParentheses(text);
}

internal static class TempNames
{
	/// <summary>
	/// A const can only be assigned a compile-time constant, so CodeGenerator.IifVariableName must
	/// be one.
	/// </summary>
	public const string IIF_VARIABLE = CodeGenerator.IifVariableName;
}

internal static class PythonText
{
	/// <summary>
	/// Indent is read from CodeGenerator on each access, while TempVariableName is a constant.
	/// </summary>
	public static string Indent => CodeGenerator.Indent;
	public const string TempVariableName = CodeGenerator.TempVariableName;
}

internal static class WordHelper
{
	public static string GetLastWord(string text, int index) => S.WordBefore(text, index, false);
	public static string GetWordAt(string text, int index) => S.WordAt(text, index, false);
	public static string GetWordBefore(string text, int index) => S.WordBefore(text, index, false);
}

internal class RegExForOther
{
	/// <summary>
	/// One shared instance; the class has no fields, so every caller gets the same stateless
	/// matcher.
	/// </summary>
	public static readonly RegExForOther Instance = new RegExForOther();
	public bool RegExIsIdentifierMatch(string text) => S.IsIdentifier(text, false);
}

internal static class Words
{
	/// <summary>
	/// Passes index - 1, so with index 10, ExpressionAfter starts from 9; OperatorLevel.None is
	/// fixed.
	/// </summary>
	public static string GetRemainingContentAfterFunctionEnd(string text, int index) => S.ExpressionAfter(text, index - 1, OperatorLevel.None);
	public static bool IsWordStart(string text, int index) => S.IsWordStart(text, index);
}

internal static class ListHelper
{
	/// <summary>
	/// copyItem is handed to CollectionHelper.Clone unchanged.
	/// </summary>
	public static List<string> Clone(List<string> list, Func<string, string> copyItem) => CollectionHelper.Clone(list, copyItem);
}

internal static class Lexer
{
	public static char CharAt(string text, int index) => S.CharAt(text, index);
	public static bool IsIdentifier(string text) => S.IsIdentifier(text, true);
}

/// <summary>
/// WriteByteOrderMark is a static field, false until set, and holds one value for the whole
/// process.
/// </summary>
internal static class OutputFileEncoding
{
	/// <summary>
	/// Whether written files start with a UTF-8 byte order mark.
	/// </summary>
	public static bool WriteByteOrderMark;
}

internal static class StringMethods
{
	public static bool StartsWith(string text, string value) => S.StartsWith(text, value);
}

internal static class StringUtilities
{
	public static int IndexOfOutsideStrings(string text, char value, int startIndex) => S.IndexOfOutsideLiterals(text, value, startIndex);
	public static int LastIndexOfOutsideStrings(string text, char value, int startIndex) => S.LastIndexOfOutsideLiterals(text, value, startIndex);
	public static char NextNonSpaceChar(string text, int index) => S.NextNonSpaceChar(text, index);
	/// <summary>
	/// When find matches at 0, the first find.Length characters are replaced: "Dim x" with find
	/// "Dim" and replacement "var" gives "var x", and with ignoreCase true, "dim x" gives the same.
	/// Otherwise text is returned as it is.
	/// </summary>
	public static string ReplaceStart(string text, string find, string replacement, bool skipWhitespace, bool ignoreCase, bool wholeWord) => S.IsMatchAt(text, 0, find, skipWhitespace, ignoreCase, wholeWord) ? replacement + text.Substring(find.Length) : text;
}
