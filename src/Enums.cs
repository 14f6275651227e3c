public enum CodeLanguage
{
	FooCode,
	CSharpCode,
	VBCode,
	JavaCode,
	CPlusCode,
	PythonCode
}

/// <summary>
/// The built-in samples, listed in the main window's Samples menu in this order.
/// </summary>
public enum Sample
{
	Arrays,
	Collections,
	Delegates,
	Enums,
	ForLoops,
	GarbageInput,
	IfElse,
	Inheritance,
	Interfaces,
	LegacyFunctionReturnStyle,
	LineContinuations,
	Modules,
	NamedArguments,
	OperatorOverloading,
	OptionalParameters,
	Properties,
	SelectCase,
	StringFunctions,
	StringLiterals,
	TryCatchFinally,
	TypeComparisonAndCasting,
	WhileLoops
}

public enum SnippetColorItem
{
	KeywordItems,
	TypeItems,
	CommentItems,
	PreprocessorTermItems,
	StringLiteralItems,
	IncludeFilesOrModuleNames
}
