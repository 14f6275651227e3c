/*
 * A modal dialog that loads the shared Options groups into its controls when constructed and
 * writes them back only when OK is clicked, while Cancel closes without saving. Two control
 * dependencies are kept: the spaces count is usable only with the Spaces choice, and the
 * 'Optional' type-hint limit is usable only while type hints are included.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LorriVik
{

    partial class frmMiscOptions : BaseForm
    {

        public frmMiscOptions() : base()
        {

            // This call is required by the designer.
            this.InitializeComponent();

            // Add any initialization after the InitializeComponent() call.
            this.Text = "Miscellaneous Options";
            FormHelper.ApplyTheme(this);
            if (Options.Dest.UseSlashNLineEndings)
            {
                this.optSlashN.Checked = true;
            }

            else
            {
                this.optSlashRSlashN.Checked = true;
            }

            // Any stored value other than CommentRegion selects Remove, so OK_Click then stores
            // RemoveRegion.
            if (Options.Region.RegionHandling == RegionHandlingOption.CommentRegion)
            {
                this.optRegionComment.Checked = true;
            }

            else
            {
                this.optRegionRemove.Checked = true;
            }

            // NumericUpDown throws ArgumentOutOfRangeException outside its designer range of 2 to
            // 8, so a stored count of 1 or 9 fails construction here.
            this.numNumberOfSpaces.Value = Options.Dest.NumberOfSpaces;

            if (Options.Dest.UseTabs)
            {
                this.optTabs.Checked = true;
            }

            else
            {
                this.optSpaces.Checked = true;
            }

            // Syncs the enabled state once from the radio just chosen; with Tabs, the count stays
            // visible but disabled.
            UpdateIndentationControls();

            // Range is 0 to 2, since Minimum keeps its default of 0; a stored 3 would throw here.
            this.numPrivateUnderscores.Value = Options.Python.PrivateUnderscores;
            // Turning this from false to true fires IncludeTypeHints_CheckedChanged, which checks
            // the limit box; the next line must follow so the stored limit value wins.
            this.chkIncludeTypeHints.Checked = Options.Python.IncludeTypeHints;
            if (Options.Python.IncludeTypeHints)
            {
                this.chkLimitOptionalTypeHintsToOuterLevel.Checked = Options.Python.LimitOptionalTypeHintsToOuterLevel;
            }

            else
            {
                // No change event fires when the stored value is false, because the box already
                // starts unchecked, so the limit box is disabled explicitly.
                this.chkLimitOptionalTypeHintsToOuterLevel.Enabled = false;
            }

            this.chkConstantsAllCaps.Checked = Options.Python.ConstantsAllCaps;
            this.chkEnumItemAllCaps.Checked = Options.Python.EnumItemsAllCaps;
            this.chkBypassAssemblyResolutionDialogs.Checked = Options.Miscellaneous.BypassAssemblyResolutionDialogs;
            this.chkCopyNonCodeFiles.Checked = Options.Dest.CopyNonCodeFiles;
            this.chkGeneratePythonMainFunction.Checked = Options.Region.GenerateMainFunction;
            this.chkMatchCase.Checked = Options.Python.ConvertToMatchCase;
            this.chkInsertForLoopEndingConditionVariable.Checked = Options.Other.InsertForLoopEndingConditionVariable;
            this.chkAssumeOptionStrictOn.Checked = Options.Other.AssumeOptionStrictOn;
            this.chkAssumeOptionInferOn.Checked = Options.Other.AssumeOptionInferOn;
        }

        private void UpdateIndentationControls()
        {
            this.lblNumberSpaces.Enabled = this.optSpaces.Checked;
            this.numNumberOfSpaces.Enabled = this.optSpaces.Checked;
        }

        protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
        {
            base.OnHelpButtonClicked(e);
            FormHelper.ShowHelp("misc-options");
            // Cancelling stops WinForms from entering its question-mark context-help mode after
            // the help page is shown.
            e.Cancel = true;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Options.Dest.UseSlashNLineEndings = this.optSlashN.Checked;
            if (this.optRegionComment.Checked)
            {
                Options.Region.RegionHandling = RegionHandlingOption.CommentRegion;
            }

            else
            {
                Options.Region.RegionHandling = RegionHandlingOption.RemoveRegion;
            }

            // Both spinners have zero decimal places, so the decimal-to-int cast loses nothing,
            // e.g. 4m becomes 4.
            Options.Dest.NumberOfSpaces = (int)this.numNumberOfSpaces.Value;
            Options.Dest.UseTabs = this.optTabs.Checked;
            Options.Python.PrivateUnderscores = (int)this.numPrivateUnderscores.Value;
            Options.Python.IncludeTypeHints = this.chkIncludeTypeHints.Checked;
            // With type hints off, the stored limit setting is left as it was, so turning hints
            // back on later restores it.
            if (this.chkIncludeTypeHints.Checked)
            {
                Options.Python.LimitOptionalTypeHintsToOuterLevel = this.chkLimitOptionalTypeHintsToOuterLevel.Checked;
            }

            Options.Python.ConstantsAllCaps = this.chkConstantsAllCaps.Checked;
            Options.Python.EnumItemsAllCaps = this.chkEnumItemAllCaps.Checked;
            Options.Miscellaneous.BypassAssemblyResolutionDialogs = this.chkBypassAssemblyResolutionDialogs.Checked;
            Options.Dest.CopyNonCodeFiles = this.chkCopyNonCodeFiles.Checked;
            Options.Region.GenerateMainFunction = this.chkGeneratePythonMainFunction.Checked;
            Options.Python.ConvertToMatchCase = this.chkMatchCase.Checked;
            Options.Other.InsertForLoopEndingConditionVariable = this.chkInsertForLoopEndingConditionVariable.Checked;
            Options.Other.AssumeOptionStrictOn = this.chkAssumeOptionStrictOn.Checked;
            Options.Other.AssumeOptionInferOn = this.chkAssumeOptionInferOn.Checked;
            // Set before Close so ShowDialog returns OK; otherwise the caller cannot tell saving
            // happened.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult Cancel, so ShowDialog returns Cancel and
            // no option is written.
            this.Close();
        }

        private void IncludeTypeHints_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking type hints always re-checks the limit box, so an earlier unchecked choice is
            // not kept in the dialog.
            this.chkLimitOptionalTypeHintsToOuterLevel.Enabled = this.chkIncludeTypeHints.Checked;
            if (this.chkIncludeTypeHints.Checked)
            {
                this.chkLimitOptionalTypeHintsToOuterLevel.Checked = true;
            }
        }
    }
}
