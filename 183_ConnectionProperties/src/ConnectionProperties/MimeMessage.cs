/*
 * Parses a MIME message from a file, an in-memory byte array or a stream into a top-level part
 * (m_attributes) plus a list of boundary-delimited parts, and writes such a structure back out
 * with generated headers and boundaries. Every load, save or clear goes through ExecuteAction and
 * PerformAction, which allow one action at a time under SyncRoot and record the last finished
 * action in action. Loading runs ParseStream, which reads header blocks through
 * InitializePartHeaders and records offsets and lengths on each part. Body bytes are decoded
 * later, on demand, by WriteToTarget, which reopens the source chosen by that recorded action.
 * Saving runs WriteMessage, which builds headers in CalculateMIMEHeader and copies or encodes each
 * part through WritePartData, with ProgressStream reporting percentages back through
 * RaisePercentProgress.
 */
using System;
using System.IO;
using System.Globalization;

namespace ConnectionProperties
{
    /// <summary>
    /// A class for parsing a mime document.
    /// </summary>
    internal class MimeMessage : TimedConfigurableBase
    {
        /// <summary>
        /// Action codes passed to ExecuteAction; PerformAction keeps the running one in
        /// currentAction and the last finished one in action, and WriteToTarget picks its input
        /// source from the latter.
        /// </summary>
        private const int ACTION_LOAD = 1;
        private const int ACTION_LOAD_MEM = 2;
        private const int ACTION_DUMP = 3;
        private const int ACTION_DUMP_MEM = 4;
        private const int ACTION_CLEAR = 5;
        private const int ACTION_LOAD_STREAM = 6;
        private const int ACTION_DUMP_STREAM = 7;

        /// <summary>
        /// Values compared with a part's x() to pick decoding in WriteToTarget and encoding in
        /// WritePartData; any other value makes the bytes be copied through unchanged.
        /// </summary>
        private const int CONTENT_ENCODING_QP = 1;
        private const int CONTENT_ENCODING_BASE64 = 2;
        private const int CONTENT_ENCODING_SMTPCTE = 5;

        private AsnReader Stream = null;
        /// <summary>
        /// Nonzero only while PerformAction runs; it is tested and set under SyncRoot so a second
        /// action started meanwhile fails with 284.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Set in PerformAction's finally block, so it records the last action even when that
        /// action threw; GetMessageBytes and WriteToTarget read it to learn where the loaded source
        /// came from.
        /// </summary>
        private int action = 0;
        /// <summary>
        /// Prefix of the boundary that CalculateMIMEHeader generates when the top-level part has
        /// none; SetBoundaryPrefix replaces it.
        /// </summary>
        private string m_boundary = "boundary";
        /// <summary>
        /// A value of -1 removes the limit in ParseStream's part loop and in SetMaxParts.
        /// </summary>
        private int m_maxParts = 100;
        private bool quotedBoundary = false;
        private bool includeHeaders = false;
        private bool allowBlankLineBeforeHeaders = false;
        /// <summary>
        /// Header bytes for the next InitializePartHeaders call; ParseStream reads them from the
        /// stream only when this is empty, so a header block preset by PerformAction is parsed
        /// instead.
        /// </summary>
        private byte[] buffer = ConfigurableBase.EmptyBytes;
        /// <summary>
        /// The top-level part's B as captured at load time; WriteToTarget uses it to reopen the
        /// same file or byte array when a part is decoded after the load.
        /// </summary>
        private byte[] rawData = ConfigurableBase.EmptyBytes;
        /// <summary>
        /// Progress accounting for WriteMessage: the total length of all parts plus one, and the
        /// percentage already handed out to parts written before the current one.
        /// </summary>
        private long m_numBytesTotal = 0;
        private int m_percent = 0;
        private bool dontFoldHeaders = false;
        private bool ignoreInvalidQPEncoding = false;
        private bool emitBoundaries = true;
        private string tempFilePath = "";
        private ObjectList m_parts = new ObjectList();
        /// <summary>
        /// Top-level part: holds the message headers and boundary, and its B carries the source
        /// bytes, a file name, or the written message depending on the last action.
        /// </summary>
        private Handler m_attributes = null;
        private BodyStream m_inStream = null;
        private BodyStream m_outStream = null;
        private ProgressListener callbacks = null;
        private bool requireVersionHeader = false;
        private bool isJapanese = false;
        private bool allowMissingBoundary = false;
        private bool sanitize = false;
        private string alternateCharsetNames = "";

        /// <summary>
        /// callbacks stays null unless cb is a ProgressListener, and then RaiseProgress and
        /// RaisePercentProgress send nothing.
        /// </summary>
        public MimeMessage(object cb, object syncObj) : base(syncObj)
        {
            if (cb is ProgressListener)
                callbacks = (ProgressListener)cb;
            Init();
        }

        /// <summary>
        /// Resets every field to its default; m_attributes is created last through the virtual
        /// CreatePart, so an overriding CreatePart runs during construction.
        /// </summary>
        private void Init()
        {
            Stream = new AsnReader(null, new object());
            currentAction = 0;
            action = 0;
            m_boundary = "boundary";
            m_maxParts = 100;
            quotedBoundary = false;
            includeHeaders = false;
            allowBlankLineBeforeHeaders = false;
            buffer = ConfigurableBase.EmptyBytes;
            rawData = ConfigurableBase.EmptyBytes;
            m_numBytesTotal = 0;
            m_percent = 0;
            dontFoldHeaders = false;
            ignoreInvalidQPEncoding = false;
            emitBoundaries = true;
            tempFilePath = "";
            m_parts = new ObjectList();
            m_inStream = null;
            m_outStream = null;
            requireVersionHeader = false;
            isJapanese = false;
            allowMissingBoundary = false;
            sanitize = false;

            m_attributes = CreatePart();
        }
        /// <summary>
        /// Sets dontFoldHeaders, which makes CalculateMIMEHeader pass int.MaxValue instead of 70 as
        /// the width; GetUseCustomEventQueue reads it back, and ApplyConfig reaches both through
        /// DontFoldHeaders and, inverted, FoldHeaders.
        /// </summary>
        public void SetUseMasterThread(bool boo)
        {
            dontFoldHeaders = boo;
        }
        public bool GetUseCustomEventQueue()
        {
            return dontFoldHeaders;
        }

        /// <summary>
        /// Returns the flag set by SetAutoJapaneseCharset and the AutoJapaneseCharset key.
        /// </summary>
        public bool GetError()
        {
            return isJapanese;
        }
        public void SetAutoJapaneseCharset(bool boo)
        {
            isJapanese = boo;
        }
        /// <summary>
        /// Returns allowMissingBoundary; ParseStream calls it to decide whether a part with no
        /// closing boundary ends the parse or throws 282.
        /// </summary>
        public bool IsWindowsPlatform()
        {
            return allowMissingBoundary;
        }
        public void SetAllowMissingBoundary(bool boo)
        {
            allowMissingBoundary = boo;
        }
        /// <summary>
        /// Returns the flag set by SetSanitizeFilename and the SanitizeFilename key.
        /// </summary>
        public bool IsMacOsPlatform()
        {
            return sanitize;
        }
        public void SetSanitizeFilename(bool boo)
        {
            sanitize = boo;
        }

        /// <summary>
        /// Each key is read when the entry holds only a name and written otherwise, and a write
        /// returns "". BodyOffset, PartsOffset and PartsLength can only be read: given a value they
        /// fall through to the base class, as unknown keys do.
        /// </summary>
        protected internal override string ApplyConfig(SettingEntry p_t)
        {
            Handler _loc_;
            // Stored through ParseLong and read back through IsStateActive; WriteToTarget hands
            // the stored path to FilePath.g when decoding to a file.
            if (p_t.MatchesKey("TempFilePath"))
            {
                if (p_t.IsNameOnly())
                    return IsStateActive();
                ParseLong(p_t.GetValue());
            }
            else if (p_t.MatchesKey("MaxParts"))
            {
                // Reads and writes m_maxParts through GetCharsetMode and SetMaxParts, so a write
                // can also affect parts already stored.
                if (p_t.IsNameOnly())
                    return string.Concat(GetCharsetMode());
                SetMaxParts(p_t.GetInteger());
            }
            else if (p_t.MatchesKey("IncludeHeaders"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(includeHeaders);
                includeHeaders = p_t.GetBool();
            }
            else if (p_t.MatchesKey("RequireVersionHeader"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(requireVersionHeader);
                requireVersionHeader = p_t.GetBool();
            }
            else if (p_t.MatchesKey("DontFoldHeaders"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(GetUseCustomEventQueue());
                SetUseMasterThread(p_t.GetBool());
            }
            else if (p_t.MatchesKey("FoldHeaders"))
            {
                // Same field as DontFoldHeaders, inverted both ways: writing FoldHeaders=true
                // stores false, and reading returns the negation.
                if (p_t.IsNameOnly())
                    return string.Concat(!GetUseCustomEventQueue());
                SetUseMasterThread(!p_t.GetBool());
            }
            else if (p_t.MatchesKey("DontQuoteBoundary"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(GetDontQuoteBoundary());
                SetDontQuoteBoundary(p_t.GetBool());
            }
            else if (p_t.MatchesKey("AllowBlankLineBeforeHeaders"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(GetAllowBlankLineBeforeHeaders());
                SetAllowBlankLineBeforeHeaders(p_t.GetBool());
            }
            else if (p_t.MatchesKey("IgnoreInvalidQPEncoding"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(ignoreInvalidQPEncoding);
                ignoreInvalidQPEncoding = p_t.GetBool();
            }
            else if (p_t.MatchesKey("AutoJapaneseCharset"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(GetError());
                SetAutoJapaneseCharset(p_t.GetBool());
            }
            else if (p_t.MatchesKey("AllowMissingBoundary"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(IsWindowsPlatform());
                SetAllowMissingBoundary(p_t.GetBool());
            }
            else if (p_t.MatchesKey("SanitizeFilename"))
            {
                if (p_t.IsNameOnly())
                    return string.Concat(IsMacOsPlatform());
                sanitize = p_t.GetBool();
            }
            else if (p_t.MatchesKey("AlternateCharsetNames"))
            {
                // Entries of the form name:value separated by semicolons, consulted by
                // InitializePartHeaders for every header block parsed.
                if (p_t.IsNameOnly())
                    return alternateCharsetNames;
                alternateCharsetNames = p_t.GetValueAsString();
            }
            else if (p_t.MatchesKey("BodyOffset") && p_t.IsNameOnly())
                return m_attributes != null ? string.Concat(m_attributes.G) : "";
            else if (p_t.MatchesKey("PartsOffset") && p_t.IsNameOnly())
            {
                // SetTimeoutValue throws PgpException 202 for an index outside m_parts, so a bad
                // index raises an exception rather than returning "".
                _loc_ = this.SetTimeoutValue(p_t.GetIndex());
                return _loc_ != null ? string.Concat(_loc_.gqx) : "";
            }
            else if (p_t.MatchesKey("PartsLength") && p_t.IsNameOnly())
            {
                _loc_ = this.SetTimeoutValue(p_t.GetIndex());
                return _loc_ != null ? string.Concat(_loc_.gqy) : "";
            }
            else
                return base.ApplyConfig(p_t);
            return "";
        }

        /// <summary>
        /// user visible: Sets the number of parts that should be created when the message is read.
        /// </summary>
        public void SetMaxParts(int value)
        {
            // -1 is stored and never shrinks the list; otherwise, when more parts are already
            // stored, m_parts.w is called with the new limit. Example: 5 stored parts and
            // SetMaxParts(3) call w(3), while SetMaxParts(-1) only stores the value.
            m_maxParts = value;
            if (m_parts.Count > value && value != -1)
                m_parts.w(value);
        }
        public int GetCharsetMode()
        {
            return m_maxParts;
        }

        /// <summary>
        /// user visible: Clears the structure making all properties empty.
        /// </summary>
        public void GetConfig()
        {
            // Discards all parts and replaces the top-level part with a fresh one from CreatePart,
            // so its headers, boundary and B go as well; PerformAction captures B beforehand and
            // restores it afterwards.
            m_parts.Clear();
            m_attributes = CreatePart();
        }

        /// <summary>
        /// user visible: Gets the data from any part specified.
        /// </summary>
        public byte[] GetPartBytes(int index)
        {
            byte[] temp;

            // SetTimeoutValue supplies the bounds check, throwing 202 for an invalid index.
            temp = SetTimeoutValue(index).fa();
            return temp;
        }

        /// <summary>
        /// Reads the source file and parses it into parts.
        /// </summary>
        public void LoadFromFile()
        {
            // PerformAction takes the file name from the top-level part's B, so B must hold it
            // before this runs.
            ExecuteAction(ACTION_LOAD);
        }

        /// <summary>
        /// Parses the source data held in memory into parts.
        /// </summary>
        public void GetRecordFileName()
        {
            // Parses the bytes currently held in the top-level part's B.
            ExecuteAction(ACTION_LOAD_MEM);
        }

        /// <summary>
        /// Writes the message to the source file.
        /// </summary>
        public void SaveToFile()
        {
            // The output file is named by the top-level part's B.
            ExecuteAction(ACTION_DUMP);
        }

        /// <summary>
        /// Writes the message into the source data in memory.
        /// </summary>
        public void GetUiCulture()
        {
            // On success the top-level part's B is replaced by the complete written message.
            ExecuteAction(ACTION_DUMP_MEM);
        }

        /// <summary>
        /// Writes the message to the given stream.
        /// </summary>
        public void WriteToStream(BodyStream value)
        {
            // m_outStream is used only by the ACTION_DUMP_STREAM branch, which writes into it and
            // flushes it.
            m_outStream = value;
            ExecuteAction(ACTION_DUMP_STREAM);
        }

        /// <summary>
        /// Clears the parts.
        /// </summary>
        public void ResetMessage()
        {
            // Same effect as GetConfig, but subject to PerformAction's busy check and it updates
            // action.
            ExecuteAction(ACTION_CLEAR);
        }

        /// <summary>
        /// The path is stored as StringUtil.s(value) and returned unchanged by IsStateActive.
        /// </summary>
        public void ParseLong(string value)
        {
            tempFilePath = StringUtil.s(value);
        }

        public string IsStateActive()
        {
            return tempFilePath;
        }

        public string GetBoundary()
        {
            string temp;

            // The boundary is held by the top-level part, so GetConfig or a new load replaces it.
            temp = m_attributes.g();
            return temp;
        }

        public void SetBoundary(string value)
        {
            m_attributes.N(value);
        }

        public void SetContentType(string value)
        {
            if (value.Equals(m_attributes.y()))
                return;
            m_attributes.E(value);
        }

        public void SetPartFileName(string value)
        {
            if (value.Equals(m_attributes.H()))
                return;
            m_attributes.K(value);
        }


        public byte[] GetMessageBytes()
        {
            byte[] b;

            // Only after a file or memory load is the top-level body decoded freshly through
            // WriteToTarget; after any other action B is returned as stored.
            if (action != ACTION_LOAD_MEM && action != ACTION_LOAD)
            {
                b = m_attributes.B;
            }
            else
            {
                try
                {
                    // This overwrites the top-level B with the decoded body; rawData still holds
                    // the source, so later decodes keep finding it.
                    this.WriteToTarget(m_attributes, false);
                    b = m_attributes.B;
                }
                catch (PgpException)
                {
                    // A PgpException from opening or decoding yields an empty array instead of
                    // propagating.
                    b = ConfigurableBase.EmptyBytes;
                }
            }
            return b;
        }

        public void SetPartData(byte[] value)
        {
            // null is turned into an empty array, so later readers of B see an array.
            m_attributes.B = value != null ? value : ConfigurableBase.EmptyBytes;
        }


        public ObjectList GetHeaders()
        {
            ObjectList hash;

            hash = m_attributes.i();
            return hash;
        }

        public string GetPartCharset()
        {
            string src;

            src = m_attributes.j();
            return src;
        }


        public void SetPartText(string value)
        {
            m_attributes.Nw(value);
        }

        public bool GetDontQuoteBoundary()
        {
            bool b;

            b = quotedBoundary;
            return b;
        }

        public void SetDontQuoteBoundary(bool value)
        {
            quotedBoundary = value;
        }

        public bool GetAllowBlankLineBeforeHeaders()
        {
            bool b;

            b = allowBlankLineBeforeHeaders;
            return b;
        }

        public void SetAllowBlankLineBeforeHeaders(bool value)
        {
            allowBlankLineBeforeHeaders = value;
        }

        /// <summary>
        /// user visible: The total collection of MIME parts encountered.
        /// </summary>
        public ObjectList GetParts()
        {
            ObjectList x;

            x = m_parts;
            return x;
        }

        /// <summary>
        /// user visible: A single MIME part at a certain index.
        /// </summary>
        public Handler SetTimeoutValue(int index)
        {
            Handler m;

            // Valid indexes run from 0 to Count-1; with 3 parts, both 3 and -1 throw 202.
            if (index < 0 || index >= m_parts.Count)
            {
                throw new PgpException(202, "MIMEPart index was outside the bounds of the array.");
            }

            m = (Handler)m_parts[index];
            return m;
        }

        /// <summary>
        /// Each per-index setter below goes through SetTimeoutValue's bounds check before
        /// forwarding the value to the part.
        /// </summary>
        public void SetPartHeaderName(int index, string value)
        {
            SetTimeoutValue(index).R(value);
        }

        public void SetPartValue(int index, string value)
        {
            SetTimeoutValue(index).E(value);
        }

        public void SetPartTextAt(int index, string value)
        {
            SetTimeoutValue(index).K(value);
        }

        public void SetPartNameAt(int index, string value)
        {
            SetTimeoutValue(index).Q(value);
        }

        public void SetPartOffsetAt(int index, int value)
        {
            SetTimeoutValue(index).P(value);
        }

        /// <summary>
        /// Internal use: Decodes the data of the given part from the loaded source.
        /// If toFile is true, the result is written to a temporary file,
        /// otherwise it is kept in memory.
        /// </summary>
        public void WriteToTarget(Handler source, bool toFile)
        {
            BodyStream fs = null;
            int filesize = 0;
            bool freeFS;
            string fileName;
            FilePath fileNameEx;

            try
            {
                // Handed to EncodingStream; it stays true except for ACTION_LOAD_STREAM, where the
                // stream belongs to the caller.
                freeFS = true;
                // The source depends on the last action: the file named by rawData, rawData
                // itself, or m_inStream; with any other action fs stays null.
                switch (action)
                {
                    case ACTION_LOAD:
                        try
                        {
                            // The name must be built the same way PerformAction built it for
                            // ACTION_LOAD, so the reopened file is the one that was parsed.
                            if (Config.s().Length > 0)
                            {
                                fileName = StringUtil.Dn(rawData, Config.s());
                            }
                            else
                            {
                                fileName = StringUtil.nR(rawData);
                            }
                            fs = new StreamWrapper(new FileByteSource(fileName));
                        }
                        catch (IOException)
                        {
                            throw new PgpException(303, "Could not open file \"" + StringUtil.nR(m_attributes.B) + "\".");
                        }
                        break;
                    case ACTION_LOAD_MEM:
                        fs = new MemoryByteSource(rawData);
                        break;
                    case ACTION_LOAD_STREAM:
                        fs = m_inStream;
                        try
                        {
                            // The count taken here is used in the finally block to reposition
                            // m_inStream; if reading it fails, it stays 0.
                            filesize = m_inStream.Ymn();
                        }
                        catch (IOException)
                        {
                            /* ignore */
                        }
                        freeFS = false;
                        break;
                }

                // The input is built from the part's G and gqw, the values ParseStream recorded
                // for this part.
                Stream.h = new EncodingStream(fs, source.G, source.gqw, freeFS);

                fileNameEx = null;
                if (toFile)
                {
                    // Write to file
                    try
                    {
                        // The temporary output path comes from tempFilePath; failure to create it
                        // is reported as 306.
                        fileNameEx = FilePath.g(tempFilePath);
                        Stream.I = new global::StreamWrapper(new FileOutputSink(fileNameEx));
                    }
                    catch (IOException)
                    {
                        throw new PgpException(306, "Could not create temporary file.");
                    }
                }
                else
                {
                    // Write to memory
                    Stream.I = new ByteAccumulator();
                }

                // Quoted printable or base64 will be decoded here.
                try
                {
                    // QP decoding honours ignoreInvalidQPEncoding; the default branch copies in 64
                    // KiB chunks until Read returns 0 or less.
                    switch (source.x())
                    {
                        case CONTENT_ENCODING_QP:
                            Stream.RB(ignoreInvalidQPEncoding);
                            break;

                        case CONTENT_ENCODING_BASE64:
                            Stream.Eo();
                            break;

                        case CONTENT_ENCODING_SMTPCTE:
                            // A part with gqw of 0 skips both calls, so its decoded result is
                            // empty.
                            if (source.gqw > 0)
                            {
                                Stream.EK();
                                Stream.Es();
                            }
                            break;

                        default:
                            byte[] buf = new byte[65536]; // 64k buffer

                            int numRead;
                            while ((numRead = Stream.h.Read(buf)) > 0)
                                Stream.I.pY(buf, 0, numRead);
                            break;
                    }
                }
                catch (IOException)
                {
                    throw new PgpException(304, "Could not write to file.");
                }

                // The result goes onto the part: the temporary file name through NN, or the
                // accumulated bytes into B.
                if (toFile)
                {
                    source.NN(fileNameEx.GK());
                }
                else
                {
                    source.B = ((ByteAccumulator)Stream.I).F();
                }
            }
            finally
            {
                // Close all the Source objects
                if (Stream.h != null && ACTION_LOAD_STREAM != action)
                {
                    // Skipped for ACTION_LOAD_STREAM because m_inStream belongs to the caller;
                    // flush errors are swallowed so an exception from the try block is the one
                    // that propagates.
                    try
                    {
                        Stream.h.Flush();
                    }
                    catch (IOException)
                    {
                        /* ignore */
                    }
                }
                if (Stream.I != null)
                {
                    try
                    {
                        Stream.I.Flush();
                    }
                    catch (IOException)
                    {
                        /* ignore */
                    }
                }
                if (ACTION_LOAD_STREAM == action && m_inStream != null)
                {
                    try
                    {
                        // Seeks by Ymn() now minus the count taken before decoding; for example,
                        // 1000 before and 400 after gives Seek(-600).
                        m_inStream.Seek(m_inStream.Ymn() - filesize);
                    }
                    catch (IOException)
                    {
                        /* ignore */
                    }
                }

                // Clearing both slots keeps the shared reader from holding these streams between
                // calls.
                Stream.h = null;
                Stream.I = null;
            }
        }


        public void SetPartFilePath(int index, string value)
        {
            SetTimeoutValue(index).NN(value);
        }

        public byte[] ExtractPartData(int index)
        {
            Handler _loc_;
            _loc_ = SetTimeoutValue(index);
            // Slices the top-level B at this part's G and gqw, both cast to int, so the result
            // matches the message only while B still holds the bytes that were parsed.
            byte[] b = StringUtil.w(m_attributes.B, (int)_loc_.G, (int)_loc_.gqw);
            return b;
        }

        public void SetPartBytes(int index, byte[] value)
        {
            SetTimeoutValue(index).Nu(value);
        }

        public void SetPartContentAt(int index, string value)
        {
            SetTimeoutValue(index).Nw(value);
        }


        public int GetPartLength(int index)
        {
            // WriteMessage sums these lengths to share out progress percentages.
            int n = SetTimeoutValue(index).fO();
            return n;
        }


        /// <summary>
        /// Returns the number of parts created by the parser.
        /// </summary>
        public int GetPartCount()
        {
            int n = m_parts.Count;
            return n;
        }

        /// <summary>
        /// Reads from the stream, and populates the parts list with a number of MIME parts.
        /// </summary>
        internal void ParseStream(BodyStream st, long streamLength)
        {
            ProgressStream s;
            BoundaryStream mis;

            // Progress for the whole parse runs from 0 to 100 over streamLength bytes.
            s = new ProgressStream(st, streamLength, 0, 100, this, SyncRoot);

            // Starts with DoubleCrLfBytes as the delimiter, so the first read returns the
            // top-level header block.
            mis = new BoundaryStream(s, ConfigurableBase.DoubleCrLfBytes);

            // A header block preset by PerformAction takes precedence; only when none was given is
            // it read from the stream, with a CRLF appended.
            if (buffer.Length == 0)
            {
                ByteBuffer bas = new ByteBuffer();
                bas.AssignAll(mis.y());
                bas.Append(ConfigurableBase.CrLfBytes);
                buffer = bas.ToArray();
            }
            InitializePartHeaders(m_attributes);

            // Only the first MIME-Version header counts, with parenthesised comments removed: "1.0
            // (generated)" becomes "1.0" and passes, while "1.1" or a missing header (leaving "")
            // throws 281.
            if (requireVersionHeader)
            {
                ObjectList reqVerHeaders = m_attributes.i();
                string version = "";

                {
                    int i = 0;
                    while (i < reqVerHeaders.Count)
                    {
                        HeaderField hd = (HeaderField)reqVerHeaders[i];

                        if (hd.D("MIME-Version"))
                        {
                            version = hd.g();
                            version = PatternReplacer.Replace(version, "(\\([^\\)]*\\))", "").Trim();
                            break;
                        }

                        i++;
                    }
                }

                if (!version.Equals("1.0"))
                    throw new PgpException(281, "Unknown MIME Version.");
            }

            // Both values take the stream position reached after the top-level header block.
            m_attributes.G = mis.F();
            m_attributes.gqx = mis.F();

            // Without a boundary the rest of the stream is one part and the top-level part itself
            // becomes m_parts[0]. Example: streamLength 1000 and G 120 give gqw 880, and gqy
            // equals it since gqx equals G.
            if (GetBoundary().Length == 0)
            {
                m_attributes.gqw = streamLength - m_attributes.G;
                m_attributes.gqy = streamLength - m_attributes.gqx;
                m_parts.Add(m_attributes);
            }
            else
            {
                // Read in the data to get the boundaries and data start/end for the parts.
                mis.N(true);
                // The preamble length is the position after the first marker minus G minus the
                // marker length. Example: boundary "abc" gives marker "--abc" of 5 bytes, so
                // position 300 and G 120 give gqw 175.
                mis.R(StringUtil.nx("--" + GetBoundary()));
                mis.g(Config);
                m_attributes.gqw = mis.F() - m_attributes.G - (GetBoundary().Length + 2);

                string actualBoundary = "--" + GetBoundary();

                // ablen is two bytes longer than the marker ("abc" gives 7) and is subtracted from
                // each part's end. The loop below stops at the part limit, at a closing marker, or
                // at a missing boundary when allowMissingBoundary is set.
                int ablen = actualBoundary.Length + 2;

                // Go through each part now getting the attributes and storing
                // the information in the parts array.
                while (m_maxParts == -1 || m_parts.Count < m_maxParts)
                {
                    // read the headers of the next part
                    mis.N(false);
                    mis.R(ConfigurableBase.DoubleCrLfBytes);
                    // Position before this part's header block; it becomes the part's gqx.
                    long boundaryStart = mis.F();

                    Handler tempPart;
                    byte[] line = mis.y();

                    // With allowBlankLineBeforeHeaders, an empty first read is skipped and the
                    // next line is used; a CRLF is put in front of it unless it starts with "--"
                    // or already begins with CRLF, so the check below strips it the same way.
                    if (line.Length == 0 && allowBlankLineBeforeHeaders)
                    {
                        line = mis.y();
                        if (line.Length > 0 && !ByteBuffer.StartsWith(line, StringUtil.nx("--")))
                        {
                            if (!ByteBuffer.StartsWith(line, ConfigurableBase.CrLfBytes))
                            {
                                ByteBuffer bas = new ByteBuffer(ConfigurableBase.CrLfBytes);
                                bas.Append(line);
                                line = bas.ToArray();
                            }
                        }
                    }

                    // After the closing marker "--abc--" the next read starts with "--", which
                    // ends the parse.
                    if (ByteBuffer.StartsWith(line, StringUtil.nx("--")))
                    {  // message terminator
                        break;
                    }

                    tempPart = CreateBoundaryPart();

                    // The CRLF that ends the boundary line is dropped, a CRLF is appended, and
                    // boundaryStart moves past it (300 becomes 302); without it buffer is emptied
                    // and the part gets no headers.
                    if (ByteBuffer.StartsWith(line, ConfigurableBase.CrLfBytes))
                    {
                        ByteBuffer headerBytes = new ByteBuffer();
                        headerBytes.Assign(line, 2, line.Length - 2);
                        headerBytes.Append(ConfigurableBase.CrLfBytes);
                        boundaryStart += 2;

                        buffer = headerBytes.ToArray();
                    }
                    else
                    {
                        buffer = ConfigurableBase.EmptyBytes;
                    }
                    // Runs while the part is not yet in m_parts. Its header events therefore carry
                    // the index m_parts.Count, which the part takes when it is added.
                    InitializePartHeaders(tempPart);

                    // gqx counts from before the headers and G from after them, so gqy covers
                    // headers and body while gqw covers the body only.
                    tempPart.gqx = boundaryStart;
                    tempPart.G = mis.F();

                    // Read in all the remaining data for this part
                    mis.N(true);
                    mis.R(StringUtil.nF(actualBoundary)); // look for *actual* boundary

                    // When the boundary is not found, the part ends at the current position with
                    // no ablen subtracted, since no marker was consumed.
                    if (!mis.L())
                    {
                        if (IsWindowsPlatform())
                        {
                            tempPart.gqw = mis.F() - tempPart.G;
                            tempPart.gqy = mis.F() - tempPart.gqx;
                            AddPart(tempPart);
                            break;
                        }
                        else
                        {
                            throw new PgpException(282, "No MIME-boundary found.");
                        }
                    }

                    // Example: G 350, gqx 302, position 900 and ablen 7 give gqw 543 and gqy 591.
                    tempPart.gqw = mis.F() - tempPart.G - ablen;
                    tempPart.gqy = mis.F() - tempPart.gqx - ablen;

                    AddPart(tempPart);
                }
            }

            // Only for a caller-supplied stream: st is sought by the negated mis.s(), and an
            // IOException is wrapped in a PgpException.
            if (currentAction == ACTION_LOAD_STREAM)
            {
                try
                {
                    st.Seek(-mis.s());
                }
                catch (IOException e)
                {
                    throw new PgpException(e);
                }
            }
        }

        /// <summary>
        /// internal use: Instantiates a MIMEPart.
        /// </summary>
        protected internal virtual Handler CreatePart()
        {
            // CreatePart builds the top-level part (Init, GetConfig) and CreateBoundaryPart each
            // part ParseStream finds; both build the same Handler here but can be overridden
            // separately.
            Handler m = new Handler(false, this);
            return m;
        }

        /// <summary>
        /// internal use: Instantiates a MIMEPart.
        /// </summary>
        protected internal virtual Handler CreateBoundaryPart()
        {
            Handler m = new Handler(false, this);
            return m;
        }


        internal void SetBoundaryPrefix(string value)
        {
            // Changes only the prefix used when CalculateMIMEHeader generates a boundary; an
            // existing boundary is left as it is.
            m_boundary = value;
        }

        /// <summary>
        /// Takes attributes and writes a valid MIME header.
        /// </summary>
        private string CalculateMIMEHeader(Handler p_r)
        {
            TextBuilder hdBuf;
            ObjectList hash, myHash;
            HeaderField hd;
            string toWriteKey, forReturn;


            // if writing our main part, make sure we have an overall boundary set
            if (p_r == m_attributes)
            {
                // A boundary is generated only for the top-level part when it has none: m_boundary
                // plus a suffix drawn from the shared random, so a loaded or explicitly set
                // boundary is kept.
                if (GetBoundary().Length == 0)
                    this.SetBoundary(m_boundary + StringUtil.nM(StringUtil.E(1, StringUtil.qw(random.Next()))));
            }

            // if writing our main part, make sure we have our overall content-type set
            if (!(p_r != m_attributes || !p_r.y().Equals("")))
                p_r.E("multipart/mixed");

            // The condition above reduces to "top-level part with an empty content type", which
            // then gets multipart/mixed.
            hdBuf = new TextBuilder();
            hash = p_r.i();

            if (p_r == m_attributes)
            {
                myHash = p_r.i();
                // Inserted at index 0 when missing, so MIME-Version is written before every other
                // top-level header.
                if (!HeaderReader.ContainsName(myHash, "MIME-Version"))
                    myHash.hp(new HeaderField("MIME-Version", "1.0"), 0);
            }

            {
                int i = 0;
                while (i < hash.Count)
                {
                    hd = (HeaderField)hash[i];
                    toWriteKey = hd.O() + ": ";
                    // Width 70 unless dontFoldHeaders is set; each header then ends with CRLF, and
                    // the blank line closing the block is written by WriteMessage.
                    if (!dontFoldHeaders)
                        hdBuf.YIA(Config.a(toWriteKey, hd.g(), 70));
                    else
                        hdBuf.YIA(Config.a(toWriteKey, hd.g(), int.MaxValue));
                    hdBuf.YIA("\r\n");
                    i++;
                }
            }

            forReturn = hdBuf.g();
            return forReturn;
        }


        private void InitializePartHeaders(Handler p_r)
        {
            // The pending header bytes are turned into a string through Config.T and parsed into a
            // fresh list of header fields.
            string rawbnd = Config.T(buffer);
            ObjectList src = new ObjectList();
            HeaderReader.ParseHeaders(src, rawbnd);

            // decode mime encoded words
            {
                int i = 0;
                while (i < src.Count)
                {
                    HeaderField hd = (HeaderField)src[i];

                    hd.a(Config.g(hd.g()));
                    i++;
                }
            }

            // Events for top-level headers carry -1. For a part, they carry the index the part
            // will take when it is stored.
            int index = m_parts.Count;

            if (p_r == m_attributes)
            {
                index = -1;
            }

            {
                int i = 0;
                while (i < src.Count)
                {
                    HeaderField hd = (HeaderField)src[i];
                    // One event per header, carrying its name and its value converted back to
                    // bytes, in document order.
                    RaiseProgress(index, hd.O(), StringUtil.nx(hd.g()));
                    i++;
                }
            }

            // The third argument is true only for the top-level part.
            p_r.L(src, true, p_r == m_attributes);
            // Put in values missing from actual document
            string _pskv = p_r.Vp();
            // Example: with "foo:bar;baz:qux" and Vp() returning "FOO", "foo:" is found, the entry
            // "foo:bar" matches case-insensitively, and Ny gets StringUtil.DB of that entry at
            // position 4; other entries are ignored.
            if (alternateCharsetNames.Length > 0 && _pskv.Length > 0 && alternateCharsetNames.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(_pskv.ToLower(System.Globalization.CultureInfo.InvariantCulture) + ":"))
            {
                string[] h = StringUtil.g(alternateCharsetNames, ";", true);
                for (int i = 0; i < h.Length; i++)
                {
                    if (h[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(_pskv.ToLower(System.Globalization.CultureInfo.InvariantCulture) + ":", System.StringComparison.Ordinal))
                        p_r.Ny(StringUtil.DB(h[i], _pskv.Length + 1));
                }
            }
        }


        /// <summary>
        /// Writes the data of the part at the given index to the stream.
        /// </summary>
        private void DoDumpPartToSourceAndSave(BodyStream fs, int index)
        {
            this.WritePartData(fs, SetTimeoutValue(index));
            return;
        }
        /// <summary>
        /// Writes the data of a part to the stream, encoding it as needed.
        /// </summary>
        private void WritePartData(BodyStream fs, Handler source)
        {
            BodyStream s;
            int filesize;
            int progress;

            try
            {
                // The part's data comes from fv() when it returns a stream, otherwise from the
                // file named by Q() when that is non-empty, otherwise from B.
                if (source.fv() != null)
                    s = source.fv();
                else
                {
                    if (!StringUtil.qR(source.Q()))
                    {
                        try
                        {
                            s = new StreamWrapper(new FileByteSource(source.Q()));
                        }
                        catch (IOException)
                        {
                            throw new PgpException(4, "Could not open file \""
                                        + source.Q() + "\" for read.");
                        }
                    }
                    else
                        s = new MemoryByteSource(source.B);
                }

                filesize = source.fO();
                // The part's share of the percentage. Example: parts of 300 and 700 bytes give a
                // total of 1001, so shares of 29 and 69 and m_percent ends at 98.
                progress = (int)(filesize * 100L / m_numBytesTotal);

                // This part's progress runs from m_percent to m_percent plus its share.
                this.Stream.h = new ProgressStream(s, filesize, m_percent, m_percent + progress, this, SyncRoot);
                this.Stream.I = fs;

                m_percent += progress;

                // Quoted printable or base64 will be encoded here.
                try
                {
                    // Only QP and base64 are encoded; every other value, SMTPCTE included, is
                    // copied in 20000-byte chunks.
                    switch (source.x())
                    {
                        case CONTENT_ENCODING_QP:
                            Stream.ER();
                            break;
                        case CONTENT_ENCODING_BASE64:
                            Stream.Ep();
                            break;
                        default:
                            byte[] buf = new byte[20000];

                            int numRead;
                            while ((numRead = Stream.h.Read(buf)) > 0)
                                Stream.I.pY(buf, 0, numRead);
                            break;
                    }
                }
                catch (IOException)
                {
                    throw new PgpException(304, "Could not write to file.");
                }
            }
            finally
            {
                // Close all the Source objects
                if (Stream.h != null)
                    try
                    {
                        // Only the input is flushed here; the output fs belongs to WriteMessage's
                        // caller, which PerformAction flushes.
                        Stream.h.Flush();
                    }
                    catch (IOException)
                    {
                        /* ignore */
                    }
                Stream.h = null;
                Stream.I = null;
            }
        }

        /// <summary>
        /// Internal use.
        /// </summary>
        internal void SetEmitBoundaries(bool value)
        {
            this.emitBoundaries = value;
        }

        private static void WriteAll(BodyStream p_bfs, byte[] p_b)
        {
            // Writes the whole array; a null array is not guarded.
            WriteBytes(p_bfs, p_b, 0, p_b.Length);
        }

        // writes "size" bytes from b to the stream
        private static void WriteBytes(BodyStream p_bfs, byte[] p_b, int p_off,
                            int p_size)
        {
            // Any exception from the write is wrapped as PgpException 304.
            try
            {
                p_bfs.pY(p_b, p_off, p_size);
            }
            catch (System.Exception e)
            {
                throw new PgpException(e, 304, "Could not write to file.");
            }
        }

        private void WriteMessage(BodyStream p_fs)
        {
            // Called even when includeHeaders is false, because it also sets the top-level
            // boundary, content type and MIME-Version that the part loop relies on.
            string firstBnd = CalculateMIMEHeader(m_attributes);
            byte[] boundaryLine;

            if (includeHeaders)
                WriteAll(p_fs, StringUtil.nF(firstBnd));


            // With no parts nothing beyond the optional headers is written.
            if (m_parts.Count > 0)
            {
                if (emitBoundaries)
                    WriteAll(p_fs, ConfigurableBase.CrLfBytes);

                boundaryLine = StringUtil.nF("--" + GetBoundary());
                WriteAll(p_fs, boundaryLine);

                m_percent = 0;
                // Starting at 1 keeps the divisor in WritePartData nonzero even when every part is
                // empty.
                m_numBytesTotal = 1;

                // need total # of bytes for actual percentage values
                {
                    int i = 0;
                    while (i < m_parts.Count)
                    {
                        m_numBytesTotal += GetPartLength(i);
                        i++;
                    }
                }

                {
                    // Each part is written as CRLF, headers, CRLF, data, CRLF and boundary line,
                    // so every part lies between two boundary lines.
                    int i = 0;
                    while (i < m_parts.Count)
                    {
                        Handler x = this.SetTimeoutValue(i);

                        WriteAll(p_fs, ConfigurableBase.CrLfBytes);
                        WriteAll(p_fs, StringUtil.nF(CalculateMIMEHeader(x)));
                        WriteAll(p_fs, ConfigurableBase.CrLfBytes);
                        DoDumpPartToSourceAndSave(p_fs, i);
                        WriteAll(p_fs, ConfigurableBase.CrLfBytes);
                        WriteAll(p_fs, boundaryLine);
                        i++;
                    }
                }
                // Appending "--\r\n" after the last boundary line turns it into the closing
                // marker, e.g. "--abc--" followed by CRLF.
                WriteAll(p_fs, StringUtil.nF("--\r\n"));
            }
        }

        /// <summary>
        /// Performs one of the load, save or clear actions.
        /// </summary>
        public void ExecuteAction(int x)
        {
            PerformAction(x);
            return;
        }

        private void PerformAction(int t)
        {
            BodyStream fs, fs2;
            string tempFile;

            // The busy check and claim are atomic under SyncRoot; a nested call from a callback
            // during an action also throws 284.
            lock (SyncRoot)
            {
                if (currentAction != 0)
                    throw new PgpException(284, "Busy performing current action.");
                currentAction = t;
            }

            fs = fs2 = null;

            try
            {
                switch (t)
                {
                    case ACTION_LOAD:
                        {
                            // rawData and buffer are taken from the current top-level part before
                            // GetConfig replaces it, then B is restored so later decodes and
                            // ExtractPartData see the source. A non-empty preset header block from
                            // GetPartCharset is parsed instead of reading headers from the file.
                            rawData = m_attributes.B;

                            if (Config.s().Length > 0)
                            {
                                buffer = StringUtil.DQ(GetPartCharset(), Config.s());
                                tempFile = StringUtil.Dn(rawData, Config.s());
                            }
                            else
                            {
                                buffer = StringUtil.nx(GetPartCharset());
                                tempFile = StringUtil.nR(rawData);
                            }

                            fs = new StreamWrapper(new FileByteSource(tempFile));
                            GetConfig();
                            m_attributes.B = rawData;
                            // The stream length for progress and part lengths is the file's length
                            // from FilePath.T().
                            ParseStream(fs, new FilePath(tempFile).T());
                        }
                        break;
                    case ACTION_LOAD_MEM:
                        {
                            rawData = m_attributes.B;

                            if (Config.s().Length > 0)
                            {
                                buffer = StringUtil.DQ(GetPartCharset(), Config.s());
                            }
                            else
                            {
                                buffer = StringUtil.nx(GetPartCharset());
                            }

                            fs = new MemoryByteSource(m_attributes.B);
                            GetConfig();
                            m_attributes.B = rawData;
                            ParseStream(fs, (long)rawData.Length);
                        }
                        break;
                    case ACTION_LOAD_STREAM:
                        {
                            rawData = m_attributes.B;

                            if (Config.s().Length > 0)
                            {
                                buffer = StringUtil.DQ(GetPartCharset(), Config.s());
                            }
                            else
                            {
                                buffer = StringUtil.nx(GetPartCharset());
                            }

                            fs = m_inStream;
                            GetConfig();
                            m_attributes.B = rawData;
                            // The stream's Ymn() serves as the length.
                            ParseStream(fs, (long)fs.Ymn());
                        }
                        break;
                    case ACTION_DUMP:
                        // The output file name comes from the top-level part's B.
                        fs2 = new global::StreamWrapper(new FileOutputSink(StringUtil.nR(m_attributes.B)));

                        WriteMessage(fs2);
                        break;
                    case ACTION_DUMP_MEM:
                        fs2 = new ByteAccumulator();

                        WriteMessage(fs2);
                        // B is overwritten with the whole written message.
                        m_attributes.B = ((ByteAccumulator)fs2).F();
                        break;
                    case ACTION_DUMP_STREAM:
                        fs2 = m_outStream;

                        WriteMessage(fs2);
                        break;
                    case ACTION_CLEAR:
                        GetConfig();
                        break;
                }
            }
            catch (IOException)
            {
                // IOException becomes PgpException 303; PgpExceptions thrown inside pass through
                // unchanged.
                throw new PgpException(303, "Could not open file.");
            }
            finally
            {
                // free all the streams
                if (fs != null && ACTION_LOAD_STREAM != t)
                {
                    // A caller-supplied input stream is not flushed; flush errors are swallowed.
                    try
                    {
                        fs.Flush();
                    }
                    catch (IOException)
                    { /* ignore */}
                }
                if (fs2 != null)
                {
                    try
                    {
                        fs2.Flush();
                    }
                    catch (IOException)
                    { /* ignore */}
                }

                fs = null;
                fs2 = null;

                // Set even when the action threw, so a failed load still makes later decodes use
                // the load path.
                action = t;
                currentAction = 0;
            }
            return;
        }

        public virtual void RaiseProgress(int value, string name, byte[] data)
        { // parser specific events
            // value is -1 for top-level headers or the index the part takes in m_parts; name and
            // data are one header's name and value.
            if (callbacks != null)
                callbacks.Gu(value, name, data);
        }

        public virtual void RaisePercentProgress(int value)
        {
            // Called from ProgressStream with percentages between the start and end values given
            // to it.
            if (callbacks != null)
                callbacks.YYW(value);
        }

        public virtual void AddPart(Handler part)
        {
            // ParseStream adds boundary-delimited parts through this hook, but adds the top-level
            // part directly when there is no boundary.
            m_parts.Add(part);
        }
        /// <summary>
        /// Shared by all instances; CalculateMIMEHeader draws the generated boundary suffix from
        /// it.
        /// </summary>
        private static Random random = new System.Random();
    }
}
