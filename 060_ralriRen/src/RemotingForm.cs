/*
 * Runs a tray-resident Windows Forms window that starts, stops and restarts a listener object and
 * shows trace output. Toolbar and tray-menu clicks set serverRequested and call StartServer,
 * StopServer or RestartServer. These mark the form busy and hand the listener to a ListenerWorker,
 * which makes the listener call on a new thread and marshals a success or failure callback back to
 * the UI thread. That callback updates isRunning and isBusy, and UpdateControls then re-enables
 * the matching buttons. A timer copies collected trace lines into a status box capped at 1000
 * lines, and settings edits only mark the form changed until Save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;

using System.Security.Principal;
using System.Management;

using EvdeFen.ODBC.Remoting;

namespace ralriRen
{
  /// <summary>
  /// Holds the run state in isRunning, isBusy and serverRequested. Every start, stop and restart
  /// path keeps the enabled state of the buttons and tray items in step with these flags through
  /// UpdateControls.
  /// </summary>
  internal class RemotingForm : Form
  {
    private ToolStrip toolStrip;
    private ToolStripButton btStart;
    private ToolStripButton btRestart;
    private ToolStripButton btStop;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripButton btSave;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton btExit;
    private ToolStripButton btHelp;
    private StatusStrip statusStrip;
    private ToolStripStatusLabel lbStatusLabel;
    private TabControl tabControl;
    private TabPage tabService;
    private TabPage tabOther;
    private GroupBox boxService1;
    private CheckBox cbRunAsService;
    private GroupBox boxService2;
    private RichTextBox rtbStatus;
    private GroupBox boxOther1;
    private TextBox tbLogFile;
    private CheckBox cbLogToFile;
    private Label fileLabel;
    private Label lbLogMode;
    private Button btBrowseLogFile;
    private ContextMenu notifyMenu;
    private MenuItem menubtStartApplication;
    private MenuItem menuSeparator1;
    private MenuItem menubtStartServer;
    private MenuItem menubtRestartServer;
    private MenuItem menubtStopServer;
    private MenuItem menuItem5;
    private MenuItem menubtServerOptions;
    private MenuItem menubtHelp;
    private MenuItem menuSeparator2;
    private MenuItem menubtExit;
    private NotifyIcon notifyIconApplication;
    private Label lbDeleteLog;
    private NotifyingNumericUpDown nudDeleteLogDays;
    private CheckBox cbDeleteLog;
    private Label lbRotateLogDays;
    private NotifyingNumericUpDown nudRotateLogDays;
    private CheckBox cbRotateLog;
    private System.Windows.Forms.Timer statusTimer;
    private ComboBox cbLogMode;
    /// <summary>
    /// Replaced only by CreateListener. The Started and Stopped handlers are registered on
    /// whichever instance is current.
    /// </summary>
    private fux listener;
    private ContextMenuStrip statusContextMenu;
    private ToolStripMenuItem menuCopyStatus;
    private ToolStripMenuItem menuClearStatus;
    private TabPage tabRemoting;
    private fkQ remotingOptionsPanel;
    private fdd remotingHeaderPanel;
    private fku remotingServerPanel;
    private static ResourceManager resourceManager;

    private IContainer components = null;
    /// <summary>
    /// Starts true and is changed only by Start (true), Stop (false) and OnServerStopped(false). It
    /// decides whether Save and Restart stop and restart the listener or only start or rebuild it.
    /// </summary>
    private bool serverRequested = true;
    /// <summary>
    /// Reused as the copy target when the status box is trimmed back to its 1000-line cap in
    /// statusTimer_Tick.
    /// </summary>
    private string[] statusLineBuffer = new string[1000];
    private string[] arguments = new string[0];
    private bool isRunning = false;
    /// <summary>
    /// True while a worker thread is between its start or stop call and its callback. It disables
    /// start, restart, stop and the server-options tray item.
    /// </summary>
    private bool isBusy = false;
    private bool hasChanges = false;
    private bool isLoadingSettings = false;

    /// <summary>
    /// Static, so LogError and LogInfo calls from every form instance and thread are serialized
    /// through one lock.
    /// </summary>
    private static object syncRoot = new object();

    public RemotingForm() : this((string[])null)
    {
    }

    /// <summary>
    /// The two setup steps sit in separate try blocks, so a failure in InitializeForm is logged and
    /// LoadSettings still runs. args may be null when reached through the parameterless
    /// constructor.
    /// </summary>
    public RemotingForm(string[] args)
    {
      InitializeComponent();
      arguments = args;

      try
      {
        InitializeForm();
      }
      catch (Exception ex)
      {
        LogError("Initialize", Boo.c(ex));
      }

      try
      {
        LoadSettings();
      }
      catch (Exception ex)
      {
        LogError("LoadSettings", Boo.c(ex));
      }
    }

    /// <summary>
    /// Installs the trace listener first so that Trace output written while starting is captured.
    /// Then either adopts an already running listener or starts it, and calls base.OnLoad last,
    /// even after a logged exception.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      try
      {
        SetupTraceListener();
        CreateListener();

        if (!CanStartServer())
        {
          return;
        }

        // CreateListener has just assigned an fki when the field was null, so this check holds on
        // first load; uj's result becomes the initial isRunning.
        if (listener is fki)
        {
          isRunning = listener.uj();
        }

        if (!isRunning)
        {
          // initial=true makes the worker report through OnInitialStart rather than OnStarted.
          StartServer(true, false);
        }
        else
        {
          OnInitialStart();
        }
      }
      catch (Exception ex)
      {
        LogError("Service", Boo.c(ex));
      }

      base.OnLoad(e);
    }

    /// <summary>
    /// Created lazily on first access and kept in a static field, so all instances share one
    /// manager for the "RemotingForm" resources.
    /// </summary>
    internal static ResourceManager FormResources
    {
      get
      {
        if (resourceManager == null)
        {
          resourceManager = new ResourceManager("RemotingForm", typeof(RemotingForm).Assembly);
        }

        return resourceManager;
      }
    }

    /// <summary>
    /// Builds the layout. The form starts minimized with no taskbar button and the tray icon
    /// visible, so the icon's menu is the entry point until ShowWindow is called. Restart, Stop and
    /// Save start disabled, matching isRunning and hasChanges being false. remotingHeaderPanel and
    /// remotingServerPanel share the same location and size on the Remoting tab.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      toolStrip = new ToolStrip();
      btStart = new ToolStripButton();
      btRestart = new ToolStripButton();
      btStop = new ToolStripButton();
      toolStripSeparator3 = new ToolStripSeparator();
      btSave = new ToolStripButton();
      toolStripSeparator1 = new ToolStripSeparator();
      btExit = new ToolStripButton();
      btHelp = new ToolStripButton();
      statusStrip = new StatusStrip();
      lbStatusLabel = new ToolStripStatusLabel();
      tabControl = new TabControl();
      tabService = new TabPage();
      boxService2 = new GroupBox();
      rtbStatus = new RichTextBox();
      statusContextMenu = new ContextMenuStrip(components);
      menuCopyStatus = new ToolStripMenuItem();
      menuClearStatus = new ToolStripMenuItem();
      boxService1 = new GroupBox();
      cbRunAsService = new CheckBox();
      tabOther = new TabPage();
      boxOther1 = new GroupBox();
      lbDeleteLog = new Label();
      nudDeleteLogDays = new NotifyingNumericUpDown();
      cbDeleteLog = new CheckBox();
      lbRotateLogDays = new Label();
      nudRotateLogDays = new NotifyingNumericUpDown();
      cbRotateLog = new CheckBox();
      tbLogFile = new TextBox();
      cbLogToFile = new CheckBox();
      fileLabel = new Label();
      lbLogMode = new Label();
      btBrowseLogFile = new Button();
      cbLogMode = new ComboBox();
      notifyMenu = new ContextMenu();
      menubtStartApplication = new MenuItem();
      menuSeparator1 = new MenuItem();
      menubtStartServer = new MenuItem();
      menubtRestartServer = new MenuItem();
      menubtStopServer = new MenuItem();
      menuItem5 = new MenuItem();
      menubtServerOptions = new MenuItem();
      menubtHelp = new MenuItem();
      menuSeparator2 = new MenuItem();
      menubtExit = new MenuItem();
      notifyIconApplication = new NotifyIcon(components);
      statusTimer = new System.Windows.Forms.Timer(components);
      tabRemoting = new TabPage();
      remotingHeaderPanel = new fdd();
      remotingOptionsPanel = new fkQ();
      remotingServerPanel = new fku();
      toolStrip.SuspendLayout();
      statusStrip.SuspendLayout();
      tabControl.SuspendLayout();
      tabService.SuspendLayout();
      boxService2.SuspendLayout();
      statusContextMenu.SuspendLayout();
      boxService1.SuspendLayout();
      tabOther.SuspendLayout();
      boxOther1.SuspendLayout();
      ((ISupportInitialize)nudDeleteLogDays).BeginInit();
      ((ISupportInitialize)nudRotateLogDays).BeginInit();
      tabRemoting.SuspendLayout();
      SuspendLayout();

      // toolStrip
      toolStrip.Items.AddRange(new ToolStripItem[] {
        btStart,
        btRestart,
        btStop,
        toolStripSeparator3,
        btSave,
        toolStripSeparator1,
        btExit,
        btHelp });
      toolStrip.Location = new Point(0, 0);
      toolStrip.Name = "toolStrip";
      toolStrip.Size = new Size(629, 25);
      toolStrip.TabIndex = 39;
      toolStrip.Text = "toolStrip1";

      // btStart
      btStart.Image = (Image)FormResources.GetObject("btStart_Image");
      btStart.ImageTransparentColor = Color.Magenta;
      btStart.Name = "btStart";
      btStart.Size = new Size(51, 22);
      btStart.Tag = "Start";
      btStart.Text = FormResources.GetString("btStart_Text");

      // btRestart
      btRestart.Enabled = false;
      btRestart.Image = (Image)FormResources.GetObject("btRestart_Image");
      btRestart.ImageTransparentColor = Color.Magenta;
      btRestart.Name = "btRestart";
      btRestart.Size = new Size(63, 22);
      btRestart.Tag = "Restart";
      btRestart.Text = FormResources.GetString("btRestart_Text");

      // btStop
      btStop.Enabled = false;
      btStop.Image = (Image)FormResources.GetObject("btStop_Image");
      btStop.ImageTransparentColor = Color.Magenta;
      btStop.Name = "btStop";
      btStop.Size = new Size(51, 22);
      btStop.Tag = "Stop";
      btStop.Text = FormResources.GetString("btStop_Text");

      // toolStripSeparator3
      toolStripSeparator3.Name = "toolStripSeparator3";
      toolStripSeparator3.Size = new Size(6, 25);

      // btSave
      btSave.Enabled = false;
      btSave.Image = (Image)FormResources.GetObject("btSave_Image");
      btSave.ImageTransparentColor = Color.Magenta;
      btSave.Name = "btSave";
      btSave.Size = new Size(100, 22);
      btSave.Tag = "Save Changes";
      btSave.Text = FormResources.GetString("btSave_Text");

      // toolStripSeparator1
      toolStripSeparator1.Name = "toolStripSeparator1";
      toolStripSeparator1.Size = new Size(6, 25);

      // btExit
      btExit.Image = (Image)FormResources.GetObject("btExit_Image");
      btExit.ImageTransparentColor = Color.Magenta;
      btExit.Name = "btExit";
      btExit.Size = new Size(45, 22);
      btExit.Tag = "Exit";
      btExit.Text = FormResources.GetString("btExit_Text");

      // btHelp
      btHelp.Alignment = ToolStripItemAlignment.Right;
      btHelp.Image = (Image)FormResources.GetObject("btHelp_Image");
      btHelp.ImageTransparentColor = Color.Magenta;
      btHelp.Name = "btHelp";
      btHelp.Size = new Size(52, 22);
      btHelp.Tag = "Help";
      btHelp.Text = FormResources.GetString("btHelp_Text");

      // statusStrip
      statusStrip.Items.AddRange(new ToolStripItem[] { lbStatusLabel });
      statusStrip.Location = new Point(0, 434);
      statusStrip.Name = "statusStrip";
      statusStrip.Size = new Size(629, 22);
      statusStrip.TabIndex = 41;
      statusStrip.Text = "statusStrip1";

      // lbStatusLabel
      lbStatusLabel.Name = "lbStatusLabel";
      lbStatusLabel.Size = new Size(39, 17);
      lbStatusLabel.Text = FormResources.GetString("lbStatusLabel_Text");

      // tabControl
      tabControl.Controls.Add(tabRemoting);
      tabControl.Controls.Add(tabService);
      tabControl.Controls.Add(tabOther);
      tabControl.Dock = DockStyle.Fill;
      tabControl.Location = new Point(0, 25);
      tabControl.Name = "tabControl";
      tabControl.SelectedIndex = 0;
      tabControl.Size = new Size(629, 409);
      tabControl.TabIndex = 42;

      // tabService
      tabService.Controls.Add(boxService2);
      tabService.Controls.Add(boxService1);
      tabService.Location = new Point(4, 22);
      tabService.Name = "tabService";
      tabService.Padding = new Padding(3);
      tabService.Size = new Size(621, 383);
      tabService.TabIndex = 0;
      tabService.Text = FormResources.GetString("tabService_Text");
      tabService.UseVisualStyleBackColor = true;

      // boxService2
      boxService2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      boxService2.Controls.Add(rtbStatus);
      boxService2.Location = new Point(8, 64);
      boxService2.Name = "boxService2";
      boxService2.Size = new Size(605, 313);
      boxService2.TabIndex = 1;
      boxService2.TabStop = false;
      boxService2.Text = FormResources.GetString("boxService2_Text");

      // rtbStatus
      rtbStatus.BackColor = SystemColors.Window;
      rtbStatus.ContextMenuStrip = statusContextMenu;
      rtbStatus.Dock = DockStyle.Fill;
      rtbStatus.Location = new Point(3, 16);
      rtbStatus.Name = "rtbStatus";
      rtbStatus.ReadOnly = true;
      rtbStatus.Size = new Size(599, 294);
      rtbStatus.TabIndex = 0;
      rtbStatus.TabStop = false;
      rtbStatus.Text = "";

      // statusContextMenu
      statusContextMenu.Items.AddRange(new ToolStripItem[] {
        menuCopyStatus,
        menuClearStatus });
      statusContextMenu.Name = "statusContextMenu";
      statusContextMenu.Size = new Size(103, 48);

      // menuCopyStatus
      menuCopyStatus.Name = "menuCopyStatus";
      menuCopyStatus.Size = new Size(102, 22);
      menuCopyStatus.Text = FormResources.GetString("menuCopyStatus_Text");

      // menuClearStatus
      menuClearStatus.Name = "menuClearStatus";
      menuClearStatus.Size = new Size(102, 22);
      menuClearStatus.Text = FormResources.GetString("menuClearStatus_Text");

      // boxService1
      boxService1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      boxService1.Controls.Add(cbRunAsService);
      boxService1.Location = new Point(8, 8);
      boxService1.Name = "boxService1";
      boxService1.Size = new Size(605, 50);
      boxService1.TabIndex = 0;
      boxService1.TabStop = false;
      boxService1.Text = FormResources.GetString("boxService1_Text");

      // cbRunAsService
      cbRunAsService.AutoSize = true;
      cbRunAsService.Location = new Point(12, 22);
      cbRunAsService.Name = "cbRunAsService";
      cbRunAsService.Size = new Size(155, 17);
      cbRunAsService.TabIndex = 0;
      cbRunAsService.Text = FormResources.GetString("cbRunAsService_Text");
      cbRunAsService.UseVisualStyleBackColor = true;

      // tabOther
      tabOther.Controls.Add(boxOther1);
      tabOther.Location = new Point(4, 22);
      tabOther.Name = "tabOther";
      tabOther.Size = new Size(621, 383);
      tabOther.TabIndex = 3;
      tabOther.Text = FormResources.GetString("tabOther_Text");
      tabOther.UseVisualStyleBackColor = true;

      // boxOther1
      boxOther1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      boxOther1.Controls.Add(lbDeleteLog);
      boxOther1.Controls.Add(nudDeleteLogDays);
      boxOther1.Controls.Add(cbDeleteLog);
      boxOther1.Controls.Add(lbRotateLogDays);
      boxOther1.Controls.Add(nudRotateLogDays);
      boxOther1.Controls.Add(cbRotateLog);
      boxOther1.Controls.Add(tbLogFile);
      boxOther1.Controls.Add(cbLogToFile);
      boxOther1.Controls.Add(fileLabel);
      boxOther1.Controls.Add(lbLogMode);
      boxOther1.Controls.Add(btBrowseLogFile);
      boxOther1.Controls.Add(cbLogMode);
      boxOther1.Location = new Point(8, 8);
      boxOther1.Name = "boxOther1";
      boxOther1.Size = new Size(605, 166);
      boxOther1.TabIndex = 1;
      boxOther1.TabStop = false;
      boxOther1.Text = FormResources.GetString("boxOther1_Text");

      // lbDeleteLog
      lbDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      lbDeleteLog.AutoSize = true;
      lbDeleteLog.Location = new Point(295, 136);
      lbDeleteLog.Name = "lbDeleteLog";
      lbDeleteLog.Size = new Size(29, 13);
      lbDeleteLog.TabIndex = 11;
      lbDeleteLog.Text = FormResources.GetString("lbDeleteLog_Text");

      // nudDeleteLogDays
      nudDeleteLogDays.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      nudDeleteLogDays.Location = new Point(235, 134);
      nudDeleteLogDays.Margin = new Padding(0, 3, 0, 3);
      nudDeleteLogDays.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
      nudDeleteLogDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      nudDeleteLogDays.Name = "nudDeleteLogDays";
      nudDeleteLogDays.Size = new Size(57, 20);
      nudDeleteLogDays.TabIndex = 10;
      nudDeleteLogDays.Value = new decimal(new int[] { 1, 0, 0, 0 });

      // cbDeleteLog
      cbDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      cbDeleteLog.AutoSize = true;
      cbDeleteLog.Location = new Point(90, 135);
      cbDeleteLog.Margin = new Padding(3, 3, 0, 3);
      cbDeleteLog.Name = "cbDeleteLog";
      cbDeleteLog.Size = new Size(145, 17);
      cbDeleteLog.TabIndex = 9;
      cbDeleteLog.Text = FormResources.GetString("cbDeleteLog_Text");
      cbDeleteLog.UseVisualStyleBackColor = true;

      // lbRotateLogDays
      lbRotateLogDays.AutoSize = true;
      lbRotateLogDays.Location = new Point(194, 110);
      lbRotateLogDays.Name = "lbRotateLogDays";
      lbRotateLogDays.Size = new Size(29, 13);
      lbRotateLogDays.TabIndex = 8;
      lbRotateLogDays.Text = "days";

      // nudRotateLogDays
      nudRotateLogDays.Location = new Point(135, 108);
      nudRotateLogDays.Margin = new Padding(0, 3, 0, 3);
      nudRotateLogDays.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
      nudRotateLogDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      nudRotateLogDays.Name = "nudRotateLogDays";
      nudRotateLogDays.Size = new Size(56, 20);
      nudRotateLogDays.TabIndex = 7;
      nudRotateLogDays.Value = new decimal(new int[] { 1, 0, 0, 0 });

      // cbRotateLog
      cbRotateLog.AutoSize = true;
      cbRotateLog.Location = new Point(10, 109);
      cbRotateLog.Margin = new Padding(3, 3, 0, 3);
      cbRotateLog.Name = "cbRotateLog";
      cbRotateLog.Size = new Size(125, 17);
      cbRotateLog.TabIndex = 6;
      cbRotateLog.Text = FormResources.GetString("cbRotateLog_Text");
      cbRotateLog.UseVisualStyleBackColor = true;

      // tbLogFile
      tbLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbLogFile.BackColor = SystemColors.Window;
      tbLogFile.Location = new Point(73, 79);
      tbLogFile.Name = "tbLogFile";
      tbLogFile.Size = new Size(492, 20);
      tbLogFile.TabIndex = 4;
      tbLogFile.TabStop = false;

      // cbLogToFile
      cbLogToFile.AutoSize = true;
      cbLogToFile.Location = new Point(10, 53);
      cbLogToFile.Name = "cbLogToFile";
      cbLogToFile.Size = new Size(112, 17);
      cbLogToFile.TabIndex = 2;
      cbLogToFile.Text = FormResources.GetString("cbLogToFile_Text");
      cbLogToFile.UseVisualStyleBackColor = true;

      // fileLabel
      fileLabel.AutoSize = true;
      fileLabel.Location = new Point(41, 82);
      fileLabel.Name = "fileLabel";
      fileLabel.Size = new Size(26, 13);
      fileLabel.TabIndex = 3;
      fileLabel.Text = FormResources.GetString("fileLabel_Text");

      // lbLogMode
      lbLogMode.AutoSize = true;
      lbLogMode.Location = new Point(9, 22);
      lbLogMode.Name = "lbLogMode";
      lbLogMode.Size = new Size(58, 13);
      lbLogMode.TabIndex = 0;
      lbLogMode.Text = FormResources.GetString("label12_Text");

      // btBrowseLogFile
      btBrowseLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      btBrowseLogFile.Location = new Point(571, 77);
      btBrowseLogFile.Name = "btBrowseLogFile";
      btBrowseLogFile.Size = new Size(28, 22);
      btBrowseLogFile.TabIndex = 5;
      btBrowseLogFile.Text = FormResources.GetString("btBrowerLogFile_Text");
      btBrowseLogFile.UseVisualStyleBackColor = true;

      // cbLogMode
      cbLogMode.DropDownStyle = ComboBoxStyle.DropDownList;
      cbLogMode.FormattingEnabled = true;
      cbLogMode.Location = new Point(73, 19);
      cbLogMode.Name = "cbLogMode";
      cbLogMode.Size = new Size(153, 21);
      cbLogMode.TabIndex = 1;

      // notifyMenu
      notifyMenu.MenuItems.AddRange(new MenuItem[] {
        menubtStartApplication,
        menuSeparator1,
        menubtStartServer,
        menubtRestartServer,
        menubtStopServer,
        menuItem5,
        menubtServerOptions,
        menubtHelp,
        menuSeparator2,
        menubtExit });

      // menubtStartApplication
      menubtStartApplication.DefaultItem = true;
      menubtStartApplication.Index = 0;
      menubtStartApplication.Text = FormResources.GetString("menubtStartApplication_Text");

      // menuSeparator1
      menuSeparator1.Index = 1;
      menuSeparator1.Text = "-";

      // menubtStartServer
      menubtStartServer.Index = 2;
      menubtStartServer.Text = FormResources.GetString("menubtStartServer_Text");

      // menubtRestartServer
      menubtRestartServer.Enabled = false;
      menubtRestartServer.Index = 3;
      menubtRestartServer.Text = FormResources.GetString("menubtRestartServer_Text");

      // menubtStopServer
      menubtStopServer.Enabled = false;
      menubtStopServer.Index = 4;
      menubtStopServer.Text = FormResources.GetString("menubtStopServer_Text");

      // menuItem5
      menuItem5.Index = 5;
      menuItem5.Text = FormResources.GetString("menuItem5_Text");

      // menubtServerOptions
      menubtServerOptions.Index = 6;
      menubtServerOptions.Text = FormResources.GetString("menubtServerOptions_Text");

      // menubtHelp
      menubtHelp.Index = 7;
      menubtHelp.Text = FormResources.GetString("menubtHelp_Text");

      // menuSeparator2
      menuSeparator2.Index = 8;
      menuSeparator2.Text = "-";

      // menubtExit
      menubtExit.Index = 9;
      menubtExit.Text = FormResources.GetString("menubtExit_Text");

      // notifyIconApplication
      notifyIconApplication.ContextMenu = notifyMenu;
      notifyIconApplication.Text = FormResources.GetString("notifyIconApplication_Text");
      notifyIconApplication.Visible = true;
      notifyIconApplication.DoubleClick += new EventHandler(notifyIconApplication_DoubleClick);
      notifyIconApplication.MouseUp += new MouseEventHandler(notifyIconApplication_MouseUp);

      // statusTimer
      statusTimer.Enabled = true;

      // tabRemoting
      tabRemoting.Controls.Add(remotingServerPanel);
      tabRemoting.Controls.Add(remotingHeaderPanel);
      tabRemoting.Controls.Add(remotingOptionsPanel);
      tabRemoting.Location = new Point(4, 22);
      tabRemoting.Name = "tabRemoting";
      tabRemoting.Padding = new Padding(3);
      tabRemoting.Size = new Size(621, 383);
      tabRemoting.TabIndex = 4;
      tabRemoting.Text = FormResources.GetString("tabRemoting_Text");
      tabRemoting.UseVisualStyleBackColor = true;

      // remotingHeaderPanel
      remotingHeaderPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      remotingHeaderPanel.Location = new Point(8, 5);
      remotingHeaderPanel.Margin = new Padding(0);
      remotingHeaderPanel.Name = "remotingHeaderPanel";
      remotingHeaderPanel.Size = new Size(606, 107);
      remotingHeaderPanel.TabIndex = 1;

      // remotingOptionsPanel
      remotingOptionsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      remotingOptionsPanel.Location = new Point(8, 115);
      remotingOptionsPanel.Name = "remotingOptionsPanel";
      remotingOptionsPanel.Size = new Size(606, 263);
      remotingOptionsPanel.TabIndex = 0;

      // remotingServerPanel
      remotingServerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      remotingServerPanel.Location = new Point(8, 5);
      remotingServerPanel.Margin = new Padding(0);
      remotingServerPanel.Name = "remotingServerPanel";
      remotingServerPanel.Size = new Size(606, 107);
      remotingServerPanel.TabIndex = 2;

      // RemotingForm
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(629, 456);
      Controls.Add(tabControl);
      Controls.Add(statusStrip);
      Controls.Add(toolStrip);
      Icon = (Icon)FormResources.GetObject("$this.Icon");
      Name = "RemotingForm";
      ShowInTaskbar = false;
      SizeGripStyle = SizeGripStyle.Hide;
      StartPosition = FormStartPosition.CenterScreen;
      Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
      WindowState = FormWindowState.Minimized;
      toolStrip.ResumeLayout(false);
      toolStrip.PerformLayout();
      statusStrip.ResumeLayout(false);
      statusStrip.PerformLayout();
      tabControl.ResumeLayout(false);
      tabService.ResumeLayout(false);
      boxService2.ResumeLayout(false);
      statusContextMenu.ResumeLayout(false);
      boxService1.ResumeLayout(false);
      boxService1.PerformLayout();
      tabOther.ResumeLayout(false);
      boxOther1.ResumeLayout(false);
      boxOther1.PerformLayout();
      ((ISupportInitialize)nudDeleteLogDays).EndInit();
      ((ISupportInitialize)nudRotateLogDays).EndInit();
      tabRemoting.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }

    private void InitializeForm()
    {
      notifyIconApplication.Icon = (Icon)FormResources.GetObject("$this.Icon");
      // The log level list holds the TraceLevel names: Off, Error, Warning, Info and Verbose.
      cbLogMode.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));
      AttachEventHandlers();
    }

    private static void SetupTraceListener()
    {
      // Removing before adding means repeated setups leave at most one fkC registered.
      RemoveTraceListener();
      fkC traceListener = new fkC();
      Trace.Listeners.Add(traceListener);
    }

    private static void RemoveTraceListener()
    {
      // Stops at the first match. The break also avoids the index shift RemoveAt would cause if
      // the loop went on.
      for (int index = 0; index < Trace.Listeners.Count; index++)
      {
        if (Trace.Listeners[index] is fkC)
        {
          Trace.Listeners[index].Close();
          Trace.Listeners.RemoveAt(index);
          break;
        }
      }
    }

    /// <summary>
    /// The toolbar buttons and the tray menu items share handlers, so both paths run identical
    /// logic. The numeric boxes use AddTextEditedHandler so that typed digits mark the form
    /// changed.
    /// </summary>
    private void AttachEventHandlers()
    {
      statusTimer.Tick += new EventHandler(statusTimer_Tick);
      menubtStartServer.Click += new EventHandler(btStart_Click);
      menubtRestartServer.Click += new EventHandler(btRestart_Click);
      menubtStopServer.Click += new EventHandler(btStop_Click);
      menubtServerOptions.Click += new EventHandler(menubtServerOptions_Click);
      menubtExit.Click += new EventHandler(btExit_Click);
      menubtHelp.Click += new EventHandler(btHelp_Click);
      menubtStartApplication.Click += new EventHandler(menubtStartApplication_Click);
      btStart.Click += new EventHandler(btStart_Click);
      btRestart.Click += new EventHandler(btRestart_Click);
      btStop.Click += new EventHandler(btStop_Click);
      btSave.Click += new EventHandler(btSave_Click);
      btExit.Click += new EventHandler(btExit_Click);
      btHelp.Click += new EventHandler(btHelp_Click);
      cbRunAsService.CheckedChanged += new EventHandler(cbRunAsService_CheckedChanged);
      menuCopyStatus.Click += new EventHandler(menuCopyStatus_Click);
      menuClearStatus.Click += new EventHandler(menuClearStatus_Click);
      cbLogMode.SelectedIndexChanged += new EventHandler(cbLogMode_SelectedIndexChanged);
      cbLogToFile.CheckedChanged += new EventHandler(cbLogToFile_CheckedChanged);
      tbLogFile.TextChanged += new EventHandler(tbLogFile_TextChanged);
      btBrowseLogFile.Click += new EventHandler(btBrowseLogFile_Click);
      cbRotateLog.CheckedChanged += new EventHandler(cbRotateLog_CheckedChanged);
      nudRotateLogDays.AddTextEditedHandler(new EventHandler(nudRotateLogDays_TextEdited));
      cbDeleteLog.CheckedChanged += new EventHandler(cbDeleteLog_CheckedChanged);
      nudDeleteLogDays.AddTextEditedHandler(new EventHandler(nudDeleteLogDays_TextEdited));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Fires on the designer-enabled timer at its default 100 ms interval and appends every pending
    /// line from fkC.v() to the status box.
    /// </summary>
    private void statusTimer_Tick(object sender, EventArgs e)
    {
      IList<string> lines = fkC.v();

      foreach (string line in lines)
      {
        rtbStatus.AppendText(line + Environment.NewLine);

        int spare = 1000 - rtbStatus.Lines.Length;
        if (spare < 0)
        {
          Array.Copy(rtbStatus.Lines, -spare, statusLineBuffer, 0, 1000);
          rtbStatus.Lines = statusLineBuffer;
        }

        // Selecting the last character and scrolling to the caret keeps the newest output in view.
        rtbStatus.SelectionStart = rtbStatus.TextLength - 1;
        rtbStatus.SelectionLength = 1;
        rtbStatus.ScrollToCaret();
      }
    }

    private void menubtStartApplication_Click(object sender, EventArgs e)
    {
    }

    private void btStart_Click(object sender, EventArgs e)
    {
      // Recording the request makes a later Save restart the listener rather than only rebuild it.
      serverRequested = true;
      StartServer(false, false);
    }

    private void btRestart_Click(object sender, EventArgs e)
    {
      RestartServer();
    }

    private void btStop_Click(object sender, EventArgs e)
    {
      serverRequested = false;
      StopServer(false);
    }

    private void btSave_Click(object sender, EventArgs e)
    {
      // Only a successful save goes on. A running or requested server is restarted to pick up the
      // settings; otherwise the listener is rebuilt without starting it.
      if (SaveSettings())
      {
        if (serverRequested)
        {
          RestartServer();
        }
        else
        {
          CreateListener();
        }

        UpdateControls();
      }
    }

    private void btExit_Click(object sender, EventArgs e)
    {
      if (Confirm(this, FormResources.GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
      {
        // A running listener is stopped first, and the form is disposed from OnExitStopped once
        // the worker reports success. Otherwise the form is disposed at once.
        if (listener is fun && listener.uj())
        {
          StopServer(true);
        }
        else
        {
          base.Dispose();
        }
      }
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
      // Process.Start hands the resource string to the shell, which opens it with its associated
      // program.
      Process.Start(FormResources.GetString("MESSAGE_HELP"));
    }

    private void menubtServerOptions_Click(object sender, EventArgs e)
    {
      ShowWindow();
    }

    private void notifyIconApplication_DoubleClick(object sender, EventArgs e)
    {
    }

    private void notifyIconApplication_MouseUp(object sender, MouseEventArgs e)
    {
      // Only in service mode: any status of the named Windows service other than Stopped,
      // including pending or paused states, is shown as running.
      if (cbRunAsService.Checked)
      {
        foreach (ServiceController service in ServiceController.GetServices())
        {
          if (service.ServiceName.Equals(ODBCRemotingConfig.REMOTING_SERVICE_NAME) && service.Status != ServiceControllerStatus.Stopped)
          {
            OnServiceRunning();
            break;
          }
        }
      }
    }

    private void cbRunAsService_CheckedChanged(object sender, EventArgs e)
    {
      MarkChanged();
    }

    private void menuClearStatus_Click(object sender, EventArgs e)
    {
      if (Confirm(this, Strings.ConfirmClearLogs, MessageBoxButtons.YesNo, DialogResult.Yes))
      {
        rtbStatus.Text = "";
      }
    }

    private void menuCopyStatus_Click(object sender, EventArgs e)
    {
      // Clipboard.SetText rejects an empty string, so the copy falls back from the selection to
      // the whole text and, when both are empty, clears the clipboard instead.
      if (rtbStatus.SelectedText.Length > 0)
      {
        Clipboard.SetText(rtbStatus.SelectedText);
      }
      else if (rtbStatus.Text.Length > 0)
      {
        Clipboard.SetText(rtbStatus.Text);
      }
      else
      {
        Clipboard.Clear();
      }
    }

    private void cbLogMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      MarkChanged();
    }

    private void cbLogToFile_CheckedChanged(object sender, EventArgs e)
    {
      // Setting these boxes raises their own CheckedChanged handlers whenever the value actually
      // changes, which also mark the form changed and refresh the controls.
      cbRotateLog.Checked = cbLogToFile.Checked;
      cbDeleteLog.Checked = cbLogToFile.Checked;
      MarkChanged();
      UpdateLogControls();
    }

    private void tbLogFile_TextChanged(object sender, EventArgs e)
    {
      MarkChanged();
    }

    private void btBrowseLogFile_Click(object sender, EventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();

      if (!string.IsNullOrEmpty(tbLogFile.Text))
      {
        // GetDirectoryName yields an empty or null result for a bare file name, which triggers the
        // current-directory fallback below.
        dialog.InitialDirectory = Path.GetDirectoryName(tbLogFile.Text);
      }

      if (string.IsNullOrEmpty(dialog.InitialDirectory))
      {
        dialog.InitialDirectory = Directory.GetCurrentDirectory();
      }

      dialog.CreatePrompt = true;
      dialog.CheckFileExists = false;
      dialog.CheckPathExists = true;
      dialog.DefaultExt = "*.txt";
      dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
      dialog.FilterIndex = 0;

      if (dialog.ShowDialog(this) == DialogResult.OK)
      {
        tbLogFile.Text = dialog.FileName;
        MarkChanged();
      }
    }

    private void cbRotateLog_CheckedChanged(object sender, EventArgs e)
    {
      MarkChanged();
      UpdateLogControls();
    }

    private void nudRotateLogDays_TextEdited(object sender, EventArgs e)
    {
      MarkChanged();
    }

    private void cbDeleteLog_CheckedChanged(object sender, EventArgs e)
    {
      MarkChanged();
      UpdateLogControls();
    }

    private void nudDeleteLogDays_TextEdited(object sender, EventArgs e)
    {
      MarkChanged();
    }

    /// <summary>
    /// Except at Windows shutdown, closing never ends the program. The window is hidden to the tray
    /// and the close is cancelled. Disposal happens otherwise only through the Exit path.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
      if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
      {
        // At Windows shutdown the close is not cancelled, so the session can end.
        base.OnClosing(e);
        return;
      }

      Hide();
      // Undoes the taskbar button that ShowWindow adds.
      ShowInTaskbar = false;
      e.Cancel = true;
      base.OnClosing(e);
    }

    private static void ShowError(IWin32Window owner, string message)
    {
      MessageBox.Show(owner, message, ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Returns true only when the button the user pressed equals expected; any other button, or
    /// closing the box, counts as a refusal.
    /// </summary>
    private static bool Confirm(IWin32Window owner, string message, MessageBoxButtons buttons, DialogResult expected)
    {
      bool confirmed = MessageBox.Show(owner, message, ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Asterisk) == expected;
      return confirmed;
    }

    /// <summary>
    /// Restores the window, because it starts minimized and hidden with no taskbar button.
    /// </summary>
    private void ShowWindow()
    {
      base.Show();
      ShowInTaskbar = true;
      WindowState = FormWindowState.Normal;
      Activate();
      BringToFront();
      Invalidate(true);
    }

    private void UpdateButtons()
    {
      // Each toolbar button and its tray item receive the same value. Start is enabled only when
      // the listener is idle and stopped, while Restart and Stop are enabled only when it is
      // running and not busy.
      btStart.Enabled = menubtStartServer.Enabled = !isRunning && !isBusy;
      btRestart.Enabled = menubtRestartServer.Enabled = isRunning && !isBusy;
      btStop.Enabled = menubtStopServer.Enabled = isRunning && !isBusy;
      btSave.Enabled = hasChanges;
    }

    private void UpdateLogControls()
    {
      tbLogFile.Enabled = cbLogToFile.Checked;
      btBrowseLogFile.Enabled = cbLogToFile.Checked;
      cbRotateLog.Enabled = cbLogToFile.Checked;
      // For example, with log-to-file checked and rotation unchecked, the rotate checkbox and its
      // days label are enabled but the days box is not. Unchecking log-to-file disables all of
      // them.
      nudRotateLogDays.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
      lbRotateLogDays.Enabled = cbRotateLog.Enabled;
      cbDeleteLog.Enabled = cbLogToFile.Checked;
      nudDeleteLogDays.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
      lbDeleteLog.Enabled = cbDeleteLog.Enabled;
    }

    private void UpdateMenu()
    {
      menubtServerOptions.Enabled = !isBusy;
    }

    /// <summary>
    /// Applies the same state as OnStarted, for a service found running from the tray click.
    /// </summary>
    private void OnServiceRunning()
    {
      SetStatus(Strings.Running);
      isBusy = false;
      isRunning = true;
      UpdateControls();
    }

    private void SetStatus(string status)
    {
      // Worker callbacks and UI events can both reach here. Invoke blocks the calling thread until
      // the UI thread has updated the label and icon text.
      if (InvokeRequired)
      {
        StatusDelegate setter = new StatusDelegate(SetStatusText);
        Invoke(setter, new object[] { status });
      }
      else
      {
        SetStatusText(status);
      }
    }

    private void UpdateControls()
    {
      UpdateButtons();
      UpdateMenu();
      UpdateLogControls();
    }

    private void LogError(string context, string message)
    {
      lock (syncRoot)
      {
        fQB.e(string.Format("Error: {0}, {1}", context, message));
      }
    }

    private void LogInfo(string message)
    {
      lock (syncRoot)
      {
        fQB.U(message);
      }
    }

    private void SetStatusText(string status)
    {
      // The tray tooltip shows the service name with the status in parentheses, built by
      // Strings.StatusCaption.
      notifyIconApplication.Text = Strings.StatusCaption(status);
      lbStatusLabel.Text = status;
    }

    private bool CanStartServer()
    {
      // Returns true unconditionally, so the guards in OnLoad, StartServer and RestartServer
      // always continue.
      return true;
    }

    private void StartServer(bool initial, bool restarting)
    {
      // Does nothing while running, so a second Start click after a start has completed has no
      // effect.
      if (isRunning)
      {
        return;
      }

      // Pending edits are saved before starting so the listener runs with them; a false result
      // from SaveSettings does not stop the start.
      if (hasChanges)
      {
        SaveSettings();
      }

      ApplySettings();

      if (!CanStartServer())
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
        // Both success callbacks end in OnStarted, and failure goes through OnStartFailed, which
        // marks the server stopped and clears serverRequested.
        new ListenerWorker(this, new MethodInvoker(OnInitialStart), new MethodInvoker(OnStartFailed), listener).Start();
      }
      else
      {
        new ListenerWorker(this, new MethodInvoker(OnStarted), new MethodInvoker(OnStartFailed), listener).Start();
      }
    }

    private void StopServer(bool exit)
    {
      // Does nothing unless the form believes the listener is running. exit selects OnExitStopped,
      // which disposes the form instead of updating it.
      if (isRunning)
      {
        OnStopping();

        if (exit)
        {
          new ListenerWorker(this, new MethodInvoker(OnExitStopped), new MethodInvoker(OnStopFailed), listener).Stop();
        }
        else
        {
          new ListenerWorker(this, new MethodInvoker(OnStopped), new MethodInvoker(OnStopFailed), listener).Stop();
        }
      }
    }

    private void RestartServer()
    {
      if (!CanStartServer())
      {
        return;
      }

      // Trace for a requested server: OnRestarting marks it busy, the worker calls uS,
      // OnRestartStopped runs OnServerStopped(true), and that rebuilds the listener and calls
      // StartServer(false, true).
      if (serverRequested)
      {
        OnRestarting();
        new ListenerWorker(this, new MethodInvoker(OnRestartStopped), new MethodInvoker(OnStopFailed), listener).Stop();
      }
      else
      {
        StartServer(false, false);
      }
    }

    private void CreateListener()
    {
      // A new fki is always built but kept only when no listener exists yet, or when the current
      // one has a different type and is not running; otherwise it is dropped.
      fux newListener = new fki(arguments);

      if (listener == null || (newListener.GetType() != listener.GetType() && !isRunning))
      {
        if (listener != null)
        {
          // Before the swap, uY and ut are called on the old listener with the same handlers that
          // uQ and ub register, and then uS is called.
          listener.uY(new EventHandler<EventArgs>(listener_Started));
          listener.ut(new EventHandler<EventArgs>(listener_Stopped));
          listener.uS();
        }

        listener = newListener;
        listener.uQ(new EventHandler<EventArgs>(listener_Started));
        listener.ub(new EventHandler<EventArgs>(listener_Stopped));
      }
    }

    private void LoadSettings()
    {
    }

    private bool SaveSettings()
    {
      // A false result stops btSave_Click from restarting or rebuilding the listener and leaves
      // the Save button enabled.
      if (!ValidateSettings())
      {
        return false;
      }

      try
      {
        return true;
      }
      catch (Exception ex)
      {
        LogError("Save Settings", ex.Message == null ? "" : ex.Message);
        ShowError(this, Strings.SaveSettingsError);
        return false;
      }
    }

    private void ApplySettings()
    {
    }

    private bool ValidateSettings()
    {
      return true;
    }

    private void listener_Started(object sender, EventArgs e)
    {
      LogInfo(Strings.WebServerStarted);
    }

    private void listener_Stopped(object sender, EventArgs e)
    {
      LogInfo(Strings.WebServerStopped);
    }

    private void OnInitialStart()
    {
      OnStarted();
    }

    private void OnStarting()
    {
      SetStatus(Strings.Starting);
      isBusy = true;
      UpdateControls();
    }

    private void OnRestarting()
    {
      SetStatus(Strings.Restarting);
      isBusy = true;
      UpdateControls();
    }

    private void OnStopping()
    {
      SetStatus(Strings.Stopping);
      isBusy = true;
      UpdateControls();
    }

    private void OnStarted()
    {
      SetStatus(Strings.Running);
      isBusy = false;
      isRunning = true;
      UpdateControls();
    }

    private void OnStartFailed()
    {
      OnServerStopped(false);
    }

    private void OnStopped()
    {
      OnServerStopped(false);
    }

    private void OnExitStopped()
    {
      base.Dispose();
    }

    private void OnRestartStopped()
    {
      OnServerStopped(true);
    }

    /// <summary>
    /// Runs on the UI thread. isRunning is cleared before CreateListener so the listener may be
    /// replaced. On a restart the status stays Restarting and the controls are not refreshed here,
    /// because StartServer's OnRestarting does that next.
    /// </summary>
    private void OnServerStopped(bool restart)
    {
      isBusy = false;
      isRunning = false;

      if (restart)
      {
        SetStatus(Strings.Restarting);
      }
      else
      {
        // After a stop or a failed start, a later Save only rebuilds the listener instead of
        // starting it.
        serverRequested = false;
        SetStatus(Strings.Stopped);
        UpdateControls();
      }

      CreateListener();

      if (restart)
      {
        StartServer(false, true);
      }
    }

    /// <summary>
    /// isRunning is left unchanged, so after a failed stop the Stop and Restart buttons are enabled
    /// again for a retry.
    /// </summary>
    private void OnStopFailed()
    {
      LogError("Service", Strings.CouldNotStop());
      isBusy = false;
      UpdateControls();
    }

    private void MarkChanged()
    {
      // Changes made while isLoadingSettings is set are not counted as user edits.
      if (!isLoadingSettings)
      {
        btSave.Enabled = true;
        hasChanges = true;
      }
    }

    /// <summary>
    /// Runs one start or stop call on a new foreground thread and reports back through
    /// target.Invoke, so each callback runs on the form's UI thread while the worker waits for it.
    /// </summary>
    private sealed class ListenerWorker
    {
      private readonly ISynchronizeInvoke target;
      private readonly MethodInvoker onSuccess;
      private readonly MethodInvoker onFailure;
      private readonly fux listener;

      public ListenerWorker(ISynchronizeInvoke target, MethodInvoker onSuccess, MethodInvoker onFailure, fux listener)
      {
        this.target = target;
        this.onSuccess = onSuccess;
        this.onFailure = onFailure;
        this.listener = listener;
      }

      /// <summary>
      /// The catch covers only thread creation and start; failures during the stop itself are
      /// handled in StopWorker.
      /// </summary>
      public void Stop()
      {
        try
        {
          Thread worker = new Thread(new ThreadStart(StopWorker));
          worker.Start();
        }
        catch (Exception ex)
        {
          fQB.v(Strings.CouldNotStop(), ex);
        }
      }

      private void StopWorker()
      {
        try
        {
          // A true result from uS leads to onSuccess; a false result logs and calls onFailure when
          // one was given.
          if (listener.uS())
          {
            target.Invoke(onSuccess, null);
          }
          else if (onFailure != null)
          {
            fQB.e("Could not stop listener.");
            target.Invoke(onFailure, null);
          }
        }
        catch (Exception ex)
        {
          fQB.v("Could not stop listener.", ex);

          if (onFailure != null)
          {
            // A failure inside the failure callback is swallowed, because an exception escaping a
            // worker thread would end the process.
            try
            {
              target.Invoke(onFailure, null);
            }
            catch
            {
            }
          }
        }
      }

      public void Start()
      {
        try
        {
          Thread worker = new Thread(new ThreadStart(StartWorker));
          worker.Start();
        }
        catch (Exception ex)
        {
          fQB.v(Strings.CouldNotStart(), ex);
        }
      }

      private void StartWorker()
      {
        try
        {
          // A true result from uK leads to onSuccess. A false result or an exception goes to
          // onFailure, which is skipped when null.
          if (listener.uK())
          {
            target.Invoke(onSuccess, null);
          }
          else if (onFailure != null)
          {
            fQB.e(Strings.CouldNotStart());
            target.Invoke(onFailure, null);
          }
        }
        catch (Exception ex)
        {
          fQB.v(Strings.CouldNotStart(), ex);

          if (onFailure != null)
          {
            try
            {
              target.Invoke(onFailure, null);
            }
            catch
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Raises textEdited on every change of the inner text box, so typing a number marks the form
    /// changed before the value is committed.
    /// </summary>
    private sealed class NotifyingNumericUpDown : NumericUpDown
    {
      private EventHandler textEdited;

      /// <summary>
      /// Synchronized locks the instance while a handler is added.
      /// </summary>
      [MethodImpl(MethodImplOptions.Synchronized)]
      public void AddTextEditedHandler(EventHandler handler)
      {
        textEdited += handler;
      }

      protected override void OnTextBoxTextChanged(object sender, EventArgs e)
      {
        // The handlers run before the base processing of the text change.
        if (textEdited != null)
        {
          textEdited(sender, e);
        }

        base.OnTextBoxTextChanged(sender, e);
      }
    }

    public sealed class Strings
    {
      /// <summary>
      /// For a status of "Running" the result is the service name followed by " (Running)".
      /// </summary>
      public static string StatusCaption(string status)
      {
        string caption = string.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
        return caption;
      }

      public static string CouldNotStart()
      {
        string message = string.Format("Could not start {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
        return message;
      }

      public static string CouldNotStop()
      {
        string message = string.Format("Could not stop {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
        return message;
      }

      /// <summary>
      /// Setting key names follow here, then the status texts passed to SetStatus and fixed
      /// messages. All are mutable static fields.
      /// </summary>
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

      public static string WebServerStarted = "Web server started.";
      public static string WebServerStopped = "Web server stopped.";
      public static string ServiceStarted = "Win32 Service started.";

      public static string ConfirmClearLogs = "Are you sure you want to clear logs?";
      public static string EnablePortRequired = "Please enable the Plain Text port or SSL port.";
      public static string SaveSettingsError = "Exception while saving settings.";
      public static string LoadSettingsError = "Exception while loading settings.";
    }

    /// <summary>
    /// Matches SetStatusText so SetStatus can marshal the call through Invoke.
    /// </summary>
    private delegate void StatusDelegate(string status);
  }
}
