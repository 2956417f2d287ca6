/*
 * Lets the user pick a certificate, public key or private key from one of several sources: the
 * system or user certificate stores, a PFX file, a PEM file, pasted public key or certificate
 * data, or SSH public key data. The constructor's mode decides which source tabs stay visible.
 * storeNames and enumeratedCerts are filled only by the QdT callbacks XW and k, so listStores and
 * listCertificates clear them, call certManager, and then read what the callbacks added. Whatever
 * the user picks ends up in currentCertificate, which z returns. PF restores an earlier choice by
 * switching to its tab, running handleActiveTabChange so the store lists exist, and only then
 * selecting the store and entry.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace djo160V
{
	// Summary:
	//     Dialog for selecting a certificate, public key or private key
	internal class Qdj : Form, QdT
	{
		// Summary:
		//    Inits a certificate selector form
		public Qdj() : this(1) {
        }

		// Summary:
		//    Inits the form; any mode other than 1 shows private keys only,
		//    mode 3 limits the choice to the system store
		public Qdj(int mode)
		{
			// Mode 1 is what the parameterless constructor passes; any other value, including 0 or
			// 2, turns on private-key-only mode.
			this.privateKeyOnly = mode != 1;
			this.InitializeComponent();

			// Created after InitializeComponent and before the handleActiveTabChange call below,
			// because that call lists stores through certManager.
			certManager = new QdP(this, this);
			userContext = new QdA();

			if (privateKeyOnly)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				// In private-key mode the public key and SSH tabs go; mode 3 also drops PEM, PFX
				// and User Store, leaving the System Store tab alone.
				TabControlContainer.TabPages.Remove(tabPagePubKey);
				TabControlContainer.TabPages.Remove(tabPageSSH);

				if (mode == 3)
				{
					TabControlContainer.TabPages.Remove(tabPagePEM);
					TabControlContainer.TabPages.Remove(tabPagePFX);
					TabControlContainer.TabPages.Remove(tabPageCertStoreUser);
				}

				TabControlContainer.SelectedTab = tabPageCertStore;
			}
			else
			{
				TabControlContainer.SelectedTab = tabPageCertStoreUser;
			}

			// System Store is the first tab and is already selected, so assigning it raises no
			// SelectedIndexChanged; calling the handler directly makes sure the store list is
			// filled either way.
			handleActiveTabChange(null, null);
		}

        #region Private Member Variables 


        static System.IFormatProvider dateFormatProvider = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Parses exactly "dd-MMM-yyyy HH:mm:ss" with a three-letter invariant-culture month name
        /// and returns the current culture's short date; any other shape throws FormatException,
        /// which propagates out of listCertificates.
        /// </summary>
        static string formatDate(string date) {
            string shortDate = DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", dateFormatProvider).ToShortDateString();
            return shortDate;
        }


        /// <summary>
        /// The selection z returns; set by handleSelect, selectCertificate and the show methods,
        /// and null after Clear or when an empty text box is parsed.
        /// </summary>
        private QiV currentCertificate = null;

        // Private Cert Store and Selector
        private QdP certManager = null;
        /// <summary>
        /// Used only by handleChangeUser.
        /// </summary>
        private QdA userContext = null;


        // for filtering the enumerated certificates before adding
        private ArrayList enumeratedCerts = new ArrayList();

        // the enumerated list of certificate containers
        private ArrayList storeNames = new ArrayList();

        // Mode of operation
        private bool privateKeyOnly = false;

        #endregion

        #region Private Controls

        // Common Controls
        private System.Windows.Forms.Button bCancel;
		/// <summary>
		/// Starts disabled; every path that sets a non-null currentCertificate enables it, and each
		/// tab change disables it again.
		/// </summary>
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreate;

        private System.Windows.Forms.TabPage tabPageCertStore;
        private System.Windows.Forms.TabPage tabPageCertStoreUser; 
        private System.Windows.Forms.TabPage tabPagePFX;
        private System.Windows.Forms.TabPage tabPagePEM;
        private System.Windows.Forms.TabPage tabPagePubKey;
        private System.Windows.Forms.TabPage tabPageSSH;

        private System.Windows.Forms.TabControl TabControlContainer;

        // SystemStore
        private System.Windows.Forms.GroupBox GroupBoxCurSystem;
		private System.Windows.Forms.GroupBox GroupBoxCurCertList;
		private System.Windows.Forms.ComboBox ComboBoxCurSystem;
		private System.Windows.Forms.ListView ListViewCurSystem;
		private System.Windows.Forms.ColumnHeader columnHeaderIssuedTo;
		private System.Windows.Forms.ColumnHeader columnHeaderIssuedBy;
		private System.Windows.Forms.ColumnHeader columnHeaderExpiration;

		// User Store
		private System.Windows.Forms.GroupBox GroupBoxCurUserCertList;
		private System.Windows.Forms.ListView ListViewCurUser;
		private System.Windows.Forms.ColumnHeader columnHeaderUserIssuedTo;
		private System.Windows.Forms.ColumnHeader columnHeaderUserIssuedBy;
		private System.Windows.Forms.ColumnHeader columnHeaderUserExpiration;
		private System.Windows.Forms.GroupBox GroupBoxCurUser;
		private System.Windows.Forms.ComboBox cmbCurUserStore;
		private System.Windows.Forms.GroupBox GroupBoxUserAccount;


		// PFX
		private System.Windows.Forms.GroupBox GroupBoxPFXCertList;
		private System.Windows.Forms.ListView ListViewPFXSystem;
		private System.Windows.Forms.ColumnHeader columnHeaderPFXIssuedTo;
		private System.Windows.Forms.ColumnHeader columnHeaderPFXIssuedBy;
		private System.Windows.Forms.ColumnHeader columnHeaderPFXExpiration;
		private System.Windows.Forms.GroupBox GroupBoxPFXFile;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.GroupBox GroupBoxPEMKey;
		private System.Windows.Forms.TextBox txtPEMKeyData;


		private System.Windows.Forms.TextBox txtPFXPath;
		private System.Windows.Forms.Button bPFXOpen;

		// Public Key
		private System.Windows.Forms.GroupBox GroupBoxPubKeyData;
		private System.Windows.Forms.TextBox txtPublicData;
		private System.Windows.Forms.GroupBox GroupBoxPubKeyFile;
		private System.Windows.Forms.Button bPubKeyOpen;
		private System.Windows.Forms.Button bPubKeyBrowse;
		private System.Windows.Forms.TextBox txtPubKeyPath;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label labelCurUserName;
		private System.Windows.Forms.Button bChangeUser;

		private System.Windows.Forms.Label lblPFXPassword;
		private System.Windows.Forms.TextBox txtPFXPassword;
		private System.Windows.Forms.Label lblPFXPath;

		private System.Windows.Forms.GroupBox GroupBoxPEMFile;
		private System.Windows.Forms.Label lblPEMPassword;
		private System.Windows.Forms.TextBox txtPEMPassword;
		private System.Windows.Forms.Label lblPEMPath;
		private System.Windows.Forms.Button bPEMOpen;
		private System.Windows.Forms.TextBox txtPEMPath;
		private System.Windows.Forms.Button bPEMBrowse;

		// ssh
		private System.Windows.Forms.GroupBox GroupBoxSSHPubKeyData;
		private System.Windows.Forms.TextBox txtSSHPubKeyData;
		private System.Windows.Forms.GroupBox GroupBoxSSHPubKeyFile;
		private System.Windows.Forms.Button bSSHPubKeyOpen;
		private System.Windows.Forms.Button bSSHPubKeyBrowse;
		private System.Windows.Forms.TextBox txtSSHPubKeyPath;
		#endregion

		#region Private Methods

        /// <summary>
        /// Creates and lays out the controls of the form
        /// </summary>
        private void InitializeComponent()
		{
			// Create Common Controls
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bCreate = new System.Windows.Forms.Button();

			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();

			// Create Tab control and Tab pages
			this.TabControlContainer = new System.Windows.Forms.TabControl();
			this.tabPageCertStoreUser = new System.Windows.Forms.TabPage();
			this.GroupBoxUserAccount = new System.Windows.Forms.GroupBox();
			this.labelCurUserName = new System.Windows.Forms.Label();
			this.bChangeUser = new System.Windows.Forms.Button();
			this.GroupBoxCurUserCertList = new System.Windows.Forms.GroupBox();
			this.ListViewCurUser = new System.Windows.Forms.ListView();
			this.columnHeaderUserIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderUserIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderUserExpiration = new System.Windows.Forms.ColumnHeader();
			this.GroupBoxCurUser = new System.Windows.Forms.GroupBox();
			this.cmbCurUserStore = new System.Windows.Forms.ComboBox();
			this.tabPageCertStore = new System.Windows.Forms.TabPage();
			this.GroupBoxCurCertList = new System.Windows.Forms.GroupBox();
			this.ListViewCurSystem = new System.Windows.Forms.ListView();
			this.columnHeaderIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderExpiration = new System.Windows.Forms.ColumnHeader();
			this.GroupBoxCurSystem = new System.Windows.Forms.GroupBox();
			this.ComboBoxCurSystem = new System.Windows.Forms.ComboBox();

			this.tabPagePFX = new System.Windows.Forms.TabPage();
			this.GroupBoxPFXCertList = new System.Windows.Forms.GroupBox();
			this.ListViewPFXSystem = new System.Windows.Forms.ListView();
			this.columnHeaderPFXIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPFXIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPFXExpiration = new System.Windows.Forms.ColumnHeader();
			this.GroupBoxPFXFile = new System.Windows.Forms.GroupBox();
			this.lblPFXPassword = new System.Windows.Forms.Label();
			this.txtPFXPath = new System.Windows.Forms.TextBox();
			this.txtPFXPassword = new System.Windows.Forms.TextBox();
			this.bPFXBrowse = new System.Windows.Forms.Button();
			this.lblPFXPath = new System.Windows.Forms.Label();
			this.bPFXOpen = new System.Windows.Forms.Button();

			this.tabPagePEM = new System.Windows.Forms.TabPage();
			this.GroupBoxPEMFile = new System.Windows.Forms.GroupBox();
			this.lblPEMPassword = new System.Windows.Forms.Label();
			this.txtPEMPassword = new System.Windows.Forms.TextBox();
			this.lblPEMPath = new System.Windows.Forms.Label();
			this.bPEMOpen = new System.Windows.Forms.Button();
			this.txtPEMPath = new System.Windows.Forms.TextBox();
			this.bPEMBrowse = new System.Windows.Forms.Button();
			this.GroupBoxPEMKey = new System.Windows.Forms.GroupBox();
			this.txtPEMKeyData = new System.Windows.Forms.TextBox();
			this.tabPagePubKey = new System.Windows.Forms.TabPage();
			this.GroupBoxPubKeyData = new System.Windows.Forms.GroupBox();
			this.txtPublicData = new System.Windows.Forms.TextBox();
			this.GroupBoxPubKeyFile = new System.Windows.Forms.GroupBox();
			this.bPubKeyOpen = new System.Windows.Forms.Button();
			this.txtPubKeyPath = new System.Windows.Forms.TextBox();
			this.bPubKeyBrowse = new System.Windows.Forms.Button();
			this.tabPageSSH = new System.Windows.Forms.TabPage();
			this.GroupBoxSSHPubKeyData = new System.Windows.Forms.GroupBox();
			this.txtSSHPubKeyData = new System.Windows.Forms.TextBox();
			this.GroupBoxSSHPubKeyFile = new System.Windows.Forms.GroupBox();
			this.bSSHPubKeyOpen = new System.Windows.Forms.Button();
			this.txtSSHPubKeyPath = new System.Windows.Forms.TextBox();
			this.bSSHPubKeyBrowse = new System.Windows.Forms.Button();
			this.TabControlContainer.SuspendLayout();
			this.tabPageCertStoreUser.SuspendLayout();
			this.GroupBoxUserAccount.SuspendLayout();
			this.GroupBoxCurUserCertList.SuspendLayout();
			this.GroupBoxCurUser.SuspendLayout();
			this.tabPageCertStore.SuspendLayout();
			this.GroupBoxCurCertList.SuspendLayout();
			this.GroupBoxCurSystem.SuspendLayout();

			this.tabPagePFX.SuspendLayout();
			this.GroupBoxPFXCertList.SuspendLayout();
			this.GroupBoxPFXFile.SuspendLayout();
			this.tabPagePEM.SuspendLayout();
			this.GroupBoxPEMFile.SuspendLayout();
			this.GroupBoxPEMKey.SuspendLayout();
			this.tabPagePubKey.SuspendLayout();
			this.GroupBoxPubKeyData.SuspendLayout();
			this.GroupBoxPubKeyFile.SuspendLayout();
			this.tabPageSSH.SuspendLayout();
			this.GroupBoxSSHPubKeyData.SuspendLayout();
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
			this.bClear.Click += new System.EventHandler(this.handleClickClear);
			this.bClear.Enabled = false;
			// 
			// bCreate
			// 
			this.bCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bCreate.Location = new System.Drawing.Point(93, 334);
			this.bCreate.Name = "bCreate";
			this.bCreate.Size = new System.Drawing.Size(125, 23);
			this.bCreate.TabIndex = 6;
			this.bCreate.Text = "Create New Certificate";
			this.bCreate.Click += new System.EventHandler(this.createNewCertificate);
			// 
			// TabControlContainer
			// 
			this.TabControlContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.TabControlContainer.Controls.Add(this.tabPageCertStore);
			this.TabControlContainer.Controls.Add(this.tabPageCertStoreUser);
			this.TabControlContainer.Controls.Add(this.tabPagePFX);
			this.TabControlContainer.Controls.Add(this.tabPagePEM);
			this.TabControlContainer.Controls.Add(this.tabPagePubKey);
			this.TabControlContainer.Controls.Add(this.tabPageSSH);
			this.TabControlContainer.Location = new System.Drawing.Point(12, 12);
			this.TabControlContainer.Name = "TabControlContainer";
			this.TabControlContainer.SelectedIndex = 0;
			this.TabControlContainer.Size = new System.Drawing.Size(588, 316);
			this.TabControlContainer.TabIndex = 7;
			this.TabControlContainer.SelectedIndexChanged += new System.EventHandler(this.handleActiveTabChange);
			// 
			// tabPageCertStore
			// 

			this.tabPageCertStore.Controls.Add(this.GroupBoxCurCertList);
			this.tabPageCertStore.Controls.Add(this.GroupBoxCurSystem);
			this.tabPageCertStore.Location = new System.Drawing.Point(4, 22);
			this.tabPageCertStore.Name = "tabPageCertStore";
			this.tabPageCertStore.Size = new System.Drawing.Size(580, 290);
			this.tabPageCertStore.TabIndex = 0;
			this.tabPageCertStore.Text = "System Store";
			// 
			// GroupBoxCurCertList
			// 
			this.GroupBoxCurCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxCurCertList.Controls.Add(this.ListViewCurSystem);
			this.GroupBoxCurCertList.Location = new System.Drawing.Point(3, 55);
			this.GroupBoxCurCertList.Name = "GroupBoxCurCertList";
			this.GroupBoxCurCertList.Size = new System.Drawing.Size(574, 232);
			this.GroupBoxCurCertList.TabIndex = 1;
			this.GroupBoxCurCertList.TabStop = false;
			this.GroupBoxCurCertList.Text = "Certificates";
			// 
			// ListViewCurSystem
			// 
			this.ListViewCurSystem.AllowColumnReorder = true;
			this.ListViewCurSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ListViewCurSystem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
			{
				this.columnHeaderIssuedTo,
				this.columnHeaderIssuedBy,
				this.columnHeaderExpiration
			});
			this.ListViewCurSystem.Location = new System.Drawing.Point(6, 19);
			this.ListViewCurSystem.Name = "ListViewCurSystem";
			this.ListViewCurSystem.MultiSelect = false;
			this.ListViewCurSystem.HideSelection = false;
			this.ListViewCurSystem.FullRowSelect = true;
			this.ListViewCurSystem.Size = new System.Drawing.Size(562, 207);
			this.ListViewCurSystem.TabIndex = 0;
			this.ListViewCurSystem.View = System.Windows.Forms.View.Details;
			this.ListViewCurSystem.Click += new System.EventHandler(this.handleSelect);
			// 
			// columnHeaderIssuedTo
			// 
			this.columnHeaderIssuedTo.Text = "Issued To";
			this.columnHeaderIssuedTo.Width = 204;
			// 
			// columnHeaderIssuedBy
			// 
			this.columnHeaderIssuedBy.Text = "Issued By";
			this.columnHeaderIssuedBy.Width = 204;
			// 
			// columnHeaderExpiration
			// 
			this.columnHeaderExpiration.Text = "Expiration Date";
			this.columnHeaderExpiration.Width = 150;
			// 
			// GroupBoxCurSystem
			// 
			this.GroupBoxCurSystem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxCurSystem.Controls.Add(this.ComboBoxCurSystem);
			this.GroupBoxCurSystem.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxCurSystem.Name = "GroupBoxCurSystem";
			this.GroupBoxCurSystem.Size = new System.Drawing.Size(574, 46);
			this.GroupBoxCurSystem.TabIndex = 0;
			this.GroupBoxCurSystem.TabStop = false;
			this.GroupBoxCurSystem.Text = "Store";
			// 
			// ComboBoxCurSystem
			// 
			this.ComboBoxCurSystem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ComboBoxCurSystem.Location = new System.Drawing.Point(6, 19);
			this.ComboBoxCurSystem.Name = "ComboBoxCurSystem";
			this.ComboBoxCurSystem.Size = new System.Drawing.Size(562, 21);
			this.ComboBoxCurSystem.TabIndex = 0;
			this.ComboBoxCurSystem.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboBoxCurSystem.SelectedIndexChanged += new System.EventHandler(this.handleSystemStoreChange);
			// 
			// tabPageCertStoreUser
			// 
			this.tabPageCertStoreUser.Controls.Add(this.GroupBoxUserAccount);
			this.tabPageCertStoreUser.Controls.Add(this.GroupBoxCurUserCertList);
			this.tabPageCertStoreUser.Controls.Add(this.GroupBoxCurUser);
			this.tabPageCertStoreUser.Location = new System.Drawing.Point(4, 22);
			this.tabPageCertStoreUser.Name = "tabPageCertStoreUser";
			this.tabPageCertStoreUser.Size = new System.Drawing.Size(580, 290);
			this.tabPageCertStoreUser.TabIndex = 1;
			this.tabPageCertStoreUser.Text = "User Store";
			// 
			// GroupBoxUserAccount
			// 
			this.GroupBoxUserAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxUserAccount.Controls.Add(this.labelCurUserName);
			this.GroupBoxUserAccount.Controls.Add(this.bChangeUser);
			this.GroupBoxUserAccount.Location = new System.Drawing.Point(329, 3);
			this.GroupBoxUserAccount.Name = "GroupBoxUserAccount";
			this.GroupBoxUserAccount.Size = new System.Drawing.Size(248, 46);
			this.GroupBoxUserAccount.TabIndex = 1;
			this.GroupBoxUserAccount.TabStop = false;
			this.GroupBoxUserAccount.Text = "User Account";
			// 
			// labelCurUserName
			// 
			this.labelCurUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelCurUserName.Location = new System.Drawing.Point(6, 22);
			this.labelCurUserName.Name = "labelCurUserName";
			this.labelCurUserName.Size = new System.Drawing.Size(155, 18);
			this.labelCurUserName.TabIndex = 0;
            this.labelCurUserName.Text = "Current User";
			// 
			// bChangeUser
			// 
			this.bChangeUser.Location = new System.Drawing.Point(167, 17);
			this.bChangeUser.Name = "bChangeUser";
			this.bChangeUser.Size = new System.Drawing.Size(75, 23);
			this.bChangeUser.TabIndex = 1;
			this.bChangeUser.Text = "Change...";
			this.bChangeUser.Click += new System.EventHandler(this.handleChangeUser);
			// 
			// GroupBoxCurUserCertList
			// 
			this.GroupBoxCurUserCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxCurUserCertList.Controls.Add(this.ListViewCurUser);
			this.GroupBoxCurUserCertList.Location = new System.Drawing.Point(3, 55);
			this.GroupBoxCurUserCertList.Name = "GroupBoxCurUserCertList";
			this.GroupBoxCurUserCertList.Size = new System.Drawing.Size(574, 232);
			this.GroupBoxCurUserCertList.TabIndex = 2;
			this.GroupBoxCurUserCertList.TabStop = false;
			this.GroupBoxCurUserCertList.Text = "Certificates";
			// 
			// ListViewCurUser
			// 
			this.ListViewCurUser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ListViewCurUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
			{
				this.columnHeaderUserIssuedTo,
				this.columnHeaderUserIssuedBy,
				this.columnHeaderUserExpiration
			});
			this.ListViewCurUser.Location = new System.Drawing.Point(6, 19);
			this.ListViewCurUser.Name = "ListViewCurUser";
			this.ListViewCurUser.MultiSelect = false;
			this.ListViewCurUser.HideSelection = false;
			this.ListViewCurUser.FullRowSelect = true;
			this.ListViewCurUser.Size = new System.Drawing.Size(562, 207);
			this.ListViewCurUser.TabIndex = 0;
			this.ListViewCurUser.View = System.Windows.Forms.View.Details;
			this.ListViewCurUser.Click += new System.EventHandler(this.handleSelect);
			// 
			// columnHeaderUserIssuedTo
			// 
			this.columnHeaderUserIssuedTo.Text = "Issued To";
			this.columnHeaderUserIssuedTo.Width = 204;
			// 
			// columnHeaderUserIssuedBy
			// 
			this.columnHeaderUserIssuedBy.Text = "Issued By";
			this.columnHeaderUserIssuedBy.Width = 204;
			// 
			// columnHeaderUserExpiration
			// 
			this.columnHeaderUserExpiration.Text = "Expiration Date";
			this.columnHeaderUserExpiration.Width = 150;
			// 
			// GroupBoxCurUser
			// 
			this.GroupBoxCurUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxCurUser.Controls.Add(this.cmbCurUserStore);
			this.GroupBoxCurUser.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxCurUser.Name = "GroupBoxCurUser";
			this.GroupBoxCurUser.Size = new System.Drawing.Size(320, 46);
			this.GroupBoxCurUser.TabIndex = 0;
			this.GroupBoxCurUser.TabStop = false;
			this.GroupBoxCurUser.Text = "Store";
			// 
			// cmbCurUserStore
			// 
			this.cmbCurUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbCurUserStore.Location = new System.Drawing.Point(6, 19);
			this.cmbCurUserStore.Name = "cmbCurUserStore";
			this.cmbCurUserStore.Size = new System.Drawing.Size(308, 21);
			this.cmbCurUserStore.TabIndex = 0;
			this.cmbCurUserStore.SelectedIndexChanged += new System.EventHandler(this.handleUserStoreChange);
			// 
			// tabPagePFX
			// 
			this.tabPagePFX.Controls.Add(this.GroupBoxPFXCertList);
			this.tabPagePFX.Controls.Add(this.GroupBoxPFXFile);
			this.tabPagePFX.Location = new System.Drawing.Point(4, 22);
			this.tabPagePFX.Name = "tabPagePFX";
			this.tabPagePFX.Size = new System.Drawing.Size(580, 290);
			this.tabPagePFX.TabIndex = 2;
			this.tabPagePFX.Text = "PFX Store";
			// 
			// GroupBoxPFXCertList
			// 
			this.GroupBoxPFXCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxPFXCertList.Controls.Add(this.ListViewPFXSystem);
			this.GroupBoxPFXCertList.Location = new System.Drawing.Point(3, 83);
			this.GroupBoxPFXCertList.Name = "GroupBoxPFXCertList";
			this.GroupBoxPFXCertList.Size = new System.Drawing.Size(574, 204);
			this.GroupBoxPFXCertList.TabIndex = 1;
			this.GroupBoxPFXCertList.TabStop = false;
			this.GroupBoxPFXCertList.Text = "Certificates";
			// 
			// ListViewPFXSystem
			// 
			this.ListViewPFXSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ListViewPFXSystem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
			{
				this.columnHeaderPFXIssuedTo,
				this.columnHeaderPFXIssuedBy,
				this.columnHeaderPFXExpiration
			});
			this.ListViewPFXSystem.Location = new System.Drawing.Point(6, 19);
			this.ListViewPFXSystem.Name = "ListViewPFXSystem";
			this.ListViewPFXSystem.MultiSelect = false;
			this.ListViewPFXSystem.HideSelection = false;
			this.ListViewPFXSystem.FullRowSelect = true;
			this.ListViewPFXSystem.Size = new System.Drawing.Size(562, 179);
			this.ListViewPFXSystem.TabIndex = 0;
			this.ListViewPFXSystem.View = System.Windows.Forms.View.Details;
			this.ListViewPFXSystem.Click += new System.EventHandler(this.handleSelect);
			// 
			// columnHeaderPFXIssuedTo
			// 
			this.columnHeaderPFXIssuedTo.Text = "Issued To";
			this.columnHeaderPFXIssuedTo.Width = 204;
			// 
			// columnHeaderPFXIssuedBy
			// 
			this.columnHeaderPFXIssuedBy.Text = "Issued By";
			this.columnHeaderPFXIssuedBy.Width = 204;
			// 
			// columnHeaderPFXExpiration
			// 
			this.columnHeaderPFXExpiration.Text = "Expiration Date";
			this.columnHeaderPFXExpiration.Width = 150;
			// 
			// GroupBoxPFXFile
			// 
			this.GroupBoxPFXFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxPFXFile.Controls.Add(this.lblPFXPassword);
			this.GroupBoxPFXFile.Controls.Add(this.txtPFXPath);
			this.GroupBoxPFXFile.Controls.Add(this.txtPFXPassword);
			this.GroupBoxPFXFile.Controls.Add(this.bPFXBrowse);
			this.GroupBoxPFXFile.Controls.Add(this.lblPFXPath);
			this.GroupBoxPFXFile.Controls.Add(this.bPFXOpen);
			this.GroupBoxPFXFile.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxPFXFile.Name = "GroupBoxPFXFile";
			this.GroupBoxPFXFile.Size = new System.Drawing.Size(574, 74);
			this.GroupBoxPFXFile.TabIndex = 0;
			this.GroupBoxPFXFile.TabStop = false;
			this.GroupBoxPFXFile.Text = "PFX File";
			// 
			// lblPFXPassword
			// 
			this.lblPFXPassword.Location = new System.Drawing.Point(6, 50);
			this.lblPFXPassword.Name = "lblPFXPassword";
			this.lblPFXPassword.Size = new System.Drawing.Size(120, 13);
			this.lblPFXPassword.TabIndex = 3;
			this.lblPFXPassword.Text = "Password (Optional):";
			// 
			// txtPFXPath
			// 
			this.txtPFXPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPFXPath.Location = new System.Drawing.Point(132, 18);
			this.txtPFXPath.Name = "txtPFXPath";
			this.txtPFXPath.Size = new System.Drawing.Size(355, 20);
			this.txtPFXPath.TabIndex = 1;
			// 
			// txtPFXPassword
			// 
			this.txtPFXPassword.Location = new System.Drawing.Point(132, 47);
			this.txtPFXPassword.Name = "txtPFXPassword";
			this.txtPFXPassword.PasswordChar = '*';
			this.txtPFXPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPFXPassword.TabIndex = 4;
			// 
			// bPFXBrowse
			// 
			this.bPFXBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPFXBrowse.Name = "bPFXBrowse";
			this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPFXBrowse.TabIndex = 2;
			this.bPFXBrowse.Text = "Browse...";
			this.bPFXBrowse.Click += new System.EventHandler(this.handleBrowse);
			// 
			// lblPFXPath
			// 
			this.lblPFXPath.Location = new System.Drawing.Point(6, 21);
			this.lblPFXPath.Name = "lblPFXPath";
			this.lblPFXPath.Size = new System.Drawing.Size(120, 13);
			this.lblPFXPath.TabIndex = 0;
			this.lblPFXPath.Text = "PFX File Location:";
			// 
			// bPFXOpen
			// 
			this.bPFXOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
			this.bPFXOpen.Name = "bPFXOpen";
			this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
			this.bPFXOpen.TabIndex = 5;
			this.bPFXOpen.Text = "Open";
			this.bPFXOpen.Click += new System.EventHandler(this.handleOpenFile);
			// 
			// tabPagePEM
			// 
			this.tabPagePEM.Controls.Add(this.GroupBoxPEMFile);
			this.tabPagePEM.Controls.Add(this.GroupBoxPEMKey);
			this.tabPagePEM.Location = new System.Drawing.Point(4, 22);
			this.tabPagePEM.Name = "tabPagePEM";
			this.tabPagePEM.Size = new System.Drawing.Size(580, 290);
			this.tabPagePEM.TabIndex = 3;
			this.tabPagePEM.Text = "PEM";
			// 
			// GroupBoxPEMFile
			// 
			this.GroupBoxPEMFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxPEMFile.Controls.Add(this.lblPEMPassword);
			this.GroupBoxPEMFile.Controls.Add(this.txtPEMPassword);
			this.GroupBoxPEMFile.Controls.Add(this.lblPEMPath);
			this.GroupBoxPEMFile.Controls.Add(this.bPEMOpen);
			this.GroupBoxPEMFile.Controls.Add(this.txtPEMPath);
			this.GroupBoxPEMFile.Controls.Add(this.bPEMBrowse);
			this.GroupBoxPEMFile.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxPEMFile.Name = "GroupBoxPEMFile";
			this.GroupBoxPEMFile.Size = new System.Drawing.Size(574, 74);
			this.GroupBoxPEMFile.TabIndex = 0;
			this.GroupBoxPEMFile.TabStop = false;
			this.GroupBoxPEMFile.Text = "PEM File";
			// 
			// lblPEMPassword
			// 
			this.lblPEMPassword.Location = new System.Drawing.Point(6, 50);
			this.lblPEMPassword.Name = "lblPEMPassword";
			this.lblPEMPassword.Size = new System.Drawing.Size(120, 13);
			this.lblPEMPassword.TabIndex = 3;
			this.lblPEMPassword.Text = "Password (Optional):";
			// 
			// txtPEMPassword
			// 
			this.txtPEMPassword.Location = new System.Drawing.Point(132, 47);
			this.txtPEMPassword.Name = "txtPEMPassword";
			this.txtPEMPassword.PasswordChar = '*';
			this.txtPEMPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPEMPassword.TabIndex = 4;
			// 
			// lblPEMPath
			// 
			this.lblPEMPath.Location = new System.Drawing.Point(6, 21);
			this.lblPEMPath.Name = "lblPEMPath";
			this.lblPEMPath.Size = new System.Drawing.Size(120, 13);
			this.lblPEMPath.TabIndex = 0;
			this.lblPEMPath.Text = "PEM File Location:";
			// 
			// bPEMOpen
			// 
			this.bPEMOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
			this.bPEMOpen.Name = "bPEMOpen";
			this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
			this.bPEMOpen.TabIndex = 5;
			this.bPEMOpen.Text = "Open";
			this.bPEMOpen.Click += new System.EventHandler(this.handleOpenFile);
			// 
			// txtPEMPath
			// 
			this.txtPEMPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPEMPath.Location = new System.Drawing.Point(132, 18);
			this.txtPEMPath.Name = "txtPEMPath";
			this.txtPEMPath.Size = new System.Drawing.Size(355, 20);
			this.txtPEMPath.TabIndex = 1;
			// 
			// bPEMBrowse
			// 
			this.bPEMBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPEMBrowse.Name = "bPEMBrowse";
			this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPEMBrowse.TabIndex = 2;
			this.bPEMBrowse.Text = "Browse...";
			this.bPEMBrowse.Click += new System.EventHandler(this.handleBrowse);
			// 
			// GroupBoxPEMKey
			// 
			this.GroupBoxPEMKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxPEMKey.Controls.Add(this.txtPEMKeyData);
			this.GroupBoxPEMKey.Location = new System.Drawing.Point(3, 83);
			this.GroupBoxPEMKey.Name = "GroupBoxPEMKey";
			this.GroupBoxPEMKey.Size = new System.Drawing.Size(574, 204);
			this.GroupBoxPEMKey.TabIndex = 1;
			this.GroupBoxPEMKey.TabStop = false;
			this.GroupBoxPEMKey.Text = "PEM-Encoded Key";
			// 
			// txtPEMKeyData
			// 
			this.txtPEMKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPEMKeyData.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.txtPEMKeyData.Location = new System.Drawing.Point(6, 19);
			this.txtPEMKeyData.Multiline = true;
			this.txtPEMKeyData.Name = "txtPEMKeyData";
			this.txtPEMKeyData.ScrollBars = ScrollBars.Both;
			this.txtPEMKeyData.Size = new System.Drawing.Size(562, 179);
			this.txtPEMKeyData.TabIndex = 0;
			// 
			// tabPagePubKey
			// 
			this.tabPagePubKey.Controls.Add(this.GroupBoxPubKeyData);
			this.tabPagePubKey.Controls.Add(this.GroupBoxPubKeyFile);
			this.tabPagePubKey.Location = new System.Drawing.Point(4, 22);
			this.tabPagePubKey.Name = "tabPagePubKey";
			this.tabPagePubKey.Size = new System.Drawing.Size(580, 290);
			this.tabPagePubKey.TabIndex = 4;
			this.tabPagePubKey.Text = "Public Key / Certificate";
			// 
			// GroupBoxPubKeyData
			// 
			this.GroupBoxPubKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxPubKeyData.Controls.Add(this.txtPublicData);
			this.GroupBoxPubKeyData.Location = new System.Drawing.Point(3, 55);
			this.GroupBoxPubKeyData.Name = "GroupBoxPubKeyData";
			this.GroupBoxPubKeyData.Size = new System.Drawing.Size(574, 232);
			this.GroupBoxPubKeyData.TabIndex = 1;
			this.GroupBoxPubKeyData.TabStop = false;
			this.GroupBoxPubKeyData.Text = "Public Key Data";
			// 
			// txtPublicData
			// 
			this.txtPublicData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPublicData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPublicData.Location = new System.Drawing.Point(6, 19);
			this.txtPublicData.Multiline = true;
			this.txtPublicData.Name = "txtPublicData";
			this.txtPublicData.ScrollBars = ScrollBars.Both;
			this.txtPublicData.Size = new System.Drawing.Size(562, 207);
			this.txtPublicData.TabIndex = 0;
			this.txtPublicData.ModifiedChanged += new System.EventHandler(this.handleTextDataChange);
			// 
			// GroupBoxPubKeyFile
			// 
			this.GroupBoxPubKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxPubKeyFile.Controls.Add(this.bPubKeyOpen);
			this.GroupBoxPubKeyFile.Controls.Add(this.txtPubKeyPath);
			this.GroupBoxPubKeyFile.Controls.Add(this.bPubKeyBrowse);
			this.GroupBoxPubKeyFile.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxPubKeyFile.Name = "GroupBoxPubKeyFile";
			this.GroupBoxPubKeyFile.Size = new System.Drawing.Size(574, 46);
			this.GroupBoxPubKeyFile.TabIndex = 0;
			this.GroupBoxPubKeyFile.TabStop = false;
			this.GroupBoxPubKeyFile.Text = "Public Key";
			// 
			// bPubKeyOpen
			// 
			this.bPubKeyOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPubKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bPubKeyOpen.Name = "bPubKeyOpen";
			this.bPubKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bPubKeyOpen.TabIndex = 2;
			this.bPubKeyOpen.Text = "Open";
			this.bPubKeyOpen.Click += new System.EventHandler(this.handleOpenFile);
			// 
			// txtPubKeyPath
			// 
			this.txtPubKeyPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPubKeyPath.Location = new System.Drawing.Point(6, 19);
			this.txtPubKeyPath.Name = "txtPubKeyPath";
			this.txtPubKeyPath.Size = new System.Drawing.Size(400, 20);
			this.txtPubKeyPath.TabIndex = 0;
			// 
			// bPubKeyBrowse
			// 
			this.bPubKeyBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPubKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bPubKeyBrowse.Name = "bPubKeyBrowse";
			this.bPubKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPubKeyBrowse.TabIndex = 1;
			this.bPubKeyBrowse.Text = "Browse...";
			this.bPubKeyBrowse.Click += new System.EventHandler(this.handleBrowse);
			// 
			// tabPageSSH
			// 
			this.tabPageSSH.Controls.Add(this.GroupBoxSSHPubKeyFile);
			this.tabPageSSH.Controls.Add(this.GroupBoxSSHPubKeyData);
			this.tabPageSSH.Location = new System.Drawing.Point(4, 22);
			this.tabPageSSH.Name = "tabPageSSH";
			this.tabPageSSH.Size = new System.Drawing.Size(580, 290);
			this.tabPageSSH.TabIndex = 5;
			this.tabPageSSH.Text = "SSH Public Key";
			// 
			// GroupBoxSSHPubKeyData
			// 
			this.GroupBoxSSHPubKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxSSHPubKeyData.Controls.Add(this.txtSSHPubKeyData);
			this.GroupBoxSSHPubKeyData.Location = new System.Drawing.Point(3, 55);
			this.GroupBoxSSHPubKeyData.Name = "GroupBoxSSHPubKeyData";
			this.GroupBoxSSHPubKeyData.Size = new System.Drawing.Size(574, 232);
			this.GroupBoxSSHPubKeyData.TabIndex = 1;
			this.GroupBoxSSHPubKeyData.TabStop = false;
			this.GroupBoxSSHPubKeyData.Text = "SSH Public Key Data";
			// 
			// txtSSHPubKeyData
			// 
			this.txtSSHPubKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSSHPubKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtSSHPubKeyData.Location = new System.Drawing.Point(6, 19);
			this.txtSSHPubKeyData.Multiline = true;
			this.txtSSHPubKeyData.Name = "txtSSHPubKeyData";
			this.txtSSHPubKeyData.ScrollBars = ScrollBars.Both;
			this.txtSSHPubKeyData.Size = new System.Drawing.Size(562, 207);
			this.txtSSHPubKeyData.TabIndex = 0;
			this.txtSSHPubKeyData.ModifiedChanged += new System.EventHandler(this.handleSSHPubKeyDataModified);
			// 
			// GroupBoxSSHPubKeyFile
			// 
			this.GroupBoxSSHPubKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupBoxSSHPubKeyFile.Controls.Add(this.bSSHPubKeyOpen);
			this.GroupBoxSSHPubKeyFile.Controls.Add(this.txtSSHPubKeyPath);
			this.GroupBoxSSHPubKeyFile.Controls.Add(this.bSSHPubKeyBrowse);
			this.GroupBoxSSHPubKeyFile.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxSSHPubKeyFile.Name = "GroupBoxSSHPubKeyFile";
			this.GroupBoxSSHPubKeyFile.Size = new System.Drawing.Size(574, 46);
			this.GroupBoxSSHPubKeyFile.TabIndex = 0;
			this.GroupBoxSSHPubKeyFile.TabStop = false;
			this.GroupBoxSSHPubKeyFile.Text = "SSH Public Key";
			// 
			// bSSHPubKeyOpen
			// 
			this.bSSHPubKeyOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSSHPubKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bSSHPubKeyOpen.Name = "bSSHPubKeyOpen";
			this.bSSHPubKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bSSHPubKeyOpen.TabIndex = 2;
			this.bSSHPubKeyOpen.Text = "Open";
			this.bSSHPubKeyOpen.Click += new System.EventHandler(this.handleOpenFile);
			// 
			// txtSSHPubKeyPath
			// 
			this.txtSSHPubKeyPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSSHPubKeyPath.Location = new System.Drawing.Point(6, 19);
			this.txtSSHPubKeyPath.Name = "txtSSHPubKeyPath";
			this.txtSSHPubKeyPath.Size = new System.Drawing.Size(400, 20);
			this.txtSSHPubKeyPath.TabIndex = 0;
			// 
			// bSSHPubKeyBrowse
			// 
			this.bSSHPubKeyBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSSHPubKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bSSHPubKeyBrowse.Name = "bSSHPubKeyBrowse";
			this.bSSHPubKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bSSHPubKeyBrowse.TabIndex = 1;
			this.bSSHPubKeyBrowse.Text = "Browse...";
			this.bSSHPubKeyBrowse.Click += new System.EventHandler(this.handleBrowse);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.TabControlContainer);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCreate);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.TabControlContainer.ResumeLayout(false);
			this.tabPageCertStoreUser.ResumeLayout(false);
			this.GroupBoxUserAccount.ResumeLayout(false);
			this.GroupBoxCurUserCertList.ResumeLayout(false);
			this.GroupBoxCurUser.ResumeLayout(false);
			this.tabPageCertStore.ResumeLayout(false);
			this.GroupBoxCurCertList.ResumeLayout(false);
			this.GroupBoxCurSystem.ResumeLayout(false);

			this.tabPagePFX.ResumeLayout(false);
			this.GroupBoxPFXCertList.ResumeLayout(false);
			this.GroupBoxPFXFile.ResumeLayout(false);
			this.GroupBoxPFXFile.PerformLayout();
			this.tabPagePEM.ResumeLayout(false);
			this.GroupBoxPEMFile.ResumeLayout(false);
			this.GroupBoxPEMFile.PerformLayout();
			this.GroupBoxPEMKey.ResumeLayout(false);
			this.GroupBoxPEMKey.PerformLayout();
			this.tabPagePubKey.ResumeLayout(false);
			this.GroupBoxPubKeyData.ResumeLayout(false);
			this.GroupBoxPubKeyData.PerformLayout();
			this.GroupBoxPubKeyFile.ResumeLayout(false);
			this.GroupBoxPubKeyFile.PerformLayout();
			this.tabPageSSH.ResumeLayout(false);
			this.GroupBoxSSHPubKeyData.ResumeLayout(false);
			this.GroupBoxSSHPubKeyData.PerformLayout();
			this.GroupBoxSSHPubKeyFile.ResumeLayout(false);
			this.GroupBoxSSHPubKeyFile.PerformLayout();
			this.ResumeLayout(false);
		}



		/// <summary>
		/// Clear the selection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleClickClear(object sender, EventArgs e)
		{
			// Clear any selection
			ListViewCurSystem.SelectedItems.Clear();
			// Only the three list views are cleared; the PEM, public key and SSH text boxes keep
			// their content, and the OK button's state is left as it is.
			ListViewCurUser.SelectedItems.Clear();
			ListViewPFXSystem.SelectedItems.Clear();

			// ...and the current certificate
			currentCertificate = null;

			bClear.Enabled = false;
		}


		/// <summary>
		/// Handles changes in the tab control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleActiveTabChange(object sender, EventArgs e)
		{
			// reset the state
			bOK.Enabled = false;
			// Create is shown only on the System Store tab, because createNewCertificate writes
			// into the store picked in that tab's combo box.
			bCreate.Visible = false;

			if (TabControlContainer.SelectedTab == tabPageCertStore)
			{
				bCreate.Visible = true;
				// Refilling the combo selects its first entry, which fires handleSystemStoreChange
				// and so lists that store's certificates.
				listStores(1, ComboBoxCurSystem);
			}
			else if (TabControlContainer.SelectedTab == tabPageCertStoreUser)
			{
				// The User Store tab lists its stores on every visit; the other tabs keep what
				// they last showed.
				loadUserStores();
			}
		}
		#endregion

		#region Public IQdT Implementation

		/// <summary>
		/// Ignored by this form, like i and UJ below.
		/// </summary>
		void QdT.X(byte[] blob, string strName, string strIssuer, string strExpiration, int iKeySize, int iKeyType)
		{
			// n/a
		}

		void QdT.k(byte[] blob, string strName, string strIssuer, string strExpiration, bool hasPrivateKey)
		{
			// Only certificates with a private key are listed when showing private keys only.
			if (!(privateKeyOnly && !hasPrivateKey))
			{
				// In private-key-only mode, entries without a private key are dropped. The entry
				// is built from certManager's current state plus strName; the blob, issuer and
				// expiration arguments are not used here.
				enumeratedCerts.Add(new QiV(certManager.N(), certManager.m(), certManager.s(), strName));
			}
		}

		void QdT.i(string strLocationName, int iLocationType, string label, int unconstrained)
		{
			// n/a
		}

		void QdT.UJ(int iSize, string strName)
		{
			// n/a
		}

		void QdT.XW(string strStoreName)
		{
			// Names are kept in callback order and duplicates are not removed; listStores copies
			// them into the combo box.
			storeNames.Add(strStoreName);
		}
		#endregion

		#region Implementation Details

        /// <summary>
        /// Returns the selected certificate
        /// </summary>
        protected QiV z()
		{
			// Null until something is selected, and again after Clear.
			return currentCertificate;
		}


        /// <summary>
        /// Reloads the certificate and displays the detail information
        /// </summary>
		protected void PF(QiV value)
		{
			// Two passes over value.P(): the first picks the tab and runs handleActiveTabChange so
			// store combos are filled, the second selects the store and the entry. A P() value
			// with no case leaves the tab unchanged and selects nothing; a null value shows the
			// System Store tab.
			try
			{

				if (value != null)
				{
					switch (value.P())
					{
						case 0:
							TabControlContainer.SelectedTab = tabPageCertStoreUser;
							break;
						case 1:
							TabControlContainer.SelectedTab = tabPageCertStore;
							break;
						case 2:
							TabControlContainer.SelectedTab = tabPagePFX;
							break;
						case 6:
							TabControlContainer.SelectedTab = tabPagePEM;
							break;
						case 8:
						case 9:
							TabControlContainer.SelectedTab = tabPagePubKey;
							break;
						case 10:
							TabControlContainer.SelectedTab = tabPageSSH;
							break;
					}
				}
				else
				{
					TabControlContainer.SelectedTab = tabPageCertStore;
				}

				handleActiveTabChange(null, null);

				if (value != null)
				{
					switch (value.P())
					{
						case 0:
							// Setting SelectedItem fires handleUserStoreChange, which opens the
							// store and lists it before selectCertificate searches the list; case
							// 1 works the same way through handleSystemStoreChange.
							cmbCurUserStore.SelectedItem = jOT.R(value.w());
							selectCertificate(ListViewCurUser, value);
							break;
						case 1:
							ComboBoxCurSystem.SelectedItem = jOT.R(value.w());
							selectCertificate(ListViewCurSystem, value);
							break;
						case 2:
							// PFX has no combo box, so the file path and password are put back
							// into the text boxes and the store is opened and listed directly.
							txtPFXPath.Text = jOT.R(value.w());
							txtPFXPassword.Text = value.R();
							openStore(2, txtPFXPath.Text, txtPFXPassword.Text);
							listCertificates(ListViewPFXSystem);
							selectCertificate(ListViewPFXSystem, value);
							break;
						case 6:
							showPEMKey(value);
							break;
						case 8:
						case 9:
							showPublicKey(value);
							break;
						case 10:
							showSSHPublicKey(value);
							break;
					}
				}

			}
			catch (Exception ex)
			{
				// Any failure is reported here; the tab already switched to stays selected.
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}



		/// <summary>
		/// Shows the current account and lists its certificate stores
		/// </summary>
		private void loadUserStores()
		{
			string strDomain = Environment.UserDomainName;
			string strUser = Environment.UserName;

			// An empty domain shows the bare user name; otherwise domain D and user U show as D\U.
			// The label is taken from the process environment.
			if (strDomain.Length > 0)
			{
				labelCurUserName.Text = strDomain + "\\" + strUser;
			}
			else
			{
				labelCurUserName.Text = strUser;
			}

			listStores(0, cmbCurUserStore);
		}




		private void listStores(int type, ComboBox control)
		{
			storeNames.Clear();
			control.Items.Clear();

			// The same type is also used for the listing switch below: 0 lists user stores and 1
			// lists system stores; any other value makes no listing call and leaves the combo
			// empty.
			certManager.j(type);

			switch (type)
			{
				case 0:
					certManager.a();
					break;
				case 1:
					certManager.K();
					break;
			}

			foreach (string item in storeNames)
			{
				control.Items.Add(item);
			}

			if (control.Items.Count > 0)
			{
				// The items were just cleared, so the index moves from -1 to 0 and always raises
				// SelectedIndexChanged, opening and listing the first store.
				control.SelectedIndex = 0;
			}

			// Cleared again so the list holds nothing between calls.
			storeNames.Clear();
		}


		private void openStore(int type, string storeName, string container)
		{
			// The three calls run in this order each time a store is opened. For the PFX type,
			// storeName is the file path and container the password; the store tabs pass an empty
			// container.
			certManager.j(type);
			certManager.V(container);
			certManager.s(jOT.K(storeName));
		}




		/// <summary>
		/// Reload certs in list based on selected store
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleUserStoreChange(object sender, EventArgs e)
		{
			// Opens the store named by the combo's selection and relists it.
			openStore(0, (string)((ComboBox)sender).SelectedItem, "");
			listCertificates(ListViewCurUser);
		}



        /// <summary>
        /// Update cert list based on selected store
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void handleSystemStoreChange(object sender, EventArgs e)
		{
			openStore(1, (string)((ComboBox)sender).SelectedItem, "");
			listCertificates(ListViewCurSystem);
		}



		/// <summary>
		/// Fills the list with the certificates of the open store
		/// </summary>
		/// <param name="list"></param>
		private void listCertificates(ListView list)
		{
			list.Items.Clear();

			list.Focus();

			// Emptied before certManager.l() so that only entries added through the k callback
			// during this call appear in the list.
			enumeratedCerts.Clear();
			certManager.l();

			foreach (QiV cert in enumeratedCerts)
			{
				ListViewItem item = new ListViewItem();

				// The three columns get jd(), jV() and the formatted jj(); Tag keeps the QiV so
				// handleSelect and selectCertificate can get it back.
				item.Text = cert.jd();
				item.SubItems.Add(cert.jV());
				item.SubItems.Add(formatDate(cert.jj()));
				item.Tag = cert;

				list.Items.Add(item);
			}

			enumeratedCerts.Clear();

			// Selecting the first row enables OK and Clear whenever the store is non-empty; an
			// empty store leaves currentCertificate and the buttons unchanged.
			if (list.Items.Count > 0)
			{
				selectCertificate(list, (QiV)list.Items[0].Tag);
			}
		}




		/// <summary>
		/// Handles a single click on any cert list item.
		/// Update enabled state of OK/Clear buttons and selected certificate
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleSelect(object sender, EventArgs e)
		{
			// Wired to Click on all three lists.
			ListView control = sender as ListView;

			if ((control != null) && (control.SelectedItems.Count > 0))
			{
				currentCertificate = (QiV)control.SelectedItems[0].Tag;
				// Also hands the chosen entry to certManager.K; the selections made by
				// selectCertificate and the show methods skip this call.
				certManager.K(currentCertificate);

				bClear.Enabled = bOK.Enabled = true;
			}
		}


		/// <summary>
		///	Select the cert given by its detail (Issued by, etc.)
		/// </summary>
		/// <param name="list">List View Control</param>
		/// <param name="cert">cert to select</param>
		private void selectCertificate(ListView list, QiV cert)
		{
			list.SelectedItems.Clear();
			list.Focus();

			foreach (ListViewItem item in list.Items)
			{
				QiV itemCert = (QiV)item.Tag;

				// Entries are matched only on jd() through jOT.rV. Every match is selected and
				// becomes current, so with MultiSelect off the last match wins. With no match, the
				// list ends unselected and currentCertificate and the buttons keep their previous
				// state.
				if (jOT.rV(cert.jd(), itemCert.jd()))
				{
					item.Selected = true;
					item.Focused = true;

					currentCertificate = itemCert;

					bClear.Enabled = bOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Lets the user pick the file for the page of the clicked button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleBrowse(object sender, EventArgs e)
		{
			// Any sender other than the three named buttons is treated as the PEM Browse button;
			// its filter then depends on the mode.
			if (sender == bPFXBrowse)
			{
				browseFile(txtPFXPath, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == bPubKeyBrowse)
			{
				browseFile(txtPubKeyPath, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == bSSHPubKeyBrowse)
			{
				browseFile(txtSSHPubKeyPath, "SSH Public Key Files (*)|*");
			}
			else if (privateKeyOnly)
			{
				browseFile(txtPEMPath, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				browseFile(txtPEMPath, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}


		/// <summary>
		/// Shows the open file dialog and puts the chosen path into the text box
		/// </summary>
		/// <param name="control"></param>
		private void browseFile(TextBox control, string filter)
		{
			// An "All Files" choice is always appended, e.g. the PFX filter becomes "PFX Files
			// (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". Cancelling the dialog leaves the
			// text box as it was.
			openFileDialog.Filter = filter + "|All Files (*.*)|*.*";

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				control.Text = openFileDialog.FileName;
			}
		}




		/// <summary>
		/// Shows a PEM key and makes it the current selection
		/// </summary>
		private void showPEMKey(QiV value)
		{
			txtPEMPath.Text = jOT.R(value.w());
			txtPEMPassword.Text = value.R();

			// Shows jB() and, when jOT.R(value.y()) is not empty, appends it on a new line.
			txtPEMKeyData.Text = value.jB();

			string temp2 = jOT.R(value.y());

			if (temp2.Length > 0)
			{
				txtPEMKeyData.Text += "\r\n" + temp2;
			}

			currentCertificate = value;

			bClear.Enabled = bOK.Enabled = true;
		}

		/// <summary>
		/// Parses the edited public key data
		/// </summary>
		private void handleTextDataChange(object sender, EventArgs e)
		{
			// Acts only when Modified turns true. showPublicKey and the catch block set it back to
			// false, so the next user edit raises the event again and the text is parsed anew.
			if (txtPublicData.Modified)
			{
				try
				{
					string pdata = txtPublicData.Text;

					if (pdata.Length == 0)
					{
						// Empty text clears the selection and disables OK and Clear.
						showPublicKey(null);
					}
					else
					{
						showPublicKey(new QiV(jOT.K(pdata)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					txtPublicData.Modified = false;
				}
			}
		}

		/// <summary>
		/// Shows a public key or certificate and makes it the current selection
		/// </summary>
		private void showPublicKey(QiV value)
		{
			if (value != null)
			{
				// For P() == 8 the path box gets w() and the data box gets y(); for any other type
				// the path is cleared and the data box shows w().
				if (value.P() == 8)
				{
					txtPubKeyPath.Text = jOT.R(value.w());
					txtPublicData.Text = jOT.R(value.y());
				}
				else
				{
					txtPubKeyPath.Text = "";
					txtPublicData.Text = jOT.R(value.w());
				}

				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}

			// Resetting Modified after writing Text keeps handleTextDataChange from reparsing text
			// that was set here.
			txtPublicData.Modified = false;
			currentCertificate = value;
		}

        /// <summary>
        /// Loads the public key blob from the STRING and updates the selected certificate
        /// </summary>
		private void handleSSHPubKeyDataModified(object sender, EventArgs e)
		{
			if (txtSSHPubKeyData.Modified)
			{
				try
				{
					string keydata = txtSSHPubKeyData.Text;

					if (keydata.Length == 0)
					{
						showSSHPublicKey(null);
					}
					else
					{
						// Pasted text is built as type 10 with an empty password and "*", the same
						// way handleOpenFile builds it from a path.
						showSSHPublicKey(new QiV(10, jOT.K(keydata), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					txtSSHPubKeyData.Modified = false;
				}
			}
		}

		/// <summary>
		/// Shows an SSH public key and makes it the current selection
		/// </summary>
		private void showSSHPublicKey(QiV value)
		{
			if (value != null)
			{
				// Replaces whatever was typed with jOT.R(value.y()).
				txtSSHPubKeyData.Text = jOT.R(value.y());

				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}

			txtSSHPubKeyData.Modified = false;

			currentCertificate = value;
		}

		/// <summary>
		/// Opens the file given on the page of the clicked button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleOpenFile(object sender, EventArgs e)
		{
			try
			{
				// All four Open buttons share this handler; any exception from opening, listing or
				// parsing is reported in a single message box.
				if (sender == bPFXOpen)
				{
					openStore(2, txtPFXPath.Text, txtPFXPassword.Text);
					listCertificates(ListViewPFXSystem);
				}
				else if (sender == bPEMOpen)
				{
					showPEMKey(new QiV(6, txtPEMPath.Text, txtPEMPassword.Text, "*"));
				}
				else if (sender == bPubKeyOpen)
				{
					showPublicKey(new QiV(txtPubKeyPath.Text));
				}
				else if (sender == bSSHPubKeyOpen)
				{
					showSSHPublicKey(new QiV(10, txtSSHPubKeyPath.Text, "", "*"));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Switches to another user account and reloads its stores
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void handleChangeUser(object sender, EventArgs e)
		{
			try
			{
				Qdw dlg = new Qdw();

				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Applies the account chosen in the dialog and relists the user stores;
					// cancelling the dialog changes nothing.
					userContext.V(dlg.m(), dlg.H());
					loadUserStores();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		/**
         * Create new certificate.
         *
         */
		private void createNewCertificate(object sender, EventArgs e)
		{
			// Windows versions with a major number of 5 or lower get a message and no certificate.
			if (Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
				return;
			}

			try
			{
			// Create a self-signed certificate with the Enhanced Key Usage 1.3.6.1.5.5.7.3.1
			QdP genCert = new QdP(null, new object());
			((jPO)genCert).R("UsePlatformSecurityAPI=false");
		    // A separate QdP, built with null and a bare object rather than this form as
		    // certManager is. The platform setting is switched off before generation and back on
		    // afterwards; if any step throws, that switch-back is skipped and the catch shows the
		    // error.
		    genCert.K(new QiV());
			// 1.3.6.1.5.5.7.3.1 is the standard server-authentication Enhanced Key Usage.
			genCert.H().B("1.3.6.1.5.5.7.3.1");
			// Type 1 is the same value listStores and openStore use for the system stores.
			genCert.j(1);
			// The certificate goes into the store picked on the System Store tab. A null selection
			// is passed on unchanged.
			genCert.s(jOT.z((string)ComboBoxCurSystem.SelectedItem));
			genCert.o(1825);
			genCert.y("sha256");

			byte[] serialBytes = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(serialBytes);
			}
			// Masking with int.MaxValue clears the sign bit so the serial is never negative: bytes
			// FF FF FF FF give -1, which becomes 2147483647.
			int serialNumber = BitConverter.ToInt32(serialBytes, 0) & int.MaxValue;

			genCert.I("CN=MelmeTroServer", serialNumber);
		    ((jPO)genCert).R("UsePlatformSecurityAPI=true");

			// Update list
			listCertificates(ListViewCurSystem);
			// The list is rebuilt from certManager's open store; when it is non-empty, the row
			// whose jd() matches genCert.H() is selected.
			if (ListViewCurSystem.Items.Count > 0)
			{
			    selectCertificate(ListViewCurSystem, genCert.H());
			}
			}
			catch (Exception ex)
			{
				// A failure at any step, including generation, shows this message and leaves the
				// list as it was before the last successful listing.
				MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
	}
}
