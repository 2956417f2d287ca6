/*
 * Turns a stream of characters into segments, tracks the interchange, group and transaction
 * envelopes around them, and checks their counts, control numbers and schema positions.
 * ProcessChar records each character. While state is 0, the characters build the opening segment
 * in headerBuffer until ReadSegmentChar sees its end for the current syntax version; after that
 * they go to the state machine. Segments reach ProcessSegment from that header logic, from the
 * Emit methods that synthesize missing openers and closers, and through ForwardSegment.
 * ProcessSegment classifies each tag through IEdiSyntax and passes results to the sink. SetSyntax
 * must come before any input.
 */
using System;
using System.Text;

namespace Compression
{
    internal sealed class EdiSegmentReader : IEdiSegmentSink
    {
        /// <summary>
        /// The value is 0 while the opening segment is collected by ReadSegmentChar and 1 once
        /// characters go to the state machine. It returns to 0 when an interchange-closing tag is
        /// processed, on Reset, and when ProcessElementText sees a version 5 header tag.
        /// </summary>
        private int state;

        /// <summary>
        /// ProcessSegment pre-increments this, so the first segment is numbered 1. Error positions
        /// reported for a segment still being matched use segmentCount + 1, the number that segment
        /// will receive.
        /// </summary>
        private int segmentCount;

        /// <summary>
        /// For syntax version 1 this is set once the first 9 buffered characters have been checked
        /// for a UNA prefix. For versions 2 and 6 it is copied from the syntax after each header
        /// segment.
        /// </summary>
        private bool unaSeen;

        /// <summary>
        /// An interchange-opening tag sets this and the closing tag clears it. EndInterchange and a
        /// second opener read it to decide whether a synthetic interchange trailer is needed first.
        /// </summary>
        private bool inInterchange;

        /// <summary>
        /// A transaction-opening tag sets this and a closing tag clears it. While it is false, a
        /// body segment gets a synthetic transaction opener first, unless the syntax reports qFW.
        /// </summary>
        private bool inTransaction;

        /// <summary>
        /// When true, ProcessSegment also calls Sf on each segment it validates.
        /// </summary>
        private bool retainSource;

        /// <summary>
        /// Passed to each segment's Lw during validation.
        /// </summary>
        private bool strictMode;

        /// <summary>
        /// Consulted only for syntax version 0. There it lets a line break, or the first escape
        /// character, end the header before the fixed length is reached.
        /// </summary>
        private bool hasReleaseChar;

        /// <summary>
        /// Passed with errorSink to each segment's y during validation. It is true by default, and
        /// Reset leaves it unchanged.
        /// </summary>
        private bool trimValues;

        /// <summary>
        /// Index 0 counts segments in the current transaction, index 1 transactions in the current
        /// group, and index 2 groups in the current interchange. Closers compare their first field
        /// with these. An interchange with no groups and three transactions leaves counters[2] at
        /// 0, so its count is checked against counters[1], which is 3.
        /// </summary>
        private int[] counters = new int[3];

        /// <summary>
        /// Read with GetNodeName from the interchange opener and compared with the closer's value
        /// by ValidateControlNumber. It is cleared when the interchange closes.
        /// </summary>
        private string interchangeControlNumber;

        /// <summary>
        /// Read with GetNodeValue when a group opens. It stays empty if that read fails with code
        /// 1011.
        /// </summary>
        private string groupControlNumber;

        /// <summary>
        /// Read with GetNodeText when a transaction opens and checked when the transaction closes.
        /// </summary>
        private string transactionControlNumber;

        /// <summary>
        /// Only its first character is ever examined, and only when the string is non-empty.
        /// </summary>
        private string escapeChars;

        /// <summary>
        /// Decides where segments end, classifies tags and builds synthetic segments. Most methods
        /// use it without a null check.
        /// </summary>
        private IEdiSyntax syntax;

        /// <summary>
        /// Cleared by Reset, by SelectSchema and after a TXE tag. A TXS tag keeps a schema that is
        /// already set instead of selecting a new one.
        /// </summary>
        private EdiSchema schema;

        /// <summary>
        /// The current node in the schema tree. Null turns schema matching off, and
        /// AdvanceSchemaCursor then returns at once.
        /// </summary>
        private EdiSchemaCursor cursor;

        private ErrorSink errorSink;

        /// <summary>
        /// Zero switches off count, control number, schema and per-segment validation. The
        /// constructor leaves it at 0, while Reset sets it to 1.
        /// </summary>
        private int nestingLevel;

        /// <summary>
        /// Receives characters once the header is done. SetSyntax replaces it, and every new
        /// instance is handed this reader through y.
        /// </summary>
        private EdiStateMachine stateMachine = new EdiStateMachine();

        /// <summary>
        /// Downstream receiver of notifications and segments. It may be null, in which case every
        /// Notify method does nothing.
        /// </summary>
        private IEdiSegmentSink sink = null;

        /// <summary>
        /// Scratch segment reused by BeginSchemaGroup and ProcessElementText to move the cursor by
        /// tag alone. Calling i(null) and then Q(tag) prepares it each time.
        /// </summary>
        private EdiSegmentData lookupSegment = new EdiSegmentData();

        /// <summary>
        /// Weight is incremented on each line feed and Tally is reset to 0. Tally counts every
        /// other character except carriage returns. Synthetic segments are stamped with these two
        /// values.
        /// </summary>
        private Measurement position;

        /// <summary>
        /// Characters of the opening segment while state is 0. Leading whitespace and byte order
        /// marks are never added to an empty buffer.
        /// </summary>
        private System.Text.StringBuilder headerBuffer = new System.Text.StringBuilder();

        /// <summary>
        /// Every character received since the last segment was processed. It is emptied at the end
        /// of each ProcessSegment and becomes the content of a synthetic transaction opener.
        /// </summary>
        private System.Text.StringBuilder segmentText = new System.Text.StringBuilder();

        /// <summary>
        /// Registers the reader with the default state machine. Syntax, schema and error sink stay
        /// null until set, so SetSyntax is required before StartInterchange or ProcessChar. Unlike
        /// Reset, this leaves nestingLevel at 0, which keeps validation off.
        /// </summary>
        public EdiSegmentReader(IEdiSegmentSink p)
        {
            this.sink = p;
            this.stateMachine.y(this);
            this.syntax = null;
            this.errorSink = null;
            this.schema = null;
            this.state = 0;
            this.segmentCount = 0;
            this.position = new Measurement();
            this.unaSeen = false;
            this.inInterchange = false;
            this.inTransaction = false;
            this.retainSource = false;
            this.strictMode = false;
            this.hasReleaseChar = false;
            this.escapeChars = "";
            this.trimValues = true;
            this.cursor = null;
            this.ResetCounter(0);
            this.ResetCounter(1);
            this.ResetCounter(2);
        }

        /// <summary>
        /// Returns the interchange control number. It is null before the first interchange or
        /// Reset, and empty after an interchange closes or Reset.
        /// </summary>
        public string GetHeaderValue()
        {
            string result = this.interchangeControlNumber;
            return result;
        }
        /// <summary>
        /// Returns the transaction control number. It is null until a transaction opens or Reset
        /// runs.
        /// </summary>
        public string GetTrailerValue()
        {
            string result = this.transactionControlNumber;
            return result;
        }
        public bool IsUnaSeen()
        {
            bool result = this.unaSeen;
            return result;
        }
        public void SetUnaSeen(bool p)
        {
            this.unaSeen = p;
        }
        /// <summary>
        /// Chooses the state machine from the new syntax: an EdiSegmentStateMachine built on it
        /// when qFY() is positive, otherwise a fresh EdiStateMachine. The previous machine is
        /// dropped in both cases, so calling this mid-stream discards whatever it held.
        /// </summary>
        public void SetSyntax(IEdiSyntax p)
        {
            this.syntax = p;
            bool bFlag = !this.IsSchemaMode();
            if (!bFlag)
            {
                this.stateMachine = new EdiSegmentStateMachine(this.syntax);
            }
            else
            {
                this.stateMachine = new EdiStateMachine();
            }
            this.stateMachine.y(this);
        }
        public void SetSchema(EdiSchema p)
        {
            this.schema = p;
        }
        public void SetErrorSink(ErrorSink p)
        {
            this.errorSink = p;
        }
        public bool IsRetainSource()
        {
            bool result = this.retainSource;
            return result;
        }
        public void SetRetainSource(bool p)
        {
            this.retainSource = p;
        }
        public bool IsStrictMode()
        {
            bool result = this.strictMode;
            return result;
        }
        public void SetStrictMode(bool p)
        {
            this.strictMode = p;
        }
        public bool HasReleaseChar()
        {
            bool result = this.hasReleaseChar;
            return result;
        }
        public void SetHasReleaseChar(bool p)
        {
            this.hasReleaseChar = p;
        }
        public string GetEscapeChars()
        {
            string result = this.escapeChars;
            return result;
        }
        public void SetEscapeChars(string p)
        {
            this.escapeChars = p;
        }
        public bool IsTrimValues()
        {
            bool result = this.trimValues;
            return result;
        }
        public void SetTrimValues(bool p)
        {
            this.trimValues = p;
        }
        public string GetSegmentText()
        {
            string result;
            bool bFlag = this.segmentText.Length > 0;
            if (bFlag)
            {
                result = this.segmentText.ToString();
            }
            else
            {
                result = "";
            }
            return result;
        }
        public int GetNestingLevel()
        {
            int result = this.nestingLevel;
            return result;
        }
        public void SetNestingLevel(int p)
        {
            this.nestingLevel = p;
        }
        /// <summary>
        /// Prepares the reader for a new stream. It keeps the sink, syntax, error sink,
        /// retainSource and trimValues, but clears the schema, so SetSchema must follow if one is
        /// wanted. nestingLevel becomes 1, which turns validation on.
        /// </summary>
        public void Reset()
        {
            this.schema = null;
            this.state = 0;
            this.segmentCount = 0;
            this.position = new Measurement();
            this.unaSeen = false;
            this.inInterchange = false;
            this.inTransaction = false;
            this.strictMode = false;
            this.hasReleaseChar = false;
            this.escapeChars = "";
            this.cursor = null;
            this.nestingLevel = 1;
            // The current state machine is reset in place rather than replaced.
            this.stateMachine.D();
            EdiStringUtil.D(this.headerBuffer, 0);
            EdiStringUtil.D(this.segmentText, 0);
            this.ResetCounter(0);
            this.ResetCounter(1);
            this.ResetCounter(2);
            this.interchangeControlNumber = "";
            this.groupControlNumber = "";
            this.transactionControlNumber = "";
        }
        /// <summary>
        /// Synthesizes an interchange header when nothing has been read yet and qFp() is false,
        /// then moves to state 1 so following characters skip header detection. After the header
        /// has been read, or on a second call, it does nothing.
        /// </summary>
        public void StartInterchange()
        {
            bool bFlag = this.state != 0 || this.syntax.qFp();
            if (!bFlag)
            {
                this.EmitInterchangeHeader();
                this.state = 1;
            }
        }
        /// <summary>
        /// Flushes the state machine with qFE, then closes what is still open. If an interchange is
        /// open and qFb() is false, it emits an interchange trailer; otherwise, if a transaction is
        /// open and qFn() is false, it emits a transaction trailer. At most one synthetic segment
        /// is created here directly.
        /// </summary>
        public void EndInterchange()
        {
            this.stateMachine.qFE();
            bool bFlag = !this.inInterchange || this.syntax.qFb();
            if (!bFlag)
            {
                this.EmitInterchangeTrailer();
            }
            else
            {
                bFlag = !this.inTransaction || this.syntax.qFn();
                if (!bFlag)
                {
                    this.EmitTransactionTrailer();
                }
            }
        }
        public void ProcessChar(char p)
        {
            bool bFlag;
            // With input A, B, LF, C, Tally goes to 1 and then 2; the line feed adds 1 to Weight
            // and sets Tally to 0; C then sets Tally to 1. A carriage return changes neither
            // value.
            bool flag = !(p == '\n');
            if (!flag)
            {
                this.position.Weight++;
                this.position.Tally = 0;
            }
            else
            {
                flag = (p == '\n' || p == '\r');
                if (!flag)
                {
                    this.position.Tally++;
                }
            }
            // Appended before routing, so the character that completes a segment is part of
            // segmentText when that segment is processed.
            this.segmentText.Append(p);
            bFlag = false;
            switch (this.state)
            {
                case 0:
                    {
                        // A true result means the header segment has been completed and processed,
                        // so later characters bypass header detection.
                        bFlag = this.ReadSegmentChar(this.position, p);
                        flag = bFlag;
                        if (flag)
                        {
                            this.state = 1;
                        }
                        break;
                    }
                case 1:
                    {
                        // Versions 2 and 6 use state machine overloads that take the syntax cast
                        // to EdiXmlWriter or IEdiEnvelopeSyntax. The cast throws if the syntax
                        // reporting that version is not of that type.
                        flag = (this.syntax.GetSyntaxVersion() == 2);
                        if (flag)
                        {
                            this.stateMachine.a(this.position, p, (EdiXmlWriter) this.syntax);
                        }
                        else
                        {
                            flag = (this.syntax.GetSyntaxVersion() == 6);
                            if (flag)
                            {
                                this.stateMachine.y(this.position, p, (IEdiEnvelopeSyntax) this.syntax);
                            }
                            else
                            {
                                this.stateMachine.f(this.position, p);
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Collects the opening segment one character at a time and returns true once its end has
        /// been seen and the segment processed. The end rule depends on GetSyntaxVersion. Any
        /// version not handled below never returns true here.
        /// </summary>
        public bool ReadSegmentChar(Measurement p, char t)
        {
            IEdiCompositeElement delimiters;
            EdiSegmentData segment;
            char lastChar;
            EdiSegmentData headerSegment;
            EdiSegmentData envelopeSegment;
            EdiXmlWriter writer;
            IEdiEnvelopeSyntax envelope;
            bool result;
            // Whitespace and U+FEFF are skipped only while the buffer is empty. Once anything is
            // buffered, every character is kept.
            bool flag = this.headerBuffer.Length != 0 || (!char.IsWhiteSpace(t) && t != '\ufeff');
            if (!flag)
            {
                result = false;
                return result;
            }
            this.headerBuffer.Append(t);
            // Version 0 headers have a fixed length: the 106th buffered character ends the header,
            // whatever that character is.
            flag = (this.syntax.GetSyntaxVersion() == 0);
            if (flag)
            {
                flag = (this.headerBuffer.Length < 106);
                if (!flag)
                {
                    this.ProcessHeaderBuffer(p);
                    EdiStringUtil.D(this.headerBuffer, 0);
                    result = true;
                    return result;
                }
                // With a release character configured, a CR, an LF or the first escape character
                // ends the header early. Before the buffer is processed, y(true) is called on the
                // syntax as IEdiControlSyntax.
                flag = (this.HasReleaseChar() && (t == '\r' || t == '\n' || (this.escapeChars.Length > 0 && t == this.escapeChars[0])));
                if (flag)
                {
                    flag = (this.syntax.GetSyntaxVersion() == 0);
                    if (flag)
                    {
                        (this.syntax as IEdiControlSyntax).y(true);
                    }
                    // The length passed to D is one less than the buffer for a line break and the
                    // full length for the escape character. So only the line break is cut before
                    // parsing.
                    EdiStringUtil.D(this.headerBuffer, this.headerBuffer.Length - ((this.escapeChars.Length > 0 && t == this.escapeChars[0]) ? 0 : 1));
                    this.ProcessHeaderBuffer(p);
                    EdiStringUtil.D(this.headerBuffer, 0);
                    result = true;
                    return result;
                }
            }
            else
            {
                // Version 7 ends the header at the delimiter from i().N() or at any line break.
                // The terminating character stays in the buffer.
                flag = (this.syntax.GetSyntaxVersion() == 7);
                if (flag)
                {
                    flag = (t == this.syntax.i().N() || t == '\r' || t == '\n');
                    if (flag)
                    {
                        this.ProcessHeaderBuffer(p);
                        EdiStringUtil.D(this.headerBuffer, 0);
                        result = true;
                        return result;
                    }
                }
                else
                {
                    // Version 1 first waits for 9 characters. If they start with UNA, the syntax
                    // parses them and they are discarded; otherwise they stay buffered as the
                    // start of the header. Either way unaSeen becomes true, and the header then
                    // ends on a character accepted by i().f.
                    flag = (this.syntax.GetSyntaxVersion() == 1);
                    if (flag)
                    {
                        flag = this.unaSeen;
                        if (flag)
                        {
                            delimiters = this.syntax.i();
                            flag = delimiters.f(t);
                            if (flag)
                            {
                                segment = this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
                                this.ProcessSegment(segment);
                                this.stateMachine.h(this.syntax.i());
                                EdiStringUtil.D(this.headerBuffer, 0);
                                result = true;
                                return result;
                            }
                        }
                        else
                        {
                            flag = (this.headerBuffer.Length == 9);
                            if (flag)
                            {
                                flag = (this.headerBuffer.ToString().IndexOf("UNA", System.StringComparison.Ordinal) == 0);
                                if (flag)
                                {
                                    // The returned segment is discarded and the buffer cleared, so
                                    // the UNA prefix never becomes a processed segment.
                                    this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
                                    EdiStringUtil.D(this.headerBuffer, 0);
                                }
                                this.unaSeen = true;
                            }
                            result = false;
                            return result;
                        }
                    }
                    else
                    {
                        flag = (this.syntax.GetSyntaxVersion() == 3);
                        if (flag)
                        {
                            // t has already been appended, so Length - 2 holds the character just
                            // before t. When t is the only character, '\0' is used instead.
                            lastChar = ((this.headerBuffer.Length < 2) ? '\0' : this.headerBuffer[this.headerBuffer.Length - 2]);
                            delimiters = this.syntax.i();
                            // Splits only on a delimiter that does not follow the release (escape)
                            // character; a delimiter as the first character never splits.
                            flag = (delimiters.f(t) && lastChar != '\0' && !delimiters.N(lastChar));
                            if (flag)
                            {
                                headerSegment = this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
                                this.ProcessSegment(headerSegment);
                                this.stateMachine.h(this.syntax.i());
                                EdiStringUtil.D(this.headerBuffer, 0);
                                result = true;
                                return result;
                            }
                            result = false;
                            return result;
                        }
                        else
                        {
                            // Version 5 ends the header at a carriage return. If no interchange is
                            // open and the segment's tag is not an interchange opener, a synthetic
                            // interchange header is processed first. Only this version also calls
                            // the state machine's f() afterwards.
                            flag = (this.syntax.GetSyntaxVersion() == 5);
                            if (flag)
                            {
                                flag = (t == '\r');
                                if (flag)
                                {
                                    headerSegment = this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
                                    flag = (this.inInterchange || this.syntax.w(headerSegment.w()));
                                    if (!flag)
                                    {
                                        this.EmitInterchangeHeader();
                                    }
                                    this.ProcessSegment(headerSegment);
                                    this.stateMachine.h(this.syntax.i());
                                    this.stateMachine.f();
                                    EdiStringUtil.D(this.headerBuffer, 0);
                                    result = true;
                                    return result;
                                }
                            }
                            else
                            {
                                // Version 2 ends the header at '>' and version 6 at '}'. The
                                // buffer is emptied even when ResolveContextNode returns null; the
                                // method then returns false and scanning resumes from an empty
                                // buffer. Neither version passes delimiters to the state machine
                                // here.
                                flag = (this.syntax.GetSyntaxVersion() == 2);
                                if (flag)
                                {
                                    flag = (t == '>');
                                    if (flag)
                                    {
                                        envelopeSegment = this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
                                        EdiStringUtil.D(this.headerBuffer, 0);
                                        flag = (envelopeSegment != null);
                                        if (flag)
                                        {
                                            writer = (EdiXmlWriter) this.syntax;
                                            // unaSeen mirrors IsUnaWritten of the syntax acting as
                                            // writer.
                                            this.SetUnaSeen(writer.IsUnaWritten());
                                            this.ProcessSegment(envelopeSegment);
                                            result = true;
                                            return result;
                                        }
                                    }
                                }
                                else
                                {
                                    flag = (this.syntax.GetSyntaxVersion() == 6);
                                    if (flag)
                                    {
                                        flag = (t == '}');
                                        if (flag)
                                        {
                                            envelopeSegment = this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
                                            EdiStringUtil.D(this.headerBuffer, 0);
                                            flag = (envelopeSegment != null);
                                            if (flag)
                                            {
                                                envelope = (IEdiEnvelopeSyntax) this.syntax;
                                                this.SetUnaSeen(envelope.X());
                                                this.ProcessSegment(envelopeSegment);
                                                result = true;
                                                return result;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Shared end step for versions 0 and 7. It parses the whole buffer as one segment,
        /// processes it, and hands i() to the state machine through h. Callers empty the buffer
        /// afterwards.
        /// </summary>
        private void ProcessHeaderBuffer(Measurement p)
        {
            EdiSegmentData segment = this.syntax.ResolveContextNode(p, this.headerBuffer.ToString());
            this.ProcessSegment(segment);
            this.stateMachine.h(this.syntax.i());
        }
        /// <summary>
        /// Drops the current schema and starts a schema group keyed by GetNodeKey for the segment.
        /// A cursor is created only if schema is non-null again once the sink's BeginSchemaGroup
        /// has returned.
        /// </summary>
        private void SelectSchema(EdiSegmentData p)
        {
            this.schema = null;
            string target = this.syntax.GetNodeKey(p);
            this.BeginSchemaGroup(this.syntax, target);
        }
        /// <summary>
        /// Moves the cursor to the schema node matching p and attaches that node's descriptor to p.
        /// With no cursor it does nothing. If the cursor climbs past the top of the schema,
        /// ReportUnexpectedSegment records an error on p and no descriptor is attached.
        /// </summary>
        private void AdvanceSchemaCursor(EdiSegmentData p)
        {
            EdiSchemaCursor next;
            EdiSegmentDescriptor descriptor;
            int savedIndex;
            bool bFlag = this.cursor == null;
            if (bFlag)
            {
                return;
            }
            next = null;
            // While the current node does not match, a sibling search may start. If m() holds and
            // i() is not positive or z() is below i(), the nodes reached from se() through sK()
            // are tried, and a match is kept in next. With i() 3, a z() of 2 allows that search
            // but a z() of 3 does not.
            while (!this.cursor.w(p))
            {
                bFlag = (this.cursor.m() && (this.cursor.i() <= 0 || this.cursor.z() < this.cursor.i()));
                if (bFlag)
                {
                    next = this.cursor.se();
                    while (!next.w(p))
                    {
                        if (!next.sK())
                        {
                            next = null;
                            break;
                        }
                    }
                    if (next != null)
                    {
                        break;
                    }
                }
                // An unmatched node is reported through o unless j() holds or validation is off.
                // The position given is the number p is about to receive.
                bFlag = (this.cursor.j() || this.GetNestingLevel() == 0);
                if (!bFlag)
                {
                    this.cursor.o(this.errorSink, this.segmentCount + 1, p);
                }
                // When sK() cannot move on, the cursor climbs to ss(), sending NotifyPop if s() or
                // j() holds. Reaching null means nothing in scope matches.
                bFlag = this.cursor.sK();
                if (!bFlag)
                {
                    bFlag = (this.cursor.s() || this.cursor.j());
                    if (bFlag)
                    {
                        this.NotifyPop();
                    }
                    this.cursor = this.cursor.ss();
                    bFlag = (this.cursor == null);
                    if (bFlag)
                    {
                        this.ReportUnexpectedSegment(p);
                        return;
                    }
                }
            }
            // Once matched, each node where y() or m() holds is announced to the sink by a() or
            // u(), marked with T() and checked with G. The cursor then moves to the remembered
            // next if there is one, otherwise to se().
            while (this.cursor.y() || this.cursor.m())
            {
                this.NotifyText(this.cursor.y() ? this.cursor.a() : this.cursor.u());
                this.cursor.T();
                bFlag = (this.GetNestingLevel() == 0);
                if (!bFlag)
                {
                    this.cursor.G(this.errorSink, this.segmentCount + 1, this.cursor.B(), p.gw(0), p.gX(0));
                }
                bFlag = (next == null);
                if (!bFlag)
                {
                    this.cursor = next;
                    next = null;
                }
                else
                {
                    this.cursor = this.cursor.se();
                }
            }
            // p carries the number segmentCount + 1 only during D, so descriptor validation
            // reports that position. Its own index is restored afterwards.
            descriptor = this.cursor.c();
            savedIndex = p.l();
            p.w(this.segmentCount + 1);
            bFlag = (this.IsSchemaMode() || this.GetNestingLevel() == 0);
            if (!bFlag)
            {
                p.D(descriptor, this.errorSink);
            }
            p.X(descriptor);
            p.w(savedIndex);
            this.cursor.T();
        }
        /// <summary>
        /// Handles every parsed or synthetic segment: numbers it, lets the syntax resolve and close
        /// it, updates envelope state from its tag, validates it and empties segmentText. The Emit
        /// methods call back into this method, so a synthetic segment is fully processed before the
        /// current one continues. A null segment is ignored.
        /// </summary>
        private void ProcessSegment(EdiSegmentData p)
        {
            bool flag = !(p != null);
            if (flag)
            {
                return;
            }
            // Pre-increment, so the first segment is numbered 1.
            p.w(this.segmentCount = this.segmentCount + 1);
            try
            {
                // A descriptor is looked up by tag only when none is attached yet.
                flag = !(p.e() != null);
                if (flag)
                {
                    p.X(this.syntax.FindChildNode(p.w()));
                }
                this.syntax.CloseNode(p);
            }
            catch (PgpException ex)
            {
                // Codes 1101, 1103 and 1104 are reported and processing continues, but only when
                // an error sink exists; without one, every code is rethrown. Code 1102 is reported
                // if possible and the interchange start is still announced, with any failure there
                // ignored, and the exception is then rethrown.
                flag = (ex.y() == 1101 && this.errorSink != null);
                if (flag)
                {
                    this.errorSink.U(10, PgpException.o((System.Exception) ex), p.l(), p.w(), "024", "8", "1", p.m() + 1, p.gw(p.m() + 1), p.gX(p.m() + 1));
                }
                else
                {
                    flag = (ex.y() == 1103 && this.errorSink != null);
                    if (flag)
                    {
                        this.errorSink.U(12, PgpException.o((System.Exception) ex), p.l(), p.w(), "014", "8", "8", p.m() + 1, p.gw(p.m() + 1), p.gX(p.m() + 1));
                    }
                    else
                    {
                        flag = (ex.y() == 1104 && this.errorSink != null);
                        if (flag)
                        {
                            this.errorSink.U(12, PgpException.o((System.Exception) ex), p.l(), p.w(), "015", "8", "9", p.m() + 1, p.gw(p.m() + 1), p.gX(p.m() + 1));
                        }
                        else
                        {
                            flag = (ex.y() == 1102);
                            if (flag)
                            {
                                try
                                {
                                    flag = (this.errorSink != null);
                                    if (flag)
                                    {
                                        this.errorSink.U(10, PgpException.o((System.Exception) ex), p.l(), p.w(), "022", "8", "1", p.m() + 1, p.gw(p.m() + 1), p.gX(p.m() + 1));
                                    }
                                    this.NotifyInterchangeStart(p);
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                            throw ex;
                        }
                    }
                }
            }
            // Tags are tested in this order: w, Lw, X, Li, Q and f, with anything else treated as
            // a body segment. The branches act as interchange opener, interchange closer, group
            // opener, group closer, transaction opener and transaction closer, judged by the
            // counters and control numbers each one touches.
            string text = p.w();
            flag = this.syntax.w(text);
            if (flag)
            {
                // A new opener while an interchange is open first emits the interchange trailer,
                // unless qFb() is true. The group and transaction counters then restart.
                flag = (this.inInterchange && !this.syntax.qFb());
                if (flag)
                {
                    this.EmitInterchangeTrailer();
                }
                this.inInterchange = true;
                this.NotifyInterchangeStart(p);
                this.ResetCounter(2);
                this.ResetCounter(1);
                this.interchangeControlNumber = this.syntax.GetNodeName(p);
            }
            else
            {
                flag = this.syntax.Lw(text);
                if (flag)
                {
                    // An open transaction is closed first unless qFn() is true. Closing the
                    // interchange returns to state 0, so following characters are scanned as a new
                    // header. All three control numbers are cleared after they are checked.
                    flag = (this.inTransaction && !this.syntax.qFn());
                    if (flag)
                    {
                        this.EmitTransactionTrailer();
                    }
                    this.inInterchange = false;
                    this.NotifyMessageStart(p);
                    flag = (this.GetNestingLevel() == 0);
                    if (!flag)
                    {
                        this.ValidateTotalCount(3, p, 2);
                        this.ValidateControlNumber(4, p, this.interchangeControlNumber);
                    }
                    this.interchangeControlNumber = "";
                    this.groupControlNumber = "";
                    this.transactionControlNumber = "";
                    this.state = 0;
                }
                else
                {
                    flag = this.syntax.X(text);
                    if (flag)
                    {
                        // A group restarts the transaction count, adds one to the group count, and
                        // keeps an empty control number if reading it fails with 1011.
                        this.NotifyGroupStart(p);
                        this.ResetCounter(1);
                        this.IncrementCounter(2);
                        this.groupControlNumber = "";
                        try
                        {
                            this.groupControlNumber = this.syntax.GetNodeValue(p);
                        }
                        catch (PgpException ex)
                        {
                            flag = (ex.y() == 1011);
                            if (flag)
                            {
                                if (this.errorSink != null)
                                {
                                    this.errorSink.U(10, PgpException.o((System.Exception) ex), p.l(), p.w(), "024", "8", "1", p.m() + 1, p.gw(p.m() + 1), p.gX(p.m() + 1));
                                }
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                    else
                    {
                        flag = this.syntax.Li(text);
                        if (flag)
                        {
                            flag = (this.inTransaction && !this.syntax.qFn());
                            if (flag)
                            {
                                this.EmitTransactionTrailer();
                            }
                            this.NotifyBodyStart(p);
                            flag = (this.GetNestingLevel() == 0);
                            if (!flag)
                            {
                                this.ValidateTotalCount(2, p, 1);
                                this.ValidateControlNumber(5, p, this.groupControlNumber);
                            }
                        }
                        else
                        {
                            // Opening a transaction selects a schema, except that TXS keeps a
                            // schema already set. The opener counts as a segment of its own
                            // transaction only when the active syntax, which is the inner writer
                            // if present, reports qFW.
                            flag = this.syntax.Q(text);
                            if (flag)
                            {
                                flag = (this.inTransaction && !this.syntax.qFn());
                                if (flag)
                                {
                                    this.EmitTransactionTrailer();
                                }
                                this.inTransaction = true;
                                flag = (!text.Equals("TXS") || this.schema == null);
                                if (flag)
                                {
                                    this.SelectSchema(p);
                                }
                                // If a cursor exists and the syntax supplied no descriptor, the
                                // cursor's current node supplies one and e() is called on the
                                // cursor.
                                flag = (this.cursor == null || p.e() != null);
                                if (!flag)
                                {
                                    p.X(this.cursor.c());
                                    this.cursor.e();
                                }
                                this.NotifyBodyEnd(p);
                                this.ResetCounter(0);
                                this.IncrementCounter(1);
                                IEdiSyntax activeSyntax = (this.syntax.GetInnerWriter() != null) ? this.syntax.GetInnerWriter() : this.syntax;
                                flag = activeSyntax.qFW();
                                if (flag)
                                {
                                    this.IncrementCounter(0);
                                }
                                this.transactionControlNumber = this.syntax.GetNodeText(p);
                            }
                            else
                            {
                                // Closing a transaction unwinds the cursor through every node
                                // where s() or j() holds, with a NotifyPop for each, and TXE also
                                // drops the schema. With qFW and qFn both true, five body segments
                                // give a count of 1 + 5 + 1 = 7 to check against.
                                flag = this.syntax.f(text);
                                if (flag)
                                {
                                    while (this.cursor != null && (this.cursor.s() || this.cursor.j()))
                                    {
                                        this.NotifyPop();
                                        this.cursor = this.cursor.ss();
                                    }
                                    this.inTransaction = false;
                                    flag = text.Equals("TXE");
                                    if (flag)
                                    {
                                        this.schema = null;
                                    }
                                    this.NotifyMessageEnd(p);
                                    flag = this.syntax.qFn();
                                    if (flag)
                                    {
                                        this.IncrementCounter(0);
                                    }
                                    flag = (this.GetNestingLevel() == 0);
                                    if (!flag)
                                    {
                                        this.ValidateTotalCount(1, p, 0);
                                        this.ValidateControlNumber(6, p, this.transactionControlNumber);
                                    }
                                }
                                else
                                {
                                    // A body segment outside a transaction gets a synthetic opener
                                    // first unless qFW() is true. The opener's single element is
                                    // the raw text received so far and its tag comes from k(). It
                                    // passes through ProcessSegment recursively, which also
                                    // empties segmentText.
                                    flag = (this.inTransaction || this.syntax.qFW());
                                    if (!flag)
                                    {
                                        EdiSegmentData bodySegment = new EdiSegmentData(this.position.Weight, this.position.Tally);
                                        bodySegment.T(0, this.segmentText.ToString());
                                        this.syntax.WriteRecordHeader(null, p.w(), bodySegment);
                                        bodySegment.Q(this.syntax.k());
                                        this.ProcessSegment(bodySegment);
                                        // If there is now a cursor and p still has no descriptor,
                                        // p is matched against the cursor and closed by the syntax
                                        // again.
                                        flag = (this.cursor == null || p.e() != null);
                                        if (!flag)
                                        {
                                            this.AdvanceSchemaCursor(p);
                                            this.syntax.CloseNode(p);
                                        }
                                    }
                                    // Every body segment counts toward the transaction total and
                                    // is forwarded to the sink before the schema checks.
                                    this.IncrementCounter(0);
                                    this.EmitSegmentToSink(p);
                                    // With a cursor and validation on, schema mode first validates
                                    // p against its own descriptor, then the cursor checks p with
                                    // G.
                                    flag = (this.cursor == null || this.GetNestingLevel() == 0);
                                    if (!flag)
                                    {
                                        flag = (this.IsSchemaMode() && p.e() != null);
                                        if (flag)
                                        {
                                            p.D(p.e(), this.errorSink);
                                        }
                                        this.cursor.G(this.errorSink, p.l(), p.w(), p.gw(0), p.gX(0));
                                    }
                                    // A transaction closes automatically when the schema has more
                                    // than two children and its last child is a level 1 node
                                    // without children whose DescribeTag matches this tag under
                                    // EdiStringUtil.l. This happens only when qFn() is false.
                                    flag = (this.inTransaction && !this.syntax.qFn() && this.schema != null && this.schema.GetChildCount() > 2);
                                    if (flag)
                                    {
                                        SchemaNode lastChild = this.schema.GetChild(this.schema.GetChildCount() - 1);
                                        flag = (lastChild.GetLevel() == 1 && lastChild.GetChildCount() <= 0 && EdiStringUtil.l(lastChild.DescribeTag(), text));
                                        if (flag)
                                        {
                                            this.EmitTransactionTrailer();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            flag = (this.GetNestingLevel() == 0);
            if (!flag)
            {
                // Per-segment validation runs unless the nesting level is 0. It is also skipped
                // for a TXE segment whose m() is 0.
                bool flag2 = p.w().Equals("TXE") && p.m() == 0;
                if (!flag2)
                {
                    p.Lw(this.strictMode);
                    p.y(this.errorSink, this.trimValues);
                    flag = this.retainSource;
                    if (flag)
                    {
                        p.Sf(this.errorSink);
                    }
                }
            }
            // Emptied last. Recursive calls above clear it too, so the outer segment also finishes
            // with an empty buffer.
            EdiStringUtil.D(this.segmentText, 0);
        }
        private void IncrementCounter(int p)
        {
            this.counters[p]++;
        }
        private void ResetCounter(int p)
        {
            this.counters[p] = 0;
        }
        private int GetCounter(int p)
        {
            int result = this.counters[p];
            return result;
        }
        /// <summary>
        /// Compares the LabelLength of field 0 in t with counters[v] and reports code p on a
        /// mismatch. A segment with m() of 0 or less is skipped. For v 2, an interchange without
        /// groups is checked against the transaction count: counters 0 groups and 4 transactions
        /// mean field 0 must give 4.
        /// </summary>
        private void ValidateTotalCount(int p, EdiSegmentData t, int v)
        {
            if (t.m() <= 0)
            {
                return;
            }
            FieldCursor field = t.LQ(0);
            int num = field.LabelLength();
            int num2 = this.GetCounter(v);
            if (v == 2 && this.GetCounter(2) == 0)
            {
                num2 = this.GetCounter(1);
            }
            if (num != num2)
            {
                string message = field.GetValue() + " has an invalid total count number. Actual count was " + this.GetCounter(v);
                this.ReportError(p, t, message, "000", "8", "7");
            }
        }
        /// <summary>
        /// Checks only when the active syntax, which is the inner writer if present, reports
        /// IsAtDocumentEnd. The value compared comes from GetNodeAlias and the field named in the
        /// message from LQ(1). If either throws, whatever was read before the exception is kept and
        /// the message falls back to t.u(). Code 4 reports "001"; every other code reports "000".
        /// </summary>
        private void ValidateControlNumber(int p, EdiSegmentData t, string v)
        {
            IEdiSyntax activeSyntax = (this.syntax.GetInnerWriter() != null) ? this.syntax.GetInnerWriter() : this.syntax;
            bool flag = activeSyntax.IsAtDocumentEnd();
            if (!flag)
            {
                return;
            }
            string actual = "";
            FieldCursor field = null;
            try
            {
                actual = this.syntax.GetNodeAlias(t);
                field = t.LQ(1);
            }
            catch (System.Exception)
            {
            }
            flag = v.Equals(actual);
            if (!flag)
            {
                string message = ((field == null) ? t.u() : field.GetValue()) + " has an invalid control number. Expected value was: " + v;
                this.ReportError(p, t, message, (p == 4) ? "001" : "000", "8", "7");
            }
        }
        /// <summary>
        /// Passes the message to errorSink with the segment's number and tag and element position
        /// 0. Without an error sink the error is dropped.
        /// </summary>
        private void ReportError(int p, EdiSegmentData t, string v, string x, string aa, string ad)
        {
            bool flag = this.errorSink == null;
            if (!flag)
            {
                this.errorSink.U(p, v, t.l(), t.w(), x, aa, ad, 0, t.gw(0), t.gX(0));
            }
        }
        /// <summary>
        /// True when a syntax is set and its qFY() is positive. It chooses the state machine type
        /// and decides whether descriptors are validated in ProcessSegment or in
        /// AdvanceSchemaCursor.
        /// </summary>
        private bool IsSchemaMode()
        {
            bool result = this.syntax != null && this.syntax.qFY() > 0;
            return result;
        }
        /// <summary>
        /// Builds a transaction closer at the current position carrying counters[0], tags it with
        /// P(), and processes it like a parsed segment.
        /// </summary>
        private void EmitTransactionTrailer()
        {
            EdiSegmentData p = new EdiSegmentData(this.position.Weight, this.position.Tally);
            this.syntax.WriteTransactionTrailer(null, p, p, this.GetCounter(0));
            p.Q(this.syntax.P());
            this.ProcessSegment(p);
        }
        /// <summary>
        /// Builds an interchange opener with WriteNodeOpen at the current position, tags it with
        /// Q(), and processes it.
        /// </summary>
        private void EmitInterchangeHeader()
        {
            EdiSegmentData p = new EdiSegmentData(this.position.Weight, this.position.Tally);
            this.syntax.WriteNodeOpen(p);
            p.Q(this.syntax.Q());
            this.ProcessSegment(p);
        }
        /// <summary>
        /// Builds an interchange closer whose count is the group total, or the transaction total
        /// when no group was opened, tags it with o(), and processes it.
        /// </summary>
        private void EmitInterchangeTrailer()
        {
            EdiSegmentData p = new EdiSegmentData(this.position.Weight, this.position.Tally);
            this.syntax.WriteInterchangeTrailer(p, p, (this.GetCounter(2) == 0) ? this.GetCounter(1) : this.GetCounter(2));
            p.Q(this.syntax.o());
            this.ProcessSegment(p);
        }
        /// <summary>
        /// Attaches a PgpException 1004 to p without throwing it. A segmentCount of 4 gives "The
        /// 5th segment with tag ...". With a schema present, the tag is searched from the root to
        /// tell a misplaced segment from an undefined one.
        /// </summary>
        private void ReportUnexpectedSegment(EdiSegmentData p)
        {
            string text = string.Concat(new object[]
            {
                "The ",
                this.segmentCount + 1,
                "th segment with tag ",
                p.w()
            });
            bool flag = this.schema != null;
            if (flag)
            {
                bool flag2 = false;
                EdiSchemaCursor probe = new EdiSchemaCursor(null, this.schema, 0);
                // The probe starts at the schema root. It follows se() from nodes where y() or m()
                // holds and otherwise climbs through ss() until sK() can move on. It stops on a
                // match or once ss() yields null.
                while (probe != null && !(flag2 = probe.w(p)))
                {
                    flag = (!probe.y() && !probe.m());
                    if (!flag)
                    {
                        probe = probe.se();
                    }
                    else
                    {
                        while (probe != null && !probe.sK())
                        {
                            probe = probe.ss();
                        }
                    }
                }
                flag = flag2;
                if (flag)
                {
                    string text2 = text;
                    object[] array = new object[6];
                    array[0] = text2;
                    array[1] = " is not in a valid position in the specified schema (";
                    array[2] = this.schema.P();
                    array[3] = " ";
                    array[4] = this.schema.GetTag();
                    array[5] = "). This may indicate that the input file contains segments that are out of order.";
                    text = string.Concat(array);
                }
                else
                {
                    string text3 = text;
                    object[] array2 = new object[6];
                    array2[0] = text3;
                    array2[1] = " is not defined in the specified schema (";
                    array2[2] = this.schema.P();
                    array2[3] = " ";
                    array2[4] = this.schema.GetTag();
                    array2[5] = ").";
                    text = string.Concat(array2);
                }
            }
            else
            {
                text += " is not defined in the specified schema.";
            }
            p.Li(new PgpException(1004, text));
        }
        /// <summary>
        /// Each Notify method forwards to the sink only when one is set. The reader implements the
        /// same sink interface, so one reader can feed another.
        /// </summary>
        public void NotifyInterchangeStart(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyInterchangeStart(p);
            }
        }
        public void NotifyMessageStart(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyMessageStart(p);
            }
        }
        public void NotifyGroupStart(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyGroupStart(p);
            }
        }
        public void NotifyBodyStart(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyBodyStart(p);
            }
        }
        public void NotifyBodyEnd(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyBodyEnd(p);
            }
        }
        public void NotifyMessageEnd(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyMessageEnd(p);
            }
        }
        public void NotifyText(string p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyText(p);
            }
        }
        public void NotifyPop()
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.NotifyPop();
            }
        }
        /// <summary>
        /// Hands p to the sink's ForwardSegment. When the sink is another EdiSegmentReader, that
        /// call runs its ProcessSegment.
        /// </summary>
        public void EmitSegmentToSink(EdiSegmentData p)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.ForwardSegment(p);
            }
        }
        /// <summary>
        /// Entry point for segments pushed from an upstream reader; they are processed exactly like
        /// locally parsed ones.
        /// </summary>
        public void ForwardSegment(EdiSegmentData p)
        {
            this.ProcessSegment(p);
        }
        /// <summary>
        /// Forwards to the sink first, then creates a cursor at the schema root, or sets it to null
        /// when there is no schema. Outside a transaction, and unless qFW() holds, the cursor is
        /// moved to tag t at once through lookupSegment. The descriptor lookupSegment then holds is
        /// passed to the state machine via qIL.
        /// </summary>
        public void BeginSchemaGroup(IEdiSyntax p, string t)
        {
            bool flag = this.sink != null;
            if (flag)
            {
                this.sink.BeginSchemaGroup(p, t);
            }
            this.cursor = null;
            flag = (this.schema != null);
            if (flag)
            {
                this.cursor = new EdiSchemaCursor(null, this.schema, 0);
                flag = (this.inTransaction || this.syntax.qFW());
                if (!flag)
                {
                    this.lookupSegment.i(null);
                    this.lookupSegment.Q(t);
                    this.AdvanceSchemaCursor(this.lookupSegment);
                    this.stateMachine.qIL(this.lookupSegment.e());
                }
            }
        }
        /// <summary>
        /// Resolves the descriptor for tag p and passes it to the state machine through qIL. For
        /// syntax version 5, the tags FHS, BHS and MSH instead restart header scanning: both
        /// buffers are emptied and the tag plus delimiter u() is placed in headerBuffer. State 0
        /// then lets ReadSegmentChar finish that segment at the next carriage return.
        /// </summary>
        public void ProcessElementText(string p)
        {
            bool flag = this.syntax.GetSyntaxVersion() == 5 && (EdiStringUtil.l(p, "FHS") || EdiStringUtil.l(p, "BHS") || EdiStringUtil.l(p, "MSH"));
            if (flag)
            {
                IEdiCompositeElement delimiters = this.syntax.i();
                EdiStringUtil.D(this.segmentText, 0);
                EdiStringUtil.D(this.headerBuffer, 0);
                this.headerBuffer.Append(p);
                this.headerBuffer.Append(delimiters.u());
                this.state = 0;
            }
            else
            {
                // Lookup order: the syntax's FindChildNode first, then the schema cursor when one
                // exists and schema mode is on, otherwise null.
                EdiSegmentDescriptor descriptor = this.syntax.FindChildNode(p);
                flag = (descriptor != null);
                if (flag)
                {
                    this.stateMachine.qIL(descriptor);
                }
                else
                {
                    flag = (this.cursor != null && this.syntax.qFY() > 0);
                    if (flag)
                    {
                        this.lookupSegment.i(null);
                        this.lookupSegment.Q(p);
                        this.AdvanceSchemaCursor(this.lookupSegment);
                        this.stateMachine.qIL(this.lookupSegment.e());
                    }
                    else
                    {
                        this.stateMachine.qIL(null);
                    }
                }
            }
        }
        /// <summary>
        /// Moves the schema cursor for p only when p has no descriptor attached yet.
        /// </summary>
        public void ProcessCompletedSegment(EdiSegmentData p)
        {
            bool flag = p.e() == null;
            if (flag)
            {
                this.AdvanceSchemaCursor(p);
            }
        }
    }
}
