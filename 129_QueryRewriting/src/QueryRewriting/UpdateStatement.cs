/*
 * Runs an UPDATE in two phases: it first selects the key values of the rows the statement affects,
 * then changes those rows either through a temporary table and one UPDATE ... SELECT, or with one
 * parameterized UPDATE per selected row. PrepareStatement and ChooseExecutionMode inspect the
 * parsed statement, check assigned columns and the filter, cache key columns and set
 * hasComputedAssignments; ExecuteStatement then branches on base.D and on that flag. The select
 * phase is planned from the filter returned by GetForeignKey: an IN list or subquery on a single
 * key column, equality tests joined by AND and OR that fill every key column, or a general key
 * query. Assignments whose value is a ColumnReference or a Call count as computed: their values
 * are selected together with the keys and bound per row as parameters.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// The private fields hasComputedAssignments and cachedKeyColumns carry state from the planning
    /// methods to the execution methods of the same instance.
    /// </summary>
    internal class UpdateStatement : BaseStatement
    {
        #region Constructors and Destructors
        /// <summary>
        /// Stores ColumnFlag.UpdateMode in clx; UpdateThroughTempTable later passes clx to q.SF and
        /// compares the result with "BULK" to decide whether a single selected row still uses the
        /// temp-table statement.
        /// </summary>
        public UpdateStatement()
        {
            this.clx = ColumnFlag.UpdateMode;
        }
        #endregion

        #region Methods and Operators
        /// <summary>
        /// Dispatches on base.D: 0 hands over to k() with no key selection, 1 selects the rows and
        /// updates through a temp table, and any other value selects the rows and updates them one
        /// statement at a time. hasComputedAssignments decides whether the select also carries the
        /// values of computed assignments, which changes both the select query and the update
        /// routine used.
        /// </summary>
        protected internal override Result ExecuteStatement()
        {
            if (base.D == 0)
            {
                return k();
            }
            else
            {
                // rows is declared outside the try so the finally block can call Sj on whatever
                // result was selected, on normal return and on exceptions from the update routines
                // alike; it stays null when the select itself threw.
                Result rows = null;
                try
                {
                    // The flag is only ever set in ChooseExecutionMode, so unless that method ran
                    // on this instance first, the key-only path below is taken.
                    if (hasComputedAssignments)
                    {
                        rows = SelectRowsWithExpressions();
                        if (base.D == 1)
                        {
                            return UpdateThroughTempTableWithExpressions(rows);
                        }
                        return UpdateRowByRowWithExpressions(rows, null);
                    }
                    // Without computed assignments only key columns are selected, through the plan
                    // chosen by CreateSelectPlan.
                    rows = SelectRowsToUpdate();
                    if (base.D == 1)
                    {
                        return UpdateThroughTempTable(rows);
                    }
                    return UpdateRowByRow(rows, null);
                }
                finally
                {
                    if (rows != null)
                    {
                        rows.Sj();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base validation first, then throws the exception built by V for "UPDATE" when h
        /// is true, q.Sz(fg.i) is false and k.Sn() returns a statement.
        /// </summary>
        protected internal override void ValidateStatement()
        {
            base.ValidateStatement();
            if (this.h
                && !this.q.Sz(this.fg.i)
                && ((Query)this).k.Sn() != null)
            {
                throw ((Query)this).V("UpdateStatement", "UPDATE");
            }
        }

        /// <summary>
        /// Nothing happens when q.ig() holds. Otherwise the steps run in this order: vj(), then cjt
        /// is set from vQ() when CanPrepare allows it, then the optional column checks, then either
        /// the pseudo-column filter rewrite or the assignment of base.D. A cjt left null here makes
        /// ChooseExecutionMode return 0 at its first check.
        /// </summary>
        protected internal override void PrepareStatement()
        {
            if (!this.q.ig())
            {
                vj();
                if (this.CanPrepare())
                {
                    cjt = vQ();
                }

                if (!this.q.Sd().H() && this.cjw)
                {
                    x();
                }

                // Restrictions come from the UpdateColumnChecks setting with "ReadOnly" as the
                // default list; BM() is called before ValidateColumnRestrictions reads cju. A null
                // or empty list skips the checks entirely.
                string[] restrictions = this.q.TP(ColumnFlag.UpdateColumnChecks, new string[] { "ReadOnly" });
                if (!this.q.Sd().H() && restrictions != null && restrictions.Length > 0)
                {
                    BM();
                    ValidateColumnRestrictions(this.q, ((Query)this).k.Sn(), this.cju, restrictions);
                }

                // This check only runs when ValidateUpdateColumns is on and cjp is present with
                // cjp.V() equal to 0.
                if (!this.q.Sd().H()
                    && this.q.TT(ColumnFlag.ValidateUpdateColumns, false)
                    && this.cjp != null
                    && this.cjp.V() == 0)
                {
                    BaseStatement.c((TableStatement)((Query)this).k.Sn(), this.YX(this.vp()));
                }

                // AllowNonKeyColumnInWhereClause defaults to true. When it is false the filter
                // goes through PseudoColumnWhereFilter and y(k) runs only if Rewrite returned
                // true; that branch does not assign base.D here. When it is true, base.D takes the
                // value of r().
                bool allowNonKeyColumns = this.q.PZ("AllowNonKeyColumnInWhereClause", true);
                if (!allowNonKeyColumns)
                {
                    BM();
                    PseudoColumnWhereFilter filter = new PseudoColumnWhereFilter(this.cju, this.vQ(), true);
                    if (filter.Rewrite(((Query)this).k))
                    {
                        y(((Query)this).k);
                    }
                }
                else
                {
                    base.D = this.r();
                }
            }
        }

        /// <summary>
        /// Returns the base result unchanged.
        /// </summary>
        public override bool CanPrepare()
        {
            bool canPrepare = base.CanPrepare();
            return canPrepare;
        }

        public override void BindCommand(CommandText command)
        {
            base.BindCommand(command);
        }

        /// <summary>
        /// True only when k, k.Sn() and k.Sn().n() are all non-null; GetTargetSource walks the same
        /// chain.
        /// </summary>
        protected internal override bool HasTargetTable()
        {
            bool hasTarget = ((Query)this).k != null
                && ((Query)this).k.Sn() != null
                && ((Query)this).k.Sn().n() != null;
            return hasTarget;
        }

        /// <summary>
        /// Returns the table of the JobHandle at k.Sn().n(), or null when any link of that chain is
        /// null, so a statement without a target yields null rather than an exception.
        /// </summary>
        protected internal override SqlTable GetTargetSource()
        {
            if (((Query)this).k != null
                && ((Query)this).k.Sn() != null
                && ((Query)this).k.Sn().n() != null)
            {
                JobHandle target = ((Query)this).k.Sn().n();
                return target.GetTable();
            }

            return null;
        }

        /// <summary>
        /// Reports bulk when Compare.sm holds for "General" and the ProcessingMode setting, or when
        /// Compare.sN holds for the setting read by q.Sm for k.H() and "BULK_UPDATE".
        /// ChooseExecutionMode returns 2 for "General" before calling this, so there only the
        /// second test can lead to 1.
        /// </summary>
        protected internal override bool IsBulkUpdate()
        {
            bool bulk = Compare.sm("General", this.q.SF(ColumnFlag.ProcessingMode)) || Compare.sN(this.q.Sm(((Query)this).k.H()), "BULK_UPDATE");
            return bulk;
        }

        /// <summary>
        /// Builds the single set-based statement of the temp-table path. The column list is the
        /// rendered assignments followed by one bracketed name per entry of columns, taken from
        /// fE() or, when Compare.yO(fE()) holds, from c(). The same list is used on both sides, so
        /// target and select columns line up by position. Example: if factory.V renders the
        /// assignments as X and columns are id and code, the text is "UPDATE T (X, [id], [code])
        /// (SELECT X, [id], [code] FROM S)", with T rendered from cjt and S from
        /// TableHelper.QQ(cjt).
        /// </summary>
        protected internal override string BuildTempTableSql(ItemList<ColumnReference2> assignments, Column[] columns)
        {
            ExpressionFactory factory = ExpressionFactory.c();
            string columnList = factory.V(assignments);
            SqlBuilder builder = new SqlBuilder(columnList);
            Column[] array = columns;
            for (int i = 0; i < array.Length; i++)
            {
                Column column = array[i];
                builder.XX(", [").XX(!Compare.yO(column.fE()) ? column.fE() : column.c()).XX("]");
            }

            columnList = builder.ToString();
            builder.c(0);
            string target = factory.z(this.cjt);
            builder.XX("UPDATE ").XX(target).XX(" (").XX(columnList).XX(") (SELECT ").XX(columnList).XX(" FROM ").XX(factory.z(TableHelper.QQ(this.cjt))).XX(")");
            return builder.ToString();
        }

        /// <summary>
        /// Chooses how the update runs and records whether assignments are computed. It returns 0
        /// early when cjt is missing, when the IN check rules the filter out, when the ErrorReport
        /// outcome is None, when an assignment operand is a GroupExpression, or when
        /// FilterCoversKeys accepts the filter and no assignment is computed. Otherwise it returns
        /// 2 for the "General" processing mode, 1 when IsBulkUpdate holds and 2 in every remaining
        /// case.
        /// </summary>
        protected internal override int ChooseExecutionMode(VisitContext context, TableStatement statement)
        {
            // With no cjt, or when Compare.yO holds for cjt.V(), nothing else is examined and
            // hasComputedAssignments keeps its current value.
            if (this.cjt == null || Compare.yO(this.cjt.V()))
            {
                return 0;
            }

            // Under CheckInSupport, 0 is returned when q.SL("in") holds or the filter has no IN
            // comparison; a null filter counts as having none, because ContainsInComparison
            // returns false for null.
            if (this.q.TT(ColumnFlag.CheckInSupport, false))
            {
                if (this.q.SL("in") || !this.ContainsInComparison(statement.GetForeignKey()))
                {
                    return 0;
                }
            }

            // Ef().NE builds an ErrorReport for an ExecutionScope over k and cjs; an outcome of
            // None from NX ends the decision with 0.
            ErrorReport report = this.q.Ef().NE(new ExecutionScope(((Query)this).k, this.cjs, null, null));
            if (Outcome.None == report.NX())
            {
                return 0;
            }

            EnumerableExpression expression = ((Query)this).k.Sn();
            if (expression != null)
            {
                ItemList<ColumnReference2> assignments = expression.GetColumns();
                if (assignments != null)
                {
                    int index = 0;
                    while (index < assignments.V())
                    {
                        ColumnReference2 assignment = assignments.d(index);
                        Expression operand = assignment.GetOperand();
                        // A ColumnReference or Call on the right-hand side marks the statement as
                        // computed. The loop goes on, so a later GroupExpression still forces 0
                        // even after an earlier assignment set the flag; nothing in this class
                        // sets it back to false.
                        if (operand is ColumnReference || operand is Call)
                        {
                            this.hasComputedAssignments = true;
                        }

                        if (operand is GroupExpression)
                        {
                            return 0;
                        }

                        index = index + 1;
                    }
                }
            }

            // whereColumns holds every column from YX(context) whose ValidInWhereMarker value
            // passes Compare.st with default false; FilterCoversKeys lets these columns appear in
            // the filter next to the keys.
            ItemList<ColumnReference2> keyColumns = this.GetKeyColumns();
            ItemList<ColumnReference2> whereColumns = new ItemList<ColumnReference2>();
            Column[] columns = this.YX(context);
            for (int i = 0; i < columns.Length; i++)
            {
                Column column = columns[i];
                string name = column.c();
                if (Compare.st(column.BY(ValidInWhereMarker), false))
                {
                    whereColumns.Add(new ColumnReference(name, name));
                }
            }

            Condition filter = statement.GetForeignKey();
            // The 0 result here needs both conditions: no computed assignment and a filter
            // accepted by FilterCoversKeys. BM() is called before ValidateKeyFilter reads cju, and
            // that check can throw ErrorFactory.d(405) instead of letting 0 be returned.
            if (!this.hasComputedAssignments && this.FilterCoversKeys(filter, keyColumns, whereColumns))
            {
                this.BM();
                ValidateKeyFilter((TableStatement)((Query)this).k.Sn(), this.cju);
                return 0;
            }

            // This test comes before IsBulkUpdate, which would also report bulk for "General";
            // that mode therefore always gives 2.
            if (Compare.sm("General", this.q.SF(ColumnFlag.ProcessingMode)))
            {
                return 2;
            }

            if (this.IsBulkUpdate())
            {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Computes ParameterFormatter.d(q, 2) on first use and caches it in o. The value 0 marks
        /// the cache as empty, so if the formatter yields 0 it is computed again on every call.
        /// </summary>
        protected internal override int GetMaxParameters()
        {
            if (this.o == 0)
            {
                this.o = ParameterFormatter.d(this.q, 2);
            }

            return this.o;
        }

        /// <summary>
        /// Resolves key columns once, through the KeyColumnResolver obtained from cjq.EB, and keeps
        /// the list in cachedKeyColumns; every later caller, including ChooseExecutionMode and
        /// CreateSelectPlan, receives that same list instance.
        /// </summary>
        protected internal virtual ItemList<ColumnReference2> GetKeyColumns()
        {
            if (this.cachedKeyColumns == null)
            {
                KeyColumnResolver resolver = (KeyColumnResolver)this.cjq.EB(typeof(KeyColumnResolver));
                this.cachedKeyColumns = resolver.Sa(this.vp(), ((Query)this).e().H());
            }

            return this.cachedKeyColumns;
        }

        /// <summary>
        /// Renders the UPDATE text for the row-by-row path from the statement at e().Sn() with the
        /// given assignments and k(null); UpdateRowByRow appends " WHERE " and the key tests
        /// directly to the returned string.
        /// </summary>
        protected internal virtual string BuildKeyFilter(ItemList<ColumnReference2> assignments)
        {
            EnumerableExpression expression = ((Query)this).e().Sn();
            ExpressionFactory factory = ExpressionFactory.c();
            factory.H(expression);
            factory.c(assignments);
            factory.k(null);
            return factory.n();
        }

        /// <summary>
        /// Builds the general select of the given columns, used when no plan based on explicit key
        /// values fits. The source is the table list from k.Sn().k() when it is non-empty, else
        /// cjt, and the filter from e().H().GetForeignKey() is applied when present. An empty
        /// column list throws, and this check also applies to the select list passed by
        /// SelectRowsWithExpressions.
        /// </summary>
        protected internal virtual string BuildPrimaryKeyQuery(ItemList<ColumnReference2> keyColumns)
        {
            if (keyColumns.V() == 0)
            {
                throw new System.Exception("This update, delete or upsert operation requires a primary key.");
            }

            Condition filter = ((Query)this).e().H().GetForeignKey();
            Builder builder = new Builder(null);
            builder.SetColumns(keyColumns);
            EnumerableExpression expression = ((Query)this).k.Sn();
            if (expression != null && expression.k() != null && expression.k().V() > 0)
            {
                builder.L(expression.k());
            }
            else
            {
                builder.SetTable(this.cjt);
            }

            if (filter != null)
            {
                builder.ApplyForeignKey(filter);
            }

            ExpressionFactory factory = ExpressionFactory.c();
            factory.Q(builder);
            return factory.n();
        }

        /// <summary>
        /// Searches a filter tree for an IN comparison: Pair nodes are searched through both
        /// operands, I() first, and a Binary with ComparisonOperator.In ends the search with true.
        /// Any other node, and null, gives false. Example: a = 1 AND b IN (2, 3) returns true from
        /// the right branch.
        /// </summary>
        private bool ContainsInComparison(Expression expression)
        {
            Pair pair = expression as Pair;
            if (pair != null)
            {
                if (this.ContainsInComparison(pair.I()))
                {
                    return true;
                }

                if (this.ContainsInComparison(pair.n()))
                {
                    return true;
                }
            }
            else
            {
                Binary binary = expression as Binary;
                if (binary != null && binary.V() == ComparisonOperator.In)
                {
                    return true;
                }
            }

            return false;
        }

        #region Utilities

        /// <summary>
        /// Runs the key-only select planned by CreateSelectPlan, with that plan's parameters,
        /// through d; ExecuteStatement calls Sj on the returned Result.
        /// </summary>
        private Result SelectRowsToUpdate()
        {
            UpdateStatement.UpdatePlan plan = this.CreateSelectPlan();
            Result rows = this.d(plan.GetCommand(), plan.GetParameters());
            return rows;
        }

        /// <summary>
        /// Builds the select list for computed updates in a fixed order: first the ColumnReference
        /// and Call operands of the assignments, in assignment order, then one reference per column
        /// from YX(vp()) for which SA() holds, qualified by the table that FindSourceTable locates.
        /// The update routines for computed assignments read the selected values by position and
        /// rely on this order. Example: for SET a = 5, b = c.x with SA() true for id, the list is
        /// c.x, id; the constant 5 is not selected.
        /// </summary>
        private Result SelectRowsWithExpressions()
        {
            ItemList<ColumnReference2> selectList = new ItemList<ColumnReference2>();
            ItemList<ColumnReference2> assignments = ((Query)this).k.H().GetColumns();
            for (int i = 0; i < assignments.V(); i++)
            {
                Expression operand = assignments.d(i).GetOperand();
                ColumnReference columnReference = operand as ColumnReference;
                if (columnReference != null)
                {
                    selectList.Add(columnReference);
                }
                else
                {
                    Call call = operand as Call;
                    if (call != null)
                    {
                        selectList.Add(call);
                    }
                }
            }

            Column[] columns = this.YX(this.vp());
            for (int j = 0; j < columns.Length; j++)
            {
                Column column = columns[j];
                string name = column.c();
                if (column.SA())
                {
                    SqlTable table = this.FindSourceTable(column);
                    // A column whose table is not found among the statement's tables stops the
                    // update with an error naming column.A().
                    if (table != null)
                    {
                        selectList.Add(new ColumnReference(table, name, name));
                    }
                    else
                    {
                        throw MessageFormatter.y("Update", "The table [{0}] does not exist.", new object[] { column.A() });
                    }
                }
            }

            string query = this.BuildPrimaryKeyQuery(selectList);
            // The select is run through d with cjp as its parameters.
            Result rows = this.d(CommandText.r(query), this.cjp);
            return rows;
        }

        /// <summary>
        /// Looks for the table owning column among the tables from k.Sn().k(), returning the first
        /// match in list order; when that list is null or empty only cjt is searched. Returns null
        /// when nothing matches.
        /// </summary>
        private SqlTable FindSourceTable(Column column)
        {
            ItemList<SqlTable> tables = ((Query)this).k.Sn().k();
            if (tables != null && tables.V() > 0)
            {
                int i = 0;
                while (i < tables.V())
                {
                    SqlTable found = this.FindTable(tables.d(i), column);
                    if (found != null)
                    {
                        return found;
                    }

                    i = i + 1;
                }
            }
            else
            {
                SqlTable found = this.FindTable(this.cjt, column);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search: the table itself matches when Compare.sm holds for table.V() and
        /// column.A(); otherwise the table reached through its SqlJoin's V() is searched, then
        /// table.n(). A null table ends that branch with null.
        /// </summary>
        private SqlTable FindTable(SqlTable table, Column column)
        {
            if (table == null)
            {
                return null;
            }

            if (Compare.sm(table.V(), column.A()))
            {
                return table;
            }

            SqlJoin join = table.c();
            if (join != null && join.V() != null)
            {
                SqlTable found = this.FindTable(join.V(), column);
                if (found != null)
                {
                    return found;
                }
            }

            if (table.n() != null)
            {
                SqlTable found = this.FindTable(table.n(), column);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks a select plan from the shape of the filter. An IN on the sole key column becomes a
        /// select over a derived table of values (for a literal list) or over the subquery; a
        /// single Equal or any Pair is tried as explicit key rows through ExtractKeyValueRows.
        /// Every other case, including IN on a non-key column, more than one key column, or
        /// incomplete key rows, falls back to BuildPrimaryKeyQuery.
        /// </summary>
        private UpdateStatement.UpdatePlan CreateSelectPlan()
        {
            ItemList<ColumnReference2> keyColumns = this.GetKeyColumns();
            Condition filter = ((Query)this).k.H().GetForeignKey();
            if (filter != null)
            {
                Binary binary = filter as Binary;
                if (binary != null && binary.s() is ColumnReference && binary.V() == ComparisonOperator.In)
                {
                    ColumnReference column = (ColumnReference)binary.s();
                    // The IN shortcut needs exactly one key column whose name matches the IN
                    // column under Compare.sm.
                    if (keyColumns.V() == 1 && Compare.sm(column.GetName(), keyColumns.d(0).GetName()))
                    {
                        string keyName = keyColumns.d(0).GetName();
                        Expression values = binary.O();
                        ExpressionList list = values as ExpressionList;
                        // Each element of the IN list becomes one row of the derived table.
                        // Example: id IN (1, 2, 3) gives three rows, each holding one value.
                        if (list != null)
                        {
                            ItemList<Expression> rows = new ItemList<Expression>();
                            Expression[] array = list.A();
                            for (int i = 0; i < array.Length; i++)
                            {
                                Expression item = array[i];
                                rows.Add(item);
                            }

                            return this.CreateValuesPlan(keyColumns, rows);
                        }

                        // An IN value that is neither an ExpressionList nor a GroupExpression
                        // falls through to the general query.
                        GroupExpression subquery = values as GroupExpression;
                        if (subquery != null)
                        {
                            return this.CreateSubqueryPlan(subquery, keyName);
                        }
                    }
                }
                else if ((filter is Binary && ((Binary)filter).V() == ComparisonOperator.Equal) || filter is Pair)
                {
                    // ExtractKeyValueRows returns null unless every row it builds fills each key
                    // slot, so filters that only partly pin the keys take the general query.
                    ItemList<Expression> rows = ExtractKeyValueRows(filter, keyColumns);
                    if (rows != null)
                    {
                        return this.CreateValuesPlan(keyColumns, rows);
                    }
                }
            }

            // The general plan runs with cjp, the statement's own parameters.
            string query = this.BuildPrimaryKeyQuery(keyColumns);
            UpdateStatement.UpdatePlan plan = new UpdateStatement.UpdatePlan(CommandText.r(query), this.cjp);
            return plan;
        }

        /// <summary>
        /// Turns explicit key values into a select of the key columns from a derived table named
        /// VALUES_DERIVED_TABLE, built from values and named columns, with cjp as the plan's
        /// parameters. Example: with key id and rows (1) and (2), the derived table holds those two
        /// rows under the column id.
        /// </summary>
        private UpdateStatement.UpdatePlan CreateValuesPlan(ItemList<ColumnReference2> keyColumns, ItemList<Expression> values)
        {
            Builder builder = new Builder(null);
            ItemList<Expression> columnNames = new ItemList<Expression>();
            // Column names are new ColumnReference objects made from the key names in key order,
            // so each values row must list its expressions in that same order, as CollectKeyValues
            // does by writing each value at its key's index.
            ItemEnumerator<ColumnReference2> enumerator = keyColumns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 keyColumn = enumerator.Current;
                    columnNames.Add(new ColumnReference(keyColumn.GetName()));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            SelectQueryData derivedTable = new SelectQueryData("VALUES_DERIVED_TABLE", this.cjt.A(), values, columnNames);
            SqlTable source = SqlTable.k(this.cjt.d(), this.cjt.H(), "VALUES_DERIVED_TABLE").W(this.cjt.A()).A(null).V(null).F(null).b(derivedTable).k();
            builder.SetTable(source);
            builder.SetColumns(keyColumns);
            ExpressionFactory factory = ExpressionFactory.c();
            factory.Q(builder);
            return new UpdateStatement.UpdatePlan(CommandText.r(factory.n()), this.cjp);
        }

        /// <summary>
        /// Builds a select over the IN subquery itself, wrapped through
        /// SqlTable.p(query).d(cjt.V()), returning its first column under the key column's name.
        /// Unlike the other plans it does not pass cjp: only parameters found for the subquery's
        /// option literals for which W() holds go into a new list.
        /// </summary>
        private UpdateStatement.UpdatePlan CreateSubqueryPlan(GroupExpression subquery, string columnName)
        {
            JobHandle query = subquery.y();
            ItemList<ColumnReference2> columns = subquery.y().GetColumns();
            // A subquery without columns cannot supply key values and is rejected before anything
            // is built.
            if (columns == null || columns.V() == 0)
            {
                throw MessageFormatter.y("Core", "There should be at least one column for the IN criteria.", new object[0]);
            }

            Builder builder = new Builder(null);
            ItemList<ColumnReference2> selectList = new ItemList<ColumnReference2>();
            // Only the first subquery column is used, read by its alias and renamed to columnName;
            // any further columns are ignored.
            selectList.Add(new ColumnReference(columns.d(0).GetAlias(), columnName));
            builder.SetColumns(selectList);
            SqlTable source = SqlTable.p(query).d(this.cjt.V()).d();
            builder.SetTable(source);
            ParameterList parameters = new ParameterList();
            ItemList<Literal> literals = query.GetOptions();
            if (literals != null)
            {
                ItemEnumerator<Literal> enumerator = literals.H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Literal literal = enumerator.Current;
                        if (literal.W())
                        {
                            // Each such literal is looked up in cjp through OperationHelper.n; one
                            // without a match is skipped when AllowUserVariables is on and
                            // otherwise stops the plan with a ConnectorException naming
                            // literal.L().
                            QueryParameter parameter = OperationHelper.n(this.cjp, literal.L());
                            if (parameter != null)
                            {
                                parameters.Add(parameter);
                            }
                            else if (!this.cjq.PZ("AllowUserVariables", false))
                            {
                                throw new ConnectorException("EvdeFenStatement", MessageFormatter.r("Unable to bind the parameter: {0}.", new object[]
                                {
                                    literal.L()
                                }));
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            return new UpdateStatement.UpdatePlan(CommandText.r(ExpressionFactory.c().dg(builder)), parameters);
        }

        /// <summary>
        /// Checks the filter of the target statement on the short path of ChooseExecutionMode. It
        /// does nothing when statement or tables is null, when the statement has n() or O() set, or
        /// when it is neither an EnumerableExpression nor a FunctionRef. A statement with no filter
        /// throws ErrorFactory.d(405) whether or not its table is in tables; with a filter, an
        /// unknown table passes, and a known one throws the same error when no position passes Hj
        /// or one that does has a name failing L.
        /// </summary>
        private static void ValidateKeyFilter(TableStatement statement, KeyedMap<string, FieldSource> tables)
        {
            if (statement == null || tables == null)
            {
                return;
            }

            bool hasSource = statement is EnumerableExpression && ((EnumerableExpression)statement).n() != null;
            bool hasFunction = statement is FunctionRef && ((FunctionRef)statement).O() != null;
            if (hasSource || hasFunction)
            {
                return;
            }

            if (!(statement is EnumerableExpression) && !(statement is FunctionRef))
            {
                return;
            }

            FieldSource fields = tables.c(statement.GetTableName().ToLower());
            if (statement.GetForeignKey() != null)
            {
                if (fields == null)
                {
                    return;
                }
                // keyCount counts positions i for which fields.Hj(i) holds, and the loop stops at
                // the first of them whose name from b fails fields.L. Example: with Hj true at
                // positions 0 and 2 and L true for both names, keyCount ends at 2 and no exception
                // is thrown.
                int keyCount = 0;
                bool allPresent = true;
                int i = 0;
                while (i < fields.d())
                {
                    if (fields.Hj(i))
                    {
                        keyCount++;
                        string name = fields.b(i);
                        if (!fields.L(name))
                        {
                            allPresent = false;
                            break;
                        }
                    }

                    i++;
                }

                if (keyCount == 0 || !allPresent)
                {
                    throw ErrorFactory.d(405);
                }
            }
            else
            {
                throw ErrorFactory.d(405);
            }
        }

        /// <summary>
        /// Applies the checks named in restrictions to each assigned column of the statement:
        /// "ReadOnly", "Nullable" and "NotExists" are recognised and other entries are ignored.
        /// Nothing is checked when either argument is null, when statement.n() is set, or when the
        /// lowercased table name has no entry in tables. The first failing assignment throws, so
        /// later columns are not checked.
        /// </summary>
        private static void ValidateColumnRestrictions(SchemaReader reader, EnumerableExpression statement, KeyedMap<string, FieldSource> tables, string[] restrictions)
        {
            if (statement == null || tables == null)
            {
                return;
            }

            if (statement.n() != null)
            {
                return;
            }

            FieldSource fields = tables.c(statement.GetTableName().ToLower());
            if (fields != null)
            {
                bool checkReadOnly = Compare.si(restrictions, "ReadOnly") > -1;
                bool checkNullable = Compare.si(restrictions, "Nullable") > -1;
                bool checkNotExists = Compare.si(restrictions, "NotExists") > -1;
                ItemEnumerator<ColumnReference2> enumerator = statement.GetColumns().H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnReference2 assignment = enumerator.Current;
                        bool exists = fields.L(assignment.GetName());
                        // A read-only column only fails when it exists, fields.HN holds for it and
                        // the reader's allowreadonlycolumnsinupdate setting, default false, is
                        // off.
                        if (checkReadOnly && exists && fields.HN(assignment.GetName()) && !reader.PZ("allowreadonlycolumnsinupdate", false))
                        {
                            throw MessageFormatter.y("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[]
                            {
                                assignment.GetName()
                            });
                        }

                        // The Nullable check fires when the column exists, fields.Hk does not hold
                        // for it and the operand's data type equals ConstantInfo.t(); columns
                        // missing from fields are left to the NotExists check.
                        if (checkNullable && exists && !fields.Hk(assignment.GetName()) && assignment.GetOperand().GetDataType() == ConstantInfo.t())
                        {
                            throw MessageFormatter.y("NullableException", "Column [{0}] could not be updated. This column can`t be null.", new object[]
                            {
                                assignment.GetName()
                            });
                        }

                        if (checkNotExists && !exists)
                        {
                            throw MessageFormatter.y("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", new object[]
                            {
                                assignment.GetName()
                            });
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// True when every Pair node in the tree has k() equal to kind; leaves of any other type
        /// count as matching. Example: a = 1 AND (b = 2 OR c = 3) fails for And at the inner Pair.
        /// </summary>
        private static bool UsesOnlyConditionKind(Expression expression, ConditionKind kind)
        {
            Pair pair = expression as Pair;
            if (pair != null)
            {
                if (pair.k() != kind)
                {
                    return false;
                }

                if (!UpdateStatement.UsesOnlyConditionKind(pair.I(), kind) || !UpdateStatement.UsesOnlyConditionKind(pair.n(), kind))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when every Binary leaf in the tree uses comparison; Pair nodes are only walked,
        /// whatever their kind, and other leaf types are accepted. FilterCoversKeys tests the kind
        /// separately with UsesOnlyConditionKind.
        /// </summary>
        private static bool UsesOnlyOperator(Expression expression, ComparisonOperator comparison)
        {
            Pair pair = expression as Pair;
            if (pair != null)
            {
                if (!UpdateStatement.UsesOnlyOperator(pair.I(), comparison) || !UpdateStatement.UsesOnlyOperator(pair.n(), comparison))
                {
                    return false;
                }
            }
            else
            {
                Binary binary = expression as Binary;
                if (binary != null)
                {
                    if (binary.V() != comparison)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects explicit key values from the filter and keeps them only when every row has
        /// exactly one non-null expression per key column; otherwise it returns null and
        /// CreateSelectPlan falls back to the general query. Example: with keys id and region, id =
        /// 1 AND region = 2 yields the one complete row (1, 2), while id = 1 alone leaves the
        /// region slot null and gives null.
        /// </summary>
        private static ItemList<Expression> ExtractKeyValueRows(Condition filter, ItemList<ColumnReference2> keyColumns)
        {
            ItemList<Expression> rows = new ItemList<Expression>();
            if (UpdateStatement.CollectKeyValues(filter, keyColumns, rows))
            {
                bool complete = true;
                ItemEnumerator<Expression> enumerator = rows.H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Expression row = enumerator.Current;
                        Expression[] values = ((ExpressionList)row).A();
                        // A row whose length differs from keyColumns.V(), or one with a null slot,
                        // ends the scan; a single incomplete row rejects all rows.
                        if (values.Length != keyColumns.V())
                        {
                            complete = false;
                            break;
                        }

                        Expression[] array = values;
                        for (int i = 0; i < array.Length; i++)
                        {
                            Expression value = array[i];
                            if (value == null)
                            {
                                complete = false;
                                break;
                            }
                        }

                        if (!complete)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                if (complete)
                {
                    return rows;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the filter and writes literal values into rows, one slot per key column, returning
        /// false as soon as a part cannot be read as key values. A Binary must be an Equal between
        /// a ColumnReference and a Literal, in either order, naming a key column; its value goes
        /// into that column's slot of the last row. A slot already filled gives false, so id = 1
        /// AND id = 2 is rejected. A column that is not a key leaves the search loop without a
        /// match and reaches the final false.
        /// </summary>
        private static bool CollectKeyValues(Condition filter, ItemList<ColumnReference2> keyColumns, ItemList<Expression> rows)
        {
            if (filter == null || rows == null)
            {
                return false;
            }

            Binary binary = filter as Binary;
            ColumnReference2 column;
            Expression value;
            if (binary != null)
            {
                if (binary.V() != ComparisonOperator.Equal)
                {
                    return false;
                }

                if (binary.s() is ColumnReference && binary.O() is Literal)
                {
                    column = (ColumnReference2)binary.s();
                    value = binary.O();
                }
                else
                {
                    if (!(binary.O() is ColumnReference) || !(binary.s() is Literal))
                    {
                        return false;
                    }

                    column = (ColumnReference2)binary.O();
                    value = binary.s();
                }

                int index = 0;
                while (index < keyColumns.V())
                {
                    if (Compare.sm(keyColumns.d(index).GetName(), column.GetName()))
                    {
                        // The first Binary reached when no row exists yet, as for a top-level id =
                        // 1, creates the row itself; And branches reuse the last row, while Or
                        // branches add rows before recursing.
                        if (rows.V() == 0)
                        {
                            rows.Add(new ExpressionList(new Expression[keyColumns.V()]));
                        }

                        Expression[] row = ((ExpressionList)rows.d(rows.V() - 1)).A();
                        if (row[index] != null)
                        {
                            return false;
                        }

                        row[index] = value;
                        return true;
                    }
                    else
                    {
                        index++;
                    }
                }
            }
            else
            {
                Pair pair = filter as Pair;
                if (pair != null)
                {
                    // Both operands of an And must be a Binary or another And; an Or nested under
                    // an And makes the result false.
                    if (pair.k() == ConditionKind.And)
                    {
                        bool leftSupported = false;
                        Expression left = pair.I();
                        if (left is Pair && ((Pair)left).k() == ConditionKind.And)
                        {
                            leftSupported = true;
                        }
                        else if (left is Binary)
                        {
                            leftSupported = true;
                        }

                        bool rightSupported = false;
                        Expression right = pair.n();
                        if (right is Pair && ((Pair)right).k() == ConditionKind.And)
                        {
                            rightSupported = true;
                        }
                        else if (right is Binary)
                        {
                            rightSupported = true;
                        }

                        if (leftSupported && rightSupported)
                        {
                            return UpdateStatement.CollectKeyValues((Condition)left, keyColumns, rows) && UpdateStatement.CollectKeyValues((Condition)right, keyColumns, rows);
                        }

                        return false;
                    }
                    else if (pair.k() == ConditionKind.Or)
                    {
                        // Each side of an Or gets its own new row before recursion, so (id = 1 AND
                        // r = 2) OR (id = 3 AND r = 4) with keys id and r produces the rows (1, 2)
                        // and (3, 4). A nested Or on either side is not collected and makes the
                        // result false, and both sides are visited even when the left one failed.
                        Expression left = pair.I();
                        bool leftCollected = false;
                        if (left is Pair && ((Pair)left).k() == ConditionKind.And)
                        {
                            rows.Add(new ExpressionList(new Expression[keyColumns.V()]));
                            leftCollected = UpdateStatement.CollectKeyValues((Condition)left, keyColumns, rows);
                        }
                        else if (left is Binary)
                        {
                            rows.Add(new ExpressionList(new Expression[keyColumns.V()]));
                            leftCollected = UpdateStatement.CollectKeyValues((Condition)left, keyColumns, rows);
                        }

                        bool rightCollected = false;
                        Expression right = pair.n();
                        if (right is Pair && ((Pair)right).k() == ConditionKind.And)
                        {
                            rows.Add(new ExpressionList(new Expression[keyColumns.V()]));
                            rightCollected = UpdateStatement.CollectKeyValues((Condition)right, keyColumns, rows);
                        }
                        else if (right is Binary)
                        {
                            rows.Add(new ExpressionList(new Expression[keyColumns.V()]));
                            rightCollected = UpdateStatement.CollectKeyValues((Condition)right, keyColumns, rows);
                        }

                        if (leftCollected && rightCollected)
                        {
                            return true;
                        }

                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether the filter selects rows only by equality on key columns and on columns
        /// marked valid for the filter. It requires And-only joins, Equal-only comparisons and a
        /// reference to every key column, and then compares counts. With no key columns any filter
        /// that passes the first two tests is accepted.
        /// </summary>
        private bool FilterCoversKeys(Condition filter, ItemList<ColumnReference2> keyColumns, ItemList<ColumnReference2> whereColumns)
        {
            if (!UpdateStatement.UsesOnlyConditionKind(filter, ConditionKind.And))
            {
                return false;
            }

            if (!UpdateStatement.UsesOnlyOperator(filter, ComparisonOperator.Equal))
            {
                return false;
            }

            if (keyColumns.V() == 0)
            {
                return true;
            }

            // A filter without any column reference is not accepted once key columns exist.
            CacheList<ColumnReference2> references = ReferenceCollector.CollectReferences(filter);
            if (references == null || references.Yq() == 0)
            {
                return false;
            }

            // Names are lowercased before use as map keys, so ID and id count as one name.
            KeyedMap<string, ColumnReference2> referencedColumns = new KeyedMap<string, ColumnReference2>();
            Cursor<ColumnReference2> cursor = references.H();
            try
            {
                while (cursor.MoveNext())
                {
                    ColumnReference2 reference = cursor.Current;
                    string name = reference.GetName();
                    referencedColumns.c(name.ToLower(), reference);
                }
            }
            finally
            {
                if (cursor != null)
                {
                    ((IDisposable)cursor).Dispose();
                }
            }

            // Any key column absent from the filter rejects it; key names are lowercased for the
            // lookup too.
            ItemEnumerator<ColumnReference2> enumerator = keyColumns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 keyColumn = enumerator.Current;
                    if (!referencedColumns.ContainsKey(keyColumn.GetName().ToLower()))
                    {
                        return false;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            int count = 0;
            enumerator = whereColumns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 whereColumn = enumerator.Current;
                    if (referencedColumns.ContainsKey(whereColumn.GetName().ToLower()))
                    {
                        count++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // Compares keyColumns.V() plus the count of referenced where-columns with
            // referencedColumns.s(); a column that is neither a key nor a where-column adds a map
            // entry but nothing to the sum. Example: with key id and where-column status, id = 1
            // AND status = 2 compares 1 + 1 with two entries, while adding name = 3 makes a third
            // entry.
            return keyColumns.V() + count == referencedColumns.s();
        }

        /// <summary>
        /// Orders the columns for the temp table: columns for which SA() does not hold are kept
        /// only when an assignment name matches them under StringUtil.Yq, in the order of columns,
        /// and the SA() columns are added to ordered through ordered.d after the loop. Example:
        /// with columns id (SA), name and age and an assignment to age, the result is age, id.
        /// </summary>
        private Column[] OrderTempTableColumns(ItemList<ColumnReference2> assignments, Column[] columns)
        {
            CacheList<Column> ordered = new CacheList<Column>();
            CacheList<Column> keyColumns = new CacheList<Column>();
            Column[] array = columns;
            for (int i = 0; i < array.Length; i++)
            {
                Column column = array[i];
                if (column.SA())
                {
                    keyColumns.Add(column);
                }
                else if (assignments != null)
                {
                    ItemEnumerator<ColumnReference2> enumerator = assignments.H();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ColumnReference2 assignment = enumerator.Current;
                            string name = assignment.GetName();
                            // The inner loop breaks at the first matching assignment, so a column
                            // assigned twice is still added once.
                            if (StringUtil.Yq(name, column.c()))
                            {
                                ordered.Add(column);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            ordered.d(keyColumns);
            return ordered.Q(typeof(Column));
        }

        /// <summary>
        /// Prepares the per-row template of the key-only temp-table path. Each assignment, in
        /// order, adds one value to values and maps its lowercased name to the next position;
        /// result columns then take the following positions under fE() or, when Compare.yO(fE())
        /// holds, c(). UpdateThroughTempTable appends each row's selected values after these,
        /// matching the positions. Example: SET a = 1, b = ? with result column id maps a to 0, b
        /// to 1 and id to 2.
        /// </summary>
        private void FillTempTableLayout(ItemList<ColumnReference2> assignments, Column[] resultColumns, ParameterMap columnMap, ValueList values)
        {
            int position = 0;
            if (assignments != null)
            {
                ValueFormatter formatter = this.q.EB();
                ItemEnumerator<ColumnReference2> enumerator = assignments.H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnReference2 assignment = enumerator.Current;
                        Expression operand = assignment.GetOperand();
                        // A subquery as the assigned value throws here, before any row is written.
                        if (operand is GroupExpression)
                        {
                            throw MessageFormatter.y("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }

                        // A parameter literal becomes a placeholder from ParameterFormatter.n with
                        // GetMaxParameters, other constants are formatted through q.EB(), and an
                        // assignment without a result type contributes the text NULL.
                        ConstantInfo value = assignment.GetResultType();
                        if (value != null)
                        {
                            if (LiteralKind.Parameter == value.x())
                            {
                                values.Add(ParameterFormatter.n(null, this.GetMaxParameters()));
                            }
                            else
                            {
                                values.Add(formatter.RT(value.c()));
                            }
                        }
                        else
                        {
                            values.Add("NULL");
                        }

                        // Positions start at 0 and grow by one per assignment, so the first result
                        // column's position equals the number of assignments.
                        columnMap.F(assignment.GetName().ToLower(), position++);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            if (resultColumns != null)
            {
                Column[] array = resultColumns;
                for (int i = 0; i < array.Length; i++)
                {
                    Column column = array[i];
                    columnMap.F(!Compare.yO(column.fE()) ? column.fE() : column.c(), position++);
                }
            }
        }

        /// <summary>
        /// Template for computed updates: every assignment gets a position, but only constant,
        /// parameter and null assignments get a value, written at their own index i through
        /// values.L; ColumnReference and Call assignments leave their slot for the selected value.
        /// Key columns are mapped by c() after the assignments. Example: SET a = 5, b = c.x with
        /// key id fills slot 0, leaves slot 1, and maps a, b and id to 0, 1 and 2.
        /// </summary>
        private void FillTempTableLayoutWithExpressions(ItemList<ColumnReference2> assignments, Column[] keyColumns, ParameterMap columnMap, ValueList values)
        {
            int position = 0;
            if (assignments != null)
            {
                ValueFormatter formatter = this.q.EB();
                int i = 0;
                while (i < assignments.V())
                {
                    ColumnReference2 assignment = assignments.d(i);
                    columnMap.F(assignment.GetName().ToLower(), position++);
                    // Computed operands are skipped here so the selected value can take their
                    // slot; a GroupExpression among the others still throws.
                    if (!(assignment.GetOperand() is ColumnReference) && !(assignment.GetOperand() is Call))
                    {
                        if (assignment.GetOperand() is GroupExpression)
                        {
                            throw MessageFormatter.y("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }
                        ConstantInfo value = assignment.GetResultType();
                        if (value != null)
                        {
                            if (LiteralKind.Parameter == value.x())
                            {
                                values.L(i, ParameterFormatter.n(null, this.GetMaxParameters()));
                            }
                            else
                            {
                                values.L(i, formatter.RT(value.c()));
                            }
                        }
                        else
                        {
                            values.L(i, "NULL");
                        }
                    }

                    i++;
                }
            }

            if (keyColumns != null)
            {
                Column[] array = keyColumns;
                for (int i = 0; i < array.Length; i++)
                {
                    Column column = array[i];
                    columnMap.F(column.c(), position++);
                }
            }
        }

        /// <summary>
        /// Drops every assignment whose name matches, under StringUtil.Yq, the fE() of a column for
        /// which SA() holds, keeping the rest in order. Returns null instead of an empty list; each
        /// caller treats null under ColumnKind.Update as an update of key columns only and throws.
        /// </summary>
        private ItemList<ColumnReference2> ExcludeKeyAssignments(ItemList<ColumnReference2> assignments, Column[] columns)
        {
            if (assignments == null)
            {
                return null;
            }

            ItemList<ColumnReference2> result = new ItemList<ColumnReference2>();
            ItemEnumerator<ColumnReference2> enumerator = assignments.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 assignment = enumerator.Current;
                    string name = assignment.GetName();
                    bool isKey = false;
                    Column[] array = columns;
                    for (int i = 0; i < array.Length; i++)
                    {
                        Column column = array[i];
                        if (column.SA() && StringUtil.Yq(name, column.fE()))
                        {
                            isKey = true;
                            break;
                        }
                    }

                    if (isKey)
                    {
                        continue;
                    }

                    result.Add(assignment);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return (result.V() != 0) ? result : null;
        }

        /// <summary>
        /// Temp-table update for key-only selects. It creates a temp table for cjt with the columns
        /// from OrderTempTableColumns, writes one record per selected row holding the assignment
        /// values followed by that row's key values, then runs the statement from BuildTempTableSql
        /// through H. With no rows the result is built with 0; with one row and Compare.sm failing
        /// for the clx mode and "BULK", writer.J is called and UpdateRowByRow handles that row.
        /// </summary>
        private Result UpdateThroughTempTable(Result rows)
        {
            TempTableWriter writer = this.q.Eh();
            try
            {
                Column[] resultColumns = rows.Sw();
                ItemList<ColumnReference2> assignments;
                // When ExcludeKeyColumns is on, key assignments are removed, and an update of kind
                // ColumnKind.Update that assigned only key columns throws before the temp table is
                // created.
                if (!this.q.TT(ColumnFlag.ExcludeKeyColumns, false))
                {
                    assignments = ((Query)this).e().H().GetColumns();
                }
                else
                {
                    assignments = this.ExcludeKeyAssignments(((Query)this).e().H().GetColumns(), resultColumns);
                    if (((Query)this).e().A() == ColumnKind.Update && assignments == null)
                    {
                        throw MessageFormatter.y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }

                Column[] tableColumns = this.OrderTempTableColumns(assignments, this.q.Pl(this.cjt.d(), this.cjt.H(), this.cjt.V()));
                writer.x(this.cjt, tableColumns);
                ValueFormatter formatter = this.q.EB();
                ParameterMap columnMap = new ParameterMap();
                ValueList values = new ValueList();
                this.FillTempTableLayout(assignments, resultColumns, columnMap, values);
                CacheList<object> lastRow = new CacheList<object>();
                int rowCount = 0;
                // Each row's values are also kept in lastRow, so after the loop it holds the last
                // row read; the one-row path passes it to UpdateRowByRow as firstRow, since this
                // loop has already read that row from rows.
                while (rows.SK())
                {
                    lastRow.Clear();
                    OAuthSettings record = RecordFactory.d();
                    record.XE(true);
                    // Each row appends its values to the ValueList returned by values.Clone(), not
                    // to the template itself.
                    ValueList rowValues = (ValueList)values.Clone();
                    for (int i = 0; i < rows.SC(); i++)
                    {
                        object value = rows.ED(i);
                        lastRow.Add(value);
                        string text = formatter.RT(value);
                        rowValues.Add(text);
                    }

                    record.Xq(columnMap);
                    record.XR(rowValues);
                    writer.c(this.cjt, record);
                    rowCount++;
                }

                if (rowCount == 0)
                {
                    return new ResultBuilder(this.q, null).y(0).y();
                }

                if (rowCount == 1 && !Compare.sm(this.q.SF(this.clx), "BULK"))
                {
                    writer.J(this.cjt);
                    return this.UpdateRowByRow(rows, lastRow);
                }

                // Two or more rows, or a single row in BULK mode, are applied by one UPDATE ...
                // SELECT from the temp table, run through H with no parameters.
                string sql = this.BuildTempTableSql(assignments, resultColumns);
                return this.H(CommandText.r(sql), null);
            }
            finally
            {
                // writer.J(cjt) and writer.p() run on every exit, including the zero-row and
                // one-row returns and exceptions; on the one-row path J is called twice.
                writer.J(this.cjt);
                writer.p();
            }
        }

        /// <summary>
        /// Temp-table update for computed assignments. The temp table has the assigned columns and
        /// the table's SA() columns; each record starts from the template of
        /// FillTempTableLayoutWithExpressions and the selected values fill the slots it left open,
        /// computed values first and key values after, in select-list order. A single selected row
        /// always goes to UpdateRowByRowWithExpressions, without the BULK test used in
        /// UpdateThroughTempTable.
        /// </summary>
        private Result UpdateThroughTempTableWithExpressions(Result rows)
        {
            TempTableWriter writer = this.q.Eh();
            try
            {
                Column[] tableColumns = this.q.Pl(this.cjt.d(), this.cjt.H(), this.cjt.V());
                Column[] keyColumns = this.KeepKeyColumns(tableColumns);
                ItemList<ColumnReference2> assignments;
                if (!this.q.TT(ColumnFlag.ExcludeKeyColumns, false))
                {
                    assignments = ((Query)this).e().H().GetColumns();
                }
                else
                {
                    assignments = this.ExcludeKeyAssignments(((Query)this).e().H().GetColumns(), keyColumns);
                    if (((Query)this).e().A() == ColumnKind.Update && assignments == null)
                    {
                        throw MessageFormatter.y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }

                Column[] tempColumns = this.OrderTempTableColumns(assignments, tableColumns);
                writer.x(this.cjt, tempColumns);
                ValueFormatter formatter = this.q.EB();
                ParameterMap columnMap = new ParameterMap();
                ValueList values = new ValueList();
                // values.k receives the total slot count, assignments plus key columns, before
                // FillTempTableLayoutWithExpressions writes values by index.
                values.k((assignments == null ? 0 : assignments.V()) + keyColumns.Length);
                this.FillTempTableLayoutWithExpressions(assignments, keyColumns, columnMap, values);
                CacheList<object> lastRow = new CacheList<object>();
                int rowCount = 0;
                while (rows.SK())
                {
                    lastRow.Clear();
                    OAuthSettings record = RecordFactory.d();
                    record.XE(true);
                    ValueList rowValues = (ValueList)values.Clone();
                    int position = 0;
                    for (int i = 0; i < rows.SC(); i++)
                    {
                        object value = rows.ED(i);
                        lastRow.Add(value);
                        string text = formatter.RT(value);
                        // Each selected value goes into the next slot for which rowValues.A
                        // returns null, skipping the constant slots. Example: for SET a = 5, b =
                        // c.x with key id, slot 0 already holds the constant, so the selected c.x
                        // lands in slot 1 and id in slot 2.
                        object slot = rowValues.A(position);
                        while (slot != null)
                        {
                            position++;
                            slot = rowValues.A(position);
                        }

                        // Values on this path are wrapped by ParameterFormatter.n around the
                        // formatted text, while the key-only path stores the formatted text
                        // directly.
                        rowValues.L(position, ParameterFormatter.n(text, this.GetMaxParameters()));
                        position++;
                    }

                    record.Xq(columnMap);
                    record.XR(rowValues);
                    writer.c(this.cjt, record);
                    rowCount++;
                }

                if (rowCount == 0)
                {
                    return new ResultBuilder(this.q, null).y(0).y();
                }

                // Zero rows give a result built with 0, as in the key-only path.
                if (rowCount == 1)
                {
                    writer.J(this.cjt);
                    return this.UpdateRowByRowWithExpressions(rows, lastRow);
                }

                string sql = this.BuildTempTableSql(assignments, keyColumns);
                return this.H(CommandText.r(sql), null);
            }
            finally
            {
                writer.J(this.cjt);
                writer.p();
            }
        }

        /// <summary>
        /// Gathers the columns for which SA() holds into a FieldSource through J and returns
        /// keyFields.c().
        /// </summary>
        private Column[] KeepKeyColumns(Column[] columns)
        {
            FieldSource keyFields = new FieldSource();
            int i = 0;
            while (i < columns.Length)
            {
                Column column = columns[i];
                if (column.SA())
                {
                    keyFields.J(column);
                }

                i++;
            }

            return keyFields.c();
        }

        /// <summary>
        /// Updates rows one statement at a time. The SET part comes from BuildKeyFilter; for each
        /// buffered row a WHERE clause compares every selected column with that row's value, and
        /// the counts from Sh are summed into the returned result. firstRow, when given, is the row
        /// the temp-table path already read, and it is processed first.
        /// </summary>
        private Result UpdateRowByRow(Result rows, CacheList<object> firstRow)
        {
            Column[] columns = rows.Sw();
            ItemList<ColumnReference2> assignments;
            if (!this.q.TT(ColumnFlag.ExcludeKeyColumns, false))
            {
                assignments = ((Query)this).k.H().GetColumns();
            }
            else
            {
                assignments = this.ExcludeKeyAssignments(((Query)this).e().H().GetColumns(), columns);
                if (((Query)this).e().A() == ColumnKind.Update && assignments == null)
                {
                    throw MessageFormatter.y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }

            string updateSql = this.BuildKeyFilter(assignments);
            int affected = 0;
            ParameterList parameters = this.cjp;
            CacheList<object[]> keyRows = new CacheList<object[]>();
            if (firstRow != null && firstRow.Yq() > 0)
            {
                keyRows.Add(firstRow.A());
            }

            // All remaining rows are buffered into keyRows before the first UPDATE is sent, so no
            // UPDATE runs while rows is still being read.
            while (rows.SK())
            {
                object[] keyValues = new object[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    keyValues[i] = rows.ED(i);
                }

                keyRows.Add(keyValues);
            }

            // Every statement gets its own ParameterList: the statement's parameters first, then
            // new ones named by number from parameters.V() + 1 upward, continuing the existing
            // numbering.
            for (int rowIndex = 0; rowIndex < keyRows.Yq(); rowIndex++)
            {
                SqlBuilder builder = new SqlBuilder(updateSql).XX(" WHERE ");
                ParameterList rowParameters = new ParameterList();
                int parameterIndex = parameters.V() + 1;
                ItemEnumerator<QueryParameter> enumerator = parameters.H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        QueryParameter parameter = enumerator.Current;
                        rowParameters.Add(parameter);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                // Column tests are qualified by cjt.A() when Compare.yO does not hold for it, else
                // by cjt.V(), else left unqualified; names pass through IdentifierHelper.Q with
                // square brackets.
                string prefix = "";
                if (!Compare.yO(this.cjt.A()))
                {
                    prefix = string.Concat(new string[]
                    {
                        "[",
                        IdentifierHelper.Q(this.cjt.A(), "[", "]"),
                        "]."
                    });
                }
                else if (!Compare.yO(this.cjt.V()))
                {
                    prefix = string.Concat(new string[]
                    {
                        "[",
                        IdentifierHelper.Q(this.cjt.V(), "[", "]"),
                        "]."
                    });
                }

                object[] keyValues = (object[])keyRows.ai(rowIndex);
                int i = 0;
                while (i < rows.SC())
                {
                    object value = keyValues[i];
                    if (i > 0)
                    {
                        builder.XX(" AND ");
                    }

                    builder.XX(prefix);
                    builder.XX("[").XX(IdentifierHelper.Q(!Compare.yO(columns[i].fE()) ? columns[i].fE() : columns[i].c(), "[", "]")).XX("]");
                    // A null key value is written as IS NULL and uses no parameter number.
                    // Example: with parameters.V() of 2 and the row (7, null) for columns id and
                    // code, the clause reads WHERE [T].[id]=@3 AND [T].[code] IS NULL and only
                    // parameter 3 is added.
                    if (value == null)
                    {
                        builder.XX(" IS NULL");
                    }
                    else
                    {
                        int number = parameterIndex++;
                        string key = number.ToString();
                        QueryParameter item = new QueryParameter(key, columns[i].n(), value);
                        rowParameters.Add(item);
                        builder.XX("=").XX("@" + key);
                    }

                    i++;
                }

                string sql = builder.ToString();
                Result result = null;
                try
                {
                    // Sj is called on each per-row result in finally after its Sh count is added;
                    // an exception stops the loop at that row.
                    result = this.d(CommandText.r(sql), rowParameters);
                    affected += result.Sh();
                }
                finally
                {
                    if (result != null)
                    {
                        result.Sj();
                    }
                }
            }

            // ResultBuilder.y receives the summed count, which stays 0 when keyRows is empty.
            return new ResultBuilder(this.q, null).y(affected).y();
        }

        /// <summary>
        /// Row-by-row update for computed assignments. Each ColumnReference or Call assignment is
        /// rewritten to a numbered placeholder and its column metadata, looked up in the table
        /// columns, is recorded in parameterFields, followed by the key columns. For each row the
        /// first assignmentCount selected values bind to the placeholders and the rest feed the
        /// WHERE clause, so the select list from SelectRowsWithExpressions and parameterFields are
        /// both indexed by the same positions.
        /// </summary>
        private Result UpdateRowByRowWithExpressions(Result rows, CacheList<object> firstRow)
        {
            Column[] tableColumns = this.q.Pl(this.cjt.d(), this.cjt.H(), this.cjt.V());
            Column[] keyColumns = this.KeepKeyColumns(tableColumns);
            ItemList<ColumnReference2> assignments;
            if (!this.q.TT(ColumnFlag.ExcludeKeyColumns, false))
            {
                assignments = ((Query)this).k.H().GetColumns();
            }
            else
            {
                assignments = this.ExcludeKeyAssignments(((Query)this).e().H().GetColumns(), keyColumns);
                if (((Query)this).e().A() == ColumnKind.Update && assignments == null)
                {
                    throw MessageFormatter.y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }

            FieldSource allFields = new FieldSource(tableColumns);
            FieldSource parameterFields = new FieldSource();
            ParameterList parameters = this.cjp;
            int nextParameter = parameters.V() + 1;
            ItemList<ColumnReference2> rewritten = new ItemList<ColumnReference2>();
            for (int i = 0; assignments != null && i < assignments.V(); i++)
            {
                ColumnReference2 assignment = assignments.d(i);
                if (assignment.GetOperand() is ColumnReference || assignment.GetOperand() is Call)
                {
                    // Placeholders are numbered from parameters.V() + 1 in assignment order.
                    // Example: with parameters.V() of 3 and SET b = c.x, d = f(y), the SET text
                    // uses @4 and @5 and nextParameter ends at 6.
                    Literal placeholder = new Literal("@" + nextParameter, null);
                    nextParameter++;
                    ColumnReference2 replacement = new ColumnReference(assignment.GetTable(), assignment.GetName(), assignment.GetAlias(), placeholder, assignment.IsNullable());
                    rewritten.Add(replacement);
                    // An assigned column missing from the table columns returned by q.Pl throws
                    // before any SQL is built.
                    int index = allFields.V(assignment.GetName(), assignment.GetName());
                    if (index == -1)
                    {
                        throw MessageFormatter.y("Update", "The column [{0}] does not exist.", new object[] { assignment.GetName() });
                    }

                    parameterFields.J(allFields.e(index));
                }
                else
                {
                    rewritten.Add(assignment);
                }
            }

            ExpressionFactory factory = ExpressionFactory.c();
            // The SET text is rendered from a new EnumerableExpression over cjt holding the
            // rewritten assignments, so computed values appear as their @n placeholders.
            EnumerableExpression statement = new EnumerableExpression(null);
            statement.SetTable(this.cjt);
            statement.SetColumns(rewritten);
            string updateSql = factory.dg(statement);
            // Key columns are added to parameterFields after the assignment fields, so their
            // indexes start at assignmentCount.
            for (int j = 0; j < keyColumns.Length; j++)
            {
                Column keyColumn = keyColumns[j];
                parameterFields.J(keyColumn);
            }

            int affected = 0;
            CacheList<object[]> valueRows = new CacheList<object[]>();
            if (firstRow != null && firstRow.Yq() > 0)
            {
                valueRows.Add(firstRow.A());
            }

            // As in UpdateRowByRow, every row is read into valueRows before any UPDATE runs; each
            // holds rows.Sw().Length values.
            while (rows.SK())
            {
                object[] rowValues = new object[rows.Sw().Length];
                for (int i = 0; i < rows.Sw().Length; i++)
                {
                    rowValues[i] = rows.ED(i);
                }

                valueRows.Add(rowValues);
            }

            for (int rowIndex = 0; rowIndex < valueRows.Yq(); rowIndex++)
            {
                SqlBuilder builder = new SqlBuilder(updateSql).XX(" WHERE ");
                ParameterList rowParameters = new ParameterList();
                int parameterIndex = parameters.V() + 1;
                // assignmentCount is the number of placeholders created above: nextParameter
                // started at parameters.V() + 1 and grew once per computed assignment, so the
                // example gives 6 - 3 - 1 = 2. parameterIndex restarts at parameters.V() + 1 for
                // each row, which makes the first bound values @4 and @5, matching the
                // placeholders.
                int assignmentCount = nextParameter - parameters.V() - 1;
                ItemEnumerator<QueryParameter> enumerator = parameters.H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        QueryParameter parameter = enumerator.Current;
                        rowParameters.Add(parameter);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                object[] rowValues = (object[])valueRows.ai(rowIndex);
                int i = 0;
                // The first assignmentCount values are always bound, even when null, since they
                // supply the SET placeholders rather than WHERE tests.
                while (i < assignmentCount)
                {
                    object value = rowValues[i];
                    int number = parameterIndex++;
                    string key = number.ToString();
                    QueryParameter item = new QueryParameter(key, parameterFields.e(i).n(), value);
                    rowParameters.Add(item);
                    i++;
                }

                // The remaining values are key values; their metadata comes from parameterFields
                // at the same index.
                while (i < rows.SC())
                {
                    object value = rowValues[i];
                    // No AND precedes the first key test, at index assignmentCount. Continuing the
                    // example, the row (v1, v2, 9) binds @4 and @5 and then produces WHERE
                    // [id]=@6, qualified when parameterFields.e(i).A() is set.
                    if (i > assignmentCount)
                    {
                        builder.XX(" AND ");
                    }

                    if (!Compare.yO(parameterFields.e(i).A()))
                    {
                        builder.XX("[").XX(IdentifierHelper.Q(parameterFields.e(i).A(), "[", "]")).XX("].");
                    }

                    builder.XX("[").XX(IdentifierHelper.Q(parameterFields.e(i).c(), "[", "]")).XX("]");
                    if (value == null)
                    {
                        builder.XX(" IS NULL");
                    }
                    else
                    {
                        int number = parameterIndex++;
                        string key = number.ToString();
                        QueryParameter item = new QueryParameter(key, parameterFields.e(i).n(), value);
                        rowParameters.Add(item);
                        builder.XX("=").XX("@" + key);
                    }

                    i++;
                }

                string sql = builder.ToString();
                Result result = null;
                try
                {
                    result = this.d(CommandText.r(sql), rowParameters);
                    affected += result.Sh();
                }
                finally
                {
                    if (result != null)
                    {
                        result.Sj();
                    }
                }
            }

            return new ResultBuilder(this.q, null).y(affected).y();
        }

        #endregion

        #endregion

        /// <summary>
        /// Set only in ChooseExecutionMode, when an assignment operand is a ColumnReference or
        /// Call; ExecuteStatement reads it to pick the select and the update routine.
        /// </summary>
        private bool hasComputedAssignments;
        /// <summary>
        /// Filled on first use by GetKeyColumns and reused for the life of the instance.
        /// </summary>
        private ItemList<ColumnReference2> cachedKeyColumns;

        /// <summary>
        /// Key under which ChooseExecutionMode reads each column's BY value to find columns allowed
        /// in the filter beside the keys. It is a public static field that can be reassigned, and a
        /// change applies to every instance.
        /// </summary>
        public static string ValidInWhereMarker = "IsValidInWhere";

        /// <summary>
        /// Holds a prepared select: its command text and the parameters to run it with.
        /// CreateSelectPlan and its helpers build it, and SelectRowsToUpdate executes it.
        /// </summary>
        internal sealed class UpdatePlan
        {
            private CommandText command;
            private ParameterList parameters;

            public UpdatePlan(CommandText command, ParameterList parameters)
            {
                this.command = command;
                this.parameters = parameters;
            }

            public CommandText GetCommand()
            {
                return this.command;
            }

            public ParameterList GetParameters()
            {
                return this.parameters;
            }
        }
    }
}
