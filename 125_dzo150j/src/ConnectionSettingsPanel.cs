/*
 * A Windows Forms user control that shows one group of connection settings: a port, a maximum
 * connection count and a read-only server certificate field with a picker button. Captions come
 * from a resource manager that is created once and shared by every instance. Picking a certificate
 * stores the chosen CertificateInfo in the text box's Tag, shows its display name and then raises
 * dataChanged if a handler is set.
 */
namespace dzo150j
{
  using System;

  using System.Windows.Forms;

  internal class ConnectionSettingsPanel : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Static cache behind _resman, so every panel instance reads captions from one manager.
    /// </summary>
    private static System.Resources.ResourceManager resman;

    private System.Windows.Forms.GroupBox gbServiceSettings;

    private System.Windows.Forms.NumericUpDown upPort;

    private System.Windows.Forms.Label lbPort;

    private NumericUpDown upMaxConnections;

    private Label lbMaxConnections;

    private Label lbServerCert;

    private TextBox tbServerCert;

    private Button btSelectCert;

    private EventHandler dataChanged;

    private System.ComponentModel.Container components = null;

    public ConnectionSettingsPanel()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.gbServiceSettings = new GroupBox();
      this.tbServerCert = new TextBox();
      this.btSelectCert = new Button();
      this.lbServerCert = new Label();
      this.upMaxConnections = new NumericUpDown();
      this.lbMaxConnections = new Label();
      this.upPort = new NumericUpDown();
      this.lbPort = new Label();
      this.gbServiceSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.upMaxConnections)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.upPort)).BeginInit();
      this.SuspendLayout();
      // 
      // gbServiceSettings
      // 
      this.gbServiceSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.gbServiceSettings.Controls.Add(this.tbServerCert);
      this.gbServiceSettings.Controls.Add(this.btSelectCert);
      this.gbServiceSettings.Controls.Add(this.lbServerCert);
      this.gbServiceSettings.Controls.Add(this.upMaxConnections);
      this.gbServiceSettings.Controls.Add(this.lbMaxConnections);
      this.gbServiceSettings.Controls.Add(this.upPort);
      this.gbServiceSettings.Controls.Add(this.lbPort);
      this.gbServiceSettings.Location = new System.Drawing.Point(0, 0);
      this.gbServiceSettings.Name = "gbServiceSettings";
      this.gbServiceSettings.Size = new System.Drawing.Size(606, 107);
      this.gbServiceSettings.TabIndex = 1;
      this.gbServiceSettings.TabStop = false;
      this.gbServiceSettings.Text = _resman.GetString("boxConnection_Text");
      // 
      // tbServerCert
      //
      this.tbServerCert.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
      this.tbServerCert.Location = new System.Drawing.Point(153, 53);
      this.tbServerCert.Name = "tbServerCert";
      this.tbServerCert.ReadOnly = true;
      this.tbServerCert.Size = new System.Drawing.Size(410, 20);
      this.tbServerCert.TabIndex = 4;
      // 
      // btSelectCert
      // 
      this.btSelectCert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btSelectCert.Location = new System.Drawing.Point(569, 51);
      this.btSelectCert.Name = "btSelectCert";
      this.btSelectCert.Size = new System.Drawing.Size(31, 23);
      this.btSelectCert.TabIndex = 5;
      this.btSelectCert.Text = _resman.GetString("btSelectCert_Text");
      this.btSelectCert.UseVisualStyleBackColor = true;
      this.btSelectCert.Click += new System.EventHandler(this.btSelectCert_Click);
      // 
      // lbServerCert
      // 
      this.lbServerCert.AutoSize = true;
      this.lbServerCert.Location = new System.Drawing.Point(14, 56);
      this.lbServerCert.Name = "lbServerCert";
      this.lbServerCert.Size = new System.Drawing.Size(114, 13);
      this.lbServerCert.TabIndex = 47;
      this.lbServerCert.Text = _resman.GetString("lbServerCert_Text");
      this.lbServerCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // upMaxConnections
      // 
      this.upMaxConnections.Location = new System.Drawing.Point(248, 21);
      this.upMaxConnections.Name = "upMaxConnections";
      this.upMaxConnections.Size = new System.Drawing.Size(60, 20);
      this.upMaxConnections.TabIndex = 2;
      this.upMaxConnections.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
      // 
      // lbMaxConnections
      // 
      this.lbMaxConnections.AutoSize = true;
      this.lbMaxConnections.Location = new System.Drawing.Point(150, 23);
      this.lbMaxConnections.Name = "lbMaxConnections";
      this.lbMaxConnections.Size = new System.Drawing.Size(92, 13);
      this.lbMaxConnections.TabIndex = 8;
      this.lbMaxConnections.Text = _resman.GetString("lbMacConn_Text");
      this.lbMaxConnections.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // upPort
      // 
      this.upPort.Location = new System.Drawing.Point(49, 21);
      this.upPort.Maximum = new decimal(new int[] {
            65656,
            0,
            0,
            0});
      this.upPort.Name = "upPort";
      this.upPort.Size = new System.Drawing.Size(60, 20);
      this.upPort.TabIndex = 1;
      this.upPort.Value = new decimal(new int[] {
            1433,
            0,
            0,
            0});
      // 
      // lbPort
      // 
      this.lbPort.AutoSize = true;
      this.lbPort.Location = new System.Drawing.Point(14, 23);
      this.lbPort.Name = "lbPort";
      this.lbPort.Size = new System.Drawing.Size(29, 13);
      this.lbPort.TabIndex = 6;
      this.lbPort.Text = _resman.GetString("lbPort_Text");
      this.lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // ConnectionSettingsPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.gbServiceSettings);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "ConnectionSettingsPanel";
      this.Size = new System.Drawing.Size(606, 107);
      this.gbServiceSettings.ResumeLayout(false);
      this.gbServiceSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.upMaxConnections)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.upPort)).EndInit();
      this.ResumeLayout(false);

    }

    ///////////////////////////////////////////////////////////////////////////
    internal static System.Resources.ResourceManager _resman
    {
      get
      {
        // The manager is created on first access with base name "TDSdCfgPanel", and later calls
        // return the same instance.
        if (resman == null)
          resman = new System.Resources.ResourceManager("TDSdCfgPanel", typeof(ConnectionSettingsPanel).Assembly);

        return resman;
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void btSelectCert_Click(object sender, EventArgs e)
    {
      // The text box's Tag holds the current certificate, and it is null until one has been
      // picked.
      var cert = tbServerCert.Tag as CertificateInfo;
      var dialog = new CertificateSelectDialog(cert, 3);
      // Cancelling the dialog, or confirming it without a selection, leaves the previous
      // certificate and its text unchanged and raises no change.
      if ((dialog.ShowDialog(this) == DialogResult.OK) && (dialog.SelectedCertificate != null))
      {
        tbServerCert.Tag = dialog.SelectedCertificate;
        tbServerCert.Text = dialog.SelectedCertificate.GetDisplayName();
        OnDataChanged(sender, e);
      }
    }

    /// <summary>
    /// A missing handler is skipped, so a change with no listener is a no-op.
    /// </summary>
    private void OnDataChanged(object sender, EventArgs e)
    {
      if (dataChanged != null)
        dataChanged(sender, e);
    }

  }
}
