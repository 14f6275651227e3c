/*
 * Converts VB snippets through the same Convert helper and checks the Python text for
 * statement-level rules: loops, string concatenation, operators, library calls, comments and
 * converter notes. One test runs python3 -m py_compile on the output, so it needs that interpreter
 * on the machine. Tests that switch the free edition or output options on restore them in finally
 * blocks, because those settings are static.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class ConversionRuleTests
{
	private static string Convert(string vb)
	{
		App.LimitedVersion = false;
		return PythonConverter.ConvertSnippet(vb).Replace("\r\n", "\n");
	}

	[Fact]
	public void OwnClassConvertsToPythonThatCompiles()
	{
		string python = Convert("Public Class Counter\r\n    ' counts things\r\n    Private total As Integer\r\n\r\n    Public Sub Add(ByVal n As Integer)\r\n        For i As Integer = 1 To n\r\n            total = total + i ' running sum\r\n        Next\r\n        Dim other As New Counter()\r\n        With other\r\n            If .total = 0 Then\r\n                .total = 1\r\n            End If\r\n        End With\r\n    End Sub\r\nEnd Class\r\n");
		// An inclusive VB range 1 To n becomes range(1, n + 1), because Python's upper bound is
		// exclusive.
		Assert.Contains("for i in range(1, n + 1):", python);
		// Members written with a leading dot inside With other are qualified by the With target
		// and renamed as private.
		Assert.Contains("\n        if other._total == 0:\n            other._total = 1", python);
		// The Python text goes to a random temp file, and py_compile's exit code 0 shows the whole
		// output is valid syntax.
		string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".py");
		File.WriteAllText(file, python);
		using (Process compile = Process.Start(new ProcessStartInfo("python3", "-m py_compile \"" + file + "\"") { UseShellExecute = false }))
		{
			compile.WaitForExit();
			Assert.Equal(0, compile.ExitCode);
		}
	}

	[Fact]
	public void ContinuedLinesAreJoined()
	{
		string python = Convert("Dim total As Integer = 1 + _\r\n    2\r\nDim s As String = \"a\" &\r\n    \"b\"\r\n");
		// An explicit " _" continuation and an implicit one after & are both joined onto one line.
		Assert.Contains("total = 1 + 2\n", python);
		Assert.Contains("s = \"a\" + \"b\"", python);
	}

	[Fact]
	public void ConcatenatedNumbersBecomeText()
	{
		string python = Convert("Class K\r\n    Function Square(ByVal n As Integer) As Integer\r\n        Return n * n\r\n    End Function\r\n    Sub F(ByVal x As Integer, ByVal s As String)\r\n        Console.WriteLine(\"sq=\" & Square(x) & s & (x + 1) & s.Length)\r\n    End Sub\r\nEnd Class\r\n");
		// Numeric operands of & are wrapped in str, a parenthesized operand keeps its parentheses
		// inside str, and Length becomes len.
		Assert.Contains("print(\"sq=\" + str(self.Square(x)) + s + str((x + 1)) + str(len(s)))", python);
		python = Convert("Dim i As Integer = 2\r\nDim lst As New List(Of Integer)\r\nConsole.WriteLine(\"Item \" & i + 1 & \" \" & Len(\"ab\") & lst(0))\r\n");
		// & binds more loosely than +, so i + 1 is evaluated first and wrapped whole, as str(i +
		// 1).
		Assert.Contains("print(\"Item \" + str(i + 1) + \" \" + str(len(\"ab\")) + str(lst[0]))", python);
		python = Convert("Dim s As String = \"abc\"\r\nConsole.WriteLine(\"Has: \" & s.StartsWith(\"a\") & (s = \"abc\") & s)\r\n");
		// Boolean results joined with text are also wrapped in str.
		Assert.Contains("print(\"Has: \" + str(s.startswith(\"a\")) + str((s == \"abc\")) + s)", python);
		// Integer.Parse becomes int and ^ becomes **, and both are wrapped in str.
		Assert.Contains("print(str(int(\"5\")) + str(2 ** 2))", Convert("Console.WriteLine(Integer.Parse(\"5\") & 2 ^ 2)\r\n"));
		// String.Compare becomes the sign expression (s > "a") - (s < "a"); the Replace strips the
		// leading empty-string join before the check.
		Assert.Contains("print(str(((s > \"a\") - (s < \"a\"))))", Convert("Dim s As String = \"b\"\r\nConsole.WriteLine(\"\" & String.Compare(s, \"a\"))\r\n").Replace("\"\" + ", ""));
	}

	[Fact]
	public void NumbersJoinedToACharFieldStayWhole()
	{
		string python = Convert("Module P\r\n    Private sep As Char = \"-\"c\r\n    Sub Main()\r\n        Console.WriteLine(sep & 12)\r\n        sep = \"xy\"\r\n    End Sub\r\nEnd Module\r\n");
		// A Char field joined with & is already text, so only 12 is wrapped, and assigning "xy" to
		// the Char keeps only its first character, [0].
		Assert.Contains("print(P._sep + str(12))\n        P._sep = \"xy\"[0]", python);
	}

	[Fact]
	public void ConvertCallsAndIsComparisonsJoinedWithTextAreMadeText()
	{
		string python = Convert("Dim s As String = \"42\"\r\nDim o As Object = s\r\nConsole.WriteLine(\"n=\" & Convert.ToInt32(s) & Convert.ToDouble(s) & Convert.ToString(1) & (o Is s) & (o IsNot Nothing))\r\n");
		// Convert calls become int, float and str, Is becomes ==, IsNot Nothing becomes is not
		// None, and all of them are wrapped in str.
		Assert.Contains("print(\"n=\" + str(int(s)) + str(float(s)) + str(1) + str((o == s)) + str((o is not None)))", python);
	}

	[Fact]
	public void UpperBoundIsGroupedBesideTighterOperators()
	{
		string python = Convert("Dim a() As Integer = {1, 2}\r\nFor i As Integer = 0 To UBound(a)\r\n    Console.WriteLine(2 * UBound(a) + a(i))\r\nNext\r\n");
		// UBound(a) is len(a) - 1, and the +1 from the inclusive bound cancels it to len(a); next
		// to 2 * it is kept in parentheses.
		Assert.Contains("for i in range(0, len(a)):\n    print(2 * (len(a) - 1) + a[i])", python);
	}

	[Fact]
	public void TypeTestsNamePythonTypes()
	{
		string python = Convert("Dim o As Object = 1\r\nIf TypeOf o Is String OrElse TypeOf o Is List(Of Integer) Then\r\n    o = TryCast(o, String)\r\nEnd If\r\n");
		// TypeOf tests become isinstance with Python types, the generic List becomes list, and
		// TryCast becomes a conditional that gives None.
		Assert.Contains("if isinstance(o, str) or isinstance(o, list):\n    o = o if isinstance(o, str) else None", python);
		Assert.Contains("print(type(o).__name__)", Convert("Dim o As Object = 1\r\nConsole.WriteLine(o.GetType().Name)\r\n"));
	}

	[Fact]
	public void CaseValuesThatAreComparisonsAreComparedWhole()
	{
		string python = Convert("Sub Check(ByVal n As Integer)\r\n    Select Case True\r\n        Case n = 0, n <> 1\r\n            Go()\r\n        Case 5\r\n            Go()\r\n    End Select\r\nEnd Sub\r\n");
		// Under Select Case True each comparison is compared whole against True, and
		// comma-separated values are joined with or.
		Assert.Contains("if (True == (n == 0)) or (True == (n != 1)):", python);
		// A plain value is compared directly, with no extra parentheses.
		Assert.Contains("elif True == 5:", python);
	}

	[Fact]
	public void NestedPostTestLoopsKeepTheirOwnConditions()
	{
		string python = Convert("Dim r As Integer = 0\r\nDo\r\n    Dim c As Integer = 0\r\n    Do\r\n        c += 1\r\n    Loop While c < 3\r\n    r += 1\r\nLoop Until r >= 2\r\n");
		// The inner post-test loop gets its own flag, loop_condition2, and Loop Until stores the
		// negated test, not(r >= 2).
		Assert.Contains("    while loop_condition2:\n        c += 1\n        loop_condition2 = c < 3\n    r += 1\n    loop_condition = not(r >= 2)", python);
		// Exit Do and Exit For each become a break at their own nesting level.
		Assert.Contains("        break\n    if x == 2:\n        break", Convert("For x As Integer = 1 To 3\r\n    Do\r\n        Exit Do\r\n    Loop While True\r\n    If x = 2 Then Exit For\r\nNext\r\n"));
	}

	[Fact]
	public void MultiLineLambdasAreCommentedOutThroughTheirOwnEnd()
	{
		// The commented-out lambda runs to its own End Function, past the nested lambda's End Sub,
		// and the following Go() is code again.
		Assert.Contains("#    End Sub\n#    return 1\n#End Function\nGo()", Convert("Dim f As Func(Of Integer) = Function()\r\n    Dim a As Action = Sub()\r\n        Go()\r\n    End Sub\r\n    Return 1\r\nEnd Function\r\nGo()\r\n"));
	}

	[Fact]
	public void NullConditionalCallsRunOnlyPastNothing()
	{
		// Each ?. step becomes a nested is-not-None check, so Show runs only when both e and
		// e.NextNode are set.
		Assert.EndsWith("if e is not None:\n    if e.NextNode is not None:\n        e.NextNode.Show()", Convert("Dim e As Node = Nothing\r\ne?.NextNode?.Show()\r\n").TrimEnd());
	}

	[Fact]
	public void LiteralTypeSuffixesAreDropped()
	{
		Assert.Contains("price = 19.99\nn = 5\nz = 0.5", Convert("Dim price As Decimal = 19.99D\r\nDim n As Long = 5L\r\nDim z As Single = 0.5F\r\n"));
	}

	[Fact]
	public void AndIsBitwiseBetweenIntegersAndLogicalBetweenTests()
	{
		string python = Convert("Dim flags As Integer = 1\r\nDim a As Integer = 1\r\nIf (flags And 4) <> 0 And a > 0 Then\r\n    a = flags And Not 4\r\nEnd If\r\n");
		// And between integers becomes &, and between comparisons becomes and; Not 4 on an integer
		// becomes ~4.
		Assert.Contains("if (flags & 4) != 0 and a > 0:\n    a = flags & ~4", python);
	}

	[Fact]
	public void CharTestsAreMethodsOfTheCharacterWithTheirNote()
	{
		string python = Convert("Dim c As Char = \"a\"c\r\nIf Char.IsLetter(c) Then Console.WriteLine(Char.ToUpper(c))\r\n");
		Assert.Contains("#VB TO PYTHON CONVERTER WARNING: .NET 'isLetter' is not identical to Python 'isalpha'", python);
		// Char.IsLetter and Char.ToUpper become string methods on c, with the warning above.
		Assert.Contains("if c.isalpha():\n    print(c.upper())", python);
	}

	[Fact]
	public void CustomFormatsAreLeftWithTheirNote()
	{
		string python = Convert("Dim p As Double = 3.5\r\nConsole.WriteLine(p.ToString(\"F2\"))\r\nConsole.WriteLine(p.ToString(\"0.00\"))\r\n");
		// The standard format F2 maps to ".2f", while the custom "0.00" is left as written under a
		// task note.
		Assert.Contains("print(format(p, \".2f\"))\n#VB TO PYTHON CONVERTER TASK: The '...' format specifier is not converted to Python:\nprint(p.ToString(\"0.00\"))", python);
		// FormatNumber with 1 digit becomes a comma-grouped ".1f" format.
		Assert.Contains("print(format(1234.5, \",.1f\"))", Convert("Console.WriteLine(FormatNumber(1234.5, 1))\r\n"));
	}

	[Fact]
	public void AttributesAndLowerBoundsLeaveTheirNote()
	{
		string python = Convert("<Serializable()> Public Class A\r\n    <Obsolete(\"x\")> Public Sub M()\r\n        Dim a() As Integer = {1}\r\n        Console.WriteLine(a.GetLowerBound(0))\r\n    End Sub\r\nEnd Class\r\n");
		Assert.Contains("#VB TO PYTHON CONVERTER TASK: There is no equivalent to 'GetLowerBound' in Python:", python);
		Assert.Contains("#VB TO PYTHON CONVERTER TASK: VB attributes do not have Python equivalents:\n#ORIGINAL LINE: <Serializable()> Public Class A\nclass A:", python);
		// Attributes are dropped with a note, and the method is still converted.
		Assert.Contains("    def M(self):", python);
	}

	[Fact]
	public void DatesUseTheDatetimeModule()
	{
		string python = Convert("Dim d As DateTime\r\nDim e As DateTime = d.AddDays(1)\r\nConsole.WriteLine(e.Month & \"/\" & e.Day)\r\n");
		// An uninitialized DateTime is datetime.min, AddDays adds a timedelta, and Month and Day
		// become lowercase attributes.
		Assert.Contains("d = datetime.datetime.min\ne = (d + datetime.timedelta(days=1))\nprint(str(e.month) + \"/\" + str(e.day))", python);
	}

	[Fact]
	public void StringBuilderIsAListOfItsParts()
	{
		string python = Convert("Dim sb As New StringBuilder()\r\nsb.Append(1)\r\nsb.AppendLine(\"!\")\r\nConsole.WriteLine(sb.ToString())\r\n");
		// A StringBuilder becomes a list of parts: Append adds str(1), AppendLine adds "\n", and
		// ToString joins the parts.
		Assert.Contains("sb = []\nsb.append(str(1))\nsb.append(\"!\" + \"\\n\")\nprint(\"\".join(sb))", python);
	}

	[Fact]
	public void ChainedAppendsExtendTheBuilderInOrder()
	{
		string python = Convert("Dim n As Integer = 7\r\nDim sb As New StringBuilder()\r\nsb.AppendLine(\"a\").Append(n).AppendLine()\r\n");
		// A chain of appends becomes one extend with the parts in call order, and the empty
		// AppendLine contributes "\n" alone.
		Assert.Contains("sb.extend([\"a\" + \"\\n\", str(n), \"\\n\"])", python);
	}

	[Fact]
	public void SplitAtSeveralSeparatorsIsARegularExpressionSplit()
	{
		string python = Convert("Dim s As String = \"a,b;;c\"\r\nDim p() As String = s.Split(New Char() {\",\"c, \";\"c}, StringSplitOptions.RemoveEmptyEntries)\r\nDim q() As String = s.Split(\",\"c)\r\nDim r() As String = s.Split(New String() {\", \"}, StringSplitOptions.None)\r\n");
		// Several separator characters become a re.split pattern joined with |, RemoveEmptyEntries
		// filters out empty parts, and a single separator stays str.split.
		Assert.Contains("p = [part for part in re.split(\",|;\", s) if part]\nq = s.split(\",\")\nr = s.split(\", \")", python);
	}

	[Fact]
	public void ControlCharacterConstantsInStatementsBecomeLiterals()
	{
		string python = Convert("Sub Show(ByVal s As String)\r\n    Console.Write(\"vbTab \" & s & vbCrLf & ControlChars.Quote & Constants.vbTab, \"x\")\r\n    Show(vbNullString)\r\nEnd Sub\r\n");
		// vbTab inside a literal is left alone, while the control constants become escape
		// literals, Console.Write gets end="", and vbNullString becomes "".
		Assert.Contains("print(\"vbTab \" + s + \"\\r\\n\" + '\"' + \"\\t\", \"x\", end=\"\")\n    self.Show(\"\")", python);
	}

	[Fact]
	public void QuoteCharacterLiteralsLoseTheirSuffix()
	{
		string python = Convert("Sub Show(ByVal s As String)\r\n    Dim q As Char = \"\"\"\"c\r\n    Console.WriteLine(s.Trim(\"\"\"\"c) & \"say \"\"c\"\" now\")\r\nEnd Sub\r\n");
		// Doubled quotes in VB literals become \" escapes, and the c suffix is dropped.
		Assert.Contains("q = \"\\\"\"\n    print(s.strip(\"\\\"\") + \"say \\\"c\\\" now\")", python);
	}

	[Fact]
	public void DefaultsWithDoubledQuotesAreEscaped()
	{
		string python = Convert("Sub Show(Optional ByVal t As String = \"say \"\"hi\"\"\", Optional ByVal q As Char = \"\"\"\"c)\r\nEnd Sub\r\n");
		Assert.Contains("def Show(self, t = \"say \\\"hi\\\"\", q = \"\\\"\"):", python);
	}

	[Fact]
	public void InterpolatedHolesConvertAsCode()
	{
		string python = Convert("Class K\r\n    Private _n As Integer = 5\r\n    Public Property Name As String = \"ann\"\r\n    Function Show(ByVal x As Double) As String\r\n        Return $\"{Name.ToUpper()} {_n & \"!\"} [{x,6:F1}] {{n}}\"\r\n    End Function\r\nEnd Class\r\n");
		// Holes are converted as code: Name.ToUpper becomes upper, & becomes +, x,6:F1 becomes
		// :>6.1f, and {{n}} stays escaped.
		Assert.Contains("return f\"{self.Name.upper()} {str(self.__n) + '!'} [{x:>6.1f}] {{n}}\"", python);
	}

	[Fact]
	public void ImportedRuntimeTypesReachTheirHelperClass()
	{
		string python = Convert("Imports Microsoft.VisualBasic.ControlChars\r\nModule Text\r\n    Sub Main()\r\n        Console.WriteLine(\"a\" & Tab & \"b\")\r\n    End Sub\r\nEnd Module\r\n");
		// A member of an imported runtime class is qualified by that class, and the class is
		// emitted into the output.
		Assert.Contains("print(\"a\" + ControlChars.Tab + \"b\")", python);
		Assert.Contains("class ControlChars:\n    CrLf = \"\\r\\n\"", python);
		python = Convert("Imports Microsoft.VisualBasic.FileIO.FileSystem\r\nModule Files\r\n    Sub Main()\r\n        WriteAllText \"n.txt\", \"hi\", False\r\n        Console.WriteLine(\"has \" & FileExists(\"n.txt\"))\r\n    End Sub\r\nEnd Module\r\n");
		// Imported FileSystem calls are qualified, and the call written without parentheses gets
		// them.
		Assert.Contains("FileSystem.WriteAllText(\"n.txt\", \"hi\", False)\n        print(\"has \" + str(FileSystem.FileExists(\"n.txt\")))", python);
		Assert.Contains("class FileSystem:", python);
	}

	[Fact]
	public void CommentsBecomePythonComments()
	{
		string python = Convert("' a comment\r\nx = 1 ' trailing\r\nREM old style\r\n");
		// REM loses its keyword, and the whole output is exactly these three lines.
		Assert.Equal("# a comment\nx = 1 # trailing\n#old style", python.TrimEnd('\n'));
	}

	[Fact]
	public void NoteStandsOnceAboveItsLineWithTheOriginal()
	{
		string python = Convert("Try\r\n    Exit Try\r\nCatch\r\nEnd Try\r\n");
		string note = "#VB TO PYTHON CONVERTER TASK: 'Exit Try' statements have no equivalent in Python:\n#ORIGINAL LINE: Exit Try\n    Exit Try";
		Assert.Contains(note, python);
		// The first and last index of "TASK:" are equal, so the note appears exactly once.
		Assert.Equal(python.IndexOf("TASK:"), python.LastIndexOf("TASK:"));
	}

	[Fact]
	public void FreeEditionConvertsNoCodeLine()
	{
		try
		{
			// ConvertSnippet is called directly because Convert would reset the flag; finally sets
			// it back for the other tests.
			App.LimitedVersion = true;
			string python = PythonConverter.ConvertSnippet("Dim total As Integer = 1 + 2\r\n");
			Assert.DoesNotContain("total = 1 + 2", python);
			Assert.Contains("could not be converted", python);
		}
		finally
		{
			App.LimitedVersion = false;
		}
	}

	[Fact]
	public void MiscellaneousOptionsChangeTheConversion()
	{
		const string vb = "Sub Check(ByVal x As Integer)\r\n    Select Case x\r\n        Case 1\r\n            Go()\r\n    End Select\r\nEnd Sub\r\n";
		try
		{
			// These options are static, so they are reset in finally, and the final assertion
			// checks that the default if chain returns.
			Options.Dest.UseTabs = true;
			Options.Python.IncludeTypeHints = true;
			Options.Python.ConvertToMatchCase = true;
			string python = Convert(vb);
			// Type hints add int for the parameter and -> None for the Sub, and tabs indent the
			// match arms.
			Assert.Contains("def Check(self, x: int) -> None:", python);
			Assert.Contains("\tmatch x:\n\t\tcase 1:\n\t\t\tGo()", python);
		}
		finally
		{
			Options.Dest.UseTabs = false;
			Options.Python.IncludeTypeHints = false;
			Options.Python.ConvertToMatchCase = false;
		}
		Assert.Contains("    if x == 1:\n        Go()", Convert(vb));
	}
}
