/*
 * Holds every repetition of one field, with a string value and a component list for each
 * repetition. The two lists run in parallel and are indexed by the current repeat index. Value and
 * component accessors always act on the repetition at that index. The schema node supplies the
 * display names and a definition for each component. The validation and attribute methods step
 * through each repetition in turn, then set the index back to 0, so a caller's earlier index is
 * not restored.
 */
using System;
using System.Text;

namespace ConnectionProperties
{
    internal sealed class FieldRepetitions : ValidatorBase
    {
        /// <summary>
        /// Bound by Attach, Reset or SetSchemaNode. When it is null, the field counts as optional,
        /// has no component limit, and decides whether it is composite from its own items.
        /// </summary>
        private SchemaNode schemaNode;

        private string elementName = "";
        private string typeName = "";

        /// <summary>
        /// Set back to 0 by Reset and by every SetRepeatIndex call.
        /// </summary>
        private int position;
        /// <summary>
        /// Count of repetitions, never below 1. AddRepeat and RemoveRepeat keep it equal to the
        /// length of values and groups.
        /// </summary>
        private int repeatCount;

        private int repeatIndex;

        private int lineNumber;
        private int linePosition;
        private bool nil;

        /// <summary>
        /// Raw text of each repetition, kept in step with groups. The constructor and Reset leave
        /// exactly one entry here.
        /// </summary>
        private System.Collections.Generic.IList<string> values = new System.Collections.Generic.List<string>();

        /// <summary>
        /// One ComponentList per repetition, cast back on every read.
        /// </summary>
        private NodeList groups = new NodeList();

        public FieldRepetitions()
        {
            // Starts with a single repetition: an empty value and an empty group, so the current
            // accessors work at index 0 straight away.
            this.schemaNode = null;
            this.position = 0;
            this.repeatCount = 1;
            this.repeatIndex = 0;
            ComponentList group = new ComponentList();
            this.groups.Add(group);
            this.values.Add("");
            this.nil = false;
        }

        public FieldRepetitions(int lineNumber, int linePosition)
            : this()
        {
            this.lineNumber = lineNumber;
            this.linePosition = linePosition;
        }

        public void Attach(SchemaNode node)
        {
            this.Reset(node, "");
        }

        public void Reset(SchemaNode node, string value)
        {
            // Clears all repetitions down to one, holding the given value, and rebinds names from
            // the node. An Attach call passes an empty value.
            this.position = 0;
            this.repeatCount = 1;
            this.repeatIndex = 0;
            this.schemaNode = node;
            if (this.schemaNode != null)
            {
                this.elementName = this.schemaNode.GetElementName();
                this.typeName = this.schemaNode.GetDefaultValue();
            }
            else
            {
                this.elementName = "";
                this.typeName = "";
            }
            ComponentList group = new ComponentList();
            this.values.Clear();
            this.groups.Clear();
            this.groups.Add(group);
            this.values.Add(value);
        }

        public string DisplayName()
        {
            // Only a nil field shows the type name, and only when that name is non-empty.
            // Otherwise the element name is shown.
            return (this.nil && this.typeName.Length > 0 ? this.typeName : this.elementName);
        }

        public string GetNodeName()
        {
            // A field that is not nil, or has no schema, gives its element name, or the type name
            // when the element name is empty. A nil field with a schema gives the schema's element
            // name.
            return (!this.nil || this.GetSchemaNode() == null ? (StringUtil.IsNullOrEmpty(this.elementName) ? this.typeName : this.elementName) : this.GetSchemaNode().GetElementName());
        }

        public void SetElementName(string name)
        {
            this.elementName = name;
        }

        public string GetElementTypeName()
        {
            return this.typeName;
        }

        public ComponentList CurrentGroup()
        {
            return (ComponentList)this.groups[this.GetRepeatIndex()];
        }

        public void SetNil(bool value)
        {
            this.nil = value;
            // Sets the active flag of every component in every repetition to the nil flag, not
            // only those in the current group.
            int groupIndex = 0;
            while (groupIndex < this.groups.Count)
            {
                ComponentList group = (ComponentList)this.groups[groupIndex];
                for (int i = 0; i < group.GetCount(); ++i)
                    group.GetItem(i).SetActive(this.nil);
                ++groupIndex;
            }
        }

        public string CurrentValue()
        {
            return this.values[this.GetRepeatIndex()];
        }

        public void SetCurrentValue(string value)
        {
            // Null is stored as "" so that FirstChar, IsBlankCurrent and WriteTo never see null.
            if (value == null)
                value = "";
            this.values[this.GetRepeatIndex()] = value;
        }

        public char FirstChar()
        {
            string value = this.CurrentValue();
            // Gives '\0' for an empty value, so callers can test the first character without a
            // length check.
            return (value != null && value.Length > 0 ? value[0] : '\0');
        }

        public int CurrentInt()
        {
            return EdiStrings.ParseInt(this.CurrentValue());
        }

        public string CurrentText()
        {
            return this.CurrentValue();
        }

        public string GetValueAt(int index)
        {
            // Reads are bounded by the components already present. An index past them throws and
            // does not create anything.
            if (index < 0 || index >= this.GetItemCount())
                throw EdiStrings.CreateIndexException(this.DisplayName(), index);
            return this.GetItemAt(index).GetElementValue();
        }

        public void SetStringAt(int index, string value)
        {
            // Writes are bounded by the schema's child count, not the current count, so a write
            // may grow the group through GetOrCreateItem.
            if (index < 0 || index >= this.GetMaxComponents())
                throw EdiStrings.CreateIndexException(this.DisplayName(), index);
            this.GetOrCreateItem(index).SetElementValue(value);
        }

        public void SetPartAt(int index, int part, string value)
        {
            if (index < 0 || index >= this.GetMaxComponents())
                throw EdiStrings.CreateIndexException(this.DisplayName(), index);
            this.GetOrCreateItem(index).SetValueAt(part, value);
        }

        public SchemaNode GetSchemaNode()
        {
            SchemaNode result = this.schemaNode;
            return result;
        }

        public void SetSchemaNode(SchemaNode node)
        {
            this.schemaNode = node;
            // Unlike Reset, this keeps all values and groups. For a composite it rebinds component
            // j of each repetition to child j of the sequence.
            if (this.schemaNode != null)
            {
                this.elementName = this.schemaNode.GetElementName();
                this.typeName = this.schemaNode.GetDefaultValue();
                if (this.schemaNode.IsComposite())
                {
                    SchemaSequence sequence = (SchemaSequence)this.schemaNode;
                    // Loops over values.Count, which equals the number of groups, so every
                    // repetition is rebound.
                    int groupCount = this.values.Count;
                    for (int i = 0; i < groupCount; ++i)
                    {
                        ComponentList group = (ComponentList)this.groups[i];
                        for (int j = 0; j < group.GetCount(); ++j)
                            group.GetItem(j).SetDefinition(sequence.GetChild(j));
                    }
                }
            }
        }

        public int ExtraRepeats()
        {
            // A single repetition counts as no extras: a count of 1 gives 0, and a count of 3
            // gives 3.
            int result = (this.repeatCount > 1 ? this.repeatCount : 0);
            return result;
        }

        public int RewindRepeats()
        {
            // Searches backwards from the last repetition for one that has content, then restores
            // the index it started with. Example: three simple repetitions where the second and
            // third are blank give 2, then 1 as the answer. All blank gives 0.
            int count = this.repeatCount;
            int index = this.GetRepeatIndex();
            while (count > 0)
            {
                this.SetRepeatIndex(count - 1);
                if ((this.HasChildren() && this.LastNonEmptyCount() > 0) || (!this.HasChildren() && !this.IsBlankCurrent()))
                    break;
                --count;
            }
            this.SetRepeatIndex(index);
            int result = count;
            return result;
        }

        public int GetRepeatIndex()
        {
            int result = this.repeatIndex;
            return result;
        }

        public void SetRepeatIndex(int index)
        {
            // Accepts only 0 to repeatCount - 1. Any other value throws EdiException 1022 and
            // leaves the index unchanged.
            if (index < 0 || index >= this.repeatCount)
                throw new EdiException(1022, "Invalid repeat index value.");
            this.repeatIndex = index;
            this.position = 0;
        }

        public bool HasChildren()
        {
            bool result;
            // With a schema, being composite is decided by the schema alone. Without one, the
            // field is composite if the current repetition has any components.
            if (this.schemaNode != null)
                result = this.schemaNode.IsComposite();
            else
                result = this.GetItemCount() > 0;
            return result;
        }

        public SchemaComponent GetItemAt(int index)
        {
            ComponentList group = this.CurrentGroup();
            // Gives null instead of throwing when the index is past the end of the current group.
            if (group.GetCount() <= index)
                return null;
            SchemaComponent result = group.GetItem(index);
            return result;
        }

        public int GetItemCount()
        {
            int result = this.CurrentGroup().GetCount();
            return result;
        }

        public int LastNonEmptyCount()
        {
            // Drops trailing components while the last one is empty and either the field's schema
            // is optional or that component is mandatory. Example: items A, B, C where C is empty
            // and the schema is optional give 2.
            int count = this.GetItemCount();
            while (count > 0)
            {
                SchemaComponent item = this.GetItemAt(count - 1);
                if (item.IsEmptyValue() && (this.IsOptionalSchema() || item.IsMandatory()))
                    --count;
                else
                    break;
            }
            int result = count;
            return result;
        }

        public bool IsOptionalSchema()
        {
            // A missing schema counts as optional.
            bool result = this.schemaNode == null || this.schemaNode.IsOptional();
            return result;
        }

        public bool IsBlankCurrent()
        {
            bool result = EdiStrings.IsBlank(this.CurrentValue());
            return result;
        }

        public override bool Validate(string name)
        {
            // Looks only in the current repetition. It gives true when the first component whose
            // resolved name matches has a non-empty value, and false when none matches.
            for (int i = 0; i < this.GetItemCount(); ++i)
            {
                SchemaComponent item = this.GetItemAt(i);
                if (EdiStrings.NamesEqual(name, item.GetResolvedName()))
                    return !item.IsEmptyValue();
            }
            return false;
        }

        public int GetLineNumber()
        {
            int result = this.lineNumber;
            return result;
        }

        public int GetLinePosition()
        {
            int result = this.linePosition;
            return result;
        }

        public void AddRepeat()
        {
            // Adds an empty group and an empty value together, so the parallel lists stay in step.
            // The new repetition becomes current.
            ComponentList group = new ComponentList();
            this.groups.Add(group);
            this.values.Add("");
            ++this.repeatCount;
            this.repeatIndex = this.repeatCount - 1;
        }

        /// <summary>
        /// Drops the last repetition and steps the index back only when it pointed at the dropped
        /// repetition.
        /// </summary>
        public void RemoveRepeat()
        {
            if (this.repeatCount <= 1)
                return;
            --this.repeatCount;
            if (this.repeatIndex >= this.repeatCount)
                this.repeatIndex = this.repeatCount - 1;
            // Always removes the last group and value, whatever the current index is.
            this.groups.RemoveItemAt(this.groups.Count - 1);
            this.values.RemoveAt(this.values.Count - 1);
        }

        public void AppendItem(SchemaComponent item)
        {
            ComponentList group = this.CurrentGroup();
            // The item's position is the current group's count, so the sequence child with that
            // index becomes its definition.
            int index = group.GetCount();
            // An item that already has a definition keeps it. Without a schema, items are added
            // with no definition check at all.
            if (item.GetDefinition() == null && this.schemaNode != null)
            {
                if (this.schemaNode.IsComposite())
                    item.SetDefinition(((SchemaSequence)this.schemaNode).GetChild(index));
                else
                {
                    string message = "Schema says element " + this.DisplayName() + " is simple, but document contains composites.";
                    throw new EdiException(1099, message);
                }
            }
            group.AddItem(item);
        }

        public void WriteTo(DelimiterSet delimiters, bool includeEmpty, StringBuilder builder)
        {
            if (this.HasChildren())
            {
                // When empty parts are left out, trailing empty components are trimmed. Example:
                // A, B and an empty optional C are written as A, the separator, then B.
                int count = (includeEmpty ? this.GetItemCount() : this.LastNonEmptyCount());
                for (int i = 0; i < count; ++i)
                {
                    this.GetItemAt(i).AppendTo(delimiters, includeEmpty, builder);
                    // Separators go only between components, never after the last one written.
                    if (i < count - 1)
                        builder.Append(delimiters.GetSubElementSeparator());
                }
            }
            else if (!(this.IsOptionalSchema() && this.IsBlankCurrent()))
                EdiDialect.WriteField((Element)this.schemaNode, this.CurrentValue(), delimiters, builder);
        }

        public void Validate(ControlNode node, int elementIndex, IEdiSink sink)
        {
            if (this.schemaNode == null || sink == null)
                return;
            // Reports error 32 once for the whole field when there are more repetitions than
            // maxOccurs, then still validates each repetition.
            if (this.repeatCount > this.schemaNode.GetMaxOccurs())
            {
                string message = "Field " + this.DisplayName() + " has " + this.repeatCount + " repetitions, but schema only allows " + this.schemaNode.GetMaxOccurs() + ".";
                sink.AddError(32, message, node.GetSegmentId(), node.GetSegmentNumber(), "000", "8", "12", elementIndex, node.GetElementLine(elementIndex), node.GetElementColumn(elementIndex));
            }
            for (int i = 0; i < this.repeatCount; ++i)
            {
                this.SetRepeatIndex(i);
                if (this.HasChildren())
                    this.ValidateComponents(node, elementIndex, sink);
                else
                    ControlNode.ValidateSimple(node, sink, (Element)this.schemaNode, this.CurrentValue(), elementIndex, 0);
            }
            // Leaves the field at its first repetition, whatever the index was before.
            this.SetRepeatIndex(0);
        }

        public void ValidateAgainst(SchemaNode definition, int elementIndex, ControlNode node, IEdiSink sink)
        {
            // Does the same as Validate but uses the given definition instead of the bound schema
            // node. Composites are checked from GetPopulatedGroup, so a plain value on a composite
            // field still gets checked.
            if (definition == null || sink == null)
                return;
            if (this.repeatCount > definition.GetMaxOccurs())
            {
                string message = "Field " + this.DisplayName() + " has " + this.repeatCount + " repetitions, but schema only allows " + definition.GetMaxOccurs() + ".";
                sink.AddError(32, message, node.GetSegmentId(), node.GetSegmentNumber(), "000", "8", "12", elementIndex, node.GetElementLine(elementIndex), node.GetElementColumn(elementIndex));
            }
            for (int i = 0; i < this.repeatCount; ++i)
            {
                this.SetRepeatIndex(i);
                if (definition.IsComposite())
                    ControlNode.ValidateComposite(node, sink, (SchemaSequence)definition, elementIndex, this.GetPopulatedGroup());
                else
                    ControlNode.ValidateSimple(node, sink, (Element)definition, this.CurrentValue(), elementIndex, 0);
            }
            this.SetRepeatIndex(0);
        }

        public void ValidateAttributes(int elementIndex, string segmentName, int segmentNumber, IEdiSink sink)
        {
            // Only a composite with a schema is checked. The sequence reads the current repetition
            // through this object, so SetRepeatIndex must come before each call.
            if (this.schemaNode == null || sink == null || !this.HasChildren())
                return;
            SchemaSequence sequence = (SchemaSequence)this.schemaNode;
            for (int i = 0; i < this.repeatCount; ++i)
            {
                this.SetRepeatIndex(i);
                sequence.SetFieldValues(this, elementIndex, segmentName, segmentNumber, this.lineNumber, this.linePosition, sink);
            }
            this.SetRepeatIndex(0);
        }

        private SchemaComponent GetOrCreateItem(int index)
        {
            // Gives the component at index, creating it if needed. Missing slots up to it are
            // filled with components built from their sequence children. Example: with 2 items and
            // an index of 4, fillers are made at 2 and 3, then the item goes at 4, for a count of
            // 5.
            ComponentList group = this.CurrentGroup();
            SchemaSequence sequence = (SchemaSequence)this.schemaNode;
            int count = group.GetCount();
            SchemaComponent item = null;
            if (index < count)
                item = group.GetItem(index);
            // A null slot inside the current range is replaced in place, with no filler added.
            if (item == null)
            {
                item = new SchemaComponent();
                this.InitializeItem(item, sequence, index);
                if (index < count)
                    group.SetItem(item, index);
                else
                {
                    for (int i = count; i < index; ++i)
                    {
                        SchemaComponent filler = new SchemaComponent();
                        this.InitializeItem(filler, sequence, i);
                        group.AddItem(filler);
                    }
                    group.AddItem(item);
                }
                // Reads the component back from the group, so the caller gets the instance stored
                // there.
                item = group.GetItem(index);
            }
            SchemaComponent result = item;
            return result;
        }

        private int GetMaxComponents()
        {
            int result;
            // Without a schema, index checks allow a very large range, so in practice there is no
            // limit.
            if (this.schemaNode == null)
                result = 999999999;
            else
                result = ((SchemaSequence)this.schemaNode).GetChildCount();
            return result;
        }

        private void InitializeItem(SchemaComponent item, SchemaSequence sequence, int index)
        {
            // Without a sequence, the item is left uninitialized.
            if (sequence != null)
                item.Initialize(sequence.GetChild(index));
        }

        private void ValidateComponents(ControlNode node, int elementIndex, IEdiSink sink)
        {
            // Wraps plain repetition values into single components before checking, so a composite
            // that got only text still gets validated.
            this.EnsureComponents();
            if (sink == null)
                return;
            // An optional composite whose first component is empty, or that has none, is skipped
            // entirely, including the missing-component check below.
            if (this.IsOptionalSchema())
            {
                if (this.GetItemCount() <= 0 || this.GetItemAt(0).IsEmptyValue())
                    return;
            }
            for (int i = 0; i < this.GetItemCount(); ++i)
            {
                SchemaComponent item = this.GetItemAt(i);
                // Component positions given to Write start at 1.
                item.Write(node, i + 1, sink);
            }
            if (this.schemaNode != null)
            {
                SchemaSequence sequence = (SchemaSequence)this.schemaNode;
                if (sequence.GetChildCount() > this.GetItemCount())
                {
                    // Checks only the first schema child after the present components. Example:
                    // with 4 children and 2 items, child 2 is tested and child 3 is not.
                    SchemaNode missing = sequence.GetChild(this.GetItemCount());
                    if (!missing.IsOptional())
                    {
                        string message = "Component " + missing.GetElementName() + " is required, but it's missing.";
                        this.ReportError(sink, 13, message, node, "1", elementIndex, this.lineNumber, this.linePosition);
                    }
                }
            }
        }

        private void ReportError(IEdiSink sink, int code, string message, ControlNode node, string errorCode, int elementIndex, int line, int column)
        {
            // Always reports with "000" and "8" in the fixed places, together with the line and
            // position stored on this field.
            sink.AddError(code, message, node.GetSegmentId(), node.GetSegmentNumber(), "000", "8", errorCode, elementIndex, line, column);
        }

        private ComponentList GetPopulatedGroup()
        {
            ComponentList result = null;
            try
            {
                result = this.CurrentGroup();
            }
            catch (Exception)
            {
            }
            // The group is returned as it is when it already has components or the value is blank.
            // Otherwise the plain value is wrapped as one component with no definition.
            if (result == null || result.GetCount() > 0 || EdiStrings.IsBlank(this.CurrentValue()))
                return result;
            SchemaComponent item = new SchemaComponent();
            item.SetElementValue(this.CurrentValue());
            // Adds the new component to the live group, so it stays there after validation.
            result.AddItem(item);
            return result;
        }

        private void EnsureComponents()
        {
            if (!this.HasChildren())
                return;
            SchemaSequence sequence = (SchemaSequence)this.GetSchemaNode();
            SchemaNode first = sequence.GetChild(0);
            // Goes by the number of values and adds any missing group, so each value has a group
            // before it is read.
            int groupCount = this.values.Count;
            for (int i = 0; i < groupCount; ++i)
            {
                if (this.groups.Count <= i)
                    this.groups.Add(new ComponentList());
                ComponentList group = (ComponentList)this.groups[i];
                // Only an empty group with a non-blank value gets a component, bound to the
                // sequence's first child. Groups that already have components are left untouched.
                if (group.GetCount() <= 0 && !EdiStrings.IsBlank(this.values[i]))
                {
                    SchemaComponent item = new SchemaComponent();
                    item.SetElementValue(this.values[i]);
                    item.SetDefinition(first);
                    group.AddItem(item);
                }
            }
        }

        /// <summary>
        /// Copies every repetition with its value and copies of its components, and keeps the
        /// repeat index.
        /// </summary>
        public override object Clone()
        {
            // Shares the schema node but copies each component through its own Clone, so edits to
            // the copy do not reach this field's components.
            FieldRepetitions copy = new FieldRepetitions();
            copy.schemaNode = this.schemaNode;
            copy.elementName = this.elementName;
            copy.typeName = this.typeName;
            copy.lineNumber = this.lineNumber;
            copy.linePosition = this.linePosition;
            // Runs before the groups are replaced, so it acts only on the constructor's empty
            // group. The cloned components do not go through SetNil.
            copy.SetNil(this.nil);
            // Empties the constructor's single repetition so the loop below can rebuild the
            // parallel lists from scratch.
            copy.groups.Clear();
            copy.values.Clear();
            for (int r = 0; r < this.repeatCount; ++r)
            {
                ComponentList source = (ComponentList)this.groups[r];
                ComponentList group = new ComponentList();
                for (int i = 0; i < source.GetCount(); ++i)
                {
                    SchemaComponent item = source.GetItem(i);
                    group.AddItem(item == null ? null : (SchemaComponent)item.Clone());
                }
                copy.groups.Add(group);
                copy.values.Add(this.values[r]);
            }
            // Set after the loop because the cleared lists no longer match the constructor's count
            // of 1.
            copy.repeatCount = this.repeatCount;
            copy.repeatIndex = this.repeatIndex;
            object result = copy;
            return result;
        }
    }
}
