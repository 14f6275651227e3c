global using DataTypeInfo = _g4159;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// A type as the member converters see it: name, type arguments ("&lt;Integer&gt;", _g267 of
/// them), array brackets ("[]", _g2628 groups), the generic context it was declared in, whether it
/// is an enum (_g2630), has an indexer (Copyright_LorriVik_g2631, the indexers in _g685) or is a
/// generic collection with an element type (_g2627). DataTypeInfo (_g4159) builds on it.
/// </summary>
internal abstract class _g769
{
	public _g734 _g778 = new _g734();
	public string _g333 = "", _g672 = "", _g334 = "";
	public int _g267, _g2628;
	public bool _g2629, _g2630, Copyright_LorriVik_g2631, _g2627;
	public List<Copyright_LorriVik_g651> _g685;

	/// <summary>
	/// Finds what the name is: a type of the converted code (baseType), a framework structure
	/// (unitType, with its full name in structTypeName), or a framework generic type
	/// (genericTypeName, such as "System.Nullable"). A declaration is looked up the same way.
	/// </summary>
	protected void _g773(bool isDeclaration, out ClassInfo baseType, out ClassInfo unitType, out string genericTypeName, out string structTypeName)
	{
		baseType = unitType = null;
		genericTypeName = structTypeName = "";
		string simple = _g333.Substring(_g333.LastIndexOf('.') + 1);
		if (CodeModel.Instance.FindType(_g333) is TypeSymbol declared)
			baseType = declared;
		else if (_g267 > 0 && (simple == "Nullable" || CollectionTypes.IsListType(simple) || CollectionTypes.IsDictionaryType(simple)))
			genericTypeName = simple == "Nullable" ? "System.Nullable" : "System.Collections.Generic." + simple;
		else if (_g1049._g144(simple))
		{
			structTypeName = "System." + simple;
			unitType = new ClassInfo(simple, "System", TypeKind.DotNetStructType, new List<string>());
		}
	}

	public abstract bool _g770(bool useNestedIndexerType, out string typeName, out string typeArguments, out string arraySuffix);

	/// <summary>
	/// The declared type of the member name of a type of the code; without exactMatch the name is
	/// compared as VB does, ignoring case. The empty name is the indexer.
	/// </summary>
	public bool Copyright_LorriVik_g771(string name, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType)
	{
		typeName = typeArguments = arraySuffix = "";
		MemberSymbol member = CodeModel.Instance.FindType(_g333)?.All.FirstOrDefault(m => string.Equals(m.Name, name, exactMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
		if (member == null || member.TypeName.Length == 0)
			return name.Length == 0 && _g770(useNestedIndexerType, out typeName, out typeArguments, out arraySuffix);
		TypeNameParser.ParseTypeName(member.TypeName + (member.IsArray ? "()" : ""), out typeName, out typeArguments, out arraySuffix);
		return true;
	}

	/// <summary>
	/// The type of an element of this type: one rank less of an array, the last type argument of a
	/// generic collection, or what the indexer gives.
	/// </summary>
	public bool _g823(string name, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType)
	{
		typeName = _g333;
		typeArguments = _g672;
		arraySuffix = "";
		if (_g2629)
		{
			arraySuffix = _g334.Substring(_g334.IndexOf(']') + 1);
			return true;
		}
		string element = _g672.Length > 0 ? TypeArguments.Split(_g672).LastOrDefault() ?? "" : "";
		if (element.Length > 0 && (CollectionTypes.IsListType(_g333) || CollectionTypes.IsDictionaryType(_g333)))
		{
			TypeNameParser.ParseTypeName(element, out typeName, out typeArguments, out arraySuffix);
			return true;
		}
		return _g770(useNestedIndexerType, out typeName, out typeArguments, out arraySuffix);
	}
}

/// <summary>
/// DataTypeInfo's readable names.
/// </summary>
internal partial class _g4159
{
	public string TypeName => _g333;
	public bool IsArray => _g2629;
	public bool IsCollection => _g4184;
	public bool IsIndexedType => _g4182;
	public bool IsDelegate => Copyright_LorriVik_g4186(out _);

	/// <summary>
	/// A structure or a type mapped to a helper: its value is copied, not reached through.
	/// </summary>
	public bool IsReadOnly => _g4183;

	public bool TryResolveMember(string expression, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType) => Copyright_LorriVik_g771(expression, exactMatch, out typeName, out typeArguments, out arraySuffix, useNestedIndexerType);

	public bool TryResolveElementType(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType) => _g823(expression, out typeName, out typeArguments, out arraySuffix, useNestedIndexerType);

	public void ConvertIndexing(ref string line, string declaredTypeName, bool skipDeclarationCheck, ref int tokenStart, ref int tokenEnd, string context, out bool isHandled, out bool replacedMemberAccess) => _g4195(ref line, declaredTypeName, skipDeclarationCheck, ref tokenStart, ref tokenEnd, context, out isHandled, out replacedMemberAccess);
}

/// <summary>
/// How an index into a value changed its type: to the array's element (ArrayObjectType), to a
/// generic collection's element (_g2364) or through a non-generic type's indexer.
/// </summary>
internal enum _g2625
{
	None, ArrayObjectType, _g2364, NonGenericTypeWithIndexer
}

/// <summary>
/// A type named by another (a base type or an implemented interface), with its number of type
/// arguments. _g417 and _g268 are both its name.
/// </summary>
internal sealed class TypeReference
{
	public readonly string _g268;
	public readonly int _g267;

	public TypeReference(string name, int typeArgumentCount)
	{
		_g268 = name;
		_g267 = typeArgumentCount;
	}

	public string _g417 => _g268;

	public override bool Equals(object obj) => obj is TypeReference other && string.Equals(other._g268, _g268, StringComparison.OrdinalIgnoreCase) && other._g267 == _g267;

	public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(_g268) ^ _g267;
}

/// <summary>
/// The helper class a delegate type of the code is written as (_g268, its Python path), with the
/// signature of its invoke: the parameters, how many are required, and whether the delegate is
/// declared in a module.
/// </summary>
internal sealed class _g3978
{
	public readonly string _g268;
	public readonly bool Copyright_LorriVik_g401;
	public readonly int _g164, _g165;
	public readonly List<ParameterInfo> Copyright_LorriVik_g166;

	public _g3978(string pythonName, bool inModule, List<ParameterInfo> parameters)
	{
		_g268 = pythonName;
		Copyright_LorriVik_g401 = inModule;
		Copyright_LorriVik_g166 = parameters;
		_g164 = parameters.Count;
		_g165 = parameters.Count(p => !p.IsOptional && !p._g784);
	}
}

/// <summary>
/// An indexer of a type: a default property of the code ("y(3)" is read "y.get(3)") or one a
/// framework collection has, which Python writes with square brackets ("list(3)" is "list[3]").
/// _g657 gives the type an index yields.
/// </summary>
internal sealed class Copyright_LorriVik_g651
{
	private readonly string typeText;
	private readonly MemberSymbol property;

	public Copyright_LorriVik_g651(string typeText, MemberSymbol property)
	{
		this.typeText = typeText;
		this.property = property;
	}

	public void _g657(out string typeName, out string typeArguments, out string arraySuffix) => TypeNameParser.ParseTypeName(typeText, out typeName, out typeArguments, out arraySuffix);

	/// <summary>
	/// Rewrites an index written after the token; tokenEnd moves past it.
	/// </summary>
	public void _g660(ref string line, string token, ref int tokenStart, ref int tokenEnd)
	{
		int open = ModelLexer.NextNonSpace(line, tokenEnd);
		int close = open > -1 && line[open] == '(' ? ModelLexer.MatchClose(line, open) : -1;
		if (close < 0)
			return;
		string replacement = property != null ? "." + property.GetterName + line.Substring(open, close - open + 1) : "[" + line.Substring(open + 1, close - open - 1) + "]";
		line = line.Substring(0, tokenEnd) + replacement + line.Substring(close + 1);
		tokenEnd += replacement.Length;
	}
}

/// <summary>
/// Enums of the converted code, with the name they are declared under.
/// </summary>
internal static class _g3549
{
	public static bool _g139(string name, out string enumName)
	{
		TypeSymbol type = CodeModel.Instance.FindType(name);
		enumName = type != null && type.IsEnum ? type.FullName : "";
		return enumName.Length > 0;
	}
}

/// <summary>
/// The framework collection types and the rewrites of their members on a value of such a type,
/// by MethodParameters' tables: a token's type decides the family.
/// </summary>
internal static class _g304
{
	/// <summary>
	/// Array brackets with one pair per dimension, as Python nests lists: "(,)" gives "[][]".
	/// </summary>
	public static void _g309(ref string arraySuffix) => arraySuffix = string.Concat(ExpressionHelpers.BracketGroups(arraySuffix).Select(group => string.Concat(Enumerable.Repeat("[]", group.Count(c => c == ',') + 1))));
	/// <summary>
	/// A list, whose members are the List family's; a set (HashSet, SortedSet) has its own.
	/// </summary>
	public static bool _g328(string typeName) => CollectionTypes.IsListType(typeName) && LibraryMapping.FamilyOfType(typeName) != "Set";
	public static void _g320(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "Text", tokenStart, ref tokenEnd);
	public static void Copyright_LorriVik_g326(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "List", tokenStart, ref tokenEnd);
	public static void _g324(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "Array", tokenStart, ref tokenEnd);
	public static void _g325(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "List", tokenStart, ref tokenEnd);
	public static void _g308(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "Array", tokenStart, ref tokenEnd);

	/// <summary>
	/// A Hashtable and a ConcurrentDictionary are dictionaries in Python as well.
	/// </summary>
	public static void _g327(ref string line, string token, ref int tokenStart, ref int tokenEnd, bool isConcurrent, bool isHashtable) => CommonMethodParameters.ConvertMemberAfter(ref line, "Dictionary", tokenStart, ref tokenEnd);
}

/// <summary>
/// The members every object has: "o.Equals(x)" is "o == x", "o.GetType()" "type(o)", and
/// ToString is the statement converter's ("str(o)").
/// </summary>
internal static class _g1928
{
	public static void _g1947(ref string line, string token, ref int tokenStart, ref int tokenEnd)
	{
		Match call = Regex.Match(line.Substring(tokenEnd), @"^\s*\.\s*(Equals|GetType)\s*\(");
		int open = tokenEnd + call.Length - 1;
		int close = call.Success ? ModelLexer.MatchClose(line, open) : -1;
		string argument = close > -1 ? line.Substring(open + 1, close - open - 1).Trim() : "";
		string replacement = close < 0 ? null : call.Groups[1].Value == "Equals" ? (argument.Length > 0 ? token + " == " + argument : null) : argument.Length == 0 ? "type(" + token + ")" : null;
		if (replacement != null)
		{
			line = line.Substring(0, tokenStart) + replacement + line.Substring(close + 1);
			tokenEnd = tokenStart + replacement.Length;
		}
		TransFunctions.ConvertStringFormatting(ref line);
	}
}

/// <summary>
/// The framework types as the type descriptors ask for them. Framework delegates are Python
/// callables, so none is mapped to a helper class; framework collections are indexed with square
/// brackets.
/// </summary>
internal sealed partial class LibraryMapping
{
	public _g3978 _g3867(string genericTypeName, int typeArgumentCount) => null;

	public _g3978 _g3868(string structTypeName, int typeArgumentCount) => null;

	/// <summary>
	/// The indexer of a framework generic collection, as the framework declares it: List(Of T)'s
	/// Item gives T, Dictionary(Of TKey, TValue)'s TValue.
	/// </summary>
	public List<Copyright_LorriVik_g651> _g137(string genericTypeName, int typeArgumentCount)
	{
		if (CollectionTypes.IsDictionaryType(genericTypeName))
			return new List<Copyright_LorriVik_g651> { new Copyright_LorriVik_g651("TValue", null) };
		return CollectionTypes.IsListType(genericTypeName) ? new List<Copyright_LorriVik_g651> { new Copyright_LorriVik_g651("T", null) } : null;
	}

	/// <summary>
	/// None of the framework structures known here (TimeSpan, Point, KeyValuePair...) has an indexer.
	/// </summary>
	public List<Copyright_LorriVik_g651> _g138(string structTypeName, int typeArgumentCount) => null;

	/// <summary>
	/// The interfaces a framework type implements that decide how its members convert.
	/// </summary>
	public List<TypeReference> _g147(string typeName, int typeArgumentCount)
	{
		string simple = typeName.Substring(typeName.LastIndexOf('.') + 1);
		if (CollectionTypes.IsDictionaryType(simple))
			return new List<TypeReference> { new TypeReference("IDictionary", typeArgumentCount), new TypeReference("ICollection", 1), new TypeReference("IEnumerable", 1) };
		if (CollectionTypes.IsListType(simple))
			return new List<TypeReference> { new TypeReference("ICollection", typeArgumentCount), new TypeReference("IEnumerable", typeArgumentCount) };
		return null;
	}

	/// <summary>
	/// The members of a framework type that Python writes otherwise (Length of an array is len).
	/// </summary>
	public void _g133(string typeName, int typeArgumentCount, out List<CommonMethodParameters.KnownMethod> members) => members = CommonMethodParameters.MembersOf(typeName == "System.Array" ? "Array" : FamilyOfType(typeName));
}
