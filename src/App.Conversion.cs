using System.Text;

/// <summary>
/// The state of the conversion that runs, and the edition switches under the names the
/// conversion code reads them by.
/// </summary>
public static partial class App
{
	/// <summary>
	/// Set to stop the conversion that runs; every pass checks it and gives up.
	/// </summary>
	public static bool CancelConversion { get; set; }
	public static bool Cancelled => CancelConversion;
	public static bool IsConvertProcessCancelled => CancelConversion;
	public static bool cancellationRequested => CancelConversion;
	public static bool CancelRequested => CancelConversion;
	public static bool IsCancelled => CancelConversion;
	public static bool IsCanceling => CancelConversion;

	/// <summary>
	/// The path of the file being converted, "" for a snippet.
	/// </summary>
	public static string CurrentFileName { get; set; } = "";

	/// <summary>
	/// True while a project or folder is converted, false for a snippet.
	/// </summary>
	public static bool IsProjectConversion { get; set; }
	public static bool IsSnippetConversion => !IsProjectConversion;
	public static bool EnableExtraAnalysis { get; set; }

	/// <summary>
	/// The line the cleanup and final passes work on, and the original line of the main pass.
	/// </summary>
	public static string ExamineLineConvert { get; set; } = "";
	public static string CurrentLine { get => ExamineLineConvert; set => ExamineLineConvert = value; }
	public static string ExamineLineSource { get; set; } = "";
	public static string CurrentProgram => ExamineLineSource;

	public static bool IsPython => PythonConversion;
	public static bool languageIsPython => PythonConversion;
	public static bool TargetIsPython => PythonConversion;
	public static bool IsToPython => PythonConversion;
	public static bool IsJava => JavaConversion;
	public static bool languageIsJava => JavaConversion;
	public static bool TargetIsJava => JavaConversion;
	public static bool JavaSource => JavaCode;
	public static bool IsCSharp => CSharpConversion;
	public static bool languageIsCSharp => CSharpConversion;
	public static bool TargetIsCSharp => CSharpConversion;
	public static bool CSharpSource => CSharpCode;
	public static bool IsCpp => CPlusConversion;
	public static bool IsToCpp => CPlusConversion;
	public static bool languageIsCpp => CPlusConversion;
	public static bool TargetIsCpp => CPlusConversion;
	public static bool CppSource => CPlusCode;
	public static bool IsVBToCSharp => VBCode && CSharpConversion;
	public static bool IsCSharpToVB => CSharpCode && VBConversion;
	public static bool IsJavaToCSharp => JavaToCSharpVersion;
	public static bool IsJavaToVB => JavaToVBVersion;

	public static string ToExtension => TargetFileExt;
	public static string FromExtension => SourceFileExt;

	public static bool IsFreeEdition => LimitedVersion;

	public static bool LineLimitReached(int size, StringBuilder output) => IsLimitedInput(size, output);
}
