/*
 * Upsert variant of the write statement. GetInsertMode always returns 0, so Execute takes the
 * ExecuteSelect branch instead of reading affected rows. It checks the provider's UPSERT
 * capability and reads a memory-table source from f.e().a().
 */
namespace QueryEngine
{
    internal sealed class UpsertStatement : WriteStatement
    {
        /// <summary>
        /// Unlike the base class, this resolves h without checking whether the provider is offline
        /// and without validating columns or choosing a mode.
        /// </summary>
        protected internal override void Initialize()
        {
            j();
            if (EnsureSchema())
            {
                this.h = ((CommandBase)this).S();
            }
        }

        protected internal override void CheckFeatures()
        {
            base.CheckFeatures();
            // Rejects only when cns is set, the provider lacks capability q and f.e() is non-null;
            // the base UPDATE check runs first.
            if (cns && !R.HasCapability(ProviderCapabilityFlags.q) && this.f.e() != null)
            {
                throw ErrorFactory.q("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "UPSERT" });
            }
        }

        protected internal override bool IsBulkInsertAllowed()
        {
            // Same rule as the base class, keyed on BULK_UPSERT.
            return StringHelper.mF(R.GetBulkKeywords(this.f.U()), "BULK_UPSERT") && !StringHelper.mK("General", R.q(SettingKey.Locale));
        }

        protected internal override int GetInsertMode(IQueryResolver resolver, ColumnSpec spec)
        {
            return 0;
        }

        protected internal override bool HasMemoryTable()
        {
            // A memory-table source exists only when f, f.e() and f.e().a() are all non-null.
            return this.f != null && this.f.e() != null && this.f.e().a() != null;
        }

        protected internal override IQueryClause GetTableSource()
        {
            if (this.f == null || this.f.e() == null || this.f.e().a() == null)
            {
                return null;
            }
            ColumnDef source = this.f.e().a();
            return source.vK();
        }

        protected internal override string BuildKeyedSql(IReferenceList<INode> keyColumns)
        {
            return null;
        }

        protected internal override string BuildInsertSelectSql(IReferenceList<INode> columns, ColumnDefinition[] extraColumns)
        {
            return null;
        }

        protected internal override string BuildRowSql(IReferenceList<INode> columns)
        {
            return null;
        }
    }
}
