/*
 * Derives report column definitions from a parsed schema type, rooted at
 * /Report_Data/Report_Entry. T starts the walk. AddType adds a column for each member of type.M,
 * then handles each member of type.k in one of four ways: it expands object IDs, expands or
 * aggregates repeats, recurses into nested types, or adds a typed leaf column. columnName and
 * xpath carry the current member path, and every column is added to the shared columns list
 * through AddColumn. e and f set the two expansion switches, which are read during the walk, so
 * they must be called before T.
 */
namespace alviNor
{
    using System;
    #region Using directives
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.XPath;
    #endregion
    internal sealed class WkW
    {
        private WWY table;
        /// <summary>
        /// Named types keyed by "e:duw", the key ResolveComplexType and ResolveSimpleType build
        /// from an element.
        /// </summary>
        private xjF<string, ARt> types;
        private Wee columnName;
        private tB xpath;
        /// <summary>
        /// A list supplied by the caller; every column AddColumn creates is added to it.
        /// </summary>
        private RCR<WFQ> columns;
        private bool expandObjectIds;
        private bool expandRepeats;
        public WkW(WWY table, xjF<string, ARt> types, RCR<WFQ> columns)
        {
            this.table = table;
            this.types = types;
            this.columnName = new Wee();
            this.xpath = new tB(new CN());
            this.columns = columns;
        }
        public void e(bool value)
        {
            this.expandObjectIds = value;
        }
        public void f(bool value)
        {
            this.expandRepeats = value;
        }
        /// <summary>
        /// Top-level members get no subrepeat and no column for the type itself.
        /// </summary>
        public void T(ARM type)
        {
            xpath.h("/Report_Data/Report_Entry");
            AddType(type, "", false);
        }
        /// <summary>
        /// addSelf adds one string column at the element's own path after its members; it is used
        /// for repeated types that consist of a single type attribute.
        /// </summary>
        private void AddType(ARM type, string subrepeat, bool addSelf)
        {
            AddAttributes(type, subrepeat);
            AddElements(type, subrepeat);
            if (addSelf)
            {
                AddColumn("string", false, subrepeat);
            }
        }
        private void AddAttributes(ARM type, string subrepeat)
        {
            int length;
            string dataType;
            ARe simpleType;
            // length is recorded before the loop and handed to columnName.L after each member. The
            // '.' separator is written only when length is above zero, so top-level names have no
            // leading dot.
            length = columnName.Y();
            foreach (ARt attribute in type.M)
            {
                if (length > 0)
                {
                    columnName.WF(".");
                }
                columnName.WF(attribute.W);
                this.xpath.x(attribute.W);
                dataType = attribute.y;
                // MoneyType becomes decimal. An inline ARe keeps duw only when its own M is also
                // an ARe and its k is "xs", and becomes string otherwise. Any other attribute
                // keeps its y type name.
                if (dataType.Equals("MoneyType"))
                {
                    dataType = "decimal";
                }
                else if (attribute.M is ARe)
                {
                    simpleType = (ARe) attribute.M;
                    if (((ARt) simpleType).M is ARe && simpleType.k.Equals("xs"))
                    {
                        dataType = attribute.duw;
                    }
                    else
                    {
                        dataType = "string";
                    }
                }
                AddColumn(dataType, false, subrepeat);
                this.xpath.s();
                columnName.L(length);
            }
        }
        private void AddElements(ARM type, string subrepeat)
        {
            int length;
            bool repeated;
            ARM complexType;
            bool nested, expandIds;
            ARe idTypes;
            string idType, filter, dataType;
            WFQ column;
            IEnumerator enumerator;
            string[] parts;
            length = columnName.Y();
            foreach (ARt element in type.k)
            {
                // An element counts as repeated when its a value matches "unbounded". MoneyType
                // elements are never nested, even when they resolve to a complex type.
                repeated = sR.Rj(element.a, "unbounded");
                complexType = ResolveComplexType(element);
                nested = complexType != null && !sR.Rj(element.y, "MoneyType");
                if (length > 0)
                {
                    columnName.WF(".");
                }
                columnName.WF(element.W);
                this.xpath.m(element.W);
                // ID expansion needs the switch on and a complex type whose name ends with
                // ObjectIDType and whose only M entry is named type.
                expandIds = this.expandObjectIds && complexType != null && complexType.W.EndsWith("ObjectIDType") && complexType.M.Q() == 1 && complexType.M.T(0).W.Equals("type");
                idTypes = null;
                if (expandIds)
                {
                    idTypes = ResolveSimpleType(complexType.M.T(0));
                }
                // Adds one string column per listed ID type; this case is checked before the
                // repeated case. Example: columnName Worker.ID with ID types Employee_ID and
                // Other_ID gives Worker.ID.Employee_ID and Worker.ID.Other_ID, with XPaths ending
                // in [@type=Employee_ID] and [@type=Other_ID]. With no ID types, the element falls
                // through to the checks below.
                if (idTypes != null && idTypes.M.Q() > 0)
                {
                    enumerator = idTypes.M.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            idType = (string) enumerator.Current;
                            parts = new string[]{"[@", complexType.M.T(0).W, "=", idType, "]"};
                            filter = string.Concat(parts);
                            column = AddColumn("string", false, subrepeat);
                            column.tH("ColumnName", columnName.ToString() + "." + idType);
                            column.tH("other:XPath", this.xpath.ToString() + filter);
                        }
                    }
                    finally
                    {
                        if (enumerator is IDisposable)
                        {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                }
                else if (repeated)
                {
                    // Only one level of repeats is expanded. The subrepeat passed down is the
                    // current xpath text, so a repeat found inside an expanded one sees a
                    // subrepeat and becomes an aggregate column.
                    if (expandRepeats && complexType != null && sR.TV(subrepeat))
                    {
                        AddType(complexType, this.xpath.ToString(), IsIdOnlyType(complexType));
                    }
                    else
                    {
                        // Marked aggregate, so WkF.k places its XPath in the aggregate map rather
                        // than the plain one.
                        AddColumn("string", true, subrepeat);
                    }
                }
                else if (nested)
                {
                    // Nested complex types recurse with the same subrepeat, adding their members
                    // under this element's name.
                    AddType(complexType, subrepeat, false);
                }
                else
                {
                    dataType = element.y;
                    if (dataType.Equals("MoneyType"))
                    {
                        dataType = "decimal";
                    }
                    else if (element.M is ARe || !element.L.Equals("xsd"))
                    {
                        dataType = "string";
                    }
                    AddColumn(dataType, false, subrepeat);
                }
                this.xpath.s();
                columnName.L(length);
            }
        }
        /// <summary>
        /// Creates a row from table.Xb(), fills name, type, XPath and aggregate flag from the
        /// current state, and sets Subrepeat only when one was given. The row is returned so that
        /// callers such as the ID expansion can set further fields.
        /// </summary>
        private WFQ AddColumn(string dataType, bool aggregate, string subrepeat)
        {
            WFQ column;
            column = this.table.Xb();
            column.tH("ColumnName", this.columnName.ToString());
            column.tH("DataTypeName", dataType);
            column.tH("other:XPath", this.xpath.ToString());
            column.tH("other:IsAggregate", aggregate ? "true" : "false");
            if (!sR.TV(subrepeat))
            {
                column.tH("other:Subrepeat", subrepeat);
            }
            this.columns.Add(column);
            return column;
        }
        /// <summary>
        /// True only for a type with no entries in k and exactly one entry in M, named type.
        /// </summary>
        private bool IsIdOnlyType(ARM type)
        {
            ARt attribute;
            if (type.k.Q() != 0)
            {
                return false;
            }
            else if (type.M.Q() != 1)
            {
                return false;
            }
            else
            {
                attribute = type.M.T(0);
                if (!attribute.W.Equals("type"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// An inline ARM is returned directly. With no inline type, e:duw is looked up in types and
        /// returned only if it is an ARM. An inline type of any other kind gives null.
        /// </summary>
        private ARM ResolveComplexType(ARt element)
        {
            string key;
            if (element.M is ARM)
            {
                return (ARM) element.M;
            }
            else if (element.M == null)
            {
                key = element.e + ":" + element.duw;
                if (this.types.ContainsKey(key) && this.types.Y(key) is ARM)
                {
                    return (ARM) this.types.Y(key);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same lookup as ResolveComplexType, but accepting ARe types.
        /// </summary>
        private ARe ResolveSimpleType(ARt element)
        {
            string key;
            if (element.M is ARe)
            {
                return (ARe) element.M;
            }
            else if (element.M == null)
            {
                key = element.e + ":" + element.duw;
                if (this.types.ContainsKey(key) && this.types.Y(key) is ARe)
                {
                    return (ARe) this.types.Y(key);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
