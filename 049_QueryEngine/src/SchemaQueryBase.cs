/*
 * Base for schema statements that can answer only the DUAL table. ml resolves ProviderContext and
 * builds a schema map with an entry only for DUAL. mK returns a result set built from a CellBatch
 * holding one null entry over the dummy columns. The dummy column array is built once per process
 * under SyncRoot and wrapped in a new ColumnCollection2 on every request. Derived classes override
 * BuildSchemaMap to describe other tables.
 */
using System;

namespace QueryEngine
{
    internal class SchemaQueryBase : StatementBase
    {
        protected internal static object SyncRoot = new object();
        private static ColumnMetadata[] dummyColumns;

        protected internal QueryField ProviderContext;

        public SchemaQueryBase()
        {
        }

        protected internal override void ml()
        {
            base.ml();
            ow(F);

            this.ProviderContext = this.a();

            // Only the table name from ProviderContext is passed; the catalog and schema arguments
            // are empty strings and the binding list is null.
            epu = BuildSchemaMap("", "", this.ProviderContext.GetColumnName(), null);

            if (!StringUtil.yv(this.ProviderContext.GetColumnName()) && F.Z() != null)
            {
                R(ExpressionResolver.i(F, this));
            }
        }

        protected internal override DbConnection2 mK()
        {
            ColumnSource dt = F.Z();
            // When the table has a different alias, the alias replaces each column's GetSchemaName
            // in the new descriptors; otherwise GetSchemaName is used.
            string szdt = this.ProviderContext.HasDifferentAlias() ? this.ProviderContext.GetAlias() : null;
            ColumnCollection2 originalFields = GetDummyColumns(null, null, "dual");
            ColumnCollection2 myFields = new ColumnCollection2();
            ColumnMetadata[] columns = originalFields.GetAllColumns();

            for (int tg = 0; tg < columns.Length; tg++)
            {
                ColumnMetadata tgf = columns[tg];

                myFields.M(ExtendedDescriptor.FromDescriptor(tgf.GetOrdinal(), tgf.GetSchemaName(),
                    StringUtil.yv(szdt) ? tgf.GetSchemaName() : szdt, tgf.GetDisplayName(), tgf.GetDisplayName(), tgf));
            }

            CellBatch subitems = new CellBatch();
            subitems.Add(null);

            DbConnection2 ret = new ResultSetBuilder(this.j, null).ApplySingleFilter(myFields.GetAllColumns(), subitems).GetResultSet();

            DefaultEvaluationContext dtAdapter = new DefaultEvaluationContext(this.j, null, new ColumnMetadata[0]);
            // The cursor context has MetadataCache set to "Disable", matching what
            // WrappedConnection reports.
            dtAdapter.ApplySetting(SettingKey.MetadataCache, "Disable");

            ResultSetWrapper2 result = new ResultSetWrapper2(this.j, dt, ret);

            result.SetNameResolver(new TableRefResolver(ret.HK()));

            result.SetCursor(dtAdapter);
            result.SetQualifyNames(false);
            result.Initialize();

            return result;
        }

        protected internal virtual SynchronizedTable<string, ColumnCollection2> BuildSchemaMap(string s1, string s2, string qualifier, TypedList<Binding> t)
        {
            SynchronizedTable<string, ColumnCollection2> result = new SynchronizedTable<string, ColumnCollection2>();

            // An entry is added only when StringUtil2.k accepts the qualifier against "DUAL",
            // keyed by the qualifier lower-cased, so "DUAL" is stored under "dual".
            if (StringUtil2.k(qualifier, "DUAL"))
            {
                result.Swap(qualifier.ToLower(), GetDummyColumns(s1, s2, qualifier.ToLower()));
            }

            return result;
        }

        /// <summary>
        /// The first caller's s1, s2 and qualifier decide the cached columns. Later arguments have
        /// no effect, because the array is built only once and shared by all instances.
        /// </summary>
        private ColumnCollection2 GetDummyColumns(string s1, string s2, string qualifier)
        {
            lock (SyncRoot)
            {
                if (dummyColumns == null)
                    dummyColumns = SchemaHelper.CreateDummyColumns(s1, s2, qualifier);
            }

            return new ColumnCollection2(dummyColumns);
        }
    }
}
