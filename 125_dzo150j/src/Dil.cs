/*
 * Starts and stops a list of listeners as one unit, keeps a started flag, and raises Started or
 * Stopped only after a successful transition. Mv and Mz both go through Start and differ only in
 * whether start failures are logged; Tg stops every listener. Starting and stopping hold one
 * static lock shared across instances, while event subscription synchronizes on the instance.
 */
namespace dzo150j
{
  sealed class Dil : Dip
  {
    private System.EventHandler<System.EventArgs> started;

    private System.EventHandler<System.EventArgs> stopped;

    bool isStarted = false;

    System.Collections.Generic.List<Dij> listeners = new System.Collections.Generic.List<Dij>();

    static object syncRoot = new object();

    /// <summary>
    /// The list begins with one DfN listener, and nothing else in this class adds to it.
    /// </summary>
    public Dil()
    {
      listeners.Add(new DfN());
    }

    public event System.EventHandler<System.EventArgs> Started
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        started += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        started -= value;
      }
    }

    public event System.EventHandler<System.EventArgs> Stopped
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        stopped += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        stopped -= value;
      }
    }

    public bool IsStarted
    {
      get
      {
        bool result = this.isStarted;

        return result;
      }
    }

    public bool Mv()
    {
      bool result = Start(false);

      return result;
    }

    public bool Mz()
    {
      bool result = Start(true);

      return result;
    }

    /// <summary>
    /// If any listener throws on stop, isStarted is left unchanged and Stopped is not raised, even
    /// though the other listeners were still stopped.
    /// </summary>
    public bool Tg()
    {
      bool result;

      if (StopListeners())
      {
        this.isStarted = false;
        if (stopped != null)
        {
          stopped(this, System.EventArgs.Empty);
        }

        result = true;
      } else
      {
        result = false;
      }

      return result;
    }

    private bool StartListeners(bool silent)
    {
      bool result;

      lock (syncRoot)
      {
        result = true;

        foreach (Dij listener in listeners)
        {
          try
          {
            // Only listeners whose Ta() is true and TC() is false are started; a false Ta(silent)
            // or any exception ends the loop at that listener.
            if (listener.Ta() && !listener.TC())
            {
              if (!listener.Ta(silent))
              {
                result = false;
                break;
              }
            }
          } catch (System.Exception ex)
          {
            if (!silent)
            {
              Dif.s("Listeners could not be initialized.", ex);
            }
            result = false;
            break;
          }
        }

        // On failure every listener is stopped, including ones never started; the lock in
        // StopListeners is re-entered on the same thread, and its result is not used.
        if (!result)
        {
          StopListeners();
        }
      }

      return result;
    }

    private bool StopListeners()
    {
      bool result;

      lock (syncRoot)
      {
        result = true;

        foreach (Dij listener in listeners)
        {
          // Exceptions are caught per listener so the rest are still stopped, and they are logged
          // even during a silent start's rollback.
          try
          {
            listener.Tp();
          } catch (System.Exception ex)
          {
            result = false;

            Dif.s("Listeners could not be stopped.", ex);
          }
        }
      }

      return result;
    }

    private bool Start(bool silent)
    {
      bool result;

      if (StartListeners(silent))
      {
        // The flag is set before Started fires, so handlers already see IsStarted as true.
        this.isStarted = true;
        if (started != null)
        {
          started(this, System.EventArgs.Empty);
        }

        result = true;
      } else
      {
        result = false;
      }

      return result;
    }
  }
}
