/*
 * Sends every user message through one helper, ShowBox, which checks FormHelper.ConsoleMode on
 * each call and either writes the text to the console or shows a modal box titled App.ProductName.
 * The prompt method makes the same check itself. MessageBoxes and MsgBox add no members, so they
 * reach the same static methods under other names.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// The program's message boxes. In console mode the text goes to the console instead, so a
/// command-line run never waits on a box.
/// </summary>
internal class frmMsgBox
{
	/// <summary>
	/// Protected, so no instance is made here while the sealed subclasses can still derive; every
	/// member is static.
	/// </summary>
	protected frmMsgBox()
	{
	}

	private static DialogResult ShowBox(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
		if (FormHelper.ConsoleMode)
		{
			Console.WriteLine(text);
			// The console path always reports OK, so callers that test the result behave as if the
			// box was acknowledged.
			return DialogResult.OK;
		}
		return MessageBox.Show(owner, text, App.ProductName, buttons, icon);
	}

	public static void ShowInformation(string text) => ShowBox(FormHelper.MainForm, text, MessageBoxButtons.OK, MessageBoxIcon.Information);

	public static void ShowWarning(string text) => ShowBox(FormHelper.MainForm, text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

	public static void ShowError(string text) => ShowBox(FormHelper.MainForm, text, MessageBoxButtons.OK, MessageBoxIcon.Error);

	public static void Show(string text) => ShowBox(FormHelper.MainForm, text, MessageBoxButtons.OK, MessageBoxIcon.None);

	public static void Show(IWin32Window owner, string text) => ShowBox(owner, text, MessageBoxButtons.OK, MessageBoxIcon.None);

	public static bool ShowPrompt(IWin32Window owner, string text, bool defaultYes)
	{
		if (FormHelper.ConsoleMode)
		{
			Console.WriteLine(text);
			// No input is read; the console path returns the caller's default answer, so a
			// command-line run takes the defaultYes choice.
			return defaultYes;
		}
		return MessageBox.Show(owner, text, App.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, defaultYes ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2) == DialogResult.Yes;
	}
}

internal sealed class MessageBoxes : frmMsgBox
{
}

internal sealed class MsgBox : frmMsgBox
{
}
