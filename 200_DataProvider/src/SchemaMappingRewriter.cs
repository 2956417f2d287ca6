/*
 * Removes catalog and schema qualifiers from table references unless the constructor flags keep
 * them, and maps column data types through a DataAccessBase. Table names reach ApplyQualifiers
 * from table expressions and from wildcard and column references in select lists. Column
 * definitions pass through RewriteSource, which calls SplitNameParts to translate the type with
 * NameResolver.
 */
namespace DataProvider
{
    internal class SchemaMappingRewriter : QueryRewriterBase
    {
        /// <summary>
        /// Used by SplitNameParts, so it must be non-null whenever a column definition with a type
        /// is rewritten.
        /// </summary>
        protected internal DataAccessBase NameResolver = null;

        private bool keepCatalog = false;

        private bool keepSchema = false;

        public SchemaMappingRewriter(DataAccessBase resolver, bool keepCatalogName, bool keepSchemaName)
        {
            NameResolver = resolver;
            keepCatalog = keepCatalogName;
            keepSchema = keepSchemaName;
        }

        protected override SqlNode RewriteSelectItem(SqlNode item)
        {
            SqlNode result;
            // Both branches build a new node every time, so RewriteList counts wildcards and
            // column references as changed even when ApplyQualifiers returns the same table; m()
            // decides whether l() is kept.
            if (item is WildcardSource)
            {
                WildcardSource wildcard = (WildcardSource)item;
                result = new WildcardSource(ApplyQualifiers(wildcard.Gk()));
            }
            else if (item is ColumnExpression)
            {
                ColumnExpression column = (ColumnExpression)item;
                result = column.m() ? new ColumnExpression(ApplyQualifiers(column.Gk()), column.q(), column.l(), column.GL()) : new ColumnExpression(ApplyQualifiers(column.Gk()), column.q(), column.GL());
            }
            else
            {
                result = base.RewriteSelectItem(item);
            }

            return result;
        }

        protected override QualifiedName RewriteTableExpression(QualifiedName table)
        {
            // Qualifiers are applied before the base walk, and the base recursion on parents calls
            // back into this override, so parent tables lose the same parts.
            QualifiedName result = base.RewriteTableExpression(this.ApplyQualifiers(table));
            return result;
        }

        protected override ColumnSpec3 RewriteSource(ColumnSpec3 column)
        {
            // Edits the column in place and returns it with the same reference. When qU accepts
            // the type code, Alias serves as both size and scale with no precision, and
            // DefaultValue is cleared. Otherwise Alias serves as size and precision, and
            // DefaultValue as scale.
            if (!StringUtil.vO(column.SqlType))
            {
                int typeCode = DataAccessBase.bm(column.SqlType);
                bool flag = DataAccessBase.bx(typeCode);
                if (DataAccessBase.qU(typeCode))
                {
                    string[] parts = SplitNameParts(column.SqlType, column.Alias, null, column.Alias, flag);
                    column.SqlType = parts[0];
                    column.Alias = parts[2];
                    column.DefaultValue = string.Empty;
                }
                else
                {
                    string[] parts = SplitNameParts(column.SqlType, column.Alias, column.Alias, column.DefaultValue, flag);
                    column.SqlType = parts[0];
                    column.Alias = parts[1];
                    column.DefaultValue = parts[2];
                }
            }

            ColumnSpec3 result = base.RewriteSource(column);
            return result;
        }

        protected virtual string[] SplitNameParts(string typeName, string size, string precision, string scale, bool flag)
        {
            // Each text value goes through StringUtil.tk with -1; NameResolver maps the type, and
            // DataAccessBase.s builds the array whose first three entries callers read.
            int sizeValue = StringUtil.tk(size, -1);
            int precisionValue = StringUtil.tk(precision, -1);
            int scaleValue = StringUtil.tk(scale, -1);
            ColumnSpec spec = NameResolver.MapDataType(typeName, sizeValue, precisionValue, scaleValue, flag);
            string[] parts = DataAccessBase.s(spec, sizeValue, precisionValue, scaleValue);
            return parts;
        }

        private QualifiedName ApplyQualifiers(QualifiedName table)
        {
            if (table == null)
            {
                return table;
            }

            // Example: with keepCatalog false and keepSchema true, cat.sch.t becomes sch.t with
            // its alias, condition and other parts copied. When StringUtil.tA matches both new
            // parts to the old ones, the same table is returned, so nothing is reported as
            // changed.
            string catalog = table.GetCatalog();
            string schema = table.GetSchema();
            if (!keepCatalog)
            {
                catalog = null;
            }

            if (!keepSchema)
            {
                schema = null;
            }

            if (StringUtil.tA(catalog, table.GetCatalog()) && StringUtil.tA(schema, table.GetSchema()))
            {
                return table;
            }

            QualifiedName result = QualifiedName.BeginWithParts(catalog, schema, table.GetName()).U(table.GetAlias()).o(table.GetCondition()).E(table.GetParent()).H(table.GetSource()).r(table.GetOptions()).F(table.GetOrdering()).l(table.GetHint()).U();

            return result;
        }
    }
}
