/*
 * Runs a tray-resident window that starts, stops and restarts a remoting server in the background
 * and shows its trace log. A LogTraceListener is installed on load, and a timer polls it into a
 * status box capped at 1000 lines. Start, stop and restart requests first set a busy state.
 * ServerRunner then makes the server call on a new thread and marshals a success or failure
 * callback back to the UI thread, where the shared flags started, busy and init are updated and
 * the buttons recomputed. Editing log options marks settings as changed and enables Save, which
 * backs up and then restarts or recreates the server; closing the window only hides it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using System.ServiceProcess;

using EvdeFen.ODBC.Remoting;

namespace App.Identity
{
 
  /// <summary>
  /// The form starts minimized and without a taskbar button, so the tray menu and toolbar drive it;
  /// the nested ServerRunner, StatusMessages and NotifyingNumericUpDown classes support it.
  /// </summary>
  internal class RemotingForm : System.Windows.Forms.Form
  {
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
    private System.Windows.Forms.TabPage tabService;
    private System.Windows.Forms.TabPage tabOther;
    private System.Windows.Forms.GroupBox boxService1;
    private System.Windows.Forms.CheckBox cbRunAsService;
    private System.Windows.Forms.GroupBox boxService2;
    private System.Windows.Forms.RichTextBox tbStatus;
    private System.Windows.Forms.GroupBox boxOther1;
    private System.Windows.Forms.TextBox txtLogFile;
    private System.Windows.Forms.CheckBox cbLogToFile;
    private System.Windows.Forms.Label fileLabel;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.Button btBrowerLogFile;
    private System.Windows.Forms.ContextMenu cmMenu;
    private System.Windows.Forms.MenuItem menubtStartApplication;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menubtStartService;
    private System.Windows.Forms.MenuItem menubtRestartService;
    private System.Windows.Forms.MenuItem menubtStopService;
    private System.Windows.Forms.MenuItem menuItem5;
    private System.Windows.Forms.MenuItem menubtServiceSettings;
    private System.Windows.Forms.MenuItem menubtHelp;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem menubtExit;
    private System.Windows.Forms.NotifyIcon notifyIconApplication;
    private System.Windows.Forms.Label lbDeleteLog;
    /// <summary>
    /// Custom up-down control, so that typing in it, not only committed values, counts as a
    /// settings change through AddTextChangedHandler.
    /// </summary>
    private RemotingForm.NotifyingNumericUpDown txtDeleteLog;
    private System.Windows.Forms.CheckBox cbDeleteLog;
    private System.Windows.Forms.Label lbRotateLogDays;
    private RemotingForm.NotifyingNumericUpDown txtRotateLog;
    private System.Windows.Forms.CheckBox cbRotateLog;
    private System.Windows.Forms.Timer timerListenToLogStreamming;
    private System.Windows.Forms.ComboBox cmbLogMode;
    /// <summary>
    /// The current server, replaced only in CreateServer, which moves the Started and Stopped
    /// handlers to the new instance.
    /// </summary>
    private ServerBase componentRemoting;
    private System.Windows.Forms.ContextMenuStrip cmTextBox;
    private System.Windows.Forms.ToolStripMenuItem menuCopyStatus;
    private System.Windows.Forms.ToolStripMenuItem menuClearStatus;
    private System.Windows.Forms.TabPage tabRemoting;
    private ConnectionPanel remotingManager1;
    private ServiceControlPanel remotingSettings1;
    private ServerSettingsPanel remotingConfig1;
    /// <summary>
    /// Shared across instances and filled lazily by GetResourceStore; InitializeComponent and
    /// LoadFormData also read this field directly, which works only because an earlier
    /// GetResourceStore call in InitializeComponent has assigned it.
    /// </summary>
    private static System.Resources.ResourceManager resources;

    /// <summary>
    /// Form Construct.
    /// </summary>
    public RemotingForm() 
      : this(null)
    {
    }

    private IContainer components = null;
    
    /// <summary>
    /// True after a start request and false after a stop; Save and RestartServer use it to choose
    /// between restarting the server and only recreating it.
    /// </summary>
    private bool init = true;
    /// <summary>
    /// Reusable buffer of exactly 1000 lines that the timer tick uses when trimming the status box.
    /// </summary>
    private String[] oKeepMessages = new String[ 1000 ];
    /// <summary>
    /// Passed unchanged to the server constructor in CreateServer; the constructor overwrites this
    /// empty default, with null when the parameterless constructor was used.
    /// </summary>
    private String[] oArguments = new String[0];
    /// <summary>
    /// started, busy and settingChanged together decide which buttons and menu items
    /// CheckComponentAsService enables.
    /// </summary>
    private bool started = false;
    private bool busy = false;
    private bool settingChanged = false;
    /// <summary>
    /// While true, txtChange ignores edits, so they neither enable Save nor set settingChanged.
    /// </summary>
    private bool restart = false;
    
    /** @param args command line arguments*/
    public RemotingForm(String[] args) : base()
    {
      // The controls must exist before LoadFormData fills them and wires their events.
      InitializeComponent();
      oArguments = args;
      // Each step is guarded on its own, so a failure in loading form data still lets settings
      // load, and both failures go to the log instead of ending construction.
      try
      {
        LoadFormData();
      }
      catch( Exception err )
      {
        WriteErrorMessage( "Initialize", ErrorFormatter.GetExceptionString( err ) );
      }
      try
      {
        loadSettings();
      }
      catch( Exception err )
      {
        WriteErrorMessage( "LoadSettings", ErrorFormatter.GetExceptionString( err ) );
      }
    }

    protected override void OnLoad(EventArgs ev)
    {
     
      try
      {
        // The listener is installed before the server exists, so trace output from creating and
        // starting the server reaches the status box.
        CreateTraceListener();
        CreateServer();

        // CheckRunAsService returns true, so loading always goes on to start or adopt the server.
        bool start = CheckRunAsService();
        if(!start)
          return;

        // Only a ServiceServer reports an already running instance here; for any other server,
        // started stays false and a start is attempted.
        if(componentRemoting is ServiceServer)
          started = componentRemoting.IsStarted;
        
        // When not running, the start goes through ServerRunner with Do_StartService as the
        // success callback; when already running, Do_StartService is called directly to show the
        // running state.
        if(!started)
          StartServer(true,false);
        else
          Do_StartService();  

      }
      catch( Exception err )
      {
        WriteErrorMessage("Service", ErrorFormatter.GetExceptionString( err ) );
      }
      
      // Called last, so Load subscribers run after the server has been set up or its start has
      // been queued.
      base.OnLoad (ev);
    }

    /// <summary>
    /// Resources of the form.
    /// </summary>
    internal static System.Resources.ResourceManager GetResourceStore()
    {
      // The first caller builds the manager for the "RemotingForm" resource set in this assembly;
      // every later call returns that same instance.
      if (resources == null)
      {
        resources = new System.Resources.ResourceManager("RemotingForm", typeof(RemotingForm).Assembly);
      }
      return resources;
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.btStart = new System.Windows.Forms.ToolStripButton();
      this.btRestart = new System.Windows.Forms.ToolStripButton();
      this.btStop = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.btSave = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btExit = new System.Windows.Forms.ToolStripButton();
      this.btHelp = new System.Windows.Forms.ToolStripButton();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.lbStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabService = new System.Windows.Forms.TabPage();
      this.boxService2 = new System.Windows.Forms.GroupBox();
      this.tbStatus = new System.Windows.Forms.RichTextBox();
      this.cmTextBox = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
      this.menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
      this.boxService1 = new System.Windows.Forms.GroupBox();
      this.cbRunAsService = new System.Windows.Forms.CheckBox();
      this.tabOther = new System.Windows.Forms.TabPage();
      this.boxOther1 = new System.Windows.Forms.GroupBox();
      this.lbDeleteLog = new System.Windows.Forms.Label();
      this.txtDeleteLog = new RemotingForm.NotifyingNumericUpDown();
      this.cbDeleteLog = new System.Windows.Forms.CheckBox();
      this.lbRotateLogDays = new System.Windows.Forms.Label();
      this.txtRotateLog = new RemotingForm.NotifyingNumericUpDown();
      this.cbRotateLog = new System.Windows.Forms.CheckBox();
      this.txtLogFile = new System.Windows.Forms.TextBox();
      this.cbLogToFile = new System.Windows.Forms.CheckBox();
      this.fileLabel = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.btBrowerLogFile = new System.Windows.Forms.Button();
      this.cmbLogMode = new System.Windows.Forms.ComboBox();
      this.cmMenu = new System.Windows.Forms.ContextMenu();
      this.menubtStartApplication = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menubtStartService = new System.Windows.Forms.MenuItem();
      this.menubtRestartService = new System.Windows.Forms.MenuItem();
      this.menubtStopService = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.menubtServiceSettings = new System.Windows.Forms.MenuItem();
      this.menubtHelp = new System.Windows.Forms.MenuItem();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      this.menubtExit = new System.Windows.Forms.MenuItem();
      this.notifyIconApplication = new System.Windows.Forms.NotifyIcon(this.components);
      this.timerListenToLogStreamming = new System.Windows.Forms.Timer(this.components);
      this.tabRemoting = new System.Windows.Forms.TabPage();
      this.remotingSettings1 = new ServiceControlPanel();
      this.remotingManager1 = new ConnectionPanel();
      this.remotingConfig1 = new ServerSettingsPanel();
      this.toolStrip1.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabService.SuspendLayout();
      this.boxService2.SuspendLayout();
      this.cmTextBox.SuspendLayout();
      this.boxService1.SuspendLayout();
      this.tabOther.SuspendLayout();
      this.boxOther1.SuspendLayout();
      this.txtDeleteLog.BeginInit();
      this.txtRotateLog.BeginInit();
      this.tabRemoting.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btStart,
            this.btRestart,
            this.btStop,
            this.toolStripSeparator3,
            this.btSave,
            this.toolStripSeparator1,
            this.btExit,
            this.btHelp});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(629, 25);
      this.toolStrip1.TabIndex = 39;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // btStart
      // 
      this.btStart.Image = ((System.Drawing.Image)(GetResourceStore().GetObject("btStart_Image")));
      this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btStart.Name = "btStart";
      this.btStart.Size = new System.Drawing.Size(51, 22);
      this.btStart.Tag = "Start";
      this.btStart.Text = GetResourceStore().GetString("btStart_Text");
      // 
      // btRestart
      // 
      this.btRestart.Enabled = false;
      this.btRestart.Image = ((System.Drawing.Image)(GetResourceStore().GetObject("btRestart_Image")));
      this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btRestart.Name = "btRestart";
      this.btRestart.Size = new System.Drawing.Size(63, 22);
      this.btRestart.Tag = "Restart";
      this.btRestart.Text = GetResourceStore().GetString("btRestart_Text");
      // 
      // btStop
      // 
      this.btStop.Enabled = false;
      this.btStop.Image = ((System.Drawing.Image)(GetResourceStore().GetObject("btStop_Image")));
      this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btStop.Name = "btStop";
      this.btStop.Size = new System.Drawing.Size(51, 22);
      this.btStop.Tag = "Stop";
      this.btStop.Text = GetResourceStore().GetString("btStop_Text");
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
      this.btSave.Text = GetResourceStore().GetString("btSave_Text");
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
      this.btExit.Text = GetResourceStore().GetString("btExit_Text");
      // 
      // btHelp
      // 
      this.btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.btHelp.Image = ((System.Drawing.Image)(resources.GetObject("btHelp_Image")));
      this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(52, 22);
      this.btHelp.Tag = "Help";
      this.btHelp.Text = GetResourceStore().GetString("btHelp_Text");
      // 
      // statusStrip1
      // 
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbStatusLabel});
      this.statusStrip1.Location = new System.Drawing.Point(0, 434);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(629, 22);
      this.statusStrip1.TabIndex = 41;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // lbStatusLabel
      // 
      this.lbStatusLabel.Name = "lbStatusLabel";
      this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
      this.lbStatusLabel.Text = GetResourceStore().GetString("lbStatusLabel_Text");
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
      this.tabService.Text = GetResourceStore().GetString("tabService_Text");
      this.tabService.UseVisualStyleBackColor = true;
      // 
      // boxService2
      // 
      this.boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.boxService2.Controls.Add(this.tbStatus);
      this.boxService2.Location = new System.Drawing.Point(8, 64);
      this.boxService2.Name = "boxService2";
      this.boxService2.Size = new System.Drawing.Size(605, 313);
      this.boxService2.TabIndex = 1;
      this.boxService2.TabStop = false;
      this.boxService2.Text = GetResourceStore().GetString("boxService2_Text");
      // 
      // tbStatus
      // 
      this.tbStatus.BackColor = System.Drawing.SystemColors.Window;
      this.tbStatus.ContextMenuStrip = this.cmTextBox;
      this.tbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbStatus.Location = new System.Drawing.Point(3, 16);
      this.tbStatus.Name = "tbStatus";
      this.tbStatus.ReadOnly = true;
      this.tbStatus.Size = new System.Drawing.Size(599, 294);
      this.tbStatus.TabIndex = 0;
      this.tbStatus.TabStop = false;
      this.tbStatus.Text = "";
      // 
      // cmTextBox
      // 
      this.cmTextBox.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyStatus,
            this.menuClearStatus});
      this.cmTextBox.Name = "cmTextBox";
      this.cmTextBox.Size = new System.Drawing.Size(103, 48);
      // 
      // menuCopyStatus
      // 
      this.menuCopyStatus.Name = "menuCopyStatus";
      this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
      this.menuCopyStatus.Text = GetResourceStore().GetString("menuCopyStatus_Text");
      // 
      // menuClearStatus
      // 
      this.menuClearStatus.Name = "menuClearStatus";
      this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
      this.menuClearStatus.Text = GetResourceStore().GetString("menuClearStatus_Text");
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
      this.boxService1.Text = GetResourceStore().GetString("boxService1_Text");
      // 
      // cbRunAsService
      // 
      this.cbRunAsService.AutoSize = true;
      this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
      this.cbRunAsService.Name = "cbRunAsService";
      this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
      this.cbRunAsService.TabIndex = 0;
      this.cbRunAsService.Text = GetResourceStore().GetString("cbRunAsService_Text");
      this.cbRunAsService.UseVisualStyleBackColor = true;
      // 
      // tabOther
      // 
      this.tabOther.Controls.Add(this.boxOther1);
      this.tabOther.Location = new System.Drawing.Point(4, 22);
      this.tabOther.Name = "tabOther";
      this.tabOther.Size = new System.Drawing.Size(621, 383);
      this.tabOther.TabIndex = 3;
      this.tabOther.Text = GetResourceStore().GetString("tabOther_Text");
      this.tabOther.UseVisualStyleBackColor = true;
      // 
      // boxOther1
      // 
      this.boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.boxOther1.Controls.Add(this.lbDeleteLog);
      this.boxOther1.Controls.Add(this.txtDeleteLog);
      this.boxOther1.Controls.Add(this.cbDeleteLog);
      this.boxOther1.Controls.Add(this.lbRotateLogDays);
      this.boxOther1.Controls.Add(this.txtRotateLog);
      this.boxOther1.Controls.Add(this.cbRotateLog);
      this.boxOther1.Controls.Add(this.txtLogFile);
      this.boxOther1.Controls.Add(this.cbLogToFile);
      this.boxOther1.Controls.Add(this.fileLabel);
      this.boxOther1.Controls.Add(this.label12);
      this.boxOther1.Controls.Add(this.btBrowerLogFile);
      this.boxOther1.Controls.Add(this.cmbLogMode);
      this.boxOther1.Location = new System.Drawing.Point(8, 8);
      this.boxOther1.Name = "boxOther1";
      this.boxOther1.Size = new System.Drawing.Size(605, 166);
      this.boxOther1.TabIndex = 1;
      this.boxOther1.TabStop = false;
      this.boxOther1.Text = GetResourceStore().GetString("boxOther1_Text");
      // 
      // lbDeleteLog
      // 
      this.lbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lbDeleteLog.AutoSize = true;
      this.lbDeleteLog.Location = new System.Drawing.Point(295, 136);
      this.lbDeleteLog.Name = "lbDeleteLog";
      this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
      this.lbDeleteLog.TabIndex = 11;
      this.lbDeleteLog.Text = GetResourceStore().GetString("lbDeleteLog_Text");
      // 
      // txtDeleteLog
      // 
      this.txtDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txtDeleteLog.Location = new System.Drawing.Point(235, 134);
      this.txtDeleteLog.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.txtDeleteLog.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
      this.txtDeleteLog.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.txtDeleteLog.Name = "txtDeleteLog";
      this.txtDeleteLog.Size = new System.Drawing.Size(57, 20);
      this.txtDeleteLog.TabIndex = 10;
      this.txtDeleteLog.Value = new decimal(new int[] {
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
      this.cbDeleteLog.Text = GetResourceStore().GetString("cbDeleteLog_Text");
      this.cbDeleteLog.UseVisualStyleBackColor = true;
      // 
      // lbRotateLogDays
      // 
      this.lbRotateLogDays.AutoSize = true;
      this.lbRotateLogDays.Location = new System.Drawing.Point(194, 110);
      this.lbRotateLogDays.Name = "lbRotateLogDays";
      this.lbRotateLogDays.Size = new System.Drawing.Size(29, 13);
      this.lbRotateLogDays.TabIndex = 8;
      this.lbRotateLogDays.Text = "days";
      // 
      // txtRotateLog
      // 
      this.txtRotateLog.Location = new System.Drawing.Point(135, 108);
      this.txtRotateLog.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.txtRotateLog.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
      this.txtRotateLog.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.txtRotateLog.Name = "txtRotateLog";
      this.txtRotateLog.Size = new System.Drawing.Size(56, 20);
      this.txtRotateLog.TabIndex = 7;
      this.txtRotateLog.Value = new decimal(new int[] {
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
      this.cbRotateLog.Text = GetResourceStore().GetString("cbRotateLog_Text");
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
      this.cbLogToFile.Text = GetResourceStore().GetString("cbLogToFile_Text");
      this.cbLogToFile.UseVisualStyleBackColor = true;
      // 
      // fileLabel
      // 
      this.fileLabel.AutoSize = true;
      this.fileLabel.Location = new System.Drawing.Point(41, 82);
      this.fileLabel.Name = "fileLabel";
      this.fileLabel.Size = new System.Drawing.Size(26, 13);
      this.fileLabel.TabIndex = 3;
      this.fileLabel.Text = GetResourceStore().GetString("fileLabel_Text");
      // 
      // label12
      // 
      this.label12.AutoSize = true;
      this.label12.Location = new System.Drawing.Point(9, 22);
      this.label12.Name = "label12";
      this.label12.Size = new System.Drawing.Size(58, 13);
      this.label12.TabIndex = 0;
      this.label12.Text = GetResourceStore().GetString("label12_Text");
      // 
      // btBrowerLogFile
      // 
      this.btBrowerLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btBrowerLogFile.Location = new System.Drawing.Point(571, 77);
      this.btBrowerLogFile.Name = "btBrowerLogFile";
      this.btBrowerLogFile.Size = new System.Drawing.Size(28, 22);
      this.btBrowerLogFile.TabIndex = 5;
      this.btBrowerLogFile.Text = GetResourceStore().GetString("btBrowerLogFile_Text");
      this.btBrowerLogFile.UseVisualStyleBackColor = true;
      // 
      // cmbLogMode
      // 
      this.cmbLogMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbLogMode.FormattingEnabled = true;
      this.cmbLogMode.Location = new System.Drawing.Point(73, 19);
      this.cmbLogMode.Name = "cmbLogMode";
      this.cmbLogMode.Size = new System.Drawing.Size(153, 21);
      this.cmbLogMode.TabIndex = 1;
      // 
      // cmMenu
      // 
      this.cmMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menubtStartApplication,
            this.menuItem1,
            this.menubtStartService,
            this.menubtRestartService,
            this.menubtStopService,
            this.menuItem5,
            this.menubtServiceSettings,
            this.menubtHelp,
            this.menuItem3,
            this.menubtExit});
      // 
      // menubtStartApplication
      // 
      this.menubtStartApplication.DefaultItem = true;
      this.menubtStartApplication.Index = 0;
      this.menubtStartApplication.Text = GetResourceStore().GetString("menubtStartApplication_Text");
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 1;
      this.menuItem1.Text = "-";
      // 
      // menubtStartService
      // 
      this.menubtStartService.Index = 2;
      this.menubtStartService.Text = GetResourceStore().GetString("menubtStartServer_Text");
      // 
      // menubtRestartService
      // 
      this.menubtRestartService.Enabled = false;
      this.menubtRestartService.Index = 3;
      this.menubtRestartService.Text = GetResourceStore().GetString("menubtRestartServer_Text");
      // 
      // menubtStopService
      // 
      this.menubtStopService.Enabled = false;
      this.menubtStopService.Index = 4;
      this.menubtStopService.Text = GetResourceStore().GetString("menubtStopServer_Text");
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 5;
      this.menuItem5.Text = GetResourceStore().GetString("menuItem5_Text");
      // 
      // menubtServiceSettings
      // 
      this.menubtServiceSettings.Index = 6;
      this.menubtServiceSettings.Text = GetResourceStore().GetString("menubtServerOptions_Text");
      // 
      // menubtHelp
      // 
      this.menubtHelp.Index = 7;
      this.menubtHelp.Text = GetResourceStore().GetString("menubtHelp_Text");
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 8;
      this.menuItem3.Text = "-";
      // 
      // menubtExit
      // 
      this.menubtExit.Index = 9;
      this.menubtExit.Text = GetResourceStore().GetString("menubtExit_Text");
      // 
      // notifyIconApplication
      // 
      this.notifyIconApplication.ContextMenu = this.cmMenu;
      this.notifyIconApplication.Text = GetResourceStore().GetString("notifyIconApplication_Text");
      this.notifyIconApplication.Visible = true;
      this.notifyIconApplication.DoubleClick += new System.EventHandler(this.notifyIconApplication_DoubleClick);
      this.notifyIconApplication.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconApplication_MouseUp);
      // 
      // timerListenToLogStreamming
      // 
      this.timerListenToLogStreamming.Enabled = true;
      // 
      // tabRemoting
      // 
      this.tabRemoting.Controls.Add(this.remotingConfig1);
      this.tabRemoting.Controls.Add(this.remotingSettings1);
      this.tabRemoting.Controls.Add(this.remotingManager1);
      this.tabRemoting.Location = new System.Drawing.Point(4, 22);
      this.tabRemoting.Name = "tabRemoting";
      this.tabRemoting.Padding = new System.Windows.Forms.Padding(3);
      this.tabRemoting.Size = new System.Drawing.Size(621, 383);
      this.tabRemoting.TabIndex = 4;
      this.tabRemoting.Text = GetResourceStore().GetString("tabRemoting_Text");
      this.tabRemoting.UseVisualStyleBackColor = true;
      // 
      // remotingManager1
      // 
      this.remotingManager1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.remotingManager1.Location = new System.Drawing.Point(8, 115);
      this.remotingManager1.Name = "remotingManager1";
      this.remotingManager1.Size = new System.Drawing.Size(606, 263);
      this.remotingManager1.TabIndex = 0;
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
      // remotingConfig1
      // 
      this.remotingConfig1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.remotingConfig1.Location = new System.Drawing.Point(8, 5);
      this.remotingConfig1.Margin = new System.Windows.Forms.Padding(0);
      this.remotingConfig1.Name = "remotingConfig1";
      this.remotingConfig1.Size = new System.Drawing.Size(606, 107);
      this.remotingConfig1.TabIndex = 2;
      // 
      // RemotingForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(629, 456);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.statusStrip1);
      this.Controls.Add(this.toolStrip1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "RemotingForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
      this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.tabControl.ResumeLayout(false);
      this.tabService.ResumeLayout(false);
      this.boxService2.ResumeLayout(false);
      this.cmTextBox.ResumeLayout(false);
      this.boxService1.ResumeLayout(false);
      this.boxService1.PerformLayout();
      this.tabOther.ResumeLayout(false);
      this.boxOther1.ResumeLayout(false);
      this.boxOther1.PerformLayout();
      this.txtDeleteLog.EndInit();
      this.txtRotateLog.EndInit();
      this.tabRemoting.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Fill the form with its initial data.
    /// </summary>
    private void LoadFormData()
    {
      // Reads the static resources field directly; it is non-null here because InitializeComponent
      // has already called GetResourceStore.
      notifyIconApplication.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
      // Enum.GetNames returns the names ordered by value, and TraceLevel runs from 0 (Off) to 4
      // (Verbose), so the selected index equals the level's numeric value.
      cmbLogMode.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));
      // Handlers are attached only after InitializeComponent has set the initial values, so those
      // designer assignments do not count as user changes.
      InitListener();
    }

    private void InitListener()
    {
      timerListenToLogStreamming.Tick += new System.EventHandler(timerListenToLogStreamming_Tick);
      // The tray menu items and the matching toolbar buttons share handlers, so start, restart,
      // stop, help and exit behave the same from either place.
      menubtStartService.Click += new System.EventHandler(this.getToolEvent);
      menubtRestartService.Click += new System.EventHandler(this.getRestartTool);
      menubtStopService.Click += new System.EventHandler(this.getStopTool);
      menubtServiceSettings.Click += new System.EventHandler(menubtServiceSettings_Click);
      menubtExit.Click += new System.EventHandler(menubtExit_Click);
      menubtHelp.Click += new System.EventHandler(menubtHelp_Click);
      menubtStartApplication.Click += new System.EventHandler(menubtStartApplication_Click);
      
      btStart.Click += new System.EventHandler(this.getToolEvent);
      btRestart.Click += new System.EventHandler(this.getRestartTool);
      btStop.Click += new System.EventHandler(this.getStopTool);
      btSave.Click += new System.EventHandler(this.btSave_Click);
      btExit.Click += new System.EventHandler(menubtExit_Click);
      btHelp.Click += new System.EventHandler(menubtHelp_Click);
      cbRunAsService.CheckedChanged += new System.EventHandler(cbRunAsService_CheckedChanged);
      menuCopyStatus.Click += new EventHandler(menuCopyStatus_Click);
      menuClearStatus.Click += new EventHandler(menuClearStatus_Click);
      cmbLogMode.SelectedIndexChanged += new System.EventHandler(cmbLogMode_SelectedIndexChanged);
      cbLogToFile.CheckedChanged += new EventHandler(cbLogToFile_CheckedChanged);
      txtLogFile.TextChanged += new EventHandler(txtLogFile_TextChanged);
      btBrowerLogFile.Click += new EventHandler(btBrowerLogFile_Click);
      cbRotateLog.CheckedChanged += new EventHandler(cbRotateLog_CheckedChanged);
      // These handlers are raised from OnTextBoxTextChanged on each edit of the inner text box,
      // before the value is committed.
      txtRotateLog.AddTextChangedHandler(new EventHandler(txtRotateLog_TextChanged));
      cbDeleteLog.CheckedChanged += new EventHandler(cbDeleteLog_CheckedChanged);
      txtDeleteLog.AddTextChangedHandler(new EventHandler(txtDeleteLog_TextChanged));
    }

    protected override void Dispose(bool disposing)
    {
      // Disposing the container releases the tray icon, the status context menu and the log timer,
      // all created with this.components.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Create Listener.
    /// </summary>
    private static void CreateTraceListener()
    {
      // Each call removes one earlier LogTraceListener before adding a new one, so starting from
      // none the trace collection holds exactly one.
      ClearDebugTraceListener();
      LogTraceListener listener = new LogTraceListener();
      System.Diagnostics.Trace.Listeners.Add( listener );
    }

    /// <summary>
    /// This is remove the listener when this object will close.
    /// </summary>
    private static void ClearDebugTraceListener()
    {
      // An index loop is used because RemoveAt shifts later entries; the break ends the scan after
      // the first LogTraceListener, which is closed before it is removed.
      int i = 0;
      while ( i < System.Diagnostics.Trace.Listeners.Count )
      {
        if ( System.Diagnostics.Trace.Listeners[ i ] is LogTraceListener )
        {
          System.Diagnostics.Trace.Listeners[ i ].Close();
          System.Diagnostics.Trace.Listeners.RemoveAt( i );
          break;
        }
        i++;
      }
    }
    
    private void timerListenToLogStreamming_Tick(object sender, System.EventArgs e)
    {
      // Drains the messages the listener buffered since the last tick; the timer runs on the UI
      // thread, so the text box is updated directly.
      IList<string> oMessages = LogTraceListener.GetMessages();
      foreach ( string message in oMessages )
      {
        this.tbStatus.AppendText( message + Environment.NewLine );
        int deleteLines = 1000 - this.tbStatus.Lines.Length;
        if ( deleteLines < 0 )
        {
          Array.Copy( this.tbStatus.Lines , -deleteLines, oKeepMessages, 0, 1000 );
          this.tbStatus.Lines = oKeepMessages;
        }
        // Selecting the last character and scrolling to the caret keeps the newest message in view
        // after each append.
        this.tbStatus.SelectionStart = this.tbStatus.TextLength - 1;
        this.tbStatus.SelectionLength = 1;
        this.tbStatus.ScrollToCaret();

      }
    }

    private void menubtStartApplication_Click(object sender, System.EventArgs e)
    {
    }

    private void getToolEvent(object sender, System.EventArgs e)
    {
      // Marks the server as started by the user, so a later Save restarts it; StartServer itself
      // does nothing if the server is already started.
      init = true;
      StartServer(false,false);
    }

    private void getRestartTool(object sender, System.EventArgs e)
    {
      RestartServer();
    }

    private void getStopTool(object sender, System.EventArgs e)
    {
      // Clearing init first means a Save made while stopped only recreates the server instead of
      // restarting it.
      init = false;
      StopServer(false);
    }

    /// <summary>
    /// Nothing more happens when BackUp returns false; otherwise init decides between RestartServer
    /// and CreateServer, and the buttons are then refreshed from the current flags.
    /// </summary>
    private void btSave_Click(object sender, System.EventArgs e)
    {
      if(BackUp())
      {
        if(init)
        {
          RestartServer();
        }
        else
        {
          CreateServer();
        }
        updateControlStatus();
      }
    }

    private void menubtExit_Click(object sender, System.EventArgs e)
    {
      // Nothing happens unless the user answers Yes.
      if(ShowMessageBox(this, GetResourceStore().GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
      {
        // A started ManagedServer is stopped first, and Do_Exit disposes the form once the stop
        // succeeds; if the stop fails, Do_StopError runs and the form stays open. Any other
        // server, or a stopped one, leads to disposal at once.
        if(componentRemoting is ManagedServer)
        {
          if(componentRemoting.IsStarted)
          {
            StopServer(true);
          }
          else
          {
            Dispose();
          }
        }
        else
        {
          Dispose();
        }
      }
    }

    private void menubtHelp_Click(object sender, System.EventArgs e)
    {
      // The resource string is handed to the shell, which opens it with its associated program.
      System.Diagnostics.Process.Start(GetResourceStore().GetString("MESSAGE_HELP"));
    }

    private void menubtServiceSettings_Click(object sender, System.EventArgs e)
    {
      // The service settings menu item only brings the hidden window back.
      ShowForm();
    }
    
    #region ----NotifyIcon----
    private void notifyIconApplication_DoubleClick(object sender, System.EventArgs e)
    {

    }

    private void notifyIconApplication_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {

      // Only when run-as-service is ticked: installed services are scanned for the remoting
      // service name, and any state other than Stopped, including pending or paused states, is
      // shown as running.
      if (cbRunAsService.Checked)
      {
        ServiceController[] services = ServiceController.GetServices();
        foreach (ServiceController sc in services)
        {
          if (sc.ServiceName.Equals(ODBCRemotingConfig.REMOTING_SERVICE_NAME) && (sc.Status != ServiceControllerStatus.Stopped))
          {
            showComponentStatus();
            break;
          }
        }
      }
    }
    #endregion
    #region ----copy---- show service status----
    private void cbRunAsService_CheckedChanged(object sender, EventArgs e)
    {
      // Toggling run-as-service counts as a settings change.
      this.txtChange();
    }

    private void menuClearStatus_Click(object sender, EventArgs e)
    {
      // Clears only the status box text, and only after a Yes confirmation.
      bool result = ShowMessageBox(this, StatusMessages.ClearLogsConfirmMessage, MessageBoxButtons.YesNo, DialogResult.Yes);
      
      if (result)
        this.tbStatus.Text = "";  
      
    }

    private void menuCopyStatus_Click(object sender, EventArgs e)
    {
      // Copies the selection if there is one, else all the text; an empty box clears the clipboard
      // instead, since Clipboard.SetText throws on an empty string.
      if (this.tbStatus.SelectedText.Length > 0)
      {
        Clipboard.SetText(this.tbStatus.SelectedText);
      }
      else if (this.tbStatus.Text.Length > 0)
      {
        Clipboard.SetText(this.tbStatus.Text);
      }
      else
      {
        Clipboard.Clear();
      }
    }
    #endregion
    #region Option Events
    /// <summary>
    /// Set approprate LogMode.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void cmbLogMode_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.txtChange();
    }
    /// <summary>
    /// Allow Logging.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void cbLogToFile_CheckedChanged(object sender, EventArgs e)
    {
      // Setting the two option boxes raises their own CheckedChanged handlers whenever the value
      // changes, and those also call txtChange and checkLogEnabled; the calls here then apply the
      // final state once more.
      cbRotateLog.Checked = cbLogToFile.Checked;
      cbDeleteLog.Checked = cbLogToFile.Checked;
      this.txtChange();
      this.checkLogEnabled();
    }

    /// <summary>
    /// SelectionChanged FileLog.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void txtLogFile_TextChanged(object sender, EventArgs e)
    {
      this.txtChange();
    }


    /// <summary>
    /// Browser a file.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void btBrowerLogFile_Click(object sender, EventArgs e)
    {
      System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
      // GetDirectoryName returns an empty string for a bare file name and null for a root, and
      // both cases fall through to the current directory.
      if (!String.IsNullOrEmpty(txtLogFile.Text))
      {
        dialog.InitialDirectory = System.IO.Path.GetDirectoryName(txtLogFile.Text);
      }
      if (String.IsNullOrEmpty(dialog.InitialDirectory))
      {
        dialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
      }
      // CreatePrompt asks before a new file is created, and CheckFileExists false allows naming a
      // file that does not exist yet, while CheckPathExists still requires an existing folder.
      dialog.CreatePrompt = true;
      dialog.CheckFileExists = false;
      dialog.CheckPathExists = true;
      dialog.DefaultExt = "*.txt";
      dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
      dialog.FilterIndex = 0;
      if (dialog.ShowDialog(this) == DialogResult.OK)
      {
        // The chosen path becomes the log file setting and counts as a change.
        this.txtLogFile.Text = dialog.FileName;
        this.txtChange();
      }

    }

    /// <summary>
    /// Allow Rotate Log.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void cbRotateLog_CheckedChanged(object sender, EventArgs e)
    {
      // The rotate and delete toggles also recompute which up-down boxes are enabled.
      this.txtChange();
      this.checkLogEnabled();
    }

    /// <summary>
    /// SelectionChanged Rotate Time.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void txtRotateLog_TextChanged(object sender, EventArgs e)
    {
      this.txtChange();
    }

    /// <summary>
    /// Allow Delete Log.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void cbDeleteLog_CheckedChanged(object sender, EventArgs e)
    {
      this.txtChange();
      this.checkLogEnabled();
    }

    /// <summary>
    /// SelectionChanged Delete Time.
    /// </summary>
    /// <param name="sender" ></param>
    /// <param name="e" ></param>
    private void txtDeleteLog_TextChanged(object sender, EventArgs e)
    {
      this.txtChange();
    }
    #endregion
    #region Window Event
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // Closing the window hides it and cancels the close, so the application keeps running in the
      // tray, unless Windows is ending the session; otherwise it ends only through Exit, which
      // disposes the form.
      FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
      if (closingArgs == null || closingArgs.CloseReason != CloseReason.WindowsShutDown)
      {
        this.Hide();
        ShowInTaskbar = false;

        e.Cancel = true;
      }
      // Base Closing subscribers are raised in both cases; when the window is only hidden, they
      // see Cancel already set.
      base.OnClosing(e);
    }

    #endregion

    #region PublicMethod
    /// <summary>
    /// Show Message.
    /// </summary>
    /// <param name="w">The window owning the popup dialog.</param>
    /// <param name="m">Message.</param>
    private static void ShowMessageBox(IWin32Window w, string m)
    {
      // Error variant with an OK button and error icon; the caption is the remoting service name.
      MessageBox.Show(w, m, ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
     
    }

    /// <summary>
    /// Show Message with Confirm Check if needs.
    /// </summary>
    /// <param name="w">The window owning the popup dialog.</param>
    /// <param name="m">Message.</param>
    private static bool ShowMessageBox(IWin32Window w, string m, MessageBoxButtons bs, DialogResult ds)
    {
      // Returns true only if the clicked button equals ds; for the Exit prompt, Yes gives true and
      // No gives false.
      return MessageBox.Show(w, m, ODBCRemotingConfig.REMOTING_SERVICE_NAME, bs, MessageBoxIcon.Information) == ds;
    }
 
    /** Show form as Application*/
    private void ShowForm()
    {
      // Reverses the hidden, minimized, no-taskbar state that the form starts in and that
      // OnClosing returns it to.
      this.Show();
      ShowInTaskbar = true;   
      WindowState = FormWindowState.Normal;
      Activate();
      BringToFront();     
      Invalidate(true); 
    }

    /// <summary>
    /// Enable the server buttons and menus.
    /// </summary>
    private void CheckComponentAsService()
    {
      // Worked states: stopped and idle enables Start only, and running and idle enables Restart
      // and Stop; while busy, all three are disabled whatever started says.
      menubtStartService.Enabled = btStart.Enabled = !this.started && !this.busy;
      menubtRestartService.Enabled = btRestart.Enabled = this.started && !this.busy;
      menubtStopService.Enabled = btStop.Enabled = this.started && !this.busy;
      btSave.Enabled = this.settingChanged;
    }

    private void CheckComponentAsApplication()
    {
      // The settings item is disabled while a start or stop is in progress.
      menubtServiceSettings.Enabled = !busy;
    }

    private void checkLogEnabled()
    {      
      txtLogFile.Enabled = cbLogToFile.Checked;
      btBrowerLogFile.Enabled = cbLogToFile.Checked;
      cbRotateLog.Enabled = cbLogToFile.Checked;
      // An up-down box is usable only when its checkbox is both enabled (log to file ticked) and
      // ticked itself; the labels follow only the checkbox's enabled state.
      txtRotateLog.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
      lbRotateLogDays.Enabled = cbRotateLog.Enabled;
      cbDeleteLog.Enabled = cbLogToFile.Checked;
      txtDeleteLog.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
      lbDeleteLog.Enabled = cbDeleteLog.Enabled;
    }
    #endregion

    #region Private Event Methods
    private void txtChange()
    {
      // Edits made while restart is true do not mark settings as changed.
      if(!this.restart)
      {
        btSave.Enabled = true;
        this.settingChanged = true;
      }
    }
    #endregion
   
    #region LowerControl

    /// <summary>
    /// Updates the status text.
    /// </summary>
    private delegate void StatusUpdater(string text);
    /// <summary>
    /// text in status.
    /// </summary>
    /// <param name="text"></param>
    private void SetTextStatus(string text)
    {
      // Callable from worker threads: Invoke runs ApplyTextStatus on the UI thread and blocks
      // until it returns.
      if (this.InvokeRequired)
      {        
        StatusUpdater d = new StatusUpdater(ApplyTextStatus);
        this.Invoke(d, new object[] { text });
      }
      else
      {         
        ApplyTextStatus(text);
      }
    }

    private void ApplyTextStatus(string text)
    {
      // The tray tooltip shows the service name with the status in parentheses, while the status
      // bar shows the bare status.
      notifyIconApplication.Text = StatusMessages.FormatTrayStatus(text);
      lbStatusLabel.Text = text;
    }

    /// <summary>
    /// Refresh the state of the controls.
    /// </summary>
    private void updateControlStatus()
    {
      // Buttons are set from the flags first, then the settings menu, then the log option
      // controls.
      this.CheckComponentAsService();
      this.CheckComponentAsApplication();
      this.checkLogEnabled();
    }

    #endregion

    #region RemotingMethods
    /// <summary>
    /// Static lock shared by all instances, so log writes from the UI thread and from worker
    /// threads are serialized.
    /// </summary>
    private static object syncRoot = new object();

    /// <summary>
    /// Write an error to the log.
    /// </summary>
    /// <param name="m"> request Message</param>
    private void WriteErrorMessage(string m, string n)
    {
      Monitor.Enter( syncRoot );
      try
      {
        // For example, a failure in LoadFormData is written as "Error: Initialize, " followed by
        // the exception text.
        Logger.WriteError(String.Format("Error: {0}, {1}", m, n));
      }
      finally
      {
        Monitor.Exit( syncRoot );
      }
    }

    /// <summary>
    /// Write a message to the log.
    /// </summary>
    /// <param name="message"> request Message</param>
    private void writeMessage(string message)
    {
      Monitor.Enter( syncRoot );
      try
      {
        Logger.WriteInfo(message);
      }
      finally
      {
        Monitor.Exit( syncRoot );
      }
    }
    #endregion
    /// <summary>
    /// Determine the necessity to activate server.
    /// </summary>
    private bool CheckRunAsService()
    {
      // Returns true, so every caller that consults it proceeds.
      bool start = true;     
      return start;
    }
 
    /// <summary>
    /// Satart the service.
    /// </summary>
    private void StartServer(bool onLoad, bool restarting)
    {

      // A start while already started is ignored; pending setting edits are backed up first.
      if (!started)
      {
        if (settingChanged)
          BackUp();

        CheckDisk();
        if (!CheckRunAsService())
        {
          return;
        }
        if (restarting)
        {
          SetRestartingStatus();
        }
        else
        {
          SetStartingStatus();
        }
        // Both success callbacks end in Do_Start, and onLoad only selects Do_StartService as the
        // path; a failure in either case leads to Do_StartError, which resets to the stopped
        // state.
        if (onLoad)
        {
          new ServerRunner(this, new System.Windows.Forms.MethodInvoker(this.Do_StartService),
            new System.Windows.Forms.MethodInvoker(this.Do_StartError),
            componentRemoting).StartAsync();
        }
        else
        {
          new ServerRunner(this, new System.Windows.Forms.MethodInvoker(this.Do_Start),
            new System.Windows.Forms.MethodInvoker(this.Do_StartError),
            componentRemoting).StartAsync();
        }
      }
    }

    /// <summary>
    /// Stop the server.
    /// </summary>
    private void StopServer(bool exit)
    {
      // A stop while not started does nothing; with exit true, a successful stop disposes the form
      // through Do_Exit.
      if (started)
      {
        SetStoppingStatus();
        if (exit)
        {
          new ServerRunner(this, new System.Windows.Forms.MethodInvoker(this.Do_Exit),
            new System.Windows.Forms.MethodInvoker(this.Do_StopError),
            componentRemoting).StopAsync();
        }
        else
        {
          new ServerRunner(this, new System.Windows.Forms.MethodInvoker(this.Do_Stop),
            new System.Windows.Forms.MethodInvoker(this.Do_StopError),
            componentRemoting).StopAsync();
        }
      }
    }

    /// <summary>
    /// Restart the server.
    /// </summary>
    private void RestartServer()
    {
      if (CheckRunAsService())
      {
        // With init true, the chain runs: stop on a worker, Do_RestartStopped,
        // OnServerStopped(true), CreateServer, then StartServer(false, true), which shows the
        // restarting status again. With init false, it is a plain start.
        if (init)
        {
          SetRestartingStatus();
          new ServerRunner(this, new System.Windows.Forms.MethodInvoker(this.Do_RestartStopped),
            new System.Windows.Forms.MethodInvoker(this.Do_StopError),
            componentRemoting).StopAsync();
        }
        else
        {
          StartServer(false, false);
        }
      }
    }

    /// <summary>
    /// Create the server and attach its events.
    /// </summary>
    private void CreateServer()
    {
      // standalone is false, so each call builds a ServiceServer. It is kept only when no server
      // exists yet, or when the current one has a different type and is not started; otherwise the
      // new object is discarded.
      bool standalone = false;
      ServerBase server = null;
      if (standalone)
      {
        server = new StandaloneServer(oArguments);
      }
      else
      {
        server = new ServiceServer(oArguments);
      }
      if (componentRemoting == null || (server.GetType() != componentRemoting.GetType() && !started))
      {
        if (componentRemoting != null)
        {
          // The handlers are removed before the old server is stopped, so its stop is not logged
          // as the web server stopping.
          componentRemoting.Started -= new EventHandler<EventArgs>(OnStartedListening);
          componentRemoting.Stopped -= new EventHandler<EventArgs>(OnStoppedLisnening);
          componentRemoting.Stop();
        }
        componentRemoting = server;
        componentRemoting.Started += new EventHandler<EventArgs>(OnStartedListening);
        componentRemoting.Stopped += new EventHandler<EventArgs>(OnStoppedLisnening);
      }
    }

    /// <summary>
    /// Load settings.
    /// </summary>
    private void loadSettings()
    {     
    }

    /// <summary>
    /// backup current setting.
    /// </summary>
    private bool BackUp()
    {
      bool success;
      // Gives false when CheckValue rejects the values. An exception in the save step is logged by
      // its message, shown in an error box, and also gives false, which makes btSave_Click do
      // nothing further.
      if(CheckValue())
      {      
        try
        {
       
          success = true;        
        }
        catch(Exception e)
        {
          WriteErrorMessage("Save Settings",e.Message == null ? "" : e.Message);
          ShowMessageBox( this, StatusMessages.SaveSettingsErrorMessage);        
          success = false;
        }
        finally
        {
        }
      }
      else
      {
        success = false;
      }
      return success;
    }

    private void CheckDisk()
    {
    }

    private bool CheckValue()
    {
      bool success = true;
      return success;
    }

    /// <summary>
    /// Handler for "Service Started".
    /// </summary>
    /// <param name="sender">sending object.</param>
    /// <param name="args">Argument.</param>
    private void OnStartedListening(Object sender, EventArgs args )
    {
      // Both this handler and the stopped handler are attached in CreateServer and write through
      // writeMessage, so they share the log lock.
      writeMessage(StatusMessages.WebServerStartedMessage);
    }

    /// <summary>
    /// Handler for "Service Stopped".
    /// </summary>
    /// <param name="sender">sending object.</param>
    /// <param name="args">Argument.</param>
    private void OnStoppedLisnening( Object sender, EventArgs args )
    {
      writeMessage(StatusMessages.WebServerStoppedMessage);
    }

    /// <summary>
    /// Server was already running or started on load.
    /// </summary>
    private void Do_StartService()
    {
      // Success callback for the load path; it has the same effect as Do_Start.
      Do_Start();
    }

    private void SetStartingStatus()
    {
      SetTextStatus( StatusMessages.StartingStatus);
      // busy disables start, restart, stop and settings until a callback clears it.
      busy = true;
      updateControlStatus();
    }

    private void SetRestartingStatus()
    {
      SetTextStatus( StatusMessages.RestartingStatus);
      busy = true;
      updateControlStatus();
    }

    private void SetStoppingStatus()
    {
      SetTextStatus( StatusMessages.StoppingStatus);
      busy = true;
      updateControlStatus();
    }

    /// <summary>
    /// Show the server as running.
    /// </summary>
    private void showComponentStatus()
    {
      // Same state change as Do_Start; used by the tray mouse-up check when the service is found
      // running.
      SetTextStatus( StatusMessages.RunningStatus);
      busy = false;
      started = true;
      updateControlStatus();
    }
   
    /// <summary>
    /// Server started.
    /// </summary>
    private void Do_Start()
    {
      SetTextStatus( StatusMessages.RunningStatus);
      busy = false;
      started = true;
      updateControlStatus();
    }

    private void Do_StartError()
    {      
      // A failed start leads to the stopped state: init is cleared and CreateServer runs.
      OnServerStopped(false);
    }

    private void Do_Stop()
    {
      OnServerStopped(false);
    }

    private void Do_Exit()
    {
      // Reached only after a successful stop requested by Exit.
      Dispose();
    }

    private void Do_RestartStopped()
    {
      OnServerStopped(true);
    }

    /// <summary>
    /// Server stopped; start it again when restarting.
    /// </summary>
    private void OnServerStopped(bool restarting)
    {
      // The flags are reset first, so StartServer's started guard lets the restart through.
      busy = false;
      started = false;
      if (restarting)
      {
        SetTextStatus( StatusMessages.RestartingStatus);
      }
      else
      {
        // A normal stop clears init, so a later Save only recreates the server.
        init = false;
        SetTextStatus( StatusMessages.StoppedStatus);
        updateControlStatus();
      }
      // Runs after every stop, so a server of another type can replace the stopped one before any
      // restart.
      CreateServer();
      if (restarting)
      {
        StartServer(false, true);
      }
    }

    private void Do_StopError()
    {
      // started is left unchanged, so when the stop fails the buttons return to the running state.
      WriteErrorMessage("Service", StatusMessages.StopFailedMessage());
      busy = false;
      updateControlStatus();
    }

    /// <summary>
    /// Starts or stops the server on a worker thread.
    /// </summary>
    private sealed class ServerRunner
    {
      private System.Windows.Forms.MethodInvoker onSuccess;
      private System.Windows.Forms.MethodInvoker onFailure;
      private ISynchronizeInvoke target;
      /// <summary>
      /// Captured at construction; a later CreateServer replacement does not change which instance
      /// this runner acts on.
      /// </summary>
      private ServerBase server;

      public ServerRunner(ISynchronizeInvoke target, System.Windows.Forms.MethodInvoker onSuccess, System.Windows.Forms.MethodInvoker onFailure, ServerBase server)
      {
        this.target = target;
        this.onSuccess = onSuccess;
        this.onFailure = onFailure;
        this.server = server;
      }

      /// <summary>
      /// Each call starts a new thread; if creating or starting it fails, the failure is logged and
      /// no callback runs, so busy stays set.
      /// </summary>
      public void StopAsync()
      {
        try
        {
          Thread thread = new Thread(new ThreadStart(Stop));
          thread.Start();
        }
        catch (Exception e)
        {
          Logger.WriteException(StatusMessages.StopFailedMessage(), e);
        }
      }

      public void StartAsync()
      {
        try
        {
          Thread thread = new Thread(new ThreadStart(Start));
          thread.Start();
        }
        catch (Exception e)
        {
          Logger.WriteException(StatusMessages.StartFailedMessage(), e);
        }
      }

      private void Stop()
      {
        try
        {
          // On success, onSuccess runs on the UI thread through target.Invoke, which blocks the
          // worker until the callback returns; a false result with no onFailure ends without a
          // callback.
          if (server.Stop())
          {
            target.Invoke(onSuccess, null);
          }
          else if (onFailure != null)
          {
            Logger.WriteError("Could not stop listener.");
            target.Invoke(onFailure, null);
          }
        }
        catch (Exception e)
        {
          Logger.WriteException("Could not stop listener.", e);
          // Exceptions from invoking the failure callback are swallowed, so the worker thread ends
          // without an unhandled exception, which would otherwise end the process.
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

      private void Start()
      {
        try
        {
          // Same pattern as Stop, with the start messages.
          if (server.Start())
          {
            target.Invoke(onSuccess, null);
          }
          else if (onFailure != null)
          {
            Logger.WriteError(StatusMessages.StartFailedMessage());
            target.Invoke(onFailure, null);
          }
        }
        catch (Exception e)
        {
          Logger.WriteException(StatusMessages.StartFailedMessage(), e);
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
    /// Messages and setting keys.
    /// </summary>
    public sealed class StatusMessages
    {
      public static string FormatTrayStatus(string status)
      {
        // For example, with status "Running" the result is the service name followed by "
        // (Running)".
        return string.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
      }

      public static string StartFailedMessage()
      {
        return string.Format("Could not start {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
      }

      public static string StopFailedMessage()
      {
        return string.Format("Could not stop {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
      }

      /// <summary>
      /// Setting names; the fields after RequestClientCertKey are status words and user-facing
      /// messages.
      /// </summary>
      public static string RunAsServiceKey = "RunAsService";
      public static string MaxConnectionsKey = "MaxConnections";
      public static string UsePlainKey = "UsePlain";
      public static string PlainPortKey = "PlainPort";
      public static string UseSslKey = "UseSSL";
      public static string SslPortKey = "SSLPort";
      public static string SslCertStoreKey = "SSLCertstore";
      public static string SslCertSubjectKey = "SSLCertSubject";
      public static string SslCertPasswordKey = "SSLCertPassword";
      public static string AuthTypeKey = "AuthType";
      public static string LogModeKey = "LogMode";
      public static string AllowLogFileKey = "AllowLogFile";
      public static string LogFileKey = "LogFile";
      public static string RotateLogKey = "RotateLog";
      public static string RotateLogDaysKey = "RotateLogDays";
      public static string DeleteLogKey = "DeleteLog";
      public static string DeleteLogDaysKey = "DeleteLogDays";
      public static string RequestClientCertKey = "RequestClientCert";
      /// <summary>
      /// These status words reach both the status label and the tray tooltip through SetTextStatus.
      /// </summary>
      public static string StartingStatus = "Starting";
      public static string RestartingStatus = "Restarting";
      public static string StoppingStatus = "Stopping";
      public static string RunningStatus = "Running";
      public static string StoppedStatus = "Stopped";
      public static string WebServerStartedMessage = "Web server started.";
      public static string WebServerStoppedMessage = "Web server stopped.";
      public static string WinServiceStartedMessage = "Win32 Service started.";
      public static string ClearLogsConfirmMessage = "Are you sure you want to clear logs?";
      public static string EnablePortMessage = "Please enable the Plain Text port or SSL port.";
      public static string SaveSettingsErrorMessage = "Exception while saving settings.";
      public static string LoadSettingsErrorMessage = "Exception while loading settings.";
    }

    /// <summary>
    /// NumericUpDown that reports changes of its text.
    /// </summary>
    private sealed class NotifyingNumericUpDown : System.Windows.Forms.NumericUpDown
    {
      private EventHandler textChanged;

      /// <summary>
      /// Synchronized locks this instance while the handler is combined, so concurrent
      /// registrations do not lose one another.
      /// </summary>
      [MethodImpl(MethodImplOptions.Synchronized)]
      public void AddTextChangedHandler(EventHandler handler)
      {
        textChanged += handler;
      }

      protected override void OnTextBoxTextChanged(object source, EventArgs e)
      {
        // Subscribers run before the base handling, on every change of the inner text box, so they
        // may see text that is not yet a valid or committed Value.
        if (textChanged != null)
        {
          textChanged.Invoke(source, e);
        }
        base.OnTextBoxTextChanged(source, e);
      }
    }
  }
}
