using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace Codec {
  /// <summary>
  /// A TraceListener that copies log messages (via Trace object(s)) to an in-memory buffer.
  /// As log messages are written, they are cached into the in-memory buffer.
  /// </summary>
  internal sealed class QueueTraceListener : TraceListener {

    private Queue<string >  cache ; private EncoderValue.Holder  syncObj ; 

    public  QueueTraceListener () {
      // Every method locks the object held in syncObj rather than the queue itself, so a drain and
      // a write never touch the queue at once.
      this.syncObj  = new EncoderValue.Holder();       this.cache  = new Queue<string >();       object lockObj = new object();
      this.syncObj.Item = lockObj;
      // With no options, nothing besides the message text is recorded.
      this.TraceOutputOptions = TraceOptions.None;
    }

    /// <summary>
    /// Returns a running "session" log that tracks all logging activities in the instance
    /// of the AppServer.
    /// </summary>
    /// <returns>A list of the messages taken from the in-memory buffer of the current "session".</returns>
    public static IList<string > DrainMessages () {
      // Only the first QueueTraceListener found in Trace.Listeners is emptied; any later one keeps
      // its messages.
      IList<string >  cache = new List<string >();       foreach (object listener  in  Trace.Listeners ) {
        QueueTraceListener obj = (listener  as QueueTraceListener );
        if (obj != null) {
          object lockObj = obj.syncObj.Item;
          System.Threading.Monitor.Enter(lockObj);
          try {
            // The whole queue is moved under one lock, so each message is returned once and none
            // is lost to a write made mid-drain.
            while (obj.cache.Count > 0) {
              cache.Add( obj.cache.Dequeue() );
            }
          }           finally { System.Threading.Monitor.Exit(lockObj); }
          break;
        }
      }

      // With no such listener registered, or with an empty queue, the result is an empty list,
      // never null.
      return cache ;
    }

    public override void Write(string message) {
      object obj;       System.Threading.Monitor.Enter( obj   = syncObj.Item);       try {
        cache.Enqueue(message );
      }
      finally {System.Threading.Monitor.Exit(obj);}
    }

    public override void WriteLine(string message) {
      // No line break is added, so each call stays a separate queued entry.
      Write( message       );
    }

    public override  void  TraceEvent  (TraceEventCache  eventCache , string  source ,
        TraceEventType  eventType   , int  id          ) {
    }

    public override  void  TraceEvent  (TraceEventCache  eventCache , string  source ,
        TraceEventType  eventType   , int  id          , string  format      , params object  [] args   ) {
      // A format string that does not match the arguments makes String.Format throw here, and
      // nothing is queued.
      this.Write( String.Format(format   , args));     }

    public override  void  TraceEvent  (TraceEventCache  eventCache , string  source ,
        TraceEventType  eventType   , int  id          , string  message     ) {
      Write( message   );     }

    public override  void  TraceData  (TraceEventCache  eventCache , string  source ,
        TraceEventType  eventType   , int  id          ,   object  data   ) {
      Write( Convert.ToString(data) );
    }

    public override void TraceData(TraceEventCache  eventCache , string  source ,
       TraceEventType  eventType   , int  id          ,   params  object  [] data   ) {
      // Items are joined with ", ", so values 1, 2 and 3 become "1, 2, 3".
      StringBuilder sb = new StringBuilder();       foreach (object  item  in  data ) {
        if (sb.Length > 0) {
          sb.Append( ", " );
        }
        sb.Append( item);
      }
      Write( sb.ToString() );
    }

    internal sealed class IndexHolder {
      internal int  Value ;
    }

  }
}
