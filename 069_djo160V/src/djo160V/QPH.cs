/*
 * Settings panel for a server's connection options: a numeric field beside the port label, a
 * maximum-connection count, a require-SSL checkbox, and a read-only certificate box with a picker
 * button. Captions come from a lazily created resource manager. The picker stores the chosen
 * certificate object in the text box's Tag and raises settingsChanged, and the checkbox enables or
 * disables the picker.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Security.Policy;
using System.Windows.Forms;

namespace djo160V
{
	internal class QPH : UserControl
	{
		private System.ComponentModel.IContainer components = null;
		
		private static ResourceManager resources;
		
		private GroupBox boxConnection;
		
		private TextBox txServerCert;
		
		private CheckBox cbRequireSSL;
		
		private Button btSelectCert;
		
		private Label lbServerCert;
		
		private NumericUpDown numMaxConn;
		
		private Label lbMacConn;
		
		private NumericUpDown numConnInMinute;
		
		private Label lbPort;
		
		private EventHandler settingsChanged;
		
		private void InitializeComponent()
		{
			boxConnection = new GroupBox();
			txServerCert = new TextBox();
			cbRequireSSL = new CheckBox();
			btSelectCert = new Button();
			lbServerCert = new Label();
			numMaxConn = new NumericUpDown();
			lbMacConn = new Label();
			numConnInMinute = new NumericUpDown();
			lbPort = new Label();
			boxConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)numMaxConn).BeginInit();
			((System.ComponentModel.ISupportInitialize)numConnInMinute).BeginInit();
			SuspendLayout();
			boxConnection.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) 
            | AnchorStyles.Right);
			boxConnection.Controls.Add(txServerCert);
			boxConnection.Controls.Add(cbRequireSSL);
			boxConnection.Controls.Add(btSelectCert);
			boxConnection.Controls.Add(lbServerCert);
			boxConnection.Controls.Add(numMaxConn);
			boxConnection.Controls.Add(lbMacConn);
			boxConnection.Controls.Add(numConnInMinute);
			boxConnection.Controls.Add(lbPort);
			boxConnection.Location = new Point(0, 0);
			boxConnection.Name = "boxConnection";
			boxConnection.Size = new Size(606, 107);
			boxConnection.TabIndex = 1;
			boxConnection.TabStop = false;
			boxConnection.Text = d().GetString("boxConnection_Text");
			txServerCert.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right);
			txServerCert.Location = new Point(177, 73);
			txServerCert.Name = "txServerCert";
			txServerCert.ReadOnly = true;
			txServerCert.Size = new Size(386, 20);
			txServerCert.TabIndex = 4;
			cbRequireSSL.AutoSize = true;
			cbRequireSSL.Location = new Point(17, 50);
			cbRequireSSL.Name = "cbRequireSSL";
			cbRequireSSL.Size = new Size(86, 17);
			cbRequireSSL.TabIndex = 3;
			cbRequireSSL.Text = d().GetString("cbRequireSSL_Text");
			cbRequireSSL.UseVisualStyleBackColor = true;
			cbRequireSSL.CheckedChanged += new EventHandler(this.cbRequireSSL_CheckedChanged);
			btSelectCert.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			btSelectCert.Location = new Point(569, 71);
			btSelectCert.Name = "btSelectCert";
			btSelectCert.Size = new Size(31, 23);
			btSelectCert.TabIndex = 5;
			btSelectCert.Text = d().GetString("btSelectCert_Text");
			btSelectCert.UseVisualStyleBackColor = true;
			btSelectCert.Click += new EventHandler(this.btSelectCert_Click);
			lbServerCert.AutoSize = true;
			lbServerCert.Location = new Point(57, 76);
			lbServerCert.Name = "lbServerCert";
			lbServerCert.Size = new Size(114, 13);
			lbServerCert.TabIndex = 47;
			lbServerCert.Text = d().GetString("lbServerCert_Text");
			lbServerCert.TextAlign = ContentAlignment.MiddleLeft;
			numMaxConn.Location = new Point(248, 21);
			numMaxConn.Name = "numMaxConn";
			numMaxConn.Size = new Size(60, 20);
			numMaxConn.TabIndex = 2;
			numMaxConn.Value = new decimal(new int[] { 25, 0, 0, 0 });
			lbMacConn.AutoSize = true;
			lbMacConn.Location = new Point(150, 23);
			lbMacConn.Name = "lbMacConn";
			lbMacConn.Size = new Size(92, 13);
			lbMacConn.TabIndex = 8;
			lbMacConn.Text = d().GetString("lbMacConn_Text");
			lbMacConn.TextAlign = ContentAlignment.MiddleLeft;
			numConnInMinute.Location = new Point(49, 21);
			numConnInMinute.Maximum = new decimal(new int[] { 65656, 0, 0, 0 });
			numConnInMinute.Name = "numConnInMinute";
			numConnInMinute.Size = new Size(60, 20);
			numConnInMinute.TabIndex = 1;
			numConnInMinute.Value = new decimal(new int[] { 3307, 0, 0, 0 });
			lbPort.AutoSize = true;
			lbPort.Location = new Point(14, 23);
			lbPort.Name = "lbPort";
			lbPort.Size = new Size(29, 13);
			lbPort.TabIndex = 6;
			lbPort.Text = d().GetString("lbPort_Text");
			lbPort.TextAlign = ContentAlignment.MiddleLeft;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(boxConnection);
			Margin = new Padding(0);
			Name = "MySQLdCfgPanel";
			Size = new Size(606, 107);
			boxConnection.ResumeLayout(false);
			boxConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)numMaxConn).EndInit();
			((System.ComponentModel.ISupportInitialize)numConnInMinute).EndInit();
			ResumeLayout(false);
		}
		
		public QPH()
		{
			InitializeComponent();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		internal static ResourceManager d()
		{
			// Created on first call and then cached in the static field, so every panel shares one
			// manager over the resource set embedded in this assembly.
			bool rmIsNull = (QPH.resources == null);
			if (rmIsNull)
			{
				QPH.resources = new ResourceManager("MySQLdCfgPanel", typeof(QPH).Assembly);
			}
			ResourceManager result = QPH.resources;
			return result;
		}
		
		protected override void Dispose(bool disposing)
		{
			bool hasComponents = (disposing && this.components != null);
			if (hasComponents)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void btSelectCert_Click(object sender, EventArgs e)
		{
			// The Tag holds the current certificate object, or null when none has been chosen, and
			// it is passed to the dialog as the starting selection.
			QiV cert = this.txServerCert.Tag as QiV;
			QdQ dialog = new QdQ(cert, 3);
			DialogResult r = dialog.ShowDialog(this);
			// Cancel, or OK with no selection, leaves the Tag, the text and the listeners
			// untouched.
			bool validCert = r == DialogResult.OK && dialog.e() != null;
			if (validCert)
			{
				this.txServerCert.Tag = dialog.e();
				this.txServerCert.Text = dialog.e().jd();
				this.OnSettingsChanged(sender, e);
			}
		}
		
		private void OnSettingsChanged(object sender, EventArgs e)
		{
			bool flag = this.settingsChanged != null;
			if (flag)
			{
				this.settingsChanged(sender, e);
			}
		}
		
		private void cbRequireSSL_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateCertButton();
		}
		
		/// <summary>
		/// The button state follows the checkbox and is refreshed only when CheckedChanged fires.
		/// </summary>
		private void UpdateCertButton()
		{
			this.btSelectCert.Enabled = this.cbRequireSSL.Checked;
		}
	}
}
