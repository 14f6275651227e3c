global using OperatorSymbol = OperatorType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tangible
{
	/// <summary>
	/// The runtime helpers of converted VB code, imported by `using static`; the files here call none.
	/// </summary>
	internal static class Environment
	{
	}
}

/// <summary>
/// What every declared type has: its name, where it is declared (the namespace or the enclosing
/// type), its kind and the types it inherits and implements. ClassInfo adds type parameters and
/// operators; the code model's TypeSymbol is a ClassInfo.
/// </summary>
internal class TypeInfoBase
{
	public string Name;
	public string ContainerName;
	public TypeKind Kind;
	public List<string> BaseTypes;

	public TypeInfoBase(string name, string containerName, TypeKind kind, List<string> baseTypes)
	{
		Name = name ?? "";
		ContainerName = containerName ?? "";
		Kind = kind;
		BaseTypes = baseTypes ?? new List<string>();
	}
}

/// <summary>
/// The operators a type can declare, named after the Python methods OperatorDeclarations writes for them
/// (op_add is OpAdd). OpExplicitCast is a CType conversion; OpNotConverted an operator with no
/// Python method (IsTrue, IsFalse, Like...). OperatorSymbol is the same enum.
/// </summary>
internal enum OperatorType
{
	OpNotConverted, OpExplicitCast, OpAdd, OpSubtract, OpMultiply, OpDivide, OpMod, OpConcatenate, OpBitwiseAnd, OpBitwiseOr, OpXor,
	OpLeftShift, OpRightShift, OpEquals, OpNotEquals, OpLessThan, OpLessThanOrEquals, OpGreaterThan, OpGreaterThanOrEquals,
	OpUnaryPlus, OpUnaryNegation, OpLogicalNot
}

/// <summary>
/// An operator a type declares; a CType conversion is kept with the type it converts to.
/// </summary>
internal sealed class OperatorInfo
{
	public readonly OperatorType Symbol;
	public readonly string TargetType = "";

	public OperatorInfo(OperatorType symbol)
	{
		Symbol = symbol;
	}

	public OperatorInfo(string targetType)
	{
		Symbol = OperatorType.OpExplicitCast;
		TargetType = targetType;
	}
}

internal static class OperatorParser
{
	/// <summary>
	/// The operator an Operator declaration defines, read off the method name the header
	/// conversion gives it: "Shared Operator +(a As V, b As V) As V" is op_add, OpAdd.
	/// </summary>
	public static OperatorType GetOperatorType(string declaration)
	{
		string header = declaration;
		OperatorDeclarations.ConvertOperatorName(ref header);
		Match name = Regex.Match(header, @"\bop_(\w+)\s*\(");
		if (!name.Success)
			return OperatorType.OpNotConverted;
		if (name.Groups[1].Value == "explicit")
			return OperatorType.OpExplicitCast;
		return Enum.TryParse("Op" + string.Concat(name.Groups[1].Value.Split('_').Select(word => char.ToUpperInvariant(word[0]) + word.Substring(1))), out OperatorType type) ? type : OperatorType.OpNotConverted;
	}

	/// <summary>
	/// The operator a use of a VB operator (+, Mod, Not...) with one or two operands calls.
	/// </summary>
	public static OperatorType GetOperatorType(string vbOperator, bool isUnary) => GetOperatorType(Keywords.Operator + " " + vbOperator + (isUnary ? "(X)" : "(X, Y)"));
}

internal static partial class AssignmentParser
{
	/// <summary>
	/// The type a CType operator declaration converts to, the As clause after its parameter list:
	/// "Widening Operator CType(ByVal c As Celsius) As Double" gives "Double" and isWidening.
	/// </summary>
	public static string GetCastTargetType(string declaration, out bool isWidening)
	{
		isWidening = StringSearch.IndexOfWord(declaration, "Widening", 0, false) > -1;
		int open = declaration.IndexOf('(', Math.Max(0, StringSearch.IndexOfWord(declaration, "CType", 0, false)));
		int close = open > -1 ? StringSearch.MatchingBracket(declaration, open) : -1;
		if (close < 0)
			return "";
		string rest = declaration.Substring(close + 1).Trim();
		return StringSearch.IsMatchAt(rest, 0, Keywords.As, false, true, true) ? rest.Substring(Keywords.As.Length).Trim() : "";
	}
}

/// <summary>
/// Word searches as the member converters call them. Their flag is matchCase, as the callers
/// read it: "(code, name, startIndex, false, true)" finds the name "with exact case", a name
/// matched with (false, false, false) and not with (false, true, true) has its case corrected.
/// </summary>
internal static class TextSearch
{
	public static int IndexOfWord(string text, string word, int startIndex, bool backward, bool matchCase) => backward ? StringSearch.LastIndexOfWord(text, word, startIndex, matchCase) : StringSearch.IndexOfWord(text, word, startIndex, matchCase);
	public static bool IsWordAt(string text, int index, string word, bool skipWhitespace, bool matchCase, bool wholeWord) => StringSearch.IsMatchAt(text, index, word, skipWhitespace, !matchCase, wholeWord);
	public static bool EqualsIgnoreCase(string text, string value) => StringSearch.CompareIgnoreCase(text, value);
	public static string[] SplitTopLevel(string text, char separator, bool trim) => StringSearch.SplitOutside(text, separator, trim);
}
