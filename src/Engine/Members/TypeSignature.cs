
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The generic context a declared type was read in: the type declaring it with its type
/// parameters, and the type parameters of the method around it. MentionedTypeParameterCount counts the ones the
/// described type mentions: in Box(Of T), "List(Of T)" gives 1 and "Integer" gives 0.
/// </summary>
internal class TypeSignature
{
    private string declaringType = "";
    private List<string> typeParameters = new List<string>();
    private List<string> methodTypeParameters = new List<string>();

    public int MentionedTypeParameterCount { get; private set; }

    public TypeSignature() {}

    public TypeSignature(string typeName, string typeArguments)
    {
        declaringType = TypeContext.Instance.GetCurrentTypeName();
        typeParameters.AddRange(TypeContext.Instance.GenericParameters);
        MemberSymbol member = CodeModel.Instance.CurrentMember;
        if (member != null)
            methodTypeParameters.AddRange(member.TypeParameters);
        Describe(typeName + typeArguments);
    }

    public TypeSignature Copy => new TypeSignature { declaringType = declaringType, typeParameters = new List<string>(typeParameters), methodTypeParameters = new List<string>(methodTypeParameters), MentionedTypeParameterCount = MentionedTypeParameterCount };

    /// <summary>
    /// Forgets the context, as for a type replaced by a concrete one: nothing binds any more.
    /// </summary>
    public void Clear()
    {
        declaringType = "";
        typeParameters.Clear();
        methodTypeParameters.Clear();
        MentionedTypeParameterCount = 0;
    }

    internal void Describe(string typeText) => MentionedTypeParameterCount = typeParameters.Concat(methodTypeParameters).Distinct(StringComparer.OrdinalIgnoreCase).Count(name => StringSearch.IndexOfWord(typeText, name, 0, false) > -1);

    /// <summary>
    /// Puts the type arguments of a use in place of the type parameters in the declared type. The
    /// method's come from typeArguments ("(Of Integer)" on the call), the declaring type's from the
    /// qualifier's type, so Box(Of T)'s "T" reached through "b As Box(Of Integer)" becomes Integer.
    /// The result is in the forms TypeNameParser gives. False, with the parts unchanged, when
    /// nothing binds.
    /// </summary>
    internal bool Bind(string typeArguments, string qualifier, bool matchCase, ref string typeName, ref string declaredArguments, ref string arraySuffix)
    {
        if (MentionedTypeParameterCount == 0)
            return false;
        var map = new Dictionary<string, string>(matchCase ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
        Map(map, methodTypeParameters, TypeArguments.Split(typeArguments ?? ""));
        Map(map, typeParameters, QualifierArguments((qualifier ?? "").Trim()));
        string bound = map.Count > 0 ? Substitute(typeName + declaredArguments + arraySuffix, map) : null;
        if (bound == null)
            return false;
        TypeNameParser.ParseTypeName(bound, out typeName, out declaredArguments, out arraySuffix);
        return true;
    }

    private static void Map(Dictionary<string, string> map, List<string> parameters, List<string> arguments)
    {
        if (arguments.Count != parameters.Count)
            return;
        for (int i = 0; i < parameters.Count; i++)
        {
            if (!map.ContainsKey(parameters[i]))
                map[parameters[i]] = arguments[i];
        }
    }

    /// <summary>
    /// "T()" with T bound to "Integer" gives "Integer[]"; "Dictionary(Of String, T)" gives
    /// "Dictionary&lt;String, Integer&gt;". Null when the type mentions no bound parameter.
    /// </summary>
    private static string Substitute(string type, Dictionary<string, string> map)
    {
        TypeNameParser.ParseTypeName(type, out string name, out string arguments, out string rank);
        if (map.TryGetValue(name, out string bound))
            return bound + rank;
        List<string> parts = TypeArguments.Split(arguments);
        bool changed = false;
        for (int i = 0; i < parts.Count; i++)
        {
            string part = Substitute(parts[i], map);
            if (part != null)
            {
                parts[i] = part;
                changed = true;
            }
        }
        return changed ? name + "<" + string.Join(", ", parts) + ">" + rank : null;
    }

    /// <summary>
    /// The type arguments the declaring type has where the member is reached through qualifier: a
    /// variable's or member's declared type, or a type written with its arguments. Without a
    /// qualifier, or through this, Me, MyClass, base or MyBase, the current type's Inherits line
    /// gives them; inside the declaring type itself there are none.
    /// </summary>
    private List<string> QualifierArguments(string qualifier)
    {
        if (qualifier.Length == 0 || new[] { "this", "Me", "MyClass", "base", "MyBase" }.Contains(qualifier, StringComparer.OrdinalIgnoreCase))
            return BaseArguments(CodeModel.Instance.CurrentType, 0);
        VariableInfo local = VariableTracker.Current.Find(qualifier);
        string typeText = local != null ? local.TypeName + local.TypeArguments : CodeModel.Instance.TypeNameOf(qualifier);
        TypeNameParser.ParseTypeName(typeText.Length > 0 ? typeText : qualifier, out string name, out string arguments, out _);
        return SameType(name, declaringType) ? TypeArguments.Split(arguments) : BaseArguments(CodeModel.Instance.FindType(name), 0);
    }

    private List<string> BaseArguments(TypeSymbol type, int depth)
    {
        if (type == null || depth > 16 || declaringType.Length == 0)
            return new List<string>();
        foreach (KeyValuePair<string, List<string>> entry in type.BaseTypeArguments)
        {
            if (SameType(entry.Key, declaringType))
                return entry.Value;
        }
        foreach (string baseName in type.BaseTypes)
        {
            List<string> arguments = BaseArguments(CodeModel.Instance.FindType(baseName), depth + 1);
            if (arguments.Count > 0)
                return arguments;
        }
        return new List<string>();
    }

    private static bool SameType(string name, string other)
    {
        name = CodeModel.BaseTypeName(name);
        other = CodeModel.BaseTypeName(other);
        return name.Length > 0 && string.Equals(name.Substring(name.LastIndexOf('.') + 1), other.Substring(other.LastIndexOf('.') + 1), StringComparison.OrdinalIgnoreCase);
    }
}
