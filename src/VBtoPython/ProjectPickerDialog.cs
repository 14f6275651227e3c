/*
 * Expands the items a folder or project conversion will convert into their source files, and on
 * ShowDialog lets the user uncheck items before one conversion runs over the checked items' files.
 * The constructor does the file work up front: it reads each project's file list, fixes the common
 * source folder and counts how many outputs would replace files already present. ShowDialog builds
 * the window only when not on the command line, runs the conversion and reports the outcome.
 * Dispose releases the window only if one was built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VBtoPython
{
    /// <summary>
    /// Lists the projects or source files a conversion will convert, all checked; OK converts the
    /// checked ones into the target folder and then offers their conversion messages. On the
    /// command line nothing is shown and every item is converted. The window is made only when
    /// shown, so a command-line run needs no display.
    /// </summary>
    internal sealed class ProjectPickerDialog : IDisposable
    {
        private readonly List<string> items;
        private readonly Dictionary<string, List<string>> sourceFiles;
        private readonly string sourceFolder;
        private readonly string targetFolder;
        private readonly int replacedFiles;
        private Form form;

        public ProjectPickerDialog(List<string> items, List<string> existingOutputFiles, string targetFolder)
        {
            // Duplicates are dropped because the items become dictionary keys below, and
            // ToDictionary throws on a repeated key.
            this.items = items.Distinct().ToList();
            this.targetFolder = targetFolder;
            sourceFiles = this.items.ToDictionary(item => item, item => ProjectReader.IsProject(item) ? ProjectReader.Instance.GetSourceFiles(item) : new List<string> { item });
            List<string> allFiles = sourceFiles.Values.SelectMany(files => files).ToList();
            // The layout under the target follows all the items, whichever are checked.
            sourceFolder = allFiles.Count > 0 ? ConversionProcessRunner.CommonFolder(allFiles) : "";
            // This runner only maps source files to target paths for the replacement count; the
            // real run uses a second runner built from the checked items.
            ConversionProcessRunner runner = new ConversionProcessRunner(allFiles, sourceFolder, targetFolder);
            HashSet<string> existing = new HashSet<string>(existingOutputFiles, StringComparer.OrdinalIgnoreCase);
            // Counts source files whose target path is already among the existing outputs,
            // compared without case; for example, 3 of 10 files already converted gives 3.
            replacedFiles = allFiles.Count(file => existing.Contains(runner.TargetPath(file)));
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            // On the command line every item stays selected, since no list is shown to uncheck.
            List<string> checkedItems = items;
            if (!Program.IsCommandLine)
            {
                CheckedListBox lstItems = new CheckedListBox { Location = new Point(12, 32), Size = new Size(560, 264), CheckOnClick = true, HorizontalScrollbar = true };
                foreach (string item in items)
                    lstItems.Items.Add(item, true);
                Button cmdOK = new Button { Text = "OK", Location = new Point(416, 328), DialogResult = DialogResult.OK };
                Button cmdCancel = new Button { Text = "Cancel", Location = new Point(497, 328), DialogResult = DialogResult.Cancel };
                form = new BaseForm { Text = "Convert to " + App.TargetLanguageName, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent };
                form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
                form.ClientSize = new Size(584, 363);
                form.AcceptButton = cmdOK;
                form.CancelButton = cmdCancel;
                form.Controls.AddRange(new Control[] { new Label { Text = "These items are converted to " + App.TargetLanguageName + " files in " + targetFolder + ":", Location = new Point(12, 12), AutoSize = true }, lstItems, cmdOK, cmdCancel });
                if (replacedFiles > 0)
                    form.Controls.Add(new Label { Text = replacedFiles + " converted files in the target folder will be replaced.", Location = new Point(12, 304), AutoSize = true });
                FormHelper.ApplyTheme(form);
                // Closing or cancelling the window returns without converting anything.
                if (form.ShowDialog(owner) != DialogResult.OK)
                    return DialogResult.Cancel;
                checkedItems = lstItems.CheckedItems.Cast<string>().ToList();
            }
            // Files shared by two checked items, such as one file in two projects, are converted
            // once; the source folder is still the one fixed from all items.
            ConversionProcessRunner runner = new ConversionProcessRunner(checkedItems.SelectMany(item => sourceFiles[item]).Distinct().ToList(), sourceFolder, targetFolder);
            CommandLineInterface.RunConversion(runner);
            // A cancelled run reports only the cancellation; a command-line run, or one that
            // converted no lines, shows the counts; otherwise the user may open the messages for
            // the target folder.
            if (App.CancelConversion)
                MessageBoxes.Show(owner, "The conversion was cancelled.");
            else if (Program.IsCommandLine || runner.ConvertedLines == 0)
                FormHelper.ShowConversionResult(runner.ConvertedFiles, runner.ConvertedLines);
            else if (MessageBoxes.ShowPrompt(owner, "The conversion to " + App.TargetLanguageName + " is complete. Show the conversion messages?", true))
                CommandLineInterface.ShowConversionMessages(targetFolder);
            // OK is returned whenever the conversion ran, whether or not it was cancelled.
            return DialogResult.OK;
        }

        public void Dispose() => form?.Dispose();
    }
}
