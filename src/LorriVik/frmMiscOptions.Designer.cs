namespace LorriVik
{

    partial class frmMiscOptions : BaseForm
    {

        // Form overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components is object)
                this.components.Dispose();
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.chkLimitOptionalTypeHintsToOuterLevel = new System.Windows.Forms.CheckBox();
            this.chkIncludeTypeHints = new System.Windows.Forms.CheckBox();
            this.chkMatchCase = new System.Windows.Forms.CheckBox();
            this.chkEnumItemAllCaps = new System.Windows.Forms.CheckBox();
            this.chkConstantsAllCaps = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numPrivateUnderscores = new System.Windows.Forms.NumericUpDown();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lblIndentType = new System.Windows.Forms.Label();
            this.optSpaces = new System.Windows.Forms.RadioButton();
            this.optTabs = new System.Windows.Forms.RadioButton();
            this.lblNumberSpaces = new System.Windows.Forms.Label();
            this.numNumberOfSpaces = new System.Windows.Forms.NumericUpDown();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.optSlashN = new System.Windows.Forms.RadioButton();
            this.optSlashRSlashN = new System.Windows.Forms.RadioButton();
            this.chkGeneratePythonMainFunction = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.optRegionRemove = new System.Windows.Forms.RadioButton();
            this.optRegionComment = new System.Windows.Forms.RadioButton();
            this.chkCopyNonCodeFiles = new System.Windows.Forms.CheckBox();
            this.chkBypassAssemblyResolutionDialogs = new System.Windows.Forms.CheckBox();
            this.chkAssumeOptionInferOn = new System.Windows.Forms.CheckBox();
            this.chkAssumeOptionStrictOn = new System.Windows.Forms.CheckBox();
            this.chkInsertForLoopEndingConditionVariable = new System.Windows.Forms.CheckBox();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.numPrivateUnderscores).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.numNumberOfSpaces).BeginInit();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(595, 648);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(100, 32);
            this.cmdCancel.TabIndex = 34;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(490, 648);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(100, 32);
            this.cmdOK.TabIndex = 33;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.OK_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.chkLimitOptionalTypeHintsToOuterLevel);
            this.panel2.Controls.Add(this.chkIncludeTypeHints);
            this.panel2.Controls.Add(this.chkMatchCase);
            this.panel2.Controls.Add(this.chkEnumItemAllCaps);
            this.panel2.Controls.Add(this.chkConstantsAllCaps);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.numPrivateUnderscores);
            this.panel2.Controls.Add(this.groupBox3);
            this.panel2.Controls.Add(this.groupBox4);
            this.panel2.Controls.Add(this.chkGeneratePythonMainFunction);
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.chkCopyNonCodeFiles);
            this.panel2.Controls.Add(this.chkBypassAssemblyResolutionDialogs);
            this.panel2.Controls.Add(this.chkAssumeOptionInferOn);
            this.panel2.Controls.Add(this.chkAssumeOptionStrictOn);
            this.panel2.Controls.Add(this.chkInsertForLoopEndingConditionVariable);
            this.panel2.Location = new System.Drawing.Point(15, 15);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(680, 622);
            this.panel2.TabIndex = 0;
            // 
            // chkLimitOptionalTypeHintsToOuterLevel
            // 
            this.chkLimitOptionalTypeHintsToOuterLevel.Location = new System.Drawing.Point(45, 357);
            this.chkLimitOptionalTypeHintsToOuterLevel.Name = "chkLimitOptionalTypeHintsToOuterLevel";
            this.chkLimitOptionalTypeHintsToOuterLevel.Size = new System.Drawing.Size(396, 24);
            this.chkLimitOptionalTypeHintsToOuterLevel.TabIndex = 6;
            this.chkLimitOptionalTypeHintsToOuterLevel.Text = "Limit 'Optional' type hints to the outer level";
            this.chkLimitOptionalTypeHintsToOuterLevel.UseVisualStyleBackColor = true;
            // 
            // chkIncludeTypeHints
            // 
            this.chkIncludeTypeHints.Location = new System.Drawing.Point(12, 332);
            this.chkIncludeTypeHints.Name = "chkIncludeTypeHints";
            this.chkIncludeTypeHints.Size = new System.Drawing.Size(231, 24);
            this.chkIncludeTypeHints.TabIndex = 5;
            this.chkIncludeTypeHints.Text = "Include type hints";
            this.chkIncludeTypeHints.UseVisualStyleBackColor = true;
            this.chkIncludeTypeHints.CheckedChanged += new System.EventHandler(this.IncludeTypeHints_CheckedChanged);
            // 
            // chkMatchCase
            // 
            this.chkMatchCase.Location = new System.Drawing.Point(12, 512);
            this.chkMatchCase.Name = "chkMatchCase";
            this.chkMatchCase.Size = new System.Drawing.Size(481, 24);
            this.chkMatchCase.TabIndex = 12;
            this.chkMatchCase.Text = "Convert 'Select/Case' to Python 3.10 'match/case'";
            this.chkMatchCase.UseVisualStyleBackColor = true;
            // 
            // chkEnumItemAllCaps
            // 
            this.chkEnumItemAllCaps.Location = new System.Drawing.Point(12, 412);
            this.chkEnumItemAllCaps.Name = "chkEnumItemAllCaps";
            this.chkEnumItemAllCaps.Size = new System.Drawing.Size(318, 24);
            this.chkEnumItemAllCaps.TabIndex = 8;
            this.chkEnumItemAllCaps.Text = "Convert enum items to all caps";
            this.chkEnumItemAllCaps.UseVisualStyleBackColor = true;
            // 
            // chkConstantsAllCaps
            // 
            this.chkConstantsAllCaps.Location = new System.Drawing.Point(12, 387);
            this.chkConstantsAllCaps.Name = "chkConstantsAllCaps";
            this.chkConstantsAllCaps.Size = new System.Drawing.Size(318, 24);
            this.chkConstantsAllCaps.TabIndex = 7;
            this.chkConstantsAllCaps.Text = "Convert constants to all caps";
            this.chkConstantsAllCaps.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 297);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(395, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "Leading underscores for private members";
            // 
            // numPrivateUnderscores
            // 
            this.numPrivateUnderscores.Location = new System.Drawing.Point(442, 300);
            this.numPrivateUnderscores.Maximum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numPrivateUnderscores.Name = "numPrivateUnderscores";
            this.numPrivateUnderscores.Size = new System.Drawing.Size(44, 22);
            this.numPrivateUnderscores.TabIndex = 4;
            this.numPrivateUnderscores.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lblIndentType);
            this.groupBox3.Controls.Add(this.optSpaces);
            this.groupBox3.Controls.Add(this.optTabs);
            this.groupBox3.Controls.Add(this.lblNumberSpaces);
            this.groupBox3.Controls.Add(this.numNumberOfSpaces);
            this.groupBox3.Location = new System.Drawing.Point(12, 177);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(466, 100);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Indentation";
            // 
            // lblIndentType
            // 
            this.lblIndentType.Location = new System.Drawing.Point(30, 30);
            this.lblIndentType.Name = "lblIndentType";
            this.lblIndentType.Size = new System.Drawing.Size(201, 20);
            this.lblIndentType.TabIndex = 0;
            this.lblIndentType.Text = "Preferred type";
            // 
            // optSpaces
            // 
            this.optSpaces.Checked = true;
            this.optSpaces.Location = new System.Drawing.Point(256, 28);
            this.optSpaces.Name = "optSpaces";
            this.optSpaces.Size = new System.Drawing.Size(110, 24);
            this.optSpaces.TabIndex = 1;
            this.optSpaces.TabStop = true;
            this.optSpaces.Text = "Spaces";
            this.optSpaces.UseVisualStyleBackColor = true;
            // 
            // optTabs
            // 
            this.optTabs.Location = new System.Drawing.Point(373, 28);
            this.optTabs.Name = "optTabs";
            this.optTabs.Size = new System.Drawing.Size(87, 24);
            this.optTabs.TabIndex = 2;
            this.optTabs.Text = "Tabs";
            this.optTabs.UseVisualStyleBackColor = true;
            // 
            // lblNumberSpaces
            // 
            this.lblNumberSpaces.Location = new System.Drawing.Point(30, 65);
            this.lblNumberSpaces.Name = "lblNumberSpaces";
            this.lblNumberSpaces.Size = new System.Drawing.Size(201, 20);
            this.lblNumberSpaces.TabIndex = 3;
            this.lblNumberSpaces.Text = "Number of spaces";
            // 
            // numNumberOfSpaces
            // 
            this.numNumberOfSpaces.Location = new System.Drawing.Point(256, 62);
            this.numNumberOfSpaces.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
            this.numNumberOfSpaces.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numNumberOfSpaces.Name = "numNumberOfSpaces";
            this.numNumberOfSpaces.Size = new System.Drawing.Size(44, 22);
            this.numNumberOfSpaces.TabIndex = 4;
            this.numNumberOfSpaces.Value = new decimal(new int[] { 4, 0, 0, 0 });
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.optSlashN);
            this.groupBox4.Controls.Add(this.optSlashRSlashN);
            this.groupBox4.Location = new System.Drawing.Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(213, 65);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Line endings";
            // 
            // optSlashN
            // 
            this.optSlashN.Location = new System.Drawing.Point(123, 30);
            this.optSlashN.Name = "optSlashN";
            this.optSlashN.Size = new System.Drawing.Size(73, 24);
            this.optSlashN.TabIndex = 1;
            this.optSlashN.Text = "\\n";
            this.optSlashN.UseVisualStyleBackColor = true;
            // 
            // optSlashRSlashN
            // 
            this.optSlashRSlashN.Location = new System.Drawing.Point(30, 30);
            this.optSlashRSlashN.Name = "optSlashRSlashN";
            this.optSlashRSlashN.Size = new System.Drawing.Size(80, 24);
            this.optSlashRSlashN.TabIndex = 0;
            this.optSlashRSlashN.Text = "\\r\\n";
            this.optSlashRSlashN.UseVisualStyleBackColor = true;
            // 
            // chkGeneratePythonMainFunction
            // 
            this.chkGeneratePythonMainFunction.Location = new System.Drawing.Point(12, 487);
            this.chkGeneratePythonMainFunction.Name = "chkGeneratePythonMainFunction";
            this.chkGeneratePythonMainFunction.Size = new System.Drawing.Size(636, 24);
            this.chkGeneratePythonMainFunction.TabIndex = 11;
            this.chkGeneratePythonMainFunction.Text = "Generate a Python 'main' function to call the original VB 'Main' method, if found" +
    "";
            this.chkGeneratePythonMainFunction.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.optRegionRemove);
            this.groupBox1.Controls.Add(this.optRegionComment);
            this.groupBox1.Location = new System.Drawing.Point(12, 95);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(342, 65);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Handling of preprocessor \'#Region\'";
            // 
            // optRegionRemove
            // 
            this.optRegionRemove.Location = new System.Drawing.Point(187, 30);
            this.optRegionRemove.Name = "optRegionRemove";
            this.optRegionRemove.Size = new System.Drawing.Size(145, 24);
            this.optRegionRemove.TabIndex = 1;
            this.optRegionRemove.Text = "Remove";
            this.optRegionRemove.UseVisualStyleBackColor = true;
            // 
            // optRegionComment
            // 
            this.optRegionComment.Location = new System.Drawing.Point(30, 30);
            this.optRegionComment.Name = "optRegionComment";
            this.optRegionComment.Size = new System.Drawing.Size(143, 24);
            this.optRegionComment.TabIndex = 0;
            this.optRegionComment.Text = "Comment";
            this.optRegionComment.UseVisualStyleBackColor = true;
            // 
            // chkCopyNonCodeFiles
            // 
            this.chkCopyNonCodeFiles.Location = new System.Drawing.Point(12, 462);
            this.chkCopyNonCodeFiles.Name = "chkCopyNonCodeFiles";
            this.chkCopyNonCodeFiles.Size = new System.Drawing.Size(484, 24);
            this.chkCopyNonCodeFiles.TabIndex = 10;
            this.chkCopyNonCodeFiles.Text = "Copy non-code files in project or folder conversions";
            this.chkCopyNonCodeFiles.UseVisualStyleBackColor = true;
            // 
            // chkBypassAssemblyResolutionDialogs
            // 
            this.chkBypassAssemblyResolutionDialogs.Location = new System.Drawing.Point(12, 437);
            this.chkBypassAssemblyResolutionDialogs.Name = "chkBypassAssemblyResolutionDialogs";
            this.chkBypassAssemblyResolutionDialogs.Size = new System.Drawing.Size(354, 24);
            this.chkBypassAssemblyResolutionDialogs.TabIndex = 9;
            this.chkBypassAssemblyResolutionDialogs.Text = "Bypass assembly resolution dialogs";
            this.chkBypassAssemblyResolutionDialogs.UseVisualStyleBackColor = true;
            // 
            // chkAssumeOptionInferOn
            // 
            this.chkAssumeOptionInferOn.Location = new System.Drawing.Point(12, 562);
            this.chkAssumeOptionInferOn.Name = "chkAssumeOptionInferOn";
            this.chkAssumeOptionInferOn.Size = new System.Drawing.Size(661, 24);
            this.chkAssumeOptionInferOn.TabIndex = 14;
            this.chkAssumeOptionInferOn.Text = "Assume \'Option Infer On\' for snippets if no \'Option Infer\' statement found";
            this.chkAssumeOptionInferOn.UseVisualStyleBackColor = true;
            // 
            // chkAssumeOptionStrictOn
            // 
            this.chkAssumeOptionStrictOn.Location = new System.Drawing.Point(12, 537);
            this.chkAssumeOptionStrictOn.Name = "chkAssumeOptionStrictOn";
            this.chkAssumeOptionStrictOn.Size = new System.Drawing.Size(661, 24);
            this.chkAssumeOptionStrictOn.TabIndex = 13;
            this.chkAssumeOptionStrictOn.Text = "Assume \'Option Strict On\' for snippets if no \'Option Strict\' statement found";
            this.chkAssumeOptionStrictOn.UseVisualStyleBackColor = true;
            // 
            // chkInsertForLoopEndingConditionVariable
            // 
            this.chkInsertForLoopEndingConditionVariable.Location = new System.Drawing.Point(12, 587);
            this.chkInsertForLoopEndingConditionVariable.Name = "chkInsertForLoopEndingConditionVariable";
            this.chkInsertForLoopEndingConditionVariable.Size = new System.Drawing.Size(661, 24);
            this.chkInsertForLoopEndingConditionVariable.TabIndex = 15;
            this.chkInsertForLoopEndingConditionVariable.Text = "Insert temporary variables for \'For\' loop ending conditions that are not constant" +
    "";
            this.chkInsertForLoopEndingConditionVariable.UseVisualStyleBackColor = true;
            // 
            // frmMiscOptions
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(120f, 120f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(709, 692);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMiscOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "<set at runtime>";
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.numPrivateUnderscores).EndInit();
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.numNumberOfSpaces).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox chkAssumeOptionInferOn;
        private System.Windows.Forms.CheckBox chkAssumeOptionStrictOn;
        private System.Windows.Forms.CheckBox chkInsertForLoopEndingConditionVariable;
        private System.Windows.Forms.CheckBox chkLimitOptionalTypeHintsToOuterLevel;
        private System.Windows.Forms.CheckBox chkIncludeTypeHints;
        private System.Windows.Forms.CheckBox chkMatchCase;
        private System.Windows.Forms.CheckBox chkEnumItemAllCaps;
        private System.Windows.Forms.CheckBox chkConstantsAllCaps;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numPrivateUnderscores;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label lblIndentType;
        private System.Windows.Forms.RadioButton optSpaces;
        private System.Windows.Forms.RadioButton optTabs;
        private System.Windows.Forms.Label lblNumberSpaces;
        private System.Windows.Forms.NumericUpDown numNumberOfSpaces;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton optSlashN;
        private System.Windows.Forms.RadioButton optSlashRSlashN;
        private System.Windows.Forms.CheckBox chkGeneratePythonMainFunction;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton optRegionRemove;
        private System.Windows.Forms.RadioButton optRegionComment;
        private System.Windows.Forms.CheckBox chkCopyNonCodeFiles;
        private System.Windows.Forms.CheckBox chkBypassAssemblyResolutionDialogs;
    }
}
