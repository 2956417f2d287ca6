/*
 * Builds result-set column metadata from resolved columns and collects failures instead of
 * throwing them. A caller first sets the mode and filter, then calls AddMetadataRow for each
 * column reference and MarkMissingColumn for each lookup that failed. It reads the rows back with
 * GetRows and any caught error with GetException. When the builder was created with allowMissing,
 * unresolved columns become placeholder rows, and a "COLUMN_NOT_FOUND" failure is reported through
 * the caller's flag array.
 */
namespace QueryRewriting
{
    using System;

    internal sealed class MetadataRowBuilder : IColumnHandler
    {
        /// <summary>
        /// Holds the last exception caught while checking star-expanded columns; a later failure
        /// overwrites an earlier one.
        /// </summary>
        private Exception error;
        private FieldSource rows;

        private ColumnFilter filter;
        private bool extendedMode = false;
        private bool allowMissing = false;

        public MetadataRowBuilder(bool allowMissing)
        {
            rows = new FieldSource();
            this.allowMissing = allowMissing;
        }

        public void SetExtendedMode(bool extended)
        {
            extendedMode = extended;
        }

        public void SetFilter(ColumnFilter columnFilter)
        {
            filter = columnFilter;
        }

        /// <summary>
        /// With allowMissing, a null column is replaced by a placeholder whose table comes from
        /// table.V() (or "" with no table) and whose name comes from the reference. The table name
        /// from table.A() wins over the column's own. Star items keep the column's name, and other
        /// items use the reference's alias.
        /// </summary>
        public void AddMetadataRow(ColumnContext context, SqlTable table, ColumnReference2 reference, Column column)
        {
            if (allowMissing)
            {
                string defaultTable = (table is object) ? table.V() : "";
                string defaultColumn = reference.GetName();

                if (column is null)
                {
                    column = new Column(-1, "", "", defaultTable, defaultColumn, 16, 0, 2000, 0, 0, false,
                false, false, true, true, false, false, null, null, null);
                }
            }

            string tableName = column.A();
            string columnName = column.c();

            if (table is object)
            {
                tableName = table.A();
            }

            bool skip = false;
            // Only star expansions are filtered: a pseudo-column rejected by the filter is
            // dropped, and so is any column for which Sd() is true.
            if (reference is AllColumnsRef)
            {
                try
                {
                    bool isPseudoColumn = Compare.st(column.BY("IsPseudoColumn"), false);
                    if (isPseudoColumn && filter is object && !filter.c(tableName, columnName))
                    {
                        skip = true;
                    }
                    else if (column.Sd())
                    {
                        skip = true;
                    }
                } catch (Exception ex)
                {
                    error = ex;
                }
            }
            else
            {
                columnName = reference.GetAlias();
            }

            if (!skip)
            {
                // The ordinal is whatever rows.d() returns before this row is appended.
                rows.J(CreateColumnInfo(rows.d(), column, tableName, columnName));
            }
        }

        /// <summary>
        /// The bool array acts as an out flag the caller can read afterwards; this method only ever
        /// sets it to true, never back to false.
        /// </summary>
        public void MarkMissingColumn(
            ColumnContext context, SqlTable table, ColumnReference2 reference, ConnectorException exception, bool[] missing)
        {
            if (allowMissing)
            {
                if (Compare.sm(exception.oM(), "COLUMN_NOT_FOUND"))
                {
                    missing[0] = true;
                }
            }
        }

        public FieldSource GetRows()
        {
            return this.rows;
        }

        public Exception GetException()
        {
            return this.error;
        }

        private ColumnInfo CreateColumnInfo(int ordinal, Column column, string tableName, string columnName)
        {
            ColumnInfo info = null;

            // The two branches differ only in three arguments: extended mode passes true where
            // SH() is read and false in place of SA() and Sc(). The column name is passed twice,
            // in the sixth and seventh positions.
            if (extendedMode)
            {
                info = new ColumnInfo(ordinal, column.H(), column.V(), column.A(), tableName, columnName, columnName, column.n(), column.F(), column.y(), column.x(),
            column.L(), column.m(), column.z(), column.Sd(), true, column.SV(), false, false, column.Sn(), column.SF(), ResultFactory.L(column));
            }
            else
            {
                info = new ColumnInfo(ordinal, column.H(), column.V(), column.A(), tableName, columnName, columnName, column.n(), column.F(), column.y(), column.x(),
            column.L(), column.m(), column.z(), column.Sd(), column.SH(), column.SV(), column.SA(), column.Sc(), column.Sn(), column.SF(), ResultFactory.L(column));
            }

            return info;
        }
    }
}
