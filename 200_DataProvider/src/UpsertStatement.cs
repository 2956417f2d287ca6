/*
 * Prepares and classifies UPSERT statements for the insert pipeline. InitializeParameters binds
 * parameters, applies rewrites and builds the schema. ResolveInsertKind picks a numeric execution
 * kind from the number of value rows, BatchMode and the table's capabilities. BuildInsertSelectSql
 * produces an upsert that reads staged rows from the temp table.
 */
namespace DataProvider
{
    internal sealed class UpsertStatement : SqlInsertCommand
    {
        protected internal override void InitializeParameters()
        {
            this.BindQueryParameters();
            // SchemaInfo is rebuilt only when ApplyRewrites returns true.
            bool skip = !this.ApplyRewrites();
            if (!skip)
            {
                SchemaInfo = ((DataStatement)this).CreateSchema();
            }
            // GetQuery runs only when execution is not deferred and the statement is Enabled.
            skip = Database.GetExecutionSettings().IsDeferred() || !Enabled;
            if (!skip)
            {
                GetQuery();
            }
            // InsertMode is assigned from CreateSchema on every call.
            InsertMode = CreateSchema();
        }

        protected internal override int ResolveInsertKind(ILookupProvider provider, ColumnSchemaRow node)
        {
            UpsertStatement2 upsert;
            ItemList2<Expression[]> rows;
            int kind;
            // The kind is 0 for a node that is not an UpsertStatement2 or for at most one value
            // row. With more rows it is 3 when BatchMode is "General", 1 when IsBulkInsert holds,
            // and 2 otherwise. For example, three rows with BatchMode "Single" and BULK_UPSERT
            // supported give 1.
            bool skip = !((object)node is UpsertStatement2);
            if (!skip)
            {
                upsert = (UpsertStatement2)(object)node;
                rows = upsert.GetValueRows();
                skip = rows.GetCount() > 1;
                if (!skip)
                {
                    kind = 0;
                }
                else
                {
                    skip = !StringUtil.EqualsIgnoreCase("General", Database.GetOptionValue(ConnectionOption.BatchMode));
                    if (!skip)
                    {
                        kind = 3;
                    }
                    else
                    {
                        skip = !this.IsBulkInsert();
                        if (!skip)
                        {
                            kind = 1;
                        }
                        else
                        {
                            kind = 2;
                        }
                    }
                }
            }
            else
            {
                kind = 0;
            }
            return kind;
        }

        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // The check passes when pass-through is off, when upsert is allowed, or when the query
            // has no AsTableRef part.
            bool allowed = !this.AllowPassThrough || Database.IsAllowed(ScriptingOptions.UpsertFlag) || Query.AsTableRef() == null;
            if (!allowed)
            {
                throw CreateReadOnlyError("UpsertStatement", "UPSERT");
            }
        }

        protected internal override bool IsBulkInsert()
        {
            // Bulk requires BULK_UPSERT in the capabilities and a BatchMode other than "General".
            // With "General", ResolveInsertKind has already returned 3 before reaching this test.
            bool bulk = StringUtil.ContainsIgnoreCase(Database.GetTableCapabilities(Query.GetNode()), "BULK_UPSERT") && !StringUtil.EqualsIgnoreCase("General", Database.GetOptionValue(ConnectionOption.BatchMode));
            return bulk;
        }

        protected internal override bool HasSourceTable()
        {
            // A source table exists only when the AsTableRef part carries a SELECT.
            bool hasSource = Query != null && Query.AsTableRef() != null && Query.AsTableRef().GetSelect() != null;
            return hasSource;
        }

        protected internal override QualifiedName GetTableReference()
        {
            SelectStatement select;
            QualifiedName table;
            bool missing = Query == null || Query.AsTableRef() == null || Query.AsTableRef().GetSelect() == null;
            if (!missing)
            {
                select = Query.AsTableRef().GetSelect();
                table = select.GetTable();
            }
            else
            {
                table = null;
            }
            return table;
        }

        protected internal override string BuildInsertSelectSql(ItemList2<SqlNode> columns, ConnectionSettings5[] settings)
        {
            // The upsert targets SchemaInfo with the given columns and selects the same columns
            // from the temp table that SqlTypeMapper.MakeTempColumn derives; the settings argument
            // is not read.
            UpsertStatement2 upsert = new UpsertStatement2(null);
            upsert.SetTable(SchemaInfo);
            upsert.SetColumns(columns);
            SelectStatement select = new DerivedTable(null);
            select.SetTable(SqlTypeMapper.MakeTempColumn(SchemaInfo));
            select.SetColumns(columns);
            upsert.SetSelect(select);
            IdentifierFormatter formatter = IdentifierFormatter.Create();
            formatter.Format(upsert);
            string sql = formatter.ToSql();
            return sql;
        }
    }
}
