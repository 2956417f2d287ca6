/*
 * Holds the parsed values of one field that may repeat. Each repetition keeps a text value and a
 * ComponentList of child EdiElement objects, and the field can be bound to an IFieldDefinition
 * that supplies its names and drives validation. The parallel lists repeatValues and groups are
 * indexed by repeatIndex, and most accessors read or write only the active repetition, so callers
 * first pick one with SetRepeatIndex or AddRepeat. WriteTo emits either the text or the separated
 * children. The validation methods walk every repetition by moving repeatIndex and then reset it
 * to 0, and Clone rebuilds every repetition with cloned children.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BigQueryConnector {
    /// <summary>
    /// A RepeatedField is a field with a name and a value. If a schema item is bound,
    /// it supplies the names and is used for validation.
    /// 
    /// RepeatedField may hold values for multiple repetitions of the same field.
    /// Repetitions are added and removed with AddRepeat() and RemoveRepeat().
    /// 
    /// Each repetition has a text value and a list of child elements (ComponentList),
    /// which are used when the field is composite.
    /// </summary>
    internal sealed class RepeatedField : DocumentValidator {
        /// <summary>
        /// Bound schema item, or null. When set, it decides whether the field counts as composite
        /// and whether empty values are allowed, and its N() and J() values replace name and
        /// altName.
        /// </summary>
        private IFieldDefinition schema;
        private int cursor;
        /// <summary>
        /// Number of repetitions, kept equal to the lengths of repeatValues and groups by the
        /// constructor, Initialize, AddRepeat and RemoveRepeat; it never drops below 1.
        /// </summary>
        private int repeatCount;
        /// <summary>
        /// Index of the active repetition, kept within 0 to repeatCount - 1.
        /// </summary>
        private int repeatIndex;
        /// <summary>
        /// Source position, set only by the two-argument constructor or by Clone (0 otherwise) and
        /// passed along when errors are reported.
        /// </summary>
        private int lineNumber;
        private int columnNumber;
        /// <summary>
        /// When true, GetDisplayValue returns altName if it is non-empty and GetCurrentValue
        /// returns the schema's N() value; SetPreferRaw also pushes the flag to every existing
        /// child.
        /// </summary>
        private bool preferRaw;
        private string name = "";
        private string altName = "";
        /// <summary>
        /// Text per repetition, parallel to groups: entry i belongs to repetition i.
        /// </summary>
        private IList<string> repeatValues = new List<string>();
        /// <summary>
        /// Child lists per repetition, one ComponentList each, cast back on every read.
        /// </summary>
        private EntryList groups = new EntryList();

        /// <summary>
        /// Starts with exactly one repetition that holds empty text and no children, so the
        /// active-repetition accessors work before any AddRepeat.
        /// </summary>
        public RepeatedField() {
            schema = null;

            cursor = 0;
            repeatCount = 1;
            repeatIndex = 0;
            ComponentList l = new ComponentList();
            groups.Add(l);
            repeatValues.Add("");
            preferRaw = false;
       }

        /// <summary>
        /// Construct a RepeatedField with no schema information, but with a position
        /// </summary>
        public RepeatedField(int line, int column) : this() {
            // Stored for the error reports made by ValidateComposite and ValidateChildren.
            lineNumber = line;
            columnNumber = column;
        }

        /// <summary>
        /// Associate with a schema element, set to first reptition
        /// </summary>
        public void BindSchema(IFieldDefinition doc) {
            // Same as Initialize with empty default text, so existing repetitions and children are
            // discarded.
            Initialize(doc, "");
        }

        /// <summary>
        /// Associate with a schema element, set to first reptition
        /// Clear existing data and a default text value
        /// </summary>
        public void Initialize(IFieldDefinition doc, string v) {
            // Resets to a single repetition; the lists are cleared below so their lengths match
            // repeatCount again.
            cursor = 0;
            repeatCount = 1;
            repeatIndex = 0;

            schema = doc;

            ComponentList l; 

            // Names come from the schema; without one they are blanked rather than left over from
            // a previous binding.
            if (schema != null) {
                name = schema.N();
                altName = schema.J();
            }else {
                name = "";
                altName = "";
            }
            l = new ComponentList();
            // Clear out
            repeatValues.Clear();
            groups.Clear();
            //Add element data
            groups.Add(l);
            // The default text v becomes the text of the only repetition. Unlike ApplySchema, no
            // child is rebound here, because none are left.
            repeatValues.Add(v);
        }

       /// <summary>
        /// Return the preferred name
        /// </summary>
        public string GetDisplayValue() {
            // Example: with preferRaw true and altName empty, name is returned; altName is used
            // only when preferRaw is set and altName is non-empty.
            string res = preferRaw && altName.Length > 0 ? altName : name;
            return res;
        }

        /// <summary>
        /// Return a readable name
        /// </summary>
        public string GetCurrentValue() {
            string res;
            // Cases in order: raw preference with a schema yields the schema's N() value;
            // otherwise name, unless TextUtil.yl(name) is true; otherwise altName.
            if (preferRaw && GetSchema() != null) {
                res = GetSchema().N();
            } else if (!TextUtil.yl(name)) {
                res = name;
            } else {
                res = altName;
            }
            return res;
        }

        /// <summary>
        /// Set the name
        /// </summary>
        public void SetRawValue(string s) {
            // Only name changes; a later ApplySchema, or Initialize with a schema, overwrites it.
            name = s;
        }

        /// <summary>
        /// Return the alternate name
        /// </summary>
        public string GetNormalizedValue() {
            string res = altName;
            return res;
        }

        /// <summary>
        /// Return the current vector of elements
        /// </summary>
        public ComponentList GetCurrentGroup() {
            // Reads the group at repeatIndex, so it always follows the active repetition.
            ComponentList res = (ComponentList) groups[GetRepeatIndex()];
            return res;
        }

        /// <summary>
        /// Set whether all children use the alternate name
        /// </summary>
        public void SetPreferRaw(bool b) {
            // Applies to every child of every repetition, not only the active one; children added
            // after this call are not updated by it.
            preferRaw = b;
            int groupIndex = 0;
            while (groupIndex < groups.Count) {
                ComponentList l = (ComponentList) groups[groupIndex];
                int elementIndex = 0;
                while (elementIndex < l.GetCount()) {
                    l.GetItem(elementIndex).SetUseAlternateName(preferRaw);
                    elementIndex++;
                }
                groupIndex++;
            }
        }

        /// <summary>
        /// Return text of the active repetition
        /// </summary>
        public string GetRepeatValue() {
            string res = repeatValues[GetRepeatIndex()];
            return res;
        }

        /// <summary>
        /// Set text of the active repetition
        /// </summary>
        public void SetRepeatValue(string s) {
            // A null argument is stored as empty text, so this setter never puts null into
            // repeatValues.
            if (s == null) {
                s = "";
            }
            repeatValues[GetRepeatIndex()] = s;
        }

        /// <summary>
        /// Return first character
        /// </summary>
        public char GetFirstChar() {
            String s;
            char res;
            s = GetRepeatValue();
            // Empty text yields '\0' instead of throwing.
            if (s != null && s.Length > 0) {
                res = s[0];
            } else {
                res = '\0';
            }
            return res;
        }

        /// <summary>
        /// Parse active text as integer
        /// </summary>
        public int GetRepeatAsInt() {
            int res = StringUtil.m(GetRepeatValue());
            return res;
        }

        /// <summary>
        /// Return text of the active repetition
        /// in string form
        /// </summary>
        public string GetRepeatText() {
            string res = GetRepeatValue();
            return res;
        }
 
        /// <summary>
        /// Return the text of the child element at the given index
        /// </summary>
        public string GetElementValue(int val) {
            string res;
            // The bound is the current child count of the active repetition, so reading a child
            // that was never set throws through StringUtil.I instead of returning null.
            if (val < 0 || val >= GetElementCount()) {
                throw StringUtil.I(GetDisplayValue(), val);
            }
            res = GetElement(val).GetContent();
            return res;
        }
        /// <summary>
        /// Set the text of the child element at the given index
        /// </summary>
        public void SetElementValue(int val, string t) {
            // Unlike GetElementValue, the bound is GetMaxElements, so writing past the current end
            // is allowed and GetOrCreateElement fills the gap with new children.
            if (val < 0 || val >= GetMaxElements()) {
                throw StringUtil.I(GetDisplayValue(), val);
            }
            GetOrCreateElement(val).SetContent(t);
        }


        /// <summary>
        /// Set the primitive text of this node, with value, repeats and position known (for schema purposes) 
        /// </summary>
        public void SetElementPart(int val, int d, string t) {
            // Same bounds as SetElementValue; d is passed through to SetChildContent of the child
            // at index val.
            if (val < 0 || val >= GetMaxElements()) {
                throw StringUtil.I(GetDisplayValue(), val);
            }
            GetOrCreateElement( val).SetChildContent(d, t);
        }

        /// <summary>
        /// Return schema iterm for this node
        /// </summary>
        public IFieldDefinition GetSchema() {
            IFieldDefinition res = schema;
            return res;
        }
        /// <summary>
        /// Set schema item for this node and for the children of all repetitions
        /// </summary>
        public void ApplySchema(IFieldDefinition item) {
            // Unlike Initialize, this keeps all repetitions and their text, and rebinds the
            // existing children of each one to the composite's D(elementIndex) for their position.
            // A null item clears schema but leaves name and altName as they were.
            schema = item;
            if (schema != null) {
                name = schema.N();
                altName = schema.J();
                if (schema.Q()) {
                    ICompositeDefinition cl = (ICompositeDefinition) schema;
                    // Takes the repetition count from repeatValues.Count, which matches groups
                    // while the two lists stay parallel.
                    int count = repeatValues.Count;
                    int groupIndex = 0;
                    while (groupIndex < count) {
                        ComponentList l = (ComponentList) groups[groupIndex];
                        int elementIndex = 0;
                        while (elementIndex < l.GetCount()) {
                            l.GetItem(elementIndex).SetSchemaComponent(cl.D(elementIndex));
                            elementIndex++;
                        }
                        groupIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Return the number of repetitions, or 0 if there is only one.
        /// </summary>
        public int GetExtraRepeats() {
            // Example: with 3 repetitions this returns 3, and with 1 it returns 0, so a single
            // repetition is not counted as extra.
            int res = repeatCount > 1 ? repeatCount : 0;
            return res;
        }

        /// <summary>
        /// Return the number of repetitions without the trailing empty ones.
        /// </summary>
        public int RewindRepeats() {
            // Walks backwards from the last repetition, switching the active one as it goes, until
            // it finds one with content. Example: 4 repetitions whose last two are empty simple
            // texts give 2. The active index is restored afterwards, although SetRepeatIndex also
            // resets cursor to 0.
            int nr = repeatCount;
            int old = GetRepeatIndex();
            while (nr > 0) {
                SetRepeatIndex(nr - 1);
                // A composite repetition counts as filled when any child survives trailing-empty
                // trimming; a simple one counts as filled when IsEmptyRepeat is false.
                if ((IsComposite() && GetTrailingElementCount() > 0) || (!IsComposite() && !IsEmptyRepeat())) {
                    break;
                }
                nr--;
            }
            SetRepeatIndex(old);
            int res = nr;
            return res;
        }

        /// <summary>
        /// Return the index of the active repetition
        /// </summary>
        public int GetRepeatIndex() {
            int res = repeatIndex;
            return res;
        }

        /// <summary>
        /// Set the index of the active repetition
        /// </summary>
        public void SetRepeatIndex(int li) {
            // Valid indexes run from 0 to repeatCount - 1; any other value throws ArchiveException
            // 1022 and leaves the active repetition unchanged.
            if (li < 0 || li >= repeatCount) {
                throw new ArchiveException(1022, "Invalid repeat index value.");
            }
            repeatIndex = li;
            cursor = 0;

        }

        /// <summary>
        /// Return true for composite children
        /// </summary>
        public bool IsComposite() {
            // With a schema, its Q() value decides. Without one, the field is composite only if
            // the active group has children, so the answer can differ between repetitions.
            bool res;
            if (schema != null) {
                res = schema.Q();
            }else {
                res = GetElementCount() > 0;
            }
            return res;
        }

        /// <summary>
        /// Return the child at the given index in the active repetition, or null
        /// </summary>
        public EdiElement GetElement(int v) {
            ComponentList s = GetCurrentGroup();
            EdiElement res;
            // An index at or past the end returns null instead of throwing.
            if (s.GetCount() <= v) {
                res = null;
            }else {
                res = s.GetItem(v);
            }
            return res;
        }
        /// <summary>
        /// Return the number of children in the active repetition.
        /// </summary>
        public int GetElementCount() {
            int res = GetCurrentGroup().GetCount();
            return res;
        }

        /// <summary>
        /// Return the number of children in the active repetition without
        /// the trailing empty ones that may be left out.
        /// </summary>
        public int GetTrailingElementCount() {
            // Example: children [A, "", ""], with the field allowing empties or both empty
            // children optional, give 2. The loop stops at the first child from the end that
            // cannot be dropped.
            int nr = GetElementCount();
            while (nr > 0) {
                EdiElement c = GetElement( nr - 1);
                // A trailing empty child is dropped if the whole field allows empties or the child
                // itself is optional.
                if (c.IsContentEmpty() && (AllowsEmpty() || c.IsOptional())) {
                    nr--;
                } else {
                    break;
                }
            }
            int res = nr;
            return res;
        }

        /// <summary>
        /// Return true if there is no schema item, or if it is optional.
        /// </summary>
        public bool AllowsEmpty() {
            // Used both for trimming trailing children and for skipping the output and validation
            // of empty values.
            bool res = schema == null || schema.L();
            return res;
        }

        /// <summary>
        /// Return true if the text of the active repetition counts as empty.
        /// </summary>
        public bool IsEmptyRepeat() {
            bool res = StringUtil.r(GetRepeatValue());
            return res;
        }

        /// <summary>
        /// Looks up a child of the active repetition by its resolved name, compared with
        /// StringUtil.X. The first match decides and returns true only if that child has content;
        /// no match returns false.
        /// </summary>
        public override bool IsSupported(string elementName) {
            for (int i = 0; i < GetElementCount(); i++) {
                EdiElement c = GetElement( i);
                if (StringUtil.X( elementName, c.GetResolvedName())) {
                    return !c.IsContentEmpty();
                }
            }
            return false;
        }

        /// <summary>
        /// Return the line number
        /// </summary>
        public int GetLineNumber() {
            int res = lineNumber;
            return res;
        }

        /// <summary>
        /// Return the column number
        /// </summary>
        public int GetColumnNumber() {
            int res = columnNumber;
            return res;
        }

        /// <summary>
        /// Begin a new repetition
        /// </summary>
        public void AddRepeat() {
            // The new empty repetition becomes active at once, so following AppendElement or
            // SetRepeatValue calls fill it.
            ComponentList l = new ComponentList();
            groups.Add(l);
            repeatValues.Add("");
            repeatCount++;
            repeatIndex = repeatCount - 1;
        }

        /// <summary>
        /// Remove the last repetition
        /// </summary>
        public void RemoveRepeat() {
            // The first repetition is never removed. If the active index pointed at the removed
            // repetition, it is pulled back to the new last one.
            if (repeatCount > 1) {
                groups.ZC(groups.Count - 1);
                repeatValues.RemoveAt(repeatValues.Count - 1);
                repeatCount--;
                if (repeatIndex >= repeatCount)
                    repeatIndex = repeatCount - 1;
            }
        }

        /// <summary>
        /// Add a child of the current repitition
        /// </summary>
        public void AppendElement(EdiElement v) {
            ComponentList s = GetCurrentGroup();
            int count = s.GetCount();
            // A schema is assigned only when v.ClearItems() returns null and a schema is bound:
            // the child gets the composite's D(count) entry for its position, while a simple
            // schema rejects it with ArchiveException 1099.
            if (v.ClearItems() == null && schema != null) {
                if (schema.Q()) {
                    v.SetSchemaComponent(((ICompositeDefinition) schema).D(count));
                }else {
                    string tx = "Schema says element " + GetDisplayValue() + " is simple, but document contains composites.";
                    throw new ArchiveException(1099, tx);
                }
            }
            // The child is added in every case that does not throw, including when no schema is
            // bound.
            s.AddItem(v);
        }

        /// <summary>
        /// Output the text of this field if it is atomic, or else the children
        /// separated by the component separator.
        /// </summary>
        public void WriteTo(SyntaxSeparators separators, bool full, System.Text.StringBuilder sb) {
            // Three cases: empty simple text in a field that allows empties writes nothing; other
            // simple text is written by IEdiContext.X with the schema; composites write their
            // children.
            if (!IsComposite() && AllowsEmpty() && IsEmptyRepeat()) {
            }else if (!IsComposite()) {
                IEdiContext.X((ComponentDefinition) schema, GetRepeatValue(), separators, sb);
            } else {
                // When full is false, trailing empty children that may be left out are not
                // written. Example: 3 children trimmed to 2 give child0, separator, child1, with
                // no separator after the last.
                int count = full ? GetElementCount() : GetTrailingElementCount();
                for (int i = 0; i < count; i++) {
                    GetElement( i).AppendTo(separators, full, sb);
                    if (i < count - 1) {
                        sb.Append(separators.m());
                    }
                }
            }
        }

        /// <summary>
        /// Validate the repetitions against the schema
        /// </summary>
        public void Validate(EdiSegment segment, int position, IErrorSink sink) {
            if (schema != null && sink != null) {
                // The repetition count is checked once against the schema's I() value, and then
                // each repetition is checked on its own.
                if (repeatCount > schema.I()) {
                    string nm = "Field " + GetDisplayValue() + " has " + repeatCount + " repetitions, but schema only allows " + schema.I() + ".";
                    sink.B( 32, nm, segment.b(), segment.D(), "000", "8", "12", position, segment.J(position), segment.r(position));
                }
                // Each repetition is made active in turn; afterwards the active index is always 0,
                // not the one the caller had.
                for (int i = 0; i < repeatCount; i++) {
                    SetRepeatIndex( i);
                    if (IsComposite()) {
                        ValidateComposite( segment, position, sink);
                    } else {
                        // Simple repetitions are checked through EdiSegment.X with their text and
                        // component index 0.
                        EdiSegment.X( segment, sink, (ComponentDefinition) schema, GetRepeatValue(), position, 0);
                    }
                }
                SetRepeatIndex(0);
            }
        }

        /// <summary>
        /// Validate the repetitions against the given schema item
        /// </summary>
        public void ValidateAgainst(IFieldDefinition v, int position, EdiSegment segment, IErrorSink sink) {
            // Same steps as Validate, but against the given item instead of the bound schema.
            // Composites are checked through EdiSegment.X with the children from
            // GetElementsForValidation, which can add a child to the active repetition.
            if (v != null && sink != null) {
                if (repeatCount > v.I()) {
                    string nm = "Field " + GetDisplayValue() + " has " + repeatCount + " repetitions, but schema only allows " + v.I() + ".";
                    sink.B(32, nm, segment.b(), segment.D(), "000", "8", "12", position, segment.J(position), segment.r(position));
                }
                for (int i = 0; i < repeatCount; i++) {
                    SetRepeatIndex( i);
                    if (v.Q()) {
                        EdiSegment.X( segment, sink, (ICompositeDefinition) v, position, GetElementsForValidation());
                    } else {
                        EdiSegment.X( segment, sink, (ComponentDefinition) v, GetRepeatValue(), position, 0);
                    }
                }
                SetRepeatIndex(0);
            }
        }

        /// <summary>
        /// Validate the children of every repetition through the composite schema item
        /// </summary>
        public void ValidateChildren(int position, string tag, int count, IErrorSink sink) {
            // Each repetition is made active and this field is handed to the composite's O method;
            // the active index ends at 0.
            if (schema != null && sink != null && IsComposite()){
                ICompositeDefinition cl = (ICompositeDefinition) schema;
                for (int i = 0; i < repeatCount; i++) {
                    SetRepeatIndex( i);
                    cl.O( this, position, tag, count, lineNumber, columnNumber, sink);
                }
                SetRepeatIndex(0);

            }
        }

        /// <summary>
        /// Return the EdiElement node at index g. This will create nodes in a list if the list is empty
        /// or if it is smaller then index, setting up the initial type from schema.
        /// </summary>
        private EdiElement GetOrCreateElement(int g) {
            // Works on the active repetition only. With a null schema the cast gives null, and the
            // new children get no schema.
            ComponentList v = GetCurrentGroup();
            ICompositeDefinition composite = (ICompositeDefinition) schema;
            int count = v.GetCount();
            EdiElement res = null;
            // An existing child at g is returned as is. A null slot below count is replaced, and
            // an index at or past count first appends placeholders for each missing position.
            // Example: count 1 and g 3 add placeholders at 1 and 2, then the new child at 3.
            if (g < count) {
                res = v.GetItem(g);
            }
            if (res == null) {
                res = new EdiElement();
                AssignElementSchema(res, composite, g);
                if (g >= count) {
                    for (int i = count; i < g; i++) {
                        EdiElement ph = new EdiElement();
                        AssignElementSchema(ph, composite, i);
                        v.AddItem(ph);
                    }
                    v.AddItem(res);
                }else {
                    v.SetItem(res, g);
                }
                // Re-read from the list so the returned object is the one stored there.
                res = v.GetItem(g);
            }
            return res;
        }

        /// <summary>
        /// Return the maximum number of children allowed by the schema
        /// </summary>
        private int GetMaxElements() {
            int res;
            if (schema == null) {
                // Without a schema, this fixed large limit is the bound used by SetElementValue
                // and SetElementPart.
                res = 999999999;
            }else {
                res = ((ICompositeDefinition) schema).t();
            }
            return res;
        }

        /// <summary>
        /// Set up the type for this primitive.
        /// </summary>
        private void AssignElementSchema(EdiElement v, ICompositeDefinition composite, int i) {
            // Without a composite schema, the element is left unbound.
            if (composite != null) {
                v.BindSchema(composite.D(i));
            }
        }

        /// <summary>
        /// Verify that composite meets bounds
        /// </summary>
        private void ValidateComposite(EdiSegment segment, int g, IErrorSink sink) {
            // Runs first so that repetitions holding only text get that text as their first child
            // before the children are counted.
            NormalizeAtomicValues();
            if (sink != null) {
                EdiElement c = null;
                // If empties are allowed, a repetition with no children or with an empty first
                // child is accepted without further checks, even if later children have content.
                if (AllowsEmpty()) {
                    if (GetElementCount() <= 0) {
                        return;
                    }
                    c = GetElement(0);
                    if (c.IsContentEmpty()) {
                        return;
                    }
                }
                for (int i = 0; i < GetElementCount(); i++) {
                    c = GetElement(i);
                    // Children are validated with 1-based positions.
                    c.Validate(segment, i + 1, sink);
                }
                if (schema != null) {
                    ICompositeDefinition v = (ICompositeDefinition) schema;
                    // Only the first missing position is checked. If the schema allows more
                    // children than are present, the D entry at the current count must be
                    // optional, or error 13 is reported. Example: 2 children and t() of 4 check
                    // D(2) only.
                    if (v.t() > GetElementCount()) {
                        IFieldDefinition f = v.D( GetElementCount());
                        if (!f.L()) {
                            string df = "Component " + f.N() + " is required, but it's missing.";
                            ReportError(sink, 13, df, segment, "1", g, lineNumber, columnNumber);
                        }
                    }
                }
            }
        }

        private void ReportError(IErrorSink f, int code, string message, EdiSegment segment, string a, int position, int line, int column) {
            // Adds the segment values and fixed codes that every report from this class shares to
            // the given code, message and position.
            f.B( code, message, segment.b(), segment.D(), "000", "8", a, position, line, column);
        }

        /// <summary>
        /// Return the children of the active repetition, adding its text as a child
        /// if there are no children.
        /// </summary>
        private ComponentList GetElementsForValidation() {
            ComponentList res = null;
            // A failure to read the active group is swallowed and leaves res null, which is then
            // returned as is.
            try {
                res = GetCurrentGroup();
            }catch (Exception) {

            }
             // Text is copied into a new child only when the group exists, has no children and its
             // text is not empty per StringUtil.r. The child goes into the stored group, so the
             // change persists after validation.
             if (res == null || res.GetCount() > 0 || StringUtil.r(GetRepeatValue())) {
                // Ok, fine
            }else {
                EdiElement ph = new EdiElement();
                ph.SetContent(GetRepeatValue());
                res.AddItem(ph);
            }
            return res;
        }

        /// <summary>
        /// If this is composite, make sure that the text of each repetition without
        /// children is stored as its first child
        /// </summary>
        private void NormalizeAtomicValues() {
            if (!IsComposite()) {
                return;
            }

            // The first schema component D(0) is given to every created child, since the text
            // takes position 0.
            ICompositeDefinition cl = (ICompositeDefinition) GetSchema();
            IFieldDefinition ps = cl.D(0);
            int count = repeatValues.Count;
            for (int i = 0; i < count; i++) {
                // Pads groups so every repetition index has a list before it is read.
                while (groups.Count <= i) {
                    groups.Add(new ComponentList());
                }
                ComponentList l = (ComponentList) groups[i];
                // Only repetitions with no children and non-empty text are changed; the text
                // itself stays in repeatValues.
                if (l.GetCount() <= 0 && !StringUtil.r(repeatValues[i])) {
                    // Not present
                    EdiElement ph = new EdiElement();
                    ph.SetContent(repeatValues[i]);
                    ph.SetSchemaComponent(ps);
                    l.AddItem(ph);
                }
            }
        }

        public override object Clone() {
            // The new instance starts with the constructor's single repetition, which is cleared
            // below before the copies are added.
            RepeatedField copy = new RepeatedField();
             copy.schema = schema;
            copy.name = name;
            copy.altName = altName;

            copy.lineNumber = lineNumber;
            copy.columnNumber = columnNumber;
            // Called while copy still has only its single empty group, so no copied children are
            // touched; only the flag is set.
            copy.SetPreferRaw(preferRaw);
            copy.groups.Clear();
            copy.repeatValues.Clear();
            for (int r = 0; r < repeatCount; r++) {
                // Each repetition's text string is reused and each child is replaced by its
                // Clone() result, with null slots staying null. The schema reference is assigned
                // as is.
                ComponentList src = (ComponentList) groups[r];
                ComponentList l = new ComponentList();
                for (int i = 0; i < src.GetCount(); i++) {
                    EdiElement e = src.GetItem(i);
                    l.AddItem(e == null ? null : (EdiElement) e.Clone());
                }
                copy.groups.Add(l);
                copy.repeatValues.Add(repeatValues[r]);
            }
            // Count and active index are set last to match the rebuilt lists.
            copy.repeatCount = repeatCount;
            copy.repeatIndex = repeatIndex;
            object res = copy;
            return res;
        }
   } // RepeatedField
} // BigQueryConnector
