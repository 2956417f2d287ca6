namespace DataProvider
{
    /// <summary>
    /// Provides default schema support to the <see cref="ConnectionContext"/>.
    /// </summary>
    internal class ColumnEntryBuilder : IBlockReader
    {
        /// <summary>
        /// Returns key columns of the provided table.
        /// </summary>
        public virtual ItemList2<SqlNode> BuildColumnEntries(ILookupProvider lookup, ColumnSchemaRow table)
        {
            ItemList2<SqlNode> keys = new ItemList2<SqlNode>();
            QualifiedName name = table.GX();
            // Looks up rows by the catalog, schema and name of the table; the result is used
            // without a null check.
            ConnectionSettings5[] columns = lookup.GetPrimaryRows(name.GetCatalog(), name.GetSchema(), name.GetName());
            foreach (ConnectionSettings5 column in columns)
            {
                string columnName = column.GetPassword();
                // Only rows that pass AllowBatch become key entries. The same name is passed for
                // both arguments of the expression.
                if (column.AllowBatch())
                {
                    keys.Add(new ColumnExpression(columnName,columnName));
                }
            }
            return keys;
        }
    }
}
