using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MK = MemberSymbol.MemberKind;

/// <summary>
/// ClassInfo under the names the type descriptors read it by: DeclaredKind its kind, PythonName its name,
/// FirstBaseType the first type it inherits, InheritedFrameworkMembers (or BaseFrameworkMembers) the framework members it
/// gets from a framework collection it inherits.
/// </summary>
internal partial class ClassInfo
{
	public TypeKind DeclaredKind => Kind;
	public string TypeName => Name;
	public int TypeArgumentCount => TypeParameterCount;

	public TypeReference FirstBaseType
	{
		get
		{
			string baseType = BaseTypes.FirstOrDefault();
			if (baseType == null)
				return null;
			TypeNameParser.ParseTypeName(baseType, out string name, out string typeArguments, out _);
			return new TypeReference(name, TypeArguments.Split(typeArguments).Count);
		}
	}

	public List<CommonMethodParameters.KnownMethod> InheritedFrameworkMembers => BaseTypes.Select(LibraryMapping.FamilyOfType).Where(f => f.Length > 0).Select(CommonMethodParameters.MembersOf).FirstOrDefault();
	public List<CommonMethodParameters.KnownMethod> BaseFrameworkMembers => InheritedFrameworkMembers;
}

internal sealed partial class CodeModel
{
	/// <summary>
	/// The helper class a delegate type of the code is written as, with its invoke's signature.
	/// </summary>
	public DelegateTypeMapping FindDelegateMapping(string typeName, int typeArgumentCount)
	{
		if (!(FindType(typeName) is DelegateSymbol symbol) || symbol.TypeParameterCount != typeArgumentCount)
			return null;
		List<ParameterInfo> parameters = ModelLexer.SplitTopLevel(symbol.Parameters.Trim('(', ')'), ',').Where(p => p.Trim().Length > 0)
			.Select(p => new ParameterInfo(p.Trim(), false, false, "", "", "", "", null, false)).ToList();
		return new DelegateTypeMapping(symbol.PythonPath, symbol.Outer != null && symbol.Outer.IsModule, parameters);
	}

	/// <summary>
	/// The default properties (VB indexers) of a type of the code.
	/// </summary>
	public List<IndexerInfo> DefaultPropertiesOf(string typeName, int typeArgumentCount)
	{
		MemberSymbol property = FindType(typeName)?.DefaultProperty;
		return property == null ? null : new List<IndexerInfo> { new IndexerInfo(property.TypeName + (property.IsArray ? "()" : ""), property) };
	}

	public bool TryFindType(string typeName, int typeArgumentCount, out ClassInfo type)
	{
		type = FindType(typeName);
		return type != null;
	}

	public void CollectInterfaces(string typeName, int typeArgumentCount, HashSet<TypeReference> interfaces) => AddInterfaces(FindType(typeName), interfaces, 0);

	/// <summary>
	/// The interfaces a type of the code implements, with those of its bases and of those
	/// interfaces.
	/// </summary>
	private void AddInterfaces(TypeSymbol type, HashSet<TypeReference> interfaces, int depth)
	{
		if (type == null || depth > 16)
			return;
		foreach (string baseName in type.BaseTypes)
		{
			TypeSymbol baseType = FindType(baseName);
			TypeNameParser.ParseTypeName(baseName, out string name, out string typeArguments, out _);
			if (baseType == null ? name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]) : baseType.Kind == TypeKind.InterfaceType)
				interfaces.Add(new TypeReference(name, TypeArguments.Split(typeArguments).Count));
			AddInterfaces(baseType, interfaces, depth + 1);
		}
	}

	/// <summary>
	/// The framework members a type not otherwise described has, by its library family.
	/// </summary>
	public List<CommonMethodParameters.KnownMethod> FrameworkMembersOf(string typeName, int typeArgumentCount, out bool found)
	{
		List<CommonMethodParameters.KnownMethod> members = CommonMethodParameters.MembersOf(LibraryMapping.FamilyOfType(typeName));
		found = members != null;
		return members;
	}

	/// <summary>
	/// True when the name reaches a shared method or one of a module, which needs no instance.
	/// </summary>
	public bool IsSharedMethodReference(string name)
	{
		int dot = LastTopLevelDot(name);
		MemberSymbol member = dot < 0 ? FindInScope(name, m => m.IsCallable) : FindMember(Resolve(name.Substring(0, dot), out _), name.Substring(dot + 1), m => m.IsCallable);
		return member != null && (member.IsShared || (member.Owner != null && member.Owner.IsModule));
	}

	/// <summary>
	/// An unqualified shared or module member, or constant, at index gets the path of its type.
	/// </summary>
	public void QualifyUnqualifiedReference(ref string line, int index, string scopeName, StringBuilder declarations, List<string> lines, int startLine, ref int lineIndex, bool isStatement, Dictionary<string, int> counters, ConversionPass.Context state)
	{
		string name = Identifiers.GetIdentifierAt(line, index);
		int before = ModelLexer.PrevNonSpace(line, index);
		if (name.Length == 0 || (before > -1 && line[before] == '.'))
			return;
		MemberSymbol member = FindInScope(name, null);
		string qualifier = member != null ? Qualifier(member) : "this.";
		if (qualifier != "this.")
			line = line.Insert(index, qualifier);
	}

	public void ConvertUnqualifiedReference(ref string line, int index, string scopeName, StringBuilder declarations, List<string> lines, int startLine, ref int lineIndex, bool ignoreCase, Dictionary<string, int> counters, ConversionPass.Context state) => QualifyUnqualifiedReference(ref line, index, scopeName, declarations, lines, startLine, ref lineIndex, ignoreCase, counters, state);
}

/// <summary>
/// The rewrites of a use of a value by its type, under the names the type descriptors call. Each
/// is one of the line conversions the statement converters apply.
/// </summary>
internal static partial class TransFunctions
{
	/// <summary>
	/// Several indexes in one pair of brackets become one pair each, "a[i, j]" is "a[i][j]" (by
	/// ConvertArrayAccess); close moves to the end of the indexes from open.
	/// </summary>
	public static void SplitArrayIndexes(ref string line, int rank, int open, ref int close)
	{
		ConvertArrayAccess(ref line);
		close = IndexBrackets.EndOfIndexes(line, open, rank, out _);
	}

	/// <summary>
	/// The parentheses of an array index become brackets, one pair per dimension.
	/// </summary>
	public static void ConvertIndexParentheses(ref string line, int open, int rank)
	{
		int close = StringSearch.MatchingBracket(line, open);
		if (close < 0)
			return;
		line = line.Substring(0, open) + "[" + line.Substring(open + 1, close - open - 1) + "]" + line.Substring(close + 1);
		SplitArrayIndexes(ref line, rank, open, ref close);
	}

	/// <summary>
	/// "Dim a(n) As T", the bound written on the variable, becomes the list ArrayCreation makes.
	/// </summary>
	public static bool ConvertBoundedArrayDeclaration(ref string line, string token, int tokenStart, string typeName, string typeArguments)
	{
		Match declaration = Regex.Match(line, @"^(\s*)Dim\s+" + Regex.Escape(token) + @"\s*(\([^()]*\))\s*As\s+\S+\s*$", RegexOptions.IgnoreCase);
		if (!declaration.Success)
			return false;
		line = declaration.Groups[1].Value + token + " = " + ArrayCreation.CreateEmptyArray(ExpressionHelpers.NormalizeArrayBrackets(declaration.Groups[2].Value), TypeDefaults.DefaultValue(typeName, typeArguments, false));
		return true;
	}

	public static bool ConvertKnownMemberAccess(ref string line, string token, string typeName, List<CommonMethodParameters.KnownMethod> members, int tokenStart, int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, members, tokenStart, ref tokenEnd);

	/// <summary>
	/// The members of a String, "s.Chars(i)" is "s[i]" (ExpressionConverter's string methods).
	/// </summary>
	public static void ConvertStringMemberAccess(ref string line, string token, ref int tokenStart, ref int tokenEnd) => ExpressionConverter.ConvertStringMethods(ref line);

	/// <summary>
	/// A Char is a one-character str: its ToString() is str(c), as any value's.
	/// </summary>
	public static void ConvertCharMemberAccess(ref string line, string token, ref int tokenStart, ref int tokenEnd) => ConvertStringFormatting(ref line);

	/// <summary>
	/// An Object is converted by the members every object has.
	/// </summary>
	public static void ConvertObjectMemberAccess(ref string line, int tokenStart, int tokenEnd) => ObjectMemberConverter.ConvertObjectMember(ref line, line.Substring(tokenStart, tokenEnd - tokenStart), ref tokenStart, ref tokenEnd);

	/// <summary>
	/// "o Is Nothing" on an Object, by the Nothing checks of the statement converter.
	/// </summary>
	public static void ConvertObjectNothingChecks(ref string line, string token, ref int tokenStart, ref int tokenEnd) => ConvertNothingChecks(ref line);

	/// <summary>
	/// An enum member's ToString() is its name.
	/// </summary>
	public static void ConvertEnumToString(ref string line, ref int tokenStart, ref int tokenEnd)
	{
		Match call = Regex.Match(line.Substring(tokenEnd), @"^\s*\.\s*ToString\s*\(\s*\)");
		if (call.Success)
			line = line.Substring(0, tokenEnd) + ".name" + line.Substring(tokenEnd + call.Length);
	}
}

internal static partial class IndexBrackets
{
	/// <summary>
	/// The end of the index brackets from open, "[i][j]" or "[i, j]", taking at most rank indexes;
	/// count receives how many were taken. -1 when a bracket is not closed.
	/// </summary>
	public static int EndOfIndexes(string text, int open, int rank, out int count)
	{
		count = 0;
		int end = -1;
		while (open > -1 && open < text.Length && text[open] == '[' && count < rank)
		{
			int close = StringSearch.MatchingBracket(text, open);
			if (close < 0)
				return -1;
			count += StringSearch.SplitOutside(text.Substring(open + 1, close - open - 1), ',', false).Length;
			end = close;
			open = close + 1;
		}
		return end;
	}
}

internal static partial class LineHelpers
{
	public static bool IsCollectionType(string typeName) => CollectionTypes.IsListType(typeName) || CollectionTypes.IsDictionaryType(typeName);
	public static string UnqualifiedName(string typeName) => typeName.Substring(typeName.LastIndexOf('.') + 1);

	/// <summary>
	/// True when the token between start and end is wrapped in its own parentheses: "(x)", not the
	/// argument list of a call or index, "CStr(x)".
	/// </summary>
	public static bool IsParenthesizedToken(string line, int start, int end) => start > 0 && end < line.Length && line[start - 1] == '(' && line[end] == ')' && (ModelLexer.PrevNonSpace(line, start - 1) is int before && (before < 0 || !ModelLexer.IsPart(line[before]) && line[before] != ')' && line[before] != ']'));
}

internal static partial class DeclarationLines
{
	/// <summary>
	/// Microsoft.VisualBasic's Collection: its Add takes item, key, before and after.
	/// </summary>
	public static bool IsVisualBasicCollection(string typeName) => typeName == "Collection" || typeName == "Microsoft.VisualBasic.Collection";
}

internal static partial class FrameworkTypes
{
	/// <summary>
	/// The indexer of a non-generic framework collection (ArrayList, Hashtable), which gives Object.
	/// </summary>
	public static List<IndexerInfo> NonGenericCollectionIndexers(string typeName, int typeArgumentCount) => typeArgumentCount == 0 && (CollectionTypes.IsListType(typeName) || CollectionTypes.IsDictionaryType(typeName)) ? new List<IndexerInfo> { new IndexerInfo("Object", null) } : null;
}

internal static partial class GenericTypeParts
{
	/// <summary>
	/// The last type argument, the one an index or a Nullable gives: "&lt;String, Integer&gt;"
	/// gives "Integer".
	/// </summary>
	public static string LastTypeArgument(string typeArguments) => TypeArguments.Split(typeArguments).LastOrDefault() ?? "";
}

internal static partial class DelegateCreation
{
	/// <summary>
	/// Reads the delegate created at index to the end of the line, "New T(AddressOf f)" or
	/// "New T(Function(x) body)" (UnwrapDelegateCreation): newValue is the AddressOf target; for a
	/// lambda, endIndex is the end of its parameter list and endStatementIndex the start of its
	/// body (-1 without one).
	/// </summary>
	public static void ReadDelegateCreation(string line, int index, out string newValue, out bool isAddressOf, out int endIndex, out int endStatementIndex, out bool isLambda)
	{
		newValue = "";
		endIndex = endStatementIndex = -1;
		string inner = index < 0 ? "" : UnwrapDelegateCreation(line.Substring(index).Trim().TrimEnd(';').TrimEnd());
		isAddressOf = StringSearch.IsMatchAt(inner, 0, "AddressOf ", false, true, false);
		isLambda = !isAddressOf && inner.Length > 0;
		if (isAddressOf)
			newValue = inner.Substring("AddressOf ".Length).Trim();
		else if (isLambda)
		{
			int open = line.IndexOf('(', line.IndexOf(inner, index, StringComparison.Ordinal));
			endIndex = open > -1 ? StringSearch.MatchingBracket(line, open) : -1;
			int body = endIndex > -1 ? ModelLexer.NextNonSpace(line, endIndex + 1) : -1;
			endStatementIndex = body > -1 && body < line.TrimEnd().Length - 1 ? body : -1;
		}
	}
}

internal static partial class OperatorDeclarations
{
	/// <summary>
	/// Converts the member used after the token by the framework members its type has;
	/// convertedCount counts the conversions.
	/// </summary>
	public static void ConvertFrameworkMemberAccess(ref string line, string token, string typeName, List<CommonMethodParameters.KnownMethod> members, List<string> excluded, ref int convertedCount, ref int tokenStart, ref int tokenEnd)
	{
		if (CommonMethodParameters.ConvertMemberAfter(ref line, members, tokenStart, ref tokenEnd))
			convertedCount++;
	}
}

