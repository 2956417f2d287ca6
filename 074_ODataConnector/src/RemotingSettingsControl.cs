/*
 * Provides a WinForms panel for listener settings (enable, port, maximum connections, SSL
 * certificate) and for a user list with per-DSN grant checkboxes. OnLoad fills the controls from
 * RemotingSettings, and ApplySettings writes them back before starting or stopping through
 * RemotingService. The control's Tag holds "initialization" or "loading settings" while the code
 * itself changes control values, and handlers check it so those changes neither mark the settings
 * modified nor edit users. Each user row's Tag carries its OdbcUser, and the grants grid shows
 * dsnNames for the current row. AttachHost must come before any error dialog, because the captions
 * read host.P().
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ODataConnector {
    internal class RemotingSettingsControl : System.Windows.Forms.UserControl {
        private System.Windows.Forms.CheckBox enableListenerCheckBox;
        private System.Windows.Forms.NumericUpDown portUpDown;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.NumericUpDown maxConnectionsUpDown;
        private System.Windows.Forms.Label maxConnectionsLabel;
        private System.Windows.Forms.TextBox certificateTextBox;
        private System.Windows.Forms.CheckBox requireSslCheckBox;
        private System.Windows.Forms.Button browseCertificateButton;
        private System.Windows.Forms.Label certificateLabel;
        private System.Windows.Forms.GroupBox usersGroupBox;
        private System.Windows.Forms.DataGridView usersGrid;
        private System.Windows.Forms.DataGridView grantsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn userColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn passwordColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dsnColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn grantColumn;
        private System.Windows.Forms.GroupBox connectionGroupBox;
        /// <summary>
        /// Set by AttachHost. It is used only to build message box captions.
        /// </summary>
        private IRemotingHost host;
        /// <summary>
        /// Filled once by LoadDsnNames. It gives the row order of the grants grid and the DSNs
        /// granted to the default user.
        /// </summary>
        private System.Collections.Generic.List<string> dsnNames;
        private System.Windows.Forms.ContextMenuStrip usersContextMenu;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem deleteUserMenuItem;
        /// <summary>
        /// Set only by MarkModified outside the two Tag phases and cleared by AttachHost.
        /// StartOrRestartService reads it.
        /// </summary>
        private bool settingsModified;
        private System.Windows.Forms.Label messageLabel;
        /// <summary>
        /// Read only in OnLoad, so it must be set before the control first loads. When non-empty,
        /// it replaces loading with a disabled panel.
        /// </summary>
        private string unavailableMessage;
        /// <summary>
        /// Holds the value a users cell had when editing began. CellEndEdit compares against it to
        /// tell whether the password really changed.
        /// </summary>
        private object passwordBeforeEdit;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RemotingSettingsControl() {
            // Control events fired while InitializeComponent sets values, such as ValueChanged for
            // 3307 and 25, see this Tag and are ignored. The finally block clears the Tag even if
            // initialization throws.
            Tag = "initialization";
            try {
                InitializeComponent();
            }
            finally {
                Tag = null;
            }
        }

        /// <summary>
        /// The port box allows 0 to 65535. The max-connections box keeps the NumericUpDown default
        /// range of 0 to 100.
        /// </summary>
        public void InitializeComponent() {
            components = new System.ComponentModel.Container();
            connectionGroupBox = new System.Windows.Forms.GroupBox();
            certificateTextBox = new System.Windows.Forms.TextBox();
            requireSslCheckBox = new System.Windows.Forms.CheckBox();
            browseCertificateButton = new System.Windows.Forms.Button();
            certificateLabel = new System.Windows.Forms.Label();
            maxConnectionsUpDown = new System.Windows.Forms.NumericUpDown();
            maxConnectionsLabel = new System.Windows.Forms.Label();
            portUpDown = new System.Windows.Forms.NumericUpDown();
            portLabel = new System.Windows.Forms.Label();
            enableListenerCheckBox = new System.Windows.Forms.CheckBox();
            usersGroupBox = new System.Windows.Forms.GroupBox();
            grantsGrid = new System.Windows.Forms.DataGridView();
            dsnColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            grantColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            usersGrid = new System.Windows.Forms.DataGridView();
            userColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            passwordColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            usersContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            deleteUserMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            messageLabel = new System.Windows.Forms.Label();
            connectionGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(maxConnectionsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(portUpDown)).BeginInit();
            usersGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(grantsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(usersGrid)).BeginInit();
            usersContextMenu.SuspendLayout();
            SuspendLayout();
            // 
            // group_connection
            // 
            connectionGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            connectionGroupBox.Controls.Add(certificateTextBox);
            connectionGroupBox.Controls.Add(requireSslCheckBox);
            connectionGroupBox.Controls.Add(browseCertificateButton);
            connectionGroupBox.Controls.Add(certificateLabel);
            connectionGroupBox.Controls.Add(maxConnectionsUpDown);
            connectionGroupBox.Controls.Add(maxConnectionsLabel);
            connectionGroupBox.Controls.Add(portUpDown);
            connectionGroupBox.Controls.Add(portLabel);
            connectionGroupBox.Controls.Add(enableListenerCheckBox);
            connectionGroupBox.Location = new System.Drawing.Point(6, 10);
            connectionGroupBox.Name = "connectionGroupBox";
            connectionGroupBox.Size = new System.Drawing.Size(606, 107);
            connectionGroupBox.TabIndex = 0;
            connectionGroupBox.TabStop = false;
            connectionGroupBox.Text = "Connection";
            // 
            // textbox_server_ssl_ca_value
            // 
            certificateTextBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            certificateTextBox.Location = new System.Drawing.Point(177, 73);
            certificateTextBox.Name = "certificateTextBox";
            certificateTextBox.ReadOnly = true;
            certificateTextBox.Size = new System.Drawing.Size(386, 20);
            certificateTextBox.TabIndex = 4;
            // 
            // checkbox_server_ssl
            // 
            requireSslCheckBox.AutoSize = true;
            requireSslCheckBox.Location = new System.Drawing.Point(16, 48);
            requireSslCheckBox.Name = "requireSslCheckBox";
            requireSslCheckBox.Size = new System.Drawing.Size(86, 17);
            requireSslCheckBox.TabIndex = 3;
            requireSslCheckBox.Text = "Require &SSL";
            requireSslCheckBox.UseVisualStyleBackColor = true;
            requireSslCheckBox.CheckedChanged += new System.EventHandler(requireSslCheckBox_CheckedChanged);
            // 
            // button_server_ssl_ca_browse
            // 
            browseCertificateButton.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            browseCertificateButton.Location = new System.Drawing.Point(569, 71);
            browseCertificateButton.Name = "browseCertificateButton";
            browseCertificateButton.Size = new System.Drawing.Size(31, 23);
            browseCertificateButton.TabIndex = 5;
            browseCertificateButton.Text = "...";
            browseCertificateButton.UseVisualStyleBackColor = true;
            browseCertificateButton.Click += new System.EventHandler(browseCertificateButton_Click);
            // 
            // label_server_ssl_ca
            // 
            certificateLabel.AutoSize = true;
            certificateLabel.Location = new System.Drawing.Point(57, 76);
            certificateLabel.Name = "certificateLabel";
            certificateLabel.Size = new System.Drawing.Size(114, 13);
            certificateLabel.TabIndex = 47;
            certificateLabel.Text = "SSL Server Certificate:";
            certificateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // server_max_connections_value
            // 
            maxConnectionsUpDown.Location = new System.Drawing.Point(412, 19);
            maxConnectionsUpDown.Name = "maxConnectionsUpDown";
            maxConnectionsUpDown.Size = new System.Drawing.Size(60, 20);
            maxConnectionsUpDown.TabIndex = 2;
            maxConnectionsUpDown.Value = new decimal(25);
            maxConnectionsUpDown.ValueChanged += new System.EventHandler(maxConnectionsUpDown_ValueChanged);
            // 
            // label_max_connections
            // 
            maxConnectionsLabel.AutoSize = true;
            maxConnectionsLabel.Location = new System.Drawing.Point(314, 21);
            maxConnectionsLabel.Name = "maxConnectionsLabel";
            maxConnectionsLabel.Size = new System.Drawing.Size(92, 13);
            maxConnectionsLabel.TabIndex = 8;
            maxConnectionsLabel.Text = "Max &Connections:";
            maxConnectionsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericupdown_server_port_value
            // 
            portUpDown.Location = new System.Drawing.Point(213, 19);
            portUpDown.Maximum = new decimal(65535);
            portUpDown.Name = "portUpDown";
            portUpDown.Size = new System.Drawing.Size(60, 20);
            portUpDown.TabIndex = 1;
            portUpDown.Value = new decimal(3307);
            portUpDown.ValueChanged += new System.EventHandler(portUpDown_ValueChanged);
            // 
            // label_port
            // 
            portLabel.AutoSize = true;
            portLabel.Location = new System.Drawing.Point(178, 21);
            portLabel.Name = "portLabel";
            portLabel.Size = new System.Drawing.Size(29, 13);
            portLabel.TabIndex = 6;
            portLabel.Text = "P&ort:";
            portLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkbox_server_enable
            // 
            enableListenerCheckBox.AutoSize = true;
            enableListenerCheckBox.Location = new System.Drawing.Point(16, 20);
            enableListenerCheckBox.Name = "enableListenerCheckBox";
            enableListenerCheckBox.Size = new System.Drawing.Size(133, 17);
            enableListenerCheckBox.TabIndex = 0;
            enableListenerCheckBox.Text = "Enable MySQL listener";
            enableListenerCheckBox.UseVisualStyleBackColor = true;
            enableListenerCheckBox.CheckedChanged += new System.EventHandler(enableListenerCheckBox_CheckedChanged);
            // 
            // group_users
            // 
            usersGroupBox.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            usersGroupBox.Controls.Add(grantsGrid);
            usersGroupBox.Controls.Add(usersGrid);
            usersGroupBox.Location = new System.Drawing.Point(6, 123);
            usersGroupBox.Name = "usersGroupBox";
            usersGroupBox.Size = new System.Drawing.Size(606, 263);
            usersGroupBox.TabIndex = 1;
            usersGroupBox.TabStop = false;
            usersGroupBox.Text = "Users && Permissions";
            // 
            // grid_users_grants
            // 
            grantsGrid.AllowUserToAddRows = false;
            grantsGrid.AllowUserToDeleteRows = false;
            grantsGrid.AllowUserToResizeColumns = false;
            grantsGrid.AllowUserToResizeRows = false;
            grantsGrid.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            grantsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grantsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            dsnColumn,
            grantColumn});
            grantsGrid.Location = new System.Drawing.Point(251, 19);
            grantsGrid.MultiSelect = false;
            grantsGrid.Name = "grantsGrid";
            grantsGrid.RowHeadersVisible = false;
            grantsGrid.Size = new System.Drawing.Size(349, 237);
            grantsGrid.TabIndex = 1;
            grantsGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(grantsGrid_CellValueChanged);
            // 
            // columnDSNsGrid
            // 
            dsnColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dsnColumn.HeaderText = "DSN (Database)";
            dsnColumn.Name = "colDSN";
            dsnColumn.ReadOnly = true;
            // 
            // DataGridViewCheckBoxColumn3
            // 
            grantColumn.HeaderText = "Grant";
            grantColumn.Name = "colGrant";
            grantColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            grantColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            grantColumn.Width = 50;
            // 
            // grid_users
            // 
            usersGrid.AllowUserToResizeRows = false;
            usersGrid.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left);
            usersGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            usersGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            userColumn,
            passwordColumn});
            usersGrid.ContextMenuStrip = usersContextMenu;
            usersGrid.Location = new System.Drawing.Point(7, 19);
            usersGrid.MultiSelect = false;
            usersGrid.Name = "usersGrid";
            usersGrid.RowHeadersWidth = 28;
            usersGrid.Size = new System.Drawing.Size(238, 238);
            usersGrid.TabIndex = 0;
            usersGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(usersGrid_CellBeginEdit);
            usersGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(usersGrid_CellEndEdit);
            usersGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(usersGrid_KeyDown);
            usersGrid.SelectionChanged += new System.EventHandler(usersGrid_SelectionChanged);
            // 
            // columnUsername
            // 
            userColumn.HeaderText = "User";
            userColumn.Name = "colUser";
            userColumn.Width = 80;
            // 
            // columnPassword
            // 
            passwordColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            passwordColumn.HeaderText = "Password";
            passwordColumn.Name = "colPassword";
            // 
            // contextMenuStrip1
            // 
            usersContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            deleteUserMenuItem});
            usersContextMenu.Name = "usersContextMenu";
            usersContextMenu.Size = new System.Drawing.Size(108, 26);
            usersContextMenu.Opening += new System.ComponentModel.CancelEventHandler(usersContextMenu_Opening);
            // 
            // menuItemDeleteUser
            // 
            deleteUserMenuItem.Name = "menuItemDeleteUser";
            deleteUserMenuItem.Size = new System.Drawing.Size(107, 22);
            deleteUserMenuItem.Text = "&Delete";
            deleteUserMenuItem.Click += new System.EventHandler(deleteUserMenuItem_Click);
            // 
            // label_message
            // 
            messageLabel.AutoSize = true;
            messageLabel.ForeColor = System.Drawing.Color.Red;
            messageLabel.Location = new System.Drawing.Point(12, 9);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new System.Drawing.Size(50, 13);
            messageLabel.TabIndex = 3;
            messageLabel.Text = "Message";
            messageLabel.Visible = false;
            // 
            // RemotingSettingsControl
            // 
            Controls.Add(messageLabel);
            Controls.Add(usersGroupBox);
            Controls.Add(connectionGroupBox);
            Name = "RemotingSettingsControl";
            Size = new System.Drawing.Size(618, 392);
            connectionGroupBox.ResumeLayout(false);
            connectionGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(maxConnectionsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(portUpDown)).EndInit();
            usersGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(grantsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(usersGrid)).EndInit();
            usersContextMenu.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        public void AttachHost(IRemotingHost host) {
            this.host = host;
            // Attaching a host starts a fresh edit session, so edits made earlier do not force a
            // restart.
            settingsModified = false;
        }

        /// <summary>
        /// Called when the user is clicking on the Save button of the wizard.
        /// </summary>
        public bool ApplySettings(IRemotingContext context) {
            try {
                // Saving comes first. A save or validation error jumps to the catch before the
                // service is touched and leaves it in its current state.
                SaveSettings();

                bool turnOffService = !enableListenerCheckBox.Checked;
                if (!turnOffService) {
                    StartOrRestartService();
                } else {
                    StopService();
                }

                return true;
            } catch(Exception ex) {
                // The caption is the host's text plus " - Remoting". Any failure is shown here and
                // reported as false.
                MessageBox.Show(ex.Message, host.P() + " - " + GetTitleSuffix(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Returns the name of this wizard panel
        /// </summary>
        public string GetTitleSuffix() {
            string name = "Remoting";
            return name;
        }

        public void SetUnavailableMessage(string message) {
            unavailableMessage = message;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            // The message is a format string, and "{0}" becomes "ODBC Remoting". Both groups move
            // down 20 pixels to make room for the label, and the users group shrinks by 20 so its
            // bottom edge stays put.
            if (!string.IsNullOrEmpty(unavailableMessage)) {
                connectionGroupBox.Enabled = false;
                usersGroupBox.Enabled = false;
                messageLabel.Visible = true;
                messageLabel.Text = String.Format(unavailableMessage, "ODBC Remoting");
                connectionGroupBox.Top += 20;
                usersGroupBox.Top += 20;
                usersGroupBox.Height -= 20;
            } else {
                try {
                    LoadSettings();
                    UpdateControlStates();
                } catch(Exception ex) {
                    // Load errors are only shown. The panel stays usable, with whatever values
                    // were set before the failure.
                    MessageBox.Show(ex.Message, host.P(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void StartOrRestartService() {
            // When the status is Running, F is called only if something was edited. For any other
            // status, such as stopped or paused, m is called.
            if (RemotingService.B() == System.ServiceProcess.ServiceControllerStatus.Running) {
                if (settingsModified) {
                    RemotingService.F();
                }
            } else {
                RemotingService.m();
            }
        }

        private void StopService() {
            // a is called only when the status is Running. Otherwise nothing happens.
            if (RemotingService.B() == System.ServiceProcess.ServiceControllerStatus.Running) {
                RemotingService.a();
            }
        }

        private void LoadSettings() {
            try {
                Tag = "loading settings";

                #region Load Connections Setting

                // LoadDsnNames must run before LoadUsers, because the default user built there
                // loops over dsnNames.
                LoadConnectionSettings();

                #endregion
                #region Load User Accounts

                LoadDsnNames();
                LoadUsers();

                #endregion
            } catch(Exception ex) {
                // Only the message text carries over into the new exception.
                throw new Exception("LoadSetting Errors: '" + ex.Message + "'");
            }
            finally {
                Tag = null;
            }

            // This runs after the Tag is cleared, so the selection handler is not suppressed. With
            // no rows, SelectUser(null) empties and disables the grants grid.
            if (usersGrid.Rows.Count > 0) {
                usersGrid.Rows[0].Selected = true;
            } else {
                SelectUser(null);
            }
        }

        private void LoadConnectionSettings() {
            enableListenerCheckBox.Checked = RemotingSettings.i();
            // NumericUpDown throws if the stored number is outside its range (for example a
            // max-connections value of 150 against the 0 to 100 range), and OnLoad shows that as a
            // load error.
            portUpDown.Value = RemotingSettings.B();
            maxConnectionsUpDown.Value = RemotingSettings.u();
            requireSslCheckBox.Checked = RemotingSettings.j();

            CertificateEntry certificateInfo = RemotingSettings.S();
            if (certificateInfo != null) {
                certificateTextBox.Text = certificateInfo.VV();
                // The entry object itself sits in the text box Tag. The browse dialog and
                // SaveConnectionSettings read it back from there.
                certificateTextBox.Tag = certificateInfo;
            } else {
                certificateTextBox.Text = "";
                certificateTextBox.Tag = null;
            }
        }

        private void LoadUsers() {
            // Note: we first clear the table then repopulate the table
            usersGrid.Rows.Clear();

            OdbcUser[] users = RemotingSettings.a();
            // When a() gives no users and w() is false, a single "root" user granted every DSN is
            // shown instead. The ContainsKey check stops a repeated DSN name from adding the same
            // key twice.
            if (users.Length == 0 && !RemotingSettings.w()) {
                OdbcUser defaultUser = new OdbcUser();
                defaultUser.E("root");
                foreach (string dsn in dsnNames) {
                    if (!defaultUser.N().ContainsKey(dsn)) {
                        defaultUser.N().Add(dsn, true);
                    }
                }
                users = new OdbcUser[] { defaultUser };
            }

            foreach (OdbcUser user in users) {
                System.Windows.Forms.DataGridViewRow row =
                    usersGrid.Rows[usersGrid.Rows.Add(user.a(), MaskPassword(user.H()))];
                row.Tag = user;
            }
        }

        private void LoadDsnNames() {
            // The list is read from RemotingSettings only once per control instance. Later loads
            // reuse it.
            if (dsnNames == null) {
                dsnNames = new List<string>();
                dsnNames.AddRange(RemotingSettings.C());
            }
        }

        private void SaveSettings() {
            #region Save Connection Settings

            try {
                // Connection settings are written before users, so a user validation error still
                // leaves the connection part saved.
                SaveConnectionSettings();
            } catch(Exception ex) {
                throw new Exception("Save Connections Settings error, '" + ex.Message + "'");
            }

            #endregion
            #region Save User Accounts

            try {
                SaveUsers();
            } catch(Exception ex) {
                throw new Exception("Save Users & Permissions error: '" + ex.Message + "'");
            }

            #endregion
        }

        private void SaveConnectionSettings() {
            // j(true) is called every time, before the other values.
            RemotingSettings.j(true);
            RemotingSettings.i(enableListenerCheckBox.Checked);
            RemotingSettings.G((int)portUpDown.Value);
            RemotingSettings.a((int)maxConnectionsUpDown.Value);
            RemotingSettings.E(requireSslCheckBox.Checked);
            // The stored certificate is the Tag entry only while SSL is required. A cleared
            // checkbox stores null even if an entry was chosen.
            if (requireSslCheckBox.Checked) {
                CertificateEntry certificateInfo = certificateTextBox.Tag as CertificateEntry;
                if (certificateInfo != null) {
                    RemotingSettings.K(certificateInfo);
                } else {
                    RemotingSettings.K(null);
                }
            } else {
                RemotingSettings.K(null);
            }
        }

        private void SaveUsers() {
            // Validation throws before H is called, so invalid users write nothing.
            ValidateUsers();

            RemotingSettings.H(GetUsers());
        }

        private string EncodePassword(string password) {
            string encoded;
            // If PasswordCodec.G fails, the password is kept as typed. A null password stays null.
            return (password != null && PasswordCodec.G(password, out encoded)) ? encoded : password;
        }

        private void browseCertificateButton_Click(object sender, EventArgs e) {
            CertificateEntry certificateInfo = certificateTextBox.Tag as CertificateEntry;
            CertificateDialog browseCertificateDlg = new CertificateDialog(certificateInfo, 3);
            DialogResult result = browseCertificateDlg.ShowDialog(this);

            // A cancelled dialog, or OK with no selection, leaves the current entry and the
            // modified flag as they were.
            if (result == DialogResult.OK && browseCertificateDlg.X() != null) {
                certificateTextBox.Tag = browseCertificateDlg.X();
                certificateTextBox.Text = browseCertificateDlg.X().VV();
                MarkModified();
            }
        }

        private void enableListenerCheckBox_CheckedChanged(object sender, EventArgs e) {
            UpdateControlStates();

            MarkModified();
        }

        private void usersGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
            passwordBeforeEdit = usersGrid[e.ColumnIndex, e.RowIndex].Value;
        }

        private void usersGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            if ("loading settings".Equals(this.Tag))
                return;

            // A row gets its OdbcUser on its first edit. Rows never edited keep a null Tag, and
            // GetUsers and DeleteSelectedUser skip them.
            if (usersGrid.CurrentCell != null) {
                OdbcUser user = usersGrid.CurrentRow.Tag as OdbcUser;
                if (user == null) {
                    user = new OdbcUser();
                    usersGrid.CurrentRow.Tag = user;
                }
                if (e.ColumnIndex == 0) {
                    user.E(usersGrid.CurrentCell.Value as string);
                } else if (e.ColumnIndex == 1 && !Equals(usersGrid.CurrentCell.Value, passwordBeforeEdit)) {
                    string password = usersGrid.CurrentCell.Value as string;
                    user.C(EncodePassword(password));
                    usersGrid.CurrentCell.Value = MaskPassword(password);
                }
            }
            // This runs even when there is no current cell.
            MarkModified();
        }

        private void usersGrid_SelectionChanged(object sender, EventArgs e) {
            if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
                return;

            SelectUser(GetSelectedUser());
        }

        private void usersGrid_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Delete) {
                // The key is marked handled so deletion goes through the confirmation in
                // DeleteSelectedUser.
                e.Handled = true;
                DeleteSelectedUser();
            }
        }

        private void usersContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            DataGridViewRow row = usersGrid.CurrentRow;
            // The menu is disabled when there is no current row or when it is the blank new-row
            // placeholder.
            usersContextMenu.Enabled = (row != null && !row.IsNewRow);
        }

        private void deleteUserMenuItem_Click(object sender, EventArgs e) {
            DeleteSelectedUser();
        }

        private void grantsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
                return;

            // Only the Grant column (index 1) changes a user. The cast relies on LoadGrants having
            // stored a bool in that cell.
            if (e.ColumnIndex == 1 && e.RowIndex > -1 && e.RowIndex < grantsGrid.Rows.Count) {
                string dsn = grantsGrid.Rows[e.RowIndex].Cells[0].Value as string;
                bool granted = (bool)grantsGrid.Rows[e.RowIndex].Cells[1].Value;
                SetGrant(GetSelectedUser(), dsn, granted);
            }

            MarkModified();
        }

        private void requireSslCheckBox_CheckedChanged(object sender, EventArgs e) {
            MarkModified();
            UpdateControlStates();
        }

        private void portUpDown_ValueChanged(object sender, EventArgs e) {
            MarkModified();
        }

        private void maxConnectionsUpDown_ValueChanged(object sender, EventArgs e) {
            MarkModified();
        }

        private void MarkModified() {
            // Programmatic changes during construction or loading do not count as edits.
            if (!"loading settings".Equals(this.Tag)
                    && !"initialization".Equals(this.Tag)) {
                settingsModified = true;
            }
        }

        /// <summary>
        /// A null user disables the grants grid, and LoadGrants(null) leaves it empty.
        /// </summary>
        private void SelectUser(OdbcUser user) {
            if (user != null) {
                grantsGrid.Enabled = true;
            } else {
                grantsGrid.Enabled = false;
            }

            LoadGrants(user);
        }

        private void SetGrant(OdbcUser user, string dsn, bool granted) {
            if (user != null) {
                if (user.N().ContainsKey(dsn)) {
                    user.N()[dsn] = granted;
                } else {
                    user.N().Add(dsn, granted);
                }
            } else {
                // A grant change with no user selected is not stored. The checkbox keeps its new
                // state until the grid is reloaded.
                System.Windows.Forms.MessageBox.Show("Please select a user.", host.P(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UpdateControlStates() {
            // The certificate label and button need both the listener and SSL. With the listener
            // on and SSL off, port and max connections are enabled but the browse button is not.
            bool enabled = enableListenerCheckBox.Checked;

            portLabel.Enabled = enabled;
            portUpDown.Enabled = enabled;
            maxConnectionsLabel.Enabled = enabled;
            maxConnectionsUpDown.Enabled = enabled;

            requireSslCheckBox.Enabled = enabled;
            bool inner = requireSslCheckBox.Checked;

            certificateLabel.Enabled = enabled && inner;
            browseCertificateButton.Enabled = enabled && inner;
        }

        private void LoadGrants(OdbcUser user) {
            grantsGrid.Rows.Clear();
            if (user != null) {
                // Rows follow dsnNames order. A DSN that has no dictionary entry shows unchecked.
                foreach (string dsn in dsnNames) {
                    bool granted = false;
                    // A dictionary entry shows with its stored value, so one stored as false by
                    // SetGrant stays unchecked.
                    if (user != null && user.N().ContainsKey(dsn)) {
                        granted = user.N()[dsn];
                    }

                    grantsGrid.Rows.Add(dsn, granted);
                }
            }
        }

        private OdbcUser GetSelectedUser() {
            // Returns null for the placeholder row and for rows whose Tag holds no OdbcUser.
            if (usersGrid.CurrentRow != null && !usersGrid.CurrentRow.IsNewRow) {
                return usersGrid.CurrentRow.Tag as OdbcUser;
            } else {
                return null;
            }
        }

        private OdbcUser[] GetUsers() {
            List<OdbcUser> userAccounts = new List<OdbcUser>();

            // The order follows the grid rows. Placeholder rows and rows never edited are left
            // out.
            foreach (DataGridViewRow row in usersGrid.Rows) {
                OdbcUser user = (row.Tag as OdbcUser);
                if (!row.IsNewRow && user != null) {
                    userAccounts.Add(user);
                }
            }

            return userAccounts.ToArray();
        }

        private void DeleteSelectedUser() {
            DataGridViewRow row = usersGrid.CurrentRow;
            // Only rows with an OdbcUser can be deleted this way, and only after the user confirms
            // with Yes.
            if (row != null && !row.IsNewRow) {
                OdbcUser user = row.Tag as OdbcUser;
                if (user != null) {
                    if (System.Windows.Forms.MessageBox.Show("Are you sure you want to delete the User '" 
                        + user.a() + "'?", host.P() + " - " + GetTitleSuffix(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
                        usersGrid.Rows.Remove(row);
                        MarkModified();
                    }
                }
            }
        }

        private void ValidateUsers() {
            Dictionary<string, string> table = new Dictionary<string, string>();

            OdbcUser[] userAccounts = GetUsers();
            foreach (OdbcUser user in userAccounts) {
                // The first empty name or repeated i() key stops validation with an exception. Two
                // rows whose i() values match fail on the second.
                if (String.IsNullOrEmpty(user.a())) {
                    throw new Exception("User name can't be empty.");
                }

                if (table.ContainsKey(user.i())) {
                    throw new Exception("A duplicate user '" + user.a() + "' exists on the table");
                }

                table.Add(user.i(), user.a());
            }
        }

        /// <summary>
        /// A null password gives "", and "secret" gives "******".
        /// </summary>
        private static string MaskPassword(string password) {
            int length = (password == null ? 0 : password.Length);
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for(int i = 0; i < length; ++i) {
                builder.Append("*");
            }

            return builder.ToString();
        }

    }
}
