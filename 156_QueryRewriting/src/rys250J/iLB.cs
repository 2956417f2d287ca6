/*
 * Reads IDoc data, either fixed-width flat text or XML, into a tree of segments held by the base
 * class, and reports each segment and field to an owner listener. M drives one import. It picks
 * the source in the order stream, then file name set by V, then inputData. It takes the format
 * from Y (set through i) or sniffs it from the first 4096 bytes, then runs the flat or the XML
 * parser. The flat parser splits characters into lines, reads EDI_DC40 control records and data
 * segments by fixed columns, and emits the collected segments when a new control record or the end
 * of input closes an IDoc, while the XML parser walks elements by indexed paths and fires the same
 * aD, au and Zm events as it goes. Both paths store control fields in base.k, let
 * ApplyControlRecord overlay them, and use dwk to track whether a control record has been seen;
 * afterwards G selects nodes in the tree by path.
 */
using System;

using System.IO;

using System.Text;

namespace rys250J
{
  /// <summary>
  /// Because the class is itself an inZ, it can stand between the parsing code and an owner that is
  /// also an inZ, relaying every callback it raises or receives.
  /// </summary>
  internal class iLB : inS, inZ, inc
    {
      /// <summary>
      /// Counts every character handed to AppendChar since the last ResetParse, including CR and
      /// LF; ResetParse sets it back to zero.
      /// </summary>
      private long charCount = 0;

      /// <summary>
      /// Requested import format, limited by i to 0, 1 or 2; 2 makes M sniff the input, while 0 and
      /// 1 are used as given.
      /// </summary>
      protected internal int Y = 0;

      /// <summary>
      /// Format M actually uses: 0 selects the flat-text import and any other value the XML import.
      /// Reset starts it at 2.
      /// </summary>
      protected internal int dwf = 0;

      /// <summary>
      /// When true, a data segment may only be parsed after an EDI_DC40 control record; Reset and M
      /// both set it true, and no shown code clears it.
      /// </summary>
      private bool requireControlRecord = true;

      /// <summary>
      /// True once the control record of the current IDoc has been parsed; ProcessLine uses it to
      /// tell a later control record, which starts a new IDoc, from the first one.
      /// </summary>
      protected internal bool dwk = false;

      /// <summary>
      /// Node chosen by the last successful SelectPath; FindNode starts relative paths here, so a
      /// relative path before any selection finds nothing.
      /// </summary>
      private iLi currentNode = null;

      /// <summary>
      /// In-memory input, parsed only when neither a stream nor a file name is set.
      /// </summary>
      private iAt inputData = new iAt();

      /// <summary>
      /// File name set by V; a positive P() makes it the source whenever no stream is present.
      /// </summary>
      private iAW inputFile = new iAW();

      /// <summary>
      /// Holds two things in turn: first the raw header bytes that ReadHeader collects for
      /// DetectFormat, then the flat line being assembled. The import paths clear it before reuse
      /// so header bytes are not parsed as text.
      /// </summary>
      private iAt lineBuffer = new iAt();

      /// <summary>
      /// Text of the path last selected through SelectPath; Reset does not clear it.
      /// </summary>
      private iAt currentPath = new iAt();

      /// <summary>
      /// Highest-priority source; V drops it when given a nonempty file name.
      /// </summary>
      private iAU inputStream = null;

      /// <summary>
      /// Set only when the owner implements inZ; while it is null every forwarding method below
      /// does nothing.
      /// </summary>
      private inZ listener = null;

      /// <summary>
      /// Captures the owner as the listener when it implements inZ, then runs Reset so every parse
      /// field starts from its default.
      /// </summary>
      public iLB(object owner, object context)
        : base(owner, context)
      {
        bool notListener = !(owner is inZ);

        if (!notListener)
        {
          this.listener = (inZ)owner;
        }

        this.Reset();
      }

      /// <summary>
      /// Forwards to the listener and drops the call when there is none; the forwarding methods
      /// that follow use the same pattern.
      /// </summary>
      public override void af(int code, string text)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.af(code, text);
        }
      }

      public override void Zt(string text)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.Zt(text);
        }
      }

      /// <summary>
      /// Opens a segment: EmitSegment and ParseXmlSegment call it with the segment name and its
      /// contents before any of the segment's fields or children.
      /// </summary>
      public void aD(string name, string text)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.aD(name, text);
        }
      }

      /// <summary>
      /// Closes the segment opened by the matching aD, after all of its fields and children have
      /// been reported.
      /// </summary>
      public void Zm(string name)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.Zm(name);
        }
      }

      /// <summary>
      /// Reports one field name and value of the segment currently open.
      /// </summary>
      public void au(string name, string value)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.au(name, value);
        }
      }

      /// <summary>
      /// Receives the raw control record text; ApplyControlRecord checks afterwards whether the
      /// listener replaced dvl.
      /// </summary>
      public void ZH(string data)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.ZH(data);
        }
      }

      public override void ZB(string text)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.ZB(text);
        }
      }

      public override void nJ(byte[] data, string first, string second, string third, bool[] flags)
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.nJ(data, first, second, third, flags);
        }
      }

      /// <summary>
      /// Ends one IDoc: the flat path calls it after the segments of each IDoc, and M calls it once
      /// after an XML import.
      /// </summary>
      public void St()
      {
        bool noListener = this.listener == null;

        if (!noListener)
        {
          this.listener.St();
        }
      }

      /// <summary>
      /// Restores defaults for a fresh import: format 0 requested, dwf 2, control record required,
      /// no stream and no selection. Unlike ResetParse, it also resets inputData, inputFile and
      /// lineBuffer through their s() and b() calls.
      /// </summary>
      private void Reset()
      {
        this.inputStream = null;
        this.dwk = false;
        this.requireControlRecord = true;
        this.charCount = 0;
        this.Y = 0;
        this.dwf = 2;
        this.currentNode = null;
        this.inputData.s();
        this.inputFile.b();
        this.lineBuffer.s();
      }

      /// <summary>
      /// Selects the node at xpath and returns 0 when it succeeds. An empty path, '.', or a path
      /// that matches no node raises iLt 845 instead of returning a code.
      /// </summary>
      public int G(string xpath)
      {
        int result;

        bool found = this.SelectPath(xpath);

        if (!found)
        {
          throw new iLt(845, "Invalid XPath.");
        }

        result = 0;

        return result;
      }

      /// <summary>
      /// Stores the file name. When it has positive length, the stream source is dropped so the
      /// file is used. Returns 0 in both cases.
      /// </summary>
      public int V(string fileName)
      {
        this.inputFile.O(fileName);

        int result;

        bool noFile = this.inputFile.P() <= 0;

        if (!noFile)
        {
          this.inputStream = null;
        }

        result = 0;

        return result;
      }

      /// <summary>
      /// Checks and stores the requested format; e.g. i(2) makes M sniff the first bytes, while
      /// i(3) throws iLt 840 and leaves Y unchanged.
      /// </summary>
      public int i(int format)
      {
        int result;

        bool valid = format == 0 || format == 1 || format == 2;

        if (!valid)
        {
          throw new iLt(840, "Invalid import format value.");
        }

        this.Y = format;
        result = 0;

        return result;
      }

      /// <summary>
      /// Empties the line buffer; each import calls it at the end so no partial line or header
      /// bytes stay behind.
      /// </summary>
      public void N()
      {
        this.lineBuffer.s();
      }

      /// <summary>
      /// Runs one import: resets parse state, settles the format, parses the chosen source and
      /// finally selects the root node.
      /// </summary>
      public void M()
      {
        this.requireControlRecord = true;
        this.ResetParse();
        // With Y == 2 the format comes from the first 4096 bytes of the source; otherwise dwf
        // simply copies Y.
        bool check = !(this.Y == 2);

        if (!check)
        {
          this.ReadHeader();
          this.DetectFormat(this.lineBuffer);
        }
        else
        {
          this.dwf = this.Y;
        }

        // dwf 0 takes the flat path. A 1, or a value DetectFormat left unchanged because the
        // header held only a byte order mark and blank bytes, takes the XML path.
        check = !(this.dwf == 0);

        if (!check)
        {
          this.ImportFlat();
        }
        else
        {
          this.ImportXml();
          // The flat path calls St itself at the end of each IDoc, so only the XML path needs this
          // call here.
          this.St();
        }

        // Leaves currentNode on the root; if FindNode finds nothing for '/', G throws 845 at this
        // point, after the import has already run.
        this.G("/");
      }

      /// <summary>
      /// Resets all import state, including sources and requested format, before delegating to the
      /// base Za and returning its result.
      /// </summary>
      public override int Za(bool value)
      {
        this.Reset();
        int result = base.Za(value);

        return result;
      }

      /// <summary>
      /// Clears per-import state: base.X() plus the line buffer, character count and control-record
      /// flag. Sources and format are kept, unlike in Reset.
      /// </summary>
      private void ResetParse()
      {
        base.X();
        this.lineBuffer.s();
        this.charCount = 0;
        this.dwk = false;
      }

      /// <summary>
      /// The source is chosen in order: stream, then file name, then inputData. Each branch leaves
      /// event emission to FinishFlat.
      /// </summary>
      private void ImportFlat()
      {
        bool check = this.inputStream == null;

        if (!check)
        {
          // The buffer may still hold the header bytes ReadHeader sniffed; they are dropped so
          // they are not read as the start of the first line.
          check = this.lineBuffer.c() <= 0;

          if (!check)
          {
            this.lineBuffer.s();
          }

          this.ParseFlatStream();
        }
        else
        {
          check = this.inputFile.P() <= 0;

          if (!check)
          {
            this.lineBuffer.s();
            this.ParseFlatFile();
          }
          else
          {
            this.lineBuffer.s();
            // inputData is parsed with finish true, so the last line and all emission happen
            // inside ParseFlatChars.
            this.ParseFlatData(this.inputData);
          }
        }

        this.N();
      }

      private void ParseFlatData(iAt data)
      {
        this.ParseFlatChars(data, true);
      }

      /// <summary>
      /// Feeds each character to AppendChar. Empty data raises 843 before anything is parsed.
      /// </summary>
      private void ParseFlatChars(iAt data, bool finish)
      {
        bool notEmpty = !(data.c() == 0);

        if (!notEmpty)
        {
          throw new iLt(843, "InputData is null.");
        }

        for (int index = 0; index < data.c(); index++)
        {
          this.charCount = this.charCount + 1;
          this.AppendChar(data.Kd(index));

          // inn.h() runs at indices 0, 10000, 20000 and so on; e.g. a 25000-character input
          // triggers it three times.
          bool noFlush = !(index % 10000 == 0);

          if (!noFlush)
          {
            ((inn)this).h();
          }
        }

        // With finish false the caller must run FinishFlat itself, or the final unterminated line
        // and the segments built so far are never emitted.
        bool noFinish = !finish;

        if (!noFinish)
        {
          this.FinishFlat();
        }
      }

      /// <summary>
      /// Reads the stream as text in blocks and ends with FinishFlat. A missing stream raises 844.
      /// </summary>
      private void ParseFlatStream()
      {
        bool hasStream = !(this.inputStream == null);

        if (!hasStream)
        {
          throw new iLt(844, "InputStream is null.");
        }

        StreamReader reader = null;

        try
        {
          // Decodes with the encoding named by dvo.e(). An unknown name makes Encoding.GetEncoding
          // throw an ArgumentException, which is not caught by the IOException handler below.
          reader = new StreamReader((Stream)this.inputStream, Encoding.GetEncoding(this.dvo.e()));

          char[] buffer = new char[10000];

          int count;

          // Characters are read in blocks of up to 10000, and inn.h() runs once after each block
          // rather than every 10000 characters.
          while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
          {
            for (int index = 0; index < count; index++)
            {
              this.charCount = this.charCount + 1;
              this.AppendChar(buffer[index]);
            }

            ((inn)this).h();
          }

          this.FinishFlat();
        }
        catch (IOException error)
        {
          // IOExceptions are wrapped as iLt 844, keeping the original exception and using
          // iLt.d(error) for the message text.
          throw new iLt((Exception)error, 844, iLt.d(error));
        }
      }

      /// <summary>
      /// Same block loop as ParseFlatStream, but over the named file opened by iLj.U with the
      /// dvo.e() encoding.
      /// </summary>
      private void ParseFlatFile()
      {
        TextReader reader = null;

        try
        {
          reader = iLj.U(new iVc(this.inputFile.M()), this.dvo.e());

          char[] buffer = new char[10000];

          int count;

          while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
          {
            for (int index = 0; index < count; index++)
            {
              this.charCount = this.charCount + 1;
              this.AppendChar(buffer[index]);
            }

            ((inn)this).h();
          }

          this.FinishFlat();
        }
        catch (IOException error)
        {
          throw new iLt((Exception)error, 844, iLt.d(error));
        }
        finally
        {
          // The reader is closed in finally, and errors from Close are swallowed so they do not
          // replace an exception already in flight.
          bool notOpen = reader == null;

          if (!notOpen)
          {
            try
            {
              reader.Close();
            }
            catch (Exception)
            {
            }
          }
        }
      }

      /// <summary>
      /// CR and LF both end a line. In a CRLF pair, the LF reaches ProcessLine with an empty buffer
      /// and is ignored, so blank lines are skipped as well.
      /// </summary>
      private void AppendChar(char value)
      {
        bool lineEnd = value == '\r' || value == '\n';

        if (!lineEnd)
        {
          this.lineBuffer.l(value);
        }
        else
        {
          this.ProcessLine();
        }
      }

      /// <summary>
      /// Flushes the last line even without a trailing newline, then emits the segments of the
      /// final IDoc and ends it with St.
      /// </summary>
      private void FinishFlat()
      {
        this.ProcessLine();
        this.EmitSegments();
        this.St();
      }

      /// <summary>
      /// Parses one complete line from lineBuffer as a control record or a data segment, then
      /// clears the buffer. An empty buffer is ignored.
      /// </summary>
      private void ProcessLine()
      {
        bool check = this.lineBuffer.c() <= 0;

        if (!check)
        {
          // A control record that arrives after one was already parsed starts a new IDoc. The
          // segments collected so far are emitted, St ends that IDoc, base.X() clears the tree,
          // and dwk drops so the line is parsed as a control record below.
          check = !this.dwk || !this.lineBuffer.c("EDI_DC40");

          if (!check)
          {
            this.EmitSegments();
            this.St();
            base.X();
            this.dwk = false;
          }

          // In strict mode, lines before the first control record go to ParseControlRecord, which
          // ignores anything not recognised as EDI_DC40; such leading lines are dropped without
          // error.
          check = !this.requireControlRecord;

          if (!check)
          {
            check = this.dwk;

            if (!check)
            {
              this.ParseControlRecord();
            }
            else
            {
              this.ParseDataRecord();
            }
          }
          else
          {
            // Without the requirement, each line is classified on its own by whether it is
            // recognised as EDI_DC40.
            check = !this.lineBuffer.c("EDI_DC40");

            if (!check)
            {
              this.ParseControlRecord();
            }
            else
            {
              this.ParseDataRecord();
            }
          }

          this.lineBuffer.s();
        }
      }

      /// <summary>
      /// Parses one fixed-width data line into a segment and attaches it to the tree.
      /// </summary>
      private void ParseDataRecord()
      {
        // Guard for strict mode: no segment may be built before a control record. In the strict
        // branch of ProcessLine, this method is only reached once dwk is set.
        bool check = !this.requireControlRecord || this.dwk;

        if (!check)
        {
          throw new iLt(842, "Control Record not found at the first line.");
        }

        // Short lines are padded with spaces to the 63-column header so every ExtractField range
        // stays inside the buffer; e.g. a 40-character line gets 23 spaces.
        while (this.lineBuffer.c() < 63)
        {
          this.lineBuffer.l(' ');
        }

        iAt segmentName = new iAt();
        iAt client = new iAt();
        iAt docNumber = new iAt();
        iAt segmentNumber = new iAt();
        iAt parentNumber = new iAt();
        iAt hierarchyLevel = new iAt();
        iAt segmentData = new iAt();
        // Header columns: name 0-29, client 30-32, document number 33-48, segment number 49-54,
        // parent number 55-60, level 61-62.
        this.ExtractField(0, 30, segmentName);
        this.ExtractField(30, 3, client);
        this.ExtractField(33, 16, docNumber);
        this.ExtractField(49, 6, segmentNumber);
        this.ExtractField(55, 6, parentNumber);
        this.ExtractField(61, 2, hierarchyLevel);
        // segmentData is loaded with the whole line and then cut with T(63), the width of the
        // header just read.
        segmentData.O(this.lineBuffer.e());
        segmentData.T(63);
        // The segment name must exist in the IDoc type schema returned by P; an unknown name
        // raises 842 quoting the name.
        iLi schema = this.P(segmentName.e());

        check = !(schema == null);

        if (!check)
        {
          iAt message = new iAt();

          message.b("Invalid segment name, not found in IDoc type schema, segment name: ");
          message.b(segmentName.e());
          message.b(".");

          throw new iLt(842, message.e());
        }

        // The new segment is shaped by the schema through ec. It keeps the whole raw line, its own
        // segment number, the values Q and dvu, and the data part.
        iLi segment = new iLi();
        schema.ec(segment);
        segment.eY(this.lineBuffer.e());
        segment.W(segmentNumber.e());
        segment.eV(this.Q);
        segment.et(this.dvu);
        segment.eu(segmentData);

        // Parent '000000' marks a top-level segment. Otherwise the parent is looked up by number
        // with X, and a number X cannot resolve also places the segment at top level.
        check = !parentNumber.r("000000");

        if (!check)
        {
          this.e(segment);
        }
        else
        {
          iLi parent = this.X(parentNumber.e());

          check = !(parent == null);

          if (!check)
          {
            this.e(segment);
          }
          else
          {
            parent.es(segment);
          }
        }
      }

      /// <summary>
      /// Reads an EDI_DC40 line into the control fields of base.k. Lines not recognised as EDI_DC40
      /// leave everything unchanged, including dwk.
      /// </summary>
      private void ParseControlRecord()
      {
        bool notControl = !this.lineBuffer.c("EDI_DC40");

        if (!notControl)
        {
          // Padding to 524 columns, the end of the last field (504 + 20), keeps every extraction
          // in range even for a short control line.
          for (int position = this.lineBuffer.c(); position < 524; position++)
          {
            this.lineBuffer.l(' ');
          }

          // One iAt is reused because ExtractField reloads it from the full line each time.
          // Columns map in order; e.g. 0-9 go to cR, 10-12 to z and 13-28 to d.
          iAt field = new iAt();
          this.ExtractField(0, 10, field);
          base.k.cR(field.e());
          this.ExtractField(10, 3, field);
          base.k.z(field.e());
          this.ExtractField(13, 16, field);
          base.k.d(field.e());
          this.ExtractField(29, 4, field);
          base.k.k(field.e());
          this.ExtractField(33, 2, field);
          base.k.cn(field.e());
          this.ExtractField(35, 1, field);
          base.k.s(field.e());
          this.ExtractField(36, 1, field);
          base.k.Hj(field.e());
          this.ExtractField(37, 1, field);
          base.k.P(field.e());
          this.ExtractField(38, 1, field);
          base.k.cg(field.e());
          this.ExtractField(39, 30, field);
          base.k.i(field.e());
          this.ExtractField(69, 30, field);
          base.k.W(field.e());
          this.ExtractField(99, 30, field);
          base.k.HA(field.e());
          this.ExtractField(129, 3, field);
          base.k.Hc(field.e());
          this.ExtractField(132, 3, field);
          base.k.HW(field.e());
          this.ExtractField(135, 1, field);
          base.k.cH(field.e());
          this.ExtractField(136, 6, field);
          base.k.cc(field.e());
          this.ExtractField(142, 6, field);
          base.k.co(field.e());
          this.ExtractField(148, 10, field);
          base.k.ok(field.e());
          this.ExtractField(158, 2, field);
          base.k.oi(field.e());
          this.ExtractField(160, 2, field);
          base.k.od(field.e());
          this.ExtractField(162, 10, field);
          base.k.oP(field.e());
          this.ExtractField(172, 21, field);
          base.k.oz(field.e());
          this.ExtractField(193, 70, field);
          base.k.os(field.e());
          this.ExtractField(263, 10, field);
          base.k.Hk(field.e());
          this.ExtractField(273, 2, field);
          base.k.Hi(field.e());
          this.ExtractField(275, 2, field);
          base.k.Hd(field.e());
          this.ExtractField(277, 10, field);
          base.k.HP(field.e());
          this.ExtractField(287, 21, field);
          base.k.Hz(field.e());
          this.ExtractField(308, 70, field);
          base.k.Hs(field.e());
          // Columns 378-385 and 386-391 feed A and j, the same setters SetControlField uses for
          // CREDAT and CRETIM.
          this.ExtractField(378, 8, field);
          base.k.A(field.e());
          this.ExtractField(386, 6, field);
          base.k.j(field.e());
          this.ExtractField(392, 14, field);
          base.k.oW(field.e());
          this.ExtractField(406, 14, field);
          base.k.oc(field.e());
          this.ExtractField(420, 14, field);
          base.k.oA(field.e());
          this.ExtractField(434, 70, field);
          base.k.c(field.e());
          this.ExtractField(504, 20, field);
          base.k.oj(field.e());
          // After all fields are stored, ApplyControlRecord may overwrite them. dwk is set last,
          // so an exception above leaves the IDoc without a control record.
          this.ApplyControlRecord(this.lineBuffer.e());
          this.dwk = true;
        }
      }

      /// <summary>
      /// Loads the whole current line into target, narrows it with P(start, start + length) and
      /// finishes with P(). Callers pad lineBuffer first so the end never runs past it.
      /// </summary>
      private void ExtractField(int start, int length, iAt target)
      {
        target.O(this.lineBuffer.e());
        target.P(start, start + length);
        target.P();
      }

      /// <summary>
      /// Walks the top-level segments in order, using h() for the count and h(index) for each item,
      /// and emits each together with its subtree.
      /// </summary>
      private void EmitSegments()
      {
        for (int index = 0; index < this.h(); index++)
        {
          iLi segment = this.h(index);
          this.EmitSegment(segment);
        }
      }

      /// <summary>
      /// Sets dvm from the segment name, opens the segment with aD, reports its fields through au,
      /// recurses into children, then closes with Zm. The events therefore nest like the tree:
      /// aD(A), fields of A, aD(B), fields of B, Zm(B), Zm(A).
      /// </summary>
      private void EmitSegment(iLi segment)
      {
        this.dvm = this.d(segment.q());
        this.aD(segment.q(), segment.ee());
        iVB fields = segment.et();

        for (int index = 0; index < fields.T(); index++)
        {
          iLe field = (iLe)fields.d(index);

          // Fields whose value has zero length are skipped rather than reported as empty.
          bool hasValue = this.z(field.q()) != 0;

          if (hasValue)
          {
            this.au(field.c(), field.q());
          }
        }

        for (int index = 0; index < segment.eL(); index++)
        {
          iLi child = segment.en(index);
          this.EmitSegment(child);
        }

        this.Zm(segment.q());
      }

      /// <summary>
      /// Creates an XSm reader that reports back to this object, then parses from the same source
      /// order as the flat path.
      /// </summary>
      private void ImportXml()
      {
        XSm reader = new XSm((Xm)null, (object)this);
        reader.kY();
        reader.i(true);
        bool check = this.inputStream == null;

        if (!check)
        {
          check = this.lineBuffer.c() <= 0;

          // Header bytes left by ReadHeader are dropped before the stream is handed to the reader.
          if (!check)
          {
            this.lineBuffer.s();
          }

          this.ParseXmlStream(reader);
        }
        else
        {
          check = this.inputFile.P() <= 0;

          if (!check)
          {
            this.ParseXmlFile(reader);
          }
          else
          {
            this.ParseXmlString(reader, this.inputData);
          }
        }

        this.N();
      }

      /// <summary>
      /// Hands the stream to the reader with ii and parses it. A missing stream raises 844, as on
      /// the flat path.
      /// </summary>
      private void ParseXmlStream(XSm reader)
      {
        bool hasStream = !(this.inputStream == null);

        if (!hasStream)
        {
          throw new iLt(844, "InputStream is null.");
        }

        reader.ii(this.inputStream);
        this.ParseXml(reader);
      }

      /// <summary>
      /// Loads the named file into the reader with iQ before parsing.
      /// </summary>
      private void ParseXmlFile(XSm reader)
      {
        reader.iQ(this.inputFile.M());
        this.ParseXml(reader);
      }

      /// <summary>
      /// inputData reaches the reader as a string through e().
      /// </summary>
      private void ParseXmlString(XSm reader, iAt data)
      {
        reader.Qz(data.e());
        this.ParseXml(reader);
      }

      /// <summary>
      /// Reads the root element's name, then lets iLr.O fill path with where an IDOC element sits
      /// under it. Callers treat an empty path after the call as not found.
      /// </summary>
      private void FindIdocPath(XSm reader, iAt path)
      {
        iAt rootName = new iAt();
        reader.Qh("/");
        rootName.O(reader.W());
        iLr.O(reader, "IDOC", rootName.e(), path);
      }

      /// <summary>
      /// M sets requireControlRecord true before every import, so imports started from M take the
      /// ParseIdocNodes branch; ParseXmlRoot serves the lenient mode.
      /// </summary>
      private void ParseXml(XSm reader)
      {
        bool lenient = !this.requireControlRecord;

        if (!lenient)
        {
          this.ParseIdocNodes(reader, "");
        }
        else
        {
          this.ParseXmlRoot(reader);
        }
      }

      /// <summary>
      /// Lenient entry point. An IDOC element found by FindIdocPath is parsed as usual. Without
      /// one, the document root itself is read as a single control record (root named EDI_DC40,
      /// path '/EDI_DC40') or as one top-level segment (path '/' plus the root name).
      /// </summary>
      private void ParseXmlRoot(XSm reader)
      {
        iAt path = new iAt();
        this.FindIdocPath(reader, path);
        bool notFound = path.c() <= 0;

        if (!notFound)
        {
          this.ParseIdocNodes(reader, path.e());
        }
        else
        {
          path.O("/");
          reader.Qh(path.e());

          bool notControl = this.l(reader.b(), "EDI_DC40") != 0;

          if (!notControl)
          {
            path.b("EDI_DC40");
            this.ParseXmlControlRecord(reader, path.e());
          }
          else
          {
            iLi segment = new iLi();
            path.b(reader.b());
            this.ParseXmlSegment(reader, path.e(), segment);
            this.e(segment);
          }
        }
      }

      /// <summary>
      /// Parses every child of the IDOC element, in document order, as a control record or a
      /// top-level segment.
      /// </summary>
      private void ParseIdocNodes(XSm reader, string idocPath)
      {
        iAt path = new iAt();

        // An empty idocPath means the IDOC element must be searched for; if the search also finds
        // nothing, 842 is raised.
        bool check = this.z(idocPath) != 0;

        if (!check)
        {
          this.FindIdocPath(reader, path);

          check = path.c() != 0;

          if (!check)
          {
            throw new iLt(842, "Invalid IDOC data, can't find IDOC xml tag.");
          }
        }
        else
        {
          path.O(idocPath);
        }

        // Children are visited by 1-based position. The path is cut back to baseLength and '/[n]'
        // is appended; e.g. a base path P with three children yields P/[1], P/[2] and P/[3].
        int baseLength = path.c();
        reader.Qh(path.e());
        int childCount = reader.F();
        int index = 1;

        while (index <= childCount)
        {
          iAt nodeName = new iAt();
          path.KN(baseLength);
          path.b("/[");
          path.i(index);
          path.b("]");
          reader.Qh(path.e());
          nodeName.O(reader.b());

          // Each EDI_DC40 child replaces the control data and sets dwk. Every other child is
          // parsed as a segment, and ParseXmlSegment rejects it with 842 if no control record came
          // first.
          check = !nodeName.z("EDI_DC40");

          if (!check)
          {
            this.ParseXmlControlRecord(reader, path.e());
          }
          else
          {
            iLi segment = new iLi();
            this.ParseXmlSegment(reader, path.e(), segment);
            this.e(segment);
          }

          index++;
        }
      }

      /// <summary>
      /// Turns each child element into one control field via SetControlField, using its name and
      /// text kk(). The reader then returns to the control node itself, and its XContents go to
      /// ApplyControlRecord, just as the raw line does in the flat path.
      /// </summary>
      private void ParseXmlControlRecord(XSm reader, string controlPath)
      {
        iAt path = new iAt();
        int baseLength = 0;
        path.O(controlPath);
        reader.Qh(path.e());
        baseLength = path.c();
        int fieldCount = reader.F();
        int index = 1;

        while (index <= fieldCount)
        {
          path.KN(baseLength);
          path.b("/[");
          path.i(index);
          path.b("]");
          reader.Qh(path.e());
          this.SetControlField(reader.b(), reader.kk());
          index++;
        }

        // Cutting the path back and navigating again is needed because the loop left the reader on
        // the last child.
        path.KN(baseLength);
        reader.Qh(path.e());
        this.ApplyControlRecord(reader.QO("XContents"));
        this.dwk = true;
      }

      /// <summary>
      /// Maps an XML control field name to the base.k setter the flat parser uses for the same
      /// column; l returns 0 on a match, and any other name is ignored. E.g. ('DOCNUM', v) calls
      /// base.k.d(v), the setter fed from flat columns 13-28.
      /// </summary>
      private void SetControlField(string name, string value)
      {
        bool differs = !(this.l(name, "TABNAM") == 0);

        if (!differs)
        {
          base.k.cR(value);
        }
        else
        {
          differs = !(this.l(name, "MANDT") == 0);

          if (!differs)
          {
            base.k.z(value);
          }
          else
          {
            differs = !(this.l(name, "DOCNUM") == 0);

            if (!differs)
            {
              base.k.d(value);
            }
            else
            {
              differs = !(this.l(name, "DOCREL") == 0);

              if (!differs)
              {
                base.k.k(value);
              }
              else
              {
                differs = !(this.l(name, "STATUS") == 0);

                if (!differs)
                {
                  base.k.cn(value);
                }
                else
                {
                  differs = !(this.l(name, "DIRECT") == 0);

                  if (!differs)
                  {
                    base.k.s(value);
                  }
                  else
                  {
                    differs = !(this.l(name, "OUTMOD") == 0);

                    if (!differs)
                    {
                      base.k.Hj(value);
                    }
                    else
                    {
                      differs = !(this.l(name, "EXPRSS") == 0);

                      if (!differs)
                      {
                        base.k.P(value);
                      }
                      else
                      {
                        differs = !(this.l(name, "TEST") == 0);

                        if (!differs)
                        {
                          base.k.cg(value);
                        }
                        else
                        {
                          // IDOCTYP feeds base.k.i, the setter filled from flat columns 39-68.
                          differs = !(this.l(name, "IDOCTYP") == 0);

                          if (!differs)
                          {
                            base.k.i(value);
                          }
                          else
                          {
                            differs = !(this.l(name, "CIMTYP") == 0);

                            if (!differs)
                            {
                              base.k.W(value);
                            }
                            else
                            {
                              differs = !(this.l(name, "MESTYP") == 0);

                              if (!differs)
                              {
                                base.k.HA(value);
                              }
                              else
                              {
                                differs = !(this.l(name, "MESCOD") == 0);

                                if (!differs)
                                {
                                  base.k.Hc(value);
                                }
                                else
                                {
                                  differs = !(this.l(name, "MESFCT") == 0);

                                  if (!differs)
                                  {
                                    base.k.HW(value);
                                  }
                                  else
                                  {
                                    differs = !(this.l(name, "STD") == 0);

                                    if (!differs)
                                    {
                                      base.k.cH(value);
                                    }
                                    else
                                    {
                                      differs = !(this.l(name, "STDVRS") == 0);

                                      if (!differs)
                                      {
                                        base.k.cc(value);
                                      }
                                      else
                                      {
                                        differs = !(this.l(name, "STDMES") == 0);

                                        if (!differs)
                                        {
                                          base.k.co(value);
                                        }
                                        else
                                        {
                                          differs = !(this.l(name, "SNDPOR") == 0);

                                          if (!differs)
                                          {
                                            base.k.ok(value);
                                          }
                                          else
                                          {
                                            differs = !(this.l(name, "SNDPRT") == 0);

                                            if (!differs)
                                            {
                                              base.k.oi(value);
                                            }
                                            else
                                            {
                                              differs = !(this.l(name, "SNDPFC") == 0);

                                              if (!differs)
                                              {
                                                base.k.od(value);
                                              }
                                              else
                                              {
                                                differs = !(this.l(name, "SNDPRN") == 0);

                                                if (!differs)
                                                {
                                                  base.k.oP(value);
                                                }
                                                else
                                                {
                                                  differs = !(this.l(name, "SNDSAD") == 0);

                                                  if (!differs)
                                                  {
                                                    base.k.oz(value);
                                                  }
                                                  else
                                                  {
                                                    differs = !(this.l(name, "SNDLAD") == 0);

                                                    if (!differs)
                                                    {
                                                      base.k.os(value);
                                                    }
                                                    else
                                                    {
                                                      differs = !(this.l(name, "RCVPOR") == 0);

                                                      if (!differs)
                                                      {
                                                        base.k.Hk(value);
                                                      }
                                                      else
                                                      {
                                                        differs = !(this.l(name, "RCVPRT") == 0);

                                                        if (!differs)
                                                        {
                                                          base.k.Hi(value);
                                                        }
                                                        else
                                                        {
                                                          differs = !(this.l(name, "RCVPFC") == 0);

                                                          if (!differs)
                                                          {
                                                            base.k.Hd(value);
                                                          }
                                                          else
                                                          {
                                                            differs = !(this.l(name, "RCVPRN") == 0);

                                                            if (!differs)
                                                            {
                                                              base.k.HP(value);
                                                            }
                                                            else
                                                            {
                                                              differs = !(this.l(name, "RCVSAD") == 0);

                                                              if (!differs)
                                                              {
                                                                base.k.Hz(value);
                                                              }
                                                              else
                                                              {
                                                                differs = !(this.l(name, "RCVLAD") == 0);

                                                                if (!differs)
                                                                {
                                                                  base.k.Hs(value);
                                                                }
                                                                else
                                                                {
                                                                  // CREDAT and CRETIM go to A and j;
                                                                  // ApplyControlRecord may later replace both from the
                                                                  // record's A() and G() values.
                                                                  differs = !(this.l(name, "CREDAT") == 0);

                                                                  if (!differs)
                                                                  {
                                                                    base.k.A(value);
                                                                  }
                                                                  else
                                                                  {
                                                                    differs = !(this.l(name, "CRETIM") == 0);

                                                                    if (!differs)
                                                                    {
                                                                      base.k.j(value);
                                                                    }
                                                                    else
                                                                    {
                                                                      differs = !(this.l(name, "REFINT") == 0);

                                                                      if (!differs)
                                                                      {
                                                                        base.k.oW(value);
                                                                      }
                                                                      else
                                                                      {
                                                                        differs = !(this.l(name, "REFGRP") == 0);

                                                                        if (!differs)
                                                                        {
                                                                          base.k.oc(value);
                                                                        }
                                                                        else
                                                                        {
                                                                          differs = !(this.l(name, "REFMES") == 0);

                                                                          if (!differs)
                                                                          {
                                                                            base.k.oA(value);
                                                                          }
                                                                          else
                                                                          {
                                                                            differs = !(this.l(name, "ARCKEY") == 0);

                                                                            if (!differs)
                                                                            {
                                                                              base.k.c(value);
                                                                            }
                                                                            else
                                                                            {
                                                                              // SERIAL is the last name checked and feeds oj,
                                                                              // which the flat parser fills from columns 504-523.
                                                                              differs = !(this.l(name, "SERIAL") == 0);

                                                                              if (!differs)
                                                                              {
                                                                                base.k.oj(value);
                                                                              }
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      /// <summary>
      /// Parses one segment element and, recursively, its child segments, firing aD, au and Zm
      /// while reading.
      /// </summary>
      private void ParseXmlSegment(XSm reader, string segmentPath, iLi segment)
      {
        // Same rule as ParseDataRecord: in strict mode no segment may come before a control
        // record.
        bool check = !this.requireControlRecord || this.dwk;

        if (!check)
        {
          throw new iLt(842, "Control Record not found at the first xml node.");
        }

        iAt path = new iAt();
        // baseLength is the length of segmentPath, so each child path below is segmentPath plus
        // '/[n]'.
        int baseLength = this.z(segmentPath);
        iAt nodeName = new iAt();
        path.O(segmentPath);
        reader.Qh(path.e());
        nodeName.O(reader.b());
        // Names pass through iLi.eq before any schema or field lookup; the error message below
        // quotes the name as the reader returned it.
        iLi.eq(nodeName);
        iLi schema = this.P(nodeName.e());

        check = !(schema == null);

        if (!check)
        {
          iAt message = new iAt();

          message.b("Invalid segment name, not found in IDoc type schema, segment name: ");
          message.b(reader.b());
          message.b(".");

          throw new iLt(842, message.e());
        }

        schema.ec(segment);
        // Unlike the flat path, events fire while parsing: aD opens the segment here with its
        // XContents, before any of its children are read.
        this.aD(segment.q(), reader.QO("XContents"));
        int childCount = reader.F();
        int index = 1;

        while (index <= childCount)
        {
          path.KN(baseLength);
          path.b("/[");
          path.i(index);
          path.b("]");
          reader.Qh(path.e());
          nodeName.O(reader.b());
          iLi.eq(nodeName);
          // A child that names an existing field of this segment is treated as a field. Otherwise
          // it is a child segment only if the schema knows its name, and anything else is also
          // treated as a field.
          iLe field = segment.eH(nodeName.e());

          check = !(field == null);

          if (!check)
          {
            schema = this.P(nodeName.e());
          }
          else
          {
            schema = null;
          }

          check = !(schema == null);

          if (!check)
          {
            // Field children with empty text are skipped entirely: no value is stored, no field is
            // added and no au event fires.
            check = this.z(reader.kk()) <= 0;

            if (!check)
            {
              check = field == null;

              if (!check)
              {
                field.q(reader.kk());
              }
              else
              {
                // A name that matches no field and no schema entry is added to the segment through
                // l rather than rejected.
                segment.l(nodeName.e(), reader.kk());
              }

              this.au(reader.b(), reader.kk());
            }
          }
          else
          {
            // Child segments are parsed recursively. Each pass navigates by the full path, so the
            // reader's position after the recursion does not matter.
            iLi child = new iLi();
            schema.ec(child);
            this.ParseXmlSegment(reader, path.e(), child);
            segment.es(child);
          }

          index++;
        }

        this.Zm(segment.q());
      }

      /// <summary>
      /// An empty path and '.' both return false without touching the selection. Otherwise the
      /// selection changes only when FindNode finds a node, so a failed lookup keeps the previous
      /// currentNode and currentPath.
      /// </summary>
      private bool SelectPath(string xpath)
      {
        bool check = this.z(xpath) != 0 && this.l(xpath, ".") != 0;

        bool result;

        if (!check)
        {
          result = false;
        }
        else
        {
          iLi node = null;
          node = this.FindNode(xpath);

          check = node == null;

          if (!check)
          {
            this.currentNode = node;
            this.currentPath.O(xpath);
          }

          result = !(node == null);
        }

        return result;
      }

      /// <summary>
      /// Passes the raw control record to the listener through ZH and settles which dvl record
      /// applies. It then resets dvm and lets each value of dvl.P() for which tQ.nd returns false
      /// overwrite the matching base.k field. Such values therefore take precedence over what was
      /// parsed from the input.
      /// </summary>
      private void ApplyControlRecord(string data)
      {
        iLQ previous = this.dvl;
        this.ZH(data);

        // This is a reference comparison: the lookup in dvk, keyed by base.k.l() and base.k.F(),
        // runs only when ZH left dvl as it was, and a null result keeps dvl.
        bool empty = !((object)this.dvl == (object)previous);

        if (!empty)
        {
          previous = this.dvk.b(base.k.l(), base.k.F());
          this.dvl = ((previous != null) ? previous : this.dvl);
        }

        this.dvm = 0;
        inU record = this.dvl.P();

        // E.g. record.X() replaces the value c received from flat columns 434-503 or from ARCKEY.
        empty = tQ.nd(record.X());

        if (!empty)
        {
          base.k.c(record.X());
        }

        empty = tQ.nd(record.F());

        if (!empty)
        {
          base.k.W(record.F());
        }

        empty = tQ.nd(record.A());

        if (!empty)
        {
          base.k.A(record.A());
        }

        empty = tQ.nd(record.G());

        if (!empty)
        {
          base.k.j(record.G());
        }

        empty = tQ.nd(record.M());

        if (!empty)
        {
          base.k.s(record.M());
        }

        // record.r() replaces the value set through d, the DOCNUM field.
        empty = tQ.nd(record.r());

        if (!empty)
        {
          base.k.d(record.r());
        }

        empty = tQ.nd(record.q());

        if (!empty)
        {
          base.k.k(record.q());
        }

        empty = tQ.nd(record.N());

        if (!empty)
        {
          base.k.P(record.N());
        }

        empty = tQ.nd(record.l());

        if (!empty)
        {
          base.k.i(record.l());
        }

        empty = tQ.nd(record.IP());

        if (!empty)
        {
          base.k.z(record.IP());
        }

        empty = tQ.nd(record.IX());

        if (!empty)
        {
          base.k.Hc(record.IX());
        }

        empty = tQ.nd(record.IF());

        if (!empty)
        {
          base.k.HW(record.IF());
        }

        empty = tQ.nd(record.IA());

        if (!empty)
        {
          base.k.HA(record.IA());
        }

        empty = tQ.nd(record.IG());

        if (!empty)
        {
          base.k.Hj(record.IG());
        }

        empty = tQ.nd(record.IM());

        if (!empty)
        {
          base.k.Hs(record.IM());
        }

        empty = tQ.nd(record.Ir());

        if (!empty)
        {
          base.k.Hd(record.Ir());
        }

        empty = tQ.nd(record.Iq());

        if (!empty)
        {
          base.k.Hk(record.Iq());
        }

        empty = tQ.nd(record.IN());

        if (!empty)
        {
          base.k.HP(record.IN());
        }

        empty = tQ.nd(record.Il());

        if (!empty)
        {
          base.k.Hi(record.Il());
        }

        empty = tQ.nd(record.JC());

        if (!empty)
        {
          base.k.Hz(record.JC());
        }

        empty = tQ.nd(record.JI());

        if (!empty)
        {
          base.k.oc(record.JI());
        }

        empty = tQ.nd(record.JJ());

        if (!empty)
        {
          base.k.oW(record.JJ());
        }

        empty = tQ.nd(record.JE());

        if (!empty)
        {
          base.k.oA(record.JE());
        }

        empty = tQ.nd(record.JP());

        if (!empty)
        {
          base.k.oj(record.JP());
        }

        empty = tQ.nd(record.JX());

        if (!empty)
        {
          base.k.os(record.JX());
        }

        empty = tQ.nd(record.JS());

        if (!empty)
        {
          base.k.od(record.JS());
        }

        empty = tQ.nd(record.JD());

        if (!empty)
        {
          base.k.ok(record.JD());
        }

        empty = tQ.nd(record.JF());

        if (!empty)
        {
          base.k.oP(record.JF());
        }

        empty = tQ.nd(record.Jt());

        if (!empty)
        {
          base.k.oi(record.Jt());
        }

        empty = tQ.nd(record.JH());

        if (!empty)
        {
          base.k.oz(record.JH());
        }

        empty = tQ.nd(record.JA());

        if (!empty)
        {
          base.k.cn(record.JA());
        }

        empty = tQ.nd(record.JG());

        if (!empty)
        {
          base.k.cH(record.JG());
        }

        empty = tQ.nd(record.Ju());

        if (!empty)
        {
          base.k.co(record.Ju());
        }

        empty = tQ.nd(record.Jw());

        if (!empty)
        {
          base.k.cc(record.Jw());
        }

        empty = tQ.nd(record.JM());

        if (!empty)
        {
          base.k.cR(record.JM());
        }

        empty = tQ.nd(record.Jr());

        if (!empty)
        {
          base.k.cg(record.Jr());
        }
      }

      /// <summary>
      /// Resolves a path to a node by walking the tree one token at a time.
      /// </summary>
      private iLi FindNode(string xpath)
      {
        bool absolute = false;
        iAt path = new iAt();
        path.b(xpath);

        // A leading '/' makes the path absolute. It is rewritten as 'root' plus the path, e.g. '/'
        // becomes 'root/' and '/A/B' becomes 'root/A/B', and the walk starts at dvn instead of
        // currentNode.
        bool check = !path.c("/");

        if (!check)
        {
          absolute = true;
          iAt rooted = new iAt();
          rooted.b("root");
          rooted.b(path.e());
          path.s(rooted);
        }

        iLi node = null;

        check = !absolute;

        if (!check)
        {
          node = this.dvn;
        }
        else
        {
          node = this.currentNode;
        }

        iAA tokens = new iAA();
        tokens.k(path.e(), path.c(), "/");
        // Each step hands the token stream to node.k, which moves on; the walk stops when tokens
        // run out or a step yields null, and that last node is returned.
        while (tokens.j() && node != null)
        {
          node = node.k(tokens, absolute);
        }

        iLi result = node;

        return result;
      }

      /// <summary>
      /// Copies up to the first 4096 bytes of the active source into lineBuffer for DetectFormat.
      /// </summary>
      private void ReadHeader()
      {
        bool check = this.inputStream == null;

        if (!check)
        {
          try
          {
            // d(4097) before the read and c() after it bracket this peek; the later import reads
            // the same inputStream from wherever c() leaves it.
            this.inputStream.d(4097);
            byte[] buffer = new byte[4096];
            int count = this.inputStream.Read(buffer, 0, buffer.Length);
            this.lineBuffer.b(buffer, count);
            this.inputStream.c();
          }
          catch (IOException error)
          {
            throw new iLt((Exception)error, 844, iLt.d(error));
          }
        }
        else
        {
          check = this.inputFile.P() <= 0;

          if (!check)
          {
            iim file = null;

            try
            {
              // The file is opened separately here and closed in finally, with close errors
              // swallowed; the import opens it again.
              file = new iVc(this.inputFile.M());
              byte[] buffer = new byte[4096];
              int count = file.P(buffer, 0, buffer.Length);
              this.lineBuffer.b(buffer, count);
            }
            catch (IOException error)
            {
              throw new iLt((Exception)error, 844, iLt.d(error));
            }
            finally
            {
              check = file == null;

              if (!check)
              {
                try
                {
                  file.ox();
                }
                catch (Exception)
                {
                }
              }
            }
          }
          else
          {
            // For in-memory input the byte view V() is used, capped at 4096 bytes; e.g. 10000
            // bytes give 4096 and 300 give 300.
            this.lineBuffer.b(this.inputData.V(), this.inputData.c() > 4096 ? 4096 : this.inputData.c());
          }
        }
      }

      /// <summary>
      /// Decides between flat (0) and XML (1) from the first significant header byte.
      /// </summary>
      private void DetectFormat(iAt header)
      {
        int position = 0;
        byte[] bytes = header.V();

        // A byte order mark is skipped first: UTF-8 (3 bytes), UTF-32 big and little endian (4),
        // then UTF-16 big and little endian (2). The FF FE 00 00 test comes before FF FE, so a
        // UTF-32 little-endian mark is not taken for UTF-16.
        bool check = header.c() < 3 || bytes[0] != 239 || !(bytes[1] == 187) || !(bytes[2] == 191);

        if (!check)
        {
          position = 3;
        }
        else
        {
          check = header.c() < 4 || bytes[0] != 0 || !(bytes[1] == 0) || !(bytes[2] == 254) || !(bytes[3] == 255);

          if (!check)
          {
            position = 4;
          }
          else
          {
            check = header.c() < 4 || bytes[0] != 255 || !(bytes[1] == 254) || !(bytes[2] == 0) || !(bytes[3] == 0);

            if (!check)
            {
              position = 4;
            }
            else
            {
              check = header.c() < 2 || bytes[0] != 254 || !(bytes[1] == 255);

              if (!check)
              {
                position = 2;
              }
              else
              {
                check = header.c() < 2 || bytes[0] != 255 || !(bytes[1] == 254);

                if (!check)
                {
                  position = 2;
                }
              }
            }
          }
        }

        // NUL, space, tab, CR and LF are then skipped. Skipping NUL lets wide encodings through;
        // e.g. with FE FF 00 3C the mark is skipped, 00 at index 2 is skipped, and 3C at index 3
        // gives dwf 1.
        while (position < header.c())
        {
          check = (bytes[position] != 0 && bytes[position] != 32 && bytes[position] != 9 && bytes[position] != 13 && !(bytes[position] == 10));

          if (!check)
          {
            position++;
          }
          else
          {
            // Only the first significant byte decides: '<' (60) means XML and anything else means
            // flat. A header of only blank bytes leaves dwf unchanged.
            check = (bytes[position] == 60);

            if (!check)
            {
              this.dwf = 0;
            }
            else
            {
              this.dwf = 1;
            }

            break;
          }
        }
      }
    }
}
