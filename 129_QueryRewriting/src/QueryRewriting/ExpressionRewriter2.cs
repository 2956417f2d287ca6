/*
 * Supplies static helpers that work on expression trees and select column lists. SubstituteColumns
 * rebuilds a tree with mapped columns swapped in, and ExpressionsEqual compares two trees
 * structurally. BuildAliasMap produces such a column map: it matches each column to a candidate by
 * alias or by structure, and when nothing matches it adds a clone with a generated alias through
 * TryAddColumn. CollectSelectedColumns sends each selected column through TryAddColumn to fill the
 * output, inner and aggregate lists, stopping at the first rejection.
 */
using System;

namespace QueryRewriting
{
    internal class ExpressionRewriter2 : SqlHelper
    {
        public ExpressionRewriter2(RewriteOptions options) : base(options) { }

        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context)
        {
            JobHandle result = null;

            return result;
        }

        /// <summary>
        /// Recursively rebuilds an expression. The ColumnReference2 key check comes first, so a key
        /// is replaced whole by its mapped value. Literals, GroupExpression and node types not
        /// listed come back as the same object. Call, Pair, Binary, Unary and ExpressionList are
        /// rebuilt from substituted children even when nothing inside them changed.
        /// </summary>
        protected static Expression SubstituteColumns(Expression expression, KeyedMap<ColumnReference2, ColumnReference2> replacements)
        {
            Call call;
            ItemList<Expression> arguments;
            Expression argument,
                newArgument;
            Pair pair;
            Expression left,
                right;
            Pair newPair;
            Binary binary,
                newBinary;
            Unary unary;
            Expression operand,
                newUnary;
            ExpressionList list;
            Expression[] newItems;
            int position;
            Expression item,
                newItem;
            ExpressionList newList;
            Expression result;

            if (expression is ColumnReference2 && replacements.ContainsKey((ColumnReference2)expression))
                result = replacements.c((ColumnReference2)expression);
            else if (expression is Literal || expression is GroupExpression)
                result = expression;
            else if (expression is Call)
            {
                call = (Call)expression;
                arguments = new ItemList<Expression>();

                ItemEnumerator<Expression> enumerator = call.I().H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        argument = enumerator.Current;
                        newArgument = SubstituteColumns(argument, replacements);
                        arguments.Add(newArgument);
                    }
                }
                finally
                {
                    if (enumerator != null) enumerator.Dispose();
                }

                // NamedDerivedTable is tested first so it is rebuilt with its d() value instead of
                // as a plain Call. The name, alias, IsNullable() and n() are carried over in both
                // cases.
                if (call is NamedDerivedTable)
                    result = new NamedDerivedTable(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, call.IsNullable(), call.n(), ((NamedDerivedTable)call).d());
                else
                    result = new Call(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, call.IsNullable(), call.n());
            }
            else if (expression is Pair)
            {
                pair = (Pair)expression;
                left = SubstituteColumns(pair.I(), replacements);
                right = SubstituteColumns(pair.n(), replacements);
                newPair = new Pair(left, pair.k(), right);
                result = newPair;
            }
            else if (expression is Binary)
            {
                binary = (Binary)expression;
                left = SubstituteColumns(binary.s(), replacements);
                right = SubstituteColumns(binary.O(), replacements);
                newBinary = new Binary(left, binary.V(), right);
                result = newBinary;
            }
            else if (expression is Unary)
            {
                unary = (Unary)expression;
                operand = SubstituteColumns(unary.d(), replacements);
                newUnary = new Unary(operand);
                result = newUnary;
            }
            else if (expression is ExpressionList)
            {
                list = (ExpressionList)expression;
                newItems = new Expression[list.A().Length];
                position = 0;

                Expression[] items = list.A();
                int index = 0;
                while (index < items.Length)
                {
                    item = items[index];
                    newItem = SubstituteColumns(item, replacements);
                    newItems[position++] = newItem;
                    index++;
                }
                newList = new ExpressionList(newItems);
                result = newList;
            }
            else
                result = expression;

            return result;
        }

        /// <summary>
        /// Returns the first candidate that passes either test. The first test is an alias equal
        /// under NameHelper.O to the column's name, provided the candidate and column are not both
        /// Calls. The second is structural equality per ExpressionsEqual. So a Call can only match
        /// another Call by name and arguments, never by alias alone. Returns null when nothing
        /// matches.
        /// </summary>
        private static ColumnReference2 FindMatchingColumn(ColumnReference2 column, ItemList<ColumnReference2> candidates)
        {
            ColumnReference2 candidate;

            ItemEnumerator<ColumnReference2> enumerator = candidates.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    candidate = enumerator.Current;
                    if (NameHelper.O(candidate.GetAlias(), column.GetName()) && !(candidate is Call && column is Call) || ExpressionsEqual(candidate, column)) return candidate;
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Both sides must be the same kind of node in the order tested below, otherwise the result
        /// is false. ColumnReferences compare by name alone under NameHelper.O. Calls compare by
        /// name and then argument by argument. NamedItems compare by child, Pairs and Binaries by
        /// k() or V() and both sides, Unaries by operand, and ExpressionLists by length and then
        /// element by element.
        /// </summary>
        private static bool ExpressionsEqual(Expression first, Expression second)
        {
            if (first is ColumnReference && second is ColumnReference)
                return NameHelper.O(((ColumnReference)first).GetName(), ((ColumnReference)second).GetName());

            if (first is Call && second is Call)
            {
                Call firstCall = (Call)first,
                    secondCall = (Call)second;

                if (!NameHelper.O(((ColumnReference2)firstCall).GetName(), ((ColumnReference2)secondCall).GetName())) return false;

                ItemList<Expression> firstArguments, secondArguments;
                firstArguments = firstCall.I();
                secondArguments = secondCall.I();

                // Argument counts must agree first, so the indexed reads below never run past the
                // shorter list.
                if (firstArguments.V() != secondArguments.V()) return false;

                int index = 0;

                while (index < firstArguments.V())
                {
                    if (!ExpressionsEqual(firstArguments.d(index), secondArguments.d(index))) return false;
                    index++;
                }
                return true;
            }

            if (first is NamedItem && second is NamedItem)
            {
                return ExpressionsEqual(((NamedItem)first).GetChild(), ((NamedItem)second).GetChild());
            }

            if (first is Literal && second is Literal)
            {
                Literal firstLiteral,
                    secondLiteral;
                firstLiteral = (Literal)first;
                secondLiteral = (Literal)second;

                // When both literals report W(), they must match on c(), on L() under
                // NameHelper.O, and on x(), where two nulls count as equal. Otherwise, including
                // when only one literal reports W(), the comparison falls back to x() and c() of
                // their GetDataType() results.
                if (firstLiteral.W() && secondLiteral.W())
                {
                    if (firstLiteral.c() != secondLiteral.c()) return false;
                    if (!NameHelper.O(firstLiteral.L(), secondLiteral.L())) return false;

                    return firstLiteral.x() == null && secondLiteral.x() == null || firstLiteral.x() != null && firstLiteral.x().Equals(secondLiteral.x());
                }

                ConstantInfo firstInfo,
                    secondInfo;
                firstInfo = firstLiteral.GetDataType();
                secondInfo = secondLiteral.GetDataType();

                return firstInfo.x() == secondInfo.x() && (firstInfo.c() == null && secondInfo.c() == null || firstInfo.c() != null && firstInfo.c().Equals(secondInfo.c()));
            }

            if (first is Pair && second is Pair)
                return ((Pair)first).k() == ((Pair)second).k() && ExpressionsEqual(((Pair)first).I(), ((Pair)second).I()) && ExpressionsEqual(((Pair)first).n(), ((Pair)second).n());

            if (first is Binary && second is Binary)
                return ((Binary)first).V() == ((Binary)second).V() && ExpressionsEqual(((Binary)first).s(), ((Binary)second).s()) && ExpressionsEqual(((Binary)first).O(), ((Binary)second).O());

            if (first is Unary && second is Unary)
            {
                Unary firstUnary, secondUnary;
                firstUnary = (Unary)first;
                secondUnary = (Unary)second;
                return ExpressionsEqual(firstUnary.d(), secondUnary.d());
            }

            if (first is ExpressionList && second is ExpressionList)
            {
                ExpressionList firstList,
                    secondList;
                firstList = (ExpressionList)first;
                secondList = (ExpressionList)second;

                if (firstList.A().Length != secondList.A().Length) return false;

                int count = 0;
                while (count < firstList.A().Length)
                {
                    if (!ExpressionsEqual(firstList.A()[count], secondList.A()[count])) return false;
                    count++;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies a column under a fresh alias from SqlHelper.d with the nullable flag set to true.
        /// NamedDerivedTable is tested before Call so it keeps its own type and d() value. Call
        /// arguments are taken through I().lq(). Any other kind falls back to Clone() without the
        /// generated alias.
        /// </summary>
        private static ColumnReference2 CloneWithGeneratedAlias(ColumnReference2 column)
        {
            string alias = SqlHelper.d("HPC0123456789");

            if (column is NamedDerivedTable)
                return new NamedDerivedTable(column.GetName(), alias, (ItemList<Expression>)((Call)column).I().lq(), true, ((NamedDerivedTable)column).n(), ((NamedDerivedTable)column).d());

            if (column is Call)
                return new Call(column.GetName(), alias, (ItemList<Expression>)((Call)column).I().lq(), true, ((Call)column).n());
            if (column is ColumnReference)
                return new ColumnReference(column.GetTable(), column.GetName(), alias, column.GetOperand(), true);

            return (ColumnReference2)column.Clone();
        }

        /// <summary>
        /// Routes one column into the inner, output and aggregate lists, returning false to reject
        /// it. A Call is rejected when SqlHelper.d yields no Reader, and it stays out of the inner
        /// list when YU() is false. With YM() and a functionMap, the upper-cased Yl() must be a
        /// key. The output then becomes the mapped function over a column of table named by the
        /// call's alias. For example, with map X→Y, a call aliased a whose Yl() is "x" outputs
        /// Y(table.a) aliased a.
        /// </summary>
        internal static bool TryAddColumn(RewriteOptions options, ColumnReference2 column, bool skipOutput, KeyedMap<string, string> functionMap, SqlTable table, ItemList<ColumnReference2> outputColumns, ItemList<ColumnReference2> innerColumns, bool hasStar, ItemList<ColumnReference2> aggregates)
        {
            ColumnReference2 outputColumn = null;
            bool addInner = true;

            if (column is Call)
            {
                Call call = (Call)column;
                Reader function = SqlHelper.d(call, options);
                if (function == null)
                    return false;

                if (!function.YU()) addInner = false;

                if (function.YM())
                {
                    // collect starts as skipOutput, so without a map only a column passed with
                    // skipOutput is recorded as an aggregate. With a map it is always recorded,
                    // and because skipOutput is cleared, its mapped call is output.
                    bool collect = skipOutput;

                    if (functionMap != null)
                    {
                        // A mapped aggregate must also go into the inner list, so YU() being false
                        // rejects it here.
                        if (!addInner) return false;

                        string name = function.Yl().ToUpper();

                        if (!functionMap.ContainsKey(name)) return false;
                        name = functionMap.c(name);

                        string alias = SqlHelper.d("HPC0123456789");
                        ColumnReference2 argument = new ColumnReference(table, call.GetAlias(), alias, null, false);
                        ItemList<Expression> arguments = new ItemList<Expression>();
                        arguments.Add(argument);
                        outputColumn = new Call(name, call.GetAlias(), arguments);

                        collect = true;
                        skipOutput = false;
                    }

                    if (collect && aggregates != null) aggregates.Add(call);
                }
            }

            if (addInner && innerColumns != null) innerColumns.Add(column);

            // Without a prepared output column, a "*" alias becomes an AllColumnsRef on table and
            // any other alias a ColumnReference on table. When hasStar is set, a non-star column
            // adds no output entry of its own.
            if (!skipOutput)
            {
                if (outputColumn == null)
                {
                    if (NameHelper.O(column.GetAlias(), "*"))
                        outputColumn = new AllColumnsRef(table);
                    else if (!hasStar)
                        outputColumn = new ColumnReference(table, column.GetAlias());
                }
                if (outputColumn != null) outputColumns.Add(outputColumn);
            }

            return true;
        }

        /// <summary>
        /// Works in two passes. The first sets hasStar if any column's name is "*", so columns
        /// listed before the star see it too. The second sends each column to TryAddColumn with
        /// skipOutput false. Columns found by reference in the options.J((ErrorKind)11) list get a
        /// null inner list and so stay out of the inner select. A rejection returns false at once,
        /// leaving the lists filled up to that column.
        /// </summary>
        protected static bool CollectSelectedColumns(RewriteOptions options, ItemList<ColumnReference2> columns, SqlTable table, ItemList<ColumnReference2> outputColumns, ItemList<ColumnReference2> innerColumns, KeyedMap<string, string> functionMap, ItemList<ColumnReference2> aggregates)
        {
            CacheList<object> excluded = options.J((ErrorKind)11);

            bool hasStar = false;
            ColumnReference2 column;

            ItemEnumerator<ColumnReference2> enumerator = columns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    if (NameHelper.O(column.GetName(), "*"))
                    {
                        hasStar = true;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }

            enumerator = columns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    bool addInner = true;
                    if (excluded != null)
                    {
                        Cursor<object> cursor = excluded.H();
                        try
                        {
                            while (cursor.MoveNext())
                            {
                                object item = cursor.Current;
                                if (item == (object)column)
                                {
                                    addInner = false;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (cursor != null) cursor.Dispose();
                        }
                    }

                    if (!TryAddColumn(options, column, false, functionMap, table, outputColumns, addInner ? innerColumns : null, hasStar, aggregates)) return false;
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Maps each entry of columns to a bare reference named by its chosen alias. hasStar is
        /// read from candidateColumns, not from columns. Clones made for unmatched columns are
        /// appended to candidateColumns itself, because it is passed as TryAddColumn's inner list,
        /// so they become candidates for later lookups.
        /// </summary>
        protected static KeyedMap<ColumnReference2, ColumnReference2> BuildAliasMap(RewriteOptions options, ItemList<ColumnReference2> columns, SqlTable table, ItemList<ColumnReference2> outputColumns,
            ItemList<ColumnReference2> candidateColumns, KeyedMap<string, string> functionMap, ItemList<ColumnReference2> aggregates)
        {
            bool hasStar = false;
            ColumnReference2 column;

            ItemEnumerator<ColumnReference2> enumerator = candidateColumns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    if (NameHelper.O(column.GetName(), "*"))
                    {
                        hasStar = true;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }

            // duplicateOf holds the 1-based index of an earlier equal column, with 0 meaning none.
            // For equal columns at 0, 1 and 2, entries 1 and 2 are set to 1, then entry 2 is
            // overwritten with 2. Because aliases are filled in order, entry 2 copies entry 1,
            // which already copied entry 0.
            int[] duplicateOf = new int[columns.V()];
            for (int count = 0; count < columns.V(); count++)
            {
                for (int other = count + 1; other < columns.V(); other++)
                {
                    if (ExpressionsEqual(columns.d(count), columns.d(other)))
                        duplicateOf[other] = count + 1;
                }
            }

            string[] aliases = new string[columns.V()];
            for (int count = 0; count < columns.V(); count++)
            {
                column = columns.d(count);
                if (duplicateOf[count] > 0)
                    aliases[count] = aliases[duplicateOf[count] - 1];
                else
                {
                    ColumnReference2 match = FindMatchingColumn(column, candidateColumns);

                    // An unmatched plain column under a star gets a null alias and so no map
                    // entry. An unmatched Call, or any unmatched column without a star, gets a
                    // clone with a generated alias.
                    if (match == null)
                    {
                        if (hasStar && !(column is Call)) aliases[count] = null;
                        else
                        {
                            ColumnReference2 clone = CloneWithGeneratedAlias(column);
                            aliases[count] = clone.GetAlias();
                            // skipOutput is true, so the hidden column goes into the inner select
                            // without appearing in the user's output. When it is rejected, no map
                            // entry is made.
                            if (!TryAddColumn(options, clone, true, functionMap, table, outputColumns, candidateColumns, hasStar, aggregates)) aliases[count] = null;
                        }
                    }
                    else aliases[count] = match.GetAlias();
                }
            }

            KeyedMap<ColumnReference2, ColumnReference2> aliasMap = new KeyedMap<ColumnReference2, ColumnReference2>();
            // Null aliases are skipped. Each remaining column maps to a new ColumnReference with
            // no table and the alias used as both its name and its alias.
            for (int count = 0; count < columns.V(); count++)
            {
                string alias = aliases[count];
                if (alias == null) continue;
                column = columns.d(count);
                aliasMap.c(column, new ColumnReference(null, alias, alias, null, false));
            }

            return aliasMap;
        }
    }
}
