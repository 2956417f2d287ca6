/*
 * Represents one EDI segment as a tag plus a positional list of elements, optionally bound to a
 * SchemaLoop definition. Elements are added while parsing (AddElement, AppendComponent,
 * AddSubComponent, then FinishLastElement or Render*Last*), or set by index, in which case
 * GetOrCreateElement pads the list so that positions stay aligned. Render writes the tag,
 * delimiters, repeats and terminator into a StringBuilder. Validation has three entry points,
 * BeginValidation, ValidateSegment and ValidateElements; all report through IEdiValidationReport
 * with 1-based element positions and character offsets from GetStartOffset and GetEndOffset. The
 * static ValidateComposite and ValidateSimpleElement check components recursively against the
 * schema.
 */
namespace DataProvider.Metadata {
  using System;
  using System.Text;

  internal sealed class EdiSegment : EdiNodeBase {
    public EdiSegment() {
      this.schema = null;
      this.position = 0;
      this.startOffset = 0;
      this.endOffset = 0;
      this.context = null;
    }

    /// <summary>
    /// Offsets are the segment's own start and end, returned for element index 0 by GetStartOffset
    /// and GetEndOffset.
    /// </summary>
    public EdiSegment(int startOffset, int endOffset) : this() {
      this.startOffset = startOffset;
      this.endOffset = endOffset;
    }

    // This method sets the schema field
    public void BindSchema(SchemaLoop schema) {
      // Rebinding starts a fresh segment: position, elements, description and context are cleared,
      // and the tag is taken from the schema, or becomes null without one. PopulateElements, by
      // contrast, keeps the existing elements.
      this.schema = schema;

      this.position = 0;

      if (this.schema != null) {
        this.tag = this.schema.sYO();
      }
      else {
        this.tag = null;
      }

      this.elements.Clear();
      this.description = null;
      this.context = null;
    }

    public int GetPosition() {
      int result = this.position;
      return (result);
    }

    public void SetPosition(int position) {
      this.position = position;
    }

    public SchemaLoop GetSchema() {
      SchemaLoop result = this.schema;
      return (result);
    }

    // This method sets the schema and applies its element definitions
    public void PopulateElements(SchemaLoop schema) {
      this.schema = schema;

      // With no schema or no elements there is nothing to apply; the schema is still stored.
      if (this.schema == null || this.GetElementCount() <= 0) {
        return;
      }

      // Only indices present both in the element list and in the schema (schema.l()) receive a
      // definition. For example, 5 elements against 3 definitions updates elements 0 to 2.
      for (int index = 0; index < this.GetElementCount() && index < this.schema.l(); ++index) {
        this.GetElement(index).m(this.schema.J(index));
      }
    }

    public string GetTypeCode() {
      SchemaComponent component;
      string result;
      if (this.schema == null) {
        result = "";
      }
      else {
        component = this.schema.V();
        // A type code is returned only when schema.V() exists and its K() equals 2; every other
        // case gives an empty string, never null.
        if (component != null && component.K() == 2) {
          result = component.P();
        }
        else {
          result = "";
        }
      }
      return (result);
    }

    public string GetSegmentName() {
      string result;
      if (this.schema != null) {
        // The bound schema's name takes precedence over the raw tag; this name is used in every
        // exception thrown here.
        result = this.schema.P();
      }
      else {
        result = this.GetTag();
      }
      return (result);
    }

    public string GetTag() {
      string result = this.tag;
      return result;
    }

    public void SetTag(string tag) {
      this.tag = tag;
    }

    public string GetDescription() {
      string result = this.description;
      return (result);
    }

    public void SetDescription(string description) {
      this.description = description;
    }

    public EdiContext GetContext() {
      EdiContext result = this.context;
      return (result);
    }

    public void SetContext(EdiContext context) {
      this.context = context;
    }

    public bool IsComplete() {
      bool result = this.complete;
      return (result);
    }

    public void SetComplete(bool complete) {
      this.complete = complete;
    }

    public EdiElement FindElement(string name) {
      for (int index = 0; index < this.elements.Count; index++) {
        EdiElement element = (EdiElement) this.elements[index];
        // Each element is matched on either K() or E(), and the first match in list order wins;
        // null means no match.
        if (EdiExceptions.E(name, element.K()) || EdiExceptions.E(name, element.E())) {
          return element;
        }
      }
      return null;
    }

    public EdiElement GetElement(int index) {
      EdiElement result = (EdiElement) this.elements[index];
      return (result);
    }

    public int GetElementCount() {
      int result = this.elements.Count;
      return (result);
    }

    /**
     * This method returns the number of data elements that should be
     * serialized to the outbound stream.
     */
    public int GetLastFilledIndex() {
      // Counts down from the end while the trailing element is null, or has b() true and no
      // positive h(). With 5 elements where the last two qualify, the result is 3, so Render omits
      // those two and their delimiters.
      int count = this.GetElementCount();
      while (count > 0) {
        EdiElement element = this.GetElement(count - 1);
        bool empty = element == null || element.b() && !(element.h() > 0);
        if (!empty) {
          break;
        }
        --count;
      }
      return count;
    }

    public EdiElement GetLastElement() {
      EdiElement result;
      if (this.elements.Count > 0) {
        result = (EdiElement) this.elements[this.elements.Count - 1];
      }
      else {
        result = null;
      }
      return result;
    }

    /**
     * These are the element accessor methods.  Use them to get or set an arbitrary
     * element in the segment
     */
    public bool HasValue(int index) {
      bool result;
      // Out-of-range indices return false instead of throwing, unlike GetValue.
      if (!(index >= 0 && index < this.GetElementCount())) {
        result = false;
      }
      else {
        result = !EdiExceptions.K(this.GetElement(index).t());
      }
      return result;
    }

    public string GetValue(int index) {
      if (!(index >= 0 && index < this.GetElementCount())) {
        // Indices are 0-based here, and out-of-range ones throw rather than return null.
        throw EdiExceptions.V(this.GetSegmentName(), index);
      }
      string result = this.GetElement(index).t();
      return result;
    }

    public void SetNumericValue(int index, int value) {
      this.SetText(index, value.ToString());
    }

    public void SetText(int index, string text) {
      // May grow the list with filler elements before the value is checked, so a rejected call can
      // still leave the segment longer.
      EdiElement element = this.GetOrCreateElement(index);
      if (element == null) {
        throw EdiExceptions.V(this.GetSegmentName(), index);
      }
      // When element.m() is true, only a text accepted by EdiStrings.PS is stored, and only if the
      // element's b() is also true; any other text throws.
      if (!element.m()) {
        element.S(text);
      }
      else if (EdiStrings.PS(text) && element.b()) {
        element.S(text);
      }
      else {
        throw EdiExceptions.W(this.GetSegmentName(), index);
      }
    }

    public void SetComponent(int index, int component, string value) {
      EdiElement element = this.GetOrCreateElement(index);
      if (element != null) {
        // Throws when the element has a V() value and m() is false, before the component is
        // written.
        if (element.V() != null && !element.m()) {
          throw EdiExceptions.h(this.GetSegmentName(), index);
        }
        element.l(component, value);
      }
      else {
        throw EdiExceptions.V(this.GetSegmentName(), index);
      }
    }

    public void SetSubComponent(int index, int component, int subComponent, string value) {
      EdiElement element = this.GetOrCreateElement(index);
      if (element != null) {
        if (element.V() != null && !element.m()) {
          throw EdiExceptions.h(this.GetSegmentName(), index);
        }
        element.D(component, subComponent, value);
      }
      else {
        throw EdiExceptions.V(this.GetSegmentName(), index);
      }
    }

    /**
     * This method returns the column position where the specified element starts.
     * For index 0, or when the segment has no elements, the start of the segment
     * is returned.
     */
    public int GetStartOffset(int index) {
      // Index is a 1-based element position: index 3 reads element 2 of the list. Positions past
      // the end are clamped to the last element.
      int offset;
      if (index == 0 || this.elements.Count == 0) {
        offset = this.startOffset;
      }
      else {
        --index;

        if (this.elements.Count > index) {
          offset = ((EdiElement) this.elements[index]).PK();
        }
        else {
          offset = ((EdiElement) this.elements[this.elements.Count - 1]).PK();
        }
      }
      return offset;
    }

    /**
     * This method returns the column position where the specified element ends.
     * For index 0, or when the segment has no elements, the end of the segment
     * is returned.
     */
    public int GetEndOffset(int index) {
      int offset;
      if (index == 0 || this.elements.Count == 0) {
        offset = this.endOffset;
      }
      else {
        // Same 1-based mapping as GetStartOffset. Past the end, the last element's PP() plus the
        // length of its text is used. For example, with 2 elements, index 5 gives the last
        // element's PP() plus the length of its t() value.
        --index;

        if (this.elements.Count > index) {
          offset = ((EdiElement) this.elements[index]).PP();
        }
        else {
          offset = ((EdiElement) this.elements[this.elements.Count - 1]).PP() + this.GetLastElement().t().Length;
        }
      }
      return offset;
    }

    /**
     * This method returns the schema definition for the element at the
     * specified index.
     */
    public SchemaElement GetSchemaElement(int index) {
      SchemaElement result;
      if (this.schema == null) {
        result = null;
      }
      else {
        result = this.schema.J(index);
      }
      return result;
    }

    public void AddElement(EdiElement element) {
      // A missing name is generated from the tag and count + 1, computed before the Add, so it
      // equals the element's 1-based position.
      if (EdiExceptions.K(element.K())) {
        element.l(EdiExceptions.c(this.GetTag(), this.GetElementCount() + 1));
      }

      this.elements.Add(element);
    }

    public void AppendComponent(EdiCompositeElement component, bool ignoreEmpty) {
      if (this.elements.Count > 0) {
        EdiElement last = (EdiElement) this.elements[this.elements.Count - 1];
        // The component is skipped only if all four conditions hold. With no elements, nothing
        // happens.
        bool skip = last.b() && last.x() == 0 && ignoreEmpty && EdiStrings.PS(component.N());
        if (!skip) {
          last.K(component);
        }
      }
    }

    public void AddSubComponent(EdiCompositeElement subComponent) {
      if (this.elements.Count > 0) {
        EdiElement last = (EdiElement) this.elements[this.elements.Count - 1];
        EdiElementGroup group = last.F();
        // Sub-components attach to the last component of the last element's group; without such a
        // group the call does nothing.
        if (group != null && group.r() > 0) {
          EdiCompositeElement component = group.E(group.r() - 1);
          component.y(subComponent);
        }
      }
    }

    public void FinishLastElement() {
      if (this.elements.Count > 0) {
        EdiElement last = (EdiElement) this.elements[this.elements.Count - 1];
        last.PE();
      }
    }

    // Renders the last element and stores the generated text on it
    public void RenderLastElement(EdiDelimiters delimiters) {
      if (this.elements.Count > 0) {
        EdiElement last = (EdiElement) this.elements[this.elements.Count - 1];
        StringBuilder builder = new StringBuilder();
        // Renders in full mode and writes the text back onto the same element.
        last.r(delimiters, true, builder);
        last.S(builder.ToString());
      }
    }

    public void RenderLastComponent(EdiDelimiters delimiters) {
      if (this.elements.Count > 0) {
        EdiElement last = (EdiElement) this.elements[this.elements.Count - 1];
        EdiElementGroup group = last.F();
        if (group != null && group.r() > 0) {
          EdiCompositeElement component = group.E(group.r() - 1);
          StringBuilder builder = new StringBuilder();
          component.K(delimiters, true, builder);
          component.F(builder.ToString());
        }
      }
    }

    public void ResetCounters() {
      for (int index = 0; index < this.GetElementCount(); index++) {
        // Sets W(0) on every element; Render leaves each repeated element at its last repeat index
        // through W(repeat).
        this.GetElement(index).W(0);
      }
    }

    public void EnsureElementExists(int index) {
      if (this.GetOrCreateElement(index) == null) {
        throw EdiExceptions.V(this.GetSegmentName(), index);
      }
    }

    public override bool ContainsElementTag(string tag) {
      for (int index = 0; index < this.elements.Count; index++) {
        EdiElement element = (EdiElement) this.elements[index];
        if (EdiExceptions.E(tag, element.P())) {
          // Only the first element whose P() matches is considered: its z() decides the result,
          // and later elements are not checked.
          return !element.z();
        }
      }
      return false;
    }

    public override string ToString() {
      string result = this.GetSegmentName();
      return (result);
    }

    public void Render(EdiDelimiters delimiters, int startIndex, bool full, StringBuilder builder) {
      builder.Append(this.GetTag());
      // In full mode every element is written. Otherwise trailing elements counted off by
      // GetLastFilledIndex are dropped.
      int last = full ? this.GetElementCount() : this.GetLastFilledIndex();
      for (int index = startIndex; index < last; ++index) {
        // The first element written is preceded by delimiters.u() when that is set, otherwise by
        // delimiters.c(). Every later element is preceded by c(), and nothing is written when c()
        // is '\0'.
        if (index == startIndex && delimiters.u() != 0) {
          builder.Append(delimiters.u());
        }
        else if (delimiters.c() != '\0') {
          builder.Append(delimiters.c());
        }

        EdiElement element = this.GetElement(index);
        if (element != null) {
          // Full mode uses W() as the repeat count and otherwise h(). Repeats are separated by
          // delimiters.P(), with none after the last, and a count of 0 or less renders the element
          // once.
          int repeats = full ? element.W() : element.h();
          if (repeats > 0) {
            for (int repeat = 0; repeat < repeats; repeat++) {
              element.W(repeat);
              element.r(delimiters, full, builder);
              if (repeat < repeats - 1) {
                builder.Append(delimiters.P());
              }
            }
          }
          else {
            element.r(delimiters, full, builder);
          }
        }
      }

      // A '\0' terminator is omitted, so the caller appends its own.
      char terminator = delimiters.S();
      if (terminator != '\0') {
        builder.Append(terminator);
      }
    }

    public void ValidateSegment(IEdiValidationReport report, bool allowTrailingDelimiter) {
      if (this.schema == null || report == null) {
        return;
      }

      int count = this.GetElementCount();
      for (int index = 0; index < count; index++) {
        EdiElement element = this.GetElement(index);
        element.V(this, index + 1, report);
        // Checked only for the last element, and only when allowTrailingDelimiter is false and the
        // element has both z() and b(); it is reported as code 14 at position count.
        if (!allowTrailingDelimiter && index + 1 == count && element.z() && element.b()) {
          string message = "Segment has trailing delimiter.";
          report.H(14, message, this.GetPosition(), this.GetTag(), "000", "8", "6", count, this.GetStartOffset(count), this.GetEndOffset(count));
        }
      }

      // Only the first missing definition is checked. With 5 definitions and 3 elements,
      // schema.J(3) is tested and reported at position 4 with offsets for position 4.
      if (this.schema.l() > this.GetElementCount()) {
        SchemaElement missing = this.schema.J(this.GetElementCount());
        if (!missing.P()) {
          string message = "Data Element " + missing.W() + " is required, but it's missing.";
          report.H(10, message, this.GetPosition(), this.GetTag(), "000", "8", "1", this.GetElementCount() + 1, this.GetStartOffset(this.GetElementCount() + 1), this.GetEndOffset(this.GetElementCount() + 1));
        }
      }
    }

    /// <summary>
    /// Validates against a definition supplied by the caller rather than the bound schema, and,
    /// unlike ValidateSegment, also reports extra elements.
    /// </summary>
    public void ValidateElements(SchemaLoop definition, IEdiValidationReport report) {
      if (definition == null || report == null) {
        return;
      }

      for (int index = 0; index < this.GetElementCount(); index++) {
        EdiElement element = this.GetElement(index);
        element.J(definition.J(index), index + 1, this, report);
      }

      if (definition.l() > this.GetElementCount()) {
        SchemaElement missing = definition.J(this.GetElementCount());
        if (!missing.P()) {
          string message = "Data Element " + missing.W() + " is required, but it's missing.";
          report.H(10, message, this.GetPosition(), this.GetTag(), "000", "8", "1", this.GetElementCount() + 1, this.GetStartOffset(this.GetElementCount() + 1), this.GetEndOffset(this.GetElementCount() + 1));
        }
      }
      else if (definition.l() < this.GetElementCount()) {
        // Each element beyond the definition's length gets its own code 14 report at its 1-based
        // position.
        for (int index = definition.l(); index < this.GetElementCount(); index++) {
          EdiElement element = this.GetElement(index);
          string message = "Element " + element.K() + " is not defined in the schema, but is present.";
          report.H(14, message, this.GetPosition(), this.GetTag(), "000", "8", "13", index + 1, this.GetStartOffset(index + 1), this.GetEndOffset(index + 1));
        }
      }
    }

    public void BeginValidation(IEdiValidationReport report) {
      if (this.schema == null || report == null) {
        return;
      }

      // Schema-level checks run before the per-element ones, both using the segment's current
      // position and tag.
      this.schema.O(this, this.GetPosition(), this.GetTag(), 0, this.startOffset, this.endOffset, report);
      for (int index = 0; index < this.GetElementCount(); index++) {
        this.GetElement(index).P(this.GetPosition(), this.GetTag(), index + 1, report);
      }
    }

    public static void ValidateComposite(EdiSegment segment, IEdiValidationReport report, SchemaGroup definition, int position, EdiElementGroup group) {
      // Nothing is validated unless definition.i() holds and the report and group are present.
      bool valid = definition != null && report != null && group != null && definition.i();
      if (!valid) {
        return;
      }

      EdiCompositeElement component = null;
      // When definition.P() holds, an empty group, or a first component with K() true, skips the
      // whole composite.
      if (definition.P()) {
        if (!(group.r() > 0)) {
          return;
        }
        component = group.E(0);
        if (component.K()) {
          return;
        }
      }

      for (int index = 0; index < group.r(); index++) {
        component = group.E(index);
        SchemaElement componentDefinition = definition.F(index);
        if (componentDefinition != null) {
          if (componentDefinition.i()) {
            // Nested groups recurse with the 1-based component index as their position.
            EdiSegment.ValidateComposite(segment, report, (SchemaGroup)(object) componentDefinition, index + 1, (EdiElementGroup) component);
          }
          else {
            // Simple components are reported at the parent element's position; the component index
            // is passed separately.
            EdiSegment.ValidateSimpleElement(segment, report, (SchemaField)(object) componentDefinition, component.N(), position, index + 1);
          }
        }
        else {
          // A component with no definition is reported with code 0 rather than treated as an error
          // code.
          string message = "Component at " + Convert.ToString(index) + " is not required, but is present.";
          report.H(0, message, segment.GetPosition(), segment.GetTag(), "000", "8", "13", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
        }
      }

      // As with elements, only the first missing component definition is checked; it is reported
      // as code 13 at the parent position.
      if (definition.F() > group.r()) {
        SchemaElement missing = definition.F(group.r());
        if (!missing.P()) {
          string message = "Component " + missing.W() + " is required, but it's missing.";
          report.H(13, message, segment.GetPosition(), segment.GetTag(), "000", "8", "1", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
        }
      }
    }

    public static void ValidateSimpleElement(EdiSegment segment, IEdiValidationReport report, SchemaField definition, string value, int position, int componentIndex) {
      if (report == null || definition == null) {
        return;
      }

      string message;
      // A length failure reports "4" when the value is shorter than the minimum and "5" otherwise;
      // a null value counts as length 0.
      if (!EdiSegment.IsLengthValid(value, definition.h(), definition.sYY(), definition.P())) {
        message = "Value for field " + definition.W() + " has length (" + (value == null ? 0 : value.Length) + ") outside of range [" + definition.h() + "," + definition.sYY() + "].";
        report.H(11, message, segment.GetPosition(), segment.GetTag(), "000", "8", (value == null ? 0 : value.Length) < definition.h() ? "4" : "5", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
      }

      if (!definition.b(value)) {
        message = "Value for field " + definition.W() + " has value (" + value + ") not included in enumeration.";
        report.H(12, message, segment.GetPosition(), segment.GetTag(), "000", "8", "7", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
      }

      // Format checks run only on complete segments with a non-empty value and a type code above
      // 3; the enumeration check above runs regardless.
      bool checkFormat = segment.IsComplete() && value != null && value.Length > 0 && definition.r() > 3;
      if (!checkFormat) {
        return;
      }

      bool valid;
      int start, point;
      switch (definition.r()) {
      case 4:
      case 7:
        // An optional leading '-' is skipped. For "-12.5", start is 1 and point is 3. Without a
        // point, the text after the sign must pass EdiExceptions.t. With a point, type 4 always
        // fails, and type 7 needs both sides of the point to pass.
        start = value[0] == '-' ? 1 : 0;
        point = value.IndexOf('.');
        valid = (point >= 0 || EdiExceptions.t(EdiStrings.Pt(value, start))) && (point < 0 || definition.r() != 4 && EdiExceptions.t(EdiStrings.x(value, start, point)) && EdiExceptions.t(EdiStrings.Pt(value, point + 1)));
        if (!valid) {
          message = "Value for field " + definition.W() + " is an invalid  decimal numeric.";
          report.H(12, message, segment.GetPosition(), segment.GetTag(), "000", "8", "10", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
        }
        break;
      case 5:
        // Only lengths 6 and 8 are tried, with the two-digit or four-digit year pattern; a
        // 7-character value fails without parsing.
        valid = (value.Length == 6 || value.Length == 8) && EdiExceptions.t(value, value.Length == 6 ? "yyMMdd" : "yyyyMMdd");
        if (!valid) {
          message = "Value for field " + definition.W() + " is an invalid date.";
          report.H(12, message, segment.GetPosition(), segment.GetTag(), "000", "8", "8", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
        }
        break;
      case 6:
        // Lengths other than 4, 6, 7 or 8 fail at once, for example "12345". Otherwise the whole
        // value must pass EdiExceptions.t, and the two numbers taken from the start must not
        // exceed 23 and 59.
        valid = (value.Length == 4 || value.Length == 6 || value.Length == 7 || value.Length == 8) && (EdiExceptions.t(value) && EdiExceptions.E(EdiStrings.x(value, 0, 2)) <= 23) && !(EdiExceptions.E(EdiStrings.x(value, 2, 4)) > 59);
        if (!valid) {
          message = "Value for field " + definition.W() + " is an invalid time.";
          report.H(12, message, segment.GetPosition(), segment.GetTag(), "000", "8", "9", position, segment.GetStartOffset(position), segment.GetEndOffset(position));
        }
        break;
      }
    }

    private static bool IsLengthValid(string value, int minLength, int maxLength, bool optional) {
      if (value == null) {
        // A null value is valid only for optional fields. An empty value passes when the field is
        // optional, and otherwise only if the minimum is 0.
        return optional;
      }
      if (value.Length <= 0 && optional) {
        return true;
      }
      if (value.Length < minLength) {
        return false;
      }
      // A maximum of 0 or less means no upper bound. With min 2 and max 4, "abcde" fails.
      if (maxLength > 0 && value.Length > maxLength) {
        return false;
      }
      return true;
    }

    private EdiElement GetOrCreateElement(int index) {
      int count = this.elements.Count;
      EdiElement element = null;
      // Reuses an existing non-null slot. A null slot inside the list is replaced in place through
      // elements.m.
      if (index < count) {
        element = (EdiElement) this.elements[index];
      }
      if (element == null) {
        EdiElement created = new EdiElement();
        this.InitializeElement(index, created);
        if (index < count) {
          this.elements.m(created, index);
        }
        else {
          // Indices past the end are padded so list index equals position. With 2 elements and
          // index 4, fillers go at 2 and 3 and the new element at 4, each given its schema
          // definition.
          for (int filler = count; filler < index; filler++) {
            EdiElement empty = new EdiElement();
            this.InitializeElement(filler, empty);
            this.elements.Add(empty);
          }
          this.elements.Add(created);
        }
        element = (EdiElement) this.elements[index];
      }
      return element;
    }

    private int position;
    private string tag;
    private SchemaLoop schema;
    private string description;
    private EdiContext context;
    private int startOffset;
    private int endOffset;
    private CertificateStore elements = new CertificateStore();
    private bool complete = false;

    // Applies the schema definition for the given position to the element
    private void InitializeElement(int index, EdiElement element) {
      // Without a bound schema the element keeps its defaults.
      if (this.schema != null) {
        SchemaElement definition = this.schema.J(index);
        element.b(definition);
      }
    }
  }
}
