/*
 * Runs a tray-resident Windows Forms window that starts, stops and restarts a remoting server,
 * either in-process (WinFormServer) or as a Windows service (WinFormService), and edits its log
 * options. The constructor builds the controls and hooks their handlers. OnLoad then installs the
 * trace listener, picks the server type from cbRunAsService and starts it unless it is already
 * running. Toolbar buttons and tray menu items share the same handlers; each start or stop goes
 * through MonitorThreads, which calls the server on a worker thread and reports back on the UI
 * thread. The flags fServiceRunning, fServicePending and fModified then drive which controls
 * UpdateControls enables, while a timer copies trace messages into the status box.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.ServiceProcess;

using EvdeFen.ODBC.Remoting;

namespace obritec
{
    class WinFormGui : System.Windows.Forms.Form
    {
        /// <summary>
        /// Delegate shape for SetStatusText, so UpdateStatus can marshal a status string onto the
        /// UI thread through Invoke.
        /// </summary>
        private delegate void UpdateStatusLabel(string statusMessage);

        /// <summary>
        /// Upper bound on the lines kept in logStatusBox; OnTimer_Tick trims older lines once the
        /// box exceeds it.
        /// </summary>
        private const int MAX_MESSAGES = 1000;

        private System.Windows.Forms.ToolStrip toolbarMain;
        /// <summary>
        /// Container that owns menuLog, notifyIconApplication and timer1, so Dispose releases them
        /// together.
        /// </summary>
        private IContainer components = null;
        private ToolStripButton btStart;
        private ToolStripButton btRestart;
        private ToolStripButton btStop;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton btSave;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btExit;
        private ToolStripButton btHelp;
        private StatusStrip statusBar;
        private ToolStripStatusLabel lbStatusLabel;
        private TabControl tabs;
        private TabPage tabService;
        private TabPage tabOther;
        private GroupBox boxService1;
        private CheckBox cbRunAsService;
        private GroupBox boxService2;
        private RichTextBox logStatusBox;
        private GroupBox boxOther1;
        private TextBox txtLogFile;
        private CheckBox cbLogToFile;
        private Label lbFileExt;
        private Label label12;
        private Button btBrowseLog;
        private ContextMenu notifyIconMenu;
        private MenuItem menubtStartApplication;
        private MenuItem menuItem3;
        private MenuItem menubtStartServer;
        private MenuItem menubtRestartServer;
        private MenuItem menubtStopServer;
        private MenuItem menuItem5;
        private MenuItem menubtServerOptions;
        private MenuItem menubtHelp;
        private MenuItem menuItem4;
        private MenuItem menubtExit;
        private NotifyIcon notifyIconApplication;
        private Label lbDeleteLog;
        private NumericUpDownEx numDeleteLogPeriodDays;
        private CheckBox cbDeleteLog;
        private Label lbRotateLogPeriodDays;
        private NumericUpDownEx rotateLogPeriodDays;
        private CheckBox cbRotateLog;
        /// <summary>
        /// Enabled in InitializeComponent with the default Timer interval, so OnTimer_Tick polls
        /// the trace listener about every 100 ms on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private ComboBox cbLogType;
        /// <summary>
        /// The current server, replaced only by InitializeServer; its ServiceClose and ServiceIdled
        /// events are subscribed to this form's handlers.
        /// </summary>
        private TextServer server;
        private ContextMenuStrip menuLog;
        private ToolStripMenuItem menuCopyStatus;
        private ToolStripMenuItem menuClearStatus;
        private TabPage tabRemoting;
        private RemotingLog remotingLog1;
        private RemotingSettings remotingSettings1;
        private RemotingSecurity remotingSecurity1;
        /// <summary>
        /// Lazily created by the Resources property; several designer lines read this field
        /// directly, so they depend on Resources having been read first.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// True while the server is meant to be running. btSave_Click and RestartServer use it to
        /// choose between a stop-then-start cycle and a plain start; it starts true, stop clears it
        /// and start sets it.
        /// </summary>
        private bool fLoading = true;

        /// <summary>
        /// Reused buffer of exactly MAX_MESSAGES entries, so trimming the status box allocates no
        /// new array on each tick.
        /// </summary>
        String[] initRowText = new string[MAX_MESSAGES];
        /// <summary>
        /// Handed to the server constructors; the parameterless constructor passes null, which
        /// replaces this empty default.
        /// </summary>
        string[] launchArgs = new string[0];
        /// <summary>
        /// Set once a start succeeds and cleared when a stop completes, or when a start fails
        /// through OnActivateError; a failed stop (OnError) leaves it set.
        /// </summary>
        bool fServiceRunning = false;
        /// <summary>
        /// True between a Display* call and its MonitorThreads callback; while set, UpdateMenus
        /// disables start, stop and restart, and UpdateOptionsMenu disables the options item.
        /// </summary>
        bool fServicePending = false;
        /// <summary>
        /// Set by MakeConfigDirty when the user edits an option; it enables btSave, and
        /// StartApplication saves first when it is set.
        /// </summary>
        bool fModified = false;
        /// <summary>
        /// While true, MakeConfigDirty ignores control changes, so filling controls from stored
        /// settings does not mark the configuration as modified.
        /// </summary>
        bool fLoadingSettings = false;

        /// <summary>
        /// Chains to the main constructor with no launch arguments.
        /// </summary>
        public WinFormGui()
            : this(null)
        {
        }

        public WinFormGui(String[] args)
            : base()
        {
            // Must run first, because InitializeMembers and SetupEventHandlers touch the controls
            // and the resourceManager field it populates.
            InitializeComponent();
            launchArgs = args;
            try
            {
                InitializeMembers();
            }
            catch (Exception exInit)
            {
                // Setup errors are logged rather than thrown, so the window still opens and can
                // report the failure.
                UpdateStatus("Initialize", Present.GetErrorMsg(exInit));
            }
            try
            {
                LoadSettings();
            }
            catch (Exception exSettings)
            {
                UpdateStatus("LoadSettings", Present.GetErrorMsg(exSettings));
            }
        }

        /// <summary>
        /// Startup order: replace the trace listener, choose the server, then either start it
        /// asynchronously or mark it running. base.OnLoad runs even when any of this throws.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                PrepareTraceLog();
                InitializeServer();

                // As written this returns true, so the early return is not taken.
                bool fLoaded = CheckRemotingPortAvailable();
                if (!fLoaded) return;

                // Only the in-process WinFormServer is asked whether it is running; for the
                // service variant fServiceRunning stays false here, so a start is attempted.
                if (server is WinFormServer)
                    fServiceRunning = server.IsRunning();

                // OnActivate and the startup callback both end in OnActivateOk, so either branch
                // leaves the form showing "Running" once activation succeeds.
                if (!fServiceRunning)
                    StartApplication(true, false);
                else
                    OnActivate();

            }
            catch (Exception exService)
            {
                UpdateStatus("Service", Present.GetErrorMsg(exService));
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Lazily creates one shared ResourceManager for the "RemotingForm" resources in this
        /// assembly and returns it on every later call.
        /// </summary>
        internal static ResourceManager Resources
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("RemotingForm", typeof(WinFormGui).Assembly);
                return resourceManager;
            }
        }

        /// <summary>
        /// Designer layout. btStart's text is read through Resources before btSave, btExit, btHelp
        /// and the form icon read the resourceManager field directly, so that first read must stay
        /// ahead of them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolbarMain = new System.Windows.Forms.ToolStrip();
            this.btStart = new System.Windows.Forms.ToolStripButton();
            this.btRestart = new System.Windows.Forms.ToolStripButton();
            this.btStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btExit = new System.Windows.Forms.ToolStripButton();
            this.btHelp = new System.Windows.Forms.ToolStripButton();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.lbStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabService = new System.Windows.Forms.TabPage();
            this.boxService2 = new System.Windows.Forms.GroupBox();
            this.logStatusBox = new System.Windows.Forms.RichTextBox();
            this.menuLog = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.boxService1 = new System.Windows.Forms.GroupBox();
            this.cbRunAsService = new System.Windows.Forms.CheckBox();
            this.tabOther = new System.Windows.Forms.TabPage();
            this.boxOther1 = new System.Windows.Forms.GroupBox();
            this.lbDeleteLog = new System.Windows.Forms.Label();
            this.numDeleteLogPeriodDays = new NumericUpDownEx();
            this.cbDeleteLog = new System.Windows.Forms.CheckBox();
            this.lbRotateLogPeriodDays = new System.Windows.Forms.Label();
            this.rotateLogPeriodDays = new NumericUpDownEx();
            this.cbRotateLog = new System.Windows.Forms.CheckBox();
            this.txtLogFile = new System.Windows.Forms.TextBox();
            this.cbLogToFile = new System.Windows.Forms.CheckBox();
            this.lbFileExt = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.btBrowseLog = new System.Windows.Forms.Button();
            this.cbLogType = new System.Windows.Forms.ComboBox();
            this.notifyIconMenu = new System.Windows.Forms.ContextMenu();
            this.menubtStartApplication = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menubtStartServer = new System.Windows.Forms.MenuItem();
            this.menubtRestartServer = new System.Windows.Forms.MenuItem();
            this.menubtStopServer = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menubtServerOptions = new System.Windows.Forms.MenuItem();
            this.menubtHelp = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menubtExit = new System.Windows.Forms.MenuItem();
            this.notifyIconApplication = new System.Windows.Forms.NotifyIcon(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tabRemoting = new System.Windows.Forms.TabPage();
            this.remotingSettings1 = new RemotingSettings();
            this.remotingLog1 = new RemotingLog();
            this.remotingSecurity1 = new RemotingSecurity();
            this.toolbarMain.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.tabs.SuspendLayout();
            this.tabService.SuspendLayout();
            this.boxService2.SuspendLayout();
            this.menuLog.SuspendLayout();
            this.boxService1.SuspendLayout();
            this.tabOther.SuspendLayout();
            this.boxOther1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDeleteLogPeriodDays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rotateLogPeriodDays)).BeginInit();
            this.tabRemoting.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbarMain
            // 
            this.toolbarMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btStart,
            this.btRestart,
            this.btStop,
            this.toolStripSeparator3,
            this.btSave,
            this.toolStripSeparator1,
            this.btExit,
            this.btHelp});
            this.toolbarMain.Location = new System.Drawing.Point(0, 0);
            this.toolbarMain.Name = "toolbarMain";
            this.toolbarMain.Size = new System.Drawing.Size(629, 25);
            this.toolbarMain.TabIndex = 39;
            this.toolbarMain.Text = "toolStrip1";
            // 
            // btStart
            // 
            this.btStart.Image = ((System.Drawing.Image)(Resources.GetObject("btStart_Image")));
            this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btStart.Name = "btStart";
            this.btStart.Size = new System.Drawing.Size(51, 22);
            this.btStart.Tag = "Start";
            this.btStart.Text = Resources.GetString("btStart_Text");
            // 
            // btRestart
            // 
            this.btRestart.Enabled = false;
            this.btRestart.Image = ((System.Drawing.Image)(Resources.GetObject("btRestart_Image")));
            this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btRestart.Name = "btRestart";
            this.btRestart.Size = new System.Drawing.Size(63, 22);
            this.btRestart.Tag = "Restart";
            this.btRestart.Text = Resources.GetString("btRestart_Text");
            // 
            // btStop
            // 
            this.btStop.Enabled = false;
            this.btStop.Image = ((System.Drawing.Image)(Resources.GetObject("btStop_Image")));
            this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btStop.Name = "btStop";
            this.btStop.Size = new System.Drawing.Size(51, 22);
            this.btStop.Tag = "Stop";
            this.btStop.Text = Resources.GetString("btStop_Text");
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btSave
            // 
            this.btSave.Enabled = false;
            this.btSave.Image = ((System.Drawing.Image)(resourceManager.GetObject("btSave_Image")));
            this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(100, 22);
            this.btSave.Tag = "Save Changes";
            this.btSave.Text = Resources.GetString("btSave_Text");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btExit
            // 
            this.btExit.Image = ((System.Drawing.Image)(resourceManager.GetObject("btExit_Image")));
            this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(45, 22);
            this.btExit.Tag = "Exit";
            this.btExit.Text = Resources.GetString("btExit_Text");
            // 
            // btHelp
            // 
            this.btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btHelp.Image = ((System.Drawing.Image)(resourceManager.GetObject("btHelp_Image")));
            this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(52, 22);
            this.btHelp.Tag = "Help";
            this.btHelp.Text = Resources.GetString("btHelp_Text");
            // 
            // statusBar
            // 
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbStatusLabel});
            this.statusBar.Location = new System.Drawing.Point(0, 434);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(629, 22);
            this.statusBar.TabIndex = 41;
            this.statusBar.Text = "statusStrip1";
            // 
            // lbStatusLabel
            // 
            this.lbStatusLabel.Name = "lbStatusLabel";
            this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
            this.lbStatusLabel.Text = Resources.GetString("lbStatusLabel_Text");
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabRemoting);
            this.tabs.Controls.Add(this.tabService);
            this.tabs.Controls.Add(this.tabOther);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 25);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(629, 409);
            this.tabs.TabIndex = 42;
            // 
            // tabService
            // 
            this.tabService.Controls.Add(this.boxService2);
            this.tabService.Controls.Add(this.boxService1);
            this.tabService.Location = new System.Drawing.Point(4, 22);
            this.tabService.Name = "tabService";
            this.tabService.Padding = new System.Windows.Forms.Padding(3);
            this.tabService.Size = new System.Drawing.Size(621, 383);
            this.tabService.TabIndex = 0;
            this.tabService.Text = Resources.GetString("tabService_Text");
            this.tabService.UseVisualStyleBackColor = true;
            // 
            // boxService2
            // 
            this.boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.boxService2.Controls.Add(this.logStatusBox);
            this.boxService2.Location = new System.Drawing.Point(8, 64);
            this.boxService2.Name = "boxService2";
            this.boxService2.Size = new System.Drawing.Size(605, 313);
            this.boxService2.TabIndex = 1;
            this.boxService2.TabStop = false;
            this.boxService2.Text = Resources.GetString("boxService2_Text");
            // 
            // logStatusBox
            // 
            this.logStatusBox.BackColor = System.Drawing.SystemColors.Window;
            this.logStatusBox.ContextMenuStrip = this.menuLog;
            this.logStatusBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logStatusBox.Location = new System.Drawing.Point(3, 16);
            this.logStatusBox.Name = "logStatusBox";
            this.logStatusBox.ReadOnly = true;
            this.logStatusBox.Size = new System.Drawing.Size(599, 294);
            this.logStatusBox.TabIndex = 0;
            this.logStatusBox.TabStop = false;
            this.logStatusBox.Text = "";
            // 
            // menuLog
            // 
            this.menuLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyStatus,
            this.menuClearStatus});
            this.menuLog.Name = "menuLog";
            this.menuLog.Size = new System.Drawing.Size(103, 48);
            // 
            // menuCopyStatus
            // 
            this.menuCopyStatus.Name = "menuCopyStatus";
            this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
            this.menuCopyStatus.Text = Resources.GetString("menuCopyStatus_Text");
            // 
            // menuClearStatus
            // 
            this.menuClearStatus.Name = "menuClearStatus";
            this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
            this.menuClearStatus.Text = Resources.GetString("menuClearStatus_Text");
            // 
            // boxService1
            // 
            this.boxService1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.boxService1.Controls.Add(this.cbRunAsService);
            this.boxService1.Location = new System.Drawing.Point(8, 8);
            this.boxService1.Name = "boxService1";
            this.boxService1.Size = new System.Drawing.Size(605, 50);
            this.boxService1.TabIndex = 0;
            this.boxService1.TabStop = false;
            this.boxService1.Text = Resources.GetString("boxService1_Text");
            // 
            // cbRunAsService
            // 
            this.cbRunAsService.AutoSize = true;
            this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
            this.cbRunAsService.Name = "cbRunAsService";
            this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
            this.cbRunAsService.TabIndex = 0;
            this.cbRunAsService.Text = Resources.GetString("cbRunAsService_Text");
            this.cbRunAsService.UseVisualStyleBackColor = true;
            // 
            // tabOther
            // 
            this.tabOther.Controls.Add(this.boxOther1);
            this.tabOther.Location = new System.Drawing.Point(4, 22);
            this.tabOther.Name = "tabOther";
            this.tabOther.Size = new System.Drawing.Size(621, 383);
            this.tabOther.TabIndex = 3;
            this.tabOther.Text = Resources.GetString("tabOther_Text");
            this.tabOther.UseVisualStyleBackColor = true;
            // 
            // boxOther1
            // 
            this.boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.boxOther1.Controls.Add(this.lbDeleteLog);
            this.boxOther1.Controls.Add(this.numDeleteLogPeriodDays);
            this.boxOther1.Controls.Add(this.cbDeleteLog);
            this.boxOther1.Controls.Add(this.lbRotateLogPeriodDays);
            this.boxOther1.Controls.Add(this.rotateLogPeriodDays);
            this.boxOther1.Controls.Add(this.cbRotateLog);
            this.boxOther1.Controls.Add(this.txtLogFile);
            this.boxOther1.Controls.Add(this.cbLogToFile);
            this.boxOther1.Controls.Add(this.lbFileExt);
            this.boxOther1.Controls.Add(this.label12);
            this.boxOther1.Controls.Add(this.btBrowseLog);
            this.boxOther1.Controls.Add(this.cbLogType);
            this.boxOther1.Location = new System.Drawing.Point(8, 8);
            this.boxOther1.Name = "boxOther1";
            this.boxOther1.Size = new System.Drawing.Size(605, 166);
            this.boxOther1.TabIndex = 1;
            this.boxOther1.TabStop = false;
            this.boxOther1.Text = Resources.GetString("boxOther1_Text");
            // 
            // lbDeleteLog
            // 
            this.lbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDeleteLog.AutoSize = true;
            this.lbDeleteLog.Location = new System.Drawing.Point(295, 136);
            this.lbDeleteLog.Name = "lbDeleteLog";
            this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
            this.lbDeleteLog.TabIndex = 11;
            this.lbDeleteLog.Text = Resources.GetString("lbDeleteLog_Text");
            // 
            // numDeleteLogPeriodDays
            // 
            this.numDeleteLogPeriodDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numDeleteLogPeriodDays.Location = new System.Drawing.Point(235, 134);
            this.numDeleteLogPeriodDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.numDeleteLogPeriodDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numDeleteLogPeriodDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDeleteLogPeriodDays.Name = "numDeleteLogPeriodDays";
            this.numDeleteLogPeriodDays.Size = new System.Drawing.Size(57, 20);
            this.numDeleteLogPeriodDays.TabIndex = 10;
            this.numDeleteLogPeriodDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbDeleteLog
            // 
            this.cbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbDeleteLog.AutoSize = true;
            this.cbDeleteLog.Location = new System.Drawing.Point(90, 135);
            this.cbDeleteLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.cbDeleteLog.Name = "cbDeleteLog";
            this.cbDeleteLog.Size = new System.Drawing.Size(145, 17);
            this.cbDeleteLog.TabIndex = 9;
            this.cbDeleteLog.Text = Resources.GetString("cbDeleteLog_Text");
            this.cbDeleteLog.UseVisualStyleBackColor = true;
            // 
            // lbRotateLogPeriodDays
            // 
            this.lbRotateLogPeriodDays.AutoSize = true;
            this.lbRotateLogPeriodDays.Location = new System.Drawing.Point(194, 110);
            this.lbRotateLogPeriodDays.Name = "lbRotateLogPeriodDays";
            this.lbRotateLogPeriodDays.Size = new System.Drawing.Size(29, 13);
            this.lbRotateLogPeriodDays.TabIndex = 8;
            this.lbRotateLogPeriodDays.Text = "days";
            // 
            // rotateLogPeriodDays
            // 
            this.rotateLogPeriodDays.Location = new System.Drawing.Point(135, 108);
            this.rotateLogPeriodDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.rotateLogPeriodDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.rotateLogPeriodDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.rotateLogPeriodDays.Name = "rotateLogPeriodDays";
            this.rotateLogPeriodDays.Size = new System.Drawing.Size(56, 20);
            this.rotateLogPeriodDays.TabIndex = 7;
            this.rotateLogPeriodDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbRotateLog
            // 
            this.cbRotateLog.AutoSize = true;
            this.cbRotateLog.Location = new System.Drawing.Point(10, 109);
            this.cbRotateLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.cbRotateLog.Name = "cbRotateLog";
            this.cbRotateLog.Size = new System.Drawing.Size(125, 17);
            this.cbRotateLog.TabIndex = 6;
            this.cbRotateLog.Text = Resources.GetString("cbRotateLog_Text");
            this.cbRotateLog.UseVisualStyleBackColor = true;
            // 
            // txtLogFile
            // 
            this.txtLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLogFile.BackColor = System.Drawing.SystemColors.Window;
            this.txtLogFile.Location = new System.Drawing.Point(73, 79);
            this.txtLogFile.Name = "txtLogFile";
            this.txtLogFile.Size = new System.Drawing.Size(492, 20);
            this.txtLogFile.TabIndex = 4;
            this.txtLogFile.TabStop = false;
            // 
            // cbLogToFile
            // 
            this.cbLogToFile.AutoSize = true;
            this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
            this.cbLogToFile.Name = "cbLogToFile";
            this.cbLogToFile.Size = new System.Drawing.Size(112, 17);
            this.cbLogToFile.TabIndex = 2;
            this.cbLogToFile.Text = Resources.GetString("cbLogToFile_Text");
            this.cbLogToFile.UseVisualStyleBackColor = true;
            // 
            // lbFileExt
            // 
            this.lbFileExt.AutoSize = true;
            this.lbFileExt.Location = new System.Drawing.Point(41, 82);
            this.lbFileExt.Name = "lbFileExt";
            this.lbFileExt.Size = new System.Drawing.Size(26, 13);
            this.lbFileExt.TabIndex = 3;
            this.lbFileExt.Text = Resources.GetString("fileLabel_Text");
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(9, 22);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(58, 13);
            this.label12.TabIndex = 0;
            this.label12.Text = Resources.GetString("label12_Text");
            // 
            // btBrowseLog
            // 
            this.btBrowseLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btBrowseLog.Location = new System.Drawing.Point(571, 77);
            this.btBrowseLog.Name = "btBrowseLog";
            this.btBrowseLog.Size = new System.Drawing.Size(28, 22);
            this.btBrowseLog.TabIndex = 5;
            this.btBrowseLog.Text = Resources.GetString("btBrowerLogFile_Text");
            this.btBrowseLog.UseVisualStyleBackColor = true;
            // 
            // cbLogType
            // 
            this.cbLogType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLogType.FormattingEnabled = true;
            this.cbLogType.Location = new System.Drawing.Point(73, 19);
            this.cbLogType.Name = "cbLogType";
            this.cbLogType.Size = new System.Drawing.Size(153, 21);
            this.cbLogType.TabIndex = 1;
            // 
            // notifyIconMenu
            // 
            this.notifyIconMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menubtStartApplication,
            this.menuItem3,
            this.menubtStartServer,
            this.menubtRestartServer,
            this.menubtStopServer,
            this.menuItem5,
            this.menubtServerOptions,
            this.menubtHelp,
            this.menuItem4,
            this.menubtExit});
            // 
            // menubtStartApplication
            // 
            this.menubtStartApplication.DefaultItem = true;
            this.menubtStartApplication.Index = 0;
            this.menubtStartApplication.Text = Resources.GetString("menubtStartApplication_Text");
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // menubtStartServer
            // 
            this.menubtStartServer.Index = 2;
            this.menubtStartServer.Text = Resources.GetString("menubtStartServer_Text");
            // 
            // menubtRestartServer
            // 
            this.menubtRestartServer.Enabled = false;
            this.menubtRestartServer.Index = 3;
            this.menubtRestartServer.Text = Resources.GetString("menubtRestartServer_Text");
            // 
            // menubtStopServer
            // 
            this.menubtStopServer.Enabled = false;
            this.menubtStopServer.Index = 4;
            this.menubtStopServer.Text = Resources.GetString("menubtStopServer_Text");
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 5;
            this.menuItem5.Text = Resources.GetString("menuItem5_Text");
            // 
            // menubtServerOptions
            // 
            this.menubtServerOptions.Index = 6;
            this.menubtServerOptions.Text = Resources.GetString("menubtServerOptions_Text");
            // 
            // menubtHelp
            // 
            this.menubtHelp.Index = 7;
            this.menubtHelp.Text = Resources.GetString("menubtHelp_Text");
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 8;
            this.menuItem4.Text = "-";
            // 
            // menubtExit
            // 
            this.menubtExit.Index = 9;
            this.menubtExit.Text = Resources.GetString("menubtExit_Text");
            // 
            // notifyIconApplication
            // 
            this.notifyIconApplication.ContextMenu = this.notifyIconMenu;
            this.notifyIconApplication.Text = Resources.GetString("notifyIconApplication_Text");
            this.notifyIconApplication.Visible = true;
            this.notifyIconApplication.DoubleClick += new System.EventHandler(this.notifyIconApplication_DoubleClick);
            this.notifyIconApplication.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconMouseUp);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            // 
            // tabRemoting
            // 
            this.tabRemoting.Controls.Add(this.remotingSecurity1);
            this.tabRemoting.Controls.Add(this.remotingSettings1);
            this.tabRemoting.Controls.Add(this.remotingLog1);
            this.tabRemoting.Location = new System.Drawing.Point(4, 22);
            this.tabRemoting.Name = "tabRemoting";
            this.tabRemoting.Padding = new System.Windows.Forms.Padding(3);
            this.tabRemoting.Size = new System.Drawing.Size(621, 383);
            this.tabRemoting.TabIndex = 4;
            this.tabRemoting.Text = Resources.GetString("tabRemoting_Text");
            this.tabRemoting.UseVisualStyleBackColor = true;
            // 
            // remotingSettings1
            // 
            this.remotingSettings1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.remotingSettings1.Location = new System.Drawing.Point(8, 5);
            this.remotingSettings1.Margin = new System.Windows.Forms.Padding(0);
            this.remotingSettings1.Name = "remotingSettings1";
            this.remotingSettings1.Size = new System.Drawing.Size(606, 107);
            this.remotingSettings1.TabIndex = 1;
            // 
            // remotingLog1
            // 
            this.remotingLog1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.remotingLog1.Location = new System.Drawing.Point(8, 115);
            this.remotingLog1.Name = "remotingLog1";
            this.remotingLog1.Size = new System.Drawing.Size(606, 263);
            this.remotingLog1.TabIndex = 0;
            // 
            // remotingSecurity1
            // 
            this.remotingSecurity1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.remotingSecurity1.Location = new System.Drawing.Point(8, 5);
            this.remotingSecurity1.Margin = new System.Windows.Forms.Padding(0);
            this.remotingSecurity1.Name = "remotingSecurity1";
            this.remotingSecurity1.Size = new System.Drawing.Size(606, 107);
            this.remotingSecurity1.TabIndex = 2;
            // 
            // WinFormGui
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(629, 456);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.toolbarMain);
            this.Icon = ((System.Drawing.Icon)(resourceManager.GetObject("$this.Icon")));
            this.Name = "WinFormGui";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.toolbarMain.ResumeLayout(false);
            this.toolbarMain.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.tabs.ResumeLayout(false);
            this.tabService.ResumeLayout(false);
            this.boxService2.ResumeLayout(false);
            this.menuLog.ResumeLayout(false);
            this.boxService1.ResumeLayout(false);
            this.boxService1.PerformLayout();
            this.tabOther.ResumeLayout(false);
            this.boxOther1.ResumeLayout(false);
            this.boxOther1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDeleteLogPeriodDays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rotateLogPeriodDays)).EndInit();
            this.tabRemoting.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs after InitializeComponent. By then the resourceManager field is set, so the tray
        /// icon can reuse the form icon.
        /// </summary>
        void InitializeMembers()
        {
            this.notifyIconApplication.Icon = ((System.Drawing.Icon)(resourceManager.GetObject("$this.Icon")));

            // Fills the log-level drop-down with the TraceLevel names Off, Error, Warning, Info
            // and Verbose, in enum order.
            cbLogType.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));

            // Handlers are attached here rather than in the designer; calling this twice would
            // subscribe every handler twice.
            SetupEventHandlers();
        }

        /// <summary>
        /// Drops the first WinFormTraceListener already registered before adding a new one, so
        /// reloading the form does not feed the status box from a stale listener.
        /// </summary>
        static void PrepareTraceLog()
        {
            DoRemovePriorSessionTraceLogs();
            WinFormTraceListener logListener = new WinFormTraceListener();
            Trace.Listeners.Add(logListener);
        }

        /// <summary>
        /// Closes and removes only the first WinFormTraceListener found; the break ends the scan,
        /// so the index never has to be adjusted after RemoveAt.
        /// </summary>
        static void DoRemovePriorSessionTraceLogs()
        {
            int index = 0;
            while (index < Trace.Listeners.Count)
            {
                if (Trace.Listeners[index] is WinFormTraceListener)
                {
                    Trace.Listeners[index].Close();
                    Trace.Listeners.RemoveAt(index);
                    break;
                }
                index++;
            }
        }

        private void SetupEventHandlers()
        {
            // Each toolbar button and its tray menu counterpart share one handler, so both paths
            // behave the same.
            timer1.Tick += new EventHandler(OnTimer_Tick);
            menubtStartServer.Click += new EventHandler(menubtStartServer_Click);
            menubtRestartServer.Click += new EventHandler(menubtRestartServer_Click);
            menubtStopServer.Click += new EventHandler(menubtStopServer_Click);
            menubtServerOptions.Click += new EventHandler(menubtServerOptions_Click);
            menubtExit.Click += new EventHandler(toolbarBtExit_Click);
            menubtHelp.Click += new EventHandler(toolbarBtInformation_Click);
            menubtStartApplication.Click += new EventHandler(menubtStartApplication_Click);
            btStart.Click += new EventHandler(menubtStartServer_Click);
            btRestart.Click += new EventHandler(menubtRestartServer_Click);
            btStop.Click += new EventHandler(menubtStopServer_Click);
            btSave.Click += new EventHandler(btSave_Click);
            btExit.Click += new EventHandler(toolbarBtExit_Click);
            btHelp.Click += new EventHandler(toolbarBtInformation_Click);
            cbRunAsService.CheckedChanged += new EventHandler(cbRunAsService_CheckedChanged);
            menuCopyStatus.Click += new EventHandler(menuCopyStatus_Click);
            menuClearStatus.Click += new EventHandler(menuClearStatus_Click);
            cbLogType.SelectedIndexChanged += new EventHandler(cbLogType_SelectedIndexChanged);
            cbLogToFile.CheckedChanged += new EventHandler(cbLogToFile_CheckedChanged);
            txtLogFile.TextChanged += new EventHandler(txtLogFile_TextChanged);
            btBrowseLog.Click += new EventHandler(btBrowseLog_Click);
            cbRotateLog.CheckedChanged += new EventHandler(cbRotateLog_CheckedChanged);
            rotateLogPeriodDays.TextValueChanged += new EventHandler(numRotateLogPeriodDays_ValueChanged);
            cbDeleteLog.CheckedChanged += new EventHandler(cbDeleteLog_CheckedChanged);
            numDeleteLogPeriodDays.TextValueChanged += new EventHandler(numDeleteLogPeriodDays_ValueChanged);
        }



        #region Event Handling
        // Clean up resources.
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also releases the tray icon, its context menu, the log menu
            // and the timer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion EventHandling

        #region General GWF Event Handlers

        /// <summary>
        /// Drains the trace messages collected since the last tick and appends them one line at a
        /// time, trimming the box to the newest MAX_MESSAGES lines and scrolling to the end.
        /// </summary>
        void OnTimer_Tick(Object sender, EventArgs evArgs)
        {
            IList<string> msgs = WinFormTraceListener.GetMessages();
            foreach (string msg in msgs)
            {
                logStatusBox.AppendText(msg + Environment.NewLine);

                Int32 extraRowCount = MAX_MESSAGES - logStatusBox.Lines.Length;
                if (extraRowCount < 0)
                {
                    Array.Copy(logStatusBox.Lines, -extraRowCount, initRowText, 0, MAX_MESSAGES);
                    logStatusBox.Lines = initRowText;
                }
                // Selecting the last character and calling ScrollToCaret keeps the newest message
                // in view.
                logStatusBox.SelectionStart = logStatusBox.TextLength - 1;
                logStatusBox.SelectionLength = 1;
                logStatusBox.ScrollToCaret();
            }
        }

        private void menubtStartApplication_Click(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Records that the server should run, so a later save restarts it instead of only
        /// re-creating the server object.
        /// </summary>
        private void menubtStartServer_Click(System.Object sender, System.EventArgs e)
        {
            fLoading = true;
            StartApplication(false, false);
        }

        private void menubtRestartServer_Click(System.Object sender, System.EventArgs e)
        {
            RestartServer();
        }

        private void menubtStopServer_Click(System.Object sender, System.EventArgs e)
        {
            // Cleared before stopping, so a later save re-creates the server object without
            // starting it.
            fLoading = false;
            StopServer(false);
        }

        /// <summary>
        /// Applies a successful save to the server. When it is meant to be running, it is stopped
        /// and started again; otherwise InitializeServer may swap in the server type that
        /// cbRunAsService now selects.
        /// </summary>
        private void btSave_Click(System.Object sender, System.EventArgs e)
        {
            if (SaveSettings())
            {
                if (fLoading)
                    RestartServer();
                else
                    InitializeServer();
                UpdateControls();
            }
        }

        private void toolbarBtExit_Click(System.Object sender, System.EventArgs e)
        {
            // The else binds to the inner if: after Yes, a running LocalServer is stopped and
            // OnShutdown disposes the form; any other server disposes at once; No does nothing.
            if (MessagePrompt(this, Resources.GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
                if (server is LocalServer && server.IsRunning())
                    StopServer(true);
                else
                    Dispose();
        }

        private void toolbarBtInformation_Click(System.Object sender, System.EventArgs e)
        {
            // Opens the help target named by the MESSAGE_HELP resource string through the shell.
            Process.Start(Resources.GetString("MESSAGE_HELP"));
        }

        private void menubtServerOptions_Click(System.Object sender, System.EventArgs e)
        {
            OpenApplication();
        }
        #endregion

        #region Service Event Handlers

        private void notifyIconApplication_DoubleClick(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// When running as a service, any right or left click on the tray icon polls the service
        /// controller. A service with the configured name in any state other than Stopped marks the
        /// form as running; this path never marks it stopped.
        /// </summary>
        private void notifyIconMouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs evArgs)
        {
            if (cbRunAsService.Checked)
            {
                var controllers = ServiceController.GetServices();
                foreach (var controller in controllers)
                {
                    if (controller.ServiceName.Equals(ODBCRemotingConfig.REMOTING_SERVICE_NAME)
                         && controller.Status != ServiceControllerStatus.Stopped)
                    {
                        ShowServiceRunning();
                        break;
                    }
                }
            }
        }
        #endregion

        #region Other Event Handlers
        private void cbRunAsService_CheckedChanged(System.Object sender, System.EventArgs evArgs)
        {
            MakeConfigDirty();
        }

        private void menuClearStatus_Click(System.Object sender, System.EventArgs evArgs)
        {
          // The status box is cleared only after the user answers Yes.
          if (MessagePrompt(this, WinFormGui.Msgs.DeleteLogsMsg, MessageBoxButtons.YesNo, DialogResult.Yes))
                logStatusBox.Text = "";
        }

        /// <summary>
        /// Copies the selection if there is one, otherwise the whole log. Clipboard.SetText rejects
        /// empty text, so an empty box clears the clipboard instead.
        /// </summary>
        private void menuCopyStatus_Click(System.Object sender, System.EventArgs evArgs)
        {
            if (logStatusBox.SelectedText.Length > 0)
            {
                Clipboard.SetText(logStatusBox.SelectedText);
                return;
            }
            if (logStatusBox.Text.Length > 0)
            {
                Clipboard.SetText(logStatusBox.Text);
                return;
            }
            Clipboard.Clear();
        }

        private void cbLogType_SelectedIndexChanged(System.Object sender, System.EventArgs evArgs)
        {
            MakeConfigDirty();
        }

        private void cbLogToFile_CheckedChanged(System.Object sender, System.EventArgs evArgs)
        {
                // Assigning the same value to both boxes raises their CheckedChanged only when the
                // state actually changes; those handlers refresh availability again.
                cbRotateLog.Checked = cbLogToFile.Checked;
                cbDeleteLog.Checked = cbLogToFile.Checked;
                MakeConfigDirty();
                // Refreshes the enabled state because the path field, browse button and both
                // retention options depend on this box.
                UpdateControlAvailability();
        }

        private void txtLogFile_TextChanged(System.Object sender, System.EventArgs evArgs)
        {
            MakeConfigDirty();
        }

        /// <summary>
        /// Picks a log file path. It starts in the folder of the current path, or in the working
        /// directory when there is none; Path.GetDirectoryName returns null or empty for a root or
        /// bare file name, so that case also falls back.
        /// </summary>
        private void btBrowseLog_Click(System.Object sender, System.EventArgs evArgs)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            if (!String.IsNullOrEmpty(txtLogFile.Text))
            {
                dlg.InitialDirectory = Path.GetDirectoryName(txtLogFile.Text);
            }
            if (String.IsNullOrEmpty(dlg.InitialDirectory))
            {
                dlg.InitialDirectory = Directory.GetCurrentDirectory();
            }
            // CreatePrompt asks before a file that does not exist yet is named, and
            // CheckPathExists still requires its folder to exist.
            dlg.CreatePrompt = true;
            dlg.CheckFileExists = false;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = "*.txt";
            dlg.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            dlg.FilterIndex = 0;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                txtLogFile.Text = dlg.FileName;
                MakeConfigDirty();
            }
        }

        private void cbRotateLog_CheckedChanged(System.Object sender, System.EventArgs evArgs)
        {
            MakeConfigDirty();
            UpdateControlAvailability();
        }

        private void numRotateLogPeriodDays_ValueChanged(Object sender, EventArgs evArgs)
        {
            MakeConfigDirty();
        }

        private void cbDeleteLog_CheckedChanged(System.Object sender, System.EventArgs evArgs)
        {
            MakeConfigDirty();
            UpdateControlAvailability();
        }

        private void numDeleteLogPeriodDays_ValueChanged(Object sender, EventArgs evArgs)
        {
            MakeConfigDirty();
        }
        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            // Except at Windows shutdown, closing the window only hides it and cancels the close, so
            // the app stays in the tray and the server keeps running. Otherwise the app ends only
            // through Dispose, from the exit handler or OnShutdown.
            FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
            if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
            {
                base.OnClosing(e);
                return;
            }

            this.Hide();
            ShowInTaskbar = false;
            e.Cancel = true;
            base.OnClosing(e);
        }

        /// <summary>
        /// Shows a modal error box titled with the service name.
        /// </summary>
        static void DoShowErrorMessage(IWin32Window dlgOwner, string messageErr)
        {
            MessageBox.Show(dlgOwner, messageErr, ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only when the user's answer equals expectedResult.
        /// </summary>
        static bool MessagePrompt(IWin32Window dlgOwner, string messageQuery, MessageBoxButtons btn, DialogResult expectedResult)
        {
            return MessageBox.Show(dlgOwner, messageQuery, ODBCRemotingConfig.REMOTING_SERVICE_NAME, btn, MessageBoxIcon.Information) == expectedResult;
        }

        /// <summary>
        /// Restores the window from its hidden, minimized tray state and brings it to the front;
        /// the form starts minimized and outside the taskbar.
        /// </summary>
        void OpenApplication()
        {
            this.Show();
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Activate();
            BringToFront();
            Invalidate(true);
        }

        void UpdateMenus()
        {
            // The chained assignment sets the tray item and the toolbar button from one
            // expression. Stopped and idle enables Start only; running and idle enables Restart
            // and Stop; any pending operation disables all three.
            btStart.Enabled = (menubtStartServer.Enabled = !fServiceRunning && !fServicePending);
            btRestart.Enabled = (menubtRestartServer.Enabled = fServiceRunning && !fServicePending);
            btStop.Enabled = (menubtStopServer.Enabled = fServiceRunning && !fServicePending);
            btSave.Enabled = fModified;
        }

        /// <summary>
        /// Cascading availability: log-to-file gates the path, the browse button and both retention
        /// checkboxes. Each day counter also needs its own checkbox ticked, while each label
        /// follows only whether its checkbox is enabled.
        /// </summary>
        void UpdateControlAvailability()
        {
            txtLogFile.Enabled = cbLogToFile.Checked;
            btBrowseLog.Enabled = cbLogToFile.Checked;
            cbRotateLog.Enabled = cbLogToFile.Checked;
            rotateLogPeriodDays.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
            lbRotateLogPeriodDays.Enabled = cbRotateLog.Enabled;
            cbDeleteLog.Enabled = cbLogToFile.Checked;
            numDeleteLogPeriodDays.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
            lbDeleteLog.Enabled = cbDeleteLog.Enabled;
        }

        void UpdateOptionsMenu()
        {
            menubtServerOptions.Enabled = !fServicePending;
        }

        /// <summary>
        /// Same state change as OnActivateOk, reached from the tray-icon service poll.
        /// </summary>
        void ShowServiceRunning()
        {
            UpdateStatus(Msgs.RunningMessage);
            fServicePending = false;
            fServiceRunning = true;
            UpdateControls();
        }

        /// <summary>
        /// Invoke is synchronous, so a caller on another thread waits until the label and tray
        /// tooltip are updated on the UI thread.
        /// </summary>
        void UpdateStatus(string newMessage)
        {
            if (InvokeRequired)
            {
                Invoke(new UpdateStatusLabel(SetStatusText), newMessage);
                return;
            }
            SetStatusText(newMessage);
        }

        void UpdateControls()
        {
            UpdateMenus();
            UpdateOptionsMenu();
            UpdateControlAvailability();
        }

        /// <summary>
        /// Unlike the one-argument overload, this leaves the status label alone and writes an error
        /// entry through Logger, serialized by the static logMsgLock.
        /// </summary>
        void UpdateStatus(string messageBase, string messageStatus)
        {
            object local = logMsgLock;
            lock (local)
            {
                Logger.Error(String.Format("Error: {0}, {1}", messageBase, messageStatus));
            }
        }

        /// <summary>
        /// Writes an informational entry through Logger under the same lock as the error overload.
        /// </summary>
        void AppendStatus(string messageStatus)
        {
            object local = logMsgLock;
            lock (local)
            {
                Logger.Info(messageStatus);
            }
        }

        private void SetStatusText(string newText)
        {
            // The tooltip reads as the service name followed by the status in brackets, for
            // example "<name> (Running)".
            notifyIconApplication.Text = Msgs.txtStarted(newText);
            lbStatusLabel.Text = newText;
        }

        #region Service Routines

        bool CheckRemotingPortAvailable()
        {
            bool canUseAll = true;
            return canUseAll;
        }

        /// <summary>
        /// Does nothing while the server is running. Otherwise it saves pending edits, shows
        /// starting or restarting, and activates the server on a worker thread. Success ends in
        /// OnActivateOk (directly or through OnActivate); failure ends in OnActivateError, which
        /// resets the form to stopped.
        /// </summary>
        void StartApplication(bool atStartup, bool isRestart)
        {
            if (!fServiceRunning)
            {
                if (fModified) SaveSettings();
                SetupFormatting();

                if (!CheckRemotingPortAvailable()) return;

                if (isRestart)
                    DisplayRestarting();
                else
                    DisplayStarting();

                if (atStartup)
                    new MonitorThreads(this, new MethodInvoker(OnActivate), new MethodInvoker(OnActivateError), server).StartAsync();
                else
                    new MonitorThreads(this, new MethodInvoker(OnActivateOk), new MethodInvoker(OnActivateError), server).StartAsync();
            }
        }

        /// <summary>
        /// Acts only while running. With fCloseApplication, a successful stop disposes the form;
        /// otherwise it resets the form to stopped. A failed stop reaches OnError, which leaves
        /// fServiceRunning set.
        /// </summary>
        void StopServer(bool fCloseApplication)
        {
            if (fServiceRunning)
            {
                DisplayStopping();
                if (fCloseApplication)
                    new MonitorThreads(this, new MethodInvoker(OnShutdown), new MethodInvoker(OnError), server).StopAsync();
                else
                    new MonitorThreads(this, new MethodInvoker(OnDeactivate), new MethodInvoker(OnError), server).StopAsync();
            }
        }

        /// <summary>
        /// When the server is meant to run, it is stopped first, and OnRestartStopped starts it
        /// again once the stop completes; otherwise it is simply started.
        /// </summary>
        void RestartServer()
        {
            if (!CheckRemotingPortAvailable()) return;

            if (fLoading)
            {
                DisplayRestarting();
                new MonitorThreads(this, new MethodInvoker(OnRestartStopped), new MethodInvoker(OnError), server).StopAsync();
            }
            else
            {
                StartApplication(false, false);
            }
        }

        /// <summary>
        /// Chooses the server class from cbRunAsService. The current server is kept when it already
        /// has that class or while it is running, so a type change applies only after a stop.
        /// </summary>
        void InitializeServer()
        {
            bool fRunAsService = cbRunAsService.Checked;
            TextServer newServer = null;
            if (fRunAsService)
            {
                newServer = new WinFormService(launchArgs);
            }
            else
            {
                newServer = new WinFormServer(launchArgs);
            }
            if (server != null && (newServer.GetType() == server.GetType() || fServiceRunning))
            {
                return;
            }
            if (server != null)
            {
                // Removing a new delegate instance works because delegate equality compares target
                // and method, so the old server stops raising events into this form before it is
                // shut down.
                server.ServiceClose -= new EventHandler<EventArgs>(OnServiceClose);
                server.ServiceIdled -= new EventHandler<EventArgs>(OnServiceIdle);
                server.Shutdown();
            }
            server = newServer;
            server.ServiceClose += new EventHandler<EventArgs>(OnServiceClose);
            server.ServiceIdled += new EventHandler<EventArgs>(OnServiceIdle);
        }

        void LoadSettings()
        {
        }

        /// <summary>
        /// Returns false when validation fails; btSave_Click then leaves the server untouched.
        /// </summary>
        bool SaveSettings()
        {
            if (!ValidateControls())
                return false;

            try
            {
                return true;
            }
            catch (Exception exPropSave)
            {
                UpdateStatus("Save Settings", exPropSave.Message != null ? exPropSave.Message : "");
                DoShowErrorMessage(this, Msgs.SaveException);
                return false;
            }
        }

        #endregion Service Routines

        #region Support Routines

        void SetupFormatting()
        {
        }

        bool ValidateControls()
        {
            bool isOk = true;

            return isOk;
        }

        /// <summary>
        /// Logs Msgs.HTTPServerMessage when the server raises ServiceClose.
        /// </summary>
        private void OnServiceClose(object sender, EventArgs evArgs)
        {
            AppendStatus(Msgs.HTTPServerMessage);
        }

        /// <summary>
        /// Logs Msgs.HTTPShutdownMessage when the server raises ServiceIdled.
        /// </summary>
        private void OnServiceIdle(object sender, EventArgs evArgs)
        {
            AppendStatus(Msgs.HTTPShutdownMessage);
        }

        private void OnActivate()
        {
            OnActivateOk();
        }

        /// <summary>
        /// Setting the pending flag before UpdateControls disables start, stop, restart and the
        /// options item until the worker reports back.
        /// </summary>
        void DisplayStarting()
        {
            UpdateStatus(Msgs.StartupMessage);
            fServicePending = true;
            UpdateControls();
        }

        void DisplayRestarting()
        {
            UpdateStatus(Msgs.RestartMessage);
            fServicePending = true;
            UpdateControls();
        }

        void DisplayStopping()
        {
            UpdateStatus(Msgs.ShutdownMessage);
            fServicePending = true;
            UpdateControls();
        }

        /// <summary>
        /// Success callback, run on the UI thread by MonitorThreads: clears pending, marks the
        /// server running and refreshes the controls.
        /// </summary>
        void OnActivateOk()
        {
            UpdateStatus(Msgs.RunningMessage);
            fServicePending = false;
            fServiceRunning = true;
            UpdateControls();
        }

        private void OnActivateError()
        {
            DisplayStopMessage(false);
        }

        private void OnDeactivate()
        {
            DisplayStopMessage(false);
        }

        /// <summary>
        /// Runs after a stop requested by exit succeeds; it disposes the form, which ends the tray
        /// presence.
        /// </summary>
        private void OnShutdown()
        {
            Dispose();
        }

        private void OnRestartStopped()
        {
            DisplayStopMessage(true);
        }
        #endregion Support Routines

        #region Service Handler Routines
        /// <summary>
        /// Completes a stop. In a restart, fLoading stays set and the status stays "Restarting",
        /// because StartApplication immediately re-enters the pending state. InitializeServer runs
        /// after fServiceRunning is cleared, so a changed server type can now be applied.
        /// </summary>
        void DisplayStopMessage(Boolean isRestart)
        {
            fServicePending = false;
            fServiceRunning = false;
            if (isRestart)
                UpdateStatus(Msgs.RestartMessage);
            else
            {
                fLoading = false;
                UpdateStatus(Msgs.StoppedMessage);
                UpdateControls();
            }
            InitializeServer();
            if (isRestart)
                StartApplication(false, true);
        }

        /// <summary>
        /// Failed-stop callback: clears the pending flag but leaves fServiceRunning unchanged, so
        /// Stop and Restart stay enabled for a retry.
        /// </summary>
        private void OnError()
        {
            UpdateStatus("Service", Msgs.StopError());
            fServicePending = false;
            UpdateControls();
        }

        void MakeConfigDirty()
        {

            if (!fLoadingSettings)
            {
                btSave.Enabled = true;
                fModified = true;
            }
        }

        #endregion

        /// <summary>
        /// Static, so both UpdateStatus overloads and AppendStatus serialize their Logger calls
        /// across every form instance.
        /// </summary>
        private static object logMsgLock = new object();

        /// <summary>
        /// Runs one server Activate or Shutdown on a new thread, then calls the success or failure
        /// callback through syncInvoker, which here is the form. Invoke blocks the worker until the
        /// callback finishes on the UI thread.
        /// </summary>
        sealed class MonitorThreads
        {
            public MonitorThreads(ISynchronizeInvoke invoker, MethodInvoker success, MethodInvoker failure, TextServer serverObj)
            {
                syncInvoker = invoker;
                successMethodInvoker = success;
                failureMethodInvoker = failure;
                localServerObj = serverObj;
            }

            /// <summary>
            /// The new thread is a foreground thread, so the process does not exit while Shutdown
            /// is in progress. If the thread cannot be started, the error is logged and neither
            /// callback runs.
            /// </summary>
            public void StopAsync()
            {
                try
                {
                    Thread stopThread = new Thread(new ThreadStart(StopMonitor));
                    stopThread.Start();
                }
                catch (Exception exStopThread)
                {
                    Logger.Error(Msgs.StopError(), exStopThread);
                }
            }

            /// <summary>
            /// Same pattern as StopAsync, but for Activate.
            /// </summary>
            public void StartAsync()
            {
                try
                {
                    Thread startThread = new Thread(new ThreadStart(StartMonitor));
                    startThread.Start();
                }
                catch (Exception exStartThread)
                {
                    Logger.Error(Msgs.StartError(), exStartThread);
                }
            }

            /// <summary>
            /// A false result or an exception both lead to the failure callback when one was given.
            /// An exception raised while invoking that callback is swallowed so the worker thread
            /// ends quietly.
            /// </summary>
            private void StopMonitor()
            {
                try
                {
                    if (localServerObj.Shutdown())
                    {
                        syncInvoker.Invoke(successMethodInvoker, null);
                    }
                    else if (failureMethodInvoker != null)
                    {
                        Logger.Error("Could not stop listener.");
                        syncInvoker.Invoke(failureMethodInvoker, null);
                    }
                }
                catch (Exception exStopFailure)
                {
                    Logger.Error("Could not stop listener.", exStopFailure);
                    if (failureMethodInvoker != null)
                    {
                        try
                        {
                            syncInvoker.Invoke(failureMethodInvoker, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors StopMonitor for activation; a true result from Activate runs the success
            /// callback.
            /// </summary>
            private void StartMonitor()
            {
                try
                {
                    if (localServerObj.Activate())
                    {
                        syncInvoker.Invoke(successMethodInvoker, null);
                    }
                    else if (failureMethodInvoker != null)
                    {
                        Logger.Error(Msgs.StartError());
                        syncInvoker.Invoke(failureMethodInvoker, null);
                    }
                }
                catch (Exception exStartFailure)
                {
                    Logger.Error(Msgs.StartError(), exStartFailure);
                    if (failureMethodInvoker != null)
                    {
                        try
                        {
                            syncInvoker.Invoke(failureMethodInvoker, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            private MethodInvoker successMethodInvoker;
            private MethodInvoker failureMethodInvoker;
            private ISynchronizeInvoke syncInvoker;
            private TextServer localServerObj;
        }

        /// <summary>
        /// Shared text for status, tray tooltips and errors, plus the names of the settings keys.
        /// </summary>
        public sealed class Msgs
        {
            /// <summary>
            /// Builds the tray tooltip text from the service name and a status word.
            /// </summary>
            static public string txtStarted(string status)
            {
                string txtFormat = String.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
                return txtFormat;
            }
            static public string StartError()
            {
                string txtFormat = String.Format("Could not start {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
                return txtFormat;
            }
            static public string StopError()
            {
                string txtFormat = String.Format("Could not stop {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
                return txtFormat;
            }

            static public string RunAsService = "RunAsService";
            static public string MaxConnections = "MaxConnections";
            static public string UsePlain = "UsePlain";
            static public string PlainPort = "PlainPort";
            static public string UseSSL = "UseSSL";
            static public string SSLPort = "SSLPort";
            static public string SSLCertstore = "SSLCertstore";
            static public string SSLCertSubject = "SSLCertSubject";
            static public string SSLCertPassword = "SSLCertPassword";
            static public string AuthType = "AuthType";
            static public string LogMode = "LogMode";
            static public string AllowLogFile = "AllowLogFile";
            static public string LogFile = "LogFile";
            static public string RotateLog = "RotateLog";
            static public string RotateLogDays = "RotateLogDays";
            static public string DeleteLog = "DeleteLog";
            static public string DeleteLogDays = "DeleteLogDays";
            static public string RequestClientCert = "RequestClientCert";

            static public string StartupMessage = "Starting";
            static public string RestartMessage = "Restarting";
            static public string ShutdownMessage = "Stopping";
            static public string RunningMessage = "Running";
            static public string StoppedMessage = "Stopped";
            static public string HTTPServerMessage = "Web server started.";
            static public string HTTPShutdownMessage = "Web server stopped.";
            static public string ServiceStartMessage = "Win32 Service started.";
            static public string DeleteLogsMsg = "Are you sure you want to clear logs?";
            static public string NoLogType = "Please enable the Plain Text port or SSL port.";
            static public string SaveException = "Exception while saving settings.";
            static public string LoadException = "Exception while loading settings.";
        }

        /// <summary>
        /// NumericUpDown that raises TextValueChanged on every keystroke in its text box, before
        /// the base handler runs, so editing a day count marks the configuration dirty immediately.
        /// </summary>
        private sealed class NumericUpDownEx : NumericUpDown
        {
            public event EventHandler TextValueChanged;

            protected override void OnTextBoxTextChanged(object source, EventArgs e)
            {
                if (TextValueChanged != null)
                {
                    TextValueChanged(source, e);
                }
                base.OnTextBoxTextChanged(source, e);
            }
        }
    }
}
