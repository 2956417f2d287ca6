/*
 * Fills in missing schema and table names on table references by looking them up in the Context.
 * Query blocks are handled after their nested queries have been visited through
 * ErrorCollectingVisitor. The primary field and each join target are resolved, and a join is
 * replaced only when its target comes back as a new object. Variables, collate expressions and
 * delete statements get their primary field resolved and their inner query visited. With no
 * Context nothing is resolved, though nested queries are still walked.
 */
using System;
using System.Collections.Generic;
namespace QueryEngine
{
internal sealed class TableReferenceNormalizer : ChainedVisitor
{
	public TableReferenceNormalizer(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c):base(b, c)
    {
    }

    public override void Visit(IQueryNode b, Context c)
	{
        bool matches = b is ColumnSource;
        if (matches)
        {
            matches = b is WrappedQuery;
            if (matches)
            {
                Visit(((WrappedQuery)b).GetInnerQuery(), c);
                Visit(((WrappedQuery)b).GetRightQuery(), c);
            }
            else
            {
                QueryBlock block = (QueryBlock)b;
                ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, c);
                b.Accept(collector);
                // ensure there is a tablespec
                if (c != null)
                {
                    QueryField primary = block.GetPrimaryField();
                    // A primary field carrying a group spec is skipped, together with its join
                    // chain.
                    if (primary != null && !primary.HasGroupSpec())
                    {
                        primary = ResolveTable(primary, c);
                        Binding join = primary.GetTableRef();

                        // ResolveTable copies the table reference onto any new field it builds, so
                        // following resolved.GetTableRef() continues down the same chain;
                        // inequality by reference shows that a target changed.
                        while (join != null)
                        {
                            QueryField resolved = ResolveTable(join.GetTarget(), c);

                            matches = resolved != join.GetTarget();
                            if (matches)
                            {
                                primary = TreeRewriter.ReplaceJoin(primary, join, new Binding(join.GetJoinType(), resolved, join.GetCondition(), join.IsNatural(), join.IsOuter()));
                            }
                            join = resolved.GetTableRef();
                        }
                        block.SetPrimaryField(primary);
                    }
                }
            }
        }
        else
        {
            matches = b is IVariable || b is CollateExpression || b is DeleteStatement2;
            if (matches)
            {
                if (c != null)
                {
                    b.SetPrimaryField(ResolveTable(b.GetPrimaryField(), c));
                }
                ColumnSource inner;
                matches = b is IVariable;
                if (matches)
                {
                    inner = ((IVariable)b).GetQuery();
                }
                else
                {
                    matches = b is CollateExpression;
                    if (matches)
                    {
                        inner = ((CollateExpression)b).GetQuery();
                    }
                    else
                    {
                        inner = ((DeleteStatement2)b).GetQuery();
                    }
                    
                }
                matches = inner != null;
                if (matches)
                {
                    Visit(inner, c);
                }
            }
		}
    }

	/// <summary>
	/// Returns b itself when nothing changes, so callers can detect a change by comparing
	/// references.
	/// </summary>
	private QueryField ResolveTable(QueryField b, Context c)
	{
        bool matches = b.HasParent();
        if (matches)
        {
            // A parent field is resolved by visiting a temporary block with that field as its
            // primary field and an empty source list. If the visit swapped the field, b is rebuilt
            // around the new parent, keeping its alias and table reference but no schema, table or
            // column.
            QueryBlock parentBlock = new QueryBlock((SqlDialect2) null);
            parentBlock.SetPrimaryField(b.GetParentField());
            parentBlock.SetTableSources(new ColumnList<ColumnBase>());
            Visit(parentBlock, c);
            matches = b.GetParentField() != parentBlock.GetPrimaryField();
            if (matches)
            {
                b = new QueryField(null, null, null, b.GetAlias(), b.GetTableRef(), parentBlock.GetPrimaryField(), null, null);
            }
            return b;
        }
        matches = !b.HasNestedQuery();
        if (matches)
        {
            // A field with a nested query, or with both schema and table set, is returned
            // unchanged; a lookup that finds nothing also leaves b as it is.
            matches = b.GetSchemaName() == null || b.GetTableName() == null;
            if (matches)
            {
                CacheKey entry = LookupTable(b, c);
                matches = null != entry;
                if (matches)
                {
                    b = new QueryField(entry.GetSchema(), entry.GetTable(), b.GetColumnName(), b.GetAlias(), b.GetTableRef());
                }
                return b;
            }
        }
        return b;
	}

	/// <summary>
	/// Tables are searched before views. Views are consulted only when no single table matches, and
	/// an ambiguous table match throws before any view is looked up.
	/// </summary>
	private static CacheKey LookupTable(QueryField b, Context c)
	{
        CacheKey[] tables = c.FindTables(b.GetSchemaName(), b.GetTableName(), b.GetColumnName());
        CacheKey found = SelectSingle(b, tables);
        bool matches = null != found;
        if (matches)
        {
            return found;
        }
        CacheKey[] views = c.FindViews(b.GetSchemaName(), b.GetTableName(), b.GetColumnName());
        return SelectSingle(b, views);
    }

    /// <summary>
    /// More than one candidate throws Table Ambiguous with the field's qualified name, exactly one
    /// is returned, and a null or empty array gives null.
    /// </summary>
    private static CacheKey SelectSingle(QueryField b, CacheKey[] c)
    {
        bool matches = c != null && c.Length > 1;
        if (matches)
        {
            throw ErrorFactory2.Create("Table Ambiguous Exception", "Table '{0}' is ambiguous.", new object[]
                {
                    b.GetQualifiedName()
                });
        }
        matches = c != null && c.Length == 1;
        if (matches)
        {
            return c[0];
        }
        return null;
    }
}
}
