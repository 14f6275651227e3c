/*
 * Lets the user edit which shared assemblies the converter resolves: one list for snippet and
 * folder conversion under the chosen framework, and, per project SDK, a list for .NET Core and one
 * for .NET Framework project conversions. The constructor fills every list from DorbevoOptions and
 * Options.Instance. The add and delete handlers validate input and keep each ListView in step with
 * its dictionary, where SDK names are keys and their assemblies are the values. Each lower
 * assembly list shows the entries of the SDK selected above it, so its buttons stay disabled until
 * an SDK is selected. OK stores the framework choice, that framework's snippet list and both SDK
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace VBConversions.CodeConversion.Python
{
	internal partial class frmAssumedAssemblies : BaseForm
	{
		/// <summary>
		/// True only while the constructor sets the radio buttons, so the CheckedChanged handlers
		/// return early instead of reloading the snippet list during setup.
		/// </summary>
		private bool _initializing;
		/// <summary>
		/// Maps a .NET Core SDK name to the file names picked for it; the SDK ListView shows the
		/// keys and the lower list shows the value of the selected key.
		/// </summary>
		private readonly Dictionary<string, List<string>> _coreSdkDictionary;
		/// <summary>
		/// Same shape as the .NET Core dictionary, but each value holds GAC assembly names without
		/// a ".dll" suffix.
		/// </summary>
		private readonly Dictionary<string, List<string>> _frameworkSdkDictionary;

		public frmAssumedAssemblies()
		{
			InitializeComponent();
			Text = "Default Shared Assemblies";
			FormHelper.OpenHelpPageByButton(this);

			_initializing = true;

			// An empty folder path means no .NET Core shared folder was found, so the Core option
			// is disabled and its text says why.
			if (AssemblyDirectories.DotNetCoreSharedAssemblyFolder.Length == 0)
			{
				optDotNetCoreAssemblies.Text += " - the .NET Core shared assembly folder is not found";
				optDotNetCoreAssemblies.Enabled = false;
			}

			// Setting Checked raises CheckedChanged, which is ignored here because _initializing
			// is true; if the stored framework is neither value, no option is checked and both
			// labels keep their designer text.
			if (Options.Instance.FrameworkForProject == TargetFramework.DotNetFramework)
				optDotNetFrameworkAssemblies.Checked = true;
			else if (Options.Instance.FrameworkForProject == TargetFramework.DotNetCore)
				optDotNetCoreAssemblies.Checked = true;

			SetFrameworkLabels();
			// The single column fills most of the list, e.g. a 608 px list gives (int)(608 * 0.95)
			// = 577 px.
			lsvSnippetAndFolderAssemblies.Columns[0].Width = (int)(lsvSnippetAndFolderAssemblies.Width * 0.95); // "95%" doesn't work.

			if (Options.Instance.FrameworkForProject == TargetFramework.DotNetFramework) 
				SetSnippetAssembies(DorbevoOptions.NetFrameworkSnippetAssemblies);
			else if (Options.Instance.FrameworkForProject == TargetFramework.DotNetCore)
				SetSnippetAssembies(DorbevoOptions.NetCoreSnippetAssemblies);

			// Nothing is selected yet; lsvSnippetAndFolderAssemblies_SelectedIndexChanged enables
			// delete once one item is selected.
			cmdDeleteSnippetAndFolderAssembly.Enabled = false;

			lsvDotNetCoreAssembliesForSDK.Columns[0].Width = (int)(lsvDotNetCoreAssembliesForSDK.Width * 0.95); // "95%" doesn't work.
			lsvDotNetCoreProjectSDKs.Columns[0].Width = (int)(lsvDotNetCoreProjectSDKs.Width * 0.95); // "95%" doesn't work.

			// Edits on the .NET Core tab change this dictionary directly, and OK passes it back to
			// DorbevoOptions.
			_coreSdkDictionary = DorbevoOptions.NewNetCoreSdkDictionary;
			foreach (var item in _coreSdkDictionary.Keys)
				lsvDotNetCoreProjectSDKs.Items.Add(new ListViewItem(item));

			// These buttons act on a selected SDK or assembly, and the lists start with no
			// selection.
			cmdDeleteDotNetCoreProjectSDK.Enabled = false;
			cmdAddDotNetCoreAssemblyToSDK.Enabled = false;
			cmdDeleteDotNetCoreAssemblyFromSDK.Enabled = false;

			lsvDotNetFrameworkAssembliesForSDK.Columns[0].Width = (int)(lsvDotNetFrameworkAssembliesForSDK.Width * 0.95); // "95%" doesn't work.
			lsvDotNetFrameworkProjectSDKs.Columns[0].Width = (int)(lsvDotNetFrameworkProjectSDKs.Width * 0.95); // "95%" doesn't work.

			// The .NET Framework project SDKs and their GAC assemblies.
			_frameworkSdkDictionary = DorbevoOptions.NewNetFrameworkSdkDictionary;
			foreach (var item in _frameworkSdkDictionary.Keys)
				lsvDotNetFrameworkProjectSDKs.Items.Add(new ListViewItem(item));

			cmdDeleteDotNetFrameworkProjectSDK.Enabled = false;
			cmdAddDotNetFrameworkAssemblyToSDK.Enabled = false;
			cmdDeleteDotNetFrameworkAssemblyFromSDK.Enabled = false;

			_initializing = false;
		}

		/// <summary>
		/// TrimEnd(null) removes trailing white space, so a stored "System.Xml " shows as
		/// "System.Xml"; the ListView places items in ascending order because Sorting is Ascending.
		/// </summary>
		private void SetSnippetAssembies(IReadOnlyList<string> list)
		{
			foreach (var assembly in list)
				lsvSnippetAndFolderAssemblies.Items.Add(new ListViewItem(assembly.TrimEnd(null)));
		}

		/// <summary>
		/// With neither option checked, both labels keep their current text.
		/// </summary>
		private void SetFrameworkLabels()
		{
			if (optDotNetFrameworkAssemblies.Checked)
			{
				lblAlwaysIncludedForSnippetAndFolder.Text = "Note: The mscorlib and System assemblies are always resolved";
				lblSnippetAndFolderAssemblies.Text = "Assumed GAC assemblies";
			}
			else if (optDotNetCoreAssemblies.Checked)
			{
				lblAlwaysIncludedForSnippetAndFolder.Text = "Note: The System.Private.CoreLib assembly is always resolved";
				lblSnippetAndFolderAssemblies.Text = "Assumed .NET Core shared assemblies";
			}
		}

		/// <summary>
		/// The current names are passed to frmInputBox. Checks run in order and the first failure
		/// shows a message and adds nothing: a ".dll" suffix is stripped ("System.Xml.dll" becomes
		/// "System.Xml"), the name shape is checked, Core rejects native dlls, Framework requires
		/// the name in the GAC, and the assemblies always resolved for the checked framework are
		/// refused.
		/// </summary>
		private void cmdAddSnippetAndFolderAssembly_Click(object sender, EventArgs e)
		{
			var existingItems = new List<string>();
			foreach (ListViewItem item in lsvSnippetAndFolderAssemblies.Items)
			{
				existingItems.Add(item.Text);
			}

			using var dlg = new frmInputBox("Add Assumed Assembly", "Assembly name", existingItems, true);
			if (dlg.ShowDialog(this) != DialogResult.OK) return;

			var text = dlg.UserInput;

			if (StringSearch.EndsWith(text, ".dll"))
				text = text.Substring(0, text.Length - ".dll".Length);

			if (!AssemblyNames.IsAssemblyName(text))
			{
				MsgBox.Show(this, $"The item '{text}' does not look like an assembly name.");
				return;
			}

			if (optDotNetCoreAssemblies.Checked && AssemblyDirectories.IsNativeDllName(text))
			{
				MsgBox.Show(this, $"The file {text}.dll is a native dll.");
				return;
			}

			// GlobalAssemblyCacheContainsAssembly takes text by ref, so the later comparisons and
			// the added item use whatever value it leaves in text.
			if (optDotNetFrameworkAssemblies.Checked && !AssemblyDirectories.GlobalAssemblyCacheContainsAssembly(ref text))
			{
				MsgBox.Show(this, $"The converter cannot find the item '{text}' in the GAC (global assembly cache).");
				return;
			}

			// These comparisons ignore case; the matching checks in the delete handler use ==,
			// which is case-sensitive.
			if (optDotNetCoreAssemblies.Checked && StringSearch.CompareIgnoreCase(text, AssemblyDirectories.CoreLibrary))
			{
				MsgBox.Show(this, $"The '{text}' assembly is always resolved for .NET Core.");
				return;
			}

			if (optDotNetFrameworkAssemblies.Checked && StringSearch.CompareIgnoreCase(text, AssemblyDirectories.CoreLib))
			{
				MsgBox.Show(this, $"The '{text}' assembly is always resolved for .NET Framework.");
				return;
			}

			if (optDotNetFrameworkAssemblies.Checked && StringSearch.CompareIgnoreCase(text, "System"))
			{
				MsgBox.Show(this, $"The '{text}' assembly is always resolved for .NET Framework.");
				return;
			}

			lsvSnippetAndFolderAssemblies.Items.Add(new ListViewItem(text));
		}

		/// <summary>
		/// MultiSelect is false, so at most one item is selected; the names always resolved for the
		/// checked framework cannot be deleted.
		/// </summary>
		private void cmdDeleteSnippetAndFolderAssembly_Click(object sender, EventArgs e)
		{
			if (lsvSnippetAndFolderAssemblies.SelectedItems.Count != 1)
				return;

			var item = lsvSnippetAndFolderAssemblies.SelectedItems[0].Text;

			if (optDotNetCoreAssemblies.Checked)
			{
				if (item == AssemblyDirectories.CoreLibrary)
				{
					MsgBox.Show(this, $"The assembly '{item}' is always resolved and must remain in the list.");
					return;
				}
			}
			else if (optDotNetFrameworkAssemblies.Checked)
			{
				if (item == AssemblyDirectories.CoreLib || item == "System")
				{
					MsgBox.Show(this, $"The assembly '{item}' is always resolved and must remain in the list.");
					return;
				}
			}

			// After RemoveAt nothing is selected, so delete stays disabled until the user picks
			// another item.
			lsvSnippetAndFolderAssemblies.Items.RemoveAt(lsvSnippetAndFolderAssemblies.SelectedIndices[0]);
			cmdDeleteSnippetAndFolderAssembly.Enabled = false;
		}

		private void lsvSnippetAndFolderAssemblies_SelectedIndexChanged(object sender, EventArgs e)
		{
			cmdDeleteSnippetAndFolderAssembly.Enabled = lsvSnippetAndFolderAssemblies.SelectedItems.Count == 1;
		}

		private void cmdSet_Click(object sender, EventArgs e)
		{
			// Item texts are read in display order, which is ascending because the ListView sorts
			// them.
			var assemblies = new List<string>();

			for (var i = 0; i < lsvSnippetAndFolderAssemblies.Items.Count; i++)
			{
				var entry = lsvSnippetAndFolderAssemblies.Items[i].Text;
				assemblies.Add(entry);
			}

			// Only the checked framework's snippet list is replaced; the stored list for the other
			// framework is not touched here.
			if (optDotNetFrameworkAssemblies.Checked)
			{
				Options.Instance.FrameworkForProject = TargetFramework.DotNetFramework;
				DorbevoOptions.SetDotNetSnippetAssemblies(assemblies);
			}
			else if (optDotNetCoreAssemblies.Checked)
			{
				Options.Instance.FrameworkForProject = TargetFramework.DotNetCore;
				DorbevoOptions.SetNetCoreSnippetAssemblies(assemblies);
			}

			Program.MainForm.RefreshHighlighting();
			DorbevoOptions.Export();

			// The dictionaries are passed whole, including SDKs and assemblies added or removed
			// while the dialog was open.
			DorbevoOptions.SetNetCoreSdks(_coreSdkDictionary);
			DorbevoOptions.SetNetFrameworkSdks(_frameworkSdkDictionary);

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// The designer gives this button DialogResult.Cancel, so the dialog returns Cancel; this
		/// handler passes nothing to DorbevoOptions.
		/// </summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Setting e.Cancel stops the default help-cursor mode, so the help button opens the help
		/// page directly.
		/// </summary>
		protected override void OnHelpButtonClicked(CancelEventArgs e)
		{
			base.OnHelpButtonClicked(e);
			FormHelper.ShowHelp("default-shared-assemblies");
			e.Cancel = true;
		}

		/// <summary>
		/// The two radio buttons share one container, so a switch raises CheckedChanged on both and
		/// the list is rebuilt twice, each time from the stored DorbevoOptions list; additions or
		/// deletions not yet saved with OK are dropped on a switch.
		/// </summary>
		private void optDotNetFrameworkAssemblies_CheckedChanged(object sender, EventArgs e)
		{
			// This happens when the other option is unchecked by the user.
			if (_initializing)
				return;

			SetFrameworkLabels();
			lsvSnippetAndFolderAssemblies.Items.Clear();

			if (optDotNetFrameworkAssemblies.Checked) 
				SetSnippetAssembies(DorbevoOptions.NetFrameworkSnippetAssemblies);
			else if (optDotNetCoreAssemblies.Checked)
				SetSnippetAssembies(DorbevoOptions.NetCoreSnippetAssemblies);

			cmdDeleteSnippetAndFolderAssembly.Enabled = false;
		}

		/// <summary>
		/// Does the same work as the Framework handler, so the result does not depend on which of
		/// the two events runs last.
		/// </summary>
		private void optDotNetCoreAssemblies_CheckedChanged(object sender, EventArgs e)
		{
			// This happens when the other option is unchecked by the user.
			if (_initializing)
				return;

			SetFrameworkLabels();
			lsvSnippetAndFolderAssemblies.Items.Clear();

			if (optDotNetFrameworkAssemblies.Checked) 
				SetSnippetAssembies(DorbevoOptions.NetFrameworkSnippetAssemblies);
			else if (optDotNetCoreAssemblies.Checked)
				SetSnippetAssembies(DorbevoOptions.NetCoreSnippetAssemblies);

			cmdDeleteSnippetAndFolderAssembly.Enabled = false;
		}

		/// <summary>
		/// SelectedIndexChanged also fires when the selection is cleared, hence the zero-count
		/// branch; the lower list is cleared first so it never keeps entries of a previously
		/// selected SDK.
		/// </summary>
		private void lsvDotNetCoreProjectSDKs_SelectedIndexChanged(object sender, EventArgs e)
		{
			lsvDotNetCoreAssembliesForSDK.Items.Clear();
			cmdDeleteDotNetCoreAssemblyFromSDK.Enabled = false;

			if (lsvDotNetCoreProjectSDKs.SelectedItems.Count == 0)
			{
				cmdDeleteDotNetCoreProjectSDK.Enabled = false;
				cmdAddDotNetCoreAssemblyToSDK.Enabled = false;
				return;
			}

			cmdDeleteDotNetCoreProjectSDK.Enabled = true;
			cmdAddDotNetCoreAssemblyToSDK.Enabled = true;

			var SDK = lsvDotNetCoreProjectSDKs.SelectedItems[0].Text;

			if (_coreSdkDictionary.TryGetValue(SDK, out var items))
			{
				foreach (var item in items)
					lsvDotNetCoreAssembliesForSDK.Items.Add(new ListViewItem(item));
			}
		}

		private void cmdAddDotNetCoreProjectSDK_Click(object sender, EventArgs e)
		{
			var existingItems = new List<string>();
			foreach (ListViewItem item in lsvDotNetCoreProjectSDKs.Items)
			{
				existingItems.Add(item.Text);
			}

			using var dlg = new frmInputBox("Add a .NET Core Project SDK", "SDK name", existingItems, false);
			if (dlg.ShowDialog(this) != DialogResult.OK) return;

			var text = dlg.UserInput;

			// Allow MSBuild adjusted path.
			var slashIndex = text.IndexOf('/');
			// Only the text before the first '/' is kept, e.g. "Microsoft.NET.Sdk.Web/1.0" becomes
			// "Microsoft.NET.Sdk.Web".
			if (slashIndex > -1)
				text = text.Substring(0, slashIndex);

			if (!AssemblyNames.IsAssemblyName(text))
			{
				// A name that fails the check is still added if the user confirms the prompt.
				if (!MsgBox.ShowPrompt(this, $"{text} does not look like a typical shared .NET Core SDK (e.g., Microsoft.NET.Sdk). Continue?", true))
					return;
			}

			lsvDotNetCoreProjectSDKs.Items.Add(new ListViewItem(text));

			// An SDK already in the dictionary keeps its assembly list; only a new name gets an
			// empty one.
			if (!_coreSdkDictionary.ContainsKey(text))
				_coreSdkDictionary.Add(text, new List<string>());
		}

		private void cmdDeleteDotNetCoreProjectSDK_Click(object sender, EventArgs e)
		{
			if (lsvDotNetCoreProjectSDKs.SelectedItems.Count != 1)
				return;

			var item = lsvDotNetCoreProjectSDKs.SelectedItems[0].Text;

			// Prevent accidental deletion.
			if (item == "Microsoft.NET.Sdk")
			{
				MsgBox.Show(this, "The SDK 'Microsoft.NET.Sdk' must remain in the SDK list.");
				return;
			}

			// Removing the key also drops that SDK's assemblies; the lower list and its buttons
			// are reset because no SDK remains selected.
			if (_coreSdkDictionary.ContainsKey(item))
				_coreSdkDictionary.Remove(item);

			lsvDotNetCoreProjectSDKs.Items.RemoveAt(lsvDotNetCoreProjectSDKs.SelectedIndices[0]);
			cmdDeleteDotNetCoreProjectSDK.Enabled = false;
			lsvDotNetCoreAssembliesForSDK.Items.Clear();
			cmdAddDotNetCoreAssemblyToSDK.Enabled = false;
			cmdDeleteDotNetCoreAssemblyFromSDK.Enabled = false;
		}

		private void lsvDotNetCoreAssembliesForSDK_SelectedIndexChanged(object sender, EventArgs e)
		{
			cmdDeleteDotNetCoreAssemblyFromSDK.Enabled = lsvDotNetCoreAssembliesForSDK.SelectedItems.Count == 1;
		}

		private void cmdAddDotNetCoreAssemblyToSDK_Click(object sender, EventArgs e)
		{
			// The file picker opens in this folder, so an empty path leaves nowhere to browse.
			if (AssemblyDirectories.DotNetCoreSharedAssemblyFolder.Length == 0)
			{
				MsgBox.Show(this, $"The .NET Core shared assembly folder was not found.");
				return;
			}

			var existingItems = new HashSet<string>();
			foreach (ListViewItem item in lsvDotNetCoreAssembliesForSDK.Items)
			{
				existingItems.Add(item.Text);
			}

			var filename = FormHelper.GetOpenFileName("Select a .NET Core Shared Assembly", "", ".dll",
				AssemblyDirectories.DotNetCoreSharedAssemblyFolder, "", this);

			// An empty string means the picker was closed without a choice.
			if (filename.Length < 1) return;

			if (AssemblyDirectories.IsNativeDll(filename))
			{
				MsgBox.Show(this, $"The file {filename} is a native dll, not a managed dll.");
				return;
			}

			// The duplicate check compares the exact strings returned by the picker.
			if (existingItems.Contains(filename))
			{
				MsgBox.Show(this, $"The file {filename} is already in this list.");
				return;
			}

			// The suffix match ignores case and folder, so the core library file is refused
			// wherever it was picked from.
			var exclusionInfo = $"{AssemblyDirectories.CoreLibrary}.dll is automatically resolved for every .NET Core project conversion.";
			// Prevent duplicate and pointless entries.
			if (StringSearch.EndsWithIgnoreCase(filename, AssemblyDirectories.CoreLibrary + ".dll"))
			{
				MsgBox.Show(this, exclusionInfo);
				return;
			}

			lsvDotNetCoreAssembliesForSDK.Items.Add(new ListViewItem(filename));
			cmdDeleteDotNetCoreAssemblyFromSDK.Enabled = false;

			// The Add button is enabled only while an SDK is selected, so SelectedItems[0] exists
			// here.
			var SDK = lsvDotNetCoreProjectSDKs.SelectedItems[0].Text;

			if (_coreSdkDictionary.ContainsKey(SDK))
			{
				// The dictionary's list is changed in place, so it and the lower ListView hold the
				// same entries.
				_coreSdkDictionary[SDK].Add(filename);
			}
		}

		private void cmdDeleteDotNetCoreAssemblyFromSDK_Click(object sender, EventArgs e)
		{
			if (lsvDotNetCoreAssembliesForSDK.SelectedItems.Count != 1)
				return;

			var item = lsvDotNetCoreAssembliesForSDK.SelectedItems[0].Text;
			// The delete button can only be enabled after the lower list was filled for a selected
			// SDK, so an SDK is selected here.
			var SDK = lsvDotNetCoreProjectSDKs.SelectedItems[0].Text;

			if (_coreSdkDictionary.ContainsKey(SDK))
				_coreSdkDictionary[SDK].Remove(item);

			lsvDotNetCoreAssembliesForSDK.Items.RemoveAt(lsvDotNetCoreAssembliesForSDK.SelectedIndices[0]);
			cmdDeleteDotNetCoreAssemblyFromSDK.Enabled = false;
		}

		/// <summary>
		/// Mirrors the .NET Core SDK handler, reading _frameworkSdkDictionary instead.
		/// </summary>
		private void lsvDotNetFrameworkProjectSDKs_SelectedIndexChanged(object sender, EventArgs e)
		{
			lsvDotNetFrameworkAssembliesForSDK.Items.Clear();
			cmdDeleteDotNetFrameworkAssemblyFromSDK.Enabled = false;

			if (lsvDotNetFrameworkProjectSDKs.SelectedItems.Count == 0)
			{
				cmdDeleteDotNetFrameworkProjectSDK.Enabled = false;
				cmdAddDotNetFrameworkAssemblyToSDK.Enabled = false;
				return;
			}

			cmdDeleteDotNetFrameworkProjectSDK.Enabled = true;
			cmdAddDotNetFrameworkAssemblyToSDK.Enabled = true;

			var SDK = lsvDotNetFrameworkProjectSDKs.SelectedItems[0].Text;

			if (_frameworkSdkDictionary.TryGetValue(SDK, out var items))
			{
				foreach (var item in items)
					lsvDotNetFrameworkAssembliesForSDK.Items.Add(new ListViewItem(item));
			}
		}

		private void cmdAddDotNetFrameworkProjectSDK_Click(object sender, EventArgs e)
		{
			var existingItems = new List<string>();
			foreach (ListViewItem item in lsvDotNetFrameworkProjectSDKs.Items)
			{
				existingItems.Add(item.Text);
			}

			using var dlg = new frmInputBox("Add a .NET Project SDK", "SDK name", existingItems, false);
			if (dlg.ShowDialog(this) != DialogResult.OK) return;

			var text = dlg.UserInput;

			// Allow MSBuild adjusted path.
			var slashIndex = text.IndexOf('/');
			// Keeps only the text before the first '/', as on the .NET Core tab.
			if (slashIndex > -1)
				text = text.Substring(0, slashIndex);

			if (!AssemblyNames.IsAssemblyName(text))
			{
				if (!MsgBox.ShowPrompt(this, $"{text} does not look like a typical shared .NET SDK (e.g., Microsoft.NET.Sdk). Continue?", true))
					return;
			}

			lsvDotNetFrameworkProjectSDKs.Items.Add(new ListViewItem(text));

			// An existing key keeps its assemblies; a new SDK starts with an empty list.
			if (!_frameworkSdkDictionary.ContainsKey(text))
				_frameworkSdkDictionary.Add(text, new List<string>());
		}

		private void cmdDeleteDotNetFrameworkProjectSDK_Click(object sender, EventArgs e)
		{
			if (lsvDotNetFrameworkProjectSDKs.SelectedItems.Count != 1)
				return;

			var item = lsvDotNetFrameworkProjectSDKs.SelectedItems[0].Text;
			// Prevent accidental deletion.
			if (item == "Microsoft.NET.Sdk")
			{
				MsgBox.Show(this, "The SDK 'Microsoft.NET.Sdk' must remain in the SDK list.");
				return;
			}

			// Removing the key drops the SDK's GAC assemblies; the lower list and its buttons are
			// reset since nothing stays selected.
			if (_frameworkSdkDictionary.ContainsKey(item))
				_frameworkSdkDictionary.Remove(item);

			lsvDotNetFrameworkProjectSDKs.Items.RemoveAt(lsvDotNetFrameworkProjectSDKs.SelectedIndices[0]);
			cmdDeleteDotNetFrameworkProjectSDK.Enabled = false;
			lsvDotNetFrameworkAssembliesForSDK.Items.Clear();
			cmdAddDotNetFrameworkAssemblyToSDK.Enabled = false;
			cmdDeleteDotNetFrameworkAssemblyFromSDK.Enabled = false;
		}

		private void lsvDotNetFrameworkAssembliesForSDK_SelectedIndexChanged(object sender, EventArgs e)
		{
			cmdDeleteDotNetFrameworkAssemblyFromSDK.Enabled = lsvDotNetFrameworkAssembliesForSDK.SelectedItems.Count == 1;
		}

		/// <summary>
		/// Unlike the .NET Core tab, entries here are typed names checked against the GAC, not
		/// picked files; "System.Data.dll" is checked as "System.Data".
		/// </summary>
		private void cmdAddDotNetFrameworkAssemblyToSDK_Click(object sender, EventArgs e)
		{
			var existingItems = new List<string>();
			foreach (ListViewItem item in lsvDotNetFrameworkAssembliesForSDK.Items)
			{
				existingItems.Add(item.Text);
			}

			using var dlg = new frmInputBox("Add .NET Framework GAC Assembly", "Assembly name", existingItems, true);
			if (dlg.ShowDialog(this) != DialogResult.OK) return;

			var text = dlg.UserInput;

			if (StringSearch.EndsWith(text, ".dll"))
				text = text.Substring(0, text.Length - ".dll".Length);

			if (!AssemblyNames.IsAssemblyName(text))
			{
				MsgBox.Show(this, $"The item '{text}' does not look like an assembly name.");
				return;
			}

			// text is passed by ref, so the == checks below compare the value it leaves, with
			// exact case.
			if (!AssemblyDirectories.GlobalAssemblyCacheContainsAssembly(ref text))
			{
				MsgBox.Show(this, $"The converter cannot find the item '{text}' in the GAC (global assembly cache).");
				return;
			}

			if (text == AssemblyDirectories.CoreLib)
			{
				MsgBox.Show(this, $"The '{AssemblyDirectories.CoreLib}' assembly is automatically resolved for every .NET Framework project conversion.");
				return;
			}

			if (text == "System")
			{
				MsgBox.Show(this, "The 'System' assembly is automatically resolved for every .NET Framework project conversion.");
				return;
			}

			lsvDotNetFrameworkAssembliesForSDK.Items.Add(new ListViewItem(text));
			cmdDeleteDotNetFrameworkAssemblyFromSDK.Enabled = false;

			// Add is enabled only while an SDK is selected, so SelectedItems[0] exists here.
			var SDK = lsvDotNetFrameworkProjectSDKs.SelectedItems[0].Text;

			if (_frameworkSdkDictionary.ContainsKey(SDK))
			{
				_frameworkSdkDictionary[SDK].Add(text);
			}
		}

		private void cmdDeleteDotNetFrameworkAssemblyFromSDK_Click(object sender, EventArgs e)
		{
			if (lsvDotNetFrameworkAssembliesForSDK.SelectedItems.Count != 1)
				return;

			var item = lsvDotNetFrameworkAssembliesForSDK.SelectedItems[0].Text;
			var SDK = lsvDotNetFrameworkProjectSDKs.SelectedItems[0].Text;

			if (_frameworkSdkDictionary.ContainsKey(SDK))
				_frameworkSdkDictionary[SDK].Remove(item);

			lsvDotNetFrameworkAssembliesForSDK.Items.RemoveAt(lsvDotNetFrameworkAssembliesForSDK.SelectedIndices[0]);
			cmdDeleteDotNetFrameworkAssemblyFromSDK.Enabled = false;
		}
	}
}
