/*
 * A WinForms user control that holds connection settings: a port spinner (default 3307), a
 * maximum-connection spinner (default 25), a require-SSL checkbox and a read-only certificate text
 * box. Its captions come from a ResourceManager over this assembly's MySQLdCfgPanel resources.
 * Ticking the checkbox enables the certificate button. Choosing a certificate fills the box and
 * raises the changed handler.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;

namespace App.Records {
  internal class MySqlConfigPanel : System.Windows.Forms.UserControl {
    private void InitializeComponent() {
      this.boxConnection = new System.Windows.Forms.GroupBox();
      this.tbCaCertFile = new System.Windows.Forms.TextBox();
      this.cbRequireSSL = new System.Windows.Forms.CheckBox();
      this.btSelectCert = new System.Windows.Forms.Button();
      this.lbSetCert = new System.Windows.Forms.Label();
      this.tbMaxCon = new System.Windows.Forms.NumericUpDown();
      this.lbMaxConn = new System.Windows.Forms.Label();
      this.tbPort = new System.Windows.Forms.NumericUpDown();
      this.lbPort = new System.Windows.Forms.Label();
      this.boxConnection.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tbMaxCon)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbPort)).BeginInit();
      this.SuspendLayout();
      // 
      // boxConnection
      // 
      this.boxConnection.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.boxConnection.Controls.Add(this.tbCaCertFile);
      this.boxConnection.Controls.Add(this.cbRequireSSL);
      this.boxConnection.Controls.Add(this.btSelectCert);
      this.boxConnection.Controls.Add(this.lbSetCert);
      this.boxConnection.Controls.Add(this.tbMaxCon);
      this.boxConnection.Controls.Add(this.lbMaxConn);
      this.boxConnection.Controls.Add(this.tbPort);
      this.boxConnection.Controls.Add(this.lbPort);
      this.boxConnection.Location = new System.Drawing.Point(0, 0);
      this.boxConnection.Name = "d";
      this.boxConnection.Size = new System.Drawing.Size(606, 107);
      this.boxConnection.TabIndex = 1;
      this.boxConnection.TabStop = false;
      this.boxConnection.Text = GetResourceManager().GetString("boxConnection_Text");
      // 
      // tbCaCertFile
      // 
      this.tbCaCertFile.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.tbCaCertFile.Location = new System.Drawing.Point(177, 73);
      this.tbCaCertFile.Name = "k";
      this.tbCaCertFile.ReadOnly = true;
      this.tbCaCertFile.Size = new System.Drawing.Size(386, 20);
      this.tbCaCertFile.TabIndex = 4;
      // 
      // cbRequireSSL
      // 
      this.cbRequireSSL.AutoSize = true;
      this.cbRequireSSL.Location = new System.Drawing.Point(17, 50);
      this.cbRequireSSL.Name = "P";
      this.cbRequireSSL.Size = new System.Drawing.Size(86, 17);
      this.cbRequireSSL.TabIndex = 3;
      this.cbRequireSSL.Text = GetResourceManager().GetString("cbRequireSSL_Text");
      this.cbRequireSSL.UseVisualStyleBackColor = true;
      this.cbRequireSSL.CheckedChanged += new System.EventHandler(this.OnRequireSslChanged);
      // 
      // btSelectCert
      // 
      this.btSelectCert.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btSelectCert.Location = new System.Drawing.Point(569, 71);
      this.btSelectCert.Name = "E";
      this.btSelectCert.Size = new System.Drawing.Size(31, 23);
      this.btSelectCert.TabIndex = 5;
      this.btSelectCert.Text = GetResourceManager().GetString("btSelectCert_Text");
      this.btSelectCert.UseVisualStyleBackColor = true;
      this.btSelectCert.Click += new System.EventHandler(this.OnSelectCertClick);
      // 
      // lbSetCert
      // 
      this.lbSetCert.AutoSize = true;
      this.lbSetCert.Location = new System.Drawing.Point(57, 76);
      this.lbSetCert.Name = "C";
      this.lbSetCert.Size = new System.Drawing.Size(114, 13);
      this.lbSetCert.TabIndex = 47;
      this.lbSetCert.Text = GetResourceManager().GetString("lbServerCert_Text");
      this.lbSetCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tbMaxCon
      // 
      this.tbMaxCon.Location = new System.Drawing.Point(248, 21);
      this.tbMaxCon.Name = "I";
      this.tbMaxCon.Size = new System.Drawing.Size(60, 20);
      this.tbMaxCon.TabIndex = 2;
      this.tbMaxCon.Value = new System.Decimal(new int[] {
            25,
            0,
            0,
            0});
      // 
      // lbMaxConn
      // 
      this.lbMaxConn.AutoSize = true;
      this.lbMaxConn.Location = new System.Drawing.Point(150, 23);
      this.lbMaxConn.Name = "v";
      this.lbMaxConn.Size = new System.Drawing.Size(92, 13);
      this.lbMaxConn.TabIndex = 8;
      this.lbMaxConn.Text = GetResourceManager().GetString("lbMacConn_Text");
      this.lbMaxConn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tbPort
      // 
      this.tbPort.Location = new System.Drawing.Point(49, 21);
      this.tbPort.Maximum = new System.Decimal(new int[] {
            65656,
            0,
            0,
            0});
      this.tbPort.Name = "a";
      this.tbPort.Size = new System.Drawing.Size(60, 20);
      this.tbPort.TabIndex = 1;
      this.tbPort.Value = new System.Decimal(new int[] {
            3307,
            0,
            0,
            0});
      // 
      // lbPort
      // 
      this.lbPort.AutoSize = true;
      this.lbPort.Location = new System.Drawing.Point(14, 23);
      this.lbPort.Name = "F";
      this.lbPort.Size = new System.Drawing.Size(29, 13);
      this.lbPort.TabIndex = 6;
      this.lbPort.Text = GetResourceManager().GetString("lbPort_Text");
      this.lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // MySqlConfigPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.boxConnection);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "dfJ";
      this.Size = new System.Drawing.Size(606, 107);
      this.boxConnection.ResumeLayout(false);
      this.boxConnection.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tbMaxCon)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbPort)).EndInit();
      this.ResumeLayout(false);

    }



    /// <summary>
    /// The manager is built on the first call and cached in a static field, so all instances share
    /// it.
    /// </summary>
    internal static System.Resources.ResourceManager GetResourceManager() {
      if (MySqlConfigPanel.resourceManager == null)
        { MySqlConfigPanel.resourceManager = new System.Resources.ResourceManager("MySQLdCfgPanel", typeof(MySqlConfigPanel).Assembly);}
      return resourceManager;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && null != components )
        components.Dispose();
      base.Dispose( disposing );
    }



    private TextBox tbCaCertFile;
    private CheckBox cbRequireSSL;
    private Button btSelectCert;
    private Label lbSetCert;
    private NumericUpDown tbMaxCon;
    private Label lbMaxConn;
    private NumericUpDown tbPort;
    private Label lbPort;


    private static ResourceManager resourceManager;
    private System.EventHandler changed;
    private GroupBox boxConnection;
    private System.ComponentModel.IContainer components = null;

    public MySqlConfigPanel() {
      InitializeComponent();
    }

    #region Code
    private void OnSelectCertClick( object sender, EventArgs e) {
      // The Tag keeps the last chosen CertificateInfo, or null before any choice, so the dialog
      // opens with it. If the dialog is cancelled or J() returns null, the box and Tag stay as
      // they were and no change is raised.
      CertificateInfo certificate = this.tbCaCertFile.Tag as CertificateInfo;
      CertificateSelectDialog c = new CertificateSelectDialog( certificate, 3);
      if ( c.ShowDialog(this) != DialogResult.OK || ( c.J() == null)) {
          return;
      }
      this.tbCaCertFile.Tag = c.J();
      this.tbCaCertFile.Text = c.J().Ge();
      OnChanged(sender, e);
    }

    private void OnChanged( object sender, EventArgs e) {
      if (changed != null)
        { changed(sender, e);}
    }

    private void OnRequireSslChanged(object sender, EventArgs e) {
      this.UpdateControls();
    }

    /// <summary>
    /// The button is enabled only while Require SSL is checked.
    /// </summary>
    private void UpdateControls() {
      this.btSelectCert.Enabled =  this.cbRequireSSL.Checked;
   }

    #endregion
   }
  }
