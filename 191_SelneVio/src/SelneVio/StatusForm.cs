/*
 * Shows the progress of a processing job and the error or warning it ends with. Callers on any
 * thread hand ProcessingEventArgs to UpdateStatus, which runs the update on the form's own thread
 * and then branches on the event type: Start shows a preparing title, Processing shows total and
 * current counts, and Stop shows a finished title and closes the form. Error and warning texts are
 * kept in two fields across calls. Once either is set, CheckMessage replaces the counts with that
 * text, relabels the button to OK and hides the progress bar. Later Start and Stop events then
 * return early, so the message stays on screen until the user closes the form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelneVio
{
    /// <summary>
    /// Form display the processing status
    /// </summary>
    internal sealed class StatusForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label currentTitleLabel;
        private System.Windows.Forms.Label totalTitleLabel;
        private System.Windows.Forms.Label reminderLable;
        private System.Windows.Forms.Label totalCountLable;
        private System.Windows.Forms.Label currentCountLable;
        /// <summary>
        /// A read-only, borderless multiline TextBox rather than a Label; it takes the place of the
        /// count labels when a stored error or warning is shown.
        /// </summary>
        private System.Windows.Forms.TextBox errorLabel;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        /// <summary>
        /// Marquee style, so it only shows activity and never a percentage. Stop_ProcessBar hides
        /// it, and only StatusForm_Load shows it again.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar;

        /// <summary>
        /// Sring for error message
        /// </summary>
        private string _errorMessage = string.Empty;

        /// <summary>
        /// String for warning message
        /// </summary>
        private string _warningMessage = string.Empty;

        /// <summary>
        /// The Required designer varible.
        /// </summary>
        private IContainer components = null;

        #region Constructor & Destructor & Gotfocus

        /// <summary>
        /// Constructor
        /// </summary>
        public StatusForm()
        {
            // Required designer support for this call.
            InitializeComponent();
        }

        #endregion

        #region External Method

        /// <summary>
        /// Update the Processing Status
        /// </summary>
        public void UpdateStatus(ProcessingEventArgs e)
        {
            // Public entry point for status events. It may be called from a worker thread, so the
            // update goes through InvokeProessingStatusChanged.
            InvokeProessingStatusChanged(e);
        }

        #endregion

        #region Internal Method

        /// <summary>
        /// Form closed operation.
        /// </summary>
        private void StatusForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The error and the warning are both cleared on close, and the count labels are shown
            // again, so the next use of this instance starts from the counting view.
            _errorMessage = string.Empty;
            _warningMessage = string.Empty;
            this.errorLabel.Visible = false;
            this.totalCountLable.Visible = true;
            this.currentCountLable.Visible = true;
            this.totalTitleLabel.Visible = true;
            this.currentTitleLabel.Visible = true;
        }

        /// <summary>
        /// Runs each time the form loads and resets the title, button and reminder texts. Only
        /// _errorMessage is cleared here; a leftover warning relies on StatusForm_FormClosed having
        /// cleared it.
        /// </summary>
        private void StatusForm_Load(object sender, EventArgs e)
        {
            Log.Debug("StatusForm.StatusForm_Load  Start loading");
            this.titleLabel.Text = TextResource.StatusFormCaptionLabeInitText;
            this.errorLabel.Visible = false;
            this.cancelButton.Text = TextResource.ButtonCancelText;
            this.reminderLable.Text = TextResource.ReminderLabelText;
            _errorMessage = string.Empty;
            this.progressBar.Visible = true;
        }

        private void InvokeProessingStatusChanged(ProcessingEventArgs e)
        {
            if (this.InvokeRequired)//因为是在主线程中初始化的控件，这里要通过Invoke，切换至创建此控件的线程来执行
            {
                // Invoke blocks the calling thread until the UI thread has applied the update, so
                // events from one caller are shown in the order they were raised.
                this.Invoke(new UpdateStatusInProcessingStatusChangedHandle(this.UpdateStatusInProcessingStatusChanged), e);
            }
            else
            {
                this.UpdateStatusInProcessingStatusChanged(e);
            }
        }

        /// <summary>
        /// Cancel button operation.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // The result is Cancel even when CheckMessage has relabeled the button to OK, so the
            // caller sees Cancel after an error or warning too.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Update the Processing Status
        /// </summary>
        private void UpdateStatusInProcessingStatusChanged(ProcessingEventArgs e)
        {
            Log.Debug("StatusForm.UpdateStatusInProcessingStatusChanged  WorksheetName: " + e.WorksheetName + " Status: " + e.MessageType);
            // A message is only stored when the event carries a non-empty one. An event without a
            // message keeps the earlier text, so messages persist until the form closes.
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                _errorMessage = e.ErrorMessage;
            }

            if (!string.IsNullOrEmpty(e.WarningMessage))
            {
                _warningMessage = e.WarningMessage;
            }

            if (e.EventType == EventType.Processing)
            {
                this.titleLabel.Text = TextResource.GetTextResourceStatusFormTitleProcessingInsertTextFormat(e.Command, e.WorksheetName);
                this.totalCountLable.Text = e.TotalCount.ToString();
                this.totalTitleLabel.Text = TextResource.TotalTitleLabelText;

                // A zero count blanks the current row. For example, TotalCount 120 and
                // CurrentCount 35 with MessageType.Submit shows "120" and "35" followed by
                // StatusSubmitText; any other message type appends StatusNoChangeText instead.
                if (e.CurrentCount != 0)
                {
                    this.currentTitleLabel.Text = TextResource.CurrentTitleLabelText;
                    switch (e.MessageType)
                    {
                        case MessageType.Submit:
                            this.currentCountLable.Text = e.CurrentCount.ToString() + TextResource.StatusSubmitText;
                            break;
                        default:
                            this.currentCountLable.Text = e.CurrentCount.ToString() + TextResource.StatusNoChangeText;                            
                            break;
                    }
                }
                else
                {
                    this.currentCountLable.Text = string.Empty;
                    this.currentTitleLabel.Text = string.Empty;
                }
                
                // Its return value is ignored here. If a message is stored, the counts and
                // processing title just written are overwritten by the error or warning view.
                CheckMessage();
            }
            else if (e.EventType == EventType.Start)
            {
                // With a stored message, the preparing text is not shown and the error or warning
                // view stays.
                if (CheckMessage())
                {
                    return;
                }

                this.titleLabel.Text = string.Format(TextResource.StatusFormTitlePreparingTextFormat, e.WorksheetName);
                this.totalTitleLabel.Text = string.Empty;
                this.currentTitleLabel.Text = string.Empty;
                this.totalCountLable.Text = string.Empty;
                this.currentCountLable.Text = string.Empty;
                this.cancelButton.Text = TextResource.ButtonCancelText;
                this.reminderLable.Text = TextResource.ReminderLabelText;
                Log.Debug("StatusForm.UpdateStatusInProcessingStatusChanged  Processing Operation");
            }
            else if (e.EventType == EventType.Stop)
            {
                // Returning here skips Close, so a job that ends with an error or warning leaves
                // the form open with the OK button until the user dismisses it.
                if (CheckMessage())
                {
                    return;
                }

                this.titleLabel.Text = TextResource.StatusFormTitleFinishedText;
                this.totalTitleLabel.Text = string.Empty;
                this.currentTitleLabel.Text = string.Empty;
                this.totalCountLable.Text = string.Empty;
                this.currentCountLable.Text = string.Empty;
                this.reminderLable.Text = string.Empty;
                Stop_ProcessBar();
                Log.Debug("StatusForm.UpdateStatusInProcessingStatusChanged  Finish Operation");
                CheckMessage();
                // Closing raises FormClosed, which restores label visibility and clears both
                // stored messages.
                this.Close();
            }
        }

        /// <summary>
        /// Check the Messages and output them to the form
        /// </summary>
        private bool CheckMessage()
        {
            // Either message switches the form to message mode. When both are stored, the error
            // wins for the title and the text shown.
            if (!string.IsNullOrEmpty(_warningMessage) || !string.IsNullOrEmpty(_errorMessage))
            {
                this.errorLabel.Visible = true;
                this.totalCountLable.Visible = false;
                this.currentCountLable.Visible = false;
                this.totalTitleLabel.Visible = false;
                this.currentTitleLabel.Visible = false;
                this.totalTitleLabel.Text = string.Empty;
                this.currentTitleLabel.Text = string.Empty;
                this.totalCountLable.Text = string.Empty;
                this.currentCountLable.Text = string.Empty;
                // Only the text changes; the button's DialogResult stays Cancel.
                this.cancelButton.Text = TextResource.ButtonOKText;
                this.reminderLable.Text = string.Empty;

                if (!string.IsNullOrEmpty(_errorMessage))
                {
                    this.titleLabel.Text = TextResource.StatusFormTitleErrorText;
                    this.errorLabel.Text = _errorMessage;
                }
                else if (!string.IsNullOrEmpty(_warningMessage))
                {
                    this.titleLabel.Text = TextResource.StatusFormTitleWarningText;
                    this.errorLabel.Text = _warningMessage;
                }

                Log.Debug("StatusForm.CheckMessage  Error Message: " + this.errorLabel.Text);
                // The bar stays hidden for the rest of this showing of the form.
                Stop_ProcessBar();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hide the progress bar.
        /// </summary>
        private void Stop_ProcessBar()
        {
            this.progressBar.Visible = false;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components are released only on an explicit dispose, not on the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method, do not modify the contents of this method with the code editor
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.titleLabel = new System.Windows.Forms.Label();
            this.currentTitleLabel = new System.Windows.Forms.Label();
            this.totalTitleLabel = new System.Windows.Forms.Label();
            this.reminderLable = new System.Windows.Forms.Label();
            this.totalCountLable = new System.Windows.Forms.Label();
            this.currentCountLable = new System.Windows.Forms.Label();
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.errorLabel = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();

            this.SuspendLayout();

            this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mainSplitContainer.Name = "mainSplitContainer";
            this.mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.mainSplitContainer.SplitterDistance = 59;
            this.mainSplitContainer.TabStop = false;
            this.mainSplitContainer.IsSplitterFixed = true;
            this.mainSplitContainer.Size = new System.Drawing.Size(497, 136);
            this.mainSplitContainer.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this.mainSplitContainer.Panel1.Controls.Add(this.progressBar);
            this.mainSplitContainer.Panel1.Controls.Add(this.titleLabel);
            this.mainSplitContainer.Panel1.Controls.Add(this.currentTitleLabel);
            this.mainSplitContainer.Panel1.Controls.Add(this.totalTitleLabel);
            this.mainSplitContainer.Panel1.Controls.Add(this.totalCountLable);
            this.mainSplitContainer.Panel1.Controls.Add(this.currentCountLable);
            this.mainSplitContainer.Panel1.Controls.Add(this.errorLabel);
            this.mainSplitContainer.Panel2.Controls.Add(this.cancelButton);
            this.mainSplitContainer.Panel2.Controls.Add(this.reminderLable);

            // cancelButton
            this.cancelButton.Location = new System.Drawing.Point(415, 22);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(76, 24);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = TextResource.ButtonCancelText;
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);

            this.progressBar.Location = new System.Drawing.Point(0, 75);
            this.progressBar.Size = new System.Drawing.Size(497, 5);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.Name = "progressBar";
            this.progressBar.MarqueeAnimationSpeed = 30;

            // titleLabel
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(3, 9);
            this.titleLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(428, 20);
            this.titleLabel.TabIndex = 2;
            this.titleLabel.Text = TextResource.StatusFormCaptionLabeInitText;

            // currentTitleLabel
            this.currentTitleLabel.AutoSize = true;
            this.currentTitleLabel.Location = new System.Drawing.Point(3, 48);
            this.currentTitleLabel.Margin = new System.Windows.Forms.Padding(3);
            this.currentTitleLabel.Name = "currentTitleLabel";
            this.currentTitleLabel.Size = new System.Drawing.Size(70, 13);
            this.currentTitleLabel.TabIndex = 3;
            this.currentTitleLabel.Text = string.Empty;

            // totalTitleLabel
            this.totalTitleLabel.AutoSize = true;
            this.totalTitleLabel.Location = new System.Drawing.Point(3, 32);
            this.totalTitleLabel.Margin = new System.Windows.Forms.Padding(3);
            this.totalTitleLabel.Name = "totalTitleLabel";
            this.totalTitleLabel.Size = new System.Drawing.Size(60, 13);
            this.totalTitleLabel.TabIndex = 3;
            this.totalTitleLabel.Text = string.Empty;

            // reminderLable
            this.reminderLable.AutoSize = true;
            this.reminderLable.Location = new System.Drawing.Point(3, 3);
            this.reminderLable.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.reminderLable.Name = "reminderLabel";
            this.reminderLable.Size = new System.Drawing.Size(279, 13);
            this.reminderLable.TabIndex = 4;
            this.reminderLable.Text = TextResource.ReminderLabelText;

            // totalCountLable
            this.totalCountLable.AutoSize = true;
            this.totalCountLable.Location = new System.Drawing.Point(110, 32);
            this.totalCountLable.Name = "totalCountLabel";
            this.totalCountLable.Size = new System.Drawing.Size(13, 13);
            this.totalCountLable.TabIndex = 5;
            this.totalCountLable.Text = string.Empty;

            this.currentCountLable.AutoSize = true;
            this.currentCountLable.Location = new System.Drawing.Point(110, 48);
            this.currentCountLable.Name = "currentCountLable";
            this.currentCountLable.Size = new System.Drawing.Size(13, 13);
            this.currentCountLable.TabIndex = 5;
            this.currentCountLable.Text = string.Empty;

            // errorLabel
            this.errorLabel.Text = string.Empty;
            this.errorLabel.Multiline = true;
            this.errorLabel.ReadOnly = true;
            this.errorLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.errorLabel.BackColor = System.Drawing.SystemColors.Window;
            this.errorLabel.Location = new System.Drawing.Point(6, 32);
            this.errorLabel.Size = new System.Drawing.Size(490, 27);
            this.errorLabel.TabStop = false;

            // StatusForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 137);
            this.Controls.Add(this.mainSplitContainer);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.CancelButton = cancelButton;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatusForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;

            this.Text = TextResource.MessageTitle;

            this.ResumeLayout(false);
            this.PerformLayout();

            this.Load += new System.EventHandler(this.StatusForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StatusForm_FormClosed);
        }

        #endregion

        /// <summary>
        /// Matches the signature of UpdateStatusInProcessingStatusChanged so that Invoke can call
        /// it with the event arguments.
        /// </summary>
        private delegate void UpdateStatusInProcessingStatusChangedHandle(ProcessingEventArgs e);
    }
}
