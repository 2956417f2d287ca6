/*
 * Writes an EDI interchange as nested levels tracked in state: 0 idle, 1 interchange, 2 functional
 * group and 3 transaction. Each Begin method first ends any deeper open levels through
 * CloseLevelsAbove. It then opens the output, which happens only in state 0, and starts a header
 * segment built by the formatter from w(). Element, component and repeat calls fill currentSegment
 * until FlushSegment serializes it, encodes it with the configured encoding, writes it, tells the
 * listener and appends the line ending. End methods write trailer segments carrying the counts and
 * restore the outer state. Delimiters and the line ending can change only while idle.
 */
using System;
using System.IO;
using System.Text;
using System.Transactions;
using System.Security;

namespace QueryRewriting {
  internal class EdiInterchangeWriter : EdiWriterContext {
    /// <summary>
    /// 0 writes no terminator, 1 writes "\r", 2 writes "\n", and any other value writes "\r\n" (see
    /// WriteLineEnding and FlushSegment).
    /// </summary>
    private int lineEndingKind = 0;
    /// <summary>
    /// Kept in 0..2 by SetWriteMode. 0 makes OpenOutput refuse an existing file, and 2 passes true
    /// as FileOutput's second argument.
    /// </summary>
    private int writeMode = 0;
    /// <summary>
    /// Makes BeginInterchange write formatter.EMH() once per file path; SetFilePath clears it.
    /// </summary>
    private bool headerWritten = false;
    private string typeKey = "";
    private string filePath = "";
    /// <summary>
    /// 0 idle, 1 interchange open, 2 functional group open, 3 transaction open; most writing
    /// methods check it before acting.
    /// </summary>
    private int state = 0;
    /// <summary>
    /// State saved when a transaction opens (1 or 2), so EndTransaction can return to either an
    /// interchange or a functional group.
    /// </summary>
    private int previousState = 0;
    /// <summary>
    /// Counts groups since BeginInterchange; EndInterchange sends it to the trailer, or
    /// transactionCount when it is still 0.
    /// </summary>
    private int groupCount = 0;
    /// <summary>
    /// Counts transactions since the last BeginFunctionalGroup, or since OpenOutput reset the
    /// counters when no group was opened.
    /// </summary>
    private int transactionCount = 0;
    /// <summary>
    /// Segments in the current transaction, counting the header when one is written and the
    /// trailer, and passed to the trailer.
    /// </summary>
    private int segmentCount = 0;
    /// <summary>
    /// Running number given to each started segment; only ResetCounters sets it back to 0.
    /// </summary>
    private int segmentIndex = 0;
    private int elementIndex = 0;
    private int componentIndex = 0;
    private int repeatIndex = 0;
    /// <summary>
    /// True between StartElement and EndElement; only an open element lets elementIndex advance on
    /// EndElement.
    /// </summary>
    private bool elementOpen = false;
    /// <summary>
    /// Stack of open loop names, replaced with an empty list by every BeginTransaction.
    /// </summary>
    private ObjectList loops = null;
    private DocumentWriter currentSegment = null;
    private DocumentWriter interchangeHeader = null;
    private DocumentWriter groupHeader = null;
    private DocumentWriter transactionHeader = null;
    private EdiComponentBase transactionSchema = null;
    /// <summary>
    /// Receives the bytes of a ByteBuffer3 output when CloseOutput disposes it.
    /// </summary>
    private TextBuffer memoryBuffer = new TextBuffer();
    private OutputStream output = null;
    /// <summary>
    /// Decides whether CloseOutput disposes the output: true for outputs OpenOutput created itself,
    /// closeStreamAfterInterchange for an output already present.
    /// </summary>
    private bool closeOutput = false;
    private bool useUnaHeader = false;
    private bool transactionOnly = false;
    private bool includeEmptyElements = false;
    private bool expandQualifierValues = false;
    private string controllingAgency = null;
    private string encoding = null;
    private bool crossFieldValidation;
    private bool fieldDatatypeValidation;
    private EventListener listener = null;
    private IX12Output x12Output = null;
    private bool closeStreamAfterInterchange = false;
    /// <summary>
    /// With no file path set, true keeps OpenOutput from creating a ByteBuffer3, so written bytes
    /// reach only the listener through NotifyBytesWritten.
    /// </summary>
    private bool memoryOutput;

    /// <summary>
    /// A listener of any type other than EventListener is ignored, and error reports then go
    /// nowhere. ResetWriter runs before the defaults are set, so the defaults override nothing it
    /// sets.
    /// </summary>
    public EdiInterchangeWriter(object listener, object context) : base(context) {
      if (listener != null && listener is EventListener) {
        this.listener = (EventListener)listener;
      }
      this.ResetWriter();
      this.encoding = "ascii";
      this.useUnaHeader = true;
      this.transactionOnly = false;
      this.includeEmptyElements = true;
      this.expandQualifierValues = false;
      this.controllingAgency = "UN";
      this.crossFieldValidation = false;
      this.fieldDatatypeValidation = false;
      this.closeStreamAfterInterchange = false;
      this.memoryOutput = false;
    }

    /// <summary>
    /// Closes the output only when close is true, and any exception from closing, including the 306
    /// from CloseOutput, is swallowed.
    /// </summary>
    public override void IH(bool close) {
      try {
        if (close) {
          this.CloseOutput();
        }
      }
      catch (Exception) {
      }
    }

    public bool IsCrossFieldValidationEnabled() {
      bool enabled = this.crossFieldValidation;

      return enabled;
    }

    public void SetCrossFieldValidationEnabled(bool enabled) {
      this.crossFieldValidation = enabled;
    }

    public bool IsFieldDatatypeValidationEnabled() {
      bool enabled = this.fieldDatatypeValidation;

      return enabled;
    }

    public void SetFieldDatatypeValidationEnabled(bool enabled) {
      this.fieldDatatypeValidation = enabled;
    }

    public int GetWriteMode() {
      int mode = this.writeMode;

      return mode;
    }

    /// <summary>
    /// A value outside 0..2 falls back to 0; for example, SetWriteMode(5) stores 0.
    /// </summary>
    public void SetWriteMode(int mode) {
      this.writeMode = mode;

      if (this.writeMode < 0 || this.writeMode > 2) {
        this.writeMode = 0;
      }
    }

    public bool IsTransactionOnly() {
      bool enabled = this.transactionOnly;

      return enabled;
    }

    public void SetTransactionOnly(bool enabled) {
      this.transactionOnly = enabled;
    }

    public bool IsIncludeEmptyElements() {
      bool enabled = this.includeEmptyElements;

      return enabled;
    }

    public void SetIncludeEmptyElements(bool enabled) {
      this.includeEmptyElements = enabled;
    }

    public bool IsExpandQualifierValues() {
      bool enabled = this.expandQualifierValues;

      return enabled;
    }

    public void SetExpandQualifierValues(bool enabled) {
      this.expandQualifierValues = enabled;
    }

    public string GetControllingAgency() {
      string agency = this.controllingAgency;

      return agency;
    }

    public void SetControllingAgency(string agency) {
      this.controllingAgency = agency;
    }

    public string GetEncoding() {
      string name = this.encoding;

      return name;
    }

    public void SetEncoding(string name) {
      this.encoding = name;
    }

    /// <summary>
    /// Clearing headerWritten lets the next interchange write the EMH() header into the new file.
    /// </summary>
    public void SetFilePath(string path) {
      this.filePath = path;
      this.headerWritten = false;
    }

    public int GetLineEndingKind() {
      int kind = this.lineEndingKind;

      return kind;
    }

    /// <summary>
    /// Ignored once an interchange is open, so one interchange never mixes segment terminators.
    /// </summary>
    public void SetLineEndingKind(int kind) {
      if (this.state == 0) {
        this.lineEndingKind = kind;
      }
    }

    public bool IsUseUnaHeader() {
      bool enabled = this.useUnaHeader;

      return enabled;
    }

    public void SetUseUnaHeader(bool enabled) {
      this.useUnaHeader = enabled;
    }

    public void SetHeaderWritten(bool written) {
      this.headerWritten = written;
    }

    /// <summary>
    /// Acts only when j() is 2 (trim values on the X12ToXmlWriter) or 6 (indentation on the
    /// X12EnvelopeWriter); any other value changes nothing.
    /// </summary>
    public void ApplyReleaseOption(bool enabled) {
      if (this.j() == 2 && this.w() != null) {
        X12ToXmlWriter xmlWriter = (X12ToXmlWriter)this.w();

        xmlWriter.SetTrimValues(enabled);
      }

      if (this.j() == 6 && this.w() != null) {
        X12EnvelopeWriter envelopeWriter = (X12EnvelopeWriter)this.w();

        envelopeWriter.SetIndentOutput(enabled);
      }
    }

    public bool IsCloseStreamAfterInterchange() {
      bool enabled = this.closeStreamAfterInterchange;

      return enabled;
    }

    public void SetCloseStreamAfterInterchange(bool enabled) {
      this.closeStreamAfterInterchange = enabled;
    }

    public void SetMemoryOutput(bool enabled) {
      this.memoryOutput = enabled;
    }

    public void ResetState() {
      this.ResetWriter();
    }

    /// <summary>
    /// Ending all open levels first writes their trailers and closes the current output, so the new
    /// interchange starts in state 0 and OpenOutput acts.
    /// </summary>
    public void BeginInterchange(string version) {
      DocumentFormatter formatter = this.w();
      InteropException error = null;

      this.CloseLevelsAbove(0);

      // The TypeKey is read before output opens; StartLoop later passes it to x12Output.
      if (this.j() == 6) {
        this.typeKey = ((X12EnvelopeWriter)formatter).TypeKey;
      }

      try {
        this.OpenOutput();

        if (this.j() != 2) {
          // When j() is not 2, a segment delimiter of '\0' with no line ending and formatter.Eod()
          // of 0 or less is rejected with 1010.
          if (this.c().w() == 0 && this.lineEndingKind == 0 && formatter.Eod() <= 0) {
            throw new InteropException(1010, "Suffix is required when segment delimiter is empty.");
          }
        }

        formatter.Edp(version);

        // UNA-style header goes out at most once per file path, even across several interchanges
        // into the same file.
        if (this.useUnaHeader && !this.headerWritten) {
          this.headerWritten = true;
          this.WriteRaw(formatter.EMH());
        }

        // State becomes 1 before the header segment starts, so a later BeginFunctionalGroup or
        // BeginTransaction sees an open interchange.
        this.state = 1;

        // The interchange header is only started here; it stays in currentSegment and is flushed
        // by the next segment or level change.
        if (formatter.EMz()) {
          this.interchangeHeader = new DocumentWriter();

          formatter.EMq(this.interchangeHeader);

          this.StartSegment(this.interchangeHeader);
        }

        this.groupCount = 0;
      }
      catch (InteropException ex) {
        error = ex;
      }
      finally {
        if (error != null) {
          this.r(error.ErrorCode(), error.GetMessageText());
        }
      }

      if (error != null) {
        throw error;
      }
    }

    /// <summary>
    /// Any open transaction or group is ended first, so groups never nest.
    /// </summary>
    public void BeginFunctionalGroup() {
      InteropException error = null;
      DocumentFormatter formatter = this.w();

      this.CloseLevelsAbove(1);

      try {
        this.OpenOutput();

        // The pending segment is flushed unless state is 1, j() is 5 and currentSegment.n() is 0
        // or less; in that case StartSegment below replaces it without writing it.
        if (this.currentSegment != null && (this.state != 1 || this.j() != 5 || this.currentSegment.n() > 0)) {
          this.FlushSegment();
        }

        this.state = 2;

        this.groupHeader = new DocumentWriter();

        formatter.EMf(this.groupHeader);

        this.StartSegment(this.groupHeader);

        // transactionCount restarts per group, and EndFunctionalGroup passes it to the group
        // trailer.
        this.transactionCount = 0;

        this.groupCount = this.groupCount + 1;
      }
      catch (InteropException ex) {
        error = ex;
      }
      finally {
        if (error != null) {
          this.r(error.ErrorCode(), error.GetMessageText());
        }
      }

      if (error != null) {
        throw error;
      }
    }

    /// <summary>
    /// Closing levels above 2 ends an open transaction but keeps a group or interchange, so the
    /// transaction opens inside whichever of them is current.
    /// </summary>
    public void BeginTransaction(string transactionSet) {
      InteropException error = null;
      DocumentFormatter formatter = this.w();

      this.CloseLevelsAbove(2);

      try {
        this.OpenOutput();

        if (this.currentSegment != null && (this.state != 1 || this.j() != 5 || this.currentSegment.n() > 0)) {
          this.FlushSegment();
        }

        // A missing schema is reported with code 1005 but not thrown. The transaction still opens
        // with a null transactionSchema, so WriteSegment then takes the schema-less path.
        this.transactionSchema = this.Edz(transactionSet);

        if (this.transactionSchema == null) {
          string message = "Could not find schema for transaction set " + transactionSet;

          this.r(1005, message);
        }

        // Saving the state lets EndTransaction return to 1 or 2 and lets EndInterchange choose
        // which level to end.
        this.previousState = this.state;
        this.state = 3;

        if (formatter.EoE()) {
          this.transactionHeader = new DocumentWriter();

          // The controlling agency goes into the header through a formatter-specific setter chosen
          // by EMl(): 1 for EdiEnvelopeWriter, 2 for X12ToXmlWriter.
          if (formatter.EMl() == 1) {
            ((EdiEnvelopeWriter)formatter).m(this.GetControllingAgency());
          }
          else if (formatter.EMl() == 2) {
            ((X12ToXmlWriter)formatter).SetSecondaryValue(this.GetControllingAgency());
          }

          formatter.rV(this.transactionSchema, transactionSet, this.transactionHeader);

          this.StartSegment(this.transactionHeader);
          // Starts at 1 so the header counts toward the trailer's segment total; without a header
          // the count starts at 0.
          this.segmentCount = 1;
        }
        else {
          this.segmentCount = 0;
        }

        this.transactionCount = this.transactionCount + 1;

        this.loops = new ObjectList();
      }
      catch (InteropException ex) {
        error = ex;
      }
      finally {
        if (error != null) {
          this.r(error.ErrorCode(), error.GetMessageText());
        }
      }

      if (error != null) {
        throw error;
      }
    }

    /// <summary>
    /// TA1 is accepted only directly inside an interchange (state 1). Any other tag needs an open
    /// transaction unless force is set, and every accepted segment adds one to segmentCount.
    /// </summary>
    public void WriteSegment(string tag, string name, string description, bool force) {
      if (tag.Equals("TA1")) {
        if (this.state == 1) {
        }
        else {
          throw EdiHelper.Z("Cannot create a new TA1 segment before creating a interchange first.");
        }
      }
      else {
        if (this.state == 3 || force) {
        }
        else {
          throw EdiHelper.Z("Cannot create a new segment before creating a transaction first.");
        }
      }

      if (this.currentSegment != null) {
        this.FlushSegment();
      }

      if (this.transactionSchema != null) {
        // The segment schema comes from the transaction schema first and then from the formatter's
        // EME; if neither finds it, EdiHelper.e(tag) is thrown.
        EdiSchemaGroup segmentSchema = this.transactionSchema.g(tag);

        if (segmentSchema == null) {
          segmentSchema = this.w().EME(tag);
        }

        if (segmentSchema == null) {
          throw EdiHelper.e(tag);
        }

        DocumentWriter segment = new DocumentWriter();

        segment.g(segmentSchema);

        if (EdiHelper.F(name) == false) {
          segment.m(name);
        }

        if (EdiHelper.F(description) == false) {
          segment.i(description);
        }

        this.StartSegment(segment);
      }
      else {
        DocumentWriter segment = new DocumentWriter();

        // Without a transaction schema the segment is named by name, or by tag when
        // EdiHelper.F(name) holds.
        segment.m((EdiHelper.F(name)) ? tag : name);

        if (EdiHelper.F(description) == false) {
          segment.i(description);
        }

        this.StartSegment(segment);
      }

      this.segmentCount = this.segmentCount + 1;
    }

    public void FlushCurrentSegment() {
      this.FlushSegment();
    }

    /// <summary>
    /// Flushes the last body segment before the trailer so the trailer comes after it in the
    /// output.
    /// </summary>
    public void EndTransaction() {
      this.FlushSegment();

      DocumentFormatter formatter = this.w();

      if (this.state == 3 && formatter.Eoq()) {
        // Incremented before the trailer is built so the count includes the trailer itself; for
        // example, a header plus 3 segments reaches 5.
        this.segmentCount = this.segmentCount + 1;
        this.currentSegment = new DocumentWriter();

        formatter.dH(this.transactionSchema, this.transactionHeader, this.currentSegment, this.segmentCount);

        this.FlushSegment();
      }

      this.transactionSchema = null;
      this.transactionHeader = null;

      // In transaction-only mode no outer levels are used: the writer returns to idle and closes
      // the output after each transaction.
      if (this.IsTransactionOnly()) {
        this.state = 0;

        this.CloseOutput();
      }
      else {
        this.state = this.previousState;
      }
    }

    /// <summary>
    /// Ends an open transaction first; it throws if afterwards no group is open, for example when
    /// the transaction was opened directly in an interchange.
    /// </summary>
    public void EndFunctionalGroup() {
      this.FlushSegment();

      if (this.state == 3) {
        this.EndTransaction();
      }

      if (this.state != 2) {
        throw EdiHelper.Z("There is no open functional group");
      }

      DocumentFormatter formatter = this.w();

      // No group trailer is written when formatter.EMl() is 5; the group level is still closed.
      if (formatter.EMl() != 5) {
        this.currentSegment = new DocumentWriter();

        formatter.rx(this.groupHeader, this.currentSegment, this.transactionCount);

        this.FlushSegment();
      }

      this.state = 1;
      this.groupHeader = null;
    }

    /// <summary>
    /// Ends whatever is open. A transaction opened inside a group (previousState 2) is closed
    /// through EndFunctionalGroup, which ends the transaction first.
    /// </summary>
    public void EndInterchange() {
      this.FlushSegment();

      if (this.state == 2) {
        this.EndFunctionalGroup();
      }
      else if (this.state == 3) {
        if (this.previousState == 2) {
          this.EndFunctionalGroup();
        }
        else {
          this.EndTransaction();
        }
      }

      DocumentFormatter formatter = this.w();

      if (this.state == 1 && formatter.Eou()) {
        this.currentSegment = new DocumentWriter();

        // The trailer count is groupCount, or transactionCount when no group was opened; for
        // example, 0 groups and 3 direct transactions give 3.
        formatter.ra(this.interchangeHeader, this.currentSegment, (this.groupCount == 0) ? this.transactionCount : this.groupCount);

        this.FlushSegment();
      }

      this.state = 0;
      this.interchangeHeader = null;

      // State is already 0 here, so the CloseLevelsAbove(0) inside CloseOutput does nothing.
      this.CloseOutput();
    }

    /// <summary>
    /// With previous true it targets the element just ended, since EndElement has already moved
    /// elementIndex past it.
    /// </summary>
    public void SetCurrentElementValue(string value, bool previous) {
      int index = (previous == true) ? (this.elementIndex - 1) : this.elementIndex;

      FieldCursor field = null;

      if (index < this.currentSegment.n()) {
        field = this.currentSegment.F(index);
      }

      // When index is not below currentSegment.n() or F returns nothing, tU(index) is called and
      // the lookup is retried.
      if (field == null) {
        this.currentSegment.tU(index);

        field = this.currentSegment.F(index);
      }

      field.SetPrimaryValue(value);
    }

    /// <summary>
    /// Loops exist only inside a transaction. The pending segment is flushed first so the loop's
    /// opening output follows it.
    /// </summary>
    public void StartLoop(string loopName) {
      if (this.state != 3) {
        throw EdiHelper.Z("Cannot start a loop before creating a transaction first.");
      }

      if (this.currentSegment != null) {
        this.FlushSegment();
      }

      this.loops.Add(loopName);

      // The opening tag is written raw only when j() is 2 and b(loopName, "*") is nonzero; EndLoop
      // applies the same test before writing the closing tag.
      if (this.j() == 2 && this.b(loopName, "*") != 0) {
        string tag = "<" + loopName + " type=\"Loop\">";

        this.WriteRaw(tag);
      }

      if (this.j() == 6 && this.b(loopName, "*") != 0) {
        this.x12Output.HT();
        this.x12Output.S(this.typeKey, "Loop", 2);
        this.x12Output.CP(loopName);
        this.x12Output.HF();
      }
    }

    /// <summary>
    /// Throws when no loop is open. Otherwise the pending segment is flushed so it lands inside the
    /// loop before the loop is closed.
    /// </summary>
    public void EndLoop() {
      if (this.loops.Count == 0) {
        throw EdiHelper.Z("No loop need to end.");
      }

      if (this.currentSegment != null) {
        this.FlushSegment();
      }

      // The name comes from XIV.A(loops), and then the last entry is removed.
      string loopName = (string)XIV.A(this.loops);

      this.loops.RemoveAt(this.loops.Count - 1);

      if (this.j() == 2 && this.b(loopName, "*") != 0) {
        this.WriteRaw("</" + loopName + ">");
      }

      if (this.j() == 6 && this.b(loopName, "*") != 0) {
        this.x12Output.Hj();
        this.x12Output.HR();
      }
    }

    /// <summary>
    /// Writes one simple element at elementIndex and advances it by one; for example, three calls
    /// fill positions 0, 1 and 2.
    /// </summary>
    public void WriteElement(string value) {
      this.EnsureSegmentStarted();
      this.StartElement();
      this.currentSegment.g(this.elementIndex, value);
      this.EndElement();
    }

    /// <summary>
    /// An element still open is ended first, which advances elementIndex. When the segment has a
    /// schema (g() is not null), a position the schema lacks throws 1010.
    /// </summary>
    public void StartElement() {
      this.EnsureSegmentStarted();

      if (this.elementOpen) {
        this.EndElement();
      }

      EdiComponent element = this.currentSegment.tv(this.elementIndex);

      if (element == null && this.currentSegment.g() != null) {
        throw new InteropException(1010, "Transaction schema does not include a data element at position " + this.elementIndex);
      }

      // Both cursors start at -1 because the component and repeat writers pre-increment them, so
      // the first write uses index 0.
      this.componentIndex = -1;
      this.repeatIndex = -1;
      this.elementOpen = true;
    }

    /// <summary>
    /// Advances only when an element is open, so repeated calls move elementIndex at most once.
    /// </summary>
    public void EndElement() {
      this.EnsureSegmentStarted();

      if (this.elementOpen) {
        this.elementIndex = this.elementIndex + 1;
        this.elementOpen = false;
      }
    }

    /// <summary>
    /// Needs formatter.EMJ() and a repetition character other than '\0'. If the element was already
    /// ended, elementIndex steps back so the repetition is added to that element; for example,
    /// after WriteElement at 2 the index goes from 3 back to 2.
    /// </summary>
    public void RepeatElement() {
      this.EnsureSegmentStarted();

      DocumentFormatter formatter = this.w();

      if (!formatter.EMJ()) {
        throw new InteropException(1010, "The current EDI standard/version does not support repeatable elements.");
      }

      if (this.c().m() == '\0') {
        throw new InteropException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
      }

      if (this.elementOpen) {
      }
      else {
        this.elementIndex = this.elementIndex - 1;
      }

      FieldCursor field = this.currentSegment.F(this.elementIndex);

      field.AddRepetition();

      this.componentIndex = -1;
      this.repeatIndex = -1;
    }

    /// <summary>
    /// Pre-increments componentIndex (from -1 after StartElement to 0) and resets repeatIndex, so
    /// sub-values written next start at 0 under this component.
    /// </summary>
    public void WriteComponentString(string value) {
      this.EnsureSegmentStarted();

      if (!this.elementOpen) {
        throw new InteropException(1010, "StartElement must be called before calling WriteComponentString.");
      }

      this.currentSegment.O(this.elementIndex, this.componentIndex = this.componentIndex + 1, value);

      this.repeatIndex = -1;
    }

    /// <summary>
    /// Writes under the current componentIndex and pre-increments repeatIndex, so successive calls
    /// fill positions 0, 1, 2 of that component.
    /// </summary>
    public void WriteRepeatString(string value) {
      this.EnsureSegmentStarted();

      if (!this.elementOpen) {
        throw new InteropException(1010, "StartElement must be called before calling WriteComponentString.");
      }

      this.currentSegment.S(this.elementIndex, this.componentIndex, this.repeatIndex = this.repeatIndex + 1, value);
    }

    /// <summary>
    /// Only when j() is 2; a pending segment with n() above 0 is flushed first so it stays outside
    /// the tag.
    /// </summary>
    public void WriteFunctionalGroupTag(bool opening) {
      if (this.j() == 2) {
        if (this.currentSegment != null && this.currentSegment.n() > 0) {
          this.FlushSegment();
        }

        this.WriteRaw("<" + ((opening == true) ? "FunctionalGroup" : "/FunctionalGroup") + ">");
      }
    }

    /// <summary>
    /// Option handler: when option.T() holds, the current value is returned as a string; otherwise
    /// the value is applied and "" returned. Delimiter and suffix changes are silently ignored
    /// while a level is open, and unknown names go to the base class.
    /// </summary>
    protected internal override string lE(OptionReader option) {
      if (option.D("ElementDelimiter")) {
        if (option.T()) {
          return "" + this.GetElementDelimiter();
        }

        this.SetElementDelimiter(this.EMu(option));
      }
      else if (option.D("SegmentDelimiter")) {
        if (option.T()) {
          return "" + this.GetSegmentDelimiter();
        }

        this.SetSegmentDelimiter(this.S(option, true));
      }
      else if (option.D("ComponentDelimiter")) {
        if (option.T()) {
          return "" + this.GetComponentDelimiter();
        }

        this.SetComponentDelimiter(this.EMu(option));
      }
      else if (option.D("ReleaseChar")) {
        if (option.T()) {
          return "" + this.GetReleaseChar();
        }

        this.SetReleaseChar(this.EMu(option));
      }
      else if (option.D("RepetitionChar")) {
        if (option.T()) {
          return "" + this.GetRepetitionChar();
        }

        this.SetRepetitionChar(this.EMu(option));
      }
      else if (option.D("IncludeUNA")) {
        if (option.T()) {
          return "" + this.IsUseUnaHeader();
        }

        this.SetUseUnaHeader(option.L());
      }
      else if (option.D("EdifactSyntaxVersion")) {
        if (option.T()) {
          return this.GetSyntaxVersion();
        }

        this.SetSyntaxVersion(option.h());
      }
      else if (option.D("SegmentSuffix")) {
        if (option.T()) {
          return "" + this.GetLineEndingKind();
        }

        this.SetLineEndingKind(option.S());
      }
      else if (option.D("encoding")) {
        if (option.T()) {
          return this.GetEncoding();
        }

        this.SetEncoding(option.h());
      }
      else if (option.D("CloseStreamAfterInterchange")) {
        if (option.T()) {
          return "" + this.IsCloseStreamAfterInterchange();
        }

        this.SetCloseStreamAfterInterchange(option.L());
      }
      else if (option.D("CrossFieldValidationEnabled")) {
        if (option.T()) {
          return "" + this.IsCrossFieldValidationEnabled();
        }

        this.SetCrossFieldValidationEnabled(option.L());
      }
      else if (option.D("FieldDatatypeValidationEnabled")) {
        if (option.T()) {
          return "" + this.IsFieldDatatypeValidationEnabled();
        }

        this.SetFieldDatatypeValidationEnabled(option.L());
      }
      else if (option.D("TransactionOnly")) {
        if (option.T()) {
          return "" + this.IsTransactionOnly();
        }

        this.SetTransactionOnly(option.L());
      }
      else if (option.D("IncludeEmptyElements")) {
        if (option.T()) {
          return "" + this.IsIncludeEmptyElements();
        }

        this.SetIncludeEmptyElements(option.L());
      }
      else if (option.D("ExpandQualifierValues")) {
        if (option.T()) {
          return "" + this.IsExpandQualifierValues();
        }

        this.SetExpandQualifierValues(option.L());
      }
      else if (option.D("UNH2ControllingAgency")) {
        if (option.T()) {
          return this.GetControllingAgency();
        }

        this.SetControllingAgency(option.h());
      }
      else {
        return base.lE(option);
      }

      return "";
    }

    /// <summary>
    /// When both the field and the segment have schemas, elementIndex moves forward until the
    /// schema element matches the field (EfJ). Passing segmentSchema.h() throws EdiHelper.e with
    /// the field's preferred value. Earlier positions are left unwritten.
    /// </summary>
    public void WriteField(FieldCursor field, string value) {
      EdiSchemaGroup segmentSchema = this.currentSegment.g();

      EdiComponent fieldSchema = field.GetSchema();

      if (fieldSchema != null && segmentSchema != null) {
        EdiComponent element = this.currentSegment.tv(this.elementIndex);

        while (element.EfJ(fieldSchema) == false) {
          this.elementIndex++;

          if (this.elementIndex >= segmentSchema.h()) {
            throw EdiHelper.e(field.GetPreferredValue());
          }

          element = this.currentSegment.tv(this.elementIndex);
        }
      }

      // A composite field is written as one element. With extra repeats, each repeat after the
      // first calls RepeatElement before its components are written.
      if (field.IsComposite()) {
        int repeatCount = field.ExtraRepeats();

        if (repeatCount > 0) {
          this.StartElement();

          for (int repeat = 0;repeat < repeatCount;repeat++) {
            field.SetCurrentIndex(repeat);

            if (repeat > 0) {
              this.RepeatElement();
            }

            EdiCompositeElement group = field.CurrentGroup();

            // With no component group, the field's whole current text becomes a single component.
            if (group == null || group.P() <= 0) {
              this.WriteComponentString(field.CurrentText());
            }
            else {
              for (int index = 0;index < group.P();index++) {
                EdiElementDef component = group.D(index);

                bool hasSubComponents = component.j();

                // When component.j() holds, an empty component is written and the values go into
                // its repeat slots: component.w() alone when L() is 0 or less, otherwise one slot
                // per child up to P().
                this.WriteComponentString((hasSubComponents == true) ? "" : component.w());

                if (hasSubComponents == true) {
                  if (component.L() <= 0) {
                    this.WriteRepeatString(component.w());
                  }
                  else {
                    for (int subIndex = 0;subIndex < component.P();subIndex++) {
                      EdiElementDef subComponent = ((EdiCompositeElement)component).D(subIndex);

                      this.WriteRepeatString(subComponent.w());
                    }
                  }
                }
              }
            }
          }

          this.EndElement();
        }
        else {
          this.StartElement();

          EdiCompositeElement group = field.CurrentGroup();

          if (group == null || group.P() <= 0) {
            this.WriteComponentString(field.CurrentText());
          }
          else {
            for (int index = 0;index < group.P();index++) {
              EdiElementDef component = group.D(index);

              bool hasSubComponents = component.j();

              this.WriteComponentString((hasSubComponents == true) ? "" : component.w());

              if (hasSubComponents == true) {
                if (component.L() <= 0) {
                  this.WriteRepeatString(component.w());
                }
                else {
                  for (int subIndex = 0;subIndex < component.P();subIndex++) {
                    EdiElementDef subComponent = ((EdiCompositeElement)component).D(subIndex);

                    this.WriteRepeatString(subComponent.w());
                  }
                }
              }
            }
          }

          this.EndElement();
        }
      }
      else {
        // A simple field with repeats writes each value with WriteElement. RepeatElement steps
        // elementIndex back first, so every repeat lands on the same element position.
        int repeatCount = field.ExtraRepeats();

        if (repeatCount > 0) {
          for (int repeat = 0;repeat < repeatCount;repeat++) {
            field.SetCurrentIndex(repeat);

            if (repeat > 0) {
              this.RepeatElement();
            }

            this.WriteElement(field.CurrentText());
          }
        }
        else {
          this.WriteElement(field.CurrentText());
        }
      }

      // After the field is written, value is stored as the primary value of the element just
      // completed.
      this.SetCurrentElementValue(value, true);
    }

    /// <summary>
    /// Clears line ending, write mode and file path along with every counter, and leaves the
    /// delimiters alone. A previous output is disposed, ignoring IOException, and a fresh x12Output
    /// is created.
    /// </summary>
    private void ResetWriter() {
      this.lineEndingKind = 0;
      this.writeMode = 0;
      this.headerWritten = false;
      this.previousState = 0;
      this.transactionSchema = null;
      this.loops = null;
      this.filePath = "";

      this.memoryBuffer.i();

      this.Edf(0);

      this.ResetCounters();

      if (this.output != null) {
        try {
          this.output.Eux();
        }
        catch (System.IO.IOException) {
        }

        this.output = null;
      }

      this.x12Output = new IX12Output(this.listener, ((StringUtil)this).c);
    }

    /// <summary>
    /// Drops any pending segment and header objects without writing them and returns to state 0.
    /// Cursors are set to 0 here, not to the -1 used by StartSegment.
    /// </summary>
    private void ResetCounters() {
      this.state = 0;
      this.segmentIndex = 0;
      this.segmentCount = 0;
      this.groupCount = 0;
      this.transactionCount = 0;
      this.currentSegment = null;
      this.groupHeader = null;
      this.interchangeHeader = null;
      this.transactionHeader = null;
      this.elementIndex = 0;
      this.componentIndex = 0;
      this.repeatIndex = 0;
      this.elementOpen = false;
    }

    protected internal char GetComponentDelimiter() {
      char delimiter = this.c().i();

      return delimiter;
    }

    /// <summary>
    /// This setter and the other delimiter setters change the delimiters held by c() only while
    /// idle, so an interchange never changes delimiters partway through.
    /// </summary>
    protected internal void SetComponentDelimiter(char delimiter) {
      if (this.state == 0) {
        this.c().i(delimiter);
      }
    }

    protected internal char GetElementDelimiter() {
      char delimiter = this.c().e();

      return delimiter;
    }

    protected internal void SetElementDelimiter(char delimiter) {
      if (this.state == 0) {
        this.c().e(delimiter);
      }
    }

    protected internal char GetSegmentDelimiter() {
      char delimiter = this.c().w();

      return delimiter;
    }

    protected internal void SetSegmentDelimiter(char delimiter) {
      if (this.state == 0) {
        this.c().w(delimiter);
      }
    }

    protected internal char GetRepetitionChar() {
      char delimiter = this.c().m();

      return delimiter;
    }

    protected internal void SetRepetitionChar(char delimiter) {
      if (this.state == 0) {
        this.c().m(delimiter);
      }
    }

    protected internal char GetReleaseChar() {
      char delimiter = this.c().L();

      return delimiter;
    }

    protected internal void SetReleaseChar(char delimiter) {
      if (this.state == 0) {
        this.c().L(delimiter);
      }
    }

    /// <summary>
    /// Read from the EdiEnvelopeWriter when j() is 1; otherwise "1" is reported and
    /// SetSyntaxVersion ignores the value.
    /// </summary>
    private string GetSyntaxVersion() {
      string version;

      if (this.j() == 1) {
        version = ((EdiEnvelopeWriter)this.w()).L();
      }
      else {
        version = "1";
      }

      return version;
    }

    private void SetSyntaxVersion(string version) {
      if (this.j() == 1) {
        ((EdiEnvelopeWriter)this.w()).L(version);
      }
    }

    /// <summary>
    /// Acts only when idle, so Begin methods called inside an open interchange reuse the same
    /// output and keep their counters.
    /// </summary>
    private void OpenOutput() {
      if (this.state != 0) {
        return;
      }

      // FileWriteMode 0 refuses a file that already exists, with code 306.
      if (this.filePath.Length > 0 && this.GetWriteMode() == 0 && EdiHelper.FF(this.filePath)) {
        throw new InteropException(306, "File \"" + this.filePath + "\" exists and FileWriteMode is not set to overwrite or append.");
      }

      // Counters restart here, at the start of each top-level open, not at each Begin call.
      this.ResetCounters();

      this.closeOutput = false;

      if (this.output == null) {
        if (this.filePath.Length > 0) {
          try {
            // Only FileNotFoundException is turned into 306; any other exception from opening
            // propagates unchanged.
            this.output = new FileOutput(this.filePath, (this.GetWriteMode() == 2) ? true : false);
          }
          catch (System.IO.FileNotFoundException ex) {
            throw new InteropException(306, "An I/O exception has occurred: " + InteropException.GetFullMessage(ex));
          }
        }
        else if (!this.memoryOutput) {
          this.output = new ByteBuffer3();
        }

        this.closeOutput = true;
      }
      else {
        // An output left open by an earlier interchange is disposed later only if
        // closeStreamAfterInterchange is set.
        this.closeOutput = this.closeStreamAfterInterchange;
      }
    }

    /// <summary>
    /// Ends all open levels, then calls EuG on the output every time. Only an output this writer
    /// owns is disposed and dropped, after a ByteBuffer3's bytes are copied into memoryBuffer.
    /// </summary>
    private void CloseOutput() {
      this.CloseLevelsAbove(0);

      try {
        if (this.output != null) {
          this.output.EuG();

          if (this.closeOutput) {
            if (this.output is ByteBuffer3) {
              this.memoryBuffer.A(((ByteBuffer3)this.output).X());
            }

            this.output.Eux();

            this.output = null;
          }
        }
      }
      catch (System.IO.IOException) {
        throw new InteropException(306, "Error writing data.");
      }
    }

    /// <summary>
    /// Each pass ends the innermost open level, and the End methods lower state, so the loop stops
    /// once state is level or below.
    /// </summary>
    private void CloseLevelsAbove(int level) {
      while (this.state > level) {
        this.CloseCurrentLevel();
      }
    }

    private void EnsureSegmentStarted() {
      if (this.currentSegment == null) {
        throw new InteropException(1010, "A new segment must be started before writing elements or components to it.");
      }
    }

    private void CloseCurrentLevel() {

      this.FlushSegment();



      switch (this.state) {
      case 1:
        this.EndInterchange();



        break;

      case 2:
        this.EndFunctionalGroup();



        break;

      case 3:
        this.EndTransaction();



        break;
      }
    }

    /// <summary>
    /// Validates and serializes currentSegment, writes the encoded bytes and resets the cursors.
    /// With no pending segment it writes nothing but still resets the cursors.
    /// </summary>
    private void FlushSegment() {
      StringBuilder builder = new StringBuilder();
      string lineEnd = "";
      X12ToXmlWriter xmlWriter = null;
      X12EnvelopeWriter envelopeWriter = null;
      int headerFlag = 0;

      try {
        if (this.currentSegment != null) {
          this.NotifySegmentEnd();

          // Datatype and cross-field checks run only when P() is not 0; they report through this
          // writer's r and t overrides.
          if (this.P() != 0) {
            this.currentSegment.U(this.IsFieldDatatypeValidationEnabled());

            this.currentSegment.w(this, true);

            if (this.IsCrossFieldValidationEnabled()) {
              this.currentSegment.tw(this);
            }
          }

          // When j() is 2, the line ending string is also passed into WriteSegmentTree.
          if (this.j() == 2) {
            if (this.lineEndingKind == 1) {
              lineEnd = "\r";
            }
            else if (this.lineEndingKind == 2) {
              lineEnd = "\n";
            }
            else if (this.lineEndingKind != 0) {
              lineEnd = "\r\n";
            }

            xmlWriter = (X12ToXmlWriter)this.w();

            xmlWriter.SetNodeMode(this.D());

            xmlWriter.WriteSegmentTree(this.currentSegment, lineEnd, this.IsIncludeEmptyElements(), this.IsExpandQualifierValues(), builder);
          }
          else if (this.j() == 6) {
            envelopeWriter = (X12EnvelopeWriter)this.w();

            envelopeWriter.WriteNode(this.currentSegment, this.IsIncludeEmptyElements(), this.IsExpandQualifierValues(), builder, this.x12Output);
          }
          else {
            // When j() is 5, headerFlag is 1 for the segment EdiHelper.D matches to the open
            // level: FHS at 1, BHS at 2, MSH at 3.
            if (this.j() == 5 && (this.state == 1 && EdiHelper.D(this.currentSegment.R(), "FHS") || this.state == 2 && EdiHelper.D(this.currentSegment.R(), "BHS") || this.state == 3 && EdiHelper.D(this.currentSegment.R(), "MSH"))) {
              headerFlag = 1;
            }

            this.currentSegment.D(this.c(), headerFlag, this.IsIncludeEmptyElements(), builder);
          }

          byte[] data = StringHelper2.RG(builder.ToString(), this.GetEncoding());

          if (this.output != null) {
            this.output.JC(data);
          }

          // The listener gets the bytes even when output is null, which is the only sink in
          // memory-output mode.
          this.NotifyBytesWritten(data);

          this.currentSegment = null;

          // When j() is 6, no separate line ending is written.
          if (this.j() != 6) {
            this.WriteLineEnding();
          }
        }
      }
      catch (System.IO.IOException ex) {
        throw EdiHelper.FT(ex);
      }
      finally {
        this.currentSegment = null;
        this.elementIndex = 0;
        this.componentIndex = -1;
        this.repeatIndex = -1;
      }
    }

    /// <summary>
    /// Identity check against the three stored headers: the formatter's EMd sees only interchange,
    /// group and transaction headers.
    /// </summary>
    private void NotifySegmentEnd() {
      if (this.currentSegment == this.interchangeHeader || this.currentSegment == this.groupHeader || this.currentSegment == this.transactionHeader) {
        this.w().EMd(this.currentSegment);
      }
    }

    /// <summary>
    /// The segment gets the current segmentIndex before it is incremented; for example, the third
    /// segment since a reset gets 2.
    /// </summary>
    private void StartSegment(DocumentWriter segment) {
      this.currentSegment = segment;
      this.repeatIndex = -1;
      this.componentIndex = -1;
      this.elementIndex = 0;
      this.elementOpen = false;
      segment.v(this.segmentIndex++);
    }

    private void WriteRaw(string text) {
      byte[] data = StringHelper2.RG(text, this.GetEncoding());

      this.WriteBytes(data, 0, data.Length);
    }

    /// <summary>
    /// Null data or a count of 0 writes nothing, not even a line ending. The listener receives the
    /// whole array, not only the offset/count slice.
    /// </summary>
    private void WriteBytes(byte[] data, int offset, int count) {
      try {
        if (data != null && count > 0) {
          if (this.output != null) {
            this.output.oq(data, offset, count);
          }

          this.NotifyBytesWritten(data);

          this.WriteLineEnding();
        }
      }
      catch (System.IO.IOException ex) {
        throw EdiHelper.FT(ex);
      }
    }

    private void WriteLineEnding() {
      byte[] data;

      if (this.lineEndingKind == 1) {
        data = StringHelper2.RG("\r", this.GetEncoding());
      }
      else if (this.lineEndingKind == 2) {
        data = StringHelper2.RG("\n", this.GetEncoding());
      }
      else if (this.lineEndingKind != 0) {
        data = StringHelper2.RG("\r\n", this.GetEncoding());
      }
      else {
        return;
      }

      if (this.output != null) {
        this.output.JC(data);
      }

      this.NotifyBytesWritten(data);
    }

    public override void r(int code, string message) {
      if (this.listener != null) {
        this.listener.r(code, message);
      }
    }

    /// <summary>
    /// Loop name, line and column are dropped when the error is passed to RaiseError.
    /// </summary>
    public override void t(int code, string message, int index, string segmentName, string loopName, string elementName, string value, int position, int line, int column) {
      this.RaiseError(code, message, index, segmentName, elementName, value, position);
    }

    public virtual void RaiseError(int code, string message, int index, string segmentName, string elementName, string value, int position) {
      if (this.listener != null) {
        this.listener.k(code, message, index, segmentName, elementName, value, position);
      }
    }

    public virtual void NotifyBytesWritten(byte[] data) {
      if (this.listener != null) {
        this.listener.Edx(data);
      }
    }
  }
}
