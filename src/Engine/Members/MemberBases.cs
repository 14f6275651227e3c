/// <summary>
/// A parameter as the member tables keep it: its name, how it is passed, its declared type in
/// the three parts _g3908 takes (_g333 the name, _g335 the type arguments, _g334 the array
/// brackets), the default value of an optional parameter, and the generic context the type was
/// declared in (_g778), through which _g1814._g1818 binds it at a call.
/// </summary>
internal class _g780 : IParameter
{
    public readonly string _g652;
    public readonly bool IsByRef;
    public readonly bool IsOptional;
    public readonly bool _g784;
    public readonly string DefaultValue;

    public string _g333 { get; protected set; }
    public string _g335 { get; protected set; }
    public string _g334 { get; protected set; }

    public _g734 _g778 { get; private set; }

    bool IParameter.IsOptional => IsOptional;
    string IParameter.DefaultValue => DefaultValue;

    public string Name => _g652;
    public string TypeName => _g333;
    public string TypeArguments => _g335;
    public bool IsParamArray => _g784;
    public bool IsArray => _g334.Length > 0;

    /// <summary>
    /// A ByRef parameter marked &lt;Out()&gt;, which the caller need not initialize.
    /// </summary>
    public bool IsOut { get; set; }

    public _g780(string name, string typeName, bool isByRef, bool isOptional, bool isParamArray, string typeArguments, string arraySuffix, string defaultValue, _g734 scope)
    {
        _g652 = name;
        _g333 = typeName ?? "";
        _g335 = typeArguments ?? "";
        _g334 = arraySuffix ?? "";
        IsByRef = isByRef;
        IsOptional = isOptional;
        _g784 = isParamArray;
        DefaultValue = defaultValue ?? "";
        // Each parameter keeps its own copy of the context, so clearing it for one renamed type
        // leaves the member's other parameters theirs.
        _g778 = scope == null ? new _g734() : scope._g738;
        _g788();
    }

    /// <summary>
    /// A copy that can be changed without touching this parameter, its context included.
    /// </summary>
    public _g780 _g738
    {
        get
        {
            _g780 copy = (_g780)MemberwiseClone();
            copy._g778 = _g778._g738;
            return copy;
        }
    }

    /// <summary>
    /// Called once the type parts are set or replaced: the context records again which of its type
    /// parameters the type mentions.
    /// </summary>
    protected void _g788() => _g778.Describe(_g333 + _g335 + _g334);
}

/// <summary>
/// The base of the method records HelperCodeRegistry's callers build (MethodDetails). It declares
/// no members of its own.
/// </summary>
internal abstract class _g3143
{
}
