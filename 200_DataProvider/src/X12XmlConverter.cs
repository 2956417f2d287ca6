/*
 * Converts EDI loops to an XML form and reads that XML back into loops. For output, WriteNode
 * renders one loop as XML into a StringBuilder: an interchange, group or transaction header, a
 * trailer, or an ordinary segment. It writes each field through WriteField or WriteComposite,
 * adding descriptions, comments and code/value pairs according to outputLevel and the codeValue
 * flag. For input, Parse hands the text to a MarkupParser created with this object as its handler.
 * HandleStart and HandleEnd then run a small state machine that turns Meta and Segment elements
 * into EdiLoop results. The interchange header picks the concrete syntax through SelectFormat, and
 * most SyntaxBase overrides forward to that syntax when one is selected.
 */
namespace DataProvider
{
  using System;
  using System.Text;

  sealed class X12XmlConverter : SyntaxBase, IRssWriter
  { private SyntaxBase syntax;
    /// <summary>
    /// Body segments read in the current transaction; BeginInterchange, BeginGroup and
    /// BeginTransaction set it to zero, and the transaction trailer receives it plus two.
    /// </summary>
    private int segmentCount;
    /// <summary>
    /// Transactions read since the current group or interchange header. The interchange trailer
    /// falls back to this when no group was read.
    /// </summary>
    private int transactionCount;
    /// <summary>
    /// Groups read since the interchange header; it is handed to the interchange trailer when it is
    /// not zero.
    /// </summary>
    private int groupCount;
    /// <summary>
    /// Header loops of the envelopes that are open now. HandleEnd sets interchange and group back
    /// to null when their elements close, and the case 1 transaction branch clears transaction.
    /// </summary>
    private EdiLoop interchange;
    private EdiLoop group;
    private EdiLoop transaction;
    /// <summary>
    /// Trailer segment read from a Segment element. It is held here until the closing element of
    /// its envelope takes it through TakeTrailer.
    /// </summary>
    private EdiLoop pendingTrailer;
    /// <summary>
    /// Set only when an Interchange element carried a Delimiters attribute long enough to parse.
    /// </summary>
    private bool externalDelimiters;
    private bool indent;
    private bool omitEmpty;
    /// <summary>
    /// 0 writes schema descriptions as desc attributes, 1 writes them and decoded values as XML
    /// comments, and any other value writes neither.
    /// </summary>
    private int outputLevel;
    private bool trimValues;
    private bool validateSchema;
    /// <summary>
    /// Loop produced by the latest parse callback; ParseText returns it when no error was recorded.
    /// </summary>
    private EdiLoop result;
    /// <summary>
    /// Message set by HandleStart for an unknown type attribute; ParseText reports it and returns
    /// null.
    /// </summary>
    private string error;
    private bool emitDelimiters;
    /// <summary>
    /// Name of the TX- wrapper element opened after a transaction header. WriteNode closes it
    /// before writing the transaction trailer.
    /// </summary>
    private string openLoopTag = "";
    /// <summary>
    /// XML fragments that supply header segments when the input does not carry them in Meta
    /// elements. HandleStart parses them with ParseFragment when the matching element opens.
    /// </summary>
    private string interchangeHeader = "";
    private string groupHeader = "";
    private string transactionHeader = "";
    /// <summary>
    /// Created on the first Parse and reused after that; Reset and ResetState drop it so the next
    /// Parse builds a fresh one.
    /// </summary>
    private MarkupParser parser = null;
    /// <summary>
    /// 0 means outside any transaction, 1 inside a transaction between segments, 2 inside a segment
    /// element.
    /// </summary>
    private int state = 0;
    /// <summary>
    /// Elements nested inside the current segment; only state 2 counts it.
    /// </summary>
    private int depth = 0;

    public X12XmlConverter() 
    { this.InitSegmentCodes();
      // Reset ends by setting indent to false, so the assignment below brings it back to true for
      // this constructor.
      this.Reset(false);
      this.segmentCount = 0;
      this.transactionCount = 0;
      this.groupCount = 0;
      this.externalDelimiters = false;
      this.indent = true;
      this.omitEmpty = true;
      this.outputLevel = 0;
      this.trimValues = false;
      this.validateSchema = false;
      this.emitDelimiters = true;
    }
    
    public X12XmlConverter(bool value) 
    { this.InitSegmentCodes();
      // The same value drives Reset and the indent field. SelectFormat later passes indent to the
      // EdiInterchangeNode it creates.
      this.Reset(value);
      this.segmentCount = 0;
      this.transactionCount = 0;
      this.groupCount = 0;
      this.externalDelimiters = false;
      this.indent = value;
      this.omitEmpty = true;
      this.outputLevel = 0;
      this.trimValues = false;
      this.validateSchema = false;
      this.emitDelimiters = true;
    }

    /// <summary>
    /// ResetState clears the options and counters. Reset also drops the selected syntax and the
    /// open envelope loops, so the next interchange header picks a new syntax.
    /// </summary>
    public void Reset(bool value)
    { base.Reinitialize();
      this.ResetState();
      this.syntax = null;
      this.interchange = null;
      this.group = null;
      this.transaction = null;
      this.pendingTrailer = null;
      // Runs after ResetState, which set indent to true, so the argument wins.
      this.indent = value;
      this.omitEmpty = true;
      this.outputLevel = 0;
      this.trimValues = false;
      this.validateSchema = false;
      this.result = null;
      this.error = null;
      this.parser = null;
      this.state = 0;
      this.depth = 0; 
    }

    public void SetIndent(bool value)
    { this.indent = value; }

    public void SetOmitEmpty(bool value)
    { this.omitEmpty = value; }

    /// <summary>
    /// Acts only when the setting changes. It then also updates the syntax already selected; a
    /// syntax created later gets the setting in SelectFormat.
    /// </summary>
    public override void SetLenient(bool value)
    { bool unchanged = (value == IsLenient()); 
      if (!unchanged)
      { base.SetLenient(value); 
        unchanged = (this.syntax == null);
        if (!unchanged) 
        { this.syntax.SetLenient(value); }
      }
    }

    public void SetOutputLevel(int value) { this.outputLevel = value; }

    public void SetTrimValues(bool value) { this.trimValues = value; }

    public void SetValidateSchema(bool value) { this.validateSchema = value; }

    /* Sets the interchange header text. */
    public void IsFifthSegmentCode(string value) { this.interchangeHeader = value; }

    /* Sets the group header text. */
    public void SetGroupSchema(string value) { this.groupHeader = value; }

    /* Sets the transaction set header text. */
    public void IsThirdSegmentCode(string value) { this.transactionHeader = value; }

    /// <summary>
    /// True only after an Interchange element carried a Delimiters attribute of at least five
    /// characters.
    /// </summary>
    public bool IsDelimitersSet() { bool value = this.externalDelimiters; return value; }

    /// <summary>
    /// Acts only when the selected syntax reports version 1, which the cast below treats as
    /// EdifactSyntax. Otherwise the call is ignored.
    /// </summary>
    public void SetFormatValue(string value) 
    { bool skip = (this.syntax == null || this.syntax.GetSyntaxVersion() != 1);
      if (!skip)
      { EdifactSyntax edifact = (EdifactSyntax)this.syntax; edifact.SetSyntaxVersion(value); }
    }

    /// <summary>
    /// Gives the EDIFACT syntax version code when that syntax is selected, and "1" in every other
    /// case, including when no syntax is selected.
    /// </summary>
    public string GetDelimiters() 
    { string value;
      bool skip = (this.syntax == null || this.syntax.GetSyntaxVersion() != 1);
      if (!skip)
      { EdifactSyntax edifact = (EdifactSyntax)this.syntax; value = edifact.GetSyntaxVersionCode(); }
      else
      { value = "1"; }
      return value;
    }

    public void SetFormatHeader(string value) 
    { bool skip = (this.syntax == null || this.syntax.GetSyntaxVersion() != 1);
      if (!skip)
      { EdifactSyntax edifact = (EdifactSyntax)this.syntax; edifact.SetInterchangeTag(value); }
    }

    public void SetEmitDelimiters(bool value) 
    { this.emitDelimiters = value; }

    /// <summary>
    /// Always 2 for the converter itself; WriteDelimiters and HandleEnd test the version of the
    /// selected syntax, not this one.
    /// </summary>
    public override int GetSyntaxVersion()
    { int version = 2;
      return version; }

    /* Clears all delimiters. */
    public override void InitDelimiters(DelimiterSet delimiters)
    { delimiters.SetElementSeparator('\0');
      delimiters.SetSegmentTerminator('\0');
      delimiters.SetComponentSeparator('\0');
      delimiters.SetRepetitionSeparator('\0');
      delimiters.SetReleaseCharacter('\0');
    }

    /// <summary>
    /// This and the readers below forward to the selected syntax. Before one is selected they
    /// return an empty string, null, or the base result.
    /// </summary>
    public override string ReadControlNumber(EdiLoop loop)
    { string value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = this.syntax.ReadControlNumber(loop); }
      else
      { value = ""; }
      return value;
    }
    
    public override string ReadTrailerCount(EdiLoop loop)
    { string value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = this.syntax.ReadTrailerCount(loop); }
      else
      { value = ""; }
      return value;
    }

    public override string ReadReleaseCode(EdiLoop loop)
    { string value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = this.syntax.ReadReleaseCode(loop); }
      else
      { value = ""; }
      return value;
    }

    public override string ReadSegmentCode(EdiLoop loop)
    { string value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = this.syntax.ReadSegmentCode(loop); }
      else
      { value = ""; }
      return value;
    }

    public override string GetVersionCode()
    { string value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = 
        this.syntax.GetVersionCode(); }
      else
      { value = base.GetVersionCode(); }
      return value;
    }

    /// <summary>
    /// The code goes to the selected syntax and is always stored in the base as well, so
    /// GetVersionCode still has a value if the syntax is dropped.
    /// </summary>
    protected internal override void SetVersionCode(string code)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.SetVersionCode(code); }
      base.SetVersionCode(code);
    }

    public override EdiNodeValue GetSegmentDescriptor(string code)
    { EdiNodeValue value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = this.syntax.GetSegmentDescriptor(code); }
      else
      { value = null; }
      return value;
    }

    public override string ReadInterchangeField(EdiLoop loop)
    { string value;
      bool missing = (this.syntax == null);
      if (!missing)
      { value = this.syntax.ReadInterchangeField(loop); }
      else
      { value = base.ReadInterchangeField(loop); }
      return value;
    }

    public override bool WritesDetailField()
    { bool value = (this.syntax != null) ? this.syntax.WritesDetailField() : base.WritesDetailField(); return value; }
    
    /// <summary>
    /// Returns the selected syntax itself, which is null until SelectFormat has chosen one.
    /// </summary>
    public override SyntaxBase CreateNestedSchema()
    { SyntaxBase value = this.syntax; return value; }

    public override void ValidateSegment(EdiLoop loop)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.ValidateSegment(loop); }
    }

    /// <summary>
    /// The counter is not used. Parse errors give null here, because ParseText gets no array to
    /// report them in.
    /// </summary>
    public override EdiLoop ParseSegment(Counter counter, string text) 
    { EdiLoop loop = this.ParseText(text, null);
      return loop;
    }

    public override string BuildHeaderString()
    { string value = "";
      return value;
    }

    /// <summary>
    /// The syntax writes the header first, and then the loop is renamed with this converter's first
    /// segment code. That name is what WriteNode matches on.
    /// </summary>
    public override void WriteStartSegment(EdiLoop loop)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.WriteStartSegment(loop); }
      loop.SetName(this.FirstSegmentCode());
    }

    public override void WriteEndSegment(EdiLoop loop)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.WriteEndSegment(loop); }
      loop.SetName(this.SecondSegmentCode());
    }

    public override void WriteSegmentHeader(EdiReader reader, string code, EdiLoop loop)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.WriteSegmentHeader(reader, code, loop); }
      loop.SetName(this.ThirdSegmentCode());
    }

    /// <summary>
    /// Does nothing here, so control numbers are not checked during conversion.
    /// </summary>
    public override void ValidateControlNumber(EdiLoop loop)
    { }

    /// <summary>
    /// Names the interchange trailer with the sixth code; HandleEnd looks for the same name when an
    /// Interchange element closes.
    /// </summary>
    public override void WriteEndingSegment(EdiLoop header, EdiLoop trailer, int count)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.WriteEndingSegment(header, trailer, count); }
      trailer.SetName(this.SixthSegmentCode());
    }

    /// <summary>
    /// Names the group trailer with base.GetPath(), the name HandleEnd passes to TakeTrailer when a
    /// FunctionalGroup element closes.
    /// </summary>
    public override void WriteClosingSegment(EdiLoop header, EdiLoop trailer, int count)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.WriteClosingSegment(header, trailer, count); }
      trailer.SetName(base.GetPath());
    }

    /// <summary>
    /// Names the transaction trailer with the fourth code, which case 1 of HandleEnd uses when a
    /// TransactionSet element closes.
    /// </summary>
    public override void WriteSegmentBody(EdiReader reader, EdiLoop header, EdiLoop trailer, int count)
    { bool missing = (this.syntax == null);
      if (!missing)
      { this.syntax.WriteSegmentBody(reader, header, trailer, count); }
      trailer.SetName(this.FourthSegmentCode());
    }

    /// <summary>
    /// Clears options, header fragments, counters and parse state, but keeps the selected syntax
    /// and the open envelope loops; Reset clears those too.
    /// </summary>
    public override void ResetState()
    { base.ResetState();
      this.openLoopTag = "";
      this.interchangeHeader = "";
      this.transactionHeader = "";
      this.groupHeader = "";
      this.segmentCount = 0;
      this.transactionCount = 0;
      this.groupCount = 0;
      this.externalDelimiters = false;
      this.indent = true;
      this.omitEmpty = true;
      this.outputLevel = 0;
      this.trimValues = false;
      this.validateSchema = false;
      this.result = null;
      this.error = null;
      this.parser = null;
      this.state = 0;
      this.depth = 0; 
    }
    
    /* Chooses the syntax handler for the given format. */
    public void SelectFormat(int format)
    { bool other = (0 != format); 
      // 0 selects EdiInterchangeNode, 7 DxsSyntax, 1 EdifactSyntax, 3 EdiLoopNode, 4 EdiGroupNode,
      // 5 Hl7MessageParser, and any other value leaves no syntax. BeginInterchange passes 0, 7, 1,
      // 3 or 5 for ISA, DXS, UNB, STX and FHS headers, and -1 for anything else.
      if (!other)
      { this.syntax = new EdiInterchangeNode(this.indent);
        // Only the EdiInterchangeNode and EdifactSyntax branches copy the lenient setting. The
        // first also receives the converter's indent and omitEmpty values.
        this.syntax.SetLenient(this.IsLenient());
        EdiInterchangeNode node = (EdiInterchangeNode)this.syntax;
        node.p(false);
        node.F(this.omitEmpty);
      }
      else
      { other = (7 != format); 
        if (!other)
        { this.syntax = new DxsSyntax(); }
        else
        { other = (1 != format);
          if (!other)
          { this.syntax = new EdifactSyntax();
            this.syntax.SetLenient(this.IsLenient());
          }
          else
          { other = (3 != format);
            if (!other)
            { this.syntax = new EdiLoopNode(); }
            else
            { other = (4 != format);
              if (!other)
              { this.syntax = new EdiGroupNode(); }
              else
              { other = (5 != format);
                if (!other)
                { this.syntax = new Hl7MessageParser(); }
                else
                { this.syntax = null; }
              }
            }
          }
        }
      }
    }

    /* Reads XML text back into a loop. */
    public EdiLoop ParseText(string text, string[] errors) 
    { this.result = null;
      this.error = null;
      this.Parse(text); 
      EdiLoop loop;
      bool ok = (this.error == null);
      if (!ok)
      { ok = errors == null || (0 >= errors.Length);
        if (!ok)
        { errors[0] = this.error; }
        loop = null;
      }
      else
      { loop = this.result; }
      return loop;
    }

    /* Writes a loop and its segments as XML. */
    public void WriteNode(EdiLoop loop, string newline, bool includeEmpty, bool codeValue, StringBuilder builder) 
    { bool meta = false;
      string name = loop.GetName();
      string tag = name;

      // Trailer names are written as '<' + name + '>' with no body. When the name starts with '/',
      // as the last three codes set by InitSegmentCodes do, this gives a closing tag such as
      // </Interchange>.
      if (this.IsSixthSegmentCode(name) || base.IsFifthSegmentCode(name))
      { builder.Append('<').Append(name).Append('>');
        return;
      }
      // The transaction trailer first closes the TX- wrapper opened with the header, then clears
      // openLoopTag so no later trailer closes it twice.
      if (this.IsFourthSegmentCode(name))
      { if (this.openLoopTag.Length > 0)
        { builder.Append("</");
          builder.Append(this.openLoopTag);
          builder.Append('>').Append(newline);
        }
        this.openLoopTag = "";
        builder.Append('<').Append(name).Append('>');
        return;
      }

      // The interchange tag carries the Delimiters attribute, a default namespace when
      // GetIsDirectory is not empty, and the xsi namespace. A selected syntax without control
      // numbers stops right after this tag, so no Meta element, fields or closing tag are written.
      if (this.IsFirstSegmentCode(name))
      { builder.Append('<');
        builder.Append(name);
        this.WriteDelimiters(builder);
        if (!EdiHelpers.IsEmpty(this.GetIsDirectory()))
        { builder.Append(" xmlns=\"").Append(this.GetIsDirectory()).Append('"'); }
        builder.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
        if (this.syntax != null && !this.syntax.HasControlNumber())
        { return; }
        builder.Append(newline);
        builder.Append('<');
        builder.Append("Meta");
        builder.Append('>');
        builder.Append(newline);
        meta = true;
      }
      else if (this.IsSecondSegmentCode(name))
      { builder.Append('<');
        builder.Append(name);
        builder.Append('>');
        builder.Append(newline);
        builder.Append('<');
        builder.Append("Meta");
        builder.Append('>');
        builder.Append(newline);
        meta = true;
      }
      else if (base.IsThirdSegmentCode(name))
      { builder.Append('<');
        builder.Append(name);
        builder.Append('>');
        builder.Append(newline);

        this.openLoopTag = this.GetTransactionType(loop.GetDefinition());
        if (this.openLoopTag.Length > 0)
        { builder.Append('<');
          builder.Append(this.openLoopTag);
          builder.Append(' ');
          builder.Append("type");
          builder.Append("=\"");
          builder.Append("TransactionSet");
          builder.Append("\">");
          builder.Append(newline);
        }

        builder.Append('<');
        builder.Append("Meta");
        builder.Append('>');
        builder.Append(newline);
        meta = true;
      }
      else
      { EdiNodeValue definition = loop.GetDefinition();
        if (!(definition == null || this.outputLevel != 1))
        { this.WriteComment(((SchemaNode2)definition).GetPath(), newline, builder); }
        // A name that is not a valid XML name is sanitized. When that changes it and the loop has
        // no raw text, the original name is stored as raw text. It is then written as SegmentName,
        // which ToLoop reads back as the loop name.
        tag = EdiHelpers.SanitizeIdentifier(name, 'S');
        if (EdiHelpers.IsEmpty(loop.GetRawText()) && !tag.Equals(name))
        { loop.SetRawText(name); }
        builder.Append('<');
        builder.Append(tag);
        builder.Append(' ');
        builder.Append("type");
        builder.Append("=\"");
        builder.Append("Segment");
        builder.Append('"');
        if (!EdiHelpers.IsEmpty(loop.GetRawText()))
        { builder.Append(' ');
          builder.Append("SegmentName");
          builder.Append("=\"");
          builder.Append(loop.GetRawText());
          builder.Append('"');
        }
        if (!(definition == null || this.outputLevel != 0))
        { this.WriteDescription(((SchemaNode2)definition).GetPath(), builder); }
        builder.Append('>');
        builder.Append(newline);
      }

      // One-slot array shared by every field of this loop, so WriteField and WriteComposite see
      // the name written before them. They add repeat="false" when a new field has the same name
      // as the one just before it, which keeps ToLoop from merging the two into repetitions.
      string[] lastName = new string[1];
      // Without includeEmpty the loop stops at GetLastNonEmptyIndex, so trailing empty fields are
      // left out.
      int count = (includeEmpty) ? loop.GetSegmentCount() : loop.GetLastNonEmptyIndex();
      for (int index = 0; index < count; index++)
      { RepeatingFieldState field = loop.GetSegment(index);
        // No repetitions means one write with index -1, which keeps the field's current value
        // instead of selecting a repetition.
        int repeats = (includeEmpty) ? field.GetExtraRepetitions() : field.GetTrimmedCount();

        if (field.HasComplexContent())
        { if (repeats > 0)
          { for (int j = 0; j < repeats; j++)
            { this.WriteComposite(builder, field, j, newline, lastName, includeEmpty, codeValue);
            }
          }
          else
          { this.WriteComposite(builder, field, -1, newline, lastName, includeEmpty, codeValue); }
        }
        else
        { if (repeats > 0)
          { for (int j = 0; j < repeats; j++)
            { this.WriteField(builder, field, j, newline, lastName, codeValue);
            }
          }
          else
          { this.WriteField(builder, field, -1, newline, lastName, codeValue); }
        }
      }

      // Envelope headers close only their Meta element; the envelope element stays open until its
      // trailer is written.
      if (meta)
      { builder.Append("</");
        builder.Append("Meta");
        builder.Append('>');
      }
      else
      { builder.Append("</");
        builder.Append(tag);
        builder.Append('>');
      }
    }

    /************** PRIVATE ***************************/

    // takes the pending trailer segment if it matches, else creates one
    private EdiLoop TakeTrailer(string name)
    { EdiLoop loop = this.pendingTrailer;
      this.pendingTrailer = null;

      bool matches = (loop != null && EdiHelpers.AreEqual(loop.GetName(), name));
      if (!matches)
      { loop = new EdiLoop(); 
        loop.SetName(name);
      }
      return loop;
    }

    private void InitSegmentCodes()
    { string[] codes = new string[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
      base.segmentCodes = codes;
    }

    private void WriteComment(string text, string newline, StringBuilder builder)
    { bool empty = (text == null || text.Length <= 0);
      if (!empty)
      { builder.Append("<!--");
        EscapeXml(text, builder);
        builder.Append("-->");
        builder.Append(newline);
      }
    }

    // writes a value either as plain text or as a code/value pair
    private void WriteCodeValue(string code, string value, bool codeValue, StringBuilder builder)
    { if (this.outputLevel == 1)
      { WriteComment(value, "", builder); }

      // The code is appended as it is, because every caller passes text that EscapeXml has already
      // escaped. Only the decoded value is escaped here. An empty code or value gives a
      // self-closing Code or Value element.
      if (codeValue)
      { if (code == null || code.Length == 0)
        { builder.Append('<');
          builder.Append("Code");
          builder.Append("/>");
        }
        else
        { builder.Append('<');
          builder.Append("Code");
          builder.Append('>');
          builder.Append(code);
          builder.Append("</");
          builder.Append("Code");
          builder.Append('>');
        }
        if (value == null || value.Length == 0)
        { builder.Append('<');
          builder.Append("Value");
          builder.Append("/>");
        }
        else
        { builder.Append('<');
          builder.Append("Value");
          builder.Append('>');
          EscapeXml(value, builder);
          builder.Append("</");
          builder.Append("Value");
          builder.Append('>');
        }
      }
      else
      { builder.Append(code); }
    }

    // writes the dictionary description as an attribute
    private void WriteDescription(string text, StringBuilder builder)
    { bool empty = (text == null || text.Length <= 0);
      if (!empty)
      { builder.Append(' ');
        builder.Append("desc");
        builder.Append("=\"");
        EscapeXml(text, builder);
        builder.Append('"');
      }
    }

    /// <summary>
    /// Builds a loop from a DOM element. The SegmentName attribute, when present, replaces the
    /// element name, which undoes the sanitizing done in WriteNode.
    /// </summary>
    private EdiLoop ToLoop(ElementDefinition node)
    { EdiLoop loop = new EdiLoop();
      loop.SetName(this.StripPrefix(node.bDG()));
      string segmentName = node.j("SegmentName");
      if (!EdiHelpers.IsEmpty(segmentName))
      { loop.SetName(segmentName); }

      RepeatingFieldState previous = null;
      string previousName = "";
      bool previousComposite = false;
      bool added = true;
      for (ElementDefinition child = node.bDN(); child != null; child = child.bDO())
      { RepeatingFieldState field = null;
        string name = this.StripPrefix(child.bDG());
        // A child is composite when its type attribute says Composite, or when it has items that
        // are not exactly a Code/Value pair. So <X><Code>A</Code><Value>B</Value></X> still counts
        // as a simple field, whose value comes from its first item, the Code.
        bool composite = EdiHelpers.EqualsIgnoreCaseInvariant(child.j("type"), "Composite") || child.bDc() > 0 
            && (child.bDc() != 2 || !"Code".Equals(child.xj(0).bDG()) 
            || !"Value".Equals(child.xj(1).bDG()));

        bool noRepeat = EdiHelpers.EqualsIgnoreCaseInvariant(child.j("repeat"), "false");
        added = true;
        // A child with the same name and kind as the previous one becomes a new repetition of that
        // field, unless it is marked repeat="false". The added flag stops the field from being
        // added to the loop a second time.
        if (!(noRepeat || previous == null || !previousName.Equals(name) || 
            previousComposite != composite))
        { field = previous;
          field.AddRepetition();
          added = false;
        }
        else
        { field = new RepeatingFieldState();
          field.SetName(name);
          previous = field;
          previousName = name;
          previousComposite = composite;
        }

        // Each item of a composite child becomes an EdiElement2. When the item is composite too,
        // its parts become child elements of it.
        if (composite)
        { for (int j = 0; j < child.bDc(); j++) 
          { ElementDefinition item = child.xj(j);
            EdiElement2 element = new EdiElement2();
            element.SetValue(this.StripPrefix(item.bDG()));
            
            bool itemComposite = EdiHelpers.EqualsIgnoreCaseInvariant(item.j("type"), "Composite") 
                || item.bDc() > 0 && (item.bDc() != 2 
                || !"Code".Equals(item.xj(0).bDG()) 
                || !"Value".Equals(item.xj(1).bDG()));
            if (itemComposite)
            { for (int k = 0; k < item.bDc(); k++)
              { ElementDefinition part = item.xj(k);
                EdiElement2 component = new EdiElement2();
                component.SetValue(this.StripPrefix(part.bDG()));
                component.SetName(part.bDZ());
                element.AddChild(component);
              }
            }
            else
            { if (item.bDc() <= 0)
              { element.SetName(item.bDZ());
              }
              else
              { element.SetName(item.xj(0).bDZ()); }
            }
            field.AddItem(element);
          }
        }
        else
        { if (child.bDc() <= 0)
          { field.SetCurrentValue(child.bDZ());
          }
          else
          { field.SetCurrentValue(child.xj(0).bDZ()); }
        }
        
        if (added)
        { loop.AddSegment(field); }
      }
      
      return loop;
    }

    // writes a composite field with its elements and components
    private void WriteComposite(StringBuilder builder, RepeatingFieldState field, int index, string newline, string[] lastName, bool includeEmpty, bool codeValue)
    { SchemaNode3 particle = field.GetParticle();
      field.SetNilled(this.trimValues);
      string name = EdiHelpers.ToIdentifier(field.ResolveValue());

      if (!(particle == null || this.outputLevel != 1))
      { WriteComment(particle.GetDescription(), newline, builder); }
      builder.Append('<');
      builder.Append(name);
      builder.Append(' ');
      builder.Append("type");
      builder.Append("=\"");
      builder.Append("Composite");
      builder.Append('"');
      // repeat="false" goes only on the first or only occurrence of a field that follows another
      // field of the same name. Later repetitions carry no attribute, so ToLoop joins them again.
      if (!EdiHelpers.AreEqual(lastName[0], name))
      { lastName[0] = name; }
      else
      { if (index == -1 || index == 0)
        { builder.Append(' ');
          builder.Append("repeat");
          builder.Append("=\"");
          builder.Append("false");
          builder.Append('"');
        }
      }
      if (!(particle == null || this.outputLevel != 0))
      { this.WriteDescription(particle.GetDescription(), builder); }
      builder.Append('>');
      builder.Append(newline);

      if (index != -1)
      { field.SetCurrentIndex(index); }

      // With includeEmpty every item is written; otherwise only the count from CountFilled is.
      int count = (includeEmpty) ? field.GetGroupCount() : field.CountFilled();
      for (int j = 0; j < count; j++)
      { EdiElement2 element = field.GetItemAt(j);
        element.SetUseDefault(this.trimValues);

        string elementName = EdiHelpers.ToIdentifier(element.IsEnabled());
        // Unnamed items get a position name. For example, the second item of composite C001
        // becomes C001.2, and its first component becomes C001.2.1.
        if (elementName.Length <= 0)
        { elementName = name + "." + (j + 1); }
        SchemaNode3 definition = element.GetIsDirectory();
        bool composite = definition != null && definition.IsComposite();
        
        if (!(definition == null || this.outputLevel != 1))
        { WriteComment(definition.GetDescription(), newline, builder); }
        builder.Append('<');
        builder.Append(elementName);
        if (!(definition == null || this.outputLevel != 0))
        { this.WriteDescription(definition.GetDescription(), builder); }
        if (composite)
        { builder.Append(' ');
          builder.Append("type");
          builder.Append("=\"");
          builder.Append("Composite");
          builder.Append('"');
        }
        builder.Append('>');

        StringBuilder value = new StringBuilder();

        if (!composite)
        { EscapeXml(element.GetPath(), value);
          // A code/value pair, or a comment with outputLevel 1, replaces the plain value only when
          // a definition exists and its v() is true. Setting value to null then stops the escaped
          // text from being written a second time.
          if (!(definition == null || (this.outputLevel != 1 && !codeValue)))
          { string decoded = ((SimpleNode)definition).C(element.GetPath());

            if (((SimpleNode)definition).v())
            { this.WriteCodeValue(value.ToString(), decoded, codeValue, builder);
              value = null;	// null is a flag to skip the next step below
            }
          }
        }
        else
        { int componentCount = (includeEmpty) ? element.GetChildCount() : element.GetTrimmedCount();
          if (componentCount > 0)
          { builder.Append(newline);
          }

          for (int k = 0; k < componentCount; k++)
          { EdiElement2 component = element.FindChild(k);
            component.SetUseDefault(this.trimValues);

            string componentName = EdiHelpers.ToIdentifier(component.IsEnabled());
            if (componentName.Length <= 0)
            { componentName = elementName + "." + (k + 1); }

            SimpleNode componentDefinition = (SimpleNode)component.GetIsDirectory();
            if (!(componentDefinition == null || this.outputLevel != 1))
            { WriteComment(componentDefinition.GetDescription(), newline, builder); }
            builder.Append('<');
            builder.Append(componentName);
            if (!(componentDefinition == null || this.outputLevel != 0))
            { this.WriteDescription(componentDefinition.GetDescription(), builder); }
            builder.Append('>');
            StringBuilder componentValue = new StringBuilder();
            EscapeXml(component.GetPath(), componentValue);
            if (!(componentDefinition == null || (this.outputLevel != 1 && !codeValue)))
            { string decoded = componentDefinition.C(component.GetPath());

              if (componentDefinition.v())
              { WriteCodeValue(componentValue.ToString(), decoded, codeValue, builder);
                componentValue = null;	// null is a flag to skip the next step below
              }
            }
            if (componentValue != null)
            { builder.Append(componentValue.ToString()); }

            builder.Append("</");
            builder.Append(componentName);
            builder.Append('>');

            builder.Append(newline);
          }
        }

        if (value != null)
        { builder.Append(value.ToString()); }
        builder.Append("</");
        builder.Append(elementName);
        builder.Append('>');
        builder.Append(newline);
      }

      builder.Append("</");
      builder.Append(name);
      builder.Append('>');
      builder.Append(newline);
    }

    // writes a simple field
    private void WriteField(StringBuilder builder, RepeatingFieldState field, int index, string newline, string[] lastName, bool codeValue)
    { if (index != -1)
      { field.SetCurrentIndex(index); }

      SimpleNode particle = (SimpleNode)field.GetParticle();
      if (!(particle == null || this.outputLevel != 1))
      { WriteComment(particle.GetDescription(), newline, builder); }
      field.SetNilled(this.trimValues);

      string name = EdiHelpers.ToIdentifier(field.ResolveValue());
      builder.Append('<');
      builder.Append(name);
      if (!name.Equals(lastName[0]))
      { lastName[0] = name; }
      else
      { if (index == -1 || index == 0)
        { builder.Append(' ');
          builder.Append("repeat");
          builder.Append("=\"");
          builder.Append("false");
          builder.Append('"');
        }
      }
      if (!(particle == null || this.outputLevel != 0))
      { this.WriteDescription(particle.GetDescription(), builder); }

      StringBuilder value = new StringBuilder();
      EscapeXml(field.GetValueText(), value);
      // An empty value gives an empty Code/Value pair when codeValue is set and particle.v() is
      // true. Otherwise it self-closes, with xsi:nil="true" when particle.GetPath() is true and
      // particle.n() is above zero.
      if (value.Length <= 0)
      { if (codeValue && particle != null && particle.v())
        { builder.Append('>');
          WriteCodeValue("", "", codeValue, builder);
          builder.Append("</");
          builder.Append(name);
          builder.Append('>');
        }
        else
        { builder.Append(particle != null && particle.GetPath() 
              && particle.n() > 0 ? " xsi:nil=\"true\"/>" : "/>"); }
      }
      else
      { builder.Append('>');
      
        // Composite particles never get a code/value pair, and neither does a field without a
        // definition. Outside outputLevel 1 the pair also needs codeValue.
        if (!(particle == null || (this.outputLevel != 1 && !codeValue) || particle.IsComposite()))
        { string decoded = particle.C(field.GetValueText());
          if (particle.v())
          { WriteCodeValue(value.ToString(), decoded, codeValue, builder);
            value = null;	// null is a flag to skip the next step below
          }
        }
        
        if (value != null)
        { builder.Append(value.ToString()); }
        builder.Append("</");
        builder.Append(name);
        builder.Append('>');
      }
      builder.Append(newline);
    }

    private void WriteDelimiters(StringBuilder builder)
    { if (!this.emitDelimiters)
      { return; }
      
      DelimiterSet delimiters = base.GetDelimiters();
      if (!(delimiters == null || delimiters.IsUnset()))
      { char release = (this.syntax != null && (this.syntax.GetSyntaxVersion() == 0 || this.syntax.GetSyntaxVersion() == 7)) ? ' ' : delimiters.GetReleaseCharacter();
        char repetition = delimiters.GetRepetitionSeparator();
        if (repetition == '\0')
        { repetition = ' '; }
    
        // The order is component, element, a fixed '.', release, repetition, then the terminator
        // if one is set. For example, ':' '+' '?' '*' and '\'' give ":+.?*'", stored as
        // ":+.?*&apos;". HandleStart prefixes "UNA" to this text when it reads it back.
        string text = string.Concat(new object[] { delimiters.GetComponentSeparator(), delimiters.GetElementSeparator(), '.', release, repetition });
        char terminator = delimiters.GetSegmentTerminator();
        if (terminator != '\0')
        { text += terminator; }
          
        builder.Append(' ');
        builder.Append("Delimiters");
        builder.Append("=\"");
        EscapeXml(text, builder);
        builder.Append('"');
      }
    }

    private string GetTransactionType(SchemaNode2 node) // transaction type from segment meta
    { while (node != null)
      { if (0 == node.GetNodeKind())
        { return BuildSourceName((EdiReader)node); }
        
        node = node.GetParent();
      }

      return "TX-NoSchema";
    }

    private string StripPrefix(string name)
    { int colon = name.IndexOf(':');
      string result;
      bool none = (colon <= 0);
      if (!none)
      { result = StringHelper.ss(name, colon + 1); }
      else
      { result = name; }
      return result;
    }

    /* Appends the string to the builder, escaping XML special characters
    and control characters as character entity references. */
    public static void EscapeXml(string text, StringBuilder builder)
    { int start = 0;
      int i = 0;
      for (int length = text.Length; i < length; i++)
      { char ch = text[i];
        string entity = null;
        if (ch == '<')
        { entity = "&lt;"; }
        else if (ch == '>')
        { entity = "&gt;"; }
        else if (ch == '&')
        { entity = "&amp;"; }
        else if (ch == '\'')
        { entity = "&apos;"; }
        else if (ch == '"')
        { entity = "&quot;"; }
        else if (ch <= 31)
        { entity = "&#x" + StringHelper.wH(ch) + ";"; }

        // Text between special characters is copied in runs. start marks the first character not
        // yet copied.
        if (entity != null)
        { if (i > start)
          { builder.Append(StringHelper.yN(text, start, i)); }
          builder.Append(entity);
          start = i + 1;
        }
      }

      // start is still 0 only when nothing was escaped, so the whole text is appended in one step.
      if (start == 0)
      { builder.Append(text); }
      else
      { if (i > start)
        { builder.Append(StringHelper.yN(text, start, i)); }
      }
    }

    public static string BuildSourceName(EdiReader reader)
    { string name = "TX-" + reader.U();
      return name; }

    private void Parse(string text)
    { bool exists = (this.parser != null);
      if (!exists)
      { this.parser = new MarkupParser(this, new object());
        this.parser.SetBuildDom(true);
        this.parser.SetTrackElements(false);
        this.parser.SetPreserveWhitespace(this.validateSchema);
        this.parser.SetCacheContent(false);
      }
      
      this.parser.WriteRawText(text);
    }

    public void HandleStart(string uri, string name, string qualifiedName, bool empty)
    { if (this.state == 2)
      { this.depth++; }
      else
      { switch (this.state)
        { case 0:
            name = this.StripPrefix(name);
            if (name.Equals("Interchange"))
            { this.externalDelimiters = false;
              string delimiterText = this.parser.qT("Delimiters");
              // At least 5 characters are needed, which with the "UNA" prefix makes the
              // 8-character string ParseUnaString receives.
              if (delimiterText.Length >= 8 - "UNA".Length)
              { DelimiterSet delimiters = base.GetDelimiters();
                EdifactSyntax.ParseUnaString("UNA" + delimiterText, delimiters);
                this.SetDelimiters(delimiters);
                this.externalDelimiters = true;
              }
              // A selected syntax without control numbers starts the interchange with no header.
              // Otherwise a configured interchange header fragment is used; when neither applies,
              // the interchange waits for its Meta element in HandleEnd.
              bool keepSyntax = this.syntax != null && !this.syntax.HasControlNumber();
              if (keepSyntax || this.interchangeHeader.Length > 0)
              { ElementDefinition header = null;
                if (!keepSyntax)
                { header = ParseFragment(this.interchangeHeader, this.validateSchema); }
                this.BeginInterchange(header, keepSyntax);
                if (header != null)
                { header.bDS(); }
              }
            }
            else if (this.groupHeader.Length > 0 && name.Equals("FunctionalGroup"))
            { ElementDefinition header = ParseFragment(this.groupHeader, this.validateSchema);
              this.BeginGroup(header);
              header.bDS();
            }
            else if (this.transactionHeader.Length > 0 
                && EdiHelpers.EqualsIgnoreCaseInvariant(this.parser.qT("type"), "TransactionSet"))
            { ElementDefinition header = ParseFragment(this.transactionHeader, this.validateSchema);
              this.BeginTransaction(header, this.parser.GetCurrentNode());
              header.bDS();
              this.state = 1;
            }
            break;
            
          case 1:
            // An untyped element whose name contains "Loop" counts as a Loop. Loops are passed
            // through, and Segment or untyped elements enter state 2. Any other type is recorded
            // as an error while parsing goes on.
            string type = this.parser.qT("type");
            if (type.Length == 0 && name.Contains("Loop"))
            { type = "Loop"; }
            if (EdiHelpers.EqualsIgnoreCaseInvariant(type, "Loop"))
            { break; }
            if (type.Length > 0 && !EdiHelpers.EqualsIgnoreCaseInvariant(type, "Segment"))
            { this.error = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment."; }
            else
            { this.state = 2;
              this.depth = 0; }
            break;

          default:
            break;
        }
      }
    }

    public void HandleEnd(string uri, string name, string qualifiedName, bool empty)
    { if (this.state == 2 && this.depth-- > 0)
      { return; }

      switch (this.state)
      { case 0:
          name = this.StripPrefix(name);
          // The end of a Meta element opens the envelope named by its parent. A parent that is no
          // envelope, or no parent at all, makes the Meta content the result on its own.
          if (EdiHelpers.EqualsIgnoreCaseInvariant(name, "Meta"))
          { ElementDefinition parent = this.parser.GetCurrentNode().bDi();
            if (parent != null)
            { name = this.StripPrefix(parent.bDG());
              if (name.Equals("Interchange"))
              { this.BeginInterchange(this.parser.GetCurrentNode(), 
                    this.syntax != null && !this.syntax.HasControlNumber());
              }
              else if (name.Equals("FunctionalGroup"))
              { this.BeginGroup(this.parser.GetCurrentNode()); 
              }
              else if (EdiHelpers.EqualsIgnoreCaseInvariant(parent.j("type"), "TransactionSet"))
              { this.BeginTransaction(this.parser.GetCurrentNode(), parent);
                this.state = 1;
              }
              else
              { this.result = this.ToLoop(this.parser.GetCurrentNode()); }
            }
            else
            { this.result = this.ToLoop(this.parser.GetCurrentNode()); }
            this.parser.MoveToParentNode(true);
          }
          else if (EdiHelpers.EqualsIgnoreCaseInvariant(this.parser.GetCurrentNode().j("type"), "Segment"))
          { EdiLoop segment = this.ToLoop(this.parser.GetCurrentNode());
            // Outside a transaction a Segment may only be a group or interchange trailer, kept
            // until its envelope closes. A TA1 under a syntax of version 0 becomes the result
            // instead; any other segment is rejected.
            if (name.Equals(this.GetPath()) || name.Equals(this.SixthSegmentCode()))
            { this.pendingTrailer = segment; }
            else if (this.syntax != null 
                && this.syntax.GetSyntaxVersion() == 0 
                && name.Equals("TA1"))
            { this.result = segment; }
            else
            { throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
            }
          }
          else if (name.Equals("TransactionSet"))
          { this.parser.MoveToParentNode(true);
          }
          else if (name.Equals("FunctionalGroup"))
          { this.result = this.TakeTrailer(this.GetPath());
            // The group trailer is completed with the number of transactions read since the group
            // header.
            this.syntax.WriteClosingSegment(this.group, this.result, this.transactionCount);
            this.parser.MoveToParentNode(true);
            this.group = null;
          }
          else if (name.Equals("Interchange"))
          { this.result = this.TakeTrailer(this.SixthSegmentCode());
            // The interchange trailer counts groups, or transactions when no group was read. For
            // example, no groups and 3 transactions give 3.
            this.syntax.WriteEndingSegment(this.interchange, this.result, 
                (this.groupCount == 0) ? this.transactionCount : this.groupCount);
            this.parser.MoveToParentNode(true);
            this.interchange = null;
          }
          break;
        
        case 1:
          if (EdiHelpers.EqualsIgnoreCaseInvariant(this.parser.GetCurrentNode().j("type"), "TransactionSet"))
          { this.result = this.TakeTrailer(this.FourthSegmentCode());
            this.syntax.WriteSegmentBody(null, this.transaction, this.result, this.segmentCount + 2);
            this.state = 0;
            this.transaction = null;
          }
          this.parser.MoveToParentNode(true);
          break;

        case 2:
          // In state 2, a segment named like any trailer is held for its envelope, and every other
          // segment becomes the result and adds one to the count.
          EdiLoop loop = this.ToLoop(this.parser.GetCurrentNode());
          if (loop.GetName().Equals(this.FourthSegmentCode()) 
              || loop.GetName().Equals(this.GetPath()) 
              || loop.GetName().Equals(this.SixthSegmentCode()))
          { this.pendingTrailer = loop; }
          else
          { this.result = loop;
            this.segmentCount++;
          }
          this.state = 1;
          this.parser.MoveToParentNode(true);
          break;
        
        default:
          break;
      }
    }

    /// <summary>
    /// These handler callbacks do nothing; conversion happens in HandleStart and HandleEnd.
    /// </summary>
    public void OnStartElement(string text) {;}
    public void OnEndElement(string text) {;}
    public void OnValue(string text) {;}
    public void OnLineInfo(int line, string text) {;}
    public void OnAttributes(string name, string[] values) {;}
    public void OnComment(string text) {;}
    public void OnEvdefen(string text) {;}
    public void OnWhitespace(string text) {;}
    public void OnProcessingInstruction(string target, string data) {;}
    public void OnEntity(string name, string value) {;}

    // starts an interchange and picks the syntax from its header segment
    private void BeginInterchange(ElementDefinition header, bool keepSyntax)
    { if (!keepSyntax && header != null)
      { string code = "";
        ElementDefinition first = header.xj(0);
        if (first == null)
        { if (this.syntax != null && this.syntax.GetSyntaxVersion() == 5)
          { code = "FHS"; }
          else
          { throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
          }
        }
        else
        { code = this.StripPrefix(first.bDG()); }

        if (code.StartsWith("ISA", StringComparison.Ordinal))
        { this.SelectFormat(0);
          base.segmentCodes = this.syntax.GetText();
          // For ISA and DXS, delimiters read from the XML are copied with the release character
          // cleared.
          if (this.externalDelimiters)
          { DelimiterSet delimiters = new DelimiterSet();
            delimiters.Sa(base.GetDelimiters());
            delimiters.SetReleaseCharacter('\0');
            this.SetDelimiters(delimiters);
          }
        }
        else if (code.StartsWith("DXS", StringComparison.Ordinal))
        { this.SelectFormat(7);
          base.segmentCodes = this.syntax.GetText();
          if (this.externalDelimiters)
          { DelimiterSet delimiters = new DelimiterSet();
            delimiters.Sa(base.GetDelimiters());
            delimiters.SetReleaseCharacter('\0');
            this.SetDelimiters(delimiters);
          }
        }
        else if (code.StartsWith("UNB", StringComparison.Ordinal))
        { this.SelectFormat(1);
          base.segmentCodes = this.syntax.GetText();
        }
        else if (code.StartsWith("STX", StringComparison.Ordinal))
        { this.SelectFormat(3);
          base.segmentCodes = this.syntax.GetText();
        }
        else if (code.StartsWith("FHS", StringComparison.Ordinal))
        { this.SelectFormat(5);
          base.segmentCodes = this.syntax.GetText();
        }
        else
        { this.SelectFormat(-1); 
        }

        // When no syntax was selected, or the code does not match the syntax's first segment code,
        // no interchange is opened. BeginGroup and BeginTransaction then throw.
        if (!(this.syntax != null 
            && code.StartsWith(this.syntax.FirstSegmentCode(), StringComparison.Ordinal)))
        { return; }
      }
      else if (keepSyntax)
      { base.segmentCodes = this.syntax.GetText();
      }
      else
      { return; }
      
      this.interchange = header != null ? this.ToLoop(header) : new EdiLoop();
    
      this.interchange.SetName(this.syntax.FirstSegmentCode());
    
      this.pendingTrailer = null;

      // For EDIFACT, the syntax version is taken from the second item of the first composite
      // field, unless StringHelper.yC rejects it.
      if (this.syntax is EdifactSyntax)
      { RepeatingFieldState field = this.interchange.GetSegment(0);
        if (!(field == null || !field.HasComplexContent()))
        { string version = field.GetItemAt(1).GetPath();
          if (!StringHelper.yC(version))
          { ((EdifactSyntax)this.syntax).SetSyntaxVersion(version);
          }
        }
      }

      // A new interchange restarts all three counters and becomes the result.
      this.groupCount = this.transactionCount = this.segmentCount = 0;
      this.result = this.interchange;
    }

    private void BeginGroup(ElementDefinition header)
    { if (this.interchange == null)
      { throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
      }

      if (header != null)
      { ElementDefinition first = header.xj(0);
        if (first == null)
        { throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
        }
            
        string code = this.StripPrefix(first.bDG());
        if (this.syntax != null && code.StartsWith(this.syntax.SecondSegmentCode(), StringComparison.Ordinal))
        { this.group = this.ToLoop(header);
          this.group.SetName(this.syntax.SecondSegmentCode());
          this.pendingTrailer = null;

          this.groupCount++; 
          this.transactionCount = this.segmentCount = 0; 
          this.result = this.group;
        }
      }
    }

    private void BeginTransaction(ElementDefinition header, ElementDefinition ancestor)
    { if (this.interchange == null)
      { throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
      }
      
      if (this.group == null && ancestor != null)
      { do
        { if ("FunctionalGroup".Equals(this.StripPrefix(ancestor.bDG())))
          { throw new ArchiveException(1014, "Invalid input: Document contains incomplete segments.");
          }
            
          ancestor = ancestor.bDi();
        } while (ancestor != null);
      }

      // A missing header or syntax leaves the transaction unopened, and the counters stay as they
      // are.
      if (!(this.syntax == null || header == null))
      { this.transaction = this.ToLoop(header);
        this.transaction.SetName(this.syntax.ThirdSegmentCode());
        this.pendingTrailer = null;

        this.transactionCount++; 
        this.segmentCount = 0; 
        this.result = this.transaction;
      }
    }
    
    private static ElementDefinition ParseFragment(string text, bool preserveWhitespace)
    { MarkupParser fragmentParser = new MarkupParser(null, new object());
      fragmentParser.SetBuildDom(true);
      fragmentParser.SetTrackElements(false);
      fragmentParser.SetPreserveWhitespace(preserveWhitespace);
      fragmentParser.WriteRawText(text);
      ElementDefinition root = fragmentParser.FindNode("/[1]");
      return root;
    }
  }
}
