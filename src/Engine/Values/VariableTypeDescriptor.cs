/// <summary>
/// A declared type as the value converters read it: its name, its type arguments in angle-bracket
/// form and its square array brackets (the forms TypeNameParser gives, whatever form the caller
/// passed). A nullable ("Integer?" or "Nullable(Of Integer)") is described by its underlying type
/// with IsNullable set. BuiltIn is the built-in type of a plain name; an array has none.
/// </summary>
internal class VariableTypeDescriptor
{
    public string TypeName { get; }
    public string TypeArguments { get; }
    public string ArraySuffix { get; }
    public bool IsNullable { get; }
    public BuiltInType BuiltIn { get; }

    public VariableTypeDescriptor(string typeName, string typeArguments, string arraySuffix)
    {
        TypeNameParser.ParseTypeName(typeName + typeArguments + arraySuffix, out string name, out string arguments, out string brackets);
        if (NullableTypes.IsNullableType(name) && arguments.Length > 0 && brackets.Length == 0)
        {
            IsNullable = true;
            TypeNameParser.ParseTypeName(global::TypeArguments.Unwrap(arguments), out name, out arguments, out brackets);
        }
        TypeName = name;
        TypeArguments = arguments;
        ArraySuffix = brackets;
        BuiltIn = brackets.Length == 0 ? TypeHelper.GetIntrinsicType(name) : BuiltInType.None;
    }

    /// <summary>
    /// The type as declared: a nullable is given back as Nullable of its underlying type.
    /// </summary>
    public void GetParts(out string typeName, out string typeArguments, out string arraySuffix)
    {
        typeName = IsNullable ? "Nullable" : TypeName;
        typeArguments = IsNullable ? "<" + TypeName + TypeArguments + ">" : TypeArguments;
        arraySuffix = ArraySuffix;
    }
}
