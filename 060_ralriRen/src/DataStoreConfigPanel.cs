/*
 * A Windows Forms panel that edits connection settings (a port, a maximum connection count, an SSL
 * checkbox and a certificate picker) inside one anchored group box, with captions loaded from
 * resources. Ticking the SSL checkbox enables the certificate button. The button opens an fuZ
 * dialog and keeps the chosen certificate in the read-only text box's Tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Text;

namespace ralriRen {
    internal class DataStoreConfigPanel : UserControl {
        private static System.Resources.ResourceManager resourceMan;

	private System.ComponentModel.IContainer components = null;
	private GroupBox boxConnection;

        private TextBox tbSelectedCert;
        private CheckBox cbRequireSSL;

        private Button btSelectCert;
        private Label lbServerCert;
        private NumericUpDown numMaxConn;
        private Label lbMacConn;
        private NumericUpDown numericPort;
        private Label lbPort;

	private EventHandler changedHandler = null;

        private void InitializeComponent() {
            this.boxConnection = new System.Windows.Forms.GroupBox();
            this.tbSelectedCert = new System.Windows.Forms.TextBox();
            this.cbRequireSSL = new System.Windows.Forms.CheckBox();
            this.btSelectCert = new System.Windows.Forms.Button();
            this.lbServerCert = new System.Windows.Forms.Label();
            this.numMaxConn = new System.Windows.Forms.NumericUpDown();
            this.lbMacConn = new System.Windows.Forms.Label();
            this.numericPort = new System.Windows.Forms.NumericUpDown();
            this.lbPort = new System.Windows.Forms.Label();
            this.boxConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxConn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPort)).BeginInit();
            this.SuspendLayout();
            // 
            // boxConnection
            // 
            this.boxConnection.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.boxConnection.Controls.Add(this.tbSelectedCert);
            this.boxConnection.Controls.Add(this.cbRequireSSL);
            this.boxConnection.Controls.Add(this.btSelectCert);
            this.boxConnection.Controls.Add(this.lbServerCert);
            this.boxConnection.Controls.Add(this.numMaxConn);
            this.boxConnection.Controls.Add(this.lbMacConn);
            this.boxConnection.Controls.Add(this.numericPort);
            this.boxConnection.Controls.Add(this.lbPort);
            this.boxConnection.Location = new System.Drawing.Point(0, 0);
            this.boxConnection.Name = "boxConnection";
            this.boxConnection.Size = new System.Drawing.Size(606, 107);
            this.boxConnection.TabIndex = 1;
            this.boxConnection.TabStop = false;
            this.boxConnection.Text = DataStoreConfigPanel.GetResourceManager().GetString("boxConnection_Text");
            // 
            // tbSelectedCert
            // 
            this.tbSelectedCert.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tbSelectedCert.Location = new System.Drawing.Point(177, 73);
            this.tbSelectedCert.Name = "tbSelectedCert";
            this.tbSelectedCert.ReadOnly = true;
            this.tbSelectedCert.Size = new System.Drawing.Size(386, 20);
            this.tbSelectedCert.TabIndex = 4;
            // 
            // cbRequireSSL
            // 
            this.cbRequireSSL.AutoSize = true;
            this.cbRequireSSL.Location = new System.Drawing.Point(17, 50);
            this.cbRequireSSL.Name = "cbRequireSSL";
            this.cbRequireSSL.Size = new System.Drawing.Size(86, 17);
            this.cbRequireSSL.TabIndex = 3;
            this.cbRequireSSL.Text = DataStoreConfigPanel.GetResourceManager().GetString("cbRequireSSL_Text");
            this.cbRequireSSL.UseVisualStyleBackColor = true;
            this.cbRequireSSL.CheckedChanged += new System.EventHandler(this.cbRequireSSL_CheckedChanged);
            // 
            // btSelectCert
            // 
            this.btSelectCert.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.btSelectCert.Location = new System.Drawing.Point(569, 71);
            this.btSelectCert.Name = "btSelectCert";
            this.btSelectCert.Size = new System.Drawing.Size(31, 23);
            this.btSelectCert.TabIndex = 5;
            this.btSelectCert.Text = DataStoreConfigPanel.GetResourceManager().GetString("btSelectCert_Text");
            this.btSelectCert.UseVisualStyleBackColor = true;
            this.btSelectCert.Click += new System.EventHandler(this.btSelectCert_Click);
            // 
            // lbServerCert
            // 
            this.lbServerCert.AutoSize = true;
            this.lbServerCert.Location = new System.Drawing.Point(57, 76);
            this.lbServerCert.Name = "lbServerCert";
            this.lbServerCert.Size = new System.Drawing.Size(114, 13);
            this.lbServerCert.TabIndex = 47;
            this.lbServerCert.Text = DataStoreConfigPanel.GetResourceManager().GetString("lbServerCert_Text");
            this.lbServerCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numMaxConn
            // 
            this.numMaxConn.Location = new System.Drawing.Point(248, 21);
            this.numMaxConn.Name = "numMaxConn";
            this.numMaxConn.Size = new System.Drawing.Size(60, 20);
            this.numMaxConn.TabIndex = 2;
            this.numMaxConn.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            // 
            // lbMacConn
            // 
            this.lbMacConn.AutoSize = true;
            this.lbMacConn.Location = new System.Drawing.Point(150, 23);
            this.lbMacConn.Name = "lbMacConn";
            this.lbMacConn.Size = new System.Drawing.Size(92, 13);
            this.lbMacConn.TabIndex = 8;
            this.lbMacConn.Text = DataStoreConfigPanel.GetResourceManager().GetString("lbMacConn_Text");
            this.lbMacConn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericPort
            // 
            this.numericPort.Location = new System.Drawing.Point(49, 21);
            this.numericPort.Maximum = new decimal(new int[] {
            65656,
            0,
            0,
            0});
            this.numericPort.Name = "numericPort";
            this.numericPort.Size = new System.Drawing.Size(60, 20);
            this.numericPort.TabIndex = 1;
            this.numericPort.Value = new decimal(new int[] {
            3307,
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
            this.lbPort.Text = DataStoreConfigPanel.GetResourceManager().GetString("lbPort_Text");
            this.lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DataStoreConfigPanel
            // 

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.boxConnection);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DataStoreConfigPanel";
            this.Size = new System.Drawing.Size(606, 107);
            this.boxConnection.ResumeLayout(false);
            this.boxConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxConn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPort)).EndInit();
            this.ResumeLayout(false);

        }
        public DataStoreConfigPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the ResourceManager for "MySQLdCfgPanel" from this assembly on the first call
        /// and returns that same instance afterwards; InitializeComponent calls it for each
        /// caption.
        /// </summary>
        internal static System.Resources.ResourceManager GetResourceManager() {
            if ((object.ReferenceEquals(resourceMan, null))) {
                resourceMan = new System.Resources.ResourceManager("MySQLdCfgPanel", typeof(DataStoreConfigPanel).Assembly);
            }
            return resourceMan;
        }
        protected override void Dispose(bool disposing) {
            if ((disposing && components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        private void btSelectCert_Click(object sender, System.EventArgs e) {

            // The Tag holds the certificate object itself, and Text holds only its Ds() string; a
            // Tag that is not an fCB gives null here.
            fCB currentCert = tbSelectedCert.Tag as fCB;
            fuZ dialog = new fuZ(currentCert, 3);

            System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);
            // A cancelled dialog or a null selection leaves the Tag, the text and the change
            // handler untouched.
            if ((result == System.Windows.Forms.DialogResult.OK && (dialog.d() != null))) {
                tbSelectedCert.Tag = dialog.d();
                tbSelectedCert.Text = dialog.d().Ds();
                OnChanged(sender, e);
            }
        }


        /// <summary>
        /// Forwards only when a handler is set; otherwise the change goes unreported.
        /// </summary>
        private void OnChanged(object sender, System.EventArgs e) {
            if ((changedHandler != null)) {
                changedHandler(sender, e);
            }
        }
        //
        // [Control Events]
        //

        private void cbRequireSSL_CheckedChanged(object sender, System.EventArgs e) {
            UpdateControls();
        }
        //
        // [Controller]
        //

        ///<summary> Panel Controller </summary>
        private void UpdateControls() {

            // Runs only on CheckedChanged, so before the first toggle the button keeps its
            // designer default Enabled state.
            btSelectCert.Enabled = cbRequireSSL.Checked;
        }
    }
}
