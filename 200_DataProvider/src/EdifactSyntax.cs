/*
 * Implements the EDIFACT envelope: default delimiters, the optional UNA service string advice, and
 * UNB, UNG, UNE and UNZ layouts kept in two variants chosen by syntax version. ParseSegment either
 * reads a UNA string into the delimiter set and yields no segment, or parses a UNB after taking
 * the syntax version from it. That version decides whether the older or the version-4 layouts are
 * used. The version code from UNH and the interchange tag feed the UNH headers that
 * WriteSegmentHeader builds. Layouts are rebuilt when the lenient flag changes, since leniency is
 * applied as nodes are added.
 */
using System;
using System.Text;

namespace DataProvider {
  internal sealed class EdifactSyntax : SyntaxBase {
    /// <summary>
    /// A value of 4 or more selects the V4 layouts in GetSegmentDescriptor; it is set only through
    /// SetSyntaxVersion.
    /// </summary>
    private int syntaxLevel;
    private string syntaxVersion;
    /// <summary>
    /// Written as the last UNH composite component by WriteSegmentHeader, and reset to UN by
    /// ResetState.
    /// </summary>
    private string interchangeTag;
    private ParserBase parser = new ParserBase();
    private EdiNodeValue unbDefinition = new EdiNodeValue();
    private EdiNodeValue ungDefinition = new EdiNodeValue();
    private EdiNodeValue uneDefinition = new EdiNodeValue();
    private EdiNodeValue unzDefinition = new EdiNodeValue();
    private EdiNodeValue unbDefinitionV4 = new EdiNodeValue();
    private EdiNodeValue ungDefinitionV4 = new EdiNodeValue();
    private EdiNodeValue uneDefinitionV4 = new EdiNodeValue();
    private EdiNodeValue unzDefinitionV4 = new EdiNodeValue();
    public EdifactSyntax() {
      SetSyntaxVersion("1");
      interchangeTag = "UN";
      parser.SetListener((IEdiEventSink)null);
      InitSegmentCodes();
      this.BuildDefinitions();
    }
    /// <summary>
    /// Returns to syntax version 1, then lets the base restore delimiters, version code and
    /// leniency. Unlike ResetState, it keeps the interchange tag and does not reset the parser.
    /// </summary>
    public override void Reinitialize() {
      SetSyntaxVersion("1");
      base.Reinitialize();
      parser.SetListener((IEdiEventSink)null);
    }
    public override int GetSyntaxVersion() {
      int version = 1;
      return version;
    }
    public string GetSyntaxVersionCode() {
      string version = syntaxVersion;
      return version;
    }
    /// <summary>
    /// X maps to level 4. Any other text is converted with EdiHelpers.ParseInt, and
    /// GetSegmentDescriptor compares the result with 4.
    /// </summary>
    public void SetSyntaxVersion(string version) {
      syntaxVersion = version;
      if (version.Equals("X")) {
        syntaxLevel = 4;
      } else {
        syntaxLevel = EdiHelpers.ParseInt(version);
      }
    }
    public string GetInterchangeTag() {
      string tag = interchangeTag;
      return tag;
    }
    public void SetInterchangeTag(string tag) {
      interchangeTag = tag;
    }
    /// <summary>
    /// A space repetition separator is turned into '\0' on the caller's own set before it is copied
    /// in, so a UNA that declares no repetition separator leaves it unset.
    /// </summary>
    protected internal override void SetDelimiters(DelimiterSet source) {
      ApplyRepetitionSeparator(source, source.GetRepetitionSeparator());
      base.SetDelimiters(source);
    }
    /// <summary>
    /// Rebuilds all eight layouts only on an actual change, because AddField and AddComponent read
    /// the flag while nodes are created.
    /// </summary>
    public override void SetLenient(bool value) {
      if (value != IsLenient()) {
        base.SetLenient(value);
        this.BuildDefinitions();
      }
    }
    public override void InitDelimiters(DelimiterSet delimiters) {
      delimiters.SetElementSeparator('+');
      delimiters.SetSegmentTerminator('\'');
      delimiters.SetComponentSeparator(':');
      delimiters.SetRepetitionSeparator('*');
      delimiters.SetReleaseCharacter('?');
    }
    /// <summary>
    /// Element 4 is the control reference in both UNB (UNB5) and UNG (UNG5).
    /// </summary>
    public override string ReadControlNumber(EdiLoop segment) {
      string value = segment.GetValueAt(4);
      return value;
    }
    /// <summary>
    /// UNG5, the group reference, which WriteClosingSegment places in UNE2.
    /// </summary>
    public override string ReadTrailerCount(EdiLoop segment) {
      string value = segment.GetValueAt(4);
      return value;
    }
    /// <summary>
    /// Element 0 of UNH, the message reference, which WriteSegmentBody places in UNT2.
    /// </summary>
    public override string ReadReleaseCode(EdiLoop segment) {
      string value = segment.GetValueAt(0);
      return value;
    }
    /// <summary>
    /// Element 1 holds the message identifier. A plain value is returned as is; otherwise the
    /// GetPath of its first component is returned.
    /// </summary>
    public override string ReadSegmentCode(EdiLoop segment) {
      RepeatingFieldState field = segment.GetSegment(1);
      string code;
      if (field.GetGroupCount() <= 0) {
        code = field.GetValueText();
      } else {
        code = field.GetItemAt(0).GetPath();
      }
      return code;
    }
    /// <summary>
    /// Unlike Reinitialize, this also restores the UN interchange tag and resets the parser.
    /// </summary>
    public override void ResetState() {
      SetSyntaxVersion("1");
      interchangeTag = "UN";
      base.ResetState();
      parser.ResetParser();
    }
    /// <summary>
    /// Only UNH sets the version code, by joining the GetPath texts of components 1 and 2 of
    /// element 1; components D and 96A give D96A. With only component 1 present, that one alone is
    /// used. With fewer components the version code is left unchanged.
    /// </summary>
    public override void ValidateSegment(EdiLoop segment) {
      if ("UNH".Equals(segment.GetName())) {
        RepeatingFieldState field = segment.GetSegment(1);
        int count = field.GetGroupCount();
        if (count >= 2) {
          EdiElement2 element = field.GetItemAt(1);
          string version = element.GetPath();
          if (count >= 3) {
            element = field.GetItemAt(2);
            version += element.GetPath();
          }
          SetVersionCode(version);
        }
      }
    }
    /// <summary>
    /// Each envelope tag maps to its V4 layout once syntaxLevel reaches 4; any other tag, UNH and
    /// UNT included, gets null.
    /// </summary>
    public override EdiNodeValue GetSegmentDescriptor(string tag) {
      EdiNodeValue definition;
      if ("UNB".Equals(tag)) {
        definition = syntaxLevel < 4 ? unbDefinition : unbDefinitionV4;
      } else if ("UNG".Equals(tag)) {
        definition = syntaxLevel < 4 ? ungDefinition : ungDefinitionV4;
      } else if ("UNE".Equals(tag)) {
        definition = syntaxLevel < 4 ? uneDefinition : uneDefinitionV4;
      } else if ("UNZ".Equals(tag)) {
        definition = syntaxLevel < 4 ? unzDefinition : unzDefinitionV4;
      } else {
        definition = null;
      }
      return definition;
    }
    /// <summary>
    /// A UNA text returns null because it only changes delimiters; every other text is expected to
    /// be the UNB.
    /// </summary>
    public override EdiLoop ParseSegment(Counter counter, string text) {
      EdiLoop segment;
      if (text.StartsWith("UNA", StringComparison.Ordinal)) {
        segment = ParseUna(counter, text);
      } else {
        segment = ParseUnb(counter, text);
      }
      return segment;
    }
    /// <summary>
    /// Always writes . as the decimal mark, matching ParseUnaString, which skips that position. An
    /// unset repetition separator is written as a space, and the terminator is appended only when
    /// set; the defaults give UNA:+.?*'.
    /// </summary>
    public override string BuildHeaderString() {
      DelimiterSet delimiters = GetDelimiters();
      object[] parts = new object[6];
      parts[0] = "UNA";
      parts[1] = delimiters.GetComponentSeparator();
      parts[2] = delimiters.GetElementSeparator();
      parts[3] = '.';
      parts[4] = delimiters.GetReleaseCharacter();
      parts[5] = GetRepetitionDisplay(delimiters);
      string header = string.Concat(parts);
      char terminator = delimiters.GetSegmentTerminator();
      if (terminator != '\0') {
        header = string.Concat((object)header, (object)terminator);
      }
      return header;
    }
    public override void WriteStartSegment(EdiLoop segment) {
      segment.ResetWithDefinition(GetSegmentDescriptor("UNB"));
    }
    public override void WriteEndSegment(EdiLoop segment) {
      segment.ResetWithDefinition(GetSegmentDescriptor("UNG"));
    }
    /// <summary>
    /// The UNH composite gets the transaction code in component 0 and the interchange tag in
    /// component 3. Components 1 and 2 come from the version code via yN with bounds 0–1 and 1–4,
    /// but only when it is at least 1 and 4 characters long respectively. Without a reader, the
    /// segment is only named UNH.
    /// </summary>
    public override void WriteSegmentHeader(EdiReader reader, string transactionCode, EdiLoop segment) {
      if (reader != null) {
        segment.ResetWithDefinition(reader.A(0));
      } else {
        segment.SetName("UNH");
      }
      segment.SetComponent(1, 0, transactionCode);
      string version = GetVersionCode();
      if (version != null && version.Length >= 1) {
        segment.SetComponent(1, 1, StringHelper.yN(version, 0, 1));
      }
      if (version != null && version.Length >= 4) {
        segment.SetComponent(1, 2, StringHelper.yN(version, 1, 4));
      }
      segment.SetComponent(1, 3, GetInterchangeTag());
    }
    /// <summary>
    /// UNB and UNG need a value in element 4 and UNH one in element 0; other segments pass.
    /// </summary>
    public override void ValidateControlNumber(EdiLoop segment) {
      if (IsFirstSegmentCode(segment.GetName())) {
        if (!segment.HasValue(4)) {
          throw EdiHelpers.MissingFieldValueError(segment.GetDisplayName(), "Control Number");
        }
      } else if (IsSecondSegmentCode(segment.GetName())) {
        if (!segment.HasValue(4)) {
          throw EdiHelpers.MissingFieldValueError(segment.GetDisplayName(), "Control Number");
        }
      } else if (IsThirdSegmentCode(segment.GetName())) {
        if (!segment.HasValue(0)) {
          throw EdiHelpers.MissingFieldValueError(segment.GetDisplayName(), "Control Number");
        }
      }
    }
    /// <summary>
    /// Updates the current delimiter set in place and re-applies it through SetDelimiters so the
    /// space rule for the repetition separator holds; no segment is produced.
    /// </summary>
    private EdiLoop ParseUna(Counter counter, string text) {
      DelimiterSet delimiters = GetDelimiters();
      ParseUnaString(text, delimiters);
      SetDelimiters(delimiters);
      EdiLoop segment = null;
      return segment;
    }
    private EdiLoop ParseUnb(Counter counter, string text) {
      if (!text.StartsWith("UNB", StringComparison.Ordinal)) {
        throw new ArchiveException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
      }
      // The syntax version is located from the first component separator. In UNB+UNOC:3+ the ':'
      // is at index 8, so yN gets bounds 9 and 10. With no separator, IndexOf returns -1 and the
      // bounds become 0 and 1. The version must be set before GetSegmentDescriptor picks the UNB
      // layout below.
      char separator = GetDelimiters().GetComponentSeparator();
      int index = text.IndexOf(separator);
      SetSyntaxVersion(StringHelper.yN(text, index + 1, index + 2));
      parser.Reset();
      parser.SetSeparators(GetDelimiters());
      parser.SetContext(GetSegmentDescriptor("UNB"));
      parser.ParseText(counter, text);
      parser.Finish();
      EdiLoop segment = parser.GetCompletedSegment();
      return segment;
    }
    /// <summary>
    /// V4 layouts start from the common one. UNB gains two optional components in each of its first
    /// three composites. In both UNB and UNG, the first child of the composite at index 3 gets
    /// SetMaxOccurs(8) and W(8). UNE and UNZ stay as in the common layout.
    /// </summary>
    private void BuildV4Definition(string tag, EdiNodeValue definition) {
      DefineCommonSegment(tag, definition);
      CompositeSchemaNode composite;
      SimpleNode node;
      if ("UNB".Equals(tag)) {
        composite = definition.j(0);
        AddComponent(composite, 1, 1, 6, true, "Service code list directory version number");
        AddComponent(composite, 3, 1, 3, true, "Character encoding, coded");
        composite = definition.j(1);
        AddComponent(composite, 3, 1, 35, true, "Interchange sender internal identification");
        AddComponent(composite, 3, 1, 35, true, "Interchange sender internal sub-identification");
        composite = definition.j(2);
        AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal identification");
        AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal sub-identification");
        composite = definition.j(3);
        node = (SimpleNode)composite.GetChild(0);
        node.SetMaxOccurs(8);
        node.W(8);
      } else if ("UNG".Equals(tag)) {
        composite = definition.j(3);
        node = (SimpleNode)composite.GetChild(0);
        node.SetMaxOccurs(8);
        node.W(8);
      }
    }
    /// <summary>
    /// Older layouts add only the routing address components to the UNB sender and recipient
    /// composites.
    /// </summary>
    private void BuildDefinition(string tag, EdiNodeValue definition) {
      DefineCommonSegment(tag, definition);
      CompositeSchemaNode composite;
      if ("UNB".Equals(tag)) {
        composite = definition.j(1);
        AddComponent(composite, 3, 1, 14, true, "Address for reverse routing");
        composite = definition.j(2);
        AddComponent(composite, 3, 1, 14, true, "Routing address");
      }
    }
    /// <summary>
    /// Shared by both layout sets; the min and max arguments bound value lengths, so the UNB4 date
    /// is exactly 6 characters and the time exactly 4.
    /// </summary>
    private void DefineCommonSegment(string tag, EdiNodeValue definition) {
      definition.r(tag);
      definition.U(tag);
      CompositeSchemaNode composite;
      if ("UNB".Equals(tag)) {
        definition.K("UNB1", false, "SYNTAX IDENTIFIER");
        composite = definition.j(0);
        AddComponent(composite, 1, 4, 4, false, "Syntax identifier");
        AddComponent(composite, 3, 1, 1, false, "Syntax version number");
        definition.K("UNB2", false, "INTERCHANGE SENDER");
        composite = definition.j(1);
        AddComponent(composite, 3, 1, 35, false, "Interchange sender identification");
        AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
        definition.K("UNB3", false, "INTERCHANGE RECIPIENT");
        composite = definition.j(2);
        AddComponent(composite, 3, 1, 35, false, "Interchange recipient identification");
        AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
        definition.K("UNB4", false, "DATE AND TIME OF PREPARATION");
        composite = definition.j(3);
        AddComponent(composite, 5, 6, 6, false, "Date");
        AddComponent(composite, 6, 4, 4, false, "Time");
        AddField(definition, "UNB5", 3, 1, 35, false, "Interchange control reference");
        definition.K("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
        composite = definition.j(5);
        AddComponent(composite, 3, 1, 14, true, "Recipient reference/password");
        AddComponent(composite, 3, 2, 2, true, "Recipient reference/password qualifier");
        AddField(definition, "UNB7", 3, 1, 14, true, "Application reference");
        AddField(definition, "UNB8", 3, 0, 1, true, "Processing priority code");
        AddField(definition, "UNB9", 4, 0, 1, true, "Acknowledgement request");
        AddField(definition, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
        AddField(definition, "UNB11", 4, 0, 1, true, "Test indicator");
      } else if ("UNG".Equals(tag)) {
        AddField(definition, "UNG1", 3, 1, 6, false, "Message group identification");
        definition.K("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
        composite = definition.j(1);
        AddComponent(composite, 3, 1, 35, false, "Application sender identification");
        AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
        definition.K("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
        composite = definition.j(2);
        AddComponent(composite, 3, 1, 35, false, "Application recipient identification");
        AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
        definition.K("UNG4", false, "DATE AND TIME OF PREPARATION");
        composite = definition.j(3);
        AddComponent(composite, 5, 6, 6, false, "Date");
        AddComponent(composite, 6, 4, 4, false, "Time");
        AddField(definition, "UNG5", 3, 1, 14, false, "Group reference number");
        AddField(definition, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
        definition.K("UNG7", true, "MESSAGE VERSION");
        composite = definition.j(6);
        AddComponent(composite, 3, 1, 3, false, "Message version number");
        AddComponent(composite, 3, 1, 3, false, "Message release number");
        AddComponent(composite, 3, 1, 6, true, "Association assigned code");
        AddField(definition, "UNG8", 3, 1, 14, true, "Application password");
      } else if ("UNE".Equals(tag)) {
        AddField(definition, "UNE1", 4, 1, 6, false, "Group control count");
        AddField(definition, "UNE2", 3, 1, 14, false, "Group reference number");
      } else if ("UNZ".Equals(tag)) {
        AddField(definition, "UNZ1", 4, 1, 6, false, "Interchange control count");
        AddField(definition, "UNZ2", 3, 1, 14, false, "Interchange control reference");
      }
    }
    /// <summary>
    /// In lenient mode, each added field is also passed to ValidationReporter.q with code 1 and its
    /// description.
    /// </summary>
    private void AddField(EdiNodeValue definition, string name, int type, int minLength, int maxLength, bool optional, string description) {
      definition.s(name, type, minLength, maxLength, optional, description);
      if (IsLenient()) {
        ValidationReporter.q(1, (SimpleNode)definition.E(definition.r() - 1), description);
      }
    }
    /// <summary>
    /// In lenient mode, the child at GetValue() - 1 is passed to ValidationReporter.q with code 1
    /// and the description.
    /// </summary>
    private void AddComponent(CompositeSchemaNode composite, int type, int minLength, int maxLength, bool optional, string description) {
      composite.AddNamedElement(type, minLength, maxLength, optional, description);
      if (IsLenient()) {
        ValidationReporter.q(1, (SimpleNode)composite.GetChild(composite.GetValue() - 1), description);
      }
    }
    /// <summary>
    /// SyntaxBase relies on this slot order: UNB and UNG for the control number checks, UNT for
    /// WriteSegmentBody, UNE for WriteClosingSegment and UNZ for WriteEndingSegment.
    /// </summary>
    private void InitSegmentCodes() {
      string[] codes = new string[6];
      codes[0] = "UNB";
      codes[1] = "UNG";
      codes[2] = "UNH";
      codes[3] = "UNT";
      codes[4] = "UNE";
      codes[5] = "UNZ";
      this.segmentCodes = codes;
    }
    /// <summary>
    /// Both sets are always built, so a change of syntax version needs no rebuild; the constructor
    /// and SetLenient are the callers shown.
    /// </summary>
    private void BuildDefinitions() {
      unbDefinition.U();
      ungDefinition.U();
      uneDefinition.U();
      unzDefinition.U();
      unbDefinitionV4.U();
      ungDefinitionV4.U();
      uneDefinitionV4.U();
      unzDefinitionV4.U();
      BuildDefinition("UNB", unbDefinition);
      BuildDefinition("UNG", ungDefinition);
      BuildDefinition("UNE", uneDefinition);
      BuildDefinition("UNZ", unzDefinition);
      BuildV4Definition("UNB", unbDefinitionV4);
      BuildV4Definition("UNG", ungDefinitionV4);
      BuildV4Definition("UNE", uneDefinitionV4);
      BuildV4Definition("UNZ", unzDefinitionV4);
    }
    private static char GetRepetitionDisplay(DelimiterSet delimiters) {
      char value = delimiters.GetRepetitionSeparator() == 0 ? ' ' : delimiters.GetRepetitionSeparator();
      return value;
    }
    /// <summary>
    /// A space is the UNA notation for no repetition separator and becomes '\0';
    /// GetRepetitionDisplay turns it back into a space.
    /// </summary>
    private static void ApplyRepetitionSeparator(DelimiterSet delimiters, char value) {
      if (value != ' ') {
        delimiters.SetRepetitionSeparator(value);
      } else {
        delimiters.SetRepetitionSeparator('\0');
      }
    }
    /// <summary>
    /// Reads fixed positions after UNA: 3 component separator, 4 element separator, 5 decimal mark
    /// (skipped), 6 release character, 7 repetition separator, and an optional terminator at 8.
    /// Text shorter than eight characters throws. A CR or LF at position 8 leaves the terminator
    /// unset, so line breaks end segments. For example, UNA:+.? ' gives : and + and ?, no
    /// repetition separator, and ' as terminator.
    /// </summary>
    public static void ParseUnaString(string text, DelimiterSet delimiters) {
      int position = 3;
      delimiters.SetComponentSeparator(text[position++]);
      delimiters.SetElementSeparator(text[position++]);
      position++;
      delimiters.SetReleaseCharacter(text[position++]);
      ApplyRepetitionSeparator(delimiters, text[position++]);
      char terminator = '\0';
      if (text.Length > position) {
        terminator = text[position];
        if (terminator == '\r' || terminator == '\n') {
          terminator = '\0';
        }
      }
      delimiters.SetSegmentTerminator(terminator);
    }
  }
}
