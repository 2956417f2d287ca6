/*
 * Lets the user pick a certificate or key from one of several sources and keeps the choice in
 * m_cert, which GetSelectedEntry returns. The sources are a system store, a user store, a PFX
 * file, a PEM file, public key or certificate data, and SSH public key data. The form passes
 * itself to CertificateManager as its ICertificateCallback. Store names added through Wt land in
 * m_containers, and entries added through y land in m_certs; LoadStores and ReloadCertificates
 * read those buffers and move them into combo boxes and list views. Changing the tab, the store or
 * the list selection runs through these methods, and paths that settle on an entry enable OK and
 * Clear. The constructor's mode argument decides which tabs remain and which entries y keeps.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Records {
    /// <summary>
    /// Summary description for CertificateSelectorForm.
    /// </summary>
    internal class CertificateSelectorForm : Form, ICertificateCallback {
        /// <summary>
        /// Builds every tab and control. OK and Clear start disabled and are enabled only once an
        /// entry is chosen. The OK and Cancel buttons carry DialogResult values, and the form maps
        /// Enter to OK and Esc to Cancel. The three certificate list views share certList_Click.
        /// The four Open buttons share bPEMOpen_Click and the four Browse buttons share
        /// bPFXBrowse_Click; both handlers branch on the sender, so a new button needs a branch
        /// there as well.
        /// </summary>
        private void InitializeComponent() {
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.bClear = new System.Windows.Forms.Button();
            this.bCreateCert = new System.Windows.Forms.Button();
            this.m_ofd = new System.Windows.Forms.OpenFileDialog();
            this.tabControl0 = new System.Windows.Forms.TabControl();
            this.tabPageSysStore = new System.Windows.Forms.TabPage();
            this.gbSysCerts = new System.Windows.Forms.GroupBox();
            this.lvSysCerts = new System.Windows.Forms.ListView();
            this.m_chIssuedTo = new System.Windows.Forms.ColumnHeader();
            this.chIssuedBy = new System.Windows.Forms.ColumnHeader();
            this.chExpiration = new System.Windows.Forms.ColumnHeader();
            this.gbSysStore = new System.Windows.Forms.GroupBox();
            this.cmbSysStore = new System.Windows.Forms.ComboBox();
            this.tabPageUserStore = new System.Windows.Forms.TabPage();
            this.gbUser = new System.Windows.Forms.GroupBox();
            this.lCurrentUser = new System.Windows.Forms.Label();
            this.bChangeUser = new System.Windows.Forms.Button();
            this.gbUserCerts = new System.Windows.Forms.GroupBox();
            this.lvUserCerts = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.gbUserStore = new System.Windows.Forms.GroupBox();
            this.cmbUser = new System.Windows.Forms.ComboBox();
            this.tabPagePFXStore = new System.Windows.Forms.TabPage();
            this.gbPFXCerts = new System.Windows.Forms.GroupBox();
            this.lvPFXCerts = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.gbPFX = new System.Windows.Forms.GroupBox();
            this.lPFXPassword = new System.Windows.Forms.Label();
            this.tiPFXPath = new System.Windows.Forms.TextBox();
            this.tiPFXP = new System.Windows.Forms.TextBox();
            this.bPFXBrowse = new System.Windows.Forms.Button();
            this.lPFXPath = new System.Windows.Forms.Label();
            this.bPFXOpen = new System.Windows.Forms.Button();
            this.tabPagePEM = new System.Windows.Forms.TabPage();
            this.gbPEM = new System.Windows.Forms.GroupBox();
            this.lPEMPassword = new System.Windows.Forms.Label();
            this.tiPEMPassword = new System.Windows.Forms.TextBox();
            this.lPEMPath = new System.Windows.Forms.Label();
            this.bPEMOpen = new System.Windows.Forms.Button();
            this.tiPEMPath = new System.Windows.Forms.TextBox();
            this.bPEMBrowse = new System.Windows.Forms.Button();
            this.gbPEMKey = new System.Windows.Forms.GroupBox();
            this.tiPEM = new System.Windows.Forms.TextBox();
            this.tabPagePlainText = new System.Windows.Forms.TabPage();
            this.gbPubPriKey = new System.Windows.Forms.GroupBox();
            this.tiPKD = new System.Windows.Forms.TextBox();
            this.gbKeyFile = new System.Windows.Forms.GroupBox();
            this.bPKFOpen = new System.Windows.Forms.Button();
            this.tiPKF = new System.Windows.Forms.TextBox();
            this.bPKFBrowse = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.gbSSHPublicKey = new System.Windows.Forms.GroupBox();
            this.tiSSH = new System.Windows.Forms.TextBox();
            this.gbSSHKeyFile = new System.Windows.Forms.GroupBox();
            this.bSSHKeyOpen = new System.Windows.Forms.Button();
            this.tiSSHFile = new System.Windows.Forms.TextBox();
            this.bSSHFileBrowse = new System.Windows.Forms.Button();
            this.tabControl0.SuspendLayout();
            this.tabPageSysStore.SuspendLayout();
            this.gbSysCerts.SuspendLayout();
            this.gbSysStore.SuspendLayout();
            this.tabPageUserStore.SuspendLayout();
            this.gbUser.SuspendLayout();
            this.gbUserCerts.SuspendLayout();
            this.gbUserStore.SuspendLayout();
            this.tabPagePFXStore.SuspendLayout();
            this.gbPFXCerts.SuspendLayout();
            this.gbPFX.SuspendLayout();
            this.tabPagePEM.SuspendLayout();
            this.gbPEM.SuspendLayout();
            this.gbPEMKey.SuspendLayout();
            this.tabPagePlainText.SuspendLayout();
            this.gbPubPriKey.SuspendLayout();
            this.gbKeyFile.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.gbSSHPublicKey.SuspendLayout();
            this.SuspendLayout();

            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(525, 334);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 6;
            this.bCancel.Text = "Cancel";

            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(444, 334);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 5;
            this.bOK.Text = "OK";
            this.bOK.Enabled = false;

            // 
            // bClear
            // 
            this.bClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bClear.Location = new System.Drawing.Point(12, 334);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(75, 23);
            this.bClear.TabIndex = 6;
            this.bClear.Text = "Clear";
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            this.bClear.Enabled = false;

            // 
            // bCreateCert
            // 
            this.bCreateCert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCreateCert.Location = new System.Drawing.Point(93, 334);
            this.bCreateCert.Name = "bCreateCert";
            this.bCreateCert.Size = new System.Drawing.Size(125, 23);
            this.bCreateCert.TabIndex = 6;
            this.bCreateCert.Text = "Create New Certificate";
            this.bCreateCert.Click += new System.EventHandler(this.bCreateCert_Click);

            // 
            // tabControl0
            // 
            this.tabControl0.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl0.Controls.Add(this.tabPageSysStore);
            this.tabControl0.Controls.Add(this.tabPageUserStore);
            this.tabControl0.Controls.Add(this.tabPagePFXStore);
            this.tabControl0.Controls.Add(this.tabPagePEM);
            this.tabControl0.Controls.Add(this.tabPagePlainText);
            this.tabControl0.Controls.Add(this.tabPage1);
            this.tabControl0.Location = new System.Drawing.Point(12, 12);
            this.tabControl0.Name = "tabControl0";
            this.tabControl0.SelectedIndex = 0;
            this.tabControl0.Size = new System.Drawing.Size(588, 316);
            this.tabControl0.TabIndex = 7;
            this.tabControl0.SelectedIndexChanged += new System.EventHandler(this.tabControl0_SelectedIndexChanged);

            // 
            // tabPageSysStore
            // 
            this.tabPageSysStore.Controls.Add(this.gbSysCerts);
            this.tabPageSysStore.Controls.Add(this.gbSysStore);
            this.tabPageSysStore.Location = new System.Drawing.Point(4, 22);
            this.tabPageSysStore.Name = "tabPageSysStore";
            this.tabPageSysStore.Size = new System.Drawing.Size(580, 290);
            this.tabPageSysStore.TabIndex = 0;
            this.tabPageSysStore.Text = "System Store";

            // 
            // gbSysCerts
            // 
            this.gbSysCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbSysCerts.Controls.Add(this.lvSysCerts);
            this.gbSysCerts.Location = new System.Drawing.Point(3, 55);
            this.gbSysCerts.Name = "gbSysCerts";
            this.gbSysCerts.Size = new System.Drawing.Size(574, 232);
            this.gbSysCerts.TabIndex = 1;
            this.gbSysCerts.TabStop = false;
            this.gbSysCerts.Text = "Certificates";

            // 
            // lvSysCerts
            // 
            this.lvSysCerts.AllowColumnReorder = true;
            this.lvSysCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.lvSysCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_chIssuedTo,
            this.chIssuedBy,
            this.chExpiration});
            this.lvSysCerts.Location = new System.Drawing.Point(6, 19);
            this.lvSysCerts.Name = "lvSysCerts";
			this.lvSysCerts.MultiSelect = false;
			this.lvSysCerts.HideSelection = false;
			this.lvSysCerts.FullRowSelect = true;
            this.lvSysCerts.Size = new System.Drawing.Size(562, 207);
            this.lvSysCerts.TabIndex = 0;
            this.lvSysCerts.View = System.Windows.Forms.View.Details;
            this.lvSysCerts.Click += new System.EventHandler(certList_Click);

            // 
            // m_chIssuedTo
            // 
            this.m_chIssuedTo.Text = "Issued To";
            this.m_chIssuedTo.Width = 204;

            // 
            // chIssuedBy
            // 
            this.chIssuedBy.Text = "Issued By";
            this.chIssuedBy.Width = 204;

            // 
            // chExpiration
            // 
            this.chExpiration.Text = "Expiration Date";
            this.chExpiration.Width = 150;

            // 
            // gbSysStore
            // 
            this.gbSysStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbSysStore.Controls.Add(this.cmbSysStore);
            this.gbSysStore.Location = new System.Drawing.Point(3, 3);
            this.gbSysStore.Name = "gbSysStore";
            this.gbSysStore.Size = new System.Drawing.Size(574, 46);
            this.gbSysStore.TabIndex = 0;
            this.gbSysStore.TabStop = false;
            this.gbSysStore.Text = "Store";

            // 
            // cmbSys
            // 
            this.cmbSysStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSysStore.Location = new System.Drawing.Point(6, 19);
            this.cmbSysStore.Name = "cmbSys";
            this.cmbSysStore.Size = new System.Drawing.Size(562, 21);
            this.cmbSysStore.TabIndex = 0;
            this.cmbSysStore.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSysStore.SelectedIndexChanged += new System.EventHandler(this.cmbSysStore_SelectedIndexChanged);

            // 
            // tabPageUserStore
            // 
            this.tabPageUserStore.Controls.Add(this.gbUser);
            this.tabPageUserStore.Controls.Add(this.gbUserCerts);
            this.tabPageUserStore.Controls.Add(this.gbUserStore);
            this.tabPageUserStore.Location = new System.Drawing.Point(4, 22);
            this.tabPageUserStore.Name = "tabPageUserStore";
            this.tabPageUserStore.Size = new System.Drawing.Size(580, 290);
            this.tabPageUserStore.TabIndex = 1;
            this.tabPageUserStore.Text = "User Store";

            // 
            // gbUser
            // 
            this.gbUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.gbUser.Controls.Add(this.lCurrentUser);
            this.gbUser.Controls.Add(this.bChangeUser);
            this.gbUser.Location = new System.Drawing.Point(329, 3);
            this.gbUser.Name = "gbUser";
            this.gbUser.Size = new System.Drawing.Size(248, 46);
            this.gbUser.TabIndex = 1;
            this.gbUser.TabStop = false;
            this.gbUser.Text = "User Account";

            // 
            // lCurrentUser
            // 
            this.lCurrentUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.lCurrentUser.Location = new System.Drawing.Point(6, 22);
            this.lCurrentUser.Name = "lCurrentUser";
            this.lCurrentUser.Size = new System.Drawing.Size(155, 18);
            this.lCurrentUser.TabIndex = 0;
            this.lCurrentUser.Text = "Current User";

            // 
            // bChangeUser
            // 
            this.bChangeUser.Location = new System.Drawing.Point(167, 17);
            this.bChangeUser.Name = "bChangeUser";
            this.bChangeUser.Size = new System.Drawing.Size(75, 23);
            this.bChangeUser.TabIndex = 1;
            this.bChangeUser.Text = "Change...";
            this.bChangeUser.Click += new System.EventHandler(this.bChangeUser_Click);

            // 
            // gbUserCerts
            // 
            this.gbUserCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbUserCerts.Controls.Add(this.lvUserCerts);
            this.gbUserCerts.Location = new System.Drawing.Point(3, 55);
            this.gbUserCerts.Name = "gbUserCerts";
            this.gbUserCerts.Size = new System.Drawing.Size(574, 232);
            this.gbUserCerts.TabIndex = 2;
            this.gbUserCerts.TabStop = false;
            this.gbUserCerts.Text = "Certificates";

            // 
            // lvUserCerts
            // 
            this.lvUserCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.lvUserCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.lvUserCerts.Location = new System.Drawing.Point(6, 19);
            this.lvUserCerts.Name = "lvUserCerts";
			this.lvUserCerts.MultiSelect = false;
			this.lvUserCerts.HideSelection = false;
			this.lvUserCerts.FullRowSelect = true;
            this.lvUserCerts.Size = new System.Drawing.Size(562, 207);
            this.lvUserCerts.TabIndex = 0;
            this.lvUserCerts.View = System.Windows.Forms.View.Details;
            this.lvUserCerts.Click += new System.EventHandler(certList_Click);

            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Issued To";
            this.columnHeader1.Width = 204;

            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Issued By";
            this.columnHeader2.Width = 204;

            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Expiration Date";
            this.columnHeader3.Width = 150;

            // 
            // gbUserStore
            // 
            this.gbUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbUserStore.Controls.Add(this.cmbUser);
            this.gbUserStore.Location = new System.Drawing.Point(3, 3);
            this.gbUserStore.Name = "gbUserStore";
            this.gbUserStore.Size = new System.Drawing.Size(320, 46);
            this.gbUserStore.TabIndex = 0;
            this.gbUserStore.TabStop = false;
            this.gbUserStore.Text = "Store";

            // 
            // cmbUser
            // 
            this.cmbUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.cmbUser.Location = new System.Drawing.Point(6, 19);
            this.cmbUser.Name = "cmbUser";
            this.cmbUser.Size = new System.Drawing.Size(308, 21);
            this.cmbUser.TabIndex = 0;
            this.cmbUser.SelectedIndexChanged += new System.EventHandler(this.cmbUser_SelectedIndexChanged);

            // 
            // tabPagePFXStore
            // 
            this.tabPagePFXStore.Controls.Add(this.gbPFXCerts);
            this.tabPagePFXStore.Controls.Add(this.gbPFX);
            this.tabPagePFXStore.Location = new System.Drawing.Point(4, 22);
            this.tabPagePFXStore.Name = "tabPagePFXStore";
            this.tabPagePFXStore.Size = new System.Drawing.Size(580, 290);
            this.tabPagePFXStore.TabIndex = 2;
            this.tabPagePFXStore.Text = "PFX Store";

            // 
            // gbPFXCerts
            // 
            this.gbPFXCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbPFXCerts.Controls.Add(this.lvPFXCerts);
            this.gbPFXCerts.Location = new System.Drawing.Point(3, 83);
            this.gbPFXCerts.Name = "gbPFXCerts";
            this.gbPFXCerts.Size = new System.Drawing.Size(574, 204);
            this.gbPFXCerts.TabIndex = 1;
            this.gbPFXCerts.TabStop = false;
            this.gbPFXCerts.Text = "Certificates";

            // 
            // lvPFXCerts
            // 
            this.lvPFXCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.lvPFXCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.lvPFXCerts.Location = new System.Drawing.Point(6, 19);
            this.lvPFXCerts.Name = "lvPFXCerts";
			this.lvPFXCerts.MultiSelect = false;
			this.lvPFXCerts.HideSelection = false;
			this.lvPFXCerts.FullRowSelect = true;
            this.lvPFXCerts.Size = new System.Drawing.Size(562, 179);
            this.lvPFXCerts.TabIndex = 0;
            this.lvPFXCerts.View = System.Windows.Forms.View.Details;
            this.lvPFXCerts.Click += new System.EventHandler(certList_Click);

            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Issued To";
            this.columnHeader4.Width = 204;

            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Issued By";
            this.columnHeader5.Width = 204;

            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Expiration Date";
            this.columnHeader6.Width = 150;

            // 
            // gbPFX
            // 
            this.gbPFX.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbPFX.Controls.Add(this.lPFXPassword);
            this.gbPFX.Controls.Add(this.tiPFXPath);
            this.gbPFX.Controls.Add(this.tiPFXP);
            this.gbPFX.Controls.Add(this.bPFXBrowse);
            this.gbPFX.Controls.Add(this.lPFXPath);
            this.gbPFX.Controls.Add(this.bPFXOpen);
            this.gbPFX.Location = new System.Drawing.Point(3, 3);
            this.gbPFX.Name = "gbPFX";
            this.gbPFX.Size = new System.Drawing.Size(574, 74);
            this.gbPFX.TabIndex = 0;
            this.gbPFX.TabStop = false;
            this.gbPFX.Text = "PFX File";

            // 
            // lPFXPassword
            // 
            this.lPFXPassword.Location = new System.Drawing.Point(6, 50);
            this.lPFXPassword.Name = "lPFXPassword";
            this.lPFXPassword.Size = new System.Drawing.Size(120, 13);
            this.lPFXPassword.TabIndex = 3;
            this.lPFXPassword.Text = "Password (Optional):";

            // 
            // tiPFXPath
            // 
            this.tiPFXPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiPFXPath.Location = new System.Drawing.Point(132, 18);
            this.tiPFXPath.Name = "tiPFXPath";
            this.tiPFXPath.Size = new System.Drawing.Size(355, 20);
            this.tiPFXPath.TabIndex = 1;

            // 
            // tiPFXP
            // 
            this.tiPFXP.Location = new System.Drawing.Point(132, 47);
            this.tiPFXP.Name = "tiPFXP";
            this.tiPFXP.PasswordChar = '*';
            this.tiPFXP.Size = new System.Drawing.Size(200, 20);
            this.tiPFXP.TabIndex = 4;

            // 
            // bPFXBrowse
            // 
            this.bPFXBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
            this.bPFXBrowse.Name = "bPFXBrowse";
            this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPFXBrowse.TabIndex = 2;
            this.bPFXBrowse.Text = "Browse...";
            this.bPFXBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);

            // 
            // lPFXPath
            // 
            this.lPFXPath.Location = new System.Drawing.Point(6, 21);
            this.lPFXPath.Name = "lPFXPath";
            this.lPFXPath.Size = new System.Drawing.Size(120, 13);
            this.lPFXPath.TabIndex = 0;
            this.lPFXPath.Text = "PFX File Location:";

            // 
            // bPFXOpen
            // 
            this.bPFXOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
            this.bPFXOpen.Name = "bPFXOpen";
            this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
            this.bPFXOpen.TabIndex = 5;
            this.bPFXOpen.Text = "Open";
            this.bPFXOpen.Click += new System.EventHandler(this.bPEMOpen_Click);

            // 
            // tabPagePEM
            // 
            this.tabPagePEM.Controls.Add(this.gbPEM);
            this.tabPagePEM.Controls.Add(this.gbPEMKey);
            this.tabPagePEM.Location = new System.Drawing.Point(4, 22);
            this.tabPagePEM.Name = "tabPagePEM";
            this.tabPagePEM.Size = new System.Drawing.Size(580, 290);
            this.tabPagePEM.TabIndex = 3;
            this.tabPagePEM.Text = "PEM";

            // 
            // gbPEM
            // 
            this.gbPEM.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbPEM.Controls.Add(this.lPEMPassword);
            this.gbPEM.Controls.Add(this.tiPEMPassword);
            this.gbPEM.Controls.Add(this.lPEMPath);
            this.gbPEM.Controls.Add(this.bPEMOpen);
            this.gbPEM.Controls.Add(this.tiPEMPath);
            this.gbPEM.Controls.Add(this.bPEMBrowse);
            this.gbPEM.Location = new System.Drawing.Point(3, 3);
            this.gbPEM.Name = "gbPEM";
            this.gbPEM.Size = new System.Drawing.Size(574, 74);
            this.gbPEM.TabIndex = 0;
            this.gbPEM.TabStop = false;
            this.gbPEM.Text = "PEM File";

            // 
            // lPEMPassword
            // 
            this.lPEMPassword.Location = new System.Drawing.Point(6, 50);
            this.lPEMPassword.Name = "lPEMPassword";
            this.lPEMPassword.Size = new System.Drawing.Size(120, 13);
            this.lPEMPassword.TabIndex = 3;
            this.lPEMPassword.Text = "Password (Optional):";

            // 
            // tiPEMPassword
            // 
            this.tiPEMPassword.Location = new System.Drawing.Point(132, 47);
            this.tiPEMPassword.Name = "tiPEMPassword";
            this.tiPEMPassword.PasswordChar = '*';
            this.tiPEMPassword.Size = new System.Drawing.Size(200, 20);
            this.tiPEMPassword.TabIndex = 4;

            // 
            // lPEMPath
            // 
            this.lPEMPath.Location = new System.Drawing.Point(6, 21);
            this.lPEMPath.Name = "lPEMPath";
            this.lPEMPath.Size = new System.Drawing.Size(120, 13);
            this.lPEMPath.TabIndex = 0;
            this.lPEMPath.Text = "PEM File Location:";

            // 
            // bPEMOpen
            // 
            this.bPEMOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
            this.bPEMOpen.Name = "bPEMOpen";
            this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
            this.bPEMOpen.TabIndex = 5;
            this.bPEMOpen.Text = "Open";
            this.bPEMOpen.Click += new System.EventHandler(this.bPEMOpen_Click);

            // 
            // tiPEMPath
            // 
            this.tiPEMPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiPEMPath.Location = new System.Drawing.Point(132, 18);
            this.tiPEMPath.Name = "tiPEMPath";
            this.tiPEMPath.Size = new System.Drawing.Size(355, 20);
            this.tiPEMPath.TabIndex = 1;

            // 
            // bPEMBrowse
            // 
            this.bPEMBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
            this.bPEMBrowse.Name = "bPEMBrowse";
            this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPEMBrowse.TabIndex = 2;
            this.bPEMBrowse.Text = "Browse...";
            this.bPEMBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);

            // 
            // gbPEMKey
            // 
            this.gbPEMKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbPEMKey.Controls.Add(this.tiPEM);
            this.gbPEMKey.Location = new System.Drawing.Point(3, 83);
            this.gbPEMKey.Name = "gbPEMKey";
            this.gbPEMKey.Size = new System.Drawing.Size(574, 204);
            this.gbPEMKey.TabIndex = 1;
            this.gbPEMKey.TabStop = false;
            this.gbPEMKey.Text = "PEM-Encoded Key";

            // 
            // tiPEM
            // 
            this.tiPEM.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiPEM.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.tiPEM.Location = new System.Drawing.Point(6, 19);
            this.tiPEM.Multiline = true;
            this.tiPEM.Name = "tiPEM";
            this.tiPEM.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tiPEM.Size = new System.Drawing.Size(562, 179);
            this.tiPEM.TabIndex = 0;

            // 
            // tabPagePlainText
            // 
            this.tabPagePlainText.Controls.Add(this.gbPubPriKey);
            this.tabPagePlainText.Controls.Add(this.gbKeyFile);
            this.tabPagePlainText.Location = new System.Drawing.Point(4, 22);
            this.tabPagePlainText.Name = "tabPagePlainText";
            this.tabPagePlainText.Size = new System.Drawing.Size(580, 290);
            this.tabPagePlainText.TabIndex = 4;
            this.tabPagePlainText.Text = "Public Key / Certificate";

            // 
            // gbPubPriKey
            // 
            this.gbPubPriKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbPubPriKey.Controls.Add(this.tiPKD);
            this.gbPubPriKey.Location = new System.Drawing.Point(3, 55);
            this.gbPubPriKey.Name = "gbPubPriKey";
            this.gbPubPriKey.Size = new System.Drawing.Size(574, 232);
            this.gbPubPriKey.TabIndex = 1;
            this.gbPubPriKey.TabStop = false;
            this.gbPubPriKey.Text = "Public Key Data";

            // 
            // tiPKD
            // 
            this.tiPKD.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiPKD.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tiPKD.Location = new System.Drawing.Point(6, 19);
            this.tiPKD.Multiline = true;
            this.tiPKD.Name = "tiPKD";
            this.tiPKD.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tiPKD.Size = new System.Drawing.Size(562, 207);
            this.tiPKD.TabIndex = 0;
            this.tiPKD.ModifiedChanged += new System.EventHandler(this.tiPKD_ModifiedChanged);

            // 
            // gbKeyFile
            // 
            this.gbKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbKeyFile.Controls.Add(this.bPKFOpen);
            this.gbKeyFile.Controls.Add(this.tiPKF);
            this.gbKeyFile.Controls.Add(this.bPKFBrowse);
            this.gbKeyFile.Location = new System.Drawing.Point(3, 3);
            this.gbKeyFile.Name = "gbKeyFile";
            this.gbKeyFile.Size = new System.Drawing.Size(574, 46);
            this.gbKeyFile.TabIndex = 0;
            this.gbKeyFile.TabStop = false;
            this.gbKeyFile.Text = "Public Key";

            // 
            // bPKFOpen
            // 
            this.bPKFOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPKFOpen.Location = new System.Drawing.Point(493, 17);
            this.bPKFOpen.Name = "bPKFOpen";
            this.bPKFOpen.Size = new System.Drawing.Size(75, 23);
            this.bPKFOpen.TabIndex = 2;
            this.bPKFOpen.Text = "Open";
            this.bPKFOpen.Click += new System.EventHandler(this.bPEMOpen_Click);

            // 
            // tiPKF
            // 
            this.tiPKF.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiPKF.Location = new System.Drawing.Point(6, 19);
            this.tiPKF.Name = "tiPKF";
            this.tiPKF.Size = new System.Drawing.Size(400, 20);
            this.tiPKF.TabIndex = 0;

            // 
            // bPKFBrowse
            // 
            this.bPKFBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPKFBrowse.Location = new System.Drawing.Point(412, 17);
            this.bPKFBrowse.Name = "bPKFBrowse";
            this.bPKFBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPKFBrowse.TabIndex = 1;
            this.bPKFBrowse.Text = "Browse...";
            this.bPKFBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);

            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.gbSSHKeyFile);
            this.tabPage1.Controls.Add(this.gbSSHPublicKey);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(580, 290);
            this.tabPage1.TabIndex = 5;
            this.tabPage1.Text = "SSH Public Key";

            // 
            // gbSSHPublicKey
            // 
            this.gbSSHPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbSSHPublicKey.Controls.Add(this.tiSSH);
            this.gbSSHPublicKey.Location = new System.Drawing.Point(3, 55);
            this.gbSSHPublicKey.Name = "gbSSHPublicKey";
            this.gbSSHPublicKey.Size = new System.Drawing.Size(574, 232);
            this.gbSSHPublicKey.TabIndex = 1;
            this.gbSSHPublicKey.TabStop = false;
            this.gbSSHPublicKey.Text = "SSH Public Key Data";

            // 
            // tiSSH
            // 
            this.tiSSH.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiSSH.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tiSSH.Location = new System.Drawing.Point(6, 19);
            this.tiSSH.Multiline = true;
            this.tiSSH.Name = "tiSSH";
            this.tiSSH.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tiSSH.Size = new System.Drawing.Size(562, 207);
            this.tiSSH.TabIndex = 0;
            this.tiSSH.ModifiedChanged += new System.EventHandler(this.tiSSH_ModifiedChanged);

            // 
            // gbSSHKeyFile
            // 
            this.gbSSHKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.gbSSHKeyFile.Controls.Add(this.bSSHKeyOpen);
            this.gbSSHKeyFile.Controls.Add(this.tiSSHFile);
            this.gbSSHKeyFile.Controls.Add(this.bSSHFileBrowse);
            this.gbSSHKeyFile.Location = new System.Drawing.Point(3, 3);
            this.gbSSHKeyFile.Name = "gbSSHKeyFile";
            this.gbSSHKeyFile.Size = new System.Drawing.Size(574, 46);
            this.gbSSHKeyFile.TabIndex = 0;
            this.gbSSHKeyFile.TabStop = false;
            this.gbSSHKeyFile.Text = "SSH Public Key";

            // 
            // bSSHKeyOpen
            // 
            this.bSSHKeyOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bSSHKeyOpen.Location = new System.Drawing.Point(493, 17);
            this.bSSHKeyOpen.Name = "bSSHKeyOpen";
            this.bSSHKeyOpen.Size = new System.Drawing.Size(75, 23);
            this.bSSHKeyOpen.TabIndex = 2;
            this.bSSHKeyOpen.Text = "Open";
            this.bSSHKeyOpen.Click += new System.EventHandler(this.bPEMOpen_Click);

            // 
            // tiSSHFile
            // 
            this.tiSSHFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tiSSHFile.Location = new System.Drawing.Point(6, 19);
            this.tiSSHFile.Name = "tiSSHFile";
            this.tiSSHFile.Size = new System.Drawing.Size(400, 20);
            this.tiSSHFile.TabIndex = 0;

            // 
            // bSSHFileBrowse
            // 
            this.bSSHFileBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bSSHFileBrowse.Location = new System.Drawing.Point(412, 17);
            this.bSSHFileBrowse.Name = "bSSHFileBrowse";
            this.bSSHFileBrowse.Size = new System.Drawing.Size(75, 23);
            this.bSSHFileBrowse.TabIndex = 1;
            this.bSSHFileBrowse.Text = "Browse...";
            this.bSSHFileBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);

            // 
            // CertificateSelectorForm
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.tabControl0);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCreateCert);
            this.Controls.Add(this.bClear);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select a Public Key or Certificate";
            this.tabControl0.ResumeLayout(false);
            this.tabPageSysStore.ResumeLayout(false);
            this.gbSysCerts.ResumeLayout(false);
            this.gbSysStore.ResumeLayout(false);
            this.tabPageUserStore.ResumeLayout(false);
            this.gbUser.ResumeLayout(false);
            this.gbUserCerts.ResumeLayout(false);
            this.gbUserStore.ResumeLayout(false);
            this.tabPagePFXStore.ResumeLayout(false);
            this.gbPFXCerts.ResumeLayout(false);
            this.gbPFX.ResumeLayout(false);
            this.gbPFX.PerformLayout();
            this.tabPagePEM.ResumeLayout(false);
            this.gbPEM.ResumeLayout(false);
            this.gbPEM.PerformLayout();
            this.gbPEMKey.ResumeLayout(false);
            this.gbPEMKey.PerformLayout();
            this.tabPagePlainText.ResumeLayout(false);
            this.gbPubPriKey.ResumeLayout(false);
            this.gbPubPriKey.PerformLayout();
            this.gbKeyFile.ResumeLayout(false);
            this.gbKeyFile.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.gbSSHPublicKey.ResumeLayout(false);
            this.gbSSHPublicKey.PerformLayout();
            this.gbSSHKeyFile.ResumeLayout(false);
            this.gbSSHKeyFile.PerformLayout();
            this.ResumeLayout(false);

        }

        private void bClear_Click(object sender, EventArgs e) {
            // Clears the selection in all three store lists and forgets the chosen entry. This
            // does not touch the PEM, public key or SSH text boxes.
            this.lvSysCerts.SelectedItems.Clear();
            this.lvUserCerts.SelectedItems.Clear();
            this.lvPFXCerts.SelectedItems.Clear();
            m_cert = null;
            this.bClear.Enabled = false;
        }

        /// <summary>
        /// Uses the invariant culture so that the month abbreviation in the fixed pattern parses
        /// the same way whatever the user's regional settings are.
        /// </summary>
        private static IFormatProvider DateFormatProvider = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Parses a string that must match the pattern exactly, then renders it as a short date in
        /// the current culture. A string of any other shape throws FormatException, and that
        /// exception leaves ReloadCertificates uncaught.
        /// </summary>
        private static string FormatDate(string date) {
            DateTime ret = DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", DateFormatProvider);
            return ret.ToShortDateString();
        }

        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bClear;
        private System.Windows.Forms.Button bCreateCert;
        private System.Windows.Forms.TabControl tabControl0;
        private System.Windows.Forms.TabPage tabPageSysStore;
        private System.Windows.Forms.TabPage tabPageUserStore;
        private System.Windows.Forms.TabPage tabPagePFXStore;
        private System.Windows.Forms.TabPage tabPagePEM;
        private System.Windows.Forms.TabPage tabPagePlainText;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox gbSysStore;
        private System.Windows.Forms.GroupBox gbSysCerts;
        private System.Windows.Forms.ComboBox cmbSysStore;
        private System.Windows.Forms.ListView lvSysCerts;
        private System.Windows.Forms.ColumnHeader m_chIssuedTo;
        private System.Windows.Forms.ColumnHeader chIssuedBy;
        private System.Windows.Forms.ColumnHeader chExpiration;
        private System.Windows.Forms.GroupBox gbUserCerts;
        private System.Windows.Forms.ListView lvUserCerts;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.GroupBox gbUserStore;
        private System.Windows.Forms.ComboBox cmbUser;
        private System.Windows.Forms.GroupBox gbUser;
        private System.Windows.Forms.GroupBox gbPFXCerts;
        private System.Windows.Forms.ListView lvPFXCerts;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.GroupBox gbPFX;
        private System.Windows.Forms.Button bPFXBrowse;
        private System.Windows.Forms.GroupBox gbPEMKey;
        private System.Windows.Forms.TextBox tiPEM;
        private System.Windows.Forms.TextBox tiPFXPath;
        private System.Windows.Forms.Button bPFXOpen;
        private System.Windows.Forms.GroupBox gbPubPriKey;
        private System.Windows.Forms.TextBox tiPKD;
        private System.Windows.Forms.GroupBox gbKeyFile;
        private System.Windows.Forms.Button bPKFOpen;
        private System.Windows.Forms.Button bPKFBrowse;
        private System.Windows.Forms.TextBox tiPKF;
        private System.Windows.Forms.OpenFileDialog m_ofd;
        private System.Windows.Forms.Label lCurrentUser;
        private System.Windows.Forms.Button bChangeUser;
        private System.Windows.Forms.Label lPFXPassword;
        private System.Windows.Forms.TextBox tiPFXP;
        private System.Windows.Forms.Label lPFXPath;
        private System.Windows.Forms.GroupBox gbPEM;
        private System.Windows.Forms.Label lPEMPassword;
        private System.Windows.Forms.TextBox tiPEMPassword;
        private System.Windows.Forms.Label lPEMPath;
        private System.Windows.Forms.Button bPEMOpen;
        private System.Windows.Forms.TextBox tiPEMPath;
        private System.Windows.Forms.Button bPEMBrowse;
        private System.Windows.Forms.GroupBox gbSSHPublicKey;
        private System.Windows.Forms.TextBox tiSSH;
        private System.Windows.Forms.GroupBox gbSSHKeyFile;
        private System.Windows.Forms.Button bSSHKeyOpen;
        private System.Windows.Forms.Button bSSHFileBrowse;
        private System.Windows.Forms.TextBox tiSSHFile;

        /// <summary>
        /// Creates an instance of this form to be used for selecting a public key or certificate.
        /// </summary>
        public CertificateSelectorForm() : this(1) {
        }

        /// <summary>
        /// The current selection. It is set by list clicks, by SelectCertificate and by the Load
        /// methods, and it is returned to callers through GetSelectedEntry.
        /// </summary>
        private CertificateEntry m_cert = null;

        private CertificateManager m_ssl = null;
        private UserAccountManager m_user = null;
        /// <summary>
        /// A scratch buffer, filled only by the y callback. ReloadCertificates clears it before and
        /// after use, so entries outlive it only as list item Tags.
        /// </summary>
        private ArrayList m_certs = new ArrayList();

        /// <summary>
        /// A scratch buffer of store names, filled only by the Wt callback. LoadStores clears it on
        /// entry and again once the names are copied to the combo box.
        /// </summary>
        private ArrayList m_containers = new ArrayList();

        /// <summary>
        /// True for every mode other than 1, which is the private key selection. In that mode y
        /// skips entries whose flag is false, and the PEM Browse button offers private key filters.
        /// </summary>
        private bool m_createForm = false;

        /// <summary>
        /// Creates an instance of this form.
        /// </summary>
        /// <param name="create">1 to select a public key or certificate; any other value selects a private key, 3 limiting the choice to the system store.</param>
        public CertificateSelectorForm(int create) {
            // Mode 1 keeps all six tabs. Any other mode drops the public key and SSH tabs. Mode 3
            // also drops the PEM, PFX and user store tabs, leaving only the system store.
            this.m_createForm = !(create == 1);
            InitializeComponent();                        
            // Must be created before the tab handler runs, because LoadStores and OpenStore call
            // into m_ssl.
            m_ssl = new CertificateManager (this, this);
            m_user = new UserAccountManager();


            if (m_createForm) {
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";
                this.tabControl0.TabPages.Remove (tabPagePlainText);
                this.tabControl0.TabPages.Remove (tabPage1);
                if (create == 3) {
                    this.tabControl0.TabPages.Remove (tabPagePEM);
                    this.tabControl0.TabPages.Remove (tabPagePFXStore);
                    this.tabControl0.TabPages.Remove(tabPageUserStore);
                }
                this.tabControl0.SelectedTab = tabPageSysStore;
            }
            else {
                this.tabControl0.SelectedTab = tabPageUserStore;
            }

            // Called directly because assigning SelectedTab does not raise SelectedIndexChanged
            // when that tab is already selected. In the private key modes the system store tab is
            // first at index 0, so without this call its stores would never load.
            tabControl0_SelectedIndexChanged (null, null);
        }

        /// <summary>
        /// Fires when the selection changes in the various tab pages.  
        /// Update everything and call the list changing function.
        /// </summary>
        private void tabControl0_SelectedIndexChanged(object sender, EventArgs e) {
            // OK is disabled on every tab switch. The store load that follows re-enables it
            // through SelectCertificate when the chosen store has at least one certificate. The
            // other tabs leave OK off until something is opened or typed.
            bOK.Enabled = false;
            bCreateCert.Visible = false;
            if (this.tabControl0.SelectedTab == this.tabPageSysStore) {
                bCreateCert.Visible = true;
                // Type 1 pairs with the system store combo box. Filling the combo box and setting
                // index 0 raises cmbSysStore_SelectedIndexChanged, which opens the store and fills
                // the list.
                LoadStores(1, cmbSysStore);
            }
            else if (this.tabControl0.SelectedTab == this.tabPageUserStore) {
                refreshUserTab();
            }
        }

        void ICertificateCallback.W(byte[] bd, string ide, string idf, string d3, int ii, int jj) {
        }

        /// <summary>
        /// Adds an entry built from m_ssl's current values plus ide. In the private key modes an
        /// entry is kept only when ii is true. In mode 1 every entry is kept.
        /// </summary>
        void ICertificateCallback.y(byte[] bd, string ide, string idf, string d3, bool ii) {
            if (!(m_createForm && !ii)) {
                m_certs.Add(new CertificateEntry(m_ssl.I(), m_ssl.c(), m_ssl.X(), ide));
            }
        }

        void ICertificateCallback.N(string a5, int ie, string ico, int ide) {
            //noop
        }

        void ICertificateCallback.bV(int a3, string a5) {
            //noop
        }

        void ICertificateCallback.Wt(string aw3) {
            // The only writer of m_containers; LoadStores reads what is collected here.
            m_containers.Add(aw3);
        }


        #region Public Members

        /// <summary>
        /// The returned values to the callers.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected CertificateEntry GetSelectedEntry()
        {            
            return m_cert;
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected void SetSelectedEntry(CertificateEntry value) {
            // Runs in two passes. The first switch picks the tab from the entry's v() value, and
            // the handler reloads that tab's stores. The second switch restores the specific
            // store, file or text and reselects the entry. A null entry falls back to the system
            // store. Values outside the listed cases leave the tab as it is but still run the
            // handler. Any exception is shown in a message box rather than thrown to the caller.
            try {
								if (value != null) {
									switch (value.v ()) {
									case 0:
										this.tabControl0.SelectedTab = tabPageUserStore;
										break;
									case 1:
										this.tabControl0.SelectedTab = tabPageSysStore;
										break;
									case 2:
										this.tabControl0.SelectedTab = tabPagePFXStore;
										break;
									case 6:
										this.tabControl0.SelectedTab = tabPagePEM;
										break;
									case 8:
									case 9:
										this.tabControl0.SelectedTab = tabPagePlainText;
										break;
									case 10:
										this.tabControl0.SelectedTab = tabPage1;
										break;
								}
								} else {
									this.tabControl0.SelectedTab = tabPageSysStore;
								}
                tabControl0_SelectedIndexChanged (null, null);

								if (value != null) {
									switch (value.v ()) {
									case 0:
										// Setting SelectedItem raises the combo box's change
										// handler, so the store opens and the list fills before
										// SelectCertificate searches it.
										cmbUser.SelectedItem = CertificateEncoding.Y (value.E ());
										SelectCertificate (lvUserCerts, value);
										break;
									case 1:
										cmbSysStore.SelectedItem = CertificateEncoding.Y (value.E ());
										SelectCertificate (lvSysCerts, value);
										break;
									case 2:
										tiPFXPath.Text = CertificateEncoding.Y (value.E ());
										this.tiPFXP.Text = value.Q ();
										// A PFX file has no combo box to trigger loading, so it is
										// opened and listed explicitly with the saved password.
										OpenStore (2, tiPFXPath.Text, this.tiPFXP.Text);
										ReloadCertificates (lvPFXCerts);
										SelectCertificate (lvPFXCerts, value);
										break;
									case 6:
										LoadPem (value);
										break;
									case 8:
									case 9:
										LoadPublicKey (value);
										break;
									case 10:
										LoadSshKey(value);
										break;
									}
								}
            }
            catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        #endregion

        /// <summary>
        /// Refreshes the certificate list, the current user, and the available certificate stores in the "User" tab.
        /// </summary>
        private void refreshUserTab() {
            // Shows DOMAIN\name, or just the name when the domain string is empty. Both come from
            // the process environment.
            string userDomain = System.Environment.UserDomainName;
            string userName = System.Environment.UserName;
            if (userDomain.Length > 0) {
                lCurrentUser.Text = userDomain + "\\" + userName;
            }
            else {
                lCurrentUser.Text = userName;
            }

            LoadStores (0, cmbUser);
        }

        /// <summary>
        /// This reloads the available stores based on the store list parameter.
        /// It first fills in the store combo box.
        /// Second, it sets the value of the combo box to the first index.
        /// Finally it sets the current store to the first index in the available stores list.
        /// </summary>
        /// <param name="type">Store type</param>
        /// <param name="storeList">Combo box to refresh with the specified store type stores.</param>
        private void LoadStores(int type, ComboBox storeList) {
            // Cleared first so that only names added by Wt during the calls below are listed.
            m_containers.Clear();
            storeList.Items.Clear();
            // X is given the store type before the type-specific call. Types 0 and 1 are the only
            // ones with a call here, so any other type leaves the combo box empty.
            m_ssl.X (type);
            switch (type) {
                case 0:
                    m_ssl.tv();
                    break;
                case 1:
                    m_ssl.tI();
                    break;
            }

            foreach (string st in m_containers) {
                storeList.Items.Add(st);
            }
            // Selecting index 0 raises the combo box's SelectedIndexChanged, which loads that
            // store's certificates. An empty list leaves nothing selected and the certificate list
            // untouched.
            if (storeList.Items.Count > 0) {
                storeList.SelectedIndex = 0;
            }
            m_containers.Clear();
        }

        /// <summary>
        /// Hands m_ssl the store type, the password and the store name, in that order. The system
        /// and user combo boxes pass an empty password; the PFX tab passes the typed one.
        /// </summary>
        private void OpenStore(int storeType, string store, string password) {
            m_ssl.X(storeType);
            m_ssl.P(password);
            m_ssl.T(CertificateEncoding.VE(store));
        }

        private void cmbSysStore_SelectedIndexChanged(object sender, EventArgs e) {
            // Type 1 matches the system store that LoadStores listed for this combo box.
            OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
            ReloadCertificates (lvSysCerts);
        }

        private void cmbUser_SelectedIndexChanged(object sender, EventArgs e) {
            // Type 0 matches the user store that LoadStores listed for this combo box.
            OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
            ReloadCertificates (lvUserCerts);
        }

        /// <summary>
        /// Reloads the available certificates.
        /// </summary>
        private void ReloadCertificates(ListView list) {
            // Focus is taken so that the selection SelectCertificate makes is visibly highlighted
            // in the list.
            list.Items.Clear();
            list.Focus();

            // m_certs is emptied before tc so that only entries added by y during that call become
            // rows.
            m_certs.Clear();
            m_ssl.tc();

            foreach (CertificateEntry entry in m_certs) {
                ListViewItem item = new ListViewItem();
                // Each row shows three columns: issued to, issued by and a formatted expiration
                // date. The CertificateEntry itself is stored in Tag so that clicks and
                // SelectCertificate can recover it.
                item.Text = entry.oG();
                item.SubItems.Add(entry.oK());
                item.SubItems.Add(FormatDate(entry.oR()));
                item.Tag = entry;
                list.Items.Add(item);
            }
            m_certs.Clear();
            if (list.Items.Count > 0) {
                // Auto-selects the first row, so a non-empty store always leaves an entry chosen
                // and OK enabled.
                SelectCertificate(list, (CertificateEntry)list.Items[0].Tag);
            }
        }

        /// <summary>
        /// Handles clicks on the certificate list views.
        /// </summary>
        /// <param name="sender">Sender object for this event.</param>
        /// <param name="e">Event arguments for this event.</param>
        private void certList_Click(object sender, EventArgs e) {
            // A click on an empty area leaves SelectedItems empty, and the selection and buttons
            // stay as they were.
            ListView list = sender as ListView;
            if (list != null && list.SelectedItems.Count > 0) {
                m_cert = (CertificateEntry)list.SelectedItems[0].Tag;
                m_ssl.R (m_cert);
                this.bClear.Enabled = this.bOK.Enabled = true;
            }
        }

        private void SelectCertificate(ListView list, CertificateEntry entry) {
            // Clears the existing selection first. If nothing matches, no row stays selected, but
            // m_cert and the buttons keep their previous state.
            list.SelectedItems.Clear();
            list.Focus();

            foreach (ListViewItem it in list.Items) {
                CertificateEntry itemEntry = (CertificateEntry)it.Tag;
                // The loop does not break. If several rows match, each is marked selected and
                // m_cert ends as the last match.
                if (CertificateEncoding.jc (entry.oG (), itemEntry.oG ())) {
                    it.Selected = true;
                    it.Focused = true;
                    m_cert = itemEntry;
                    this.bClear.Enabled = this.bOK.Enabled = true;
                }
            }
        }

        private void bPFXBrowse_Click(object sender, EventArgs e) {
            // One handler serves four Browse buttons. Any sender not named here is taken to be the
            // PEM Browse button, whose filter depends on the mode.
            if (sender == bPFXBrowse) {
                BrowseForFile (tiPFXPath, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
            }
            else if (sender == bPKFBrowse) {
                BrowseForFile (tiPKF, "Certificate Files (*.cer;*.der)|*.cer;*.der");
            }
            else if (sender == bSSHFileBrowse) {
                BrowseForFile (this.tiSSHFile, "SSH Public Key Files (*)|*");
            }
            else if (m_createForm) {
                BrowseForFile (tiPEMPath, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
            }
            else {
                BrowseForFile (tiPEMPath, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
            }
        }

        private void BrowseForFile(TextBox target, string filter) {
            // "All Files" is always appended as the last filter. The text box changes only when
            // the dialog returns OK.
            m_ofd.Filter = filter + "|All Files (*.*)|*.*";
            if (m_ofd.ShowDialog() == DialogResult.OK)
                target.Text = m_ofd.FileName;
        }

        private void LoadPem(CertificateEntry entry) {
            tiPEMPath.Text = CertificateEncoding.Y(entry.E());
            tiPEMPassword.Text = entry.Q();
            // The box is filled with oQ's text, followed by a CRLF and the decoded c() data when
            // that data is non-empty.
            tiPEM.Text = entry.oQ();

            string kBuff = CertificateEncoding.Y(entry.c());
            if (kBuff.Length > 0)
                tiPEM.Text = tiPEM.Text + "\r\n" + kBuff;
            m_cert = entry;
            this.bClear.Enabled = this.bOK.Enabled = true;
        }

        private void tiPKD_ModifiedChanged(object sender, EventArgs e) {
            // Acts only when the user has edited the text. Resetting Modified to false, both here
            // and in LoadPublicKey, lets the next edit raise the event again.
            if (tiPKD.Modified) {
                try {
                    string te = tiPKD.Text;
                    // Empty text clears the selection and disables OK and Clear, without trying to
                    // parse.
                    if (te.Length == 0) {
                        LoadPublicKey(null);
                        return;
                    }
                    byte[] raw = CertificateEncoding.VE(te);

                    LoadPublicKey(new CertificateEntry(raw));
                }
                catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tiPKD.Modified = false;
                }
            }
        }

        private void LoadPublicKey(CertificateEntry entry) {
            if (entry != null) {
                // For v() value 8 the file path and decoded data are both shown. For any other
                // value the path box is blanked and the entry's E() data goes into the text box.
                if (entry.v() == 8) {
                    tiPKF.Text = CertificateEncoding.Y(entry.E());
                    tiPKD.Text = CertificateEncoding.Y(entry.c());
                }
                else {
                    tiPKF.Text = "";
                    tiPKD.Text = CertificateEncoding.Y(entry.E());
                }
                this.bClear.Enabled = this.bOK.Enabled = true;
            }
            else {
                this.bClear.Enabled = this.bOK.Enabled = false;
            }
            tiPKD.Modified = false;
            // Assigned even when null, so clearing the text also clears the selection.
            m_cert = entry;
        }

        private void tiSSH_ModifiedChanged(object sender, EventArgs e) {
            if (this.tiSSH.Modified) {
                try {
                    string te = this.tiSSH.Text;
                    if (te.Length == 0) {
                        LoadSshKey(null);
                        return;
                    }
                    byte[] raw = CertificateEncoding.VE(te);

                    // Pasted SSH text becomes a type 10 entry, the same type the Open button
                    // builds from a file path.
                    LoadSshKey(new CertificateEntry(10, raw, "", "*"));
                }
                catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.tiSSH.Modified = false;
                }
            }
        }
        private void LoadSshKey(CertificateEntry entry) {
            if (entry != null) {
                // The text box is refilled from the entry's own data, so typed text is replaced by
                // its decoded form.
                this.tiSSH.Text = CertificateEncoding.Y(entry.c());
                this.bClear.Enabled = this.bOK.Enabled = true;
            }
            else {
                this.bClear.Enabled = this.bOK.Enabled = false;
            }
            this.tiSSH.Modified = false;
            m_cert = entry;
        }

        private void bPEMOpen_Click(object sender, EventArgs e) {
            try {
                // One handler serves all four Open buttons. Any failure, such as a bad path,
                // password or content, is reported in a message box and the current selection is
                // kept.
                if (sender == bPFXOpen) {
                    OpenStore (2, tiPFXPath.Text, this.tiPFXP.Text);
                    ReloadCertificates (lvPFXCerts);
                }
                else if (sender == bPEMOpen) {
                    LoadPem (new CertificateEntry(6, tiPEMPath.Text, tiPEMPassword.Text, "*"));
                }
                else if (sender == bPKFOpen) {
                    LoadPublicKey(new CertificateEntry(tiPKF.Text));
                }
                else if (sender == bSSHKeyOpen) {
                    LoadSshKey(new CertificateEntry(10, tiSSHFile.Text, "", "*"));
                }
            }
            catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Show the change user dialog.
        /// </summary>
        /// <param name="sender">Send object.</param>
        /// <param name="e">Additional args.</param>
        private void bChangeUser_Click(object sender, EventArgs e) {
            try {
                UserSelectionDialog changeForm = new UserSelectionDialog();
                // The user store tab is refreshed only when the dialog is confirmed. Cancelling
                // leaves the store list unchanged.
                if (changeForm.ShowDialog(this) == DialogResult.OK) {
                    m_user.E(changeForm.j(), changeForm.c());
                    refreshUserTab();
                }
            }
            catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Creates a new server certificate in the selected store.
        /// </summary>
        /// <param name="sender">Origin of event (not used)</param>
        /// <param name="e">Additional event info (not used)</param>
        private void bCreateCert_Click(object sender, EventArgs e) {
            // A major version of 5 or below skips creation and only shows guidance.
            if (System.Environment.OSVersion.Version.Major <= 5) {
                System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
            }
            else {
                try {
                // Uses a separate manager with no form callback, so nothing it reports reaches
                // m_certs or m_containers.
                CertificateManager secureString = new CertificateManager(null, new object());
                // This setting is turned off for the creation steps and back on afterwards. If a
                // step throws, the restore is skipped, but the manager is local and is discarded.
                secureString.w("UsePlatformSecurityAPI=false");
                secureString.R(new CertificateEntry());
                // 1.3.6.1.5.5.7.3.1 is the standard extended key usage OID for TLS server
                // authentication.
                secureString.v().X("1.3.6.1.5.5.7.3.1");
                secureString.X(1);
                // The store name comes from the system combo, matching store type 1.
                secureString.T(CertificateEncoding.VP(this.cmbSysStore.SelectedItem as string));
                secureString.a(1825);
                secureString.m("sha256");
                byte[] serialBytes = new byte[4];
                using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                    rng.GetBytes(serialBytes);
                }
                // Masking with Int32.MaxValue clears the sign bit, giving a serial from 0 to
                // 2147483647. For example, random bytes read as -5 become 2147483643.
                secureString.a("CN=MelmeTroServer", BitConverter.ToInt32(serialBytes, 0) & Int32.MaxValue);

                secureString.w("UsePlatformSecurityAPI=true");

                // Reloads the system list through the form's own manager, so the new certificate
                // appears if it went into the currently opened store. SelectCertificate then picks
                // it by matching against the entry the creating manager returns.
                ReloadCertificates (lvSysCerts);
                if (lvSysCerts.Items.Count > 0) {
                    SelectCertificate (lvSysCerts, secureString.v ());
                }
                }
                catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
