global using RankSpecifierInfo = MethodParameter;
global using SizePermittedPositions = MemberCallInfo;
global using RankSpecifierHelper = OptionalArguments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// How the indexes of an array declared with "Dim a(n)" count: from 0 (n + 1 elements) or 1.
/// </summary>
internal enum IndexBase
{
	Zero, One
}

/// <summary>
/// The options an ArrayDeclarationConverter works with. Under Option Strict On the arguments of a
/// construction already have their parameters' types, so a list that fits is kept as written.
/// </summary>
internal sealed class ConversionOptions
{
	public bool PreserveArraySizes => Options.Other.AssumeOptionStrictOn;
}

/// <summary>
/// ParameterInfo under the names the array declarations use for the parameters of a construction.
/// </summary>
internal partial class MethodParameter
{
	public bool IsPassedByRef => IsByRef;
	public bool IsPassedOut => IsOut;

	public TypeDescriptor CreateValueConverter(string qualifier, string typeArguments, out bool resolved) => ResolveType(qualifier, typeArguments, out resolved);
}

internal static partial class OptionalArguments
{
	public static void NormalizeRankSection(ref string arguments, int parameterCount, List<RankSpecifierInfo> parameters, out List<int> positions, out bool failed) => ExpandNamedArguments(ref arguments, parameterCount, parameters, out positions, out failed);

	public static void AddImplicitSizes(List<RankSpecifierInfo> parameters, string[] arguments, ref bool filled, out bool failed) => FillMissing(parameters, arguments, ref filled, out failed);
}

internal static class RankSpecifierMatcher
{
	/// <summary>
	/// True when every argument is given and their number fits the call: at least the required
	/// ones, at most the parameters unless the last is a ParamArray.
	/// </summary>
	public static bool SizesMatchRank(string[] arguments, int parameterCount, SizePermittedPositions call, List<RankSpecifierInfo> parameters) => arguments.All(a => a.Trim().Length > 0) && arguments.Length >= call.RequiredParameterCount && (arguments.Length <= parameterCount || call.HasParamArray);
}

internal static partial class ExpressionHelper
{
	public static int FindRankSpecifierBracket(string code, int index, string typeName, out string typeArguments) => ExpressionParser.FindArgumentListStart(code, index, typeName, out typeArguments);

	public static int FindRankSpecifierBracket(string code, int index, string typeName) => FindRankSpecifierBracket(code, index, typeName, out _);

	public static StatementContext GetHoistedExpressionType(string code, bool inLoop) => ExpressionParser.GetStatementContext(code, inLoop);
}

internal static class ArrayDeclarationParser
{
	/// <summary>
	/// Reads the construction "New T(arguments)" of typeName at index: variable receives the
	/// variable it initializes ("Dim v As New T(...)", "v = New T(...)"), whose declared type gives
	/// the type arguments; "" when it initializes none. arguments, open and end are the argument
	/// list, its '(' and the index past its ')'. False without a construction, or with more
	/// arguments than the call takes.
	/// </summary>
	public static bool TryParseArrayDeclaration(string code, string typeName, int index, Scope scope, bool isReferenceType, string variableName, int parameterCount, string qualifier, out string variable, out string arguments, string expression, out int open, out int end, SizePermittedPositions call, bool isObject, bool isDim, IndexBase indexBase, List<RankSpecifierInfo> parameters, bool preserveArguments, bool isOverTyped)
	{
		variable = arguments = "";
		end = -1;
		open = index < 0 ? -1 : ExpressionParser.FindArgumentListStart(code, index, typeName, out _);
		int close = open < 0 ? -1 : ModelLexer.MatchClose(code, open);
		if (close < 0 || !Regex.IsMatch(code.Substring(0, index), @"\bNew\s+$", RegexOptions.IgnoreCase))
			return false;
		arguments = code.Substring(open + 1, close - open - 1);
		end = close + 1;
		int count = arguments.Trim().Length == 0 ? 0 : ModelLexer.SplitTopLevel(arguments, ',').Count;
		if (count > parameterCount && !call.HasParamArray)
			return false;
		Match target = Regex.Match(code.Substring(0, index), @"^\s*(?:Dim\s+)?(\w+)\s*(?:As\s+New\s*|=\s*New\s*)$", RegexOptions.IgnoreCase);
		variable = target.Success ? target.Groups[1].Value : "";
		return true;
	}
}
