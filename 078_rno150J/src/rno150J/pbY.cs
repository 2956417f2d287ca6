/*
 * A panel for editing remoting users and their per-DSN grants. Each row of the user grid carries a
 * pbU in its Tag, with the name, the resolved password and a dictionary of DSN grants. Selecting a
 * user refills the permission grid with one row per name in dsnNames, and ticking a box writes the
 * grant back into that user's dictionary. The control's Tag works as a mode flag: "initialization"
 * or "loading settings" mutes the event handlers and keeps modified from being set. Deleting a
 * user needs a confirmation.
 */
namespace rno150J
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Text;
    using System.Windows.Forms;

    internal class pbY : UserControl
    {
        // Methods
        public pbY()
        {
            // Handlers fired while the grids are being built return early because of this Tag. The
            // finally block clears it even if InitializeComponent throws.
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

        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gpUsersPermissions = new System.Windows.Forms.GroupBox();
            this.gridPermissions = new System.Windows.Forms.DataGridView();
            this.colDSN = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colGrant = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.gridUsers = new System.Windows.Forms.DataGridView();
            this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.usersContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
            this.gpUsersPermissions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPermissions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridUsers)).BeginInit();
            this.usersContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // gpUsersPermissions
            // 
            this.gpUsersPermissions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gpUsersPermissions.Controls.Add(this.gridPermissions);
            this.gpUsersPermissions.Controls.Add(this.gridUsers);
            this.gpUsersPermissions.Location = new System.Drawing.Point(0, 0);
            this.gpUsersPermissions.Name = "q";
            this.gpUsersPermissions.Size = new System.Drawing.Size(606, 263);
            this.gpUsersPermissions.TabIndex = 1;
            this.gpUsersPermissions.TabStop = false;
            this.gpUsersPermissions.Text = Q().GetString("gpUsersPermissions_Text");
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
            this.gridPermissions.Name = "K";
            this.gridPermissions.RowHeadersVisible = false;
            this.gridPermissions.Size = new System.Drawing.Size(349, 237);
            this.gridPermissions.TabIndex = 1;
            this.gridPermissions.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnPermissionValueChanged);
            // 
            // colDSN
            // 
            this.colDSN.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colDSN.HeaderText = Q().GetString("colDSN_HeaderText");
            this.colDSN.Name = "colDSN";
            this.colDSN.ReadOnly = true;
            // 
            // colGrant
            // 
            this.colGrant.HeaderText = Q().GetString("colGrant_HeaderText");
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
            this.gridUsers.ContextMenuStrip = this.usersContextMenu;
            this.gridUsers.Location = new System.Drawing.Point(7, 19);
            this.gridUsers.MultiSelect = false;
            this.gridUsers.Name = "W";
            this.gridUsers.RowHeadersWidth = 28;
            this.gridUsers.Size = new System.Drawing.Size(238, 238);
            this.gridUsers.TabIndex = 0;
            this.gridUsers.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnUserCellEndEdit);
            this.gridUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnUserKeyDown);
            this.gridUsers.SelectionChanged += new System.EventHandler(this.OnUserSelectionChanged);
            // 
            // colUser
            // 
            this.colUser.HeaderText = Q().GetString("colUser_HeaderText");
            this.colUser.Name = "colUser";
            this.colUser.Width = 80;
            // 
            // colPassword
            // 
            this.colPassword.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colPassword.HeaderText = Q().GetString("colPassword_HeaderText");
            this.colPassword.Name = "colPassword";
            // 
            // usersContextMenu
            // 
            this.usersContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDeleteUser});
            this.usersContextMenu.Name = "e";
            this.usersContextMenu.Size = new System.Drawing.Size(108, 26);
            this.usersContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            // 
            // menuItemDeleteUser
            // 
            this.menuItemDeleteUser.Name = "menuItemDeleteUser";
            this.menuItemDeleteUser.Size = new System.Drawing.Size(107, 22);
            this.menuItemDeleteUser.Text = Q().GetString("menuItemDeleteUser_Text");
            this.menuItemDeleteUser.Click += new System.EventHandler(this.OnDeleteUserClick);
            // 
            // pbY
            // 
            this.Controls.Add(this.gpUsersPermissions);
            this.Name = "pbY";
            this.Size = new System.Drawing.Size(606, 263);
            this.gpUsersPermissions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridPermissions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridUsers)).EndInit();
            this.usersContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static ResourceManager Q()
        {
            // Created on the first call and cached in the static field for every instance.
            ResourceManager expr_05 = resourceManager;
            if (expr_05 == null)
            {
                resourceManager = (expr_05 = new ResourceManager("UserPermissionsCfgPanel", typeof(pbY).Assembly));
            }
            return expr_05;
        }

        public string G()
        {
            // Used as the suffix of the delete-confirmation title.
            return "Remoting";
        }

        private string ResolvePassword(string password)
        {
            string text;
            string info;

            // When pbN.l succeeds, its out value takes the place of the typed text; otherwise the
            // text is kept as typed, and null stays null.
            if ((password != null) && pbN.l(password, out info))
                text = info;
            else 
                text = password;
            return text;
        }

        private void OnUserCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Edits made while settings load are ignored entirely, with no pbU created and nothing
            // marked as modified.
            if ("loading settings".Equals(this.Tag))
            {
                return;
            }
            if (gridUsers.CurrentCell != null)
            {
                // The first committed edit on a row gives it its pbU, so later edits and
                // permission changes have an object to write to.
                var currentRow = gridUsers.CurrentRow.Tag as pbU;
                if (currentRow == null)
                {
                    currentRow = new pbU();
                    gridUsers.CurrentRow.Tag = currentRow;
                }
                // Column 0 holds the user name and column 1 the password.
                if (e.ColumnIndex == 0)
                {
                    currentRow.H(gridUsers.CurrentCell.Value as string);
                }
                else if (e.ColumnIndex == 1)
                {
                    // Example: stored password "abc" masks to "***". A cell still reading "***"
                    // changes nothing, while typing "xyz" stores the resolved "xyz" and puts "***"
                    // back in the cell.
                    var text = gridUsers.CurrentCell.Value as string;
                    // The resolved password is kept on pbU, and only asterisks stay in the cell,
                    // so the grid never shows it. An unchanged mask keeps the stored password.
                    if (text != MaskPassword(currentRow.K()))
                    {
                        currentRow.o(ResolvePassword(text));
                        gridUsers.CurrentCell.Value = MaskPassword(text);
                    }
                }
            }
            // Runs even when no cell is current.
            MarkModified();
        }

        private void OnUserSelectionChanged(object sender, EventArgs e)
        {
            if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
            {
                return;
            }
            ShowUserPermissions(GetSelectedUser());
        }

        private void OnUserKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                // Setting Handled keeps the grid from deleting the row on its own, so the
                // confirmation in DeleteSelectedUser decides.
                DeleteSelectedUser();
            }
        }

        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            DataGridViewRow currentRow = gridUsers.CurrentRow;
            // The menu is disabled when there is no current row or the current row is the new-row
            // placeholder.
            this.usersContextMenu.Enabled = (currentRow != null) && !currentRow.IsNewRow;
        }

        private void OnDeleteUserClick(object sender, EventArgs e)
        {
            DeleteSelectedUser();
        }

        private void OnPermissionValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if ("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag))
            {
                return;
            }
            // Only the grant column (1) of a real row is written back. RowIndex -1 belongs to the
            // header, and FillPermissions puts a bool in that cell.
            if (((e.ColumnIndex == 1) && (e.RowIndex > -1)) && (e.RowIndex < this.gridPermissions.Rows.Count))
            {
                var str = this.gridPermissions.Rows[e.RowIndex].Cells[0].Value as string;
                var flag = (bool)this.gridPermissions.Rows[e.RowIndex].Cells[1].Value;
                // With no user selected, SetPermission shows an error instead of storing the
                // grant.
                SetPermission(GetSelectedUser(), str, flag);
            }
            MarkModified();
        }

        private void MarkModified()
        {
            // Nothing shown here clears modified; once set, it stays true.
            if (!("loading settings".Equals(this.Tag) || "initialization".Equals(this.Tag)))
            {
                modified = true;
            }
        }

        private void ShowUserPermissions(pbU user)
        {
            if (user != null)
            {
                this.gridPermissions.Enabled = true;
            }
            else
            {
                this.gridPermissions.Enabled = false;
            }
            FillPermissions(user);
        }

        private void SetPermission(pbU user, string dsn, bool granted)
        {
            if (user != null)
            {
                // Overwrites or adds, so each DSN has at most one entry per user.
                if (user.D().ContainsKey(dsn))
                {
                    user.D()[dsn] = granted;
                }
                else
                {
                    user.D().Add(dsn, granted);
                }
            }
            else
            {
                MessageBox.Show(Q().GetString("EXCEPTION_SELECT_USER"), settings.h(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void FillPermissions(pbU user)
        {
            // Rows are cleared first, so with no user the grid stays empty, and
            // ShowUserPermissions has already disabled it.
            this.gridPermissions.Rows.Clear();
            if (user != null)
            {
                // Rows follow the order of dsnNames; DSNs missing from the user's dictionary are
                // shown unticked.
                foreach (string str in dsnNames)
                {
                    DataGridViewRowCollection rows = this.gridPermissions.Rows;
                    object[] values = new object[2];
                    values[0] = str;
                    bool flag = false;
                    // A grant shows as ticked only when the key exists with a true value.
                    if ((user != null) && user.D().ContainsKey(str))
                    {
                        flag = user.D()[str];
                    }
                    values[1] = flag;
                    rows.Add(values);
                }
            }
        }

        private pbU GetSelectedUser()
        {
            pbU user;
            // The new-row placeholder counts as no selection, and a row without a pbU in its Tag
            // also yields null.
            if ((gridUsers.CurrentRow != null) && !gridUsers.CurrentRow.IsNewRow)
            {
                user = gridUsers.CurrentRow.Tag as pbU;
            }
            else
            {
                user = null;
            }
            return user;
        }

        private void DeleteSelectedUser()
        {
            DataGridViewRow currentRow = gridUsers.CurrentRow;
            if ((currentRow != null) && !currentRow.IsNewRow)
            {
                var tag = currentRow.Tag as pbU;
                // Only rows that carry a pbU can be deleted. The message is filled in with the
                // user's l() value, and the title becomes settings.h() plus " - Remoting".
                if ((tag != null) && (MessageBox.Show(string.Format(Q().GetString("MESSAGE_DELETE_USER"), tag.l()), settings.h() + " - " + G(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes))
                {
                    gridUsers.Rows.Remove(currentRow);
                }
            }
        }

        private static string MaskPassword(string password)
        {
            // Gives one asterisk per character, so "abc" becomes "***" and null or empty becomes
            // "".
            int num = (password == null) ? 0 : password.Length;
            var builder = new StringBuilder();
            int num3 = 0;
            while (num3 < num)
            {
                builder.Append("*");
                num3++;
            }
            return builder.ToString();
        }

        // Fields
        private GroupBox gpUsersPermissions;
        private DataGridView gridUsers;
        private DataGridView gridPermissions;
        private DataGridViewTextBoxColumn colUser;
        private DataGridViewTextBoxColumn colPassword;
        private DataGridViewTextBoxColumn colDSN;
        private DataGridViewCheckBoxColumn colGrant;
        private pbF settings;
        private List<string> dsnNames;
        private ContextMenuStrip usersContextMenu;
        private IContainer components;
        private ToolStripMenuItem menuItemDeleteUser;
        private bool modified;
        private static ResourceManager resourceManager;
    }
}
