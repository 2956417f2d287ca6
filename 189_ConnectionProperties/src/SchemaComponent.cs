/*
 * Models one EDI data element as a tree node: a leaf holds a text value, while a composite holds
 * child SchemaComponent objects in the inherited list. A node may be bound to a SchemaNode
 * definition that supplies its element name, default value, composite flag and, through
 * SchemaSequence, its children's definitions by position. SetValueAt pads the child list as
 * needed, and output goes either to a StringBuilder through AppendTo or to an IEdiSink through
 * Write, which also reports a missing required subcomponent.
 */
using System.Text;

namespace ConnectionProperties
{
    internal sealed class SchemaComponent : ComponentList
    {
        private string elementValue;
        private string tag;
        private string mSchemaName;

        private SchemaNode schemaComponent;
        private bool usingSchemaNames;
        private int compIndex;

        public SchemaComponent()
        {
            elementValue = "";
            this.schemaComponent = null;
            usingSchemaNames = false;
            compIndex = 0;
            mSchemaName = "";
            tag = "";
        }

        public void Initialize(SchemaNode c)
        {
            BindDefinition(c, "");
        }

        /// <summary>
        /// Rebinds this node: the value becomes schemaName (null gives empty), existing children
        /// are discarded, and name and default come from the definition or are emptied when it is
        /// null.
        /// </summary>
        public void BindDefinition(SchemaNode c, string schemaName)
        {
            schemaComponent = c;
            elementValue = schemaName==null?"":schemaName;
            compIndex = 0;
            ClearItems();
            if (schemaComponent != null)
            {
                tag = schemaComponent.GetElementName();
                mSchemaName = schemaComponent.GetDefaultValue();
            }
            else
            {
                tag = "";
                mSchemaName = "";
            }
        }

        public string GetValue()
        {
            // Example: with the flag set and a default of "X" the result is "X"; with the flag
            // clear, or an empty default, it is the tag.
            string retVal = ((usingSchemaNames && mSchemaName.Length > 0)) ? mSchemaName : tag;
            return retVal;
        }

        public string GetResolvedName()
        {
            string s;
            // The definition's element name wins when the flag is set; otherwise the tag is used
            // unless StringUtil.Gp(tag) holds, in which case mSchemaName is returned.
            if (usingSchemaNames && GetDefinition() != null)
            {
                s = GetDefinition().GetElementName();
            }
            else if (!StringUtil.Gp(tag))
            {
                s = tag;
            }
            else
            {
                s = mSchemaName;
            }
            return s;
        }

        public void SetDisplayName(string s)
        {
            tag = s;
        }

        /// <summary>
        /// Recurses into every existing child, so children added later keep whatever flag they
        /// already had.
        /// </summary>
        public void SetActive(bool b)
        {
            usingSchemaNames = b;
            int i = 0;
            while (i < GetCount())
            {
                GetItem(i).SetActive(usingSchemaNames);
                i++;
            }
        }

        public string GetElementValue()
        {
            string s = elementValue;
            return s;
        }

        public void SetElementValue(string s)
        {
            elementValue = s;
            if (elementValue == null)
            {
                elementValue = "";
            }
        }

        /// <summary>
        /// Only the upper bound is checked here; a negative index reaches the ArrayList, which
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetValueAt(int c)
        {
            string c2;
            if (c >= GetCount())
            {
                throw EdiStrings.F(GetValue(), c);
            }
            c2 = GetItem(c).GetElementValue();
            return c2;
        }

        public void SetValueAt(int c, string d)
        {
            // Unlike GetValueAt, an index beyond the current children is accepted up to
            // getMaxComponents, and get fills the gap with empty children.
            if (c < 0 || c >= getMaxComponents())
            {
                throw EdiStrings.F(GetValue(), c);
            }
            get(c).SetElementValue(d);
        }

        public SchemaNode GetDefinition()
        {
            SchemaNode c = this.schemaComponent;
            return c;
        }

        /// <summary>
        /// Unlike BindDefinition, keeps the current value and children; for a composite it rebinds
        /// each existing child to the definition's child at the same position, recursively.
        /// </summary>
        public void SetDefinition(SchemaNode c)
        {
            this.schemaComponent = c;
            if (this.schemaComponent != null)
            {
                tag = this.schemaComponent.GetElementName();
                mSchemaName = this.schemaComponent.GetDefaultValue();
                if (this.schemaComponent.IsComposite())
                {
                    SchemaSequence c2 = (SchemaSequence)this.schemaComponent;
                    int i = 0;
                    while (i < GetCount())
                    {
                        GetItem(i).SetDefinition(c2.GetChild(i));
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// A definition decides by its composite flag even when children exist; without one, any
        /// child makes this a composite.
        /// </summary>
        public bool HasChildren()
        {
            bool retVal;
            if (this.schemaComponent != null)
            {
                retVal = this.schemaComponent.IsComposite();
            }
            else
            {
                retVal = GetCount() > 0;
            }

            return retVal;
        }

        public SchemaComponent GetChildAt(int c)
        {
            SchemaComponent c2;
            if (GetCount() <= c)
            {
                c2 = null;
            }
            else
            {
                c2 = GetItem(c);
            }
            return c2;
        }

        public int GetChildCount()
        {
            int i = GetCount();
            return i;
        }

        /// <summary>
        /// Drops trailing empty children as long as this node or the child reports IsMandatory,
        /// stopping at the first child from the end with a value or where neither does; example:
        /// four children, last two empty, all reporting IsMandatory, gives 2.
        /// </summary>
        public int GetEffectiveCount()
        {
            int i = GetCount();
            while (i > 0)
            {
                SchemaComponent lv = GetItem(i - 1);
                if (!lv.IsEmptyValue()
                     || (!IsMandatory() && !lv.IsMandatory()))
                {
                    break;
                }
                i--;
            }
            int c = i;
            return c;
        }

        /// <summary>
        /// True when there is no definition or the definition reports IsOptional; AppendTo,
        /// GetEffectiveCount and addXMLCompLoopToDoc branch on this result.
        /// </summary>
        public bool IsMandatory()
        {
            bool retVal = this.schemaComponent == null || this.schemaComponent.IsOptional();
            return retVal;
        }

        public bool IsEmptyValue()
        {
            bool retVal = elementValue == null || elementValue.Length == 0;
            return retVal;
        }

        /// <summary>
        /// A child without a definition takes the parent's child definition at the next position
        /// (the current count); a simple parent definition rejects children with EdiException 1099.
        /// </summary>
        public void AddChild(SchemaComponent c)
        {
            int size = GetCount();
            if (c.GetDefinition() == null && this.schemaComponent != null)
            {
                if (this.schemaComponent.IsComposite())
                {
                    SchemaSequence xe = (SchemaSequence)this.schemaComponent;
                    c.SetDefinition(xe.GetChild(size));
                }
                else
                {
                    string s = "Schema says component " + GetValue() + " is simple, but document contains composites.";
                    throw new EdiException(1099, s);
                }
            }
            AddItem(c);
        }

        /// <summary>
        /// The parameter shadows the field: true writes every child, false writes only up to
        /// GetEffectiveCount so trailing empties are trimmed, with delimiters.GetDecimalMark()
        /// between children but not after the last.
        /// </summary>
        public void AppendTo(DelimiterSet delimiters, bool usingSchemaNames, StringBuilder sb)
        {
            if (HasChildren())
            {
                int compCount = usingSchemaNames ? GetChildCount() : GetEffectiveCount();
                int i = 0; ;
                while (i < compCount)
                {
                    GetItem(i).AppendTo(delimiters, usingSchemaNames, sb);
                    if (i < compCount - 1)
                    {
                        sb.Append(delimiters.GetDecimalMark());
                    }
                    i++;
                }
            }
            else if (!(IsMandatory() && IsEmptyValue()))
            {
                // A leaf is written only when it has a value or IsMandatory is false; an empty
                // leaf for which IsMandatory holds produces nothing.
                EdiDialect.WriteField((Element)schemaComponent, GetElementValue(), delimiters, sb);
            }
        }

        public void Write(ControlNode log, int index, IEdiSink sink)
        {
            if (HasChildren())
            {
                addXMLCompLoopToDoc(log, index, sink);

            }
            else
            {
                ControlNode.G(log, sink, (Element)schemaComponent, GetElementValue(), index, 0);
            }

        }

        /// <summary>
        /// Children are added by reference, not cloned, so the copy and the original share child
        /// objects; SetActive runs before they are added and leaves their flags alone; a leaf
        /// copies its value.
        /// </summary>
        public override object Clone()
        {
            SchemaComponent comp = new SchemaComponent();
            comp.schemaComponent = this.schemaComponent;
            comp.mSchemaName = mSchemaName;
            comp.tag = tag;
            comp.SetActive(usingSchemaNames);
            if (HasChildren())
            {
                int i = 0;
                while (i < GetCount())
                {
                    comp.AddChild(GetItem(i));
                    i++;
                }
            }
            else
            {
                comp.elementValue = elementValue;
            }


            object obj = comp;
            return obj;
        }

        /// <summary>
        /// Returns child i, creating it if needed; example: with one child and i = 3, empty
        /// children are appended at 1 and 2, each bound to the definition's child there when a
        /// definition exists, then the new child at 3.
        /// </summary>
        private SchemaComponent get(int i)
        {
            SchemaSequence c = (SchemaSequence)this.schemaComponent;
            int count = GetCount();
            SchemaComponent lv = null;
            if (i < count)
            {
                lv = GetItem(i);
            }

            if (lv == null)
            {
                lv = new SchemaComponent();
                copySchemaComp(lv, c, i);

                if (i < count)
                {
                    SetItem(lv, i);
                }
                else if (i >= count) // fill with empties up to new element
                {
                    for (int j = count; j < i; j++)
                    {
                        SchemaComponent c2 = new SchemaComponent();
                        copySchemaComp(c2, c, j);
                        AddItem(c2);
                    }
                    AddItem(lv);
                }

                lv = GetItem(i);
            }
            SchemaComponent c3 = lv;
            return c3;
        }

        /// <summary>
        /// Upper bound for SetValueAt: the definition's child count, or a large fixed limit when
        /// unbound; a bound definition must be a SchemaSequence or the cast throws.
        /// </summary>
        private int getMaxComponents()
        {
            int i;
            if (this.schemaComponent == null)
            {
                i = 999999999;
            }
            else
            {
                i = ((SchemaSequence)this.schemaComponent).GetChildCount();
            }
            return i;
        }

        private void copySchemaComp(SchemaComponent newc, SchemaSequence parentComp, int i)
        {
            if (parentComp != null)
            {
                newc.Initialize(parentComp.GetChild(i));
            }
        }

        /// <summary>
        /// Forwards a validation error to the sink with fixed "000" and "8" arguments; what happens
        /// next depends on the IEdiSink implementation.
        /// </summary>
        private void addError(IEdiSink cv, int errorCode, string errorText, ControlNode p, string s, int segPos, int loopPos, int loopCount)
        {
            cv.ValidateAndWrite(errorCode, errorText, p.u(), p.B(), "000", "8", s, segPos, loopPos,
                          loopCount);
        }

        private void addXMLCompLoopToDoc(ControlNode log, int index, IEdiSink sink)
        {
            if (sink == null)
            {
                return;
            }
            SchemaComponent lastComp = null;
            // When IsMandatory holds, nothing is written and no check runs if there are no
            // children or the first child is empty.
            if (IsMandatory())
            {
                if (GetCount() == 0)
                {
                    return;
                }
                lastComp = GetItem(0);
                if (lastComp.IsEmptyValue())
                {
                    return;
                }
            }

            int i;
            for (i = 0; i < GetCount(); i++)
            {
                lastComp = GetItem(i);
                lastComp.Write(log, i + 1, sink);
            }

            // check for missing required subcomponents
            if (this.schemaComponent != null)
            {
                SchemaSequence e = (SchemaSequence)this.schemaComponent;

                // Only the first absent position is checked: with four defined children and two
                // present, child index 2 is tested and, if not optional, reported with error code
                // 13.
                if (e.GetChildCount() > GetCount())
                {
                    SchemaNode required = e.GetChild(GetCount());
                    if (!required.IsOptional())
                    {
                        string s = "Sub component " + required.GetElementName() + " is required, but it's missing.";
                        addError(sink, 13, s, log, "1",
                                 index, log.r(index), log.w(index));
                    }
                }

            }
        }

    }
}
