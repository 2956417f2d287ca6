/*
 * Rewrites CROSS APPLY over table-valued functions into a chain of generated joined items.
 * ResolveDefinition clones the query and hands its primary item to ExpandCrossApply, which first
 * recurses down each item's argument join. For an item with a window it calls NormalizeSources,
 * which qualifies bare column references and fills in alias and STRING_SPLIT column defaults. Each
 * window source then becomes a generated item with the "_ca1234567890" prefix, whose scope selects
 * one wrapper function call and which is joined with MergeMode.CrossApply. Each ExpandCrossApply
 * call adds entries to the aliases and columnSets stacks with e() and calls Y() on both in its
 * finally block.
 */
using System;
using System.Collections.Generic;

namespace DataProviders {
    internal sealed class CrossApplyRewriter : TempTableBuilder {
        /// <summary>
        /// Recognizes items produced by ExpandCrossApply, whose table names are this prefix
        /// followed by a counter.
        /// </summary>
        public static bool IsGeneratedAlias(Mid item) {
            bool generated = item != null && item.GetTableName() != null && item.GetTableName().StartsWith("_ca1234567890");
            return generated;
        }
        private static Mid NormalizeSources(Mid item, StateStack<string> aliases, StateStack<string[]> columnSets) {
            // Works in two passes: the first walks the window chain through F(), rewriting
            // arguments and recording names; the second takes the sources back out of pending and
            // rebuilds the chain, each new node taking the previously rebuilt one as its next.
            StateStack<TableSource> pending = new StateStack<TableSource>();
            TableSource source = item.GetWindow();
            bool unchanged;
            while (source != null) {
                pending.e(source);
                // Arguments are rewritten before this source's own name is added, so only names
                // already in aliases count; with more than one present, a bare column makes
                // RewriteExpression throw the ambiguity error.
                CrossApplyRewriter.RewriteArguments(source.h(), aliases, columnSets);
                // A source without its own alias is named by its function's r() value.
                aliases.e(TextUtil.K(source.G()) ? source.h().r() : source.G());
                string[] columns = new string[source.N().j()];
                for (int index = 0; index < source.N().j(); index++) {
                    FieldInfo2 field = source.N().P(index);
                    columns[index] = field.k;
                }
                columnSets.e(columns);
                source = source.F();
            }
            bool changed = false;
            TableSource rebuilt = null;
            while (pending.D() > 0) {
                source = pending.Y();
                ExprList<FieldInfo2> fields = source.N();
                // A source is reused only while nothing has been rebuilt yet and it already has an
                // alias and a field list; once one source is rebuilt, every source handled after
                // it is rebuilt too.
                unchanged = !changed && !TextUtil.K(source.G()) && fields.j() != 0;
                if (!unchanged) {
                    string alias = source.G();
                    // STRING_SPLIT given with no fields gets a single added field whose k is
                    // "value", so it still has an output column list.
                    unchanged = fields.j() != 0 || !TextUtil.N(source.h().r(), "STRING_SPLIT");
                    if (!unchanged) {
                        FieldInfo2 valueField = new FieldInfo2();
                        valueField.k = "value";
                        valueField.V = "varchar";
                        valueField.X = "2000";
                        fields.Add(valueField);
                    }
                    rebuilt = new TableSource(source.h(), alias, fields, rebuilt);
                    changed = true;
                } else {
                    rebuilt = source;
                }
                // Y() on both stacks once per source matches the e() calls made in the first pass.
                aliases.Y();
                columnSets.Y();
            }
            // When anything changed, the item is copied with the rebuilt chain as its window;
            // otherwise the original instance is returned.
            Mid result = changed ? Mid.ForQualified(item.GetRawText(), item.GetAliasName(), item.GetTableName()).i(item.GetSchemaName()).N(item.GetArguments()).B(item.GetParent()).K(item.GetSource()).Y(item.GetJoinSpec()).U(rebuilt).G(null).i() : item;
            return result;
        }
        private static void RewriteArguments(FuncCall function, StateStack<string> aliases, StateStack<string[]> columnSets) {
            ExprList<SqlExpr> arguments = function.X();
            // The function's argument list is edited in place; a replaced argument is removed and
            // the new one is inserted at the same index, keeping the order.
            for (int index = 0; index < arguments.j(); index++) {
                SqlExpr argument = arguments.P(index);
                SqlExpr rewritten = CrossApplyRewriter.RewriteExpression(argument, aliases, columnSets);
                bool same = ReferenceEquals(argument, rewritten);
                if (!same) {
                    arguments.RemoveAt(index);
                    arguments.W(index, rewritten);
                }
            }
        }
        private static SqlExpr RewriteExpression(SqlExpr expression, StateStack<string> aliases, StateStack<string[]> columnSets) {
            ColumnRef column;
            string alias;
            Mid source;
            SqlExpr result;
            // Function calls are descended into and edited in place, so they come back as the same
            // object. Only unqualified ColumnRef nodes are replaced; every other expression kind
            // is returned as it is.
            bool notFunction = !(expression is FuncCall);
            if (!notFunction) {
                CrossApplyRewriter.RewriteArguments((FuncCall)expression, aliases, columnSets);
            } else if (!(expression is PseudoColumnNode)) {
                bool notColumn = !(expression is ColumnRef);
                if (!notColumn) {
                    column = (ColumnRef)expression;
                    bool qualified = !(column.Mw() == null);
                    if (!qualified) {
                        // A bare column is qualified only while D() is at most 1; with more names
                        // in scope, ThrowAmbiguousColumn is called instead.
                        bool single = aliases.D() <= 1;
                        if (!single) {
                            QueryBinder.ThrowAmbiguousColumn(column.r(), (Mid)null);
                        }
                        alias = aliases.N(0);
                        source = Mid.ForName(alias).i();
                        column = new ColumnRef(source, column.r(), column.j(), column.Mb(), column.h());
                        expression = column;
                    }
                }
            }
            result = expression;
            return result;
        }
        public CrossApplyRewriter(IDocumentSource source, IConnectionPool pool) : base(source, pool) {
        }
        private static Mid ExpandCrossApply(Mid item, SqlDialect dialect, ExprList<Literal> parameters, System.Collections.Generic.HashSet<string> aliasNames, StateStack<string> aliases, StateStack<string[]> columnSets) {
            // The item's schema name stands for it when IsRenamed holds, otherwise its table name
            // is used; a "*" column set is added alongside it.
            aliases.e(item.IsRenamed() ? item.GetSchemaName() : item.GetTableName());
            StateStack<string[]> columnStack = columnSets;
            string[] allColumns = new string[1];
            allColumns[0] = "*";
            columnStack.e(allColumns);
            try {
                JoinNode join = item.GetArguments();
                bool present = join != null;
                if (present) {
                    // The argument join's right-hand item is expanded first, so APPLY clauses
                    // deeper in the join chain are rewritten before this item's own window.
                    Mid expanded = CrossApplyRewriter.ExpandCrossApply(join.h(), dialect, parameters, aliasNames, aliases, columnSets);
                    present = expanded != null;
                    if (present) {
                        join = new JoinNode(join.e(), expanded, join.j(), join.U(), join.i());
                        if (!item.HasWindow()) {
                            // When this item has no window but the join below it was rewritten,
                            // the item is copied with the new join and every other part kept.
                            return Mid.ForQualified(item.GetRawText(), item.GetAliasName(), item.GetTableName()).i(item.GetSchemaName()).N(join).B(item.GetParent()).K(item.GetSource()).Y(item.GetJoinSpec()).U(item.GetWindow()).i();
                        }
                    }
                }
                if (!item.HasWindow()) {
                    // Neither this item nor anything under its join had an APPLY window, so there
                    // is nothing to rewrite.
                    return null;
                }
                // join may already hold the rewritten argument join from above, and it becomes the
                // tail of the generated chain.
                item = CrossApplyRewriter.NormalizeSources((Mid)item.GetObject(), aliases, columnSets);
                int counter = 1;
                StateStack<TableSource> sources = new StateStack<TableSource>();
                TableSource source = item.GetWindow();
                while (source != null) {
                    sources.e(source);
                    source = source.F();
                }
                int sourceCount = sources.D();
                while (sources.D() > 0) {
                    source = sources.Y();
                    ExprList<SqlExpr> arguments = new ExprList<SqlExpr>();
                    FuncCall function = (FuncCall)source.h().Mk();
                    string alias = source.G();
                    string functionName;
                    bool hasAlias = !TextUtil.K(alias);
                    if (!hasAlias) {
                        // An alias may be left out only when the window holds a single source;
                        // otherwise this throws.
                        bool single = sourceCount <= 1;
                        if (!single) {
                            throw new System.Exception("Table-valued function '" + function.r() + "' in CROSS APPLY clause requires an alias"
                                );
                        }
                    } else {
                        aliasNames.Add(alias.ToLower());
                    }
                    ExprList<FieldInfo2> fields = source.N();
                    bool noFields = fields.j() <= 0;
                    if (!noFields) {
                        // With a field list, the wrapper call gets, in order: OUTPARNUM with the
                        // field count, then P1..Pn with each field's k (prefixed by "alias." when
                        // there is an alias), then INPARNUM with the original argument count, then
                        // copies of the original arguments, and last CA with the query text. For
                        // alias s, fields a and b, and f(x), that is OUTPARNUM 2, P1 "s.a", P2
                        // "s.b", INPARNUM 1, x, then CA.
                        arguments.Add(new VariableRef("OUTPARNUM", new Literal(new LiteralFactory(11, (object)fields.j(), (MHK)null))));
                        for (int index = 0; index < fields.j(); index++) {
                            FieldInfo2 field = fields.P(index);
                            string columnName = TextUtil.K(alias) ? field.k : alias + "." + field.k;
                            arguments.Add(new VariableRef("P" + (index + 1), new Literal(new LiteralFactory(LiteralType.String, columnName))));
                        }
                        arguments.Add(new VariableRef("INPARNUM", new Literal(new LiteralFactory(11, (object)function.X().j(), (MHK)null))));
                        using (ExprEnumerator<SqlExpr> argumentEnumerator = function.X().Y()) {
                            while (argumentEnumerator.MoveNext()) {
                                SqlExpr argument = argumentEnumerator.Current;
                                arguments.Add((SqlExpr)argument.Mk());
                            }
                        }
                        // The definition is built with no following source, so the query text
                        // covers only this function.
                        TableSource definition = new TableSource(source.h(), source.G(), source.N(), null);
                        string query = ColumnNamer.Y().OO(definition);
                        bool built = query != null;
                        if (!built) {
                            throw new System.Exception(CrossApplyQuery.CrossApplyError);
                        }
                        arguments.Add(new VariableRef("CA", new Literal(new LiteralFactory(LiteralType.String, query))));
                        functionName = CrossApplyQuery.TableValueMarker;
                    } else {
                        // Without a field list, a function for which EW.i holds is refused; any
                        // other function is passed whole as the single argument of MKs.d.
                        bool plain = !EW.i(function.r());
                        if (!plain) {
                            throw new System.Exception("Cross apply table valued function '" + function.r() + "' should be used with WITH clause."
                                );
                        }
                        arguments.Add(function);
                        functionName = MKs.d;
                    }
                    FuncCall call = new FuncCall(functionName, ((ExprNode)function).j(), arguments);
                    ExprList<ExprNode> columns = new ExprList<ExprNode>();
                    columns.Add(call);
                    // Each generated item gets its own AliasScope, with grouped false and Base
                    // kind, whose only select column is the wrapper call and whose primary item is
                    // "#dummy" under the source's alias.
                    QueryScope scope = new AliasScope(new QueryScope(dialect), false, AliasScope.ScopeKind.Base);
                    scope.O(parameters);
                    scope.SetSources(columns);
                    scope.SetPrimaryItem(Mid.ForName("#dummy").i(alias).i());
                    // The counter gives each generated item in this window a distinct suffix
                    // starting at 1, and the join built so far becomes its arguments, so each step
                    // wraps the previous one.
                    Mid applied = Mid.ForQualified((string)null, (string)null, "_ca1234567890" + counter++).i(alias).N(join).B(null).K(scope).Y(null).U(null).G(null).i();
                    join = new JoinNode(MergeMode.CrossApply, applied, (ValueExpr)null);
                }
                // The returned copy is built without the window, so the APPLY sources now exist
                // only as the generated join chain.
                return Mid.ForQualified(item.GetRawText(), item.GetAliasName(), item.GetTableName()).i(item.GetSchemaName()).N(join).i();
            } finally {
                // Runs on every exit, including the throws above, matching the two e() calls at
                // the top.
                aliases.Y();
                columnSets.Y();
            }
        }
        protected override QueryNode ResolveDefinition(IDocumentSource document) {
            QueryNode query = document.dp().v().X();
            Mid primary;
            System.Collections.Generic.HashSet<string> aliasNames;
            StateStack<string> aliases;
            StateStack<string[]> columnSets;
            Mid expanded;
            QueryNode result;
            bool isScope = query is QueryScope;
            if (!isScope) {
                result = null;
            } else {
                primary = query.GetPrimaryItem();
                aliasNames = new System.Collections.Generic.HashSet<string>();
                aliases = new StateStack<string>();
                columnSets = new StateStack<string[]>();
                // The primary item is read from the original before the clone is made, and only
                // the clone gets the expanded item as its primary.
                query = (QueryNode)query.Clone();
                expanded = CrossApplyRewriter.ExpandCrossApply(primary, ((CommandParameters)query).l(), ((CommandParameters)query).W(), aliasNames, aliases, columnSets);
                isScope = !(expanded == null);
                if (!isScope) {
                    result = null;
                } else {
                    query.SetPrimaryItem(expanded);
                    result = query;
                }
            }
            return result;
        }
        protected override MVq CreateResult(IContextFactory factory, IDocumentSource document, bool flag) {
            // Passes false whatever flag the caller gives.
            MVq result = base.CreateResult(factory, document, false);
            return result;
        }
    }
}
