/*
 * Rewrites a parsed query by running the normalization steps that the settings enable, each step
 * working on the result of the one before. D asks GetSteps for the ordered step list, ApplySteps
 * runs that list, and ApplyStep hands each step to one rewrite method; a step that throws is
 * recorded, and the remaining steps still run. Most rewrites read every clause of a CJZ statement,
 * change one or two clauses and build a new CJZ from the rest. Several helpers pass a table or
 * criteria in a one-element array, so a recursive call can return a replacement together with an
 * updated filter. The error field is the only instance state and reflects the latest D call, which
 * c reports.
 */
using System;
using System.Collections.Generic;

namespace eo160m {
    ///<summary>Rewrites parsed queries by applying the normalization steps that are enabled in the given settings.</summary>
    internal sealed class Cml {
        /// <summary>
        /// Holds the CmF built from the failures of the latest D call, or null when every step of
        /// that call ran without throwing; c returns it unchanged.
        /// </summary>
        private CmF error;

        ///<summary>Apply normalization steps to the specified query.</summary>
        public CoC D(CIW settings, CoC query) {
            // Step failures are gathered in this list instead of being thrown, so one failing step
            // does not stop the steps after it.
            CGr<Exception> errors = new CGr<Exception>();
            CoC result = ApplySteps(settings, query, (IList<Exception>)errors);

            // An error object is created only when at least one step failed; otherwise it is cleared.
            this.error = null;
            if (errors.O() > 0) {
                // The whole list goes into a single CmF together with the string "normalize", so
                // callers get one object however many steps failed.
                this.error = new CmF("normalize", errors);
            }

            // The query is returned even when errors were recorded; it is the output of the last
            // step that did not throw, or the input itself when none succeeded.
            return result;
        }

        ///<summary>Gets any exception occurred during the normalization, otherwise <c>null</c>.</summary>
        public Exception c() {
            return this.error;
        }

        ///<summary>Applies every enabled step to a query that has a projection and a main table; errors of single steps are collected.</summary>
        private static CoC ApplySteps(CIW settings, CoC query, IList<Exception> errors) {
            CoC result = query;

            // The list is rebuilt on every call, and its order, fixed by GetSteps, is the order in
            // which the steps run.
            CGr<CIX> steps = GetSteps(settings);

            // Only CJS queries that pass IsNormalizable are rewritten; anything else is returned
            // as given, with no step run and no error recorded.
            if (query is CJS && IsNormalizable(query)) {
                for (int i = 0; i < steps.O(); i++) {
                    try {
                        // The check is repeated before each step because an earlier step may hand
                        // back a different query object; a later step is skipped without an error
                        // for any result that fails the check.
                        if (IsNormalizable(result)) {
                            result = ApplyStep(steps.EB(i), result);
                        }
                    } catch (Exception ex) {
                        // A failing step leaves result as it was before that step, and the loop
                        // continues with the next step on that earlier result.
                        errors.Add(ex);
                    }
                }
            }

            return result;
        }

        ///<summary>Performs the given normalization step.</summary>
        private static CoC ApplyStep(CIX step, CoC query) {
            CoC result = query;

            // Each step value maps to one rewrite; the four implicit-join steps share
            // NormalizeImplicitJoins and differ only in the join type passed. The casts to CJS
            // rely on ApplySteps having checked the type, and every rewrite returns a CJS again.
            if (CIX.ImplicitJoinsAsCross == step) {
                result = NormalizeImplicitJoins((CJS)result, CIH.Cross);
            } else if (CIX.ImplicitJoinsAsNatural == step) {
                result = NormalizeImplicitJoins((CJS)result, CIH.Natural);
            } else if (CIX.ImplicitJoinsAsComma == step) {
                result = NormalizeImplicitJoins((CJS)result, CIH.Comma);
            } else if (CIX.ImplicitJoinsAsInner == step) {
                result = NormalizeImplicitJoins((CJS)result, CIH.Inner);
            } else if (CIX.SubQueryTables == step && HasSubQuery(query.ps())) {
                result = ResolveSubQueryTables((CJS)result);
            } else if (CIX.JoinCriteriaToFilter == step) {
                result = JoinCriteriaToFilter((CJS)result);
            } else if (CIX.ColumnPrefixes == step) {
                result = QualifyQueryColumns((CJS)result);
            } else if (CIX.CriteriaSubQueries == step) {
                result = CriteriaSubQueriesToJoins((CJS)result);
            } else if (CIX.Negations == step) {
                result = RemoveNegations((CJS)result);
            } else if (CIX.ColumnsOnLeft == step) {
                result = MoveColumnsLeft((CJS)result);
            } else if (CIX.ColumnNames == step) {
                result = NormalizeColumnNames((CJS)result);
            } else if (CIX.Expressions == step) {
                result = NormalizeExpressions((CJS)result);
            } else if (CIX.NestedQueryTableNames == step) {
                result = NormalizeNestedQueryTableNames((CJS)result);
            } else if (CIX.RightJoins == step) {
                result = NormalizeRightJoins((CJS)result);
            } else if (CIX.Tautologies == step) {
                result = RemoveTautologies((CJS)result);
            } else if (CIX.NoTableQueries == step) {
                result = NormalizeNoTableQuery((CJS)result);
            } else if (CIX.FunctionAliases == step) {
                result = AliasFunctions((CJS)result);
            } else if (CIX.NestedJoins == step) {
                result = FlattenNestedJoins((CJS)result);
            }

            // A step value that matches no branch falls through, and the query comes back
            // unchanged.
            return result;
        }

        ///<summary>Assigns generated names to unnamed literal, expression and sub-query columns.</summary>
        public static void R(Cod<Con> columns) {
            // One counter is shared by all three column kinds, so generated names follow
            // projection order across kinds. Example: an unnamed literal, a named expression and
            // an unnamed sub-query column end up as Column0, the unchanged expression, and
            // Column1.
            int counter = 0;

            for (int i = 0; i < columns.e(); ++i) {
                Con column = columns.j(i);
                string name;

                // Only columns for which t() returns null are replaced; the new column keeps the
                // value from EL(), cast back to its kind, and receives the generated name.
                if (column is CoZ) {
                    if (null == column.t()) {
                        name = "Column" + counter++;
                        CoZ literal = (CoZ)column;
                        column = new CoZ(name, (Cmp)literal.EL());
                        // The list is changed in place through O, so callers see the renamed
                        // columns without a return value.
                        columns.O(i, column);
                    }
                } else if (column is CJG) {
                    if (null == column.t()) {
                        name = "Column" + counter++;
                        CJG expression = (CJG)column;
                        column = new CJG(name, (CJT)expression.EL());
                        columns.O(i, column);
                    }
                } else if (column is CmE) {
                    if (null == column.t()) {
                        name = "Column" + counter++;
                        CmE subQuery = (CmE)column;
                        column = new CmE(name, (CmU)subQuery.EL());
                        columns.O(i, column);
                    }
                }
            }
        }

        public static void l(CJS query) {
            query.pX((WZ)new CAy());
        }

        ///<summary>Ensures that the projected columns have unique names so that users have a good chance of interpreting the result set.</summary>
        private static void MakeColumnNamesUnique(Cod<Con> columns, CmI mainTable) {
            if (columns == null) { // no projection?
                return;
            }

            // Walks from the last column to the first and compares each candidate with every other
            // column, including ones already renamed. Example: three columns named ID on the same
            // table: the last sees two matches and becomes ID2, the middle sees ID but not ID2 and
            // becomes ID1, and the first sees neither and stays ID.
            for (int i = columns.e() - 1; i >= 0; i--) {
                Con column = columns.j(i);

                // Only CJJ references other than CmB, and CJo functions, take part; literals,
                // expressions and CmB columns keep their names.
                if ((column is CJJ && !(column is CmB)) || column is CJo) {
                    string name = column.t();
                    int duplicates = 0;

                    if (name != null) {
                        for (int k = 0; k < columns.e(); k++) {
                            Con other = columns.j(k);

                            if (k == i) { // do not check against itself
                                continue;
                            }

                            if (other.t() != null) {
                                bool same = false;

                                // Names are compared with case-sensitive string.Equals, while
                                // table names go through ECB.U.
                                if (name.Equals(other.t())) {
                                    // Two same-named columns count as one only when their tables
                                    // agree. When just one side has a table, that table is
                                    // compared with the main table's Y(); when neither has one,
                                    // they are taken as the same.
                                    if (other.pV() != null && column.pV() != null) {
                                        string otherTable = other.pV().Y();
                                        string columnTable = column.pV().Y();

                                        if (ECB.U(otherTable, columnTable)) {
                                            same = true;
                                        }
                                    } else if (other.pV() != null) {
                                        string otherTable = other.pV().Y();
                                        string mainTableName = mainTable.Y();

                                        if (ECB.U(otherTable, mainTableName)) {
                                            same = true;
                                        }
                                    } else if (column.pV() != null) {
                                        string columnTable = column.pV().Y();
                                        string mainTableName = mainTable.Y();

                                        if (ECB.U(columnTable, mainTableName)) {
                                            same = true;
                                        }
                                    } else {
                                        same = true;
                                    }
                                }

                                if (same) {
                                    ++duplicates;
                                }
                            }
                        }

                        if (duplicates > 0) {
                            // The suffix is the number of matches, not a running index, so a
                            // column with two matching columns gets 2 appended.
                            string uniqueName = name + duplicates.ToString();

                            if (column is CJJ) {
                                // The rebuilt column keeps every other part of the original; only
                                // the name argument changes, and a CJo keeps its argument list.
                                column = new CJJ(column.pV(), column.D(), uniqueName, column.pJ());
                            } else if (column is CJo) {
                                column = new CJo(column.D(), uniqueName, ((CJo)column).j());
                            }

                            columns.O(i, column);
                        }
                    }
                }
            }
        }

        ///<summary>Returns the columns used in the specified criteria, resolved against the given projection.
        ///Functions and operators are not returned; their operands are returned instead.</summary>
        public static Cod<Con> l(Cov criteria, Cod<Con> projection) {
            // Walks the criteria tree recursively and flattens every column it meets into one new
            // list, passing each through b so that projection aliases are replaced by the
            // projected columns. Lists from recursive calls are copied into this one.
            Cod<Con> result = new Cod<Con>();

            if (criteria is CJo) {
                // For a function, each argument is classified in turn; nested functions and
                // expressions are descended into rather than returned themselves.
                Cod<Cov> arguments = ((CJo)criteria).j();

                for (int i = 0; i < arguments.e(); i++) {
                    Cov argument = arguments.j(i);

                    if (argument is CJJ) {
                        result.Add(b((Con)argument, projection));

                    } else if (argument is CoZ) {
                        result.Add((Con)argument);

                    } else if (argument is CJG || argument is CJo) {
                        AddResolved(result, l(argument, projection), projection);

                    } else if (argument is CJT) {
                        // A bare CJT operation is first wrapped into an unnamed CJG, so the CJG
                        // branch of the recursive call can take it apart.
                        CJG expression = new CJG((string)null, (CJT)argument);

                        AddResolved(result, l((Cov)expression, projection), projection);

                    } else {
                        AddResolved(result, l(argument, projection), projection);
                    }
                }

            } else if (criteria is CJG) {
                CJT expression = (CJT)((CJG)criteria).EL();

                // Only operands that are Con values are followed; any other operand of the
                // operation contributes nothing.
                if (expression.Eo() is Con) {
                    Cod<Con> leftColumns = l((Cov)(Con)expression.Eo(), projection);

                    for (int i = 0; i < leftColumns.e(); i++) {
                        result.Add(b(leftColumns.j(i), projection));
                    }
                }

                if (expression.Ep() is Con) {
                    AddResolved(result, l((Cov)(Con)expression.Ep(), projection), projection);
                }

            } else if (criteria is CJJ) {
                result.Add(b((Con)(CJJ)criteria, projection));

            } else if (criteria is CoS) {
                // For a CoS both sides are followed, for a CoH both operands, and for a CoF its
                // single operand.
                AddResolved(result, l(((CoS)criteria).F(), projection), projection);
                AddResolved(result, l(((CoS)criteria).x(), projection), projection);

            } else if (criteria is CoH) {
                AddResolved(result, l(((CoH)criteria).l(), projection), projection);
                AddResolved(result, l(((CoH)criteria).R(), projection), projection);

            } else if (criteria is CoF) {
                AddResolved(result, l(((CoF)criteria).c(), projection), projection);
            }

            // Any other criteria type, and null, yields an empty list.
            return result;
        }

        ///<summary>Adds the given columns to the target list after resolving them against the projection.</summary>
        private static void AddResolved(Cod<Con> target, Cod<Con> columns, Cod<Con> projection) {
            for (int i = 0; i < columns.e(); i++) {
                target.Add(b(columns.j(i), projection));
            }
        }

        ///<summary>Resolves the specified column against the given projection, replacing aliases by the projected columns.</summary>
        public static Con b(Con column, Cod<Con> projection) {
            // Rebuilds a column only where a part of it has to be resolved. Functions are resolved
            // argument by argument, expressions operand by operand, and plain references are
            // looked up in the projection through ResolveAlias.
            Con result = column;

            if (column is CJo) {
                CJo function = (CJo)column;
                Cod<Cov> arguments = new Cod<Cov>();
                bool changed = false;
                // The new argument list is filled alongside the original, which is never modified.
                Cod<Cov> originalArguments = function.j();

                for (int i = 0; i < originalArguments.e(); i++) {
                    Cov argument = originalArguments.j(i);

                    if (argument is Con) {
                        Con resolved = b((Con)argument, projection);
                        arguments.Add(resolved);

                        // Casting to object forces a reference comparison, so changed becomes true
                        // only when the recursive call returned a different object.
                        if ((object)resolved != (object)argument) {
                            changed = true;
                        }
                    } else {
                        arguments.Add(argument);
                    }
                }

                if (!changed) {
                    // An unchanged function comes back as the same object, which lets callers
                    // recognize the no-change case by identity.
                    return function;
                }

                // The rebuilt function keeps D() and t() and only swaps in the resolved arguments.
                result = new CJo(function.D(), function.t(), arguments);

            } else if (column is CJG) {
                CJG expression = (CJG)column;
                CJT operation = (CJT)expression.EL();
                Cov left = operation.Eo();
                Cov right = operation.Ep();

                if (left is Con) {
                    left = b((Con)left, projection);
                }
                if (right is Con) {
                    right = b((Con)right, projection);
                }

                // Expressions are rebuilt on every call, even when neither operand changed, so
                // identity cannot tell whether anything was resolved here.
                result = new CJG(expression.t(), new CJT(operation.Ek(), left, right));

            } else if (column is CmB) {
                // wildcards stay as they are

            } else if (column is CJJ) {
                CJJ reference = (CJJ)column;

                // A reference for which EC() is true is rebuilt from its table and D() only,
                // without the t() value that PrefixColumn keeps in the same situation.
                if (reference.EC()) {
                    result = new CJJ(reference.pV(), reference.D());

                } else if (reference.pV() == null) {
                    // An unprefixed reference is replaced by the projected column whose t()
                    // matches its D(), or by a copy of it when that column is a CJJ.
                    result = ResolveAlias(reference, projection);

                } else {
                    // A prefixed reference keeps its own table and only takes D() from the match;
                    // for example T.X, where X matches the t() of a projected T2.Y, becomes T.Y.
                    Con resolved = ResolveAlias(reference, projection);
                    result = new CJJ(reference.pV(), resolved.D());
                }
            }

            return result;
        }

        ///<summary>Gets whether the specified projection contains an IF function.</summary>
        private static bool HasIfFunction(Cod<Con> columns) {
            // The function name is tested with WI.FF against "IF"; NormalizeExpressions combines
            // this test with HasExpression to decide whether the projection must be rebuilt.
            for (int i = 0; i < columns.e(); i++) {
                Con column = columns.j(i);

                if (column is CJo && WI.FF("IF", column.D())) {
                    return true;
                }
            }

            return false;
        }

        ///<summary>Gets whether the specified projection contains an expression column.</summary>
        private static bool HasExpression(Cod<Con> columns) {
            for (int i = 0; i < columns.e(); i++) {
                if (IsExpression(columns.j(i))) {
                    return true;
                }
            }

            return false;
        }

        ///<summary>Gets whether any comparison in the specified criteria has an expression as operand.</summary>
        private static bool HasExpressionOperand(Cor criteria) {
            // Only CoS comparisons and CoH trees are inspected, so an expression under a CoF is
            // not detected, and null criteria give false.
            bool result = false;

            if (criteria is CoS) {
                CoS comparison = (CoS)criteria;
                Cov left = comparison.F();
                Cov right = comparison.x();

                if (IsExpression(left) || IsExpression(right)) {
                    result = true;
                }

            } else if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                // The right operand is searched only when the left one found nothing.
                result = HasExpressionOperand((Cor)logical.l());

                if (!result) {
                    result = HasExpressionOperand((Cor)logical.R());
                }
            }

            return result;
        }

        private static bool IsExpression(Cov value) {
            // A named CJG and a bare CJT operation both count as expressions.
            return value is CJG || value is CJT;
        }

        ///<summary>Wraps the specified expression into an EXPR function.</summary>
        private static CJo WrapExpression(Cov value) {
            // Any value that is neither a CJT nor a CJG gives null; callers only pass values that
            // IsExpression accepted.
            CJo result = null;
            Cod<Cov> arguments = new Cod<Cov>();

            if (value is CJT) {
                arguments.Add(value);
                result = new CJo("EXPR", (string)null, arguments);

            } else if (value is CJG) {
                // A CJG is unwrapped to its operation, which becomes the only argument, and its
                // t() is kept as the function's second constructor argument, while a bare CJT gets
                // null there.
                CJG expression = (CJG)value;
                CJT operation = (CJT)expression.EL();
                arguments.Add(operation);
                result = new CJo("EXPR", expression.t(), arguments);
            }

            return result;
        }

        ///<summary>Wraps the expression operands of the comparisons in the specified criteria into EXPR functions.</summary>
        private static Cor WrapExpressions(Cor criteria) {
            // Comparisons are rebuilt whenever they are reached, but a CoH side is descended into
            // only when HasExpressionOperand finds an expression in it, so untouched subtrees keep
            // their identity.
            Cor result = criteria;

            if (criteria is CoS) {
                CoS comparison = (CoS)criteria;
                Cov left = comparison.F();

                if (IsExpression(left)) {
                    left = WrapExpression(left);
                }

                Cov right = comparison.x();

                if (IsExpression(right)) {
                    right = WrapExpression(right);
                }

                result = new CoS(left, comparison.b(), comparison.S(), right, comparison.R());

            } else if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();

                if (left is Cor && HasExpressionOperand((Cor)left)) {
                    left = WrapExpressions((Cor)left);
                }

                Cov right = logical.R();

                if (right is Cor && HasExpressionOperand((Cor)right)) {
                    right = WrapExpressions((Cor)right);
                }

                result = new CoH(left, logical.m(), right);
            }

            return result;
        }

        ///<summary>Makes the names of the projected columns unique.</summary>
        private static CJS NormalizeColumnNames(CJS query) {
            // Like most steps, anything other than a CJZ statement passes through unchanged.
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;
            Cod<Con> columns = statement.pf();
            Cor having = statement.F();
            Cor filter = statement.pX();
            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();
            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();
            Cov offset = statement.Y();

            // MakeColumnNamesUnique changes the list it receives through O, and that same list
            // object is then handed to the new CJZ.
            MakeColumnNamesUnique(columns, statement.ps());

            // Every clause read above is passed through as it was, together with EE(), x() and the
            // CCJ from R(), and I() of the query is passed on to the new statement through S().
            CJZ result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Uses the function name as alias of unaliased function columns whose name occurs only once in the projection.</summary>
        private static CJS AliasFunctions(CJS query) {
            // Works in two passes: the first collects every function column, the second counts,
            // for each function whose EC() is false, how many collected functions share its D()
            // under WI.FF. Only a count of one, the function itself, leads to an alias. Example:
            // in F(a), F(b), G(c) only G(c) is aliased.
            Cod<Con> columns = query.pf();
            CGr<CJo> functions = new CGr<CJo>();

            for (int i = 0; i < columns.e(); i++) {
                Con column = columns.j(i);

                if (column is CJo) {
                    functions.Add((CJo)column);
                }
            }

            for (int i = 0; i < columns.e(); i++) {
                Con column = columns.j(i);

                if (column is CJo) {
                    CJo function = (CJo)column;

                    if (!function.EC()) {
                        int count = 0;

                        for (int k = 0; k < functions.O(); k++) {
                            CJo other = functions.EB(k);

                            if (WI.FF(other.D(), function.D())) {
                                count++;
                            }
                        }

                        if (1 == count) {
                            // The alias is D() itself, given as the second constructor argument,
                            // and the arguments are kept.
                            CJo aliased = new CJo(function.D(), function.D(), function.j());
                            // The projection list is changed in place and the same query object is
                            // returned, unlike the steps that build a new CJZ.
                            columns.O(i, aliased);
                        }
                    }
                }
            }

            return query;
        }

        ///<summary>Wraps expressions of the projection and of the criteria into EXPR functions and rewrites IF functions as CASE functions.</summary>
        private static CJS NormalizeExpressions(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;
            Cod<Con> columns = statement.pf();
            Cor having = statement.F();
            Cor filter = statement.pX();
            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();
            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();
            Cov offset = statement.Y();

            // The three checks decide which parts are rewritten; when none applies, the query is
            // returned as the same object.
            bool columnExpressions = HasExpression(columns) || HasIfFunction(columns);
            bool filterExpressions = HasExpressionOperand(filter);
            bool havingExpressions = HasExpressionOperand(having);
            Cod<Con> rewrittenColumns = new Cod<Con>();

            if (!columnExpressions && !filterExpressions && !havingExpressions) {
                return query;
            }

            if (columnExpressions) {
                for (int i = 0; i < columns.e(); i++) {
                    Con column = columns.j(i);

                    if (IsExpression(column)) {
                        rewrittenColumns.Add(WrapExpression(column));

                    } else if (column is CJo && WI.FF("IF", column.D())) {
                        CJo function = (CJo)column;
                        Cod<Cov> arguments = new Cod<Cov>();
                        // IF(cond, a, b) becomes CASE(null, cond, a, b): a null first argument
                        // goes in front of the IF arguments, and the t() of the IF column is kept.
                        arguments.Add(null);

                        Cod<Cov> ifArguments = function.j();

                        for (int k = 0; k < ifArguments.e(); k++) {
                            arguments.Add(ifArguments.j(k));
                        }

                        CJo caseFunction = new CJo("CASE", function.t(), arguments);
                        rewrittenColumns.Add(caseFunction);

                    } else {
                        rewrittenColumns.Add(column);
                    }
                }
            } else {
                // Without expression or IF columns the original projection list is reused rather
                // than copied.
                rewrittenColumns = columns;
            }

            if (filterExpressions) {
                filter = WrapExpressions(filter);
            }

            if (havingExpressions) {
                having = WrapExpressions(having);
            }

            CJZ result = new CJZ(rewrittenColumns, having, filter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Appends the given table with the given join type and criteria to the end of the join chain of the specified table.</summary>
        private static CmI AppendJoin(CmI table, CmI joinedTable, CIH joinType, Cor criteria) {
            // Recurses to the end of the join chain and rebuilds every table on the way back, so
            // the input chain is left unchanged. Example: appending C to A joined to B yields a
            // new A whose join leads to a new B joined to C, with the existing join types and
            // criteria kept in place.
            CmI result = table;

            if (table.b() != null) {
                CJd join = table.b();
                CmI right = AppendJoin(join.R(), joinedTable, joinType, criteria);
                // The rebuilt join keeps x() and g() of the old join and only replaces its right
                // table.
                CJd newJoin = new CJd(join.x(), right, join.g());

                result = new CmI(result.e(), result.l(), result.x(), result.Y(), newJoin, result.g(), result.S(), result.j());

            } else {
                // Only the last table of the chain receives the given join type and criteria.
                CJd newJoin = new CJd(joinType, joinedTable, criteria);

                result = new CmI(result.e(), result.l(), result.x(), result.Y(), newJoin, result.g(), result.S(), result.j());
            }

            return result;
        }

        ///<summary>Takes a join comparison between the two given tables out of the specified criteria and returns it.
        ///
        ///<remarks>Precondition: This method assumes that the specified array has a length of one.</remarks></summary>
        private static CoS ExtractJoinCriterion(Cor[] criteria, CmI leftTable, CmI rightTable) {
            // Searches only the top level: a lone CoS, or either operand of an AND that is a CoS
            // for which CmZ.N returns true. CmZ.t then tests the comparison against the Y() values
            // of the two tables. A match is returned and removed from criteria[0]; otherwise
            // criteria[0] stays as it was and null is returned.
            CoS result = null;
            bool found = false;
            Cor current = criteria[0];

            if (current is CoH) {
                CoS comparison = null;
                CoH logical = (CoH)current;

                if (logical.m() == CJK.And) {
                    Cov left = logical.l();
                    Cov right = logical.R();

                    if (left is CoS && CmZ.N((CoS)left)) {
                        comparison = (CoS)left;
                        found = CmZ.t(comparison, leftTable.Y(), rightTable.Y());
                    }

                    if (found) {
                        result = comparison;
                        // The filter keeps the other AND operand, so A AND B with A taken leaves
                        // B.
                        criteria[0] = (Cor)right;

                    } else {
                        // The right operand is tried only when the left one did not match, so when
                        // both match, the left one becomes the join criteria.
                        if (right is CoS && CmZ.N((CoS)right)) {
                            comparison = (CoS)right;
                            found = CmZ.t(comparison, leftTable.Y(), rightTable.Y());
                        }

                        if (found) {
                            result = comparison;
                            criteria[0] = (Cor)left;
                        }
                    }
                }

            } else if (current is CoS) {
                found = CmZ.t((CoS)current, leftTable.Y(), rightTable.Y());

                if (found) {
                    result = (CoS)current;
                    // A lone comparison that matches leaves no filter at all.
                    criteria[0] = null;
                }
            }

            return result;
        }

        ///<summary>Moves the criteria of inner joins into the filter of the query and prefixes the columns with the main table.</summary>
        private static CJS JoinCriteriaToFilter(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;

            Cod<Con> columns = statement.pf();
            Cor having = statement.F();
            Cor filter = statement.pX();
            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            CmI mainTable = statement.ps();
            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();
            Cov offset = statement.Y();

            Cod<CJd> joins = statement.Eo();
            // The rewrite is all or nothing: a single join of any type other than inner leaves the
            // whole query unchanged.
            bool innerJoinsOnly = true;

            if (joins != null) {
                for (int i = 0; i < joins.e(); i++) {
                    CJd join = joins.j(i);

                    if (CIH.Inner != join.x()) {
                        innerJoinsOnly = false;
                        break;
                    }
                }
            }

            if (!innerJoinsOnly) {
                return query;
            }

            // The query is also left as it was without a main table, or when CmZ.b returns false
            // for the main table's b().
            if (mainTable == null || !CmZ.b(mainTable.b())) {
                return query;
            }

            // One-element arrays let MoveJoinCriteria hand back both the rebuilt join chain and
            // the grown filter.
            CmI[] tableRef = new CmI[1];
            tableRef[0] = mainTable;

            Cor[] filterRef = new Cor[1];
            filterRef[0] = filter;

            MoveJoinCriteria(tableRef, filterRef);

            // Prefixing uses a single new table built from the main table's Y(), so FindTable,
            // given one plain table, attributes every unprefixed column in every clause to the
            // main table.
            CmI table = new CmI(mainTable.Y());
            Cod<CmI> tables = new Cod<CmI>();
            tables.Add(table);

            // The projection is prefixed in place, while orderings and groupings come back as new
            // lists and having and filter as new trees.
            PrefixProjection(tables, columns);
            orderings = PrefixOrderings(orderings, tables);
            groupings = PrefixGroupings(groupings, tables);
            having = PrefixCriteria(tables, having);
            filter = PrefixCriteria(tables, filterRef[0]);

            // The new statement takes the rebuilt chain from tableRef instead of the original
            // table list.
            CJZ result = new CJZ(columns, having, filter, orderings, groupings, query.EE(), tableRef[0], parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Rewrites the joined tables that contain right joins.</summary>
        private static CJS NormalizeRightJoins(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;
            Cod<Con> columns = statement.pf();
            Cor having = statement.F();
            Cor filter = statement.pX();
            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();
            Cov offset = statement.Y();
            Cod<CmI> tables = statement.b();
            bool changed = false;

            // Each table whose chain contains a right join is first rebuilt as a nested join by
            // ToNestedJoin and then rewritten by RightToLeftJoins; other tables stay where they
            // are. The list is updated in place through O.
            for (int i = 0; i < tables.e(); ++i) {
                CmI table = tables.j(i);

                if (!HasRightJoin(table)) {
                    continue;
                }

                changed = true;
                CmI nested = ToNestedJoin(table);
                CmI rewritten = RightToLeftJoins(nested);

                tables.O(i, rewritten);
            }

            // Without any right join the same query object is returned.
            if (changed) {
                CJZ result = new CJZ(columns, having, filter, orderings, groupings, query.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
                result.S(query.I());

                return result;

            } else {
                return query;
            }
        }

        ///<summary>Flattens nested joins; raises an error for nested joins that cannot be flattened.</summary>
        private static CJS FlattenNestedJoins(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;
            Cod<Con> columns = statement.pf();
            Cor having = statement.F();
            Cor filter = statement.pX();
            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();
            Cov offset = statement.Y();
            Cod<CmI> tables = statement.b();
            bool changed = false;

            // Each table is checked twice: one for which v() is true is flattened and marks the
            // query as changed; then, if CmZ.x holds for the possibly flattened table, it is
            // flattened when CmZ.I allows it, otherwise ThrowNotSupported ends the step with an
            // exception that ApplySteps records.
            for (int i = 0; i < tables.e(); ++i) {
                CmI table = tables.j(i);

                if (table.v()) {
                    CmI flattened = FlattenNestedJoin(table);

                    tables.O(i, flattened);
                    changed = true;
                    table = flattened;
                }

                if (CmZ.x(table)) {
                    bool flattenable = CmZ.I(table);

                    if (flattenable) {
                        CmI flattened = FlattenNestedJoin(table);

                        tables.O(i, flattened);

                    } else {
                        ThrowNotSupported("normalizeNestedJoin", query);
                    }
                }
            }

            if (changed) {
                CJZ result = new CJZ(columns, having, filter, orderings, groupings, query.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
                result.S(query.I());

                return result;

            } else {
                return query;
            }
        }

        ///<summary>Rebuilds the join chain of the specified table so that every join is nested into the previous one.</summary>
        private static CmI ToNestedJoin(CmI table) {
            // Turns a join chain into a left-deep nesting: starting with the first table alone,
            // each round wraps the result so far with new CmI(null, result) and appends the next
            // right table, stripped of its own join, with that join's type and criteria. Example:
            // A j1 B j2 C becomes ((A) j1 B) j2 C, built from the inside out.
            CmI result;

            if (table != null && table.b() != null) {
                // The starting table depends on its kind: for v() it is the g() value, for U() a
                // new CmI from S() and Y(), and otherwise one from x() and Y(); the last two carry
                // no join, so the chain comes only from the loop below.
                if (table.v()) {
                    result = table.g();
                } else if (table.U()) {
                    result = new CmI(table.S(), table.Y());
                } else {
                    result = new CmI(table.x(), table.Y());
                }

                CJd join = table.b();
                CmI right;

                do {
                    right = join.R();

                    CmI joined = new CmI(right.e(), right.l(), right.x(), right.Y(), (CJd)null, right.g(), right.S(), right.j());

                    result = new CmI((string)null, result);
                    result = AppendJoin(result, joined, join.x(), join.g());

                    // The loop follows the chain through each right table's own join until a right
                    // table has none.
                    join = right.b();
                } while (join != null);

            } else {
                // Null and join-less tables come back unchanged.
                result = table;
            }

            return result;
        }

        ///<summary>Rewrites a nested join into a flat join chain.
        ///
        ///<remarks>Precondition: This method assumes that the specified table is a nested join.</remarks></summary>
        private static CmI FlattenNestedJoin(CmI table) {
            // While v() holds, the recursion descends into g(), so the innermost table becomes the
            // start; a non-nested table is copied without its join and nested table.
            CmI result = table;

            if (table.v()) {
                CmI nested = table.g();

                result = FlattenNestedJoin(nested);

            } else {
                result = new CmI(table.e(), table.l(), table.x(), table.Y(), (CJd)null, (CmI)null, table.S(), table.j());
            }

            // When CmZ.I allows, the joins of the chain are collected, the first one directly and
            // the rest through CmG.S, and every right table is appended in that order. Otherwise
            // only the table's first join is appended, with its right side as given.
            bool flattenable = CmZ.I(table);

            if (flattenable) {
                Cod<CJd> joins = new Cod<CJd>();

                if (table.q()) {
                    joins.Add(table.b());
                    CmG.S(joins, table.b().R());
                }

                for (int i = 0; i < joins.e(); ++i) {
                    CJd join = joins.j(i);
                    CmI right = join.R();

                    // Nested right sides are unwrapped down to the innermost table, which is then
                    // copied without join or nesting.
                    while (right.v()) {
                        right = right.g();
                    }

                    CmI joined = new CmI(right.e(), right.l(), right.x(), right.Y(), (CJd)null, (CmI)null, right.S(), right.j());

                    result = AppendJoin(result, joined, join.x(), join.g());
                }

            } else {
                CJd join = table.b();

                result = AppendJoin(result, join.R(), join.x(), join.g());
            }

            return result;
        }

        ///<summary>Rewrites right joins as left joins by swapping the joined tables.</summary>
        private static CmI RightToLeftJoins(CmI table) {
            // A null table, or one for which q() is false, is returned as is.
            if (table == null || !table.q()) {
                return table;
            }

            // A nested table is rewritten first; the outer table is rebuilt only when a reference
            // comparison shows that the nested one changed.
            if (table.v()) {
                CmI nested = table.g();
                CmI rewritten = RightToLeftJoins(nested);

                if ((object)nested != (object)rewritten) {
                    table = new CmI(table.e(), table.l(), table.x(), table.Y(), table.b(), rewritten, table.S(), table.j());
                }
            }

            if (table.b() != null) {
                CJd join = table.b();

                // A right outer join swaps its sides: A RIGHT JOIN B ON c becomes B LEFT JOIN A ON
                // c. Since ToNestedJoin leaves one join per level with deeper joins inside the
                // nested table, the recursion above reaches every level.
                if (CIH.RightOuter == join.x()) {
                    CmI right = join.R();

                    if (right.v()) {
                        right = RightToLeftJoins(right);
                    }

                    CmI newLeft = right;
                    CmI newRight;

                    // The former left table is rebuilt without a join, in a form chosen by its
                    // kind: an unnamed wrapper for a nested table, a query table, one built from
                    // j(), or a copy of a plain table.
                    if (table.v()) {
                        CmI nested = table.g();
                        newRight = new CmI((string)null, nested);
                    } else if (table.U()) {
                        newRight = new CmI(table.S(), table.x(), table.Y());
                    } else if (table.F()) {
                        newRight = new CmI(table.j());
                    } else {
                        newRight = new CmI(table.e(), table.l(), table.x(), table.Y(), (CJd)null, table.g(), table.S(), table.j());
                    }

                    // The new join keeps g(), O() and e() of the original; only its type and right
                    // table change.
                    join = new CJd(CIH.LeftOuter, newRight, join.g(), join.O(), join.e());
                    // The new left table copies every part of the former right table except its
                    // join, which is replaced by the new left outer join.
                    table = new CmI(newLeft.e(), newLeft.l(), newLeft.x(), newLeft.Y(), join, newLeft.g(), newLeft.S(), newLeft.j());
                }
            }

            return table;
        }

        ///<summary>Gets whether the join chain of the specified table contains a right join.</summary>
        private static bool HasRightJoin(CmI table) {
            // Searches the nested table first, then the table's own join, and recursively the
            // chain through each right table; the first right outer join found gives true.
            bool result = false;

            if (table != null && table.q()) {
                if (table.v()) {
                    result = HasRightJoin(table.g());
                }

                if (!result && table.q()) {
                    CJd join = table.b();

                    if (CIH.RightOuter == join.x()) {
                        result = true;

                    } else {
                        result = HasRightJoin(join.R());
                    }
                }
            }

            return result;
        }

        ///<summary>Prefixes the columns in the criteria of the specified join with the given tables.</summary>
        private static CJd PrefixJoinCriteria(CJd join, Cod<CmI> tables) {
            // A join without criteria is returned as is; otherwise a new join keeps x(), R(), O()
            // and e() and receives the prefixed criteria.
            CJd result = join;

            if (join.g() != null) {
                Cor criteria = PrefixCriteria(tables, join.g());
                result = new CJd(join.x(), join.R(), criteria, join.O(), join.e());
            }

            return result;
        }

        ///<summary>Prefixes the unprefixed columns of the specified orderings with the given tables.</summary>
        private static Cod<CJr> PrefixOrderings(Cod<CJr> orderings, Cod<CmI> tables) {
            // Always builds a new list; only orderings over unprefixed Con values are rebuilt,
            // keeping b(), U() and N() of the original ordering.
            Cod<CJr> result = new Cod<CJr>();

            for (int i = 0; i < orderings.e(); i++) {
                CJr ordering = orderings.j(i);
                Cov value = ordering.S();

                if (value is Con) {
                    Con column = (Con)ordering.S();

                    if (null == column.pV()) {
                        column = PrefixColumn(tables, column);
                        result.Add(new CJr(column, ordering.b(), ordering.U(), ordering.N()));

                    } else {
                        result.Add(ordering);
                    }

                } else {
                    result.Add(ordering);
                }
            }

            return result;
        }

        ///<summary>Prefixes the unprefixed columns of the specified groupings with the given tables.</summary>
        private static Cod<Cov> PrefixGroupings(Cod<Cov> groupings, Cod<CmI> tables) {
            // Always builds a new list; only unprefixed Con groupings are replaced, and every
            // other entry is copied over.
            Cod<Cov> result = new Cod<Cov>();

            for (int i = 0; i < groupings.e(); i++) {
                Cov value = groupings.j(i);

                if (value is Con) {
                    Con column = (Con)value;

                    if (null == column.pV()) {
                        result.Add(PrefixColumn(tables, column));

                    } else {
                        result.Add(value);
                    }

                } else { // e.g. number
                    result.Add(value);
                }
            }

            return result;
        }

        ///<summary>Moves the criteria of the joins of the specified table into the given filter.
        ///
        ///<remarks>Precondition: This method assumes that the specified arrays have a length of one.</remarks></summary>
        private static void MoveJoinCriteria(CmI[] tableRef, Cor[] filterRef) {
            // Walks the join chain from the main table. For each join whose criteria fail CmZ.N,
            // MoveCriteria splits the criteria into a part moved to the filter and a remainder
            // kept on the join. Every table of the chain is rebuilt and collected, then the copies
            // are linked again from the end.
            CmI first = tableRef[0];
            CmI result = tableRef[0];
            Cor originalFilter = filterRef[0];
            // The filter slot is cleared first, so MoveCriteria collects only moved join
            // comparisons; the original filter is put in front of them at the end.
            filterRef[0] = null;
            CmI current = first;
            EyS<CmI> tables = new EyS<CmI>();

            CJd join = current.b();

            while (join != null) {
                Cor criteria = join.g();
                bool absent = CmZ.N(criteria);

                // When CmZ.N returns true for the criteria, the join keeps them unchanged.
                if (!absent) {
                    Cor[] criteriaRef = new Cor[1];
                    criteriaRef[0] = criteria;

                    MoveCriteria(criteriaRef, filterRef);

                    join = new CJd(join.x(), join.R(), criteriaRef[0], join.O(), join.e());
                }

                // current is now a copy carrying the possibly reduced join, while the walk
                // continues from the old right table.
                current = new CmI(current.e(), current.l(), current.x(), current.Y(), join, current.g(), current.S(), current.j());
                tables.Add(current);

                current = join.R();
                join = current.b();
            }

            // Linking runs backwards: for collected T0, T1 and T2, T2 stays, T1 gets a join to T2,
            // and T0 gets a join to the new T1, which becomes the result. The final right table
            // has no join and is never collected; T2's join already points at it.
            if (tables.m() > 0) {
                result = tables.N(0);

                CmI linked = tables.N(tables.m() - 1);

                for (int i = tables.m() - 1; i >= 1; --i) {
                    CmI right = linked;
                    CmI left = tables.N(i - 1);
                    CJd leftJoin = left.b();

                    left = new CmI(left.e(), left.l(), left.x(), left.Y(), new CJd(leftJoin.x(), right, leftJoin.g(), leftJoin.O(), leftJoin.e()), left.g(), left.S(), left.j());

                    linked = left;
                    result = left;
                }
            }

            tableRef[0] = result;

            // With original filter F and moved comparisons M the result is F AND M; without F it
            // is M, and with nothing moved it is F.
            if (originalFilter != null) {
                if (filterRef[0] != null) {
                    filterRef[0] = new CoH(originalFilter, CJK.And, filterRef[0]);

                } else {
                    filterRef[0] = originalFilter;
                }
            }
        }

        ///<summary>Moves the comparisons of the specified criteria into the given filter.
        ///
        ///<remarks>Precondition: This method assumes that the specified arrays have a length of one.</remarks></summary>
        private static void MoveCriteria(Cor[] criteriaRef, Cor[] filterRef) {
            // Splits an AND tree: each comparison for which CmZ.N is false leaves the remainder
            // and is appended to the filter. Any other node, such as an OR tree, stays whole in
            // the remainder.
            Cor criteria = criteriaRef[0];
            Cor remaining = criteriaRef[0];
            Cor originalFilter = filterRef[0];
            Cor filter = filterRef[0];

            if (criteria is CoH && ((CoH)criteria).m() == CJK.And) {
                CoH logical = (CoH)criteriaRef[0];
                Cor left = (Cor)logical.l();
                Cor[] leftRef = new Cor[1];
                leftRef[0] = left;

                bool leftMoved = false;
                bool rightMoved = false;

                // A side is descended into only when CmZ.N is false for it; the left side goes
                // first, so moved comparisons keep their left-to-right order in the filter.
                bool absent = CmZ.N(left);

                if (!absent) {
                    MoveCriteria(leftRef, filterRef);

                    leftMoved = true;
                }

                Cor right = (Cor)logical.R();
                Cor[] rightRef = new Cor[1];
                rightRef[0] = right;

                absent = CmZ.N(right);

                if (!absent) {
                    MoveCriteria(rightRef, filterRef);

                    rightMoved = true;
                }

                // The remainder is rebuilt from what each side kept; when both sides were moved
                // entirely it becomes null, which the caller stores as the join's criteria.
                if (leftMoved || rightMoved) {
                    if (leftRef[0] != null && rightRef[0] != null) {
                        remaining = new CoH(leftRef[0], logical.m(), rightRef[0]);
                        filter = filterRef[0];
                    } else if (leftRef[0] != null) {
                        remaining = leftRef[0];
                        filter = filterRef[0];
                    } else if (rightRef[0] != null) {
                        remaining = rightRef[0];
                        filter = filterRef[0];
                    } else {
                        remaining = null;
                        filter = filterRef[0];
                    }
                }

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;

                if (!CmZ.N(comparison)) { // not absent
                    remaining = null;

                    // Each moved comparison is ANDed after the filter so far: moving a=b and then
                    // c=d yields (a=b) AND (c=d).
                    if (filter != null) {
                        filter = new CoH(originalFilter, CJK.And, comparison);

                    } else {
                        filter = comparison;
                    }
                }
            }

            criteriaRef[0] = remaining;
            filterRef[0] = filter;
        }

        ///<summary>Converts the implicit joins of the specified query into explicit joins of the given type.
        ///
        ///For inner joins of two tables, a join comparison is taken out of the filter and used as join criteria.</summary>
        private static CJS NormalizeImplicitJoins(CJS query, CIH joinType) {
            CJZ statement;

            // When CmZ.v holds for the query, its table list is turned into a single join chain.
            if (CmZ.v(query)) {
                statement = (CJZ)query;
                Cod<Con> columns = statement.pf();

                Cor having = statement.F();
                Cor filter = statement.pX();

                Cod<CJr> orderings = statement.Ek();
                Cod<Cov> groupings = statement.Ep();
                Cod<CmI> tables = statement.b();

                Cod<Cmp> parameters = statement.N();
                bool distinct = statement.Ei();
                Cov limit = statement.R();
                Cov offset = statement.Y();

                bool withCriteria = false;

                // Inner joins are supported only for exactly two tables for which CmZ.j returns
                // true together with the filter; every other inner case fails through
                // ThrowNotSupported. Cross, natural and comma joins are built without criteria.
                if (joinType == CIH.Inner) {
                    withCriteria = 2 == tables.e() && CmZ.j(filter, tables.j(0), tables.j(1));
                }

                bool supported = (joinType == CIH.Inner && withCriteria) || joinType != CIH.Inner;

                if (!supported) {
                    ThrowNotSupported("normalizeImplicitJoin", query);
                }

                CoS joinCriterion = null;

                // The extracted comparison leaves the filter and becomes the join criteria.
                if (withCriteria) {
                    Cor[] filterRef = new Cor[1];
                    filterRef[0] = filter;
                    joinCriterion = ExtractJoinCriterion(filterRef, tables.j(0), tables.j(1));
                    filter = filterRef[0];
                }

                // The chain is built from the right: the last table starts, and each earlier table
                // gets it appended through AppendJoin, so A, B, C become A joined to B joined to
                // C. Every join receives the same criteria, which only applies to the single inner
                // join of two tables.
                CmI joined = statement.b().j(statement.b().e() - 1);

                // Query-backed tables are normalized recursively with the same join type, keeping
                // x() and Y().
                if (joined.U()) {
                    joined = new CmI(NormalizeImplicitJoins(joined.S(), joinType), joined.x(), joined.Y());
                }

                for (int i = tables.e() - 1; i >= 1; --i) {
                    CmI left = tables.j(i - 1);

                    if (left.U()) {
                        left = new CmI(NormalizeImplicitJoins(left.S(), joinType), left.x(), left.Y());
                    }

                    joined = AppendJoin(left, joined, joinType, joinCriterion);
                }

                CJZ result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), joined, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
                result.S(statement.I());

                return result;

            } else if (query is CJZ && HasSubQuery(query.ps())) { // has individual query as main table?
                statement = (CJZ)query;
                CmI mainTable = statement.ps();

                if (mainTable.U()) {
                    CJS subQuery = mainTable.S();
                    CJS normalized = NormalizeImplicitJoins(subQuery, joinType);
                    // The rebuilt main table keeps its x(), Y() and join and takes the normalized
                    // query, with the other parts left null.
                    mainTable = new CmI((string)null, (string)null, mainTable.x(), mainTable.Y(), mainTable.b(), (CmI)null, normalized, (CJo)null);
                }

                query.pB(mainTable);
                return query;

            } else {
                return query;
            }
        }

        ///<summary>Replaces the table prefixes of the columns in the query by the tables that are available in the query.</summary>
        private static CJS QualifyQueryColumns(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;

            Cod<Con> columns = statement.pf();

            Cor having = statement.F();
            Cor filter = statement.pX();

            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();

            Cod<Cmp> parameters = statement.N();
            // The tables from CmZ.K are what the prefixes are matched against.
            Cod<CmI> availableTables = CmZ.K(query);
            bool distinct = statement.Ei();
            Cov limit = statement.R();

            Cov offset = statement.Y();

            // Projection, groupings and orderings are changed in place, while filter and having
            // come back as new trees.
            columns = ReplaceProjectionPrefixes(columns, availableTables);
            filter = ReplaceCriteriaPrefixes(filter, availableTables);
            having = ReplaceCriteriaPrefixes(having, availableTables);
            groupings = ReplaceGroupingPrefixes(groupings, availableTables);
            orderings = ReplaceOrderingPrefixes(orderings, availableTables);

            // Each table's join criteria are rewritten too, and the tables list is updated in
            // place.
            for (int i = 0; i < tables.e(); ++i) {
                CmI table = tables.j(i);
                table = ReplaceJoinPrefixes(table, availableTables);
                tables.O(i, table);
            }

            CJS result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Removes the negations in the filter of the query.</summary>
        private static CJS RemoveNegations(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;

            Cod<Con> columns = statement.pf();

            Cor having = statement.F();
            Cor filter = statement.pX();

            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();

            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();

            Cov offset = statement.Y();

            // Only the filter is processed; having passes through unchanged.
            filter = RemoveNegation(filter);

            CJZ result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Moves columns to the left side of the comparisons in the filter of the query.</summary>
        private static CJS MoveColumnsLeft(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;

            Cod<Con> columns = statement.pf();

            Cor having = statement.F();
            Cor filter = statement.pX();

            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();

            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();

            Cov offset = statement.Y();

            // Only the filter is processed; having passes through unchanged.
            filter = MoveColumnLeft(filter);

            CJZ result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Removes constant conditions from the criteria of the query.</summary>
        private static CJS RemoveTautologies(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;

            Cod<Con> columns = statement.pf();

            Cor having = statement.F();
            Cor filter = statement.pX();

            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();

            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();

            Cov offset = statement.Y();

            bool changed = false;
            // Filter and having both go through RemoveTautology, and a new statement is built only
            // when a change is detected.
            Cor newFilter = (Cor)RemoveTautology(filter);

            // A reference comparison detects whether RemoveTautology returned a different object.
            if ((object)newFilter != (object)filter) {
                changed = true;
            }

            Cor newHaving = (Cor)RemoveTautology(having);

            if ((object)newHaving != (object)filter) {
                changed = true;
            }

            if (changed) {
                CJZ result = new CJZ(columns, newHaving, newFilter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
                result.S(query.I());

                return result;

            } else {
                return query;
            }
        }

        ///<summary>Removes constant conditions from the specified criteria.</summary>
        private static Cov RemoveTautology(Cov criteria) {
            // Works only on the criteria tree, through pr() and pB() on the operands; a returned
            // null means the whole criteria was dropped.
            Cov result = criteria;

            if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                if (CJK.And == logical.m()) {
                    // In an AND, a constant operand for which e(true) holds is dropped and the
                    // other side is processed; any other constant operand turns the whole AND into
                    // null.
                    if (left.pr()) {
                        CmA constant = left.pB();
                        bool isTrue = constant.e(true);

                        if (isTrue) {
                            result = RemoveTautology(right);
                        } else {
                            result = null;
                        }

                    } else if (right.pr()) {
                        CmA constant = right.pB();
                        bool isTrue = constant.e(true);

                        if (isTrue) {
                            result = RemoveTautology(left);
                        } else {
                            result = null;
                        }

                    } else {
                        Cov newLeft = RemoveTautology(left);
                        Cov newRight = RemoveTautology(right);

                        // Both surviving sides are joined again with AND; a side that became null
                        // is dropped, and when both did, the AND becomes null.
                        if (newLeft != null && newRight != null) {
                            result = new CoH(newLeft, CJK.And, newRight);
                        } else if (newLeft != null) {
                            result = newLeft;
                        } else if (newRight != null) {
                            result = newRight;
                        } else {
                            result = null;
                        }
                    }

                } else if (CJK.Or == logical.m()) {
                    // In an OR, a constant operand for which e(false) holds turns the whole OR
                    // into null; any other constant operand is dropped and the other side is
                    // processed.
                    if (left.pr()) {
                        CmA constant = left.pB();
                        bool isFalse = constant.e(false);

                        if (isFalse) {
                            result = null;
                        } else {
                            result = RemoveTautology(right);
                        }

                    } else if (right.pr()) {
                        CmA constant = right.pB();
                        bool isFalse = constant.e(false);

                        if (isFalse) {
                            result = null;
                        } else {
                            result = RemoveTautology(left);
                        }

                    } else {
                        Cov newLeft = RemoveTautology(left);
                        Cov newRight = RemoveTautology(right);

                        // Both surviving sides are joined again with OR; when either side became
                        // null, the whole OR becomes null.
                        if (newLeft != null && newRight != null) {
                            result = new CoH(newLeft, CJK.Or, newRight);
                        } else if (newLeft != null) {
                            result = null;
                        } else if (newRight != null) {
                            result = null;
                        } else {
                            result = null;
                        }
                    }
                }

            } else if (criteria is CoF) {
                CoF negation = (CoF)criteria;
                Cov operand = negation.c();

                if (operand.pr()) {
                    CmA constant = operand.pB();
                    bool isTrue = constant.e(true);

                    if (isTrue) {
                        result = new CoS((Cov)null, CIG.IsNull, (Cov)null);
                    } else {
                        result = null;
                    }

                } else {
                    Cov newOperand = RemoveTautology(operand);

                    // A rebuilt operand is wrapped again; when the operand became null, the
                    // negation is kept as it was.
                    if ((object)newOperand != (object)operand && newOperand != null) {
                        result = new CoF(newOperand);
                    }
                }

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;

                // A single comparison for which pr() holds is dropped by returning null.
                if (comparison.pr()) {
                    result = null;
                }
            }

            return result;
        }

        ///<summary>Moves columns that are compared with a literal to the left side of the comparison.</summary>
        private static Cor MoveColumnLeft(Cor criteria) {
            Cor result = criteria;

            if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                // AND and OR trees are rebuilt recursively even where no comparison changes.
                if (left is Cor) {
                    left = MoveColumnLeft((Cor)left);
                }
                if (right is Cor) {
                    right = MoveColumnLeft((Cor)right);
                }

                result = new CoH(left, logical.m(), right);

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;

                // Only comparisons with a CJJ on the right and a Cmp on the left are flipped, with
                // the operator mirrored: 5 < a becomes a > 5 and 5 >= a becomes a <= 5, while =
                // and <> keep their operator. Any other operator leaves the comparison as it is.
                if (comparison.x() is CJJ && comparison.F() is Cmp) {
                    switch (comparison.b()) {
                        case CIG.Equal:
                            result = new CoS(comparison.x(), CIG.Equal, comparison.F());
                            break;
                        case CIG.LessThan:
                            result = new CoS(comparison.x(), CIG.GreaterThan, comparison.F());
                            break;
                        case CIG.LessThanOrEqual:
                            result = new CoS(comparison.x(), CIG.GreaterThanOrEqual, comparison.F());
                            break;
                        case CIG.GreaterThan:
                            result = new CoS(comparison.x(), CIG.LessThan, comparison.F());
                            break;
                        case CIG.GreaterThanOrEqual:
                            result = new CoS(comparison.x(), CIG.LessThanOrEqual, comparison.F());
                            break;
                        case CIG.NotEqual:
                            result = new CoS(comparison.x(), CIG.NotEqual, comparison.F());
                            break;
                    }
                }
            }

            return result;
        }

        ///<summary>Removes negations by negating the negated criteria.</summary>
        private static Cor RemoveNegation(Cor criteria) {
            // Walks AND and OR trees and replaces every CoF with the negation of its operand, so
            // NOT (a = 1) becomes a <> 1.
            Cor result = criteria;

            if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                if (left is Cor) {
                    left = RemoveNegation((Cor)left);
                }
                if (right is Cor) {
                    right = RemoveNegation((Cor)right);
                }

                result = new CoH(left, logical.m(), right);

            } else if (criteria is CoF) {
                Cor operand = (Cor)((CoF)criteria).c();
                // The negation node disappears here; Negate decides what replaces its operand.
                result = Negate(operand);
            }

            return result;
        }

        ///<summary>Negates the specified criteria by negating its comparators.
        ///
        ///<remarks>Comparisons that cannot be negated by their comparator are wrapped into a negation.</remarks></summary>
        ///
        ///<returns>Returns the original object or a new one with pushed down negations.</returns>
        ///<see cref="RemoveNegation(Cor)"/>
        private static Cor Negate(Cor criteria) {
            Cor result = criteria;

            // CoX and CoW criteria have no operator to flip, so they keep an explicit CoF.
            if (criteria is CoX) {
                result = new CoF(criteria);

            } else if (criteria is CoW) {
                result = new CoF(criteria);

            } else if (criteria is CoH) { // NOT (X or Y) <==> NOT X AND NOT Y
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                CJK negatedOperator;

                if (logical.m() == CJK.And) {
                    negatedOperator = CJK.Or;
                } else {
                    negatedOperator = CJK.And;
                }

                // Each operand gets its own CoF, and the new tree is fed back through
                // RemoveNegation, so NOT (a = 1 AND b < 2) ends up as a <> 1 OR b >= 2.
                result = RemoveNegation(new CoH(new CoF(left), negatedOperator, new CoF(right)));

            } else if (criteria is CoF) {
                // A double negation, NOT NOT x, becomes x with its own negations removed.
                result = RemoveNegation((Cor)((CoF)criteria).c());

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;

                // Each comparator maps to its complement, for example < to >= and LIKE to NOT
                // LIKE, and the operands keep their order.
                switch (comparison.b()) {
                    case CIG.Equal:
                        result = new CoS(comparison.F(), CIG.NotEqual, comparison.x());
                        break;
                    case CIG.LessThan:
                        result = new CoS(comparison.F(), CIG.GreaterThanOrEqual, comparison.x());
                        break;
                    case CIG.LessThanOrEqual:
                        result = new CoS(comparison.F(), CIG.GreaterThan, comparison.x());
                        break;
                    case CIG.GreaterThan:
                        result = new CoS(comparison.F(), CIG.LessThanOrEqual, comparison.x());
                        break;
                    case CIG.GreaterThanOrEqual:
                        result = new CoS(comparison.F(), CIG.LessThan, comparison.x());
                        break;
                    case CIG.NotEqual:
                        result = new CoS(comparison.F(), CIG.Equal, comparison.x());
                        break;
                    case CIG.Like:
                        result = new CoS(comparison.F(), CIG.NotLike, comparison.x());
                        break;
                    case CIG.NotLike:
                        result = new CoS(comparison.F(), CIG.Like, comparison.x());
                        break;
                    // IS NULL, IN and BETWEEN have no complement here, so the comparison keeps an
                    // explicit CoF.
                    case CIG.IsNull:
                    case CIG.In:
                    case CIG.Between:
                        result = new CoF(comparison);
                        break;
                    case CIG.Quantified:
                        result = new CoS(comparison.F(), comparison.S(), comparison.x());
                        break;
                }
            }

            return result;
        }

        ///<summary>Rewrites sub-queries in the filter of the query as joins.</summary>
        private static CJS CriteriaSubQueriesToJoins(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;

            Cod<Con> columns = statement.pf();

            Cor having = statement.F();
            Cor filter = statement.pX();

            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            CmI mainTable = statement.ps();
            Cod<CmI> tables = statement.b();
            Cod<Cmp> parameters = statement.N();
            bool distinct = statement.Ei();
            Cov limit = statement.R();

            Cov offset = statement.Y();

            // Main table and filter travel in one-element arrays, so the recursive
            // SubQueryCriteriaToJoin can replace both.
            CmI[] tableRef = new CmI[1];
            tableRef[0] = mainTable;

            Cor[] filterRef = new Cor[1];
            filterRef[0] = filter;

            SubQueryCriteriaToJoin(columns, tableRef, filterRef);

            mainTable = tableRef[0];
            filter = filterRef[0];

            // The rebuilt main table is written to the first slot of the tables list in place; the
            // other tables stay.
            tables.O(0, mainTable);

            CJS result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), tables, parameters, distinct, limit, offset, statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Collects the tables that are backed by a query, including the right tables of their joins.</summary>
        private static Cod<CmI> GetQueryTables(Cod<CmI> tables) {
            // Only top-level tables for which HasSubQuery holds are looked at: the table itself is
            // collected when U() holds, and so is every right table on its join chain for which
            // U() holds. Query tables reached only through g() are not collected.
            Cod<CmI> result = new Cod<CmI>();

            for (int i = 0; i < tables.e(); i++) {
                CmI table = tables.j(i);

                if (HasSubQuery(table)) { // main table query or join left/right table query?
                    if (table.U()) {
                        result.Add(table);
                    }

                    if (table.q()) { // recursive joins?
                        CJd join = table.b();
                        CmI right;

                        // The loop follows the chain through each right table's join while q()
                        // holds for that right table.
                        do {
                            right = join.R();

                            if (right.U()) {
                                result.Add(right);
                            }

                            join = right.b();
                        } while (right.q());
                    }
                }
            }

            return result;
        }

        ///<summary>Finds the table of the given list that the specified column belongs to.
        ///
        ///A column without prefix belongs to a query table that projects it or to the only table in the list.</summary>
        private static CmI FindTable(Con column, Cod<CmI> tables) {
            // The column's prefix is the Y() of its table, or null when it has none.
            CmI result = null;

            string prefix = null;

            if (column.pV() != null) {
                prefix = column.pV().Y();
            }

            for (int i = 0; i < tables.e(); i++) {
                CmI table = tables.j(i);
                bool found = false;
                CmI match = null;

                // A query table matches when WI.FC accepts its Y() against the prefix, or, for an
                // unprefixed column, when CmZ.t finds the column in that query's projection.
                if (table.U()) {
                    if (WI.FC(table.Y(), prefix)) {
                        found = true;
                        match = table;

                    } else if (null == prefix) {
                        Con projected = CmZ.t(column, table.S().pf());

                        if (projected != null) {
                            found = true;
                            match = table;
                        }
                    }

                } else {
                    // A plain table matches by the same prefix test; failing that, a table that is
                    // alone in the list is taken directly, and otherwise the search moves on.
                    if (WI.FC(table.Y(), prefix)) {
                        found = true;
                        match = table;

                    } else if (1 == tables.e()) {
                        // The sole-table case sets result itself, so the copy below is skipped and
                        // the list's own object is returned.
                        found = true;
                        result = table;

                    } else {
                        continue;
                    }
                }

                if (found) {
                    if (result == null) {
                        // A matching plain table yields a new CmI from x() and Y(), and a matching
                        // query table yields its pG() cast to CmI; any other match leaves the
                        // result null.
                        if (IsPlainTable(match)) {
                            result = new CmI(match.x(), match.Y());

                        } else if (match.U()) {
                            result = (CmI)match.pG();
                        }
                    }

                    // The first match ends the search, so the order of the tables decides between
                    // several candidates.
                    break;
                }
            }

            return result;
        }

        ///<summary>Prefixes the columns of the query with the names of the query tables they belong to.</summary>
        private static CJS NormalizeNestedQueryTableNames(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            CJZ statement = (CJZ)query;
            Cod<Con> columns = statement.pf();

            Cor having = statement.F();
            Cor filter = statement.pX();

            Cod<CJr> orderings = statement.Ek();
            Cod<Cov> groupings = statement.Ep();
            Cod<CmI> tables = statement.b();

            Cod<Cmp> parameters = statement.N();
            if (!AnyHasSubQuery(tables)) { // any nested query in any joined table?
                return query;
            }

            CmI mainTable = statement.ps();
            // Across joins, prefixing is supported only for a main table without a join or with
            // exactly one entry in Eo(); anything else fails the step.
            bool hasJoin = mainTable.q();
            bool singleJoin = 1 == statement.Eo().e();

            bool supported = !hasJoin || singleJoin;

            if (!supported) {
                ThrowNotSupported("normalizeNestedQueryTableName", query);
            }

            // Columns are matched only against the query-backed tables from GetQueryTables, so an
            // unprefixed column gets the first such table whose projection contains it.
            Cod<CmI> queryTables = GetQueryTables(tables);
            PrefixProjection(queryTables, columns);

            if (hasJoin) {
                // Only the main table's first join has its criteria prefixed, and the rebuilt main
                // table replaces the first slot of the tables list.
                CJd join = PrefixJoinCriteria(mainTable.b(), queryTables);

                mainTable = new CmI(mainTable.e(), mainTable.l(), mainTable.x(), mainTable.Y(), join, mainTable.g(), mainTable.S(), mainTable.j());
                tables.O(0, mainTable);
            }

            orderings = PrefixOrderings(orderings, queryTables);
            groupings = PrefixGroupings(groupings, queryTables);
            having = PrefixCriteria(queryTables, having);
            filter = PrefixCriteria(queryTables, filter);

            CJZ result = new CJZ(columns, having, filter, orderings, groupings, statement.EE(), tables, parameters, statement.Ei(), statement.R(), statement.Y(), statement.x(), ((CoC)query).R());
            result.S(query.I());

            return result;
        }

        ///<summary>Rewrites comparisons with a sub-query in the given filter as inner joins of the main table with the sub-query's table.
        ///
        ///<remarks>Precondition: This method assumes that the specified arrays have a length of one.</remarks></summary>
        private static void SubQueryCriteriaToJoin(Cod<Con> columns, CmI[] tableRef, Cor[] filterRef) {
            // Handles filters of the form column op (sub-query): the sub-query's main table is
            // joined to the outer main table with an inner join on the column and the sub-query's
            // first projected column, and the sub-query's own filter takes the comparison's place.
            Cor filter = filterRef[0];

            if (filter is CoX || filter is CoS) {
                CmI mainTable = tableRef[0];
                CoS comparison = (CoS)filter;

                if (comparison.x() is CmU) { // sub-query test
                    CmU subQueryValue = (CmU)comparison.x();
                    CJS subQuery = subQueryValue.R();

                    // Sub-queries with an aggregate in their projection or with any grouping are
                    // rejected through ThrowNotSupported.
                    bool supported = !HasAggregate(subQuery.pf()) && subQuery.Ep().e() == 0;

                    if (!supported) {
                        ThrowNotSupported("normalizeCriteriaSubQuery", subQuery);
                    }

                    string mainAlias = mainTable.Y();
                    string subQueryAlias = subQuery.ps().Y();

                    // Equal aliases, compared case-sensitively, are made distinct: with both named
                    // T, the main table becomes T1 and the sub-query's table T2.
                    if (mainAlias.Equals(subQueryAlias)) {
                        mainAlias += "1";
                        subQueryAlias += "2";
                    }

                    CmI joinedTable = new CmI(subQuery.ps().e(), subQuery.ps().l(), subQuery.ps().x(), subQueryAlias);
                    CmI aliasedMainTable = new CmI(mainTable.e(), mainTable.l(), mainAlias, mainAlias);

                    Cod<CmI> mainTables = new Cod<CmI>();
                    mainTables.Add(aliasedMainTable);
                    // The left column is prefixed through a one-table list, so an unprefixed
                    // column gets the main alias.
                    Cov left = PrefixColumn(mainTables, (Con)comparison.F());

                    CmI aliasedJoinedTable = new CmI(joinedTable.e(), mainTable.l(), subQueryAlias, subQueryAlias);

                    Cod<CmI> joinedTables = new Cod<CmI>();
                    joinedTables.Add(aliasedJoinedTable);
                    // The right side is a new reference built from D() of the sub-query's first
                    // projected column and prefixed with the sub-query's alias, so with both
                    // tables named T the join compares T1.a with T2.b under the original
                    // comparator.
                    Cov right = PrefixColumn(joinedTables, new CJJ(subQuery.pf().j(0).D()));

                    CoS joinComparison = new CoS(left, comparison.b(), comparison.S(), right);
                    CJd join = new CJd(CIH.Inner, joinedTable, (Cor)joinComparison);

                    mainTable = new CmI(mainTable.e(), mainTable.l(), mainTable.x(), mainAlias, join, mainTable.g(), mainTable.S(), mainTable.j());

                    // The rewritten main table goes back through tableRef, where the caller and,
                    // in an AND or OR tree, the sibling comparisons pick it up.
                    tableRef[0] = mainTable;

                    // The sub-query's own filter, prefixed with its alias, replaces the
                    // comparison; a sub-query without filter leaves null in its place.
                    filterRef[0] = PrefixCriteria(joinedTables, subQuery.pX());

                    // Unprefixed projection columns are attributed to the main alias.
                    PrefixProjection(mainTables, columns);
                }
            } else if (filter is CoH) {
                CoH logical = (CoH)filter;
                Cov left = logical.l();

                Cor[] leftRef = new Cor[1];
                leftRef[0] = (Cor)left;

                Cov right = logical.R();

                Cor[] rightRef = new Cor[1];
                rightRef[0] = (Cor)right;

                // Both sides share tableRef, so the right side sees the main table as the left
                // side left it.
                SubQueryCriteriaToJoin(columns, tableRef, leftRef);
                SubQueryCriteriaToJoin(columns, tableRef, rightRef);

                // A side that became null is dropped from the AND or OR node, and when both did,
                // the filter becomes null.
                if (leftRef[0] != null && rightRef[0] != null) {
                    filterRef[0] = new CoH(leftRef[0], logical.m(), rightRef[0]);
                } else if (leftRef[0] != null) {
                    filterRef[0] = leftRef[0];
                } else if (rightRef[0] != null) {
                    filterRef[0] = rightRef[0];
                } else {
                    filterRef[0] = null;
                }
            }
        }

        ///<summary>Prefixes the unprefixed columns of the specified projection with the given tables.</summary>
        private static void PrefixProjection(Cod<CmI> tables, Cod<Con> columns) {
            // The list is changed in place; each entry is replaced by what PrefixColumn returns.
            for (int i = 0; i < columns.e(); ++i) {
                Con column = PrefixColumn(tables, columns.j(i));
                columns.O(i, column);
            }
        }

        /// <summary>Prefixes the unprefixed columns in the specified criteria with the given tables.</summary>
        private static Cor PrefixCriteria(Cod<CmI> tables, Cor criteria) {
            // CoX tests get their F() operand passed to PrefixColumn, which itself skips prefixed
            // references; CoW stays; CoF and AND/OR trees are rebuilt recursively; comparisons
            // prefix only unprefixed Con operands.
            Cor result = criteria;

            if (criteria is CoX) {
                CoX test = (CoX)criteria;
                Con column = PrefixColumn(tables, (Con)test.F());
                result = new CoX(column, test.g(), test.c(), test.b());

            } else if (criteria is CoW) {
                // left as it is

            } else if (criteria is CoF) {
                CoF negation = (CoF)criteria;
                result = new CoF(PrefixCriteria(tables, (Cor)negation.c()));

            } else if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                if (left is Cor) {
                    left = PrefixCriteria(tables, (Cor)left);
                }
                if (right is Cor) {
                    right = PrefixCriteria(tables, (Cor)right);
                }

                result = new CoH(left, logical.m(), right);

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;
                Cov left = comparison.F();
                Cov right = comparison.x();

                if (left is Con) {
                    Con column = (Con)left;
                    if (column.pV() == null) {
                        left = PrefixColumn(tables, column);
                    }
                }
                if (right is Con) {
                    Con column = (Con)right;
                    if (column.pV() == null) {
                        right = PrefixColumn(tables, column);
                    }
                }

                result = new CoS(left, comparison.b(), comparison.S(), right);
            }

            return result;
        }

        ///<summary>Prefixes the specified column with the table it belongs to, if it has no prefix yet.</summary>
        private static Con PrefixColumn(Cod<CmI> tables, Con column) {
            Con result = column;

            if (column is CJJ) {
                // Only references without a table are prefixed, and when FindTable finds nothing
                // the column is returned as it was.
                if (null == column.pV()) {
                    CmI table = FindTable(column, tables);

                    if (table != null) {
                        // A CmB keeps its kind and takes only the table; other references keep
                        // D(), and also t() when EC() holds.
                        if (column is CmB) {
                            result = new CmB(table);

                        } else {
                            CJJ reference = (CJJ)column;

                            if (reference.EC()) {
                                result = new CJJ(table, reference.D(), reference.t());

                            } else {
                                result = new CJJ(table, reference.D());
                            }
                        }
                    }
                }

            } else if (column is CJo) {
                CJo function = (CJo)column;

                // Function arguments are prefixed in place through O on the function's own
                // argument list, and the same function object is returned.
                for (int i = 0; i < function.j().e(); ++i) {
                    Cov argument = function.j().j(i);

                    if (argument is Con) {
                        argument = PrefixColumn(tables, (Con)argument);
                        function.j().O(i, argument);
                    }
                }

            } else if (column is CJG) {
                CJG expression = (CJG)column;
                CJT operation = (CJT)expression.EL();

                Cov left = operation.Eo();
                Cov right = operation.Ep();

                if (left is Con) {
                    left = PrefixColumn(tables, (Con)left);
                }
                if (right is Con) {
                    right = PrefixColumn(tables, (Con)right);
                }

                // Expressions are rebuilt with the prefixed operands, keeping t() and the Ek() of
                // the operation.
                result = new CJG(expression.t(), new CJT(operation.Ek(), left, right));
            }

            return result;
        }

        ///<summary>Gets whether the specified sub-query can be merged into the outer query.</summary>
        private static bool CanMerge(CJS outer, CJS inner) {
            // Merging needs a CJZ inner query with at most one table, joins in at most one of the
            // two queries, no inner limit under an aggregating or grouping outer query, and
            // compatible aggregate shapes.
            bool isSelect = inner is CJZ;
            bool innerWithoutJoins = !HasJoins(inner);
            bool outerWithoutJoins = !outer.ps().q();
            bool joinsAllowed = innerWithoutJoins || outerWithoutJoins;
            bool outerPlain = !HasAggregate(outer.pf()) && 0 == outer.Ep().e();
            bool innerPlain = !HasAggregate(inner.pf()) && 0 == inner.Ep().e();
            bool compatible = false;
            bool singleTable = true;
            // An inner limit blocks merging only when the outer query has aggregates or groupings.
            bool innerLimited = inner.R() != null;
            bool limitConflict = innerLimited && !outerPlain;

            if (inner is CJZ) {
                singleTable = ((CJZ)inner).b().e() <= 1;
            }

            // Both plain merge; an aggregating inner query under a plain outer one needs exactly
            // one column on each side; a plain inner query under an aggregating outer one merges;
            // both aggregating never merge. For example, SELECT x FROM (SELECT COUNT(y) x FROM T)
            // merges, but SELECT x, z over an inner query grouped by z does not.
            if (outerPlain && innerPlain) {
                compatible = true;

            } else if (outerPlain) {
                if (1 == outer.pf().e() && 1 == inner.pf().e()) {
                    compatible = true;
                }

            } else if (innerPlain) {
                compatible = true;
            }

            return isSelect && joinsAllowed && compatible && singleTable && !limitConflict;
        }

        ///<summary>Replaces a query without table by a query that only has its projection.</summary>
        private static CJS NormalizeNoTableQuery(CJS query) {
            // When CmZ.c holds, the query is replaced by a new CJZ built from a null CCJ that gets
            // only the projection through pw; every other clause is dropped.
            if (CmZ.c(query)) {
                CJZ result = new CJZ((CCJ)null);
                result.pw(query.pf());
                return result;
            }

            return query;
        }

        ///<summary>Merges the sub-queries of the main table and of its joined tables into the outer query.</summary>
        private static CJS ResolveSubQueryTables(CJS query) {
            if (!(query is CJZ)) {
                return query;
            }

            // Without any query-backed table the original statement is returned.
            CJZ result = (CJZ)query;

            // The main table's own query is merged first when CanMerge allows it, and the step
            // fails otherwise.
            if (HasSubQuery(query.ps())) {
                if (query.ps().U()) {
                    CJS subQuery = query.ps().S();
                    bool mergeable = CanMerge(query, subQuery);

                    if (mergeable) {
                        result = MergeMainTableQuery((CJZ)query, query.ps());
                    } else {
                        ThrowNotSupported("normalizeTableExprWithQuery", query);
                    }
                }

                // This test reads the original query, while MergeJoinedQueries then works on the
                // main table of the possibly merged result; a joined query that has joins itself
                // fails the step.
                bool joinedSubQuery = HasJoins(query) && HasSubQuery(query.ps().b().R());

                if (joinedSubQuery) {
                    CJS joinedQuery = query.ps().b().R().S();

                    if (!HasJoins(joinedQuery)) {
                        CmI mainTable = result.ps();
                        CmI[] tableRef = new CmI[1];
                        tableRef[0] = mainTable;
                        result = MergeJoinedQueries(result, tableRef);
                    } else {
                        ThrowNotSupported("normalizeTableExprWithQuery", query);
                    }
                }
            }

            return result;
        }

        ///<summary>Gets whether the specified table, its nested table or one of its joined tables is backed by a query.</summary>
        private static bool HasSubQuery(CmI table) {
            // A table counts when S() is set, when its nested table counts, or when any right
            // table on its join chain counts; null gives false.
            if (null == table) {
                return false;
            }

            bool result = false;

            if (table.S() != null) {
                result = true;
            } else if (table.g() != null) {
                result = HasSubQuery(table.g());
            }

            if (!result) {
                CJd join = table.b();

                while (join != null) {
                    CmI right = join.R();

                    if (HasSubQuery(right)) {
                        result = true;
                        break;
                    }

                    // The loop steps along the chain through each right table's own join, and the
                    // recursive call covers what hangs below each right table.
                    join = right.b();
                }
            }

            return result;
        }

        ///<summary>Gets whether any of the specified tables is backed by a query.</summary>
        private static bool AnyHasSubQuery(Cod<CmI> tables) {
            for (int i = 0; i < tables.e(); i++) {
                if (HasSubQuery(tables.j(i))) {
                    return true;
                }
            }

            return false;
        }

        ///<summary>Returns the smaller of the two literal limits; a literal limit of the inner query replaces a non-literal outer one.</summary>
        private static Cov MergeLimit(Cov outerLimit, Cov innerLimit) {
            // Outer 10 with inner 5 gives 5, and outer 5 with inner 10 keeps 5; a non-literal or
            // null outer limit is replaced by a literal inner one, and a non-literal inner limit
            // keeps the outer one.
            Cov result = outerLimit;

            if (innerLimit is Cmp) {
                if (outerLimit is Cmp) {
                    // Both literals are read through D(-1) before the comparison.
                    int outerValue = outerLimit.pB().D(-1);
                    int innerValue = innerLimit.pB().D(-1);

                    if (innerValue < outerValue) {
                        result = innerLimit;
                    }
                } else {
                    result = innerLimit;
                }
            }

            return result;
        }

        ///<summary>Replaces the table prefixes of the columns in the join criteria of the specified table.</summary>
        private static CmI ReplaceJoinPrefixes(CmI table, Cod<CmI> tables) {
            // Plain tables are returned as is. A nested table is rebuilt around its rewritten
            // inner table first, and a table with a join then gets rewritten criteria and a
            // recursively rewritten right table.
            CmI result = table;

            if (!IsPlainTable(table)) {
                if (table.v()) {
                    CmI nested = ReplaceJoinPrefixes(table.g(), tables);
                    table = new CmI(table.e(), table.l(), table.x(), table.Y(), table.b(), nested, table.S(), table.j());
                    result = table;
                }

                if (table.q()) {
                    CJd join = table.b();
                    Cor criteria = ReplaceCriteriaPrefixes(join.g(), tables);
                    CmI right = ReplaceJoinPrefixes(join.R(), tables);
                    join = new CJd(join.x(), right, criteria);
                    result = new CmI(table.e(), table.l(), table.x(), table.Y(), join, table.g(), table.S(), table.j());
                }
            }

            return result;
        }

        ///<summary>Merges the sub-query of the specified main table into the outer query.
        ///
        ///<remarks>Precondition: This method assumes that the main table of the specified outer query has a sub-query.</remarks></summary>
        private static CJZ MergeMainTableQuery(CJZ query, CmI table) {
            Cod<Con> columns = query.pf();
            Cor having = query.F();
            Cor filter = query.pX();
            Cod<CJr> orderings = query.Ek();
            Cod<Cov> groupings = query.Ep();
            bool distinct = query.Ei();
            Cov limit = query.R();
            Cov offset = query.Y();
            Cod<Cmp> parameters = query.N();
            CmI mainTable = query.ps();

            CJS subQuery = table.S();
            CJS inner;

            // A query for which CmZ.c holds is used as is, receiving a main table named
            // "NO_TABLE_QUERY_TABLE" when it has none; any other sub-query first has its own query
            // tables merged recursively.
            if (CmZ.c(subQuery)) {
                if (null == subQuery.ps()) {
                    subQuery.pB(new CmI("NO_TABLE_QUERY_TABLE"));
                }

                inner = subQuery;

            } else {
                inner = ResolveSubQueryTables(subQuery);
            }

            // The inner query's prefixes are qualified against its own tables before its
            // projection is read below.
            inner = QualifyQueryColumns(inner);

            Cod<Con> innerColumns = inner.pf();

            // When either step returned a new inner query, the table is rebuilt around it so that
            // later helpers read the rewritten projection.
            if ((object)subQuery != (object)inner) {
                table = new CmI(inner, table.x(), table.Y());
            }

            // Outer columns that refer to this table are rewritten against it, and outer wildcards
            // are expanded into the inner columns.
            columns = ExpandProjection(columns, table);

            if (HasJoinedTables(inner)) { // store alias information of the sub-query for successive updates of its name occurrences
                ClW<string, Cod<Con>> aliases = new ClW<string, Cod<Con>>();
                string innerAlias = WI.pj(table.Y());
                aliases.m(innerAlias, innerColumns);

                Cmr renamer = new Cmr(aliases);

                // The renamer works on the query object itself, so the expanded projection is
                // stored into it first and every clause is read back afterwards.
                query.pw(columns);
                CJH context = new CJH(null, query, CmK.Query);
                renamer.m(context);

                columns = query.pf();

                filter = query.pX();

                having = query.F();

                orderings = query.Ek();

                groupings = query.Ep();
            }

            // When the inner query has a filter, orderings or groupings and no joins, a CmX built
            // on the outer main table's Y() runs over the inner query.
            if (!(null == inner.pX() && inner.Ek().e() <= 0 && !(inner.Ep().e() > 0))) {
                if (!HasJoins(inner)) {
                    CmX renamer = new CmX(new CmI(mainTable.Y(), mainTable.Y()));
                    renamer.m(new CJH(null, inner, CmK.Query));
                }
            }

            // Aliases in the outer filter are resolved against the inner projection as rewritten
            // for this table, so a filter on an inner alias ends up on the inner column.
            Cod<Con> innerProjection = GetInnerProjection(table);
            filter = ResolveCriteriaAliases(filter, innerProjection);

            // Outer filter and having come first when ANDed with the inner ones, inner orderings
            // and groupings are appended to the outer lists, and MergeLimit picks the limit.
            filter = CombineFilters(filter, inner.pX());
            having = CombineGroupFilters(having, ((CJZ)inner).F());
            orderings = AppendOrderings(orderings, inner.Ek());
            groupings = AppendGroupings(groupings, inner.Ep());
            limit = MergeLimit(limit, inner.R());

            CJZ result;

            // When CmZ.v holds for the inner query, its whole table list becomes the outer one,
            // which an outer main table with a join cannot be combined with, so that case fails
            // the step.
            if (CmZ.v(inner)) {
                if (mainTable.q()) {
                    ThrowNotSupported("resolveMainTableWithQuery", query);
                }

                Cod<CmI> innerTables = ((CJZ)inner).b();

                result = new CJZ(columns, having, filter, orderings, groupings, query.EE(), innerTables, parameters, distinct, limit, offset, query.x(), ((CoC)query).R());
                result.S(query.I());

            } else {
                CmI resultTable = mainTable;
                string tableName = mainTable.x();

                if (tableName.StartsWith("NESTED_QUERY")) { // replace the "NESTED_QUERY" table by the table of the nested query
                    CmI innerTable = inner.ps();

                    // Without an outer join, the inner table's join and nesting are taken over,
                    // and the alias comes from the inner table only when the inner query has
                    // joins; with an outer join, the outer alias, join and nesting stay and only
                    // e(), l() and x() come from the inner table.
                    if (mainTable.b() == null) {
                        string resultAlias = HasJoinedTables(inner) ? innerTable.Y() : mainTable.Y();

                        resultTable = new CmI(innerTable.e(), innerTable.l(), innerTable.x(), resultAlias, innerTable.b(), innerTable.g(), (CJS)null, mainTable.j());

                    } else {
                        resultTable = new CmI(innerTable.e(), innerTable.l(), innerTable.x(), mainTable.Y(), mainTable.b(), mainTable.g(), (CJS)null, mainTable.j());
                    }
                }

                // A main table whose x() does not start with NESTED_QUERY is kept as it was.
                result = new CJZ(columns, having, filter, orderings, groupings, query.EE(), resultTable, parameters, distinct, limit, offset, query.x(), ((CoC)query).R());
                result.S(query.I());
            }

            return result;
        }

        /// <summary>Merges the sub-queries of the joined tables of the given main table into the outer query and rebuilds the join chain.
        ///
        ///<remarks>Precondition: This method assumes that the specified array has a length of one.</remarks></summary>
        private static CJZ MergeJoinedQueries(CJZ query, CmI[] tableRef) {
            // Rebuilds the chain starting from the main table without its join and appends each
            // joined table in order. Query-backed right tables are merged into the outer query and
            // replaced by a table built from the sub-query's Y() and the right table's alias;
            // other right tables are copied without their own join.
            CmI mainTable = tableRef[0];
            CJd join = mainTable.b();
            CmI result = new CmI(mainTable.e(), mainTable.l(), mainTable.x(), mainTable.Y(), (CJd)null, (CmI)null, mainTable.S(), mainTable.j());

            while (join != null) {
                CmI right = join.R();

                if (right.U()) {
                    CJS subQuery = right.S();

                    bool withoutFilter = null == subQuery.pX();
                    // A joined query with its own filter cannot be merged and fails the step, as
                    // does one that CanMerge rejects.
                    bool mergeable = CanMerge(query, subQuery) && withoutFilter;

                    if (mergeable) {
                        // query is reassigned, so each later merge and the final statement include
                        // all earlier merges.
                        query = MergeMainTableQuery(query, right);
                        CmI joined = new CmI(right.e(), right.l(), ((CoC)subQuery).Y(), right.Y());

                        result = AppendJoin(result, joined, join.x(), join.g());

                    } else {
                        ThrowNotSupported("normalizeTableExprWithQuery", query);
                    }

                } else {
                    CmI joined = new CmI(right.e(), right.l(), right.x(), right.Y(), (CJd)null, right.g(), right.S(), right.j());

                    result = AppendJoin(result, joined, join.x(), join.g());
                }

                // The walk follows the old right table's join, so the original chain drives the
                // loop while result is rebuilt.
                join = right.b();
            }

            tableRef[0] = result;

            // Every clause comes from the merged query, but the table comes from the rebuilt
            // chain.
            CJZ merged = new CJZ(query.pf(), query.F(), query.pX(), query.Ek(), query.Ep(), query.EE(), tableRef[0], query.N(), query.Ei(), query.R(), query.Y(), query.x(), ((CoC)query).R());
            merged.S(query.I());

            return merged;
        }

        ///<summary>Appends the given orderings to the specified list.</summary>
        private static Cod<CJr> AppendOrderings(Cod<CJr> orderings, Cod<CJr> additional) {
            // Adds to and returns the given outer list itself; no copy is made.
            for (int i = 0; i < additional.e(); i++) {
                orderings.Add(additional.j(i));
            }

            return orderings;
        }

        ///<summary>Appends the given groupings to the specified list.</summary>
        private static Cod<Cov> AppendGroupings(Cod<Cov> groupings, Cod<Cov> additional) {
            // Adds to and returns the given outer list itself; no copy is made.
            for (int i = 0; i < additional.e(); i++) {
                groupings.Add(additional.j(i));
            }

            return groupings;
        }

        ///<summary>Replaces the table prefixes of the specified projection.
        ///
        ///This method alters the specified list.</summary>
        private static Cod<Con> ReplaceProjectionPrefixes(Cod<Con> columns, Cod<CmI> tables) {
            // Each entry is replaced through O with the result of ReplacePrefix, which may be the
            // same object.
            for (int i = 0; i < columns.e(); ++i) {
                Con column = columns.j(i);

                column = ReplacePrefix(column, tables);

                columns.O(i, column);
            }

            return columns;
        }

        ///<summary>Replaces the specified column by the projected column whose alias matches the column name.</summary>
        private static Con ResolveAlias(Con column, Cod<Con> projection) {
            // Returns the first projected column whose t() matches the reference's D() under
            // ECB.U; a CJJ match is copied from its table and D(), and any other match is returned
            // as the same object. No match, a null D() or a non-CJJ input returns the column
            // unchanged.
            Con result = column;

            if (column is CJJ) {
                string name = column.D();

                for (int i = 0; i < projection.e(); i++) {
                    Con projected = projection.j(i);

                    if (name != null && ECB.U(name, projected.t())) {
                        if (column is CJJ) {
                            if (projected is CJJ) {
                                result = new CJJ(projected.pV(), projected.D());

                            } else {
                                result = projected;
                            }
                        }
                        break;
                    }
                }
            }

            return result;
        }

        ///<summary>Replaces the table prefixes of the columns in the specified groupings.</summary>
        private static Cod<Cov> ReplaceGroupingPrefixes(Cod<Cov> groupings, Cod<CmI> tables) {
            // Con groupings are replaced in place; other entries, such as numbers, stay.
            for (int i = 0; i < groupings.e(); ++i) {
                Cov value = groupings.j(i);

                if (value is Con) {
                    Con column = (Con)value;
                    column = ReplacePrefix(column, tables);

                    groupings.O(i, column);
                }
            }

            return groupings;
        }

        ///<summary>Replaces the table prefixes of the columns in the specified orderings.</summary>
        private static Cod<CJr> ReplaceOrderingPrefixes(Cod<CJr> orderings, Cod<CmI> tables) {
            // Orderings over Con values are rebuilt in place with the replaced column, keeping
            // b(), U() and N().
            for (int i = 0; i < orderings.e(); ++i) {
                CJr ordering = orderings.j(i);

                if (ordering.S() is Con) {
                    Con column = (Con)ordering.S();
                    column = ReplacePrefix(column, tables);
                    ordering = new CJr(column, ordering.b(), ordering.U(), ordering.N());

                    orderings.O(i, ordering);
                }
            }

            return orderings;
        }

        ///<summary>Replaces the table prefixes of the columns in the specified criteria.</summary>
        private static Cor ReplaceCriteriaPrefixes(Cor criteria, Cod<CmI> tables) {
            // Unlike PrefixCriteria, existing prefixes are rewritten: CoW stays, CoF and AND/OR
            // trees are rebuilt recursively, a CoX gets its Con operand replaced, and comparisons
            // get their Con operands replaced.
            Cor result = criteria;

            if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                if (left is Cor) {
                    left = ReplaceCriteriaPrefixes((Cor)left, tables);
                }
                if (right is Cor) {
                    right = ReplaceCriteriaPrefixes((Cor)right, tables);
                }

                result = new CoH(left, logical.m(), right);

            } else if (criteria is CoW) {
                // left as it is

            } else if (criteria is CoF) {
                CoF negation = (CoF)criteria;
                Cor operand = ReplaceCriteriaPrefixes((Cor)negation.c(), tables);

                result = new CoF(operand);

            } else if (criteria is CoX) {
                CoX test = (CoX)criteria;
                Cov value = test.F();

                if (value is Con) {
                    Con column = ReplacePrefix((Con)value, tables);

                    result = new CoX(column, test.g(), test.c(), test.b());
                }

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;
                Cov left = comparison.F();
                Cov right = comparison.x();

                if (left is Con) {
                    left = ReplacePrefix((Con)left, tables);
                }
                if (right is Con) {
                    right = ReplacePrefix((Con)right, tables);
                }

                result = new CoS(left, comparison.b(), comparison.S(), right);
            }

            return result;
        }

        ///<summary>Replaces aliases in the comparisons of the specified criteria by the columns of the given projection.</summary>
        private static Cor ResolveCriteriaAliases(Cor criteria, Cod<Con> projection) {
            // Only comparison operands are resolved, through b; CoW and CoX tests pass unchanged,
            // and CoF and AND/OR trees are rebuilt around resolved children.
            Cor result = criteria;

            if (criteria is CoH) {
                CoH logical = (CoH)criteria;
                Cov left = logical.l();
                Cov right = logical.R();

                if (left is Cor) {
                    left = ResolveCriteriaAliases((Cor)left, projection);
                }
                if (right is Cor) {
                    right = ResolveCriteriaAliases((Cor)right, projection);
                }

                result = new CoH(left, logical.m(), right);

            } else if (criteria is CoW) {
                // left as it is

            } else if (criteria is CoF) {
                CoF negation = (CoF)criteria;
                Cor operand = ResolveCriteriaAliases((Cor)negation.c(), projection);

                result = new CoF(operand);

            } else if (criteria is CoX) {
                // left as it is

            } else if (criteria is CoS) {
                CoS comparison = (CoS)criteria;
                Cov left = comparison.F();
                Cov right = comparison.x();

                if (left is Con) {
                    left = b((Con)left, projection);
                }
                if (right is Con) {
                    right = b((Con)right, projection);
                }

                result = new CoS(left, comparison.b(), comparison.S(), right);
            }

            return result;
        }

        ///<summary>Gets whether the specified query has joined tables.</summary>
        private static bool HasJoinedTables(CJS query) {
            // Same test as HasJoins; a null query gives false.
            return query != null && query.Eo().e() > 0;
        }

        ///<summary>Builds the projection of the query that backs the specified table, rewritten to the table's alias.</summary>
        private static Cod<Con> GetInnerProjection(CmI table) {
            Cod<Con> result = new Cod<Con>();

            // The result is a new list, so the query's own projection is not modified.
            Cod<Con> innerColumns = table.S().pf();

            for (int i = 0; i < innerColumns.e(); i++) {
                Con column = innerColumns.j(i);
                Con resolved = column;

                // When e() holds for the inner query, its columns are copied unchanged; otherwise
                // each is rewritten by a CmS for a table built from the inner main table's Y() and
                // this table's Y(), and a null rewrite result also keeps the original column.
                if (!((CoC)table.S()).e()) {
                    CmI innerTable = new CmI(table.S().ps().Y(), table.Y());
                    CmH rewriter = new CmS(innerTable);
                    rewriter.e(column);

                    Cov rewritten = (Con)rewriter.I();

                    if (rewritten != null) {
                        resolved = (Con)rewritten;
                    }
                }

                result.Add(resolved);
            }

            return result;
        }

        /// <summary>Combines the two filters with AND; a missing filter is left out.</summary>
        private static Cor CombineFilters(Cor outer, Cor inner) {
            // Outer comes first: F and G give F AND G, a missing side gives the other one, and
            // both missing give null.
            Cor result = outer;

            if (outer != null && inner != null) {
                result = new CoH(outer, CJK.And, inner);
            } else if (outer != null) {
                result = outer;
            } else if (inner != null) {
                result = inner;
            }

            return result;
        }

        ///<summary>Combines a copy of the outer criteria with the inner criteria using AND; a missing criteria is left out.</summary>
        private static Cor CombineGroupFilters(Cor outer, Cor inner) {
            // Differs from CombineFilters only in ANDing pG() of the outer criteria instead of the
            // outer object itself.
            Cor result = outer;

            if (inner != null) {
                if (outer != null) {
                    result = new CoH((Cov)outer.pG(), CJK.And, inner);

                } else {
                    result = inner;
                }
            }

            return result;
        }

        ///<summary>Rewrites the specified projection so that its columns refer to the given query table; wildcards are expanded.</summary>
        private static Cod<Con> ExpandProjection(Cod<Con> columns, CmI table) {
            Cod<Con> result = new Cod<Con>();

            for (int i = 0; i < columns.e(); ++i) {
                Con column = columns.j(i);

                Cod<Con> tableColumns = new Cod<Con>();
                bool fromTable = false;

                // A column refers to this table when WI.FC accepts its prefix, after WI.pj,
                // against the table's Y(); an unprefixed column is taken to refer to it in every
                // case.
                if (column.pV() != null) {
                    string prefix = WI.pj(column.pV().Y());

                    if (WI.FC(prefix, table.Y())) {
                        tableColumns = table.S().pf();
                        fromTable = true;
                    }

                } else {
                    tableColumns = table.S().pf();
                    fromTable = true;
                }

                if (fromTable) {
                    if (column is CmB) { // expand wildcard
                        for (int k = 0; k < tableColumns.e(); k++) {
                            Con tableColumn = tableColumns.j(k);

                            // Inner function columns are copied as they are; any other inner
                            // column is rewritten through a one-column wrapper query over its own
                            // table, or the inner main table, placed in a table with this table's
                            // x() and Y(), so the CmW rewrites the outer column against just that
                            // inner column.
                            if (tableColumn is CJo) {
                                result.Add(tableColumn);
                            } else {
                                Cod<Con> single = new Cod<Con>();
                                single.Add(tableColumn);

                                CmI source;
                                if (tableColumn.pV() != null) {
                                    source = tableColumn.pV();

                                } else {
                                    CmI innerTable = table.S().ps();
                                    source = new CmI(innerTable.x(), innerTable.Y());
                                }

                                CJZ wrapper = new CJZ(single, (Cor)null, (Cor)null, new Cod<CJr>(), new Cod<Cov>(), false, source, new Cod<Cmp>(), false, (Cov)null, (Cov)null, false, (CCJ)null);

                                CmI wrapperTable = new CmI((string)null, (string)null, table.x(), table.Y(), (CJd)null, (CmI)null, (CJS)wrapper, (CJo)null);
                                CmW rewriter = new CmW(wrapperTable);
                                rewriter.e(column);

                                result.Add((Con)rewriter.I());
                            }
                        }

                    } else {
                        // Columns other than CmB are rewritten directly against the table by a
                        // CmW.
                        CmW rewriter = new CmW(table);
                        rewriter.e(column);
                        column = (Con)rewriter.I();

                        result.Add(column);
                    }

                } else {
                    // Columns that refer to another table pass through unchanged.
                    result.Add(column);
                }
            }

            return result;
        }

        ///<summary>Gets whether the specified table is neither a query, a nested join nor a join.</summary>
        private static bool IsPlainTable(CmI table) {
            return !table.U() && !table.v() && !table.q();
        }

        ///<summary>Replaces the table prefix of the specified column by the matching table of the given list.</summary>
        private static Con ReplacePrefix(Con column, Cod<CmI> tables) {
            Con result = column;

            // Only prefixed references get a new table; the replacement is skipped when FindTable
            // finds nothing or returns the very object the column already refers to.
            if (column is CJJ && column.pV() != null) {
                CmI table = column.pV();
                CmI found = FindTable(column, tables);

                if (found != null && (object)found != (object)table) {
                    if (column is CmB) {
                        result = new CmB(found);

                    } else if (column.EC()) {
                        result = new CJJ(found, column.D(), column.t());

                    } else {
                        result = new CJJ(found, column.D());
                    }
                }

            } else if (column is CJo) {
                CJo function = (CJo)column;

                // CJJ arguments of a function are replaced in place on the function's own argument
                // list, and the same function object is returned.
                for (int i = 0; i < function.j().e(); ++i) {
                    Cov argument = function.j().j(i);

                    if (argument is CJJ) {
                        argument = ReplacePrefix((Con)argument, tables);
                        function.j().O(i, argument);
                    }
                }

            } else if (column is CJG) {
                CJG expression = (CJG)column;
                CJT operation = (CJT)expression.EL();

                Cov left = operation.Eo();
                Cov right = operation.Ep();

                if (left is Con) {
                    left = ReplacePrefix((Con)left, tables);
                }
                if (right is Con) {
                    right = ReplacePrefix((Con)right, tables);
                }

                // Expressions are rebuilt with the replaced operands, keeping t() and the Ek() of
                // the operation.
                result = new CJG(expression.t(), new CJT(operation.Ek(), left, right));
            }

            return result;
        }

        ///<summary>Gets whether the specified query has a projection and a main table.</summary>
        private static bool IsNormalizable(CoC query) {
            bool result = true;

            if (query.pf().e() == 0) {
                result = false;
            }

            if (query.ps() == null) {
                result = false;
            }

            return result;
        }

        ///<summary>Gets whether the specified query has joined tables.</summary>
        private static bool HasJoins(CJS query) {
            return query != null && query.Eo().e() > 0;
        }

        ///<summary>Gets whether the specified projection contains an aggregate column.</summary>
        private static bool HasAggregate(Cod<Con> columns) {
            bool result = false;

            for (int i = 0; i < columns.e(); i++) {
                if (IsAggregate(columns.j(i))) {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>Gets whether the specified column is, or contains, an aggregate function whose argument is not a single literal.</summary>
        private static bool IsAggregate(Cov column) {
            bool result = false;

            if (column is CJo) {
                CJo function = (CJo)column;
                Cod<Cov> arguments = function.j();

                // A function counts when CmZ.P accepts its D(), unless its only argument is a Cmp
                // literal: F(1) does not count, while F(x) does. Any other function counts when
                // one of its arguments does, at any depth; values that are not CJo never count.
                bool aggregate = CmZ.P(function.D());
                if (!aggregate) { // nested function or expression?
                    for (int i = 0; i < arguments.e(); i++) {
                        if (IsAggregate(arguments.j(i))) {
                            result = true;
                            break;
                        }
                    }

                } else {
                    bool literalArgument = false;

                    if (1 == arguments.e() && arguments.j(0) is Cmp) {
                        literalArgument = true;
                    }

                    if (!literalArgument) {
                        result = true;
                    }
                }
            }

            return result;
        }

        ///<summary>Raises an exception telling that the given normalization step is not supported for the specified query.</summary>
        private static void ThrowNotSupported(string step, CoC query) {
            // The query is written into the message by a CoU obtained from the query's R() value
            // when it is set, otherwise from CoU.F().
            CCJ context = query.R();

            CoU writer;
            if (null != context) {
                writer = CoU.O(query.R());

            } else {
                writer = CoU.F();
            }

            string message = "Normalization is not supported for the SQL statement '{0}'.";
            object[] arguments = new object[1];
            arguments[0] = writer.KI(query);

            // The exception returned by CmT.N is thrown with the step name; inside ApplySteps it
            // is caught and recorded, and the remaining steps still run.
            throw CmT.N(step, message, arguments);
        }

        ///<summary>Builds the list of normalization steps that are enabled in the given settings.</summary>
        private static CGr<CIX> GetSteps(CIW settings) {
            CGr<CIX> steps = new CGr<CIX>();

            // The four implicit-join options exclude each other: only the first enabled one, in
            // the order comma, natural, cross, inner, is added.
            if (settings.g()) {
                steps.Add(CIX.ImplicitJoinsAsComma);

            } else if (settings.P()) {
                steps.Add(CIX.ImplicitJoinsAsNatural);

            } else if (settings.q()) {
                steps.Add(CIX.ImplicitJoinsAsCross);

            } else if (settings.N()) {
                steps.Add(CIX.ImplicitJoinsAsInner);
            }
            // The remaining steps are independent and added in a fixed order, which is the order
            // ApplySteps runs them in; for example, right joins come before nested joins and
            // sub-query tables, and column prefixes come last.
            if (settings.Z()) {
                steps.Add(CIX.NestedQueryTableNames);
            }
            if (settings.qg()) {
                steps.Add(CIX.RightJoins);
            }
            if (settings.qa()) {
                steps.Add(CIX.NestedJoins);
            }
            if (settings.j()) {
                steps.Add(CIX.SubQueryTables);
            }
            if (settings.qN()) {
                steps.Add(CIX.NoTableQueries);
            }
            if (settings.v()) {
                steps.Add(CIX.JoinCriteriaToFilter);
            }
            if (settings.D()) {
                steps.Add(CIX.CriteriaSubQueries);
            }
            if (settings.b()) {
                steps.Add(CIX.Negations);
            }
            if (settings.R()) {
                steps.Add(CIX.ColumnsOnLeft);
            }
            if (settings.qq()) {
                steps.Add(CIX.Tautologies);
            }
            if (settings.qP()) {
                steps.Add(CIX.FunctionAliases);
            }
            if (settings.H()) {
                steps.Add(CIX.ColumnNames);
            }
            if (settings.c()) {
                steps.Add(CIX.Expressions);
            }
            if (settings.m()) {
                steps.Add(CIX.ColumnPrefixes);
            }

            return steps;
        }
    }
}
