/*
 * Hosts a tray-resident Windows Forms window that starts, stops and restarts the object held in
 * the server field and shows messages in a status box. The constructor builds the controls and
 * wires their events; OnLoad registers a tEq trace listener, creates the server and starts it
 * unless it already reports running. Start and stop run on background threads through the nested
 * ServerWorker, whose callbacks return on the UI thread through the form's Invoke. Those callbacks
 * set the isBusy, isRunning and serviceRequested flags, which UpdateUI turns into button and menu
 * states. A timer moves the strings returned by tEq.G() into the status box, and edits on the
 * options page only mark the settings dirty until Save is pressed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Configuration.Install;
using System.Security.Principal;
using System.ServiceProcess;
using System.Reflection;
using EvdeFen.ODBC.Remoting;
using System.Security.Cryptography.X509Certificates;

namespace taldeza
{
    internal class ConfigForm: System.Windows.Forms.Form
    {
		/// <summary>
		/// Chains to the main constructor with null, so args ends up null rather than keeping its
		/// empty-array default.
		/// </summary>
		public ConfigForm() : this((string[])null)  { }
    	
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton btStart;
    private System.Windows.Forms.ToolStripButton btRestart;
    private System.Windows.Forms.ToolStripButton btStop;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton btSave;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton btExit;
    private System.Windows.Forms.ToolStripButton btHelp;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripStatusLabel lbStatusLabel;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage servicePage;
    private System.Windows.Forms.TabPage optionsPage;
    private System.Windows.Forms.GroupBox boxService1;
    private System.Windows.Forms.CheckBox cbRunAsService;
    private System.Windows.Forms.GroupBox boxService2;
    private System.Windows.Forms.RichTextBox txStatus;
    private System.Windows.Forms.GroupBox boxOther1;
    private System.Windows.Forms.TextBox fileTextbox;
    private System.Windows.Forms.CheckBox cbLogToFile;
    private System.Windows.Forms.Label fileLabel;
    private System.Windows.Forms.Label lbLogMode;
    private System.Windows.Forms.Button btBrowseLogFile;
    private System.Windows.Forms.ContextMenu notifyIconMenu;
    private System.Windows.Forms.MenuItem menuStart;
    private System.Windows.Forms.MenuItem menuSeparator1;
    private System.Windows.Forms.MenuItem menuStartServer;
    private System.Windows.Forms.MenuItem menuRestartServer;
    private System.Windows.Forms.MenuItem menuStopServer;
    private System.Windows.Forms.MenuItem menuItem5;
    private System.Windows.Forms.MenuItem menuServerOptions;
    private System.Windows.Forms.MenuItem menuHelp;
    private System.Windows.Forms.MenuItem menuSeparator2;
    private System.Windows.Forms.MenuItem menuExit;
    private System.Windows.Forms.NotifyIcon notifyIconApplication;
    private System.Windows.Forms.Label lbDeleteDays;
    private DaysUpDown nudDeleteDays;
    private System.Windows.Forms.CheckBox cbDeleteLog;
    private System.Windows.Forms.Label lbRotateDays;
    private DaysUpDown nudRotateDays;
    private System.Windows.Forms.CheckBox cbRotateLog;
    private System.Windows.Forms.Timer displayTimer;
    private System.Windows.Forms.ComboBox cbLogMode;
    private tEH propgrid;

    /// <summary>
    /// The instance that start, stop and restart act on; CreateServer replaces it only when none
    /// exists or when nothing is running, and each ServerWorker keeps the value that was current
    /// when the worker was built.
    /// </summary>
    private tWI server;

    /// <summary>
    /// Stays true until a stop, or a failed start, completes without a restart; Save_Click and
    /// RestartServer use it to choose between a stop-then-start cycle and a plain start.
    /// </summary>
    private bool serviceRequested = true;
    /// <summary>
    /// Reused scratch array for trimming the status box; its length must stay equal to the 1000
    /// used in DisplayTimer_Tick, or the Array.Copy there will run past its end.
    /// </summary>
    private string[] lineBuffer = new string[1000];
    private System.Windows.Forms.ContextMenuStrip statusMenu;
    private System.Windows.Forms.ToolStripMenuItem menuCopyStatus;
    private System.Windows.Forms.ToolStripMenuItem menuClearStatus;

    /// <summary>
    /// Overwritten by the constructor argument and passed unchanged to every server instance that
    /// CreateServer builds.
    /// </summary>
    private string[] args = new String[0];
    /// <summary>
    /// isRunning and isBusy are changed only by the On... callbacks, OnLoad and OnServiceDetected;
    /// UpdateButtons reads both together, and busy disables Start, Restart and Stop whatever
    /// isRunning says.
    /// </summary>
    private bool isRunning = false;
    private bool isBusy = false;
    /// <summary>
    /// Set by SetDirty and read by UpdateButtons for the Save button, and by StartServer, which
    /// saves first when it is true.
    /// </summary>
    private bool isDirty = false;
    /// <summary>
    /// While true, SetDirty ignores control changes, so values set by code don't count as user
    /// edits.
    /// </summary>
    private bool isLoading = false;
    private System.Windows.Forms.TabPage remotePage;
    private tkN opts2;
    private tEo opts1;


        /// <summary>
        /// Backing field for Resources; several lines read it directly and so depend on the
        /// property having been read first.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager;
        
        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Each setup step has its own try, so a failure in InitializeForm still lets LoadSettings
        /// run; both failures go to LogError with the text MkU.e builds from the exception.
        /// </summary>
        public ConfigForm(string[] args)
        {
            // Must come first, because every control field is null until it runs and
            // InitializeForm reads several of them.
            InitializeComponent();
            this.args = args;

            try
            {
                InitializeForm();
            }
            catch (Exception ex)
            {
                LogError("Initialize", MkU.e(ex));
            }

            try
            {
                LoadSettings();
            }
            catch (Exception ex)
            {
                LogError("LoadSettings", MkU.e(ex));
            }
        }

        /// <summary>
        /// Runs before the form is first shown; the form is created minimized and kept out of the
        /// taskbar, so the server starts here without any user action.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The listener is installed before the server is created, so messages raised
                // during creation and start can reach the status box.
                AddTraceListener();
                CreateServer();

                if (!ValidateSettings())
                {
                    return;
                }

                // Only a tEv instance has its state read from server.DL(); any other type leaves
                // isRunning false and gets a fresh start.
                if (server is tEv)
                {
                    isRunning = server.DL();
                }

                // A fresh start goes through a worker thread and ends in OnInitialStart; an
                // already-running server skips the worker and gets the same callback at once, so
                // both paths end with the Running status.
                if (!isRunning)
                {
                    StartServer(true, false);
                }
                else
                {
                    OnInitialStart();
                }
            }
            catch (Exception ex)
            {
                LogError("Service", MkU.e(ex));
            }
            // Runs after the try, so the Load event is still raised when a setup step threw.
            base.OnLoad(e);
        }

        /// <summary>
        /// Created once, on first access, from the "RemotingForm" resources of this assembly;
        /// InitializeComponent reads it for its first button, so the field is already set for the
        /// later lines that use resourceManager directly.
        /// </summary>
        internal static System.Resources.ResourceManager Resources
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new System.Resources.ResourceManager("RemotingForm", typeof(ConfigForm).Assembly);
                }
                return resourceManager;
            }
        }
        
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            btStart = new System.Windows.Forms.ToolStripButton();
            btRestart = new System.Windows.Forms.ToolStripButton();
            btStop = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            btSave = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            btExit = new System.Windows.Forms.ToolStripButton();
            btHelp = new System.Windows.Forms.ToolStripButton();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            lbStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            tabControl = new System.Windows.Forms.TabControl();
            servicePage = new System.Windows.Forms.TabPage();
            boxService2 = new System.Windows.Forms.GroupBox();
            txStatus = new System.Windows.Forms.RichTextBox();
            statusMenu = new System.Windows.Forms.ContextMenuStrip(components);
            menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
            menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
            boxService1 = new System.Windows.Forms.GroupBox();
            cbRunAsService = new System.Windows.Forms.CheckBox();
            optionsPage = new System.Windows.Forms.TabPage();
            boxOther1 = new System.Windows.Forms.GroupBox();
            lbDeleteDays = new System.Windows.Forms.Label();
            nudDeleteDays = new DaysUpDown();
            cbDeleteLog = new System.Windows.Forms.CheckBox();
            lbRotateDays = new System.Windows.Forms.Label();
            nudRotateDays = new DaysUpDown();
            cbRotateLog = new System.Windows.Forms.CheckBox();
            fileTextbox = new System.Windows.Forms.TextBox();
            cbLogToFile = new System.Windows.Forms.CheckBox();
            fileLabel = new System.Windows.Forms.Label();
            lbLogMode = new System.Windows.Forms.Label();
            btBrowseLogFile = new System.Windows.Forms.Button();
            cbLogMode = new System.Windows.Forms.ComboBox();
            notifyIconMenu = new System.Windows.Forms.ContextMenu();
            menuStart = new System.Windows.Forms.MenuItem();
            menuSeparator1 = new System.Windows.Forms.MenuItem();
            menuStartServer = new System.Windows.Forms.MenuItem();
            menuRestartServer = new System.Windows.Forms.MenuItem();
            menuStopServer = new System.Windows.Forms.MenuItem();
            menuItem5 = new System.Windows.Forms.MenuItem();
            menuServerOptions = new System.Windows.Forms.MenuItem();
            menuHelp = new System.Windows.Forms.MenuItem();
            menuSeparator2 = new System.Windows.Forms.MenuItem();
            menuExit = new System.Windows.Forms.MenuItem();
            notifyIconApplication = new System.Windows.Forms.NotifyIcon(components);
            displayTimer = new System.Windows.Forms.Timer(components);
            remotePage = new System.Windows.Forms.TabPage();
            opts2 = new tkN();
            propgrid = new tEH();
            opts1 = new tEo();
            toolStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            tabControl.SuspendLayout();
            servicePage.SuspendLayout();
            boxService2.SuspendLayout();
            statusMenu.SuspendLayout();
            boxService1.SuspendLayout();
            optionsPage.SuspendLayout();
            boxOther1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudDeleteDays).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudRotateDays).BeginInit();
            remotePage.SuspendLayout();
            SuspendLayout();
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { btStart, btRestart, btStop, toolStripSeparator3, btSave, toolStripSeparator1, btExit, btHelp });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "f";
            toolStrip1.Size = new System.Drawing.Size(629, 25);
            toolStrip1.TabIndex = 39;
            toolStrip1.Text = "toolStrip1";
            // 
            // btStart
            // 
            btStart.Image = ((System.Drawing.Image)(Resources.GetObject("btStart_Image")));
            btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            btStart.Name = "btStart";
            btStart.Size = new System.Drawing.Size(51, 22);
            btStart.Tag = "Start";
            btStart.Text = Resources.GetString("btStart_Text");
            // 
            // btRestart
            // 
            btRestart.Enabled = false;
            btRestart.Image = ((System.Drawing.Image)(Resources.GetObject("btRestart_Image")));
            btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
            btRestart.Name = "btRestart";
            btRestart.Size = new System.Drawing.Size(63, 22);
            btRestart.Tag = "Restart";
            btRestart.Text = Resources.GetString("btRestart_Text");
            // btStop
            // 
            btStop.Enabled = false;
            btStop.Image = ((System.Drawing.Image)(Resources.GetObject("btStop_Image")));
            btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            btStop.Name = "btStop";
            btStop.Size = new System.Drawing.Size(51, 22);
            btStop.Tag = "Stop";
            btStop.Text = Resources.GetString("btStop_Text");
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btSave
            // 
            btSave.Enabled = false;
            btSave.Image = ((System.Drawing.Image)(resourceManager.GetObject("btSave_Image")));
            btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            btSave.Name = "btSave";
            btSave.Size = new System.Drawing.Size(100, 22);
            btSave.Tag = "Save Changes";
            btSave.Text = Resources.GetString("btSave_Text");
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btExit
            // 
            btExit.Image = ((System.Drawing.Image)(resourceManager.GetObject("btExit_Image")));
            btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
            btExit.Name = "btExit";
            btExit.Size = new System.Drawing.Size(45, 22);
            btExit.Tag = "Exit";
            btExit.Text = Resources.GetString("btExit_Text");
            // 
            // btHelp
            // 
            btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            btHelp.Image = ((System.Drawing.Image)(resourceManager.GetObject("btHelp_Image")));
            btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            btHelp.Name = "btHelp";
            btHelp.Size = new System.Drawing.Size(52, 22);
            btHelp.Tag = "Help";
            btHelp.Text = Resources.GetString("btHelp_Text");
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { lbStatusLabel });
            statusStrip1.Location = new System.Drawing.Point(0, 434);
            statusStrip1.Name = "V";
            statusStrip1.Size = new System.Drawing.Size(629, 22);
            statusStrip1.TabIndex = 41;
            statusStrip1.Text = "statusStrip1";
            // 
            // lbStatusLabel
            // 
            lbStatusLabel.Name = "lbStatusLabel";
            lbStatusLabel.Size = new System.Drawing.Size(39, 17);
            lbStatusLabel.Text = Resources.GetString("lbStatusLabel_Text");
            // 
            // tabControl
            // 
            tabControl.Controls.Add(remotePage);
            tabControl.Controls.Add(servicePage);
            tabControl.Controls.Add(optionsPage);
            tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl.Location = new System.Drawing.Point(0, 25);
            tabControl.Name = "T";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new System.Drawing.Size(629, 409);
            tabControl.TabIndex = 42;
            // 
            // ServicePage
            // 
            servicePage.Controls.Add(boxService2);
            servicePage.Controls.Add(boxService1);
            servicePage.Location = new System.Drawing.Point(4, 22);
            servicePage.Name = "D";
            servicePage.Padding = new System.Windows.Forms.Padding(3);
            servicePage.Size = new System.Drawing.Size(621, 383);
            servicePage.TabIndex = 0;
            servicePage.Text = Resources.GetString("tabService_Text");
            servicePage.UseVisualStyleBackColor = true;
            // 
            // boxService2
            // 
            boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            boxService2.Controls.Add(txStatus);
            boxService2.Location = new System.Drawing.Point(8, 64);
            boxService2.Name = "N";
            boxService2.Size = new System.Drawing.Size(605, 313);
            boxService2.TabIndex = 1;
            boxService2.TabStop = false;
            boxService2.Text = Resources.GetString("boxService2_Text");
            // 
            // txStatus
            // 
            txStatus.BackColor = System.Drawing.SystemColors.Window;
            txStatus.ContextMenuStrip = statusMenu;
            txStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            txStatus.Location = new System.Drawing.Point(3, 16);
            txStatus.Name = "l";
            txStatus.ReadOnly = true;
            txStatus.Size = new System.Drawing.Size(599, 294);
            txStatus.TabIndex = 0;
            txStatus.TabStop = false;
            txStatus.Text = "";
            // 
            statusMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { menuCopyStatus, menuClearStatus });
            statusMenu.Name = "ry";
            statusMenu.Size = new System.Drawing.Size(103, 48);
            // 
            // menuCopyStatus
            // 
            menuCopyStatus.Name = "menuCopyStatus";
            menuCopyStatus.Size = new System.Drawing.Size(102, 22);
            menuCopyStatus.Text = Resources.GetString("menuCopyStatus_Text");
            // 
            // menuClearStatus
            // 
            menuClearStatus.Name = "menuClearStatus";
            menuClearStatus.Size = new System.Drawing.Size(102, 22);
            menuClearStatus.Text = Resources.GetString("menuClearStatus_Text");
            // 
            // boxService1
            // 
            boxService1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            boxService1.Controls.Add(cbRunAsService);
            boxService1.Location = new System.Drawing.Point(8, 8);
            boxService1.Name = "K";
            boxService1.Size = new System.Drawing.Size(605, 50);
            boxService1.TabIndex = 0;
            boxService1.TabStop = false;
            boxService1.Text = Resources.GetString("boxService1_Text");
            // 
            // cbRunAsService
            // 
            cbRunAsService.AutoSize = true;
            cbRunAsService.Location = new System.Drawing.Point(12, 22);
            cbRunAsService.Name = "M";
            cbRunAsService.Size = new System.Drawing.Size(155, 17);
            cbRunAsService.TabIndex = 0;
            cbRunAsService.Text = Resources.GetString("cbRunAsService_Text");
            cbRunAsService.UseVisualStyleBackColor = true;
            // 
            // OptionsPage
            // 
            optionsPage.Controls.Add(boxOther1);
            optionsPage.Location = new System.Drawing.Point(4, 22);
            optionsPage.Name = "i";
            optionsPage.Size = new System.Drawing.Size(621, 383);
            optionsPage.TabIndex = 3;
            optionsPage.Text = Resources.GetString("tabOther_Text");
            optionsPage.UseVisualStyleBackColor = true;
            // 
            // boxOther1
            // 
            boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            boxOther1.Controls.Add(lbDeleteDays);
            boxOther1.Controls.Add(nudDeleteDays);
            boxOther1.Controls.Add(cbDeleteLog);
            boxOther1.Controls.Add(lbRotateDays);
            boxOther1.Controls.Add(nudRotateDays);
            boxOther1.Controls.Add(cbRotateLog);
            boxOther1.Controls.Add(fileTextbox);
            boxOther1.Controls.Add(cbLogToFile);
            boxOther1.Controls.Add(fileLabel);
            boxOther1.Controls.Add(lbLogMode);
            boxOther1.Controls.Add(btBrowseLogFile);
            boxOther1.Controls.Add(cbLogMode);
            boxOther1.Location = new System.Drawing.Point(8, 8);
            boxOther1.Name = "P";
            boxOther1.Size = new System.Drawing.Size(605, 166);
            boxOther1.TabIndex = 1;
            boxOther1.TabStop = false;
            boxOther1.Text = Resources.GetString("boxOther1_Text");
            // 
            // label9
            // 
            lbDeleteDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            lbDeleteDays.AutoSize = true;
            lbDeleteDays.Location = new System.Drawing.Point(295, 136);
            lbDeleteDays.Name = "yu";
            lbDeleteDays.Size = new System.Drawing.Size(29, 13);
            lbDeleteDays.TabIndex = 11;
            lbDeleteDays.Text = Resources.GetString("lbDeleteLog_Text");
            // 
            // nudDeleteDays
            // 
            nudDeleteDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            nudDeleteDays.Location = new System.Drawing.Point(235, 134);
            nudDeleteDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            nudDeleteDays.Maximum = new decimal(new int[] {
                999,
                0,
                0,
                0});
            nudDeleteDays.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                0});
            nudDeleteDays.Name = "yT";
            nudDeleteDays.Size = new System.Drawing.Size(57, 20);
            nudDeleteDays.TabIndex = 10;
            nudDeleteDays.Value = new decimal(new int[] {
                1,
                0,
                0,
                0});
            // 
            // cbDeleteLog
            // 
            cbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            cbDeleteLog.AutoSize = true;
            cbDeleteLog.Location = new System.Drawing.Point(90, 135);
            cbDeleteLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            cbDeleteLog.Name = "yD";
            cbDeleteLog.Size = new System.Drawing.Size(145, 17);
            cbDeleteLog.TabIndex = 9;
            cbDeleteLog.Text = Resources.GetString("cbDeleteLog_Text");
            cbDeleteLog.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            lbRotateDays.AutoSize = true;
            lbRotateDays.Location = new System.Drawing.Point(194, 110);
            lbRotateDays.Name = "yi";
            lbRotateDays.Size = new System.Drawing.Size(29, 13);
            lbRotateDays.TabIndex = 8;
            lbRotateDays.Text = "days";
            // 
            // numericUpDown1
            // 
            nudRotateDays.Location = new System.Drawing.Point(135, 108);
            nudRotateDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            nudRotateDays.Maximum = new decimal(new int[] {
                999,
                0,
                0,
                0});
            nudRotateDays.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                0});
            nudRotateDays.Name = "yK";
            nudRotateDays.Size = new System.Drawing.Size(56, 20);
            nudRotateDays.TabIndex = 7;
            nudRotateDays.Value = new decimal(new int[] {
                1,
                0,
                0,
                0});
            // 
            // cbRotateLog
            // 
            cbRotateLog.AutoSize = true;
            cbRotateLog.Location = new System.Drawing.Point(10, 109);
            cbRotateLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            cbRotateLog.Name = "yM";
            cbRotateLog.Size = new System.Drawing.Size(125, 17);
            cbRotateLog.TabIndex = 6;
            cbRotateLog.Text = Resources.GetString("cbRotateLog_Text");
            cbRotateLog.UseVisualStyleBackColor = true;
            // 
            // fileTextbox
            // 
            fileTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            fileTextbox.BackColor = System.Drawing.SystemColors.Window;
            fileTextbox.Location = new System.Drawing.Point(73, 79);
            fileTextbox.Name = "q";
            fileTextbox.Size = new System.Drawing.Size(492, 20);
            fileTextbox.TabIndex = 4;
            fileTextbox.TabStop = false;
            // 
            // cbLogToFile
            // 
            cbLogToFile.AutoSize = true;
            cbLogToFile.Location = new System.Drawing.Point(10, 53);
            cbLogToFile.Name = "H";
            cbLogToFile.Size = new System.Drawing.Size(112, 17);
            cbLogToFile.TabIndex = 2;
            cbLogToFile.Text = Resources.GetString("cbLogToFile_Text");
            cbLogToFile.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            fileLabel.AutoSize = true;
            fileLabel.Location = new System.Drawing.Point(41, 82);
            fileLabel.Name = "x";
            fileLabel.Size = new System.Drawing.Size(26, 13);
            fileLabel.TabIndex = 3;
            fileLabel.Text = Resources.GetString("fileLabel_Text");
            // 
            // label12
            // 
            lbLogMode.AutoSize = true;
            lbLogMode.Location = new System.Drawing.Point(9, 22);
            lbLogMode.Name = "j";
            lbLogMode.Size = new System.Drawing.Size(58, 13);
            lbLogMode.TabIndex = 0;
            lbLogMode.Text = Resources.GetString("label12_Text");
            // 
            // btBrowerLogFile
            // 
            btBrowseLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btBrowseLogFile.Location = new System.Drawing.Point(571, 77);
            btBrowseLogFile.Name = "S";
            btBrowseLogFile.Size = new System.Drawing.Size(28, 22);
            btBrowseLogFile.TabIndex = 5;
            btBrowseLogFile.Text = Resources.GetString("btBrowerLogFile_Text");
            btBrowseLogFile.UseVisualStyleBackColor = true;
            // 
            // cbLogMode
            // 
            cbLogMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbLogMode.FormattingEnabled = true;
            cbLogMode.Location = new System.Drawing.Point(73, 19);
            cbLogMode.Name = "yl";
            cbLogMode.Size = new System.Drawing.Size(153, 21);
            cbLogMode.TabIndex = 1;
            // 
            // notifyIconTool
            // 
            notifyIconMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { menuStart, menuSeparator1, menuStartServer, menuRestartServer, menuStopServer, menuItem5, menuServerOptions, menuHelp, menuSeparator2, menuExit });
            // 
            // menuStart
            // 
            menuStart.DefaultItem = true;
            menuStart.Index = 0;
            menuStart.Text = Resources.GetString("menubtStartApplication_Text");
            // 
            // menuItem8
            // 
            menuSeparator1.Index = 1;
            menuSeparator1.Text = "-";
            // 
            // menuStartServer
            // 
            menuStartServer.Index = 2;
            menuStartServer.Text = Resources.GetString("menubtStartServer_Text");
            // 
            // menuRestartServer
            // 
            menuRestartServer.Enabled = false;
            menuRestartServer.Index = 3;
            menuRestartServer.Text = Resources.GetString("menubtRestartServer_Text");
            // 
            // menuStopServer
            // 
            menuStopServer.Enabled = false;
            menuStopServer.Index = 4;
            menuStopServer.Text = Resources.GetString("menubtStopServer_Text");
            // 
            // menuItem5
            // 
            menuItem5.Index = 5;
            menuItem5.Text = Resources.GetString("menuItem5_Text");
            // 
            // menuServerOptions
            // 
            menuServerOptions.Index = 6;
            menuServerOptions.Text = Resources.GetString("menubtServerOptions_Text");
            // 
            // menuHelp
            // 
            menuHelp.Index = 7;
            menuHelp.Text = Resources.GetString("menubtHelp_Text");
            // 
            // menuItem1
            // 
            menuSeparator2.Index = 8;
            menuSeparator2.Text = "-";
            // 
            // menuExit
            // 
            menuExit.Index = 9;
            menuExit.Text = Resources.GetString("menubtExit_Text");
            // 
            // notifyIconApplication
            // 
            notifyIconApplication.ContextMenu = notifyIconMenu;
            notifyIconApplication.Text = Resources.GetString("notifyIconApplication_Text");
            notifyIconApplication.Visible = true;
            notifyIconApplication.DoubleClick += NotifyIcon_DoubleClick;
            notifyIconApplication.MouseUp += NotifyIcon_MouseUp;
            // 
            // displayTimer
            // 
            displayTimer.Enabled = true;
            // 
            // RemotePage
            // 
            remotePage.Controls.Add(opts1);
            remotePage.Controls.Add(opts2);
            remotePage.Controls.Add(propgrid);
            remotePage.Location = new System.Drawing.Point(4, 22);
            remotePage.Name = "rG";
            remotePage.Padding = new System.Windows.Forms.Padding(3);
            remotePage.Size = new System.Drawing.Size(621, 383);
            remotePage.TabIndex = 4;
            remotePage.Text = Resources.GetString("tabRemoting_Text");
            remotePage.UseVisualStyleBackColor = true;
            // 
            // opts2
            // 
            opts2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            opts2.Location = new System.Drawing.Point(8, 5);
            opts2.Margin = new System.Windows.Forms.Padding(0);
            opts2.Name = "rB";
            opts2.Size = new System.Drawing.Size(606, 107);
            opts2.TabIndex = 1;
            // 
            // propgrid
            // 
            propgrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            propgrid.Location = new System.Drawing.Point(8, 115);
            propgrid.Name = "rC";
            propgrid.Size = new System.Drawing.Size(606, 263);
            propgrid.TabIndex = 0;
            // 
            // opts1
            // 
            opts1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            opts1.Location = new System.Drawing.Point(8, 5);
            opts1.Margin = new System.Windows.Forms.Padding(0);
            opts1.Name = "rO";
            opts1.Size = new System.Drawing.Size(606, 107);
            opts1.TabIndex = 2;
            // 
            // FormMain
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(629, 456);
            Controls.Add(tabControl);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip1);
            Icon = ((System.Drawing.Icon)(resourceManager.GetObject("$this.Icon")));
            Name = "tED";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
            WindowState = System.Windows.Forms.FormWindowState.Minimized;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            tabControl.ResumeLayout(false);
            servicePage.ResumeLayout(false);
            boxService2.ResumeLayout(false);
            statusMenu.ResumeLayout(false);
            boxService1.ResumeLayout(false);
            boxService1.PerformLayout();
            optionsPage.ResumeLayout(false);
            boxOther1.ResumeLayout(false);
            boxOther1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudDeleteDays).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudRotateDays).EndInit();
            remotePage.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }
        
        #region "Form Events"
        
        /// <summary>
        /// Reads the resourceManager field rather than Resources, which works only because
        /// InitializeComponent has already created it. Enum.GetNames lists names in order of value,
        /// so the combo index equals the TraceLevel value (Off is 0, Verbose is 4). Events are
        /// attached only after InitializeComponent, so the designer's initial values don't trigger
        /// SetDirty.
        /// </summary>
        private void InitializeForm()
        {
            // Set icon
            notifyIconApplication.Icon = (System.Drawing.Icon)resourceManager.GetObject("$this.Icon");
            
            // LogMode
            cbLogMode.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));
            
            // Add events
            AddEvents();
        }
        
        /// <summary>
        /// Removing first keeps repeated calls, such as a second OnLoad, from stacking several tEq
        /// listeners in the shared static Trace.Listeners collection.
        /// </summary>
        private static void AddTraceListener()
        {
            // Remove Listener
            RemoveTraceListener();
            // Add Listener
            tEq boxListener = new tEq();
            System.Diagnostics.Trace.Listeners.Add(boxListener);
        }

        /// <summary>
        /// Stops at the first tEq it finds; the listener is closed before it is removed, and break
        /// ends the loop over indexes that have just shifted. If two were present, one remains.
        /// </summary>
        private static void RemoveTraceListener()
        {
            for (int i = 0; i < System.Diagnostics.Trace.Listeners.Count; i++)
            {
                if (System.Diagnostics.Trace.Listeners[i] is tEq)
                {
                    System.Diagnostics.Trace.Listeners[i].Close();
                    System.Diagnostics.Trace.Listeners.RemoveAt(i);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Tray menu items and toolbar buttons with the same role share one handler, so the tray
        /// and the window behave alike.
        /// </summary>
        private void AddEvents()
        {
            this.displayTimer.Tick += DisplayTimer_Tick;
            this.menuStartServer.Click += StartServer_Click;
            this.menuRestartServer.Click += RestartServer_Click;
            this.menuStopServer.Click += StopServer_Click;
            this.menuServerOptions.Click += ServerOptions_Click;
            this.menuExit.Click += Exit_Click;
            this.menuHelp.Click += Help_Click;
            this.menuStart.Click += MenuStart_Click;
            this.btStart.Click += StartServer_Click;
            this.btRestart.Click += RestartServer_Click;
            this.btStop.Click += StopServer_Click;
            this.btSave.Click += Save_Click;
            this.btExit.Click += Exit_Click;
            this.btHelp.Click += Help_Click;
            this.cbRunAsService.CheckedChanged += RunAsService_CheckedChanged;
            this.menuCopyStatus.Click += CopyStatus_Click;
            this.menuClearStatus.Click += ClearStatus_Click;
            this.cbLogMode.SelectedIndexChanged += LogMode_SelectedIndexChanged;
            this.cbLogToFile.CheckedChanged += LogToFile_CheckedChanged;
            this.fileTextbox.TextChanged += LogFile_TextChanged;
            this.btBrowseLogFile.Click += BrowseLogFile_Click;
            this.cbRotateLog.CheckedChanged += RotateLog_CheckedChanged;
            this.nudRotateDays.ValueTextChanged += RotateDays_Changed;
            this.cbDeleteLog.CheckedChanged += DeleteLog_CheckedChanged;
            this.nudDeleteDays.ValueTextChanged += DeleteDays_Changed;
        }
        
        /// <summary>
        /// components owns the tray icon, the timer and the status context menu, so disposing it
        /// also removes the icon from the tray.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on the UI thread at the timer's default 100 ms interval, because
        /// InitializeComponent sets no Interval.
        /// </summary>
        private void DisplayTimer_Tick(Object sender, EventArgs e)
        {
            // Each string tEq.G() returns is appended in order, one line per message.
            IList<string> buffer = tEq.G();
            foreach (string message in buffer)
            {
                txStatus.AppendText(message + System.Environment.NewLine);
                int x = 1000 - (txStatus.Lines.Length);
                if (x < 0)
                {
                    Array.Copy(txStatus.Lines, -x, this.lineBuffer, 0, 1000);
                    txStatus.Lines = this.lineBuffer;
                }
                // Selecting the last character and scrolling to it keeps the newest message in
                // view after each append.
                txStatus.SelectionStart = txStatus.TextLength - 1;
                txStatus.SelectionLength = 1;
                txStatus.ScrollToCaret();
            }
        }
        
        private void MenuStart_Click(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Marks the server as wanted before starting, so a later Save restarts it instead of only
        /// rebuilding it; StartServer does nothing while isRunning is true.
        /// </summary>
        private void StartServer_Click(Object sender, EventArgs e)
        {
            //start the service and set to service page
            serviceRequested = true;
            StartServer(false, false);
        }

        private void RestartServer_Click(Object sender, EventArgs e)
        {
            //restart the service and set to service page
            RestartServer();
        }

        /// <summary>
        /// Clearing serviceRequested first means a later Save rebuilds the server without starting
        /// it.
        /// </summary>
        private void StopServer_Click(Object sender, EventArgs e)
        {
            //stop the service and set to events page
            serviceRequested = false;
            StopServer(false);
        }

        /// <summary>
        /// When SaveSettings returns false nothing else runs. On success the server is restarted if
        /// wanted; otherwise only CreateServer runs, which replaces the instance only if none
        /// exists or its type differs while nothing is running.
        /// </summary>
        private void Save_Click(Object sender, EventArgs e)
        {
            //save changes to disk
            if (SaveSettings())
            {
                //restart service if it should run
                if (serviceRequested)
                {
                    RestartServer();
                }
                else
                {
                    CreateServer();
                }

                UpdateUI();
            }
        }
        
        /// <summary>
        /// When the server is a tWj and server.DL() returns true, disposal is left to
        /// OnStoppedForExit after the background stop succeeds; otherwise the form is disposed at
        /// once. Closing the window never reaches this handler, because OnClosing only hides it.
        /// </summary>
        private void Exit_Click(Object sender, EventArgs e)
        {
            //exit application, ask first
            if (Ask(this, Resources.GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
            {
                // && stops at the first false operand, so DL() is called only on a tWj.
                if (server is tWj && server.DL())
                {
                    StopServer(true);
                }
                else
                {
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Process.Start hands the resource string to the shell, which opens it with whatever
        /// program is registered for it.
        /// </summary>
        private void Help_Click(Object sender, EventArgs e)
        {
            //open help
            System.Diagnostics.Process.Start(Resources.GetString("MESSAGE_HELP"));
        }
        
        /// <summary>
        /// Brings back a window that OnClosing hid or that started minimized.
        /// </summary>
        private void ServerOptions_Click(Object sender, EventArgs e)
        {
            ShowWindow();
        }
        
        private void NotifyIcon_DoubleClick(object sender, System.EventArgs e)
        {
        }
        
        /// <summary>
        /// The service status is checked on every mouse release over the tray icon, and only when
        /// the run-as-service box is checked.
        /// </summary>
        private void NotifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //mark as running if the windows service is active
            if (cbRunAsService.Checked)
            {
                ServiceController[] c = ServiceController.GetServices();
                
                for (int i = 0; i < c.Length; i++)
                {
                    ServiceController service = c[i];
                    // Any status other than Stopped counts, so a service that is starting,
                    // stopping or paused is also shown as Running.
                    if (service.ServiceName.Equals(EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME) && service.Status != ServiceControllerStatus.Stopped)
                    {
                        // break ends the scan at the first matching service.
                        OnServiceDetected();
                        break;
                    }
                }
            }
        }

        private void RunAsService_CheckedChanged(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
        }
        
        private void ClearStatus_Click(Object sender, EventArgs e)
        {
            if (Ask(this, AppStrings.MessageClearLogs, MessageBoxButtons.YesNo, DialogResult.Yes))
            {
                txStatus.Text = "";
            }
        }

        /// <summary>
        /// Copies the selection if there is one, otherwise the whole log; when the box is empty the
        /// clipboard is cleared so no stale text remains there.
        /// </summary>
        private void CopyStatus_Click(Object sender, EventArgs e)
        {
            if (txStatus.SelectedText.Length > 0)
            {
                System.Windows.Forms.Clipboard.SetText(txStatus.SelectedText);
            }
            else if (txStatus.Text.Length > 0)
            {
                System.Windows.Forms.Clipboard.SetText(txStatus.Text);
            }
            else
            {
                System.Windows.Forms.Clipboard.Clear();
            }
        }
        
        private void LogMode_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
        }

        /// <summary>
        /// The rotate and delete boxes follow the master box. Setting them can raise their own
        /// CheckedChanged handlers, which also call SetDirty and UpdateFileOptions; both boxes are
        /// set before UpdateFileOptions runs here, so it sees the final values.
        /// </summary>
        private void LogToFile_CheckedChanged(object sender, System.EventArgs e)
        {
            //enable or disable file option widgets
            cbRotateLog.Checked = cbLogToFile.Checked;
            cbDeleteLog.Checked = cbLogToFile.Checked;
            SetDirty();
            UpdateFileOptions();
        }

        private void LogFile_TextChanged(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
        }

        /// <summary>
        /// The dialog opens in the folder of the current path. For a bare name such as "log.txt",
        /// GetDirectoryName yields an empty string and the current directory is used instead.
        /// </summary>
        private void BrowseLogFile_Click(Object sender, EventArgs e)
        {
            //choose a file location
            SaveFileDialog openFileDialog1 = new SaveFileDialog();
			
			if (!String.IsNullOrEmpty(fileTextbox.Text))
				openFileDialog1.InitialDirectory = Path.GetDirectoryName(fileTextbox.Text);

			if (String.IsNullOrEmpty(openFileDialog1.InitialDirectory))
				openFileDialog1.InitialDirectory = Directory.GetCurrentDirectory();

			// With CreatePrompt on and CheckFileExists off, a file that doesn't exist yet is
			// accepted once the user confirms creating it, but its folder must already exist.
			openFileDialog1.CreatePrompt = true;
			openFileDialog1.CheckFileExists = false;
			openFileDialog1.CheckPathExists = true;
			openFileDialog1.DefaultExt = "*.txt";
			openFileDialog1.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			openFileDialog1.FilterIndex = 0;
			
           if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                fileTextbox.Text = openFileDialog1.FileName;
                SetDirty();
            }
        }

        private void RotateLog_CheckedChanged(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
            UpdateFileOptions();
        }

        /// <summary>
        /// Wired to DaysUpDown.ValueTextChanged, so it fires while the user types, not only when
        /// the value is committed.
        /// </summary>
        private void RotateDays_Changed(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
        }

        private void DeleteLog_CheckedChanged(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
            UpdateFileOptions();
        }

        private void DeleteDays_Changed(object sender, System.EventArgs e)
        {
            //update ui
            SetDirty();
        }
        #endregion
        
        /// <summary>
        /// Except at Windows shutdown, closing only hides the window and cancels the close, so the
        /// form and its tray icon stay alive. Leaving the application otherwise goes through
        /// Exit_Click, which calls Dispose.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
        	// Only FormClosingEventArgs carries a CloseReason; any other CancelEventArgs takes the
        	// hide path.
        	FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
        	if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
        	{
        		base.OnClosing(e);
        		return;
        	}

        	this.Hide();
        	// Once hidden and off the taskbar, the form can be reached only through the tray icon
        	// menu.
        	this.ShowInTaskbar = false;
        	// Cancel is set before base.OnClosing, so Closing subscribers already see the close as
        	// cancelled.
        	e.Cancel = true;
        	base.OnClosing(e);
        }

        private static void ShowError(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        /// <summary>
        /// Returns true only when the pressed button equals expected.
        /// </summary>
        private static bool Ask(IWin32Window owner, string message, MessageBoxButtons buttons, DialogResult expected)
        {
        	return MessageBox.Show(owner, message, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Information) == expected;
        }
        
        /// <summary>
        /// Setting WindowState to Normal is needed because the form is created minimized; Show
        /// alone would leave it minimized.
        /// </summary>
        private void ShowWindow()
        {
            Show();
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Activate();
            BringToFront();
            Invalidate(true);
        }
        
        /// <summary>
        /// Example: isRunning true and isBusy false enables Restart and Stop and disables Start,
        /// while any busy phase disables all three. The tray items mirror the toolbar buttons.
        /// </summary>
        private void UpdateButtons()
        {
            //start button
            btStart.Enabled = menuStartServer.Enabled = !isRunning && !isBusy;
            //restart button
            btRestart.Enabled = menuRestartServer.Enabled = isRunning && !isBusy;
            //stop button
            btStop.Enabled = menuStopServer.Enabled = isRunning && !isBusy;
            //save button
            btSave.Enabled = isDirty;
        }
        
        /// <summary>
        /// Each control depends on the one above it. With log-to-file unchecked every file control
        /// is off, and a day box turns on only when its own check box is both enabled and checked.
        /// </summary>
        private void UpdateFileOptions()
        {
            //file textbox
            fileTextbox.Enabled = cbLogToFile.Checked;
            //file searchbutton
            btBrowseLogFile.Enabled = cbLogToFile.Checked;
            //rotate
            cbRotateLog.Enabled = cbLogToFile.Checked;
            //days
            nudRotateDays.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
            //days text
            lbRotateDays.Enabled = cbRotateLog.Enabled;
            //delete
            cbDeleteLog.Enabled = cbLogToFile.Checked;
            //delete days
            nudDeleteDays.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
            //delete text
            lbDeleteDays.Enabled = cbDeleteLog.Enabled;
        }

        private void UpdateMenu()
        {
            //options menu item
            menuServerOptions.Enabled = !isBusy;
        }

        /// <summary>
        /// Leads to the same state as OnStarted, but is reached when a running Windows service is
        /// found rather than after a start made by this form.
        /// </summary>
        private void OnServiceDetected()
        {
            SetStatus(AppStrings.Running);
            isBusy = false;
            isRunning = true;
            UpdateUI();
        }

        /// <summary>
        /// Calls from other threads are marshalled with Invoke, which blocks until the UI thread
        /// has updated the labels.
        /// </summary>
        private void SetStatus(String status)
        {
            if (InvokeRequired)
            {
                Invoke(new String2Void(SetStatusText), status);
                return;
            }
            SetStatusText(status);
        }

        /// <summary>
        /// Matches SetStatusText's signature so it can be passed to Invoke.
        /// </summary>
        private delegate void String2Void(String x);

        /// <summary>
        /// The one refresh point after any flag change; the three updates only read state, so their
        /// order doesn't matter.
        /// </summary>
        private void UpdateUI()
        {
            UpdateButtons();
            UpdateMenu();
            UpdateFileOptions();
        }


        /// <summary>
        /// Static, so every instance shares it and all calls this form makes to tWG.G and tWG.j are
        /// serialized.
        /// </summary>
        private static object logLock = new object();

        /// <summary>
        /// Example: source "Save Settings" with message m is written as "Error: Save Settings, m".
        /// </summary>
        private void LogError(string source, string message)
        {
            lock (logLock)
            {
                tWG.G(String.Format("Error: {0}, {1}", source, message));
            }
        }
        
        private void LogInfo(string message)
        {
        	lock(logLock)
            {
                tWG.j(message);
            }
        }

        /// <summary>
        /// Must run on the UI thread, which SetStatus ensures; the tray tooltip shows the service
        /// name followed by the status.
        /// </summary>
        private void SetStatusText(string status)
        {
            notifyIconApplication.Text = AppStrings.TitleWithStatus(status);
            lbStatusLabel.Text = status;
        }

        private bool ValidateSettings()
        {
            bool a = true;
            return a;
        }

        /// <summary>
        /// The steps run in a fixed order. Pending edits are saved and applied before validation,
        /// and the status and isBusy change before the worker thread starts, so no button can begin
        /// a second run meanwhile. initial picks only the success callback; every failure goes to
        /// OnStartFailed.
        /// </summary>
        private void StartServer(bool initial, bool restarting)
        {
            //start service
            if (!isRunning)
            {
                if (isDirty)
                {
                    SaveSettings();
                }

                ApplySettings();

                if (!ValidateSettings())
                {
                    return;
                }

                if (restarting)
                {
                    OnRestarting();
                }
                else
                {
                    OnStarting();
                }

                if (initial)
                {
                    new ServerWorker(this, OnInitialStart, OnStartFailed, this.server).Start();
                }
                else
                {
                    new ServerWorker(this, OnStarted, OnStartFailed, this.server).Start();
                }
            }
        }

        /// <summary>
        /// Does nothing unless isRunning is true; exit picks OnStoppedForExit, which disposes the
        /// form, instead of OnStopped.
        /// </summary>
        private void StopServer(bool exit)
        {
            //stop service
            if (isRunning)
            {
                OnStopping();

                if (exit)
                {
                    new ServerWorker(this, OnStoppedForExit, this.OnStopFailed, this.server).Stop();
                }
                else
                {
                    new ServerWorker(this, this.OnStopped, this.OnStopFailed, this.server).Stop();
                }
            }
        }

        /// <summary>
        /// The stop-then-start path runs whether or not isRunning is set. A successful stop goes to
        /// OnStoppedForRestart, which starts again; a failed stop goes to OnStopFailed, and no
        /// start follows. Without serviceRequested, StartServer runs, and it does nothing while
        /// isRunning is true.
        /// </summary>
        private void RestartServer()
        {
        	//restart service
            if (ValidateSettings())
            {
                if (serviceRequested)
                {
                    OnRestarting();
                    new ServerWorker(this, OnStoppedForRestart, this.OnStopFailed, this.server).Stop();
                }
                else
                {
                    this.StartServer(false, false);
                }
            }
        }
        
        /// <summary>
        /// A candidate is built on every call but kept only when no server exists yet, or when its
        /// type differs from the current one and nothing is running; otherwise it is discarded and
        /// the current instance keeps its handlers.
        /// </summary>
        private void CreateServer()
        {
            bool nt = false;
            tWI browser = null;
            if (nt)
            {
                browser = new tEG(args);
            }
            else
            {
                browser = new tEv(args);
            }

            //determine switch browsers
            if (server == null || (browser.GetType() != server.GetType() && !isRunning))
            {
                // The old instance receives the same two handlers through DL and DJ and then a
                // DX() call before the field is replaced; the new instance receives them through
                // Du and DN.
                if (server != null)
                {
                    server.DL(Server_Started);
                    server.DJ(Server_Stopped);
                    server.DX();
                }

                server = browser;
                server.Du(Server_Started);
                server.DN(Server_Stopped);
            }
        }

        private void LoadSettings()
        {
        }

        /// <summary>
        /// Returns false without saving when CheckSettings fails, so callers skip the restart; an
        /// exception is logged, shown to the user and also yields false.
        /// </summary>
        private bool SaveSettings()
        {
            //save settings
            if (!CheckSettings())
            {
                return false;
            }

            try
            {
                return true;
            }
            catch (Exception e)
            {
                LogError("Save Settings", (e.Message ?? ""));
                ShowError(this, AppStrings.MessageSaveError);
                return false;
            }
        }

        private void ApplySettings()
        {
        }

        private bool CheckSettings()
        {
            bool a = true;

            return a;
        }

        /// <summary>
        /// Attached to each server instance in CreateServer; the text is passed to tWG.j under
        /// logLock.
        /// </summary>
        private void Server_Started(Object sender, EventArgs e)
        {
            //Events web server started
            LogInfo(AppStrings.WebServerStarted);
        }
        
        private void Server_Stopped(Object sender, EventArgs e)
        {
            //Events web server stopped
            LogInfo(AppStrings.WebServerStopped);
        }

        /// <summary>
        /// Success callback for the start made from OnLoad; it leads to the same state as any other
        /// start.
        /// </summary>
        private void OnInitialStart()
        {
			OnStarted();
        }

        /// <summary>
        /// Each of the three ...ing methods sets the status text and isBusy and then refreshes, so
        /// every button stays disabled until a callback clears isBusy.
        /// </summary>
        private void OnStarting()
        {
            SetStatus(AppStrings.Starting); //STARTING
            isBusy = true;
            UpdateUI();
        }

        private void OnRestarting()
        {
            SetStatus(AppStrings.Restarting); //RESTARTING
            isBusy = true;
            UpdateUI();
        }

        private void OnStopping()
        {
            SetStatus(AppStrings.Stopping); //STOPPING
            isBusy = true;
            UpdateUI();
        }

        private void OnStarted()
        {
            SetStatus(AppStrings.Running); //RUNNING
            isBusy = false;
            isRunning = true;
            UpdateUI();
        }
        
        /// <summary>
        /// A failed start is handled as a finished stop: the flags are cleared, serviceRequested is
        /// dropped and the status shows Stopped.
        /// </summary>
        private void OnStartFailed()
        {
            OnStopDone(false);
        }

        private void OnStopped()
        {
            OnStopDone(false);
        }

        /// <summary>
        /// Disposing the form also disposes components, which removes the tray icon.
        /// </summary>
        private void OnStoppedForExit()
        {
            //stop done, force exit
            Dispose();
        }

        private void OnStoppedForRestart()
        {
            OnStopDone(true);
        }
            
        /// <summary>
        /// Example of a restart: isBusy and isRunning become false, the status reads Restarting,
        /// CreateServer may now swap the instance because nothing runs, and StartServer(false,
        /// true) sets busy again and starts a worker. Without a restart, serviceRequested is
        /// cleared and the UI shows Stopped.
        /// </summary>
        private void OnStopDone(bool restart)
        {
            //stop or restart done
            isBusy = false;
            isRunning = false;

            if (restart)
            {
                SetStatus(AppStrings.Restarting); //RESTARTING
            }
            else
            {
                serviceRequested = false;
                SetStatus(AppStrings.Stopped); //STOPPED
                UpdateUI();
            }

            // Runs in both cases, so the next start uses whatever instance CreateServer keeps.
            CreateServer();

            //start again
            if (restart)
            {
                StartServer(false, true);
            }
        }

        /// <summary>
        /// isRunning keeps its value, so Restart and Stop become available again once isBusy is
        /// cleared.
        /// </summary>
        private void OnStopFailed()
        {
            LogError("Service", AppStrings.CouldNotStop());
            isBusy = false;
            UpdateUI();
        }

        /// <summary>
        /// Enables Save directly as well as setting isDirty, so the button turns on without a full
        /// UpdateUI.
        /// </summary>
        private void SetDirty()
        {
            if (!isLoading)
            {
                btSave.Enabled = true;
				isDirty = true;
            }
        }

        #region "Join Error Handling"

        /// <summary>
        /// Runs one server start or stop on its own thread and reports back through the form's
        /// ISynchronizeInvoke, so onSuccess and onFailure execute on the UI thread. Invoke is
        /// synchronous, so the worker thread waits until the callback has finished.
        /// </summary>
        sealed class ServerWorker
        {
            private MethodInvoker onSuccess;
            private MethodInvoker onFailure;
            private ISynchronizeInvoke invoker;
            private tWI server;

            public ServerWorker(ISynchronizeInvoke invoker, MethodInvoker onSuccess, MethodInvoker onFailure, tWI server)
            {
                this.invoker = invoker;
                this.onSuccess = onSuccess;
                this.onFailure = onFailure;
                this.server = server;
            }

            /// <summary>
            /// Returns as soon as the thread has started. Only a failure to create or start the
            /// thread is caught here; it is passed to tWG.F with the CouldNotStop text, and no
            /// callback runs.
            /// </summary>
            public void Stop()
            {
                try
                {
                    System.Threading.Thread stopThread = new System.Threading.Thread(StopThread);
                    stopThread.Start();
                }
                catch (Exception ex)
                {
                    tWG.F(AppStrings.CouldNotStop(), ex);
                }
            }

            /// <summary>
            /// Works like Stop, but the thread calls server.DN(), and a thread that can't be
            /// started is passed to tWG.F with the CouldNotStart text; no callback runs.
            /// </summary>
            public void Start()
            {
                try
                {
                    System.Threading.Thread startThread = new System.Threading.Thread(StartThread);
                    startThread.Start();
                }
                catch (Exception ex)
                {
                    tWG.F(AppStrings.CouldNotStart(), ex);
                }
            }

            /// <summary>
            /// A true result from server.DX() invokes onSuccess. A false result logs and invokes
            /// onFailure if one was given; with none, nothing is invoked and the form's isBusy
            /// stays set.
            /// </summary>
            private void StopThread()
            {
                try
                {
                    if (server.DX())
                    {
                        invoker.Invoke(onSuccess, null);
                        return;
                    }
                    else if (onFailure != null)
                    {
                        tWG.G("Could not stop listener.");
                        invoker.Invoke(onFailure, null);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from DX() or from the success callback ends up here. The
                    // failure callback is then tried, and any error it raises, such as Invoke on a
                    // disposed form, is swallowed so the thread ends quietly.
                    tWG.F("Could not stop listener.", ex);

                    if (onFailure != null)
                    {
                        try
                        {
                            invoker.Invoke(onFailure, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors StopThread, with server.DN() as the call and the CouldNotStart text in the
            /// log.
            /// </summary>
            private void StartThread()
            {
                try
                {
                    if (server.DN())
                    {
                        invoker.Invoke(onSuccess, null);
                        return;
                    }
                    else if (onFailure != null)
                    {
                        tWG.G(AppStrings.CouldNotStart());
                        invoker.Invoke(onFailure, null);
                    }
                }
                catch (Exception ex)
                {
                    tWG.F(AppStrings.CouldNotStart(), ex);

                    if (onFailure != null)
                    {
                        try
                        {
                            invoker.Invoke(onFailure, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }		

        #endregion
                
        #region "Application Classes"
    
        /// <summary>
        /// Names used as settings keys, status texts and user messages; they are public static
        /// fields rather than constants, so any code can reassign them.
        /// </summary>
        public sealed class AppStrings
        {
            public static String RunAsService = "RunAsService";
            public static String MaxConnections = "MaxConnections";
            public static String UsePlain = "UsePlain";
            public static String PlainPort = "PlainPort";
            public static String UseSSL = "UseSSL";
            public static String SSLPort = "SSLPort";
            public static String SSLCertstore = "SSLCertstore";
            public static String SSLCertSubject = "SSLCertSubject";
            public static String SSLCertPassword = "SSLCertPassword";
            public static String AuthType = "AuthType";
            public static String LogMode = "LogMode";
            public static String AllowLogFile = "AllowLogFile";
            public static String LogFile = "LogFile";
            public static String RotateLog = "RotateLog";
            public static String RotateLogDays = "RotateLogDays";
            public static String DeleteLog = "DeleteLog";
            public static String DeleteLogDays = "DeleteLogDays";
            public static String RequestClientCert = "RequestClientCert";

            // Status Strings
            public static String Starting = "Starting";
            public static String Restarting = "Restarting";
            public static String Stopping = "Stopping";
            public static String Running = "Running";
            public static String Stopped = "Stopped";
            public static String WebServerStarted = "Web server started.";
            public static String WebServerStopped = "Web server stopped.";
            public static String ServiceStarted = "Win32 Service started.";
            
            // Message Strings
            public static String MessageClearLogs = "Are you sure you want to clear logs?";
            public static String MessageEnablePort = "Please enable the Plain Text port or SSL port.";
            public static String MessageSaveError = "Exception while saving settings.";
            public static String MessageLoadError = "Exception while loading settings.";

            /// <summary>
            /// Example: for status "Running" the result is the service name followed by "
            /// (Running)", which SetStatusText uses for the tray tooltip.
            /// </summary>
            public static String TitleWithStatus(String status)
            {
                string b = String.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
                return b;
            }

            public static String CouldNotStart()
            {
                string b = String.Format("Could not start {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
                return b;
            }

            public static String CouldNotStop()
            {
                string b = String.Format("Could not stop {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
                return b;
            }
        }

		/// <summary>
		/// NumericUpDown raises ValueChanged only after typed text is committed to Value.
		/// Overriding OnTextBoxTextChanged raises ValueTextChanged on every text change, before the
		/// base handling, so typing a day count marks the settings dirty at once.
		/// </summary>
		private sealed class DaysUpDown : NumericUpDown
		{
			public event EventHandler ValueTextChanged;
			protected override void OnTextBoxTextChanged(Object sender, EventArgs e)
			{
				if (ValueTextChanged != null) ValueTextChanged(sender, e);
				base.OnTextBoxTextChanged(sender, e);
			}
		}

        #endregion
    }
}
