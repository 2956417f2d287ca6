/*
 * Builds and runs a fresh pipeline of normalization rules over one expression. On each Normalize
 * call, ConfigureRules reads the classifier given at construction and asks AddRule for one rule
 * object per true answer. The rules then run one after another against the same expression object,
 * each deciding through its own Matches whether to act. All rules share the Normalizer's options
 * and errors list: some catch their failures into that list, and others let exceptions escape
 * Normalize. A debug flag prints the expression before the pass and after every rule.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class Normalizer
    {
        /// <summary>
        /// Consulted on every Normalize call; its answers alone decide which rules are queued.
        /// </summary>
        private readonly ExpressionClassifier classifier;
        /// <summary>
        /// Every rule created here gets this same list. Guarded rules append caught exceptions to
        /// it, so a caller reads it after Normalize to learn of failures.
        /// </summary>
        private readonly System.Collections.Generic.IList<System.Exception> errors;
        private readonly RewriteOptions options;
        /// <summary>
        /// Starts empty. Each Normalize call replaces it and ConfigureRules fills it, so between
        /// calls it holds the rules of the latest pass.
        /// </summary>
        private IssueList<NormalizationRule> rules = new IssueList<NormalizationRule>();
        
        public Normalizer(ExpressionClassifier classifier, RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors)
        {
            this.classifier = classifier;
            this.errors = errors;
            this.options = options;
        }

        public void Normalize(IExpression expression)
        {
            // The field list is replaced on every call, so each call runs every rule once.
            rules = new IssueList<NormalizationRule>();
            // The set of rules depends only on the classifier's answers at this moment. The
            // expression itself is not consulted until each rule's Matches runs.
            ConfigureRules(classifier);
            NormalizationRule rule;
            // When LIF.ejc is true, the expression's ToString output is printed before any rule
            // runs and again after each rule, labelled with that rule's Kind(). This shows which
            // rule changed what.
            if (LIF.ejc)
            {
                System.Console.Out.WriteLine("***** Entering normalization *****");
                System.Console.Out.WriteLine(expression.ToString());
            }

            // The object from rules.k() is stepped with MoveNext and Current and disposed in the
            // finally block, even when a rule throws.
            var enumerator = rules.k();
            try
            {
                // An exception that a rule does not catch leaves this loop, skips the remaining
                // rules and reaches the caller after the finally block runs.
                while (enumerator.MoveNext())
                {
                    rule = enumerator.Current;
                    // Run checks the rule's own Matches first, so a queued rule may still do
                    // nothing. Every rule works on the same expression object, as left by the
                    // rules before it.
                    rule.Run(expression);
                    if (LIF.ejc)
                    {
                        System.Console.Out.WriteLine("*****After <" + rule.Kind() + "> *****");
                        System.Console.Out.WriteLine(expression.ToString());
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Each true classifier answer becomes one AddRule call for the matching RuleKind. The
        /// order of the checks fixes the order of the AddRule calls, so moving a check changes
        /// where its rule sits in the list.
        /// </summary>
        private void ConfigureRules(ExpressionClassifier classification)
        {
            // These four checks are chained with else-if, so only the first of R(), u(), q() and
            // o() that returns true queues a rule. For example, when both u() and o() are true,
            // only REMOVE_PK is added and ADD_UQ is not.
            if (classification.R())
            {
                AddRule(RuleKind.EXPAND_ID_PK);
            }
            else if (classification.u())
            {
                AddRule(RuleKind.REMOVE_PK);
            }
            else if (classification.q())
            {
                AddRule(RuleKind.REMOVE_UQ);
            }
            else if (classification.o())
            {
                AddRule(RuleKind.ADD_UQ);
            }

            // From here on each check stands alone, so any number of the following kinds can be
            // queued in one pass.
            if (classification.qg())
            {
                AddRule(RuleKind.REWRITE_TABLE_SELECT);
            }

            if (classification.qs())
            {
                AddRule(RuleKind.REWRITE_CONSTANT_PK);
            }

            if (classification.P())
            {
                AddRule(RuleKind.REMOVE_COMPOSITE_FOREIGN_KEY);
            }

            if (classification.qC())
            {
                AddRule(RuleKind.TRANSLATE_CASE);
            }

            if (classification.A())
            {
                AddRule(RuleKind.OPTIMIZE_CONST_IN_CLAUSE);
            }

            if (classification.z())
            {
                AddRule(RuleKind.PROPAGATE_CONST_IN);
            }

            if (classification.qo())
            {
                AddRule(RuleKind.RESTRICT_REMOVE_TEMPORAL_BOOL);
            }

            if (classification.qX())
            {
                AddRule(RuleKind.RESTRICT_WIDEN_FROM_ROOT_ATTR);
            }

            if (classification.qB())
            {
                AddRule(RuleKind.REUSE_AC_SCHEMA);
            }

            if (classification.qI())
            {
                AddRule(RuleKind.REMOVE_COLUMN_UNIQ_DUP_CHECK);
            }

            if (classification.X())
            {
                AddRule(RuleKind.REMOVE_MARKED_ROOT);
            }

            // OPTIMIZE_RESTRICT_RIGHT, OPTIMIZE_RIGHT_COL and, further down,
            // REMOVE_RIGHT_OUTER_JOIN map to rules whose Matches runs an ExpressionScanner over
            // the expression instead of calling IsSimpleCall.
            if (classification.qd())
            {
                AddRule(RuleKind.OPTIMIZE_RESTRICT_RIGHT);
            }

            if (classification.qF())
            {
                AddRule(RuleKind.OPTIMIZE_RIGHT_COL);
            }

            if (classification.ql())
            {
                AddRule(RuleKind.REMOVE_ORPHAN_ROOT_CROSS_JOIN);
            }

            if (classification.E())
            {
                AddRule(RuleKind.REMOVE_DUP_CHECK);
            }

            if (classification.qB())
            {
                AddRule(RuleKind.REUSE_AC_SCHEMA);
            }

            if (classification.qq())
            {
                AddRule(RuleKind.REMOVE_EMPTY_CLONING);
            }

            if (classification.qu())
            {
                AddRule(RuleKind.REMOVE_RIGHT_OUTER_JOIN);
            }

            if (classification.qy())
            {
                AddRule(RuleKind.TRANSLATE_BOOLEAN_COMPARISON);
            }

            if (classification.qv())
            {
                AddRule(RuleKind.TRANSLATE_BOOLEAN_SELECT);
            }

            if (classification.qK())
            {
                AddRule(RuleKind.TRANSLATE_EQ_ALL_ANY_QUERY);
            }

            if (classification.qH())
            {
                AddRule(RuleKind.TRANSLATE_EQ_ALL_ANY_RIGHT_SELECT);
            }

            if (classification.qw())
            {
                AddRule(RuleKind.SPLIT_CASE_WHEN_THEN);
            }

            if (classification.H())
            {
                AddRule(RuleKind.PROPAGATE_SIGN);
            }

            if (classification.qE())
            {
                AddRule(RuleKind.OPTIMIZE_RIGHT_SCHEMA_REF);
            }

            if (classification.d())
            {
                AddRule(RuleKind.REWRITE_NATURAL_JOINS);
            }

            if (classification.y())
            {
                AddRule(RuleKind.REWRITE_NATURAL_OUTER_JOINS);
            }

            if (classification.qR())
            {
                AddRule(RuleKind.REMOVE_DUP_VIEW);
            }

            if (classification.qN())
            {
                AddRule(RuleKind.REMOVE_SELF_CHECK);
            }

            if (classification.m())
            {
                AddRule(RuleKind.OPTIMIZE_FUTURE_PROVIDER);
            }

            if (classification.C())
            {
                AddRule(RuleKind.OPTIMIZE_STMT_UNION);
            }

            if (classification.qj())
            {
                AddRule(RuleKind.REWRITE_FOR_BOOLEAN_NUL_CONDITION);
            }

            if (classification.qm())
            {
                AddRule(RuleKind.REWRITE_FOR_BOOLEAN_NUL_SELECT);
            }

            if (classification.j())
            {
                AddRule(RuleKind.FLATTEN_UNION);
            }

            if (classification.qP())
            {
                AddRule(RuleKind.USE_PROVIDER);
            }

            if (classification.qA())
            {
                AddRule(RuleKind.TRANSLATE_FUNCTIONS);
            }

            if (classification.qT())
            {
                AddRule(RuleKind.REMOVE_FROM_PROVIDER);
            }

            if (classification.qz())
            {
                AddRule(RuleKind.REWRITE_TO_BASIC_COMPARISON);
            }

            // INLINE_BOOLEAN_SELECT is checked last, so its FinalRewriter rule is the last one
            // added.
            if (classification.lR())
            {
                AddRule(RuleKind.INLINE_BOOLEAN_SELECT);
            }
        }

        /// <summary>
        /// Turns one RuleKind into a new rule object that shares this Normalizer's options and
        /// errors list, and appends it to rules. The switch has no default, so a kind without a
        /// case adds nothing.
        /// </summary>
        private void AddRule(RuleKind kind)
        {
            switch (kind)
            {
                // These four kinds share WrapperRule, which reads its kind to choose how to build
                // its rewriter, so the kind must be passed through.
                case RuleKind.EXPAND_ID_PK:
                case RuleKind.REMOVE_PK:
                case RuleKind.REMOVE_UQ:
                case RuleKind.ADD_UQ:
                    rules.Add(new WrapperRule(kind, options, errors));
                    break;
                case RuleKind.REMOVE_DUP_CHECK:
                    rules.Add(new PrefixRewriteRule(options, errors));
                    break;
                case RuleKind.REMOVE_MARKED_ROOT:
                    rules.Add(new SimpleRewriteRule(options, errors));
                    break;
                case RuleKind.REWRITE_NATURAL_JOINS:
                    rules.Add(new GuardedRewriteRule(options, errors));
                    break;
                case RuleKind.REWRITE_NATURAL_OUTER_JOINS:
                    rules.Add(new GuardedExpandRule(options, errors));
                    break;
                case RuleKind.FLATTEN_UNION:
                    rules.Add(new ExpandRule(options, errors));
                    break;
                case RuleKind.OPTIMIZE_FUTURE_PROVIDER:
                    rules.Add(new ResolveNameClashRule(options, errors));
                    break;
                case RuleKind.OPTIMIZE_STMT_UNION:
                    rules.Add(new ShadowRule(options, errors));
                    break;
                case RuleKind.PROPAGATE_SIGN:
                    rules.Add(new DeclarationRule(options, errors));
                    break;
                case RuleKind.REMOVE_COMPOSITE_FOREIGN_KEY:
                    rules.Add(new GuardedSplitRule(options, errors));
                    break;
                case RuleKind.OPTIMIZE_CONST_IN_CLAUSE:
                    rules.Add(new ClosureRule(options, errors));
                    break;
                case RuleKind.PROPAGATE_CONST_IN:
                    rules.Add(new LiftRule(options, errors));
                    break;
                case RuleKind.REMOVE_DUP_VIEW:
                    rules.Add(new GuardedLiftRule(options, errors));
                    break;
                case RuleKind.REMOVE_EMPTY_CLONING:
                    rules.Add(new NestRule(options, errors));
                    break;
                case RuleKind.REMOVE_FROM_PROVIDER:
                    rules.Add(new SingleArgRule(options, errors));
                    break;
                case RuleKind.REMOVE_ORPHAN_ROOT_CROSS_JOIN:
                    rules.Add(new GuardedFlattenRule(options, errors));
                    break;
                case RuleKind.RESTRICT_REMOVE_TEMPORAL_BOOL:
                    rules.Add(new InlineRule(options, errors));
                    break;
                case RuleKind.REMOVE_RIGHT_OUTER_JOIN:
                    rules.Add(new RecheckRule(options, errors));
                    break;
                case RuleKind.SPLIT_CASE_WHEN_THEN:
                    rules.Add(new MergeRule(options, errors));
                    break;
                case RuleKind.OPTIMIZE_RIGHT_SCHEMA_REF:
                    rules.Add(new SplitAssignRule(options, errors));
                    break;
                case RuleKind.RESTRICT_WIDEN_FROM_ROOT_ATTR:
                    rules.Add(new FoldRule(options, errors));
                    break;
                case RuleKind.REWRITE_TO_BASIC_COMPARISON:
                    rules.Add(new GuardRewriter(options, errors));
                    break;
                case RuleKind.OPTIMIZE_RIGHT_COL:
                    rules.Add(new ProbeRule(options, errors));
                    break;
                case RuleKind.OPTIMIZE_RESTRICT_RIGHT:
                    rules.Add(new ScanRule(options, errors));
                    break;
                case RuleKind.REWRITE_FOR_BOOLEAN_NUL_CONDITION:
                    // Both nul-boolean kinds map to ParameterRule and differ only in the
                    // RewriteMode value passed as the last argument.
                    rules.Add(new ParameterRule(RuleKind.REWRITE_FOR_BOOLEAN_NUL_CONDITION, options, errors, RewriteMode.R));
                    break;
                case RuleKind.REWRITE_FOR_BOOLEAN_NUL_SELECT:
                    rules.Add(new ParameterRule(RuleKind.REWRITE_FOR_BOOLEAN_NUL_SELECT, options, errors, RewriteMode.q));
                    break;
                case RuleKind.REUSE_AC_SCHEMA:
                    rules.Add(new VisitRule(options, errors));
                    break;
                case RuleKind.REMOVE_COLUMN_UNIQ_DUP_CHECK:
                    rules.Add(new GuardedPruneRule(options, errors));
                    break;
                case RuleKind.REMOVE_SELF_CHECK:
                    rules.Add(new GuardedSimplifyRule(options, errors));
                    break;
                case RuleKind.REWRITE_CONSTANT_PK:
                    rules.Add(new TransformRule(options, errors));
                    break;
                case RuleKind.REWRITE_TABLE_SELECT:
                    rules.Add(new ReplaceRule(options, errors));
                    break;
                case RuleKind.TRANSLATE_CASE:
                    rules.Add(new OrderRule(options, errors));
                    break;
                case RuleKind.TRANSLATE_BOOLEAN_COMPARISON:
                case RuleKind.TRANSLATE_BOOLEAN_SELECT:
                    // ParameterizedRule keeps the kind and uses it to pick its wrapper mode, so
                    // one class serves both boolean kinds.
                    rules.Add(new ParameterizedRule(options, errors, kind));
                    break;
                case RuleKind.TRANSLATE_EQ_ALL_ANY_QUERY:
                case RuleKind.TRANSLATE_EQ_ALL_ANY_RIGHT_SELECT:
                    // ReplaceRewriter likewise receives the kind as its last argument, so one
                    // class covers both EQ_ALL_ANY kinds.
                    rules.Add(new ReplaceRewriter(options, errors, kind));
                    break;
                case RuleKind.USE_PROVIDER:
                    // ErrorRewriter is the only rule here built without options; it receives just
                    // the errors list.
                    rules.Add(new ErrorRewriter(errors));
                    break;
                case RuleKind.TRANSLATE_FUNCTIONS:
                    rules.Add(new ReduceRewriter(options, errors));
                    break;
                case RuleKind.INLINE_BOOLEAN_SELECT:
                    rules.Add(new FinalRewriter(options, errors));
                    break;
            }
        }
    }
}
