/*
 * Runs a tray-resident Windows Forms window that starts, stops and restarts a remoting host object
 * and shows its trace output. The constructor builds the controls, wires the handlers and loads
 * settings. OnLoad then attaches a trace listener, creates the host through UpdateServerOptions
 * and starts it unless it already reports running. Start and stop calls run on a worker thread in
 * BackgroundServiceAction, which marshals a success or failure callback back to the form; those
 * callbacks set the shared isRunning and isBusy flags and refresh the menus and toolbar. A timer
 * moves collected trace lines into a status box capped at 1000 lines, and closing the window only
 * hides it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;

namespace ODataConnector
{
  class ServiceControlForm : Form
  {
    //Declarations
    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripButton btStart;
    private System.Windows.Forms.ToolStripButton btRestart;
    private System.Windows.Forms.ToolStripButton btStop;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton btSave;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton btExit;
    private System.Windows.Forms.ToolStripButton btHelp;
    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.ToolStripStatusLabel lbStatusLabel;
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Whether a save should restart the host. StartNow sets it, while Stop and a non-restart
    /// OnServerStopped clear it; SaveChanges and DoRestart branch on it.
    /// </summary>
    private bool serverEnabled = true;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage tabService;
    private System.Windows.Forms.TabPage tabOther;
    private System.Windows.Forms.GroupBox boxService1;
    private System.Windows.Forms.CheckBox cbRunAsService;
    private System.Windows.Forms.GroupBox boxService2;
    private System.Windows.Forms.RichTextBox remotingStatus;
    /// <summary>
    /// Reused buffer for the last 1000 status lines, filled when the status box grows past that
    /// count.
    /// </summary>
    private string[] statusLines = new string[1000];
    private System.Windows.Forms.GroupBox boxOther1;
    private System.Windows.Forms.TextBox logFile;
    private System.Windows.Forms.CheckBox cbLogToFile;
    private System.Windows.Forms.Label fileLabel;
    private System.Windows.Forms.Label lbLogLevel;
    private System.Windows.Forms.Button btBrowseLogFile;
    private System.Windows.Forms.ContextMenu notifyContextMenu;
    private System.Windows.Forms.MenuItem menuStartApplication;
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
    private System.Windows.Forms.Label lbDeleteLog;
    private ServiceControlForm.NotifyingNumericUpDown deleteLogDays;
    private System.Windows.Forms.CheckBox cbDeleteLog;
    private System.Windows.Forms.Label lbRotateLog;
    private ServiceControlForm.NotifyingNumericUpDown rotateLogDays;
    private System.Windows.Forms.CheckBox cbRotateLog;
    private System.Windows.Forms.Timer statusTimer;
    private System.Windows.Forms.ComboBox comboLogLevel;

    /// <summary>
    /// The current host. It is created or replaced only in UpdateServerOptions, and each background
    /// action receives this reference when the action is built.
    /// </summary>
    private ServiceHostBase remotingService;
    /// <summary>
    /// Passed to every DirectServiceHost. The parameterless constructor passes null, which replaces
    /// this empty-array default.
    /// </summary>
    private string[] startupArgs = new string[0];
    /// <summary>
    /// True once a start callback succeeds and false after any stop callback. DoStart returns early
    /// when it is set, and DoStop returns early when it is clear.
    /// </summary>
    private bool isRunning = false;
    /// <summary>
    /// Set while a background start, stop or restart is pending. UpdateMenu disables the start,
    /// restart and stop commands while it is set.
    /// </summary>
    private bool isBusy = false;
    /// <summary>
    /// Set by EnableSave; it drives the Save button and makes DoStart save before starting.
    /// </summary>
    private bool settingsChanged = false;
    /// <summary>
    /// While true, EnableSave ignores control changes, so filling controls from stored values does
    /// not mark the settings dirty.
    /// </summary>
    private bool isLoadingSettings = false;

    private System.Windows.Forms.ContextMenuStrip statusContextMenu;
    private System.Windows.Forms.ToolStripMenuItem menuCopyStatus;
    private System.Windows.Forms.ToolStripMenuItem menuClearStatus;
    private System.Windows.Forms.TabPage tabRemoting;
    private RemotingLogView remotingLogView;
    private RemotingSettingsView remotingSettingsView;
    private RemotingAuthView remotingAuthView;

    /// <summary>
    /// Lazily created by GetResources; code that reads this field directly depends on GetResources
    /// having already run.
    /// </summary>
    private static System.Resources.ResourceManager resources;

    #region Constructor and Initialization

    public ServiceControlForm()
      : this((string[])null)
    {
    }

    /// <summary>
    /// Initialization and settings loading sit in separate try blocks so a failure in one still
    /// lets the other run; both failures go to the logger rather than to a message box.
    /// </summary>
    public ServiceControlForm(string[] args)
    {
      InitializeComponent();
      startupArgs = args;

      try
      {
        Initialize();
      }
      catch (Exception e)
      {
        // The two-string ShowError overload only writes to ServiceLogger; the overload that takes
        // an owner window is the one that shows a message box.
        ShowError("Initialize", ExceptionFormatter.V(e));
      }
      try
      {
        LoadSettings();
      }
      catch (Exception exception)
      {
        ShowError("LoadSettings", ExceptionFormatter.V(exception));
      }
    }

    /// <summary>
    /// The first call builds the manager for the "RemotingForm" resources in this assembly, and
    /// later calls reuse it.
    /// </summary>
    internal static System.Resources.ResourceManager GetResources()
    {
      if (resources == null)
      {
        resources = new System.Resources.ResourceManager("RemotingForm", typeof(ServiceControlForm).Assembly);
      }
      return resources;
    }

    #endregion

    #region Form events

    /// <summary>
    /// The order matters: the listener is attached before any host work so start-up traces reach
    /// the status box, and the host must exist before the running check. Exceptions are logged, and
    /// base.OnLoad still runs so the Load event fires.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      try
      {
        AttachTraceListener();

        UpdateServerOptions();

        if (!VerifyPrerequisites())
          return;

        // If an existing host already reports running, the UI goes straight to the running state
        // instead of starting it a second time.
        if (remotingService is DirectServiceHost)
          isRunning = remotingService.LR();

        if (!isRunning)
          DoStart(true, false);
        else
          Running();
      }
      catch (Exception exception)
      {
        ShowError("Service", ExceptionFormatter.V(exception));
      }

      base.OnLoad(e);
    }

    #endregion

    #region Control methods

    /// <summary>
    /// Builds and lays out every control. The form starts minimized and hidden from the taskbar
    /// with the tray icon visible, and tabRemoting is added first so it is the selected tab. The
    /// btSave, btExit, btHelp and form icon lines read the resources field directly, which works
    /// only because the btStart lines have already called GetResources.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.btStart = new System.Windows.Forms.ToolStripButton();
      this.btRestart = new System.Windows.Forms.ToolStripButton();
      this.btStop = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.btSave = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btExit = new System.Windows.Forms.ToolStripButton();
      this.btHelp = new System.Windows.Forms.ToolStripButton();
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.lbStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabService = new System.Windows.Forms.TabPage();
      this.boxService2 = new System.Windows.Forms.GroupBox();
      this.remotingStatus = new System.Windows.Forms.RichTextBox();
      this.statusContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
      this.menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
      this.boxService1 = new System.Windows.Forms.GroupBox();
      this.cbRunAsService = new System.Windows.Forms.CheckBox();
      this.tabOther = new System.Windows.Forms.TabPage();
      this.boxOther1 = new System.Windows.Forms.GroupBox();
      this.lbDeleteLog = new System.Windows.Forms.Label();
      this.deleteLogDays = new ServiceControlForm.NotifyingNumericUpDown();
      this.cbDeleteLog = new System.Windows.Forms.CheckBox();
      this.lbRotateLog = new System.Windows.Forms.Label();
      this.rotateLogDays = new ServiceControlForm.NotifyingNumericUpDown();
      this.cbRotateLog = new System.Windows.Forms.CheckBox();
      this.logFile = new System.Windows.Forms.TextBox();
      this.cbLogToFile = new System.Windows.Forms.CheckBox();
      this.fileLabel = new System.Windows.Forms.Label();
      this.lbLogLevel = new System.Windows.Forms.Label();
      this.btBrowseLogFile = new System.Windows.Forms.Button();
      this.comboLogLevel = new System.Windows.Forms.ComboBox();
      this.notifyContextMenu = new System.Windows.Forms.ContextMenu();
      this.menuStartApplication = new System.Windows.Forms.MenuItem();
      this.menuSeparator1 = new System.Windows.Forms.MenuItem();
      this.menuStartServer = new System.Windows.Forms.MenuItem();
      this.menuRestartServer = new System.Windows.Forms.MenuItem();
      this.menuStopServer = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.menuServerOptions = new System.Windows.Forms.MenuItem();
      this.menuHelp = new System.Windows.Forms.MenuItem();
      this.menuSeparator2 = new System.Windows.Forms.MenuItem();
      this.menuExit = new System.Windows.Forms.MenuItem();
      this.notifyIconApplication = new System.Windows.Forms.NotifyIcon(this.components);
      this.statusTimer = new System.Windows.Forms.Timer(this.components);
      this.tabRemoting = new System.Windows.Forms.TabPage();
      this.remotingSettingsView = new RemotingSettingsView();
      this.remotingLogView = new RemotingLogView();
      this.remotingAuthView = new RemotingAuthView();
      this.toolStrip.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabService.SuspendLayout();
      this.boxService2.SuspendLayout();
      this.statusContextMenu.SuspendLayout();
      this.boxService1.SuspendLayout();
      this.tabOther.SuspendLayout();
      this.boxOther1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.deleteLogDays)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rotateLogDays)).BeginInit();
      this.tabRemoting.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btStart,
            this.btRestart,
            this.btStop,
            this.toolStripSeparator3,
            this.btSave,
            this.toolStripSeparator1,
            this.btExit,
            this.btHelp});
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(629, 25);
      this.toolStrip.TabIndex = 39;
      this.toolStrip.Text = "toolStrip1";
      // 
      // btStart
      // 
      this.btStart.Image = ((System.Drawing.Image)(GetResources().GetObject("btStart_Image")));
      this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btStart.Name = "btStart";
      this.btStart.Size = new System.Drawing.Size(51, 22);
      this.btStart.Tag = "Start";
      this.btStart.Text = GetResources().GetString("btStart_Text");
      // 
      // btRestart
      // 
      this.btRestart.Enabled = false;
      this.btRestart.Image = ((System.Drawing.Image)(GetResources().GetObject("btRestart_Image")));
      this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btRestart.Name = "btRestart";
      this.btRestart.Size = new System.Drawing.Size(63, 22);
      this.btRestart.Tag = "Restart";
      this.btRestart.Text = GetResources().GetString("btRestart_Text");
      // 
      // btStop
      // 
      this.btStop.Enabled = false;
      this.btStop.Image = ((System.Drawing.Image)(GetResources().GetObject("btStop_Image")));
      this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btStop.Name = "btStop";
      this.btStop.Size = new System.Drawing.Size(51, 22);
      this.btStop.Tag = "Stop";
      this.btStop.Text = GetResources().GetString("btStop_Text");
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
      // 
      // btSave
      // 
      this.btSave.Enabled = false;
      this.btSave.Image = ((System.Drawing.Image)(resources.GetObject("btSave_Image")));
      this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btSave.Name = "btSave";
      this.btSave.Size = new System.Drawing.Size(100, 22);
      this.btSave.Tag = "Save Changes";
      this.btSave.Text = GetResources().GetString("btSave_Text");
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // btExit
      // 
      this.btExit.Image = ((System.Drawing.Image)(resources.GetObject("btExit_Image")));
      this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btExit.Name = "btExit";
      this.btExit.Size = new System.Drawing.Size(45, 22);
      this.btExit.Tag = "Exit";
      this.btExit.Text = GetResources().GetString("btExit_Text");
      // 
      // btHelp
      // 
      this.btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.btHelp.Image = ((System.Drawing.Image)(resources.GetObject("btHelp_Image")));
      this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(52, 22);
      this.btHelp.Tag = "Help";
      this.btHelp.Text = GetResources().GetString("btHelp_Text");
      // 
      // statusStrip
      // 
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbStatusLabel});
      this.statusStrip.Location = new System.Drawing.Point(0, 434);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.Size = new System.Drawing.Size(629, 22);
      this.statusStrip.TabIndex = 41;
      this.statusStrip.Text = "statusStrip1";
      // 
      // lbStatusLabel
      // 
      this.lbStatusLabel.Name = "lbStatusLabel";
      this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
      this.lbStatusLabel.Text = GetResources().GetString("lbStatusLabel_Text");
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.tabRemoting);
      this.tabControl.Controls.Add(this.tabService);
      this.tabControl.Controls.Add(this.tabOther);
      this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControl.Location = new System.Drawing.Point(0, 25);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(629, 409);
      this.tabControl.TabIndex = 42;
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
      this.tabService.Text = GetResources().GetString("tabService_Text");
      this.tabService.UseVisualStyleBackColor = true;
      // 
      // boxService2
      // 
      this.boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.boxService2.Controls.Add(this.remotingStatus);
      this.boxService2.Location = new System.Drawing.Point(8, 64);
      this.boxService2.Name = "boxService2";
      this.boxService2.Size = new System.Drawing.Size(605, 313);
      this.boxService2.TabIndex = 1;
      this.boxService2.TabStop = false;
      this.boxService2.Text = GetResources().GetString("boxService2_Text");
      // 
      // remotingStatus
      // 
      this.remotingStatus.BackColor = System.Drawing.SystemColors.Window;
      this.remotingStatus.ContextMenuStrip = this.statusContextMenu;
      this.remotingStatus.Dock = System.Windows.Forms.DockStyle.Fill;
      this.remotingStatus.Location = new System.Drawing.Point(3, 16);
      this.remotingStatus.Name = "remotingStatus";
      this.remotingStatus.ReadOnly = true;
      this.remotingStatus.Size = new System.Drawing.Size(599, 294);
      this.remotingStatus.TabIndex = 0;
      this.remotingStatus.TabStop = false;
      this.remotingStatus.Text = "";
      // 
      // statusContextMenu
      // 
      this.statusContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyStatus,
            this.menuClearStatus});
      this.statusContextMenu.Name = "statusContextMenu";
      this.statusContextMenu.Size = new System.Drawing.Size(103, 48);
      // 
      // menuCopyStatus
      // 
      this.menuCopyStatus.Name = "menuCopyStatus";
      this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
      this.menuCopyStatus.Text = GetResources().GetString("menuCopyStatus_Text");
      // 
      // menuClearStatus
      // 
      this.menuClearStatus.Name = "menuClearStatus";
      this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
      this.menuClearStatus.Text = GetResources().GetString("menuClearStatus_Text");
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
      this.boxService1.Text = GetResources().GetString("boxService1_Text");
      // 
      // cbRunAsService
      // 
      this.cbRunAsService.AutoSize = true;
      this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
      this.cbRunAsService.Name = "cbRunAsService";
      this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
      this.cbRunAsService.TabIndex = 0;
      this.cbRunAsService.Text = GetResources().GetString("cbRunAsService_Text");
      this.cbRunAsService.UseVisualStyleBackColor = true;
      // 
      // tabOther
      // 
      this.tabOther.Controls.Add(this.boxOther1);
      this.tabOther.Location = new System.Drawing.Point(4, 22);
      this.tabOther.Name = "tabOther";
      this.tabOther.Size = new System.Drawing.Size(621, 383);
      this.tabOther.TabIndex = 3;
      this.tabOther.Text = GetResources().GetString("tabOther_Text");
      this.tabOther.UseVisualStyleBackColor = true;
      // 
      // boxOther1
      // 
      this.boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.boxOther1.Controls.Add(this.lbDeleteLog);
      this.boxOther1.Controls.Add(this.deleteLogDays);
      this.boxOther1.Controls.Add(this.cbDeleteLog);
      this.boxOther1.Controls.Add(this.lbRotateLog);
      this.boxOther1.Controls.Add(this.rotateLogDays);
      this.boxOther1.Controls.Add(this.cbRotateLog);
      this.boxOther1.Controls.Add(this.logFile);
      this.boxOther1.Controls.Add(this.cbLogToFile);
      this.boxOther1.Controls.Add(this.fileLabel);
      this.boxOther1.Controls.Add(this.lbLogLevel);
      this.boxOther1.Controls.Add(this.btBrowseLogFile);
      this.boxOther1.Controls.Add(this.comboLogLevel);
      this.boxOther1.Location = new System.Drawing.Point(8, 8);
      this.boxOther1.Name = "boxOther1";
      this.boxOther1.Size = new System.Drawing.Size(605, 166);
      this.boxOther1.TabIndex = 1;
      this.boxOther1.TabStop = false;
      this.boxOther1.Text = GetResources().GetString("boxOther1_Text");
      // 
      // lbDeleteLog
      // 
      this.lbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lbDeleteLog.AutoSize = true;
      this.lbDeleteLog.Location = new System.Drawing.Point(295, 136);
      this.lbDeleteLog.Name = "lbDeleteLog";
      this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
      this.lbDeleteLog.TabIndex = 11;
      this.lbDeleteLog.Text = GetResources().GetString("lbDeleteLog_Text");
      // 
      // deleteLogDays
      // 
      this.deleteLogDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.deleteLogDays.Location = new System.Drawing.Point(235, 134);
      this.deleteLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.deleteLogDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
      this.deleteLogDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.deleteLogDays.Name = "deleteLogDays";
      this.deleteLogDays.Size = new System.Drawing.Size(57, 20);
      this.deleteLogDays.TabIndex = 10;
      this.deleteLogDays.Value = new decimal(new int[] {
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
      this.cbDeleteLog.Text = GetResources().GetString("cbDeleteLog_Text");
      this.cbDeleteLog.UseVisualStyleBackColor = true;
      // 
      // lbRotateLog
      // 
      this.lbRotateLog.AutoSize = true;
      this.lbRotateLog.Location = new System.Drawing.Point(194, 110);
      this.lbRotateLog.Name = "lbRotateLog";
      this.lbRotateLog.Size = new System.Drawing.Size(29, 13);
      this.lbRotateLog.TabIndex = 8;
      this.lbRotateLog.Text = "days";
      // 
      // rotateLogDays
      // 
      this.rotateLogDays.Location = new System.Drawing.Point(135, 108);
      this.rotateLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.rotateLogDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
      this.rotateLogDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.rotateLogDays.Name = "rotateLogDays";
      this.rotateLogDays.Size = new System.Drawing.Size(56, 20);
      this.rotateLogDays.TabIndex = 7;
      this.rotateLogDays.Value = new decimal(new int[] {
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
      this.cbRotateLog.Text = GetResources().GetString("cbRotateLog_Text");
      this.cbRotateLog.UseVisualStyleBackColor = true;
      // 
      // logFile
      // 
      this.logFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.logFile.BackColor = System.Drawing.SystemColors.Window;
      this.logFile.Location = new System.Drawing.Point(73, 79);
      this.logFile.Name = "logFile";
      this.logFile.Size = new System.Drawing.Size(492, 20);
      this.logFile.TabIndex = 4;
      this.logFile.TabStop = false;
      // 
      // cbLogToFile
      // 
      this.cbLogToFile.AutoSize = true;
      this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
      this.cbLogToFile.Name = "cbLogToFile";
      this.cbLogToFile.Size = new System.Drawing.Size(112, 17);
      this.cbLogToFile.TabIndex = 2;
      this.cbLogToFile.Text = GetResources().GetString("cbLogToFile_Text");
      this.cbLogToFile.UseVisualStyleBackColor = true;
      // 
      // fileLabel
      // 
      this.fileLabel.AutoSize = true;
      this.fileLabel.Location = new System.Drawing.Point(41, 82);
      this.fileLabel.Name = "fileLabel";
      this.fileLabel.Size = new System.Drawing.Size(26, 13);
      this.fileLabel.TabIndex = 3;
      this.fileLabel.Text = GetResources().GetString("fileLabel_Text");
      // 
      // lbLogLevel
      // 
      this.lbLogLevel.AutoSize = true;
      this.lbLogLevel.Location = new System.Drawing.Point(9, 22);
      this.lbLogLevel.Name = "lbLogLevel";
      this.lbLogLevel.Size = new System.Drawing.Size(58, 13);
      this.lbLogLevel.TabIndex = 0;
      this.lbLogLevel.Text = GetResources().GetString("label12_Text");
      // 
      // btBrowseLogFile
      // 
      this.btBrowseLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btBrowseLogFile.Location = new System.Drawing.Point(571, 77);
      this.btBrowseLogFile.Name = "btBrowseLogFile";
      this.btBrowseLogFile.Size = new System.Drawing.Size(28, 22);
      this.btBrowseLogFile.TabIndex = 5;
      this.btBrowseLogFile.Text = GetResources().GetString("btBrowerLogFile_Text");
      this.btBrowseLogFile.UseVisualStyleBackColor = true;
      // 
      // comboLogLevel
      // 
      this.comboLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboLogLevel.FormattingEnabled = true;
      this.comboLogLevel.Location = new System.Drawing.Point(73, 19);
      this.comboLogLevel.Name = "comboLogLevel";
      this.comboLogLevel.Size = new System.Drawing.Size(153, 21);
      this.comboLogLevel.TabIndex = 1;
      // 
      // notifyContextMenu
      // 
      this.notifyContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuStartApplication,
            this.menuSeparator1,
            this.menuStartServer,
            this.menuRestartServer,
            this.menuStopServer,
            this.menuItem5,
            this.menuServerOptions,
            this.menuHelp,
            this.menuSeparator2,
            this.menuExit});
      // 
      // menuStartApplication
      // 
      this.menuStartApplication.DefaultItem = true;
      this.menuStartApplication.Index = 0;
      this.menuStartApplication.Text = GetResources().GetString("menubtStartApplication_Text");
      // 
      // menuSeparator1
      // 
      this.menuSeparator1.Index = 1;
      this.menuSeparator1.Text = "-";
      // 
      // menuStartServer
      // 
      this.menuStartServer.Index = 2;
      this.menuStartServer.Text = GetResources().GetString("menubtStartServer_Text");
      // 
      // menuRestartServer
      // 
      this.menuRestartServer.Enabled = false;
      this.menuRestartServer.Index = 3;
      this.menuRestartServer.Text = GetResources().GetString("menubtRestartServer_Text");
      // 
      // menuStopServer
      // 
      this.menuStopServer.Enabled = false;
      this.menuStopServer.Index = 4;
      this.menuStopServer.Text = GetResources().GetString("menubtStopServer_Text");
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 5;
      this.menuItem5.Text = GetResources().GetString("menuItem5_Text");
      // 
      // menuServerOptions
      // 
      this.menuServerOptions.Index = 6;
      this.menuServerOptions.Text = GetResources().GetString("menubtServerOptions_Text");
      // 
      // menuHelp
      // 
      this.menuHelp.Index = 7;
      this.menuHelp.Text = GetResources().GetString("menubtHelp_Text");
      // 
      // menuSeparator2
      // 
      this.menuSeparator2.Index = 8;
      this.menuSeparator2.Text = "-";
      // 
      // menuExit
      // 
      this.menuExit.Index = 9;
      this.menuExit.Text = GetResources().GetString("menubtExit_Text");
      // 
      // notifyIconApplication
      // 
      this.notifyIconApplication.ContextMenu = this.notifyContextMenu;
      this.notifyIconApplication.Text = GetResources().GetString("notifyIconApplication_Text");
      this.notifyIconApplication.Visible = true;
      this.notifyIconApplication.DoubleClick += new System.EventHandler(this.notifyIconApplication_DoubleClick);
      this.notifyIconApplication.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconApplication_MouseUp);
      // 
      // statusTimer
      // 
      this.statusTimer.Enabled = true;
      // 
      // tabRemoting
      // 
      this.tabRemoting.Controls.Add(this.remotingAuthView);
      this.tabRemoting.Controls.Add(this.remotingSettingsView);
      this.tabRemoting.Controls.Add(this.remotingLogView);
      this.tabRemoting.Location = new System.Drawing.Point(4, 22);
      this.tabRemoting.Name = "tabRemoting";
      this.tabRemoting.Padding = new System.Windows.Forms.Padding(3);
      this.tabRemoting.Size = new System.Drawing.Size(621, 383);
      this.tabRemoting.TabIndex = 4;
      this.tabRemoting.Text = GetResources().GetString("tabRemoting_Text");
      this.tabRemoting.UseVisualStyleBackColor = true;
      // 
      // remotingSettingsView
      // 
      this.remotingSettingsView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.remotingSettingsView.Location = new System.Drawing.Point(8, 5);
      this.remotingSettingsView.Margin = new System.Windows.Forms.Padding(0);
      this.remotingSettingsView.Name = "remotingSettingsView";
      this.remotingSettingsView.Size = new System.Drawing.Size(606, 107);
      this.remotingSettingsView.TabIndex = 1;
      // 
      // remotingLogView
      // 
      this.remotingLogView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.remotingLogView.Location = new System.Drawing.Point(8, 115);
      this.remotingLogView.Name = "remotingLogView";
      this.remotingLogView.Size = new System.Drawing.Size(606, 263);
      this.remotingLogView.TabIndex = 0;
      // 
      // remotingAuthView
      // 
      this.remotingAuthView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.remotingAuthView.Location = new System.Drawing.Point(8, 5);
      this.remotingAuthView.Margin = new System.Windows.Forms.Padding(0);
      this.remotingAuthView.Name = "remotingAuthView";
      this.remotingAuthView.Size = new System.Drawing.Size(606, 107);
      this.remotingAuthView.TabIndex = 2;
      // 
      // ServiceControlForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(629, 456);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.toolStrip);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "ServiceControlForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.SQL_DRIVER_NAME;
      this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.tabControl.ResumeLayout(false);
      this.tabService.ResumeLayout(false);
      this.boxService2.ResumeLayout(false);
      this.statusContextMenu.ResumeLayout(false);
      this.boxService1.ResumeLayout(false);
      this.boxService1.PerformLayout();
      this.tabOther.ResumeLayout(false);
      this.boxOther1.ResumeLayout(false);
      this.boxOther1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.deleteLogDays)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rotateLogDays)).EndInit();
      this.tabRemoting.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Runs after InitializeComponent, so the resources field is already set. The log-level combo
    /// lists the TraceLevel names Off, Error, Warning, Info and Verbose.
    /// </summary>
    private void Initialize()
    {
      // Icons

      notifyIconApplication.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");

      // Fill log levels
      comboLogLevel.Items.AddRange(System.Enum.GetNames(typeof(System.Diagnostics.TraceLevel)));

      // Hook events
      HookEvents();
    }

    /// <summary>
    /// Calling DetachTraceListener first makes a repeated call replace the listener this code added
    /// earlier instead of adding a second one.
    /// </summary>
    private static void AttachTraceListener()
    {
      DetachTraceListener();

      TraceLogListener traceListener = new TraceLogListener();
      System.Diagnostics.Trace.Listeners.Add(traceListener);
    }

    /// <summary>
    /// Removes only the first TraceLogListener found; the break also avoids indexing past the
    /// removed slot.
    /// </summary>
    private static void DetachTraceListener()
    {
      for (int i = 0; i < System.Diagnostics.Trace.Listeners.Count; i++)
      {
        if (System.Diagnostics.Trace.Listeners[i] is TraceLogListener)
        {
          System.Diagnostics.Trace.Listeners[i].Close();
          System.Diagnostics.Trace.Listeners.RemoveAt(i);
          break;
        }
      }
    }

    /// <summary>
    /// All toolbar, tray-menu and settings handlers are wired here; only the tray icon's
    /// DoubleClick and MouseUp are wired in InitializeComponent. Calling this twice would make
    /// every handler fire twice.
    /// </summary>
    private void HookEvents()
    {
      statusTimer.Tick += new System.EventHandler(this.UpdateServiceStatus);
      menuStartServer.Click += new System.EventHandler(this.StartNow);
      menuRestartServer.Click += new System.EventHandler(this.Restart);
      menuStopServer.Click += new System.EventHandler(this.Stop);
      menuServerOptions.Click += new System.EventHandler(this.OpenServerOptions);
      menuExit.Click += new System.EventHandler(this.Exit);
      menuHelp.Click += new System.EventHandler(this.Help);
      menuStartApplication.Click += new System.EventHandler(this.ShowConfigurator);

      btStart.Click += new System.EventHandler(this.StartNow);
      btRestart.Click += new System.EventHandler(this.Restart);
      btStop.Click += new System.EventHandler(this.Stop);
      btSave.Click += new System.EventHandler(this.SaveChanges);
      btExit.Click += new System.EventHandler(this.Exit);
      btHelp.Click += new System.EventHandler(this.Help);

      cbRunAsService.CheckedChanged += new System.EventHandler(this.RunAsService_CheckedChanged);

      menuCopyStatus.Click += new System.EventHandler(this.menuCopyStatus_Click);
      menuClearStatus.Click += new System.EventHandler(this.menuClearStatus_Click);

      comboLogLevel.SelectedIndexChanged += new System.EventHandler(this.comboLogLevel_SelectedIndexChanged);
      cbLogToFile.CheckedChanged += new System.EventHandler(this.LogToFile_CheckedChanged);
      logFile.TextChanged += new System.EventHandler(this.logFile_TextChanged);
      btBrowseLogFile.Click += new System.EventHandler(this.btLogFileBrowse_Click);
      cbRotateLog.CheckedChanged += new System.EventHandler(this.RotateLog_CheckedChanged);
      // The days boxes report each text edit through NotifyingNumericUpDown rather than
      // ValueChanged, so typing alone marks the settings changed.
      rotateLogDays.AddTextChangedHandler(new System.EventHandler(this.logFileSizeLimitMB_ValueChanged));
      cbDeleteLog.CheckedChanged += new System.EventHandler(this.DeleteLog_CheckedChanged);
      deleteLogDays.AddTextChangedHandler(new System.EventHandler(this.maxLogAgeInDays_ValueChanged));
    }
    #endregion

    #region Form events

    /// <summary>
    /// Disposing components also disposes the tray icon, timer and status context menu created with
    /// that container, which removes the tray icon.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void UpdateServiceStatus(object sender, EventArgs e)
    {
      IList<string> messages = TraceLogListener.X();

      foreach (string s in messages)
      {
        remotingStatus.AppendText(s + Environment.NewLine);

        int diff = 1000 - remotingStatus.Lines.Length;
        if (diff < 0)
        {
          Array.Copy(remotingStatus.Lines, -diff, statusLines, 0, 1000);
          remotingStatus.Lines = statusLines;
        }
        remotingStatus.SelectionStart = remotingStatus.TextLength - 1;
        remotingStatus.SelectionLength = 1;
        remotingStatus.ScrollToCaret();
      }
    }

    private void ShowConfigurator(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Marks the server as enabled before starting, so a later save restarts it.
    /// </summary>
    private void StartNow(object sender, EventArgs e)
    {
      serverEnabled = true;
      DoStart(false, false);
    }

    private void Restart(object sender, EventArgs e)
    {
      DoRestart();
    }

    /// <summary>
    /// Clearing serverEnabled first stops SaveChanges from restarting a server the user stopped.
    /// </summary>
    private void Stop(object sender, EventArgs e)
    {
      serverEnabled = false;
      DoStop(false);
    }

    /// <summary>
    /// After a successful save, a running or enabled server is restarted to pick up the settings.
    /// Otherwise only the host object is refreshed, and the menus are updated in both cases.
    /// </summary>
    private void SaveChanges(object sender, EventArgs e)
    {
      if (!SaveSettings())
        return;

      if (serverEnabled)
        DoRestart();
      else
        UpdateServerOptions();
      UpdateMenuStatus();
    }

    /// <summary>
    /// Asks for confirmation first. When the host is a ServerServiceHost and LR() returns true, the
    /// form is disposed only after the background stop succeeds, through ServerStoppedForExit;
    /// otherwise it is disposed at once.
    /// </summary>
    private void Exit(object sender, EventArgs e)
    {
      if (!ShowWarning(this, GetResources().GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
        return;

      if (remotingService is ServerServiceHost && remotingService.LR())
      {
        // Stop service
        DoStop(true);
      }
      else
      {
        base.Dispose();
      }
    }

    private void Help(object sender, EventArgs e)
    {
      // Opens whatever target the MESSAGE_HELP resource string holds through the shell.
      System.Diagnostics.Process.Start(GetResources().GetString("MESSAGE_HELP"));
    }

    private void OpenServerOptions(object sender, EventArgs e)
    {
      ShowOptions();
    }

    private void notifyIconApplication_DoubleClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Only in run-as-service mode: the first installed service whose name matches the configured
    /// service name and is not stopped switches the UI to Running. No match leaves the UI
    /// unchanged.
    /// </summary>
    private void notifyIconApplication_MouseUp(object sender, MouseEventArgs e)
    {
      if (!cbRunAsService.Checked)
        return;

      ServiceController[] services = ServiceController.GetServices();
      for (int i = 0; i < services.Length; i++)
      {
        ServiceController service = services[i];

        if (service.ServiceName.Equals(EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME) && service.Status != ServiceControllerStatus.Stopped)
        {
          UpdateServiceStatus();
          break;
        }
      }
    }

    private void RunAsService_CheckedChanged(object sender, EventArgs e)
    {
      EnableSave();
    }

    private void menuClearStatus_Click(object sender, EventArgs e)
    {
      if (ShowWarning(this, ServiceSettingsKeys.ClearLogsConfirmation, MessageBoxButtons.YesNo, DialogResult.Yes))
      {
        remotingStatus.Text = "";
      }
    }

    /// <summary>
    /// Clipboard.SetText rejects empty text, so the length checks pick the selection, then the
    /// whole log, and clear the clipboard when there is nothing to copy.
    /// </summary>
    private void menuCopyStatus_Click(object sender, EventArgs e)
    {
      if (remotingStatus.SelectedText.Length > 0)
      {
        System.Windows.Forms.Clipboard.SetText(remotingStatus.SelectedText);
      }
      else if (remotingStatus.Text.Length > 0)
      {
        System.Windows.Forms.Clipboard.SetText(remotingStatus.Text);
      }
      else
      {
        System.Windows.Forms.Clipboard.Clear();
      }
    }

    private void comboLogLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
      EnableSave();
    }

    /// <summary>
    /// Setting the rotate and delete boxes raises their own CheckedChanged handlers when the value
    /// actually changes; EnableSettingsInput then enables or disables the dependent inputs.
    /// </summary>
    private void LogToFile_CheckedChanged(object sender, EventArgs e)
    {
      cbRotateLog.Checked = cbLogToFile.Checked;
      cbDeleteLog.Checked = cbLogToFile.Checked;
      EnableSave();
      EnableSettingsInput();
    }

    private void logFile_TextChanged(object sender, EventArgs e)
    {
      EnableSave();
    }

    /// <summary>
    /// The dialog starts in the folder of the current log path, for example C:\logs for
    /// C:\logs\app.txt. A bare file name yields an empty directory, so the current directory is
    /// used instead. Only a confirmed choice replaces the path and marks the settings changed.
    /// </summary>
    private void btLogFileBrowse_Click(object sender, EventArgs e)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();

      if (!string.IsNullOrEmpty(logFile.Text))
      {
        saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(logFile.Text);
      }
      if (string.IsNullOrEmpty(saveFileDialog.InitialDirectory))
      {
        saveFileDialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
      }
      saveFileDialog.CreatePrompt = true;
      saveFileDialog.CheckFileExists = false;
      saveFileDialog.CheckPathExists = true;
      saveFileDialog.DefaultExt = "*.txt";
      saveFileDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
      saveFileDialog.FilterIndex = 0;
      if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
      {
        logFile.Text = saveFileDialog.FileName;
        EnableSave();
      }
    }

    private void RotateLog_CheckedChanged(object sender, EventArgs e)
    {
      EnableSave();
      EnableSettingsInput();
    }

    private void logFileSizeLimitMB_ValueChanged(object sender, EventArgs e)
    {
      EnableSave();
    }

    private void DeleteLog_CheckedChanged(object sender, EventArgs e)
    {
      EnableSave();
      EnableSettingsInput();
    }

    private void maxLogAgeInDays_ValueChanged(object sender, EventArgs e)
    {
      EnableSave();
    }

    /// <summary>
    /// At Windows shutdown the close proceeds normally so the session can end; every other close is
    /// turned into a hide below.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // Form passes a FormClosingEventArgs through this CancelEventArgs parameter; the as-cast
      // yields null if some other CancelEventArgs arrives, and that case is then treated as a
      // normal close.
      FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
      if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
      {
        base.OnClosing(e);
        return;
      }

      // Hide the form
      this.Hide();

      // Hide from taskbar
      this.ShowInTaskbar = false;
      // Except at Windows shutdown (handled above), closing only hides the form and leaves the tray
      // icon alive. Only Exit or a finished stop-for-exit disposes the form, so removing this line
      // would end the tool through the window's close box.
      e.Cancel = true;

      base.OnClosing(e);
    }
    #endregion

    #region Message box functions

    private static void ShowError(System.Windows.Forms.IWin32Window owner, string format)
    {
      MessageBox.Show(owner, format, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Returns true only when the button the user clicks equals the expected result, for example
    /// Yes for a YesNo box.
    /// </summary>
    private static bool ShowWarning(System.Windows.Forms.IWin32Window owner, string format, MessageBoxButtons buttonType, DialogResult result)
    {
      bool retVal = MessageBox.Show(owner, format, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttonType, MessageBoxIcon.Asterisk) == result;
      return retVal;
    }
    #endregion

    #region Status Changing Functions

    /// <summary>
    /// Brings the hidden or minimized window back, puts it in the taskbar and gives it focus;
    /// OnClosing later reverses this.
    /// </summary>
    private void ShowOptions()
    {
      Show();
      this.ShowInTaskbar = true;
      this.WindowState = FormWindowState.Normal;
      this.Activate();
      this.BringToFront();
      this.Invalidate(true);
    }

    /// <summary>
    /// Enable table: idle and stopped enables only Start; idle and running enables Restart and
    /// Stop; while busy all three are disabled. The tray items mirror the toolbar buttons.
    /// </summary>
    private void UpdateMenu()
    {
      menuStartServer.Enabled = btStart.Enabled = !isRunning && !isBusy;
      menuRestartServer.Enabled = btRestart.Enabled = isRunning && !isBusy;
      menuStopServer.Enabled = btStop.Enabled = isRunning && !isBusy;

      btSave.Enabled = settingsChanged;

    }

    /// <summary>
    /// The rotate and delete day boxes need both logging to file and their own checkbox, so
    /// unchecking log-to-file disables the whole group.
    /// </summary>
    private void EnableSettingsInput()
    {
      logFile.Enabled = cbLogToFile.Checked;
      btBrowseLogFile.Enabled = cbLogToFile.Checked;
      cbRotateLog.Enabled = cbLogToFile.Checked;
      rotateLogDays.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
      lbRotateLog.Enabled = cbRotateLog.Enabled;
      cbDeleteLog.Enabled = cbLogToFile.Checked;
      deleteLogDays.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
      lbDeleteLog.Enabled = cbDeleteLog.Enabled;
    }

    private void EnableSave()
    {
      if (!isLoadingSettings)
      {
        btSave.Enabled = true;
        settingsChanged = true;
      }
    }

    private void UpdateMenuOptions()
    {
      menuServerOptions.Enabled = !isBusy;
    }

    /// <summary>
    /// Used when an external service is found running; it sets the same state as ServerStarted
    /// without any background action.
    /// </summary>
    private void UpdateServiceStatus()
    {
      UpdateServiceStatus(ServiceSettingsKeys.Running);
      isBusy = false;
      isRunning = true;
      UpdateMenuStatus();
    }

    /// <summary>
    /// Background threads can reach this path, so the label and tray text are set through Invoke on
    /// the UI thread when required.
    /// </summary>
    private void UpdateServiceStatus(string status)
    {
      if (InvokeRequired)
      {
        Invoke(new StatusSetter(this.SetStatusText), status);
      }
      else
      {
        SetStatusText(status);
      }
    }

    private void UpdateMenuStatus()
    {
      UpdateMenu();
      UpdateMenuOptions();
      EnableSettingsInput();
    }

    #endregion

    #region Logging

    /// <summary>
    /// Both logging helpers take the shared static ThreadLock so calls from the UI thread and
    /// worker threads reach ServiceLogger one at a time. The local copy ensures that Exit releases
    /// the same object that Enter took.
    /// </summary>
    private void ShowError(string message, string details)
    {
      object ThreadLock = null;
      Monitor.Enter(ThreadLock = ServiceControlForm.ThreadLock);
      try
      {
        ServiceLogger.a(string.Format("Error: {0}, {1}", message, details));
      }
      finally
      {
        Monitor.Exit(ThreadLock);
      }
    }

    private static void ShowInfo(string message)
    {
      object ThreadLock = null;
      Monitor.Enter(ThreadLock = ServiceControlForm.ThreadLock);

      try
      {
        ServiceLogger.u(message);
      }
      finally
      {
        Monitor.Exit(ThreadLock);
      }
    }

    #endregion

    #region Server and Service Start/Stop functions

    /// <summary>
    /// The tray tooltip shows the service name with the status in parentheses, while the status bar
    /// shows the bare status.
    /// </summary>
    private void SetStatusText(string format)
    {
      notifyIconApplication.Text = ServiceSettingsKeys.FormatServiceStatus(format);
      lbStatusLabel.Text = format;
    }

    private bool VerifyPrerequisites()
    {
      bool valid = true;

      return valid;
    }

    /// <summary>
    /// Returns early if the host is already running, and saves pending settings first. The
    /// restarting flag only chooses the status text. The fromLoad success callback is Running,
    /// which just calls ServerStarted, so both paths end in the same state.
    /// </summary>
    private void DoStart(bool fromLoad, bool restarting)
    {
      if (isRunning)
        return;

      if (settingsChanged)
        SaveSettings();

      UpdateSaveStatus();

      if (!VerifyPrerequisites())
        return;

      if (restarting)
        SetRestarting();
      else
        SetStarting();

      if (fromLoad)
        new BackgroundServiceAction(this, new MethodInvoker(this.Running), new MethodInvoker(this.StartFailed), remotingService).StartInBackground();
      else
        new BackgroundServiceAction(this, new MethodInvoker(this.ServerStarted), new MethodInvoker(this.StartFailed), remotingService).StartInBackground();
    }

    /// <summary>
    /// With exit set, a successful stop disposes the form. On failure StopFailed leaves isRunning
    /// as it was, so Stop and Restart become available again.
    /// </summary>
    private void DoStop(bool exit)
    {
      if (!isRunning)
        return;

      SetStopping();

      if (exit)
        new BackgroundServiceAction(this, new MethodInvoker(this.ServerStoppedForExit), new MethodInvoker(this.StopFailed), remotingService).StopInBackground();
      else
        new BackgroundServiceAction(this, new MethodInvoker(this.ServerStopped), new MethodInvoker(this.StopFailed), remotingService).StopInBackground();
    }

    /// <summary>
    /// The restart is a chain: a background stop leads to ServerStoppedForRestart, then to
    /// OnServerStopped(true), then to DoStart(false, true), a background start, and finally
    /// ServerStarted. When serverEnabled is false the call becomes a plain start, which DoStart
    /// skips if the host is already running.
    /// </summary>
    private void DoRestart()
    {
      if (!VerifyPrerequisites())
        return;

      if (serverEnabled)
      {
        SetRestarting();
        new BackgroundServiceAction(this, new MethodInvoker(this.ServerStoppedForRestart), new MethodInvoker(this.StopFailed), remotingService).StopInBackground();
      }
      else
      {
        DoStart(false, false);
      }
    }

    /// <summary>
    /// A new DirectServiceHost is built on every call, but it replaces the current host only when
    /// none exists, or when the type differs and nothing is running. Before the old host is
    /// dropped, the two handlers are passed to its LJ and Ux methods and LJ() is called; the new
    /// host gets them through Ly and LZ.
    /// </summary>
    private void UpdateServerOptions()
    {
      ServiceHostBase server = new DirectServiceHost(startupArgs);

      Type oldType = null;
      Type newType = null;

      if (remotingService != null)
      {
        oldType = remotingService.GetType();
      }

      newType = server.GetType();

      if (remotingService == null || (newType != oldType && !isRunning))
      {
        if (remotingService != null)
        {
          remotingService.LJ(new EventHandler<EventArgs>(this.remotingService_Started));
          remotingService.Ux(new EventHandler<EventArgs>(this.remotingService_Stopped));
          remotingService.LJ();
        }

        remotingService = server;
        remotingService.Ly(new EventHandler<EventArgs>(this.remotingService_Started));
        remotingService.LZ(new EventHandler<EventArgs>(this.remotingService_Stopped));
      }
    }

    private void LoadSettings()
    {
    }

    private bool SaveSettings()
    {
      bool retVal;
      if (!ValidateSettings())
      {
        retVal = false;
      }
      else
      {
        try
        {
          retVal = true;
        }
        catch (Exception e)
        {
          ShowError("Save Settings", e.Message == null ? "" : e.Message);
          ShowError(this, ServiceSettingsKeys.SaveSettingsError);
          retVal = false;
        }
      }
      return retVal;
    }

    private void UpdateSaveStatus()
    {
    }

    private bool ValidateSettings()
    {
      bool result = true;

      return result;
    }

    /// <summary>
    /// Both host event handlers only log their message; they do not change the running flags, which
    /// only the background callbacks set.
    /// </summary>
    private void remotingService_Started(object s, EventArgs e)
    {
      ShowInfo(ServiceSettingsKeys.WebServerStartedMessage);
    }

    private void remotingService_Stopped(object s, EventArgs e)
    {
      ShowInfo(ServiceSettingsKeys.WebServerStoppedMessage);
    }

    private void Running()
    {
      ServerStarted();
    }

    private void SetStarting()
    {
      UpdateServiceStatus(ServiceSettingsKeys.Starting);
      isBusy = true;
      UpdateMenuStatus();
    }

    private void SetRestarting()
    {
      UpdateServiceStatus(ServiceSettingsKeys.Restarting);
      isBusy = true;
      UpdateMenuStatus();
    }

    private void SetStopping()
    {
      UpdateServiceStatus(ServiceSettingsKeys.Stopping);
      isBusy = true;
      UpdateMenuStatus();
    }

    /// <summary>
    /// Success callback for starts: it clears busy, marks the host running and refreshes the
    /// commands, so Restart and Stop become enabled.
    /// </summary>
    private void ServerStarted()
    {
      UpdateServiceStatus(ServiceSettingsKeys.Running);
      isBusy = false;
      isRunning = true;
      UpdateMenuStatus();
    }

    /// <summary>
    /// A failed start goes through the same path as a normal stop, so it also clears serverEnabled
    /// and shows Stopped.
    /// </summary>
    private void StartFailed()
    {
      OnServerStopped(false);
    }

    private void ServerStopped()
    {
      OnServerStopped(false);
    }

    /// <summary>
    /// Runs on the UI thread after a successful stop requested by Exit; disposing here ends the
    /// form and removes its tray icon.
    /// </summary>
    private void ServerStoppedForExit()
    {
      base.Dispose();
    }

    private void ServerStoppedForRestart()
    {
      OnServerStopped(true);
    }

    /// <summary>
    /// Both flags are cleared before UpdateServerOptions so the host can be replaced while stopped.
    /// On restart, serverEnabled is kept and the menu refresh is left to DoStart's SetRestarting.
    /// Otherwise the server is marked disabled and shown as Stopped.
    /// </summary>
    private void OnServerStopped(bool restart)
    {
      isBusy = false;
      isRunning = false;
      if (restart)
      {
        UpdateServiceStatus(ServiceSettingsKeys.Restarting);
      }
      else
      {
        serverEnabled = false;
        UpdateServiceStatus(ServiceSettingsKeys.Stopped);
        UpdateMenuStatus();
      }

      UpdateServerOptions();

      if (restart)
      {
        DoStart(false, true);
      }
    }

    /// <summary>
    /// Logs the failure and clears busy without touching isRunning, so the host is still treated as
    /// running.
    /// </summary>
    private void StopFailed()
    {
      ShowError("Service", ServiceSettingsKeys.StopFailureMessage());
      isBusy = false;
      UpdateMenuStatus();
    }

    /// <summary>
    /// Runs a single start or stop call on a new thread. A true result invokes the success callback
    /// on the form's thread; a false result or an exception invokes the fail callback instead.
    /// ISynchronizeInvoke.Invoke is synchronous, so the worker waits until the callback has run.
    /// </summary>
    private sealed class BackgroundServiceAction
    {
      private MethodInvoker invokeMethod;
      private MethodInvoker finalInvokeIfFail;
      private System.ComponentModel.ISynchronizeInvoke invokeClassObject;
      private ServiceHostBase remotingService;

      public BackgroundServiceAction(System.ComponentModel.ISynchronizeInvoke classObject, MethodInvoker newInvokeMethod, MethodInvoker failInvoke, ServiceHostBase s)
      {
        invokeClassObject = classObject;
        this.invokeMethod = newInvokeMethod;
        finalInvokeIfFail = failInvoke;
        remotingService = s;
      }

      /// <summary>
      /// Only a failure to create or start the thread is caught here; errors during the stop itself
      /// are handled in StopThread.
      /// </summary>
      public void StopInBackground()
      {
        try
        {
          System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(StopThread));
          t.Start();
        }
        catch (Exception e)
        {
          ServiceLogger.w(ServiceSettingsKeys.StopFailureMessage(), e);
        }
      }

      public void StartInBackground()
      {
        try
        {
          System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(StartThread));
          t.Start();
        }
        catch (Exception e)
        {
          ServiceLogger.w(ServiceSettingsKeys.StartFailureMessage(), e);
        }
      }

      private void StopThread()
      {
        try
        {
          // The fail callback is skipped when it is null, so nothing on the form changes in that
          // case.
          if (remotingService.LJ())
          {
            invokeClassObject.Invoke(invokeMethod, null);
          }
          else
          {
            if (finalInvokeIfFail != null)
            {
              ServiceLogger.a("Could not stop listener.");
              invokeClassObject.Invoke(finalInvokeIfFail, null);
            }
          }
        }
        catch (Exception e)
        {
          ServiceLogger.w("Could not stop listener.", e);
          if (finalInvokeIfFail != null)
          {
            try
            {
              // Exceptions from the fail callback are swallowed so the worker thread ends without
              // raising an unhandled exception.
              invokeClassObject.Invoke(finalInvokeIfFail, null);
            }
            catch { }
          }
        }
      }

      private void StartThread()
      {
        try
        {
          // Mirrors StopThread: a true result from Lc() runs the success callback on the form
          // thread, and anything else runs the fail callback.
          if (remotingService.Lc())
          {
            invokeClassObject.Invoke(invokeMethod, null);
          }
          else
          {
            if (finalInvokeIfFail != null)
            {
              ServiceLogger.a(ServiceSettingsKeys.StartFailureMessage());
              invokeClassObject.Invoke(finalInvokeIfFail, null);
            }
          }
        }
        catch (Exception e)
        {
          ServiceLogger.w(ServiceSettingsKeys.StartFailureMessage(), e);
          if (finalInvokeIfFail != null)
          {
            try
            {
              invokeClassObject.Invoke(finalInvokeIfFail, null);
            }
            catch { }
          }
        }
      }
    }

    /// <summary>
    /// String constants for settings keys and status texts, plus helpers that put the configured
    /// service name into display text. For example, FormatServiceStatus("Running") gives the
    /// service name followed by " (Running)".
    /// </summary>
    public sealed class ServiceSettingsKeys
    {
      public static string FormatServiceStatus(string format)
      {
        string str = string.Format("{0} ({1})", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, format);
        return str;
      }

      public static string StartFailureMessage()
      {
        string str = string.Format("Could not start {0}", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);
        return str;
      }

      public static string StopFailureMessage()
      {
        string str = string.Format("Could not stop {0}", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);
        return str;
      }

      public static string RunAsService = "RunAsService";

      public static string MaxConnections = "MaxConnections";

      public static string UsePlain = "UsePlain";

      public static string PlainPort = "PlainPort";

      public static string UseSSL = "UseSSL";

      public static string SSLPort = "SSLPort";

      public static string SSLCertstore = "SSLCertstore";

      public static string SSLCertSubject = "SSLCertSubject";

      public static string SSLCertPassword = "SSLCertPassword";

      public static string AuthType = "AuthType";

      public static string LogMode = "LogMode";

      public static string AllowLogFile = "AllowLogFile";

      public static string LogFile = "LogFile";

      public static string RotateLog = "RotateLog";

      public static string RotateLogDays = "RotateLogDays";

      public static string DeleteLog = "DeleteLog";

      public static string DeleteLogDays = "DeleteLogDays";

      public static string RequestClientCert = "RequestClientCert";

      public static string Starting = "Starting";

      public static string Restarting = "Restarting";

      public static string Stopping = "Stopping";

      public static string Running = "Running";

      public static string Stopped = "Stopped";

      public static string WebServerStartedMessage = "Web server started.";

      public static string WebServerStoppedMessage = "Web server stopped.";

      public static string ServiceStartedMessage = "Win32 Service started.";

      public static string ClearLogsConfirmation = "Are you sure you want to clear logs?";

      public static string EnablePortsMessage = "Please enable the Plain Text port or SSL port.";

      public static string SaveSettingsError = "Exception while saving settings.";

      public static string LoadSettingsError = "Exception while loading settings.";
    }

    /// <summary>
    /// NumericUpDown that forwards every edit of its inner text box to added handlers before the
    /// base handling. This fires on each keystroke, while ValueChanged waits until the value is
    /// committed.
    /// </summary>
    private sealed class NotifyingNumericUpDown : System.Windows.Forms.NumericUpDown
    {
      private EventHandler textChanged;

      /// <summary>
      /// Synchronized locks on this instance, so concurrent AddTextChangedHandler calls cannot lose
      /// a handler.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      public void AddTextChangedHandler(EventHandler handler)
      {
        textChanged += handler;
      }

      protected override void OnTextBoxTextChanged(object sender, EventArgs e)
      {
        if (textChanged != null)
        {
          textChanged(sender, e);
        }
        base.OnTextBoxTextChanged(sender, e);
      }
    }

    /// <summary>
    /// Matches SetStatusText so it can be marshalled through Invoke.
    /// </summary>
    private delegate void StatusSetter(string status);
    /// <summary>
    /// Static, so ShowError and ShowInfo serialize logging across every instance of the form.
    /// </summary>
    private static object ThreadLock = new object();
    #endregion
  }
}
