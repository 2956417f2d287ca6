/*
 * A dialog that asks for a name and an email. When Activate is clicked, it checks that both are
 * filled in, disables the inputs, and calls the registered handlers synchronously with a
 * TrialLicense wrapped in ResultArgs. Depending on the license's activation flag, it then either
 * re-enables the controls or closes the form.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace ConnectionProperties {
	internal class TrialLicenseForm : Form {
		public delegate void ActivateHandler(ResultArgs<TrialLicense> args);
		private ActivateHandler activated;
		/// <summary>
		/// Adds the handler with a compare-and-swap loop. If another thread changes the field
		/// between the read and the swap, the loop retries, so no handler is lost; adding the same
		/// handler twice makes it run twice.
		/// </summary>
		public void AddActivatedHandler(ActivateHandler handler) {
			ActivateHandler current = this.activated;
			ActivateHandler previous;
			do {
				previous = current;
				ActivateHandler combined = (ActivateHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref this.activated, combined, previous);
			} while (current != previous);
		}
		/// <summary>
		/// InitializeComponent must run first because centering uses the form's size. The owner
		/// must be non-null.
		/// </summary>
		public TrialLicenseForm(Form owner) {
			this.InitializeComponent();
			this.CenterOnOwner(this, owner);
			this.activateButton.Click += this.OnActivateClick;
		}
		private void SetControlsEnabled(bool b) {
			this.activateButton.Enabled = b;
			this.cancelButton.Enabled = b;
			this.emailTextBox.Enabled = b;
			this.nameTextBox.Enabled = b;
		}
		private void OnActivateClick(object sender, EventArgs e) {
			// With no handler registered, the click does nothing.
			if (this.activated == null) {
				return;
			}
			if (string.IsNullOrEmpty(nameTextBox.Text)) {
				MessageBox.Show("The Name is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if (string.IsNullOrEmpty(emailTextBox.Text)) {
				MessageBox.Show("The Email is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			this.SetControlsEnabled(false);
			TrialLicense license = new TrialLicense(nameTextBox.Text, emailTextBox.Text);
			ResultArgs<TrialLicense> result = new ResultArgs<TrialLicense>(license);
			this.activated(result);
			if (result.GetPayload().IsActivated()) {
				MessageBox.Show("Activated trial license failed.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				this.SetControlsEnabled(true);
			} else {
				MessageBox.Show("Activated trial license successfully.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				// Close goes through Invoke, which throws on a disposed form, so disposal is
				// checked first.
				if (!base.IsDisposed) {
					base.Invoke(new Action(this.CloseForm));
				}
			}
		}
		/// <summary>
		/// Example: with the owner at (100, 200) and 800x600, and this form 340x155, X = 100 + 400
		/// - 170 = 330 and Y = 200 + 300 - 77 = 423. Manual start position keeps Show from moving
		/// the form away from this location.
		/// </summary>
		private void CenterOnOwner(Form form, Form owner) {
			int num = owner.DesktopLocation.X + owner.Width / 2 - form.Width / 2;
			int num2 = owner.DesktopLocation.Y + owner.Height / 2 - form.Height / 2;
			System.Drawing.Point desktopLocation = new System.Drawing.Point(num, num2);
			form.StartPosition = FormStartPosition.Manual;
			form.Location = desktopLocation;
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.tipsLabel = new System.Windows.Forms.Label();
			this.nameLabel = new System.Windows.Forms.Label();
			this.emailLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.emailTextBox = new System.Windows.Forms.TextBox();
			this.activateButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			base.SuspendLayout();
			this.tipsLabel.AutoSize = true;
			this.tipsLabel.Location = new System.Drawing.Point(12, 9);
			this.tipsLabel.Name = "tipsLabel";
			this.tipsLabel.Size = new System.Drawing.Size(285, 13);
			this.tipsLabel.TabIndex = 0;
			this.tipsLabel.Text = "Please provide your name and email to install a trial license.";
			this.nameLabel.AutoSize = true;
			this.nameLabel.Location = new System.Drawing.Point(12, 35);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(38, 13);
			this.nameLabel.TabIndex = 1;
			this.nameLabel.Text = "Name:";
			this.emailLabel.AutoSize = true;
			this.emailLabel.Location = new System.Drawing.Point(12, 62);
			this.emailLabel.Name = "emailLabel";
			this.emailLabel.Size = new System.Drawing.Size(35, 13);
			this.emailLabel.TabIndex = 2;
			this.emailLabel.Text = "Email:";
			this.nameTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.nameTextBox.Location = new System.Drawing.Point(54, 32);
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Size = new System.Drawing.Size(243, 20);
			this.nameTextBox.TabIndex = 3;
			this.emailTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.emailTextBox.Location = new System.Drawing.Point(54, 59);
			this.emailTextBox.Name = "emailTextBox";
			this.emailTextBox.Size = new System.Drawing.Size(243, 20);
			this.emailTextBox.TabIndex = 4;
			this.activateButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.activateButton.Location = new System.Drawing.Point(141, 85);
			this.activateButton.Name = "activateButton";
			this.activateButton.Size = new System.Drawing.Size(75, 23);
			this.activateButton.TabIndex = 5;
			this.activateButton.Text = "&Activate";
			this.activateButton.UseVisualStyleBackColor = true;
			this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.cancelButton.Location = new System.Drawing.Point(221, 85);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			base.CancelButton = this.cancelButton;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(324, 116);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.activateButton);
			base.Controls.Add(this.emailTextBox);
			base.Controls.Add(this.nameTextBox);
			base.Controls.Add(this.emailLabel);
			base.Controls.Add(this.nameLabel);
			base.Controls.Add(this.tipsLabel);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.MinimumSize = new System.Drawing.Size(324, 116);
			base.Name = "TrialLicenseForm";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			this.Text = "Trial License Activate";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		private void CloseForm() {
			this.Close();
		}
		private Label tipsLabel;
		private Label nameLabel;
		private Label emailLabel;
		private TextBox nameTextBox;
		private TextBox emailTextBox;
		private Button activateButton;
		private Button cancelButton;
		private IContainer components = null;
	}
}
