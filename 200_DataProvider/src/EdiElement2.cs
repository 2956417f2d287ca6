/*
 * Models one EDI element as a tree. A leaf holds a string value, and a composite holds ordered
 * EdiElement2 children in the inherited list. The attached schema node decides which form applies
 * through HasChildren. It also supplies the names, the required flags and the child schemas that
 * AddChild, SetSchema and GetOrCreateChild hand down by position. Write renders the tree and
 * Validate walks the same shape, reporting to an ErrorSink.
 */
using System.Text;
namespace DataProvider {
    internal sealed class EdiElement2 : ComponentCollection {
        private string elementValue;
        private string elementName;
        private string elementDescription;
        private SchemaNode3 schemaNode;
        private bool useDefault;
        private int position;
        public EdiElement2() {
            elementValue = "";
            schemaNode = null;
            useDefault = false;
            position = 0;
            elementDescription = "";
            elementName = "";
        }
        public void Initialize(SchemaNode3 idxsd) {
            Initialize(idxsd, "");
        }
        /// <summary>
        /// Resets the element for reuse. A null value becomes an empty string and the child list is
        /// emptied. Both names come from the schema node, or are blanked when there is none.
        /// </summary>
        public void Initialize(SchemaNode3 idxsd, string value) {
            schemaNode = idxsd;
            elementValue = (value == null) ? "" : value;
            position = 0;
            // The base. prefix is needed here and below. This class redeclares IsEnabled and
            // GetText with other meanings, so only base.IsEnabled clears the list and only
            // base.GetText returns the child count.
            base.IsEnabled();
            if (schemaNode != null) {
                elementName = schemaNode.GetName();
                elementDescription = schemaNode.GetValue();
            } else {
                elementName = "";
                elementDescription = "";
            }
        }
        /// <summary>
        /// Returns the description when useDefault is set and the description is non-empty,
        /// otherwise elementName.
        /// </summary>
        public string IsEnabled() {
            string result = (useDefault && elementDescription.Length > 0) ? elementDescription : elementName;
            return result;
        }
        /// <summary>
        /// With useDefault and a schema node, the name comes straight from the schema. Otherwise it
        /// is elementName, falling back to the description when elementName is null or empty.
        /// </summary>
        public string GetText() {
            string lbNODESPEC;
            if (useDefault && GetIsDirectory() != null) {
                lbNODESPEC = GetIsDirectory().GetName();
            } else if (!StringHelper.IsNullOrEmpty(elementName)) {
                lbNODESPEC = elementName;
            } else {
                lbNODESPEC = elementDescription;
            }
            return lbNODESPEC;
        }
        public void SetValue(string value) {
            elementName = value;
        }
        public void SetUseDefault(bool newVal) {
            useDefault = newVal;
            // Pushes the flag down recursively, so every descendant labels itself the same way.
            for (int lcv = 0; lcv < base.GetText(); lcv++) {
                GetAt(lcv).SetUseDefault(useDefault);
            }
        }
        public string GetPath() {
            string result = elementValue;
            return result;
        }
        public void SetName(string value) {
            elementValue = value;
            if (elementValue == null) {
                elementValue = "";
            }
        }
        public string GetChildValue(int pos) {
            if (pos >= base.GetText()) {
                throw EdiHelpers.MissingComponentError(IsEnabled(), pos);
            }
            string result = GetAt(pos).GetPath();
            return result;
        }
        public void SetChildValue(int pos, string value) {
            // The upper bound is the composite schema's component limit, or 999999999 when there
            // is no schema. Writing past the current child count creates the missing children
            // first.
            if (pos < 0 || pos >= GetMaxComponents()) {
                throw EdiHelpers.MissingComponentError(IsEnabled(), pos);
            }
            GetOrCreateChild(pos).SetName(value);
        }
        public SchemaNode3 GetIsDirectory() {
            SchemaNode3 result = schemaNode;
            return result;
        }
        public void SetSchema(SchemaNode3 idxsd) {
            schemaNode = idxsd;
            if (schemaNode != null) {
                elementName = schemaNode.GetName();
                elementDescription = schemaNode.GetValue();
                // For a composite schema, each existing child is re-linked, recursively, to the
                // child schema at its own index. Names and required flags then follow the new
                // schema.
                if (schemaNode.IsComposite()) {
                    CompositeSchemaNode idcsd = (CompositeSchemaNode)schemaNode;
                    for (int lcv = 0; lcv < base.GetText(); lcv++) {
                        GetAt(lcv).SetSchema(idcsd.GetChild(lcv));
                    }
                }
            }
        }
        /// <summary>
        /// When a schema is present it decides, so a composite with no children yet still counts as
        /// having children. Without a schema, any child in the list makes the element a composite.
        /// </summary>
        public bool HasChildren() {
            bool tf;
            if (schemaNode != null) {
                tf = schemaNode.IsComposite();
            } else {
                tf = base.GetText() > 0;
            }
            return tf;
        }
        public EdiElement2 FindChild(int index) {
            EdiElement2 comped;
            if (base.GetText() <= index) {
                comped = null;
            } else {
                comped = GetAt(index);
            }
            return comped;
        }
        public int GetChildCount() {
            int count = base.GetText();
            return count;
        }
        /// <summary>
        /// Counts the children left after dropping trailing empty ones. The loop stops at the first
        /// non-empty child, or at an empty child that is required inside a required parent.
        /// Example: optional children "A", "", "" give 1.
        /// </summary>
        public int GetTrimmedCount() {
            int lcv = base.GetText();
            while (lcv > 0) {
                EdiElement2 sib = GetAt(lcv - 1);
                if (!sib.IsEmpty() || !IsOptional() && !sib.IsOptional()) {
                    break;
                }
                lcv--;
            }
            int count = lcv;
            return count;
        }
        /// <summary>
        /// True when there is no schema node, or when the schema node's GetPath() returns true.
        /// </summary>
        public bool IsOptional() {
            bool tf = schemaNode == null || schemaNode.GetPath();
            return tf;
        }
        public bool IsEmpty() {
            bool tf = elementValue == null || elementValue.Length == 0;
            return tf;
        }
        /// <summary>
        /// A child without its own schema, added under a schema-bound parent, gets the composite's
        /// child schema at the current count, which is its future index. A parent whose schema is
        /// simple rejects the child with error 1099.
        /// </summary>
        public void AddChild(EdiElement2 child) {
            int count = base.GetText();
            if ((child.GetIsDirectory() == null) && (schemaNode != null)) {
                if (schemaNode.IsComposite()) {
                    CompositeSchemaNode idcsd = (CompositeSchemaNode)schemaNode;
                    child.SetSchema(idcsd.GetChild(count));
                } else {
                    string msg = "Schema says component " + IsEnabled() + " is simple, but document contains composites.";
                    throw new ArchiveException(1099, msg);
                }
            }
            Add(child);
        }
        /// <summary>
        /// Composites write their children with the GetDecimalMark separator only between them, so
        /// three children give two separators. Forward writing keeps every child; otherwise
        /// GetTrimmedCount drops trailing empties. A leaf is formatted unless it is both optional
        /// and empty.
        /// </summary>
        public void Write(DelimiterSet rti, bool forward, StringBuilder buf) {
            if (HasChildren()) {
                int ps;
                if (forward)
                    ps = GetChildCount();
                else
                    ps = GetTrimmedCount();
                for (int lcv = 0; lcv < ps; lcv++) {
                    GetAt(lcv).Write(rti, forward, buf);
                    if (lcv < (ps - 1)) {
                        buf.Append(rti.GetDecimalMark());
                    }
                }
            } else if (!IsOptional() || !IsEmpty()) {
                SyntaxBase.FormatField((SimpleNode)schemaNode, GetPath(), rti, buf);
            }
        }
        public void Validate(EdiLoop tree, int pos, ErrorSink pd) {
            if (HasChildren()) {
                ValidateChildren(tree, pos, pd);
            } else {
                EdiLoop.ValidateElement(tree, pd, (SimpleNode)schemaNode, GetPath(), pos, 0);
            }
        }
        /// <summary>
        /// The copy shares the child objects instead of cloning them, because AddChild re-adds the
        /// same instances. The leaf value is copied only when the element has no children.
        /// </summary>
        public override object Clone() {
            EdiElement2 newCompn = new EdiElement2();
            newCompn.schemaNode = schemaNode;
            newCompn.elementName = elementName;
            newCompn.elementDescription = elementDescription;
            newCompn.SetUseDefault(useDefault);
            if (HasChildren()) {
                for (int lcv = 0; lcv < base.GetText(); lcv++) {
                    newCompn.AddChild(GetAt(lcv));
                }
            } else {
                newCompn.elementValue = elementValue;
            }
            return newCompn;
        }
        /// <summary>
        /// Returns the child at the index, creating it when the slot is null or beyond the list.
        /// Example: with 2 children and index 4, fillers go in at 2 and 3 and the new child at 4,
        /// leaving 5. Each new child gets the composite's child schema for its index.
        /// </summary>
        private EdiElement2 GetOrCreateChild(int lcv) {
            CompositeSchemaNode idcsd = (CompositeSchemaNode)schemaNode;
            int msgCount = base.GetText();
            EdiElement2 child = null;
            if (lcv < msgCount) {
                child = GetAt(lcv);
            }
            if (child == null) {
                child = new EdiElement2();
                InitializeChild(child, idcsd, lcv);
                if (lcv < msgCount) {
                    SetAt(child, lcv);
                } else if (lcv >= msgCount) {
                    for (int lcv1 = msgCount; lcv1 < lcv; lcv1++) {
                        EdiElement2 filler = new EdiElement2();
                        InitializeChild(filler, idcsd, lcv1);
                        Add(filler);
                    }
                    Add(child);
                }
                child = GetAt(lcv);
            }
            return child;
        }
        private int GetMaxComponents() {
            int max;
            if (schemaNode == null) {
                max = 999999999;
            } else {
                max = ((CompositeSchemaNode)schemaNode).GetValue();
            }
            return max;
        }
        private void InitializeChild(EdiElement2 childLoc, CompositeSchemaNode pcIdcsd, int lcv)
        {
          if (pcIdcsd != null)
          {
            childLoc.Initialize(pcIdcsd.GetChild(lcv));
          }
        }
        private void ReportError(ErrorSink pd, int lS, string ts, EdiLoop tree, string fs, int lcv, int ps, int ID) {
            pd.WriteSegment(lS, ts, tree.GetCurrentIndex(), tree.GetName(), "000", "8", fs, lcv, ps, ID);
        }
        /// <summary>
        /// An optional composite with no children, or with an empty first child, is treated as
        /// absent and is not validated. Children are validated with 1-based positions. After that,
        /// only the component just after the last present one is checked for being required.
        /// </summary>
        private void ValidateChildren(EdiLoop tree, int pos, ErrorSink pd) {
            if (pd == null) {
                return;
            }
            EdiElement2 plInSim = null;
            if (IsOptional()) {
                if (base.GetText() <= 0) {
                    return;
                }
                plInSim = GetAt(0);
                if (plInSim.IsEmpty()) {
                    return;
                }
            }
            for (int lcv = 0; lcv < base.GetText(); lcv++) {
                plInSim = GetAt(lcv);
                plInSim.Validate(tree, lcv + 1, pd);
            }
            if (schemaNode != null) {
                CompositeSchemaNode pcIdcsd = (CompositeSchemaNode)schemaNode;
                // Example: a composite allowing 5 components with 3 present checks the schema
                // child at index 3, and reports error 13 if that child is required.
                if (pcIdcsd.GetValue() > base.GetText()) {
                    SchemaNode3 idxsd_ = pcIdcsd.GetChild(base.GetText());
                    if (!idxsd_.GetPath()) {
                        string message = "Sub component " + idxsd_.GetName() + " is required, but it's missing.";
                        ReportError(pd, 13, message, tree, "1", pos, tree.GetStartLine(pos), tree.GetStartOffset(pos));
                    }
                }
            }
        }
    }
}
