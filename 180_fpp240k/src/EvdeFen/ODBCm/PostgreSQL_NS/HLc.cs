using System;

namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that runs the connection through its groups when it is closed or disposed.
  /// </summary>
  internal abstract class HLc<HLs> : NGw
    where HLs : HeH
  {
    /// <summary>
    /// Last error message collected.
    /// </summary>
    private string lastError;
    /// <summary>
    /// Underlying connection.
    /// </summary>
    private HLs connection;
    /// <summary>
    /// Group that deferred the termination, resumed at the next termination.
    /// </summary>
    private NBZ<HLs> pendingGroup;
    /// <summary>
    /// Number of deferred terminations.
    /// </summary>
    private int deferCount;
    /// <summary>
    /// Synchronization object.
    /// </summary>
    private object syncRoot;
    /// <summary>
    /// Tells whether the connection failed and is no longer available.
    /// </summary>
    private bool broken;
    
    /// <summary>
    /// Fetches the group that follows the specified one.
    /// </summary>
    protected internal abstract NBZ<HLs> NextGroup(NBZ<HLs> previous);

    /// <summary>
    /// Creates the hook for the specified connection.
    /// </summary>
    /// <param name="conn">The underlying connection.</param>
    protected internal HLc(HLs conn)
    {
      // The lock object is created before anything else so Terminate can always synchronize.
      syncRoot = new object();
      connection = conn;
      deferCount = 0;
    }

    #region NGw members

    public void QM()
    {
      // Close and dispose differ only in the close flag; close also skips connections already not
      // open.
      Terminate(true);
    }

    public void Ql()
    {
      Terminate(false);
    }

    public void Qv()
    {
      if (connection.E() != null)
      {
        connection.E().d(true);
      }
    }

    #endregion

    /// <summary>
    /// Runs the connection through its groups and drops it.
    /// </summary>
    private void Terminate(bool close)
    {
      lock (syncRoot)
      {
        // Only this check runs under the lock; the group run below is not serialized.
        if ((connection.H() && !Qo()) || (close && !connection.W()))
        {
          // not found or already closed
          return;
        }
      }
      
      bool fatal = false;
      bool failed = false;
      
      try
      {
        try
        {
          HKu lease = connection.T().R(this);
          
          // A connection already dropped is only allowed through when a group deferred the
          // previous termination.
          if ((connection.H() && !Qo()) || broken)
          {
            connection.K("Connection is not available.");
            return;
          }

          NBZ<HLs> forward;
          // A deferred group is resumed instead of starting from the first group, and the marker
          // is cleared before running.
          if (pendingGroup != null)
          {
            forward = pendingGroup;
          }
          else
          {
            forward = Next(null);
          }
          pendingGroup = null;
          
          while (forward != null)
          {
            NAJ assign = forward.J(connection, lease);
            forward.L(assign, lease);
            bool deferred = forward.S();
            // Deferral still runs the finally block, but its drop skips a deferred hook unless
            // forced (closing, or messages collected), so the connection stays open until a later
            // termination finishes.
            if (deferred)
            {
              pendingGroup = forward;
              // Delay connection termination:
              deferCount++;
              return;
            }
            
            forward = Next(forward);
          }
        }
        catch (Hes hookError)
        {
          connection.K(hookError.Message);
          failed = true;
        }
        catch (Hec knownError)
        {
          // Known errors are fatal unless they report otherwise; a fatal error skips message
          // collection and the drop.
          fatal = !knownError.S();
          lastError = knownError.L();
        }
        catch (HeT channelError)
        {
          // Channel errors are always fatal so the connection is neither validated nor dropped
          // while in use.
          fatal = true;
          lastError = null;
          string tm = "Connection validation suppressed to not block active communication channel: " + channelError.T();
          Heu.O(4, connection.T(), tm);
          if (Heu.h)
            System.Console.Out.WriteLine(tm);
        }
        catch (System.Exception error)
        {
          string tw = error.Message;
          connection.K(tw != null ? tw : error.ToString());
          failed = true;
        }
      }
      finally
      {
        // Non-fatal outcomes, including normal completion, collect messages and drop the
        // connection.
        if (!fatal)
        {
          LpZ<string> messages = connection.m();
          if (messages != null)
          {
            // Each collected message is followed by a newline, replacing any earlier error text.
            lastError = "";
            foreach (string message in messages)
            {
              lastError += message + "\n";
            }
          }
          
          // A failure marks the hook broken, so later terminations stop at the availability check.
          if (failed)
          {
            broken = true;
            
            Heu.O(2, connection.T(), "Connection will be forcibly closed because of error: " + lastError);
            connection.T().u(false);
          }

          // Dropping the connection:
          connection.T().p(this, close || (messages != null && messages.Pc() > 0));
        }
      }
    }
    
    /// <summary>
    /// Called for the dropped connection.
    /// </summary>
    protected internal virtual void OnDrop(HLs cnx)
    {
    }

    /// <summary>
    /// Seeks for a termination hook in the specified group.
    /// </summary>
    /// <param name="assign">The group.</param>
    /// <param name="conn">The connection.</param>
    /// <returns>The termination hook, if any.</returns>
    protected internal virtual HLc<HLs> FindTermination(NBZ<HLs> assign, HLs conn)
    {
      HLc<HLs> term = null;
      return term;
    }

    /// <summary>
    /// Tells whether a group deferred the termination of this hook.
    /// </summary>
    public bool Qo()
    {
      return pendingGroup != null;
    }
    
    /// <summary>
    /// Gets the number of deferred terminations.
    /// </summary>
    public int Qc()
    {
      return deferCount;
    }
    
    /// <summary>
    /// Gets the last error message collected.
    /// </summary>
    public string Qh()
    {
      return lastError;
    }

    /// <summary>
    /// Gets the connection notifier.
    /// </summary>
    public NGu Qx()
    {
      return (NGu)connection;
    }

    private NBZ<HLs> Next(NBZ<HLs> prev)
    {
      // Pending messages on the connection end the group chain early.
      return (connection.m() == null ? this.NextGroup(prev) : null);
    }

    /// <summary>
    /// Returns a string representation of this hook.
    /// </summary>
    /// <returns>The hook type along with the underlying connection.</returns>
    public override string ToString()
    {
      string str = base.ToString() + " <-> " + connection.ToString();
      return str;
    }

    /// <summary>
    /// Hook with no connection and no groups.
    /// </summary>
    internal sealed class NullHook : HLc<HeH>
    {
      internal NullHook() : base(null)
      {
      }

      protected internal override NBZ<HeH> NextGroup(NBZ<HeH> _if)
      {
        NBZ<HeH> _terminal = null;
        return _terminal;
      }
    }
  }
}
