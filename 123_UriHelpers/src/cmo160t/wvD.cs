/*
 * A dialog that lets the user pick a certificate or key from a system or user store, a PFX file, a
 * PEM file, a public key or certificate file, or pasted SSH public key data, and hands the choice
 * back through the protected Key property. Store names and certificate entries reach the form only
 * through the wvv callbacks Fo and I, which append to m_Stores and m_Results. GetStores and
 * LoadCertificates read those lists right after calling m_Helper, copy them into combo boxes and
 * list views, and then empty them again. Picking a store loads its list, and selecting a row sets
 * m_Key and enables OK and Clear. The Key setter runs this path in reverse to reselect a
 * previously chosen key.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace cmo160t
{
	/// <summary>
	/// Summary description for CertificateSelectorForm.
	/// </summary>
	internal class wvD : System.Windows.Forms.Form, wvv
	{
		/// <summary>
		/// Controls are created and laid out in InitializeComponent; each row of the three
		/// certificate list views carries its wHP in the item's Tag, which later code casts back.
		/// </summary>
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_ClearButton;
		private System.Windows.Forms.Button m_CreateButton;
		private System.Windows.Forms.TabControl m_TabControl;
		private System.Windows.Forms.TabPage m_SystemPage;
		private System.Windows.Forms.TabPage m_UserPage;
		private System.Windows.Forms.TabPage m_PFXPage;
		private System.Windows.Forms.TabPage m_PEMPage;
		private System.Windows.Forms.TabPage m_PublicPage;
		private System.Windows.Forms.TabPage m_SSHPublicPage;
		private System.Windows.Forms.GroupBox m_StoreGroupBox;
		private System.Windows.Forms.GroupBox m_CertificatesGroupBox;
		private System.Windows.Forms.ComboBox m_StoreComboBox;
		private System.Windows.Forms.ListView m_SystemCertificateListView;
		private System.Windows.Forms.ColumnHeader m_SystemIssuedToColumnHeader;
		private System.Windows.Forms.ColumnHeader m_SystemIssuedByColumnHeader;
		private System.Windows.Forms.ColumnHeader m_SystemExpirationColumnHeader;
		private System.Windows.Forms.GroupBox m_CertificatesPage;
		private System.Windows.Forms.ListView m_UserCertificateListView;
		private System.Windows.Forms.ColumnHeader m_UserIssuedToColumnHeader;
		private System.Windows.Forms.ColumnHeader m_UserIssuedByColumnHeader;
		private System.Windows.Forms.ColumnHeader m_UserExpirationColumnHeader;
		private System.Windows.Forms.GroupBox m_UserStoreGroupBox;
		private System.Windows.Forms.ComboBox m_UserStoreComboBox;
		private System.Windows.Forms.GroupBox m_UserAccountGroupBox;
		private System.Windows.Forms.GroupBox m_PFXCertificatesGroupBox;
		private System.Windows.Forms.ListView m_PFXCertificateListView;
		private System.Windows.Forms.ColumnHeader m_PFXIssuedToColumnHeader;
		private System.Windows.Forms.ColumnHeader m_PFXIssuedByColumnHeader;
		private System.Windows.Forms.ColumnHeader m_PFXExpirationColumnHeader;
		private System.Windows.Forms.GroupBox m_PFXFileGroupBox;
		private System.Windows.Forms.Button m_PFXBrowseButton;
		private System.Windows.Forms.GroupBox m_PEMKeyGroupBox;
		private System.Windows.Forms.TextBox m_PEMEncodedKeyTextBox;
		private System.Windows.Forms.TextBox m_PFXFileTextBox;
		private System.Windows.Forms.Button m_PFXOpenButton;
		private System.Windows.Forms.GroupBox m_PublicKeyDataGroupBox;
		private System.Windows.Forms.TextBox m_PublicKeyTextBox;
		private System.Windows.Forms.GroupBox m_PublicKeyGroupBox;
		private System.Windows.Forms.Button m_PublicKeyOpenButton;
		private System.Windows.Forms.Button m_PublicKeyBrowseButton;
		private System.Windows.Forms.TextBox m_PublicKeyFileTextBox;
		private System.Windows.Forms.OpenFileDialog m_OpenFileDialog;
		private System.Windows.Forms.Label m_CurrentUserLabel;
		private System.Windows.Forms.Button m_ChangeUserButton;
		private System.Windows.Forms.Label m_PFXPasswordLabel;
		private System.Windows.Forms.TextBox m_PFXPasswordTextBox;
		private System.Windows.Forms.Label m_PFXFileLabel;
		private System.Windows.Forms.GroupBox m_PEMFileGroupBox;
		private System.Windows.Forms.Label m_PEMPasswordLabel;
		private System.Windows.Forms.TextBox m_PEMPasswordTextBox;
		private System.Windows.Forms.Label m_PEMFileLabel;
		private System.Windows.Forms.Button m_PEMOpenButton;
		private System.Windows.Forms.TextBox m_PEMFileTextBox;
		private System.Windows.Forms.Button m_PEMBrowseButton;
		private System.Windows.Forms.GroupBox m_SSHPublicKeyDataGroupBox;
		private System.Windows.Forms.TextBox m_SSHPublicKeyTextBox;
		private System.Windows.Forms.GroupBox m_SSHPublicKeyGroupBox;
		private System.Windows.Forms.Button m_SSHPublicKeyOpenButton;
		private System.Windows.Forms.Button m_SSHPublicKeyBrowseButton;
		private System.Windows.Forms.TextBox m_SSHPublicKeyFileTextBox;

		#region Constructor
		/// <summary>
		/// Current selection returned through Key; set by row clicks, by LoadCertificate matching,
		/// and by the PEM, public key and SSH loaders, and reset to null by ClearSelection.
		/// </summary>
		private wHP m_Key = null;
		private wvo m_Helper = null;
		private wvB m_User = null;
		/// <summary>
		/// Filled only by wvv.I and emptied both before and after each LoadCertificates pass, so
		/// entries never carry over between stores.
		/// </summary>
		private System.Collections.ArrayList m_Results = new System.Collections.ArrayList();
		/// <summary>
		/// Filled only by wvv.Fo; GetStores empties it before and after use, so it is empty between
		/// calls.
		/// </summary>
		private System.Collections.ArrayList m_Stores = new System.Collections.ArrayList();
		/// <summary>
		/// True for any filter value other than 1; it drops public-only entries in wvv.I and
		/// changes the PEM browse filter.
		/// </summary>
		private bool m_PrivateKeysOnly = false;

		/// <summary>
		/// Invariant culture, so FormatDate expects English month abbreviations whatever the user's
		/// locale is.
		/// </summary>
		private static System.IFormatProvider m_FormatProvider = System.Globalization.CultureInfo.InvariantCulture;
		/// <summary>
		/// Filter 1 keeps every tab and accepts public as well as private entries.
		/// </summary>
		public wvD() : this(1) { }
		public wvD(int v_Filter)
		{
			// Value 1 allows public entries; any other value restricts the dialog to private keys,
			// and value 3 restricts it further to the system store tab.
			this.m_PrivateKeysOnly = (v_Filter != 1);
			// Controls must exist before the tab pages below can be removed or selected.
			this.InitializeComponent();

			this.m_Helper = new wvo(this, this);
			this.m_User = new wvB();

			if (this.m_PrivateKeysOnly)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.m_TabControl.TabPages.Remove(this.m_PublicPage);
				this.m_TabControl.TabPages.Remove(this.m_SSHPublicPage);
				if (v_Filter == 3)
				{
					this.m_TabControl.TabPages.Remove(this.m_PEMPage);
					this.m_TabControl.TabPages.Remove(this.m_PFXPage);
					this.m_TabControl.TabPages.Remove(this.m_UserPage);
				}
				this.m_TabControl.SelectedTab = this.m_SystemPage;
			}
			else
			{
				this.m_TabControl.SelectedTab = this.m_UserPage;
			}
			
			// Called explicitly because selecting the System page, which is already tab 0, does
			// not change the index, so SelectedIndexChanged would not load its stores.
			this.RefreshTab(null, null);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_ClearButton = new System.Windows.Forms.Button();
			this.m_CreateButton = new System.Windows.Forms.Button();
			this.m_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.m_TabControl = new System.Windows.Forms.TabControl();
			this.m_UserPage = new System.Windows.Forms.TabPage();
			this.m_UserAccountGroupBox = new System.Windows.Forms.GroupBox();
			this.m_CurrentUserLabel = new System.Windows.Forms.Label();
			this.m_ChangeUserButton = new System.Windows.Forms.Button();
			this.m_CertificatesPage = new System.Windows.Forms.GroupBox();
			this.m_UserCertificateListView = new System.Windows.Forms.ListView();
			this.m_UserIssuedToColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_UserIssuedByColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_UserExpirationColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_UserStoreGroupBox = new System.Windows.Forms.GroupBox();
			this.m_UserStoreComboBox = new System.Windows.Forms.ComboBox();
			this.m_SystemPage = new System.Windows.Forms.TabPage();
			this.m_CertificatesGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SystemCertificateListView = new System.Windows.Forms.ListView();
			this.m_SystemIssuedToColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_SystemIssuedByColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_SystemExpirationColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_StoreGroupBox = new System.Windows.Forms.GroupBox();
			this.m_StoreComboBox = new System.Windows.Forms.ComboBox();
			this.m_PFXPage = new System.Windows.Forms.TabPage();
			this.m_PFXCertificatesGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PFXCertificateListView = new System.Windows.Forms.ListView();
			this.m_PFXIssuedToColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_PFXIssuedByColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_PFXExpirationColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_PFXFileGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PFXPasswordLabel = new System.Windows.Forms.Label();
			this.m_PFXFileTextBox = new System.Windows.Forms.TextBox();
			this.m_PFXPasswordTextBox = new System.Windows.Forms.TextBox();
			this.m_PFXBrowseButton = new System.Windows.Forms.Button();
			this.m_PFXFileLabel = new System.Windows.Forms.Label();
			this.m_PFXOpenButton = new System.Windows.Forms.Button();
			this.m_PEMPage = new System.Windows.Forms.TabPage();
			this.m_PEMFileGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PEMPasswordTextBox = new System.Windows.Forms.TextBox();
			this.m_PEMPasswordLabel = new System.Windows.Forms.Label();
			this.m_PEMBrowseButton = new System.Windows.Forms.Button();
			this.m_PEMFileTextBox = new System.Windows.Forms.TextBox();
			this.m_PEMFileLabel = new System.Windows.Forms.Label();
			this.m_PEMOpenButton = new System.Windows.Forms.Button();
			this.m_PEMKeyGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PEMEncodedKeyTextBox = new System.Windows.Forms.TextBox();
			this.m_PublicPage = new System.Windows.Forms.TabPage();
			this.m_PublicKeyDataGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PublicKeyTextBox = new System.Windows.Forms.TextBox();
			this.m_PublicKeyGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PublicKeyOpenButton = new System.Windows.Forms.Button();
			this.m_PublicKeyFileTextBox = new System.Windows.Forms.TextBox();
			this.m_PublicKeyBrowseButton = new System.Windows.Forms.Button();
			this.m_SSHPublicPage = new System.Windows.Forms.TabPage();
			this.m_SSHPublicKeyDataGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SSHPublicKeyTextBox = new System.Windows.Forms.TextBox();
			this.m_SSHPublicKeyGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SSHPublicKeyOpenButton = new System.Windows.Forms.Button();
			this.m_SSHPublicKeyFileTextBox = new System.Windows.Forms.TextBox();
			this.m_SSHPublicKeyBrowseButton = new System.Windows.Forms.Button();
			this.m_TabControl.SuspendLayout();
			this.m_UserPage.SuspendLayout();
			this.m_UserAccountGroupBox.SuspendLayout();
			this.m_CertificatesPage.SuspendLayout();
			this.m_UserStoreGroupBox.SuspendLayout();
			this.m_SystemPage.SuspendLayout();
			this.m_CertificatesGroupBox.SuspendLayout();
			this.m_StoreGroupBox.SuspendLayout();
			this.m_PFXPage.SuspendLayout();
			this.m_PFXCertificatesGroupBox.SuspendLayout();
			this.m_PFXFileGroupBox.SuspendLayout();
			this.m_PEMPage.SuspendLayout();
			this.m_PEMFileGroupBox.SuspendLayout();
			this.m_PEMKeyGroupBox.SuspendLayout();
			this.m_PublicPage.SuspendLayout();
			this.m_PublicKeyDataGroupBox.SuspendLayout();
			this.m_PublicKeyGroupBox.SuspendLayout();
			this.m_SSHPublicPage.SuspendLayout();
			this.m_SSHPublicKeyDataGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(525, 334);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(75, 23);
			this.m_CancelButton.TabIndex = 6;
			this.m_CancelButton.Text = "Cancel";
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OKButton.Location = new System.Drawing.Point(444, 334);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(75, 23);
			this.m_OKButton.TabIndex = 5;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Enabled = false;
			// 
			// m_ClearButton
			// 
			this.m_ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_ClearButton.Location = new System.Drawing.Point(12, 334);
			this.m_ClearButton.Name = "m_ClearButton";
			this.m_ClearButton.Size = new System.Drawing.Size(75, 23);
			this.m_ClearButton.TabIndex = 6;
			this.m_ClearButton.Text = "Clear";
			this.m_ClearButton.Click += new System.EventHandler(this.ClearSelection);
			this.m_ClearButton.Enabled = false;
			// 
			// m_CreateButton
			// 
			this.m_CreateButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_CreateButton.Location = new System.Drawing.Point(93, 334);
			this.m_CreateButton.Name = "m_CreateButton";
			this.m_CreateButton.Size = new System.Drawing.Size(125, 23);
			this.m_CreateButton.TabIndex = 6;
			this.m_CreateButton.Text = "Create New Certificate";
			this.m_CreateButton.Click += new System.EventHandler(this.CreateNewCertificate);
			// 
			// m_TabControl
			// 
			this.m_TabControl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_TabControl.Controls.Add(this.m_SystemPage);
			this.m_TabControl.Controls.Add(this.m_UserPage);
			this.m_TabControl.Controls.Add(this.m_PFXPage);
			this.m_TabControl.Controls.Add(this.m_PEMPage);
			this.m_TabControl.Controls.Add(this.m_PublicPage);
			this.m_TabControl.Controls.Add(this.m_SSHPublicPage);
			this.m_TabControl.Location = new System.Drawing.Point(12, 12);
			this.m_TabControl.Name = "m_TabControl";
			this.m_TabControl.SelectedIndex = 0;
			this.m_TabControl.Size = new System.Drawing.Size(588, 316);
			this.m_TabControl.TabIndex = 7;
			this.m_TabControl.SelectedIndexChanged += new System.EventHandler(this.RefreshTab);
			// 
			// m_UserPage
			// 
			this.m_UserPage.Controls.Add(this.m_UserAccountGroupBox);
			this.m_UserPage.Controls.Add(this.m_CertificatesPage);
			this.m_UserPage.Controls.Add(this.m_UserStoreGroupBox);
			this.m_UserPage.Location = new System.Drawing.Point(4, 22);
			this.m_UserPage.Name = "m_UserPage";
			this.m_UserPage.Size = new System.Drawing.Size(580, 290);
			this.m_UserPage.TabIndex = 1;
			this.m_UserPage.Text = "User Store";
			// 
			// m_UserAccountGroupBox
			// 
			this.m_UserAccountGroupBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_UserAccountGroupBox.Controls.Add(this.m_CurrentUserLabel);
			this.m_UserAccountGroupBox.Controls.Add(this.m_ChangeUserButton);
			this.m_UserAccountGroupBox.Location = new System.Drawing.Point(329, 3);
			this.m_UserAccountGroupBox.Name = "m_UserAccountGroupBox";
			this.m_UserAccountGroupBox.Size = new System.Drawing.Size(248, 46);
			this.m_UserAccountGroupBox.TabIndex = 1;
			this.m_UserAccountGroupBox.TabStop = false;
			this.m_UserAccountGroupBox.Text = "User Account";
			// 
			// m_CurrentUserLabel
			// 
			this.m_CurrentUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_CurrentUserLabel.Location = new System.Drawing.Point(6, 22);
			this.m_CurrentUserLabel.Name = "m_CurrentUserLabel";
			this.m_CurrentUserLabel.Size = new System.Drawing.Size(155, 18);
			this.m_CurrentUserLabel.TabIndex = 0;
			this.m_CurrentUserLabel.Text = "Current User";
			// 
			// m_ChangeUserButton
			// 
			this.m_ChangeUserButton.Location = new System.Drawing.Point(167, 17);
			this.m_ChangeUserButton.Name = "m_ChangeUserButton";
			this.m_ChangeUserButton.Size = new System.Drawing.Size(75, 23);
			this.m_ChangeUserButton.TabIndex = 1;
			this.m_ChangeUserButton.Text = "Change...";
			this.m_ChangeUserButton.Click += new System.EventHandler(this.ChangeUser);
			// 
			// m_CertificatesPage
			// 
			this.m_CertificatesPage.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_CertificatesPage.Controls.Add(this.m_UserCertificateListView);
			this.m_CertificatesPage.Location = new System.Drawing.Point(3, 55);
			this.m_CertificatesPage.Name = "m_CertificatesPage";
			this.m_CertificatesPage.Size = new System.Drawing.Size(574, 232);
			this.m_CertificatesPage.TabIndex = 2;
			this.m_CertificatesPage.TabStop = false;
			this.m_CertificatesPage.Text = "Certificates";
			// 
			// m_UserCertificateListView
			// 
			this.m_UserCertificateListView.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_UserCertificateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_UserIssuedToColumnHeader,
				this.m_UserIssuedByColumnHeader,
				this.m_UserExpirationColumnHeader});
			this.m_UserCertificateListView.Location = new System.Drawing.Point(6, 19);
			this.m_UserCertificateListView.Name = "m_UserCertificateListView";
			this.m_UserCertificateListView.MultiSelect = false;
			this.m_UserCertificateListView.HideSelection = false;
			this.m_UserCertificateListView.FullRowSelect = true;
			this.m_UserCertificateListView.Size = new System.Drawing.Size(562, 207);
			this.m_UserCertificateListView.TabIndex = 0;
			this.m_UserCertificateListView.View = System.Windows.Forms.View.Details;
			this.m_UserCertificateListView.Click += new System.EventHandler(this.LoadCertificate);
			// 
			// m_UserIssuedToColumnHeader
			// 
			this.m_UserIssuedToColumnHeader.Text = "Issued To";
			this.m_UserIssuedToColumnHeader.Width = 204;
			// 
			// m_UserIssuedByColumnHeader
			// 
			this.m_UserIssuedByColumnHeader.Text = "Issued By";
			this.m_UserIssuedByColumnHeader.Width = 204;
			// 
			// m_UserExpirationColumnHeader
			// 
			this.m_UserExpirationColumnHeader.Text = "Expiration Date";
			this.m_UserExpirationColumnHeader.Width = 150;
			// 
			// m_UserStoreGroupBox
			// 
			this.m_UserStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_UserStoreGroupBox.Controls.Add(this.m_UserStoreComboBox);
			this.m_UserStoreGroupBox.Location = new System.Drawing.Point(3, 3);
			this.m_UserStoreGroupBox.Name = "m_UserStoreGroupBox";
			this.m_UserStoreGroupBox.Size = new System.Drawing.Size(320, 46);
			this.m_UserStoreGroupBox.TabIndex = 0;
			this.m_UserStoreGroupBox.TabStop = false;
			this.m_UserStoreGroupBox.Text = "Store";
			// 
			// m_UserStoreComboBox
			// 
			this.m_UserStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_UserStoreComboBox.Location = new System.Drawing.Point(6, 19);
			this.m_UserStoreComboBox.Name = "m_UserStoreComboBox";
			this.m_UserStoreComboBox.Size = new System.Drawing.Size(308, 21);
			this.m_UserStoreComboBox.TabIndex = 0;
			this.m_UserStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.LoadUserStore);
			// 
			// m_SystemPage
			// 
			this.m_SystemPage.Controls.Add(this.m_CertificatesGroupBox);
			this.m_SystemPage.Controls.Add(this.m_StoreGroupBox);
			this.m_SystemPage.Location = new System.Drawing.Point(4, 22);
			this.m_SystemPage.Name = "m_SystemPage";
			this.m_SystemPage.Size = new System.Drawing.Size(580, 290);
			this.m_SystemPage.TabIndex = 0;
			this.m_SystemPage.Text = "System Store";
			// 
			// m_CertificatesGroupBox
			// 
			this.m_CertificatesGroupBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_CertificatesGroupBox.Controls.Add(this.m_SystemCertificateListView);
			this.m_CertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
			this.m_CertificatesGroupBox.Name = "m_CertificatesGroupBox";
			this.m_CertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
			this.m_CertificatesGroupBox.TabIndex = 1;
			this.m_CertificatesGroupBox.TabStop = false;
			this.m_CertificatesGroupBox.Text = "Certificates";
			// 
			// m_SystemCertificateListView
			// 
			this.m_SystemCertificateListView.AllowColumnReorder = true;
			this.m_SystemCertificateListView.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_SystemCertificateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_SystemIssuedToColumnHeader,
				this.m_SystemIssuedByColumnHeader,
				this.m_SystemExpirationColumnHeader});
			this.m_SystemCertificateListView.Location = new System.Drawing.Point(6, 19);
			this.m_SystemCertificateListView.Name = "m_SystemCertificateListView";
			this.m_SystemCertificateListView.MultiSelect = false;
			this.m_SystemCertificateListView.HideSelection = false;
			this.m_SystemCertificateListView.FullRowSelect = true;
			this.m_SystemCertificateListView.Size = new System.Drawing.Size(562, 207);
			this.m_SystemCertificateListView.TabIndex = 0;
			this.m_SystemCertificateListView.View = System.Windows.Forms.View.Details;
			this.m_SystemCertificateListView.Click += new System.EventHandler(this.LoadCertificate);
			// 
			// m_SystemIssuedToColumnHeader
			// 
			this.m_SystemIssuedToColumnHeader.Text = "Issued To";
			this.m_SystemIssuedToColumnHeader.Width = 204;
			// 
			// m_SystemIssuedByColumnHeader
			// 
			this.m_SystemIssuedByColumnHeader.Text = "Issued By";
			this.m_SystemIssuedByColumnHeader.Width = 204;
			// 
			// m_SystemExpirationColumnHeader
			// 
			this.m_SystemExpirationColumnHeader.Text = "Expiration Date";
			this.m_SystemExpirationColumnHeader.Width = 150;
			// 
			// m_StoreGroupBox
			// 
			this.m_StoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_StoreGroupBox.Controls.Add(this.m_StoreComboBox);
			this.m_StoreGroupBox.Location = new System.Drawing.Point(3, 3);
			this.m_StoreGroupBox.Name = "m_StoreGroupBox";
			this.m_StoreGroupBox.Size = new System.Drawing.Size(574, 46);
			this.m_StoreGroupBox.TabIndex = 0;
			this.m_StoreGroupBox.TabStop = false;
			this.m_StoreGroupBox.Text = "Store";
			// 
			// m_StoreComboBox
			// 
			this.m_StoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_StoreComboBox.Location = new System.Drawing.Point(6, 19);
			this.m_StoreComboBox.Name = "m_StoreComboBox";
			this.m_StoreComboBox.Size = new System.Drawing.Size(562, 21);
			this.m_StoreComboBox.TabIndex = 0;
			this.m_StoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_StoreComboBox.SelectedIndexChanged += new System.EventHandler(this.LoadSystemStore);
			// 
			// m_PFXPage
			// 
			this.m_PFXPage.Controls.Add(this.m_PFXCertificatesGroupBox);
			this.m_PFXPage.Controls.Add(this.m_PFXFileGroupBox);
			this.m_PFXPage.Location = new System.Drawing.Point(4, 22);
			this.m_PFXPage.Name = "m_PFXPage";
			this.m_PFXPage.Size = new System.Drawing.Size(580, 290);
			this.m_PFXPage.TabIndex = 2;
			this.m_PFXPage.Text = "PFX Store";
			// 
			// m_PFXCertificatesGroupBox
			// 
			this.m_PFXCertificatesGroupBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_PFXCertificatesGroupBox.Controls.Add(this.m_PFXCertificateListView);
			this.m_PFXCertificatesGroupBox.Location = new System.Drawing.Point(3, 83);
			this.m_PFXCertificatesGroupBox.Name = "m_PFXCertificatesGroupBox";
			this.m_PFXCertificatesGroupBox.Size = new System.Drawing.Size(574, 204);
			this.m_PFXCertificatesGroupBox.TabIndex = 1;
			this.m_PFXCertificatesGroupBox.TabStop = false;
			this.m_PFXCertificatesGroupBox.Text = "Certificates";
			// 
			// m_PFXCertificateListView
			// 
			this.m_PFXCertificateListView.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_PFXCertificateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_PFXIssuedToColumnHeader,
				this.m_PFXIssuedByColumnHeader,
				this.m_PFXExpirationColumnHeader});
			this.m_PFXCertificateListView.Location = new System.Drawing.Point(6, 19);
			this.m_PFXCertificateListView.Name = "m_PFXCertificateListView";
			this.m_PFXCertificateListView.MultiSelect = false;
			this.m_PFXCertificateListView.HideSelection = false;
			this.m_PFXCertificateListView.FullRowSelect = true;
			this.m_PFXCertificateListView.Size = new System.Drawing.Size(562, 179);
			this.m_PFXCertificateListView.TabIndex = 0;
			this.m_PFXCertificateListView.View = System.Windows.Forms.View.Details;
			this.m_PFXCertificateListView.Click += new System.EventHandler(this.LoadCertificate);
			// 
			// m_PFXIssuedToColumnHeader
			// 
			this.m_PFXIssuedToColumnHeader.Text = "Issued To";
			this.m_PFXIssuedToColumnHeader.Width = 204;
			// 
			// m_PFXIssuedByColumnHeader
			// 
			this.m_PFXIssuedByColumnHeader.Text = "Issued By";
			this.m_PFXIssuedByColumnHeader.Width = 204;
			// 
			// m_PFXExpirationColumnHeader
			// 
			this.m_PFXExpirationColumnHeader.Text = "Expiration Date";
			this.m_PFXExpirationColumnHeader.Width = 150;
			// 
			// m_PFXFileGroupBox
			// 
			this.m_PFXFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_PFXFileGroupBox.Controls.Add(this.m_PFXPasswordLabel);
			this.m_PFXFileGroupBox.Controls.Add(this.m_PFXFileTextBox);
			this.m_PFXFileGroupBox.Controls.Add(this.m_PFXPasswordTextBox);
			this.m_PFXFileGroupBox.Controls.Add(this.m_PFXBrowseButton);
			this.m_PFXFileGroupBox.Controls.Add(this.m_PFXFileLabel);
			this.m_PFXFileGroupBox.Controls.Add(this.m_PFXOpenButton);
			this.m_PFXFileGroupBox.Location = new System.Drawing.Point(3, 3);
			this.m_PFXFileGroupBox.Name = "m_PFXFileGroupBox";
			this.m_PFXFileGroupBox.Size = new System.Drawing.Size(574, 74);
			this.m_PFXFileGroupBox.TabIndex = 0;
			this.m_PFXFileGroupBox.TabStop = false;
			this.m_PFXFileGroupBox.Text = "PFX File";
			// 
			// m_PFXPasswordLabel
			// 
			this.m_PFXPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.m_PFXPasswordLabel.Name = "m_PFXPasswordLabel";
			this.m_PFXPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.m_PFXPasswordLabel.TabIndex = 3;
			this.m_PFXPasswordLabel.Text = "Password (Optional):";
			// 
			// m_PFXFileTextBox
			// 
			this.m_PFXFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_PFXFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.m_PFXFileTextBox.Name = "m_PFXFileTextBox";
			this.m_PFXFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.m_PFXFileTextBox.TabIndex = 1;
			// 
			// m_PFXPasswordTextBox
			// 
			this.m_PFXPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.m_PFXPasswordTextBox.Name = "m_PFXPasswordTextBox";
			this.m_PFXPasswordTextBox.PasswordChar = '*';
			this.m_PFXPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.m_PFXPasswordTextBox.TabIndex = 4;
			// 
			// m_PFXBrowseButton
			// 
			this.m_PFXBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_PFXBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.m_PFXBrowseButton.Name = "m_PFXBrowseButton";
			this.m_PFXBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.m_PFXBrowseButton.TabIndex = 2;
			this.m_PFXBrowseButton.Text = "Browse...";
			this.m_PFXBrowseButton.Click += new System.EventHandler(this.BrowseFile);
			// 
			// m_PFXFileLabel
			// 
			this.m_PFXFileLabel.Location = new System.Drawing.Point(6, 21);
			this.m_PFXFileLabel.Name = "m_PFXFileLabel";
			this.m_PFXFileLabel.Size = new System.Drawing.Size(120, 13);
			this.m_PFXFileLabel.TabIndex = 0;
			this.m_PFXFileLabel.Text = "PFX File Location:";
			// 
			// m_PFXOpenButton
			// 
			this.m_PFXOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_PFXOpenButton.Location = new System.Drawing.Point(493, 45);
			this.m_PFXOpenButton.Name = "m_PFXOpenButton";
			this.m_PFXOpenButton.Size = new System.Drawing.Size(75, 23);
			this.m_PFXOpenButton.TabIndex = 5;
			this.m_PFXOpenButton.Text = "Open";
			this.m_PFXOpenButton.Click += new System.EventHandler(this.OpenFile);
			// 
			// m_PEMPage
			// 
			this.m_PEMPage.Controls.Add(this.m_PEMFileGroupBox);
			this.m_PEMPage.Controls.Add(this.m_PEMKeyGroupBox);
			this.m_PEMPage.Location = new System.Drawing.Point(4, 22);
			this.m_PEMPage.Name = "m_PEMPage";
			this.m_PEMPage.Size = new System.Drawing.Size(580, 290);
			this.m_PEMPage.TabIndex = 3;
			this.m_PEMPage.Text = "PEM";
			// 
			// m_PEMFileGroupBox
			// 
			this.m_PEMFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_PEMFileGroupBox.Controls.Add(this.m_PEMPasswordLabel);
			this.m_PEMFileGroupBox.Controls.Add(this.m_PEMPasswordTextBox);
			this.m_PEMFileGroupBox.Controls.Add(this.m_PEMFileLabel);
			this.m_PEMFileGroupBox.Controls.Add(this.m_PEMOpenButton);
			this.m_PEMFileGroupBox.Controls.Add(this.m_PEMFileTextBox);
			this.m_PEMFileGroupBox.Controls.Add(this.m_PEMBrowseButton);
			this.m_PEMFileGroupBox.Location = new System.Drawing.Point(3, 3);
			this.m_PEMFileGroupBox.Name = "m_PEMFileGroupBox";
			this.m_PEMFileGroupBox.Size = new System.Drawing.Size(574, 74);
			this.m_PEMFileGroupBox.TabIndex = 0;
			this.m_PEMFileGroupBox.TabStop = false;
			this.m_PEMFileGroupBox.Text = "PEM File";
			// 
			// m_PEMPasswordTextBox
			// 
			this.m_PEMPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.m_PEMPasswordTextBox.Name = "m_PEMPasswordTextBox";
			this.m_PEMPasswordTextBox.PasswordChar = '*';
			this.m_PEMPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.m_PEMPasswordTextBox.TabIndex = 4;
			// 
			// m_PEMPasswordLabel
			// 
			this.m_PEMPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.m_PEMPasswordLabel.Name = "m_PEMPasswordLabel";
			this.m_PEMPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.m_PEMPasswordLabel.TabIndex = 3;
			this.m_PEMPasswordLabel.Text = "Password (Optional):";
			// 
			// m_PEMBrowseButton
			// 
			this.m_PEMBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_PEMBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.m_PEMBrowseButton.Name = "bPEMBrowse";
			this.m_PEMBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.m_PEMBrowseButton.TabIndex = 2;
			this.m_PEMBrowseButton.Text = "Browse...";
			this.m_PEMBrowseButton.Click += new System.EventHandler(this.BrowseFile);
			// 
			// m_PEMFileTextBox
			// 
			this.m_PEMFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_PEMFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.m_PEMFileTextBox.Name = "m_PEMFileTextBox";
			this.m_PEMFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.m_PEMFileTextBox.TabIndex = 1;
			// 
			// m_PEMFileLabel
			// 
			this.m_PEMFileLabel.Location = new System.Drawing.Point(6, 21);
			this.m_PEMFileLabel.Name = "m_PEMFileLabel";
			this.m_PEMFileLabel.Size = new System.Drawing.Size(120, 13);
			this.m_PEMFileLabel.TabIndex = 0;
			this.m_PEMFileLabel.Text = "PEM File Location:";
			// 
			// m_PEMOpenButton
			// 
			this.m_PEMOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_PEMOpenButton.Location = new System.Drawing.Point(493, 45);
			this.m_PEMOpenButton.Name = "bPEMOpen";
			this.m_PEMOpenButton.Size = new System.Drawing.Size(75, 23);
			this.m_PEMOpenButton.TabIndex = 5;
			this.m_PEMOpenButton.Text = "Open";
			this.m_PEMOpenButton.Click += new System.EventHandler(this.OpenFile);
			// 
			// m_PEMKeyGroupBox
			// 
			this.m_PEMKeyGroupBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_PEMKeyGroupBox.Controls.Add(this.m_PEMEncodedKeyTextBox);
			this.m_PEMKeyGroupBox.Location = new System.Drawing.Point(3, 83);
			this.m_PEMKeyGroupBox.Name = "m_PEMKeyGroupBox";
			this.m_PEMKeyGroupBox.Size = new System.Drawing.Size(574, 204);
			this.m_PEMKeyGroupBox.TabIndex = 1;
			this.m_PEMKeyGroupBox.TabStop = false;
			this.m_PEMKeyGroupBox.Text = "PEM-Encoded Key";
			// 
			// m_PEMEncodedKeyTextBox
			// 
			this.m_PEMEncodedKeyTextBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_PEMEncodedKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.m_PEMEncodedKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.m_PEMEncodedKeyTextBox.Multiline = true;
			this.m_PEMEncodedKeyTextBox.Name = "m_PEMEncodedKeyTextBox";
			this.m_PEMEncodedKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.m_PEMEncodedKeyTextBox.Size = new System.Drawing.Size(562, 179);
			this.m_PEMEncodedKeyTextBox.TabIndex = 0;
			// 
			// m_PublicPage
			// 
			this.m_PublicPage.Controls.Add(this.m_PublicKeyDataGroupBox);
			this.m_PublicPage.Controls.Add(this.m_PublicKeyGroupBox);
			this.m_PublicPage.Location = new System.Drawing.Point(4, 22);
			this.m_PublicPage.Name = "m_PublicPage";
			this.m_PublicPage.Size = new System.Drawing.Size(580, 290);
			this.m_PublicPage.TabIndex = 4;
			this.m_PublicPage.Text = "Public Key / Certificate";
			// 
			// m_PublicKeyDataGroupBox
			// 
			this.m_PublicKeyDataGroupBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_PublicKeyDataGroupBox.Controls.Add(this.m_PublicKeyTextBox);
			this.m_PublicKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
			this.m_PublicKeyDataGroupBox.Name = "m_PublicKeyDataGroupBox";
			this.m_PublicKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
			this.m_PublicKeyDataGroupBox.TabIndex = 1;
			this.m_PublicKeyDataGroupBox.TabStop = false;
			this.m_PublicKeyDataGroupBox.Text = "Public Key Data";
			// 
			// m_PublicKeyTextBox
			// 
			this.m_PublicKeyTextBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_PublicKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_PublicKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.m_PublicKeyTextBox.Multiline = true;
			this.m_PublicKeyTextBox.Name = "m_PublicKeyTextBox";
			this.m_PublicKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.m_PublicKeyTextBox.Size = new System.Drawing.Size(562, 207);
			this.m_PublicKeyTextBox.TabIndex = 0;
			this.m_PublicKeyTextBox.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataChanged);
			// 
			// m_PublicKeyGroupBox
			// 
			this.m_PublicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_PublicKeyGroupBox.Controls.Add(this.m_PublicKeyOpenButton);
			this.m_PublicKeyGroupBox.Controls.Add(this.m_PublicKeyFileTextBox);
			this.m_PublicKeyGroupBox.Controls.Add(this.m_PublicKeyBrowseButton);
			this.m_PublicKeyGroupBox.Location = new System.Drawing.Point(3, 3);
			this.m_PublicKeyGroupBox.Name = "m_PublicKeyGroupBox";
			this.m_PublicKeyGroupBox.Size = new System.Drawing.Size(574, 46);
			this.m_PublicKeyGroupBox.TabIndex = 0;
			this.m_PublicKeyGroupBox.TabStop = false;
			this.m_PublicKeyGroupBox.Text = "Public Key";
			// 
			// m_PublicKeyOpenButton
			// 
			this.m_PublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_PublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.m_PublicKeyOpenButton.Name = "m_PublicKeyOpenButton";
			this.m_PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.m_PublicKeyOpenButton.TabIndex = 2;
			this.m_PublicKeyOpenButton.Text = "Open";
			this.m_PublicKeyOpenButton.Click += new System.EventHandler(this.OpenFile);
			// 
			// m_PublicKeyFileTextBox
			// 
			this.m_PublicKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_PublicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.m_PublicKeyFileTextBox.Name = "m_PublicKeyFileTextBox";
			this.m_PublicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.m_PublicKeyFileTextBox.TabIndex = 0;
			// 
			// m_PublicKeyBrowseButton
			// 
			this.m_PublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_PublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.m_PublicKeyBrowseButton.Name = "m_PublicKeyBrowseButton";
			this.m_PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.m_PublicKeyBrowseButton.TabIndex = 1;
			this.m_PublicKeyBrowseButton.Text = "Browse...";
			this.m_PublicKeyBrowseButton.Click += new System.EventHandler(this.BrowseFile);
			// 
			// m_SSHPublicPage
			// 
			this.m_SSHPublicPage.Controls.Add(this.m_SSHPublicKeyGroupBox);
			this.m_SSHPublicPage.Controls.Add(this.m_SSHPublicKeyDataGroupBox);
			this.m_SSHPublicPage.Location = new System.Drawing.Point(4, 22);
			this.m_SSHPublicPage.Name = "m_SSHPublicPage";
			this.m_SSHPublicPage.Size = new System.Drawing.Size(580, 290);
			this.m_SSHPublicPage.TabIndex = 5;
			this.m_SSHPublicPage.Text = "SSH Public Key";
			// 
			// m_SSHPublicKeyDataGroupBox
			// 
			this.m_SSHPublicKeyDataGroupBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_SSHPublicKeyDataGroupBox.Controls.Add(this.m_SSHPublicKeyTextBox);
			this.m_SSHPublicKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
			this.m_SSHPublicKeyDataGroupBox.Name = "m_SSHPublicKeyDataGroupBox";
			this.m_SSHPublicKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
			this.m_SSHPublicKeyDataGroupBox.TabIndex = 1;
			this.m_SSHPublicKeyDataGroupBox.TabStop = false;
			this.m_SSHPublicKeyDataGroupBox.Text = "SSH Public Key Data";
			// 
			// m_SSHPublicKeyTextBox
			// 
			this.m_SSHPublicKeyTextBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_SSHPublicKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SSHPublicKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.m_SSHPublicKeyTextBox.Multiline = true;
			this.m_SSHPublicKeyTextBox.Name = "m_SSHPublicKeyTextBox";
			this.m_SSHPublicKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.m_SSHPublicKeyTextBox.Size = new System.Drawing.Size(562, 207);
			this.m_SSHPublicKeyTextBox.TabIndex = 0;
			this.m_SSHPublicKeyTextBox.ModifiedChanged += new System.EventHandler(this.OnSSHPublicKeyDataChanged);
			// 
			// m_SSHPublicKeyGroupBox
			// 
			this.m_SSHPublicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_SSHPublicKeyGroupBox.Controls.Add(this.m_SSHPublicKeyOpenButton);
			this.m_SSHPublicKeyGroupBox.Controls.Add(this.m_SSHPublicKeyFileTextBox);
			this.m_SSHPublicKeyGroupBox.Controls.Add(this.m_SSHPublicKeyBrowseButton);
			this.m_SSHPublicKeyGroupBox.Location = new System.Drawing.Point(3, 3);
			this.m_SSHPublicKeyGroupBox.Name = "m_SSHPublicKeyGroupBox";
			this.m_SSHPublicKeyGroupBox.Size = new System.Drawing.Size(574, 46);
			this.m_SSHPublicKeyGroupBox.TabIndex = 0;
			this.m_SSHPublicKeyGroupBox.TabStop = false;
			this.m_SSHPublicKeyGroupBox.Text = "SSH Public Key";
			// 
			// m_SSHPublicKeyOpenButton
			// 
			this.m_SSHPublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_SSHPublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.m_SSHPublicKeyOpenButton.Name = "m_SSHPublicKeyOpenButton";
			this.m_SSHPublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.m_SSHPublicKeyOpenButton.TabIndex = 2;
			this.m_SSHPublicKeyOpenButton.Text = "Open";
			this.m_SSHPublicKeyOpenButton.Click += new System.EventHandler(this.OpenFile);
			// 
			// m_SSHPublicKeyFileTextBox
			// 
			this.m_SSHPublicKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_SSHPublicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.m_SSHPublicKeyFileTextBox.Name = "m_SSHPublicKeyFileTextBox";
			this.m_SSHPublicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.m_SSHPublicKeyFileTextBox.TabIndex = 0;
			// 
			// m_SSHPublicKeyBrowseButton
			// 
			this.m_SSHPublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_SSHPublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.m_SSHPublicKeyBrowseButton.Name = "m_SSHPublicKeyBrowseButton";
			this.m_SSHPublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.m_SSHPublicKeyBrowseButton.TabIndex = 1;
			this.m_SSHPublicKeyBrowseButton.Text = "Browse...";
			this.m_SSHPublicKeyBrowseButton.Click += new System.EventHandler(this.BrowseFile);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.m_TabControl);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_CreateButton);
			this.Controls.Add(this.m_ClearButton);
			this.Controls.Add(this.m_CancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.m_TabControl.ResumeLayout(false);
			this.m_UserPage.ResumeLayout(false);
			this.m_UserAccountGroupBox.ResumeLayout(false);
			this.m_CertificatesPage.ResumeLayout(false);
			this.m_UserStoreGroupBox.ResumeLayout(false);
			this.m_SystemPage.ResumeLayout(false);
			this.m_CertificatesGroupBox.ResumeLayout(false);
			this.m_StoreGroupBox.ResumeLayout(false);
			this.m_PFXPage.ResumeLayout(false);
			this.m_PFXCertificatesGroupBox.ResumeLayout(false);
			this.m_PFXFileGroupBox.ResumeLayout(false);
			this.m_PFXFileGroupBox.PerformLayout();
			this.m_PEMPage.ResumeLayout(false);
			this.m_PEMFileGroupBox.ResumeLayout(false);
			this.m_PEMFileGroupBox.PerformLayout();
			this.m_PEMKeyGroupBox.ResumeLayout(false);
			this.m_PEMKeyGroupBox.PerformLayout();
			this.m_PublicPage.ResumeLayout(false);
			this.m_PublicKeyDataGroupBox.ResumeLayout(false);
			this.m_PublicKeyDataGroupBox.PerformLayout();
			this.m_PublicKeyGroupBox.ResumeLayout(false);
			this.m_PublicKeyGroupBox.PerformLayout();
			this.m_SSHPublicPage.ResumeLayout(false);
			this.m_SSHPublicKeyDataGroupBox.ResumeLayout(false);
			this.m_SSHPublicKeyDataGroupBox.PerformLayout();
			this.m_SSHPublicKeyGroupBox.ResumeLayout(false);
			this.m_SSHPublicKeyGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Clears the selection in all three lists and forgets m_Key; PEM, public key and SSH text
		/// boxes keep their contents.
		/// </summary>
		private void ClearSelection(object sender, System.EventArgs e)
		{
			this.m_SystemCertificateListView.SelectedItems.Clear();
			this.m_UserCertificateListView.SelectedItems.Clear();
			this.m_PFXCertificateListView.SelectedItems.Clear();
			this.m_Key = null;
			this.m_ClearButton.Enabled = false;
		}

		/// <summary>
		/// OK is disabled on every tab switch until a row or key is chosen again. Only the System
		/// and User tabs reload their stores here, and Create is shown only on the System tab.
		/// </summary>
		private void RefreshTab(object sender, System.EventArgs e)
		{
			this.m_OKButton.Enabled = false;
			this.m_CreateButton.Visible = false;

			if (this.m_TabControl.SelectedTab == this.m_SystemPage)
			{
				this.m_CreateButton.Visible = true;
				// Filling the combo selects its first store, which raises LoadSystemStore and
				// fills the list.
				this.GetStores(1, this.m_StoreComboBox);
			}
			else if (this.m_TabControl.SelectedTab == this.m_UserPage)
			{
				this.LoadUserStore();
			}
		}

		void wvv.F(byte[] v_Data, string v_Name, string v_Ip, string v_Host, int v_Port, int v_Target)
		{
		}

		void wvv.I(byte[] v_Key, string v_Type, string v_Hash, string v_Serial, bool v_PrivateKey)
		{
			// An entry is skipped only when the dialog is private-key-only and the entry is not
			// private; in public mode every entry is kept.
			if (!(this.m_PrivateKeysOnly && !v_PrivateKey))
			{
				// The wHP is built from m_Helper state read at the moment of the callback, plus
				// the type passed in.
				this.m_Results.Add(new wHP(this.m_Helper.t(), this.m_Helper.s(), this.m_Helper.x(), v_Type));
			}
		}

		void wvv.X(string v_Host, int v_Port, string v_Agent, int v_Error)
		{
		}

		void wvv.Mu(int v_Error, string v_Message)
		{
		}

		/// <summary>
		/// Collects one store name per call while GetStores has the helper enumerate stores.
		/// </summary>
		void wvv.Fo(string v_Store)
		{
			this.m_Stores.Add(v_Store);
		}

		/// <summary>
		/// The selected certificate.
		/// </summary>
		protected wHP Key
		{
			get { return this.m_Key; }
			set 
			{ 
				try
				{
					if (value != null)
					{
						// Selects the tab for the key's kind: 0 user, 1 system, 2 PFX, 6 PEM, 8 or
						// 9 public, 10 SSH; other values leave the tab unchanged.
						switch (value.B())
						{
							case 0:
								this.m_TabControl.SelectedTab = this.m_UserPage;
								break;
							case 1:
								this.m_TabControl.SelectedTab = this.m_SystemPage;
								break;
							case 2:
								this.m_TabControl.SelectedTab = this.m_PFXPage;
								break;
							case 6:
								this.m_TabControl.SelectedTab = this.m_PEMPage;
								break;
							case 8:
							case 9:
								this.m_TabControl.SelectedTab = this.m_PublicPage;
								break;
							case 10:
								this.m_TabControl.SelectedTab = this.m_SSHPublicPage;
								break;
						}
					}
					else
					{
						this.m_TabControl.SelectedTab = this.m_SystemPage;
					}
					// Reloading the tab's stores first means the combo assignments below land on a
					// freshly filled list.
					this.RefreshTab(null, null);

					if (value != null)
					{
						switch (value.B())
						{
							case 0:
								// Assigning the item raises LoadUserStore when it changes the
								// selection, which fills the list that the next line searches.
								this.m_UserStoreComboBox.SelectedItem = KBt.BB(value.A());
								this.LoadCertificate(this.m_UserCertificateListView, value);
								break;
							case 1:
								this.m_StoreComboBox.SelectedItem = KBt.BB(value.A());
								this.LoadCertificate(this.m_SystemCertificateListView, value);
								break;
							case 2:
								this.m_PFXFileTextBox.Text = KBt.BB(value.A());
								this.m_PFXPasswordTextBox.Text = value.t();
								// PFX has no combo, so the file is reloaded and listed directly
								// with the saved path and password before the match is made.
								this.LoadStore(2, this.m_PFXFileTextBox.Text, this.m_PFXPasswordTextBox.Text);
								this.LoadCertificates(this.m_PFXCertificateListView);
								this.LoadCertificate(this.m_PFXCertificateListView, value);
								break;
							case 6:
								this.LoadPEMKey(value);
								break;
							case 8:
							case 9:
								this.LoadPublicKey(value);
								break;
							case 10:
								this.LoadSSHPublicKey(value);
								break;
						}
					}
				}
				catch(Exception e)
				{
					// Any failure while restoring, such as a moved file or a wrong password, is
					// shown to the user and does not reach the caller; the tab switch made before
					// the failure stays in place.
					MessageBox.Show(this, e.Message, "Error Reloading Certificate", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void LoadUserStore()
		{
			string v_UserDomain = Environment.UserDomainName;
			string v_UserName = Environment.UserName;
	
			if (v_UserDomain.Length > 0)
			{
				this.m_CurrentUserLabel.Text = v_UserDomain + "\\" + v_UserName;
			}
			else
			{
				this.m_CurrentUserLabel.Text = v_UserName;
			}
			this.GetStores(0, this.m_UserStoreComboBox);
		}

		private void GetStores(int v_Type, ComboBox v_ComboBox)
		{
			// Both the shared list and the combo are emptied first so that names from a previous
			// call never mix in.
			this.m_Stores.Clear();
			v_ComboBox.Items.Clear();
			
			// The helper type is set before the enumeration call; 0 uses d() and 1 uses Y(), and
			// any other type enumerates nothing.
			this.m_Helper.C(v_Type);

			switch(v_Type)
			{
				case 0:
					this.m_Helper.d();
					break;
				case 1:
					this.m_Helper.Y();
					break;
			}

			foreach (string v_Store in this.m_Stores)
			{
				v_ComboBox.Items.Add(v_Store);
			}
			if (v_ComboBox.Items.Count > 0)
			{
				// Selecting index 0 raises SelectedIndexChanged, and both combos have handlers
				// that load that store. With no stores, nothing is selected and the list view is
				// left as it was.
				v_ComboBox.SelectedIndex = 0;
			}
			this.m_Stores.Clear();
		}

		private void LoadStore(int v_Type, string v_Location, string v_Password)
		{
			// Type, password and location are passed in that order; the entries themselves are
			// listed later by LoadCertificates.
			this.m_Helper.C(v_Type);
			this.m_Helper.p(v_Password);
			this.m_Helper.U(KBt.BL(v_Location));
		}

		private void LoadUserStore(object sender, System.EventArgs e)
		{
			// The user and system stores have no password, so an empty one is passed.
			this.LoadStore(0, (string)((ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.m_UserCertificateListView);
		}

		private void LoadSystemStore(object sender, System.EventArgs e)
		{
			this.LoadStore(1, (string)((ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.m_SystemCertificateListView);
		}

		private static string FormatDate(string v_Date)
		{
			// The text must match "dd-MMM-yyyy HH:mm:ss" exactly; any other shape throws
			// FormatException, which stops LoadCertificates partway. The output uses the current
			// culture's short date pattern.
			string v_Result = DateTime.ParseExact(v_Date, "dd-MMM-yyyy HH:mm:ss", m_FormatProvider).ToShortDateString();
			return v_Result;
		}

		private void LoadCertificates(ListView v_ListView)
		{
			v_ListView.Items.Clear();
			v_ListView.Focus();

			this.m_Results.Clear();
			// m_Results is filled only by wvv.I callbacks, so the entries read below are whatever
			// arrived during this call.
			this.m_Helper.B();

			foreach (wHP v_Key in this.m_Results)
			{
                // Columns are Issued To from RY(), Issued By from RU(), and the formatted expiry
                // date from Rd(); the wHP goes in Tag for later selection.
                var v_Item = new ListViewItem
                {
                    Text = v_Key.RY(),
                    SubItems = {v_Key.RU(), FormatDate(v_Key.Rd())},
                    Tag = v_Key
                };
                v_ListView.Items.Add(v_Item);
			}
			this.m_Results.Clear();

			// The first row is selected automatically, so a freshly loaded store already has a
			// selection and OK is enabled.
			if (v_ListView.Items.Count > 0)
			{
				this.LoadCertificate(v_ListView, (wHP)v_ListView.Items[0].Tag);
			}
		}

		private void LoadCertificate(object sender, System.EventArgs e)
		{
			ListView v_ListView = sender as ListView;

			// A click on empty space leaves the selection and m_Key unchanged.
			if (v_ListView != null && v_ListView.SelectedItems.Count > 0)
			{
				this.m_Key = (wHP)v_ListView.SelectedItems[0].Tag;
				// The chosen key is also passed to m_Helper so that later helper calls use it.
				this.m_Helper.q(this.m_Key);

				this.m_ClearButton.Enabled = this.m_OKButton.Enabled = true;
			}
		}

		/// <summary>
		/// Matches by comparing RY() with KBt.d instead of by object identity, because the rows
		/// hold newly built wHP objects. The loop does not stop at the first match, so with several
		/// matches m_Key ends as the last one; with none, m_Key and the buttons are left unchanged.
		/// </summary>
		private void LoadCertificate(ListView v_ListView, wHP v_Key)
		{
			v_ListView.SelectedItems.Clear();
			v_ListView.Focus();

			foreach (ListViewItem v_Item in v_ListView.Items)
			{
				wHP v_Current = (wHP)v_Item.Tag;

				if (KBt.d(v_Key.RY(), v_Current.RY()))
				{
					v_Item.Selected = true;
					v_Item.Focused = true;

					this.m_Key = v_Current;
					this.m_ClearButton.Enabled = this.m_OKButton.Enabled = true;
				}
			}
		}

		private void BrowseFile(object sender, System.EventArgs e)
		{
			if (sender == this.m_PFXBrowseButton)
			{
				this.SetFileLocation(this.m_PFXFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == this.m_PublicKeyBrowseButton)
			{
				this.SetFileLocation(this.m_PublicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == this.m_SSHPublicKeyBrowseButton)
			{
				this.SetFileLocation(this.m_SSHPublicKeyFileTextBox, "SSH Public Key Files (*)|*");
			}
			else if (this.m_PrivateKeysOnly)
			{
				this.SetFileLocation(this.m_PEMFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				this.SetFileLocation(this.m_PEMFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private void SetFileLocation(TextBox v_TextBox, string v_Filter)
		{
			// An All Files choice is always appended; if the dialog is cancelled, the text box
			// keeps its old path.
			this.m_OpenFileDialog.Filter = v_Filter + "|All Files (*.*)|*.*";

			if (this.m_OpenFileDialog.ShowDialog() == DialogResult.OK)
			{
				v_TextBox.Text = this.m_OpenFileDialog.FileName;
			}
		}

		private void LoadPEMKey(wHP v_Key)
		{
			this.m_PEMFileTextBox.Text = KBt.BB(v_Key.A());
			this.m_PEMPasswordTextBox.Text = v_Key.t();

			this.m_PEMEncodedKeyTextBox.Text = v_Key.Rt();

			// The s() text is appended below the Rt() text, separated by CRLF, only when it is not
			// empty.
			string v_CertificateString = KBt.BB(v_Key.s());
			if (v_CertificateString.Length > 0)
			{
				this.m_PEMEncodedKeyTextBox.Text += "\r\n" + v_CertificateString;
			}
			this.m_Key = v_Key;

			this.m_ClearButton.Enabled = this.m_OKButton.Enabled = true;
		}

		private void OnPublicKeyDataChanged(object sender, System.EventArgs e)
		{
			// ModifiedChanged also fires when LoadPublicKey resets Modified to false; this check
			// makes that second event do nothing instead of reparsing.
			if (this.m_PublicKeyTextBox.Modified)
			{
				try 
				{
					string v_Data = this.m_PublicKeyTextBox.Text;
					if (v_Data.Length > 0)
					{
						this.LoadPublicKey(new wHP(KBt.BL(v_Data)));
					}
					else
					{
						// Clearing the box removes the key and disables OK and Clear.
						this.LoadPublicKey(null);
					}
				}
				catch (Exception v_Ex)
				{
					MessageBox.Show(this, v_Ex.Message, "Error Parsing Public Key Data", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Resetting Modified lets the next user edit flip it to true again, so the
					// edit is parsed once more.
					this.m_PublicKeyTextBox.Modified = false;
				}
			}
		}

		private void LoadPublicKey(wHP v_Key)
		{
			if (v_Key != null)
			{
				// For type 8 the file path and the s() text are shown; any other type clears the
				// path and shows the A() text in the data box.
				if (v_Key.B() == 8)
				{
					this.m_PublicKeyFileTextBox.Text = KBt.BB(v_Key.A());
					this.m_PublicKeyTextBox.Text = KBt.BB(v_Key.s());
				}
				else
				{
					this.m_PublicKeyFileTextBox.Text = "";
					this.m_PublicKeyTextBox.Text = KBt.BB(v_Key.A());
				}
				this.m_ClearButton.Enabled = this.m_OKButton.Enabled = true;
			}
			else
			{
				this.m_ClearButton.Enabled = this.m_OKButton.Enabled = false;
			}
			// Reset so that the text assigned above does not count as a user edit.
			this.m_PublicKeyTextBox.Modified = false;
			this.m_Key = v_Key;
		}

		private void OnSSHPublicKeyDataChanged(object sender, System.EventArgs e)
		{
			if (this.m_SSHPublicKeyTextBox.Modified)
			{
				try 
				{
					string v_Data = this.m_SSHPublicKeyTextBox.Text;
					if (v_Data.Length > 0)
					{
						// Pasted data is wrapped as a type 10 key with no password.
						this.LoadSSHPublicKey(new wHP(10, KBt.BL(v_Data), "", "*"));
					}
					else
					{
						this.LoadSSHPublicKey(null);
					}
				}
				catch (Exception v_Ex)
				{
					MessageBox.Show(this, v_Ex.Message, "Error Parsing SSH Public Key Data", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.m_SSHPublicKeyTextBox.Modified = false;
				}
			}
		}

		private void LoadSSHPublicKey(wHP v_Key)
		{
			if (v_Key != null)
			{
				this.m_SSHPublicKeyTextBox.Text = KBt.BB(v_Key.s());
				this.m_ClearButton.Enabled = this.m_OKButton.Enabled = true;
			}
			else
			{
				this.m_ClearButton.Enabled = this.m_OKButton.Enabled = false;
			}
			// Same Modified reset as in LoadPublicKey, so filling the box does not reparse it.
			this.m_SSHPublicKeyTextBox.Modified = false;
			this.m_Key = v_Key;
		}

		/// <summary>
		/// Each Open button builds a key from its own tab's text boxes; any load or parse error is
		/// shown in a message box.
		/// </summary>
		private void OpenFile(object sender, System.EventArgs e)
		{
			try 
			{
				if (sender == this.m_PFXOpenButton)
				{
					this.LoadStore(2, this.m_PFXFileTextBox.Text, this.m_PFXPasswordTextBox.Text);
					this.LoadCertificates(this.m_PFXCertificateListView);
				}
				else if (sender == this.m_PEMOpenButton)
				{
					this.LoadPEMKey(new wHP(6, this.m_PEMFileTextBox.Text, this.m_PEMPasswordTextBox.Text, "*"));
				}
				else if (sender == this.m_PublicKeyOpenButton)
				{
					this.LoadPublicKey(new wHP(this.m_PublicKeyFileTextBox.Text));
				}
				else if (sender == this.m_SSHPublicKeyOpenButton)
				{
					this.LoadSSHPublicKey(new wHP(10, this.m_SSHPublicKeyFileTextBox.Text, "", "*"));
				}
			}
			catch (Exception v_Ex)
			{
				MessageBox.Show(this, v_Ex.Message, "Error Opening File", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ChangeUser(object sender, System.EventArgs e)
		{
			try
			{
				// On OK, the two values from the wvl dialog are passed to m_User, and the user
				// store tab is reloaded.
				wvl v_Form = new wvl();

				if (v_Form.ShowDialog(this) == DialogResult.OK)
				{
					this.m_User.x(v_Form.s(), v_Form.l());
					this.LoadUserStore();
				}
			}
			catch (Exception v_Ex)
			{
				MessageBox.Show(this, v_Ex.Message, "Failed User Change", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void CreateNewCertificate(object sender, System.EventArgs e)
		{
			// On Windows versions with major version 5 or lower, only the message is shown and
			// nothing is created.
			if (Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// A separate helper is used, so m_Helper's store, password and selection stay
				// untouched.
				wvo v_Helper = new wvo(null, new object());

				v_Helper.C("UsePlatformSecurityAPI=false");
				v_Helper.q(new wHP());
				v_Helper.p().H("1.3.6.1.5.5.7.3.1");
				v_Helper.C(1);
				// The store chosen on the system tab is used.
				v_Helper.U(KBt.Bv((string)this.m_StoreComboBox.SelectedItem));
				v_Helper.r(1825);
				v_Helper.z("sha256");
				// The serial is random in the range 0 to Int32.MaxValue minus 1.
				v_Helper.d("CN=ExampleCertHost", new Random().Next(Int32.MaxValue));
				v_Helper.C("UsePlatformSecurityAPI=true");
				// m_Helper still holds the system store last loaded, since Create is shown only on
				// the System tab, so the refreshed list comes from that store.
				this.LoadCertificates(this.m_SystemCertificateListView);

				if (this.m_SystemCertificateListView.Items.Count > 0)
				{
					// Selects the row whose RY() matches the wHP returned by v_Helper.p(); if no
					// row matches, the selection is left unchanged.
					this.LoadCertificate(this.m_SystemCertificateListView, v_Helper.p());
				}
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
	}
}
