/*
 * Presents a settings page with a connection group (enable flag, port, connection limit, SSL
 * requirement and certificate) and two linked grids: users on the left, per-DSN grants for the
 * selected user on the right. OnLoad pulls values from ConnectionConfig into the controls;
 * ApplySettings writes them back, then calls into MySqlService depending on the enable box. Each
 * user row keeps its GrantEntry in Row.Tag, and the chosen certificate lives in
 * txtSslCertificate.Tag. The control's own Tag is a mode flag, "initialization" or "loading
 * settings", that handlers check so programmatic changes are not taken as user edits.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.ServiceProcess;
using System.Management;
using Microsoft.Win32;
using System.Windows.Forms;

namespace App.Session
{
    internal class RemotingSettingsControl : System.Windows.Forms.UserControl  
        {
        private CheckBox chkEnableListener;
        private NumericUpDown numPort;
        private Label lblPort;
        private NumericUpDown numMaxConnections;
        private Label lblMaxConnections;
        private TextBox txtSslCertificate;
        private CheckBox chkRequireSsl;
        private Button btnSelectCertificate;
        private Label lblSslCertificate;
        private GroupBox grpUsers;
        private DataGridView gridUsers;
        private DataGridView gridPermissions;
        private DataGridViewTextBoxColumn colUser;
        private DataGridViewTextBoxColumn colPassword;
        private DataGridViewTextBoxColumn colDsn;
        private DataGridViewCheckBoxColumn colGrant;
        private GroupBox grpConnection;
        /// <summary>
        /// Set by SetHost; message boxes read host.r() for their captions, so it must be set before
        /// a load or apply error is reported.
        /// </summary>
        private ConfigurationHost host;
        /// <summary>
        /// DSN names that become rows of the permissions grid, filled once by LoadDsnNames.
        /// </summary>
        private List<string> dsnNames;
        private ContextMenuStrip menuUser;
        private IContainer components;
        private ToolStripMenuItem menuItemDeleteUser;
        /// <summary>
        /// True once anything is edited outside initialization or loading; it only decides whether
        /// t() is called for a running service on apply.
        /// </summary>
        private Boolean settingsChanged;
        private Label lblMessage;
        /// <summary>
        /// Format string from SetLoadError; when non-empty, OnLoad shows it with {0} replaced by
        /// "ODBC Remoting" instead of loading settings.
        /// </summary>
        private String loadError;

        public RemotingSettingsControl()
        {
            // Marks construction so MarkChanged and the selection and permission handlers ignore
            // events raised while controls are built.
            this.Tag = "initialization";
            try
            {
                this.InitializeComponent();
            }
            finally
            {
                this.Tag = null;
            }
        }

        /// <summary>
        /// Builds the control tree and wires every handler, with layout suspended until all
        /// children are added and sized.
        /// </summary>
        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpConnection = new System.Windows.Forms.GroupBox();
            this.txtSslCertificate = new System.Windows.Forms.TextBox();
            this.chkRequireSsl = new System.Windows.Forms.CheckBox();
            this.btnSelectCertificate = new System.Windows.Forms.Button();
            this.lblSslCertificate = new System.Windows.Forms.Label();
            this.numMaxConnections = new System.Windows.Forms.NumericUpDown();
            this.lblMaxConnections = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.lblPort = new System.Windows.Forms.Label();
            this.chkEnableListener = new System.Windows.Forms.CheckBox();
            this.grpUsers = new System.Windows.Forms.GroupBox();
            this.gridPermissions = new System.Windows.Forms.DataGridView();
            this.colDsn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colGrant = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.gridUsers = new System.Windows.Forms.DataGridView();
            this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.menuUser = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
            this.lblMessage = new System.Windows.Forms.Label();
            this.grpConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxConnections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            this.grpUsers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPermissions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridUsers)).BeginInit();
            this.menuUser.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpConnection
            // 
            this.grpConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpConnection.Controls.Add(this.txtSslCertificate);
            this.grpConnection.Controls.Add(this.chkRequireSsl);
            this.grpConnection.Controls.Add(this.btnSelectCertificate);
            this.grpConnection.Controls.Add(this.lblSslCertificate);
            this.grpConnection.Controls.Add(this.numMaxConnections);
            this.grpConnection.Controls.Add(this.lblMaxConnections);
            this.grpConnection.Controls.Add(this.numPort);
            this.grpConnection.Controls.Add(this.lblPort);
            this.grpConnection.Controls.Add(this.chkEnableListener);
            this.grpConnection.Location = new System.Drawing.Point(6, 10);
            this.grpConnection.Name = "grpConnection";
            this.grpConnection.Size = new System.Drawing.Size(606, 107);
            this.grpConnection.TabIndex = 0;
            this.grpConnection.TabStop = false;
            this.grpConnection.Text = "Connection";
            // 
            // txtSslCertificate
            // 
            this.txtSslCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSslCertificate.Location = new System.Drawing.Point(177, 73);
            this.txtSslCertificate.Name = "txtSslCertificate";
            this.txtSslCertificate.ReadOnly = true;
            this.txtSslCertificate.Size = new System.Drawing.Size(386, 20);
            this.txtSslCertificate.TabIndex = 4;
            // 
            // chkRequireSsl
            // 
            this.chkRequireSsl.AutoSize = true;
            this.chkRequireSsl.Location = new System.Drawing.Point(16, 48);
            this.chkRequireSsl.Name = "chkRequireSsl";
            this.chkRequireSsl.Size = new System.Drawing.Size(86, 17);
            this.chkRequireSsl.TabIndex = 3;
            this.chkRequireSsl.Text = "Require &SSL";
            this.chkRequireSsl.UseVisualStyleBackColor = true;
            this.chkRequireSsl.CheckedChanged += new System.EventHandler(this.OnRequireSslCheckedChanged);
            // 
            // btnSelectCertificate
            // 
            this.btnSelectCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectCertificate.Location = new System.Drawing.Point(569, 71);
            this.btnSelectCertificate.Name = "btnSelectCertificate";
            this.btnSelectCertificate.Size = new System.Drawing.Size(31, 23);
            this.btnSelectCertificate.TabIndex = 5;
            this.btnSelectCertificate.Text = "...";
            this.btnSelectCertificate.UseVisualStyleBackColor = true;
            this.btnSelectCertificate.Click += new System.EventHandler(this.OnSelectCertificateClick);
            // 
            // lblSslCertificate
            // 
            this.lblSslCertificate.AutoSize = true;
            this.lblSslCertificate.Location = new System.Drawing.Point(57, 76);
            this.lblSslCertificate.Name = "lblSslCertificate";
            this.lblSslCertificate.Size = new System.Drawing.Size(114, 13);
            this.lblSslCertificate.TabIndex = 47;
            this.lblSslCertificate.Text = "SSL Server Certificate:";
            this.lblSslCertificate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numMaxConnections
            // 
            this.numMaxConnections.Location = new System.Drawing.Point(412, 19);
            this.numMaxConnections.Name = "numMaxConnections";
            this.numMaxConnections.Size = new System.Drawing.Size(60, 20);
            this.numMaxConnections.TabIndex = 2;
            this.numMaxConnections.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.numMaxConnections.ValueChanged += new System.EventHandler(this.OnMaxConnectionsValueChanged);
            // 
            // lblMaxConnections
            // 
            this.lblMaxConnections.AutoSize = true;
            this.lblMaxConnections.Location = new System.Drawing.Point(314, 21);
            this.lblMaxConnections.Name = "lblMaxConnections";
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
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(60, 20);
            this.numPort.TabIndex = 1;
            this.numPort.Value = new decimal(new int[] {
            3307,
            0,
            0,
            0});
            this.numPort.ValueChanged += new System.EventHandler(this.OnPortValueChanged);
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(178, 21);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(29, 13);
            this.lblPort.TabIndex = 6;
            this.lblPort.Text = "P&ort:";
            this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkEnableListener
            // 
            this.chkEnableListener.AutoSize = true;
            this.chkEnableListener.Location = new System.Drawing.Point(16, 20);
            this.chkEnableListener.Name = "chkEnableListener";
            this.chkEnableListener.Size = new System.Drawing.Size(133, 17);
            this.chkEnableListener.TabIndex = 0;
            this.chkEnableListener.Text = "Enable MySQL listener";
            this.chkEnableListener.UseVisualStyleBackColor = true;
            this.chkEnableListener.CheckedChanged += new System.EventHandler(this.OnEnableListenerCheckedChanged);
            // 
            // grpUsers
            // 
            this.grpUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpUsers.Controls.Add(this.gridPermissions);
            this.grpUsers.Controls.Add(this.gridUsers);
            this.grpUsers.Location = new System.Drawing.Point(6, 123);
            this.grpUsers.Name = "grpUsers";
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
            this.colDsn,
            this.colGrant});
            this.gridPermissions.Location = new System.Drawing.Point(251, 19);
            this.gridPermissions.MultiSelect = false;
            this.gridPermissions.Name = "gridPermissions";
            this.gridPermissions.RowHeadersVisible = false;
            this.gridPermissions.Size = new System.Drawing.Size(349, 237);
            this.gridPermissions.TabIndex = 1;
            this.gridPermissions.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnPermissionsCellValueChanged);
            // 
            // colDsn
            // 
            this.colDsn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colDsn.HeaderText = "DSN (Database)";
            this.colDsn.Name = "colDSN";
            this.colDsn.ReadOnly = true;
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
            this.gridUsers.ContextMenuStrip = this.menuUser;
            this.gridUsers.Location = new System.Drawing.Point(7, 19);
            this.gridUsers.MultiSelect = false;
            this.gridUsers.Name = "gridUsers";
            this.gridUsers.RowHeadersWidth = 28;
            this.gridUsers.Size = new System.Drawing.Size(238, 238);
            this.gridUsers.TabIndex = 0;
            this.gridUsers.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnUsersCellEndEdit);
            this.gridUsers.SelectionChanged += new System.EventHandler(this.OnUsersSelectionChanged);
            this.gridUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnUsersKeyDown);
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
            // menuUser
            // 
            this.menuUser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDeleteUser});
            this.menuUser.Name = "menuUser";
            this.menuUser.Size = new System.Drawing.Size(108, 26);
            this.menuUser.Opening += new System.ComponentModel.CancelEventHandler(this.OnUserMenuOpening);
            // 
            // menuItemDeleteUser
            // 
            this.menuItemDeleteUser.Name = "menuItemDeleteUser";
            this.menuItemDeleteUser.Size = new System.Drawing.Size(107, 22);
            this.menuItemDeleteUser.Text = "&Delete";
            this.menuItemDeleteUser.Click += new System.EventHandler(this.OnDeleteUserClick);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.ForeColor = System.Drawing.Color.Red;
            this.lblMessage.Location = new System.Drawing.Point(12, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(50, 13);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "Message";
            this.lblMessage.Visible = false;
            // 
            // RemotingSettingsControl
            // 
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.grpUsers);
            this.Controls.Add(this.grpConnection);
            this.Name = "RemotingSettingsControl";
            this.Size = new System.Drawing.Size(618, 392);
            this.grpConnection.ResumeLayout(false);
            this.grpConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxConnections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            this.grpUsers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridPermissions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridUsers)).EndInit();
            this.menuUser.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Also clears settingsChanged, so edits count only from this point on.
        /// </summary>
        public void SetHost(ConfigurationHost configurationHost)
        {
            host = configurationHost;
            settingsChanged = false;
        }

        /// <summary>
        /// Saves before any service call, so a save failure skips the service step. Any exception
        /// is shown in a message box and becomes false; true means both save and service step
        /// finished.
        /// </summary>
        public  bool ApplySettings(ApplyContext context)
        {
            try
            {
                SaveSettings();

                if (chkEnableListener.Checked)
                {
                    StartOrRestartService();
                }
                else
                {
                    StopService();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, host.r() + " - " + GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return false;
        }

        public  String GetCaption()
        {
            String caption = "Remoting";
            return caption;
        }

        public void SetLoadError(String message)
        {
            loadError = message;
        }

        /// <summary>
        /// With a load error, both groups are disabled and the red message is shown. The groups
        /// move down 20 pixels and grpUsers shrinks by 20 so its bottom edge stays put. Otherwise
        /// settings load and control states are applied; load failures are shown, not thrown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!string.IsNullOrEmpty(loadError))
            {
                grpConnection.Enabled = false;
                grpUsers.Enabled = false;
                lblMessage.Visible = true;
                lblMessage.Text = string.Format(loadError, "ODBC Remoting");

                grpConnection.Top += 20;
                grpUsers.Top += 20;
                grpUsers.Height -= 20;
            }
            else
            {
                try
                {
                    LoadSettings();
                    UpdateControlStates();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message, host.r(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void StartOrRestartService()
        {
            // When Q() equals Running, t() is called only if settingsChanged is set; any other
            // status calls G().
            if (MySqlService.Q() == ServiceControllerStatus.Running)
            {
                if (settingsChanged)
                {
                    MySqlService.t();
                }
            }
            else
            {
                MySqlService.G();
            }
        }

        /// <summary>
        /// Calls c() only when Q() equals Running; any other status makes this a no-op.
        /// </summary>
        private void StopService()
        {
            if (MySqlService.Q() == ServiceControllerStatus.Running)
            {
                MySqlService.c();
            }
        }

        /// <summary>
        /// Runs in "loading settings" mode. DSN names must load before users, because LoadUsers
        /// grants a default entry every DSN name. Errors are rethrown with a "LoadSetting Errors"
        /// prefix, and Tag is cleared either way.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                Tag = "loading settings";
                LoadConnectionSettings();
                LoadDsnNames();
                LoadUsers();
            }
            catch (Exception ex)
            {
                throw new Exception("LoadSetting Errors: '" + ex.Message + "'");
            }
            finally
            {
                Tag = null;
            }
            // Row selection happens after Tag is cleared, so the selection handler is not
            // suppressed; with no users, the permissions grid is emptied and disabled.
            if (gridUsers.Rows.Count>0)
            {
                gridUsers.Rows[0].Selected = true;
            }
            else
            {
                ShowPermissions(null);
            }
        }

        /// <summary>
        /// The certificate object stays in txtSslCertificate.Tag while its L() text is shown;
        /// SaveConnectionSettings reads the Tag, not the text.
        /// </summary>
        private void LoadConnectionSettings()
        {
            chkEnableListener.Checked = ConnectionConfig.R();
            numPort.Value = ConnectionConfig.t();
            numMaxConnections.Value = ConnectionConfig.i();
            chkRequireSsl.Checked = ConnectionConfig.A();
            
            CertificateItem msqlSslPfx= ConnectionConfig.h();
            if (msqlSslPfx != null)
            {
                txtSslCertificate.Text = msqlSslPfx.L();
                txtSslCertificate.Tag = msqlSslPfx;
            }
            else
            {
                txtSslCertificate.Text = "";
                txtSslCertificate.Tag = null;
            }
        }

        /// <summary>
        /// Each row shows v() and a masked h(), with the GrantEntry in Row.Tag. If none are stored
        /// and k() is false, one entry is built with "root" passed to N and every DSN granted: DSNs
        /// "A" and "B" give {A: true, B: true}.
        /// </summary>
        private void LoadUsers()
        {
            gridUsers.Rows.Clear();

            GrantEntry[] users = ConnectionConfig.Q();
            
            if(users.Length==0)
            {
                if(!ConnectionConfig.k())
                {
                    GrantEntry master = new GrantEntry();
                    master.N("root");
                    foreach (String dsn in dsnNames)
                    {
                        // Guards against a repeated name in dsnNames, which would make Add throw.
                        if (!master.i().ContainsKey(dsn))
                        {
                            master.i().Add(dsn, true);
                        }
                    }
                    users = new GrantEntry[] { master };
                }
            }

            foreach (GrantEntry user in users)
            {
                DataGridViewRow row = gridUsers.Rows[gridUsers.Rows.Add(user.v(), MaskPassword(user.h()))];
                row.Tag = user;
            }
        }

        private void LoadDsnNames()
        {
            // Filled only on the first call; later loads reuse the first list.
            if (dsnNames == null)
            {
                dsnNames = new List<string>();
                dsnNames.AddRange(ConnectionConfig.d());
            }
        }

        /// <summary>
        /// Connection settings are written first; if that step throws, users are not saved. Each
        /// step's error is rethrown with a prefix naming the step.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                SaveConnectionSettings();
            }
            catch (Exception ex)
            {
                throw new Exception("Save Connections Settings error, '" + ex.Message + "'");
            }

            try
            {
                SaveUsers();
            }
            catch (Exception ex)
            {
                throw new Exception("Save Users & Permissions error: '" + ex.Message + "'");
            }
        }

        private void SaveConnectionSettings()
        {
            ConnectionConfig.o(true);
            ConnectionConfig.t(chkEnableListener.Checked);
            ConnectionConfig.W((Int32)numPort.Value);
            ConnectionConfig.Y((Int32)numMaxConnections.Value);
            ConnectionConfig.m(chkRequireSsl.Checked);

            // A certificate is passed to c() only when SSL is required and one was chosen; every
            // other case passes null.
            if (chkRequireSsl.Checked)
            {
                CertificateItem msqlSslPfx = txtSslCertificate.Tag as CertificateItem;

                if (msqlSslPfx != null)
                {
                    ConnectionConfig.c(msqlSslPfx);
                }
                else
                {
                    ConnectionConfig.c(null);
                }
            }
            else
            {
                ConnectionConfig.c(null);
            }
        }

        private void SaveUsers()
        {
            // Validation runs before users are written, so an empty or duplicate name leaves
            // stored users unchanged, though SaveSettings has already written connection settings.
            ValidateUsers();
            ConnectionConfig.i(GetUsers());
        }
 
        /// <summary>
        /// Null passes through; otherwise returns TextProtector.F's output when F returns true,
        /// else the input unchanged.
        /// </summary>
        private String UnprotectPassword(String password)
        {
            String userPwd;
            if (password == null || !TextProtector.F(password, out userPwd))
            {
                return password;
            }
            else
            {
                return userPwd;
            }
        }

 
        private void OnSelectCertificateClick(object sender, EventArgs e)
        {
            CertificateItem msqlSslPfx = txtSslCertificate.Tag as CertificateItem;
            // The current certificate is passed in; the Tag and text change only when the dialog
            // returns OK with a non-null p().
            CertificateSelectionDialog udfDlg = new CertificateSelectionDialog(msqlSslPfx,3);

            DialogResult dr = udfDlg.ShowDialog(this);
            if (dr == DialogResult.OK && udfDlg.p()!=null)
            {
                txtSslCertificate.Tag = udfDlg.p();
                txtSslCertificate.Text = udfDlg.p().L();

                MarkChanged();
            }
        }

        private void OnEnableListenerCheckedChanged(object sender, EventArgs e)
        {
            UpdateControlStates();
            MarkChanged();
        }

        /// <summary>
        /// Ignored while loading. A row without an entry gets a new GrantEntry here, which is how
        /// added rows become users. Column 0 passes the cell text to N; column 1 is the password.
        /// Typing text equal to the current mask, such as "****" for a four-character password,
        /// keeps the stored password.
        /// </summary>
        private void OnUsersCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if ("loading settings".Equals(Tag))
            {
                return;
            }

            if (gridUsers.CurrentCell != null)
            {
                GrantEntry user = gridUsers.CurrentRow.Tag as GrantEntry;
                if (user == null)
                {
                    user = new GrantEntry();
                    gridUsers.CurrentRow.Tag = user;
                }

                if (e.ColumnIndex == 0)
                {
                    user.N(gridUsers.CurrentCell.Value as string);
                }
                else if (e.ColumnIndex == 1)
                {
                    // A changed value is stored unprotected if possible; an unchanged mask keeps the
                    // stored password. The cell then shows the mask, for example "abc" as "***".
                    String userPwd = gridUsers.CurrentCell.Value as string;
                    if (userPwd != MaskPassword(user.h()))
                    {
                        user.i(UnprotectPassword(userPwd));
                    }
                    gridUsers.CurrentCell.Value = MaskPassword(userPwd);
                }
            }

            MarkChanged();
        }

        private void OnUsersSelectionChanged(object sender, EventArgs e)
        {
            // Skipped in both modes so programmatic row changes do not refill the permissions
            // grid.
            if ("loading settings".Equals(Tag) || "initialization".Equals(Tag))
            {
                return;
            }

            ShowPermissions(GetSelectedUser());
        }

        private void OnUsersKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                DeleteSelectedUser();
            }
        }

        private void OnUserMenuOpening(object sender , CancelEventArgs e)
        {
            DataGridViewRow dgvr = gridUsers.CurrentRow;
            // The menu is disabled on the placeholder new row and when there is no current row.
            menuUser.Enabled = (dgvr != null && !dgvr.IsNewRow);
        }

        private void OnDeleteUserClick(object sender, EventArgs e)
        {
            DeleteSelectedUser();
        }

        private void OnPermissionsCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if ("loading settings".Equals(Tag) || "initialization".Equals(Tag))
            {
                return;
            }

            // Only Grant-column changes on a real row are applied. The DSN comes from column 0,
            // and the grant goes to the selected user, or a prompt appears if none is selected.
            if (e.ColumnIndex == 1
                && e.RowIndex > -1
                && e.RowIndex < gridPermissions.Rows.Count)
            {
                String dsn = gridPermissions.Rows[e.RowIndex].Cells[0].Value as String;
                Boolean grant = (Boolean)gridPermissions.Rows[e.RowIndex].Cells[1].Value;
                

                SetGrant(GetSelectedUser(),dsn,grant);
            }

            MarkChanged();
        }
 

        private void OnRequireSslCheckedChanged(object sender, EventArgs e)
        {
            MarkChanged();
            UpdateControlStates();
        }
 
        private void OnPortValueChanged(object sender, EventArgs e)
        {
            MarkChanged();
        }

        private void OnMaxConnectionsValueChanged(object sender, EventArgs e)
        {
            MarkChanged();
        }

        private void MarkChanged()
        {
            // Changes made during initialization or loading are not user edits and leave the flag
            // alone.
            if ("loading settings".Equals(Tag) || "initialization".Equals(Tag))
            {
                return;
            }
            settingsChanged = true;
        }

        private void ShowPermissions(GrantEntry user)
        {
            if (user != null)
            {
                gridPermissions.Enabled = true;
            }
            else
            {
                gridPermissions.Enabled = false;
            }

            FillPermissions(user);
        }

        /// <summary>
        /// Adds the DSN key or overwrites it, so toggles keep one entry per DSN; with no user, it
        /// only shows a message.
        /// </summary>
        private void SetGrant(GrantEntry user, String dsn, Boolean grant)
        {
            if (user != null)
            {
                if (user.i().ContainsKey(dsn))
                {
                    user.i()[dsn] = grant;
                }
                else
                {
                    user.i().Add(dsn, grant);
                }
            }
            else
            {
                MessageBox.Show("Please select a user.", host.r(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateControlStates()
        {
            // Port, limit and SSL controls follow the enable box; the certificate label and button
            // also need Require SSL checked. The read-only text box isn't toggled.
            Boolean check = chkEnableListener.Checked;

            lblPort.Enabled = check;
            numPort.Enabled = check;
            lblMaxConnections.Enabled = check;
            numMaxConnections.Enabled = check;
            chkRequireSsl.Enabled = check;
            lblSslCertificate.Enabled = (check && chkRequireSsl.Checked);
            btnSelectCertificate.Enabled = (check && chkRequireSsl.Checked);
        }

        private void FillPermissions(GrantEntry user)
        {
            gridPermissions.Rows.Clear();

            if (user != null)
            {
                // One row per DSN in dsnNames order; a DSN missing from the map shows unchecked.
                // For example, map {A: true} over DSNs A and B gives A checked and B clear.
                foreach (String dsn in dsnNames)
                {
                    Boolean grant = false;
                    // Granted means the key is present and its stored bool is true.
                    if (user != null && user.i().ContainsKey(dsn))
                    {
                        grant = (Boolean)user.i()[dsn];
                    }
                    gridPermissions.Rows.Add(dsn,grant);
                }
            }
        }

        private GrantEntry GetSelectedUser()
        {
            // Returns null on the new-row placeholder and on a row not yet given an entry by
            // OnUsersCellEndEdit.
            if (gridUsers.CurrentRow != null 
                && !gridUsers.CurrentRow.IsNewRow)
            {
                return gridUsers.CurrentRow.Tag as GrantEntry;
            }
            return null;
        }
 
        private GrantEntry [] GetUsers()
        {
            List<GrantEntry> users = new List<GrantEntry>();
            foreach (DataGridViewRow row in gridUsers.Rows)
            {
                GrantEntry u = row.Tag as GrantEntry;
                // Skips the new-row placeholder and rows never edited, since those carry no entry.
                if (!row.IsNewRow && u!=null)
                {
                    users.Add(u);
                }
            }
            return users.ToArray();
        }

        private void DeleteSelectedUser()
        {
            DataGridViewRow dgvr = gridUsers.CurrentRow;
            if (dgvr!=null && ! dgvr.IsNewRow)
            {
                GrantEntry u = dgvr.Tag as GrantEntry;
                if (u != null)
                {
                    // Removes the row only after a Yes; rows without an entry are ignored.
                    if (MessageBox.Show("Are you sure you want to delete the User '" + u.v() + "'?"
                        , host.r() + " - " + GetCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    {
                        gridUsers.Rows.Remove(dgvr);
                        MarkChanged();
                    }
                }
            }
        }

        private void ValidateUsers()
        {
            Dictionary<String,String> uniqU = new Dictionary<string,string>();
            GrantEntry[] users = GetUsers();
            for (int i = 0; i < users.Length; i++)
            {
                GrantEntry u = users[i];
                // Checked in grid order; the first empty v() or repeated c() key throws, with the
                // message showing v().
                if (String.IsNullOrEmpty(u.v()))
                {
                    throw new Exception("User name can't be empty.");
                }
                if (uniqU.ContainsKey(u.c()))
                {
                    throw new Exception("A duplicate user '"+u.v()+"' exists on the table");
                }
                uniqU.Add(u.c(), u.v());
            }
        }

        private static String MaskPassword(String password)
        {
            // One '*' per character, with null giving an empty string: "secret" becomes "******".
            int num = (password == null ? 0 : password.Length);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < num; i++)
            {
                stringBuilder.Append("*");
            }

            return stringBuilder.ToString();
        }

    }
}
