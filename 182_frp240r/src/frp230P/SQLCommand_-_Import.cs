/*
 * Builds batched SQL commands and tracks the statement context they run under. TeW and Tec append
 * row tuples to one statement, and Ted joins script statements with ";". Each stops before the
 * text passes the size TeN yields, so left-over rows or statements stay queued for a later
 * command. TeH wraps a statement with its id, timeout, label and kind. It also starts a TeM
 * watcher whose thread calls the callback if the timeout passes before ss stops it.
 */
using System;
using System.Data.CData.Client;
using System.Threading;

namespace frp230P
{
  internal sealed class TeB : TSI
  {
    private readonly TTW callback; // callback iface

    protected internal TeB(string str, TTW loadCallback, TSN conn, Tpy stm)
      : base(str, conn, stm)
    {
      callback = loadCallback;
    }

    protected internal override TvR Px(Tvv kind, bool firstFlag, bool secondFlag)
    {
      // The callback given to the constructor is passed on to each Tvq reader built here.
      TvR result = new Tvq(firstFlag, secondFlag, G(), callback, m(), this);
      return result;
    }

  }


  //INSERT query
  internal sealed class TeW : TSa
  {
    protected internal TeW(int size, xdq<xdq<object>> rows, TSN conn, Tpy stm)
      : base(size, rows, conn, stm)
    {
    }

    protected internal override string CA()
    {
      string prefix = "INSERT INTO ";
      return prefix;
    }

    protected internal override string CL()
    {
      string separator = " VALUES ";
      return separator;
    }

    protected internal override TTK E(int size, xdq<xdq<object>> rows, string table, xSq<xSv> columns, TSN conn)
    {
      // base.E writes the statement head; this method only adds the tuples.
      TTK sql = base.E(size, rows, table, columns, conn);

      bool hasRows = false;
      int lastLength = 0;
      int limit = conn.V();
      int index = 0;
      TeN sizer = new TeN(limit, conn.Sb());
      // Each pass appends one row tuple and keeps it only if the text stays within the limit or it is
      // the first tuple; the row is removed from the queue only once it is kept.
      while (rows.yq() > 0)
      {
        // sizer.u can return a different limit for each tuple index.
        limit = sizer.u(sql, index++);

        xdq<object> row = rows.jW(0);
        if (hasRows)
        {
          sql.tA(", (");
        }
        else
        {
          sql.tA("(");
        }
        Tqu.G(conn, sql, row);
        sql.tA(")");
        hasRows = true;
        // A row that pushes the text past the limit is cut back to the length before it and left
        // in the queue for the next command. The very first row is always kept, even if too long.
        if (sql.Y() > limit && lastLength > 0)
        {
          sql.I(lastLength);
          break;
        }
        else
          rows.RemoveAt(0);

        // Example: limit 100 and 90 characters after two tuples. A third tuple reaching 110 is cut
        // back to 90 and stays queued.
        lastLength = sql.Y();
      }
      return sql;
    }

  }

  //DELETE WHERE IN query
  internal sealed class Tec : TST
  {
    /// <summary>
    /// Note that the base constructor receives rows before columns.
    /// </summary>
    protected internal Tec(int size, xSq<xSv> columns, xdq<xdq<object>> rows, TSN conn, Tpy stm) : base(size, rows, columns, conn, stm)
    {
    }

    protected internal override TTK E(int size, xdq<xdq<object>> rows, string table, xSq<xSv> columns, TSN conn)
    {
      TTK sql = new TTK();
      sql.tA("DELETE FROM ").tA(table).tA(" WHERE (");

      bool hasColumns = false;
      using (xSp<xSv> iterator = columns.Y())
      {
        while (iterator.MoveNext())
        {
          xSv column = iterator.Current;
          if (hasColumns)
          {
            sql.tA(",");
          }

          // Column names pass through TSI.p, are wrapped in double quotes and are separated by
          // commas.
          sql.tA('"').tA(TSI.p(column.Y())).tA('"');
          hasColumns = true;
        }
      }

      // Example: columns a and b with two rows give DELETE FROM t WHERE ("a","b") IN ((...),
      // (...)), with each tuple written by Tqu.G.
      sql.tA(") IN (");
      bool hasRows = false;
      int lastLength = 0;
      int limit = conn.V();
      int index = 0;
      TeN sizer = new TeN(limit, conn.Sb());
      while (rows.yq() > 0)
      {
        limit = sizer.u(sql, index++);

        xdq<object> row = rows.jW(0);
        if (hasRows)
        {
          sql.tA(", (");
        }
        else
        {
          sql.tA("(");
        }
        Tqu.G(conn, sql, row);
        sql.tA(")");
        hasRows = true;
        // As in TeW, the first tuple is kept even past the limit; the closing ")" is added after
        // the loop.
        if (sql.Y() > limit && lastLength > 0)
        {
          sql.I(lastLength);
          break;
        }
        else
          rows.RemoveAt(0);

        lastLength = sql.Y();
      }

      TTK result = sql.tA(")");
      return result;
    }

    public override int Ai(int index)
    {
      // Only index 0 reports a count, taken from Hg().
      int count = index == 0 ? Hg() : 0;
      return count;
    }
  }
  
  internal sealed class Ted : TSI
  {
    private int size = 0;

    protected internal Ted(TqB file, TSN conn, Tpy stm)
      : base(BuildScript(file, conn), conn, stm)
    {
    }

    /// <summary>
    /// file.T() reads the next statement, and file.I() consumes it only once it is kept. A
    /// statement that overflows is cut off together with its ";" separator. The first statement is
    /// kept whatever its length.
    /// </summary>
    private static string BuildScript(TqB file, TSN conn)
    {
      TTK script = new TTK();
      bool hasStatements = false;

      int lastLength = 0;
      int limit = conn.V();
      int index = 0;
      TeN sizer = new TeN(limit, conn.Sb());
      while (file.a() > 0)
      {
        limit = sizer.u(script, index++);

        string statement = file.T();
        if (hasStatements)
        {
          script.tA(";");
        }
        script.tA(statement);
        if (script.Y() > limit && hasStatements)
        {
          script.I(lastLength);
          break;
        }
        else
          file.I();

        lastLength = script.Y();
        hasStatements = true;
      }

      string text = script.ToString();
      return text;
    }
    
    protected internal override TvR Px(Tvv kind, bool firstFlag, bool secondFlag)
    {
      // base.m() is called explicitly because m() below returns the size field instead.
      TvR result = new Tvc(Tvv.Hs, firstFlag, secondFlag, G(), base.m(), this, "");
      return result;
    }

    public void G(int sz)
    {
      size = sz;
    }
    public int m()
    {
      int value = size;
      return value;
    }

    
  }

  internal sealed class TeM
  {
    private TimeoutWatcher watcher;

    internal TeM()
    {
    }
    
    /// <summary>
    /// Each call starts a new thread, and watcher keeps only the latest one.
    /// </summary>
    internal void w(Hg stm, Bu callback)
    {
      watcher = new TimeoutWatcher(stm.Pt(), stm, callback);
      Thread th = new Thread(new ThreadStart(watcher.Y));
      th.Start();
    }
    
    /// <summary>
    /// Stops the watcher and reports whether it had already fired.
    /// </summary>
    internal bool Q()
    {
      bool fired = false;
      if (watcher != null)
      {
        fired = watcher.I();
      }
      watcher = null;
      return fired;
    }

    private sealed class TimeoutWatcher
    {
      private readonly int timeoutSeconds;
      private readonly Bu callback;
      private bool stopped;
      private bool expired;
      private readonly Hg statement;

      internal TimeoutWatcher(int seconds, Hg stm, Bu cb)
      {
        timeoutSeconds = seconds;
        callback = cb;
        stopped = false;
        expired = false;
        statement = stm;
      }

      public bool I()
      {
        stopped = true;
        bool result = expired;
        return result;
      }

      public void Y()
      {
        try
        {
          // Polls every 200 ms, so a 3-second timeout means 15 sleeps, and a stop is noticed
          // within one sleep. An exception from the sleep ends the thread without firing.
          int remaining = timeoutSeconds * 1000;
          while (remaining > 0 && !stopped)
          {
            try
            {
              Thread.Sleep(200);
              remaining -= 200;
            }
            catch (Exception )
            {
              return;
            }
          }
          // expired is set before the callback, so Q reports a fire even if fx throws. Every
          // exception ends the thread quietly.
          if (!stopped)
          {
            expired = true;
            callback.fx(statement);

            if (Tvg.b)
            {
              Console.Out.WriteLine("Timeout expired; cancelled query: " + statement.PL().m().T());
            }
          }
          else if (Tvg.b)
          {
            Console.Out.WriteLine("Timer deactivated for query: " + statement.PL().m().T());
          }
        }
        catch (Exception )
        {
        }
      }
    }
  }

  internal class TeH: Tpy
  {
    internal Hg i = null;
    private TeM timer;
    /// <summary>
    /// Ids come from a static counter. O is built during type setup and takes "qc0".
    /// </summary>
    private string generatedId = string.Format("qc{0}", nextId++);
    private string label;
    private readonly Tpx kind;

    internal TeH(Hg statement, Tpx kind)
    {
      this.i = statement;
      this.kind = kind;
    }

    public string sL()
    {
      string id = i == null ? generatedId : i.Pq();
      return id;
    }

    public int sv()
    {
      int timeout = i == null ? 0 : i.Pt();
      return timeout;
    }

    public bool Lb(Bu callback)
    {
      bool started;
      // A timer starts only with a callback, a statement and a positive Pt() timeout.
      if (callback != null && i != null && i.Pt() > 0)
      {
        timer = new TeM();
        timer.w(i, callback);
        started = true;
      }
      else
      {
        started = false;
      }
      return started;
    }

    public bool ss()
    {
      bool fired = false;
      if (timer != null)
      {
        // true only if the watcher fired before it was stopped.
        fired = timer.Q();
        timer = null;
      }
      return fired;
    }

    public xgf sA()
    {

      xgf query = i == null ? null : i.PL().m();
      return query;
    }

    public Tpy LW(Tpx kind)
    {
      // Copies keep the statement and label; sC resets kind to 0.
      TeH copy = new TeH(i, kind);
      copy.Lq(label);
      return copy;
    }

    public Tpy sC()
    {
      TeH copy = new TeH(i, 0);
      copy.Lq(label);
      return copy;
    }

    public void Lq(string value)
    {
      label = value;
    }

    public string si()
    {
      string value = label;
      return value;
    }

    public bool sE()
    {
      // With no statement the result is true.
      bool result = i == null || i.PA();
      return result;
    }

    public bool sZ()
    {
      try
      {
        // With i null this call throws, and the catch returns false. Otherwise the
        // OptimizedBatchDelete setting defaults to false.
        Ha settings = i.Pb();
        bool enabled = i != null && NW.uH(settings.HR("OptimizedBatchDelete"), false);
        return enabled;
      }
      catch (Exception) 
      {
      }
      return false;
    }

    public Tpx vO()
    {
      Tpx value = kind;
      return value;
    }

    private static int nextId;
    internal static TeH O = new TeH(null, 0);
  }
}
