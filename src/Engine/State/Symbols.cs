using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A member's name and parameter types. The sets of these that RegisterType and BeginType share
/// hold the declarations themselves (MemberSymbol), one entry per declaration, so two overloads
/// with the same parameter types still count twice.
/// </summary>
internal class MemberSignature
{
    public string Name = "";
    public List<string> ParameterTypes = new List<string>();

    public bool SameSignature(MemberSignature other) => string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && ParameterTypes.SequenceEqual(other.ParameterTypes, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The last parameter is a ParamArray, so a call may pass more arguments than parameters.
    /// </summary>
    public bool HasParamArray;

    /// <summary>
    /// The type a member moved to (an extension method's class) and whether the code declares it.
    /// </summary>
    public string ContainingType = "";
    public bool IsContainingTypeKnown;

    public void SetContainingType(string typeName)
    {
        ContainingType = typeName ?? "";
        IsContainingTypeKnown = false;
    }

    public void MarkContainingTypeKnown() => IsContainingTypeKnown = true;

    public MemberSignature Copy => new MemberSignature { Name = Name, ParameterTypes = new List<string>(ParameterTypes), HasParamArray = HasParamArray, ContainingType = ContainingType, IsContainingTypeKnown = IsContainingTypeKnown };
}

internal sealed partial class MemberSymbol : MemberSignature
{
    public enum MemberKind { Field, Constant, Method, Property, Event, Operator, Constructor, EnumMember }

    public MemberKind Kind;
    public string Access = "", SetterAccess = "";
    public bool IsShared, IsDefault, IsReadOnly, IsWriteOnly, IsAbstract, IsArray, IsFunction;
    public string TypeName = "";
    /// <summary>
    /// The first interface member named in the Implements clause, as written ("I.M").
    /// </summary>
    public string ImplementedName = "";
    public List<MethodParameter> Parameters = new List<MethodParameter>();
    public List<string> TypeParameters = new List<string>();
    public TypeSymbol Owner;
    public RenameKind Rename;
    internal bool Entered;
    /// <summary>
    /// Met by the main pass but not by the scan: a member the conversion wrote itself, such as the
    /// constructor PythonConversion.AddDefaultConstructor adds for the field initializers.
    /// </summary>
    internal bool Generated;

    public bool IsPrivate => string.Equals(Access, "Private", StringComparison.OrdinalIgnoreCase);

    public bool IsCallable => Kind == MemberKind.Method || Kind == MemberKind.Operator || Kind == MemberKind.Constructor;

    public bool IsValue => Kind == MemberKind.Field || Kind == MemberKind.Constant || Kind == MemberKind.EnumMember;

    public int RequiredCount => Parameters.Count(p => !p.IsOptional && !p.IsParamArray);

    /// <summary>
    /// The name the member has in Python: private members get the underscore prefix the options ask
    /// for, constants and enum members may be upper-cased, properties are read through their getter.
    /// </summary>
    public string PythonName
    {
        get
        {
            switch (Kind)
            {
                case MemberKind.Constructor:
                    return "__init__";
                case MemberKind.Operator:
                    return CodeModel.OperatorMethodName(Name, Parameters.Count == 1);
                case MemberKind.Property:
                    return GetterName;
                case MemberKind.EnumMember:
                    return Options.Python.EnumItemsAllCaps ? Name.ToUpperInvariant() : Name;
                case MemberKind.Constant:
                    return PrivatePrefix + (Options.Python.ConstantsAllCaps ? Name.ToUpperInvariant() : Name);
                default:
                    return PrivatePrefix + Name;
            }
        }
    }

    private string PrivatePrefix => Underscores(IsPrivate);

    private static string Underscores(bool isPrivate) => isPrivate ? new string('_', Math.Max(0, Options.Python.PrivateUnderscores)) : "";

    /// <summary>
    /// A default property (VB indexer) is read with get(...) and written with set(...).
    /// </summary>
    public string GetterName => IsDefault ? "get" : PropertyAccessorNames.GetterName(Name);

    /// <summary>
    /// A setter declared "Private Set" is a private method of its own (SetterAccess).
    /// </summary>
    public string SetterName => IsDefault ? "set" : Underscores(string.Equals(SetterAccess, "Private", StringComparison.OrdinalIgnoreCase)) + PropertyAccessorNames.SetterName(Name);

    public MethodParameter FindParameter(string name) => Parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// A declared type as the code model keeps it: a ClassInfo (name, container, kind, base types,
/// type parameters, operators) with its members and the path Python reaches it by.
/// </summary>
internal class TypeSymbol : ClassInfo
{
    public TypeSymbol() : base("", "", TypeKind.ClassType, new List<string>()) {}

    public string FullName = "";

    /// <summary>
    /// The file of a folder or project that declares the type at its top level; "" otherwise.
    /// </summary>
    public string SourceFile = "";

    /// <summary>
    /// How Python reaches the type: namespace classes and enclosing types, then the name.
    /// </summary>
    public string PythonPath = "";

    public bool IsModule, IsAbstract;
    public bool IsEnum => Kind == TypeKind.Enum;
    public TypeSymbol Outer;
    public HashSet<MemberSignature> Members = new HashSet<MemberSignature>();
    public List<string> TypeParameterNames = new List<string>();
    public Dictionary<string, List<string>> BaseTypeArguments = new Dictionary<string, List<string>>();

    public IEnumerable<MemberSymbol> All => Members.OfType<MemberSymbol>();

    public int ConstructorCount => All.Count(m => m.Kind == MemberSymbol.MemberKind.Constructor && !m.IsShared && !m.Generated);

    public MemberSymbol DefaultProperty => All.FirstOrDefault(m => m.IsDefault && m.Kind == MemberSymbol.MemberKind.Property);

    /// <summary>
    /// The members of this type with the name, in declaration order, without base types.
    /// </summary>
    public IEnumerable<MemberSymbol> Named(string name) => All.Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// A delegate type, written as a small class whose invoke passes its arguments on.
/// Parameters is the Python parameter list with its parentheses, for example "(i)".
/// </summary>
internal sealed class DelegateSymbol : TypeSymbol
{
    public string Parameters = "()";
    public bool IsFunction;
}

/// <summary>
/// A local variable or parameter as the variable tracker records it. PythonName is set only when
/// the variable has to be written under another name.
/// </summary>
internal sealed class VariableInfo
{
    public string Name = "";
    public int Level;
    public string TypeName = "";
    public string TypeArguments = "";
    public string ArrayBrackets = "";
    public bool IsLoopVariable, IsConstant;
    public string PythonName = "";
}

/// <summary>
/// Where a statement stands, so that a statement generated for it (a ByRef holder, a temporary)
/// can be put before or after it: a plain statement, a condition of a block header, inside a loop.
/// </summary>
internal sealed class StatementContext
{
    public bool IsStatement = true;
    public bool IsCondition;
    public bool InLoop;
    public string Indentation = "";
}
