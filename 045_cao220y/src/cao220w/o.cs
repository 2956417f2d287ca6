/*
 * Rewrites trees of expressions and predicates during normalization. PJZ visits each Pei, selects
 * the PCK rules (PP or Pf) that accept it for the current statement kind and table names, and
 * applies them in turn. PCY runs a PxM normalizer, keeps the last error it collected, and offers
 * static helpers that realias function calls and swap PVl nodes for matching candidates. PCP holds
 * two static transformer lists, and PCg applies such a list during a walk. PCl finds PAY and PAP
 * nodes and hands them to MELDANIX, which turns them into "EXPR" calls. PCl also moves NEGATE
 * outside MIN, MAX and similar calls. PCM is the shared recursive transformer that PCU and
 * MELDANIX override.
 */
using System;
using System.Collections.Generic;
namespace cao220w {
    /// <summary>
    /// A rewrite rule with two steps. PJZ first calls QH with the statement kind and the catalog,
    /// schema, table and column names, and calls bk only on the rules whose QH returned true.
    /// </summary>
    internal abstract class PCK
    {
        /// <summary>
        /// Returns the expression to use next; both subclasses return their argument unchanged when
        /// it is not a PVl they rewrite.
        /// </summary>
        protected internal abstract Pei bk(Pei expression);
        /// <summary>
        /// kind comes from PJZ.GetStatementKind (0, 1, 3, 4, 5 or 6); the catalog, schema and table
        /// names are all null when no PAx was found for the expression.
        /// </summary>
        protected internal abstract bool QH(int kind, string catalogName, string schemaName, string tableName, string columnName);
        /// <summary>
        /// Initializes a new instance of the <see cref="PCK">PCK</see> class.
        /// </summary>
        protected PCK()
        {
        }

    }
    /// <summary>
    /// Visitor that holds a list of rules and runs the matching ones on every Pei it visits. The
    /// expression then goes on to the base YRP walk.
    /// </summary>
    internal sealed class PJZ : YRP
    {
        /// <summary>
        /// Kept in registration order, and the order matters: each matching rule's bk receives the
        /// output of the rule before it.
        /// </summary>
        private PfU<PCK> rules;
        /// <summary>
        /// Initializes a new instance of the <see cref="PJZ">PJZ</see> class.
        /// </summary>
        public PJZ()
        {
            rules = new PfU<PCK>();
        }

        /// <summary>
        /// Registers a Pf rule. Pf.QH skips a null catalog, schema or table, but always runs the
        /// column comparison, so a null column does not act as a wildcard in the same way.
        /// </summary>
        public void r(string catalog, string schema, string table, string column, string qualifier)
        {
            Pf rule = new Pf(catalog, schema, table, column, qualifier);

            rules.Add(rule);
        }

        /// <summary>
        /// Registers a PP rule; any null argument skips that comparison, and the rule can only
        /// match when the statement kind is 1.
        /// </summary>
        public void K(string catalog, string schema, string table, string column)
        {
            PP rule = new PP(catalog, schema, table, column);

            rules.Add(rule);
        }

        /// <summary>
        /// Matching rules are chosen once, against the expression as it arrived, so a rewrite made
        /// by one rule cannot change which later rules run in this pass.
        /// </summary>
        protected override Pei lf(Pei expression)
        {
            int kind = GetStatementKind(expression);
            PCK[] matching = GetMatchingRules(kind, expression);
            foreach (PCK rule in matching)
            {
                // Chained: the rule sees the result of the previous rule, not the original
                // expression.
                expression = rule.bk(expression);
            }

            // The base walk sees the rewritten expression, not the original.
            Pei result = base.lf(expression);
            return result;
        }

        /// <summary>
        /// Gathers every rule whose QH accepts this expression, checked in registration order so
        /// the result keeps that order.
        /// </summary>
        private PCK[] GetMatchingRules(int kind, Pei expression)
        {
            PfU<PCK> matching = new PfU<PCK>();
            int count = rules.pS();
            // Looks up a PAx through dho.bR using Jf().K(); when Jf() is null, bR receives null
            // instead.
            PAx table = dho.bR(expression.Jf() == null ? null : expression.Jf().K());
            for (int index = 0; index < count; index++)
            {
                PCK rule = rules.DM(index);
                // Without a table only the column name is passed and the other three are null;
                // with a table, r(), G() and K() fill the catalog, schema and table slots in that
                // order.
                if (((table == null && rule.QH(kind, null, null, null, expression.r()))
                   || (table != null && rule.QH(kind, table.r(), table.G(), table.K(), expression.r()))))
                {
                    matching.Add(rule);
                }
            }

            // The matches are copied into a PCK array for the caller's foreach.
            PCK[] result = matching.d(typeof(PCK));
            return result;
        }

        /// <summary>
        /// Maps the current context to an int kind that rules test. Membership in dho.pZ() wins
        /// over the statement type: an expression in that list inside an update still yields 1, not
        /// 3.
        /// </summary>
        private int GetStatementKind(Pei expression)
        {
            // Stays 0 when no case applies; PP never matches kind 0, but Pf ignores kind.
            int kind = 0;
            // IndexOf searches the list for this expression; a result of -1 means it is absent.
            if (dho.pZ().IndexOf(expression) > -1)
            {
                kind = 1;
            }
            else if (dhn == PhJ.update)
            {
                kind = 3;
            }
            else if (dhn == PhJ.delete)
            {
                kind = 6;
            }
            else if (dhn == PhJ.insert)
            {
                kind = 5;
            }
            else if (dhn == PhJ.batchdml)
            {
                kind = 4;
            }

            return kind;
        }

        #region Column Rename
        /// <summary>
        /// Rule that accepts only kind-1 expressions whose names pass its filters. Its bk does not
        /// use those filters; it rebuilds a qualifying PVl from the expression's own values.
        /// </summary>
        internal sealed class PP : PCK
        {
            private string catalog, schema, table, column;
            public PP(string catalog, string schema, string table, string column)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
            }

            /// <summary>
            /// Only a PVl that is not a POs and whose Ju() is false is rebuilt. The new PVl takes
            /// its Jf(), its r() passed twice, and its JY(). Everything else passes through
            /// unchanged.
            /// </summary>
            protected internal override Pei bk(Pei expression)
            {
                if (expression is PVl && expression is POs == false && expression.Ju() == false)
                {
                    expression = new PVl(expression.Jf(), expression.r(), expression.r(), expression.JY());
                }

                Pei result = expression;
                return result;
            }

            /// <summary>
            /// Nested checks: kind must be 1, and each non-null filter must match through YTT.aR.
            /// Example: PP(null, "S", "T", null) accepts kind 1 with schema S and table T, for any
            /// catalog and column.
            /// </summary>
            protected internal override bool QH(int kind, string catalogName, string schemaName, string tableName, string columnName)
            {
                if (kind == 1)
                {
                    if (catalog == null || YTT.aR(catalogName, catalog))
                    {
                        if (schema == null || YTT.aR(schemaName, schema))
                        {
                            if (table == null || YTT.aR(tableName, table))
                            {
                                if (column == null || YTT.aR(columnName, column))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
        }
        #endregion

        #region Pseudocolumn
        /// <summary>
        /// Rule that accepts expressions by catalog, schema, table and column, for any statement
        /// kind. Its bk rebuilds a qualifying PVl so that it carries the stored qualifier.
        /// </summary>
        internal sealed class Pf : PCK
        {
            /// <summary>
            /// qualifier is used only by bk; the other four fields are used only by QH.
            /// </summary>
            private string catalog, schema, table, column, qualifier;

            public Pf(string catalog, string schema, string table, string column, string qualifier)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
                this.qualifier = qualifier;
            }

            /// <summary>
            /// kind is ignored. Example: Pf(null, null, "T", "C", q) accepts any kind when the
            /// table is T and the column is C; the column check always runs, even for a null column
            /// field.
            /// </summary>
            protected internal override bool QH(int kind, string catalogName, string schemaName, string tableName, string columnName)
            {
                if ((catalog != null && YTT.aR(catalogName, catalog) == false)
                    || (schema != null && YTT.aR(schemaName, schema) == false)
                    || (table != null && YTT.aR(tableName, table) == false)
                    || YTT.aR(columnName, column) == false)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// POs instances and non-PVl expressions pass through. When Ju() is true, the rebuilt
            /// PVl keeps t() between the qualifier and JY(); otherwise the shorter constructor is
            /// used.
            /// </summary>
            protected internal override Pei bk(Pei expression)
            {
                if (expression is PVl && expression is POs == false)
                {
                    if (expression.Ju() == true)
                    {
                        expression = new PVl(expression.Jf(), qualifier, expression.t(), expression.JY());
                    }
                    else
                    {
                        expression = new PVl(expression.Jf(), qualifier, expression.JY());
                    }
                }

                Pei result = expression;
                return result;
            }
        }

        #endregion
    }

    /// <summary>
    /// Runs PxM normalization and stores any error it collected for later reading. Also holds
    /// static helpers that realias function calls, replace PVl nodes with candidates, and classify
    /// normalization errors.
    /// </summary>
    internal sealed class PCY
    {
        /// <summary>
        /// Reset by every V call, so it only reflects the most recent call.
        /// </summary>
        private YDD normalizationError;

        /// <summary>
        /// Returns the same object it was given after normalizer.q has run on it, so any change is
        /// whatever q made to that object. Call F() afterwards to see the errors from this call.
        /// </summary>
        public PWx V(PWD statement, PWx expression, YCB context)
        {
            PfU<Exception> errors = new PfU<Exception>();
            // The errors list goes to the normalizer and is only checked after q returns.
            PxM normalizer = new PxM(statement, context, errors);
            normalizer.q(expression);
            PWx normalized = expression;
            // Normalization continues even when errors are collected. The expression is returned,
            // and the error is only read through F(). A clean run clears it.
            this.normalizationError = null;
            if (errors.pS() > 0)
            {
                // Several collected errors become one YDD; see CreateError.
                this.normalizationError = CreateError(errors);
            }

            PWx result = normalized;
            return result;
        }

        /// <summary>
        /// Returns null before the first V call and after any V call that collected no errors.
        /// </summary>
        public Exception F()
        {
            Exception result = normalizationError;
            return result;
        }

        /// <summary>
        /// Works in place on the list. A PVP whose Ju() is false is rebuilt with an alias only when
        /// no other PVP in the list has the same r() under YTT.aR. Example: for r() values X, X, Y,
        /// only the Y call is rebuilt, with Y as its second argument.
        /// </summary>
        public static void r(Peg<Pei> expressions)
        {
            // First pass: collect every PVP in the list, so the second pass can count name
            // clashes.
            PfU<PVP> functions = new PfU<PVP>();
            for (int index = 0; index < expressions.V(); index++)
            {
                Pei item = expressions.j(index);
                if (item is PVP)
                {
                    functions.Add((PVP)item);
                }
            }

            for (int index = 0; index < expressions.V(); index++)
            {
                Pei item = expressions.j(index);
                if (item is PVP)
                {
                    PVP function = (PVP)item;
                    if (function.Ju() == false)
                    {
                        int sameNameCount = 0;
                        // The count includes the function itself, because it is in the collected
                        // list; a count of 1 therefore means its name is unique.
                        for (int other = 0; other < functions.pS(); other++)
                        {
                            PVP candidate = functions.DM(other);
                            if (YTT.aR(candidate.r(), function.r()))
                            {
                                sameNameCount++;
                            }
                        }

                        if (sameNameCount == 1)
                        {
                            // When m() is "UDF", the alias is t(); otherwise the alias is r().
                            bool isUdf = function.m() != null && YTT.aR("UDF", function.m());
                            string alias = isUdf ? function.t() : function.r();
                            PVP aliased = new PVP(function.r(), alias, function.n(), function.F());
                            // Replaced at the same index; the list length does not change, so the
                            // outer loop's indexes stay valid.
                            expressions.d(index, aliased);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively replaces PVl nodes using the candidates list. A PVP is returned as the same
        /// reference when none of its arguments changed. A PAY is always rebuilt. A POs and any
        /// other unlisted type are returned unchanged.
        /// </summary>
        public static Pei F(Pei expression, Peg<Pei> candidates)
        {
            Pei result = expression;
            if (expression is PVP)
            {
                PVP function = (PVP)expression;
                Peg<PeD> arguments = new Peg<PeD>();
                bool changed = false;
                // Pei arguments recurse through F, and Peh arguments go through
                // ReplaceInPredicate. Any other argument is copied as is.
                foreach (PeD argument in function.n().K())
                {
                    if (argument is Pei)
                    {
                        Pei replaced = F((Pei)argument, candidates);
                        arguments.Add(replaced);
                        // Reference comparison: an argument counts as changed only if the
                        // recursive call returned a different object.
                        if (replaced != argument)
                        {
                            changed = true;
                        }
                    }
                    else if (argument is Peh)
                    {
                        Peh replaced = ReplaceInPredicate((Peh)argument, candidates);
                        arguments.Add(replaced);
                        if (replaced != argument)
                        {
                            changed = true;
                        }
                    }
                    else
                    {
                        arguments.Add(argument);
                    }
                }

                if (changed)
                {
                    // Rebuilt with the four-argument constructor from r(), t(), the new arguments
                    // and F().
                    result = new PVP(function.r(), function.t(), arguments, function.F());
                }
                else
                {
                    return function;
                }
            }
            else if (expression is PAY)
            {
                PAY placeholder = (PAY)expression;
                // JR() is cast to PAP, so a placeholder wrapping anything else throws
                // InvalidCastException here.
                PAP operation = (PAP)placeholder.JR();
                PeD left = operation.c();
                PeD right = operation.m();
                if (left is Pei)
                {
                    left = F((Pei)left, candidates);
                }

                if (right is Pei)
                {
                    right = F((Pei)right, candidates);
                }

                // Built anew even when neither side changed.
                result = new PAY(placeholder.t(), new PAP(operation.P(), left, right));
            }
            else if (expression is POs)
            {
                // Skip
            }
            else if (expression is PVl)
            {
                PVl column = (PVl)expression;
                // When Ju() is true, the PVl is rebuilt from Jf() and r() only, and the candidates
                // are not searched.
                if (column.Ju())
                {
                    result = new PVl(column.Jf(), column.r());
                }
                else
                {
                    PCh comparer = new PCh();
                    Pei match = null;
                    // The first candidate that PCh.vf matches wins, so candidate order decides
                    // ties.
                    foreach (Pei candidate in candidates.K())
                    {
                        if (comparer.vf(column, candidate) == true)
                        {
                            match = candidate;
                            break;
                        }
                    }

                    // A PVl match keeps this expression's Jf() when it has one; otherwise it takes
                    // the match's Jf(). The r() value always comes from the match. Example: a PVl
                    // with a null Jf() matching a candidate with Jf() A becomes a PVl with A and
                    // the candidate's r().
                    if (match is PVl)
                    {
                        if (column.Jf() != null)
                        {
                            result = new PVl(column.Jf(), match.r());
                        }
                        else
                        {
                            result = new PVl(match.Jf(), match.r());
                        }
                    }
                    else if (match is PVP && match.Ju())
                    {
                        // A matching PVP with Ju() true is rebuilt, passing false as the fourth
                        // constructor argument.
                        result = new PVP(match.r(), match.t(), ((PVP)match).n(), false, ((PVP)match).F());
                    }
                    else if (match != null)
                    {
                        // Any other match replaces the expression as is. With no match, result is
                        // still the original expression.
                        result = match;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Predicate counterpart of F. PeW and PeV are always rebuilt, and PeO is rebuilt only when
        /// its operand is a Peh. Pee, PeA and any other type are returned unchanged.
        /// </summary>
        private static Peh ReplaceInPredicate(Peh predicate, Peg<Pei> candidates)
        {
            Peh result = predicate;
            if (predicate is PeW)
            {
                PeW logical = (PeW)predicate;
                PeD left = logical.E();
                PeD right = logical.G();
                // Only operands that are themselves predicates recurse; non-predicate operands of
                // a PeW are kept as they are.
                if (left is Peh)
                {
                    left = ReplaceInPredicate((Peh)left, candidates);
                }

                if (right is Peh)
                {
                    right = ReplaceInPredicate((Peh)right, candidates);
                }

                result = new PeW(left, logical.y(), right);
            }
            else if (predicate is Pee)
            {
                // Skip
            }
            else if (predicate is PeO)
            {
                PeO negation = (PeO)predicate;
                PeD operand = negation.O();
                if (operand is Peh)
                {
                    Peh replaced = ReplaceInPredicate((Peh)operand, candidates);
                    result = new PeO(replaced);
                }
            }
            else if (predicate is PeA)
            {
                // Skip
            }
            else if (predicate is PeV)
            {
                PeV comparison = (PeV)predicate;
                PeD left = comparison.K();
                PeD right = comparison.L();
                if (left is Pei)
                {
                    left = F((Pei)left, candidates);
                }

                if (right is Pei)
                {
                    right = F((Pei)right, candidates);
                }

                // The comparison is rebuilt from K(), V(), c() and the new sides, with or without
                // a change.
                result = new PeV(left, comparison.V(), comparison.c(), right);
            }

            Peh output = result;
            return output;
        }

        /// <summary>
        /// Joins the YTT.AW text of every error, separated by YTT.dei, into one message. The result
        /// is labelled fatal if K accepts any error or its InnerException.
        /// </summary>
        private static YDD CreateError(System.Collections.Generic.IList<Exception> errors)
        {
            gZZ message = new gZZ();
            bool fatal = false;
            foreach (System.Exception error in errors)
            {
                // The separator is added only before the second and later entries, so it never
                // leads or trails.
                if (message.O() > 0)
                {
                    message.kY(YTT.dei);
                }

                message.kY(YTT.AW(error));
                if (K(error))
                {
                    fatal = true;
                }
                else if (K(error.InnerException))
                {
                    fatal = true;
                }
            }

            if (fatal)
            {
                YDD result = PJB.K("Fatal error on normalization", message.ToString());
                return result;
            }
            else
            {
                YDD result = PJB.K("Common error on normalization", message.ToString());
                return result;
            }
        }

        /// <summary>
        /// Net effect: every YDD is fatal except one whose n() equals "Normalization No Support
        /// Exception". A non-YDD exception, or null, is never fatal, because the is checks fail.
        /// </summary>
        public static bool K(System.Exception exception)
        {
            if (exception is YDD && YTT.aR("Column Ambiguous Exception", ((YDD)exception).n()))
            {
                return true;
            }
            else if (exception is YDD && YTT.aR("Table Ambiguous Exception", ((YDD)exception).n()))
            {
                return true;
            }
            else
            {
                if (exception is YDD && (YTT.aR("Normalization No Support Exception", ((YDD)exception).n()) == false))
                {
                    return true;
                }

                return false;
            }
        }

        public static bool L = false;
    }

    /// <summary>
    /// Static holder for two transformer lists, v and p. The private constructor means only the
    /// static fields are used.
    /// </summary>
    internal sealed class PCP
    {
        public static PfU<Pxg> v;
        public static PfU<Pxg> p;

        /// <summary>
        /// Both lists get new instances of the same five types in the same order, so the two lists
        /// share no transformer objects.
        /// </summary>
        static PCP()
        {
            v = new PfU<Pxg>();
            p = new PfU<Pxg>();
            v.Add(new PCe());
            v.Add(new PCA());
            v.Add(new PCO());
            v.Add(new PCV());
            v.Add(new PCn());
            p.Add(new PCe());
            p.Add(new PCA());
            p.Add(new PCO());
            p.Add(new PCV());
            p.Add(new PCn());
        }

        private PCP()
        {
        }
    }
    /// <summary>
    /// Visitor that offers each expression to a list of transformers, in list order.
    /// </summary>
    internal sealed class PCg : YRP
    {
        /// <summary>
        /// Holds the caller's list reference, so later changes to that list affect this visitor.
        /// </summary>
        private readonly System.Collections.Generic.IList<Pxg> transformers;

        public PCg(System.Collections.Generic.IList<Pxg> transformers)
        {
            this.transformers = transformers;
        }

        /// <summary>
        /// Only a PVP is offered, and only to PCR transformers. The first PCR whose G accepts it
        /// supplies the result, and the base walk is skipped.
        /// </summary>
        protected override PeD lf(PeD expression)
        {
            if (expression is PVP)
            {
                foreach (Pxg transformer in transformers)
                {
                    if (transformer is PCR)
                    {
                        PCR rewriter = (PCR)transformer;
                        // A fresh PCf for each check, with its t set from dhn.
                        PCf settings = new PCf();
                        settings.t = dhn;
                        if (rewriter.G((Pei)expression, settings) == true)
                        {
                            PeD rewritten = rewriter.K((Pei)expression, settings);
                            return rewritten;
                        }
                    }
                }
            }

            PeD result = base.lf(expression);
            return result;
        }

        /// <summary>
        /// Any Pei is offered in list order. A PCR that accepts returns at once. Other transformers
        /// whose bS accepts rewrite the expression, and later transformers see that rewritten form.
        /// </summary>
        protected override Pei lf(Pei expression)
        {
            foreach (Pxg transformer in transformers)
            {
                if (transformer is PCR)
                {
                    PCR rewriter = (PCR)transformer;
                    PCf settings = new PCf();
                    settings.t = dhn;
                    if (rewriter.G(expression, settings) == true)
                    {
                        Pei rewritten = (Pei)rewriter.K(expression, settings);
                        return rewritten;
                    }
                }
                else if (transformer.bS(expression) == true)
                {
                    expression = (Pei)transformer.bI(expression);
                }
            }

            // Reached only when no PCR accepted; the base walk gets the expression after any bS/bI
            // rewrites.
            Pei result = base.lf(expression);
            return result;
        }
    }

    /// <summary>
    /// Visitor that replaces PAY and PAP nodes with "EXPR" calls through MELDANIX. It also moves a
    /// NEGATE from inside MIN, MAX and similar calls to the outside, and walks table chains, joins
    /// and subqueries.
    /// </summary>
    internal sealed class PCl : YRP
    {
        /// <summary>If child expressions have placeholders, this expression also has such placeholders.</summary>
        private static bool ContainsPlaceholder(PeD expression)
        {
            // PAY and PAP count directly. A PVP checks its non-null arguments and stops at the
            // first hit. A Peh is delegated. Any other type yields false.
            bool found = false;
            if (expression is PAY)
            {
                found = true;
            }
            else if (expression is PAP)
            {
                found = true;
            }
            else if (expression is PVP)
            {
                PVP function = (PVP)expression;
                foreach (PeD argument in function.n().K())
                {
                    if ((argument == null))
                    {
                        continue;
                    }

                    // found is overwritten each time, but the loop breaks on true, so the result
                    // is true if any argument contains one.
                    found = ContainsPlaceholder(argument);
                    if (found == true)
                    {
                        break;
                    }
                }
            }
            else if (expression is Peh)
            {
                found = PredicateContainsPlaceholder((Peh)expression);
            }

            bool result = found;
            return result;
        }

        /// <summary>If child expressions have placeholders, this expression also has such placeholders.</summary>
        private static bool PredicateContainsPlaceholder(Peh predicate)
        {
            // A PeV checks both sides through ContainsPlaceholder. A PeW checks each side only
            // when it is a Peh or a PVP, and other operand types are not inspected. Other
            // predicate types yield false.
            bool found = false;
            if (predicate is PeV)
            {
                PeV comparison = (PeV)predicate;
                PeD left = comparison.K();
                PeD right = comparison.L();
                if (ContainsPlaceholder(left) || ContainsPlaceholder(right))
                {
                    found = true;
                }
            }
            else if (predicate is PeW)
            {
                PeW logical = (PeW)predicate;
                if (logical.E() is Peh)
                {
                    found = PredicateContainsPlaceholder((Peh)logical.E());
                }

                if (found == false && logical.E() is PVP)
                {
                    found = ContainsPlaceholder(logical.E());
                }

                if (found == false && logical.G() is Peh)
                {
                    found = PredicateContainsPlaceholder((Peh)logical.G());
                }

                if (found == false && logical.G() is PVP)
                {
                    found = ContainsPlaceholder(logical.G());
                }
            }

            bool result = found;
            return result;
        }

        /// <summary>
        /// Visits the subquery with a fresh PCl, then the next table, then the join's table and
        /// condition. The PAx is rebuilt only when one of these reports a change.
        /// </summary>
        protected override PAx lf(PAx table)
        {
            PAf subquery = table.x();
            PAx next = table.W();
            PVR join = table.q();
            bool changed = false;
            if (subquery != null)
            {
                YRP visitor = new PCl();
                // changed records only what lY returned; the same subquery reference is passed to
                // any rebuilt PAx.
                changed = visitor.lY(new PAD((PWx)subquery));
            }

            if (next != null)
            {
                PAx visited = this.lf(next);
                if (visited != next)
                {
                    next = visited;
                    changed = true;
                }
            }

            if (join != null)
            {
                PAx joinedTable = this.lf(join.i());
                Peh condition = this.lf(join.P());
                if (joinedTable != join.i() || condition != join.P())
                {
                    // The join is rebuilt only when its table or its condition came back as a
                    // different object.
                    join = new PVR(join.n(), joinedTable, condition, join.s(), join.B());
                    changed = true;
                }
            }

            if (changed == true)
            {
                // Every other constructor argument is copied from the original table.
                table = new PAx(table.r(), table.G(), table.K(), table.P(), join, next, subquery, table.y(), table.A(), table.O());
            }

            PAx result = table;
            return result;
        }

        /// <summary>
        /// First case that applies wins: the whole expression has a placeholder; then its JY() has
        /// one; then PCi.F accepts it. Anything else goes to the base walk.
        /// </summary>
        protected override Pei lf(Pei expression)
        {
            if (ContainsPlaceholder(expression) == true)
            {
                MELDANIX encapsulator = new MELDANIX();
                encapsulator.n((PeD)expression);
                Pei encapsulated = (Pei)encapsulator.n();
                return encapsulated;
            }
            else if (expression.JY() != null && (ContainsPlaceholder(expression.JY()) == true))
            {
                MELDANIX encapsulator = new MELDANIX();
                encapsulator.n(expression.JY());
                // Only JY() is converted; the result is a new PVl built from r() and the converted
                // value.
                Pei encapsulated = new PVl(expression.r(), encapsulator.n());
                return encapsulated;
            }
            else if (PCi.F(expression) == true)
            {
                PVP user = (PVP)expression;
                // The rewrite applies only when the call has exactly one argument and that
                // argument is itself a function call. Calls with more arguments, or a non-call
                // argument, go to the base walker below.
                if (user.n().V() == 1 && user.n().j(0) is PVP)
                {
                    PVP negation = (PVP)user.n().j(0);
                    if (YTT.aR("NEGATE", negation.r()))
                    {
                        // Takes NEGATE's first argument. Example: MIN(NEGATE(x)) becomes
                        // NEGATE(MAX(x)), MAX(NEGATE(x)) becomes NEGATE(MIN(x)), and another call
                        // G(NEGATE(x)) becomes NEGATE(G(x)).
                        PeD operand = negation.n().j(0);
                        if (YTT.aR("MIN", user.r()))
                        {
                            // The new call is built from the old call's argument list, and the
                            // first entry of that list is then set to the unwrapped operand.
                            user = new PVP("MAX", user.t(), user.n());
                            user.n().d(0, operand);
                        }
                        else if (YTT.aR("MAX", user.r()))
                        {
                            user = new PVP("MIN", user.t(), user.n());
                            user.n().d(0, operand);
                        }
                        else
                        {
                            user.n().d(0, operand);
                        }

                        // The call goes into NEGATE's first slot, and the outer NEGATE takes the
                        // call's t() as its second argument.
                        negation.n().d(0, user);
                        negation = new PVP("NEGATE", user.t(), negation.n());
                        Pei rewritten = negation;
                        return rewritten;
                    }

                    // A single call argument that is not NEGATE goes to the base walk.
                    Pei visited = base.lf(expression);
                    return visited;
                }
            }

            return base.lf(expression);
        }

        /// <summary>
        /// A bare PAP met anywhere in the walk is turned into an "EXPR" call; everything else goes
        /// to the base walk.
        /// </summary>
        protected override PeD lf(PeD expression)
        {
            PeD result;
            if (expression is PAP)
            {
                MELDANIX encapsulator = new MELDANIX();
                encapsulator.n(expression);
                result = encapsulator.n();
            }
            else
            {
                result = base.lf(expression);
            }

            return result;
        }
    }
    internal abstract partial class PCM
    {
        /// <summary>
        /// The expression most recently passed to n(PeD).
        /// </summary>
        protected internal PeD t;
        /// <summary>
        /// Context marker: 0 until the first typed dispatch, then b for a Pei root or c for a Peh
        /// root. It is a while inside function arguments. It is set only while still 0, so the
        /// root's type decides it.
        /// </summary>
        protected internal PCM.PO p;
        /// <summary>
        /// The result of the last n(PeD) call, returned by n(); it is null before the first call.
        /// </summary>
        private PeD transformed;
        /// <summary>
        /// Initializes a new instance of the <see cref="PCM">PCM</see> class.
        /// </summary>
        protected internal PCM()
        {
            p = 0;
        }

        /// <summary>
        /// Transforms <see cref="PeD">PeD</see> value. If same reference, it does not be transformed.
        /// </summary>
        /// <returns>A value which yields whether it be transformed.</returns>
        protected internal bool n(PeD expression)
        {
            // Call n(expression) first, then n() to read the result; the true/false return
            // compares references only.
            t = expression;
            transformed = bT(t);
            bool changed = transformed != t;
            return changed;
        }

        protected internal PeD n()
        {
            PeD result = transformed;
            return result;
        }

        /// <summary>
        /// Dispatches a Pei or a Peh to its overload and records the root kind in p. Any other PeD
        /// is returned unchanged.
        /// </summary>
        protected internal virtual PeD bT(PeD expression)
        {
            PeD visited = expression;
            if (expression is Pei)
            {
                if (p == 0)
                {
                    p = PO.b;
                }

                visited = bT((Pei)expression);
            }
            else if (expression is Peh)
            {
                if (p == 0)
                {
                    p = PO.c;
                }

                visited = bT((Peh)expression);
            }

            PeD result = visited;
            return result;
        }

        /// <summary>
        /// Sends each known Pei subtype to its own overload; unknown types come back unchanged.
        /// </summary>
        protected internal virtual Pei bT(Pei expression)
        {
            Pei result;
            if (expression is PVl)
            {
                result = bT((PVl)expression);
            }
            else if (expression is PVP)
            {
                result = bT((PVP)expression);
            }
            else if (expression is PAY)
            {
                result = bT((PAY)expression);
            }
            else if (expression is Pen)
            {
                result = bT((Pen)expression);
            }
            else if (expression is PAO)
            {
                result = bT((PAO)expression);
            }
            else
            {
                result = expression;
            }

            return result;
        }

        protected internal virtual Pei bT(PVl column)
        {
            Pei result = column;
            return result;
        }

        protected internal virtual Pei bT(PVP function)
        {
            Peg<PeD> arguments = new Peg<PeD>();
            // p is saved and set to a while the arguments are visited, then restored, so nested
            // calls see a and the caller's context comes back afterwards.
            PCM.PO previous = p;
            p = PO.a;
            bool changed = false;
            foreach (PeD argument in function.n().K())
            {
                PeD visited = bT(argument);
                arguments.Add(visited);
                if (visited != argument)
                {
                    changed = true;
                }
            }

            p = previous;
            // Function calls are rebuilt only when an argument changed, and the F field is carried
            // over; otherwise the same call is returned.
            if (!changed)
            {
                return function;
            }
            Pei result = new PVP(function.r(), function.t(), arguments, function.Ju(), function.F());
            return result;
        }

        /// <summary>
        /// Visits both operands of the PAP behind JR(). The PAY is rebuilt only when either operand
        /// came back as a different object; otherwise the same placeholder is returned.
        /// </summary>
        protected internal virtual Pei bT(PAY placeholder)
        {
            PAP operation = (PAP)placeholder.JR();
            PAP rewritten = operation;
            PeD left = operation.c();
            PeD right = operation.m();
            PeD newLeft = bT(left);
            PeD newRight = bT(right);
            if (newLeft != left || newRight != right)
            {
                rewritten = new PAP(operation.P(), newLeft, newRight);
            }

            Pei result;
            if (rewritten != operation)
            {
                result = new PAY(placeholder.t(), rewritten);
            }
            else
            {
                result = placeholder;
            }

            return result;
        }

        protected internal virtual Pei bT(PAO expression)
        {
            Pei result = expression;
            return result;
        }

        protected internal virtual Pei bT(Pen expression)
        {
            Pei result = expression;
            return result;
        }

        /// <summary>
        /// PeW, PeV and PeO are rebuilt only when a child changed, and PeV keeps its s() value. All
        /// other predicates are returned unchanged.
        /// </summary>
        protected internal virtual Peh bT(Peh predicate)
        {
            if (predicate is PeW)
            {
                PeW logical = (PeW)predicate;
                PeD left = logical.E();
                PeD newLeft = bT(left);
                PeD right = logical.G();
                PeD newRight = bT(right);
                if ((left != newLeft) || (right != newRight))
                {
                    return new PeW(newLeft, logical.y(), newRight);
                }
            }
            else if (predicate is PeV)
            {
                PeV comparison = (PeV)predicate;
                PeD left = comparison.K();
                PeD newLeft = bT(left);
                PeD right = comparison.L();
                PeD newRight = bT(right);
                if ((left != newLeft) || (right != newRight))
                {
                    return new PeV(newLeft, comparison.V(), comparison.c(), newRight, comparison.s());
                }
            }
            else if (predicate is PeO)
            {
                PeO negation = (PeO)predicate;
                PeD operand = negation.O();
                PeD newOperand = bT(operand);
                if (operand != newOperand)
                {
                    return new PeO(newOperand);
                }
            }

            return predicate;
        }

    }
    /// <summary>
    /// Predicate walker that wraps every non-predicate operand of a PeW or PeO in a PeV comparison
    /// against TRUE, using PhC.predict and the text "PREDICT TRUE". Other predicate types go to the
    /// base PCM walk.
    /// </summary>
    internal sealed class PCU : PCM
    {
        protected internal override Peh bT(Peh predicate)
        {
            if (predicate is PeW)
            {
                PeW logical = (PeW)predicate;
                PeD left = logical.E();
                if (left is Peh)
                {
                    left = bT((Peh)left);
                }
                else
                {
                    // Always wrapped, so any PeW with a non-predicate side is rebuilt; the literal
                    // comes from POD.t().
                    left = new PeV(left, PhC.predict, "PREDICT TRUE", new POi(POD.t()));
                }

                PeD right = logical.G();
                if (right is Peh)
                {
                    right = bT((Peh)right);
                }
                else
                {
                    right = new PeV(right, PhC.predict, "PREDICT TRUE", new POi(POD.t()));
                }

                // Reference checks; when both sides are predicates and came back unchanged, the
                // original PeW is returned.
                if (left != logical.E() || right != logical.G())
                {
                    return new PeW(left, logical.y(), right);
                }
            }
            else if (predicate is PeO)
            {
                PeO negation = (PeO)predicate;
                PeD operand = negation.O();
                // A NOT whose operand is not a predicate is compared against TRUE in the same way.
                // Predicate operands are rewritten like AND/OR operands.
                if (operand is Peh == false)
                {
                    POD literal = new POD(POT.boolean, "TRUE");
                    return new PeO(new PeV(operand, PhC.predict, "PREDICT TRUE", new POi(literal)));
                }
                Peh inner = bT((Peh)operand);
                if (inner != operand)
                {
                    return new PeO(inner);
                }
            }
            else
            {
                return base.bT(predicate);
            }

            return predicate;
        }
    }
    /// <summary>
    /// Transformer that turns PAP nodes into "EXPR" calls. The arguments are a POi built from the
    /// PAP's x(), then the converted left and right operands. PAY nodes and EXPR calls wrapping a
    /// single PAP are converted the same way.
    /// </summary>
    internal sealed class MELDANIX : PCM
    {
        /// <summary>
        /// Converts every PAP, nested ones included, because both operands go back through bT.
        /// Example: PAP(op1, a, PAP(op2, b, c)) becomes EXPR(op1, a, EXPR(op2, b, c)).
        /// </summary>
        protected internal override PeD bT(PeD expression)
        {
            PeD result;
            if (expression is PAP)
            {
                PAP operation = (PAP)expression;
                PeD left = operation.c();
                PeD right = operation.m();
                Peg<PeD> arguments = new Peg<PeD>();
                arguments.Add(new POi(POT.b, operation.x()));
                arguments.Add(bT(left));
                arguments.Add(bT(right));
                PVP function = new PVP("EXPR", arguments);
                result = function;
            }
            else
            {
                result = base.bT(expression);
            }

            return result;
        }

        protected internal override Pei bT(PAY placeholder)
        {
            PAP operation = (PAP)placeholder.JR();
            // The cast holds because bT on a PAP always returns the new PVP.
            PVP function = (PVP)bT((PeD)operation);
            Pei result;
            // When Ju() is true, the placeholder's t() is carried into the call; otherwise the
            // shorter constructor is used.
            if (placeholder.Ju() == true)
            {
                result = new PVP(function.r(), placeholder.t(), function.n(), function.F());
            }
            else
            {
                result = new PVP(function.r(), function.n(), function.F());
            }

            return result;
        }

        protected internal override Pei bT(PVP function)
        {
            if (YTT.aR("EXPR", function.r()) == true)
            {
                // An EXPR call whose only argument is a PAP is flattened. The converted PAP's
                // arguments replace the single argument, and the outer call's t() and F() are
                // kept.
                if (function.n().V() == 1 && function.n().j(0) is PAP)
                {
                    PVP inner = (PVP)bT(function.n().j(0));
                    Pei rewritten = new PVP(function.r(), function.t(), inner.n(), function.F());
                    return rewritten;
                }
            }

            // Other calls take the PCM argument walk, which routes each argument through the
            // bT(PeD) override above, so PAP arguments are converted too.
            Pei result = base.bT(function);
            return result;
        }
    }
}
