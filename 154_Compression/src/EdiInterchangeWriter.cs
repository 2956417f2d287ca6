/*
 * Writes EDI output one segment at a time inside nested levels kept in state: 0 for none, 1 for
 * interchange, 2 for functional group and 3 for transaction. Callers open levels, start segments
 * and add elements, components, sub-components and repetitions. Each finished segment is
 * serialized by the active syntax engine as delimiter-based text, as tag output for standard 2, or
 * through the standard 6 writer path. Opening a level first closes any deeper open levels, and
 * closing one writes its trailer from groupCount, transactionCount and segmentCount. Bytes go to a
 * file, to a stream the caller set, or to an in-memory buffer, and each write is also passed to
 * the listener when one is set.
 */
using System;
using System.IO;
using System.Text;

namespace Compression
{
    internal class EdiInterchangeWriter : EdiSettings
    {
        /// <summary>
        /// Line ending written after segments: 0 writes none, 1 writes CR, 2 writes LF and any
        /// other value writes CR LF. SetLineEnding changes it only while no level is open.
        /// </summary>
        private int segmentSuffix = 0;

        /// <summary>
        /// 0 refuses an output file that already exists, and 2 opens the file with the append flag
        /// set. SetFileWriteMode maps any value outside 0..2 to 0.
        /// </summary>
        private int fileWriteMode = 0;

        /// <summary>
        /// Set once the header text from GetEmptyString has been written, so later interchanges to
        /// the same output don't repeat it. SetOutputFile and ResetAll clear it.
        /// </summary>
        private bool headerWritten = false;

        /// <summary>
        /// Innermost open level: 0 none, 1 interchange, 2 group, 3 transaction. The Start and End
        /// methods and CloseToLevel move it.
        /// </summary>
        private int state;

        /// <summary>
        /// Level that was open when the current transaction started. EndTransaction returns to it,
        /// and EndInterchange uses it to decide whether a group must be ended as well.
        /// </summary>
        private int parentState;

        /// <summary>
        /// Groups started in this interchange. The interchange trailer uses it when it is non-zero.
        /// </summary>
        private int groupCount;

        /// <summary>
        /// Transactions in the current group, or in the interchange when there are no groups.
        /// Starting a group resets it to 0.
        /// </summary>
        private int transactionCount;

        /// <summary>
        /// Segments in the current transaction, including its header and trailer when the syntax
        /// writes them.
        /// </summary>
        private int segmentCount;

        /// <summary>
        /// Sequence number given to each segment begun since the counters were last reset.
        /// </summary>
        private int segmentIndex;

        /// <summary>
        /// Position of the element being written in currentSegment. EndElement advances it, and
        /// WriteCurrentSegment sets it back to 0.
        /// </summary>
        private int elementIndex;

        /// <summary>
        /// -1 before the first component of an element, so that WriteComponent's pre-increment
        /// writes at position 0.
        /// </summary>
        private int componentIndex;

        private int subComponentIndex;

        /// <summary>
        /// True between StartElement and EndElement. StartRepetition uses it to decide whether to
        /// step back to the element just closed.
        /// </summary>
        private bool elementOpen;

        /// <summary>
        /// Taken from the standard 6 syntax when an interchange starts, and passed to the writer
        /// when a loop opens.
        /// </summary>
        private string envelopeName = "";

        /// <summary>
        /// Stack of loop names opened by StartLoop. A new HeaderCollection is created for each
        /// transaction.
        /// </summary>
        private HeaderCollection loops;

        private string outputFile = "";

        /// <summary>
        /// Segment being built and not yet serialized. Starting a new segment, or closing any
        /// level, writes it out first.
        /// </summary>
        private EdiSegmentData currentSegment = null;

        /// <summary>
        /// The interchange, group and transaction headers are kept so their trailers can be built
        /// from them, and so PrepareHeader can recognize them when they are written.
        /// </summary>
        private EdiSegmentData interchangeHeader = null;

        private EdiSegmentData groupHeader = null;

        private EdiSegmentData transactionHeader = null;

        private EdiSchema schema = null;

        /// <summary>
        /// Collects the bytes of each owned in-memory buffer when FlushOutput closes it.
        /// </summary>
        private TextBuffer outputText = new TextBuffer();

        private bool includeUna;

        /// <summary>
        /// When true, EndTransaction drops straight to level 0 and flushes the output instead of
        /// returning to parentState.
        /// </summary>
        private bool transactionOnly;

        private bool includeEmptyElements;

        private bool expandQualifierValues;

        private string controllingAgency;

        private string encoding;

        private ByteStream outputStream = null;

        /// <summary>
        /// True when FlushOutput should close the stream: always for a stream OpenOutput created,
        /// and for a caller's stream only when closeStreamAfterInterchange is set.
        /// </summary>
        private bool ownsStream = false;

        private EdiEventListener listener = null;

        private JsonWebKey jsonWriter = null;

        private bool closeStreamAfterInterchange = false;

        private bool crossFieldValidation;

        private bool fieldDatatypeValidation;

        /// <summary>
        /// When no output file is set, this stops OpenOutput from creating a buffer, so segment
        /// bytes only reach the listener.
        /// </summary>
        private bool discardOutput;

        /// <summary>
        /// The listener is kept only if it is an EdiEventListener, and it is assigned before
        /// ResetAll because ResetAll builds jsonWriter with it. The settings below are applied
        /// after the reset, since the reset does not restore them.
        /// </summary>
        public EdiInterchangeWriter(object listenerObject, object settings) : base(settings)
        {
            if (listenerObject != null && (listenerObject is EdiEventListener))
                listener = (EdiEventListener)listenerObject;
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
            discardOutput = false;
        }


        /// <summary>
        /// When close is true, flushes output, which also ends any open levels. Every exception
        /// from the flush is swallowed, so closing never throws.
        /// </summary>
        public override void HandleClose(bool close)
        {
            try
            {
                if (close)
                {
                    FlushOutput();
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

        /// <summary>
        /// Returns the field-datatype-validation flag. WriteCurrentSegment passes this value to the
        /// segment's Lw call.
        /// </summary>
        public bool GetEngineFormat()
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

        /// <summary>
        /// Example: SetFileWriteMode(5) stores 0, so an existing output file is refused.
        /// </summary>
        public void SetFileWriteMode(int mode)
        {
            fileWriteMode = mode;
            if (fileWriteMode < 0 || fileWriteMode > 2)
                fileWriteMode = 0;
        }

        /// <summary>
        /// Returns the transactionOnly flag that EndTransaction checks.
        /// </summary>
        public bool GetCommentStyle()
        {
            return transactionOnly;
        }

        public void SetStrictValidation(bool value)
        {
            transactionOnly = value;
        }

        /// <summary>
        /// Returns includeEmptyElements. WriteCurrentSegment passes it to every serializer.
        /// </summary>
        public bool GetComponentTable()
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

        public void SetCommentsEnabled(bool value)
        {
            expandQualifierValues = value;
        }

        /// <summary>
        /// Returns the controlling agency that StartTransaction passes to syntax versions 1 and 2.
        /// </summary>
        public string GetCacheJsonSchemas()
        {
            return controllingAgency;
        }

        public void SetControllingAgency(string agency)
        {
            controllingAgency = agency;
        }

        /// <summary>
        /// Returns the encoding name that is used to turn every piece of text into bytes before it
        /// is written.
        /// </summary>
        public string GetStrictValidation()
        {
            return encoding;
        }

        public void SetEncodingName(string name)
        {
            encoding = name;
        }

        /// <summary>
        /// A new target file means the header text must be written again, so headerWritten is
        /// cleared.
        /// </summary>
        public void SetOutputFile(string path)
        {
            outputFile = path;
            headerWritten = false;
        }

        /// <summary>
        /// Returns segmentSuffix, the line-ending code.
        /// </summary>
        public int GetEngineName()
        {
            return segmentSuffix;
        }

        /// <summary>
        /// Ignored once any level is open, so the line ending cannot change partway through an
        /// interchange.
        /// </summary>
        public void SetLineEnding(int suffix)
        {
            if (state == 0)
                segmentSuffix = suffix;
        }

        public bool GetIncludeUna()
        {
            return includeUna;
        }

        public void SetIncludeUna(bool value)
        {
            includeUna = value;
        }

        /// <summary>
        /// Lets a caller mark the header text as already written, so StartInterchange skips it.
        /// </summary>
        public void SetHeaderWritten(bool value)
        {
            headerWritten = value;
        }

        /// <summary>
        /// Only standards 2 and 6 react, each by passing the flag to its engine. Other standards,
        /// and a missing engine, ignore the call.
        /// </summary>
        public void SetSyntaxOption(bool value)
        {
            if (GetEdiStandard() == 2)
            {
                if (base.GetActiveEngine() != null)
                {
                    ((EdiXmlWriter)base.GetActiveEngine()).SetIndentOutput(value);
                }
            }
            else if (GetEdiStandard() == 6 && base.GetActiveEngine() != null)
            {
                ((IEdiEnvelopeSyntax)(object)base.GetActiveEngine()).y(value);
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

        public void SetDiscardOutput(bool value)
        {
            discardOutput = value;
        }

        /// <summary>
        /// Clears output targets, counters and stream state, but leaves the option flags as they
        /// are.
        /// </summary>
        public void Reset()
        {
            ResetAll();
        }

        /// <summary>
        /// CloseToLevel(0) first ends any interchange that is still open. After that state is 0, so
        /// OpenOutput prepares a fresh output and resets the counters.
        /// </summary>
        public void StartInterchange(string name)
        {
            IEdiSyntax syntax = base.GetActiveEngine();
            PgpException error = null;
            CloseToLevel(0);
            if (GetEdiStandard() == 6)
                envelopeName = ((IEdiEnvelopeSyntax)(object)syntax).q;

            try
            {
                OpenOutput();
                // A non-XML standard with an empty segment delimiter needs a line ending to
                // separate segments, unless the syntax's qFY() value is positive.
                if (GetEdiStandard() != 2 && base.GetEngineFormat().N() == 0 && segmentSuffix == 0 && syntax.qFY() <= 0)
                    throw new PgpException(1010, "Suffix is required when segment delimiter is empty.");
                syntax.SetDocumentName(name);
                // The header text is written at most once per output target because headerWritten
                // guards it.
                if (includeUna == true && !headerWritten)
                {
                    headerWritten = true;
                    WriteText(syntax.GetEmptyString());
                }
                state = 1;
                // The interchange header is only started here and is written later, when the next
                // segment begins or a level closes.
                if (syntax.qFp())
                {
                    interchangeHeader = new EdiSegmentData();
                    syntax.WriteNodeOpen(interchangeHeader);
                    BeginSegment(interchangeHeader);
                }

                groupCount = 0;
            }
            catch (PgpException ex)
            {
                error = ex;
            }
            finally
            {
                // A PgpException is first reported to the listener through OnError and then
                // rethrown to the caller.
                if (error != null)
                    OnError(error.y(), error.o());
            }
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Starts a functional group, so this method name refers to group start rather than an
        /// engine lookup. CloseToLevel(1) ends any open group or transaction first, and the new
        /// group header becomes the pending segment.
        /// </summary>
        public void GetActiveEngine()
        {
            PgpException error = null;
            IEdiSyntax syntax = base.GetActiveEngine();
            CloseToLevel(1);
            try
            {
                OpenOutput();
                // The pending segment is written unless this is standard 5 with only an
                // interchange open and the segment's m() value not positive. In that case
                // BeginSegment replaces it, so it is never written.
                if ((currentSegment != null) && !((state == 1) && (GetEdiStandard() == 5) && (currentSegment.m() <= 0)))
                    WriteCurrentSegment();
                state = 2;
                groupHeader = new EdiSegmentData();
                syntax.WriteNodeFooter(groupHeader);
                BeginSegment(groupHeader);
                // Transaction numbering restarts for each group, and groupCount feeds the
                // interchange trailer.
                transactionCount = 0;
                groupCount++;
            }
            catch (PgpException ex)
            {
                error = ex;
            }
            finally
            {
                if (error != null)
                    OnError(error.y(), error.o());
            }
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Starts a transaction set. CloseToLevel(2) ends an open transaction but keeps an open
        /// group, so a transaction may sit directly under an interchange or under a group.
        /// </summary>
        public void StartTransaction(string name)
        {
            PgpException error = null;
            IEdiSyntax syntax = base.GetActiveEngine();
            CloseToLevel(2);
            try
            {
                OpenOutput();
                if ((currentSegment != null) && !((state == 1) && (GetEdiStandard() == 5) && (currentSegment.m() <= 0)))
                    WriteCurrentSegment();
                schema = FindComponent(name);
                // A missing schema is reported with code 1005 but does not stop the transaction.
                // Segments are then built without a schema in WriteSegment.
                if (schema == null)
                {
                    string message;
                    message = "Could not find schema for transaction set " + name;
                    OnError(1005, message);
                }
                // Remembers the enclosing level, so EndTransaction can return to it.
                parentState = state;
                state = 3;
                if (syntax.qFW())
                {
                    transactionHeader = new EdiSegmentData();

                    // Syntax versions 1 and 2 receive the controlling agency before the header is
                    // built.
                    if (syntax.GetSyntaxVersion() == 1)
                        ((EdiEnvelopeV0)syntax).y(GetCacheJsonSchemas());
                    else if (syntax.GetSyntaxVersion() == 2)
                        ((EdiXmlWriter)syntax).SetUnaDelimiterString(GetCacheJsonSchemas());

                    syntax.WriteRecordHeader(schema, name, transactionHeader);
                    BeginSegment(transactionHeader);
                    // The header counts as the first segment. Example: header plus three data
                    // segments gives segmentCount 4 before the trailer.
                    segmentCount = 1;
                }
                else
                    segmentCount = 0;
                transactionCount++;
                loops = new HeaderCollection();
            }
            catch (PgpException ex)
            {
                error = ex;
            }
            finally
            {
                if (error != null)
                    OnError(error.y(), error.o());
            }
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Begins a new pending segment. TA1 is allowed only directly under an interchange; any
        /// other tag needs an open transaction unless outsideTransaction is set. The previous
        /// pending segment is written first.
        /// </summary>
        public void WriteSegment(string tag, string name, string description, bool outsideTransaction)
        {
            EdiSegmentDescriptor descriptor;
            EdiSegmentData segment;
            if (tag.Equals("TA1"))
            {
                if (state != 1)
                    throw EdiStringUtil.s("Cannot create a new TA1 segment before creating a interchange first.");
            }
            else if (state != 3 && !outsideTransaction)
                throw EdiStringUtil.s("Cannot create a new segment before creating a transaction first.");
            if (currentSegment != null)
                WriteCurrentSegment();
            // With a schema, the tag must resolve to a descriptor, first from the schema and then
            // from the engine; otherwise an exception is thrown.
            if (schema != null)
            {
                descriptor = schema.h(tag);
                if (descriptor == null)
                    descriptor = base.GetActiveEngine().FindChildNode(tag);
                if (descriptor == null)
                    throw EdiStringUtil.k(tag);
                segment = new EdiSegmentData();
                segment.i(descriptor);
                if (!EdiStringUtil.Q(name))
                    segment.Q(name);
                if (!EdiStringUtil.Q(description))
                    segment.f(description);
                BeginSegment(segment);
            }
            else
            {
                segment = new EdiSegmentData();
                // Without a schema the segment is untyped, and the tag is used as its name when
                // EdiStringUtil.Q(name) is true.
                segment.Q((EdiStringUtil.Q(name)) ? tag : name);
                if (!EdiStringUtil.Q(description))
                    segment.f(description);
                BeginSegment(segment);
            }
            // Counted even when the segment is outside a transaction.
            segmentCount++;
        }

        public void FlushSegment()
        {
            WriteCurrentSegment();
        }

        /// <summary>
        /// Writes the pending segment and then, if a transaction is open and the syntax asks for
        /// it, the trailer. The trailer counts itself. Example: header, three segments and trailer
        /// give 5.
        /// </summary>
        public void EndTransaction()
        {
            WriteCurrentSegment();
            IEdiSyntax syntax = base.GetActiveEngine();
            if (state == 3 && syntax.qFn())
            {
                segmentCount += 1;
                currentSegment = new EdiSegmentData();
                syntax.WriteTransactionTrailer(schema, transactionHeader, currentSegment, segmentCount);
                WriteCurrentSegment();
            }
            schema = null;
            transactionHeader = null;
            // In transaction-only mode every transaction ends the output; otherwise the writer
            // returns to the group or interchange level.
            if (GetCommentStyle())
            {
                state = 0;
                FlushOutput();
            }
            else
                state = parentState;
        }

        /// <summary>
        /// Ends an open transaction first, so closing a group never leaves a transaction behind. In
        /// transaction-only mode that step drops state to 0, and the next check throws.
        /// </summary>
        public void EndGroup()
        {
            WriteCurrentSegment();
            IEdiSyntax syntax;
            if (state == 3)
                EndTransaction();
            if (state != 2)
                throw EdiStringUtil.s("There is no open functional group");
            syntax = base.GetActiveEngine();
            // Syntax version 5 has no group trailer. Other versions get one with the group's
            // transaction count.
            if (syntax.GetSyntaxVersion() != 5)
            {
                currentSegment = new EdiSegmentData();
                syntax.WriteGroupTrailer(groupHeader, currentSegment, transactionCount);
                WriteCurrentSegment();
            }
            state = 1;
            groupHeader = null;
        }

        /// <summary>
        /// Closes whatever is still open beneath the interchange. When a transaction inside a group
        /// is open, EndGroup ends both.
        /// </summary>
        public void EndInterchange()
        {
            WriteCurrentSegment();
            if (state == 2)
            {
                EndGroup();
            }
            else if (state == 3)
            {
                if (parentState == 2)
                {
                    EndGroup();
                }
                else
                    EndTransaction();
            }
            IEdiSyntax syntax = base.GetActiveEngine();
            if (state == 1 && syntax.qFb())
            {
                currentSegment = new EdiSegmentData();
                // The count is groupCount when any group was written, otherwise transactionCount.
                // Example: no groups and three transactions give 3.
                syntax.WriteInterchangeTrailer(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
                WriteCurrentSegment();
            }
            state = 0;
            interchangeHeader = null;
            // Flushing with state 0 skips CloseToLevel's work and only flushes or closes the
            // stream.
            FlushOutput();
        }

        /// <summary>
        /// Sets the text of a field in the current segment. When previous is true it targets
        /// elementIndex - 1, the element that EndElement just closed. Requires a pending segment,
        /// and creates the field through SQ when it does not exist yet.
        /// </summary>
        public void SetElementText(string text, bool previous)
        {
            int position = ((previous == true) ? elementIndex - 1 : elementIndex);
            FieldCursor field = null;
            if (position < currentSegment.m())
            {
                field = currentSegment.LQ(position);
            }
            if (null == field)
            {
                currentSegment.SQ(position);
                field = currentSegment.LQ(position);
            }
            field.SetValue(text);
        }


        /// <summary>
        /// Pushes a loop name after writing the pending segment, so the loop's opening marker lands
        /// after that segment in the output.
        /// </summary>
        public void StartLoop(string name)
        {
            string tag;
            if (state != 3)
                throw EdiStringUtil.s("Cannot start a loop before creating a transaction first.");
            if (currentSegment != null)
                WriteCurrentSegment();
            loops.Add(name);

            // Standard 2 writes a Loop start tag and standard 6 opens a loop through jsonWriter.
            // Both are skipped when j(name, "*") returns 0.
            if (GetEdiStandard() == 2 && j(name, "*") != 0)
            {
                tag = "<" + name + " type=\"Loop\">";
                WriteText(tag);
            }
            if (GetEdiStandard() == 6 && j(name, "*") != 0)
            {
                jsonWriter.di();
                jsonWriter.u(envelopeName, "Loop", 2);
                jsonWriter.tm(name);
                jsonWriter.dN();
            }
        }

        /// <summary>
        /// Loops close in reverse order of opening. The last name pushed is popped, and its closing
        /// marker is written under the same j(name, "*") rule as StartLoop.
        /// </summary>
        public void EndLoop()
        {
            string name;
            if (loops.Count == 0)
            {
                throw EdiStringUtil.s("No loop need to end.");
            }
            if (currentSegment != null)
                WriteCurrentSegment();
            name = (string)loops[loops.Count - 1];
            loops.RemoveAt(loops.Count - 1);
            if (GetEdiStandard() == 2 && j(name, "*") != 0)
            {
                WriteText("</" + name + ">");
            }
            if (GetEdiStandard() == 6 && j(name, "*") != 0)
            {
                jsonWriter.ds();
                jsonWriter.@do();
            }
        }

        /// <summary>
        /// Writes one simple element at elementIndex. EndElement then advances the index. Example:
        /// three calls on a fresh segment fill positions 0, 1 and 2.
        /// </summary>
        public void WriteElement(string value)
        {
            EnsureSegment();
            StartElement();
            currentSegment.T(elementIndex, value);
            EndElement();
        }

        /// <summary>
        /// Closes an element left open before opening the next one. When the segment has a
        /// descriptor but gQ finds no node at this position, the position is beyond the schema and
        /// an exception is thrown.
        /// </summary>
        public void StartElement()
        {
            EnsureSegment();
            EdiNode node = null;
            if (elementOpen)
                EndElement();
            node = currentSegment.gQ(elementIndex);
            if (null == node)
            {
                if (currentSegment.e() != null)
                    throw new PgpException(1010, "Transaction schema does not include a data element at position " + elementIndex);
            }
            componentIndex = -1;
            subComponentIndex = -1;
            elementOpen = true;
        }

        /// <summary>
        /// Only an open element advances the index, so calling this twice moves elementIndex by
        /// one.
        /// </summary>
        public void EndElement()
        {
            EnsureSegment();
            if (elementOpen == true)
            {
                elementIndex = elementIndex + 1;
                elementOpen = false;
            }
        }

        /// <summary>
        /// Adds a repeat to the current element. When the element was already closed, elementIndex
        /// steps back to it. Example: after WriteElement at 2 leaves index 3, the repeat is added
        /// to element 2, and the next WriteElement writes there and moves back to 3.
        /// </summary>
        public void StartRepetition()
        {
            EnsureSegment();
            IEdiSyntax syntax = base.GetActiveEngine();
            if (syntax.qFU() == false)
                throw new PgpException(1010, "The current EDI standard/version does not support repeatable elements.");
            // Without a repetition character, repeats cannot be serialized, so the call is
            // refused.
            if (base.GetEngineFormat().i() == '\0')
                throw new PgpException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
            if (!elementOpen)
                elementIndex--;
            FieldCursor field;
            field = currentSegment.LQ(elementIndex);
            field.AddRepeat();
            componentIndex = -1;
            subComponentIndex = -1;
        }

        /// <summary>
        /// Pre-increments componentIndex. Example: the first call after StartElement writes
        /// component 0 and the second writes component 1, and each clears subComponentIndex for the
        /// new component.
        /// </summary>
        public void WriteComponent(string value)
        {
            EnsureSegment();
            if (!elementOpen)
                throw new PgpException(1010, "StartElement must be called before calling WriteComponentString.");
            currentSegment.G(elementIndex, componentIndex = componentIndex + 1, value);
            subComponentIndex = -1;
        }

        /// <summary>
        /// Writes into the current component at the next sub-component position, starting at 0
        /// after each WriteComponent.
        /// </summary>
        public void WriteSubComponent(string value)
        {
            EnsureSegment();
            if (!elementOpen)
                throw new PgpException(1010, "StartElement must be called before calling WriteComponentString.");
            currentSegment.a(elementIndex, componentIndex, subComponentIndex = subComponentIndex + 1, value);
        }

        /// <summary>
        /// Standard 2 only. The pending segment is written first if it has content, so the
        /// FunctionalGroup tag falls between segments.
        /// </summary>
        public void WriteFunctionalGroupTag(bool open)
        {
            if (GetEdiStandard() == 2)
            {
                if (currentSegment != null && currentSegment.m() > 0)
                    WriteCurrentSegment();
                WriteText("<" + ((open) ? "FunctionalGroup" : "/FunctionalGroup") + ">");
            }
        }
        /// <summary>
        /// Handles settings by key. When reader.X() is true, the current value is returned as a
        /// string; otherwise the value is parsed and stored, and "" is returned. Delimiter and
        /// suffix changes take effect only while no level is open. Keys not listed here go to the
        /// base class.
        /// </summary>
        protected internal override string GetSettingValue(ConfigReader reader)
        {
            string result = "";
            if (reader.a("ElementDelimiter"))
            {
                if (reader.X())
                    result = "" + GetElementDelimiter();
                else
                    SetElementDelimiter(ReadCharSetting(reader));
            }
            else if (reader.a("SegmentDelimiter"))
            {
                if (reader.X())
                    result = "" + GetSegmentDelimiter();
                else
                    SetSegmentDelimiter(ReadCharValue(reader, true));
            }
            else if (reader.a("ComponentDelimiter"))
            {
                if (reader.X())
                    result = "" + GetComponentDelimiter();
                else
                    SetComponentDelimiter(ReadCharSetting(reader));
            }
            else if (reader.a("ReleaseChar"))
            {
                if (reader.X())
                    result = "" + GetReleaseChar();
                else
                    SetReleaseChar(ReadCharSetting(reader));
            }
            else if (reader.a("RepetitionChar"))
            {
                if (reader.X())
                    result = "" + GetRepetitionChar();
                else
                    SetRepetitionChar(ReadCharSetting(reader));
            }
            else if (reader.a("IncludeUNA"))
            {
                if (reader.X())
                    result = "" + GetIncludeUna();
                else
                    SetIncludeUna(reader.a());
            }
            else if (reader.a("EdifactSyntaxVersion"))
            {
                if (reader.X())
                    result = GetEdifactSyntaxVersion();
                else
                    SetEdifactSyntaxVersion(reader.m());
            }

            else if (reader.a("SegmentSuffix"))
            {
                if (reader.X())
                    result = "" + GetEngineName();
                else
                    SetLineEnding(reader.e());
            }
            else if (reader.a("encoding"))
            {
                if (reader.X())
                    result = GetStrictValidation();
                else
                    SetEncodingName(reader.m());
            }
            else if (reader.a("CloseStreamAfterInterchange"))
            {
                if (reader.X())
                    result = "" + GetCloseStreamAfterInterchange();
                else
                    SetCloseStreamAfterInterchange(reader.a());
            }
            else if (reader.a("CrossFieldValidationEnabled"))
            {
                if (reader.X())
                    result = "" + GetCrossFieldValidation();
                else
                    SetCrossFieldValidation(reader.a());
            }
            else if (reader.a("FieldDatatypeValidationEnabled"))
            {
                if (reader.X())
                    result = "" + GetEngineFormat();
                else
                    SetFieldDatatypeValidation(reader.a());
            }
            else if (reader.a("TransactionOnly"))
            {
                if (reader.X())
                    result = "" + GetCommentStyle();
                else
                    SetStrictValidation(reader.a());
            }
            else if (reader.a("IncludeEmptyElements"))
            {
                if (reader.X())
                    result = "" + GetComponentTable();
                else
                    SetIncludeEmptyElements(reader.a());
            }


            else if (reader.a("ExpandQualifierValues"))
            {
                if (reader.X())
                    result = "" + GetExpandQualifierValues();
                else
                    SetCommentsEnabled(reader.a());
            }

            else if (reader.a("UNH2ControllingAgency"))
            {
                if (reader.X())
                    result = "" + GetCacheJsonSchemas();
                else
                    SetControllingAgency(reader.m());
            }

            else
                result = base.GetSettingValue(reader);

            return result;
        }

        /// <summary>
        /// Writes a prepared field into the current segment. When both the field and the segment
        /// have schemas, elementIndex moves forward until gQ returns a node that matches the
        /// field's schema, and an exception is thrown if the index reaches descriptor.P().
        /// Afterwards, text is set on the element just closed.
        /// </summary>
        public void WriteSegmentElements(FieldCursor field, string text)
        {
            EdiSegmentDescriptor descriptor = currentSegment.e();
            EdiNode fieldSchema = field.GetSchema();
            EdiNode node;
            if (null != fieldSchema && descriptor != null)
            {
                node = currentSegment.gQ(elementIndex);
                while (!node.qVY(fieldSchema))
                {
                    elementIndex += 1;
                    if (elementIndex >= descriptor.P())
                    {
                        throw EdiStringUtil.k(field.GetValue());
                    }
                    node = currentSegment.gQ(elementIndex);
                }
            }
            // A composite field becomes one element. Its components are written in order, and each
            // repeat after the first is opened with StartRepetition inside that same element.
            if (field.IsComposite())
            {
                int repeatCount = field.GetRepeatCount();
                if (repeatCount > 0)
                {
                    StartElement();
                    for (int repeat = 0; repeat < repeatCount; repeat++)
                    {
                        field.SetCurrentRepeat(repeat);
                        if (repeat > 0)
                            StartRepetition();
                        ElementList components = field.CurrentGroup();
                        // A field without component items is written as a single component holding
                        // its label text.
                        if (components == null || components.Count() <= 0)
                        {
                            WriteComponent(field.CurrentLabelText());
                        }
                        else
                        {
                            for (int index = 0; index < components.Count(); index++)
                            {
                                EdiElement2 component = components.GetItem(index);
                                bool composite = component.IsComposite();
                                // A composite component becomes an empty component followed by its
                                // sub-components. If it has none, its own name is written as a
                                // single sub-component.
                                WriteComponent(composite ? "" : component.GetName());
                                if (composite)
                                {
                                    if (component.GetCount() > 0)
                                    {
                                        for (int sub = 0; sub < component.a(); sub++)
                                        {
                                            EdiElement2 subComponent = component.e(sub);
                                            WriteSubComponent(subComponent.GetName());
                                        }
                                    }
                                    else
                                        WriteSubComponent(component.GetName());
                                }
                            }
                        }
                    }
                    EndElement();
                }
                else
                {
                    StartElement();
                    ElementList components = field.CurrentGroup();
                    if (components == null || components.Count() <= 0)
                    {
                        WriteComponent(field.CurrentLabelText());
                    }
                    else
                    {
                        for (int index = 0; index < components.Count(); index++)
                        {
                            EdiElement2 component = components.GetItem(index);
                            bool composite = component.IsComposite();
                            WriteComponent(composite ? "" : component.GetName());
                            if (composite)
                            {
                                if (component.GetCount() > 0)
                                {
                                    for (int sub = 0; sub < component.a(); sub++)
                                    {
                                        EdiElement2 subComponent = component.e(sub);
                                        WriteSubComponent(subComponent.GetName());
                                    }
                                }
                                else
                                    WriteSubComponent(component.GetName());
                            }
                        }
                    }
                    EndElement();
                }
            }
            else
            {
                // A simple field writes one element per repeat. Repeats after the first use
                // StartRepetition to step back onto the same element position.
                int repeatCount = field.GetRepeatCount();
                if (repeatCount > 0)
                {
                    for (int repeat = 0; repeat < repeatCount; repeat++)
                    {
                        field.SetCurrentRepeat(repeat);
                        if (repeat > 0)
                            StartRepetition();
                        WriteElement(field.CurrentLabelText());
                    }
                }
                else
                    WriteElement(field.CurrentLabelText());
            }
            SetElementText(text, true);
        }

        /// <summary>
        /// Returns the writer to its initial output state and closes any stream, even one the
        /// caller supplied, ignoring IOException. The option flags set in the constructor are left
        /// as they are.
        /// </summary>
        private void ResetAll()
        {
            segmentSuffix = 0;
            fileWriteMode = 0;
            headerWritten = false;
            parentState = 0;
            schema = null;
            loops = null;
            outputFile = "";
            outputText.D();
            base.SetRepeatCount(0);
            ResetCounters();
            if (outputStream != null)
            {
                try
                {
                    outputStream.ZA();
                }
                catch (IOException)
                {
                }
                outputStream = null;
            }

            // A new jsonWriter is built for each reset, so no loop or nesting context carries
            // over.
            jsonWriter = new JsonWebKey(listener, ekt);
        }


        /// <summary>
        /// Called by OpenOutput for every new output, so segment numbering and counts restart for
        /// each interchange written.
        /// </summary>
        private void ResetCounters()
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


        protected internal char GetComponentDelimiter()
        {
            char delimiter = base.GetEngineFormat().j();
            return delimiter;
        }


        /// <summary>
        /// The delimiter setters change the engine format only while state is 0; once a level is
        /// open they are silently ignored.
        /// </summary>
        protected internal void SetComponentDelimiter(char delimiter)
        {
            if (state == 0)
                base.GetEngineFormat().i(delimiter);
        }

        protected internal char GetElementDelimiter()
        {
            char delimiter = base.GetEngineFormat().u();
            return delimiter;
        }


        protected internal void SetElementDelimiter(char delimiter)
        {
            if (state == 0)
                base.GetEngineFormat().o(delimiter);
        }

        protected internal char GetSegmentDelimiter()
        {
            char delimiter = base.GetEngineFormat().N();
            return delimiter;
        }


        protected internal void SetSegmentDelimiter(char delimiter)
        {
            if (state == 0)
                base.GetEngineFormat().j(delimiter);
        }

        protected internal char GetRepetitionChar()
        {
            char delimiter = base.GetEngineFormat().i();
            return delimiter;
        }


        protected internal void SetRepetitionChar(char delimiter)
        {
            if (state == 0)
                base.GetEngineFormat().h(delimiter);
        }

        protected internal char GetReleaseChar()
        {
            char delimiter = base.GetEngineFormat().o();
            return delimiter;
        }


        protected internal void SetReleaseChar(char delimiter)
        {
            if (state == 0)
                base.GetEngineFormat().e(delimiter);
        }

        /// <summary>
        /// Only standard 1 has a syntax version stored in its engine. Every other standard reports
        /// "1", and the matching setter ignores them.
        /// </summary>
        private string GetEdifactSyntaxVersion()
        {
            string version;
            if (GetEdiStandard() == 1)
                version = ((EdiEnvelopeV0)base.GetActiveEngine()).y();
            else
                version = "1";
            return version;
        }

        private void SetEdifactSyntaxVersion(string version)
        {
            if (GetEdiStandard() == 1)
                ((EdiEnvelopeV0)base.GetActiveEngine()).a(version);
        }

        /// <summary>
        /// Runs only when no level is open, so nested Start calls keep using the stream that is
        /// already open.
        /// </summary>
        private void OpenOutput()
        {
            if (state != 0)
                return;

            // In mode 0, an existing file stops the write with code 306 before anything is opened.
            if (outputFile.Length > 0 && GetFileWriteMode() == 0)
            {
                if (EdiStringUtil.QQ(outputFile))
                    throw new PgpException(306, "File \"" + outputFile + "\" exists and FileWriteMode is not set to overwrite or append.");
            }

            ResetCounters();
            ownsStream = false;
            if (outputStream == null)
            { // output stream not set        
                if (outputFile.Length > 0)
                {
                    try
                    {
                        // The append flag is set only in mode 2.
                        outputStream = new FileOutputStream(outputFile, (GetFileWriteMode() == 2));
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(306, "An I/O exception has occurred: " + PgpException.o(ex));
                    }
                }
                else
                {
                    // With no file and discardOutput off, output is collected in memory and copied
                    // into outputText when flushed. With discardOutput on, outputStream stays
                    // null.
                    if (!discardOutput)
                        outputStream = new BufferStream();
                }
                ownsStream = true;
            }
            else
            {
                // A stream the caller set is closed after the interchange only when
                // closeStreamAfterInterchange is on.
                ownsStream = closeStreamAfterInterchange;
            }

        }

        /// <summary>
        /// Ends any open levels, then flushes the stream. An owned stream is also closed and
        /// nulled, so the next OpenOutput creates a new one. An IOException is rethrown as code
        /// 306.
        /// </summary>
        private void FlushOutput()
        {
            CloseToLevel(0);
            try
            {
                if (outputStream != null)
                {
                    outputStream.ZZ();

                    if (ownsStream)
                    {
                        if (outputStream is BufferStream)
                            outputText.j(((BufferStream)outputStream).j());
                        outputStream.ZA();
                        outputStream = null;
                    }
                }
            }
            catch (System.IO.IOException)
            {
                throw new PgpException(306, "Error writing data.");
            }
        }

        /// <summary>
        /// Ends levels from the innermost outward until state is no deeper than level. Each End
        /// method lowers state, which ends the loop.
        /// </summary>
        private void CloseToLevel(int level)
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
                throw new PgpException(1010, "A new segment must be started before writing elements or components to it.");
            }
        }


        /// <summary>
        /// Writes the pending segment, then ends exactly the innermost open level.
        /// </summary>
        private void CloseCurrentLevel()
        {
            WriteCurrentSegment();
            switch (state)
            {
                case 1:
                    EndInterchange();
                    break;

                case 2:
                    EndGroup();
                    break;

                case 3:
                    EndTransaction();
                    break;

            }
        }

        /// <summary>
        /// Serializes and writes the pending segment if there is one. The finally block resets the
        /// element, component and sub-component positions even when serializing throws, so the next
        /// segment starts clean.
        /// </summary>
        private void WriteCurrentSegment()
        {
            StringBuilder builder = new StringBuilder();
            string lineEnding = "";
            EdiXmlWriter xmlWriter = null;
            IEdiEnvelopeSyntax jsonSyntax = null;
            int headerFlag = 0;
            try
            {
                if (currentSegment != null)
                {
                    PrepareHeader();
                    // Validation runs only when an error level is set. Cross-field checks run only
                    // if cross-field validation is enabled.
                    if (GetErrorLevel() != 0)
                    {
                        currentSegment.Lw(GetEngineFormat());
                        currentSegment.y((ErrorSink)this, true);
                        if (GetCrossFieldValidation())
                        {
                            currentSegment.Sf(this);
                        }
                    }
                    if (GetEdiStandard() == 2)
                    {
                        // The XML writer gets the line ending as text: 1 gives CR, 2 gives LF, any
                        // other non-zero value gives CR LF, and 0 gives none.
                        if (segmentSuffix == 1)
                            lineEnding = "\r";
                        else if (segmentSuffix == 2)
                            lineEnding = "\n";
                        else if (segmentSuffix != 0)
                            lineEnding = "\r\n";
                        xmlWriter = (EdiXmlWriter)base.GetActiveEngine();
                        xmlWriter.SetOutputMode(base.GetCommentStyle());
                        xmlWriter.WriteDocumentNode(currentSegment, lineEnding, GetComponentTable(), GetExpandQualifierValues(), builder);
                    }
                    else if (GetEdiStandard() == 6)
                    {
                        jsonSyntax = (IEdiEnvelopeSyntax)base.GetActiveEngine();
                        jsonSyntax.j(currentSegment, GetComponentTable(), GetExpandQualifierValues(), builder, jsonWriter);
                    }
                    else
                    {
                        // For standard 5, FHS opening an interchange, BHS opening a group and MSH
                        // opening a transaction are serialized with headerFlag 1.
                        if (GetEdiStandard() == 5 && ((state == 1 && EdiStringUtil.l(currentSegment.w(), "FHS")) || (state == 2 && EdiStringUtil.l(currentSegment.w(), "BHS")) || (state == 3 && EdiStringUtil.l(currentSegment.w(), "MSH"))))
                        {
                            headerFlag = 1;
                        }
                        currentSegment.c(base.GetEngineFormat(), headerFlag, GetComponentTable(), builder);
                    }
                    byte[] data = ArrayUtilities.di(builder.ToString(), GetStrictValidation());
                    if (outputStream != null)
                        outputStream.LL(data);
                    // The listener receives the bytes even when there is no stream, for example
                    // when discardOutput is on.
                    NotifyBytesWritten(data);
                    currentSegment = null;
                    // Standard 6 output gets no line ending after segments.
                    if (GetEdiStandard() != 6)
                        WriteLineEnding();
                }
            }
            catch (System.IO.IOException ex)
            {
                throw EdiStringUtil.Ql(ex);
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
        /// Lets the engine process a segment before it is written, but only when that segment is
        /// one of the stored interchange, group or transaction headers.
        /// </summary>
        private void PrepareHeader()
        {
            if (currentSegment == interchangeHeader || currentSegment == groupHeader || currentSegment == transactionHeader)
            {
                base.GetActiveEngine().NoOpNodeHook(currentSegment);
            }
        }

        /// <summary>
        /// Makes segment the pending one, resets the element positions, and gives it the next
        /// running segment number.
        /// </summary>
        private void BeginSegment(EdiSegmentData segment)
        {
            currentSegment = segment;
            subComponentIndex = -1;
            componentIndex = -1;
            elementIndex = 0;
            elementOpen = false;
            segment.w(segmentIndex++);
        }

        /// <summary>
        /// Encodes text with the configured encoding and writes it followed by the line ending.
        /// Empty text writes nothing, not even the line ending.
        /// </summary>
        private void WriteText(string text)
        {
            byte[] data = ArrayUtilities.di(text, GetStrictValidation());
            WriteBytes(data, 0, data.Length);
        }

        private void WriteBytes(byte[] data, int offset, int length)
        {
            try
            {
                if (data != null && length > 0)
                {
                    if (outputStream != null)
                        outputStream.CK(data, offset, length);
                    NotifyBytesWritten(data);
                    WriteLineEnding();
                }
            }
            catch (System.IO.IOException ex)
            {
                throw EdiStringUtil.Ql(ex);
            }
        }

        /// <summary>
        /// Same mapping as segmentSuffix: 1 writes CR, 2 writes LF, any other non-zero value writes
        /// CR LF, and 0 writes nothing.
        /// </summary>
        private void WriteLineEnding()
        {
            byte[] data;
            if (segmentSuffix == 1)
                data = ArrayUtilities.di("\r", GetStrictValidation());
            else if (segmentSuffix == 2)
                data = ArrayUtilities.di("\n", GetStrictValidation());
            else if (segmentSuffix != 0)
                data = ArrayUtilities.di("\r\n", GetStrictValidation());
            else
                return;
            if (outputStream != null)
                outputStream.LL(data);
            NotifyBytesWritten(data);
        }

        /// <summary>
        /// Errors are dropped when no listener is set.
        /// </summary>
        public override void OnError(int code, string message)
        {
            if (listener != null)
                listener.U(code, message);
        }

        /// <summary>
        /// Passes on only code, message, line, segment, component, value and position. The element
        /// name and the element and component positions are not passed.
        /// </summary>
        public override void HandleSegmentError(int code, string message, int line, string segment, string element, string component, string value, int position, int elementPosition, int componentPosition)
        {

            NotifySegment(code, message, line, segment, component, value, position);
        }

        public virtual void NotifySegment(int code, string message, int line, string segment, string component, string value, int position)
        {
            if (listener != null)
                listener.x(code, message, line, segment, component, value, position);
        }

        /// <summary>
        /// Virtual, so subclasses can observe every chunk of bytes written.
        /// </summary>
        public virtual void NotifyBytesWritten(byte[] data)
        {
            if (listener != null)
                listener.qII(data);
        }

    }
}
