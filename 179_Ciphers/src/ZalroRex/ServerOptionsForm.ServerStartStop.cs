/*
 * Holds the server options form's start and stop plumbing: a table of UI and log strings, a
 * numeric control that appends value-changed handlers without a lock, and a helper that checks the
 * controller on a background thread and then runs a success or failure callback through an
 * ISynchronizeInvoke. The form methods move the status text and the ShowHidden and IsEnabled flags
 * through the starting, restarting, stopping, started and stopped states, and most of them finish
 * with RefreshAllControls. UpdateServerState is the shared path for stopping and for silent
 * starts: it resets the flags, rewires controller events and, on restart, reapplies options.
 * ValidateSettings is the gate that shows an error dialog and returns false when the selected
 * options are inconsistent.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Ciphers;

namespace ZalroRex
{
  public partial class ServerOptionsForm : Form
  {

    /// <summary>
    /// The fields are public static and not readonly, so any code can replace a label at runtime,
    /// and every reader will see the new text.
    /// </summary>
    public class UIResource {
      public static string CFG_RUNASSERVICE = "Run as service";

      public static string CFG_HTTP_MAXCONNECTIONS = "Max connections";
      public static string CFG_HTTP_USEPLAIN = "Enable Plain-Text HTTP";
      public static string CFG_HTTP_PLAINPORT = "Plain-Text HTTP port";
      public static string CFG_HTTP_USESSL = "Enable SSL HTTP";
      public static string CFG_HTTP_SSLPORT = "SSL HTTP Port";
      public static string CFG_HTTP_SSLCERTSTORE = "SSL certificate store";
      public static string CFG_HTTP_SSLCERTSUBJECT = "SSL certificate subject";
      public static string CFG_HTTP_SSLCERTPASSWORD = "SSL certificate password";
      public static string CFG_HTTP_SSLCERTTHUMBPRINT = "SSL certificate thumbprint";

      public static string CFG_LOGMODE = "Log mode";
      public static string CFG_LOGTOFILE = "Enable file logging";
      public static string CFG_LOGFILE = "Log file";
      public static string CFG_LOGROTATE = "Rotate log files";
      public static string CFG_LOGROTATEDAYS = "Rotate days";
      public static string CFG_LOGDELETE = "Delete old log files";
      public static string CFG_LOGDELETEDAYS = "Retain log files";
      public static string CFG_REQUEST_CLIENT_CERT = "Request client certificate";

      public static string CFG_SSH_ENABLE = "Enable SSH";
      public static string CFG_SSH_HOST = "SSH Server host";
      public static string CFG_SSH_PORT = "SSH Server port";
      public static string CFG_SSH_AUTHMODE = "Client authentication mode";
      public static string CFG_SSH_USER = "Authenticating User";
      public static string CFG_SSH_PASSWORD = "Authenticating Password";
      public static string CFG_SSH_CLIENT_CERTSTORETYPE = "SSH Client certificate store type";
      public static string CFG_SSH_CLIENT_CERTSTORE = "SSH Client certificate store";
      public static string CFG_SSH_CLIENT_CERTSUBJECT = "SSH Client certificate subject";
      public static string CFG_SSH_CLIENT_CERTPASSWORD = "SSH Client certificate subject";
      public static string CFG_SSH_SERVER_FINGERPRINT = "SSH Server fingerprint";
      public static string CFG_SSH_REMOTE_PORT = "SSH Server remote port";

      public static string CFG_SHOW_AUTHENTICATION = "Show Authentication Settings";

      public static string STATUS_STARTING = "Starting";
      public static string STATUS_RESTARTING = "Restarting";
      public static string STATUS_STOPPING = "Stopping";
      public static string STATUS_STARTED = "Started";
      public static string STATUS_STOPPED = "Stopped";
      /// <summary>
      /// Prefixes a status word for display; for example, StatusMessage(STATUS_STARTED) returns
      /// "Status: Started".
      /// </summary>
      public static string StatusMessage(String status) {
        return "Status: " + status;
      }
      public static string AUTHENTICATION_TYPE_USER = "Authenticated Server User";
      public static string AUTHENTICATION_TYPE_GROUP = "Authenticated Server Group";
      
      public static string PROMPT_SERVER_STARTED = "This service has been automatically started.";
      public static string PROMPT_SERVER_STOPPED = "This service has been automatically stopped.";
      /// <summary>
      /// The {0} placeholder must be filled by composite formatting before the text is shown.
      /// </summary>
      public static string PROMPT_WINSERVICE_STARTED = "{0} is already running as a Windows service, not starting app.";


      public static string PROMPT_CLEAR_LOGS = "Please select files to clear";

      public static string ERROR_NO_PLAIN_SSL = "You must use one or more communication channels and choose to authenticate with at least one method.";
      public static string ERROR_EXCEPTION_SAVE = "An error occurred saving your configuration";
      public static string ERROR_EXCEPTION_LOAD = "An error occurred loading your configuration";
      /// <summary>
      /// Returns a fixed label that the start paths of InvokeHelper use when creating the thread or
      /// running the start check throws.
      /// </summary>
      public static string LogStartFails() {
        return "LogStartFails"; 
      }
      public static string LogStopFails() {
        return "LogStopFails"; 
      }

      public static string ERROR_SSH_MISS_CLIENT_CERT = "The certificate subject or thumbprint is not set.";
      public static string ERROR_SSH_TEST_FAILED = "SSH config test error";
    }

    private sealed partial class NumericInput : NumericUpDown
    {
      /// <summary>
      /// Shared holder whose Handler delegate is updated in place by AddValueChangedHandler.
      /// </summary>
      private OutputFilter.HandlerHolder handlerBox;

      /// <summary>
      /// Adds a handler without locking: it reads the current list, combines the new handler onto
      /// it, and publishes the result only if no other thread changed the list in the meantime. For
      /// example, if thread B adds H2 between A's read and A's exchange, CompareExchange returns
      /// the list that holds H2. That list differs from A's previous value, so A loops, combines
      /// onto the newer list, and both handlers are kept.
      /// </summary>
      public void AddValueChangedHandler(EventHandler handler)
      {
        EventHandler current = handlerBox.Handler;
        EventHandler previous;
        do {
          previous = current;
          // When previous is null, Delegate.Combine returns just the new handler.
          EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
          current = Interlocked.CompareExchange(ref handlerBox.Handler, combined, previous);
        } while (current != previous);
      }
    }

    private sealed class InvokeHelper
    {
      private IChangeNotifier controller;
      private HmacProvider.InvokeContext invoker = new HmacProvider.InvokeContext();

      /// <summary>
      /// onFailure may be null, and the failure paths then skip the callback. The two callbacks are
      /// stored in the invoker and asyncInvoker fields of the invoke context.
      /// </summary>
      public InvokeHelper(ISynchronizeInvoke synchronizer, MethodInvoker onSuccess, MethodInvoker onFailure, IChangeNotifier controller)
      {
        this.invoker.synchronizer = synchronizer;
        this.invoker.invoker = onSuccess;
        this.invoker.asyncInvoker = onFailure;
        this.controller = controller;
      }

      public void RunStopThread()
      {
        try
        {
          // Runs the check on a new thread so the caller is not blocked. If creating or starting
          // the thread throws, the error is only logged and no callback runs.
          Thread thread = new Thread(new ThreadStart(InvokeStopCallbacks));
          thread.Start();
        }
        catch (Exception ex)
        {
          ChunkEncoder.LogError(UIResource.LogStopFails(), ex, '\u0153', 345);
        }
      }

      public void RunStartThread()
      {
        try
        {
          Thread thread = new Thread(new ThreadStart(InvokeStartCallbacks));
          thread.Start();
        }
        catch (Exception ex)
        {
          ChunkEncoder.LogError(UIResource.LogStartFails(), ex, '\u0156', 348);
        }
      }

      private void InvokeStopCallbacks()
      {
        try
        {
          // A stop counts as successful when controller.IsActive() returns true. Invoke blocks
          // this background thread until the synchronizer's thread has finished running the
          // callback.
          if (controller.IsActive())
          {
            invoker.synchronizer.Invoke(invoker.invoker, null);
          }
          else if (invoker.asyncInvoker != null)
          {
            DsaSignatureBase.LogMessage(UIResource.LogStopFails(), 670, 766);
            invoker.synchronizer.Invoke(invoker.asyncInvoker, null);
          }
        }
        catch (Exception ex)
        {
          // This catch handles exceptions from the check and from invoking the success callback.
          // It logs the error and then tries the failure callback, swallowing any exception from
          // it so the thread ends quietly.
          ChunkEncoder.LogError(UIResource.LogStopFails(), ex, ',', 38);
          if (invoker.asyncInvoker != null)
          {
            try
            {
              invoker.synchronizer.Invoke(invoker.asyncInvoker, null);
            }
            catch
            {
            }
          }
        }
      }

      private void InvokeStartCallbacks()
      {
        try
        {
          // A start counts as successful when controller.IsReadOnly() returns true; otherwise the
          // failure path below runs after logging.
          if (controller.IsReadOnly())
          {
            invoker.synchronizer.Invoke(invoker.invoker, null);
          }
          else if (invoker.asyncInvoker != null)
          {
            DsaSignatureBase.LogMessage(UIResource.LogStartFails(), 228, 132);
            invoker.synchronizer.Invoke(invoker.asyncInvoker, null);
          }
        }
        catch (Exception ex)
        {
          ChunkEncoder.LogError(UIResource.LogStartFails(), ex, '\u02A6', 684);
          if (invoker.asyncInvoker != null)
          {
            try
            {
              invoker.synchronizer.Invoke(invoker.asyncInvoker, null);
            }
            catch
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Creates sharedLock once, before the type is first used, so all form instances share one lock
    /// object.
    /// </summary>
    static ServerOptionsForm()
    {
      sharedLock = new object();
    }

    private bool ValidateSettings()
    {
      // Fails unless at least one of these two checkboxes is checked.
      if (!settings.MinimizeOnCloseCheck.Checked && !settings.VerboseCheck.Checked) {
        ShowError(this, UIResource.ERROR_NO_PLAIN_SSL);
        return false;
      }
      
      // With ShowDebugCheck unchecked, the certificate rule below does not apply.
      if (!ShowDebugCheck.Checked) {
        return true;
      }
      
      string type = LevelComboBox.Text;
      
      // Compares the text case-insensitively, and any other text passes. For example,
      // "authenticated server user" with a null ClientCertificate shows ERROR_SSH_MISS_CLIENT_CERT
      // and returns false.
      if (string.Equals(UIResource.AUTHENTICATION_TYPE_USER, type, StringComparison.InvariantCultureIgnoreCase)
          || string.Equals(UIResource.AUTHENTICATION_TYPE_GROUP, type, StringComparison.InvariantCultureIgnoreCase)) {
        if (ClientCertificate != null) {
          return true;
        }
        ShowError(this, UIResource.ERROR_SSH_MISS_CLIENT_CERT);
        return false;
      }
      
      return true;
    }

    private void OnServerStarted(object sender, EventArgs e) {
      this.WriteSynchronized(UIResource.PROMPT_SERVER_STARTED);
    }

    private void OnServerStopped(object sender, EventArgs e) {
      this.WriteSynchronized(UIResource.PROMPT_SERVER_STOPPED);
    }

    /// <summary>
    /// Puts the form in the started state and shows the tray balloon with a 1000 ms timeout. It
    /// then opens the "start" page only if no Paths entry equals "rootDir" or "webDir"; for
    /// example, Paths {"x", "webDir"} opens no page.
    /// </summary>
    private void RefreshServerList()
    {
      this.MarkServerStarted();
      bool openPage = true;
      string page = "start";
      for (int i = 0; i < settings.Paths.Length; i++) {
        // The as cast turns an entry that is not a string into null, and null matches neither
        // name.
        string path = settings.Paths[i] as string;
        if (path == "rootDir" || path == "webDir") {
          openPage = false;
        }
      }
      settings.TrayIcon.ShowBalloonTip(1000);
      if (openPage) {
        LaunchSupportPage(page);
      }
    }
    /// <summary>
    /// The Begin methods set a transitional status and ShowHidden = true, then refresh the controls
    /// so they reflect that state.
    /// </summary>
    private void BeginServerStart()
    {
      this.SetStatusText2(UIResource.STATUS_STARTING);
      settings.ShowHidden = true;


      this.RefreshAllControls();
    }
    private void BeginServerRestart()
    {
      this.SetStatusText2((UIResource.STATUS_RESTARTING));
      settings.ShowHidden = true;
      this.RefreshAllControls();
    }
    private void BeginServerStop()
    {
      this.SetStatusText2((UIResource.STATUS_STOPPING ));
      settings.ShowHidden = true;
      this.RefreshAllControls();
    }
    /// <summary>
    /// This is the settled running state: ShowHidden is cleared and the form is enabled again.
    /// </summary>
    private void MarkServerStarted()
    {
      this.SetStatusText2((UIResource.STATUS_STARTED));
      settings.ShowHidden = false;
      this.IsEnabled = true;
      this.RefreshAllControls();
    }
    private void StopServer()
    {
      this.UpdateServerState(false);
    }
    private void StopServerSilently()
    {
      this.UpdateServerState(false);
    }
    private void ReleaseForm()
    {
      base.Dispose();
    }
    private void StartServerSilently()
    {
      this.UpdateServerState(true);
    }
    /// <summary>
    /// StopServer and StopServerSilently pass false, and StartServerSilently passes true. Both
    /// paths clear ShowHidden and disable the form. Passing false also clears IsDirty, shows
    /// Stopped and refreshes the controls. Passing true only shows Restarting and then calls
    /// ApplyOptions(false, true) after the controller events are rewired.
    /// </summary>
    private void UpdateServerState(bool restart)
    {
      this.settings.ShowHidden = false;
      this.IsEnabled = false;
      if (restart)
      {
        this.SetStatusText2((UIResource.STATUS_RESTARTING ));
      }
      else
      {
        this.settings.IsDirty = false;
        this.SetStatusText2((UIResource.STATUS_STOPPED ));
        this.RefreshAllControls();
      }
      this.WireControllerEvents();
      if (restart)
      {
        this.ApplyOptions(false, true);
      }
    }

    /// <summary>
    /// Hands "Error" and the stop-failure label to RunWithLock, then leaves the transitional state
    /// and refreshes the controls.
    /// </summary>
    private void HandleStopFailure()
    {
      this.RunWithLock("Error", (UIResource.LogStopFails()));
      settings.ShowHidden = false;
      this.RefreshAllControls();
    }
    private void ApplyConfigFlags()
    {
      // The clear button is enabled only while the server is not running; this method never
      // disables it. KeepOpen is set to true in every case.
      if (!settings.IsRunning) {
        settings.ClearButton.Enabled = true;
      }
      settings.KeepOpen = true;
    }


  }
}
