/*
 * Holds one segment as parsed or built: its tag, an ordered element list, an optional
 * SegmentDefinition, a value, an annotation and the line and column where it starts. Parsing code
 * appends with AddElement and then calls the Add, Clear and Format methods, which act on the last
 * element, so those calls must follow the AddElement they belong to. The index-based setters go
 * through GetOrCreateElement, which pads the list up to the requested index. WriteTo turns the
 * elements back into delimited text. The Validate methods and BeginValidation report through
 * IRecordTransformer.TransformRecord, using 1-based element positions that GetLineNumber and
 * GetColumnNumber map to source locations.
 */
using System;
using System.Text;

namespace QueryRewriting
{
    /// <summary>
    /// EDINodeContext provides access to the current contextual information
    /// about a node in an EDI message set.  It provides the associated hierarchical
    /// node definition object, its sequence in the output, and other pertinent
    /// details.
    /// </summary>
    internal sealed class SegmentInstance: EdiNode
    {
        /// <summary>
        /// Passed as the index argument of every TransformRecord call made here; AttachDefinition
        /// resets it to 0.
        /// </summary>
        private int currentIndex;
        private string tag;
        private SegmentDefinition definition;
        private string value;
        private PgpException annotation;
        /// <summary>
        /// GetLineNumber and GetColumnNumber fall back to these for position 0 or an empty segment,
        /// and BeginValidation passes them on.
        /// </summary>
        private int startLine;
        private int startColumn;
        /// <summary>
        /// Holds EdiElement objects by 0-based index; the reports use index plus 1.
        /// </summary>
        private ObjectList2 elements = new ObjectList2();
        /// <summary>
        /// Read by ValidateSimpleElement, which runs its data type checks only while this is true.
        /// </summary>
        private bool modified = false;
       
        public SegmentInstance()
        {
            definition = null;
            currentIndex = 0;
            startLine = 0;
            startColumn = 0;
            annotation = null;
        }

        public SegmentInstance(int d, int e)
            : this()
        {
            startLine = d;
            startColumn = e;
        }

        /// <summary>
        /// Prepares the instance for reuse: it copies the tag from the definition, or sets it to
        /// null without one, and drops all elements, the value and the annotation. ApplyDefinition,
        /// unlike this, keeps the elements.
        /// </summary>
        public void AttachDefinition(SegmentDefinition d)
        {
            definition = d;
            currentIndex = 0;
            if (definition != null)
            {
                tag = definition.GetTag();
            }
            else
            {
                tag = null;
            }
            this.elements.Clear();
            this.value = null;
            annotation = null;
        }

        public ObjectList2 GetElements()
        {
            return this.elements;
        }

        public int GetCurrentIndex()
        {
            return currentIndex;
        }

        public void SetCurrentIndex(int d)
        {
            currentIndex = d;
        }

        public SegmentDefinition GetDefinition()
        {
            return definition;
        }

        public void ApplyDefinition(SegmentDefinition d)
        {
            definition = d;
            if (definition == null)
            {
                return;
            }
            // Only indices present on both sides get J(definition.c(i)); with 5 definition entries
            // and 3 elements, indices 0 to 2 are updated and nothing is added.
            if (this.GetElementCount() > 0)
            {
                for (int i = 0; i < definition.N(); i++)
                {
                    if (i >= this.GetElementCount())
                    {
                        break;
                    }
                    this.GetElement(i).J(definition.c(i));
                }
            }
        }

        public string GetLoopName()
        {
            if (definition == null)
            {
                return "";
            }
            // The cast relies on SegmentDefinition deriving from SchemaNode; a name is returned
            // only when the parent has kind 2.
            SchemaNode currentHierarchyNode = ((SchemaNode)definition).GetParent();
            if ((currentHierarchyNode != null) && (currentHierarchyNode.GetKind() == 2))
            {
                return currentHierarchyNode.GetName();
            }
            return "";
        }

        public string GetDisplayName()
        {
            if (definition != null)
            {
                return definition.GetName();
            }
            // Without a definition the tag is used, so error messages still name the segment.
            return this.GetTag();
        }

        public string GetTag()
        {
            return tag;
        }

        public void SetTag(string d)
        {
            tag = d;
        }

        public string GetValue()
        {
            return this.value;
        }

        public void SetValue(string d)
        {
            this.value = d;
        }

        public PgpException GetAnnotation()
        {
            return annotation;
        }

        public void SetAnnotation(PgpException d)
        {
            annotation = d;
        }

        public bool IsModified()
        {
            return modified;
        }

        public void SetModified(bool d)
        {
            modified = d;
        }

        public EdiElement FindElement(string d)
        {
            for (int i = 0; i < this.elements.Count; i++)
            {
                EdiElement s = (EdiElement)this.elements[i];
                // Returns the first element whose U() or G() matches d under EdiStringHelper.c, or
                // null when none matches.
                if (EdiStringHelper.c(d, s.U()) || EdiStringHelper.c(d, s.G()))
                {
                    return s;
                }
            }
            return null;
        }

        public EdiElement GetElement(int d)
        {
            return (EdiElement)this.elements[d];
        }

        public int GetElementCount()
        {
            return this.elements.Count;
        }

        public int CountUsedElements()
        {
            // Counts down from the end past elements that are null, or whose UM() is true with
            // UQ() of 0 or below, and stops at the first element that fails that test. Example: 5
            // elements where only the last two pass the test gives 3; an empty list gives 0.
            int count = this.GetElementCount();
            while (count > 0)
            {
                EdiElement currSeg = this.GetElement(count - 1);
                if ((currSeg != null) && (!currSeg.UM() || (currSeg.UQ() > 0)))
                {
                    break;
                }
                count--;
            }
            return count;
        }

        public EdiElement GetLastElement()
        {
            if (this.elements.Count > 0)
            {
                return (EdiElement)this.elements[this.elements.Count - 1];
            }
            return null;
        }

        public bool IsElementPresent(int d)
        {
            // Out-of-range positions, negative ones included, count as absent; otherwise the
            // element is present when EdiStringHelper.p returns false for its k() value.
            if ((d < 0) || (d >= this.GetElementCount()))
            {
                return false;
            }
            return !EdiStringHelper.p(this.GetElement(d).k());
        }

        public string GetValueAt(int d)
        {
            // Throws the exception built by EdiStringHelper.l rather than returning null, so
            // callers such as the envelope getters fail on a short segment.
            if ((d < 0) || (d >= this.GetElementCount()))
            {
                throw EdiStringHelper.l(this.GetDisplayName(), d);
            }
            return this.GetElement(d).k();
        }

        public void SetNumericValue(int d, int e)
        {
            // The number becomes text through string concatenation, so 42 is stored as "42".
            this.SetElementValue(d, "" + e);
        }

        public void SetElementValue(int d, string e)
        {
            // Positions past the end are created, so a setter can grow the list.
            EdiElement s = this.GetOrCreateElement(d);
            if (s == null)
            {
                throw EdiStringHelper.l(this.GetDisplayName(), d);
            }
            // When Ua() is false the value is stored as given; when it is true, the value is
            // accepted only if StringHelper2.Ha(e) and the element's UM() both hold, and otherwise
            // the exception from EdiStringHelper.H is thrown.
            if (!s.Ua())
            {
                s.Y(e);
                return;
            }
            if (StringHelper2.Ha(e) && s.UM())
            {
                s.Y(e);
                return;
            }
            throw EdiStringHelper.H(this.GetDisplayName(), d);
        }

        public void SetComponentValue(int d, int e, string h)
        {
            EdiElement s = this.GetOrCreateElement(d);
            if (s != null)
            {
                // An element with a non-null p() and Ua() false refuses the write with the
                // exception from EdiStringHelper.U; otherwise N(e, h) is called.
                if ((s.p() != null) && !s.Ua())
                {
                    throw EdiStringHelper.U(this.GetDisplayName(), d);
                }
                s.N(e, h);
            }
            else
            {
                throw EdiStringHelper.l(this.GetDisplayName(), d);
            }
        }

        public void SetSubcomponentValue(int d, int e, int h, string o)
        {
            EdiElement s = this.GetOrCreateElement(d);
            if (s != null)
            {
                // Same check as in SetComponentValue before U(e, h, o) is called.
                if ((s.p() != null) && !s.Ua())
                {
                    throw EdiStringHelper.U(this.GetDisplayName(), d);
                }
                s.U(e, h, o);
            }
            else
            {
                throw EdiStringHelper.l(this.GetDisplayName(), d);
            }
        }

        public int GetLineNumber(int d)
        {
            // d is a 1-based element position: 0 or an empty segment gives the start line, and
            // position 1 reads index 0. Past the end, the last element's Uc() is used; with 3
            // elements, position 5 reads index 2.
            if ((d == 0) || (this.elements.Count == 0))
            {
                return startLine;
            }
            d--;
            if (this.elements.Count <= d)
            {
                return ((EdiElement)this.elements[this.elements.Count - 1]).Uc();
            }
            return ((EdiElement)this.elements[d]).Uc();
        }

        public int GetColumnNumber(int d)
        {
            if ((d == 0) || (this.elements.Count == 0))
            {
                return startColumn;
            }
            d--;
            if (this.elements.Count <= d)
            {
                // Past the end, the column is the last element's Uk() plus the length of its k()
                // text; Uk() 10 with k() "ABC" gives 13.
                return ((EdiElement)this.elements[this.elements.Count - 1]).Uk() + this.GetLastElement().k().Length;
            }
            return ((EdiElement)this.elements[d]).Uk();
        }

        public ElementDefinition GetElementDefinition(int d)
        {
            // Returns null without a definition; otherwise definition.c(d) with the 0-based index.
            if (definition == null)
            {
                return null;
            }
            return definition.c(d);
        }

        public void AddElement(EdiElement d)
        {
            // An element whose U() is empty gets a value built by EdiStringHelper.Y from the
            // segment tag and its 1-based position, computed before the add; the third element
            // added gets 3.
            if (EdiStringHelper.p(d.U()))
            {
                d.N(EdiStringHelper.Y(this.GetTag(), this.GetElementCount() + 1));
            }
            this.elements.Add((object)d);
        }

        public void AddComponent(Component d, bool e)
        {
            // A component that arrives before any element is dropped without an error.
            if (this.elements.Count <= 0)
            {
                return;
            }
            EdiElement s = (EdiElement)this.elements[this.elements.Count - 1];
            // Skipped when the last element's UM() holds, its UH() is 0, e is true and
            // StringHelper2.Ha is true for the component's k(); every other component goes to
            // t(d).
            if (s.UM() && (s.UH() == 0) && e && StringHelper2.Ha(d.k()))
            {
                return;
            }
            s.t(d);
        }

        public void AddSubcomponent(Component d)
        {
            if (this.elements.Count <= 0)
            {
                return;
            }
            EdiElement s = (EdiElement)this.elements[this.elements.Count - 1];
            ComponentList bs = s.l();
            // Attaches to the last component of the last element; if l() is null or empty, d is
            // dropped.
            if ((bs != null) && (bs.F() > 0))
            {
                Component als = bs.A(bs.F() - 1);
                als.J(d);
            }
        }

        public void ClearLastElement()
        {
            if (this.elements.Count <= 0)
            {
                return;
            }
            EdiElement s = (EdiElement)this.elements[this.elements.Count - 1];
            s.UT();
        }

        public void FormatLastElement(EdiDelimiters d)
        {
            if (this.elements.Count <= 0)
            {
                return;
            }
            EdiElement s = (EdiElement)this.elements[this.elements.Count - 1];
            // The last element is rendered with c(d, true, sb), and the rendered text is stored
            // back through Y.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            s.c(d, true, sb);
            s.Y(sb.ToString());
        }

        public void FormatLastComponent(EdiDelimiters d)
        {
            if (this.elements.Count <= 0)
            {
                return;
            }
            EdiElement bs = (EdiElement)this.elements[this.elements.Count - 1];
            ComponentList als = bs.l();
            if ((als != null) && (als.F() > 0))
            {
                Component amF = als.A(als.F() - 1);                
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Same pattern for the last component of the last element, rendered with D and
                // stored with b; nothing happens when that element has no components.
                amF.D(d, true, sb);
                amF.b(sb.ToString());
            }
        }

        public void ResetElements()
        {
            for (int i = 0; i < this.GetElementCount(); i++)
            {
                // Calls R(0) on each element; WriteTo also calls R with each occurrence index as
                // it writes.
                this.GetElement(i).R(0);
            }
        }

        public void EnsureElementExists(int d)
        {
            // Creates any missing positions up to d, as the setters do, without writing a value.
            if (this.GetOrCreateElement(d) == null)
            {
                throw EdiStringHelper.l(this.GetDisplayName(), d);
            }
        }

        public override bool HasElementNamed(string d)
        {
            for (int i = 0; i < this.elements.Count; i++)
            {
                EdiElement s = (EdiElement)this.elements[i];
                // Only the first element whose H() matches is consulted; the result is the
                // negation of its Ui().
                if (EdiStringHelper.c(d, s.H()))
                {
                    return !s.Ui();
                }
            }
            return false;
        }

        public override String ToString()
        {
            return this.GetDisplayName();
        }

        public void WriteTo(EdiDelimiters d, int e, bool h, System.Text.StringBuilder o)
        {
            o.Append(this.GetTag());
            // When h is true, every element is written with R() occurrences each; otherwise
            // trailing elements are trimmed by CountUsedElements and UQ() occurrences are written.
            // Elements before index e are skipped.
            int p = h ? this.GetElementCount() : this.CountUsedElements();
            for (int r = e; r < p; r++)
            {
                // The first element written gets the separator from GetEffectiveElementSeparator
                // when that is non-zero. Every other element, and the first when that separator is
                // zero, gets GetElementSeparator unless it is '\0'. Null elements still get their
                // separator, which keeps later positions in place.
                if ((r == e) && (d.GetEffectiveElementSeparator() != 0))
                {
                    o.Append(d.GetEffectiveElementSeparator());
                }
                else if (d.GetElementSeparator() != '\0')
                {
                    o.Append(d.GetElementSeparator());
                }
                EdiElement s = this.GetElement(r);
                if (s != null)
                {
                    int x = h ? s.R() : s.UQ();
                    if (x > 0)
                    {
                        // Each occurrence is selected with R(y) before c writes it, and the
                        // GetDecimalMark character goes between occurrences, so 3 occurrences get
                        // two of them. For a count of 0 or below, c writes once without R being
                        // called.
                        for (int y = 0; y < x; y++)
                        {
                            s.R(y);
                            s.c(d, h, o);
                            if (y < (x - 1))
                            {
                                o.Append(d.GetDecimalMark());
                            }
                        }
                    }
                    else
                    {
                        s.c(d, h, o);
                    }
                }
            }
            // The terminator is left out when it is '\0'.
            char mc = d.GetSegmentTerminator();
            if (mc != '\0')
            {
                o.Append(mc);
            }
        }

        public void ValidateSegmentStructure(IRecordTransformer d, bool e)
        {
            // Without a definition or a transformer nothing is checked.
            if ((definition == null) || (d == null))
            {
                return;
            }
            int j = this.GetElementCount();
            for (int i = 0; i < j; i++)
            {
                EdiElement s = this.GetElement(i);
                // Each element validates itself through N, given its 1-based position.
                s.N(this, i + 1, d);
                // Only when e is false is the last element checked; if its Ui() and UM() are both
                // true, record 14 with reason "6" is reported at its position.
                if (!e && (i + 1 == j))
                {
                    if (s.Ui() && s.UM())
                    {
                        String diagMsg = "Segment has trailing delimiter.";
                        d.TransformRecord(14, diagMsg, this.GetCurrentIndex(), this.GetTag(), "000", "8", "6", j, this.GetLineNumber(j), this.GetColumnNumber(j));
                    }
                }
            }
            // When the definition has more entries than there are elements, only the first missing
            // entry, at index equal to the element count, is inspected. It is reported with code
            // 10 at the count plus 1 if its E() is false. Example: 4 defined and 2 present checks
            // entry 2 and reports position 3.
            if (definition.N() > this.GetElementCount())
            {
                ElementDefinition p = definition.c(this.GetElementCount());
                if (!p.E())
                {
                    String diagMsg = "Data Element " + p.O() + " is required, but it's missing.";
                    d.TransformRecord(10, diagMsg, this.GetCurrentIndex(), this.GetTag(), "000", "8", "1", this.GetElementCount() + 1, this.GetLineNumber(this.GetElementCount() + 1), this.GetColumnNumber(this.GetElementCount() + 1));
                }
            }
            else if (definition.N() < this.GetElementCount())
            {
                // Each surplus element, from index definition.N() on, gets its own code 14 record;
                // with 3 defined and 5 present, positions 4 and 5 are reported.
                for (int r = definition.N(); r < this.GetElementCount(); r++)
                {
                    EdiElement s = this.GetElement(r);
                    String diagMsg = "Element " + s.U() + " is not defined in the schema, but is present.";
                    d.TransformRecord(14, diagMsg, this.GetCurrentIndex(), this.GetTag(), "000", "8", "13", r + 1, this.GetLineNumber(r + 1), this.GetColumnNumber(r + 1));
                }
            }
        }

        /// <summary>
        /// Runs the same count checks as ValidateSegmentStructure, but against the definition
        /// passed in rather than the attached one. Each element is validated with U instead of N,
        /// and there is no trailing delimiter check.
        /// </summary>
        public void ValidateElements(SegmentDefinition d, IRecordTransformer e)
        {
            if ((d == null) || (e == null))
            {
                return;
            }
            for (int h = 0; h < this.GetElementCount(); h++)
            {
                EdiElement o = this.GetElement(h);
                o.U((ElementDefinition)d.c(h), h + 1, this, e);
            }
            if (d.N() > this.GetElementCount())
            {
                ElementDefinition p = d.c(this.GetElementCount());
                if (!p.E())
                {
                    string fp = "Data Element " + p.O() + " is required, but it's missing.";
                    e.TransformRecord(10, fp, this.GetCurrentIndex(), this.GetTag(), "000", "8", "1", this.GetElementCount() + 1, this.GetLineNumber(this.GetElementCount() + 1), this.GetColumnNumber(this.GetElementCount() + 1));
                }
            }
            else if (d.N() < this.GetElementCount())
            {
                for (int i = d.N(); i < this.GetElementCount(); i++)
                {
                    EdiElement s = this.GetElement(i);
                    string fp = "Element " + s.U() + " is not defined in the schema, but is present.";
                    e.TransformRecord(14, fp, this.GetCurrentIndex(), this.GetTag(), "000", "8", "13", i + 1, this.GetLineNumber(i + 1), this.GetColumnNumber(i + 1));
                }
            }
        }

        public void BeginValidation(IRecordTransformer d)
        {
            if ((definition == null) || (d == null))
            {
                return;
            }
            // The segment-level check runs first, with position 0 and the start line and column;
            // then c runs on each element with its 1-based position.
            definition.S(this, this.GetCurrentIndex(), this.GetTag(), 0, startLine, startColumn, d);
            for (int e = 0; e < this.GetElementCount(); e++)
            {
                this.GetElement(e).c(this.GetCurrentIndex(), this.GetTag(), e + 1, d);
            }
        }

        public static void ValidateComposite(SegmentInstance d, IRecordTransformer e, CompositeDefinition h, int o, ComponentList p)
        {
            // The cast to ElementDefinition selects the S() used here as a flag, while h.S()
            // further down is compared with the component count; when the flag is false nothing is
            // validated.
            if ((h == null) || (e == null) || (p == null) || !((ElementDefinition)h).S())
            {
                return;
            }
            Component component = null;
            // When h.E() is true, an empty list or a first component whose H() is true ends
            // validation without a report.
            if (h.E())
            {
                if (p.F() <= 0)
                {
                    return;
                }
                component = p.A(0);
                if (component.H())
                {
                    return;
                }
            }
            for (int q = 0; q < p.F(); q++)
            {
                component = p.A(q);
                // Components are matched to h.Y(q) by 0-based index. Nested composites recurse
                // with q plus 1 as their position, and simple entries go to ValidateSimpleElement
                // with the outer position o. A component with no matching entry is reported with
                // code 0 at position o.
                ElementDefinition edef = h.Y(q);
                if (edef != null)
                {
                    if (edef.S())
                    {
                        ValidateComposite(d, e, (CompositeDefinition)(object)edef, q + 1, component);
                    }
                    else
                    {
                        ValidateSimpleElement(d, e, (SimpleElementDefinition)(object)edef, component.k(), o, q + 1);
                    }
                }
                else
                {
                    String msg28 = "Component at " + q + " is not required, but is present.";
                    e.TransformRecord(0, msg28, d.GetCurrentIndex(), d.GetTag(), "000", "8", "13", o, d.GetLineNumber(o), d.GetColumnNumber(o));
                }
            }
            // As with elements, only the first missing component is inspected; with 3 defined and
            // 1 present, entry 1 is checked and reported with code 13 if its E() is false.
            if (h.S() > p.F())
            {
                ElementDefinition edef = h.Y(p.F());
                if (!edef.E())
                {
                    String diagMsg = "Component " + edef.O() + " is required, but it's missing.";
                    e.TransformRecord(13, diagMsg, d.GetCurrentIndex(), d.GetTag(), "000", "8", "1", o, d.GetLineNumber(o), d.GetColumnNumber(o));
                }
            }
        }

        public static void ValidateSimpleElement(SegmentInstance d, IRecordTransformer e, SimpleElementDefinition h, string o, int p, int r)
        {
            if ((e == null) || (h == null))
            {
                return;
            }
            // A null value takes its result from h.E() in IsLengthInRange and is reported with
            // length 0; the reason is "4" when the value is shorter than the minimum, and "5"
            // otherwise.
            if (!IsLengthInRange(o, h.GetMinLength(), h.GetMaxLength(), h.E()))
            {
                string diagMsg = "Value for field " + h.O() + " has length (" + ((o == null) ? 0 : o.Length) + ") outside of range [" + h.GetMinLength() + "," + h.GetMaxLength() + "].";
                e.TransformRecord(11, diagMsg, d.GetCurrentIndex(), d.GetTag(), "000", "8", (((o == null) ? 0 : o.Length) < h.GetMinLength()) ? "4" : "5", p, d.GetLineNumber(p), d.GetColumnNumber(p));
            }
            // The enumeration check runs even after a failed length check, so one value can
            // produce two records.
            if (!h.IsValidValue(o))
            {
                String diagMsg = "Value for field " + h.O() + " has value (" + o + ") not included in enumeration.";
                e.TransformRecord(12, diagMsg, d.GetCurrentIndex(), d.GetTag(), "000", "8", "7", p, d.GetLineNumber(p), d.GetColumnNumber(p));
            }
            // Type checks run only for modified segments with a non-empty value; codes 3 and below
            // have none.
            if (!d.IsModified() || (o == null) || (o.Length <= 0))
            {
                return;
            }
            if (h.GetDataTypeCode() > 3)
            {
                switch (h.GetDataTypeCode())
                {
                    case 4:
                    case 7:
                        {
                            // j skips a leading minus sign and k is the index of the first '.'.
                            // Without a dot, only S(Gb(o, j)) must pass. With a dot, code 4 always
                            // fails; code 7 needs both S(Cg(o, j, k)) and S(Gb(o, k + 1)).
                            // Example: "-12.5" under code 7 gives j 1 and k 3.
                            int j = ((o[0] == '-') ? 1 : 0);
                            int k = o.IndexOf('.');
                            bool valid = ((k >= 0) || EdiStringHelper.S(StringHelper2.Gb(o, j)))
                                && ((k < 0) || ((h.GetDataTypeCode() != 4) && EdiStringHelper.S(StringHelper2.Cg(o, j, k)) && EdiStringHelper.S(StringHelper2.Gb(o, k + 1))));
                            if (!valid)
                            {
                                String diagMsg = "Value for field " + h.O() + " is an invalid  decimal numeric.";
                                e.TransformRecord(12, diagMsg, d.GetCurrentIndex(), d.GetTag(), "000", "8", "10", p, d.GetLineNumber(p), d.GetColumnNumber(p));
                            }
                            return;
                        }
                    case 5:
                        {
                            // Only lengths 6 and 8 can pass, checked by EdiStringHelper.X against
                            // "yyMMdd" or "yyyyMMdd"; length 7 fails without reaching X.
                            if ((((o.Length != 6) && (o.Length != 8)) || !EdiStringHelper.X(o, (o.Length == 6) ? "yyMMdd" : "yyyyMMdd")))
                            {
                                String diagMsg = "Value for field " + h.O() + " is an invalid date.";
                                e.TransformRecord(12, diagMsg, d.GetCurrentIndex(), d.GetTag(), "000", "8", "8", p, d.GetLineNumber(p), d.GetColumnNumber(p));
                            }
                            return;
                        }
                    case 6:
                        {
                            // Accepted only for lengths 4, 6, 7 or 8 when S passes for the whole
                            // value, V of Cg(o, 0, 2) is at most 23 and V of Cg(o, 2, 4) is not
                            // above 59; anything else gets code 12 with reason "9".
                            if ((((o.Length == 4) || (o.Length == 6) || (o.Length == 7) || (o.Length == 8)) && (EdiStringHelper.S(o) && (EdiStringHelper.V(StringHelper2.Cg(o, 0, 2)) <= 23))) && !(EdiStringHelper.V(StringHelper2.Cg(o, 2, 4)) > 59))
                            {
                                return;
                            }
                            String diagMsg = "Value for field " + h.O() + " is an invalid time.";
                            e.TransformRecord(12, diagMsg, d.GetCurrentIndex(), d.GetTag(), "000", "8", "9", p, d.GetLineNumber(p), d.GetColumnNumber(p));
                            return;
                        }
                }
            }
        }

        private static bool IsLengthInRange(string d, int e, int h, bool o)
        {
            // Order matters: null returns the flag o, and empty text with o true passes; then the
            // minimum e is checked, and the maximum h only when h is above 0. Example: e 2 and h 5
            // reject "a" and "abcdef", while h 0 sets no upper limit.
            if (d == null)
            {
                return o;
            }
            if ((d.Length == 0) && o)
            {
                return true;
            }
            if (d.Length < e)
            {
                return false;
            }
            if ((h > 0) && (d.Length > h))
            {
                return false;
            }
            return true;
        }

        private EdiElement GetOrCreateElement(int d)
        {
            int e = this.elements.Count;
            EdiElement s = null;
            if (d < e)
            {
                // An existing non-null element at d is returned unchanged.
                s = (EdiElement)this.elements[d];
            }
            if (s == null)
            {
                EdiElement h = new EdiElement();
                this.ApplyElementDefinition(d, h);
                // A null entry inside the list is replaced at d through I(h, d).
                if (d < e)
                {
                    this.elements.I(h, d);
                }
                else
                {
                    if (d >= e)
                    {
                        // Beyond the end, each gap from the current count up to d minus 1 is
                        // filled with a new element that gets its own definition entry, then h
                        // goes at d. Example: 2 elements and d 4 add elements at 2 and 3, then h
                        // at 4.
                        for (int i = e; i < d; i++)
                        {
                            EdiElement o = new EdiElement();
                            this.ApplyElementDefinition(i, o);
                            this.elements.Add((object)o);
                        }
                        this.elements.Add((object)h);
                    }
                }
                // Read back from the list, so the caller gets whatever sits at d after the insert.
                s = (EdiElement)this.elements[d];
            }
            return s;
        }

        private void ApplyElementDefinition(int d, EdiElement e)
        {
            // Without a definition the new element gets no definition entry.
            if (definition != null)
            {
                ElementDefinition h = definition.c(d);
                e.I(h);
            }
        }
    }
}
