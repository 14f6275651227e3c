/*
 * Round-trips converter options through DorbevoOptions files and checks that two options dialogs
 * write what the converter reads. Options are static, so xUnit's call of Dispose after every test
 * imports a file with no settings to put them back to defaults. Each test writes temp files with
 * random names and deletes them itself. The assembly test puts back the snippet list it started
 * with.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

public class OptionsTests : System.IDisposable
{
	/// <summary>
	/// An options file with no settings puts every simple option back to its default.
	/// </summary>
	public void Dispose()
	{
		string file = TempFile(DorbevoOptions.OptionsFileExtension);
		File.WriteAllText(file, "<options>\r\n</options>");
		DorbevoOptions.ImportFromFile(file, out _);
		File.Delete(file);
	}

	private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

	[Fact]
	public void ExportedFileImportedAgainRestoresTheValues()
	{
		string file = TempFile(DorbevoOptions.OptionsFileExtension);
		Options.Dest.NumberOfSpaces = 6;
		Options.Region.RegionHandling = RegionHandlingOption.RemoveRegion;
		Options.Instance.FrameworkForProject = TargetFramework.DotNetCore;
		DorbevoOptions.SetDotNetSnippetAssemblies(new System.Collections.Generic.List<string> { "System", "System.Xml" });
		DorbevoOptions.SetColorForItem(SnippetColorItem.StringLiteralItems, System.Drawing.Color.FromArgb(255, 18, 52, 86));
		DorbevoOptions.Export(file);

		// Values change after export, so the assertions pass only if the import brings the
		// exported ones back, e.g. NumberOfSpaces goes 6, 2, then 6.
		Options.Dest.NumberOfSpaces = 2;
		Options.Region.RegionHandling = RegionHandlingOption.CommentRegion;
		Options.Instance.FrameworkForProject = TargetFramework.DotNetFramework;
		DorbevoOptions.SetDotNetSnippetAssemblies(new System.Collections.Generic.List<string>());

		// This call both checks the extension and imports, returning true when it did.
		Assert.True(DorbevoOptions.ReadyToImportWithFileExtensionCheck(file));
		Assert.Equal(6, Options.Dest.NumberOfSpaces);
		Assert.Equal(RegionHandlingOption.RemoveRegion, Options.Region.RegionHandling);
		Assert.Equal(TargetFramework.DotNetCore, Options.Instance.FrameworkForProject);
		Assert.Equal(new[] { "System", "System.Xml" }, DorbevoOptions.NetFrameworkSnippetAssemblies);
		// Colours are compared through ToArgb so only the four channel values count, not how the
		// Color was built.
		Assert.Equal(System.Drawing.Color.FromArgb(255, 18, 52, 86).ToArgb(), DorbevoOptions.GetColorForItem(SnippetColorItem.StringLiteralItems).ToArgb());
		File.Delete(file);
	}

	[Fact]
	public void ImportRefusesOtherExtensionsMissingFilesAndFilesWithoutOptions()
	{
		// Set first so the last assertion shows that a refused file changes nothing.
		Options.Python.ConstantsAllCaps = false;
		string other = TempFile(".txt");
		DorbevoOptions.Export(other);
		Assert.False(DorbevoOptions.ReadyToImportWithFileExtensionCheck(other));
		// A random name that was never written, so the file does not exist.
		Assert.False(DorbevoOptions.ReadyToImportWithFileExtensionCheck(TempFile(DorbevoOptions.OptionsFileExtension)));

		string bad = TempFile(DorbevoOptions.OptionsFileExtension);
		// simple_options is not wrapped in an options root, which the import reports as a bad
		// format.
		File.WriteAllText(bad, "<simple_options><constants_all_caps>true</constants_all_caps></simple_options>");
		Assert.False(DorbevoOptions.ImportFromFile(bad, out bool badFormat));
		Assert.True(badFormat);
		Assert.False(Options.Python.ConstantsAllCaps);
		File.Delete(other);
		File.Delete(bad);
	}

	[Fact]
	public void MissingSettingsTakeTheirDefaults()
	{
		string file = TempFile(DorbevoOptions.OptionsFileExtension);
		// Only use_tabs is given; every other asserted value is a default, e.g. four spaces even
		// if another test set six, since Dispose reset it.
		File.WriteAllText(file, "<options>\r\n  <simple_options>\r\n    <use_tabs>true</use_tabs>\r\n  </simple_options>\r\n</options>");
		Assert.True(DorbevoOptions.ImportFromFile(file, out _));
		Assert.True(Options.Dest.UseTabs);
		Assert.Equal(4, Options.Dest.NumberOfSpaces);
		Assert.True(Options.Python.EnumItemsAllCaps);
		Assert.False(Options.Python.AddTypeHints);
		Assert.Equal(RegionHandlingOption.CommentRegion, Options.Region.RegionHandling);
		File.Delete(file);
	}

	[Fact]
	public void MiscOptionsOkWritesTheSettingTheConverterReads()
	{
		Options.Python.IncludeTypeHints = false;
		using (LorriVik.frmMiscOptions dialog = new LorriVik.frmMiscOptions())
		{
			// Show makes the controls visible; PerformClick does nothing on a button that cannot
			// be selected, as on a hidden form.
			dialog.Show();
			((CheckBox)dialog.Controls.Find("chkIncludeTypeHints", true)[0]).Checked = true;
			((Button)dialog.Controls.Find("cmdOK", true)[0]).PerformClick();
		}
		Assert.True(Options.Python.AddTypeHints);
	}

	[Fact]
	public void AssumedAssembliesOkSavesTheSnippetList()
	{
		// A copy of the current list, put back at the end so later tests start from it.
		System.Collections.Generic.List<string> assemblies = new System.Collections.Generic.List<string>(DorbevoOptions.NetFrameworkSnippetAssemblies);
		Program.MainForm = new frmMain();
		using (VBConversions.CodeConversion.Python.frmAssumedAssemblies dialog = new VBConversions.CodeConversion.Python.frmAssumedAssemblies())
		{
			dialog.Show();
			((ListView)dialog.Controls.Find("lsvSnippetAndFolderAssemblies", true)[0]).Items.Add("System.Xml.Linq");
			((Button)dialog.Controls.Find("cmdOK", true)[0]).PerformClick();
		}
		Program.MainForm.Dispose();
		Program.MainForm = null;
		// Read before the list is restored, so the assertion sees what clicking OK saved to the
		// options file in App.UserDataFolder.
		string saved = File.ReadAllText(Path.Combine(App.UserDataFolder, App.ProductName + DorbevoOptions.OptionsFileExtension));
		DorbevoOptions.SetDotNetSnippetAssemblies(assemblies);
		Assert.Contains("<assembly_name>System.Xml.Linq</assembly_name>", saved);
	}
}
