/*
 * Shows a fixed-size modal dialog around a property grid control, which closes with OK or Cancel
 * through DialogResult. A Test Connection button is visible only when the constructor asks for it,
 * and it passes its click to the m_onConnChanging handler.
 */
namespace DataProvider
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ConnectionStringDialog : Form
    {
        public ConnectionStringDialog() : this(false)
        {
        }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because it creates testConn. The parameterless
        /// constructor passes false, so the button stays hidden.
        /// </summary>
        public ConnectionStringDialog(bool testConnVisible)
        {
            InitializeComponent();
            testConn.Visible = testConnVisible;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        EventHandler m_onConnChanging;
        /// <summary>
        /// Nothing happens when no handler is attached. Otherwise the dialog is passed as the
        /// sender, along with the click arguments.
        /// </summary>
        private void testConn_Click(object sender, EventArgs e)
        {
            if (m_onConnChanging != null)
            {
                m_onConnChanging.Invoke(this, e);

            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.testConn = new System.Windows.Forms.Button();
            this.connectionControl = new PropertyGridControl();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(194, 365);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(275, 365);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // testConn
            // 
            this.testConn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.testConn.Location = new System.Drawing.Point(12, 365);
            this.testConn.Name = "testConn";
            this.testConn.Size = new System.Drawing.Size(100, 23);
            this.testConn.TabIndex = 0;
            this.testConn.Text = "Test Connection";
            this.testConn.UseVisualStyleBackColor = true;
            this.testConn.Click += new System.EventHandler(this.testConn_Click);
            // 
            // connectionControl
            // 
            this.connectionControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.connectionControl.Location = new System.Drawing.Point(12, 12);
            this.connectionControl.Name = "connectionControl";
            this.connectionControl.Size = new System.Drawing.Size(338, 347);
            this.connectionControl.TabIndex = 1;
            // 
            // ConnectionStringDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(362, 396);
            this.Controls.Add(this.connectionControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.testConn);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionStringDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Connection String";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button testConn;
        private PropertyGridControl connectionControl;

    }

}
