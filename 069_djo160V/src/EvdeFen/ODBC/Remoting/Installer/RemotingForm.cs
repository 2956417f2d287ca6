/*
 * Runs a tray-resident Windows Forms window that starts, stops and restarts a remoting listener
 * through a RemotingService object and shows its trace output and status. Toolbar buttons and
 * tray-menu items share click handlers that call StartService, StopService or RestartService.
 * These set a busy state, and then a BackgroundOperation runs the service call on a new thread and
 * marshals a success or failure callback back to the UI thread. The callbacks update the shared
 * flags installed, runService and autoStart, and RefreshUI turns those flags into the enabled
 * state of buttons and menu items. A timer polls EvdeFenFileTraceListener for new lines and
 * appends them to a status box capped at 1000 lines, while edits to settings controls go through
 * TransferUI to mark the form modified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using EvdeFen.ODBC.Remoting;

namespace EvdeFen.ODBC.Remoting.Installer
{
  /// <summary>
  /// The window starts minimized with no taskbar button, so the tray icon is its only visible entry
  /// until ShowApplication runs.
  /// </summary>
  internal class RemotingForm : Form
  {
    #region Constructors
    /// <summary>
    /// Passes null, which replaces the empty-array default of the args field, so services created
    /// later receive null arguments.
    /// </summary>
    public RemotingForm() : this(null) {}
    /// <summary>
    /// InitializeComponent must run first because Initialize uses its controls and the resource
    /// manager it creates. Each later step has its own try block, so a failure in Initialize is
    /// logged and LoadSettings still runs, and the form is constructed either way.
    /// </summary>
    public RemotingForm(string[] args)
    {
      // set win-gui props
      InitializeComponent();

      // save args
      this.args = args;

      // configure form
      try
      {
        Initialize();
      }
      catch (Exception exception)
      {
        LogError("Initialize", ErrorUtility.GetExceptionMessage(exception));
      }

      // load settings
      try
      {
        LoadSettings();
      }
      catch (Exception exception)
      {
        LogError("LoadSettings", ErrorUtility.GetExceptionMessage(exception));
      }
    }
    #endregion

    #region Methods

    #region Form Events
    /// <summary>
    /// Sets up tracing and the service, then either starts the listener in the background or marks
    /// it running at once. Any exception is only logged, and base.OnLoad still runs so the Load
    /// event is raised.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      try
      {
        ConfigureTraceListener();
        // Must precede the IsInstalled call below, because service is still null on first load.
        CreateService();

        bool b = CheckSettings();
        if (!b)
        {
          return;
        }

        // installed is read from the service only when it is a EvdeFenRemotingService. Otherwise
        // the field keeps its default of false.
        if (this.service is EvdeFenRemotingService)
        {
          this.installed = this.service.IsInstalled();
        }
        
        // When nothing is installed, StartService(true, false) starts the listener on a worker
        // thread and calls AutoStart on success. When the listener is already installed, AutoStart
        // marks it running immediately.
        if (this.installed == false)
        {
          StartService(true, false);
        }
        else
        {
          AutoStart();
        }
      }
      catch (Exception exception)
      {
        LogError("Service", ErrorUtility.GetExceptionMessage(exception));
      }

      base.OnLoad(e);
    }

    /// <summary>
    /// Except at Windows shutdown, closing the window only hides it to the tray and cancels the
    /// close. The form ends otherwise only through Dispose, from Exit or after the listener stops
    /// on exit.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      // The as-cast yields null for a plain CancelEventArgs, and that close is then cancelled like
      // any other.
      FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
      if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
      {
        base.OnClosing(e);
        return;
      }

      Hide();
      ShowInTaskbar = false;
      e.Cancel = true;

      base.OnClosing(e);
    }
    #endregion

    #region Initializations
    /// <summary>
    /// Creates the manager on first access, using base name RemotingForm in this assembly, and
    /// reuses it afterwards.
    /// </summary>
    internal static ResourceManager Resources
    {
      get
      {
        if (_resources == null)
        {
          _resources = new ResourceManager("RemotingForm", typeof(RemotingForm).Assembly);
        }
        return _resources;
      }
    }

    /// <summary>
    /// Builds the control tree. Several lines read _resources directly, which is non-null only
    /// because an earlier Resources call in this method created it. Items constructed with
    /// this.components (status menu, tray icon, timer) are owned by that container. tabRemoting is
    /// added first, so it is the tab shown at index 0.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      this.toolStrip = new ToolStrip();
      this.toolbtStart = new ToolStripButton();
      this.toolbtRestart = new ToolStripButton();
      this.toolbtStop = new ToolStripButton();
      this.toolStripSeparator3 = new ToolStripSeparator();
      this.toolbtSave = new ToolStripButton();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.toolbtExit = new ToolStripButton();
      this.toolbtHelp = new ToolStripButton();
      this.statusStrip = new StatusStrip();
      this.labelStatus = new ToolStripStatusLabel();
      this.tabControl = new TabControl();
      this.tabService = new TabPage();
      this.boxService2 = new GroupBox();
      this.rtfStatus = new RichTextBox();
      this.contextMenuStatus = new ContextMenuStrip(this.components);
      this.menuCopyStatus = new ToolStripMenuItem();
      this.menuClearStatus = new ToolStripMenuItem();
      this.boxService1 = new GroupBox();
      this.checkRunAsService = new CheckBox();
      this.tabOther = new TabPage();
      this.boxOther1 = new GroupBox();
      this.labelDeleteLogDays = new Label();
      this.numericDeleteLogDays = new NumericTextUpDown();
      this.checkDeleteLog = new CheckBox();
      this.labelRotateLogDays = new Label();
      this.numericRotateLogDays = new NumericTextUpDown();
      this.checkRotateLog = new CheckBox();
      this.textBoxLogFile = new TextBox();
      this.checkLogEnabled = new CheckBox();
      this.labelLogFile = new Label();
      this.labelLogLevel = new Label();
      this.buttonBrowseLogFile = new Button();
      this.comboBoxLevel = new ComboBox();
      this.contextMenuNotify = new ContextMenu();
      this.menubtStartApplication = new MenuItem();
      this.menuSeparator1 = new MenuItem();
      this.menubtStartServer = new MenuItem();
      this.menubtRestartServer = new MenuItem();
      this.menubtStopServer = new MenuItem();
      this.menuItem5 = new MenuItem();
      this.menubtServerOptions = new MenuItem();
      this.menubtHelp = new MenuItem();
      this.menuSeparator2 = new MenuItem();
      this.menubtExit = new MenuItem();
      this.notifyIconApplication = new NotifyIcon(this.components);
      this.timerTrace = new System.Windows.Forms.Timer(this.components);
      this.tabRemoting = new TabPage();
      this.remotingPorts = new RemotingPortsControl();
      this.remotingAccess = new RemotingAccessControl();
      this.remotingOptions = new RemotingOptionsControl();
      this.toolStrip.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabService.SuspendLayout();
      this.boxService2.SuspendLayout();
      this.contextMenuStatus.SuspendLayout();
      this.boxService1.SuspendLayout();
      this.tabOther.SuspendLayout();
      this.boxOther1.SuspendLayout();
      ((ISupportInitialize)this.numericDeleteLogDays).BeginInit();
      ((ISupportInitialize)this.numericRotateLogDays).BeginInit();
      this.tabRemoting.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.Items.AddRange(new ToolStripItem[] {
        this.toolbtStart,
        this.toolbtRestart,
        this.toolbtStop,
        this.toolStripSeparator3,
        this.toolbtSave,
        this.toolStripSeparator1,
        this.toolbtExit,
        this.toolbtHelp});
      this.toolStrip.Location = new Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new Size(629, 25);
      this.toolStrip.TabIndex = 39;
      this.toolStrip.Text = "toolStrip1";
      // 
      // toolbtStart
      // 
      this.toolbtStart.Image = (Image)Resources.GetObject("btStart_Image");
      this.toolbtStart.ImageTransparentColor = Color.Magenta;
      this.toolbtStart.Name = "btStart";
      this.toolbtStart.Size = new Size(51, 22);
      this.toolbtStart.Tag = "Start";
      this.toolbtStart.Text = Resources.GetString("btStart_Text");
      // 
      // toolbtRestart
      // 
      this.toolbtRestart.Enabled = false;
      this.toolbtRestart.Image = (Image)Resources.GetObject("btRestart_Image");
      this.toolbtRestart.ImageTransparentColor = Color.Magenta;
      this.toolbtRestart.Name = "btRestart";
      this.toolbtRestart.Size = new Size(63, 22);
      this.toolbtRestart.Tag = "Restart";
      this.toolbtRestart.Text = Resources.GetString("btRestart_Text");
      // 
      // toolbtStop
      // 
      this.toolbtStop.Enabled = false;
      this.toolbtStop.Image = (Image)Resources.GetObject("btStop_Image");
      this.toolbtStop.ImageTransparentColor = Color.Magenta;
      this.toolbtStop.Name = "btStop";
      this.toolbtStop.Size = new Size(51, 22);
      this.toolbtStop.Tag = "Stop";
      this.toolbtStop.Text = Resources.GetString("btStop_Text");
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new Size(6, 25);
      // 
      // toolbtSave
      // 
      this.toolbtSave.Enabled = false;
      this.toolbtSave.Image = (Image)_resources.GetObject("btSave_Image");
      this.toolbtSave.ImageTransparentColor = Color.Magenta;
      this.toolbtSave.Name = "btSave";
      this.toolbtSave.Size = new Size(100, 22);
      this.toolbtSave.Tag = "Save Changes";
      this.toolbtSave.Text = Resources.GetString("btSave_Text");
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new Size(6, 25);
      // 
      // toolbtExit
      // 
      this.toolbtExit.Image = (Image)_resources.GetObject("btExit_Image");
      this.toolbtExit.ImageTransparentColor = Color.Magenta;
      this.toolbtExit.Name = "btExit";
      this.toolbtExit.Size = new Size(45, 22);
      this.toolbtExit.Tag = "Exit";
      this.toolbtExit.Text = Resources.GetString("btExit_Text");
      // 
      // toolbtHelp
      // 
      this.toolbtHelp.Alignment = ToolStripItemAlignment.Right;
      this.toolbtHelp.Image = (Image)_resources.GetObject("btHelp_Image");
      this.toolbtHelp.ImageTransparentColor = Color.Magenta;
      this.toolbtHelp.Name = "btHelp";
      this.toolbtHelp.Size = new Size(52, 22);
      this.toolbtHelp.Tag = "Help";
      this.toolbtHelp.Text = Resources.GetString("btHelp_Text");
      // 
      // statusStrip
      // 
      this.statusStrip.Items.AddRange(new ToolStripItem[] {
        this.labelStatus});
      this.statusStrip.Location = new Point(0, 434);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.Size = new Size(629, 22);
      this.statusStrip.TabIndex = 41;
      this.statusStrip.Text = "statusStrip1";
      // 
      // labelStatus
      // 
      this.labelStatus.Name = "lbStatusLabel";
      this.labelStatus.Size = new Size(39, 17);
      this.labelStatus.Text = Resources.GetString("lbStatusLabel_Text");
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.tabRemoting);
      this.tabControl.Controls.Add(this.tabService);
      this.tabControl.Controls.Add(this.tabOther);
      this.tabControl.Dock = DockStyle.Fill;
      this.tabControl.Location = new Point(0, 25);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new Size(629, 409);
      this.tabControl.TabIndex = 42;
      // 
      // tabService
      // 
      this.tabService.Controls.Add(this.boxService2);
      this.tabService.Controls.Add(this.boxService1);
      this.tabService.Location = new Point(4, 22);
      this.tabService.Name = "tabService";
      this.tabService.Padding = new Padding(3);
      this.tabService.Size = new Size(621, 383);
      this.tabService.TabIndex = 0;
      this.tabService.Text = Resources.GetString("tabService_Text");
      this.tabService.UseVisualStyleBackColor = true;
      // 
      // boxService2
      // 
      this.boxService2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.boxService2.Controls.Add(this.rtfStatus);
      this.boxService2.Location = new Point(8, 64);
      this.boxService2.Name = "boxService2";
      this.boxService2.Size = new Size(605, 313);
      this.boxService2.TabIndex = 1;
      this.boxService2.TabStop = false;
      this.boxService2.Text = Resources.GetString("boxService2_Text");
      // 
      // rtfStatus
      // 
      this.rtfStatus.BackColor = SystemColors.Window;
      this.rtfStatus.ContextMenuStrip = this.contextMenuStatus;
      this.rtfStatus.Dock = DockStyle.Fill;
      this.rtfStatus.Location = new Point(3, 16);
      this.rtfStatus.Name = "rtfStatus";
      this.rtfStatus.ReadOnly = true;
      this.rtfStatus.Size = new Size(599, 294);
      this.rtfStatus.TabIndex = 0;
      this.rtfStatus.TabStop = false;
      this.rtfStatus.Text = "";
      // 
      // contextMenuStatus
      // 
      this.contextMenuStatus.Items.AddRange(new ToolStripItem[] {
        this.menuCopyStatus,
        this.menuClearStatus});
      this.contextMenuStatus.Name = "contextMenuStatus";
      this.contextMenuStatus.Size = new Size(103, 48);
      // 
      // menuCopyStatus
      // 
      this.menuCopyStatus.Name = "menuCopyStatus";
      this.menuCopyStatus.Size = new Size(102, 22);
      this.menuCopyStatus.Text = Resources.GetString("menuCopyStatus_Text");
      // 
      // menuClearStatus
      // 
      this.menuClearStatus.Name = "menuClearStatus";
      this.menuClearStatus.Size = new Size(102, 22);
      this.menuClearStatus.Text = Resources.GetString("menuClearStatus_Text");
      // 
      // boxService1
      // 
      this.boxService1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.boxService1.Controls.Add(this.checkRunAsService);
      this.boxService1.Location = new Point(8, 8);
      this.boxService1.Name = "boxService1";
      this.boxService1.Size = new Size(605, 50);
      this.boxService1.TabIndex = 0;
      this.boxService1.TabStop = false;
      this.boxService1.Text = Resources.GetString("boxService1_Text");
      // 
      // checkRunAsService
      // 
      this.checkRunAsService.AutoSize = true;
      this.checkRunAsService.Location = new Point(12, 22);
      this.checkRunAsService.Name = "checkRunAsService";
      this.checkRunAsService.Size = new Size(155, 17);
      this.checkRunAsService.TabIndex = 0;
      this.checkRunAsService.Text = Resources.GetString("cbRunAsService_Text");
      this.checkRunAsService.UseVisualStyleBackColor = true;
      // 
      // tabOther
      // 
      this.tabOther.Controls.Add(this.boxOther1);
      this.tabOther.Location = new Point(4, 22);
      this.tabOther.Name = "tabOther";
      this.tabOther.Size = new Size(621, 383);
      this.tabOther.TabIndex = 3;
      this.tabOther.Text = Resources.GetString("tabOther_Text");
      this.tabOther.UseVisualStyleBackColor = true;
      // 
      // boxOther1
      // 
      this.boxOther1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.boxOther1.Controls.Add(this.labelDeleteLogDays);
      this.boxOther1.Controls.Add(this.numericDeleteLogDays);
      this.boxOther1.Controls.Add(this.checkDeleteLog);
      this.boxOther1.Controls.Add(this.labelRotateLogDays);
      this.boxOther1.Controls.Add(this.numericRotateLogDays);
      this.boxOther1.Controls.Add(this.checkRotateLog);
      this.boxOther1.Controls.Add(this.textBoxLogFile);
      this.boxOther1.Controls.Add(this.checkLogEnabled);
      this.boxOther1.Controls.Add(this.labelLogFile);
      this.boxOther1.Controls.Add(this.labelLogLevel);
      this.boxOther1.Controls.Add(this.buttonBrowseLogFile);
      this.boxOther1.Controls.Add(this.comboBoxLevel);
      this.boxOther1.Location = new Point(8, 8);
      this.boxOther1.Name = "boxOther1";
      this.boxOther1.Size = new Size(605, 166);
      this.boxOther1.TabIndex = 1;
      this.boxOther1.TabStop = false;
      this.boxOther1.Text = Resources.GetString("boxOther1_Text");
      // 
      // labelDeleteLogDays
      // 
      this.labelDeleteLogDays.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.labelDeleteLogDays.AutoSize = true;
      this.labelDeleteLogDays.Location = new Point(295, 136);
      this.labelDeleteLogDays.Name = "labelDeleteLogDays";
      this.labelDeleteLogDays.Size = new Size(29, 13);
      this.labelDeleteLogDays.TabIndex = 11;
      this.labelDeleteLogDays.Text = Resources.GetString("lbDeleteLog_Text");
      // 
      // numericDeleteLogDays
      // 
      this.numericDeleteLogDays.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.numericDeleteLogDays.Location = new Point(235, 134);
      this.numericDeleteLogDays.Margin = new Padding(0, 3, 0, 3);
      this.numericDeleteLogDays.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
      this.numericDeleteLogDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.numericDeleteLogDays.Name = "numericDeleteLogDays";
      this.numericDeleteLogDays.Size = new Size(57, 20);
      this.numericDeleteLogDays.TabIndex = 10;
      this.numericDeleteLogDays.Value = new decimal(new int[] { 1, 0, 0, 0 });
      // 
      // checkDeleteLog
      // 
      this.checkDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.checkDeleteLog.AutoSize = true;
      this.checkDeleteLog.Location = new Point(90, 135);
      this.checkDeleteLog.Margin = new Padding(3, 3, 0, 3);
      this.checkDeleteLog.Name = "checkDeleteLog";
      this.checkDeleteLog.Size = new Size(145, 17);
      this.checkDeleteLog.TabIndex = 9;
      this.checkDeleteLog.Text = Resources.GetString("cbDeleteLog_Text");
      this.checkDeleteLog.UseVisualStyleBackColor = true;
      // 
      // labelRotateLogDays
      // 
      this.labelRotateLogDays.AutoSize = true;
      this.labelRotateLogDays.Location = new Point(194, 110);
      this.labelRotateLogDays.Name = "labelRotateLogDays";
      this.labelRotateLogDays.Size = new Size(29, 13);
      this.labelRotateLogDays.TabIndex = 8;
      this.labelRotateLogDays.Text = "days";
      // 
      // numericRotateLogDays
      // 
      this.numericRotateLogDays.Location = new Point(135, 108);
      this.numericRotateLogDays.Margin = new Padding(0, 3, 0, 3);
      this.numericRotateLogDays.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
      this.numericRotateLogDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.numericRotateLogDays.Name = "numericRotateLogDays";
      this.numericRotateLogDays.Size = new Size(56, 20);
      this.numericRotateLogDays.TabIndex = 7;
      this.numericRotateLogDays.Value = new decimal(new int[] { 1, 0, 0, 0 });
      // 
      // checkRotateLog
      // 
      this.checkRotateLog.AutoSize = true;
      this.checkRotateLog.Location = new Point(10, 109);
      this.checkRotateLog.Margin = new Padding(3, 3, 0, 3);
      this.checkRotateLog.Name = "checkRotateLog";
      this.checkRotateLog.Size = new Size(125, 17);
      this.checkRotateLog.TabIndex = 6;
      this.checkRotateLog.Text = Resources.GetString("cbRotateLog_Text");
      this.checkRotateLog.UseVisualStyleBackColor = true;
      // 
      // textBoxLogFile
      // 
      this.textBoxLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.textBoxLogFile.BackColor = SystemColors.Window;
      this.textBoxLogFile.Location = new Point(73, 79);
      this.textBoxLogFile.Name = "textBoxLogFile";
      this.textBoxLogFile.Size = new Size(492, 20);
      this.textBoxLogFile.TabIndex = 4;
      this.textBoxLogFile.TabStop = false;
      // 
      // checkLogEnabled
      // 
      this.checkLogEnabled.AutoSize = true;
      this.checkLogEnabled.Location = new Point(10, 53);
      this.checkLogEnabled.Name = "checkLogEnabled";
      this.checkLogEnabled.Size = new Size(112, 17);
      this.checkLogEnabled.TabIndex = 2;
      this.checkLogEnabled.Text = Resources.GetString("cbLogToFile_Text");
      this.checkLogEnabled.UseVisualStyleBackColor = true;
      // 
      // labelLogFile
      // 
      this.labelLogFile.AutoSize = true;
      this.labelLogFile.Location = new Point(41, 82);
      this.labelLogFile.Name = "labelLogFile";
      this.labelLogFile.Size = new Size(26, 13);
      this.labelLogFile.TabIndex = 3;
      this.labelLogFile.Text = Resources.GetString("fileLabel_Text");
      // 
      // labelLogLevel
      // 
      this.labelLogLevel.AutoSize = true;
      this.labelLogLevel.Location = new Point(9, 22);
      this.labelLogLevel.Name = "labelLogLevel";
      this.labelLogLevel.Size = new Size(58, 13);
      this.labelLogLevel.TabIndex = 0;
      this.labelLogLevel.Text = Resources.GetString("label12_Text");
      // 
      // buttonBrowseLogFile
      // 
      this.buttonBrowseLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.buttonBrowseLogFile.Location = new Point(571, 77);
      this.buttonBrowseLogFile.Name = "buttonBrowseLogFile";
      this.buttonBrowseLogFile.Size = new Size(28, 22);
      this.buttonBrowseLogFile.TabIndex = 5;
      this.buttonBrowseLogFile.Text = Resources.GetString("btBrowerLogFile_Text");
      this.buttonBrowseLogFile.UseVisualStyleBackColor = true;
      // 
      // comboBoxLevel
      // 
      this.comboBoxLevel.DropDownStyle = ComboBoxStyle.DropDownList;
      this.comboBoxLevel.FormattingEnabled = true;
      this.comboBoxLevel.Location = new Point(73, 19);
      this.comboBoxLevel.Name = "comboBoxLevel";
      this.comboBoxLevel.Size = new Size(153, 21);
      this.comboBoxLevel.TabIndex = 1;
      // 
      // contextMenuNotify
      // 
      this.contextMenuNotify.MenuItems.AddRange(new MenuItem[] {
        this.menubtStartApplication,
        this.menuSeparator1,
        this.menubtStartServer,
        this.menubtRestartServer,
        this.menubtStopServer,
        this.menuItem5,
        this.menubtServerOptions,
        this.menubtHelp,
        this.menuSeparator2,
        this.menubtExit});
      // 
      // menubtStartApplication
      // 
      this.menubtStartApplication.DefaultItem = true;
      this.menubtStartApplication.Index = 0;
      this.menubtStartApplication.Text = Resources.GetString("menubtStartApplication_Text");
      // 
      // menuSeparator1
      // 
      this.menuSeparator1.Index = 1;
      this.menuSeparator1.Text = "-";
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
      // menuSeparator2
      // 
      this.menuSeparator2.Index = 8;
      this.menuSeparator2.Text = "-";
      // 
      // menubtExit
      // 
      this.menubtExit.Index = 9;
      this.menubtExit.Text = Resources.GetString("menubtExit_Text");
      // 
      // notifyIconApplication
      // 
      this.notifyIconApplication.ContextMenu = this.contextMenuNotify;
      this.notifyIconApplication.Text = Resources.GetString("notifyIconApplication_Text");
      this.notifyIconApplication.Visible = true;
      this.notifyIconApplication.DoubleClick += new EventHandler(notifyIcon_DoubleClick);
      this.notifyIconApplication.MouseUp += new MouseEventHandler(notifyIcon_MouseUp);
      // 
      // timerTrace
      // 
      this.timerTrace.Enabled = true;
      // 
      // tabRemoting
      // 
      this.tabRemoting.Controls.Add(this.remotingOptions);
      this.tabRemoting.Controls.Add(this.remotingPorts);
      this.tabRemoting.Controls.Add(this.remotingAccess);
      this.tabRemoting.Location = new Point(4, 22);
      this.tabRemoting.Name = "tabRemoting";
      this.tabRemoting.Padding = new Padding(3);
      this.tabRemoting.Size = new Size(621, 383);
      this.tabRemoting.TabIndex = 4;
      this.tabRemoting.Text = Resources.GetString("tabRemoting_Text");
      this.tabRemoting.UseVisualStyleBackColor = true;
      // 
      // remotingPorts
      // 
      this.remotingPorts.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.remotingPorts.Location = new Point(8, 5);
      this.remotingPorts.Margin = new Padding(0);
      this.remotingPorts.Name = "remotingPorts";
      this.remotingPorts.Size = new Size(606, 107);
      this.remotingPorts.TabIndex = 1;
      // 
      // remotingAccess
      // 
      this.remotingAccess.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.remotingAccess.Location = new Point(8, 115);
      this.remotingAccess.Name = "remotingAccess";
      this.remotingAccess.Size = new Size(606, 263);
      this.remotingAccess.TabIndex = 0;
      // 
      // remotingOptions
      // 
      this.remotingOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.remotingOptions.Location = new Point(8, 5);
      this.remotingOptions.Margin = new Padding(0);
      this.remotingOptions.Name = "remotingOptions";
      this.remotingOptions.Size = new Size(606, 107);
      this.remotingOptions.TabIndex = 2;
      // 
      // RemotingForm
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(629, 456);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.toolStrip);
      this.Icon = (Icon)_resources.GetObject("$this.Icon");
      this.Name = "RemotingForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = SizeGripStyle.Hide;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
      this.WindowState = FormWindowState.Minimized;
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.tabControl.ResumeLayout(false);
      this.tabService.ResumeLayout(false);
      this.boxService2.ResumeLayout(false);
      this.contextMenuStatus.ResumeLayout(false);
      this.boxService1.ResumeLayout(false);
      this.boxService1.PerformLayout();
      this.tabOther.ResumeLayout(false);
      this.boxOther1.ResumeLayout(false);
      this.boxOther1.PerformLayout();
      ((ISupportInitialize)this.numericDeleteLogDays).EndInit();
      ((ISupportInitialize)this.numericRotateLogDays).EndInit();
      this.tabRemoting.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Reads _resources directly, relying on InitializeComponent having created it. The level combo
    /// is filled with the TraceLevel names Off, Error, Warning, Info and Verbose.
    /// </summary>
    private void Initialize()
    {
      notifyIconApplication.Icon = (Icon)_resources.GetObject("$this.Icon");

      // customize controls
      comboBoxLevel.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));

      // attach events
      AttachEvents();
    }

    /// <summary>
    /// Closes and removes an existing EvdeFenFileTraceListener before adding a new one, so repeated
    /// calls keep the count from growing.
    /// </summary>
    private static void ConfigureTraceListener()
    {
      ClearTraceListeners();

      EvdeFenFileTraceListener listener = new EvdeFenFileTraceListener();
      Trace.Listeners.Add(listener);
    }

    /// <summary>
    /// Removes only the first matching listener it finds. The break also avoids indexing past a
    /// shifted list after RemoveAt.
    /// </summary>
    private static void ClearTraceListeners()
    {
      for (int i = 0; i < Trace.Listeners.Count; i++)
      {
        if (Trace.Listeners[i] is EvdeFenFileTraceListener)
        {
          Trace.Listeners[i].Close();
          Trace.Listeners.RemoveAt(i);
          break;
        }
      }
    }

    /// <summary>
    /// Menu and toolbar items share the same handlers, so both paths behave identically. The timer
    /// is already enabled, but its Tick does nothing until this handler is attached.
    /// </summary>
    private void AttachEvents()
    {
      // Application Timer
      timerTrace.Tick += new EventHandler(timer_Tick);

      // Application Menu
      menubtStartServer.Click += new EventHandler(btStart_Click);
      menubtRestartServer.Click += new EventHandler(btRestart_Click);
      menubtStopServer.Click += new EventHandler(btStop_Click);
      menubtServerOptions.Click += new EventHandler(btOptions_Click);
      menubtExit.Click += new EventHandler(btExit_Click);
      menubtHelp.Click += new EventHandler(btHelp_Click);

      // Application Notify Icon
      menubtStartApplication.Click += new EventHandler(rfWindow_showToolStripMenuItem_Click);

      // Tool Strip Toolbar
      toolbtStart.Click += new EventHandler(btStart_Click);
      toolbtRestart.Click += new EventHandler(btRestart_Click);
      toolbtStop.Click += new EventHandler(btStop_Click);
      toolbtSave.Click += new EventHandler(btSave_Click);
      toolbtExit.Click += new EventHandler(btExit_Click);
      toolbtHelp.Click += new EventHandler(btHelp_Click);

      //Tool Strip Service
      checkRunAsService.CheckedChanged += new EventHandler(checkRunAsService_CheckedChanged);

      //Tool Strip Context
      menuCopyStatus.Click += new EventHandler(menuCopyStatus_Click);
      menuClearStatus.Click += new EventHandler(menuClearStatus_Click);

      // Tool Strip Other
      comboBoxLevel.SelectedIndexChanged += new EventHandler(comboBoxLevel_SelectedIndexChanged);
      checkLogEnabled.CheckedChanged += new EventHandler(checkLogEnabled_CheckedChanged);
      textBoxLogFile.TextChanged += new EventHandler(textBoxLogFile_TextChanged);
      buttonBrowseLogFile.Click += new EventHandler(buttonBrowseLogFile_Click);
      checkRotateLog.CheckedChanged += new EventHandler(checkRotateLog_CheckedChanged);
      numericRotateLogDays.ValueTextChanged += new EventHandler(numericRotateLogDays_ValueChanged);
      checkDeleteLog.CheckedChanged += new EventHandler(checkDeleteLog_CheckedChanged);
      numericDeleteLogDays.ValueTextChanged += new EventHandler(numericDeleteLogDays_ValueChanged);
    }

    /// <summary>
    /// Disposing the components container disposes the status context menu, the tray icon and the
    /// timer. This removes the icon from the tray and stops polling.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }
    #endregion

    #region User Interface
    #region Context Events
    private void ConfigMenu()
    {
      // runService means an operation is pending. For example, with installed=false and
      // runService=false only Start is enabled. While a start is pending, runService=true disables
      // all three buttons. Once installed=true, Restart and Stop are enabled and Start is not.
      toolbtStart.Enabled = menubtStartServer.Enabled = !installed && !runService;
      toolbtRestart.Enabled = menubtRestartServer.Enabled = installed && !runService;
      toolbtStop.Enabled = menubtStopServer.Enabled = installed && !runService;
      toolbtSave.Enabled = modified;
    }

    private void ConfigOther()
    {
      // Options stay disabled while a start, stop or restart is pending.
      menubtServerOptions.Enabled = !runService;
    }

    private void ConfigLog()
    {
      textBoxLogFile.Enabled = checkLogEnabled.Checked;
      buttonBrowseLogFile.Enabled = checkLogEnabled.Checked;
      checkRotateLog.Enabled = checkLogEnabled.Checked;
      // Each day counter is usable only when its checkbox is both enabled (logging on) and
      // checked. The day labels follow only the checkbox's enabled state.
      numericRotateLogDays.Enabled = checkRotateLog.Enabled && checkRotateLog.Checked;
      labelRotateLogDays.Enabled = checkRotateLog.Enabled;
      checkDeleteLog.Enabled = checkLogEnabled.Checked;
      numericDeleteLogDays.Enabled = checkDeleteLog.Enabled && checkDeleteLog.Checked;
      labelDeleteLogDays.Enabled = checkDeleteLog.Enabled;
    }

    /// <summary>
    /// Moves lines collected by EvdeFenFileTraceListener into the status box on each tick, keeps at
    /// most 1000 lines, and scrolls to the end.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
      IList<string> lines = EvdeFenFileTraceListener.GetLines();
      foreach (string line in lines)
      {
        rtfStatus.AppendText(line + Environment.NewLine);

        // A negative value is the number of oldest lines to drop.
        int remaining = 1000 - rtfStatus.Lines.Length;
        if (remaining < 0)
        {
          Array.Copy(rtfStatus.Lines, -remaining, values, 0, 1000);
          rtfStatus.Lines = values;
        }

        // TextLength includes at least the newline just appended, so the start index is never
        // negative.
        rtfStatus.SelectionStart = rtfStatus.TextLength - 1;
        rtfStatus.SelectionLength = 1;
        rtfStatus.ScrollToCaret();
      }
    }

    private void rfWindow_showToolStripMenuItem_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Setting autoStart makes a later Save or Restart take the stop-then-start path in
    /// RestartService.
    /// </summary>
    private void btStart_Click(object sender, EventArgs e)
    {
      // start listener on demand
      autoStart = true;

      StartService(false, false);
    }

    private void btRestart_Click(object sender, EventArgs e)
    {
      RestartService();
    }

    /// <summary>
    /// Clearing autoStart makes later Save and Restart calls take the plain start path instead of
    /// stopping first.
    /// </summary>
    private void btStop_Click(object sender, EventArgs e)
    {
      autoStart = false;

      StopService(false);
    }

    /// <summary>
    /// After settings are saved, a running listener is restarted so it picks them up. Otherwise
    /// CreateService only ensures a service object exists.
    /// </summary>
    private void btSave_Click(object sender, EventArgs e)
    {
      if (SaveSettings())
      {
        if (autoStart)
        {
          RestartService();
        }
        else
        {
          CreateService();
        }
        RefreshUI();
      }
    }

    private void btExit_Click(object sender, EventArgs e)
    {
      // True only when the user answers Yes.
      bool result = ShowMessageBox(this, Resources.GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes);
      if (result)
      {
        // An installed InstalledRemotingService or EvdeFenRemotingService is stopped first, and the
        // form is disposed in ExitComplete. Otherwise the form is disposed right away.
        if ((this.service is InstalledRemotingService || this.service is EvdeFenRemotingService) && this.service.IsInstalled())
        {
          StopService(true);
        }
        else
        {
          Dispose();
        }
      }
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
      // Process.Start hands the resource string to the system to open.
      Process.Start(Resources.GetString("MESSAGE_HELP"));
    }

    private void btOptions_Click(object sender, EventArgs e)
    {
      ShowApplication();
    }

    private void notifyIcon_DoubleClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// When the run-as-service box is checked, a Windows service named REMOTING_SERVICE_NAME in any
    /// state other than Stopped marks the listener as running. This happens on each mouse-up on the
    /// tray icon.
    /// </summary>
    private void notifyIcon_MouseUp(object sender, MouseEventArgs e)
    {
      // if service running, show it as running
      if (checkRunAsService.Checked)
      {
        ServiceController[] controllers = ServiceController.GetServices();

        for (int i = 0; i < controllers.Length; i++)
        {
          // Starting, paused or pending states all count as running here; only Stopped is
          // excluded.
          if (controllers[i].ServiceName.Equals(ODBCRemotingConfig.REMOTING_SERVICE_NAME) && controllers[i].Status != ServiceControllerStatus.Stopped)
          {
            ServiceStarted();
            return;
          }
        }
      }
    }

    private void checkRunAsService_CheckedChanged(object sender, EventArgs e)
    {
      TransferUI();
    }

    /// <summary>
    /// Clears only the displayed text. The listener's own log output is untouched.
    /// </summary>
    private void menuClearStatus_Click(object sender, EventArgs e)
    {
      bool result = ShowMessageBox(this, DSRemotingForm.MESSAGE_CONFIRM_CLEARLOGS, MessageBoxButtons.YesNo, DialogResult.Yes);
      if (result)
      {
        rtfStatus.Text = "";
      }
    }

    private void menuCopyStatus_Click(object sender, EventArgs e)
    {
      // The length checks matter because Clipboard.SetText throws on an empty string, so an empty
      // box clears the clipboard instead.
      if (rtfStatus.SelectedText.Length > 0)
      {
        Clipboard.SetText(rtfStatus.SelectedText);
      }
      else if (rtfStatus.Text.Length > 0)
      {
        Clipboard.SetText(rtfStatus.Text);
      }
      else
      {
        Clipboard.Clear();
      }
    }
    #endregion

    #region Tool Strip Events
    private void comboBoxLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
      TransferUI();
    }

    private void checkLogEnabled_CheckedChanged(object sender, EventArgs e)
    {
      // Setting these checkboxes fires their own CheckedChanged handlers when the value changes,
      // which also call TransferUI and ConfigLog.
      checkRotateLog.Checked = checkLogEnabled.Checked;
      checkDeleteLog.Checked = checkLogEnabled.Checked;
      TransferUI();
      ConfigLog();
    }

    private void textBoxLogFile_TextChanged(object sender, EventArgs e)
    {
      TransferUI();
    }

    /// <summary>
    /// Offers a save dialog starting at the current log file's folder, or at the working directory
    /// when that folder is unknown. On OK, it stores the chosen path and marks the settings
    /// modified.
    /// </summary>
    private void buttonBrowseLogFile_Click(object sender, EventArgs e)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();

      // customize dialog
      if (!string.IsNullOrEmpty(textBoxLogFile.Text))
      {
        // GetDirectoryName returns an empty string for a bare name such as log.txt, and null for a
        // root path. Both cases fall back to the current directory below.
        saveFileDialog.InitialDirectory = Path.GetDirectoryName(textBoxLogFile.Text);
      }

      if (string.IsNullOrEmpty(saveFileDialog.InitialDirectory))
      {
        saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
      }

      saveFileDialog.CreatePrompt = true;
      saveFileDialog.CheckFileExists = false;
      saveFileDialog.CheckPathExists = true;

      saveFileDialog.DefaultExt = "*.txt";
      saveFileDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
      saveFileDialog.FilterIndex = 0;

      // show dialog
      if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
      {
        textBoxLogFile.Text = saveFileDialog.FileName;
        TransferUI();
      }
    }

    private void checkRotateLog_CheckedChanged(object sender, EventArgs e)
    {
      TransferUI();
      ConfigLog();
    }

    /// <summary>
    /// Attached to ValueTextChanged, so it fires on every typed character, not only on committed
    /// values.
    /// </summary>
    private void numericRotateLogDays_ValueChanged(object sender, EventArgs e)
    {
      TransferUI();
    }

    private void checkDeleteLog_CheckedChanged(object sender, EventArgs e)
    {
      TransferUI();
      ConfigLog();
    }

    private void numericDeleteLogDays_ValueChanged(object sender, EventArgs e)
    {
      TransferUI();
    }
    #endregion

    #region Show/Hide Form
    /// <summary>
    /// Lets UpdateStatus marshal SetStatus onto the UI thread through Invoke.
    /// </summary>
    private delegate void UpdateStatusCallback(string status);

    /// <summary>
    /// Reverses what OnClosing does: shows the window, restores the taskbar button and normal size,
    /// and brings it to the front.
    /// </summary>
    private void ShowApplication()
    {
      Show();

      ShowInTaskbar = true;
      WindowState = FormWindowState.Normal;

      Activate();
      BringToFront();

      Invalidate(true);
    }
    #endregion

    #region Show/Hide MessageBox
    /// <summary>
    /// Error icon with an OK button only, titled with the service name.
    /// </summary>
    private static void ShowMessageBox(IWin32Window owner, String message)
    {
      MessageBox.Show(owner, message, ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Shows the given buttons with an information icon and reports whether the user's choice
    /// equals result.
    /// </summary>
    private static bool ShowMessageBox(IWin32Window owner, String message, MessageBoxButtons buttons, DialogResult result)
    {
      return (MessageBox.Show(owner, message, ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Asterisk) == result);
    }
    #endregion
    #endregion

    #region Settings
    private bool CheckSettings()
    {
      bool result = true;
      return result;
    }

    private void LoadSettings()
    {
    }

    /// <summary>
    /// Returns false when validation fails or saving throws. A failure is logged and reported in a
    /// message box. The modified flag is left as it is.
    /// </summary>
    private bool SaveSettings()
    {
      bool result;

      bool valid = ValidateInputs();
      if (!valid)
      {
        result = false;
      }
      else
      {
        try
        {
          result = true;
        }
        catch (Exception exception)
        {
          // Substitutes an empty string for a null message.
          LogError("Save Settings", exception.Message == null ? "" : exception.Message);
          ShowMessageBox(this, DSRemotingForm.MESSAGE_SAVE_SETTINGS_ERROR);
          result = false;
        }
      }

      return result;
    }

    private void ApplySettings()
    {
    }

    private bool ValidateInputs()
    {
      bool result = true;
      return result;
    }

    /// <summary>
    /// Builds a candidate service on each call, but keeps it only when no service exists yet, or
    /// when its type differs from the current one and nothing is installed. Otherwise the candidate
    /// is dropped and the current service stays.
    /// </summary>
    private void CreateService()
    {
      // create is always false here, so only the EvdeFenRemotingService branch runs.
      bool create = false;
      RemotingService newService = null;

      // 1) if service selected, use service
      if (create)
      {
        newService = new WindowsRemotingService(this.args);
      }
      // 2) if form selected, use form
      else
      {
        newService = new EvdeFenRemotingService(this.args);
      }
    
      // save last service selection
      if (this.service == null || (newService.GetType() != this.service.GetType() && !this.installed))
      {
        // clear old handlers before they lose scope
        if (this.service != null)
        {
          // Handlers are detached before Stop is called, so events from the service being replaced
          // no longer reach this form.
          this.service.Started -= new EventHandler<EventArgs>(service_Started);
          this.service.Stopped -= new EventHandler<EventArgs>(service_Stopped);

          this.service.Stop();
        }

        // save new service
        this.service = newService;

        // set new handlers
        this.service.Started += new EventHandler<EventArgs>(service_Started);
        // The form logs each start and stop the current service reports.
        this.service.Stopped += new EventHandler<EventArgs>(service_Stopped);
      }
    }
    #endregion

    #region Service Methods
    private void LogInfo(String text)
    {
      // The static lock serializes logging from the UI thread and worker threads across all form
      // instances.
      lock (lockObject)
      {
        RemotingLog.Info(text);
      }
    }

    private void LogError(String meth, String text)
    {
      lock (lockObject)
      {
        RemotingLog.Error(String.Format("Error: {0}, {1}", meth, text));
      }
    }

    /// <summary>
    /// Worker threads call this through the BackgroundOperation callbacks. Invoke blocks the caller
    /// until SetStatus has run on the UI thread.
    /// </summary>
    private void UpdateStatus(String status)
    {
      if (this.InvokeRequired)
      {
        object[] parameters = { status };
        Invoke(new UpdateStatusCallback(this.SetStatus), parameters);
      }
      else
      {
        SetStatus(status);
      }
    }

    private void RefreshUI()
    {
      ConfigMenu();
      ConfigOther();
      ConfigLog();
    }

    private void SetStatus(string status)
    {
      // The tray tooltip shows the service name and status, for example "<name> (Running)".
      // NotifyIcon rejects tooltip text longer than 63 characters on .NET Framework.
      notifyIconApplication.Text = DSRemotingForm.GetStatusText(status);
      labelStatus.Text = status;
    }

    private void TransferUI()
    {
      // While fired is true, control changes do not mark the settings modified.
      if (!fired)
      {
        toolbtSave.Enabled = true;
        modified = true;
      }
    }

    /// <summary>
    /// startup selects AutoStart instead of StartComplete as the success callback. restart only
    /// changes the status text to Restarting. Both success callbacks end in StartComplete, and
    /// failure goes through StartFailed to OnStopped(false).
    /// </summary>
    private void StartService(bool startup, bool restart)
    {
      // Does nothing while a listener is marked installed, so a second start cannot overlap.
      if (this.installed)
      {
        return;
      }

      // Pending edits are saved before the start, so the listener uses them.
      if (this.modified)
      {
        SaveSettings();
      }

      ApplySettings();

      bool result = CheckSettings();
      if (!result)
      {
        return;
      }

      if (restart)
      {
        StartStartFromMemory();
      }
      else
      {
        StartStartFromFile();
      }

      // The thread started here returns at once; the UI stays busy (runService true) until a
      // callback clears it.
      if (startup)
      {
        new BackgroundOperation(this, new MethodInvoker(AutoStart), new MethodInvoker(StartFailed), this.service).Start();
      }
      else
      {
        new BackgroundOperation(this, new MethodInvoker(StartComplete), new MethodInvoker(StartFailed), this.service).Start();
      }
    }

    /// <summary>
    /// Acts only when the installed field is true. exit selects ExitComplete, which disposes the
    /// form, instead of StopComplete. A failed stop leaves installed set and only clears the busy
    /// state.
    /// </summary>
    private void StopService(bool exit)
    {
      if (!this.installed)
      {
        return;
      }

      StartStop();

      if (exit)
      {
        new BackgroundOperation(this, new MethodInvoker(ExitComplete), new MethodInvoker(ServiceException), this.service).Stop();
      }
      else
      {
        new BackgroundOperation(this, new MethodInvoker(StopComplete), new MethodInvoker(ServiceException), this.service).Stop();
      }
    }

    /// <summary>
    /// With autoStart set, this stops the listener in the background, and RestartComplete then
    /// recreates the service and starts it again. Otherwise it goes straight to StartService, which
    /// returns without action while installed is true.
    /// </summary>
    private void RestartService()
    {
      bool result = CheckSettings();
      if (!result)
      {
        return;
      }

      if (this.autoStart)
      {
        StartStartFromMemory();
        new BackgroundOperation(this, new MethodInvoker(RestartComplete), new MethodInvoker(ServiceException), this.service).Stop();
      }
      else
      {
        StartService(false, false);
      }
    }

    /// <summary>
    /// Marks the listener running without starting anything. It is used both after a startup start
    /// succeeds and when the listener was already installed.
    /// </summary>
    private void AutoStart()
    {
      StartComplete();
    }

    /// <summary>
    /// These Start methods only set status text and the busy flag and refresh the controls. The
    /// service call itself is made by BackgroundOperation.
    /// </summary>
    private void StartStartFromFile()
    {
      UpdateStatus(DSRemotingForm.STRING_STARTING);
      this.runService = true;
      RefreshUI();
    }

    private void StartStartFromMemory()
    {
      UpdateStatus(DSRemotingForm.STRING_RESTARTING);
      this.runService = true;
      RefreshUI();
    }

    /// <summary>
    /// runService is set to true here as a busy marker, which disables Start, Restart, Stop and
    /// Options while the stop is pending.
    /// </summary>
    private void StartStop()
    {
      UpdateStatus(DSRemotingForm.STRING_STOPPING);
      this.runService = true;
      RefreshUI();
    }

    /// <summary>
    /// Success of a start: the busy state ends and installed becomes true, which enables Restart
    /// and Stop.
    /// </summary>
    private void StartComplete()
    {
      UpdateStatus(DSRemotingForm.STRING_RUNNING);
      this.runService = false;
      this.installed = true;
      RefreshUI();
    }

    /// <summary>
    /// Same state change as StartComplete. It is reached from the tray icon when the Windows
    /// service is found running.
    /// </summary>
    private void ServiceStarted()
    {
      UpdateStatus(DSRemotingForm.STRING_RUNNING);
      this.runService = false;
      this.installed = true;
      RefreshUI();
    }

    private void StartFailed()
    {
      OnStopped(false);
    }

    private void StopComplete()
    {
      OnStopped(false);
    }

    private void ExitComplete()
    {
      Dispose();
    }

    private void RestartComplete()
    {
      OnStopped(true);
    }

    /// <summary>
    /// installed is cleared first, so the StartService call below is not skipped by its installed
    /// check.
    /// </summary>
    private void OnStopped(bool restart)
    {
      this.runService = false;
      this.installed = false;

      if (restart)
      {
        UpdateStatus(DSRemotingForm.STRING_RESTARTING);
      }
      else
      {
        // A plain stop or failed start turns off autoStart, so a later Save does not restart the
        // listener.
        this.autoStart = false;
        UpdateStatus(DSRemotingForm.STRING_STOPPED);
        RefreshUI();
      }

      // create or re-create service
      CreateService();

      if (restart)
      {
        // Second half of a restart: starts again with the Restarting status. Its failure path is
        // StartFailed.
        StartService(false, true);
      }
    }

    /// <summary>
    /// Failure of a stop or restart: logs it and clears only the busy flag. installed keeps its
    /// value, so Restart and Stop stay enabled.
    /// </summary>
    private void ServiceException()
    {
      LogError("Service", DSRemotingForm.ERROR_STOP());

      this.runService = false;
      RefreshUI();
    }

    private void service_Started(object sender, EventArgs e)
    {
      LogInfo(DSRemotingForm.MESSAGE_SERVER_STARTED);
    }

    private void service_Stopped(object sender, EventArgs e)
    {
      LogInfo(DSRemotingForm.MESSAGE_SERVER_STOPPED);
    }
    #endregion

    #endregion

    #region Nested Types
    /// <summary>
    /// Runs one Start or Stop call of a RemotingService on a new thread. It then invokes onSuccess
    /// or onFailure synchronously on the form's thread through ISynchronizeInvoke. A false result
    /// and an exception are both treated as failure.
    /// </summary>
    private sealed class BackgroundOperation
    {
      private MethodInvoker onSuccess;
      private MethodInvoker onFailure;
      private ISynchronizeInvoke invoker;
      private RemotingService service;

      public BackgroundOperation(ISynchronizeInvoke invoker, MethodInvoker onSuccess, MethodInvoker onFailure, RemotingService service)
      {
        this.invoker = invoker;
        this.onSuccess = onSuccess;
        this.onFailure = onFailure;
        this.service = service;
      }

      /// <summary>
      /// The catch here covers only creating or starting the thread. Errors from the service call
      /// itself are handled in DoStop.
      /// </summary>
      public void Stop()
      {
        try
        {
          Thread thread = new Thread(new ThreadStart(DoStop));
          thread.Start();
        }
        catch (Exception exception)
        {
          RemotingLog.Error(DSRemotingForm.ERROR_STOP(), exception);
        }
      }

      public void Start()
      {
        try
        {
          Thread thread = new Thread(new ThreadStart(DoStart));
          thread.Start();
        }
        catch (Exception exception)
        {
          RemotingLog.Error(DSRemotingForm.ERROR_START(), exception);
        }
      }

      private void DoStop()
      {
        try
        {
          // Runs on the worker thread. The callbacks go through invoker because they change
          // controls.
          if (service.Stop())
          {
            invoker.Invoke(onSuccess, null);
          }
          else if (onFailure != null)
          {
            RemotingLog.Error("Could not stop listener.");
            invoker.Invoke(onFailure, null);
          }
        }
        catch (Exception exception)
        {
          RemotingLog.Error("Could not stop listener.", exception);
          if (onFailure != null)
          {
            try
            {
              // An exception from marshalling the failure callback is swallowed, so the worker
              // thread ends without an unhandled exception.
              invoker.Invoke(onFailure, null);
            }
            catch
            {
            }
          }
        }
      }

      private void DoStart()
      {
        try
        {
          // Mirrors DoStop, with start-specific error text.
          if (service.Start())
          {
            invoker.Invoke(onSuccess, null);
          }
          else if (onFailure != null)
          {
            RemotingLog.Error(DSRemotingForm.ERROR_START());
            invoker.Invoke(onFailure, null);
          }
        }
        catch (Exception exception)
        {
          RemotingLog.Error(DSRemotingForm.ERROR_START(), exception);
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

    /// <summary>
    /// Formats status and error text with the service name and holds key names, status words and
    /// user messages as public static strings.
    /// </summary>
    public sealed class DSRemotingForm
    {
      public static string GetStatusText(string status)
      {
        return string.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
      }

      public static string ERROR_START()
      {
        return string.Format("Could not start {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
      }

      public static string ERROR_STOP()
      {
        return string.Format("Could not stop {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
      }

      /// <summary>
      /// These are static fields, not constants, so they can be reassigned at run time. The STRING_
      /// values are what SetStatus shows in the status bar and tray tooltip.
      /// </summary>
      public static string KEY_RUN_AS_SERVICE = "RunAsService";
      public static string KEY_MAX_CONNECTIONS = "MaxConnections";
      public static string KEY_USE_PLAIN = "UsePlain";
      public static string KEY_PLAIN_PORT = "PlainPort";
      public static string KEY_USE_SSL = "UseSSL";
      public static string KEY_SSL_PORT = "SSLPort";
      public static string KEY_SSL_CERT_STORE = "SSLCertstore";
      public static string KEY_SSL_CERT_SUBJECT = "SSLCertSubject";
      public static string KEY_SSL_CERT_PASSWORD = "SSLCertPassword";
      public static string KEY_AUTH_TYPE = "AuthType";
      public static string KEY_LOG_MODE = "LogMode";
      public static string KEY_ALLOW_LOG_FILE = "AllowLogFile";
      public static string KEY_LOG_FILE = "LogFile";
      public static string KEY_ROTATE_LOG = "RotateLog";
      public static string KEY_ROTATE_LOG_DAYS = "RotateLogDays";
      public static string KEY_DELETE_LOG = "DeleteLog";
      public static string KEY_DELETE_LOG_DAYS = "DeleteLogDays";
      public static string KEY_REQUEST_CLIENT_CERT = "RequestClientCert";
      public static string STRING_STARTING = "Starting";
      public static string STRING_RESTARTING = "Restarting";
      public static string STRING_STOPPING = "Stopping";
      public static string STRING_RUNNING = "Running";
      public static string STRING_STOPPED = "Stopped";
      public static string MESSAGE_SERVER_STARTED = "Web server started.";
      public static string MESSAGE_SERVER_STOPPED = "Web server stopped.";
      public static string MESSAGE_SERVICE_STARTED = "Win32 Service started.";
      public static string MESSAGE_CONFIRM_CLEARLOGS = "Are you sure you want to clear logs?";
      public static string MESSAGE_OPTIONS_MISSING_LISTENER = "Please enable the Plain Text port or SSL port.";
      public static string MESSAGE_SAVE_SETTINGS_ERROR = "Exception while saving settings.";
      public static string MESSAGE_LOAD_SETTINGS_ERROR = "Exception while loading settings.";
    }

    /// <summary>
    /// Raises ValueTextChanged on every change of the inner text box, including typing that has not
    /// yet been committed to Value.
    /// </summary>
    private sealed class NumericTextUpDown : NumericUpDown
    {
      public event EventHandler ValueTextChanged;

      protected override void OnTextBoxTextChanged(object source, EventArgs e)
      {
        if (ValueTextChanged != null)
        {
          // Subscribers run before the base class handles the text change.
          ValueTextChanged(source, e);
        }

        base.OnTextBoxTextChanged(source, e);
      }
    }
    #endregion

    #region Instance Variablges

    private ToolStrip toolStrip;
    private ToolStripButton toolbtStart;
    private ToolStripButton toolbtRestart;
    private ToolStripButton toolbtStop;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripButton toolbtSave;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton toolbtExit;
    private ToolStripButton toolbtHelp;
    private StatusStrip statusStrip;
    private ToolStripStatusLabel labelStatus;
    private TabControl tabControl;
    private TabPage tabService;
    private TabPage tabOther;
    private GroupBox boxService1;
    private CheckBox checkRunAsService;
    private GroupBox boxService2;
    private RichTextBox rtfStatus;
    private GroupBox boxOther1;
    private TextBox textBoxLogFile;
    private CheckBox checkLogEnabled;
    private Label labelLogFile;
    private Label labelLogLevel;
    private Button buttonBrowseLogFile;
    private ContextMenu contextMenuNotify;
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
    private Label labelDeleteLogDays;
    private NumericTextUpDown numericDeleteLogDays;
    private CheckBox checkDeleteLog;
    private Label labelRotateLogDays;
    private NumericTextUpDown numericRotateLogDays;
    private CheckBox checkRotateLog;
    private System.Windows.Forms.Timer timerTrace;
    private ComboBox comboBoxLevel;
    private ContextMenuStrip contextMenuStatus;
    private ToolStripMenuItem menuCopyStatus;
    private ToolStripMenuItem menuClearStatus;
    private TabPage tabRemoting;
    private RemotingAccessControl remotingAccess;
    private RemotingPortsControl remotingPorts;
    private RemotingOptionsControl remotingOptions;

    /// <summary>
    /// Created on first access through Resources. Direct reads depend on that having happened.
    /// </summary>
    private static ResourceManager _resources;

    /// <summary>
    /// Static, so one lock is shared by every form instance.
    /// </summary>
    private static object lockObject = new object();

    /// <summary>
    /// Owns the components constructed with it in InitializeComponent and is disposed in Dispose.
    /// </summary>
    private IContainer components = null;

    /// <summary>
    /// The current listener. It is replaced only in CreateService, which detaches the old
    /// instance's handlers first.
    /// </summary>
    private RemotingService service;

    /// <summary>
    /// Chooses the stop-then-start path in RestartService and the restart after Save. Start sets
    /// it, and Stop or a non-restart OnStopped clears it.
    /// </summary>
    private bool autoStart = true;

    /// <summary>
    /// Reused 1000-line buffer for trimming the status box in timer_Tick. Its length must equal the
    /// cap used there.
    /// </summary>
    private string[] values = new string[1000];
    private string[] args = new string[0];

    /// <summary>
    /// True once a start completes, or when IsInstalled reports true on load. It gates StartService
    /// and StopService.
    /// </summary>
    private bool installed = false;
    /// <summary>
    /// True while a start, stop or restart is pending. ConfigMenu disables the start, restart and
    /// stop controls while it is set.
    /// </summary>
    private bool runService = false;

    /// <summary>
    /// Set by TransferUI. It enables Save and makes StartService save before starting.
    /// </summary>
    private bool modified = false;
    /// <summary>
    /// When true, TransferUI ignores control changes.
    /// </summary>
    private bool fired = false;

    #endregion
  }
}
