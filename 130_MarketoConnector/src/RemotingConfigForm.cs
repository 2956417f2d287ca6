/*
 * Runs a tray window that starts, stops and restarts the listener held in remotingService, and
 * lets the user edit service and logging options. Toolbar buttons and tray-menu items lead into
 * StartService, Stop and Restart. These set a busy status on the UI thread, then hand the blocking
 * call to a ServiceTaskRunner on a new thread, whose success or failure callback comes back
 * through Invoke and settles the flags. The shared flags serverEnabled, started, busy and
 * settingsChanged decide which controls are enabled, through OnSettingsChanged. A timer copies
 * trace lines into the status box and keeps at most 1000 of them. InitializeMyComponent must build
 * the controls before Initialize and SetEvents touch them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ServiceProcess;
using EvdeFen.ODBC.Remoting;
using System.Diagnostics;
using System.IO;
using System.Resources;

namespace MarketoConnector
{
	internal partial class RemotingConfigForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// A static lock shared by every instance of the form. OnError and OnLog take it, so
		/// event-log writes from the UI thread and from worker threads run one at a time.
		/// </summary>
		private static object syncRoot = new object();
		/// <summary>
		/// True while the user wants the server running. Start sets it; the Stop button and
		/// ServerStopped(false) clear it. btSave_Click and Restart read it to choose between
		/// restarting and a plain start or re-initialization.
		/// </summary>
		private bool serverEnabled = true;	// start
		/// <summary>
		/// A reused buffer of exactly 1000 slots. logTimer_Tick fills it with the newest lines
		/// whenever the status box grows past 1000 lines.
		/// </summary>
		private string[] logLines = new string[1000];
		/// <summary>
		/// Arguments passed to every WindowsRemotingService built in InitializeService. The
		/// constructor replaces this value, and it becomes null when the parameterless constructor
		/// is used.
		/// </summary>
		private string[] arguments = new string[0];
		/// <summary>
		/// Whether the listener counts as running. StartService acts only while this is false, and
		/// Stop acts only while it is true.
		/// </summary>
		private bool started = false;	// started
		/// <summary>
		/// True between the start of a start, stop or restart and the callback that ends it. While
		/// it is set, UpdateControlsState and UpdateMenuState disable the start, restart and stop
		/// controls and the options menu item.
		/// </summary>
		private bool busy = false;
		/// <summary>
		/// Set by MarkSettingsChanged on any option edit. It enables Save and makes StartService
		/// call SaveSettings before applying settings.
		/// </summary>
		private bool settingsChanged = false;
		/// <summary>
		/// While this is true, MarkSettingsChanged ignores edits, so neither settingsChanged nor
		/// the Save button changes.
		/// </summary>
		private bool settingsLocked = false;

		/// <summary>
		/// Chains to the array constructor with null, so InitializeService later builds its service
		/// with null arguments.
		/// </summary>
		public RemotingConfigForm()
			: this(null)
		{
		}

		public RemotingConfigForm(string[] args)
		{
			// This must run first, because Initialize, SetEvents and the rest of the form
			// dereference the controls created here.
			InitializeMyComponent();

			// Stored before Initialize and before OnLoad calls InitializeService, which reads it.
			arguments = args;

			// Initialize and LoadSettings are guarded separately. An exception in one is logged
			// through OnError, using the text from ExceptionFormatter.j, and the other still runs,
			// so the constructor does not throw from either.
			try
			{
				Initialize();
			}
			catch (Exception ex)
			{
				OnError("Initialize", ExceptionFormatter.j(ex));
			}

			try
			{
				LoadSettings();
			}
			catch (Exception ex)
			{
				OnError("LoadSettings", ExceptionFormatter.j(ex));
			}
		}

		/// <summary>
		/// Brings the listener up when the form loads. It installs the trace listener, creates the
		/// service, then either starts the service or, if it is already running, only records that
		/// state. Any exception is logged under "Service", and base.OnLoad still runs afterwards.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				// Replaces any earlier RemotingTraceListener, so the timer has a single listener
				// to read from.
				InitializeListener();
				// On the first call this creates remotingService and attaches the listener event
				// handlers. StartService and the callbacks below rely on that field being set.
				InitializeService();
				// OnLoad stops early when ValidateParameters returns false, which skips both the
				// start and the status update.
				bool bResult = ValidateParameters();

				if (!bResult)
					return;
				
				// Only a WindowsRemotingService is asked; its Hk() result is taken as the started
				// state. Any other service type counts as not started.
				started = this.remotingService is WindowsRemotingService ? remotingService.Hk() : false;

				// If not started, StartService(true, false) runs a background start whose success
				// callback is OnStarted. If already started, ServerStarted only updates the status
				// and flags, with no background call.
				if (!started)
					StartService(true, false);
				else
					ServerStarted();
			}
			catch (Exception x)
			{
				OnError("Service", ExceptionFormatter.j(x));
			}
			
			// Runs after the service work, so the form's Load handlers see started and busy
			// already set or a start already queued.
			base.OnLoad(e);
		}

		private void Initialize()
		{
			// The tray icon uses the same "$this.Icon" resource as the form icon.
			this.notifyIconApplication.Icon = ((System.Drawing.Icon)(GetResourceManager().GetObject("$this.Icon")));
			// Enum.GetNames orders names by value: Off, Error, Warning, Info, Verbose. So each
			// item's index equals its numeric TraceLevel, for example index 2 is Warning.
			cbLogLevel.Items.AddRange(Enum.GetNames(typeof(System.Diagnostics.TraceLevel)));

			// Handlers are attached only once Initialize has got this far. If an earlier line
			// throws, the buttons and timer keep no handlers other than the two tray-icon ones
			// from InitializeMyComponent.
			SetEvents();
		}

		/// <summary>
		/// Trace.Listeners is process-wide. Each call removes the first RemotingTraceListener found
		/// and adds one new one, so calling this repeatedly does not stack copies added here.
		/// </summary>
		private static void InitializeListener()
		{
			ClearListeners();
			RemotingTraceListener weblog = new RemotingTraceListener();
			Trace.Listeners.Add(weblog);
		}

		private static void ClearListeners()
		{
			// The loop breaks right after RemoveAt. That handles only the first match and avoids
			// reading shifted indexes, and the listener is closed before it leaves the collection.
			for (int i = 0; i < Trace.Listeners.Count; i++)
			{
				if (Trace.Listeners[i] is RemotingTraceListener)
				{
					Trace.Listeners[i].Close();
					Trace.Listeners.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Each line adds a handler, so this must run only once per form; a second call would fire
		/// every handler twice. Toolbar buttons and tray-menu items share the same start, restart,
		/// stop, exit and help handlers.
		/// </summary>
		private void SetEvents()
		{
			logTimer.Tick += new System.EventHandler(logTimer_Tick);
			menubtStartServer.Click += new System.EventHandler(btStart_Click);
			menubtRestartServer.Click += new System.EventHandler(btRestart_Click);
			menubtStopServer.Click += new System.EventHandler(btStop_Click);
			menubtServerOptions.Click += new System.EventHandler(menubtServerOptions_Click);
			menubtExit.Click += new System.EventHandler(btExit_Click);
			menubtHelp.Click += new System.EventHandler(btHelp_Click);
			menubtStartApplication.Click += new EventHandler(menubtStartApplication_Click);
			btStart.Click += new System.EventHandler(btStart_Click);
			btRestart.Click += new System.EventHandler(btRestart_Click);
			btStop.Click += new System.EventHandler(btStop_Click);
			btSave.Click += new System.EventHandler(btSave_Click);
			this.btExit.Click += new System.EventHandler(btExit_Click);
			btHelp.Click += new System.EventHandler(btHelp_Click);
			cbRunAsService.CheckedChanged += new System.EventHandler(cbRunAsService_CheckedChanged);
			menuCopyStatus.Click += new EventHandler(menuCopyStatus_Click);
			menuClearStatus.Click += new EventHandler(menuClearStatus_Click);
			cbLogLevel.SelectedIndexChanged += new System.EventHandler(cbLogLevel_SelectedIndexChanged);
			cbLogToFile.CheckedChanged += new System.EventHandler(cbLogToFile_CheckedChanged);
			tbLogFile.TextChanged += new System.EventHandler(tbLogFile_TextChanged);
			btBrowseLogFile.Click += new System.EventHandler(btBrowseLogFile_Click);
			cbRotateLog.CheckedChanged += new System.EventHandler(cbRotateLog_CheckedChanged);
			// The numeric boxes use AddChangedHandler instead of ValueChanged, so each edit of
			// their text, including typing, marks the settings as changed.
			nudRotateLogDays.AddChangedHandler(new EventHandler(nudRotateLogDays_TextChanged));
			cbDeleteLog.CheckedChanged += new System.EventHandler(cbDeleteLog_CheckedChanged);
			nudDeleteLogDays.AddChangedHandler(new System.EventHandler(nudDeleteLogDays_TextChanged));
		}

		/// <summary>
		/// Disposing components also disposes the timer, the tray icon and the status context menu,
		/// which were all created with that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Control Event Handlers

		/// <summary>
		/// Runs on the UI thread on each timer tick. It appends every line returned by
		/// RemotingTraceListener.Q() to the status box, trims the box to the newest 1000 lines, and
		/// scrolls to the end.
		/// </summary>
		private void logTimer_Tick(object sender, EventArgs e)
		{
			IList<string> lines = RemotingTraceListener.Q();

			foreach (string s in lines)
			{
				tbStatus.AppendText(s + System.Environment.NewLine);

				int i = 1000 - tbStatus.Lines.Length;
				if (i < 0)
				{
					Array.Copy(tbStatus.Lines, -i, logLines, 0, 1000);
					tbStatus.Lines = logLines;
				}

				// AppendText has just added at least a newline, so TextLength is at least 1 and
				// SelectionStart is never negative. Selecting the last character and scrolling to
				// the caret keeps the newest line in view.
				tbStatus.SelectionStart = tbStatus.TextLength - 1;
				tbStatus.SelectionLength = 1;
				tbStatus.ScrollToCaret();
			}
		}

		private void menubtStartApplication_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Marks the server as wanted, then starts it with ServerStarted as the success callback.
		/// StartService does nothing if the server is already started.
		/// </summary>
		private void btStart_Click(object sender, System.EventArgs e)
		{
			serverEnabled = true;
			StartService(false, false);
		}

		private void btRestart_Click(object sender, System.EventArgs e)
		{
			Restart();
		}

		/// <summary>
		/// serverEnabled is cleared even when Stop does nothing because started is false. This
		/// makes a later Save re-initialize the service instead of restarting it.
		/// </summary>
		private void btStop_Click(object sender, System.EventArgs e)
		{
			serverEnabled = false;
			Stop(false);
		}

		/// <summary>
		/// Nothing happens if SaveSettings fails. Otherwise a wanted server is restarted; if the
		/// server is not wanted, only the service object is refreshed. Finally all control states
		/// are recomputed.
		/// </summary>
		private void btSave_Click(object sender, System.EventArgs e)
		{
			if (!SaveSettings())
				return;

			if (serverEnabled)
				Restart();
			else
				InitializeService();

			OnSettingsChanged();
		}

		private void btExit_Click(object sender, System.EventArgs e)
		{
			// Exits only when the user answers Yes.
			if (!Confirm(this, GetResourceManager().GetString("MESSAGE_EXIT"), MessageBoxButtons.YesNo, DialogResult.Yes))
				return;

			// For a ManagedRemotingService whose Hk() result is true, Stop(true) stops it in the
			// background, and DisposeThread disposes the form once the stop succeeds. Otherwise
			// the form is disposed at once.
			if (this.remotingService is ManagedRemotingService && remotingService.Hk())
				Stop(true);
			else
				Dispose();
		}

		private void btHelp_Click(object sender, System.EventArgs e)
		{
			// Passes the MESSAGE_HELP resource string to Process.Start.
			Process.Start(GetResourceManager().GetString("MESSAGE_HELP"));
		}

		private void menubtServerOptions_Click(object sender, System.EventArgs e)
		{
			ShowForm();
		}

		private void notifyIconApplication_DoubleClick(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// On each mouse-button release over the tray icon, and only when run-as-service is
		/// checked, this looks for an installed service named REMOTING_SERVICE_NAME. Any status
		/// other than Stopped, including pending states, marks the form as started.
		/// </summary>
		private void notifyIconApplication_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (cbRunAsService.Checked)
			{
				foreach (ServiceController sc in ServiceController.GetServices())
				{
					if (sc.ServiceName.Equals(ODBCRemotingConfig.REMOTING_SERVICE_NAME) && sc.Status != ServiceControllerStatus.Stopped)
					{
						ServiceStarted();
						// One match is enough, so the scan ends there.
						break;
					}
				}
			}
		}

		private void cbRunAsService_CheckedChanged(object sender, System.EventArgs e)
		{
			MarkSettingsChanged();
		}

		private void menuClearStatus_Click(object sender, System.EventArgs e)
		{
			// Only a Yes answer clears the box. Only the displayed text is cleared; the trace
			// listener and logLines are left as they are.
			if (!Confirm(this, RemotingMessages.ClearLogsConfirmation, MessageBoxButtons.YesNo, DialogResult.Yes))
				return;

			tbStatus.Text = "";
		}

		private void menuCopyStatus_Click(object sender, EventArgs e)
		{
			// Clipboard.SetText rejects null or empty text. So the code tries the selection first,
			// then the whole text, and clears the clipboard when the box is empty.
			if (tbStatus.SelectedText.Length > 0)
			{
				Clipboard.SetText(tbStatus.SelectedText);
			}
			else if (tbStatus.Text.Length > 0)
			{
				Clipboard.SetText(tbStatus.Text);
			}
			else
			{
				Clipboard.Clear();
			}
		}

		private void cbLogLevel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MarkSettingsChanged();
		}

		private void cbLogToFile_CheckedChanged(object sender, System.EventArgs e)
		{
			// The rotate and delete boxes follow the log-to-file box. Setting Checked raises their
			// own CheckedChanged only when the value actually changes, and those handlers mark the
			// change and update the controls again.
			cbRotateLog.Checked = cbLogToFile.Checked;
			cbDeleteLog.Checked = cbLogToFile.Checked;

			MarkSettingsChanged();
			UpdateOtherControls();
		}

		private void tbLogFile_TextChanged(object sender, System.EventArgs e)
		{
			MarkSettingsChanged();
		}

		/// <summary>
		/// Lets the user pick a log file path, starting in the current path's folder when one is
		/// typed. Only an OK result writes the path back.
		/// </summary>
		private void btBrowseLogFile_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fd = new SaveFileDialog();

			if (!String.IsNullOrEmpty(tbLogFile.Text))
			{
				// For example, "C:\logs\app.txt" gives "C:\logs". A root path such as "C:\" gives
				// null, which the next check replaces with the current directory.
				fd.InitialDirectory = Path.GetDirectoryName(tbLogFile.Text);
			}

			if (String.IsNullOrEmpty(fd.InitialDirectory))
			{
				fd.InitialDirectory = Directory.GetCurrentDirectory();
			}

			// Because CreatePrompt is set and CheckFileExists is cleared, the user may name a new
			// file after confirming. CheckPathExists still requires the folder to exist.
			fd.CreatePrompt = true;
			fd.CheckFileExists = false;
			fd.CheckPathExists = true;
			fd.DefaultExt = "*.txt";
			fd.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			fd.FilterIndex = 0;

			if (fd.ShowDialog(this) == DialogResult.OK)
			{
				// When the text differs, assigning it raises tbLogFile_TextChanged as well. The
				// explicit MarkSettingsChanged covers picking the same path again.
				tbLogFile.Text = fd.FileName;
				MarkSettingsChanged();
			}
		}

		private void cbRotateLog_CheckedChanged(object sender, System.EventArgs e)
		{
			MarkSettingsChanged();
			// The dependent days box is enabled only while its checkbox is both enabled and
			// checked, so each toggle refreshes those states.
			UpdateOtherControls();
		}

		private void nudRotateLogDays_TextChanged(object sender, EventArgs e)
		{
			MarkSettingsChanged();
		}

		private void cbDeleteLog_CheckedChanged(object sender, System.EventArgs e)
		{
			MarkSettingsChanged();
			UpdateOtherControls();
		}

		private void nudDeleteLogDays_TextChanged(object sender, System.EventArgs e)
		{
			MarkSettingsChanged();
		}

		#endregion Control Event Handlers

		/// <summary>
		/// Closing the window only hides it and takes it out of the taskbar; the form stays alive
		/// behind the tray icon. Exiting goes through btExit_Click instead, and a close caused by
		/// logoff or Windows shutdown is let through.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// A close that arrives with a plain CancelEventArgs yields null here and is treated
			// like any user close, so it is hidden and cancelled.
			FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
			if (closingArgs != null && closingArgs.CloseReason == CloseReason.WindowsShutDown)
			{
				base.OnClosing(e);
				return;
			}

			// ShowForm undoes these two steps when the window is reopened from the tray menu.
			this.Hide();
			this.ShowInTaskbar = false;
			e.Cancel = true;

			base.OnClosing(e);
		}

		/// <summary>
		/// Shows a modal error box whose title is the service name.
		/// </summary>
		private static void ShowError(IWin32Window owner, string e)
		{
			MessageBox.Show(owner, e, ODBCRemotingConfig.REMOTING_SERVICE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Returns true only when the clicked button equals defaultResult. For YesNo with Yes,
		/// answering No or dismissing the box gives false.
		/// </summary>
		private static bool Confirm(IWin32Window owner, string e, MessageBoxButtons buttons, DialogResult defaultResult)
		{
			return MessageBox.Show(owner, e, ODBCRemotingConfig.REMOTING_SERVICE_NAME, buttons, MessageBoxIcon.Information) == defaultResult;
		}

		/// <summary>
		/// Brings the hidden tray window back. WindowState must be reset, because the form is
		/// created minimized and out of the taskbar.
		/// </summary>
		private void ShowForm()
		{
			Show();
			ShowInTaskbar = true;
			WindowState = FormWindowState.Normal;
			Activate();
			BringToFront();
			Invalidate(true);
		}

		/// <summary>
		/// Derives the button states from the flags. Not started and not busy enables only Start.
		/// Started and not busy enables Restart and Stop. Busy disables all three. Save follows
		/// settingsChanged alone.
		/// </summary>
		private void UpdateControlsState()
		{
			btStart.Enabled = menubtStartServer.Enabled = !started && !busy;
			btRestart.Enabled = menubtRestartServer.Enabled = started && !busy;
			btStop.Enabled = menubtStopServer.Enabled = started && !busy;

			btSave.Enabled = settingsChanged;
		}

		/// <summary>
		/// Turning log-to-file off disables the whole logging group. A days box needs its checkbox
		/// enabled and checked. For example, with log-to-file on and rotate off, the rotate days
		/// box is disabled but its "days" label stays enabled.
		/// </summary>
		private void UpdateOtherControls()
		{
			tbLogFile.Enabled = cbLogToFile.Checked;
			btBrowseLogFile.Enabled = cbLogToFile.Checked;

			cbRotateLog.Enabled = cbLogToFile.Checked;
			nudRotateLogDays.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
			lbRotateLogDays.Enabled = cbRotateLog.Enabled;

			cbDeleteLog.Enabled = cbLogToFile.Checked;
			nudDeleteLogDays.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
			lbDeleteLog.Enabled = cbDeleteLog.Enabled;
		}

		/// <summary>
		/// Keeps the options menu item from reopening the window while a start, stop or restart is
		/// running.
		/// </summary>
		private void UpdateMenuState()
		{
			menubtServerOptions.Enabled = !busy;
		}

		/// <summary>
		/// Sets the same state as ServerStarted. It is reached from the tray mouse-up check when
		/// the Windows service is found running.
		/// </summary>
		private void ServiceStarted()
		{
			SetStatus(RemotingMessages.RunningStatus);
			busy = false;
			started = true;
			OnSettingsChanged();
		}

		/// <summary>
		/// Status text can be set from any thread. Off the UI thread, Invoke runs UpdateStatus on
		/// the UI thread and blocks until it is done.
		/// </summary>
		private void SetStatus(String state)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new StatusUpdater(UpdateStatus), state);
			}
			else
			{
				UpdateStatus(state);
			}
		}

		/// <summary>
		/// The single refresh point after any change to started, busy or settingsChanged. It
		/// recomputes the buttons, the menu and the logging controls in one pass.
		/// </summary>
		private void OnSettingsChanged()
		{
			UpdateControlsState();
			UpdateMenuState();
			UpdateOtherControls();
		}

		/// <summary>
		/// Formats the text as "Error: {func}, {errMsg}", for example "Error: Service, Could not
		/// stop ...", and passes it to EventLogger.R while holding syncRoot.
		/// </summary>
		private void OnError(String func, String errMsg)
		{
			lock (syncRoot)
			{
				EventLogger.R(String.Format("Error: {0}, {1}", func, errMsg));
			}
		}

		private void OnLog(String str)
		{
			lock (syncRoot)
			{
				EventLogger.Y(str);
			}
		}

		/// <summary>
		/// The tray text gets the name-plus-state form from FormatStatus. The status bar label
		/// shows the bare state, for example "Running".
		/// </summary>
		private void UpdateStatus(String str)
		{
			this.notifyIconApplication.Text = RemotingMessages.FormatStatus(str);
			lbStatusLabel.Text = str;
		}

		private bool ValidateParameters()
		{
			bool bResult = true;
			return bResult;
		}

		/// <summary>
		/// Starts the listener only when not already started. It saves pending edits, applies
		/// settings, shows Starting or Restarting, marks busy, then runs the start on a worker
		/// thread. A failed start runs StartThread, which marks the server stopped through
		/// ServerStopped(false).
		/// </summary>
		private void StartService(bool start, bool restart)
		{
			if (!started)
			{
				if (settingsChanged)
					SaveSettings();

				ApplySettings();
				
				if (!ValidateParameters())
					return;

				// Both branches set busy and refresh the controls. They differ only in the status
				// text shown, Restarting or Starting.
				if (restart)
					RestartServer();
				else
					StartServer();

				// With start true, OnLoad's path, the success callback is OnStarted; otherwise it
				// is ServerStarted. Both end in ServerStarted.
				if (start)
				{
					new ServiceTaskRunner(this, new MethodInvoker(OnStarted), new MethodInvoker(StartThread), this.remotingService).StartInBackground();
				}
				else
				{
					new ServiceTaskRunner(this, new MethodInvoker(ServerStarted), new MethodInvoker(StartThread), this.remotingService).StartInBackground();
				}
			}
		}

		/// <summary>
		/// Acts only when started. A successful stop runs DisposeThread when dispose is true,
		/// otherwise StopThread. A failure runs OperationFailed, which clears busy but leaves
		/// started true, so Stop and Restart stay enabled.
		/// </summary>
		private void Stop(bool dispose)
		{
			if (started)
			{
				BeforeStop();

				if (dispose)
				{
					new ServiceTaskRunner(this, new MethodInvoker(DisposeThread), new MethodInvoker(OperationFailed), this.remotingService).StopInBackground();
				}
				else
				{
					new ServiceTaskRunner(this, new MethodInvoker(StopThread), new MethodInvoker(OperationFailed), this.remotingService).StopInBackground();
				}
			}
		}

		/// <summary>
		/// When the server is wanted, this shows Restarting and stops it in the background. The
		/// stop's success runs RestartThread, then ServerStopped(true), InitializeService, and
		/// StartService(false, true) for a fresh start. When the server is not wanted, it tries a
		/// plain start.
		/// </summary>
		private void Restart()
		{
			if (ValidateParameters())
			{
				if (serverEnabled)
				{
					RestartServer();
					new ServiceTaskRunner(this, new MethodInvoker(RestartThread), new MethodInvoker(OperationFailed), this.remotingService).StopInBackground();
				}
				else
				{
					// StartService ignores this call while started is true.
					StartService(false, false);
				}
			}
		}

		/// <summary>
		/// Creates the service object on first use and attaches OnListenerStarted and
		/// OnListenerStopped to it. Only this method assigns remotingService, and it always builds
		/// a WindowsRemotingService, so after the first call the types match and the swap happens
		/// only while the field is null.
		/// </summary>
		private void InitializeService()
		{
			RemotingService service = new WindowsRemotingService(arguments);

			if (this.remotingService == null || (service.GetType() != this.remotingService.GetType() && !started))
			{
				if (this.remotingService != null)
				{
					// The outgoing instance gets both handlers through Hk and HU, and then Hx is
					// called, before the field is replaced.
					this.remotingService.Hk(new EventHandler<EventArgs>(OnListenerStarted));
					this.remotingService.HU(new EventHandler<EventArgs>(OnListenerStopped));
					this.remotingService.Hx();
				}

				this.remotingService = service;
				// The new instance receives the two handlers through HW and HG.
				this.remotingService.HW(new EventHandler<EventArgs>(OnListenerStarted));
				this.remotingService.HG(new EventHandler<EventArgs>(OnListenerStopped));
			}
		}

		private void LoadSettings()
		{
		}

		private bool SaveSettings()
		{
			bool bResult;

			// When LoadSettingsFromControls returns false, SaveSettings returns false and
			// btSave_Click stops there.
			if (!LoadSettingsFromControls())
				return false;
			
			try
			{
				bResult = true;
			}
			catch (Exception e)
			{
				// Uses an empty string when the exception message is null, so the formatted error
				// text is never built from null.
				OnError("Save Settings", e.Message == null ? "" : e.Message);
				ShowError(this, RemotingMessages.SaveSettingsFailedMessage);
				bResult = false;
			}
			
			return bResult;
		}

		private void ApplySettings()
		{
		}

		private bool LoadSettingsFromControls()
		{
			bool bResult = true;

			return bResult;
		}

		private void OnListenerStarted(object sender, EventArgs e)
		{
			// Writes the started message through OnLog, under the shared lock.
			OnLog(RemotingMessages.WebServerStartedMessage);
		}

		private void OnListenerStopped(object sender, EventArgs e)
		{
			OnLog(RemotingMessages.WebServerStoppedMessage);
		}

		/// <summary>
		/// The success callback of the start queued by OnLoad. It runs on the UI thread through
		/// Invoke.
		/// </summary>
		private void OnStarted()
		{
			ServerStarted();
		}

		/// <summary>
		/// Marks the form busy with the Restarting status. It runs on the UI thread before the
		/// worker thread starts, so the buttons are disabled for the whole operation.
		/// </summary>
		private void RestartServer()
		{
			SetStatus(RemotingMessages.RestartingStatus);
			busy = true;
			OnSettingsChanged();
		}

		/// <summary>
		/// Shows Stopping and marks the form busy before the background stop, which disables the
		/// controls that could start a second operation.
		/// </summary>
		private void BeforeStop()
		{
			SetStatus(RemotingMessages.StoppingStatus);
			busy = true;
			OnSettingsChanged();
		}

		/// <summary>
		/// Shows Starting and marks the form busy ahead of the background start.
		/// </summary>
		private void StartServer()
		{
			SetStatus(RemotingMessages.StartingStatus);
			busy = true;
			OnSettingsChanged();
		}

		/// <summary>
		/// Success path of a start: clears busy, sets started and shows Running, which enables
		/// Restart and Stop.
		/// </summary>
		private void ServerStarted()
		{
			SetStatus(RemotingMessages.RunningStatus);
			busy = false;
			started = true;
			OnSettingsChanged();
		}

		/// <summary>
		/// Used as the failure callback of a background start. Through Invoke it runs on the UI
		/// thread and marks the server stopped.
		/// </summary>
		private void StartThread()
		{
			ServerStopped(false);
		}

		/// <summary>
		/// Success callback of a plain stop.
		/// </summary>
		private void StopThread()
		{
			ServerStopped(false);
		}

		/// <summary>
		/// Success callback of Stop(true). It disposes the form on the UI thread after the listener
		/// has stopped.
		/// </summary>
		private void DisposeThread()
		{
			Dispose();
		}

		/// <summary>
		/// Success callback of the stop half of a restart. It leads straight into the new start.
		/// </summary>
		private void RestartThread()
		{
			ServerStopped(true);
		}

		/// <summary>
		/// Resets busy and started. A restart keeps serverEnabled and shows Restarting. Otherwise
		/// serverEnabled is cleared, Stopped is shown and the controls are refreshed. Either way
		/// the service is re-initialized, and for a restart StartService runs while started is
		/// false, so it goes ahead.
		/// </summary>
		private void ServerStopped(bool restart)
		{
			busy = false;
			started = false;

			if (restart)
			{
				SetStatus(RemotingMessages.RestartingStatus);
			}
			else
			{
				serverEnabled = false;
				SetStatus(RemotingMessages.StoppedStatus);
				OnSettingsChanged();
			}

			InitializeService();

			if (restart)
			{
				StartService(false, true);
			}
		}

		/// <summary>
		/// Failure callback for stops and restarts. It logs the stop-failure text and clears busy
		/// so the user can try again; started keeps its previous value.
		/// </summary>
		private void OperationFailed()
		{
			OnError("Service", RemotingMessages.StopFailedMessage());
			busy = false;
			OnSettingsChanged();
		}

		/// <summary>
		/// Enables Save directly instead of calling UpdateControlsState, so the other button states
		/// are left untouched.
		/// </summary>
		private void MarkSettingsChanged()
		{
			if (!settingsLocked)
			{
				btSave.Enabled = true;
				settingsChanged = true;
			}
		}

		#region Support Classes

		/// <summary>
		/// Runs one listener call on a new thread. Each instance is used for one StartInBackground
		/// or StopInBackground. Results return through invoker.Invoke, which on a Form runs the
		/// callback on the UI thread and blocks the worker until the callback finishes.
		/// </summary>
		private sealed class ServiceTaskRunner
		{
			private MethodInvoker onSuccess;
			private MethodInvoker onFailure;
			private ISynchronizeInvoke invoker;
			private RemotingService service;

			public ServiceTaskRunner(ISynchronizeInvoke invoker, MethodInvoker onSuccess, MethodInvoker onFailure, RemotingService service)
			{
				this.invoker = invoker;
				this.onSuccess = onSuccess;
				this.onFailure = onFailure;
				this.service = service;
			}

			/// <summary>
			/// If the thread cannot be created or started, the error is logged with the
			/// stop-failure text and neither callback runs.
			/// </summary>
			public void StopInBackground()
			{
				try
				{
					// A new Thread is a foreground thread by default, so the process stays alive
					// until this call returns.
					System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(RunStop));
					thread.Start();
				}
				catch (Exception e)
				{
					EventLogger.O(RemotingMessages.StopFailedMessage(), e);
				}
			}

			/// <summary>
			/// Works like StopInBackground but runs RunStart and logs the start-failure text when
			/// the thread cannot be started.
			/// </summary>
			public void StartInBackground()
			{
				try
				{
					System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(RunStart));
					thread.Start();
				}
				catch (Exception e)
				{
					EventLogger.O(RemotingMessages.StartFailedMessage(), e);
				}
			}

			/// <summary>
			/// A true result from service.Hx() runs the success callback. A false result logs and
			/// runs the failure callback if one was given. An exception thrown by the success
			/// callback is also caught below, so the failure callback can run after a partly
			/// finished success path.
			/// </summary>
			private void RunStop()
			{
				try
				{
					if (service.Hx())
					{
						invoker.Invoke(onSuccess, null);
					}
					else if (onFailure != null)
					{
						EventLogger.R("Could not stop listener.");
						invoker.Invoke(onFailure, null);
					}
				}
				catch (Exception e)
				{
					EventLogger.O("Could not stop listener.", e);

					if (onFailure != null)
					{
						// Any exception from invoking the failure callback is dropped, so it
						// cannot escape the worker thread and end the process.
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
			/// Same pattern as RunStop, but the outcome is decided by service.HG() and the
			/// start-failure text is logged.
			/// </summary>
			private void RunStart()
			{
				try
				{
					if (service.HG())
					{
						invoker.Invoke(onSuccess, null);
					}
					else if (onFailure != null)
					{
						EventLogger.R(RemotingMessages.StartFailedMessage());
						invoker.Invoke(onFailure, null);
					}
				}
				catch (Exception e)
				{
					EventLogger.O(RemotingMessages.StartFailedMessage(), e);

					if (onFailure != null)
					{
						// As in RunStop, a throwing failure callback is swallowed so the worker
						// thread ends quietly.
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
		/// Holds the fixed strings used by the form: setting names, status words, log messages and
		/// prompts. The three methods build messages around the service name.
		/// </summary>
		public sealed class RemotingMessages
		{
			public static string FormatStatus(string state)
			{
				// For example, the state "Running" becomes "<service name> (Running)".
				// UpdateStatus puts this text on the tray icon.
				return string.Format("{0} ({1})", ODBCRemotingConfig.REMOTING_SERVICE_NAME, state);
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
			/// Setting names kept as plain strings. These are static fields that are not readonly,
			/// so each holds whatever value was last assigned to it.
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

			/// <summary>
			/// Status words passed to SetStatus. The status bar shows them as they are, and the
			/// tray icon shows them through FormatStatus.
			/// </summary>
			public static string StartingStatus = "Starting";
			public static string RestartingStatus = "Restarting";
			public static string StoppingStatus = "Stopping";
			public static string RunningStatus = "Running";
			public static string StoppedStatus = "Stopped";

			/// <summary>
			/// Written through OnLog when the listener start and stop events fire.
			/// </summary>
			public static string WebServerStartedMessage = "Web server started.";
			public static string WebServerStoppedMessage = "Web server stopped.";
			public static string Win32ServiceStartedMessage = "Win32 Service started.";

			/// <summary>
			/// Prompt and message texts used by the status menu and settings handlers.
			/// </summary>
			public static string ClearLogsConfirmation = "Are you sure you want to clear logs?";
			public static string PlainOrSslPortRequired = "Please enable the Plain Text port or SSL port.";
			public static string SaveSettingsFailedMessage = "Exception while saving settings.";
			public static string LoadSettingsFailedMessage = "Exception while loading settings.";
		}

		/// <summary>
		/// A NumericUpDown that raises an extra event whenever its inner text box's text changes.
		/// </summary>
		private sealed class ChangeNotifyingUpDown : System.Windows.Forms.NumericUpDown
		{
			private EventHandler changed;

			public void AddChangedHandler(EventHandler handler)
			{
				// Handlers are combined into one multicast delegate, so adding the same handler
				// twice makes it run twice per change.
				changed += handler;
			}

			/// <summary>
			/// Calls the added handlers before the base handling, on every change to the inner text
			/// box's text, including typed changes.
			/// </summary>
			protected override void OnTextBoxTextChanged(object source, EventArgs e)
			{
				if (changed != null)
				{
					changed(source, e);
				}

				base.OnTextBoxTextChanged(source, e);
			}
		}

		/// <summary>
		/// The delegate shape SetStatus uses to marshal UpdateStatus onto the UI thread.
		/// </summary>
		private delegate void StatusUpdater(string status);

		#endregion
	}

	internal partial class RemotingConfigForm : System.Windows.Forms.Form
	{
		#region Windows Form Controls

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
		private System.Windows.Forms.RichTextBox tbStatus;
		private System.Windows.Forms.GroupBox boxOther1;
		private System.Windows.Forms.TextBox tbLogFile;
		private System.Windows.Forms.CheckBox cbLogToFile;
		private System.Windows.Forms.Label fileLabel;
		private System.Windows.Forms.Label lbLogLevel;
		private System.Windows.Forms.Button btBrowseLogFile;
		private System.Windows.Forms.ContextMenu notifyMenu;
		private System.Windows.Forms.MenuItem menubtStartApplication;
		private System.Windows.Forms.MenuItem menuSeparator1;
		private System.Windows.Forms.MenuItem menubtStartServer;
		private System.Windows.Forms.MenuItem menubtRestartServer;
		private System.Windows.Forms.MenuItem menubtStopServer;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menubtServerOptions;
		private System.Windows.Forms.MenuItem menubtHelp;
		private System.Windows.Forms.MenuItem menuSeparator2;
		private System.Windows.Forms.MenuItem menubtExit;
		private System.Windows.Forms.NotifyIcon notifyIconApplication;
		private System.Windows.Forms.Label lbDeleteLog;
		private ChangeNotifyingUpDown nudDeleteLogDays;
		private System.Windows.Forms.CheckBox cbDeleteLog;
		private System.Windows.Forms.Label lbRotateLogDays;
		private ChangeNotifyingUpDown nudRotateLogDays;
		private System.Windows.Forms.CheckBox cbRotateLog;
		private System.Windows.Forms.Timer logTimer;
		private System.Windows.Forms.ComboBox cbLogLevel;
		/// <summary>
		/// Assigned only in InitializeService. The start, stop and restart paths pass it to each
		/// ServiceTaskRunner.
		/// </summary>
		private RemotingService remotingService;
		private ContextMenuStrip statusMenu;
		private ToolStripMenuItem menuCopyStatus;
		private ToolStripMenuItem menuClearStatus;
		private TabPage tabRemoting;
		/// <summary>
		/// The log view and the two panels sit on the first tab. Their code is elsewhere, and they
		/// are only placed in the layout here.
		/// </summary>
		private LogView logView;
		private ServerOptionsPanel serverOptionsPanel;
		private RemotingSettingsPanel remotingSettingsPanel;
		#endregion

		#region Protected Windows Form overrides
		/// <summary>
		/// Owns the status menu, the tray icon and the timer, so disposing the form disposes all
		/// three.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Shared by every instance of the form and created on first use by GetResourceManager.
		/// </summary>
		private static System.Resources.ResourceManager resourceManager;

		/// <summary>
		/// Creates the manager lazily for the "RemotingForm" resources in this form's assembly, and
		/// returns the same instance afterwards.
		/// </summary>
		internal static System.Resources.ResourceManager GetResourceManager()
		{
			if ((resourceManager == null))
			{
				resourceManager = new System.Resources.ResourceManager("RemotingForm", typeof(RemotingConfigForm).Assembly);
			}
			return resourceManager;
		}
		#region Auto-generated code
		/// <summary>
		/// Builds the controls, suspends layout while setting their properties, and resumes layout
		/// at the end. Handlers other than the two tray-icon ones are attached later in SetEvents.
		/// </summary>
		private void InitializeMyComponent()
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
			this.tbStatus = new System.Windows.Forms.RichTextBox();
			this.statusMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.boxService1 = new System.Windows.Forms.GroupBox();
			this.cbRunAsService = new System.Windows.Forms.CheckBox();
			this.tabOther = new System.Windows.Forms.TabPage();
			this.boxOther1 = new System.Windows.Forms.GroupBox();
			this.lbDeleteLog = new System.Windows.Forms.Label();
			this.nudDeleteLogDays = new ChangeNotifyingUpDown();
			this.cbDeleteLog = new System.Windows.Forms.CheckBox();
			this.lbRotateLogDays = new System.Windows.Forms.Label();
			this.nudRotateLogDays = new ChangeNotifyingUpDown();
			this.cbRotateLog = new System.Windows.Forms.CheckBox();
			this.tbLogFile = new System.Windows.Forms.TextBox();
			this.cbLogToFile = new System.Windows.Forms.CheckBox();
			this.fileLabel = new System.Windows.Forms.Label();
			this.lbLogLevel = new System.Windows.Forms.Label();
			this.btBrowseLogFile = new System.Windows.Forms.Button();
			this.cbLogLevel = new System.Windows.Forms.ComboBox();
			this.notifyMenu = new System.Windows.Forms.ContextMenu();
			this.menubtStartApplication = new System.Windows.Forms.MenuItem();
			this.menuSeparator1 = new System.Windows.Forms.MenuItem();
			this.menubtStartServer = new System.Windows.Forms.MenuItem();
			this.menubtRestartServer = new System.Windows.Forms.MenuItem();
			this.menubtStopServer = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menubtServerOptions = new System.Windows.Forms.MenuItem();
			this.menubtHelp = new System.Windows.Forms.MenuItem();
			this.menuSeparator2 = new System.Windows.Forms.MenuItem();
			this.menubtExit = new System.Windows.Forms.MenuItem();
			this.notifyIconApplication = new System.Windows.Forms.NotifyIcon(this.components);
			this.logTimer = new System.Windows.Forms.Timer(this.components);
			this.tabRemoting = new System.Windows.Forms.TabPage();
			this.serverOptionsPanel = new ServerOptionsPanel();
			this.logView = new LogView();
			this.remotingSettingsPanel = new RemotingSettingsPanel();
			// Layout stays suspended until the matching ResumeLayout calls at the end, so property
			// changes do not trigger repeated layout passes.
			this.toolStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabService.SuspendLayout();
			this.boxService2.SuspendLayout();
			this.statusMenu.SuspendLayout();
			this.boxService1.SuspendLayout();
			this.tabOther.SuspendLayout();
			this.boxOther1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudDeleteLogDays)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudRotateLogDays)).BeginInit();
			this.tabRemoting.SuspendLayout();
			this.SuspendLayout();
			//
			//toolStrip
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
			this.toolStrip.Name = "F";
			this.toolStrip.Size = new System.Drawing.Size(629, 25);
			this.toolStrip.TabIndex = 39;
			this.toolStrip.Text = "toolStrip1";
			//
			//btStart
			//
			this.btStart.Image = ((System.Drawing.Image)(GetResourceManager().GetObject("btStart_Image")));
			this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStart.Name = "btStart";
			this.btStart.Size = new System.Drawing.Size(51, 22);
			this.btStart.Tag = "Start";
			this.btStart.Text = GetResourceManager().GetString("btStart_Text");
			//
			//btRestart
			//
			this.btRestart.Enabled = false;
			this.btRestart.Image = ((System.Drawing.Image)(GetResourceManager().GetObject("btRestart_Image")));
			this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btRestart.Name = "btRestart";
			this.btRestart.Size = new System.Drawing.Size(63, 22);
			this.btRestart.Tag = "Restart";
			this.btRestart.Text = GetResourceManager().GetString("btRestart_Text");
			//
			//btStop
			//
			this.btStop.Enabled = false;
			this.btStop.Image = ((System.Drawing.Image)(GetResourceManager().GetObject("btStop_Image")));
			this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStop.Name = "btStop";
			this.btStop.Size = new System.Drawing.Size(51, 22);
			this.btStop.Tag = "Stop";
			this.btStop.Text = GetResourceManager().GetString("btStop_Text");
			//
			//toolStripSeparator3
			//
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			//
			//btSave
			//
			this.btSave.Enabled = false;
			this.btSave.Image = ((System.Drawing.Image)(resourceManager.GetObject("btSave_Image")));
			this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(100, 22);
			this.btSave.Tag = "Save Changes";
			this.btSave.Text = GetResourceManager().GetString("btSave_Text");
			//
			//toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			//
			//btExit
			//
			this.btExit.Image = ((System.Drawing.Image)(resourceManager.GetObject("btExit_Image")));
			this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(45, 22);
			this.btExit.Tag = "Exit";
			this.btExit.Text = GetResourceManager().GetString("btExit_Text");
			//
			//btHelp
			//
			this.btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.btHelp.Image = ((System.Drawing.Image)(resourceManager.GetObject("btHelp_Image")));
			this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(52, 22);
			this.btHelp.Tag = "Help";
			this.btHelp.Text = GetResourceManager().GetString("btHelp_Text");
			//
			//statusStrip
			//
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbStatusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 434);
			this.statusStrip.Name = "K";
			this.statusStrip.Size = new System.Drawing.Size(629, 22);
			this.statusStrip.TabIndex = 41;
			this.statusStrip.Text = "statusStrip1";
			//
			//lbStatusLabel
			//
			this.lbStatusLabel.Name = "lbStatusLabel";
			this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
			this.lbStatusLabel.Text = GetResourceManager().GetString("lbStatusLabel_Text");
			//
			//tabControl
			//
			this.tabControl.Controls.Add(this.tabRemoting);
			this.tabControl.Controls.Add(this.tabService);
			this.tabControl.Controls.Add(this.tabOther);
			// The tab control fills whatever space the toolbar and status strip leave, because it
			// is added to the form before them (see the form's Controls.Add calls).
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 25);
			this.tabControl.Name = "i";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(629, 409);
			this.tabControl.TabIndex = 42;
			//
			//tabService
			//
			this.tabService.Controls.Add(this.boxService2);
			this.tabService.Controls.Add(this.boxService1);
			this.tabService.Location = new System.Drawing.Point(4, 22);
			this.tabService.Name = "Y";
			this.tabService.Padding = new System.Windows.Forms.Padding(3);
			this.tabService.Size = new System.Drawing.Size(621, 383);
			this.tabService.TabIndex = 0;
			this.tabService.Text = GetResourceManager().GetString("tabService_Text");
			this.tabService.UseVisualStyleBackColor = true;
			//
			//boxService2
			//
			this.boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxService2.Controls.Add(this.tbStatus);
			this.boxService2.Location = new System.Drawing.Point(8, 64);
			this.boxService2.Name = "T";
			this.boxService2.Size = new System.Drawing.Size(605, 313);
			this.boxService2.TabIndex = 1;
			this.boxService2.TabStop = false;
			this.boxService2.Text = GetResourceManager().GetString("boxService2_Text");
			//
			//tbStatus
			//
			this.tbStatus.BackColor = System.Drawing.SystemColors.Window;
			// The right-click menu with Copy and Clear. The box is read-only, so only the timer
			// and Clear change its text.
			this.tbStatus.ContextMenuStrip = this.statusMenu;
			this.tbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbStatus.Location = new System.Drawing.Point(3, 16);
			this.tbStatus.Name = "A";
			this.tbStatus.ReadOnly = true;
			this.tbStatus.Size = new System.Drawing.Size(599, 294);
			this.tbStatus.TabIndex = 0;
			this.tbStatus.TabStop = false;
			this.tbStatus.Text = "";
			//
			//statusMenu
			//
			this.statusMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyStatus,
            this.menuClearStatus});
			this.statusMenu.Name = "OV";
			this.statusMenu.Size = new System.Drawing.Size(103, 48);
			//
			//menuCopyStatus
			//
			this.menuCopyStatus.Name = "menuCopyStatus";
			this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
			this.menuCopyStatus.Text = GetResourceManager().GetString("menuCopyStatus_Text");
			//
			//menuClearStatus
			//
			this.menuClearStatus.Name = "menuClearStatus";
			this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
			this.menuClearStatus.Text = GetResourceManager().GetString("menuClearStatus_Text");
			//
			//boxService1
			//
			this.boxService1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxService1.Controls.Add(this.cbRunAsService);
			this.boxService1.Location = new System.Drawing.Point(8, 8);
			this.boxService1.Name = "w";
			this.boxService1.Size = new System.Drawing.Size(605, 50);
			this.boxService1.TabIndex = 0;
			this.boxService1.TabStop = false;
			this.boxService1.Text = GetResourceManager().GetString("boxService1_Text");
			//
			//cbRunAsService
			//
			this.cbRunAsService.AutoSize = true;
			this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
			this.cbRunAsService.Name = "S";
			this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
			this.cbRunAsService.TabIndex = 0;
			this.cbRunAsService.Text = GetResourceManager().GetString("cbRunAsService_Text");
			this.cbRunAsService.UseVisualStyleBackColor = true;
			//
			//tabOther
			//
			this.tabOther.Controls.Add(this.boxOther1);
			this.tabOther.Location = new System.Drawing.Point(4, 22);
			this.tabOther.Name = "U";
			this.tabOther.Size = new System.Drawing.Size(621, 383);
			this.tabOther.TabIndex = 3;
			this.tabOther.Text = GetResourceManager().GetString("tabOther_Text");
			this.tabOther.UseVisualStyleBackColor = true;
			//
			//boxOther1
			//
			this.boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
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
			this.boxOther1.Name = "g";
			this.boxOther1.Size = new System.Drawing.Size(605, 166);
			this.boxOther1.TabIndex = 1;
			this.boxOther1.TabStop = false;
			this.boxOther1.Text = GetResourceManager().GetString("boxOther1_Text");
			//
			//lbDeleteLog
			//
			this.lbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDeleteLog.AutoSize = true;
			this.lbDeleteLog.Location = new System.Drawing.Point(295, 136);
			this.lbDeleteLog.Name = "Vm";
			this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
			this.lbDeleteLog.TabIndex = 11;
			this.lbDeleteLog.Text = GetResourceManager().GetString("lbDeleteLog_Text");
			//
			//nudDeleteLogDays
			//
			this.nudDeleteLogDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.nudDeleteLogDays.Location = new System.Drawing.Point(235, 134);
			this.nudDeleteLogDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			// The decimal is built from {low, mid, high, flags}, so {999, 0, 0, 0} means 999.
			// Together with a minimum and value of 1, this limits the days to 1 through 999.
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
			this.nudDeleteLogDays.Name = "Vi";
			this.nudDeleteLogDays.Size = new System.Drawing.Size(57, 20);
			this.nudDeleteLogDays.TabIndex = 10;
			this.nudDeleteLogDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			//
			//cbDeleteLog
			//
			this.cbDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbDeleteLog.AutoSize = true;
			this.cbDeleteLog.Location = new System.Drawing.Point(90, 135);
			this.cbDeleteLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.cbDeleteLog.Name = "VY";
			this.cbDeleteLog.Size = new System.Drawing.Size(145, 17);
			this.cbDeleteLog.TabIndex = 9;
			this.cbDeleteLog.Text = GetResourceManager().GetString("cbDeleteLog_Text");
			this.cbDeleteLog.UseVisualStyleBackColor = true;
			//
			//lbRotateLogDays
			//
			this.lbRotateLogDays.AutoSize = true;
			this.lbRotateLogDays.Location = new System.Drawing.Point(194, 110);
			this.lbRotateLogDays.Name = "VU";
			this.lbRotateLogDays.Size = new System.Drawing.Size(29, 13);
			this.lbRotateLogDays.TabIndex = 8;
			// This label text is a literal rather than a resource lookup.
			this.lbRotateLogDays.Text = "days";
			//
			//nudRotateLogDays
			//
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
			this.nudRotateLogDays.Name = "Vw";
			this.nudRotateLogDays.Size = new System.Drawing.Size(56, 20);
			this.nudRotateLogDays.TabIndex = 7;
			this.nudRotateLogDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			//
			//cbRotateLog
			//
			this.cbRotateLog.AutoSize = true;
			this.cbRotateLog.Location = new System.Drawing.Point(10, 109);
			this.cbRotateLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.cbRotateLog.Name = "VS";
			this.cbRotateLog.Size = new System.Drawing.Size(125, 17);
			this.cbRotateLog.TabIndex = 6;
			this.cbRotateLog.Text = GetResourceManager().GetString("cbRotateLog_Text");
			this.cbRotateLog.UseVisualStyleBackColor = true;
			//
			//tbLogFile
			//
			this.tbLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbLogFile.BackColor = System.Drawing.SystemColors.Window;
			this.tbLogFile.Location = new System.Drawing.Point(73, 79);
			this.tbLogFile.Name = "b";
			this.tbLogFile.Size = new System.Drawing.Size(492, 20);
			this.tbLogFile.TabIndex = 4;
			this.tbLogFile.TabStop = false;
			//
			//cbLogToFile
			//
			this.cbLogToFile.AutoSize = true;
			this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
			this.cbLogToFile.Name = "p";
			this.cbLogToFile.Size = new System.Drawing.Size(112, 17);
			this.cbLogToFile.TabIndex = 2;
			this.cbLogToFile.Text = GetResourceManager().GetString("cbLogToFile_Text");
			this.cbLogToFile.UseVisualStyleBackColor = true;
			//
			//fileLabel
			//
			this.fileLabel.AutoSize = true;
			this.fileLabel.Location = new System.Drawing.Point(41, 82);
			this.fileLabel.Name = "j";
			this.fileLabel.Size = new System.Drawing.Size(26, 13);
			this.fileLabel.TabIndex = 3;
			this.fileLabel.Text = GetResourceManager().GetString("fileLabel_Text");
			//
			//lbLogLevel
			//
			this.lbLogLevel.AutoSize = true;
			this.lbLogLevel.Location = new System.Drawing.Point(9, 22);
			this.lbLogLevel.Name = "X";
			this.lbLogLevel.Size = new System.Drawing.Size(58, 13);
			this.lbLogLevel.TabIndex = 0;
			this.lbLogLevel.Text = GetResourceManager().GetString("label12_Text");
			//
			//btBrowseLogFile
			//
			this.btBrowseLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btBrowseLogFile.Location = new System.Drawing.Point(571, 77);
			this.btBrowseLogFile.Name = "H";
			this.btBrowseLogFile.Size = new System.Drawing.Size(28, 22);
			this.btBrowseLogFile.TabIndex = 5;
			this.btBrowseLogFile.Text = GetResourceManager().GetString("btBrowerLogFile_Text");
			this.btBrowseLogFile.UseVisualStyleBackColor = true;
			//
			//cbLogLevel
			//
			this.cbLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLogLevel.FormattingEnabled = true;
			this.cbLogLevel.Location = new System.Drawing.Point(73, 19);
			this.cbLogLevel.Name = "VA";
			this.cbLogLevel.Size = new System.Drawing.Size(153, 21);
			this.cbLogLevel.TabIndex = 1;
			//
			//notifyMenu
			//
			this.notifyMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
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
			//menubtStartApplication
			//
			this.menubtStartApplication.DefaultItem = true;
			this.menubtStartApplication.Index = 0;
			this.menubtStartApplication.Text = GetResourceManager().GetString("menubtStartApplication_Text");
			//
			//menuSeparator1
			//
			this.menuSeparator1.Index = 1;
			this.menuSeparator1.Text = "-";
			//
			//menubtStartServer
			//
			this.menubtStartServer.Index = 2;
			this.menubtStartServer.Text = GetResourceManager().GetString("menubtStartServer_Text");
			//
			//menubtRestartServer
			//
			this.menubtRestartServer.Enabled = false;
			this.menubtRestartServer.Index = 3;
			this.menubtRestartServer.Text = GetResourceManager().GetString("menubtRestartServer_Text");
			//
			//menubtStopServer
			//
			this.menubtStopServer.Enabled = false;
			this.menubtStopServer.Index = 4;
			this.menubtStopServer.Text = GetResourceManager().GetString("menubtStopServer_Text");
			//
			//menuItem5
			//
			this.menuItem5.Index = 5;
			this.menuItem5.Text = GetResourceManager().GetString("menuItem5_Text");
			//
			//menubtServerOptions
			//
			this.menubtServerOptions.Index = 6;
			this.menubtServerOptions.Text = GetResourceManager().GetString("menubtServerOptions_Text");
			//
			//menubtHelp
			//
			this.menubtHelp.Index = 7;
			this.menubtHelp.Text = GetResourceManager().GetString("menubtHelp_Text");
			//
			//menuSeparator2
			//
			this.menuSeparator2.Index = 8;
			this.menuSeparator2.Text = "-";
			//
			//menubtExit
			//
			this.menubtExit.Index = 9;
			this.menubtExit.Text = GetResourceManager().GetString("menubtExit_Text");
			//
			//notifyIconApplication
			//
			this.notifyIconApplication.ContextMenu = this.notifyMenu;
			this.notifyIconApplication.Text = GetResourceManager().GetString("notifyIconApplication_Text");
			this.notifyIconApplication.Visible = true;
			this.notifyIconApplication.DoubleClick += new System.EventHandler(this.notifyIconApplication_DoubleClick);
			this.notifyIconApplication.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconApplication_MouseUp);
			//
			//logTimer
			//
			this.logTimer.Enabled = true;
			//
			//tabRemoting
			//
			this.tabRemoting.Controls.Add(this.remotingSettingsPanel);
			this.tabRemoting.Controls.Add(this.serverOptionsPanel);
			this.tabRemoting.Controls.Add(this.logView);
			this.tabRemoting.Location = new System.Drawing.Point(4, 22);
			this.tabRemoting.Name = "Or";
			this.tabRemoting.Padding = new System.Windows.Forms.Padding(3);
			this.tabRemoting.Size = new System.Drawing.Size(621, 383);
			this.tabRemoting.TabIndex = 4;
			this.tabRemoting.Text = GetResourceManager().GetString("tabRemoting_Text");
			this.tabRemoting.UseVisualStyleBackColor = true;
			//
			//serverOptionsPanel
			//
			this.serverOptionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.serverOptionsPanel.Location = new System.Drawing.Point(8, 5);
			this.serverOptionsPanel.Margin = new System.Windows.Forms.Padding(0);
			this.serverOptionsPanel.Name = "OE";
			this.serverOptionsPanel.Size = new System.Drawing.Size(606, 107);
			this.serverOptionsPanel.TabIndex = 1;
			//
			//logView
			//
			this.logView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.logView.Location = new System.Drawing.Point(8, 115);
			this.logView.Name = "OC";
			this.logView.Size = new System.Drawing.Size(606, 263);
			this.logView.TabIndex = 0;
			//
			//remotingSettingsPanel
			//
			this.remotingSettingsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.remotingSettingsPanel.Location = new System.Drawing.Point(8, 5);
			this.remotingSettingsPanel.Margin = new System.Windows.Forms.Padding(0);
			this.remotingSettingsPanel.Name = "On";
			this.remotingSettingsPanel.Size = new System.Drawing.Size(606, 107);
			this.remotingSettingsPanel.TabIndex = 2;
			//
			//RemotingConfigForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(629, 456);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.toolStrip);
			// The same icon resource as the tray icon set in Initialize.
			this.Icon = ((System.Drawing.Icon)(GetResourceManager().GetObject("$this.Icon")));
			this.Name = "eRQ";
			// The form starts minimized, centered and out of the taskbar, so it lives only as a
			// tray icon until ShowForm restores it.
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			// The title comes from ODBCRemotingConfig.SQL_DRIVER_NAME rather than from the
			// resource file.
			this.Text = ODBCRemotingConfig.SQL_DRIVER_NAME;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			// Layout resumes in the reverse order of suspension, and PerformLayout runs for the
			// containers whose children use AutoSize.
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabService.ResumeLayout(false);
			this.boxService2.ResumeLayout(false);
			this.statusMenu.ResumeLayout(false);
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
		#endregion
		#endregion
	}
}
