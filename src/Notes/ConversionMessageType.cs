/// <summary>
/// Every note the conversion can write. The callers know it as NoteType, WarningMessages,
/// ConversionMessages, LogStyle and CsToVbTransformation.
/// </summary>
public enum ConversionMessageType
{
    OpImplicit,
    ReDimPreserve,
    ByRefOptionalParameters,
    NoEquivalentToGetLowerBound,
    OperatorOverloadNotConverted,
    PartialMethods,
    NoPreprocessor,
    NoEquivalentToLINQQueries,
    EventCannotBeConvertedToPython,
    UnmanagedDLLAccessOlderStyle,
    UnmanagedDLLAccessNewerStyle,
    DotNetIsLetterVsPythonIsAlpha,
    DotNetIsLetterOrDigitVsPythonIsAlnum,
    FormatSpecifierIsNotConverted,
    NoEquivalentToAttributes,
    SyncLockBlock,
    NoEquivalentToXMLLiterals,
    TupleVariable,
    TupleReturningMethod,
    CouldNotResolveNamedParameters,
    LocalStaticVariablesNotConverted,
    OnErrorGoTo,
    NoEquivalentToShadows,
    NoGoto,
    ExitTry,
    ExitStatementNotMatchingImmediatelyEnclosingBlock,
    ContinueStatementNotMatchingImmediatelyEnclosingBlock,
    CatchFilter,
    TypeAliases,
    NamespaceAliases,
    ImportingType,
    NoEquivalentToObjectInitializers,
    NoEquivalentToAddHandler,
    NoEquivalentToRemoveHandler,
    NoEquivalentToYield,
    NoEquivalentToResume,
    NoEquivalentToHandlesClause,
    CouldNotConfirmAliasAsNamespaceOrType,
    StringLiteralCloseNotFound,
    TargetLanguageDoesNotAllowImportingXMLNamespaces,
    CastOfBooleanToSignedIntegerOrFloatingPoint,
    CastOfBooleanToUnsignedInteger,
    CTypeTargetIsGenericTypeParameter,
    StepIncrementNotConfirmedPositiveOrNegative,
    PossibleIntegerDivision,
    AppConvertsFromVBDotNetNotVB6,
    MyClassKeyword,
    LikeOperator,
    ReDimCouldNotBeResolved,
    ResumeStatementNotConverted,
    ResumeNextStatementNotConverted,
    OnErrorResumeNextStatementNotConverted,
    OnErrorGotoNegativeOneNotConverted,
    ExitSelectMustBeManuallyConverted,
    UnmanagedDLLAccess,
    ParameterAttributes,
    MethodOverloads,
    MultipleConstructors,
    BlockLambda
}

/// <summary>
/// The word after the product name in a note line: a task needs manual work, a warning marks code
/// that converts but may behave differently, a note only informs.
/// </summary>
public enum MessageSeverity
{
    Task,
    Warning,
    Note
}

public class ConversionMessageInfo
{
    public readonly string Text;
    public readonly MessageSeverity Severity;
    /// <summary>
    /// True where the written line differs from the source line, so the source line follows the
    /// note as "#ORIGINAL LINE: ...".
    /// </summary>
    public readonly bool ShowOriginalLine;

    public ConversionMessageInfo(string text, MessageSeverity severity, bool showOriginalLine)
    {
        Text = text;
        Severity = severity;
        ShowOriginalLine = showOriginalLine;
    }
}
