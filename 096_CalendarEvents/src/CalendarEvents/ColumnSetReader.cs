/*
 * Serves a list of attribute rows as a forward-only reader. Columns come from the caller's list,
 * or, when that list has no items, from scanning the attributes of every row. An attribute with
 * several values yields a list column (name plus "#") and one column per value, unless
 * connection.rD() limits each attribute to one value. Column names and sizes come from the
 * connection.Tv(table) metadata when a matching entry exists. MoveNext advances position before it
 * is read, GetValue reads the current row by column name, and Close drops the rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CalendarEvents
{
    class ColumnSetReader : ReaderBase
    {
        private ItemList<AttributeItemBase> columns = new ItemList<AttributeItemBase>();
        private ItemList<AttributeItemBase> rows = null;
        /// <summary>
        /// -1 means before the first row; MoveNext increments before comparing, so the first call
        /// moves to row 0.
        /// </summary>
        private int position = -1;
        /// <summary>
        /// Passed to the builder after every value, the last one included, when GetValue handles a
        /// multi-valued attribute.
        /// </summary>
        private String separator = ";";
        private ItemList<AttributeItemBase> columnInfos = new ItemList<AttributeItemBase>();
        private DataConnection connection = null;
        private StringMap<Int32, Int32> ordinals = new StringMap<Int32, Int32>();

        public ColumnSetReader(String table, ItemList<AttributeItemBase> columns, ItemList<AttributeItemBase> rows, DataConnection connection)
        {
            this.rows = rows;
            this.connection = connection;
            try
            {
                // If the metadata lookup throws, columnInfos stays an empty list, and CreateColumn
                // then uses the attribute name and size "2000".
                columnInfos = connection.Tv(table);
            }
            catch (Exception)
            {
            }
            this.InitializeColumns(table, columns, connection.rD());
            return;
        }

        private void InitializeColumns(String table, ItemList<AttributeItemBase> columns, Boolean singleValues)
        {
            this.columns.Clear();
            // A caller list with items is kept by reference, not copied; otherwise columns are
            // derived from the rows.
            if (columns.B() > 0)
            {
                this.columns = columns;
            }
            else
            {
                this.BuildColumns(table, singleValues);
            }
            return;
        }

        private void BuildColumns(String table, Boolean singleValues)
        {
            Int32 ordinal;
            ItemList<String> seen;
            Int32 rowIndex;
            AttributeItemBase row;
            String[] attributes;
            Int32 attributeIndex;
            String attribute;
            Int32 count;
            String listName;
            AttributeItemBase column;
            Int32 valueIndex;
            String name;
            // Without rows no columns are generated, so GetColumnList and GetScriptSchema describe
            // nothing.
            if (this.rows.B() == 0)
            {
                return;
            }
            ordinal = 0;
            // seen prevents duplicates across rows: a column is created the first time any row
            // shows a name, so ordinals follow the order of first appearance.
            seen = new ItemList<String>();
            rowIndex = 0;
            while (rowIndex < this.rows.B())
            {
                row = this.rows.L(rowIndex);
                attributes = row.ListAttrs();
                attributeIndex = 0;
                while (attributeIndex < attributes.Length)
                {
                    attribute = attributes[attributeIndex];
                    count = row.GetAttrCount(attribute);
                    if (singleValues)
                    {
                        // With singleValues, each present attribute counts as one value, so no "#"
                        // columns are created.
                        count = ((count <= 0) ? 0 : 1);
                    }
                    // Example: an attribute with three values yields the list column and then
                    // three indexed columns, named from StringUtil2.Lt of 1, 2 and 3; a later row
                    // holding one value for it adds a plain-named column too.
                    if (count > 1)
                    {
                        listName = attribute + "#";
                        if (!seen.Contains(listName))
                        {
                            column = this.CreateColumn(table, listName, ordinal++);
                            columns.Add(column);
                            seen.Add(listName);
                        }
                    }
                    valueIndex = 0;
                    while (valueIndex < count)
                    {
                        if (count > 1)
                        {
                            name = attribute + "#" + StringUtil2.Lt(valueIndex + 1);
                        }
                        else
                        {
                            name = attribute;
                        }
                        if (!seen.Contains(name))
                        {
                            column = this.CreateColumn(table, name, ordinal++);
                            columns.Add(column);
                            seen.Add(name);
                        }
                        valueIndex++;
                    }
                    attributeIndex++;
                }
                rowIndex++;
            }
            return;
        }

        private AttributeItemBase CreateColumn(String table, String name, Int32 ordinal)
        {
            AttributeItemBase info;
            // Metadata is matched when OptionMatcher.g(name, info:name) holds; the schema then
            // takes its name from info:name, and otherwise from name.
            info = this.FindColumnInfo(name);
            String size;
            size = null;
            if (!Object.ReferenceEquals(info, null))
            {
                size = info.GetAttr("info:columnsize");
            }
            // A missing metadata entry, or a null or empty info:columnsize, falls back to "2000".
            if (size == null || size.Length <= 0)
            {
                size = "2000";
            }
            AttributeItemBase result;
            // Every generated column is typed "string", whatever the row values contain.
            result = SchemaRows.BuildColumnSchemaDetailed(this.connection.aC(), this.connection.aH(), table, (!Object.ReferenceEquals(info, null)) ? info.GetAttr("info:name") : name, size, ordinal, "string", false, true, null, "", "", "", false, null, false);
            return result;
        }

        private AttributeItemBase FindColumnInfo(String name)
        {
            ItemEnumerator<AttributeItemBase> items;
            AttributeItemBase info;
            AttributeItemBase result;
            items = columnInfos.m();
            try
            {
                while (items.MoveNext())
                {
                    info = items.Current;
                    if (OptionMatcher.g(name, info.GetAttr("info:name")))
                    {
                        result = info;
                        return result;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            return null;
        }

        public override List<AttributeItemBase> GetColumnList()
        {
            List<AttributeItemBase> result;
            result = (List<AttributeItemBase>)columns;
            return result;
        }

        public override DataTable GetScriptSchema()
        {
            DataTable result;
            result = SchemaProvider.BuildTable((List<AttributeItemBase>)columns);
            return result;
        }

        public override Boolean MoveNext()
        {
            Boolean result;
            // Returns false once Close has nulled rows; position keeps increasing on each call
            // past the end.
            result = !Object.ReferenceEquals(this.rows, null) && (++this.position < this.rows.B());
            return result;
        }

        public override Boolean HasCurrent()
        {
            Boolean result;
            result = !Object.ReferenceEquals(this.rows, null) && (position >= 0 && position < this.rows.B());
            return result;
        }

        public override Object GetValue(Int32 index)
        {
            // Requires a current row, that is, a MoveNext that returned true; only the column
            // index is range-checked here.
            if (index < 0 || index >= columns.B())
            {
                throw new Exception("IndexOutOfRangeException");
            }
            AttributeItemBase column;
            column = columns.L(index);
            AttributeItemBase row;
            row = this.rows.L(position);
            String name;
            name = column.GetAttr("ColumnName", 0);
            // For rows where IsVectorItem() is true, the column name is lower-cased before the
            // lookup.
            if (row.IsVectorItem())
            {
                name = name.ToLower();
            }
            Object value;
            value = null;
            Int32 count;
            count = row.GetAttrCount(name);
            // Zero values give null and one value gives the raw attribute; for several, each value
            // and then the separator are passed to builder.XG, and builder.ToString() is returned.
            if (count == 0)
            {
                value = null;
            }
            else
            {
                if (count == 1)
                {
                    value = row.GetAttr(name);
                }
                else
                {
                    XmlBuilder builder;
                    builder = new XmlBuilder();
                    Int32 valueIndex;
                    valueIndex = 0;
                    while (valueIndex < count)
                    {
                        builder.XG(row.GetAttr(name, valueIndex));
                        builder.XG(separator);
                        valueIndex++;
                    }
                    value = builder.ToString();
                }
            }
            Object result;
            result = value;
            return result;
        }

        public override void Close()
        {
            // After Close, MoveNext and HasCurrent return false; GetHasRows and GetResultCount
            // dereference rows, so they must be called before Close.
            this.rows = null;
            position = -1;
            return;
        }

        public override Boolean GetHasRows()
        {
            Boolean result;
            result = this.rows.B() > 0;
            return result;
        }

        public override Int32 GetResultCount()
        {
            Int32 result;
            result = this.rows.B();
            return result;
        }
    }
}
