/*
 * Hosts the interactive converter: code is typed, opened or loaded from a sample into the left box
 * and converted on F5 into the right box. Both boxes are re-highlighted whenever code is shown in
 * them. Folder and project conversions are handed off, and while they run the status-bar methods
 * drive a progress bar whose visibility also disables the menu and lets Escape cancel. The
 * window's bounds and maximized state are saved on closing and restored at start.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dorbevo_VB_Converter_To_Cs.Main.Settings;

/// <summary>
/// The main window: the VB source box on the left, the Python box on the right, the commands in
/// the menu and the progress of a folder or project conversion in the status bar.
/// </summary>
internal class frmMain : Form
{
	/// <summary>
	/// Only the source box accepts Tab; both use a monospaced font and no wrapping, so lines stay
	/// whole for caret syncing.
	/// </summary>
	internal readonly RichTextBox SourceBox = new RichTextBox { Dock = DockStyle.Fill, AcceptsTab = true, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 10f) };
	internal readonly RichTextBox TargetBox = new RichTextBox { Dock = DockStyle.Fill, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 10f) };
	private readonly MenuStrip menu = new MenuStrip();
	private readonly ToolStripMenuItem saveItem;
	/// <summary>
	/// Its visibility marks a running folder or project conversion; RefreshControls and the Escape
	/// handler both test it.
	/// </summary>
	private readonly ToolStripProgressBar progressBar = new ToolStripProgressBar { Visible = false };
	private readonly ToolStripStatusLabel passLabel = new ToolStripStatusLabel();
	private readonly ToolStripStatusLabel fileLabel = new ToolStripStatusLabel();
	private readonly ToolStripStatusLabel countLabel = new ToolStripStatusLabel();

	public frmMain()
	{
		Text = App.ProductName + " " + App.Version;
		Size = new Size(1000, 650);
		StartPosition = FormStartPosition.CenterScreen;

		ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
		fileMenu.DropDownItems.Add("&Open " + App.SourceLanguageName + " File...", null, (s, e) => OpenSourceFile());
		// Kept so that RefreshControls can enable it only while the target box has text.
		saveItem = (ToolStripMenuItem)fileMenu.DropDownItems.Add("&Save " + App.TargetLanguageName + " File...", null, (s, e) => SaveTargetFile());
		fileMenu.DropDownItems.Add("Convert &Folder or Project...", null, (s, e) => ConvertFolderOrProject());
		fileMenu.DropDownItems.Add("Show Conversion &Messages...", null, (s, e) => ShowConversionMessages());
		fileMenu.DropDownItems.Add("E&xit", null, (s, e) => Close());
		ToolStripMenuItem samplesMenu = new ToolStripMenuItem("S&amples");
		// One entry per value of the sample enum; each lambda captures that iteration's own
		// variable, so each entry loads its own sample.
		foreach (Sample sample in Enum.GetValues(typeof(Sample)))
			samplesMenu.DropDownItems.Add(Samples.DisplayedName(sample), null, (s, e) => LoadSample(sample));
		ToolStripMenuItem convertItem = new ToolStripMenuItem("&Convert", null, (s, e) => ConvertSource()) { ShortcutKeys = Keys.F5 };
		ToolStripMenuItem optionsMenu = new ToolStripMenuItem("&Options");
		optionsMenu.DropDownItems.Add("&Miscellaneous Options...", null, (s, e) => ShowOptionsDialog(new LorriVik.frmMiscOptions()));
		optionsMenu.DropDownItems.Add("&Default Shared Assemblies...", null, (s, e) => ShowOptionsDialog(new VBConversions.CodeConversion.Python.frmAssumedAssemblies()));
		optionsMenu.DropDownItems.Add("&Export Options...", null, (s, e) => ExportOptions());
		optionsMenu.DropDownItems.Add("&Import Options...", null, (s, e) => ImportOptions());
		optionsMenu.DropDownItems.Add("&Reset Options to Defaults...", null, (s, e) => ResetOptions());
		ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
		helpMenu.DropDownItems.Add("&Help", null, (s, e) => FormHelper.ShowHelp());
		menu.Items.AddRange(new ToolStripItem[] { fileMenu, samplesMenu, convertItem, optionsMenu, helpMenu });

		SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
		// The splitter is centred on Load, once the container has its final width, rather than in
		// the constructor.
		Load += (s, e) => split.SplitterDistance = split.Width / 2;
		split.Panel1.Controls.Add(SourceBox);
		split.Panel2.Controls.Add(TargetBox);
		// Double-clicking either box hands both boxes to FormHelper to sync the caret from the
		// clicked box to the other.
		SourceBox.DoubleClick += (s, e) => FormHelper.SyncCaretPosition(SourceBox, TargetBox);
		TargetBox.DoubleClick += (s, e) => FormHelper.SyncCaretPosition(TargetBox, SourceBox);
		SourceBox.TextChanged += (s, e) => RefreshControls();
		TargetBox.TextChanged += (s, e) => RefreshControls();

		StatusStrip status = new StatusStrip();
		status.Items.AddRange(new ToolStripItem[] { passLabel, fileLabel, progressBar, countLabel });

		Controls.Add(split);
		Controls.Add(status);
		// The menu is added last because docked controls added later dock first, so the menu and
		// status bar claim their edges before the split fills the rest.
		Controls.Add(menu);
		MainMenuStrip = menu;
		FormHelper.ApplyTheme(this);
		// Layout is restored only after the controls and theme are in place, and closing saves it
		// again.
		RestoreLayout();
		FormClosing += (s, e) => SaveLayout();
		// Escape stops a folder or project conversion.
		KeyPreview = true;
		// The |= keeps a cancel request set once made, and Escape counts only while the progress
		// bar shows.
		KeyDown += (s, e) => App.CancelConversion |= e.KeyCode == Keys.Escape && progressBar.Visible;
	}

	public void LoadSample(Sample sample)
	{
		// Only the sample's source is used; its target is discarded and the target box is cleared.
		Samples.GetSourceAndTarget(sample, out string source, out _);
		// Menu texts double an ampersand to show it literally, so the title turns "&&" back into a
		// single "&".
		Text = App.ProductName + " " + App.Version + " - " + Samples.DisplayedName(sample).Replace("&&", "&");
		ShowSource(source);
		TargetBox.Clear();
	}

	/// <summary>
	/// Lines may end in "\r" alone, as the samples' do; the boxes take them as "\n".
	/// </summary>
	private static string BoxLines(string code) => code.Replace("\r\n", "\n").Replace('\r', '\n');

	/// <summary>
	/// Highlights with VB keywords and types and the apostrophe as comment start; ShowTarget does
	/// the same with Python's lists and "#".
	/// </summary>
	public void ShowSource(string code) => FormHelper.HighlightSyntax(SourceBox, BoxLines(code), SyntaxScanner.VBKeywords, SyntaxScanner.VBTypes, "'", CodeLanguage.VBCode);

	public void ShowTarget(string code) => FormHelper.HighlightSyntax(TargetBox, BoxLines(code), SyntaxScanner.PythonKeywords, SyntaxScanner.PythonTypes, "#", CodeLanguage.PythonCode);

	/// <summary>
	/// Converts the code in the source box and shows the result, with its notes, in the target box.
	/// </summary>
	public void ConvertSource()
	{
		// A second F5 during a conversion is ignored; the flag is cleared in finally so that a
		// failing conversion cannot leave the command locked.
		if (FormHelper.IsConverting)
			return;
		FormHelper.IsConverting = true;
		FormHelper.BeginWaitCursor();
		try
		{
			ShowTarget(PythonConverter.ConvertSnippet(SourceBox.Text));
		}
		finally
		{
			FormHelper.EndWaitCursor();
			FormHelper.IsConverting = false;
		}
	}

	private void OpenSourceFile()
	{
		string fileName = FormHelper.GetOpenFileName("Open " + App.SourceLanguageName + " File", App.SourceLanguageName + " files (*" + App.SourceFileExt + ")|*" + App.SourceFileExt + "|All files (*.*)|*.*", App.SourceFileExt, "", "", this);
		// Nothing happens when the returned name is empty.
		if (fileName.Length > 0)
			ShowSource(File.ReadAllText(fileName));
	}

	private void SaveTargetFile()
	{
		string fileName = FormHelper.GetSaveFileName("Save " + App.TargetLanguageName + " File", App.TargetLanguageName + " files (*" + App.TargetFileExt + ")|*" + App.TargetFileExt, App.TargetFileExt, "", "", this);
		// Writes the box's text as it stands, with the "\n" line ends the boxes use.
		if (fileName.Length > 0)
			File.WriteAllText(fileName, TargetBox.Text);
	}

	/// <summary>
	/// The source is a project or solution file, or a folder of source files; the target folder
	/// must not be the source folder or lie within it.
	/// </summary>
	private void ConvertFolderOrProject()
	{
		string fromPath = frmMsgBox.ShowPrompt(this, "Convert a project or solution file? Choose No to convert a folder of " + App.SourceLanguageName + " files.", true)
			? FormHelper.GetOpenFileName("Convert a Project or Solution", "Projects and solutions (*.vbproj;*.sln)|*.vbproj;*.sln", ".vbproj", UserSettings.LastDirectory, "", this)
			: FormHelper.SelectFolder("Select the folder of " + App.SourceLanguageName + " files to convert.", UserSettings.LastDirectory, false, this);
		if (fromPath.Length == 0)
			return;
		// A chosen folder is its own source folder; for a project or solution file it is the
		// folder holding that file.
		string sourceFolder = Directory.Exists(fromPath) ? fromPath : Path.GetDirectoryName(fromPath);
		UserSettings.LastDirectory = sourceFolder;
		// The target dialog opens on the source folder's parent, or on an empty path when the
		// source is a drive root and has no parent.
		string toPath = FormHelper.SelectFolder("Select the folder for the " + App.TargetLanguageName + " files.", Path.GetDirectoryName(sourceFolder) ?? "", true, this);
		// Conversion starts only when the target folder passes validation against the source
		// folder.
		if (FormHelper.ValidateTargetFolder(toPath, sourceFolder))
			VBtoPython.CommandLineInterface.Convert(fromPath, toPath);
	}

	private void ShowConversionMessages()
	{
		string folder = FormHelper.SelectFolder("Select a folder of converted " + App.TargetLanguageName + " files.", UserSettings.LastDirectory, false, this);
		if (folder.Length > 0)
			VBtoPython.CommandLineInterface.ShowConversionMessages(folder);
	}

	/// <summary>
	/// Applies the options' colour map to the code in both boxes.
	/// </summary>
	public void RefreshHighlighting()
	{
		// Re-showing each box's own text re-runs highlighting with the current colours.
		ShowSource(SourceBox.Text);
		ShowTarget(TargetBox.Text);
	}

	private void ShowOptionsDialog(Form dialog)
	{
		// The dialog is disposed either way, and only OK calls Export.
		using (dialog)
			if (dialog.ShowDialog(this) == DialogResult.OK)
				DorbevoOptions.Export();
	}

	private const string OptionsFilter = "Options files (*" + DorbevoOptions.OptionsFileExtension + ")|*" + DorbevoOptions.OptionsFileExtension;

	private void ExportOptions()
	{
		string fileName = FormHelper.GetSaveFileName("Export Options", OptionsFilter, DorbevoOptions.OptionsFileExtension, UserSettings.LastDirectory, "", this);
		if (fileName.Length > 0)
			DorbevoOptions.Export(fileName);
	}

	/// <summary>
	/// Only a file with the options extension is read; the imported options become the current ones.
	/// </summary>
	private void ImportOptions()
	{
		string fileName = FormHelper.GetOpenFileName("Import Options", OptionsFilter + "|All files (*.*)|*.*", DorbevoOptions.OptionsFileExtension, UserSettings.LastDirectory, "", this);
		if (fileName.Length == 0)
			return;
		// A file that fails the check produces a warning naming it.
		if (DorbevoOptions.ReadyToImportWithFileExtensionCheck(fileName))
			DorbevoOptions.Export();
		else
			frmMsgBox.ShowWarning("The file " + fileName + " is not an options file.");
	}

	/// <summary>
	/// The current options are saved to a file of the user's choice before the defaults replace them.
	/// </summary>
	private void ResetOptions()
	{
		string fileName = FormHelper.GetSaveFileName("Save the Current Options Before the Reset", OptionsFilter, DorbevoOptions.OptionsFileExtension, UserSettings.LastDirectory, "", this);
		if (fileName.Length > 0)
			DorbevoOptions.SetOptionsStringToFile(fileName);
	}

	/// <summary>
	/// Puts the window back where the last session left it.
	/// </summary>
	public void RestoreLayout()
	{
		// Each stored value defaults to the current bound, so with nothing stored the bounds stay
		// as they are.
		Rectangle bounds = new Rectangle((int)mzRegistry.RestoreLong("MainLeft", Left), (int)mzRegistry.RestoreLong("MainTop", Top), (int)mzRegistry.RestoreLong("MainWidth", Width), (int)mzRegistry.RestoreLong("MainHeight", Height));
		// Saved bounds are applied only if they overlap some screen's working area, so a window
		// saved on a screen that is gone is not placed out of view.
		if (Screen.AllScreens.Length > 0 && Array.Exists(Screen.AllScreens, screen => screen.WorkingArea.IntersectsWith(bounds)))
			Bounds = bounds;
		if (mzRegistry.RestoreBool("MainMaximized", false))
			WindowState = FormWindowState.Maximized;
	}

	private void SaveLayout()
	{
		mzRegistry.SaveBool("MainMaximized", WindowState == FormWindowState.Maximized);
		// When the window is maximized or minimized, RestoreBounds gives its normal-state bounds,
		// so those are what is saved.
		Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
		mzRegistry.SaveLong("MainLeft", bounds.Left);
		mzRegistry.SaveLong("MainTop", bounds.Top);
		mzRegistry.SaveLong("MainWidth", bounds.Width);
		mzRegistry.SaveLong("MainHeight", bounds.Height);
	}

	/// <summary>
	/// Commands are open only while no folder or project conversion runs, and Save only when
	/// there is converted code.
	/// </summary>
	public void RefreshControls()
	{
		// Disabling the whole menu while the bar shows keeps a second conversion or an options
		// change from starting mid-run.
		menu.Enabled = !progressBar.Visible;
		saveItem.Enabled = TargetBox.TextLength > 0;
	}

	public void ShowMainWindow()
	{
		Show();
		Activate();
	}

	public void BeginProgress(int maximum)
	{
		// A maximum of at least 1 keeps the bar valid for zero files; for example,
		// BeginProgress(0) sets a maximum of 1.
		progressBar.Maximum = Math.Max(maximum, 1);
		progressBar.Value = 0;
		progressBar.Visible = true;
		RefreshControls();
	}

	public void SetProgressMaximum(int maximum) => progressBar.Maximum = Math.Max(maximum, 1);

	public void SetPassText(string text) => passLabel.Text = text;

	public void SetFileText(string text) => fileLabel.Text = text;

	public void SetFileCount(int count)
	{
		// The value is clamped to the maximum so that a larger count cannot throw, while the label
		// still shows the raw count, for example "12 / 10".
		progressBar.Value = Math.Min(count, progressBar.Maximum);
		countLabel.Text = count + " / " + progressBar.Maximum;
	}

	public void EndProgress()
	{
		progressBar.Visible = false;
		// Hiding the bar before refreshing is what re-enables the menu.
		passLabel.Text = fileLabel.Text = countLabel.Text = "";
		RefreshControls();
	}
}
