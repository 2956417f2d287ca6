/*
 * A WinForms control edits a port, a connection count, a checkbox and a read-only text box with a
 * select button. Ticking the checkbox enables the button. The button opens a pGK dialog; an
 * accepted result is kept in the text box's Tag, shown through uk() and reported through the
 * changed handler. All captions come from one shared ResourceManager that is created lazily.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

namespace rno150J;

internal class QuickBooksOnlineCfgPanel : UserControl
{
	/// <summary>
	/// Created by the first GetResourceManager call and then shared by every instance.
	/// </summary>
	private static ResourceManager resourceManager;

	private GroupBox gbConnection;

	private TextBox textBoxServerCert;

	private CheckBox cbRequireSSL;

	private Button btSelectCert;

	private Label lbServerCert;

	private NumericUpDown numMaxConnections;

	private Label lbMaxConn;

	private NumericUpDown numPort;

	private Label lbPort;

	/// <summary>
	/// OnChanged skips the call while this is null.
	/// </summary>
	private EventHandler changed;

	private System.ComponentModel.IContainer components = null;

	public QuickBooksOnlineCfgPanel()
	{
		InitializeComponent();
	}

	internal static ResourceManager GetResourceManager()
	{
		if (resourceManager == null)
		{
			resourceManager = new ResourceManager("MySQLdCfgPanel", typeof(QuickBooksOnlineCfgPanel).Assembly);
		}
		return resourceManager;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		gbConnection = new GroupBox();
		textBoxServerCert = new TextBox();
		cbRequireSSL = new CheckBox();
		btSelectCert = new Button();
		lbServerCert = new Label();
		numMaxConnections = new NumericUpDown();
		lbMaxConn = new Label();
		numPort = new NumericUpDown();
		lbPort = new Label();
		gbConnection.SuspendLayout();
		((ISupportInitialize)numMaxConnections).BeginInit();
		((ISupportInitialize)numPort).BeginInit();
		SuspendLayout();
		gbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		gbConnection.Controls.Add(textBoxServerCert);
		gbConnection.Controls.Add(cbRequireSSL);
		gbConnection.Controls.Add(btSelectCert);
		gbConnection.Controls.Add(lbServerCert);
		gbConnection.Controls.Add(numMaxConnections);
		gbConnection.Controls.Add(lbMaxConn);
		gbConnection.Controls.Add(numPort);
		gbConnection.Controls.Add(lbPort);
		gbConnection.Location = new System.Drawing.Point(0, 0);
		gbConnection.Name = "gbConnection";
		gbConnection.Size = new System.Drawing.Size(606, 107);
		gbConnection.TabIndex = 1;
		gbConnection.TabStop = false;
		gbConnection.Text = GetResourceManager().GetString("boxConnection_Text");
		textBoxServerCert.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		textBoxServerCert.Location = new System.Drawing.Point(177, 73);
		textBoxServerCert.Name = "textBoxServerCert";
		textBoxServerCert.ReadOnly = true;
		textBoxServerCert.Size = new System.Drawing.Size(386, 20);
		textBoxServerCert.TabIndex = 4;
		cbRequireSSL.AutoSize = true;
		cbRequireSSL.Location = new System.Drawing.Point(17, 50);
		cbRequireSSL.Name = "cbRequireSSL";
		cbRequireSSL.Size = new System.Drawing.Size(86, 17);
		cbRequireSSL.TabIndex = 3;
		cbRequireSSL.Text = GetResourceManager().GetString("cbRequireSSL_Text");
		cbRequireSSL.UseVisualStyleBackColor = true;
		cbRequireSSL.CheckedChanged += cbRequireSSL_CheckedChanged;
		btSelectCert.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		btSelectCert.Location = new System.Drawing.Point(569, 71);
		btSelectCert.Name = "btSelectCert";
		btSelectCert.Size = new System.Drawing.Size(31, 23);
		btSelectCert.TabIndex = 5;
		btSelectCert.Text = GetResourceManager().GetString("btSelectCert_Text");
		btSelectCert.UseVisualStyleBackColor = true;
		btSelectCert.Click += btSelectCert_Click;
		lbServerCert.AutoSize = true;
		lbServerCert.Location = new System.Drawing.Point(57, 76);
		lbServerCert.Name = "lbServerCert";
		lbServerCert.Size = new System.Drawing.Size(114, 13);
		lbServerCert.TabIndex = 47;
		lbServerCert.Text = GetResourceManager().GetString("lbServerCert_Text");
		lbServerCert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		numMaxConnections.Location = new System.Drawing.Point(248, 21);
		numMaxConnections.Name = "numMaxConnections";
		numMaxConnections.Size = new System.Drawing.Size(60, 20);
		numMaxConnections.TabIndex = 2;
		decimal value = new decimal(new int[4] { 25, 0, 0, 0 });
		numMaxConnections.Value = value;
		lbMaxConn.AutoSize = true;
		lbMaxConn.Location = new System.Drawing.Point(150, 23);
		lbMaxConn.Name = "lbMaxConn";
		lbMaxConn.Size = new System.Drawing.Size(92, 13);
		lbMaxConn.TabIndex = 8;
		lbMaxConn.Text = GetResourceManager().GetString("lbMacConn_Text");
		lbMaxConn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		numPort.Location = new System.Drawing.Point(49, 21);
		numPort.Maximum = new decimal(new int[4] { 65656, 0, 0, 0 });
		numPort.Name = "numPort";
		numPort.Size = new System.Drawing.Size(60, 20);
		numPort.TabIndex = 1;
		value = new decimal(new int[4] { 3307, 0, 0, 0 });
		numPort.Value = value;
		lbPort.AutoSize = true;
		lbPort.Location = new System.Drawing.Point(14, 23);
		lbPort.Name = "lbPort";
		lbPort.Size = new System.Drawing.Size(29, 13);
		lbPort.TabIndex = 6;
		lbPort.Text = GetResourceManager().GetString("lbPort_Text");
		lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(gbConnection);
		Margin = new Padding(0);
		Name = "QuickBooksOnlineCfgPanel";
		Size = new System.Drawing.Size(606, 107);
		gbConnection.ResumeLayout(false);
		gbConnection.PerformLayout();
		((ISupportInitialize)numMaxConnections).EndInit();
		((ISupportInitialize)numPort).EndInit();
		ResumeLayout(false);
	}

	private void btSelectCert_Click(object sender, EventArgs args)
	{
		// On the first click the Tag is still null, so the dialog gets null as its starting value.
		pev certificate = textBoxServerCert.Tag as pev;
		pGK dialog = new pGK(certificate, 3);
		DialogResult result = dialog.ShowDialog(this);
		// Cancel or a null result leaves the Tag, the text and the subscribers untouched.
		if (result == DialogResult.OK && dialog.E() != null)
		{
			textBoxServerCert.Tag = dialog.E();
			textBoxServerCert.Text = dialog.E().uk();
			OnChanged(sender, args);
		}
	}

	private void OnChanged(object sender, EventArgs args)
	{
		if (changed != null)
		{
			changed(sender, args);
		}
	}

	private void cbRequireSSL_CheckedChanged(object sender, EventArgs args)
	{
		UpdateCertControls();
	}

	private void UpdateCertControls()
	{
		// This runs only on CheckedChanged, so the button keeps its designer state until the box
		// is first toggled.
		btSelectCert.Enabled = cbRequireSSL.Checked;
	}
}
