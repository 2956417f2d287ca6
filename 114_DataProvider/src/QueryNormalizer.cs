/*
 * Rewrites a SQL statement through a sequence of normalization rules chosen by QueryOptions.
 * Normalize gets the enabled rules from GetRules, and ApplyRules passes each rule's output to the
 * next in that fixed order. Any exception a rule throws is collected so later rules still run, and
 * the failures end up in the error field that GetError returns. The rules rebuild join chains
 * (implicit, comma, right and nested joins), merge derived tables into the outer query, turn
 * subquery criteria into inner joins, and rewrite conditions and column aliases. Several rules
 * change the input statement or its collections in place rather than building a new one.
 */
using System;
using System.Collections.Generic;
namespace DataProvider {
    /// <summary>
    /// All rewrite logic is static; the only instance state is the error from the last call.
    /// </summary>
    internal sealed class QueryNormalizer {
        /// <summary>
        /// Per-call state only: Normalize overwrites it on every call, so GetError describes only
        /// the most recent call.
        /// </summary>
        private NormalizeException error;

        /// <summary>
        /// Runs the enabled rules and returns the result. That result is the input object when the
        /// input is not a normalizable SourceNode2 or when every rule threw. All exceptions from
        /// one call are wrapped together, in rule order, into one NormalizeException coded
        /// "normalize".
        /// </summary>
        public CacheScope Normalize(QueryOptions options, CacheScope statement) {
            ItemList<Exception> errors = new ItemList<Exception>();
            CacheScope result = ApplyRules(options, statement, errors);
            // A failed rule does not stop normalization. The statement is still returned, and the
            // collected failures are reported separately through GetError; a clean run clears it.
            error = null;
            if (errors.Size() > 0) {
                error = new NormalizeException("normalize", errors);
            }
            return result;
        }

        /// <summary>
        /// Null before the first Normalize call and after any call in which no rule threw;
        /// otherwise the NormalizeException holding that call's failures.
        /// </summary>
        public Exception GetError() {
            return error;
        }

        /// <summary>
        /// Builds the rule list first, then applies rules only if the input is a SourceNode2 with
        /// at least one column and a table; anything else comes back unchanged with no errors. The
        /// loop chains the rules, so each one receives the previous rule's output rather than the
        /// original statement.
        /// </summary>
        private static CacheScope ApplyRules(QueryOptions options, CacheScope statement, IList<Exception> errors) {
            CacheScope result = statement;
            ItemList<NormalizationRule> rules = GetRules(options);
            if (statement is SourceNode2 && IsNormalizable(statement)) {
                for (int i = 0; i < rules.Size(); i++) {
                    try {
                        // Checked again before every rule because a rule's output may lack columns
                        // or a table even when its input had them. Such a result then passes
                        // through all remaining rules untouched.
                        if (IsNormalizable(result)) {
                            result = ApplyRule(rules.GetAt(i), result);
                        }
                    } catch (Exception ex) {
                        errors.Add(ex);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Dispatches one rule to its rewrite method. The casts to SourceNode2 hold because
        /// ApplyRules only calls this for SourceNode2 input and every rewrite method returns a
        /// SourceNode2. A rule with no matching branch comes back untouched, and so does
        /// TableQueries on a statement whose table tree has no derived table.
        /// </summary>
        private static CacheScope ApplyRule(NormalizationRule rule, CacheScope statement) {
            CacheScope result = statement;
            if (rule == NormalizationRule.ImplicitJoinCross) {
                result = NormalizeImplicitJoins((SourceNode2)result, JoinKind.Cross);
            } else if (rule == NormalizationRule.ImplicitJoinStraight) {
                result = NormalizeImplicitJoins((SourceNode2)result, JoinKind.Straight);
            } else if (rule == NormalizationRule.ImplicitJoinNatural) {
                result = NormalizeImplicitJoins((SourceNode2)result, JoinKind.Natural);
            } else if (rule == NormalizationRule.ImplicitJoinInner) {
                result = NormalizeImplicitJoins((SourceNode2)result, JoinKind.Inner);
            } else if (rule == NormalizationRule.CommaJoins) {
                result = NormalizeCommaJoins((SourceNode2)result);
            } else if (rule == NormalizationRule.TableQueries && HasQueryTable(statement.GetTable())) {
                result = NormalizeTableQueries((SourceNode2)result);
            } else if (rule == NormalizationRule.InnerJoinConditions) {
                result = MoveInnerJoinConditions((SourceNode2)result);
            } else if (rule == NormalizationRule.TableAliases) {
                result = ResolveTableAliases((SourceNode2)result);
            } else if (rule == NormalizationRule.CriteriaSubQueries) {
                result = NormalizeCriteriaSubQueries((SourceNode2)result);
            } else if (rule == NormalizationRule.RemoveNot) {
                result = RemoveNot((SourceNode2)result);
            } else if (rule == NormalizationRule.SwapOperands) {
                result = SwapOperands((SourceNode2)result);
            } else if (rule == NormalizationRule.UniqueColumnAliases) {
                result = NormalizeColumnAliases((SourceNode2)result);
            } else if (rule == NormalizationRule.RewriteStatement) {
                result = RewriteStatement((SourceNode2)result);
            } else if (rule == NormalizationRule.QueryJoins) {
                result = NormalizeQueryJoins((SourceNode2)result);
            } else if (rule == NormalizationRule.RightJoins) {
                result = NormalizeRightJoins((SourceNode2)result);
            } else if (rule == NormalizationRule.ConstantConditions) {
                result = SimplifyConstantConditions((SourceNode2)result);
            } else if (rule == NormalizationRule.AggregateLiterals) {
                result = NormalizeAggregateLiterals((SourceNode2)result);
            } else if (rule == NormalizationRule.FunctionAliases) {
                // FunctionAliases runs two steps in this order. First, unaliased function columns
                // with a unique name get that name as alias. Then the remaining unaliased
                // aggregate, nested and computed columns get generated ColumnN names.
                result = AliasFunctionColumns((SourceNode2)result);
                result = AssignStatementColumnNames((SourceNode2)result);
            } else if (rule == NormalizationRule.NestedJoins) {
                result = NormalizeNestedJoins((SourceNode2)result);
            } else if (rule == NormalizationRule.DistinctAggregates) {
                result = NormalizeDistinctAggregates((SourceNode2)result);
            } else if (rule == NormalizationRule.CountDistinct) {
                result = NormalizeCountDistinct((SourceNode2)result);
            } else if (rule == NormalizationRule.RewriteWhere) {
                result = RewriteWhere((SourceNode2)result);
            }
            return result;
        }

        /// <summary>
        /// Names columns of a SelectStatement, or of both statements of a BinaryExpression
        /// recursively. Each select list gets its own numbering from Column0, because
        /// AssignColumnNames keeps its counter per list. Other statement types pass through.
        /// Changes are made in place on the column collections, and the same statement object is
        /// returned.
        /// </summary>
        private static CacheScope AssignStatementColumnNames(SourceNode2 statement) {
            if (statement is SelectStatement) {
                SelectStatement select = (SelectStatement)statement;
                Collection<ColumnDefinition> columns = select.GetColumns();
                AssignColumnNames(columns);
            } else if (statement is BinaryExpression) {
                BinaryExpression union = (BinaryExpression)statement;
                SourceNode2 left = union.GetLeft();
                AssignStatementColumnNames(left);
                SourceNode2 right = union.GetRight();
                AssignStatementColumnNames(right);
            }
            return statement;
        }

        /// <summary>
        /// Gives each unaliased AggregateColumn, NestedColumn and ComputedColumn a generated name.
        /// The counter advances only when a name is assigned, so numbers are dense. For [plain
        /// column, unaliased AggregateColumn, aliased column, unaliased ComputedColumn], the two
        /// unaliased columns get Column0 and Column1. Other column kinds and aliased columns
        /// neither change nor use a number. Replacement happens in place through SetAt.
        /// </summary>
        public static void AssignColumnNames(Collection<ColumnDefinition> columns) {
            int counter = 0;
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                string name;
                if (column is AggregateColumn) {
                    if (column.GetAlias() == null) {
                        name = "Column" + counter++;
                        AggregateColumn aggregate = (AggregateColumn)column;
                        // Each rebuilt column keeps its expression but casts it first. An
                        // AggregateColumn's expression must be a BindingExpression, a
                        // NestedColumn's a BinaryExpression2 and a ComputedColumn's a
                        // ColumnReference; any other expression type throws InvalidCastException.
                        column = new AggregateColumn(name, (BindingExpression)aggregate.GetExpression());
                        columns.SetAt(i, column);
                    }
                } else if (column is NestedColumn) {
                    if (column.GetAlias() == null) {
                        name = "Column" + counter++;
                        NestedColumn nested = (NestedColumn)column;
                        column = new NestedColumn(name, (BinaryExpression2)nested.GetExpression());
                        columns.SetAt(i, column);
                    }
                } else if (column is ComputedColumn) {
                    if (column.GetAlias() == null) {
                        name = "Column" + counter++;
                        ComputedColumn computed = (ComputedColumn)column;
                        column = new ComputedColumn(name, (ColumnReference)computed.GetExpression());
                        columns.SetAt(i, column);
                    }
                }
            }
        }

        /// <summary>
        /// Appends a count suffix to select-list aliases that clash. For each aliased column, it
        /// counts the other aliased columns with the same alias (case-sensitive string equality)
        /// whose table qualifiers name the same table, then appends that count. Walking backward
        /// and renaming in place lets earlier columns see the new aliases. Three unqualified
        /// columns aliased id become id, id1, id2: index 2 sees two clashes; index 1 sees only
        /// index 0, since index 2 is now id2; index 0 sees none.
        /// </summary>
        private static void MakeAliasesUnique(Collection<ColumnDefinition> columns, TableRef table) {
            if (columns != null) {
                for (int i = columns.Size() - 1; i >= 0; i--) {
                    ColumnDefinition column = columns.GetAt(i);
                    // Wildcards are excluded, and only SourceMapping and ColumnExpression2 columns
                    // are renamed, but clashes are counted against aliased columns of any kind.
                    if ((column is SourceMapping && !(column is WildcardColumn)) || column is ColumnExpression2) {
                        string alias = column.GetAlias();
                        int duplicates = 0;
                        if (alias != null) {
                            for (int j = 0; j < columns.Size(); j++) {
                                ColumnDefinition other = columns.GetAt(j);
                                if (j == i || other.GetAlias() == null) {
                                    continue;
                                }
                                bool same = false;
                                if (alias.Equals(other.GetAlias())) {
                                    string first, second;
                                    // Two qualified columns clash when
                                    // ColumnDefinitionBuilder.SameName accepts their table
                                    // aliases. When only one side is qualified, its alias is
                                    // compared with the statement's main table alias. When neither
                                    // is qualified they always clash.
                                    if (other.GetTable() != null && column.GetTable() != null) {
                                        first = other.GetTable().GetAlias();
                                        second = column.GetTable().GetAlias();
                                        same = ColumnDefinitionBuilder.SameName(first, second);
                                    } else if (other.GetTable() != null) {
                                        first = other.GetTable().GetAlias();
                                        second = table.GetAlias();
                                        same = ColumnDefinitionBuilder.SameName(first, second);
                                    } else if (column.GetTable() != null) {
                                        first = column.GetTable().GetAlias();
                                        second = table.GetAlias();
                                        same = ColumnDefinitionBuilder.SameName(first, second);
                                    } else {
                                        same = true;
                                    }
                                }
                                if (same) {
                                    duplicates++;
                                }
                            }
                        }
                        // A SourceMapping keeps its table, name and quote style, and a
                        // ColumnExpression2 keeps its name, arguments and OVER clause. Only the
                        // alias changes, and the new column replaces the old one in place.
                        if (duplicates > 0) {
                            string unique = alias + duplicates;
                            if (column is SourceMapping) {
                                column = new SourceMapping(column.GetTable(), column.GetName(), unique, column.GetQuoteStyle());
                            } else if (column is ColumnExpression2) {
                                column = new ColumnExpression2(column.GetName(), unique, ((ColumnExpression2)column).GetArguments(), ((ColumnExpression2)column).GetOver());
                            }
                            columns.SetAt(i, column);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens a column or expression into the leaf columns it references, passing each
        /// through RewriteColumn against columns. A function unknown to the provider for the schema
        /// is replaced by its arguments, expanded recursively; a known function is kept whole. For
        /// unknown f(a, b + c), the result is RewriteColumn(a) followed by b and c, because the
        /// BinaryExpression2 is wrapped in an unnamed NestedColumn and expanded. Sources of any
        /// other type contribute nothing.
        /// </summary>
        public static Collection<ColumnDefinition> ExpandColumns(TableSource source, Collection<ColumnDefinition> columns, CacheProviderBase provider, string schema) {
            Collection<ColumnDefinition> result = new Collection<ColumnDefinition>();
            if (source is ColumnExpression2) {
                ColumnExpression2 function = (ColumnExpression2)source;
                if (!provider.IsKnownFunction(schema, function.GetName())) {
                    foreach (TableSource argument in function.GetArguments()) {
                        if (argument is SourceMapping) {
                            result.Add(RewriteColumn((ColumnDefinition)argument, columns));
                        } else if (argument is AggregateColumn) {
                            result.Add((ColumnDefinition)argument);
                        } else if (argument is NestedColumn || argument is ColumnExpression2) {
                            foreach (ColumnDefinition column in ExpandColumns(argument, columns, provider, schema)) {
                                result.Add(RewriteColumn(column, columns));
                            }
                        } else if (argument is BinaryExpression2) {
                            NestedColumn nested = new NestedColumn((string)null, (BinaryExpression2)argument);
                            foreach (ColumnDefinition column in ExpandColumns(nested, columns, provider, schema)) {
                                result.Add(RewriteColumn(column, columns));
                            }
                        } else {
                            foreach (ColumnDefinition column in ExpandColumns(argument, columns, provider, schema)) {
                                result.Add(RewriteColumn(column, columns));
                            }
                        }
                    }
                } else {
                    result.Add(function);
                }
            } else if (source is NestedColumn) {
                BinaryExpression2 expression = (BinaryExpression2)((NestedColumn)source).GetExpression();
                if (expression.GetLeft() is ColumnDefinition) {
                    foreach (ColumnDefinition column in ExpandColumns(expression.GetLeft(), columns, provider, schema)) {
                        result.Add(RewriteColumn(column, columns));
                    }
                }
                if (expression.GetRight() is ColumnDefinition) {
                    foreach (ColumnDefinition column in ExpandColumns(expression.GetRight(), columns, provider, schema)) {
                        result.Add(RewriteColumn(column, columns));
                    }
                }
            } else if (source is SourceMapping) {
                result.Add(RewriteColumn((SourceMapping)source, columns));
            } else if (source is global::BinaryExpression) {
                foreach (ColumnDefinition column in ExpandColumns(((global::BinaryExpression)source).GetLeft(), columns, provider, schema)) {
                    result.Add(RewriteColumn(column, columns));
                }
                foreach (ColumnDefinition column in ExpandColumns(((global::BinaryExpression)source).GetRight(), columns, provider, schema)) {
                    result.Add(RewriteColumn(column, columns));
                }
            } else if (source is LogicalExpression) {
                foreach (ColumnDefinition column in ExpandColumns(((LogicalExpression)source).GetLeft(), columns, provider, schema)) {
                    result.Add(RewriteColumn(column, columns));
                }
                foreach (ColumnDefinition column in ExpandColumns(((LogicalExpression)source).GetRight(), columns, provider, schema)) {
                    result.Add(RewriteColumn(column, columns));
                }
            } else if (source is NotExpression) {
                foreach (ColumnDefinition column in ExpandColumns(((NotExpression)source).GetOperand(), columns, provider, schema)) {
                    result.Add(RewriteColumn(column, columns));
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a column reference onto the select list in columns. Functions and nested columns
        /// are rewritten through their operands. A SourceMapping with an alias is reduced to table
        /// and name, dropping the alias. One without an alias is replaced using the first candidate
        /// that ColumnMatcher accepts. Wildcards and other column kinds come back as given, and so
        /// does a SourceMapping with no match.
        /// </summary>
        public static ColumnDefinition RewriteColumn(ColumnDefinition column, Collection<ColumnDefinition> columns) {
            ColumnDefinition result = column;
            if (column is ColumnExpression2) {
                ColumnExpression2 function = (ColumnExpression2)column;
                Collection<TableSource> arguments = new Collection<TableSource>();
                bool changed = false;
                foreach (TableSource argument in function.GetArguments()) {
                    if (argument is ColumnDefinition) {
                        ColumnDefinition rewritten = RewriteColumn((ColumnDefinition)argument, columns);
                        arguments.Add(rewritten);
                        // Change is tracked by reference so an unchanged function comes back as
                        // the very same object. MergeSubQuery compares with ReferenceEquals to
                        // decide whether an ORDER BY or GROUP BY item must be rebuilt.
                        if (!ReferenceEquals(rewritten, argument)) {
                            changed = true;
                        }
                    } else if (argument is JoinBase) {
                        JoinBase rewritten = RewriteCondition((JoinBase)argument, columns);
                        arguments.Add(rewritten);
                        if (!ReferenceEquals(rewritten, argument)) {
                            changed = true;
                        }
                    } else {
                        arguments.Add(argument);
                    }
                }
                if (changed) {
                    result = new ColumnExpression2(function.GetName(), function.GetAlias(), arguments, function.GetOver());
                } else {
                    return function;
                }
            } else if (column is NestedColumn) {
                NestedColumn nested = (NestedColumn)column;
                BinaryExpression2 expression = (BinaryExpression2)nested.GetExpression();
                TableSource left = expression.GetLeft();
                TableSource right = expression.GetRight();
                if (left is ColumnDefinition) {
                    left = RewriteColumn((ColumnDefinition)left, columns);
                }
                if (right is ColumnDefinition) {
                    right = RewriteColumn((ColumnDefinition)right, columns);
                }
                // A NestedColumn is rebuilt even when neither operand changed, so a reference
                // comparison by the caller always treats it as changed.
                result = new NestedColumn(nested.GetAlias(), new BinaryExpression2(expression.GetOperator(), left, right));
            } else if (column is SourceMapping && !(column is WildcardColumn)) {
                SourceMapping mapping = (SourceMapping)column;
                if (mapping.HasAlias()) {
                    result = new SourceMapping(mapping.GetTable(), mapping.GetName());
                } else {
                    ColumnMatcher matcher = new ColumnMatcher();
                    ColumnDefinition match = null;
                    foreach (ColumnDefinition candidate in columns) {
                        if (matcher.Matches(mapping, candidate)) {
                            match = candidate;
                            break;
                        }
                    }
                    // From a SourceMapping match only the name is taken; the reference keeps its
                    // own table when it has one, otherwise it takes the match's table. If
                    // ColumnMatcher pairs unqualified x with candidate t.price, the result is
                    // t.price, while a qualified q.x would become q.price. A ColumnExpression2
                    // match with an alias is copied without that alias, and any other match is
                    // used as the same object.
                    if (match is SourceMapping) {
                        if (mapping.GetTable() != null) {
                            result = new SourceMapping(mapping.GetTable(), match.GetName());
                        } else {
                            result = new SourceMapping(match.GetTable(), match.GetName());
                        }
                    } else if (match is ColumnExpression2 && match.HasAlias()) {
                        result = new ColumnExpression2(match.GetName(), ((ColumnExpression2)match).GetArguments(), ((ColumnExpression2)match).GetOver());
                    } else if (match != null) {
                        result = match;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs ConditionRewriter over the WHERE condition and stores its result on the same
        /// statement, in place. A statement without WHERE is returned untouched, so the visitor
        /// never receives null.
        /// </summary>
        private static SourceNode2 RewriteWhere(SourceNode2 statement) {
            SourceNode2 result = statement;
            JoinBase where = statement.GetWhere();
            if (where == null) {
                return result;
            }
            ConditionRewriter rewriter = new ConditionRewriter();
            rewriter.Visit(where);
            result.SetWhere((JoinBase)rewriter.GetResult());
            return result;
        }

        /// <summary>
        /// Removes DISTINCT from a SelectStatement by one of two rewrites, then repeats the rule on
        /// derived tables along the main table's join chain. Statements of other types are returned
        /// as given.
        /// </summary>
        private static SourceNode2 NormalizeDistinctAggregates(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            // With DISTINCT and an aggregate, as HasAggregate sees it, the original select is
            // copied into a non-distinct derived table, and the outer select groups by every
            // column. When COUNT(x) counts as an aggregate, SELECT DISTINCT dept, COUNT(x) AS n
            // FROM t becomes an outer list of dept and n over the derived table, grouped by dept,
            // n. The outer object is changed in place, and this path returns before the
            // derived-table walk.
            if (select.IsDistinct() && HasAggregate(select.GetColumns())) {
                Collection<ColumnDefinition> outerColumns = new Collection<ColumnDefinition>();
                Collection<ColumnDefinition> innerColumns = new Collection<ColumnDefinition>();
                foreach (ColumnDefinition column in select.GetColumns()) {
                    if (column is ColumnExpression2) {
                        innerColumns.Add(column);
                        // Function columns appear in the outer list only as a reference to their
                        // alias; all other columns are carried over as the same objects.
                        outerColumns.Add(new SourceMapping(column.GetAlias()));
                    } else {
                        innerColumns.Add(column);
                        outerColumns.Add(column);
                    }
                }
                Collection<TableSource> groupBy = new Collection<TableSource>();
                foreach (ColumnDefinition column in outerColumns) {
                    groupBy.Add(column);
                }
                SelectStatement inner = new SelectStatement(innerColumns, select.GetHaving(), select.GetWhere(), select.GetOrderBy(), select.GetGroupBy(), select.IsRollup(), select.GetTable(), select.GetParameters(), select.IsHinted(), select.GetLimit(), select.GetOffset(), false, select.GetOptions());
                // The derived table reuses the original main table's alias, so outer references
                // qualified with that alias point at it.
                TableRef table = new TableRef(inner, select.GetTable().GetAlias());
                select.SetColumns(outerColumns);
                select.SetGroupBy(groupBy, select.IsRollup());
                select.SetTable(table);
                select.SetDistinct(false);
                return select;
            }
            // DISTINCT without an aggregate becomes GROUP BY over the select list, appended in
            // place to any existing GROUP BY items. Aliased columns are referenced by their alias,
            // so SELECT DISTINCT a, b AS c gives GROUP BY a, c.
            if (select.IsDistinct()) {
                Collection<TableSource> groupBy = select.GetGroupBy();
                foreach (ColumnDefinition column in select.GetColumns()) {
                    if (column.HasAlias()) {
                        groupBy.Add(new SourceMapping(column.GetAlias()));
                    } else {
                        groupBy.Add(column);
                    }
                }
                select.SetDistinct(false);
                select.SetGroupBy(groupBy, select.IsRollup());
            }
            // Walks the main table and each table along its join chain. Return values are ignored,
            // so only the changes the recursive call makes in place take effect. A nested group is
            // wrapped in a throwaway SELECT * only so that this same walk runs over the group's
            // own chain.
            TableRef current = select.GetTable();
            while (true) {
                if (current.IsQuery()) {
                    SourceNode2 query = current.GetQuery();
                    NormalizeDistinctAggregates(query);
                } else if (current.IsNested()) {
                    TableRef nested = current.GetNested();
                    SelectStatement wrapper = new SelectStatement((DialectOptions)null);
                    wrapper.SetTable(nested);
                    Collection<ColumnDefinition> wildcard = new Collection<ColumnDefinition>();
                    wildcard.Add(new WildcardColumn());
                    wrapper.SetColumns(wildcard);
                    NormalizeDistinctAggregates(wrapper);
                }
                if (current.HasJoin()) {
                    JoinClause join = current.GetJoin();
                    current = join.GetTable();
                } else {
                    break;
                }
            }
            return select;
        }

        /// <summary>
        /// Replaces COUNT(DISTINCT(args)) in the select list with COUNT_DISTINCT(args), keeping the
        /// COUNT's alias; both names are matched case-insensitively. The select list is scanned
        /// only when HasAggregate finds an aggregate. The rule then repeats on derived tables along
        /// the join chain, as NormalizeDistinctAggregates does.
        /// </summary>
        private static SourceNode2 NormalizeCountDistinct(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            if (HasAggregate(select.GetColumns())) {
                for (int i = 0; i < select.GetColumns().Size(); i++) {
                    ColumnDefinition column = select.GetColumns().GetAt(i);
                    if (column is ColumnExpression2 && NameUtil.EqualsIgnoreCase("COUNT", column.GetName())) {
                        ColumnExpression2 count = (ColumnExpression2)column;
                        // Only the first argument of COUNT is examined. The new function takes the
                        // DISTINCT function's own arguments and replaces the column in place
                        // through SetAt.
                        TableSource argument = count.GetArguments().GetAt(0);
                        if (argument is ColumnExpression2) {
                            ColumnExpression2 distinct = (ColumnExpression2)argument;
                            if (NameUtil.EqualsIgnoreCase("DISTINCT", distinct.GetName())) {
                                ColumnExpression2 countDistinct = new ColumnExpression2("COUNT_DISTINCT", count.GetAlias(), distinct.GetArguments());
                                select.GetColumns().SetAt(i, countDistinct);
                            }
                        }
                    }
                }
            }
            TableRef current = select.GetTable();
            while (true) {
                if (current.IsQuery()) {
                    SourceNode2 query = current.GetQuery();
                    NormalizeCountDistinct(query);
                } else if (current.IsNested()) {
                    TableRef nested = current.GetNested();
                    SelectStatement wrapper = new SelectStatement((DialectOptions)null);
                    wrapper.SetTable(nested);
                    Collection<ColumnDefinition> wildcard = new Collection<ColumnDefinition>();
                    wildcard.Add(new WildcardColumn());
                    wrapper.SetColumns(wildcard);
                    NormalizeCountDistinct(wrapper);
                }
                if (current.HasJoin()) {
                    JoinClause join = current.GetJoin();
                    current = join.GetTable();
                } else {
                    break;
                }
            }
            return select;
        }

        /// <summary>
        /// Makes select-list aliases unique in place, then builds a new SelectStatement from the
        /// same parts and copies the tag over.
        /// </summary>
        private static SourceNode2 NormalizeColumnAliases(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<TableRef> tables = select.GetTables();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            MakeAliasesUnique(columns, select.GetTable());
            SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, select.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
            result.SetTag(statement.GetTag());
            return result;
        }

        /// <summary>
        /// Aliases each unaliased function column with its own name when no other function column
        /// has that name, compared case-insensitively and counting aliased functions too. For
        /// SELECT MAX(a), MAX(b), MIN(c), only MIN(c) gets the alias MIN. For SELECT MAX(a) AS m,
        /// MAX(b), two functions are named MAX, so MAX(b) stays unaliased. Columns are replaced in
        /// place.
        /// </summary>
        private static SourceNode2 AliasFunctionColumns(SourceNode2 statement) {
            Collection<ColumnDefinition> columns = statement.GetColumns();
            ItemList<ColumnExpression2> functions = new ItemList<ColumnExpression2>();
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                if (column is ColumnExpression2) {
                    functions.Add((ColumnExpression2)column);
                }
            }
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                if (column is ColumnExpression2) {
                    ColumnExpression2 function = (ColumnExpression2)column;
                    if (!function.HasAlias()) {
                        int count = 0;
                        for (int j = 0; j < functions.Size(); j++) {
                            ColumnExpression2 other = functions.GetAt(j);
                            if (NameUtil.EqualsIgnoreCase(other.GetName(), function.GetName())) {
                                count++;
                            }
                        }
                        if (count == 1) {
                            ColumnExpression2 aliased = new ColumnExpression2(function.GetName(), function.GetName(), function.GetArguments(), function.GetOver());
                            columns.SetAt(i, aliased);
                        }
                    }
                }
            }
            return statement;
        }

        /// <summary>
        /// Hands the statement to StatementRewriter inside a CommandText and returns whatever
        /// statement the command holds afterwards, which may be a different object from the input.
        /// </summary>
        private static SourceNode2 RewriteStatement(SourceNode2 statement) {
            StatementRewriter rewriter = new StatementRewriter();
            CommandText command = new CommandText(statement);
            rewriter.Apply(command);
            SourceNode2 result = command.GetStatement();
            return result;
        }

        /// <summary>
        /// Attaches joined at the end of table's join chain by rebuilding every TableRef along the
        /// path rather than changing it, so the input chain stays intact. For A JOIN B, appending C
        /// rebuilds A and B and gives A JOIN B JOIN C. Existing links keep their kind, condition,
        /// USING list and hint, while the new link carries only kind and condition.
        /// </summary>
        private static TableRef AppendJoin(TableRef table, TableRef joined, JoinKind kind, JoinBase condition) {
            TableRef result = table;
            JoinClause join;
            if (table.GetJoin() != null) {
                join = table.GetJoin();
                TableRef next = AppendJoin(join.GetTable(), joined, kind, condition);
                JoinClause rebuilt = new JoinClause(join.GetKind(), next, join.GetCondition(), join.GetUsing(), join.GetHint());
                result = new TableRef(result.GetCatalog(), result.GetSchema(), result.GetName(), result.GetAlias(), rebuilt, result.GetNested(), result.GetQuery(), result.GetFunction());
            } else {
                join = new JoinClause(kind, joined, condition);
                result = new TableRef(result.GetCatalog(), result.GetSchema(), result.GetName(), result.GetAlias(), join, result.GetNested(), result.GetQuery(), result.GetFunction());
            }
            return result;
        }

        /// <summary>
        /// Pulls one join condition per adjacent pair of tables out of where[0]. Entry i joins
        /// tables i and i+1, so n tables give n-1 entries, and an entry is null when WHERE links
        /// that pair by no comparison. where[0] is updated in place and ends up holding only what
        /// was not extracted. At least one table is required, since the array length is the table
        /// count minus one.
        /// </summary>
        private static global::BinaryExpression[] ExtractJoinConditions(JoinBase[] where, Collection<TableRef> tables) {
            global::BinaryExpression[] conditions = new global::BinaryExpression[tables.Size() - 1];
            for (int i = 0; i + 1 < tables.Size(); i++) {
                conditions[i] = ExtractJoinCondition(where, tables.GetAt(i), tables.GetAt(i + 1));
            }
            return conditions;
        }

        /// <summary>
        /// Finds and detaches the first comparison that NormalizeHelper.ReferencesBoth ties to both
        /// tables. Only AND trees are searched, left branch before right, and a branch is entered
        /// only when the whole branch references both tables. After recursing with where[0] set to
        /// that branch, the other branch is re-attached with AND, or stands alone if the branch was
        /// used up. For (a.id = b.id) AND (a.x &gt; 5), the result is a.id = b.id and where[0]
        /// becomes a.x &gt; 5.
        /// </summary>
        private static global::BinaryExpression ExtractJoinCondition(JoinBase[] where, TableRef left, TableRef right) {
            global::BinaryExpression result = null;
            bool related = false;
            JoinBase condition = where[0];
            // A null WHERE, an OR node or a node of any other type yields null and leaves where[0]
            // as it was.
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                if (logical.GetOperator() == LogicalKind.And) {
                    TableSource leftPart = logical.GetLeft();
                    TableSource rightPart = logical.GetRight();
                    if (leftPart is JoinBase) {
                        related = NormalizeHelper.ReferencesBoth((JoinBase)leftPart, left, right);
                    }
                    if (related) {
                        where[0] = (JoinBase)leftPart;
                        result = ExtractJoinCondition(where, left, right);
                        if (where[0] != null) {
                            where[0] = new LogicalExpression(where[0], LogicalKind.And, rightPart);
                        } else {
                            where[0] = (JoinBase)rightPart;
                        }
                        return result;
                    }
                    if (rightPart is JoinBase) {
                        related = NormalizeHelper.ReferencesBoth((JoinBase)rightPart, left, right);
                    }
                    if (related) {
                        where[0] = (JoinBase)rightPart;
                        result = ExtractJoinCondition(where, left, right);
                        if (where[0] != null) {
                            where[0] = new LogicalExpression(leftPart, LogicalKind.And, where[0]);
                        } else {
                            where[0] = (JoinBase)leftPart;
                        }
                        return result;
                    }
                    where[0] = condition;
                }
            } else if (condition is global::BinaryExpression) {
                // A lone comparison is taken whole when it references both tables, and where[0]
                // becomes null so the caller can see nothing is left.
                related = NormalizeHelper.ReferencesBoth(condition, left, right);
                if (related) {
                    result = (global::BinaryExpression)condition;
                    where[0] = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Moves non-join comparisons out of inner-join ON clauses into WHERE, then qualifies
        /// unqualified column references with the main table's alias. The rule runs only when every
        /// join of the statement is inner and NormalizeHelper.IsSimpleJoin rejects the main table's
        /// join; otherwise the statement is returned as given.
        /// </summary>
        private static SourceNode2 MoveInnerJoinConditions(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            TableRef table = select.GetTable();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            Collection<JoinClause> joins = select.GetJoins();
            bool allInner = true;
            if (joins != null) {
                foreach (JoinClause join in joins) {
                    if (join.GetKind() != JoinKind.Inner) {
                        allInner = false;
                        break;
                    }
                }
            }
            if (!allInner) {
                return statement;
            }
            // A null main table also ends the rule here, before MoveJoinConditions would read its
            // join.
            if (table == null || NormalizeHelper.IsSimpleJoin(table.GetJoin())) {
                return statement;
            }
            // One-element arrays act as in/out parameters: MoveJoinConditions replaces both the
            // table chain and the WHERE condition through them.
            TableRef[] tableRef = new TableRef[1];
            tableRef[0] = table;
            JoinBase[] whereRef = new JoinBase[1];
            whereRef[0] = where;
            MoveJoinConditions(tableRef, whereRef);
            // Qualification uses a TableRef built from the main table's alias alone. With a single
            // non-derived entry in the list, FindTable accepts it for every unqualified column.
            // The select list is qualified in place, while ORDER BY, GROUP BY, HAVING and WHERE
            // get rebuilt copies.
            TableRef alias = new TableRef(table.GetAlias());
            Collection<TableRef> aliases = new Collection<TableRef>();
            aliases.Add(alias);
            QualifyColumns(aliases, columns);
            orderBy = QualifyOrderBy(orderBy, aliases);
            groupBy = QualifyGroupBy(groupBy, aliases);
            having = QualifyCondition(aliases, having);
            where = QualifyCondition(aliases, whereRef[0]);
            SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, statement.IsRollup(), tableRef[0], parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
            result.SetTag(statement.GetTag());
            return result;
        }

        /// <summary>
        /// Converts right joins to left joins in each FROM entry whose chain or nested groups
        /// contain one. Each such entry is first made left-deep by FlattenJoinChain, so
        /// ConvertRightJoins meets the right join at the top. The converted entry is written back
        /// into the FROM collection in place. A new statement is built only when some entry
        /// changed.
        /// </summary>
        private static SourceNode2 NormalizeRightJoins(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            Collection<TableRef> tables = select.GetTables();
            bool changed = false;
            for (int i = 0; i < tables.Size(); i++) {
                TableRef table = tables.GetAt(i);
                if (HasRightJoin(table)) {
                    changed = true;
                    TableRef flattened = FlattenJoinChain(table);
                    TableRef converted = ConvertRightJoins(flattened);
                    tables.SetAt(i, converted);
                }
            }
            if (changed) {
                SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, statement.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
                result.SetTag(statement.GetTag());
                return result;
            }
            return statement;
        }

        /// <summary>
        /// Flattens nested join groups in each FROM entry. An entry that is itself a nested group
        /// is always flattened first. If NormalizeHelper.IsNestedJoin still reports nesting, the
        /// entry is flattened again when NormalizeHelper.CanFlatten allows; otherwise the rule
        /// throws, and ApplyRules records the error. Entries are replaced in place, and a new
        /// statement is built only when something changed.
        /// </summary>
        private static SourceNode2 NormalizeNestedJoins(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            Collection<TableRef> tables = select.GetTables();
            bool changed = false;
            for (int i = 0; i < tables.Size(); i++) {
                TableRef table = tables.GetAt(i);
                TableRef flattened;
                if (table.IsNested()) {
                    flattened = FlattenNestedJoin(table);
                    tables.SetAt(i, flattened);
                    changed = true;
                    table = flattened;
                }
                if (NormalizeHelper.IsNestedJoin(table)) {
                    bool flattenable = NormalizeHelper.CanFlatten(table);
                    if (flattenable) {
                        flattened = FlattenNestedJoin(table);
                        tables.SetAt(i, flattened);
                        changed = true;
                    } else {
                        ThrowNotSupported("normalizeNestedJoin", statement);
                    }
                }
            }
            if (changed) {
                SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, statement.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
                result.SetTag(statement.GetTag());
                return result;
            }
            return statement;
        }

        /// <summary>
        /// Rebuilds a join chain in left-deep form. It starts from the first table, unwrapped if it
        /// is a nested group and copied without its join otherwise. Each joined table is then
        /// stripped of its onward join and appended; before each append, a result that already has
        /// a join is wrapped in an unnamed nested group. A RIGHT JOIN B RIGHT JOIN C becomes (A
        /// RIGHT JOIN B) RIGHT JOIN C. A null table, or one without a join, is returned as is.
        /// </summary>
        private static TableRef FlattenJoinChain(TableRef table) {
            if (!(table != null && table.GetJoin() != null)) {
                return table;
            }
            TableRef result;
            if (table.IsNested()) {
                result = table.GetNested();
            } else if (table.IsQuery()) {
                result = new TableRef(table.GetQuery(), table.GetAlias());
            } else {
                result = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
            }
            JoinClause join = table.GetJoin();
            do {
                TableRef joined = join.GetTable();
                // The joined table keeps its nested group, query and function but loses its onward
                // join, which the loop follows instead. Through AppendJoin, only each link's kind
                // and condition reach the new chain.
                TableRef single = new TableRef(joined.GetCatalog(), joined.GetSchema(), joined.GetName(), joined.GetAlias(), null, joined.GetNested(), joined.GetQuery(), joined.GetFunction());
                if (result.HasJoin()) {
                    result = new TableRef((string)null, result);
                }
                result = AppendJoin(result, single, join.GetKind(), join.GetCondition());
                join = joined.GetJoin();
            } while (join != null);
            return result;
        }

        /// <summary>
        /// Replaces nested groups with a flat chain. A nested group is unwrapped recursively to
        /// find its base, and any other table is copied without join or nested group. When
        /// NormalizeHelper.CanFlatten accepts the table, its first join and the joins
        /// IdentifierParser.CollectJoins gathers from the first joined table onward are appended in
        /// order. Each of those joined tables is unwrapped and stripped of its own join; otherwise
        /// only the table's own join is appended unchanged.
        /// </summary>
        private static TableRef FlattenNestedJoin(TableRef table) {
            TableRef result;
            if (table.IsNested()) {
                TableRef nested = table.GetNested();
                result = FlattenNestedJoin(nested);
            } else {
                result = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, null, table.GetQuery(), table.GetFunction());
            }
            bool flattenable = NormalizeHelper.CanFlatten(table);
            if (flattenable) {
                Collection<JoinClause> joins = new Collection<JoinClause>();
                if (table.HasJoin()) {
                    joins.Add(table.GetJoin());
                    IdentifierParser.CollectJoins(joins, table.GetJoin().GetTable());
                }
                for (int i = 0; i < joins.Size(); i++) {
                    JoinClause join = joins.GetAt(i);
                    TableRef joined = join.GetTable();
                    // Any depth of nesting around a joined table is peeled off, so the appended
                    // table is the innermost one.
                    while (joined.IsNested()) {
                        joined = joined.GetNested();
                    }
                    TableRef single = new TableRef(joined.GetCatalog(), joined.GetSchema(), joined.GetName(), joined.GetAlias(), null, null, joined.GetQuery(), joined.GetFunction());
                    result = AppendJoin(result, single, join.GetKind(), join.GetCondition());
                }
            } else {
                JoinClause join = table.GetJoin();
                result = AppendJoin(result, join.GetTable(), join.GetKind(), join.GetCondition());
            }
            return result;
        }

        /// <summary>
        /// Converts A RIGHT JOIN B ON c into B LEFT JOIN A ON c. The condition, USING list and hint
        /// are kept. Only the join directly on this table is converted, after recursing into a
        /// nested group; a nested group joined by another kind of join is converted too. Joins
        /// further down the chain are not reached here.
        /// </summary>
        private static TableRef ConvertRightJoins(TableRef table) {
            // A null table, or one with neither a join nor a nested group, has nothing to convert.
            if (!(table != null && (table.HasJoin() || table.IsNested()))) {
                return table;
            }
            // The nested content is converted first. The outer TableRef is rebuilt only when that
            // produced a new object, so an unchanged group keeps its identity.
            if (table.IsNested()) {
                TableRef nested = table.GetNested();
                TableRef converted = ConvertRightJoins(nested);
                if (!ReferenceEquals(nested, converted)) {
                    table = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), converted, table.GetQuery(), table.GetFunction());
                }
            }
            if (table.GetJoin() != null) {
                JoinClause join = table.GetJoin();
                if (join.GetKind() == JoinKind.Right) {
                    TableRef joined = join.GetTable();
                    // A nested group on the right side is converted before it becomes the new left
                    // side.
                    if (joined.IsNested()) {
                        joined = ConvertRightJoins(joined);
                    }
                    TableRef newLeft = joined;
                    // The old left side becomes the right side of the new LEFT JOIN. A nested
                    // group is rewrapped without a name, a derived table keeps its query, name and
                    // alias, a function keeps its function, and a plain table is copied without
                    // its join. (A RIGHT JOIN B) RIGHT JOIN C first turns the inner group into B
                    // LEFT JOIN A, then yields C LEFT JOIN (B LEFT JOIN A).
                    if (table.IsNested()) {
                        TableRef nested = table.GetNested();
                        joined = new TableRef((string)null, nested);
                    } else if (table.IsQuery()) {
                        joined = new TableRef(table.GetQuery(), table.GetName(), table.GetAlias());
                    } else if (table.IsFunction()) {
                        joined = new TableRef(table.GetFunction());
                    } else {
                        joined = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, table.GetNested(), table.GetQuery(), table.GetFunction());
                    }
                    join = new JoinClause(JoinKind.Left, joined, join.GetCondition(), join.GetUsing(), join.GetHint());
                    // The new left side takes the old right table's identity with its join
                    // replaced. In chains coming from FlattenJoinChain, that right table carries
                    // no join of its own.
                    table = new TableRef(newLeft.GetCatalog(), newLeft.GetSchema(), newLeft.GetName(), newLeft.GetAlias(), join, newLeft.GetNested(), newLeft.GetQuery(), newLeft.GetFunction());
                } else if (join.GetTable().IsNested()) {
                    TableRef converted = ConvertRightJoins(join.GetTable());
                    if (!ReferenceEquals(join.GetTable(), converted)) {
                        join = new JoinClause(join.GetKind(), converted, join.GetCondition(), join.GetUsing(), join.GetHint());
                        table = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNested(), table.GetQuery(), table.GetFunction());
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Searches the nested group first and then the join chain, returning true at the first
        /// join of kind Right. A null table, or one with neither a join nor a nested group, gives
        /// false.
        /// </summary>
        private static bool HasRightJoin(TableRef table) {
            bool result = false;
            if (table != null && (table.HasJoin() || table.IsNested())) {
                if (table.IsNested()) {
                    result = HasRightJoin(table.GetNested());
                }
                if (!result && table.HasJoin()) {
                    JoinClause join = table.GetJoin();
                    if (join.GetKind() == JoinKind.Right) {
                        result = true;
                    } else {
                        result = HasRightJoin(join.GetTable());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new ORDER BY collection in which only unqualified column expressions go
        /// through QualifyColumn, keeping their direction, null ordering and collation. All other
        /// items are the original objects.
        /// </summary>
        private static Collection<FilterNode> QualifyOrderBy(Collection<FilterNode> orderBy, Collection<TableRef> tables) {
            Collection<FilterNode> result = new Collection<FilterNode>();
            foreach (FilterNode item in orderBy) {
                TableSource expression = item.GetExpression();
                if (expression is ColumnDefinition) {
                    ColumnDefinition column = (ColumnDefinition)item.GetExpression();
                    if (column.GetTable() == null) {
                        column = QualifyColumn(tables, column);
                        result.Add(new FilterNode(column, item.GetDirection(), item.GetNulls(), item.GetCollation()));
                    } else {
                        result.Add(item);
                    }
                } else {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Does for GROUP BY what QualifyOrderBy does for ORDER BY: only unqualified
        /// ColumnDefinition items go through QualifyColumn, the rest are reused, and the input
        /// collection is not changed.
        /// </summary>
        private static Collection<TableSource> QualifyGroupBy(Collection<TableSource> groupBy, Collection<TableRef> tables) {
            Collection<TableSource> result = new Collection<TableSource>();
            foreach (TableSource item in groupBy) {
                if (item is ColumnDefinition) {
                    ColumnDefinition column = (ColumnDefinition)item;
                    if (column.GetTable() == null) {
                        result.Add(QualifyColumn(tables, column));
                    } else {
                        result.Add(item);
                    }
                } else {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Moves non-join comparisons from ON clauses into WHERE; tables[0] carries the chain and
        /// conditions[0] the WHERE. conditions[0] is cleared first, so SplitCondition collects only
        /// moved comparisons there, and the original WHERE is put back in front at the end. If
        /// NormalizeHelper.IsJoinCondition accepts a.id = b.id but neither b.x = 1 nor their AND, A
        /// JOIN B ON a.id = b.id AND b.x = 1 WHERE w becomes A JOIN B ON a.id = b.id WHERE w AND
        /// b.x = 1.
        /// </summary>
        private static void MoveJoinConditions(TableRef[] tables, JoinBase[] conditions) {
            TableRef first = tables[0];
            TableRef result = tables[0];
            JoinBase where = conditions[0];
            conditions[0] = null;
            TableRef current = first;
            ObjectPool<TableRef> chain = new ObjectPool<TableRef>();
            JoinClause join = current.GetJoin();
            // Each link is copied with its possibly reduced ON clause, but the copy still points
            // at the original next table. The loop follows the original chain, and the pass below
            // repairs the pointers.
            while (join != null) {
                JoinBase condition = join.GetCondition();
                bool isJoinCondition = NormalizeHelper.IsJoinCondition(condition);
                if (!isJoinCondition) {
                    JoinBase[] conditionRef = new JoinBase[1];
                    conditionRef[0] = condition;
                    SplitCondition(conditionRef, conditions);
                    join = new JoinClause(join.GetKind(), join.GetTable(), conditionRef[0], join.GetUsing(), join.GetHint());
                }
                current = new TableRef(current.GetCatalog(), current.GetSchema(), current.GetName(), current.GetAlias(), join, current.GetNested(), current.GetQuery(), current.GetFunction());
                chain.Add(current);
                current = join.GetTable();
                join = current.GetJoin();
            }
            if (chain.Size() > 0) {
                result = chain.GetAt(0);
                // Re-links the copies from the end. On the first step, next is the last copy;
                // afterwards it is the copy just rebuilt, so each link ends up pointing at the
                // rebuilt next link. For copies [A', B'] of A JOIN B JOIN C, B' keeps its join to
                // the original C and A' is rebuilt to join B'. The last table is never copied,
                // since it has no join.
                for (int i = chain.Size() - 1; i >= 1; i--) {
                    TableRef next = i == chain.Size() - 1 ? chain.GetAt(i) : result;
                    TableRef previous = chain.GetAt(i - 1);
                    JoinClause previousJoin = previous.GetJoin();
                    previous = new TableRef(previous.GetCatalog(), previous.GetSchema(), previous.GetName(), previous.GetAlias(), new JoinClause(previousJoin.GetKind(), next, previousJoin.GetCondition(), previousJoin.GetUsing(), previousJoin.GetHint()), previous.GetNested(), previous.GetQuery(), previous.GetFunction());
                    result = previous;
                }
            }
            // Moved comparisons are ANDed after the original WHERE. Without an original WHERE they
            // become the WHERE alone, and with nothing moved the original WHERE is restored.
            tables[0] = result;
            if (where != null) {
                if (conditions[0] != null) {
                    conditions[0] = new LogicalExpression(where, LogicalKind.And, conditions[0]);
                } else {
                    conditions[0] = where;
                }
            }
        }

        /// <summary>
        /// Splits a condition into join parts, left in conditions[0], and other comparisons,
        /// appended with AND to extracted[0]. When every part moves, conditions[0] becomes null.
        /// Only AND nodes are split; an OR node is left whole, since splitting it would change its
        /// meaning.
        /// </summary>
        private static void SplitCondition(JoinBase[] conditions, JoinBase[] extracted) {
            JoinBase condition = conditions[0];
            JoinBase remaining = conditions[0];
            JoinBase moved = extracted[0];
            JoinBase result = extracted[0];
            if (condition is LogicalExpression && ((LogicalExpression)condition).GetOperator() == LogicalKind.And) {
                LogicalExpression logical = (LogicalExpression)conditions[0];
                JoinBase left = (JoinBase)logical.GetLeft();
                JoinBase[] leftRef = new JoinBase[1];
                leftRef[0] = left;
                bool leftSplit = false;
                bool rightSplit = false;
                // Each side is split only when it is not itself a join condition; a side that is
                // one stays untouched. The left side is handled first, so its moved comparisons
                // enter extracted[0] before those of the right side.
                if (!NormalizeHelper.IsJoinCondition(left)) {
                    SplitCondition(leftRef, extracted);
                    leftSplit = true;
                }
                JoinBase right = (JoinBase)logical.GetRight();
                JoinBase[] rightRef = new JoinBase[1];
                rightRef[0] = right;
                if (!NormalizeHelper.IsJoinCondition(right)) {
                    SplitCondition(rightRef, extracted);
                    rightSplit = true;
                }
                // When neither side was split, remaining stays the original AND node.
                if (leftSplit || rightSplit) {
                    if (leftRef[0] != null && rightRef[0] != null) {
                        remaining = new LogicalExpression(leftRef[0], logical.GetOperator(), rightRef[0]);
                        result = extracted[0];
                    } else if (leftRef[0] != null) {
                        remaining = leftRef[0];
                        result = extracted[0];
                    } else if (rightRef[0] != null) {
                        remaining = rightRef[0];
                        result = extracted[0];
                    } else {
                        remaining = null;
                        result = extracted[0];
                    }
                }
            } else if (condition is global::BinaryExpression) {
                // A lone comparison that is not a join condition moves entirely: conditions[0]
                // becomes null, and the comparison is ANDed after what extracted[0] held on entry.
                // If extracted[0] is b.x = 1, moving b.y = 2 gives (b.x = 1) AND (b.y = 2).
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                if (!NormalizeHelper.IsJoinCondition(comparison)) {
                    remaining = null;
                    if (result != null) {
                        result = new LogicalExpression(moved, LogicalKind.And, comparison);
                    } else {
                        result = comparison;
                    }
                }
            }
            conditions[0] = remaining;
            extracted[0] = result;
        }

        /// <summary>
        /// Turns a FROM list into one explicit join chain of the given kind when
        /// NormalizeHelper.IsJoinQuery accepts the statement. Derived tables in the list are
        /// normalized recursively first. For Inner, WHERE must contain join conditions according to
        /// NormalizeHelper.HasJoinConditions, or the rule throws. Other kinds need no conditions,
        /// and every link then gets null.
        /// </summary>
        private static SourceNode2 NormalizeImplicitJoins(SourceNode2 statement, JoinKind kind) {
            if (NormalizeHelper.IsJoinQuery(statement)) {
                SelectStatement select = (SelectStatement)statement;
                Collection<ColumnDefinition> columns = select.GetColumns();
                JoinBase having = select.GetHaving();
                JoinBase where = select.GetWhere();
                Collection<FilterNode> orderBy = select.GetOrderBy();
                Collection<TableSource> groupBy = select.GetGroupBy();
                Collection<TableRef> tables = select.GetTables();
                Collection<BindingExpression> parameters = select.GetParameters();
                bool hinted = select.IsHinted();
                TableSource limit = select.GetLimit();
                TableSource offset = select.GetOffset();
                Collection<TableRef> entries = select.GetTables();
                for (int i = 0; i < entries.Size(); i++) {
                    TableRef entry = entries.GetAt(i);
                    if (entry.IsQuery()) {
                        SourceNode2 query = NormalizeImplicitJoins(entry.GetQuery(), kind);
                        entry = new TableRef(entry.GetCatalog(), entry.GetSchema(), entry.GetName(), entry.GetAlias(), entry.GetJoin(), null, query, entry.GetFunction());
                        entries.SetAt(i, entry);
                    }
                }
                bool hasConditions = false;
                if (kind == JoinKind.Inner) {
                    hasConditions = NormalizeHelper.HasJoinConditions(where, tables);
                }
                bool supported = kind == JoinKind.Inner && hasConditions || kind != JoinKind.Inner;
                if (!supported) {
                    ThrowNotSupported("normalizeImplicitJoin", statement);
                }
                global::BinaryExpression[] conditions = null;
                if (hasConditions) {
                    JoinBase[] whereRef = new JoinBase[1];
                    whereRef[0] = where;
                    conditions = ExtractJoinConditions(whereRef, tables);
                    where = whereRef[0];
                }
                // The chain is built right to left. result starts as the last table, and each
                // earlier table receives the result appended as its join, with that pair's
                // condition. For FROM A, B, C with conditions [AB, BC], the steps give B JOIN C ON
                // BC and then A JOIN B ON AB JOIN C ON BC.
                TableRef result = select.GetTables().GetAt(select.GetTables().Size() - 1);
                if (result.IsQuery()) {
                    result = new TableRef(NormalizeImplicitJoins(result.GetQuery(), kind), result.GetName(), result.GetAlias());
                }
                for (int i = tables.Size() - 1; i >= 1; i--) {
                    TableRef previous = tables.GetAt(i - 1);
                    if (previous.IsQuery()) {
                        previous = new TableRef(NormalizeImplicitJoins(previous.GetQuery(), kind), previous.GetName(), previous.GetAlias());
                    }
                    // For Left, Right or Full kinds, a result that already has joins is wrapped in
                    // an unnamed nested group, so the new join applies to the whole group.
                    bool outer = kind == JoinKind.Left || kind == JoinKind.Right || kind == JoinKind.Full;
                    if (result.HasJoin() && outer) {
                        result = new TableRef((string)null, result);
                    }
                    result = AppendJoin(previous, result, kind, conditions == null ? null : conditions[i - 1]);
                }
                SelectStatement normalized = new SelectStatement(columns, having, where, orderBy, groupBy, select.IsRollup(), result, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
                normalized.SetTag(select.GetTag());
                return normalized;
            } else if (statement is SelectStatement && HasQueryTable(statement.GetTable())) {
                SelectStatement select = (SelectStatement)statement;
                TableRef table = select.GetTable();
                if (table.IsQuery()) {
                    SourceNode2 query = table.GetQuery();
                    SourceNode2 normalized = NormalizeImplicitJoins(query, kind);
                    table = new TableRef(null, null, table.GetName(), table.GetAlias(), table.GetJoin(), null, normalized, null);
                }
                // The table is written back onto the same statement, in place, rather than into a
                // new one.
                statement.SetTable(table);
                return statement;
            }
            return statement;
        }

        /// <summary>
        /// Turns a chain of inner joins into the same right-to-left chain that
        /// NormalizeImplicitJoins builds, taking each link's condition from WHERE. The statement is
        /// returned unchanged when any join is of another kind or joins a nested group. It is also
        /// returned unchanged when WHERE holds no join conditions for the collected tables.
        /// </summary>
        private static SourceNode2 NormalizeCommaJoins(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            bool allInner = true;
            Collection<JoinClause> joins = statement.GetJoins();
            Collection<TableRef> tables = new Collection<TableRef>();
            TableRef table = statement.GetTable();
            // The main table and every joined table are copied without join or nested group,
            // giving the flat list that WHERE conditions are matched against.
            tables.Add(new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, null, table.GetQuery(), table.GetFunction()));
            foreach (JoinClause join in joins) {
                if (!(join.GetKind() == JoinKind.Inner && !join.GetTable().IsNested())) {
                    allInner = false;
                    break;
                }
                TableRef joined = join.GetTable();
                tables.Add(new TableRef(joined.GetCatalog(), joined.GetSchema(), joined.GetName(), joined.GetAlias(), null, null, joined.GetQuery(), joined.GetFunction()));
            }
            if (!allInner) {
                return statement;
            }
            // Without WHERE conditions linking the collected tables, no condition can be placed on
            // the links, so the statement stays as it is.
            bool hasConditions = NormalizeHelper.HasJoinConditions(statement.GetWhere(), tables);
            if (!hasConditions) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            global::BinaryExpression[] conditions = null;
            if (hasConditions) {
                JoinBase[] whereRef = new JoinBase[1];
                whereRef[0] = where;
                conditions = ExtractJoinConditions(whereRef, tables);
                where = whereRef[0];
            }
            TableRef result = tables.GetAt(tables.Size() - 1);
            // Derived tables at either end of each step are normalized with Inner before they are
            // joined.
            if (result.IsQuery()) {
                result = new TableRef(NormalizeImplicitJoins(result.GetQuery(), JoinKind.Inner), result.GetName(), result.GetAlias());
            }
            for (int i = tables.Size() - 1; i >= 1; i--) {
                TableRef previous = tables.GetAt(i - 1);
                if (previous.IsQuery()) {
                    previous = new TableRef(NormalizeImplicitJoins(previous.GetQuery(), JoinKind.Inner), previous.GetName(), previous.GetAlias());
                }
                result = AppendJoin(previous, result, JoinKind.Inner, conditions == null ? null : conditions[i - 1]);
            }
            SelectStatement normalized = new SelectStatement(columns, having, where, orderBy, groupBy, select.IsRollup(), result, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
            normalized.SetTag(select.GetTag());
            return normalized;
        }

        /// <summary>
        /// Points every qualified column reference in the select list, WHERE, HAVING, GROUP BY and
        /// ORDER BY at the TableRef that FindTable picks among all tables from
        /// NormalizeHelper.GetAllTables. Join conditions along each FROM entry are resolved the
        /// same way. All results are stored back on the same statement, which is returned.
        /// </summary>
        private static SourceNode2 ResolveTableAliases(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<TableRef> tables = select.GetTables();
            Collection<TableRef> allTables = NormalizeHelper.GetAllTables(statement);
            columns = ResolveColumnAliases(columns, allTables);
            where = ResolveConditionAliases(where, allTables);
            having = ResolveConditionAliases(having, allTables);
            groupBy = ResolveGroupByAliases(groupBy, allTables);
            orderBy = ResolveOrderByAliases(orderBy, allTables);
            // Derived tables are resolved recursively before their entry's join conditions. The
            // recursive result is ignored, which works because ResolveTableAliases changes the
            // derived query in place.
            for (int i = 0; i < tables.Size(); i++) {
                TableRef table = tables.GetAt(i);
                if (table.IsQuery()) {
                    ResolveTableAliases(table.GetQuery());
                }
                table = ResolveJoinAliases(table, allTables);
                tables.SetAt(i, table);
            }
            statement.SetColumns(columns);
            statement.SetWhere(where);
            select.SetHaving(having);
            select.SetTables(tables);
            select.SetGroupBy(groupBy, statement.IsRollup());
            statement.SetOrderBy(orderBy);
            return statement;
        }

        /// <summary>
        /// Pushes NOT operators down in WHERE only; HAVING passes through as it is. A new statement
        /// is built every time, even when WHERE contains no NOT.
        /// </summary>
        private static SourceNode2 RemoveNot(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<TableRef> tables = select.GetTables();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            where = PushDownNot(where);
            SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, select.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
            result.SetTag(statement.GetTag());
            return result;
        }

        /// <summary>
        /// Puts the column first in WHERE comparisons between a bound value and a column, mirroring
        /// the operator. HAVING is not touched, and a new statement is always built.
        /// </summary>
        private static SourceNode2 SwapOperands(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<TableRef> tables = select.GetTables();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            where = PutColumnsFirst(where);
            SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, select.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
            result.SetTag(statement.GetTag());
            return result;
        }

        /// <summary>
        /// Simplifies WHERE and HAVING through SimplifyCondition. A null result removes that clause
        /// from the rebuilt statement.
        /// </summary>
        private static SourceNode2 SimplifyConstantConditions(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<TableRef> tables = select.GetTables();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            bool changed = false;
            JoinBase newWhere = (JoinBase)SimplifyCondition(where);
            // Change is detected by reference. An AND or OR whose two sides both survive is
            // rebuilt as a new node, so it counts as changed.
            if (!ReferenceEquals(newWhere, where)) {
                changed = true;
            }
            JoinBase newHaving = (JoinBase)SimplifyCondition(having);
            if (!ReferenceEquals(newHaving, having)) {
                changed = true;
            }
            if (changed) {
                SelectStatement result = new SelectStatement(columns, newHaving, newWhere, orderBy, groupBy, select.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
                result.SetTag(statement.GetTag());
                return result;
            }
            return statement;
        }

        /// <summary>
        /// Simplifies a condition tree using operands that report IsNullable, whose GetNullValue is
        /// read as a boolean. A null return means the condition is dropped. In an AND, such an
        /// operand read with GetBool(true) is dropped when true, and the other side is simplified;
        /// when false, the whole AND is dropped. In an OR, read with GetBool(false), a true operand
        /// drops the whole OR, and a false one leaves the other side simplified.
        /// </summary>
        private static TableSource SimplifyCondition(TableSource condition) {
            TableSource result = condition;
            SqlValue value;
            bool isTrue;
            TableSource simplifiedLeft, simplifiedRight;
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                TableSource left = logical.GetLeft();
                TableSource right = logical.GetRight();
                if (logical.GetOperator() == LogicalKind.And) {
                    if (left.IsNullable()) {
                        value = left.GetNullValue();
                        isTrue = value.GetBool(true);
                        if (isTrue) {
                            result = SimplifyCondition(right);
                        } else {
                            result = null;
                        }
                    } else if (right.IsNullable()) {
                        value = right.GetNullValue();
                        isTrue = value.GetBool(true);
                        if (isTrue) {
                            result = SimplifyCondition(left);
                        } else {
                            result = null;
                        }
                    } else {
                        // When neither operand reports IsNullable, both sides are simplified. For
                        // AND, a side that simplifies to null is dropped and the other kept, so a
                        // AND b with b dropped gives a; if both vanish, the AND vanishes.
                        simplifiedLeft = SimplifyCondition(left);
                        simplifiedRight = SimplifyCondition(right);
                        if (!(simplifiedLeft == null || simplifiedRight == null)) {
                            result = new LogicalExpression(simplifiedLeft, LogicalKind.And, simplifiedRight);
                        } else if (simplifiedLeft != null) {
                            result = simplifiedLeft;
                        } else if (simplifiedRight != null) {
                            result = simplifiedRight;
                        } else {
                            result = null;
                        }
                    }
                } else if (logical.GetOperator() == LogicalKind.Or) {
                    if (left.IsNullable()) {
                        value = left.GetNullValue();
                        isTrue = value.GetBool(false);
                        if (isTrue) {
                            result = null;
                        } else {
                            result = SimplifyCondition(right);
                        }
                    } else if (right.IsNullable()) {
                        value = right.GetNullValue();
                        isTrue = value.GetBool(false);
                        if (isTrue) {
                            result = null;
                        } else {
                            result = SimplifyCondition(left);
                        }
                    } else {
                        // For OR, either side simplifying to null drops the whole OR. A new OR is
                        // built only when both sides survive.
                        simplifiedLeft = SimplifyCondition(left);
                        simplifiedRight = SimplifyCondition(right);
                        if (!(simplifiedLeft == null || simplifiedRight == null)) {
                            result = new LogicalExpression(simplifiedLeft, LogicalKind.Or, simplifiedRight);
                        } else if (simplifiedLeft != null) {
                            result = null;
                        } else if (simplifiedRight != null) {
                            result = null;
                        } else {
                            result = null;
                        }
                    }
                }
            } else if (condition is NotExpression) {
                NotExpression not = (NotExpression)condition;
                TableSource operand = not.GetOperand();
                // A NOT over an operand that reports IsNullable becomes a False comparison when
                // the value reads true with GetBool(true), and is dropped otherwise. Any other
                // operand is simplified and rewrapped only if it changed and did not vanish. If it
                // simplified to null, the original NOT is kept.
                if (operand.IsNullable()) {
                    value = operand.GetNullValue();
                    isTrue = value.GetBool(true);
                    if (isTrue) {
                        result = new global::BinaryExpression(null, OperatorKind.False, null);
                    } else {
                        result = null;
                    }
                } else {
                    TableSource simplified = SimplifyCondition(operand);
                    if (!ReferenceEquals(simplified, operand)) {
                        if (simplified != null) {
                            result = new NotExpression(simplified);
                        }
                    }
                }
            } else if (condition is global::BinaryExpression) {
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                // A comparison that itself reports IsNullable is dropped; all other comparisons
                // and node types are kept.
                if (comparison.IsNullable()) {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites comparisons of a BindingExpression against a SourceMapping so the column is on
        /// the left, mirroring the operator. With a bound value 5, 5 &lt; a becomes a &gt; 5 and 5
        /// &gt;= a becomes a &lt;= 5. Equal and NotEqual keep their operator, and other operators
        /// or operand shapes are left unchanged. AND and OR nodes are always rebuilt around their
        /// processed children, while NOT nodes are not entered.
        /// </summary>
        private static JoinBase PutColumnsFirst(JoinBase condition) {
            JoinBase result = condition;
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                TableSource left = logical.GetLeft();
                TableSource right = logical.GetRight();
                if (left is JoinBase) {
                    left = PutColumnsFirst((JoinBase)left);
                }
                if (right is JoinBase) {
                    right = PutColumnsFirst((JoinBase)right);
                }
                result = new LogicalExpression(left, logical.GetOperator(), right);
            } else if (condition is global::BinaryExpression) {
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                if (comparison.GetRight() is SourceMapping && comparison.GetLeft() is BindingExpression) {
                    switch (comparison.GetOperator()) {
                    case OperatorKind.Equal:
                        result = new global::BinaryExpression(comparison.GetRight(), OperatorKind.Equal, comparison.GetLeft());
                        break;
                    case OperatorKind.LessThan:
                        result = new global::BinaryExpression(comparison.GetRight(), OperatorKind.GreaterThan, comparison.GetLeft());
                        break;
                    case OperatorKind.LessOrEqual:
                        result = new global::BinaryExpression(comparison.GetRight(), OperatorKind.GreaterOrEqual, comparison.GetLeft());
                        break;
                    case OperatorKind.GreaterThan:
                        result = new global::BinaryExpression(comparison.GetRight(), OperatorKind.LessThan, comparison.GetLeft());
                        break;
                    case OperatorKind.GreaterOrEqual:
                        result = new global::BinaryExpression(comparison.GetRight(), OperatorKind.LessOrEqual, comparison.GetLeft());
                        break;
                    case OperatorKind.NotEqual:
                        result = new global::BinaryExpression(comparison.GetRight(), OperatorKind.NotEqual, comparison.GetLeft());
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes NOT nodes from an AND/OR tree by replacing each with Negate of its operand, so
        /// NOT (a = 1 OR b &lt; 2) becomes a &lt;&gt; 1 AND b &gt;= 2. AND and OR nodes are rebuilt
        /// around their processed children, and other nodes come back unchanged. A NOT operand must
        /// be a JoinBase for the cast to succeed.
        /// </summary>
        private static JoinBase PushDownNot(JoinBase condition) {
            JoinBase result = condition;
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                TableSource left = logical.GetLeft();
                TableSource right = logical.GetRight();
                if (left is JoinBase) {
                    left = PushDownNot((JoinBase)left);
                }
                if (right is JoinBase) {
                    right = PushDownNot((JoinBase)right);
                }
                result = new LogicalExpression(left, logical.GetOperator(), right);
            } else if (condition is NotExpression) {
                JoinBase operand = (JoinBase)((NotExpression)condition).GetOperand();
                result = Negate(operand);
            }
            return result;
        }

        /// <summary>
        /// Negates a condition. De Morgan's laws are applied to AND and OR, double negation
        /// cancels, and comparison operators are inverted: for example, NOT (a &lt; 5) becomes a
        /// &gt;= 5. The OuterJoin and InnerJoin node types, and the False, IN and EXISTS operators,
        /// have no inverse here and stay wrapped in NOT. A Custom operator uses the inverse stored
        /// on the node. Any other operator stays wrapped in NOT.
        /// </summary>
        private static JoinBase Negate(JoinBase condition) {
            JoinBase result = condition;
            if (condition is OuterJoin) {
                result = new NotExpression(condition);
            } else if (condition is InnerJoin) {
                result = new NotExpression(condition);
            } else if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                TableSource left = logical.GetLeft();
                TableSource right = logical.GetRight();
                LogicalKind kind;
                if (logical.GetOperator() == LogicalKind.And) {
                    kind = LogicalKind.Or;
                } else {
                    kind = LogicalKind.And;
                }
                // Each side is wrapped in NOT and passed back through PushDownNot, so the new NOTs
                // are resolved down to the leaves.
                result = PushDownNot(new LogicalExpression(new NotExpression(left), kind, new NotExpression(right)));
            } else if (condition is NotExpression) {
                // A double negation cancels; an operand that is not a JoinBase keeps the NOT.
                if (((NotExpression)condition).GetOperand() is JoinBase) {
                    result = PushDownNot((JoinBase)((NotExpression)condition).GetOperand());
                } else {
                    result = new NotExpression(condition);
                }
            } else if (condition is global::BinaryExpression) {
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                switch (comparison.GetOperator()) {
                case OperatorKind.Equal:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.NotEqual, comparison.GetRight());
                    break;
                case OperatorKind.LessThan:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.GreaterOrEqual, comparison.GetRight());
                    break;
                case OperatorKind.LessOrEqual:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.GreaterThan, comparison.GetRight());
                    break;
                case OperatorKind.GreaterThan:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.LessOrEqual, comparison.GetRight());
                    break;
                case OperatorKind.GreaterOrEqual:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.LessThan, comparison.GetRight());
                    break;
                case OperatorKind.NotEqual:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.Equal, comparison.GetRight());
                    break;
                case OperatorKind.Like:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.NotLike, comparison.GetRight());
                    break;
                case OperatorKind.NotLike:
                    result = new global::BinaryExpression(comparison.GetLeft(), OperatorKind.Like, comparison.GetRight());
                    break;
                case OperatorKind.False:
                case OperatorKind.In:
                case OperatorKind.Exists:
                    result = new NotExpression(comparison);
                    break;
                case OperatorKind.Custom:
                    result = new global::BinaryExpression(comparison.GetLeft(), comparison.GetInverse(), comparison.GetRight());
                    break;
                default:
                    result = new NotExpression(comparison);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Turns WHERE comparisons against a ColumnReference subquery into an inner join on the
        /// subquery's table, using ConvertSubQueryCriteria. When WHERE changed as an object, it is
        /// qualified with the main table's alias, which may have been renamed. The main table is
        /// written back as the first FROM entry in place, and a new statement is built.
        /// </summary>
        private static SourceNode2 NormalizeCriteriaSubQueries(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            TableRef table = select.GetTable();
            Collection<TableRef> tables = select.GetTables();
            Collection<BindingExpression> parameters = select.GetParameters();
            bool hinted = select.IsHinted();
            TableSource limit = select.GetLimit();
            TableSource offset = select.GetOffset();
            TableRef[] tableRef = new TableRef[1];
            tableRef[0] = table;
            JoinBase[] whereRef = new JoinBase[1];
            whereRef[0] = where;
            ConvertSubQueryCriteria(columns, tableRef, whereRef);
            table = tableRef[0];
            where = whereRef[0];
            if (!ReferenceEquals(where, select.GetWhere())) {
                Collection<TableRef> aliases = new Collection<TableRef>();
                aliases.Add(new TableRef(table.GetAlias()));
                where = QualifyCondition(aliases, where);
            }
            tables.SetAt(0, table);
            SelectStatement result = new SelectStatement(columns, having, where, orderBy, groupBy, select.IsRollup(), tables, parameters, hinted, limit, offset, select.IsDistinct(), statement.GetOptions());
            result.SetTag(statement.GetTag());
            return result;
        }

        /// <summary>
        /// Adds each derived table found in the tree to tables: the table itself, derived tables
        /// along its join chain, and, through recursion, derived tables inside nested groups on
        /// that chain. A tree without any derived table, according to HasQueryTable, is skipped at
        /// once. A null table adds nothing.
        /// </summary>
        private static void CollectQueryTables(TableRef table, Collection<TableRef> tables) {
            if (table == null) {
                return;
            }
            if (HasQueryTable(table)) {
                if (table.IsQuery()) {
                    tables.Add(table);
                }
                if (table.HasJoin()) {
                    JoinClause join = table.GetJoin();
                    TableRef joined;
                    do {
                        joined = join.GetTable();
                        if (joined.IsQuery()) {
                            tables.Add(joined);
                        }
                        if (joined.IsNested()) {
                            CollectQueryTables(joined.GetNested(), tables);
                        }
                        join = joined.GetJoin();
                    } while (joined.HasJoin());
                }
            }
        }

        /// <summary>
        /// Finds the entry of tables that the column belongs to, or null. A derived table matches
        /// by alias, or, for an unqualified column, when NormalizeHelper.FindColumn finds the
        /// column in its select list. Any other table matches by alias, or whenever it is the
        /// list's only entry. A match on a plain table yields a new TableRef of its name and alias,
        /// and a derived match yields a clone. Nested or joined tables that match by alias yield
        /// null.
        /// </summary>
        private static TableRef FindTable(ColumnDefinition column, Collection<TableRef> tables) {
            TableRef result = null;
            string alias = null;
            if (column.GetTable() != null) {
                alias = column.GetTable().GetAlias();
            }
            foreach (TableRef table in tables) {
                bool found = false;
                TableRef match = null;
                if (table.IsQuery()) {
                    if (NameUtil.NamesEqual(table.GetAlias(), alias)) {
                        found = true;
                        match = table;
                    } else if (alias == null) {
                        // An unqualified column is looked up in each derived table's select list
                        // in order, so the first derived table exposing that column wins.
                        ColumnDefinition matched = NormalizeHelper.FindColumn(column, table.GetQuery().GetColumns());
                        if (matched != null) {
                            found = true;
                            match = table;
                        }
                    }
                } else {
                    if (NameUtil.NamesEqual(table.GetAlias(), alias)) {
                        found = true;
                        match = table;
                    } else if (tables.Size() == 1) {
                        found = true;
                        result = table;
                    } else {
                        // A non-derived table whose alias differs is skipped outright.
                        continue;
                    }
                }
                if (found) {
                    if (result == null) {
                        if (IsPlainTable(match)) {
                            result = new TableRef(match.GetName(), match.GetAlias());
                        } else if (match.IsQuery()) {
                            result = (TableRef)match.Clone();
                        }
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Qualifies column references against the derived tables of the FROM list and rebuilds the
        /// main join chain with qualified ON conditions. The rule runs only when some FROM entry
        /// contains a derived table. Every clause is written back onto the same statement, which is
        /// returned.
        /// </summary>
        private static SourceNode2 NormalizeQueryJoins(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            Collection<ColumnDefinition> columns = select.GetColumns();
            JoinBase having = select.GetHaving();
            JoinBase where = select.GetWhere();
            Collection<FilterNode> orderBy = select.GetOrderBy();
            Collection<TableSource> groupBy = select.GetGroupBy();
            Collection<TableRef> tables = select.GetTables();
            if (!AnyQueryTable(tables)) {
                return statement;
            }
            TableRef table = select.GetTable();
            Collection<TableRef> queryTables = new Collection<TableRef>();
            foreach (TableRef entry in tables) {
                CollectQueryTables(entry, queryTables);
            }
            // With several tables, the first unqualified * is removed, and one qualified wildcard
            // per table from NormalizeHelper.GetAllTables is appended at the end of the select
            // list. SELECT *, x over tables a and q therefore becomes SELECT x, a.*, q.*.
            if (statement.HasMultipleTables() && statement.HasWildcard()) {
                WildcardColumn wildcard = null;
                for (int i = 0; i < columns.Size(); i++) {
                    ColumnDefinition column = columns.GetAt(i);
                    if (column is WildcardColumn && column.GetTable() == null) {
                        wildcard = (WildcardColumn)column;
                        break;
                    }
                }
                if (wildcard != null) {
                    columns.Remove(wildcard);
                    Collection<TableRef> allTables = NormalizeHelper.GetAllTables(statement);
                    foreach (TableRef entry in allTables) {
                        columns.Add(new WildcardColumn(new TableRef(entry.GetAlias())));
                    }
                }
            }
            QualifyColumns(queryTables, columns);
            JoinClause join = table.GetJoin();
            // The main table is copied without its join, and every joined table is stripped of its
            // onward join and appended, so the chain is rebuilt link by link with the same kinds.
            TableRef result = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, table.GetNested(), table.GetQuery(), table.GetFunction());
            while (join != null) {
                TableRef joined = join.GetTable();
                if (joined.IsQuery()) {
                    // Derived tables along the chain are normalized in place; the return value is
                    // ignored.
                    NormalizeQueryJoins(joined.GetQuery());
                }
                JoinBase condition = QualifyCondition(queryTables, join.GetCondition());
                TableRef single = new TableRef(joined.GetCatalog(), joined.GetSchema(), joined.GetName(), joined.GetAlias(), null, joined.GetNested(), joined.GetQuery(), joined.GetFunction());
                result = AppendJoin(result, single, join.GetKind(), condition);
                join = joined.GetJoin();
            }
            tables.SetAt(0, result);
            orderBy = QualifyOrderBy(orderBy, queryTables);
            groupBy = QualifyGroupBy(groupBy, queryTables);
            having = QualifyCondition(queryTables, having);
            where = QualifyCondition(queryTables, where);
            select.SetColumns(columns);
            select.SetHaving(having);
            select.SetOrderBy(orderBy);
            select.SetGroupBy(groupBy, select.IsRollup());
            select.SetTables(tables);
            select.SetWhere(where);
            return select;
        }

        /// <summary>
        /// Converts a comparison whose right side is a ColumnReference subquery into an inner join.
        /// For orders o with WHERE cust = (SELECT id FROM customers c WHERE c.active = 1), the main
        /// table becomes o INNER JOIN customers c ON o.cust = c.id, and where[0] becomes c.active =
        /// 1. The subquery must have no aggregate and no GROUP BY, or the rule throws. AND/OR nodes
        /// are handled branch by branch, and all other conditions stay as they are.
        /// </summary>
        private static void ConvertSubQueryCriteria(Collection<ColumnDefinition> columns, TableRef[] tableRef, JoinBase[] where) {
            JoinBase condition = where[0];
            if (condition is OuterJoin || condition is global::BinaryExpression) {
                TableRef table = tableRef[0];
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                if (comparison.GetRight() is ColumnReference) {
                    ColumnReference reference = (ColumnReference)comparison.GetRight();
                    SourceNode2 query = reference.GetQuery();
                    bool simple = !HasAggregate(query.GetColumns()) && query.GetGroupBy().Size() == 0;
                    if (!simple) {
                        ThrowNotSupported("normalizeCriteriaSubQuery", query);
                    }
                    string leftAlias = table.GetAlias();
                    string rightAlias = query.GetTable().GetAlias();
                    // Equal aliases are compared case-sensitively and split by suffix: t and t
                    // become t1 for the main table and t2 for the subquery's table.
                    if (leftAlias.Equals(rightAlias)) {
                        leftAlias += "1";
                        rightAlias += "2";
                    }
                    TableRef joined = new TableRef(query.GetTable().GetCatalog(), query.GetTable().GetSchema(), query.GetTable().GetName(), rightAlias);
                    TableRef leftTable = new TableRef(table.GetCatalog(), table.GetSchema(), leftAlias, leftAlias);
                    Collection<TableRef> leftTables = new Collection<TableRef>();
                    leftTables.Add(leftTable);
                    TableRef rightTable = new TableRef(joined.GetCatalog(), table.GetSchema(), rightAlias, rightAlias);
                    Collection<TableRef> rightTables = new Collection<TableRef>();
                    rightTables.Add(rightTable);
                    // The join keeps the comparison's operator and inverse. Its right side is the
                    // subquery's first select column, qualified with the subquery's alias.
                    global::BinaryExpression joinCondition = new global::BinaryExpression(QualifyColumn(leftTables, (ColumnDefinition)comparison.GetLeft()), comparison.GetOperator(), comparison.GetInverse(), QualifyColumn(rightTables, query.GetColumns().GetAt(0)));
                    JoinClause join = new JoinClause(JoinKind.Inner, joined, joinCondition);
                    // The main table is rebuilt under the left alias with the new join as its only
                    // join. where[0] is replaced by the subquery's WHERE, qualified with the right
                    // alias, and unqualified select columns are qualified with the left alias in
                    // place.
                    table = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), leftAlias, join, table.GetNested(), table.GetQuery(), table.GetFunction());
                    tableRef[0] = table;
                    where[0] = QualifyCondition(rightTables, query.GetWhere());
                    QualifyColumns(leftTables, columns);
                }
            } else if (condition is LogicalExpression) {
                // Both branches work on the same tableRef, so a second subquery comparison
                // rebuilds the main table produced by the first. When both branches come back
                // null, where[0] is null.
                LogicalExpression logical = (LogicalExpression)condition;
                TableSource left = logical.GetLeft();
                JoinBase[] leftRef = new JoinBase[1];
                leftRef[0] = (JoinBase)left;
                TableSource right = logical.GetRight();
                JoinBase[] rightRef = new JoinBase[1];
                rightRef[0] = (JoinBase)right;
                ConvertSubQueryCriteria(columns, tableRef, leftRef);
                ConvertSubQueryCriteria(columns, tableRef, rightRef);
                // When both sides end up null, where[0] becomes null.
                if (!(leftRef[0] == null || rightRef[0] == null)) {
                    where[0] = new LogicalExpression(leftRef[0], logical.GetOperator(), rightRef[0]);
                } else if (leftRef[0] != null) {
                    where[0] = leftRef[0];
                } else if (rightRef[0] != null) {
                    where[0] = rightRef[0];
                } else {
                    where[0] = null;
                }
            }
        }

        /// <summary>
        /// Qualifies every select column in place through QualifyColumn.
        /// </summary>
        private static void QualifyColumns(Collection<TableRef> tables, Collection<ColumnDefinition> columns) {
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = QualifyColumn(tables, columns.GetAt(i));
                columns.SetAt(i, column);
            }
        }

        /// <summary>
        /// Qualifies unqualified columns in a condition tree through QualifyColumn. An OuterJoin
        /// has only its left column processed, and an InnerJoin is returned as it is. NOT, AND/OR
        /// and comparison nodes are rebuilt around their processed children even when nothing
        /// changed. A null condition comes back as null.
        /// </summary>
        private static JoinBase QualifyCondition(Collection<TableRef> tables, JoinBase condition) {
            JoinBase result = condition;
            if (condition is OuterJoin) {
                OuterJoin outer = (OuterJoin)condition;
                ColumnDefinition left = QualifyColumn(tables, (ColumnDefinition)outer.GetLeft());
                result = new OuterJoin(left, outer.GetPattern(), outer.GetEscape(), outer.GetOperator());
            } else if (condition is InnerJoin) {
                return result;
            } else if (condition is NotExpression) {
                NotExpression not = (NotExpression)condition;
                result = new NotExpression(QualifyCondition(tables, (JoinBase)not.GetOperand()));
            } else if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                TableSource left = logical.GetLeft();
                TableSource right = logical.GetRight();
                if (left is JoinBase) {
                    left = QualifyCondition(tables, (JoinBase)left);
                }
                if (right is JoinBase) {
                    right = QualifyCondition(tables, (JoinBase)right);
                }
                result = new LogicalExpression(left, logical.GetOperator(), right);
            } else if (condition is global::BinaryExpression) {
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                TableSource left = comparison.GetLeft();
                TableSource right = comparison.GetRight();
                ColumnDefinition column;
                if (left is ColumnDefinition) {
                    column = (ColumnDefinition)left;
                    if (column.GetTable() == null) {
                        left = QualifyColumn(tables, column);
                    }
                }
                if (right is ColumnDefinition) {
                    column = (ColumnDefinition)right;
                    if (column.GetTable() == null) {
                        right = QualifyColumn(tables, column);
                    }
                }
                result = new global::BinaryExpression(left, comparison.GetOperator(), comparison.GetInverse(), right);
            }
            return result;
        }

        /// <summary>
        /// Qualifies one column. An unqualified SourceMapping or wildcard gets the table FindTable
        /// picks, keeping its name and alias, and stays unchanged when none is found. Function
        /// arguments are qualified in place inside the function's own argument collection, and the
        /// same function object is returned. A NestedColumn is rebuilt around its qualified
        /// operands.
        /// </summary>
        private static ColumnDefinition QualifyColumn(Collection<TableRef> tables, ColumnDefinition column) {
            ColumnDefinition result = column;
            if (column is SourceMapping) {
                if (column.GetTable() == null) {
                    TableRef table = FindTable(column, tables);
                    if (table != null) {
                        if (column is WildcardColumn) {
                            result = new WildcardColumn(table);
                        } else {
                            SourceMapping mapping = (SourceMapping)column;
                            result = mapping.HasAlias() ? new SourceMapping(table, mapping.GetName(), mapping.GetAlias()) : new SourceMapping(table, mapping.GetName());
                        }
                    }
                }
            } else if (column is ColumnExpression2) {
                ColumnExpression2 function = (ColumnExpression2)column;
                for (int i = 0; i < function.GetArguments().Size(); i++) {
                    TableSource argument = function.GetArguments().GetAt(i);
                    if (argument is ColumnDefinition) {
                        argument = QualifyColumn(tables, (ColumnDefinition)argument);
                        function.GetArguments().SetAt(i, argument);
                    }
                }
            } else if (column is NestedColumn) {
                NestedColumn nested = (NestedColumn)column;
                BinaryExpression2 expression = (BinaryExpression2)nested.GetExpression();
                TableSource left = expression.GetLeft();
                TableSource right = expression.GetRight();
                if (left is ColumnDefinition) {
                    left = QualifyColumn(tables, (ColumnDefinition)left);
                }
                if (right is ColumnDefinition) {
                    right = QualifyColumn(tables, (ColumnDefinition)right);
                }
                result = new NestedColumn(nested.GetAlias(), new BinaryExpression2(expression.GetOperator(), left, right));
            }
            return result;
        }

        /// <summary>
        /// Decides whether a derived table's query can be merged into the outer query. Inner must
        /// be a SelectStatement with at most one FROM entry and no DISTINCT. If inner has joins,
        /// outer must have none. The aggregate mix must fit, and an inner LIMIT must not conflict.
        /// Simple below means no aggregate column and no GROUP BY.
        /// </summary>
        private static bool CanMergeSubQuery(SourceNode2 outer, SourceNode2 inner) {
            bool isSelect = inner is SelectStatement;
            bool simpleWhere = outer.GetWhere() == null || outer.GetWhere() is InnerJoin;
            bool innerWithoutJoins = !HasJoinClauses(inner);
            bool outerWithoutJoins = !outer.GetTable().HasJoin();
            bool joinsAllowed = innerWithoutJoins ? true : outerWithoutJoins;
            bool outerSimple = !HasAggregate(outer.GetColumns()) && 0 == outer.GetGroupBy().Size();
            bool innerSimple = !HasAggregate(inner.GetColumns()) && 0 == inner.GetGroupBy().Size();
            bool compatible = false;
            bool singleTable = true;
            bool hasLimit = inner.GetLimit() != null;
            // An inner LIMIT blocks merging when the outer has a wildcard or is not simple, such
            // as an outer aggregate over an inner query with a LIMIT.
            bool limitConflict = hasLimit && (outer.HasWildcard() || !outerSimple);
            bool distinct = inner.IsDistinct();
            if (inner is SelectStatement) {
                singleTable = ((SelectStatement)inner).GetTables().Size() <= 1;
            }
            // Both simple always fits. A non-simple inner under a simple outer fits only when the
            // outer has no joins and its WHERE is null or an InnerJoin. A simple inner under a
            // non-simple outer fits. Two non-simple queries, such as an outer aggregate over an
            // inner GROUP BY, do not.
            if (outerSimple && innerSimple) {
                compatible = true;
            } else if (outerSimple) {
                if (outerWithoutJoins && simpleWhere) {
                    compatible = true;
                }
            } else if (innerSimple) {
                compatible = true;
            }
            return isSelect && joinsAllowed && compatible && singleTable && !limitConflict && !distinct;
        }

        /// <summary>
        /// A statement that NormalizeHelper.IsTableless accepts is replaced by a new
        /// SelectStatement carrying only its columns. Otherwise, each function RelationChecker
        /// treats as an aggregate, other than SUM, COUNT and COUNT_BIG (compared unquoted and
        /// case-insensitively), is checked. If its first argument is a BindingExpression, it is
        /// replaced in place by an AggregateColumn with the function's alias and that argument.
        /// </summary>
        private static SourceNode2 NormalizeAggregateLiterals(SourceNode2 statement) {
            if (NormalizeHelper.IsTableless(statement)) {
                SelectStatement select = new SelectStatement((DialectOptions)null);
                select.SetColumns(statement.GetColumns());
                return select;
            }
            Collection<ColumnDefinition> columns = statement.GetColumns();
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                if (column is ColumnExpression2) {
                    ColumnExpression2 function = (ColumnExpression2)column;
                    string name = function.GetName();
                    bool isSumOrCount = NameUtil.EqualsIgnoreCase("SUM", NameUtil.Unquote(name)) || NameUtil.EqualsIgnoreCase("COUNT", NameUtil.Unquote(name)) || NameUtil.EqualsIgnoreCase("COUNT_BIG", NameUtil.Unquote(name));
                    if (isSumOrCount) {
                        continue;
                    }
                    if (!RelationChecker.IsAggregate(name)) {
                        continue;
                    }
                    if (!(function.GetArguments().GetAt(0) is BindingExpression)) {
                        continue;
                    }
                    columns.SetAt(i, new AggregateColumn(function.GetAlias(), (BindingExpression)function.GetArguments().GetAt(0)));
                }
            }
            return statement;
        }

        /// <summary>
        /// Merges derived tables into the statement. A derived main table is merged by
        /// MergeSubQuery when CanMergeSubQuery allows, otherwise the rule throws. Then, if the
        /// first joined table's tree holds a derived table, MergeJoinedSubQueries merges along the
        /// chain, provided that joined table is not a nested group and its query has no joins.
        /// Otherwise the rule throws.
        /// </summary>
        private static SourceNode2 NormalizeTableQueries(SourceNode2 statement) {
            if (!(statement is SelectStatement)) {
                return statement;
            }
            SelectStatement select = (SelectStatement)statement;
            bool mergeable;
            if (HasQueryTable(statement.GetTable())) {
                if (statement.GetTable().IsQuery()) {
                    SourceNode2 query = statement.GetTable().GetQuery();
                    mergeable = CanMergeSubQuery(statement, query);
                    if (mergeable) {
                        select = MergeSubQuery((SelectStatement)statement, statement.GetTable());
                    } else {
                        ThrowNotSupported("normalizeTableExprWithQuery", statement);
                    }
                }
                bool joinedQuery = HasJoinClauses(statement) && HasQueryTable(statement.GetTable().GetJoin().GetTable());
                if (joinedQuery) {
                    TableRef joined = statement.GetTable().GetJoin().GetTable();
                    mergeable = !HasJoinClauses(joined.GetQuery()) && !joined.IsNested();
                    if (mergeable) {
                        TableRef table = select.GetTable();
                        TableRef[] tableRef = new TableRef[1];
                        tableRef[0] = table;
                        select = MergeJoinedSubQueries(select, tableRef);
                    } else {
                        ThrowNotSupported("normalizeTableExprWithQuery", statement);
                    }
                }
            }
            return select;
        }

        /// <summary>
        /// True when the table is a derived table, when its nested group holds one at any depth, or
        /// when any table along its join chain does, searched recursively. Null gives false.
        /// </summary>
        private static bool HasQueryTable(TableRef table) {
            bool result = false;
            if (table == null) {
                return result;
            }
            if (table.GetQuery() != null) {
                result = true;
            } else if (table.GetNested() != null) {
                result = HasQueryTable(table.GetNested());
            }
            if (!result) {
                JoinClause join = table.GetJoin();
                while (join != null) {
                    TableRef joined = join.GetTable();
                    if (HasQueryTable(joined)) {
                        result = true;
                        break;
                    }
                    join = joined.GetJoin();
                }
            }
            return result;
        }

        private static bool AnyQueryTable(Collection<TableRef> tables) {
            bool result = false;
            foreach (TableRef table in tables) {
                if (HasQueryTable(table)) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the tighter of an outer and an inner LIMIT. When both are BindingExpressions, each
        /// is read with GetInt(-1) and the smaller wins, so outer 100 and inner 10 give the inner.
        /// A value read as -1 wins against any non-negative one. A non-binding inner keeps the
        /// outer, and a binding inner replaces a non-binding or null outer.
        /// </summary>
        private static TableSource MinLimit(TableSource outer, TableSource inner) {
            TableSource result = outer;
            if (inner is BindingExpression) {
                if (outer is BindingExpression) {
                    int outerLimit = outer.GetNullValue().GetInt(-1);
                    int innerLimit = inner.GetNullValue().GetInt(-1);
                    if (innerLimit < outerLimit) {
                        result = inner;
                    }
                } else {
                    result = inner;
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves column aliases in join conditions along a table's chain and inside its nested
        /// groups, rebuilding each TableRef on the way. Plain tables, and derived or function
        /// tables without a join, come back as given.
        /// </summary>
        private static TableRef ResolveJoinAliases(TableRef table, Collection<TableRef> tables) {
            TableRef result = table;
            bool plain = IsPlainTable(table);
            if (!plain) {
                if (table.IsNested()) {
                    TableRef nested = ResolveJoinAliases(table.GetNested(), tables);
                    table = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), nested, table.GetQuery(), table.GetFunction());
                    result = table;
                }
                if (table.HasJoin()) {
                    JoinClause join = table.GetJoin();
                    JoinBase condition = ResolveConditionAliases(join.GetCondition(), tables);
                    TableRef joined = ResolveJoinAliases(join.GetTable(), tables);
                    join = new JoinClause(join.GetKind(), joined, condition, join.GetUsing(), join.GetHint());
                    result = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNested(), table.GetQuery(), table.GetFunction());
                }
            }
            return result;
        }

        /// <summary>
        /// Merges one derived table's query into the outer statement and returns the merged
        /// statement, or the input statement itself when merging turns out impossible. The subquery
        /// is first normalized and its aliases resolved. Outer columns are then expanded against
        /// it, and WHERE, HAVING, ORDER BY, GROUP BY and LIMIT are combined. Finally, the FROM part
        /// is taken from the subquery.
        /// </summary>
        private static SelectStatement MergeSubQuery(SelectStatement statement, TableRef table) {
            Collection<ColumnDefinition> columns = statement.GetColumns();
            JoinBase having = statement.GetHaving();
            JoinBase where = statement.GetWhere();
            Collection<FilterNode> orderBy = statement.GetOrderBy();
            Collection<TableSource> groupBy = statement.GetGroupBy();
            bool hinted = statement.IsHinted();
            TableSource limit = statement.GetLimit();
            TableSource offset = statement.GetOffset();
            Collection<BindingExpression> parameters = statement.GetParameters();
            TableRef mainTable = statement.GetTable();
            SourceNode2 query = table.GetQuery();
            SourceNode2 normalized = query;
            SelectStatement result;
            // A tableless subquery gets a table named NO_TABLE_QUERY_TABLE if it has none, so the
            // later steps that read the subquery's table alias find a table.
            if (NormalizeHelper.IsTableless(query)) {
                if (null == query.GetTable()) {
                    query.SetTable(new TableRef("NO_TABLE_QUERY_TABLE"));
                }
            } else {
                // Derived tables inside the subquery are merged first. A failure there is ignored
                // and the subquery is kept as it was, and CanMergeSubQuery is then checked again
                // on whichever version is kept.
                try {
                    normalized = NormalizeTableQueries(query);
                } catch (Exception) {
                }
                if (!CanMergeSubQuery(statement, normalized)) {
                    return statement;
                }
            }
            // Aliases on the subquery are resolved in place, and subColumns is read afterwards so
            // it reflects the resolved tables. When the subquery object changed, the derived table
            // is rebuilt around the new one with the same name and alias.
            normalized = ResolveTableAliases(normalized);
            Collection<ColumnDefinition> subColumns = normalized.GetColumns();
            if (!ReferenceEquals(query, normalized)) {
                table = new TableRef(normalized, table.GetName(), table.GetAlias());
            }
            columns = ExpandSubQueryColumns(columns, table);
            // When the subquery has joins, ColumnAliasResolver maps outer references through the
            // derived table's unquoted alias to the subquery's columns. It works on the statement
            // in place, so the expanded columns are set on the statement first and every clause is
            // read back afterwards.
            if (HasJoins(normalized)) {
                TypedHashtable<string, Collection<ColumnDefinition>> aliases = new TypedHashtable<string, Collection<ColumnDefinition>>();
                string key = NameUtil.Unquote(table.GetAlias());
                aliases.Replace(key, subColumns);
                ColumnAliasResolver resolver = new ColumnAliasResolver(aliases);
                statement.SetColumns(columns);
                CommandText command = new CommandText((string)null, statement, SqlTypeCode.Select);
                resolver.Apply(command);
                columns = statement.GetColumns();
                where = statement.GetWhere();
                having = statement.GetHaving();
                orderBy = statement.GetOrderBy();
                groupBy = statement.GetGroupBy();
            }
            // A subquery that has WHERE, ORDER BY or GROUP BY but no joins has its columns
            // qualified by TableQualifier, built from the outer main table's alias, before those
            // clauses are moved out.
            bool plainQuery = normalized.GetWhere() == null && normalized.GetOrderBy().Size() <= 0 && !(normalized.GetGroupBy().Size() > 0);
            if (!plainQuery) {
                if (!HasJoinClauses(normalized)) {
                    TableQualifier qualifier = new TableQualifier(new TableRef(mainTable.GetAlias(), mainTable.GetAlias()));
                    qualifier.Apply(new CommandText((string)null, normalized, SqlTypeCode.Select));
                }
            }
            // Outer WHERE references are rewritten to the subquery's columns, and the subquery's
            // WHERE is ANDed after them: outer x < 5 over inner WHERE a > 0 gives the rewritten x
            // < 5 AND a > 0. HAVING is combined the same way, with a clone of the outer HAVING in
            // front.
            Collection<ColumnDefinition> subQueryColumns = GetSubQueryColumns(table);
            where = RewriteCondition(where, subQueryColumns);
            where = CombineAnd(where, normalized.GetWhere());
            having = CombineHaving(having, ((SelectStatement)normalized).GetHaving());
            ColumnDefinition rewritten;
            // Outer ORDER BY and GROUP BY column items are rewritten in place and replaced only
            // when RewriteColumn returns a different object. The subquery's items are then
            // appended after them.
            for (int i = 0; i < orderBy.Size(); i++) {
                FilterNode item = orderBy.GetAt(i);
                TableSource expression = item.GetExpression();
                if (expression is SourceMapping) {
                    rewritten = RewriteColumn((ColumnDefinition)expression, subQueryColumns);
                    if (!ReferenceEquals(rewritten, expression)) {
                        item = new FilterNode(rewritten, item.GetDirection(), item.GetNulls(), item.GetCollation());
                        orderBy.SetAt(i, item);
                    }
                }
            }
            orderBy = AppendOrderBy(orderBy, normalized.GetOrderBy(), table);
            for (int i = 0; i < groupBy.Size(); i++) {
                TableSource item = groupBy.GetAt(i);
                if (item is SourceMapping) {
                    rewritten = RewriteColumn((ColumnDefinition)item, subQueryColumns);
                    if (!ReferenceEquals(rewritten, item)) {
                        groupBy.SetAt(i, rewritten);
                    }
                }
            }
            groupBy = AppendGroupBy(groupBy, normalized.GetGroupBy());
            // Only the outer OFFSET is kept, while LIMIT becomes the smaller of both through
            // MinLimit.
            limit = MinLimit(limit, normalized.GetLimit());
            // A subquery that is a join query supplies its whole FROM list. When the outer main
            // table has a join of its own, the rule throws instead.
            if (NormalizeHelper.IsJoinQuery(normalized)) {
                bool noJoin = !mainTable.HasJoin();
                if (!noJoin) {
                    ThrowNotSupported("resolveMainTableWithQuery", statement);
                }
                Collection<TableRef> tables = ((SelectStatement)normalized).GetTables();
                result = new SelectStatement(columns, having, where, orderBy, groupBy, statement.IsRollup(), tables, parameters, hinted, limit, offset, statement.IsDistinct(), statement.GetOptions());
                result.SetTag(statement.GetTag());
            } else {
                // Otherwise the main table is kept unless its name starts with NESTED_QUERY, in
                // which case the subquery's table replaces it. Without an outer join, the subquery
                // table keeps its own chain, under the subquery alias when the subquery has joins
                // and the outer alias otherwise. With an outer join, the subquery table's name is
                // used under the outer alias with the outer join, whose condition is rewritten to
                // the subquery's columns.
                TableRef merged = mainTable;
                string name = mainTable.GetName();
                if (name.StartsWith("NESTED_QUERY")) {
                    TableRef subTable = normalized.GetTable();
                    if (mainTable.GetJoin() == null) {
                        string alias = HasJoins(normalized) ? subTable.GetAlias() : mainTable.GetAlias();
                        merged = new TableRef(subTable.GetCatalog(), subTable.GetSchema(), subTable.GetName(), alias, subTable.GetJoin(), subTable.GetNested(), subTable.GetQuery(), mainTable.GetFunction());
                    } else {
                        JoinClause join = mainTable.GetJoin();
                        JoinBase condition = RewriteCondition(join.GetCondition(), subQueryColumns);
                        if (!ReferenceEquals(condition, join.GetCondition())) {
                            join = new JoinClause(join.GetKind(), join.GetTable(), condition, join.GetUsing(), join.GetHint());
                        }
                        merged = new TableRef(subTable.GetCatalog(), subTable.GetSchema(), subTable.GetName(), mainTable.GetAlias(), join, mainTable.GetNested(), null, mainTable.GetFunction());
                    }
                }
                result = new SelectStatement(columns, having, where, orderBy, groupBy, statement.IsRollup(), merged, parameters, hinted, limit, offset, statement.IsDistinct(), statement.GetOptions());
                result.SetTag(statement.GetTag());
            }
            return result;
        }

        /// <summary>
        /// Walks the main join chain and merges each derived joined table into the statement. A
        /// derived table is merged only when CanMergeSubQuery allows and its query has no WHERE;
        /// otherwise the rule throws. Each merged table is replaced in the chain by a plain
        /// TableRef named after the query's source name, under the derived alias, with its ON
        /// condition rewritten to the subquery's columns. Other joined tables are appended without
        /// their onward join. The rebuilt chain is returned through tableRef[0] and inside a new
        /// statement.
        /// </summary>
        private static SelectStatement MergeJoinedSubQueries(SelectStatement statement, TableRef[] tableRef) {
            TableRef table = tableRef[0];
            JoinClause join = table.GetJoin();
            TableRef result = new TableRef(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, null, table.GetQuery(), table.GetFunction());
            while (join != null) {
                TableRef joined = join.GetTable();
                if (joined.IsQuery()) {
                    SourceNode2 query = joined.GetQuery();
                    bool noWhere = null == query.GetWhere();
                    bool mergeable = !CanMergeSubQuery(statement, query) ? false : noWhere;
                    if (mergeable) {
                        statement = MergeSubQuery(statement, joined);
                        TableRef single = new TableRef(joined.GetCatalog(), joined.GetSchema(), query.GetSourceName(), joined.GetAlias());
                        Collection<ColumnDefinition> subQueryColumns = GetSubQueryColumns(joined);
                        JoinBase condition = RewriteCondition(join.GetCondition(), subQueryColumns);
                        result = AppendJoin(result, single, join.GetKind(), condition);
                    } else {
                        ThrowNotSupported("normalizeTableExprWithQuery", statement);
                    }
                } else {
                    TableRef single = new TableRef(joined.GetCatalog(), joined.GetSchema(), joined.GetName(),
                        joined.GetAlias(), null, joined.GetNested(), joined.GetQuery(), joined.GetFunction());
                    result = AppendJoin(result, single, join.GetKind(), join.GetCondition());
                }
                join = joined.GetJoin();
            }
            tableRef[0] = result;
            SelectStatement merged = new SelectStatement(statement.GetColumns(), statement.GetHaving(), statement.GetWhere(), statement.GetOrderBy(), statement.GetGroupBy(), statement.IsRollup(), tableRef[0], statement.GetParameters(), statement.IsHinted(), statement.GetLimit(), statement.GetOffset(), statement.IsDistinct(), statement.GetOptions());
            merged.SetTag(statement.GetTag());
            return merged;
        }

        /// <summary>
        /// Appends the subquery's ORDER BY items to target in place. References to the subquery's
        /// table alias are rewritten to the derived table's alias through TableAliasRewriter, and
        /// an item is rebuilt only when Visit reports a change.
        /// </summary>
        private static Collection<FilterNode> AppendOrderBy(Collection<FilterNode> target, Collection<FilterNode> source, TableRef table) {
            TableRef alias = new TableRef(table.GetQuery().GetTable().GetAlias(), table.GetAlias());
            for (int i = 0; i < source.Size(); i++) {
                FilterNode item = source.GetAt(i);
                ExpressionRewriter rewriter = new TableAliasRewriter(alias);
                if (rewriter.Visit(item.GetExpression())) {
                    TableSource rewritten = rewriter.GetResult();
                    item = new FilterNode(rewritten, item.GetDirection(), item.GetNulls(), item.GetCollation());
                }
                target.Add(item);
            }
            return target;
        }

        /// <summary>
        /// Appends the subquery's GROUP BY items unchanged to target, in place, and returns target.
        /// </summary>
        private static Collection<TableSource> AppendGroupBy(Collection<TableSource> target, Collection<TableSource> source) {
            foreach (TableSource item in source) {
                target.Add(item);
            }
            return target;
        }

        /// <summary>
        /// Resolves each select column through ResolveColumnAlias in place and returns the same
        /// collection.
        /// </summary>
        private static Collection<ColumnDefinition> ResolveColumnAliases(Collection<ColumnDefinition> columns, Collection<TableRef> tables) {
            Collection<ColumnDefinition> result = columns;
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                column = ResolveColumnAlias(column, tables);
                columns.SetAt(i, column);
            }
            return result;
        }

        /// <summary>
        /// Resolves GROUP BY column items in place; non-column items stay at their positions
        /// unchanged.
        /// </summary>
        private static Collection<TableSource> ResolveGroupByAliases(Collection<TableSource> groupBy, Collection<TableRef> tables) {
            Collection<TableSource> result = groupBy;
            for (int i = 0; i < groupBy.Size(); i++) {
                TableSource item = groupBy.GetAt(i);
                if (item is ColumnDefinition) {
                    ColumnDefinition column = (ColumnDefinition)item;
                    column = ResolveColumnAlias(column, tables);
                    groupBy.SetAt(i, column);
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves ORDER BY column items in place. Each such item is rebuilt with its direction,
        /// null ordering and collation even when its column did not change.
        /// </summary>
        private static Collection<FilterNode> ResolveOrderByAliases(Collection<FilterNode> orderBy, Collection<TableRef> tables) {
            Collection<FilterNode> result = orderBy;
            for (int i = 0; i < orderBy.Size(); i++) {
                FilterNode item = orderBy.GetAt(i);
                if (item.GetExpression() is ColumnDefinition) {
                    ColumnDefinition column = (ColumnDefinition)item.GetExpression();
                    column = ResolveColumnAlias(column, tables);
                    item = new FilterNode(column, item.GetDirection(), item.GetNulls(), item.GetCollation());
                    orderBy.SetAt(i, item);
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves column aliases in a condition tree. AND/OR, NOT and comparison nodes are
        /// rebuilt around their resolved children, and InnerJoin nodes are returned as they are. An
        /// OuterJoin has only its left column resolved and is rebuilt only when that side is a
        /// column. Null comes back as null.
        /// </summary>
        private static JoinBase ResolveConditionAliases(JoinBase condition, Collection<TableRef> tables) {
            JoinBase result = condition;
            TableSource left, right;
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                left = logical.GetLeft();
                right = logical.GetRight();
                if (left is JoinBase) {
                    left = ResolveConditionAliases((JoinBase)left, tables);
                }
                if (right is JoinBase) {
                    right = ResolveConditionAliases((JoinBase)right, tables);
                }
                result = new LogicalExpression(left, logical.GetOperator(), right);
            } else if (condition is InnerJoin) {
                return result;
            } else if (condition is NotExpression) {
                NotExpression not = (NotExpression)condition;
                JoinBase operand = ResolveConditionAliases((JoinBase)not.GetOperand(), tables);
                result = new NotExpression(operand);
            } else if (condition is OuterJoin) {
                OuterJoin outer = (OuterJoin)condition;
                left = outer.GetLeft();
                if (left is ColumnDefinition) {
                    ColumnDefinition resolved = ResolveColumnAlias((ColumnDefinition)left, tables);
                    result = new OuterJoin(resolved, outer.GetPattern(), outer.GetEscape(), outer.GetOperator());
                }
            } else if (condition is global::BinaryExpression) {
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                left = comparison.GetLeft();
                right = comparison.GetRight();
                if (left is ColumnDefinition) {
                    left = ResolveColumnAlias((ColumnDefinition)left, tables);
                }
                if (right is ColumnDefinition) {
                    right = ResolveColumnAlias((ColumnDefinition)right, tables);
                }
                result = new global::BinaryExpression(left, comparison.GetOperator(), comparison.GetInverse(), right);
            }
            return result;
        }

        /// <summary>
        /// Rewrites comparison operands to the subquery's columns through RewriteColumn. InnerJoin
        /// and OuterJoin nodes are returned as they are. AND/OR, NOT and comparison nodes are
        /// always rebuilt, so a caller comparing the result by reference, as MergeSubQuery does for
        /// a join condition, sees any such condition as changed.
        /// </summary>
        private static JoinBase RewriteCondition(JoinBase condition, Collection<ColumnDefinition> columns) {
            JoinBase result = condition;
            TableSource left, right;
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                left = logical.GetLeft();
                right = logical.GetRight();
                if (left is JoinBase) {
                    left = RewriteCondition((JoinBase)left, columns);
                }
                if (right is JoinBase) {
                    right = RewriteCondition((JoinBase)right, columns);
                }
                result = new LogicalExpression(left, logical.GetOperator(), right);
            } else if (condition is InnerJoin) {
                return result;
            } else if (condition is NotExpression) {
                NotExpression not = (NotExpression)condition;
                JoinBase operand = RewriteCondition((JoinBase)not.GetOperand(), columns);
                result = new NotExpression(operand);
            } else if (condition is OuterJoin) {
                return result;
            } else if (condition is global::BinaryExpression) {
                global::BinaryExpression comparison = (global::BinaryExpression)condition;
                left = comparison.GetLeft();
                right = comparison.GetRight();
                if (left is ColumnDefinition) {
                    left = RewriteColumn((ColumnDefinition)left, columns);
                }
                if (right is ColumnDefinition) {
                    right = RewriteColumn((ColumnDefinition)right, columns);
                }
                result = new global::BinaryExpression(left, comparison.GetOperator(), comparison.GetInverse(), right);
            }
            return result;
        }

        /// <summary>
        /// True when statement is not null and GetJoins returns a non-empty collection.
        /// </summary>
        private static bool HasJoins(SourceNode2 statement) {
            bool result = statement != null && statement.GetJoins().Size() > 0;
            return result;
        }

        /// <summary>
        /// Returns the subquery's select columns, with references to the subquery table's alias
        /// rewritten to the derived table's alias through TableAliasRewriter. When the subquery has
        /// a wildcard, columns are copied without rewriting, and a null rewriter result keeps the
        /// original column.
        /// </summary>
        private static Collection<ColumnDefinition> GetSubQueryColumns(TableRef table) {
            Collection<ColumnDefinition> result = new Collection<ColumnDefinition>();
            Collection<ColumnDefinition> columns = table.GetQuery().GetColumns();
            foreach (ColumnDefinition column in columns) {
                ColumnDefinition mapped = column;
                if (!table.GetQuery().HasWildcard()) {
                    TableRef alias = new TableRef(table.GetQuery().GetTable().GetAlias(), table.GetAlias());
                    ExpressionRewriter rewriter = new TableAliasRewriter(alias);
                    rewriter.Visit(column);
                    ColumnDefinition rewritten = (ColumnDefinition)rewriter.GetResult();
                    if (rewritten != null) {
                        mapped = rewritten;
                    }
                }
                result.Add(mapped);
            }
            return result;
        }

        /// <summary>
        /// ANDs two conditions while ignoring null ones: both null gives null, and one null gives
        /// the other.
        /// </summary>
        private static JoinBase CombineAnd(JoinBase first, JoinBase second) {
            JoinBase result = first;
            if (!(first == null || second == null)) {
                result = new LogicalExpression(first, LogicalKind.And, second);
            } else if (first != null) {
                result = first;
            } else if (second != null) {
                result = second;
            }
            return result;
        }

        /// <summary>
        /// ANDs a clone of the outer HAVING with the subquery's HAVING. With no subquery HAVING the
        /// outer one is returned as it is, and with no outer one the subquery's is returned.
        /// </summary>
        private static JoinBase CombineHaving(JoinBase first, JoinBase second) {
            JoinBase result = first;
            if (second != null) {
                if (first != null) {
                    result = new LogicalExpression((TableSource)first.Clone(), LogicalKind.And, second);
                } else {
                    result = second;
                }
            }
            return result;
        }

        /// <summary>
        /// Expands outer select columns that refer to the derived table, either by its alias
        /// (unquoted, compared with NameUtil.NamesEqual) or by being unqualified. A wildcard
        /// becomes one entry per subquery column. Function columns are taken as they are; each
        /// other column is placed in a one-column SELECT wrapped as a derived table under the outer
        /// table's name and alias, and ColumnQualifier runs the wildcard against it. Other matching
        /// columns go through ColumnQualifier with the derived table, and columns qualified with
        /// another alias are kept.
        /// </summary>
        private static Collection<ColumnDefinition> ExpandSubQueryColumns(Collection<ColumnDefinition> columns, TableRef table) {
            Collection<ColumnDefinition> result = new Collection<ColumnDefinition>();
            for (int i = 0; i < columns.Size(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                Collection<ColumnDefinition> source = new Collection<ColumnDefinition>();
                bool matches = false;
                ColumnQualifier qualifier;
                if (column.GetTable() != null) {
                    string alias = NameUtil.Unquote(column.GetTable().GetAlias());
                    if (NameUtil.NamesEqual(alias, table.GetAlias())) {
                        source = table.GetQuery().GetColumns();
                        matches = true;
                    }
                } else {
                    source = table.GetQuery().GetColumns();
                    matches = true;
                }
                if (matches) {
                    if (column is WildcardColumn) {
                        foreach (ColumnDefinition subColumn in source) {
                            if (subColumn is ColumnExpression2) {
                                result.Add(subColumn);
                            } else {
                                Collection<ColumnDefinition> single = new Collection<ColumnDefinition>();
                                single.Add(subColumn);
                                TableRef subTable;
                                // A subquery column without a table is given the subquery's main
                                // table name and alias, so the wrapper SELECT always has a FROM
                                // table.
                                if (subColumn.GetTable() != null) {
                                    subTable = subColumn.GetTable();
                                } else {
                                    TableRef queryTable = table.GetQuery().GetTable();
                                    subTable = new TableRef(queryTable.GetName(), queryTable.GetAlias());
                                }
                                SelectStatement wrapper = new SelectStatement(single, null, null, new Collection<FilterNode>(), new Collection<TableSource>(), false, subTable, new Collection<BindingExpression>(), false, null, null, false, null);
                                TableRef wrapped = new TableRef(null, null, table.GetName(), table.GetAlias(), null, null, wrapper, null);
                                qualifier = new ColumnQualifier(wrapped);
                                qualifier.Visit(column);
                                result.Add((ColumnDefinition)qualifier.GetResult());
                            }
                        }
                    } else {
                        qualifier = new ColumnQualifier(table);
                        qualifier.Visit(column);
                        column = (ColumnDefinition)qualifier.GetResult();
                        result.Add(column);
                    }
                } else {
                    result.Add(column);
                }
            }
            return result;
        }

        /// <summary>
        /// A table is plain when it is not derived, not a nested group and has no join; a function
        /// table can be plain.
        /// </summary>
        private static bool IsPlainTable(TableRef table) {
            bool result = !table.IsQuery() && !table.IsNested() && !table.HasJoin();
            return result;
        }

        /// <summary>
        /// Re-points a qualified SourceMapping or wildcard at the TableRef that FindTable picks,
        /// keeping its name and alias; an unqualified one is left alone. It is rebuilt only when
        /// FindTable returns something other than the very object the column already points at.
        /// SourceMapping arguments of a function are resolved in place inside the function, and a
        /// NestedColumn is rebuilt around its resolved operands.
        /// </summary>
        private static ColumnDefinition ResolveColumnAlias(ColumnDefinition column, Collection<TableRef> tables) {
            ColumnDefinition result = column;
            if (column is SourceMapping && column.GetTable() != null) {
                TableRef original = column.GetTable();
                TableRef resolved = FindTable(column, tables);
                if (!(resolved == null || ReferenceEquals(resolved, original))) {
                    TableRef table = resolved;
                    if (column is WildcardColumn) {
                        result = new WildcardColumn(table);
                    } else {
                        result = column.HasAlias() ? new SourceMapping(table, column.GetName(), column.GetAlias()) : new SourceMapping(table, column.GetName());
                    }
                }
            } else if (column is ColumnExpression2) {
                ColumnExpression2 function = (ColumnExpression2)column;
                for (int i = 0; i < function.GetArguments().Size(); i++) {
                    TableSource argument = function.GetArguments().GetAt(i);
                    if (argument is SourceMapping) {
                        argument = ResolveColumnAlias((ColumnDefinition)argument, tables);
                        function.GetArguments().SetAt(i, argument);
                    }
                }
            } else if (column is NestedColumn) {
                NestedColumn nested = (NestedColumn)column;
                BinaryExpression2 expression = (BinaryExpression2)nested.GetExpression();
                TableSource left = expression.GetLeft();
                TableSource right = expression.GetRight();
                if (left is ColumnDefinition) {
                    left = ResolveColumnAlias((ColumnDefinition)left, tables);
                }
                if (right is ColumnDefinition) {
                    right = ResolveColumnAlias((ColumnDefinition)right, tables);
                }
                result = new NestedColumn(nested.GetAlias(), new BinaryExpression2(expression.GetOperator(), left, right));
            }
            return result;
        }

        /// <summary>
        /// A statement is normalizable only with at least one column and a non-null main table.
        /// </summary>
        private static bool IsNormalizable(CacheScope statement) {
            bool result = true;
            if (statement.GetColumns().Size() == 0) {
                result = false;
            }
            if (statement.GetTable() == null) {
                result = false;
            }
            return result;
        }

        private static bool HasJoinClauses(SourceNode2 statement) {
            bool result = statement != null && statement.GetJoins().Size() > 0;
            return result;
        }

        /// <summary>
        /// True when any select column passes HasSubQuery; the first hit ends the scan, and an
        /// empty list gives false.
        /// </summary>
        private static bool HasAggregate(Collection<ColumnDefinition> columns) {
            bool result = false;
            foreach (ColumnDefinition column in columns) {
                bool aggregate = HasSubQuery(column);
                if (aggregate) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True for a function that RelationChecker.IsAggregate accepts, unless it has exactly one
        /// argument and that argument is a BindingExpression. For other functions it is true when
        /// some argument is such a function at any depth. If RelationChecker accepts MAX but not
        /// UPPER, UPPER(MAX(x)) gives true and MAX over a single bound value gives false. A
        /// non-function source gives false.
        /// </summary>
        protected internal static bool HasSubQuery(TableSource source) {
            bool result = false;
            if (source is ColumnExpression2) {
                ColumnExpression2 function = (ColumnExpression2)source;
                Collection<TableSource> arguments = function.GetArguments();
                bool isAggregate = RelationChecker.IsAggregate(function.GetName());
                if (!isAggregate) {
                    foreach (TableSource argument in arguments) {
                        if (HasSubQuery(argument)) {
                            result = true;
                            break;
                        }
                    }
                } else {
                    bool constantArgument = false;
                    if (1 == arguments.Size() && arguments.GetAt(0) is BindingExpression) {
                        constantArgument = true;
                    }
                    if (!constantArgument) {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Throws the error ErrorFactory2 builds for the given code, with the statement rendered
        /// through a dialect made from the statement's options, or through the default dialect when
        /// it has none. ApplyRules catches the error, so the refused rule is recorded and the next
        /// rule runs. Inside MergeSubQuery's own call to NormalizeTableQueries, the error is
        /// swallowed.
        /// </summary>
        private static void ThrowNotSupported(string code, CacheScope statement) {
            DialectOptions options = statement.GetOptions();
            SqlDialect2 dialect;
            if (null != options) {
                dialect = SqlDialect2.CreateWithMapper(statement.GetOptions());
            } else {
                dialect = SqlDialect2.CreateDefault();
            }
            string message = "Normalization is not supported for the SQL statement '{0}'.";
            object[] args = new object[1];
            args[0] = dialect.BuildTableReference(statement);
            throw ErrorFactory2.Create(code, message, args);
        }

        /// <summary>
        /// Lists the enabled rules in the order ApplyRules will run them. Only one implicit-join
        /// rule is chosen, with natural over straight over cross over inner, so options enabling
        /// both natural and inner give only ImplicitJoinNatural. Order matters: RightJoins and
        /// NestedJoins rework the join chain before TableQueries merges derived tables, and
        /// TableAliases runs last, over the output of every other rule.
        /// </summary>
        private static ItemList<NormalizationRule> GetRules(QueryOptions options) {
            ItemList<NormalizationRule> rules = new ItemList<NormalizationRule>();
            if (options.UseNaturalJoins()) {
                rules.Add(NormalizationRule.ImplicitJoinNatural);
            } else if (options.UseStraightJoins()) {
                rules.Add(NormalizationRule.ImplicitJoinStraight);
            } else if (options.UseCrossJoins()) {
                rules.Add(NormalizationRule.ImplicitJoinCross);
            } else if (options.UseInnerJoins()) {
                rules.Add(NormalizationRule.ImplicitJoinInner);
            }
            if (options.NormalizeQueryJoins()) {
                rules.Add(NormalizationRule.QueryJoins);
            }
            if (options.NormalizeRightJoins()) {
                rules.Add(NormalizationRule.RightJoins);
            }
            if (options.NormalizeNestedJoins()) {
                rules.Add(NormalizationRule.NestedJoins);
            }
            if (options.NormalizeCommaJoins()) {
                rules.Add(NormalizationRule.CommaJoins);
            }
            if (options.NormalizeTableQueries()) {
                rules.Add(NormalizationRule.TableQueries);
            }
            if (options.NormalizeAggregateLiterals()) {
                rules.Add(NormalizationRule.AggregateLiterals);
            }
            if (options.NormalizeDistinctAggregates()) {
                rules.Add(NormalizationRule.DistinctAggregates);
            }
            if (options.NormalizeCountDistinct()) {
                rules.Add(NormalizationRule.CountDistinct);
            }
            if (options.NormalizeInnerJoinConditions()) {
                rules.Add(NormalizationRule.InnerJoinConditions);
            }
            if (options.NormalizeCriteriaSubQueries()) {
                rules.Add(NormalizationRule.CriteriaSubQueries);
            }
            if (options.RewriteWhere()) {
                rules.Add(NormalizationRule.RewriteWhere);
            }
            if (options.RemoveNot()) {
                rules.Add(NormalizationRule.RemoveNot);
            }
            if (options.SwapOperands()) {
                rules.Add(NormalizationRule.SwapOperands);
            }
            if (options.SimplifyConditions()) {
                rules.Add(NormalizationRule.ConstantConditions);
            }
            if (options.AliasFunctions()) {
                rules.Add(NormalizationRule.FunctionAliases);
            }
            if (options.UniqueColumnAliases()) {
                rules.Add(NormalizationRule.UniqueColumnAliases);
            }
            if (options.RewriteStatement()) {
                rules.Add(NormalizationRule.RewriteStatement);
            }
            if (options.ResolveTableAliases()) {
                rules.Add(NormalizationRule.TableAliases);
            }
            return rules;
        }
    }
}
