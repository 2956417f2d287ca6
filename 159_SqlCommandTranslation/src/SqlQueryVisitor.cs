using System;
using EvdeFen.Sql;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;

namespace SqlCommandTranslation
{
    /// <summary>
    /// Holds all translation state in instance fields, so one walk of a tree builds up one
    /// statement.
    /// </summary>
    sealed class SqlQueryVisitor : DbExpressionVisitor
    {
        /// <summary>
        /// Accumulated WHERE condition; stays null until a filter is visited, and later filters are
        /// AND-ed onto it.
        /// </summary>
        private SqlConditionNode ah;
        /// <summary>
        /// Shared with the constructor's caller and passed by reference to every predicate and
        /// join-condition translator created here.
        /// </summary>
        private TypedHashtable<String, String> G;
        /// <summary>
        /// Builder for the final SQL; created only in Translate, after the tree walk has finished.
        /// </summary>
        private SqlBuilder N = null;
        /// <summary>
        /// Service name given to Translate; used again when projected values are translated in
        /// CreateSqlColumn.
        /// </summary>
        private String S = "";
        private bool X = false;
        /// <summary>
        /// Set to true once a join is visited, and passed to the PredicateVisitor used by filters
        /// visited after that point.
        /// </summary>
        private bool L = false;
        /// <summary>
        /// Passed with d to SetSelectOptionsPart when the statement is built.
        /// </summary>
        private bool o = false;
        private bool d = false;
        /// <summary>
        /// Table (or join tree) that is current at this point of the walk; each scan, join or
        /// binding visit replaces it.
        /// </summary>
        private SqlTable U = null;
        /// <summary>
        /// Select-list columns; group-by key lookup also searches it by alias.
        /// </summary>
        private SqlCollection<SqlColumn> w = new SqlCollection<SqlColumn>();
        /// <summary>
        /// GROUP BY columns, filled from the group keys.
        /// </summary>
        private SqlCollection<SqlExpression> D = new SqlCollection<SqlExpression>();
        /// <summary>
        /// ORDER BY specs, in the order the sort and skip visits add them.
        /// </summary>
        private SqlCollection<SqlOrderSpec> f = new SqlCollection<SqlOrderSpec>();
        /// <summary>
        /// Row limit from a constant DbLimitExpression; null when the tree has no limit.
        /// </summary>
        private SqlValueExpression F = null;
        /// <summary>
        /// Row offset; set by a skip visit, or defaulted to "0" by a limit visit when no skip has
        /// set it yet.
        /// </summary>
        private SqlValueExpression ag = null;
        /// <summary>
        /// Maps a binding variable's EDM type full name to the table that binding reads, so
        /// translators can resolve property references to tables.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, SqlTable> I = new System.Collections.Generic.Dictionary<string, SqlTable>();
        private DbProviderManifest ai = null;
        public SqlQueryVisitor(DbProviderManifest manifest, ref TypedHashtable<String, String> pInfo)
        {
            G = pInfo;
            ai = manifest;
        }

        /// <summary>
        /// The walk runs first and fills the fields; the builder is then fed from them. When no
        /// table was reached (U is null), only the columns are applied. The fields are not reset
        /// here, so a second call on the same instance would add to the columns, criteria and
        /// orderings left by the first. The result is always a one-element array.
        /// </summary>
        public String[] Translate(DbExpression e, String serviceName)
        {
            S = serviceName;
            e.Accept(this);
            N = SqlBuilder.CreateBuilder(serviceName);
            N.SetStatement(new SqlSelectStatement(null));
            N.SetColumns(w);
            if (U != null)
            {
                N.SetLimitOrTop(F, ag);
                N.SetTable(U);
                N.SetSelectOptionsPart(o, d);
                N.SetCriteria(ah);
                N.SetGroupBy(D);
                N.SetOrderBy(f);
            }
            return new[] { N.Build() };
        }

        /// <summary>
        /// The input binding is visited before the projection so that the scanned table is
        /// registered in I; CreatePropertyColumn and the predicate translator look tables up there.
        /// </summary>
        public override void Visit(DbProjectExpression pr)
        {
            Visit(pr.Input);
            pr.Projection.Accept(this);
        }

        /// <summary>
        /// Picks the source table from the entity set's metadata, checked in this order: a "Table"
        /// annotation (named by it, aliased by "Name" when present), then a "DefiningQuery", then a
        /// fallback to the element type name for both name and alias.
        /// </summary>
        public override void Visit(DbScanExpression s)
        {
            EntitySetBase es = s.Target;
            String def = MetadataAnnotations.GetMetadata<String>(es, "Table");
            if (!String.IsNullOrEmpty(def))
            {
                String n = MetadataAnnotations.GetMetadata<String>(es, "Name");
                U = new SqlTable(def, (String.IsNullOrEmpty(n) ? def : n));
            }
            else
            {
                def = MetadataAnnotations.GetMetadata<String>(es, "DefiningQuery");
                if (!String.IsNullOrEmpty(def))
                {
                    // A defining query is accepted only if it parses to a plain SELECT with no
                    // criteria, no GROUP BY and no joins. It is then treated as a table named
                    // after the element type, not as a subquery.
                    try
                    {
                        SqlParser p = SqlParser.Parse(def);
                        if ((p.GetSelect() != null))
                        {
                            SqlQueryStatement sel = p.GetSelect();
                            if ((sel.GetCriteria() == null) && (sel.GetGroupBy().Size() == 0) && (sel.GetJoins().Size() == 0))
                            {
                                U = new SqlTable(es.ElementType.Name, es.ElementType.Name);
                                return;
                            }
                        }
                    }
                    catch (Exception)
                    { }
                    // A parse exception is swallowed above and reaches this throw too, so any
                    // defining query that cannot be reduced to a plain table gives the same
                    // NotSupportedException.
                    throw new System.NotSupportedException(MessageFormatter.Format("Scan expressions backed by DefiningQuery are not supported.", new object[0]));
                }
                else
                    U = new SqlTable(es.ElementType.Name, es.ElementType.Name);
            }
        }

        /// <summary>
        /// Turns the constructed row into select-list columns. A collection-typed result adds one
        /// unaliased column per argument. A row-typed result pairs argument i with row property i
        /// and uses that property's name as the column alias. Any other result type throws.
        /// </summary>
        public override void Visit(DbNewInstanceExpression ne)
        {
            RowType resultType = ne.ResultType.EdmType as RowType;

            if ((ne.ResultType.EdmType is CollectionType))
            {
                System.Collections.Generic.List<SqlColumn> convCols = new System.Collections.Generic.List<SqlColumn>();
                var i10 = ne.Arguments.GetEnumerator();
                while (i10.MoveNext())
                {
                    DbExpression arg = i10.Current;
                    SqlColumn sqlColumn = CreateSqlColumn(arg, null);
                    // Columns are appended straight to w here; convCols stays empty, so the merge
                    // below has no new list to contribute.
                    w.Add(sqlColumn);
                }
                w = (SqlCollection<SqlColumn>)CommandTreeSqlGenerator.MergeColumnLists((List<SqlColumn>)w, convCols);
            }
            else if ((ne.ResultType.EdmType is RowType))
            {
                var properties = resultType.Properties;

                System.Collections.Generic.List<SqlColumn> convCols = new System.Collections.Generic.List<SqlColumn>();
                for (int i = 0; i < properties.Count; i++)
                {
                    DbExpression arg = ne.Arguments[i];
                    // Nested rows and complex-typed values cannot be flattened into one column, so
                    // they throw before any column is made for that property.
                    if (MetadataAnnotations.IsComplexType(arg.ResultType))
                    {
                        throw new System.NotSupportedException(MessageFormatter.Format("Nested record types or complex objects are not supported.", new object[0]));
                    }

                    SqlColumn sqlColumn = null;
                    // Property references are built against the registered bindings in I, so they
                    // carry the right table. Any other argument goes through the full scalar
                    // translation in CreateSqlColumn.
                    if (arg is DbPropertyExpression)
                    {
                        sqlColumn = CommandTreeSqlGenerator.CreatePropertyColumn(arg as DbPropertyExpression, ((EdmMember)properties[i]).Name, I);
                    }
                    else
                    {
                        sqlColumn = CreateSqlColumn(arg, ((EdmMember)properties[i]).Name);
                    }
                    convCols.Add(sqlColumn);
                }
                w = (SqlCollection<SqlColumn>)CommandTreeSqlGenerator.MergeColumnLists((List<SqlColumn>)w, convCols);
            }
            else
            {
                throw new System.NotSupportedException(MessageFormatter.Format("NewInstance expressions without a row type are not supported.", new object[0]));
            }
        }

        public override void Visit(DbFilterExpression filter)
        {
            Visit(filter.Input);

            PredicateVisitor ev = new PredicateVisitor(ai, L, ref G);
            ev.SetExpressionBindings(I);
            SqlConditionNode curr = (SqlConditionNode)filter.Predicate.Accept<SqlExpression>(ev);
            if (ah == null)
                ah = curr;
            else
                ah = new SqlCondition(ah, SqlLogicalOperator.AND, curr);
        }

        /// <summary>
        /// Only a constant limit is supported, and its value goes into the SQL as number text. The
        /// limit is recorded before its argument is visited. For Take 10 over Skip 20, F becomes
        /// "10" and the offset is first defaulted to "0"; the inner skip visit then replaces it
        /// with 20.
        /// </summary>
        public override void Visit(DbLimitExpression l)
        {
            if (!(l.Limit is DbConstantExpression))
            {
                throw new System.NotSupportedException(MessageFormatter.Format("Limit expressions are only supported with constant values.", new object[0]));
            }
            F = new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, ((DbConstantExpression)l.Limit).Value.ToString()));
            if (ag == null)
                ag = new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, "0"));

            l.Argument.Accept(this);
        }

        public override void Visit(DbSortExpression sort)
        {
            Visit(sort.Input);
            var i13 = sort.SortOrder.GetEnumerator();
            while (i13.MoveNext())
            {
                DbSortClause clause = i13.Current;
                SortOrder order = (clause.Ascending ? SortOrder.ASCENDANT : SortOrder.DESCENDANT);
                DbPropertyExpression dbPropExpr = clause.Expression as DbPropertyExpression;
                if (dbPropExpr == null)
                    CommandTreeSqlGenerator.ThrowUnsupportedExpression(clause.Expression);
                f.Add(new SqlOrderSpec(CommandTreeSqlGenerator.CreatePropertyColumn(dbPropExpr, null, I), order, (order == SortOrder.DESCENDANT), false));
            }
        }

        /// <summary>
        /// The result row of a group-by lists the keys first and then the aggregates. The
        /// enumerator i walks those row properties in step with both loops, so each aggregate gets
        /// the matching property name as its alias. Example: keys [Country] and aggregates [Count]
        /// give properties [Country, A1]; the key uses Country, i then moves to A1, and the count
        /// column is aliased A1.
        /// </summary>
        public override void Visit(DbGroupByExpression g)
        {
            Visit(g.Input);            
            var p = MetadataAnnotations.GetEdmType<RowType>(MetadataAnnotations.GetEdmType<CollectionType>(g.ResultType).TypeUsage);
            var i = (IEnumerator<EdmProperty>)p.Properties.GetEnumerator();
            i.MoveNext();
            var i10 = g.Keys.GetEnumerator();
            while (i10.MoveNext())
            {
                DbExpression key = i10.Current;
                EdmProperty prop = i.Current;
                if (!(key is DbPropertyExpression))
                    CommandTreeSqlGenerator.ThrowUnsupportedExpression(key);
                DbPropertyExpression expr = key as DbPropertyExpression;
                // A key that names a projected alias is mapped back to that column's real name;
                // otherwise the property name is used as it is.
                String name = this.extFindColumnNameByAlias(expr.Property.Name);
                D.Add(new SqlGeneralColumn(name));
                i.MoveNext();
            }
            var i12 = g.Aggregates.GetEnumerator();
            while (i12.MoveNext())
            {
                DbAggregate agg = i12.Current;
                DbFunctionAggregate fagg = agg as DbFunctionAggregate;
                if (!(fagg is DbFunctionAggregate))
                    throw new System.NotSupportedException();
                // A store-specific function name from the metadata takes precedence over the
                // conceptual function name.
                String fname = MetadataAnnotations.GetMetadata<String>(fagg.Function, "StoreFunctionNameAttribute");

                if (String.IsNullOrEmpty(fname))
                    fname = fagg.Function.Name;

                EdmProperty prop = i.Current;
                SqlGeneralColumn g2 = null;
                // Only the first argument is used. A property becomes the aggregate's column, and
                // a constant is accepted only for COUNT or BIGCOUNT, which both become COUNT(*).
                // Every other argument shape throws.
                if ((agg.Arguments[0] is DbPropertyExpression))
                {
                    DbPropertyExpression expr = agg.Arguments[0] as DbPropertyExpression;
                    if (!(expr is DbPropertyExpression))
                        CommandTreeSqlGenerator.ThrowUnsupportedExpression(agg.Arguments[0]);
                    string name = this.extFindColumnNameByAlias(expr.Property.Name);
                    g2 = new SqlGeneralColumn(name);
                }
                else if ((agg.Arguments[0] is DbConstantExpression))
                {
                    if (fname.Equals("COUNT", StringComparison.InvariantCultureIgnoreCase) || fname.Equals("BIGCOUNT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        fname = "COUNT";
                        g2 = new SqlWildcardColumn();
                    }
                    else
                        throw new System.NotSupportedException();
                }
                else
                    throw new System.NotSupportedException();

                SqlFormulaColumn fcol = new SqlFormulaColumn(fname, ((EdmMember)prop).Name, new SqlCollection<SqlExpression>() { g2 });
                w.Add(fcol);
                i.MoveNext();
            }
        }

        /// <summary>
        /// Linear scan of the current select columns, comparing aliases case-insensitively after
        /// lowering both sides. The first match wins and returns its underlying column name. When w
        /// is empty or nothing matches, the key comes back unchanged.
        /// </summary>
        private string extFindColumnNameByAlias(string sKeyName)
        {
            for (int i = 0; i < this.w.Count; i++)
            {
                if ((this.w.Get(i)).GetAlias().ToLower()== sKeyName .ToLower ())
                {
                    return (this.w.Get(i)).GetColumnName();
                }
            }
            return sKeyName;
        }

        public override void Visit(DbSkipExpression skip)
        {
            if (skip.Count is DbConstantExpression)
            {
                ag = CommandTreeSqlGenerator.CreateConstantValue(skip.Count as DbConstantExpression);

            }
            else if (skip.Count is DbParameterReferenceExpression)
            {
                ag = new SqlValueExpression("@" + (skip.Count as DbParameterReferenceExpression).ParameterName);
            }
            else
            {
                CommandTreeSqlGenerator.ThrowUnsupportedExpression(skip);
            }
            // Skip carries its own sort order. A key on the bound variable becomes an unqualified
            // column, and any other property is qualified by a table named after its declaring
            // type. These specs are added before any from a sort nested in the input, so they come
            // first in ORDER BY.
            var i13 = skip.SortOrder.GetEnumerator();
            while (i13.MoveNext())
            {
                DbSortClause clause = i13.Current;
                SortOrder order = (clause.Ascending ? SortOrder.ASCENDANT : SortOrder.DESCENDANT);
                DbPropertyExpression dbPropExpr = clause.Expression as DbPropertyExpression;
                if (dbPropExpr == null)
                    CommandTreeSqlGenerator.ThrowUnsupportedExpression(clause.Expression);
                if (dbPropExpr.Instance is DbVariableReferenceExpression)
                {
                    f.Add(new SqlOrderSpec(new SqlGeneralColumn(dbPropExpr.Property.Name), order, (order == SortOrder.DESCENDANT), false));
                }
                else
                {
                    f.Add(new SqlOrderSpec(new SqlGeneralColumn(new SqlTable(dbPropExpr.Property.DeclaringType.Name), dbPropExpr.Property.Name), order, (order == SortOrder.DESCENDANT), false));
                }
            }
            skip.Input.Expression.Accept(this);
        }

        /// <summary>
        /// Fallback for node kinds that have no specific override. This visitor only handles
        /// relational nodes, and scalar expressions are translated by the separate translators
        /// instead.
        /// </summary>
        public override void Visit(DbExpression from)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(from);
        }

        public override void Visit(DbAndExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbOrExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbIsNullExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbApplyExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbArithmeticExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbCaseExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbCastExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbComparisonExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbConstantExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbCrossJoinExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbDerefExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbDistinctExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbElementExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbEntityRefExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbExceptExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbFunctionExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbIntersectExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbIsEmptyExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbIsOfExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbLikeExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbNotExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbNullExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbOfTypeExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbParameterReferenceExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbPropertyExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbQuantifierExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbRefExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbRefKeyExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbRelationshipNavigationExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbTreatExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbVariableReferenceExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        public override void Visit(DbUnionAllExpression b)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(b);
        }

        /// <summary>
        /// Both sides are visited through their bindings, and each one replaces U, so the left
        /// table is saved before the right side is visited. The join type stays OUTER unless the
        /// kind is InnerJoin or LeftOuterJoin. The condition is translated only after both bindings
        /// are in I, so it can refer to either side.
        /// </summary>
        public override void Visit(DbJoinExpression j)
        {
            L = true;
            Visit(j.Left);
            SqlTable currSqlTable = U;
            Visit(j.Right);
            SqlTable jointable = U;
            JoinType jType = JoinType.OUTER;
            if (j.ExpressionKind == DbExpressionKind.FullOuterJoin)
                jType = JoinType.OUTER;
            else if (j.ExpressionKind == DbExpressionKind.InnerJoin)
                jType = JoinType.INNER;
            else if (j.ExpressionKind == DbExpressionKind.LeftOuterJoin)
                jType = JoinType.LEFTOUTER;

            JoinConditionTranslator ev = new JoinConditionTranslator(ai, ref G);
            ev.SetExpressionBindings(I);
            SqlJoin join = new SqlJoin(jType, jointable, (SqlConditionNode)j.JoinCondition.Accept<SqlExpression>(ev));

            // For A join B join C, the second join's left side already carries the A-B join. It is
            // then kept whole as the nested join of a new unnamed table. A plain left table
            // instead has its name, alias, nested join, query and table-valued function copied
            // into the new table that carries the join.
            if (currSqlTable.HasJoin())
            {
                U = new SqlTable("", "", "", "", join, currSqlTable, null, null);
            }
            else
            {
                U = new SqlTable("", "", currSqlTable.GetName(), currSqlTable.GetAlias(), join, currSqlTable.GetNestedJoin(), currSqlTable.GetQuery(), currSqlTable.GetTableValueFunction());
            }
        }

        /// <summary>
        /// Gives a scanned table the binding's variable name as its alias and registers it under
        /// the variable's EDM type full name. Dictionary.Add throws if that type name is already
        /// registered, for example when the same element type is scanned twice. Bindings over other
        /// expressions reuse whatever table their visit left in U and register it only when the key
        /// is absent.
        /// </summary>
        private void Visit(DbExpressionBinding binding)
        {
            if (binding.Expression is DbScanExpression)
            {
                binding.Expression.Accept(this);
                U = new SqlTable(U.GetCatalog(), U.GetSchema(), U.GetName(), binding.VariableName, U.GetJoin(), U.GetNestedJoin(), U.GetQuery(), U.GetTableValueFunction());
                I.Add(binding.VariableType.EdmType.FullName, U);
            }
            else
            {
                binding.Expression.Accept(this);
                if (!I.ContainsKey(binding.VariableType.EdmType.FullName))
                    I.Add(binding.VariableType.EdmType.FullName, U);
            }
        }

        /// <summary>
        /// Same as the DbExpressionBinding overload, except that a join is also re-aliased with the
        /// group variable name. Re-aliasing matters here because the table built by a join visit
        /// has an empty alias.
        /// </summary>
        private void Visit(DbGroupExpressionBinding binding)
        {
            if (binding.Expression is DbJoinExpression || binding.Expression is DbScanExpression)
            {
                binding.Expression.Accept(this);
                U = new SqlTable(U.GetCatalog(), U.GetSchema(), U.GetName(), binding.VariableName, U.GetJoin(), U.GetNestedJoin(), U.GetQuery(), U.GetTableValueFunction());
                I.Add(binding.VariableType.EdmType.FullName, U);
            }
            else
            {
                binding.Expression.Accept(this);
                if (!I.ContainsKey(binding.VariableType.EdmType.FullName))
                    I.Add(binding.VariableType.EdmType.FullName, U);
            }
        }

        /// <summary>
        /// Translates a scalar argument through a fresh PredicateVisitor (join flag false, with the
        /// service name) and wraps the result as a select column. When an alias is given, formula,
        /// general and constant results are rebuilt with it. A wildcard is returned unchanged. A
        /// subquery is only allowed with an alias, and any other result shape is rejected.
        /// </summary>
        private SqlColumn CreateSqlColumn(DbExpression arg, String alias)
        {
            SqlColumn column = null;
            PredicateVisitor tranVisitor = new PredicateVisitor(ai , false, ref G, this.S);
            SqlExpression sqlExpr = arg.Accept<SqlExpression>(tranVisitor);

            if (sqlExpr is SqlFormulaColumn)
            {
                SqlFormulaColumn fc = (SqlFormulaColumn)sqlExpr;
                if (string.IsNullOrEmpty(alias))
                {
                    column = fc;
                }
                else
                {
                    column = new SqlFormulaColumn(fc.GetColumnName(), alias, fc.GetParameters());
                }
            }
            else if (sqlExpr is SqlGeneralColumn && !(sqlExpr is SqlWildcardColumn))
            {
                SqlGeneralColumn c = (SqlGeneralColumn)sqlExpr;
                if (string.IsNullOrEmpty(alias))
                {
                    column = c;
                }
                else
                {
                    column = new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), alias, c.GetValueExpr());
                }
            }
            else
            {
                if (sqlExpr is SqlValueExpression)
                {
                    if (string.IsNullOrEmpty(alias))
                    {
                        column = new SqlConstantColumn((SqlValueExpression)sqlExpr);
                    }
                    else
                    {
                        column = new SqlConstantColumn(alias, (SqlValueExpression)sqlExpr);
                    }
                }
                else if (sqlExpr is SqlWildcardColumn)
                {
                    column = sqlExpr as SqlWildcardColumn;
                }
                else if (sqlExpr is SqlSubQueryExpression)
                {
                    if (!string.IsNullOrEmpty(alias))
                    {
                        column = new SqlSubQueryColumn(alias, sqlExpr as SqlSubQueryExpression);
                    }
                    else
                    {
                        CommandTreeSqlGenerator.ThrowUnsupportedExpression(arg);
                    }
                }
                else
                {
                    CommandTreeSqlGenerator.ThrowUnsupportedExpression(arg);
                }
            }
            return column;
        }
    }
}
