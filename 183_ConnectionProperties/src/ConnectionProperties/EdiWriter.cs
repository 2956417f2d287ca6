/*
 * Writes an EDI document one segment at a time while tracking how deeply it is nested: state 0
 * means nothing is open, 1 an interchange, 2 a group and 3 a transaction. The Open methods first
 * close any deeper level through CloseTo, then ask the standard returned by OB() to build a header
 * segment. The Close methods write trailers that carry the group, transaction and segment counts,
 * then restore the outer level. Element and component writers fill currentSegment through
 * elementIndex, componentIndex and subComponentIndex, which BeginSegment and FlushSegment reset.
 * FlushSegment encodes the segment according to g() and sends the bytes to the output stream and
 * to the listener.
 */
using System;
using System.IO;
using System.Text;

namespace ConnectionProperties
{
    internal class EdiWriter : EdiWriterBase
    {
        /// <summary>
        /// Suffix written after each segment and each block of text: 0 writes nothing, 1 writes
        /// "\r", 2 writes "\n", and any other value writes "\r\n".
        /// </summary>
        private int lineEnding;
        /// <summary>
        /// Kept between 0 and 2. Mode 0 refuses a file for which EdiHelper.c returns true, and mode
        /// 2 passes true as the second argument when the FileWriter is created.
        /// </summary>
        private int fileWriteMode;
        /// <summary>
        /// Makes the Yld() header text appear at most once per target. SetFileName and ResetAll
        /// clear it.
        /// </summary>
        private bool headerWritten;
        /// <summary>
        /// Nesting level: 0 means nothing is open, 1 interchange, 2 group, 3 transaction. Delimiter
        /// and suffix setters take effect only at 0.
        /// </summary>
        private int state;
        /// <summary>
        /// Level that CloseTransaction restores. It can be 0 when a transaction is opened with no
        /// interchange or group around it.
        /// </summary>
        private int stateBeforeTransaction;
        private int groupCount;
        private int transactionCount;
        /// <summary>
        /// Segments in the current transaction, counting the header. CloseTransaction adds one more
        /// for the trailer and passes the total to the standard.
        /// </summary>
        private int segmentCount;
        /// <summary>
        /// Running number that BeginSegment gives each segment. Only ResetState sets it back to 0,
        /// so it spans the whole document.
        /// </summary>
        private int segmentIndex;
        private int elementIndex;
        private int componentIndex;
        private int subComponentIndex;
        private bool elementOpen;
        /// <summary>
        /// Names of the open loops, used as a stack. Each OpenTransaction creates a new list, and
        /// ResetAll sets it to null.
        /// </summary>
        private ObjectList loops;
        private EdiSegment currentSegment;
        private EdiSegment interchangeHeader;
        private EdiSegment groupHeader;
        private EdiSegment transactionHeader;
        private TransactionSchema transactionSchema;
        private bool includeUna;
        private bool transactionOnly;
        private bool includeEmptyElements;
        private bool expandQualifierValues;
        private string controllingAgency;
        private string encoding;
        private bool crossFieldValidation;
        private bool fieldDatatypeValidation;
        private bool noDefaultStream;
        private string xmlNamespace = "";
        private string fileName = "";
        /// <summary>
        /// Receives the contents of an owned ByteBuffer when FinishOutput closes it.
        /// </summary>
        private LogMessageBuilder outputBuffer = new LogMessageBuilder();
        private DataStream outputStream = null;
        /// <summary>
        /// True when FinishOutput should close outputStream and drop it. For a stream that already
        /// exists, CloseStreamAfterInterchange sets this value.
        /// </summary>
        private bool ownsStream = false;
        private IEdiEventListener listener = null;
        private XmlSegmentWriter xmlWriter = null;
        private bool closeStreamAfterInterchange = false;

        /// <summary>
        /// The listener is kept only if it implements IEdiEventListener; otherwise every event
        /// method becomes a no-op.
        /// </summary>
        public EdiWriter(object listener, object owner) : base(owner)
        {
            if (listener != null && listener is IEdiEventListener)
            {
                this.listener = (IEdiEventListener)listener;
            }
            // The listener has to be assigned before this call, because ResetAll builds xmlWriter
            // from it.
            ResetAll();
            encoding = "ascii";
            includeUna = true;
            transactionOnly = false;
            includeEmptyElements = true;
            expandQualifierValues = false;
            controllingAgency = "UN";
            crossFieldValidation = false;
            fieldDatatypeValidation = false;
            closeStreamAfterInterchange = false;
            noDefaultStream = false;
        }

        /// <summary>
        /// Any exception from FinishOutput is discarded here. When finish is false, nothing is
        /// flushed or closed.
        /// </summary>
        public override void OnClose(bool finish)
        {
            try
            {
                if (finish)
                {
                    FinishOutput();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool GetCrossFieldValidation()
        {
            return crossFieldValidation;
        }

        public void SetCrossFieldValidation(bool value)
        {
            crossFieldValidation = value;
        }

        public bool GetFieldDatatypeValidation()
        {
            return fieldDatatypeValidation;
        }

        public void SetFieldDatatypeValidation(bool value)
        {
            fieldDatatypeValidation = value;
        }

        public int GetFileWriteMode()
        {
            return fileWriteMode;
        }

        public void SetFileWriteMode(int value)
        {
            fileWriteMode = value;
            // An out-of-range value such as 5 or -1 falls back to 0.
            if (fileWriteMode < 0 || fileWriteMode > 2)
            {
                fileWriteMode = 0;
            }
        }

        public bool GetTransactionOnly()
        {
            return transactionOnly;
        }

        public void SetTransactionOnly(bool value)
        {
            transactionOnly = value;
        }

        public bool GetIncludeEmptyElements()
        {
            return includeEmptyElements;
        }

        public void SetIncludeEmptyElements(bool value)
        {
            includeEmptyElements = value;
        }

        public bool GetExpandQualifierValues()
        {
            return expandQualifierValues;
        }

        public void SetExpandQualifierValues(bool value)
        {
            expandQualifierValues = value;
        }

        public string GetControllingAgency()
        {
            return controllingAgency;
        }

        public void SetControllingAgency(string value)
        {
            controllingAgency = value;
        }

        public string GetEncoding()
        {
            return encoding;
        }

        public void SetEncoding(string value)
        {
            encoding = value;
        }

        public void SetFileName(string value)
        {
            fileName = value;
            // A new target file needs the header text again.
            headerWritten = false;
        }

        public int GetLineEnding()
        {
            return lineEnding;
        }

        public void SetLineEnding(int value)
        {
            // Ignored while any level is open, so one interchange never mixes segment suffixes.
            if (state == 0)
            {
                lineEnding = value;
            }
        }

        public bool GetIncludeUna()
        {
            return includeUna;
        }

        public void SetIncludeUna(bool value)
        {
            includeUna = value;
        }

        public void SetHeaderWritten(bool value)
        {
            headerWritten = value;
        }

        /// <summary>
        /// When g() is 2, the flag goes to IX12Standard.L; when g() is 6, it goes to
        /// IXmlStandard.K. For any other value, nothing happens.
        /// </summary>
        public void SetValidationFlag(bool value)
        {
            if (g() == 2 && OB() != null)
            {
                IX12Standard x12 = (IX12Standard)OB();
                x12.L(value);
            }
            if (g() == 6 && OB() != null)
            {
                IXmlStandard xml = (IXmlStandard)OB();
                xml.K(value);
            }
        }

        public bool GetCloseStreamAfterInterchange()
        {
            return closeStreamAfterInterchange;
        }

        public void SetCloseStreamAfterInterchange(bool value)
        {
            closeStreamAfterInterchange = value;
        }

        public void SetNoDefaultStream(bool value)
        {
            noDefaultStream = value;
        }

        public void Reset()
        {
            ResetAll();
        }

        public void OpenInterchange(string version)
        {
            IEdiStandard standard = OB();
            // Any level still open is closed first, and its trailers are written.
            CloseTo(0);
            if (g() == 6)
            {
                xmlNamespace = ((IXmlStandard)standard).A;
            }
            try
            {
                PrepareOutput();
                // Rejects a document in which segments would have nothing between them: no segment
                // separator (char 0), no suffix, and Yle() at or below 0. The exception is
                // reported to the listener and then rethrown.
                if (g() != 2 && P().N() == 0 && lineEnding == 0 && standard.Yle() <= 0)
                {
                    throw new ProtocolException(1010, "Suffix is required when segment delimiter is empty.");
                }
                standard.YWh(version);
                // The Yld() text is written only once per target, even when several interchanges
                // are opened.
                if (includeUna && !headerWritten)
                {
                    headerWritten = true;
                    WriteText(standard.Yld());
                }
                state = 1;
                // The interchange header becomes the current segment but is not written yet. It is
                // flushed when the next segment begins or when the level closes.
                if (standard.Ylr())
                {
                    interchangeHeader = new EdiSegment();
                    standard.YWe(interchangeHeader);
                    BeginSegment(interchangeHeader);
                }
                // Counts the groups for the interchange trailer.
                groupCount = 0;
            }
            catch (ProtocolException ex)
            {
                // The listener hears about every protocol error here before the caller receives
                // it.
                OnError(ex.w(), ex.N());
                throw;
            }
        }

        public void OpenGroup()
        {
            IEdiStandard standard = OB();
            // Closes an open transaction or group, leaving the interchange open.
            CloseTo(1);
            try
            {
                PrepareOutput();
                // Writes the pending segment, normally the interchange header, except when state
                // is 1, g() is 5 and its R() is 0 or less. In that case BeginSegment replaces it
                // without writing it.
                if (currentSegment != null && !(state == 1 && g() == 5 && currentSegment.R() <= 0))
                {
                    FlushSegment();
                }
                state = 2;
                groupHeader = new EdiSegment();
                standard.YWJ(groupHeader);
                BeginSegment(groupHeader);
                // transactionCount is reset for each group, so the group trailer counts only its
                // own transactions, while groupCount feeds the interchange trailer.
                transactionCount = 0;
                groupCount++;
            }
            catch (ProtocolException ex)
            {
                OnError(ex.w(), ex.N());
                throw;
            }
        }

        public void OpenTransaction(string transactionSet)
        {
            IEdiStandard standard = OB();
            // Only an open transaction is closed, so an enclosing group or interchange stays open.
            CloseTo(2);
            try
            {
                PrepareOutput();
                if (currentSegment != null && !(state == 1 && g() == 5 && currentSegment.R() <= 0))
                {
                    FlushSegment();
                }
                // A missing schema is reported but does not stop the method. With a null schema,
                // WriteSegment builds segments without schema lookup.
                transactionSchema = K(transactionSet);
                if (transactionSchema == null)
                {
                    OnError(1005, "Could not find schema for transaction set " + transactionSet);
                }
                // Saved so that CloseTransaction can go back to the group, the interchange or
                // nothing.
                stateBeforeTransaction = state;
                state = 3;
                if (standard.YlS())
                {
                    transactionHeader = new EdiSegment();
                    // The controlling agency is handed to the standard before th builds the
                    // header: through R when Ylu() is 1 and through HH when Ylu() is 2.
                    if (standard.Ylu() == 1)
                    {
                        ((IEdifactStandard)standard).R(GetControllingAgency());
                    }
                    else if (standard.Ylu() == 2)
                    {
                        ((IX12Standard)standard).HH(GetControllingAgency());
                    }
                    standard.th(transactionSchema, transactionSet, transactionHeader);
                    BeginSegment(transactionHeader);
                    // The header counts as the first segment. For example, a header plus three
                    // WriteSegment calls gives 4.
                    segmentCount = 1;
                }
                else
                {
                    segmentCount = 0;
                }
                transactionCount++;
                // Each transaction starts with an empty loop stack.
                loops = new ObjectList();
            }
            catch (ProtocolException ex)
            {
                OnError(ex.w(), ex.N());
                throw;
            }
        }

        public void WriteSegment(string tag, string name, string label, bool force)
        {
            // A TA1 segment is allowed only directly inside an interchange. Any other tag needs an
            // open transaction, unless force is true.
            if (tag.Equals("TA1"))
            {
                if (state != 1)
                {
                    throw EdiHelper.R("Cannot create a new TA1 segment before creating a interchange first.");
                }
            }
            else if (state != 3 && !force)
            {
                throw EdiHelper.R("Cannot create a new segment before creating a transaction first.");
            }

            // Only one segment is built at a time, so the previous one is written first.
            if (currentSegment != null)
            {
                FlushSegment();
            }

            EdiSegment segment;
            // With a schema, the tag is looked up first in the transaction schema and then through
            // YWX on the standard; if neither knows it, the method throws. The name and label are
            // set only when EdiHelper.L returns false for them.
            if (transactionSchema != null)
            {
                ComplexElement segmentSchema = transactionSchema.K(tag);
                if (segmentSchema == null)
                {
                    segmentSchema = OB().YWX(tag);
                }
                if (segmentSchema == null)
                {
                    throw EdiHelper.P(tag);
                }
                segment = new EdiSegment();
                segment.c(segmentSchema);
                if (!EdiHelper.L(name))
                {
                    segment.N(name);
                }
                if (!EdiHelper.L(label))
                {
                    segment.L(label);
                }
                BeginSegment(segment);
            }
            else
            {
                // Without a schema, the tag becomes the segment's name when EdiHelper.L(name) is
                // true.
                segment = new EdiSegment();
                segment.N(EdiHelper.L(name) ? tag : name);
                if (!EdiHelper.L(label))
                {
                    segment.L(label);
                }
                BeginSegment(segment);
            }
            // Every segment begun here is counted, including TA1 and forced segments.
            segmentCount++;
        }

        public void Flush()
        {
            FlushSegment();
        }

        public void CloseTransaction()
        {
            FlushSegment();
            IEdiStandard standard = OB();
            // The trailer gets segmentCount after its own increment. For example, a header plus
            // three segments gives 4, so 5 is passed.
            if (state == 3 && standard.Ylo())
            {
                segmentCount++;
                currentSegment = new EdiSegment();
                standard.WJ(transactionSchema, transactionHeader, currentSegment, segmentCount);
                FlushSegment();
            }
            transactionSchema = null;
            transactionHeader = null;
            // In transaction-only mode, the output is finished at once and the level returns to 0
            // whatever was open before.
            if (GetTransactionOnly())
            {
                state = 0;
                FinishOutput();
            }
            else
            {
                state = stateBeforeTransaction;
            }
        }

        public void CloseGroup()
        {
            FlushSegment();
            // A transaction still open is closed first, which writes its trailer.
            if (state == 3)
            {
                CloseTransaction();
            }
            // If state is anything other than 2 after the transaction is closed, there is no
            // group, and the method throws.
            if (state != 2)
            {
                throw EdiHelper.R("There is no open functional group");
            }
            IEdiStandard standard = OB();
            // No group trailer is written when Ylu() is 5.
            if (standard.Ylu() != 5)
            {
                currentSegment = new EdiSegment();
                standard.td(groupHeader, currentSegment, transactionCount);
                FlushSegment();
            }
            // Returns to the interchange level.
            state = 1;
            groupHeader = null;
        }

        public void CloseInterchange()
        {
            FlushSegment();
            // From a group, CloseGroup also closes any transaction. From a transaction, CloseGroup
            // is used if the transaction was opened inside a group; otherwise only the transaction
            // is closed.
            if (state == 2)
            {
                CloseGroup();
            }
            else if (state == 3)
            {
                if (stateBeforeTransaction == 2)
                {
                    CloseGroup();
                }
                else
                {
                    CloseTransaction();
                }
            }
            IEdiStandard standard = OB();
            // With no groups, the trailer carries the transaction count; for example, 0 groups and
            // 3 transactions give 3. Otherwise it carries groupCount.
            if (state == 1 && standard.YlC())
            {
                currentSegment = new EdiSegment();
                standard.tu(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
                FlushSegment();
            }
            // State is set to 0 before FinishOutput, so the CloseTo(0) inside FinishOutput has
            // nothing left to close and does not re-enter this method.
            state = 0;
            interchangeHeader = null;
            FinishOutput();
        }

        public void SetElementValue(string value, bool previous)
        {
            // When previous is true, the target is the element just ended. For example, after
            // element 2 is written, elementIndex is 3, so index 2 is set.
            int index = previous ? elementIndex - 1 : elementIndex;
            DataElement element = null;
            if (index < currentSegment.R())
            {
                element = currentSegment.M(index);
            }
            // If the index is at or beyond R(), or the slot is empty, cL creates the slot and it
            // is read again.
            if (element == null)
            {
                currentSegment.cL(index);
                element = currentSegment.M(index);
            }
            element.s(value);
        }

        /// <summary>
        /// Loops can exist only inside a transaction. The pending segment is flushed first so that
        /// the loop markup follows it.
        /// </summary>
        public void StartLoop(string name)
        {
            if (state != 3)
            {
                throw EdiHelper.R("Cannot start a loop before creating a transaction first.");
            }
            if (currentSegment != null)
            {
                FlushSegment();
            }
            loops.Add(name);
            // Loop markup is written only when L(name, "*") is not 0. When g() is 2, the markup is
            // text passed to WriteText; when g() is 6, xmlWriter produces it.
            if (g() == 2 && L(name, "*") != 0)
            {
                WriteText("<" + name + " type=\"Loop\">");
            }
            if (g() == 6 && L(name, "*") != 0)
            {
                xmlWriter.Z();
                xmlWriter.v(xmlNamespace, "Loop", 2);
                xmlWriter.c(name);
                xmlWriter.DD();
            }
        }

        public void EndLoop()
        {
            if (loops.Count == 0)
            {
                throw EdiHelper.R("No loop need to end.");
            }
            if (currentSegment != null)
            {
                FlushSegment();
            }
            // The name from ListUtil.a is used for the closing markup, while the last entry of the
            // list is removed.
            string name = (string)ListUtil.a(loops);
            loops.RemoveAt(loops.Count - 1);
            if (g() == 2 && L(name, "*") != 0)
            {
                WriteText("</" + name + ">");
            }
            if (g() == 6 && L(name, "*") != 0)
            {
                xmlWriter.Dm();
                xmlWriter.Dj();
            }
        }

        /// <summary>
        /// StartElement closes any open element, the value goes in at elementIndex, and EndElement
        /// moves the index on. Three calls therefore fill positions 0, 1 and 2.
        /// </summary>
        public void WriteElement(string value)
        {
            EnsureSegment();
            StartElement();
            currentSegment.c(elementIndex, value);
            EndElement();
        }

        public void StartElement()
        {
            EnsureSegment();
            // Starting a new element while one is open ends the open one first, which advances
            // elementIndex.
            if (elementOpen)
            {
                EndElement();
            }
            // When the segment has a schema (T() is not null), a position with no element schema
            // fails here rather than producing data that does not fit the schema.
            ElementSchema schema = currentSegment.cc(elementIndex);
            if (schema == null && currentSegment.T() != null)
            {
                throw new ProtocolException(1010, "Transaction schema does not include a data element at position " + elementIndex);
            }
            // Both indices start at -1 because WriteDataElement and WriteComponent pre-increment
            // them, so the first value lands at 0.
            componentIndex = -1;
            subComponentIndex = -1;
            elementOpen = true;
        }

        /// <summary>
        /// The index advances only while an element is open, so repeated EndElement calls do not
        /// skip positions.
        /// </summary>
        public void EndElement()
        {
            EnsureSegment();
            if (elementOpen)
            {
                elementIndex++;
                elementOpen = false;
            }
        }

        public void StartRepeatedElement()
        {
            EnsureSegment();
            IEdiStandard standard = OB();
            if (!standard.Ylk())
            {
                throw new ProtocolException(1010, "The current EDI standard/version does not support repeatable elements.");
            }
            // A repetition separator of '\0' counts as not set.
            if (P().y() == '\0')
            {
                throw new ProtocolException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
            }
            // After WriteElement has closed an element, elementIndex points past it. Stepping back
            // by one adds the repetition to that element: for example, index 3 goes back to 2.
            if (!elementOpen)
            {
                elementIndex--;
            }
            DataElement element = currentSegment.M(elementIndex);
            element.IN();
            // Component positions restart for the new repetition.
            componentIndex = -1;
            subComponentIndex = -1;
        }

        public void WriteDataElement(string value)
        {
            EnsureSegment();
            if (!elementOpen)
            {
                throw new ProtocolException(1010, "StartElement must be called before calling WriteComponentString.");
            }
            // Each call moves to the next component and resets the subcomponent position under it.
            currentSegment.U(elementIndex, ++componentIndex, value);
            subComponentIndex = -1;
        }

        public void WriteComponent(string value)
        {
            EnsureSegment();
            if (!elementOpen)
            {
                throw new ProtocolException(1010, "StartElement must be called before calling WriteComponentString.");
            }
            // Subcomponents go under the current component. For example, after one
            // WriteDataElement (component 0), two calls write positions (0,0) and (0,1).
            currentSegment.U(elementIndex, componentIndex, ++subComponentIndex, value);
        }

        public void WriteFunctionalGroupTag(bool open)
        {
            if (g() == 2)
            {
                // Has an effect only when g() is 2. A pending segment with R() above 0 is written
                // before the tag, while an empty one stays current.
                if (currentSegment != null && currentSegment.R() > 0)
                {
                    FlushSegment();
                }
                WriteText("<" + (open ? "FunctionalGroup" : "/FunctionalGroup") + ">");
            }
        }

        /// <summary>
        /// For each known key, a setting given with only its name returns the current value as
        /// text; otherwise the value is applied and "" is returned. Delimiter and suffix values are
        /// silently ignored unless state is 0, and unknown keys go to the base class.
        /// </summary>
        protected internal override string GetOptionValue(SettingEntry setting)
        {
            if (setting.MatchesKey("ElementDelimiter"))
            {
                if (setting.IsNameOnly())
                {
                    return GetElementSeparator().ToString();
                }
                SetElementSeparator(P(setting));
            }
            else if (setting.MatchesKey("SegmentDelimiter"))
            {
                if (setting.IsNameOnly())
                {
                    return GetSegmentSeparator().ToString();
                }
                SetSegmentSeparator(U(setting, true));
            }
            else if (setting.MatchesKey("ComponentDelimiter"))
            {
                if (setting.IsNameOnly())
                {
                    return GetComponentSeparator().ToString();
                }
                SetComponentSeparator(P(setting));
            }
            else if (setting.MatchesKey("ReleaseChar"))
            {
                if (setting.IsNameOnly())
                {
                    return GetReleaseCharacter().ToString();
                }
                SetReleaseCharacter(P(setting));
            }
            else if (setting.MatchesKey("RepetitionChar"))
            {
                if (setting.IsNameOnly())
                {
                    return GetRepetitionSeparator().ToString();
                }
                SetRepetitionSeparator(P(setting));
            }
            else if (setting.MatchesKey("IncludeUNA"))
            {
                if (setting.IsNameOnly())
                {
                    return GetIncludeUna().ToString();
                }
                SetIncludeUna(setting.GetBool());
            }
            else if (setting.MatchesKey("EdifactSyntaxVersion"))
            {
                if (setting.IsNameOnly())
                {
                    // Returns "1" whenever g() is not 1.
                    return GetEdifactSyntaxVersion();
                }
                SetEdifactSyntaxVersion(setting.GetValue());
            }
            else if (setting.MatchesKey("SegmentSuffix"))
            {
                if (setting.IsNameOnly())
                {
                    return GetLineEnding().ToString();
                }
                SetLineEnding(setting.GetInteger());
            }
            else if (setting.MatchesKey("encoding"))
            {
                if (setting.IsNameOnly())
                {
                    return GetEncoding();
                }
                SetEncoding(setting.GetValue());
            }
            else if (setting.MatchesKey("CloseStreamAfterInterchange"))
            {
                if (setting.IsNameOnly())
                {
                    return GetCloseStreamAfterInterchange().ToString();
                }
                SetCloseStreamAfterInterchange(setting.GetBool());
            }
            else if (setting.MatchesKey("CrossFieldValidationEnabled"))
            {
                if (setting.IsNameOnly())
                {
                    return GetCrossFieldValidation().ToString();
                }
                SetCrossFieldValidation(setting.GetBool());
            }
            else if (setting.MatchesKey("FieldDatatypeValidationEnabled"))
            {
                if (setting.IsNameOnly())
                {
                    return GetFieldDatatypeValidation().ToString();
                }
                SetFieldDatatypeValidation(setting.GetBool());
            }
            else if (setting.MatchesKey("TransactionOnly"))
            {
                if (setting.IsNameOnly())
                {
                    return GetTransactionOnly().ToString();
                }
                SetTransactionOnly(setting.GetBool());
            }
            else if (setting.MatchesKey("IncludeEmptyElements"))
            {
                if (setting.IsNameOnly())
                {
                    return GetIncludeEmptyElements().ToString();
                }
                SetIncludeEmptyElements(setting.GetBool());
            }
            else if (setting.MatchesKey("ExpandQualifierValues"))
            {
                if (setting.IsNameOnly())
                {
                    return GetExpandQualifierValues().ToString();
                }
                SetExpandQualifierValues(setting.GetBool());
            }
            else if (setting.MatchesKey("UNH2ControllingAgency"))
            {
                if (setting.IsNameOnly())
                {
                    return GetControllingAgency();
                }
                SetControllingAgency(setting.GetValue());
            }
            else
            {
                return base.GetOptionValue(setting);
            }
            return "";
        }

        /// <summary>
        /// When both schemas exist, elementIndex moves forward until YnC accepts the element's
        /// schema, leaving the skipped positions unwritten. For example, a match at position 3 when
        /// the index is 1 skips positions 1 and 2. The method throws if it reaches c() without a
        /// match.
        /// </summary>
        public void WriteSegmentElement(DataElement element, string value)
        {
            ComplexElement segmentSchema = currentSegment.T();
            ElementSchema elementSchema = element.N();
            if (elementSchema != null && segmentSchema != null)
            {
                ElementSchema positionSchema = currentSegment.cc(elementIndex);
                while (!positionSchema.YnC(elementSchema))
                {
                    elementIndex++;
                    if (elementIndex >= segmentSchema.c())
                    {
                        throw EdiHelper.P(element.g());
                    }
                    positionSchema = currentSegment.cc(elementIndex);
                }
            }

            // When IM() is true, one element is opened and each repetition after the first is
            // added to it with its components. When IM() is false, each repetition is written
            // through WriteElement. A D() of 0 still writes once. element.y(i) is called before
            // each repetition is read.
            if (element.IM())
            {
                int repeatCount = element.D();
                StartElement();
                if (repeatCount > 0)
                {
                    for (int i = 0; i < repeatCount; i++)
                    {
                        element.y(i);
                        if (i > 0)
                        {
                            StartRepeatedElement();
                        }
                        WriteComponents(element);
                    }
                }
                else
                {
                    WriteComponents(element);
                }
                EndElement();
            }
            else
            {
                int repeatCount = element.D();
                if (repeatCount > 0)
                {
                    for (int i = 0; i < repeatCount; i++)
                    {
                        element.y(i);
                        if (i > 0)
                        {
                            StartRepeatedElement();
                        }
                        WriteElement(element.E());
                    }
                }
                else
                {
                    WriteElement(element.E());
                }
            }
            // Afterwards, the value goes into the element just closed, at elementIndex - 1.
            SetElementValue(value, true);
        }

        private void WriteComponents(DataElement element)
        {
            ComponentGroup components = element.w();
            // An element with no components is written as a single component holding E().
            if (components == null || components.T() <= 0)
            {
                WriteDataElement(element.E());
                return;
            }
            for (int i = 0; i < components.T(); i++)
            {
                ComponentValue component = components.T(i);
                bool composite = component.j();
                // A composite component gets an empty component slot and then its subcomponents.
                // When b() is 0 or less, K() becomes its only subcomponent.
                WriteDataElement(composite ? "" : component.K());
                if (composite)
                {
                    if (component.b() <= 0)
                    {
                        WriteComponent(component.K());
                    }
                    else
                    {
                        for (int j = 0; j < ((ComponentGroup)component).T(); j++)
                        {
                            ComponentValue subComponent = component.T(j);
                            WriteComponent(subComponent.K());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Settings such as the suffix, write mode and file name return to their initial values,
        /// and so do the counters through ResetState.
        /// </summary>
        private void ResetAll()
        {
            lineEnding = 0;
            fileWriteMode = 0;
            headerWritten = false;
            stateBeforeTransaction = 0;
            transactionSchema = null;
            loops = null;
            fileName = "";
            outputBuffer.g();
            base.O(0);
            ResetState();
            // An existing stream is closed and IOException is ignored, so a reset cannot fail on
            // I/O.
            if (outputStream != null)
            {
                try
                {
                    outputStream.Yml();
                }
                catch (IOException)
                {
                }
                outputStream = null;
            }
            // Each reset builds a new xmlWriter for the current listener.
            xmlWriter = new XmlSegmentWriter(listener, epa);
        }

        private void ResetState()
        {
            state = 0;
            segmentIndex = 0;
            segmentCount = 0;
            groupCount = 0;
            transactionCount = 0;
            currentSegment = null;
            groupHeader = null;
            interchangeHeader = null;
            transactionHeader = null;
            elementIndex = 0;
            componentIndex = 0;
            subComponentIndex = 0;
            elementOpen = false;
        }

        protected internal char GetComponentSeparator()
        {
            return P().U();
        }

        /// <summary>
        /// Delimiters stored through P() can change only while no level is open. The same rule
        /// holds for every separator setter below.
        /// </summary>
        protected internal void SetComponentSeparator(char value)
        {
            if (state == 0)
            {
                P().y(value);
            }
        }

        protected internal char GetElementSeparator()
        {
            return P().M();
        }

        protected internal void SetElementSeparator(char value)
        {
            if (state == 0)
            {
                P().s(value);
            }
        }

        protected internal char GetSegmentSeparator()
        {
            return P().N();
        }

        protected internal void SetSegmentSeparator(char value)
        {
            if (state == 0)
            {
                P().L(value);
            }
        }

        protected internal char GetRepetitionSeparator()
        {
            return P().y();
        }

        protected internal void SetRepetitionSeparator(char value)
        {
            if (state == 0)
            {
                P().R(value);
            }
        }

        protected internal char GetReleaseCharacter()
        {
            return P().P();
        }

        protected internal void SetReleaseCharacter(char value)
        {
            if (state == 0)
            {
                P().U(value);
            }
        }

        private string GetEdifactSyntaxVersion()
        {
            if (g() == 1)
            {
                return ((IEdifactStandard)OB()).U();
            }
            return "1";
        }

        private void SetEdifactSyntaxVersion(string value)
        {
            if (g() == 1)
            {
                ((IEdifactStandard)OB()).U(value);
            }
        }

        private void PrepareOutput()
        {
            // Runs only when a document starts, that is at state 0. Opening a group or transaction
            // inside an interchange does not touch the stream.
            if (state != 0)
            {
                return;
            }
            // In mode 0, an existing target file is refused with error 306 instead of being
            // overwritten.
            if (fileName.Length > 0 && GetFileWriteMode() == 0 && EdiHelper.c(fileName))
            {
                throw new ProtocolException(306, "File \"" + fileName + "\" exists and FileWriteMode is not set to overwrite or append.");
            }
            // Counters and segment numbering restart for the new document.
            ResetState();
            ownsStream = false;
            if (outputStream == null)
            {
                if (fileName.Length > 0)
                {
                    try
                    {
                        outputStream = new FileWriter(fileName, GetFileWriteMode() == 2);
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new ProtocolException(306, "An I/O exception has occurred: " + ProtocolException.c(ex));
                    }
                }
                else if (!noDefaultStream)
                {
                    // Without a file name, output goes to an in-memory ByteBuffer. With
                    // noDefaultStream set, outputStream stays null and the bytes reach only the
                    // listener.
                    outputStream = new ByteBuffer();
                }
                // A stream created here is always owned, so FinishOutput closes it.
                ownsStream = true;
            }
            else
            {
                // A stream that survived a previous interchange is closed at the next finish only
                // if CloseStreamAfterInterchange is set.
                ownsStream = closeStreamAfterInterchange;
            }
        }

        private void FinishOutput()
        {
            // Closes whatever is still open, writing its trailers, before the stream is touched.
            CloseTo(0);
            try
            {
                if (outputStream != null)
                {
                    outputStream.Ymp();
                    if (ownsStream)
                    {
                        // Before an owned ByteBuffer is closed, its contents are copied into
                        // outputBuffer. Setting the stream to null makes the next PrepareOutput
                        // create a new one.
                        if (outputStream is ByteBuffer)
                        {
                            outputBuffer.E(((ByteBuffer)outputStream).F());
                        }
                        outputStream.Yml();
                        outputStream = null;
                    }
                }
            }
            catch (IOException)
            {
                throw new ProtocolException(306, "Error writing data.");
            }
        }

        /// <summary>
        /// Each pass closes the innermost level, which lowers state. For example, a transaction
        /// inside a group closed to level 1 runs CloseTransaction (state 2) and then CloseGroup
        /// (state 1).
        /// </summary>
        private void CloseTo(int level)
        {
            while (state > level)
            {
                CloseCurrentLevel();
            }
        }

        private void EnsureSegment()
        {
            if (currentSegment == null)
            {
                throw new ProtocolException(1010, "A new segment must be started before writing elements or components to it.");
            }
        }

        private void CloseCurrentLevel()
        {
            FlushSegment();
            switch (state)
            {
                case 1:
                    CloseInterchange();
                    break;
                case 2:
                    CloseGroup();
                    break;
                case 3:
                    CloseTransaction();
                    break;
            }
        }

        /// <summary>
        /// Encodes the current segment in the form chosen by g(), writes the bytes, and tells the
        /// listener. The finally block clears the segment and resets the indices even when no
        /// segment is pending or encoding fails, so a failed segment is never written twice.
        /// </summary>
        private void FlushSegment()
        {
            StringBuilder text = new StringBuilder();
            string lineEnd = "";
            int headerFlag = 0;
            try
            {
                if (currentSegment != null)
                {
                    PrepareControlSegment();
                    // Validation runs only when base.y() is not 0. Cross-field checks are added
                    // when CrossFieldValidation is enabled.
                    if (base.y() != 0)
                    {
                        currentSegment.K(GetFieldDatatypeValidation());
                        currentSegment.y(this, true);
                        if (GetCrossFieldValidation())
                        {
                            currentSegment.ct(this);
                        }
                    }
                    // When g() is 2, the suffix is handed to the X12 formatter using the same
                    // mapping as WriteLineEnding: 1 is "\r", 2 is "\n", and any other non-zero
                    // value is "\r\n".
                    if (g() == 2)
                    {
                        if (lineEnding == 1)
                        {
                            lineEnd = "\r";
                        }
                        else if (lineEnding == 2)
                        {
                            lineEnd = "\n";
                        }
                        else if (lineEnding != 0)
                        {
                            lineEnd = "\r\n";
                        }
                        IX12Standard x12 = (IX12Standard)OB();
                        x12.T(R());
                        x12.K(currentSegment, lineEnd, GetIncludeEmptyElements(), GetExpandQualifierValues(), text);
                    }
                    else if (g() == 6)
                    {
                        IXmlStandard xml = (IXmlStandard)OB();
                        xml.c(currentSegment, GetIncludeEmptyElements(), GetExpandQualifierValues(), text, xmlWriter);
                    }
                    else
                    {
                        // When g() is 5, FHS at level 1, BHS at level 2 and MSH at level 3 are
                        // formatted with header flag 1.
                        bool isHeader = g() == 5
                            && ((state == 1 && EdiHelper.qh(currentSegment.L(), "FHS"))
                                || (state == 2 && EdiHelper.qh(currentSegment.L(), "BHS"))
                                || (state == 3 && EdiHelper.qh(currentSegment.L(), "MSH")));
                        if (isHeader)
                        {
                            headerFlag = 1;
                        }
                        currentSegment.x(P(), headerFlag, GetIncludeEmptyElements(), text);
                    }
                    // Text becomes bytes in the configured encoding. The listener receives them
                    // even when there is no output stream.
                    byte[] bytes = StringUtil.DQ(text.ToString(), GetEncoding());
                    if (outputStream != null)
                    {
                        outputStream.Vm(bytes);
                    }
                    OnBytesWritten(bytes);
                    currentSegment = null;
                    // Every format except the one for g() equal to 6 gets the suffix after each
                    // segment.
                    if (g() != 6)
                    {
                        WriteLineEnding();
                    }
                }
            }
            catch (IOException ex)
            {
                throw EdiHelper.LL(ex);
            }
            finally
            {
                currentSegment = null;
                elementIndex = 0;
                componentIndex = -1;
                subComponentIndex = -1;
            }
        }

        /// <summary>
        /// Only the three stored header segments are passed to YWB before being written. The
        /// comparison is by reference, so an ordinary segment with the same tag is not affected.
        /// </summary>
        private void PrepareControlSegment()
        {
            if (ReferenceEquals(currentSegment, interchangeHeader)
                || ReferenceEquals(currentSegment, groupHeader)
                || ReferenceEquals(currentSegment, transactionHeader))
            {
                OB().YWB(currentSegment);
            }
        }

        private void BeginSegment(EdiSegment segment)
        {
            currentSegment = segment;
            subComponentIndex = -1;
            componentIndex = -1;
            elementIndex = 0;
            elementOpen = false;
            // The segment takes the next running number, and the counter then moves on.
            segment.v(segmentIndex++);
        }

        /// <summary>
        /// Text written this way, such as the header text and loop markup, is followed by the
        /// suffix, just like a segment.
        /// </summary>
        private void WriteText(string text)
        {
            byte[] bytes = StringUtil.DQ(text, GetEncoding());
            WriteBytes(bytes, 0, bytes.Length);
        }

        private void WriteBytes(byte[] data, int offset, int count)
        {
            try
            {
                // Null or empty data writes nothing, not even the suffix.
                if (data != null && count > 0)
                {
                    if (outputStream != null)
                    {
                        outputStream.pY(data, offset, count);
                    }
                    OnBytesWritten(data);
                    WriteLineEnding();
                }
            }
            catch (IOException ex)
            {
                throw EdiHelper.LL(ex);
            }
        }

        private void WriteLineEnding()
        {
            byte[] bytes;
            if (lineEnding == 1)
            {
                bytes = StringUtil.DQ("\r", GetEncoding());
            }
            else if (lineEnding == 2)
            {
                bytes = StringUtil.DQ("\n", GetEncoding());
            }
            else if (lineEnding != 0)
            {
                bytes = StringUtil.DQ("\r\n", GetEncoding());
            }
            else
            {
                // With lineEnding 0, nothing is written and the listener is not called.
                return;
            }
            if (outputStream != null)
            {
                outputStream.Vm(bytes);
            }
            OnBytesWritten(bytes);
        }

        /// <summary>
        /// Errors reach only the listener. Without a listener, the report is dropped.
        /// </summary>
        public override void OnError(int code, string message)
        {
            if (listener != null)
            {
                listener.t(code, message);
            }
        }

        /// <summary>
        /// The unused string and the two reserved numbers are dropped before the message is
        /// forwarded.
        /// </summary>
        public override void OnMessage(int code, string message, int position, string segment, string unused, string element, string component, int line, int reserved1, int reserved2)
        {
            RaiseError(code, message, position, segment, element, component, line);
        }

        public virtual void RaiseError(int code, string message, int position, string segment, string element, string component, int line)
        {
            if (listener != null)
            {
                listener.r(code, message, position, segment, element, component, line);
            }
        }

        /// <summary>
        /// Every chunk of output, including suffixes, is reported here whether or not a stream
        /// exists.
        /// </summary>
        public virtual void OnBytesWritten(byte[] data)
        {
            if (listener != null)
            {
                listener.YWG(data);
            }
        }
    }
}
