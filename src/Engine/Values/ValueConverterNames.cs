global using Expression = InitializerValueConverter;
global using TypeDescriptor = InitializerValueConverter;
global using RegisteredType = TypeSymbol;
global using GenericHelper = TypeArgumentParser;
global using ExpressionBoundary = OperatorLevel;

// The other names of the value converter reach TryConvert through these forwards.
internal partial class InitializerValueConverter
{
    /// <summary>
    /// The value converted to the type, in its Python form: members reached through their type
    /// take their Python names ("Mode.Slow" gives "Mode.SLOW"), VB's literal suffixes go ("0.5D",
    /// "\",\"c"), and a doubled quote in a literal is escaped, as in a statement.
    /// </summary>
    public bool NewSettingVBToPython(ref string value, string bracketContainer, bool hoistingCheckSameRank, bool compareOrToDefaultInitializer)
    {
        bool converted = TryConvert(ref value, bracketContainer, hoistingCheckSameRank, compareOrToDefaultInitializer);
        CodeModel.Instance.ConvertMembers(ref value, false);
        StatementConverter.ConvertNumericLiterals(ref value);
        StringConverter.ConvertStringLiterals(ref value);
        CodeBlocks.ConvertCharacterLiterals(ref value);
        return converted;
    }

    public bool CoerceExpression(ref string value, string bracketContainer, bool hoistingCheckSameRank, bool compareOrToDefaultInitializer) => TryConvert(ref value, bracketContainer, hoistingCheckSameRank, compareOrToDefaultInitializer);

    public void GetTypeParts(out string typeName, out string typeArguments, out string arraySuffix) => GetParts(out typeName, out typeArguments, out arraySuffix);
}
