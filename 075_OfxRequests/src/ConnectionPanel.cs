/*
 * A WinForms user control for connection settings: a port spinner, a max-connections spinner, a
 * require-SSL checkbox and a read-only server certificate box with a select button. Choosing a
 * certificate opens a selection dialog, stores the returned object in the text box's Tag and its
 * text in the box, then raises settingsChanged. Ticking or clearing the checkbox enables or
 * disables the select button, and the captions are loaded through one shared, lazily created
 * ResourceManager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Security.Cryptography.X509Certificates;

namespace OfxRequests {
	internal class ConnectionPanel : UserControl {

		 public ConnectionPanel() {
			InitializeComponent();
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		internal static System.Resources.ResourceManager GetResourceManager() {
			System.Resources.ResourceManager CE;
			// Created on first call and cached in the static field, so every caption lookup in
			// InitializeComponent shares one instance.
			if ((resourceManager == null)) {
				resourceManager = new System.Resources.ResourceManager(new System.Text.StringBuilder().Append("MySQLdCfgPane").Append("l").ToString(), typeof(ConnectionPanel).Assembly);
			}
			CE = resourceManager;
			return CE;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (((disposing && (components != null)))) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void btSelectCert_Click(object sender, System.EventArgs e)
		{
			// The Tag holds the certificate chosen earlier, or null, and is handed to the dialog
			// as its starting selection.
			CertificateInfo obj = (txServerCert.Tag as CertificateInfo);
			CertificateSelectionDialog dialog = new CertificateSelectionDialog(obj, 3);
			System.Windows.Forms.DialogResult results = dialog.ShowDialog(this);
			// A cancelled dialog or an empty selection returns early, leaving Tag and text
			// unchanged and raising no event.
			if (((results != DialogResult.OK) 
						|| (dialog.Y() == null))) {
				return ;
			}
			txServerCert.Tag = dialog.Y();
			txServerCert.Text = dialog.Y().CE();
			// Listeners are notified only after both Tag and text hold the new certificate.
			OnSettingsChanged(sender, e);
		}

		private void InitializeComponent()
		{
			boxConnection = new System.Windows.Forms.GroupBox();
			this.txServerCert = new System.Windows.Forms.TextBox();
			this.cbRequireSSL = new System.Windows.Forms.CheckBox();
			this.btSelectCert = new System.Windows.Forms.Button();
			this.lbServerCert = new System.Windows.Forms.Label();
			this.udMaxConn = new System.Windows.Forms.NumericUpDown();
			this.lbMaxConn = new System.Windows.Forms.Label();
			this.udPort = new System.Windows.Forms.NumericUpDown();
			this.lbPort = new System.Windows.Forms.Label();
			boxConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMaxConn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udPort)).BeginInit();
			this.SuspendLayout();
			this.boxConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.boxConnection.Controls.Add(this.txServerCert);
			this.boxConnection.Controls.Add(this.cbRequireSSL);
			this.boxConnection.Controls.Add(this.btSelectCert);
			this.boxConnection.Controls.Add(this.lbServerCert);
			this.boxConnection.Controls.Add(this.udMaxConn);
			this.boxConnection.Controls.Add(this.lbMaxConn);
			this.boxConnection.Controls.Add(this.udPort);
			this.boxConnection.Controls.Add(this.lbPort);
			this.boxConnection.Location = new System.Drawing.Point(0, 0);
			this.boxConnection.Name = "boxConnection";
			this.boxConnection.Size = new System.Drawing.Size(606, 107);
			this.boxConnection.TabIndex = 1;
			this.boxConnection.TabStop = false;
			this.boxConnection.Text = GetResourceManager().GetString(new System.Text.StringBuilder().Append("boxConnection_").Append("Text").ToString());
			this.txServerCert.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txServerCert.Location = new System.Drawing.Point(177, 73);
			this.txServerCert.Name = "txServerCert";
			this.txServerCert.ReadOnly = true;
			this.txServerCert.Size = new System.Drawing.Size(386, 20);
			this.txServerCert.TabIndex = 4;
			this.cbRequireSSL.AutoSize = true;
			this.cbRequireSSL.Location = new System.Drawing.Point(17, 50);
			this.cbRequireSSL.Name = "cbRequireSSL";
			this.cbRequireSSL.Size = new System.Drawing.Size(86, 17);
			this.cbRequireSSL.TabIndex = 3;
			this.cbRequireSSL.Text = GetResourceManager().GetString(new System.Text.StringBuilder().Append("cbRequireSSL_").Append("Text").ToString());
			this.cbRequireSSL.UseVisualStyleBackColor = true;
			this.cbRequireSSL.CheckedChanged += new System.EventHandler(this.cbRequireSSL_CheckedChanged);
			this.btSelectCert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btSelectCert.Location = new System.Drawing.Point(569, 71);
			this.btSelectCert.Name = "btSelectCert";
			this.btSelectCert.Size = new System.Drawing.Size(31, 23);
			this.btSelectCert.TabIndex = 5;
			this.btSelectCert.Text = GetResourceManager().GetString(new System.Text.StringBuilder().Append("btSelectCert_").Append("Text").ToString());
			this.btSelectCert.UseVisualStyleBackColor = true;
			this.btSelectCert.Click += new System.EventHandler(this.btSelectCert_Click);
			this.lbServerCert.AutoSize = true;
			this.lbServerCert.Location = new System.Drawing.Point(57, 76);
			this.lbServerCert.Name = "lbServerCert";
			this.lbServerCert.Size = new System.Drawing.Size(114, 13);
			this.lbServerCert.TabIndex = 47;
			this.lbServerCert.Text = GetResourceManager().GetString(new System.Text.StringBuilder().Append("lbServerCert_").Append("Text").ToString());
			this.lbServerCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.udMaxConn.Location = new System.Drawing.Point(248, 21);
			this.udMaxConn.Name = "udMacConn";
			this.udMaxConn.Size = new System.Drawing.Size(60, 20);
			this.udMaxConn.TabIndex = 2;
			this.udMaxConn.Value = new decimal(new int[] {25, 0, 0, 0});
			this.lbMaxConn.AutoSize = true;
			this.lbMaxConn.Location = new System.Drawing.Point(150, 23);
			this.lbMaxConn.Name = "lbMacConn";
			this.lbMaxConn.Size = new System.Drawing.Size(92, 13);
			this.lbMaxConn.TabIndex = 8;
			this.lbMaxConn.Text = GetResourceManager().GetString(new System.Text.StringBuilder().Append("lbMacConn_").Append("Text").ToString());
			this.lbMaxConn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.udPort.Location = new System.Drawing.Point(49, 21);
			this.udPort.Maximum = new decimal(new int[] {65656, 0, 0, 0});
			this.udPort.Name = "udPort";
			this.udPort.Size = new System.Drawing.Size(60, 20);
			this.udPort.TabIndex = 1;
			this.udPort.Value = new decimal(new int[] {3307, 0, 0, 0});
			this.lbPort.AutoSize = true;
			this.lbPort.Location = new System.Drawing.Point(14, 23);
			this.lbPort.Name = "lbPort";
			this.lbPort.Size = new System.Drawing.Size(29, 13);
			this.lbPort.TabIndex = 6;
			this.lbPort.Text = GetResourceManager().GetString(new System.Text.StringBuilder().Append("lbPort_").Append("Text").ToString());
			this.lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.boxConnection);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "MySQLdCfgPanel";
			this.Size = new System.Drawing.Size(606, 107);
			boxConnection.ResumeLayout(false);
			boxConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMaxConn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udPort)).EndInit();
			this.ResumeLayout(false);
		}
		private System.ComponentModel.IContainer components = null;
		private static System.Resources.ResourceManager resourceManager;
		private System.Windows.Forms.GroupBox boxConnection;
		private System.Windows.Forms.TextBox txServerCert;
		private System.Windows.Forms.CheckBox cbRequireSSL;
		private System.Windows.Forms.Button btSelectCert;
		private System.Windows.Forms.Label lbServerCert;
		private System.Windows.Forms.NumericUpDown udMaxConn;
		private System.Windows.Forms.Label lbMaxConn;
		private System.Windows.Forms.NumericUpDown udPort;
		private System.Windows.Forms.Label lbPort;
		private System.EventHandler settingsChanged;
		void OnSettingsChanged(object sender, System.EventArgs e)
		{
			// No handler may be attached, so the delegate is checked before the call.
			if ((this.settingsChanged != null)) {
				this.settingsChanged(sender, e);
			}
		}

		void cbRequireSSL_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		void UpdateControls()
		{
			// The select button is enabled only while the SSL checkbox is ticked.
			btSelectCert.Enabled = cbRequireSSL.Checked;
		}
	}
}
