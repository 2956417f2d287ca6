/*
 * Starts the program either as an interactive options window or as a Windows service, as
 * Environment.UserInteractive decides. Interactively, a machine-wide named mutex lets only the
 * first instance run the window. Later launches either restart the server with a settings file or
 * open the admin page in a browser, using a URL built from the XML config ports. The service path
 * checks for administrator rights and the Windows version before running the service. In both
 * modes, logging goes through Trace listeners that InitializeLogs builds from config settings.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using App.CertificateSelection;

namespace ZalroRex {
  static class Program {
    public const int SW_HIDE = 0;
    
    [DllImport("kernel32.dll")]
    public static extern bool AllocConsole();
    
    [DllImport("kernel32.dll")]
    public static extern bool FreeConsole();
    
    [DllImport("kernel32.dll")]
    public static extern IntPtr GetConsoleWindow();
    
    [DllImport("user32.dll")]
    public static extern void ShowWindow(IntPtr hwnd, int show);
    
    /// <summary>
    /// Held from RunningAlone until the end of Main so the named mutex stays owned. It stays null
    /// in service mode.
    /// </summary>
    static Mutex _interactiveMutex;
    
    /// <summary>
    /// Set by StartServer before the message loop starts. While it is null, HandleException logs
    /// nothing.
    /// </summary>
    static Form server;
    
    /// <summary>
    /// Registered by StartServer for exceptions thrown on the UI thread. Flushing pushes the entry
    /// out to every listener at once.
    /// </summary>
    public static void ThreadException(Object sender, ThreadExceptionEventArgs args) {
      HandleException(args.Exception);
      Trace.Flush();
    }
    
    /// <summary>
    /// Registered for exceptions that no handler caught on any thread of the domain.
    /// </summary>
    public static void OnUnhandledException(Object sender, UnhandledExceptionEventArgs e) {
      HandleException((Exception) e.ExceptionObject);
      Trace.Flush();
    }
    
    /// <summary>
    /// Logs only when the running form is a ServerOptionsForm, as "Exception:" followed by the
    /// exception message. Otherwise nothing is recorded here.
    /// </summary>
    public static void HandleException(Exception ex) {
      string msg = "Exception";
      if (server != null) {
        if (server is ServerOptionsForm) {
          bwo190x.Logger.Error(msg + ": " + ex.Message);
        }
      }
    }

    ///<summary>The main entry point for the application. Services.</summary>
    [STAThread]
    public static void Main(string[] args) {
      OperatingSystem osInfo = Environment.OSVersion;
      WindowsPrincipal userInfo = new WindowsPrincipal(WindowsIdentity.GetCurrent());
      // This is false when the service control manager starts the process, so that case takes the
      // service branch.
      if (System.Environment.UserInteractive) {
        //WindowsOnly GUI
        if (RunningAlone()) {
          // The first instance owns the mutex and runs the options window. Any later instance acts
          // only as a launcher.
          StartServer(args);
        } else {
          // Path.GetExtension keeps the dot and the comparison is case-sensitive, so a file ending
          // in .2QB does not take this path.
          if (args.Length == 1 && File.Exists(args[0]) && Path.GetExtension(args[0]) == ".2qb")
          {
            // A fresh XmlConfig is read here. When the gateway flag is already set, the file is
            // not applied.
            bool enableGateway = new XmlConfig().GetEnableSSHGateway();
            if (enableGateway)
            {
              MessageBox.Show("Cloud Gateway is already enabled!");
            }
            else
            {
              RestartServer(args);
            }
            // A settings-file launch ends here and never opens the browser.
            return;
          }
          bool openAdminConsole = true; 
          string app = "";
          // --app consumes the next argument as the page path. For example, "--app logs" sets app
          // to "logs" and the loop skips that word.
          for (int i =0; i < args.Length; i ++) { 
            string arg = args[i];
            if (arg.Equals("--omit-admin-console")) { 
              openAdminConsole = false; 
            } else if(arg.Equals("--app")) { 
              app = args[++i]; 
            } else if (arg.Equals("--restart")) { 
              // Parsing continues after the restart, so the admin page still opens unless
              // --omit-admin-console was also given.
              RestartServer(args); 
            }
          } 
          if (openAdminConsole) { 
            try {
              // The URL is quoted so explorer receives it as a single argument.
              Process.Start(new ProcessStartInfo("explorer.exe", "\"" + GetURL(app) + "\""));
            } catch (Exception ex) {
              // The failure is logged before the retry. An exception thrown by the retry itself is
              // not caught in Main.
              bwo190x.Logger.Error("Open browser falied! Error:"+ex.Message);
              //If start explorer fail, try again use defult browser.
              Process.Start(GetURL(app));
            }
          } 
        }
      } else {
        // Passing withUI false inserts -service into the log file name, so the service and the
        // window write to separate files.
        InitializeLogs(false);
        //Windows Service [Entry point for the service]
        if (!userInfo.IsInRole(WindowsBuiltInRole.Administrator)) {
            // Without administrator rights the service is never run, and the error goes to
            // whatever listener InitializeLogs added.
            bwo190x.Logger.Error("Error: Invalid permissions. An account with Administrative permissions is required to run this server.");
        } else if (
          (osInfo.Version.Major < 5) ||
          (osInfo.Version.Major == 5 && osInfo.Version.Minor >= 1 && int.Parse(osInfo.ServicePack.Replace("Service Pack ", "")) < 2)
        ) {
            // Rejects major versions below 5, and 5.x releases with minor 1 or above before
            // Service Pack 2. For example, 5.1 with "Service Pack 1" parses to 1, which is below
            // 2.
            bwo190x.Logger.Error("Error: This version of Windows is not supported.");
        } else {
            PrepareConsole();
            // Blocks until the service stops, so DetachConsole runs only after shutdown.
            ServiceBase.Run(new MelmeTroAppServerService());
            DetachConsole();
        }
      }
      // Reached by every path except the settings-file launch, which returns early.
      Trace.Flush();
      // A later instance also holds a mutex object without owning it, and Close releases that
      // handle.
      if (_interactiveMutex != null) {
        _interactiveMutex.Close();
      }
    }

    /// <summary>
    /// Restarts the running server. If the config says it runs as a service, this goes through the
    /// service controller. Otherwise it ends the other processes with the same name and starts the
    /// window in this process.
    /// </summary>
    private static void RestartServer(string[] args)
    {
      bool runAsService = new XmlConfig().GetRunAsService();
      if (runAsService)
      {
        ServiceController[] scServices;
        // A snapshot taken once and used for both passes.
        scServices = ServiceController.GetServices();
        // Created only so that ImportSettings can apply args while the service is stopped.
        ServerOptionsForm fmrServer = new ServerOptionsForm();
        //stop service if running
        foreach (ServiceController scTemp in scServices)
        {
          // The service name must match exactly. WaitForStatus has no timeout, so a service that
          // never stops blocks here.
          if (scTemp.ServiceName.Equals("EvdeFen APIServer") && scTemp.Status != ServiceControllerStatus.Stopped)
          {
            scTemp.Stop();
            scTemp.WaitForStatus(ServiceControllerStatus.Stopped);
          }
        }
        //设置服务配置
        fmrServer.ImportSettings(args);
        //重启
        foreach (ServiceController scTemp in scServices)
        {
          // After the wait in the first pass, the service reads Stopped here and is started again.
          // A service that was already stopped is started too.
          if (scTemp.ServiceName.Equals("EvdeFen APIServer") && scTemp.Status == ServiceControllerStatus.Stopped)
          {
            scTemp.Start();
            scTemp.WaitForStatus(ServiceControllerStatus.Running);
          }
        }
      }
      else
      {
        Process[] processCollection = Process.GetProcessesByName("EvdeFenAPIServer");
        foreach (Process singleProcess in processCollection)
        {
          //除开自己
          if (singleProcess.Id != Process.GetCurrentProcess().Id)
          {
            singleProcess.Kill();
          }
        }
        // With the other copies ended, this process runs the options window itself.
        StartServer(args);
      }
    }

    /// <summary>
    /// Sets up logging and the WinForms application, then blocks in the message loop until the
    /// options form closes.
    /// </summary>
    private static void StartServer(string[] args) {
      InitializeLogs(true);
      PrepareConsole();
      // Both calls must come before the first window is created; SetCompatibleTextRenderingDefault
      // throws once a window exists.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      // Hooked before the form exists so exceptions raised during the message loop reach
      // HandleException.
      Application.ThreadException += new ThreadExceptionEventHandler(ThreadException);
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
      // Assigned before Run so HandleException can see the form.
      server = new ServerOptionsForm(args);
      Application.Run(server);
      DetachConsole();
    }

    /// <summary>
    /// Builds a localhost URL from the configured ports and a page path.
    /// </summary>
    private static string GetURL(string urlpath) {
      XmlConfig config = new XmlConfig();
      // Ports missing from the config fall back to the defaults of DefaultPorts.
      string plainport = config.GetValue("plainport") == null ? "" + DefaultPorts.GetPlainPort() : config.GetValue("plainport");
      string sslport = config.GetValue("sslport") == null ? "" + DefaultPorts.GetSslPort() : config.GetValue("sslport");
      // SSL is on only when usessl reads "true" in any letter case. An absent key or any other
      // value means plain HTTP.
      bool usessl = config.GetValue("usessl") != null && config.GetValue("usessl").ToLower().Equals("true");

      // UsePlain set to true overrides usessl.
      if (config.GetValue("UsePlain") != null && config.GetValue("UsePlain").ToLower().Equals("true")) {
        usessl = false;
      }

      if (!System.IO.Path.HasExtension(urlpath) && !urlpath.EndsWith("/")) {
        urlpath += "/";
      }

      string url;
      // 使用localhost 访问
      if (usessl) {
        url = "https://localhost:" + sslport + "/" + urlpath;
      }
      else {
        url = "http://localhost:" + plainport + "/" + urlpath;
      }
      return url;
    }

    /// <summary>
    /// Returns true only for the process that created the named mutex.
    /// </summary>
    static bool RunningAlone() {
      try {
        bool createdNew;
        // The Global prefix shares the name across all sessions on the machine. Ownership is taken
        // only when this call creates the mutex.
        _interactiveMutex = new Mutex(true, "Global\\EvdeFenAPIServerMutex12235c6f-8916-4afd-92ef-684ca5ecd004", out createdNew);
        return createdNew;
      } catch {
        // Any failure to open the mutex is treated as another instance already running.
        return false;
      }
    }

    ///<summary>Detach from the console (before StartServer)</summary>
    private static void PrepareConsole() {
      DetachConsole();
    }


    ///<summary>Renove the console to hide</summary>
    private static void DetachConsole() {
      // Detaches the process from its console. The result is not checked, so having no console
      // does not stop startup.
      FreeConsole();
    }

    ///<summary>Remove EventLogTraceListener from TraceListeners</summary>
    public static void RemoveEventLogTraceListener() {
      // Removes at most one listener. The break also avoids the index shift that RemoveAt causes.
      for (int i = 0; i < Trace.Listeners.Count; i++) {
        if (Trace.Listeners[i] is EventLogTraceListener) {
          Trace.Listeners[i].Close();
          Trace.Listeners.RemoveAt(i);
          break;
        }
      }
    }
    ///<summary>Remove TextWriterTraceListener from TraceListeners</summary>
    public static void RemoveFileTraceListener() {
      for (int i = 0; i < Trace.Listeners.Count; i++) {
        // DailyRollingTraceListener derives from TextWriterTraceListener, so the file listener
        // added by InitializeLogs matches here.
        if (Trace.Listeners[i] is TextWriterTraceListener) {
          Trace.Listeners[i].Close();
          Trace.Listeners.RemoveAt(i);
          break;
        }
      }
    }

    ///<summary>Create new log for windows service</summary>
    public static void InitializeLogForService() {
      // Removing first keeps repeated calls from stacking more than one event log listener.
      RemoveEventLogTraceListener();
      bwo190x.Logger.SetLevel(System.Diagnostics.TraceLevel.Verbose);

      TraceListener elistener = new System.Diagnostics.EventLogTraceListener("EvdeFen APIServer");
      // AutoFlush makes every trace write flush each listener at once.
      Trace.AutoFlush = true;
      Trace.Listeners.Add(elistener);
    }

    public static void InitializeLogs(bool withUI) {
      // A repeated call replaces the earlier file listener instead of adding a second one.
      RemoveFileTraceListener();
      XmlConfig config = new XmlConfig();
      string allowLogFile = config.GetValue("AllowLogFile");
      // A missing key allows the log file. Any value other than "true" in any letter case, such as
      // "false" or "yes", returns with no file listener.
      if (allowLogFile != null && !string.Equals(allowLogFile, "true", StringComparison.InvariantCultureIgnoreCase)) {
        return;
      }
      string logMode = config.GetValue("LogMode");
      string file = config.GetValue("LogFile");
      string rotateLog = config.GetValue("RotateLog");
      string rotateLogDays = config.GetValue("RotateLogDays");
      string deleteLog = config.GetValue("DeleteLog");
      string deleteLogDays = config.GetValue("DeleteLogDays");

      // Used when LogMode is empty or fails to parse.
      TraceLevel traceLevel = TraceLevel.Info;

      try {
        if (!string.IsNullOrEmpty(logMode)) {
          // Enum.Parse matches names case-sensitively or accepts a number. For example, "Verbose"
          // works but "verbose" throws, and the catch then skips every later step in this try.
          traceLevel = (TraceLevel)Enum.Parse(typeof(TraceLevel), logMode);
        }
        bwo190x.Logger.SetLevel(traceLevel);

        if (string.IsNullOrEmpty(file)) {
          file = "EvdeFen.APIServer.log";
        }

        if (!withUI) {
          // For example, app.log becomes app-service.log in the same directory.
          file = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "-service" + Path.GetExtension(file));
        }

        if (String.IsNullOrEmpty(Path.GetDirectoryName(file))) {
            // A bare file name is placed beside the executable, not in the working directory.
            file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), file);
        }

        // Boolean.Parse accepts only "true" or "false" in any case. False sets the day count to 0,
        // which turns rotation off in the listener.
        if (!String.IsNullOrEmpty(rotateLog) && !Boolean.Parse(rotateLog)) {
          rotateLogDays = "0";
        }

        // False likewise sets the deletion day count to 0, which turns deletion off.
        if (!String.IsNullOrEmpty(deleteLog) && !Boolean.Parse(deleteLog)) {
          deleteLogDays = "0";
        }

      } catch (Exception ex) {
        // Errors are logged, and setup continues with the values reached so far.
        bwo190x.Logger.Error("Create log listener failed! Please check the log file settings. Error: " + ex.Message);
      }

      if (traceLevel != TraceLevel.Off) {
        TraceListener tlistener = null;
        string msg = null;
        // Empty day counts default to 30 for rotation and 90 for deletion.
        int pRotateLogDays = int.Parse(string.IsNullOrEmpty(rotateLogDays) ? "30" : rotateLogDays);
        int pDeleteLogDays = int.Parse(string.IsNullOrEmpty(deleteLogDays) ? "90" : deleteLogDays);
        try {
          // The listener constructor throws when it cannot open the file.
          tlistener = new DailyRollingTraceListener(file, pRotateLogDays, pDeleteLogDays);
        } catch (Exception ex) {
          // The fallback file goes in the executable's directory and keeps the same day counts.
          string defaultLogFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EvdeFen.APIServer.log");
          msg = "Create log listener failed! Error: \"" + ex.Message + "\". Please check the file path: '" + file + "'. Try use the default log file path: \"" + defaultLogFile + "\";";
          try {
            tlistener = new DailyRollingTraceListener(defaultLogFile, pRotateLogDays, pDeleteLogDays);
          } catch (Exception ex2) {
            bwo190x.Logger.Error("Create default log listener failed! Error: " + ex2.Message);
          }

        }
        if (tlistener != null) {
          Trace.AutoFlush = true;
          Trace.Listeners.Add(tlistener);
        }
        if (!string.IsNullOrEmpty(msg)) {
          // Logged after the listener is added so the message about the fallback reaches the new
          // file.
          bwo190x.Logger.Error(msg);
        }
      }
    }
  }
}
