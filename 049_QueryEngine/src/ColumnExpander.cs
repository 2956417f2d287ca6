/*
 * Replaces projection items in a query block's source list with the concrete columns they stand
 * for. Visit walks both sides of a wrapped query and lets ErrorCollectingVisitor run this same
 * visitor over nested queries first, so inner blocks are expanded before outer ones. It then
 * rebuilds the list of an expandable block whose primary field has no sort spec. ExpandWildcard
 * produces the columns for one projection, either from the select list of a non-expandable
 * subquery or, when schema expansion is on and a Context is given, from the column metadata the
 * Context returns. Table lists for unqualified projections are collected through
 * ReservedNamePolicy with name checks off.
 */
using System;
namespace QueryEngine
{
internal sealed class ColumnExpander : ChainedVisitor
{
    /// <summary>
    /// Set only through the three-argument constructor; the two-argument one leaves it false, so
    /// schema metadata is not read.
    /// </summary>
    private readonly bool expandFromSchema;
    public ColumnExpander(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c):this(b, c, false)
	{
	}

	public ColumnExpander(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c, bool d):base(b, c)
	{
		this.expandFromSchema = d;
	}

    /// <summary>
    /// Keeps state across calls, so each duplicate check needs a new instance. A name seen before
    /// ranks 0. Null items, null names and first sightings rank -1, and a first sighting records
    /// the name.
    /// </summary>
    internal sealed class DistinctByNameFilter<TItem> : IRanker<TItem> where TItem : ColumnBase
    {
        public int Rank2222(TItem b)
        {
            int result;
            if (null == (object)b)
            {
                result = -1;
            }
            else
            {
                if (null == b.GetName())
                {
                    result = -1;
                }
                else
                {
                    if (seen.ContainsKey(b.GetName()))
                    {
                        result = 0;
                    }
                    else
                    {
                        seen.Swap(b.GetName(), b.GetName());
                        result = -1;
                    }
                }
            }
            return result;
        }
        private SynchronizedTable<string, string> seen = new SynchronizedTable<string, string>();
    }

    private static ColumnFilter policy = new ReservedNamePolicy(false);

    /// <summary>
    /// Appends to c the columns for projection b; a projection with no table adds nothing. A
    /// projection over a non-expandable subquery yields one column per inner item, qualified with
    /// b's table: inner items a and b give t.a and t.b. Two inner items named a raise the ambiguity
    /// error before anything is added. Any other projection is copied through unchanged.
    /// </summary>
    private void ExpandWildcard(ColumnProjection b, ColumnList<ColumnBase> c, Context d, ColumnList<QueryField> e)
	{
        bool noTable = b.GetTable() == null;
        if (noTable)
        {
            return;
        }
        if (b.GetTable().HasNestedQuery() && !b.GetTable().GetNestedQuery().IsExpandable())
        {
            ColumnList<ColumnBase> columns = b.GetTable().GetNestedQuery().GetTableSources();
            ColumnList<ColumnBase> duplicates = new ColumnList<ColumnBase>();
            DataTypeMapper.FindDuplicates(columns, duplicates, new ColumnExpander.DistinctByNameFilter<ColumnBase>());
            if (duplicates.Size() > 0)
            {
                string title = "Column Ambiguous Exception";
                string message = "Column '{0}' is ambiguous.";
                {
                    object[] arguments = new object[] { duplicates.ItemAt(0).GetName() };
                    throw ErrorFactory2.Create(title, message, arguments);
                }
            }
            for (int g = 0; g < columns.Size(); g++)
            {
                ColumnBase column = columns.ItemAt(g);
                c.Add(new ResultColumn(b.GetTable(), column.GetName()));
            }
        }
        else
        {
            if (b.GetTable().IsPlainField() && d != null && this.expandFromSchema)
            {
                QueryField table = b.GetTable();
                // e lists the tables collected from the query; the entry with the same alias
                // supplies the schema, table and column names passed to the metadata lookup. A
                // null e skips the search.
                for (int index = 0; (e != null) && (index < e.Size()); index++)
                {
                    QueryField candidate = e.ItemAt(index);
                    if (StringUtil.AreEqual(table.GetAlias(), candidate.GetAlias()))
                    {
                        table = candidate;
                        break;
                    }
                }
                ColumnMetadata[] metadata = d.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
					for (int g = 0; g < metadata.Length; g++)
					{
                        // A column whose IsPseudoColumn facet reads true is skipped; a value that
                        // is missing or cannot be parsed counts as false.
                        if (StringUtil.ToBool(metadata[g].GetFacetValue("IsPseudoColumn"), false))
                        {
							continue;
						}
                        // The new column is qualified with b's own table rather than the matched
                        // entry, so the alias used in the query is kept.
                        c.Add(new ResultColumn(b.GetTable(), metadata[g].GetDisplayName()));
					}
            }
            else
            {
                c.Add(b);
            }
		}
    }

    public override void Visit(IQueryNode b, Context c)
    {
        bool x = b is WrappedQuery;
        if (x)
        {
            Visit(((WrappedQuery)b).GetInnerQuery(), c);
            Visit(((WrappedQuery)b).GetRightQuery(), c);
        }
        else
        {
            ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, c);
            b.Accept(collector);
            QueryBlock block = (QueryBlock)b;
            // A block whose primary field has a sort spec is left as it was once its nested
            // queries have been visited.
            x = b.GetPrimaryField() != null && b.GetPrimaryField().GetSortSpec() != null;
            if (!x)
            {
                x = block.IsExpandable();
                if (x)
                {
                    ColumnList<QueryField> tables = null;
                    if (this.expandFromSchema)
                    {
                        // Collected up front only with schema expansion, because ExpandWildcard
                        // reads the list only then; otherwise it is collected lazily below.
                        tables = DataTypeMapper.CollectTables(b, policy);
                    }
                    ColumnList<ColumnBase> sources = b.GetTableSources();
                    int count = sources.Size();
                    ColumnList<ColumnBase> expanded = new ColumnList<ColumnBase>();
                    for (int index = 0; index < count; index++)
                    {
                        ColumnBase item = sources.ItemAt(index);
                        if (!(item is ColumnProjection))
                        {
                            expanded.Add(item);
                            continue;
                        }
                        // An unqualified projection is expanded once per collected table, in
                        // collection order. When no table is found, the projection is kept as it
                        // stands.
                        if (((ColumnProjection)item).GetTable() == null)
                        {
                            // have to ensure the table context as in some cases it will not exist. 
                            if (null == tables)
                            {
                                tables = DataTypeMapper.CollectTables(b, policy);
                            }
                            if (tables.Size() == 0)
                            {
                                expanded.Add(item);
                            }
                            for (int g = 0; g < tables.Size(); g++)
                            {
                                QueryField table = tables.ItemAt(g);
                                this.ExpandWildcard(new ColumnProjection(table), expanded, c, null);
                            }
                        }
                        else
                        {
                            this.ExpandWildcard((ColumnProjection)item, expanded, c, tables);
                        }
					}
                    // The rebuilt list replaces the old one in one step, so items that are not
                    // projections keep their order among the expanded columns.
                    block.SetTableSources(expanded);
				}
            }
        }
	}
}
}
