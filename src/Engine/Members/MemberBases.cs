/// <summary>
/// A parameter as the member tables keep it: its name, how it is passed, its declared type in
/// the three parts InitializerValueConverter takes (DeclaredTypeName the name, DeclaredTypeArguments the type arguments, DeclaredArraySuffix the array
/// brackets), the default value of an optional parameter, and the generic context the type was
/// declared in (GenericContext), through which GenericTypeParts.TryBindMemberType binds it at a call.
/// </summary>
internal class MethodParameterBase : IParameter
{
    public readonly string ParameterName;
    public readonly bool IsByRef;
    public readonly bool IsOptional;
    public readonly bool IsParameterArray;
    public readonly string DefaultValue;

    public string DeclaredTypeName { get; protected set; }
    public string DeclaredTypeArguments { get; protected set; }
    public string DeclaredArraySuffix { get; protected set; }

    public TypeSignature GenericContext { get; private set; }

    bool IParameter.IsOptional => IsOptional;
    string IParameter.DefaultValue => DefaultValue;

    public string Name => ParameterName;
    public string TypeName => DeclaredTypeName;
    public string TypeArguments => DeclaredTypeArguments;
    public bool IsParamArray => IsParameterArray;
    public bool IsArray => DeclaredArraySuffix.Length > 0;

    /// <summary>
    /// A ByRef parameter marked &lt;Out()&gt;, which the caller need not initialize.
    /// </summary>
    public bool IsOut { get; set; }

    public MethodParameterBase(string name, string typeName, bool isByRef, bool isOptional, bool isParamArray, string typeArguments, string arraySuffix, string defaultValue, TypeSignature scope)
    {
        ParameterName = name;
        DeclaredTypeName = typeName ?? "";
        DeclaredTypeArguments = typeArguments ?? "";
        DeclaredArraySuffix = arraySuffix ?? "";
        IsByRef = isByRef;
        IsOptional = isOptional;
        IsParameterArray = isParamArray;
        DefaultValue = defaultValue ?? "";
        // Each parameter keeps its own copy of the context, so clearing it for one renamed type
        // leaves the member's other parameters theirs.
        GenericContext = scope == null ? new TypeSignature() : scope.Copy;
        RefreshGenericContext();
    }

    /// <summary>
    /// A copy that can be changed without touching this parameter, its context included.
    /// </summary>
    public MethodParameterBase Clone
    {
        get
        {
            MethodParameterBase copy = (MethodParameterBase)MemberwiseClone();
            copy.GenericContext = GenericContext.Copy;
            return copy;
        }
    }

    /// <summary>
    /// Called once the type parts are set or replaced: the context records again which of its type
    /// parameters the type mentions.
    /// </summary>
    protected void RefreshGenericContext() => GenericContext.Describe(DeclaredTypeName + DeclaredTypeArguments + DeclaredArraySuffix);
}

/// <summary>
/// The base of the method records HelperCodeRegistry's callers build (MethodDetails). It declares
/// no members of its own.
/// </summary>
internal abstract class MethodDetailsBase
{
}
