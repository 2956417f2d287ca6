/*
 * Collects a view name and SQL text, checks that both are non-blank, and hands them as a
 * ViewRequestEventArgs to a modal progress dialog. That dialog starts a worker thread when it
 * loads. The worker raises the handlers registered through AddCompleted, then reads IsHandled and
 * Result to choose a finished or error display. An integer state shared by the worker and the UI
 * thread decides the message, the button text and what a button click does. All control updates
 * are marshalled to the UI thread with Invoke. The outer form closes with OK only when the
 * progress dialog returns OK and the request was marked handled.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace DataProvider
{
    /// <summary>
    /// Represents a dialog that can be used to create a new view.
    /// </summary>
    internal class DefineViewForm
        : Form
    {
        #region MEMBERS (NON-INHERITED)

        // FIELDS (STATIC PRIVATE)

        private static string LabelNameKey = "LABEL_NAME.Text";
        private static string LabelSqlTextKey = "LABEL_SQL_TEXT.Text";
        private static string InfoTitleKey = "INFO_TITLE.Text";
        private static string OkButtonKey = "BTN_OK.Text";
        private static string CancelButtonKey = "BTN_CANCEL.Text";
        private static string ErrorTitleKey = "ERR_TITLE.Text";
        private static string ParameterRequiredKey = "ERR_PARAMETER_REQUIRED.Text";
        private static string InfoWaitingKey = "INFO_WAITING.Text";
        private static string InfoFinishedKey = "INFO_FINISHED.Text";
        private static string InfoAbortingKey = "INFO_ABORTING.Text";
        private static string UnknownErrorKey = "INFO_UNKNOWN_ERROR.Text";

        // FIELDS

        private static string nameLabelText = GetResources().GetString(LabelNameKey);
        /// <summary>
        /// Static initializers run in textual order, so the key fields above already hold their
        /// strings when these GetString calls run; moving a key field below its use would pass null
        /// to GetString.
        /// </summary>
        private static string sqlTextLabelText = GetResources().GetString(LabelSqlTextKey);
        private static string titleText = GetResources().GetString(InfoTitleKey);
        private static string okText = GetResources().GetString(OkButtonKey);
        private static string cancelText = GetResources().GetString(CancelButtonKey);
        private static string errorTitleText = GetResources().GetString(ErrorTitleKey);
        private static string parameterRequiredText = GetResources().GetString(ParameterRequiredKey);
        private static string waitingText = GetResources().GetString(InfoWaitingKey);
        private static string finishedText = GetResources().GetString(InfoFinishedKey);
        private static string abortingText = GetResources().GetString(InfoAbortingKey);
        /// <summary>
        /// Reuses the waiting text already loaded on the line above, so the idle message in the
        /// progress dialog reads the same as the waiting message.
        /// </summary>
        private static string progressText = waitingText;
        private static string unknownErrorText = GetResources().GetString(UnknownErrorKey);

        /// <summary>
        /// Represents a dialog that shows the progress of a view request.
        /// </summary>
        private sealed class ProgressForm : Form
        {
            /// <summary>
            /// These copies are taken when ProgressForm's static fields first initialize, reading
            /// the outer class's already loaded texts.
            /// </summary>
            private static string WaitingMessage = DefineViewForm.waitingText;
            private static string FinishedMessage = DefineViewForm.finishedText;
            private static string AbortingMessage = DefineViewForm.abortingText;
            private static string IdleMessage = DefineViewForm.progressText;
            private static string UnknownErrorMessage = DefineViewForm.unknownErrorText;

            /// <summary>
            /// 0 means aborted or idle, 1 waiting, 2 aborting, 3 finished and 4 error; the worker
            /// and the UI thread both write it, and SyncState and OnActionButtonClick read it.
            /// </summary>
            private int state;
            private SplitContainer splitContainer;
            private System.Windows.Forms.Label messageLabel;
            private System.Windows.Forms.Button actionButton;

            // MANAGED THREAD STATE
            private Thread workerThread;
            /// <summary>
            /// Set by Run before ShowDialog so that OnLoad can pass it to the worker thread.
            /// </summary>
            private ViewRequestEventArgs request;
            /// <summary>
            /// Written by the worker from the request's Result just before ShowError, and read by
            /// SyncState in state 4.
            /// </summary>
            private string errorText;

            // FIELDS

            private EventHandler<ViewRequestEventArgs> completed;
            /// <summary>
            /// Guards the abort on the UI thread; the worker does not take it. It is also passed as the
            /// sender to the completed handlers.
            /// </summary>
            private object syncRoot = new object();

            // CONSTRUCTORS

            /// <summary>
            /// Initializes a new instance of form.
            /// </summary>
            public ProgressForm()
            {
                // Initialize any necessary components.
                InitializeComponent();
                // Initialize local state.
                errorText = null;

                // Initialize the state.
                state = 0;

                // Clear the button tag.
                actionButton.Tag = null;

                // Attach the button handler.
                actionButton.Click += new EventHandler(OnActionButtonClick);
            }

            /// <summary>
            /// Adds a handler that processes the request.
            /// </summary>
            public void AddCompleted(EventHandler<ViewRequestEventArgs> handler)
            {
                // Handlers run on the worker thread, not the UI thread, and receive syncRoot as
                // the sender rather than this form.
                completed += handler;
            }
            /// <summary>
            /// Removes a handler that processes the request.
            /// </summary>
            public void RemoveCompleted(EventHandler<ViewRequestEventArgs> handler)
            {
                completed -= handler;
            }

            /// <summary>
            /// DefineViewForm calls this on the same instance for every OK click; the return is OK
            /// after a finished or error click, Abort after a cancel while waiting, or Ignore from
            /// state 0.
            /// </summary>
            public DialogResult Run(ViewRequestEventArgs request)
            {
                // Initialize the state.
                this.request = request;

                return ShowDialog();
            }
            // PROTECTED MEMBERS

            /// <summary>
            /// Occurs when [load].
            /// </summary>
            /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                // Starting here rather than in Run means the window handle exists before the
                // worker's first Invoke call, which needs a handle to marshal to.
                StartWorker();
            }

            // METHODS (PRIVATE)

            /// <summary>
            /// Starts the request.
            /// </summary>
            private void StartWorker()
            {
                // Start the thread with the request.

                workerThread = new Thread(new ParameterizedThreadStart(ProcessRequest));
                // The request travels as an object and is cast back with 'as' in ProcessRequest.
                workerThread.Start(request);
            }
            /// <summary>
            /// Aborts the request.
            /// </summary>
            private void AbortRequest()
            {
                // Only this method takes the lock; the Abort call and the Aborting display run
                // inside it, and any exception from them is swallowed by the empty catch.
                lock (syncRoot)
                {
                    try
                    {
                        // Set the new state.
                        state = 2;
                        // Abort the running request.
                        if (workerThread != null)
                        {
                            workerThread.Abort();
                            // Called on the UI thread here, so Invoke runs the updates directly
                            // and the button shows disabled while the abort is in progress.
                            SyncState();
                        }
                    }
                    catch { }
                }
                // Runs after the lock whether or not the abort succeeded; because this is reached
                // from the button click, the Abort result it sets replaces the Cancel result that
                // the button assigns.
                CloseAborted();
            }
            /// <summary>
            /// Switches to the waiting state.
            /// </summary>
            private void BeginRequest()
            {
                // Clears any message left by a previous run of this reused dialog.
                errorText = null;

                // Switch to the waiting state.
                state = 1;
                // Invoked from the worker, so each update is queued to the UI thread and the
                // worker blocks until it has run.
                SyncState();
            }
            /// <summary>
            /// Displays the finished state.
            /// </summary>
            private void ShowFinished()
            {
                // Free the worker thread.
                workerThread = null;

                // Switch to the finished state.
                state = 3;
                SyncState();
            }
            /// <summary>
            /// Displays the error state.
            /// </summary>
            private void ShowError()
            {
                // Free the worker thread.
                workerThread = null;

                // Switch to the error state.
                state = 4;
                SyncState();
            }
            /// <summary>
            /// Closes the dialog with the aborted state.
            /// </summary>
            private void CloseAborted()
            {
                // Free the worker thread.
                workerThread = null;

                // Close the dialog.
                state = 0;
                SyncState();
                DialogResult = System.Windows.Forms.DialogResult.Abort;
                Close();
            }
            /// <summary>
            /// Raises the request handlers on the worker thread.
            /// </summary>
            private void ProcessRequest(object value)
            {
                // Runs first so the dialog shows the waiting text and the Cancel button before any
                // handler starts work.
                BeginRequest();
                // Raise the event.
                ViewRequestEventArgs e = value as ViewRequestEventArgs;
                // With no handlers the request stays unhandled, so the error path runs with an
                // empty Result; for example Result() returns "" and SetErrorText substitutes the
                // unknown-error text.
                if (completed != null)
                {
                    completed.Invoke(syncRoot, e);
                }
                {
                    // Check to see if it was handled.
                    if (e.IsHandled())
                    {
                        // A handler has to call SetHandled(true) for this branch; otherwise the
                        // text from SetResult is shown as the error.
                        ShowFinished();
                    }
                    else
                    {
                        errorText = e.Result();
                        ShowError();
                    }
                }
            }
            /// <summary>
            /// Handles a click on the action button depending on the state.
            /// </summary>
            private void OnActionButtonClick(object sender, EventArgs e)
            {
                // The same button cancels, finishes or closes depending on state, so its meaning
                // is decided here at click time.
                switch (state)
                {
                    // Covers a click that arrives while state is 0 but the form is still open; it
                    // closes the dialog with Ignore.
                    case 0:     // Aborted, but the form hasn't been closed yet ...
                        DialogResult = System.Windows.Forms.DialogResult.Ignore;
                        Close();
                        break;
                    case 1:     // Waiting.
                        // Only the waiting state can abort the worker.
                        AbortRequest();
                        break;
                    // The button is disabled in this state by SyncState, so clicks normally do not
                    // arrive here.
                    case 2:     // Aborting ...
                        // Do nothing.
                        break;
                    // Finished and error both return OK; the caller tells them apart with
                    // IsHandled.
                    case 3:
                    case 4:     // Request has completed.
                        // Set the correct result.
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                        Close();
                        break;
                }
            }
            /// <summary>
            /// Sets the message text to the specified string.
            /// </summary>
            /// <param name="text">The text.</param>
            private void SetMessageText(string text)
            {
                this.messageLabel.Text = text;
            }
            /// <summary>
            /// Sets the state and the text of the action button.
            /// </summary>
            /// <param name="enabled">if set to <c>true</c> the button is enabled.</param>
            /// <param name="text">The text.</param>
            private void SetButtonState(bool enabled, string text)
            {
                actionButton.Enabled = enabled;
                actionButton.Text = text;
            }
            /// <summary>
            /// Sets the error text to the specified string.
            /// </summary>
            /// <param name="text">The text.</param>
            private void SetErrorText(string text)
            {
                // A null or empty message falls back to the unknown-error text loaded from
                // resources.
                string message = string.IsNullOrEmpty(text) ? UnknownErrorMessage : text;

                this.messageLabel.Text = string.Format("Error: {0}", message);

                // Passing a height of 0 with the label's current width asks for the height the
                // wrapped text needs.
                int height = this.messageLabel.GetPreferredSize(new Size(this.messageLabel.Width, 0)).Height;
                // For example, with a 37-pixel label and text that needs 65, the difference is 65
                // − 37 + 10 = 38; with text that needs 20, it is −7 and nothing changes.
                int difference = height - this.messageLabel.Height + 10;

                // Make sure the difference is not negative ...
                if (difference > 0)
                {
                    // The form and the split container grow by the same amount so the button panel
                    // keeps its size; these sizes are never reset, so later errors on the same
                    // instance measure against the enlarged label.
                    this.Height += difference;
                    splitContainer.Height += difference;
                    this.messageLabel.Height = height;
                }
            }
            /// <summary>
            /// Updates the controls based on the current state.
            /// </summary>
            private void SyncState()
            {
                // Every update goes through Invoke, so this works from the worker and from the UI
                // thread; each call blocks until the UI thread has run it.
                switch (this.state)
                {
                    case 0:     // Aborted ...
                        // The idle message is the waiting text, so an aborted dialog still shows
                        // that text until it closes.
                        this.Invoke(new MessageTextSetter(SetMessageText), IdleMessage);
                        this.Invoke(new ButtonStateUpdater(SetButtonState), true, "&Finish");
                        break;
                    case 1:     // Waiting ...
                        this.Invoke(new MessageTextSetter(SetMessageText), WaitingMessage);
                        this.Invoke(new ButtonStateUpdater(SetButtonState), true, "&Cancel");
                        break;
                    case 2:     // Aborting ...
                        this.Invoke(new MessageTextSetter(SetMessageText), AbortingMessage);
                        // The button is disabled so that clicks cannot reach OnActionButtonClick
                        // while aborting.
                        this.Invoke(new ButtonStateUpdater(SetButtonState), false, "&Finish");
                        break;
                    case 3:     // Finished ...
                        this.Invoke(new MessageTextSetter(SetMessageText), FinishedMessage);
                        this.Invoke(new ButtonStateUpdater(SetButtonState), true, "&Finish");
                        break;
                    case 4:     // Error ...
                        // errorText is read at the moment of this call, after the worker has
                        // stored the request's result.
                        this.Invoke(new ErrorTextSetter(SetErrorText), errorText);
                        this.Invoke(new ButtonStateUpdater(SetButtonState), true, "&Close");
                        break;
                }
            }
            /// <summary>
            /// Initializes the components.
            /// </summary>
            private void InitializeComponent()
            {
                this.splitContainer = new System.Windows.Forms.SplitContainer();
                this.messageLabel = new System.Windows.Forms.Label();
                this.actionButton = new System.Windows.Forms.Button();
                this.splitContainer.Panel1.SuspendLayout();
                this.splitContainer.Panel2.SuspendLayout();
                this.splitContainer.SuspendLayout();
                this.SuspendLayout();
                // 
                // splitContainer
                // 
                this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
                this.splitContainer.IsSplitterFixed = true;
                this.splitContainer.Location = new System.Drawing.Point(0, 0);
                this.splitContainer.Name = "o";
                this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
                // 
                // splitContainer.Panel1
                // 
                this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.Window;
                this.splitContainer.Panel1.Controls.Add(this.messageLabel);
                // 
                // splitContainer.Panel2
                // 
                this.splitContainer.Panel2.Controls.Add(this.actionButton);
                this.splitContainer.Size = new System.Drawing.Size(390, 116);
                this.splitContainer.SplitterDistance = 64;
                this.splitContainer.SplitterWidth = 1;
                this.splitContainer.TabIndex = 0;
                // 
                // messageLabel
                // 
                this.messageLabel.AutoSize = false;
                this.messageLabel.Location = new System.Drawing.Point(10, 20);
                this.messageLabel.Name = "k";
                this.messageLabel.Size = new System.Drawing.Size(380, 37);
                this.messageLabel.TabIndex = 0;
                this.messageLabel.Text = "";
                // 
                // actionButton
                // 
                this.actionButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.actionButton.Location = new System.Drawing.Point(294, 11);
                this.actionButton.Name = "E";
                this.actionButton.Size = new System.Drawing.Size(88, 26);
                this.actionButton.TabIndex = 2;
                this.actionButton.Text = "Cancel";
                this.actionButton.UseVisualStyleBackColor = true;
                // 
                // ProgressForm
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.ClientSize = new System.Drawing.Size(390, 116);
                this.Controls.Add(this.splitContainer);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "rC";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.Text = DefineViewForm.titleText;
                this.splitContainer.Panel1.ResumeLayout(false);
                this.splitContainer.Panel1.PerformLayout();
                this.splitContainer.Panel2.ResumeLayout(false);
                this.splitContainer.ResumeLayout(false);
                this.ResumeLayout(false);
            }

            #region MEMBERS

            // NESTED TYPES

            /// <summary>
            /// Sets the message text.
            /// </summary>
            private delegate void MessageTextSetter(string text);
            /// <summary>
            /// Sets the error text.
            /// </summary>
            private delegate void ErrorTextSetter(string text);
            /// <summary>
            /// Sets the state and the text of the action button.
            /// </summary>
            private delegate void ButtonStateUpdater(bool enabled, string text);

            #endregion
        }
        /// <summary>
        /// Adds a handler that processes the view request.
        /// </summary>
        public void AddCompleted(EventHandler<ViewRequestEventArgs> handler)
        {
            // progressForm is created in the constructor, so handlers can be added any time after
            // construction, and they apply to every later OK click.
            this.progressForm.AddCompleted(handler);
        }
        /// <summary>
        /// Removes a handler that processes the view request.
        /// </summary>
        public void RemoveCompleted(EventHandler<ViewRequestEventArgs> handler)
        {
            this.progressForm.RemoveCompleted(handler);
        }

        // FIELDS

        private IContainer components = null;

        // CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of form.
        /// </summary>
        public DefineViewForm()
        {
            // Initialize any necessary components.
            InitializeComponent();
            // Create the progress dialog.
            this.progressForm = new ProgressForm();
        }
        // PROTECTED METHODS

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The standard dispose pattern; nothing in this class assigns components, so it is
            // still null here and base.Dispose is what releases the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        // METHODS (PRIVATE)

        private void InitializeComponent()
        {
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.sqlTextLabel = new System.Windows.Forms.Label();
            this.sqlTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(8, 10);
            this.nameLabel.Name = "S";
            this.nameLabel.Size = new System.Drawing.Size(38, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = DefineViewForm.nameLabelText;
            // 
            // nameTextBox
            // 
            this.nameTextBox.AcceptsReturn = true;
            this.nameTextBox.AcceptsTab = true;
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.Location = new System.Drawing.Point(70, 7);
            this.nameTextBox.Name = "z";
            this.nameTextBox.Size = new System.Drawing.Size(364, 20);
            this.nameTextBox.TabIndex = 1;
            // 
            // sqlTextLabel
            // 
            this.sqlTextLabel.AutoSize = true;
            this.sqlTextLabel.Location = new System.Drawing.Point(8, 33);
            this.sqlTextLabel.Name = "tP";
            this.sqlTextLabel.Size = new System.Drawing.Size(55, 13);
            this.sqlTextLabel.TabIndex = 2;
            this.sqlTextLabel.Text = DefineViewForm.sqlTextLabelText;
            // 
            // sqlTextBox
            // 
            this.sqlTextBox.AcceptsReturn = true;
            this.sqlTextBox.AcceptsTab = true;
            this.sqlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.sqlTextBox.Location = new System.Drawing.Point(69, 33);
            this.sqlTextBox.Multiline = true;
            this.sqlTextBox.Name = "tt";
            this.sqlTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.sqlTextBox.Size = new System.Drawing.Size(365, 194);
            this.sqlTextBox.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(278, 231);
            this.okButton.Name = "tU";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = DefineViewForm.okText;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(359, 231);
            this.cancelButton.Name = "tr";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = DefineViewForm.cancelText;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // DefineViewForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(446, 266);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.sqlTextBox);
            this.Controls.Add(this.sqlTextLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.nameLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(252, 153);
            this.Name = "Ve";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = DefineViewForm.titleText;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Validates the input and runs the view request.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // Both fields are checked before returning, so both labels can be highlighted red in
            // one pass, and a field that is now filled has its highlight cleared.
            bool missingValues = false;

            // Trimming applies only to this check; text made only of spaces counts as missing, but
            // the untrimmed text is what goes into the request.
            if (!string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                // Clear the possible highlight ...
                nameLabel.ForeColor = SystemColors.ControlText;
            }
            else
            {
                // Set the flag ...
                missingValues = true;
                // Highlight the label ...
                if (nameLabel != null) nameLabel.ForeColor = Color.Red;
            }

            if (!string.IsNullOrEmpty(this.sqlTextBox.Text.Trim()))
            {
                // Clear the possible highlight ...
                sqlTextLabel.ForeColor = SystemColors.ControlText;
            }
            else
            {
                // Set the flag ...
                missingValues = true;
                // Highlight the label ...
                if (sqlTextLabel != null) sqlTextLabel.ForeColor = Color.Red;
            }

            // With a missing value the request is never built and the progress dialog is never
            // shown.
            if (missingValues)
            {
                ShowErrorMessage(parameterRequiredText);
                return;
            }

            // A new request is created for each click, so handled and result start as false and ""
            // every time.
            ViewRequestEventArgs request = new ViewRequestEventArgs(nameTextBox.Text, this.sqlTextBox.Text);
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Abort or Ignore from the progress dialog, or OK with an unhandled request,
                // leaves this form open with its input so the user can edit it and try again.
                if (this.progressForm.Run(request) == DialogResult.OK)
                {
                    if (request.IsHandled())
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
            }
            finally
            {
                // Runs even if the progress dialog throws, so the wait cursor is always reset.
                Cursor.Current = Cursors.Default;
            }
        }

        private static ResourceManager resources;
        /// <summary>
        /// Creates the manager on the first call and reuses it afterwards; the first call comes
        /// from the static initializers above.
        /// </summary>
        internal static ResourceManager GetResources()
        {
            ResourceManager result;
            if (resources == null)
                resources = new ResourceManager("DefineNewViewForm", typeof(DefineViewForm).Assembly);
            result = resources;
            return result;
        }
        private void ShowErrorMessage(string message)
        {
            // The message box is modal and owned by this form, and its title is the error text
            // loaded from resources.
            MessageBox.Show(this, message, errorTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        // FIELDS

        private Label nameLabel;
        private TextBox nameTextBox;
        private Label sqlTextLabel;
        private TextBox sqlTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// One progress dialog for the life of this form; each OK click runs it again through Run.
        /// </summary>
        private ProgressForm progressForm;

        #endregion
    }
}
