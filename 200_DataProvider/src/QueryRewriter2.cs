/*
 * Provides static helpers that subclasses use to rewrite select lists and expressions.
 * ResolveColumns and ProcessTableRef sort items into referenced, filtered and output lists,
 * resolving function calls through CreateFor.ResolveNode. When an aggregate map is given, they
 * replace filtered aggregates with a mapped function over a column of the table. BuildAliasMap
 * gives each expression an alias, either reusing a matching select-list entry or generating one,
 * and returns a map from expression to a column reference by that alias. RewriteExpression walks
 * an expression tree and swaps in mapped nodes. AreEquivalent supplies the structural comparison
 * behind matching and duplicate detection.
 */
namespace DataProvider {
    internal class QueryRewriter2 : CreateFor {
        public QueryRewriter2(PlanBuilder context) : base(context) { }
        /// <summary>
        /// Produces no statement; JoinTreeRewriter overrides it.
        /// </summary>
        protected override SelectStatement Build(PlanBuilder context, IScopeContext notUsed) {
            SelectStatement phase_result = null;
            return phase_result;
        }

        /// <summary>
        /// Rebuilds the tree bottom-up. It returns a new node for each function call, binary,
        /// compare, wrapper or group, and the original object for values, sources and any other
        /// kind. The replacement check comes first, so a mapped node is swapped whole and its
        /// children are not visited.
        /// </summary>
        protected static Expression RewriteExpression(Expression expression, ConnectionProperties<SqlNode, SqlNode> replacements) {
            SqlNode node = expression as SqlNode;
            if ((((node != null)) && ((replacements.ContainsKey(node))))) {
                return replacements.j(node);
            }
            ValueExpression value = expression as ValueExpression;
            if ((value != null)) {
                return value;
            }
            SourceExpression source = expression as SourceExpression;
            if ((source != null)) {
                return source;
            }
            // Arguments are rewritten one by one in order, so a call keeps its argument count.
            FunctionCall call = expression as FunctionCall;
            if ((call != null)) {
                ItemList2<Expression> arguments = new ItemList2<Expression>();
                foreach (Expression argument in call.GP()) {
                    Expression rewrittenArgument = RewriteExpression(argument, replacements);
                    arguments.Add(rewrittenArgument);
                }
                // A NamedColumn keeps its m(), Gc() and U() values, while a plain FunctionCall is
                // rebuilt from q(), l() and the new arguments only.
                NamedColumn named = call as NamedColumn;
                if ((named != null)) {
                    return new NamedColumn(call.q(), call.l(), arguments, call.m(), call.Gc(), named.U());
                } else {
                    return new FunctionCall(call.q(), call.l(), arguments);
                }
            }
            BinaryPredicate binary = expression as BinaryPredicate;
            if ((binary != null)) {
                // Both operands are rewritten and the operator is kept, so a replaced column
                // inside a condition yields a new predicate with the same shape.
                Expression left = RewriteExpression(binary.GetLeft(), replacements);
                Expression right = RewriteExpression(binary.GetRight(), replacements);
                BinaryPredicate rewrittenBinary = new BinaryPredicate(left, binary.GetOperator(), right);
                return rewrittenBinary;
            }
            ComparePredicate compare = expression as ComparePredicate;
            if ((compare != null)) {
                Expression compareLeft = RewriteExpression(compare.r(), replacements);
                Expression compareRight = RewriteExpression(compare.C(), replacements);
                ComparePredicate rewrittenCompare = new ComparePredicate(compareLeft, compare.d(), compareRight);
                return rewrittenCompare;
            }
            PredicateWrapper2 wrapper = expression as PredicateWrapper2;
            if ((wrapper != null)) {
                Expression inner = RewriteExpression(wrapper.d(), replacements);
                PredicateWrapper2 rewrittenWrapper = new PredicateWrapper2(inner);
                return rewrittenWrapper;
            }
            ExpressionGroup group = expression as ExpressionGroup;
            if ((group != null)) {
                // Items go into a fresh array in the same order, so the group's length never
                // changes.
                Expression[] items = new Expression[group.q().Length];
                int position = 0;
                foreach (Expression item in group.q()) {
                    Expression rewrittenItem = RewriteExpression(item, replacements);
                    items[position++] = rewrittenItem;
                }
                ExpressionGroup rewrittenGroup = new ExpressionGroup(items);
                return rewrittenGroup;
            }
            return expression;
        }

        /// <summary>
        /// Returns the first candidate whose l() equals the target's q(), ignoring case, unless
        /// both are function calls; in that case only structural equivalence counts. Null means no
        /// candidate matches.
        /// </summary>
        private static SqlNode FindMatchingColumn(SqlNode target, ItemList2<SqlNode> candidates) {
            foreach (SqlNode candidate in candidates) {
                if ((StringHelper2.EqualsIgnoreCase(candidate.l(), target.q()))) {
                    if ((!((candidate is FunctionCall) && (target is FunctionCall)))) {
                        return candidate;
                    }
                }
                if ((AreEquivalent(candidate, target))) {
                    return candidate;
                }
            }
            return null;
        }
        /// <summary>
        /// Compares two expressions structurally, type pair by type pair. Expressions of different
        /// kinds, or of a kind not listed here, are never equivalent. Names are compared ignoring
        /// case and operand order matters, so (A, B) and (B, A) differ. The first type test that
        /// both sides pass decides the result.
        /// </summary>
        private static bool AreEquivalent(Expression first, Expression second) {
            if ((((first is ColumnExpression)) && ((second is ColumnExpression)))) {
                return StringHelper2.EqualsIgnoreCase(((ColumnExpression)first).q(), ((ColumnExpression)second).q());
            }
            // Calls must share their q() value and have the same number of arguments, each pair of
            // which must itself be equivalent.
            if ((((first is FunctionCall)) && ((second is FunctionCall)))) {
                FunctionCall firstCall = (FunctionCall)first;
                FunctionCall secondCall = (FunctionCall)second;
                if ((!StringHelper2.EqualsIgnoreCase(firstCall.q(), secondCall.q()))) {
                    return false;
                }
                ItemList2<Expression> firstArguments = firstCall.GP();
                ItemList2<Expression> secondArguments = secondCall.GP();
                if ((firstArguments.GetCount() != secondArguments.GetCount())) {
                    return false;
                }
                for (int index = 0; (index < firstArguments.GetCount()); index++) {
                    if ((!AreEquivalent(firstArguments.GetAt(index), secondArguments.GetAt(index)))) {
                        return false;
                    }
                }
                return true;
            }
            // Wrapped constants are compared by what Gi() returns, so two wrappers match when
            // their contents do.
            if ((((first is ConstantWrapper)) && ((second is ConstantWrapper)))) {
                return AreEquivalent(((ConstantWrapper)first).Gi(), ((ConstantWrapper)second).Gi());
            }
            if ((((first is ValueExpression)) && ((second is ValueExpression)))) {
                ValueExpression firstValue = (ValueExpression)first;
                ValueExpression secondValue = (ValueExpression)second;
                // When both values are named, type code, name and raw object are compared. If
                // either value lacks a name, the SqlValue kinds and raw values are compared
                // instead, and two null raw values count as equal.
                if ((((firstValue.HasName()) && (secondValue.HasName())))) {
                    if ((firstValue.GetTypeCode() != secondValue.GetTypeCode())) {
                        return false;
                    }
                    if ((!StringHelper2.EqualsIgnoreCase(firstValue.GetName(), secondValue.GetName()))) {
                        return false;
                    }
                    // Equals is called only when the first raw value is non-null.
                    return ((((firstValue.GetRawValueObject() == null)) && ((secondValue.GetRawValueObject() == null))) || ((firstValue.GetRawValueObject() != null) && firstValue.GetRawValueObject().Equals(secondValue.GetRawValueObject())));
                }
                SqlValue firstRaw = firstValue.GetValue();
                SqlValue secondRaw = secondValue.GetValue();
                return ((firstRaw.GetKind() == secondRaw.GetKind()) && ((((firstRaw.GetRawValue() == null)) && ((secondRaw.GetRawValue() == null))) || ((firstRaw.GetRawValue() != null) && firstRaw.GetRawValue().Equals(secondRaw.GetRawValue()))));
            }
            if ((((first is BinaryPredicate)) && ((second is BinaryPredicate)))) {
                return (((((BinaryPredicate)first).GetOperator() == ((BinaryPredicate)second).GetOperator()) && (AreEquivalent(((BinaryPredicate)first).GetLeft(), ((BinaryPredicate)second).GetLeft()))) && (AreEquivalent(((BinaryPredicate)first).GetRight(), ((BinaryPredicate)second).GetRight())));
            }
            if ((((first is ComparePredicate)) && ((second is ComparePredicate)))) {
                return (((((ComparePredicate)first).d() == ((ComparePredicate)second).d()) && (AreEquivalent(((ComparePredicate)first).r(), ((ComparePredicate)second).r()))) && (AreEquivalent(((ComparePredicate)first).C(), ((ComparePredicate)second).C())));
            }
            if ((((first is PredicateWrapper2)) && ((second is PredicateWrapper2)))) {
                PredicateWrapper2 firstWrapper = (PredicateWrapper2)first;
                PredicateWrapper2 secondWrapper = (PredicateWrapper2)second;
                return AreEquivalent(firstWrapper.d(), secondWrapper.d());
            }
            // Groups must have equal length and be equivalent item by item in the same positions.
            if ((((first is ExpressionGroup)) && ((second is ExpressionGroup)))) {
                ExpressionGroup firstGroup = (ExpressionGroup)first;
                ExpressionGroup secondGroup = (ExpressionGroup)second;
                if ((firstGroup.q().Length != secondGroup.q().Length)) {
                    return false;
                }
                for (int index = 0; (index < firstGroup.q().Length); index++) {
                    if ((!AreEquivalent(firstGroup.q()[index], secondGroup.q()[index]))) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies node under a new alias from CreateFor.Uniquify, using GP().Clone2() as the
        /// argument list for calls. NamedColumn is tested before FunctionCall because it is also
        /// handled as a FunctionCall. Other kinds fall back to node.Gh(), and the generated alias
        /// is not applied to them.
        /// </summary>
        private static SqlNode CloneWithGeneratedAlias(SqlNode node) {
            string alias = CreateFor.Uniquify("HPC0123456789");
            NamedColumn named = node as NamedColumn;
            if ((named != null)) {
                return new NamedColumn(node.q(), alias, (ItemList2<Expression>)((FunctionCall)node).GP().Clone2(), true, named.Gc(), named.U());
            }
            FunctionCall call = node as FunctionCall;
            if ((call != null)) {
                return new FunctionCall(node.q(), alias, (ItemList2<Expression>)((FunctionCall)node).GP().Clone2(), true, call.Gc());
            }
            ColumnExpression column = node as ColumnExpression;
            if ((column != null)) {
                return new ColumnExpression(node.Gk(), node.q(), alias, node.GL(), true);
            }
            return (SqlNode)node.Gh();
        }

        /// <summary>
        /// Handles one item. It returns false only for a function call that CreateFor.ResolveNode
        /// cannot resolve, or, when aggregateMap is given, for a call whose definition HasFilter
        /// but is not aggregate or whose upper-cased name is not a key. Nodes that are not function
        /// calls count as aggregate, so they are added to referenced whenever that list is given.
        /// </summary>
        internal static bool ProcessTableRef(PlanBuilder context, SqlNode node, bool addColumn, ConnectionProperties<string, string> aggregateMap, QualifiedName table, ItemList2<SqlNode> columns, ItemList2<SqlNode> referenced, bool hasWildcard, ItemList2<SqlNode> filtered) {
            SqlNode replacement = null;
            bool isAggregate = true;
            FunctionCall call;
            IDataNode definition;
            if ((node is FunctionCall)) {
                call = (FunctionCall)node;
                definition = CreateFor.ResolveNode(call, context);
                if ((definition == null)) {
                    return false;
                }
                if ((!definition.IsAggregate())) {
                    isAggregate = false;
                }
                // With a map, a filtered aggregate is replaced by the mapped function applied to a
                // column of table named by the call's l(). For example, a definition named count
                // is looked up as COUNT, and if the map sends it to SUM, the replacement is SUM
                // over that column.
                if ((definition.HasFilter())) {
                    bool mapped = addColumn;
                    if ((aggregateMap != null)) {
                        if ((!isAggregate)) {
                            return false;
                        }
                        string functionName = definition.GetName().ToUpper();
                        if ((!aggregateMap.ContainsKey(functionName))) {
                            return false;
                        }
                        functionName = aggregateMap.j(functionName);
                        string alias = CreateFor.Uniquify("HPC0123456789");
                        ColumnExpression column = new ColumnExpression(table, call.l(), alias, null, false);
                        ItemList2<Expression> arguments = new ItemList2<Expression>();
                        arguments.Add(column);
                        replacement = new FunctionCall(functionName, call.l(), arguments);
                        if ((addColumn))
                            columns.Add(replacement);
                        mapped = true;
                        // addColumn is cleared so the generic column step below does not add a
                        // second entry for the same call.
                        addColumn = false;
                    }
                    // The original call goes to filtered when it was either requested as an output
                    // column or mapped.
                    if ((((mapped) && ((filtered != null)))))
                        filtered.Add(call);
                }
            }
            if ((((isAggregate) && ((referenced != null))))) {
                referenced.Add(node);
            }
            // For output columns, an l() of "*" becomes a WildcardSource over table. Other names
            // become ColumnExpressions unless hasWildcard is set, in which case nothing is added.
            if ((addColumn)) {
                if ((replacement == null))
                    replacement = ((StringHelper2.EqualsIgnoreCase(node.l(), "*")) ? (SqlNode)new WildcardSource(table) : ((hasWildcard) ? null : new ColumnExpression(table, node.l())));
                if ((replacement != null))
                    columns.Add(replacement);
            }
            return true;
        }

        /// <summary>
        /// Runs ProcessTableRef on every item with addColumn false, so columns is never extended
        /// here and only referenced and filtered are filled. Items found by reference in argument
        /// list 11 are kept out of referenced. It stops at the first item that is rejected, and
        /// entries from earlier items stay in place.
        /// </summary>
        protected static bool ResolveColumns(PlanBuilder context, ItemList2<SqlNode> items, QualifiedName table, ItemList2<SqlNode> columns, ItemList2<SqlNode> referenced, ConnectionProperties<string, string> aggregateMap, ItemList2<SqlNode> filtered) {
            RecordList2<object> excluded = context.GetList((ArgumentKind)11);
            bool hasWildcard = false;
            // Any item whose q() is "*" sets hasWildcard for every item, including those before
            // it.
            foreach (SqlNode item in items) {
                if ((StringHelper2.EqualsIgnoreCase(item.q(), "*"))) {
                    hasWildcard = true;
                    break;
                }
            }
            foreach (SqlNode item in items) {
                bool track = true;
                if ((excluded != null)) {
                    using (ItemEnumerator<object> enumerator = excluded.CreateEnumerator()) {
                        while ((enumerator.MoveNext())) {
                            if ((enumerator.Current == (object)item)) {
                                track = false;
                                break;
                            }
                        }
                    }
                }
                if ((!ProcessTableRef(context, item, false, aggregateMap, table, columns, ((track) ? referenced : null), hasWildcard, filtered))) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each expression to a ColumnExpression named by its alias, in the form
        /// RewriteExpression takes as replacements; expressions left without an alias get no entry.
        /// Expressions with no match in selectList can be appended to selectList under generated
        /// aliases, and their replacements to columns, through ProcessTableRef.
        /// </summary>
        protected static ConnectionProperties<SqlNode, SqlNode> BuildAliasMap(PlanBuilder context, ItemList2<SqlNode> expressions, QualifiedName table, ItemList2<SqlNode> columns, ItemList2<SqlNode> selectList, ConnectionProperties<string, string> aggregateMap, ItemList2<SqlNode> filtered) {
            bool hasWildcard = false;
            foreach (SqlNode item in selectList) {
                if ((StringHelper2.EqualsIgnoreCase(item.q(), "*"))) {
                    hasWildcard = true;
                    break;
                }
            }
            // duplicateOf holds the 1-based index of an earlier equivalent expression, with 0
            // meaning none. Later pairs overwrite earlier ones, so with three equivalent
            // expressions the third points at the second. That still works because aliases are
            // filled in order and the second has already copied the first's alias.
            int[] duplicateOf = new int[expressions.GetCount()];
            for (int index = 0; (index < expressions.GetCount()); index++) {
                for (int other = index + 1; (other < expressions.GetCount()); other++) {
                    if ((AreEquivalent(expressions.GetAt(index), expressions.GetAt(other)))) {
                        duplicateOf[other] = index + 1;
                    }
                }
            }
            string[] aliases = new string[expressions.GetCount()];
            for (int index = 0; (index < expressions.GetCount()); index++) {
                SqlNode expression = expressions.GetAt(index);
                if ((duplicateOf[index] > 0)) {
                    aliases[index] = aliases[duplicateOf[index] - 1];
                } else {
                    // A matching select-list entry supplies its own l() as the alias, so no new
                    // column is added for it.
                    SqlNode match = FindMatchingColumn(expression, selectList);
                    string alias;
                    if ((match == null)) {
                        // With a wildcard in the select list, a plain column gets no generated
                        // alias and is left unmapped; function calls still get one.
                        if (((((hasWildcard)) && ((!(expression is FunctionCall)))))) {
                            alias = null;
                        } else {
                            // When ProcessTableRef adds the clone to referenced, which here is
                            // selectList, later lookups in this loop can find it.
                            SqlNode clone = CloneWithGeneratedAlias(expression);
                            alias = clone.l();
                            // When ProcessTableRef rejects the clone, no alias is mapped.
                            if (!ProcessTableRef(context, clone, true, aggregateMap, table, columns, selectList, hasWildcard, filtered)) {
                                alias = null;
                            }
                        }
                    } else {
                        alias = match.l();
                    }
                    aliases[index] = alias;
                }
            }
            // Each mapped key becomes a ColumnExpression with no table that uses the alias for
            // both of its name arguments.
            ConnectionProperties<SqlNode, SqlNode> map = new ConnectionProperties<SqlNode, SqlNode>();
            for (int index = 0; (index < expressions.GetCount()); index++) {
                string alias = aliases[index];
                if ((alias == null))
                    continue;
                SqlNode key = expressions.GetAt(index);
                map.I(key, new ColumnExpression(null, alias, alias, null, false));
            }
            return map;
        }
    }
}
