/*
 * Collects result columns into a ColumnMapping as column metadata arrives through
 * AddColumnMetadata, and flags not-found errors through MarkColumnNotFound. Configure it with the
 * constructor flag, SetPreserveColumnNames and SetFilter before reporting any columns. Afterwards
 * GetResultSet returns the collected columns, and GetException returns the last exception caught
 * while checking a computed column. Each new column takes its ordinal from columns.j() at the
 * moment it is added, so the order of the calls fixes column positions.
 */
using System;

namespace QueryRewriting
{
    internal class ColumnSchemaBuilder : ColumnCollectorBase
    {
        /// <summary>
        /// Holds only the most recent exception, since a later one overwrites it. Reporting
        /// continues after a failure.
        /// </summary>
        private Exception lastException = null;

        private ColumnMapping columns = new ColumnMapping();

        private QjK filter = null;

        private bool preserveColumnNames = false;

        private bool includeMissingColumns = false;

        public ColumnSchemaBuilder(bool includeMissingColumns)
        {
            this.includeMissingColumns = includeMissingColumns;
        }

        public void SetPreserveColumnNames(bool preserve)
        {
            this.preserveColumnNames = preserve;
        }

        public void SetFilter(QjK filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// With includeMissingColumns set, a null column is replaced by a placeholder descriptor
        /// that carries the table and reference names, so an unknown column still produces an
        /// entry.
        /// </summary>
        public void AddColumnMetadata(ResultMapper mapper, MappingSpec table, NamedReference reference, ColumnDescriptor column)
        {
            if (this.includeMissingColumns)
            {
                string tableName = (table != null) ? table.M() : "";
                string columnName = reference.GetName();
                if (column == null)
                {
                    column = new ColumnDescriptor(-1, "", "", tableName, columnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
            }
            string schemaName = column.GetSchemaName();
            string typeName = column.GetNativeTypeName();
            // Whenever a table is given, table.v() replaces the descriptor's schema name.
            if (table != null)
            {
                schemaName = table.v();
            }
            bool skip = false;
            // A computed column keeps the descriptor's native type name and may be skipped: a
            // pseudo-column is skipped when filter.N returns false, and any other computed column
            // is skipped when it is read-only. Any other reference uses its alias as the name.
            if (reference is ComputedColumn)
            {
                try
                {
                    bool isPseudoColumn = StringUtil.nw(column.GetStringProperty("IsPseudoColumn"), false);
                    if (isPseudoColumn && this.filter != null && !this.filter.N(schemaName, typeName))
                    {
                        skip = true;
                    }
                    else
                    {
                        if (column.IsReadOnly())
                        {
                            skip = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception here leaves skip false, because skip is assigned only after
                    // every call has returned, so the column is still added.
                    this.lastException = ex;
                }
            }
            else
            {
                typeName = reference.GetAlias();
            }

            if (!skip)
            {
                this.columns.F(this.CreateResultColumn(this.columns.j(), column, schemaName, typeName));
            }
        }

        public void MarkColumnNotFound(ResultMapper mapper, MappingSpec table, NamedReference reference, CodedException error, bool[] notFound)
        {
            // notFound works as an out flag. Only element 0 is set, and only when missing columns
            // are included and nk matches the code from ExceptionFactory.j against
            // COLUMN_NOT_FOUND. Otherwise the array is left untouched.
            if (this.includeMissingColumns)
            {
                if (StringUtil.nk(ExceptionFactory.j(null, error), "COLUMN_NOT_FOUND"))
                {
                    notFound[0] = true;
                }
            }
        }

        public ColumnMapping GetResultSet()
        {
            return this.columns;
        }

        public Exception GetException()
        {
            return this.lastException;
        }

        private ErrorInfo CreateResultColumn(int ordinal, ColumnDescriptor column, string schemaName, string name)
        {
            ErrorInfo result;
            // Both branches pass name twice and copy the same descriptor fields. Preserving names
            // forces the hidden flag to true and the signed and nullable flags to false instead of
            // copying them from the descriptor.
            if (this.preserveColumnNames)
            {
                result = new ErrorInfo(ordinal, column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), schemaName, name, name, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), true, column.IsExpression(), false, false, column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column));
            }
            else
            {
                result = new ErrorInfo(ordinal, column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), schemaName, name, name, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column));
            }

            return result;
        }
    }
}
