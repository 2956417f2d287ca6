/*
 * Runs a modal dialog for choosing a certificate or key from the user or machine store, a PFX
 * file, a PEM file, pasted or loaded public-key data, or an SSH public key. The form passes itself
 * to an LPa instance as its LPf callback target, so store names and certificates arrive through
 * the LPf.EX and LPf.a callbacks. Those callbacks fill scratch lists, which LoadStoreNames and
 * LoadCertificates copy into combos and list views. Every path that picks an entry records it in
 * selectedCertificate and enables OK and Clear. wb returns that entry, and wq restores a saved one
 * by switching tabs and reopening its source.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
namespace brarenex
{
    internal class LPU: System.Windows.Forms.Form, brarenex.LPf
	{
		/// <summary>
		/// Source-type codes passed to certManager.V and compared with u() on LVH values; wq maps
		/// each code to a tab.
		/// </summary>
		private const int UserStore = 0;
		private const int MachineStore = 1;
		private const int PfxFile = 2;
		private const int PemKey = 6;
		private const int PublicKeyFile = 8;
		private const int PublicKeyBlob = 9;
		private const int SshPublicKey = 10;
		/// <summary>
		/// Parses text of the exact shape "dd-MMM-yyyy HH:mm:ss" with invariant month names and
		/// returns it as a short date in the current culture. Any other shape throws
		/// FormatException, which reaches the caller of LoadCertificates.
		/// </summary>
		private static string FormatExpirationDate(string value)
		{
			var date = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", InvariantFormat).ToShortDateString();
			return date;
		}
		public LPU(): this(1)
		{
		}
		/// <summary>
		/// The entry wb hands back. Set by list clicks, SelectCertificate and the Show methods, and
		/// set to null by Clear.
		/// </summary>
		private brarenex.LVH selectedCertificate = null;
		private brarenex.LPa certManager = null;
		private brarenex.LPE userSwitcher = null;
		/// <summary>
		/// Scratch buffer filled only by the LPf.a callback while certManager.fx runs, and emptied
		/// again after the list view is built.
		/// </summary>
		private System.Collections.ArrayList loadedCertificates = new System.Collections.ArrayList();
		/// <summary>
		/// Scratch buffer filled only by the LPf.EX callback during LoadStoreNames.
		/// </summary>
		private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
		private bool privateKeyMode = false;
		/// <summary>
		/// Mode 1 (the default constructor) shows every tab. Any other value switches to
		/// private-key mode, which drops the public-key and SSH tabs. Mode 3 also drops the PEM,
		/// PFX and user-store tabs, leaving only the system store.
		/// </summary>
		public LPU(int mode)
		{
			privateKeyMode = mode!=1;
			InitializeComponent();
			certManager = new brarenex.LPa(this, this);
			userSwitcher = new brarenex.LPE();
			if (privateKeyMode)
			{
				Name = "PrivateKeySelectorForm";
				Text = "Select a Private Key";
				tabControl.TabPages.Remove(publicKeyTab);
				tabControl.TabPages.Remove(sshKeyTab);
				if (mode==3)
				{
					tabControl.TabPages.Remove(pemTab);
					tabControl.TabPages.Remove(pfxTab);
					tabControl.TabPages.Remove(userStoreTab);
				}
				tabControl.SelectedTab = systemStoreTab;
			}
			else
				tabControl.SelectedTab = userStoreTab;
			// Called directly because assigning SelectedTab raises no event when that tab is
			// already selected, as systemStoreTab is at index 0. This guarantees the store combo
			// is filled on open.
			TabControl_SelectedIndexChanged(null, null);
		}
		/// <summary>
		/// The system store tab is added first, so it is index 0. OK starts disabled and closes the
		/// dialog with DialogResult.OK. Only the system store combo is a drop-down list, and every
		/// certificate list is single-select with full-row selection.
		/// </summary>
		private void InitializeComponent()
		{
			cancelButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			clearButton = new System.Windows.Forms.Button();
			createCertificateButton = new System.Windows.Forms.Button();
			openFileDialog = new System.Windows.Forms.OpenFileDialog();
			tabControl = new System.Windows.Forms.TabControl();
			userStoreTab = new System.Windows.Forms.TabPage();
			userAccountGroup = new System.Windows.Forms.GroupBox();
			userAccountLabel = new System.Windows.Forms.Label();
			changeUserButton = new System.Windows.Forms.Button();
			userCertificatesGroup = new System.Windows.Forms.GroupBox();
			userCertificatesList = new System.Windows.Forms.ListView();
			userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			userExpirationColumn = new System.Windows.Forms.ColumnHeader();
			userStoreGroup = new System.Windows.Forms.GroupBox();
			userStoreCombo = new System.Windows.Forms.ComboBox();
			systemStoreTab = new System.Windows.Forms.TabPage();
			systemCertificatesGroup = new System.Windows.Forms.GroupBox();
			systemCertificatesList = new System.Windows.Forms.ListView();
			systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			systemStoreGroup = new System.Windows.Forms.GroupBox();
			systemStoreCombo = new System.Windows.Forms.ComboBox();
			pfxTab = new System.Windows.Forms.TabPage();
			pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			pfxCertificatesList = new System.Windows.Forms.ListView();
			pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			pfxFileGroup = new System.Windows.Forms.GroupBox();
			pfxPasswordLabel = new System.Windows.Forms.Label();
			pfxPathText = new System.Windows.Forms.TextBox();
			pfxPasswordText = new System.Windows.Forms.TextBox();
			pfxBrowseButton = new System.Windows.Forms.Button();
			pfxPathLabel = new System.Windows.Forms.Label();
			pfxOpenButton = new System.Windows.Forms.Button();
			pemTab = new System.Windows.Forms.TabPage();
			pemFileGroup = new System.Windows.Forms.GroupBox();
			pemPasswordLabel = new System.Windows.Forms.Label();
			pemPasswordText = new System.Windows.Forms.TextBox();
			pemPathLabel = new System.Windows.Forms.Label();
			pemOpenButton = new System.Windows.Forms.Button();
			pemPathText = new System.Windows.Forms.TextBox();
			pemBrowseButton = new System.Windows.Forms.Button();
			pemKeyGroup = new System.Windows.Forms.GroupBox();
			pemKeyText = new System.Windows.Forms.TextBox();
			publicKeyTab = new System.Windows.Forms.TabPage();
			publicKeyDataGroup = new System.Windows.Forms.GroupBox();
			publicKeyDataText = new System.Windows.Forms.TextBox();
			publicKeyGroup = new System.Windows.Forms.GroupBox();
			publicKeyOpenButton = new System.Windows.Forms.Button();
			publicKeyPathText = new System.Windows.Forms.TextBox();
			publicKeyBrowseButton = new System.Windows.Forms.Button();
			sshKeyTab = new System.Windows.Forms.TabPage();
			sshKeyDataGroup = new System.Windows.Forms.GroupBox();
			sshKeyDataText = new System.Windows.Forms.TextBox();
			sshKeyGroup = new System.Windows.Forms.GroupBox();
			sshKeyOpenButton = new System.Windows.Forms.Button();
			sshKeyPathText = new System.Windows.Forms.TextBox();
			sshKeyBrowseButton = new System.Windows.Forms.Button();
			tabControl.SuspendLayout();
			userStoreTab.SuspendLayout();
			userAccountGroup.SuspendLayout();
			userCertificatesGroup.SuspendLayout();
			userStoreGroup.SuspendLayout();
			systemStoreTab.SuspendLayout();
			systemCertificatesGroup.SuspendLayout();
			systemStoreGroup.SuspendLayout();
			pfxTab.SuspendLayout();
			pfxCertificatesGroup.SuspendLayout();
			pfxFileGroup.SuspendLayout();
			pemTab.SuspendLayout();
			pemFileGroup.SuspendLayout();
			pemKeyGroup.SuspendLayout();
			publicKeyTab.SuspendLayout();
			publicKeyDataGroup.SuspendLayout();
			publicKeyGroup.SuspendLayout();
			sshKeyTab.SuspendLayout();
			sshKeyDataGroup.SuspendLayout();
			SuspendLayout();
			cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(525, 334);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.TabIndex = 6;
			cancelButton.Text = "Cancel";
			okButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Location = new System.Drawing.Point(444, 334);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(75, 23);
			okButton.TabIndex = 5;
			okButton.Text = "OK";
			okButton.Enabled = false;
			clearButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			clearButton.Location = new System.Drawing.Point(12, 334);
			clearButton.Name = "clearButton";
			clearButton.Size = new System.Drawing.Size(75, 23);
			clearButton.TabIndex = 6;
			clearButton.Text = "Clear";
			clearButton.Click+=new System.EventHandler(ClearButton_Click);
			clearButton.Enabled = false;
			createCertificateButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			createCertificateButton.Location = new System.Drawing.Point(93, 334);
			createCertificateButton.Name = "createCertificateButton";
			createCertificateButton.Size = new System.Drawing.Size(125, 23);
			createCertificateButton.TabIndex = 6;
			createCertificateButton.Text = "Create New Certificate";
			createCertificateButton.Click+=new System.EventHandler(CreateCertificateButton_Click);
			tabControl.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			tabControl.Controls.Add(systemStoreTab);
			tabControl.Controls.Add(userStoreTab);
			tabControl.Controls.Add(pfxTab);
			tabControl.Controls.Add(pemTab);
			tabControl.Controls.Add(publicKeyTab);
			tabControl.Controls.Add(sshKeyTab);
			tabControl.Location = new System.Drawing.Point(12, 12);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new System.Drawing.Size(588, 316);
			tabControl.TabIndex = 7;
			tabControl.SelectedIndexChanged+=new System.EventHandler(TabControl_SelectedIndexChanged);
			userStoreTab.Controls.Add(userAccountGroup);
			userStoreTab.Controls.Add(userCertificatesGroup);
			userStoreTab.Controls.Add(userStoreGroup);
			userStoreTab.Location = new System.Drawing.Point(4, 22);
			userStoreTab.Name = "userStoreTab";
			userStoreTab.Size = new System.Drawing.Size(580, 290);
			userStoreTab.TabIndex = 1;
			userStoreTab.Text = "User Store";
			userAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			userAccountGroup.Controls.Add(userAccountLabel);
			userAccountGroup.Controls.Add(changeUserButton);
			userAccountGroup.Location = new System.Drawing.Point(329, 3);
			userAccountGroup.Name = "userAccountGroup";
			userAccountGroup.Size = new System.Drawing.Size(248, 46);
			userAccountGroup.TabIndex = 1;
			userAccountGroup.TabStop = false;
			userAccountGroup.Text = "User Account";
			userAccountLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			userAccountLabel.Location = new System.Drawing.Point(6, 22);
			userAccountLabel.Name = "userAccountLabel";
			userAccountLabel.Size = new System.Drawing.Size(155, 18);
			userAccountLabel.TabIndex = 0;
			userAccountLabel.Text = "Current User";
			changeUserButton.Location = new System.Drawing.Point(167, 17);
			changeUserButton.Name = "changeUserButton";
			changeUserButton.Size = new System.Drawing.Size(75, 23);
			changeUserButton.TabIndex = 1;
			changeUserButton.Text = "Change...";
			changeUserButton.Click+=new System.EventHandler(ChangeUserButton_Click);
			userCertificatesGroup.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			userCertificatesGroup.Controls.Add(userCertificatesList);
			userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			userCertificatesGroup.Name = "userCertificatesGroup";
			userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			userCertificatesGroup.TabIndex = 2;
			userCertificatesGroup.TabStop = false;
			userCertificatesGroup.Text = "Certificates";
			userCertificatesList.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			userCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{userIssuedToColumn, userIssuedByColumn, userExpirationColumn});
			userCertificatesList.Location = new System.Drawing.Point(6, 19);
			userCertificatesList.Name = "userCertificatesList";
			userCertificatesList.MultiSelect = false;
			userCertificatesList.HideSelection = false;
			userCertificatesList.FullRowSelect = true;
			userCertificatesList.Size = new System.Drawing.Size(562, 207);
			userCertificatesList.TabIndex = 0;
			userCertificatesList.View = System.Windows.Forms.View.Details;
			userCertificatesList.Click+=new System.EventHandler(CertificateList_Click);
			userIssuedToColumn.Text = "Issued To";
			userIssuedToColumn.Width = 204;
			userIssuedByColumn.Text = "Issued By";
			userIssuedByColumn.Width = 204;
			userExpirationColumn.Text = "Expiration Date";
			userExpirationColumn.Width = 150;
			userStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			userStoreGroup.Controls.Add(userStoreCombo);
			userStoreGroup.Location = new System.Drawing.Point(3, 3);
			userStoreGroup.Name = "userStoreGroup";
			userStoreGroup.Size = new System.Drawing.Size(320, 46);
			userStoreGroup.TabIndex = 0;
			userStoreGroup.TabStop = false;
			userStoreGroup.Text = "Store";
			userStoreCombo.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			userStoreCombo.Location = new System.Drawing.Point(6, 19);
			userStoreCombo.Name = "userStoreCombo";
			userStoreCombo.Size = new System.Drawing.Size(308, 21);
			userStoreCombo.TabIndex = 0;
			userStoreCombo.SelectedIndexChanged+=new System.EventHandler(UserStoreCombo_SelectedIndexChanged);
			systemStoreTab.Controls.Add(systemCertificatesGroup);
			systemStoreTab.Controls.Add(systemStoreGroup);
			systemStoreTab.Location = new System.Drawing.Point(4, 22);
			systemStoreTab.Name = "systemStoreTab";
			systemStoreTab.Size = new System.Drawing.Size(580, 290);
			systemStoreTab.TabIndex = 0;
			systemStoreTab.Text = "System Store";
			systemCertificatesGroup.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			systemCertificatesGroup.Controls.Add(systemCertificatesList);
			systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			systemCertificatesGroup.Name = "systemCertificatesGroup";
			systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			systemCertificatesGroup.TabIndex = 1;
			systemCertificatesGroup.TabStop = false;
			systemCertificatesGroup.Text = "Certificates";
			systemCertificatesList.AllowColumnReorder = true;
			systemCertificatesList.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			systemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{systemIssuedToColumn, systemIssuedByColumn, systemExpirationColumn});
			systemCertificatesList.Location = new System.Drawing.Point(6, 19);
			systemCertificatesList.Name = "systemCertificatesList";
			systemCertificatesList.MultiSelect = false;
			systemCertificatesList.HideSelection = false;
			systemCertificatesList.FullRowSelect = true;
			systemCertificatesList.Size = new System.Drawing.Size(562, 207);
			systemCertificatesList.TabIndex = 0;
			systemCertificatesList.View = System.Windows.Forms.View.Details;
			systemCertificatesList.Click+=new System.EventHandler(CertificateList_Click);
			systemIssuedToColumn.Text = "Issued To";
			systemIssuedToColumn.Width = 204;
			systemIssuedByColumn.Text = "Issued By";
			systemIssuedByColumn.Width = 204;
			systemExpirationColumn.Text = "Expiration Date";
			systemExpirationColumn.Width = 150;
			systemStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			systemStoreGroup.Controls.Add(systemStoreCombo);
			systemStoreGroup.Location = new System.Drawing.Point(3, 3);
			systemStoreGroup.Name = "systemStoreGroup";
			systemStoreGroup.Size = new System.Drawing.Size(574, 46);
			systemStoreGroup.TabIndex = 0;
			systemStoreGroup.TabStop = false;
			systemStoreGroup.Text = "Store";
			systemStoreCombo.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			systemStoreCombo.Location = new System.Drawing.Point(6, 19);
			systemStoreCombo.Name = "systemStoreCombo";
			systemStoreCombo.Size = new System.Drawing.Size(562, 21);
			systemStoreCombo.TabIndex = 0;
			systemStoreCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			systemStoreCombo.SelectedIndexChanged+=new System.EventHandler(SystemStoreCombo_SelectedIndexChanged);
			pfxTab.Controls.Add(pfxCertificatesGroup);
			pfxTab.Controls.Add(pfxFileGroup);
			pfxTab.Location = new System.Drawing.Point(4, 22);
			pfxTab.Name = "pfxTab";
			pfxTab.Size = new System.Drawing.Size(580, 290);
			pfxTab.TabIndex = 2;
			pfxTab.Text = "PFX Store";
			pfxCertificatesGroup.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			pfxCertificatesGroup.Controls.Add(pfxCertificatesList);
			pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			pfxCertificatesGroup.Name = "pfxCertificatesGroup";
			pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			pfxCertificatesGroup.TabIndex = 1;
			pfxCertificatesGroup.TabStop = false;
			pfxCertificatesGroup.Text = "Certificates";
			pfxCertificatesList.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			pfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{pfxIssuedToColumn, pfxIssuedByColumn, pfxExpirationColumn});
			pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
			pfxCertificatesList.Name = "pfxCertificatesList";
			pfxCertificatesList.MultiSelect = false;
			pfxCertificatesList.HideSelection = false;
			pfxCertificatesList.FullRowSelect = true;
			pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
			pfxCertificatesList.TabIndex = 0;
			pfxCertificatesList.View = System.Windows.Forms.View.Details;
			pfxCertificatesList.Click+=new System.EventHandler(CertificateList_Click);
			pfxIssuedToColumn.Text = "Issued To";
			pfxIssuedToColumn.Width = 204;
			pfxIssuedByColumn.Text = "Issued By";
			pfxIssuedByColumn.Width = 204;
			pfxExpirationColumn.Text = "Expiration Date";
			pfxExpirationColumn.Width = 150;
			pfxFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			pfxFileGroup.Controls.Add(pfxPasswordLabel);
			pfxFileGroup.Controls.Add(pfxPathText);
			pfxFileGroup.Controls.Add(pfxPasswordText);
			pfxFileGroup.Controls.Add(pfxBrowseButton);
			pfxFileGroup.Controls.Add(pfxPathLabel);
			pfxFileGroup.Controls.Add(pfxOpenButton);
			pfxFileGroup.Location = new System.Drawing.Point(3, 3);
			pfxFileGroup.Name = "pfxFileGroup";
			pfxFileGroup.Size = new System.Drawing.Size(574, 74);
			pfxFileGroup.TabIndex = 0;
			pfxFileGroup.TabStop = false;
			pfxFileGroup.Text = "PFX File";
			pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			pfxPasswordLabel.Name = "pfxPasswordLabel";
			pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			pfxPasswordLabel.TabIndex = 3;
			pfxPasswordLabel.Text = "Password (Optional):";
			pfxPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			pfxPathText.Location = new System.Drawing.Point(132, 18);
			pfxPathText.Name = "pfxPathText";
			pfxPathText.Size = new System.Drawing.Size(355, 20);
			pfxPathText.TabIndex = 1;
			pfxPasswordText.Location = new System.Drawing.Point(132, 47);
			pfxPasswordText.Name = "pfxPasswordText";
			pfxPasswordText.PasswordChar = '*';
			pfxPasswordText.Size = new System.Drawing.Size(200, 20);
			pfxPasswordText.TabIndex = 4;
			pfxBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			pfxBrowseButton.Name = "pfxBrowseButton";
			pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			pfxBrowseButton.TabIndex = 2;
			pfxBrowseButton.Text = "Browse...";
			pfxBrowseButton.Click+=new System.EventHandler(BrowseButton_Click);
			pfxPathLabel.Location = new System.Drawing.Point(6, 21);
			pfxPathLabel.Name = "pfxPathLabel";
			pfxPathLabel.Size = new System.Drawing.Size(120, 13);
			pfxPathLabel.TabIndex = 0;
			pfxPathLabel.Text = "PFX File Location:";
			pfxOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pfxOpenButton.Location = new System.Drawing.Point(493, 45);
			pfxOpenButton.Name = "pfxOpenButton";
			pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			pfxOpenButton.TabIndex = 5;
			pfxOpenButton.Text = "Open";
			pfxOpenButton.Click+=new System.EventHandler(OpenButton_Click);
			pemTab.Controls.Add(pemFileGroup);
			pemTab.Controls.Add(pemKeyGroup);
			pemTab.Location = new System.Drawing.Point(4, 22);
			pemTab.Name = "pemTab";
			pemTab.Size = new System.Drawing.Size(580, 290);
			pemTab.TabIndex = 3;
			pemTab.Text = "PEM";
			pemFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			pemFileGroup.Controls.Add(pemPasswordLabel);
			pemFileGroup.Controls.Add(pemPasswordText);
			pemFileGroup.Controls.Add(pemPathLabel);
			pemFileGroup.Controls.Add(pemOpenButton);
			pemFileGroup.Controls.Add(pemPathText);
			pemFileGroup.Controls.Add(pemBrowseButton);
			pemFileGroup.Location = new System.Drawing.Point(3, 3);
			pemFileGroup.Name = "pemFileGroup";
			pemFileGroup.Size = new System.Drawing.Size(574, 74);
			pemFileGroup.TabIndex = 0;
			pemFileGroup.TabStop = false;
			pemFileGroup.Text = "PEM File";
			pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			pemPasswordLabel.Name = "pemPasswordLabel";
			pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			pemPasswordLabel.TabIndex = 3;
			pemPasswordLabel.Text = "Password (Optional):";
			pemPasswordText.Location = new System.Drawing.Point(132, 47);
			pemPasswordText.Name = "pemPasswordText";
			pemPasswordText.PasswordChar = '*';
			pemPasswordText.Size = new System.Drawing.Size(200, 20);
			pemPasswordText.TabIndex = 4;
			pemPathLabel.Location = new System.Drawing.Point(6, 21);
			pemPathLabel.Name = "pemPathLabel";
			pemPathLabel.Size = new System.Drawing.Size(120, 13);
			pemPathLabel.TabIndex = 0;
			pemPathLabel.Text = "PEM File Location:";
			pemOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pemOpenButton.Location = new System.Drawing.Point(493, 45);
			pemOpenButton.Name = "bPEMOpen";
			pemOpenButton.Size = new System.Drawing.Size(75, 23);
			pemOpenButton.TabIndex = 5;
			pemOpenButton.Text = "Open";
			pemOpenButton.Click+=new System.EventHandler(OpenButton_Click);
			pemPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			pemPathText.Location = new System.Drawing.Point(132, 18);
			pemPathText.Name = "pemPathText";
			pemPathText.Size = new System.Drawing.Size(355, 20);
			pemPathText.TabIndex = 1;
			pemBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			pemBrowseButton.Name = "bPEMBrowse";
			pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			pemBrowseButton.TabIndex = 2;
			pemBrowseButton.Text = "Browse...";
			pemBrowseButton.Click+=new System.EventHandler(BrowseButton_Click);
			pemKeyGroup.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			pemKeyGroup.Controls.Add(pemKeyText);
			pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			pemKeyGroup.Name = "pemKeyGroup";
			pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			pemKeyGroup.TabIndex = 1;
			pemKeyGroup.TabStop = false;
			pemKeyGroup.Text = "PEM-Encoded Key";
			pemKeyText.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			pemKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
			pemKeyText.Location = new System.Drawing.Point(6, 19);
			pemKeyText.Multiline = true;
			pemKeyText.Name = "pemKeyText";
			pemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			pemKeyText.Size = new System.Drawing.Size(562, 179);
			pemKeyText.TabIndex = 0;
			publicKeyTab.Controls.Add(publicKeyDataGroup);
			publicKeyTab.Controls.Add(publicKeyGroup);
			publicKeyTab.Location = new System.Drawing.Point(4, 22);
			publicKeyTab.Name = "publicKeyTab";
			publicKeyTab.Size = new System.Drawing.Size(580, 290);
			publicKeyTab.TabIndex = 4;
			publicKeyTab.Text = "Public Key / Certificate";
			publicKeyDataGroup.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			publicKeyDataGroup.Controls.Add(publicKeyDataText);
			publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			publicKeyDataGroup.Name = "publicKeyDataGroup";
			publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			publicKeyDataGroup.TabIndex = 1;
			publicKeyDataGroup.TabStop = false;
			publicKeyDataGroup.Text = "Public Key Data";
			publicKeyDataText.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			publicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,  0);
			publicKeyDataText.Location = new System.Drawing.Point(6, 19);
			publicKeyDataText.Multiline = true;
			publicKeyDataText.Name = "publicKeyDataText";
			publicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			publicKeyDataText.Size = new System.Drawing.Size(562, 207);
			publicKeyDataText.TabIndex = 0;
			publicKeyDataText.ModifiedChanged+=new System.EventHandler(PublicKeyData_ModifiedChanged);
			publicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			publicKeyGroup.Controls.Add(publicKeyOpenButton);
			publicKeyGroup.Controls.Add(publicKeyPathText);
			publicKeyGroup.Controls.Add(publicKeyBrowseButton);
			publicKeyGroup.Location = new System.Drawing.Point(3, 3);
			publicKeyGroup.Name = "publicKeyGroup";
			publicKeyGroup.Size = new System.Drawing.Size(574, 46);
			publicKeyGroup.TabIndex = 0;
			publicKeyGroup.TabStop = false;
			publicKeyGroup.Text = "Public Key";
			publicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			publicKeyOpenButton.Name = "publicKeyOpenButton";
			publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			publicKeyOpenButton.TabIndex = 2;
			publicKeyOpenButton.Text = "Open";
			publicKeyOpenButton.Click+=new System.EventHandler(OpenButton_Click);
			publicKeyPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			publicKeyPathText.Location = new System.Drawing.Point(6, 19);
			publicKeyPathText.Name = "publicKeyPathText";
			publicKeyPathText.Size = new System.Drawing.Size(400, 20);
			publicKeyPathText.TabIndex = 0;
			publicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			publicKeyBrowseButton.Name = "publicKeyBrowseButton";
			publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			publicKeyBrowseButton.TabIndex = 1;
			publicKeyBrowseButton.Text = "Browse...";
			publicKeyBrowseButton.Click+=new System.EventHandler(BrowseButton_Click);
			sshKeyTab.Controls.Add(sshKeyGroup);
			sshKeyTab.Controls.Add(sshKeyDataGroup);
			sshKeyTab.Location = new System.Drawing.Point(4, 22);
			sshKeyTab.Name = "sshKeyTab";
			sshKeyTab.Size = new System.Drawing.Size(580, 290);
			sshKeyTab.TabIndex = 5;
			sshKeyTab.Text = "SSH Public Key";
			sshKeyDataGroup.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			sshKeyDataGroup.Controls.Add(sshKeyDataText);
			sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			sshKeyDataGroup.Name = "sshKeyDataGroup";
			sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			sshKeyDataGroup.TabIndex = 1;
			sshKeyDataGroup.TabStop = false;
			sshKeyDataGroup.Text = "SSH Public Key Data";
			sshKeyDataText.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			sshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,  0);
			sshKeyDataText.Location = new System.Drawing.Point(6, 19);
			sshKeyDataText.Multiline = true;
			sshKeyDataText.Name = "sshKeyDataText";
			sshKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			sshKeyDataText.Size = new System.Drawing.Size(562, 207);
			sshKeyDataText.TabIndex = 0;
			sshKeyDataText.ModifiedChanged+=new System.EventHandler(SshKeyData_ModifiedChanged);
			sshKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			sshKeyGroup.Controls.Add(sshKeyOpenButton);
			sshKeyGroup.Controls.Add(sshKeyPathText);
			sshKeyGroup.Controls.Add(sshKeyBrowseButton);
			sshKeyGroup.Location = new System.Drawing.Point(3, 3);
			sshKeyGroup.Name = "sshKeyGroup";
			sshKeyGroup.Size = new System.Drawing.Size(574, 46);
			sshKeyGroup.TabIndex = 0;
			sshKeyGroup.TabStop = false;
			sshKeyGroup.Text = "SSH Public Key";
			sshKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			sshKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			sshKeyOpenButton.Name = "sshKeyOpenButton";
			sshKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			sshKeyOpenButton.TabIndex = 2;
			sshKeyOpenButton.Text = "Open";
			sshKeyOpenButton.Click+=new System.EventHandler(OpenButton_Click);
			sshKeyPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			sshKeyPathText.Location = new System.Drawing.Point(6, 19);
			sshKeyPathText.Name = "sshKeyPathText";
			sshKeyPathText.Size = new System.Drawing.Size(400, 20);
			sshKeyPathText.TabIndex = 0;
			sshKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			sshKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			sshKeyBrowseButton.Name = "sshKeyBrowseButton";
			sshKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			sshKeyBrowseButton.TabIndex = 1;
			sshKeyBrowseButton.Text = "Browse...";
			sshKeyBrowseButton.Click+=new System.EventHandler(BrowseButton_Click);
			AcceptButton = okButton;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = cancelButton;
			ClientSize = new System.Drawing.Size(612, 369);
			Controls.Add(tabControl);
			Controls.Add(okButton);
			Controls.Add(createCertificateButton);
			Controls.Add(clearButton);
			Controls.Add(cancelButton);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "CertificateSelectorForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = @"Select a Public Key or Certificate";
			tabControl.ResumeLayout(false);
			userStoreTab.ResumeLayout(false);
			userAccountGroup.ResumeLayout(false);
			userCertificatesGroup.ResumeLayout(false);
			userStoreGroup.ResumeLayout(false);
			systemStoreTab.ResumeLayout(false);
			systemCertificatesGroup.ResumeLayout(false);
			systemStoreGroup.ResumeLayout(false);
			pfxTab.ResumeLayout(false);
			pfxCertificatesGroup.ResumeLayout(false);
			pfxFileGroup.ResumeLayout(false);
			pfxFileGroup.PerformLayout();
			pemTab.ResumeLayout(false);
			pemFileGroup.ResumeLayout(false);
			pemFileGroup.PerformLayout();
			pemKeyGroup.ResumeLayout(false);
			pemKeyGroup.PerformLayout();
			publicKeyTab.ResumeLayout(false);
			publicKeyDataGroup.ResumeLayout(false);
			publicKeyDataGroup.PerformLayout();
			publicKeyGroup.ResumeLayout(false);
			publicKeyGroup.PerformLayout();
			sshKeyTab.ResumeLayout(false);
			sshKeyDataGroup.ResumeLayout(false);
			sshKeyDataGroup.PerformLayout();
			sshKeyGroup.ResumeLayout(false);
			sshKeyGroup.PerformLayout();
			ResumeLayout(false);
		}
		/// <summary>
		/// Drops the selection in all three certificate lists and forgets the chosen entry.
		/// Text-based tabs are not touched.
		/// </summary>
		private void ClearButton_Click(object sender, EventArgs e)
		{
			systemCertificatesList.SelectedItems.Clear();
			userCertificatesList.SelectedItems.Clear();
			pfxCertificatesList.SelectedItems.Clear();
			selectedCertificate = null;
			clearButton.Enabled = false;
		}
		/// <summary>
		/// Every tab switch disables OK, so a choice must be made again on the new tab. Showing
		/// either store tab reloads its store names from scratch, which also reloads the first
		/// store's certificates.
		/// </summary>
		private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			okButton.Enabled = false;
			createCertificateButton.Visible = false;
			if (tabControl.SelectedTab==systemStoreTab)
			{
				createCertificateButton.Visible = true;
				LoadStoreNames(MachineStore, systemStoreCombo);
			}
			else if (tabControl.SelectedTab==userStoreTab)
			{
				LoadUserStore();
			}
		}
		void LPf.y(byte[] encoded, string subject, string issuer, string detail, int first, int second)
		{
		}
		/// <summary>
		/// In private-key mode, entries without a private key are skipped. Otherwise each reported
		/// certificate is wrapped together with certManager's current values and its subject.
		/// </summary>
		void LPf.a(byte[] encoded, string subject, string issuer, string detail, bool hasPrivateKey)
		{
			if (!privateKeyMode || hasPrivateKey)
				loadedCertificates.Add(new brarenex.LVH(certManager.e(), certManager.C(), certManager.u(), subject));
		}
		void LPf.W(string text, int first, string detail, int second)
		{
		}
		void LPf.oz(int code, string message)
		{
		}
		void LPf.EX(string storeName)
		{
			storeNames.Add(storeName);
		}
		protected brarenex.LVH wb ()
		{
			var certificate = selectedCertificate;
			return certificate;
		}
		/// <summary>
		/// Restores a saved entry. It picks the tab from the entry's type code, or the system store
		/// for null, then runs the tab handler so store combos are refilled before the entry is
		/// searched for. Codes without a case leave the tab as it is. Any exception is reported in
		/// a message box rather than propagated.
		/// </summary>
		protected void wq (brarenex.LVH certificate)
		{
			try
			{
				if (certificate!=null)
				{
					switch( certificate.u())
					{
						case UserStore:
							tabControl.SelectedTab = userStoreTab;
							break;
						case MachineStore:
							tabControl.SelectedTab = systemStoreTab;
							break;
						case PfxFile:
							tabControl.SelectedTab = pfxTab;
							break;
						case PemKey:
							tabControl.SelectedTab = pemTab;
							break;
						case PublicKeyFile:
						case PublicKeyBlob:
							tabControl.SelectedTab = publicKeyTab;
							break;
						case SshPublicKey:
							tabControl.SelectedTab = sshKeyTab;
							break;
					}
				}
				else
					tabControl.SelectedTab = systemStoreTab;
				TabControl_SelectedIndexChanged(null, null);
				if (certificate!=null)
				{
					switch( certificate.u())
					{
						case UserStore:
							SelectSavedStore(userStoreCombo, certificate);
							SelectCertificate(userCertificatesList, certificate);
							break;
						case MachineStore:
							SelectSavedStore(systemStoreCombo, certificate);
							SelectCertificate(systemCertificatesList, certificate);
							break;
						case PfxFile:
							pfxPathText.Text = brarenex.PQr.s(certificate.V());
							pfxPasswordText.Text = certificate.h();
							// The saved path and password are written to the text boxes first, so
							// a later Open click reuses them.
							OpenStore(PfxFile, pfxPathText.Text, pfxPasswordText.Text);
							LoadCertificates(pfxCertificatesList);
							SelectCertificate(pfxCertificatesList, certificate);
							break;
						case PemKey:
							ShowPemKey(certificate);
							break;
						case PublicKeyFile:
						case PublicKeyBlob:
							ShowPublicKey(certificate);
							break;
						case SshPublicKey:
							ShowSshKey(certificate);
							break;
					}
				}
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show(this, e.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		/// <summary>
		/// Selecting the saved store opens it and fills its list, so the saved certificate can be
		/// found even when it is not in the first store.
		/// </summary>
		private void SelectSavedStore(System.Windows.Forms.ComboBox combo, brarenex.LVH certificate)
		{
			// If the saved name is already at index 0, no event fires, but the tab handler has
			// already filled the list for that store. If the name is absent, the first store stays
			// selected.
			int index = combo.Items.IndexOf(brarenex.PQr.s(certificate.V()));
			if (index >= 0)
			{
				combo.SelectedIndex = index;
			}
		}
		private void LoadUserStore()
		{
			var domain = System.Environment.UserDomainName;
			var user = System.Environment.UserName;
			if (domain.Length > 0)
			{
				userAccountLabel.Text = domain + "\\" + user;
			}
			else
			{
				userAccountLabel.Text = user;
			}
			LoadStoreNames(UserStore, userStoreCombo);
		}
		private void LoadStoreNames(int storeType, System.Windows.Forms.ComboBox combo)
		{
			// Clearing the combo resets its index to -1, so the later assignment of 0 always
			// raises SelectedIndexChanged, which opens that store and fills its list. With no
			// names, nothing is loaded.
			storeNames.Clear();
			combo.Items.Clear();
			certManager.V(storeType);
			// Only the user and machine codes enumerate names. Any other code leaves the combo
			// empty.
			switch(storeType)
			{
				case UserStore:
				{
					certManager.fu();
					break;
				}
				case MachineStore:
				{
					certManager.fi();
					break;
				}
			}
			foreach (var storeName in storeNames)
			{
				combo.Items.Add(storeName);
			}
			if (combo.Items.Count > 0)
			{
				combo.SelectedIndex = 0;
			}
			storeNames.Clear();
		}
		/// <summary>
		/// The steps run in order: type first, then password, then the store name converted by
		/// PQr.ee. The store combos always pass an empty password.
		/// </summary>
		private void OpenStore(int storeType, string store, string password)
		{
			certManager.V(storeType);
			certManager.K(password);
			certManager.e(brarenex.PQr.ee(store));
		}
		private void UserStoreCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			OpenStore(UserStore, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			LoadCertificates(userCertificatesList);
		}
		private void SystemStoreCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			OpenStore(MachineStore, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			LoadCertificates(systemCertificatesList);
		}
		/// <summary>
		/// Certificates reach loadedCertificates only through the LPf.a callback during
		/// certManager.fx. Each row keeps its LVH in Tag for later selection. The first row is
		/// selected automatically, which enables OK without a click.
		/// </summary>
		private void LoadCertificates(System.Windows.Forms.ListView list)
		{
			list.Items.Clear();
			list.Focus();
			loadedCertificates.Clear();
			certManager.fx();
			foreach (brarenex.LVH certificate in loadedCertificates)
			{
				var item = new System.Windows.Forms.ListViewItem();
				item.Text = certificate.qq();
				item.SubItems.Add(certificate.qk());
				item.SubItems.Add(FormatExpirationDate(certificate.Z()));
				item.Tag = certificate;
				list.Items.Add(item);
			}
			loadedCertificates.Clear();
			// Selecting the first row matches it by subject, so an earlier row with an equal qq()
			// value would win over it.
			if (list.Items.Count > 0)
			{
				SelectCertificate(list, (brarenex.LVH)(list.Items[0].Tag));
			}
		}
		/// <summary>
		/// Unlike SelectCertificate, a click also passes the chosen entry to certManager.q.
		/// </summary>
		private void CertificateList_Click(object sender, EventArgs e)
		{
			var list = sender as System.Windows.Forms.ListView;
			if (list!=null && list.SelectedItems.Count > 0)
			{
				selectedCertificate = (brarenex.LVH)(list.SelectedItems[0].Tag);
				certManager.q(selectedCertificate);
				clearButton.Enabled = okButton.Enabled = true;
			}
		}
		/// <summary>
		/// Compares qq() of each row with the target through PQr.SS. Because MultiSelect is off,
		/// the last matching row is the one left selected and stored. If nothing matches, the old
		/// selectedCertificate and button states remain.
		/// </summary>
		private void SelectCertificate(System.Windows.Forms.ListView list, brarenex.LVH target)
		{
			list.SelectedItems.Clear();
			list.Focus();
			foreach (System.Windows.Forms.ListViewItem item in list.Items)
			{
				var candidate = (brarenex.LVH)(item.Tag);
				if (brarenex.PQr.SS(target.qq(), candidate.qq()))
				{
					item.Selected = true;
					item.Focused = true;
					selectedCertificate = candidate;
					clearButton.Enabled = okButton.Enabled = true;
				}
			}
		}
		/// <summary>
		/// The PEM browse button matches none of the explicit senders and falls into the last two
		/// branches, where the filter depends on privateKeyMode.
		/// </summary>
		private void BrowseButton_Click(object sender, EventArgs e)
		{
			if (sender ==pfxBrowseButton)
			{
				BrowseForFile(pfxPathText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender ==publicKeyBrowseButton)
			{
				BrowseForFile(publicKeyPathText, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender ==sshKeyBrowseButton)
			{
				BrowseForFile(sshKeyPathText, "SSH Public Key Files (*)|*");
			}
			else if (privateKeyMode)
			{
				BrowseForFile(pemPathText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				BrowseForFile(pemPathText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}
		private void BrowseForFile(System.Windows.Forms.TextBox target, string filter)
		{
			// For example, the PFX filter becomes "PFX Files (*.pfx;*.p12)|*.pfx;*.p12|All Files
			// (*.*)|*.*". A cancelled dialog leaves the text box unchanged.
			openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				target.Text = openFileDialog.FileName;
			}
		}
		private void ShowPemKey(brarenex.LVH key)
		{
			pemPathText.Text = brarenex.PQr.s(key.V());
			pemPasswordText.Text = key.h();
			pemKeyText.Text = key.qr();
			string keyData = brarenex.PQr.s(key.j());
			// The value of j() is appended after a CRLF only when non-empty, so the box shows one
			// or two blocks.
			if (keyData.Length > 0)
			{
				pemKeyText.Text = pemKeyText.Text + "\r\n" + keyData;
			}
			selectedCertificate = key;
			clearButton.Enabled = okButton.Enabled = true;
		}
		/// <summary>
		/// ModifiedChanged fires only when the flag flips, so the handler acts when a user edit
		/// sets it true. Resetting it to false afterwards, in ShowPublicKey or after an error, lets
		/// the next edit trigger parsing again.
		/// </summary>
		private void PublicKeyData_ModifiedChanged(object sender, EventArgs e)
		{
			if (publicKeyDataText.Modified)
			{
				try
				{
					string data = publicKeyDataText.Text;
					// Emptying the text drops the selection and disables OK and Clear.
					if (data.Length == 0)
					{
						ShowPublicKey(null);
					}
					else
					{
						ShowPublicKey(new brarenex.LVH(brarenex.PQr.ee(data)));
					}
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					publicKeyDataText.Modified = false;
				}
			}
		}
		private void ShowPublicKey(brarenex.LVH key)
		{
			if (key!=null)
			{
				// A key opened from a file shows its path and the j() value. Any other type, such
				// as data pasted into the box, clears the path and shows V() instead.
				if (key.u()==PublicKeyFile)
				{
					publicKeyPathText.Text = brarenex.PQr.s(key.V());
					publicKeyDataText.Text = brarenex.PQr.s(key.j());
				}
				else
				{
					publicKeyPathText.Text = "";
					publicKeyDataText.Text = brarenex.PQr.s(key.V());
				}
				clearButton.Enabled = okButton.Enabled = true;
			}
			else
			{
				clearButton.Enabled = okButton.Enabled = false;
			}
			// Cleared after the text is rewritten so that programmatic text does not count as a
			// user edit.
			publicKeyDataText.Modified = false;
			selectedCertificate = key;
		}
		private void SshKeyData_ModifiedChanged(object sender, EventArgs e)
		{
			if (sshKeyDataText.Modified)
			{
				try
				{
					string data = sshKeyDataText.Text;
					if (data.Length == 0)
					{
						ShowSshKey(null);
					}
					else
					{
						// Pasted SSH data is wrapped the same way as a file opened with the SSH
						// Open button, with an empty password.
						ShowSshKey(new brarenex.LVH(SshPublicKey, brarenex.PQr.ee(data), "", "*"));
					}
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					sshKeyDataText.Modified = false;
				}
			}
		}
		private void ShowSshKey(brarenex.LVH key)
		{
			if (key!=null)
			{
				sshKeyDataText.Text = brarenex.PQr.s(key.j());
				clearButton.Enabled = okButton.Enabled = true;
			}
			else
			{
				clearButton.Enabled = okButton.Enabled = false;
			}
			// Reset for the same reason as in ShowPublicKey, so the next user edit raises
			// ModifiedChanged again.
			sshKeyDataText.Modified = false;
			selectedCertificate = key;
		}
		private void OpenButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Dispatches on the clicked Open button. Errors thrown while building or loading
				// an entry appear as an "Error Opening File" message.
				if (sender ==pfxOpenButton)
				{
					OpenStore(PfxFile, pfxPathText.Text, pfxPasswordText.Text);
					LoadCertificates(pfxCertificatesList);
				}
				else if (sender ==pemOpenButton)
				{
					ShowPemKey(new brarenex.LVH(PemKey, pemPathText.Text, pemPasswordText.Text, "*"));
				}
				else if (sender ==publicKeyOpenButton)
				{
					ShowPublicKey(new brarenex.LVH(publicKeyPathText.Text));
				}
				else if (sender ==sshKeyOpenButton)
				{
					ShowSshKey(new brarenex.LVH(SshPublicKey, sshKeyPathText.Text, "", "*"));
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		private void ChangeUserButton_Click(object sender, EventArgs e)
		{
			try
			{
				var dialog = new brarenex.LPg();
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					// After a successful change, the account label and the user store combo are
					// rebuilt.
					userSwitcher.A(dialog.r(), dialog.F());
					LoadUserStore();
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		private void CreateCertificateButton_Click(object sender, EventArgs e)
		{
			// On Windows versions with major version 5 or lower, creation is refused and the user
			// is pointed to makecert.
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				var manager = new brarenex.LPa(null, new object());
				// The setting is turned off before creation and back on after LoadCertificates
				// succeeds. It is set on a separate manager, so the dialog's certManager keeps its
				// own state.
				manager.w("UsePlatformSecurityAPI=false");
				manager.q(new brarenex.LVH());
				// The OID matches the Enhanced Key Usage value named in the message shown on older
				// systems.
				manager.l().q("1.3.6.1.5.5.7.3.1");
				manager.V(MachineStore);
				// The new certificate goes into whichever machine store is currently selected in
				// the system store combo.
				manager.e(brarenex.PQr.eb((string)systemStoreCombo.SelectedItem));
				manager.F(1825);
				manager.Y("sha256");
				manager.A("CN=MelmeTroServer", new System.Random().Next(int.MaxValue));
				manager.w("UsePlatformSecurityAPI=true");
				LoadCertificates(systemCertificatesList);
				// After the reload, the new certificate is selected by comparing its subject with
				// each row.
				if (systemCertificatesList.Items.Count > 0)
				{
					SelectCertificate(systemCertificatesList, manager.l());
				}
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button createCertificateButton;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage systemStoreTab;
		private System.Windows.Forms.TabPage userStoreTab;
		private System.Windows.Forms.TabPage pfxTab;
		private System.Windows.Forms.TabPage pemTab;
		private System.Windows.Forms.TabPage publicKeyTab;
		private System.Windows.Forms.TabPage sshKeyTab;
		private System.Windows.Forms.GroupBox systemStoreGroup;
		private System.Windows.Forms.GroupBox systemCertificatesGroup;
		private System.Windows.Forms.ComboBox systemStoreCombo;
		private System.Windows.Forms.ListView systemCertificatesList;
		private System.Windows.Forms.ColumnHeader systemIssuedToColumn;
		private System.Windows.Forms.ColumnHeader systemIssuedByColumn;
		private System.Windows.Forms.ColumnHeader systemExpirationColumn;
		private System.Windows.Forms.GroupBox userCertificatesGroup;
		private System.Windows.Forms.ListView userCertificatesList;
		private System.Windows.Forms.ColumnHeader userIssuedToColumn;
		private System.Windows.Forms.ColumnHeader userIssuedByColumn;
		private System.Windows.Forms.ColumnHeader userExpirationColumn;
		private System.Windows.Forms.GroupBox userStoreGroup;
		private System.Windows.Forms.ComboBox userStoreCombo;
		private System.Windows.Forms.GroupBox userAccountGroup;
		private System.Windows.Forms.GroupBox pfxCertificatesGroup;
		private System.Windows.Forms.ListView pfxCertificatesList;
		private System.Windows.Forms.ColumnHeader pfxIssuedToColumn;
		private System.Windows.Forms.ColumnHeader pfxIssuedByColumn;
		private System.Windows.Forms.ColumnHeader pfxExpirationColumn;
		private System.Windows.Forms.GroupBox pfxFileGroup;
		private System.Windows.Forms.Button pfxBrowseButton;
		private System.Windows.Forms.GroupBox pemKeyGroup;
		private System.Windows.Forms.TextBox pemKeyText;
		private System.Windows.Forms.TextBox pfxPathText;
		private System.Windows.Forms.Button pfxOpenButton;
		private System.Windows.Forms.GroupBox publicKeyDataGroup;
		private System.Windows.Forms.TextBox publicKeyDataText;
		private System.Windows.Forms.GroupBox publicKeyGroup;
		private System.Windows.Forms.Button publicKeyOpenButton;
		private System.Windows.Forms.Button publicKeyBrowseButton;
		private System.Windows.Forms.TextBox publicKeyPathText;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label userAccountLabel;
		private System.Windows.Forms.Button changeUserButton;
		private System.Windows.Forms.Label pfxPasswordLabel;
		private System.Windows.Forms.TextBox pfxPasswordText;
		private System.Windows.Forms.Label pfxPathLabel;
		private System.Windows.Forms.GroupBox pemFileGroup;
		private System.Windows.Forms.Label pemPasswordLabel;
		private System.Windows.Forms.TextBox pemPasswordText;
		private System.Windows.Forms.Label pemPathLabel;
		private System.Windows.Forms.Button pemOpenButton;
		private System.Windows.Forms.TextBox pemPathText;
		private System.Windows.Forms.Button pemBrowseButton;
		private System.Windows.Forms.GroupBox sshKeyDataGroup;
		private System.Windows.Forms.TextBox sshKeyDataText;
		private System.Windows.Forms.GroupBox sshKeyGroup;
		private System.Windows.Forms.Button sshKeyOpenButton;
		private System.Windows.Forms.Button sshKeyBrowseButton;
		private System.Windows.Forms.TextBox sshKeyPathText;
		/// <summary>
		/// Used by FormatExpirationDate so that month abbreviations parse the same way under every
		/// user culture.
		/// </summary>
		private static IFormatProvider InvariantFormat = CultureInfo.InvariantCulture;
	}
}
