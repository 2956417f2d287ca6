/*
 * Replaces column references in the ATq.OrderBy state with an expression rebuilt from a matching
 * select-list column, but only when bct.Ir() holds or bct.Io().t is ATq.None. The constructor
 * scans the given columns once and keeps those for which T() is true, and Rewrite looks only at
 * that subset. Items that are not ColumnRef go to base.Rewrite once those checks pass.
 */
namespace QueryRewriting
{
    internal sealed class AliasResolver : ml
    {
        /// <summary>
        /// Stays null when no column has T() true; Rewrite then returns every item unchanged.
        /// </summary>
        private ItemList<IItem> m_aliasedColumns;
        private readonly ItemList<IItem> m_columns;

        public AliasResolver(ItemList<IItem> columns)
        {
            m_columns = columns;
            IItem column;
            using (ItemEnumerator<IItem> e = m_columns.n())
            {
                while (e.MoveNext())
                {
                    column = e.Current;
                    if (column.T())
                    {
                        if (null == m_aliasedColumns)
                            m_aliasedColumns = new ItemList<IItem>();
                        m_aliasedColumns.Add(column);
                    }
                }
            }

        }

        protected override IItem Rewrite(IItem original)
        {
            if (m_aliasedColumns == null)
            {
                return original;
            }
            // These early returns bypass base.Rewrite as well as the lookup.
            if (!(bct.Ir() || bct.Io().t == ATq.None))
            {
                return original;
            }
            if (bcr != ATq.OrderBy)
            {
                return original;
            }

            if (original is ColumnRef)
            {
                // A ColumnRef with a VW() is returned as is; only references with a null VW() are
                // looked up.
                if (original.VW() != null)
                {
                    return original;
                }
                IItem aliasedColumn = null;
                IItem a;
                using (ItemEnumerator<IItem> e = m_aliasedColumns.n())
                {
                    while (e.MoveNext())//find aliased column
                    {
                        a = e.Current;
                        // The first entry for which ImportHelpers.Cr(a.P(), original.S()) holds
                        // wins, and later entries are not checked.
                        if (ImportHelpers.Cr(a.P(), original.S()))
                        {
                            aliasedColumn = a;
                            break;
                        }
                    }
                }
                if (aliasedColumn != null)
                {
                    // On a match, the reference is replaced by what ExpressionRebuilder builds
                    // from the matched entry.
                    original = (IItem)(object)new ExpressionRebuilder().WithNode(aliasedColumn).Build();
                }
                return original;
            }
            return base.Rewrite(original);
        }
    }
}
