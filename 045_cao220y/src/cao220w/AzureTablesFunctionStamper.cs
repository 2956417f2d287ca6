/*
 * Rewrites the CROSS APPLY chains in a query's root FROM table into cross joins against generated
 * subqueries. processCrossApplyFuncInFlow copies the root select query, and PreProcessFunc walks
 * the table and its joined tables depth first. At each table, fixFunctionRefIds first qualifies
 * bare column references in the applied functions' arguments, and then each apply is replaced by a
 * cross-applied derived table whose single select item is a stamped function call. Two
 * ScopeStacks, one of table names and one of column names, are shared through the recursion, and
 * each level pops exactly what it pushed. A small test subclass reads range bounds from TestRange
 * items.
 */
namespace cao220w
{
    using System;
    using System.Collections.Generic;

    internal sealed class AzureTablesFunctionStamper : FunctionStamper
    {
        /// <summary>
        /// True only for a non-null table whose non-null name starts with the prefix that
        /// PreProcessFunc uses to name the apply tables it generates.
        /// </summary>
        public static bool IsCaStartsWithUnsupported(TableRef p)
        {
            return ((p != null) && (p.GetName() != null)) && p.GetName().StartsWith("_ca1234567890");
        }

        /// <summary>
        /// Works in two passes over the apply chain. The forward pass fixes the arguments and
        /// pushes each apply's scope. The backward pass rebuilds the chain from its tail and pops
        /// those scopes again. It returns the original table if no link needed rebuilding,
        /// otherwise a new table carrying the rebuilt chain.
        /// </summary>
        private static TableRef fixFunctionRefIds(TableRef p, ScopeStack<string> tableNames, ScopeStack<string[]> columnNames)
        {
            ScopeStack<CrossApplyRef> applies = new ScopeStack<CrossApplyRef>();
            CrossApplyRef x = p.GetCrossApply();
            while (x != null)
            {
                applies.Push(x);
                // The arguments are fixed before this apply's own name is pushed, so only the
                // outer table and the earlier applies are in scope for it.
                fixPredExpr(x.GetFunction(), tableNames, columnNames);
                tableNames.Push(AzTableUtils.isEmpty(x.GetAlias()) ? x.GetFunction().GetName() : x.GetAlias());
                string[] strArray = new string[x.GetColumns().Size()];
                for (int i = 0; i < x.GetColumns().Size(); i++)
                {
                    ColumnDef column = x.GetColumns().Get(i);
                    strArray[i] = column.Name;
                }
                columnNames.Push(strArray);
                x = x.GetNext();
            }
            // Once one link has been rebuilt, every earlier link must be rebuilt too, because its
            // next pointer has to reach the new object and not the old one.
            bool flag = false;
            CrossApplyRef a = null;
            while (applies.Size() > 0)
            {
                x = applies.Pop();
                ItemList<ColumnDef> list2 = x.GetColumns();
                if (flag || AzTableUtils.isEmpty(x.GetAlias()) || (list2.Size() == 0))
                {
                    string str = x.GetAlias();
                    // STRING_SPLIT with no declared columns gets a default column "value" of
                    // varchar(2000), added to the apply's existing column list.
                    if ((list2.Size() == 0) && AzTableUtils.equalsIgnoreCase(x.GetFunction().GetName(), "STRING_SPLIT"))
                    {
                        ColumnDef column = new ColumnDef();
                        column.Name = "value";
                        column.DataType = "varchar";
                        column.Length = "2000";
                        list2.Add(column);
                    }
                    a = new CrossApplyRef(x.GetFunction(), str, list2, a);
                    flag = true;
                }
                else
                {
                    // No later link was rebuilt, so the original link and its original next
                    // pointer can be reused unchanged.
                    a = x;
                }
                // These pops undo the pushes from the forward pass, so the stacks are back to how
                // they were on entry.
                tableNames.Pop();
                columnNames.Pop();
            }
            return flag ? new TableRef(p.GetCatalog(), p.GetSchema(), p.GetName(), p.GetAlias(), p.GetJoin(), p.GetOuterTable(), p.GetSubQuery(), p.GetTableHints(), a, null) : p;
        }

        /// <summary>
        /// Replaces arguments in place, and only those for which the rewrite returned a different
        /// object; the remove-then-insert keeps each replacement at the same position.
        /// </summary>
        private static void fixPredExpr(FunctionCall call, ScopeStack<string> tableNames, ScopeStack<string[]> columnNames)
        {
            ItemList<Expression> list = call.GetArguments();
            int index = 0;
            while (index < list.Size())
            {
                Expression arg = list.Get(index);
                Expression predExpr = fixPredExpr(arg, tableNames, columnNames);
                if (!ReferenceEquals(arg, predExpr))
                {
                    list.RemoveAt(index);
                    list.InsertAt(index, predExpr);
                }
                index++;
            }
        }

        /// <summary>
        /// Function calls are fixed in place and returned as the same object. Subqueries and other
        /// expressions are returned unchanged. Only a column reference without a table comes back
        /// as a new object.
        /// </summary>
        private static Expression fixPredExpr(Expression pd, ScopeStack<string> tableNames, ScopeStack<string[]> columnNames)
        {
            if (pd is FunctionCall)
            {
                fixPredExpr((FunctionCall) pd, tableNames, columnNames);
            }
            else if (pd is QueryExpression)
            {
            }
            else if (pd is ColumnRef)
            {
                ColumnRef column = (ColumnRef) pd;
                if (column.GetTable() == null)
                {
                    // If more than one name is in scope, the owner of a bare column cannot be told
                    // apart, so a warning is raised but the column is still bound to Get(0).
                    if (tableNames.Size() > 1)
                    {
                        Warnings.AmbiguousColumn(column.GetName(), null);
                    }
                    TableRef table = new TableRef(tableNames.Get(0));
                    column = new ColumnRef(table, column.GetName(), column.GetQualifier(), column.GetPosition(), column.IsQuoted());
                    pd = column;
                }
            }
            return pd;
        }

        public AzureTablesFunctionStamper(BackEndVisitor bev, FunctionStampContext context) : base(bev, context)
        {
        }

        /// <summary>
        /// Returns null when neither this table nor anything in its join chain has a cross apply,
        /// which tells the caller there is nothing to rewrite. The finally block pops this level's
        /// scope entries even when an exception is thrown.
        /// </summary>
        private static TableRef PreProcessFunc(TableRef function, QueryScope scope, ItemList<ParmValue> outParms, HashSet<string> LocalTableNames, ScopeStack<string> tableNames, ScopeStack<string[]> columnNames)
        {
            tableNames.Push(function.HasAlias() ? function.GetAlias() : function.GetName());
            // The "*" entry marks the base table's columns as unlisted.
            columnNames.Push(new string[] { "*" });
            try
            {
                TableJoin join = function.GetJoin();
                if (join != null)
                {
                    // The joined table is handled first, so when this table also has applies, the
                    // possibly rewritten join becomes the innermost tail of the new apply chain.
                    TableRef p = PreProcessFunc(join.GetTable(), scope, outParms, LocalTableNames, tableNames, columnNames);
                    if (p != null)
                    {
                        join = new TableJoin(join.GetJoinType(), p, join.GetCondition(), join.GetHints(), join.IsNatural());
                        if (!function.HasCrossApply())
                        {
                            return new TableRef(function.GetCatalog(), function.GetSchema(), function.GetName(), function.GetAlias(), join,
                                function.GetOuterTable(), function.GetSubQuery(), function.GetTableHints(), function.GetCrossApply(), null);
                        }
                    }
                }
                if (!function.HasCrossApply())
                {
                    return null;
                }
                function = fixFunctionRefIds((TableRef) function.GetCopy(), tableNames, columnNames);
                int num2 = 1;
                ScopeStack<CrossApplyRef> list = new ScopeStack<CrossApplyRef>();
                CrossApplyRef y = function.GetCrossApply();
                while (y != null)
                {
                    list.Push(y);
                    y = y.GetNext();
                }
                // num is the total number of applies. An unaliased apply is only allowed when it
                // is the only one.
                int num = list.Size();
                // Applies are popped last first, and each generated table wraps the join built so
                // far. For the chain A1, A2: A2 becomes _ca...1 joined to the original join, and
                // A1 becomes _ca...2 joined to CROSS APPLY _ca...1.
                while (list.Size() > 0)
                {
                    y = list.Pop();
                    ItemList<Expression> parms = new ItemList<Expression>();
                    FunctionCall call = (FunctionCall) y.GetFunction().GetCopy();
                    string alias = y.GetAlias();
                    string functionName;
                    if (AzTableUtils.isEmpty(alias))
                    {
                        if (num > 1)
                        {
                            throw new Exception("Table-valued function '" + call.GetName() + "' in CROSS APPLY clause requires an alias");
                        }
                    }
                    else
                    {
                        LocalTableNames.Add(alias.ToLower());
                    }
                    ItemList<ColumnDef> list2 = y.GetColumns();
                    if (list2.Size() > 0)
                    {
                        // With alias t, columns a and b, and call f(x), the arguments become
                        // OUTPARNUM=2, P1='t.a', P2='t.b', INPARNUM=1, x, and CA=id.
                        parms.Add(new NamedArgument("OUTPARNUM", new ParmValue(new ConstantValue(11, list2.Size(), null))));
                        for (int j = 0; j < list2.Size(); j++)
                        {
                            ColumnDef column = list2.Get(j);
                            string columnName = AzTableUtils.isEmpty(alias) ? column.Name : (alias + "." + column.Name);
                            parms.Add(new NamedArgument("P" + (j + 1), new ParmValue(new ConstantValue(ConstantKind.String, columnName))));
                        }
                        parms.Add(new NamedArgument("INPARNUM", new ParmValue(new ConstantValue(11, call.GetArguments().Size(), null))));
                        foreach (Expression ped in call.GetArguments())
                        {
                            parms.Add((Expression) ped.GetCopy());
                        }
                        // The registry is looked up with a single link that has no next pointer,
                        // built from the function, alias and columns; if no id is found, an
                        // exception is thrown.
                        CrossApplyRef expr = new CrossApplyRef(y.GetFunction(), y.GetAlias(), y.GetColumns(), null);
                        string xId = XIdRegistry.GetInstance().getXId(expr);
                        if (xId == null)
                        {
                            throw new Exception(StampStrings.CrossApplyIdNotFound);
                        }
                        parms.Add(new NamedArgument("CA", new ParmValue(new ConstantValue(ConstantKind.String, xId))));
                        functionName = StampStrings.CrossApplyFunctionName;
                    }
                    else
                    {
                        // With no declared columns, the copied call is wrapped whole as the only
                        // argument of the pass-through function.
                        parms.Add(call);
                        functionName = SqlFunctionNames.Passthrough;
                    }
                    FunctionCall stamped = new FunctionCall(functionName, call.GetSchema(), parms);
                    ItemList<SelectItem> selectItems = new ItemList<SelectItem>();
                    selectItems.Add(stamped);
                    // The derived query shares the outer query's scope and output parameters, and
                    // it selects from #DUMMY under the apply's alias.
                    SelectQuery query = new StampedSelectQuery(new SelectQuery(scope), false, false);
                    query.SetOutputParms(outParms);
                    query.SetSelectItems(selectItems);
                    query.SetFromTable(new TableRef("#DUMMY", alias));
                    TableRef applyTable = new TableRef(null, null, "_ca1234567890" + num2++, alias, join, null, query, null, null, null);
                    join = new TableJoin(JoinType.CrossApply, applyTable, null);
                }
                // The result has no cross apply of its own; its applies now live only in the join
                // chain.
                return new TableRef(function.GetCatalog(), function.GetSchema(), function.GetName(), function.GetAlias(), join);
            }
            finally
            {
                tableNames.Pop();
                columnNames.Pop();
            }
        }

        /// <summary>
        /// Only a SelectQuery root is rewritten. The result is a modified copy of the root, or null
        /// when there is nothing to change.
        /// </summary>
        protected override QueryExpr processCrossApplyFuncInFlow(BackEndVisitor bev)
        {
            QueryExpr aEXp = bev.getFlow().getRoot().getExpression();
            if (!(aEXp is SelectQuery))
            {
                return null;
            }
            // The FROM table is read from the original expression before the copy is made, while
            // the scope and output parameters passed on come from the copy.
            TableRef function = aEXp.GetFromTable();
            HashSet<string> localTableNames = new HashSet<string>();
            ScopeStack<string> tableNames = new ScopeStack<string>();
            ScopeStack<string[]> columnNames = new ScopeStack<string[]>();
            aEXp = (QueryExpr) aEXp.GetCopy();
            TableRef x3 = PreProcessFunc(function, aEXp.GetScope(), aEXp.GetOutputParms(), localTableNames, tableNames, columnNames);
            if (x3 == null)
            {
                return null;
            }
            aEXp.SetFromTable(x3);
            return aEXp;
        }

        protected override StageVarNames getTransStgVnImp(StampEnvironment env, StageOptions options, bool allowNonParm)
        {
            // allowNonParm is ignored here; the base implementation is always called with false.
            StageVarNames transStgVnImp = base.getTransStgVnImp(env, options, false);
            return transStgVnImp;
        }
    }

    internal class AzureTablesFunctionStamperForTest : FunctionStamperForTest
    {
        public AzureTablesFunctionStamperForTest(ITestResourceGenerator imp, StampEnvironment env, ServiceTestStampingOptions opt) : base(imp, env, opt)
        {
        }

        protected override int GetRangeStart(IGenVarNameList<ITestResourceGenerator> p)
        {
            // Both range methods cast the generic item to TestRange, so any other item type makes
            // the cast throw InvalidCastException.
            return ((TestRange) p.GetItem()).GetStart();
        }

        protected override int GetRangeEnd(IGenVarNameList<ITestResourceGenerator> p)
        {
            return ((TestRange) p.GetItem()).GetEnd();
        }
    }
}
