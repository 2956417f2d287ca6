/*
 * Defines the rule set of a query-tree normalization pipeline. Each rule has a shared base that
 * first asks OperatorIsMine and only then calls TransformOperator on the same node, which it
 * rewrites in place. Most rules use CheckSelect as that gate. A rule either builds a chain of
 * rewriters, each new one taking the previous one as its first argument, and calls A on the
 * outermost one with the node and the shared constructorCache, or it wraps the node in a CQZ and
 * runs a visitor's X. Visitor-based rules append their exceptions to the shared log.
 * OperatorScanner walks a tree once and records three flags, which the gates of three rules read.
 */
using System;
using System.Collections.Generic;

namespace jwo200r
{
    /// <summary>One action in the pipeline of transformations.</summary>
    internal abstract class NormalizationRule
    {
        /// <summary>The kind of this rule.</summary>
        protected internal readonly Cvd mode;
        /// <summary>The context handed to the rewriters.</summary>
        protected internal readonly CYi constructorCache;

        /// <summary>The implementation-specific manipulation of the operator.</summary>
        protected internal abstract void TransformOperator(Cvj root);
        /// <summary>The implementation-specific selection of certain operators to work on.</summary>
        protected internal abstract bool OperatorIsMine(Cvj root);

        /// <summary>
        /// Both fields are readonly and set only here. Most subclasses pass a fixed Cvd.
        /// AggregateRule and DialectRewriteRule take the mode from their caller and branch on it
        /// later in TransformOperator.
        /// </summary>
        protected internal NormalizationRule(Cvd type, CYi constructorCache)
        {
            this.mode = type;
            this.constructorCache = constructorCache;
        }

        /// <summary>Applies the rule if it accepts the node.</summary>
        /// <param name="root">The node subject to rewrite.</param>
        public void WrapRoot(Cvj root)
        {
            // check
            bool isMine = OperatorIsMine(root);
            // A declined node is left untouched and nothing is logged. When TransformOperator is
            // entered through this gate, the unchecked (Cad) casts in the subclasses hold, because
            // their gates accept only Cad nodes.
            if (!isMine)
            {
                return;
            }
            // call
            TransformOperator(root);
        }

        /// <summary>
        /// Common gate used by most rules. It returns true only when the node is a Cad, its iJ()
        /// collection has a nonzero O(), and its iW() is not null. For example, a Cad whose iJ() is
        /// empty yields false even when iW() is set, and any non-Cad yields false without either
        /// call.
        /// </summary>
        protected internal static bool CheckSelect(Cvj a)
        {
            bool result;
            if (!(a is Cad))
            {
                result = false;
            }
            else
            {
                // Both checks run even after the first has already failed, so iW() is still called
                // on a node with an empty iJ(). The result is the AND of the two tests.
                var accepted = true;
                if (a.iJ().O() == 0)
                {
                    accepted = false;
                }
                if (a.iW() == null)
                {
                    accepted = false;
                }
                result = accepted;
            }
            return result;
        }

        /// <summary>
        /// The pipeline calls this to label its trace output after each rule has run.
        /// </summary>
        public Cvd GetMode()
        {
            var a = mode;
            return a;
        }
    }

    /// <summary>
    /// Rewrites aggregates in one of four variants chosen by the mode passed in. The pipeline gives
    /// it exactly one of the four aggregate modes and adds at most one such rule per run.
    /// </summary>
    internal sealed class AggregateRule : NormalizationRule
    {
        /// <summary>
        /// Here the shared exception list is only handed to the rewriters. TransformOperator has no
        /// catch, so an exception thrown by A leaves WrapRoot and the pipeline loop.
        /// </summary>
        private IList<Exception> log;

        public AggregateRule(Cvd mode, CYi constructorCache, IList<Exception> log)
            : base(mode, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            // Default uses CHk with no inner rewriter. Count, DistinctCount and Simple each wrap a
            // fresh CHC and differ only in the CGZ value. A mode outside these four leaves
            // rewriter null, and the node is returned unchanged.
            CHk rewriter = null;
            if (Cvd.AggregateDefault == mode)
            {
                rewriter = new CHk(null, log, CGZ.Default);
            }
            else if (Cvd.AggregateCount == mode)
            {
                rewriter = new CHk(new CHC(null, log), log, CGZ.Count);
            }
            else if (Cvd.AggregateDistinctCount == mode)
            {
                rewriter = new CHk(new CHC(null, log), log, CGZ.DistinctCount);
            }
            else if (Cvd.AggregateSimple == mode)
            {
                rewriter = new CHk(new CHC(null, log), log, CGZ.Simple);
            }
            if (rewriter == null)
            {
                return;
            }
            // The cast holds when reached through WrapRoot, because CheckSelect accepted only Cad
            // nodes.
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Builds a three-level chain in which each new rewriter receives the previous one as its first
    /// argument: CHm at the bottom, CHQ around it, and CPT outermost. Only the outermost rewriter's
    /// A is called.
    /// </summary>
    internal sealed class ExpressionChainRule : NormalizationRule
    {
        private IList<Exception> log;

        public ExpressionChainRule(CYi constructorCache, IList<Exception> log) : base(Cvd.ExpressionChain, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            // The null first argument makes CHm the innermost rewriter, with nothing below it.
            CYH rewriter = new CHm(null, log);
            rewriter = new CHQ(rewriter, log);
            rewriter = new CPT(rewriter, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Runs a single CwL rewriter with no inner rewriter and the TypedExpression mode. The same CwL
    /// type, given other modes, forms the base of the four-level Primary and Secondary chains
    /// further down.
    /// </summary>
    internal sealed class TypedExpressionRule : NormalizationRule
    {
        private IList<Exception> log;

        public TypedExpressionRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.TypedExpression, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CwL rewriter = new CwL(Cvd.TypedExpression, null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Tree-pass rules wrap the node in a new CQZ and hand it to a fresh visitor's X. Any exception
    /// is appended to the shared log instead of stopping the pipeline, so the later rules still
    /// run.
    /// </summary>
    internal sealed class FirstTreePassRule : NormalizationRule
    {
        private IList<Exception> log;

        public FirstTreePassRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.FirstTreePass, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CQZ tree = new CQZ(root);
            try
            {
                new CHv().X(tree);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Same shape as FirstTreePassRule, but with CYZ as the visitor.
    /// </summary>
    internal sealed class SecondTreePassRule : NormalizationRule
    {
        private IList<Exception> log;

        public SecondTreePassRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.SecondTreePass, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CQZ tree = new CQZ(root);
            try
            {
                new CYZ().X(tree);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Runs CPT alone with no inner rewriter. CPT is also the outermost layer of the
    /// ExpressionChain, PrimaryExpressionChain, SecondaryExpressionChain and InitialChain rules.
    /// </summary>
    internal sealed class FinalRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public FinalRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.FinalRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            new CPT(null, log).A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>Gives duplicate column names in a select list a numeric suffix.</summary>
    internal sealed class AliasDeduplicationRule : NormalizationRule
    {
        private IList<Exception> log;

        public AliasDeduplicationRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.AliasDeduplication, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            // Any failure during the rename, including a cast or collection error inside
            // Deduplicate, is logged and not thrown.
            try
            {
                Rewrite((Cad)root);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }

        /// <summary>Perform the rewrite.</summary>
        /// <param name="a">The start node.</param>
        private static Cad Rewrite(Cad a)
        {
            // Only a CaG node is rewritten; any other Cad passes through unchanged. The column
            // collection is fetched, renamed in place by Deduplicate using the select's iW()
            // value, and stored back through SS.
            if (a is CaG)
            {
                CaG select = (CaG)a;
                var columns = select.iJ();
                Deduplicate(columns, select.iW());
                select.SS(columns);
                return select;
            }
            return a;
        }

        /// <summary>
        /// Renames columns of kind CmO (but not CaZ) or Cmb whose name is shared with other
        /// matching columns of the same list. The suffix is the number of such matches. A null
        /// collection returns at once.
        /// </summary>
        private static void Deduplicate(CvO<CmC> b, CaY c)
        {
            if (b == null)
            {
                return;
            }
            // Walks from the last index down to 0 and replaces entries as it goes, so earlier
            // columns are compared against names already suffixed. Example with three unqualified
            // columns named id: index 2 sees two matches and becomes id2. Index 1 now matches only
            // index 0 and becomes id1. Index 0 sees id1 and id2, finds no match, and keeps id.
            var a = b.O() - 1;
            while (a >= 0)
            {
                var column = b.A(a);
                // Other column kinds, and CaZ even though it is a CmO, are never renamed. They are
                // still counted as matches when the inner loop compares other columns against
                // them.
                if ((column is CmO && !(column is CaZ)) || column is Cmb)
                {
                    var name = column.Ri();
                    var n = 0;
                    // A null name leaves n at 0, so that column keeps its entry unchanged.
                    if (name != null)
                    {
                        // The inner loop scans the whole list on every outer step, including
                        // entries already replaced by the outer walk.
                        for (var i = 0; i < b.O(); ++i)
                        {
                            var other = b.A(i);
                            if (i == a) // Skip self.
                            {
                                continue;
                            }
                            if (other.Ri() == null)
                            {
                                continue;
                            }
                            bool matched = false;
                            // Equal names are not enough; the RV qualifiers must also agree under
                            // kPH.f. If both columns have one, their f() values are compared. If
                            // only one has one, it is compared with c.f(), the select's iW()
                            // value. If neither has one, the equal names alone count as a match.
                            if (name.Equals(other.Ri()))
                            {
                                if (other.RV() != null && column.RV() != null)
                                {
                                    var first = other.RV().f();
                                    var second = column.RV().f();
                                    if (kPH.f(first, second))
                                    {
                                        matched = true;
                                    }
                                }
                                else if (other.RV() != null)
                                {
                                    var first = other.RV().f();
                                    var second = c.f();
                                    if (kPH.f(first, second))
                                    {
                                        matched = true;
                                    }
                                }
                                else if (column.RV() != null)
                                {
                                    var first = column.RV().f();
                                    var second = c.f();
                                    if (kPH.f(first, second))
                                    {
                                        matched = true;
                                    }
                                }
                                else
                                {
                                    matched = true;
                                }
                            }
                            if (matched) // If match, inc count.
                            {
                                ++n;
                            }
                        }
                    }
                    // n counts the other matching columns at the moment this column is visited.
                    // That is why the first column in list order keeps its plain name and the
                    // later ones get growing suffixes.
                    if (n > 0)
                    {
                        var alias = name + n;
                        // A new column object is built rather than edited. CmO keeps its RV, RS
                        // and Ru values, and Cmb keeps its RS, b and v values, with only the alias
                        // replaced. b.v then stores the new object back at index a.
                        if (column is CmO)
                        {
                            column = new CmO(column.RV(), column.RS(), alias, column.Ru());
                        }
                        else if (column is Cmb)
                        {
                            var typed = (Cmb)column;
                            column = new Cmb(column.RS(), alias, typed.b(), typed.v());
                        }
                        b.v(a, column);
                    }
                }
                --a;
            }
        }
    }

    /// <summary>
    /// Runs a single CPk rewriter. No exception from A is caught here.
    /// </summary>
    internal sealed class SecondaryRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public SecondaryRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.SecondaryRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CPk(null, this.log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Runs a single CYR rewriter with no inner rewriter.
    /// </summary>
    internal sealed class ClauseRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public ClauseRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ClauseRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYR rewriter = new CYR(null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Visits the node through Cwv over a CQZ and logs any failure.
    /// </summary>
    internal sealed class StatementVisitRule : NormalizationRule
    {
        private IList<Exception> log;

        public StatementVisitRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.StatementVisit, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                new Cwv().X(new CQZ(root));
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            // Unlike most rules, this gate skips CheckSelect. Any Cad or CaU is accepted, even
            // with an empty iJ() or a null iW().
            return root is Cad || root is CaU;
        }
    }

    /// <summary>
    /// Runs CjO on the node. Unlike most rules, A receives the uncast Cvj.
    /// </summary>
    internal sealed class SingleSourceRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public SingleSourceRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.SingleSourceRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CjO(null, this.log);
            rewriter.A(root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            if (!NormalizationRule.CheckSelect(root))
            {
                return false;
            }
            var statement = (Cad)root;
            // A CaG whose iW().Z() is true and whose r() collection holds exactly one entry is
            // skipped. Every other node that passes CheckSelect is rewritten, including non-CaG
            // nodes and a CaG with two entries in r().
            if (statement is CaG && statement.iW().Z() && ((CaG)statement).r().O() == 1)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Runs a single CjZ rewriter with no inner rewriter.
    /// </summary>
    internal sealed class SourceRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public SourceRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.SourceRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CjZ rewriter = new CjZ(null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Tree pass with CHd as the visitor; failures are logged.
    /// </summary>
    internal sealed class ThirdTreePassRule : NormalizationRule
    {
        private IList<Exception> log;

        public ThirdTreePassRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ThirdTreePass, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                new CHd().X(new CQZ(root));
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Runs a single CHG rewriter with no inner rewriter.
    /// </summary>
    internal sealed class GroupRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public GroupRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.GroupRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CHG rewriter = new CHG(null, this.log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Projection pass with CPd as the visitor; failures are logged.
    /// </summary>
    internal sealed class ProjectionVisitRule : NormalizationRule
    {
        private IList<Exception> log;

        public ProjectionVisitRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ProjectionVisit, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                new CPd().X(new CQZ(root));
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            if (!(root is Cad))
            {
                return false;
            }
            // Requires a Cad with a non-empty iJ() but, unlike CheckSelect, also accepts a null
            // iW().
            return root.iJ().O() != 0;
        }
    }

    /// <summary>
    /// Runs a single CHf rewriter with no inner rewriter.
    /// </summary>
    internal sealed class FilterRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public FilterRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.FilterRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CHf rewriter = new CHf(null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Acts only when a scan of the tree finds a Cad whose r() is true. The rewriter is CHT wrapped
    /// in a CHQ built with the extra true argument, the same flag InitialChainRule passes.
    /// </summary>
    internal sealed class NestedSelectRule : NormalizationRule
    {
        private IList<Exception> log;

        public NestedSelectRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.NestedSelect, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CHT(null, log);
            rewriter = new CHQ(rewriter, log, true);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var scanner = new OperatorScanner();
            try
            {
                // A failed scan is logged, and the decision then rests on whatever flags were set
                // before the failure. A fresh scanner is made for each call, so no flag carries
                // over from an earlier node.
                root.ST(scanner);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
            var result = scanner.ContainsNestedSelect();
            return result;
        }
    }

    /// <summary>
    /// Runs a single CYL rewriter with no inner rewriter.
    /// </summary>
    internal sealed class OrderRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public OrderRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.OrderRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYL rewriter = new CYL(null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    internal sealed class ConditionSimplificationRule : NormalizationRule
    {
        private IList<Exception> log;

        public ConditionSimplificationRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ConditionSimplification, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                // A cast failure or a failure inside CwQ is logged here rather than thrown.
                Simplify((Cad)root);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }

        /// <summary>
        /// Recurses into both sides of a Cam, first A() then G(). Any other node is cast to CaG, so
        /// a Cad of another kind throws an InvalidCastException, which TransformOperator logs.
        /// </summary>
        private static Cad Simplify(Cad a)
        {
            if (a is Cam)
            {
                var left = ((Cam)a).A();
                Simplify(left);
                var right = ((Cam)a).G();
                Simplify(right);
                return a;
            }
            var select = (CaG)a;
            // One CwQ instance serves both conditions. j loads a condition and Q returns the
            // simplified result, which is cast to CmG and written back. The iD/Si pair is handled
            // before K/f, and a null condition is left as it is.
            var simplifier = new CwQ();
            var condition = select.iD();
            if (condition != null)
            {
                simplifier.j(condition);
                select.Si((CmG)simplifier.Q());
            }
            var secondCondition = select.K();
            if (secondCondition != null)
            {
                simplifier.j(secondCondition);
                select.f((CmG)simplifier.Q());
            }
            return select;
        }
    }

    /// <summary>
    /// Runs CHC alone. The same type is the inner rewriter of the Count, DistinctCount and Simple
    /// aggregate variants.
    /// </summary>
    internal sealed class ExpressionCollectionRule : NormalizationRule
    {
        private IList<Exception> log;

        public ExpressionCollectionRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ExpressionCollection, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CHC rewriter = new CHC(null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Four-level chain: CwL given SecondaryExpressionChain, then CHm, then CHQ, with CPT
    /// outermost. It runs only when the scan finds a Cma condition.
    /// </summary>
    internal sealed class SecondaryExpressionChainRule : NormalizationRule
    {
        private IList<Exception> log;

        public SecondaryExpressionChainRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.SecondaryExpressionChain, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CwL(Cvd.SecondaryExpressionChain, null, log);
            rewriter = new CHm(rewriter, log);
            rewriter = new CHQ(rewriter, log);
            rewriter = new CPT(rewriter, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var scanner = new OperatorScanner();
            try
            {
                root.ST(scanner);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
            var result = scanner.ContainsSecondary();
            return result;
        }
    }

    /// <summary>Collect operator information.</summary>
    internal sealed class OperatorScanner : CGR
    {
        /// <summary>
        /// The flags start false and are only ever set to true. Each one therefore reports whether
        /// the visit reached at least one matching node.
        /// </summary>
        private bool containsPrimary = false;
        private bool containsSecondary = false;
        private bool containsNestedSelect = false;

        /// <summary>
        /// Walks a CaY. When s() holds, it visits O() with this scanner and wraps any failure in
        /// nY, keeping the original as the inner exception. When E() holds, it recurses into A().
        /// It then follows t() links while NN() holds. A null argument returns at once.
        /// </summary>
        public void SP(CaY a)
        {
            if (a == null)
            {
                return;
            }
            if (a.s())
            {
                try
                {
                    a.O().ST(this);
                }
                catch (Exception ex)
                {
                    throw new nY((string)null, (string)null, ex);
                }
            }
            if (a.E())
            {
                SP(a.A());
            }
            while (a.NN())
            {
                // Each link's target is first scanned recursively and then becomes the current
                // node for the next NN() test.
                var next = a.t();
                SP(next.s());
                a = next.s();
            }
        }

        /// <summary>
        /// Sets the nested-select flag when the visited node is a Cad whose r() is true. Other
        /// nodes leave the flags unchanged.
        /// </summary>
        public void SP(Cvj c)
        {
            if (c is Cad && ((Cad)c).r())
            {
                containsNestedSelect = true;
            }
        }

        public void SP(CmC cm)
        {
        }

        /// <summary>
        /// Cmm sets the primary flag and Cma sets the secondary flag. The tests are independent, so
        /// a condition matching both types sets both flags.
        /// </summary>
        public void SP(CmG cm)
        {
            if (cm is Cmm)
            {
                containsPrimary = true;
            }
            if (cm is Cma)
            {
                containsSecondary = true;
            }
        }

        public bool ContainsPrimary()
        {
            return containsPrimary;
        }

        public bool ContainsSecondary()
        {
            return containsSecondary;
        }

        public bool ContainsNestedSelect()
        {
            return containsNestedSelect;
        }
    }

    /// <summary>
    /// Same four-level chain as SecondaryExpressionChainRule, but CwL is given
    /// PrimaryExpressionChain. It is gated on the scan finding a Cmm condition.
    /// </summary>
    internal sealed class PrimaryExpressionChainRule : NormalizationRule
    {
        private IList<Exception> log;

        public PrimaryExpressionChainRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.PrimaryExpressionChain, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CwL(Cvd.PrimaryExpressionChain, null, log);
            rewriter = new CHm(rewriter, log);
            rewriter = new CHQ(rewriter, log);
            rewriter = new CPT(rewriter, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var scanner = new OperatorScanner();
            try
            {
                root.ST(scanner);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
            var result = scanner.ContainsPrimary();
            return result;
        }
    }

    internal sealed class SetOperationRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public SetOperationRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.SetOperationRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                Rewrite((Cad)root);
            }
            catch (Exception ex)
            {
                this.log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            // CheckSelect already implies a Cad, so the combined test accepts any Cad, even with
            // an empty iJ() or a null iW().
            var check = CheckSelect(root) || (root is Cad);
            return check;
        }

        /// <summary>
        /// Recurses through both sides of a Cam. Every other node is first visited by a CwG built
        /// with Cwn.m over a CQZ of the node, and only then cast to CaG. A non-CaG leaf is
        /// therefore visited before the cast fails, and the cast error is logged by
        /// TransformOperator.
        /// </summary>
        private static Cad Rewrite(Cad a)
        {
            if (a is Cam)
            {
                var setOperation = (Cam)a;
                var left = setOperation.A();
                var right = setOperation.G();
                Rewrite(left);
                Rewrite(right);
                return a;
            }
            var visitor = new CwG(Cwn.m);
            var tree = new CQZ((Cvj)a);
            visitor.X(tree);
            var select = (CaG)a;
            return select;
        }
    }

    /// <summary>
    /// Visits the node with CjL, the only visitor in this file that receives the shared
    /// constructorCache. Failures are logged, and the pipeline may add this rule twice in one run.
    /// </summary>
    internal sealed class ContextVisitRule : NormalizationRule
    {
        private IList<Exception> log;

        public ContextVisitRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ContextVisit, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CjL visitor = new CjL(constructorCache);
            try
            {
                root.ST(visitor);
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Tree pass with CwZ as the visitor; failures are logged.
    /// </summary>
    internal sealed class FourthTreePassRule : NormalizationRule
    {
        private IList<Exception> log;

        public FourthTreePassRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.FourthTreePass, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                new CwZ().X(new CQZ(root));
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Tree pass with CPf as the visitor; failures are logged.
    /// </summary>
    internal sealed class FifthTreePassRule : NormalizationRule
    {
        private IList<Exception> log;

        public FifthTreePassRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.FifthTreePass, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            try
            {
                new CPf().X(new CQZ(root));
            }
            catch (Exception ex)
            {
                log.Add(ex);
            }
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Runs a single CYb rewriter. No exception from A is caught here.
    /// </summary>
    internal sealed class PreRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public PreRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.PreRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CYb(null, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Two-level chain: CHQ with the true flag at the bottom and CPT outside it. The cast of null
    /// to CYH selects the CHQ constructor overload that takes a rewriter.
    /// </summary>
    internal sealed class InitialChainRule : NormalizationRule
    {
        private IList<Exception> log;

        public InitialChainRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.InitialChain, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYH rewriter = new CHQ((CYH)null, log, true);
            rewriter = new CPT(rewriter, log);
            rewriter.A((Cad)root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    /// <summary>
    /// Runs a single CYj rewriter and passes the uncast Cvj to A.
    /// </summary>
    internal sealed class ExtendedRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        public ExtendedRewriteRule(CYi constructorCache, IList<Exception> log)
            : base(Cvd.ExtendedRewrite, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            CYj rewriter = new CYj(null, log);
            rewriter.A(root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }

    internal sealed class DialectRewriteRule : NormalizationRule
    {
        private IList<Exception> log;

        /// <summary>
        /// The mode is supplied by the caller rather than fixed, and TransformOperator reads it to
        /// choose the CGP variant.
        /// </summary>
        public DialectRewriteRule(CYi constructorCache, IList<Exception> log, Cvd mode)
            : base(mode, constructorCache)
        {
            this.log = log;
        }

        protected internal override void TransformOperator(Cvj root)
        {
            // DialectRewrite selects CGP.Standard and any other mode selects CGP.Extended. AddRule
            // only ever creates this rule with DialectRewrite, so through the pipeline it always
            // runs the Standard variant.
            CjR rewriter = new CjR(null, log, mode == Cvd.DialectRewrite ? CGP.Standard : CGP.Extended);
            rewriter.A(root, constructorCache);
        }

        protected internal override bool OperatorIsMine(Cvj root)
        {
            var result = NormalizationRule.CheckSelect(root);
            return result;
        }
    }
}
