using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

namespace ODataConnector
{
	/// <summary>
	/// Certificate/Key Selection Form.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateListener
	{
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreateCert;
		private System.Windows.Forms.TabControl _Tab;
		private System.Windows.Forms.TabPage _Page_System;
		private System.Windows.Forms.TabPage _Page_User;
		private System.Windows.Forms.TabPage _Page_PFX;
		private System.Windows.Forms.TabPage _Page_PEM;
		private System.Windows.Forms.TabPage _Page_PublicKey;
		private System.Windows.Forms.TabPage _Page_SSHPublicKey;
		private System.Windows.Forms.GroupBox _Sys_StoreGroup;
		private System.Windows.Forms.GroupBox _Sys_GridGroup;
		private System.Windows.Forms.ComboBox _Sys_Store;
		private System.Windows.Forms.ListView _Sys_GridCert;
		private System.Windows.Forms.ColumnHeader _Sys_GridIssueTo;
		private System.Windows.Forms.ColumnHeader _Sys_GridIssueBy;
		private System.Windows.Forms.ColumnHeader _Sys_GridExpires;
		private System.Windows.Forms.GroupBox _User_StoreGroup;
		private System.Windows.Forms.ComboBox _User_Store;
		private System.Windows.Forms.GroupBox _User_UserGroup;
		private System.Windows.Forms.GroupBox _User_GridGroup;
		private System.Windows.Forms.ListView _User_GridCert;
		private System.Windows.Forms.ColumnHeader _User_GridColumn1;
		private System.Windows.Forms.ColumnHeader _User_GridColumn2;
		private System.Windows.Forms.ColumnHeader _User_GridColumn3;
		private System.Windows.Forms.GroupBox _PFX_GridGroup;
		private System.Windows.Forms.ListView _PFX_GridCert;
		private System.Windows.Forms.ColumnHeader _PFX_GridColumn1;
		private System.Windows.Forms.ColumnHeader _PFX_GridColumn2;
		private System.Windows.Forms.ColumnHeader _PFX_GridColumn3;
		private System.Windows.Forms.GroupBox _PFX_FileGroup;
		private System.Windows.Forms.Button _PFX_OpenButton;
		private System.Windows.Forms.OpenFileDialog _FileDialog;
		private System.Windows.Forms.Label _User_UserLabel;
		private System.Windows.Forms.Button _User_ChangeButton;
		private System.Windows.Forms.Label _PFX_FileLabel;
		private System.Windows.Forms.TextBox _PFX_File;
		private System.Windows.Forms.GroupBox _PEM_FileGroup;
		private System.Windows.Forms.Label _PEM_FileLabel;
		private System.Windows.Forms.TextBox _PEM_File;
		private System.Windows.Forms.Button _PEM_FileButton;
		private System.Windows.Forms.GroupBox _PEM_KeyGroup;
		private System.Windows.Forms.TextBox _PEM_KeyEditor;
		private System.Windows.Forms.GroupBox _PublicKey_KeyGroup;
		private System.Windows.Forms.TextBox _PublicKey_KeyEditor;
		private System.Windows.Forms.GroupBox _PublicKey_FileGroup;
		private System.Windows.Forms.TextBox _PublicKey_File;
		private System.Windows.Forms.Button _PublicKey_Open;
		private System.Windows.Forms.Button _PublicKey_FileButton;
		private System.Windows.Forms.TextBox _PFX_KeyPassword;
		private System.Windows.Forms.Label _PFX_KeyPasswordLabel;
		private System.Windows.Forms.Label _PEM_KeyPasswordLabel;
		private System.Windows.Forms.TextBox _PEM_KeyPassword;
		private System.Windows.Forms.Button _PFX_OpenButton2;
		private System.Windows.Forms.Button _PEM_FileButton2;
		private System.Windows.Forms.GroupBox _SSHPublicKey_KeyGroup;
		private System.Windows.Forms.TextBox _SSHPublicKey_KeyEditor;
		private System.Windows.Forms.GroupBox _SSHPublicKey_FileGroup;
		private System.Windows.Forms.TextBox _SSHPublicKey_File;
		private System.Windows.Forms.Button _SSHPublicKey_Open;
		private System.Windows.Forms.Button _SSHPublicKey_FileButton;

		private static string TimeFormat(string timestamp)
		{
			string formattedTimestamp = DateTime.ParseExact(timestamp, "dd-MMM-yyyy HH:mm:ss", Provider).ToShortDateString();
			return formattedTimestamp;
		}

		///<summary>Create a new CertificateSelectorForm using the default settings.</summary>
		public CertificateSelectorForm() : this(1)
		{
		}

		private CertificateEntry _certHolder = null;
		private CertificateManager _privateKlientSocket = null;
		private UserManager _userInfo = null;
		private ArrayList _certificates = new ArrayList();
		private ArrayList _stores = new ArrayList();
		private bool _privateKeySelector = false;

		///<summary>Create a new CertificateSelectorForm for the given selection option.</summary>
		public CertificateSelectorForm(int unioption)
		{
			this._privateKeySelector = (unioption == 1) ? false : true;
			this.ExecuteScript();
			this._privateKlientSocket = new CertificateManager(this, this);
			this._userInfo = new UserManager();

			if (_privateKeySelector == true)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this._Tab.TabPages.Remove(this._Page_PublicKey);
				this._Tab.TabPages.Remove(_Page_SSHPublicKey);

				if (unioption == 3)
				{
					this._Tab.TabPages.Remove(this._Page_PEM);
					this._Tab.TabPages.Remove(this._Page_PFX);
					this._Tab.TabPages.Remove(this._Page_User);
				}

				this._Tab.SelectedTab = this._Page_System;
			}
			else
			{
				this._Tab.SelectedTab = this._Page_User;
			}

			this.OnSelectedIndexChanged(null, null);
		}

		///<summary>Create and Define the UI Elements</summary>
		private void ExecuteScript()
		{
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bCreateCert = new System.Windows.Forms.Button();
			this._FileDialog = new System.Windows.Forms.OpenFileDialog();

			#region Tab Definitions
			this._Tab = new System.Windows.Forms.TabControl();
			this._Page_User = new System.Windows.Forms.TabPage();
			this._User_UserGroup = new System.Windows.Forms.GroupBox();
			this._User_UserLabel = new System.Windows.Forms.Label();
			this._User_ChangeButton = new System.Windows.Forms.Button();
			this._User_GridGroup = new System.Windows.Forms.GroupBox();
			this._User_GridCert = new System.Windows.Forms.ListView();
			this._User_GridColumn1 = new System.Windows.Forms.ColumnHeader();
			this._User_GridColumn2 = new System.Windows.Forms.ColumnHeader();
			this._User_GridColumn3 = new System.Windows.Forms.ColumnHeader();
			this._User_StoreGroup = new System.Windows.Forms.GroupBox();
			this._User_Store = new System.Windows.Forms.ComboBox();
			this._Page_System = new System.Windows.Forms.TabPage();
			this._Sys_GridGroup = new System.Windows.Forms.GroupBox();
			this._Sys_GridCert = new System.Windows.Forms.ListView();
			this._Sys_GridIssueTo = new System.Windows.Forms.ColumnHeader();
			this._Sys_GridIssueBy = new System.Windows.Forms.ColumnHeader();
			this._Sys_GridExpires = new System.Windows.Forms.ColumnHeader();
			this._Sys_StoreGroup = new System.Windows.Forms.GroupBox();
			this._Sys_Store = new System.Windows.Forms.ComboBox();
			this._Page_PFX = new System.Windows.Forms.TabPage();
			this._PFX_GridGroup = new System.Windows.Forms.GroupBox();
			this._PFX_GridCert = new System.Windows.Forms.ListView();
			this._PFX_GridColumn1 = new System.Windows.Forms.ColumnHeader();
			this._PFX_GridColumn2 = new System.Windows.Forms.ColumnHeader();
			this._PFX_GridColumn3 = new System.Windows.Forms.ColumnHeader();
			this._PFX_FileGroup = new System.Windows.Forms.GroupBox();
			this._PFX_File = new System.Windows.Forms.TextBox();
			this._PFX_KeyPassword = new System.Windows.Forms.TextBox();
			this._PFX_OpenButton = new System.Windows.Forms.Button();
			this._PFX_FileLabel = new System.Windows.Forms.Label();
			this._PFX_KeyPasswordLabel = new System.Windows.Forms.Label();
			this._PFX_OpenButton2 = new System.Windows.Forms.Button();
			this._Page_PEM = new System.Windows.Forms.TabPage();
			this._PEM_FileGroup = new System.Windows.Forms.GroupBox();
			this._PEM_KeyPasswordLabel = new System.Windows.Forms.Label();
			this._PEM_KeyPassword = new System.Windows.Forms.TextBox();
			this._PEM_FileLabel = new System.Windows.Forms.Label();
			this._PEM_FileButton2 = new System.Windows.Forms.Button();
			this._PEM_File = new System.Windows.Forms.TextBox();
			this._PEM_FileButton = new System.Windows.Forms.Button();
			this._PEM_KeyGroup = new System.Windows.Forms.GroupBox();
			this._PEM_KeyEditor = new System.Windows.Forms.TextBox();
			this._Page_PublicKey = new System.Windows.Forms.TabPage();
			this._PublicKey_KeyGroup = new System.Windows.Forms.GroupBox();
			this._PublicKey_KeyEditor = new System.Windows.Forms.TextBox();
			this._PublicKey_FileGroup = new System.Windows.Forms.GroupBox();
			this._PublicKey_File = new System.Windows.Forms.TextBox();
			this._PublicKey_Open = new System.Windows.Forms.Button();
			this._PublicKey_FileButton = new System.Windows.Forms.Button();
			this._Page_SSHPublicKey = new System.Windows.Forms.TabPage();
			this._SSHPublicKey_FileGroup = new System.Windows.Forms.GroupBox();
			this._SSHPublicKey_File = new System.Windows.Forms.TextBox();
			this._SSHPublicKey_Open = new System.Windows.Forms.Button();
			this._SSHPublicKey_FileButton = new System.Windows.Forms.Button();
			this._SSHPublicKey_KeyGroup = new System.Windows.Forms.GroupBox();
			this._SSHPublicKey_KeyEditor = new System.Windows.Forms.TextBox();
			this._Tab.SuspendLayout();
			this._Page_User.SuspendLayout();
			this._User_UserGroup.SuspendLayout();
			this._User_GridGroup.SuspendLayout();
			this._User_StoreGroup.SuspendLayout();
			this._Page_System.SuspendLayout();
			this._Sys_GridGroup.SuspendLayout();
			this._Sys_StoreGroup.SuspendLayout();
			this._Page_PFX.SuspendLayout();
			this._PFX_GridGroup.SuspendLayout();
			this._PFX_FileGroup.SuspendLayout();
			this._Page_PEM.SuspendLayout();
			this._PEM_FileGroup.SuspendLayout();
			this._PEM_KeyGroup.SuspendLayout();
			this._Page_PublicKey.SuspendLayout();
			this._PublicKey_KeyGroup.SuspendLayout();
			this._PublicKey_FileGroup.SuspendLayout();
			this._Page_SSHPublicKey.SuspendLayout();
			this._SSHPublicKey_KeyGroup.SuspendLayout();
			this.SuspendLayout();
			#endregion

			#region Buttons
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(525, 334);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "Cancel";
			//
			// OK Button
			//
			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.Location = new System.Drawing.Point(444, 334);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 5;
			this.bOK.Text = "OK";
			this.bOK.Enabled = false;
			//
			// Clear Button
			//
			this.bClear.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.bClear.Location = new System.Drawing.Point(12, 334);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 6;
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.OnClear);
			this.bClear.Enabled = false;
			//
			// Create Button
			//
			this.bCreateCert.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.bCreateCert.Location = new System.Drawing.Point(93, 334);
			this.bCreateCert.Name = "bCreateCert";
			this.bCreateCert.Size = new System.Drawing.Size(125, 23);
			this.bCreateCert.TabIndex = 6;
			this.bCreateCert.Text = "Create New Certificate";
			this.bCreateCert.Click += new System.EventHandler(this.OnCreateCertificate);
			#endregion

			#region Tabs
			this._Tab.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._Tab.Controls.Add(this._Page_System);
			this._Tab.Controls.Add(this._Page_User);
			this._Tab.Controls.Add(this._Page_PFX);
			this._Tab.Controls.Add(this._Page_PEM);
			this._Tab.Controls.Add(this._Page_PublicKey);
			this._Tab.Controls.Add(this._Page_SSHPublicKey);
			this._Tab.Location = new System.Drawing.Point(12, 12);
			this._Tab.Name = "_Tab";
			this._Tab.SelectedIndex = 0;
			this._Tab.Size = new System.Drawing.Size(588, 316);
			this._Tab.TabIndex = 7;
			this._Tab.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			//
			// System Tab
			//
			this._Page_System.Controls.Add(this._Sys_GridGroup);
			this._Page_System.Controls.Add(this._Sys_StoreGroup);
			this._Page_System.Location = new System.Drawing.Point(4, 22);
			this._Page_System.Name = "_Page_System";
			this._Page_System.Size = new System.Drawing.Size(580, 290);
			this._Page_System.TabIndex = 0;
			this._Page_System.Text = "System Store";
			this._Sys_GridGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._Sys_GridGroup.Controls.Add(this._Sys_GridCert);
			this._Sys_GridGroup.Location = new System.Drawing.Point(3, 55);
			this._Sys_GridGroup.Name = "_Sys_GridGroup";
			this._Sys_GridGroup.Size = new System.Drawing.Size(574, 232);
			this._Sys_GridGroup.TabIndex = 1;
			this._Sys_GridGroup.TabStop = false;
			this._Sys_GridGroup.Text = "Certificates";
			this._Sys_GridCert.AllowColumnReorder = true;
			this._Sys_GridCert.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._Sys_GridCert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this._Sys_GridIssueTo, this._Sys_GridIssueBy, this._Sys_GridExpires });
			this._Sys_GridCert.Location = new System.Drawing.Point(6, 19);
			this._Sys_GridCert.Name = "_Sys_GridCert";
			this._Sys_GridCert.MultiSelect = false;
			this._Sys_GridCert.HideSelection = false;
			this._Sys_GridCert.FullRowSelect = true;
			this._Sys_GridCert.Size = new System.Drawing.Size(562, 207);
			this._Sys_GridCert.TabIndex = 0;
			this._Sys_GridCert.View = System.Windows.Forms.View.Details;
			this._Sys_GridCert.Click += new System.EventHandler(this.OnListItemChange);
			this._Sys_GridIssueTo.Text = "Issued To";
			this._Sys_GridIssueTo.Width = 204;
			this._Sys_GridIssueBy.Text = "Issued By";
			this._Sys_GridIssueBy.Width = 204;
			this._Sys_GridExpires.Text = "Expiration Date";
			this._Sys_GridExpires.Width = 150;
			this._Sys_StoreGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._Sys_StoreGroup.Controls.Add(this._Sys_Store);
			this._Sys_StoreGroup.Location = new System.Drawing.Point(3, 3);
			this._Sys_StoreGroup.Name = "_Sys_StoreGroup";
			this._Sys_StoreGroup.Size = new System.Drawing.Size(574, 46);
			this._Sys_StoreGroup.TabIndex = 0;
			this._Sys_StoreGroup.TabStop = false;
			this._Sys_StoreGroup.Text = "Store";
			this._Sys_Store.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._Sys_Store.Location = new System.Drawing.Point(6, 19);
			this._Sys_Store.Name = "_Sys_Store";
			this._Sys_Store.Size = new System.Drawing.Size(562, 21);
			this._Sys_Store.TabIndex = 0;
			this._Sys_Store.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._Sys_Store.SelectedIndexChanged += new System.EventHandler(this.OnStoreSelectionChange);
			//
			// User Tab
			//
			this._Page_User.Controls.Add(this._User_UserGroup);
			this._Page_User.Controls.Add(this._User_GridGroup);
			this._Page_User.Controls.Add(this._User_StoreGroup);
			this._Page_User.Location = new System.Drawing.Point(4, 22);
			this._Page_User.Name = "_Page_User";
			this._Page_User.Size = new System.Drawing.Size(580, 290);
			this._Page_User.TabIndex = 1;
			this._Page_User.Text = "User Store";
			this._User_UserGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._User_UserGroup.Controls.Add(this._User_UserLabel);
			this._User_UserGroup.Controls.Add(this._User_ChangeButton);
			this._User_UserGroup.Location = new System.Drawing.Point(329, 3);
			this._User_UserGroup.Name = "_User_UserGroup";
			this._User_UserGroup.Size = new System.Drawing.Size(248, 46);
			this._User_UserGroup.TabIndex = 1;
			this._User_UserGroup.TabStop = false;
			this._User_UserGroup.Text = "User Account";
			this._User_UserLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._User_UserLabel.Location = new System.Drawing.Point(6, 22);
			this._User_UserLabel.Name = "_User_UserLabel";
			this._User_UserLabel.Size = new System.Drawing.Size(155, 18);
			this._User_UserLabel.TabIndex = 0;
			this._User_UserLabel.Text = "Current User";
			this._User_ChangeButton.Location = new System.Drawing.Point(167, 17);
			this._User_ChangeButton.Name = "_User_ChangeButton";
			this._User_ChangeButton.Size = new System.Drawing.Size(75, 23);
			this._User_ChangeButton.TabIndex = 1;
			this._User_ChangeButton.Text = "Change...";
			this._User_ChangeButton.Click += new System.EventHandler(this.OnClickChangeUser);
			this._User_GridGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._User_GridGroup.Controls.Add(this._User_GridCert);
			this._User_GridGroup.Location = new System.Drawing.Point(3, 55);
			this._User_GridGroup.Name = "_User_GridGroup";
			this._User_GridGroup.Size = new System.Drawing.Size(574, 232);
			this._User_GridGroup.TabIndex = 2;
			this._User_GridGroup.TabStop = false;
			this._User_GridGroup.Text = "Certificates";
			this._User_GridCert.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._User_GridCert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this._User_GridColumn1, this._User_GridColumn2, this._User_GridColumn3 });
			this._User_GridCert.Location = new System.Drawing.Point(6, 19);
			this._User_GridCert.Name = "_User_GridCert";
			this._User_GridCert.MultiSelect = false;
			this._User_GridCert.HideSelection = false;
			this._User_GridCert.FullRowSelect = true;
			this._User_GridCert.Size = new System.Drawing.Size(562, 207);
			this._User_GridCert.TabIndex = 0;
			this._User_GridCert.View = View.Details;
			this._User_GridCert.Click += new System.EventHandler(this.OnListItemChange);
			this._User_GridColumn1.Text = "Issued To";
			this._User_GridColumn1.Width = 204;
			this._User_GridColumn2.Text = "Issued By";
			this._User_GridColumn2.Width = 204;
			this._User_GridColumn3.Text = "Expiration Date";
			this._User_GridColumn3.Width = 150;
			this._User_StoreGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._User_StoreGroup.Controls.Add(this._User_Store);
			this._User_StoreGroup.Location = new System.Drawing.Point(3, 3);
			this._User_StoreGroup.Name = "_User_StoreGroup";
			this._User_StoreGroup.Size = new System.Drawing.Size(320, 46);
			this._User_StoreGroup.TabIndex = 0;
			this._User_StoreGroup.TabStop = false;
			this._User_StoreGroup.Text = "Store";
			this._User_Store.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._User_Store.Location = new System.Drawing.Point(6, 19);
			this._User_Store.Name = "_User_Store";
			this._User_Store.Size = new System.Drawing.Size(308, 21);
			this._User_Store.TabIndex = 0;
			this._User_Store.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreSelectionChange);
			//
			// PFX Tab
			//
			this._Page_PFX.Controls.Add(this._PFX_GridGroup);
			this._Page_PFX.Controls.Add(this._PFX_FileGroup);
			this._Page_PFX.Location = new System.Drawing.Point(4, 22);
			this._Page_PFX.Name = "_Page_PFX";
			this._Page_PFX.Size = new System.Drawing.Size(580, 290);
			this._Page_PFX.TabIndex = 2;
			this._Page_PFX.Text = "PFX Store";
			this._PFX_GridGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._PFX_GridGroup.Controls.Add(this._PFX_GridCert);
			this._PFX_GridGroup.Location = new System.Drawing.Point(3, 83);
			this._PFX_GridGroup.Name = "_PFX_GridGroup";
			this._PFX_GridGroup.Size = new System.Drawing.Size(574, 204);
			this._PFX_GridGroup.TabIndex = 1;
			this._PFX_GridGroup.TabStop = false;
			this._PFX_GridGroup.Text = "Certificates";
			this._PFX_GridCert.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._PFX_GridCert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this._PFX_GridColumn1, this._PFX_GridColumn2, this._PFX_GridColumn3 });
			this._PFX_GridCert.Location = new System.Drawing.Point(6, 19);
			this._PFX_GridCert.Name = "_PFX_GridCert";
			this._PFX_GridCert.MultiSelect = false;
			this._PFX_GridCert.HideSelection = false;
			this._PFX_GridCert.FullRowSelect = true;
			this._PFX_GridCert.Size = new System.Drawing.Size(562, 179);
			this._PFX_GridCert.TabIndex = 0;
			this._PFX_GridCert.View = View.Details;
			this._PFX_GridCert.Click += new System.EventHandler(this.OnListItemChange);
			this._PFX_GridColumn1.Text = "Issued To";
			this._PFX_GridColumn1.Width = 204;
			this._PFX_GridColumn2.Text = "Issued By";
			this._PFX_GridColumn2.Width = 204;
			this._PFX_GridColumn3.Text = "Expiration Date";
			this._PFX_GridColumn3.Width = 150;
			this._PFX_FileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._PFX_FileGroup.Controls.Add(this._PFX_KeyPasswordLabel);
			this._PFX_FileGroup.Controls.Add(this._PFX_File);
			this._PFX_FileGroup.Controls.Add(this._PFX_KeyPassword);
			this._PFX_FileGroup.Controls.Add(this._PFX_OpenButton);
			this._PFX_FileGroup.Controls.Add(this._PFX_FileLabel);
			this._PFX_FileGroup.Controls.Add(this._PFX_OpenButton2);
			this._PFX_FileGroup.Location = new System.Drawing.Point(3, 3);
			this._PFX_FileGroup.Name = "_PFX_FileGroup";
			this._PFX_FileGroup.Size = new System.Drawing.Size(574, 74);
			this._PFX_FileGroup.TabIndex = 0;
			this._PFX_FileGroup.TabStop = false;
			this._PFX_FileGroup.Text = "PFX File";
			this._PFX_KeyPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this._PFX_KeyPasswordLabel.Name = "_PFX_KeyPasswordLabel";
			this._PFX_KeyPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this._PFX_KeyPasswordLabel.TabIndex = 3;
			this._PFX_KeyPasswordLabel.Text = "Password (Optional):";
			this._PFX_File.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._PFX_File.Location = new System.Drawing.Point(132, 18);
			this._PFX_File.Name = "_PFX_File";
			this._PFX_File.Size = new System.Drawing.Size(355, 20);
			this._PFX_File.TabIndex = 1;
			this._PFX_KeyPassword.Location = new System.Drawing.Point(132, 47);
			this._PFX_KeyPassword.Name = "_PFX_KeyPassword";
			this._PFX_KeyPassword.PasswordChar = '*';
			this._PFX_KeyPassword.Size = new System.Drawing.Size(200, 20);
			this._PFX_KeyPassword.TabIndex = 4;
			this._PFX_OpenButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._PFX_OpenButton.Location = new System.Drawing.Point(493, 16);
			this._PFX_OpenButton.Name = "_PFX_OpenButton";
			this._PFX_OpenButton.Size = new System.Drawing.Size(75, 23);
			this._PFX_OpenButton.TabIndex = 2;
			this._PFX_OpenButton.Text = "Browse...";
			this._PFX_OpenButton.Click += new System.EventHandler(this.OnBrowse);
			this._PFX_FileLabel.Location = new System.Drawing.Point(6, 21);
			this._PFX_FileLabel.Name = "_PFX_FileLabel";
			this._PFX_FileLabel.Size = new System.Drawing.Size(120, 13);
			this._PFX_FileLabel.TabIndex = 0;
			this._PFX_FileLabel.Text = "PFX File Location:";
			this._PFX_OpenButton2.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._PFX_OpenButton2.Location = new System.Drawing.Point(493, 45);
			this._PFX_OpenButton2.Name = "_PFX_OpenButton2";
			this._PFX_OpenButton2.Size = new System.Drawing.Size(75, 23);
			this._PFX_OpenButton2.TabIndex = 5;
			this._PFX_OpenButton2.Text = "Open";
			this._PFX_OpenButton2.Click += new System.EventHandler(this.OnOpen);
			//
			// PEM Tab
			//
			this._Page_PEM.Controls.Add(this._PEM_FileGroup);
			this._Page_PEM.Controls.Add(this._PEM_KeyGroup);
			this._Page_PEM.Location = new System.Drawing.Point(4, 22);
			this._Page_PEM.Name = "_Page_PEM";
			this._Page_PEM.Size = new System.Drawing.Size(580, 290);
			this._Page_PEM.TabIndex = 3;
			this._Page_PEM.Text = "PEM";
			this._PEM_FileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._PEM_FileGroup.Controls.Add(this._PEM_KeyPasswordLabel);
			this._PEM_FileGroup.Controls.Add(this._PEM_KeyPassword);
			this._PEM_FileGroup.Controls.Add(this._PEM_FileLabel);
			this._PEM_FileGroup.Controls.Add(this._PEM_FileButton2);
			this._PEM_FileGroup.Controls.Add(this._PEM_File);
			this._PEM_FileGroup.Controls.Add(this._PEM_FileButton);
			this._PEM_FileGroup.Location = new System.Drawing.Point(3, 3);
			this._PEM_FileGroup.Name = "_PEM_FileGroup";
			this._PEM_FileGroup.Size = new System.Drawing.Size(574, 74);
			this._PEM_FileGroup.TabIndex = 0;
			this._PEM_FileGroup.TabStop = false;
			this._PEM_FileGroup.Text = "PEM File";
			this._PEM_KeyPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this._PEM_KeyPasswordLabel.Name = "_PEM_KeyPasswordLabel";
			this._PEM_KeyPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this._PEM_KeyPasswordLabel.TabIndex = 3;
			this._PEM_KeyPasswordLabel.Text = "Password (Optional):";
			this._PEM_KeyPassword.Location = new System.Drawing.Point(132, 47);
			this._PEM_KeyPassword.Name = "_PEM_KeyPassword";
			this._PEM_KeyPassword.PasswordChar = '*';
			this._PEM_KeyPassword.Size = new System.Drawing.Size(200, 20);
			this._PEM_KeyPassword.TabIndex = 4;
			this._PEM_FileLabel.Location = new System.Drawing.Point(6, 21);
			this._PEM_FileLabel.Name = "_PEM_FileLabel";
			this._PEM_FileLabel.Size = new System.Drawing.Size(120, 13);
			this._PEM_FileLabel.TabIndex = 0;
			this._PEM_FileLabel.Text = "PEM File Location:";
			this._PEM_FileButton2.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._PEM_FileButton2.Location = new System.Drawing.Point(493, 45);
			this._PEM_FileButton2.Name = "bPEMOpen";
			this._PEM_FileButton2.Size = new System.Drawing.Size(75, 23);
			this._PEM_FileButton2.TabIndex = 5;
			this._PEM_FileButton2.Text = "Open";
			this._PEM_FileButton2.Click += new System.EventHandler(this.OnOpen);
			this._PEM_File.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._PEM_File.Location = new System.Drawing.Point(132, 18);
			this._PEM_File.Name = "_PEM_File";
			this._PEM_File.Size = new System.Drawing.Size(355, 20);
			this._PEM_File.TabIndex = 1;
			this._PEM_FileButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._PEM_FileButton.Location = new System.Drawing.Point(493, 16);
			this._PEM_FileButton.Name = "bPEMBrowse";
			this._PEM_FileButton.Size = new System.Drawing.Size(75, 23);
			this._PEM_FileButton.TabIndex = 2;
			this._PEM_FileButton.Text = "Browse...";
			this._PEM_FileButton.Click += new System.EventHandler(this.OnBrowse);
			this._PEM_KeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._PEM_KeyGroup.Controls.Add(this._PEM_KeyEditor);
			this._PEM_KeyGroup.Location = new System.Drawing.Point(3, 83);
			this._PEM_KeyGroup.Name = "_PEM_KeyGroup";
			this._PEM_KeyGroup.Size = new System.Drawing.Size(574, 204);
			this._PEM_KeyGroup.TabIndex = 1;
			this._PEM_KeyGroup.TabStop = false;
			this._PEM_KeyGroup.Text = "PEM-Encoded Key";
			this._PEM_KeyEditor.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._PEM_KeyEditor.Font = new System.Drawing.Font("Courier New", 8.25F);
			this._PEM_KeyEditor.Location = new System.Drawing.Point(6, 19);
			this._PEM_KeyEditor.Multiline = true;
			this._PEM_KeyEditor.Name = "_PEM_KeyEditor";
			this._PEM_KeyEditor.ScrollBars = ScrollBars.Both;
			this._PEM_KeyEditor.Size = new System.Drawing.Size(562, 179);
			this._PEM_KeyEditor.TabIndex = 0;
			//
			// Public Key Tab
			//
			this._Page_PublicKey.Controls.Add(this._PublicKey_KeyGroup);
			this._Page_PublicKey.Controls.Add(this._PublicKey_FileGroup);
			this._Page_PublicKey.Location = new System.Drawing.Point(4, 22);
			this._Page_PublicKey.Name = "_Page_PublicKey";
			this._Page_PublicKey.Size = new System.Drawing.Size(580, 290);
			this._Page_PublicKey.TabIndex = 4;
			this._Page_PublicKey.Text = "Public Key / Certificate";
			this._PublicKey_KeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._PublicKey_KeyGroup.Controls.Add(this._PublicKey_KeyEditor);
			this._PublicKey_KeyGroup.Location = new System.Drawing.Point(3, 55);
			this._PublicKey_KeyGroup.Name = "_PublicKey_KeyGroup";
			this._PublicKey_KeyGroup.Size = new System.Drawing.Size(574, 232);
			this._PublicKey_KeyGroup.TabIndex = 1;
			this._PublicKey_KeyGroup.TabStop = false;
			this._PublicKey_KeyGroup.Text = "Public Key Data";
			this._PublicKey_KeyEditor.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._PublicKey_KeyEditor.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._PublicKey_KeyEditor.Location = new System.Drawing.Point(6, 19);
			this._PublicKey_KeyEditor.Multiline = true;
			this._PublicKey_KeyEditor.Name = "_PublicKey_KeyEditor";
			this._PublicKey_KeyEditor.ScrollBars = ScrollBars.Both;
			this._PublicKey_KeyEditor.Size = new System.Drawing.Size(562, 207);
			this._PublicKey_KeyEditor.TabIndex = 0;
			this._PublicKey_KeyEditor.ModifiedChanged += new System.EventHandler(this.OnPublicKeyChange);
			this._PublicKey_FileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._PublicKey_FileGroup.Controls.Add(this._PublicKey_Open);
			this._PublicKey_FileGroup.Controls.Add(this._PublicKey_File);
			this._PublicKey_FileGroup.Controls.Add(this._PublicKey_FileButton);
			this._PublicKey_FileGroup.Location = new System.Drawing.Point(3, 3);
			this._PublicKey_FileGroup.Name = "_PublicKey_FileGroup";
			this._PublicKey_FileGroup.Size = new System.Drawing.Size(574, 46);
			this._PublicKey_FileGroup.TabIndex = 0;
			this._PublicKey_FileGroup.TabStop = false;
			this._PublicKey_FileGroup.Text = "Public Key";
			this._PublicKey_Open.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._PublicKey_Open.Location = new System.Drawing.Point(493, 17);
			this._PublicKey_Open.Name = "_PublicKey_Open";
			this._PublicKey_Open.Size = new System.Drawing.Size(75, 23);
			this._PublicKey_Open.TabIndex = 2;
			this._PublicKey_Open.Text = "Open";
			this._PublicKey_Open.Click += new System.EventHandler(this.OnOpen);
			this._PublicKey_File.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._PublicKey_File.Location = new System.Drawing.Point(6, 19);
			this._PublicKey_File.Name = "_PublicKey_File";
			this._PublicKey_File.Size = new System.Drawing.Size(400, 20);
			this._PublicKey_File.TabIndex = 0;
			this._PublicKey_FileButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._PublicKey_FileButton.Location = new System.Drawing.Point(412, 17);
			this._PublicKey_FileButton.Name = "_PublicKey_FileButton";
			this._PublicKey_FileButton.Size = new System.Drawing.Size(75, 23);
			this._PublicKey_FileButton.TabIndex = 1;
			this._PublicKey_FileButton.Text = "Browse...";
			this._PublicKey_FileButton.Click += new System.EventHandler(this.OnBrowse);
			this._SSHPublicKey_FileButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._SSHPublicKey_FileButton.Location = new System.Drawing.Point(412, 17);
			this._SSHPublicKey_FileButton.Name = "_SSHPublicKey_FileButton";
			this._SSHPublicKey_FileButton.Size = new System.Drawing.Size(75, 23);
			this._SSHPublicKey_FileButton.TabIndex = 1;
			this._SSHPublicKey_FileButton.Text = "Browse...";
			this._SSHPublicKey_FileButton.Click += new System.EventHandler(this.OnBrowse);
			//
			// SSH Public Key Tab
			//
			this._Page_SSHPublicKey.Controls.Add(this._SSHPublicKey_FileGroup);
			this._Page_SSHPublicKey.Controls.Add(this._SSHPublicKey_KeyGroup);
			this._Page_SSHPublicKey.Location = new System.Drawing.Point(4, 22);
			this._Page_SSHPublicKey.Name = "_Page_SSHPublicKey";
			this._Page_SSHPublicKey.Size = new System.Drawing.Size(580, 290);
			this._Page_SSHPublicKey.TabIndex = 5;
			this._Page_SSHPublicKey.Text = "SSH Public Key";
			this._SSHPublicKey_KeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._SSHPublicKey_KeyGroup.Controls.Add(this._SSHPublicKey_KeyEditor);
			this._SSHPublicKey_KeyGroup.Location = new System.Drawing.Point(3, 55);
			this._SSHPublicKey_KeyGroup.Name = "_SSHPublicKey_KeyGroup";
			this._SSHPublicKey_KeyGroup.Size = new System.Drawing.Size(574, 232);
			this._SSHPublicKey_KeyGroup.TabIndex = 1;
			this._SSHPublicKey_KeyGroup.TabStop = false;
			this._SSHPublicKey_KeyGroup.Text = "SSH Public Key Data";
			this._SSHPublicKey_KeyEditor.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._SSHPublicKey_KeyEditor.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._SSHPublicKey_KeyEditor.Location = new System.Drawing.Point(6, 19);
			this._SSHPublicKey_KeyEditor.Multiline = true;
			this._SSHPublicKey_KeyEditor.Name = "_SSHPublicKey_KeyEditor";
			this._SSHPublicKey_KeyEditor.ScrollBars = ScrollBars.Both;
			this._SSHPublicKey_KeyEditor.Size = new System.Drawing.Size(562, 207);
			this._SSHPublicKey_KeyEditor.TabIndex = 0;
			this._SSHPublicKey_KeyEditor.ModifiedChanged += new System.EventHandler(this.OnSSHPublicKeyChange);
			this._SSHPublicKey_FileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._SSHPublicKey_FileGroup.Controls.Add(this._SSHPublicKey_Open);
			this._SSHPublicKey_FileGroup.Controls.Add(this._SSHPublicKey_File);
			this._SSHPublicKey_FileGroup.Controls.Add(this._SSHPublicKey_FileButton);
			this._SSHPublicKey_FileGroup.Location = new System.Drawing.Point(3, 3);
			this._SSHPublicKey_FileGroup.Name = "_SSHPublicKey_FileGroup";
			this._SSHPublicKey_FileGroup.Size = new System.Drawing.Size(574, 46);
			this._SSHPublicKey_FileGroup.TabIndex = 0;
			this._SSHPublicKey_FileGroup.TabStop = false;
			this._SSHPublicKey_FileGroup.Text = "SSH Public Key";
			this._SSHPublicKey_Open.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this._SSHPublicKey_Open.Location = new System.Drawing.Point(493, 17);
			this._SSHPublicKey_Open.Name = "_SSHPublicKey_Open";
			this._SSHPublicKey_Open.Size = new System.Drawing.Size(75, 23);
			this._SSHPublicKey_Open.TabIndex = 2;
			this._SSHPublicKey_Open.Text = "Open";
			this._SSHPublicKey_Open.Click += new System.EventHandler(this.OnOpen);
			this._SSHPublicKey_File.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this._SSHPublicKey_File.Location = new System.Drawing.Point(6, 19);
			this._SSHPublicKey_File.Name = "_SSHPublicKey_File";
			this._SSHPublicKey_File.Size = new System.Drawing.Size(400, 20);
			this._SSHPublicKey_File.TabIndex = 0;
			this.AcceptButton = bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = bCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this._Tab);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCreateCert);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this._Tab.ResumeLayout(false);
			this._Page_User.ResumeLayout(false);
			this._User_UserGroup.ResumeLayout(false);
			this._User_GridGroup.ResumeLayout(false);
			this._User_StoreGroup.ResumeLayout(false);
			this._Page_System.ResumeLayout(false);
			this._Sys_GridGroup.ResumeLayout(false);
			this._Sys_StoreGroup.ResumeLayout(false);
			this._Page_PFX.ResumeLayout(false);
			this._PFX_GridGroup.ResumeLayout(false);
			this._PFX_FileGroup.ResumeLayout(false);
			this._PFX_FileGroup.PerformLayout();
			this._Page_PEM.ResumeLayout(false);
			this._PEM_FileGroup.ResumeLayout(false);
			this._PEM_FileGroup.PerformLayout();
			this._PEM_KeyGroup.ResumeLayout(false);
			this._PEM_KeyGroup.PerformLayout();
			this._Page_PublicKey.ResumeLayout(false);
			this._PublicKey_KeyGroup.ResumeLayout(false);
			this._PublicKey_KeyGroup.PerformLayout();
			this._PublicKey_FileGroup.ResumeLayout(false);
			this._PublicKey_FileGroup.PerformLayout();
			this._Page_SSHPublicKey.ResumeLayout(false);
			this._SSHPublicKey_KeyGroup.ResumeLayout(false);
			this._SSHPublicKey_KeyGroup.PerformLayout();
			this._SSHPublicKey_FileGroup.ResumeLayout(false);
			this._SSHPublicKey_FileGroup.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private void OnClear(object sender, System.EventArgs e)
		{
			this._Sys_GridCert.SelectedItems.Clear();
			this._User_GridCert.SelectedItems.Clear();
			this._PFX_GridCert.SelectedItems.Clear();
			this._certHolder = null;
			this.bClear.Enabled = false;
		}

		private void OnSelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.bOK.Enabled = false;
			this.bCreateCert.Visible = false;

			if (this._Tab.SelectedTab == this._Page_System)
			{
				this.bCreateCert.Visible = true;
				this.PopulateStores(1, this._Sys_Store);
			}
			else if (this._Tab.SelectedTab == this._Page_User)
			{
				this.PopulateUser();
			}
		}

		void ICertificateListener.OnCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo)
		{
		}

		void ICertificateListener.OnCertList(byte[] certificateRaw, string subject, string issuer, string serialNumber, bool hasPrivateKey)
		{
			if (_privateKeySelector == false || hasPrivateKey == true)
			{
				this._certificates.Add(new CertificateEntry(this._privateKlientSocket.GetCertStoreType(), this._privateKlientSocket.GetCertStore(), this._privateKlientSocket.GetCertStorePassword(), subject));
			}
		}

		void ICertificateListener.OnKeyList(string keyContainer, int keyType, string algorithmId, int keyLength)
		{
		}

		void ICertificateListener.OnError(int errorCode, string description)
		{
		}

		void ICertificateListener.OnStoreList(string certStore)
		{
			this._stores.Add(certStore);
		}

		//Access to the certholder/setter for the certholder.
		protected CertificateEntry SelectedEntry
		{
			get
			{
				CertificateEntry _certHolderReturn = _certHolder;
				return _certHolderReturn;
			}
			set
			{
				try
				{
					if (value != null)
					{
						switch (value.GetStoreType())
						{
							case 0:
								this._Tab.SelectedTab = this._Page_User;
								break;
							case 1:
								this._Tab.SelectedTab = this._Page_System;
								break;
							case 2:
								this._Tab.SelectedTab = this._Page_PFX;
								break;
							case 6:
								this._Tab.SelectedTab = this._Page_PEM;
								break;
							case 8:
							case 9:
								this._Tab.SelectedTab = this._Page_PublicKey;
								break;
							case 10:
								this._Tab.SelectedTab = this._Page_SSHPublicKey;
								break;
						}
					}
					else
					{
						this._Tab.SelectedTab = this._Page_System;
					}

					this.OnSelectedIndexChanged(null, null);

					if (value != null)
					{
						switch (value.GetStoreType())
						{
							case 0:
								this._User_Store.SelectedItem = AddressHelper.BytesToString(value.GetStore());
								this.SelectListItem(_User_GridCert, value);
								break;
							case 1:
								this._Sys_Store.SelectedItem = AddressHelper.BytesToString(value.GetStore());
								this.SelectListItem(_Sys_GridCert, value);
								break;
							case 2:
								this._PFX_File.Text = AddressHelper.BytesToString(value.GetStore());
								this._PFX_KeyPassword.Text = value.GetStorePassword();
								this.UpdateCertificateStore(2, this._PFX_File.Text, this._PFX_KeyPassword.Text);
								this.PopulateListView(this._PFX_GridCert);
								this.SelectListItem(this._PFX_GridCert, value);
								break;
							case 6:
								this.PopulatePEMGrid(value);
								break;
							case 8:
							case 9:
								this.PopulatePublicKey(value);
								break;
							case 10:
								this.PopulateSSHPublicKey(value);
								break;
						}
					}
				}
				catch (System.Exception ee)
				{
					System.Windows.Forms.MessageBox.Show(this, ee.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		//Function for retrieving the current user
		private void PopulateUser()
		{
			string domain = System.Environment.UserDomainName;
			string userName = System.Environment.UserName;
			if (domain.Length > 0)
			{
				this._User_UserLabel.Text = domain + "\\" + userName;
			}
			else
			{
				this._User_UserLabel.Text = userName;
			}

			this.PopulateStores(0, this._User_Store);
		}

		//Populate a stores combolist
		private void PopulateStores(int operation, System.Windows.Forms.ComboBox storeCombo)
		{
			this._stores.Clear();
			storeCombo.Items.Clear();
			this._privateKlientSocket.SetCertStoreType(operation);
			switch (operation)
			{
				case 0: /* user */
					this._privateKlientSocket.ListStores();
					break;
				case 1: /* machine */
					this._privateKlientSocket.ListMachineStores();
					break;
			}
			foreach (string cs in this._stores)
			{
				storeCombo.Items.Add(cs);
			}

			if (storeCombo.Items.Count > 0)
			{
				storeCombo.SelectedIndex = 0;
			}

			this._stores.Clear();
		}

		private void UpdateCertificateStore(int operation, string filename, string password)
		{
			this._privateKlientSocket.SetCertStoreType(operation);
			this._privateKlientSocket.SetCertStorePassword(password);
			this._privateKlientSocket.SetCertStore(AddressHelper.StringToBytes(filename));
		}

		//onchange function for the sys and user stores
		private void OnStoreSelectionChange(object sender, System.EventArgs e)
		{
			this.UpdateCertificateStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			this.PopulateListView(this._Sys_GridCert);
		}

		private void OnUserStoreSelectionChange(object sender, System.EventArgs e)
		{
			this.UpdateCertificateStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			this.PopulateListView(this._User_GridCert);
		}

		//Function for populating sys store and user store certs
		private void PopulateListView(System.Windows.Forms.ListView certificateGrid)
		{
			certificateGrid.Items.Clear();
			certificateGrid.Focus();
			this._certificates.Clear();

			this._privateKlientSocket.ListStoreCertificates();
			foreach (CertificateEntry cert in this._certificates)
			{
				System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
				item.Text = cert.GetSubject();
				item.SubItems.Add(cert.GetIssuer());
				item.SubItems.Add(TimeFormat(cert.GetExpirationDate()));
				item.Tag = cert;

				certificateGrid.Items.Add(item);
			}
			this._certificates.Clear();

			if (certificateGrid.Items.Count > 0)
			{
				this.SelectListItem(certificateGrid, (CertificateEntry)certificateGrid.Items[0].Tag);
			}
		}

		//On the selection of an item from a list
		private void OnListItemChange(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView l = sender as System.Windows.Forms.ListView;
			if (l != null && l.SelectedItems.Count > 0)
			{
				this._certHolder = (CertificateEntry)l.SelectedItems[0].Tag;
				this._privateKlientSocket.SetCertificate(this._certHolder);
				this.bClear.Enabled = this.bOK.Enabled = true;
			}
		}

		//Since we can't just directly set .Selected
		private void SelectListItem(System.Windows.Forms.ListView listView, CertificateEntry itemToSelect)
		{
			listView.SelectedItems.Clear();
			listView.Focus();
			foreach (System.Windows.Forms.ListViewItem item in listView.Items)
			{
				CertificateEntry holder = (CertificateEntry)item.Tag;
				if (AddressHelper.SameText(itemToSelect.GetSubject(), holder.GetSubject()))
				{
					item.Selected = true;
					item.Focused = true;
					this._certHolder = holder;
					this.bClear.Enabled = this.bOK.Enabled = true;
				}
			}
		}

		private void OnBrowse(object sender, System.EventArgs e)
		{
			if (sender == this._PFX_OpenButton)
			{
				this.OnBrowseAction(this._PFX_File, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == this._PublicKey_FileButton)
			{
				this.OnBrowseAction(this._PublicKey_File, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == this._SSHPublicKey_FileButton)
			{
				this.OnBrowseAction(this._SSHPublicKey_File, "SSH Public Key Files (*)|*");
			}
			else if (this._privateKeySelector == true)
			{
				this.OnBrowseAction(this._PEM_File, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				this.OnBrowseAction(this._PEM_File, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		//onclick function for opening dialog.  puts the chosen file name in the edit box
		private void OnBrowseAction(System.Windows.Forms.TextBox editBox, string fileType)
		{
			this._FileDialog.Filter = fileType + "|All Files (*.*)|*.*";
			if (this._FileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				editBox.Text = this._FileDialog.FileName;
			}
		}

		private void PopulatePEMGrid(CertificateEntry _CertHolder)
		{
			this._PEM_File.Text = AddressHelper.BytesToString(_CertHolder.GetStore());
			this._PEM_KeyPassword.Text = _CertHolder.GetStorePassword();
			string certEncoding = _CertHolder.GetPrivateKey();
			this._PEM_KeyEditor.Text = _CertHolder.GetPrivateKey();
			string certkeyEncoding = AddressHelper.BytesToString(_CertHolder.GetEncoded());
			if (certkeyEncoding.Length > 0)
			{
				this._PEM_KeyEditor.Text += "\r\n" + certkeyEncoding;
			}
			this._certHolder = _CertHolder;
			this.bClear.Enabled = this.bOK.Enabled = true;
		}

		private void OnPublicKeyChange(object sender, System.EventArgs e)
		{
			if (this._PublicKey_KeyEditor.Modified)
			{
				try
				{
					string key = this._PublicKey_KeyEditor.Text;
					if (key.Length == 0)
					{
						this.PopulatePublicKey(null);
					}
					else
					{
						this.PopulatePublicKey(new CertificateEntry(AddressHelper.StringToBytes(key)));
					}
				}
				catch (System.Exception ee)
				{
					System.Windows.Forms.MessageBox.Show(this, ee.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this._PublicKey_KeyEditor.Modified = false;
				}
			}
		}

		private void PopulatePublicKey(CertificateEntry _CertHolder)
		{
			if (_CertHolder != null)
			{
				if (_CertHolder.GetStoreType() == 8)
				{
					this._PublicKey_File.Text = AddressHelper.BytesToString(_CertHolder.GetStore());
					this._PublicKey_KeyEditor.Text = AddressHelper.BytesToString(_CertHolder.GetEncoded());
				}
				else
				{
					this._PublicKey_File.Text = "";
					this._PublicKey_KeyEditor.Text = AddressHelper.BytesToString(_CertHolder.GetStore());
				}
				this.bClear.Enabled = this.bOK.Enabled = true;
			}
			else
			{
				this.bClear.Enabled = this.bOK.Enabled = false;
			}
			this._PublicKey_KeyEditor.Modified = false;
			this._certHolder = _CertHolder;
		}

		private void OnSSHPublicKeyChange(object sender, System.EventArgs e)
		{
			if (this._SSHPublicKey_KeyEditor.Modified)
			{
				try
				{
					string key = this._SSHPublicKey_KeyEditor.Text;
					if (key.Length == 0)
					{
						this.PopulateSSHPublicKey(null);
					}
					else
					{
						this.PopulateSSHPublicKey(new CertificateEntry(10, AddressHelper.StringToBytes(key), "", "*"));
					}
				}
				catch (System.Exception ee)
				{
					System.Windows.Forms.MessageBox.Show(this, ee.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this._SSHPublicKey_KeyEditor.Modified = false;
				}
			}
		}

		private void PopulateSSHPublicKey(CertificateEntry _CertHolder)
		{
			if (_CertHolder != null)
			{
				this._SSHPublicKey_KeyEditor.Text = AddressHelper.BytesToString(_CertHolder.GetEncoded());
				this.bClear.Enabled = this.bOK.Enabled = true;
			}
			else
			{
				this.bClear.Enabled = this.bOK.Enabled = false;
			}
			this._SSHPublicKey_KeyEditor.Modified = false;
			this._certHolder = _CertHolder;
		}

		private void OnOpen(object sender, System.EventArgs e)
		{
			try
			{
				if (sender == this._PFX_OpenButton2)
				{
					this.UpdateCertificateStore(2, this._PFX_File.Text, this._PFX_KeyPassword.Text);
					this.PopulateListView(this._PFX_GridCert);
				}
				else if (sender == this._PEM_FileButton2)
				{
					this.PopulatePEMGrid(new CertificateEntry(6, this._PEM_File.Text, this._PEM_KeyPassword.Text, "*"));
				}
				else if (sender == this._PublicKey_Open)
				{
					this.PopulatePublicKey(new CertificateEntry(this._PublicKey_File.Text));
				}
				else if (sender == this._SSHPublicKey_Open)
				{
					this.PopulateSSHPublicKey(new CertificateEntry(10, this._SSHPublicKey_File.Text, "", "*"));
				}
			}
			catch (System.Exception ee)
			{
				System.Windows.Forms.MessageBox.Show(this, ee.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void OnClickChangeUser(object sender, System.EventArgs e)
		{
			try
			{
				UserSelectionForm userForm = new UserSelectionForm();
				if (userForm.ShowDialog(this) == DialogResult.OK)
				{
					this._userInfo.SetUser(userForm.GetUserName(), userForm.GetPassword());
					this.PopulateUser();
				}
			}
			catch (System.Exception ee)
			{
				System.Windows.Forms.MessageBox.Show(this, ee.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void OnCreateCertificate(object sender, System.EventArgs e)
		{
			// Verify OS support
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				CertificateManager cspims = new CertificateManager(null, new object());
				cspims.Config("UsePlatformSecurityAPI=false");
				cspims.SetCertificate(new CertificateEntry());
				cspims.GetCertificate().SetExtendedKeyUsage("1.3.6.1.5.5.7.3.1");
				cspims.SetCertStoreType(1);
				cspims.SetCertStore(AddressHelper.EncodeStoreName((string)this._Sys_Store.SelectedItem));
				cspims.SetValidityDays(1825);
				cspims.SetSignatureAlgorithm("sha256");
				cspims.CreateCertificate("CN=ExampleServer", new System.Random().Next(System.Int32.MaxValue));
				cspims.Config("UsePlatformSecurityAPI=true");
				this.PopulateListView(_Sys_GridCert);
				if (_Sys_GridCert.Items.Count > 0)
				{
					this.SelectListItem(_Sys_GridCert, cspims.GetCertificate());
				}
				}
				catch (System.Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		private static IFormatProvider Provider = System.Globalization.CultureInfo.InvariantCulture;
	}
}
