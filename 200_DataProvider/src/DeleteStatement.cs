/*
 * Adapts the shared update pipeline to DELETE. It names the batch-mode option, checks the delete
 * permission, and supplies the pieces the base class asks for: the table reference, the bulk test,
 * the key columns and the batch SQL. Batched deletes stage values in a table named after the
 * target plus "#Temp" and emit a DELETE that selects from that table.
 */
namespace DataProvider
{
    internal sealed class DeleteStatement : UpdateStatement
    {
        /// <summary>
        /// Filled on the first GetKeyColumns call and reused afterwards.
        /// </summary>
        private ItemList2<SqlNode> keyColumns;

        public DeleteStatement()
        {
            // Tells the base pipeline which connection option holds the batch mode for deletes.
            ModeSetting = ConnectionOption.DeleteBatchMode;
        }

        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // The check passes when pass-through is off, when the delete flag is allowed, or when
            // the query has no AsFrom part.
            bool allowed = !this.AllowPassThrough || ((DataStatement)this).Database.IsAllowed(ScriptingOptions.DeleteFlag) || Query.AsFrom() == null;
            if (!allowed)
            {
                throw CreateReadOnlyError("DeleteStatement", "DELETE");
            }
        }

        protected internal override int ResolveInsertKind(ILookupProvider provider, ColumnSchemaRow node)
        {
            int kind;
            // A DELETE with no WHERE clause gets kind 0 when DeleteAllWithoutFilter is on. Every
            // other case uses the base rule.
            bool useBase = Query.GetNode().GetWhere() != null || !((DataStatement)this).Database.GetBoolOption(ConnectionOption.DeleteAllWithoutFilter, false);
            if (!useBase)
            {
                kind = 0;
            }
            else
            {
                kind = base.ResolveInsertKind(provider, node);
            }
            return kind;
        }

        protected internal override bool HasSourceTable()
        {
            bool hasSource = Query != null && Query.AsFrom() != null && Query.AsFrom().GetSelect() != null;
            return hasSource;
        }

        protected internal override QualifiedName GetTableReference()
        {
            SelectStatement select;
            QualifiedName table;
            bool missing = Query == null || Query.AsFrom() == null || Query.AsFrom().GetSelect() == null;
            if (!missing)
            {
                select = Query.AsFrom().GetSelect();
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
            ItemList2<SqlNode> tempColumns = new ItemList2<SqlNode>();
            foreach (ConnectionSettings5 setting in settings)
            {
                // Each temp column takes its name from GetUnitName when that is non-empty, and
                // from GetPassword otherwise.
                tempColumns.Add(new ColumnExpression(!StringUtil.IsNullOrEmpty(setting.GetUnitName()) ? setting.GetUnitName() : setting.GetPassword()));
            }
            DerivedTable tempSelect = new DerivedTable(null);
            // For a target named Orders, the staging table is Orders#Temp in the same catalog and
            // schema.
            string tempTableName = SchemaInfo.GetName() + "#Temp";
            tempSelect.SetTable(QualifiedName.BeginWithParts(SchemaInfo.GetCatalog(), SchemaInfo.GetSchema(), tempTableName).Build());
            tempSelect.SetColumns(tempColumns);
            ParameterNode deleteNode = new ParameterNode(null);
            deleteNode.SetTable(SchemaInfo);
            deleteNode.SetSelect((SelectStatement)tempSelect);
            IdentifierFormatter formatter = IdentifierFormatter.Create();
            formatter.Format(deleteNode);
            string sql = formatter.ToSql();
            return sql;
        }

        protected internal override string BuildKeyText(ItemList2<SqlNode> columns)
        {
            IdentifierFormatter formatter = IdentifierFormatter.Create();
            string tableName = formatter.FormatTableName(SchemaInfo);
            SqlBuilder builder = new SqlBuilder();
            // Produces only "DELETE FROM" followed by the formatted table name; the columns
            // argument is not read.
            builder.Append("DELETE FROM ").Append(tableName);
            string sql = builder.ToString();
            return sql;
        }

        protected internal override bool IsBulkInsert()
        {
            // True when BatchMode equals "General" (ignoring case) or when the table capabilities
            // contain BULK_DELETE.
            bool bulk = StringUtil.EqualsIgnoreCase("General", ((DataStatement)this).Database.GetOptionValue(ConnectionOption.BatchMode)) || StringUtil.ContainsIgnoreCase(((DataStatement)this).Database.GetTableCapabilities(Query.GetNode()), "BULK_DELETE");
            return bulk;
        }

        protected internal override int GetBatchSize()
        {
            int size = BatchSize;
            return size;
        }

        protected internal override ItemList2<SqlNode> GetKeyColumns()
        {
            IBlockReader reader;
            ItemList2<SqlNode> result;
            bool loaded = !(keyColumns == null);
            if (!loaded)
            {
                // The list is built once through the session's IBlockReader service; later calls
                // return the cached list.
                reader = (IBlockReader)((DataStatement)this).Session.GetService(typeof(IBlockReader));
                keyColumns = reader.BuildColumnEntries(this.GetProvider(), ((DataStatement)this).GetQuery().GetNode());
            }
            result = keyColumns;
            return result;
        }
    }
}
