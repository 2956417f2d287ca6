/*
 * Produces a select result in one of two ways. When yAv.j(cnn) holds and DisableKeyProjection is
 * off, it returns a cached result that starts with no rows and whose columns come from the
 * command, narrowed to the target's key columns when the table has any. In every other case it
 * runs the command through the current transaction, with cN() as the row limit.
 */
namespace QueryEngine
{
    internal sealed class SelectStatement : QueryCommandBase
    {
        protected internal override void PrepareExecution()
        {
            j();
        }

        protected internal override IResultSet BuildResult()
        {
            bool matches = yAv.j(cnn);
            if (matches && !ConfigurationLookup.v.j(SettingKey.DisableKeyProjection, false))
            {
                ColumnCheck command = this.f;
                IQueryClause table = this.S();
                if (table != null && table.a() != null)
                {
                    ColumnOptions options = new ColumnOptions();
                    options.J = false;
                    options.P = false;
                    options.K = false;
                    options.A = false;
                    ColumnDefinition[] columns = R.GetColumnSchemaRows(table.t(), table.L(), table.a(), options);
                    IReferenceList<INode> keyColumns = new IReferenceList<INode>();
                    // Only columns for which ce() is true enter keyColumns; a table without such
                    // columns keeps the original command f.
                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i].ce())
                        {
                            keyColumns.Add(new ColumnExpr(columns[i].H()));
                        }
                    }
                    if (keyColumns.H() > 0)
                    {
                        IReferenceGroup select = new IReferenceGroup((IConnectionHelper)null);
                        select.vD(keyColumns);
                        select.vw(this.h);
                        // The command is replaced by a select of the key columns from h. The
                        // loaded schema is registered under the lowercased table name so that the
                        // projection builder and the binder attached to command.U() can use it.
                        command = new ColumnCheck((ColumnSpec)select);
                        AliasMap<string, ColumnSet> tables = new AliasMap<string, ColumnSet>();
                        tables.j(table.a().ToLower(), new ColumnSet(columns));
                        ProjectionBuilder projections = new ProjectionBuilder(R);
                        projections.SetTableName(null);
                        projections.BuildFromSource(command, tables);
                        QueryColumnBinder binder = new QueryColumnBinder(R, projections, table.t(), table.L(), table.a(), tables);
                        command.U().vX(binder);
                    }
                }
                // The row list passed in is empty, so this result carries the column layout of
                // command.U() without fetching any data.
                return new CachedResultSet(new Off<IEntry>(), command.U(), (IProviderContext)R, (CommandBase)this);
            }
            return CreateSelectPlan();
        }

        public override void ApplyCommandText(ColumnCheck text)
        {
            // don't alter query text
        }

        protected internal override IResultSet CreateSelectPlan()
        {
            ITransaction transaction = this.q();
            // The request pairs the command f with cw(); both trailing strings are null.
            DbCommandRequest request = new DbCommandRequest(this.f, cw(), (string)null, (string)null);
            int maxRows = cN();
            IResultSet result = transaction.CreateCommandWith(request, this.X, maxRows);
            return result;
        }
    }
}
