/*
 * Lets the user pick a certificate or key from the system or user certificate stores, a PFX file,
 * a PEM file, a public key or certificate file, or SSH public key text. The mode passed to the
 * constructor decides which tabs stay: mode 1 keeps all six, any other mode drops the public-key
 * and SSH tabs, and mode 3 leaves only the system store. The form registers itself with a
 * CertificateGenerator as ICertificateCallback, and the callbacks GP and M append to storeNames
 * and entries. Load_X509_Stores and Set_Items clear those lists, call into the generator and then
 * read them, so they rely on the callbacks arriving during those calls. Every source ends by
 * setting selectedEntry and enabling OK and Clear; callers read the result through
 * GetSelectedEntry and can restore a pick with SetSelectedEntry.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;



namespace  App.Results
{
	internal class CertificateSelectorForm: System.Windows.Forms.Form, ICertificateCallback
	{
		/// <summary>
		/// Invariant culture keeps the "MMM" month abbreviation in FormatExpirationDate parsing the
		/// same whatever the user's locale is.
		/// </summary>
		static IFormatProvider culture = System.Globalization.CultureInfo.InvariantCulture;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreate;
		private System.Windows.Forms.TabControl tabControl;

		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage6;

		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.ComboBox cboStore;
		private System.Windows.Forms.ListView lstCerts;
		private System.Windows.Forms.ColumnHeader columnSubject;
		private System.Windows.Forms.ColumnHeader columnIssuer;
		private System.Windows.Forms.ColumnHeader columnExpires;

		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.ListView lstUserCerts;
		private System.Windows.Forms.ColumnHeader columnSubject2;
		private System.Windows.Forms.ColumnHeader columnIssuer2;
		private System.Windows.Forms.ColumnHeader columnExpires2;
        private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.ComboBox cboUserStore;
		private System.Windows.Forms.GroupBox groupBox11;

		private System.Windows.Forms.GroupBox groupBox13;
		private System.Windows.Forms.ListView lstPFXCerts;
		private System.Windows.Forms.ColumnHeader columnSubject3;
		private System.Windows.Forms.ColumnHeader columnIssuer3;
		private System.Windows.Forms.ColumnHeader columnExpires3;
		private System.Windows.Forms.GroupBox groupBox12;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.GroupBox groupBox15;
		private System.Windows.Forms.TextBox txtPEMData;
		private System.Windows.Forms.TextBox txtPFXPath;
		private System.Windows.Forms.Button bPFXOpen;

		private System.Windows.Forms.GroupBox groupBox18;
		private System.Windows.Forms.TextBox txtPubKeyData;
		private System.Windows.Forms.GroupBox groupBox19;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.TextBox txtPubKeyPath;

		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label lblCurUser;
		private System.Windows.Forms.Button bChangeUser;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtPFXPW;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox14;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtPEMPW;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button bPEMOpen;
		private System.Windows.Forms.TextBox txtPEMPath;
		private System.Windows.Forms.Button bPEMBrowse;

		private System.Windows.Forms.GroupBox groupBox17;
		private System.Windows.Forms.TextBox txtSSHKeyData;

		private System.Windows.Forms.GroupBox groupBox16;
		private System.Windows.Forms.Button button9;
		private System.Windows.Forms.Button button10;
		private System.Windows.Forms.TextBox txtSSHKeyPath;

		private static string FormatExpirationDate(string date)
		{
			// Only the exact "dd-MMM-yyyy HH:mm:ss" shape parses, e.g. "05-Mar-2030 14:00:00",
			// which then prints as a short date in the current culture; any other shape throws
			// FormatException out of Set_Items.
			string result = System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", culture).ToShortDateString();
			return result;
		}

		/// <summary>
		/// Mode 1 is the certificate mode with all six tabs kept.
		/// </summary>
		public CertificateSelectorForm(): this(1)
		{}

		/// <summary>
		/// The current pick, written by Item_Click, Set_Item_Selected and the Load_ methods, nulled
		/// by Clear_Click, and returned by GetSelectedEntry.
		/// </summary>
		CertificateEntry selectedEntry = null;
		CertificateGenerator generator = null;
		UserAccountManager userManager = null;

		/// <summary>
		/// Both lists are filled by the callback members and emptied again after each load, so
		/// results from one load never carry into the next.
		/// </summary>
		System.Collections.ArrayList entries = new System.Collections.ArrayList();
		System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
		/// <summary>
		/// True for any mode other than 1; M then drops entries without a private key, and the PEM
		/// browse filter offers private key files only.
		/// </summary>
		bool privateKeyMode = false;

		public CertificateSelectorForm(int mode)
		{
			this.privateKeyMode = mode != 1;
			InitializeComponent();
			
			// The form is passed as both arguments, so store names and certificates found by this
			// generator come back through GP and M.
			generator = new CertificateGenerator(this, this);
			userManager = new UserAccountManager();

			if (this.privateKeyMode)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tabControl.TabPages.Remove(this.tabPage5);
				this.tabControl.TabPages.Remove(this.tabPage6);

				// Mode 3 also drops the PFX, PEM and User Store tabs, leaving only System Store.
				if (mode == 3)
				{
					this.tabControl.TabPages.Remove(this.tabPage4);
					this.tabControl.TabPages.Remove(this.tabPage3);
					this.tabControl.TabPages.Remove(this.tabPage2);
				}

				this.tabControl.SelectedTab = this.tabPage1;
			}
			else
			{
				this.tabControl.SelectedTab = tabPage2;
			}

			// SelectedIndex starts at 0, so selecting tabPage1 changes nothing and raises no
			// SelectedIndexChanged; this call loads the stores for the first tab shown.
			Tabs_SelectionChanged(null, null);
		}

		/// <summary>
		/// Four Browse buttons share Browse_Click and four Open buttons share Open_File, so both
		/// handlers branch on sender; OK and Cancel carry DialogResult values, so closing the
		/// dialog needs no handler.
		/// </summary>
		private void InitializeComponent()
		{
			bCancel = new System.Windows.Forms.Button();
			bOK = new System.Windows.Forms.Button();
			bClear = new System.Windows.Forms.Button();
			bCreate = new System.Windows.Forms.Button();
			openFileDialog = new System.Windows.Forms.OpenFileDialog();
			tabControl = new System.Windows.Forms.TabControl();
			tabPage1 = new System.Windows.Forms.TabPage();
			groupBox10 = new System.Windows.Forms.GroupBox();
			lstCerts = new System.Windows.Forms.ListView();
			columnSubject = new System.Windows.Forms.ColumnHeader();
			columnIssuer = new System.Windows.Forms.ColumnHeader();
			columnExpires = new System.Windows.Forms.ColumnHeader();
			groupBox9 = new System.Windows.Forms.GroupBox();
			cboStore = new System.Windows.Forms.ComboBox();
			tabPage2 = new System.Windows.Forms.TabPage();
			groupBox11 = new System.Windows.Forms.GroupBox();
			lblCurUser = new System.Windows.Forms.Label();
			bChangeUser = new System.Windows.Forms.Button();
			groupBox8 = new System.Windows.Forms.GroupBox();
			lstUserCerts = new System.Windows.Forms.ListView();
			columnSubject2 = new System.Windows.Forms.ColumnHeader();
			columnIssuer2 = new System.Windows.Forms.ColumnHeader();
			columnExpires2 = new System.Windows.Forms.ColumnHeader();
			groupBox7 = new System.Windows.Forms.GroupBox();
			cboUserStore = new System.Windows.Forms.ComboBox();
			tabPage3 = new System.Windows.Forms.TabPage();
			groupBox13 = new System.Windows.Forms.GroupBox();
			lstPFXCerts = new System.Windows.Forms.ListView();
			columnSubject3 = new System.Windows.Forms.ColumnHeader();
			columnIssuer3 = new System.Windows.Forms.ColumnHeader();
			columnExpires3 = new System.Windows.Forms.ColumnHeader();
			groupBox12 = new System.Windows.Forms.GroupBox();
			label7 = new System.Windows.Forms.Label();
			txtPFXPath = new System.Windows.Forms.TextBox();
			txtPFXPW = new System.Windows.Forms.TextBox();
			bPFXBrowse = new System.Windows.Forms.Button();
			label5 = new System.Windows.Forms.Label();
			bPFXOpen = new System.Windows.Forms.Button();
			tabPage4 = new System.Windows.Forms.TabPage();
			groupBox14 = new System.Windows.Forms.GroupBox();
			label8 = new System.Windows.Forms.Label();
			txtPEMPW = new System.Windows.Forms.TextBox();
			label4 = new System.Windows.Forms.Label();
			bPEMOpen = new System.Windows.Forms.Button();
			txtPEMPath = new System.Windows.Forms.TextBox();
			bPEMBrowse = new System.Windows.Forms.Button();
			groupBox15 = new System.Windows.Forms.GroupBox();
			txtPEMData = new System.Windows.Forms.TextBox();
			tabPage5 = new System.Windows.Forms.TabPage();
			groupBox18 = new System.Windows.Forms.GroupBox();
			txtPubKeyData = new System.Windows.Forms.TextBox();
			groupBox19 = new System.Windows.Forms.GroupBox();
			button8 = new System.Windows.Forms.Button();
			txtPubKeyPath = new System.Windows.Forms.TextBox();
			button7 = new System.Windows.Forms.Button();
			tabPage6 = new System.Windows.Forms.TabPage();
			groupBox17 = new System.Windows.Forms.GroupBox();
			txtSSHKeyData = new System.Windows.Forms.TextBox();
			groupBox16 = new System.Windows.Forms.GroupBox();
			button9 = new System.Windows.Forms.Button();
			txtSSHKeyPath = new System.Windows.Forms.TextBox();
			button10 = new System.Windows.Forms.Button();
			tabControl.SuspendLayout();
			this.tabPage2.SuspendLayout();
			groupBox11.SuspendLayout();
			groupBox8.SuspendLayout();
			groupBox7.SuspendLayout();
			tabPage1.SuspendLayout();
			groupBox10.SuspendLayout();
			groupBox9.SuspendLayout();
			tabPage3.SuspendLayout();
			groupBox13.SuspendLayout();
			groupBox12.SuspendLayout();
			tabPage4.SuspendLayout();
			groupBox14.SuspendLayout();
			groupBox15.SuspendLayout();
			tabPage5.SuspendLayout();
			groupBox18.SuspendLayout();
			groupBox19.SuspendLayout();
			tabPage6.SuspendLayout();
			groupBox17.SuspendLayout();
			SuspendLayout();
			
			// 
			// bCancel
			// 
			bCancel.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			bCancel.Location = new System.Drawing.Point(525, 334);
			bCancel.Name = "bCancel";
			bCancel.Size = new System.Drawing.Size(75, 23);
			bCancel.TabIndex = 6;
			bCancel.Text = "Cancel";
				
			// 
			// bOK
			// 
			bOK.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			bOK.Location = new System.Drawing.Point(444, 334);
			bOK.Name = "bOK";
			bOK.Size = new System.Drawing.Size(75, 23);
			bOK.TabIndex = 5;
			bOK.Text = "OK";
			bOK.Enabled = false;
				
			// 
			// bClear
			// 
			bClear.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			bClear.Location = new System.Drawing.Point(12, 334);
			bClear.Name = "bClear";
			bClear.Size = new System.Drawing.Size(75, 23);
			bClear.TabIndex = 6;
			bClear.Text = "Clear";
			bClear.Click += new System.EventHandler(Clear_Click);
			bClear.Enabled = false;
				
			// 
			// bCreate
			// 
			bCreate.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			bCreate.Location = new System.Drawing.Point(93, 334);
			bCreate.Name = "bCreate";
			bCreate.Size = new System.Drawing.Size(125, 23);
			bCreate.TabIndex = 6;
			bCreate.Text = "Create New Certificate";
			bCreate.Click += new System.EventHandler(Create_Click);
				
			// 
			// tabControl
			// 
			tabControl.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			tabControl.Controls.Add(this.tabPage1);
			tabControl.Controls.Add(this.tabPage2);
			tabControl.Controls.Add(this.tabPage3);
			tabControl.Controls.Add(this.tabPage4);
			tabControl.Controls.Add(this.tabPage5);
			tabControl.Controls.Add(this.tabPage6);
			tabControl.Location = new System.Drawing.Point(12, 12);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new System.Drawing.Size(588, 316);
			tabControl.TabIndex = 7;
			tabControl.SelectedIndexChanged += new System.EventHandler(Tabs_SelectionChanged);
			
			// 
			// tabPage1
			// 
			tabPage1.Controls.Add(groupBox10);
			tabPage1.Controls.Add(groupBox9);
			tabPage1.Location = new System.Drawing.Point(4, 22);
			tabPage1.Name = "tabPage1";
			tabPage1.Size = new System.Drawing.Size(580, 290);
			tabPage1.TabIndex = 0;
			tabPage1.Text = "System Store";
				
			// 
			// groupBox10
			// 
			groupBox10.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			groupBox10.Controls.Add(lstCerts);
			groupBox10.Location = new System.Drawing.Point(3, 55);
			groupBox10.Name = "groupBox10";
			groupBox10.Size = new System.Drawing.Size(574, 232);
			groupBox10.TabIndex = 1;
			groupBox10.TabStop = false;
			groupBox10.Text = "Certificates";
				
			// 
			// lstCerts
			// 
			lstCerts.AllowColumnReorder = true;
			lstCerts.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			lstCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				columnSubject,
																				columnIssuer,
																				columnExpires});
			lstCerts.Location = new System.Drawing.Point(6, 19);
			lstCerts.Name = "lstCerts";
			lstCerts.MultiSelect = false;
			lstCerts.HideSelection = false;
			lstCerts.FullRowSelect = true;
			lstCerts.Size = new System.Drawing.Size(562, 207);
			lstCerts.TabIndex = 0;
			lstCerts.View = System.Windows.Forms.View.Details;
            lstCerts.Click += new System.EventHandler(this.Item_Click);
			
			// 
			// columnSubject
			// 
			columnSubject.Text = "Issued To";
			columnSubject.Width = 204;
				
			// 
			// columnIssuer
			// 
			columnIssuer.Text = "Issued By";
			columnIssuer.Width = 204;
				
			// 
			// columnExpires
			// 
			columnExpires.Text = "Expiration Date";
			columnExpires.Width = 150;
				
			// 
			// groupBox9
			// 
			groupBox9.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox9.Controls.Add(cboStore);
			groupBox9.Location = new System.Drawing.Point(3, 3);
			groupBox9.Name = "groupBox9";
			groupBox9.Size = new System.Drawing.Size(574, 46);
			groupBox9.TabIndex = 0;
			groupBox9.TabStop = false;
			groupBox9.Text = "Store";
				
			// 
			// cboStore
			// 
			cboStore.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			cboStore.Location = new System.Drawing.Point(6, 19);
			cboStore.Name = "cboStore";
			cboStore.Size = new System.Drawing.Size(562, 21);
			cboStore.TabIndex = 0;
			cboStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cboStore.SelectedIndexChanged += new System.EventHandler(System_Store_SelectedIndexChanged);
				
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(groupBox11);
			this.tabPage2.Controls.Add(groupBox8);
			this.tabPage2.Controls.Add(groupBox7);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(580, 290);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "User Store";
				
			// 
			// groupBox11
			// 
			groupBox11.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			groupBox11.Controls.Add(lblCurUser);
			groupBox11.Controls.Add(bChangeUser);
			groupBox11.Location = new System.Drawing.Point(329, 3);
			groupBox11.Name = "groupBox11";
			groupBox11.Size = new System.Drawing.Size(248, 46);
			groupBox11.TabIndex = 1;
			groupBox11.TabStop = false;
			groupBox11.Text = "User Account";
				
			// 
			// lblCurUser
			// 
			lblCurUser.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			lblCurUser.Location = new System.Drawing.Point(6, 22);
			lblCurUser.Name = "lblCurUser";
			lblCurUser.Size = new System.Drawing.Size(155, 18);
			lblCurUser.TabIndex = 0;
			lblCurUser.Text = "Current User";
				
			// 
			// bChangeUser
			// 
			bChangeUser.Location = new System.Drawing.Point(167, 17);
			bChangeUser.Name = "bChangeUser";
			bChangeUser.Size = new System.Drawing.Size(75, 23);
			bChangeUser.TabIndex = 1;
			bChangeUser.Text = "Change...";
			bChangeUser.Click += new System.EventHandler(Change_User);
				
			// 
			// groupBox8
			// 
			groupBox8.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			groupBox8.Controls.Add(lstUserCerts);
			groupBox8.Location = new System.Drawing.Point(3, 55);
			groupBox8.Name = "groupBox8";
			groupBox8.Size = new System.Drawing.Size(574, 232);
			groupBox8.TabIndex = 2;
			groupBox8.TabStop = false;
			groupBox8.Text = "Certificates";
				
			// 
			// lstUserCerts
			// 
			lstUserCerts.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			lstUserCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 	columnSubject2,
																				 	columnIssuer2,
																				 	columnExpires2});
			lstUserCerts.Location = new System.Drawing.Point(6, 19);
			lstUserCerts.Name = "lstUserCerts";
			lstUserCerts.MultiSelect = false;
			lstUserCerts.HideSelection = false;
			lstUserCerts.FullRowSelect = true;
			lstUserCerts.Size = new System.Drawing.Size(562, 207);
			lstUserCerts.TabIndex = 0;
			lstUserCerts.View = System.Windows.Forms.View.Details;
			lstUserCerts.Click += new System.EventHandler(this.Item_Click);
			
			// 
			// columnSubject2
			// 
			columnSubject2.Text = "Issued To";
			columnSubject2.Width = 204;
			
			// 
			// columnIssuer2
			// 
			columnIssuer2.Text = "Issued By";
			columnIssuer2.Width = 204;
				
			// 
			// columnExpires2
			// 
			columnExpires2.Text = "Expiration Date";
			columnExpires2.Width = 150;
				
			// 
			// groupBox7
			// 
			groupBox7.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox7.Controls.Add(cboUserStore);
			groupBox7.Location = new System.Drawing.Point(3, 3);
			groupBox7.Name = "groupBox7";
			groupBox7.Size = new System.Drawing.Size(320, 46);
			groupBox7.TabIndex = 0;
			groupBox7.TabStop = false;
			groupBox7.Text = "Store";
				
			// 
			// cboUserStore
			// 
			cboUserStore.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			cboUserStore.Location = new System.Drawing.Point(6, 19);
			cboUserStore.Name = "cboUserStore";
			cboUserStore.Size = new System.Drawing.Size(308, 21);
			cboUserStore.TabIndex = 0;
			cboUserStore.SelectedIndexChanged += new System.EventHandler(this.User_Store_SelectedIndexChanged);
				
			// 
			// tabPage3
			// 
			tabPage3.Controls.Add(groupBox13);
			tabPage3.Controls.Add(groupBox12);
			tabPage3.Location = new System.Drawing.Point(4, 22);
			tabPage3.Name = "tabPage3";
			tabPage3.Size = new System.Drawing.Size(580, 290);
			tabPage3.TabIndex = 2;
			tabPage3.Text = "PFX Store";
				
			// 
			// groupBox13
			// 
			groupBox13.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			groupBox13.Controls.Add(lstPFXCerts);
			groupBox13.Location = new System.Drawing.Point(3, 83);
			groupBox13.Name = "groupBox13";
			groupBox13.Size = new System.Drawing.Size(574, 204);
			groupBox13.TabIndex = 1;
			groupBox13.TabStop = false;
			groupBox13.Text = "Certificates";
				
			// 
			// lstPFXCerts
			// 
			lstPFXCerts.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			lstPFXCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 	columnSubject3,
																				 	columnIssuer3,
																				 	columnExpires3});
			lstPFXCerts.Location = new System.Drawing.Point(6, 19);
			lstPFXCerts.Name = "lstPFXCerts";
			lstPFXCerts.MultiSelect = false;
			lstPFXCerts.HideSelection = false;
			lstPFXCerts.FullRowSelect = true;
			lstPFXCerts.Size = new System.Drawing.Size(562, 179);
			lstPFXCerts.TabIndex = 0;
			lstPFXCerts.View = System.Windows.Forms.View.Details;
			lstPFXCerts.Click += new System.EventHandler(this.Item_Click);
			
			// 
			// columnSubject3
			// 
			columnSubject3.Text = "Issued To";
			columnSubject3.Width = 204;
				
			// 
			// columnIssuer3
			// 
			columnIssuer3.Text = "Issued By";
			columnIssuer3.Width = 204;
				
			// 
			// columnExpires3
			// 
			columnExpires3.Text = "Expiration Date";
			columnExpires3.Width = 150;
				
			// 
			// groupBox12
			// 
			groupBox12.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox12.Controls.Add(label7);
			groupBox12.Controls.Add(txtPFXPath);
			groupBox12.Controls.Add(txtPFXPW);
			groupBox12.Controls.Add(bPFXBrowse);
			groupBox12.Controls.Add(label5);
			groupBox12.Controls.Add(bPFXOpen);
			groupBox12.Location = new System.Drawing.Point(3, 3);
			groupBox12.Name = "groupBox12";
			groupBox12.Size = new System.Drawing.Size(574, 74);
			groupBox12.TabIndex = 0;
			groupBox12.TabStop = false;
			groupBox12.Text = "PFX File";
				
			// 
			// label7
			// 
			label7.Location = new System.Drawing.Point(6, 50);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(120, 13);
			label7.TabIndex = 3;
			label7.Text = "Password (Optional):";
				
			// 
			// txtPFXPath
			// 
			txtPFXPath.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			txtPFXPath.Location = new System.Drawing.Point(132, 18);
			txtPFXPath.Name = "txtPFXPath";
			txtPFXPath.Size = new System.Drawing.Size(355, 20);
			txtPFXPath.TabIndex = 1;
				
			// 
			// txtPFXPW
			// 
			txtPFXPW.Location = new System.Drawing.Point(132, 47);
			txtPFXPW.Name = "txtPFXPW";
			txtPFXPW.PasswordChar = '*';
			txtPFXPW.Size = new System.Drawing.Size(200, 20);
			txtPFXPW.TabIndex = 4;
				
			// 
			// bPFXBrowse
			// 
			bPFXBrowse.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			bPFXBrowse.Location = new System.Drawing.Point(493, 16);
			bPFXBrowse.Name = "bPFXBrowse";
			bPFXBrowse.Size = new System.Drawing.Size(75, 23);
			bPFXBrowse.TabIndex = 2;
			bPFXBrowse.Text = "Browse...";
			bPFXBrowse.Click += new System.EventHandler(Browse_Click);
				
			// 
			// label5
			// 
			label5.Location = new System.Drawing.Point(6, 21);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(120, 13);
			label5.TabIndex = 0;
			label5.Text = "PFX File Location:";
				
			// 
			// bPFXOpen
			// 
			bPFXOpen.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			bPFXOpen.Location = new System.Drawing.Point(493, 45);
			bPFXOpen.Name = "bPFXOpen";
			bPFXOpen.Size = new System.Drawing.Size(75, 23);
			bPFXOpen.TabIndex = 5;
			bPFXOpen.Text = "Open";
			bPFXOpen.Click += new System.EventHandler(Open_File);
				
			// 
			// tabPage4
			// 
			tabPage4.Controls.Add(groupBox14);
			tabPage4.Controls.Add(groupBox15);
			tabPage4.Location = new System.Drawing.Point(4, 22);
			tabPage4.Name = "tabPage4";
			tabPage4.Size = new System.Drawing.Size(580, 290);
			tabPage4.TabIndex = 3;
			tabPage4.Text = "PEM";
				
			// 
			// groupBox14
			// 
			groupBox14.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox14.Controls.Add(label8);
			groupBox14.Controls.Add(txtPEMPW);
			groupBox14.Controls.Add(label4);
			groupBox14.Controls.Add(bPEMOpen);
			groupBox14.Controls.Add(txtPEMPath);
			groupBox14.Controls.Add(bPEMBrowse);
			groupBox14.Location = new System.Drawing.Point(3, 3);
			groupBox14.Name = "groupBox14";
			groupBox14.Size = new System.Drawing.Size(574, 74);
			groupBox14.TabIndex = 0;
			groupBox14.TabStop = false;
			groupBox14.Text = "PEM File";
				
			// 
			// label8
			// 
			label8.Location = new System.Drawing.Point(6, 50);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(120, 13);
			label8.TabIndex = 3;
			label8.Text = "Password (Optional):";
				
			// 
			// txtPEMPW
			// 
			txtPEMPW.Location = new System.Drawing.Point(132, 47);
			txtPEMPW.Name = "txtPEMPW";
			txtPEMPW.PasswordChar = '*';
			txtPEMPW.Size = new System.Drawing.Size(200, 20);
			txtPEMPW.TabIndex = 4;
				
			// 
			// label4
			// 
			label4.Location = new System.Drawing.Point(6, 21);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(120, 13);
			label4.TabIndex = 0;
			label4.Text = "PEM File Location:";
				
			// 
			// bPEMOpen
			// 
			bPEMOpen.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			bPEMOpen.Location = new System.Drawing.Point(493, 45);
			bPEMOpen.Name = "bPEMOpen";
			bPEMOpen.Size = new System.Drawing.Size(75, 23);
			bPEMOpen.TabIndex = 5;
			bPEMOpen.Text = "Open";
			bPEMOpen.Click += new System.EventHandler(Open_File);
				
			// 
			// txtPEMPath
			// 
			txtPEMPath.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			txtPEMPath.Location = new System.Drawing.Point(132, 18);
			txtPEMPath.Name = "txtPEMPath";
			txtPEMPath.Size = new System.Drawing.Size(355, 20);
			txtPEMPath.TabIndex = 1;
				
			// 
			// bPEMBrowse
			// 
			bPEMBrowse.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			bPEMBrowse.Location = new System.Drawing.Point(493, 16);
			bPEMBrowse.Name = "bPEMBrowse";
			bPEMBrowse.Size = new System.Drawing.Size(75, 23);
			bPEMBrowse.TabIndex = 2;
			bPEMBrowse.Text = "Browse...";
			bPEMBrowse.Click += new System.EventHandler(Browse_Click);
				
			// 
			// groupBox15
			// 
			groupBox15.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			groupBox15.Controls.Add(txtPEMData);
			groupBox15.Location = new System.Drawing.Point(3, 83);
			groupBox15.Name = "groupBox15";
			groupBox15.Size = new System.Drawing.Size(574, 204);
			groupBox15.TabIndex = 1;
			groupBox15.TabStop = false;
			groupBox15.Text = "PEM-Encoded Key";
				
			// 
			// txtPEMData
			// 
			txtPEMData.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			txtPEMData.Font = new System.Drawing.Font("Courier New", 8.25F);
			txtPEMData.Location = new System.Drawing.Point(6, 19);
			txtPEMData.Multiline = true;
			txtPEMData.Name = "txtPEMData";
			txtPEMData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			txtPEMData.Size = new System.Drawing.Size(562, 179);
			txtPEMData.TabIndex = 0;
				
			// 
			// tabPage5
			// 
			tabPage5.Controls.Add(groupBox18);
			tabPage5.Controls.Add(groupBox19);
			tabPage5.Location = new System.Drawing.Point(4, 22);
			tabPage5.Name = "tabPage5";
			tabPage5.Size = new System.Drawing.Size(580, 290);
			tabPage5.TabIndex = 4;
			tabPage5.Text = "Public Key / Certificate";
				
			// 
			// groupBox18
			// 
			groupBox18.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			groupBox18.Controls.Add(txtPubKeyData);
			groupBox18.Location = new System.Drawing.Point(3, 55);
			groupBox18.Name = "groupBox18";
			groupBox18.Size = new System.Drawing.Size(574, 232);
			groupBox18.TabIndex = 1;
			groupBox18.TabStop = false;
			groupBox18.Text = "Public Key Data";
				
			// 
			// txtPubKeyData
			// 
			txtPubKeyData.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			txtPubKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			txtPubKeyData.Location = new System.Drawing.Point(6, 19);
			txtPubKeyData.Multiline = true;
			txtPubKeyData.Name = "txtPubKeyData";
			txtPubKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			txtPubKeyData.Size = new System.Drawing.Size(562, 207);
			txtPubKeyData.TabIndex = 0;
			txtPubKeyData.ModifiedChanged += new System.EventHandler(Public_Key_Data_Modified);
				
			// 
			// groupBox19
			// 
			groupBox19.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox19.Controls.Add(button8);
			groupBox19.Controls.Add(txtPubKeyPath);
			groupBox19.Controls.Add(button7);
			groupBox19.Location = new System.Drawing.Point(3, 3);
			groupBox19.Name = "groupBox19";
			groupBox19.Size = new System.Drawing.Size(574, 46);
			groupBox19.TabIndex = 0;
			groupBox19.TabStop = false;
			groupBox19.Text = "Public Key";
				
			// 
			// button8
			// 
			button8.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			button8.Location = new System.Drawing.Point(493, 17);
			button8.Name = "button8";
			button8.Size = new System.Drawing.Size(75, 23);
			button8.TabIndex = 2;
			button8.Text = "Open";
			button8.Click += new System.EventHandler(Open_File);
				
			// 
			// txtPubKeyPath
			// 
			txtPubKeyPath.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			txtPubKeyPath.Location = new System.Drawing.Point(6, 19);
			txtPubKeyPath.Name = "txtPubKeyPath";
			txtPubKeyPath.Size = new System.Drawing.Size(400, 20);
			txtPubKeyPath.TabIndex = 0;
				
			// 
			// button7
			// 
			button7.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			button7.Location = new System.Drawing.Point(412, 17);
			button7.Name = "button7";
			button7.Size = new System.Drawing.Size(75, 23);
			button7.TabIndex = 1;
			button7.Text = "Browse...";
			button7.Click += new System.EventHandler(Browse_Click);
				
			// 
			// tabPage6
			// 
			tabPage6.Controls.Add(groupBox16);
			tabPage6.Controls.Add(groupBox17);
			tabPage6.Location = new System.Drawing.Point(4, 22);
			tabPage6.Name = "tabPage6";
			tabPage6.Size = new System.Drawing.Size(580, 290);
			tabPage6.TabIndex = 5;
			tabPage6.Text = "SSH Public Key";
				
			// 
			// groupBox17
			// 
			groupBox17.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			groupBox17.Controls.Add(txtSSHKeyData);
			groupBox17.Location = new System.Drawing.Point(3, 55);
			groupBox17.Name = "groupBox17";
			groupBox17.Size = new System.Drawing.Size(574, 232);
			groupBox17.TabIndex = 1;
			groupBox17.TabStop = false;
			groupBox17.Text = "SSH Public Key Data";
				
			// 
			// txtSSHKeyData
			// 
			txtSSHKeyData.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			txtSSHKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			txtSSHKeyData.Location = new System.Drawing.Point(6, 19);
			txtSSHKeyData.Multiline = true;
			txtSSHKeyData.Name = "txtSSHKeyData";
			txtSSHKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			txtSSHKeyData.Size = new System.Drawing.Size(562, 207);
			txtSSHKeyData.TabIndex = 0;
			txtSSHKeyData.ModifiedChanged += new System.EventHandler(SSH_Key_Data_Modified);
				
			// 
			// groupBox16
			// 
			groupBox16.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox16.Controls.Add(button9);
			groupBox16.Controls.Add(txtSSHKeyPath);
			groupBox16.Controls.Add(button10);
			groupBox16.Location = new System.Drawing.Point(3, 3);
			groupBox16.Name = "groupBox16";
			groupBox16.Size = new System.Drawing.Size(574, 46);
			groupBox16.TabIndex = 0;
			groupBox16.TabStop = false;
			groupBox16.Text = "SSH Public Key";
				
			// 
			// button9
			// 
			button9.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			button9.Location = new System.Drawing.Point(493, 17);
			button9.Name = "button9";
			button9.Size = new System.Drawing.Size(75, 23);
			button9.TabIndex = 2;
			button9.Text = "Open";
			button9.Click += new System.EventHandler(Open_File);
				
			// 
			// txtSSHKeyPath
			// 
			txtSSHKeyPath.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			txtSSHKeyPath.Location = new System.Drawing.Point(6, 19);
			txtSSHKeyPath.Name = "txtSSHKeyPath";
			txtSSHKeyPath.Size = new System.Drawing.Size(400, 20);
			txtSSHKeyPath.TabIndex = 0;
				
			// 
			// button10
			// 
			button10.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			button10.Location = new System.Drawing.Point(412, 17);
			button10.Name = "button10";
			button10.Size = new System.Drawing.Size(75, 23);
			button10.TabIndex = 1;
			button10.Text = "Browse...";
			button10.Click += new System.EventHandler(Browse_Click);
			
			// 
			// CertificateSelectorForm
			// 
			AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = this.bCancel;
			ClientSize = new System.Drawing.Size(612, 369);
			Controls.Add(tabControl);
			Controls.Add(bOK);
			Controls.Add(bCreate);
			Controls.Add(bClear);
			Controls.Add(bCancel);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			tabControl.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			groupBox11.ResumeLayout(false);
			groupBox8.ResumeLayout(false);
			groupBox7.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			groupBox10.ResumeLayout(false);
			groupBox9.ResumeLayout(false);
			tabPage3.ResumeLayout(false);
			groupBox13.ResumeLayout(false);
			groupBox12.ResumeLayout(false);
			groupBox12.PerformLayout();
			tabPage4.ResumeLayout(false);
			groupBox14.ResumeLayout(false);
			groupBox14.PerformLayout();
			groupBox15.ResumeLayout(false);
			groupBox15.PerformLayout();
			tabPage5.ResumeLayout(false);
			groupBox18.ResumeLayout(false);
			groupBox18.PerformLayout();
			groupBox19.ResumeLayout(false);
			groupBox19.PerformLayout();
			tabPage6.ResumeLayout(false);
			groupBox17.ResumeLayout(false);
			groupBox17.PerformLayout();
			groupBox16.ResumeLayout(false);
			groupBox16.PerformLayout();
			ResumeLayout(false);
			
		}

		/// <summary>
		/// Selection is cleared in all three certificate lists, not only the visible one.
		/// </summary>
		void Clear_Click(object sender, System.EventArgs e)
		{						
			lstCerts.SelectedItems.Clear();
			lstUserCerts.SelectedItems.Clear();
			lstPFXCerts.SelectedItems.Clear();		
			selectedEntry = null;
			bClear.Enabled = false;
		}

		/// <summary>
		/// OK goes off on every tab change, but reloading a store sets the combo to index 0, whose
		/// handler fills the list and selects the first row, so OK comes back on when the store has
		/// certificates.
		/// </summary>
		void Tabs_SelectionChanged(object sender, System.EventArgs e)
		{			
			this.bOK.Enabled = false;
			this.bCreate.Visible = false;

			if (tabControl.SelectedTab == tabPage1)
			{				
				bCreate.Visible = true;
				this.Load_X509_Stores(1, cboStore);
			}
			else
			{
				if (tabControl.SelectedTab == tabPage2)
				{
					this.Load_User_Stores();
				}
			}
		}
		
		void ICertificateCallback.G(byte[] data, string name, string value, string detail, int first, int second) {}
		
		/// <summary>
		/// In private key mode an entry without a private key is skipped; each kept entry is built
		/// from the generator's current values plus the name passed in.
		/// </summary>
		void ICertificateCallback.M(byte[] data, string name, string value, string detail, bool hasPrivateKey) 
		{
            if (privateKeyMode && !hasPrivateKey) return;

			entries.Add(new CertificateEntry(generator.Q(), generator.T(), generator.n(), name));
		}

		void ICertificateCallback.C(string text, int code, string value, int flags) {}
		void ICertificateCallback.KR(int code, string message) {}
		/// <summary>
		/// Gathers store names for Load_X509_Stores while the generator enumerates.
		/// </summary>
		void ICertificateCallback.GP(string storeName) {storeNames.Add(storeName);}

		protected CertificateEntry GetSelectedEntry() {return selectedEntry;}

		/// <summary>
		/// Works in two passes: the value of entry.n() picks the tab, stores are loaded, then the
		/// same value decides how the store, file or text is restored and the row re-selected. A
		/// null entry opens System Store, and values not listed leave the current tab. Errors are
		/// shown in a message box, not thrown.
		/// </summary>
		protected void SetSelectedEntry(CertificateEntry entry)
		{
			try
			{
				if (entry != null)
				{
					switch (entry.n())
					{
						case 0:
							tabControl.SelectedTab = tabPage2;
							break;
						case 1:
							tabControl.SelectedTab = tabPage1;
							break;
						case 2:
							tabControl.SelectedTab = tabPage3;
							break;
						case 6:
							tabControl.SelectedTab = tabPage4;
							break;
						case 8: 
						case 9:
							tabControl.SelectedTab = tabPage5;
							break;
						case 10:
							tabControl.SelectedTab = tabPage6;
							break;
					}
				}
				else
				{
					tabControl.SelectedTab = tabPage1;
				}
						
				// Called directly because selecting the already-current tab raises no event, and
				// the store combos must be filled before the second switch sets SelectedItem.
				Tabs_SelectionChanged(null, null);

				if (entry != null)
				{
					switch (entry.n())
					{
						case 0:
							// Setting SelectedItem to a different store raises
							// SelectedIndexChanged, which reloads lstUserCerts before
							// Set_Item_Selected searches it.
							cboUserStore.SelectedItem = KeyTextConverter.Si(entry.V());
							Set_Item_Selected(lstUserCerts, entry);
							break;
						case 1:
							cboStore.SelectedItem = KeyTextConverter.Si(entry.V());
							Set_Item_Selected(lstCerts, entry);
							break;
						case 2:
							this.txtPFXPath.Text = KeyTextConverter.Si(entry.V());
							this.txtPFXPW.Text = entry.g();
							// The PFX file is reopened with the path and password kept in the
							// entry, so the list exists before the row is matched.
							this.Load_PFX_Certs(2, this.txtPFXPath.Text, this.txtPFXPW.Text);
							this.Set_Items(this.lstPFXCerts);
							this.Set_Item_Selected(this.lstPFXCerts, entry);
							break;
						case 6:
							this.Load_PEM_Cert(entry);
							break;
						case 8:
                        case 9:
							this.Load_Public_Key(entry);
							break;
						case 10:
							this.Load_SSH_Public_Key(entry);
							break;
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void Load_User_Stores()
		{
			string domain = System.Environment.UserDomainName;
			string user = System.Environment.UserName;

			if (domain.Length > 0)
			{
				lblCurUser.Text = domain + "\\" + user;
			}
			else
			{
				lblCurUser.Text = user;
			}

			this.Load_X509_Stores(0, this.cboUserStore);
		}

		void Load_X509_Stores(int storeType, System.Windows.Forms.ComboBox comboBox)
		{
			this.storeNames.Clear();
			comboBox.Items.Clear();

			// Store type 0 enumerates the user stores and 1 the system stores; any other value
			// skips the enumeration call, leaving the combo empty.
			this.generator.j(storeType);

			switch (storeType)
			{
				case 0:			
					this.generator.OO();
					break;
				case 1:			
					this.generator.OA();
					break;
			}

			string storeName;
			
			foreach (object item in storeNames)
			{
				storeName = (string)item;
				comboBox.Items.Add(storeName);
			}
			
			if (comboBox.Items.Count > 0)
			{
				// Selecting index 0 fires the combo's SelectedIndexChanged, which loads that
				// store's certificates right away.
				comboBox.SelectedIndex = 0;
			}

			this.storeNames.Clear();
		}
		
		/// <summary>
		/// Only prepares the generator for store type 0 (user), 1 (system) or 2 (PFX file); the
		/// list is filled only by a following Set_Items.
		/// </summary>
		void Load_PFX_Certs(int storeType, string store, string password)
		{
			this.generator.j(storeType);
			this.generator.S(password);
			this.generator.b(KeyTextConverter.SE(store));
		}
		
		void User_Store_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Certificate stores are opened with an empty password.
			Load_PFX_Certs(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			Set_Items(lstUserCerts);
		}

		void System_Store_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Load_PFX_Certs(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			Set_Items(lstCerts);
		}

		/// <summary>
		/// The list is rebuilt from entries collected by M during generator.OK(); each row keeps
		/// its CertificateEntry in Tag for Item_Click and Set_Item_Selected. The first row is
		/// selected at the end, so a non-empty list enables OK on its own.
		/// </summary>
		void Set_Items(System.Windows.Forms.ListView list)
		{
			System.Windows.Forms.ListViewItem item;

			list.Items.Clear();
			list.Focus();
				
			entries.Clear();
			this.generator.OK();
			
			foreach (CertificateEntry entry in entries)
			{
				item = new System.Windows.Forms.ListViewItem();
				item.Text = entry.aq();
				item.SubItems.Add(entry.aS());
				item.SubItems.Add(FormatExpirationDate(entry.aB()));
				item.Tag = entry;
				list.Items.Add(item);
			}

			entries.Clear();

			if (list.Items.Count > 0)
			{
				this.Set_Item_Selected(list, (CertificateEntry)list.Items[0].Tag);
			}
		}

		void Item_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;

			// A click that leaves no row selected keeps the previous selection and button states.
			if ((list != null) && (list.SelectedItems.Count > 0))
			{
				selectedEntry = (CertificateEntry)list.SelectedItems[0].Tag;
				this.generator.D(selectedEntry);
				bClear.Enabled = bOK.Enabled = true;
			}
		}

		/// <summary>
		/// Rows are matched by comparing aq() values through KeyTextConverter.pv, not by reference,
		/// so an entry from before a reload can find its new row. With MultiSelect off, the last
		/// matching row stays selected and becomes selectedEntry; with no match the list is left
		/// unselected and selectedEntry is unchanged.
		/// </summary>
		void Set_Item_Selected(System.Windows.Forms.ListView list, CertificateEntry target)
		{
			list.SelectedItems.Clear();
			list.Focus();

			foreach (System.Windows.Forms.ListViewItem item in list.Items)
			{
				CertificateEntry entry = (CertificateEntry)item.Tag;
					
				if (KeyTextConverter.pv(target.aq(), entry.aq()))
				{
					item.Selected = true;
					item.Focused = true;
					selectedEntry = entry;

					bClear.Enabled = bOK.Enabled = true;
				}
			}
		}

		void Browse_Click(object sender, System.EventArgs e)
		{
			if (sender == bPFXBrowse)
			{
				this.Open_File_Dialog(txtPFXPath, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == button7)
			{
				this.Open_File_Dialog(txtPubKeyPath, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == button10)
			{
				this.Open_File_Dialog(txtSSHKeyPath, "SSH Public Key Files (*)|*");
			}
			else
			{
				// The final branch serves bPEMBrowse; its filter depends on the form's mode.
				if (privateKeyMode)
				{
					this.Open_File_Dialog(txtPEMPath, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
				}
				else
				{
					this.Open_File_Dialog(txtPEMPath, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
				}
			}
		}

		void Open_File_Dialog(System.Windows.Forms.TextBox textBox, string filter)
		{
			// "All Files" is always appended, so "PFX Files (*.pfx;*.p12)|*.pfx;*.p12" becomes a
			// two-entry filter; cancelling the dialog leaves the text box as it was.
			openFileDialog.Filter = filter + "|All Files (*.*)|*.*";

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = openFileDialog.FileName;
			}
		}

		void Load_PEM_Cert(CertificateEntry entry)
		{
			this.txtPEMPath.Text = KeyTextConverter.Si(entry.V());
			this.txtPEMPW.Text = entry.g();

			// The text from af() is shown, followed on a new line by the decoded m() text when
			// that is not empty.
			string pem = entry.af();
			txtPEMData.Text = entry.af();
			string extra = KeyTextConverter.Si(entry.m());

			if (extra.Length > 0)
			{
				txtPEMData.Text += "\r\n" + extra;
			}

			selectedEntry = entry;
			bClear.Enabled = bOK.Enabled = true;
		}

		void Public_Key_Data_Modified(object sender, System.EventArgs e)
		{
			// ModifiedChanged also fires when Modified drops back to false, so only a change to
			// true, meaning a user edit, is handled.
			if (txtPubKeyData.Modified)
			{
				try
				{
					string text = txtPubKeyData.Text;

					if (text.Length == 0)
					{
						this.Load_Public_Key(null);
					}
					else
					{
						this.Load_Public_Key(new CertificateEntry(KeyTextConverter.SE(text)));
					}
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Resetting Modified after a failed parse lets the next edit raise
					// ModifiedChanged again.
					txtPubKeyData.Modified = false;
				}
			}
		}

		void Load_Public_Key(CertificateEntry entry)
		{
			if (entry != null)
			{
				// Entries reporting 8 show a path from V() and data from m(); others, such as
				// those built from pasted text, show V() as the data with no path.
				if (entry.n() == 8)
				{
					this.txtPubKeyPath.Text = KeyTextConverter.Si(entry.V());
					this.txtPubKeyData.Text = KeyTextConverter.Si(entry.m());
				}
				else
				{
					this.txtPubKeyPath.Text = "";
					this.txtPubKeyData.Text = KeyTextConverter.Si(entry.V());
				}

				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				// Empty input leaves nothing selected, so OK and Clear are disabled.
				bClear.Enabled = bOK.Enabled = false;
			}

			// Reset so the next user edit raises ModifiedChanged again.
			txtPubKeyData.Modified = false;
			selectedEntry = entry;
		}

		void SSH_Key_Data_Modified(object sender, System.EventArgs e)
		{
			if (this.txtSSHKeyData.Modified)
			{
				try
				{
					string text = this.txtSSHKeyData.Text;

					if (text.Length == 0)
					{
						this.Load_SSH_Public_Key(null);
					}
					else
					{
						// Pasted SSH key text is wrapped the same way Open_File wraps a key file
						// path, with 10 as the first argument.
						this.Load_SSH_Public_Key(new CertificateEntry(10, KeyTextConverter.SE(text), "", "*"));
					}
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.txtSSHKeyData.Modified = false;
				}
			}
		}

		void Load_SSH_Public_Key(CertificateEntry entry)
		{
			if (entry != null)
			{
				this.txtSSHKeyData.Text = KeyTextConverter.Si(entry.m());
				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}

			// Reset so the next user edit raises ModifiedChanged again.
			this.txtSSHKeyData.Modified = false;
			selectedEntry = entry;
		}

		void Open_File(object sender, System.EventArgs e)
		{
			try
			{
				if (sender == bPFXOpen)
				{
					Load_PFX_Certs(2, this.txtPFXPath.Text, this.txtPFXPW.Text);
					Set_Items(this.lstPFXCerts);
				}
				else if (sender == bPEMOpen)
				{
					// A PEM file is loaded at once from the typed path and password; no list is
					// involved.
					Load_PEM_Cert(new CertificateEntry(6, this.txtPEMPath.Text, this.txtPEMPW.Text, "*"));
				}
				else if (sender == button8)
				{
					this.Load_Public_Key(new CertificateEntry(txtPubKeyPath.Text));
				}
				else if (sender == button9)
				{
					this.Load_SSH_Public_Key(new CertificateEntry(10, this.txtSSHKeyPath.Text, "", "*"));
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void Change_User(object sender, System.EventArgs e)
		{
			try
			{
				ChangeUserDialog advisor = new ChangeUserDialog();

				if (advisor.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					// After the dialog's values are passed to userManager, the user stores are
					// enumerated again so the combo and label reflect the change.
					userManager.Q(advisor.m(), advisor.c());
					this.Load_User_Stores();
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void Create_Click(object sender, System.EventArgs e)
		{
			// Creation runs only when the operating system major version is above 5; otherwise the
			// user is pointed to makecert.exe.
			if (System.Environment.OSVersion.Version.Major > 5)
			{
				try
				{
				// A separate generator is used, so this.generator keeps the store type and store
				// set by the system store combo.
				CertificateGenerator cert = new CertificateGenerator(null, new object());
				((IProviderOptions)cert).b("UsePlatformSecurityAPI=false");	
				cert.D(new CertificateEntry());
				cert.D().j("1.3.6.1.5.5.7.3.1");
				cert.j(1);
				// The certificate goes into the selected system store, and lstCerts is reloaded below.
				cert.b(KeyTextConverter.SW((string)cboStore.SelectedItem));
				cert.m(1825);
				cert.a("sha256");
				// Next(int.MaxValue) yields a value from 0 to int.MaxValue - 1.
				cert.k("CN=MelmeTroServer", new System.Random().Next(int.MaxValue));
				((IProviderOptions)cert).b("UsePlatformSecurityAPI=true");
				
				// Reloads through this.generator, still set to the selected system store, then
				// selects the row whose aq() matches the new certificate's entry.
				this.Set_Items(lstCerts);

				if (lstCerts.Items.Count > 0)
				{
					this.Set_Item_Selected(lstCerts, cert.D());
				}
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
		}
	}
}
