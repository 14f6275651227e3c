using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Comment markers and comment handling. The cleanup pass turns each source comment marker "'"
/// into CommentMarker, which the later passes read; only the first "'" of a line is replaced, so
/// a documentation comment "'''" comes out as DocCommentMarker.
/// </summary>
internal static class CommentHelper
{
	public const string SourceMarker = "'";
	public const string CommentMarker = "//";
	public const string DocCommentMarker = CommentMarker + "''";

	/// <summary>
	/// The comment marker of the text between the cleanup pass and the main pass, for comment lines
	/// written into it (InstanceFields); the main pass turns them into Python comments.
	/// </summary>
	public const string LinePrefix = CommentMarker;

	/// <summary>
	/// The line as a comment with the marker at column 0, the code keeping its indentation after it.
	/// </summary>
	public static string CommentOut(string line) => CommentMarker + line;

	public static void ExtractInlineComment(ref string line, out string comment) => SplitComment(ref line, out comment, CommentMarker);

	/// <summary>
	/// Moves the text after the first marker found outside literals into comment (without the
	/// marker), leaving the code before it, trimmed at the end, in line.
	/// </summary>
	public static void SplitComment(ref string line, out string comment, params string[] markers)
	{
		string text = line;
		int start = markers.Select(marker => StringSearch.IndexOfOutsideLiterals(text, marker, 0)).Where(index => index > -1).DefaultIfEmpty(-1).Min();
		comment = "";
		if (start < 0)
			return;
		string found = markers.First(marker => string.CompareOrdinal(text, start, marker, 0, marker.Length) == 0);
		comment = line.Substring(start + found.Length);
		line = line.Substring(0, start).TrimEnd();
	}
}

/// <summary>
/// Numeric literal tests and arithmetic on literal text.
/// </summary>
internal static class Numbers
{
	/// <summary>
	/// A numeric literal: optional sign, decimal digits with an optional fraction and exponent, or
	/// a hex, octal or binary literal ("0x", "&amp;H", "&amp;O", "&amp;B"), with up to two type
	/// suffix characters. type is the literal's type: Int or Long for whole numbers (Long when
	/// marked so or too large), else Float, Decimal or Double by the suffix.
	/// </summary>
	public static bool IsNumeric(string text, out BuiltInType type)
	{
		type = BuiltInType.None;
		string literal = text.Trim();
		int pos = literal.Length > 0 && (literal[0] == '-' || literal[0] == '+') ? 1 : 0;
		bool hex = literal.Length > pos + 2 && (literal[pos] == '0' && char.ToLower(literal[pos + 1]) == 'x' || literal[pos] == '&' && "hob".IndexOf(char.ToLower(literal[pos + 1])) > -1), whole;
		string s = literal.TrimEnd((hex ? "LSIUlsiu%&" : "FRDILSUfrdilsu@!#%&").ToCharArray()), suffix = literal.Substring(s.Length).ToUpperInvariant();
		if (suffix.Length > 2 || s.Length <= pos)
			return false;
		if (hex)
		{
			if (!s.Substring(pos + 2).All(Uri.IsHexDigit))
				return false;
			whole = true;
		}
		else if (double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out _) && char.IsDigit(s[s.Length - 1]))
			whole = s.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
		else
			return false;
		if (suffix == "F" || suffix == "!")
			type = BuiltInType.Float;
		else if (suffix == "D" || suffix == "@")
			type = BuiltInType.Decimal;
		else if (suffix == "R" || suffix == "#" || !whole)
			type = BuiltInType.Double;
		else
			type = suffix.Contains("L") || suffix == "&" || !hex && !int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _) ? BuiltInType.Long : BuiltInType.Int;
		return true;
	}

	public static bool IsNumeric(string text) => IsNumeric(text, out _);

	public static int ToInt(string text) => int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;

	public static string GetNextIntegral(string text) => Step(text, 1);

	public static string GetPriorIntegral(string text) => Step(text, -1);

	/// <summary>
	/// An integer literal moved by one, or the expression with "+ 1" / "- 1" added.
	/// </summary>
	private static string Step(string text, int by) => long.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long value) ? (value + by).ToString(CultureInfo.InvariantCulture) : text.Trim() + (by > 0 ? " + 1" : " - 1");

	/// <summary>
	/// Length of the "0x" literal that starts the text.
	/// </summary>
	public static int HexLiteralLength(string text) => text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? 2 + text.Skip(2).TakeWhile(Uri.IsHexDigit).Count() : 0;

	/// <summary>
	/// Rewrites octal literals ("&amp;O17") outside string literals as decimal numbers.
	/// </summary>
	public static void ConvertOctalLiterals(ref string line)
	{
		for (int pos = StringSearch.IndexOfOutsideLiterals(line, "&O", 0, true, false); pos > -1; pos = StringSearch.IndexOfOutsideLiterals(line, "&O", pos + 1, true, false))
		{
			string digits = new string(line.Skip(pos + 2).TakeWhile(c => c >= '0' && c <= '7').ToArray());
			if (digits.Length > 0)
				line = StringSearch.ReplaceRange(line, pos, 2 + digits.Length, Convert.ToInt64(digits, 8).ToString(CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// True for text that begins as a literal other than a number: a string, char or date literal.
	/// </summary>
	public static bool StartsAsNonNumberLiteral(string text)
	{
		text = text.TrimStart();
		return text.Length > 0 && (text[0] == '"' || text[0] == '#');
	}
}

/// <summary>
/// Indentation and the names of the variables and methods that the conversion generates.
/// </summary>
internal static class CodeGenerator
{
	/// <summary>
	/// Conditional compilation: each branch of an #If converts from the state the #If started
	/// with, and after #End If the state of the last branch goes on.
	/// </summary>
	public static void HandleDirective(string directive, List<string> lines, int lineIndex, Stack<PythonConversion.ConversionData> dataStack, ref PythonConversion.ConversionData data, Stack<TypeContext> typeStack)
	{
		if (StringSearch.IsMatchAt(directive, 0, "#If", false, true, true))
		{
			dataStack.Push(data.Clone);
			typeStack.Push(TypeContext.Instance.Clone);
		}
		else if (dataStack.Count > 0 && (StringSearch.IsMatchAt(directive, 0, "#Else", false, true, true) || StringSearch.IsMatchAt(directive, 0, "#ElseIf", false, true, true)))
		{
			data = dataStack.Peek().Clone;
			TypeContext.Instance = typeStack.Peek().Clone;
		}
		else if (dataStack.Count > 0 && StringSearch.IsMatchAt(directive, 0, "#End If", false, true, true))
		{
			dataStack.Pop();
			typeStack.Pop();
		}
	}

	public static string Indent => StringSearch.IndentUnit;
	public const string SelectVariableName = "select_value";
	public const string InitializeFieldsMethod = "_initialize_instance_fields";
	public const string TempVariableName = "temp_var";
	public const string IifVariableName = "iif_value";
}

/// <summary>
/// Operand and member-access tests of the post-processing pass.
/// </summary>
internal static class ExtractedMethodsReceiverAssignmentInfo
{
	private static readonly HashSet<string> TypeNames = new HashSet<string> { "int", "float", "str", "bool", "list", "dict", "set", "tuple", "object", "bytes", "complex", "type" };

	public static bool IsIdentifier(string text) => StringSearch.IsIdentifier(text, false);

	public static bool IsTypeName(string text) => TypeNames.Contains(text.Trim());

	/// <summary>
	/// Splits "prefix.member suffix" at the first '.' outside brackets and literals; false when
	/// there is none, or when a call (noCalls) or an index (noIndexers) follows the member.
	/// </summary>
	public static bool MemberAccessExists(string text, out string prefix, out string memberName, out string suffix, bool noCalls, bool noIndexers)
	{
		text = text.Trim();
		int dot = -1;
		for (int pos = StringSearch.IndexOfOutsideLiterals(text, '.', 0); pos > -1 && dot < 0; pos = StringSearch.IndexOfOutsideLiterals(text, '.', pos + 1))
		{
			string before = pos > 0 ? StringSearch.WordBefore(text, pos - 1, false) : "";
			if (StringSearch.NestingLevel(text, pos) == 0 && !(before.Length > 0 && before.All(char.IsDigit)))
				dot = pos;
		}
		prefix = dot < 0 ? text : text.Substring(0, dot);
		memberName = dot < 0 ? "" : StringSearch.WordAt(text, dot + 1, false);
		suffix = dot < 0 ? "" : text.Substring(dot + 1 + memberName.Length).Trim();
		return dot > -1 && !(noCalls && suffix.StartsWith("(")) && !(noIndexers && suffix.StartsWith("["));
	}
}

/// <summary>
/// Operator tests of the statement converter.
/// </summary>
internal static class Operators
{
	private static readonly HashSet<string> ConditionKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "If", "ElseIf", "elif", "While", "Until", "Case", "Return", "Do", "Loop", "When", "Select", "Yield" };

	/// <summary>
	/// True when the member at memberIndex (with any argument list) is assigned at statement
	/// level: sourceVar gets the receiver before its '.', assignVal the assigned value.
	/// </summary>
	public static bool IsAssignmentOperator(string line, string member, int memberIndex, out string sourceVar, out string assignVal)
	{
		sourceVar = assignVal = "";
		int pos = memberIndex + member.Length;
		while (pos < line.Length && line[pos] == ' ')
			pos++;
		if (pos < line.Length && line[pos] == '(')
		{
			pos = StringSearch.MatchingBracket(line, pos) + 1;
			if (pos == 0)
				return false;
		}
		while (pos < line.Length && line[pos] == ' ')
			pos++;
		if (pos >= line.Length || line[pos] != '=' || StringSearch.CharAt(line, pos + 1) == '=')
			return false;
		string receiver = StringSearch.ExpressionBefore(line, memberIndex - 1, OperatorLevel.None);
		if (line.Substring(0, Math.Max(StringSearch.LastIndexOf(line, receiver, memberIndex - 1), 0)).Trim().Length > 0)
			return false;
		sourceVar = receiver;
		assignVal = line.Substring(pos + 1).Trim();
		return true;
	}

	/// <summary>
	/// True when the '=' at index compares: it is no part of another operator (nor of a lambda's
	/// "=>"), and it is not the statement's first '=' outside brackets unless the statement starts
	/// with a condition keyword. A '=' written without spaces after a name is a Python keyword
	/// argument put in by the member conversion ("print(x, end=\"\")"): the cleanup pass spaces
	/// VB's operators.
	/// </summary>
	public static bool IsComparisonEquals(string line, int index, int firstEqual)
	{
		if (index <= 0 || index >= line.Length || "=!<>:+-*/\\^&|%".IndexOf(line[index - 1]) > -1 || "=>".IndexOf(StringSearch.CharAt(line, index + 1)) > -1)
			return false;
		if (char.IsLetterOrDigit(line[index - 1]) && index + 1 < line.Length && line[index + 1] != ' ' && Regex.IsMatch(line.Substring(0, index), @"[(,]\s*[A-Za-z_]\w*$"))
			return false;
		return index != firstEqual || ConditionKeywords.Contains(StringSearch.WordAt(line, 0, false));
	}
}

/// <summary>
/// The file operations of the passes.
/// </summary>
internal static class IOUtilities
{
	public static void ReadAllText(string path, out string text) => Dorbevo_VB_Converter_To_Cs.Classes.FileHelper.ReadAllText(path, out text);

	/// <summary>
	/// Adds the files matching the pattern in the folder and all its subfolders.
	/// </summary>
	public static void EnumerateDirectories(string folder, string pattern, List<string> files)
	{
		if (Directory.Exists(folder))
			files.AddRange(Directory.GetFiles(folder, pattern, SearchOption.AllDirectories));
	}
}

internal static class CollectionHelper
{
	/// <summary>
	/// A new list with the items, each passed through copyItem when one is given.
	/// </summary>
	public static List<T> Clone<T>(List<T> list, Func<T, T> copyItem) => list?.Select(item => copyItem == null ? item : copyItem(item)).ToList();

	/// <summary>
	/// A new stack with the items in the same order, each passed through copyItem when one is given.
	/// </summary>
	public static Stack<T> Clone<T>(Stack<T> stack, Func<T, T> copyItem) => stack == null ? null : new Stack<T>(stack.Reverse().Select(item => copyItem == null ? item : copyItem(item)));
}
