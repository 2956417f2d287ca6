/*
 * User control for editing connection settings: spinners for the port and the connection count, a
 * require-SSL check box, and a read-only box that shows a chosen server certificate. Choosing a
 * certificate opens a selection dialog, keeps the selected item in the text box's Tag and then
 * raises the changed handler. Toggling the check box enables or disables the certificate button.
 * Captions come from one shared resource manager that is created on first use.
 */
namespace App.Session
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Resources;
    internal class ConnectionSettingsPanel : UserControl
	{
		/// <summary>
		/// Creates the manager on the first call and returns that same instance on every later
		/// call.
		/// </summary>
		internal static ResourceManager GetResourceManager()
		{
			if (ConnectionSettingsPanel.resourceManager == null)
			{
				ConnectionSettingsPanel.resourceManager = new ResourceManager("MySQLdCfgPanel", typeof(ConnectionSettingsPanel).Assembly);
			}
			return ConnectionSettingsPanel.resourceManager;
		}
        protected override void Dispose(bool flag)
        {
            if (flag && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(flag);
        }

        public ConnectionSettingsPanel()
        {
            this.InitializeComponent();
        }

        private GroupBox connectionGroup;
        private TextBox certificateBox;
        private CheckBox requireSslCheck;
        private Button selectCertButton;
        private Label serverCertLabel;
        private NumericUpDown maxConnectionsBox;
        private Label maxConnectionsLabel;
        private NumericUpDown portBox;
        private Label portLabel;
        private EventHandler changed;

        /// <summary>
        /// All child controls sit inside connectionGroup. Layout and NumericUpDown initialization
        /// are suspended while properties are set and resumed at the end, so the values are applied
        /// together.
        /// </summary>
        private void InitializeComponent()
        {
            this.connectionGroup = new GroupBox();
            this.certificateBox = new TextBox();
            this.requireSslCheck = new CheckBox();
            this.selectCertButton = new Button();
            this.serverCertLabel = new Label();
            this.maxConnectionsBox = new NumericUpDown();
            this.maxConnectionsLabel = new Label();
            this.portBox = new NumericUpDown();
            this.portLabel = new Label();
            this.connectionGroup.SuspendLayout();
            ((ISupportInitialize)(this.maxConnectionsBox)).BeginInit();
            ((ISupportInitialize)(this.portBox)).BeginInit();
            this.SuspendLayout();
            this.connectionGroup.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.connectionGroup.Controls.Add(this.certificateBox);
            this.connectionGroup.Controls.Add(this.requireSslCheck);
            this.connectionGroup.Controls.Add(this.selectCertButton);
            this.connectionGroup.Controls.Add(this.serverCertLabel);
            this.connectionGroup.Controls.Add(this.maxConnectionsBox);
            this.connectionGroup.Controls.Add(this.maxConnectionsLabel);
            this.connectionGroup.Controls.Add(this.portBox);
            this.connectionGroup.Controls.Add(this.portLabel);
            this.connectionGroup.Location = new Point(0, 0);
            this.connectionGroup.Name = "k";
            this.connectionGroup.Size = new Size(606, 107);
            this.connectionGroup.TabIndex = 1;
            this.connectionGroup.TabStop = false;
            this.connectionGroup.Text = ConnectionSettingsPanel.GetResourceManager().GetString("boxConnection_Text");
            this.certificateBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.certificateBox.Location = new Point(177, 73);
            this.certificateBox.Name = "p";
            this.certificateBox.ReadOnly = true;
            this.certificateBox.Size = new Size(386, 20);
            this.certificateBox.TabIndex = 4;
            this.requireSslCheck.AutoSize = true;
            this.requireSslCheck.Location = new Point(17, 50);
            this.requireSslCheck.Name = "L";
            this.requireSslCheck.Size = new Size(86, 17);
            this.requireSslCheck.TabIndex = 3;
            this.requireSslCheck.Text = ConnectionSettingsPanel.GetResourceManager().GetString("cbRequireSSL_Text");
            this.requireSslCheck.UseVisualStyleBackColor = true;
            this.requireSslCheck.CheckedChanged += new EventHandler(this.OnRequireSslChanged);
            this.selectCertButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.selectCertButton.Location = new Point(569, 71);
            this.selectCertButton.Name = "r";
            this.selectCertButton.Size = new Size(31, 23);
            this.selectCertButton.TabIndex = 5;
            this.selectCertButton.Text = ConnectionSettingsPanel.GetResourceManager().GetString("btSelectCert_Text");
            this.selectCertButton.UseVisualStyleBackColor = true;
            this.selectCertButton.Click += new EventHandler(this.OnSelectCertificateClick);
            this.serverCertLabel.AutoSize = true;
            this.serverCertLabel.Location = new Point(57, 76);
            this.serverCertLabel.Name = "d";
            this.serverCertLabel.Size = new Size(114, 13);
            this.serverCertLabel.TabIndex = 47;
            this.serverCertLabel.Text = ConnectionSettingsPanel.GetResourceManager().GetString("lbServerCert_Text");
            this.serverCertLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.maxConnectionsBox.Location = new Point(248, 21);
            this.maxConnectionsBox.Name = "c";
            this.maxConnectionsBox.Size = new Size(60, 20);
            this.maxConnectionsBox.TabIndex = 2;
            this.maxConnectionsBox.Value = new decimal(new int[] { 25, 0, 0, 0 });
            this.maxConnectionsLabel.AutoSize = true;
            this.maxConnectionsLabel.Location = new Point(150, 23);
            this.maxConnectionsLabel.Name = "W";
            this.maxConnectionsLabel.Size = new Size(92, 13);
            this.maxConnectionsLabel.TabIndex = 8;
            this.maxConnectionsLabel.Text = ConnectionSettingsPanel.GetResourceManager().GetString("lbMacConn_Text");
            this.maxConnectionsLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.portBox.Location = new Point(49, 21);
            this.portBox.Maximum = new decimal(new int[] { 65656, 0, 0, 0 });
            this.portBox.Name = "G";
            this.portBox.Size = new Size(60, 20);
            this.portBox.TabIndex = 1;
            this.portBox.Value = new decimal(new int[] { 3307, 0, 0, 0 });
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new Point(14, 23);
            this.portLabel.Name = "s";
            this.portLabel.Size = new Size(29, 13);
            this.portLabel.TabIndex = 6;
            this.portLabel.Text = ConnectionSettingsPanel.GetResourceManager().GetString("lbPort_Text");
            this.portLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.AutoScaleDimensions = new SizeF(6, 13);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.connectionGroup);
            this.Margin = new Padding(0);
            this.Name = "uXM";
            this.Size = new Size(606, 107);
            this.connectionGroup.ResumeLayout(false);
            this.connectionGroup.PerformLayout();
            ((ISupportInitialize)(this.maxConnectionsBox)).EndInit();
            ((ISupportInitialize)(this.portBox)).EndInit();
            this.ResumeLayout(false);
        }
		/// <summary>
		/// The current certificate travels in certificateBox.Tag. Cancel, or OK with no item from
		/// p(), leaves Tag, text and subscribers untouched.
		/// </summary>
		private void OnSelectCertificateClick(object obj, EventArgs ev)
		{
			CertificateItem serverCert = this.certificateBox.Tag as CertificateItem;
			CertificateSelectionDialog myCertForm = new CertificateSelectionDialog(serverCert, 3);
			DialogResult dr = myCertForm.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				if (myCertForm.p() != null)
				{
					this.certificateBox.Tag = myCertForm.p();
					this.certificateBox.Text = myCertForm.p().L();
					this.RaiseChanged(obj, ev);
				}
			}
		}
		private void RaiseChanged(object obj, EventArgs ev)
		{
			if (this.changed != null)
			{
				this.changed(obj, ev);
			}
		}
        private void OnRequireSslChanged(object iObject, EventArgs e)
        {
            this.UpdateCertificateButton();
        }

        /// <summary>
        /// Runs on each CheckedChanged, so the button is enabled exactly while the box is checked.
        /// </summary>
        private void UpdateCertificateButton()
        {
            this.selectCertButton.Enabled = this.requireSslCheck.Checked;
        }

        private System.ComponentModel.IContainer components = null;

        private static ResourceManager resourceManager;
    }
}
