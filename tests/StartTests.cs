using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void MainWindowLoadsAChosenSampleIntoItsSourceBox()
	{
		using (frmMain form = new frmMain())
		{
			Assert.StartsWith(App.ProductName + " " + App.Version, form.Text);
			form.LoadSample(Sample.Enums);
			Samples.GetSourceAndTarget(Sample.Enums, out string source, out _);
			Assert.Equal(source.Replace("\r\n", "\n").Replace('\r', '\n'), form.SourceBox.Text.Replace("\r\n", "\n").Replace('\r', '\n'));
			Assert.Contains("Enums", form.Text);
		}
		string folder = System.Environment.CurrentDirectory;
		System.Environment.CurrentDirectory = System.IO.Path.GetTempPath();
		try
		{
			Assert.True(System.IO.File.Exists(App.HelpFilePath));
		}
		finally
		{
			System.Environment.CurrentDirectory = folder;
		}
	}
}

namespace System.Runtime.CompilerServices
{
	internal sealed class ModuleInitializerAttribute : Attribute { }
}

internal static class TestRun
{
	/// <summary>
	/// The run's HOME is a folder of its own (.runsettings), where Mono keeps the options file, its
	/// backups and the registry values; it is emptied first, so each run starts from the default
	/// options and the user's settings are left as they were.
	/// </summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void StartFromTheDefaults()
	{
		string home = "/tmp/VBToPythonConverter.Tests";
		if (System.IO.Directory.Exists(home))
			System.IO.Directory.Delete(home, true);
	}
}
