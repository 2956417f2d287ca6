/*
 * Serves the profile operation by caching one attribute set per user, plus a _global set used when
 * no user is known, in a static table shared by all instances. WJ answers get from that cache,
 * otherwise raises the profile event to fill the output, stores the result and then overlays
 * values read through LqS. i reads a single profile attribute from the same cache. All cache
 * access goes through one ReaderWriterLock with a 1000 ms timeout.
 */
using System;
using System.Collections;
using System.Threading;

namespace melneLix
{
  internal class Lqv : Hy
  {
    private static Hashtable profiles = new Hashtable();
    private static ReaderWriterLock profileLock = new ReaderWriterLock();

    private string GetUser()
    {
      string str = (string) null;
      return str;
    }

    public string mb()
    {
      return "<rsb:info desc='Manages MelmeTro profile settings.'>" + LqC.F + LqC.J + LqC.K + LqC.g + "</rsb:info>";
    }

    /// <summary>
    /// Prefixes the name with profile:, so i("theme") reads profile:theme. Returns null when no
    /// profile is cached for the user, or for _global when the user is empty.
    /// </summary>
    public string i(string name)
    {
      string key = this.GetUser();
      Lqv.profileLock.AcquireReaderLock(1000);
      try
      {
        if (key != null && key.Length > 0 && Lqv.profiles.Contains((object) key))
          return ((Lug) Lqv.profiles[(object) key]).GetAttr("profile:" + name);
        if ((key == null || key.Length == 0) && Lqv.profiles.Contains((object) "_global"))
          return ((Lug) Lqv.profiles[(object) "_global"]).GetAttr("profile:" + name);
      }
      finally
      {
        Lqv.profileLock.ReleaseReaderLock();
      }
      return (string) null;
    }

    public void WJ(LTv operation)
    {
      Luv context = ((LTw) operation).K();
      LqS lqS = new LqS(context.a.m);
      Hashtable hashtable = lqS.w();
      Lug output = operation.Oe();
      // Snapshot of the output before any changes. Event attributes ending in _global are copied
      // into it, and it later overwrites the cached _global profile.
      Lug globalCopy = operation.Om();
      globalCopy.CopyFrom(output);
      string user = this.GetUser();
      string action = operation.Ol("action");
      bool found = false;
      Lqv.profileLock.AcquireReaderLock(1000);
      try
      {
        // Only get can be answered from the cache, matched without regard to case, and update,
        // delete or any other action always runs the event.
        if (action.ToLower().Equals("get") && user != null && (user.Length > 0 && Lqv.profiles.Contains((object) user)))
        {
          Lug cached = (Lug) Lqv.profiles[(object) user];
          output.CopyFrom(cached);
          found = true;
        }
        else if (action.ToLower().Equals("get") && (user == null || user.Length == 0) && Lqv.profiles.Contains((object) "_global"))
        {
          Lug cached = (Lug) Lqv.profiles[(object) "_global"];
          output.CopyFrom(cached);
          found = true;
        }
      }
      finally
      {
        Lqv.profileLock.ReleaseReaderLock();
      }
      // The reader lock is released before the writer lock is taken, because ReaderWriterLock
      // cannot grant a writer lock to a thread holding a reader lock. As a result, two callers can
      // both miss the cache and both run the event.
      if (!found)
      {
        Lqv.profileLock.AcquireWriterLock(1000);
        try
        {
          Lqy events = new Lqy(context.a.m, context.a.c);
          if (events.v("profile"))
          {
            Lug eventInput = events.w();
            eventInput.CopyFrom(operation.OJ());
            eventInput.SetAttr("user", user);
            eventInput.SetAttr("action", action);
            events.E("profile", eventInput);
            Lug[] lugArray = events.d();
            // A null result list throws, while an empty list leaves output unchanged.
            if (lugArray == null)
              throw new LTg("rsbProfile", "An unexpected exception happened in profile event.");
            if (lugArray != null && lugArray.Length > 0)
            {
              Lug result = lugArray[0];
              foreach (string attr in result.ListAttrs())
              {
                if (attr.StartsWith("profile:"))
                {
                  output.SetAttr(attr, result.GetAttr(attr));
                  if (attr.EndsWith("_global"))
                    globalCopy.SetAttr(attr, result.GetAttr(attr));
                }
              }
            }
          }
          // A separate copy is cached so that later changes to output do not alter the stored
          // profile.
          Lug profile = operation.Om();
          profile.CopyFrom(output);
          if (user == null || user.Length == 0)
            Lqv.profiles[(object) "_global"] = (object) profile;
          else if (user != null && user.Length > 0)
          {
            Lqv.profiles[(object) user] = (object) profile;
            Lug globalProfile = (Lug) Lqv.profiles[(object) "_global"];
            globalProfile.CopyFrom(globalCopy);
          }
        }
        finally
        {
          Lqv.profileLock.ReleaseWriterLock();
        }
      }
      // File values are applied after caching, so they override event values in this response but
      // are never stored in the cache.
      IEnumerator enumerator = (IEnumerator) hashtable.Keys.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          string key = (string) enumerator.Current;
          output.SetAttr("profile:" + key, (string) hashtable[(object) key]);
        }
      }
      finally
      {
        if (enumerator is IDisposable)
          ((IDisposable) enumerator).Dispose();
      }
      operation.On();
    }

    public Lqv()
    {
    }
  }
}
