using System;
using System.Windows.Forms;

/// <summary>
/// The start of the program. Its members are FormHelper's main window, console mode and
/// converting flag under the names the conversion code uses.
/// </summary>
internal static class Program
{
	public static frmMain MainForm
	{
		get => FormHelper.MainForm;
		set => FormHelper.MainForm = value;
	}

	public static bool IsCommandLine
	{
		get => FormHelper.ConsoleMode;
		set => FormHelper.ConsoleMode = value;
	}

	public static bool IsConverting
	{
		get => FormHelper.IsConverting;
		set => FormHelper.IsConverting = value;
	}

	public static void BeginModalOperation() => FormHelper.BeginWaitCursor();

	public static void EndModalOperation() => FormHelper.EndWaitCursor();

	[STAThread]
	private static void Main(string[] args)
	{
		App.RestoreRegistration(out _);
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorbevoOptions).TypeHandle);
		// "<from> <to>": a folder, project or solution is converted on the console, with no window.
		if (args.Length == 2)
		{
			IsCommandLine = true;
			VBtoPython.CommandLineInterface.Convert(System.IO.Path.GetFullPath(args[0]), System.IO.Path.GetFullPath(args[1]));
			return;
		}
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		MainForm = new frmMain();
		Application.Run(MainForm);
	}
}
