using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The name lists of the cleanup pass: Visual Basic's reserved words, the target's (Python's)
/// reserved words, the query keywords and the built-in functions whose casing is fixed.
/// </summary>
internal static class NameLists
{
	private static readonly string[] VBKeywords = ("AddHandler AddressOf Alias And AndAlso As Boolean ByRef Byte ByVal Call Case Catch CBool CByte CChar CDate CDbl CDec Char CInt Class CLng CObj Const Continue CSByte CShort CSng CStr CType CUInt CULng CUShort Date Decimal Declare Default Delegate Dim DirectCast Do Double Each Else ElseIf End EndIf Enum Erase Error Event Exit False Finally For Friend Function Get GetType GetXmlNamespace Global GoSub GoTo Handles If Implements Imports In Inherits Integer Interface Is IsNot Let Lib Like Long Loop Me Mod Module MustInherit MustOverride MyBase MyClass NameOf Namespace Narrowing New Next Not Nothing NotInheritable NotOverridable Object Of On Operator Option Optional Or OrElse Overloads Overridable Overrides ParamArray Partial Private Property Protected Public RaiseEvent ReadOnly ReDim REM RemoveHandler Resume Return SByte Select Set Shadows Shared Short Single Static Step Stop String Structure Sub SyncLock Then Throw To True Try TryCast TypeOf UInteger ULong UShort Using Variant Wend When While Widening With WithEvents WriteOnly Xor").Split(' ');

	/// <summary>
	/// The Visual Basic reserved words in lower case, matched without case.
	/// </summary>
	public static readonly HashSet<string> VBReservedWords = new HashSet<string>(VBKeywords.Select(word => word.ToLowerInvariant()), StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// The target's reserved words; those that are not Visual Basic words get escaped wherever
	/// they occur as names.
	/// </summary>
	public static readonly string[] PythonReservedWords = "and as assert async await break class continue def del elif else except finally for from global if import in is lambda nonlocal not or pass raise return try while with yield".Split(' ');

	/// <summary>
	/// The query keywords and the aggregate functions of query clauses.
	/// </summary>
	private static readonly HashSet<string> QueryKeywords = new HashSet<string>("Aggregate Ascending Average By Count Descending Distinct Equals From Group In Into Join Let Max Min On Order Select Skip Sum Take Where While".Split(' '), StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// The built-in functions: a "(" after one is its argument list.
	/// </summary>
	private static readonly string[] Functions = "CBool CByte CChar CDate CDbl CDec CInt CLng CObj CSByte CShort CSng CStr CUInt CULng CUShort CType DirectCast TryCast GetType IIf Asc AscW Chr ChrW Len Mid UCase LCase InStr InStrRev LBound UBound IsNothing IsNumeric IsDBNull MsgBox".Split(' ');

	/// <summary>
	/// The reserved words and the built-in functions in their usual casing, which the cleanup pass
	/// (FixKeywordCasing) restores.
	/// </summary>
	public static readonly string[] KeywordsAndFunctions = VBKeywords.Union(Functions).ToArray();

	/// <summary>
	/// The null literal written into the null-conditional rewrite.
	/// </summary>
	public const string NothingLiteral = "Nothing";

	public static bool IsVBReservedWord(string word) => VBReservedWords.Contains(word);

	public static bool IsQueryKeyword(string word) => QueryKeywords.Contains(word);

	public static bool IsPythonReservedWord(string word) => PythonReservedWords.Contains(word);

	public static bool IsBuiltInFunction(string word) => Functions.Contains(word, StringComparer.OrdinalIgnoreCase);
}
