/*
 * Per-name registry of ETP objects. Each holds a string map that AP fills and Ph reads, with Ph
 * returning null for an unknown part. Fm always returns true, and AF and PZ do nothing.
 */
namespace jwo230I
{
  sealed internal class ETP : EET
  {
    public static ETP O(string name)
    {
      object thisLock = syncRoot;
      ETP defaultLog;
      // The name is checked once without the lock and again under it, so concurrent first calls
      // for one name create one instance.
      if (instances.ContainsKey(name))
      {
        return instances.t(name);
      }
      else
      {
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(thisLock, ref lockTaken);
          if (instances.ContainsKey(name))
          {
            return instances.t(name);
          }
          defaultLog = new ETP();
          instances.xK(name, defaultLog);
          return defaultLog;
        }
        finally
        {
          if (lockTaken)
          {
            System.Threading.Monitor.Exit(thisLock);
          }
        }
      }
    }
    public bool Fm(string part)
    {
      return true;
    }
    public string Ph(string part)
    {
      if (this.values.ContainsKey(part))
      {
        return this.values.t(part);
      }
      else
      {
        return null;
      }
    }
    public void AF(string part, int value)
    {
    }
    public void AP(string part, string value)
    {
      this.values.xK(part, value);
    }
    public void PZ(string part)
    {
    }
    private fgH<string, string> values = new fgH<string, string>();
    public ETP()
    {
    }
    private static object syncRoot = new object();
    private static fgH<string, ETP> instances = new fgH<string, ETP>();
  }
}
