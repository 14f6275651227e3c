internal partial class MethodParameter : MethodParameterBase
{
    /// <summary>
    /// TypeInfo is built right away from the declared names, so it is not null after construction.
    /// </summary>
    public MethodParameter(string name, bool isByRef, bool isOptional, string typeName, string typeArguments, string derivationClassName, string interfaceClassName, TypeSignature scope, bool isParamArray) : 
        base(name, typeName, isByRef, isOptional, isParamArray, typeArguments, derivationClassName, interfaceClassName, scope)
    {
        UpdateTypeInfo();
    }

    public InitializerValueConverter TypeInfo {get; private set;}

    /// <summary>
    /// Returns the base class's Clone result cast to MethodParameter.
    /// </summary>
    public MethodParameter ParentParameter
    {
        get
        {
            return (MethodParameter)base.Clone;
        }
    }

    /// <summary>
    /// Rebuilt from the current declared names, so callers that change those names call this
    /// afterwards, as SetTypeNames does.
    /// </summary>
    private void UpdateTypeInfo()
    {
        TypeInfo = new InitializerValueConverter(DeclaredTypeName, DeclaredTypeArguments, DeclaredArraySuffix);
    }

    public void SetTypeNames(string locationClassName, string derivationClassName, string interfaceClassName)
    {
        // The three class names are replaced between the Clear and RefreshGenericContext calls, and only then is
        // TypeInfo rebuilt from the new names.
        GenericContext.Clear();
        DeclaredTypeName = locationClassName;
        DeclaredTypeArguments = derivationClassName;
        DeclaredArraySuffix = interfaceClassName;
        RefreshGenericContext();
        UpdateTypeInfo();
    }

    /// <summary>
    /// Copies the declared names into locals so TryBindMemberType can rewrite them without changing
    /// this parameter. On success it returns a new converter from the bound names and sets
    /// resolved. Otherwise it returns the cached TypeInfo with resolved false.
    /// </summary>
    public InitializerValueConverter ResolveTypeInfo(string memberName, string qualifier, out bool resolved)
    {
        string locationClassName = DeclaredTypeName;
        string derivationClassName = DeclaredTypeArguments;
        string interfaceClassName = DeclaredArraySuffix;

        if(GenericTypeParts.TryBindMemberType(qualifier, GenericContext, memberName, ref locationClassName, ref derivationClassName, ref interfaceClassName, false))
        {
            resolved = true;
            return new InitializerValueConverter(locationClassName, derivationClassName, interfaceClassName);
        }
        resolved = false;
        return TypeInfo;
    }
}
