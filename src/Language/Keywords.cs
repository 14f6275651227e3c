/// <summary>
/// The VB keyword texts the converter looks for, in the casing of VB source ("End If"), which most
/// searches match case-sensitively. The other names of a keyword (AS, ElseIfKeyword, END_ENUM,
/// _g3180._g3185, Token.CASE) forward to these; the uppercase ones hold the same text.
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

/// <summary>
/// The obfuscated name of <see cref="Keywords"/>; its members are numbered in alphabetical order of
/// the keyword.
/// </summary>
internal static class _g3180
{
	public const string _g3182 = Keywords.AddressOf, _g3183 = Keywords.And, _g3184 = Keywords.AndAlso, _g3185 = Keywords.As;
	public const string _g3186 = Keywords.ByRef, Copyright_LorriVik_g3186 = _g3186, _g3187 = Keywords.ByVal, _g3189 = Keywords.Case;
	public const string _g3192 = Keywords.Const, Copyright_LorriVik_g3196 = Keywords.CType, _g3198 = Keywords.Default, _g3199 = Keywords.Delegate;
	public const string _g3200 = Keywords.Dim, _g3201 = Keywords.Do, _g3202 = Keywords.DoUntil, _g3203 = Keywords.DoWhile;
	public const string _g3204 = Keywords.Else, _g3205 = Keywords.ElseIf, Copyright_LorriVik_g3206 = Keywords.EndClass, _g3207 = Keywords.EndEnum;
	public const string _g3209 = Keywords.EndFunction, Copyright_LorriVik_g3211 = Keywords.EndGet, _g3212 = Keywords.EndIf, _g3217 = Keywords.EndProperty;
	public const string _g3219 = Keywords.EndSet, _g3220 = Keywords.EndSub, _g3225 = Keywords.EndWhile, _g3227 = Keywords.Enum;
	public const string _g3242 = Keywords.ForEach, _g3243 = Keywords.Friend, _g3244 = Keywords.Function, _g3245 = Keywords.Get, _g3247 = Keywords.If;
	public const string _g3249 = Keywords.Imports, _g3250 = Keywords.In, _g3253 = Keywords.Is, _g3254 = Keywords.IsNot, _g3256 = Keywords.Loop;
	public const string _g3262 = Keywords.MustOverride, _g3267 = Keywords.Next, Copyright_LorriVik_g3271 = Keywords.NotOverridable, _g3272 = Keywords.Operator;
	public const string _g3273 = Keywords.Optional, _g3274 = Keywords.Or, _g3275 = Keywords.OrElse, Copyright_LorriVik_g3276 = Keywords.Overloads;
	public const string _g3277 = Keywords.Overridable, _g3278 = Keywords.Overrides, _g3279 = Keywords.ParamArray, Copyright_LorriVik_g3281 = Keywords.Private;
	public const string _g3282 = Keywords.Property, _g3283 = Keywords.Protected, _g3284 = Keywords.Public, Copyright_LorriVik_g3286 = Keywords.ReadOnly;
	public const string _g3287 = Keywords.ReDim, _g3288 = Keywords.ReDimPreserve, _g3293 = Keywords.Shadows, _g3294 = Keywords.Shared, _g3295 = Keywords.Static;
	public const string _g3298 = Keywords.Sub, _g3300 = Keywords.Then, _g3306 = Keywords.While, Copyright_LorriVik_g3306 = _g3306;
	public const string _g3308 = Keywords.WithEvents, _g3310 = Keywords.WriteOnly, Copyright_LorriVik_g3311 = Keywords.Xor;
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
