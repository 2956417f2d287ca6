/*
 * A log target that prints each non-null line to standard output; Open and Close do nothing, and
 * the level and flush flag are ignored.
 */
using System;

namespace QueryRewriting {
    internal sealed class ConsoleLogTarget : LogTargetBase {
        public ConsoleLogTarget(String p, String m, StringList2 f) : base(p, m, f) {
        }

        protected internal override void Write(int i, String s, bool b)  {
            lock (LogTargetBase.e) {
                if (s != null) {
                    Console.WriteLine(s);
                }
            }
        }

        protected internal override void Close() {
        }

        protected internal override void Open() {
        }
    }


}
