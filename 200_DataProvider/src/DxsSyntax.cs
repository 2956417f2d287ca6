/*
 * Describes the DXS envelope: default delimiters * ~ > ^ with no release character, the field
 * layouts of the DXS header and DXE trailer, and how those segments are parsed, validated and
 * written. ParseSegment reads the actual separators from the header text, parses it against the
 * DXS layout, takes the version from DXS03, and then installs the new delimiters for the rest of
 * the document. The writer side builds DXS, ST and DXE segments through the SyntaxBase helpers,
 * driven by the six-slot code table from InitSegmentCodes.
 */
using System;

namespace DataProvider {
  internal sealed class DxsSyntax : SyntaxBase {
    private ParserBase parser = new ParserBase();
    private EdiNodeValue headerDefinition = new EdiNodeValue();
    private EdiNodeValue trailerDefinition = new EdiNodeValue();
    public DxsSyntax() {
      InitSegmentCodes();
      InitDefinitions();
    }
    public override int GetSyntaxVersion() {
      int version = 7;
      return version;
    }
    public override void InitDelimiters(DelimiterSet delimiters) {
      delimiters.SetElementSeparator('*');
      delimiters.SetSegmentTerminator('~');
      delimiters.SetComponentSeparator('>');
      delimiters.SetRepetitionSeparator('^');
      // With no release character, EscapeValue throws whenever a written value contains one of
      // these delimiters.
      delimiters.SetReleaseCharacter('\0');
    }
    public override void ResetState() {
      base.ResetState();
      parser.ResetParser();
    }
    /// <summary>
    /// DXS04, the transmission control number, which WriteEndingSegment copies into the DXE.
    /// </summary>
    public override string ReadControlNumber(EdiLoop segment) {
      string value = segment.GetValueAt(3);
      return value;
    }
    public override string ReadTrailerCount(EdiLoop segment) {
      string value = "";
      return value;
    }
    public override string ReadReleaseCode(EdiLoop segment) {
      string value = segment.GetValueAt(1);
      return value;
    }
    public override string ReadSegmentCode(EdiLoop segment) {
      string value = segment.GetValueAt(0);
      return value;
    }
    /// <summary>
    /// Only DXS is checked: it needs at least six elements (error 1102), no element longer than its
    /// node's CountLeafNodes() (1099), DXS02 equal to DX (1106), and DXS06 equal to P or T (1107).
    /// </summary>
    public override void ValidateSegment(EdiLoop segment) {
      if (!"DXS".Equals(segment.GetName())) {
        return;
      }
      if (segment.GetSegmentCount() < 6) {
        throw new ArchiveException(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
      }
      for (int i = 0; i < segment.GetSegmentCount(); i++) {
        RepeatingFieldState field = segment.GetSegment(i);
        SimpleNode node = (SimpleNode)field.GetParticle();
        if (node != null) {
          string value = field.CurrentValue();
          if (value.Length > node.CountLeafNodes()) {
            object[] parts = new object[9];
            parts[0] = "Value for field ";
            parts[1] = node.GetName();
            parts[2] = " has length (";
            parts[3] = value.Length;
            parts[4] = ") outside of range [";
            parts[5] = node.n();
            parts[6] = ",";
            parts[7] = node.CountLeafNodes();
            parts[8] = "].";
            string message = string.Concat(parts);
            throw new ArchiveException(1099, message);
          }
        }
      }
      string code = segment.GetSegment(1).CurrentValue();
      if (!code.Equals("DX")) {
        throw new ArchiveException(1106, "DXS02 should be 'DX'.");
      }
      code = segment.GetSegment(5).CurrentValue();
      if (!(code.Equals("P") || code.Equals("T"))) {
        throw new ArchiveException(1107, "DXS06 should be 'P' or 'T'.");
      }
    }
    /// <summary>
    /// Groups are reported only when a version code has been read and parses to 402 or more; before
    /// any DXS is parsed the version is empty and the answer is false.
    /// </summary>
    public override bool SupportsGroups() {
      string version = GetVersionCode();
      bool supported;
      if (EdiHelpers.IsEmpty(version)) {
        supported = false;
      } else {
        int number = EdiHelpers.ParseInt(version);
        supported = number >= 402;
      }
      return supported;
    }
    /// <summary>
    /// The header fixes its own delimiters. The character right after DXS is the element separator
    /// and the last character is the terminator, so DXS*...~ gives * and ~. Text of exactly DXS
    /// throws when index 3 is read. Component and repetition separators are cleared, and the
    /// release character carries over from the current set.
    /// </summary>
    public override EdiLoop ParseSegment(Counter counter, string text) {
      if (!text.StartsWith("DXS", StringComparison.Ordinal)) {
        throw new ArchiveException(1003, "Did not find DXS segment");
      }
      char elementSeparator = text[3];
      DelimiterSet delimiters = new DelimiterSet();
      char terminator = text[text.Length - 1];
      delimiters.CopyFrom(GetDelimiters());
      delimiters.SetElementSeparator(elementSeparator);
      delimiters.SetSegmentTerminator(terminator);
      delimiters.SetComponentSeparator('\0');
      delimiters.SetRepetitionSeparator('\0');
      EdiNodeValue definition = GetSegmentDescriptor("DXS");
      parser.Reset();
      parser.SetSeparators(delimiters);
      parser.SetContext(definition);
      parser.ParseText(counter, text);
      parser.Finish();
      EdiLoop segment = parser.GetCompletedSegment();
      // Only a DXS03 ending in UCS changes the version code: yN is applied with end bound
      // Length-3, and again with Length-1 when the result ends in 0.
      if (segment.GetSegmentCount() >= 2) {
        string version = segment.GetSegment(2).CurrentValue();
        if (version.EndsWith("UCS", StringComparison.Ordinal)) {
          version = StringHelper.yN(version, 0, version.Length - 3);
          if (version.EndsWith("0", StringComparison.Ordinal)) {
            version = StringHelper.yN(version, 0, version.Length - 1);
          }
          SetVersionCode(version);
        }
      }
      // Installed only after the parse succeeds, so later segments use the separators read from
      // this header.
      SetDelimiters(delimiters);
      return segment;
    }
    public override EdiNodeValue GetSegmentDescriptor(string tag) {
      EdiNodeValue definition;
      if ("DXS".Equals(tag)) {
        definition = headerDefinition;
      } else if ("DXE".Equals(tag)) {
        definition = trailerDefinition;
      } else {
        definition = null;
      }
      return definition;
    }
    public override string BuildHeaderString() {
      string header = "";
      return header;
    }
    public override void WriteStartSegment(EdiLoop segment) {
      segment.ResetWithDefinition(GetSegmentDescriptor("DXS"));
    }
    public override void WriteEndSegment(EdiLoop segment) {
    }
    /// <summary>
    /// The base method puts the count in element 0 and the DXS04 control number in element 1. The
    /// swap moves the control number to DXE01 and the count to DXE02, so count 3 with control 1001
    /// yields DXE01 1001 and DXE02 3.
    /// </summary>
    public override void WriteEndingSegment(EdiLoop source, EdiLoop target, int count) {
      base.WriteEndingSegment(source, target, count);
      string first = target.GetValueAt(0);
      target.SetValueAt(0, target.GetValueAt(1));
      target.SetValueAt(1, first);
    }
    /// <summary>
    /// With a reader, the segment takes its definition from reader.A(0); otherwise it is only named
    /// ST. In both cases element 0 then gets the transaction code.
    /// </summary>
    public override void WriteSegmentHeader(EdiReader reader, string transactionCode, EdiLoop segment) {
      if (reader != null) {
        segment.ResetWithDefinition(reader.A(0));
      } else {
        segment.SetName("ST");
      }
      segment.SetValueAt(0, transactionCode);
    }
    /// <summary>
    /// DXS must have a value in element 3 and ST one in element 1; any other segment passes
    /// unchecked.
    /// </summary>
    public override void ValidateControlNumber(EdiLoop segment) {
      if (IsFirstSegmentCode(segment.GetName())) {
        if (!segment.HasValue(3)) {
          throw EdiHelpers.MissingFieldValueError(segment.GetDisplayName(), "Control Number");
        }
      } else if (IsThirdSegmentCode(segment.GetName())) {
        if (!segment.HasValue(1)) {
          throw EdiHelpers.MissingFieldValueError(segment.GetDisplayName(), "Control Number");
        }
      }
    }
    private void DefineSegment(string tag, EdiNodeValue definition) {
      definition.r(tag);
      definition.U(tag);
      if (EdiHelpers.AreEqual(tag, "DXS")) {
        AddField(definition, "DXS01", 3, 1, 10, false, "Communications ID");
        AddField(definition, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
        AddField(definition, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
        AddField(definition, "DXS04", 0, 1, 5, false, "Transmission Control Number");
        AddField(definition, "DXS05", 3, 1, 10, true, "Communications ID");
        AddField(definition, "DXS06", 1, 1, 1, true, "Test Indicator");
      } else if (EdiHelpers.AreEqual(tag, "DXE")) {
        AddField(definition, "DXE01", 4, 1, 5, false, "Transmission Control Number");
        AddField(definition, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
      }
    }
    private void AddField(EdiNodeValue definition, string name, int type, int minLength, int maxLength, bool optional, string description) {
      definition.s(name, type, minLength, maxLength, optional, description);
    }
    /// <summary>
    /// SyntaxBase reads these slots by position. Slots 0 and 2 drive the control number checks, and
    /// slot 3 names the segment WriteSegmentBody writes. Slots 4 and 5 select the definitions for
    /// WriteClosingSegment and WriteEndingSegment; slot 4 is empty here, so GetSegmentDescriptor
    /// returns null for it.
    /// </summary>
    private void InitSegmentCodes() {
      string[] codes = new string[6];
      codes[0] = "DXS";
      codes[1] = "";
      codes[2] = "ST";
      codes[3] = "SE";
      codes[4] = "";
      codes[5] = "DXE";
      this.segmentCodes = codes;
    }
    private void InitDefinitions() {
      headerDefinition.U();
      trailerDefinition.U();
      DefineSegment("DXS", headerDefinition);
      DefineSegment("DXE", trailerDefinition);
    }
  }
}
