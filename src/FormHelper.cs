/*
 * Gathers static helpers for the WinForms front end: theming forms and their buttons, switching
 * between console and window output, a nested wait cursor, opening help, folders and URLs through
 * the shell, file and folder dialogs, target-folder checks and syntax colouring of a RichTextBox.
 * ApplyTheme reads the shared Theme and passes each button it finds to ApplyButtonTheme.
 * ShowConversionResult writes to the console or to frmMsgBox depending on ConsoleMode.
 * ValidateTargetFolder turns ConsoleMode off before each warning, which brings MainForm back when
 * it is set. HighlightSyntax first colours comments and tokens line by line, then colours string
 * literals in a second pass that skips quotes already coloured as comments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

internal static class FormHelper
{
		/// <summary>
		/// Shared theme read by ApplyTheme and ApplyButtonTheme; its last argument turns on flat
		/// buttons, so buttons that are not already flat are flattened with no border.
		/// </summary>
		public static readonly ThemeColors Theme = new ThemeColors(Color.White, Color.WhiteSmoke, Color.LightSteelBlue, SystemColors.ControlText, Color.LightSteelBlue, SystemColors.ControlText, true);
		/// <summary>
		/// Immutable set of theme colours; BorderColor and TextColor are fixed by their
		/// initializers and are not set by the constructor.
		/// </summary>
		public class ThemeColors
		{
			public readonly Color PanelBackColor;
			public readonly Color FormBackColor;
			public readonly Color ButtonBackColor;
			public readonly Color ButtonForeColor;
			public readonly Color HighlightBackColor;
			public readonly Color HighlightForeColor;
			public readonly Color BorderColor = Color.Transparent;
			public readonly Color TextColor = SystemColors.ControlText;
			public readonly bool FlatButtons;
			public ThemeColors(Color panelBackColor, Color formBackColor, Color buttonBackColor, Color buttonForeColor, Color highlightBackColor, Color highlightForeColor, bool flatButtons)
			{
				PanelBackColor = panelBackColor;
				FormBackColor = formBackColor;
				ButtonBackColor = buttonBackColor;
				ButtonForeColor = buttonForeColor;
				HighlightBackColor = highlightBackColor;
				HighlightForeColor = highlightForeColor;
				FlatButtons = flatButtons;
			}
		}
		/// <summary>
		/// Win32 AttachConsole; ConsoleMode passes -1, which attaches to the console of the parent
		/// process so that Console output reaches the terminal that launched the program.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
		private static extern bool AttachConsole(int processId);

		/// <summary>
		/// Walks only the form's direct controls and one level inside panels and tab pages; buttons
		/// nested deeper, or inside other container types, are not themed.
		/// </summary>
		public static void ApplyTheme(System.Windows.Forms.Form form)
		{
		// Set when any tab control is found; the form then keeps the system control colour instead
		// of the theme's form colour.
		bool hasTabs = false;
		foreach (Control control in form.Controls)
		{
					if (control is Button)
					{
						ApplyButtonTheme((Button)control);
					}
					else if (control is Panel)
					{
							if (Theme is null)
							{
								((Panel)control).BackColor = SystemColors.Window;
							}
							else
							{
								((Panel)control).BackColor = Theme.PanelBackColor;
							}

							foreach (Control child in ((Panel)control).Controls)
							{
									if (child is Button)
									{
										ApplyButtonTheme((Button)child);
									}
							}
					}
					else if (control is TabControl)
					{
							hasTabs = true;
							foreach (TabPage page in ((TabControl)control).TabPages)
							{
									if (Theme is null)
									{
										page.BackColor = SystemColors.Window;
									}
									else
									{
										page.BackColor = Theme.PanelBackColor;
									}

									// With visual styles enabled, this makes the page draw its
									// themed background, which takes precedence over the BackColor
									// set just above.
									page.UseVisualStyleBackColor = true;
									foreach (Control child in page.Controls)
									{
											if (child is Button)
											{
												ApplyButtonTheme((Button)child);
											}
									}
							}
					}
		}

		// Example: a form with a TabControl gets SystemColors.Control even with a theme, while a
		// form with only panels and buttons gets Theme.FormBackColor.
		if (Theme is null)
		{
			form.BackColor = SystemColors.Control;
		}
		else if (hasTabs)
		{
			form.BackColor = SystemColors.Control;
		}
		else
		{
			form.BackColor = Theme.FormBackColor;
		}

		}
		/// <summary>
		/// Buttons that are already Flat are left untouched while a theme exists, so a second
		/// ApplyTheme call does not alter a button that the first call flattened; only with no
		/// theme are their colours reset to the system defaults.
		/// </summary>
		private static void ApplyButtonTheme(Button button)
		{
		if (button.FlatStyle == FlatStyle.Flat)
		{
			if (Theme is null)
			{
				button.BackColor = SystemColors.Control;
				button.ForeColor = SystemColors.ControlText;
				return;
			}
		}
		else
		{
				// Flat theme: the button is flattened with a zero-width border and takes the
				// theme's button colours.
				if (Theme != null && Theme.FlatButtons)
				{
					button.FlatStyle = FlatStyle.Flat;
					button.FlatAppearance.BorderSize = 0;
					button.BackColor = Theme.ButtonBackColor;
					button.ForeColor = Theme.ButtonForeColor;
				}
				else
				{
					// Otherwise the standard style with a 1-pixel border is used, coloured from
					// the theme when one is present.
					button.FlatStyle = FlatStyle.Standard;
					button.FlatAppearance.BorderSize = 1;
					if (Theme != null)
					{
						button.BackColor = Theme.ButtonBackColor;
						button.ForeColor = Theme.ButtonForeColor;
					}
					else
					{
						button.BackColor = SystemColors.Control;
						button.ForeColor = SystemColors.ControlText;
					}
				}
				// Set for each button that reached this branch, including those just made flat.
				button.UseVisualStyleBackColor = true;
		}
		}
		/// <summary>
		/// Backing field for ConsoleMode; it starts false, so output goes to windows until console
		/// mode is switched on.
		/// </summary>
		private static bool consoleMode = false;
		/// <summary>
		/// Form restored by ConsoleMode when console mode ends; while it is null, leaving console
		/// mode only clears the flag.
		/// </summary>
		public static frmMain MainForm {get; set;} = null;
		public static bool ConsoleMode
		{
			get
			{
				return consoleMode;
			}
			set
			{
					// Only a change from true to false restores the window, and this runs before
					// the flag is cleared: window state, layout and controls are reset, then the
					// window is shown.
					if (consoleMode && !value && MainForm != null)
					{
						MainForm.WindowState = FormWindowState.Normal;
						MainForm.RestoreLayout();
						MainForm.RefreshControls();
						MainForm.ShowMainWindow();
					}
					consoleMode = value;
					// Attaching happens on each assignment of true, and only when the platform
					// reports Win32NT.
					if (consoleMode)
					{
						if (Environment.OSVersion.Platform == PlatformID.Win32NT)
							AttachConsole(-1);
					}
			}
		}
		/// <summary>
		/// Chooses the message from convertedLines alone: any positive count reports completion in
		/// App.TargetLanguageName, while zero or a negative count reports that nothing was
		/// converted. The text goes to standard output in console mode and to an information box
		/// otherwise.
		/// </summary>
		public static void ShowConversionResult(int convertedItems, int convertedLines)
		{
		string message;
		if (convertedLines > 0)
		{
			message = "The conversion to " + App.TargetLanguageName + " is complete.";
		}
		else
		{
			message = "No lines of code were converted.";
		}

		if (ConsoleMode)
		{
			Console.WriteLine(message);
		}
		else
		{
			frmMsgBox.ShowInformation(message);
		}

		}
		/// <summary>
		/// Nesting counter for the wait cursor; each BeginWaitCursor is meant to be paired with one
		/// EndWaitCursor.
		/// </summary>
		private static int waitCursorDepth = 0;
		public static void BeginWaitCursor()
		{
		// Example: Begin, Begin, End leaves the depth at 1 and the wait cursor stays; a second End
		// brings it to 0 and restores the default cursor.
		waitCursorDepth++;
		Cursor.Current = Cursors.WaitCursor;
		}
		public static void EndWaitCursor()
		{
		waitCursorDepth--;
		// An unmatched End clamps the depth to zero instead of letting it go negative, so a later
		// Begin still starts counting from one.
		if (waitCursorDepth < 0)
		{
			waitCursorDepth = 0;
		}

		if (waitCursorDepth == 0)
		{
			Cursor.Current = Cursors.Default;
		}

		}
		/// <summary>
		/// Clears all nesting at once, regardless of how many Begin calls are still pending.
		/// </summary>
		public static void ResetWaitCursor()
		{
		waitCursorDepth = 0;
		Cursor.Current = Cursors.Default;
		}
		/// <summary>
		/// With a topic, opens the help file at that anchor; with the default empty topic, opens
		/// the file itself through the shell.
		/// </summary>
		public static void ShowHelp(string topic = "")
		{
		if (topic.Length > 0)
		{
			// Quotes are removed because the URL is wrapped in double quotes below, and a quote
			// inside the topic would end that argument early.
			topic = topic.Replace("\"", "");
			string browser = "";
			// Looks for two browser install folders, first under the 32-bit Program Files folder
			// and then under the regular one, and takes the first one found; only the folder is
			// checked, not the executable inside it.
			string programFilesX86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
			if (!string.IsNullOrEmpty(programFilesX86))
			{
				if (System.IO.Directory.Exists(programFilesX86 + "\\Google\\Chrome"))
				{
					browser = "chrome.exe";
				}
				else if (System.IO.Directory.Exists(programFilesX86 + "\\Mozilla Firefox"))
				{
					browser = "firefox.exe";
				}
			}

			if (string.IsNullOrEmpty(browser))
			{
				string programFiles = Environment.GetEnvironmentVariable("ProgramFiles");
				if (!string.IsNullOrEmpty(programFiles))
				{
					if (System.IO.Directory.Exists(programFiles + "\\Google\\Chrome"))
					{
						browser = "chrome.exe";
					}
					else if (System.IO.Directory.Exists(programFiles + "\\Mozilla Firefox"))
					{
						browser = "firefox.exe";
					}
				}
			}

			if (!string.IsNullOrEmpty(browser))
			{
					Process.Start(new ProcessStartInfo(browser, "\"file:///" + App.HelpFilePath + "#" + topic + '"') {UseShellExecute = true});
			}
			else
			{
					// With no browser found, the quoted URL is handed to the shell to open.
					Process.Start(new ProcessStartInfo("\"file:///" + App.HelpFilePath + "#" + topic + '"') {UseShellExecute = true});
			}

		}
		else
		{
				Process.Start(new ProcessStartInfo('"' + "file:///" + App.HelpFilePath + '"') {UseShellExecute = true});
		}

		}
		/// <summary>
		/// Shows the dialog's help button, which Windows draws only without the minimize and
		/// maximize boxes.
		/// </summary>
		public static void OpenHelpPageByButton(Form form)
		{
			form.HelpButton = true;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
		}
		/// <summary>
		/// Shell execution lets the system choose the handler for the URL.
		/// </summary>
		public static void OpenUrl(string url)
		{
			Process.Start(new ProcessStartInfo(url) {UseShellExecute = true});
		}
		/// <summary>
		/// Reading this while a conversion runs also shows a warning, so callers can use it as a
		/// guard before starting work; the setter only stores the flag.
		/// </summary>
		public static bool IsConverting
		{
			get
			{
				if (converting)
				{
					frmMsgBox.ShowWarning("Code is being converted - please wait ...");
					return true;
				}
				else
				{
					return false;
				}
			}
			set
			{
				converting = value;
			}
		}
		private static bool converting = false;
		/// <summary>
		/// Opens an existing folder through the shell and otherwise warns with the missing path.
		/// </summary>
		public static void OpenFolder(string folderPath)
		{
		if (System.IO.Directory.Exists(folderPath))
		{
				Process.Start(new ProcessStartInfo(folderPath) {UseShellExecute = true});
		}
		else
		{
			frmMsgBox.ShowWarning("The path " + folderPath + " was not found.");
		}

		}
		/// <summary>
		/// Checks the file first and then its parent folder, and warns about whichever one is
		/// missing.
		/// </summary>
		public static void OpenContainingFolder(string filePath)
		{
		if (System.IO.File.Exists(filePath))
		{
			string folderPath = System.IO.Path.GetDirectoryName(filePath);
			if (System.IO.Directory.Exists(folderPath))
			{
					Process.Start(new ProcessStartInfo(folderPath) {UseShellExecute = true});
			}
			else
			{
				frmMsgBox.ShowWarning("The path " + folderPath + " was not found.");
			}

		}
		else
		{
			frmMsgBox.ShowWarning("The file " + filePath + " was not found.");
		}

		}
		/// <summary>
		/// Returns true only when the target is non-empty, differs from the source, is not inside
		/// it, and either exists or could be created; an empty source skips both source checks.
		/// </summary>
		public static bool ValidateTargetFolder(string targetFolder, string sourceFolder)
		{
		if (targetFolder.Length == 0)
		{
			// Each failure leaves console mode before warning, so the message appears in a window
			// and, when MainForm is set, over the restored main window.
			if (ConsoleMode)
			{
				ConsoleMode = false;
			}

			frmMsgBox.ShowWarning("A folder was not selected for the converted files.");
			return false;
		}

		// Compared with ==, which is an exact ordinal, case-sensitive match.
		if (sourceFolder.Length > 0 && targetFolder == sourceFolder)
		{
			if (ConsoleMode)
			{
				ConsoleMode = false;
			}

			frmMsgBox.ShowWarning("The target folder cannot be the same as the " + App.SourceLanguageName + " folder.");
			return false;
		}

		// The separator is appended so that only real subfolders match: with source C:\src, the
		// target C:\src\out is rejected while C:\src2 is accepted.
		if (sourceFolder.Length > 0 && StringSearch.IsMatchAt(targetFolder, 0, sourceFolder + System.IO.Path.DirectorySeparatorChar, false, true, false))
		{
			if (ConsoleMode)
			{
				ConsoleMode = false;
			}

			frmMsgBox.ShowWarning("The target folder cannot be within the " + App.SourceLanguageName + " folder.");
			return false;
		}

		if (!System.IO.Directory.Exists(targetFolder))
		{
				// Creation errors are swallowed; the existence check that follows decides the
				// result.
				try
				{
					System.IO.Directory.CreateDirectory(targetFolder);
				}
				catch
				{
				}

			if (!System.IO.Directory.Exists(targetFolder))
			{
				if (ConsoleMode)
				{
					ConsoleMode = false;
				}

				frmMsgBox.ShowWarning("The target folder specified could not be created.");
				return false;
			}
		}

		return true;
		}
		/// <summary>
		/// Places the target caret at the same relative position as the source caret. Example: a
		/// caret at 50 in 200 characters gives 0.25, so in a 1000-character target the caret goes
		/// to 250. Does nothing if either box is empty, which also avoids dividing by zero.
		/// </summary>
		public static void SyncCaretPosition(RichTextBox source, RichTextBox target)
		{
		if (source.Text.Length > 0 && target.Text.Length > 0)
		{
			double ratio = (double)source.SelectionStart / source.Text.Length;
			target.SelectionStart = System.Convert.ToInt32(Math.Floor(ratio * target.Text.Length));
			target.Focus();
			target.ScrollToCaret();
		}

		}
		/// <summary>
		/// Returns the chosen path, or an empty string when the dialog is cancelled; choosing an
		/// existing file brings up an overwrite prompt.
		/// </summary>
		public static string GetSaveFileName(string title, string filter, string defaultExtension, string initialDirectory, string fileName, System.Windows.Forms.Form owner)
		{
			using (var dialog = new SaveFileDialog())
			{
				dialog.Title = title;
				dialog.Filter = filter;
				// The extension is stored without its leading dot, so ".cs" and "cs" both become
				// cs.
				dialog.DefaultExt = defaultExtension.TrimStart('.');
				dialog.RestoreDirectory = true;
				dialog.OverwritePrompt = true;
				dialog.AddExtension = true;
				if (fileName.Length > 0)
				{
					dialog.FileName = fileName;
				}

				// An initial folder is used only if it exists.
				if (initialDirectory.Length > 0 && System.IO.Directory.Exists(initialDirectory))
				{
					dialog.InitialDirectory = initialDirectory;
				}

				// Without an owner, the dialog is shown unparented.
				if (owner is null)
				{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					return dialog.FileName;
				}
				}
				else if (dialog.ShowDialog(owner) == DialogResult.OK)
				{
					return dialog.FileName;
				}

				return "";
			}
		}
		/// <summary>
		/// Same contract as GetSaveFileName but for an existing file: the dialog rejects names of
		/// missing files or paths, and cancelling returns an empty string.
		/// </summary>
		public static string GetOpenFileName(string title, string filter, string defaultExtension, string initialDirectory, string fileName, Form owner)
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Title = title;
				dialog.Filter = filter;
				dialog.DefaultExt = defaultExtension.TrimStart('.');
				dialog.RestoreDirectory = true;
				dialog.CheckFileExists = true;
				dialog.CheckPathExists = true;
				dialog.AddExtension = true;
				if (fileName.Length > 0)
				{
					dialog.FileName = fileName;
				}

				if (initialDirectory.Length > 0 && System.IO.Directory.Exists(initialDirectory))
				{
					dialog.InitialDirectory = initialDirectory;
				}

				if (dialog.ShowDialog(owner) == DialogResult.OK)
				{
					return dialog.FileName;
				}

				return "";
			}
		}
		/// <summary>
		/// Browses from My Computer and preselects selectedPath only when it exists; returns the
		/// chosen folder, or an empty string on cancel.
		/// </summary>
		public static string SelectFolder(string description, string selectedPath, bool showNewFolderButton, Form owner)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				dialog.Description = description;

				dialog.ShowNewFolderButton = showNewFolderButton;
				dialog.RootFolder = Environment.SpecialFolder.MyComputer;
				if (System.IO.Directory.Exists(selectedPath))
				{
					dialog.SelectedPath = selectedPath;
				}

				if (dialog.ShowDialog(owner) == DialogResult.OK)
				{
					return dialog.SelectedPath;
				}

				return "";
			}
		}
		/// <summary>
		/// The box is hidden while selections are changed and is made visible again in the finally
		/// block, even if a step throws.
		/// </summary>
		public static void HighlightSyntax(RichTextBox box, string code, HashSet<string> keywords, List<string> knownTypes, string lineComment, CodeLanguage language)
		{
		box.Visible = false;
		box.Clear();
		box.Text = code;
		// Read back from the box so that every offset passed to Select matches the box's own text,
		// which can differ from the input, for example in line endings.
		code = box.Text;

		Color keywordColor = DorbevoOptions.GetColorForItem(SnippetColorItem.KeywordItems);
		Color typeColor = DorbevoOptions.GetColorForItem(SnippetColorItem.TypeItems);
		Color commentColor = DorbevoOptions.GetColorForItem(SnippetColorItem.CommentItems);
		Color stringColor = DorbevoOptions.GetColorForItem(SnippetColorItem.StringLiteralItems);
		Color includeColor = DorbevoOptions.GetColorForItem(SnippetColorItem.IncludeFilesOrModuleNames);
		Color preprocessorColor = DorbevoOptions.GetColorForItem(SnippetColorItem.PreprocessorTermItems);

		// Python always uses # for line comments, whatever the caller passed.
		if (language == CodeLanguage.PythonCode)
		{
			lineComment = "#";
		}

		try
		{
			// Each backslash-quote pair judged escaped is replaced by two tildes of the same
			// length, so offsets stay aligned and the line pass sees no backslash-quote pairs; VB
			// is skipped because it has no backslash escapes.
			if (language != CodeLanguage.VBCode)
			{
					int escapePos = -1;
					while ((escapePos = TextUtil.IndexOfOrdinal(code, "\\\"", escapePos + 1)) > -1)
					{
						if (StringSearch.IsEscaped(code, escapePos + 1))
						{
							code = code.Remove(escapePos, 2).Insert(escapePos, new string('~', 2));
						}

					}
			}

			// lineStart holds the index of the newline before the current line and starts at -1,
			// so a line begins at lineStart + 1, and a span at position p in the line sits at p +
			// lineStart + 1 in the box.
			bool inBlockComment = false;
			int lineStart;
			lineStart = -1;
			do
			{
			int lineEnd = code.IndexOf('\n', lineStart + 1);
			string line;
			if (lineEnd == -1)
			{
				line = code.Substring(lineStart + 1);
			}
			else
			{
				line = code.Substring(lineStart + 1, lineEnd - lineStart - 1);
			}

			if (line.Length > 0)
			{
					int blockStart = -1;
					bool blockAtLineStart = false;
					// Block comments are tracked only for languages other than VB and Python, and
					// not when App.IgnoreBlockComments is set; once inside a block, no new start
					// is searched for until it closes.
					if (language != CodeLanguage.VBCode && language != CodeLanguage.PythonCode)
					{
							if (!inBlockComment && !App.IgnoreBlockComments)
							{
								blockStart = StringSearch.IndexOfOutsideLiterals(line, "/*", 0, false, true);
								inBlockComment = blockStart > -1 && (blockStart - 1 <= -1 || line[blockStart - 1] != '/');
								if (inBlockComment)
								{
									blockAtLineStart = StringSearch.IsMatchAt(line, 0, "/*", true, true, true);
								}
							}
					}

					// The line counts as a line comment only when IsMatchAt finds the comment
					// marker at its start and the line does not open with a block comment.
					bool isLineComment = !(blockAtLineStart) && StringSearch.IsMatchAt(line, 0, lineComment, true, true, true);
					if (inBlockComment || isLineComment)
					{
							int blockEnd;
							if (inBlockComment)
							{
								// When the block opens mid-line, tokens on the whole line are
								// coloured first; the comment colour set below then overwrites the
								// part from the block start onwards.
								if (!(blockAtLineStart))
								{
										List<TokenSpan> keywordSpans;
										List<TokenSpan> typeSpans;
										List<TokenSpan> includeSpans;
										List<TokenSpan> preprocessorSpans;
										SyntaxScanner.FindTokens(keywords, line, language, knownTypes, out keywordSpans, out typeSpans, out includeSpans, out preprocessorSpans);
										foreach (TokenSpan span in keywordSpans)
										{
											box.Select(span.Start + lineStart + 1, span.Length);
											box.SelectionColor = keywordColor;
										}

										foreach (TokenSpan span in includeSpans)
										{
											box.Select(span.Start + lineStart + 1, span.Length);
											box.SelectionColor = includeColor;
										}

										foreach (TokenSpan span in preprocessorSpans)
										{
											box.Select(span.Start + lineStart + 1, span.Length);
											box.SelectionColor = preprocessorColor;
										}

										foreach (TokenSpan span in typeSpans)
										{
											box.Select(span.Start + lineStart + 1, span.Length);
											box.SelectionColor = typeColor;
										}

								}

								blockEnd = TextUtil.IndexOfOrdinal(line, "*/");
								if (blockEnd > -1 && blockEnd + 2 < line.Length && StringSearch.IsMatchAt(line, blockEnd + 2, "/*", true, true, true))
								{
									blockEnd = TextUtil.IndexOfOrdinal(line, "*/", blockEnd + 2);
								}
							}
							else
							{
								blockEnd = -1;
							}

							if (isLineComment || blockAtLineStart)
							{
							if (blockEnd == -1)
							{
								box.Select(lineStart + 1, line.Length);
							}
							else
							{
								box.Select(lineStart + 1, blockEnd + "*/".Length);
							}
						}
						else if (inBlockComment)
						{
							if (blockEnd == -1)
							{
								box.Select(lineStart + 1 + blockStart, line.Length - blockStart);
							}
							else
							{
								box.Select(lineStart + 1 + blockStart, blockEnd + "*/".Length - blockStart);
							}
						}

						box.SelectionColor = commentColor;
						// Closing on this line ends the block state, so the next line is scanned
						// for tokens again.
						if (inBlockComment && blockEnd > -1)
						{
							inBlockComment = false;
						}

					}
					else
					{
							List<TokenSpan> keywordSpans;
							List<TokenSpan> typeSpans;
							List<TokenSpan> includeSpans;
							List<TokenSpan> preprocessorSpans;
							// Span kinds are applied in a fixed order, so where spans overlap, the
							// type colour wins over the preprocessor, include and keyword colours.
							SyntaxScanner.FindTokens(keywords, line, language, knownTypes, out keywordSpans, out typeSpans, out includeSpans, out preprocessorSpans);
							foreach (TokenSpan span in keywordSpans)
							{
								box.Select(span.Start + lineStart + 1, span.Length);
								box.SelectionColor = keywordColor;
							}

							foreach (TokenSpan span in includeSpans)
							{
								box.Select(span.Start + lineStart + 1, span.Length);
								box.SelectionColor = includeColor;
							}

							foreach (TokenSpan span in preprocessorSpans)
							{
								box.Select(span.Start + lineStart + 1, span.Length);
								box.SelectionColor = preprocessorColor;
							}

							foreach (TokenSpan span in typeSpans)
							{
								box.Select(span.Start + lineStart + 1, span.Length);
								box.SelectionColor = typeColor;
							}

							int commentStart;
							// A trailing line comment found outside literals is coloured to the
							// end of the line after the tokens, so it overrides any token colour
							// inside it.
							commentStart = StringSearch.IndexOfOutsideLiterals(line, lineComment, 0, true, true);
							if (commentStart > -1)
							{
								box.Select(commentStart + lineStart + 1, line.Length - commentStart);
								box.SelectionColor = commentColor;
							}

					}

			}

			// The loop continues while a newline was found at offset 100000 or less, so lines that
			// start beyond that point are not coloured in this pass.
			lineStart = lineEnd;
			} while (lineStart <= 100000 && lineStart > -1);

			if (language != CodeLanguage.VBCode)
			{
					// Tilde pairs are turned back into backslash-quote before the string pass,
					// which handles escapes itself.
					code = code.Replace("~~", "\\\"");
			}

			int quotePos;
			quotePos = -1;
			// Each quote that is not preceded by an apostrophe or a backslash (any quote in VB),
			// and is not already coloured as a comment, may open a string.
			while ((quotePos = code.IndexOf('"', quotePos + 1)) > -1)
			{
				if (language == CodeLanguage.VBCode || quotePos == 0 || (code[quotePos - 1] != '\'' && code[quotePos - 1] != '\\'))
				{
					box.Select(quotePos, 1);
					if (!(box.SelectionColor == commentColor))
					{
							bool verbatimString = false;
							bool rawString = false;
							string rawDelimiter = "";
							bool cppRawString = false;
							bool textBlock = false;
							bool tripleQuoted = false;
							string cppDelimiter = "";
							int closeQuote;
							int searchPos;
							// The opening form decides the closing rule: Java and Python check for
							// three quotes, C# for a verbatim @ prefix or a raw run of three or
							// more quotes, and C++ for an R prefix with a delimiter before the
							// opening parenthesis.
							if (language == CodeLanguage.JavaCode)
							{
								textBlock = (quotePos == 0 || code[quotePos - 1] != '\\') && (quotePos + 2 < code.Length && code[quotePos + 1] == '"') && code[quotePos + 2] == '"';
							}
							else if (language == CodeLanguage.PythonCode)
							{
								tripleQuoted = (quotePos == 0 || code[quotePos - 1] != '\\') && (quotePos + 2 < code.Length && code[quotePos + 1] == '"') && code[quotePos + 2] == '"';
							}
							else if (language == CodeLanguage.CSharpCode)
							{
								verbatimString = quotePos > 0 && code[quotePos - 1] == '@';
								if (!(verbatimString))
								{
									rawString = (quotePos == 0 || code[quotePos - 1] != '\\') && (quotePos + 2 < code.Length && code[quotePos + 1] == '"') && code[quotePos + 2] == '"';
									if (rawString)
									{
											// Counts the full run of opening quotes; for example,
											// four quotes in a row make a four-quote delimiter
											// that must appear again to close the string.
											int quoteCount = 3;
											for (int pos = quotePos + 3; pos < code.Length; pos++)
											{
												if (code[pos] != '"')
												{
													break;
												}
												else
												{
													quoteCount++;
												}
											}
											rawDelimiter = new string('"', quoteCount);
									}
								}
							}
							else if (language == CodeLanguage.CPlusCode && quotePos > 0 && code[quotePos - 1] == 'R')
							{
									int parenPos = code.IndexOf('(', quotePos + 1);
									if (parenPos > -1)
									{
										cppRawString = true;
										if (parenPos > quotePos + 1)
										{
											// For R"xy( the closing text to find is )xy directly
											// before a quote; with no delimiter it is just ).
											cppDelimiter = ")" + code.Substring(quotePos + 1, parenPos - quotePos - 1);
										}
										else
										{
											cppDelimiter = ")";
										}

									}
							}

							closeQuote = -1;
							searchPos = quotePos;
							if (rawString)
							{
								// Searching starts after the opening run so that its own quotes
								// are not taken as the close.
								searchPos = quotePos + (rawDelimiter.Length - 1);
							}
							else if (textBlock || tripleQuoted)
							{
								searchPos = quotePos + 2;
							}

							while (true)
							{
								searchPos = code.IndexOf('"', searchPos + 1);
								// No closing quote is left: the string is not coloured.
								if (searchPos == -1)
									break;
								if (rawString)
								{
									if (StringSearch.IsMatchAt(code, searchPos, rawDelimiter, false, false, true))
									{
										closeQuote = searchPos;
										break;
									}
								}
								else if (textBlock || tripleQuoted)
								{
									if (searchPos + 2 < code.Length)
									{
										if (code[searchPos + 1] == '"')
										{
											if (code[searchPos + 2] == '"')
											{
												// Three quotes close the string when they end the
												// text or are not followed by a fourth quote; a
												// preceding backslash blocks the close only when
												// IsBackslashEscaped reports it.
												if (searchPos + 3 == code.Length)
												{
													closeQuote = searchPos;
													break;
												}
												else if (code[searchPos + 3] != '"')
												{
													if (code[searchPos - 1] == '\\')
													{
														if (!StringSearch.IsBackslashEscaped(code, searchPos))
														{
															closeQuote = searchPos;
															break;
														}
													}
													else
													{
														closeQuote = searchPos;
														break;
													}
												}
											}
										}
									}
								}
								else if (verbatimString || language == CodeLanguage.VBCode)
								{
									// In verbatim and VB strings a doubled quote is an embedded
									// quote, so both are skipped.
									if (searchPos + 1 < code.Length && code[searchPos + 1] == '"')
									{
										searchPos++;
									}
									else
									{
										closeQuote = searchPos;
										break;
									}
								}
								else if (cppRawString)
								{
									// A C++ raw string closes only at a quote directly preceded by
									// the delimiter text.
									if (StringSearch.IsMatchEndingAt(code, searchPos - 1, cppDelimiter, false, true, true))
									{
										closeQuote = searchPos;
										break;
									}
								}
								else if (!StringSearch.IsEscaped(code, searchPos))
								{
									closeQuote = searchPos;
									break;
								}
							}

							// With no close found, closeQuote stays -1, nothing is coloured, and
							// the scan moves on to the next quote.
							if (closeQuote > quotePos)
							{
								if (rawString)
								{
									// Raw strings include their whole closing run. Example: an
									// open at 10 and a close at 20 with a three-quote delimiter
									// selects 13 characters, positions 10 to 22.
									box.Select(quotePos, 1 + (closeQuote + rawDelimiter.Length - 1) - quotePos);
								}
								else if (textBlock || tripleQuoted)
								{
									box.Select(quotePos, 1 + (closeQuote + 2) - quotePos);
								}
								else
								{
									box.Select(quotePos, 1 + closeQuote - quotePos);
								}

								box.SelectionColor = stringColor;
								if (rawString)
								{
									// quotePos moves to the last closing character, so the next
									// search starts after this string.
									quotePos = closeQuote + (rawDelimiter.Length - 1);
								}
								else if (textBlock || tripleQuoted)
								{
									quotePos = closeQuote + 2;
								}
								else
								{
									quotePos = closeQuote;
								}

							}
					}
				}

			}

			// Clears the selection and puts the caret at the start before the box is shown again.
			box.Select(0, 0);
		}
		finally
		{
			box.Visible = true;
		}

		}
}
