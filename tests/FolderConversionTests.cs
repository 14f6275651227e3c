/*
 * Runs the VB-to-Python converter end to end on throwaway folders under the temp path. Most tests
 * build sources with WriteSources and run CommandLineInterface.Convert through ConvertOnConsole.
 * They then check the written .py files or the captured console text. ConvertOnConsole changes
 * process-wide state: the console writer, App.LimitedVersion and Program.IsCommandLine. Tests that
 * need the window set Program.MainForm and clear it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VBtoPython;
using Xunit;

public class FolderConversionTests
{
	/// <summary>
	/// A random name under the temp path gives each test its own empty folder, so runs never see
	/// each other's output.
	/// </summary>
	private static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(folder);
		return folder;
	}

	private static string ConvertOnConsole(string from, string to)
	{
		// The writer is kept so finally can put it back even when Convert throws; otherwise every
		// later console write in the run would land in this StringWriter.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		App.LimitedVersion = false;
		Program.IsCommandLine = true;
		try
		{
			CommandLineInterface.Convert(from, to);
		}
		finally
		{
			// Only IsCommandLine is reset; LimitedVersion stays false.
			Program.IsCommandLine = false;
			Console.SetOut(console);
		}
		return output.ToString();
	}

	private static string WriteSources(string folder)
	{
		// Greeter sits in a subfolder so tests can check that the relative layout is kept, e.g.
		// Sub/Greeter.vb becomes Sub/Greeter.py.
		Directory.CreateDirectory(Path.Combine(folder, "Sub"));
		File.WriteAllText(Path.Combine(folder, "Counter.vb"), "Public Class Counter\r\n    Private total As Integer\r\n    Public Sub Add(ByVal n As Integer)\r\n        total = total + n\r\n    End Sub\r\nEnd Class\r\n");
		// Exit Try sits in a Sub with no Try block; the messages test relies on Greeter.py
		// carrying a conversion message while Counter.py carries none.
		File.WriteAllText(Path.Combine(folder, "Sub", "Greeter.vb"), "Module Greeter\r\n    Sub Hello()\r\n        Exit Try\r\n    End Sub\r\nEnd Module\r\n");
		return folder;
	}

	[Fact]
	public void FolderOfVbFilesBecomesPyFiles()
	{
		string from = WriteSources(NewFolder()), to = NewFolder();
		string output = ConvertOnConsole(from, to);
		Assert.True(File.Exists(Path.Combine(to, "Counter.py")));
		Assert.True(File.Exists(Path.Combine(to, "Sub", "Greeter.py")));
		Assert.Contains("Counter.vb", output);
		Assert.Contains("class Counter", File.ReadAllText(Path.Combine(to, "Counter.py")));
	}

	[Fact]
	public void FilesImportTheHelpersAndMainTheirModule()
	{
		string from = NewFolder(), to = NewFolder();
		WriteSources(from);
		// Bump takes its argument ByRef and Main builds a Counter, which is why Start.py must
		// import both Counter and RefObject, and why a helper_start_main.py importing Start is
		// expected.
		File.WriteAllText(Path.Combine(from, "Start.vb"), "Module Start\r\n    Sub Bump(ByRef n As Integer)\r\n        n += 1\r\n    End Sub\r\n    Sub Main()\r\n        Dim n As Integer = 1\r\n        Bump(n)\r\n        Dim c As New Counter()\r\n    End Sub\r\nEnd Module\r\n");
		ConvertOnConsole(from, to);
		Assert.StartsWith("from Counter import Counter\r\nfrom helper_ref_object import RefObject\r\n\r\nclass Start:", File.ReadAllText(Path.Combine(to, "Start.py")));
		Assert.StartsWith("from Start import Start", File.ReadAllText(Path.Combine(to, "helper_start_main.py")));
		Assert.Contains("class RefObject:", File.ReadAllText(Path.Combine(to, "helper_ref_object.py")));
	}

	[Fact]
	public void ProjectFileConvertsTheFilesItLists()
	{
		string from = WriteSources(NewFolder()), to = NewFolder();
		File.WriteAllText(Path.Combine(from, "Alias.vb"), "Imports C = Acme.Counter\r\nModule Alias\r\nEnd Module\r\n");
		// Only Counter.vb and Alias.vb are Compile items, so Greeter must not be converted; the
		// root namespace lets the alias in Alias.vb be checked against it.
		File.WriteAllText(Path.Combine(from, "App.vbproj"), "<Project ToolsVersion=\"15.0\"><PropertyGroup><RootNamespace>Acme</RootNamespace></PropertyGroup><ItemGroup><Compile Include=\"Counter.vb\" /><Compile Include=\"Alias.vb\" /></ItemGroup></Project>");
		ConvertOnConsole(Path.Combine(from, "App.vbproj"), to);
		Assert.True(File.Exists(Path.Combine(to, "Counter.py")));
		Assert.False(File.Exists(Path.Combine(to, "Sub", "Greeter.py")));
		Assert.DoesNotContain("could not confirm", File.ReadAllText(Path.Combine(to, "Alias.py")));
	}

	[Fact]
	public void ConversionFailuresInTheWindowReachTheCaller()
	{
		string from = WriteSources(NewFolder()), to = NewFolder();
		// A directory named Counter.py makes writing that output fail, and that failure must
		// surface as an exception.
		Directory.CreateDirectory(Path.Combine(to, "Counter.py"));
		using (frmMain form = new frmMain())
		{
			Program.MainForm = form;
			try
			{
				Assert.ThrowsAny<Exception>(() => CommandLineInterface.RunConversion(new ConversionProcessRunner(new List<string> { Path.Combine(from, "Counter.vb") }, from, to)));
			}
			finally
			{
				Program.MainForm = null;
			}
		}
	}

	[Fact]
	public void ConversionMessagesOfTheOutputAreListed()
	{
		string from = WriteSources(NewFolder()), to = NewFolder();
		ConvertOnConsole(from, to);
		// The out flag tells whether conversion messages remain in the listed files: Greeter.py
		// keeps at least one, Counter.py none.
		using (new ConversionMessagesDialog(new List<string> { Path.Combine(to, "Sub", "Greeter.py") }, out bool noRemainingMessages))
			Assert.False(noRemainingMessages);
		using (new ConversionMessagesDialog(new List<string> { Path.Combine(to, "Counter.py") }, out bool noRemainingMessages))
			Assert.True(noRemainingMessages);
	}

	[Fact]
	public void MissingPathsEmptyFoldersAndOtherProjectsGiveTheirMessages()
	{
		// The same output folder serves all three failing inputs, so the last assertion shows none
		// of them wrote a .py file there.
		string to = NewFolder(), missing = Path.Combine(to, "missing");
		Assert.Contains("The path " + missing + " was not found.", ConvertOnConsole(missing, to));
		string empty = NewFolder();
		Assert.Contains("did not contain any original source code files", ConvertOnConsole(empty, to));
		string solution = Path.Combine(empty, "All.sln");
		File.WriteAllText(Path.Combine(empty, "Lib.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\" />");
		File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Lib\", \"Lib.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\r\nEndProject\r\n");
		Assert.Contains(ErrorMessages.UnsupportedProjectType, ConvertOnConsole(solution, to));
		Assert.Empty(Directory.GetFiles(to, "*.py"));
	}
}
