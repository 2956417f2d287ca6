/*
 * Base for one EDI envelope syntax. It owns the current delimiter set, the version code, the
 * namespace URI, the lenient flag and a six-slot segment code table that subclasses fill.
 * Subclasses supply parsing, validation and segment layouts. The shared writer methods here build
 * trailer segments by looking up layouts through the code table, then filling in a count and a
 * field read from the opening segment. FormatField writes a value into output, escaping and
 * padding it according to node.K().
 */
using System;
using System.Text;

namespace DataProvider {
  internal abstract class SyntaxBase : BaseComponent {
    /// <summary>
    /// Must be set by the subclass constructor before any accessor runs. Slot 3 names the segment
    /// WriteSegmentBody writes, slot 4 selects the layout for WriteClosingSegment and slot 5 the
    /// one for WriteEndingSegment.
    /// </summary>
    protected internal string[] segmentCodes;
    private string namespaceUri;
    private bool lenient;
    public abstract int GetSyntaxVersion();
    public abstract void InitDelimiters(DelimiterSet delimiters);
    public abstract string ReadSegmentCode(EdiLoop segment);
    public abstract string ReadControlNumber(EdiLoop segment);
    public abstract string ReadTrailerCount(EdiLoop segment);
    public abstract string ReadReleaseCode(EdiLoop segment);
    public abstract void ValidateSegment(EdiLoop segment);
    public abstract EdiLoop ParseSegment(Counter counter, string text);
    public abstract EdiNodeValue GetSegmentDescriptor(string tag);
    public abstract string BuildHeaderString();
    public abstract void WriteStartSegment(EdiLoop segment);
    public abstract void WriteEndSegment(EdiLoop segment);
    public abstract void WriteSegmentHeader(EdiReader reader, string transactionCode, EdiLoop segment);
    public abstract void ValidateControlNumber(EdiLoop segment);
    private DelimiterSet delimiters = new DelimiterSet();
    private string versionCode = "";
    public string[] GetText() {
      string[] codes = segmentCodes;
      return codes;
    }
    public virtual string GetVersionCode() {
      string code = versionCode;
      return code;
    }
    protected internal virtual void SetVersionCode(string code) {
      versionCode = code;
    }
    public DelimiterSet GetDelimiters() {
      DelimiterSet result = delimiters;
      return result;
    }
    /// <summary>
    /// Copies into the owned set, so later changes to the source do not reach this syntax.
    /// </summary>
    protected internal virtual void SetDelimiters(DelimiterSet source) {
      delimiters.CopyFrom(source);
    }
    public string GetIsDirectory() {
      string uri = namespaceUri;
      return uri;
    }
    public void SetNamespaceUri(string uri) {
      namespaceUri = uri;
    }
    public bool IsLenient() {
      bool value = lenient;
      return value;
    }
    public virtual void SetLenient(bool value) {
      lenient = value;
    }
    public bool IsFirstSegmentCode(string code) {
      bool result = EdiHelpers.AreEqual(FirstSegmentCode(), code);
      return result;
    }
    public bool IsSecondSegmentCode(string code) {
      bool result = EdiHelpers.AreEqual(SecondSegmentCode(), code);
      return result;
    }
    public bool IsThirdSegmentCode(string code) {
      bool result = EdiHelpers.AreEqual(ThirdSegmentCode(), code);
      return result;
    }
    public bool IsFourthSegmentCode(string code) {
      bool result = EdiHelpers.AreEqual(FourthSegmentCode(), code);
      return result;
    }
    public bool IsFifthSegmentCode(string code) {
      bool result = EdiHelpers.AreEqual(GetPath(), code);
      return result;
    }
    public bool IsSixthSegmentCode(string code) {
      bool result = EdiHelpers.AreEqual(SixthSegmentCode(), code);
      return result;
    }
    public string FirstSegmentCode() {
      string code = segmentCodes[0];
      return code;
    }
    public string SecondSegmentCode() {
      string code = segmentCodes[1];
      return code;
    }
    public string ThirdSegmentCode() {
      string code = segmentCodes[2];
      return code;
    }
    public string FourthSegmentCode() {
      string code = segmentCodes[3];
      return code;
    }
    public string GetPath() {
      string code = segmentCodes[4];
      return code;
    }
    public string SixthSegmentCode() {
      string code = segmentCodes[5];
      return code;
    }
    /// <summary>
    /// InitDelimiters runs from this constructor, before the subclass constructor body; the
    /// overrides shown only write to the set passed in.
    /// </summary>
    public SyntaxBase() {
      InitDelimiters(delimiters);
      namespaceUri = "http://www.edi-toolkit.example";
      lenient = false;
    }
    /// <summary>
    /// Delimiters go back to the syntax defaults, and leniency goes to false through the virtual
    /// SetLenient, so a subclass that rebuilds layouts on that flag does so here.
    /// </summary>
    public virtual void Reinitialize() {
      InitDelimiters(delimiters);
      versionCode = "";
      namespaceUri = "http://www.edi-toolkit.example";
      SetLenient(false);
    }
    public virtual void ResetState() {
      InitDelimiters(delimiters);
      versionCode = "";
      namespaceUri = "http://www.edi-toolkit.example";
      SetLenient(false);
    }
    public virtual string ReadInterchangeField(EdiLoop segment) {
      string value = segment.GetValueAt(1);
      return value;
    }
    public virtual bool SupportsGroups() {
      bool result = true;
      return result;
    }
    public virtual bool HasControlNumber() {
      bool result = true;
      return result;
    }
    public virtual bool AllowsEmptyValues() {
      bool result = true;
      return result;
    }
    public virtual bool AllowsRepeats() {
      bool result = true;
      return result;
    }
    public virtual bool AllowsNesting() {
      bool result = true;
      return result;
    }
    public virtual bool HasTrailingSegments(EdiLoop segment) {
      bool result = false;
      return result;
    }
    public virtual bool WritesDetailField() {
      bool result = true;
      return result;
    }
    public virtual int GetMaxNesting() {
      int result = -1;
      return result;
    }
    public virtual SyntaxBase CreateNestedSchema() {
      SyntaxBase result = null;
      return result;
    }
    /// <summary>
    /// Fills the slot 5 trailer: element 0 gets the count and element 1 the source's control
    /// number. For EDIFACT, UNZ gets the count and UNB5.
    /// </summary>
    public virtual void WriteEndingSegment(EdiLoop source, EdiLoop target, int count) {
      target.ResetWithDefinition(GetSegmentDescriptor(segmentCodes[5]));
      string controlNumber = ReadControlNumber(source);
      target.SetNumericValue(0, count);
      if (WritesDetailField()) {
        target.SetValueAt(1, controlNumber);
      }
    }
    /// <summary>
    /// Same pattern with slot 4 and ReadTrailerCount; for EDIFACT, UNE gets the count and UNG5.
    /// </summary>
    public virtual void WriteClosingSegment(EdiLoop source, EdiLoop target, int count) {
      target.ResetWithDefinition(GetSegmentDescriptor(segmentCodes[4]));
      string trailerCount = ReadTrailerCount(source);
      target.SetNumericValue(0, count);
      if (WritesDetailField()) {
        target.SetValueAt(1, trailerCount);
      }
    }
    /// <summary>
    /// Uses the definition reader.r returns for the slot 3 code when there is one; otherwise the
    /// segment is only named. The count then goes to element 0 and the source's release code to
    /// element 1, so for EDIFACT UNT gets the count and the UNH message reference.
    /// </summary>
    public virtual void WriteSegmentBody(EdiReader reader, EdiLoop source, EdiLoop target, int count) {
      bool defined = false;
      if (reader != null) {
        EdiNodeValue definition = reader.r(segmentCodes[3]);
        if (definition != null) {
          target.ResetWithDefinition(definition);
          defined = true;
        }
      }
      if (!defined) {
        target.SetName(segmentCodes[3]);
      }
      string releaseCode = ReadReleaseCode(source);
      target.SetNumericValue(0, count);
      if (WritesDetailField()) {
        target.SetValueAt(1, releaseCode);
      }
    }
    /// <summary>
    /// Zero or negative when the value is at least as long as node.n(); AppendPadding then adds
    /// nothing.
    /// </summary>
    public static int CalculatePadding(SimpleNode node, string value) {
      int padding = node.n() - value.Length;
      return padding;
    }
    /// <summary>
    /// Without a node, the value is only escaped. Kind 3 is escaped and space-padded on the right,
    /// kind 1 is space-padded without escaping, and kind 4 is zero-padded on the left after any
    /// minus sign; other kinds are written raw. Padding uses the unescaped length: with n() 5, AB
    /// gives 'AB   ', while A+ with release ? gives 'A?+' plus three spaces.
    /// </summary>
    public static void FormatField(SimpleNode node, string value, DelimiterSet delimiters, StringBuilder output) {
      if (node == null) {
        delimiters.EscapeValue(value, output);
        return;
      }
      string text = value;
      switch (node.K()) {
        case 3:
          delimiters.EscapeValue(text, output);
          AppendPadding(CalculatePadding(node, value), ' ', output);
          break;
        case 1:
          output.Append(text);
          AppendPadding(CalculatePadding(node, value), ' ', output);
          break;
        case 4:
          if (text.StartsWith("-", StringComparison.Ordinal)) {
            output.Append('-');
            text = StringHelper.ss(text, 1);
            // The +1 makes up for the sign taken out of text: with n() 5, -12 gives three zeros
            // and is written as -00012, while 42 gives 00042.
            AppendPadding(CalculatePadding(node, value) + 1, '0', output);
            output.Append(text);
          } else {
            AppendPadding(CalculatePadding(node, value), '0', output);
            output.Append(text);
          }
          break;
        default:
          output.Append(text);
          break;
      }
    }
    public static void AppendPadding(int count, char padChar, StringBuilder output) {
      while (count-- > 0) {
        output.Append(padChar);
      }
    }
  }
}
