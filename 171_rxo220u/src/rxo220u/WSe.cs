/*
 * Defines a base for handlers built on a settings object: the constructor passes two setting
 * strings to it, and tF passes the handler itself to the settings' T before storing the path. The
 * default WM splits incoming byte chunks into lines for a logger. It holds back the unfinished
 * tail in D so it can join the next chunk. WSR instead collects the raw chunks in a buffer that h
 * returns. Its PL passes null to T.
 */
using System;
namespace rxo220u
{
    internal abstract class WSe : WYc
    {
        protected internal SeO s;
        protected internal string p;
        protected internal WcB u;
        protected internal byte[] D;
        public abstract void PL();
        public abstract bool Ps();
        protected internal WSe(SeO settings) { s = settings; s.R("WriteToProgressEvent=true"); s.R("WriteToFile=false"); }
        public virtual void tF(String path) { s.T(this);  this.p = path; }
        public void f(WcB logger) { this.u = logger; }
        public void oI(int index, String[] values) { }
        /// <summary>
        /// Leftover bytes from the last call go ahead of the new chunk, so 3 held bytes plus a
        /// 5-byte chunk give an 8-byte buffer. Reading stops at the first null or empty line, and
        /// whatever the reader returns from A becomes the next leftover. With no logger set, the
        /// chunk is dropped and D is left as it was.
        /// </summary>
        public virtual void WM(byte[] data, string message, long position, int total) { byte[] buffer; WSn reader; string line; if ((data != null) && this.u != null) { buffer = null; if (D != null) { buffer = new byte[data.Length + D.Length]; cuW.n(D, 0, buffer, 0, D.Length); cuW.n(data, 0, buffer, D.Length, data.Length); D = null; } else { buffer = data; } reader = new WSn(buffer); while (reader.i()) { line = reader.b(); if (line != null && (line.Length > 0)) { this.u.te(line); } else { break; } }  D = reader.A(); } }
        public void oD(String[] names, bool[] flags) { }
        public void sy(String name, int index, int count, String text, bool[] flags) { }
        public void oW(int index, bool[] flags) { }
        public void tL(int index) { }
    }


    internal sealed class WSR : WSe
    {
        private Bk buffer = new Bk();
        public WSR(SeO settings) : base(settings) { }
        public byte[] h() { byte[] result = buffer.w(); return result; }
        /// <summary>
        /// Skips the base line splitting and appends each non-null chunk whole, wrapping any
        /// failure in WWf.
        /// </summary>
        public override void WM(byte[] data, String message, long position, int total) { if (data != null) { try { buffer.n(data); } catch (Exception e) { throw new WWf(e); } } }
        /// <summary>
        /// Passes the stored path to the settings' cX and always returns false.
        /// </summary>
        public override bool Ps() { s.cX(this.p); bool result = false;  return result; }
        public override void tF(String path) { base.tF(path); }
        public override void PL() { s.T(null); }
    }
}
