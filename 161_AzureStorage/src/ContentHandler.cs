/*
 * Takes body content delivered as chunk, block or final pieces and stores it along with a state
 * code. It then routes the stored content by the string from Ro(): when it contains "xml" the
 * content goes to bodyWriter, when it contains "json" it goes to cacheWriter, and otherwise it
 * goes out as raw bytes. When the owner is a Listener, the Notify and Write methods forward to it;
 * otherwise they do nothing. errorPath is cleared by Initialize, and when it is non-empty, a match
 * after parsing raises HandlerException.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Azure.Storage {
    internal class ContentHandler : HandlerBase, IContentSink, IResponseListener {
        protected internal BodyWriter bodyWriter;
        /// <summary>
        /// FinishXml sets this to true and ParseJson sets it to false, so it reflects which parser
        /// ran last.
        /// </summary>
        protected internal bool xmlMode = true;
        private CacheWriter cacheWriter;
        /// <summary>
        /// This is set only when the owner is a Listener; while it is null, every forwarding method
        /// below is a no-op.
        /// </summary>
        private Listener listener;
        /// <summary>
        /// While this is empty, neither parser runs its error check.
        /// </summary>
        private string errorPath;

        public ContentHandler(Object owner, Object state) : base(owner, state) {
            // An owner of any other type leaves listener null.
            if (owner is Listener)
                listener = (Listener)owner;

            // Both writers must exist before Initialize runs, because it resets each of them.
            bodyWriter = new BodyWriter(this, acr);
            cacheWriter = new CacheWriter(this, acr);

            // Construction completes even when Initialize throws HandlerException.
            try { Initialize(); } catch (HandlerException x) { }
        }

        public override void DisposeResources(bool disposing) {
            if (bodyWriter != null)
                bodyWriter.Dispose();

            if (cacheWriter != null)
                cacheWriter.Dispose();

            base.DisposeResources(disposing);
        }

        /// <summary>
        /// For each of the four names, a true context.x() returns the current value; otherwise a
        /// value taken from context is applied and "" is returned. Any other name falls through to
        /// the base class.
        /// </summary>
        protected internal override String GetSourceContent(RequestContext context) {
            if (context.b("From")) {
                if (context.x())
                    return this.Rk() ?? "";
                this.bE(context.q());
                return "";
            }
            if (context.b("CacheContent")) {
                // Appending "" converts the result to a string.
                if (context.x())
                    return bodyWriter.A() + "";
                bodyWriter.N(context.G());
                return "";
            }
            if (context.b("ParseJSON")) {
                // ParseJSON only acts when x() is false and returns "" in both cases.
                if (!context.x())
                    ParseJson();
                return "";
            }
            if (context.b("AttachedFile")) {
                if (context.x())
                    return this.L();
                this.Y(context.W());
                return "";
            }

            return base.GetSourceContent(context);
        }

        /// <summary>
        /// This resets the handler to a starting state: it clears errorPath, sets the content
        /// string to "text/xml", sets the state to 4 and clears both writers.
        /// </summary>
        public virtual void Initialize() {
            this.oo(-1);
            errorPath = "";
            bv(StatusCodes.ack);
            this.bs(4);
            bM("text/xml");
            bodyWriter.d();
            cacheWriter.H();
        }

        /// <summary>
        /// Chunk, block and final writes differ only in the state code passed: 1, 2 or 5.
        /// </summary>
        public override void WriteChunk(String data) {
            ProcessContent(data, 1);
        }

        public override void WriteBlock(String data) {
            ProcessContent(data, 2);
        }

        public override void WriteFinal(string data) {
            ProcessContent(data, 5);
        }

        /// <summary>
        /// The content is stored first, then the state is set, then the content is routed. The
        /// routing step runs even if bs throws. If both steps throw, the exception from bs is the
        /// one that escapes, because the routing exception is rethrown only while ex is null.
        /// </summary>
        private void ProcessContent(string data, int state) {
            HandlerException ex = null;

            bH(data);

            try {
                this.bs(state);
            } catch (HandlerException e) {
                ex = e;
            }
            try {
                // "xml" is checked before "json", so a string that contains both, such as
                // "xml/json", goes to FinishXml.
                if (this.Ro().IndexOf("xml") >= 0)
                    FinishXml();
                else if (this.Ro().IndexOf("json") >= 0)
                    ParseJson();
                else
                    this.WriteBytes(this.RZ());
            } catch (HandlerException e) {
                if (ex == null)
                    throw e;
            }

            if (ex != null)
                throw ex;
        }

        /// <summary>
        /// This re-parses all stored content from scratch into a freshly reset bodyWriter. It
        /// throws only when errorPath is set and Wt reports a match.
        /// </summary>
        protected internal void FinishXml() {
            xmlMode = true;
            bodyWriter.d();
            bodyWriter.Y(ContentEncoder.Xp(this.RZ()));

            if (errorPath.Length > 0)
                if (bodyWriter.Wt(errorPath)) {
                    bodyWriter.Wp(errorPath);
                    throw new HandlerException(0, bodyWriter.yG());
                }
        }

        /// <summary>
        /// This mirrors FinishXml but uses cacheWriter and clears xmlMode.
        /// </summary>
        void ParseJson() {
            xmlMode = false;
            cacheWriter.H();
            cacheWriter.U(ContentEncoder.Xp(this.RZ()));

            if (errorPath.Length > 0)
                if (cacheWriter.k(errorPath)) {
                    cacheWriter.N(errorPath);
                    throw new HandlerException(0, cacheWriter.HH());
                }
        }

        public override void NotifyCode(int code, string text) {
            if (listener != null)
                listener.b(code, text);
        }

        /// <summary>
        /// The extra argument is not forwarded.
        /// </summary>
        public override void NotifyDetailed(string name, int code, string text, string extra) {
            if (listener != null)
                listener.m(name, code, text);
        }

        public override void NotifyFlags(string name, bool[] flags) {
            if (listener != null)
                listener.w(name, flags);
        }

        public override void NotifyIndexed(int index, string text) {
            if (listener != null)
                listener.v(index, text);
        }

        /// <summary>
        /// This also stays silent while acp is non-null, as NotifyFull does.
        /// </summary>
        public override void NotifyPair(string name, string value) {
            if (listener != null && acp == null)
                listener.S(name, value);
        }

        public override void NotifyFull(string first, string second, string third, string fourth, string fifth, bool flag) {
            if (listener != null && acp == null)
                listener.b(first, second, third, fourth, fifth, flag);
        }

        public override void NotifyNumber(int number, string text) {
            if (listener != null)
                listener.L(number, text);
        }

        public override void NotifyTriple(string name, int code, string text) {
            if (listener != null)
                listener.k(name, code, text);
        }

        public virtual void WriteBytes(byte[] data) {
            if (listener != null)
                listener.m(data);
        }

        public virtual void SetFormat(string format) {
            if (listener != null)
                listener.l(format);
        }

        public virtual void WriteRecord(string prefix, string text, string suffix, bool flag) {
            if (listener != null)
                listener.W(prefix, text, suffix, flag);
        }

        /// <summary>
        /// Sends the text with an empty prefix and suffix and a false flag.
        /// </summary>
        public virtual void WriteRecordPlain(string text) {
            if (listener != null)
                listener.W("", text, "", false);
        }

        public virtual void NotifyItem(string text) {
            if (listener != null)
                listener.I(text);
        }

        public virtual void NotifyList(string name, string[] values) {
            if (listener != null)
                listener.X(name, values);
        }

        public virtual void NotifyText(string text) {
            if (listener != null)
                listener.E(text);
        }

        public virtual void NotifyEnd(string text) {
            if (listener != null)
                listener.S(text);
        }

        public virtual void NotifyNote(string text) {
            if (listener != null)
                listener.n(text);
        }

        public virtual void NotifyField(string name, string value) {
            if (listener != null)
                listener.D(name, value);
        }

        public virtual void NotifyRecord(string prefix, string text, string suffix, bool flag) {
            if (listener != null)
                listener.i(prefix, text, suffix, flag);
        }

        /// <summary>
        /// This is the plain form of NotifyRecord and uses the same defaults as WriteRecordPlain.
        /// </summary>
        public virtual void NotifyRecordPlain(string text) {
            if (listener != null)
                listener.i("", text, "", false);
        }

        public virtual void NotifyEntry(string name, string value) {
            if (listener != null)
                listener.m(name, value);
        }
    }
}
