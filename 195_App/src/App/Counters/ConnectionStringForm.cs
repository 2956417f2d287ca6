/*
 * Hosts a ConnectionSettingsPanel above OK, Cancel and Test Connection buttons. OK and Cancel set
 * DialogResult and close the form, and Enter and Escape reach them through AcceptButton and
 * CancelButton. Clicking Test Connection only raises the testConnectionClicked delegate.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Counters
{
	internal class ConnectionStringForm : Form
	{
		private EventHandler testConnectionClicked;
		private Button okButton;
		private Button cancelButton;
		private Button testConnectionButton;
		private ConnectionSettingsPanel settingsPanel;
		public ConnectionStringForm() : this(false) 
		{ }
		private IContainer components = null;
		public ConnectionStringForm(bool a) 
		{ 
			this.InitializeComponent(); 
			// The flag decides whether Test Connection is shown; the parameterless constructor
			// passes false, so there it stays hidden.
			testConnectionButton.Visible = a;
		}
		private void OnOkClick(object a, EventArgs b)
		{
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
		private void OnTestConnectionClick(object a, EventArgs b)
		{
			// Raising is skipped when no handler is attached.
			bool flag = testConnectionClicked != null;
			if (flag)
			{
				testConnectionClicked(this, b);
			}
		}

		private void OnCancelClick(object a, EventArgs b)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		protected override void Dispose(bool a)
		{
			bool flag = a && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(a);
		}

		private void InitializeComponent()
		{
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.testConnectionButton = new Button();
			this.settingsPanel = new ConnectionSettingsPanel();
			base.SuspendLayout();
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Location = new Point(194, 365);
			this.okButton.Name = "K";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler(this.OnOkClick);
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(275, 365);
			this.cancelButton.Name = "F";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 0;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(this.OnCancelClick);
			this.testConnectionButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.testConnectionButton.Location = new Point(12, 365);
			this.testConnectionButton.Name = "i";
			this.testConnectionButton.Size = new Size(100, 23);
			this.testConnectionButton.TabIndex = 0;
			this.testConnectionButton.Text = "Test Connection";
			this.testConnectionButton.UseVisualStyleBackColor = true;
			this.testConnectionButton.Click += new EventHandler(this.OnTestConnectionClick);
			this.settingsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.settingsPanel.Location = new Point(12, 12);
			this.settingsPanel.Name = "S";
			this.settingsPanel.Size = new Size(338, 347);
			this.settingsPanel.TabIndex = 1;
			base.AcceptButton = this.okButton;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.cancelButton;
			base.ClientSize = new Size(362, 396);
			base.Controls.Add(this.settingsPanel);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.testConnectionButton);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "UG";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			this.Text = "Connection String";
			base.ResumeLayout(false);
		}
	}
}
