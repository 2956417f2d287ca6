/*
 * A settings panel for the connection endpoint: a port field (default 1433, up to 65535), a second
 * numeric field (default 25), and a read-only certificate box with a select button. The chosen
 * certificate object is kept in the text box's Tag. Choosing a new one through the pGK dialog
 * updates that Tag and the shown text and raises configChanged. Label texts come from the
 * TDSdCfgPanel resources.
 */
namespace rno150J
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    internal class pbR : UserControl
    {
        // Methods
        public pbR()
        {
            this.InitializeComponent();
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static ResourceManager p()
        {
            // The ResourceManager is created on the first call and then reused through the static
            // field by all instances.
            ResourceManager expr_05 = resourceManager;
            if (expr_05 == null)
            {
                resourceManager = (expr_05 = new ResourceManager("TDSdCfgPanel", typeof(pbR).Assembly));
            }
            return expr_05;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            groupBoxRestEndpointConnection = new System.Windows.Forms.GroupBox();
            edServerCertificate = new System.Windows.Forms.TextBox();
            btSelectCert = new System.Windows.Forms.Button();
            lbServerCert = new System.Windows.Forms.Label();
            edMacConn = new System.Windows.Forms.NumericUpDown();
            lbMacConn = new System.Windows.Forms.Label();
            edPort = new System.Windows.Forms.NumericUpDown();
            lbPort = new System.Windows.Forms.Label();
            groupBoxRestEndpointConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(edMacConn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(edPort)).BeginInit();
            this.SuspendLayout();
            //
            // groupBoxRestEndpointConnection
            // 
            groupBoxRestEndpointConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            groupBoxRestEndpointConnection.Controls.Add(edServerCertificate);
            groupBoxRestEndpointConnection.Controls.Add(btSelectCert);
            groupBoxRestEndpointConnection.Controls.Add(lbServerCert);
            groupBoxRestEndpointConnection.Controls.Add(edMacConn);
            groupBoxRestEndpointConnection.Controls.Add(lbMacConn);
            groupBoxRestEndpointConnection.Controls.Add(edPort);
            groupBoxRestEndpointConnection.Controls.Add(lbPort);
            groupBoxRestEndpointConnection.Location = new System.Drawing.Point(0, 0);
            groupBoxRestEndpointConnection.Name = "M";
            groupBoxRestEndpointConnection.Size = new System.Drawing.Size(606, 107);
            groupBoxRestEndpointConnection.TabIndex = 1;
            groupBoxRestEndpointConnection.TabStop = false;
            groupBoxRestEndpointConnection.Text = p().GetString("boxConnection_Text");
            //
            // edServerCertificate
            // 
            edServerCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            edServerCertificate.Location = new System.Drawing.Point(153, 53);
            edServerCertificate.Name = "T";
            edServerCertificate.ReadOnly = true;
            edServerCertificate.Size = new System.Drawing.Size(410, 20);
            edServerCertificate.TabIndex = 4;
            //
            // btSelectCert
            // 
            btSelectCert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btSelectCert.Location = new System.Drawing.Point(569, 51);
            btSelectCert.Name = "x";
            btSelectCert.Size = new System.Drawing.Size(31, 23);
            btSelectCert.TabIndex = 5;
            btSelectCert.Text = p().GetString("btSelectCert_Text");
            btSelectCert.UseVisualStyleBackColor = true;
            btSelectCert.Click += new System.EventHandler(OnSelectCertClick);
            // 
            // lbServerCert
            // 
            lbServerCert.AutoSize = true;
            lbServerCert.Location = new System.Drawing.Point(14, 56);
            lbServerCert.Name = "H";
            lbServerCert.Size = new System.Drawing.Size(114, 13);
            lbServerCert.TabIndex = 47;
            lbServerCert.Text = p().GetString("lbServerCert_Text");
            lbServerCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // edMacConn
            // 
            edMacConn.Location = new System.Drawing.Point(248, 21);
            edMacConn.Name = "D";
            edMacConn.Size = new System.Drawing.Size(60, 20);
            edMacConn.TabIndex = 2;
            edMacConn.Value = new decimal(new int[] {
                        25,
                        0,
                        0,
                        0});
            //
            // lbMacConn
            // 
            lbMacConn.AutoSize = true;
            lbMacConn.Location = new System.Drawing.Point(150, 23);
            lbMacConn.Name = "L";
            lbMacConn.Size = new System.Drawing.Size(92, 13);
            lbMacConn.TabIndex = 8;
            lbMacConn.Text = p().GetString("lbMacConn_Text");
            lbMacConn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // edPort
            // 
            edPort.Location = new System.Drawing.Point(49, 21);
            edPort.Maximum = new decimal(new int[] {
                        65535,
                        0,
                        0,
                        0});
            edPort.Name = "o";
            edPort.Size = new System.Drawing.Size(60, 20);
            edPort.TabIndex = 1;
            edPort.Value = new decimal(new int[] {
                        1433,
                        0,
                        0,
                        0});
            //
            // lbPort
            // 
            lbPort.AutoSize = true;
            lbPort.Location = new System.Drawing.Point(14, 23);
            lbPort.Name = "s";
            lbPort.Size = new System.Drawing.Size(29, 13);
            lbPort.TabIndex = 6;
            lbPort.Text = p().GetString("lbPort_Text");
            lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBoxRestEndpointConnection);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "pbR";
            this.Size = new System.Drawing.Size(606, 107);

            groupBoxRestEndpointConnection.ResumeLayout(false);
            groupBoxRestEndpointConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(edMacConn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(edPort)).EndInit();
            this.ResumeLayout(false);
        }

        private void OnSelectCertClick(object sender, EventArgs e)
        {
            // The current selection, or null when Tag holds nothing or something other than a pev.
            var args = edServerCertificate.Tag as pev;

            var form = new pGK(args, TypeOfCertForm.ServerSslConfig);
            DialogResult rf = form.ShowDialog(this);
            // Cancel or a null result leaves the Tag and the text unchanged and raises no change.
            if ((rf == DialogResult.OK) && (form.E() != null))
            {
                edServerCertificate.Tag = form.E();
                edServerCertificate.Text = form.E().uk();
                OnConfigChanged(sender, e);
            }

        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Passes on the original sender and arguments to any subscriber.
            if (configChanged != null)
            {
                configChanged(sender, e);
            }
        }

        // Events
        private EventHandler configChanged;

        static ResourceManager resourceManager;
        private IContainer components = null;


        #region nested childs

        // Fields
        private System.Windows.Forms.GroupBox groupBoxRestEndpointConnection;
        private System.Windows.Forms.TextBox edServerCertificate;
        private System.Windows.Forms.Button btSelectCert;
        private System.Windows.Forms.Label lbServerCert;
        private System.Windows.Forms.NumericUpDown edMacConn;
        private System.Windows.Forms.Label lbMacConn;
        private System.Windows.Forms.NumericUpDown edPort;
        private System.Windows.Forms.Label lbPort;
        #endregion
    }
}
