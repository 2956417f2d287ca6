/*
 * Specializes the write statement for deletes: it checks the provider's DELETE capability, can
 * force mode 0 for a delete with no condition, and reads its memory-table source from f.B().M().
 * For bulk execution it builds a delete from h whose source is a select of the row columns over a
 * table named after h with "#Temp" appended. For per-row execution it supplies only the "DELETE
 * FROM <table>" prefix, to which the base appends a WHERE clause.
 */
namespace QueryEngine
{
    internal sealed class DeleteStatement : WriteStatement
    {
        protected internal override void CheckFeatures()
        {
            base.CheckFeatures();
            // Rejects only when cns is set, the provider lacks capability l and f.B() is non-null;
            // the base UPDATE check has already run.
            if (cns && !R.HasCapability(ProviderCapabilityFlags.l) && this.f.B() != null)
            {
                throw ErrorFactory.q("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "DELETE" });
            }
        }

        protected internal override int GetInsertMode(IQueryResolver resolver, ColumnSpec spec)
        {
            // A delete with no condition returns mode 0 when the DeleteOperation setting is on;
            // with the setting off, or with a condition, the base rules choose the mode.
            if (this.f.U().vP() == null && ConfigurationLookup.v.j(SettingKey.DeleteOperation, false))
            {
                return 0;
            }
            return base.GetInsertMode(resolver, spec);
        }

        protected internal override bool HasMemoryTable()
        {
            return this.f != null && this.f.B() != null && this.f.B().M() != null;
        }

        protected internal override IQueryClause GetTableSource()
        {
            if (this.f == null || this.f.B() == null || this.f.B().M() == null)
            {
                return null;
            }
            ColumnDef source = this.f.B().M();
            return source.vK();
        }

        protected internal override string BuildInsertSelectSql(IReferenceList<INode> columns, ColumnDefinition[] extraColumns)
        {
            IReferenceList<INode> selectList = new IReferenceList<INode>();
            foreach (ColumnDefinition column in extraColumns)
            {
                selectList.Add(new ColumnExpr(column.H()));
            }
            IReferenceGroup tempTable = new IReferenceGroup((IConnectionHelper)null);
            // The temp table keeps the t() and L() parts of h and appends "#Temp" to its name.
            tempTable.vw(new IQueryClause(this.h.t(), this.h.L(), this.h.a() + "#Temp"));
            tempTable.vD(selectList);
            IBulkDelete delete = new IBulkDelete((IConnectionHelper)null);
            delete.vw(this.h);
            delete.d((ColumnDef)tempTable);
            ErrorFormatter2 writer = ErrorFormatter2.B();
            writer.d(delete);
            string sql = writer.x();
            return sql;
        }

        protected internal override string BuildRowSql(IReferenceList<INode> columns)
        {
            ErrorFormatter2 writer = ErrorFormatter2.B();
            string table = writer.Qo(this.h);
            TextBuilder sql = new TextBuilder();
            // The text has no condition: ExecutePerRow appends " WHERE " and one equality per key,
            // for example DELETE FROM <table> WHERE [Id]=@3.
            sql.Ys("DELETE FROM ").Ys(table);
            string result = sql.ToString();
            return result;
        }

        protected internal override bool IsBulkInsertAllowed()
        {
            // Same rule as the base class, keyed on BULK_DELETE instead of BULK_UPDATE.
            return StringHelper.mF(R.GetBulkKeywords(this.f.U()), "BULK_DELETE") && !StringHelper.mK("General", R.q(SettingKey.Locale));
        }
    }
}
