/*
 * Edits the listener settings (enable flag, port, connection limit, SSL requirement and
 * certificate) and a list of users, each with a grant flag for every available DSN. OnLoad either
 * shows the disabled message or reads everything through pbb into the controls. Edits made after
 * that set settingsChanged. Apply writes back through pbb, then starts, stops or restarts the
 * service through ServiceManager. Tag holds "initialization" or "loading settings" while controls
 * are filled, and the event handlers check it so that filling the controls is not taken as an
 * edit. Error paths read owner, so SetOwner must run before OnLoad or Apply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;


using System.ServiceProcess;
using System.Configuration;

namespace rno150J
{
    internal class pbJ : UserControl
    {
		#region default winform vars
		private CheckBox chkEnableListener;
		private NumericUpDown numPort;
		private Label lblPort;
		private NumericUpDown numMaxConnections;
		private Label lblMaxConnections;
		private TextBox txtCertificate;
		private CheckBox chkRequireSSL;
		private Button btnSelectCertificate;
		private Label lblCertificate;
		private GroupBox grpUsers;
		private DataGridView gridUsers;
		private DataGridView gridPermissions;
		private DataGridViewTextBoxColumn colUser;
		private DataGridViewTextBoxColumn colPassword;
		private DataGridViewTextBoxColumn colDSN;
		private DataGridViewCheckBoxColumn colGrant;
		private GroupBox grpConnection;
		#endregion

		#region other vars
		private pbF owner;
		/// <summary>
		/// Filled once by LoadAvailableDSNs and then reused; the permission grid rows and the
		/// default root user's grants are built from it.
		/// </summary>
		private List<string> availableDSNs;
		private ContextMenuStrip userMenu;
		private System.ComponentModel.IContainer components;
		private ToolStripMenuItem menuItemDeleteUser;		
        /// <summary>
        /// Set only by NotifyUserChanges and cleared by SetOwner; StartService reads it to decide
        /// whether a running service is restarted.
        /// </summary>
        private Boolean settingsChanged;
		private Label lblMessage;
		/// <summary>
		/// When non-empty at OnLoad, the whole control stays disabled and shows this text,
		/// formatted with "ODBC Remoting" as its {0} argument.
		/// </summary>
		private string disabledMessage;
        #endregion

        #region ctor
        public pbJ()
        {
            // Value-change handlers fired while the designer code sets initial values see this
            // marker and do not flag changes; finally clears it even if initialization throws.
            this.Tag = "initialization";

            try
            {
                InitializeComponent();
            }
            finally
            {
                this.Tag = null;
            }
        }

		public void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.grpConnection = new System.Windows.Forms.GroupBox();
			this.txtCertificate = new System.Windows.Forms.TextBox();
			this.chkRequireSSL = new System.Windows.Forms.CheckBox();
			this.btnSelectCertificate = new System.Windows.Forms.Button();
			this.lblCertificate = new System.Windows.Forms.Label();
			this.numMaxConnections = new System.Windows.Forms.NumericUpDown();
			this.lblMaxConnections = new System.Windows.Forms.Label();
			this.numPort = new System.Windows.Forms.NumericUpDown();
			this.lblPort = new System.Windows.Forms.Label();
			this.chkEnableListener = new System.Windows.Forms.CheckBox();
			this.grpUsers = new System.Windows.Forms.GroupBox();
			this.gridPermissions = new System.Windows.Forms.DataGridView();
			this.colDSN = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colGrant = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.gridUsers = new System.Windows.Forms.DataGridView();
			this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.userMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
			this.lblMessage = new System.Windows.Forms.Label();
			this.grpConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMaxConnections)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
			this.grpUsers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridPermissions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridUsers)).BeginInit();
			this.userMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpConnection
			// 
			this.grpConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.grpConnection.Controls.Add(this.txtCertificate);
			this.grpConnection.Controls.Add(this.chkRequireSSL);
			this.grpConnection.Controls.Add(this.btnSelectCertificate);
			this.grpConnection.Controls.Add(this.lblCertificate);
			this.grpConnection.Controls.Add(this.numMaxConnections);
			this.grpConnection.Controls.Add(this.lblMaxConnections);
			this.grpConnection.Controls.Add(this.numPort);
			this.grpConnection.Controls.Add(this.lblPort);
			this.grpConnection.Controls.Add(this.chkEnableListener);
			this.grpConnection.Location = new System.Drawing.Point(6, 10);
			this.grpConnection.Name = "I";
			this.grpConnection.Size = new System.Drawing.Size(606, 107);
			this.grpConnection.TabIndex = 0;
			this.grpConnection.TabStop = false;
			this.grpConnection.Text = "Connection";
			// 
			// txtCertificate
			// 
			this.txtCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtCertificate.Location = new System.Drawing.Point(177, 73);
			this.txtCertificate.Name = "D";
			this.txtCertificate.ReadOnly = true;
			this.txtCertificate.Size = new System.Drawing.Size(386, 20);
			this.txtCertificate.TabIndex = 4;
			// 
			// chkRequireSSL
			// 
			this.chkRequireSSL.AutoSize = true;
			this.chkRequireSSL.Location = new System.Drawing.Point(16, 48);
			this.chkRequireSSL.Name = "V";
			this.chkRequireSSL.Size = new System.Drawing.Size(86, 17);
			this.chkRequireSSL.TabIndex = 3;
			this.chkRequireSSL.Text = "Require &SSL";
			this.chkRequireSSL.UseVisualStyleBackColor = true;
			this.chkRequireSSL.CheckedChanged += new System.EventHandler(this.chkRequireSSL_CheckedChanged);
			// 
			// btnSelectCertificate
			// 
			this.btnSelectCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectCertificate.Location = new System.Drawing.Point(569, 71);
			this.btnSelectCertificate.Name = "f";
			this.btnSelectCertificate.Size = new System.Drawing.Size(31, 23);
			this.btnSelectCertificate.TabIndex = 5;
			this.btnSelectCertificate.Text = "...";
			this.btnSelectCertificate.UseVisualStyleBackColor = true;
			this.btnSelectCertificate.Click += new System.EventHandler(this.btnSelectCertificate_Click);
			// 
			// lblCertificate
			// 
			this.lblCertificate.AutoSize = true;
			this.lblCertificate.Location = new System.Drawing.Point(57, 76);
			this.lblCertificate.Name = "R";
			this.lblCertificate.Size = new System.Drawing.Size(114, 13);
			this.lblCertificate.TabIndex = 47;
			this.lblCertificate.Text = "SSL Server Certificate:";
			this.lblCertificate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numMaxConnections
			// 
			this.numMaxConnections.Location = new System.Drawing.Point(412, 19);
			this.numMaxConnections.Name = "u";
			this.numMaxConnections.Size = new System.Drawing.Size(60, 20);
			this.numMaxConnections.TabIndex = 2;
			this.numMaxConnections.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
			this.numMaxConnections.ValueChanged += new System.EventHandler(this.numMaxConnections_ValueChanged);
			// 
			// lblMaxConnections
			// 
			this.lblMaxConnections.AutoSize = true;
			this.lblMaxConnections.Location = new System.Drawing.Point(314, 21);
			this.lblMaxConnections.Name = "M";
			this.lblMaxConnections.Size = new System.Drawing.Size(92, 13);
			this.lblMaxConnections.TabIndex = 8;
			this.lblMaxConnections.Text = "Max &Connections:";
			this.lblMaxConnections.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numPort
			// 
			this.numPort.Location = new System.Drawing.Point(213, 19);
			this.numPort.Maximum = new decimal(new int[] {
            65656,
            0,
            0,
            0});
			this.numPort.Name = "H";
			this.numPort.Size = new System.Drawing.Size(60, 20);
			this.numPort.TabIndex = 1;
			this.numPort.Value = new decimal(new int[] {
            3307,
            0,
            0,
            0});
			this.numPort.ValueChanged += new System.EventHandler(this.numPort_ValueChanged);
			// 
			// lblPort
			// 
			this.lblPort.AutoSize = true;
			this.lblPort.Location = new System.Drawing.Point(178, 21);
			this.lblPort.Name = "s";
			this.lblPort.Size = new System.Drawing.Size(29, 13);
			this.lblPort.TabIndex = 6;
			this.lblPort.Text = "P&ort:";
			this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkEnableListener
			// 
			this.chkEnableListener.AutoSize = true;
			this.chkEnableListener.Location = new System.Drawing.Point(16, 20);
			this.chkEnableListener.Name = "n";
			this.chkEnableListener.Size = new System.Drawing.Size(133, 17);
			this.chkEnableListener.TabIndex = 0;
			this.chkEnableListener.Text = "Enable MySQL listener";
			this.chkEnableListener.UseVisualStyleBackColor = true;
			this.chkEnableListener.CheckedChanged += new System.EventHandler(this.chkEnableListener_CheckedChanged);
			// 
			// grpUsers
			// 
			this.grpUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpUsers.Controls.Add(this.gridPermissions);
			this.grpUsers.Controls.Add(this.gridUsers);
			this.grpUsers.Location = new System.Drawing.Point(6, 123);
			this.grpUsers.Name = "c";
			this.grpUsers.Size = new System.Drawing.Size(606, 263);
			this.grpUsers.TabIndex = 1;
			this.grpUsers.TabStop = false;
			this.grpUsers.Text = "Users && Permissions";
			// 
			// gridPermissions
			// 
			this.gridPermissions.AllowUserToAddRows = false;
			this.gridPermissions.AllowUserToDeleteRows = false;
			this.gridPermissions.AllowUserToResizeColumns = false;
			this.gridPermissions.AllowUserToResizeRows = false;
			this.gridPermissions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gridPermissions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridPermissions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDSN,
            this.colGrant});
			this.gridPermissions.Location = new System.Drawing.Point(251, 19);
			this.gridPermissions.MultiSelect = false;
			this.gridPermissions.Name = "X";
			this.gridPermissions.RowHeadersVisible = false;
			this.gridPermissions.Size = new System.Drawing.Size(349, 237);
			this.gridPermissions.TabIndex = 1;
			this.gridPermissions.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridPermissions_CellValueChanged);
			// 
			// colDSN
			// 
			this.colDSN.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colDSN.HeaderText = "DSN (Database)";
			this.colDSN.Name = "colDSN";
			this.colDSN.ReadOnly = true;
			// 
			// colGrant
			// 
			this.colGrant.HeaderText = "Grant";
			this.colGrant.Name = "colGrant";
			this.colGrant.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colGrant.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.colGrant.Width = 50;
			// 
			// gridUsers
			// 
			this.gridUsers.AllowUserToResizeRows = false;
			this.gridUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.gridUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colUser,
            this.colPassword});
			this.gridUsers.ContextMenuStrip = this.userMenu;
			this.gridUsers.Location = new System.Drawing.Point(7, 19);
			this.gridUsers.MultiSelect = false;
			this.gridUsers.Name = "E";
			this.gridUsers.RowHeadersWidth = 28;
			this.gridUsers.Size = new System.Drawing.Size(238, 238);
			this.gridUsers.TabIndex = 0;
			this.gridUsers.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridUsers_CellEndEdit);
			this.gridUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridUsers_KeyDown);
			this.gridUsers.SelectionChanged += new System.EventHandler(this.gridUsers_SelectionChanged);
			// 
			// colUser
			// 
			this.colUser.HeaderText = "User";
			this.colUser.Name = "colUser";
			this.colUser.Width = 80;
			// 
			// colPassword
			// 
			this.colPassword.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colPassword.HeaderText = "Password";
			this.colPassword.Name = "colPassword";
			// 
			// userMenu
			// 
			this.userMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDeleteUser});
			this.userMenu.Name = "T";
			this.userMenu.Size = new System.Drawing.Size(108, 26);
			this.userMenu.Opening += new System.ComponentModel.CancelEventHandler(this.userMenu_Opening);
			// 
			// menuItemDeleteUser
			// 
			this.menuItemDeleteUser.Name = "menuItemDeleteUser";
			this.menuItemDeleteUser.Size = new System.Drawing.Size(107, 22);
			this.menuItemDeleteUser.Text = "&Delete";
			this.menuItemDeleteUser.Click += new System.EventHandler(this.menuItemDeleteUser_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = true;
			this.lblMessage.ForeColor = System.Drawing.Color.Red;
			this.lblMessage.Location = new System.Drawing.Point(12, 9);
			this.lblMessage.Name = "W";
			this.lblMessage.Size = new System.Drawing.Size(50, 13);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "Message";
			this.lblMessage.Visible = false;
			// 
			// pbJ
			// 
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.grpUsers);
			this.Controls.Add(this.grpConnection);
			this.Name = "pbJ";
			this.Size = new System.Drawing.Size(618, 392);
			this.grpConnection.ResumeLayout(false);
			this.grpConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMaxConnections)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
			this.grpUsers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridPermissions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridUsers)).EndInit();
			this.userMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Methods
		public void SetOwner(pbF configOwner)
		{
			this.owner = configOwner;

			settingsChanged = false;
		}

		public bool Apply(pbO config)
		{
			try
			{
				// Settings are saved before the service is touched, so a start or restart picks
				// them up; if saving throws, the service is left as it was.
				SaveConfig();

				if (!this.chkEnableListener.Checked)
				{
					StopService();
				}
				else
				{
					StartService();
				}

				return true;
			}
			catch (Exception ex)
			{
				// Errors from saving and from service control both end here and make Apply return
				// false instead of propagating.
				MessageBox.Show(ex.Message, owner.h() + " - " + GetProtocol(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return false;
		}

		public string GetProtocol()
		{
			string nameText = "Remoting";
			return nameText;
		}

		public void SetDisabledMessage(string message)
		{
			disabledMessage = message;
		}
		#endregion

		#region ucConfigurationListener implementation
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// In the disabled branch LoadConfig never runs, so availableDSNs stays null and no
			// grid is filled.
			if (!string.IsNullOrEmpty(disabledMessage))
			{
				this.grpConnection.Enabled = false;
				this.grpUsers.Enabled = false;
				this.lblMessage.Visible = true;
				this.lblMessage.Text = string.Format(disabledMessage, "ODBC Remoting");

				// Both groups move down 20 pixels to make room for lblMessage, and grpUsers
				// shrinks by the same amount so its bottom edge stays put.
				this.grpConnection.Top += 20;
				this.grpUsers.Top += 20;
				this.grpUsers.Height -= 20;
			}
			else
			{
				try
				{
					LoadConfig();
					// UpdateUI runs after loading so the enabled states match the loaded checkbox
					// values.
					UpdateUI();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, owner.h(), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Starts the service if it is not running; otherwise restarts it when the settings have changed.
		/// </summary>
		private void StartService()
		{
			// Any status other than Running, including pending states, leads to a start; a running
			// service is restarted only if something was edited.
			if (!(ServiceManager.v() == System.ServiceProcess.ServiceControllerStatus.Running))
			{
				ServiceManager.w();
			}
			else if (this.settingsChanged)
			{
				ServiceManager.D();
			}
		}

		/// <summary>
		/// Stops the service if it is running.
		/// </summary>
		private void StopService()
		{
			if (ServiceManager.v() == System.ServiceProcess.ServiceControllerStatus.Running)
			{
				ServiceManager.Q();
			}
		}

		/// <summary>
		/// Loads the saved configuration into the gui.
		/// </summary>
		private void LoadConfig()
		{
			try
			{
				this.Tag = "loading settings";

				LoadConfigSettings();

				// Must run before LoadUserPermissions, which iterates availableDSNs to build the
				// default root user.
				LoadAvailableDSNs();

				LoadUserPermissions();
			}
			catch (System.Exception ex)
			{
				// Rethrown as a plain Exception whose message carries the inner message, which
				// OnLoad then shows.
				throw new System.Exception("LoadSetting Errors: '" + ex.Message + "'");
			}
			finally
			{
				this.Tag = null;
			}

			// Runs after Tag is cleared, so SelectionChanged fills the permission grid for the
			// first user; with no users the grid is emptied and disabled.
			if (gridUsers.Rows.Count > 0)
			{
				gridUsers.Rows[0].Selected = true;
			}
			else
			{
				SetupDSNTableFor(null);
			}
		}

		private void LoadConfigSettings()
		{
			chkEnableListener.Checked = pbb.u();
			numPort.Value = pbb.T();
			numMaxConnections.Value = pbb.y();
			chkRequireSSL.Checked = pbb.K();

			pev certificate = pbb.o();
			if (certificate!= null)
			{
				txtCertificate.Text = certificate.uk();
				// The certificate object is kept in Tag; saving and the selection dialog read it
				// from there, not from the text.
				txtCertificate.Tag = certificate;
			}
			else
			{
				txtCertificate.Text = "";
				txtCertificate.Tag = null;
			}

		}

		/// <summary>
		/// Load the user in each row of the users grid.
		/// </summary>
		private void LoadUserPermissions()
		{
			gridUsers.Rows.Clear();

			pbU[] users = pbb.j();
            // With no stored users and pbb.i() false, a "root" user granted every DSN appears only
            // in the grid until the next Apply saves it. Example: DSNs A and B give root with
            // A=true and B=true.
            if (users.Length == 0 && !pbb.i())
            {
                pbU newUser = new pbU();
                newUser.H("root");
                
                foreach (string srcName in this.availableDSNs)
                {
                    if (!newUser.D().ContainsKey(srcName))
                    {
                        newUser.D().Add(srcName, true);
                    }
                }
                users = new pbU[] { newUser };
            }


            foreach (pbU ui in users)
            {
                // Rows.Add returns the new index. A password "abc" is shown as "***". The pbU kept
                // in Tag, not the cell text, is what gets saved.
                DataGridViewRow row = gridUsers.Rows[gridUsers.Rows.Add(ui.l(), GetMaskedPassword(ui.K()))];

                row.Tag = ui;
            }
        }

        /// <summary>
        /// Loads the available DSNs.
        /// </summary>
        private void LoadAvailableDSNs()
        {
            // The list is read only once per control, so later LoadConfig calls reuse it.
            if (this.availableDSNs == null)
            {
                this.availableDSNs = new List<string>();

                this.availableDSNs.AddRange(pbb.Q());
            }
        }

        private void SaveConfig()
        {
            try
            {
                SaveConnectionSettings();
            }
            catch (Exception ex)
            {
                // The two steps are wrapped separately; if connection settings fail, user
                // permissions are not saved.
                throw new System.Exception("Save Connections Settings error, '" + ex.Message + "'");
            }

            try
            {
                SaveUserPermissions();
            }
            catch (Exception ex)
            {
                throw new System.Exception("Save Users & Permissions error: '" + ex.Message + "'");
            }
        }

        /// <summary>
        /// Save Connection Setting: Port/Max Connection Number/Incoming Encryption.
        /// </summary>
        private void SaveConnectionSettings()
        {
            pbb.l(true);
            pbb.G(chkEnableListener.Checked);

            pbb.w((int)numPort.Value);
            pbb.v((int)numMaxConnections.Value);

            pbb.N(chkRequireSSL.Checked);
            // A certificate is stored only when SSL is required and one was chosen; otherwise null
            // is stored, so unchecking SSL clears the saved certificate.
            if (chkRequireSSL.Checked)
            {
                pev certificate = txtCertificate.Tag as pev;
                if (certificate != null)
                {
                    pbb.i(certificate);
                }
                else
                {
                    pbb.i(null);
                }
            }
            else
            {
                pbb.i(null);
            }
        }

        /// <summary>
        /// Saves the user permissions set in the GUI.
        /// </summary>
        private void SaveUserPermissions()
        {
            // Empty or duplicate user names throw before pbb.c, but SaveConfig has already saved
            // the connection settings by then.
            CheckUserPermissions();

            pbb.c(GetUsersFromGrid());
        }

        private string XmlDecode(string valueXml)
        {
            string valueReal;

            if (valueXml == null)
            {
                return valueXml;
            }
            else
            {
                // When pbN.l fails, the text is returned unchanged.
                if (pbN.l(valueXml, out valueReal))
                {
                    return valueReal;
                }
                else
                    return valueXml;
            }
        }
		#endregion

		#region UI event handlers
		private void btnSelectCertificate_Click(object sender, EventArgs e)
		{
            pev curCer = this.txtCertificate.Tag as pev;

			pGK csDlg = new pGK(curCer, 3);
			DialogResult result = csDlg.ShowDialog(this);
            // Only OK with a non-null selection replaces the current certificate; cancelling keeps
            // the old one.
            if (result == DialogResult.OK && csDlg.E() != null)
            {
                txtCertificate.Tag = csDlg.E();
                txtCertificate.Text = csDlg.E().uk();
                NotifyUserChanges();
            }
		}

		private void chkEnableListener_CheckedChanged(object sender, EventArgs e)
		{
			UpdateUI();

			NotifyUserChanges();
		}
		
		private void gridUsers_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Only the loading marker is checked here, not the initialization marker.
			if ("loading settings".Equals(this.Tag))
				return;

			if (gridUsers.CurrentCell != null)
			{
				// A row typed into the grid's new-row line has no Tag yet; creating the pbU here
				// is what lets GetUsersFromGrid include it.
				pbU ui = gridUsers.CurrentRow.Tag as pbU;
				if (ui == null)
				{
					ui = new pbU();

					gridUsers.CurrentRow.Tag = ui;
				}

				// Column 0 is the user name and column 1 the password.
				if (e.ColumnIndex == 0)
				{
					ui.H(gridUsers.CurrentCell.Value as string);
				}
				else if (e.ColumnIndex == 1)
				{
					string v = gridUsers.CurrentCell.Value as string;

					// A changed value is decoded into the user object and the cell is replaced by
					// asterisks, so the grid never shows the clear text; an unchanged mask keeps it.
					if (v != GetMaskedPassword(ui.K()))
					{
						ui.o(XmlDecode(v));
						gridUsers.CurrentCell.Value = GetMaskedPassword(v);
					}
				}
			}
			NotifyUserChanges();
		}

		private void gridUsers_SelectionChanged(object sender, EventArgs e)
		{
			if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
				return;

			SetupDSNTableFor(CurrentUser());
		}

		private void gridUsers_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// Handled suppresses the grid's own row deletion, so removal always goes through
				// the confirmation in DeleteCurrentUser.
				e.Handled = true;
				DeleteCurrentUser();
			}
		}

		private void userMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DataGridViewRow row = gridUsers.CurrentRow;
			// The menu is disabled on the placeholder new row or when no row is current.
			userMenu.Enabled = row != null && !row.IsNewRow;
		}
		private void menuItemDeleteUser_Click(object sender, EventArgs e)
		{
			DeleteCurrentUser();
		}
		private void gridPermissions_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
				return;

			if (e.ColumnIndex == 1 && e.RowIndex > -1 && e.RowIndex < gridPermissions.Rows.Count)
			{
				String dsnName = gridPermissions.Rows[e.RowIndex].Cells[0].Value as String;
				Boolean granted = (Boolean)gridPermissions.Rows[e.RowIndex].Cells[1].Value;
				// With no current user, SetPermission shows an error box instead of storing
				// anything.
				SetPermission(CurrentUser(), dsnName, granted);
			}

			NotifyUserChanges();
		}

		private void chkRequireSSL_CheckedChanged(object sender, EventArgs e)
		{
			UpdateUI();
            NotifyUserChanges();
		}

		private void numPort_ValueChanged(object sender, EventArgs e)
		{
			NotifyUserChanges();
		}

		private void numMaxConnections_ValueChanged(object sender, EventArgs e)
		{
			NotifyUserChanges();
		}

		#endregion

		#region Common methods
		void NotifyUserChanges()
		{
			if (!"loading settings".Equals(this.Tag) && 
                !"initialization".Equals(this.Tag))
			{
				settingsChanged = true;
			}
		}

		private void SetupDSNTableFor(pbU user)
		{
			if (user != null)
			{
				this.gridPermissions.Enabled = true;
			}
			else
			{
				this.gridPermissions.Enabled = false;
			}

			PopulateAvailableDSNs(user);
		}

		private void SetPermission(pbU user, string dsnName, Boolean granted)
		{
			if (user != null)
			{
				if (user.D().ContainsKey(dsnName))
				{
					user.D()[dsnName] = granted;
				}
				else
				{
					user.D().Add(dsnName, granted);
				}
			}
			else
			{
				MessageBox.Show("Please select a user.", owner.h(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void UpdateUI()
		{
			Boolean enableCertificate = this.chkEnableListener.Checked;

			// The port, connection limit and SSL checkbox follow the listener checkbox. The
			// certificate label and button need both the listener and SSL checkboxes.
			// txtCertificate is not disabled here.
			lblPort.Enabled = enableCertificate;
			numPort.Enabled = enableCertificate;
			lblMaxConnections.Enabled = enableCertificate;
			numMaxConnections.Enabled = enableCertificate;
			chkRequireSSL.Enabled = enableCertificate;


			Boolean enableIncoming = enableCertificate && chkRequireSSL.Checked;

			lblCertificate.Enabled = enableIncoming;
			btnSelectCertificate.Enabled = enableIncoming;
		}

		private void PopulateAvailableDSNs(pbU user)
		{
			// Rebuilt from availableDSNs on every call; for a null user it is left empty.
			gridPermissions.Rows.Clear();

			if (user != null)
			{
				foreach (string dsnName in this.availableDSNs)
				{
					Boolean allow = false;
					// A DSN is shown as granted when the key exists and its stored value is true.
					if (user.D().ContainsKey(dsnName))
					{
						allow = user.D()[dsnName];
					}

					gridPermissions.Rows.Add(dsnName, allow);
				}
			}
		}

		private pbU CurrentUser()
		{
			pbU ui;

			// The placeholder new row counts as no user, so permission edits there have no target.
			if (gridUsers.CurrentRow != null && !gridUsers.CurrentRow.IsNewRow)
			{
                ui = gridUsers.CurrentRow.Tag as pbU;
			}
			else
			{
				ui = null;
			}
			return ui;
		}

		private pbU[] GetUsersFromGrid()
		{
			List<pbU> uis = new List<pbU>();
			foreach (DataGridViewRow row in gridUsers.Rows)
			{
                pbU ui = row.Tag as pbU;

				// Rows never edited have no Tag and are left out of the saved list.
				if (!row.IsNewRow && ui != null)
				{
					uis.Add(ui);
				}
			}

			return uis.ToArray();
		}

		
		private void DeleteCurrentUser()
		{
			DataGridViewRow row = gridUsers.CurrentRow;
			if (row != null && !row.IsNewRow)
			{
                pbU ui = row.Tag as pbU;
				if (ui != null)
				{
					if (MessageBox.Show("Are you sure you want to delete the User '" + ui.l() +
						"'?", owner.h() + " - " + GetProtocol(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						gridUsers.Rows.Remove(row);
						NotifyUserChanges();
					}
				}
			}
		}

		private void CheckUserPermissions()
		{
			Dictionary<string, string> temp = new Dictionary<string, string>();
			pbU[] ueser = GetUsersFromGrid();
			int i = 0;
			while (i < ueser.Length)
			{
				pbU ui = ueser[i];
				if (string.IsNullOrEmpty(ui.l()))
				{
					throw new Exception("User name can't be empty.");
				}
				// Duplicates are detected by ui.p(), while the error message shows ui.l().
				if (temp.ContainsKey(ui.p()))
				{
					throw new Exception("A duplicate user '" + ui.l() + "' exists on the table");
				}

				temp.Add(ui.p(), ui.l());
				
				i++;
			}
		}

		private static string GetMaskedPassword(string password)
		{
			// A null password gives an empty mask, the same as an empty password.
			int length = (password == null) ? 0 : password.Length;
			var sb = new StringBuilder();
			for (int n = 0; n < length; ++n)
				sb.Append("*");
			return sb.ToString();
		}
		#endregion
            }
}
