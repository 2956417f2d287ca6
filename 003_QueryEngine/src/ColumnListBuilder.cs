/*
 * Builds a comma-separated list of column names from an update statement. A column is included
 * when it is selectable, or when it is aliased and its Source() definition has a non-null E(). Any
 * expression other than an UpdateStatement gives an empty string.
 */
namespace QueryEngine
{
    internal class ColumnListBuilder
    {
        public string BuildColumnList(ISqlExpression expression)
        {
            SqlBuilder builder = new SqlBuilder(200);
            UpdateStatement update;

            if (expression is UpdateStatement)
            {
                update = (UpdateStatement)(object)expression;

                ListEnumerator<NamedExpression> items = update.GetColumns().T(); try { while (items.MoveNext())
        {
            NamedExpression column = items.Current;
                // Example: columns a (selectable), b (aliased, with a source whose E() is null)
                // and c (selectable) give a,c, with no space after the comma.
                bool include = false;
                if (column.IsSelectable())
                {
                    include = true;
                }
                else if (column.IsAliased())
                {
                    // The cast needs an aliased column's Source() to be a ColumnDefinition2 or
                    // null.
                    ColumnDefinition2 definition = (ColumnDefinition2)column.Source();
                    if (definition != null && definition.E() != null)
                    {
                        include = true;
                    }
                }

                if (include)
                {
                    if (builder.B() > 0)
                    {
                        builder.eW(",");
                    }

                    builder.eW(column.Name());
                }
            }} finally { if (items != null) items.Dispose(); }
            }
            string result = builder.ToString();
            return result;
        }
    }
}
