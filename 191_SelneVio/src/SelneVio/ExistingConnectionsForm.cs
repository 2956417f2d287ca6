/*
 * A dialog that lists saved connection configurations, either grouped under every provider or
 * filtered to one provider picked in a combo box. On load the combo is filled and RefreshList
 * turns the combo index into an adapter, or null for all, and hands it to LoadListConnections. The
 * open button, double-click, edit menu and browse button all end in OpenConnectionWizardForm,
 * which checks the provider, shows the wizard, refreshes and reselects by name. Delete asks for
 * confirmation, removes the connection and reloads the grouped view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelneVio
{
	internal sealed class ExistingConnectionsForm : System.Windows.Forms.Form
	{
		private ListView listView;
		private Button cancelButton;
		private Button openButton;
		private Button browseButton;
		private Button deleteButton;
		private ColumnHeader columnHeader;
		private Label selectConnectionLabel;
		private Label showLabel;
		private Label connectionNotFoundLabel;
		private ComboBox providerFilterComboBox;
		private ContextMenuStrip contextMenu;

		/// <summary>
		/// 選択された接続の名前
		/// </summary>
		public string SelectedConnnectionName { 
			// The selection is read again from the list on every access, so the name always
			// matches the current selection; with nothing selected it becomes null, not empty.
			get{
				UpdateSelectionItem();
				return _selectedConnectionName;
			}
		}

		private ADODataAdapter _selectedProvider = null;
		private string _selectedConnectionName = string.Empty;

		public ExistingConnectionsForm()
		{
			InitializeComponent();
		}

		private void UpdateSelectionItem(){
			System.Windows.Forms.ListView.SelectedListViewItemCollection items = this.listView.SelectedItems;
			// MultiSelect is off, so the count is 0 or 1; anything but exactly one clears both
			// fields.
			if (items.Count == 1) {
				System.Windows.Forms.ListViewItem item = items[0];
				ADODataAdapter provider = ADODataAdapter.GetProvider(item.ImageKey);
				// When the item's ImageKey names no provider, the provider comes from the Tag of
				// the item's group, which the grouped view sets to the adapter.
				this._selectedProvider = provider == null ? item.Group.Tag as ADODataAdapter : provider;
				this._selectedConnectionName = item.Text;
			} else {
				this._selectedProvider = null;
				this._selectedConnectionName = null;
			}
		}

		/// <summary>
		/// 指定されたドライバの接続リストをロードする
		/// </summary>
		/// <param name="currentProvider"></param>
		private void LoadListConnections(ADODataAdapter currentProvider)
		{

			listView.Items.Clear();
			Font boldFont = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);

			// Null means show every provider, one group each; otherwise show only that provider's
			// connections, ungrouped.
			if (currentProvider == null)
			{
				listView.ShowGroups = true;
				bool first = false;
				System.Windows.Forms.ImageList imageList = listView.SmallImageList;
				// The image list is built only on the first grouped load; icons are keyed by
				// ProviderName so that items built with that key find their image, and later loads
				// skip adding icons again.
				if (imageList == null)
				{
					imageList = new ImageList();
					imageList.ImageSize = new System.Drawing.Size(32, 32);
					imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
					listView.SmallImageList = imageList;
					first = true;
				}

				System.Collections.Generic.List<ConnectionConfiguration> coonections =
					ConnectionConfiguration.GetConnectionConfigurationList();
				foreach (ADODataAdapter provider in ADODataAdapter.AdapterList)
				{
					if (first)
					{
						//アイコンを追加する
						imageList.Images.Add(provider.ProviderName, provider.Image);
					}
					ListViewGroup providerGroup = new ListViewGroup(provider.ProviderName, provider.DisplayName);
					providerGroup.Tag = provider;
					listView.Groups.Add(providerGroup);
					// Each connection is compared with each provider, so a connection whose
					// ProviderName matches no adapter is not listed.
					foreach (ConnectionConfiguration connection in coonections)
					{
						if (provider.ProviderName.Equals(connection.ProviderName)){
							ListViewItem item = new ListViewItem(connection.ConnectionName, provider.ProviderName, providerGroup);
							item.Tag = connection;
							item.Font = boldFont;
							listView.Items.Add(item);
						}
					}
				}
			}
			else
			{
				//接続リストを取得する
				listView.ShowGroups = false;

				// The provider is looked up again by name, and its own connection list is used.
				System.Collections.Generic.List<ConnectionConfiguration> connections =
					  ADODataAdapter.GetProvider(currentProvider.ProviderName).GetConnections();

				foreach (ConnectionConfiguration connection in connections)
				{
					ListViewItem item = new ListViewItem(connection.ConnectionName, currentProvider.ProviderName);
					item.Tag = connection;
					item.Font = boldFont;
					listView.Items.Add(item);
				}
			}

			// The column is sized to its content and then widened to at least the client width,
			// e.g. content 200 and client 484 gives 484, so the row fills the view.
			columnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			if (columnHeader.Width < listView.ClientSize.Width)
			{
				columnHeader.Width = listView.ClientSize.Width;
			}

			// This label sits over the list and shows only when there are no items.
			connectionNotFoundLabel.Visible = (listView.Items.Count == 0);
			CheckButtonEnable();
		}

		private void FillComboBox()
		{
			// Entry 0 is the all-connections item, so entry i above 0 stands for AdapterList[i -
			// 1].
			providerFilterComboBox.Items.Add(TextResource.ComboBoxAllConnectionsItemText);
			foreach (ADODataAdapter adapter in ADODataAdapter.AdapterList)
			{
				providerFilterComboBox.Items.Add(adapter.DisplayName);
			}
			// Setting the index raises SelectedIndexChanged, whose handler also calls RefreshList.
			providerFilterComboBox.SelectedIndex = 0;
		}

		private void ListConnectionsForm_Load(object sender, EventArgs e)
		{
			FillComboBox();
			RefreshList();
		}

		private void providerFilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshList();
		}

		private void OpenButton_Click(object sender, EventArgs e)
		{
			OpenConnectionWizardForm(ConnectionConfiguration.GetConnection(SelectedConnnectionName));
		}

		private void BrowserButton_Click(object sender, EventArgs e)
		{

			OpenFileDialog dlg = new OpenFileDialog();

			//初期フォルダ指定
			dlg.InitialDirectory = ExcelAdapter.CONNECTION_PATH;
			dlg.Multiselect = false;
			dlg.FileName = string.Empty;
			dlg.Filter = string.Format(TextResource.OpenFileDialogFileFilterTextFormat, ".rdc");

			if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

			//ファイル検査
			ConnectionConfiguration connection = ConnectionConfiguration.LoadConnection(dlg.FileName);
			// A null result from LoadConnection is taken as an invalid file format.
			if (connection == null)
			{
				ExcelAdapter.ShowErrorDialog(TextResource.ConnectionFileFormatIsInvalid);
				return;
			}

			// Folder paths are compared case-insensitively; a file from another folder needs
			// confirmation, and if its name is already used it gets a new name built from the
			// short provider name.
			if (System.IO.Path.GetDirectoryName(dlg.FileName).ToUpper() != ExcelAdapter.CONNECTION_PATH.ToUpper())
			{
				if (ExcelAdapter.ShowInformationDialog(TextResource.CopyConnectionMessageText) != System.Windows.Forms.DialogResult.OK)
				{
					return;
				}
				//重複する接続名の確認
				if (ConnectionConfiguration.ConnectionExists(connection.ConnectionName))
				{
					connection.ConnectionName = ConnectionConfiguration.MakeConnectionName(
						ADODataAdapter.GetShortProviderName(connection.ProviderName));
				}
			}
			Log.Debug("ExistingConnectionForm.BrowserButton_Click ConnectionName: " + connection.ConnectionName);
			OpenConnectionWizardForm(connection);
		}

		private void listView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Log.Debug(string.Format("ExistingConnectionForm.listView_MouseDoubleClick  Location X:{0} Y:{1} Button: {2}", e.X, e.Y, e.Button));
			ListViewItem item = listView.GetItemAt(e.X, e.Y);
			// The button flags are tested bitwise, and only a double-click on an item with the
			// left button opens it.
			if (item != null && (e.Button & MouseButtons.Left) > 0)
			{
				OpenConnectionWizardForm(ConnectionConfiguration.GetConnection(SelectedConnnectionName));
			}
		}

		private void listView_MouseClick(object sender, MouseEventArgs e){
			Log.Debug(string.Format("ExistingConnectionForm.listView_MouseClick  Location X:{0} Y:{1} Button: {2}", e.X, e.Y, e.Button));
			ListViewItem item = listView.GetItemAt(e.X, e.Y);
			// The context menu shows only when the right-click lands on an item.
			if (item != null && (e.Button & MouseButtons.Right) > 0){
				contextMenu.Show(this.listView, e.Location);
			}
		}

		private void OpenConnectionWizardForm(ConnectionConfiguration connection)
		{
			// The connection is null when nothing is selected or the name was not found.
			if (connection == null)
			{
				ExcelAdapter.ShowErrorDialog(TextResource.SelectConnectionForOpenMessage);
			}
			else if (ADODataAdapter.GetProvider(connection.ProviderName) == null)
			{
				ExcelAdapter.ShowErrorDialog(
					string.Format(TextResource.ConnectionProviderCannotBeFoundTextFormat, connection.ProviderName));
			}
			else
			{
				ConnectionWizardForm fm = 
					new ConnectionWizardForm(ADODataAdapter.GetProvider(connection.ProviderName), connection);
				// On OK the wizard may return a different name and the list is reloaded; on cancel
				// there is no reload and the old name is used. Either way, the first item with
				// that text is selected again.
				string connectionName = connection.ConnectionName;
				if (fm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					connectionName = fm.ConnectionName;
					RefreshList();
				}

				foreach (System.Windows.Forms.ListViewItem item in listView.Items)
				{
					if (item.Text == connectionName)
					{
						item.Selected = true;
						break;
					}
				}
			}
		}

		private void RefreshList()
		{
			// For example, index 2 selects AdapterList[1]; index 0 loads all providers.
			if (providerFilterComboBox.SelectedIndex > 0)
			{
				//ドライバが指定された
				ADODataAdapter provider =
				  ADODataAdapter.AdapterList[providerFilterComboBox.SelectedIndex - 1];
				if (provider != null)
				{
					LoadListConnections(provider);
				}
			}
			else
			{
				//全て表示
				LoadListConnections(null);
			}
		}

		private void DeleteMenuItem_Click(object sender, EventArgs e)
		{
			DoDeleteAction();
		}

		/// <summary>
		/// 削除ボタンを押した時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			// The context menu delete goes straight to DoDeleteAction without this empty-name
			// check.
			if (string.IsNullOrEmpty(SelectedConnnectionName))
			{
				ExcelAdapter.ShowErrorDialog(TextResource.SelectConnectionForDeleteMessage);
				return;
			}
			DoDeleteAction();
		}

		private void EditMenuItem_Click(object sender, EventArgs e){
			OpenConnectionWizardForm(ConnectionConfiguration.GetConnection(SelectedConnnectionName));
		}

		private void ListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckButtonEnable();
		}

		private void DoDeleteAction()
		{
			if (ExcelAdapter.ShowInformationDialog(
				string.Format(TextResource.DeleteConnectionStringMessageTextFormat, SelectedConnnectionName)) == System.Windows.Forms.DialogResult.OK)
			{
				ConnectionConfiguration.DeleteConnection(SelectedConnnectionName);
				// After deleting, the list reloads with null, the grouped view of all providers,
				// whatever the combo filter is set to.
				LoadListConnections(null);
			}
		}

		private void CheckButtonEnable()
		{
			// Open and delete are enabled only while an item is selected.
			deleteButton.Enabled = (listView.SelectedItems.Count > 0);
			openButton.Enabled = (listView.SelectedItems.Count > 0);
		}

		#region Windows フォーム デザイナで生成されたコード
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeader = new System.Windows.Forms.ColumnHeader();
			this.cancelButton = new System.Windows.Forms.Button();
			this.connectionNotFoundLabel = new System.Windows.Forms.Label();
			this.openButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.selectConnectionLabel = new System.Windows.Forms.Label();
			this.showLabel = new System.Windows.Forms.Label();
			this.providerFilterComboBox = new System.Windows.Forms.ComboBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Alignment = System.Windows.Forms.ListViewAlignment.Left;
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader});
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView.Location = new System.Drawing.Point(6, 57);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(488, 351);
			this.listView.TabIndex = 4;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDoubleClick);
			this.listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
			// 
			// connectionNotFoundLabel
			// 
			this.connectionNotFoundLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.connectionNotFoundLabel.BackColor = System.Drawing.Color.White;
			this.connectionNotFoundLabel.AutoSize = false;
			this.connectionNotFoundLabel.Location = new System.Drawing.Point(8, 61);
			this.connectionNotFoundLabel.Name = "label1";
			this.connectionNotFoundLabel.Size = new System.Drawing.Size(520, 350);
			this.connectionNotFoundLabel.TabIndex = 3;
			this.connectionNotFoundLabel.TabStop = false;
			this.connectionNotFoundLabel.Text = TextResource.ConnectionNotFound;
			this.connectionNotFoundLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			ToolStripMenuItem editItem = new ToolStripMenuItem(TextResource.EditContextMenuText);
			editItem.Click += new EventHandler(EditMenuItem_Click);
			ToolStripMenuItem deleteItem = new ToolStripMenuItem(TextResource.DeleteContextMenuText);
			deleteItem.Click += new EventHandler(DeleteMenuItem_Click);
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Items.Add(editItem);
			this.contextMenu.Items.Add(deleteItem);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(418, 419);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(76, 24);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = TextResource.ButtonCloseText;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// browseButton
			// 
			this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.browseButton.Location = new System.Drawing.Point(4, 419);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(111, 24);
			this.browseButton.TabIndex = 5;
			this.browseButton.Text = TextResource.ButtonBrowseText;
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new System.EventHandler(this.BrowserButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.deleteButton.Location = new System.Drawing.Point(124, 419);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(76, 24);
			this.deleteButton.TabIndex = 6;
			this.deleteButton.Text = TextResource.ButtonDeleteText;
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
			// 
			// openButton
			// 
			this.openButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.openButton.Location = new System.Drawing.Point(333, 419);
			this.openButton.Name = "openButton";
			this.openButton.Size = new System.Drawing.Size(76, 24);
			this.openButton.TabIndex = 7;
			this.openButton.Text = TextResource.ButtonOpenText;
			this.openButton.UseVisualStyleBackColor = true;
			this.openButton.Click += new System.EventHandler(this.OpenButton_Click);
			// 
			// label1
			// 
			this.selectConnectionLabel.AutoSize = true;
			this.selectConnectionLabel.Location = new System.Drawing.Point(3, 40);
			this.selectConnectionLabel.Name = "label1";
			this.selectConnectionLabel.Size = new System.Drawing.Size(106, 13);
			this.selectConnectionLabel.TabIndex = 3;
			this.selectConnectionLabel.TabStop = false;
			this.selectConnectionLabel.Text = TextResource.LabelSelectConnectionLabelText;
			// 
			// label2
			// 
			this.showLabel.AutoSize = true;
			this.showLabel.Location = new System.Drawing.Point(3, 10);
			this.showLabel.Name = "label2";
			this.showLabel.Size = new System.Drawing.Size(37, 13);
			this.showLabel.TabIndex = 1;
			this.showLabel.TabStop = false;
			this.showLabel.Text = TextResource.LabelShowLabelText;
			// 
			// providerFilterComboBox
			// 
			this.providerFilterComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.providerFilterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.providerFilterComboBox.FormattingEnabled = true;
			this.providerFilterComboBox.Location = new System.Drawing.Point(56, 7);
			this.providerFilterComboBox.Name = "providerFilterComboBox";
			this.providerFilterComboBox.Size = new System.Drawing.Size(438, 21);
			this.providerFilterComboBox.TabIndex = 2;
			this.providerFilterComboBox.SelectedIndexChanged += new System.EventHandler(this.providerFilterComboBox_SelectedIndexChanged);
			// 
			// ExistingConnectionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(500, 450);
			this.Controls.Add(this.providerFilterComboBox);
			this.Controls.Add(this.showLabel);
			this.Controls.Add(this.selectConnectionLabel);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.openButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.connectionNotFoundLabel);
			this.Controls.Add(this.listView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 400);
			this.Name = "ExistingConnectionsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = TextResource.ExistConnectionsFormTitle;
			this.Load += new System.EventHandler(this.ListConnectionsForm_Load);

			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.ComponentModel.IContainer components = null;
		#endregion
	}
}
