/*
 * Writes log lines to a Vw writer rather than through L, using a threshold set at construction. NY
 * decides whether a call goes ahead: level -1 always passes the level test, any other level must
 * not exceed W, and a writer must be present. Both D overloads end in writer.F. Nc clears the
 * writer, so later calls write nothing.
 */
using System;
using System.Text;
namespace ruo230f {
    internal sealed class Xcq : XcB {
        private Vw writer;
        /// <summary>
        /// Passes a null owner to the base and sets W directly from level.
        /// </summary>
        internal Xcq(Vw output, int level, string name) : base(null, name) {
            writer=output;
            W=level;
        }
        public override bool NY(int level, BB context) {
            bool result;
            // Example with W = 2: levels -1, 0 and 2 pass, and level 3 does not.
            bool check=level==-1||!(level > W);
            if(!check) {
                result=false;
            } else {
                check=!(writer==null);
                if(!check) {
                    result=false;
                } else {
                    result=true;
                }
            }
            return result;
        }
        public override void D(int level, BB context, string message, params  object[] args) {
            bool check, hasArgs;
            System.Text.StringBuilder text;
            bool hasWriter;
            check=NY(level, context);
            if(!check) {
                return;
            }
            hasWriter = writer!=null;
            if(hasWriter) {
                try {
                    check=!(context==null);
                    hasArgs=args!=null&&args.Length > 0;
                    text=new System.Text.StringBuilder();
                    check=!check;
                    if(!check) {
                        // When a context is given, its text goes into the builder before the
                        // message, so both end up on the same written line.
                        context.GK(text);
                    }
                    check=!hasArgs;
                    if(!check) {
                        // The message is formatted only when args has at least one element;
                        // otherwise it is written as given.
                        message=qr.Ov(message, true, args);
                    }
                    text.Append(message);
                    writer.F(text.ToString());
                } catch(Exception) {
                }
            }
        }
        public override void Nc() {
            writer=null;
            base.Nc();
        }
        /// <summary>
        /// This overload receives XcB's older calls, including the hex-dump chunks. It has no
        /// try/catch, so an exception from qr.Iz or writer.F reaches the caller.
        /// </summary>
        [Obsolete] public override void D(int level, string prefix, string message, string[] args) {
            string joined, text;
            bool check=level==-1||!(level > W);
            if(!check) {
                return;
            }
            joined=prefix==null ? message : prefix+message;
            text=joined;
            check=args!=null&&args.Length > 0;
            if(check) {
                text=qr.Iz(joined, args);
            }
            check = writer != null;
            if(check) {
                writer.F(text);
            }
        }
    }
}
