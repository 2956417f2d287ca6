/*
 * A dialog with a properties editor and OK, Cancel and Test Connection buttons. OK and Cancel set
 * DialogResult and close the form, while Test Connection passes its click on to
 * testConnectionHandler.
 */
using System;
using System.Windows.Forms;

namespace belmelia
{
	class EditPropertiesDlg:Form {
		private EventHandler testConnectionHandler;

		private Button okButton,
			cancelButton,
			testConnectionButton;
		private cH propertiesEditor;

		public EditPropertiesDlg():this(false) {
		}

		private System.ComponentModel.IContainer components=null;

		public EditPropertiesDlg(bool showTestConnection) {
			this.InitializeComponent();
			// The button only exists after InitializeComponent runs, so visibility must be set
			// afterwards, and the parameterless constructor hides it.
			testConnectionButton.Visible=showTestConnection;
		}

		private void OkButton_Click(object sender,System.EventArgs e) {
			DialogResult=DialogResult.OK;
			Close();
		}

		private void TestConnectionButton_Click(object sender,System.EventArgs e) {
			// When no handler is attached, a click on Test Connection does nothing.
			if(testConnectionHandler!=null) {
				testConnectionHandler(this,e);
			}
		}

		private void CancelButton_Click(object sender,System.EventArgs e) {
			DialogResult=DialogResult.Cancel;
			Close();
		}

		protected override void Dispose(bool disposing) {
			if(disposing&&components!=null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			okButton=new Button();
			cancelButton=new Button();
			testConnectionButton=new Button();
			propertiesEditor=new cH();
			this.SuspendLayout();

			okButton.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));

			okButton.Location=new System.Drawing.Point(194,365);

			okButton.Name="m_okBtn";

			okButton.Size=new System.Drawing.Size(75,23);
			okButton.TabIndex=0;

			okButton.Text="OK";

			okButton.UseVisualStyleBackColor=true;

			okButton.Click+=new System.EventHandler(this.OkButton_Click);

			cancelButton.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));

			cancelButton.DialogResult=DialogResult.Cancel;

			cancelButton.Location=new System.Drawing.Point(275,365);

			cancelButton.Name="m_cancelBtn";

			cancelButton.Size=new System.Drawing.Size(75,23);
			cancelButton.TabIndex=0;

			cancelButton.Text="Cancel";

			cancelButton.UseVisualStyleBackColor=true;

			cancelButton.Click+=new System.EventHandler(CancelButton_Click);

			testConnectionButton.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Left)));

			testConnectionButton.Location=new System.Drawing.Point(12,365);

			testConnectionButton.Name="m_testConnectionBtn";

			testConnectionButton.Size=new System.Drawing.Size(100,23);
			testConnectionButton.TabIndex=0;

			testConnectionButton.Text="Test Connection";

			testConnectionButton.UseVisualStyleBackColor=true;

			testConnectionButton.Click+=new System.EventHandler(TestConnectionButton_Click);

			propertiesEditor.Anchor=((AnchorStyles)((((AnchorStyles.Top|AnchorStyles.Bottom)
				|AnchorStyles.Left)
				|AnchorStyles.Right)));

			propertiesEditor.Location=new System.Drawing.Point(12,12);

			propertiesEditor.Name="m_sourcePropertiesEditor";

			propertiesEditor.Size=new System.Drawing.Size(338,347);
			propertiesEditor.TabIndex=1;
			this.AcceptButton=okButton;
			this.AutoScaleDimensions=new System.Drawing.SizeF(6F,13F);

			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;

			this.CancelButton=cancelButton;

			this.ClientSize=new System.Drawing.Size(362,396);
			this.Controls.Add(propertiesEditor);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(testConnectionButton);
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.Name="EditPropertiesDlg";
			this.ShowIcon=false;
			this.ShowInTaskbar=false;

			this.Text="Connection String";
			this.ResumeLayout(false);
		}
	}
}
