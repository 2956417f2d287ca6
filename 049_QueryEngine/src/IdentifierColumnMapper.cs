/*
 * Renames result columns. Names can be made unique through ColumnNameDeduplicator when rowLimit is
 * positive or includeDeleted is set, and can be rewritten with a NamePattern when
 * identifierPattern is set. The setters configure it before MapColumns runs, and with nothing
 * configured the input columns pass through unchanged.
 */
using System;


namespace QueryEngine
{
    internal sealed class IdentifierColumnMapper : IColumnMapper
    {

        private int rowLimit;

        private bool includeDeleted;

        private string identifierPattern;

        public IdentifierColumnMapper()
        {
            rowLimit = 0;
            includeDeleted = false;
            identifierPattern = null;
        }

        public void SetRowLimit(int limit)
        {
            rowLimit = limit;
        }

        public void SetIncludeDeleted(bool include)
        {
            includeDeleted = include;
        }

        public void SetIdentifierPattern(string pattern)
        {
            identifierPattern = pattern;
        }

        public void MapColumns(kac context)
        {
            // Pass-through case: the output is the same array as the input, not a copy.
            if (!(rowLimit > 0 || includeDeleted) && StringUtil.yv(identifierPattern))
            {
                context.n = context.C;
                return;
            }
            int count = context.C.Length;
            context.n = new ColumnMetadata[count];
            NamePattern pattern = null;
            SynchronizedTable<string, string> usedNames = null;
            QueryField field = null;
            for (int i = 0; i < count; i++)
            {
                ColumnMetadata column = context.C[i];
                // The starting name is the column's table name when that is non-null, otherwise
                // its display name.
                string text = (column.GetTableName() == null) ? column.GetDisplayName() : column.GetTableName();
                if (rowLimit > 0 || includeDeleted)
                {
                    if (usedNames == null)
                    {
                        usedNames = new SynchronizedTable<string, string>();
                    }
                    if (field == null)
                    {
                        field = new QueryField("");
                    }
                    text = ColumnNameDeduplicator.ResolveUniqueName(usedNames, field, text, rowLimit, includeDeleted);
                    // Each chosen name is recorded under the field's qualified name plus its cH
                    // form in brackets, so later columns in the same call avoid it.
                    usedNames.Swap(field.GetQualifiedName() + "[" + StringUtil.cH(text) + "]", text);
                }
                // Normalisation runs after deduplication, on the already unique name.
                if (!StringUtil.yv(identifierPattern))
                {
                    if (pattern == null)
                    {
                        pattern = new NamePattern(identifierPattern);
                    }
                    text = pattern.Normalize(text);
                }
                // The new descriptor keeps the ordinal, schema, catalog and display name of the
                // original and takes the rewritten text.
                context.n[i] = ExtendedDescriptor.FromDescriptor(column.GetOrdinal(), column.GetSchemaName(), column.GetCatalogName(), column.GetDisplayName(), text, column);
            }
        }

    }
}
