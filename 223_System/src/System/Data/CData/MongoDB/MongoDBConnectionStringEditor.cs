/*
 * Dialog for editing a MongoDB connection string in a property grid. A combo box lists existing
 * connections that can be loaded into the grid, and a button opens a test connection. Callers set
 * ConnectionStringBuilder before showing the form and read it back afterwards. Loading an existing
 * connection replaces the builder, so the value read back may be a different object.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Collections.Generic;

namespace System.Data.CData.MongoDB {
  public class MongoDBConnectionStringEditor : Form	{
    private MongoDBConnectionStringBuilder builder;

    private static ResourceManager resources = new ResourceManager(typeof(MongoDBConnectionStringEditor));

    private MelmeTro.core.MyPropertyGrid propertyGrid1;
    private Button bOK;
    private Button bCancel;
    private Button bTest;
    private Button bLoad;
    private Label existingLabel;
    private ComboBox existingComboBox;

    private IContainer components = null;

    public MongoDBConnectionStringEditor(IServiceProvider serviceProvider) {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      LoadComboBox(serviceProvider);
    }

    public MongoDBConnectionStringBuilder ConnectionStringBuilder {
      get {
    	  return builder;
      }
      // Every assignment hides the raw connection string from the grid and rebinds the grid, so
      // the grid shows the builder last assigned; a null value throws here.
      set {
        builder = value;
        builder.BrowsableConnectionString = false;
        propertyGrid1.SelectedObject = builder;
        propertyGrid1.FilterAttribute = new MyBrowsableAttribute();
      }
    }

    private void LoadComboBox(IServiceProvider serviceProvider) {
            // Lists connections for this provider name; DisplayMember names the ConnectionInfo
            // property shown in the list.
            List<ConnectionInfo> connections = DesignUtil.GetConnections(serviceProvider, "System.Data.CData.MongoDB");
            existingComboBox.DataSource = connections;
            existingComboBox.DisplayMember = "ConnectionName";
    }

    private void bLoad_Click(object sender, EventArgs e) {
            try {
                ConnectionInfo conn = existingComboBox.SelectedItem as ConnectionInfo;
                if (conn != null) {
                    // Goes through the property setter rather than the field, so the grid is
                    // rebound to the loaded values.
                    ConnectionStringBuilder = new MongoDBConnectionStringBuilder(conn.ConnectionString);
                }
            } catch (Exception ex) {
                MessageBox.Show(String.Format("テスト接続が失敗しました。メッセージ：{0}", ex.Message));
            }
            finally { Enabled = true; }
        }

        private void bTest_Click(object sender, EventArgs e) {
            try {
                // The form stays disabled while the connection opens and is tested, and the
                // finally block re-enables it on both success and failure.
                Enabled = false;
                using (MongoDBConnection conn = new MongoDBConnection(builder.ToString())) {
                    conn.Open();
                    conn.TestConnection();
                }
                MessageBox.Show("テスト接続に成功しました。");
            } catch (Exception ex) {
                MessageBox.Show(String.Format("テスト接続が失敗しました。メッセージ：{0}", ex.Message));
            }
            finally { Enabled = true; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.existingLabel = new System.Windows.Forms.Label();
            this.existingComboBox = new System.Windows.Forms.ComboBox();
            this.propertyGrid1 = new MelmeTro.core.MyPropertyGrid(null, resources);
            this.bLoad = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bTest = new System.Windows.Forms.Button();
            this.SuspendLayout();

            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.propertyGrid1.Location = new System.Drawing.Point(3, 35);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(344, 381);
            this.propertyGrid1.TabIndex = 3;            

            // 
            // bLoad
            // 
            this.bLoad.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.bLoad.Location = new System.Drawing.Point(272, 9);
            this.bLoad.Text = ((string)(resources.GetString("bLoad.Text")));
            this.bLoad.Size = new System.Drawing.Size(75, 23);
            this.bLoad.TabIndex = 2;
            this.bLoad.Click += new EventHandler(this.bLoad_Click);

            // 
            // existingLabel
            // 
            this.existingLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));            
            this.existingLabel.Location = new System.Drawing.Point(3, 12);
            this.existingLabel.Text = ((string)(resources.GetString("existingLabel.Text")));
            this.existingLabel.Name = "existingLabel";
            this.existingLabel.Size = new System.Drawing.Size(50, 13);
            this.existingLabel.TabIndex = 0;

            // 
            // existingComboBox
            // 
            this.existingComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.existingComboBox.Location = new System.Drawing.Point(63, 10);
            this.existingComboBox.Size = new System.Drawing.Size(200, 23);
            this.existingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.existingComboBox.TabIndex = 1;

            // 
            // bOK
            // 
            this.bOK.DialogResult = DialogResult.OK;
			this.bOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bOK.Location = new System.Drawing.Point(183, 435);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 5;
            this.bOK.Text = ((string)(resources.GetString("bOK.Text")));
            this.bOK.UseVisualStyleBackColor = true;

            // 
            // bTest
            // 
            this.bTest.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.bTest.Location = new System.Drawing.Point(3, 435);
            this.bTest.Name = "bTest";
            this.bTest.Size = new System.Drawing.Size(100, 23);
            this.bTest.TabIndex = 4;
            this.bTest.Text = ((string)(resources.GetString("bTest.Text")));
            this.bTest.UseVisualStyleBackColor = true;
            this.bTest.Click += new EventHandler(this.bTest_Click);

            //
            // bCancel
            //             
            this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bCancel.Location = new System.Drawing.Point(264, 435);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 6;
            this.bCancel.Text = resources.GetString("bCancel.Text");
            this.bCancel.UseVisualStyleBackColor = true;

            //
            // MongoDBConnectionStringEditor
            //                         
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 470);
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;            
            this.ShowIcon = false;

            this.Controls.Add(this.existingLabel);
            this.Controls.Add(this.existingComboBox);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);            
            this.Controls.Add(this.bTest);
            this.Controls.Add(this.bLoad);            
            this.Controls.Add(propertyGrid1);            

            this.Name = "CData MongoDB Connection Manager";
      this.Text = ((string)(resources.GetString("ConnManagerUIForm.Text")));
            this.ResumeLayout(false);
      }
  }
}
