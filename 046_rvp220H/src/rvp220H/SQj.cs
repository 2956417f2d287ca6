/*
 * A dialog shows a property grid with OK, Cancel and an optional Test Connection button. An
 * extension method ties a grid to a DbConnectionStringBuilder so that grid edits are written back
 * into the builder's connection string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Data.Common;

namespace rvp220H
{
/// <summary>
/// The grid is filled from the builder before the change handler is attached, so each later edit
/// copies grid.q() back into builder.ConnectionString.
/// </summary>
internal static class ConnectionStringGridExtensions{internal static void BindConnectionString(this SQX grid, DbConnectionStringBuilder builder){ConnectionStringSync sync=new ConnectionStringSync(grid,builder);sync.Load(); grid.PropertyValueChanged+=new PropertyValueChangedEventHandler(sync.OnPropertyValueChanged); }
private sealed class ConnectionStringSync{public ConnectionStringSync(SQX grid,DbConnectionStringBuilder builder){this.grid=grid;this.builder=builder;}private SQX grid;
private DbConnectionStringBuilder builder;
public void Load(){grid.I(builder.ConnectionString);}
public void OnPropertyValueChanged(object sender,EventArgs e){builder.ConnectionString=grid.q();}}}internal class ConnectionStringDialog:Form{private EventHandler testConnectionHandler;private System.Windows.Forms.Button okButton;private System.Windows.Forms.Button cancelButton;private System.Windows.Forms.Button testButton;
private Srj propertyGrid;
public ConnectionStringDialog():this(false){}
private System.ComponentModel.IContainer components=null;
/// <summary>
/// The parameterless constructor passes false, so the test button starts hidden.
/// </summary>
public ConnectionStringDialog(bool showTestButton){InitializeComponent();testButton.Visible=showTestButton;}private void OkButton_Click(object sender,EventArgs e){DialogResult=DialogResult.OK;Close();}
/// <summary>
/// The test button does nothing while testConnectionHandler is null; otherwise it passes this
/// dialog as the sender.
/// </summary>
private void TestButton_Click(object sender,EventArgs e){bool noHandler=testConnectionHandler==null;if(!noHandler){testConnectionHandler.Invoke(this,e);}}
private void CancelButton_Click(object sender,EventArgs e){DialogResult=DialogResult.Cancel;Close();}
protected override void Dispose(bool disposing){bool skip=!disposing || components==null;if(!skip){components.Dispose();}base.Dispose(disposing);}
/// <summary>
/// AcceptButton and CancelButton let Enter and Escape act as OK and Cancel.
/// </summary>
private void InitializeComponent()
        {
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            testButton = new System.Windows.Forms.Button();
            propertyGrid = new Srj();
            SuspendLayout();
            okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            okButton.Location = new System.Drawing.Point(194, 365);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 0;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(this.OkButton_Click);
            cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(275, 365);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 0;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            testButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            testButton.Location = new System.Drawing.Point(12, 365);
            testButton.Name = "testButton";
            testButton.Size = new System.Drawing.Size(100, 23);
            testButton.TabIndex = 0;
            testButton.Text = "Test Connection";
            testButton.UseVisualStyleBackColor = true;
            testButton.Click += new System.EventHandler(TestButton_Click);
            propertyGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left | AnchorStyles.Right;
            propertyGrid.Location = new System.Drawing.Point(12, 12);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new System.Drawing.Size(338, 347);
            propertyGrid.TabIndex = 1;
            base.AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = cancelButton;
            base.ClientSize = new Size(362, 396);
            base.Controls.Add(propertyGrid);
            base.Controls.Add(cancelButton);
            base.Controls.Add(okButton);
            base.Controls.Add(testButton);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ConnectionStringDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            Text = "Connection String";
            ResumeLayout(false);
        }}}
