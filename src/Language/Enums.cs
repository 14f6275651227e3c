/// <summary>
/// The built-in type of a variable, literal or expression. Also named VariableType, BasicType,
/// ExpressionType. NotApplicable (a name that is no built-in
/// type) is None.
/// </summary>
public enum BuiltInType
{
	None, Boolean, Char, String, Object, Date, Int, Long, Float, Double, Decimal, IntPtr, UIntPtr,
	NotApplicable = None
}

/// <summary>
/// The kind of an open block: marked on the lines that open it and read back when the block is
/// closed. Also named BlockType and OffsetType.
/// </summary>
public enum BlockKind
{
	None, IfBlock, ElseIfBlock, ElseBlock, SelectBlock, CaseBlock, CaseElseBlock, ForBlock, WhileBlock, DoBlock,
	TryBlock, CatchBlock, FinallyBlock, SyncLockBlock, UsingBlock, SubBlock,
	ClassBlock, StructureBlock, ModuleBlock, InterfaceBlock, NamespaceBlock
}

/// <summary>
/// What a declaration-level line is; Other is an ordinary statement. Also named HeaderKind.
/// </summary>
public enum LineKind
{
	Other, ImportsStatement, NamespaceStatement, ClassHeader, StructureHeader, ModuleHeader, InterfaceHeader, EnumHeader,
	MethodHeader, AbstractMethodHeader, OlderStyleAPIDeclaration, DelegateDeclaration, AutomaticProperty, CustomEvent,
	EventDeclaration, FieldDeclaration
}

/// <summary>
/// The block statement a line holds (End, Exit, Continue, accessor and error-handling statements).
/// </summary>
public enum StatementKind
{
	None, Else, EndIf, Try, Finally, EndTry, EndWhile, EndSelect, EndUsing, EndWith, EndSyncLock,
	EndClass, EndModule, EndStructure, EndInterface, EndEnum, EndNamespace,
	EndSub, EndFunction, EndOperator, EndProperty, EndCustomEvent, Get, Set, EndGet, EndSet, EndAddHandler, EndRemoveHandler,
	ExitSub, ExitFunction, ExitOperator, ExitProperty, Return, ExitFor, ExitDo, ExitWhile, ExitTry, ExitSelect,
	ContinueFor, ContinueDo, ContinueWhile, Resume, ResumeNext, OnErrorResumeNext, OnErrorGotoMinusOne
}

/// <summary>
/// The block header a statement sits in, as the IIf conversion needs it; None is an ordinary
/// statement.
/// </summary>
public enum StatementType
{
	None, SwitchBlock, DoWhileBlock, OtherBlock
}

/// <summary>
/// A helper the converted code may need.
/// </summary>
public enum HelperClass
{
	RefObject, TryParseHelper, DisposableInterface, ControlChars, FileIOFileSystem, MainFunction
}

public enum TypeKind
{
	ClassType, DotNetStructType, InterfaceType, Enum, EnumType = Enum
}

public enum CollectionKind
{
	ArrayType, ListType, DictionaryType
}

/// <summary>
/// Where a name is looked up: inside the method, in the containing type, or anywhere.
/// </summary>
public enum Scope
{
	Local, ClassLevel, Global
}

/// <summary>
/// Why a method was renamed.
/// </summary>
public enum RenameKind
{
	None
}

public enum FieldKind
{
	None
}
