/*
 * Collects a view name and SQL text, checks that both are non-blank, and runs the request in a
 * modal progress dialog that works on a background thread. The OK handler builds a
 * ViewRequestEventArgs and hands it to the nested dialog, which starts a worker thread when it
 * loads. The worker moves a shared state number from running to finished or failed, and each
 * change reaches the controls through Invoke. The single action button means close, cancel or
 * finish depending on that state. The outer form closes with OK only when the dialog returns OK
 * and the request reports it was accepted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
namespace QueryEngine;
internal class DefineViewForm : Form
{
	/// <summary>
	/// State codes used by UpdateState and ActionButton_Click: 0 idle, 1 running, 2 aborting, 3
	/// finished, 4 failed.
	/// </summary>
	private sealed class ExecutionProgressForm : Form
	{
		private delegate void SetErrorDelegate(string p0);

		private delegate void SetTextDelegate(string p0);

		private delegate void SetButtonDelegate(bool p0, string p1);

		/// <summary>
		/// Reading the outer class's statics here forces the outer resource lookups to run before
		/// these copies are taken.
		/// </summary>
		private static string waitingText = DefineViewForm.waitingText;

		private static string finishedText = DefineViewForm.finishedText;

		private static string abortingText = DefineViewForm.abortingText;

		private static string idleText = DefineViewForm.idleText;

		private static string unknownErrorText = DefineViewForm.unknownErrorText;

		private int state;

		private SplitContainer splitContainer;

		private Label messageLabel;

		private Button actionButton;

		private Thread workerThread;

		private ViewRequestEventArgs request;

		private string errorMessage;

		private EventHandler<ViewRequestEventArgs> executeHandler;

		/// <summary>
		/// Passed as the sender to the execute handler, and held by AbortExecution while it sets
		/// state 2 and stops the worker.
		/// </summary>
		private object syncRoot = new object();

		public ExecutionProgressForm()
		{
			InitializeComponent();
			errorMessage = null;
			state = 0;
			actionButton.Tag = null;
			actionButton.Click += ActionButton_Click;
		}

		public DialogResult RunDialog(ViewRequestEventArgs viewRequest)
		{
			// The request must be stored before ShowDialog, because OnLoad starts the worker with
			// this field.
			request = viewRequest;
			return ShowDialog();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			StartWorker();
		}

		private void StartWorker()
		{
			workerThread = new Thread(Execute);
			workerThread.Start(request);
		}

		private void AbortExecution()
		{
			bool lockTaken = false;
			try
			{
				// The worker does not take this lock, as it waits in Invoke for this UI thread.
				Monitor.Enter(syncRoot, ref lockTaken);
				try
				{
					// Set before the worker is stopped, so UpdateState shows the aborting text
					// with a disabled button.
					state = 2;
					if (workerThread != null)
					{
						workerThread.Abort();
						UpdateState();
					}
				}
				catch
				{
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			// Runs after the lock is released. It sets state 0 and closes with DialogResult.Abort,
			// which OkButton_Click treats as not OK.
			ResetAndClose();
		}

		private void SetRunning()
		{
			errorMessage = null;
			state = 1;
			UpdateState();
		}

		private void SetFinished()
		{
			workerThread = null;
			state = 3;
			UpdateState();
		}

		private void SetFailed()
		{
			workerThread = null;
			state = 4;
			UpdateState();
		}

		private void ResetAndClose()
		{
			workerThread = null;
			state = 0;
			UpdateState();
			DialogResult = DialogResult.Abort;
			Close();
		}

		/// <summary>
		/// Worker-thread body. It takes no lock, so a long call does not block Cancel, which needs
		/// the lock to abort.
		/// </summary>
		private void Execute(object argument)
		{
			ViewRequestEventArgs viewRequest = argument as ViewRequestEventArgs;
			SetRunning();
			if (executeHandler != null)
			{
				executeHandler(syncRoot, viewRequest);
			}
			// Accepted picks the end state: 3 shows the finished text, and 4 shows errorMessage
			// through SetError.
			if (viewRequest.Accepted())
			{
				SetFinished();
			}
			else
			{
				// Stored before SetFailed because UpdateState reads it for state 4. An empty
				// message becomes the unknown-error text in SetError.
				errorMessage = viewRequest.ErrorMessage();
				SetFailed();
			}
		}

		private void ActionButton_Click(object sender, EventArgs e)
		{
			// State 2 has no case, and the button is disabled then. The designer gives the button
			// DialogResult.Cancel, but the values set here are what the form returns.
			switch (state)
			{
			case 0:
				DialogResult = DialogResult.Ignore;
				Close();
				break;
			case 1:
				AbortExecution();
				break;
			case 3:
			case 4:
				DialogResult = DialogResult.OK;
				Close();
				break;
			}
		}

		private void SetText(string text)
		{
			messageLabel.Text = text;
		}

		private void SetButton(bool enabled, string text)
		{
			actionButton.Enabled = enabled;
			actionButton.Text = text;
		}

		private void SetError(string error)
		{
			string text = (string.IsNullOrEmpty(error) ? unknownErrorText : error);
			messageLabel.Text = $"Error: {text}";
			// Grows the dialog when the wrapped text needs more room. With a preferred height of
			// 60 and a label height of 37, num is 60 - 37 + 10 = 33, so the form and split
			// container each grow by 33 and the label becomes 60 tall. A preferred height of 20
			// gives -7, and nothing changes.
			int height = messageLabel.GetPreferredSize(new Size(messageLabel.Width, 0)).Height;
			int num = height - messageLabel.Height + 10;
			if (num > 0)
			{
				base.Height += num;
				splitContainer.Height += num;
				messageLabel.Height = height;
			}
		}

		private void UpdateState()
		{
			// Called from the worker and from the UI thread. Invoke runs each setter on the UI
			// thread and waits, so the worker never touches the label or button directly.
			switch (state)
			{
			case 0:
				Invoke(new SetTextDelegate(SetText), idleText);
				Invoke(new SetButtonDelegate(SetButton), true, "&Finish");
				break;
			case 1:
				Invoke(new SetTextDelegate(SetText), waitingText);
				Invoke(new SetButtonDelegate(SetButton), true, "&Cancel");
				break;
			case 2:
				Invoke(new SetTextDelegate(SetText), abortingText);
				Invoke(new SetButtonDelegate(SetButton), false, "&Finish");
				break;
			case 3:
				Invoke(new SetTextDelegate(SetText), finishedText);
				Invoke(new SetButtonDelegate(SetButton), true, "&Finish");
				break;
			case 4:
				Invoke(new SetErrorDelegate(SetError), errorMessage);
				Invoke(new SetButtonDelegate(SetButton), true, "&Close");
				break;
			}
		}

		private void InitializeComponent()
		{
			splitContainer = new SplitContainer();
			messageLabel = new Label();
			actionButton = new Button();
			splitContainer.Panel1.SuspendLayout();
			splitContainer.Panel2.SuspendLayout();
			splitContainer.SuspendLayout();
			SuspendLayout();
			splitContainer.FixedPanel = FixedPanel.Panel2;
			splitContainer.IsSplitterFixed = true;
			splitContainer.Location = new Point(0, 0);
			splitContainer.Name = "splitContainer";
			splitContainer.Orientation = Orientation.Horizontal;
			splitContainer.Panel1.BackColor = SystemColors.Window;
			splitContainer.Panel1.Controls.Add(messageLabel);
			splitContainer.Panel2.Controls.Add(actionButton);
			splitContainer.Size = new Size(390, 116);
			splitContainer.SplitterDistance = 64;
			splitContainer.SplitterWidth = 1;
			splitContainer.TabIndex = 0;
			messageLabel.AutoSize = false;
			messageLabel.Location = new Point(10, 20);
			messageLabel.Name = "messageLabel";
			messageLabel.Size = new Size(380, 37);
			messageLabel.TabIndex = 0;
			messageLabel.Text = "";
			actionButton.DialogResult = DialogResult.Cancel;
			actionButton.Location = new Point(294, 11);
			actionButton.Name = "actionButton";
			actionButton.Size = new Size(88, 26);
			actionButton.TabIndex = 2;
			actionButton.Text = "Cancel";
			actionButton.UseVisualStyleBackColor = true;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(390, 116);
			Controls.Add(splitContainer);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ExecutionProgressForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = DefineViewForm.infoTitleText;
			splitContainer.Panel1.ResumeLayout(false);
			splitContainer.Panel1.PerformLayout();
			splitContainer.Panel2.ResumeLayout(false);
			splitContainer.ResumeLayout(false);
			ResumeLayout(false);
		}
	}

	private IContainer components = null;

	private Label nameLabel;

	private TextBox nameTextBox;

	private Label sqlLabel;

	private TextBox sqlTextBox;

	private Button okButton;

	private Button cancelButton;

	private ExecutionProgressForm progressForm;

	private static ResourceManager resourceManager;

	/// <summary>
	/// The key fields must stay above the text fields, because static initializers run in textual
	/// order and a text field placed first would look up a null key.
	/// </summary>
	private static string labelNameKey = "LABEL_NAME.Text";

	private static string labelSqlTextKey = "LABEL_SQL_TEXT.Text";

	private static string infoTitleKey = "INFO_TITLE.Text";

	private static string okButtonKey = "BTN_OK.Text";

	private static string cancelButtonKey = "BTN_CANCEL.Text";

	private static string errorTitleKey = "ERR_TITLE.Text";

	private static string parameterRequiredKey = "ERR_PARAMETER_REQUIRED.Text";

	private static string waitingKey = "INFO_WAITING.Text";

	private static string finishedKey = "INFO_FINISHED.Text";

	private static string abortingKey = "INFO_ABORTING.Text";

	private static string unknownErrorKey = "INFO_UNKNOWN_ERROR.Text";

	private static string labelNameText = GetResourceManager().GetString(labelNameKey);

	private static string labelSqlText = GetResourceManager().GetString(labelSqlTextKey);

	private static string infoTitleText = GetResourceManager().GetString(infoTitleKey);

	private static string okText = GetResourceManager().GetString(okButtonKey);

	private static string cancelText = GetResourceManager().GetString(cancelButtonKey);

	private static string errorTitleText = GetResourceManager().GetString(errorTitleKey);

	private static string parameterRequiredText = GetResourceManager().GetString(parameterRequiredKey);

	private static string waitingText = GetResourceManager().GetString(waitingKey);

	private static string finishedText = GetResourceManager().GetString(finishedKey);

	private static string abortingText = GetResourceManager().GetString(abortingKey);

	private static string idleText = waitingText;

	private static string unknownErrorText = GetResourceManager().GetString(unknownErrorKey);

	public DefineViewForm()
	{
		InitializeComponent();
		progressForm = new ExecutionProgressForm();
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
		nameLabel = new Label();
		nameTextBox = new TextBox();
		sqlLabel = new Label();
		sqlTextBox = new TextBox();
		okButton = new Button();
		cancelButton = new Button();
		SuspendLayout();
		nameLabel.AutoSize = true;
		nameLabel.Location = new Point(8, 10);
		nameLabel.Name = "nameLabel";
		nameLabel.Size = new Size(38, 13);
		nameLabel.TabIndex = 0;
		nameLabel.Text = labelNameText;
		nameTextBox.AcceptsReturn = true;
		nameTextBox.AcceptsTab = true;
		nameTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
		nameTextBox.Location = new Point(70, 7);
		nameTextBox.Name = "nameTextBox";
		nameTextBox.Size = new Size(364, 20);
		nameTextBox.TabIndex = 1;
		sqlLabel.AutoSize = true;
		sqlLabel.Location = new Point(8, 33);
		sqlLabel.Name = "sqlLabel";
		sqlLabel.Size = new Size(55, 13);
		sqlLabel.TabIndex = 2;
		sqlLabel.Text = labelSqlText;
		sqlTextBox.AcceptsReturn = true;
		sqlTextBox.AcceptsTab = true;
		sqlTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
		sqlTextBox.Location = new Point(69, 33);
		sqlTextBox.Multiline = true;
		sqlTextBox.Name = "sqlTextBox";
		sqlTextBox.ScrollBars = ScrollBars.Vertical;
		sqlTextBox.Size = new Size(365, 194);
		sqlTextBox.TabIndex = 3;
		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.Location = new Point(278, 231);
		okButton.Name = "okButton";
		okButton.Size = new Size(75, 23);
		okButton.TabIndex = 4;
		okButton.Text = okText;
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += OkButton_Click;
		cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(359, 231);
		cancelButton.Name = "cancelButton";
		cancelButton.Size = new Size(75, 23);
		cancelButton.TabIndex = 5;
		cancelButton.Text = cancelText;
		cancelButton.UseVisualStyleBackColor = true;
		AcceptButton = okButton;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = cancelButton;
		ClientSize = new Size(446, 266);
		Controls.Add(cancelButton);
		Controls.Add(okButton);
		Controls.Add(sqlTextBox);
		Controls.Add(sqlLabel);
		Controls.Add(nameTextBox);
		Controls.Add(nameLabel);
		MaximizeBox = false;
		MinimizeBox = false;
		MinimumSize = new Size(252, 153);
		Name = "DefineViewForm";
		ShowIcon = false;
		SizeGripStyle = SizeGripStyle.Show;
		StartPosition = FormStartPosition.CenterParent;
		Text = infoTitleText;
		ResumeLayout(false);
		PerformLayout();
	}

	/// <summary>
	/// Both fields are checked before returning, so one click turns every empty field's label red
	/// and restores the normal colour of filled ones. Whitespace-only text counts as empty, yet the
	/// untrimmed text goes into the request.
	/// </summary>
	private void OkButton_Click(object sender, EventArgs e)
	{
		bool num = false;
		if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
		{
			num = true;
			if (nameLabel != null)
			{
				nameLabel.ForeColor = Color.Red;
			}
		}
		else
		{
			nameLabel.ForeColor = SystemColors.ControlText;
		}
		if (string.IsNullOrEmpty(sqlTextBox.Text.Trim()))
		{
			num = true;
			if (sqlLabel != null)
			{
				sqlLabel.ForeColor = Color.Red;
			}
		}
		else
		{
			sqlLabel.ForeColor = SystemColors.ControlText;
		}
		if (num)
		{
			ShowError(parameterRequiredText);
			return;
		}
		ViewRequestEventArgs viewRequest = new ViewRequestEventArgs(nameTextBox.Text, sqlTextBox.Text);
		try
		{
			Cursor.Current = Cursors.WaitCursor;
			// Both checks are needed, since the failed state 4 also closes the dialog with OK.
			if (progressForm.RunDialog(viewRequest) == DialogResult.OK && viewRequest.Accepted())
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
	}

	/// <summary>
	/// Creates the manager on first call and caches it. The static text fields call this during
	/// type initialization.
	/// </summary>
	internal static ResourceManager GetResourceManager()
	{
		ResourceManager result;
		if (resourceManager != null)
		{
			result = resourceManager;
		}
		else
		{
			resourceManager = new ResourceManager("DefineNewViewForm", typeof(DefineViewForm).Assembly);
			result = resourceManager;
		}
		return result;
	}

	private void ShowError(string message)
	{
		MessageBox.Show(this, message, errorTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}
}
