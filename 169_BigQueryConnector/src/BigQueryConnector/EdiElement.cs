/*
 * Models one element of a segment as a tree node: a leaf keeps a content string, and a composite
 * keeps child EdiElements in the inherited list. The bound schema definition drives the node's
 * names, the binding of each child by position, its optionality, and whether it counts as
 * composite. AppendTo writes the tree out with the component separator, trimming empty optional
 * trailing children unless asked not to. Validate walks the same tree and sends problems to an
 * IErrorSink. The class declares a new ClearItems that returns the schema definition, so the base
 * list clear is reached only through base.
 */
namespace BigQueryConnector {
    using System.Data.Common;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    
    
    internal sealed class EdiElement : ComponentList {
        
        private string content;
        
        private string name;
        
        private string alternateName;
        
        /// <summary>
        /// Null means unbound: the element then counts as optional, GetMaxChildCount puts no real
        /// limit on it, and HasChildren falls back to the size of the child list.
        /// </summary>
        private IFieldDefinition schemaComponent;
        
        /// <summary>
        /// When set, the display and resolved names prefer the alternate form; SetUseAlternateName
        /// pushes the flag down to the children that exist at that moment.
        /// </summary>
        private bool useAlternateName;
        
        private int index;

        public EdiElement() {
            this.content = "";
            this.schemaComponent = null;
            this.useAlternateName = false;
            this.index = 0;
            this.alternateName = "";
            this.name = "";
        }
        
        public void BindSchema(IFieldDefinition definition) {
            this.BindSchemaWithContent(definition, "");
        }
        
        /// <summary>
        /// Rebinds from scratch: null content becomes "", the index resets and all children are
        /// dropped, then both names are refreshed from the definition or blanked when it is null.
        /// </summary>
        public void BindSchemaWithContent(IFieldDefinition definition, string value) {
            this.schemaComponent = definition;
            this.content = ((value == null) 
                        ? "" : value);
            this.index = 0;
            // base is required here, because ClearItems declared in this class returns the schema
            // and clears nothing.
            base.ClearItems();
            if ((this.schemaComponent != null)) {
                this.name = this.schemaComponent.N();
                this.alternateName = this.schemaComponent.J();
            }
            else {
                this.name = "";
                this.alternateName = "";
            }
        }
        
        public string GetDisplayName() {
            string displayName;
            // The alternate name is used only when the flag is on and it isn't empty; for example,
            // with the flag on and alternateName "", the plain name is returned.
            displayName = ((this.useAlternateName 
                        && (this.alternateName.Length > 0)) 
                        ? this.alternateName : this.name);
            return displayName;
        }
        
        public string GetResolvedName() {
            string resolvedName;
            if ((this.useAlternateName 
                        && (this.ClearItems() != null))) {
                resolvedName = this.ClearItems().N();
            }
            else {
                // Without the flag or a schema, name wins unless TextUtil.yl(name) is true, in
                // which case alternateName is returned.
                if ((TextUtil.yl(this.name) == false)) {
                    resolvedName = this.name;
                }
                else {
                    resolvedName = this.alternateName;
                }
            }
            return resolvedName;
        }
        
        public void SetElementName(string value) {
            this.name = value;
        }
        
        public void SetUseAlternateName(bool value) {
            this.useAlternateName = value;
            // Children added after this call don't inherit the flag, because AddChild doesn't set
            // it.
            for (int position = 0; (position < this.GetCount()); position = (position + 1)) {
                this.GetItem(position).SetUseAlternateName(this.useAlternateName);
            }
        }
        
        public string GetContent() {
            string value;
            value = this.content;
            return value;
        }
        
        public void SetContent(string value) {
            this.content = value;
            if ((this.content == null)) {
                this.content = "";
            }
        }
        
        public string GetChildContent(int position) {
            string value;
            // Only the upper bound is checked here; a negative position reaches the List indexer,
            // which throws its own out-of-range exception.
            if ((position >= this.GetCount())) {
                throw StringUtil.I(this.GetDisplayName(), position);
            }
            value = this.GetItem(position).GetContent();
            return value;
        }
        
        public void SetChildContent(int position, string value) {
            // The range runs from 0 up to GetMaxChildCount() - 1, so writing past the current end
            // is allowed and GetOrCreateChild fills the gap.
            if (((position >= 0) 
                        && (position < this.GetMaxChildCount())) == false) {
                throw StringUtil.I(this.GetDisplayName(), position);
            }
            this.GetOrCreateChild(position).SetContent(value);
        }
        
        /// <summary>
        /// Hides the inherited list clear: through an EdiElement reference this returns the bound
        /// schema and leaves the children untouched.
        /// </summary>
        public new IFieldDefinition ClearItems() {
            IFieldDefinition definition;
            definition = this.schemaComponent;
            return definition;
        }
        
        /// <summary>
        /// Unlike BindSchemaWithContent, this keeps content and children; when Q() is true it
        /// rebinds each existing child i to composite.D(i), recursively.
        /// </summary>
        public void SetSchemaComponent(IFieldDefinition definition) {
            this.schemaComponent = definition;
            if ((this.schemaComponent != null)) {
                this.name = this.schemaComponent.N();
                this.alternateName = this.schemaComponent.J();
                if ((this.schemaComponent.Q() == true)) {
                    ICompositeDefinition composite;
                    composite = ((ICompositeDefinition)(this.schemaComponent));
                    for (int position = 0; (position < this.GetCount()); position = (position + 1)) {
                        this.GetItem(position).SetSchemaComponent(composite.D(position));
                    }
                }
            }
        }
        
        /// <summary>
        /// A bound schema decides on its own, so a composite with an empty list still reports true;
        /// an unbound element is composite only once it has children.
        /// </summary>
        public bool HasChildren() {
            bool result;
            if ((this.schemaComponent != null)) {
                result = this.schemaComponent.Q();
            }
            else {
                result = (this.GetCount() > 0);
            }
            return result;
        }
        
        public EdiElement TryGetChild(int position) {
            EdiElement child;
            // Positions at or past the end give null instead of throwing; a negative position
            // isn't guarded.
            if ((this.GetCount() <= position)) {
                child = null;
            }
            else {
                child = this.GetItem(position);
            }
            return child;
        }
        
        public int GetChildCount() {
            int count;
            count = this.GetCount();
            return count;
        }
        
        /// <summary>
        /// Trims from the end: a trailing child is dropped while its own content is empty and
        /// either this element or that child is optional, and the first child that fails the test
        /// stops the loop. For example, four children whose last two are empty and optional give 2.
        /// </summary>
        public int CountNonEmptyChildren() {
            int count;
            count = this.GetCount();
            while ((count > 0)) {
                EdiElement child;
                child = this.GetItem((count - 1));
                // Only the child's own content string is checked, so a composite child whose
                // content is empty counts as empty here.
                if (!(child.IsContentEmpty() 
                            && (this.IsOptional() || child.IsOptional()))) {
                    break;
                }
                count = (count - 1);
            }
            return count;
        }
        
        public bool IsOptional() {
            bool result;
            // An unbound element always counts as optional.
            result = ((this.schemaComponent == null) 
                        || this.schemaComponent.L());
            return result;
        }
        
        public bool IsContentEmpty() {
            bool result;
            result = ((this.content == null) 
                        || (this.content.Length == 0));
            return result;
        }
        
        public void AddChild(EdiElement child) {
            int position;
            position = this.GetCount();
            // A child with no schema of its own is bound to composite.D at the position it is
            // about to take; if this element's schema isn't composite, the child is rejected with
            // error 1099.
            if (((child.ClearItems() == null) 
                        && (this.schemaComponent != null))) {
                if ((this.schemaComponent.Q() == true)) {
                    ICompositeDefinition composite;
                    composite = ((ICompositeDefinition)(this.schemaComponent));
                    child.SetSchemaComponent(composite.D(position));
                }
                else {
                    string message;
                    message = ("Schema says component " 
                                + (this.GetDisplayName() + " is simple, but document contains composites."));
                    throw new ArchiveException(1099, message);
                }
            }
            this.AddItem(child);
        }
        
        public void AppendTo(SyntaxSeparators separators, bool includeTrailingEmpty, System.Text.StringBuilder builder) {
            if ((this.HasChildren() == false)) {
                // A leaf that is optional and empty writes nothing at all; any other leaf is
                // written through IEdiContext.X with its schema cast to ComponentDefinition.
                if (((this.IsOptional() 
                            && this.IsContentEmpty()) == false)) {
                    IEdiContext.X(((ComponentDefinition)(this.schemaComponent)), this.GetContent(), separators, builder);
                }
            }
            else {
                int count;
                // includeTrailingEmpty keeps every child; otherwise the empty optional tail is
                // cut, as CountNonEmptyChildren shows.
                count = (includeTrailingEmpty ? this.GetChildCount() : this.CountNonEmptyChildren());
                for (int position = 0; (position < count); position = (position + 1)) {
                    this.GetItem(position).AppendTo(separators, includeTrailingEmpty, builder);
                    // Separators go between children only, so three children give child0,
                    // separator, child1, separator, child2 with none after the last.
                    if ((position < (count - 1))) {
                        builder.Append(separators.I());
                    }
                }
            }
        }
        
        public void Validate(EdiSegment segment, int position, IErrorSink sink) {
            if (this.HasChildren()) {
                this.ValidateChildren(segment, position, sink);
            }
            else {
                // A leaf is checked through EdiSegment.X with its position in the segment and 0 as
                // the component position.
                EdiSegment.X(segment, sink, ((ComponentDefinition)(this.schemaComponent)), this.GetContent(), position, 0);
            }
        }
        
        /// <summary>
        /// Copies the schema, the names and the flag; a leaf copies its content, but a composite
        /// adds the same child instances, so the copy and the original share their children.
        /// </summary>
        public override object Clone() {
            EdiElement copy;
            copy = new EdiElement();
            copy.schemaComponent = this.schemaComponent;
            copy.name = this.name;
            copy.alternateName = this.alternateName;
            copy.SetUseAlternateName(this.useAlternateName);
            if ((this.HasChildren() == false)) {
                copy.content = this.content;
            }
            else {
                for (int position = 0; (position < this.GetCount()); position = (position + 1)) {
                    copy.AddChild(this.GetItem(position));
                }
            }
            object result;
            result = copy;
            return result;
        }
        
        /// <summary>
        /// Reuses the existing child at position when it is non-null; otherwise it creates one
        /// bound to composite.D(position), replacing a null slot or appending at the end.
        /// </summary>
        private EdiElement GetOrCreateChild(int position) {
            ICompositeDefinition composite;
            composite = ((ICompositeDefinition)(this.schemaComponent));
            int count;
            count = this.GetCount();
            EdiElement child;
            child = null;
            if ((position < count)) {
                child = this.GetItem(position);
            }
            if ((child == null)) {
                child = new EdiElement();
                this.BindChildSchema(child, composite, position);
                if ((position < count)) {
                    this.SetItem(child, position);
                }
                else {
                    // Positions between the old end and the target get bound empty fillers so that
                    // indexes stay contiguous; for example, with count 1 and position 3, fillers
                    // go in at 1 and 2 and the child at 3.
                    for (int fillPosition = count; (fillPosition < position); fillPosition = (fillPosition + 1)) {
                        EdiElement filler;
                        filler = new EdiElement();
                        this.BindChildSchema(filler, composite, fillPosition);
                        this.AddItem(filler);
                    }
                    this.AddItem(child);
                }
                child = this.GetItem(position);
            }
            EdiElement result;
            result = child;
            return result;
        }
        
        private int GetMaxChildCount() {
            int count;
            if ((this.schemaComponent == null)) {
                // With no schema this gives a very large bound, so SetChildContent accepts almost
                // any position.
                count = 999999999;
            }
            else {
                count = ((ICompositeDefinition)(this.schemaComponent)).t();
            }
            return count;
        }
        
        private void BindChildSchema(EdiElement child, ICompositeDefinition composite, int position) {
            // A null composite, as for an unbound parent, leaves the new child unbound.
            if ((composite != null)) {
                child.BindSchema(composite.D(position));
            }
        }
        
        private void ReportValidationError(IErrorSink sink, int code, string message, EdiSegment segment, string severity, int position, int line, int column) {
            sink.ReportError(code, message, segment.b(), segment.D(), "000", "8", severity, position, line, column);
        }
        
        /// <summary>
        /// Does nothing without a sink; an optional composite with no children, or with an empty
        /// first child, is skipped entirely.
        /// </summary>
        private void ValidateChildren(EdiSegment segment, int position, IErrorSink sink) {
            if ((sink == null)) {
                return;
            }
            EdiElement child;
            child = null;
            if (this.IsOptional()) {
                if ((this.GetCount() > 0) == false) {
                    return;
                }
                child = this.GetItem(0);
                if (child.IsContentEmpty()) {
                    return;
                }
            }
            for (int childPosition = 0; (childPosition < this.GetCount()); childPosition = (childPosition + 1)) {
                child = this.GetItem(childPosition);
                // Children are validated with 1-based positions, so the first child is reported as
                // component 1.
                child.Validate(segment, (childPosition + 1), sink);
            }
            if ((this.schemaComponent != null)) {
                ICompositeDefinition composite;
                composite = ((ICompositeDefinition)(this.schemaComponent));
                // Only the first absent child, at index GetCount(), is checked; it is reported as
                // error 13 with severity "1" when its L() is false.
                if ((composite.t() > this.GetCount())) {
                    IFieldDefinition missing;
                    missing = composite.D(this.GetCount());
                    if ((missing.L() == false)) {
                        string message;
                        message = ("Sub component " 
                                    + (missing.N() + " is required, but it\'s missing."));
                        this.ReportValidationError(sink, 13, message, segment, "1", position, segment.J(position), segment.r(position));
                    }
                }
            }
        }
    }
}
