/*
 * Rewrites IN and EXISTS subqueries in a query's condition into joins onto the query's primary
 * table. ApplyNormalization first visits nested queries. It then passes the primary table and the
 * condition to NormalizeCondition in one-element arrays, which are overwritten in place, along
 * with a two-slot array that receives the subquery's limit and offset. NormalizeCondition walks
 * the condition recursively, and the ChooseJoinKind overloads may turn a semi join into an inner
 * join when column metadata from the ExecutionState shows both sides joined on their only key
 * column.
 */
using System;
namespace DataProviders
{
    internal sealed class NormalizationVisitor : RewriteVisitor
    {
        public NormalizationVisitor(SqlDialect2 a, RewriteVisitor c, ItemList<Exception> f) : base(c, f)
        {
            // The default join kind is Semi for the InSubquery and ExistsSubquery dialects and
            // Inner for every other dialect; NormalizeCondition may still change it for each
            // subquery.
            bool flag = a != SqlDialect2.InSubquery && a != SqlDialect2.ExistsSubquery;
            if (!flag)
            {
                this.joinKind = MergeMode.Semi;
            }
            else
            {
                this.joinKind = MergeMode.Inner;
            }
            this.dialect = a;
        }
        public override void ApplyNormalization(CommandParameters a, ExecutionState c)
        {
            bool flag = !(a is QueryNode);
            if (!flag)
            {
                // Both halves of a compound query are normalized separately with the same state,
                // the inner half first.
                bool flag2 = a is CompoundQuery;
                if (flag2)
                {
                    this.ApplyNormalization(((CompoundQuery)a).GetInner(), c);
                    this.ApplyNormalization(((CompoundQuery)a).GetOuter(), c);
                }
                else
                {
                    // Nested queries are visited first, with this visitor passed in, before this
                    // scope's own condition is rewritten. The cast then assumes that any
                    // non-compound QueryNode is a QueryScope.
                    a.Accept(new NestedQueryVisitor(this, this.errors, c));
                    QueryScope scope = (QueryScope)a;
                    ExprList<ExprNode> sources = scope.GetSources();
                    ValueExpr condition = scope.GetCondition();
                    TableSource table = scope.GetPrimaryItem();
                    // Without a primary table there is nothing to join a subquery onto, so the
                    // scope is left as it is.
                    bool flag3 = table == null;
                    if (!flag3)
                    {
                        ExprList<TableSource> items = scope.GetItems();
                        // These arrays act as in/out slots. NormalizeCondition overwrites slot 0
                        // of the table and condition arrays. A folded IN subquery writes its limit
                        // to limits[0] and its offset to limits[1]; otherwise both stay null.
                        TableSource[] array = new TableSource[]
                        {
                            table
                        };
                        TableSource[] tables = array;
                        ValueExpr[] array3 = new ValueExpr[]
                        {
                            condition
                        };
                        ValueExpr[] conditions = array3;
                        SqlExpr[] limits = new SqlExpr[2];
                        this.NormalizeCondition(sources, tables, conditions, this.joinKind, limits, c);
                        table = tables[0];
                        condition = conditions[0];
                        // Only a condition that actually changed is requalified, using a table
                        // built from the schema name of the new primary table.
                        bool flag4 = condition != scope.GetCondition();
                        if (flag4)
                        {
                            string alias = table.GetSchemaName();
                            condition = (ValueExpr)ConditionBuilder.Rewrite(condition, null, this.qualifier.WithTable(TableSource.ForName(alias).Build()));
                        }
                        // The rewritten table, which now carries the joins, replaces item 0 in the
                        // query's item list.
                        items.Set(0, table);
                        scope.SetItems(items);
                        scope.SetCondition(condition);
                        // A subquery's limit and offset only fill in values the outer query lacks,
                        // so an existing outer limit or offset is kept.
                        bool flag5 = null != scope.GetLimit();
                        if (!flag5)
                        {
                            scope.SetLimit(limits[0]);
                        }
                        bool flag6 = null != scope.GetOffset();
                        if (!flag6)
                        {
                            scope.SetOffset(limits[1]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the given kind unless there is state to ask and the kind is Semi. A semi join
        /// becomes Inner only when each table has exactly one key column and the joined columns are
        /// those keys, with names compared ignoring case. For example, joining t.id to s.id, where
        /// id is the only key on both sides, gives Inner. A failed lookup or any other key count
        /// keeps Semi.
        /// </summary>
        private MergeMode ChooseJoinKind(TableSource a, ColumnRef c, TableSource f, ColumnRef g, ExecutionState h, MergeMode i)
        {
            bool flag = h == null;
            MergeMode result;
            if (flag)
            {
                result = i;
            }
            else
            {
                bool flag2 = i != MergeMode.Semi;
                if (flag2)
                {
                    result = i;
                }
                else
                {
                    ItemList<ColumnInfo> leftKeys = this.GetKeyColumns(h, null, a.GetAliasName(), a.GetTableName());
                    bool flag3 = leftKeys == null || leftKeys.CountItems() != 1;
                    if (flag3)
                    {
                        result = i;
                    }
                    else
                    {
                        ItemList<ColumnInfo> rightKeys = this.GetKeyColumns(h, null, f.GetAliasName(), f.GetTableName());
                        bool flag4 = rightKeys == null || rightKeys.CountItems() != 1;
                        if (flag4)
                        {
                            result = i;
                        }
                        else
                        {
                            bool flag5 = !KeywordValidator.EqualsIgnoreCase(c.GetName(), leftKeys.GetItemAt(0).GetName()) || !KeywordValidator.EqualsIgnoreCase(g.GetName(), rightKeys.GetItemAt(0).GetName());
                            if (flag5)
                            {
                                result = i;
                            }
                            else
                            {
                                result = MergeMode.Inner;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Finds the columns of a join condition. For a comparison of two column references, the
        /// column whose table has g's schema name is passed as g's column and the other as f's; any
        /// other comparison keeps h. For a CaseExpr, Inner from either side wins, and the right
        /// side is checked only when the left side did not give Inner. Any other node keeps h.
        /// </summary>
        private MergeMode ChooseJoinKind(SqlExpr a, ExecutionState c, TableSource f, TableSource g, MergeMode h)
        {
            bool flag = a is BinaryExpr;
            MergeMode result;
            if (flag)
            {
                BinaryExpr binary = (BinaryExpr)a;
                bool flag2 = !(binary.GetLeft() is ColumnRef) || !(binary.GetRight() is ColumnRef);
                if (flag2)
                {
                    result = h;
                }
                else
                {
                    ColumnRef leftColumn = (ColumnRef)binary.GetLeft();
                    ColumnRef rightColumn = (ColumnRef)binary.GetRight();
                    bool flag3 = leftColumn.GetTable() != null && KeywordValidator.EqualsIgnoreCase(leftColumn.GetTable().GetSchemaName(), g.GetSchemaName());
                    if (flag3)
                    {
                        result = this.ChooseJoinKind(f, rightColumn, g, leftColumn, c, h);
                    }
                    else
                    {
                        result = this.ChooseJoinKind(f, leftColumn, g, rightColumn, c, h);
                    }
                }
            }
            else
            {
                bool flag4 = a is CaseExpr;
                if (flag4)
                {
                    SqlExpr left = ((CaseExpr)a).GetLeft();
                    SqlExpr right = ((CaseExpr)a).GetRight();
                    MergeMode leftKind = this.ChooseJoinKind(left, c, f, g, h);
                    bool flag5 = leftKind == MergeMode.Inner;
                    if (flag5)
                    {
                        result = MergeMode.Inner;
                    }
                    else
                    {
                        MergeMode rightKind = this.ChooseJoinKind(right, c, f, g, h);
                        bool flag6 = rightKind == MergeMode.Inner;
                        if (flag6)
                        {
                            result = MergeMode.Inner;
                        }
                        else
                        {
                            result = h;
                        }
                    }
                }
                else
                {
                    result = h;
                }
            }
            return result;
        }
        /// <summary>
        /// Collects the columns whose IsKey is true. An exception from GetColumns is swallowed and
        /// leaves null, which ChooseJoinKind treats like a wrong key count, so the current kind is
        /// kept.
        /// </summary>
        private ItemList<ColumnInfo> GetKeyColumns(ExecutionState a, string c, string f, string g)
        {
            ItemList<ColumnInfo> keys = null;
            try
            {
                ColumnInfo[] array = a.GetColumns(c, f, g);
                keys = new ItemList<ColumnInfo>();
                foreach (ColumnInfo column in array)
                {
                    bool flag = column.IsKey();
                    if (flag)
                    {
                        keys.Add(column);
                    }
                }
            }
            catch (Exception)
            {
            }
            return keys;
        }
        /// <summary>
        /// Picks a rewrite by the condition's node type. A BinaryExpr with a ScopeLink on the right
        /// is folded as IN, and a UnionNode is folded as EXISTS. A CaseExpr is split into its two
        /// sides, and a ParenExpr under a semi join is normalized with Anti. Results go back
        /// through the slots: c[0] gets the table with its new join, f[0] gets the remaining
        /// condition or null, and h gets the subquery's limit and offset.
        /// </summary>
        private void NormalizeCondition(ExprList<ExprNode> a, TableSource[] c, ValueExpr[] f, MergeMode g, SqlExpr[] h, ExecutionState i)
        {
            ValueExpr condition = f[0];
            bool flag = !(condition is BinaryExpr);
            if (!flag)
            {
                TableSource table = c[0];
                // The condition is known to be a BinaryExpr here.
                BinaryExpr binary = (BinaryExpr)condition;
                // The IN rewrite applies only when the right operand is a ScopeLink and the
                // dialect is InSubquery or All; other comparisons keep their condition.
                bool flag2 = !(binary.GetRight() is ScopeLink) || (this.dialect != SqlDialect2.InSubquery && this.dialect != SqlDialect2.All);
                if (!flag2)
                {
                    ScopeLink link = (ScopeLink)binary.GetRight();
                    QueryNode subquery = link.GetScope();
                    // The subquery must have deterministic select items, no filters and a simple
                    // primary table. The outer table must be simple, and both the tested value and
                    // the subquery's first item must be column references. Anything else throws
                    // rather than being left in place.
                    bool flag3 = !ExpressionAnalyzer.ContainsNonDeterministic(subquery.GetSources()) && subquery.GetFilters().Size() == 0 && subquery.GetPrimaryItem().IsSimple() && table.IsSimple() && binary.GetLeft() is ColumnRef && subquery.GetSources().Get(0) is ColumnRef;
                    bool flag4 = !flag3;
                    if (flag4)
                    {
                        throw ErrorFactory2.Create("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[]
                        {
                            subquery.ToString()
                        });
                    }
                    string leftAlias = table.GetSchemaName();
                    string rightAlias = subquery.GetPrimaryItem().GetSchemaName();
                    // Identical names are compared with ordinal string equality and given suffixes
                    // so the two sides stay apart; two names t become t1 and t2.
                    bool flag5 = leftAlias.Equals(rightAlias);
                    if (flag5)
                    {
                        leftAlias += "1";
                        rightAlias += "2";
                    }
                    TableSource joinedTable = TableSource.ForQualified(subquery.GetPrimaryItem().GetRawText(), subquery.GetPrimaryItem().GetAliasName(), subquery.GetPrimaryItem().GetTableName()).WithAlias(rightAlias).Build();
                    TableSource leftTable = TableSource.ForQualified(table.GetRawText(), table.GetAliasName(), leftAlias).Build();
                    TableSource rightTable = TableSource.ForQualified(joinedTable.GetRawText(), table.GetAliasName(), rightAlias).Build();
                    // The join condition is built with kind Equal but keeps the original operator
                    // text. The outer operand is qualified to the left table, and the subquery's
                    // first select item is qualified to the right table.
                    BinaryExpr joinCondition = new BinaryExpr(ConditionBuilder.Rewrite(binary.GetLeft(), binary, this.qualifier.WithTable(leftTable)), ColumnKind.Equal, binary.GetOperatorText(), ConditionBuilder.Rewrite(subquery.GetSources().Get(0), null, this.qualifier.WithTable(rightTable)));
                    g = this.ChooseJoinKind(table, (ColumnRef)binary.GetLeft(), subquery.GetPrimaryItem(), (ColumnRef)subquery.GetSources().Get(0), i, g);
                    JoinNode join = new JoinNode(g, joinedTable, joinCondition);
                    // The outer table is rebuilt with the new alias and the join, carrying over
                    // its parent, source, join spec, window and ordering, so only the alias and
                    // the join change.
                    table = TableSource.ForQualified(table.GetRawText(), table.GetAliasName(), table.GetTableName()).WithAlias(leftAlias).WithJoin(join).WithParent(table.GetParent()).WithSource(table.GetSource()).WithJoinSpec(table.GetJoinSpec()).WithWindow(table.GetWindow()).WithOrdering(table.GetOrdering()).Build();
                    c[0] = table;
                    // The subquery's own condition, qualified to the right table, replaces the IN
                    // test, and its limit and offset are handed back through h.
                    f[0] = (ValueExpr)ConditionBuilder.Rewrite(subquery.GetCondition(), null, this.qualifier.WithTable(rightTable));
                    h[0] = subquery.GetLimit();
                    h[1] = subquery.GetOffset();
                    // Every select item of the outer query is requalified to the left table, and
                    // an item is replaced only when Rewrite returns a different object.
                    for (int j = 0; j < a.Size(); j++)
                    {
                        ExprNode source = a.Get(j);
                        ExprNode rewritten = (ExprNode)ConditionBuilder.Rewrite(source, null, this.qualifier.WithTable(leftTable));
                        bool flag6 = rewritten != source;
                        if (flag6)
                        {
                            a.Set(j, rewritten);
                        }
                    }
                }
            }
            else
            {
                // The EXISTS rewrite applies only to a UnionNode, and only when the dialect is
                // ExistsSubquery or All.
                bool flag7 = !(condition is UnionNode) || (this.dialect != SqlDialect2.ExistsSubquery && this.dialect != SqlDialect2.All);
                if (!flag7)
                {
                    UnionNode exists = (UnionNode)condition;
                    QueryNode subquery = exists.GetQuery();
                    ExprList<TableSource> tables = new ExprList<TableSource>();
                    TableSource table = c[0];
                    tables.Add(TableSource.ForName(table.GetTableName()).WithAlias(table.GetSchemaName()).Build());
                    tables.Add(TableSource.ForName(subquery.GetPrimaryItem().GetTableName()).WithAlias(subquery.GetPrimaryItem().GetSchemaName()).Build());
                    // The subquery's condition may refer only to the outer table and the
                    // subquery's primary table, each identified by table name and schema name.
                    bool flag8 = ConditionBuilder.ReferencesOnly(subquery.GetCondition(), tables);
                    bool flag9 = !ExpressionAnalyzer.ContainsNonDeterministic(subquery.GetSources()) && subquery.GetFilters().Size() == 0 && subquery.GetPrimaryItem().IsSimple() && flag8;
                    bool flag10 = !flag9;
                    if (flag10)
                    {
                        throw ErrorFactory2.Create("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[]
                        {
                            subquery.ToString()
                        });
                    }
                    g = this.ChooseJoinKind((SqlExpr)subquery.GetCondition(), i, table, subquery.GetPrimaryItem(), g);
                    // ConditionBuilder.MergeJoin attaches the subquery's primary table, using the
                    // subquery's condition as the join condition. Setting the slot to null then
                    // removes the EXISTS test from the outer condition.
                    table = ConditionBuilder.MergeJoin(table, subquery.GetPrimaryItem(), g, false, false, subquery.GetCondition());
                    c[0] = table;
                    f[0] = null;
                }
                else
                {
                    bool flag11 = !(condition is CaseExpr);
                    if (!flag11)
                    {
                        CaseExpr logical = (CaseExpr)condition;
                        SqlExpr first = logical.GetLeft();
                        ValueExpr[] array2 = new ValueExpr[]
                        {
                            (ValueExpr)first
                        };
                        ValueExpr[] left = array2;
                        SqlExpr second = logical.GetRight();
                        array2 = new ValueExpr[]
                        {
                            (ValueExpr)second
                        };
                        ValueExpr[] right = array2;
                        // Both sides share the table and limit slots. A subquery on the right side
                        // therefore joins onto the table the left side already extended, and its
                        // limit and offset overwrite those from the left.
                        this.NormalizeCondition(a, c, left, g, h, i);
                        this.NormalizeCondition(a, c, right, g, h, i);
                        // If either side changed and both survive, the operator is rebuilt. If only
                        // one side survives as non-null, it becomes the whole condition.
                        bool flag12 = (left[0] != first || right[0] != second) && left[0] != null && right[0] != null;
                        if (flag12)
                        {
                            f[0] = new CaseExpr(left[0], logical.GetOperator(), right[0]);
                        }
                        else
                        {
                            bool flag13 = left[0] != null && right[0] == null;
                            if (flag13)
                            {
                                f[0] = left[0];
                            }
                            else
                            {
                                bool flag14 = right[0] != null && left[0] == null;
                                if (flag14)
                                {
                                    f[0] = right[0];
                                }
                                else if (left[0] == null)
                                {
                                    f[0] = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A ParenExpr is handled only under a semi join. If its operand is a
                        // ValueExpr, the operand is normalized with the Anti kind and replaces the
                        // condition only when it changed.
                        bool flag15 = !(condition is ParenExpr) || g != MergeMode.Semi;
                        if (!flag15)
                        {
                            SqlExpr operand = ((ParenExpr)condition).GetOperand();
                            bool flag16 = operand is ValueExpr;
                            if (flag16)
                            {
                                ValueExpr[] array2 = new ValueExpr[]
                                {
                                    (ValueExpr)operand
                                };
                                ValueExpr[] inner = array2;
                                this.NormalizeCondition(a, c, inner, MergeMode.Anti, h, i);
                                bool flag17 = inner[0] != operand;
                                if (flag17)
                                {
                                    f[0] = inner[0];
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set once by the constructor from the dialect, and passed to NormalizeCondition as the
        /// starting kind.
        /// </summary>
        private readonly MergeMode joinKind;

        private readonly SqlDialect2 dialect;

        /// <summary>
        /// One qualifier serves every rewrite; each use calls WithTable first, which rebinds it to
        /// that call's table.
        /// </summary>
        private readonly ColumnQualifier qualifier = new ColumnQualifier();
    }
}
