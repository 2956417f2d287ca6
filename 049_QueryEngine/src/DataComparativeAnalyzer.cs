/*
 * Rewrites SQL statement trees so that only the parts that change are rebuilt, and reports whether
 * anything changed. SqlTreeRewriter walks a statement node through its table sources, select list,
 * conditions, joins, insert values and nested queries. Each Rewrite overload returns its input
 * reference when nothing under it changed, or a new node when something did, and callers detect a
 * change by comparing the result with the input. Statement-level helpers store changed parts back
 * through setters and return a flag. DdlTypeRewriter overrides several of these hooks to drop or
 * keep schema and table names on fields and to map column data types through a connection's type
 * information. MariaDbDataAccess is a connection class that wraps a MySqlDataProvider and hands
 * DDL rewriting to it.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Base walker for statement trees. It mixes two styles: expression-level Rewrite methods
    /// return a new object or the same reference, and statement-level methods write results back
    /// into the node they were given.
    /// </summary>
    internal abstract class SqlTreeRewriter
    {
        #region Variables and Properties

        /// <summary>
        /// Node that ProcessNode is handling right now. It is replaced on entry and restored on
        /// exit, so an override that reads it during a nested subquery sees the innermost
        /// statement.
        /// </summary>
        protected IQueryNode currentNode;
        /// <summary>
        /// Tells overrides which part of a statement is being rewritten. Each section helper sets
        /// it before it recurses, and it starts as None before any node is processed.
        /// </summary>
        protected ResolveMode currentPhase = ResolveMode.None;
        /// <summary>
        /// Holds the outer node and phase while a nested ProcessNode call runs, so the outer values
        /// come back once the inner call finishes.
        /// </summary>
        protected ItemStack<SavedState> savedStates = new ItemStack<SavedState>();

        #endregion


        #region Interface Functions

        public virtual bool ProcessQuery(SqlText sqlText)
        {
            // The walk starts at the node returned by sqlText.B(). The result is true if any node
            // in the tree was replaced or updated.
            bool isModified = this.ProcessNode(sqlText.B());
            return isModified;
        }

        #endregion


        #region Clone Functions

        /// <summary>
        /// The base version returns the definition unchanged. Subclasses may edit it in place, and
        /// since the same reference comes back, list rewriting does not count that edit as a
        /// change.
        /// </summary>
        protected virtual ColumnDefinition2 Rewrite(ColumnDefinition2 b)
        {
            ColumnDefinition2 c = b;
            return c;
        }

        /// <summary>
        /// The branches are tested in order and the first match wins: routine references first,
        /// then any column that returns an expression, then SchemaNode. Columns that match none of
        /// them are returned as they are.
        /// </summary>
        protected virtual ColumnBase Rewrite(ColumnBase b)
        {
            ColumnBase c = b;

            if (b is RoutineReference)
            {
                RoutineReference routine = (RoutineReference)b;
                ColumnList<ExpressionBase> argsList = routine.GetArguments();
                // Every argument is copied into the new list, but that list is only used when at
                // least one argument came back as a different reference. Otherwise the original
                // routine object is kept.
                ColumnList<ExpressionBase> argsListCopied = new ColumnList<ExpressionBase>();

                bool isArgsListCopied = false;

                ItemSequence<ExpressionBase> argsEnum = argsList.n();
                try
                {
                    while (argsEnum.MoveNext())
                    {
                        ExpressionBase curElem = argsEnum.Current;
                        ExpressionBase curElemCopied = Rewrite(curElem);

                        if (curElemCopied != curElem)
                        {
                            isArgsListCopied = true;
                        }

                        argsListCopied.Add(curElemCopied);
                    }
                }
                finally
                {
                    // The enumerator is disposed even if a nested Rewrite throws part way through
                    // the arguments.
                    if (argsEnum != null)
                    {
                        ((IDisposable)argsEnum).Dispose();
                    }
                }

                if (isArgsListCopied)
                {
                    // The rebuilt reference keeps all of the routine's other properties and swaps
                    // in only the rewritten argument list.
                    c = new RoutineReference(routine.h(), routine.n(), argsListCopied, routine.HasExplicitName(), routine.GetOptions());
                }
            }
            else if (b.GetExpression() != null)
            {
                ExpressionBase inExpress = b.GetExpression();
                ExpressionBase newExpress = Rewrite(inExpress);

                if (inExpress != newExpress)
                {
                    // Only the expression is replaced. The rebuilt column takes b.h() from the
                    // original and is always a plain ResultColumn, whatever the runtime type of b
                    // was.
                    c = new ResultColumn(b.h(), newExpress);
                }
            }
            else if (b is SchemaNode)
            {
                SchemaNode selClause = (SchemaNode)b;
                ExpressionBase selClauseLhs = selClause.wA();
                ExpressionBase selClauseLhsCopied = Rewrite(selClauseLhs);

                if (selClauseLhs != selClauseLhsCopied)
                {
                    // selClause.wT() chooses between the two constructors. When it is true,
                    // selClause.n() is carried into the copy as well.
                    if (selClause.wT())
                    {
                        // The rewritten left side must still be a global BinaryExpression, or this
                        // cast throws InvalidCastException.
                        c = new SchemaNode(selClause.n(), (global::BinaryExpression)selClauseLhsCopied);
                    }
                    else
                    {
                        c = new SchemaNode((global::BinaryExpression)selClauseLhsCopied);
                    }
                }
            }

            return c;
        }

        /// <summary>
        /// Rewrites the group fields and the optional order fields. One flag covers both lists, so
        /// a change in either one rebuilds the spec with both copied lists.
        /// </summary>
        protected virtual GroupSpec Rewrite(GroupSpec b)
        {
            ColumnList<ExpressionBase> row = b.GetGroupFields();
            ColumnList<ExpressionBase> rowCopyed = new ColumnList<ExpressionBase>();

            bool isRowCopyed = false;

            ItemSequence<ExpressionBase> rowEnum = row.n();
            try
            {
                while (rowEnum.MoveNext())
                {
                    ExpressionBase curValue = rowEnum.Current;
                    ExpressionBase curValueCopyed = Rewrite(curValue);

                    if (curValueCopyed != curValue)
                    {
                        isRowCopyed = true;
                    }

                    rowCopyed.Add(curValueCopyed);
                }
            }
            finally
            {
                if (rowEnum != null)
                {
                    ((IDisposable)rowEnum).Dispose();
                }
            }

            // row2 stays null when there are no order fields, so the rebuilt spec keeps a null
            // order list in that case.
            ColumnList<ExpressionBase> row2 = null;

            if (b.GetOrderFields() != null)
            {
                ColumnList<ExpressionBase> secondRow = b.GetOrderFields();
                row2 = new ColumnList<ExpressionBase>();

                rowEnum = secondRow.n();
                try
                {
                    while (rowEnum.MoveNext())
                    {
                        ExpressionBase curValue = rowEnum.Current;
                        ExpressionBase curValueCopyed = Rewrite(curValue);

                        if (curValueCopyed != curValue)
                        {
                            isRowCopyed = true;
                        }

                        row2.Add(curValueCopyed);
                    }
                }
                finally
                {
                    if (rowEnum != null)
                    {
                        ((IDisposable)rowEnum).Dispose();
                    }
                }
            }

            GroupSpec c;
            if (isRowCopyed)
            {
                c = new GroupSpec(b.GetPrimaryText(), b.GetSecondaryText(), rowCopyed, row2);
            }
            else
            {
                c = b;
            }

            return c;
        }

        /// <summary>
        /// A null field passes through unchanged. For a non-null field, the nested query, the
        /// parent field, the table binding and the group spec are visited in that order.
        /// </summary>
        protected virtual QueryField Rewrite(QueryField b)
        {
            QueryField c;
            if (null == b)
            {
                c = b;
            }
            else
            {
                if (b.HasNestedQuery())
                {
                    // The nested query is processed in place and its changed flag is ignored here,
                    // so a change inside it never makes this field a new reference.
                    ProcessNode((IQueryNode)b.GetNestedQuery());
                }

                // Each later step reads its other constructor arguments from the current b. A copy
                // made for a changed parent is therefore carried into the copy made for a changed
                // binding or group spec. For example, if both the parent and the group spec
                // change, b is rebuilt twice, and the second copy still holds the new parent.
                if (b.HasParent())
                {
                    QueryField parentField = b.GetParentField();
                    QueryField parentFieldCopied = Rewrite(parentField);

                    if (parentField != parentFieldCopied)
                    {
                        b = new QueryField(b.GetSchemaName(), b.GetTableName(), b.GetColumnName(), b.GetAlias(), b.GetTableRef(), parentFieldCopied, b.GetNestedQuery(), b.GetGroupSpec(), b.GetAggregateSpec(), b.GetSortSpec());
                    }
                }

                if (b.HasTableRef())
                {
                    Binding idxVar = b.GetTableRef();
                    Binding idxCopied = Rewrite(idxVar);

                    if (idxVar != idxCopied)
                    {
                        b = new QueryField(b.GetSchemaName(), b.GetTableName(), b.GetColumnName(), b.GetAlias(), idxCopied, b.GetParentField(), b.GetNestedQuery(), b.GetGroupSpec(), b.GetAggregateSpec(), b.GetSortSpec());
                    }
                }

                if (b.GetGroupSpec() != null)
                {
                    GroupSpec def = b.GetGroupSpec();
                    GroupSpec defCopied = Rewrite(def);

                    if (defCopied != def)
                    {
                        b = new QueryField(b.GetSchemaName(), b.GetTableName(), b.GetColumnName(), b.GetAlias(), b.GetTableRef(), b.GetParentField(), b.GetNestedQuery(), defCopied, b.GetAggregateSpec(), b.GetSortSpec());
                    }
                }

                c = b;
            }

            return c;
        }

        /// <summary>
        /// Rewrites the binding's expression b.O() and its field b.q(). A new Binding is built when
        /// either one comes back as a different reference, keeping b.J(), b.n() and b.v() from the
        /// original.
        /// </summary>
        protected virtual Binding Rewrite(Binding b)
        {
            Expression vectorOfIdxExp = b.O();
            Expression vectorOfIdxExpCopied = Rewrite(vectorOfIdxExp);

            QueryField defValue = b.q();
            QueryField defValueCopied = Rewrite(defValue);

            Binding c;
            if (vectorOfIdxExp != vectorOfIdxExpCopied || defValue != defValueCopied)
            {
                c = new Binding(b.J(), defValueCopied, vectorOfIdxExpCopied, b.n(), b.v());
            }
            else
            {
                c = b;
            }

            return c;
        }

        /// <summary>
        /// Dispatches on the runtime type of the expression. Types that match no branch, and
        /// subquery clauses, come back as the same reference.
        /// </summary>
        protected virtual ExpressionBase Rewrite(ExpressionBase b)
        {
            ExpressionBase c = b;

            if (b is ColumnBase)
            {
                c = Rewrite((ColumnBase)b);
            }
            else if (b is Expression)
            {
                c = Rewrite((Expression)b);
            }
            else if (b is global::BinaryExpression)
            {
                global::BinaryExpression selClause = (global::BinaryExpression)b;

                ExpressionBase selClauseCopied1 = Rewrite(selClause.p());
                ExpressionBase selClauseCopied2 = Rewrite(selClause.g());

                if (selClause.p() != selClauseCopied1 || selClause.g() != selClauseCopied2)
                {
                    c = new global::BinaryExpression(selClause.Y(), selClauseCopied1, selClauseCopied2);
                }
            }
            else if (b is ExpressionList)
            {
                // For function
                ExpressionList ifSelClause = (ExpressionList)b;
                // The array is the same length as the item array, and every slot is filled because
                // the foreach visits each item exactly once.
                ExpressionBase[] selParamsCopyed = new ExpressionBase[ifSelClause.GetItems().Length];
                int selParamCount = 0;

                bool isParamsCopyed = false;

                foreach (ExpressionBase curParam in ifSelClause.GetItems())
                {
                    ExpressionBase curParamCopyed = Rewrite(curParam);

                    if (curParamCopyed != curParam)
                    {
                        isParamsCopyed = true;
                    }

                    selParamsCopyed[selParamCount++] = curParamCopyed;
                }

                if (isParamsCopyed)
                {
                    ExpressionList selClause = new ExpressionList(selParamsCopyed);
                    c = selClause;
                }
            }
            else if (b is WrappedExpression)
            {
                WrappedExpression selClause = (WrappedExpression)b;
                ExpressionBase selClauseOperator = selClause.R();
                ExpressionBase selClauseOperatorCopied = Rewrite(selClauseOperator);

                if (selClauseOperator != selClauseOperatorCopied)
                {
                    c = new WrappedExpression(selClause.q(), selClauseOperatorCopied, selClause.d(), selClause.v());
                }
            }
            else if (b is SubqueryClause)
            {
                // The inner query is processed in place, and the clause itself is returned
                // unchanged whether or not the inner query changed.
                ProcessNode((IQueryNode)((SubqueryClause)b).GetInnerExpression());
            }

            return c;
        }

        /// <summary>
        /// A null item passes through. Otherwise only the sort expression b.v() is rewritten, and
        /// b.M(), b.g() and b.R() are copied into any rebuilt item.
        /// </summary>
        protected virtual OrderItem Rewrite(OrderItem b)
        {
            OrderItem c;

            if (null == b)
            {
                c = b;
            }
            else
            {
                ExpressionBase sortExpr = b.v();
                ExpressionBase sortExprCopied = Rewrite(sortExpr);

                if (sortExpr != sortExprCopied)
                {
                    c = new OrderItem(sortExprCopied, b.M(), b.g(), b.R());
                }
                else
                {
                    c = b;
                }
            }

            return c;
        }

        /// <summary>
        /// A null result from a child means that operand was deleted. Binary expressions shrink
        /// around a deletion, while the other condition forms either pass the null on or throw.
        /// </summary>
        protected virtual Expression Rewrite(Expression b)
        {
            if (b is BinaryExpression)
            {
                BinaryExpression selClause = (BinaryExpression)b;

                ExpressionBase leftOper = Rewrite(selClause.v());
                ExpressionBase rightOper = Rewrite(selClause.t());

                // If the left side was deleted, the right side takes the place of the whole
                // expression. For example, "a AND b" with a rewritten to null becomes b. If the
                // right side is not an Expression, the whole expression is dropped (null).
                if (null == leftOper)
                {
                    if (rightOper is Expression)
                    {
                        return (Expression)rightOper;
                    }

                    return null;
                }

                if (null == rightOper)
                {
                    if (leftOper is Expression)
                    {
                        return (Expression)leftOper;
                    }

                    return null;
                }

                // A new node is built only when an operand reference changed, and it keeps the
                // original operator selClause.a().
                if (leftOper != selClause.v() || rightOper != selClause.t())
                {
                    return new BinaryExpression(leftOper, selClause.a(), rightOper);
                }
            }
            else if (b is ConditionWrapper)
            {
                ConditionWrapper sqlComp = (ConditionWrapper)b;
                ExpressionBase leftOper = Rewrite(sqlComp.GetInner());

                // Deleting the wrapped condition deletes the wrapper too, so the null goes on to
                // the caller.
                if (leftOper == null)
                {
                    return null;
                }

                if (leftOper != sqlComp.GetInner())
                {
                    return new ConditionWrapper(leftOper);
                }
            }
            else if (b is ChildRef)
            {
                ChildRef childRef = (ChildRef)b;
                ExpressionBase leftOper = Rewrite(childRef.L());

                if (leftOper == null)
                {
                    // The left operand of a ChildRef cannot be deleted, so a null rewrite stops
                    // the whole walk with an exception.
                    throw new Exception(ErrorFactory2.h("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                }

                bool bQueryChanged = ProcessNode((IQueryNode)childRef.Y());

                // A change inside the subquery also forces a new ChildRef, even though the new
                // node holds the same query object that was processed in place.
                if (bQueryChanged || leftOper != childRef.L())
                {
                    return new ChildRef(leftOper, childRef.Y(), childRef.R(), childRef.g());
                }
            }
            else if (b is ParentRef)
            {
                ParentRef sqlCompCond = (ParentRef)b;
                // The subquery is rewritten in place. A change yields a new ParentRef around that
                // same query object.
                bool bLeftCondChanged = ProcessNode((IQueryNode)sqlCompCond.p());

                if (bLeftCondChanged)
                {
                    return new ParentRef(sqlCompCond.p());
                }
            }
            else if (b is LeafExpression)
            {
                LeafExpression sqlCompCond = (LeafExpression)b;

                // Identity conditions are returned as they are, and their operands are never
                // visited.
                if (sqlCompCond.g() == AtomKind.Identity)
                {
                    return b;
                }

                ExpressionBase leftOper = Rewrite(sqlCompCond.L());

                // When sqlCompCond.M() is null, only the left operand is rewritten, and
                // sqlCompCond.h() is passed through without being rewritten.
                if (null == sqlCompCond.M())
                {
                    if (null == leftOper)
                    {
                        throw new Exception(ErrorFactory2.h("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                    }

                    if (leftOper != sqlCompCond.L())
                    {
                        return new LeafExpression(leftOper, sqlCompCond.g(), sqlCompCond.u(), (ExpressionBase)null, sqlCompCond.h());
                    }
                }
                else
                {
                    ExpressionBase rightOper1 = Rewrite(sqlCompCond.M());
                    ExpressionBase rightOper2 = Rewrite(sqlCompCond.h());

                    // Neither the left operand nor the first right operand may be deleted. The
                    // rewrite of sqlCompCond.h() may be null and is passed on as it is.
                    if (null == leftOper || null == rightOper1)
                    {
                        throw new Exception(ErrorFactory2.h("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
                    }

                    if (leftOper != sqlCompCond.L() || rightOper1 != sqlCompCond.M() || rightOper2 != sqlCompCond.h())
                    {
                        return new LeafExpression(leftOper, sqlCompCond.g(), sqlCompCond.u(), rightOper1, rightOper2);
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// The container of syntax elements.
        /// </summary>
        protected virtual ColumnList<T> Rewrite<T>(ColumnList<T> orgList) where T : class
        {
            ColumnList<T> newList = new ColumnList<T>();
            bool isCollCopyed = false;

            ItemSequence<T> listEnum = orgList.n();
            try
            {
                while (listEnum.MoveNext())
                {
                    T syntaxElement = listEnum.Current;
                    T newElement = this.RewriteAny<T>(syntaxElement);

                    // T is constrained to class, so this is a reference comparison. A rebuilt but
                    // equal element still counts as a change.
                    if (syntaxElement != newElement)
                    {
                        isCollCopyed = true;
                    }

                    if (null != newElement)
                    {
                        newList.Add(newElement);
                    }
                }
            }
            finally
            {
                if (listEnum != null)
                {
                    ((IDisposable)listEnum).Dispose();
                }
            }

            ColumnList<T> realList = isCollCopyed ? newList : orgList;

            return realList;
        }

        /// <summary>
        /// Sends an element of any type to the matching Rewrite overload, checking the types in
        /// this order. Elements of other types pass through unchanged.
        /// </summary>
        protected U RewriteAny<U>(U orgElem) where U : class
        {
            U copyedElem;

            if (orgElem is ColumnBase)
            {
                copyedElem = (U)(object)Rewrite(orgElem as ColumnBase);
            }
            else if (orgElem is QueryField)
            {
                copyedElem = (U)(object)Rewrite(orgElem as QueryField);
            }
            else if (orgElem is ExpressionBase)
            {
                copyedElem = (U)(object)Rewrite(orgElem as ExpressionBase);
            }
            else if (orgElem is OrderItem)
            {
                copyedElem = (U)(object)Rewrite(orgElem as OrderItem);
            }
            else if (orgElem is ColumnDefinition2)
            {
                copyedElem = (U)(object)Rewrite(orgElem as ColumnDefinition2);
            }
            else
            {
                copyedElem = orgElem;
            }

            return copyedElem;
        }

        #endregion


        #region Normalization Functions

        /// <summary>
        /// Return true, if the original node is changed
        /// </summary>
        private bool ProcessSource(ColumnSource b)
        {
            bool isModified = false;

            if (b is QueryBlock)
            {
                QueryBlock block = (QueryBlock)b;

                if (RewriteTableSources(b))
                {
                    isModified = true;
                }

                if (RewriteSelectList(b))
                {
                    isModified = true;
                }

                if (RewriteCondition(b))
                {
                    isModified = true;
                }

                // The phase is set before each part so that overrides can tell join expressions
                // from the where condition and the select items.
                currentPhase = ResolveMode.Joins;

                ColumnList<ExpressionBase> joinList = this.Rewrite<ExpressionBase>(block.GetJoinList());

                // SetJoins is called only when the list reference changed, and it passes the
                // block's current IsAggregate value through.
                if (joinList != block.GetJoinList())
                {
                    block.SetJoins(joinList, block.IsAggregate());
                    isModified = true;
                }

                currentPhase = ResolveMode.Where;

                Expression where = Rewrite(block.GetWhereCondition());

                if (where != block.GetWhereCondition())
                {
                    block.SetWhereCondition(where);
                    isModified = true;
                }
            }
            else if (b is WrappedQuery)
            {
                WrappedQuery wrapped = (WrappedQuery)b;
                ColumnSource innerQuery = wrapped.GetInnerQuery();
                ColumnSource rightQuery = wrapped.GetRightQuery();

                // Both sides are processed before the flags are combined, so a change on the inner
                // side never skips the right side.
                bool isInnerModified = ProcessNode(innerQuery);
                bool isRightModified = ProcessNode(rightQuery);

                isModified = isInnerModified ? true : isRightModified;
            }

            currentPhase = ResolveMode.SelectItems;

            ColumnList<OrderItem> selectItems = this.Rewrite<OrderItem>(b.GetSelectItems());

            if (selectItems != b.GetSelectItems())
            {
                b.SetSelectItems(selectItems);
                isModified = true;
            }

            // Both expressions are optional. A changed result is written back through b.Y or b.t
            // respectively.
            if (b.v() != null)
            {
                ExpressionBase firstExpr = Rewrite(b.v());

                if (firstExpr != b.v())
                {
                    b.Y(firstExpr);
                    isModified = true;
                }
            }

            if (b.a() != null)
            {
                ExpressionBase secondExpr = Rewrite(b.a());

                if (secondExpr != b.a())
                {
                    b.t(secondExpr);
                    isModified = true;
                }
            }

            return isModified;
        }

        /// <summary>
        /// Handles statements that are neither column sources nor definitions: table sources,
        /// insert values for inserts only, select list, condition, then the statement's subquery.
        /// Every step runs whatever the earlier steps returned.
        /// </summary>
        protected virtual bool ProcessCommon(IQueryNode b)
        {
            bool isModified = false;

            if (RewriteTableSources(b))
            {
                isModified = true;
            }

            if (b is InsertStatement)
            {
                ColumnList<ColumnBase> tableSources = b.GetTableSources();
                if (RewriteInsertValues((InsertStatement)b))
                {
                    isModified = true;
                }
            }

            if (RewriteSelectList(b))
            {
                isModified = true;
            }

            if (RewriteCondition(b))
            {
                isModified = true;
            }

            if (ProcessSubquery(b))
            {
                isModified = true;
            }

            return isModified;
        }

        /// <summary>
        /// Only create-table and alter-table statements are rewritten here. Other node types sent
        /// here by ProcessNode return false without being visited.
        /// </summary>
        private bool ProcessDefinition(IQueryNode b)
        {
            bool isModified = false;

            if (b is CreateTableStatement2)
            {
                if (RewriteSelectList(b))
                {
                    isModified = true;
                }

                CreateTableStatement2 createTable = (CreateTableStatement2)b;

                ColumnList<ColumnDefinition2> vectColDefs = createTable.GetColumnDefinitions();
                // The generic list rewrite reaches Rewrite(ColumnDefinition2) through RewriteAny,
                // so subclass type mapping applies to every column definition.
                ColumnList<ColumnDefinition2> vectColDefsCopied = this.Rewrite<ColumnDefinition2>(vectColDefs);

                if (vectColDefsCopied != vectColDefs)
                {
                    createTable.SetColumns(vectColDefsCopied);
                    isModified = true;
                }
            }
            else if (b is AlterTableStatement2)
            {
                if (RewriteSelectList(b))
                {
                    isModified = true;
                }

                AlterTableStatement2 alterTable = (AlterTableStatement2)b;
                QueryNode alterSpec = alterTable.q();

                // A ColumnCondition carries a single field, which is rewritten and stored back
                // through columnCondition.f. Any other alter spec has its items rewritten as
                // column definitions.
                if (alterSpec is ColumnCondition)
                {
                    ColumnCondition columnCondition = (ColumnCondition)alterSpec;
                    QueryField field = columnCondition.W();
                    QueryField fieldCopied = Rewrite(field);

                    if (fieldCopied != field)
                    {
                        columnCondition.f(fieldCopied);
                        isModified = true;
                    }
                }
                else
                {
                    ColumnList<ColumnDefinition2> vectColDefs = alterSpec.GetItems();
                    ColumnList<ColumnDefinition2> vectColDefsCopied = this.Rewrite<ColumnDefinition2>(vectColDefs);

                    if (vectColDefsCopied != vectColDefs)
                    {
                        alterSpec.SetItems(vectColDefsCopied);
                        isModified = true;
                    }
                }
            }

            return isModified;
        }

        /// <summary>
        /// Rewrites the node's table-source list under the TableSources phase and stores it back
        /// only when the list reference changed.
        /// </summary>
        private bool RewriteTableSources(IQueryNode b)
        {
            bool isModified = false;

            currentPhase = ResolveMode.TableSources;

            ColumnList<ColumnBase> listJoinedTable = b.GetTableSources();
            ColumnList<ColumnBase> listJoinedTableNew = this.Rewrite<ColumnBase>(listJoinedTable);

            if (listJoinedTableNew != listJoinedTable)
            {
                b.SetTableSources(listJoinedTableNew);
                isModified = true;
            }

            return isModified;
        }

        /// <summary>
        /// Value rows are changed in place. When a value that is a ColumnRef is replaced, the
        /// matching entry in the column list is also updated.
        /// </summary>
        private bool RewriteInsertValues(InsertStatement b)
        {
            bool isModified = false;

            currentPhase = ResolveMode.InsertValues;

            ColumnList<ColumnRef> listColumns = b.f();
            ColumnList<ExpressionBase[]> listRows = b.n();

            if (listRows != null)
            {
                for (int nSentinel1 = 0; nSentinel1 < listRows.C(); nSentinel1++)
                {
                    ExpressionBase[] arrValues = listRows.t(nSentinel1);

                    for (int nSentinel2 = 0; nSentinel2 < arrValues.Length; nSentinel2++)
                    {
                        ExpressionBase curValue = arrValues[nSentinel2];
                        ExpressionBase valueCopied = Rewrite(curValue);

                        if (curValue != valueCopied)
                        {
                            isModified = true;

                            // IndexOf finds only the first matching entry. If the replacement is
                            // not a ColumnRef, that entry is removed. For example, a row [c1, 5]
                            // where c1 sits at index 0 of listColumns and is rewritten to a
                            // literal loses index 0 from listColumns, and the row slot takes the
                            // literal.
                            if (listColumns != null && curValue is ColumnRef)
                            {
                                int iPos = listColumns.IndexOf((ColumnRef)curValue);

                                if (iPos > -1)
                                {
                                    if (valueCopied is ColumnRef)
                                    {
                                        listColumns.J(iPos, (ColumnRef)valueCopied);
                                    }
                                    else
                                    {
                                        listColumns.RemoveAt(iPos);
                                    }
                                }
                            }

                            arrValues[nSentinel2] = valueCopied;
                        }
                    }
                }

                // listRows, whose arrays were already edited in place, is handed to b.R only when
                // at least one value changed.
                if (isModified)
                {
                    b.R(listRows);
                }
            }

            return isModified;
        }

        /// <summary>
        /// A null result, meaning the whole condition was deleted, is stored through SetCondition
        /// like any other changed value.
        /// </summary>
        private bool RewriteCondition(IQueryNode b)
        {
            bool isModified = false;

            currentPhase = ResolveMode.Condition;

            Expression where = Rewrite(b.GetCondition());
            if (where != b.GetCondition())
            {
                b.SetCondition(where);
                isModified = true;
            }

            return isModified;
        }

        /// <summary>
        /// Query blocks rewrite their whole field list. Other nodes rewrite only their primary
        /// field, and only when it is present.
        /// </summary>
        protected bool RewriteSelectList(IQueryNode b)
        {
            bool isModified = false;

            currentPhase = ResolveMode.SelectList;

            if (b is QueryBlock)
            {
                QueryBlock selector = (QueryBlock)b;

                ColumnList<QueryField> fieldList = this.Rewrite<QueryField>(selector.GetFieldList());

                if (fieldList != selector.GetFieldList())
                {
                    selector.SetFieldList(fieldList);
                    isModified = true;
                }
            }
            else if (b.GetPrimaryField() != null)
            {
                QueryField primaryField = Rewrite(b.GetPrimaryField());

                if (primaryField != b.GetPrimaryField())
                {
                    b.SetPrimaryField(primaryField);
                    isModified = true;
                }
            }

            return isModified;
        }

        /// <summary>
        /// Only the first matching case is processed. A node whose nested query is null falls
        /// through to the next check.
        /// </summary>
        private bool ProcessSubquery(IQueryNode b)
        {
            currentPhase = ResolveMode.Subquery;

            if (b is IVariable
                && ((IVariable)b).a() != null)
            {
                return ProcessNode((IQueryNode)((IVariable)b).a());
            }
            else if (b is CollateExpression
                && ((CollateExpression)b).J() != null)
            {
                return ProcessNode((IQueryNode)((CollateExpression)b).J());
            }
            else if (b is DeleteStatement2
                && ((DeleteStatement2)b).GetQuery() != null)
            {
                return ProcessNode((IQueryNode)((DeleteStatement2)b).GetQuery());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Central entry for every node. The outer state is saved, the node is sent to the source,
        /// definition or common path, and the outer node and phase are then restored.
        /// </summary>
        protected virtual bool ProcessNode(IQueryNode b)
        {
            bool isModified = false;
            savedStates.M(new SavedState(this.currentNode, currentPhase));
            this.currentNode = b;

            if (b is ColumnSource)
            {
                isModified = this.ProcessSource((ColumnSource)b);
            }
            else
            {
                // Column sources are checked first, so a node that is a ColumnSource never reaches
                // the definition check.
                if (b is CreateTableStatement2 || b is AlterTableStatement2
                    || b is CreateViewStatement || b is ParameterNode)
                {
                    isModified = ProcessDefinition(b);
                }
                else
                {
                    isModified = this.ProcessCommon(b);
                }
            }

            // The SavedState returned by savedStates.v() supplies the phase and node restored for
            // the caller.
            SavedState lastState = savedStates.v();

            currentPhase = lastState.y;
            this.currentNode = lastState.x;

            return isModified;
        }

        #endregion
    }


    /// <summary>
    /// Rewriter for DDL statements. It applies the configured schema and table qualification to
    /// fields, and it maps column data types through DataAccess.
    /// </summary>
    internal class DdlTypeRewriter : SqlTreeRewriter
    {
        /// <summary>
        /// Source of type information for MapDataType. The constructor sets it, and it must not be
        /// null when column definitions are rewritten.
        /// </summary>
        protected internal RealDbConnectionBase DataAccess = null;
        private bool includeSchema = false;
        private bool includeTable = false;

        public DdlTypeRewriter(RealDbConnectionBase dataAccess, bool includeSchema, bool includeTable)
        {
            DataAccess = dataAccess;
            this.includeSchema = includeSchema;
            this.includeTable = includeTable;
        }

        #region Class Clone Function

        /// <summary>
        /// ColumnProjection is checked before ResultColumn because the assignment below shows that
        /// it is a ResultColumn too. These branches always build new objects, so such columns
        /// always count as changed and the list that holds them is rebuilt.
        /// </summary>
        protected override ColumnBase Rewrite(ColumnBase b)
        {
            ColumnBase c;

            if (b is ColumnProjection)
            {
                ResultColumn elem = (ColumnProjection)b;

                c = new ColumnProjection(GenQualifiedNamePath(elem.GetTable()));
            }
            else if (b is ResultColumn)
            {
                ResultColumn elem = (ResultColumn)b;

                // The explicit-alias form also carries elem.n() into the copy.
                if (elem.HasExplicitAlias())
                {
                    c = new ResultColumn(GenQualifiedNamePath(elem.GetTable()), elem.h(), elem.n(), elem.GetExpression());
                }
                else
                {
                    c = new ResultColumn(GenQualifiedNamePath(elem.GetTable()), elem.h(), elem.GetExpression());
                }
            }
            else
            {
                c = base.Rewrite(b);
            }

            return c;
        }

        protected override QueryField Rewrite(QueryField b)
        {
            // The field is qualified first, and the base walk then recurses into its parent,
            // binding and group spec. A qualified copy already differs from the input, so the
            // caller sees a change.
            QueryField c = base.Rewrite(GenQualifiedNamePath(b));

            return c;
        }

        protected override ColumnDefinition2 Rewrite(ColumnDefinition2 b)
        {
            // Mapping runs only when StringUtil.yv returns false for b.fey.
            bool isNormlized = StringUtil.yv(b.fey);

            if (!isNormlized)
            {
                string[] colInfo = this.MapDataType(b.fey, b.o, b.i, b.G);

                // The mapped values are written onto b itself. Because base returns b, Rewrite<T>
                // sees no new reference and SetColumns is not called, yet the edit still shows in
                // the tree.
                b.fey = colInfo[0];
                b.o = colInfo[1];
                b.i = colInfo[2];
            }

            ColumnDefinition2 c = base.Rewrite(b);
            return c;
        }

        /// <summary>
        /// Picks one entry from the type infos found for drColType, then builds the type-name parts
        /// from it and the given length and sign. Throws when no type info exists.
        /// </summary>
        protected virtual string[] MapDataType(string drColType, string length, string sign, bool isMax)
        {
            CellBatch td = DataAccess.GetTypeInfosByName(drColType);

            if (null == td || 0 == td.u())
            {
                throw ErrorMessages.CreateException("SQLServerDataAccess", "The data type {0} is not supported in DDL statement.", new object[] { drColType });
            }

            // A result of -1 is turned into Int32.MaxValue, so it can fit only an entry whose
            // Scale is Int32.MaxValue.
            int i32Len = StringUtil.Qj(length, -2);

            if (-1 == i32Len)
            {
                i32Len = Int32.MaxValue;
            }

            ConnectionOptions selectedElem = null;

            // Starts with the first entry and switches to a later one only when the length fits it
            // and either the current choice is too small or the later one is smaller. For example,
            // with Scales 10, 50, 20 and a length of 15, the choice goes 10, then 50, then 20,
            // which is the smallest Scale that fits. If none fits, the first entry stays.
            for (int nSentinel = 0; nSentinel < td.u(); nSentinel++)
            {
                if (null == selectedElem)
                {
                    selectedElem = (ConnectionOptions)td.k(nSentinel);
                    continue;
                }

                ConnectionOptions curElem = (ConnectionOptions)td.k(nSentinel);
                if (i32Len <= curElem.Scale && (i32Len > selectedElem.Scale || curElem.Scale < selectedElem.Scale))
                {
                    selectedElem = curElem;
                }
            }

            // isMax is not used in the selection. Only the chosen entry, length and sign go into
            // the returned array, whose first three slots the caller copies.
            string[] colInfo = RealDbConnectionBase.BuildTypeNameArgs(selectedElem, length, sign);
            return colInfo;
        }

        #endregion


        #region Functions For Append Table Name and Schema Name

        /// <summary>
        /// Clears the schema name and the table name when the matching flag is off. The same field
        /// is returned when StringUtil.Qn returns true for both name pairs, and a copy with the
        /// adjusted names otherwise. A null field is returned as is.
        /// </summary>
        private QueryField GenQualifiedNamePath(QueryField mbProperty)
        {
            if (null == mbProperty)
            {
                return mbProperty;
            }

            string schemaName = mbProperty.GetSchemaName();
            string tableName = mbProperty.GetTableName();

            if (!includeSchema)
            {
                schemaName = null;
            }

            if (!includeTable)
            {
                tableName = null;
            }

            if (!StringUtil.Qn(schemaName, mbProperty.GetSchemaName()) || !StringUtil.Qn(tableName, mbProperty.GetTableName()))
            {
                QueryField qnPath = new QueryField(schemaName, tableName, mbProperty.GetColumnName(), mbProperty.GetAlias(), mbProperty.GetTableRef(), mbProperty.GetParentField(), mbProperty.GetNestedQuery(), mbProperty.GetGroupSpec(), mbProperty.GetAggregateSpec(), mbProperty.GetSortSpec());
                return qnPath;
            }
            else
            {
                return mbProperty;
            }
        }

        #endregion
    }


    /// <summary>
    /// Connection class that delegates its work to an inner MySqlDataProvider built over the
    /// provider adapter named below.
    /// </summary>
    internal class MariaDbDataAccess : RealDbConnectionBase
    {
        private MySqlDataProvider mySqlAccess;

        public MariaDbDataAccess(AdapterOptions taskUnit)
          : base(taskUnit)
        {
            // The field is still unset while the constructor runs, so this block runs on every
            // construction.
            if (null == mySqlAccess)
            {
                DataProviderBase provider;

                try
                {
                    // A failure to get the provider adapter is rethrown as a new Exception, with
                    // the original exception attached as its inner exception.
                    provider = DataProviderBase.GetAdapterForProvider("System.Data.CData.MariaDB");
                }
                catch (Exception ex)
                {
                    throw new Exception("[MariaDB] Creating CDATAMariaDBDataAccess is failed.", ex);
                }

                mySqlAccess = new MySqlDataProvider(taskUnit, "MariaDB", provider);

                // Registers the inner provider with the base class so that the base can reach it.
                this.SetWrappedAccess(mySqlAccess);
            }
        }

        protected internal override string GetProviderName()
        {
            string a = "MariaDB";
            return a;
        }

        /// <summary>
        /// dsn, uid and info are not used; the same provider lookup is returned on every call.
        /// </summary>
        protected internal override DataProviderBase CreateDriver(string dsn, string uid, SynchronizedTable<string, string> info)
        {
            DataProviderBase p = DataProviderBase.GetAdapterForProvider("System.Data.CData.MariaDB");
            return p;
        }

        /// <summary>
        /// DDL rewriting comes from the inner provider, so its type mapping rules apply.
        /// </summary>
        protected internal override DdlTypeRewriter CreateMetaDataFormat()
        {
            DdlTypeRewriter rewriter = mySqlAccess.CreateMetaDataFormat();
            return rewriter;
        }

        protected internal override string BuildConnectionString(SynchronizedTable<string, string> info)
        {
            // This class does not support building a connection string; every call throws.
            throw new SinkException("MariaDB", "The CDatMariaDB could not invoked this method.");
        }

        public static bool IsMariaDbName(string b)
        {
            // The result is false whenever StringUtil.yv returns true for b. Otherwise it depends
            // on StringUtil.Ql against either of the two provider names.
            bool c = !StringUtil.yv(b) && (StringUtil.Ql(b, "mariadb") || StringUtil.Ql(b, "System.Data.CData.MariaDB"));
            return c;
        }
    }
}
