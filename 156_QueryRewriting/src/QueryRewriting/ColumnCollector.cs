/*
 * Collects column descriptions into a ColumnList2, one WriteRecord call at a time. Each call
 * copies the given column into a ColumnInfo3 with a new name and label and appends it at the next
 * ordinal, unless a wildcard filter drops it. The constructor, SetNormalizeFlags and
 * SetPseudoColumnMap settings shape later WriteRecord calls, so set them first. Callers read the
 * collected list from GetColumns and the last caught exception from GetError.
 */
namespace QueryRewriting
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal class ColumnCollector : IRecordWriter
    {
        /// <summary>
        /// Holds the last exception thrown while testing a wildcard column. A later failure
        /// overwrites an earlier one, and collection goes on after it.
        /// </summary>
        private System.Exception error;
        private ColumnList2 columns;
        private PseudoColumnMap pseudoColumns;
        private bool normalizeFlags = false;
        /// <summary>
        /// When true, WriteRecord builds a placeholder for a null column, and WriteRecordFlags
        /// marks COLUMN_NOT_FOUND errors.
        /// </summary>
        private bool resolveMissing = false;
        
        public ColumnCollector(bool resolveMissing)
        {
            this.columns = new ColumnList2();
            this.resolveMissing = resolveMissing;
        }
        
        public void SetNormalizeFlags(bool value)
        {
            this.normalizeFlags = value;
        }
        
        public void SetPseudoColumnMap(PseudoColumnMap map)
        {
            pseudoColumns = map;
        }
        
        public void WriteRecord(DataRow3 row, SelectQuery table, Expression2 expression, ColumnInfo2 column)
        {
            String schemaName;
            String tableName;
            String columnName;
            String tableAlias;
            bool excludeColumn;
            
            if (this.resolveMissing)
            {
                tableName = table != null ? table.GetName() : "";
                schemaName = expression.F();
                // The placeholder has ordinal -1, empty first two names, the table's name (or an
                // empty string when table is null), and the expression's F() value.
                if (column == null)
                {
                    column = new ColumnInfo2(-1, "", "", tableName, schemaName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, (String)null, (String)null, (System.Collections.Generic.IList<String>)null);
                }
            }
            
            columnName = column.Y();
            tableAlias = column.J();
            // A non-null table replaces the name taken from column.Y() with the table's alias.
            if (table != null)
            {
                columnName = table.GetAlias();
            }
            
            excludeColumn = false;
            // Only wildcard expressions are filtered. A pseudo column is dropped unless the pseudo
            // column map matches it, and a column whose O() is true is dropped. For every other
            // expression, the label comes from expression.t() instead of column.J().
            if (expression is WildcardExpression)
            {
                try
                {
                    bool isPseudoColumn = StringUtil2.uD(column.ResolveText("IsPseudoColumn"), false);
                    if (isPseudoColumn && pseudoColumns != null && pseudoColumns.Matches(columnName, tableAlias) == false)
                    {
                        excludeColumn = true;
                    }
                    else if (column.O() == true)
                    {
                        excludeColumn = true;
                    }
                }
                catch (System.Exception ex)
                {
                    this.error = ex;
                }
            }
            else
            {
                tableAlias = expression.t();
            }
            
            // The new column's ordinal is the list's t() value, read before AddItem runs.
            if (excludeColumn == false)
            {
                this.columns.AddItem((ColumnInfo2) CreateColumn(this.columns.t(), column, columnName, tableAlias));
            }
        }
        
        /// <summary>
        /// Acts only in resolveMissing mode. An error whose code matches COLUMN_NOT_FOUND under
        /// StringUtil2.uQ sets flags[0], and other errors leave the flags unchanged.
        /// </summary>
        public void WriteRecordFlags(DataRow3 row, SelectQuery table, Expression2 expression, LogException failure, bool[] flags)
        {
            if (this.resolveMissing)
            {
                if (StringUtil2.uQ(ExceptionConverter.GetErrorCode(null, (System.Exception) failure), "COLUMN_NOT_FOUND"))
                {
                    flags[0] = true;
                }
            }
        }
        
        public ColumnList2 GetColumns()
        {
            return this.columns;
        }
        
        public System.Exception GetError()
        {
            return this.error;
        }
        
        /// <summary>
        /// Copies e's properties into a ColumnInfo3, with f in the name slot and g in both label
        /// slots. With normalizeFlags set, three flag arguments are forced to true, false and false
        /// instead of being taken from Z(), SS() and Sc().
        /// </summary>
        private ColumnInfo3 CreateColumn(int ordinal, ColumnInfo2 e, string f, string g)
        {
            ColumnInfo3 labelInfo;
            
            if (this.normalizeFlags)
            {
                labelInfo = new ColumnInfo3(ordinal, e.c(), e.k(), e.Y(), f, g, g, e.m(), e.X(), e.l(), e.H(), e.U(), e.R(), e.G(), e.O(), true, e.Si(), false, false, e.Sk(), e.SY(), PropertyListHelper.ToPairList(e));
            }
            else
            {
                labelInfo = new ColumnInfo3(ordinal, e.c(), e.k(), e.Y(), f, g, g, e.m(), e.X(), e.l(), e.H(), e.U(), e.R(), e.G(), e.O(), e.Z(), e.Si(), e.SS(), e.Sc(), e.Sk(), e.SY(), PropertyListHelper.ToPairList(e));
            }
            
            return labelInfo;
        }
    }
}
