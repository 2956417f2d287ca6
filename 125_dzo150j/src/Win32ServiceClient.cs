/*
 * Controls the separately installed remoting Windows service and turns its status changes into
 * Opened and Closed events. Start and Stop send the request, record the expected status and the
 * request time, and start a 100 ms timer. Timer_Elapsed polls the live status until it reaches the
 * expected value, then raises the matching event. If 10 seconds pass first, it gives up and raises
 * the opposite event. IsOpened asks the service manager every time instead of keeping its own
 * flag. StartQuiet behaves exactly like Start.
 */
namespace dzo150j
{
  using System;

  using System.ServiceProcess;

  using System.Timers;

  internal sealed class Win32ServiceClient : IRemotingHost
  {
    /// <summary>
    /// Last status seen, which the timer compares against. Stop does not refresh it, so it holds
    /// whatever Start or the last event left.
    /// </summary>
    private ServiceControllerStatus currentStatus;

    private ServiceControllerStatus expectedStatus;

    private DateTime requestTime;

    private Timer timer;

    private string[] args = null;

    public Win32ServiceClient(string[] args)
    {
      // This is a System.Timers.Timer, so Elapsed and the events it raises run on a thread-pool
      // thread, not the UI thread.
      timer = new Timer(100);
      timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
      this.args = args;
    }

    public event EventHandler<EventArgs> Opened;

    public event EventHandler<EventArgs> Closed;

    public Boolean IsOpened
    {
      get
      {
        var running = Win32ServiceManager.GetStatus() == ServiceControllerStatus.Running;
        return running;
      }
    }

    public bool Start()
    {
      try
      {
        Log.Debug("Starting Remoting Win32 Service...");
        this.expectedStatus = ServiceControllerStatus.Running;
        // Read before the start request, so a later move to Running counts as a change.
        currentStatus = Win32ServiceManager.GetStatus();
        Win32ServiceManager.Start();
        this.requestTime = DateTime.Now;
        // The timer only runs once the request was sent without an exception.
        this.timer.Start();
        return true;
      }
      catch (Exception ex)
      {
        var logme = (ex.InnerException ?? ex);
        Log.Error("Failed to start Remoting Win32 Service.", logme);
        return false;
      }
    }

    public bool StartQuiet()
    {
      var result = Start();
      return result;
    }

    public bool Stop()
    {
      try
      {
        this.expectedStatus = ServiceControllerStatus.Stopped;
        this.requestTime = DateTime.Now;
        // Here the timer starts before the stop request, so it is already running if Stop throws.
        // It then times out after 10 seconds and raises Opened.
        this.timer.Start();
        Win32ServiceManager.Stop();
        return true;
      }
      catch (Exception ex)
      {
        var logme = (ex.InnerException ?? ex);
        Log.Error("Failed to stop Win32 Remoting Service.", logme);
        return false;
      }
    }

    private void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      var status = Win32ServiceManager.GetStatus();
      // Example: Start reads Stopped, a poll sees StartPending and is ignored, and the next poll
      // sees Running, which differs and matches, so Opened fires.
      if ((status != currentStatus) && (status == expectedStatus))
      {
        this.currentStatus = status;
        if (this.currentStatus == ServiceControllerStatus.Running)
        {
          if (Opened != null)
            Opened(this, EventArgs.Empty);
        }
        else if (this.currentStatus == ServiceControllerStatus.Stopped)
        {
          if (Closed != null)
            Closed(this, EventArgs.Empty);
          Log.Debug("Win32 Remoting Service stopped");
        }
        // Polling ends after one matching change, so each request raises at most one event.
        this.timer.Stop();
      }
      else if ((DateTime.Now - this.requestTime).TotalMilliseconds > 10000.0)
      {
        // The limit of 10000 ms is about 100 ticks. On timeout a stop request raises Opened,
        // meaning the service is still up, and a start request raises Closed.
        this.timer.Stop();
        Log.Warning("Win32 status did not change within the expected time interval");
        if (this.expectedStatus == ServiceControllerStatus.Stopped)
        {
          if (Opened != null)
            Opened(this, EventArgs.Empty);
        }
        else if (Closed != null)
          Closed(this, EventArgs.Empty);
      }
    }
  }
}
