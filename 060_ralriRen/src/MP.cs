/*
 * Drives one processing pass. Text is pulled from the first available source and fed in chunks to
 * d, with any leading byte order mark removed, and the end of input triggers mF, which closes file
 * output and notifies the listener. Callback overrides turn events into numbered messages that by
 * default end in g(string), where the text from c() is written to the stream j, an MZ target, an
 * output file or outputText. Input can also be echoed to a file or collected in inputText as it is
 * read. mG, called from the constructor, restores the default settings.
 */
using System;
using System.IO;
using System.Text;

namespace ralriRen {
internal class MP : MA
    {
        private int index;
        /// <summary>
        /// When false, g(string) writes nothing but still notifies the listener.
        /// </summary>
        private bool writeEnabled;
        /// <summary>
        /// Also keeps a copy in outputText when writing to j or to a file.
        /// </summary>
        private bool keepOutput;
        private bool echoInput;
        /// <summary>
        /// Allows replacing an existing output file; it is checked only before the first write.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// Characters passed to d so far; 0 means the next chunk is the first and may start with a
        /// byte order mark.
        /// </summary>
        private long charCount;
        private MS listener;
        private Hu inputFile = new Hu();
        private Hu inputPath = new Hu();
        private Hu outputFile = new Hu();
        private Hu inputText = new Hu();
        private Hu outputText = new Hu();
        /// <summary>
        /// Input stream that P tries first, used when its Wp result is above 0.
        /// </summary>
        protected internal VA arv = null;
        /// <summary>
        /// Output stream that takes priority over every other output target in g(string).
        /// </summary>
        protected internal VA j = null;
        private VA outputWriter = null;
        private VA echoWriter = null;

        /// <summary>
        /// A JS raised while resetting does not stop construction.
        /// </summary>
        public MP(object n, object i) : base(n, i) {

            try {
                this.mG();
            } catch (JS) {
            }
        }

        /// <summary>
        /// Reads stream in 4096-char chunks with the encoding Encoding.GetEncoding returns for
        /// ((VE)this).v(), echoing each chunk through x before feeding it to g. A final empty call
        /// with finalize true closes the echo file and ends processing through mF. Read failures
        /// become a JS with code 305.
        /// </summary>
        private void q(VA stream) {

            int num;
            try {

                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding(((VE)this).v()));
                char[] array = new char[4096];
                while ((num = streamReader.Read(array, 0, array.Length)) > 0) {
                    this.x(new string(array, 0, num), false);
                    this.g(array, num, false);
                }
                this.x("", true);
                this.g(array, 0, true);
            } catch (IOException ex) {
                throw new JS(ex, 305, JS.v(ex));
            }
        }

        public string q() {

            return this.inputText.d();
        }

        public bool g() {

            return this.overwrite;
        }

        public void J(string arg) {

            this.inputPath.M(arg);
        }

        public void T(string arg) {

            this.inputText.M(arg);
        }

        public void s(string arg) {

            this.outputText.M(arg);
        }

        public void c(int arg) {

            this.index = arg;
        }

        public void n(bool arg) {

            this.keepOutput = arg;
        }

        public void d(bool arg) {

            this.echoInput = arg;
        }

        public void x(bool arg) {

            this.overwrite = arg;
        }

        public void A(MS x) {

            this.listener = x;
        }

        /// <summary>
        /// Echoes str and feeds its characters to processing in one step.
        /// </summary>
        public void v(string str, bool finalize) {

            this.x(str, finalize);
            this.q(str, base.s(str), finalize);
        }

        /// <summary>
        /// Chooses one input source in priority order: arv when Wp gives a value above 0, then the
        /// MZ source, then inputFile, then inputPath, and finally inputText, sent as a single final
        /// chunk. With none of them set, nothing is processed.
        /// </summary>
        public void P() {

            if (this.arv != null) {
                // A failing Wp is treated like no data, leaving num at -1.
                int num = -1;
                try {
                    num = this.arv.Wp();
                } catch (IOException) {
                }
                if (num > 0) {
                    this.q(this.arv);
                    return;
                }
            }

            MZ mz = base.n();
            if (mz != null && mz.mS() && !mz.Nl()) {
                this.n();
            }
            else if (this.inputFile.n() > 0) {
                this.L(this.inputFile.d());
            }
            else if (this.inputPath.n() > 0) {
                this.L(this.inputPath.d());
            }
            else if (this.inputText.n() > 0) {
                this.q(this.inputText.d(), this.inputText.n(), true);
            }
        }

        /// <summary>
        /// Resets to defaults: output allowed, no copy kept, no listener, no MZ, index -1, and the
        /// character count zeroed for byte order mark detection.
        /// </summary>
        override public void mG() {

            base.mG();
            this.v(true);
            this.w(true);
            this.index = -1;
            this.writeEnabled = true;
            this.keepOutput = false;
            this.charCount = 0L;
            this.listener = null;
            base.c = null;
        }

        private void q(string strval, int len, bool finalize) {
            this.g(strval.ToCharArray(), len, finalize);
        }

        /// <summary>
        /// Reads filename in 10000-char chunks through the reader Jr.i returns, and a zero-length
        /// call with finalize true ends processing after the loop. An IOException becomes JS 303,
        /// and the reader is closed in finally with close failures ignored.
        /// </summary>
        private void L(string filename) {

            TextReader textReader = null;
            char[] array;
            try {
                textReader = Jr.i(new MQ(new MY(filename)), ((VE)this).v());
                array = new char[10000];
                int num;
                while ((num = textReader.Read(array, 0, array.Length)) > 0) {
                    this.g(array, num, false);
                    this.e();
                }
                this.g(array, 0, true);
            } catch (IOException ex) {
                throw new JS(ex, 303, "Could not parse XML file: " + JS.v(ex));
            } finally {
                if (textReader != null) {
                    try {
                        textReader.Close();
                    } catch (IOException) {
                    }
                }
            }
        }

        /// <summary>
        /// Pulls text from the MZ until its p call sets s2[0], echoing and feeding each piece as a
        /// non-final chunk. Nr(true) is then called, and an empty final chunk ends processing.
        /// </summary>
        private void n() {
            var s1 = base.n();

            if (s1 == null) {
                return;
            }

            var s2 = new bool[2];
            s2[0] = false;

            while(!s2[0]) {
                s1.NO("");
                s1.p(-1, 1, s2);

                var localName = s1.NI();
                this.x(localName, false);
                this.q(localName, base.s(localName), false);
            }
            s1.Nr(true);
            this.x("", true);
            this.q("", 0, true);
        }

        /// <summary>
        /// Echo happens only when echoInput is set or an input file is named. With a non-zero
        /// base.s(path), the chunk goes to a file writer that is opened on the first chunk and kept
        /// until finalize; otherwise it is appended to inputText.
        /// </summary>
        private void x(string src, bool finalize) {
            if (!this.echoInput && (this.inputFile.n() <= 0)) {
                return;
            }

            var path = (this.inputFile.n() > 0) ? this.inputFile.d() : this.inputPath.d();
            if (base.s(path) > 0) {
                try {
                    if (this.echoWriter == null) {
                        this.echoWriter = new Md(path);
                    }

                    this.echoWriter.Wa(Jx.CJ(src));
                    this.echoWriter.WF();

                    if (finalize && this.echoWriter != null) {
                        try {
                            this.echoWriter.WC();
                        }
                        catch (Exception) {
                        }
                        this.echoWriter = null;
                    }
                } catch (Exception ex) {
                    // On any write failure the writer is closed and dropped, so a later call
                    // reopens it, and JS 607 reports the path.
                    try {
                        this.echoWriter.WC();
                    }
                    catch (Exception) {
                    }
                    this.echoWriter = null;
                    throw new JS(607, this.o("Failed to write XML to file \"{0}\": {1}.", path, JS.v(ex)));
                }
            } else {
                this.inputText.g(src);
            }
        }

        /// <summary>
        /// Each handled callback sends a fixed code (mF 0, V 1, r 2, mX 3, mj 4, mK 5, WW 6, mS 7)
        /// with c() as the text. By default only that text reaches the output; the detail strings
        /// are available to overrides of r or u.
        /// </summary>
        override public void mF(string text) {
            this.r(0, this.c(), text, null, null);
        }

        /// <summary>
        /// This event and Q, mE and Wl are ignored.
        /// </summary>
        override public void Z(string name, string value) {
        }

        override public void mE(string text) {
        }

        override public void mj(string text) {
            this.r(4, this.c(), text, null, null);
        }

        override public void Wl(string name, ME value) {
        }

        override public void V(string name, string value, string extra, bool flag) {
            this.r(1, this.c(), name, value, extra);
        }

        override public void r(string name, string value, string extra, bool flag) {
            this.r(2, this.c(), name, value, extra);
        }

        override public void mK(string text) {
            this.r(5, this.c(), text, null, null);
        }

        override public void mX(string text) {
            this.r(3, this.c(), text, null, null);
        }

        override public void WW(string name, string value) {
            this.r(6, this.c(), name, value, null);
        }

        override public void mS(string text) {
            this.r(7, this.c(), text, null, null);
        }

        override public void Q(int code, string text) {
        }

        protected internal virtual void r(int qt, string pc, string detail1, string detail2, string detail3) {
            this.u(qt, pc, detail1, detail2, detail3);
        }

        protected internal virtual void u(int qt, string pc, string detail1, string detail2, string detail3) {
            this.WO(qt, pc);
        }

        protected internal virtual void g(char[] buffer, int lastIndex, bool finalize) {

            int num = 0;
            if (this.charCount == 0L && lastIndex > 0) {
                if (buffer[0] == '\ufeff') {
                    num++;
                    lastIndex--;
                }
            }

            this.charCount += lastIndex;
            this.d(buffer, num, lastIndex);

            // The zero-length final calls from the readers reach this point with nothing to add
            // and only trigger mF.
            if (finalize) {
                this.mF();
            }
        }

        protected internal virtual void WO(int qt, string pc) {
            this.g(pc);
        }

        /// <summary>
        /// Ends a document in order. M runs, then v closes any output file and zeroes charCount so
        /// the next document is checked for a byte order mark again. An MZ target is then sent an
        /// empty end signal, and finally the listener is told which index finished.
        /// </summary>
        protected internal virtual void mF() {
            this.M();
            this.v();

            var xfmdocps = base.n();
            if (xfmdocps != null && xfmdocps.mZ() && xfmdocps.NW()) {
                var localFwEmpty = new bool[2];
                localFwEmpty[0] = true;
                xfmdocps.Nh("");
                xfmdocps.p(-1, 2, localFwEmpty);
                xfmdocps.Nu(false);
            }

            if (this.listener != null) {
                this.listener.NY(this.index);
            }
        }

        protected internal void v() {

            if (this.outputWriter != null) {
                try {
                    this.outputWriter.WC();
                } catch (Exception) {
                }
                this.outputWriter = null;
            }
            this.charCount = 0L;
        }

        /// <summary>
        /// Routes output text. With j set, the text goes only to j (plus outputText when keepOutput
        /// is set) and the method returns. Otherwise an MZ target gets the text, then an output
        /// file if one is named, else outputText. The listener is notified after any write that
        /// completes, and also when writeEnabled is false.
        /// </summary>
        protected internal void g(string str) {

            if (this.writeEnabled) {
                if (this.j != null) {
                    try {
                        this.j.Wa(Jx.CJ(str));
                        this.j.WF();
                    } catch (Exception ex) {
                        throw new JS(607, this.q("Failed to write XML to output stream \"{0}\".", JS.v(ex)));
                    }

                    if (this.keepOutput) {
                        this.outputText.g(str);
                    }
                    return;
                }

                var xfmdocps = base.n();
                if (xfmdocps != null && xfmdocps.mZ() && xfmdocps.NW()) {
                    var localBlocking = new bool[2];
                    localBlocking[0] = false;
                    xfmdocps.Nh(str);
                    xfmdocps.p(-1, 2, localBlocking);
                }

                if (this.outputFile.n() > 0) {

                    // The existing-file check runs only while no writer is open, so later chunks
                    // of the same document append instead of failing.
                    if (this.outputWriter == null && !this.g()) {
                        if ((new MB(this.outputFile.d())).v()) {
                            throw new JS(111, "OutputFile already exists and Overwrite is False.");
                        }
                    }

                    try {
                        if (this.outputWriter == null) {
                            this.outputWriter = new Md(this.outputFile.d());
                        }
                        this.outputWriter.Wa(Jx.CJ(str));
                        this.outputWriter.WF();
                    } catch (Exception ex) {
                        // v closes the writer before the error is reported, so the next write
                        // reopens the file.
                        this.v();
                        throw new JS(607, this.o("Failed to write XML to file \"{0}\": {1}.", this.outputFile.d(), JS.v(ex)));
                    }

                    if (this.keepOutput) {
                        this.outputText.g(str);
                    }
                } else {
                    this.outputText.g(str);
                }
            }

            if (this.listener != null) {
                this.listener.Wh(this.index, str);
            }
        }
    }
}
