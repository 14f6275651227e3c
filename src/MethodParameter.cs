internal partial class MethodParameter : _g780
{
    /// <summary>
    /// The type info is built in the constructor so that TypeInfo is never null after construction.
    /// </summary>
    public MethodParameter(string name, bool isByRef, bool isOptional, string typeName, string typeArguments, string derivationClassName, string interfaceClassName, _g734 scope, bool isParamArray) : 
        base(name, typeName, isByRef, isOptional, isParamArray, typeArguments, derivationClassName, interfaceClassName, scope)
    {
        UpdateTypeInfo();
    }

    public InitializerValueConverter TypeInfo {get; private set;}

    public MethodParameter ParentParameter
    {
        get
        {
            return (MethodParameter)base._g738;
        }
    }

    private void UpdateTypeInfo()
    {
        TypeInfo = new InitializerValueConverter(_g333, _g335, _g334);
    }

    public void SetTypeNames(string locationClassName, string derivationClassName, string interfaceClassName)
    {
        // The three class names are replaced between the _g739 and _g788 calls, and only then is
        // TypeInfo rebuilt from the new names.
        _g778._g739();
        _g333 = locationClassName;
        _g335 = derivationClassName;
        _g334 = interfaceClassName;
        _g788();
        UpdateTypeInfo();
    }

    public InitializerValueConverter ResolveTypeInfo(string memberName, string qualifier, out bool resolved)
    {
        string locationClassName = _g333;
        string derivationClassName = _g335;
        string interfaceClassName = _g334;

        // Locals receive the names by ref, so a failed lookup leaves the parameter's own fields
        // unchanged and returns the current TypeInfo.
        if(_g1814._g1818(qualifier, _g778, memberName, ref locationClassName, ref derivationClassName, ref interfaceClassName, false))
        {
            resolved = true;
            return new InitializerValueConverter(locationClassName, derivationClassName, interfaceClassName);
        }
        resolved = false;
        return TypeInfo;
    }
}
