/*
 * A Windows Forms dialog for picking a certificate, public key, SSH public key or private key.
 * Sources are the machine and user stores, PFX and PEM files, certificate files or pasted key
 * text. The constructor's selectionMode decides which tabs stay. A tab change runs
 * rtab_OnSelectedIndexChanged, which fills a store combo through init_store, and a combo change
 * reloads its list view through load_cert_store and update_cert_list. The CertificateBuilder in
 * usePlatform answers through the ICertificateObserver callbacks, which append to the shared
 * buffer (store names) and list (certificate entries) fields; each is read right after the
 * enumerating call returns. The chosen entry lives in the enumerator field and is exposed through
 * CurrentEntry.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Management;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace Interop
{
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateObserver
	{
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreate;
		private System.Windows.Forms.TabControl rtab;
		private System.Windows.Forms.TabPage tpSystem;
		private System.Windows.Forms.TabPage tpUser;
		private System.Windows.Forms.TabPage tpPFX;
		private System.Windows.Forms.TabPage tpPEM;
		private System.Windows.Forms.TabPage tpPubKeyCert;
		private System.Windows.Forms.TabPage tpSSH;
		private System.Windows.Forms.GroupBox gSysStore;
		private System.Windows.Forms.GroupBox gSysCertificates;
		private System.Windows.Forms.ComboBox cSysLocation;
		private System.Windows.Forms.ListView ulSysSlots;
		private System.Windows.Forms.ColumnHeader usArcColumn;
		private System.Windows.Forms.ColumnHeader usAlkColumn;
		private System.Windows.Forms.ColumnHeader usExpColumn;
		private System.Windows.Forms.GroupBox gUserCertificates;
		private System.Windows.Forms.ListView ulUserSlots;
		private System.Windows.Forms.ColumnHeader ulArcColumn;
		private System.Windows.Forms.ColumnHeader ulAlkColumn;
		private System.Windows.Forms.ColumnHeader ulExpColumn;
		private System.Windows.Forms.GroupBox gUserStore;
		private System.Windows.Forms.ComboBox cUserLocation;
		private System.Windows.Forms.GroupBox gUserAccount;
		private System.Windows.Forms.GroupBox gPfxCertificates;
		private System.Windows.Forms.ListView ulPfxSlots;
		private System.Windows.Forms.ColumnHeader ppArcColumn;
		private System.Windows.Forms.ColumnHeader ppAlkColumn;
		private System.Windows.Forms.ColumnHeader ppExpColumn;
		private System.Windows.Forms.GroupBox gPfxFile;
		private System.Windows.Forms.Button bPfxFileBrowse;
		private System.Windows.Forms.GroupBox gPemKey;
		private System.Windows.Forms.TextBox tPemKey;
		private System.Windows.Forms.TextBox tPfxConnFile;
		private System.Windows.Forms.Button bPfxFileOpen;
		private System.Windows.Forms.GroupBox gPublicKeyPreview;
		private System.Windows.Forms.TextBox tPublicKey;
		private System.Windows.Forms.GroupBox gPublicKey;
		private System.Windows.Forms.Button bPublicKeyOpen;
		private System.Windows.Forms.Button bPublicKeyBrowse;
		private System.Windows.Forms.TextBox tPublicKeyLocation;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label lCurUser;
		private System.Windows.Forms.Button bChangeUser;
		private System.Windows.Forms.Label lPfxPasswordPrompt;
		private System.Windows.Forms.TextBox tPfxConnString;
		private System.Windows.Forms.Label lPfxLocationPrompt;
		private System.Windows.Forms.GroupBox gPemCertificate;
		private System.Windows.Forms.Label lPemPasswordPrompt;
		private System.Windows.Forms.TextBox tPemPassword;
		private System.Windows.Forms.Label lPemLocationPrompt;
		private System.Windows.Forms.Button bPemOpen;
		private System.Windows.Forms.TextBox tPemLocation;
		private System.Windows.Forms.Button bPemBrowse;
		private System.Windows.Forms.GroupBox gSshPublicKeyPreview;
		private System.Windows.Forms.TextBox tSshPublicKey;
		private System.Windows.Forms.GroupBox gSshPublicKey;
		private System.Windows.Forms.Button bSshPublicKeyOpen;
		private System.Windows.Forms.Button bSshPublicKeyBrowse;
		private System.Windows.Forms.TextBox tSshPublicKeyLocation;

		/// <summary>
		/// Mode 1 is the only value that leaves privateKeySelect false, so the parameterless form
		/// selects public keys and certificates with all tabs kept.
		/// </summary>
		public CertificateSelectorForm() : this( 1 )
		{
		}

		// Store types
		private const int StoreTypeUser = 0;
		/// <summary>
		/// These codes are passed to usePlatform.set_type and compared with
		/// CertificateEntry.get_type() in CurrentEntry, so they must agree with the values those
		/// classes use.
		/// </summary>
		private const int StoreTypeMachine = 1;
		private const int StoreTypePfxFile = 2;
		private const int StoreTypePemKey = 6;
		private const int StoreTypePublicKeyFile = 8;
		private const int StoreTypePublicKeyBlob = 9;
		private const int StoreTypeSshPublicKey = 10;

		// Instance variables
		private CertificateEntry enumerator = null;
		/// <summary>
		/// Created in the constructor with this form as observer; load_cert_store changes its type,
		/// store and password, and On_cert_enum reads them back into every new entry.
		/// </summary>
		private CertificateBuilder usePlatform = null;
		/// <summary>
		/// Receives the credentials picked in the user picker dialog.
		/// </summary>
		private UserAccountStore wrapper = null;
		/// <summary>
		/// Filled by On_cert_enum during update_cert_list; cleared before and after each
		/// enumeration, so it holds entries only while a list view is being built.
		/// </summary>
		private System.Collections.ArrayList list = new System.Collections.ArrayList();
		/// <summary>
		/// Filled by On_enum_store during init_store, and cleared before and after, like list.
		/// </summary>
		private System.Collections.ArrayList buffer = new System.Collections.ArrayList();
		/// <summary>
		/// True for every selectionMode except 1; On_cert_enum then drops certificates without a
		/// private key, and the PEM browse filter offers private key files.
		/// </summary>
		private bool privateKeySelect = false;

		/// <summary>
		/// Parses invariant-culture text such as "05-Mar-2030 14:00:00" and returns the current
		/// culture's short date, e.g. "3/5/2030" under US English; any other layout throws, which
		/// stops update_cert_list partway through.
		/// </summary>
		private static string fmtDateValue( string v )
		{
			string dt = System.DateTime.ParseExact( v, "dd-MMM-yyyy HH:mm:ss", _format ).ToShortDateString();
			return dt;
		}

		/// <summary>
		/// InitializeComponent must run before tabs are removed, and usePlatform must exist before
		/// the final refresh, because init_store calls it. Mode 3 leaves only the System Store tab.
		/// </summary>
		public CertificateSelectorForm( int selectionMode )
		{
			// Set private key selection flag
			privateKeySelect = !( selectionMode == 1 );
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Create a new platform services (certificate access)
			usePlatform = new CertificateBuilder( this, this );
			wrapper = new UserAccountStore();

			// Private key selector?
			if( privateKeySelect ) 
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				// Remove irrelevent pages from form
				rtab.TabPages.Remove( tpPubKeyCert );
				rtab.TabPages.Remove( tpSSH );
				// Only the System Store tab remains, so only machine-store certificates can be
				// chosen in this mode.
				if( selectionMode == 3 )
				{
					rtab.TabPages.Remove( tpPEM );
					rtab.TabPages.Remove( tpPFX );
					rtab.TabPages.Remove( tpUser );
				}

				// Set initial page
				rtab.SelectedTab = tpSystem;
			}
			else
				rtab.SelectedTab = tpUser;

			// Update state
			rtab_OnSelectedIndexChanged( null, null );
		}
		
		/*
		 *	Function:	InitializeComponent
		 *	Purpose:	To initialize the form's components.
		 *	Parameters:	None.
		 *	Returns:	Nothing.
		 */
		private void InitializeComponent()
		{
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bCreate = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.rtab = new System.Windows.Forms.TabControl();
			this.tpUser = new System.Windows.Forms.TabPage();
			this.gUserAccount = new System.Windows.Forms.GroupBox();
			this.lCurUser = new System.Windows.Forms.Label();
			this.bChangeUser = new System.Windows.Forms.Button();
			this.gUserCertificates = new System.Windows.Forms.GroupBox();
			this.ulUserSlots = new System.Windows.Forms.ListView();
			this.ulArcColumn = new System.Windows.Forms.ColumnHeader();
			this.ulAlkColumn = new System.Windows.Forms.ColumnHeader();
			this.ulExpColumn = new System.Windows.Forms.ColumnHeader();
			this.gUserStore = new System.Windows.Forms.GroupBox();
			this.cUserLocation = new System.Windows.Forms.ComboBox();
			this.tpSystem = new System.Windows.Forms.TabPage();
			this.gSysCertificates = new System.Windows.Forms.GroupBox();
			this.ulSysSlots = new System.Windows.Forms.ListView();
			this.usArcColumn = new System.Windows.Forms.ColumnHeader();
			this.usAlkColumn = new System.Windows.Forms.ColumnHeader();
			this.usExpColumn = new System.Windows.Forms.ColumnHeader();
			this.gSysStore = new System.Windows.Forms.GroupBox();
			this.cSysLocation = new System.Windows.Forms.ComboBox();
			this.tpPFX = new System.Windows.Forms.TabPage();
			this.gPfxCertificates = new System.Windows.Forms.GroupBox();
			this.ulPfxSlots = new System.Windows.Forms.ListView();
			this.ppArcColumn = new System.Windows.Forms.ColumnHeader();
			this.ppAlkColumn = new System.Windows.Forms.ColumnHeader();
			this.ppExpColumn = new System.Windows.Forms.ColumnHeader();
			this.gPfxFile = new System.Windows.Forms.GroupBox();
			this.lPfxPasswordPrompt = new System.Windows.Forms.Label();
			this.tPfxConnFile = new System.Windows.Forms.TextBox();
			this.tPfxConnString = new System.Windows.Forms.TextBox();
			this.bPfxFileOpen = new System.Windows.Forms.Button();
			this.lPfxLocationPrompt = new System.Windows.Forms.Label();
			this.bPfxFileBrowse = new System.Windows.Forms.Button();
			this.tpPEM = new System.Windows.Forms.TabPage();
			this.gPemCertificate = new System.Windows.Forms.GroupBox();
			this.lPemPasswordPrompt = new System.Windows.Forms.Label();
			this.tPemPassword = new System.Windows.Forms.TextBox();
			this.lPemLocationPrompt = new System.Windows.Forms.Label();
			this.bPemOpen = new System.Windows.Forms.Button();
			this.tPemLocation = new System.Windows.Forms.TextBox();
			this.bPemBrowse = new System.Windows.Forms.Button();
			this.gPemKey = new System.Windows.Forms.GroupBox();
			this.tPemKey = new System.Windows.Forms.TextBox();
			this.tpPubKeyCert = new System.Windows.Forms.TabPage();
			this.gPublicKeyPreview = new System.Windows.Forms.GroupBox();
			this.tPublicKey = new System.Windows.Forms.TextBox();
			this.gPublicKey = new System.Windows.Forms.GroupBox();
			this.bPublicKeyOpen = new System.Windows.Forms.Button();
			this.tPublicKeyLocation = new System.Windows.Forms.TextBox();
			this.bPublicKeyBrowse = new System.Windows.Forms.Button();
			this.tpSSH = new System.Windows.Forms.TabPage();
			this.gSshPublicKeyPreview = new System.Windows.Forms.GroupBox();
			this.tSshPublicKey = new System.Windows.Forms.TextBox();
			this.gSshPublicKey = new System.Windows.Forms.GroupBox();
			this.bSshPublicKeyOpen = new System.Windows.Forms.Button();
			this.tSshPublicKeyLocation = new System.Windows.Forms.TextBox();
			this.bSshPublicKeyBrowse = new System.Windows.Forms.Button();
			this.rtab.SuspendLayout();
			this.tpUser.SuspendLayout();
			this.gUserAccount.SuspendLayout();
			this.gUserCertificates.SuspendLayout();
			this.gUserStore.SuspendLayout();
			this.tpSystem.SuspendLayout();
			this.gSysCertificates.SuspendLayout();
			this.gSysStore.SuspendLayout();
			this.tpPFX.SuspendLayout();
			this.gPfxCertificates.SuspendLayout();
			this.gPfxFile.SuspendLayout();
			this.tpPEM.SuspendLayout();
			this.gPemCertificate.SuspendLayout();
			this.gPemKey.SuspendLayout();
			this.tpPubKeyCert.SuspendLayout();
			this.gPublicKeyPreview.SuspendLayout();
			this.gPublicKey.SuspendLayout();
			this.tpSSH.SuspendLayout();
			this.gSshPublicKeyPreview.SuspendLayout();
			this.SuspendLayout();
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;			
			this.bCancel.Location = new System.Drawing.Point(525, 334);
			this.bCancel.Name = "bCancel";			
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "Cancel";
			// 
			// bOK
			// 
			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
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
			this.bClear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.bClear.Location = new System.Drawing.Point(12, 334);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 6;
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			this.bClear.Enabled = false;
			// 
			// bCreate
			// 
			this.bCreate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.bCreate.Location = new System.Drawing.Point(93, 334);
			this.bCreate.Name = "bCreate";
			this.bCreate.Size = new System.Drawing.Size(125, 23);
			this.bCreate.TabIndex = 6;
			this.bCreate.Text = "Create New Certificate";
			this.bCreate.Click += new System.EventHandler(this.bCreate_Click);
			// 
			// rtab
			// 
			this.rtab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.rtab.Controls.Add(this.tpSystem);
			this.rtab.Controls.Add(this.tpUser);
			this.rtab.Controls.Add(this.tpPFX);
			this.rtab.Controls.Add(this.tpPEM);
			this.rtab.Controls.Add(this.tpPubKeyCert);
			this.rtab.Controls.Add(this.tpSSH);
			this.rtab.Location = new System.Drawing.Point(12, 12);
			this.rtab.Name = "rtab";
			this.rtab.SelectedIndex = 0;
			this.rtab.Size = new System.Drawing.Size(588, 316);
			this.rtab.TabIndex = 7;
			this.rtab.SelectedIndexChanged += new System.EventHandler(this.rtab_OnSelectedIndexChanged);
			// 
			// tpUser
			// 
			this.tpUser.Controls.Add(this.gUserAccount);
			this.tpUser.Controls.Add(this.gUserCertificates);
			this.tpUser.Controls.Add(this.gUserStore);
			this.tpUser.Location = new System.Drawing.Point(4, 22);
			this.tpUser.Name = "tpUser";
			this.tpUser.Size = new System.Drawing.Size(580, 290);
			this.tpUser.TabIndex = 1;
			this.tpUser.Text = "User Store";
			this.gUserAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.gUserAccount.Controls.Add(this.lCurUser);
			this.gUserAccount.Controls.Add(this.bChangeUser);
			this.gUserAccount.Location = new System.Drawing.Point(329, 3);
			this.gUserAccount.Name = "gUserAccount";
			this.gUserAccount.Size = new System.Drawing.Size(248, 46);
			this.gUserAccount.TabIndex = 1;
			this.gUserAccount.TabStop = false;
			this.gUserAccount.Text = "User Account";
			this.lCurUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lCurUser.Location = new System.Drawing.Point(6, 22);
			this.lCurUser.Name = "lCurUser";
			this.lCurUser.Size = new System.Drawing.Size(155, 18);
			this.lCurUser.TabIndex = 0;
			this.lCurUser.Text = "Current User";
			this.bChangeUser.Location = new System.Drawing.Point(167, 17);
			this.bChangeUser.Name = "bChangeUser";
			this.bChangeUser.Size = new System.Drawing.Size(75, 23);
			this.bChangeUser.TabIndex = 1;
			this.bChangeUser.Text = "Change...";
			this.bChangeUser.Click += new System.EventHandler(this.bChangeUser_Click);
			this.gUserCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gUserCertificates.Controls.Add(this.ulUserSlots);
			this.gUserCertificates.Location = new System.Drawing.Point(3, 55);
			this.gUserCertificates.Name = "gUserCertificates";
			this.gUserCertificates.Size = new System.Drawing.Size(574, 232);
			this.gUserCertificates.TabIndex = 2;
			this.gUserCertificates.TabStop = false;
			this.gUserCertificates.Text = "Certificates";
			this.ulUserSlots.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ulUserSlots.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.ulArcColumn,
																						  this.ulAlkColumn,
																						  this.ulExpColumn});
			this.ulUserSlots.Location = new System.Drawing.Point(6, 19);
			this.ulUserSlots.Name = "ulUserSlots";
			this.ulUserSlots.MultiSelect = false;
			this.ulUserSlots.HideSelection = false;
			this.ulUserSlots.FullRowSelect = true;
			this.ulUserSlots.Size = new System.Drawing.Size(562, 207);
			this.ulUserSlots.TabIndex = 0;
			this.ulUserSlots.View = System.Windows.Forms.View.Details;
			this.ulUserSlots.Click += new System.EventHandler(this.slots_OnClick);
			this.ulArcColumn.Text = "Issued To";
			this.ulArcColumn.Width = 204;
			this.ulAlkColumn.Text = "Issued By";
			this.ulAlkColumn.Width = 204;
			this.ulExpColumn.Text = "Expiration Date";
			this.ulExpColumn.Width = 150;
			this.gUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gUserStore.Controls.Add(this.cUserLocation);
			this.gUserStore.Location = new System.Drawing.Point(3, 3);
			this.gUserStore.Name = "gUserStore";
			this.gUserStore.Size = new System.Drawing.Size(320, 46);
			this.gUserStore.TabIndex = 0;
			this.gUserStore.TabStop = false;
			this.gUserStore.Text = "Store";
			this.cUserLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.cUserLocation.Location = new System.Drawing.Point(6, 19);
			this.cUserLocation.Name = "cUserLocation";
			this.cUserLocation.Size = new System.Drawing.Size(308, 21);
			this.cUserLocation.TabIndex = 0;
			this.cUserLocation.SelectedIndexChanged += new System.EventHandler(this.cUserStore_OnSelectedIndexChanged);
			// 
			// tpSystem
			// 
			this.tpSystem.Controls.Add(this.gSysCertificates);
			this.tpSystem.Controls.Add(this.gSysStore);
			this.tpSystem.Location = new System.Drawing.Point(4, 22);
			this.tpSystem.Name = "tpSystem";
			this.tpSystem.Size = new System.Drawing.Size(580, 290);
			this.tpSystem.TabIndex = 0;
			this.tpSystem.Text = "System Store";			
			this.gSysCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gSysCertificates.Controls.Add(this.ulSysSlots);
			this.gSysCertificates.Location = new System.Drawing.Point(3, 55);
			this.gSysCertificates.Name = "gSysCertificates";
			this.gSysCertificates.Size = new System.Drawing.Size(574, 232);
			this.gSysCertificates.TabIndex = 1;
			this.gSysCertificates.TabStop = false;
			this.gSysCertificates.Text = "Certificates";			
			this.ulSysSlots.AllowColumnReorder = true;
			this.ulSysSlots.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ulSysSlots.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.usArcColumn,
																						  this.usAlkColumn,
																						  this.usExpColumn});
			this.ulSysSlots.Location = new System.Drawing.Point(6, 19);
			this.ulSysSlots.Name = "ulSysSlots";
			this.ulSysSlots.MultiSelect = false;
			this.ulSysSlots.HideSelection = false;
			this.ulSysSlots.FullRowSelect = true;
			this.ulSysSlots.Size = new System.Drawing.Size(562, 207);
			this.ulSysSlots.TabIndex = 0;
			this.ulSysSlots.View = System.Windows.Forms.View.Details;
			this.ulSysSlots.Click += new System.EventHandler(this.slots_OnClick);
			this.usArcColumn.Text = "Issued To";
			this.usArcColumn.Width = 204;
			this.usAlkColumn.Text = "Issued By";
			this.usAlkColumn.Width = 204;
			this.usExpColumn.Text = "Expiration Date";
			this.usExpColumn.Width = 150;
			this.gSysStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gSysStore.Controls.Add(this.cSysLocation);
			this.gSysStore.Location = new System.Drawing.Point(3, 3);
			this.gSysStore.Name = "gSysStore";
			this.gSysStore.Size = new System.Drawing.Size(574, 46);
			this.gSysStore.TabIndex = 0;
			this.gSysStore.TabStop = false;
			this.gSysStore.Text = "Store";			
			this.cSysLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.cSysLocation.Location = new System.Drawing.Point(6, 19);
			this.cSysLocation.Name = "cSysLocation";
			this.cSysLocation.Size = new System.Drawing.Size(562, 21);
			this.cSysLocation.TabIndex = 0;
			this.cSysLocation.SelectedIndexChanged += new System.EventHandler(this.cSysStore_OnSelectedIndexChanged);
			this.cSysLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// tpPFX
			// 
			this.tpPFX.Controls.Add(this.gPfxCertificates);
			this.tpPFX.Controls.Add(this.gPfxFile);
			this.tpPFX.Location = new System.Drawing.Point(4, 22);
			this.tpPFX.Name = "tpPFX";
			this.tpPFX.Size = new System.Drawing.Size(580, 290);
			this.tpPFX.TabIndex = 2;
			this.tpPFX.Text = "PFX Store";
			this.gPfxCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gPfxCertificates.Controls.Add(this.ulPfxSlots);
			this.gPfxCertificates.Location = new System.Drawing.Point(3, 83);
			this.gPfxCertificates.Name = "gPfxCertificates";
			this.gPfxCertificates.Size = new System.Drawing.Size(574, 204);
			this.gPfxCertificates.TabIndex = 1;
			this.gPfxCertificates.TabStop = false;
			this.gPfxCertificates.Text = "Certificates";
			this.ulPfxSlots.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ulPfxSlots.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.ppArcColumn,
																						  this.ppAlkColumn,
																						  this.ppExpColumn});
			this.ulPfxSlots.Location = new System.Drawing.Point(6, 19);
			this.ulPfxSlots.Name = "ulPfxSlots";
			this.ulPfxSlots.MultiSelect = false;
			this.ulPfxSlots.HideSelection = false;
			this.ulPfxSlots.FullRowSelect = true;
			this.ulPfxSlots.Size = new System.Drawing.Size(562, 179);
			this.ulPfxSlots.TabIndex = 0;
			this.ulPfxSlots.View = System.Windows.Forms.View.Details;
			this.ulPfxSlots.Click += new System.EventHandler(this.slots_OnClick);
			this.ppArcColumn.Text = "Issued To";
			this.ppArcColumn.Width = 204;
			this.ppAlkColumn.Text = "Issued By";
			this.ppAlkColumn.Width = 204;
			this.ppExpColumn.Text = "Expiration Date";
			this.ppExpColumn.Width = 150;
			this.gPfxFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gPfxFile.Controls.Add(this.lPfxPasswordPrompt);
			this.gPfxFile.Controls.Add(this.tPfxConnFile);
			this.gPfxFile.Controls.Add(this.tPfxConnString);
			this.gPfxFile.Controls.Add(this.bPfxFileBrowse);
			this.gPfxFile.Controls.Add(this.lPfxLocationPrompt);
			this.gPfxFile.Controls.Add(this.bPfxFileOpen);
			this.gPfxFile.Location = new System.Drawing.Point(3, 3);
			this.gPfxFile.Name = "gPfxFile";
			this.gPfxFile.Size = new System.Drawing.Size(574, 74);
			this.gPfxFile.TabIndex = 0;
			this.gPfxFile.TabStop = false;
			this.gPfxFile.Text = "PFX File";
			this.lPfxPasswordPrompt.Location = new System.Drawing.Point(6, 50);
			this.lPfxPasswordPrompt.Name = "lPfxPasswordPrompt";
			this.lPfxPasswordPrompt.Size = new System.Drawing.Size(120, 13);
			this.lPfxPasswordPrompt.TabIndex = 3;
			this.lPfxPasswordPrompt.Text = "Password (Optional):";
			this.tPfxConnFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));			
			this.tPfxConnFile.Location = new System.Drawing.Point(132, 18);
			this.tPfxConnFile.Name = "tPfxConnFile";
			this.tPfxConnFile.Size = new System.Drawing.Size(355, 20);
			this.tPfxConnFile.TabIndex = 1;
			this.tPfxConnString.Location = new System.Drawing.Point(132, 47);
			this.tPfxConnString.Name = "tPfxConnString";			
			this.tPfxConnString.PasswordChar = '*';
			this.tPfxConnString.Size = new System.Drawing.Size(200, 20);
			this.tPfxConnString.TabIndex = 4;
			this.bPfxFileOpen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.bPfxFileOpen.Location = new System.Drawing.Point(493, 45);
			this.bPfxFileOpen.Name = "bPfxFileOpen";
			this.bPfxFileOpen.Size = new System.Drawing.Size(75, 23);
			this.bPfxFileOpen.TabIndex = 5;
			this.bPfxFileOpen.Text = "Open";
			this.bPfxFileOpen.Click += new System.EventHandler(this.bOpen_Click);
			this.bPfxFileBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.bPfxFileBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPfxFileBrowse.Name = "bPfxFileBrowse";
			this.bPfxFileBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPfxFileBrowse.TabIndex = 2;
			this.bPfxFileBrowse.Text = "Browse...";
			this.bPfxFileBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			this.lPfxLocationPrompt.Location = new System.Drawing.Point(6, 21);
			this.lPfxLocationPrompt.Name = "lPfxLocationPrompt";
			this.lPfxLocationPrompt.Size = new System.Drawing.Size(120, 13);
			this.lPfxLocationPrompt.TabIndex = 0;
			this.lPfxLocationPrompt.Text = "PFX File Location:";
			this.tpPEM.Controls.Add(this.gPemCertificate);
			this.tpPEM.Controls.Add(this.gPemKey);
			this.tpPEM.Location = new System.Drawing.Point(4, 22);
			this.tpPEM.Name = "tpPEM";
			this.tpPEM.Size = new System.Drawing.Size(580, 290);
			this.tpPEM.TabIndex = 3;
			this.tpPEM.Text = "PEM";
			this.gPemCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gPemCertificate.Controls.Add(this.lPemPasswordPrompt);
			this.gPemCertificate.Controls.Add(this.tPemPassword);
			this.gPemCertificate.Controls.Add(this.lPemLocationPrompt);
			this.gPemCertificate.Controls.Add(this.bPemOpen);
			this.gPemCertificate.Controls.Add(this.tPemLocation);
			this.gPemCertificate.Controls.Add(this.bPemBrowse);
			this.gPemCertificate.Location = new System.Drawing.Point(3, 3);
			this.gPemCertificate.Name = "gPemCertificate";
			this.gPemCertificate.Size = new System.Drawing.Size(574, 74);
			this.gPemCertificate.TabIndex = 0;
			this.gPemCertificate.TabStop = false;
			this.gPemCertificate.Text = "PEM File";
			this.lPemPasswordPrompt.Location = new System.Drawing.Point(6, 50);
			this.lPemPasswordPrompt.Name = "lPemPasswordPrompt";
			this.lPemPasswordPrompt.Size = new System.Drawing.Size(120, 13);
			this.lPemPasswordPrompt.TabIndex = 3;
			this.lPemPasswordPrompt.Text = "Password (Optional):";
			this.tPemPassword.Location = new System.Drawing.Point(132, 47);
			this.tPemPassword.Name = "tPemPassword";
			this.tPemPassword.PasswordChar = '*';
			this.tPemPassword.Size = new System.Drawing.Size(200, 20);
			this.tPemPassword.TabIndex = 4;
			this.lPemLocationPrompt.Location = new System.Drawing.Point(6, 21);
			this.lPemLocationPrompt.Name = "lPemLocationPrompt";
			this.lPemLocationPrompt.Size = new System.Drawing.Size(120, 13);
			this.lPemLocationPrompt.TabIndex = 0;
			this.lPemLocationPrompt.Text = "PEM File Location:";
			this.bPemOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPemOpen.Location = new System.Drawing.Point(493, 45);
			this.bPemOpen.Name = "bPEMOpen";
			this.bPemOpen.Size = new System.Drawing.Size(75, 23);
			this.bPemOpen.TabIndex = 5;
			this.bPemOpen.Text = "Open";
			this.bPemOpen.Click += new System.EventHandler(this.bOpen_Click);
			this.tPemLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tPemLocation.Location = new System.Drawing.Point(132, 18);
			this.tPemLocation.Name = "tPemLocation";
			this.tPemLocation.Size = new System.Drawing.Size(355, 20);
			this.tPemLocation.TabIndex = 1;
			this.bPemBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPemBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPemBrowse.Name = "bPEMBrowse";
			this.bPemBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPemBrowse.TabIndex = 2;
			this.bPemBrowse.Text = "Browse...";
			this.bPemBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			this.gPemKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gPemKey.Controls.Add(this.tPemKey);
			this.gPemKey.Location = new System.Drawing.Point(3, 83);
			this.gPemKey.Name = "gPemKey";
			this.gPemKey.Size = new System.Drawing.Size(574, 204);
			this.gPemKey.TabIndex = 1;
			this.gPemKey.TabStop = false;
			this.gPemKey.Text = "PEM-Encoded Key";
			this.tPemKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tPemKey.Font = new System.Drawing.Font("Courier New", 8.25f);
			this.tPemKey.Location = new System.Drawing.Point(6, 19);
			this.tPemKey.Multiline = true;
			this.tPemKey.Name = "tPemKey";
			this.tPemKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tPemKey.Size = new System.Drawing.Size(562, 179);
			this.tPemKey.TabIndex = 0;
			this.tpPubKeyCert.Controls.Add(this.gPublicKeyPreview);
			this.tpPubKeyCert.Controls.Add(this.gPublicKey);
			this.tpPubKeyCert.Location = new System.Drawing.Point(4, 22);
			this.tpPubKeyCert.Name = "tpPubKeyCert";
			this.tpPubKeyCert.Size = new System.Drawing.Size(580, 290);
			this.tpPubKeyCert.TabIndex = 4;
			this.tpPubKeyCert.Text = "Public Key / Certificate";
			this.gPublicKeyPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gPublicKeyPreview.Controls.Add(this.tPublicKey);
			this.gPublicKeyPreview.Location = new System.Drawing.Point(3, 55);
			this.gPublicKeyPreview.Name = "gPublicKeyPreview";
			this.gPublicKeyPreview.Size = new System.Drawing.Size(574, 232);
			this.gPublicKeyPreview.TabIndex = 1;
			this.gPublicKeyPreview.TabStop = false;
			this.gPublicKeyPreview.Text = "Public Key Data";
			this.tPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tPublicKey.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tPublicKey.Location = new System.Drawing.Point(6, 19);
			this.tPublicKey.Multiline = true;
			this.tPublicKey.Name = "tPublicKey";
			this.tPublicKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tPublicKey.Size = new System.Drawing.Size(562, 207);
			this.tPublicKey.TabIndex = 0;
			this.tPublicKey.ModifiedChanged += new System.EventHandler(this.tPublicKey_OnModifiedChanged);
			this.gPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gPublicKey.Controls.Add(this.bPublicKeyOpen);
			this.gPublicKey.Controls.Add(this.tPublicKeyLocation);
			this.gPublicKey.Controls.Add(this.bPublicKeyBrowse);
			this.gPublicKey.Location = new System.Drawing.Point(3, 3);
			this.gPublicKey.Name = "gPublicKey";
			this.gPublicKey.Size = new System.Drawing.Size(574, 46);
			this.gPublicKey.TabIndex = 0;
			this.gPublicKey.TabStop = false;
			this.gPublicKey.Text = "Public Key";
			this.bPublicKeyOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bPublicKeyOpen.Name = "bPublicKeyOpen";
			this.bPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bPublicKeyOpen.TabIndex = 2;
			this.bPublicKeyOpen.Text = "Open";
			this.bPublicKeyOpen.Click += new System.EventHandler(this.bOpen_Click);
			this.tPublicKeyLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
			this.tPublicKeyLocation.Name = "tPublicKeyLocation";
			this.tPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
			this.tPublicKeyLocation.TabIndex = 0;
			this.bPublicKeyBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bPublicKeyBrowse.Name = "bPublicKeyBrowse";
			this.bPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPublicKeyBrowse.TabIndex = 1;
			this.bPublicKeyBrowse.Text = "Browse...";
			this.bPublicKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			this.tpSSH.Controls.Add(this.gSshPublicKey);
			this.tpSSH.Controls.Add(this.gSshPublicKeyPreview);
			this.tpSSH.Location = new System.Drawing.Point(4, 22);
			this.tpSSH.Name = "tpSSH";
			this.tpSSH.Size = new System.Drawing.Size(580, 290);
			this.tpSSH.TabIndex = 5;
			this.tpSSH.Text = "SSH Public Key";
			this.gSshPublicKeyPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gSshPublicKeyPreview.Controls.Add(this.tSshPublicKey);
			this.gSshPublicKeyPreview.Location = new System.Drawing.Point(3, 55);
			this.gSshPublicKeyPreview.Name = "gSshPublicKeyPreview";
			this.gSshPublicKeyPreview.Size = new System.Drawing.Size(574, 232);
			this.gSshPublicKeyPreview.TabIndex = 1;
			this.gSshPublicKeyPreview.TabStop = false;
			this.gSshPublicKeyPreview.Text = "SSH Public Key Data";
			this.tSshPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tSshPublicKey.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tSshPublicKey.Location = new System.Drawing.Point(6, 19);
			this.tSshPublicKey.Multiline = true;
			this.tSshPublicKey.Name = "tSshPublicKey";
			this.tSshPublicKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tSshPublicKey.Size = new System.Drawing.Size(562, 207);
			this.tSshPublicKey.TabIndex = 0;
			this.tSshPublicKey.ModifiedChanged += new System.EventHandler(this.tSshPublicKey_OnModifiedChanged);
			this.gSshPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gSshPublicKey.Controls.Add(this.bSshPublicKeyOpen);
			this.gSshPublicKey.Controls.Add(this.tSshPublicKeyLocation);
			this.gSshPublicKey.Controls.Add(this.bSshPublicKeyBrowse);
			this.gSshPublicKey.Location = new System.Drawing.Point(3, 3);
			this.gSshPublicKey.Name = "gSshPublicKey";
			this.gSshPublicKey.Size = new System.Drawing.Size(574, 46);
			this.gSshPublicKey.TabIndex = 0;
			this.gSshPublicKey.TabStop = false;
			this.gSshPublicKey.Text = "SSH Public Key";
			this.bSshPublicKeyOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSshPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bSshPublicKeyOpen.Name = "bSshPublicKeyOpen";
			this.bSshPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bSshPublicKeyOpen.TabIndex = 2;
			this.bSshPublicKeyOpen.Text = "Open";
			this.bSshPublicKeyOpen.Click += new System.EventHandler(this.bOpen_Click);
			this.tSshPublicKeyLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tSshPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
			this.tSshPublicKeyLocation.Name = "tSshPublicKeyLocation";
			this.tSshPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
			this.tSshPublicKeyLocation.TabIndex = 0;
			this.bSshPublicKeyBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSshPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bSshPublicKeyBrowse.Name = "bSshPublicKeyBrowse";
			this.bSshPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bSshPublicKeyBrowse.TabIndex = 1;
			this.bSshPublicKeyBrowse.Text = "Browse...";
			this.bSshPublicKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.rtab);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCreate);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.rtab.ResumeLayout(false);
			this.tpUser.ResumeLayout(false);
			this.gUserAccount.ResumeLayout(false);
			this.gUserCertificates.ResumeLayout(false);
			this.gUserStore.ResumeLayout(false);
			this.tpSystem.ResumeLayout(false);
			this.gSysCertificates.ResumeLayout(false);
			this.gSysStore.ResumeLayout(false);
			this.tpPFX.ResumeLayout(false);
			this.gPfxCertificates.ResumeLayout(false);
			this.gPfxFile.ResumeLayout(false);
			this.gPfxFile.PerformLayout();
			this.tpPEM.ResumeLayout(false);
			this.gPemCertificate.ResumeLayout(false);
			this.gPemCertificate.PerformLayout();
			this.gPemKey.ResumeLayout(false);
			this.gPemKey.PerformLayout();
			this.tpPubKeyCert.ResumeLayout(false);
			this.gPublicKeyPreview.ResumeLayout(false);
			this.gPublicKeyPreview.PerformLayout();
			this.gPublicKey.ResumeLayout(false);
			this.gPublicKey.PerformLayout();
			this.tpSSH.ResumeLayout(false);
			this.gSshPublicKeyPreview.ResumeLayout(false);
			this.gSshPublicKeyPreview.PerformLayout();
			this.gSshPublicKey.ResumeLayout(false);
			this.gSshPublicKey.PerformLayout();
			this.ResumeLayout(false);

		}
		/*
		 *	Function:	OnClearClick
		 *	Purpose:	To clear the slot selection so nothing is selected.
		 *	Parameters:	None.
		 *	Returns:	Nothing.
		 */
		private void bClear_Click(object sender, System.EventArgs e)
		{
			// Only the three store list views are cleared; PEM, public key and SSH text boxes keep
			// their contents, and OK keeps its state.
			ulSysSlots.SelectedItems.Clear();
			ulUserSlots.SelectedItems.Clear();
			ulPfxSlots.SelectedItems.Clear();
			enumerator = null;
			bClear.Enabled = false;
		}

		/*	
		 *	Function:	OnStoreChanged
		 *	Purpose:	To update the UI when the store changed and populate the slots.
		 *	Parameters:	Standard.
		 *	Returns:	Nothing.
		 */
		private void rtab_OnSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// OK is disabled on every tab switch until a row is clicked or auto-selected again.
			// Only the System and User tabs load data here; the other tabs wait for Open or typed
			// data.
			bOK.Enabled = false;
			bCreate.Visible = false;

			// System store?
			if( rtab.SelectedTab == tpSystem )
			{
				bCreate.Visible = true;
				// Selecting the first combo item inside init_store raises
				// cSysStore_OnSelectedIndexChanged, which lists that store's certificates.
				init_store( StoreTypeMachine, cSysLocation );
			}
			else if( rtab.SelectedTab == tpUser ) //User store
			{
				init_user_ctrls();
			}
		}

		/// <summary>
		/// Callbacks this dialog has no use for are left empty.
		/// </summary>
		void ICertificateObserver.On_sign_data( byte[] pbMessage, string szMessage, string szFormat, string szCertAlgOID, int nPadding, int nPrivateKeyAlg )
		{
		}

		// On certificate enum result
		void ICertificateObserver.On_cert_enum( byte[] pbCert, string szSubject, string szAlias, string szProvider, bool hasPrivateKey )
		{
			// Skip certificates without a private key when selecting private keys
			if( !privateKeySelect || hasPrivateKey )
			{
				// Each entry records the builder's current type, store and password, so the
				// CurrentEntry setter can later reopen the same source and reselect the row.
				list.Add( new CertificateEntry( usePlatform.get_type(), usePlatform.get_store(), usePlatform.get_password(), szSubject ) );
			}
		}

		// On key container
		void ICertificateObserver.On_enum_keycontainer( string szContainer, int isMachine, string szProvider, int isNoHandle )
		{
		}

		// On service container
		void ICertificateObserver.On_enum_service_keycontainer( int serviceOption, string szContainer )
		{
		}

		// On store
		void ICertificateObserver.On_enum_store( string szStore )
		{
			// Add to list
			buffer.Add( szStore );
		}

		/// <summary>
		/// Getter returns the last chosen entry, or null. Setter switches to the tab for the
		/// entry's type (System Store for null), refreshes it, then restores that tab's fields. Any
		/// exception is shown in a message box, leaving the dialog open with whatever was already
		/// restored.
		/// </summary>
		protected CertificateEntry CurrentEntry
		{
			get
			{
				CertificateEntry ret = enumerator;
				return ret;
			}
			set
			{
				try
				{
					// Update tab
					if( value != null )
					{
						// A type code not listed here leaves the current tab selected.
						switch( value.get_type() )
						{
							case StoreTypeUser:
								rtab.SelectedTab = tpUser;
								break;
							case StoreTypeMachine:
								rtab.SelectedTab = tpSystem;
								break;
							case StoreTypePfxFile:
								rtab.SelectedTab = tpPFX;
								break;
							case StoreTypePemKey:
								rtab.SelectedTab = tpPEM;
								break;
							case StoreTypePublicKeyFile:
							case StoreTypePublicKeyBlob:
								rtab.SelectedTab = tpPubKeyCert;
								break;
							case StoreTypeSshPublicKey:
								rtab.SelectedTab = tpSSH;
								break;
						}
					}
					else
						rtab.SelectedTab = tpSystem;

					// Update state
					rtab_OnSelectedIndexChanged( null, null );
					// Fields are restored only after the refresh, because
					// rtab_OnSelectedIndexChanged refills the store combos and would overwrite an
					// earlier selection.
					if( value != null )
					{
						// Update fields
						switch( value.get_type() )
						{
							case StoreTypeUser:
								// Update UI
								cUserLocation.SelectedItem = CertificateUtilities.BytesToString( value.get_store() );
								update_selected_cert( ulUserSlots, value );
								break;
							case StoreTypeMachine:
								cSysLocation.SelectedItem = CertificateUtilities.BytesToString( value.get_store() );
								update_selected_cert( ulSysSlots, value );
								break;
							case StoreTypePfxFile:
								tPfxConnFile.Text = CertificateUtilities.BytesToString( value.get_store() );
								tPfxConnString.Text = value.get_password();
								// The PFX tab has no combo handler, so the file is loaded and
								// listed here before the row is marked.
								load_cert_store( StoreTypePfxFile, tPfxConnFile.Text, tPfxConnString.Text );
								update_cert_list( ulPfxSlots );
								update_selected_cert( ulPfxSlots, value );
								break;
							case StoreTypePemKey:
								update_pem_cert( value );
								break;
							case StoreTypePublicKeyFile:
							case StoreTypePublicKeyBlob:
								update_pubkey_cert( value );
								break;
							case StoreTypeSshPublicKey:
								update_sshpubkey_cert( value );
								break;
						}
					}
				}
				catch( Exception ex )
				{
					MessageBox.Show( this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}
		}

		/// <summary>
		/// The label reads "DOMAIN\name" when a domain is present, or just "name" when
		/// UserDomainName is empty. init_store then refills the user store combo.
		/// </summary>
		private void init_user_ctrls()
		{
			// Get current username
			string domain = Environment.UserDomainName;
			string subj = Environment.UserName;

			// Format
			if( domain.Length > 0 )
			{
				lCurUser.Text = domain + "\\" + subj;
			}
			else
			{
				lCurUser.Text = subj;
			}

			// Initialize store combo
			init_store( StoreTypeUser, cUserLocation );
		}

		/// <summary>
		/// set_type must come before the enumeration call so the builder enumerates the right kind
		/// of store. Types other than User and Machine enumerate nothing and leave the combo empty.
		/// The local enumerator below hides the field, so the current selection is untouched.
		/// </summary>
		private void init_store( int systemType, ComboBox o_store_combo)
		{
			// Clear
			buffer.Clear();
			o_store_combo.Items.Clear();

			// Lookup locations
			usePlatform.set_type( systemType );
			switch( systemType )
			{
				case StoreTypeUser:
					usePlatform.enum_user_stores();
					break;
				case StoreTypeMachine:
					usePlatform.enum_machine_stores();
					break;
			}

			// Add all
			System.Collections.IEnumerator enumerator = buffer.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				string loc = ( string ) enumerator.Current;
				o_store_combo.Items.Add( loc );
			}

			// Select first
			if( o_store_combo.Items.Count > 0 )
				o_store_combo.SelectedIndex = 0;

			// Clear
			buffer.Clear();
		}

		/// <summary>
		/// This only configures the builder; nothing is enumerated until update_cert_list calls
		/// enum_certificates.
		/// </summary>
		private void load_cert_store( int systemType, string store_label, string password )
		{
			// Set parameters
			usePlatform.set_type( systemType );
			usePlatform.set_password( password );
			usePlatform.set_store( CertificateUtilities.StringToBytes( store_label ) );
		}

		private void cSysStore_OnSelectedIndexChanged( object sender, System.EventArgs e )
		{
			// Store combos are opened with an empty password; only PFX files pass one.
			load_cert_store( StoreTypeMachine, ( string ) (( ComboBox ) sender).SelectedItem, "" );
			update_cert_list( ulSysSlots );
		}

		private void cUserStore_OnSelectedIndexChanged( object sender, System.EventArgs e )
		{
			load_cert_store( StoreTypeUser, ( string ) (( ComboBox ) sender).SelectedItem, "" );
			update_cert_list( ulUserSlots );
		}

		/// <summary>
		/// enum_certificates fills list through On_cert_enum. Each entry becomes a row of subject,
		/// issuer and formatted expiry, with the entry kept in Tag. list is emptied afterwards, and
		/// the first row is auto-selected, which enables OK when the store has any certificate.
		/// </summary>
		private void update_cert_list( System.Windows.Forms.ListView lv_slots )
		{
			// Clear
			lv_slots.Items.Clear();
			lv_slots.Focus();

			// Enumerate
			list.Clear();
			usePlatform.enum_certificates();

			// Populate
			System.Collections.IEnumerator enumerator = list.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				CertificateEntry item = ( CertificateEntry ) enumerator.Current;

				// Cert
				System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem();
				lvi.Text = item.get_subject();
				lvi.SubItems.Add( item.get_issuer() );
				lvi.SubItems.Add( fmtDateValue( item.get_expiration_date() ) );
				lvi.Tag = item;
				lv_slots.Items.Add( lvi );
			}
			list.Clear();

			// Select first
			enumerator = lv_slots.Items.GetEnumerator();
			// Rows are matched by subject, and update_selected_cert does not stop at the first
			// match, so with duplicate subjects the last matching row becomes the current entry.
			if( enumerator.MoveNext() )
			{
				System.Windows.Forms.ListViewItem lvi = ( ( System.Windows.Forms.ListViewItem ) enumerator.Current );
				update_selected_cert( lv_slots, ( CertificateEntry ) ( lvi.Tag) );
			}
		}

		/// <summary>
		/// Shared by the three store list views. A click that leaves nothing selected changes
		/// nothing, so the previous entry and button states stay.
		/// </summary>
		private void slots_OnClick( object sender, System.EventArgs e )
		{
			ListView lv = sender as ListView;
			if( lv != null && lv.SelectedItems.Count > 0 )
			{
				enumerator = ( CertificateEntry ) ( lv.SelectedItems[ 0 ].Tag );
				usePlatform.set_certificate( enumerator );
				bClear.Enabled = bOK.Enabled = true;
			}
		}

		/// <summary>
		/// Compares subjects with CertificateUtilities.AreEqual and selects every matching row.
		/// </summary>
		private void update_selected_cert( ListView lv_slots, CertificateEntry entry )
		{
			lv_slots.SelectedItems.Clear();
			lv_slots.Focus();
			System.Collections.IEnumerator enumerator = lv_slots.Items.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				// Get item
				System.Windows.Forms.ListViewItem lvi = ( System.Windows.Forms.ListViewItem ) enumerator.Current;
				CertificateEntry tag = ( CertificateEntry ) lvi.Tag;

				// Evaluate
				if( CertificateUtilities.AreEqual( entry.get_subject(), tag.get_subject() ) ) // Provided a match
				{
					// Select
					lvi.Selected = true;
					lvi.Focused = true;
					// Qualified with this because the local enumerator hides the field.
					this.enumerator = tag;
					bClear.Enabled = bOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Shared by all four Browse buttons; the last branch serves the PEM button.
		/// </summary>
		private void bBrowse_Click(object sender, System.EventArgs e)
		{
			if( sender == bPfxFileBrowse )
			{
				browse_file( tPfxConnFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12" );
			}
			else if( sender == bPublicKeyBrowse )
			{
				browse_file( tPublicKeyLocation, "Certificate Files (*.cer;*.der)|*.cer;*.der" );
			}
			else if( sender == bSshPublicKeyBrowse )
			{
				browse_file( tSshPublicKeyLocation, "SSH Public Key Files (*)|*" );
			}
			else if( privateKeySelect )
			{
				browse_file( tPemLocation, "Private Key Files (*.pem;*.priv)|*.pem;*.priv" );
			}
			else
			{
				browse_file( tPemLocation, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv" );
			}
		}

		/// <summary>
		/// Filters are description|pattern pairs. For example, "PFX Files
		/// (*.pfx;*.p12)|*.pfx;*.p12" gains "|All Files (*.*)|*.*" and offers two choices.
		/// Cancelling leaves the text box unchanged.
		/// </summary>
		private void browse_file( TextBox target, string filter )
		{
			openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if( openFileDialog.ShowDialog() == DialogResult.OK )
			{
				target.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// The entry's store bytes hold the file path. Key text is shown first, and any encoded
		/// data follows after a CRLF. OK is enabled without further checks; a bad file would
		/// already have thrown in the CertificateEntry constructor, inside bOpen_Click's catch.
		/// </summary>
		private void update_pem_cert( CertificateEntry entry )
		{
			tPemLocation.Text = CertificateUtilities.BytesToString( entry.get_store() );
			tPemPassword.Text = entry.get_password();
			tPemKey.Text = entry.get_private_key();

			// Append the encoded data, if any
			string encoded = CertificateUtilities.BytesToString( entry.get_encoded() );
			if( encoded.Length > 0 )
			{
				tPemKey.Text = tPemKey.Text + "\r\n" + encoded;
			}
			enumerator = entry;
			bClear.Enabled = bOK.Enabled = true;
		}

		/// <summary>
		/// ModifiedChanged fires only when the flag flips, so the code reacts only to the change to
		/// true. On a parse error it resets the flag, so the next edit raises the event again.
		/// Empty text clears the selection.
		/// </summary>
		private void tPublicKey_OnModifiedChanged( object sender, System.EventArgs e )
		{
			if( tPublicKey.Modified )
			{
				try
				{
					string data = tPublicKey.Text;
					if( data.Length == 0 )
						update_pubkey_cert( null );
					else
						update_pubkey_cert( new CertificateEntry( CertificateUtilities.StringToBytes( data ) ) );
				}
				catch( Exception ex )
				{
					MessageBox.Show( this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					tPublicKey.Modified = false;
				}
			}
		}

		/// <summary>
		/// File entries keep their path in store and their data in encoded. Blob entries carry the
		/// data itself in store, so the location box is blanked. A null entry disables OK and Clear
		/// and clears the current entry.
		/// </summary>
		private void update_pubkey_cert( CertificateEntry entry )
		{
			if( entry != null )
			{
				if( entry.get_type() == StoreTypePublicKeyFile )
				{
					tPublicKeyLocation.Text = CertificateUtilities.BytesToString( entry.get_store() );
					tPublicKey.Text = CertificateUtilities.BytesToString( entry.get_encoded() );
				}
				else
				{
					tPublicKeyLocation.Text = "";
					tPublicKey.Text = CertificateUtilities.BytesToString( entry.get_store() );
				}
				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}
			// Resetting the flag after text is set from code keeps the next user edit able to
			// raise ModifiedChanged.
			tPublicKey.Modified = false;
			enumerator = entry;
		}

		/// <summary>
		/// Same pattern as the public key box; pasted text becomes the data bytes of an SSH entry
		/// with an empty password.
		/// </summary>
		private void tSshPublicKey_OnModifiedChanged( object sender, System.EventArgs e )
		{
			if( tSshPublicKey.Modified )
			{
				try
				{
					string data = tSshPublicKey.Text;
					if( data.Length == 0 )
						update_sshpubkey_cert( null );
					else
						update_sshpubkey_cert( new CertificateEntry( StoreTypeSshPublicKey, CertificateUtilities.StringToBytes( data ), "", "*" ) );
				}
				catch( Exception ex )
				{
					MessageBox.Show( this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					tSshPublicKey.Modified = false;
				}
			}
		}

		private void update_sshpubkey_cert( CertificateEntry entry )
		{
			if( entry != null )
			{
				// The box is rewritten with the entry's encoded form, so pasted text is replaced
				// by what get_encoded returns.
				tSshPublicKey.Text = CertificateUtilities.BytesToString( entry.get_encoded() );
				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}
			tSshPublicKey.Modified = false;
			enumerator = entry;
		}

		/// <summary>
		/// Shared by the four Open buttons. A failure is shown in a message box and leaves the
		/// previous selection in place.
		/// </summary>
		private void bOpen_Click(object sender, System.EventArgs e)
		{
			try
			{
				if( sender == bPfxFileOpen )
				{
					// Load the PFX file
					load_cert_store( StoreTypePfxFile, tPfxConnFile.Text, tPfxConnString.Text );
					update_cert_list( ulPfxSlots );
				}
				else if( sender == bPemOpen )
				{
					update_pem_cert( new CertificateEntry( StoreTypePemKey, tPemLocation.Text, tPemPassword.Text, "*" ) );
				}
				else if( sender == bPublicKeyOpen )
				{
					update_pubkey_cert( new CertificateEntry( tPublicKeyLocation.Text ) );
				}
				else if( sender == bSshPublicKeyOpen )
				{
					update_sshpubkey_cert( new CertificateEntry( StoreTypeSshPublicKey, tSshPublicKeyLocation.Text, "", "*" ) );
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// After the picker returns OK, its credentials go to wrapper and the user store combo is
		/// re-enumerated.
		/// </summary>
		private void bChangeUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserPickerForm browser = new UserPickerForm();

				// Show
				if( browser.ShowDialog( this ) == DialogResult.OK )
				{
					wrapper.SetUsernameAndPassword( browser.get_username(), browser.get_password() );
					init_user_ctrls();
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}

		/// <summary>
		/// Invariant culture lets month abbreviations such as "Mar" parse whatever the UI culture
		/// is.
		/// </summary>
		private static System.IFormatProvider _format = System.Globalization.CultureInfo.InvariantCulture;

		/// <summary>
		/// Builds a certificate with a separate CertificateBuilder, not the form's usePlatform.
		/// Platform security is switched off during setup and on again after
		/// set_subject_and_serial. The System Store list is then reloaded and the new certificate
		/// is selected by subject.
		/// </summary>
		private void bCreate_Click(object sender, System.EventArgs e)
		{
			CertificateBuilder temp;

			// Supported OS?
			if( System.Environment.OSVersion.Version.Major <= 5 )
			{
				// Major version 5 or lower means Windows XP, Server 2003 or earlier, where this
				// path is refused.
				System.Windows.Forms.MessageBox.Show( "Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'." );
			}
			else
			{
				try
				{
				// Create the certificate builder
				temp = new CertificateBuilder( null, new object() );

				// Setup parameters
				temp.config( "UsePlatformSecurityAPI=false" );
				// Adds the TLS server-authentication extended key usage to the new entry.
				temp.set_certificate( new CertificateEntry() );
				temp.get_certificate().add_oid( "1.3.6.1.5.5.7.3.1" );
				temp.set_type( StoreTypeMachine );
				// NullableStringToBytes is used because SelectedItem is null when the combo is
				// empty.
				temp.set_store( CertificateUtilities.NullableStringToBytes( ( string ) cSysLocation.SelectedItem ) );
				// 1825 days is 5 × 365, roughly five years of validity.
				temp.set_days_valid( 1825 );
				temp.set_hash_alg( "sha256" );

				// Random serial number
				byte[] serialBytes = new byte[ 4 ];
				using( System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider() )
					rng.GetBytes( serialBytes );
				// The mask clears the sign bit, keeping the serial in 0..2147483647; e.g. bytes
				// read as -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is 2147483643.
				int serial = System.BitConverter.ToInt32( serialBytes, 0 ) & System.Int32.MaxValue;

				temp.set_subject_and_serial( "CN=MelmeTroServer", serial );
				temp.config( "UsePlatformSecurityAPI=true" );

				// Update output
				update_cert_list( ulSysSlots );

				// Update UI
				if( ulSysSlots.Items.Count > 0 )
				{
					// Render
					update_selected_cert( ulSysSlots, temp.get_certificate() );
				}
				}
				catch( Exception ex )
				{
					// An exception partway through can leave the System Store list already
					// refreshed or empty.
					MessageBox.Show( this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}
		}
	}
}
