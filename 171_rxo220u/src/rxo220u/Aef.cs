/*
 * Provides a Windows Forms dialog for creating or editing an ODBC data source for one driver. Its
 * property grid edits the keys of a driver-specific DbConnectionStringBuilder, and the dialog can
 * also test a connection, browse or add tables and views, show license state and host add-in tabs.
 * The caller first picks a mode with CH, CR, Cj or Ca, and may set a target with aO, before the
 * form loads. OnLoad then fills the builder from a template, a stored DSN or a file key, according
 * to that mode. On OK the dialog either writes the source through Aek (EDIT,
 * ADD_DRIVER_USE_TEMPLATE) or builds a string that az returns (ADD_DRIVER, EDIT_FKEY), and each
 * add-in page must also accept. The persistedState string is read from the stored source, passed
 * by reference through the connection calls and written back on save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace rxo220u
{
	/// <summary>
	/// The fields hold state that must be set before the form is shown (mode, driver and source
	/// identity) and state built during load: the live builder, the shared connection helper and
	/// the persisted state string used by loading, testing, metadata browsing and saving.
	/// </summary>
	internal class Aef : Form, AeR
	{
		/// <summary>
		/// P/Invoke declaration for user32 ShowWindow, called once from OnLoad.
		/// </summary>
		private sealed class NativeMethods
		{
			[DllImport("user32.dll", EntryPoint = "ShowWindow")]
			public static extern bool ShowWindow(nint p0, int p1);
		}

		/// <summary>
		/// Returns driverName, which OnLoad may replace with a default or with a name resolved from
		/// the template or DSN; the test connection passes this value on.
		/// </summary>
		public string sWt()
		{
			return this.driverName;
		}

		/// <summary>
		/// Wires all control events after the designer code has run. An exception during
		/// construction is shown in a message box rather than thrown, so the form can come back
		/// only partly initialised.
		/// </summary>
		public Aef()
		{
			try
			{
				this.InitializeComponent();
				this.dsnTextBox.TextChanged += this.OnDsnTextChanged;
				this.testConnectionButton.Click += this.OnTestConnectionClick;
				this.resetButton.Click += this.OnResetClick;
				this.propertyGrid.PropertyValueChanged += this.OnPropertyValueChanged;
				this.tabControl.SelectedIndexChanged += this.OnTabSelectedIndexChanged;
				this.okButton.Click += this.OnOkClick;
				this.cancelButton.Click += this.OnCancelClick;
				this.showHelpButton.Click += this.OnHelpClick;
				this.loaded = false;
				this.HelpButton = true;
				this.HelpButtonClicked += this.OnHelpButtonClicked;
				this.HelpRequested += this.OnHelpRequested;
				// Runs after InitializeComponent, so it overrides the CenterParent set there;
				// OnLoad can still move the form to saved bounds.
				this.StartPosition = FormStartPosition.CenterScreen;
				this.customPages = new List<Aeu>();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Hands the explorer six callbacks: loading tables, table columns, procedures and
		/// procedure parameters, and adding a view or tables. Called from OnLoad, so they are in
		/// place before the tables tab can be selected.
		/// </summary>
		private void RegisterMetadataHandlers()
		{
			this.metadataExplorer.E(new nQ(this.LoadTables));
			this.metadataExplorer.R(new nV(this.LoadTableColumns));
			this.metadataExplorer.C(new nX(this.LoadProcedures));
			this.metadataExplorer.w(new nh(this.LoadProcedureParameters));
			this.metadataExplorer.T(new nn(this.AddView));
			this.metadataExplorer.A(new nM(this.AddTables));
		}

		/// <summary>
		/// Sets three values on the explorer's x() object from two static checks: X follows
		/// SupportsCreateTable, and m follows HasLocation on the current helper. When HasLocation
		/// is false, n is cleared as well; a true result leaves n as it was. If no helper exists
		/// yet, HasLocation falls back to the DefaultLocation value.
		/// </summary>
		private void UpdateMetadataOptions()
		{
			bool flag = Aef.SupportsCreateTable();
			if (flag)
			{
				this.metadataExplorer.x().X = true;
			}
			else
			{
				this.metadataExplorer.x().X = false;
			}
			flag = Aef.HasLocation(this.connectionHelper);
			if (flag)
			{
				this.metadataExplorer.x().m = true;
				return;
			}
			this.metadataExplorer.x().n = false;
			this.metadataExplorer.x().m = false;
		}

		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, not from finalization.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree: a top-docked header panel with the logo, over a fill panel
		/// holding the tab control and the OK, Cancel and Help buttons. Only the connection and
		/// tables tabs are added here. The license tab and the add-in tabs are added in
		/// LoadCustomPages, and the metadata explorer joins the tables tab only when that tab is
		/// first selected. Visible texts are read by key from the DSNConfigDlg resources.
		/// </summary>
		private void InitializeComponent()
		{
			this.logoPictureBox = new PictureBox();
			this.tabControl = new TabControl();
			this.connectionTabPage = new TabPage();
			this.licenseTabPage = new TabPage();
			this.propertyGrid = new hR();
			this.testConnectionButton = new Button();
			this.resetButton = new Button();
			this.dsnTextBox = new TextBox();
			this.productKeyTextBox = new TextBox();
			this.dsnLabel = new Label();
			this.dsnGroupBox = new GroupBox();
			this.connectionPropertiesGroupBox = new GroupBox();
			this.tablesTabPage = new TabPage();
			this.productNameLabel = new Label();
			this.productVersionLabel = new Label();
			this.vendorLabel = new Label();
			this.copyrightLabel = new Label();
			this.licenseTypeTitleLabel = new Label();
			this.licenseTypeLabel = new Label();
			this.licenseDetailLabel = new Label();
			this.activationLabel = new Label();
			this.okButton = new Button();
			this.showHelpButton = new Button();
			this.cancelButton = new Button();
			this.buyButton = new Button();
			this.activateButton = new Button();
			this.metadataExplorer = new nc();
			this.headerPanel = new Panel();
			this.contentPanel = new Panel();
			this.tabControl.SuspendLayout();
			this.connectionTabPage.SuspendLayout();
			this.licenseTabPage.SuspendLayout();
			this.tablesTabPage.SuspendLayout();
			this.headerPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			base.SuspendLayout();
			this.headerPanel.Dock = DockStyle.Top;
			this.headerPanel.Location = new global::System.Drawing.Point(0, 0);
			this.headerPanel.Margin = new Padding(0);
			this.headerPanel.Name = "RR";
			this.headerPanel.Size = new global::System.Drawing.Size(650, 64);
			this.headerPanel.BackColor = global::System.Drawing.Color.Transparent;
			this.headerPanel.BackgroundImage = (global::System.Drawing.Image)(global::System.Drawing.Bitmap)Aef.GetResources().GetObject("odbc_dsn_bg.png");
			this.headerPanel.BackgroundImageLayout = ImageLayout.Stretch;
			this.headerPanel.TabIndex = 0;
			this.contentPanel.Dock = DockStyle.Fill;
			this.contentPanel.Location = new global::System.Drawing.Point(0, 64);
			this.contentPanel.Margin = new Padding(0);
			this.contentPanel.Name = "Rj";
			this.contentPanel.Size = new global::System.Drawing.Size(650, 409);
			this.contentPanel.TabIndex = 1;
			this.logoPictureBox.Location = new global::System.Drawing.Point(0, 0);
			this.logoPictureBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			this.logoPictureBox.Size = new global::System.Drawing.Size(128, 64);
			this.logoPictureBox.BackColor = global::System.Drawing.Color.Transparent;
			this.logoPictureBox.BackgroundImageLayout = ImageLayout.None;
			this.logoPictureBox.Image = (global::System.Drawing.Image)(global::System.Drawing.Bitmap)Aef.GetResources().GetObject("odbc_dsn_logo.png");
			this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.tabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.tabControl.Location = new global::System.Drawing.Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new global::System.Drawing.Size(626, 354);
			this.tabControl.TabIndex = 0;
			this.connectionTabPage.BackColor = global::System.Drawing.Color.Transparent;
			this.connectionTabPage.Controls.Add(this.dsnGroupBox);
			this.connectionTabPage.Controls.Add(this.connectionPropertiesGroupBox);
			this.connectionTabPage.Location = new global::System.Drawing.Point(4, 22);
			this.connectionTabPage.Name = "a";
			this.connectionTabPage.Padding = new Padding(3);
			this.connectionTabPage.Size = new global::System.Drawing.Size(618, 392);
			this.connectionTabPage.TabIndex = 1;
			this.connectionTabPage.Text = Aef.GetResources().GetString(Aef.ConnectionTabKey);
			this.connectionTabPage.UseVisualStyleBackColor = true;
			this.licenseTabPage.BackColor = global::System.Drawing.Color.Transparent;
			this.licenseTabPage.Controls.Add(this.productNameLabel);
			this.licenseTabPage.Controls.Add(this.productVersionLabel);
			this.licenseTabPage.Controls.Add(this.vendorLabel);
			this.licenseTabPage.Controls.Add(this.copyrightLabel);
			this.licenseTabPage.Controls.Add(this.licenseTypeTitleLabel);
			this.licenseTabPage.Controls.Add(this.licenseTypeLabel);
			this.licenseTabPage.Controls.Add(this.licenseDetailLabel);
			this.licenseTabPage.Controls.Add(this.activationLabel);
			this.licenseTabPage.Controls.Add(this.buyButton);
			this.licenseTabPage.Controls.Add(this.productKeyTextBox);
			this.licenseTabPage.Controls.Add(this.activateButton);
			this.licenseTabPage.Location = new global::System.Drawing.Point(4, 22);
			this.licenseTabPage.Name = "tabLicense";
			this.licenseTabPage.Padding = new Padding(3);
			this.licenseTabPage.Size = new global::System.Drawing.Size(618, 392);
			this.licenseTabPage.TabIndex = 1;
			this.licenseTabPage.Text = Aef.GetResources().GetString(Aef.LicenseTabKey);
			this.licenseTabPage.UseVisualStyleBackColor = true;
			this.dsnGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.dsnGroupBox.Controls.Add(this.dsnLabel);
			this.dsnGroupBox.Controls.Add(this.dsnTextBox);
			this.dsnGroupBox.Controls.Add(this.testConnectionButton);
			this.dsnGroupBox.Controls.Add(this.resetButton);
			this.dsnGroupBox.Location = new global::System.Drawing.Point(6, 10);
			this.dsnGroupBox.Name = "g";
			this.dsnGroupBox.Size = new global::System.Drawing.Size(606, 58);
			this.dsnGroupBox.TabIndex = 23;
			this.dsnGroupBox.TabStop = false;
			this.dsnGroupBox.Text = Aef.GetResources().GetString(Aef.DsnGroupKey);
			this.connectionPropertiesGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.connectionPropertiesGroupBox.Controls.Add(this.propertyGrid);
			this.connectionPropertiesGroupBox.Location = new global::System.Drawing.Point(6, 74);
			this.connectionPropertiesGroupBox.Name = "q";
			this.connectionPropertiesGroupBox.Size = new global::System.Drawing.Size(606, 312);
			this.connectionPropertiesGroupBox.TabIndex = 24;
			this.connectionPropertiesGroupBox.TabStop = false;
			this.connectionPropertiesGroupBox.Text = Aef.GetResources().GetString(Aef.ConnectionPropertiesGroupKey);
			this.propertyGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.propertyGrid.BackColor = SystemColors.Window;
			this.propertyGrid.Location = new global::System.Drawing.Point(12, 26);
			this.propertyGrid.Name = "e";
			this.propertyGrid.Size = new global::System.Drawing.Size(585, 275);
			this.propertyGrid.TabIndex = 5;
			this.testConnectionButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.testConnectionButton.Location = new global::System.Drawing.Point(370, 20);
			this.testConnectionButton.Margin = new Padding(3, 3, 6, 3);
			this.testConnectionButton.Name = "k";
			this.testConnectionButton.Size = new global::System.Drawing.Size(110, 22);
			this.testConnectionButton.TabIndex = 4;
			this.testConnectionButton.Text = Aef.GetResources().GetString(Aef.TestConnectionKey);
			this.testConnectionButton.UseVisualStyleBackColor = true;
			this.resetButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.resetButton.Location = new global::System.Drawing.Point(488, 20);
			this.resetButton.Margin = new Padding(3, 3, 6, 3);
			this.resetButton.Name = "t";
			this.resetButton.Size = new global::System.Drawing.Size(110, 22);
			this.resetButton.TabIndex = 4;
			this.resetButton.Text = Aef.GetResources().GetString(Aef.ResetKey);
			this.resetButton.UseVisualStyleBackColor = true;
			this.dsnTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.dsnTextBox.Location = new global::System.Drawing.Point(116, 21);
			this.dsnTextBox.Name = "M";
			this.dsnTextBox.Size = new global::System.Drawing.Size(245, 23);
			this.productKeyTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			this.productKeyTextBox.Location = new global::System.Drawing.Point(17, 182);
			this.productKeyTextBox.Name = "y";
			this.productKeyTextBox.Size = new global::System.Drawing.Size(195, 20);
			this.dsnLabel.AutoSize = true;
			this.dsnLabel.Location = new global::System.Drawing.Point(9, 24);
			this.dsnLabel.Margin = new Padding(3, 3, 3, 0);
			this.dsnLabel.Name = "l";
			this.dsnLabel.Size = new global::System.Drawing.Size(101, 13);
			this.dsnLabel.TabIndex = 2;
			this.dsnLabel.Text = Aef.GetResources().GetString(Aef.DsnLabelKey);
			this.metadataExplorer.Dock = DockStyle.Fill;
			this.metadataExplorer.Location = new global::System.Drawing.Point(0, 0);
			this.metadataExplorer.Name = "metadataExporerControl";
			this.metadataExplorer.Size = new global::System.Drawing.Size(613, 400);
			this.metadataExplorer.TabIndex = 5;
			this.tablesTabPage.BackColor = global::System.Drawing.Color.Transparent;
			this.tablesTabPage.Location = new global::System.Drawing.Point(4, 22);
			this.tablesTabPage.Name = "N";
			this.tablesTabPage.Padding = new Padding(3);
			this.tablesTabPage.Size = new global::System.Drawing.Size(618, 392);
			this.tablesTabPage.TabIndex = 1;
			this.tablesTabPage.Text = Aef.GetResources().GetString(Aef.TablesTabKey);
			this.tablesTabPage.UseVisualStyleBackColor = true;
			this.productNameLabel.AutoSize = true;
			this.productNameLabel.Location = new global::System.Drawing.Point(15, 19);
			this.productNameLabel.Name = "s";
			this.productNameLabel.Size = new global::System.Drawing.Size(196, 13);
			this.productNameLabel.Text = "";
			this.productVersionLabel.AutoSize = true;
			this.productVersionLabel.Location = new global::System.Drawing.Point(15, 36);
			this.productVersionLabel.Name = "I";
			this.productVersionLabel.Size = new global::System.Drawing.Size(144, 13);
			this.productVersionLabel.Text = "";
			this.vendorLabel.AutoSize = true;
			this.vendorLabel.Location = new global::System.Drawing.Point(15, 54);
			this.vendorLabel.Name = "v";
			this.vendorLabel.Size = new global::System.Drawing.Size(192, 13);
			this.vendorLabel.Text = "";
			this.copyrightLabel.AutoSize = true;
			this.copyrightLabel.Location = new global::System.Drawing.Point(15, 72);
			this.copyrightLabel.Name = "x";
			this.copyrightLabel.Size = new global::System.Drawing.Size(93, 13);
			this.copyrightLabel.Text = Aef.GetResources().GetString(Aef.CopyrightKey);
			this.licenseTypeTitleLabel.AutoSize = true;
			this.licenseTypeTitleLabel.Location = new global::System.Drawing.Point(15, 110);
			this.licenseTypeTitleLabel.Name = "O";
			this.licenseTypeTitleLabel.Size = new global::System.Drawing.Size(53, 13);
			this.licenseTypeTitleLabel.Text = Aef.GetResources().GetString(Aef.LicenseTypeTitleKey);
			this.licenseTypeLabel.AutoSize = true;
			this.licenseTypeLabel.Location = new global::System.Drawing.Point(15, 128);
			this.licenseTypeLabel.Height = 23;
			this.licenseTypeLabel.Name = "p";
			this.licenseDetailLabel.AutoSize = true;
			this.licenseDetailLabel.Location = new global::System.Drawing.Point(15, 145);
			this.licenseDetailLabel.Height = 23;
			this.licenseDetailLabel.Name = "z";
			this.activationLabel.AutoSize = true;
			this.activationLabel.Location = new global::System.Drawing.Point(15, 163);
			this.activationLabel.Name = "lbLicenseActivation";
			this.activationLabel.Size = new global::System.Drawing.Size(50, 13);
			this.activationLabel.TabIndex = 5;
			this.activationLabel.Text = Aef.GetResources().GetString(Aef.LicenseActivationKey);
			this.okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new global::System.Drawing.Point(396, 373);
			this.okButton.Margin = new Padding(3, 3, 6, 3);
			this.okButton.Name = "f";
			this.okButton.Size = new global::System.Drawing.Size(76, 24);
			this.okButton.TabIndex = 5;
			this.okButton.Text = Aef.GetResources().GetString(Aef.OkKey);
			this.okButton.UseVisualStyleBackColor = true;
			this.showHelpButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.showHelpButton.Location = new global::System.Drawing.Point(562, 373);
			this.showHelpButton.Margin = new Padding(3, 3, 6, 3);
			this.showHelpButton.Name = "U";
			this.showHelpButton.Size = new global::System.Drawing.Size(76, 24);
			this.showHelpButton.TabIndex = 7;
			this.showHelpButton.Text = Aef.GetResources().GetString(Aef.HelpKey);
			this.showHelpButton.UseVisualStyleBackColor = true;
			this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new global::System.Drawing.Point(479, 373);
			this.cancelButton.Margin = new Padding(3, 3, 6, 3);
			this.cancelButton.Name = "D";
			this.cancelButton.Size = new global::System.Drawing.Size(76, 24);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = Aef.GetResources().GetString(Aef.CancelKey);
			this.cancelButton.UseVisualStyleBackColor = true;
			this.buyButton.Location = new global::System.Drawing.Point(298, 123);
			this.buyButton.Name = "b";
			this.buyButton.Size = new global::System.Drawing.Size(90, 20);
			this.buyButton.Text = Aef.GetResources().GetString(Aef.BuyKey);
			this.buyButton.UseVisualStyleBackColor = true;
			this.activateButton.Location = new global::System.Drawing.Point(230, 182);
			this.activateButton.Name = "w";
			this.activateButton.Size = new global::System.Drawing.Size(90, 20);
			this.activateButton.Text = Aef.GetResources().GetString(Aef.ActivateKey);
			this.activateButton.UseVisualStyleBackColor = true;
			base.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.cancelButton;
			base.ClientSize = new global::System.Drawing.Size(648, 473);
			this.tabControl.Controls.Add(this.connectionTabPage);
			this.tabControl.Controls.Add(this.tablesTabPage);
			this.headerPanel.Controls.Add(this.logoPictureBox);
			this.contentPanel.Controls.Add(this.tabControl);
			this.contentPanel.Controls.Add(this.okButton);
			this.contentPanel.Controls.Add(this.showHelpButton);
			this.contentPanel.Controls.Add(this.cancelButton);
			base.Controls.Add(this.contentPanel);
			base.Controls.Add(this.headerPanel);
			base.Name = "Aef";
			this.ShowIcon = false;
			this.ShowInTaskbar = true;
			base.StartPosition = FormStartPosition.CenterParent;
			this.tabControl.ResumeLayout(false);
			this.headerPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.connectionTabPage.ResumeLayout(false);
			this.connectionTabPage.PerformLayout();
			this.licenseTabPage.ResumeLayout(false);
			this.licenseTabPage.PerformLayout();
			this.tablesTabPage.ResumeLayout(false);
			this.tablesTabPage.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Creates one ResourceManager over the DSNConfigDlg resources of this assembly on first
		/// use and caches it in the static field for all later lookups.
		/// </summary>
		internal static ResourceManager GetResources()
		{
			bool flag = Aef.resourceManager == null;
			if (flag)
			{
				string text = "DSNConfigDlg";
				Aef.resourceManager = new ResourceManager(text, typeof(Aef).Assembly);
			}
			return Aef.resourceManager;
		}

		/// <summary>
		/// Null or empty input is returned unchanged, and so is the input when AfW.R returns false;
		/// otherwise the result is the string AfW.R produced from value and authScheme. It is
		/// applied to the keys AfW.f selects and to persistedState before they are stored or put
		/// into the result string.
		/// </summary>
		public string aw(string value, string authScheme)
		{
			bool flag = string.IsNullOrEmpty(value);
			string result;
			if (flag)
			{
				result = value;
			}
			else
			{
				string text;
				flag = AfW.R(value, authScheme, out text);
				if (flag)
				{
					result = text;
				}
				else
				{
					result = value;
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern as aw, but with AfW.G and no scheme: null or empty input passes through,
		/// and a false result keeps the input. Applied to values read back from stored sources and
		/// to persisted-state entries.
		/// </summary>
		public string ax(string value)
		{
			bool flag = string.IsNullOrEmpty(value);
			string result;
			if (flag)
			{
				result = value;
			}
			else
			{
				string text;
				flag = AfW.G(value, out text);
				if (flag)
				{
					result = text;
				}
				else
				{
					result = value;
				}
			}
			return result;
		}

		/// <summary>
		/// The text currently in the DSN box; SaveDsn uses it as the source name and the test
		/// connection passes it on.
		/// </summary>
		public string sWP()
		{
			return this.dsnTextBox.Text;
		}

		public string sWQ()
		{
			return this.dsnTarget;
		}

		/// <summary>
		/// Only the exact, case-sensitive value "AUTO" changes SaveDsn. Any other value, including
		/// null, takes the single-source path.
		/// </summary>
		public void aO(string value)
		{
			this.dsnTarget = value;
		}

		/// <summary>
		/// Combines the builder's connection string with persistedState through ARB.E. Returns an
		/// empty string before OnLoad has created the builder, or when no builder type was
		/// available.
		/// </summary>
		public string ap()
		{
			string result = (this.connectionStringBuilder == null) ? string.Empty : ARB.E(this.connectionStringBuilder.ConnectionString, this.persistedState);
			return result;
		}

		/// <summary>
		/// Holds the string BuildConnectionString stored on OK in ADD_DRIVER or EDIT_FKEY mode. It
		/// is empty until a build has run, because BuildConnectionString resets it to null first.
		/// </summary>
		public string az()
		{
			string result = (this.resultConnectionString == null) ? string.Empty : this.resultConnectionString;
			return result;
		}

		/// <summary>
		/// Edit mode: OnLoad reads the named source's stored keys and OK saves through SaveDsn. The
		/// mode must be set before the form loads, because OnLoad branches on it.
		/// </summary>
		public void CH(string driverName, string dsnName)
		{
			this.mode = AeG.EDIT;
			this.driverName = driverName;
			this.dsnKey = dsnName;
		}

		/// <summary>
		/// Add-from-template mode: the template is loaded, then the DSN box is re-enabled so the
		/// user can name the new source, and OK saves it with SaveDsn.
		/// </summary>
		public void CR(string driverName, string dsnTemplate)
		{
			this.mode = AeG.ADD_DRIVER_USE_TEMPLATE;
			this.driverName = driverName;
			this.connectionTemplate = dsnTemplate;
		}

		/// <summary>
		/// Add mode in which OK only builds a connection string, read back with az, and does not
		/// save a source; the DSN box stays disabled after LoadFromTemplate.
		/// </summary>
		public void Cj(string driverName, string dsnTemplate)
		{
			this.mode = AeG.ADD_DRIVER;
			this.driverName = driverName;
			this.connectionTemplate = dsnTemplate;
		}

		/// <summary>
		/// File-key mode: dsnKey addresses entries read with odbcIni.n under the "ODBC" section,
		/// while dsnName is only displayed, read-only, in the DSN box. OK builds a connection
		/// string instead of saving.
		/// </summary>
		public void Ca(string driverName, string dsnKey, string dsnName)
		{
			this.mode = AeG.EDIT_FKEY;
			this.driverName = driverName;
			this.dsnKey = dsnKey;
			this.dsnDisplayName = dsnName;
		}

		/// <summary>
		/// The steps run in a set order. The builder must exist before the mode-specific load. The
		/// grid is bound only after values are loaded and adjusted. Persisted state is read once
		/// the mode fields are known. Add-in pages load before the saved bounds are restored, and
		/// the metadata flags are set last.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Captured before GetHelpFile runs, because that call replaces an empty driverName
			// with a default. The driver-resolution step below tests this original value.
			string initialDriverName = this.driverName;
			bool flag = !string.IsNullOrEmpty(this.GetHelpFile()) || base.Controls.IndexOf(this.showHelpButton) <= -1;
			int shiftXitem;
			if (!flag)
			{
				base.Controls.Remove(this.showHelpButton);
				// 83 is the gap from Cancel to Help (562 - 479): the 76-pixel button width plus
				// the 7-pixel spacing, so OK and Cancel move right into the freed slot.
				shiftXitem = 83;
				this.okButton.Location += new global::System.Drawing.Size(shiftXitem, 0);
				this.cancelButton.Location += new global::System.Drawing.Size(shiftXitem, 0);
			}

			// Show command 4 shows the window without activating it.
			Aef.NativeMethods.ShowWindow(Handle, 4 /*SW_SHOWNOACTIVATE*/);
			base.OnLoad(e);
			this.RegisterMetadataHandlers();
			// The type in R.V is instantiated and cast to DbConnectionStringBuilder. When it is
			// null, the whole block is skipped: no builder, no grid binding and no mode-specific
			// loading.
			Type instanceType = rxo220u.R.V;
			flag = (instanceType != null);
			if (flag)
			{
				this.connectionStringBuilder = (Activator.CreateInstance(instanceType) as DbConnectionStringBuilder);
				// Hides the combined ConnectionString entry from property browsing, so the grid
				// shows only the individual keys.
				this.connectionStringBuilder.BrowsableConnectionString = false;
				// The grid receives the "odbc" hierarchy resource before any values are loaded
				// into the builder.
				this.propertyGrid.bR(this.GetHierarchyData());
				switch (this.mode)
				{
				case AeG.ADD_DRIVER:
					this.LoadFromTemplate(this.connectionTemplate);
					this.okButton.Enabled = true;
					break;
				case AeG.EDIT:
					this.LoadFromDsn(this.dsnKey);
					// Editing needs a name, so OK starts enabled only if the stored DSN name is
					// non-empty; OnDsnTextChanged keeps it in step as the user types.
					this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnTextBox.Text);
					break;
				case AeG.ADD_DRIVER_USE_TEMPLATE:
					this.LoadFromTemplate(this.connectionTemplate);
					// LoadFromTemplate disabled the box; this mode re-enables it so the user can
					// type a name for the new source.
					this.dsnTextBox.Enabled = true;
					this.okButton.Enabled = true;
					break;
				case AeG.EDIT_FKEY:
					this.LoadFromFileKey(this.dsnKey);
					this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnTextBox.Text);
					break;
				}
				// Only in ADD_DRIVER, ADD_DRIVER_USE_TEMPLATE and EDIT modes, and only when the
				// caller gave no driver name. DRIVER is taken from the template; failing that, the
				// DSN's driver is looked up, using "DSN=" + dsnKey as the last resort. Example: a
				// template "DSN=Sales;User=a" yields the driver stored for Sales. A lookup that
				// finds nothing keeps the default set by GetHelpFile.
				flag = (this.mode != AeG.ADD_DRIVER && this.mode != AeG.ADD_DRIVER_USE_TEMPLATE && this.mode != AeG.EDIT);
				if (!flag)
				{
					flag = string.IsNullOrEmpty(initialDriverName);
					if (flag)
					{
						string resolvedDriver = this.ResolveDriverName(this.connectionTemplate);
						flag = (string.IsNullOrEmpty(resolvedDriver) && !string.IsNullOrEmpty(this.dsnKey));
						if (flag)
						{
							resolvedDriver = this.ResolveDriverName("DSN=" + this.dsnKey);
						}
						if (!string.IsNullOrEmpty(resolvedDriver))
						{
							this.driverName = resolvedDriver;
						}
					}
				}
				// The title is the final driver name followed by the localized title text.
				this.Text = this.driverName + " " + Aef.GetResources().GetString(Aef.TitleKey);
				// Runs only when something was loaded. If "Remote Connector Location" is empty, it
				// is filled from the driver's registry InstallDir plus a fixed subfolder. Builders
				// that do not know that key can throw on the indexer; the empty catch absorbs this
				// and leaves them unchanged.
				flag = (this.connectionStringBuilder != null && !string.IsNullOrEmpty(this.connectionStringBuilder.ConnectionString));
				if (flag)
				{
					try
					{
						string a = this.connectionStringBuilder["Remote Connector Location"] as string;
						flag = string.IsNullOrEmpty(a);
						if (flag)
						{
							string a2 = Aef.GetInstallDir(this.driverName);
							flag = !string.IsNullOrEmpty(a2);
							if (flag)
							{
								this.connectionStringBuilder["Remote Connector Location"] = Path.Combine(a2, "QuickBooksRemoteConnector\\4.0");
							}
						}
					}
					catch
					{
					}
				}
				// Binding happens after all loading and adjustment, so the grid shows the final
				// values.
				hO.C(this.propertyGrid, this.connectionStringBuilder);
				this.propertyGrid.Y(rxo220u.R.aaj);
			}
			// Read after the mode-specific load. ReadPersistedState has no branch for
			// ADD_DRIVER_USE_TEMPLATE, so that mode starts with null here.
			this.persistedState = this.ReadPersistedState();
			this.LoadCustomPages();
			try
			{
				// Saved bounds are applied only when exactly four numbers are stored. Each axis of
				// the location is clamped to the range from 0 to the screen size minus the form
				// size. Example: on a 1920x1080 screen, a 700x500 form saved at (1500, -20) moves
				// to (1220, 0). The size is applied as stored.
				int[] array = Aef.ReadDialogPositions(this.driverName, "DSNDialogPositions");
				flag = (array != null && array.Length == 4);
				if (flag)
				{
					global::System.Drawing.Size size = new global::System.Drawing.Size(array[2], array[3]);
					global::System.Drawing.Point location = new global::System.Drawing.Point(array[0], array[1]);
					global::System.Drawing.Rectangle bounds = global::System.Windows.Forms.Screen.FromControl(this).Bounds;
					global::System.Drawing.Point location2 = new global::System.Drawing.Point(0, 0);
					global::System.Drawing.Point location3 = new global::System.Drawing.Point(bounds.Width - size.Width, bounds.Height - size.Height);
					location.X = Math.Max(location.X, location2.X);
					location.X = Math.Min(location.X, location3.X);
					location.Y = Math.Max(location.Y, location2.Y);
					location.Y = Math.Min(location.Y, location3.Y);
					base.Location = location;
					base.Size = size;
				}
			}
			catch
			{
			}
			// Runs last, once add-in pages and the license tab are in place.
			this.UpdateMetadataOptions();
		}

		/// <summary>
		/// Stores the bounds as "Left,Top,Width,Height", for example "120,80,650,500", which is the
		/// format ReadDialogPositions parses. It then calls Ai on the shared helper if one exists.
		/// Each step swallows its own errors, so base.OnClosed still runs.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			try
			{
				Aef.SaveSetting(this.driverName, "DSNDialogPositions", string.Format("{0},{1},{2},{3}", new object[]
				{
					this.Left,
					this.Top,
					this.Width,
					this.Height
				}));
			}
			catch
			{
			}
			try
			{
				bool flag = this.connectionHelper != null;
				if (flag)
				{
					this.connectionHelper.Ai();
				}
			}
			catch
			{
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Looks in HKLM under SOFTWARE\&lt;R.H&gt;\&lt;driver&gt;, falling back to the Wow6432Node
		/// copy, and returns its InstallDir value. Returns null when neither key exists, when the
		/// value is not a string (through the as cast), or when an exception occurs.
		/// </summary>
		private static string GetInstallDir(string driverName)
		{
			Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
			string result;
			try
			{
				Microsoft.Win32.RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\" + rxo220u.R.H + "\\" + driverName);
				bool flag = registryKey == null;
				if (flag)
				{
					registryKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + rxo220u.R.H + "\\" + driverName);
				}
				flag = (registryKey != null);
				if (flag)
				{
					result = (registryKey.GetValue("InstallDir") as string);
				}
				else
				{
					result = null;
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Opens the same key pair for writing. If neither key exists, or opening fails (for
		/// example without write access to HKLM), the value is not stored and no error is raised.
		/// </summary>
		private static void SaveSetting(string driverName, string valueName, string value)
		{
			Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
			try
			{
				Microsoft.Win32.RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\" + rxo220u.R.H + "\\" + driverName, true);
				bool flag = registryKey == null;
				if (flag)
				{
					registryKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + rxo220u.R.H + "\\" + driverName, true);
				}
				flag = (registryKey != null);
				if (flag)
				{
					registryKey.SetValue(valueName, value);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Read-only counterpart of SaveSetting. The direct cast throws for a non-string value; the
		/// catch turns that into null.
		/// </summary>
		private static string ReadSetting(string driverName, string valueName)
		{
			Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
			string result;
			try
			{
				Microsoft.Win32.RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\" + rxo220u.R.H + "\\" + driverName, false);
				bool flag = registryKey == null;
				if (flag)
				{
					registryKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + rxo220u.R.H + "\\" + driverName, false);
				}
				flag = (registryKey != null);
				if (flag)
				{
					result = (string)registryKey.GetValue(valueName, null);
				}
				else
				{
					result = null;
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Splits on commas and requires exactly four parts. Each part is trimmed and passed to
		/// pO.Qw with 0 as the second argument. Example: "10, 20,650,500" yields four numbers,
		/// while "10,20,650" or an empty setting yields null.
		/// </summary>
		private static int[] ReadDialogPositions(string driverName, string valueName)
		{
			string text = Aef.ReadSetting(driverName, valueName);
			bool flag = string.IsNullOrEmpty(text);
			int[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string[] array = text.Split(new char[]
				{
					','
				});
				flag = (array.Length == 4);
				if (flag)
				{
					result = new int[]
					{
						pO.Qw(array[0].Trim(), 0),
						pO.Qw(array[1].Trim(), 0),
						pO.Qw(array[2].Trim(), 0),
						pO.Qw(array[3].Trim(), 0)
					};
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Cancels any close while DialogResult is still None. OnOkClick depends on this: it sets
		/// None when saving or an add-in check fails, which keeps the form open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			bool flag = base.DialogResult == DialogResult.None;
			if (flag)
			{
				e.Cancel = true;
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Reads the "odbc" object from the separate HierarchyData resources. Unlike GetResources,
		/// it creates a new ResourceManager on every call.
		/// </summary>
		private string GetHierarchyData()
		{
			ResourceManager resourceManager = new ResourceManager("HierarchyData", typeof(Aef).Assembly);
			return (string)resourceManager.GetObject("odbc");
		}

		/// <summary>
		/// Returns p.v applied to the string p.f writes to its first out parameter.
		/// </summary>
		private bool HasServerLicense()
		{
			int num = 0;
			int num2 = 0;
			string text = string.Empty;
			rxo220u.p.f(out text, out num, ref num2);
			bool result = rxo220u.p.v(text);
			return result;
		}

		/// <summary>
		/// Loads add-in tabs from the assembly path in the driver's "Remoting" setting, forcing the
		/// directory to end in "4.0". Example: "dir\a.dll" becomes "dir\4.0\a.dll", while
		/// "dir\4.0\a.dll" is left alone. After that, non-OEM drivers get the license tab, and the
		/// header visibility is set.
		/// </summary>
		private void LoadCustomPages()
		{
			string remotingPath;
			// A positive return from odbcIni.O means a Remoting value was found; otherwise no
			// assembly is loaded.
			bool flag = this.odbcIni.O(this.driverName, "Remoting", "", out remotingPath, ARu.I) > 0;
			if (flag)
			{
				string directoryName = Path.GetDirectoryName(remotingPath);
				string fileName = Path.GetFileName(remotingPath);
				flag = !directoryName.EndsWith("4.0");
				if (flag)
				{
					directoryName = Path.Combine(directoryName, "4.0");
				}
				remotingPath = Path.Combine(directoryName, fileName);
				this.tabControl.SuspendLayout();
				// Queried once before the loop, so every page receives the same license answer.
				bool hasServerLicense = this.HasServerLicense();
				try
				{
					Assembly assembly = Assembly.LoadFile(remotingPath);
					// The assembly's types are scanned only when it contains the expected marker
					// type, looked up by its full name; otherwise nothing from it is used.
					flag = assembly.GetType("MelmeTro.ODBC.Remoting.Program") != null;
					if (flag)
					{
						int num = 0;
						foreach (Type type in assembly.GetTypes())
						{
							// A page is any non-abstract type implementing the named page
							// interface. The match is by interface name string, not by type
							// identity.
							bool isPage = !type.IsAbstract && type.GetInterface("TorreDex.ICustomDSNPage") != null;
							if (isPage)
							{
								try
								{
									// The inner catch turns a failure for one page, such as a type
									// that does not cast to Aeu, into a single message box, and
									// the remaining types are still tried.
									Aeu page = Activator.CreateInstance(type) as Aeu;
									TabPage tabPage = new TabPage();
									tabPage.BackColor = global::System.Drawing.Color.Transparent;
									Control control = page.s();
									control.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
									tabPage.Location = new global::System.Drawing.Point(4, 22);
									// Names run custom_page_0, custom_page_1 and so on; the
									// counter advances only for pages that reach this line.
									tabPage.Name = "custom_page_" + num++;
									tabPage.Padding = new Padding(3);
									tabPage.Size = new global::System.Drawing.Size(618, 392);
									tabPage.TabIndex = 1;
									tabPage.Text = page.W();
									tabPage.UseVisualStyleBackColor = true;
									tabPage.Controls.Add(control);
									// The page receives this form as its host, through the AeR
									// interface the form implements.
									page.s(this);
									if (!hasServerLicense)
									{
										// Without a server license, each page receives this format
										// text.
										page.W("A server license is required to enable {0}.");
									}
									this.tabControl.Controls.Add(tabPage);
									this.customPages.Add(page);
								}
								catch
								{
									MessageBox.Show("An add-in page can't be loaded.", "ODBC " + Aef.GetResources().GetString(Aef.TitleKey));
								}
							}
						}
					}
				}
				catch
				{
				}
				// Resumes layout whether loading succeeded or the outer catch swallowed an error.
				this.tabControl.ResumeLayout();
			}
			// The license tab, its first refresh and the buy and activate handlers are added only
			// for non-OEM drivers, so under OEM those buttons have no handlers.
			flag = !this.IsOem(this.driverName);
			if (flag)
			{
				this.tabControl.Controls.Add(this.licenseTabPage);
				this.UpdateLicenseInfo();
				this.buyButton.Click += this.OnBuyClick;
				this.activateButton.Click += this.OnActivateClick;
			}
			this.UpdateHeaderVisibility();
		}

		/// <summary>
		/// Also fires when loading code sets the text. OnLoad assigns okButton.Enabled after
		/// loading, so that value holds until the user edits the box.
		/// </summary>
		private void OnDsnTextChanged(object sender, EventArgs args)
		{
			this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnTextBox.Text);
		}

		/// <summary>
		/// Uses a fresh ARB instead of the shared connectionHelper, so the test leaves the tables
		/// tab's connection as it is. The button is disabled and a wait cursor shown during the
		/// call, and both are restored in finally.
		/// </summary>
		private void OnTestConnectionClick(object sender, EventArgs args)
		{
			bool flag = false;
			string error = string.Empty;
			bool flag2 = this.connectionStringBuilder != null;
			if (flag2)
			{
				ARB tester = new ARB(null);
				try
				{
					this.testConnectionButton.Enabled = false;
					base.Cursor = System.Windows.Forms.Cursors.WaitCursor;
					// Reloads persisted state when it is empty (Reset clears it), then passes it
					// by reference so U can update it.
					flag2 = string.IsNullOrEmpty(this.persistedState);
					if (flag2)
					{
						this.persistedState = this.ReadPersistedState();
					}
					flag2 = (this.connectionStringBuilder != null && this.connectionStringBuilder.ConnectionString != null);
					if (flag2)
					{
						// U receives the connection string, the driver name and the DSN box text.
						// A false result with an empty error shows the generic
						// invalid-configuration message.
						flag = tester.U(this.connectionStringBuilder.ConnectionString, this.sWt(), this.sWP(), out error, ref this.persistedState, false);
					}
				}
				finally
				{
					base.Cursor = System.Windows.Forms.Cursors.Default;
					this.testConnectionButton.Enabled = true;
				}
			}
			string caption = GJ.i("The connection test was successful.", new object[0]);
			flag2 = !flag;
			if (flag2)
			{
				caption = (string.IsNullOrEmpty(error) ? GJ.i("Cannot connect to the server: invalid configuration.", new object[0]) : error);
			}
			MessageBox.Show(caption, "ODBC " + Aef.GetResources().GetString(Aef.TitleKey));
		}

		/// <summary>
		/// The success message is shown as soon as ResetConnection returns, since that method
		/// reports no outcome.
		/// </summary>
		private void OnResetClick(object sender, EventArgs args)
		{
			this.ResetConnection();
			string caption = GJ.i("Reset connection successful.", new object[0]);
			MessageBox.Show(caption, "ODBC " + Aef.GetResources().GetString(Aef.TitleKey));
		}

		/// <summary>
		/// The explorer is attached to the tables tab on its first selection. Each selection of the
		/// tab opens the shared connection if it is not already open.
		/// </summary>
		private void OnTabSelectedIndexChanged(object sender, EventArgs args)
		{
			bool flag = this.tabControl.SelectedTab == this.tablesTabPage;
			if (flag)
			{
				flag = !this.tablesTabPage.Controls.Contains(this.metadataExplorer);
				if (flag)
				{
					this.tablesTabPage.Controls.Add(this.metadataExplorer);
				}
				this.GetConnection(true);
				this.metadataExplorer.Focus();
			}
		}

		/// <summary>
		/// Every grid edit calls MM on the explorer, so it hears of each change to the connection
		/// settings.
		/// </summary>
		private void OnPropertyValueChanged(object sender, EventArgs args)
		{
			this.metadataExplorer.MM();
		}

		/// <summary>
		/// Handler for the add-table dialog. It copies the dialog's name-to-value map from p() into
		/// a JGp list of JGB pairs, then calls m on the open connection with the name from O(). The
		/// name is stored in newTableName before the call, so AddTables can report it once the
		/// dialog closes.
		/// </summary>
		private void OnAddTable(object sender, hZ args)
		{
			JGp columns = new JGp();
			foreach (string key in args.p().Keys)
			{
				columns.Add(new JGB(key, args.p()[key]));
			}

			// Outcome and error are reset first, so a missing builder leaves a plain false result
			// with no message.
			args.Y(false);
			args.S(null);
			bool flag = this.connectionStringBuilder != null;
			if (flag)
			{
				string error;
				this.newTableName = args.O();
				args.Y(this.GetConnection(true).m(args.O(), columns, out error, ref this.persistedState));
				args.S(error);
			}
		}

		/// <summary>
		/// Builds a JnY over the connection's schema from args.q() (also kept as newViewName) and
		/// JMV.R(args.d()), renders it through a JhJ statement and executes it with command kind 1.
		/// Success is set only after execution returns. Any exception's message becomes the error,
		/// and a null connection leaves the outcome false with no error.
		/// </summary>
		private void OnAddView(object sender, nJ args)
		{
			try
			{
				args.l(false);
				args.m(null);
				tB connection = this.GetConnection(true).A();
				bool flag = connection == null;
				if (!flag)
				{
					hl schema = connection.OO();
					JnY view = new JnY(schema);
					view.O(true);
					view.es(new JMk(args.q()));
					view.w(JMV.R(args.d()).E());
					JhJ statement = JhJ.f(schema);
					statement.b(view);
					string text = statement.V();
					eV command = connection.Ie().Wy(connection, 1, text);
					lO reader = command.Hv(null);
					this.newViewName = args.q();
					args.l(true);
				}
			}
			catch (Exception ex)
			{
				args.m(ex.Message);
			}
		}

		/// <summary>
		/// Cancel is set before Close so OnClosing lets the form close.
		/// </summary>
		private void OnCancelClick(object sender, EventArgs args)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		/// <summary>
		/// All three help entry points, F1, the caption help button and the Help button, go through
		/// OpenHelp.
		/// </summary>
		private void OnHelpRequested(object sender, HelpEventArgs args)
		{
			this.OpenHelp("/html/pg_connectiono.htm");
		}

		private void OnHelpButtonClicked(object sender, CancelEventArgs args)
		{
			this.OpenHelp("/html/pg_connectiono.htm");
		}

		private void OnHelpClick(object sender, EventArgs args)
		{
			this.OpenHelp("/html/pg_connectiono.htm");
		}

		/// <summary>
		/// Looks up the driver's "Help" setting, first replacing an empty driverName with R.t,
		/// which then persists for later calls. A non-empty path is opened with Help.ShowHelp and
		/// the method returns. If there is no path, or opening throws, a message is shown instead.
		/// </summary>
		private void OpenHelp(string topic)
		{
			string empty = string.Empty;
			bool flag = string.IsNullOrEmpty(this.driverName);
			if (flag)
			{
				this.driverName = rxo220u.R.t;
			}
			string empty2 = string.Empty;
			flag = this.odbcIni.O(this.driverName, "Help", "", out empty2, ARu.I) > 0;
			if (flag)
			{
				flag = !string.IsNullOrEmpty(empty2);
				if (flag)
				{
					try
					{
						flag = string.IsNullOrEmpty(topic);
						if (flag)
						{
							Help.ShowHelp(this, empty2);
						}
						else
						{
							Help.ShowHelp(this, empty2, HelpNavigator.Topic, "/html/pg_connectiono.htm");
						}
						return;
					}
					catch
					{
					}
				}
			}
			// Reached when no path was found or opening failed. The file name of an empty path is
			// empty, so the generic message is used.
			empty = Path.GetFileName(empty2);
			flag = string.IsNullOrEmpty(empty);
			if (flag)
			{
				MessageBox.Show(GJ.i("The help file cannot be opened.", new object[0]));
			}
			else
			{
				MessageBox.Show(GJ.i("The help file '{0}' cannot be opened.", new object[]
				{
					empty
				}));
			}
		}

		/// <summary>
		/// Opens the ordering page through Process.Start with a formatted address.
		/// </summary>
		private void OnBuyClick(object sender, EventArgs args)
		{
			string fileName = string.Format("https://{0}/drivers/{1}/order/odbc/", "www.vendor.example", "RXDH-U");
			Process.Start(fileName);
		}

		/// <summary>
		/// A true result from pO.YF on the key text shows the "required" error and stops before any
		/// activation call.
		/// </summary>
		private void OnActivateClick(object sender, EventArgs args)
		{
			bool flag = !pO.YF(this.productKeyTextBox.Text);
			if (!flag)
			{
				MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else
			{
				// The directory of the running assembly, taken from its CodeBase URI and unescaped
				// to a local path, is passed as FileLocation. The .lic file is looked for in the
				// same directory.
				string codeBase = Assembly.GetExecutingAssembly().CodeBase;
				string path = Uri.UnescapeDataString(new Uri(codeBase).LocalPath);
				string directoryName = Path.GetDirectoryName(path);
				JGp parameters = new JGp();
				parameters.Add(new JGB("ProductKey", this.productKeyTextBox.Text));
				parameters.Add(new JGB("FileLocation", directoryName));
				tB connection = null;
				eV command = null;
				lO reader = null;
				try
				{
					// Runs command kind 4 "SYS_ACTIVATELICENSE" on a tV connection, with
					// ProductKey and FileLocation as parameters.
					connection = new tV("NO_LICENSE");
					command = connection.Ie().Wy(connection, 4, "SYS_ACTIVATELICENSE");
					reader = command.Hv(parameters);
					// Imports <f.H>.lic from that directory with "regedit /s" and waits for
					// regedit to exit before the file is handled further.
					string text = Path.Combine(directoryName, rxo220u.f.H + ".lic");
					Process process = Process.Start("regedit", "/s \"" + text + "\"");
					try
					{
						process.WaitForExit();
					}
					finally
					{
						flag = (process != null);
						if (flag)
						{
							((IDisposable)process).Dispose();
						}
					}
					// After regedit exits, pO.h decides whether pO.WO runs on the file path;
					// errors from WO are ignored.
					flag = pO.h(text);
					if (flag)
					{
						try
						{
							pO.WO(text);
						}
						catch
						{
						}
					}
					// Refreshes the license labels and buttons only when every step above
					// completed without an exception.
					this.UpdateLicenseInfo();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				finally
				{
					// Releases reader, command and connection in reverse order of creation; each
					// is guarded on its own, so one failure does not skip the rest.
					flag = (reader != null);
					if (flag)
					{
						try
						{
							reader.Dt();
						}
						catch
						{
						}
					}
					flag = (command != null);
					if (flag)
					{
						try
						{
							command.yr();
						}
						catch
						{
						}
					}
					flag = (connection != null);
					if (flag)
					{
						try
						{
							connection.Hk();
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Dispatches by mode: ADD_DRIVER and EDIT_FKEY build resultConnectionString, EDIT and
		/// ADD_DRIVER_USE_TEMPLATE save the source, and any other value fails. Each add-in page's
		/// L(mode) must then return true, and the first false stops the loop. okButton carries
		/// DialogResult OK, which is set on the form before Click runs, so failure must reset it to
		/// None for OnClosing to keep the form open.
		/// </summary>
		private void OnOkClick(object sender, EventArgs args)
		{
			bool flag = true;
			switch (this.mode)
			{
			case AeG.ADD_DRIVER:
				flag = this.BuildConnectionString();
				break;
			case AeG.EDIT:
			case AeG.ADD_DRIVER_USE_TEMPLATE:
				flag = this.SaveDsn();
				break;
			case AeG.EDIT_FKEY:
				flag = this.BuildConnectionString();
				break;
			default:
				flag = false;
				break;
			}
			bool flag2 = flag;
			if (flag2)
			{
				foreach (Aeu page in this.customPages)
				{
					flag2 = !page.L(this.mode);
					if (flag2)
					{
						flag = false;
						break;
					}
				}
			}
			flag2 = flag;
			if (flag2)
			{
				base.DialogResult = DialogResult.OK;
				base.Close();
			}
			else
			{
				base.DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// Fills the request with one nB per row from R, built from the first four entries of each
		/// row. Any failure, including opening the connection, yields an empty list with no error,
		/// because the list is assigned in finally.
		/// </summary>
		private void LoadTables(nt<nA, nB> request)
		{
			List<string[]> list = null;
			try
			{
				list = this.GetConnection(true).R(ref this.persistedState);
			}
			catch
			{
			}
			finally
			{
				request.V(new List<nB>());
				bool flag = list != null;
				if (flag)
				{
					foreach (string[] array in list)
					{
						request.w().Add(new nB(array[0], array[1], array[2], array[3]));
					}
				}
			}
		}

		/// <summary>
		/// Expects six entries per row. An empty table name skips the query, and an exception's
		/// message is passed to K while the list stays empty.
		/// </summary>
		private void LoadTableColumns(nt<nB, nd> request)
		{
			nB table = request.V();
			string tableCat = table.b();
			string tableSchem = table.j();
			string tableName = table.Y();
			request.V(new List<nd>());
			List<string[]> list = null;
			try
			{
				bool flag = !string.IsNullOrEmpty(tableName);
				if (flag)
				{
					list = this.GetConnection(true).U(tableCat, tableSchem, tableName, ref this.persistedState);
				}
			}
			catch (Exception ex)
			{
				request.K(ex.Message);
			}
			finally
			{
				bool flag = list != null;
				if (flag)
				{
					foreach (string[] array in list)
					{
						request.w().Add(new nd(array[0], array[1], array[2], array[3], array[4], array[5]));
					}
				}
			}
		}

		/// <summary>
		/// Rows need three entries. The list is assigned after the query, and errors are swallowed,
		/// leaving an empty list.
		/// </summary>
		private void LoadProcedures(nt<nS, np> request)
		{
			List<string[]> list = null;
			try
			{
				list = this.GetConnection(true).d(ref this.persistedState);
			}
			catch
			{
			}
			request.V(new List<np>());
			bool flag = list != null;
			if (flag)
			{
				foreach (string[] array in list)
				{
					request.w().Add(new np(array[0], array[1], array[2]));
				}
			}
		}

		/// <summary>
		/// Same shape as LoadTableColumns, calling U with the procedure's h(), q() and E() values
		/// and reporting exceptions through K.
		/// </summary>
		private void LoadProcedureParameters(nt<np, nd> request)
		{
			np procedure = request.V();
			string catalog = procedure.h();
			string owner = procedure.q();
			string procName = procedure.E();
			request.V(new List<nd>());
			List<string[]> list = null;
			try
			{
				bool flag = !string.IsNullOrEmpty(procName);
				if (flag)
				{
					list = this.GetConnection(true).U(catalog, owner, procName, ref this.persistedState);
				}
			}
			catch (Exception ex)
			{
				request.K(ex.Message);
			}
			finally
			{
				bool flag = list != null;
				if (flag)
				{
					foreach (string[] array in list)
					{
						request.w().Add(new nd(array[0], array[1], array[2], array[3], array[4], array[5]));
					}
				}
			}
		}

		/// <summary>
		/// Shows the add-table dialog only if at least one non-empty entry from connection.h gives
		/// an hk from hk.G that is non-null and whose M() is false. Only those entries are passed
		/// to the dialog. On OK the result reports newTableName as set by OnAddTable. The handler
		/// is attached with Y and removed with d in finally.
		/// </summary>
		private void AddTables(nR<nA, nl> request)
		{
			hu dialog = new hu();
			try
			{
				dialog.Y(this.OnAddTable);
				bool flag = false;
				ARB connection = this.GetConnection(true);
				// Null when there is no builder or connection string, leaving ARB.E to combine
				// that with persistedState.
				string connectionString = (this.connectionStringBuilder != null && this.connectionStringBuilder.ConnectionString != null) ? this.connectionStringBuilder.ConnectionString : null;
				string conn = ARB.E(connectionString, this.persistedState);
				JQl<string> tables = connection.h(conn, ref this.persistedState);
				cue<string> enumerator = tables.U();
				try
				{
					while (enumerator.MoveNext())
					{
						string text = enumerator.get_Current();
						bool flag2 = !string.IsNullOrEmpty(text);
						if (flag2)
						{
							hk table = hk.G(this.driverName, text);
							flag2 = (table == null || table.M());
							if (!flag2)
							{
								flag = true;
								dialog.n(table);
							}
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				if (flag)
				{
					bool flag2 = dialog.ShowDialog() == DialogResult.OK;
					if (flag2)
					{
						nl result = new nl();
						result.E(true);
						result.C(this.newTableName);
						request.G(result);
					}
				}
			}
			finally
			{
				dialog.d(this.OnAddTable);
			}
		}

		/// <summary>
		/// Same pattern with the add-view dialog: OnAddView is attached with m and removed with n
		/// in finally, and an OK result reports newViewName.
		/// </summary>
		private void AddView(nR<nS, nl> request)
		{
			nY dialog = new nY();
			dialog.m(this.OnAddView);
			try
			{
				bool flag = dialog.ShowDialog() == DialogResult.OK;
				if (flag)
				{
					nl result = new nl();
					result.E(true);
					result.C(this.newViewName);
					request.G(result);
				}
			}
			finally
			{
				dialog.n(this.OnAddView);
			}
		}

		/// <summary>
		/// Reads the source's key names with odbcIni.O and a null key as one NUL-separated string.
		/// Only names matching a builder property's DisplayName are kept; values for which AfW.l is
		/// true go through ax, and empty values are dropped. Example: "Server\0User\0Junk" keeps
		/// Server and User when both are display names. The builder is replaced only if at least
		/// one key survived, and the returned string is what LoadFromTemplate parses.
		/// </summary>
		private string LoadFromDsn(string dsn)
		{
			this.dsnTextBox.Text = this.dsnKey;
			this.dsnTextBox.Enabled = true;
			bool flag = this.connectionStringBuilder != null && !string.IsNullOrEmpty(this.driverName) && !string.IsNullOrEmpty(this.dsnKey);
			string result;
			if (flag)
			{
				DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
				string keys;
				this.odbcIni.O(dsn, null, "", out keys, ARu.B);
				flag = !string.IsNullOrEmpty(keys);
				if (flag)
				{
					string[] array2 = keys.Split(new char[]
					{
						'\0'
					});
					foreach (string text in array2)
					{
						string text2;
						flag = Aef.TryGetPropertyDisplayName(text, out text2);
						if (flag)
						{
							string text3;
							this.odbcIni.O(dsn, text, "", out text3, ARu.B);
							flag = AfW.l(text3);
							if (flag)
							{
								text3 = this.ax(text3);
							}
							flag = !string.IsNullOrEmpty(text3);
							if (flag)
							{
								// The key added is the matched DisplayName, not the stored
								// spelling, so it agrees with the builder's own property names.
								dbConnectionStringBuilder.Add(text2, text3);
							}
						}
					}
				}
				flag = (dbConnectionStringBuilder.Count > 0);
				if (flag)
				{
					this.connectionStringBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
				}
				this.loaded = true;
				result = this.connectionStringBuilder.ConnectionString;
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Clears persistedState and the stored "_persist_" entries. It then finds
		/// OAuthSettingsLocation paths in the mode-specific stored settings, in an "other" value
		/// read in the same pass, and in the builder's current "Other" value. Each path found goes
		/// to EnsureOAuthSettingsLocation.
		/// </summary>
		private void ResetConnection()
		{
			this.persistedState = "";
			string text = "";
			string text2 = "";
			bool flag = this.mode == AeG.EDIT;
			if (flag)
			{
				flag = !string.IsNullOrEmpty(this.dsnKey);
				if (flag)
				{
					// EDIT: U writes "_persist_" with an empty value for the source, and O reads
					// its "other" value into text.
					this.odbcIni.U(this.dsnKey, "_persist_", "", ARu.B);
					this.odbcIni.O(this.dsnKey, "other", "", out text, ARu.B);
				}
			}
			else
			{
				flag = (this.mode == AeG.EDIT_FKEY);
				if (flag)
				{
					flag = !string.IsNullOrEmpty(this.dsnKey);
					if (flag)
					{
						string keys;
						// EDIT_FKEY: lists the ';'-separated key names in the ODBC section, writes
						// every name starting with _persist_ (ignoring case) as empty, and reads
						// "other" and any OAuthSettingsLocation key. That key is matched with
						// spaces removed, so "OAuth Settings Location" also counts.
						this.odbcIni.n(this.dsnKey, "ODBC", null, out keys);
						flag = !string.IsNullOrEmpty(keys);
						if (flag)
						{
							string[] array2 = keys.Split(new char[]
							{
								';'
							});
							foreach (string text3 in array2)
							{
								flag = (text3 != null);
								if (flag)
								{
									flag = text3.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase);
									if (flag)
									{
										this.odbcIni.O(this.dsnKey, "ODBC", text3, "");
									}
									flag = text3.Equals("other", StringComparison.InvariantCultureIgnoreCase);
									if (flag)
									{
										this.odbcIni.n(this.dsnKey, "ODBC", text3, out text);
									}
									flag = text3.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase);
									if (flag)
									{
										this.odbcIni.n(this.dsnKey, "ODBC", text3, out text2);
									}
								}
							}
						}
					}
				}
				else
				{
					flag = (this.mode == AeG.ADD_DRIVER || this.mode == AeG.ADD_DRIVER_USE_TEMPLATE);
					if (flag)
					{
						flag = !string.IsNullOrEmpty(this.connectionTemplate);
						if (flag)
						{
							// Add modes: rebuilds connectionTemplate without _persist_ keys or
							// empty values, passing each kept value through IV.V. Example: keys
							// A=1, _persist_x=zz and B= leave only A. The "other" and OAuth values
							// are still picked up from every key, including skipped ones.
							cut prop = IV.n(this.connectionTemplate);
							cuV propEnum = prop.K();
							StringBuilder stringBuilder = new StringBuilder();
							while (propEnum.Ft())
							{
								string text3 = propEnum.FB() as string;
								flag = (text3 != null);
								if (flag)
								{
									flag = !text3.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase);
									if (flag)
									{
										string text4 = prop.U(text3) as string;
										flag = !string.IsNullOrEmpty(text4);
										if (flag)
										{
											flag = (stringBuilder.Length > 0);
											if (flag)
											{
												stringBuilder.Append(";");
											}
											stringBuilder.Append(text3).Append("=").Append(IV.V(text4));
										}
									}
									flag = text3.Equals("other", StringComparison.InvariantCultureIgnoreCase);
									if (flag)
									{
										text = (prop.U(text3) as string);
									}
									flag = text3.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase);
									if (flag)
									{
										text2 = (prop.U(text3) as string);
									}
								}
							}
							this.connectionTemplate = stringBuilder.ToString();
						}
					}
				}
			}
			// A location taken from the "other" string is used only when none was found directly,
			// and the first matching key ends that scan.
			flag = !string.IsNullOrEmpty(text);
			if (flag)
			{
				cut prop2 = IV.n(text);
				cuV propEnum2 = prop2.K();
				while (propEnum2.Ft())
				{
					string text3 = propEnum2.FB() as string;
					flag = (text3 == null || !text3.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase));
					if (!flag)
					{
						flag = string.IsNullOrEmpty(text2);
						if (flag)
						{
							text2 = (prop2.U(text3) as string);
						}
						break;
					}
				}
			}
			flag = !string.IsNullOrEmpty(text2);
			if (flag)
			{
				this.EnsureOAuthSettingsLocation(text2);
			}
			flag = (this.connectionStringBuilder != null);
			if (flag)
			{
				// The builder's "Other" value is scanned as well; every matching entry there is
				// passed on, not just the first.
				string other = this.connectionStringBuilder["Other"] as string;
				cut prop3 = IV.n(other);
				cuV propEnum3 = prop3.K();
				while (propEnum3.Ft())
				{
					string text3 = propEnum3.FB() as string;
					flag = (text3 == null || !text3.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase));
					if (!flag)
					{
						text2 = (prop3.U(text3) as string);
						this.EnsureOAuthSettingsLocation(text2);
					}
				}
			}
		}

		/// <summary>
		/// Wraps the path in cuB and acts only when b() is true. If x() is also true, the target
		/// becomes OAuthSettings.txt joined to the path with pO.T, and G() is called on the final
		/// cuB.
		/// </summary>
		private void EnsureOAuthSettingsLocation(string path)
		{
			cuB location = new cuB(path);
			bool flag = location.b();
			if (flag)
			{
				flag = location.x();
				if (flag)
				{
					location = new cuB(pO.T(path, "OAuthSettings.txt"));
				}
				location.G();
			}
		}

		/// <summary>
		/// Returns the stored persisted state for the current mode, or null when none is found or
		/// it is empty. EDIT reads the single "_persist_" value through ax. EDIT_FKEY and
		/// ADD_DRIVER join every non-empty _persist_* entry as name=value pairs separated by ';',
		/// with each value passed through ax. Example: _persist_a=1 and _persist_b=2 give
		/// "_persist_a=ax(1);_persist_b=ax(2)". ADD_DRIVER_USE_TEMPLATE has no branch and returns
		/// null.
		/// </summary>
		private string ReadPersistedState()
		{
			string text = null;
			bool flag = this.mode == AeG.EDIT;
			if (flag)
			{
				flag = !string.IsNullOrEmpty(this.dsnKey);
				if (flag)
				{
					this.odbcIni.O(this.dsnKey, "_persist_", "", out text, ARu.B);
					text = this.ax(text);
				}
			}
			else
			{
				flag = (this.mode == AeG.EDIT_FKEY);
				if (flag)
				{
					flag = !string.IsNullOrEmpty(this.dsnKey);
					if (flag)
					{
						string text2;
						this.odbcIni.n(this.dsnKey, "ODBC", null, out text2);
						flag = !string.IsNullOrEmpty(text2);
						if (flag)
						{
							StringBuilder stringBuilder = new StringBuilder();
							string[] array = text2.Split(new char[]
							{
								';'
							});
							foreach (string text3 in array)
							{
								flag = text3.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase);
								if (flag)
								{
									string text4;
									this.odbcIni.n(this.dsnKey, "ODBC", text3, out text4);
									flag = !string.IsNullOrEmpty(text4);
									if (flag)
									{
										flag = (stringBuilder.Length > 0);
										if (flag)
										{
											stringBuilder.Append(";");
										}
										stringBuilder.Append(text3).Append("=").Append(this.ax(text4));
									}
								}
							}
							text = stringBuilder.ToString();
						}
					}
				}
				else
				{
					flag = (this.mode == AeG.ADD_DRIVER);
					if (flag)
					{
						flag = !string.IsNullOrEmpty(this.connectionTemplate);
						if (flag)
						{
							cut prop = IV.n(this.connectionTemplate);
							cuV propEnum = prop.K();
							StringBuilder stringBuilder = new StringBuilder();
							while (propEnum.Ft())
							{
								string text3 = propEnum.FB() as string;
								flag = (!string.IsNullOrEmpty(text3) && text3.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase));
								if (flag)
								{
									string text4 = prop.U(text3) as string;
									flag = !string.IsNullOrEmpty(text4);
									if (flag)
									{
										flag = (stringBuilder.Length > 0);
										if (flag)
										{
											stringBuilder.Append(";");
										}
										stringBuilder.Append(text3).Append("=").Append(this.ax(text4));
									}
								}
							}
							text = stringBuilder.ToString();
						}
					}
				}
			}
			return (!string.IsNullOrEmpty(text)) ? text : null;
		}

		/// <summary>
		/// File-key counterpart of LoadFromDsn. It shows dsnDisplayName in a disabled DSN box,
		/// reads the ';'-separated key names from the ODBC section with odbcIni.n, and keeps the
		/// display-name matches. The builder is replaced only if at least one value survived. Here
		/// the AfW.l test receives the key name.
		/// </summary>
		private void LoadFromFileKey(string fileKey)
		{
			this.dsnTextBox.Text = this.dsnDisplayName;
			this.dsnTextBox.Enabled = false;
			bool flag = this.connectionStringBuilder != null && !string.IsNullOrEmpty(this.driverName) && !string.IsNullOrEmpty(this.dsnKey);
			if (flag)
			{
				DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
				string keys;
				this.odbcIni.n(this.dsnKey, "ODBC", null, out keys);
				flag = !string.IsNullOrEmpty(keys);
				if (flag)
				{
					string[] array2 = keys.Split(new char[]
					{
						';'
					});
					foreach (string text in array2)
					{
						string text2;
						flag = Aef.TryGetPropertyDisplayName(text, out text2);
						if (flag)
						{
							string text3;
							this.odbcIni.n(this.dsnKey, "ODBC", text, out text3);
							flag = AfW.l(text);
							if (flag)
							{
								text3 = this.ax(text3);
							}
							flag = !string.IsNullOrEmpty(text3);
							if (flag)
							{
								dbConnectionStringBuilder.Add(text2, text3);
							}
						}
					}
				}
				flag = (dbConnectionStringBuilder.Count > 0);
				if (flag)
				{
					this.connectionStringBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
				}
				this.loaded = true;
			}
		}

		/// <summary>
		/// Scans the public properties of the R.V type and returns the first whose first
		/// DisplayNameAttribute matches name under pO.Qu. Properties without the attribute never
		/// match, and displayName stays empty when nothing does.
		/// </summary>
		private static bool TryGetPropertyDisplayName(string name, out string displayName)
		{
			displayName = "";
			Type instanceType = rxo220u.R.V;
			PropertyInfo[] properties = instanceType.GetProperties();
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyInfo propertyInfo = properties[i];
				DisplayNameAttribute[] customAttributes = (DisplayNameAttribute[])propertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), true);
				bool flag = customAttributes.Length > 0;
				if (flag)
				{
					flag = pO.Qu(name, customAttributes[0].DisplayName);
					if (flag)
					{
						displayName = customAttributes[0].DisplayName;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the shared helper on first use. When open is true and A() is null or A().O() is
		/// false, it calls p with the builder string combined with persistedState by ARB.E, passing
		/// persistedState by reference. With open false it only ensures the helper exists. A second
		/// call with open true returns at once while A().O() stays true.
		/// </summary>
		private ARB GetConnection(bool open)
		{
			bool flag = this.connectionHelper == null;
			if (flag)
			{
				this.connectionHelper = new ARB(null);
			}
			flag = !(this.connectionHelper.A() != null && this.connectionHelper.A().O() || !open);
			if (flag)
			{
				string text = ARB.E(this.connectionStringBuilder.ConnectionString, this.persistedState);
				this.connectionHelper.p(text, ref this.persistedState);
			}
			return this.connectionHelper;
		}

		/// <summary>
		/// True when WhY.H.l returns a non-empty array for JOt.CreateTable.
		/// </summary>
		private static bool SupportsCreateTable()
		{
			string[] array = WhY.H.l(JOt.CreateTable);
			bool result = array != null && array.Length > 0;
			return result;
		}

		/// <summary>
		/// Returns false at once when pO.QH judges the "RealDB" value from f.P true, with false as
		/// the default. Otherwise it takes "Location" from A().DJ, or the "DefaultLocation" value
		/// when there is no helper or A() is null. The result is the negation of pO.YF on that
		/// value.
		/// </summary>
		private static bool HasLocation(ARB connection)
		{
			bool flag = pO.QH(rxo220u.f.P("RealDB"), false);
			if (flag)
			{
				return false;
			}
			flag = (connection == null || connection.A() == null);
			string input;
			if (flag)
			{
				input = rxo220u.f.P("DefaultLocation");
			}
			else
			{
				input = connection.A().DJ("Location");
			}
			flag = !pO.YF(input);
			return flag;
		}

		/// <summary>
		/// Parses the template with IV.n. Without a dsn value that passes pO.YF, the template
		/// becomes the builder's string directly. With one, that source is loaded through
		/// LoadFromDsn, which also fills and enables the DSN box. Each loaded key takes the
		/// template's value when the template has it under the lowercased name, and template keys
		/// missing from the source are not added. Example: a source with Server=a;Port=1 and a
		/// template "dsn=X;server=b" give Server=b;Port=1.
		/// </summary>
		private void LoadFromTemplate(string template)
		{
			this.dsnTextBox.Text = "";
			this.dsnTextBox.Enabled = false;
			string dsn = string.Empty;
			cut properties = IV.n(template);
			bool flag = properties.ContainsKey("dsn");
			if (flag)
			{
				dsn = properties.U("dsn") as string;
			}
			flag = pO.YF(dsn);
			if (!flag)
			{
				this.dsnKey = dsn;
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				OV reader = new OV(this.LoadFromDsn(this.dsnKey));
				OA entry = reader.l();
				while (entry != null)
				{
					flag = entry.b != null && properties.ContainsKey(entry.b.ToLower());
					if (flag)
					{
						builder.Add(entry.b, properties.U(entry.b.ToLower()));
					}
					else
					{
						builder.Add(entry.b, entry.A);
					}
					entry = reader.l();
				}
				this.connectionStringBuilder.ConnectionString = builder.ConnectionString;
			}
			else
			{
				flag = this.connectionStringBuilder != null;
				if (flag)
				{
					flag = !string.IsNullOrEmpty(template);
					if (flag)
					{
						this.connectionStringBuilder.ConnectionString = template;
					}
				}
			}
		}

		/// <summary>
		/// With target "AUTO" it creates a user source named as typed and a system source whose
		/// name has "Source" replaced by "Sys"; both are attempted, and the result is true only if
		/// both succeed. The scope bits follow which ODBCINST.INI driver keys exist: WOW key only
		/// gives 32-bit, native key only gives 64-bit, both give both, and neither leaves the
		/// 64-bit value. Example: "Sales Data Source" gives the system name "Sales Data Sys".
		/// </summary>
		private bool SaveDsn()
		{
			bool flag = "AUTO".Equals(this.dsnTarget);
			bool result;
			if (flag)
			{
				Microsoft.Win32.RegistryKey nativeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + this.driverName);
				Microsoft.Win32.RegistryKey wowKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + this.driverName);
				AeZ userScope = AeZ.User64;
				flag = (wowKey != null);
				if (flag)
				{
					userScope = AeZ.User32;
				}
				flag = (nativeKey != null);
				if (flag)
				{
					userScope |= AeZ.User64;
				}
				bool flag2 = this.CreateDsn(this.dsnTextBox.Text, userScope);
				AeZ systemScope = AeZ.System64;
				flag = (wowKey != null);
				if (flag)
				{
					systemScope = AeZ.System32;
				}
				flag = (nativeKey != null);
				if (flag)
				{
					systemScope |= AeZ.System64;
				}
				string text = this.dsnTextBox.Text.Replace("Source", Aef.SystemSuffix.Trim());
				bool flag3 = this.CreateDsn(text, systemScope);
				result = (flag2 && flag3);
			}
			else
			{
				result = this.CreateDsn(this.dsnTextBox.Text, Aek.i());
			}
			return result;
		}

		/// <summary>
		/// Writes every key from the builder's string plus each page's L() fragment, with values
		/// trimmed, and null values are written as null. The auth scheme is looked for as ARd.t,
		/// then ARd.JV, then both again inside the OTHER value. Keys that AfW.f selects pass
		/// through aw with that scheme. A non-empty persistedState is stored as "_persist_" through
		/// aw as well.
		/// </summary>
		private void WriteDsnProperties(string dsn, AeZ scope)
		{
			StringBuilder stringBuilder = new StringBuilder(this.connectionStringBuilder.ConnectionString);
			foreach (Aeu page in this.customPages)
			{
				bool flag = !string.IsNullOrEmpty(page.L());
				if (flag)
				{
					stringBuilder.Append(";").Append(page.L());
				}
			}
			string authScheme = this.GetConnectionProperty(stringBuilder.ToString(), ARd.t);
			authScheme = (string.IsNullOrEmpty(authScheme) ? this.GetConnectionProperty(stringBuilder.ToString(), ARd.JV) : authScheme);
			bool flag2 = !string.IsNullOrEmpty(authScheme);
			if (!flag2)
			{
				string conn = this.GetConnectionProperty(stringBuilder.ToString(), "OTHER");
				try
				{
					authScheme = this.GetConnectionProperty(conn, ARd.t);
					authScheme = (string.IsNullOrEmpty(authScheme) ? this.GetConnectionProperty(conn, ARd.JV) : authScheme);
				}
				catch (Exception)
				{
				}
			}
			// This tV instance serves only as the argument to the AfW.f key checks.
			tB dummy = new tV("dummy");
			cut properties = IV.n(stringBuilder.ToString());
			cuV enumerator = properties.K();
			while (enumerator.Ft())
			{
				string key = enumerator.FB() as string;
				bool flag3 = !string.IsNullOrEmpty(key);
				if (flag3)
				{
					string text2 = properties.U(key) as string;
					flag2 = (text2 != null);
					if (flag2)
					{
						text2 = text2.Trim();
					}
					flag2 = AfW.f(dummy, key);
					if (flag2)
					{
						text2 = this.aw(text2, authScheme);
					}
					Aek.i(scope, dsn, key, text2);
				}
			}
			flag2 = !string.IsNullOrEmpty(this.persistedState);
			if (flag2)
			{
				Aek.i(scope, dsn, "_persist_", this.aw(this.persistedState, authScheme));
			}
		}

		/// <summary>
		/// Aek.i registers the source for the driver; if it throws, the error is shown and false is
		/// returned before anything else is written. Exceptions from Aek.b or from the property
		/// writes are not caught here.
		/// </summary>
		private bool CreateDsn(string dsn, AeZ scope)
		{
			try
			{
				Aek.i(scope, dsn, this.driverName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			Aek.b(scope, dsn);
			this.WriteDsnProperties(dsn, scope);
			return true;
		}

		/// <summary>
		/// Gathers keys and applies aw exactly as WriteDsnProperties does, but into a fresh R.V
		/// builder instead of a stored source. The result is combined with persistedState by ARB.E
		/// and kept for az. Returns false only when that type does not yield a
		/// DbConnectionStringBuilder.
		/// </summary>
		private bool BuildConnectionString()
		{
			this.resultConnectionString = null;
			// resultConnectionString was cleared just above, so a failed build leaves az returning
			// an empty string.
			DbConnectionStringBuilder dbConnectionStringBuilder = Activator.CreateInstance(rxo220u.R.V) as DbConnectionStringBuilder;
			bool flag = dbConnectionStringBuilder != null;
			bool result;
			if (flag)
			{
				StringBuilder stringBuilder = new StringBuilder(this.connectionStringBuilder.ConnectionString);
				foreach (Aeu page in this.customPages)
				{
					flag = !string.IsNullOrEmpty(page.L());
					if (flag)
					{
						stringBuilder.Append(";").Append(page.L());
					}
				}
				string authScheme = this.GetConnectionProperty(stringBuilder.ToString(), ARd.t);
				authScheme = (string.IsNullOrEmpty(authScheme) ? this.GetConnectionProperty(stringBuilder.ToString(), ARd.JV) : authScheme);
				flag = !string.IsNullOrEmpty(authScheme);
				if (!flag)
				{
					string conn = this.GetConnectionProperty(stringBuilder.ToString(), "OTHER");
					authScheme = this.GetConnectionProperty(conn, ARd.t);
					authScheme = (string.IsNullOrEmpty(authScheme) ? this.GetConnectionProperty(conn, ARd.JV) : authScheme);
				}
				tB dummy = new tV("dummy");
				cut properties = IV.n(stringBuilder.ToString());
				cuV enumerator = properties.K();
				while (enumerator.Ft())
				{
					string key = enumerator.FB() as string;
					flag = !string.IsNullOrEmpty(key);
					if (flag)
					{
						string text = properties.U(key) as string;
						flag = (text != null);
						if (flag)
						{
							text = text.Trim();
						}
						flag = AfW.f(dummy, key);
						if (flag)
						{
							text = this.aw(text, authScheme);
						}
						dbConnectionStringBuilder.Add(key, text);
					}
				}
				this.resultConnectionString = ARB.E(dbConnectionStringBuilder.ConnectionString, this.persistedState);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// p.J supplies the license text, the beta and trial flags and a day count. For beta, days
		/// above zero shows the beta message and anything else the expired one. Otherwise: a valid
		/// trial shows the trial message, a valid full license shows the text with h.a() as detail,
		/// an invalid trial shows trial-expired, and anything else shows the text. Only a valid
		/// non-trial license hides the buy and activation controls.
		/// </summary>
		private void UpdateLicenseInfo()
		{
			int days = -1;
			string licenseText;
			bool isBeta = false;
			bool isValid = false;
			bool isTrial = false;
			isValid = rxo220u.p.J(out licenseText, out isBeta, out isTrial, out days);
			if (isBeta)
			{
				bool flag4 = days > 0;
				if (flag4)
				{
					this.licenseTypeLabel.Text = string.Format(Aef.GetResources().GetString(Aef.BetaKey), days);
				}
				else
				{
					this.licenseTypeLabel.Text = string.Format(Aef.GetResources().GetString(Aef.BetaExpiredKey), days);
				}
			}
			else
			{
				if (isValid)
				{
					if (isTrial)
					{
						this.licenseTypeLabel.Text = string.Format(Aef.GetResources().GetString(Aef.TrialKey), days);
					}
					else
					{
						this.licenseTypeLabel.Text = licenseText;
						this.licenseDetailLabel.Text = h.a();
					}
				}
				else
				{
					if (isTrial)
					{
						this.licenseTypeLabel.Text = string.Format(Aef.GetResources().GetString(Aef.TrialExpiredKey), days);
					}
					else
					{
						this.licenseTypeLabel.Text = licenseText;
					}
				}
			}
			this.productNameLabel.Text = rxo220u.R.u;
			this.productVersionLabel.Text = string.Format(Aef.GetResources().GetString(Aef.ProductVersionKey), "22.0.8322.0", isBeta ? "Beta" : "Release");
			this.vendorLabel.Text = string.Format("{0} - {1}", "Sample Vendor Ltd.", "www.vendor.example");
			bool flag = isValid && !isTrial;
			if (flag)
			{
				this.licenseDetailLabel.Visible = true;
				this.buyButton.Visible = false;
				this.activationLabel.Visible = false;
				this.productKeyTextBox.Visible = false;
				this.activateButton.Visible = false;
			}
			else
			{
				this.licenseDetailLabel.Visible = false;
				this.buyButton.Visible = true;
				// Places the buy button 15 pixels right of the license type label; a label at 15
				// with width 120 puts it at 150.
				this.buyButton.Left = this.licenseTypeLabel.Left + this.licenseTypeLabel.Size.Width + 15;
				this.activateButton.Visible = true;
			}
		}

		/// <summary>
		/// Returns the trimmed value of the first key matching name under pO.Qu. Returns null for
		/// empty input, for no match or when the value is not a string. Callers feed it its own
		/// OTHER result, so a connection string nested inside OTHER is searched the same way.
		/// </summary>
		private string GetConnectionProperty(string connectionString, string name)
		{
			bool flag = !string.IsNullOrEmpty(connectionString);
			if (flag)
			{
				cut prop = IV.n(connectionString);
				cuV propEnum = prop.K();
				while (propEnum.Ft())
				{
					string text = propEnum.FB() as string;
					flag = !string.IsNullOrEmpty(text);
					if (flag)
					{
						string text2 = prop.U(text) as string;
						flag = (pO.Qu(name, text) && text2 != null);
						if (flag)
						{
							return text2.Trim();
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// DRIVER takes precedence. Otherwise the DSN name is looked up in the ARu.hoe section to
		/// obtain its driver, and null comes back when neither key is present.
		/// </summary>
		private string ResolveDriverName(string connectionString)
		{
			string text = this.GetConnectionProperty(connectionString, "DRIVER");
			bool flag = string.IsNullOrEmpty(text);
			if (flag)
			{
				string text2 = this.GetConnectionProperty(connectionString, "DSN");
				flag = !string.IsNullOrEmpty(text2);
				if (flag)
				{
					this.odbcIni.O(ARu.hoe, text2, "", out text, ARu.B);
				}
			}
			return text;
		}

		/// <summary>
		/// True only when the driver's OEM value equals "TRUE" ignoring case; a missing value gives
		/// false.
		/// </summary>
		private bool IsOem(string driverName)
		{
			string text;
			this.odbcIni.O(driverName, "OEM", "", out text, ARu.I);
			bool result = text != null && text.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
			return result;
		}

		/// <summary>
		/// Also replaces an empty driverName with R.t, and the replacement stays for the title,
		/// settings keys and help lookups.
		/// </summary>
		private string GetHelpFile()
		{
			string helpFile = string.Empty;
			bool flag = string.IsNullOrEmpty(this.driverName);
			if (flag)
			{
				this.driverName = rxo220u.R.t;
			}
			this.odbcIni.O(this.driverName, "Help", "", out helpFile, ARu.I);
			return helpFile;
		}

		/// <summary>
		/// The logo header is shown only for non-OEM drivers whose "WhiteLabel" value is not judged
		/// "TRUE" by pO.QN.
		/// </summary>
		private void UpdateHeaderVisibility()
		{
			bool flag = !this.IsOem(this.driverName) && !pO.QN(rxo220u.f.P("WhiteLabel"), "TRUE");
			bool flag2 = !flag;
			if (!flag2)
			{
				this.headerPanel.Visible = true;
			}
			else
			{
				this.headerPanel.Visible = false;
			}
		}

		private PictureBox logoPictureBox;

		private TabControl tabControl;

		private TabPage connectionTabPage;

		private TabPage licenseTabPage;

		private TabPage tablesTabPage;

		private Label dsnLabel;

		private GroupBox dsnGroupBox;

		private GroupBox connectionPropertiesGroupBox;

		private TextBox dsnTextBox;

		private TextBox productKeyTextBox;

		private Button okButton;

		private Button testConnectionButton;

		private Button resetButton;

		private Button cancelButton;

		private Button showHelpButton;

		private Button buyButton;

		private Button activateButton;

		private hR propertyGrid;

		private Label productNameLabel;

		private Label productVersionLabel;

		private Label vendorLabel;

		private Label copyrightLabel;

		private Label licenseTypeTitleLabel;

		private Label licenseTypeLabel;

		private Label licenseDetailLabel;

		private Label activationLabel;

		private Panel headerPanel;

		private Panel contentPanel;

		private nc metadataExplorer;

		/// <summary>
		/// Shared helper created by GetConnection and used by the metadata callbacks and add
		/// handlers; OnClosed calls Ai on it. The test button uses a separate instance.
		/// </summary>
		private ARB connectionHelper;

		/// <summary>
		/// Instance of the R.V type created in OnLoad; it stays null when R.V is null, and several
		/// methods check for that before use.
		/// </summary>
		private DbConnectionStringBuilder connectionStringBuilder;

		private string driverName;

		private string dsnKey;

		private string connectionTemplate;

		private string dsnDisplayName;

		private bool loaded;

		/// <summary>
		/// Chosen by CH, CR, Cj or Ca before load; it drives loading, persisted-state reading,
		/// reset and the OK action.
		/// </summary>
		private AeG mode;

		private string dsnTarget;

		private string resultConnectionString;

		/// <summary>
		/// Passed by reference into connection calls that may update it. ResetConnection clears it,
		/// and it is saved as "_persist_" or folded into the result string.
		/// </summary>
		private string persistedState;

		/// <summary>
		/// Set by the add handlers while their dialog is open and reported as the new object's name
		/// once the dialog returns OK.
		/// </summary>
		private string newViewName;

		private string newTableName;

		private static ResourceManager resourceManager;

		/// <summary>
		/// Add-in pages in load order. Each adds its L() fragment to the saved or built string, and
		/// can block OK by returning false from L(mode).
		/// </summary>
		private List<Aeu> customPages;

		private IContainer components = null;

		private bool reserved = false;

		/// <summary>
		/// The stored ODBC settings reads in this form, and the reset writes, go through this
		/// instance.
		/// </summary>
		private ARu odbcIni = new ARu();

		private string[] sharedNames = rxo220u.R.aal;

		private static readonly string X64Suffix = " x64";

		/// <summary>
		/// Trimmed to "Sys" before SaveDsn substitutes it into the system source name.
		/// </summary>
		private static readonly string SystemSuffix = " Sys";

		private static readonly string TableLoadingKey = "TEXT_TABLE_LOADING.Text";

		private static readonly string TableAddNewKey = "TEXT_TABLE_ADD_NEW.Text";

		private static readonly string ViewAddNewKey = "TEXT_VIEW_ADD_NEW.Text";

		/// <summary>
		/// Keys read from the DSNConfigDlg resources through GetResources for control texts and
		/// license messages.
		/// </summary>
		private static readonly string ConnectionTabKey = "tabConnection.Text";

		private static readonly string LicenseTabKey = "tabLicense.Text";

		private static readonly string DsnGroupKey = "groupDSN.Text";

		private static readonly string ConnectionPropertiesGroupKey = "groupConnProp.Text";

		private static readonly string TestConnectionKey = "btTestConnection.Text";

		private static readonly string ResetKey = "btReset.Text";

		private static readonly string DsnLabelKey = "titleLabel1.Text";

		private static readonly string TablesTabKey = "tabTables.Text";

		private static readonly string TablesGroupKey = "groupTables.Text";

		private static readonly string NameColumnKey = "nameColumn.HeaderText";

		private static readonly string TypeColumnKey = "typeColumn.HeaderText";

		private static readonly string SizeColumnKey = "sizeColumn.HeaderText";

		private static readonly string KeyColumnKey = "keyColumn.HeaderText";

		private static readonly string ReadOnlyColumnKey = "readonlyColumn.HeaderText";

		private static readonly string DescriptionColumnKey = "descColumn.HeaderText";

		private static readonly string TitleLabel2Key = "titleLabel2.Text";

		private static readonly string TitleLabel3Key = "titleLabel3.Text";

		private static readonly string ProductNameKey = "lbLicenseInfoProdName.Text";

		private static readonly string ProductVersionKey = "lbLicenseInfoProdVer.Text";

		private static readonly string CopyrightKey = "lbLicenseInfoCopyright.Text";

		private static readonly string LicenseTypeTitleKey = "lbLicenseInfoLicTypeTiltle.Text";

		private static readonly string LicenseActivationKey = "lbLicenseActivation.Text";

		private static readonly string OkKey = "btOK.Text";

		private static readonly string HelpKey = "btHelp.Text";

		private static readonly string CancelKey = "btCancel.Text";

		private static readonly string BuyKey = "btLicenseInfoBuy.Text";

		private static readonly string ActivateKey = "btLicenseActivate.Text";

		private static readonly string TitleKey = "title2.Text";

		private static readonly string BetaExpiredKey = "INFO_BETA_EXPIRED";

		private static readonly string BetaKey = "INFO_BETA";

		private static readonly string TrialExpiredKey = "INFO_TRIAL_EXPIRED";

		private static readonly string TrialKey = "INFO_TRIAL";
	}
}
