/*
 * Holds the seven delimiter characters of one EDI syntax, with '\0' meaning unset, and classifies
 * characters against them. Syntax classes fill a set through the setters or CopyFrom. EscapeValue
 * reuses the same membership tests to put the release character before any delimiter found in a
 * value being written.
 */
using System.Text;

namespace DataProvider {
  internal sealed class DelimiterSet : BaseComponent {
    private char segmentTerminator;
    private char elementSeparator;
    private char componentSeparator;
    private char decimalMark;
    private char repetitionSeparator;
    private char releaseCharacter;
    private char subElementSeparator;
    /// <summary>
    /// Every delimiter starts unset, and IsUnset stays true until a setter or CopyFrom stores a
    /// non-zero character.
    /// </summary>
    public DelimiterSet() {
      this.segmentTerminator = '\0';
      this.elementSeparator = '\0';
      this.componentSeparator = '\0';
      this.decimalMark = '\0';
      this.repetitionSeparator = '\0';
      this.releaseCharacter = '\0';
      this.subElementSeparator = '\0';
    }
    public char GetReleaseCharacter() {
      char value = this.releaseCharacter;
      return value;
    }
    public void SetReleaseCharacter(char value) {
      this.releaseCharacter = value;
    }
    public char GetRepetitionSeparator() {
      char value = this.repetitionSeparator;
      return value;
    }
    public void SetRepetitionSeparator(char value) {
      this.repetitionSeparator = value;
    }
    public char GetComponentSeparator() {
      char value = this.componentSeparator;
      return value;
    }
    public void SetComponentSeparator(char value) {
      this.componentSeparator = value;
    }
    public char GetDecimalMark() {
      char value = this.decimalMark;
      return value;
    }
    public void SetDecimalMark(char value) {
      this.decimalMark = value;
    }
    public char GetElementSeparator() {
      char value = this.elementSeparator;
      return value;
    }
    public void SetElementSeparator(char value) {
      this.elementSeparator = value;
    }
    public char GetSegmentTerminator() {
      char value = this.segmentTerminator;
      return value;
    }
    public void SetSegmentTerminator(char value) {
      this.segmentTerminator = value;
    }
    /// <summary>
    /// With no sub-element separator stored, the element separator stands in, so IsSpecialChar and
    /// IsAnyDelimiter then test it twice; CopyFrom still copies the stored zero, not this fallback.
    /// </summary>
    public char GetSubElementSeparator() {
      char value = this.subElementSeparator == 0 ? GetElementSeparator() : this.subElementSeparator;
      return value;
    }
    public void SetSubElementSeparator(char value) {
      this.subElementSeparator = value;
    }
    /// <summary>
    /// Covers terminators and the element, repetition and sub-element separators only; the
    /// component separator and decimal mark are added by IsComponentOrSpecial and
    /// IsDecimalOrSpecial, and the release character is not included at all.
    /// </summary>
    public bool IsSpecialChar(char value) {
      bool result = IsSegmentTerminator(value) || value == GetElementSeparator() || value == GetRepetitionSeparator() || value == GetSubElementSeparator();
      return result;
    }
    public bool IsUnset() {
      bool result = this.segmentTerminator == 0 && this.elementSeparator == 0 && this.componentSeparator == 0 && this.decimalMark == 0 && this.repetitionSeparator == 0 && this.releaseCharacter == 0 && this.subElementSeparator == 0;
      return result;
    }
    public bool IsComponentOrSpecial(char value) {
      bool result = IsComponentSeparator(value) || IsSpecialChar(value);
      return result;
    }
    public bool IsDecimalOrSpecial(char value) {
      bool result = IsDecimalMark(value) || IsComponentOrSpecial(value);
      return result;
    }
    /// <summary>
    /// With no terminator set, either CR or LF ends a segment; this is the case
    /// EdifactSyntax.ParseUnaString produces when a UNA header ends in a line break.
    /// </summary>
    public bool IsSegmentTerminator(char value) {
      bool result = value == GetSegmentTerminator() || GetSegmentTerminator() == 0 && (value == '\r' || value == '\n');
      return result;
    }
    public bool IsReleaseCharacter(char value) {
      bool result = value == GetReleaseCharacter();
      return result;
    }
    public bool IsComponentSeparator(char value) {
      bool result = value == GetComponentSeparator();
      return result;
    }
    public bool IsDecimalMark(char value) {
      bool result = value == GetDecimalMark();
      return result;
    }
    /// <summary>
    /// Unset delimiters compare as '\0', so while any slot is unset a '\0' in the value counts as a
    /// delimiter; the release character counts too, so it gets escaped by doubling.
    /// </summary>
    public bool IsAnyDelimiter(char value) {
      bool result = value == GetSegmentTerminator() || value == GetElementSeparator() || value == GetRepetitionSeparator() || value == GetReleaseCharacter() || value == GetComponentSeparator() || value == GetDecimalMark() || value == GetSubElementSeparator();
      return result;
    }
    /// <summary>
    /// A null value appends nothing. Each delimiter character gets the release character before it:
    /// with EDIFACT defaults, A+B?C becomes A?+B??C. If no release character is set, the first
    /// delimiter met raises error 1099, and the characters before it have already been appended to
    /// output.
    /// </summary>
    public void EscapeValue(string value, StringBuilder output) {
      if (value == null) {
        return;
      }
      int length = value.Length;
      for (int i = 0; i < length; i++) {
        char current = value[i];
        if (IsAnyDelimiter(current)) {
          if (this.GetReleaseCharacter() == '\0') {
            object[] parts = new object[5];
            parts[0] = "A delimiter is present in the document (";
            parts[1] = current;
            parts[2] = "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (";
            parts[3] = current;
            parts[4] = ") from the values to translate this document.";
            string message = string.Concat(parts);
            throw new ArchiveException(1099, message);
          }
          output.Append(GetReleaseCharacter());
        }
        output.Append(current);
      }
    }
    /// <summary>
    /// Copies the stored characters as they are, zeros included, after calling base.Sa with the
    /// same source.
    /// </summary>
    public void CopyFrom(DelimiterSet source) {
      base.Sa(source);
      this.segmentTerminator = source.segmentTerminator;
      this.elementSeparator = source.elementSeparator;
      this.componentSeparator = source.componentSeparator;
      this.decimalMark = source.decimalMark;
      this.repetitionSeparator = source.repetitionSeparator;
      this.releaseCharacter = source.releaseCharacter;
      this.subElementSeparator = source.subElementSeparator;
    }
  }
}
