/*
 * Hosts a tray-resident window that starts, restarts and stops a listener host and shows its trace
 * output. Toolbar and tray-menu clicks lead to StartService, StopService or RestartService. These
 * mark the form busy and hand the listener host to a ListenerManagerTask, which runs the blocking
 * call on a worker thread and uses Invoke to run a success or failure callback on the UI thread.
 * Those callbacks update the shared flags serviceRunning, serviceBusy and serviceEnabled, and
 * UpdateControlStatus sets the start, restart, stop and save controls from them. A timer moves
 * lines collected by the pbS trace listener into a status box capped at 1000 lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Windows.Forms;

namespace rno150J
{
	/// <summary>
	/// A class that handles Options.
	/// </summary>
	internal class pbK : Form
	{
		private ToolStrip		   toolStrip1;
		private ToolStripButton		btStart;
		private ToolStripButton		btRestart;
		private ToolStripButton		btStop;
		private ToolStripSeparator	  toolStripSeparator3;
		private ToolStripButton		btSave;
		private ToolStripSeparator	  toolStripSeparator1;
		private ToolStripButton		btExit;
		private ToolStripButton		btHelp;
		private StatusStrip			statusStrip1;
		private ToolStripStatusLabel	lbStatusLabel;
		private TabControl			 tabControl1;
		private TabPage				tabService;
		private TabPage				tabOther;
		private GroupBox			   boxService1;
		private CheckBox			   cbRunAsService;
		private GroupBox			   boxService2;
		private RichTextBox			tbServiceStatus;
		private GroupBox			   boxOther1;
		private TextBox				tbLogFile;
		private CheckBox			   cbLogToFile;
		private Label				  lbFileLabel;
		private Label				  label12;
		private Button				 btBrowseLogFile;
		private ContextMenu			menuNotify;
		private MenuItem			   menuStartApplication;
		private MenuItem			   menuSeparator1;
		private MenuItem			   menuStartServer;
		private MenuItem			   menuRestartServer;
		private MenuItem			   menuStopServer;
		private MenuItem			   menuItem5;
		private MenuItem			   menuServerOptions;
		private MenuItem			   menuHelp;
		private MenuItem			   menuSeparator2;
		private MenuItem			   menuExit;
		private NotifyIcon			 notifyIcon1;
		private Label				  lbDeleteLog;
		private NotifyingNumericUpDown tbDeleteLogDays;
		private CheckBox			   cbDeleteLog;
		private Label				  lbRotateLog;
		private NotifyingNumericUpDown tbRotateLogDays;
		private CheckBox			   cbRotateLog;
		private Timer				  timer1;
		private ComboBox			   cbLogMode;
		/// <summary>
		/// Built by InitializeService, and replaced only while no service is running. Every start
		/// and stop task works on whichever instance is stored here when the task is created.
		/// </summary>
		private IListenerHost					 listenerManager;
		private ContextMenuStrip		menuStatus;
		private ToolStripMenuItem	   menuCopyStatus;
		private ToolStripMenuItem	   menuClearStatus;
		private TabPage				 tabRemoting;
		private pbY					 bvPanel;
		private pbq					 tcPanel;
		private pbR					 csPanel;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Whether the user wants the service up. Start sets it, and Stop or a non-restart stop
		/// callback clears it. RestartService and OnSaveClick use it to choose between a
		/// stop-then-start cycle and a plain start or re-initialisation.
		/// </summary>
		private bool					serviceEnabled  = true;
		/// <summary>
		/// Reusable 1000-slot buffer that OnTimerTick copies the newest status lines into when the
		/// box overflows.
		/// </summary>
		private string[]				statusLines     = new string[1000];
		/// <summary>
		/// The parameterless constructor passes null, which overwrites this empty default, so the
		/// listener host constructors may receive null.
		/// </summary>
		private string[]				commandLineArgs = new string[0];
		private bool					serviceRunning  = false;
		/// <summary>
		/// True between a Begin*Task call and its completion callback. While it is set, start,
		/// restart, stop and the server options menu are disabled.
		/// </summary>
		private bool					serviceBusy     = false;
		private bool					settingsDirty   = false;
		/// <summary>
		/// Suppresses SettingsChanged so that filling controls from stored values does not mark the
		/// form dirty.
		/// </summary>
		private bool					loadingSettings = false;
		private static global::System.Resources.ResourceManager resourceManager;

		public pbK()
			: this((string[])null)
		{
		}

		/// <summary>
		/// Each setup stage is wrapped separately, so a failure in one is logged and the other
		/// still runs. The form is always constructed.
		/// </summary>
		public pbK(string[] sArgs)
		{
			InitializeComponent();

			commandLineArgs = sArgs;

			try
			{
				InitializeControls();
			}
			catch (Exception exception)
			{
				ReportError("Initialize", XTv.c(exception));
			}

			try
			{
				LoadSettings();
			}
			catch (Exception exception)
			{
				ReportError("LoadSettings", XTv.c(exception));
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				OutputWindow();

				InitializeService();

				bool bIsValid = IsValidSettings();

				if (!bIsValid)
				{
					return;
				}

				// Only a pbD host is asked through RP() whether a listener is already up. For any
				// other host type, serviceRunning keeps its false default and a start is
				// attempted.
				if (listenerManager is pbD)
				{
					serviceRunning = listenerManager.RP();
				}

				if (!serviceRunning)
				{
					// onLoad routes success to OnServiceStartedOnLoad rather than
					// OnServiceStarted, so the load path has its own completion hook.
					StartService(onLoad: true, restart: false);
				}
				else
				{
					// A listener that is already running skips the start task and goes straight to
					// the same UI update a successful start would do.
					OnServiceStartedOnLoad();
				}
			}
			catch (Exception ex)
			{
				ReportError("Service", XTv.c(ex));
			}

			base.OnLoad(e);
		}

		/// <summary>
		/// Lazily creates one shared ResourceManager over the "RemotingForm" resources in this
		/// assembly. The null check has no lock, so two threads arriving first could each build
		/// one.
		/// </summary>
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				global::System.Resources.ResourceManager result;

				if (resourceManager == null)
				{
					resourceManager = new global::System.Resources.ResourceManager("RemotingForm", typeof(pbK).Assembly);
				}

				result = resourceManager;

				return result;
			}
		}

		#region Controls

		private void InitializeComponent()
		{
			//
			//InitializeComponent
			//

			this.components = new System.ComponentModel.Container();
			this.toolStrip1 = new ToolStrip();
			this.btStart = new ToolStripButton();
			this.btRestart = new ToolStripButton();
			this.btStop = new ToolStripButton();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.btSave = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.btExit = new ToolStripButton();
			this.btHelp = new ToolStripButton();
			this.statusStrip1 = new StatusStrip();
			this.lbStatusLabel = new ToolStripStatusLabel();
			this.tabControl1 = new TabControl();
			this.tabService = new TabPage();
			this.boxService2 = new GroupBox();
			this.tbServiceStatus = new RichTextBox();
			this.menuStatus = new ContextMenuStrip(this.components);
			this.menuCopyStatus = new ToolStripMenuItem();
			this.menuClearStatus = new ToolStripMenuItem();
			this.boxService1 = new GroupBox();
			this.cbRunAsService = new CheckBox();
			this.tabOther = new TabPage();
			this.boxOther1 = new GroupBox();
			this.lbDeleteLog = new Label();
			this.tbDeleteLogDays = new NotifyingNumericUpDown();
			this.cbDeleteLog = new CheckBox();
			this.lbRotateLog = new Label();
			this.tbRotateLogDays = new NotifyingNumericUpDown();
			this.cbRotateLog = new CheckBox();
			this.tbLogFile = new TextBox();
			this.cbLogToFile = new CheckBox();
			this.lbFileLabel = new Label();
			this.label12 = new Label();
			this.btBrowseLogFile = new Button();
			this.cbLogMode = new ComboBox();
			this.menuNotify = new ContextMenu();
			this.menuStartApplication = new MenuItem();
			this.menuSeparator1 = new MenuItem();
			this.menuStartServer = new MenuItem();
			this.menuRestartServer = new MenuItem();
			this.menuStopServer = new MenuItem();
			this.menuItem5 = new MenuItem();
			this.menuServerOptions = new MenuItem();
			this.menuHelp = new MenuItem();
			this.menuSeparator2 = new MenuItem();
			this.menuExit = new MenuItem();
			this.notifyIcon1 = new NotifyIcon(this.components);
			this.timer1 = new Timer(this.components);
			this.tabRemoting = new TabPage();
			this.tcPanel = new pbq();
			this.bvPanel = new pbY();
			this.csPanel = new pbR();
			this.toolStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabService.SuspendLayout();
			this.boxService2.SuspendLayout();
			this.menuStatus.SuspendLayout();
			this.boxService1.SuspendLayout();
			this.tabOther.SuspendLayout();
			this.boxOther1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbDeleteLogDays)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbRotateLogDays)).BeginInit();
			this.tabRemoting.SuspendLayout();
			this.SuspendLayout();

			//
			//toolStrip1
			//

			this.toolStrip1.Items.AddRange( new ToolStripItem[] {
			this.btStart,
			this.btRestart,
			this.btStop,
			this.toolStripSeparator3,
			this.btSave,
			this.toolStripSeparator1,
			this.btExit,
			this.btHelp});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "j";
			this.toolStrip1.Size = new System.Drawing.Size(629, 25);
			this.toolStrip1.TabIndex = 39;
			this.toolStrip1.Text = "toolStrip1";

			//
			//btStart
			//

			this.btStart.Image = (System.Drawing.Image)(ResourceManager.GetObject("btStart_Image"));
			this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStart.Name = "btStart";
			this.btStart.Size = new System.Drawing.Size(51, 22);
			this.btStart.Tag = "Start";
			this.btStart.Text = ResourceManager.GetString("btStart_Text");

			//
			//btRestart
			//

			this.btRestart.Enabled = false;
			this.btRestart.Image = (System.Drawing.Image)(ResourceManager.GetObject("btRestart_Image"));
			this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btRestart.Name = "btRestart";
			this.btRestart.Size = new System.Drawing.Size(63, 22);
			this.btRestart.Tag = "Restart";
			this.btRestart.Text = ResourceManager.GetString("btRestart_Text");

			//
			//btStop
			//

			this.btStop.Enabled = false;
			this.btStop.Image = (System.Drawing.Image)(ResourceManager.GetObject("btStop_Image"));
			this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStop.Name = "btStop";
			this.btStop.Size = new System.Drawing.Size(51, 22);
			this.btStop.Tag = "Stop";
			this.btStop.Text = ResourceManager.GetString("btStop_Text");

			//
			//toolStripSeparator3
			//

			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);

			//
			//btSave
			//

			this.btSave.Enabled = false;
			this.btSave.Image = (System.Drawing.Image)(ResourceManager.GetObject("btSave_Image"));
			this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(100, 22);
			this.btSave.Tag = "Save Changes";
			this.btSave.Text = ResourceManager.GetString("btSave_Text");

			//
			//toolStripSeparator1
			//

			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);

			//
			//btExit
			//

			this.btExit.Image = (System.Drawing.Image)(ResourceManager.GetObject("btExit_Image"));
			this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(45, 22);
			this.btExit.Tag = "Exit";
			this.btExit.Text = ResourceManager.GetString("btExit_Text");

			//
			//btHelp
			//

			this.btHelp.Alignment = ToolStripItemAlignment.Right;
			this.btHelp.Image = (System.Drawing.Image)(ResourceManager.GetObject("btHelp_Image"));
			this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(52, 22);
			this.btHelp.Tag = "Help";
			this.btHelp.Text = ResourceManager.GetString("btHelp_Text");

			//
			//statusStrip1
			//

			this.statusStrip1.Items.AddRange( new ToolStripItem[] {
			this.lbStatusLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 434);
			this.statusStrip1.Name = "x";
			this.statusStrip1.Size = new System.Drawing.Size(629, 22);
			this.statusStrip1.TabIndex = 41;
			this.statusStrip1.Text = "statusStrip1";

			//
			//lbStatusLabel
			//

			this.lbStatusLabel.Name = "lbStatusLabel";
			this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
			this.lbStatusLabel.Text = ResourceManager.GetString("lbStatusLabel_Text");

			//
			//tabControl1
			//

			this.tabControl1.Controls.Add(this.tabRemoting);
			this.tabControl1.Controls.Add(this.tabService);
			this.tabControl1.Controls.Add(this.tabOther);
			this.tabControl1.Dock = DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 25);
			this.tabControl1.Name = "g";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(629, 409);
			this.tabControl1.TabIndex = 42;

			//
			//tabService
			//

			this.tabService.Controls.Add(this.boxService2);
			this.tabService.Controls.Add(this.boxService1);
			this.tabService.Location = new System.Drawing.Point(4, 22);
			this.tabService.Name = "e";
			this.tabService.Padding = new Padding(3);
			this.tabService.Size = new System.Drawing.Size(621, 383);
			this.tabService.TabIndex = 0;
			this.tabService.Text = ResourceManager.GetString("tabService_Text");
			this.tabService.UseVisualStyleBackColor = true;

			//
			//boxService2
			//

			this.boxService2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.boxService2.Controls.Add(this.tbServiceStatus);
			this.boxService2.Location = new System.Drawing.Point(8, 64);
			this.boxService2.Name = "n";
			this.boxService2.Size = new System.Drawing.Size(605, 313);
			this.boxService2.TabIndex = 1;
			this.boxService2.TabStop = false;
			this.boxService2.Text = ResourceManager.GetString("boxService2_Text");

			//
			//tbServiceStatus
			//

			this.tbServiceStatus.BackColor = System.Drawing.SystemColors.Window;
			this.tbServiceStatus.ContextMenuStrip = this.menuStatus;
			this.tbServiceStatus.Dock = DockStyle.Fill;
			this.tbServiceStatus.Location = new System.Drawing.Point(3, 16);
			this.tbServiceStatus.Name = "s";
			this.tbServiceStatus.ReadOnly = true;
			this.tbServiceStatus.Size = new System.Drawing.Size(599, 294);
			this.tbServiceStatus.TabIndex = 0;
			this.tbServiceStatus.TabStop = false;
			this.tbServiceStatus.Text = "";

			//
			//menuStatus
			//

			this.menuStatus.Items.AddRange(new ToolStripItem[] { this.menuCopyStatus, this.menuClearStatus });
			this.menuStatus.Name = "QV";
			this.menuStatus.Size = new System.Drawing.Size(103, 48);

			//
			//menuCopyStatus
			//

			this.menuCopyStatus.Name = "menuCopyStatus";
			this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
			this.menuCopyStatus.Text = ResourceManager.GetString("menuCopyStatus_Text");

			//
			//menuClearStatus
			//

			this.menuClearStatus.Name = "menuClearStatus";
			this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
			this.menuClearStatus.Text = ResourceManager.GetString("menuClearStatus_Text");

			//
			//boxService1
			//

			this.boxService1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.boxService1.Controls.Add(this.cbRunAsService);
			this.boxService1.Location = new System.Drawing.Point(8, 8);
			this.boxService1.Name = "c";
			this.boxService1.Size = new System.Drawing.Size(605, 50);
			this.boxService1.TabIndex = 0;
			this.boxService1.TabStop = false;
			this.boxService1.Text = ResourceManager.GetString("boxService1_Text");

			//
			//cbRunAsService
			//

			this.cbRunAsService.AutoSize = true;
			this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
			this.cbRunAsService.Name = "R";
			this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
			this.cbRunAsService.TabIndex = 0;
			this.cbRunAsService.Text = ResourceManager.GetString("cbRunAsService_Text");
			this.cbRunAsService.UseVisualStyleBackColor = true;

			//
			//tabOther
			//

			this.tabOther.Controls.Add(this.boxOther1);
			this.tabOther.Location = new System.Drawing.Point(4, 22);
			this.tabOther.Name = "o";
			this.tabOther.Size = new System.Drawing.Size(621, 383);
			this.tabOther.TabIndex = 3;
			this.tabOther.Text = ResourceManager.GetString("tabOther_Text");
			this.tabOther.UseVisualStyleBackColor = true;

			//
			//boxOther1
			//

			this.boxOther1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.boxOther1.Controls.Add(this.lbDeleteLog);
			this.boxOther1.Controls.Add(this.tbDeleteLogDays);
			this.boxOther1.Controls.Add(this.cbDeleteLog);
			this.boxOther1.Controls.Add(this.lbRotateLog);
			this.boxOther1.Controls.Add(this.tbRotateLogDays);
			this.boxOther1.Controls.Add(this.cbRotateLog);
			this.boxOther1.Controls.Add(this.tbLogFile);
			this.boxOther1.Controls.Add(this.cbLogToFile);
			this.boxOther1.Controls.Add(this.lbFileLabel);
			this.boxOther1.Controls.Add(this.label12);
			this.boxOther1.Controls.Add(this.btBrowseLogFile);
			this.boxOther1.Controls.Add(this.cbLogMode);
			this.boxOther1.Location = new System.Drawing.Point(8, 8);
			this.boxOther1.Name = "f";
			this.boxOther1.Size = new System.Drawing.Size(605, 166);
			this.boxOther1.TabIndex = 1;
			this.boxOther1.TabStop = false;
			this.boxOther1.Text = ResourceManager.GetString("boxOther1_Text");

			//
			//lbDeleteLog
			//

			this.lbDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.lbDeleteLog.AutoSize = true;
			this.lbDeleteLog.Location = new System.Drawing.Point(295, 136);
			this.lbDeleteLog.Name = "VK";
			this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
			this.lbDeleteLog.TabIndex = 11;
			this.lbDeleteLog.Text = ResourceManager.GetString("lbDeleteLog_Text");

			//
			//tbDeleteLogDays
			//

			this.tbDeleteLogDays.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.tbDeleteLogDays.Location = new System.Drawing.Point(235, 134);
			this.tbDeleteLogDays.Margin = new Padding(0, 3, 0, 3);
			this.tbDeleteLogDays.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
			this.tbDeleteLogDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.tbDeleteLogDays.Name = "Vg";
			this.tbDeleteLogDays.Size = new System.Drawing.Size(57, 20);
			this.tbDeleteLogDays.TabIndex = 10;
			this.tbDeleteLogDays.Value = new decimal(new int[] { 1, 0, 0, 0 });

			//
			//cbDeleteLog
			//

			this.cbDeleteLog.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cbDeleteLog.AutoSize = true;
			this.cbDeleteLog.Location = new System.Drawing.Point(90, 135);
			this.cbDeleteLog.Margin = new Padding(3, 3, 0, 3);
			this.cbDeleteLog.Name = "Ve";
			this.cbDeleteLog.Size = new System.Drawing.Size(145, 17);
			this.cbDeleteLog.TabIndex = 9;
			this.cbDeleteLog.Text = ResourceManager.GetString("cbDeleteLog_Text");
			this.cbDeleteLog.UseVisualStyleBackColor = true;

			//
			//lbRotateLog
			//

			this.lbRotateLog.AutoSize = true;
			this.lbRotateLog.Location = new System.Drawing.Point(194, 110);
			this.lbRotateLog.Name = "Vo";
			this.lbRotateLog.Size = new System.Drawing.Size(29, 13);
			this.lbRotateLog.TabIndex = 8;
			this.lbRotateLog.Text = "days";

			//
			//tbRotateLogDays
			//

			this.tbRotateLogDays.Location = new System.Drawing.Point(135, 108);
			this.tbRotateLogDays.Margin = new Padding(0, 3, 0, 3);
			this.tbRotateLogDays.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
			this.tbRotateLogDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.tbRotateLogDays.Name = "Vc";
			this.tbRotateLogDays.Size = new System.Drawing.Size(56, 20);
			this.tbRotateLogDays.TabIndex = 7;
			this.tbRotateLogDays.Value = new decimal(new int[] { 1, 0, 0, 0 });

			//
			//cbRotateLog
			//

			this.cbRotateLog.AutoSize = true;
			this.cbRotateLog.Location = new System.Drawing.Point(10, 109);
			this.cbRotateLog.Margin = new Padding(3, 3, 0, 3);
			this.cbRotateLog.Name = "VR";
			this.cbRotateLog.Size = new System.Drawing.Size(125, 17);
			this.cbRotateLog.TabIndex = 6;
			this.cbRotateLog.Text = ResourceManager.GetString("cbRotateLog_Text");
			this.cbRotateLog.UseVisualStyleBackColor = true;

			//
			//tbLogFile
			//

			this.tbLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbLogFile.BackColor = System.Drawing.SystemColors.Window;
			this.tbLogFile.Location = new System.Drawing.Point(73, 79);
			this.tbLogFile.Name = "p";
			this.tbLogFile.Size = new System.Drawing.Size(492, 20);
			this.tbLogFile.TabIndex = 4;
			this.tbLogFile.TabStop = false;

			//
			//cbLogToFile
			//

			this.cbLogToFile.AutoSize = true;
			this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
			this.cbLogToFile.Name = "m";
			this.cbLogToFile.Size = new System.Drawing.Size(112, 17);
			this.cbLogToFile.TabIndex = 2;
			this.cbLogToFile.Text = ResourceManager.GetString("cbLogToFile_Text");
			this.cbLogToFile.UseVisualStyleBackColor = true;

			//
			//lbFileLabel
			//

			this.lbFileLabel.AutoSize = true;
			this.lbFileLabel.Location = new System.Drawing.Point(41, 82);
			this.lbFileLabel.Name = "B";
			this.lbFileLabel.Size = new System.Drawing.Size(26, 13);
			this.lbFileLabel.TabIndex = 3;
			this.lbFileLabel.Text = ResourceManager.GetString("fileLabel_Text");

			//
			//label12
			//

			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(9, 22);
			this.label12.Name = "d";
			this.label12.Size = new System.Drawing.Size(58, 13);
			this.label12.TabIndex = 0;
			this.label12.Text = ResourceManager.GetString("label12_Text");

			//
			//btBrowseLogFile
			//

			this.btBrowseLogFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btBrowseLogFile.Location = new System.Drawing.Point(571, 77);
			this.btBrowseLogFile.Name = "w";
			this.btBrowseLogFile.Size = new System.Drawing.Size(28, 22);
			this.btBrowseLogFile.TabIndex = 5;
			this.btBrowseLogFile.Text = ResourceManager.GetString("btBrowerLogFile_Text");
			this.btBrowseLogFile.UseVisualStyleBackColor = true;

			//
			//cbLogMode
			//

			this.cbLogMode.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbLogMode.FormattingEnabled = true;
			this.cbLogMode.Location = new System.Drawing.Point(73, 19);
			this.cbLogMode.Name = "Vs";
			this.cbLogMode.Size = new System.Drawing.Size(153, 21);
			this.cbLogMode.TabIndex = 1;

			//
			//menuNotify
			//

			this.menuNotify.MenuItems.AddRange(new MenuItem[] { this.menuStartApplication, this.menuSeparator1, this.menuStartServer, this.menuRestartServer, this.menuStopServer, this.menuItem5, this.menuServerOptions, this.menuHelp, this.menuSeparator2, this.menuExit });

			//
			//menuStartApplication
			//

			this.menuStartApplication.DefaultItem = true;
			this.menuStartApplication.Index = 0;
			this.menuStartApplication.Text = ResourceManager.GetString("menubtStartApplication_Text");

			//
			//menuSeparator1
			//

			this.menuSeparator1.Index = 1;
			this.menuSeparator1.Text = "-";

			//
			//menuStartServer
			//

			this.menuStartServer.Index = 2;
			this.menuStartServer.Text = ResourceManager.GetString("menubtStartServer_Text");

			//
			//menuRestartServer
			//

			this.menuRestartServer.Enabled = false;
			this.menuRestartServer.Index = 3;
			this.menuRestartServer.Text = ResourceManager.GetString("menubtRestartServer_Text");

			//
			//menuStopServer
			//

			this.menuStopServer.Enabled = false;
			this.menuStopServer.Index = 4;
			this.menuStopServer.Text = ResourceManager.GetString("menubtStopServer_Text");

			//
			//menuItem5
			//

			this.menuItem5.Index = 5;
			this.menuItem5.Text = ResourceManager.GetString("menuItem5_Text");

			//
			//menuServerOptions
			//

			this.menuServerOptions.Index = 6;
			this.menuServerOptions.Text = ResourceManager.GetString("menubtServerOptions_Text");

			//
			//menuHelp
			//

			this.menuHelp.Index = 7;
			this.menuHelp.Text = ResourceManager.GetString("menubtHelp_Text");

			//
			//menuSeparator2
			//

			this.menuSeparator2.Index = 8;
			this.menuSeparator2.Text = "-";

			//
			//menuExit
			//

			this.menuExit.Index = 9;
			this.menuExit.Text = ResourceManager.GetString("menubtExit_Text");

			//
			//notifyIcon1
			//

			this.notifyIcon1.ContextMenu = this.menuNotify;
			this.notifyIcon1.Text = ResourceManager.GetString("notifyIconApplication_Text");
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new EventHandler(this.OnNotifyIconDoubleClick);
			this.notifyIcon1.MouseUp += new MouseEventHandler(this.OnNotifyIconMouseUp);

			//
			//timer1
			//

			this.timer1.Enabled = true;

			//
			//tabRemoting
			//

			this.tabRemoting.Controls.Add(this.csPanel);
			this.tabRemoting.Controls.Add(this.tcPanel);
			this.tabRemoting.Controls.Add(this.bvPanel);
			this.tabRemoting.Location = new System.Drawing.Point(4, 22);
			this.tabRemoting.Name = "Qa";
			this.tabRemoting.Padding = new Padding(3);
			this.tabRemoting.Size = new System.Drawing.Size(621, 383);
			this.tabRemoting.TabIndex = 4;
			this.tabRemoting.Text = ResourceManager.GetString("tabRemoting_Text");
			this.tabRemoting.UseVisualStyleBackColor = true;

			//
			//tcPanel
			//

			this.tcPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tcPanel.Location = new System.Drawing.Point(8, 5);
			this.tcPanel.Margin = new Padding(0);
			this.tcPanel.Name = "Qu";
			this.tcPanel.Size = new System.Drawing.Size(606, 107);
			this.tcPanel.TabIndex = 1;

			//
			//bvPanel
			//

			this.bvPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bvPanel.Location = new System.Drawing.Point(8, 115);
			this.bvPanel.Name = "QL";
			this.bvPanel.Size = new System.Drawing.Size(606, 263);
			this.bvPanel.TabIndex = 0;

			//
			//csPanel
			//

			this.csPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.csPanel.Location = new System.Drawing.Point(8, 5);
			this.csPanel.Margin = new Padding(0);
			this.csPanel.Name = "QT";
			this.csPanel.Size = new System.Drawing.Size(606, 107);
			this.csPanel.TabIndex = 2;

			//
			//RemotingForm
			//

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(629, 456);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStrip1);
			this.Icon = (System.Drawing.Icon)(ResourceManager.GetObject("$this.Icon"));
			this.Name = "pbK";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.SQL_DRIVER_NAME;
			this.WindowState = FormWindowState.Minimized;
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabService.ResumeLayout(false);
			this.boxService2.ResumeLayout(false);
			this.menuStatus.ResumeLayout(false);
			this.boxService1.ResumeLayout(false);
			this.boxService1.PerformLayout();
			this.tabOther.ResumeLayout(false);
			this.boxOther1.ResumeLayout(false);
			this.boxOther1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbDeleteLogDays)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbRotateLogDays)).EndInit();
			this.tabRemoting.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void InitializeControls()
		{
			// Fills the log-mode list with every TraceLevel name, in enum order, so an index in
			// cbLogMode matches the enum's declaration order.
			this.notifyIcon1.Icon = (Icon)(ResourceManager.GetObject("$this.Icon"));
			this.cbLogMode.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));

			// Handlers are attached only after InitializeComponent has set initial values, so the
			// designer setup does not fire SettingsChanged.
			this.AttachEvents();
		}

		private static void OutputWindow()
		{
			// Removing first means a repeated call swaps the existing pbS listener instead of
			// adding a second one that would duplicate every status line.
			RemoveOutputWindow();

			Trace.Listeners.Add(new pbS());
		}

		private static void RemoveOutputWindow()
		{
			// Closes and removes only the first pbS found. The loop breaks right after RemoveAt,
			// so the shifted indices are never used.
			for (int i = 0; i < Trace.Listeners.Count; i++)
			{
				if (Trace.Listeners[i] is pbS)
				{
					Trace.Listeners[i].Close();
					Trace.Listeners.RemoveAt(i);
					break;
				}
			}
		}

		private void AttachEvents()
		{
			// timer1 is already enabled in InitializeComponent with the default WinForms interval.
			// From this point each tick drains the queued trace lines.
			this.timer1.Tick += new EventHandler(this.OnTimerTick);
			// Each tray menu item and its matching toolbar button share one handler, so both paths
			// go through the same start, restart and stop logic.
			this.menuStartServer.Click += new EventHandler(this.OnStartClick);
			this.menuRestartServer.Click += new EventHandler(this.OnRestartClick);
			this.menuStopServer.Click += new EventHandler(this.OnStopClick);
			this.menuServerOptions.Click += new EventHandler(this.OnServerOptionsClick);
			this.menuExit.Click += new EventHandler(this.OnExitClick);
			this.menuHelp.Click += new EventHandler(this.OnHelpClick);
			this.menuStartApplication.Click += new EventHandler(this.OnStartApplicationClick);
			this.btStart.Click += new EventHandler(this.OnStartClick);
			this.btRestart.Click += new EventHandler(this.OnRestartClick);
			this.btStop.Click += new EventHandler(this.OnStopClick);
			this.btSave.Click += new EventHandler(this.OnSaveClick);
			this.btExit.Click += new EventHandler(this.OnExitClick);
			this.btHelp.Click += new EventHandler(this.OnHelpClick);
			this.cbRunAsService.CheckedChanged += new EventHandler(this.OnRunAsServiceCheckedChanged);
			this.menuCopyStatus.Click += new EventHandler(this.OnCopyStatusClick);
			this.menuClearStatus.Click += new EventHandler(this.OnClearStatusClick);
			this.cbLogMode.SelectedIndexChanged += new EventHandler(this.OnLogModeSelectedIndexChanged);
			this.cbLogToFile.CheckedChanged += new EventHandler(this.OnLogToFileCheckedChanged);
			this.tbLogFile.TextChanged += new EventHandler(this.OnLogFileTextChanged);
			this.btBrowseLogFile.Click += new EventHandler(this.OnBrowseLogFileClick);
			this.cbRotateLog.CheckedChanged += new EventHandler(this.OnRotateLogCheckedChanged);
			// These use the custom TextBoxTextChanged event rather than ValueChanged, so typing in
			// the day box marks settings dirty before the value is committed.
			this.tbRotateLogDays.TextBoxTextChanged += new EventHandler(this.OnRotateLogDaysTextChanged);
			this.cbDeleteLog.CheckedChanged += new EventHandler(this.OnDeleteLogCheckedChanged);
			this.tbDeleteLogDays.TextBoxTextChanged += new EventHandler(this.OnDeleteLogDaysTextChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Events

		// Logging

		private void OnTimerTick(object sender, EventArgs e)
		{
			// pbS.c() returns the lines gathered since the last tick. Each one is appended and the
			// box is trimmed after every append.
			IList<String> aLines = pbS.c();

			foreach (String sLine in aLines)
			{
				this.tbServiceStatus.AppendText(sLine + Environment.NewLine);

				// Worked example: after an append, the box holds 1003 lines, so iLines is -3.
				// Array.Copy then starts at index 3 and takes 1000 lines into statusLines, keeping
				// the newest 1000.
				int iLines = 1000 - this.tbServiceStatus.Lines.Length;

				if (iLines < 0)
				{
					Array.Copy(this.tbServiceStatus.Lines, -iLines, this.statusLines, 0, 1000);
					this.tbServiceStatus.Lines = this.statusLines;
				}

				// Selecting the last character and scrolling to it keeps the newest line in view
				// after every append.
				this.tbServiceStatus.SelectionStart = this.tbServiceStatus.TextLength - 1;
				this.tbServiceStatus.SelectionLength = 1;
				this.tbServiceStatus.ScrollToCaret();
			}
		}

		// Tab Service

		private void OnStartApplicationClick(object sender, EventArgs e)
		{
		}

		private void OnStartClick(object sender, EventArgs e)
		{
			this.serviceEnabled = true;
			this.StartService(onLoad: false, restart: false);
		}

		private void OnRestartClick(object sender, EventArgs e)
		{
			this.RestartService();
		}

		private void OnStopClick(object sender, EventArgs e)
		{
			this.serviceEnabled = false;
			this.StopService(exit: false);
		}

		/// <summary>
		/// A successful save either restarts a wanted service so it picks up the new settings, or
		/// re-creates the listener host while stopped. The control state is then refreshed.
		/// </summary>
		private void OnSaveClick(object sender, EventArgs e)
		{
			if (this.SaveSettingsWithChecking())
			{
				if (this.serviceEnabled)
				{
					this.RestartService();
				}
				else
				{
					this.InitializeService();
				}

				this.UpdateControlStatus();
			}
		}

		// Form

		private void OnExitClick(object sender, EventArgs e)
		{
			// When confirmed, a running pGU host is stopped first, and the form is disposed from
			// the stop callback. In every other case the form is disposed at once.
			if (ShowQuestion(this, ResourceManager.GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
			{
				if (this.listenerManager is pGU && this.listenerManager.RP())
				{
					this.StopService(exit: true);
				}
				else
				{
					base.Dispose();
				}
			}
		}

		private void OnHelpClick(object sender, EventArgs e)
		{
			// Process.Start opens the MESSAGE_HELP resource string through the shell.
			Process.Start(ResourceManager.GetString("MESSAGE_HELP"));
		}

		// Tab Other

		private void OnServerOptionsClick(object sender, EventArgs e)
		{
			this.ShowForm();
		}

		// Notify Icon

		private void OnNotifyIconDoubleClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Runs only when run-as-service is checked. Finding the named Windows service in any state
		/// other than Stopped marks the form as running. Not finding it leaves the current state
		/// unchanged.
		/// </summary>
		private void OnNotifyIconMouseUp(object sender, MouseEventArgs e)
		{
			// Reset Service Status
			if (this.cbRunAsService.Checked)
			{
				ServiceController[] services = ServiceController.GetServices();

				for (int i = 0; i < services.Length; i += 1)
				{
					var service = services[i];

					if (service.ServiceName.Equals(EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME) &&
						service.Status != ServiceControllerStatus.Stopped)
					{
						this.OnServiceFound();
						break;
					}
				}
			}
		}

		#endregion

		private void OnRunAsServiceCheckedChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
		}

		private void OnCopyStatusClick(object sender, EventArgs e)
		{
			// Copies the selection if there is one, or else the whole log. An empty log clears the
			// clipboard so a stale copy is not pasted.
			if (this.tbServiceStatus.SelectedText.Length > 0)
			{
				Clipboard.SetText(this.tbServiceStatus.SelectedText);
			}
			else if (this.tbServiceStatus.Text.Length > 0)
			{
				Clipboard.SetText(this.tbServiceStatus.Text);
			}
			else
			{
				Clipboard.Clear();
			}
		}

		private void OnClearStatusClick(object sender, EventArgs e)
		{
			if (ShowQuestion(this, Messages.ConfirmClearLogs, MessageBoxButtons.YesNo, DialogResult.Yes))
			{
				this.tbServiceStatus.Text = "";
			}
		}

		private void OnLogModeSelectedIndexChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
		}

		private void OnLogToFileCheckedChanged(object sender, EventArgs e)
		{
			// Mirroring the log-to-file state onto the rotate and delete boxes raises their own
			// CheckedChanged handlers whenever their values actually change.
			this.cbRotateLog.Checked = this.cbLogToFile.Checked;
			this.cbDeleteLog.Checked = this.cbLogToFile.Checked;

			this.SettingsChanged();
			this.EnableLogControls();
		}

		private void OnLogFileTextChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
		}

		private void OnBrowseLogFileClick(object sender, EventArgs e)
		{
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();

			// Path.GetDirectoryName returns null or empty for a root or a bare file name. The next
			// check then falls back to the current directory.
			if (!String.IsNullOrEmpty(this.tbLogFile.Text))
			{
				saveFileDialog.InitialDirectory = Path.GetDirectoryName(this.tbLogFile.Text);
			}

			if (String.IsNullOrEmpty(saveFileDialog.InitialDirectory))
			{
				saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
			}

			// CreatePrompt asks before naming a file that does not exist. CheckFileExists is
			// false, so a new log file can still be chosen, while CheckPathExists requires its
			// folder to exist.
			saveFileDialog.CreatePrompt = true;
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.DefaultExt = "*.txt";
			saveFileDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			saveFileDialog.FilterIndex = 0;

			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				this.tbLogFile.Text = saveFileDialog.FileName;
				this.SettingsChanged();
			}
		}

		private void OnRotateLogCheckedChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
			this.EnableLogControls();
		}

		private void OnRotateLogDaysTextChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
		}

		private void OnDeleteLogCheckedChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
			this.EnableLogControls();
		}

		private void OnDeleteLogDaysTextChanged(object sender, EventArgs e)
		{
			this.SettingsChanged();
		}

		/// <summary>
		/// Closing only hides the window and cancels the close, keeping the form alive in the tray,
		/// except when Windows is shutting down or logging off, where the close goes ahead.
		/// Exiting goes through the Exit command, which disposes the form instead.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			FormClosingEventArgs closingArgs = e as FormClosingEventArgs;

			if (closingArgs == null || closingArgs.CloseReason != CloseReason.WindowsShutDown)
			{
				this.Hide();
				this.ShowInTaskbar = false;

				e.Cancel = true;
			}

			base.OnClosing(e);
		}

		private static void ShowMessage(IWin32Window sender, string message)
		{
			MessageBox.Show(sender, message, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private static bool ShowQuestion(IWin32Window sender, string message, MessageBoxButtons buttons, DialogResult buttonPressed)
		{
			// True only when the button the user pressed equals buttonPressed. Closing the box or
			// pressing the other button gives false.
			bool bResult = (MessageBox.Show(sender, message, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Asterisk) == buttonPressed);

			return bResult;
		}

		/// <summary>
		/// Reverses the start-up state set in InitializeComponent, which is minimised and hidden
		/// from the taskbar. Activate and BringToFront bring the window in front of other windows.
		/// </summary>
		private void ShowForm()
		{
			base.Show();
			this.ShowInTaskbar = true;
			this.WindowState = FormWindowState.Normal;
			this.Activate();
			this.BringToFront();
			this.Invalidate(true);
		}

		private void EnableControls()
		{
			// Worked example: running and not busy enables restart and stop but not start. Any
			// busy state disables all three on both the toolbar and the tray menu.
			this.btStart.Enabled = this.menuStartServer.Enabled = (!this.serviceRunning && !this.serviceBusy);
			this.btRestart.Enabled = this.menuRestartServer.Enabled = (this.serviceRunning && !this.serviceBusy);
			this.btStop.Enabled = this.menuStopServer.Enabled = (this.serviceRunning && !this.serviceBusy);
			this.btSave.Enabled = (this.settingsDirty);
		}

		private void EnableLogControls()
		{
			this.tbLogFile.Enabled = (this.cbLogToFile.Checked);
			this.btBrowseLogFile.Enabled = (this.cbLogToFile.Checked);

			this.cbRotateLog.Enabled = (this.cbLogToFile.Checked);
			// The day boxes need both an enabled and a checked box. For example, with log-to-file
			// on and rotate unchecked, the rotate box and its label stay enabled but the day count
			// is disabled.
			this.tbRotateLogDays.Enabled = (this.cbRotateLog.Enabled && this.cbRotateLog.Checked);
			this.lbRotateLog.Enabled = (this.cbRotateLog.Enabled);

			this.cbDeleteLog.Enabled = (this.cbLogToFile.Checked);
			this.tbDeleteLogDays.Enabled = (this.cbDeleteLog.Enabled && this.cbDeleteLog.Checked);
			this.lbDeleteLog.Enabled = (this.cbDeleteLog.Enabled);
		}

		private void SetConfigConnectionsEnabled()
		{
			this.menuServerOptions.Enabled = (!this.serviceBusy);
		}

		/// <summary>
		/// Applies the same state change as a successful start, so a Windows service found from the
		/// tray counts as running.
		/// </summary>
		private void OnServiceFound()
		{
			UpdateServiceRunningStatus(Messages.StatusRunning);

			this.serviceBusy = false;
			this.serviceRunning = true;

			this.UpdateControlStatus();
		}

		private void UpdateServiceRunningStatus(string serviceStatus)
		{
			// Status updates can come from a non-UI thread. In that case they are marshalled
			// through Invoke, which waits until the controls have been updated.
			if (this.InvokeRequired)
			{
				UpdateServiceRunningStatusDelegate d = new UpdateServiceRunningStatusDelegate(this.SetServiceRunningStatus);
				this.Invoke(d, new object[] { serviceStatus });
			}
			else
			{
				this.SetServiceRunningStatus(serviceStatus);
			}
		}

		private void UpdateControlStatus()
		{
			this.EnableControls();
			this.SetConfigConnectionsEnabled();
			this.EnableLogControls();
		}

		private void ReportError(string sType, string sInfo)
		{
			// logLock is static, so log writes from every instance and thread are serialised.
			lock (logLock)
			{
				RemotingLog.D(String.Format("Error: {0}, {1}", sType, sInfo));
			}
		}

		private void ReportLog(string info)
		{
			lock (logLock)
			{
				RemotingLog.v(info);
			}
		}

		private void SetServiceRunningStatus(string serviceStatus)
		{
			// The tray tooltip gets the service name with the status in brackets, while the status
			// strip shows only the status.
			this.notifyIcon1.Text = Messages.FormatServiceStatus(serviceStatus);
			this.lbStatusLabel.Text = serviceStatus;
		}

		private bool IsValidSettings()
		{
			bool bIsValid = true;

			return bIsValid;
		}

		private void StartService(bool onLoad, bool restart)
		{
			// A start is ignored while already running. Unsaved changes are saved before the task
			// begins.
			if (this.serviceRunning == false)
			{
				if (this.settingsDirty)
				{
					this.SaveSettingsWithChecking();
				}

				this.SaveSettings();

				if (this.IsValidSettings())
				{
					// Only the busy status text differs between restart and start. The worker task
					// is the same in both cases.
					if (restart)
					{
						this.BeginInvokeServiceRestartTask();
					}
					else
					{
						this.BeginInvokeServiceStartTask();
					}

					if (onLoad)
					{
						// The completion callback is OnServiceStartedOnLoad for a load-time start
						// and OnServiceStarted otherwise. Both use OnServiceStartFailed on
						// failure, which resets the form to stopped.
						new ListenerManagerTask(
							this,
							new MethodInvoker(this.OnServiceStartedOnLoad),
							new MethodInvoker(this.OnServiceStartFailed),
							this.listenerManager).BeginStart();
					}
					else
					{
						new ListenerManagerTask(
							this,
							new MethodInvoker(this.OnServiceStarted),
							new MethodInvoker(this.OnServiceStartFailed),
							this.listenerManager).BeginStart();
					}
				}
			}
		}

		private void StopService(bool exit)
		{
			// A stop is ignored when nothing is running. With exit set, a successful stop disposes
			// the form instead of updating the UI.
			if (this.serviceRunning == true)
			{
				this.BeginInvokeServiceStopTask();

				if (exit)
				{
					new ListenerManagerTask(
							this,
							new MethodInvoker(this.OnServiceStoppedForExit),
							new MethodInvoker(this.OnServiceStopFailed),
							this.listenerManager).BeginStop();
				}
				else
				{
					new ListenerManagerTask(
							this,
							new MethodInvoker(this.OnServiceStoppedNormally),
							new MethodInvoker(this.OnServiceStopFailed),
							this.listenerManager).BeginStop();
				}
			}
		}

		private void RestartService()
		{
			if (this.IsValidSettings())
			{
				// A restart is a stop whose callback, OnServiceStoppedForRestart, starts the
				// service again. When the service is not wanted, a plain start runs instead.
				if (this.serviceEnabled)
				{
					this.BeginInvokeServiceRestartTask();

					new ListenerManagerTask(
							this,
							new MethodInvoker(this.OnServiceStoppedForRestart),
							new MethodInvoker(this.OnServiceStopFailed),
							this.listenerManager).BeginStop();
				}
				else
				{
					this.StartService(onLoad: false, restart: false);
				}
			}
		}

		private void InitializeService()
		{
			bool bWcf = false;

			IListenerHost ListenerManager;

			if (bWcf)
			{
				ListenerManager = new pbH(this.commandLineArgs);
			}
			else
			{
				ListenerManager = new pbD(this.commandLineArgs);
			}

			// The new host is kept only when none exists yet, or when its type differs and nothing
			// is running. Otherwise the freshly built instance is dropped and the current host
			// stays in place.
			if (this.listenerManager == null || (ListenerManager.GetType() != this.listenerManager.GetType() && this.serviceRunning == false))
			{
				if (this.listenerManager != null)
				{
					// Before the swap, the old host receives Rg and RY with the handlers that RU
					// and RP attached, and then RO.
					this.listenerManager.Rg(new EventHandler<EventArgs>(this.OnListenerManagerStarted));
					this.listenerManager.RY(new EventHandler<EventArgs>(OnListenerManagerStopped));
					this.listenerManager.RO();
				}

				this.listenerManager = ListenerManager;
				this.listenerManager.RU(new EventHandler<EventArgs>(this.OnListenerManagerStarted));
				this.listenerManager.RP(new EventHandler<EventArgs>(OnListenerManagerStopped));
			}
		}

		private void LoadSettings()
		{
		}

		private bool SaveSettingsWithChecking()
		{
			bool bResult;

			// A false result from IsCredentialsUpdated returns false, so callers skip the restart
			// and control refresh.
			bool bIsValid = this.IsCredentialsUpdated();

			if (!bIsValid)
			{
				bResult = false;
			}
			else
			{
				try
				{
					bResult = true;
				}
				catch (Exception exception)
				{
					this.ReportError("Save Settings", exception.Message == null ? "" : exception.Message);
					ShowMessage(this, Messages.SaveSettingsError);
					bResult = false;
				}
			}

			return bResult;
		}

		private void SaveSettings()
		{
		}

		private bool IsCredentialsUpdated()
		{
			bool bResult = true;

			return bResult;
		}

		private void OnListenerManagerStarted(object sender, EventArgs args)
		{
			ReportLog(Messages.WebServerStarted);
		}

		private void OnListenerManagerStopped(object sender, EventArgs args)
		{
			ReportLog(Messages.WebServerStopped);
		}

		private void OnServiceStartedOnLoad()
		{
			OnServiceStarted();
		}

		private void BeginInvokeServiceStartTask()
		{
			UpdateServiceRunningStatus(Messages.StatusStarting);

			this.serviceBusy = true;

			this.UpdateControlStatus();
		}

		private void BeginInvokeServiceRestartTask()
		{
			UpdateServiceRunningStatus(Messages.StatusRestarting);

			this.serviceBusy = true;

			this.UpdateControlStatus();
		}

		private void BeginInvokeServiceStopTask()
		{
			UpdateServiceRunningStatus(Messages.StatusStopping);

			this.serviceBusy = true;

			this.UpdateControlStatus();
		}

		private void OnServiceStarted()
		{
			UpdateServiceRunningStatus(Messages.StatusRunning);

			this.serviceBusy = false;
			this.serviceRunning = true;

			this.UpdateControlStatus();
		}

		private void OnServiceStartFailed()
		{
			OnServiceStopped(false);
		}

		private void OnServiceStoppedNormally()
		{
			OnServiceStopped(false);
		}

		private void OnServiceStoppedForExit()
		{
			base.Dispose();
		}

		private void OnServiceStoppedForRestart()
		{
			OnServiceStopped(true);
		}

		/// <summary>
		/// Both the restart and non-restart paths clear the busy and running flags first, so
		/// StartService's running check lets the follow-up start through. Only the non-restart path
		/// clears serviceEnabled and refreshes the controls at once, because the restart path
		/// refreshes them through the start task.
		/// </summary>
		private void OnServiceStopped(bool restart)
		{
			this.serviceBusy = false;
			this.serviceRunning = false;

			if (restart)
			{
				UpdateServiceRunningStatus(Messages.StatusRestarting);
			}
			else
			{
				this.serviceEnabled = false;
				UpdateServiceRunningStatus(Messages.StatusStopped);
				this.UpdateControlStatus();
			}

			// The host is re-initialised while nothing is running, so a different host type can be
			// swapped in before any restart.
			this.InitializeService();

			if (restart)
			{
				this.StartService(onLoad: false, restart: true);
			}
		}

		private void OnServiceStopFailed()
		{
			// A failed stop clears only the busy flag. serviceRunning stays true, so restart and
			// stop remain available for another try.
			this.ReportError("Service", Messages.CouldNotStop());
			this.serviceBusy = false;
			this.UpdateControlStatus();
		}

		private void SettingsChanged()
		{
			// Ignored while settings are being loaded. Otherwise the flag stays set until a save
			// path clears it.
			if (!this.loadingSettings)
			{
				this.btSave.Enabled = true;
				this.settingsDirty = true;
			}
		}

		private static object logLock = new object();

		#region Nested Types

		/// <summary>
		/// Runs one start or stop call on a new thread. It calls doAction through
		/// eventSender.Invoke when the call returns true, or undoAction when it returns false or
		/// throws. Invoke blocks the worker until the callback has finished on the UI thread.
		/// </summary>
		private sealed class ListenerManagerTask
		{
			private MethodInvoker doAction;
			private MethodInvoker undoAction;
			private System.ComponentModel.ISynchronizeInvoke eventSender;
			private IListenerHost listenerManager;

			public ListenerManagerTask(System.ComponentModel.ISynchronizeInvoke eventSender, MethodInvoker doAction, MethodInvoker undoAction, IListenerHost listenerManager)
			{
				this.eventSender = eventSender;
				this.doAction = doAction;
				this.undoAction = undoAction;
				this.listenerManager = listenerManager;
			}

			public void BeginStop()
			{
				try
				{
					System.Threading.Thread thread = new System.Threading.Thread(this.StopListener);
					thread.Start();
				}
				catch (Exception ex)
				{
					// Only a failure to create or start the thread lands here. It is logged and
					// neither callback runs.
					RemotingLog.j(Messages.CouldNotStop(), ex);
				}
			}

			public void BeginStart()
			{
				try
				{
					System.Threading.Thread thread = new System.Threading.Thread(this.StartListener);
					thread.Start();
				}
				catch (Exception ex)
				{
					RemotingLog.j(Messages.CouldNotStart(), ex);
				}
			}

			private void StopListener()
			{
				try
				{
					bool bStopListener = this.listenerManager.RO();

					if (bStopListener)
					{
						eventSender.Invoke(this.doAction, null);
					}
					else if (this.undoAction != null)
					{
						RemotingLog.D("Could not stop listener.");
						eventSender.Invoke(this.undoAction, null);
					}
				}
				catch (Exception ex)
				{
					RemotingLog.j("Could not stop listener.", ex);

					if (this.undoAction != null)
					{
						// Errors from the failure callback itself are swallowed so the worker
						// thread ends quietly.
						try
						{
							eventSender.Invoke(this.undoAction, null);
						}
						catch { }
					}
				}
			}

			private void StartListener()
			{
				try
				{
					bool bStartListener = this.listenerManager.RY();

					if (bStartListener)
					{
						eventSender.Invoke(this.doAction, null);
					}
					else if (this.undoAction != null)
					{
						// Unlike the stop path, a false start result is logged only when a failure
						// callback exists.
						RemotingLog.D(Messages.CouldNotStart());
						eventSender.Invoke(this.undoAction, null);
					}
				}
				catch (Exception ex)
				{
					RemotingLog.j(Messages.CouldNotStart(), ex);

					if (this.undoAction != null)
					{
						try
						{
							eventSender.Invoke(this.undoAction, null);
						}
						catch { }
					}
				}
			}
		}

		public sealed class Messages
		{
			public Messages()
			{
			}

			/// <summary>
			/// Worked example: a status of "Running" becomes the service name followed by "
			/// (Running)". This text is used for the tray tooltip.
			/// </summary>
			public static string FormatServiceStatus(string str)
			{
				string result = string.Format("{0} ({1})", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME, str);

				return result;
			}

			public static string CouldNotStart()
			{
				string result = string.Format("Could not start {0}", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);

				return result;
			}

			public static string CouldNotStop()
			{
				string result = string.Format("Could not stop {0}", EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);

				return result;
			}

			/// <summary>
			/// Setting names as plain strings. The status strings below are passed to
			/// UpdateServiceRunningStatus and the log.
			/// </summary>
			public static string KeyRunAsService = "RunAsService";
			public static string KeyMaxConnections = "MaxConnections";
			public static string KeyUsePlain = "UsePlain";
			public static string KeyPlainPort = "PlainPort";
			public static string KeyUseSSL = "UseSSL";
			public static string KeySSLPort = "SSLPort";
			public static string KeySSLCertstore = "SSLCertstore";
			public static string KeySSLCertSubject = "SSLCertSubject";
			public static string KeySSLCertPassword = "SSLCertPassword";
			public static string KeyAuthType = "AuthType";
			public static string KeyLogMode = "LogMode";
			public static string KeyAllowLogFile = "AllowLogFile";
			public static string KeyLogFile = "LogFile";
			public static string KeyRotateLog = "RotateLog";
			public static string KeyRotateLogDays = "RotateLogDays";
			public static string KeyDeleteLog = "DeleteLog";
			public static string KeyDeleteLogDays = "DeleteLogDays";
			public static string KeyRequestClientCert = "RequestClientCert";
			public static string StatusStarting = "Starting";
			public static string StatusRestarting = "Restarting";
			public static string StatusStopping = "Stopping";
			public static string StatusRunning = "Running";
			public static string StatusStopped = "Stopped";
			public static string WebServerStarted = "Web server started.";
			public static string WebServerStopped = "Web server stopped.";
			public static string Win32ServiceStarted = "Win32 Service started.";
			public static string ConfirmClearLogs = "Are you sure you want to clear logs?";
			public static string EnablePortMessage = "Please enable the Plain Text port or SSL port.";
			public static string SaveSettingsError = "Exception while saving settings.";
			public static string LoadSettingsError = "Exception while loading settings.";
		}

		/// <summary>
		/// Makes NumericUpDown's protected text-changed hook available as a public event, so edits
		/// typed into the text part reach listeners before the value is validated.
		/// </summary>
		private sealed class NotifyingNumericUpDown : NumericUpDown
		{
			private EventHandler textBoxTextChanged;

			public NotifyingNumericUpDown()
			{
			}

			public event EventHandler TextBoxTextChanged
			{
				// Synchronized add and remove lock on the instance, so subscriptions from
				// different threads do not lose each other.
				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { textBoxTextChanged += value; }
				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { textBoxTextChanged -= value; }
			}

			protected override void OnTextBoxTextChanged(object source, EventArgs e)
			{
				if (this.textBoxTextChanged != null)
				{
					// Subscribers are notified before the base handling runs.
					this.textBoxTextChanged(source, e);
				}

				base.OnTextBoxTextChanged(source, e);
			}
		}

		/// <summary>
		/// Signature used to marshal SetServiceRunningStatus onto the UI thread.
		/// </summary>
		private delegate void UpdateServiceRunningStatusDelegate(string serviceStatus);

		#endregion
	}
}
