/*
 * A settings panel for a MySQL listener: it edits the port, the connection limit and an SSL
 * certificate, and keeps a user grid where each user has grant flags per DSN. OnLoad reads the
 * stored values through Dup and fills the controls. User edits go into Dul objects kept in row
 * Tags, and any change sets the m_UpdatDrv flag. UpdateData validates the grid, writes it back
 * through Dup, then starts, restarts or stops the listener through DiX. The control's own Tag
 * string tells every event handler to ignore events raised while controls are built or filled.
 * Initialize must run first, because m_OdbcSetupForm supplies every message-box title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace dzo150j
{
	internal class DfZ : UserControl
	{
		private System.Windows.Forms.CheckBox checkBoxRemoting;
		private System.Windows.Forms.NumericUpDown numericUpDownPort;
		private System.Windows.Forms.Label labelPort1;
		private System.Windows.Forms.NumericUpDown numericUpDownMaxConns;
		private System.Windows.Forms.Label labelMaxConns;
		private System.Windows.Forms.TextBox textBoxSSLPath;
		private System.Windows.Forms.CheckBox checkBoxSSL;
		private System.Windows.Forms.Button buttonBrowseSSL;
		private System.Windows.Forms.Label labelSSLPath;
		private System.Windows.Forms.GroupBox groupBoxPermissions;
		private System.Windows.Forms.DataGridView dataGridViewUsers;
		private System.Windows.Forms.DataGridView dataGridViewPermissions;
		private System.Windows.Forms.DataGridViewTextBoxColumn colUser;
		private System.Windows.Forms.DataGridViewTextBoxColumn colPassword;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDSN;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colGrant;
		private System.Windows.Forms.GroupBox groupBoxConnection;
		/// <summary>
		/// Host form passed to Initialize; its i() result opens each message-box title.
		/// </summary>
		private DuD m_OdbcSetupForm;
		/// <summary>
		/// DSN names, read from Dup.I() once and then reused; they give the row order of the
		/// permissions grid.
		/// </summary>
		private List<string> m_DsnList;
		private System.Windows.Forms.ContextMenuStrip contextMenuUserList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripMenuItem menuItemDeleteUser;
		/// <summary>
		/// Set by SetDirty and cleared by Initialize; ApplySettings reads it to decide whether a
		/// running listener needs DiX.o().
		/// </summary>
		private bool m_UpdatDrv;
		private System.Windows.Forms.Label labelMsg;
		/// <summary>
		/// Format string from SetDenyMsg; when it is non-empty the panel shows it with {0} filled
		/// in and loads nothing.
		/// </summary>
		private string m_AcsDeny;

		public DfZ()
		{
			// While Tag holds this marker, SetDirty and the grid handlers do nothing, so setting
			// designer defaults such as port 3307 does not count as a user change.
			this.Tag = "initialization";

			try
			{
				InitializeComponent();
			}
			finally
			{
				// Cleared in finally so the handlers work again even if building the controls
				// throws.
				this.Tag = null;
			}
		}

		public void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBoxConnection = new System.Windows.Forms.GroupBox();
			this.textBoxSSLPath = new System.Windows.Forms.TextBox();
			this.checkBoxSSL = new System.Windows.Forms.CheckBox();
			this.buttonBrowseSSL = new System.Windows.Forms.Button();
			this.labelSSLPath = new System.Windows.Forms.Label();
			this.numericUpDownMaxConns = new System.Windows.Forms.NumericUpDown();
			this.labelMaxConns = new System.Windows.Forms.Label();
			this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
			this.labelPort1 = new System.Windows.Forms.Label();
			this.checkBoxRemoting = new System.Windows.Forms.CheckBox();
			this.groupBoxPermissions = new System.Windows.Forms.GroupBox();
			this.contextMenuUserList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
			this.dataGridViewPermissions = new System.Windows.Forms.DataGridView();
			this.colDSN = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colGrant = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.dataGridViewUsers = new System.Windows.Forms.DataGridView();
			this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.labelMsg = new System.Windows.Forms.Label();
			this.groupBoxConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxConns)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
			this.groupBoxPermissions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPermissions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUsers)).BeginInit();
			this.contextMenuUserList.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxConnection
			// 
			this.groupBoxConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxConnection.Controls.Add(this.textBoxSSLPath);
			this.groupBoxConnection.Controls.Add(this.checkBoxSSL);
			this.groupBoxConnection.Controls.Add(this.buttonBrowseSSL);
			this.groupBoxConnection.Controls.Add(this.labelSSLPath);
			this.groupBoxConnection.Controls.Add(this.numericUpDownMaxConns);
			this.groupBoxConnection.Controls.Add(this.labelMaxConns);
			this.groupBoxConnection.Controls.Add(this.numericUpDownPort);
			this.groupBoxConnection.Controls.Add(this.labelPort1);
			this.groupBoxConnection.Controls.Add(this.checkBoxRemoting);
			this.groupBoxConnection.Location = new System.Drawing.Point(6, 10);
			this.groupBoxConnection.Name = "groupBoxConnection";
			this.groupBoxConnection.Size = new System.Drawing.Size(606, 107);
			this.groupBoxConnection.TabIndex = 0;
			this.groupBoxConnection.TabStop = false;
			this.groupBoxConnection.Text = "Connection";
			// 
			// textBoxSSLPath
			// 
			this.textBoxSSLPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxSSLPath.Location = new System.Drawing.Point(177, 73);
			this.textBoxSSLPath.Name = "textBoxSSLPath";
			this.textBoxSSLPath.ReadOnly = true;
			this.textBoxSSLPath.Size = new System.Drawing.Size(386, 20);
			this.textBoxSSLPath.TabIndex = 4;
			// 
			// checkBoxSSL
			// 
			this.checkBoxSSL.AutoSize = true;
			this.checkBoxSSL.Location = new System.Drawing.Point(16, 48);
			this.checkBoxSSL.Name = "checkBoxSSL";
			this.checkBoxSSL.Size = new System.Drawing.Size(86, 17);
			this.checkBoxSSL.TabIndex = 3;
			this.checkBoxSSL.Text = "Require &SSL";
			this.checkBoxSSL.UseVisualStyleBackColor = true;
			this.checkBoxSSL.CheckedChanged += new System.EventHandler(this.checkBoxSSL_CheckedChanged);
			// 
			// buttonBrowseSSL
			// 
			this.buttonBrowseSSL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseSSL.Location = new System.Drawing.Point(569, 71);
			this.buttonBrowseSSL.Name = "buttonBrowseSSL";
			this.buttonBrowseSSL.Size = new System.Drawing.Size(31, 23);
			this.buttonBrowseSSL.TabIndex = 5;
			this.buttonBrowseSSL.Text = "...";
			this.buttonBrowseSSL.UseVisualStyleBackColor = true;
			this.buttonBrowseSSL.Click += new System.EventHandler(this.buttonBrowseSSL_Click);
			// 
			// labelSSLPath
			// 
			this.labelSSLPath.AutoSize = true;
			this.labelSSLPath.Location = new System.Drawing.Point(57, 76);
			this.labelSSLPath.Name = "labelSSLPath";
			this.labelSSLPath.Size = new System.Drawing.Size(114, 13);
			this.labelSSLPath.TabIndex = 47;
			this.labelSSLPath.Text = "SSL Server Certificate:";
			this.labelSSLPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownMaxConns
			// 
			this.numericUpDownMaxConns.Location = new System.Drawing.Point(412, 19);
			this.numericUpDownMaxConns.Name = "numericUpDownMaxConns";
			this.numericUpDownMaxConns.Size = new System.Drawing.Size(60, 20);
			this.numericUpDownMaxConns.TabIndex = 2;
			this.numericUpDownMaxConns.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
			this.numericUpDownMaxConns.ValueChanged += new System.EventHandler(this.numericUpDownMaxConns_ValueChanged);
			// 
			// labelMaxConns
			// 
			this.labelMaxConns.AutoSize = true;
			this.labelMaxConns.Location = new System.Drawing.Point(314, 21);
			this.labelMaxConns.Name = "labelMaxConns";
			this.labelMaxConns.Size = new System.Drawing.Size(92, 13);
			this.labelMaxConns.TabIndex = 8;
			this.labelMaxConns.Text = "Max &Connections:";
			this.labelMaxConns.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownPort
			// 
			this.numericUpDownPort.Location = new System.Drawing.Point(213, 19);
			this.numericUpDownPort.Maximum = new decimal(new int[] {
            65656,
            0,
            0,
            0});
			this.numericUpDownPort.Name = "numericUpDownPort";
			this.numericUpDownPort.Size = new System.Drawing.Size(60, 20);
			this.numericUpDownPort.TabIndex = 1;
			this.numericUpDownPort.Value = new decimal(new int[] {
            3307,
            0,
            0,
            0});
			this.numericUpDownPort.ValueChanged += new System.EventHandler(this.numericUpDownPort_ValueChanged);
			// 
			// labelPort1
			// 
			this.labelPort1.AutoSize = true;
			this.labelPort1.Location = new System.Drawing.Point(178, 21);
			this.labelPort1.Name = "labelPort1";
			this.labelPort1.Size = new System.Drawing.Size(29, 13);
			this.labelPort1.TabIndex = 6;
			this.labelPort1.Text = "P&ort:";
			this.labelPort1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxRemoting
			// 
			this.checkBoxRemoting.AutoSize = true;
			this.checkBoxRemoting.Location = new System.Drawing.Point(16, 20);
			this.checkBoxRemoting.Name = "checkBoxRemoting";
			this.checkBoxRemoting.Size = new System.Drawing.Size(133, 17);
			this.checkBoxRemoting.TabIndex = 0;
			this.checkBoxRemoting.Text = "Enable MySQL listener";
			this.checkBoxRemoting.UseVisualStyleBackColor = true;
			this.checkBoxRemoting.CheckedChanged += new System.EventHandler(this.checkBoxRemoting_CheckedChanged);
			// 
			// groupBoxPermissions
			// 
			this.groupBoxPermissions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPermissions.Controls.Add(this.dataGridViewPermissions);
			this.groupBoxPermissions.Controls.Add(this.dataGridViewUsers);
			this.groupBoxPermissions.Location = new System.Drawing.Point(6, 123);
			this.groupBoxPermissions.Name = "groupBoxPermissions";
			this.groupBoxPermissions.Size = new System.Drawing.Size(606, 263);
			this.groupBoxPermissions.TabIndex = 1;
			this.groupBoxPermissions.TabStop = false;
			this.groupBoxPermissions.Text = "Users && Permissions";
			// 
			// contextMenuUserList
			// 
			this.contextMenuUserList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDeleteUser});
			this.contextMenuUserList.Name = "contextMenuUserList";
			this.contextMenuUserList.Size = new System.Drawing.Size(108, 26);
			this.contextMenuUserList.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuUserList_Opening);
			// 
			// menuItemDeleteUser
			// 
			this.menuItemDeleteUser.Name = "menuItemDeleteUser";
			this.menuItemDeleteUser.Size = new System.Drawing.Size(107, 22);
			this.menuItemDeleteUser.Text = "&Delete";
			this.menuItemDeleteUser.Click += new System.EventHandler(this.menuItemDeleteUser_Click);
			// 
			// dataGridViewPermissions
			// 
			this.dataGridViewPermissions.AllowUserToAddRows = false;
			this.dataGridViewPermissions.AllowUserToDeleteRows = false;
			this.dataGridViewPermissions.AllowUserToResizeColumns = false;
			this.dataGridViewPermissions.AllowUserToResizeRows = false;
			this.dataGridViewPermissions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridViewPermissions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewPermissions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDSN,
            this.colGrant});
			this.dataGridViewPermissions.Location = new System.Drawing.Point(251, 19);
			this.dataGridViewPermissions.MultiSelect = false;
			this.dataGridViewPermissions.Name = "dataGridViewPermissions";
			this.dataGridViewPermissions.RowHeadersVisible = false;
			this.dataGridViewPermissions.Size = new System.Drawing.Size(349, 237);
			this.dataGridViewPermissions.TabIndex = 1;
			this.dataGridViewPermissions.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPermissions_CellValueChanged);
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
			// dataGridViewUsers
			// 
			this.dataGridViewUsers.AllowUserToResizeRows = false;
			this.dataGridViewUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.dataGridViewUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colUser,
            this.colPassword});
			this.dataGridViewUsers.ContextMenuStrip = this.contextMenuUserList;
			this.dataGridViewUsers.Location = new System.Drawing.Point(7, 19);
			this.dataGridViewUsers.MultiSelect = false;
			this.dataGridViewUsers.Name = "dataGridViewUsers";
			this.dataGridViewUsers.RowHeadersWidth = 28;
			this.dataGridViewUsers.Size = new System.Drawing.Size(238, 238);
			this.dataGridViewUsers.TabIndex = 0;
			this.dataGridViewUsers.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewUsers_CellEndEdit);
			this.dataGridViewUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewUsers_KeyDown);
			this.dataGridViewUsers.SelectionChanged += new System.EventHandler(this.dataGridViewUsers_SelectionChanged);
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
			// labelMsg
			// 
			this.labelMsg.AutoSize = true;
			this.labelMsg.ForeColor = System.Drawing.Color.Red;
			this.labelMsg.Location = new System.Drawing.Point(12, 9);
			this.labelMsg.Name = "labelMsg";
			this.labelMsg.Size = new System.Drawing.Size(50, 13);
			this.labelMsg.TabIndex = 3;
			this.labelMsg.Text = "Message";
			this.labelMsg.Visible = false;
			// 
			// DfZ
			// 
			this.Controls.Add(this.labelMsg);
			this.Controls.Add(this.groupBoxPermissions);
			this.Controls.Add(this.groupBoxConnection);
			this.Name = "DfZ";
			this.Size = new System.Drawing.Size(618, 392);
			this.groupBoxConnection.ResumeLayout(false);
			this.groupBoxConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxConns)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
			this.groupBoxPermissions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPermissions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUsers)).EndInit();
			this.contextMenuUserList.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public void Initialize(DuD context)
		{
			m_OdbcSetupForm = context;
			// A new context starts clean, so the listener is restarted only for changes made after
			// this call.
			m_UpdatDrv = false;
		}

		public bool UpdateData(Dui tappProp)
		{
			try
			{
				// Saving comes first, so an empty or duplicate user name throws before the
				// listener state is touched.
				SaveSettings();
				if (checkBoxRemoting.Checked)
				{
					ApplySettings();
				}
				else
				{
					StopMySQLListener();						
				}
			}
			catch (Exception Exp)
			{
				// Any save or service failure is shown under the title "<host> - Remoting", and
				// false tells the caller the save failed.
				MessageBox.Show(Exp.Message, m_OdbcSetupForm.i() + " - " + this.GetStoreTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}

		public string GetStoreTitle()
		{
			return "Remoting";
		}

		public void SetDenyMsg(string msg)
		{
			m_AcsDeny = msg;
		}

		#region Form Load Event

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!string.IsNullOrEmpty(m_AcsDeny))
			{
				// Access denied: both groups are disabled and the message label shows in the top
				// strip.
				groupBoxConnection.Enabled = groupBoxPermissions.Enabled = false;
				labelMsg.Visible = true;
				labelMsg.Text = string.Format(m_AcsDeny, "ODBC Remoting");
				// Both groups move down 20 pixels to make room for the label, and the permissions
				// group loses 20 pixels of height so its bottom edge stays put.
				groupBoxConnection.Top += 20;
				groupBoxPermissions.Top += 20;
				groupBoxPermissions.Height -= 20;
				return;
			}

			try
			{
				LoadSettings();
				UpdateFormState();
			}
			catch (Exception Exp)
			{
				// Load errors arrive here already prefixed by LoadSettings.
				MessageBox.Show(Exp.Message, m_OdbcSetupForm.i(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#region Control functions

		/// <summary>
		/// The listener is started if its status is anything but Running; if it is Running, DiX.o()
		/// is called only when SetDirty ran since Initialize, so saving unchanged settings leaves
		/// it alone.
		/// </summary>
		private void ApplySettings()
		{
			// start or restart service as required
			if (DiX.l() == ServiceControllerStatus.Running)
			{
				// restart service
				if (m_UpdatDrv)
				{
					DiX.o();
				}
			}
			else
			{
				// startup service
				DiX.E();
			}
		}

		private void StopMySQLListener()
		{
			// The listener is stopped only when it reports Running; any other status, pending ones
			// included, is left as it is.
			if (DiX.l() == ServiceControllerStatus.Running)
			{
				// stop service
				DiX.r();
			}
		}

		private void LoadSettings()
		{
			try
			{
				// The marker keeps grid and value events raised while the controls fill from
				// marking the panel dirty.
				this.Tag = "loading settings";
				LoadOptions();
				// The DSN list must load before the users, because the default root user is
				// granted every DSN in it.
				LoadDsnList();
				LoadUserList();
			}
			catch (Exception Exp)
			{
				// The original message is kept inside a "LoadSetting Errors" prefix for OnLoad to
				// show.
				throw new Exception("LoadSetting Errors: '" + Exp.Message + "'");
			}
			finally
			{
				this.Tag = null;
			}

			// Show user option
			if (dataGridViewUsers.Rows.Count > 0)
			{
				// Once the Tag is cleared, selecting the first row raises SelectionChanged, which
				// builds the permissions grid for the current row.
				dataGridViewUsers.Rows[0].Selected = true;
			}
			else
			{
				RefreshUserTable(null);
			}
		}

		private void LoadOptions()
		{
			checkBoxRemoting.Checked = Dup.V();
			// NumericUpDown.Value throws if the stored number is outside the control's range (0 to
			// 100 for max connections), and that error surfaces through LoadSettings.
			numericUpDownPort.Value = Dup.E();
			numericUpDownMaxConns.Value = Dup.o();
			checkBoxSSL.Checked = Dup.h();

			Dpf sslCert = Dup.k();
			if (sslCert != null)
			{
				textBoxSSLPath.Text = sslCert.PP();
				// The certificate object itself lives in the text box Tag; SaveOptions and the
				// browse dialog read it from there, not from the text.
				textBoxSSLPath.Tag = sslCert;
			}
			else
			{
				textBoxSSLPath.Text = "";
				textBoxSSLPath.Tag = null;
			}
		}

		private void LoadUserList()
		{
			this.dataGridViewUsers.Rows.Clear();
			Dul[] uvwOs = Dup.P();
			// A default user is built only when nothing is stored and Dup.m() is false;
			// SaveOptions passes true to Dup.m, so once settings are saved an empty list stays
			// empty.
			if (uvwOs.Length == 0 && !Dup.m())
			{
				Dul temp = new Dul();
				temp.B("root");
				foreach (string dsn in m_DsnList)
				{
					// The check stops a DSN name that appears twice in m_DsnList from making Add
					// throw.
					if (!temp.X().ContainsKey(dsn))
					{
						temp.X().Add(dsn, true);
					}
				}

				uvwOs = new Dul[]{temp};
			}

			foreach (Dul user in uvwOs)
			{
				// Passwords show as asterisks only, for example a stored "abc" shows as "***", and
				// the Dul is kept on the row for later edits and saving.
				DataGridViewRow row = this.dataGridViewUsers.Rows[this.dataGridViewUsers.Rows.Add(new object[]{user.m(), GetDisplayPassword(user.s())})];
				row.Tag = user;
			}
		}

		private void LoadDsnList()
		{
			// Loaded once per control, so DSNs added later appear only in a new instance.
			if (m_DsnList == null)
			{
				m_DsnList = new List<string>();
				m_DsnList.AddRange(Dup.I());
			}
		}

		private void SaveSettings()
		{
			try
			{
				// Options are written before users, so if user validation fails the connection
				// settings are already saved.
				this.SaveOptions();
			}
			catch (Exception Exp)
			{
				throw new Exception("Save Connections Settings error, '" + Exp.Message + "'");
			}

			try
			{
				this.SaveUserList();
			}
			catch (Exception Exp)
			{
				throw new Exception("Save Users & Permissions error: '" + Exp.Message + "'");
			}
		}

		private void SaveOptions()
		{
			// Passing true here stops LoadUserList from building the default root user on later
			// loads.
			Dup.m(true);
			Dup.y(checkBoxRemoting.Checked);
			Dup.E((int)numericUpDownPort.Value);
			Dup.t((int)numericUpDownMaxConns.Value);
			Dup.U(checkBoxSSL.Checked);

			// With SSL unchecked the stored certificate is cleared even though the text box still
			// shows its path.
			if (checkBoxSSL.Checked)
			{
				Dpf sslCert = textBoxSSLPath.Tag as Dpf;
				if (sslCert != null)
				{
					Dup.j(sslCert);
				}
				else
				{
					Dup.j(null);
				}
			}
			else
			{
				Dup.j(null);
			}
		}

		private void SaveUserList()
		{
			ValidateUserList();
			Dup.X(GetUserList());
		}

		/// <summary>
		/// Returns the output of DuV.D when it succeeds; otherwise the text comes back unchanged,
		/// null included.
		/// </summary>
		private string TryDecryptText(string msg)
		{
			string temp;
			if (msg != null && DuV.D(msg, out temp))
			{
				return temp;
			}
			return msg;
		}

		#endregion

		#region Control events

		private void buttonBrowseSSL_Click(object sender, EventArgs e)
		{
			Dpf info = textBoxSSLPath.Tag as Dpf;
			Dia frmAttr = new Dia(info, 3);
			// Only OK with a non-null result replaces the certificate; Cancel keeps the current
			// Tag and text and does not mark the panel dirty.
			if (frmAttr.ShowDialog(this) == DialogResult.OK && frmAttr.X() != null)
			{
				textBoxSSLPath.Tag = frmAttr.X();
				textBoxSSLPath.Text = frmAttr.X().PP();

				SetDirty();
			}
		}

		private void checkBoxRemoting_CheckedChanged(object sender, EventArgs e)
		{
			UpdateFormState();
			SetDirty();
		}

		private void dataGridViewUsers_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Ignored while settings are loading, so filling the grid does not rewrite user
			// objects.
			if ("loading settings".Equals(this.Tag))
			{
				return;
			}

			if (dataGridViewUsers.CurrentCell != null)
			{
				Dul user = dataGridViewUsers.CurrentRow.Tag as Dul;
				if (user == null)
				{
					// A row typed into the new-row line has no Dul yet, so one is created here and
					// kept on the row; until then the row is left out of saves.
					user = new Dul();
					this.dataGridViewUsers.CurrentRow.Tag = user;
				}

				if (e.ColumnIndex == 0)
				{
					user.B(dataGridViewUsers.CurrentCell.Value as string);
				}
				else if (e.ColumnIndex == 1)
				{
					String pwd = dataGridViewUsers.CurrentCell.Value as string;
					// A password cell left untouched ends its edit with the masked text, for
					// example "******" for "secret", which matches and keeps the stored password;
					// any other text, such as "abc", becomes the new password and the cell shows
					// "***".
					if (pwd != GetDisplayPassword(user.s()))
					{
						user.k(TryDecryptText(pwd));
					}
					this.dataGridViewUsers.CurrentCell.Value = GetDisplayPassword(pwd);
				}
			}

			SetDirty();
		}

		private void dataGridViewUsers_SelectionChanged(object sender, EventArgs e)
		{
			if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
			{
				return;
			}

			// A new-row placeholder or an untagged row gives null, which disables and empties the
			// permissions grid.
			RefreshUserTable(GetSelectedUser());
		}

		private void dataGridViewUsers_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// The key is marked handled so the deletion goes through the confirmation in
				// DeleteCurrentRow.
				e.Handled = true;
				DeleteCurrentRow();
			}
		}

		private void contextMenuUserList_Opening(object sender, CancelEventArgs e)
		{
			DataGridViewRow row = this.dataGridViewUsers.CurrentRow;
			// The menu still opens, but is disabled when there is no current row or the current
			// row is the new-row placeholder.
			contextMenuUserList.Enabled = row != null && !row.IsNewRow;
		}

		private void menuItemDeleteUser_Click(object sender, EventArgs e)
		{
			this.DeleteCurrentRow();
		}

		private void dataGridViewPermissions_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
			{
				return;
			}

			// Only the Grant column of a real row is used; the cell holds a bool because
			// RefreshCheckBoxes adds each row with a bool value.
			if (e.ColumnIndex == 1 && e.RowIndex > -1 && e.RowIndex < dataGridViewPermissions.Rows.Count)
			{
				string dsn = dataGridViewPermissions.Rows[e.RowIndex].Cells[0].Value as string;
				bool grant = (bool) dataGridViewPermissions.Rows[e.RowIndex].Cells[1].Value;
				SetGrant(GetSelectedUser(), dsn, grant);
			}

			SetDirty();
		}

		private void checkBoxSSL_CheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateFormState();
		}

		private void numericUpDownPort_ValueChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void numericUpDownMaxConns_ValueChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		#endregion

		#region Other functions

		private void SetDirty()
		{
			// Programmatic filling during construction or loading is not a user change and does
			// not force a listener restart.
			if (!"loading settings".Equals(this.Tag) && !"initialization".Equals(this.Tag))
			{
				m_UpdatDrv = true;
			}
		}

		private void RefreshUserTable(Dul user)
		{
			if (user != null)
			{
				dataGridViewPermissions.Enabled = true;
			}
			else
			{
				dataGridViewPermissions.Enabled = false;
			}

			RefreshCheckBoxes(user);
		}

		/// <summary>
		/// Adds the DSN key or overwrites it in the user's dictionary; with no user selected it
		/// shows an error and changes nothing.
		/// </summary>
		private void SetGrant(Dul user, string dsn, bool grant)
		{
			if (user != null)
			{
				if (user.X().ContainsKey(dsn))
				{
					user.X()[dsn] = grant;
				}
				else
				{
					user.X().Add(dsn, grant);
				}
			}
			else
			{
				MessageBox.Show("Please select a user.", m_OdbcSetupForm.i(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void UpdateFormState()
		{
			bool flg = checkBoxRemoting.Checked;
			labelPort1.Enabled = flg;
			this.numericUpDownPort.Enabled = flg;
			this.labelMaxConns.Enabled = flg;
			this.numericUpDownMaxConns.Enabled = flg;
			this.checkBoxSSL.Enabled = flg;

			flg = checkBoxSSL.Checked;
			// The certificate label and browse button need both the listener and SSL checked; the
			// read-only path box is not toggled.
			labelSSLPath.Enabled = flg && checkBoxRemoting.Checked;
			buttonBrowseSSL.Enabled = flg && checkBoxRemoting.Checked;
		}

		/// <summary>
		/// One row per DSN in m_DsnList order; a DSN missing from the user's dictionary shows
		/// unchecked, and dictionary entries for DSNs not in the list stay stored but hidden.
		/// </summary>
		private void RefreshCheckBoxes(Dul user)
		{
			dataGridViewPermissions.Rows.Clear();
			if (user != null)
			{
				foreach (string dsn in m_DsnList)
				{
					bool chk = false;
					if (user != null && user.X().ContainsKey(dsn))
					{
						chk = (bool)user.X()[dsn];
					}

					dataGridViewPermissions.Rows.Add(dsn, chk);
				}
			}
		}

		/// <summary>
		/// Uses the current row, not the selection; the new-row placeholder and rows not yet given
		/// a Dul both yield null.
		/// </summary>
		private Dul GetSelectedUser()
		{
			Dul user;
			if (this.dataGridViewUsers.CurrentRow != null && !this.dataGridViewUsers.CurrentRow.IsNewRow)
			{
				user = this.dataGridViewUsers.CurrentRow.Tag as Dul;
			}
			else
			{
				user = null;
			}
			return user;
		}

		/// <summary>
		/// Collects users in grid order, skipping the placeholder and rows never given a Dul; the
		/// grid is what gets saved, so deleted rows simply drop out.
		/// </summary>
		private Dul[] GetUserList()
		{
			List<Dul> users = new List<Dul>();
			foreach (DataGridViewRow row in this.dataGridViewUsers.Rows)
			{
				Dul user = row.Tag as Dul;
				if (!row.IsNewRow && user != null)
				{
					users.Add(user);
				}
			}

			return users.ToArray();
		}

		private void DeleteCurrentRow()
		{
			DataGridViewRow row = this.dataGridViewUsers.CurrentRow;
			// Rows without a Dul get no prompt and are not removed here, and the panel is marked
			// dirty only after a confirmed removal.
			if (row != null && !row.IsNewRow)
			{
				Dul user = row.Tag as Dul;
				if (user != null && MessageBox.Show("Are you sure you want to delete the User '" + user.m() + "'?",
												m_OdbcSetupForm.i() + " - " + this.GetStoreTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					this.dataGridViewUsers.Rows.Remove(row);
					SetDirty();
				}
			}
		}

		private void ValidateUserList()
		{
			Dictionary<string, string> nameList = new Dictionary<string, string>();
			foreach (Dul user in GetUserList())
			{
				if (string.IsNullOrEmpty(user.m()))
				{
					throw new Exception("User name can't be empty.");
				}
				// Duplicates are detected by N() values, while the error text and the empty check
				// use m().
				if (nameList.ContainsKey(user.N()))
				{
					throw new Exception("A duplicate user '" + user.m() + "' exists on the table");
				}
				nameList.Add(user.N(), user.m());
			}
		}

		private static string GetDisplayPassword(string decryptPwd)
		{
			// Gives one asterisk per character, so "pass1" becomes "*****"; null or empty gives
			// "".
			int len = decryptPwd == null ? 0 : decryptPwd.Length;
			StringBuilder sb = new StringBuilder();
			for (int k = 0; k < len; k++)
			{
				sb.Append("*");
			}

			return sb.ToString();
		}
		#endregion
	}
}
