/*
 * Runs a tray window that starts, stops and restarts a background listener and shows its state in
 * toolbar buttons, tray menu items and status text. StartServer, StopServer and RestartServer
 * first mark the form busy, then hand the listener to a ListenerWorker. The worker runs the call
 * on a new thread and invokes a success or failure callback back on the UI thread. Those callbacks
 * set the shared flags isRunning, isBusy and shouldRun and call UpdateControls. A timer separately
 * appends trace messages to a status box that keeps at most 1000 lines.
 */
using EvdeFen.ODBC.Remoting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO;
using Microsoft.Win32;

namespace dzo150j
{
	internal class RemotingForm : Form
	{
		#region Private Members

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

		private System.Windows.Forms.TabControl tabControl;

		private System.Windows.Forms.TabPage tabService;

		private System.Windows.Forms.TabPage tabOther;

		private System.Windows.Forms.GroupBox boxService1;

		private System.Windows.Forms.CheckBox cbRunAsService;

		private System.Windows.Forms.GroupBox boxService2;

		private System.Windows.Forms.RichTextBox rtbStatus;

		private System.Windows.Forms.GroupBox boxOther1;

		private System.Windows.Forms.TextBox tbLogFile;

		private System.Windows.Forms.CheckBox cbLogToFile;

		private System.Windows.Forms.Label fileLabel;

		private System.Windows.Forms.Label lbLogLevel;

		private System.Windows.Forms.Button btBrowseLogFile;

		private System.Windows.Forms.ContextMenu notifyMenu;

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

		private System.Windows.Forms.NotifyIcon notifyIcon;

		/// <summary>
		/// Holds whether the user wants the listener running. Stop and a failed start clear it;
		/// Save then only recreates the listener instead of restarting it.
		/// </summary>
		private bool shouldRun = true;

		/// <summary>
		/// Scratch array of exactly 1000 entries, reused by OnStatusTimerTick to trim the status
		/// box to its newest 1000 lines.
		/// </summary>
		private string[] lineBuffer = new string[1000];

		/// <summary>
		/// Replaced in the constructor, so the parameterless constructor leaves this null, and null
		/// is passed to the listener constructors as is.
		/// </summary>
		private string[] commandLineArgs = new string[0];

		private IContainer components = null;

		/// <summary>
		/// Set by SetRunning and OnServiceRunning, cleared by SetStopped; StartServer and
		/// StopServer each check it before acting.
		/// </summary>
		private bool isRunning = false;

		/// <summary>
		/// True between a Set*ing call and the worker callback; UpdateButtons disables Start,
		/// Restart and Stop while it is set.
		/// </summary>
		private bool isBusy = false;

		private System.Windows.Forms.Label lbDeleteLogDays;

		private RemotingForm.TextNumericUpDown nudDeleteLogDays;

		private System.Windows.Forms.CheckBox cbDeleteLog;

		private System.Windows.Forms.Label lbRotateLogDays;

		private RemotingForm.TextNumericUpDown nudRotateLogDays;

		private System.Windows.Forms.CheckBox cbRotateLog;

		private System.Windows.Forms.Timer statusTimer;

		private System.Windows.Forms.ComboBox cbLogLevel;

		/// <summary>
		/// Set by MarkDirty; StartServer saves first when it is true, and it drives the Save button
		/// in UpdateButtons.
		/// </summary>
		private bool isDirty = false;

		private Dip listener;

		private System.Windows.Forms.ContextMenuStrip statusContextMenu;

		private System.Windows.Forms.ToolStripMenuItem menuCopyStatus;

		private System.Windows.Forms.ToolStripMenuItem menuClearStatus;

		private System.Windows.Forms.TabPage tabRemoting;

		private Dum remotingPanel;

		/// <summary>
		/// Static lock shared by LogError and LogInfo so log calls from any thread or form instance
		/// go through one at a time.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// While true, MarkDirty ignores control changes so that filling controls programmatically
		/// does not enable Save.
		/// </summary>
		private bool isLoading = false;

		private Dfh remotingSettings;

		private DuO remotingOptions;

		private static System.Resources.ResourceManager resourceManager;

		#endregion

		#region Constructors
		public RemotingForm()
			: this(null)
		{
		}

		/// <summary>
		/// InitializeComponent must run before Initialize, because Initialize reads the
		/// resourceManager field that InitializeComponent's GetResourceManager calls create.
		/// Failures in either step are only logged, so the form is still constructed.
		/// </summary>
		public RemotingForm(string[] args)
		{
			this.InitializeComponent();

			commandLineArgs = args;

			try
			{
				this.Initialize();
			}
			catch (Exception ex)
			{
				this.LogError("Initialize", Gup.P(ex));
			}

			try
			{
				this.LoadSettings();
			}
			catch (Exception ex)
			{
				this.LogError("LoadSettings", Gup.P(ex));
			}
		}
		#endregion

		#region Window overrides

		/// <summary>
		/// Startup sequence: replace the trace listener, create the listener, and then either start
		/// it or, if it already reports running, only update the UI as running. An exception is
		/// logged, and base.OnLoad still runs.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				RemotingForm.ResetTraceListener();

				this.CreateListener();

				bool flag = this.ValidateSettings();

				if (!flag)
				{
					return;
				}

				// Only a DuX listener is queried here; its Mx() result becomes isRunning and
				// decides between starting and only refreshing the UI.
				if (this.listener is DuX)
				{
					isRunning = this.listener.Mx();
				}

				if (!(isRunning))
				{
					// onLoad is true, so success goes through OnStartedOnLoad rather than
					// SetRunning; both end in the running state.
					this.StartServer(true, false);
				}
				else
				{
					this.OnStartedOnLoad();
				}
			}
			catch (Exception ex)
			{
				this.LogError("Service", Gup.P(ex));
			}

			base.OnLoad(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Creates the manager lazily on first call and caches it in the static field without
		/// locking. Later code that reads the field directly depends on an earlier call here.
		/// </summary>
		internal static System.Resources.ResourceManager GetResourceManager()
		{
			if ((resourceManager == null))
			{
				resourceManager = new System.Resources.ResourceManager("RemotingForm", typeof(RemotingForm).Assembly);
			}
			return resourceManager;
		}

		#endregion

		#region Inherited events

		/// <summary>
		/// Builds the controls, tray icon and menus. Restart, Stop and Save start disabled until
		/// UpdateButtons runs. The window starts minimised and out of the taskbar. The btSave,
		/// btExit and btHelp images read the resourceManager field directly; this depends on
		/// btStart's earlier GetResourceManager call having created it.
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
			this.rtbStatus = new System.Windows.Forms.RichTextBox();
			this.statusContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.boxService1 = new System.Windows.Forms.GroupBox();
			this.cbRunAsService = new System.Windows.Forms.CheckBox();
			this.tabOther = new System.Windows.Forms.TabPage();
			this.boxOther1 = new System.Windows.Forms.GroupBox();
			this.lbDeleteLogDays = new System.Windows.Forms.Label();
			this.nudDeleteLogDays = new RemotingForm.TextNumericUpDown();
			this.cbDeleteLog = new System.Windows.Forms.CheckBox();
			this.lbRotateLogDays = new System.Windows.Forms.Label();
			this.nudRotateLogDays = new RemotingForm.TextNumericUpDown();
			this.cbRotateLog = new System.Windows.Forms.CheckBox();
			this.tbLogFile = new System.Windows.Forms.TextBox();
			this.cbLogToFile = new System.Windows.Forms.CheckBox();
			this.fileLabel = new System.Windows.Forms.Label();
			this.lbLogLevel = new System.Windows.Forms.Label();
			this.btBrowseLogFile = new System.Windows.Forms.Button();
			this.cbLogLevel = new System.Windows.Forms.ComboBox();
			this.notifyMenu = new System.Windows.Forms.ContextMenu();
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
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.statusTimer = new System.Windows.Forms.Timer(this.components);
			this.tabRemoting = new System.Windows.Forms.TabPage();
			this.remotingSettings = new Dfh();
			this.remotingPanel = new Dum();
			this.remotingOptions = new DuO();
		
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
			this.toolStrip.Name = "D";
			this.toolStrip.Size = new System.Drawing.Size(629, 25);
			this.toolStrip.TabIndex = 39;
			this.toolStrip.Text = "toolStrip1";
			
			this.btStart.Image = ((System.Drawing.Image)(RemotingForm.GetResourceManager().GetObject("btStart_Image")));
			this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStart.Name = "btStart";
			this.btStart.Size = new System.Drawing.Size(51, 22);
			this.btStart.Tag = "Start";
			this.btStart.Text = RemotingForm.GetResourceManager().GetString("btStart_Text");
			
			this.btRestart.Enabled = false;
			this.btRestart.Image = ((System.Drawing.Image)(RemotingForm.GetResourceManager().GetObject("btRestart_Image")));
			this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btRestart.Name = "btRestart";
			this.btRestart.Size = new System.Drawing.Size(63, 22);
			this.btRestart.Tag = "Restart";
			this.btRestart.Text = RemotingForm.GetResourceManager().GetString("btRestart_Text");
			
			this.btStop.Enabled = false;
			this.btStop.Image = ((System.Drawing.Image)(RemotingForm.GetResourceManager().GetObject("btStop_Image")));
			this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStop.Name = "btStop";
			this.btStop.Size = new System.Drawing.Size(51, 22);
			this.btStop.Tag = "Stop";
			this.btStop.Text = RemotingForm.GetResourceManager().GetString("btStop_Text");
			
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			
			this.btSave.Enabled = false;
			this.btSave.Image = ((System.Drawing.Image)(RemotingForm.resourceManager.GetObject("btSave_Image")));
			this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(100, 22);
			this.btSave.Tag = "Save Changes";
			this.btSave.Text = RemotingForm.GetResourceManager().GetString("btSave_Text");
			
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			
			this.btExit.Image = ((System.Drawing.Image)(RemotingForm.resourceManager.GetObject("btExit_Image")));
			this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(45, 22);
			this.btExit.Tag = "Exit";
			this.btExit.Text = RemotingForm.GetResourceManager().GetString("btExit_Text");
			
			this.btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.btHelp.Image = ((System.Drawing.Image)(RemotingForm.resourceManager.GetObject("btHelp_Image")));
			this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(52, 22);
			this.btHelp.Tag = "Help";
			this.btHelp.Text = RemotingForm.GetResourceManager().GetString("btHelp_Text");
			
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.lbStatusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 434);
			this.statusStrip.Name = "k";
			this.statusStrip.Size = new System.Drawing.Size(629, 22);
			this.statusStrip.TabIndex = 41;
			this.statusStrip.Text = "statusStrip1";
			
			this.lbStatusLabel.Name = "lbStatusLabel";
			this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
			this.lbStatusLabel.Text = RemotingForm.GetResourceManager().GetString("lbStatusLabel_Text");
			
			this.tabControl.Controls.Add(this.tabRemoting);
			this.tabControl.Controls.Add(this.tabService);
			this.tabControl.Controls.Add(this.tabOther);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 25);
			this.tabControl.Name = "r";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(629, 409);
			this.tabControl.TabIndex = 42;
			
			this.tabService.Controls.Add(this.boxService2);
			this.tabService.Controls.Add(this.boxService1);
			this.tabService.Location = new System.Drawing.Point(4, 22);
			this.tabService.Name = "T";
			this.tabService.Padding = new System.Windows.Forms.Padding(3);
			this.tabService.Size = new System.Drawing.Size(621, 383);
			this.tabService.TabIndex = 0;
			this.tabService.Text = RemotingForm.GetResourceManager().GetString("tabService_Text");
			this.tabService.UseVisualStyleBackColor = true;
			
			this.boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.boxService2.Controls.Add(this.rtbStatus);
			this.boxService2.Location = new System.Drawing.Point(8, 64);
			this.boxService2.Name = "w";
			this.boxService2.Size = new System.Drawing.Size(605, 313);
			this.boxService2.TabIndex = 1;
			this.boxService2.TabStop = false;
			this.boxService2.Text = RemotingForm.GetResourceManager().GetString("boxService2_Text");
			
			this.rtbStatus.BackColor = System.Drawing.SystemColors.Window;
			this.rtbStatus.ContextMenuStrip = this.statusContextMenu;
			this.rtbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbStatus.Location = new System.Drawing.Point(3, 16);
			this.rtbStatus.Name = "Y";
			this.rtbStatus.ReadOnly = true;
			this.rtbStatus.Size = new System.Drawing.Size(599, 294);
			this.rtbStatus.TabIndex = 0;
			this.rtbStatus.TabStop = false;
			this.rtbStatus.Text = "";

			this.statusContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyStatus,
            this.menuClearStatus});
			this.statusContextMenu.Name = "hu";
			this.statusContextMenu.Size = new System.Drawing.Size(103, 48);
			this.menuCopyStatus.Name = "menuCopyStatus";
			this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
			this.menuCopyStatus.Text = RemotingForm.GetResourceManager().GetString("menuCopyStatus_Text");
			this.menuClearStatus.Name = "menuClearStatus";
			this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
			this.menuClearStatus.Text = RemotingForm.GetResourceManager().GetString("menuClearStatus_Text");
			
			this.boxService1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.boxService1.Controls.Add(this.cbRunAsService);
			this.boxService1.Location = new System.Drawing.Point(8, 8);
			this.boxService1.Name = "X";
			this.boxService1.Size = new System.Drawing.Size(605, 50);
			this.boxService1.TabIndex = 0;
			this.boxService1.TabStop = false;
			this.boxService1.Text = RemotingForm.GetResourceManager().GetString("boxService1_Text");
			
			this.cbRunAsService.AutoSize = true;
			this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
			this.cbRunAsService.Name = "N";
			this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
			this.cbRunAsService.TabIndex = 0;
			this.cbRunAsService.Text = RemotingForm.GetResourceManager().GetString("cbRunAsService_Text");
			this.cbRunAsService.UseVisualStyleBackColor = true;
			
			this.tabOther.Controls.Add(this.boxOther1);
			this.tabOther.Location = new System.Drawing.Point(4, 22);
			this.tabOther.Name = "F";
			this.tabOther.Size = new System.Drawing.Size(621, 383);
			this.tabOther.TabIndex = 3;
			this.tabOther.Text = RemotingForm.GetResourceManager().GetString("tabOther_Text");
			this.tabOther.UseVisualStyleBackColor = true;
			
			this.boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.boxOther1.Controls.Add(this.lbDeleteLogDays);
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
			this.boxOther1.Name = "A";
			this.boxOther1.Size = new System.Drawing.Size(605, 166);
			this.boxOther1.TabIndex = 1;
			this.boxOther1.TabStop = false;
			this.boxOther1.Text = RemotingForm.GetResourceManager().GetString("boxOther1_Text");
			
			this.lbDeleteLogDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDeleteLogDays.AutoSize = true;
			this.lbDeleteLogDays.Location = new System.Drawing.Point(295, 136);
			this.lbDeleteLogDays.Name = "uM";
			this.lbDeleteLogDays.Size = new System.Drawing.Size(29, 13);
			this.lbDeleteLogDays.TabIndex = 11;
			this.lbDeleteLogDays.Text = RemotingForm.GetResourceManager().GetString("lbDeleteLog_Text");
			
			this.nudDeleteLogDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.nudDeleteLogDays.Location = new System.Drawing.Point(235, 134);
			this.nudDeleteLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.nudDeleteLogDays.Maximum = new decimal(new int[] {
						999,
						0,
						0,
						0});
			this.nudDeleteLogDays.Minimum = new decimal(new int[] {
						1,
						0,
						0,
						0});
			this.nudDeleteLogDays.Name = "ur";
			this.nudDeleteLogDays.Size = new System.Drawing.Size(57, 20);
			this.nudDeleteLogDays.TabIndex = 10;
			this.nudDeleteLogDays.Value = new decimal(new int[] {
						1,
						0,
						0,
						0});
			
			this.cbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbDeleteLog.AutoSize = true;
			this.cbDeleteLog.Location = new System.Drawing.Point(90, 135);
			this.cbDeleteLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.cbDeleteLog.Name = "uT";
			this.cbDeleteLog.Size = new System.Drawing.Size(145, 17);
			this.cbDeleteLog.TabIndex = 9;
			this.cbDeleteLog.Text = RemotingForm.GetResourceManager().GetString("cbDeleteLog_Text");
			this.cbDeleteLog.UseVisualStyleBackColor = true;
			
			this.lbRotateLogDays.AutoSize = true;
			this.lbRotateLogDays.Location = new System.Drawing.Point(194, 110);
			this.lbRotateLogDays.Name = "uF";
			this.lbRotateLogDays.Size = new System.Drawing.Size(29, 13);
			this.lbRotateLogDays.TabIndex = 8;
			this.lbRotateLogDays.Text = "days";
			
			this.nudRotateLogDays.Location = new System.Drawing.Point(135, 108);
			this.nudRotateLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.nudRotateLogDays.Maximum = new decimal(new int[] {
						999,
						0,
						0,
						0});
			this.nudRotateLogDays.Minimum = new decimal(new int[] {
						1,
						0,
						0,
						0});
			this.nudRotateLogDays.Name = "uX";
			this.nudRotateLogDays.Size = new System.Drawing.Size(56, 20);
			this.nudRotateLogDays.TabIndex = 7;
			this.nudRotateLogDays.Value = new decimal(new int[] {
						1,
						0,
						0,
						0});
			
			this.cbRotateLog.AutoSize = true;
			this.cbRotateLog.Location = new System.Drawing.Point(10, 109);
			this.cbRotateLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.cbRotateLog.Name = "uN";
			this.cbRotateLog.Size = new System.Drawing.Size(125, 17);
			this.cbRotateLog.TabIndex = 6;
			this.cbRotateLog.Text = RemotingForm.GetResourceManager().GetString("cbRotateLog_Text");
			this.cbRotateLog.UseVisualStyleBackColor = true;
			
			this.tbLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbLogFile.BackColor = System.Drawing.SystemColors.Window;
			this.tbLogFile.Location = new System.Drawing.Point(73, 79);
			this.tbLogFile.Name = "b";
			this.tbLogFile.Size = new System.Drawing.Size(492, 20);
			this.tbLogFile.TabIndex = 4;
			this.tbLogFile.TabStop = false;

			this.cbLogToFile.AutoSize = true;
			this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
			this.cbLogToFile.Name = "L";
			this.cbLogToFile.Size = new System.Drawing.Size(112, 17);
			this.cbLogToFile.TabIndex = 2;
			this.cbLogToFile.Text = RemotingForm.GetResourceManager().GetString("cbLogToFile_Text");
			this.cbLogToFile.UseVisualStyleBackColor = true;
			
			this.fileLabel.AutoSize = true;
			this.fileLabel.Location = new System.Drawing.Point(41, 82);
			this.fileLabel.Name = "e";
			this.fileLabel.Size = new System.Drawing.Size(26, 13);
			this.fileLabel.TabIndex = 3;
			this.fileLabel.Text = RemotingForm.GetResourceManager().GetString("fileLabel_Text");
			
			this.lbLogLevel.AutoSize = true;
			this.lbLogLevel.Location = new System.Drawing.Point(9, 22);
			this.lbLogLevel.Name = "O";
			this.lbLogLevel.Size = new System.Drawing.Size(58, 13);
			this.lbLogLevel.TabIndex = 0;
			this.lbLogLevel.Text = RemotingForm.GetResourceManager().GetString("label12_Text");
			
			this.btBrowseLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btBrowseLogFile.Location = new System.Drawing.Point(571, 77);
			this.btBrowseLogFile.Name = "c";
			this.btBrowseLogFile.Size = new System.Drawing.Size(28, 22);
			this.btBrowseLogFile.TabIndex = 5;
			this.btBrowseLogFile.Text = RemotingForm.GetResourceManager().GetString("btBrowerLogFile_Text");
			this.btBrowseLogFile.UseVisualStyleBackColor = true;
			
			this.cbLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLogLevel.FormattingEnabled = true;
			this.cbLogLevel.Location = new System.Drawing.Point(73, 19);
			this.cbLogLevel.Name = "uY";
			this.cbLogLevel.Size = new System.Drawing.Size(153, 21);
			this.cbLogLevel.TabIndex = 1;
			
			this.notifyMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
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
			
			this.menuStartApplication.DefaultItem = true;
			this.menuStartApplication.Index = 0;
			this.menuStartApplication.Text = RemotingForm.GetResourceManager().GetString("menubtStartApplication_Text");
			
			this.menuSeparator1.Index = 1;
			this.menuSeparator1.Text = "-";
			
			this.menuStartServer.Index = 2;
			this.menuStartServer.Text = RemotingForm.GetResourceManager().GetString("menubtStartServer_Text");

			this.menuRestartServer.Enabled = false;
			this.menuRestartServer.Index = 3;
			this.menuRestartServer.Text = RemotingForm.GetResourceManager().GetString("menubtRestartServer_Text");
			
			this.menuStopServer.Enabled = false;
			this.menuStopServer.Index = 4;
			this.menuStopServer.Text = RemotingForm.GetResourceManager().GetString("menubtStopServer_Text");
			
			this.menuItem5.Index = 5;
			this.menuItem5.Text = RemotingForm.GetResourceManager().GetString("menuItem5_Text");
			
			this.menuServerOptions.Index = 6;
			this.menuServerOptions.Text = RemotingForm.GetResourceManager().GetString("menubtServerOptions_Text");
			
			this.menuHelp.Index = 7;
			this.menuHelp.Text = RemotingForm.GetResourceManager().GetString("menubtHelp_Text");
			
			this.menuSeparator2.Index = 8;
			this.menuSeparator2.Text = "-";
			
			this.menuExit.Index = 9;
			this.menuExit.Text = RemotingForm.GetResourceManager().GetString("menubtExit_Text");

			this.notifyIcon.ContextMenu = this.notifyMenu;
			this.notifyIcon.Text = RemotingForm.GetResourceManager().GetString("notifyIconApplication_Text");
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.OnNotifyIconDoubleClick);
			this.notifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnNotifyIconMouseUp);
			
			this.statusTimer.Enabled = true;
			
			this.tabRemoting.Controls.Add(this.remotingOptions);
            this.tabRemoting.Controls.Add(this.remotingSettings);
            this.tabRemoting.Controls.Add(this.remotingPanel);
			this.tabRemoting.Location = new System.Drawing.Point(4, 22);
			this.tabRemoting.Name = "hG";
			this.tabRemoting.Padding = new System.Windows.Forms.Padding(3);
			this.tabRemoting.Size = new System.Drawing.Size(621, 383);
			this.tabRemoting.TabIndex = 4;
			this.tabRemoting.Text = RemotingForm.GetResourceManager().GetString("tabRemoting_Text");
			this.tabRemoting.UseVisualStyleBackColor = true;
			
			this.remotingSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.remotingSettings.Location = new System.Drawing.Point(8, 5);
			this.remotingSettings.Margin = new System.Windows.Forms.Padding(0);
			this.remotingSettings.Name = "hp";
			this.remotingSettings.Size = new System.Drawing.Size(606, 107);
			this.remotingSettings.TabIndex = 1;
			
			this.remotingPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.remotingPanel.Location = new System.Drawing.Point(8, 115);
			this.remotingPanel.Name = "hV";
			this.remotingPanel.Size = new System.Drawing.Size(606, 263);
			this.remotingPanel.TabIndex = 0;
			
			this.remotingOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.remotingOptions.Location = new System.Drawing.Point(8, 5);
			this.remotingOptions.Margin = new System.Windows.Forms.Padding(0);
			this.remotingOptions.Name = "hs";
			this.remotingOptions.Size = new System.Drawing.Size(606, 107);
			this.remotingOptions.TabIndex = 2;
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(629, 456);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.toolStrip);
			this.Icon = ((System.Drawing.Icon)(RemotingForm.resourceManager.GetObject("$this.Icon")));
			this.Name = "Dua";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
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
			((System.ComponentModel.ISupportInitialize)(this.nudDeleteLogDays)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudRotateLogDays)).EndInit();
			this.tabRemoting.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Must run after InitializeComponent: it reads the cached resource manager, fills the
		/// log-level list with the TraceLevel names and wires all event handlers.
		/// </summary>
		private void Initialize()
		{
			notifyIcon.Icon = ((System.Drawing.Icon)(RemotingForm.resourceManager.GetObject("$this.Icon")));

			cbLogLevel.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));

			this.AttachEvents();
		}
		#endregion

		#region Events
		private void OnStatusTimerTick(object sender, EventArgs e)
		{
			foreach (String message in Duy.k())
			{
				rtbStatus.AppendText(message + Environment.NewLine);
				int length = 1000 - (rtbStatus.Lines.Length);

				if (length < 0)
				{
					Array.Copy(rtbStatus.Lines, -length, lineBuffer, 0, 1000);
					rtbStatus.Lines = lineBuffer;
				}

				// Selecting the last character and scrolling to the caret keeps the newest message
				// visible.
				rtbStatus.SelectionStart = rtbStatus.TextLength - 1;
				rtbStatus.SelectionLength = 1;
				rtbStatus.ScrollToCaret();
			}
		}

		private void OnStartApplicationClick(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Sets shouldRun before starting so a later Save restarts rather than only recreating the
		/// listener.
		/// </summary>
		private void OnStartClick(object sender, EventArgs e)
		{
			shouldRun = true;
			this.StartServer(false, false);
		}

		private void OnRestartClick(object sender, EventArgs e)
		{
			RestartServer();
		}

		private void OnStopClick(object sender, EventArgs e)
		{
			// Clearing shouldRun first makes a later Save recreate the listener instead of
			// restarting it.
			shouldRun = false;
			StopServer(false);
		}

		/// <summary>
		/// Saving only takes effect on success: a running setup is restarted to pick up the
		/// settings, otherwise the listener is recreated.
		/// </summary>
		private void OnSaveClick(object sender, EventArgs e)
		{
			if (SaveSettings())
			{
				if (shouldRun)
				{
					RestartServer();
				}
				else
				{
					this.CreateListener();
				}
				this.UpdateControls();
			}
		}

		private void OnExitClick(object sender, EventArgs e)
		{
			// Needs a Yes answer. If the listener is a Dil and Mx() returns true, StopServer(true)
			// disposes the form after the stop completes; otherwise the form is disposed at once.
			if (RemotingForm.Confirm(this, RemotingForm.GetResourceManager().GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
			{
				if (this.listener is Dil && this.listener.Mx())
				{
					this.StopServer(true);
				}
				else
				{
					base.Dispose();
				}
			}
		}

		private void OnHelpClick(object sender, EventArgs e)
		{
			Process.Start(RemotingForm.GetResourceManager().GetString("MESSAGE_HELP"));
		}

		private void OnServerOptionsClick(object sender, EventArgs e)
		{
			ShowWindow();
		}

		private void OnNotifyIconDoubleClick(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Only when run-as-service is checked: scans the installed services for the one named
		/// REMOTING_SERVICE_NAME and, if it is in any state other than Stopped, shows the UI as
		/// running.
		/// </summary>
		private void OnNotifyIconMouseUp(object sender, MouseEventArgs e)
		{
			if (!(this.cbRunAsService.Checked))
			{
				return;
			}
			foreach (ServiceController serviceController in ServiceController.GetServices())
			{

				if (serviceController.ServiceName.Equals(ODBCRemotingConfig.REMOTING_SERVICE_NAME) && serviceController.Status != ServiceControllerStatus.Stopped)
				{

					OnServiceRunning();

					return;
				}
			}
		}

		private void OnRunAsServiceCheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void OnClearStatusClick(object sender, EventArgs e)
		{
			if (RemotingForm.Confirm(this, RemotingForm.Strings.ConfirmClearLogs, MessageBoxButtons.YesNo, DialogResult.Yes))
			{
				rtbStatus.Text = "";
			}
		}

		/// <summary>
		/// Copies the selection if there is one, else all text, else clears the clipboard.
		/// Clipboard.SetText throws on an empty string, so the empty case has its own branch.
		/// </summary>
		private void OnCopyStatusClick(object sender, EventArgs e)
		{
			if (rtbStatus.SelectedText.Length > 0)
			{
				Clipboard.SetText(this.rtbStatus.SelectedText);
			}
			else if (rtbStatus.Text.Length > 0)
			{
				Clipboard.SetText(this.rtbStatus.Text);
			}
			else
			{
				Clipboard.Clear();
			}
		}

		private void OnLogLevelChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		/// <summary>
		/// Mirrors the log-to-file state onto the rotate and delete boxes. Their own CheckedChanged
		/// handlers also mark the form dirty and refresh the enabled states.
		/// </summary>
		private void OnLogToFileCheckedChanged(object sender, EventArgs e)
		{
			this.cbRotateLog.Checked = this.cbLogToFile.Checked;
			this.cbDeleteLog.Checked = this.cbLogToFile.Checked;

			this.MarkDirty();
			this.UpdateLogControls();
		}

		private void OnLogFileTextChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		/// <summary>
		/// With a bare name such as "log.txt", GetDirectoryName returns an empty string, so the
		/// dialog falls back to the current directory.
		/// </summary>
		private void OnBrowseLogFileClick(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();

			if (!string.IsNullOrEmpty(tbLogFile.Text))
			{
				saveFileDialog.InitialDirectory = Path.GetDirectoryName(tbLogFile.Text);
			}
			if (string.IsNullOrEmpty(saveFileDialog.InitialDirectory))
			{
				saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
			}

			// CreatePrompt asks before a new file is named, and CheckFileExists is off, so a file
			// that does not exist yet can be chosen as the log target.
			saveFileDialog.CreatePrompt = true;
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.DefaultExt = "*.txt";
			saveFileDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			saveFileDialog.FilterIndex = 0;

			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				tbLogFile.Text = saveFileDialog.FileName;
				MarkDirty();
			}
		}

		private void OnRotateLogCheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
			this.UpdateLogControls();
		}

		private void OnRotateLogDaysChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void OnDeleteLogCheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
			this.UpdateLogControls();
		}

		private void OnDeleteLogDaysChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		/// <summary>
		/// Except at Windows shutdown, closing the window only hides it back to the tray, and the
		/// cancel stops the form from closing. Otherwise the application ends only through the
		/// Dispose calls in the exit paths.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
			if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
			{
				base.OnClosing(e);
				return;
			}

			this.Hide();
			this.ShowInTaskbar = false;
			e.Cancel = true;

			base.OnClosing(e);
		}

		private static void ShowError(IWin32Window owner, String message)
		{
			MessageBox.Show(owner, message, ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Returns true only when the button pressed equals expected, for example Yes for a YesNo
		/// prompt.
		/// </summary>
		private static bool Confirm(IWin32Window owner, String message, MessageBoxButtons buttons, DialogResult expected)
		{
			return MessageBox.Show(owner, message, ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Asterisk) == expected;
		}

		/// <summary>
		/// Shows the window, puts it back in the taskbar, restores it from minimised and brings it
		/// to the front.
		/// </summary>
		private void ShowWindow()
		{
			base.Show();
			this.ShowInTaskbar = true;
			this.WindowState = FormWindowState.Normal;
			this.Activate();
			this.BringToFront();
			this.Invalidate(true);
		}
		#endregion

		#region Nested Types

		/// <summary>
		/// Status and message texts, plus setting key names. FormatStatus builds the tray tooltip:
		/// with status "Running" it returns the service name followed by " (Running)".
		/// </summary>
		public sealed class Strings
		{
			public static string FormatStatus(string status)
			{
				String empty = string.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, status);
				return empty;
			}

			public static string CouldNotStart()
			{
				String empty = string.Format("Could not start {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
				return empty;
			}

			public static string CouldNotStop()
			{
				String empty = string.Format("Could not stop {0}", ODBCRemotingConfig.REMOTING_SERVICE_NAME);
				return empty;
			}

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

			public static string ServiceStarted = "Win32 Service started.";

			public static string ConfirmClearLogs = "Are you sure you want to clear logs?";

			public static string EnablePort = "Please enable the Plain Text port or SSL port.";

			public static string SaveSettingsError = "Exception while saving settings.";

			public static string LoadSettingsError = "Exception while loading settings.";
		}

		/// <summary>
		/// Runs one listener call on a new thread and reports the result on the thread of the given
		/// ISynchronizeInvoke. Invoke is synchronous, so the worker thread waits until the UI
		/// callback has finished.
		/// </summary>
		private sealed class ListenerWorker
		{
			private MethodInvoker onSuccess;

			private MethodInvoker onFailure;

			private ISynchronizeInvoke invoker;

			private Dip listener;

			public ListenerWorker(ISynchronizeInvoke invoker, MethodInvoker onSuccess, MethodInvoker onFailure, Dip listener)
			{
				this.invoker = invoker;
				this.onSuccess = onSuccess;
				this.onFailure = onFailure;
				this.listener = listener;
			}

			/// <summary>
			/// Creating or starting the thread can fail; that failure is only logged, and neither
			/// callback is invoked.
			/// </summary>
			public void Stop()
			{
				try
				{
					Thread thread = new Thread(new ThreadStart(this.DoStop));
					thread.Start();
				}
				catch (Exception exception)
				{
					Dif.s(RemotingForm.Strings.CouldNotStop(), exception);
				}
			}

			public void Start()
			{
				try
				{
					Thread thread = new Thread(new ThreadStart(this.DoStart));
					thread.Start();
				}
				catch (Exception exception)
				{
					Dif.s(RemotingForm.Strings.CouldNotStart(), exception);
				}
			}

			/// <summary>
			/// A true result from Tg() invokes onSuccess. A false result or an exception logs and
			/// invokes onFailure when one was given. An exception from that failure invoke is
			/// swallowed so it does not escape the thread.
			/// </summary>
			private void DoStop()
			{
				try
				{
					if (this.listener.Tg())
					{
						this.invoker.Invoke(this.onSuccess, null);
					}
					else if (this.onFailure != null)
					{
						Dif.h("Could not stop listener.");
						this.invoker.Invoke(this.onFailure, null);
					}
				}
				catch (Exception exception)
				{
					Dif.s("Could not stop listener.", exception);
					if (this.onFailure != null)
					{
						try
						{
							this.invoker.Invoke(this.onFailure, null);
						}
						catch
						{
						}
					}
				}
			}

			/// <summary>
			/// Same pattern as DoStop, but the call is Mv(): true invokes onSuccess, while false or
			/// an exception logs and invokes onFailure if present.
			/// </summary>
			private void DoStart()
			{
				try
				{
					if (this.listener.Mv())
					{
						this.invoker.Invoke(this.onSuccess, null);
					}
					else if (this.onFailure != null)
					{
						Dif.h(RemotingForm.Strings.CouldNotStart());
						this.invoker.Invoke(this.onFailure, null);
					}
				}
				catch (Exception exception)
				{
					Dif.s(RemotingForm.Strings.CouldNotStart(), exception);
					if (this.onFailure != null)
					{
						try
						{
							this.invoker.Invoke(this.onFailure, null);
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Raises TextBoxTextChanged on every edit of the text box, before the value is committed.
		/// Typing a number therefore marks the form dirty at once; the handlers run before the base
		/// handling.
		/// </summary>
		private sealed class TextNumericUpDown : NumericUpDown
		{
			public event EventHandler TextBoxTextChanged;

			protected override void OnTextBoxTextChanged(object source, EventArgs e)
			{
				if (this.TextBoxTextChanged != null)
				{
					this.TextBoxTextChanged(source, e);
				}
				base.OnTextBoxTextChanged(source, e);
			}
		}

		/// <summary>
		/// Lets SetStatus marshal SetStatusText onto the UI thread.
		/// </summary>
		private delegate void SetStatusDelegate(string status);
		#endregion

		#region Helper Methods

		private void AttachEvents()
		{
			this.statusTimer.Tick += new EventHandler(this.OnStatusTimerTick);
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
			this.cbLogLevel.SelectedIndexChanged += new EventHandler(this.OnLogLevelChanged);
			this.cbLogToFile.CheckedChanged += new EventHandler(this.OnLogToFileCheckedChanged);
			this.tbLogFile.TextChanged += new EventHandler(this.OnLogFileTextChanged);
			this.btBrowseLogFile.Click += new EventHandler(this.OnBrowseLogFileClick);
			this.cbRotateLog.CheckedChanged += new EventHandler(this.OnRotateLogCheckedChanged);
			this.nudRotateLogDays.TextBoxTextChanged += new EventHandler(this.OnRotateLogDaysChanged);
			this.cbDeleteLog.CheckedChanged += new EventHandler(this.OnDeleteLogCheckedChanged);
			this.nudDeleteLogDays.TextBoxTextChanged += new EventHandler(this.OnDeleteLogDaysChanged);
		}

		/// <summary>
		/// Removes an existing Duy listener before adding a new one, so repeated loads do not stack
		/// Duy instances in Trace.Listeners.
		/// </summary>
		private static void ResetTraceListener()
		{
			RemotingForm.RemoveTraceListener();

			Duy duy = new Duy();
			Trace.Listeners.Add(duy);
		}

		/// <summary>
		/// Closes and removes only the first Duy found, then stops scanning.
		/// </summary>
		private static void RemoveTraceListener()
		{
			int num = 0;

			while (num < Trace.Listeners.Count)
			{
				if (!(Trace.Listeners[num] is Duy))
				{
					num++;
				}
				else
				{
					Trace.Listeners[num].Close();
					Trace.Listeners.RemoveAt(num);
					break;
				}
			}
		}

		/// <summary>
		/// Example: isRunning true and isBusy false enable Restart and Stop and disable Start;
		/// while isBusy is true, all three are disabled.
		/// </summary>
		private void UpdateButtons()
		{
			this.btStart.Enabled = this.menuStartServer.Enabled = !this.isRunning && !this.isBusy;
			this.btRestart.Enabled = this.menuRestartServer.Enabled = this.isRunning && !this.isBusy;
			this.btStop.Enabled = this.menuStopServer.Enabled = this.isRunning && !this.isBusy;
			this.btSave.Enabled = this.isDirty;
		}

		/// <summary>
		/// The day counters are enabled only when their checkbox is both enabled and checked.
		/// Unchecking log-to-file therefore disables the whole group.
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
			this.lbDeleteLogDays.Enabled = this.cbDeleteLog.Enabled;
		}

		private void UpdateMenu()
		{
			this.menuServerOptions.Enabled = !this.isBusy;
		}

		private void OnServiceRunning()
		{
			SetStatus(Strings.StatusRunning);
			this.isBusy = false;
			this.isRunning = true;
			UpdateControls();
		}

		/// <summary>
		/// Worker callbacks and other threads may call this. When InvokeRequired is true, the text
		/// update is marshalled synchronously to the UI thread.
		/// </summary>
		private void SetStatus(string status)
		{
			bool flag = !base.InvokeRequired;
			if (!flag)
			{
				this.Invoke(new SetStatusDelegate(SetStatusText), new object[] { status });
			}
			else
			{
				SetStatusText(status);
			}
		}

		private void UpdateControls()
		{
			this.UpdateButtons();
			this.UpdateMenu();
			this.UpdateLogControls();
		}

		private void LogError(string source, string message)
		{
			lock (syncRoot)
			{
				Dif.h(string.Format("Error: {0}, {1}", source, message));
			}
		}

		private void LogInfo(string message)
		{
			lock (syncRoot)
			{
				Dif.N(message);
			}
		}

		private void SetStatusText(string status)
		{
			notifyIcon.Text = RemotingForm.Strings.FormatStatus(status);
			this.lbStatusLabel.Text = status;
		}

		private bool ValidateSettings()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Does nothing while isRunning is true. Unsaved changes are saved first. Status becomes
		/// Restarting or Starting, and the start itself runs on a worker thread. Both success
		/// callbacks end in SetRunning, and failure goes to OnStartFailed.
		/// </summary>
		private void StartServer(bool onLoad, bool restarting)
		{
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
					SetRestarting();
				}
				else
				{
					SetStarting();
				}

				if (onLoad)
				{

					new ListenerWorker(this,
						new MethodInvoker(OnStartedOnLoad),
						new MethodInvoker(OnStartFailed),
						listener).Start();
				}
				else
				{
					new ListenerWorker(this,
						new MethodInvoker(SetRunning),
						new MethodInvoker(OnStartFailed),
						listener).Start();
				}

			}
		}

		/// <summary>
		/// Returns at once unless isRunning is true. With exit true, a successful stop disposes the
		/// form; otherwise it leads to SetStopped(false).
		/// </summary>
		private void StopServer(bool exit)
		{
			if (!isRunning)
			{
				return;
			}

			SetStopping();

			if (exit)
			{
				new ListenerWorker(this,
					new MethodInvoker(OnStoppedForExit),
					new MethodInvoker(OnStopFailed),
					listener).Stop();
			}
			else
			{
				new ListenerWorker(this,
					new MethodInvoker(OnStopped),
					new MethodInvoker(OnStopFailed),
					listener).Stop();
			}
		}

		/// <summary>
		/// If shouldRun is set, the listener is stopped first. The stop callback
		/// OnStoppedForRestart then calls SetStopped(true), which starts it again. Otherwise the
		/// listener is simply started.
		/// </summary>
		private void RestartServer()
		{
			bool flag = ValidateSettings();
			if (!flag)
			{
				return;
			}

			flag = !shouldRun;
			if (!flag)
			{
				SetRestarting();

				new ListenerWorker(this,
					new MethodInvoker(OnStoppedForRestart),
					new MethodInvoker(OnStopFailed),
					listener).Stop();
			}
			else
			{
				StartServer(false, false);
			}
		}

		/// <summary>
		/// Keeps the current listener unless there is none yet, or the new one has a different type
		/// while not running. Before replacing it, the old listener's Mx and Mz are called with the
		/// same handlers and then its Tg().
		/// </summary>
		private void CreateListener()
		{
			bool useAlternateListener = false;

			Dip newListener = null;

			if (useAlternateListener)
			{
				newListener = new Duu(commandLineArgs);
			}
			else
			{
				newListener = new DuX(commandLineArgs);
			}

			if ((listener == null) || (listener.GetType() != newListener.GetType() && !isRunning))
			{
				if (listener != null)
				{
					listener.Mx(new EventHandler<EventArgs>(OnListenerStarted));
					listener.Mz(new EventHandler<EventArgs>(OnListenerStopped));
					listener.Tg();
				}
				listener = newListener;

				// The new listener receives the start and stop handlers through MR and Mv, which
				// log the web server start and stop messages.
				listener.MR(new EventHandler<EventArgs>(OnListenerStarted));
				listener.Mv(new EventHandler<EventArgs>(OnListenerStopped));
			}
		}

		private void LoadSettings()
		{
		}

		/// <summary>
		/// Returns false without saving when CheckSettings fails. An exception is logged with its
		/// message (empty if none), shown to the user, and reported as false.
		/// </summary>
		private bool SaveSettings()
		{
			bool result;
			bool flag = CheckSettings();
			if (!flag)
			{
				result = false;
			}
			else
			{
				try
				{
					{
						result = true;
						return result;
					}
				}
				catch (Exception exception)
				{
					LogError("Save Settings", (exception.Message == null ? "" : exception.Message));
					RemotingForm.ShowError(this, RemotingForm.Strings.SaveSettingsError);
					result = false;
					return result;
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

		private bool CheckSettings()
		{
			bool result = true;

			return result;
		}

		private void OnListenerStarted(object sender, EventArgs e)
		{
			this.LogInfo(Strings.WebServerStarted);
		}

		private void OnListenerStopped(object sender, EventArgs e)
		{
			this.LogInfo(Strings.WebServerStopped);
		}
		#endregion

		private void OnStartedOnLoad()
		{
			this.SetRunning();
		}

		private void SetStarting()
		{
			this.SetStatus(Strings.StatusStarting);
			this.isBusy = true;
			UpdateControls();
		}

		private void SetRestarting()
		{
			this.SetStatus(Strings.StatusRestarting);
			this.isBusy = true;
			UpdateControls();
		}

		private void SetStopping()
		{
			this.SetStatus(Strings.StatusStopping);
			this.isBusy = true;
			UpdateControls();
		}

		/// <summary>
		/// End point of every successful start: leaves the busy state and marks the listener
		/// running.
		/// </summary>
		private void SetRunning()
		{
			this.SetStatus(Strings.StatusRunning);
			this.isBusy = false;
			this.isRunning = true;
			UpdateControls();
		}

		/// <summary>
		/// A failed start goes through SetStopped(false), which also clears shouldRun.
		/// </summary>
		private void OnStartFailed()
		{
			this.SetStopped(false);
		}

		private void OnStopped()
		{
			this.SetStopped(false);
		}

		/// <summary>
		/// Disposes the form only after the worker reports a successful stop, so exit waits for the
		/// listener.
		/// </summary>
		private void OnStoppedForExit()
		{
			base.Dispose();
		}

		private void OnStoppedForRestart()
		{
			this.SetStopped(true);
		}

		/// <summary>
		/// On restart, shouldRun and the control states are left alone; StartServer then sets
		/// Restarting and refreshes the controls. The listener is recreated before restarting, so a
		/// restart uses a replacement when the type differs.
		/// </summary>
		private void SetStopped(bool restart)
		{
			isBusy = false;
			isRunning = false;
			if (restart)
			{
				this.SetStatus(Strings.StatusRestarting);
			}
			else
			{
				shouldRun = false;
				this.SetStatus(Strings.StatusStopped);
				UpdateControls();
			}
			this.CreateListener();
			if (restart)
			{
				this.StartServer(false, true);
			}
		}

		/// <summary>
		/// Clears only isBusy and leaves isRunning true, so Stop and Restart stay enabled for
		/// another try.
		/// </summary>
		private void OnStopFailed()
		{
			this.LogError("Service", RemotingForm.Strings.CouldNotStop());
			this.isBusy = false;
			this.UpdateControls();
		}

		/// <summary>
		/// Enables Save directly as well as setting the flag, so Save lights up without waiting for
		/// UpdateButtons.
		/// </summary>
		private void MarkDirty()
		{
			if (!this.isLoading)
			{
				this.btSave.Enabled = true;
				this.isDirty = true;
			}
		}
	}
}
