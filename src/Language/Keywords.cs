/// <summary>
/// The VB keyword texts the converter looks for, in the casing of VB source ("End If"), which most
/// searches match case-sensitively. The other names of a keyword (AS, ElseIfKeyword, END_ENUM,
/// Keywords.As, Token.CASE) forward to these; the uppercase ones hold the same text.
/// </summary>
internal static class Keywords
{
	public const string AddHandler = "AddHandler", AddressOf = "AddressOf", And = "And", AndAlso = "AndAlso", As = "As";
	public const string ByRef = "ByRef", ByVal = "ByVal", Case = "Case", CaseElse = "Case Else", Catch = "Catch", Class = "Class";
	public const string Const = "Const", ContinueDo = "Continue Do", ContinueFor = "Continue For", ContinueWhile = "Continue While";
	public const string CType = "CType", Default = "Default", Delegate = "Delegate", Dim = "Dim";
	public const string Do = "Do", DoUntil = "Do Until", DoWhile = "Do While", Else = "Else", ElseIf = "ElseIf";
	public const string EndClass = "End Class", EndEnum = "End Enum", EndFunction = "End Function", EndGet = "End Get", EndIf = "End If";
	public const string EndProperty = "End Property", EndSelect = "End Select", EndSet = "End Set", EndSub = "End Sub", EndWhile = "End While";
	public const string Enum = "Enum", ExitDo = "Exit Do", ExitFor = "Exit For", ExitSelect = "Exit Select", ExitTry = "Exit Try", ExitWhile = "Exit While";
	public const string For = "For", ForEach = "For Each", Friend = "Friend", Function = "Function", Get = "Get";
	public const string If = "If", IIF = "IIf", Implements = "Implements", Imports = "Imports", In = "In", Inherits = "Inherits";
	public const string Interface = "Interface", Is = "Is", IsNot = "IsNot", Loop = "Loop", LoopUntil = "Loop Until", LoopWhile = "Loop While";
	public const string Module = "Module", MustInherit = "MustInherit", MustOverride = "MustOverride", Next = "Next";
	public const string NotInheritable = "NotInheritable", NotOverridable = "NotOverridable", Nothing = "Nothing", Of = "Of";
	public const string Operator = "Operator", Optional = "Optional", Or = "Or", OrElse = "OrElse", Overloads = "Overloads";
	public const string Overridable = "Overridable", Overrides = "Overrides", ParamArray = "ParamArray", Partial = "Partial";
	public const string Private = "Private", Property = "Property", Protected = "Protected", Public = "Public";
	public const string RaiseEvent = "RaiseEvent", ReadOnly = "ReadOnly", ReDim = "ReDim", ReDimPreserve = "ReDim Preserve", RemoveHandler = "RemoveHandler";
	public const string SelectCase = "Select Case", Set = "Set", Shadows = "Shadows", Shared = "Shared", Static = "Static", Step = "Step";
	public const string Structure = "Structure", Sub = "Sub", SyncLock = "SyncLock", Then = "Then", Throw = "Throw", To = "To", TypeOf = "TypeOf";
	public const string Using = "Using", While = "While", With = "With", WithEvents = "WithEvents", WriteOnly = "WriteOnly", Xor = "Xor", Yield = "Yield";

	/// <summary>The For header up to the loop variable ("For i = ..."), with its trailing space.</summary>
	public const string FOR_HEADER = For + " ";

	/// <summary>The name of a generated default-property getter ("Function get(...)").</summary>
	public const string GetterPrefix = "get";

	public const string AS = As, IS = Is, IS_NOT = IsNot, END_ENUM = EndEnum, PRIVATE = Private, PUBLIC = Public, STEP = Step, TO = To;

	public const string CaseKeyword = Case, CaseElseKeyword = CaseElse, CatchKeyword = Catch, ElseKeyword = Else, ElseIfKeyword = ElseIf;
	public const string EndClassKeyword = EndClass, EndIfKeyword = EndIf, EndSelectKeyword = EndSelect, EndSubKeyword = EndSub, EndWhileKeyword = EndWhile;
	public const string ImplementsKeyword = Implements, InheritsKeyword = Inherits, LoopKeyword = Loop, LoopUntilKeyword = LoopUntil, LoopWhileKeyword = LoopWhile, NextKeyword = Next;
	public const string EndInterfaceKeyword = "End Interface", EndModuleKeyword = "End Module", EndNamespaceKeyword = "End Namespace", EndStructureKeyword = "End Structure";
	public const string EndSyncLockKeyword = "End SyncLock", EndTryKeyword = "End Try", EndUsingKeyword = "End Using", FinallyKeyword = "Finally";
}

internal static class Token
{
	public const string CASE = Keywords.Case, CASE_ELSE = Keywords.CaseElse, CTYPE = Keywords.CType, IS = Keywords.Is;
	public const char PERIOD = '.';
}

internal static class VBKeyword
{
	public const string NOTHING = Keywords.Nothing;
}

/// <summary>
/// Target-side tokens of the statement converter. NOTHING is the null literal that Nothing becomes
/// inside the converter; PythonConversion later writes it as None.
/// </summary>
internal static class BaseConverter
{
	public const string COLON = ":", NOTHING = "null";
}
