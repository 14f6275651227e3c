using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// A type as the member converters see it: name, type arguments ("&lt;Integer&gt;", TypeArgumentCount of
/// them), array brackets ("[]", ArrayRank groups), the generic context it was declared in, whether it
/// is an enum (IsEnum), has an indexer (HasIndexer, the indexers in Indexers) or is a
/// generic collection with an element type (HasElementType). DataTypeInfo builds on it.
/// </summary>
internal abstract class DataTypeInfoBase
{
	public TypeSignature GenericContext = new TypeSignature();
	public string DeclaredTypeName = "", DeclaredTypeArguments = "", DeclaredArraySuffix = "";
	public int TypeArgumentCount, ArrayRank;
	public bool IsArrayType, IsEnum, HasIndexer, HasElementType;
	public List<IndexerInfo> Indexers;

	/// <summary>
	/// Finds what the name is: a type of the converted code (baseType), a framework structure
	/// (unitType, with its full name in structTypeName), or a framework generic type
	/// (genericTypeName, such as "System.Nullable"). A declaration is looked up the same way.
	/// </summary>
	protected void ClassifyTypeName(bool isDeclaration, out ClassInfo baseType, out ClassInfo unitType, out string genericTypeName, out string structTypeName)
	{
		baseType = unitType = null;
		genericTypeName = structTypeName = "";
		string simple = DeclaredTypeName.Substring(DeclaredTypeName.LastIndexOf('.') + 1);
		if (CodeModel.Instance.FindType(DeclaredTypeName) is TypeSymbol declared)
			baseType = declared;
		else if (TypeArgumentCount > 0 && (simple == "Nullable" || CollectionTypes.IsListType(simple) || CollectionTypes.IsDictionaryType(simple)))
			genericTypeName = simple == "Nullable" ? "System.Nullable" : "System.Collections.Generic." + simple;
		else if (FrameworkTypes.IsStructureType(simple))
		{
			structTypeName = "System." + simple;
			unitType = new ClassInfo(simple, "System", TypeKind.DotNetStructType, new List<string>());
		}
	}

	public abstract bool TryGetIndexerType(bool useNestedIndexerType, out string typeName, out string typeArguments, out string arraySuffix);

	/// <summary>
	/// The declared type of the member name of a type of the code; without exactMatch the name is
	/// compared as VB does, ignoring case. The empty name is the indexer.
	/// </summary>
	public bool ResolveMemberType(string name, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType)
	{
		typeName = typeArguments = arraySuffix = "";
		MemberSymbol member = CodeModel.Instance.FindType(DeclaredTypeName)?.All.FirstOrDefault(m => string.Equals(m.Name, name, exactMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
		if (member == null || member.TypeName.Length == 0)
			return name.Length == 0 && TryGetIndexerType(useNestedIndexerType, out typeName, out typeArguments, out arraySuffix);
		TypeNameParser.ParseTypeName(member.TypeName + (member.IsArray ? "()" : ""), out typeName, out typeArguments, out arraySuffix);
		return true;
	}

	/// <summary>
	/// The type of an element of this type: one rank less of an array, the last type argument of a
	/// generic collection, or what the indexer gives.
	/// </summary>
	public bool ResolveElementType(string name, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType)
	{
		typeName = DeclaredTypeName;
		typeArguments = DeclaredTypeArguments;
		arraySuffix = "";
		if (IsArrayType)
		{
			arraySuffix = DeclaredArraySuffix.Substring(DeclaredArraySuffix.IndexOf(']') + 1);
			return true;
		}
		string element = DeclaredTypeArguments.Length > 0 ? TypeArguments.Split(DeclaredTypeArguments).LastOrDefault() ?? "" : "";
		if (element.Length > 0 && (CollectionTypes.IsListType(DeclaredTypeName) || CollectionTypes.IsDictionaryType(DeclaredTypeName)))
		{
			TypeNameParser.ParseTypeName(element, out typeName, out typeArguments, out arraySuffix);
			return true;
		}
		return TryGetIndexerType(useNestedIndexerType, out typeName, out typeArguments, out arraySuffix);
	}
}

/// <summary>
/// DataTypeInfo's readable names.
/// </summary>
internal partial class DataTypeInfo
{
	public string TypeName => DeclaredTypeName;
	public bool IsArray => IsArrayType;
	public bool IsCollection => IsCollectionType;
	public bool IsIndexedType => IsIndexable;
	public bool IsDelegate => TryGetTypeMapping(out _);

	/// <summary>
	/// A structure or a type mapped to a helper: its value is copied, not reached through.
	/// </summary>
	public bool IsReadOnly => IsCopiedByValue;

	public bool TryResolveMember(string expression, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType) => ResolveMemberType(expression, exactMatch, out typeName, out typeArguments, out arraySuffix, useNestedIndexerType);

	public bool TryResolveElementType(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool useNestedIndexerType) => ResolveElementType(expression, out typeName, out typeArguments, out arraySuffix, useNestedIndexerType);

	public void ConvertIndexing(ref string line, string declaredTypeName, bool skipDeclarationCheck, ref int tokenStart, ref int tokenEnd, string context, out bool isHandled, out bool replacedMemberAccess) => ConvertValueAccess(ref line, declaredTypeName, skipDeclarationCheck, ref tokenStart, ref tokenEnd, context, out isHandled, out replacedMemberAccess);
}

/// <summary>
/// How an index into a value changed its type: to the array's element (ArrayObjectType), to a
/// generic collection's element (GenericCollectionElementType) or through a non-generic type's indexer.
/// </summary>
internal enum IndexAdjustmentType
{
	None, ArrayObjectType, GenericCollectionElementType, NonGenericTypeWithIndexer
}

/// <summary>
/// A type named by another (a base type or an implemented interface), with its number of type
/// arguments. TypeName and PythonName are both its name.
/// </summary>
internal sealed class TypeReference
{
	public readonly string Name;
	public readonly int TypeArgumentCount;

	public TypeReference(string name, int typeArgumentCount)
	{
		Name = name;
		TypeArgumentCount = typeArgumentCount;
	}

	public string TypeName => Name;

	public override bool Equals(object obj) => obj is TypeReference other && string.Equals(other.Name, Name, StringComparison.OrdinalIgnoreCase) && other.TypeArgumentCount == TypeArgumentCount;

	public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Name) ^ TypeArgumentCount;
}

/// <summary>
/// The helper class a delegate type of the code is written as (PythonName, its Python path), with the
/// signature of its invoke: the parameters, how many are required, and whether the delegate is
/// declared in a module.
/// </summary>
internal sealed class DelegateTypeMapping
{
	public readonly string PythonName;
	public readonly bool IsInModule;
	public readonly int ParameterCount, RequiredParameterCount;
	public readonly List<ParameterInfo> Parameters;

	public DelegateTypeMapping(string pythonName, bool inModule, List<ParameterInfo> parameters)
	{
		PythonName = pythonName;
		IsInModule = inModule;
		Parameters = parameters;
		ParameterCount = parameters.Count;
		RequiredParameterCount = parameters.Count(p => !p.IsOptional && !p.IsParameterArray);
	}
}

/// <summary>
/// An indexer of a type: a default property of the code ("y(3)" is read "y.get(3)") or one a
/// framework collection has, which Python writes with square brackets ("list(3)" is "list[3]").
/// GetValueType gives the type an index yields.
/// </summary>
internal sealed class IndexerInfo
{
	private readonly string typeText;
	private readonly MemberSymbol property;

	public IndexerInfo(string typeText, MemberSymbol property)
	{
		this.typeText = typeText;
		this.property = property;
	}

	public void GetValueType(out string typeName, out string typeArguments, out string arraySuffix) => TypeNameParser.ParseTypeName(typeText, out typeName, out typeArguments, out arraySuffix);

	/// <summary>
	/// Rewrites an index written after the token; tokenEnd moves past it.
	/// </summary>
	public void ConvertIndexAccess(ref string line, string token, ref int tokenStart, ref int tokenEnd)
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
internal static class EnumLookup
{
	public static bool TryGetEnumName(string name, out string enumName)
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
internal static class CollectionMemberConverter
{
	/// <summary>
	/// Array brackets with one pair per dimension, as Python nests lists: "(,)" gives "[][]".
	/// </summary>
	public static void ConvertArraySuffix(ref string arraySuffix) => arraySuffix = string.Concat(ExpressionHelpers.BracketGroups(arraySuffix).Select(group => string.Concat(Enumerable.Repeat("[]", group.Count(c => c == ',') + 1))));
	/// <summary>
	/// A list, whose members are the List family's; a set (HashSet, SortedSet) has its own.
	/// </summary>
	public static bool IsListFamilyType(string typeName) => CollectionTypes.IsListType(typeName) && LibraryMapping.FamilyOfType(typeName) != "Set";
	public static void ConvertStringMember(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "Text", tokenStart, ref tokenEnd);
	public static void ConvertListMember(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "List", tokenStart, ref tokenEnd);
	public static void ConvertEnumerableMember(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "Array", tokenStart, ref tokenEnd);
	public static void ConvertCollectionMember(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "List", tokenStart, ref tokenEnd);
	public static void ConvertArrayMember(ref string line, string token, ref int tokenStart, ref int tokenEnd) => CommonMethodParameters.ConvertMemberAfter(ref line, "Array", tokenStart, ref tokenEnd);

	/// <summary>
	/// A Hashtable and a ConcurrentDictionary are dictionaries in Python as well.
	/// </summary>
	public static void ConvertDictionaryMember(ref string line, string token, ref int tokenStart, ref int tokenEnd, bool isConcurrent, bool isHashtable) => CommonMethodParameters.ConvertMemberAfter(ref line, "Dictionary", tokenStart, ref tokenEnd);
}

/// <summary>
/// The members every object has: "o.Equals(x)" is "o == x", "o.GetType()" "type(o)", and
/// ToString is the statement converter's ("str(o)").
/// </summary>
internal static class ObjectMemberConverter
{
	public static void ConvertObjectMember(ref string line, string token, ref int tokenStart, ref int tokenEnd)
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
	public DelegateTypeMapping FindGenericTypeMapping(string genericTypeName, int typeArgumentCount) => null;

	public DelegateTypeMapping FindStructTypeMapping(string structTypeName, int typeArgumentCount) => null;

	/// <summary>
	/// The indexer of a framework generic collection, as the framework declares it: List(Of T)'s
	/// Item gives T, Dictionary(Of TKey, TValue)'s TValue.
	/// </summary>
	public List<IndexerInfo> GetGenericCollectionIndexers(string genericTypeName, int typeArgumentCount)
	{
		if (CollectionTypes.IsDictionaryType(genericTypeName))
			return new List<IndexerInfo> { new IndexerInfo("TValue", null) };
		return CollectionTypes.IsListType(genericTypeName) ? new List<IndexerInfo> { new IndexerInfo("T", null) } : null;
	}

	/// <summary>
	/// None of the framework structures known here (TimeSpan, Point, KeyValuePair...) has an indexer.
	/// </summary>
	public List<IndexerInfo> GetStructIndexers(string structTypeName, int typeArgumentCount) => null;

	/// <summary>
	/// The interfaces a framework type implements that decide how its members convert.
	/// </summary>
	public List<TypeReference> GetImplementedInterfaces(string typeName, int typeArgumentCount)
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
	public void GetFrameworkMembers(string typeName, int typeArgumentCount, out List<CommonMethodParameters.KnownMethod> members) => members = CommonMethodParameters.MembersOf(typeName == "System.Array" ? "Array" : FamilyOfType(typeName));
}
