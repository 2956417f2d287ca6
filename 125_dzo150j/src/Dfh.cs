/*
 * Builds a settings panel with a port field (default 3307), a connection limit (default 25), an
 * SSL checkbox and a read-only certificate box with a picker button. Captions come from the
 * resource manager that N loads on first use. The picked certificate object is kept in the text
 * box's Tag, with its thumbprint shown as text, and the change is reported through the changed
 * handler.
 */
using System;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using Dtw = dsd750.DTw;
using Dte = dsd750.DTe;
using DKv = dsd750.DKv;
using DTs = dsd750.DTs;

namespace dzo150j
{
	/// <summary>
	/// Summary description for MySQLdCfgPanel.
	/// </summary>
	internal class Dfh : UserControl
	{
		private static ResourceManager resourceManager;
		private GroupBox boxConnection;
		private TextBox tbServerCert;
		private CheckBox cbRequireSSL;
		private Button btSelectCert;
		private Label lbServerCert;
		private NumericUpDown nudMaxConn;
		private Label lbMaxConn;
		private NumericUpDown nudPort;
		private Label lbPort;
		/// <summary>
		/// Raised by j after a certificate is picked; nothing happens when no handler is attached.
		/// </summary>
		private EventHandler changed;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

        #region Initializers

		/// <summary>
		/// The constructor
		/// </summary>
		public Dfh()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.boxConnection = new GroupBox();
			this.tbServerCert = new TextBox();
			this.cbRequireSSL = new CheckBox();
			this.btSelectCert = new Button();
			this.lbServerCert = new Label();
			this.nudMaxConn = new NumericUpDown();
			this.lbMaxConn = new Label();
			this.nudPort = new NumericUpDown();
			this.lbPort = new Label();
			this.boxConnection.SuspendLayout();
			((ISupportInitialize)this.nudMaxConn).BeginInit();
			((ISupportInitialize)this.nudPort).BeginInit();
			this.SuspendLayout();

			this.boxConnection.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.boxConnection.Controls.Add(this.tbServerCert);
			this.boxConnection.Controls.Add(this.cbRequireSSL);
			this.boxConnection.Controls.Add(this.btSelectCert);
			this.boxConnection.Controls.Add(this.lbServerCert);
			this.boxConnection.Controls.Add(this.nudMaxConn);
			this.boxConnection.Controls.Add(this.lbMaxConn);
			this.boxConnection.Controls.Add(this.nudPort);
			this.boxConnection.Controls.Add(this.lbPort);
			this.boxConnection.Location = new Point(0, 0);
			this.boxConnection.Name = "I";
			this.boxConnection.Size = new Size(606, 107);
			this.boxConnection.TabIndex = 1;
			this.boxConnection.TabStop = false;
			this.boxConnection.Text = N().GetString("boxConnection_Text");

			this.tbServerCert.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbServerCert.Location = new Point(177, 73);
			this.tbServerCert.Name = "m";
			this.tbServerCert.ReadOnly = true;
			this.tbServerCert.Size = new Size(386, 20);
			this.tbServerCert.TabIndex = 4;

			this.cbRequireSSL.AutoSize = true;
			this.cbRequireSSL.Location = new Point(17, 50);
			this.cbRequireSSL.Name = "V";
			this.cbRequireSSL.Size = new Size(86, 17);
			this.cbRequireSSL.TabIndex = 3;
			this.cbRequireSSL.Text = N().GetString("cbRequireSSL_Text");
			this.cbRequireSSL.UseVisualStyleBackColor = true;
			this.cbRequireSSL.CheckedChanged += new EventHandler(this.s);

			this.btSelectCert.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btSelectCert.Location = new Point(569, 71);
			this.btSelectCert.Name = "J";
			this.btSelectCert.Size = new Size(31, 23);
			this.btSelectCert.TabIndex = 5;
			this.btSelectCert.Text = N().GetString("btSelectCert_Text");
			this.btSelectCert.UseVisualStyleBackColor = true;
			this.btSelectCert.Click += new EventHandler(this.k);

			this.lbServerCert.AutoSize = true;
			this.lbServerCert.Location = new Point(57, 76);
			this.lbServerCert.Name = "E";
			this.lbServerCert.Size = new Size(114, 13);
			this.lbServerCert.TabIndex = 47;
			this.lbServerCert.Text = N().GetString("lbServerCert_Text");
			this.lbServerCert.TextAlign = ContentAlignment.MiddleLeft;

			this.nudMaxConn.Location = new Point(248, 21);
			this.nudMaxConn.Name = "S";
			this.nudMaxConn.Size = new Size(60, 20);
			this.nudMaxConn.TabIndex = 2;
			this.nudMaxConn.Value = new decimal(new int[] { 25, 0, 0, 0 });

			this.lbMaxConn.AutoSize = true;
			this.lbMaxConn.Location = new Point(150, 23);
			this.lbMaxConn.Name = "o";
			this.lbMaxConn.Size = new Size(92, 13);
			this.lbMaxConn.TabIndex = 8;
			this.lbMaxConn.Text = N().GetString("lbMacConn_Text");
			this.lbMaxConn.TextAlign = ContentAlignment.MiddleLeft;

			this.nudPort.Location = new Point(49, 21);
			this.nudPort.Maximum = new decimal(new int[] { 65656, 0, 0, 0 });
			this.nudPort.Name = "d";
			this.nudPort.Size = new Size(60, 20);
			this.nudPort.TabIndex = 1;
			this.nudPort.Value = new decimal(new int[] { 3307, 0, 0, 0 });

			this.lbPort.AutoSize = true;
			this.lbPort.Location = new Point(14, 23);
			this.lbPort.Name = "h";
			this.lbPort.Size = new Size(29, 13);
			this.lbPort.TabIndex = 6;
			this.lbPort.Text = N().GetString("lbPort_Text");
			this.lbPort.TextAlign = ContentAlignment.MiddleLeft;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.boxConnection);
			this.Margin = new Padding(0);
			this.Name = "Dfh";
			this.Size = new Size(606, 107);
			this.boxConnection.ResumeLayout(false);
			this.boxConnection.PerformLayout();
			((ISupportInitialize)this.nudMaxConn).EndInit();
			((ISupportInitialize)this.nudPort).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region Package members

		/// <summary>
		/// The Resource Manager
		/// </summary>
		
        internal static ResourceManager N()
		{
			// Created on first use and shared by every instance; InitializeComponent calls N once
			// for each caption.
			if (resourceManager == null)
				resourceManager = new ResourceManager("MySQLdCfgPanel", typeof(dzo150j.Dfh).Assembly);

			return resourceManager;
		}

		#endregion
		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion
		#region Connection settings

		private void k(object sender, EventArgs e)
		{
            // Tag is null until a certificate has been picked, and that null is passed to the
            // dialog as is.
            Dpf cert = this.tbServerCert.Tag as Dpf;
            Dia csd = new Dia(cert, 3);
			DialogResult res = csd.ShowDialog(this);
			// Cancel, or OK with no selection, leaves the Tag, the text and the change
			// notification untouched.
			if (res == DialogResult.OK && csd.X() != null)
			{
				this.tbServerCert.Tag = csd.X();
				this.tbServerCert.Text = csd.X().PP();
				this.j(sender, e);
			}
		}

		#endregion

		/// <summary>
		/// Raises the change notification for the panel
		/// </summary>
        private void j(object sender, EventArgs e)
		{
			if (changed != null)
			{
				changed(sender, e);
			}
		}

        private void s(object sender, EventArgs e)
        {
            B();
        }

        private void B()
        {
            // Runs only when the checkbox changes, so the picker button follows the SSL checkbox
            // from then on.
            btSelectCert.Enabled = cbRequireSSL.Checked;
        }
	}
}
