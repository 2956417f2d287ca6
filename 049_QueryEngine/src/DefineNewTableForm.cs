/*
 * Presents a modal dialog where the user picks a procedure definition from a drop-down, edits its
 * parameters in a PropertyGrid, and runs it. Each selection rebuilds a ParameterCollection of
 * ParameterItem objects. The collection describes itself to the grid through
 * ICustomTypeDescriptor, handing out one ParameterPropertyDescriptor per item, and
 * ValueListConverter turns comma-separated allowed values into a fixed drop-down. On create, the
 * items are validated and flattened into a name-to-string dictionary inside an ExecutionEventArgs,
 * which the nested ProgressDialog passes to a worker thread while it shows status. The worker
 * reports back by changing a shared status code and marshalling label and button updates to the UI
 * thread with Invoke.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace QueryEngine
{
    internal class DefineNewTableForm : Form
    {
        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// InitializeComponent runs first so the controls exist. The procedure list starts empty
        /// and must hold at least one entry by the time the form loads, or Load throws.
        /// </summary>
        public DefineNewTableForm()
        {
            InitializeComponent();
            prStatus = new ProgressDialog();
            ic_proc = new List<FieldCatalog>();
            icurrentProc = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The description label sits in the split container's fixed top panel and the parameter
        /// grid in the bottom panel, so AdjustSpliter can size the top panel to the label's text
        /// height. The Create button is the AcceptButton and Cancel the CancelButton, so Enter and
        /// Escape trigger them.
        /// </summary>
        private void InitializeComponent()
        {
            this.ppTblParam = new System.Windows.Forms.PropertyGrid();
            this.lblSchemaType = new System.Windows.Forms.Label();
            this.cboProcedures = new System.Windows.Forms.ComboBox();
            this.lblParameters = new System.Windows.Forms.Label();
            this.lblProcDescription = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnCreateSchema = new System.Windows.Forms.Button();
            this.sptContainerParam = new System.Windows.Forms.SplitContainer();
            this.sptContainerParam.Panel1.SuspendLayout();
            this.sptContainerParam.Panel2.SuspendLayout();
            this.sptContainerParam.SuspendLayout();
            this.SuspendLayout();
            // 
            // ppTblParam
            // 
            this.ppTblParam.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ppTblParam.Location = new System.Drawing.Point(0, 17);
            this.ppTblParam.Name = "ppTblParam";
            this.ppTblParam.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.ppTblParam.Size = new System.Drawing.Size(457, 308);
            this.ppTblParam.TabIndex = 0;
            this.ppTblParam.ToolbarVisible = false;
            // 
            // lblSchemaType
            // 
            this.lblSchemaType.AutoSize = true;
            this.lblSchemaType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSchemaType.Location = new System.Drawing.Point(12, 9);
            this.lblSchemaType.Name = "lblSchemaType";
            this.lblSchemaType.Size = new System.Drawing.Size(103, 13);
            this.lblSchemaType.TabIndex = 1;
            this.lblSchemaType.Text = lblSchemaType_Text;
            // 
            // cboProcedures
            // 
            this.cboProcedures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cboProcedures.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProcedures.FormattingEnabled = true;
            this.cboProcedures.Location = new System.Drawing.Point(15, 25);
            this.cboProcedures.Name = "cboProcedures";
            this.cboProcedures.Size = new System.Drawing.Size(457, 21);
            this.cboProcedures.TabIndex = 2;
            this.cboProcedures.SelectedIndexChanged += new System.EventHandler(this.cboProcedures_SelectedIndexChanged);
            // 
            // lblParameters
            // 
            this.lblParameters.AutoSize = true;
            this.lblParameters.BackColor = System.Drawing.SystemColors.Control;
            this.lblParameters.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblParameters.Location = new System.Drawing.Point(-3, 0);
            this.lblParameters.Margin = new System.Windows.Forms.Padding(3);
            this.lblParameters.Name = "lblParameters";
            this.lblParameters.Size = new System.Drawing.Size(284, 13);
            this.lblParameters.TabIndex = 3;
            this.lblParameters.Text = lblParameters_Text;
            // 
            // lblProcDescription
            // 
            this.lblProcDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProcDescription.BackColor = System.Drawing.SystemColors.Control;
            this.lblProcDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblProcDescription.Location = new System.Drawing.Point(-3, 0);
            this.lblProcDescription.Name = "lblProcDescription";
            this.lblProcDescription.Size = new System.Drawing.Size(459, 13);
            this.lblProcDescription.TabIndex = 4;
            this.lblProcDescription.SizeChanged += new System.EventHandler(this.ProceduteDescriptionResized);
            this.lblProcDescription.TextChanged += new System.EventHandler(this.ProceduteDescriptionChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(397, 422);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = btnCancel_Text;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnCreateSchema
            // 
            this.btnCreateSchema.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateSchema.Location = new System.Drawing.Point(316, 422);
            this.btnCreateSchema.Name = "btnCreateSchema";
            this.btnCreateSchema.Size = new System.Drawing.Size(75, 25);
            this.btnCreateSchema.TabIndex = 7;
            this.btnCreateSchema.Text = btnCreateSchema_Text;
            this.btnCreateSchema.UseVisualStyleBackColor = true;
            this.btnCreateSchema.Click += new System.EventHandler(this.btnCreateSchema_Click);
            // 
            // sptContainerParam
            // 
            this.sptContainerParam.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.sptContainerParam.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.sptContainerParam.IsSplitterFixed = true;
            this.sptContainerParam.Location = new System.Drawing.Point(15, 57);
            this.sptContainerParam.Name = "sptContainerParam";
            this.sptContainerParam.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // sptContainerParam.Panel1
            // 
            this.sptContainerParam.Panel1.Controls.Add(this.lblProcDescription);
            this.sptContainerParam.Panel1MinSize = 0;
            // 
            // sptContainerParam.Panel2
            // 
            this.sptContainerParam.Panel2.Controls.Add(this.ppTblParam);
            this.sptContainerParam.Panel2.Controls.Add(this.lblParameters);
            this.sptContainerParam.Size = new System.Drawing.Size(457, 350);
            this.sptContainerParam.SplitterDistance = 15;
            this.sptContainerParam.SplitterWidth = 10;
            this.sptContainerParam.TabIndex = 9;
            // 
            // DefineNewTableForm
            // 
            this.AcceptButton = this.btnCreateSchema;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 461);
            this.Controls.Add(this.sptContainerParam);
            this.Controls.Add(this.btnCreateSchema);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cboProcedures);
            this.Controls.Add(this.lblSchemaType);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "DefineNewTableForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = FormTitle_Text;
            this.Load += new System.EventHandler(this.DefineNewTableForm_Load);
            this.sptContainerParam.Panel1.ResumeLayout(false);
            this.sptContainerParam.Panel2.ResumeLayout(false);
            this.sptContainerParam.Panel2.PerformLayout();
            this.sptContainerParam.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Captions and messages are read once, during type initialization, through the shared
        /// ResourceManager. GetString returns null for a missing key, which leaves the matching
        /// control text empty.
        /// </summary>
        private static string FormTitle_Text = LoadResources().GetString("this.Text");
        private static string lblSchemaType_Text = LoadResources().GetString("lblSchemaType.Text");
        private static string lblParameters_Text = LoadResources().GetString("lblParameters.Text");
        private static string btnCreateSchema_Text = LoadResources().GetString("btnCreate.Text");
        private static string btnCancel_Text = LoadResources().GetString("btnCancel.Text");
        private static string INFO_SUCCESS = LoadResources().GetString("INFO_SUCCESS.Text");
        private static string INFO_SUCCESS_SCHEMA_AT = LoadResources().GetString("INFO_SUCCESS_SCHEMA_AT.Text");
        private static string INFO_WAITING = LoadResources().GetString("INFO_WAITING.Text");
        private static string INFO_FINISHED = LoadResources().GetString("INFO_FINISHED.Text");
        private static string INFO_ABORTING = LoadResources().GetString("INFO_ABORTING.Text");
        private static string ERR_WAITING = LoadResources().GetString("INFO_WAITING.Text");
        private static string ERR_PROC_REQUIRED = LoadResources().GetString("ERR_PROC_REQUIRED.Text");
        private static string ERR_PARAMETER_REQUIRED = LoadResources().GetString("ERR_PARAMETER_REQUIRED.Text");
        private static string ERR_UNKNOWN = LoadResources().GetString("ERR_UNKNOWN.Text");

        /// <summary>
        /// One ProgressDialog instance is created with the form and reused for every run.
        /// </summary>
        ProgressDialog prStatus;

        /// <summary>
        /// ic_proc feeds the drop-down on load. icurrentProc is the selected entry and
        /// im_tblSetting holds the parameters built from it; loadProcedureInfo replaces both on
        /// each selection change.
        /// </summary>
        List<FieldCatalog> ic_proc;
        FieldCatalog icurrentProc;
        ParameterCollection im_tblSetting;

        /// <summary>
        /// Creates the ResourceManager lazily on the first call and returns the same instance
        /// afterwards. The static string fields above call this during type initialization, before
        /// resourceMan's own declaration is reached; because that declaration has no initializer,
        /// the instance they create is kept.
        /// </summary>
        internal static System.Resources.ResourceManager LoadResources()
        {
            if (resourceMan == null){
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DefineNewTableForm", typeof(DefineNewTableForm).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
        private static System.Resources.ResourceManager resourceMan;

        private System.Windows.Forms.PropertyGrid ppTblParam;
        private System.Windows.Forms.Label lblSchemaType;
        private System.Windows.Forms.ComboBox cboProcedures;
        private System.Windows.Forms.Label lblParameters;
        private System.Windows.Forms.Label lblProcDescription;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnCreateSchema;
        private System.Windows.Forms.SplitContainer sptContainerParam;

        /// <summary>
        /// Fills the drop-down in list order and selects the first entry. That selection raises
        /// SelectedIndexChanged, so the parameter grid is built before the form is shown. With no
        /// entries, the exception from ErrorFactory.q propagates out of the Load event.
        /// </summary>
        private void DefineNewTableForm_Load(object sender, EventArgs e)
        {
            if(ic_proc.Count >= 1) {
                foreach(FieldCatalog objProc in ic_proc)
                   this.cboProcedures.Items.Add(objProc);
                if(this.cboProcedures.Items.Count > 0) {
                    this.cboProcedures.SelectedIndex = 0;
                }
            }else{
                throw ErrorFactory.q("procedure","No procedure to create the schema was found.", new object[0]);
            }
        }

        private void cboProcedures_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadProcedureInfo();
        }

        /// <summary>
        /// Clears the description and grid first, so a null selection leaves both empty. Each
        /// catalog index i becomes one ParameterItem: GetName gives the property name,
        /// GetDisplayName the grid label, GetSource the description, GetSplitValues the allowed
        /// values, GetSql the default and IsEnabled the required flag.
        /// </summary>
        private void loadProcedureInfo()
        {
            this.lblProcDescription.Text = "";
            this.ppTblParam.SelectedObject = null;;
            icurrentProc = this.cboProcedures.SelectedItem as FieldCatalog;
            if(icurrentProc == null)
                return;
            this.lblProcDescription.Text = icurrentProc.Description();
            im_tblSetting = new ParameterCollection();
            int c = icurrentProc.Count();
            for(int i = 0; i < c; i++)
            {
                // Indexes for which IsVisible returns true get no grid row, and so they are not
                // sent with the request.
                if(icurrentProc.IsVisible(i))
                    continue;
                string s_Type = icurrentProc.GetLabel(i);
                string s_Name = icurrentProc.GetName(i);
                string s_Desc = icurrentProc.GetDisplayName(i);
                string s_Info = icurrentProc.GetSource(i);
                Type ti_val = typeof(string);
                string[] al_allowed= icurrentProc.GetSplitValues(i);
                // Allowed values are stored as one comma-joined string. For example, {"A","B"}
                // becomes "A,B", while a null or empty array becomes "" and adds no value-list
                // attributes below.
                string s_allowedVal = (al_allowed == null || al_allowed.Length == 0) ? "" : String.Join(",",al_allowed);
                Object value = icurrentProc.GetSql(i);
                bool b_required = icurrentProc.IsEnabled(i);//Required
                // A type label of bool or boolean, in any case, makes the row a Boolean. The
                // default string maps to true only when it equals "true" ignoring case, so "TRUE"
                // gives true and "yes" or null give false.
                if("bool".Equals(s_Type, StringComparison.OrdinalIgnoreCase) || "boolean".Equals(s_Type, StringComparison.OrdinalIgnoreCase))
                {
                    ti_val = typeof(Boolean);
                    value = String.Equals("true",value as String,StringComparison.InvariantCultureIgnoreCase);
                }
                ParameterItem goP = new ParameterItem(s_Name, s_Desc, s_Info,ti_val, s_allowedVal, value, b_required);
                // The ValueListAttribute carries the allowed list to ValueListConverter, and the
                // TypeConverterAttribute installs that converter for the row, turning the cell
                // into a fixed drop-down.
                if(!string.IsNullOrEmpty(s_allowedVal))
                {
                    goP.Attributes().Add(new ValueListAttribute(goP.ValueList()));
                    goP.Attributes().Add(new TypeConverterAttribute(typeof(ValueListConverter)));
                }
                // RefreshProperties.All makes the grid re-query every row after any edit.
                goP.Attributes().Add(new RefreshPropertiesAttribute(RefreshProperties.All));
                im_tblSetting.AddParameter(goP);
            }
            // The grid reads rows through ParameterCollection's type descriptor, which caches its
            // item list on the first query. Every AddParameter call therefore has to happen before
            // this assignment.
            this.ppTblParam.SelectedObject = im_tblSetting;
            //select a grid item
            if(im_tblSetting != null && im_tblSetting.ParameterCount() > 0)
            {
                // The lookup uses DisplayName3 because the grid matches rows by their displayed
                // label, and that label includes the " *" suffix on required parameters.
                String s_name = im_tblSetting.GetParameter(0).DisplayName3();
                SelectGridItemByLabel(s_name);
            }
        }

        /// <summary>
        /// Moves the grid's selection to the row whose label equals a_Label. It focuses the grid so
        /// that some row is selected, then looks the label up among the siblings of that row; with
        /// PropertySort.NoSort and no category rows, those siblings are the parameter rows. A null
        /// at any step returns without change, and exceptions from the grid are swallowed.
        /// </summary>
        private void SelectGridItemByLabel(string a_Label)
        {
            try
            {
                if(string.IsNullOrEmpty(a_Label))
                    return;
                this.ppTblParam.Focus();
                this.ppTblParam.Select();
                GridItem oGridItem = this.ppTblParam.SelectedGridItem;
                if(oGridItem == null)
                    return;
                GridItem Parent = oGridItem.Parent;
                if(Parent == null)
                    return;
                GridItemCollection GridItems = Parent.GridItems;
                if(GridItems == null || GridItems.Count < 1)
                    return;
                // GridItemCollection's string indexer matches on the row label.
                GridItem SelectedItem = GridItems[a_Label];
                if(SelectedItem == null)
                    return;
                SelectedItem.Select();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Validates the parameters and runs the request through ProgressDialog. The form closes
        /// with DialogResult.OK only when the dialog returns OK and the request reports success;
        /// otherwise it stays open for another try.
        /// </summary>
        private void btnCreateSchema_Click(object sender, EventArgs e)
        {
            if(this.icurrentProc == null)
            {
                MessagePopup(ERR_PROC_REQUIRED);
                return;
            }
            if(im_tblSetting== null)
            {
                MessagePopup(ERR_PROC_REQUIRED);
                return;
            }

            // ToList returns null when the collection is empty, so a procedure with no rows runs
            // with an empty dictionary.
            List<ParameterItem> settings = im_tblSetting.ToList() ?? new List<ParameterItem>();
            Dictionary<string, string> Parameters = new Dictionary<string,string>();
            //validation check
            bool errflg = false;
            string s_err = "";
            foreach(ParameterItem Temp in settings)
            {
                string paraname = Temp.Name();
                object val = Temp.Value();
                string paraValue;
                // Values are flattened to strings. Null stays null, a Boolean becomes "True" or
                // "False", and anything else goes through an as-cast, so a non-string value also
                // ends up null.
                if(val == null)
                {
                    paraValue = (val as string);
                }
                else
                {
                    if(Temp.PropertyType2() == typeof(Boolean))
                    {
                        bool bv = (bool)val;
                        paraValue = bv ? "True" : "False";
                    }
                    else
                    {
                        paraValue = (val as string);
                    }
                }
                bool required = Temp.IsRequired();
                // A Boolean row yields "True" or "False" and so passes this check. A required row
                // left empty is skipped and remembered; when several fail, s_err holds the last
                // one checked.
                if(required && string.IsNullOrEmpty(paraValue))
                {
                    errflg = true;
                    s_err = Temp.DisplayName3();
                    continue;
                }
                // Dictionary.Add throws ArgumentException if two rows share a name, so parameter
                // names must be unique within one procedure.
                Parameters.Add(paraname, paraValue);
            }
            //check invalid parameters
            if(errflg)
            {
                // Selecting the failing row before the message lets the user edit it right after
                // closing the popup.
                SelectGridItemByLabel(s_err);
                MessagePopup(ERR_PARAMETER_REQUIRED);
                return;
            }

            // Title names the procedure to run and Parameters carries the validated values. The
            // same object is read afterwards for Succeeded, so the worker has to record its
            // outcome on it.
            ExecutionEventArgs prProc = new ExecutionEventArgs(this.icurrentProc.Title(), Parameters);
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // RunRequest blocks in ShowDialog until the progress dialog closes. It returns OK
                // from both the finished and the error states, so Succeeded decides whether this
                // form closes.
                if(this.prStatus.RunRequest(prProc)== System.Windows.Forms.DialogResult.OK)
                {
                    if(prProc.Succeeded())
                    {
                        DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
            }
            finally
            {
                // The cursor is restored even when RunRequest throws.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// All validation messages use the form title as caption and the Hand icon.
        /// </summary>
        private void MessagePopup(string msg)
        {
            MessageBox.Show(this, msg, FormTitle_Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        /// <summary>
        /// Both the text handler and the size handler recompute the label height, so the top panel
        /// follows description changes and width changes from resizing the form.
        /// </summary>
        private void ProceduteDescriptionChanged(object sender, EventArgs e)
        {
            AdjustControls((Control)sender);
        }
        private void ProceduteDescriptionResized(object sender, EventArgs e)
        {
            AdjustControls((Control)sender);
        }
        /// <summary>
        /// Measures the text wrapped at the label's current width, sets the control's client height
        /// to that plus 2 pixels, then moves the splitter to match. For example, a description
        /// measured at 39 pixels high gives a 41-pixel label and, with the label's default
        /// no-border style, a splitter distance of 41.
        /// </summary>
        private void AdjustControls(Control c)
        {
            // The Graphics object wraps a native device context, so it is disposed in the finally
            // block.
            Graphics g = this.lblProcDescription.CreateGraphics();
            try{
                int w = this.lblProcDescription.Width;
                SizeF correctsize = g.MeasureString(c.Text, c.Font, w);
                int marginH = 2;
                c.ClientSize = new Size(w, (int)correctsize.Height+marginH);
            }finally{
                if(g != null)
                    g.Dispose();
            }
            this.AdjustSpliter();
        }
        private void AdjustSpliter()
        {
            this.sptContainerParam.SplitterDistance = this.lblProcDescription.Height;
        }
        /// <summary>
        /// Modal status dialog for one request at a time. RunRequest shows it and OnLoad starts the
        /// worker thread. The worker and the single button then move _status through the init,
        /// waiting, cancel, finish and error states, and each change is followed by UpdateStatus to
        /// redraw the label and button.
        /// </summary>
        private sealed class ProgressDialog: System.Windows.Forms.Form
        {
            public ProgressDialog()
            {
                InitializeComponent();
                _ErrStr = null;
                _status = _STATUS_INIT;
                this.btnFinishScenario.Tag = null;
                this.btnFinishScenario.Click += new System.EventHandler(this.OnButtonClick);
            }

            /// <summary>
            /// Removing the system menu also removes the title-bar close box, which leaves the
            /// dialog's button as its way out.
            /// </summary>
            protected override System.Windows.Forms.CreateParams CreateParams {
                get {
                    System.Windows.Forms.CreateParams cp = base.CreateParams;
                    cp.Style &= ~0x00080000; // Turn off WS_SYSMENU
                    return cp;
                }
            }
            /// <summary>
            /// Stores the request for StartProcess and blocks until the dialog closes.
            /// OnButtonClick or ResetAndClose sets the returned DialogResult.
            /// </summary>
            public System.Windows.Forms.DialogResult RunRequest(ExecutionEventArgs a_oQue)
            {
                _Query = a_oQue;
                return this.ShowDialog();
            }
            /// <summary>
            /// The worker starts while the dialog is loading, so the window handle already exists
            /// when the worker's first Invoke needs it.
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                this.StartProcess();
            }
            private void StartProcess()
            {
                // A new thread is started for each run, with _Query passed as its argument.
                _ProcesssThread = new System.Threading.Thread(ProcessThread);
                _ProcesssThread.Start(_Query);
            }
            /// <summary>
            /// Sets the cancel state, aborts the worker and shows the aborting text, then resets
            /// and closes with DialogResult.Abort. Exceptions inside the lock are swallowed, so
            /// ResetAndClose still runs if Abort or UpdateStatus throws.
            /// </summary>
            private void AbortProcess()
            {
                // The worker thread does not take this lock, as it waits in Invoke for this thread.
                lock (obj)
                {
                    try
                    {
                        _status = _STATUS_CANCEL;
                        if (_ProcesssThread != null)
                        {
                            _ProcesssThread.Abort();
                            UpdateStatus();
                        }
                    }
                    catch
                    { }
                }
                ResetAndClose();
            }
            /// <summary>
            /// Each setter changes _status and then calls UpdateStatus. SetFinished and SetError
            /// also clear the thread reference.
            /// </summary>
            private void SetWaiting() { _ErrStr = null ; _status = _STATUS_WAITING; UpdateStatus(); }
            private void SetFinished() { _ProcesssThread = null; _status = _STATUS_FINISH ; UpdateStatus(); }
            private void SetError() { _ProcesssThread = null; _status = _STATUS_ERROR ; UpdateStatus(); }
            /// <summary>
            /// Returns to the init state before closing, so a later RunRequest starts from a clean
            /// status. The caller sees Abort, which is not OK, and keeps its own form open.
            /// </summary>
            private void ResetAndClose()
            {
                _ProcesssThread = null;
                _status = _STATUS_INIT;
                UpdateStatus();
                DialogResult = System.Windows.Forms.DialogResult.Abort;
                Close();
            }
            /// <summary>
            /// Runs on the worker thread. It announces waiting, passes the request to _CallBack
            /// when one is set, then reads the outcome from the same request object. The braced
            /// block after the call runs whether or not _CallBack is set.
            /// </summary>
            private void ProcessThread(object arg)
            {
                ExecutionEventArgs oQue;
                // No lock is taken here: UpdateStatus uses Invoke from this thread to reach the
                // controls on the UI thread, which may be waiting on the lock in AbortProcess.
                SetWaiting();
                oQue = arg as ExecutionEventArgs;
                if(_CallBack != null)
                    _CallBack(obj, oQue);
                {
                    if(oQue.Succeeded())
                        SetFinished();
                    else
                    {
                        // The message is stored before SetError because UpdateStatus reads _ErrStr
                        // for the error text.
                        _ErrStr = oQue.Message();
                        SetError();
                    }
                }
            }
            /// <summary>
            /// The button's own DialogResult is Cancel, so WinForms sets the form's DialogResult to
            /// Cancel before this handler runs. Branches that set OK or Ignore override it, and the
            /// waiting branch ends with Abort through ResetAndClose. In the cancel state
            /// UpdateStatus has already disabled the button.
            /// </summary>
            private void OnButtonClick(object sender, System.EventArgs e)
            {
                switch (_status)
                {
                    case _STATUS_INIT:
                        DialogResult = System.Windows.Forms.DialogResult.Ignore;
                        Close();
                        break;
                    case _STATUS_WAITING:
                        AbortProcess();
                        break;
                    case _STATUS_CANCEL:
                        break;
                    case _STATUS_FINISH:
                    case _STATUS_ERROR: 
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                        Close();
                        break;
                }
            }
            private delegate void SetMessageHandler(string a_strAction);
            private void x_Action(string a_strAction)
            {
                Action.Text = a_strAction;
            }

            private delegate void SetButtonHandler(bool a_State, string a_strAttr);
            private void SetButton(bool a_State, string a_strAttr)
            {
                this.btnFinishScenario.Enabled = a_State;
                this.btnFinishScenario.Text = a_strAttr;
            }
            private delegate void ShowErrorHandler(string a_ErrStr);
            /// <summary>
            /// Shows the error text, using ERR_UNKNOWN when the message is null or empty, and grows
            /// the dialog when the wrapped text needs more height. With the label at 37 pixels and
            /// a preferred height of 60, gap is 60 - 37 + 10 = 33, so the form and split container
            /// grow by 33 and the label becomes 60. A preferred height of 20 gives a gap of -7, and
            /// nothing changes.
            /// </summary>
            private void _F_SetText(string a_ErrStr)
            {
                string str = string.IsNullOrEmpty(a_ErrStr)? DefineNewTableForm.ERR_UNKNOWN : a_ErrStr;
                Action.Text = String.Format("Error: {0}", str);
                int h = Action.GetPreferredSize(new Size(Action.Width, 0)).Height;
                int gap = h - Action.Height + _FormMargin;
                if(gap>0)
                {
                    this.Height += gap;
                    m_splMain.Height += gap;
                    Action.Height = h;
                 }
            }
            /// <summary>
            /// Runs on both the worker thread and the UI thread, so every control change goes
            /// through Invoke. Called on the UI thread, Invoke just runs the delegate directly.
            /// </summary>
            private void UpdateStatus()
            {
                // _status is copied once, so the switch acts on one value even if the other thread
                // changes the field meanwhile.
                int currentStatus = _status;
                switch(currentStatus){
                    case _STATUS_INIT:
                        this.Invoke(new SetMessageHandler(this.x_Action), new Object[]{ERR_WAITING});
                        this.Invoke(new SetButtonHandler(this.SetButton), new Object[] { true, _STR_FINISH});
                        break;
                    case _STATUS_WAITING:
                        this.Invoke(new SetMessageHandler(this.x_Action), new Object[]{INFO_WAITING});
                        this.Invoke(new SetButtonHandler(this.SetButton), new Object[] { true, _STR_CANCEL });
                        break;
                    case _STATUS_CANCEL:
                        this.Invoke(new SetMessageHandler(this.x_Action), new Object[]{INFO_ABORTING});
                        this.Invoke(new SetButtonHandler(this.SetButton), new Object[] { false, _STR_FINISH });
                        break;
                    case _STATUS_FINISH:
                        this.Invoke(new SetMessageHandler(this.x_Action), new Object[]{INFO_FINISHED});;
                        this.Invoke(new SetButtonHandler(this.SetButton), new Object[] { true, _STR_FINISH });
                        break;
                    case _STATUS_ERROR:
                        this.Invoke(new ShowErrorHandler(this._F_SetText), new Object[]{_ErrStr});
                        this.Invoke(new SetButtonHandler(this.SetButton), new Object[] { true, _STR_CLOSE});
                        break;
                }
            }
            /// <summary>
            /// Status codes used by the switch statements; their values only need to be distinct.
            /// </summary>
            private const int _STATUS_INIT = 0;
            private const int _STATUS_WAITING = 1;
            private const int _STATUS_CANCEL = 2;
            private const int _STATUS_FINISH = 3;
            private const int _STATUS_ERROR = 4;

            /// <summary>
            /// Button captions; the ampersand marks the letter used as the Alt-key mnemonic.
            /// </summary>
            private const string _STR_FINISH = "&Finish";
            private const string _STR_CANCEL = "&Cancel";
            private const string _STR_CLOSE = "&Close";
            /// <summary>
            /// Extra pixels that _F_SetText adds to the height difference before growing the
            /// dialog.
            /// </summary>
            private const int _FormMargin = 10;

            private void InitializeComponent()
            {
                this.m_splMain = new System.Windows.Forms.SplitContainer();
                this.Action = new System.Windows.Forms.Label();
                this.btnFinishScenario = new System.Windows.Forms.Button();
                this.m_splMain.Panel1.SuspendLayout();
                this.m_splMain.Panel2.SuspendLayout();
                this.m_splMain.SuspendLayout();
                this.SuspendLayout();
                // 
                // m_splMain
                // 
                this.m_splMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
                this.m_splMain.IsSplitterFixed = true;
                this.m_splMain.Location = new System.Drawing.Point(0, 0);
                this.m_splMain.Name = "m_splMain";
                this.m_splMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
                // 
                // m_splMain.Panel1
                // 
                this.m_splMain.Panel1.BackColor = System.Drawing.SystemColors.Window;
                this.m_splMain.Panel1.Controls.Add(this.Action);
                // 
                // m_splMain.Panel2
                // 
                this.m_splMain.Panel2.Controls.Add(this.btnFinishScenario);
                this.m_splMain.Size = new System.Drawing.Size(390, 116);
                this.m_splMain.SplitterDistance = 64;
                this.m_splMain.SplitterWidth = 1;
                this.m_splMain.TabIndex = 0;
                // 
                // Action
                // 
                this.Action.AutoSize = false;
                this.Action.Location = new System.Drawing.Point(10, 20);
                this.Action.Name = "Action";
                this.Action.Size = new System.Drawing.Size(380, 37);
                this.Action.TabIndex = 0;
                this.Action.Text = "";
                // 
                // btnFinishScenario
                // 
                this.btnFinishScenario.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.btnFinishScenario.Location = new System.Drawing.Point(294, 11);
                this.btnFinishScenario.Name = "btnFinishScenario";
                this.btnFinishScenario.Size = new System.Drawing.Size(88, 26);
                this.btnFinishScenario.TabIndex = 2;
                this.btnFinishScenario.Text = "Cancel";
                this.btnFinishScenario.UseVisualStyleBackColor = true;
                // 
                // ProgressDialog
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.ClientSize = new System.Drawing.Size(390, 116);
                this.Controls.Add(this.m_splMain);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "ProgressDialog";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.Text = DefineNewTableForm.FormTitle_Text;
                this.m_splMain.Panel1.ResumeLayout(false);
                this.m_splMain.Panel1.PerformLayout();
                this.m_splMain.Panel2.ResumeLayout(false);
                this.m_splMain.ResumeLayout(false);
                this.ResumeLayout(false);

            }

            /// <summary>
            /// _status and _ErrStr are written by the worker thread and read on the UI thread.
            /// </summary>
            private int _status;
            private System.Windows.Forms.SplitContainer m_splMain;
            private System.Windows.Forms.Label Action;
            private System.Windows.Forms.Button btnFinishScenario;
            private System.Threading.Thread _ProcesssThread;
            private ExecutionEventArgs _Query;
            private string _ErrStr;
            /// <summary>
            /// obj is the lock taken by AbortProcess and also the sender passed to _CallBack.
            /// </summary>
            private object obj = new object();
            private EventHandler<ExecutionEventArgs> _CallBack;

        }

        /// <summary>
        /// Holds one parameter row: its name, label, description, type, allowed values, default,
        /// current value, required flag, and the attributes its property descriptor is built with.
        /// Every descriptor made for a row shares the same instance, so edits in the grid land
        /// here.
        /// </summary>
        private sealed class ParameterItem
        {
            [System.Runtime.CompilerServices.SpecialName]
            public string Name()
            {
                return propName;
            }
            /// <summary>
            /// Returns the label shown in the grid, using the name when the label is empty and
            /// appending " *" for required rows. For example, label "Owner" on a required row gives
            /// "Owner *", and an empty label on an optional row named "id" gives "id".
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public string DisplayName3()
            {
                string rtnStr;
                if(string.IsNullOrEmpty(labelName))
                    rtnStr = _IsRequired? propName +" *" : propName;
                else
                    rtnStr = _IsRequired? labelName +" *" : labelName;
                return rtnStr;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public string Description3()
            {
                return description;
            }
            private Type dataType = typeof(string);
            [System.Runtime.CompilerServices.SpecialName]
            public System.Type PropertyType2()
            {
                return dataType;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public string ValueList()
            {
                return availVals;
            }
            /// <summary>
            /// A null or empty name throws, because the name keys both the property descriptor and
            /// the request dictionary.
            /// </summary>
            public ParameterItem(string PropName, string LabelName, string description, System.Type DataType, string availVals, Object defVal, bool  IsRequired)
            {
                if(string.IsNullOrEmpty(PropName))
                {
                    throw ErrorFactory.q("procedure","Parameter name is empty.", new object[0]);
                }
                this.propName = PropName;
                this.labelName = LabelName;
                this.description = description;
                this.dataType = DataType;
                this.availVals = availVals;
                this.defVal = defVal;
                this._IsRequired = IsRequired;
            }
            private string propName;
            private string labelName;
            private string description;
            private string availVals;
            private Object defVal = null;
            private Object value = null;
            [System.Runtime.CompilerServices.SpecialName]
            public Object DefaultValue()
            {
                return defVal;
            }
            /// <summary>
            /// A null value falls back to the default and is stored, so once a default exists the
            /// value never reads as null. After SetValue2(null) with default "x", Value() returns
            /// "x"; a row with no default starts as null.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public Object Value()
            {
                if(value == null && defVal != null)
                    value = defVal;
                return value;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void SetValue2(Object arg)
            {
                value = arg;
            }
            private bool _IsRequired = false;
            [System.Runtime.CompilerServices.SpecialName]
            public bool IsRequired()
            {
                return _IsRequired;
            }
            private bool _isReadOnly = false;
            [System.Runtime.CompilerServices.SpecialName]
            public bool IsReadOnly2()
            {
                return this._isReadOnly;
            }
            /// <summary>
            /// The list itself is returned, not a copy, so callers add attributes to it directly.
            /// ParameterCollection copies it into an array each time it builds descriptors.
            /// </summary>
            private List< System.Attribute> attributes = new List<System.Attribute>();
            [System.Runtime.CompilerServices.SpecialName]
            public List< System.Attribute> Attributes()
            {
                return attributes;
            }
        }

        /// <summary>
        /// Adapts a ParameterItem to the PropertyGrid. The property name is the item name, and all
        /// reads and writes go to the item, ignoring the component argument.
        /// </summary>
        private sealed class ParameterPropertyDescriptor : System.ComponentModel.PropertyDescriptor
        {
            public ParameterPropertyDescriptor(ParameterItem objP, Attribute[] attrs) : base(objP.Name(), attrs)
            {
                m_objP = objP;
            }

            public override string DisplayName
            {
                get
                {
                    string rtnStr;
                    if(string.IsNullOrEmpty(this.m_objP.DisplayName3()))
                        rtnStr = base.DisplayName;
                    else
                        rtnStr = m_objP.DisplayName3();
                    return rtnStr;
                }
            }

            public override string Description
            {
                get
                {
                    string rtnStr;
                    if(string.IsNullOrEmpty(this.m_objP.Description3()))
                        rtnStr = base.Description;
                    else
                        rtnStr = m_objP.Description3();
                    return rtnStr;
                }
            }

            public override System.Type ComponentType
            {
                get
                {
                    return m_objP.GetType();
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return m_objP.IsReadOnly2();
                }
            }

            public override System.Type PropertyType
            {
                get
                {
                    return this.m_objP.PropertyType2();
                }
            }

            /// <summary>
            /// Reset is offered only when the current value is non-null and differs from the
            /// default; ResetValue then writes the default back.
            /// </summary>
            public override bool CanResetValue(object component)
            {
                object value = this.GetValue(component);
                bool rtnBool;
                if (value == null){
                    rtnBool = false;
                }else
                    rtnBool = (!value.Equals(m_objP.DefaultValue()));
                return rtnBool;
            }

            public override object GetValue(object component)
            {
                return this.m_objP.Value();
            }

            public override void ResetValue(object component)
            {
                m_objP.SetValue2( m_objP.DefaultValue());
            }

            public override void SetValue(object component, object value)
            {
                m_objP.SetValue2(value);
            }

            /// <summary>
            /// Returns true only when both the default and the value are non-null and differ; the
            /// grid shows such a value in bold as changed.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                object value = GetValue(component);
                bool rtnBool;
                if(m_objP.DefaultValue() != null && value != null)
                {
                    rtnBool = (!value.Equals(m_objP.DefaultValue()));
                }
                else
                    rtnBool = false;
                return rtnBool;
            }

            private ParameterItem m_objP;
        }

        /// <summary>
        /// Exposes the parameter rows as properties through ICustomTypeDescriptor. The
        /// attribute-filtered GetProperties, which the PropertyGrid calls, returns one
        /// ParameterPropertyDescriptor per item. The other members defer to the default
        /// reflection-based description of the collection type.
        /// </summary>
        [System.Reflection.DefaultMember("Item")]
        private sealed class ParameterCollection : System.Collections.CollectionBase, System.ComponentModel.ICustomTypeDescriptor
        {
            #region TypeDescritpor
            private List<ParameterItem> _BuildPropertyDescriptors;
            /// <summary>
            /// Snapshots the items on the first call only, so AddParameter calls made after that
            /// never reach _BuildPropertyDescriptors.
            /// </summary>
            private void BuildPropertyList()
            {
                if(_BuildPropertyDescriptors == null)
                {
                    _BuildPropertyDescriptors = new List<ParameterItem>();
                    for(int i = 0 ; i < List.Count ; i++)
                    {
                        ParameterItem oAttButt = (ParameterItem)List[i];
                        _BuildPropertyDescriptors.Add(oAttButt);
                    }
                }
            }
            public void AddParameter(ParameterItem objp)
            {
                List.Add(objp);
            }
            [System.Runtime.CompilerServices.SpecialName]
            public ParameterItem GetParameter(int i)
            {
                return (ParameterItem)(List[i]);
            }
            [System.Runtime.CompilerServices.SpecialName]
            public int ParameterCount()
            {
                return List.Count;
            }
            /// <summary>
            /// Returns a new list in insertion order, or null when the collection is empty.
            /// </summary>
            public System.Collections.Generic.List<ParameterItem> ToList()
            {
                System.Collections.Generic.List<ParameterItem>  rtnLst = null;
                if (List != null && List.Count > 0)
                {
                    rtnLst = new System.Collections.Generic.List<ParameterItem>();
                    for(int i = 0 ; i < List.Count ; i++)
                    {
                        ParameterItem listQP = (ParameterItem)List[i];
                        rtnLst.Add(listQP);
                    }
                }
                return rtnLst;
            }
            AttributeCollection ICustomTypeDescriptor.GetAttributes()
            {
                return TypeDescriptor.GetAttributes(this, true);
            }

            string ICustomTypeDescriptor.GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }

            string ICustomTypeDescriptor.GetComponentName()
            {
                return TypeDescriptor.GetComponentName(this, true);
            }

            TypeConverter ICustomTypeDescriptor.GetConverter()
            {
                return TypeDescriptor.GetConverter(this, true);
            }

            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
            {
                return TypeDescriptor.GetDefaultEvent(this, true);
            }

            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
            {
                return TypeDescriptor.GetDefaultProperty(this, true);
            }

            object ICustomTypeDescriptor.GetEditor(System.Type editorBaseType)
            {
                return TypeDescriptor.GetEditor(this, editorBaseType, true);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return TypeDescriptor.GetEvents(this, true);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(System.Attribute[] attributes)
            {
                return TypeDescriptor.GetEvents(this, attributes, true);
            }

            /// <summary>
            /// This overload returns the collection type's ordinary properties, not the parameter
            /// rows.
            /// </summary>
            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return TypeDescriptor.GetProperties(this, new System.Attribute[] { }, true);
            }

            /// <summary>
            /// Descriptors are rebuilt on every call from a fresh array of each item's attributes,
            /// so the ValueListAttribute and TypeConverterAttribute added in loadProcedureInfo
            /// travel with them. The attributes argument is not applied as a filter.
            /// </summary>
            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(System.Attribute[] attributes)
            {
                BuildPropertyList();
                {
                    PropertyDescriptorCollection rtnObj = new PropertyDescriptorCollection(null);
                    foreach(ParameterItem pbTemp in _BuildPropertyDescriptors)
                    {
                        ParameterPropertyDescriptor oqPropD = new ParameterPropertyDescriptor(pbTemp, pbTemp.Attributes().ToArray());
                        rtnObj.Add(oqPropD);
                    }
                    return rtnObj;
                }
            }

            /// <summary>
            /// Returning the collection makes it the component handed to the descriptors, which
            /// ignore it.
            /// </summary>
            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
            {
                object rtnObj = this;
                return rtnObj;
            }
            #endregion
        }

        /// <summary>
        /// Carries one row's comma-separated allowed values from loadProcedureInfo to
        /// ValueListConverter.
        /// </summary>
        [System.AttributeUsage(System.AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
        private sealed class ValueListAttribute : System.Attribute
        {
            public ValueListAttribute(String Name)
            {
                name = Name;
            }
            #region Properties
            private string name;
            [System.Runtime.CompilerServices.SpecialName]
            public string GetValues()
            {
                return this.name;
            }
            #endregion
        }

        /// <summary>
        /// Turns a row that has a ValueListAttribute into a drop-down. Standard values are
        /// supported and exclusive, so the grid offers the list and does not accept free text.
        /// </summary>
        private sealed class ValueListConverter : System.ComponentModel.StringConverter
        {
            public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
            {
                return true;
            }
            public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
            {
                bool rtnVal = true;
                return rtnVal;
            }
            /// <summary>
            /// Reads the allowed list from the descriptor's own attributes and splits it on commas,
            /// keeping empty pieces; for "A,B" the list is null, "A", "B". Without the attribute,
            /// or with an empty list, it falls back to the base StringConverter values.
            /// </summary>
            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
            {
                PropertyDescriptor desc = context.PropertyDescriptor;
                ValueListAttribute oNameDesignAttribute = desc.Attributes[typeof(ValueListAttribute)] as ValueListAttribute;
                if (oNameDesignAttribute != null)
                {
                    string allowVal = oNameDesignAttribute.GetValues();
                    if(string.IsNullOrEmpty(allowVal))
                    {
                        return base.GetStandardValues(context);
                    }
                    List<string> arrAvailVals = new List<string>();
                    // The leading null entry lets the user clear the choice. When the row has a
                    // default, ParameterItem.Value then returns that default instead of null.
                    arrAvailVals.Add(null);
                    arrAvailVals.AddRange(allowVal.Split(new char[] { ',' }));
                    return new System.ComponentModel.TypeConverter.StandardValuesCollection(arrAvailVals);
                }
                else
                {
                    return base.GetStandardValues(context);
                }
            }
        }
    }
}
