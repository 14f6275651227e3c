namespace VBConversions.CodeConversion.Python
{
	internal partial class frmAssumedAssemblies
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabSnippetAndFolderConversion = new System.Windows.Forms.TabPage();
			this.lblAlwaysIncludedForSnippetAndFolder = new System.Windows.Forms.Label();
			this.optDotNetFrameworkAssemblies = new System.Windows.Forms.RadioButton();
			this.optDotNetCoreAssemblies = new System.Windows.Forms.RadioButton();
			this.cmdDeleteSnippetAndFolderAssembly = new System.Windows.Forms.Button();
			this.cmdAddSnippetAndFolderAssembly = new System.Windows.Forms.Button();
			this.lsvSnippetAndFolderAssemblies = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.lblSnippetAndFolderAssemblies = new System.Windows.Forms.Label();
			this.tabNETCoreSDKProjects = new System.Windows.Forms.TabPage();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdDeleteDotNetCoreProjectSDK = new System.Windows.Forms.Button();
			this.cmdAddDotNetCoreProjectSDK = new System.Windows.Forms.Button();
			this.lsvDotNetCoreProjectSDKs = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.cmdDeleteDotNetCoreAssemblyFromSDK = new System.Windows.Forms.Button();
			this.cmdAddDotNetCoreAssemblyToSDK = new System.Windows.Forms.Button();
			this.lsvDotNetCoreAssembliesForSDK = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.lblSystemPrivateCoreLib = new System.Windows.Forms.Label();
			this.tabNETFrameworkSDKProjects = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.cmdDeleteDotNetFrameworkProjectSDK = new System.Windows.Forms.Button();
			this.cmdAddDotNetFrameworkProjectSDK = new System.Windows.Forms.Button();
			this.lsvDotNetFrameworkProjectSDKs = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.label4 = new System.Windows.Forms.Label();
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK = new System.Windows.Forms.Button();
			this.cmdAddDotNetFrameworkAssemblyToSDK = new System.Windows.Forms.Button();
			this.lsvDotNetFrameworkAssembliesForSDK = new System.Windows.Forms.ListView();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.label5 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabSnippetAndFolderConversion.SuspendLayout();
			this.tabNETCoreSDKProjects.SuspendLayout();
			this.tabNETFrameworkSDKProjects.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(551, 611);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(100, 32);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(446, 611);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(100, 32);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			this.cmdOK.Click += new System.EventHandler(this.cmdSet_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabControl1.Controls.Add(this.tabSnippetAndFolderConversion);
			this.tabControl1.Controls.Add(this.tabNETCoreSDKProjects);
			this.tabControl1.Controls.Add(this.tabNETFrameworkSDKProjects);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(643, 592);
			this.tabControl1.TabIndex = 0;
			// 
			// tabSnippetAndFolderConversion
			// 
			this.tabSnippetAndFolderConversion.BackColor = System.Drawing.Color.White;
			this.tabSnippetAndFolderConversion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabSnippetAndFolderConversion.Controls.Add(this.lblAlwaysIncludedForSnippetAndFolder);
			this.tabSnippetAndFolderConversion.Controls.Add(this.optDotNetFrameworkAssemblies);
			this.tabSnippetAndFolderConversion.Controls.Add(this.optDotNetCoreAssemblies);
			this.tabSnippetAndFolderConversion.Controls.Add(this.cmdDeleteSnippetAndFolderAssembly);
			this.tabSnippetAndFolderConversion.Controls.Add(this.cmdAddSnippetAndFolderAssembly);
			this.tabSnippetAndFolderConversion.Controls.Add(this.lsvSnippetAndFolderAssemblies);
			this.tabSnippetAndFolderConversion.Controls.Add(this.lblSnippetAndFolderAssemblies);
			this.tabSnippetAndFolderConversion.Location = new System.Drawing.Point(4, 32);
			this.tabSnippetAndFolderConversion.Name = "tabSnippetAndFolderConversion";
			this.tabSnippetAndFolderConversion.Padding = new System.Windows.Forms.Padding(3);
			this.tabSnippetAndFolderConversion.Size = new System.Drawing.Size(635, 556);
			this.tabSnippetAndFolderConversion.TabIndex = 0;
			this.tabSnippetAndFolderConversion.Text = "Snippet && Folder Conversion";
			// 
			// lblAlwaysIncludedForSnippetAndFolder
			// 
			this.lblAlwaysIncludedForSnippetAndFolder.Location = new System.Drawing.Point(12, 73);
			this.lblAlwaysIncludedForSnippetAndFolder.Name = "lblAlwaysIncludedForSnippetAndFolder";
			this.lblAlwaysIncludedForSnippetAndFolder.Size = new System.Drawing.Size(607, 20);
			this.lblAlwaysIncludedForSnippetAndFolder.TabIndex = 2;
			this.lblAlwaysIncludedForSnippetAndFolder.Text = "<set at runtime>";
			// 
			// optDotNetFrameworkAssemblies
			// 
			this.optDotNetFrameworkAssemblies.Location = new System.Drawing.Point(12, 12);
			this.optDotNetFrameworkAssemblies.Name = "optDotNetFrameworkAssemblies";
			this.optDotNetFrameworkAssemblies.Size = new System.Drawing.Size(378, 24);
			this.optDotNetFrameworkAssemblies.TabIndex = 0;
			this.optDotNetFrameworkAssemblies.Text = "Use .NET Framework assemblies";
			this.optDotNetFrameworkAssemblies.UseVisualStyleBackColor = true;
			this.optDotNetFrameworkAssemblies.CheckedChanged += new System.EventHandler(this.optDotNetFrameworkAssemblies_CheckedChanged);
			// 
			// optDotNetCoreAssemblies
			// 
			this.optDotNetCoreAssemblies.Location = new System.Drawing.Point(12, 37);
			this.optDotNetCoreAssemblies.Name = "optDotNetCoreAssemblies";
			this.optDotNetCoreAssemblies.Size = new System.Drawing.Size(607, 24);
			this.optDotNetCoreAssemblies.TabIndex = 1;
			this.optDotNetCoreAssemblies.Text = "Use .NET Core assemblies";
			this.optDotNetCoreAssemblies.UseVisualStyleBackColor = true;
			this.optDotNetCoreAssemblies.CheckedChanged += new System.EventHandler(this.optDotNetCoreAssemblies_CheckedChanged);
			// 
			// cmdDeleteSnippetAndFolderAssembly
			// 
			this.cmdDeleteSnippetAndFolderAssembly.Location = new System.Drawing.Point(116, 511);
			this.cmdDeleteSnippetAndFolderAssembly.Name = "cmdDeleteSnippetAndFolderAssembly";
			this.cmdDeleteSnippetAndFolderAssembly.Size = new System.Drawing.Size(100, 32);
			this.cmdDeleteSnippetAndFolderAssembly.TabIndex = 7;
			this.cmdDeleteSnippetAndFolderAssembly.Text = "&Delete";
			this.cmdDeleteSnippetAndFolderAssembly.UseVisualStyleBackColor = true;
			this.cmdDeleteSnippetAndFolderAssembly.Click += new System.EventHandler(this.cmdDeleteSnippetAndFolderAssembly_Click);
			// 
			// cmdAddSnippetAndFolderAssembly
			// 
			this.cmdAddSnippetAndFolderAssembly.Location = new System.Drawing.Point(12, 511);
			this.cmdAddSnippetAndFolderAssembly.Name = "cmdAddSnippetAndFolderAssembly";
			this.cmdAddSnippetAndFolderAssembly.Size = new System.Drawing.Size(100, 32);
			this.cmdAddSnippetAndFolderAssembly.TabIndex = 6;
			this.cmdAddSnippetAndFolderAssembly.Text = "&Add...";
			this.cmdAddSnippetAndFolderAssembly.UseVisualStyleBackColor = true;
			this.cmdAddSnippetAndFolderAssembly.Click += new System.EventHandler(this.cmdAddSnippetAndFolderAssembly_Click);
			// 
			// lsvSnippetAndFolderAssemblies
			// 
			this.lsvSnippetAndFolderAssemblies.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lsvSnippetAndFolderAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this.lsvSnippetAndFolderAssemblies.FullRowSelect = true;
			this.lsvSnippetAndFolderAssemblies.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lsvSnippetAndFolderAssemblies.Location = new System.Drawing.Point(12, 127);
			this.lsvSnippetAndFolderAssemblies.MultiSelect = false;
			this.lsvSnippetAndFolderAssemblies.Name = "lsvSnippetAndFolderAssemblies";
			this.lsvSnippetAndFolderAssemblies.ShowItemToolTips = true;
			this.lsvSnippetAndFolderAssemblies.Size = new System.Drawing.Size(608, 375);
			this.lsvSnippetAndFolderAssemblies.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvSnippetAndFolderAssemblies.TabIndex = 5;
			this.lsvSnippetAndFolderAssemblies.UseCompatibleStateImageBehavior = false;
			this.lsvSnippetAndFolderAssemblies.View = System.Windows.Forms.View.Details;
			this.lsvSnippetAndFolderAssemblies.SelectedIndexChanged += new System.EventHandler(this.lsvSnippetAndFolderAssemblies_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "";
			this.columnHeader1.Width = 160;
			// 
			// lblSnippetAndFolderAssemblies
			// 
			this.lblSnippetAndFolderAssemblies.Location = new System.Drawing.Point(12, 102);
			this.lblSnippetAndFolderAssemblies.Name = "lblSnippetAndFolderAssemblies";
			this.lblSnippetAndFolderAssemblies.Size = new System.Drawing.Size(607, 20);
			this.lblSnippetAndFolderAssemblies.TabIndex = 4;
			this.lblSnippetAndFolderAssemblies.Text = "<set at runtime>";
			// 
			// tabNETCoreSDKProjects
			// 
			this.tabNETCoreSDKProjects.BackColor = System.Drawing.Color.White;
			this.tabNETCoreSDKProjects.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabNETCoreSDKProjects.Controls.Add(this.label2);
			this.tabNETCoreSDKProjects.Controls.Add(this.cmdDeleteDotNetCoreProjectSDK);
			this.tabNETCoreSDKProjects.Controls.Add(this.cmdAddDotNetCoreProjectSDK);
			this.tabNETCoreSDKProjects.Controls.Add(this.lsvDotNetCoreProjectSDKs);
			this.tabNETCoreSDKProjects.Controls.Add(this.label1);
			this.tabNETCoreSDKProjects.Controls.Add(this.cmdDeleteDotNetCoreAssemblyFromSDK);
			this.tabNETCoreSDKProjects.Controls.Add(this.cmdAddDotNetCoreAssemblyToSDK);
			this.tabNETCoreSDKProjects.Controls.Add(this.lsvDotNetCoreAssembliesForSDK);
			this.tabNETCoreSDKProjects.Controls.Add(this.lblSystemPrivateCoreLib);
			this.tabNETCoreSDKProjects.Location = new System.Drawing.Point(4, 32);
			this.tabNETCoreSDKProjects.Name = "tabNETCoreSDKProjects";
			this.tabNETCoreSDKProjects.Padding = new System.Windows.Forms.Padding(3);
			this.tabNETCoreSDKProjects.Size = new System.Drawing.Size(635, 556);
			this.tabNETCoreSDKProjects.TabIndex = 1;
			this.tabNETCoreSDKProjects.Text = ".NET Core SDK Projects";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(608, 20);
			this.label2.TabIndex = 0;
			this.label2.Text = ".NET Core project SDKs";
			// 
			// cmdDeleteDotNetCoreProjectSDK
			// 
			this.cmdDeleteDotNetCoreProjectSDK.Location = new System.Drawing.Point(116, 218);
			this.cmdDeleteDotNetCoreProjectSDK.Name = "cmdDeleteDotNetCoreProjectSDK";
			this.cmdDeleteDotNetCoreProjectSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdDeleteDotNetCoreProjectSDK.TabIndex = 3;
			this.cmdDeleteDotNetCoreProjectSDK.Text = "Delete";
			this.cmdDeleteDotNetCoreProjectSDK.UseVisualStyleBackColor = true;
			this.cmdDeleteDotNetCoreProjectSDK.Click += new System.EventHandler(this.cmdDeleteDotNetCoreProjectSDK_Click);
			// 
			// cmdAddDotNetCoreProjectSDK
			// 
			this.cmdAddDotNetCoreProjectSDK.Location = new System.Drawing.Point(12, 218);
			this.cmdAddDotNetCoreProjectSDK.Name = "cmdAddDotNetCoreProjectSDK";
			this.cmdAddDotNetCoreProjectSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdAddDotNetCoreProjectSDK.TabIndex = 2;
			this.cmdAddDotNetCoreProjectSDK.Text = "Add...";
			this.cmdAddDotNetCoreProjectSDK.UseVisualStyleBackColor = true;
			this.cmdAddDotNetCoreProjectSDK.Click += new System.EventHandler(this.cmdAddDotNetCoreProjectSDK_Click);
			// 
			// lsvDotNetCoreProjectSDKs
			// 
			this.lsvDotNetCoreProjectSDKs.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lsvDotNetCoreProjectSDKs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader2});
			this.lsvDotNetCoreProjectSDKs.FullRowSelect = true;
			this.lsvDotNetCoreProjectSDKs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lsvDotNetCoreProjectSDKs.Location = new System.Drawing.Point(12, 37);
			this.lsvDotNetCoreProjectSDKs.MultiSelect = false;
			this.lsvDotNetCoreProjectSDKs.Name = "lsvDotNetCoreProjectSDKs";
			this.lsvDotNetCoreProjectSDKs.ShowItemToolTips = true;
			this.lsvDotNetCoreProjectSDKs.Size = new System.Drawing.Size(608, 172);
			this.lsvDotNetCoreProjectSDKs.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvDotNetCoreProjectSDKs.TabIndex = 1;
			this.lsvDotNetCoreProjectSDKs.UseCompatibleStateImageBehavior = false;
			this.lsvDotNetCoreProjectSDKs.View = System.Windows.Forms.View.Details;
			this.lsvDotNetCoreProjectSDKs.SelectedIndexChanged += new System.EventHandler(this.lsvDotNetCoreProjectSDKs_SelectedIndexChanged);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "";
			this.columnHeader2.Width = 160;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 305);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(608, 20);
			this.label1.TabIndex = 5;
			this.label1.Text = "Resolve these shared .NET Core assemblies for this SDK";
			// 
			// cmdDeleteDotNetCoreAssemblyFromSDK
			// 
			this.cmdDeleteDotNetCoreAssemblyFromSDK.Location = new System.Drawing.Point(116, 511);
			this.cmdDeleteDotNetCoreAssemblyFromSDK.Name = "cmdDeleteDotNetCoreAssemblyFromSDK";
			this.cmdDeleteDotNetCoreAssemblyFromSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdDeleteDotNetCoreAssemblyFromSDK.TabIndex = 8;
			this.cmdDeleteDotNetCoreAssemblyFromSDK.Text = "&Delete";
			this.cmdDeleteDotNetCoreAssemblyFromSDK.UseVisualStyleBackColor = true;
			this.cmdDeleteDotNetCoreAssemblyFromSDK.Click += new System.EventHandler(this.cmdDeleteDotNetCoreAssemblyFromSDK_Click);
			// 
			// cmdAddDotNetCoreAssemblyToSDK
			// 
			this.cmdAddDotNetCoreAssemblyToSDK.Location = new System.Drawing.Point(12, 511);
			this.cmdAddDotNetCoreAssemblyToSDK.Name = "cmdAddDotNetCoreAssemblyToSDK";
			this.cmdAddDotNetCoreAssemblyToSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdAddDotNetCoreAssemblyToSDK.TabIndex = 7;
			this.cmdAddDotNetCoreAssemblyToSDK.Text = "&Add...";
			this.cmdAddDotNetCoreAssemblyToSDK.UseVisualStyleBackColor = true;
			this.cmdAddDotNetCoreAssemblyToSDK.Click += new System.EventHandler(this.cmdAddDotNetCoreAssemblyToSDK_Click);
			// 
			// lsvDotNetCoreAssembliesForSDK
			// 
			this.lsvDotNetCoreAssembliesForSDK.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lsvDotNetCoreAssembliesForSDK.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader3});
			this.lsvDotNetCoreAssembliesForSDK.FullRowSelect = true;
			this.lsvDotNetCoreAssembliesForSDK.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lsvDotNetCoreAssembliesForSDK.Location = new System.Drawing.Point(12, 330);
			this.lsvDotNetCoreAssembliesForSDK.MultiSelect = false;
			this.lsvDotNetCoreAssembliesForSDK.Name = "lsvDotNetCoreAssembliesForSDK";
			this.lsvDotNetCoreAssembliesForSDK.ShowItemToolTips = true;
			this.lsvDotNetCoreAssembliesForSDK.Size = new System.Drawing.Size(608, 172);
			this.lsvDotNetCoreAssembliesForSDK.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvDotNetCoreAssembliesForSDK.TabIndex = 6;
			this.lsvDotNetCoreAssembliesForSDK.UseCompatibleStateImageBehavior = false;
			this.lsvDotNetCoreAssembliesForSDK.View = System.Windows.Forms.View.Details;
			this.lsvDotNetCoreAssembliesForSDK.SelectedIndexChanged += new System.EventHandler(this.lsvDotNetCoreAssembliesForSDK_SelectedIndexChanged);
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "";
			this.columnHeader3.Width = 160;
			// 
			// lblSystemPrivateCoreLib
			// 
			this.lblSystemPrivateCoreLib.Location = new System.Drawing.Point(12, 276);
			this.lblSystemPrivateCoreLib.Name = "lblSystemPrivateCoreLib";
			this.lblSystemPrivateCoreLib.Size = new System.Drawing.Size(608, 20);
			this.lblSystemPrivateCoreLib.TabIndex = 4;
			this.lblSystemPrivateCoreLib.Text = "Note: System.Private.CoreLib is always resolved for project conversions";
			// 
			// tabNETFrameworkSDKProjects
			// 
			this.tabNETFrameworkSDKProjects.BackColor = System.Drawing.Color.White;
			this.tabNETFrameworkSDKProjects.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabNETFrameworkSDKProjects.Controls.Add(this.label3);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.cmdDeleteDotNetFrameworkProjectSDK);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.cmdAddDotNetFrameworkProjectSDK);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.lsvDotNetFrameworkProjectSDKs);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.label4);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.cmdDeleteDotNetFrameworkAssemblyFromSDK);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.cmdAddDotNetFrameworkAssemblyToSDK);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.lsvDotNetFrameworkAssembliesForSDK);
			this.tabNETFrameworkSDKProjects.Controls.Add(this.label5);
			this.tabNETFrameworkSDKProjects.Location = new System.Drawing.Point(4, 32);
			this.tabNETFrameworkSDKProjects.Name = "tabNETFrameworkSDKProjects";
			this.tabNETFrameworkSDKProjects.Size = new System.Drawing.Size(635, 556);
			this.tabNETFrameworkSDKProjects.TabIndex = 2;
			this.tabNETFrameworkSDKProjects.Text = ".NET Framework SDK Projects";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 12);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(608, 20);
			this.label3.TabIndex = 0;
			this.label3.Text = ".NET Framework project SDKs";
			// 
			// cmdDeleteDotNetFrameworkProjectSDK
			// 
			this.cmdDeleteDotNetFrameworkProjectSDK.Location = new System.Drawing.Point(116, 218);
			this.cmdDeleteDotNetFrameworkProjectSDK.Name = "cmdDeleteDotNetFrameworkProjectSDK";
			this.cmdDeleteDotNetFrameworkProjectSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdDeleteDotNetFrameworkProjectSDK.TabIndex = 3;
			this.cmdDeleteDotNetFrameworkProjectSDK.Text = "Delete";
			this.cmdDeleteDotNetFrameworkProjectSDK.UseVisualStyleBackColor = true;
			this.cmdDeleteDotNetFrameworkProjectSDK.Click += new System.EventHandler(this.cmdDeleteDotNetFrameworkProjectSDK_Click);
			// 
			// cmdAddDotNetFrameworkProjectSDK
			// 
			this.cmdAddDotNetFrameworkProjectSDK.Location = new System.Drawing.Point(12, 218);
			this.cmdAddDotNetFrameworkProjectSDK.Name = "cmdAddDotNetFrameworkProjectSDK";
			this.cmdAddDotNetFrameworkProjectSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdAddDotNetFrameworkProjectSDK.TabIndex = 2;
			this.cmdAddDotNetFrameworkProjectSDK.Text = "Add...";
			this.cmdAddDotNetFrameworkProjectSDK.UseVisualStyleBackColor = true;
			this.cmdAddDotNetFrameworkProjectSDK.Click += new System.EventHandler(this.cmdAddDotNetFrameworkProjectSDK_Click);
			// 
			// lsvDotNetFrameworkProjectSDKs
			// 
			this.lsvDotNetFrameworkProjectSDKs.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lsvDotNetFrameworkProjectSDKs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader4});
			this.lsvDotNetFrameworkProjectSDKs.FullRowSelect = true;
			this.lsvDotNetFrameworkProjectSDKs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lsvDotNetFrameworkProjectSDKs.Location = new System.Drawing.Point(12, 37);
			this.lsvDotNetFrameworkProjectSDKs.MultiSelect = false;
			this.lsvDotNetFrameworkProjectSDKs.Name = "lsvDotNetFrameworkProjectSDKs";
			this.lsvDotNetFrameworkProjectSDKs.ShowItemToolTips = true;
			this.lsvDotNetFrameworkProjectSDKs.Size = new System.Drawing.Size(608, 172);
			this.lsvDotNetFrameworkProjectSDKs.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvDotNetFrameworkProjectSDKs.TabIndex = 1;
			this.lsvDotNetFrameworkProjectSDKs.UseCompatibleStateImageBehavior = false;
			this.lsvDotNetFrameworkProjectSDKs.View = System.Windows.Forms.View.Details;
			this.lsvDotNetFrameworkProjectSDKs.SelectedIndexChanged += new System.EventHandler(this.lsvDotNetFrameworkProjectSDKs_SelectedIndexChanged);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "";
			this.columnHeader4.Width = 160;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 305);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(608, 20);
			this.label4.TabIndex = 5;
			this.label4.Text = "Resolve these .NET Framework GAC assemblies for this SDK";
			// 
			// cmdDeleteDotNetFrameworkAssemblyFromSDK
			// 
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.Location = new System.Drawing.Point(116, 511);
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.Name = "cmdDeleteDotNetFrameworkAssemblyFromSDK";
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.TabIndex = 8;
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.Text = "&Delete";
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.UseVisualStyleBackColor = true;
			this.cmdDeleteDotNetFrameworkAssemblyFromSDK.Click += new System.EventHandler(this.cmdDeleteDotNetFrameworkAssemblyFromSDK_Click);
			// 
			// cmdAddDotNetFrameworkAssemblyToSDK
			// 
			this.cmdAddDotNetFrameworkAssemblyToSDK.Location = new System.Drawing.Point(12, 511);
			this.cmdAddDotNetFrameworkAssemblyToSDK.Name = "cmdAddDotNetFrameworkAssemblyToSDK";
			this.cmdAddDotNetFrameworkAssemblyToSDK.Size = new System.Drawing.Size(100, 32);
			this.cmdAddDotNetFrameworkAssemblyToSDK.TabIndex = 7;
			this.cmdAddDotNetFrameworkAssemblyToSDK.Text = "&Add...";
			this.cmdAddDotNetFrameworkAssemblyToSDK.UseVisualStyleBackColor = true;
			this.cmdAddDotNetFrameworkAssemblyToSDK.Click += new System.EventHandler(this.cmdAddDotNetFrameworkAssemblyToSDK_Click);
			// 
			// lsvDotNetFrameworkAssembliesForSDK
			// 
			this.lsvDotNetFrameworkAssembliesForSDK.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lsvDotNetFrameworkAssembliesForSDK.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader5});
			this.lsvDotNetFrameworkAssembliesForSDK.FullRowSelect = true;
			this.lsvDotNetFrameworkAssembliesForSDK.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lsvDotNetFrameworkAssembliesForSDK.Location = new System.Drawing.Point(12, 330);
			this.lsvDotNetFrameworkAssembliesForSDK.MultiSelect = false;
			this.lsvDotNetFrameworkAssembliesForSDK.Name = "lsvDotNetFrameworkAssembliesForSDK";
			this.lsvDotNetFrameworkAssembliesForSDK.ShowItemToolTips = true;
			this.lsvDotNetFrameworkAssembliesForSDK.Size = new System.Drawing.Size(608, 172);
			this.lsvDotNetFrameworkAssembliesForSDK.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvDotNetFrameworkAssembliesForSDK.TabIndex = 6;
			this.lsvDotNetFrameworkAssembliesForSDK.UseCompatibleStateImageBehavior = false;
			this.lsvDotNetFrameworkAssembliesForSDK.View = System.Windows.Forms.View.Details;
			this.lsvDotNetFrameworkAssembliesForSDK.SelectedIndexChanged += new System.EventHandler(this.lsvDotNetFrameworkAssembliesForSDK_SelectedIndexChanged);
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "";
			this.columnHeader5.Width = 160;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(12, 276);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(608, 20);
			this.label5.TabIndex = 4;
			this.label5.Text = "Note: mscorlib and System are always resolved for project conversions";
			// 
			// frmAssumedAssemblies
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(666, 656);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(501, 346);
			this.Name = "frmAssumedAssemblies";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "<set at runtime>";
			this.tabControl1.ResumeLayout(false);
			this.tabSnippetAndFolderConversion.ResumeLayout(false);
			this.tabNETCoreSDKProjects.ResumeLayout(false);
			this.tabNETFrameworkSDKProjects.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabSnippetAndFolderConversion;
		private System.Windows.Forms.RadioButton optDotNetFrameworkAssemblies;
		private System.Windows.Forms.RadioButton optDotNetCoreAssemblies;
		private System.Windows.Forms.Button cmdDeleteSnippetAndFolderAssembly;
		private System.Windows.Forms.Button cmdAddSnippetAndFolderAssembly;
		private System.Windows.Forms.ListView lsvSnippetAndFolderAssemblies;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label lblSnippetAndFolderAssemblies;
		private System.Windows.Forms.TabPage tabNETCoreSDKProjects;
		private System.Windows.Forms.Button cmdDeleteDotNetCoreAssemblyFromSDK;
		private System.Windows.Forms.Button cmdAddDotNetCoreAssemblyToSDK;
		private System.Windows.Forms.ListView lsvDotNetCoreAssembliesForSDK;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Label lblSystemPrivateCoreLib;
		private System.Windows.Forms.Button cmdDeleteDotNetCoreProjectSDK;
		private System.Windows.Forms.Button cmdAddDotNetCoreProjectSDK;
		private System.Windows.Forms.ListView lsvDotNetCoreProjectSDKs;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabPage tabNETFrameworkSDKProjects;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button cmdDeleteDotNetFrameworkProjectSDK;
		private System.Windows.Forms.Button cmdAddDotNetFrameworkProjectSDK;
		private System.Windows.Forms.ListView lsvDotNetFrameworkProjectSDKs;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button cmdDeleteDotNetFrameworkAssemblyFromSDK;
		private System.Windows.Forms.Button cmdAddDotNetFrameworkAssemblyToSDK;
		private System.Windows.Forms.ListView lsvDotNetFrameworkAssembliesForSDK;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblAlwaysIncludedForSnippetAndFolder;
	}
}
