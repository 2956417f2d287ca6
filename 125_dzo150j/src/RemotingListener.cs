/*
 * Wraps one IRemotingServer as a listener that always reports itself enabled. Start parses the
 * command-line arguments into settings and starts the server under the ODBC driver name. Stop
 * shuts the server down, closes it and drops it, so the next Start builds a fresh one.
 */
namespace dzo150j
{
  using System;

  using System.Windows.Forms;

  using EvdeFen.ODBC.Remoting;

  internal sealed class RemotingListener : IRemotingListener
  {
    private IRemotingServer server = new RemotingServer();

    private bool started = false;

    private string[] args = null;

    public RemotingListener(string[] args)
    {
      this.args = args;
    }

    public bool IsEnabled
    {
      get
      {
        var enabled = true;
        return enabled;
      }
    }

    public bool IsStarted
    {
      get
      {
        var isStarted = started;
        return isStarted;
      }
    }

    public bool Start(bool fail)
    {
      try
      {
        // A parse error is caught by the same handler as a start error, and Start returns false.
        var settings = RemotingServerFactory.ParseArguments(args);
        if (server == null)
          server = new RemotingServer();
        RemotingServerFactory.Start(server, settings, ODBCRemotingConfig.SQL_DRIVER_NAME);
        started = true;
        return true;
      }
      catch (Exception ex)
      {
        try
        {
          // With fail false the error is shown in a message box, and with fail true it is only
          // logged. The inner catch swallows errors raised while reporting, so the method still
          // returns false.
          if (!fail)
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          else
            Log.Error("Listener could not be started.", ex);
        }
        catch (Exception)
        {
        }
        return false;
      }
    }

    public void Stop()
    {
      try
      {
        if (server != null)
        {
          server.Shutdown(-1);
          server.Close();
          started = false;
          // Clearing the server makes a second Stop a no-op. If Shutdown or Close throws, started
          // stays true and the server is kept.
          server = null;
        }
      }
      catch (Exception ex)
      {
        Log.Error("Listener could not be stopped.", ex);
      }
    }
  }
}
