global using _g3908 = InitializerValueConverter;
global using Expression = InitializerValueConverter;
global using TypeDescriptor = InitializerValueConverter;
global using RegisteredType = TypeSymbol;
global using GenericHelper = TypeArgumentParser;
global using ExpressionBoundary = OperatorLevel;

// The other names of the value converter reach TryConvert through these forwards.
internal partial class InitializerValueConverter
{
    public bool _g3924(ref string value, string bracketContainer, bool hoistingCheckSameRank, bool compareOrToDefaultInitializer) => TryConvert(ref value, bracketContainer, hoistingCheckSameRank, compareOrToDefaultInitializer);

    public bool NewSettingVBToPython(ref string value, string bracketContainer, bool hoistingCheckSameRank, bool compareOrToDefaultInitializer) => TryConvert(ref value, bracketContainer, hoistingCheckSameRank, compareOrToDefaultInitializer);

    public bool CoerceExpression(ref string value, string bracketContainer, bool hoistingCheckSameRank, bool compareOrToDefaultInitializer) => TryConvert(ref value, bracketContainer, hoistingCheckSameRank, compareOrToDefaultInitializer);

    public void GetTypeParts(out string typeName, out string typeArguments, out string arraySuffix) => GetParts(out typeName, out typeArguments, out arraySuffix);
}
