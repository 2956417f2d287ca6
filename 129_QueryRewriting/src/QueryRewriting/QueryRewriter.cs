/*
 * Walks a SQL statement tree and gives subclasses virtual hooks to replace parts of it. Rewrite
 * hands the root to RewriteNode, which saves CurrentNode and CurrentPhase on PhaseStack,
 * dispatches by statement kind to RewriteQuery, RewriteAssignments or RewriteRowFilters, and
 * restores both afterwards. Those methods set CurrentPhase per clause and route each item through
 * RewriteList and RewriteAny to the typed Rewrite methods, which recurse into children. Node-level
 * methods return the same instance when nothing changed, a new node otherwise, and null to remove
 * an item or collapse a predicate; statement-level methods write changes back through setters and
 * return whether anything changed.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    abstract internal class QueryRewriter
    {
        /// <summary>
        /// Statement being walked; RewriteNode sets it on entry and puts the previous one back on
        /// exit, so overrides can tell which statement owns the current item.
        /// </summary>
        protected TableStatement CurrentNode = null;
        /// <summary>
        /// Clause being walked, set by each clause method before it visits items, for example
        /// ResultColumn in RewriteColumns and FROM in RewriteOutputs; it keeps the last value set
        /// until RewriteNode restores the saved one.
        /// </summary>
        protected NodeKind CurrentPhase = NodeKind.None;
        /// <summary>
        /// Holds the saved node and phase of each enclosing statement; RewriteNode hands one
        /// SavedState to PhaseStack.c before a nested walk and restores from the one returned
        /// afterwards. An exception in between leaves the inner values in place.
        /// </summary>
        protected StateStack<SavedState> PhaseStack = new StateStack<SavedState>();

        protected QueryRewriter()
        {
            return;
        }

        /// <summary>
        /// Walks the statement obtained from aNode.H() and reports whether any part changed; the
        /// changes land in the tree itself.
        /// </summary>
        public virtual bool Rewrite(CommandText aNode)
        {
            bool aReturn = RewriteNode(aNode.H());
            return aReturn;
        } // Rewrite

        /// <summary>
        /// Identity hook for column definitions reached through RewriteList; NameMappingRewriter
        /// overrides it.
        /// </summary>
        protected virtual ColumnDefinition2 RewriteColumnRef(ColumnDefinition2 aNode)
        {
            ColumnDefinition2 dfxReturn = aNode;
            return dfxReturn;
        } // RewriteColumnRef

        /// <summary>
        /// The nested statement from aNode.d() is rewritten in place and the same sort item is
        /// always returned, so RewriteList never counts a sort item as changed even when its
        /// statement was.
        /// </summary>
        protected virtual ForeignKeyNode RewriteSortItem(ForeignKeyNode aNode)
        {
            JobHandle dnbNode = aNode.d();
            RewriteNode(dnbNode);
            ForeignKeyNode dfoReturn = aNode;
            return dfoReturn;
        } // RewriteSortItem

        /// <summary>
        /// Three cases, tested in this order: a Call rewrites its argument list, any other source
        /// with an operand rewrites that operand, and an Aliased source rewrites its child. A node
        /// is rebuilt only when a child comes back as a different instance; otherwise the input
        /// returns.
        /// </summary>
        protected virtual ColumnReference2 RewriteTableSource(ColumnReference2 aNode)
        {
            ColumnReference2 degReturn;
            if (aNode is Call)
            {
                Call dgbNode = (Call)aNode;
                ItemList<Expression> dnlFields_Orig = dgbNode.I();
                ItemList<Expression> dnlFields_New = new ItemList<Expression>();
                bool isChanged = false;
                foreach (Expression dsceTemp in dnlFields_Orig)
                {
                    Expression dsceNew = RewriteExpression(dsceTemp);
                    if (dsceNew != dsceTemp)
                    {
                        isChanged = true;
                    } // if dsceNew...
                    dnlFields_New.Add(dsceNew);
                } // foreach...

                if (isChanged)
                {
                    // The NamedDerivedTable check keeps that subtype and its extra gs.d() value;
                    // any other call is rebuilt as a plain Call.
                    if (aNode is NamedDerivedTable)
                    {
                        NamedDerivedTable gs = (NamedDerivedTable)aNode;
                        degReturn = new NamedDerivedTable(gs.GetName(), gs.GetAlias(), dnlFields_New, gs.IsNullable(), gs.n(), gs.d());
                    }
                    else
                    {
                        degReturn = new Call(dgbNode.GetName(), dgbNode.GetAlias(), dnlFields_New, dgbNode.IsNullable(), dgbNode.n());
                    } // if aNode is NamedDerivedTable...
                    return degReturn;
                } // if isChanged
            }
            else if (aNode.GetOperand() != null)
            {
                Expression dsceFilter = aNode.GetOperand();
                Expression dsceFilter_New = RewriteExpression(dsceFilter);
                if (dsceFilter_New != dsceFilter)
                {
                    // The rebuilt node carries only the name and the new operand.
                    degReturn = new ColumnReference(aNode.GetName(), dsceFilter_New);
                    return degReturn;
                } // if dsceFilter_New...
            }
            else if (aNode is Aliased)
            {
                Aliased dvlNode = (Aliased)aNode;
                Expression expr0 = dvlNode.GetChild();
                Expression expr0New = RewriteExpression(expr0);
                if (expr0New != expr0)
                {
                    if (dvlNode.IsNullable())
                    {
                        // The rewritten child is cast to Join, so a hook that returns any other
                        // expression type makes this throw InvalidCastException.
                        degReturn = new Aliased(dvlNode.GetAlias(), (Join)expr0New);
                    }
                    else
                    {
                        degReturn = new Aliased((Join)expr0New);
                    } // if dvlNode.IsNullable()
                    return degReturn;
                } // if expr0New...
            } // if aNode is Call...

            degReturn = aNode;
            return degReturn;
        } // RewriteTableSource

        /// <summary>
        /// Rewrites the H() list and, when present, the d() list with one shared change flag, so a
        /// change in either rebuilds the node with both new lists. Example: columns (c1, c2, c3)
        /// where only c2 changes give a new node holding (c1, c2', c3), reusing the unchanged
        /// instances; when d() is null the rebuilt node gets null there too.
        /// </summary>
        protected virtual SelectQueryData RewriteSelectQuery(SelectQueryData aNode)
        {
            ItemList<Expression> colList_Orig = aNode.H();
            ItemList<Expression> colList_New = new ItemList<Expression>();
            bool isChanged = false;
            foreach (Expression dsceTemp in colList_Orig)
            {
                Expression dsceNew = RewriteExpression(dsceTemp);
                if (dsceNew != dsceTemp)
                {
                    isChanged = true;
                } // if dsceNew...
                colList_New.Add(dsceNew);
            } // foreach...

            ItemList<Expression> misc_New = null;
            if (aNode.d() != null)
            {
                ItemList<Expression> misc_Orig = aNode.d();
                misc_New = new ItemList<Expression>();
                foreach (Expression dsceTemp in misc_Orig)
                {
                    Expression dsceNew = RewriteExpression(dsceTemp);
                    if (dsceNew != dsceTemp)
                    {
                        isChanged = true;
                    } // if dsceNew...
                    misc_New.Add(dsceNew);
                } // foreach...
            }
            if (isChanged)
            {
                SelectQueryData dskResult = new SelectQueryData(aNode.A(), aNode.V(), colList_New, misc_New);
                return dskResult;
            }
            else
            {
                SelectQueryData dskResult = aNode;
                return dskResult;
            } // if isChanged
        }

        /// <summary>
        /// Visits a table in four steps, each reading from aNode as left by the step before, so a
        /// rebuild keeps earlier changes: the nested statement when SH() holds, the inner table
        /// when SV() holds, the join when SF() holds, and the y() query when present. Null returns
        /// null.
        /// </summary>
        protected virtual SqlTable RewriteSelectCoreSource(SqlTable aNode)
        {
            SqlTable dtrNode0, dtrReturn;
            SqlJoin dnaNode0, dnaNode0_New;
            SelectQueryData dsoDefaultVal;
            SelectQueryData dsoDefaultVal_New;
            if (null == aNode)
            {
                return aNode;
            }
            if (aNode.SH())
            {
                // The nested statement is rewritten in place and its result is not checked, so
                // this step alone never yields a new SqlTable and callers comparing references see
                // no change.
                RewriteNode(aNode.F());
            } // if aNode.SH()

            if (aNode.SV())
            {
                dtrNode0 = aNode.n();
                dtrReturn = RewriteSelectCoreSource(dtrNode0);
                if (dtrReturn != dtrNode0)
                {
                    // The builder copies every property and swaps in only the rewritten one; a new
                    // SqlTable property must be added to this chain, the two below and the one in
                    // NameMappingRewriter.ApplyQualifiers.
                    aNode = SqlTable.k(aNode.d(), aNode.H(), aNode.V()).W(aNode.A()).A(aNode.c()).V(dtrReturn).F(aNode.F()).b(aNode.y()).x(aNode.z()).z(aNode.Sd()).k();
                } // if dtrReturn...
            } // if aNode.SV()

            if (aNode.SF())
            {
                dnaNode0 = aNode.c();
                dnaNode0_New = RewriteJoin(dnaNode0);
                if (dnaNode0_New != dnaNode0)
                {
                    aNode = SqlTable.k(aNode.d(), aNode.H(), aNode.V()).W(aNode.A()).A(dnaNode0_New).V(aNode.n()).F(aNode.F()).b(aNode.y()).x(aNode.z()).z(aNode.Sd()).k();
                } // if dnaNode0_New...
            } // if aNode.SF()

            if (aNode.y() != null)
            {
                dsoDefaultVal = aNode.y();
                dsoDefaultVal_New = RewriteSelectQuery(dsoDefaultVal);
                if (dsoDefaultVal_New != dsoDefaultVal)
                {
                    aNode = SqlTable.k(aNode.d(), aNode.H(), aNode.V()).W(aNode.A()).A(aNode.c()).V(aNode.n()).F(aNode.F()).b(dsoDefaultVal_New).x(aNode.z()).z(aNode.Sd()).k();
                } // if dsoDefaultVal_New...
            }
            return aNode;
        } // RewriteSelectCoreSource

        /// <summary>
        /// Rewrites the A() predicate and the V() table; a change in either builds a new join, and
        /// a predicate deleted to null is kept as a null condition.
        /// </summary>
        protected virtual SqlJoin RewriteJoin(SqlJoin aNode)
        {
            Condition dpyNew = RewritePredicate(aNode.A());
            SqlTable dtrNew = RewriteSelectCoreSource(aNode.V());
            SqlJoin dnaResult;
            if (dpyNew != aNode.A() || dtrNew != aNode.V())
            {
                dnaResult = new SqlJoin(aNode.d(), dtrNew, dpyNew, aNode.c(), aNode.n());
                return dnaResult;
            }
            else
            {
                dnaResult = aNode;
                return dnaResult;
            } // if dpyNew...
        } // RewriteJoin

        /// <summary>
        /// Dispatches by runtime type and falls through to return the input unchanged, including
        /// null, which fails every type test. A Join rebuilds when either side changes, an
        /// ExpressionList when any member changes and a UnaryExpression when its operand changes; a
        /// GroupExpression only has its nested statement rewritten in place.
        /// </summary>
        protected virtual Expression RewriteExpression(Expression aNode)
        {
            Expression dsdeReturn;
            if (aNode is ColumnReference2)
            {
                dsdeReturn = RewriteTableSource((ColumnReference2)aNode);
            }
            else if (aNode is Condition)
            {
                dsdeReturn = RewritePredicate((Condition)aNode);
            }
            else if (aNode is Join)
            {
                Join settingsNode = (Join)aNode;
                Expression expr0New = RewriteExpression(settingsNode.V());
                Expression expr1New = RewriteExpression(settingsNode.A());

                if (expr0New != settingsNode.V() || expr1New != settingsNode.A())
                {
                    dsdeReturn = new Join(settingsNode.d(), expr0New, expr1New);
                    return dsdeReturn;
                }
            }
            else if (aNode is ExpressionList)
            {
                ExpressionList role_list = (ExpressionList)aNode;
                // The new array has the same length and keeps null results in their slots, unlike
                // RewriteList, which drops them. Example: (a, b, c) with b rewritten gives a new
                // list (a, b', c).
                Expression[] aDen = new Expression[role_list.A().Length];
                int j = 0;
                bool isChanged = false;
                foreach (Expression temp in role_list.A())
                {
                    Expression temp_Modified = RewriteExpression(temp);
                    if (temp_Modified != temp)
                    {
                        isChanged = true;
                    } // if temp_Modified != temp
                    aDen[j++] = temp_Modified;
                } // foreach
                if (isChanged)
                {
                    ExpressionList aDT = new ExpressionList(aDen);
                    dsdeReturn = aDT;
                    return dsdeReturn;
                } // if isChanged
            }
            else if (aNode is UnaryExpression)
            {
                UnaryExpression timeClauseNode = (UnaryExpression)aNode;
                Expression temp = timeClauseNode.A();
                Expression modifiedTemp = RewriteExpression(temp);
                if (temp != modifiedTemp)
                {
                    dsdeReturn = new UnaryExpression(timeClauseNode.d(), modifiedTemp, timeClauseNode.V(), timeClauseNode.H());
                    return dsdeReturn;
                } // if temp != modifiedTemp
            }
            else if (aNode is GroupExpression)
            {
                GroupExpression oaoNode = (GroupExpression)aNode;
                RewriteNode(oaoNode.y());
            } // if aNode is ColumnReference2...
            dsdeReturn = aNode;
            return dsdeReturn;
        } // RewriteExpression

        /// <summary>
        /// Null returns null; only the r() expression is rewritten, and the other three values are
        /// copied into a new node when it changes.
        /// </summary>
        protected virtual AliasedExpression RewriteProjection(AliasedExpression aNode)
        {
            AliasedExpression dtgReturn;
            if (null == aNode)
            {
                return aNode;
            }
            Expression orderExpr = aNode.r();
            Expression orderExpr_New = RewriteExpression(orderExpr);

            if (orderExpr != orderExpr_New)
            {
                dtgReturn = new AliasedExpression(orderExpr_New, aNode.Q(), aNode.k(), aNode.G());
            }
            else
            {
                dtgReturn = aNode;
            } // if orderExpr...
            return dtgReturn;
        } // RewriteProjection

        /// <summary>
        /// A null input fails every type test and comes back as null, so a missing predicate passes
        /// through unchanged. A null result tells the caller the predicate is deleted.
        /// </summary>
        protected virtual Condition RewritePredicate(Condition aNode)
        {
            Condition dpyReturn;
            Expression aExpr, bExpr;
            if (aNode is Pair)
            {
                Pair dzmNode = (Pair)aNode;
                aExpr = RewriteExpression(dzmNode.I());
                bExpr = RewriteExpression(dzmNode.n());
                // A side rewritten to null collapses the pair to the other side when that side is
                // a Condition, and to null otherwise. Example: left becomes null and right is a
                // Condition c, so c replaces the pair; both null gives null.
                if (aExpr == null)
                {
                    if (bExpr is Condition)
                    {
                        dpyReturn = (Condition)bExpr;
                    }
                    else
                    {
                        dpyReturn = null;
                    } // if bExpr...
                    return dpyReturn;
                }
                else if (bExpr == null)
                {
                    if (aExpr is Condition)
                    {
                        dpyReturn = (Condition)aExpr;
                    }
                    else
                    {
                        dpyReturn = null;
                    } // if aExpr...
                    return dpyReturn;
                }
                else if (aExpr != dzmNode.I() || bExpr != dzmNode.n())
                {
                    dpyReturn = new Pair(aExpr, dzmNode.k(), bExpr);
                    return dpyReturn;
                }
            }
            else if (aNode is Unary)
            {
                Unary notNode = (Unary)aNode;
                aExpr = RewriteExpression(notNode.d());
                // Deleting the operand deletes the whole Unary.
                if (aExpr == null)
                {
                    dpyReturn = null;
                    return dpyReturn;
                }

                if (aExpr != notNode.d())
                {
                    dpyReturn = new Unary(aExpr);
                    return dpyReturn;
                }
            }
            else if (aNode is Wrapper)
            {
                Wrapper dpkNode = (Wrapper)aNode;
                aExpr = RewriteExpression(dpkNode.s());
                // Removing the wrapped expression is rejected with an exception rather than
                // collapsed.
                if (aExpr == null)
                {
                    throw new Exception(ErrorFactory.O("Deleting the left or right expression of SqlCondition is not supported."));
                }
                // The nested statement is rewritten in place, and the rebuilt Wrapper passes the
                // same lh() instance, so the rebuild only signals the change to callers.
                bool isNull = RewriteNode(dpkNode.lh());
                if (isNull || (aExpr != dpkNode.s()))
                {
                    dpyReturn = new Wrapper(aExpr, dpkNode.lh(), dpkNode.lZ(), dpkNode.V());
                    return dpyReturn;
                }
            }
            else if (aNode is Parameter)
            {
                Parameter iclNode = (Parameter)aNode;
                bool aBool;
                aBool = RewriteNode(iclNode.c());
                if (aBool)
                {
                    // The new Parameter wraps the same, already rewritten statement, so callers
                    // comparing references detect the change.
                    dpyReturn = new Parameter(iclNode.c());
                    return dpyReturn;
                }
            }
            else if (aNode is Binary)
            {
                Binary loiNode = (Binary)aNode;
                // An ANY comparison is returned unchanged without visiting its operands, and an
                // ALL comparison is deleted by returning null.
                if (loiNode.V() == ComparisonOperator.ANY)
                {
                    dpyReturn = aNode;
                    return dpyReturn;
                }
                if (loiNode.V() == ComparisonOperator.ALL)
                {
                    dpyReturn = null;
                    return dpyReturn;
                }
                aExpr = RewriteExpression(loiNode.s());
                // With no O() operand only s() is rewritten; otherwise s(), O() and A() are, and
                // only s() or O() becoming null throws, while A() may become null.
                if (loiNode.O() == null)
                {
                    if (aExpr == null)
                    {
                        throw new Exception(ErrorFactory.O("Deleting the left or right expression of SqlCondition is not supported."));
                    }
                    if (aExpr != loiNode.s())
                    {
                        dpyReturn = new Binary(aExpr, loiNode.V(), loiNode.H(), null, loiNode.A());
                        return dpyReturn;
                    }
                }
                else
                {
                    bExpr = RewriteExpression(loiNode.O());
                    Expression eExpr = RewriteExpression(loiNode.A());
                    if (aExpr == null || bExpr == null)
                    {
                        throw new Exception(ErrorFactory.O("Deleting the left or right expression of SqlCondition is not supported."));
                    }
                    if (aExpr != loiNode.s() || bExpr != loiNode.O() || eExpr != loiNode.A())
                    {
                        dpyReturn = new Binary(aExpr, loiNode.V(), loiNode.H(), bExpr, eExpr);
                        return dpyReturn;
                    }
                }
            } // if aNode is Pair...

            dpyReturn = aNode;
            return dpyReturn;
        } // RewritePredicate

        /// <summary>
        /// Routes each item through RewriteAny and drops null results, returning a new list only
        /// when some item came back as a different instance and the original list otherwise.
        /// Example: (a, b, c) where b becomes null gives (a, c). A null input item stays null,
        /// counts as unchanged, and survives only if no change happens. aColList must not be null.
        /// </summary>
        protected virtual ItemList<M> RewriteList<M>(ItemList<M> aColList) where M : class
        {
            ItemList<M> result = new ItemList<M>();
            bool isChanged = false;
            foreach (M aNode in aColList)
            {
                M retNode = RewriteAny(aNode);
                if (aNode != retNode)
                {
                    isChanged = true;
                } // if aNode...
                if (retNode != null)
                {
                    result.Add(retNode);
                } // if retNode...
            } // foreach (M aNode in aColList)
            ItemList<M> fnlResult;
            if (isChanged)
            {
                fnlResult = result;
            }
            else
            {
                fnlResult = aColList;
            } // if isChanged
            return fnlResult;
        } // RewriteList

        /// <summary>
        /// Handles JobHandle statements. A Builder visits its columns, FROM tables, foreign-key
        /// predicate, the fo() list and the H() predicate; a ColumnPair rewrites its two nested
        /// statements. Every JobHandle then visits its indexes when present, the lh() list, and x()
        /// and O() when present. Each step runs regardless of the others, and any change makes the
        /// result true.
        /// </summary>
        private bool RewriteQuery(JobHandle aNode)
        {
            bool aReturn = false;
            if (aNode is Builder)
            {
                Builder qde = (Builder)aNode;
                if (RewriteColumns(aNode))
                {
                    aReturn = true;
                } // if RewriteColumns...
                if (RewriteOutputs(aNode))
                {
                    aReturn = true;
                } // if RewriteOutputs...
                if (RewriteForeignKey(aNode))
                {
                    aReturn = true;
                } // if RewriteForeignKey...

                CurrentPhase = NodeKind.Column;
                ItemList<Expression> retWithList = this.RewriteList<Expression>(qde.fo());
                if (retWithList != qde.fo())
                {
                    // The fo() list is written back together with the current fP() value.
                    qde.y(retWithList, qde.fP());
                    aReturn = true;
                } // if retWithList...

                CurrentPhase = NodeKind.Table;
                Condition semTableRef = RewritePredicate(qde.H());
                if (semTableRef != qde.H())
                {
                    qde.x(semTableRef);
                    aReturn = true;
                } // if semTableRef...
            }
            else if (aNode is ColumnPair)
            {
                ColumnPair ptxNode = (ColumnPair)aNode;
                JobHandle tableSpec = ptxNode.n();
                JobHandle copySource = ptxNode.k();
                // Both calls run before combining, so a change in the first does not skip the
                // second.
                bool tableChanged = RewriteNode(tableSpec);
                bool srcChanged = RewriteNode(copySource);
                aReturn = tableChanged || srcChanged;
            } // if aNode is Builder...

            if (aNode.GetIndexes() != null)
            {
                CurrentPhase = NodeKind.ORDERBY;
                ItemList<ForeignKeyNode> retOrderby = this.RewriteList<ForeignKeyNode>(aNode.GetIndexes());
                if (retOrderby != aNode.GetIndexes())
                {
                    aNode.SetIndexes(retOrderby);
                    aReturn = true;
                } // if retOrderby...
            } // if aNode.GetIndexes() != null

            CurrentPhase = NodeKind.CONNECT;
            // lh() is not checked for null, so every JobHandle needs a list here.
            ItemList<AliasedExpression> retConnby = this.RewriteList<AliasedExpression>(aNode.lh());
            if (retConnby != aNode.lh())
            {
                aNode.Bq(retConnby);
                aReturn = true;
            } // if retConnby...

            if (aNode.x() != null)
            {
                CurrentPhase = NodeKind.STARTWITH;
                Expression retStartWith = RewriteExpression(aNode.x());
                if (retStartWith != aNode.x())
                {
                    aNode.F(retStartWith);
                    aReturn = true;
                } // if retStartWith...
            } // if aNode.x()...

            if (aNode.O() != null)
            {
                CurrentPhase = NodeKind.Group_By;
                Expression retGroupby = RewriteExpression(aNode.O());
                if (retGroupby != aNode.O())
                {
                    aNode.J(retGroupby);
                    aReturn = true;
                } // if retGroupby...
            } // if aNode.O() != null

            return aReturn;
        } // RewriteQuery

        /// <summary>
        /// Default path for statements that are neither JobHandle nor one of the four kinds
        /// RewriteAssignments receives: columns, insert values for an InsertStatement, FROM table,
        /// foreign-key predicate and nested statement. Each step sits in its own if, so every one
        /// runs even after an earlier change.
        /// </summary>
        protected virtual bool RewriteRowFilters(TableStatement aNode)
        {
            bool aReturn = false;
            if (RewriteColumns(aNode))
            {
                aReturn = true;
            } // if RewriteColumns...

            if (aNode is InsertStatement)
            {
                // Insert values are rewritten whether or not the statement lists columns.
                ItemList<ColumnReference2> dohReplacedTable = aNode.GetColumns();
                if (RewriteInsertValues((InsertStatement)aNode))
                {
                    aReturn = true;
                } // if (RewriteInsertValues...
            } // if aNode is InsertStatement...

            if (RewriteOutputs(aNode))
            {
                aReturn = true;
            } // if RewriteOutputs...

            if (RewriteForeignKey(aNode))
            {
                aReturn = true;
            } // if RewriteForeignKey...

            if (RewriteNested(aNode))
            {
                aReturn = true;
            } // if RewriteNested...

            return aReturn;
        } // RewriteRowFilters

        /// <summary>
        /// An UpdateStatement visits its FROM table and its p() definitions, each item going
        /// through RewriteColumnRef; a CreateTableStatement visits its FROM table and then either
        /// the target table of a Dev action or the d() definitions of any other action, which must
        /// be non-null. CreateStatement and CreateViewStatement match neither branch, so they come
        /// back unchanged without any visit.
        /// </summary>
        protected virtual bool RewriteAssignments(TableStatement aNode)
        {
            bool aReturn = false;
            if (aNode is UpdateStatement)
            {
                if (RewriteOutputs(aNode))
                {
                    aReturn = true;
                } // if RewriteOutputs...

                UpdateStatement ckvNode = (UpdateStatement)aNode;
                ItemList<ColumnDefinition2> loadIntoText = ckvNode.p();
                ItemList<ColumnDefinition2> loadIntoText_New = RewriteList(loadIntoText);
                if (loadIntoText_New != loadIntoText)
                {
                    ckvNode.I(loadIntoText_New);
                    aReturn = true;
                } // if loadIntoText_New
            }
            else if (aNode is CreateTableStatement)
            {
                if (RewriteOutputs(aNode))
                {
                    aReturn = true;
                } // if RewriteOutputs...

                CreateTableStatement pkcNode = (CreateTableStatement)aNode;
                ColumnAction dohPgName = pkcNode.GetAction();
                if (dohPgName is Dev)
                {
                    Dev pouOraPgName = (Dev)dohPgName;
                    SqlTable dsdExpr = pouOraPgName.TargetTable;
                    SqlTable dsdExpr_New = RewriteSelectCoreSource(dsdExpr);
                    if (dsdExpr_New != dsdExpr)
                    {
                        pouOraPgName.TargetTable = dsdExpr_New;
                        aReturn = true;
                    } // if dsdExpr_New
                }
                else
                {
                    ItemList<ColumnDefinition2> ers = dohPgName.d();
                    ItemList<ColumnDefinition2> ers_New = this.RewriteList<ColumnDefinition2>(ers);
                    if (ers_New != ers)
                    {
                        dohPgName.d(ers_New);
                        aReturn = true;
                    } // if ers_New
                } // if dohPgName ...
            } // if aNode is UpdateStatement ...
            return aReturn;
        } // RewriteAssignments

        /// <summary>
        /// Sets the ResultColumn phase and writes the column list back only when RewriteList
        /// returns a new instance; GetColumns must not be null.
        /// </summary>
        private bool RewriteColumns(TableStatement aNode)
        {
            bool aReturn = false;
            CurrentPhase = NodeKind.ResultColumn;
            ItemList<ColumnReference2> cllSelItemList = aNode.GetColumns();
            ItemList<ColumnReference2> selItemList_New = this.RewriteList<ColumnReference2>(cllSelItemList);
            if (selItemList_New != cllSelItemList)
            {
                aNode.SetColumns(selItemList_New);
                aReturn = true;
            } // if selItemList_New...

            return aReturn;

        } // RewriteColumns

        /// <summary>
        /// Rewrites each cell of the d() rows in place and keeps the GetOptions literals in step
        /// with them. When a Literal cell changes, its entry there is passed to values.t with the
        /// new value if it is still a Literal, and removed otherwise, including when the new value
        /// is null. Example: a row (5, x) where 5 becomes a non-literal expression drops 5 from the
        /// list and stores the expression in the row.
        /// </summary>
        private bool RewriteInsertValues(InsertStatement aNode)
        {
            bool aReturn = false;
            CurrentPhase = NodeKind.Value;
            ItemList<Literal> values = aNode.GetOptions();
            ItemList<Expression[]> cllValues = aNode.d();

            if (cllValues != null)
            {
                for (int j = 0; j < cllValues.V(); j++)
                {
                    Expression[] DsdList = cllValues.d(j);
                    for (int p = 0; p < DsdList.Length; p++)
                    {
                        Expression aExpr = DsdList[p];
                        Expression aExpr_New = RewriteExpression(aExpr);
                        if (aExpr != aExpr_New)
                        {
                            aReturn = true;
                            if (values != null && (aExpr is Literal))
                            {
                                int index = values.IndexOf((Literal)aExpr);
                                if (index > -1)
                                {
                                    if (aExpr_New is Literal)
                                    {
                                        values.t(index, (Literal)aExpr_New);
                                    }
                                    else
                                    {
                                        values.RemoveAt(index);
                                    } // if aExpr_New
                                } // if index...
                            } // if values...
                            DsdList[p] = aExpr_New;
                        } // if aExpr...
                    } // for(int p = 0 ...
                } // for(int j = 0...
                // The same list, with its rows changed in place, is handed back through Bq once
                // any cell changed.
                if (aReturn) // At least, one child changed
                {
                    aNode.Bq(cllValues);
                } // if aReturn
            } // if cllValues...
            return aReturn;
        } // RewriteInsertValues

        /// <summary>
        /// Sets the DISTINCT phase and runs the foreign-key predicate through RewritePredicate; a
        /// null input returns null unchanged, while a deleted predicate reaches ApplyForeignKey as
        /// null.
        /// </summary>
        private bool RewriteForeignKey(TableStatement aNode)
        {
            bool aReturn = false;
            CurrentPhase = NodeKind.DISTINCT;

            Condition dicVendor = aNode.GetForeignKey();
            Condition aNewDBVendor = RewritePredicate(dicVendor);
            if (aNewDBVendor != dicVendor)
            {
                aNode.ApplyForeignKey(aNewDBVendor);
                aReturn = true;
            } // if aNewDBVendor...

            return aReturn;
        } // RewriteForeignKey

        /// <summary>
        /// Sets the FROM phase. A Builder rewrites its d() table list, where tables rewritten to
        /// null are dropped; any other statement rewrites its single GetTable table when present,
        /// and a Builder's GetTable is not visited.
        /// </summary>
        protected bool RewriteOutputs(TableStatement aNode)
        {
            bool aReturn = false;
            CurrentPhase = NodeKind.FROM;

            if (aNode is Builder)
            {
                Builder qde = (Builder)aNode;
                ItemList<SqlTable> coqTableList = this.RewriteList<SqlTable>(qde.d());
                if (coqTableList != qde.d())
                {
                    qde.L(coqTableList);
                    aReturn = true;
                } // if coqTableList...
            } // if aNode is Builder...
            else if (aNode.GetTable() != null)
            {
                SqlTable ntNew_List = RewriteSelectCoreSource(aNode.GetTable());
                if (ntNew_List != aNode.GetTable())
                {
                    aNode.SetTable(ntNew_List);
                    aReturn = true;
                } // if ntNew_List...
            }
            return aReturn;
        } // RewriteOutputs

        /// <summary>
        /// Sets the OpenQuery phase and rewrites the nested statement of a CastExpression,
        /// EnumerableExpression or FunctionRef when present; only one branch applies and its result
        /// is returned.
        /// </summary>
        private bool RewriteNested(TableStatement aNode)
        {
            bool aReturn = false;
            CurrentPhase = NodeKind.OpenQuery;
            if (aNode is CastExpression)
            {
                CastExpression osrNode = (CastExpression)aNode;
                if (osrNode.A() != null)
                {
                    TableStatement nqi = osrNode.A();
                    aReturn = RewriteNode(nqi);
                }
            } // if aNode is CastExpression...

            else if (aNode is EnumerableExpression)
            {
                EnumerableExpression hgfNode = (EnumerableExpression)aNode;
                if (hgfNode.n() != null)
                {
                    TableStatement nqi = hgfNode.n();
                    aReturn = RewriteNode(nqi);
                } // if hgfNode.n() != null
            } // if aNode is EnumerableExpression...
            else if (aNode is FunctionRef)
            {
                FunctionRef hlkNode = (FunctionRef)aNode;
                if (hlkNode.O() != null)
                {
                    aReturn = RewriteNode(hlkNode.O());
                } // if hlkNode.O() != null
            } // if aNode is FunctionRef


            return aReturn;
        } // RewriteNested

        /// <summary>
        /// aNode must not be null: it fails both type tests and would be dereferenced in
        /// RewriteRowFilters. The saved node and phase are restored on every normal return, so
        /// after a nested statement inside a predicate the outer walk continues with its own node
        /// and Table phase.
        /// </summary>
        protected virtual bool RewriteNode(TableStatement aNode)
        {
            bool isChanged = false;
            PhaseStack.c(new SavedState(CurrentNode, CurrentPhase));
            CurrentNode = aNode;

            bool aReturn;
            // JobHandle is tested first, so it takes precedence over the later kinds.
            if (aNode is JobHandle)
            {
                isChanged = RewriteQuery((JobHandle)aNode);
            } // if aNode is JobHandle
            else if (aNode is UpdateStatement || aNode is CreateTableStatement || aNode is CreateStatement || aNode is CreateViewStatement)
            {
                isChanged = RewriteAssignments(aNode);
            }
            else
            {
                isChanged = RewriteRowFilters(aNode);
            } // if aNode is JobHandle...

            SavedState eOHP = PhaseStack.c();
            CurrentPhase = eOHP.h;
            CurrentNode = eOHP.B;
            aReturn = isChanged;
            return aReturn;
        } // RewriteNode

        /// <summary>
        /// Dispatches a list item to the typed hook for its runtime type; unknown types and null
        /// come back unchanged. The result is cast back to W, so a hook must return a type
        /// assignable to the list's element type or the cast throws InvalidCastException.
        /// </summary>
        protected W RewriteAny<W>(W aNode) where W : class
        {
            W wReturn;
            if (aNode is ColumnReference2)
            {
                wReturn = (W)(Object)RewriteTableSource((ColumnReference2)(Object)aNode);
            }
            else if (aNode is SqlTable)
            {
                wReturn = (W)(Object)RewriteSelectCoreSource((SqlTable)(Object)aNode);
            }
            else if (aNode is Expression)
            {
                wReturn = (W)(Object)RewriteExpression((Expression)(Object)aNode);
            }
            else if (aNode is AliasedExpression)
            {
                wReturn = (W)(Object)RewriteProjection((AliasedExpression)(Object)aNode);
            }
            else if (aNode is ColumnDefinition2)
            {
                wReturn = (W)(Object)RewriteColumnRef((ColumnDefinition2)(Object)aNode);
            }
            else if (aNode is ForeignKeyNode)
            {
                wReturn = (W)(Object)RewriteSortItem((ForeignKeyNode)(Object)aNode);
            }
            else
            {
                wReturn = aNode;
            } // if aNode is...
            return wReturn;
        } // RewriteAny

    }  // class QueryRewriter
}// namespace QueryRewriting
