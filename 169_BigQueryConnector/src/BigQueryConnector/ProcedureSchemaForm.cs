/*
 * Lets the user pick one procedure, fill in its parameters in a property grid and run it behind a
 * modal progress window. Procedures arrive through AddProcedure before the form is shown. Load
 * fills the combo box, and each selection rebuilds the parameter collection from the procedure's
 * per-index accessor calls. Create checks required parameters, packs every value as a string keyed
 * by parameter name into an ExecutionRequest, and hands it to ProgressForm, whose worker thread
 * runs the ResultReady handlers and then sets its state from the request. The form closes with OK
 * only when the progress window ends with OK and request.v() returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BigQueryConnector
{
	internal partial class ProcedureSchemaForm : Form
	{
		// Localization
		private static ResourceManager resourceManager;

		internal static ResourceManager GetResourceManager()
		{
			// Created lazily on first use. The static text fields below call this during type
			// initialization, and since resourceManager has no initializer of its own, the
			// instance created there is kept.
			if (resourceManager == null)
			{
				string t = "DefineNewTableForm";
				Assembly ass = typeof(ProcedureSchemaForm).Assembly;
				resourceManager = new ResourceManager(t, ass);
			}
			return resourceManager;
		}

		private static string resForm_Text = "this.Text";
		private static string resLblSchemaType_Text = "lblSchemaType.Text";
		private static string resLblParameters_Text = "lblParameters.Text";
		private static string resBtnCreate_Text = "btnCreate.Text";
		private static string resBtnCancel_Text = "btnCancel.Text";
		private static string resINFO_SUCCESS_Text = "INFO_SUCCESS.Text";
		private static string resINFO_SUCCESS_SCHEMA_AT_Text = "INFO_SUCCESS_SCHEMA_AT.Text";
		private static string resINFO_WAITING_Text = "INFO_WAITING.Text";
		private static string resINFO_FINISHED_Text = "INFO_FINISHED.Text";
		private static string resINFO_ABORTING_Text = "INFO_ABORTING.Text";
		private static string resINFO_WAITING2_Text = "INFO_WAITING.Text";
		private static string resERR_PROC_REQUIRED_Text = "ERR_PROC_REQUIRED.Text";
		private static string resERR_PARAMETER_REQUIRED_Text = "ERR_PARAMETER_REQUIRED.Text";
		private static string resERR_UNKNOWN_Text = "ERR_UNKNOWN.Text";

		/// <summary>
		/// Static initializers run in textual order and read every text once per process, so
		/// changing the UI culture later does not change these strings.
		/// </summary>
		private static string _Form_Text = GetResourceManager().GetString(resForm_Text);
		private static string _lblSchemaType_Text = GetResourceManager().GetString(resLblSchemaType_Text);
		private static string _lblParameters_Text = GetResourceManager().GetString(resLblParameters_Text);
		private static string _btnCreate_Text = GetResourceManager().GetString(resBtnCreate_Text);
		private static string _btnCancel_Text = GetResourceManager().GetString(resBtnCancel_Text);
		private static string _INFO_SUCCESS_Text = GetResourceManager().GetString(resINFO_SUCCESS_Text);
		private static string _INFO_SUCCESS_SCHEMA_AT_Text = GetResourceManager().GetString(resINFO_SUCCESS_SCHEMA_AT_Text);
		private static string _INFO_WAITING_Text = GetResourceManager().GetString(resINFO_WAITING_Text);
		private static string _INFO_FINISHED_Text = GetResourceManager().GetString(resINFO_FINISHED_Text);
		private static string _INFO_ABORTING_Text = GetResourceManager().GetString(resINFO_ABORTING_Text);
		private static string _INFO_WAITING2_Text = GetResourceManager().GetString(resINFO_WAITING2_Text);
		private static string _ERR_PROC_REQUIRED_Text = GetResourceManager().GetString(resERR_PROC_REQUIRED_Text);
		private static string _ERR_PARAMETER_REQUIRED_Text = GetResourceManager().GetString(resERR_PARAMETER_REQUIRED_Text);
		private static string _ERR_UNKNOWN_Text = GetResourceManager().GetString(resERR_UNKNOWN_Text);
		#region Nested Classes

		// Modal window that performs the procedure call on a worker thread and shows its progress.
		// The request holds the procedure call and the parameter data to be used in it.
		private sealed class ProgressForm : Form
		{
			/// <summary>
			/// READY holds before the start and after an abort, RUNNING while the worker runs, and
			/// ABORTING during Thread.Abort. FINISHED or FAILED follow when the worker ends.
			/// btnCancel_Click and UpdateControls both branch on this state.
			/// </summary>
			private const int READY = 0;
			private const int RUNNING = 1;
			private const int ABORTING = 2;
			private const int FINISHED = 3;
			private const int FAILED = 4;

			// UI components
			private int state;
			private SplitContainer SC;
			private Label lblStatus;
			private Button btnCancel;
			// Other state
			private Thread thread;
			private ExecutionRequest request;
			private string errorMessage;
			private event EventHandler<ExecutionRequest> ResultReady;
			/// <summary>
			/// Guards state and thread between the UI thread and the worker, and is also the sender
			/// passed to ResultReady handlers.
			/// </summary>
			private object syncRoot = new object();

			public void AddResultReady(EventHandler<ExecutionRequest> handler)
			{
				this.ResultReady += handler;
			}

			public void RemoveResultReady(EventHandler<ExecutionRequest> handler)
			{
				this.ResultReady -= handler;
			}

			public ProgressForm() : base()
			{
				InitializeComponent();
				errorMessage = null;
				state = READY;
				this.btnCancel.Tag = null;
				this.btnCancel.Click += this.btnCancel_Click;
			}

			// Hides the system menu so the window cannot be closed from its title bar
			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					const int WS_SYSMENU = 0x80000;
					cp.Style = cp.Style & ~WS_SYSMENU;
					return cp;
				}
			}

			/// <summary>
			/// Blocks until the window closes. The request is stored first because OnLoad starts
			/// the worker with it.
			/// </summary>
			public DialogResult ShowForRequest(ExecutionRequest request)
			{
				this.request = request;
				DialogResult dialogResult = this.ShowDialog();
				return dialogResult;
			}

			// Implementation
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);

				// Started from OnLoad so the window handle exists before the worker calls Invoke
				// in UpdateControls.
				this.StartWorker();
			}

			// start 
			private void StartWorker()
			{
				this.thread = new Thread(this.RunWorker);
				this.thread.Start(this.request);
			}

			// aborting
			private void AbortWorker()
			{
				// Holding the lock keeps the state change and the abort from interleaving with the
				// worker's own state updates, which use the same lock. Exceptions here are
				// discarded, and the window closes with Abort either way.
				lock (this.syncRoot)
				{
					try
					{
						this.state = ABORTING;
						if (this.thread != null)
						{
							this.thread.Abort();
							this.UpdateControls();
						}
					}
					// eat exceptions in abort scenario
					catch
					{
					}
				}
				this.CloseAborted();
			}

			// running
			private void SetRunning()
			{
				this.errorMessage = null;
				this.state = RUNNING;
			}

			// finished
			private void SetFinished()
			{
				this.thread = null;
				this.state = FINISHED;
			}

			// failed
			private void SetFailed()
			{
				this.thread = null;
				this.state = FAILED;
			}

			// aborted
			private void CloseAborted()
			{
				// Returns to READY and closes with DialogResult.Abort. btnCreate_Click treats this
				// like any non-OK result and keeps the main form open.
				this.thread = null;
				this.state = READY;
				this.UpdateControls();

				this.DialogResult = DialogResult.Abort;
				this.Close();
			}

			private void RunWorker(object parameter) // --- this runs in a separate thread ---
			{
				lock (this.syncRoot)
				{
					this.SetRunning();
				}
				this.UpdateControls();

				ExecutionRequest req = parameter as ExecutionRequest;

				// The delegate is copied before the null check, so a handler removed on another
				// thread between the check and the call cannot cause a null call.
				EventHandler<ExecutionRequest> handler = this.ResultReady;
				if (handler != null)
				{
					handler(this.syncRoot, req);
				}

				lock (this.syncRoot)
				{
					// The outcome comes from req.v() after all handlers have run. When it returns
					// false, the text from req.O() is kept as errorMessage for ShowError.
					if (req.v())
					{
						this.SetFinished();
					}
					else
					{
						this.errorMessage = req.O();
						this.SetFailed();
					}
				}
				this.UpdateControls();
			}

			private void btnCancel_Click(object sender, EventArgs e)
			{
				// Example: a click while RUNNING aborts the worker and closes with Abort. After
				// FINISHED or FAILED it closes with OK, so the caller still checks request.v() to
				// tell success from failure.
				switch (this.state)
				{
					// cancel (or ignore)
					case READY:
						this.DialogResult = DialogResult.Ignore;
						this.Close();
						break;
					// abort
					case RUNNING:
						this.AbortWorker();
						break;
					// already aborting
					case ABORTING: break;
					// finish
					case FINISHED:
					case FAILED:
						this.DialogResult = DialogResult.OK;
						this.Close();
						break;
				}
			}
			
			private void SetMessage(string s)
			{
				this.lblStatus.Text = s;
			}
			
			private void SetButton(bool enabled, string text)
			{
				btnCancel.Enabled = enabled;
				btnCancel.Text = text;
			}
			
			private void ShowError(string s)
			{
				// An empty message falls back to the localized unknown-error text.
				string t = (string.IsNullOrEmpty(s)) ? ProcedureSchemaForm._ERR_UNKNOWN_Text : s;
				this.lblStatus.Text = string.Format("Error: {0}", t);

				// Grow the window so that the whole message fits
				int w = lblStatus.GetPreferredSize(new System.Drawing.Size(lblStatus.Width, 0)).Height;

				// The growth is the preferred height minus the current height plus a 10 pixel
				// margin. Example: a preferred 60 with a 37 pixel label gives 33, so the form and
				// the split container grow by 33 and the label becomes 60 high. A preferred 20
				// gives -7, and nothing changes.
				int deltaHeight = w - this.lblStatus.Height + 10; // constant for margins
				if (deltaHeight > 0)
				{
					this.Height = this.Height + deltaHeight;
					SC.Height = SC.Height + deltaHeight;
					this.lblStatus.Height = w;
				}
			}
			
			// This is called from the worker thread as well, so the controls are updated through Invoke
			private void UpdateControls()
			{
				// Each state sets both the status text and the button's enabled state and caption;
				// only ABORTING disables the button.
				switch (this.state)
				{
					case READY:
						this.Invoke(new SetMessageHandler(SetMessage), ProcedureSchemaForm._INFO_WAITING2_Text);
						this.Invoke(new SetButtonHandler(SetButton), true, "&Finish");
						break;
					case RUNNING:
						this.Invoke(new SetMessageHandler(SetMessage), ProcedureSchemaForm._INFO_WAITING_Text);
						this.Invoke(new SetButtonHandler(SetButton), true, "&Cancel");
						break;
					case ABORTING:
						this.Invoke(new SetMessageHandler(SetMessage), ProcedureSchemaForm._INFO_ABORTING_Text);
						this.Invoke(new SetButtonHandler(SetButton), false, "&Finish");
						break;
					case FINISHED:
						this.Invoke(new SetMessageHandler(SetMessage), ProcedureSchemaForm._INFO_FINISHED_Text);
						this.Invoke(new SetButtonHandler(SetButton), true, "&Finish");
						break;
					case FAILED:
						// show the user the error of the procedure call
						this.Invoke(new ShowErrorHandler(ShowError), errorMessage);
						this.Invoke(new SetButtonHandler(SetButton), true, "&Close");
						break;
				}
			}

			private void InitializeComponent()
			{
				this.SC = new SplitContainer();
				this.lblStatus = new Label();
				this.btnCancel = new Button();
				this.SC.Panel1.SuspendLayout();
				this.SC.Panel2.SuspendLayout();
				this.SC.SuspendLayout();
				this.SuspendLayout();
				// 
				// SC
				// 
				this.SC.FixedPanel = FixedPanel.Panel2;
				this.SC.IsSplitterFixed = true;
				this.SC.Location = new Point(0, 0);
				this.SC.Name = "SC";
				this.SC.Orientation = Orientation.Horizontal;
				// 
				// Panel1
				// 
				this.SC.Panel1.BackColor = SystemColors.Window;
				this.SC.Panel1.Controls.Add(this.lblStatus);
				// 
				// Panel2
				// 
				this.SC.Panel2.Controls.Add(this.btnCancel);
				this.SC.Size = new Size(390, 116);
				this.SC.SplitterDistance = 64;
				this.SC.SplitterWidth = 1;
				this.SC.TabIndex = 0;
				// 
				// lblStatus
				// 
				this.lblStatus.AutoSize = false;
				this.lblStatus.Location = new Point(10, 20);
				this.lblStatus.Name = "lblStatus";
				this.lblStatus.Size = new Size(380, 37);
				this.lblStatus.TabIndex = 0;
				this.lblStatus.Text = "";
				// 
				// btnCancel
				// 
				this.btnCancel.DialogResult = DialogResult.Cancel;
				this.btnCancel.Location = new Point(294, 11);
				this.btnCancel.Name = "btnCancel";
				this.btnCancel.Size = new Size(88, 26);
				this.btnCancel.TabIndex = 2;
				this.btnCancel.Text = "Cancel";
				this.btnCancel.UseVisualStyleBackColor = true;
				// 
				// ProgressForm
				// 
				this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
				this.AutoScaleMode = AutoScaleMode.Font;
				this.StartPosition = FormStartPosition.CenterParent;
				this.ClientSize = new Size(390, 116);
				this.Controls.Add(this.SC);
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "ProgressForm";
				this.ShowIcon = false;
				this.ShowInTaskbar = false;
				this.Text = ProcedureSchemaForm._Form_Text;
				this.SC.Panel1.ResumeLayout(false);
				this.SC.Panel1.PerformLayout();
				this.SC.Panel2.ResumeLayout(false);
				this.SC.ResumeLayout(false);
				this.ResumeLayout(false);
			}

			private delegate void ShowErrorHandler(string text);
			private delegate void SetButtonHandler(bool enabled, string text);
			private delegate void SetMessageHandler(string text);
		}
		#endregion

		// Required designer variable.
		private IContainer components = null;

		private PropertyGrid propertyGrid;
		private Label lblStatus;
		private ComboBox cbSchemaName;
		private Label lblTables;
		private Label lblSchemaType;
		private Button btnCreate;
		private Button btnCancel;
		private SplitContainer SC;

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.
		// Do not modify it using the code editor.
		private void InitializeComponent()
		{
			this.propertyGrid = new PropertyGrid();
			this.lblStatus = new Label();
			this.cbSchemaName = new ComboBox();
			this.lblTables = new Label();
			this.lblSchemaType = new Label();
			this.btnCreate = new Button();
			this.btnCancel = new Button();
			this.SC = new SplitContainer();
			this.SC.Panel1.SuspendLayout();
			this.SC.Panel2.SuspendLayout();
			this.SC.SuspendLayout();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = ((AnchorStyles)(((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right))));
			this.propertyGrid.Location = new Point(0, 17);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = PropertySort.NoSort;
			this.propertyGrid.Size = new Size(457, 308);
			this.propertyGrid.TabIndex = 0;
			this.propertyGrid.ToolbarVisible = false;
			// 
			// lblTables
			// 
			this.lblTables.AutoSize = true;
			this.lblTables.ImeMode = ImeMode.NoControl;
			this.lblTables.Location = new Point(12, 9);
			this.lblTables.Name = "lblTables";
			this.lblTables.Size = new Size(103, 13);
			this.lblTables.TabIndex = 1;
			this.lblTables.Text = ProcedureSchemaForm._lblSchemaType_Text;
			// 
			// cbSchemaName
			// 
			this.cbSchemaName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.cbSchemaName.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbSchemaName.FormattingEnabled = true;
			this.cbSchemaName.Location = new Point(15, 25);
			this.cbSchemaName.Name = "cbSchemaName";
			this.cbSchemaName.Size = new Size(457, 21);
			this.cbSchemaName.TabIndex = 2;
			this.cbSchemaName.SelectedIndexChanged += this.cbSchemaName_SelectedIndexChanged;
			// 
			// lblSchemaType
			// 
			this.lblSchemaType.AutoSize = true;
			this.lblSchemaType.BackColor = SystemColors.Control;
			this.lblSchemaType.ImeMode = ImeMode.NoControl;
			this.lblSchemaType.Location = new Point(-3, 0);
			this.lblSchemaType.Margin = new Padding(3);
			this.lblSchemaType.Name = "lblSchemaType";
			this.lblSchemaType.Size = new Size(284, 13);
			this.lblSchemaType.TabIndex = 3;
			this.lblSchemaType.Text = ProcedureSchemaForm._lblParameters_Text;
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.lblStatus.BackColor = SystemColors.Control;
			this.lblStatus.ImeMode = ImeMode.NoControl;
			this.lblStatus.Location = new Point(-3, 0);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new Size(459, 13);
			this.lblStatus.TabIndex = 4;
			this.lblStatus.SizeChanged += this.lblStatus_SizeChanged;
			this.lblStatus.TextChanged += this.lblStatus_TextChanged;
			// 
			// btnCreate
			// 
			this.btnCreate.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.btnCreate.Location = new Point(316, 422);
			this.btnCreate.Name = "btnCreate";
			this.btnCreate.Size = new Size(75, 25);
			this.btnCreate.TabIndex = 7;
			this.btnCreate.Text = ProcedureSchemaForm._btnCreate_Text;
			this.btnCreate.UseVisualStyleBackColor = true;
			this.btnCreate.Click += new EventHandler(this.btnCreate_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(397, 422);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = ProcedureSchemaForm._btnCancel_Text;
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// sc
			// 
			this.SC.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.SC.FixedPanel = FixedPanel.Panel1;
			this.SC.IsSplitterFixed = true;
			this.SC.Location = new Point(15, 57);
			this.SC.Name = "sc";
			this.SC.Orientation = Orientation.Horizontal;
			// 
			// Panel1
			// 
			this.SC.Panel1.Controls.Add(this.lblStatus);
			this.SC.Panel1MinSize = 0;
			// 
			// Panel2
			// 
			this.SC.Panel2.Controls.Add(this.propertyGrid);
			this.SC.Panel2.Controls.Add(this.lblSchemaType);
			this.SC.Size = new Size(457, 350);
			this.SC.SplitterDistance = 15;
			this.SC.SplitterWidth = 10;
			this.SC.TabIndex = 9;
			// 
			// ProcedureSchemaForm
			// 
			this.AcceptButton = this.btnCreate;
			this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(484, 461);
			this.Controls.Add(this.SC);
			this.Controls.Add(this.btnCreate);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cbSchemaName);
			this.Controls.Add(this.lblTables);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(500, 400);
			this.Name = "ProcedureSchemaForm";
			this.ShowIcon = false;
			this.SizeGripStyle = SizeGripStyle.Show;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = ProcedureSchemaForm._Form_Text;
			this.Load += this.DefineNewTableForm_Load;
			this.SC.Panel1.ResumeLayout(false);
			this.SC.Panel2.ResumeLayout(false);
			this.SC.Panel2.PerformLayout();
			this.SC.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public void AddProcedure(ProcedureInfo proc)
		{
			this.procs.Add(proc);
		}

		/// <summary>
		/// AddProcedure must have been called first; with an empty list, Load throws the exception
		/// built by ExceptionFactory2.r. Setting SelectedIndex to 0 raises SelectedIndexChanged,
		/// which fills the grid for the first procedure.
		/// </summary>
		private void DefineNewTableForm_Load(object sender, EventArgs e)
		{
			// Populate the selection with all available procedures
			if (this.procs.Count > 0)
			{
				foreach (ProcedureInfo procedure in this.procs)
				{
					this.cbSchemaName.Items.Add(procedure);
				}

				if (this.cbSchemaName.Items.Count > 0)
				{
					// will change User Interface
					this.cbSchemaName.SelectedIndex = 0;
				}
			}
			else
			{
				throw ExceptionFactory2.r("procedure", "No procedure to create the schema was found.", new object[0]);
			}
		}

		private void cbSchemaName_SelectedIndexChanged(object sender, EventArgs e)
		{
			this._LoadSelectedProcedureIntoUI();
		}

		// Sidesteps the event handling content
		private void _LoadSelectedProcedureIntoUI()
		{
			// Start fresh each time
			this.lblStatus.Text = "";
			// The grid is detached before the old collection is replaced, and reattached only
			// after every parameter has been added, because the collection caches its list on
			// first use.
			this.propertyGrid.SelectedObject = null;
			this.selectedProcedure = this.cbSchemaName.SelectedItem as ProcedureInfo;
			if (this.selectedProcedure == null)
			{
				return;
			}

			this.lblStatus.Text = this.selectedProcedure.y();
			this.pgDescriptor = new ParameterCollection();

			int length = this.selectedProcedure.p();
			for (int i = 0; i < length; i++)
			{
				// Indices for which m(i) returns true get no grid entry and no value in the
				// request.
				bool procNameCheck = this.selectedProcedure.m(i);
				if (procNameCheck)
				{
					continue;
				}

				string type = this.selectedProcedure.I(i);
				string name = this.selectedProcedure.c(i);
				string caption = this.selectedProcedure.h(i);
				string description = this.selectedProcedure.W(i);

				Type propType = typeof(string);
				String[] members = this.selectedProcedure.y(i);
				// Allowed members are joined into one comma-separated string. No members give an
				// empty string, which means no drop-down.
				string arrayoptions = (members == null || members.Length == 0) ? ("") : (string.Join(",", members));
				Object attributeDefaultValue = this.selectedProcedure.N(i);
				bool isRequired = this.selectedProcedure.r(i);

				// Boolean type names are matched case-insensitively, and the default becomes true
				// only for the string "true" in any case. Example: "TRUE" gives true, while null
				// or a non-string default gives false, so boolean parameters always have a
				// non-null default and the cast in btnCreate_Click has a value.
				if (string.Equals("bool", type, StringComparison.OrdinalIgnoreCase) ||
				    string.Equals("boolean", type, StringComparison.OrdinalIgnoreCase))
				{
					propType = typeof(bool);
					attributeDefaultValue = string.Equals("true", attributeDefaultValue as string,
						StringComparison.InvariantCultureIgnoreCase);
				}

				ParameterItem prp = new ParameterItem(
					name, caption, description,
					propType, arrayoptions, attributeDefaultValue,
					isRequired);

				if (!string.IsNullOrEmpty(arrayoptions))
				{
					prp.GetAttributes().Add(new ValueListAttribute(prp.GetValueList()));
					prp.GetAttributes().Add(new TypeConverterAttribute(typeof(ValueListConverter)));
				}

				// Every edit in the grid makes it query all descriptors of the collection again.
				prp.GetAttributes().Add(new RefreshPropertiesAttribute(RefreshProperties.All));

				this.pgDescriptor.AddParameter(prp);
			} // each param in schema

			this.propertyGrid.SelectedObject = this.pgDescriptor;

			if (this.pgDescriptor != null && this.pgDescriptor.GetCount() > 0)
			{
				// Select the first parameter in the grid
				string name = this.pgDescriptor[0].GetDisplayName();
				// The lookup uses the display name, including the required marker, because grid
				// items are found by their label.
				FindAndSelectName(name);
			}
		}

		private void FindAndSelectName(string name)
		{
			try
			{
				if (string.IsNullOrEmpty(name))
				{
					return;
				}

				propertyGrid.Focus();
				propertyGrid.Select();

				// The selected item's parent holds its sibling items. With no selection, no parent
				// or no matching label, the method just returns, and any exception is swallowed.
				var el = propertyGrid.SelectedGridItem;
				if (el == null)
					return;
				
				var e1 = el.Parent;
				if (e1 == null)
					return;
				
				var coll = e1.GridItems;
				if ((coll == null) || !(coll.Count > 0))
				{
					return;
				}

				var gi = coll[name];
				if (gi == null)
				{
					return;
				}
				
				gi.Select();
			}
			// Need to prevent crashes for this aspect which is quite small
			catch (Exception)
			{
			}
		}
		
		private void btnCreate_Click(object sender, EventArgs e)
		{
			if (this.selectedProcedure == null)
			{
				Error(ProcedureSchemaForm._ERR_PROC_REQUIRED_Text);
				return;
			}

			if (this.pgDescriptor == null)
			{
				Error(ProcedureSchemaForm._ERR_PROC_REQUIRED_Text);
				return;
			}

			List<ParameterItem> l = pgDescriptor.ToList();
			Dictionary<string,string> dict = new Dictionary<string, string>();
			bool foundMissing = false;
			string foundMissingName = "";
			
			foreach(ParameterItem p in l ?? new List<ParameterItem>())
			{
				 string n = p.GetName();
	
				 object value = p.GetValue2();
				 string real = null;
				 // Values become strings for the request: booleans as "True" or "False", other
				 // values only if they are already strings, and anything else as null. Example: a
				 // drop-down left on its leading empty entry yields null.
				 if (value == null)
				 {
					real = value as string;
				 }
				 else if (p.GetValueType() == typeof(bool))
				 {
					bool bvalue = (bool) value;
					real = (bvalue) ? "True" : "False";
				 }
				 else
				 {
					real = value as string;
					if (!string.IsNullOrEmpty(p.GetValueList()) && string.IsNullOrEmpty(real))
					{
						real = null; // an empty member selection
					}
				 }
								
				 var ir = p.IsRequired();
				 // A missing required value is not added. When several are missing, the last one's
				 // name is selected and no request is sent. Dictionary.Add throws on a repeated
				 // name, so parameter names must be unique within a procedure.
				 if (ir && string.IsNullOrEmpty(real))
				 {
				 	foundMissing = true;
				 	foundMissingName = p.GetDisplayName();
				 }
				 else
				 	dict.Add(n,real);
			}
			
			if (foundMissing)
			{
				FindAndSelectName(foundMissingName);
				this.Error(ProcedureSchemaForm._ERR_PARAMETER_REQUIRED_Text);
				return;
			}
				
			// The request carries the result of selectedProcedure.X() and the name-to-value map.
			ExecutionRequest request = new ExecutionRequest(this.selectedProcedure.X(), dict);

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Only an OK close together with request.v() returning true ends this dialog with
				// OK. Abort, Ignore or a failed request keep the form open for another try.
				if (this.progressForm.ShowForRequest(request) == DialogResult.OK)
				{
					if (request.v())
					{
						this.DialogResult = DialogResult.OK;
						this.Close();
					}
				}
				else
				{
					// Remain on this form and allow user to see what went wrong in schema creation
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void Error(string text)
		{
			// Every validation error appears as a modal box titled with the form caption.
			MessageBox.Show(this, text, ProcedureSchemaForm._Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void lblStatus_TextChanged(object sender, EventArgs e)
		{
			this._AutoSizeStatus((Control)sender);
		}

		private void lblStatus_SizeChanged(object sender, EventArgs e)
		{
			this._AutoSizeStatus((Control)sender);
		}

		// Resizes the status label to fit its text so that the outer panel always matches the
		// description of the selected procedure.
		private void _AutoSizeStatus(Control messageBox)
		{
			Graphics gr = lblStatus.CreateGraphics();
			try
			{
				var psize = lblStatus.Width;
				// The text is measured wrapped to the current label width, and that height plus 2
				// pixels becomes the label's client height.
				Size sz = gr.MeasureString(messageBox.Text, messageBox.Font, psize).ToSize();
				int extra = 2;
				messageBox.ClientSize = new Size(psize, sz.Height + extra);
			}
			finally
			{
				if (gr != null)
				{
					gr.Dispose();
				}
			}

			this._ScaleToStatus();
		}

		/// <summary>
		/// Moving the splitter to the label height makes the upper panel exactly as tall as the
		/// procedure text; the property grid below takes the remaining space.
		/// </summary>
		private void _ScaleToStatus()
		{
			// Scale the location of the boundary between status and property grid
			SC.SplitterDistance = lblStatus.Height;
		}
	}
}
