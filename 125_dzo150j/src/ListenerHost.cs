/*
 * Runs the listeners inside the current process and reports the overall state through the Opened
 * and Closed events. The constructor registers one RemotingListener built from the start
 * arguments. Start and StartQuiet both go through Open and differ only in the flag passed down:
 * Start (false) lets a listener show errors in a message box, and StartQuiet (true) keeps them in
 * the log. Starting is all-or-nothing, because the first failure stops every listener. Both start
 * and stop loops hold one static lock.
 */
namespace dzo150j
{
  using System;

  using System.Collections.Generic;

  internal sealed class ListenerHost : IRemotingHost
  {
    private bool isOpened = false;

    private List<IRemotingListener> listeners = new List<IRemotingListener>();

    /// <summary>
    /// Static, so start and stop are serialized across all ListenerHost instances, not just within
    /// one.
    /// </summary>
    private static object syncRoot = new object();

    public ListenerHost(string[] args)
    {
      listeners.Add(new RemotingListener(args));
    }

    public event EventHandler<EventArgs> Opened;

    public event EventHandler<EventArgs> Closed;

    public Boolean IsOpened
    {
      get
      {
        var opened = this.isOpened;
        return opened;
      }
    }

    public bool Start()
    {
      var started = Open(false);
      return started;
    }

    public bool StartQuiet()
    {
      var started = Open(true);
      return started;
    }

    private bool Open(bool fail)
    {
      var started = this.StartAll(fail);
      if (started)
      {
        // isOpened is set and Opened is raised only after every enabled listener has started.
        this.isOpened = true;
        if (Opened != null)
          Opened(this, EventArgs.Empty);
        return true;
      }
      return false;
    }

    public bool Stop()
    {
      // If any listener throws while stopping, isOpened stays true and Closed is not raised.
      var stopped = StopAll();
      if (stopped)
      {
        this.isOpened = false;
        if (Closed != null)
          Closed(this, EventArgs.Empty);
        return true;
      }
      return false;
    }

    private bool StartAll(bool fail)
    {
      var started = true;

      lock (syncRoot)
      {
        foreach (var listener in listeners)
        {
          try
          {
            // Disabled or already running listeners are skipped, so calling Start again does not
            // restart them.
            if (listener.IsEnabled && !listener.IsStarted)
            {
              started = listener.Start(fail);
              if (!started)
              {
                break;
              }
            }
          }
          catch (Exception ex)
          {
            // An exception clears started, so the loop stops and the start fails.
            if (!fail)
              Log.Error("Listeners could not be initialized.", ex);
            started = false;
            break;
          }
        }
        if (!started)
        {
          // This rolls back a partial start by stopping every listener, including those that never
          // started. The nested lock is taken by the same thread, and the Monitor lock used by C#
          // allows that.
          StopAll();
        }
      }

      return started;
    }

    private bool StopAll()
    {
      var allStopped = true;

      lock (syncRoot)
      {
        foreach (var listener in listeners)
        {
          try
          {
            listener.Stop();
          }
          catch (Exception ex)
          {
            // One failure does not end the loop, so the remaining listeners still get Stop.
            allStopped = false;
            Log.Error("Listeners could not be stopped.", ex);
          }
        }
      }

      return allStopped;
    }
  }
}
