/*
 * Scans each given converted file line by line for the converter's note markers and shows every
 * hit as a row of file, 1-based line number and note text. All the work happens in the
 * constructor, so the list is filled before the dialog is shown. The out parameter reports whether
 * no file held any marker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace VBtoPython
{
    /// <summary>
    /// Lists the conversion notes (tasks, warnings and notes) left in converted files, with the
    /// file and line of each.
    /// </summary>
    internal class ConversionMessagesDialog : BaseForm
    {
        private readonly ListView lstMessages = new ListView { Location = new Point(12, 12), Size = new Size(760, 400), View = View.Details, FullRowSelect = true, GridLines = true };

        public ConversionMessagesDialog(List<string> files, out bool noRemainingMessages)
        {
            Text = "Conversion Messages";
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(784, 459);
            lstMessages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstMessages.Columns.Add("File", 250);
            lstMessages.Columns.Add("Line", 50, HorizontalAlignment.Right);
            lstMessages.Columns.Add("Message", 430);
            // The notes are found by their text without the comment mark, as in
            // "#VB TO PYTHON CONVERTER TASK: ".
            string[] markers = Enum.GetValues(typeof(MessageSeverity)).Cast<MessageSeverity>().Select(severity => ConversionNotes.Prefix(severity).Substring(CodeComment.LinePrefix.Length).TrimEnd()).ToArray();
            foreach (string file in files)
            {
                string[] lines = File.ReadAllLines(file);
                for (int index = 0; index < lines.Length; index++)
                {
                    // The first marker, in the enum's value order, that occurs anywhere in the
                    // line wins, so a line holding two markers yields only one row.
                    string marker = markers.FirstOrDefault(text => lines[index].Contains(text));
                    // The message column starts at the marker and drops any code before the
                    // comment; the line number is 1-based, so the file's first line shows as 1.
                    if (marker != null)
                        lstMessages.Items.Add(new ListViewItem(new[] { file, (index + 1).ToString(), lines[index].Substring(lines[index].IndexOf(marker, StringComparison.Ordinal)) }));
                }
            }
            // True exactly when no line of any file held a marker, judged by the rows alone.
            noRemainingMessages = lstMessages.Items.Count == 0;
            Button cmdClose = new Button { Text = "Close", Location = new Point(697, 424), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lstMessages, cmdClose });
            CancelButton = cmdClose;
            FormHelper.ApplyTheme(this);
        }
    }
}
