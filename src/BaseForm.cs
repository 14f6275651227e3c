using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// The base of the program's dialogs: F1 opens the same help page as the dialog's help button.
/// </summary>
internal class BaseForm : Form
{
	public BaseForm()
	{
		KeyPreview = true;
	}

	protected override void OnHelpRequested(HelpEventArgs hevent)
	{
		hevent.Handled = true;
		OnHelpButtonClicked(new CancelEventArgs());
	}
}
