/*
 * A WinForms settings panel that loads listener options, users and per-DSN grants from nWu into
 * controls, lets them be edited, and writes them back on save before starting or stopping a
 * service through nOA. The string in this.Tag works as a mode flag shared by the handlers: it is
 * "initialization" during InitializeComponent and "loading settings" during LoadData. While either
 * is set, OnChanged and most grid handlers do nothing, so filling the controls does not mark the
 * page dirty. Each user row keeps its nWg in row.Tag, and the password column shows only asterisks
 * while the real value stays on that object. visualService, set by SetModel, supplies the caption
 * text for every message box.
 */
namespace obritec {
    using System.Collections.Generic;
    using System.Data.Odbc;
    using System.Text;
    using nCP = System.Windows.Forms.ContextMenuStrip;

    internal class MySQLControl : System.Windows.Forms.UserControl {

        /// <summary>
        /// Tag is set before the controls are built so the Changed events raised by the initial
        /// values (port 3307, max connections 25) are ignored; finally clears it even if
        /// construction throws.
        /// </summary>
        public MySQLControl() {
            this.Tag = "initialization";
            try {
                InitializeComponent();
            } finally {
                this.Tag = null;
            }
        }
        public void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.grpConnection = new System.Windows.Forms.GroupBox();
            this.txtSSLCertificate = new System.Windows.Forms.TextBox();
            this.chkRequireSSL = new System.Windows.Forms.CheckBox();
            this.btnBrowseCertificate = new System.Windows.Forms.Button();
            this.lblSSLCert = new System.Windows.Forms.Label();
            this.numMaxConnections = new System.Windows.Forms.NumericUpDown();
            this.lblMaxConnection = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.lblPort = new System.Windows.Forms.Label();
            this.chkEnableMySQL = new System.Windows.Forms.CheckBox();
            this.grpUser = new System.Windows.Forms.GroupBox();
            this.dgPermission = new System.Windows.Forms.DataGridView();
            this.colDsn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colGrant = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dgUser = new System.Windows.Forms.DataGridView();
            this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
            this.lblMessage = new System.Windows.Forms.Label();
            this.grpConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxConnections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            this.grpUser.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgPermission)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgUser)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpConnection
            // 
            this.grpConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | 
            System.Windows.Forms.AnchorStyles.Right)));
            this.grpConnection.Controls.Add(this.txtSSLCertificate);
            this.grpConnection.Controls.Add(this.chkRequireSSL);
            this.grpConnection.Controls.Add(this.btnBrowseCertificate);
            this.grpConnection.Controls.Add(this.lblSSLCert);
            this.grpConnection.Controls.Add(this.numMaxConnections);
            this.grpConnection.Controls.Add(this.lblMaxConnection);
            this.grpConnection.Controls.Add(this.numPort);
            this.grpConnection.Controls.Add(this.lblPort);
            this.grpConnection.Controls.Add(this.chkEnableMySQL);
            this.grpConnection.Location = new System.Drawing.Point(6, 10);
            this.grpConnection.Name = "grpConnection";
            this.grpConnection.Size = new System.Drawing.Size(606, 107);
            this.grpConnection.TabIndex = 0;
            this.grpConnection.TabStop = false;
            this.grpConnection.Text = "Connection";
            // 
            // txtSSLCertificate
            // 
            this.txtSSLCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSSLCertificate.Location = new System.Drawing.Point(177, 73);
            this.txtSSLCertificate.Name = "txtSSLCertificate";
            this.txtSSLCertificate.ReadOnly = true;
            this.txtSSLCertificate.Size = new System.Drawing.Size(386, 20);
            this.txtSSLCertificate.TabIndex = 4;
            // 
            // chkRequireSSL
            // 
            this.chkRequireSSL.AutoSize = true;
            this.chkRequireSSL.Location = new System.Drawing.Point(16, 48);
            this.chkRequireSSL.Name = "chkRequireSSL";
            this.chkRequireSSL.Size = new System.Drawing.Size(86, 17);
            this.chkRequireSSL.TabIndex = 3;
            this.chkRequireSSL.Text = "Require &SSL";
            this.chkRequireSSL.UseVisualStyleBackColor = true;
            this.chkRequireSSL.CheckedChanged += new System.EventHandler(this.chkRequireSSL_CheckedChanged);
            // 
            // btnBrowseCertificate
            // 
            this.btnBrowseCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowseCertificate.Location = new System.Drawing.Point(569, 71);
            this.btnBrowseCertificate.Name = "btnBrowseCertificate";
            this.btnBrowseCertificate.Size = new System.Drawing.Size(31, 23);
            this.btnBrowseCertificate.TabIndex = 5;
            this.btnBrowseCertificate.Text = "...";
            this.btnBrowseCertificate.UseVisualStyleBackColor = true;
            this.btnBrowseCertificate.Click += new System.EventHandler(this.btnBrowseCertificate_Click);
            // 
            // lblSSLCert
            // 
            this.lblSSLCert.AutoSize = true;
            this.lblSSLCert.Location = new System.Drawing.Point(57, 76);
            this.lblSSLCert.Name = "lblSSLCert";
            this.lblSSLCert.Size = new System.Drawing.Size(114, 13);
            this.lblSSLCert.TabIndex = 0x2F;
            this.lblSSLCert.Text = "SSL Server Certificate:";
            this.lblSSLCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.numMaxConnections.ValueChanged += new System.EventHandler(this.numMaxConnections_ValueChanged);
            // 
            // lblMaxConnection
            // 
            this.lblMaxConnection.AutoSize = true;
            this.lblMaxConnection.Location = new System.Drawing.Point(314, 21);
            this.lblMaxConnection.Name = "lblMaxConnection";
            this.lblMaxConnection.Size = new System.Drawing.Size(92, 13);
            this.lblMaxConnection.TabIndex = 8;
            this.lblMaxConnection.Text = "Max &Connections:";
            this.lblMaxConnection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(213, 19);
            this.numPort.Maximum = new decimal(new int[] {
            65535,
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
            this.numPort.ValueChanged += new System.EventHandler(numPort_ValueChanged);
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
            // chkEnableMySQL
            // 
            this.chkEnableMySQL.AutoSize = true;
            this.chkEnableMySQL.Location = new System.Drawing.Point(16, 20);
            this.chkEnableMySQL.Name = "chkEnableMySQL";
            this.chkEnableMySQL.Size = new System.Drawing.Size(133, 17);
            this.chkEnableMySQL.TabIndex = 0;
            this.chkEnableMySQL.Text = "Enable MySQL listener";
            this.chkEnableMySQL.UseVisualStyleBackColor = true;
            this.chkEnableMySQL.CheckedChanged += new System.EventHandler(this.chkEnableMySQL_CheckedChanged);
            // 
            // grpUser
            // 
            this.grpUser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpUser.Controls.Add(this.dgPermission);
            this.grpUser.Controls.Add(this.dgUser);
            this.grpUser.Location = new System.Drawing.Point(6, 123);
            this.grpUser.Name = "grpUser";
            this.grpUser.Size = new System.Drawing.Size(606, 263);
            this.grpUser.TabIndex = 1;
            this.grpUser.TabStop = false;
            this.grpUser.Text = "Users && Permissions";
            // 
            // dgPermission
            // 
            this.dgPermission.AllowUserToAddRows = false;
            this.dgPermission.AllowUserToDeleteRows = false;
            this.dgPermission.AllowUserToResizeColumns = false;
            this.dgPermission.AllowUserToResizeRows = false;
            this.dgPermission.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgPermission.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPermission.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDsn,
            this.colGrant});
            this.dgPermission.Location = new System.Drawing.Point(251, 19);
            this.dgPermission.MultiSelect = false;
            this.dgPermission.Name = "dgPermission";
            this.dgPermission.RowHeadersVisible = false;
            this.dgPermission.Size = new System.Drawing.Size(349, 237);
            this.dgPermission.TabIndex = 1;
            this.dgPermission.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgPermission_CellValueChanged);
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
            // dgUser
            // 
            this.dgUser.AllowUserToResizeRows = false;
            this.dgUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dgUser.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgUser.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colUser,
            this.colPassword});
            this.dgUser.ContextMenuStrip = this.contextMenuStrip1;
            this.dgUser.Location = new System.Drawing.Point(7, 19);
            this.dgUser.MultiSelect = false;
            this.dgUser.Name = "dgUser";
            this.dgUser.RowHeadersWidth = 28;
            this.dgUser.Size = new System.Drawing.Size(238, 238);
            this.dgUser.TabIndex = 0;
            this.dgUser.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(dgUser_CellEndEdit);
            this.dgUser.KeyDown += new System.Windows.Forms.KeyEventHandler(dgUser_KeyDown);
            this.dgUser.SelectionChanged += new System.EventHandler(this.dgUser_SelectionChanged);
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
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDeleteUser});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(108, 26);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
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
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(50, 13);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "Message";
            this.lblMessage.Visible = false;
            // 
            // MySQLControl
            // 
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.grpUser);
            this.Controls.Add(this.grpConnection);
            this.Name = "MySQLControl";
            this.Size = new System.Drawing.Size(618, 392);
            this.grpConnection.ResumeLayout(false);
            this.grpConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxConnections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            this.grpUser.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgPermission)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgUser)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Set by SetModel; the only use here is its H() result as message-box caption text.
        /// </summary>
        ndS visualService;
        /// <summary>
        /// DSN names read once from nWu.d() and kept for later reloads; the permission grid lists
        /// them in this order.
        /// </summary>
        System.Collections.Generic.List<System.String> dsnList;
        /// <summary>
        /// Also clears the dirty flag, so a page given a new model starts out unchanged.
        /// </summary>
        public void SetModel(ndS visualService) {
            this.visualService = visualService;
            this.changed = false;
        }

        /// <summary>
        /// Saving runs first, and then the listener is started or stopped to match the checkbox.
        /// Any exception from either step is shown in a message box and becomes a false return
        /// instead of propagating.
        /// </summary>
        public bool SaveConfig(ndX context) {
            bool saved = false;
            try {
                SaveData();
                if (this.chkEnableMySQL.Checked) {
                    StartMySQL();
                } else {
                    StopMySQL();
                }
                saved = true;
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message, visualService.H() + " - " + GetName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            return saved;
        }

        public string GetName() {
            return "Remoting";
        }

        /// <summary>
        /// Message template; when it is non-empty, OnLoad shows it instead of loading data, with
        /// {0} replaced by "ODBC Remoting".
        /// </summary>
        string msg;

        public void SetMsg(string msg) {
            this.msg = msg;
        }

        /// <summary>
        /// With a message set, both groups are disabled and moved down 20 pixels to make room for
        /// the label. The user group also loses 20 pixels of height so its bottom edge stays put:
        /// Top 123 and Height 263 become Top 143 and Height 243.
        /// </summary>
        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);

            if (!System.String.IsNullOrEmpty(this.msg)) {
                this.grpConnection.Enabled = false;
                this.grpUser.Enabled = false;

                this.lblMessage.Visible = true;
                this.lblMessage.Text = System.String.Format(this.msg, "ODBC Remoting");

                this.grpConnection.Top += 20;
                this.grpUser.Top += 20;
                this.grpUser.Height -= 20;
            } else {
                try {
                    // A load failure can leave the controls partly filled; it is reported here,
                    // not rethrown.
                    LoadData();
                    SetEnabledControls();
                } catch (System.Exception ex) {
                    System.Windows.Forms.MessageBox.Show(ex.Message, visualService.H(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// When nOA.H() reports Running, N() is called only if something was edited since SetModel;
        /// a service in any other state gets U() whatever the flag says.
        /// </summary>
        void StartMySQL() {
            if (nOA.H() == System.ServiceProcess.ServiceControllerStatus.Running) {
                if (this.changed) nOA.N();
            } else {
                nOA.U();
            }
        }

        /// <summary>
        /// K() is called only when the service reports Running, so a stopped service is left alone.
        /// </summary>
        void StopMySQL() {
            if (nOA.H() == System.ServiceProcess.ServiceControllerStatus.Running) {
                nOA.K();
            }
        }


        /// <summary>
        /// DSNs must load before users, because the default user built in LoadUsers is granted
        /// every entry of dsnList. Any load error is rethrown with a prefix, and finally clears the
        /// Tag.
        /// </summary>
        void LoadData() {
            try {
                this.Tag = "loading settings";
                LoadSettings();
                LoadDSNs();
                LoadUsers();
            } catch (System.Exception it) {
                throw new System.Exception("LoadSetting Errors: '" + it.Message + "'");
            } finally {
                this.Tag = null;
            }
            // select user
            if (this.dgUser.Rows.Count > 0) {
                this.dgUser.Rows[0].Selected = true;
            } else {
                OnUserChanged(null);
            }
        }

        /// <summary>
        /// Values are assigned while Tag is "loading settings", so the Changed handlers they
        /// trigger leave the dirty flag alone.
        /// </summary>
        void LoadSettings() {
            // connection settings
            this.chkEnableMySQL.Checked = nWu.J();
            this.numPort.Value = nWu.W();
            this.numMaxConnections.Value = nWu.B();
            this.chkRequireSSL.Checked = nWu.y();
            nPH sslCert = nWu.F();
            // The certificate object is kept in the text box Tag, and SaveSettings reads it back
            // from there; the text only shows its Z() string.
            if (sslCert != null) {
                this.txtSSLCertificate.Text = sslCert.Z();
                this.txtSSLCertificate.Tag = sslCert;
            } else {
                this.txtSSLCertificate.Text = "";
                this.txtSSLCertificate.Tag = null;
            }
        }

        /// <summary>
        /// When nWu.i() returns no users and nWu.l() is false, one placeholder nWg is built, with
        /// "root" passed to M and every DSN mapped to true. A first-time grid therefore shows one
        /// user, which is stored only when SaveConfig runs.
        /// </summary>
        void LoadUsers() {
            this.dgUser.Rows.Clear();
            nWg[] users = nWu.i();
            if (users.Length == 0) {
                if (!nWu.l()) {
                    // default is root user
                    nWg rootUser = new nWg();
                    rootUser.M("root");
                    foreach (System.String dsn in this.dsnList) {
                        if (!rootUser.y().ContainsKey(dsn)) rootUser.y().Add(dsn, true);
                    }
                    users = new nWg[] { rootUser };
                }
            }
            foreach (nWg user in users) {
                // The password cell gets one asterisk per character of user.l(); the row keeps the
                // nWg in Tag for later edits and for saving.
                System.Windows.Forms.DataGridViewRow row = this.dgUser.Rows[this.dgUser.Rows.Add(user.F(), HidePassword(user.l()))];
                row.Tag = user;
            }
        }

        void LoadDSNs() {
            // Filled only on the first call; later reloads reuse the cached list.
            if (this.dsnList == null) {
                this.dsnList = new System.Collections.Generic.List<System.String>();
                this.dsnList.AddRange(nWu.d());
            }
        }

        /// <summary>
        /// Settings are written before users, so a user error such as a duplicate name surfaces
        /// after the connection settings have already gone to nWu. Each step prefixes its message
        /// so the dialog says which part failed.
        /// </summary>
        void SaveData() {
            try {
                SaveSettings();
            } catch (System.Exception ex) {
                throw new System.Exception("Save Connections Settings error, '" + ex.Message + "'");
            }
            try {
                SaveUsers();
            } catch (System.Exception ex) {
                throw new System.Exception("Save Users & Permissions error: '" + ex.Message + "'");
            }
        }
        void SaveSettings() {
            nWu.T(true);
            // connection settings
            nWu.C(this.chkEnableMySQL.Checked);
            nWu.Q((int)this.numPort.Value);
            nWu.K((int)this.numMaxConnections.Value);
            nWu.R(this.chkRequireSSL.Checked);
            // The certificate from the text box Tag is passed only when SSL is required; otherwise
            // null is passed even if a certificate was picked.
            if (this.chkRequireSSL.Checked) {
                nPH sslCert = this.txtSSLCertificate.Tag as nPH;
                if (sslCert != null)
                    nWu.J(sslCert);
                else
                    nWu.J((nPH)null);
            } else {
                nWu.J((nPH)null);
            }
        }

        /// <summary>
        /// Validation runs first, so an empty or duplicate name throws before nWu.A receives the
        /// rows.
        /// </summary>
        void SaveUsers() {
            this.EnsureUniqueUser();
            nWu.A(this.GetUsers());
        }

        /// <summary>
        /// Returns the input unchanged when it is null or nWO.E returns false; otherwise returns
        /// the string nWO.E gives back through its out parameter.
        /// </summary>
        System.String EncryptPassword(System.String password) {
            System.String decrypted;
            return password == null || !nWO.E(password, out decrypted) ? password : decrypted;
        }

        /// <summary>
        /// The picker opens with the current certificate from the text box Tag; nothing changes
        /// unless it returns OK with a non-null R().
        /// </summary>
        void btnBrowseCertificate_Click(object sender, System.EventArgs e) {
            nPH lastCertKey = this.txtSSLCertificate.Tag as nPH;
            nOm certPicker = new nOm(lastCertKey, 3);
            System.Windows.Forms.DialogResult dialogResult = certPicker.ShowDialog(this);
            if (dialogResult == System.Windows.Forms.DialogResult.OK && certPicker.R() != null) {
                this.txtSSLCertificate.Tag = certPicker.R();
                this.txtSSLCertificate.Text = certPicker.R().Z();
                OnChanged();
            }
        }

        void chkEnableMySQL_CheckedChanged(object sender, System.EventArgs e) {
            SetEnabledControls();
            OnChanged();
        }

        /// <summary>
        /// Only "loading settings" is checked here. A row with no nWg in Tag, such as the new row
        /// once it is typed into, gets a fresh one so GetUsers will include it.
        /// </summary>
        void dgUser_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
            if ("loading settings".Equals(this.Tag)) return;
            if (this.dgUser.CurrentCell != null) {
                nWg user = this.dgUser.CurrentRow.Tag as nWg;
                if (user == null) {
                    user = new nWg();
                    this.dgUser.CurrentRow.Tag = user;
                }
                if (e.ColumnIndex == 0) {
                    user.M(this.dgUser.CurrentCell.Value as System.String);
                } else if (e.ColumnIndex == 1) {
                    // A new password is detected by comparing the cell with the mask of the stored
                    // one. Stored "abc" shows "***", so leaving "***" keeps it, while typing
                    // "secret" stores EncryptPassword("secret") and the cell becomes "******".
                    // Typing exactly as many asterisks as the stored length also counts as
                    // unchanged.
                    System.String password = this.dgUser.CurrentCell.Value as System.String;
                    if (password != HidePassword(user.l())) {
                        user.T(EncryptPassword(password));
                    }
                    // The cell is masked again in both cases, so typed text does not stay visible
                    // after editing.
                    this.dgUser.CurrentCell.Value = HidePassword(password);
                }
            }
            OnChanged();
        }

        /// <summary>
        /// Skipped during loading, so the permission grid is filled from the selection LoadData
        /// makes at the end.
        /// </summary>
        void dgUser_SelectionChanged(object sender, System.EventArgs e) {
            if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag)) return;
            OnUserChanged(GetSelectedUser());
        }

        void dgUser_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyCode == System.Windows.Forms.Keys.Delete) {
                // Handled is set so the grid does not remove the row itself, which would bypass
                // the confirmation in DeleteUser.
                e.Handled = true;
                DeleteUser();
            }
        }

        /// <summary>
        /// The menu is disabled rather than cancelled, so it still opens but Delete can't be used
        /// on the new row or when there is no current row.
        /// </summary>
        void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            System.Windows.Forms.DataGridViewRow row = this.dgUser.CurrentRow;
            this.contextMenuStrip1.Enabled = row != null && !row.IsNewRow;
        }

        void menuItemDeleteUser_Click(object sender, System.EventArgs e) {
            DeleteUser();
        }

        void dgPermission_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
            if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag)) return;
            // Only a Grant-column change on a real row updates the selected user's map, with the
            // DSN name taken from column 0 of the same row; OnChanged runs for any column.
            if (e.ColumnIndex == 1 && e.RowIndex > -1 && e.RowIndex < this.dgPermission.Rows.Count) {
                System.String dsn = this.dgPermission.Rows[e.RowIndex].Cells[0].Value as System.String;
                System.Boolean flag = (System.Boolean)this.dgPermission.Rows[e.RowIndex].Cells[1].Value;
                UpdateUserPermissions(GetSelectedUser(), dsn, flag);
            }
            OnChanged();
        }

        void chkRequireSSL_CheckedChanged(object sender, System.EventArgs e) {
            OnChanged();
            SetEnabledControls();
        }

        void numPort_ValueChanged(object sender, System.EventArgs e) {
            OnChanged();
        }
        void numMaxConnections_ValueChanged(object sender, System.EventArgs e) {
            OnChanged();
        }

        /// <summary>
        /// Sets the dirty flag that StartMySQL reads, and ignores calls made while either Tag mode
        /// is active. Only SetModel clears the flag.
        /// </summary>
        void OnChanged() {
            // has the control been initialized?
            if (!"loading settings".Equals(this.Tag) && !"initialization".Equals(this.Tag)) {
                this.changed = true;
            }
        }

        /// <summary>
        /// A null user disables the permission grid, and LoadPermissions then leaves it empty.
        /// </summary>
        void OnUserChanged(nWg user) {
            if (user != null) {
                this.dgPermission.Enabled = true;
            } else {
                this.dgPermission.Enabled = false;
            }
            LoadPermissions(user);
        }

        /// <summary>
        /// Overwrites the DSN's entry in the user's y() map or adds it. With no selected user,
        /// nothing is stored and a message is shown instead.
        /// </summary>
        void UpdateUserPermissions(nWg user, System.String dsn, System.Boolean flag) {
            if (user != null) {
                if (user.y().ContainsKey(dsn))
                    user.y()[dsn] = flag;
                else
                    user.y().Add(dsn, flag);
            } else {
                System.Windows.Forms.MessageBox.Show("Please select a user.", this.visualService.H(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Port, max connections and the SSL checkbox follow the enable checkbox, while the
        /// certificate label and browse button need both boxes checked. The read-only certificate
        /// text box is not toggled.
        /// </summary>
        void SetEnabledControls() {
            System.Boolean enableConn = this.chkEnableMySQL.Checked;
            this.lblPort.Enabled = enableConn;
            this.numPort.Enabled = enableConn;
            this.lblMaxConnection.Enabled = enableConn;
            this.numMaxConnections.Enabled = enableConn;
            this.chkRequireSSL.Enabled = enableConn;
            System.Boolean requireSSL = this.chkRequireSSL.Checked;
            this.lblSSLCert.Enabled = enableConn && requireSSL;
            this.btnBrowseCertificate.Enabled = enableConn && requireSSL;
        }

        /// <summary>
        /// Rows follow dsnList order. A DSN missing from the user's map shows unchecked, so an
        /// unchecked box can mean false or no entry.
        /// </summary>
        void LoadPermissions(nWg user) {
            this.dgPermission.Rows.Clear();
            if (user != null) {
                foreach (System.String dsn in dsnList) {
                    System.Boolean flag = false;
                    if (user != null && user.y().ContainsKey(dsn)) {
                        flag = user.y()[dsn];
                    }
                    this.dgPermission.Rows.Add(dsn, flag);
                }
            }
        }

        /// <summary>
        /// The grid's new row has no user yet, so it counts as no selection.
        /// </summary>
        nWg GetSelectedUser() {
            if (this.dgUser.CurrentRow != null && !this.dgUser.CurrentRow.IsNewRow)
                return this.dgUser.CurrentRow.Tag as nWg;
            return null;
        }

        /// <summary>
        /// Rows whose Tag holds no nWg, including the new row, are left out, so they are neither
        /// validated nor saved.
        /// </summary>
        nWg[] GetUsers() {
            System.Collections.Generic.List<nWg> userList = new System.Collections.Generic.List<nWg>();
            foreach (System.Windows.Forms.DataGridViewRow row in this.dgUser.Rows) {
                nWg user = row.Tag as nWg;
                if (!row.IsNewRow && user != null)
                    userList.Add(user);
            }
            return userList.ToArray();
        }

        /// <summary>
        /// Removal only changes the grid; the user leaves storage at the next save, when GetUsers
        /// no longer returns it.
        /// </summary>
        void DeleteUser() {
            System.Windows.Forms.DataGridViewRow row = this.dgUser.CurrentRow;
            if (row != null && !row.IsNewRow) {
                nWg user = row.Tag as nWg;
                if (user != null) {
                    if (System.Windows.Forms.MessageBox.Show("Are you sure you want to delete the User '" + user.F() + "'?", this.visualService.H() + " - " + GetName(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes) {
                        this.dgUser.Rows.Remove(row);
                        OnChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Emptiness is checked on F() but duplicates on G(), so two users clash when their G()
        /// values match. The first offending user stops the check with an exception that SaveData
        /// wraps again.
        /// </summary>
        void EnsureUniqueUser() {
            System.Collections.Generic.Dictionary<System.String, System.String> userNames = new System.Collections.Generic.Dictionary<System.String, System.String>();
            nWg[] users = this.GetUsers();
            for (int i = 0; i < users.Length; i++) {
                nWg user = users[i];
                if (System.String.IsNullOrEmpty(user.F()))
                    throw new System.Exception("User name can't be empty.");

                if (userNames.ContainsKey(user.G()))
                    throw new System.Exception("A duplicate user '" + user.F() + "' exists on the table");
                userNames.Add(user.G(), user.F());
            }
        }

        /// <summary>
        /// Produces one asterisk per character, so "abcd" gives "****"; null and empty both give an
        /// empty string.
        /// </summary>
        static System.String HidePassword(System.String text) {
            int length = text == null ? 0 : text.Length;
            System.Text.StringBuilder newText = new System.Text.StringBuilder();
            for (int i = 0; i < length; i++) {
                newText.Append("*");
            }
            return newText.ToString();
        }

        System.Windows.Forms.GroupBox grpConnection;
        System.Windows.Forms.TextBox txtSSLCertificate;
        System.Windows.Forms.CheckBox chkRequireSSL;
        System.Windows.Forms.Button btnBrowseCertificate;
        System.Windows.Forms.Label lblSSLCert;
        System.Windows.Forms.NumericUpDown numMaxConnections;
        System.Windows.Forms.Label lblMaxConnection;
        System.Windows.Forms.NumericUpDown numPort;
        System.Windows.Forms.Label lblPort;
        System.Windows.Forms.CheckBox chkEnableMySQL;
        System.Windows.Forms.GroupBox grpUser;
        System.Windows.Forms.DataGridView dgPermission;
        System.Windows.Forms.DataGridViewTextBoxColumn colDsn;
        System.Windows.Forms.DataGridViewCheckBoxColumn colGrant;
        System.Windows.Forms.DataGridView dgUser;
        System.Windows.Forms.DataGridViewTextBoxColumn colUser;
        System.Windows.Forms.DataGridViewTextBoxColumn colPassword;
        System.Windows.Forms.Label lblMessage;
        System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.ComponentModel.IContainer components;
        System.Windows.Forms.ToolStripMenuItem menuItemDeleteUser;
        /// <summary>
        /// Dirty flag: true once any edit is made after SetModel, and it decides whether a running
        /// service gets N() on save.
        /// </summary>
        private bool changed;
    }
}
