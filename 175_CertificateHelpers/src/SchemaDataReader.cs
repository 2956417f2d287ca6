/*
 * Exposes an in-memory list of AttributeBag rows through the YG reader interface. Columns are
 * either the caller's definitions or are derived from the attribute names found across all rows.
 * Table metadata from connection.Fb supplies a real column name and size wherever a derived name
 * matches one. The cursor starts before the first row: MoveNext advances it, GetValue reads the
 * current row's attribute named by the column's "ColumnName", and Close drops the rows so
 * iteration ends.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CertificateHelpers
{
    internal class SchemaDataReader : YG
    {
        private eP connection = null;

        private ItemList<AttributeBag> columns = new ItemList<AttributeBag>();

        private ItemList<AttributeBag> rows = null;

        /// <summary>
        /// Starts as an empty list so that FindTableColumn still has something to iterate if
        /// connection.Fb throws in the constructor.
        /// </summary>
        private ItemList<AttributeBag> tableColumns = new ItemList<AttributeBag>();

        /// <summary>
        /// -1 means before the first row. MoveNext must be called once before GetValue reads row 0.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Placed after each value when an attribute holds several values in one row.
        /// </summary>
        private string separator = ";";

        private StringMap<int, int> columnIndexes = new StringMap<int, int>();

        public SchemaDataReader(string tableName, ItemList<AttributeBag> definedColumns, ItemList<AttributeBag> rows, eP connection)
        {
            this.rows = rows;
            this.connection = connection;
            // A failure loading the table's metadata is ignored. Every derived column then falls
            // back to its own name and a size of "2000".
            try
            {
                this.tableColumns = connection.Fb(tableName);
            }
            catch (Exception)
            {
            }
            this.InitializeColumns(tableName, definedColumns, connection.Ts());
        }

        /// <summary>
        /// Caller-supplied columns replace the list outright when definedColumns.P() is above zero.
        /// Otherwise columns are derived from the rows, clamped to one value each when singleValued
        /// (connection.Ts()) is true.
        /// </summary>
        private void InitializeColumns(string tableName, ItemList<AttributeBag> definedColumns, bool singleValued)
        {
            this.columns.Clear();
            bool flag = definedColumns.P() > 0;
            if (flag)
            {
                this.columns = definedColumns;
            }
            else
            {
                this.BuildColumns(tableName, singleValued);
            }
        }

        /// <summary>
        /// Walks every row and every attribute in order, adding each new column name once. The
        /// ordinal counts only added columns, so ordinals follow first discovery. For an attribute
        /// with 2 values in a row, a group column named attribute + "#" is added first. Then one
        /// column per value is added, named attribute + "#" + ValueHelper.xR of 1 and of 2. An
        /// attribute with one value gets a plain column, and one with zero values adds nothing.
        /// When rows.P() is 0 the column list stays empty.
        /// </summary>
        private void BuildColumns(string tableName, bool singleValued)
        {
            bool flag = this.rows.P() == 0;
            if (!flag)
            {
                int num = 0;
                ItemList<string> names = new ItemList<string>();
                for (int i = 0; i < this.rows.P(); i++)
                {
                    AttributeBag row = this.rows.T(i);
                    string[] attributeNames = row.ListAttrs();
                    for (int j = 0; j < attributeNames.Length; j++)
                    {
                        string attributeName = attributeNames[j];
                        int attrCount = row.GetAttrCount(attributeName);
                        // In single-valued mode any count above zero becomes 1, so no "#" group or
                        // numbered columns are produced.
                        flag = singleValued;
                        if (flag)
                        {
                            attrCount = ((attrCount <= 0) ? 0 : 1);
                        }
                        flag = (attrCount > 1);
                        if (flag)
                        {
                            string groupName = attributeName + "#";
                            flag = !names.Contains(groupName);
                            if (flag)
                            {
                                AttributeBag item = this.CreateColumn(tableName, groupName, num++);
                                this.columns.Add(item);
                                names.Add(groupName);
                            }
                        }
                        for (int k = 0; k < attrCount; k++)
                        {
                            string columnName;
                            flag = (attrCount > 1);
                            if (flag)
                            {
                                columnName = attributeName + "#" + ValueHelper.xR(k + 1);
                            }
                            else
                            {
                                columnName = attributeName;
                            }
                            // The names list prevents duplicates when later rows repeat attributes
                            // already seen.
                            flag = !names.Contains(columnName);
                            if (flag)
                            {
                                AttributeBag item = this.CreateColumn(tableName, columnName, num++);
                                this.columns.Add(item);
                                names.Add(columnName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every derived column is typed "string". Its size is the table column's
        /// "info:columnsize", or "2000" when there is no match or that value is null or empty.
        /// </summary>
        private AttributeBag CreateColumn(string tableName, string columnName, int ordinal)
        {
            AttributeBag tableColumn = this.FindTableColumn(columnName);
            string text = null;
            bool flag = tableColumn != null;
            if (flag)
            {
                text = tableColumn.GetAttr("info:columnsize");
            }
            flag = (text != null && text.Length > 0);
            if (!flag)
            {
                text = "2000";
            }
            // A matched table column contributes its own "info:name", so the column takes the
            // table's spelling rather than the attribute name.
            AttributeBag result = Gl.x(this.connection.Vi(), this.connection.Vo(), tableName, (tableColumn != null) ? tableColumn.GetAttr("info:name") : columnName, text, ordinal, "string", false, true, null, "", "", "", false, null, false);
            return result;
        }

        /// <summary>
        /// Returns the first table column for which StringHelper.M(name, its "info:name") is true,
        /// or null.
        /// </summary>
        private AttributeBag FindTableColumn(string name)
        {
            ItemEnumerator<AttributeBag> enumerator = this.tableColumns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    AttributeBag tableColumn = enumerator.Current;
                    bool flag = StringHelper.M(name, tableColumn.GetAttr("info:name"));
                    if (flag)
                    {
                        AttributeBag result = tableColumn;
                        return result;
                    }
                }
            }
            finally
            {
                bool flag = enumerator != null;
                if (flag)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return null;
        }

        public override List<AttributeBag> GetColumnList()
        {
            List<AttributeBag> result = this.columns;
            return result;
        }

        public override DataTable GetScriptSchema()
        {
            DataTable result = GM.j(this.columns);
            return result;
        }

        /// <summary>
        /// Once rows is null (after Close), this returns false without moving. Otherwise position
        /// advances even past the end.
        /// </summary>
        public override bool MoveNext()
        {
            bool flag = this.rows == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                this.position++;
                result = (this.position < this.rows.P());
            }
            return result;
        }

        /// <summary>
        /// True only while 0 &lt;= position &lt; rows.P(), that is, after a successful MoveNext and
        /// before the cursor runs off the end.
        /// </summary>
        public override bool HasCurrent()
        {
            bool flag = this.rows == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                flag = (this.position < 0);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    flag = (this.position >= this.rows.P());
                    if (flag)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the column index is range-checked. The row index comes from position, so a valid
        /// cursor is a precondition.
        /// </summary>
        public override object GetValue(int index)
        {
            bool flag = index < 0 || index >= this.columns.P();
            if (flag)
            {
                throw new Exception("IndexOutOfRangeException");
            }
            AttributeBag column = this.columns.T(index);
            AttributeBag row = this.rows.T(this.position);
            string columnName = column.GetAttr("ColumnName", 0);
            // Vector rows are looked up with the column name in lower case.
            flag = row.IsVectorItem();
            if (flag)
            {
                columnName = columnName.ToLower();
            }
            object value = null;
            int attrCount = row.GetAttrCount(columnName);
            // With no value the result is null. With one value the attribute itself is returned.
            // With more, each value and then the separator are passed to the builder, and its text
            // is returned.
            flag = (attrCount == 0);
            if (flag)
            {
                value = null;
            }
            else
            {
                flag = (attrCount == 1);
                if (flag)
                {
                    value = row.GetAttr(columnName);
                }
                else
                {
                    TextBuilder builder = new TextBuilder();
                    for (int i = 0; i < attrCount; i++)
                    {
                        builder.mN(row.GetAttr(columnName, i));
                        builder.mN(this.separator);
                    }
                    value = builder.ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// Resets the cursor to before the first row and drops the rows. After this, MoveNext and
        /// HasCurrent return false.
        /// </summary>
        public override void Close()
        {
            this.rows = null;
            this.position = -1;
        }

        public override bool GetHasRows()
        {
            bool result = this.rows.P() > 0;
            return result;
        }

        public override int GetResultCount()
        {
            int result = this.rows.P();
            return result;
        }
    }
}
