/*
 * Scans one line character by character and records start and length spans for keywords, known
 * types, names after an import keyword and a leading VB '#' directive. A double quote flips a
 * literal flag, so nothing between two quotes is matched. All state lives in locals, and each call
 * returns four new lists. The comparison follows the language: VB words match in any case, Python
 * words only exactly.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A position in the scanned line: Start is the zero-based offset of the first character and Length
/// the number of characters.
/// </summary>
internal struct TokenSpan
{
	public readonly int Start;
	public readonly int Length;

	public TokenSpan(int start, int length)
	{
		Start = start;
		Length = length;
	}
}

/// <summary>
/// Finds the words of one line that the syntax colouring paints: keywords, known types, the
/// module names after an import and the preprocessor directive that starts a line. Words inside
/// string literals are skipped.
/// </summary>
internal static class SyntaxScanner
{
	/// <summary>
	/// The VB set compares ignoring case while the Python set is case-sensitive. The Python set
	/// also lists "self", so it is painted like a keyword.
	/// </summary>
	public static readonly HashSet<string> VBKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "AddHandler", "AddressOf", "And", "AndAlso", "As", "ByRef", "ByVal", "Call", "Case", "Catch", "Class", "Const", "Continue", "Declare", "Default", "Delegate", "Dim", "DirectCast", "Do", "Each", "Else", "ElseIf", "End", "Enum", "Erase", "Error", "Event", "Exit", "False", "Finally", "For", "Friend", "Function", "Get", "GetType", "Global", "GoTo", "Handles", "If", "Implements", "Imports", "In", "Inherits", "Interface", "Is", "IsNot", "Let", "Lib", "Like", "Loop", "Me", "Mod", "Module", "MustInherit", "MustOverride", "MyBase", "MyClass", "Namespace", "Narrowing", "New", "Next", "Not", "Nothing", "NotInheritable", "NotOverridable", "Of", "On", "Operator", "Option", "Optional", "Or", "OrElse", "Overloads", "Overridable", "Overrides", "ParamArray", "Partial", "Private", "Property", "Protected", "Public", "RaiseEvent", "ReadOnly", "ReDim", "RemoveHandler", "Resume", "Return", "Select", "Set", "Shadows", "Shared", "Static", "Step", "Stop", "Structure", "Sub", "SyncLock", "Then", "Throw", "To", "True", "Try", "TryCast", "TypeOf", "Until", "Using", "When", "While", "Widening", "With", "WithEvents", "WriteOnly", "Xor", "Yield" };
	public static readonly HashSet<string> PythonKeywords = new HashSet<string>(StringComparer.Ordinal) { "False", "None", "True", "and", "as", "assert", "async", "await", "break", "class", "continue", "def", "del", "elif", "else", "except", "finally", "for", "from", "global", "if", "import", "in", "is", "lambda", "match", "case", "nonlocal", "not", "or", "pass", "raise", "return", "try", "while", "with", "yield", "self" };
	public static readonly List<string> VBTypes = new List<string> { "Boolean", "Byte", "Char", "Date", "Decimal", "Double", "Integer", "Long", "Object", "SByte", "Short", "Single", "String", "UInteger", "ULong", "UShort" };
	public static readonly List<string> PythonTypes = new List<string> { "bool", "bytes", "dict", "float", "int", "list", "object", "set", "str", "tuple" };

	public static void FindTokens(HashSet<string> keywords, string line, CodeLanguage language, List<string> knownTypes, out List<TokenSpan> keywordSpans, out List<TokenSpan> typeSpans, out List<TokenSpan> includeSpans, out List<TokenSpan> preprocessorSpans)
	{
		keywordSpans = new List<TokenSpan>();
		typeSpans = new List<TokenSpan>();
		includeSpans = new List<TokenSpan>();
		preprocessorSpans = new List<TokenSpan>();
		StringComparison comparison = language == CodeLanguage.VBCode ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
		bool inLiteral = false;
		bool afterImport = false;
		bool firstWord = true;
		for (int pos = 0; pos < line.Length; pos++)
		{
			char c = line[pos];
			// A VB doubled quote inside a literal flips the flag twice, so "a""b" stays one
			// literal until its last quote.
			if (c == '"')
			{
				inLiteral = !inLiteral;
				continue;
			}
			if (inLiteral || !(StringSearch.IsWordChar(c) || (c == '#' && firstWord && language == CodeLanguage.VBCode)))
				continue;
			int start = pos;
			// After an import keyword, dots count as word characters, so
			// "System.Collections.Generic" becomes one include span.
			while (pos + 1 < line.Length && (StringSearch.IsWordChar(line[pos + 1]) || (afterImport && line[pos + 1] == '.')))
				pos++;
			string word = line.Substring(start, pos - start + 1);
			if (word[0] == '#')
			{
				while (pos + 1 < line.Length && StringSearch.IsWordChar(line[pos + 1]))
					pos++;
				preprocessorSpans.Add(new TokenSpan(start, pos - start + 1));
			}
			else if (afterImport && !keywords.Contains(word))
				includeSpans.Add(new TokenSpan(start, word.Length));
			else if (keywords.Contains(word))
			{
				keywordSpans.Add(new TokenSpan(start, word.Length));
				// Any keyword resets the import state. In "from os import path", both from and
				// import set it, so os and path each become include spans.
				afterImport = word.Equals("Imports", comparison) || word.Equals("import", comparison) || word.Equals("from", comparison);
			}
			else if (knownTypes.Exists(type => type.Equals(word, comparison)))
				typeSpans.Add(new TokenSpan(start, word.Length));
			// Set after the first token, so a '#' later in the line is skipped; leading spaces do
			// not count, and "   #If" still gives a directive span.
			firstWord = false;
		}
	}
}
