global using ParameterInfo = MethodParameter;
global using MemberDeclaration = RenameKind;
global using ImplicitMemberConverter = CodeModel;
global using ArgumentConverter = HelperClassesVBToPython;
global using HoistingConverter = HelperClassesVBToPython;
global using HoistedExpressionType = StatementContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Where code comes from: the code being converted or a referenced library.
/// </summary>
internal enum CodeOrigin
{
	UserCode, Library
}

/// <summary>
/// The kinds of member a MemberEntry records.
/// </summary>
internal enum MemberEntryKind
{
	Fields, Methods, Properties
}

/// <summary>
/// VB's access levels.
/// </summary>
internal enum AccessLevel
{
	Public, Protected, Friend, ProtectedFriend, Private
}

/// <summary>
/// How a member is called: a function returns a value, a property is read without arguments,
/// with its parameter counts and whether it takes a ParamArray or is shared.
/// </summary>
internal sealed class MemberCallInfo
{
	public readonly bool IsFunction, IsEvent, IsProperty, HasParameters, HasParamArray, IsShared;
	public readonly int ParameterCount, RequiredParameterCount;

	public MemberCallInfo(bool isFunction, bool isEvent, bool isProperty, bool hasParameters, int parameterCount, int requiredParameterCount, bool hasParamArray, bool isShared)
	{
		IsFunction = isFunction;
		IsEvent = isEvent;
		IsProperty = isProperty;
		HasParameters = hasParameters;
		ParameterCount = parameterCount;
		RequiredParameterCount = requiredParameterCount;
		HasParamArray = hasParamArray;
		IsShared = isShared;
	}
}

/// <summary>
/// A declared member as the reference converters see it: its name, the class declaring it (with
/// its type parameters and namespace), whether it is shared, a module's or global, and for a
/// method its parameters. A field (FieldMemberInfo) is made with the first constructor, a method, property
/// or event (MethodMemberInfo) with the second.
/// </summary>
internal abstract class MemberInfoBase
{
	public readonly string Name;
	public readonly bool IsShared, IsEvent, IsProperty, IsModuleMember, IsGlobal, HasAccessors, IsIndexer, IsConstant;
	public readonly int LineIndex, ParameterCount, RequiredParameterCount;
	public readonly string NamespaceName, ModuleName;

	/// <summary>
	/// The member declares type parameters of its own ("Function F(Of T)"), so a use may give type
	/// arguments.
	/// </summary>
	public readonly bool TypeParameters;
	private readonly bool isField;

	public string ClassName { get; protected set; }

	/// <summary>
	/// The type parameters of the declaring class in angle-bracket form, "&lt;T&gt;".
	/// </summary>
	public string ClassTypeParameters { get; protected set; }

	public List<ParameterInfo> Parameters { get; protected set; }

	/// <summary>
	/// The member's name and parameter types, with what the reference matcher knows of its type.
	/// </summary>
	public MemberSignature Signature { get; private set; }

	/// <summary>
	/// A field. A public field of a module is global; a constant is reached without an instance.
	/// </summary>
	protected MemberInfoBase(string name, bool isShared, bool isPrivate, bool isModuleMember, bool isPublic, bool isConstant, string className, string classTypeParameters, int lineIndex)
		: this(name, isShared || isConstant, false, false, className, classTypeParameters, isModuleMember, isModuleMember && isPublic && !isPrivate, false, 0, 0, null, false)
	{
		isField = true;
		IsConstant = isConstant;
		LineIndex = lineIndex;
	}

	protected MemberInfoBase(string name, bool isShared, bool isEvent, bool isProperty, string className, string classTypeParameters, bool isModuleMember, bool isGlobal, bool hasAccessors, int parameterCount, int requiredParameterCount, List<ParameterInfo> parameters, bool isIndexer)
	{
		Name = name;
		IsShared = isShared;
		IsEvent = isEvent;
		IsProperty = isProperty;
		ClassName = className ?? "";
		ClassTypeParameters = TypeParameterHelper.ParseTypeParameters(classTypeParameters ?? "");
		IsModuleMember = isModuleMember;
		IsGlobal = isGlobal;
		HasAccessors = hasAccessors;
		ParameterCount = parameterCount;
		RequiredParameterCount = requiredParameterCount;
		Parameters = parameters ?? new List<ParameterInfo>();
		IsIndexer = isIndexer;
		NamespaceName = TypeContext.Instance.QualifiedNamespace;
		ModuleName = ClassName;
		MemberSymbol declaring = CodeModel.Instance.FindType(ClassName)?.Named(name).FirstOrDefault(m => m.TypeParameters.Count > 0) ?? CodeModel.Instance.CurrentMember;
		TypeParameters = declaring != null && string.Equals(declaring.Name, name, StringComparison.OrdinalIgnoreCase) && declaring.TypeParameters.Count > 0;
		Signature = new MemberSignature { Name = name, ParameterTypes = Parameters.Select(p => p.DeclaredTypeName + p.DeclaredTypeArguments + p.DeclaredArraySuffix).ToList(), HasParamArray = Parameters.Count > 0 && Parameters[Parameters.Count - 1].IsParameterArray };
	}

	/// <summary>
	/// A copy with its own parameter list and signature, which can be moved or retyped.
	/// </summary>
	public MemberInfoBase Copy
	{
		get
		{
			MemberInfoBase copy = (MemberInfoBase)MemberwiseClone();
			copy.Parameters = Parameters.Select(p => p.Copy).ToList();
			copy.Signature = Signature.Copy;
			return copy;
		}
	}

	/// <summary>
	/// A field always has its declared type; MethodMemberInfo says whether a method returns one.
	/// </summary>
	public virtual bool HasReturnType => isField;

	public virtual bool TryResolveMember(string expression, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix) => ResolveMemberType(expression, exactMatch, out typeName, out typeArguments, out arraySuffix);

	public virtual bool TryResolveElementType(string expression, out string typeName, out string typeArguments, out string arraySuffix) => ResolveElementType(expression, out typeName, out typeArguments, out arraySuffix);

	public abstract bool ResolveMemberType(string name, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix);

	public abstract bool ResolveElementType(string name, out string typeName, out string typeArguments, out string arraySuffix);

	public string MemberName => Name;
	public bool IsSharedMember => IsShared;
	public string DeclaringClassName => ClassName;
	public string DeclaringClassTypeParameters => ClassTypeParameters;
	public string DeclaringNamespace => NamespaceName;
	public bool IsInModule => IsModuleMember;
	public bool IsGlobalMember => IsGlobal;
	public string OwnerModuleName => ModuleName;
	public MemberInfoBase Clone => Copy;
	public MemberSignature CallSignature => Signature;
	public bool IsConstantMember => IsConstant;

	/// <summary>
	/// A member of a class or structure, reached through an instance when it is not shared.
	/// </summary>
	public bool IsClassMember => !IsModuleMember && !IsGlobal && ClassName.Length > 0;
}

internal partial class MethodMemberInfo
{
	public override bool ResolveMemberType(string name, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix) => TryResolveMember(name, exactMatch, out typeName, out typeArguments, out arraySuffix);

	public override bool ResolveElementType(string name, out string typeName, out string typeArguments, out string arraySuffix) => TryResolveElementType(name, out typeName, out typeArguments, out arraySuffix);

	public void ConvertReferencesByName(ref string code, string name, Scope scope, string scopeName, bool ignoreCase, StringBuilder declarations, List<string> lines, int startLine, ref int lineIndex, Dictionary<string, int> tempCounters, out bool abort, ref bool changed, bool inLoop, ConversionPass.Context pass, bool invokeDelegate = false)
		=> ConvertAllReferences(ref code, name, scope, scopeName, ignoreCase, declarations, lines, startLine, ref lineIndex, tempCounters, out abort, ref changed, inLoop, pass, invokeDelegate);
}

/// <summary>
/// ParameterInfo's names for a method parameter.
/// </summary>
internal partial class MethodParameter
{
	public MethodParameter Copy => ParentParameter;

	public void ChangeType(string typeName, string typeArguments, string arraySuffix) => SetTypeNames(typeName, typeArguments, arraySuffix);

	public TypeDescriptor ResolveType(string qualifier, string typeArguments, out bool resolved) => ResolveTypeInfo(qualifier, typeArguments, out resolved);
}

/// <summary>
/// Decides whether a name at a place in a line is a reference to a given member, and reads its
/// qualifier: a reference through this or base belongs to the class being converted, one through
/// a type name to a shared member, one through an expression to the member of that expression's
/// type; a bare name is a member of the scope asked for when no local hides it.
/// </summary>
internal static class ReferenceMatcher
{
	public static bool IsMemberReference(string code, string name, int nameIndex, Scope scope, bool isShared, string className, string classTypeParameters, string namespaceName, out string qualifier, out string typeArguments, string scopeName, out int qualifierStart, out int endIndex, MemberSignature signature, bool isDelegate, bool ignoreCase, CodeOrigin origin, List<ParameterInfo> parameters, bool isGeneric, bool isExtension)
	{
		typeArguments = "";
		if (!IsReference(code, name, nameIndex, scope, isShared, className, scopeName, ignoreCase, out qualifier, out qualifierStart, out endIndex) || (isExtension && qualifier.Length == 0))
			return false;
		int open = ModelLexer.NextNonSpace(code, endIndex);
		if (isGeneric && open > -1 && code[open] == '(' && StringSearch.IsMatchAt(code, open + 1, "Of", true, true, true))
		{
			int close = ModelLexer.MatchClose(code, open);
			if (close < 0)
				return false;
			typeArguments = TypeArguments.Format(code.Substring(open, close - open + 1));
			endIndex = close + 1;
			open = ModelLexer.NextNonSpace(code, endIndex);
		}
		// A call must fit the parameters; a delegate's arguments are its invoke's.
		if (isDelegate || parameters == null || open < 0 || code[open] != '(')
			return true;
		int end = ModelLexer.MatchClose(code, open);
		string arguments = end > open ? code.Substring(open + 1, end - open - 1) : "";
		int count = arguments.Trim().Length == 0 ? 0 : ModelLexer.SplitTopLevel(arguments, ',').Count;
		return count <= parameters.Count || (signature != null && signature.HasParamArray);
	}

	/// <summary>
	/// A field followed by an argument list is indexed, which only an indexable type allows, or
	/// called, when it holds a framework delegate (Action, Func...), which Python calls as it is.
	/// </summary>
	public static bool IsFieldReference(string code, string name, int nameIndex, Scope scope, bool isShared, string className, string classTypeParameters, string namespaceName, out string qualifier, string scopeName, out int qualifierStart, out int endIndex, bool isStatement, CodeOrigin origin, bool isIndexable)
	{
		if (!IsReference(code, name, nameIndex, scope, isShared, className, scopeName, true, out qualifier, out qualifierStart, out endIndex))
			return false;
		int open = ModelLexer.NextNonSpace(code, endIndex);
		return open < 0 || code[open] != '(' || isIndexable
			|| CodeModel.Instance.FindType(className)?.Named(name).FirstOrDefault(m => m.IsValue) is MemberSymbol field && Regex.IsMatch(CodeModel.BaseTypeName(field.TypeName), @"^(System\.)?(Action|Func|Predicate|Comparison|Converter|EventHandler)$");
	}

	private static bool IsReference(string code, string name, int nameIndex, Scope scope, bool isShared, string className, string scopeName, bool ignoreCase, out string qualifier, out int qualifierStart, out int endIndex)
	{
		qualifier = "";
		qualifierStart = nameIndex;
		endIndex = nameIndex + name.Length;
		if (nameIndex < 0 || (nameIndex > 0 && StringSearch.IsWordChar(code[nameIndex - 1])) || !StringSearch.IsMatchAt(code, nameIndex, name, false, ignoreCase, true) || code.Substring(endIndex).TrimStart().StartsWith(":="))
			return false;
		int dot = ModelLexer.PrevNonSpace(code, nameIndex);
		if (dot > -1 && code[dot] == '.')
		{
			if (dot > 0 && code[dot - 1] == '.')
				return false;
			qualifierStart = ModelLexer.QualifierStart(code, dot);
			qualifier = code.Substring(qualifierStart, dot - qualifierStart).Trim();
			if (new[] { "this", "Me", "MyClass", "base", "MyBase" }.Contains(qualifier, StringComparer.OrdinalIgnoreCase))
				return scope == Scope.ClassLevel && Derives(CodeModel.Instance.FindType(scopeName), className);
			TypeSymbol type = CodeModel.Instance.Resolve(qualifier, out bool typeAccess);
			return type != null && Derives(type, className) && (isShared || !typeAccess);
		}
		if (scope != Scope.Local && CodeModel.Instance.IsLocal(name))
			return false;
		switch (scope)
		{
			case Scope.ClassLevel:
				for (TypeSymbol type = CodeModel.Instance.FindType(scopeName); type != null; type = type.Outer)
				{
					if (Derives(type, className))
						return true;
				}
				return false;
			case Scope.Global:
				return isShared || CodeModel.Instance.FindType(className)?.IsModule == true;
			default:
				return true;
		}
	}

	private static bool Derives(TypeSymbol type, string className, int depth = 0)
	{
		if (type == null || depth > 16)
			return false;
		if (string.Equals(type.Name, className, StringComparison.OrdinalIgnoreCase) || string.Equals(type.FullName, className, StringComparison.OrdinalIgnoreCase) || string.Equals(type.PythonPath, className, StringComparison.OrdinalIgnoreCase))
			return true;
		return type.BaseTypes.Any(b => Derives(CodeModel.Instance.FindType(b), className, depth + 1));
	}
}

/// <summary>
/// The parentheses of calls: a property that stays a property is read without them, a method
/// called without an argument list gets empty ones.
/// </summary>
internal static class CallSyntax
{
	public static void RemoveParentheses(ref string code, string name, int nameIndex, ref int endIndex)
	{
		Match empty = Regex.Match(code.Substring(Math.Min(code.Length, nameIndex + name.Length)), @"^\s*\(\s*\)");
		if (empty.Success)
			code = code.Remove(nameIndex + name.Length, empty.Length);
	}

	/// <summary>
	/// An argument list after the name is the call's own, except a non-empty one on a member that
	/// takes no arguments and returns something indexable: "Items(0)" is "Items()[0]". A method
	/// named after AddressOf is not called.
	/// </summary>
	public static void AddParentheses(ref string code, out bool added, string name, int nameIndex, bool resultIsIndexable, bool isIndexer, bool optionalOnly)
	{
		added = false;
		int end = nameIndex + name.Length;
		int next = ModelLexer.NextNonSpace(code, end);
		if ((next > -1 && code[next] == '(' && (!resultIsIndexable || isIndexer || optionalOnly || ModelLexer.NextNonSpace(code, next + 1) == ModelLexer.MatchClose(code, next))) || Regex.IsMatch(code.Substring(0, nameIndex), @"\bAddressOf\s+([\w.]+\.)?$", RegexOptions.IgnoreCase))
			return;
		code = code.Insert(end, "()");
		added = true;
	}
}

internal static class ExpressionParser
{
	/// <summary>
	/// The '(' of the argument list after the name, past type arguments "(Of T)"; argumentPrefix
	/// is the text between. -1 without an argument list.
	/// </summary>
	public static int FindArgumentListStart(string code, int nameIndex, string name, out string argumentPrefix)
	{
		argumentPrefix = "";
		int end = nameIndex + name.Length, open = ModelLexer.NextNonSpace(code, end);
		if (open > -1 && code[open] == '(' && StringSearch.IsMatchAt(code, open + 1, "Of", true, true, true))
		{
			int close = ModelLexer.MatchClose(code, open);
			open = close < 0 ? -1 : ModelLexer.NextNonSpace(code, close + 1);
		}
		if (open < 0 || code[open] != '(')
			return -1;
		argumentPrefix = code.Substring(end, open - end);
		return open;
	}

	public static StatementContext GetStatementContext(string code, bool inLoop) => new StatementContext { IsCondition = Regex.IsMatch(code, @"^\s*(if|elif|while)\b"), InLoop = inLoop, Indentation = StringSearch.LeadingWhitespace(code) };

	public static void SplitTypeName(string text, out string typeName, out string typeArguments, out string arraySuffix) => TypeNameParser.ParseTypeName(text, out typeName, out typeArguments, out arraySuffix);

	public static string NormalizeArraySuffix(string arraySuffix) => ExpressionHelpers.NormalizeArrayBrackets(arraySuffix);
}

internal static class Brackets
{
	public static int FindClosing(string code, int open) => open < 0 ? -1 : StringSearch.MatchingBracket(code, open);
	public static string Between(string code, int open, int close) => StringSearch.BracketContents(code, open, close);
}

internal static class AccessorNaming
{
	public static string GetGetterName(string name) => PropertyAccessorNames.GetterName(name);
	public static string GetSetterName(string name) => PropertyAccessorNames.SetterName(name);
}

internal static class TypeSyntax
{
	public static bool TrySplit(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool literalsOnly, bool unknownAsObject) => TypeInference.TryInferType(expression, out typeName, out typeArguments, out arraySuffix, literalsOnly, unknownAsObject);
}

internal static class TypeParameterHelper
{
	public static string ParseTypeParameters(string typeParameters) => typeParameters.Trim().Length == 0 ? "" : TypeArguments.Format(typeParameters);

	public static string NormalizeTypeArguments(string typeArguments) => TypeArguments.Format(typeArguments);

	/// <summary>
	/// The type arguments of a call that gives none, from the arguments passed for the parameters
	/// whose type is a type parameter.
	/// </summary>
	public static string InferTypeArguments(string arguments, List<ParameterInfo> parameters)
	{
		List<string> values = ModelLexer.SplitTopLevel(arguments, ',');
		List<string> inferred = new List<string>();
		for (int i = 0; i < values.Count && i < parameters.Count; i++)
		{
			if (parameters[i].GenericContext.MentionedTypeParameterCount > 0 && parameters[i].DeclaredTypeArguments.Length == 0 && TypeInference.TryInferType(values[i].Trim(), out string typeName, out string typeArguments, out string arraySuffix, false, false))
				inferred.Add(typeName + typeArguments + arraySuffix);
		}
		return inferred.Count == 0 ? "" : "<" + string.Join(", ", inferred) + ">";
	}
}

internal static class NameRules
{
	public static bool RequiresExactCase(string name) => SourceCleanup.IsUnescapedKeyword(name);
}

internal static partial class HelperClassesVBToPython
{
	/// <summary>
	/// The named arguments of the argument list opening between start and end are written
	/// without spaces around ":=", as OptionalArguments reads them; namedArgumentText is the list.
	/// </summary>
	public static bool ConvertNamedArguments(ref string code, out string namedArgumentText, bool keepSpacing, int start, int end)
	{
		namedArgumentText = "";
		int open = code.IndexOf('(', Math.Max(0, start));
		int close = open > -1 && open <= end ? ModelLexer.MatchClose(code, open) : -1;
		if (close < 0)
			return false;
		string arguments = code.Substring(open + 1, close - open - 1);
		namedArgumentText = string.Join(",", ModelLexer.SplitTopLevel(arguments, ',').Select(a => keepSpacing ? a : Regex.Replace(a, @"^(\s*\w+)\s*:=\s*", "$1:=")));
		if (namedArgumentText == arguments)
			return false;
		code = code.Substring(0, open + 1) + namedArgumentText + code.Substring(close);
		return true;
	}

	public static void HoistExpression(ref string argument, string originalArgument, string parameterType, ref string currentLine, StringBuilder precedingStatements, List<string> bodyLines, ref int lineIndex, Dictionary<string, int> objectTypeReferences, ref bool bodyChanged, ref bool lineAppended, ref bool linesInserted, ref List<string> finishExpressionStatements, StatementContext context)
		=> ConvertByRefArgument(ref argument, originalArgument, parameterType, ref currentLine, precedingStatements, bodyLines, ref lineIndex, objectTypeReferences, ref bodyChanged, ref lineAppended, ref linesInserted, ref finishExpressionStatements, context);
}

/// <summary>
/// The code model's member as a MemberEntry, made once its declaration has been read.
/// </summary>
internal sealed partial class MemberSymbol
{
	private MemberEntry entry;
	private MethodMemberInfo info;
	private FieldMemberInfo field;

	public MemberEntry Entry => entry ?? (entry = CreateEntry());

	/// <summary>
	/// The member as the reference converters see a method, property or event; a property with
	/// parameters is converted to methods.
	/// </summary>
	public MethodMemberInfo Info => info ?? (info = CreateInfo());

	/// <summary>
	/// The member as the reference converters see a field or constant; a module's is shared.
	/// </summary>
	public FieldMemberInfo Field => field ?? (field = CreateField());

	private MemberEntry CreateEntry()
	{
		MemberEntryKind kind = Kind == MemberKind.Property ? MemberEntryKind.Properties : IsValue ? MemberEntryKind.Fields : MemberEntryKind.Methods;
		TypeNameParser.ParseTypeName(TypeName + (IsArray ? "()" : ""), out string typeName, out string typeArguments, out string arraySuffix);
		AccessLevel access = Enum.TryParse(Access.Replace(" ", ""), true, out AccessLevel level) ? level : AccessLevel.Public;
		return new MemberEntry(kind, Name, typeName, IsPrivate, IsShared, Owner?.Name ?? "", 0, (Owner?.Named(Name).Count() ?? 1) > 1, IsDefault, typeArguments, arraySuffix,
			Parameters, RequiredCount, new TypeSignature(), IsFunction || Kind == MemberKind.Property, typeName == "Nullable", false, access);
	}

	private FieldMemberInfo CreateField()
	{
		TypeNameParser.ParseTypeName(TypeName + (IsArray ? "()" : ""), out string typeName, out string typeArguments, out string arraySuffix);
		bool inModule = Owner != null && Owner.IsModule;
		return new FieldMemberInfo(Name, IsShared || inModule, Owner?.PythonPath ?? "", "", !IsPrivate, typeName, typeArguments, arraySuffix, inModule, IsReadOnly, false, Kind == MemberKind.Constant, IsPrivate, IsArray, PythonName, Rename, 0);
	}

	private MethodMemberInfo CreateInfo()
	{
		TypeNameParser.ParseTypeName(TypeName + (IsArray ? "()" : ""), out string typeName, out string typeArguments, out string arraySuffix);
		bool isProperty = Kind == MemberKind.Property, inModule = Owner != null && Owner.IsModule;
		return new MethodMemberInfo(Name, Owner?.PythonPath ?? "", "", IsFunction || isProperty ? typeName : "", typeArguments, arraySuffix, false, Kind == MemberKind.Event, isProperty, isProperty,
			inModule, inModule && !IsPrivate, IsShared, Kind == MemberKind.Constant, inModule, isProperty && !IsWriteOnly, isProperty && !IsReadOnly, isProperty && Parameters.Count > 0, Parameters.Count, RequiredCount,
			Parameters, IsDefault, PythonName, Rename, false, true, false);
	}
}
