/*
 * Provides a dialog that collects a name and an email for a trial license. Clicking Activate
 * checks that both fields are non-empty, wraps them in a TrialLicenseRequest and runs every
 * subscribed handler synchronously on that shared request. The form then reads the activated flag
 * the handlers set. On success it closes itself, and on failure it re-enables the inputs so the
 * user can retry. Handlers are added through AddActivationHandler, and Cancel or Escape closes the
 * dialog with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace DataProvider
{
internal class TrialLicenseForm : Form
{
    /// <summary>
    /// Adding is lock-free: the loop repeats until CompareExchange confirms that no other thread
    /// replaced the field between the read and the swap. Adding the same handler twice makes it run
    /// twice.
    /// </summary>
    public void AddActivationHandler(TrialLicenseForm.ActivationHandler a)
    {
        TrialLicenseForm.ActivationHandler current = this.activationHandler;
        TrialLicenseForm.ActivationHandler previous;
        do
        {
            previous = current;
            TrialLicenseForm.ActivationHandler value = (TrialLicenseForm.ActivationHandler)Delegate.Combine(previous, a);
            current = System.Threading.Interlocked.CompareExchange<TrialLicenseForm.ActivationHandler>(ref this.activationHandler, value, previous);
        }
        while (current != previous);
    }
    
    /// <summary>
    /// Stays null until a handler is added, and while it is null the Activate click does nothing.
    /// </summary>
    private TrialLicenseForm.ActivationHandler activationHandler;
    private Label lblInfo;
    private Label lblName;
    private Label lblEmail;
    private TextBox tbName;
    private TextBox tbEmail;
    private Button btnActivate;
    private Button btnCancel;
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// The parent form a is used only for centering and is dereferenced, so it must not be null.
    /// </summary>
    public TrialLicenseForm(Form a)
    {
        this.InitializeComponent();
        this.CenterToParentForm(this, a);
        this.btnActivate.Click += new EventHandler(this.ActivateClick);
    }
    
    /// <summary>
    /// Turns the inputs and both buttons off during activation. They are turned back on only when
    /// activation fails.
    /// </summary>
    private void SetControlsEnabled(bool a)
    {
        this.btnActivate.Enabled = a;
        this.btnCancel.Enabled = a;
        this.tbEmail.Enabled = a;
        this.tbName.Enabled = a;
    }
    
    /// <summary>
    /// A name or email made only of spaces passes these checks, because only null or empty strings
    /// are rejected.
    /// </summary>
    private void ActivateClick(object a, EventArgs c)
    {
        bool flag = this.activationHandler != null;
        if (flag)
        {
            flag = string.IsNullOrEmpty(this.tbName.Text);
            if (flag)
            {
                MessageBox.Show("The Name is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                flag = string.IsNullOrEmpty(this.tbEmail.Text);
                if (flag)
                {
                    MessageBox.Show("The Email is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    this.SetControlsEnabled(false);
                    TrialLicenseRequest request = new TrialLicenseRequest(this.tbName.Text, this.tbEmail.Text);
                    ResultEventArgs<TrialLicenseRequest> args = new ResultEventArgs<TrialLicenseRequest>(request);
                    // All combined handlers run in order on the same request, so the last
                    // SetActivated call decides the outcome. A request no handler marks stays
                    // false and counts as a failure.
                    this.activationHandler(args);
                    flag = !args.GetResult().IsActivated();
                    if (flag)
                    {
                        MessageBox.Show("Activated trial license failed.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.SetControlsEnabled(true);
                    }
                    else
                    {
                        MessageBox.Show("Activated trial license successfully.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // Skips closing when a handler has already disposed the form, since Invoke
                        // would then fail.
                        flag = this.IsDisposed;
                        if (!flag)
                        {
                            this.Invoke(new Action(this.CloseForm));
                        }
                        
                    }
                    
                }
                
            }
            
        }
        
    }
    
    /// <summary>
    /// Centers form a over form c using whole-window sizes and integer division. For example,
    /// parent (100,100) at 800x600 with a 340x155 dialog gives x = 100+400-170 = 330 and y =
    /// 100+300-77 = 323.
    /// </summary>
    private void CenterToParentForm(Form a, Form c)
    {
        int x = c.DesktopLocation.X + c.Width / 2 - a.Width / 2;
        int y = c.DesktopLocation.Y + c.Height / 2 - a.Height / 2;
        Point start_position = new Point(x, y);
        a.StartPosition = FormStartPosition.Manual;
        a.Location = start_position;
    }
    
    protected override void Dispose(bool disposing)
    {
        bool flag = disposing && this.components != null;
        if (flag)
        {
            this.components.Dispose();
        }
        
        base.Dispose(disposing);
    }
    
    /// <summary>
    /// Cancel carries DialogResult.Cancel and is set as CancelButton, so a click or Escape closes
    /// the dialog shown modally. Activate is wired separately in the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        this.lblInfo = new Label();
        this.lblName = new Label();
        this.lblEmail = new Label();
        this.tbName = new TextBox();
        this.tbEmail = new TextBox();
        this.btnActivate = new Button();
        this.btnCancel = new Button();
        base.SuspendLayout();
        this.lblInfo.AutoSize = true;
        this.lblInfo.Location = new Point(12, 9);
        this.lblInfo.Name = "lblInfo";
        this.lblInfo.Size = new Size(285, 13);
        this.lblInfo.TabIndex = 0;
        this.lblInfo.Text = "Please provide your name and email to install a trial license.";
        this.lblName.AutoSize = true;
        this.lblName.Location = new Point(12, 35);
        this.lblName.Name = "lblName";
        this.lblName.Size = new Size(38, 13);
        this.lblName.TabIndex = 1;
        this.lblName.Text = "Name:";
        this.lblEmail.AutoSize = true;
        this.lblEmail.Location = new Point(12, 62);
        this.lblEmail.Name = "lblEmail";
        this.lblEmail.Size = new Size(35, 13);
        this.lblEmail.TabIndex = 2;
        this.lblEmail.Text = "Email:";
        this.tbName.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.tbName.Location = new Point(54, 32);
        this.tbName.Name = "tbName";
        this.tbName.Size = new Size(243, 20);
        this.tbName.TabIndex = 3;
        this.tbEmail.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.tbEmail.Location = new Point(54, 59);
        this.tbEmail.Name = "tbEmail";
        this.tbEmail.Size = new Size(243, 20);
        this.tbEmail.TabIndex = 4;
        this.btnActivate.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.btnActivate.Location = new Point(141, 85);
        this.btnActivate.Name = "btnActivate";
        this.btnActivate.Size = new Size(75, 23);
        this.btnActivate.TabIndex = 5;
        this.btnActivate.Text = "&Activate";
        this.btnActivate.UseVisualStyleBackColor = true;
        this.btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.btnCancel.Location = new Point(221, 85);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new Size(75, 23);
        this.btnCancel.TabIndex = 6;
        this.btnCancel.Text = "&Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.DialogResult = DialogResult.Cancel;
        CancelButton = this.btnCancel;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(324, 116);
        base.Controls.Add(this.btnCancel);
        base.Controls.Add(this.btnActivate);
        base.Controls.Add(this.tbEmail);
        base.Controls.Add(this.tbName);
        base.Controls.Add(this.lblEmail);
        base.Controls.Add(this.lblName);
        base.Controls.Add(this.lblInfo);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.MinimumSize = new Size(324, 116);
        base.Name = "TrialLicenseForm";
        base.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Text = "Trial License Activate";
        base.ResumeLayout(false);
        base.PerformLayout();
    }
    
    private void CloseForm()
    {
        this.Close();
    }
    
    /// <summary>
    /// Handlers report their outcome by calling SetActivated on args.GetResult().
    /// </summary>
    public delegate void ActivationHandler(ResultEventArgs<TrialLicenseRequest> args);
}
}
