using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Asks for one new name. OK is refused while the text is empty or already in the list; with
/// ignoreCase set, names that differ only in case count as the same.
/// </summary>
internal class frmInputBox : BaseForm
{
	private readonly TextBox txtInput = new TextBox { Location = new Point(12, 34), Width = 360 };
	private readonly IEnumerable<string> existingItems;
	private readonly bool ignoreCase;

	public string UserInput => txtInput.Text.Trim();

	public frmInputBox(string title, string prompt, IEnumerable<string> existingItems, bool ignoreCase)
	{
		this.existingItems = existingItems;
		this.ignoreCase = ignoreCase;
		Text = title;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = MinimizeBox = ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		ClientSize = new Size(384, 104);
		Button cmdOK = new Button { Text = "OK", Location = new Point(216, 68) };
		Button cmdCancel = new Button { Text = "Cancel", Location = new Point(297, 68), DialogResult = DialogResult.Cancel };
		cmdOK.Click += (s, e) => Accept();
		Controls.AddRange(new Control[] { new Label { Text = prompt, Location = new Point(12, 12), AutoSize = true }, txtInput, cmdOK, cmdCancel });
		AcceptButton = cmdOK;
		CancelButton = cmdCancel;
		FormHelper.ApplyTheme(this);
	}

	private void Accept()
	{
		if (UserInput.Length == 0)
			return;
		if (existingItems.Contains(UserInput, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal))
		{
			MsgBox.Show(this, $"'{UserInput}' is already in the list.");
			return;
		}
		DialogResult = DialogResult.OK;
		Close();
	}
}
