/*
 * A Windows service that runs the listeners in-process through a ListenerHost built from the
 * service start arguments. On construction it sets its capabilities and adds an event-log trace
 * listener named after the service. OnStop stops the host and removes that trace listener again.
 */
namespace dzo150j
{
  using System;

  using System.Diagnostics;

  using System.ServiceProcess;

  using EvdeFen.ODBC.Remoting;

  internal sealed class RemotingService : ServiceBase
  {
    private IRemotingHost host = null;

    public RemotingService()
    {
      InitializeComponent();
    }

    protected override void OnStart(string[] args)
    {
      base.OnStart(args);
      this.host = new ListenerHost(args);
      // When no listener could start, the service asks to stop itself rather than keep running
      // idle.
      if (!this.host.Start())
        Stop();
    }

    protected override void OnStop()
    {
      base.OnStop();
      if (this.host != null)
        this.host.Stop();
      CleanupEventLog();
    }

    private void InitializeComponent()
    {
      ServiceName = ODBCRemotingConfig.REMOTING_SERVICE_NAME;
      CanStop = true;
      CanPauseAndContinue = false;
      AutoLog = true;
      CanShutdown = true;
      SetupEventLog();
    }

    private void CleanupEventLog()
    {
      for (var num = 0; num < Trace.Listeners.Count; num++)
      {
        var listener = Trace.Listeners[num] as EventLogTraceListener;
        if ((listener != null) && ODBCRemotingConfig.REMOTING_SERVICE_NAME.Equals(listener.Name, StringComparison.InvariantCultureIgnoreCase))
        {
          listener.Close();
          // After RemoveAt the loop breaks at once, so the shifted indexes are never used and only
          // the first match is removed.
          Trace.Listeners.RemoveAt(num);
          break;
        }
      }
    }

    private void SetupEventLog()
    {
      // Removing an existing listener first keeps repeated setup from adding a second event-log
      // writer.
      CleanupEventLog();
      Log.SetLogLevel(TraceLevel.Verbose);
      var item = new System.Diagnostics.EventLogTraceListener(ODBCRemotingConfig.REMOTING_SERVICE_NAME);
      Trace.AutoFlush = true;
      Trace.Listeners.Add(item);
    }
  }
}
