/*
 * A settings page for a MySQL listener: enable flag, port, connection limit, SSL with a
 * certificate, a users grid with masked passwords, and per-user grants on each data source name.
 * Tag holds "initialization" or "loading settings" while the page is built or filled, and the
 * handlers check it to ignore the events that raises. OnLoad either shows the disabled message or
 * reads all values through QPL. Save writes them back through QPL, then calls QdB to start,
 * restart or stop the service. Each user row's Tag holds its QPU object, and edits change that
 * object in place.
 */
using System.ServiceProcess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace djo160V
{
	internal class RemotingPage : UserControl
	{
		private CheckBox enableListenerCheckBox;
		private NumericUpDown portNumeric;
		private Label portLabel;
		private NumericUpDown maxConnectionsNumeric;
		private Label maxConnectionsLabel;
		private TextBox certificateTextBox;
		private CheckBox requireSslCheckBox;
		private Button browseCertificateButton;
		private Label certificateLabel;
		private GroupBox usersGroupBox;
		private DataGridView usersGrid;
		private DataGridView permissionsGrid;
		private DataGridViewTextBoxColumn colUser;
		private DataGridViewTextBoxColumn colPassword;
		private DataGridViewTextBoxColumn colDSN;
		private DataGridViewCheckBoxColumn colGrant;
		private GroupBox connectionGroupBox;
		private QPE host;
		private List<string> dataSourceNames;
		private ContextMenuStrip usersContextMenu;
		private IContainer components;
		private ToolStripMenuItem menuItemDeleteUser;
		private bool settingsChanged;
		private Label messageLabel;
		private string disabledMessage;

		public RemotingPage()
		{
			// The events that InitializeComponent raises while setting values are ignored while
			// this tag is set; the finally block clears it even if construction throws.
			Tag = "initialization";
			try
			{
				this.InitializeComponent();
			}
			finally
			{
				Tag = null;
			}
		}

		public void InitializeComponent()
		{
			components = new Container();
			connectionGroupBox = new GroupBox();
			certificateTextBox = new TextBox();
			requireSslCheckBox = new CheckBox();
			browseCertificateButton = new Button();
			certificateLabel = new Label();
			maxConnectionsNumeric = new NumericUpDown();
			maxConnectionsLabel = new Label();
			portNumeric = new NumericUpDown();
			portLabel = new Label();
			enableListenerCheckBox = new CheckBox();
			usersGroupBox = new GroupBox();
			permissionsGrid = new DataGridView();
			colDSN = new DataGridViewTextBoxColumn();
			colGrant = new DataGridViewCheckBoxColumn();
			usersGrid = new DataGridView();
			colUser = new DataGridViewTextBoxColumn();
			colPassword = new DataGridViewTextBoxColumn();
			usersContextMenu = new ContextMenuStrip(components);
			menuItemDeleteUser = new ToolStripMenuItem();
			messageLabel = new Label();
			connectionGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)maxConnectionsNumeric).BeginInit();
			((System.ComponentModel.ISupportInitialize)portNumeric).BeginInit();
			usersGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)permissionsGrid).BeginInit();
			((System.ComponentModel.ISupportInitialize)usersGrid).BeginInit();
			usersContextMenu.SuspendLayout();
			SuspendLayout();
			connectionGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			connectionGroupBox.Controls.Add(certificateTextBox);
			connectionGroupBox.Controls.Add(requireSslCheckBox);
			connectionGroupBox.Controls.Add(browseCertificateButton);
			connectionGroupBox.Controls.Add(certificateLabel);
			connectionGroupBox.Controls.Add(maxConnectionsNumeric);
			connectionGroupBox.Controls.Add(maxConnectionsLabel);
			connectionGroupBox.Controls.Add(portNumeric);
			connectionGroupBox.Controls.Add(portLabel);
			connectionGroupBox.Controls.Add(enableListenerCheckBox);
			connectionGroupBox.Location = new Point(6, 10);
			connectionGroupBox.Name = "connectionGroupBox";
			connectionGroupBox.Size = new Size(606, 107);
			connectionGroupBox.TabIndex = 0;
			connectionGroupBox.TabStop = false;
			connectionGroupBox.Text = "Connection";
			certificateTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			certificateTextBox.Location = new Point(177, 73);
			certificateTextBox.Name = "certificateTextBox";
			certificateTextBox.ReadOnly = true;
			certificateTextBox.Size = new Size(386, 20);
			certificateTextBox.TabIndex = 4;
			requireSslCheckBox.AutoSize = true;
			requireSslCheckBox.Location = new Point(16, 48);
			requireSslCheckBox.Name = "requireSslCheckBox";
			requireSslCheckBox.Size = new Size(86, 17);
			requireSslCheckBox.TabIndex = 3;
			requireSslCheckBox.Text = "Require &SSL";
			requireSslCheckBox.UseVisualStyleBackColor = true;
			requireSslCheckBox.CheckedChanged += new EventHandler(this.requireSslCheckBox_CheckedChanged);
			browseCertificateButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			browseCertificateButton.Location = new Point(569, 71);
			browseCertificateButton.Name = "browseCertificateButton";
			browseCertificateButton.Size = new Size(31, 23);
			browseCertificateButton.TabIndex = 5;
			browseCertificateButton.Text = "...";
			browseCertificateButton.UseVisualStyleBackColor = true;
			browseCertificateButton.Click += new EventHandler(this.browseCertificateButton_Click);
			certificateLabel.AutoSize = true;
			certificateLabel.Location = new Point(57, 76);
			certificateLabel.Name = "certificateLabel";
			certificateLabel.Size = new Size(114, 13);
			certificateLabel.TabIndex = 47;
			certificateLabel.Text = "SSL Server Certificate:";
			certificateLabel.TextAlign = ContentAlignment.MiddleLeft;
			maxConnectionsNumeric.Location = new Point(412, 19);
			maxConnectionsNumeric.Name = "maxConnectionsNumeric";
			maxConnectionsNumeric.Size = new Size(60, 20);
			maxConnectionsNumeric.TabIndex = 2;
			maxConnectionsNumeric.Value = new decimal(new int[] {	25, 0, 0, 0});
			maxConnectionsNumeric.ValueChanged += new EventHandler(this.maxConnectionsNumeric_ValueChanged);
			maxConnectionsLabel.AutoSize = true;
			maxConnectionsLabel.Location = new Point(314, 21);
			maxConnectionsLabel.Name = "maxConnectionsLabel";
			maxConnectionsLabel.Size = new Size(92, 13);
			maxConnectionsLabel.TabIndex = 8;
			maxConnectionsLabel.Text = "Max &Connections:";
			maxConnectionsLabel.TextAlign = ContentAlignment.MiddleLeft;
			portNumeric.Location = new Point(213, 19);
			portNumeric.Maximum = new decimal(new int[] {	65656, 0, 0, 0});
			portNumeric.Name = "portNumeric";
			portNumeric.Size = new Size(60, 20);
			portNumeric.TabIndex = 1;
			portNumeric.Value = new decimal(new int[] {	3307, 0, 0, 0});
			portNumeric.ValueChanged += new EventHandler(this.portNumeric_ValueChanged);
			portLabel.AutoSize = true;
			portLabel.Location = new Point(178, 21);
			portLabel.Name = "portLabel";
			portLabel.Size = new Size(29, 13);
			portLabel.TabIndex = 6;
			portLabel.Text = "P&ort:";
			portLabel.TextAlign = ContentAlignment.MiddleLeft;
			enableListenerCheckBox.AutoSize = true;
			enableListenerCheckBox.Location = new Point(16, 20);
			enableListenerCheckBox.Name = "enableListenerCheckBox";
			enableListenerCheckBox.Size = new Size(133, 17);
			enableListenerCheckBox.TabIndex = 0;
			enableListenerCheckBox.Text = "Enable MySQL listener";
			enableListenerCheckBox.UseVisualStyleBackColor = true;
			enableListenerCheckBox.CheckedChanged += new EventHandler(this.enableListenerCheckBox_CheckedChanged);
			usersGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			usersGroupBox.Controls.Add(permissionsGrid);
			usersGroupBox.Controls.Add(usersGrid);
			usersGroupBox.Location = new Point(6, 123);
			usersGroupBox.Name = "usersGroupBox";
			usersGroupBox.Size = new Size(606, 263);
			usersGroupBox.TabIndex = 1;
			usersGroupBox.TabStop = false;
			usersGroupBox.Text = "Users && Permissions";
			permissionsGrid.AllowUserToAddRows = false;
			permissionsGrid.AllowUserToDeleteRows = false;
			permissionsGrid.AllowUserToResizeColumns = false;
			permissionsGrid.AllowUserToResizeRows = false;
			permissionsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			permissionsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			permissionsGrid.Columns.AddRange(new DataGridViewColumn[] {colDSN, colGrant});
			permissionsGrid.Location = new Point(251, 19);
			permissionsGrid.MultiSelect = false;
			permissionsGrid.Name = "permissionsGrid";
			permissionsGrid.RowHeadersVisible = false;
			permissionsGrid.Size = new Size(349, 237);
			permissionsGrid.TabIndex = 1;
			permissionsGrid.CellValueChanged += new DataGridViewCellEventHandler(this.permissionsGrid_CellValueChanged);
			colDSN.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			colDSN.HeaderText = "DSN (Database)";
			colDSN.Name = "colDSN";
			colDSN.ReadOnly = true;
			colGrant.HeaderText = "Grant";
			colGrant.Name = "colGrant";
			colGrant.Resizable = DataGridViewTriState.True;
			colGrant.SortMode = DataGridViewColumnSortMode.Automatic;
			colGrant.Width = 50;
			usersGrid.AllowUserToResizeRows = false;
			usersGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			usersGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			usersGrid.Columns.AddRange(new DataGridViewColumn[] {colUser, colPassword});
			usersGrid.ContextMenuStrip = usersContextMenu;
			usersGrid.Location = new Point(7, 19);
			usersGrid.MultiSelect = false;
			usersGrid.Name = "usersGrid";
			usersGrid.RowHeadersWidth = 28;
			usersGrid.Size = new Size(238, 238);
			usersGrid.TabIndex = 0;
			usersGrid.CellEndEdit += new DataGridViewCellEventHandler(this.usersGrid_CellEndEdit);
			usersGrid.KeyDown += new KeyEventHandler(this.usersGrid_KeyDown);
			usersGrid.SelectionChanged += new EventHandler(this.usersGrid_SelectionChanged);
			colUser.HeaderText = "User";
			colUser.Name = "colUser";
			colUser.Width = 80;
			colPassword.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			colPassword.HeaderText = "Password";
			colPassword.Name = "colPassword";
			usersContextMenu.Items.AddRange(new ToolStripItem[] {menuItemDeleteUser});
			usersContextMenu.Name = "usersContextMenu";
			usersContextMenu.Size = new Size(108, 26);
			usersContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.usersContextMenu_Opening);
			menuItemDeleteUser.Name = "menuItemDeleteUser";
			menuItemDeleteUser.Size = new Size(107, 22);
			menuItemDeleteUser.Text = "&Delete";
			menuItemDeleteUser.Click += new EventHandler(this.menuItemDeleteUser_Click);
			messageLabel.AutoSize = true;
			messageLabel.ForeColor = Color.Red;
			messageLabel.Location = new Point(12, 9);
			messageLabel.Name = "messageLabel";
			messageLabel.Size = new Size(50, 13);
			messageLabel.TabIndex = 3;
			messageLabel.Text = "Message";
			messageLabel.Visible = false;
			Controls.Add(messageLabel);
			Controls.Add(usersGroupBox);
			Controls.Add(connectionGroupBox);
			Name = "RemotingPage";
			Size = new Size(618, 392);
			connectionGroupBox.ResumeLayout(false);
			connectionGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)maxConnectionsNumeric).EndInit();
			((System.ComponentModel.ISupportInitialize)portNumeric).EndInit();
			usersGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)permissionsGrid).EndInit();
			((System.ComponentModel.ISupportInitialize)usersGrid).EndInit();
			usersContextMenu.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Clears settingsChanged, so a restart is requested only for edits made after the host is
		/// set. host must be set before load or save, because their message boxes use host.l() as
		/// the caption.
		/// </summary>
		public void SetHost(QPE value)
		{
			host = value;
			settingsChanged = false;
		}

		/// <summary>
		/// Connection settings are saved before users, and both are saved before the service call.
		/// Any exception is shown in a message box and turned into false rather than thrown.
		/// </summary>
		public bool Save(QPg context)
		{
			bool result;
			try
			{
				SaveSettings();
				if (enableListenerCheckBox.Checked)
				{
					StartOrRestartService();
				}
				else
				{
					StopService();
				}
				result = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, host.l() + " - " + GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			return result;
		}

		public string GetTitle()
		{
			string title = "Remoting";
			return title;
		}

		public void SetDisabledMessage(string message)
		{
			disabledMessage = message;
		}

		/// <summary>
		/// A non-empty disabledMessage is used as a format string with {0} = "ODBC Remoting". Both
		/// groups move down 20 px to make room for the label, and the users group loses 20 px of
		/// height so its bottom edge stays put. No settings are loaded in that case.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			bool noMessage = string.IsNullOrEmpty(disabledMessage);
			if (!noMessage)
			{
				connectionGroupBox.Enabled = false;
				usersGroupBox.Enabled = false;
				messageLabel.Visible = true;
				messageLabel.Text = string.Format(disabledMessage, "ODBC Remoting");
				connectionGroupBox.Top += 20;
				usersGroupBox.Top += 20;
				usersGroupBox.Height -= 20;
			}
			else
			{
				try
				{
					this.LoadSettings();
					UpdateControlStates();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, host.l(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// When QdB.I() equals Running, QdB.w is called only if something changed; for any other
		/// status, QdB.P is called.
		/// </summary>
		private void StartOrRestartService()
		{
			if (QdB.I() == ServiceControllerStatus.Running)
			{
				if (settingsChanged)
				{
					QdB.w();
				}
			}
			else
			{
				QdB.P();
			}
		}

		private void StopService()
		{
			if (QdB.I() == ServiceControllerStatus.Running)
			{
				QdB.K();
			}
		}

		/// <summary>
		/// Data source names must be loaded before users, because the default root user takes its
		/// grants from them. The first row is selected after the tag is cleared, so
		/// SelectionChanged fires and fills the permissions grid; with no rows, the permissions
		/// grid is cleared and disabled.
		/// </summary>
		private void LoadSettings()
		{
			try
			{
				Tag = "loading settings";
				this.LoadConnectionSettings();
				LoadDataSourceNames();
				this.LoadUsers();
			}
			catch (Exception ex)
			{
				throw new Exception("LoadSetting Errors: '" + ex.Message + "'");
			}
			finally
			{
				Tag = null;
			}
			if (usersGrid.Rows.Count > 0)
			{
				usersGrid.Rows[0].Selected = true;
			}
			else
			{
				ShowUserPermissions(null);
			}
		}

		private void LoadConnectionSettings()
		{
			enableListenerCheckBox.Checked = QPL.P();
			portNumeric.Value = (decimal)QPL.e();
			maxConnectionsNumeric.Value = (decimal)QPL.w();
			requireSslCheckBox.Checked = QPL.o();
			QiV certificate = QPL.d();
			if (certificate != null)
			{
				certificateTextBox.Text = certificate.jd();
				certificateTextBox.Tag = certificate;
			}
			else
			{
				certificateTextBox.Text = "";
				certificateTextBox.Tag = null;
			}
		}

		/// <summary>
		/// When QPL.V returns no users and QPL.u() is false, an unsaved "root" user is shown,
		/// granted on every data source name. Each row shows the name and a masked password, and
		/// keeps the QPU in its Tag.
		/// </summary>
		private void LoadUsers()
		{
			usersGrid.Rows.Clear();
			QPU[] users = QPL.V();
			if (users.Length == 0)
			{
				if (!QPL.u())
				{
					QPU rootUser = new QPU();
					rootUser.R("root");
					foreach (string name in dataSourceNames)
					{
						if (!rootUser.x().ContainsKey(name))
						{
							rootUser.x().Add(name, true);
						}
					}
					QPU[] array = new QPU[] {rootUser};
					users = array;
				}
			}
			QPU[] array2 = users;
			for (int index = 0; index < array2.Length; index++)
			{
				QPU user = array2[index];
				DataGridViewRow row = usersGrid.Rows[usersGrid.Rows.Add(new object[] {user.c(), MaskPassword(user.B())})];
				row.Tag = user;
			}
		}

		/// <summary>
		/// The list is filled only once per page; later loads reuse it.
		/// </summary>
		private void LoadDataSourceNames()
		{
			if (dataSourceNames == null)
			{
				dataSourceNames = new List<string>();
				dataSourceNames.AddRange(QPL.K());
			}
		}

		private void SaveSettings()
		{
			try
			{
				this.SaveConnectionSettings();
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

		/// <summary>
		/// A certificate is stored only when SSL is required; otherwise null is passed.
		/// </summary>
		private void SaveConnectionSettings()
		{
			QPL.F(true);
			QPL.w(enableListenerCheckBox.Checked);
			QPL.t((int)portNumeric.Value);
			QPL.N((int)maxConnectionsNumeric.Value);
			QPL.y(requireSslCheckBox.Checked);
			if (requireSslCheckBox.Checked)
			{
				QiV certificate = certificateTextBox.Tag as QiV;
				if (certificate != null)
				{
					QPL.B(certificate);
				}
				else
				{
					QPL.B(null);
				}
			}
			else
			{
				QPL.B(null);
			}
		}

		/// <summary>
		/// Validation throws before QPL.u is called, so invalid rows write no users; connection
		/// settings have already been saved by then.
		/// </summary>
		private void SaveUsers()
		{
			ValidateUsers();
			QPL.u(GetUsers());
		}

		/// <summary>
		/// Returns the converted text only when QPZ.R succeeds; a null password, or one that QPZ.R
		/// rejects, is returned unchanged.
		/// </summary>
		private string ConvertPassword(string password)
		{
			string converted;
			string result = ((password == null || !QPZ.R(password, out converted)) ? password : converted);
			return result;
		}

		/// <summary>
		/// The dialog starts from the current certificate; the text box and its Tag change only on
		/// OK with a non-null selection.
		/// </summary>
		private void browseCertificateButton_Click(object sender, EventArgs e)
		{
			QiV certificate = certificateTextBox.Tag as QiV;
			QdQ dialog = new QdQ(certificate, 3);
			DialogResult dialogResult = dialog.ShowDialog(this);
			if (dialogResult == DialogResult.OK && dialog.e() != null)
			{
				certificateTextBox.Tag = dialog.e();
				certificateTextBox.Text = dialog.e().jd();
				this.MarkChanged();
			}
		}

		private void enableListenerCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
			this.MarkChanged();
		}

		/// <summary>
		/// A row typed into the new-row line has no QPU yet, so one is created here. For the
		/// password column, a stored "abc" shows as "***"; if the cell still reads "***" after
		/// editing, the stored password is kept, and any other text is converted and stored. The
		/// cell is then re-masked.
		/// </summary>
		private void usersGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if ("loading settings".Equals(Tag)) return;
			if (usersGrid.CurrentCell != null)
			{
				QPU user = usersGrid.CurrentRow.Tag as QPU;
				if (user == null)
				{
					user = new QPU();
					usersGrid.CurrentRow.Tag = user;
				}
				if (e.ColumnIndex == 0)
				{
					user.R(usersGrid.CurrentCell.Value as string);
				}
				else if (e.ColumnIndex == 1)
				{
					string password = usersGrid.CurrentCell.Value as string;
					if (password != MaskPassword(user.B()))
					{
						user.B(ConvertPassword(password));
					}
					usersGrid.CurrentCell.Value = MaskPassword(password);
				}
			}
			this.MarkChanged();
		}

		private void usersGrid_SelectionChanged(object sender, EventArgs e)
		{
			if ("loading settings".Equals(Tag) || "initialization".Equals(Tag)) return;
			ShowUserPermissions(GetSelectedUser());
		}

		private void usersGrid_KeyDown(object sender, KeyEventArgs e)
		{
			// Marking the key handled stops the grid's own row deletion, so Delete always goes
			// through the confirmation.
			if (e.KeyCode != Keys.Delete) return;
			e.Handled = true;
			DeleteSelectedUser();
		}

		private void usersContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DataGridViewRow row = usersGrid.CurrentRow;
			// No row, or only the new-row placeholder, disables the menu.
			usersContextMenu.Enabled = (row != null && !row.IsNewRow);
		}

		private void menuItemDeleteUser_Click(object sender, EventArgs e)
		{
			DeleteSelectedUser();
		}

		private void permissionsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if ("loading settings".Equals(Tag) || "initialization".Equals(Tag)) return;
			// Only the Grant column on a real row updates a permission; edits from other columns
			// still mark the page changed.
			if (e.ColumnIndex == 1 && e.RowIndex > -1)
			{
				if (e.RowIndex < permissionsGrid.Rows.Count)
				{
					string dataSource = permissionsGrid.Rows[e.RowIndex].Cells[0].Value as string;
					bool granted = (bool)permissionsGrid.Rows[e.RowIndex].Cells[1].Value;
					SetPermission(GetSelectedUser(), dataSource, granted);
				}
			}
			this.MarkChanged();
		}

		private void requireSslCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.MarkChanged();
			UpdateControlStates();
		}

		private void portNumeric_ValueChanged(object sender, EventArgs e)
		{
			this.MarkChanged();
		}

		private void maxConnectionsNumeric_ValueChanged(object sender, EventArgs e)
		{
			this.MarkChanged();
		}

		private void MarkChanged()
		{
			// Changes raised during construction or loading do not count toward a service restart.
			bool loading = "loading settings".Equals(Tag) || "initialization".Equals(Tag);
			if (!loading)
			{
				settingsChanged = true;
			}
		}

		private void ShowUserPermissions(QPU user)
		{
			if (user != null)
			{
				permissionsGrid.Enabled = true;
			}
			else
			{
				permissionsGrid.Enabled = false;
			}
			FillPermissions(user);
		}

		private void SetPermission(QPU user, string dataSource, bool granted)
		{
			if (user != null)
			{
				if (user.x().ContainsKey(dataSource))
				{
					user.x()[dataSource] = granted;
				}
				else
				{
					user.x().Add(dataSource, granted);
				}
			}
			else
			{
				MessageBox.Show("Please select a user.", host.l(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void UpdateControlStates()
		{
			bool listenerEnabled = enableListenerCheckBox.Checked;
			portLabel.Enabled = listenerEnabled;
			portNumeric.Enabled = listenerEnabled;
			maxConnectionsLabel.Enabled = listenerEnabled;
			maxConnectionsNumeric.Enabled = listenerEnabled;
			requireSslCheckBox.Enabled = listenerEnabled;
			bool sslRequired = requireSslCheckBox.Checked;
			// The certificate controls need both the listener and SSL checked; the read-only text
			// box is left enabled.
			certificateLabel.Enabled = (listenerEnabled && sslRequired);
			browseCertificateButton.Enabled = (listenerEnabled && sslRequired);
		}

		private void FillPermissions(QPU user)
		{
			// Rows follow dataSourceNames in order, and names missing from the user's map show as
			// unchecked. Map entries for names not in the list are not shown, but they remain in
			// the map.
			permissionsGrid.Rows.Clear();
			if (user != null)
			{
				foreach (string name in dataSourceNames)
				{
					bool granted = false;
					// A grant counts as present when the data source is a key mapped to true.
					if (user.x().ContainsKey(name))
					{
						granted = user.x()[name];
					}
					permissionsGrid.Rows.Add(name, granted);
				}
			}
		}

		private QPU GetSelectedUser()
		{
			QPU user;
			if (usersGrid.CurrentRow != null && !usersGrid.CurrentRow.IsNewRow)
			{
				user = (usersGrid.CurrentRow.Tag as QPU);
			}
			else
			{
				user = null;
			}
			return user;
		}

		/// <summary>
		/// Skips the new-row placeholder and any row without a QPU.
		/// </summary>
		private QPU[] GetUsers()
		{
			List<QPU> users = new List<QPU>();
			foreach (DataGridViewRow row in usersGrid.Rows)
			{
				QPU user = row.Tag as QPU;
				if (!row.IsNewRow && user != null)
				{
					users.Add(user);
				}
			}
			QPU[] array = users.ToArray();
			return array;
		}

		private void DeleteSelectedUser()
		{
			DataGridViewRow row = usersGrid.CurrentRow;
			if (row != null && !row.IsNewRow)
			{
				QPU user = row.Tag as QPU;
				if (user != null)
				{
					if (MessageBox.Show("Are you sure you want to delete the User '" + user.c() + "'?", host.l() + " - " + GetTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
					{
						usersGrid.Rows.Remove(row);
						this.MarkChanged();
					}
				}
			}
		}

		/// <summary>
		/// Throws on the first empty name. Duplicates are matched on the key user.a(), not on the
		/// displayed name c().
		/// </summary>
		private void ValidateUsers()
		{
			Dictionary<string, string> seen = new Dictionary<string, string>();
			QPU[] array = GetUsers();
			for (int index = 0; index < array.Length; index++)
			{
				QPU user = array[index];
				if (string.IsNullOrEmpty(user.c()))
				{
					throw new Exception("User name can't be empty.");
				}
				if (seen.ContainsKey(user.a()))
				{
					throw new Exception("A duplicate user '" + user.c() + "' exists on the table");
				}
				seen.Add(user.a(), user.c());
			}
		}

		/// <summary>
		/// Returns one '*' per character: "secret" becomes "******", and null becomes "".
		/// </summary>
		private static string MaskPassword(string password)
		{
			int length = (password != null) ? password.Length : 0;
			StringBuilder builder = new StringBuilder();
			for (int index = 0; index < length; index++)
			{
				builder.Append("*");
			}
			string result = builder.ToString();
			return result;
		}
	}
}
