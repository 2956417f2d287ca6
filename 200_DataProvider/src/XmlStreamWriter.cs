/*
 * Parses XML from a stream, a callback sink, a file or held text, and writes the raw text of each
 * token to an output stream, a file, the sink or an in-memory buffer. Parse picks the first input
 * that is available; each reader passes chunks to Feed, and a final call with the end flag runs
 * FinishParse. The token callbacks call FireEvent, which goes through DispatchEvent and
 * HandleEvent to WriteOutput, and subclasses can override any step of that chain. CopyInput can
 * mirror the input to a file, and CloseDocument restores the defaults between documents.
 */
using System;
using System.Linq;
using System.Text;
using System.Security;

namespace DataProvider
{
    internal class XmlStreamWriter : DigestResolver
    {
        private int mode;
        private bool writeEnabled;
        private bool streamOutput;
        private bool flushOnWrite;
        private bool open;
        /// <summary>
        /// Characters fed so far in the current document. While it is zero, Feed checks for a byte
        /// order mark; CloseOutputFile resets it.
        /// </summary>
        private long charCount;
        private OutputListener listener;

        private TextBuilder inputFile = new TextBuilder();
        private TextBuilder inputPath = new TextBuilder();
        private TextBuilder outputFile = new TextBuilder();

        private TextBuilder inputText = new TextBuilder();
        private TextBuilder outputText = new TextBuilder();

        /// <summary>
        /// When outputStream is set, WriteOutput writes only there and skips the sink, the output
        /// file and the listener.
        /// </summary>
        protected internal StreamWrapper inputStream = null;
        protected internal StreamWrapper outputStream = null;

        private StreamWrapper outputFileStream = null;
        /// <summary>
        /// Opened on first use by CopyInput and closed on its final call or on an error.
        /// </summary>
        private StreamWrapper copyStream = null;

        /// <summary>
        /// Calls CloseDocument to set the default flags. An ArchiveException thrown there is
        /// swallowed, so construction does not fail on it.
        /// </summary>
        public XmlStreamWriter(object w, object aa)
            : base(w, aa) {
            try {
                this.CloseDocument();
            } catch (ArchiveException) {
            }
        }

        /// <summary>
        /// Reads the stream in 4096-character chunks using the encoding named by GetEncodingName.
        /// Each chunk is mirrored by CopyInput and then fed to the parser; an IOException becomes
        /// an ArchiveException with code 305.
        /// </summary>
        private void ParseStream(StreamWrapper w) {
            int aa = 0;
            try {
                System.IO.StreamReader ab = IoUtil.CreateReader(w,
                        System.Text.Encoding.GetEncoding(this.GetEncodingName()));
                char[] ac = new char[4096];
                while ((aa = ab.Read(ac, 0, ac.Length)) > 0) {
                    this.CopyInput(new string(ac, 0, aa), false);
                    Feed(ac, aa, false);
                }
                // An empty final chunk carries the end flag, which closes the mirror file and
                // triggers FinishParse.
                this.CopyInput("", true);
                Feed(ac, 0, true);
            } catch (System.IO.IOException ae) {
                throw new ArchiveException(ae, 305, ArchiveException.GetMessage(ae));
            }
        }

        public string GetTextValue() {
            string w = inputText.GetText();
            return w;
        }

        /// <summary>
        /// Returns the flag set by SetOpen. WriteOutput checks it to decide whether an existing
        /// output file may be written.
        /// </summary>
        public bool GetNamespaceSupport() {
            bool w = this.open;
            return w;
        }

        /// <summary>
        /// Declared without override or new, so it hides the base method. Through a DigestResolver
        /// reference the base version, which notifies the sink, runs instead of this one.
        /// </summary>
        public void NotifyStarted(string w) {
            inputPath.Set(w);
        }

        public void SetInputText(string w) {
            inputText.Set(w);
        }

        /// <summary>
        /// Also hides the base method; here the value becomes the start of outputText.
        /// </summary>
        public void NotifyFailed(string w) {
            outputText.Set(w);
        }

        public void SetMode(int w) {
            mode = w;
        }

        public void SetStreamOutput(bool w) {
            streamOutput = w;
        }

        public void SetFlushOnWrite(bool w) {
            flushOnWrite = w;
        }

        public void SetOpen(bool w) {
            this.open = w;
        }

        public void SetSink(OutputListener w) {
            listener = w;
        }

        /// <summary>
        /// Mirrors then parses one piece of text; aa marks the last piece and finishes the
        /// document.
        /// </summary>
        public void ParseText(string w, bool aa) {
            this.CopyInput(w, aa);
            ParseChars(w, LengthOf(w), aa);
        }

        /// <summary>
        /// Tries sources in order: inputStream with a positive remaining length, then a sink whose
        /// input is enabled and not complete, then inputFile, inputPath and finally inputText. Only
        /// the first available source is used.
        /// </summary>
        public void Parse() {
            int w;
            ITransformSink ab;

            bool ac = inputStream == null;
            if (!ac) {
                // An IOException from RemainingLength leaves -1 here, so such a stream is skipped
                // instead of failing.
                w = -1;
                try {
                    w = inputStream.RemainingLength();
                } catch (System.IO.IOException) {
                }
                ac = w <= 0;
                if (!ac) {
                    ParseStream(inputStream);
                    return;
                }
            }
            ab = GetDisableEntityEvent();
            ac = ab == null
                || !ab.IsInputEnabled()
                || ab.IsInputComplete();
            if (!ac) {
                ParseFromSink();
            } else {
                // Path sources are parsed through ParseFile, which feeds chunks without calling
                // CopyInput.
                ac = inputFile.Length() <= 0;
                if (!ac) {
                    ParseFile(inputFile.GetText());
                } else {
                    ac = inputPath.Length() <= 0;
                    if (!ac) {
                        ParseFile(inputPath.GetText());
                    } else {
                        ac = inputText.Length() <= 0;
                        if (!ac) {
                            ParseChars(inputText.GetText(),
                                inputText.Length(),
                                true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the defaults for the next document: entities as text, whitespace preserved,
        /// mode -1, writing enabled, stream output off, and the listener and sink removed.
        /// </summary>
        public override void CloseDocument() {
            base.CloseDocument();
            SetTreatEntityAsText(true);
            this.SetPreserveWhitespace(true);
            SetCacheContent(true);
            mode = -1;
            writeEnabled = true;
            streamOutput = false;
            charCount = 0L;
            listener = null;
            base.eventSink = null;
        }

        private void ParseChars(string w, int aa, bool ab) {
            Feed(w.ToCharArray(), aa, ab);
        }

        /// <summary>
        /// Reads the file in 10000-character chunks, letting pending events run after each one. An
        /// IOException becomes code 303, and the reader is always closed in finally, with errors on
        /// close ignored.
        /// </summary>
        private void ParseFile(string w) {
            int aa = 0;
            System.IO.TextReader ab = null;
            char[] ac;
            System.IO.IOException ae;
            try {
                ab = SystemUtils.OpenReader(new ProgressWriteStream(new FileReadStream(w)), this.GetEncodingName());

                ac = new char[10000];
                while ((aa = ab.Read(ac, 0, ac.Length)) > 0) {
                    Feed(ac, aa, false);
                    ProcessEvents();
                }
                Feed(ac, 0, true);
            } catch (System.IO.IOException ah) {
                ae = ah;
                throw new ArchiveException(ae, 303, "Could not" +
                            " parse XML file: "
                            + ArchiveException.GetMessage(ae));
            } finally {
                bool af = ab == null;
                if (!af) {
                    try {
                        ab.Close();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }

        /// <summary>
        /// Asks the sink for input over and over. Each round clears the sink's input, runs Exchange
        /// with mode 1 and parses whatever text came back.
        /// </summary>
        private void ParseFromSink() {
            ITransformSink w = GetDisableEntityEvent();
            bool[] aa;
            string ab;

            bool ac = !(w == null);
            if (ac) {
                aa = new bool[2];
                aa[0] = false;
                // The loop ends only when Exchange sets the first flag, and the text from that
                // last round is still parsed.
                while (!aa[0]) {
                    w.SetInput("");
                    w.Exchange(-1, 1, aa);
                    ab = w.GetInput();
                    this.CopyInput(ab, false);
                    ParseChars(ab, LengthOf(ab), false);
                }
                // Marks the sink's input as complete so a later Parse does not read from it again,
                // then sends the end flag.
                w.SetInputComplete(true);
                this.CopyInput("", true);
                ParseChars("", 0, true);
            }
        }

        /// <summary>
        /// Mirrors input text only when flushOnWrite is on or inputFile is set. It writes to
        /// inputFile if set, else to inputPath, and falls back to appending to inputText when both
        /// are empty.
        /// </summary>
        private void CopyInput(string w, bool aa) {
            string ab;
            System.Exception ac;

            bool af = !flushOnWrite && !(inputFile.Length() > 0);
            if (!af) {
                ab = inputFile.Length() > 0 ? inputFile.GetText() : inputPath.GetText();
                af = LengthOf(ab) <= 0;
                if (!af) {
                    try {
                        af = !(copyStream == null);
                        if (!af) {
                            copyStream = new FileWriteStream(ab);
                        }
                        copyStream.Write(StringHelper.StringToBytes(w));
                        copyStream.FlushStream();
                        // On the final call the mirror file is closed and dropped, so the next
                        // document opens a fresh stream.
                        af = !aa || copyStream == null;
                        if (!af) {
                            try {
                                copyStream.CloseStream();
                            } catch (System.Exception) {
                            }
                            copyStream = null;
                        }
                    } catch (System.Exception ak) {
                        // Any write failure closes and drops the mirror stream before throwing 607
                        // with the path and the cause.
                        ac = ak;
                        try {
                            copyStream.CloseStream();
                        } catch (System.Exception) {
                        }
                        copyStream = null;
                        throw new ArchiveException(607,
                                FormatArgs("Failed "
                                + "to write " +
                                        "XML to file \"{0}\":" +
                                        " {1}.",
                                        ab,
                                        ArchiveException.GetMessage(ac)));
                    }
                } else {
                    inputText.Append(w);
                }
            }
        }

        /// <summary>
        /// Event codes used by these handlers: 0 text, 1 start tag, 2 end tag, 3 comment, 4
        /// whitespace, 5 XML declaration, 6 processing instruction, 7 doctype. Each passes
        /// GetTokenText, not the parsed value, on to the output.
        /// </summary>
        public override void OnTextNode(string w) {
            FireEvent(0, GetTokenText(), w, null, null);
        }

        /// <summary>
        /// The namespace, node end, entity and error callbacks are empty, so they produce no
        /// output.
        /// </summary>
        public override void OnNamespace(string w, string aa) {
        }

        public override void OnNodeEnd(string w) {
        }

        public override void OnWhitespace(string w) {
            FireEvent(4, GetTokenText(), w, null, null);
        }

        public override void OnEntity(string w,
                                TextBuilder2 aa) {
        }

        public override void OnStartElement(string w,
                                string aa,
                                string ab,
                                bool ac) {
            FireEvent(1, GetTokenText(), w, aa, ab);
        }

        public override void OnEndElementTag(string w,
                                string aa,
                                string ab,
                                bool ac) {
            FireEvent(2, GetTokenText(), w, aa, ab);
        }

        public override void OnXmlDeclaration(string w) {
            FireEvent(5, GetTokenText(), w, null, null);
        }

        public override void OnCommentNode(string w) {
            FireEvent(3, GetTokenText(), w, null, null);
        }

        public override void OnProcessingInstruction(string w,
                 string aa) {
            FireEvent(6, GetTokenText(), w, aa, null);
        }

        public override void OnDocType(string w) {
            FireEvent(7, GetTokenText(), w, null, null);
        }

        public override void OnError(int w,
                                string aa) {
        }

        /// <summary>
        /// The first of three overridable steps (FireEvent, DispatchEvent, HandleEvent). By default
        /// only the code and the token text reach WriteOutput.
        /// </summary>
        protected internal virtual void FireEvent(int w, string aa,
                                            string ab, string ac, string ae) {
            DispatchEvent(w, aa, ab, ac, ae);
        }

        protected internal virtual void DispatchEvent(int w, string aa,
                                            string ab, string ac, string ae) {
            HandleEvent(w, aa);
        }

        /// <summary>
        /// Passes aa characters of w to the parser, and calls FinishParse when ab is set.
        /// </summary>
        protected internal virtual void Feed(char[] w,
                                            int aa, bool ab) {
            int ac = 0;

            bool ae = charCount != 0L
                    || !(aa > 0);
            if (!ae) {
                ae = !(w[0] == 65279);
                if (!ae) {
                    ac++;
                    aa--;
                }
            }
            // Counts only the characters passed on, so a chunk that held just the mark leaves
            // charCount at 0 and the next chunk is checked again.
            charCount += aa;
            AppendChars(w, ac, aa);
            ae = !ab;
            if (!ae) {
                FinishParse();
            }
        }

        protected internal virtual void HandleEvent(int w,
                                            string aa) {
            WriteOutput(aa);
        }

        /// <summary>
        /// Ends the document and closes the output file. When the sink's output is enabled and
        /// active, it sends a final empty Exchange with the done flag set and marks the output
        /// inactive. Finally it reports the mode to the listener.
        /// </summary>
        protected internal virtual void FinishParse() {
            base.EndDocument();
            CloseOutputFile();

            ITransformSink w = GetDisableEntityEvent();
            bool[] aa;

            bool ab = w == null
               || !w.IsOutputEnabled()
               || !w.IsOutputActive();
            if (!ab) {
                aa = new bool[2];
                aa[0] = true;
                w.SetOutput("");
                w.Exchange(-1, 2, aa);
                w.SetOutputActive(false);
            }
            ab = listener == null;
            if (!ab) {
                listener.OnFinished(mode);
            }
        }

        /// <summary>
        /// Closes and drops the output file, ignoring errors, and resets charCount so the next
        /// document is checked for a byte order mark again.
        /// </summary>
        protected internal void CloseOutputFile() {
            bool aa = outputFileStream == null;
            if (!aa) {
                try {
                    outputFileStream.CloseStream();
                } catch (System.Exception) {
                }
                outputFileStream = null;
            }
            charCount = 0L;
        }

        /// <summary>
        /// Routes one piece of output. When outputStream is set, nothing else is used; otherwise
        /// the text goes to the sink and then to outputFile or outputText, and the listener is told
        /// unless the stream path returned early.
        /// </summary>
        protected internal void WriteOutput(String w) {
            System.Exception aa;
            ITransformSink ab;
            bool[] ac;

            // With writing disabled, all output targets are skipped but the listener is still
            // notified.
            bool ae = !writeEnabled;
            if (!ae) {
                ae = outputStream == null;
                if (!ae) {
                    try {
                        outputStream.Write(StringHelper.StringToBytes(w));
                        outputStream.FlushStream();
                    } catch (System.Exception af) {
                        aa = af;
                        throw new ArchiveException(607,
                                    FormatArg("Failed"
                                    + " to write "
                                            + "XML to"
                                            + " output "
                                            + "stream "
                                            + "\"{0}\"."
                                            , ArchiveException.GetMessage(aa)));
                    }
                    ae = !streamOutput;
                    if (!ae) {
                        outputText.Append(w);
                    }
                    // The early return means the listener gets no OnOutput call on the stream
                    // path.
                    return;
                }
                ab = GetDisableEntityEvent();
                ae = ab == null
                    || !ab.IsOutputEnabled()
                    || !ab.IsOutputActive();
                if (!ae) {
                    ac = new bool[2];
                    ac[0] = false;
                    ab.SetOutput(w);
                    ab.Exchange(-1, 2, ac);
                }
                ae = outputFile.Length() <= 0;
                if (!ae) {
                    // Throws 111 only before the first write of a document, when the open flag is
                    // off and the file already exists. Later writes reuse the open stream.
                    ae = outputFileStream != null
                        || this.GetNamespaceSupport()
                        || !new FileHandle(outputFile.GetText()).Exists();
                    if (!ae) {
                        throw new ArchiveException(111,
                             "OutputFile" +
                             " already " +
                             "exists " +
                             "and " +
                             "Overwrite " +
                             "is False.");
                    }
                    try {
                        ae = !(outputFileStream == null);
                        if (!ae) {
                            outputFileStream = new FileWriteStream(outputFile.GetText());
                        }
                        outputFileStream.Write(StringHelper.StringToBytes(w));
                        outputFileStream.FlushStream();
                    } catch (System.Exception ai) {
                        aa = ai;
                        CloseOutputFile();
                        throw new ArchiveException(607,
                                FormatArgs("Failed to" +
                                        " write " +
                                            "XML to" +
                                            " file " +
                                            "\"{0}\":" +
                                            " {1}.",
                                outputFile.GetText(),
                                ArchiveException.GetMessage(aa)));
                    }
                    ae = !streamOutput;
                    if (!ae) {
                        outputText.Append(w);
                    }
                } else {
                    // With no output stream and no output file, the text always collects in
                    // outputText, whatever streamOutput is set to.
                    outputText.Append(w);
                }
            }
            ae = listener == null;
            if (!ae) {
                listener.OnOutput(mode, w);
            }
        }
    }
}
