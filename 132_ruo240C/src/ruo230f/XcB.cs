/*
 * Routes this logger's level-and-prefix calls into two paths. Plain text and exception reports
 * reach D, which joins prefix and message and passes them to L.g. Tagged text reaches p, which
 * passes them to L.v. Byte arrays are cut into chunks of at most 4096 bytes, written as two l
 * entries and a space per byte with a line break after every 16 bytes, and each chunk is sent as
 * one message. D and p drop a call whose level is above W, and NW also lets level 0 through its
 * own check.
 */
using System;
namespace ruo230f {
    internal class XcB : ms {
        public XcB(mK owner, string name) : base(owner, name) {
        }
        /// <summary>
        /// Returns W exactly as it is held.
        /// </summary>
        public int g() {
            int level=W;
            return level;
        }
        /// <summary>
        /// Goes through the virtual D with no format arguments, so a subclass that overrides D, as
        /// Xcq does, decides where plain text ends up.
        /// </summary>
        [Obsolete] public override void Np(int level, string prefix, string message) {
            D(level, prefix, message, (string[]) null);
        }
        [Obsolete] public override void H(int level, string prefix, string message, string tag, string detail) {
            p(level, prefix, message, null, tag, detail);
        }
        /// <summary>
        /// A null data throws NullReferenceException at data.Length before any level check runs.
        /// </summary>
        [Obsolete] public override void Np(int level, string prefix, byte[] data) {
            H(level, prefix, data, 0, data.Length);
        }
        [Obsolete] public override void H(int level, string prefix, byte[] data, string tag, string detail) {
            o(level, prefix, data, 0, data.Length, tag, detail);
        }
        /// <summary>
        /// Example: bytes 0 to 5000 give two messages, the first titled prefix with 4096 bytes (256
        /// lines of 16) and the second titled prefix + " (Continued)" with the other 904. When
        /// start &gt;= end nothing is sent. An end past data.Length throws IndexOutOfRangeException
        /// after the earlier chunks were already sent.
        /// </summary>
        [Obsolete] public override void H(int level, string prefix, byte[] data, int start, int end) {
            if(level <= W) {
                peh buffer=new peh();
                buffer.aa("\r\n");
                bool firstBlock=true;
                string title=prefix;
                int index=start;
                while(index < end) {
                    int count=1;
                    // count starts at 1 for each chunk, so the loop stops after the 4096th byte,
                    // and the breaks every 16 bytes line up within each chunk.
                    while(index < end&&!(count > 4096)) {
                        byte value=data[index];
                        // The high four bits pick the first l entry and the low four bits pick the
                        // second, so byte 0xA7 gives l[10] and then l[7].
                        buffer.aa(l[(value >> 4)&0x0F]);
                        buffer.aa(l[value&0x0F]);
                        buffer.aa(" ");
                        if(count%16 == 0) {
                            buffer.aa("\r\n");
                        }
                        index++;
                        count++;
                    }
                    // this.Np forwards to D, so each chunk is filtered and delivered like ordinary
                    // text.
                    this.Np(level, title, buffer.ToString());
                    buffer.B(0);
                    buffer.aa("\r\n");
                    // Only the first pass changes the title. A null prefix yields " (Continued)",
                    // because C# concatenation treats null as empty.
                    if(firstBlock) {
                        title=prefix+" (Continued)";
                    }
                    firstBlock=false;
                }
            }
        }
        /// <summary>
        /// Chunks exactly like the untagged H above but sends each chunk to the tagged H, so tag
        /// and detail are repeated on every chunk.
        /// </summary>
        [Obsolete] public override void o(int level, string prefix, byte[] data, int start, int end, string tag, string detail) {
            if(level <= W) {
                peh buffer=new peh();
                buffer.aa("\r\n");
                bool firstBlock=true;
                string title=prefix;
                int index=start;
                while(index < end) {
                    int count=1;
                    while(index < end&&!(count > 4096)) {
                        byte value=data[index];
                        buffer.aa(l[(value >> 4)&0x0F]);
                        buffer.aa(l[value&0x0F]);
                        buffer.aa(" ");
                        if(count%16 == 0) {
                            buffer.aa("\r\n");
                        }
                        index++;
                        count++;
                    }
                    H(level, title, buffer.ToString(), tag, detail);
                    buffer.B(0);
                    buffer.aa("\r\n");
                    if(firstBlock) {
                        title=prefix+" (Continued)";
                    }
                    firstBlock=false;
                }
            }
        }
        [Obsolete] public override void p(int level, string prefix, string message, string[] args, string tag, string detail) {
            string text;
            // Nothing is sent when level is above W or L is null, and any exception from joining
            // the text or from L.v is caught and dropped here.
            bool check=level <= W;
            if(!check) {
            } else {
                try {
                    check = L!=null;
                    if(check) {
                        // A null prefix leaves message as is. Otherwise prefix goes directly in
                        // front with no separator, so "DB: " and "ready" give "DB: ready".
                        text=prefix==null ? message : prefix+message;
                        L.v(level, text, args, tag, detail);
                    }
                } catch(Exception) {
                }
            }
        }
        [Obsolete] public override void D(int level, string prefix, string message, string[] args) {
            string text;
            // Same gate, joining and exception handling as p, but this calls L.g with no tag or
            // detail.
            bool check=level <= W;
            if(!check) {
            } else {
                try {
                    check = L!=null;
                    if(check) {
                        text=prefix==null ? message : prefix+message;
                        L.g(level, text, args);
                    }
                } catch(Exception) {
                }
            }
        }
        [Obsolete] public override void NW(int level, string prefix, Exception error) {
            string typeName;
            // Level 0 passes this check even when W is negative.
            bool check=level <= W||level==0;
            if(check) {
                // A null error logs nothing.
                if(error!=null) {
                    typeName=error.GetType().FullName;
                    // pKN.F(error), the full type name and g(error) are joined with "\r\n" and
                    // sent through Np to D, which applies its own level check again.
                    Np(level, prefix, pKN.F(error)+"\r\n"+typeName+"\r\n"+g(error));
                }
            }
        }
    }
}
