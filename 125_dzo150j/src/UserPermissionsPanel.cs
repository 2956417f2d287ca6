/*
 * A user control that edits which users may use which data sources. The left grid lists users,
 * showing each login and a masked password. The right grid lists every data source name with a
 * grant checkbox for the selected user. Each user row's Tag holds an
 * ODBCSecurityConfigEntryRemoting, created on that row's first finished edit. The permissions grid
 * is rebuilt from this entry when the selection changes, and ticking a box writes back to its
 * PermissionList. While the control's Tag reads "initialization" or "loading settings", the
 * handlers skip their work. Otherwise every edit sets isItemChanged.
 */
namespace dzo150j
{
  using System;

  using System.Collections.Generic;

  using System.ComponentModel;

  using System.Drawing;

  using System.Text;

  using System.Windows.Forms;

  internal class UserPermissionsPanel : System.Windows.Forms.UserControl
  {
    private static System.Resources.ResourceManager resman;

    private GroupBox gbRdpAcess;

    private DataGridView dgvPermissions;

    private DataGridView dgvUsers;

    private DataGridViewTextBoxColumn colDSN;

    private DataGridViewTextBoxColumn colUser;

    private DataGridViewCheckBoxColumn colGrant;

    private DataGridViewTextBoxColumn colPassword;

    /// <summary>
    /// Supplies the title used by this panel's message boxes through GetTitle.
    /// </summary>
    private ListenerSettings isItem;

    /// <summary>
    /// The data source names shown as permission rows, one row each and in this order.
    /// </summary>
    private List<string> dsns;

    private ContextMenuStrip contextMenuStrip1;

    private System.ComponentModel.IContainer components;

    private ToolStripMenuItem menuItemDeleteUser;

    /// <summary>
    /// Set by DataChanged, and never during initialization or loading.
    /// </summary>
    private bool isItemChanged;

    /// <summary>
    /// Captured when an edit starts, so the end of a password edit can tell whether the cell really
    /// changed.
    /// </summary>
    private string passwordBeforeEdit;

    public UserPermissionsPanel()
    {
      // The marker lets grid events fired while the grids are being built return early. The
      // finally block clears it even if setup throws.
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
      this.dgvPermissions = new DataGridView();
      this.components = new System.ComponentModel.Container();
      this.gbRdpAcess = new GroupBox();
      this.colGrant = new DataGridViewCheckBoxColumn();
      this.colPassword = new DataGridViewTextBoxColumn();
      this.dgvUsers = new DataGridView();
      this.colUser = new DataGridViewTextBoxColumn();
      this.colDSN = new DataGridViewTextBoxColumn();
      this.contextMenuStrip1 = new ContextMenuStrip(this.components);
      this.menuItemDeleteUser = new ToolStripMenuItem();
      this.gbRdpAcess.SuspendLayout();
      ((ISupportInitialize)this.dgvUsers).BeginInit();
      ((ISupportInitialize)this.dgvPermissions).BeginInit();
      this.contextMenuStrip1.SuspendLayout();

      this.SuspendLayout();

      this.gbRdpAcess.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
              | AnchorStyles.Left)
              | AnchorStyles.Right)));
      this.gbRdpAcess.Controls.Add(this.dgvPermissions);
      this.gbRdpAcess.Controls.Add(this.dgvUsers);
      this.gbRdpAcess.Location = new Point(0, 0);
      this.gbRdpAcess.Name = "gbRdpAcess";
      this.gbRdpAcess.Size = new Size(606, 263);
      this.gbRdpAcess.TabIndex = 1;
      this.gbRdpAcess.TabStop = false;
      this.gbRdpAcess.Text = _resman.GetString("gpUsersPermissions_Text");

      this.dgvPermissions.AllowUserToAddRows = false;
      this.dgvPermissions.AllowUserToDeleteRows = false;
      this.dgvPermissions.AllowUserToResizeColumns = false;
      this.dgvPermissions.AllowUserToResizeRows = false;
      this.dgvPermissions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
              | AnchorStyles.Left)
              | AnchorStyles.Right)));
      this.dgvPermissions.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dgvPermissions.Columns.AddRange(new DataGridViewColumn[] {
      this.colDSN,
      this.colGrant});
      this.dgvPermissions.Location = new Point(251, 19);
      this.dgvPermissions.MultiSelect = false;
      this.dgvPermissions.Name = "dgvPermissions";
      this.dgvPermissions.RowHeadersVisible = false;
      this.dgvPermissions.Size = new Size(349, 237);
      this.dgvPermissions.TabIndex = 1;
      this.dgvPermissions.CellValueChanged += new DataGridViewCellEventHandler(this.dgvPermissions_CellValueChanged);

      this.colGrant.Resizable = DataGridViewTriState.True;
      this.colGrant.SortMode = DataGridViewColumnSortMode.Automatic;
      this.colGrant.Width = 50;

      this.colDSN.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.colDSN.HeaderText = _resman.GetString("colDSN_HeaderText");
      this.colDSN.Name = "colDSN";
      this.colDSN.ReadOnly = true;

      this.colGrant.HeaderText = _resman.GetString("colGrant_HeaderText");
      this.colGrant.Name = "colGrant";

      this.colPassword.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.colPassword.HeaderText = _resman.GetString("colPassword_HeaderText");
      this.colPassword.Name = "colPassword";

      this.dgvUsers.AllowUserToResizeRows = false;
      this.dgvUsers.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
              | AnchorStyles.Left)));
      this.dgvUsers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dgvUsers.Columns.AddRange(new DataGridViewColumn[] {
      this.colUser,
      this.colPassword});
      this.dgvUsers.ContextMenuStrip = this.contextMenuStrip1;
      this.dgvUsers.Location = new Point(7, 19);
      this.dgvUsers.MultiSelect = false;
      this.dgvUsers.Name = "dgvUsers";
      this.dgvUsers.RowHeadersWidth = 28;
      this.dgvUsers.Size = new Size(238, 238);
      this.dgvUsers.TabIndex = 0;
      this.dgvUsers.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dgvUsers_CellBeginEdit);
      this.dgvUsers.CellEndEdit += new DataGridViewCellEventHandler(this.dgvUsers_CellEndEdit);
      this.dgvUsers.KeyDown += new KeyEventHandler(this.dgvUsers_KeyDown);
      this.dgvUsers.SelectionChanged += new EventHandler(this.dgvUsers_SelectionChanged);

      this.colUser.HeaderText = _resman.GetString("colUser_HeaderText");
      this.colUser.Name = "colUser";
      this.colUser.Width = 80;
      this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
      this.menuItemDeleteUser});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new Size(108, 26);
      this.contextMenuStrip1.Opening += new CancelEventHandler(this.contextMenuStrip1_Opening);
      this.menuItemDeleteUser.Name = "menuItemDeleteUser";
      this.menuItemDeleteUser.Size = new Size(107, 22);
      this.menuItemDeleteUser.Text = _resman.GetString("menuItemDeleteUser_Text");
      this.menuItemDeleteUser.Click += new EventHandler(this.menuItemDeleteUser_Click);

      this.Controls.Add(this.gbRdpAcess);
      this.Name = "UserPermissionsPanel";
      this.Size = new Size(606, 263);
      this.gbRdpAcess.ResumeLayout(false);
      ((ISupportInitialize)this.dgvUsers).EndInit();
      ((ISupportInitialize)this.dgvPermissions).EndInit();
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    ///////////////////////////////////////////////////////////////////////////
    internal static System.Resources.ResourceManager _resman
    {
      get
      {
        if (resman == null)
          resman = new System.Resources.ResourceManager("UserPermissionsCfgPanel", typeof(UserPermissionsPanel).Assembly);

        return resman;
      }
    }

    public string GetPanelName()
    {
      return "Remoting";
    }

    ///////////////////////////////////////////////////////////////////////////
    private string NormalizePassword(string proposedPassword)
    {
      string normalized;
      // A null password, or one the platform cannot normalize, is returned unchanged.
      if ((proposedPassword != null) && Util.TryPlatformPasswordNormalize(proposedPassword, out normalized))
      {
        return normalized;
      }
      return proposedPassword;
    }

    private void dgvUsers_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      // This is stored for either column, but it is only compared when a password edit ends.
      passwordBeforeEdit = dgvUsers[e.ColumnIndex, e.RowIndex].Value as string;
    }

    private void dgvUsers_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      // Only the loading marker is checked here, and initialization is not.
      if ("loading settings".Equals(this.Tag))
        return;

      if (dgvUsers.CurrentCell != null)
      {
        // A row without an entry, such as a freshly typed one, gets a new entry attached to its
        // Tag.
        var user = dgvUsers.CurrentRow.Tag as ODBCSecurityConfigEntryRemoting;
        if (user == null)
        {
          user = new ODBCSecurityConfigEntryRemoting();
          dgvUsers.CurrentRow.Tag = user;
        }

        //
        // Save user name or password value
        if (e.ColumnIndex == 0)
        {
          user.Login = (dgvUsers.CurrentCell.Value as string);
        }
        else if (e.ColumnIndex == 1 && !object.ReferenceEquals(dgvUsers.CurrentCell.Value, passwordBeforeEdit))
        {
          // Ending an edit without typing leaves the same string object in the cell, so that case
          // skips this branch. This stops the shown mask from being saved as the password.
          var pass = dgvUsers.CurrentCell.Value as string;
          user.Password = (NormalizePassword(pass));
          // The entry keeps the normalized password, while the cell shows one asterisk per raw
          // character, for example "abc" becomes "***".
          dgvUsers.CurrentCell.Value = GetPasswordMask(pass);
        }
      }
      // This runs even when no cell is current, so the panel still counts as changed.
      DataChanged();
    }

    /// <summary>
    /// A null user, which happens with no row or with the new-row placeholder, leaves the
    /// permissions grid empty and disabled.
    /// </summary>
    private void dgvUsers_SelectionChanged(object sender, EventArgs e)
    {

      //
      // Skip while loading or initializing
      if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
        return;

      //
      // Load permisisons of selected user
      FillPermissions(GetSelectedUserSettings());
    }

    private void dgvUsers_KeyDown(object sender, KeyEventArgs e)
    {
      // Delete acts on the whole current user row, not on a cell's text, and asks for confirmation
      // first.
      if (e.KeyCode == Keys.Delete)
      {
        e.Handled = true;
        DeleteSelectedDSN();
      }
    }

    private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
    {
      var row = dgvUsers.CurrentRow;
      // This uses the same test as DeleteSelectedDSN, so the menu is only live when there is a row
      // it could delete.
      contextMenuStrip1.Enabled = (row != null) && (!row.IsNewRow);
    }

    private void menuItemDeleteUser_Click(object sender, EventArgs e)
    {
      DeleteSelectedDSN();
    }

    private void dgvPermissions_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {

      //
      // Skip while loading or initializing
      if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
        return;

      //
      // We set TRUE / FALSE
      if ((e.ColumnIndex == 1) && (e.RowIndex > -1 && e.RowIndex < this.dgvPermissions.Rows.Count))
      {
        // FillPermissionsTable puts a bool in column 1 of every row, so the cast holds for rows it
        // added.
        var dsn = this.dgvPermissions.Rows[e.RowIndex].Cells[0].Value as string;
        var grant = (bool)this.dgvPermissions.Rows[e.RowIndex].Cells[1].Value;

        //
        // Update permissions
        SetPermissionOfUser(GetSelectedUserSettings(), dsn, grant);
      }

      // The panel is marked changed for edits in any column, not only the grant column.
      DataChanged();
    }

    private void DataChanged()
    {
      if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
        return;
      isItemChanged = true;
    }

    private void FillPermissions(ODBCSecurityConfigEntryRemoting user)
    {
      if (user != null)
      {
        this.dgvPermissions.Enabled = true;
      }
      else
      {
        this.dgvPermissions.Enabled = false;
      }

      FillPermissionsTable(user);
    }

    /// <summary> 
    /// Set specific permission to relevant user
    /// </summary>
    private void SetPermissionOfUser(ODBCSecurityConfigEntryRemoting user, string dsn, bool grant)
    {
      // An existing key is overwritten and a missing key is added. With no user selected, an error
      // box is shown and nothing changes.
      if (user != null)
      {
        // set permission
        if (user.PermissionList.ContainsKey(dsn))
          user.PermissionList[dsn] = grant;
        else
          user.PermissionList.Add(dsn, grant);
      }
      else
      {
        MessageBox.Show(_resman.GetString("EXCEPTION_SELECT_USER"), isItem.GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    ///////////////////////////////////////////////////////////////////////////
    private void FillPermissionsTable(ODBCSecurityConfigEntryRemoting user)
    {
      // The grid is always cleared, so a null user leaves it empty.
      this.dgvPermissions.Rows.Clear();

      //
      // Fill dsn list with permisson states
      if (user != null)
      {
        foreach (string str in dsns)
        {
          var isGrant = false;
          // A data source counts as granted only when it has a key in the list with a true value.
          if ((user != null) && user.PermissionList.ContainsKey(str))
          {
            isGrant = user.PermissionList[str];
          }
          this.dgvPermissions.Rows.Add(str, isGrant);
        }
      }
    }

    ///////////////////////////////////////////////////////////////////////////
    private ODBCSecurityConfigEntryRemoting GetSelectedUserSettings()
    {
      // The new-row placeholder has no entry yet and is treated as no selection.
      if (dgvUsers.CurrentRow == null || dgvUsers.CurrentRow.IsNewRow)
        return null;

      // This is also null for a real row that has never been edited, because its Tag is unset.
      return dgvUsers.CurrentRow.Tag as ODBCSecurityConfigEntryRemoting;
    }

    ///////////////////////////////////////////////////////////////////////////
    private void DeleteSelectedDSN()
    {
      var row = dgvUsers.CurrentRow;
      if ((row != null) && (!row.IsNewRow))
      {
        //
        // Remove user entry
        var user = row.Tag as ODBCSecurityConfigEntryRemoting;
        if (user != null)
        {
          // A row without an entry is left in place with no prompt, and a row with one is removed
          // only on Yes.
          if (MessageBox.Show(string.Format(_resman.GetString("MESSAGE_DELETE_USER"), user.Login),
            isItem.GetTitle() + " - " + GetPanelName(),
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
          {
            dgvUsers.Rows.Remove(row);
          }
        }
      }
    }

    /// <summary>
    /// Get the mask string of password
    /// </summary>
    private static string GetPasswordMask(string ori)
    {
      // A null input gives an empty mask, and a length of 5 gives "*****".
      var len = ori == null ? 0 : ori.Length;
      var sb = new System.Text.StringBuilder();
      for (var i = 0; i < len; i++)
      {
        sb.Append("*");
      }
      return sb.ToString();
    }
  }
}
