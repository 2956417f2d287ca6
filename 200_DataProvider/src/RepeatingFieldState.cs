namespace DataProvider {
  using System;
  using System.Collections.Generic;

  // Holds the repetitions of a field, each with its value and its components.
  internal sealed class RepeatingFieldState : NullEdiFilter {
    public RepeatingFieldState() {
      schema_ = null;
      repeatCount_ = 0;
      repeatNum_ = 1;
      current_ = 0;

      /* must at least have one empty entry */
      ComponentCollection sfield = new ComponentCollection();
      // sfields_ and values_ are kept in parallel, one entry per repetition. Indexing by current_
      // needs entry 0 to exist from the start.
      sfields_.Add(sfield);
      values_.Add("");
      lb_ = false;
    }

    public RepeatingFieldState(int off, int len) : this() {
      off_ = off;
      len_ = len;
    }

    public void Begin(SchemaNode3 schema) {
      BeginWith(schema, "");
    }

    public void BeginWith(SchemaNode3 schema, string rhs) {
      repeatCount_ = 0;
      repeatNum_ = 1;
      current_ = 0;
      schema_ = schema;
      if (schema_ != null) {
        lname_ = schema_.GetName();
        rname_ = schema_.GetValue();
      } else {
        lname_ = "";
        rname_ = "";
      }

      // Both lists are reset to a single repetition so they stay the same length as repeatNum_,
      // which is 1.
      sfields_.Clear();
      /* must at least have one empty entry */
      ComponentCollection sfield = new ComponentCollection();
      sfields_.Add(sfield);

      /* fields holds the data for the current index of this repeat
       * initialize it to the provided value
       */
      values_.Clear();
      values_.Add(rhs);
    }

    public string ResolveValue() {
      string name;
      /* Use schema field/elt name if corresponding */
      if (lb_ && rname_.Length > 0) {
        name = rname_;
      } else {
        name = lname_;
      }

      return name;
    }

    public string GetText() {
      string name;
      /* Use schema field/elt name if corresponding */
      if (lb_ && GetParticle() != null) {
        /* Use schema field/elt tag even if it's empty */
        name = GetParticle().GetName();
      } else if (!StringHelper.yC(lname_)) {
        name = lname_;
      } else {
        name = rname_;
      }

      return name;
    }

    public void SetName(string name) {
      lname_ = name;
    }

    public string GetDefaultValue() {
      return rname_;
    }

    public ComponentCollection GetPath() {
      ComponentCollection sfield = (ComponentCollection)sfields_[GetCurrentIndex()];
      return sfield;
    }

    /// <summary>
    /// The flag is passed down to every component of every repetition, not only the current one.
    /// </summary>
    public void SetNilled(bool lb) {
      lb_ = lb;

      for (int j = 0; j < sfields_.Count; j++) {
        ComponentCollection sfield = (ComponentCollection)sfields_[j];
        for (int i = 0; i < sfield.GetText(); i++) {
          sfield.GetAt(i).SetUseDefault(lb_);
        }
      }
    }

    public string CurrentValue() {
      string s = values_[GetCurrentIndex()];
      return s;
    }

    public void SetCurrentValue(string val) {
      /* Make sure a "" value is never null */
      if (val == null) {
        val = "";
      }

      values_[GetCurrentIndex()] = val;
    }

    public char IsEnabled() {
      string val = CurrentValue();
      /* If the string is not empty, it returns the first character. */
      char c;
      if (val != null && val.Length > 0) {
        // An empty value gives '\0'.
        c = val[0];
      } else {
        c = (char)'\0';
      }

      return c;
    }

    /**
     * Get the integer value of this field.
     */
    public int GetCurrentInt() {
      int val = EdiHelpers.ParseInt(CurrentValue());
      return val;
    }

    public string GetValueText() {
      /* Get the value at the current index */
      string s = CurrentValue();
      return s;
    }

    /**
     * Retrieves the value of the subfield at the given index.
     * @param idx the 0-origin subfield index
     * @return the subfield value
     */
    public string GetValueAt(int idx) {
      if (!(idx >= 0 && idx < GetGroupCount())) {
        throw EdiHelpers.MissingComponentError(ResolveValue(), idx);
      }

      string val = GetItemAt(idx).GetPath();

      return val;
    }

    public void SetValueAt(int idx, string val) {
      /* Delegate this to the ComponentCollection object - it's going to be the one populated at this index */
      if (!(idx >= 0 && idx < GetMaxComponents())) {
        throw EdiHelpers.MissingComponentError(ResolveValue(), idx);
      }

      GetOrCreateComponent(idx).SetName(val);
    }

    /**
     * Set a sub field repetition value
     * @param idx the 0-origin sub-field index
     * @param rep The 0-origin sub-field repetition
     * @param val the value
     */
    public void SetPartAt(int idx, int rep, string val) {
      /* Delegate this to the ComponentCollection object - it's going to be the one
       * populated at this index
       */
      if (!(idx >= 0 && idx < GetMaxComponents())) {
        throw EdiHelpers.MissingComponentError(ResolveValue(), idx);
      }

      GetOrCreateComponent(idx).SetChildValue(rep, val);
    }

    public SchemaNode3 GetParticle() {
      SchemaNode3 schema = schema_;
      return schema;
    }

    public void Attach(SchemaNode3 e) {
      schema_ = e;
      /* If a schema exists, use this to populate default names of this field's subfields */
      if (schema_ != null) {
        lname_ = schema_.GetName();
        rname_ = schema_.GetValue();
        if (schema_.IsComposite()) {
          CompositeSchemaNode schema_as_comp = (CompositeSchemaNode)schema_;
          int numReps = values_.Count;
          for (int rn = 0; rn < numReps; rn++) {
            ComponentCollection sfields = (ComponentCollection)sfields_[rn];
            for (int idx = 0; idx < sfields.GetText(); idx++) {
              sfields.GetAt(idx).SetSchema(schema_as_comp.GetChild(idx));
            }
          }
        }
      }
    }

    public int GetExtraRepetitions() {
      // A single repetition reports 0, not 1. Only a field that really repeats reports its count.
      int rptCount = repeatNum_ > 1 ? repeatNum_ : 0;
      return rptCount;
    }

    public int GetTrimmedCount() {
      int count = repeatNum_;
      int currentRepeatNum = GetCurrentIndex();

      // Walks back from the last repetition and stops at the first one with content. A repetition
      // counts as empty when it is composite with no filled components, or simple with an empty
      // value. Example: with 3 repetitions where only the first has content, the result is 1. If
      // all are empty, the result is 0.
      while (count > 0) {
        SetCurrentIndex(count - 1);
        // This tests the last repetition that is still counted, not the one at the caller's
        // current index.
        if (!((!HasComplexContent() || CountFilled() <= 0) && (HasComplexContent() || IsEmptyValue()))) {
          break;
        }

        count--;
      }

      /* Restore Field to previous repetition */
      SetCurrentIndex(currentRepeatNum);
      int result = count;

      return result;
    }

    public int GetCurrentIndex() {
      int index = current_;
      return index;
    }

    public void SetCurrentIndex(int idx) {
      // The index must stay inside the existing repetitions, so call AddRepetition before
      // selecting a new one.
      if (!(idx >= 0 && idx < repeatNum_)) {
        throw new ArchiveException(1022, "Invalid repeat index value.");
      }

      current_ = idx;
      /* must reset any existing rep index info */
      repeatCount_ = 0;
    }

    /**
     * Determines whether this field is composite.
     *
     * @return true if the field has subfields
     */
    public bool HasComplexContent() {
      bool is_comp;
      if (schema_ != null) {
        is_comp = schema_.IsComposite();
      } else {
        is_comp = (GetGroupCount() > 0);
      }

      return is_comp;
    }

    /**
     * Get the sub field at the given index. Index is 0-based
     *
     * @param idx 0-origin field index
     * @return the subfield object, or null if there is none at that index
     */

    public EdiElement2 GetItemAt(int idx) {
      ComponentCollection sfield = this.GetPath();
      if (sfield.GetText() <= idx) {
        return null;
      }

      EdiElement2 subfield = sfield.GetAt(idx);
      return subfield;
    }

    public int GetGroupCount() {
      int subfield_count = this.GetPath().GetText();
      return subfield_count;
    }

    /**
     * Returns the number of usable subfields of this field (excludes
     * empty trailing subfields).
     * @return the number of usable subfields
     */
    public int CountFilled() {
      int subfield_count = GetGroupCount();
      // Trailing components are dropped only while they are empty and either the schema allows
      // empty trailers or the component is optional. A required empty component stops the trim, so
      // it is still written.
      while (subfield_count > 0) {
        EdiElement2 subfield = GetItemAt(subfield_count - 1);
        if (!(subfield.IsEmpty() && (AllowsEmpty() || subfield.IsOptional()))) {
          break;
        }

        subfield_count--;
      }

      int result = subfield_count;
      return result;
    }

    /**
     * Determines if the schema for this field allows empty trailing subfields.
     * @return true if allowed or if schema_ is null
     */
    public bool AllowsEmpty() {
      bool trailers = schema_ == null || schema_.GetPath();
      return trailers;
    }

    /**
     * Checks whether the value of the current repetition is empty.
     *
     * @return true if the value is empty
     */
    public bool IsEmptyValue() {
      bool space = EdiHelpers.IsEmpty(CurrentValue());
      return space;
    }

    public override bool IsKnownOption(string rhs) {
      /* for each child subfield... */
      for (int i = 0; i < GetGroupCount(); i++) {
        EdiElement2 sfield = GetItemAt(i);
        /* if the content is the same... */
        if (EdiHelpers.EqualsIgnoreCaseInvariant(rhs, sfield.GetText())) {
          return !sfield.IsEmpty();
        }
      }

      return false;
    }

    public int GetMinOccurs() {
      int offset = off_;
      return offset;
    }

    public int GetMaxOccurs() {
      int length = len_;
      return length;
    }

    /// <summary>
    /// The new repetition becomes current: current_ is set to repeatNum_ - 1.
    /// </summary>
    public void AddRepetition() {
      ComponentCollection sfield = new ComponentCollection();
      sfields_.Add(sfield);
      values_.Add("");
      /* update count */
      repeatNum_++;
      /* update "current" */
      current_ = repeatNum_ - 1;
    }

    /// <summary>
    /// Only the last repetition is removed; current_ steps back only when it was on it. At count 1
    /// nothing is removed, so the constructor's rule of one entry still holds.
    /// </summary>
    public void RemoveRepetition() {
      if (repeatNum_ > 1) {
        sfields_.RemoveAtIndex(sfields_.Count - 1);
        values_.RemoveAt(values_.Count - 1);
        /* update count */
        repeatNum_--;
        /* update "current" */
        if (current_ >= repeatNum_)
          current_ = repeatNum_ - 1;
      }
    }

    public void AddItem(EdiElement2 sf) {
      ComponentCollection sfield = this.GetPath();
      int idx = sfield.GetText();

      /* Set the subfield schema reference corresponding to the index of the added field */
      if (!(sf.GetIsDirectory() != null || schema_ == null)) {
        if (schema_.IsComposite()) {
          CompositeSchemaNode schema_as_comp = (CompositeSchemaNode)schema_;
          sf.SetSchema(schema_as_comp.GetChild(idx));
        } else {
          string msg = "Schema says element " + ResolveValue() + " is simple, but document contains composites.";
          throw new ArchiveException(1099, msg);
        }
      }

      /* Add the subfield to object */
      sfield.Add(sf);
    }

    public void WriteTo(DelimiterSet enc, bool lb, System.Text.StringBuilder rs) {
      if (!HasComplexContent()) {
        // A simple field is written unless it is empty and empty trailers are allowed. An empty
        // field where empties are not allowed is still formatted.
        if (!(AllowsEmpty() == true && IsEmptyValue())) {
          SyntaxBase.FormatField((SimpleNode)schema_, this.CurrentValue(), enc, rs);
        }
      } else {
        /* Write all subfields
         * lb determines whether to trim subfields.
         */
        int subfield_count = lb ? GetGroupCount() : CountFilled();
        for (int idx = 0; idx < subfield_count; idx++) {
          GetItemAt(idx).Write(enc, lb, rs);
          // Separators go only between components, so N components produce N-1 separators.
          if (idx < subfield_count - 1) {
            rs.Append(enc.GetComponentSeparator());
          }
        }
      }
    }

    public void Validate(EdiLoop ps, int idx, ErrorSink sc) {
      if (!(schema_ == null || sc == null)) {
        /* Check repeated field maximum */
        if (repeatNum_ > schema_.GetMaxOccurs()) {
          string msg = "Field " + ResolveValue() + " has " + repeatNum_ + " repetitions, but schema only allows " + schema_.GetMaxOccurs() + ".";
          sc.X(32, msg, ps.GetCurrentIndex(), ps.GetName(), "000", "8", "12", idx, ps.GetStartLine(idx), ps.GetStartOffset(idx));
        }

        /* validate each repetition */
        for (int rep = 0; rep < repeatNum_; rep++) {
          SetCurrentIndex(rep);
          if (HasComplexContent()) {
            ValidateComposite(ps, idx, sc);
          } else {
            EdiLoop.ValidateElement(ps, sc, (SimpleNode)schema_, this.CurrentValue(), idx, 0);
          }
        }

        /* restore repetition to default */
        SetCurrentIndex(0);
      }
    }

    public void ValidateWith(SchemaNode3 schema, int idx, EdiLoop ps, ErrorSink sc) {
      if (!(schema == null || sc == null)) {
        /* Check repeated field maximum */
        if (repeatNum_ > schema.GetMaxOccurs()) {
          string msg = "Field " + ResolveValue() + " has " + repeatNum_ + " repetitions, but schema only allows " + schema.GetMaxOccurs() + ".";
          sc.X(32, msg, ps.GetCurrentIndex(), ps.GetName(), "000", "8", "12", idx, ps.GetStartLine(idx), ps.GetStartOffset(idx));
        }

        /* validate each repetition */
        for (int rep = 0; rep < repeatNum_; rep++) {
          SetCurrentIndex(rep);
          if (!(schema.IsComposite() == false)) {
            EdiLoop.ValidateComponents(ps, sc, (CompositeSchemaNode)schema, idx, GetComponentsForValidation());
          } else {
            EdiLoop.ValidateElement(ps, sc, (SimpleNode)schema, this.CurrentValue(), idx, 0);
          }
        }

        /* restore repetition to default */
        SetCurrentIndex(0);
      }
    }

    public void ProcessElements(int rn, string pt, int ln, ErrorSink sc) {
      if (schema_ != null && sc != null) {
        if (HasComplexContent()) {
          CompositeSchemaNode schema_as_comp = (CompositeSchemaNode)schema_;
          for (int idx = 0; idx < repeatNum_; idx++) {
            SetCurrentIndex(idx);
            schema_as_comp.WriteParts(this, rn, pt, ln, off_, len_, sc);
          }

          /* restore repetition to default */
          SetCurrentIndex(0);
        }
      }
    }

    private EdiElement2 GetOrCreateComponent(int idx) {
      ComponentCollection sfield = this.GetPath();
      CompositeSchemaNode schema_as_comp = (CompositeSchemaNode)schema_;
      int numSubFields = sfield.GetText();
      EdiElement2 subfield = null;
      // An existing component at idx is reused. A null slot or a missing index gets a new
      // component.
      if (idx < numSubFields) {
        subfield = sfield.GetAt(idx);
      }

      if (subfield == null) {
        subfield = new EdiElement2();
        ApplyComponentSchema(subfield, schema_as_comp, idx);
        if (idx < numSubFields) {
          sfield.SetAt(subfield, idx);
        } else if (idx == numSubFields) {
          sfield.Add(subfield);
        } else if (idx > numSubFields) {
          // Gaps before idx are filled with empty components that carry the schema, so positions
          // keep matching the schema's children. Example: with 2 components and idx 4, positions 2
          // and 3 get empty ones and the new component goes at 4.
          for (int i = numSubFields; i < idx; ++i) {
            EdiElement2 shim = new EdiElement2();
            ApplyComponentSchema(shim, schema_as_comp, i);
            sfield.Add(shim);
          }

          sfield.Add(subfield);
        }

        subfield = sfield.GetAt(idx);
      }

      EdiElement2 result = subfield;
      return result;
    }

    private int GetMaxComponents() {
      int result;
      if (schema_ == null) {
        // With no schema there is no component limit, so this large value lets any index through
        // the bounds check.
        result = 999999999;
      } else {
        // This cast assumes the schema is composite. A simple schema makes the cast throw.
        result = ((CompositeSchemaNode)schema_).GetValue();
      }

      return result;
    }

    private void ApplyComponentSchema(EdiElement2 sf, CompositeSchemaNode csch, int idx) {
      if (csch != null) {
        sf.Initialize(csch.GetChild(idx));
      }
    }

    private void ValidateComposite(EdiLoop ps, int idx, ErrorSink sc) {
      EnsureComponents();

      if (sc == null) {
        return; /* Don't validate if no error checking */
      } else {
        EdiElement2 sfield = null;
        if (AllowsEmpty()) {
          /* An empty composite needs no further checks */
          if (GetGroupCount() <= 0) {
            return;
          }

          sfield = GetItemAt(0);
          if (sfield.IsEmpty()) {
            return;
          }
        }

        /* Validate each component of a composite field */
        for (int i = 0; i < GetGroupCount(); ++i) {
          sfield = GetItemAt(i);
          // Component numbers in reports start at 1.
          sfield.Validate(ps, i + 1, sc); /* i+1 == component number */
        }

        if (schema_ != null) {
          CompositeSchemaNode schema_as_comp = (CompositeSchemaNode)schema_;
          int rn = schema_as_comp.GetValue();
          // Only the first missing component is checked, at position GetGroupCount(). Required
          // components after it are not reported.
          if (rn > GetGroupCount()) {
            SchemaNode3 csf = schema_as_comp.GetChild(GetGroupCount());
            /* report the first missing component unless the schema allows it to be left out */
            if (!csf.GetPath()) {
              string msg = "Component " + csf.GetName() + " is required, but it's missing.";
              this.ReportError(sc, 13, msg, ps, "1", idx, off_, len_);
            }
          }
        }
      }
    }

    private void ReportError(ErrorSink sc, int errID, string reason, EdiLoop ps, string compIdx, int fn, int off, int len) {
      sc.X(errID, reason, ps.GetCurrentIndex(), ps.GetName(), "000", "8", compIdx, fn, off, len);
    }

    private ComponentCollection GetComponentsForValidation() {
      ComponentCollection sample = null;
      try {
        sample = this.GetPath();
      } catch (Exception) {
      }

      /* If the current repetition has a value but no subfields, create a subfield from CurrentValue() */
      if (!(sample == null || sample.GetText() > 0 || EdiHelpers.IsEmpty(this.CurrentValue()))) {
        EdiElement2 subField = new EdiElement2();
        subField.SetName(this.CurrentValue());
        sample.Add(subField);
      }

      ComponentCollection result = sample;
      return result;
    }

    private void EnsureComponents() {
      /* Make sure every repetition with a value has at least one subfield */

      if (!HasComplexContent()) {
        return;
      } else {
        CompositeSchemaNode schema_as_comp = (CompositeSchemaNode)GetParticle();

        /* assume all repetitions have the same schema */
        SchemaNode3 sBase = schema_as_comp.GetChild(0);

        int numReps = values_.Count;

        /* For each repetition... */
        for (int rn = 0; rn < numReps; ++rn) {
          /* If there is no ComponentCollection, create one */
          while (sfields_.Count <= rn) {
            sfields_.Add(new ComponentCollection());
          }

          /* If the repetition has a value but no subfields, create a subfield from that value */
          ComponentCollection sample = (ComponentCollection)sfields_[rn];
          if (!(sample.GetText() > 0 || EdiHelpers.IsEmpty(values_[rn]))) {
            EdiElement2 subField = new EdiElement2();
            subField.SetName(values_[rn]);
            subField.SetSchema(sBase);
            sample.Add(subField);
          }
        }
      }
    }

    public override object Clone() {
      /* initialize to the same stuff... */
      RepeatingFieldState obj = new RepeatingFieldState();
      obj.schema_ = schema_;
      obj.lname_ = lname_;
      obj.rname_ = rname_;
      obj.off_ = off_;
      obj.len_ = len_;
      // This runs while the clone holds only its one empty repetition, so only the flag itself
      // matters for the data copied next.
      obj.SetNilled(lb_);

      // Every repetition is copied, with its value and copies of its components.
      obj.sfields_.Clear();
      obj.values_.Clear();
      for (int rn = 0; rn < repeatNum_; rn++) {
        ComponentCollection src = (ComponentCollection)sfields_[rn];
        ComponentCollection sfield = new ComponentCollection();
        for (int i = 0; i < src.GetText(); i++) {
          EdiElement2 subField = src.GetAt(i);
          sfield.Add(subField == null ? null : (EdiElement2)subField.Clone());
        }
        obj.sfields_.Add(sfield);
        obj.values_.Add(values_[rn]);
      }
      obj.repeatNum_ = repeatNum_;
      obj.current_ = current_;

      object result = obj;
      return result;
    }

    private int repeatCount_;

    /* number of repetitions */
    private int repeatNum_;

    /* stores the index of the current repetition */
    private int current_;

    /* offset and length of the field */
    private int off_;
    private int len_;
    private bool lb_;

    private SchemaNode3 schema_;
    private string lname_ = "";
    private string rname_ = "";

    /* values of the repetitions */
    private IList<string> values_ = new List<string>();

    /* subfields of each repetition @see ComponentCollection */
    private ItemList sfields_ = new ItemList();
  }
}
