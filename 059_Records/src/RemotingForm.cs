/*
 * Runs a tray-resident window that starts, restarts and stops the server object held in the host
 * field, and shows trace output in a status box. Start and stop work runs on a worker thread
 * through ServiceActionRunner. The runner calls host.wQ() or host.wU() and marshals a success or
 * failure callback back onto the form's UI thread. Those callbacks update isBusy, isRunning and
 * the status text, and UpdateControls derives the Start, Restart, Stop and Save states from these
 * flags. A restart chains RestartServer, the stop thread, AfterStop, CreateHost and StartServer in
 * that order. A timer appends messages from oQN.X() to the status box and keeps at most its last
 * 1000 lines.
 */
namespace Records {
using System;
using System.Windows.Forms;
using EvdeFen.ODBC.Remoting;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;

/// <summary>
/// The form is the ISynchronizeInvoke handed to each ServiceActionRunner, so worker-thread results
/// come back onto its UI thread.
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

    private Label lbLogLevel;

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

    /// <summary>
    /// NotifyingNumericUpDown is used so that typing a number marks the settings as changed, not
    /// only a committed value change.
    /// </summary>
    private NotifyingNumericUpDown nudDeleteLogDays;

    private CheckBox cbDeleteLog;

    private Label lbRotateLogDays;

    private NotifyingNumericUpDown nudRotateLogDays;

    private CheckBox cbRotateLog;

    /// <summary>
    /// Enabled at design time, but its Tick handler is attached only in AttachEvents.
    /// </summary>
    private Timer timerStatus;

    private ComboBox cbLogLevel;

    /// <summary>
    /// The server object being controlled; CreateHost is the only code here that assigns it.
    /// </summary>
    private oop host;

    private ContextMenuStrip statusContextMenu;

    private ToolStripMenuItem menuCopyStatus;

    private ToolStripMenuItem menuClearStatus;

    private TabPage tabRemoting;

    private oQR remotingPanel;

    private ogW topPanel;

    private oQJ altTopPanel;

    /// <summary>
    /// Shared by every instance; GetResources creates it on first use, and the direct uses of this
    /// field rely on GetResources having been called earlier.
    /// </summary>
    private static System.Resources.ResourceManager resourceManager;

    /// <summary>
    /// Passes null arguments, which reach the host constructors through commandLineArgs.
    /// </summary>
    public RemotingForm()
            : this(null)
    {
    }

    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Stays true until Stop is pressed or AfterStop(false) runs; RestartServer and btSave_Click
    /// use it to choose between a full restart and a plain start or host rebuild.
    /// </summary>
    private bool serverRequested = true;
    /// <summary>
    /// Reused target for the status box's lines when they are trimmed to 1000.
    /// </summary>
    private string[] lineBuffer = new string[1000];
    private string[] commandLineArgs = new string[0];
    /// <summary>
    /// Set by OnStarted, MarkServiceRunning or host.wg() at load, and cleared by AfterStop.
    /// </summary>
    private bool isRunning = false;
    /// <summary>
    /// True from OnStarting, OnRestarting or OnStopping until a runner callback clears it; while
    /// set, Start, Restart and Stop stay disabled.
    /// </summary>
    private bool isBusy = false;
    /// <summary>
    /// Set by MarkChanged; it enables Save, and StartServer saves first when it is set.
    /// </summary>
    private bool hasChanges = false;
    /// <summary>
    /// While true, MarkChanged ignores control edits.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// InitializeComponent must run first because Initialize and LoadSettings touch the controls;
    /// failures in either are logged, not thrown, so the form is still constructed.
    /// </summary>
    public RemotingForm(string[] args)
    {
        this.InitializeComponent();
        // Kept for CreateHost, which first runs in OnLoad.
        this.commandLineArgs = args;
        try
        {
            this.Initialize();
        }
        catch (Exception ex)
        {
            this.LogError("Initialize", KeyedBase.G(ex));
        }
        try
        {
            this.LoadSettings();
        }
        catch (Exception ex)
        {
            this.LogError("LoadSettings", KeyedBase.G(ex));
        }
    }

    /// <summary>
    /// Installs the trace listener, creates the host, then either starts the server or, when it
    /// already reports running, only shows it as running.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        try
        {
            InstallTraceListener();
            this.CreateHost();
            bool flag = this.CheckPrerequisites();
            if (!flag)
            {
                return;
            }
            // isRunning is read from host.wg() only when the host is an oQv; for any other host
            // type it keeps its current value, false on a first load.
            flag = !(this.host is oQv);
            if (!flag)
            {
                this.isRunning = this.host.wg();
            }
            // When not running, StartServer is called with atLoad true so that its success
            // callback is OnStartedAtLoad; when running, OnStartedAtLoad is called directly.
            flag = this.isRunning;
            if (!flag)
            {
                this.StartServer(true, false);
            }
            else
            {
                this.OnStartedAtLoad();
            }
        }
        catch (Exception ex)
        {
            // base.OnLoad still runs after a logged failure, so the Load event is raised either
            // way.
            this.LogError("Service", KeyedBase.G(ex));
        }
        base.OnLoad(e);
    }

    /// <summary>
    /// Builds the toolbar, status strip, three tabs and tray menu; the Remoting tab is added first
    /// and so shows first. The form starts minimized and out of the taskbar with the tray icon
    /// visible. Restart, Stop and Save start disabled, and the two numeric boxes are limited to 1
    /// through 999 days (a decimal from bits {999,0,0,0} is 999). topPanel and altTopPanel share
    /// one position and size.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.toolStrip = new ToolStrip();
        this.btStart = new ToolStripButton();
        this.btRestart = new ToolStripButton();
        this.btStop = new ToolStripButton();
        this.toolStripSeparator3 = new ToolStripSeparator();
        this.btSave = new ToolStripButton();
        this.toolStripSeparator1 = new ToolStripSeparator();
        this.btExit = new ToolStripButton();
        this.btHelp = new ToolStripButton();
        this.statusStrip = new StatusStrip();
        this.lbStatusLabel = new ToolStripStatusLabel();
        this.tabControl = new TabControl();
        this.tabService = new TabPage();
        this.boxService2 = new GroupBox();
        this.rtbStatus = new RichTextBox();
        this.statusContextMenu = new ContextMenuStrip(this.components);
        this.menuCopyStatus = new ToolStripMenuItem();
        this.menuClearStatus = new ToolStripMenuItem();
        this.boxService1 = new GroupBox();
        this.cbRunAsService = new CheckBox();
        this.tabOther = new TabPage();
        this.boxOther1 = new GroupBox();
        this.lbDeleteLog = new Label();
        this.nudDeleteLogDays = new NotifyingNumericUpDown();
        this.cbDeleteLog = new CheckBox();
        this.lbRotateLogDays = new Label();
        this.nudRotateLogDays = new NotifyingNumericUpDown();
        this.cbRotateLog = new CheckBox();
        this.tbLogFile = new TextBox();
        this.cbLogToFile = new CheckBox();
        this.fileLabel = new Label();
        this.lbLogLevel = new Label();
        this.btBrowseLogFile = new Button();
        this.cbLogLevel = new ComboBox();
        this.notifyMenu = new ContextMenu();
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
        this.timerStatus = new Timer(this.components);
        this.tabRemoting = new TabPage();
        this.topPanel = new ogW();
        this.remotingPanel = new oQR();
        this.altTopPanel = new oQJ();
        this.toolStrip.SuspendLayout();
        this.statusStrip.SuspendLayout();
        this.tabControl.SuspendLayout();
        this.tabService.SuspendLayout();
        this.boxService2.SuspendLayout();
        this.statusContextMenu.SuspendLayout();
        this.boxService1.SuspendLayout();
        this.tabOther.SuspendLayout();
        this.boxOther1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.nudDeleteLogDays)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nudRotateLogDays)).BeginInit();
        this.tabRemoting.SuspendLayout();
        this.SuspendLayout();
        ToolStripItemCollection toolStripItems = this.toolStrip.Items;
        ToolStripItem[] items = new ToolStripItem[8];
        items[0] = this.btStart;
        items[1] = this.btRestart;
        items[2] = this.btStop;
        items[3] = this.toolStripSeparator3;
        items[4] = this.btSave;
        items[5] = this.toolStripSeparator1;
        items[6] = this.btExit;
        items[7] = this.btHelp;
        toolStripItems.AddRange(items);
        this.toolStrip.Location = new System.Drawing.Point(0, 0);
        this.toolStrip.Name = "g";
        this.toolStrip.Size = new System.Drawing.Size(629, 25);
        this.toolStrip.TabIndex = 39;
        this.toolStrip.Text = "toolStrip1";
        this.btStart.Image = ((System.Drawing.Image)(GetResources().GetObject("btStart_Image")));
        this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btStart.Name = "btStart";
        this.btStart.Size = new System.Drawing.Size(51, 22);
        this.btStart.Tag = "Start";
        this.btStart.Text = GetResources().GetString("btStart_Text");
        this.btRestart.Enabled = false;
        this.btRestart.Image = ((System.Drawing.Image)(GetResources().GetObject("btRestart_Image")));
        this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btRestart.Name = "btRestart";
        this.btRestart.Size = new System.Drawing.Size(63, 22);
        this.btRestart.Tag = "Restart";
        this.btRestart.Text = GetResources().GetString("btRestart_Text");
        this.btStop.Enabled = false;
        this.btStop.Image = ((System.Drawing.Image)(GetResources().GetObject("btStop_Image")));
        this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btStop.Name = "btStop";
        this.btStop.Size = new System.Drawing.Size(51, 22);
        this.btStop.Tag = "Stop";
        this.btStop.Text = GetResources().GetString("btStop_Text");
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
        this.btSave.Enabled = false;
        this.btSave.Image = ((System.Drawing.Image)(resourceManager.GetObject("btSave_Image")));
        this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btSave.Name = "btSave";
        this.btSave.Size = new System.Drawing.Size(100, 22);
        this.btSave.Tag = "Save Changes";
        this.btSave.Text = GetResources().GetString("btSave_Text");
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
        this.btExit.Image = ((System.Drawing.Image)(resourceManager.GetObject("btExit_Image")));
        this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btExit.Name = "btExit";
        this.btExit.Size = new System.Drawing.Size(45, 22);
        this.btExit.Tag = "Exit";
        this.btExit.Text = GetResources().GetString("btExit_Text");
        this.btHelp.Alignment = ToolStripItemAlignment.Right;
        this.btHelp.Image = ((System.Drawing.Image)(resourceManager.GetObject("btHelp_Image")));
        this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btHelp.Name = "btHelp";
        this.btHelp.Size = new System.Drawing.Size(52, 22);
        this.btHelp.Tag = "Help";
        this.btHelp.Text = GetResources().GetString("btHelp_Text");
        ToolStripItemCollection statusItems = this.statusStrip.Items;
        items = new ToolStripItem[1];
        items[0] = this.lbStatusLabel;
        statusItems.AddRange(items);
        this.statusStrip.Location = new System.Drawing.Point(0, 434);
        this.statusStrip.Name = "M";
        this.statusStrip.Size = new System.Drawing.Size(629, 22);
        this.statusStrip.TabIndex = 41;
        this.statusStrip.Text = "statusStrip1";
        this.lbStatusLabel.Name = "lbStatusLabel";
        this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
        this.lbStatusLabel.Text = GetResources().GetString("lbStatusLabel_Text");
        this.tabControl.Controls.Add(this.tabRemoting);
        this.tabControl.Controls.Add(this.tabService);
        this.tabControl.Controls.Add(this.tabOther);
        this.tabControl.Dock = DockStyle.Fill;
        this.tabControl.Location = new System.Drawing.Point(0, 25);
        this.tabControl.Name = "k";
        this.tabControl.SelectedIndex = 0;
        this.tabControl.Size = new System.Drawing.Size(629, 409);
        this.tabControl.TabIndex = 42;
        this.tabService.Controls.Add(this.boxService2);
        this.tabService.Controls.Add(this.boxService1);
        this.tabService.Location = new System.Drawing.Point(4, 22);
        this.tabService.Name = "U";
        this.tabService.Padding = new System.Windows.Forms.Padding(3);
        this.tabService.Size = new System.Drawing.Size(621, 383);
        this.tabService.TabIndex = 0;
        this.tabService.Text = GetResources().GetString("tabService_Text");
        this.tabService.UseVisualStyleBackColor = true;
        this.boxService2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.boxService2.Controls.Add(this.rtbStatus);
        this.boxService2.Location = new System.Drawing.Point(8, 64);
        this.boxService2.Name = "e";
        this.boxService2.Size = new System.Drawing.Size(605, 313);
        this.boxService2.TabIndex = 1;
        this.boxService2.TabStop = false;
        this.boxService2.Text = GetResources().GetString("boxService2_Text");
        this.rtbStatus.BackColor = System.Drawing.SystemColors.Window;
        this.rtbStatus.ContextMenuStrip = this.statusContextMenu;
        this.rtbStatus.Dock = DockStyle.Fill;
        this.rtbStatus.Location = new System.Drawing.Point(3, 16);
        this.rtbStatus.Name = "c";
        this.rtbStatus.ReadOnly = true;
        this.rtbStatus.Size = new System.Drawing.Size(599, 294);
        this.rtbStatus.TabIndex = 0;
        this.rtbStatus.TabStop = false;
        this.rtbStatus.Text = "";
        ToolStripItemCollection statusMenuItems = this.statusContextMenu.Items;
        items = new ToolStripItem[2];
        items[0] = this.menuCopyStatus;
        items[1] = this.menuClearStatus;
        statusMenuItems.AddRange(items);
        this.statusContextMenu.Name = "yT";
        this.statusContextMenu.Size = new System.Drawing.Size(103, 48);
        this.menuCopyStatus.Name = "menuCopyStatus";
        this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
        this.menuCopyStatus.Text = GetResources().GetString("menuCopyStatus_Text");
        this.menuClearStatus.Name = "menuClearStatus";
        this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
        this.menuClearStatus.Text = GetResources().GetString("menuClearStatus_Text");
        this.boxService1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.boxService1.Controls.Add(this.cbRunAsService);
        this.boxService1.Location = new System.Drawing.Point(8, 8);
        this.boxService1.Name = "S";
        this.boxService1.Size = new System.Drawing.Size(605, 50);
        this.boxService1.TabIndex = 0;
        this.boxService1.TabStop = false;
        this.boxService1.Text = GetResources().GetString("boxService1_Text");
        this.cbRunAsService.AutoSize = true;
        this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
        this.cbRunAsService.Name = "I";
        this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
        this.cbRunAsService.TabIndex = 0;
        this.cbRunAsService.Text = GetResources().GetString("cbRunAsService_Text");
        this.cbRunAsService.UseVisualStyleBackColor = true;
        this.tabOther.Controls.Add(this.boxOther1);
        this.tabOther.Location = new System.Drawing.Point(4, 22);
        this.tabOther.Name = "O";
        this.tabOther.Size = new System.Drawing.Size(621, 383);
        this.tabOther.TabIndex = 3;
        this.tabOther.Text = GetResources().GetString("tabOther_Text");
        this.tabOther.UseVisualStyleBackColor = true;
        this.boxOther1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.boxOther1.Controls.Add(this.lbDeleteLog);
        this.boxOther1.Controls.Add(this.nudDeleteLogDays);
        this.boxOther1.Controls.Add(this.cbDeleteLog);
        this.boxOther1.Controls.Add(this.lbRotateLogDays);
        this.boxOther1.Controls.Add(this.nudRotateLogDays);
        this.boxOther1.Controls.Add(this.cbRotateLog);
        this.boxOther1.Controls.Add(this.tbLogFile);
        this.boxOther1.Controls.Add(this.cbLogToFile);
        this.boxOther1.Controls.Add(this.fileLabel);
        this.boxOther1.Controls.Add(this.lbLogLevel);
        this.boxOther1.Controls.Add(this.btBrowseLogFile);
        this.boxOther1.Controls.Add(this.cbLogLevel);
        this.boxOther1.Location = new System.Drawing.Point(8, 8);
        this.boxOther1.Name = "Q";
        this.boxOther1.Size = new System.Drawing.Size(605, 166);
        this.boxOther1.TabIndex = 1;
        this.boxOther1.TabStop = false;
        this.boxOther1.Text = GetResources().GetString("boxOther1_Text");
        this.lbDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.lbDeleteLog.AutoSize = true;
        this.lbDeleteLog.Location = new System.Drawing.Point(295, 136);
        this.lbDeleteLog.Name = "Tx";
        this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
        this.lbDeleteLog.TabIndex = 11;
        this.lbDeleteLog.Text = GetResources().GetString("lbDeleteLog_Text");
        this.nudDeleteLogDays.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.nudDeleteLogDays.Location = new System.Drawing.Point(235, 134);
        this.nudDeleteLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
        NumericUpDown deleteDaysBox = this.nudDeleteLogDays;
        int[] bits = new int[4];
        bits[0] = 999;
        deleteDaysBox.Maximum = new decimal(bits);
        this.nudDeleteLogDays.Minimum = new decimal(new int[4] { 1, 0, 0, 0 });
        this.nudDeleteLogDays.Name = "Tk";
        this.nudDeleteLogDays.Size = new System.Drawing.Size(57, 20);
        this.nudDeleteLogDays.TabIndex = 10;
        this.nudDeleteLogDays.Value = new decimal(new int[4] { 1, 0, 0, 0 });
        this.cbDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.cbDeleteLog.AutoSize = true;
        this.cbDeleteLog.Location = new System.Drawing.Point(90, 135);
        this.cbDeleteLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
        this.cbDeleteLog.Name = "TU";
        this.cbDeleteLog.Size = new System.Drawing.Size(145, 17);
        this.cbDeleteLog.TabIndex = 9;
        this.cbDeleteLog.Text = GetResources().GetString("cbDeleteLog_Text");
        this.cbDeleteLog.UseVisualStyleBackColor = true;
        this.lbRotateLogDays.AutoSize = true;
        this.lbRotateLogDays.Location = new System.Drawing.Point(194, 110);
        this.lbRotateLogDays.Name = "TO";
        this.lbRotateLogDays.Size = new System.Drawing.Size(29, 13);
        this.lbRotateLogDays.TabIndex = 8;
        this.lbRotateLogDays.Text = "days";
        this.nudRotateLogDays.Location = new System.Drawing.Point(135, 108);
        this.nudRotateLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
        NumericUpDown rotateDaysBox = this.nudRotateLogDays;
        bits = new int[4];
        bits[0] = 999;
        rotateDaysBox.Maximum = new decimal(bits);
        this.nudRotateLogDays.Minimum = new decimal(new int[4] { 1, 0, 0, 0 });
        this.nudRotateLogDays.Name = "TS";
        this.nudRotateLogDays.Size = new System.Drawing.Size(56, 20);
        this.nudRotateLogDays.TabIndex = 7;
        this.nudRotateLogDays.Value = new decimal(new int[4] { 1, 0, 0, 0 });
        this.cbRotateLog.AutoSize = true;
        this.cbRotateLog.Location = new System.Drawing.Point(10, 109);
        this.cbRotateLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
        this.cbRotateLog.Name = "TI";
        this.cbRotateLog.Size = new System.Drawing.Size(125, 17);
        this.cbRotateLog.TabIndex = 6;
        this.cbRotateLog.Text = GetResources().GetString("cbRotateLog_Text");
        this.cbRotateLog.UseVisualStyleBackColor = true;
        this.tbLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.tbLogFile.BackColor = System.Drawing.SystemColors.Window;
        this.tbLogFile.Location = new System.Drawing.Point(73, 79);
        this.tbLogFile.Name = "H";
        this.tbLogFile.Size = new System.Drawing.Size(492, 20);
        this.tbLogFile.TabIndex = 4;
        this.tbLogFile.TabStop = false;
        this.cbLogToFile.AutoSize = true;
        this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
        this.cbLogToFile.Name = "b";
        this.cbLogToFile.Size = new System.Drawing.Size(112, 17);
        this.cbLogToFile.TabIndex = 2;
        this.cbLogToFile.Text = GetResources().GetString("cbLogToFile_Text");
        this.cbLogToFile.UseVisualStyleBackColor = true;
        this.fileLabel.AutoSize = true;
        this.fileLabel.Location = new System.Drawing.Point(41, 82);
        this.fileLabel.Name = "D";
        this.fileLabel.Size = new System.Drawing.Size(26, 13);
        this.fileLabel.TabIndex = 3;
        this.fileLabel.Text = GetResources().GetString("fileLabel_Text");
        this.lbLogLevel.AutoSize = true;
        this.lbLogLevel.Location = new System.Drawing.Point(9, 22);
        this.lbLogLevel.Name = "A";
        this.lbLogLevel.Size = new System.Drawing.Size(58, 13);
        this.lbLogLevel.TabIndex = 0;
        this.lbLogLevel.Text = GetResources().GetString("label12_Text");
        this.btBrowseLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.btBrowseLogFile.Location = new System.Drawing.Point(571, 77);
        this.btBrowseLogFile.Name = "v";
        this.btBrowseLogFile.Size = new System.Drawing.Size(28, 22);
        this.btBrowseLogFile.TabIndex = 5;
        this.btBrowseLogFile.Text = GetResources().GetString("btBrowerLogFile_Text");
        this.btBrowseLogFile.UseVisualStyleBackColor = true;
        this.cbLogLevel.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cbLogLevel.FormattingEnabled = true;
        this.cbLogLevel.Location = new System.Drawing.Point(73, 19);
        this.cbLogLevel.Name = "Tc";
        this.cbLogLevel.Size = new System.Drawing.Size(153, 21);
        this.cbLogLevel.TabIndex = 1;
        System.Windows.Forms.Menu.MenuItemCollection notifyMenuItems = this.notifyMenu.MenuItems;
        MenuItem[] menuItems = new MenuItem[10];
        menuItems[0] = this.menubtStartApplication;
        menuItems[1] = this.menuSeparator1;
        menuItems[2] = this.menubtStartServer;
        menuItems[3] = this.menubtRestartServer;
        menuItems[4] = this.menubtStopServer;
        menuItems[5] = this.menuItem5;
        menuItems[6] = this.menubtServerOptions;
        menuItems[7] = this.menubtHelp;
        menuItems[8] = this.menuSeparator2;
        menuItems[9] = this.menubtExit;
        notifyMenuItems.AddRange(menuItems);
        this.menubtStartApplication.DefaultItem = true;
        this.menubtStartApplication.Index = 0;
        this.menubtStartApplication.Text = GetResources().GetString("menubtStartApplication_Text");
        this.menuSeparator1.Index = 1;
        this.menuSeparator1.Text = "-";
        this.menubtStartServer.Index = 2;
        this.menubtStartServer.Text = GetResources().GetString("menubtStartServer_Text");
        this.menubtRestartServer.Enabled = false;
        this.menubtRestartServer.Index = 3;
        this.menubtRestartServer.Text = GetResources().GetString("menubtRestartServer_Text");
        this.menubtStopServer.Enabled = false;
        this.menubtStopServer.Index = 4;
        this.menubtStopServer.Text = GetResources().GetString("menubtStopServer_Text");
        this.menuItem5.Index = 5;
        this.menuItem5.Text = GetResources().GetString("menuItem5_Text");
        this.menubtServerOptions.Index = 6;
        this.menubtServerOptions.Text = GetResources().GetString("menubtServerOptions_Text");
        this.menubtHelp.Index = 7;
        this.menubtHelp.Text = GetResources().GetString("menubtHelp_Text");
        this.menuSeparator2.Index = 8;
        this.menuSeparator2.Text = "-";
        this.menubtExit.Index = 9;
        this.menubtExit.Text = GetResources().GetString("menubtExit_Text");
        this.notifyIconApplication.ContextMenu = this.notifyMenu;
        this.notifyIconApplication.Text = GetResources().GetString("notifyIconApplication_Text");
        this.notifyIconApplication.Visible = true;
        this.notifyIconApplication.DoubleClick += new System.EventHandler(this.notifyIconApplication_DoubleClick);
        this.notifyIconApplication.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconApplication_MouseUp);
        this.timerStatus.Enabled = true;
        this.tabRemoting.Controls.Add(this.altTopPanel);
        this.tabRemoting.Controls.Add(this.topPanel);
        this.tabRemoting.Controls.Add(this.remotingPanel);
        this.tabRemoting.Location = new System.Drawing.Point(4, 22);
        this.tabRemoting.Name = "yr";
        this.tabRemoting.Padding = new System.Windows.Forms.Padding(3);
        this.tabRemoting.Size = new System.Drawing.Size(621, 383);
        this.tabRemoting.TabIndex = 4;
        this.tabRemoting.Text = GetResources().GetString("tabRemoting_Text");
        this.tabRemoting.UseVisualStyleBackColor = true;
        this.topPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.topPanel.Location = new System.Drawing.Point(8, 5);
        this.topPanel.Margin = new System.Windows.Forms.Padding(0);
        this.topPanel.Name = "yf";
        this.topPanel.Size = new System.Drawing.Size(606, 107);
        this.topPanel.TabIndex = 1;
        this.remotingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.remotingPanel.Location = new System.Drawing.Point(8, 115);
        this.remotingPanel.Name = "yJ";
        this.remotingPanel.Size = new System.Drawing.Size(606, 263);
        this.remotingPanel.TabIndex = 0;
        this.altTopPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.altTopPanel.Location = new System.Drawing.Point(8, 5);
        this.altTopPanel.Margin = new System.Windows.Forms.Padding(0);
        this.altTopPanel.Name = "yW";
        this.altTopPanel.Size = new System.Drawing.Size(606, 107);
        this.altTopPanel.TabIndex = 2;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(629, 456);
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.statusStrip);
        this.Controls.Add(this.toolStrip);
        this.Icon = ((System.Drawing.Icon)(resourceManager.GetObject("$this.Icon")));
        this.Name = "oQT";
        this.ShowInTaskbar = false;
        this.SizeGripStyle = SizeGripStyle.Hide;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.SQL_DRIVER_NAME;
        this.WindowState = FormWindowState.Minimized;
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
        ((System.ComponentModel.ISupportInitialize)(this.nudDeleteLogDays)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nudRotateLogDays)).EndInit();
        this.tabRemoting.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Handlers are attached only after InitializeComponent, so its property assignments, such as
    /// setting the day counts to 1, do not call MarkChanged.
    /// </summary>
    private void Initialize()
    {
        // resourceManager is already set here because InitializeComponent called GetResources.
        this.notifyIconApplication.Icon = ((System.Drawing.Icon)(resourceManager.GetObject("$this.Icon")));
        // The combo lists the TraceLevel names Off, Error, Warning, Info and Verbose.
        this.cbLogLevel.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));
        this.AttachEvents();
    }

    private static void InstallTraceListener()
    {
        // The first oQN already registered is closed and removed before a new one is added, so
        // calling this again replaces that listener rather than adding one beside it.
        RemoveTraceListener();
        oQN listener = new oQN();
        Trace.Listeners.Add(listener);
    }

    private static void RemoveTraceListener()
    {
        // The index advances only past other listeners; the loop ends at the first oQN or at the
        // end of the collection.
        int index = 0;
        while (index < Trace.Listeners.Count)
        {
            bool flag = !(Trace.Listeners[index] is oQN);
            if (!flag)
            {
                Trace.Listeners[index].Close();
                Trace.Listeners.RemoveAt(index);
                break;
            }
            else
            {
                index++;
                continue;
            }
        }
    }

    /// <summary>
    /// Tray menu items and toolbar buttons share the same handlers, so both paths behave alike.
    /// </summary>
    private void AttachEvents()
    {
        this.timerStatus.Tick += new System.EventHandler(this.timerStatus_Tick);
        this.menubtStartServer.Click += new System.EventHandler(this.btStart_Click);
        this.menubtRestartServer.Click += new System.EventHandler(this.btRestart_Click);
        this.menubtStopServer.Click += new System.EventHandler(this.btStop_Click);
        this.menubtServerOptions.Click += new System.EventHandler(this.menubtServerOptions_Click);
        this.menubtExit.Click += new System.EventHandler(this.btExit_Click);
        this.menubtHelp.Click += new System.EventHandler(this.btHelp_Click);
        this.menubtStartApplication.Click += new System.EventHandler(this.menubtStartApplication_Click);
        this.btStart.Click += new System.EventHandler(this.btStart_Click);
        this.btRestart.Click += new System.EventHandler(this.btRestart_Click);
        this.btStop.Click += new System.EventHandler(this.btStop_Click);
        this.btSave.Click += new System.EventHandler(this.btSave_Click);
        this.btExit.Click += new System.EventHandler(this.btExit_Click);
        this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
        this.cbRunAsService.CheckedChanged += new System.EventHandler(this.cbRunAsService_CheckedChanged);
        this.menuCopyStatus.Click += new System.EventHandler(this.menuCopyStatus_Click);
        this.menuClearStatus.Click += new System.EventHandler(this.menuClearStatus_Click);
        this.cbLogLevel.SelectedIndexChanged += new System.EventHandler(this.cbLogLevel_SelectedIndexChanged);
        this.cbLogToFile.CheckedChanged += new System.EventHandler(this.cbLogToFile_CheckedChanged);
        this.tbLogFile.TextChanged += new System.EventHandler(this.tbLogFile_TextChanged);
        this.btBrowseLogFile.Click += new System.EventHandler(this.btBrowseLogFile_Click);
        this.cbRotateLog.CheckedChanged += new System.EventHandler(this.cbRotateLog_CheckedChanged);
        this.nudRotateLogDays.AddTextChanged(new System.EventHandler(this.nudRotateLogDays_TextChanged));
        this.cbDeleteLog.CheckedChanged += new System.EventHandler(this.cbDeleteLog_CheckedChanged);
        this.nudDeleteLogDays.AddTextChanged(new System.EventHandler(this.nudDeleteLogDays_TextChanged));
    }

    /// <summary>
    /// components owns the status context menu, tray icon and timer, which were created with it, so
    /// they are disposed together with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        bool flag = !disposing || this.components == null;
        if (!flag)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Appends each pending message, trims the box to its last 1000 lines, and scrolls to the end.
    /// </summary>
    private void timerStatus_Tick(object sender, EventArgs e)
    {
        System.Collections.Generic.IList<string> messages = oQN.X();
        foreach (var message in messages)
        {
            this.rtbStatus.AppendText((message + System.Environment.NewLine));
            int room = 1000 - this.rtbStatus.Lines.Length;
            bool fits = room >= 0;
            if (!fits)
            {
                Array.Copy(this.rtbStatus.Lines, -room, this.lineBuffer, 0, 1000);
                this.rtbStatus.Lines = this.lineBuffer;
            }
            // Selecting the last character and scrolling to the caret keeps the newest line in
            // view.
            this.rtbStatus.SelectionStart = this.rtbStatus.TextLength - 1;
            this.rtbStatus.SelectionLength = 1;
            this.rtbStatus.ScrollToCaret();
        }
    }

    private void menubtStartApplication_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// serverRequested is set before starting so that a later Save or Restart restarts the server.
    /// </summary>
    private void btStart_Click(object sender, EventArgs e)
    {
        this.serverRequested = true;
        this.StartServer(false, false);
    }

    private void btRestart_Click(object sender, EventArgs e)
    {
        this.RestartServer();
    }

    /// <summary>
    /// Clearing serverRequested makes a later Save rebuild the host instead of restarting.
    /// </summary>
    private void btStop_Click(object sender, EventArgs e)
    {
        this.serverRequested = false;
        this.StopServer(false);
    }

    /// <summary>
    /// Acts only when SaveSettings returns true: with the server requested it restarts so the saved
    /// settings take effect; otherwise it only rebuilds the host.
    /// </summary>
    private void btSave_Click(object sender, EventArgs e)
    {
        bool flag = !this.SaveSettings();
        if (!flag)
        {
            flag = !this.serverRequested;
            if (!flag)
            {
                this.RestartServer();
            }
            else
            {
                this.CreateHost();
            }
            this.UpdateControls();
        }
    }

    private void btExit_Click(object sender, EventArgs e)
    {
        // Confirm returns true only for Yes, so No or closing the box keeps the program running.
        bool flag = !Confirm(this, GetResources().GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes);
        if (!flag)
        {
            // The server is stopped first only for an ooY host whose wg() returns true, and the
            // form is disposed in OnStoppedForExit; otherwise the form is disposed at once.
            flag = !(this.host is ooY) || !this.host.wg();
            if (!flag)
            {
                this.StopServer(true);
            }
            else
            {
                base.Dispose();
            }
        }
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
        // The MESSAGE_HELP resource string is handed to Process.Start, which passes it to the
        // shell.
        Process.Start(GetResources().GetString("MESSAGE_HELP"));
    }

    private void menubtServerOptions_Click(object sender, EventArgs e)
    {
        this.ShowWindow();
    }

    /// <summary>
    /// Runs one host start or stop on a new thread and reports back through the invoker: onSuccess
    /// when the call returns true, onFailure when it returns false or throws.
    /// </summary>
    private sealed class ServiceActionRunner
    {
        private System.Windows.Forms.MethodInvoker onSuccess;

        private System.Windows.Forms.MethodInvoker onFailure;

        private System.ComponentModel.ISynchronizeInvoke invoker;

        private oop host;

        public ServiceActionRunner(System.ComponentModel.ISynchronizeInvoke invoker, System.Windows.Forms.MethodInvoker onSuccess, System.Windows.Forms.MethodInvoker onFailure, oop host)
        {
            this.invoker = invoker;
            this.onSuccess = onSuccess;
            this.onFailure = onFailure;
            this.host = host;
        }

        /// <summary>
        /// Only errors in creating or starting the thread are caught here; the stop itself runs in
        /// RunStop.
        /// </summary>
        public void StartStopThread()
        {
            try
            {
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(RunStop));
                thread.Start();
            }
            catch (Exception ex)
            {
                oov.r(RemotingForm.RemotingText.StopFailedMessage(), ex);
            }
        }

        public void StartThread()
        {
            try
            {
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(RunStart));
                thread.Start();
            }
            catch (Exception ex)
            {
                oov.r(RemotingForm.RemotingText.StartFailedMessage(), ex);
            }
        }

        /// <summary>
        /// invoker.Invoke is synchronous, so the worker thread waits until the callback has
        /// finished on the UI thread.
        /// </summary>
        private void RunStop()
        {
            bool flag;
            try
            {
                flag = !host.wU();
                if (!flag)
                {
                    invoker.Invoke(onSuccess, null);
                }
                else
                {
                    // When onFailure is null, a false result is neither logged nor reported.
                    flag = onFailure == null;
                    if (!flag)
                    {
                        oov.f("Could not stop listener.");
                        invoker.Invoke(onFailure, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, then onFailure is attempted; anything it throws is
                // swallowed so the worker thread does not die with an unhandled exception.
                oov.r("Could not stop listener.", ex);
                flag = onFailure == null;
                if (!flag)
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
        /// Mirrors RunStop, calling host.wQ() instead and logging StartFailedMessage.
        /// </summary>
        private void RunStart()
        {
            bool flag;
            try
            {
                flag = !host.wQ();
                if (!flag)
                {
                    invoker.Invoke(onSuccess, null);
                }
                else
                {
                    flag = onFailure == null;
                    if (!flag)
                    {
                        oov.f(RemotingForm.RemotingText.StartFailedMessage());
                        invoker.Invoke(onFailure, null);
                    }
                }
            }
            catch (Exception ex)
            {
                oov.r(RemotingForm.RemotingText.StartFailedMessage(), ex);
                flag = onFailure == null;
                if (!flag)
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
    /// Setting key names, status words and message texts used by the form; the three methods build
    /// text around REMOTING_SERVICE_NAME.
    /// </summary>
    public sealed class RemotingText
    {
        public RemotingText()
        {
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

        public static string StartingStatus = "Starting";

        public static string RestartingStatus = "Restarting";

        public static string StoppingStatus = "Stopping";

        public static string RunningStatus = "Running";

        public static string StoppedStatus = "Stopped";

        public static string ServerStartedMessage = "Web server started.";

        public static string ServerStoppedMessage = "Web server stopped.";

        public static string ServiceStartedMessage = "Win32 Service started.";

        public static string ClearLogsConfirmMessage = "Are you sure you want to clear logs?";

        public static string EnablePortMessage = "Please enable the Plain Text port or SSL port.";

        public static string SaveSettingsErrorMessage = "Exception while saving settings.";

        public static string LoadSettingsErrorMessage = "Exception while loading settings.";

        public static string FormatStatus(string status)
        {
            // For status "Running" this yields the service name followed by " (Running)".
            string text = string.Format("{0} ({1})", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
            return text;
        }

        public static string StartFailedMessage()
        {
            string text = string.Format("Could not start {0}", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);
            return text;
        }

        public static string StopFailedMessage()
        {
            string text = string.Format("Could not stop {0}", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);
            return text;
        }
    }

    private static void ShowError(System.Windows.Forms.IWin32Window owner, string message)
    {
        MessageBox.Show(owner, message, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// True only when the button the user picked equals expected.
    /// </summary>
    private static bool Confirm(System.Windows.Forms.IWin32Window owner, string message, MessageBoxButtons buttons, DialogResult expected)
    {
        bool result = MessageBox.Show(owner, message, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Asterisk) == expected;
        return result;
    }

    /// <summary>
    /// Restores the window from the tray: shown, in the taskbar, normal size and in front.
    /// </summary>
    private void ShowWindow()
    {
        this.Show();
        this.ShowInTaskbar = true;
        this.WindowState = FormWindowState.Normal;
        this.Activate();
        this.BringToFront();
        this.Invalidate(true);
    }

    /// <summary>
    /// Not running and idle enables Start only; running and idle enables Restart and Stop; while
    /// busy, none of the three is enabled. Each tray item mirrors its button.
    /// </summary>
    private void UpdateButtons()
    {
        this.btStart.Enabled = this.menubtStartServer.Enabled = !this.isRunning && !this.isBusy;
        this.btRestart.Enabled = this.menubtRestartServer.Enabled = this.isRunning && !this.isBusy;
        this.btStop.Enabled = this.menubtStopServer.Enabled = this.isRunning && !this.isBusy;
        this.btSave.Enabled = this.hasChanges;
    }

    /// <summary>
    /// Rotation and deletion day counts need both file logging and their own checkbox; their labels
    /// follow only the checkbox's enabled state.
    /// </summary>
    private void UpdateLogControls()
    {
        this.tbLogFile.Enabled = this.cbLogToFile.Checked;
        this.btBrowseLogFile.Enabled = this.cbLogToFile.Checked;
        this.cbRotateLog.Enabled = this.cbLogToFile.Checked;
        this.nudRotateLogDays.Enabled = this.cbRotateLog.Enabled && this.cbRotateLog.Checked;
        this.lbRotateLogDays.Enabled = this.cbRotateLog.Enabled;
        this.cbDeleteLog.Enabled = this.cbLogToFile.Checked;
        this.nudDeleteLogDays.Enabled = this.cbDeleteLog.Enabled && this.cbDeleteLog.Checked;
        this.lbDeleteLog.Enabled = this.cbDeleteLog.Enabled;
    }

    private void UpdateMenu()
    {
        this.menubtServerOptions.Enabled = !this.isBusy;
    }

    /// <summary>
    /// Has the same effect as OnStarted; it is used when an installed service is found running.
    /// </summary>
    private void MarkServiceRunning()
    {
        this.SetStatus(RemotingForm.RemotingText.RunningStatus);
        this.isBusy = false;
        this.isRunning = true;
        this.UpdateControls();
    }

    /// <summary>
    /// Runner callbacks already run on the UI thread; Invoke is used only when this is called from
    /// another thread.
    /// </summary>
    private void SetStatus(string status)
    {
        bool flag = !this.InvokeRequired;
        if (!flag)
        {
            RemotingForm.SetStatusDelegate callback = new RemotingForm.SetStatusDelegate(this.SetStatusText);
            object[] args = new object[1];
            args[0] = status;
            this.Invoke(callback, args);
        }
        else
        {
            this.SetStatusText(status);
        }
    }

    private delegate void SetStatusDelegate(string status);

    private void UpdateControls()
    {
        this.UpdateButtons();
        this.UpdateMenu();
        this.UpdateLogControls();
    }

    /// <summary>
    /// Static so that every instance serializes its oov calls through one lock.
    /// </summary>
    private static object logLock = new object();

    private void LogError(string source, string message)
    {
        object lockObject;
        System.Threading.Monitor.Enter(lockObject = logLock);
        try
        {
            // For example source "Initialize" and message "x" give "Error: Initialize, x".
            oov.f(string.Format("Error: {0}, {1}", source, message));
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }

    private void LogInfo(string message)
    {
        object lockObject;
        System.Threading.Monitor.Enter(lockObject = logLock);
        try
        {
            oov.r(message);
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }

    /// <summary>
    /// Must run on the UI thread; the tray tooltip gets the formatted text and the status label
    /// gets the bare status word.
    /// </summary>
    private void SetStatusText(string status)
    {
        this.notifyIconApplication.Text = RemotingForm.RemotingText.FormatStatus(status);
        this.lbStatusLabel.Text = status;
    }

    private bool CheckPrerequisites()
    {
        bool result = true;
        return result;
    }

    /// <summary>
    /// Does nothing while isRunning is set. Pending edits are saved first, the status shows
    /// Starting or Restarting, and the start runs on a worker thread with OnStarted or
    /// OnStartedAtLoad on success and OnStartFailed on failure.
    /// </summary>
    private void StartServer(bool atLoad, bool restarting)
    {
        bool flag = this.isRunning;
        if (!flag)
        {
            flag = !this.hasChanges;
            if (!flag)
            {
                this.SaveSettings();
            }
            this.ApplySettings();
            flag = this.CheckPrerequisites();
            if (!flag)
            {
                return;
            }
            flag = !restarting;
            if (!flag)
            {
                this.OnRestarting();
            }
            else
            {
                this.OnStarting();
            }
            flag = !atLoad;
            if (!flag)
            {
                new ServiceActionRunner(this, new System.Windows.Forms.MethodInvoker(this.OnStartedAtLoad), new System.Windows.Forms.MethodInvoker(this.OnStartFailed), this.host).StartThread();
            }
            else
            {
                new ServiceActionRunner(this, new System.Windows.Forms.MethodInvoker(this.OnStarted), new System.Windows.Forms.MethodInvoker(this.OnStartFailed), this.host).StartThread();
            }
        }
    }

    /// <summary>
    /// Does nothing unless isRunning is set; with exiting true a successful stop disposes the form
    /// instead of showing Stopped.
    /// </summary>
    private void StopServer(bool exiting)
    {
        bool flag = !this.isRunning;
        if (!flag)
        {
            this.OnStopping();
            flag = !exiting;
            if (!flag)
            {
                new ServiceActionRunner(this, new System.Windows.Forms.MethodInvoker(this.OnStoppedForExit), new System.Windows.Forms.MethodInvoker(this.OnStopFailed), this.host).StartStopThread();
            }
            else
            {
                new ServiceActionRunner(this, new System.Windows.Forms.MethodInvoker(this.OnStopped), new System.Windows.Forms.MethodInvoker(this.OnStopFailed), this.host).StartStopThread();
            }
        }
    }

    /// <summary>
    /// With the server requested: OnRestarting, then a stop thread whose success runs
    /// OnStoppedForRestart, then AfterStop(true), CreateHost and StartServer(false, true).
    /// Otherwise it is a plain start.
    /// </summary>
    private void RestartServer()
    {
        bool flag = this.CheckPrerequisites();
        if (!flag)
        {
        }
        else
        {
            flag = !this.serverRequested;
            if (!flag)
            {
                this.OnRestarting();
                new ServiceActionRunner(this, new System.Windows.Forms.MethodInvoker(this.OnStoppedForRestart), new System.Windows.Forms.MethodInvoker(this.OnStopFailed), this.host).StartStopThread();
            }
            else
            {
                this.StartServer(false, false);
            }
        }
    }

    /// <summary>
    /// Builds a candidate host from the command-line arguments and keeps it only when there is no
    /// host yet, or when its type differs and the server is not running.
    /// </summary>
    private void CreateHost()
    {
        bool useAlternate = false;
        oop newHost = null;
        bool flag = !useAlternate;
        if (!flag)
        {
            newHost = new oQU(this.commandLineArgs);
        }
        else
        {
            newHost = new oQv(this.commandLineArgs);
        }
        // On the first call host is null, so the candidate is taken; a later call with a host of
        // the same type keeps the existing host and drops the candidate.
        flag = this.host != null && (newHost.GetType() == this.host.GetType() || this.isRunning);
        if (!flag)
        {
            flag = this.host == null;
            if (!flag)
            {
                // Before replacement the old host is given the two handlers through wQ and wU, and
                // then wU() is called on it.
                this.host.wQ(new System.EventHandler<System.EventArgs>(this.OnServerStarted));
                this.host.wU(new System.EventHandler<System.EventArgs>(this.OnServerStopped));
                this.host.wU();
            }
            this.host = newHost;
            // The new host receives OnServerStarted and OnServerStopped through wg and wK.
            this.host.wg(new System.EventHandler<System.EventArgs>(this.OnServerStarted));
            this.host.wK(new System.EventHandler<System.EventArgs>(this.OnServerStopped));
        }
    }

    private void LoadSettings()
    {
    }

    /// <summary>
    /// Returns false when ValidateSettings fails; btSave_Click acts only on true, while StartServer
    /// ignores the result.
    /// </summary>
    private bool SaveSettings()
    {
        bool result;
        bool flag = this.ValidateSettings();
        if (!flag)
        {
            result = false;
        }
        else
        {
            try
            {
                result = true;
            }
            catch (Exception ex)
            {
                this.LogError("Save Settings", ex.Message == null ? "" : ex.Message);
                ShowError(this, RemotingForm.RemotingText.SaveSettingsErrorMessage);
                result = false;
            }
            finally
            {
            }
        }
        return result;
    }

    private void ApplySettings()
    {
    }

    private bool ValidateSettings()
    {
        bool valid = true;
        return valid;
    }

    private void OnServerStarted(object sender, EventArgs e)
    {
        this.LogInfo(RemotingForm.RemotingText.ServerStartedMessage);
    }

    private void OnServerStopped(object sender, EventArgs e)
    {
        this.LogInfo(RemotingForm.RemotingText.ServerStoppedMessage);
    }

    /// <summary>
    /// Load-time success goes through the same path as a normal start.
    /// </summary>
    private void OnStartedAtLoad()
    {
        this.OnStarted();
    }

    /// <summary>
    /// OnStarting, OnRestarting and OnStopping each set the status, mark the form busy and refresh
    /// the controls before the worker thread starts.
    /// </summary>
    private void OnStarting()
    {
        this.SetStatus(RemotingForm.RemotingText.StartingStatus);
        this.isBusy = true;
        this.UpdateControls();
    }

    private void OnRestarting()
    {
        this.SetStatus(RemotingForm.RemotingText.RestartingStatus);
        this.isBusy = true;
        this.UpdateControls();
    }

    private void OnStopping()
    {
        this.SetStatus(RemotingForm.RemotingText.StoppingStatus);
        this.isBusy = true;
        this.UpdateControls();
    }

    private void OnStarted()
    {
        this.SetStatus(RemotingForm.RemotingText.RunningStatus);
        this.isBusy = false;
        this.isRunning = true;
        this.UpdateControls();
    }

    /// <summary>
    /// A failed start is handled as a stop: AfterStop(false) clears serverRequested and shows
    /// Stopped.
    /// </summary>
    private void OnStartFailed()
    {
        this.AfterStop(false);
    }

    private void OnStopped()
    {
        this.AfterStop(false);
    }

    /// <summary>
    /// Runs only after a successful stop started from Exit; if the stop fails, OnStopFailed leaves
    /// the form open.
    /// </summary>
    private void OnStoppedForExit()
    {
        base.Dispose();
    }

    private void OnStoppedForRestart()
    {
        this.AfterStop(true);
    }

    /// <summary>
    /// With restart true, the status stays Restarting and UpdateControls is skipped, because
    /// StartServer's OnRestarting refreshes the controls next; with restart false, serverRequested
    /// is cleared and Stopped is shown.
    /// </summary>
    private void AfterStop(bool restart)
    {
        this.isBusy = false;
        this.isRunning = false;
        bool flag = !restart;
        if (!flag)
        {
            this.SetStatus(RemotingForm.RemotingText.RestartingStatus);
        }
        else
        {
            this.serverRequested = false;
            this.SetStatus(RemotingForm.RemotingText.StoppedStatus);
            this.UpdateControls();
        }
        // isRunning is already false here, so a host of another type can replace the current one
        // before a restart.
        this.CreateHost();
        flag = !restart;
        if (!flag)
        {
            this.StartServer(false, true);
        }
    }

    /// <summary>
    /// isRunning stays set, so Restart and Stop are enabled again for another try.
    /// </summary>
    private void OnStopFailed()
    {
        this.LogError("Service", RemotingForm.RemotingText.StopFailedMessage());
        this.isBusy = false;
        this.UpdateControls();
    }

    private void menuCopyStatus_Click(object sender, EventArgs e)
    {
        // Selected text is copied if any, else the whole log; an empty log clears the clipboard.
        bool flag = this.rtbStatus.SelectedText.Length > 0;
        if (!flag)
        {
            flag = this.rtbStatus.Text.Length > 0;
            if (!flag)
            {
                Clipboard.Clear();
            }
            else
            {
                Clipboard.SetText(this.rtbStatus.Text);
            }
        }
        else
        {
            Clipboard.SetText(this.rtbStatus.SelectedText);
        }
    }

    private void menuClearStatus_Click(object sender, EventArgs e)
    {
        bool flag = !Confirm(this, RemotingForm.RemotingText.ClearLogsConfirmMessage, MessageBoxButtons.YesNo, DialogResult.Yes);
        if (!flag)
        {
            this.rtbStatus.Text = "";
        }
    }

    private void cbLogLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
    }

    private void cbLogToFile_CheckedChanged(object sender, EventArgs e)
    {
        // Setting both checkboxes raises their own CheckedChanged handlers, which also mark
        // changes and refresh the log controls.
        cbRotateLog.Checked = cbLogToFile.Checked;
        this.cbDeleteLog.Checked = cbLogToFile.Checked;
        this.MarkChanged();
        this.UpdateLogControls();
    }

    private void tbLogFile_TextChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
    }

    private void btBrowseLogFile_Click(object sender, EventArgs e)
    {
        SaveFileDialog dialog = new SaveFileDialog();
        bool flag = string.IsNullOrEmpty(tbLogFile.Text);
        if (!flag)
        {
            // For "log.txt" GetDirectoryName returns an empty string, so the check below falls
            // back to the current directory.
            dialog.InitialDirectory = Path.GetDirectoryName(tbLogFile.Text);
        }
        flag = !string.IsNullOrEmpty(dialog.InitialDirectory);
        if (!flag)
        {
            dialog.InitialDirectory = Directory.GetCurrentDirectory();
        }
        dialog.CreatePrompt = true;
        dialog.CheckFileExists = false;
        dialog.CheckPathExists = true;
        dialog.DefaultExt = "*.txt";
        dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
        dialog.FilterIndex = 0;
        // The text box and the changed flag are updated only when the dialog returns OK.
        flag = !(dialog.ShowDialog(this) == DialogResult.OK);
        if (!flag)
        {
            tbLogFile.Text = dialog.FileName;
            this.MarkChanged();
        }
    }

    private void cbRotateLog_CheckedChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
        this.UpdateLogControls();
    }

    private void nudRotateLogDays_TextChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
    }

    private void cbDeleteLog_CheckedChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
        this.UpdateLogControls();
    }

    private void nudDeleteLogDays_TextChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
    }

    /// <summary>
    /// Save is enabled directly so it becomes active without waiting for UpdateButtons.
    /// </summary>
    private void MarkChanged()
    {
        bool flag = this.isLoading;
        if (!flag)
        {
            this.btSave.Enabled = true;
            this.hasChanges = true;
        }
    }

    private void cbRunAsService_CheckedChanged(object sender, EventArgs e)
    {
        this.MarkChanged();
    }

    private void notifyIconApplication_DoubleClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Only when run-as-service is checked: an installed service named REMOTING_SERVICE_NAME in any
    /// state other than Stopped, including pending states, marks the form as running.
    /// </summary>
    private void notifyIconApplication_MouseUp(object sender, MouseEventArgs e)
    {
        bool flag = this.cbRunAsService.Checked;
        if (!flag)
        {
            return;
        }
        ServiceController[] services = ServiceController.GetServices();
        int index = 0;
        ServiceController service;
        while (index < services.Length)
        {
            service = services[index];
            // Equals is an ordinal, case-sensitive comparison, so the name must match exactly.
            flag = !service.ServiceName.Equals(EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME) || service.Status == ServiceControllerStatus.Stopped;
            if (!flag)
            {
                this.MarkServiceRunning();
                break;
            }
            else
            {
                index++;
                continue;
            }
        }
    }

    /// <summary>
    /// Except at Windows shutdown, closing only hides the window and cancels the close. The form
    /// goes away otherwise only through Dispose, from Exit or from OnStoppedForExit.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // The as cast yields null for any other argument type, and such a close is cancelled like
        // a user close.
        FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
        if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
        {
            base.OnClosing(e);
            return;
        }

        // Hiding and cancelling keep the form and its tray icon alive.
        this.Hide();
        this.ShowInTaskbar = false;
        e.Cancel = true;
        base.OnClosing(e);
    }

    /// <summary>
    /// Exposes the inner text box's TextChanged through AddTextChanged; several handlers can be
    /// combined.
    /// </summary>
    private sealed class NotifyingNumericUpDown : NumericUpDown
    {
        private EventHandler textChanged;

        public void AddTextChanged(EventHandler handler)
        {
            this.textChanged = (EventHandler)Delegate.Combine(this.textChanged, handler);
        }

        /// <summary>
        /// Raised on every edit of the text, before the base class handles it.
        /// </summary>
        protected override void OnTextBoxTextChanged(object source, EventArgs e)
        {
            bool flag = this.textChanged == null;
            if (!flag)
            {
                this.textChanged(source, e);
            }
            base.OnTextBoxTextChanged(source, e);
        }
    }

    /// <summary>
    /// Creates the manager for the "RemotingForm" resources of this assembly on first call and
    /// returns the same instance afterwards.
    /// </summary>
    internal static System.Resources.ResourceManager GetResources()
    {
        System.Resources.ResourceManager result;
        bool flag = resourceManager == null;
        if (flag)
        {
            resourceManager = new System.Resources.ResourceManager("RemotingForm", typeof(RemotingForm).Assembly);
        }
        result = resourceManager;
        return result;
    }
}
}
