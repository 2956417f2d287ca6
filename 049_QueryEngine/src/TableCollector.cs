/*
 * Gathers the table fields a query field refers to into a caller-supplied ColumnList, asking the
 * ColumnFilter per RefKind. For each check, the result of source.Gs is added when source.GF
 * returns true, and a nested part is descended into when source.Gx returns true. VisitRequest also
 * follows the field's binding chain and its sort spec. VisitFault reaches nested queries through
 * parent and child references. Failures in any descent are rethrown as SinkException.
 */
namespace QueryEngine
{
    using System;

    /// <summary>
    /// <c>TableCollector</c> は、テーブル参照を網羅的に収集するビジターです。
    /// </summary>
    internal sealed class TableCollector : IVisitor
    {
        /// <summary>
        /// 収集先 <c>tables</c> と判定に使う <c>source</c> を参照する <c>TableCollector</c> を初期化します。
        /// </summary>
        public TableCollector(ColumnList<QueryField> tables, ColumnFilter source)
        {
            this.tables = tables;
            this.source = source;
            return;
        }

        /// <summary>
        /// フィールドから参照される表を収集します。
        /// </summary>
        public void VisitRequest(QueryField b)
        {
            ColumnSource select = default(ColumnSource);
            ColumnList<QueryField> subTables = default(ColumnList<QueryField>);
            TableCollector subCollector = default(TableCollector);
            Exception error = default(Exception);
            QueryField join = default(QueryField);
            ColumnList<QueryField> joinTables = default(ColumnList<QueryField>);
            TableCollector joinCollector = default(TableCollector);
            NameScope qdf = default(NameScope);
            QueryField t = default(QueryField);
            Binding on = default(Binding);
            QueryField right = default(QueryField);
            GroupClause ordBy = default(GroupClause);
            // The three cases are exclusive: a nested query is checked with SRC, otherwise a
            // parent field with DST, otherwise the plain field with SRC_FROM or SRCLST_WHERE.
            if (b.HasNestedQuery())
            {
                if (source.GF(b, RefKind.SRC))
                {
                    tables.Add(source.Gs(b, RefKind.SRC));
                }
                if (source.Gx(b, RefKind.SRC))
                {
                    // subselect
                    select = b.GetNestedQuery();
                    subTables = (new ColumnList<QueryField>());
                    // A separate collector and list are used so that its tables are merged through
                    // tables.M only after the whole subquery succeeds.
                    subCollector = (new TableCollector(subTables, source));
                    try
                    {
                        select.Accept(subCollector);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        // The throw skips the merge, so partial results of a failed subquery never
                        // reach tables.
                        throw (new SinkException("TableCollector", StringUtil.vb(error)));
                    }
                    tables.M(subTables);
                }
            }
            else
            {
                if (b.HasParent())
                {
                    if (source.GF(b, RefKind.DST))
                    {
                        tables.Add(source.Gs(b, RefKind.DST));
                    }
                    if (source.Gx(b, RefKind.DST))
                    {
                        // subselect
                        join = b.GetParentField();
                        // As with the nested query, the parent field is collected into its own
                        // list and merged only on success.
                        joinTables = (new ColumnList<QueryField>());
                        joinCollector = (new TableCollector(joinTables, source));
                        try
                        {
                            join.Accept(joinCollector);
                        }
                        catch (Exception ex2)
                        {
                            error = ex2;
                            throw (new SinkException("TableCollector", StringUtil.vb(error)));
                        }
                        tables.M(joinTables);
                    }
                }
                else
                {
                    // The group spec decides the kind: without one the field is checked with
                    // SRC_FROM, with one it is checked with SRCLST_WHERE, never both.
                    if (!b.HasGroupSpec() && source.GF(b, RefKind.SRC_FROM))
                    {
                        tables.Add(source.Gs(b, RefKind.SRC_FROM));
                    }
                    if (b.HasGroupSpec() && source.GF(b, RefKind.SRCLST_WHERE))
                    {
                        tables.Add(source.Gs(b, RefKind.SRCLST_WHERE));
                    }
                    qdf = b.GetAggregateSpec();
                    // Walks the aggregate-spec scopes through GetParent until null, checking each
                    // scope's identifier with SRC_FROM.
                    while (qdf != null)
                    {
                        t = qdf.GetIdentifier();
                        if (source.GF(t, RefKind.SRC_FROM))
                        {
                            tables.Add(source.Gs(t, RefKind.SRC_FROM));
                        }
                        qdf = qdf.GetParent();
                    }
                }
            }
            // Recursing on the right-hand field of the binding lets every field along the join
            // chain add to the same tables list, whichever of the cases above applied.
            if (b.HasTableRef())
            {
                on = b.GetTableRef();
                right = on.q();
                VisitRequest(right);
            }
            ordBy = b.GetSortSpec();
            // Skipped when there is no sort spec or StringUtil.yv holds for its E() value.
            // Otherwise the name becomes a field through FromName and is checked with ORDER_BY.
            if (ordBy != default(GroupClause) && (!StringUtil.yv(ordBy.E())))
            {
                t = QueryField.FromName(ordBy.E());
                if (source.GF(t, RefKind.ORDER_BY))
                {
                    tables.Add(source.Gs(t, RefKind.ORDER_BY));
                }
            }
        }

        /// <summary>
        /// Hints add no tables.
        /// </summary>
        public void VisitHint(IQueryNode b)
        {
        }

        /// <summary>
        /// Routes add no tables.
        /// </summary>
        public void VisitRoute(ColumnBase b)
        {
        }

        /// <summary>
        /// Parent and child references wrap their query source in a QueryField for the SRC check.
        /// When it passes, this same collector is used, so results go straight into tables. Any
        /// other expression is ignored.
        /// </summary>
        public void VisitFault(Expression b)
        {
            ColumnSource value = default(ColumnSource);
            Exception error = default(Exception);
            if (b is ParentRef)
            {
                value = ((ParentRef)b).p();
                if (!source.Gx(new QueryField(value, null), RefKind.SRC)) return;
                try
                {
                    value.Accept(this);
                }
                catch (Exception ex)
                {
                    error = ex;
                    throw (new SinkException("TableCollector", StringUtil.vb(error)));
                }
            }
            else if (b is ChildRef)
            {
                value = ((ChildRef)b).Y();
                if (!source.Gx(new QueryField(value, null), RefKind.SRC)) return;
                try
                {
                    value.Accept(this);
                }
                catch (Exception ex2)
                {
                    error = ex2;
                    throw (new SinkException("TableCollector", StringUtil.vb(error)));
                }
            }
        }
        readonly ColumnList<QueryField> tables;
        readonly ColumnFilter source;
    }
}
