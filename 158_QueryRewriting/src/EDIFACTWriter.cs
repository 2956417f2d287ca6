/*
 * Builds EDI output incrementally as nested levels (interchange, functional group, document,
 * segment, element, component, sub-component) and serializes each finished segment to a stream, an
 * in-memory buffer, or only to listeners. m_State records the innermost open level: 0 none, 1
 * interchange, 2 group, 3 document. StartInterchange, StartFunctionalGroup and StartDocument first
 * close any open level at or below their own through closeToLevel, and the Finish methods emit
 * trailer segments built from the saved headers and running counters. Element and component calls
 * fill m_CurrentSegment through position cursors, and writeSegment renders it in the layout picked
 * by VUa(), writes the bytes, reports them through m_ConnectionEvents and appends the configured
 * suffix. The stream is opened lazily by openStream when a level is started from state 0, and
 * closed by finnishStream.
 */
namespace QueryRewriting {
    /// <summary>
    /// Converter subclass that calls G(0) at construction and again after every base VUS call, so
    /// that setting holds even after the base method has run.
    /// </summary>
    internal sealed class EdifactToXmlConverter : EdiToXmlConverter {
        public EdifactToXmlConverter(object resource1, object resource2) : base(resource1, resource2) {
            G(0);
        }
        /// <summary>
        /// The base call comes first so that G(0) is applied last.
        /// </summary>
        public override void VUS() {
            base.VUS();
            G(0);
        }
    }
    /** This class writes a flat file containing EDI data to the provided
     * stream.
     */
    internal class EdiWriter : EdiHandlerBase {
        /// <summary>
        /// Line ending written after segments and raw text by writeSegmentSuffix: 0 writes nothing,
        /// 1 "\r", 2 "\n", any other value "\r\n". It can be changed only while no interchange is
        /// open.
        /// </summary>
        private int m_SegmentSuffix;
        /// <summary>
        /// Kept in the range 0 to 2 by setFileWriteMode. With 0, openStream refuses a file that
        /// EdiStrings.it reports for the name; with 2, CertFileWriter receives true as its second
        /// argument.
        /// </summary>
        private int m_FileWriteMode;
        /// <summary>
        /// Stops the UNA text from being written twice to the same target. It is cleared when the
        /// filename or stream changes and by resetWriter.
        /// </summary>
        private bool m_UNAadded;
        private int m_State;
        /// <summary>
        /// Level that was open before StartDocument. FinishDocument restores it, so a document
        /// opened straight inside an interchange returns to state 1 rather than 2.
        /// </summary>
        private int m_PreviousState;
        /// <summary>
        /// Groups in the current interchange. The interchange trailer uses it, and falls back to
        /// m_MessageCount when it is zero.
        /// </summary>
        private int m_FunctionalGroupCount;
        /// <summary>
        /// Documents counted since the last StartFunctionalGroup, including raw ones from
        /// WriteTransaction. It is passed to the group trailer.
        /// </summary>
        private int m_MessageCount;
        /// <summary>
        /// Segments in the current document. It starts at 1 when a document header is written, and
        /// each StartSegment and the trailer add one.
        /// </summary>
        private int m_SegmentCount;
        /// <summary>
        /// Running index stamped on each segment by beginSegment. It is reset only by
        /// resetTargetFields.
        /// </summary>
        private int m_SegmentPosition;
        /// <summary>
        /// Zero-based element slot being filled in m_CurrentSegment.
        /// </summary>
        private int m_DataElemPos;
        /// <summary>
        /// Component and sub-component cursors. They sit at -1 and are incremented before each
        /// write, so the first write lands at index 0.
        /// </summary>
        private int m_CompDataElemPos;
        private int m_SubCompPos;
        /// <summary>
        /// True between StartElement and EndElement. It decides whether EndElement advances and
        /// whether StartRepetition steps back.
        /// </summary>
        private bool m_ElementStarted;
        /// <summary>
        /// Names of the loops open in the current document, recreated by StartDocument. EndLoop
        /// removes the last entry.
        /// </summary>
        private AssertionList m_LoopStack;
        /// <summary>
        /// Segment being built, or null when nothing is pending. writeSegment always clears it.
        /// </summary>
        private EdiSegment m_CurrentSegment;
        /// <summary>
        /// Header segments kept so their trailers can be built from them. registerHeaderSegment
        /// recognizes them by reference.
        /// </summary>
        private EdiSegment m_InterchangeHeader;
        private EdiSegment m_GroupHeader;
        private EdiSegment m_TransactionHeader;
        /// <summary>
        /// Schema found for the open document. When it is null, StartSegment builds segments
        /// without a definition.
        /// </summary>
        private TransactionSchema m_TransactionSchema;
        private bool m_IncludeUNA;
        private bool m_TransactionOnly;
        private bool m_IncludeEmptyElements;
        private bool m_ExpandQualifier;
        private string m_agency;
        private string m_pEncoding;
        private bool m_CrossFieldValidation;
        private bool m_DoFieldValidation;
        /// <summary>
        /// When set and neither a filename nor a stream is given, openStream creates no buffer, so
        /// bytes go only to notifyDataWritten.
        /// </summary>
        private bool m_SuppressMemoryOutput;
        /// <summary>
        /// Copied from the Rle syntax's V in StartInterchange for layout 6, and passed to the XML
        /// writer when a loop starts.
        /// </summary>
        private string m_LoopTypeAttribute = "";
        private string m_OutputFilename = "";
        /// <summary>
        /// Collects the contents of an in-memory ByteBuffer3 stream when getOutputData or
        /// finnishStream reads it.
        /// </summary>
        private TextBuffer m_OutputData = new TextBuffer();
        private CipherStream m_Stream = null;
        /// <summary>
        /// When true, finnishStream closes and drops the stream after flushing it. When false, the
        /// stream is only flushed.
        /// </summary>
        private bool m_OwnsStream = false;
        /// <summary>
        /// Receiver for errors, events and written bytes. When it is null, those notifications are
        /// dropped.
        /// </summary>
        private RDO m_ConnectionEvents = null;
        private XmlPayloadWriter m_XmlWriter = null;
        private bool m_CloseStreamAfterInterchange = false;
        /// <summary>
        /// resource1 is kept only when it is an RDO. It must be stored before resetWriter, because
        /// resetWriter builds the XmlPayloadWriter from m_ConnectionEvents. The option defaults are
        /// set afterwards and are not touched by resetWriter.
        /// </summary>
        public EdiWriter(object resource1, object resource2) : base(resource2) {
            bool ch = null == resource1 || !(resource1 is RDO);
            if (!ch) {
                m_ConnectionEvents = (RDO)resource1;
            }
            resetWriter();
            m_pEncoding = "ascii";
            m_IncludeUNA = true;
            m_TransactionOnly = false;
            m_IncludeEmptyElements = true;
            m_ExpandQualifier = false;
            m_agency = "UN";
            m_CrossFieldValidation = false;
            m_DoFieldValidation = false;
            m_CloseStreamAfterInterchange = false;
            m_SuppressMemoryOutput = false;
        }
        /// <summary>
        /// A true argument finishes any open levels and the stream. Any exception raised while
        /// doing so is caught and not rethrown.
        /// </summary>
        public override void VVT(bool input) {
            try {
                bool ch = !input;
                if (!ch) {
                    finnishStream();
                }
            } catch (System.Exception) {
            }
        }
        public bool getCrossFieldValidationEnabled() {
            bool rstrResult = m_CrossFieldValidation;
            return rstrResult;
        }
        public void setCrossFieldValidationEnabled(bool input) {
            m_CrossFieldValidation = input;
        }
        public bool getFieldDatatypeValidationEnabled() {
            bool rstrResult = m_DoFieldValidation;
            return rstrResult;
        }
        public void setFieldDatatypeValidationEnabled(bool input) {
            m_DoFieldValidation = input;
        }
        public int getFileWriteMode() {
            int rstrResult = this.m_FileWriteMode;
            return rstrResult;
        }
        public void setFileWriteMode(int input) {
            this.m_FileWriteMode = input;
            // Values outside 0 to 2 fall back to 0. For example, 5 and -1 both become 0.
            bool ch = this.m_FileWriteMode >= 0 && !(this.m_FileWriteMode > 2);
            if (!ch) {
                this.m_FileWriteMode = 0;
            }
        }
        public bool getTransactionOnly() {
            bool rstrResult = m_TransactionOnly;
            return rstrResult;
        }
        public void setTransactionOnly(bool input) {
            m_TransactionOnly = input;
        }
        public bool getIncludeEmptyElements() {
            bool rstrResult = m_IncludeEmptyElements;
            return rstrResult;
        }
        public void setIncludeEmptyElements(bool input) {
            m_IncludeEmptyElements = input;
        }
        public bool getExpandQualifierValues() {
            bool rstrResult = m_ExpandQualifier;
            return rstrResult;
        }
        public void setExpandQualifierValues(bool input) {
            m_ExpandQualifier = input;
        }
        public string getUNH2ControllingAgency() {
            string rstrResult = this.m_agency;
            return rstrResult;
        }
        public void setUNH2ControllingAgency(string input) {
            this.m_agency = input;
        }
        public string getEncoding() {
            string rstrResult = m_pEncoding;
            return rstrResult;
        }
        public void setEncoding(string input) {
            m_pEncoding = input;
        }
        public string getOutputFilename() {
            string rstrResult = this.m_OutputFilename;
            return rstrResult;
        }
        /** 
         * Sets the location on disk to write the EDI file being processed.
         *
         * @param input
         */
        public void setOutputFilename(string input) {
            this.m_OutputFilename = input;
            // A new target gets its own UNA, so the once-per-target flag is cleared.
            m_UNAadded = false;
        }
        public int getSegmentSuffix() {
            int rstrResult = m_SegmentSuffix;
            return rstrResult;
        }
        public void setSegmentSuffix(int input) {
            // Ignored without error once an interchange is open (state not 0).
            bool ch = !(m_State == 0);
            if (!ch) {
                m_SegmentSuffix = input;
            }
        }
        public bool getIncludeUNA() {
            bool rstrResult = m_IncludeUNA;
            return rstrResult;
        }
        public void setIncludeUNA(bool input) {
            m_IncludeUNA = input;
        }
        /// <summary>
        /// Setting this to true suppresses the UNA text for the current target, because
        /// StartInterchange writes it only while the flag is false.
        /// </summary>
        public void setUNAAdded(bool input) {
            m_UNAadded = input;
        }
        public void setFormatOutput(bool input) {
            EdiFormatOptions formatSyntax;
            Rle xmlSyntax;
            // Passed to the EdiFormatOptions syntax for layout 2 or to the Rle syntax for layout
            // 6, and only when Vpn() returns a syntax object. Other layouts ignore it.
            bool ch = VUa() != 2 || Vpn() == null;
            if (!ch) {
                formatSyntax = (EdiFormatOptions)Vpn();
                formatSyntax.u(input);
            }
            ch = VUa() != 6 || Vpn() == null;
            if (!ch) {
                xmlSyntax = (Rle)Vpn();
                xmlSyntax.j(input);
            }
        }
        public byte[] getOutputData() {
            byte[] rstrResult;
            // For an in-memory stream, the buffered bytes are moved into m_OutputData first, so
            // the result includes output written before the interchange was finished.
            bool ch = m_Stream == null || !(m_Stream is ByteBuffer3);
            if (!ch) {
                this.m_OutputData.E(((ByteBuffer3)m_Stream).t());
            }
            rstrResult = this.m_OutputData.M();
            return rstrResult;
        }
        public bool getCloseStreamAfterInterchange() {
            bool rstrResult = m_CloseStreamAfterInterchange;
            return rstrResult;
        }
        public void setCloseStreamAfterInterchange(bool input) {
            m_CloseStreamAfterInterchange = input;
        }
        public void setSuppressMemoryOutput(bool input) {
            m_SuppressMemoryOutput = input;
        }
        public void Reset() {
            resetWriter();
        }
        /** 
         * Writes pending data to the stream.
         */
        public void Flush() {
            // The pending segment is serialized first so it reaches the stream before the VKO
            // call. An IOException is wrapped by EdiStrings.iS.
            bool ch = m_CurrentSegment == null;
            if (!ch) {
                writeSegment();
            }
            ch = m_Stream == null;
            if (!ch) {
                try {
                    m_Stream.VKO();
                } catch (System.IO.IOException validateException) {
                    throw EdiStrings.iS(validateException);
                }
            }
        }
        /** 
         * This method starts an interchange.
         */
        public void StartInterchange(string senderId) {
            EdiSyntax interchangeDef = Vpn();
            As4Exception error = null;
            // Any interchange still open is finished, trailers included, so state is 0 and
            // openStream will prepare a fresh target.
            closeToLevel(0);
            // For layout 6, the loop type attribute later used by StartLoop is captured here.
            bool ch = !(VUa() == 6);
            if (!ch) {
                m_LoopTypeAttribute = ((Rle)interchangeDef).V;
            }
            try {
                openStream();
                ch = VUa() == 2;
                if (!ch) {
                    // Outside layout 2, a segment delimiter of '\0' is rejected with error 1010
                    // unless a suffix is set or VpI() is positive. For example, delimiter '\0',
                    // suffix 0 and VpI() 0 throw.
                    ch = Vpp().k() != 0 || m_SegmentSuffix != 0 || interchangeDef.VpI() > 0;
                    if (!ch) {
                        throw new As4Exception(1010, "Suffix is required when segment delimiter is empty.");
                    }
                }
                interchangeDef.VlO(senderId);
                // The UNA text from the syntax is written once per target, and only when
                // IncludeUNA is on.
                ch = !m_IncludeUNA || m_UNAadded;
                if (!ch) {
                    m_UNAadded = true;
                    write(interchangeDef.Vpn());
                }
                // State moves to 1 before the header is begun, so later group and document calls
                // see an open interchange.
                m_State = 1;
                // The interchange header is created only when the syntax's Vpl() is true.
                // Otherwise the interchange has no header segment and, in turn, no saved header
                // for the trailer.
                ch = !interchangeDef.Vpl();
                if (!ch) {
                    m_InterchangeHeader = new EdiSegment();
                    interchangeDef.Vlw(m_InterchangeHeader);
                    beginSegment(m_InterchangeHeader);
                }
                m_FunctionalGroupCount = 0;
            } catch (As4Exception ex) {
                error = ex;
            } finally {
                ch = error == null;
                if (!ch) {
                    l(error.N(), error.t());
                }
            }
            ch = error == null;
            if (!ch) {
                throw error;
            }
        }
        /** 
         * This method starts a new functional group.
         */
        public void StartFunctionalGroup() {
            As4Exception XPi = null;
            EdiSyntax interchangeDef = Vpn();
            // Closes an open group or document, so groups never nest.
            closeToLevel(1);
            bool ch;
            try {
                openStream();
                // The pending segment is written unless there is none, or, in layout 5 at
                // interchange level, it has no elements (F() not above 0). In that case
                // beginSegment below replaces it without writing it.
                ch = null == m_CurrentSegment || m_State == 1 && 5 == VUa() && !(m_CurrentSegment.F() > 0);
                if (!ch) {
                    writeSegment();
                }
                m_State = 2;
                m_GroupHeader = new EdiSegment();
                interchangeDef.VlI(m_GroupHeader);
                beginSegment(m_GroupHeader);
                m_MessageCount = 0;
                // The message count restarts for each group, and the group count grows by one.
                m_FunctionalGroupCount++;
            } catch (As4Exception ex) {
                XPi = ex;
            } finally {
                ch = XPi == null;
                if (!ch) {
                    l(XPi.N(), XPi.t());
                }
            }
            ch = XPi == null;
            if (!ch) {
                throw XPi;
            }
        }
        /** 
         * This method starts a document.
         *
         * @param TransactionSetID  The ID of the document used for query for
         * schema.
         */
        public void StartDocument(string TransactionSetID) {
            As4Exception XPi = null;
            EdiSyntax interchangeDef = Vpn();
            // A document still open is finished, but an enclosing group or interchange stays open.
            closeToLevel(2);
            string str;
            bool ch;
            try {
                openStream();
                ch = null == m_CurrentSegment || m_State == 1 && 5 == VUa() && !(m_CurrentSegment.F() > 0);
                if (!ch) {
                    writeSegment();
                }
                // A missing schema is reported as error 1005 but does not stop the document.
                // Segments are then built through the schema-less branch of StartSegment.
                m_TransactionSchema = F(TransactionSetID);
                ch = null != m_TransactionSchema;
                if (!ch) {
                    str = "Could not find schema for transaction set " + TransactionSetID;
                    l(1005, str);
                }
                // Records whether the document sits directly in the interchange (1) or inside a
                // group (2).
                m_PreviousState = m_State;
                m_State = 3;
                ch = !interchangeDef.Vpe();
                if (!ch) {
                    m_TransactionHeader = new EdiSegment();
                    // The controlling agency is handed to the syntax object before yK builds the
                    // header: through Rlw when the syntax's Vpp() is 1, or through
                    // EdiFormatOptions when it is 2.
                    ch = !(interchangeDef.Vpp() == 1);
                    if (!ch) {
                        ((Rlw)interchangeDef).N(getUNH2ControllingAgency());
                    } else {
                        ch = !(interchangeDef.Vpp() == 2);
                        if (!ch) {
                            ((EdiFormatOptions)interchangeDef).k(getUNH2ControllingAgency());
                        }
                    }
                    interchangeDef.yK(m_TransactionSchema, TransactionSetID, m_TransactionHeader);
                    beginSegment(m_TransactionHeader);
                    // The header counts as the first segment of the document.
                    m_SegmentCount = 1;
                } else {
                    m_SegmentCount = 0;
                }
                m_MessageCount++;
                m_LoopStack = new AssertionList();
            } catch (As4Exception ex) {
                XPi = ex;
            } finally {
                ch = XPi == null;
                if (!ch) {
                    l(XPi.N(), XPi.t());
                }
            }
            ch = XPi == null;
            if (!ch) {
                throw XPi;
            }
        }
        /** 
         * This method creates a new segment with the specified name. This method
         * uses the schema to determine how to write the segment.
         *
         * @param SegmentName
         */
        public void StartSegment(string SegmentName) {
            // Same as the four-argument form with no group name, no loop name and
            // firstSegmentInGroup false.
            StartSegment(SegmentName, null, null, false);
        }
        /** 
         * This method creates a new segment with the specified name. This method
         * uses the schema to determine how to write the segment.
         *
         * @param SegmentName
         */
        public void StartSegment(string SegmentName, string groupName, string loopName, bool firstSegmentInGroup) {
            Rec curTransDef;
            EdiSegment curSegment;
            // TA1 may be started only at interchange level (state 1). Any other segment needs an
            // open document, unless firstSegmentInGroup is true.
            bool ch = !SegmentName.Equals("TA1");
            if (!ch) {
                ch = 1 == m_State;
                if (!ch) {
                    throw EdiStrings.ii("Cannot create a new TA1 segment before creating a interchange first.");
                }
            } else {
                ch = 3 == m_State ? true : firstSegmentInGroup;
                if (!ch) {
                    throw EdiStrings.ii("Cannot create a new segment before creating a transaction first.");
                }
            }
            ch = null == m_CurrentSegment;
            if (!ch) {
                writeSegment();
            }
            ch = null == m_TransactionSchema;
            if (!ch) {
                // Looks the segment up in the document schema first, then in the syntax through
                // VlR. Error ie is raised when neither knows the name.
                curTransDef = m_TransactionSchema.t(SegmentName);
                ch = null != curTransDef;
                if (!ch) {
                    curTransDef = Vpn().VlR(SegmentName);
                }
                ch = null != curTransDef;
                if (!ch) {
                    throw EdiStrings.ie(SegmentName);
                }
                curSegment = new EdiSegment();
                curSegment.x(curTransDef);
                // The group and loop names are attached only when EdiStrings.i returns false for
                // them.
                ch = EdiStrings.i(groupName);
                if (!ch) {
                    curSegment.B(groupName);
                }
                ch = EdiStrings.i(loopName);
                if (!ch) {
                    curSegment.Y(loopName);
                }
                beginSegment(curSegment);
            } else {
                curSegment = new EdiSegment();
                // Without a schema, the segment gets no definition, and B receives SegmentName
                // unless groupName passes the EdiStrings.i check.
                curSegment.B(EdiStrings.i(groupName) ? SegmentName : groupName);
                ch = EdiStrings.i(loopName);
                if (!ch) {
                    curSegment.Y(loopName);
                }
                beginSegment(curSegment);
            }
            // Every started segment counts toward the document trailer, TA1 included.
            m_SegmentCount++;
        }
        /** 
         * Writes the current segment to the stream.
         */
        public void EndSegment() {
            writeSegment();
        }
        /** 
         * This method finishes the current document.
         */
        public void FinishDocument() {
            // Pending data is written before the trailer so the trailer comes last.
            writeSegment();
            EdiSyntax interchangeDef = Vpn();
            // The trailer is built only inside an open document and when VpR() is true. The count
            // is incremented first so it includes the trailer. For example, a header and 3
            // segments give 4, and pI receives 5.
            bool ch = m_State != 3 || !interchangeDef.VpR();
            if (!ch) {
                m_SegmentCount++;
                m_CurrentSegment = new EdiSegment();
                interchangeDef.pI(m_TransactionSchema, m_TransactionHeader, m_CurrentSegment, m_SegmentCount);
                writeSegment();
            }
            m_TransactionSchema = null;
            m_TransactionHeader = null;
            // In TransactionOnly mode the whole output ends after one document. Otherwise control
            // returns to the level recorded by StartDocument.
            ch = !getTransactionOnly();
            if (!ch) {
                m_State = 0; /* Only one doc so just close the interchange too. */
                finnishStream();
            } else {
                m_State = m_PreviousState;
            }
        }
        /** 
         * This method finishes the current functional group.
         */
        public void FinishFunctionalGroup() {
            writeSegment();
            EdiSyntax interchangeDef;
            // An open document is finished first, and after that a group must be open, or the call
            // throws.
            bool ch = !(3 == m_State);
            if (!ch) {
                FinishDocument();
            }
            ch = 2 == m_State;
            if (!ch) {
                throw EdiStrings.ii("There is no open functional group");
            }
            interchangeDef = Vpn();
            // No group trailer is written when the syntax's Vpp() is 5. The trailer receives the
            // number of documents in the group.
            ch = interchangeDef.Vpp() == 5;
            if (!ch) {
                m_CurrentSegment = new EdiSegment();
                interchangeDef.yO(m_GroupHeader, m_CurrentSegment, m_MessageCount);
                writeSegment();
            }
            m_State = 1;
            m_GroupHeader = null;
        }
        /** 
         * This method finishes the current interchange.
         */
        public void FinishInterchange() {
            writeSegment();
            EdiSyntax interchangeDef;
            // Closes whatever is nested. A document inside a group is closed through
            // FinishFunctionalGroup, which finishes the document itself. A document directly in
            // the interchange is closed through FinishDocument alone.
            bool ch = !(2 == m_State);
            if (!ch) {
                FinishFunctionalGroup();
            } else {
                ch = !(3 == m_State);
                if (!ch) {
                    ch = !(2 == m_PreviousState);
                    if (!ch) {
                        FinishFunctionalGroup();
                    } else {
                        FinishDocument();
                    }
                }
            }
            interchangeDef = Vpn();
            // The interchange trailer needs state 1 and VpQ() to be true. Its count is the number
            // of groups, or the number of documents when no group was started. For example, 0
            // groups and 3 documents give 3, and 2 groups give 2.
            ch = m_State != 1 || !interchangeDef.VpQ();
            if (!ch) {
                m_CurrentSegment = new EdiSegment();
                interchangeDef.yd(m_InterchangeHeader, m_CurrentSegment, m_FunctionalGroupCount == 0 ? m_MessageCount : m_FunctionalGroupCount);
                writeSegment();
            }
            // The interchange header is dropped and the stream is flushed, and closed when owned.
            m_State = 0;
            m_InterchangeHeader = null;
            finnishStream();
        }
        public void setElementValue(string value, bool previousElement) {
            // With previousElement true, the value targets the element just completed, because
            // EndElement has already moved the cursor past it.
            int pos = previousElement ? m_DataElemPos - 1 : m_DataElemPos;
            EdiElement component = null;
            // When the slot is past the segment's element count or empty, IF creates it and the
            // element is read again before its value is set.
            bool ch = pos >= m_CurrentSegment.F();
            if (!ch) {
                component = m_CurrentSegment.o(pos);
            }
            ch = null != component;
            if (!ch) {
                m_CurrentSegment.IF(pos);
                /* try grabbing it again */
                component = m_CurrentSegment.o(pos);
            }
            component.Vyf(value);
        }
        /** 
         * This method starts a loop.
         *
         * @param name The name of the loop to create.
         */
        public void StartLoop(string name) {
            string loopElStr;
            Rle xmlSyntax;
            // Loops exist only inside an open document, and a pending segment is written first so
            // the loop marker follows it.
            bool ch = 3 == m_State;
            if (!ch) {
                throw EdiStrings.ii("Cannot start a loop before creating a transaction first.");
            }
            /* make sure we're not in the middle of writing a segment */
            ch = null == m_CurrentSegment;
            if (!ch) {
                writeSegment();
            }
            // The name is pushed even when it is "*", so EndLoop stays balanced. A name for which
            // C(name, "*") is 0 just produces no marker.
            m_LoopStack.Add(name);
            ch = 2 != VUa() || 0 == C(name, "*");
            if (!ch) {
                // Layout 2 emits the loop as an opening tag of text, followed by the segment
                // suffix through write.
                loopElStr = "<" + name + " type=\"Loop\">";
                write(loopElStr);
            }
            // Layout 6 writes the loop start through the shared XML writer, using the type
            // attribute captured at StartInterchange.
            ch = 6 != VUa() || 0 == C(name, "*");
            if (!ch) {
                xmlSyntax = (Rle)Vpn();
                xmlSyntax.B(m_XmlWriter);
                m_XmlWriter.mB();
                m_XmlWriter.L(m_LoopTypeAttribute, "Loop", 2);
                m_XmlWriter.F(name);
                m_XmlWriter.mz();
            }
        }
        /** 
         * This method ends the current loop.
         */
        public void EndLoop() {
            string loopname;
            // Throws when no loop is open, which also covers a document with no StartLoop calls.
            bool ch = !(0 == m_LoopStack.Count);
            if (!ch) {
                throw EdiStrings.ii("No loop need to end.");
            }
            ch = null == m_CurrentSegment;
            if (!ch) {
                writeSegment();
            }
            // The name is read through CollectionHelper.G before the last stack entry is removed.
            // It closes the same marker StartLoop opened for layouts 2 and 6.
            loopname = (string)CollectionHelper.G(m_LoopStack);
            m_LoopStack.RemoveAt(m_LoopStack.Count - 1);
            ch = 2 != VUa() || 0 == C(loopname, "*");
            if (!ch) {
                write("</" + loopname + ">");
            }
            ch = 6 != VUa() || 0 == C(loopname, "*");
            if (!ch) {
                m_XmlWriter.AW();
                m_XmlWriter.mq();
            }
        }
        public void WriteElementString(string value) {
            // StartElement closes any element left open, the value goes into the current slot, and
            // EndElement moves to the next slot.
            ensureSegmentStarted();
            StartElement();
            m_CurrentSegment.B(m_DataElemPos, value);
            EndElement();
        }
        public void SkipElement() {
            // Leaves the slot empty but still advances past it.
            ensureSegmentStarted();
            StartElement();
            EndElement();
        }
        public void SkipComponent() {
            ensureSegmentStarted();
            // Moves to the next component and resets the sub-component cursor, so the next
            // component write goes one index further.
            m_CompDataElemPos++;
            m_SubCompPos = -1;
        }
        public void StartElement() {
            ensureSegmentStarted();
            RBz elementDef;
            // Starting a new element closes one still open. Two StartElement calls in a row
            // therefore move to the next slot.
            bool ch = !m_ElementStarted;
            if (!ch) {
                EndElement();
            }
            elementDef = m_CurrentSegment.Ik(m_DataElemPos);
            // The check applies only to segments with a schema definition (M() not null).
            // Schema-less segments accept any position.
            ch = elementDef != null || m_CurrentSegment.M() == null;
            if (!ch) {
                throw new As4Exception(1010, "Transaction schema does not include a data element at position " + m_DataElemPos);
            }
            // The component cursors reset so the first component of this element goes to index 0.
            m_CompDataElemPos = -1;
            m_SubCompPos = -1;
            m_ElementStarted = true;
        }
        public void EndElement() {
            ensureSegmentStarted();
            bool ch = !m_ElementStarted;
            // The cursor advances only when an element is open, so extra EndElement calls do not
            // skip slots.
            if (!ch) {
                m_DataElemPos++;
                m_ElementStarted = false;
            }
        }
        public void StartRepetition() {
            ensureSegmentStarted();
            EdiSyntax syntax = Vpn();
            EdiElement element;
            // Repetition needs support from the syntax (Vpy) and a nonzero repetition delimiter.
            bool ch = syntax.Vpy();
            if (!ch) {
                throw new As4Exception(1010, "The current EDI standard/version does not support repeatable elements.");
            }
            ch = !(Vpp().h() == '\0');
            if (!ch) {
                throw new As4Exception(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
            }
            ch = !m_ElementStarted;
            // When no element is open, the cursor steps back to the element just ended. For
            // example, after WriteElementString into slot 2 the cursor is 3, and this moves it
            // back to 2.
            if (ch) {
                m_DataElemPos--;
            }
            element = m_CurrentSegment.o(m_DataElemPos);
            // kB starts a new repetition of that element, and the component cursors reset so its
            // components start again at index 0.
            element.kB();
            m_CompDataElemPos = -1;
            m_SubCompPos = -1;
        }
        /** 
         * This method will write the string as a new component. StartElement
         * must be called before adding the first component to a given element.
         */
        public void WriteComponentString(string s) {
            ensureSegmentStarted();
            // Needs an open element. The cursor is incremented before use, so the first call
            // writes component 0, and the sub-component cursor restarts for the new component.
            bool ch = m_ElementStarted;
            if (!ch) {
                throw new As4Exception(1010, "StartElement must be called before calling WriteComponentString.");
            }
            m_CurrentSegment.N(m_DataElemPos, m_CompDataElemPos = m_CompDataElemPos + 1, s);
            m_SubCompPos = -1;
        }
        /** 
         * This method will write the string as a new sub-component of the
         * current component.
         */
        public void WriteSubComponentString(string s) {
            ensureSegmentStarted();
            bool ch = m_ElementStarted;
            if (!ch) {
                throw new As4Exception(1010, "StartElement must be called before calling WriteComponentString.");
            }
            // Sub-components attach to the component written last, with their own cursor starting
            // at 0.
            m_CurrentSegment.N(m_DataElemPos, m_CompDataElemPos, m_SubCompPos = m_SubCompPos + 1, s);
        }
        /** 
         * Writes a complete transaction given as text.
         */
        public void WriteTransaction(string value) {
            writeSegment();
            // Raw text cannot be inserted while a built document is open. The state is left
            // unchanged and the text counts as one more document.
            bool ch = !(3 == m_State);
            if (!ch) {
                throw EdiStrings.ii("Cannot write a new transaction until the previous one has been closed.");
            }
            m_TransactionSchema = null;
            m_TransactionHeader = null;
            // The text goes through write, so the segment suffix is appended after it.
            write(value);
            m_MessageCount++;
        }
        /** 
         * This method will set a data stream used for writing. A filename is not
         * needed if a data stream is specified.
         */
        public void setOutputStream(CipherStream input) {
            // A caller-supplied stream is closed after the interchange only if
            // CloseStreamAfterInterchange is set (see openStream). The UNA flag is cleared for the
            // new target.
            m_Stream = input;
            m_UNAadded = false;
        }
        public void writeFunctionalGroupTag(bool value) {
            // Acts only in layout 2. A non-empty pending segment is written first, so the tag
            // lands after it.
            bool ch = !(2 == VUa());
            if (!ch) {
                ch = null == m_CurrentSegment || !(m_CurrentSegment.F() > 0);
                if (!ch) {
                    writeSegment();
                }
                write("<" + (value ? "FunctionalGroup" : "/FunctionalGroup") + ">");
            }
        }
        protected internal override string VVU(ConfigReader2 resource1) {
            // Each named option is read when resource1.q() is true and returned as text; otherwise
            // the option is set and "" is returned. Booleans print as "True" or "False". Unmatched
            // names go to the base class.
            bool ch = !resource1.k("ElementDelimiter");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getElementDelimiter();
                }
                // Delimiter setters silently ignore changes while an interchange is open.
                setElementDelimiter(v(resource1));
                return "";
            }
            ch = !resource1.k("SegmentDelimiter");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getSegmentDelimiter();
                }
                setSegmentDelimiter(x(resource1, true));
                return "";
            }
            ch = !resource1.k("ComponentDelimiter");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getComponentDelimiter();
                }
                setComponentDelimiter(v(resource1));
                return "";
            }
            ch = !resource1.k("ReleaseChar");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getReleaseChar();
                }
                setReleaseChar(v(resource1));
                return "";
            }
            ch = !resource1.k("RepetitionChar");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getRepetitionChar();
                }
                setRepetitionChar(v(resource1));
                return "";
            }
            ch = !resource1.k("IncludeUNA");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + this.getIncludeUNA();
                }
                setIncludeUNA(resource1.W());
                return "";
            }
            ch = !resource1.k("EdifactSyntaxVersion");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    // Only the layout 1 syntax stores a version; other layouts report "1" and
                    // ignore writes.
                    return getSyntaxVersion();
                }
                setSyntaxVersion(resource1.k());
                return "";
            }
            ch = !resource1.k("SegmentSuffix");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getSegmentSuffix();
                }
                this.setSegmentSuffix(resource1.E());
                return "";
            }
            ch = !resource1.k("encoding");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return this.getEncoding();
                }
                setEncoding(resource1.k());
                return "";
            }
            ch = !resource1.k("CloseStreamAfterInterchange");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getCloseStreamAfterInterchange();
                }
                setCloseStreamAfterInterchange(resource1.W());
                return "";
            }
            ch = !resource1.k("CrossFieldValidationEnabled");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + this.getCrossFieldValidationEnabled();
                }
                setCrossFieldValidationEnabled(resource1.W());
                return "";
            }
            ch = !resource1.k("FieldDatatypeValidationEnabled");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + this.getFieldDatatypeValidationEnabled();
                }
                this.setFieldDatatypeValidationEnabled(resource1.W());
                return "";
            }
            ch = !resource1.k("TransactionOnly");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getTransactionOnly();
                }
                setTransactionOnly(resource1.W());
                return "";
            }
            ch = !resource1.k("IncludeEmptyElements");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getIncludeEmptyElements();
                }
                setIncludeEmptyElements(resource1.W());
                return "";
            }
            ch = !resource1.k("ExpandQualifierValues");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return "" + getExpandQualifierValues();
                }
                setExpandQualifierValues(resource1.W());
                return "";
            }
            ch = !resource1.k("UNH2ControllingAgency");
            if (!ch) {
                ch = !resource1.q();
                if (!ch) {
                    return getUNH2ControllingAgency();
                }
                this.setUNH2ControllingAgency(resource1.k());
                return "";
            }
            return base.VVU(resource1);
        }
        /** 
         * This method writes the element with its components and sets its value.
         * 
         * @param singletonQual The element to write.
         * @param qValue The value to write at the element.
         */
        public void WriteDataElement(EdiElement singletonQual, string qValue) {
            Rec segment = m_CurrentSegment.M();
            RBz curDataElementDef = singletonQual.o();
            RBz existingDataElementDef;
            int maxValue, maxValue2;
            RDs addSec;
            int secIdx;
            RDM metMem;
            bool isSel;
            int comp;
            RDM cur;
            // When both definitions are known, the cursor moves forward until the slot's
            // definition matches the element. For example, at slot 1 with a match at slot 3 it
            // moves to 3 and leaves slots 1 and 2 empty. Running past D() slots throws.
            bool ch = null == curDataElementDef || null == segment;
            if (!ch) {
                existingDataElementDef = m_CurrentSegment.Ik(m_DataElemPos);
                while (!existingDataElementDef.VyQ(curDataElementDef)) {
                    m_DataElemPos++;
                    ch = m_DataElemPos < segment.D();
                    if (!ch) {
                        throw EdiStrings.ie(singletonQual.k());
                    }
                    existingDataElementDef = m_CurrentSegment.Ik(m_DataElemPos);
                }
            }
            // z() selects the composite path, which writes components and sub-components inside
            // one StartElement and EndElement pair.
            ch = !singletonQual.z();
            if (!ch) {
                // L() is the repetition count. VyX selects each repetition, and repetitions after
                // the first begin with StartRepetition. A count of 0 or less writes the element
                // once.
                maxValue = singletonQual.L();
                ch = maxValue <= 0;
                if (!ch) {
                    StartElement();
                    for (maxValue2 = 0; maxValue2 < maxValue; maxValue2++) {
                        singletonQual.VyX(maxValue2);
                        ch = maxValue2 <= 0;
                        if (!ch) {
                            StartRepetition();
                        }
                        addSec = singletonQual.G();
                        // With no member list, or an empty one, the element is written as a single
                        // component from u().
                        ch = addSec != null && addSec.N() > 0;
                        if (!ch) {
                            WriteComponentString(singletonQual.u());
                        } else {
                            for (secIdx = 0; secIdx < addSec.N(); secIdx++) {
                                metMem = addSec.x(secIdx);
                                // For a member where Y() is true, an empty component is written,
                                // followed by sub-components: the member's own value when L() is
                                // not positive, otherwise each child's value.
                                isSel = metMem.Y();
                                WriteComponentString(isSel ? "" : metMem.j());
                                ch = !isSel;
                                if (!ch) {
                                    ch = metMem.L() > 0;
                                    if (!ch) {
                                        WriteSubComponentString(metMem.j());
                                    } else {
                                        for (comp = 0; comp < ((RDs)metMem).N(); comp++) {
                                            cur = metMem.x(comp);
                                            WriteSubComponentString(cur.j());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    EndElement();
                } else {
                    StartElement();
                    addSec = singletonQual.G();
                    ch = addSec != null && addSec.N() > 0;
                    if (!ch) {
                        WriteComponentString(singletonQual.u());
                    } else {
                        for (secIdx = 0; secIdx < addSec.N(); secIdx++) {
                            metMem = addSec.x(secIdx);
                            isSel = metMem.Y();
                            WriteComponentString(isSel ? "" : metMem.j());
                            ch = !isSel;
                            if (!ch) {
                                ch = metMem.L() > 0;
                                if (!ch) {
                                    WriteSubComponentString(metMem.j());
                                } else {
                                    for (comp = 0; comp < ((RDs)metMem).N(); comp++) {
                                        cur = metMem.x(comp);
                                        WriteSubComponentString(cur.j());
                                    }
                                }
                            }
                        }
                    }
                    EndElement();
                }
            } else {
                maxValue = singletonQual.L();
                ch = maxValue <= 0;
                if (!ch) {
                    // Simple elements write one value per repetition. StartRepetition steps back
                    // onto the element just ended, so WriteElementString fills the same slot
                    // again.
                    for (maxValue2 = 0; maxValue2 < maxValue; maxValue2++) {
                        singletonQual.VyX(maxValue2);
                        ch = maxValue2 <= 0;
                        if (!ch) {
                            StartRepetition();
                        }
                        WriteElementString(singletonQual.u());
                    }
                } else {
                    WriteElementString(singletonQual.u());
                }
            }
            // After EndElement the cursor is one past the element just written, so previousElement
            // true puts qValue on that element.
            this.setElementValue(qValue, true);
        }
        private void resetWriter() {
            // Clears the filename, write mode, suffix and counters, and closes any stream, a
            // caller's included, ignoring IOException. Options set in the constructor keep their
            // values.
            m_SegmentSuffix = 0;
            this.m_FileWriteMode = 0;
            m_UNAadded = false;
            m_PreviousState = 0;
            m_TransactionSchema = null;
            m_LoopStack = null;
            this.m_OutputFilename = "";
            this.m_OutputData.v();
            this.M(0);
            resetTargetFields();
            bool ch = null == m_Stream;
            if (!ch) {
                try {
                    m_Stream.VKd();
                } catch (System.IO.IOException) {
                }
                m_Stream = null;
            }
            // A fresh XML writer bound to the event sink replaces the old one on each reset.
            m_XmlWriter = new XmlPayloadWriter(m_ConnectionEvents, edu);
        }
        /// <summary>
        /// Per-output counters and cursors. openStream calls this at the start of each interchange
        /// opened from state 0; it does not touch m_LoopStack or m_PreviousState.
        /// </summary>
        private void resetTargetFields() {
            m_State = 0;
            m_SegmentPosition = 0;
            m_SegmentCount = 0;
            m_FunctionalGroupCount = 0;
            m_MessageCount = 0;
            m_CurrentSegment = null;
            m_GroupHeader = null;
            m_InterchangeHeader = null;
            m_TransactionHeader = null;
            m_DataElemPos = 0;
            m_CompDataElemPos = 0;
            m_SubCompPos = 0;
            m_ElementStarted = false;
        }
        protected internal char getComponentDelimiter() {
            char rstrResult = Vpp().s();
            return rstrResult;
        }
        protected internal void setComponentDelimiter(char value) {
            // Delimiters can change only while no interchange is open, so one interchange never
            // mixes them.
            bool ch = !(0 == m_State);
            if (!ch) {
                Vpp().v(value);
            }
        }
        protected internal char getElementDelimiter() {
            char rstrResult = Vpp().W();
            return rstrResult;
        }
        protected internal void setElementDelimiter(char value) {
            bool ch = !(0 == m_State);
            if (!ch) {
                Vpp().u(value);
            }
        }
        protected internal char getSegmentDelimiter() {
            char rstrResult = Vpp().k();
            return rstrResult;
        }
        protected internal void setSegmentDelimiter(char value) {
            bool ch = !(0 == m_State);
            if (!ch) {
                Vpp().L(value);
            }
        }
        protected internal char getRepetitionChar() {
            char rstrResult = Vpp().h();
            return rstrResult;
        }
        protected internal void setRepetitionChar(char value) {
            bool ch = !(0 == m_State);
            if (!ch) {
                Vpp().N(value);
            }
        }
        protected internal char getReleaseChar() {
            char rstrResult = Vpp().L();
            return rstrResult;
        }
        protected internal void setReleaseChar(char value) {
            bool ch = !(0 == m_State);
            if (!ch) {
                Vpp().r(value);
            }
        }
        private string getSyntaxVersion() {
            string retVal;
            // Layout 1 reads the version from its Rlw syntax; any other layout returns "1".
            bool ch = !(1 == VUa());
            if (!ch) {
                retVal = ((Rlw)Vpn()).i();
            } else {
                retVal = "1";
            }
            return retVal;
        }
        private void setSyntaxVersion(string value) {
            bool ch = !(1 == VUa());
            if (!ch) {
                ((Rlw)Vpn()).i(value);
            }
        }
        private void openStream() {
            // Acts only when nothing is open. Later Start calls within the same interchange reuse
            // the stream.
            bool ch = 0 == m_State;
            if (ch) {
                // With a filename, FileWriteMode 0 and EdiStrings.it true for the name, error 306
                // is raised before anything is created.
                ch = this.m_OutputFilename.Length <= 0 || this.getFileWriteMode() != 0 || !EdiStrings.it(this.m_OutputFilename);
                if (!ch) {
                    throw new As4Exception(306, "File \"" + this.m_OutputFilename + "\" exists and FileWriteMode is not set to overwrite or append.");
                }
                resetTargetFields();
                m_OwnsStream = false;
                // An existing stream is kept, and owned only when CloseStreamAfterInterchange is
                // set. Otherwise a file is opened, or an in-memory buffer unless output to memory
                // is suppressed. The writer owns whatever it creates.
                ch = !(null == m_Stream);
                if (!ch) {
                    ch = this.m_OutputFilename.Length <= 0;
                    if (!ch) {
                        try {
                            m_Stream = new CertFileWriter(this.m_OutputFilename, 2 == this.getFileWriteMode());
                        } catch (System.IO.FileNotFoundException e) {
                            throw new As4Exception(306, "An I/O exception has occurred: " + As4Exception.t(e));
                        }
                    } else {
                        ch = m_SuppressMemoryOutput;
                        if (!ch) {
                            m_Stream = new ByteBuffer3();
                        }
                    }
                    m_OwnsStream = true;
                } else {
                    m_OwnsStream = m_CloseStreamAfterInterchange;
                }
            }
        }
        private void finnishStream() {
            // Closes open levels first. When called from FinishInterchange the state is already 0,
            // so nothing is re-entered.
            closeToLevel(0);
            try {
                bool ch = null == m_Stream;
                if (!ch) {
                    // The stream is always flushed, but closed only when owned, and an in-memory
                    // buffer's bytes are saved to m_OutputData before it is closed.
                    m_Stream.VKO();
                    ch = !m_OwnsStream;
                    if (!ch) {
                        ch = !(m_Stream is ByteBuffer3);
                        if (!ch) {
                            this.m_OutputData.E(((ByteBuffer3)m_Stream).t());
                        }
                        m_Stream.VKd();
                        m_Stream = null;
                    }
                }
            } catch (System.IO.IOException) {
                throw new As4Exception(306, "Error writing data.");
            }
        }
        private void closeToLevel(int level) {
            // Each pass finishes the innermost level and lowers m_State. For example, level 0 from
            // state 3 finishes the document, then the group, then the interchange.
            while (m_State > level) {
                closeCurrentLevel();
            }
        }
        private void ensureSegmentStarted() {
            bool ch = !(m_CurrentSegment == null);
            if (!ch) {
                throw new As4Exception(1010, "A new segment must be started before writing elements or components to it.");
            }
        }
        private void closeCurrentLevel() {
            writeSegment();
            // Level 1 is closed through FinishInterchange, which also finishes the stream.
            switch (m_State) {
            case 1:
                FinishInterchange();
                break;
            case 2:
                FinishFunctionalGroup();
                break;
            case 3:
                FinishDocument();
                break;
            }
        }
        /** 
         * Writes the current segment to the output and clears it.
         */
        private void writeSegment() {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            string suffix = "";
            EdiFormatOptions formatSyntax = null;
            Rle xmlSyntax = null;
            int headerFlag = 0;
            try {
                byte[] data;
                bool ch = m_CurrentSegment == null;
                if (!ch) {
                    // Header segments are passed to the syntax before serialization.
                    registerHeaderSegment();
                    // Validation runs only when VUX() is nonzero: the datatype flag is applied
                    // first, then t, and Iv when cross-field validation is on.
                    ch = VUX() == 0;
                    if (!ch) {
                        m_CurrentSegment.F(this.getFieldDatatypeValidationEnabled());
                        m_CurrentSegment.t(this, true);
                        ch = !this.getCrossFieldValidationEnabled();
                        if (!ch) {
                            m_CurrentSegment.Iv(this);
                        }
                    }
                    // Layout 2 builds the suffix string and passes it to the formatter along with
                    // the empty-element and qualifier options.
                    ch = !(VUa() == 2);
                    if (!ch) {
                        ch = !(m_SegmentSuffix == 1);
                        if (!ch) {
                            suffix = "\r";
                        } else {
                            ch = !(m_SegmentSuffix == 2);
                            if (!ch) {
                                suffix = "\n";
                            } else {
                                ch = m_SegmentSuffix == 0;
                                if (!ch) {
                                    suffix = "\r\n";
                                }
                            }
                        }
                        formatSyntax = (EdiFormatOptions)Vpn();
                        formatSyntax.D(Vpd());
                        formatSyntax.L(m_CurrentSegment, suffix, getIncludeEmptyElements(), getExpandQualifierValues(), output);
                    } else {
                        ch = !(VUa() == 6);
                        if (!ch) {
                            xmlSyntax = (Rle)Vpn();
                            // Layout 6 renders through the Rle syntax into the shared XML writer.
                            xmlSyntax.j(m_CurrentSegment, getIncludeEmptyElements(), getExpandQualifierValues(), output, m_XmlWriter);
                        } else {
                            // In layout 5, a segment named FHS at interchange level, BHS at group
                            // level or MSH at document level is written with header flag 1. Every
                            // other segment uses 0.
                            ch = VUa() == 5
                                && (m_State == 1 && EdiStrings.i(m_CurrentSegment.o(), "FHS")
                                    || m_State == 2 && EdiStrings.i(m_CurrentSegment.o(), "BHS")
                                    || m_State == 3 && EdiStrings.i(m_CurrentSegment.o(), "MSH"));
                            if (ch) {
                                headerFlag = 1;
                            }
                            m_CurrentSegment.B(Vpp(), headerFlag, getIncludeEmptyElements(), output);
                        }
                    }
                    // Text is encoded with the configured encoding. Listeners are notified even
                    // when no stream exists.
                    data = StringHelper.NN(output.ToString(), this.getEncoding());
                    ch = m_Stream == null;
                    if (!ch) {
                        m_Stream.VOw(data);
                    }
                    notifyDataWritten(data);
                    m_CurrentSegment = null;
                    // Every layout except 6 follows the segment with the suffix from
                    // writeSegmentSuffix.
                    ch = VUa() == 6;
                    if (!ch) {
                        writeSegmentSuffix();
                    }
                }
            } catch (System.IO.IOException validateException) {
                throw EdiStrings.iS(validateException);
            } finally {
                // Runs even on failure, so a segment that fails to write is dropped and the
                // cursors are ready for the next one.
                m_CurrentSegment = null;
                m_DataElemPos = 0;
                m_CompDataElemPos = -1;
                m_SubCompPos = -1;
            }
        }
        private void registerHeaderSegment() {
            // Headers are matched by reference against the three saved header segments.
            bool ch = m_CurrentSegment != m_InterchangeHeader && m_CurrentSegment != m_GroupHeader && m_CurrentSegment != m_TransactionHeader;
            if (!ch) {
                Vpn().Vlb(m_CurrentSegment);
            }
        }
        private void beginSegment(EdiSegment value) {
            m_CurrentSegment = value;
            m_SubCompPos = -1;
            m_CompDataElemPos = -1;
            m_DataElemPos = 0;
            m_ElementStarted = false;
            // Stamps the running position and then increments it, so the first segment gets 0.
            value.k(m_SegmentPosition++);
        }
        private void write(string value) {
            byte[] data = StringHelper.NN(value, this.getEncoding());
            this.write(data, 0, data.Length);
        }
        private void write(byte[] values, int offset, int count) {
            try {
                // Null or empty input writes nothing and adds no suffix. Otherwise the bytes are
                // reported even without a stream, and the suffix follows.
                bool ch = values == null || !(count > 0);
                if (!ch) {
                    ch = m_Stream == null;
                    if (!ch) {
                        m_Stream.pp(values, offset, count);
                    }
                    notifyDataWritten(values);
                    writeSegmentSuffix();
                }
            } catch (System.IO.IOException validateException) {
                throw EdiStrings.iS(validateException);
            }
        }
        private void writeSegmentSuffix() {
            byte[] curDocRows;
            // Same mapping as writeSegment uses for layout 2. A suffix of 0 returns without
            // writing or notifying.
            bool ch = !(1 == m_SegmentSuffix);
            if (!ch) {
                curDocRows = StringHelper.NN("\r", this.getEncoding());
            } else {
                ch = !(2 == m_SegmentSuffix);
                if (!ch) {
                    curDocRows = StringHelper.NN("\n", this.getEncoding());
                } else {
                    ch = 0 == m_SegmentSuffix;
                    if (!ch) {
                        curDocRows = StringHelper.NN("\r\n", this.getEncoding());
                    } else {
                        return;
                    }
                }
            }
            ch = m_Stream == null;
            if (!ch) {
                m_Stream.VOw(curDocRows);
            }
            notifyDataWritten(curDocRows);
        }
        /// <summary>
        /// Errors go to the event sink when one was given to the constructor.
        /// </summary>
        public override void l(int code, string reason) {
            bool ch = m_ConnectionEvents == null;
            if (!ch) {
                m_ConnectionEvents.l(code, reason);
            }
        }
        public override void l(int exitCode, string reasonForExit, int processId, string output1, string output2, string output3, string output4, int code1, int code2, int code3) {
            // Forwards output1, output3 and output4 as the three outputs, with code1. output2,
            // code2 and code3 are not passed on.
            raiseEvent(exitCode, reasonForExit, processId, output1, output3, output4, code1);
        }
        public virtual void raiseEvent(int exitCode, string reasonForExit, int processId, string output1, string output2, string output3, int code1) {
            bool ch = m_ConnectionEvents == null;
            if (!ch) {
                m_ConnectionEvents.b(exitCode, reasonForExit, processId, output1, output2, output3, code1);
            }
        }
        /// <summary>
        /// Every byte block written, segment or suffix, is reported here, whether or not a stream
        /// exists.
        /// </summary>
        public virtual void notifyDataWritten(byte[] fields) {
            bool ch = m_ConnectionEvents == null;
            if (!ch) {
                m_ConnectionEvents.VlV(fields);
            }
        }
    }
    /// <summary>
    /// Writer variant whose constructor calls Vye(1) after the base constructor has run resetWriter
    /// and set its defaults.
    /// </summary>
    internal sealed class LegacyEdiWriter : EdiWriter {
        public LegacyEdiWriter(object resource1, object resource2) : base(resource1, resource2) {
            Vye(1);
        }
    }
}
