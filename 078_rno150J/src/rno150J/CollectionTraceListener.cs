/*
 * Collects trace output in memory so a caller can later take it as a list of strings. Every Trace
 * and Write override ends in Write, which enqueues under thisLock, and WriteLine adds no line
 * break. GetMessages finds the first instance of this listener in Trace.Listeners and empties its
 * queue under the same lock, so each message is returned once and in arrival order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;

namespace rno150J {
    /// <summary>
    /// TraceListener that collects messages in memory and returns them to you as a list.
    /// </summary>
    internal sealed class CollectionTraceListener : TraceListener {
        /// <summary>
        /// Holds messages in arrival order. Dequeue in GetMessages removes them, so the queue keeps
        /// only what has not been read yet.
        /// </summary>
        private Queue<string> messages = new Queue<string>();

        private object thisLock = new object();

        public CollectionTraceListener() {
            TraceOutputOptions = TraceOptions.None;
        }

        public static IList<string> GetMessages() {
            IList<string> result = new List<string>();
            // With no CollectionTraceListener registered the loop finds nothing and an empty list
            // is returned.
            foreach (TraceListener listener in Trace.Listeners) {
                CollectionTraceListener c = listener as CollectionTraceListener;
                if (c != null) {
                    lock (c.thisLock) {
                        while (c.messages.Count > 0) {
                            result.Add(c.messages.Dequeue());
                        }
                    }
                    // Only the first matching listener is drained; any later instance keeps its
                    // messages.
                    break;
                }
            }
            return result;
        }
        
        public override void TraceData(TraceEventCache a, string d,
                                              TraceEventType e, int f, object g) {
            Write(Convert.ToString(g));
        }

        public override void TraceData(TraceEventCache a, string d,
                                              TraceEventType e, int f, params object[] g) {
            StringBuilder sb = new StringBuilder();
            // Each item is appended in its string form.
            // A null array g throws.
            foreach (object s in g) {
                if (sb.Length > 0) {
                    sb.Append(", ");
                }
                sb.Append(s);
            }
            Write(sb.ToString());
        }

        /// <summary>
        /// This overload records nothing, so events that carry no message leave no entry.
        /// </summary>
        public override void TraceEvent(TraceEventCache a, string d,
                                               TraceEventType e, int f) {
        }

        public override void TraceEvent(TraceEventCache a, string d,
                            TraceEventType e, int f, string g, params object[] h) {
            // string.Format throws a FormatException when g refers to a placeholder index beyond
            // the length of h.
            Write(string.Format(g, h));
        }

        public override void TraceEvent(TraceEventCache a, string d,
                                               TraceEventType e, int f, string g) {
            Write(g);
        }
        
        public override void Write(string a) {
            lock (thisLock) {
                this.messages.Enqueue(a);
            }
        }

        public override void WriteLine(string a) {
            this.Write(a);
        }
    }
}
