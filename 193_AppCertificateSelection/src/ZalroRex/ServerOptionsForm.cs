/*
 * Runs a tray-resident settings window for a local web server. It loads options from XmlConfig
 * into the tab controls and tracks edits through SetDirty. On save it writes them back to
 * XmlConfig, to the authentication and authorization sections of Web.Config, and to the restrict
 * tag in api.rsc. Start, stop and restart go through an IConnectionStatus worker picked by
 * EnsureRightWorker; StopperStarter runs each call on its own thread and hands the result to UI
 * callbacks that update _started and _processing. A trace listener queues log lines, and a timer
 * copies them into the status box.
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
using System.Threading;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Configuration;
using System.Web.Configuration;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

using ZalroRex.UI;
using ZalroRex.Utils;

using App.CertificateSelection;
using bwo190x;

namespace ZalroRex
{
	public class ServerOptionsForm : Form
	{
		/// <summary>
		/// Holds the text shown in the window and the config key names. The CFG_ strings are the
		/// keys that LoadSettings, SaveSettings and ImportSettings read and write in XmlConfig.
		/// </summary>
		public class UIResource
		{
			/// <summary>
			/// Builds the tray tooltip text from a status word, for example "Running", as the
			/// server name followed by the status in parentheses.
			/// </summary>
			public static String StatusMessage(String status)
			{
				return String.Format("{0} ({1})", "EvdeFen APIServer", status);
			}
			public static String LogStartFails()
			{
				return String.Format("Could not start {0}", "EvdeFen APIServer");
			}
			public static String LogStopFails()
			{
				return String.Format("Could not stop {0}", "EvdeFen APIServer");
			}

			/// <summary>
			/// Keys for the service and web server settings. SaveSettings writes the SSL
			/// certificate keys only while an HTTP certificate is selected.
			/// </summary>
			public static String CFG_RUNASSERVICE = "RunAsService";
			public static String CFG_HTTP_MAXCONNECTIONS = "MaxConnections";
			public static String CFG_HTTP_USEPLAIN = "UsePlain";
			public static String CFG_HTTP_PLAINPORT = "PlainPort";
			public static String CFG_HTTP_USESSL = "UseSSL";
			public static String CFG_HTTP_SSLPORT = "SSLPort";
			public static String CFG_HTTP_SSLCERTSTORE = "SSLCertstore";
			public static String CFG_HTTP_SSLCERTSUBJECT = "SSLCertSubject";
			public static String CFG_HTTP_SSLCERTPASSWORD = "SSLCertPassword";
			public static String CFG_HTTP_SSLCERTTHUMBPRINT = "SSLCertThumbprint";

			/// <summary>
			/// Keys for the logging options on the Other tab. LoadSettings falls back to Info, a
			/// default file name, 30 rotate days and 90 delete days when a key is absent.
			/// </summary>
			public static String CFG_LOGMODE = "LogMode";
			public static String CFG_LOGTOFILE = "AllowLogFile";
			public static String CFG_LOGFILE = "LogFile";
			public static String CFG_LOGROTATE = "RotateLog";
			public static String CFG_LOGROTATEDAYS = "RotateLogDays";
			public static String CFG_LOGDELETE = "DeleteLog";
			public static String CFG_LOGDELETEDAYS = "DeleteLogDays";

			public static String CFG_REQUEST_CLIENT_CERT = "RequestClientCert";

			/// <summary>
			/// Keys for the Cloud Gateway (SSH) settings. ImportSettings writes several of these
			/// directly from an imported file.
			/// </summary>
			public static String CFG_SSH_ENABLE = "EnableSSHGatway";
			public static String CFG_SSH_HOST = "SSHHost";
			public static String CFG_SSH_PORT = "SSHPort";
			public static String CFG_SSH_AUTHMODE = "SSHAuthMode";
			public static String CFG_SSH_USER = "SSHUser";
			public static String CFG_SSH_PASSWORD = "SSHPassword";
			public static String CFG_SSH_CLIENT_CERTSTORETYPE = "SSHClientCertStoreType";
			public static String CFG_SSH_CLIENT_CERTSTORE = "SSHClientCertStore";
			public static String CFG_SSH_CLIENT_CERTSUBJECT = "SSHClientCertSubject";
			public static String CFG_SSH_CLIENT_CERTPASSWORD = "SSHClientCertPassword";
			public static String CFG_SSH_SERVER_FINGERPRINT = "SSHServerFingerprint";
			public static String CFG_SSH_REMOTE_PORT = "SSHRemotePort";
			public static String CFG_SHOW_AUTHENTICATION = "ShowAuthentication";

			/// <summary>
			/// Status words passed to NotifyStatus. They appear both in the status bar label and in
			/// the tray tooltip.
			/// </summary>
			public static string STATUS_STARTING = "Starting";
			public static string STATUS_RESTARTING = "Restarting";
			public static string STATUS_STOPPING = "Stopping";
			public static string STATUS_STARTED = "Running";
			public static string STATUS_STOPPED = "Stopped";
			/// <summary>
			/// Values stored in the Type column of the users list. GetListViewNames splits users
			/// from groups by comparing against these, ignoring case.
			/// </summary>
			public static string AUTHENTICATION_TYPE_USER = "User";
			public static string AUTHENTICATION_TYPE_GROUP = "Group";

			/// <summary>
			/// Messages written through LogInfo when the worker raises its Started or Stopped
			/// events.
			/// </summary>
			public static String PROMPT_SERVER_STARTED = "Web server started.";
			public static String PROMPT_SERVER_STOPPED = "Web server stopped.";
			public static String PROMPT_WINSERVICE_STARTED = "Win32 Service started.";
			public static String PROMPT_CLEAR_LOGS = "Are you sure you want to clear logs?";
			
			/// <summary>
			/// Texts shown by ShowError when VerifyInput, SaveSettings, LoadSettings or the SSH
			/// test fails.
			/// </summary>
			public static String ERROR_NO_PLAIN_SSL = "Please enable the Plain Text port or SSL port.";
			public static String ERROR_EXCEPTION_SAVE = "Exception while saving settings.";
			public static String ERROR_EXCEPTION_LOAD = "Exception while loading settings.";
			public static String ERROR_SSH_MISS_CLIENT_CERT = "Client certificate is required for PublicKey auth mode.";
			public static String ERROR_SSH_TEST_FAILED = "Test SSH connection failed: ";
		} // end of UIResource

		#region User Controls
		/// <summary>
		/// The four entries of the SSH auth mode combo. OnSSHAuthModeTextChanged and VerifyInput
		/// compare the combo text against these, ignoring case.
		/// </summary>
		private const String SSH_AUTH_PASSWORD = "Password";
		private const String SSH_AUTH_PUBLICKEY = "Public Key";
		private const String SSH_AUTH_MULTIFACTOR = "Multi-Factor";
		private const String SSH_AUTH_KEYBOARD = "Keyboard-Interactive";

		/// <summary>
		/// Store type codes passed to and read from ClientCertificate and CertificateManager, and
		/// saved as the SSH client store type.
		/// </summary>
		private const int CERT_STORE_USER = 0;
		private const int CERT_STORE_MACHINE = 1;
		private const int CERT_STORE_PFXFILE = 2;
		private const int CERT_STORE_PFXBLOB = 3;
		private const int CERT_STORE_PEMKEYFILE = 6;
		private const int CERT_STORE_PEMKEYBLOB = 7;
		private const int CERT_STORE_PPKFILE = 14;
		private const int CERT_STORE_PPKBLOB = 15;

		/// <summary>
		/// Selection modes passed to CertificateSelectorForm, one for the SSH client key and one
		/// for the TLS server certificate.
		/// </summary>
		private const int CERT_SELECT_SSH_CLIENT = 2;
		private const int CERT_SELECT_SERVER = 3;
		
		private ToolStrip toolStrip1;
		private ToolStripButton btStart;
		private ToolStripButton btRestart;
		private ToolStripButton btStop;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton btSave;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton btExit;
		private ToolStripButton btHelp;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel lbStatusLabel;
		private TabControl tabControl;
		private TabPage tabService;
		private TabPage tabWebServer;
		private GroupBox boxWebServer1;
		private Label label2;
		private TabPage tabOther;
		private GroupBox boxService1;
		private CheckBox cbRunAsService;
		private GroupBox boxService2;
		private RichTextBox txtStatus;
		private Label label7;
		private RadioButton rbHTTPAuthWindows;
		private RadioButton rbHTTPAuthForms;
		private ServerOptionsNumericUpDown numHTTPMaxConnections;
		private GroupBox boxWebServer2;
		private GroupBox boxOther1;
		private TextBox txtLogFile;
		private CheckBox cbLogToFile;
		private Label fileLabel;
		private Label label12;
		private Button btBrowerLogFile;
		private ContextMenu contextMenu1;
		private MenuItem menubtStartApplication;
		private MenuItem menuItem2;
		private MenuItem menubtStartServer;
		private MenuItem menubtRestartServer;
		private MenuItem menubtStopServer;
		private MenuItem menuItem5;
		private MenuItem menubtServerOptions;
		private MenuItem menubtHelp;
		private MenuItem menuItem1;
		private MenuItem menubtExit;
		private NotifyIcon notifyIconApplication;
		private CheckBox cbHTTPEnablePlain;
		private Button btHTTPSSLServerCertSelect;
		private NumericUpDown numHTTPSSLPort;
		private Label label1;
		private NumericUpDown numHTTPPlainPort;
		private Label label6;
		private Label label3;
		private TextBox txtHTTPSSLServerCertificate;
		private CheckBox cbHTTPEnableSSL;
		private Label lbDeleteLog;
		private ServerOptionsNumericUpDown numDeleteDays;
		private CheckBox cbDeleteLog;
		private Label lbRotateDays;
		private ServerOptionsNumericUpDown numRotateDays;
		private CheckBox cbRotateLog;
		private System.Windows.Forms.Timer logTimer;
		private IContainer components = null;
		/// <summary>
		/// Cleared by Stop and by OnStopDoneImpl, set again by Start. OnSaveServerClick and
		/// RestartServer read it to decide whether saving or Restart should cycle the server or
		/// only start it.
		/// </summary>
		bool autoRestart = true;
		bool launchAdmin = false;	// param launch Admin Console
		private ComboBox cbLogMode;
		/// <summary>
		/// Selected TLS server certificate. A non-null value decides which certificate keys
		/// SaveSettings writes and lets OpenBrowser prefer https.
		/// </summary>
		private ClientCertificate _certificateHTTP;
		private ClientCertificate _certificateMySQL;
		private ClientCertificate _certificateSSHClient;
		/// <summary>
		/// Fixed buffer that OnLogTimerTick reuses to keep the last MAX_ROWS_LOG lines of the
		/// status box.
		/// </summary>
		private string[] logLines = new string[MAX_ROWS_LOG];
		string[] _startargs = new string[0];
		/// <summary>
		/// True once the worker has reported a successful start, and false after a stop or a failed
		/// start.
		/// </summary>
		bool _started = false;
		/// <summary>
		/// True while a start, stop or restart is in flight. UpdateToolStripUI disables every
		/// start, stop and restart command while it is set.
		/// </summary>
		bool _processing = false;
		/// <summary>
		/// Set by SetDirty on user edits and cleared only after SaveSettings succeeds. StartServer
		/// saves first when it is set.
		/// </summary>
		bool _isDirty = false;
		/// <summary>
		/// Suppresses SetDirty while code fills controls, so loading settings does not enable Save.
		/// </summary>
		bool _settingLoading = false;
		/// <summary>
		/// Current worker, either a service or an in-process server. EnsureRightWorker replaces it
		/// only while the server is stopped.
		/// </summary>
		IConnectionStatus _worker;
		private ContextMenuStrip cmStatus;
		private ToolStripMenuItem menuCopyStatus;
		private ToolStripMenuItem menuClearStatus;

		#region Remote Access
		private TabPage tabSSHGateway;
		private GroupBox boxSSHGateway2;
		private GroupBox boxSSHGateway1;
		private CheckBox cbEnableSSHGateway;
		private Button btTestSSHConnection;
		private ComboBox cbSSHAuthMode;
		private TextBox txtSSHPassword;
		private Label label13;
		private NumericUpDown numSSHPort;
		private Label label11;
		private Label label10;
		private TextBox txtSSHServerFingerprint;
		private Button btSSHSelectClientKey;
		private Label label9;
		private TextBox txtSSHClientKey;
		private TextBox txtSSHUser;
		private Label label8;
		private TextBox txtSSHHost;
		private Label label5;
		private Label label4;
		private NumericUpDown numHTTPForwardingPort;
		private Label label14;
		private Label lbHTTPLocalPort;
		private Label label17;
		private Label label16;
		private TabPage tabAuthentication;
		private GroupBox boxAuthentication1;
		private Button btAddUser;
		private Button btDeleteUser;
		private ListView listViewUsers;
		private ColumnHeader colName;
		private ColumnHeader colType;

		#endregion Remote Access

		#endregion User Controls

		// Max lines of the log to display
		const int MAX_ROWS_LOG = 1000;
		private ToolTip portTooltip = new ToolTip();

		public ServerOptionsForm()
			: this(null)
		{

		}

		/// <summary>
		/// Construction order matters. The controls and handlers are created first, then
		/// command-line arguments may rewrite the config, then settings are loaded so the window
		/// shows what the arguments wrote.
		/// </summary>
		public ServerOptionsForm(String[] args)
		{
			InitializeComponent();
			_startargs = args;

			try
			{
				InitializeControls();

				// "--runasservice" saves RunAsService=true at once. A single argument naming an
				// existing file with the ".2qb" extension is imported. "-launchadmin" makes
				// OpenBrowser open the admin token URL.
				foreach (String arg in args) {
					if (arg != null && arg.Equals("--runasservice")) {
						XmlConfig tconfig = new XmlConfig();
						SetConfigValueBool(tconfig, UIResource.CFG_RUNASSERVICE, true);
						tconfig.SaveSettings();
					}
					else if (args.Length == 1 && File.Exists(args[0]) && Path.GetExtension(args[0]) == ".2qb") {
						ImportSettings(args);
					}
					else if (arg != null && arg.Equals("-launchadmin")) {
						launchAdmin = true;
					}
				}
			}
			catch (Exception exc)
			{
				LogError("Initialize", ExceptionFormatter.Format(exc));
			}

			// load config now
			try
			{
				// LoadSettings clears _settingLoading in its own finally block, so the flag is set
				// again here. That keeps AddUser and the radio button changes made while reading
				// Web.Config from marking the form dirty.
				LoadSettings();
				_settingLoading = true;
				try
				{
					LoadAuthenticationFromWebConfig();
				}
				finally
				{
					_settingLoading = false;
				}
			}
			catch (Exception exc)
			{
				LogError("LoadSettings", ExceptionFormatter.Format(exc));
			}
		}

		/// <summary>
		/// Copies SSH gateway values from an XML settings file into XmlConfig after the user
		/// agrees. Only the elements under /SSHSettings that are present are written; absent ones
		/// keep their previous config values.
		/// </summary>
		public void ImportSettings(String[] args)
		{
			DialogResult result = MessageBox.Show("Importing these settings will enable Remote Access. Do you wish to proceed?", "Remote Access", MessageBoxButtons.YesNo);

			if (result == DialogResult.Yes)
			{
				XmlSettingsReader settingFile = new XmlSettingsReader(null, new object());
				XmlConfig cfg = new XmlConfig();
				settingFile.SetBuildDom(true);
				settingFile.ParseFile(args[0]);

				if (settingFile.HasXPath("/SSHSettings/Host")) {
					settingFile.SetXPath("/SSHSettings/Host");
					cfg.SetValue(UIResource.CFG_SSH_HOST, settingFile.GetXText());
				}

				if (settingFile.HasXPath("/SSHSettings/Port")) {
					settingFile.SetXPath("/SSHSettings/Port");
					// int.Parse throws on a non-numeric port. The exception leaves this method
					// before anything is saved, and the constructor's catch logs it.
					SetConfigValueInt(cfg, UIResource.CFG_SSH_PORT, int.Parse(settingFile.GetXText()));
				}

				if (settingFile.HasXPath("/SSHSettings/Fingerprint")) {
					settingFile.SetXPath("/SSHSettings/Fingerprint");
					cfg.SetValue(UIResource.CFG_SSH_SERVER_FINGERPRINT, settingFile.GetXText());
				}

				if (settingFile.HasXPath("/SSHSettings/User")) {
					settingFile.SetXPath("/SSHSettings/User");
					cfg.SetValue(UIResource.CFG_SSH_USER, settingFile.GetXText());
				}

				if (settingFile.HasXPath("/SSHSettings/Userkey")) {
					settingFile.SetXPath("/SSHSettings/Userkey");

					// Userkey holds base64 text; the decoded UTF-8 key is stored as a PEM key
					// blob, and the auth mode switches to Public Key so LoadSettings rebuilds the
					// client key from it.
					byte[] decodedBytes = Convert.FromBase64String(settingFile.GetXText());
					string userkey = Encoding.UTF8.GetString(decodedBytes);
					cfg.SetValue(UIResource.CFG_SSH_AUTHMODE, SSH_AUTH_PUBLICKEY);
					SetConfigValueInt(cfg, UIResource.CFG_SSH_CLIENT_CERTSTORETYPE, CERT_STORE_PEMKEYBLOB);
					cfg.SetValue(UIResource.CFG_SSH_CLIENT_CERTSTORE, userkey);
				}

				if (settingFile.HasXPath("/SSHSettings/ForwardingPort")) {
					settingFile.SetXPath("/SSHSettings/ForwardingPort");
					SetConfigValueInt(cfg, UIResource.CFG_SSH_REMOTE_PORT, int.Parse(settingFile.GetXText()));
				}

				// The gateway is enabled whenever the user accepted the import, whatever elements
				// the file contained.
				SetConfigValueBool(cfg, UIResource.CFG_SSH_ENABLE, true);
				cfg.SaveSettings();
			}
		}

		#region UI related

		/// <summary>
		/// Installs the UI trace listener first so that start-up messages reach the status box. It
		/// then picks the worker for the configured mode. When running as a service it takes over a
		/// service that is already running instead of starting it again. A fresh start passes
		/// init=true so OnInitStartDone opens the browser afterwards.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try {
				InitializeLogForUI();

				EnsureRightWorker();
				// A service registered from another directory blocks everything here; the error
				// has already been logged by CheckServicePath.
				if (!CheckServicePath())
					return;

				if (_worker is ServiceWorker)
					_started = _worker.IsRunning;

				if (!_started)
					StartServer(true, false);
				else
					OnInitStartDone();
			}
			catch (Exception exc) {
				LogError("Service", ExceptionFormatter.Format(exc));
			}

			base.OnLoad(e);
		}

		/// <summary>
		/// Creates and lays out all controls. Most event handlers are attached later in
		/// AttachEvents; only the users list and the tray icon are wired here. The form starts
		/// minimized and out of the taskbar, and the port boxes default to DefaultPorts values.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerOptionsForm));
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
			this.txtStatus = new System.Windows.Forms.RichTextBox();
			this.cmStatus = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuCopyStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.menuClearStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.boxService1 = new System.Windows.Forms.GroupBox();
			this.cbRunAsService = new System.Windows.Forms.CheckBox();
			this.tabWebServer = new System.Windows.Forms.TabPage();
			this.boxWebServer2 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.rbHTTPAuthWindows = new System.Windows.Forms.RadioButton();
			this.rbHTTPAuthForms = new System.Windows.Forms.RadioButton();
			this.boxWebServer1 = new System.Windows.Forms.GroupBox();
			this.numHTTPMaxConnections = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.cbHTTPEnablePlain = new System.Windows.Forms.CheckBox();
			this.btHTTPSSLServerCertSelect = new System.Windows.Forms.Button();
			this.numHTTPSSLPort = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.numHTTPPlainPort = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtHTTPSSLServerCertificate = new System.Windows.Forms.TextBox();
			this.cbHTTPEnableSSL = new System.Windows.Forms.CheckBox();
			this.tabSSHGateway = new System.Windows.Forms.TabPage();
			this.btTestSSHConnection = new System.Windows.Forms.Button();
			this.boxSSHGateway2 = new System.Windows.Forms.GroupBox();
			this.lbHTTPLocalPort = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.numHTTPForwardingPort = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.label14 = new System.Windows.Forms.Label();
			this.boxSSHGateway1 = new System.Windows.Forms.GroupBox();
			this.cbSSHAuthMode = new System.Windows.Forms.ComboBox();
			this.txtSSHPassword = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.numSSHPort = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.txtSSHServerFingerprint = new System.Windows.Forms.TextBox();
			this.btSSHSelectClientKey = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.txtSSHClientKey = new System.Windows.Forms.TextBox();
			this.txtSSHUser = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtSSHHost = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cbEnableSSHGateway = new System.Windows.Forms.CheckBox();
			this.tabOther = new System.Windows.Forms.TabPage();
			this.boxOther1 = new System.Windows.Forms.GroupBox();
			this.lbDeleteLog = new System.Windows.Forms.Label();
			this.numDeleteDays = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.cbDeleteLog = new System.Windows.Forms.CheckBox();
			this.lbRotateDays = new System.Windows.Forms.Label();
			this.numRotateDays = new ZalroRex.ServerOptionsForm.ServerOptionsNumericUpDown();
			this.cbRotateLog = new System.Windows.Forms.CheckBox();
			this.txtLogFile = new System.Windows.Forms.TextBox();
			this.cbLogToFile = new System.Windows.Forms.CheckBox();
			this.fileLabel = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.btBrowerLogFile = new System.Windows.Forms.Button();
			this.cbLogMode = new System.Windows.Forms.ComboBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menubtStartApplication = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menubtStartServer = new System.Windows.Forms.MenuItem();
			this.menubtRestartServer = new System.Windows.Forms.MenuItem();
			this.menubtStopServer = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menubtServerOptions = new System.Windows.Forms.MenuItem();
			this.menubtHelp = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menubtExit = new System.Windows.Forms.MenuItem();
			this.notifyIconApplication = new System.Windows.Forms.NotifyIcon(this.components);
			this.logTimer = new System.Windows.Forms.Timer(this.components);
			this.tabAuthentication = new System.Windows.Forms.TabPage();
			this.boxAuthentication1 = new System.Windows.Forms.GroupBox();
			this.btAddUser = new System.Windows.Forms.Button();
			this.btDeleteUser = new System.Windows.Forms.Button();
			this.listViewUsers = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.boxAuthentication1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabService.SuspendLayout();
			this.boxService2.SuspendLayout();
			this.cmStatus.SuspendLayout();
			this.boxService1.SuspendLayout();
			this.tabWebServer.SuspendLayout();
			this.boxWebServer2.SuspendLayout();
			this.boxWebServer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPMaxConnections)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPSSLPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPPlainPort)).BeginInit();
			this.tabSSHGateway.SuspendLayout();
			this.boxSSHGateway2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPForwardingPort)).BeginInit();
			this.boxSSHGateway1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSSHPort)).BeginInit();
			this.tabOther.SuspendLayout();
			this.boxOther1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numDeleteDays)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numRotateDays)).BeginInit();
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
			this.toolStrip1.Size = new System.Drawing.Size(549, 25);
			this.toolStrip1.TabIndex = 39;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btStart
			// 
			this.btStart.Image = ((System.Drawing.Image)(resources.GetObject("btStart.Image")));
			this.btStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStart.Name = "btStart";
			this.btStart.Size = new System.Drawing.Size(51, 22);
			this.btStart.Tag = "Start";
			this.btStart.Text = "&Start";
			// 
			// btRestart
			// 
			this.btRestart.Enabled = false;
			this.btRestart.Image = ((System.Drawing.Image)(resources.GetObject("btRestart.Image")));
			this.btRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btRestart.Name = "btRestart";
			this.btRestart.Size = new System.Drawing.Size(63, 22);
			this.btRestart.Tag = "Restart";
			this.btRestart.Text = "&Restart";
			// 
			// btStop
			// 
			this.btStop.Enabled = false;
			this.btStop.Image = ((System.Drawing.Image)(resources.GetObject("btStop.Image")));
			this.btStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btStop.Name = "btStop";
			this.btStop.Size = new System.Drawing.Size(51, 22);
			this.btStop.Tag = "Stop";
			this.btStop.Text = "Sto&p";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// btSave
			// 
			this.btSave.Enabled = false;
			this.btSave.Image = ((System.Drawing.Image)(resources.GetObject("btSave.Image")));
			this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(100, 22);
			this.btSave.Tag = "Save Changes";
			this.btSave.Text = "Sa&ve Changes";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// btExit
			// 
			this.btExit.Image = ((System.Drawing.Image)(resources.GetObject("btExit.Image")));
			this.btExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(45, 22);
			this.btExit.Tag = "Exit";
			this.btExit.Text = "E&xit";
			// 
			// btHelp
			// 
			this.btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.btHelp.Image = ((System.Drawing.Image)(resources.GetObject("btHelp.Image")));
			this.btHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(52, 22);
			this.btHelp.Tag = "Help";
			this.btHelp.Text = "&Help";
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbStatusLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 339);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(549, 22);
			this.statusStrip1.TabIndex = 41;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// lbStatusLabel
			// 
			this.lbStatusLabel.Name = "lbStatusLabel";
			this.lbStatusLabel.Size = new System.Drawing.Size(39, 17);
			this.lbStatusLabel.Text = "Ready";
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabService);
			this.tabControl.Controls.Add(this.tabWebServer);
			this.tabControl.Controls.Add(this.tabAuthentication);
			this.tabControl.Controls.Add(this.tabSSHGateway);
			this.tabControl.Controls.Add(this.tabOther);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 25);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(549, 314);
			this.tabControl.TabIndex = 42;
			// 
			// tabService
			// 
			this.tabService.Controls.Add(this.boxService2);
			this.tabService.Controls.Add(this.boxService1);
			this.tabService.Location = new System.Drawing.Point(4, 22);
			this.tabService.Name = "tabService";
			this.tabService.Padding = new System.Windows.Forms.Padding(3);
			this.tabService.Size = new System.Drawing.Size(541, 288);
			this.tabService.TabIndex = 0;
			this.tabService.Text = "Service";
			this.tabService.UseVisualStyleBackColor = true;
			// 
			// boxService2
			// 
			this.boxService2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxService2.Controls.Add(this.txtStatus);
			this.boxService2.Location = new System.Drawing.Point(8, 64);
			this.boxService2.Name = "boxService2";
			this.boxService2.Size = new System.Drawing.Size(525, 218);
			this.boxService2.TabIndex = 1;
			this.boxService2.TabStop = false;
			this.boxService2.Text = "Status";
			// 
			// txtStatus
			// 
			this.txtStatus.BackColor = System.Drawing.SystemColors.Window;
			this.txtStatus.ContextMenuStrip = this.cmStatus;
			this.txtStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtStatus.Location = new System.Drawing.Point(3, 16);
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ReadOnly = true;
			this.txtStatus.Size = new System.Drawing.Size(519, 199);
			this.txtStatus.TabIndex = 0;
			this.txtStatus.TabStop = false;
			this.txtStatus.Text = "";
			// 
			// cmStatus
			// 
			this.cmStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyStatus,
            this.menuClearStatus});
			this.cmStatus.Name = "cmStatus";
			this.cmStatus.Size = new System.Drawing.Size(103, 48);
			// 
			// menuCopyStatus
			// 
			this.menuCopyStatus.Name = "menuCopyStatus";
			this.menuCopyStatus.Size = new System.Drawing.Size(102, 22);
			this.menuCopyStatus.Text = "&Copy";
			// 
			// menuClearStatus
			// 
			this.menuClearStatus.Name = "menuClearStatus";
			this.menuClearStatus.Size = new System.Drawing.Size(102, 22);
			this.menuClearStatus.Text = "C&lear";
			// 
			// boxService1
			// 
			this.boxService1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxService1.Controls.Add(this.cbRunAsService);
			this.boxService1.Location = new System.Drawing.Point(8, 8);
			this.boxService1.Name = "boxService1";
			this.boxService1.Size = new System.Drawing.Size(525, 50);
			this.boxService1.TabIndex = 0;
			this.boxService1.TabStop = false;
			this.boxService1.Text = "Server Environment";
			// 
			// cbRunAsService
			// 
			this.cbRunAsService.AutoSize = true;
			this.cbRunAsService.Location = new System.Drawing.Point(12, 22);
			this.cbRunAsService.Name = "cbRunAsService";
			this.cbRunAsService.Size = new System.Drawing.Size(155, 17);
			this.cbRunAsService.TabIndex = 0;
			this.cbRunAsService.Text = "&Run as a Windows Service";
			this.cbRunAsService.UseVisualStyleBackColor = true;
			// 
			// tabWebServer
			// 
			this.tabWebServer.Controls.Add(this.boxWebServer2);
			this.tabWebServer.Controls.Add(this.boxWebServer1);
			this.tabWebServer.Location = new System.Drawing.Point(4, 22);
			this.tabWebServer.Name = "tabWebServer";
			this.tabWebServer.Padding = new System.Windows.Forms.Padding(3);
			this.tabWebServer.Size = new System.Drawing.Size(541, 288);
			this.tabWebServer.TabIndex = 1;
			this.tabWebServer.Text = "Web Server";
			this.tabWebServer.UseVisualStyleBackColor = true;
			// 
			// boxWebServer2
			// 
			this.boxWebServer2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxWebServer2.Controls.Add(this.label7);
			this.boxWebServer2.Controls.Add(this.rbHTTPAuthWindows);
			this.boxWebServer2.Controls.Add(this.rbHTTPAuthForms);
			this.boxWebServer2.Location = new System.Drawing.Point(8, 202);
			this.boxWebServer2.Name = "boxWebServer2";
			this.boxWebServer2.Size = new System.Drawing.Size(525, 54);
			this.boxWebServer2.TabIndex = 36;
			this.boxWebServer2.TabStop = false;
			this.boxWebServer2.Text = "Authentication";
			this.boxWebServer2.Visible = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(9, 22);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(105, 13);
			this.label7.TabIndex = 0;
			this.label7.Text = "Authentication &Type:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbHTTPAuthWindows
			// 
			this.rbHTTPAuthWindows.AutoSize = true;
			this.rbHTTPAuthWindows.Location = new System.Drawing.Point(190, 20);
			this.rbHTTPAuthWindows.Name = "rbHTTPAuthWindows";
			this.rbHTTPAuthWindows.Size = new System.Drawing.Size(69, 17);
			this.rbHTTPAuthWindows.TabIndex = 2;
			this.rbHTTPAuthWindows.Text = "&Windows (Active Directory)";
			this.rbHTTPAuthWindows.UseVisualStyleBackColor = true;
			this.rbHTTPAuthWindows.Checked = false;
			// 
			// rbHTTPAuthForms
			// 
			this.rbHTTPAuthForms.AutoSize = true;
			this.rbHTTPAuthForms.Checked = true;
			this.rbHTTPAuthForms.Location = new System.Drawing.Point(131, 20);
			this.rbHTTPAuthForms.Name = "rbHTTPAuthForms";
			this.rbHTTPAuthForms.Size = new System.Drawing.Size(53, 17);
			this.rbHTTPAuthForms.TabIndex = 1;
			this.rbHTTPAuthForms.TabStop = true;
			this.rbHTTPAuthForms.Text = "&Forms";
			this.rbHTTPAuthForms.UseVisualStyleBackColor = true;
			// 
			// boxWebServer1
			// 
			this.boxWebServer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxWebServer1.Controls.Add(this.numHTTPMaxConnections);
			this.boxWebServer1.Controls.Add(this.label2);
			this.boxWebServer1.Controls.Add(this.cbHTTPEnablePlain);
			this.boxWebServer1.Controls.Add(this.btHTTPSSLServerCertSelect);
			this.boxWebServer1.Controls.Add(this.numHTTPSSLPort);
			this.boxWebServer1.Controls.Add(this.label1);
			this.boxWebServer1.Controls.Add(this.numHTTPPlainPort);
			this.boxWebServer1.Controls.Add(this.label6);
			this.boxWebServer1.Controls.Add(this.label3);
			this.boxWebServer1.Controls.Add(this.txtHTTPSSLServerCertificate);
			this.boxWebServer1.Controls.Add(this.cbHTTPEnableSSL);
			this.boxWebServer1.Location = new System.Drawing.Point(8, 8);
			this.boxWebServer1.Name = "boxWebServer1";
			this.boxWebServer1.Size = new System.Drawing.Size(525, 184);
			this.boxWebServer1.TabIndex = 35;
			this.boxWebServer1.TabStop = false;
			this.boxWebServer1.Text = "Connection";
			// 
			// numHTTPMaxConnections
			// 
			this.numHTTPMaxConnections.Location = new System.Drawing.Point(131, 20);
			this.numHTTPMaxConnections.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numHTTPMaxConnections.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numHTTPMaxConnections.Name = "numHTTPMaxConnections";
			this.numHTTPMaxConnections.Size = new System.Drawing.Size(61, 20);
			this.numHTTPMaxConnections.TabIndex = 1;
			this.numHTTPMaxConnections.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(92, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Max &Connections:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbHTTPEnablePlain
			// 
			this.cbHTTPEnablePlain.AutoSize = true;
			this.cbHTTPEnablePlain.Checked = true;
			this.cbHTTPEnablePlain.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbHTTPEnablePlain.Location = new System.Drawing.Point(12, 50);
			this.cbHTTPEnablePlain.Name = "cbHTTPEnablePlain";
			this.cbHTTPEnablePlain.Size = new System.Drawing.Size(109, 17);
			this.cbHTTPEnablePlain.TabIndex = 2;
			this.cbHTTPEnablePlain.Text = "Enable &Plain Text";
			this.cbHTTPEnablePlain.UseVisualStyleBackColor = true;
			// 
			// btHTTPSSLServerCertSelect
			// 
			this.btHTTPSSLServerCertSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btHTTPSSLServerCertSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btHTTPSSLServerCertSelect.Location = new System.Drawing.Point(488, 150);
			this.btHTTPSSLServerCertSelect.Name = "btHTTPSSLServerCertSelect";
			this.btHTTPSSLServerCertSelect.Size = new System.Drawing.Size(28, 22);
			this.btHTTPSSLServerCertSelect.TabIndex = 10;
			this.btHTTPSSLServerCertSelect.Text = "...";
			// 
			// numHTTPSSLPort
			// 
			this.numHTTPSSLPort.Location = new System.Drawing.Point(131, 126);
			this.numHTTPSSLPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numHTTPSSLPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numHTTPSSLPort.Name = "numHTTPSSLPort";
			this.numHTTPSSLPort.Size = new System.Drawing.Size(61, 20);
			this.numHTTPSSLPort.TabIndex = 7;
			this.numHTTPSSLPort.Value = new decimal(new int[] {
            DefaultPorts.GetSslPort(),
            0,
            0,
            0});
			portTooltip.SetToolTip(this.numHTTPSSLPort, "When specifying a different port, any system firewall rules should be updated to allow access.");
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(38, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "TLS P&ort:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numHTTPPlainPort
			// 
			this.numHTTPPlainPort.Location = new System.Drawing.Point(131, 75);
			this.numHTTPPlainPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numHTTPPlainPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numHTTPPlainPort.Name = "numHTTPPlainPort";
			this.numHTTPPlainPort.Size = new System.Drawing.Size(61, 20);
			this.numHTTPPlainPort.TabIndex = 4;
			this.numHTTPPlainPort.Value = new decimal(new int[] {
            DefaultPorts.GetPlainPort(),
            0,
            0,
            0});
			portTooltip.SetToolTip(this.numHTTPPlainPort, "When specifying a different port, any system firewall rules should be updated to allow access.");
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(38, 155);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 13);
			this.label6.TabIndex = 8;
			this.label6.Text = "Server C&ertificate:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(38, 77);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(79, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "Plain Text Po&rt:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtHTTPSSLServerCertificate
			// 
			this.txtHTTPSSLServerCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtHTTPSSLServerCertificate.BackColor = System.Drawing.SystemColors.Window;
			this.txtHTTPSSLServerCertificate.Location = new System.Drawing.Point(131, 152);
			this.txtHTTPSSLServerCertificate.Name = "txtHTTPSSLServerCertificate";
			this.txtHTTPSSLServerCertificate.ReadOnly = true;
			this.txtHTTPSSLServerCertificate.Size = new System.Drawing.Size(351, 20);
			this.txtHTTPSSLServerCertificate.TabIndex = 9;
			this.txtHTTPSSLServerCertificate.TabStop = false;
			// 
			// cbHTTPEnableSSL
			// 
			this.cbHTTPEnableSSL.AutoSize = true;
			this.cbHTTPEnableSSL.Location = new System.Drawing.Point(12, 101);
			this.cbHTTPEnableSSL.Name = "cbHTTPEnableSSL";
			this.cbHTTPEnableSSL.Size = new System.Drawing.Size(82, 17);
			this.cbHTTPEnableSSL.TabIndex = 5;
			this.cbHTTPEnableSSL.Text = "Enable &TLS";
			this.cbHTTPEnableSSL.UseVisualStyleBackColor = true;
			// 
			// tabSSHGateway
			// 
			this.tabSSHGateway.Controls.Add(this.btTestSSHConnection);
			this.tabSSHGateway.Controls.Add(this.boxSSHGateway2);
			this.tabSSHGateway.Controls.Add(this.boxSSHGateway1);
			this.tabSSHGateway.Controls.Add(this.cbEnableSSHGateway);
			this.tabSSHGateway.Location = new System.Drawing.Point(4, 22);
			this.tabSSHGateway.Name = "tabSSHGateway";
			this.tabSSHGateway.Padding = new System.Windows.Forms.Padding(3);
			this.tabSSHGateway.Size = new System.Drawing.Size(541, 288);
			this.tabSSHGateway.TabIndex = 4;
			this.tabSSHGateway.Text = "Cloud Gateway";
			this.tabSSHGateway.UseVisualStyleBackColor = true;
			// 
			// btTestSSHConnection
			// 
			this.btTestSSHConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btTestSSHConnection.Location = new System.Drawing.Point(401, 8);
			this.btTestSSHConnection.Name = "btTestSSHConnection";
			this.btTestSSHConnection.Size = new System.Drawing.Size(132, 23);
			this.btTestSSHConnection.TabIndex = 3;
			this.btTestSSHConnection.Text = "&Test Connection";
			this.btTestSSHConnection.UseVisualStyleBackColor = true;
			// 
			// boxSSHGateway2
			// 
			this.boxSSHGateway2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxSSHGateway2.Controls.Add(this.lbHTTPLocalPort);
			this.boxSSHGateway2.Controls.Add(this.label17);
			this.boxSSHGateway2.Controls.Add(this.label16);
			this.boxSSHGateway2.Controls.Add(this.numHTTPForwardingPort);
			this.boxSSHGateway2.Controls.Add(this.label14);
			this.boxSSHGateway2.Location = new System.Drawing.Point(8, 195);
			this.boxSSHGateway2.Name = "boxSSHGateway2";
			this.boxSSHGateway2.Size = new System.Drawing.Size(525, 58);
			this.boxSSHGateway2.TabIndex = 2;
			this.boxSSHGateway2.TabStop = false;
			this.boxSSHGateway2.Text = "Forwarded Port";
			// 
			// lbHTTPLocalPort
			// 
			this.lbHTTPLocalPort.AutoSize = true;
			this.lbHTTPLocalPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbHTTPLocalPort.Location = new System.Drawing.Point(276, 23);
			this.lbHTTPLocalPort.Name = "lbHTTPLocalPort";
			this.lbHTTPLocalPort.Size = new System.Drawing.Size(31, 13);
			this.lbHTTPLocalPort.TabIndex = 4;
			this.lbHTTPLocalPort.Text = DefaultPorts.GetPlainPort().ToString();
			this.lbHTTPLocalPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(212, 23);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(58, 13);
			this.label17.TabIndex = 3;
			this.label17.Text = "Local Port:";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(189, 23);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(16, 13);
			this.label16.TabIndex = 2;
			this.label16.Text = "->";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numHTTPForwardingPort
			// 
			this.numHTTPForwardingPort.Location = new System.Drawing.Point(120, 21);
			this.numHTTPForwardingPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numHTTPForwardingPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numHTTPForwardingPort.Name = "numHTTPForwardingPort";
			this.numHTTPForwardingPort.Size = new System.Drawing.Size(61, 20);
			this.numHTTPForwardingPort.TabIndex = 1;
			this.numHTTPForwardingPort.Value = new decimal(new int[] {
            DefaultPorts.GetPlainPort(),
            0,
            0,
            0});
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(9, 23);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(84, 13);
			this.label14.TabIndex = 0;
			this.label14.Text = "Forwarding Port:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// boxSSHGateway1
			// 
			this.boxSSHGateway1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxSSHGateway1.Controls.Add(this.cbSSHAuthMode);
			this.boxSSHGateway1.Controls.Add(this.txtSSHPassword);
			this.boxSSHGateway1.Controls.Add(this.label13);
			this.boxSSHGateway1.Controls.Add(this.numSSHPort);
			this.boxSSHGateway1.Controls.Add(this.label11);
			this.boxSSHGateway1.Controls.Add(this.label10);
			this.boxSSHGateway1.Controls.Add(this.txtSSHServerFingerprint);
			this.boxSSHGateway1.Controls.Add(this.btSSHSelectClientKey);
			this.boxSSHGateway1.Controls.Add(this.label9);
			this.boxSSHGateway1.Controls.Add(this.txtSSHClientKey);
			this.boxSSHGateway1.Controls.Add(this.txtSSHUser);
			this.boxSSHGateway1.Controls.Add(this.label8);
			this.boxSSHGateway1.Controls.Add(this.txtSSHHost);
			this.boxSSHGateway1.Controls.Add(this.label5);
			this.boxSSHGateway1.Controls.Add(this.label4);
			this.boxSSHGateway1.Location = new System.Drawing.Point(8, 35);
			this.boxSSHGateway1.Name = "boxSSHGateway1";
			this.boxSSHGateway1.Size = new System.Drawing.Size(525, 154);
			this.boxSSHGateway1.TabIndex = 1;
			this.boxSSHGateway1.TabStop = false;
			this.boxSSHGateway1.Text = "Server";
			// 
			// cbSSHAuthMode
			// 
			this.cbSSHAuthMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSSHAuthMode.FormattingEnabled = true;
			this.cbSSHAuthMode.Items.AddRange(new object[] {
            SSH_AUTH_PASSWORD,
            SSH_AUTH_PUBLICKEY,
            SSH_AUTH_MULTIFACTOR,
            SSH_AUTH_KEYBOARD});
			this.cbSSHAuthMode.Location = new System.Drawing.Point(120, 45);
			this.cbSSHAuthMode.Name = "cbSSHAuthMode";
			this.cbSSHAuthMode.Size = new System.Drawing.Size(150, 21);
			this.cbSSHAuthMode.TabIndex = 2;
			// 
			// txtSSHPassword
			// 
			this.txtSSHPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSSHPassword.BackColor = System.Drawing.SystemColors.Window;
			this.txtSSHPassword.Location = new System.Drawing.Point(362, 71);
			this.txtSSHPassword.Name = "txtSSHPassword";
			this.txtSSHPassword.PasswordChar = '*';
			this.txtSSHPassword.Size = new System.Drawing.Size(150, 20);
			this.txtSSHPassword.TabIndex = 4;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(300, 74);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(56, 13);
			this.label13.TabIndex = 12;
			this.label13.Text = "&Password:";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numSSHPort
			// 
			this.numSSHPort.Location = new System.Drawing.Point(362, 20);
			this.numSSHPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numSSHPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numSSHPort.Name = "numSSHPort";
			this.numSSHPort.Size = new System.Drawing.Size(61, 20);
			this.numSSHPort.TabIndex = 1;
			this.numSSHPort.Value = new decimal(new int[] {
            22,
            0,
            0,
            0});
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(300, 22);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(29, 13);
			this.label11.TabIndex = 10;
			this.label11.Text = "P&ort:";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(9, 125);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(93, 13);
			this.label10.TabIndex = 15;
			this.label10.Text = "Server &Fingerprint:";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSSHServerFingerprint
			// 
			this.txtSSHServerFingerprint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSSHServerFingerprint.BackColor = System.Drawing.SystemColors.Window;
			this.txtSSHServerFingerprint.Location = new System.Drawing.Point(120, 122);
			this.txtSSHServerFingerprint.Name = "txtSSHServerFingerprint";
			this.txtSSHServerFingerprint.Size = new System.Drawing.Size(392, 20);
			this.txtSSHServerFingerprint.TabIndex = 8;
			// 
			// btSSHSelectClientKey
			// 
			this.btSSHSelectClientKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btSSHSelectClientKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btSSHSelectClientKey.Location = new System.Drawing.Point(484, 96);
			this.btSSHSelectClientKey.Name = "btSSHSelectClientKey";
			this.btSSHSelectClientKey.Size = new System.Drawing.Size(28, 22);
			this.btSSHSelectClientKey.TabIndex = 6;
			this.btSSHSelectClientKey.Text = "...";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(9, 100);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(57, 13);
			this.label9.TabIndex = 14;
			this.label9.Text = "C&ertificate:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSSHClientKey
			// 
			this.txtSSHClientKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSSHClientKey.BackColor = System.Drawing.SystemColors.Window;
			this.txtSSHClientKey.Location = new System.Drawing.Point(120, 97);
			this.txtSSHClientKey.Name = "txtSSHClientKey";
			this.txtSSHClientKey.ReadOnly = true;
			this.txtSSHClientKey.Size = new System.Drawing.Size(358, 20);
			this.txtSSHClientKey.TabIndex = 5;
			// 
			// txtSSHUser
			// 
			this.txtSSHUser.BackColor = System.Drawing.SystemColors.Window;
			this.txtSSHUser.Location = new System.Drawing.Point(120, 71);
			this.txtSSHUser.Name = "txtSSHUser";
			this.txtSSHUser.Size = new System.Drawing.Size(150, 20);
			this.txtSSHUser.TabIndex = 3;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(9, 74);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(32, 13);
			this.label8.TabIndex = 13;
			this.label8.Text = "&User:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSSHHost
			// 
			this.txtSSHHost.BackColor = System.Drawing.SystemColors.Window;
			this.txtSSHHost.Location = new System.Drawing.Point(120, 19);
			this.txtSSHHost.Name = "txtSSHHost";
			this.txtSSHHost.Size = new System.Drawing.Size(150, 20);
			this.txtSSHHost.TabIndex = 0;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(9, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(105, 13);
			this.label5.TabIndex = 11;
			this.label5.Text = "&Authentication Type:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(9, 22);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "&Host:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbEnableSSHGateway
			// 
			this.cbEnableSSHGateway.AutoSize = true;
			this.cbEnableSSHGateway.Checked = true;
			this.cbEnableSSHGateway.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbEnableSSHGateway.Location = new System.Drawing.Point(8, 12);
			this.cbEnableSSHGateway.Name = "cbEnableSSHGateway";
			this.cbEnableSSHGateway.Size = new System.Drawing.Size(134, 17);
			this.cbEnableSSHGateway.TabIndex = 0;
			this.cbEnableSSHGateway.Text = "Enable Cloud &Gateway";
			this.cbEnableSSHGateway.UseVisualStyleBackColor = true;
			// 
			// tabOther
			// 
			this.tabOther.Controls.Add(this.boxOther1);
			this.tabOther.Location = new System.Drawing.Point(4, 22);
			this.tabOther.Name = "tabOther";
			this.tabOther.Size = new System.Drawing.Size(541, 288);
			this.tabOther.TabIndex = 3;
			this.tabOther.Text = "Other";
			this.tabOther.UseVisualStyleBackColor = true;
			// 
			// boxOther1
			// 
			this.boxOther1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.boxOther1.Controls.Add(this.lbDeleteLog);
			this.boxOther1.Controls.Add(this.numDeleteDays);
			this.boxOther1.Controls.Add(this.cbDeleteLog);
			this.boxOther1.Controls.Add(this.lbRotateDays);
			this.boxOther1.Controls.Add(this.numRotateDays);
			this.boxOther1.Controls.Add(this.cbRotateLog);
			this.boxOther1.Controls.Add(this.txtLogFile);
			this.boxOther1.Controls.Add(this.cbLogToFile);
			this.boxOther1.Controls.Add(this.fileLabel);
			this.boxOther1.Controls.Add(this.label12);
			this.boxOther1.Controls.Add(this.btBrowerLogFile);
			this.boxOther1.Controls.Add(this.cbLogMode);
			this.boxOther1.Location = new System.Drawing.Point(8, 8);
			this.boxOther1.Name = "boxOther1";
			this.boxOther1.Size = new System.Drawing.Size(525, 166);
			this.boxOther1.TabIndex = 1;
			this.boxOther1.TabStop = false;
			this.boxOther1.Text = "Logging";
			// 
			// lbDeleteLog
			// 
			this.lbDeleteLog.AutoSize = true;
			this.lbDeleteLog.Location = new System.Drawing.Point(215, 136);
			this.lbDeleteLog.Name = "lbDeleteLog";
			this.lbDeleteLog.Size = new System.Drawing.Size(29, 13);
			this.lbDeleteLog.TabIndex = 11;
			this.lbDeleteLog.Text = "days";
			// 
			// numDeleteDays
			// 
			this.numDeleteDays.Location = new System.Drawing.Point(155, 134);
			this.numDeleteDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.numDeleteDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.numDeleteDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numDeleteDays.Name = "numDeleteDays";
			this.numDeleteDays.Size = new System.Drawing.Size(57, 20);
			this.numDeleteDays.TabIndex = 10;
			this.numDeleteDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// cbDeleteLog
			// 
			this.cbDeleteLog.AutoSize = true;
			this.cbDeleteLog.Location = new System.Drawing.Point(10, 135);
			this.cbDeleteLog.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.cbDeleteLog.Name = "cbDeleteLog";
			this.cbDeleteLog.Size = new System.Drawing.Size(145, 17);
			this.cbDeleteLog.TabIndex = 9;
			this.cbDeleteLog.Text = "&Delete log files older than";
			this.cbDeleteLog.UseVisualStyleBackColor = true;
			// 
			// lbRotateDays
			// 
			this.lbRotateDays.AutoSize = true;
			this.lbRotateDays.Location = new System.Drawing.Point(194, 110);
			this.lbRotateDays.Name = "lbRotateDays";
			this.lbRotateDays.Size = new System.Drawing.Size(29, 13);
			this.lbRotateDays.TabIndex = 8;
			this.lbRotateDays.Text = "days";
			// 
			// numRotateDays
			// 
			this.numRotateDays.Location = new System.Drawing.Point(135, 108);
			this.numRotateDays.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.numRotateDays.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.numRotateDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numRotateDays.Name = "numRotateDays";
			this.numRotateDays.Size = new System.Drawing.Size(56, 20);
			this.numRotateDays.TabIndex = 7;
			this.numRotateDays.Value = new decimal(new int[] {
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
			this.cbRotateLog.Text = "&Rotate log files every";
			this.cbRotateLog.UseVisualStyleBackColor = true;
			// 
			// txtLogFile
			// 
			this.txtLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtLogFile.BackColor = System.Drawing.SystemColors.Window;
			this.txtLogFile.Location = new System.Drawing.Point(73, 79);
			this.txtLogFile.Name = "txtLogFile";
			this.txtLogFile.Size = new System.Drawing.Size(412, 20);
			this.txtLogFile.TabIndex = 4;
			this.txtLogFile.TabStop = false;
			// 
			// cbLogToFile
			// 
			this.cbLogToFile.AutoSize = true;
			this.cbLogToFile.Location = new System.Drawing.Point(10, 53);
			this.cbLogToFile.Name = "cbLogToFile";
			this.cbLogToFile.Size = new System.Drawing.Size(105, 17);
			this.cbLogToFile.TabIndex = 2;
			this.cbLogToFile.Text = "&Write log to a file";
			this.cbLogToFile.UseVisualStyleBackColor = true;
			// 
			// fileLabel
			// 
			this.fileLabel.AutoSize = true;
			this.fileLabel.Location = new System.Drawing.Point(41, 82);
			this.fileLabel.Name = "fileLabel";
			this.fileLabel.Size = new System.Drawing.Size(26, 13);
			this.fileLabel.TabIndex = 3;
			this.fileLabel.Text = "&File:";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(9, 22);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(58, 13);
			this.label12.TabIndex = 0;
			this.label12.Text = "Log &Mode:";
			// 
			// btBrowerLogFile
			// 
			this.btBrowerLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btBrowerLogFile.Location = new System.Drawing.Point(491, 77);
			this.btBrowerLogFile.Name = "btBrowerLogFile";
			this.btBrowerLogFile.Size = new System.Drawing.Size(28, 22);
			this.btBrowerLogFile.TabIndex = 5;
			this.btBrowerLogFile.Text = "...";
			this.btBrowerLogFile.UseVisualStyleBackColor = true;
			// 
			// cbLogMode
			// 
			this.cbLogMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLogMode.FormattingEnabled = true;
			this.cbLogMode.Location = new System.Drawing.Point(73, 19);
			this.cbLogMode.Name = "cbLogMode";
			this.cbLogMode.Size = new System.Drawing.Size(153, 21);
			this.cbLogMode.TabIndex = 1;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menubtStartApplication,
            this.menuItem2,
            this.menubtStartServer,
            this.menubtRestartServer,
            this.menubtStopServer,
            this.menuItem5,
            this.menubtServerOptions,
            this.menubtHelp,
            this.menuItem1,
            this.menubtExit});
			// 
			// tabAuthentication
			// 
			this.tabAuthentication.Controls.Add(this.boxAuthentication1);
			this.tabAuthentication.Location = new System.Drawing.Point(4, 22);
			this.tabAuthentication.Name = "tabAuthentication";
			this.tabAuthentication.Size = new System.Drawing.Size(541, 288);
			this.tabAuthentication.TabIndex = 5;
			this.tabAuthentication.Text = "Users";
			this.tabAuthentication.UseVisualStyleBackColor = true;
			// 
			// boxAuthentication1
			// 
			this.boxAuthentication1.Controls.Add(this.btAddUser);
			this.boxAuthentication1.Controls.Add(this.btDeleteUser);
			this.boxAuthentication1.Controls.Add(this.listViewUsers);
			this.boxAuthentication1.Location = new System.Drawing.Point(8, 8);
			this.boxAuthentication1.Name = "boxAuthentication1";
			this.boxAuthentication1.Size = new System.Drawing.Size(525, 266);
			this.boxAuthentication1.TabIndex = 1;
			this.boxAuthentication1.TabStop = false;
			this.boxAuthentication1.Text = "User Authentication";
			this.boxAuthentication1.Anchor = ((System.Windows.Forms.AnchorStyles)(((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right))));
			// 
			// btAddUser
			// 
			this.btAddUser.Location = new System.Drawing.Point(442, 20);
			this.btAddUser.Name = "btAddUser";
			this.btAddUser.Size = new System.Drawing.Size(75, 23);
			this.btAddUser.Text = "&Add...";
			this.btAddUser.UseVisualStyleBackColor = true;
			this.btAddUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			// 
			// btDeleteUser
			// 
			this.btDeleteUser.Location = new System.Drawing.Point(442, 50);
			this.btDeleteUser.Name = "btDeleteUser";
			this.btDeleteUser.Size = new System.Drawing.Size(75, 23);
			this.btDeleteUser.Text = "&Delete";
			this.btDeleteUser.UseVisualStyleBackColor = true;
			this.btDeleteUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btDeleteUser.Enabled = false;

			// 
			// listViewUsers
			// 
			this.listViewUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colType});
			this.listViewUsers.Location = new System.Drawing.Point(6, 19);
			this.listViewUsers.Size = new System.Drawing.Size(430, 240);
			this.listViewUsers.FullRowSelect = true;
			this.listViewUsers.Name = "listViewUsers";
			this.listViewUsers.UseCompatibleStateImageBehavior = false;
			this.listViewUsers.View = System.Windows.Forms.View.Details;
			this.listViewUsers.SelectedIndexChanged += new System.EventHandler(this.OnListViewUsersSelectedIndexChanged);
			this.listViewUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));

			// 
			// colName
			// 
			this.colName.Name = "colName";
			this.colName.Text = "Name";
			this.colName.Width = 280;
			// 
			// colType
			// 
			this.colType.Name = "colType";
			this.colType.Text = "Type";
			this.colType.Width = 90;


			// 
			// menubtStartApplication
			// 
			this.menubtStartApplication.DefaultItem = true;
			this.menubtStartApplication.Index = 0;
			this.menubtStartApplication.Text = "Start &Application...";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menubtStartServer
			// 
			this.menubtStartServer.Index = 2;
			this.menubtStartServer.Text = "&Start Server";
			// 
			// menubtRestartServer
			// 
			this.menubtRestartServer.Enabled = false;
			this.menubtRestartServer.Index = 3;
			this.menubtRestartServer.Text = "Restart Server";
			// 
			// menubtStopServer
			// 
			this.menubtStopServer.Enabled = false;
			this.menubtStopServer.Index = 4;
			this.menubtStopServer.Text = "Sto&p Server";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// menubtServerOptions
			// 
			this.menubtServerOptions.Index = 6;
			this.menubtServerOptions.Text = "Server &Options...";
			// 
			// menubtHelp
			// 
			this.menubtHelp.Index = 7;
			this.menubtHelp.Text = "&Help...";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 8;
			this.menuItem1.Text = "-";
			// 
			// menubtExit
			// 
			this.menubtExit.Index = 9;
			this.menubtExit.Text = "E&xit";
			// 
			// notifyIconApplication
			// 
			this.notifyIconApplication.ContextMenu = this.contextMenu1;
			this.notifyIconApplication.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon_16x16")));
			this.notifyIconApplication.Text = "EvdeFen Local Server - www.apiserver.example";
			this.notifyIconApplication.BalloonTipTitle = "EvdeFen APIServer";
			this.notifyIconApplication.BalloonTipText = String.Format("{0} server is running.", "EvdeFen APIServer");
			this.notifyIconApplication.Visible = true;
			this.notifyIconApplication.DoubleClick += new System.EventHandler(this.OnNotifyIconDoubleClick);
			this.notifyIconApplication.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnNotifyIconMouseUp);
			// 
			// logTimer
			// 
			this.logTimer.Enabled = true;
			// 
			// ServerOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(549, 361);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(565, 370);
			this.Name = "ServerOptionsForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EvdeFen APIServer";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabService.ResumeLayout(false);
			this.boxService2.ResumeLayout(false);
			this.cmStatus.ResumeLayout(false);
			this.boxService1.ResumeLayout(false);
			this.boxService1.PerformLayout();
			this.tabWebServer.ResumeLayout(false);
			this.boxWebServer2.ResumeLayout(false);
			this.boxWebServer2.PerformLayout();
			this.boxWebServer1.ResumeLayout(false);
			this.boxWebServer1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPMaxConnections)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPSSLPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPPlainPort)).EndInit();
			this.tabSSHGateway.ResumeLayout(false);
			this.tabSSHGateway.PerformLayout();
			this.boxSSHGateway2.ResumeLayout(false);
			this.boxSSHGateway2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numHTTPForwardingPort)).EndInit();
			this.boxSSHGateway1.ResumeLayout(false);
			this.boxSSHGateway1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSSHPort)).EndInit();
			this.tabOther.ResumeLayout(false);
			this.boxOther1.ResumeLayout(false);
			this.boxOther1.PerformLayout();
			this.tabAuthentication.ResumeLayout(false);
			this.tabAuthentication.PerformLayout();
			this.boxAuthentication1.ResumeLayout(false);
			this.boxAuthentication1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numDeleteDays)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numRotateDays)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Must run after InitializeComponent. It fills the log mode combo, attaches handlers and
		/// adjusts a few captions before LoadSettings sets any values.
		/// </summary>
		void InitializeControls()
		{
			// The items are the TraceLevel names, so LoadSettings can select the item matching
			// logmode.ToString() and SaveSettings can store the selected name for Enum.Parse to
			// read back.
			cbLogMode.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));

			AttachEvents();

			if ("EvdeFen".ToLowerInvariant() == "gotomyqb") {
				this.tabSSHGateway.Text = "Remote Access";
				this.boxSSHGateway1.Text = "Remote Access Server";
				this.cbEnableSSHGateway.Text = "Enable Remote Access";
			}

			// Makes the Authentication group on the Web Server tab visible; the designer creates
			// it hidden.
			if ("EvdeFen APIServer".ToLowerInvariant().Equals("evdefen apiserver") || "EvdeFen APIServer".ToLowerInvariant().Equals("melmetro connect"))
				this.boxWebServer2.Visible = true;
		}

		/// <summary>
		/// Replaces any earlier queued listener with a new one, so repeated calls keep exactly one
		/// listener of this type feeding the status box.
		/// </summary>
		static void InitializeLogForUI()
		{
			RemoveUITraceListener();

			dvo160b.QueuedTraceListener uilog = new dvo160b.QueuedTraceListener();
			Trace.Listeners.Add(uilog);
		}

		/// <summary>
		/// Only the first matching listener is closed and removed; the loop stops there.
		/// </summary>
		static void RemoveUITraceListener()
		{
			for (int i = 0; i < Trace.Listeners.Count; i++)
			{
				if (Trace.Listeners[i] is dvo160b.QueuedTraceListener)
				{
					Trace.Listeners[i].Close();
					Trace.Listeners.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Routes the tray menu items and the toolbar buttons to the same handlers, so both stay in
		/// step through UpdateToolStripUI. The custom numeric boxes are hooked on TextChanged so
		/// typing marks the form dirty before the value is committed.
		/// </summary>
		void AttachEvents()
		{
			this.logTimer.Tick += this.OnLogTimerTick;

			this.menubtStartServer.Click += this.OnStartServerClick;
			this.menubtRestartServer.Click += this.OnRestartServerClick;
			this.menubtStopServer.Click += this.OnStopServerClick;
			this.menubtServerOptions.Click += this.OnServerOptionsClick;
			this.menubtExit.Click += this.OnExitClick;
			this.menubtHelp.Click += this.OnHelpClick;
			this.menubtStartApplication.Click += this.OnStartApplicationClick;

			this.btStart.Click += this.OnStartServerClick;
			this.btRestart.Click += this.OnRestartServerClick;
			this.btStop.Click += this.OnStopServerClick;
			this.btSave.Click += this.OnSaveServerClick;
			this.btExit.Click += this.OnExitClick;
			this.btHelp.Click += this.OnHelpClick;

			this.cbRunAsService.CheckedChanged += this.OnRunAsServiceCheckedChanged;
			this.menuCopyStatus.Click += this.OnCopyStatusClick;
			this.menuClearStatus.Click += this.OnClearStatusClick;

			this.numHTTPMaxConnections.TextChanged += this.OnHTTPMaxConnectionsValueChanged;
			this.cbHTTPEnablePlain.CheckedChanged += this.OnHTTPEnablePlainCheckedChanged;
			this.numHTTPPlainPort.TextChanged += this.OnHTTPPlainPortValueChanged;
			this.cbHTTPEnableSSL.CheckedChanged += this.OnHTTPEnableSSLCheckedChanged;
			this.numHTTPSSLPort.TextChanged += this.OnHTTPSSLPortValueChanged;
			this.rbHTTPAuthForms.CheckedChanged += this.OnHTTPAuthFormsCheckChanged;
			this.rbHTTPAuthWindows.CheckedChanged += this.OnHTTPAuthWindowsCheckChanged;
			this.btHTTPSSLServerCertSelect.Click += this.OnHTTPSSLServerCertSelectClick;

			this.cbEnableSSHGateway.CheckedChanged += this.OnEnableSSHGatewayCheckedChanged;
			this.txtSSHHost.TextChanged += this.OnSSHHostTextChanged;
			this.numSSHPort.ValueChanged += this.OnSSHPortValueChanged;
			this.txtSSHUser.TextChanged += this.OnSSHUserTextChanged;
			this.txtSSHPassword.TextChanged += this.OnSSHPasswordTextChanged;
			this.cbSSHAuthMode.TextChanged += this.OnSSHAuthModeTextChanged;
			this.txtSSHServerFingerprint.TextChanged += this.OnSSHServerFingerprintTextChanged;
			this.numHTTPForwardingPort.ValueChanged += this.OnHTTPForwardingPortValueChanged;
			this.btSSHSelectClientKey.Click += this.OnSSHSelectClientKeyClick;
			this.btTestSSHConnection.Click += this.OnTestSSHConnectionClick;

			this.cbLogMode.SelectedIndexChanged += this.OnLogModeSelectedChanged;
			this.cbLogToFile.CheckedChanged += this.OnLogToFileCheckedChanged;
			this.txtLogFile.TextChanged += this.OnLogFileTextChanged;
			this.btBrowerLogFile.Click += this.OnBrowerLogFileClick;
			this.cbRotateLog.CheckedChanged += this.OnRotateLogClick;
			this.numRotateDays.TextChanged += this.OnRotateDaysChanged;
			this.cbDeleteLog.CheckedChanged += this.OnDeleteLogClick;
			this.numDeleteDays.TextChanged += this.OnDeleteDaysChanged;

			this.btAddUser.Click += this.OnAddUser;
			this.btDeleteUser.Click += this.OnDeleteUser;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called by logTimer on the UI thread. It appends every queued trace line and trims the
		/// box so it never holds more than MAX_ROWS_LOG lines.
		/// </summary>
		void OnLogTimerTick(object sender, EventArgs e)
		{
			IList<String> lines = dvo160b.QueuedTraceListener.DrainMessages();

			foreach (String line in lines)
			{
				txtStatus.AppendText(line + Environment.NewLine);
				int number = MAX_ROWS_LOG - txtStatus.Lines.Length;
				if (number < 0) {
					Array.Copy(txtStatus.Lines, -number, logLines, 0, MAX_ROWS_LOG);
					txtStatus.Lines = logLines;
				}
				// Selecting the last character and scrolling to the caret keeps the newest line in
				// view.
				txtStatus.SelectionStart = txtStatus.TextLength - 1;
				txtStatus.SelectionLength = 1;
				txtStatus.ScrollToCaret();
			}
		}

		/// <summary>
		/// Starts the server when it is stopped, then opens the browser at the root path without
		/// waiting for the start to finish.
		/// </summary>
		void OnStartApplicationClick(Object sender, EventArgs e)
		{
			if (btStart.Enabled)
				btStart.PerformClick();
			OpenBrowser("");
		}

		/// <summary>
		/// An explicit start turns autoRestart back on, so later saves restart the server again.
		/// </summary>
		void OnStartServerClick(Object sender, EventArgs e)
		{
			autoRestart = true;
			StartServer(false, false);
		}

		void OnRestartServerClick(Object sender, EventArgs e)
		{
			RestartServer();
		}

		void OnStopServerClick(Object sender, EventArgs e)
		{
			// Clearing autoRestart keeps a later save from restarting a server the user stopped on
			// purpose.
			autoRestart = false;
			StopServer(false);
		}

		/// <summary>
		/// After a successful save a running server is restarted so the new settings apply.
		/// Otherwise only the worker type is refreshed, in case Run as Service changed.
		/// </summary>
		void OnSaveServerClick(Object sender, EventArgs e)
		{
			if (SaveSettings())
			{
				if (autoRestart)
					RestartServer();
				else
					EnsureRightWorker();
				UpdateUI();
			}
		}

		/// <summary>
		/// An in-process server is stopped first, and OnStopDone_Exit disposes the form once the
		/// stop completes. With a service worker or a stopped server the form is disposed at once
		/// and any service keeps running.
		/// </summary>
		void OnExitClick(Object sender, EventArgs e)
		{
			if (!ShowPrompt(this, "Are you sure you want to exit?", MessageBoxButtons.YesNo, DialogResult.Yes))
				return;

			if ((_worker is LocalWorker) && (_worker.IsRunning))
				StopServer(true);
			else
				Dispose();
		}

		/// <summary>
		/// Opens the help page through explorer.exe. If that launch throws, it logs the error and
		/// lets the shell open the URL directly.
		/// </summary>
		void OnHelpClick(object sender, EventArgs e)
		{
			String helpURL = "http://www.apiserver.example/embeddedserver/?version=" + 19;
			try
			{
				Process.Start(new ProcessStartInfo(@"explorer.exe", "\"" + helpURL + "\""));
			}
			catch (System.Exception ex)
			{
				Logger.Error("Open browser falied! Error:" + ex.Message);
				Process.Start(helpURL);
			}
		}

		void OnServerOptionsClick(object sender, EventArgs e)
		{
			RestoreMainWindow();
		}

		void OnNotifyIconDoubleClick(object sender, EventArgs e)
		{
			OpenBrowser("");
		}

		/// <summary>
		/// In service mode any tray click checks whether the service named after the server exists
		/// and is not stopped. If so the UI is switched to the started state, which picks up a
		/// service started outside this window.
		/// </summary>
		void OnNotifyIconMouseUp(object sender, MouseEventArgs e)
		{
			if (cbRunAsService.Checked)
			{
				ServiceController[] services = ServiceController.GetServices();
				for (int i = 0; i < services.Length; i++)
				{
					ServiceController service = services[i];
					if (service.ServiceName.Equals("EvdeFen APIServer") && service.Status != ServiceControllerStatus.Stopped)
					{
						ShowStarted();
						break;
					}
				}
			}
		}

		void OnRunAsServiceCheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		void OnClearStatusClick(object sender, EventArgs e)
		{
			if (!ShowPrompt(this, UIResource.PROMPT_CLEAR_LOGS, MessageBoxButtons.YesNo, DialogResult.Yes))
				return;

			txtStatus.Text = "";
		}

		/// <summary>
		/// Copies the selected text, or the whole log when nothing is selected, and clears the
		/// clipboard when the log is empty.
		/// </summary>
		void OnCopyStatusClick(object sender, EventArgs e)
		{
			if (txtStatus.SelectedText.Length > 0)
				Clipboard.SetText(txtStatus.SelectedText);
			else if (txtStatus.Text.Length > 0)
				Clipboard.SetText(txtStatus.Text);
			else
				Clipboard.Clear();
		}

		void OnHTTPMaxConnectionsValueChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		/// <summary>
		/// Enabling or disabling plain text can change the local port shown on the Cloud Gateway
		/// tab, so the forwarding port is recomputed.
		/// </summary>
		void OnHTTPEnablePlainCheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateHTTPUI();
			UpdateSSHForwardingPorts();
		}
		
		void OnHTTPPlainPortValueChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateSSHForwardingPorts();
		}

		void OnHTTPEnableSSLCheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateHTTPUI();
			UpdateSSHForwardingPorts();
		}
		
		void OnHTTPSSLPortValueChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateSSHForwardingPorts();
		}

		void OnHTTPAuthFormsCheckChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateUsersUI();
		}

		void OnHTTPAuthWindowsCheckChanged(object sender, EventArgs e)
		{
			SetDirty();
			UpdateUsersUI();
		}

		/// <summary>
		/// A cancelled dialog, or one that returns no certificate, leaves the current certificate
		/// and the dirty flag unchanged.
		/// </summary>
		void OnHTTPSSLServerCertSelectClick(object sender, EventArgs e)
		{
			CertificateSelectorForm formcs = new CertificateSelectorForm(_certificateHTTP, CERT_SELECT_SERVER);
			DialogResult res = formcs.ShowDialog(this);
			if (res == DialogResult.OK && formcs.Cert != null)
			{
				_certificateHTTP = formcs.Cert;
				txtHTTPSSLServerCertificate.Text = _certificateHTTP.GetSubject();
				SetDirty();
			}
		}

		void OnLogModeSelectedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		/// <summary>
		/// The rotate and delete options follow the log-to-file box, so turning file logging on
		/// turns both on and turning it off clears both.
		/// </summary>
		void OnLogToFileCheckedChanged(object sender, EventArgs e)
		{
			cbRotateLog.Checked = cbLogToFile.Checked;
			cbDeleteLog.Checked = cbLogToFile.Checked;
			SetDirty();
			UpdateOtherUI();
		}

		void OnLogFileTextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		/// <summary>
		/// Opens a save dialog starting in the current log file's folder. A bare file name has no
		/// folder, so the dialog falls back to the process working directory.
		/// </summary>
		void OnBrowerLogFileClick(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();

			if (!String.IsNullOrEmpty(txtLogFile.Text))
			{
				dialog.InitialDirectory = Path.GetDirectoryName(txtLogFile.Text);
			}

			if (String.IsNullOrEmpty(dialog.InitialDirectory))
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
				txtLogFile.Text = dialog.FileName;
				SetDirty();
			}
		}

		void OnRotateLogClick(object sender, EventArgs e)
		{
			SetDirty();
			UpdateOtherUI();
		}

		void OnRotateDaysChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		void OnDeleteLogClick(object sender, EventArgs e)
		{
			SetDirty();
			UpdateOtherUI();
		}

		void OnDeleteDaysChanged(object sender, EventArgs e)
		{
			SetDirty();
		}


		/// <summary>
		/// Closing only hides the form to the tray, except when Windows is shutting down or logging
		/// off, where the close goes ahead. Real exit goes through Dispose from the Exit command.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// A close request that is not a FormClosingEventArgs gives null here and is cancelled
			// like any other non-shutdown close.
			FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
			if (closingArgs == null || closingArgs.CloseReason != CloseReason.WindowsShutDown)
			{
				this.Hide();
				ShowInTaskbar = false;
				e.Cancel = true;
			}
			base.OnClosing(e);
		}

		void OnHTTPForwardingPortValueChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		void OnSSHServerFingerprintTextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		void OnSSHPasswordTextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}
		
		void OnSSHUserTextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		void OnSSHPortValueChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		/// <summary>
		/// Test Connection needs both an enabled gateway and a non-empty host.
		/// </summary>
		void OnSSHHostTextChanged(object sender, EventArgs e)
		{
			SetDirty();
			btTestSSHConnection.Enabled = cbEnableSSHGateway.Checked && txtSSHHost.Text.Length > 0;
		}

		/// <summary>
		/// Enables the password box and key picker to suit the selected mode: Password and
		/// Keyboard-Interactive use the password only, Public Key uses the key only, and
		/// Multi-Factor uses both. Any other text leaves the enabled states as they were.
		/// </summary>
		void OnSSHAuthModeTextChanged(object sender, EventArgs e)
		{
			SetDirty();

			if (cbSSHAuthMode.Text.Equals(SSH_AUTH_PASSWORD, StringComparison.InvariantCultureIgnoreCase)
				|| cbSSHAuthMode.Text.Equals(SSH_AUTH_KEYBOARD, StringComparison.InvariantCultureIgnoreCase))
			{
				txtSSHPassword.Enabled = true;
				txtSSHClientKey.Enabled = false;
				btSSHSelectClientKey.Enabled = false;
			}
			else if (cbSSHAuthMode.Text.Equals(SSH_AUTH_PUBLICKEY, StringComparison.InvariantCultureIgnoreCase))
			{
				txtSSHPassword.Enabled = false;
				txtSSHClientKey.Enabled = true;
				btSSHSelectClientKey.Enabled = true;
			}
			else if (cbSSHAuthMode.Text.Equals(SSH_AUTH_MULTIFACTOR, StringComparison.InvariantCultureIgnoreCase))
			{
				txtSSHPassword.Enabled = true;
				txtSSHClientKey.Enabled = true;
				btSSHSelectClientKey.Enabled = true;
			}
		}

		/// <summary>
		/// Disabling the gateway greys out both settings groups and the test button. The values
		/// stay in place and are still saved.
		/// </summary>
		void OnEnableSSHGatewayCheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
			btTestSSHConnection.Enabled = cbEnableSSHGateway.Checked;
			boxSSHGateway1.Enabled = cbEnableSSHGateway.Checked;
			boxSSHGateway2.Enabled = cbEnableSSHGateway.Checked;
		}

		/// <summary>
		/// Reads every control value on the UI thread before queueing the test, since the pool
		/// thread only works with these copies. The button is disabled and relabelled for the
		/// duration and restored through Invoke whether the test succeeds or throws.
		/// </summary>
		void OnTestSSHConnectionClick(object sender, EventArgs e)
		{
			string host = txtSSHHost.Text;
			int port = (int)numSSHPort.Value;
			string user = txtSSHUser.Text;
			string password = txtSSHPassword.Text;
			string authMode = cbSSHAuthMode.Text;
			int certStoreType = 0;
			string certStore = null;
			string certSubject = null;
			string certPassword = null;
			
			// With no client key selected the test runs with store type 0 and null store, subject
			// and password.
			if (_certificateSSHClient != null) {
				certStoreType = _certificateSSHClient.GetStoreType();
				certStore = CertificateHelper.BytesToString(_certificateSSHClient.GetStore());
				certSubject = _certificateSSHClient.GetSubject();
				certPassword = _certificateSSHClient.GetStorePassword();
			}
			
			string fingerprint = txtSSHServerFingerprint.Text;

			string btnNameBackup = btTestSSHConnection.Text;
			btTestSSHConnection.Enabled = false;
			btTestSSHConnection.Text = "Testing...";

			ThreadPool.QueueUserWorkItem(delegate
			{
				string newFingerprint = "";
				Exception error = null;
	
				try
				{
					newFingerprint = SshConnectionTester.Test(host, port, user, authMode, password, certStoreType, certStore, certSubject, certPassword, fingerprint, new XmlConfig());
				}
				catch (Exception ex)
				{
					error = ex;
				}
				finally
				{
					this.Invoke((MethodInvoker)delegate
					{
						btTestSSHConnection.Enabled = true;
						btTestSSHConnection.Text = btnNameBackup;

						if (error == null)
						{
							// On success the fingerprint returned by the test replaces the field.
							// That fires TextChanged and marks the form dirty, so the new
							// fingerprint gets saved.
							txtSSHServerFingerprint.Text = newFingerprint;
							MessageBox.Show(this, "Successfully established an outgoing SSH connection.", "Connection Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							ShowError(this, UIResource.ERROR_SSH_TEST_FAILED + error.Message);
						}
					});
				}
			});
		}
		
		/// <summary>
		/// Same flow as the server certificate picker, but key files are allowed as well. The text
		/// box is rebuilt by UpdateSSHClientKeyText because key files may have no subject.
		/// </summary>
		void OnSSHSelectClientKeyClick(object sender, EventArgs e)
		{
			CertificateSelectorForm formcs = new CertificateSelectorForm(_certificateSSHClient, CERT_SELECT_SSH_CLIENT);
			formcs.AllowKeyFiles();

			DialogResult res = formcs.ShowDialog(this);
			if (res == DialogResult.OK && formcs.Cert != null)
			{
				_certificateSSHClient = formcs.Cert;
				UpdateSSHClientKeyText(_certificateSSHClient);
				SetDirty();
			}
		}

		/// <summary>
		/// Delete is enabled only in Windows authentication mode and while at least one row is
		/// selected.
		/// </summary>
		void OnListViewUsersSelectedIndexChanged(object sender, EventArgs e)
		{
			if (rbHTTPAuthWindows.Checked) 
			{
				btDeleteUser.Enabled = listViewUsers.SelectedItems.Count > 0;
			}
		}

		/// <summary>
		/// Only acts in Windows authentication mode. Each picked account is passed to AddUser,
		/// which skips blanks and duplicates; a cancelled picker yields nothing.
		/// </summary>
		void OnAddUser(object sender, EventArgs e)
		{
			if (!rbHTTPAuthWindows.Checked)
				return;

			WindowsUserPicker selection = new WindowsUserPicker();
			selection.Initialize();
			selection.Pick(Handle, out PickedAccount[] userNamesSelected);

			if (userNamesSelected != null && userNamesSelected.Length > 0)
			{
				for (int i = 0; i < userNamesSelected.Length; i++)
				{
					string name = userNamesSelected[i].Name;
					string type = userNamesSelected[i].Type;
					AddUser(name, type);
				}
			}
		}

		void OnDeleteUser(object sender, EventArgs e)
		{
			if (!rbHTTPAuthWindows.Checked || listViewUsers.SelectedItems.Count <= 0)
				return;

			if (MessageBox.Show(this, "Are you sure you want to delete this user/group?", "EvdeFen APIServer", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
				return;

			// Every selected row is removed. The list can end up empty, which SaveSettings then
			// rejects while the Users tab is shown.
			foreach (ListViewItem item in listViewUsers.SelectedItems)
				listViewUsers.Items.Remove(item);
			SetDirty();
		}
		#endregion UI related

		#region Utils
		static void ShowError(IWin32Window owner, String err)
		{
			MessageBox.Show(owner, err, "EvdeFen APIServer", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Returns true only when the user's answer equals the expected button, so closing the box
		/// without answering counts as a refusal.
		/// </summary>
		static bool ShowPrompt(IWin32Window owner, String msg, MessageBoxButtons buttons, DialogResult expected)
		{
			return MessageBox.Show(owner, msg, "EvdeFen APIServer", buttons, MessageBoxIcon.Asterisk) == expected;
		}

		/// <summary>
		/// Brings the window back from the tray: put back in the taskbar, restored from minimized,
		/// activated and shown.
		/// </summary>
		void RestoreMainWindow()
		{
			this.ShowInTaskbar = true;
			this.WindowState = FormWindowState.Normal;
			this.Activate();
			this.BringToFront();
			this.Invalidate(true);
			this.Show();
		}

		/// <summary>
		/// Start is enabled only when the server is stopped and idle; Restart and Stop only when it
		/// is started and idle. Save follows the dirty flag.
		/// </summary>
		void UpdateToolStripUI()
		{
			btStart.Enabled = menubtStartServer.Enabled = !_started && !_processing;
			btRestart.Enabled = menubtRestartServer.Enabled = _started && !_processing;
			btStop.Enabled = menubtStopServer.Enabled = _started && !_processing;
			btSave.Enabled = _isDirty;
		}

		void UpdateHTTPUI()
		{
			numHTTPPlainPort.Enabled = cbHTTPEnablePlain.Checked;
			numHTTPSSLPort.Enabled = cbHTTPEnableSSL.Checked;
			txtHTTPSSLServerCertificate.Enabled = cbHTTPEnableSSL.Checked;
			btHTTPSSLServerCertSelect.Enabled = cbHTTPEnableSSL.Checked;
		}

		/// <summary>
		/// Keeps the forwarding port in step with the local port until the user changes it.
		/// Example: plain port 8080 and forwarding 8080 match the label, so enabling TLS on 8443
		/// moves both the forwarding port and the label to 8443. A forwarding port the user set to
		/// 9000 no longer matches the label and is left alone.
		/// </summary>
		void UpdateSSHForwardingPorts()
		{
			int localPort = (int)numHTTPPlainPort.Value;
			if (cbHTTPEnableSSL.Checked)
				localPort = (int)numHTTPSSLPort.Value;
			
			if (lbHTTPLocalPort.Text.Equals(numHTTPForwardingPort.Value.ToString()))
				numHTTPForwardingPort.Value = localPort;

			lbHTTPLocalPort.Text = "" + localPort;
		}

		/// <summary>
		/// The day counts are enabled only when file logging is on and their own box is checked.
		/// The "days" labels depend only on file logging.
		/// </summary>
		void UpdateOtherUI()
		{
			txtLogFile.Enabled = cbLogToFile.Checked;
			btBrowerLogFile.Enabled = cbLogToFile.Checked;

			cbRotateLog.Enabled = cbLogToFile.Checked;
			numRotateDays.Enabled = cbRotateLog.Enabled && cbRotateLog.Checked;
			lbRotateDays.Enabled = cbRotateLog.Enabled;

			cbDeleteLog.Enabled = cbLogToFile.Checked;
			numDeleteDays.Enabled = cbDeleteLog.Enabled && cbDeleteLog.Checked;
			lbDeleteLog.Enabled = cbDeleteLog.Enabled;
		}

		void UpdateContentMenuUI()
		{
			menubtServerOptions.Enabled = !_processing;
		}

		/// <summary>
		/// Puts the UI into the running state without waiting on a worker, as when a service is
		/// found already running.
		/// </summary>
		void ShowStarted()
		{
			NotifyStatus(UIResource.STATUS_STARTED);
			_processing = false;
			_started = true;
			UpdateUI();
		}

		/// <summary>
		/// Worker callbacks can arrive off the UI thread, so the label update is marshalled through
		/// Invoke when needed.
		/// </summary>
		void NotifyStatus(string status)
		{
			if (this.InvokeRequired)
			{
				// We're not in the UI thread, so we need to call Invoke
				this.Invoke(new SetTextDelegate(__NotifyStatusFunc), new object[] { status });
				return;
			}

			__NotifyStatusFunc(status);
		}

		delegate void SetTextDelegate(string text);

		/// <summary>
		/// Refreshes every derived enabled state after a change to _started, _processing, _isDirty
		/// or the checkboxes.
		/// </summary>
		void UpdateUI()
		{
			UpdateToolStripUI();
			UpdateContentMenuUI();
			UpdateHTTPUI();
			UpdateOtherUI();
			UpdateUsersUI();
		}

		/// <summary>
		/// Shared lock that serialises the LogError and LogInfo calls into Logger across all
		/// threads and form instances.
		/// </summary>
		static object syncObject = new object();
		void LogError(string code, string message)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncObject, ref lockTaken);

				Logger.Error(String.Format("Error: {0}, {1}", code, message));
			}
			finally
			{
				if (lockTaken) Monitor.Exit(syncObject);
			}
		}

		void LogInfo(string message)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncObject, ref lockTaken);
				Logger.Info(message);
			}
			finally
			{
				if (lockTaken) Monitor.Exit(syncObject);
			}
		}

		void __NotifyStatusFunc(string status)
		{
			this.notifyIconApplication.Text = UIResource.StatusMessage(status);
			lbStatusLabel.Text = status;
		}

		/// <summary>
		/// Shows the key's subject when it has one. A PEM or PPK file without a subject shows its
		/// file path, and the PEM and PPK blob types always show a fixed label, even when a subject
		/// is present.
		/// </summary>
		void UpdateSSHClientKeyText(ClientCertificate cert)
		{
			string sshkeytext = "";
			if (cert != null)
			{
				sshkeytext = cert.GetSubject();
				if (String.IsNullOrEmpty(sshkeytext) && cert.GetStoreType() == CERT_STORE_PEMKEYFILE)
					sshkeytext = "PEM File: " + CertificateHelper.BytesToString(cert.GetStore());
				else if (cert.GetStoreType() == CERT_STORE_PEMKEYBLOB)
					sshkeytext = "PEMKeyBlob";
				else if (String.IsNullOrEmpty(sshkeytext) && cert.GetStoreType() == CERT_STORE_PPKFILE)
					sshkeytext = "PPK File: " + CertificateHelper.BytesToString(cert.GetStore());
				else if (cert.GetStoreType() == CERT_STORE_PPKBLOB)
					sshkeytext = "PPKKeyBlob";
			}
			txtSSHClientKey.Text = sshkeytext;
		}

		/// <summary>
		/// The Users tab works only in Windows mode. Switching to Windows seeds an empty list with
		/// the current domain user, and switching away empties the list.
		/// </summary>
		void UpdateUsersUI()
		{
			this.tabAuthentication.Enabled = rbHTTPAuthWindows.Checked;

			if (rbHTTPAuthWindows.Checked)
			{
				if (listViewUsers.Items.Count <= 0)
					AddUser(Environment.UserDomainName + "\\" + Environment.UserName, UIResource.AUTHENTICATION_TYPE_USER);
			}
			else
			{
				listViewUsers.Items.Clear();
			}
		}

		/// <summary>
		/// Ignores blank names or types and any entry whose name and type match an existing row,
		/// ignoring case. For example "DOM\bob"/"user" is treated as a duplicate of
		/// "DOM\Bob"/"User". Only a real addition marks the form dirty.
		/// </summary>
		void AddUser(string name, string type)
		{
			if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(type))
				return;

			foreach (ListViewItem item in listViewUsers.Items)
			{
				if (item.SubItems.Count > 1 && string.Equals(name, item.SubItems[0].Text, StringComparison.InvariantCultureIgnoreCase) &&
					string.Equals(type, item.SubItems[1].Text, StringComparison.InvariantCultureIgnoreCase))
				{
					return;
				}
			}
			SetDirty();
			ListViewItem itemCreated = new ListViewItem(new string[] { name, type });
			listViewUsers.Items.Add(itemCreated);
		}

		/// <summary>
		/// Only matters in service mode. It compares the directory of the registered service
		/// executable with this assembly's directory, ignoring case, and refuses to start when they
		/// differ. No registered service, or a matching path, passes.
		/// </summary>
		bool CheckServicePath()
		{
			bool runAsService = GetConfigValueBool(new XmlConfig(), UIResource.CFG_RUNASSERVICE, false);

			if (runAsService)
			{
				// Check to see if the existing service uses a different path
				string prevExePath = Utils.ServiceInstaller.GetRegisteredServiceLocation();
				
				if (!String.IsNullOrEmpty(prevExePath)) {
					prevExePath = Path.GetDirectoryName(prevExePath);
					string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					if (!string.Equals(prevExePath, currentPath, StringComparison.InvariantCultureIgnoreCase)) {
						string err = "The existing Windows service is configured to use the executable from the path \"{0}\".  Uninstall the existing Windows service to use this exe.";
						LogError("Service", String.Format(err, prevExePath));
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Does nothing while _started is true. Otherwise it saves pending edits, checks the
		/// service path, shows Starting or Restarting, and launches the worker on a background
		/// thread. init chooses OnInitStartDone, so the first start also opens the browser.
		/// </summary>
		void StartServer(bool init, bool restarting)
		{
			if (!_started)
			{
				if (_isDirty) { SaveSettings(); }

				if (!CheckServicePath()) return;

				if (restarting)
					OnRestartingDone();
				else
					OnStartingDone();

				if (init)
					new StopperStarter(this, new MethodInvoker(OnInitStartDone), new MethodInvoker(OnStartFails), _worker).Start();
				else
					new StopperStarter(this, new MethodInvoker(OnStartDone), new MethodInvoker(OnStartFails), _worker).Start();
			}
		}

		/// <summary>
		/// Only acts while started. exit chooses OnStopDone_Exit, so the form is disposed once the
		/// stop succeeds.
		/// </summary>
		void StopServer(bool exit)
		{
			if (_started)
			{
				OnStoppingDone();

				if (exit)
					new StopperStarter(this, new MethodInvoker(OnStopDone_Exit), new MethodInvoker(OnStopFail), _worker).Stop();
				else
					new StopperStarter(this, new MethodInvoker(OnStopDone), new MethodInvoker(OnStopFail), _worker).Stop();
			}
		}

		/// <summary>
		/// With autoRestart set, the server is stopped and OnStopDone_Restart starts it again. When
		/// the user had stopped it, Restart behaves like Start.
		/// </summary>
		void RestartServer()
		{
			if (!CheckServicePath()) return;
			if (autoRestart)
			{
				OnRestartingDone();
				new StopperStarter(this, new MethodInvoker(OnStopDone_Restart), new MethodInvoker(OnStopFail), _worker).Stop();
			}
			else
				StartServer(false, false);
		}

		/// <summary>
		/// Runs one worker Start or Stop on a new thread and reports the outcome through the form's
		/// Invoke: done on true, fail on false or on an exception. Invoke blocks this thread until
		/// the UI callback returns.
		/// </summary>
		private sealed class StopperStarter
		{
			MethodInvoker _done;
			MethodInvoker _fail;
			ISynchronizeInvoke _sync;
			IConnectionStatus _worker;

			public StopperStarter(ISynchronizeInvoke sync, MethodInvoker done, MethodInvoker fail, IConnectionStatus worker)
			{
				_sync = sync;
				_done = done;
				_fail = fail;
				_worker = worker;
			}

			public void Stop()
			{
				try
				{
					Thread thread = new Thread(new ThreadStart(this.StopThread));
					thread.Start();
				}
				catch (Exception exc)
				{
					Logger.Error(UIResource.LogStopFails(), exc);
				}
			}

			public void Start()
			{
				try
				{
					Thread thread = new Thread(new ThreadStart(this.StartThread));
					thread.Start();
				}
				catch (Exception exc)
				{
					Logger.Error(UIResource.LogStartFails(), exc);
				}
			}

			void StopThread()
			{
				try
				{
					if (_worker.Stop())
						_sync.Invoke(_done, null);
					else if (_fail != null)
					{
						Logger.Error("Could not stop listener.");
						_sync.Invoke(_fail, null);
					}
				}
				catch (Exception exc)
				{
					Logger.Error("Could not stop listener.", exc);
					// An exception raised while invoking the fail callback is swallowed, so
					// nothing escapes the background thread.
					if (_fail != null)
					{
						try
						{
							_sync.Invoke(_fail, null);
						}
						catch { }
					}
				}
			}

			void StartThread()
			{
				try
				{
					if (_worker.Start())
						_sync.Invoke(_done, null);
					else if (_fail != null)
					{
						Logger.Error(UIResource.LogStartFails());
						_sync.Invoke(_fail, null);
					}
				}
				catch (Exception exc)
				{
					Logger.Error(UIResource.LogStartFails(), exc);
					if (_fail != null)
					{
						try
						{
							_sync.Invoke(_fail, null);
						}
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// NumericUpDown whose own TextChanged event fires on every edit of the inner text box,
		/// before the typed text is committed to Value. The handlers attached in AttachEvents use
		/// it to mark the form dirty while the user types.
		/// </summary>
		private sealed class ServerOptionsNumericUpDown : NumericUpDown
		{
			/// <summary>
			/// Hides the base TextChanged, so only code that refers to this type subscribes here;
			/// handlers added through a plain NumericUpDown reference do not get these calls.
			/// </summary>
			public new event EventHandler TextChanged;

			protected override void OnTextBoxTextChanged(object source, EventArgs e)
			{
				EventHandler handler = TextChanged;
				if (handler != null)
					handler(source, e);
				base.OnTextBoxTextChanged(source, e);
			}
		}

		/// <summary>
		/// Looks up one certificate in a store through CertificateManager, keeping the first listed
		/// certificate that matches every non-empty filter: subject, issuer, serial number, then
		/// thumbprint.
		/// </summary>
		private sealed class CertificateSelector : ICertificateEvents
		{
			private string store;
			private string password;
			private string subject;
			private string issuer;
			private string serialNumber;
			private string thumbprint;
			private int storeType = CERT_STORE_MACHINE;
			private CertificateManager certMgr = null;
			private ClientCertificate cert = null;

			public CertificateSelector(int storeType, string store, string password, string subject, string issuer, string serialNumber, string thumbprint)
			{
				this.storeType = storeType;
				this.store = store;
				this.password = password;
				this.subject = subject;
				this.issuer = issuer;
				this.serialNumber = serialNumber;
				this.thumbprint = thumbprint;
				certMgr = new CertificateManager(this, this);
			}

			/// <summary>
			/// Resets cert before listing, so a repeated call cannot return an earlier match. The
			/// result is whatever FireCertList stored by the time ListCertificates returns, or null
			/// if nothing matched.
			/// </summary>
			public ClientCertificate GetCert()
			{
				cert = null;
				certMgr.SetStoreType(storeType);
				certMgr.SetKeyBlob(CertificateHelper.StringToBytes(store));
				certMgr.SetSecret(password);
				certMgr.ListCertificates();
				return cert;
			}

			public void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo)
			{
			}

			public void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey)
			{
				// The first match wins; later certificates in the listing are ignored.
				if (cert != null)
					return;

				if (!String.IsNullOrEmpty(subject) && subject != certSubject)
					return;

				if (!String.IsNullOrEmpty(issuer) && issuer != certIssuer)
					return;

				if (!String.IsNullOrEmpty(serialNumber) && serialNumber != certSerialNumber)
					return;

				ClientCertificate candidate = new ClientCertificate(certEncoded);
				// Thumbprint is checked last, and only once a ClientCertificate has been built
				// from the encoded bytes.
				if (String.IsNullOrEmpty(thumbprint) || candidate.GetThumbprint() == thumbprint)
					cert = candidate;
			}

			public void FireError(int errorCode, string description)
			{
			}

			public void FireKeyList(string keyContainer, int keyType, string algId, int keyLen)
			{
			}

			public void FireStoreList(string certStore)
			{
			}
		}

		/// <summary>
		/// Accepts only "true" or "false", ignoring case. A missing key or any other text, such as
		/// "yes", gives def.
		/// </summary>
		static bool GetConfigValueBool(XmlConfig config, string attr, bool def)
		{
			string val = config.GetValue(attr);
			if (String.Equals("true", val, StringComparison.InvariantCultureIgnoreCase))
				return true;
			else if (String.Equals("false", val, StringComparison.InvariantCultureIgnoreCase))
				return false;

			return def;
		}

		/// <summary>
		/// Returns def when the key is missing or the text does not convert, so "abc" and an
		/// out-of-range number both give def.
		/// </summary>
		static int GetConfigValueInt(XmlConfig config, string attr, int def)
		{
			string val = config.GetValue(attr);
			if (val != null)
			{
				try
				{
					return Convert.ToInt32(val);
				}
				catch { } // use def value when Convert.ToInt32 failed
			}
			return def;
		}

		static TEnum GetConfigValueEnum<TEnum>(XmlConfig config, string attr, TEnum def)
		{
			string val = config.GetValue(attr);
			if (val != null)
			{
				try
				{
					return (TEnum)Enum.Parse(typeof(TEnum), val);
				}
				catch { } // use def value when Enum.Parse failed
			}
			return def;
		}

		/// <summary>
		/// Maps the stored names User, Machine, PFXFile, PFXBlob and PEMKey, ignoring case, to
		/// store codes. Any other value gives def.
		/// </summary>
		static int GetConfigValueCertType(XmlConfig config, string attr, int def)
		{
			string val = config.GetValue(attr);
			if ("User".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				return CERT_STORE_USER;
			}
			else if ("Machine".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				return CERT_STORE_MACHINE;
			}
			else if ("PFXFile".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				return CERT_STORE_PFXFILE;
			}
			else if ("PFXBlob".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				return CERT_STORE_PFXBLOB;
			}
			else if ("PEMKey".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				return CERT_STORE_PEMKEYFILE;
			}

			return def;
		}

		/// <summary>
		/// Writes only the five store types that have names; any other code leaves the key
		/// unchanged.
		/// </summary>
		static void SetConfigValueCertType(XmlConfig config, string attr, int val)
		{
			switch(val)
			{
				case CERT_STORE_USER:
					config.SetValue(attr, "User");
					break;
				case CERT_STORE_MACHINE:
					config.SetValue(attr, "Machine");
					break;
				case CERT_STORE_PFXFILE:
					config.SetValue(attr, "PFXFile");
					break;
				case CERT_STORE_PFXBLOB:
					config.SetValue(attr, "PFXBlob");
					break;
				case CERT_STORE_PEMKEYFILE:
					config.SetValue(attr, "PEMKey");
					break;
			}
		}

		static void SetConfigValueBool(XmlConfig config, string attr, bool val)
		{
			config.SetValue(attr, val ? "true" : "false");
		}

		static void SetConfigValueInt(XmlConfig config, string attr, int val)
		{
			config.SetValue(attr, val.ToString());
		}

		/// <summary>
		/// Fills every control from XmlConfig with the _settingLoading guard on, so the change
		/// handlers do not mark the form dirty. Any exception stops loading at that point, leaves
		/// the remaining controls at their designer defaults, and shows a single error.
		/// </summary>
		void LoadSettings()
		{
			XmlConfig config = new XmlConfig();

			try
			{
				_settingLoading = true;

				cbRunAsService.Checked = GetConfigValueBool(config, UIResource.CFG_RUNASSERVICE, false);

				numHTTPMaxConnections.Value = GetConfigValueInt(config, UIResource.CFG_HTTP_MAXCONNECTIONS, 25);
				cbHTTPEnablePlain.Checked = GetConfigValueBool(config, UIResource.CFG_HTTP_USEPLAIN, true);
				numHTTPPlainPort.Value = GetConfigValueInt(config, UIResource.CFG_HTTP_PLAINPORT, DefaultPorts.GetPlainPort());
				cbHTTPEnableSSL.Checked = GetConfigValueBool(config, UIResource.CFG_HTTP_USESSL, false);
				numHTTPSSLPort.Value = GetConfigValueInt(config, UIResource.CFG_HTTP_SSLPORT, DefaultPorts.GetSslPort());

				String certStore = config.GetValue(UIResource.CFG_HTTP_SSLCERTSTORE);
				String certSubject = config.GetValue(UIResource.CFG_HTTP_SSLCERTSUBJECT);
				String certPassword = config.GetValue(UIResource.CFG_HTTP_SSLCERTPASSWORD);
				String certThumbprint = config.GetValue(UIResource.CFG_HTTP_SSLCERTTHUMBPRINT);
				// The TLS certificate is looked up only when TLS is enabled and store, subject and
				// password keys all exist. The lookup uses the machine store type with an empty
				// password and matches on subject and thumbprint. A failed lookup clears the
				// certificate and shows the error without stopping the load.
				if (cbHTTPEnableSSL.Checked && certStore != null && certSubject != null && certPassword != null)
				{
					try
					{
						_certificateHTTP = new CertificateSelector(CERT_STORE_MACHINE, certStore, "", certSubject, null, null, certThumbprint).GetCert();
						if (_certificateHTTP == null) { throw new Exception("Cannot open TLS Certificate"); }
						txtHTTPSSLServerCertificate.Text = _certificateHTTP.GetSubject();
					}
					catch (Exception exc)
					{
						_certificateHTTP = null;
						ShowError(this, exc.Message);
					}
				}

				cbEnableSSHGateway.Checked = GetConfigValueBool(config, UIResource.CFG_SSH_ENABLE, false);
				txtSSHHost.Text = config.GetValue(UIResource.CFG_SSH_HOST);
				numSSHPort.Value = GetConfigValueInt(config, UIResource.CFG_SSH_PORT, 22);

				String authMode = config.GetValue(UIResource.CFG_SSH_AUTHMODE);
				// A missing auth mode selects the first entry, Password; a stored mode is applied
				// through the combo text.
				if (String.IsNullOrEmpty(authMode))
					cbSSHAuthMode.SelectedIndex = 0;
				else
					cbSSHAuthMode.Text = config.GetValue(UIResource.CFG_SSH_AUTHMODE);
				txtSSHUser.Text = config.GetValue(UIResource.CFG_SSH_USER);
				txtSSHPassword.Text = config.GetValue(UIResource.CFG_SSH_PASSWORD);


				int certStoreType = GetConfigValueInt(config, UIResource.CFG_SSH_CLIENT_CERTSTORETYPE, CERT_STORE_MACHINE);
				String keyStore = config.GetValue(UIResource.CFG_SSH_CLIENT_CERTSTORE);
				String keySubject = config.GetValue(UIResource.CFG_SSH_CLIENT_CERTSUBJECT);
				String keyPassword = config.GetValue(UIResource.CFG_SSH_CLIENT_CERTPASSWORD);
				if (keyStore != null)
				{
					try
					{
						// A missing subject becomes empty text before the client key is rebuilt
						// from the stored store type, store and password.
						if (keySubject == null) { keySubject = ""; }
						_certificateSSHClient = new ClientCertificate(certStoreType, keyStore, keyPassword, keySubject);
						UpdateSSHClientKeyText(_certificateSSHClient);
					}
					catch (Exception exc)
					{
						_certificateSSHClient = null;
						ShowError(this, exc.Message);
					}
				}

				txtSSHServerFingerprint.Text = config.GetValue(UIResource.CFG_SSH_SERVER_FINGERPRINT);

				// Without a saved forwarding port it defaults to the TLS port when a TLS
				// certificate was loaded, and to the plain port otherwise.
				int localPort = (int)numHTTPPlainPort.Value;
				if (_certificateHTTP != null)
					localPort = (int)numHTTPSSLPort.Value;
				numHTTPForwardingPort.Value = GetConfigValueInt(config, UIResource.CFG_SSH_REMOTE_PORT, localPort);

				// Applies the log level to Logger at load time as well as selecting it in the
				// combo; an unparsable value gives Info.
				TraceLevel logmode = GetConfigValueEnum<TraceLevel>(config, UIResource.CFG_LOGMODE, TraceLevel.Info);
				cbLogMode.SelectedItem = logmode.ToString();
				Logger.SetLevel(logmode);

				cbLogToFile.Checked = GetConfigValueBool(config, UIResource.CFG_LOGTOFILE, true);

				String filepath = config.GetValue(UIResource.CFG_LOGFILE);
				if (filepath == null) filepath = "EvdeFen.APIServer.log";
				txtLogFile.Text = filepath;

				cbRotateLog.Checked = GetConfigValueBool(config, UIResource.CFG_LOGROTATE, true);
				numRotateDays.Value = GetConfigValueInt(config, UIResource.CFG_LOGROTATEDAYS, 30);

				cbDeleteLog.Checked = GetConfigValueBool(config, UIResource.CFG_LOGDELETE, true);
				numDeleteDays.Value = GetConfigValueInt(config, UIResource.CFG_LOGDELETEDAYS, 90);

				// The Users tab stays only when ShowAuthentication is true. SaveSettings checks
				// for the tab to decide whether an empty user list is an error.
				Boolean showAuthentication = GetConfigValueBool(config, UIResource.CFG_SHOW_AUTHENTICATION, false);
				if (!showAuthentication)
					this.tabControl.TabPages.Remove(this.tabAuthentication);
			}
			catch (Exception exc)
			{
				LogError("Load Settings", exc.Message == null ? "" : exc.Message);
				ShowError(this, UIResource.ERROR_EXCEPTION_LOAD);
			}
			finally
			{
				_settingLoading = false;
			}
		}

		/// <summary>
		/// Reads Web.Config from the parent of the folder holding the assembly of
		/// SshConnectionTester. Any mode other than Windows selects Forms. In Windows mode the
		/// users list is rebuilt from the allow rules, then the Windows radio button is checked.
		/// </summary>
		void LoadAuthenticationFromWebConfig()
		{
			String apiServerPath = Directory.GetParent(typeof(SshConnectionTester).Assembly.Location).Parent.FullName;
			FileInfo file = new FileInfo(Path.Combine(apiServerPath, "Web.Config"));
			if (!file.Exists) { Logger.Error("Unable to load file " + file.FullName); return; }

			var vdm = new VirtualDirectoryMapping(file.DirectoryName, true, file.Name);
			var wcfm = new WebConfigurationFileMap();
			wcfm.VirtualDirectories.Add("/", vdm);

			System.Configuration.Configuration config = WebConfigurationManager.OpenMappedWebConfiguration(wcfm, "/");

			var authenticationSection = (AuthenticationSection)config.GetSection("system.web/authentication");
			if (authenticationSection.Mode != AuthenticationMode.Windows)
			{
				rbHTTPAuthForms.Checked = true;
				return;
			}

			var authorizationSection = (AuthorizationSection)config.GetSection("system.web/authorization");

			foreach (AuthorizationRule rule in authorizationSection.Rules)
			{
				if (rule.Action != AuthorizationRuleAction.Allow)
					continue;

				foreach (String name in rule.Users)
				{
					// The "*" wildcard user is skipped so it is not shown as an account; roles are
					// listed as groups.
					if (name.Equals("*", StringComparison.InvariantCultureIgnoreCase))
						continue;
					AddUser(name, UIResource.AUTHENTICATION_TYPE_USER);
				}

				foreach (String name in rule.Roles)
				{
					AddUser(name, UIResource.AUTHENTICATION_TYPE_GROUP);
				}
			}
			// The list is seeded with the current domain user before the Windows option is
			// checked, so UpdateUsersUI sees a non-empty list.
			if (listViewUsers.Items.Count <= 0)
				AddUser(Environment.UserDomainName + "\\" + Environment.UserName, UIResource.AUTHENTICATION_TYPE_USER);
			rbHTTPAuthWindows.Checked = true;
		}

		/// <summary>
		/// Validates, then writes every setting to XmlConfig and updates the Web.Config and api.rsc
		/// authentication. Returns true only when all of that succeeded; only then is the dirty
		/// flag cleared.
		/// </summary>
		bool SaveSettings()
		{
			if (!VerifyInput())
				return false;

            // Windows mode needs at least one account. With the Users tab shown the user must add
            // one; with it hidden the current domain user is added on their behalf.
            if (rbHTTPAuthWindows.Checked && listViewUsers.Items.Count <= 0)
			{
				if (tabControl.TabPages.Contains(tabAuthentication))
				{
					MessageBox.Show(this, "Authentication Type is set to Windows (Active Directory), but no users or groups have been defined. Please add at least one user or group and try again.", "EvdeFen APIServer", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				else
				{
					AddUser(Environment.UserDomainName + "\\" + Environment.UserName, UIResource.AUTHENTICATION_TYPE_USER);
				}
			}
			try
			{
				XmlConfig config = new XmlConfig();

				SetConfigValueBool(config, UIResource.CFG_RUNASSERVICE, cbRunAsService.Checked);

				SetConfigValueInt(config, UIResource.CFG_HTTP_MAXCONNECTIONS, (int)numHTTPMaxConnections.Value);
				SetConfigValueBool(config, UIResource.CFG_HTTP_USEPLAIN, cbHTTPEnablePlain.Checked);
				SetConfigValueInt(config, UIResource.CFG_HTTP_PLAINPORT, (int)numHTTPPlainPort.Value);
				SetConfigValueBool(config, UIResource.CFG_HTTP_USESSL, cbHTTPEnableSSL.Checked);
				SetConfigValueInt(config, UIResource.CFG_HTTP_SSLPORT, (int)numHTTPSSLPort.Value);

				// Without a selected certificate the previous certificate keys are left unchanged;
				// the same holds for the SSH client key below.
				if (_certificateHTTP != null)
				{
					config.SetValue(UIResource.CFG_HTTP_SSLCERTSTORE, CertificateHelper.BytesToString(_certificateHTTP.GetStore()));
					config.SetValue(UIResource.CFG_HTTP_SSLCERTSUBJECT, _certificateHTTP.GetSubject());
					config.SetValue(UIResource.CFG_HTTP_SSLCERTPASSWORD, _certificateHTTP.GetStorePassword());
					config.SetValue(UIResource.CFG_HTTP_SSLCERTTHUMBPRINT, _certificateHTTP.GetThumbprint());
				}

				SetConfigValueBool(config, UIResource.CFG_SSH_ENABLE, cbEnableSSHGateway.Checked);
				config.SetValue(UIResource.CFG_SSH_HOST, txtSSHHost.Text);
				SetConfigValueInt(config, UIResource.CFG_SSH_PORT, (int)numSSHPort.Value);
				config.SetValue(UIResource.CFG_SSH_AUTHMODE, cbSSHAuthMode.Text);
				config.SetValue(UIResource.CFG_SSH_USER, txtSSHUser.Text);
				config.SetValue(UIResource.CFG_SSH_PASSWORD, txtSSHPassword.Text);
				if (_certificateSSHClient != null)
				{
					SetConfigValueInt(config, UIResource.CFG_SSH_CLIENT_CERTSTORETYPE, _certificateSSHClient.GetStoreType());
					config.SetValue(UIResource.CFG_SSH_CLIENT_CERTSTORE, CertificateHelper.BytesToString(_certificateSSHClient.GetStore()));
					config.SetValue(UIResource.CFG_SSH_CLIENT_CERTSUBJECT, _certificateSSHClient.GetSubject());
					config.SetValue(UIResource.CFG_SSH_CLIENT_CERTPASSWORD, _certificateSSHClient.GetStorePassword());
				}
				config.SetValue(UIResource.CFG_SSH_SERVER_FINGERPRINT, txtSSHServerFingerprint.Text);
				SetConfigValueInt(config, UIResource.CFG_SSH_REMOTE_PORT, (int)numHTTPForwardingPort.Value);

				config.SetValue(UIResource.CFG_LOGMODE, cbLogMode.SelectedItem == null ? "" : cbLogMode.SelectedItem.ToString());

				SetConfigValueBool(config, UIResource.CFG_LOGTOFILE, cbLogToFile.Checked);

				String filepath = txtLogFile.Text;
				// A rejected log path returns false before config.SaveSettings, so none of the
				// values set above are stored.
				if (isValidFilePath(filepath))
				{
					config.SetValue(UIResource.CFG_LOGFILE, filepath);
				}
				else
				{
					return false;
				}

				SetConfigValueBool(config, UIResource.CFG_LOGROTATE, cbRotateLog.Checked);
				SetConfigValueInt(config, UIResource.CFG_LOGROTATEDAYS, (int)numRotateDays.Value);

				SetConfigValueBool(config, UIResource.CFG_LOGDELETE, cbDeleteLog.Checked);
				SetConfigValueInt(config, UIResource.CFG_LOGDELETEDAYS, (int)numDeleteDays.Value);



				config.SaveSettings();

				SaveAuthenticationToWebConfig();

				_isDirty = false;

				return true;
			}
			catch (Exception exc)
			{
				LogError("Save Settings", exc.Message == null ? "" : exc.Message);
				ShowError(this, UIResource.ERROR_EXCEPTION_SAVE);
				return false;
			}
			finally
			{
				// Logging is reinitialised whenever the try block was entered, whether the save
				// succeeded, failed or was stopped by an invalid log path.
				Program.InitializeLogs(true);
			}
		}

		/// <summary>
		/// Rejects null or empty paths and paths whose root drive or share does not exist, showing
		/// why. A relative name such as "server.log" has no root and is accepted.
		/// </summary>
		bool isValidFilePath(string filePath)
		{
			if (String.IsNullOrEmpty(filePath))
			{
				return false;
			}

			try
			{
				String root = Path.GetPathRoot(filePath);
				if (!String.IsNullOrEmpty(root))
				{
					if (!Directory.Exists(root))
					{
						ShowError(this, "Invalid Log file path: '" + filePath + "', The '" + root + "' not exists");

						return false;
					}
				}
			}
			catch (Exception exc)
			{
				ShowError(this, "Invalid Log file path: '" + filePath + "', " + exc.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the names of rows whose Type equals type, ignoring case; rows with fewer than
		/// two cells are skipped.
		/// </summary>
		List<String> GetListViewNames(string type)
		{
			List<String> list = new List<string>();
			foreach (ListViewItem item in listViewUsers.Items)
			{
				if (item.SubItems.Count < 2)
					continue;

				if (string.Equals(type, item.SubItems[1].Text, StringComparison.InvariantCultureIgnoreCase))
				{
					list.Add(item.SubItems[0].Text);
				}
			}
			return list;
		}

		/// <summary>
		/// Puts a backslash before every character found in separators. For example, with comma and
		/// space as separators, "a b,c" becomes "a\ b\,c". Null or empty input is returned
		/// unchanged.
		/// </summary>
		public static string EscapeSpecialChar(string str, char[] separators)
		{
			if (String.IsNullOrEmpty(str))
				return str;
			StringBuilder SB = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				foreach (char separator in separators)
				{
					if (str[i] == separator)
					{
						SB.Append('\\');
						break;
					}
				}
				SB.Append(str[i]);
			}

			return SB.ToString();
		}

		/// <summary>
		/// Writes the authentication mode and allowed accounts back to Web.Config, then mirrors
		/// them into api.rsc in the same folder. In Forms mode the allowed users are the names in
		/// the Forms credentials, or "admin" when there are none.
		/// </summary>
		void SaveAuthenticationToWebConfig()
		{
			String apiServerPath = Directory.GetParent(typeof(SshConnectionTester).Assembly.Location).Parent.FullName;
			FileInfo file = new FileInfo(Path.Combine(apiServerPath, "Web.Config"));
			if (!file.Exists) { Logger.Error("Unable to load file " + file.FullName); return; }

			var vdm = new VirtualDirectoryMapping(file.DirectoryName, true, file.Name);
			var wcfm = new WebConfigurationFileMap();
			wcfm.VirtualDirectories.Add("/", vdm);

			System.Configuration.Configuration config = WebConfigurationManager.OpenMappedWebConfiguration(wcfm, "/");

			var authenticationSection = (AuthenticationSection)config.GetSection("system.web/authentication");


			List<String> userList = new List<String>();
			List<String> groupList = new List<String>();

			if (rbHTTPAuthWindows.Checked)
			{
				authenticationSection.Mode = AuthenticationMode.Windows;
				userList.AddRange(GetListViewNames(UIResource.AUTHENTICATION_TYPE_USER));
				groupList.AddRange(GetListViewNames(UIResource.AUTHENTICATION_TYPE_GROUP));
			}
			else if (rbHTTPAuthForms.Checked)
			{
				authenticationSection.Mode = AuthenticationMode.Forms;
				if (authenticationSection.Forms.Credentials.Users.Count > 0)
				{
					foreach (FormsAuthenticationUser user in authenticationSection.Forms.Credentials.Users)
					{
						userList.Add(user.Name);
					}
				}
				else
				{
					userList.Add("admin");
				}
			}
			else
			{
				Logger.Error("The http authentication type of Windows and Forms are not checked.");
				return;
			}

			UpdateAuthorizationSection(config.GetSection("system.web/authorization"), userList, groupList, rbHTTPAuthWindows.Checked);

			config.Save();

			// Called after config.Save because UpdateApiRsc rewrites both lists in place, escaping
			// backslashes and adding a group. Calling it earlier would put those changes into
			// Web.Config.
			UpdateApiRsc(Path.Combine(apiServerPath, "api.rsc"), userList, groupList, rbHTTPAuthWindows.Checked);
		}

		/// <summary>
		/// Rebuilds the rules as one allow rule for the users, then one allow rule for the groups
		/// in Windows mode, then the original deny rules in their original order. Existing allow
		/// rules are discarded, and an empty list adds no rule.
		/// </summary>
		void UpdateAuthorizationSection(ConfigurationSection section, List<string> users, List<string> groups, bool isWindowsMode)
		{
			if (!(section is AuthorizationSection))
				return;

			var authorizationSection = (AuthorizationSection)section;

			List<AuthorizationRule> denyList = new List<AuthorizationRule>();
			foreach (AuthorizationRule rule in authorizationSection.Rules)
			{
				if (rule.Action == AuthorizationRuleAction.Deny)
					denyList.Add(rule);
			}

			authorizationSection.Rules.Clear();


			AuthorizationRule userRule = new AuthorizationRule(AuthorizationRuleAction.Allow);
			foreach (string user in users)
			{
				userRule.Users.Add(user);
			}

			if (userRule.Users.Count > 0)
				authorizationSection.Rules.Add(userRule);

			if (isWindowsMode && null != groups)
			{
				var groupRule = new AuthorizationRule(AuthorizationRuleAction.Allow);
				foreach (string group in groups)
				{
					groupRule.Roles.Add(group);
				}

				if (groupRule.Roles.Count > 0)
					authorizationSection.Rules.Add(groupRule);
			}


			foreach (AuthorizationRule rule in denyList)
			{
				authorizationSection.Rules.Add(rule);
			}



		}


		/// <summary>
		/// Replaces each self-closing rsb:restrict tag in the file with one carrying the given
		/// users and groups. A missing file is skipped.
		/// </summary>
		static void UpdateApiRsc(string filepath, List<string> userList, List<string> groupList, bool isWindowsMode)
		{
			if (!File.Exists(filepath)) return;

			StringBuilder stb = new StringBuilder();
			char[] separators = { ',', ';', ' ', '\t', '\n' };
			for (int i = 0; i < userList.Count; i++)
			{
				if (stb.Length > 0)
					stb.Append(",");

				// Each backslash becomes four backslashes before the separators are escaped, so
				// "DOM\bob" is written as "DOM\\\\bob".
				userList[i] = userList[i].Replace("\\", "\\\\\\\\");
				stb.Append(EscapeSpecialChar(userList[i], separators));
			}
			String users = stb.ToString();
			stb.Length = 0;

			// A fixed extra group name is always appended to the role list, in Forms mode too.
			groupList.Add("melmetro_admin");
			for (int i = 0; i < groupList.Count; i++)
			{
				if (stb.Length > 0)
					stb.Append(",");

				groupList[i] = groupList[i].Replace("\\", "\\\\\\\\");
				stb.Append(EscapeSpecialChar(groupList[i], separators));
			}
			String groups = stb.ToString();
			// Example: with users "u1,u2" and groups "g" plus the fixed name, a tag with user="a"
			// x="1" role="b" becomes one with user="u1,u2", x="1", then role="g,…". In Windows
			// mode authscheme="" follows user. Attribute values containing "/" stop the pattern
			// from matching, so such a tag is left as it was.
			string updatedText = Regex.Replace(File.ReadAllText(filepath), @"<rsb:restrict\s*(?:\s+([^\s/]+)\s*=\s*""([^/]*?)"")*\s*/>", match =>
			{
				StringBuilder sb = new StringBuilder("<rsb:restrict user=\"")
				.Append(users).Append("\"");

				if (isWindowsMode)
				{
					sb.Append(" authscheme=\"\"");
				}

				if (match.Success && match.Groups.Count >= 3)
				{
					var keyGroup = match.Groups[1];
					var valGroup = match.Groups[2];
					for (int i = 0; i < keyGroup.Captures.Count; i++)
					{
						// The existing user, authscheme and role attributes are dropped because
						// they are rewritten; every other attribute is copied in order.
						if (keyGroup.Captures[i].Value.Equals("user", StringComparison.InvariantCultureIgnoreCase) ||
							keyGroup.Captures[i].Value.Equals("authscheme", StringComparison.InvariantCultureIgnoreCase) ||
							keyGroup.Captures[i].Value.Equals("role", StringComparison.InvariantCultureIgnoreCase))
						{
							continue;
						}

						sb.Append(" ").Append(keyGroup.Captures[i].Value);
						if (valGroup.Captures.Count > i)
						{
							// Captured values exclude their quotes, so the quotes are added
							// back here.
							sb.Append("=\"").Append(valGroup.Captures[i].Value).Append("\"");
						}
					}
				}
				sb.Append(" role=\"").Append(groups).Append("\"");
				return sb.Append("/>").ToString();
			});

			File.WriteAllText(filepath, updatedText);
		}

		/// <summary>
		/// At least one of plain text or TLS must be enabled. With the gateway on, Public Key and
		/// Multi-Factor modes also require a selected client key.
		/// </summary>
		bool VerifyInput()
		{
			// check If both plain text and ssl are disabled
			if (!cbHTTPEnablePlain.Checked && !cbHTTPEnableSSL.Checked) {
				ShowError(this, UIResource.ERROR_NO_PLAIN_SSL);
				return false;
			}
			
			if (cbEnableSSHGateway.Checked)
			{
				// check if client certificate is selected when public key auth mode is selected 
				if ((SSH_AUTH_PUBLICKEY.Equals(cbSSHAuthMode.Text, StringComparison.InvariantCultureIgnoreCase) ||
					 SSH_AUTH_MULTIFACTOR.Equals(cbSSHAuthMode.Text, StringComparison.InvariantCultureIgnoreCase)) && 
					_certificateSSHClient == null)
				{
					ShowError(this, UIResource.ERROR_SSH_MISS_CLIENT_CERT);
					return false;
				}
			}

			return true;
		}

		void OnWorkerStarted(object sender, EventArgs e)
		{
			LogInfo(UIResource.PROMPT_SERVER_STARTED);
		}

		void OnWorkerStopped(object sender, EventArgs e)
		{
			LogInfo(UIResource.PROMPT_SERVER_STOPPED);
		}

		/// <summary>
		/// Runs after the first start from OnLoad. "--omit-admin-console" suppresses the browser,
		/// and "--app" takes the next argument as the path to open. The tray balloon is shown
		/// either way.
		/// </summary>
		void OnInitStartDone()
		{
			OnStartDone();
			bool openConsole = true;
			String appName = "";
			for (int i = 0; i < _startargs.Length; i++)
			{
				String arg = _startargs[i];
				if (arg.Equals("--omit-admin-console"))
					openConsole = false;
				else if (arg.Equals("--app"))
					appName = _startargs[++i];
			}

			notifyIconApplication.ShowBalloonTip(1000);
			
			if (openConsole)
				OpenBrowser(appName);
		}

		/// <summary>
		/// The three "ing" callbacks set _processing, which disables the start, stop and restart
		/// commands until a done or fail callback clears it.
		/// </summary>
		void OnStartingDone()
		{
			NotifyStatus(UIResource.STATUS_STARTING);
			_processing = true;
			UpdateUI();
		}

		void OnRestartingDone()
		{
			NotifyStatus(UIResource.STATUS_RESTARTING);
			_processing = true;
			UpdateUI();
		}

		void OnStoppingDone()
		{
			NotifyStatus(UIResource.STATUS_STOPPING);
			_processing = true;
			UpdateUI();
		}

		void OnStartDone()
		{
			NotifyStatus(UIResource.STATUS_STARTED);
			_processing = false;
			_started = true;
			UpdateUI();
		}

		/// <summary>
		/// A failed start resets the UI to Stopped, just as a finished stop does.
		/// </summary>
		void OnStartFails()
		{
			OnStopDoneImpl(false);
		}

		void OnStopDone()
		{
			OnStopDoneImpl(false);
		}

		/// <summary>
		/// Reached only after a successful stop requested by Exit; disposing the form ends the tray
		/// icon and the window.
		/// </summary>
		void OnStopDone_Exit()
		{
			Dispose();
		}

		void OnStopDone_Restart()
		{
			OnStopDoneImpl(true);
		}

		/// <summary>
		/// Clears the running state and refreshes the worker type while _started is false, so
		/// EnsureRightWorker can switch modes. On restart the UI keeps showing Restarting and a new
		/// start follows; otherwise autoRestart is cleared and Stopped is shown.
		/// </summary>
		void OnStopDoneImpl(bool restart)
		{
			_processing = false;
			_started = false;

			if (restart)
				NotifyStatus(UIResource.STATUS_RESTARTING);
			else
			{
				autoRestart = false;
				NotifyStatus(UIResource.STATUS_STOPPED);
				UpdateUI();
			}

			EnsureRightWorker();

			if (restart)
				StartServer(false, true);
		}

		/// <summary>
		/// A failed stop leaves _started set, so the UI stays in the running state with its
		/// commands enabled again.
		/// </summary>
		void OnStopFail()
		{
			LogError("Service", UIResource.LogStopFails());
			_processing = false;
			UpdateUI();
		}

		/// <summary>
		/// Ignored while _settingLoading is set, so only user edits enable Save.
		/// </summary>
		void SetDirty()
		{
			if (!_settingLoading)
			{
				btSave.Enabled = true;
				_isDirty = true;
			}
		}

		/// <summary>
		/// Builds the worker that matches RunAsService in the config. The current worker is kept if
		/// it is already of that type, or if the server is started, since switching then would drop
		/// a running worker. A replaced worker is unsubscribed and stopped before the new one is
		/// wired to the started and stopped log messages.
		/// </summary>
		void EnsureRightWorker()
		{
			XmlConfig config = new XmlConfig();
			bool runAsService = config.GetRunAsService();
			IConnectionStatus worker2;

			if (runAsService)
			{
				worker2 = new ServiceWorker();
			}
			else
			{
				worker2 = new LocalWorker();
			}
			if (_worker != null && (worker2.GetType() == _worker.GetType() || _started))
				return;

			if (_worker != null)
			{
				_worker.Started -= this.OnWorkerStarted;
				_worker.Stopped -= this.OnWorkerStopped;
				_worker.Stop();
			}

			_worker = worker2;
			_worker.Started += this.OnWorkerStarted;
			_worker.Stopped += this.OnWorkerStopped;
		}

		void OpenBrowser(String urlpath)
		{
			if (urlpath.Length > 0 && !Path.HasExtension(urlpath) && !urlpath.EndsWith("/"))
				urlpath += "/";

			// https is used only when a certificate exists and plain text is off. With no unsaved
			// edits, TLS must also be checked. When plain text is enabled, http always wins.
			bool useSSL = _certificateHTTP != null;
			if (useSSL && !_isDirty && !cbHTTPEnableSSL.Checked)
				useSSL = false;
			if (cbHTTPEnablePlain.Checked)
				useSSL = false;

			// In admin launch mode the path is replaced by an AdminToken query. A token is created
			// in the registry first if none is stored.
			if (launchAdmin) {
				if (string.IsNullOrEmpty(GetAdminToken()))
					SetAdminToken();
				urlpath = "?AdminToken=" + GetAdminToken();
			}


			String url = (useSSL ? "https" : "http") + "://localhost:" + (useSSL ? numHTTPSSLPort.Text : numHTTPPlainPort.Text) + "/" + urlpath;

			try
			{
				// Opens the URL through explorer.exe. If that throws, it logs the error and lets
				// the shell open the URL directly.
				Process.Start(new ProcessStartInfo { FileName = "explorer.exe", Arguments = $"\"{url}\"", UseShellExecute = true });
			}
			catch (Exception ex)
			{
				Logger.Error("Open browser falied! Error:" + ex.Message);
				Process.Start(url);
			}
		}

		/// <summary>
		/// Reads the admin token from the HKLM registry key named by RSBLib.REGISTRY_ADMIN_TOKEN.
		/// </summary>
		string GetAdminToken()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(RSBLib.REGISTRY_ADMIN_TOKEN);
			return (string)key.GetValue("AdminToken");
		}

		/// <summary>
		/// Stores a new token under the same key, opened for writing.
		/// </summary>
		void SetAdminToken()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(RSBLib.REGISTRY_ADMIN_TOKEN, true);
			key.SetValue("AdminToken", GenerateAdminToken());
		}

		/// <summary>
		/// Each call returns a new random GUID in its default hyphenated text form.
		/// </summary>
		string GenerateAdminToken()
		{
			Guid token = Guid.NewGuid();
			return token.ToString();
		}
		#endregion Utils
	}
}
