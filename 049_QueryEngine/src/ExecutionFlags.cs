/*
 * Holds a bit set of execution modes: Single 1, Multi 2, Ordered 4. ResolveFlags works out the
 * effective flags for one request from the connection options and the session's command kind, then
 * resets the instance to its constructed value. Shared instances are preset to None, Single and
 * Multi.
 */
using System;

namespace QueryEngine
{

  internal sealed class ExecutionFlags
  {
    public static int         None = 0x0;
    public static int         Single = 0x1;
            private int         initialValue;
    public static ExecutionFlags         SingleMode  = new ExecutionFlags(ExecutionFlags.Single);
    
    public ExecutionFlags(int d)                       { this.currentValue = this.initialValue = d;                              }

    protected internal ExecutionFlags() : this(None)      {                                                       }
    
    public static int         Multi = 0x2;
    
    public static int         Ordered = 0x4;
    
    /// <summary>
    /// Any exception from parsing is turned into the given default.
    /// </summary>
    protected internal static int ParseIntOrDefault(string s, int n)  { try { return StringUtil.Qj(s, n); }                  catch (Exception)   { return n; }   }
       
    public static ExecutionFlags         NoneMode   = new ExecutionFlags(ExecutionFlags.None);
    
    private             int currentValue;
       
    public int ResolveFlags(AdapterOptions options, SessionContext sourceTable)
    {                          
      CommandKind kind = sourceTable.GetSession().a();

      int flags = this.currentValue;
      
      // Single is kept only when MaxThreads parses above 1 (default 5), both HTTP test-file
      // settings pass StringUtil.yv, and the command is a Select or a Query; e.g. MaxThreads of 1
      // clears the Single bit.
      if (this.currentValue == ExecutionFlags.Single)
      {
        if (!(ExecutionFlags.ParseIntOrDefault(options.Hb("MaxThreads"), 5) > 1 && StringUtil.yv(options.Hb("HTTPTestFile"))
            && StringUtil.yv(options.Hb("GenerateHTTPTestFile")) && (kind == CommandKind.Select || kind == CommandKind.Query)))
            flags &= ~ ExecutionFlags.Single;    // Serial model
      }

      // Ordered is added when the options are a DataConnection with the PageToken setting and the
      // session's Z() is non-null with C() of 0 or less.
      if (options is DataConnection && ((DataConnection) options).xw(SettingKey.PageToken))
      {
        ColumnSource limit = sourceTable.GetSession().Z();

        if (limit != null && limit.C() <= 0)
          flags |= ExecutionFlags.Ordered;               
      }
      
      // Only this line and the constructor assign currentValue, so every call starts from the
      // constructed value.
      this.currentValue = this.initialValue;

      return flags;
    }
    
    public static ExecutionFlags MultiMode    = new ExecutionFlags(ExecutionFlags.Multi);    
  }
}
