/*
 * Turns a CvC settings object into an ordered list of rules and applies them one after another to
 * the same query tree, which each rule rewrites in place. Go rebuilds the list through Add, which
 * tests the settings in a fixed order and calls AddRule to create each selected rule with the
 * shared constructorCache and exception list. Many rules log their failures to that list instead
 * of throwing, and nothing here clears the list, so it accumulates across calls. When Cwf.r is
 * set, the tree is printed before the run and after every rule.
 */
using System;
using System.Collections.Generic;

namespace jwo200r
{
    /// <summary>Runs a series of rewrite rules over a query tree.</summary>
    internal sealed class NormalizationPipeline
    {
        /// <summary>The settings that decide which rules are applied.</summary>
        private readonly CvC options;
        /// <summary>Exceptions raised by the rules during rewrite.</summary>
        private readonly IList<Exception> exceptions;
        /// <summary>The context handed to every rule.</summary>
        private readonly CYi constructorCache;
        /// <summary>The rules to apply in sequence.</summary>
        private CfL<NormalizationRule> rules = new CfL<NormalizationRule>();

        /// <summary>
        /// The exception list is kept by reference and handed to every rule, so the caller sees
        /// whatever the rules add to it.
        /// </summary>
        public NormalizationPipeline(CvC options, CYi constructorCache, IList<Exception> exceptions)
        {
            this.options = options;
            this.exceptions = exceptions;
            this.constructorCache = constructorCache;
        }

        public void Go(Cvj root)
        {
            // Builds a fresh rule list from the settings on every call, so each Go runs each
            // selected rule once.
            this.rules = new CfL<NormalizationRule>();
            // Add reads the settings anew on each call, so a change to options between calls
            // alters the rules of the next run.
            this.Add(options);
            // Cwf.r turns on tracing to standard output. The whole tree is printed before any rule
            // runs and again after each rule, labelled with that rule's mode.
            if (Cwf.r)
            {
                Console.Out.WriteLine("***** Entering normalization *****");
                Console.Out.WriteLine(root.ToString());
            }
            // Rules run in the order Add appended them. Each rule decides through WrapRoot whether
            // the node applies, so a selected rule may do nothing.
            var enumerator = rules.j();
            try
            {
                while (enumerator.MoveNext())
                {
                    NormalizationRule rule = enumerator.Current;
                    // If a rule that does not catch its own exceptions throws, the exception
                    // leaves this loop and skips the remaining rules. The finally block still
                    // disposes the enumerator.
                    rule.WrapRoot(root);
                    if (Cwf.r)
                    {
                        Console.Out.WriteLine("*****After <" + rule.GetMode() + "> *****");
                        Console.Out.WriteLine(root.ToString());
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>Adds rules depending on the settings.</summary>
        /// <param name="m">The settings to consider.</param>
        private void Add(CvC m)
        {
            // The four aggregate variants are exclusive: r() wins over G(), then b(), then I(). At
            // most one AggregateRule is added, and when it is added it is the first rule to run.
            if (m.r())
            {
                AddRule(Cvd.AggregateDistinctCount);
            }
            else if (m.G())
            {
                AddRule(Cvd.AggregateCount);
            }
            else if (m.b())
            {
                AddRule(Cvd.AggregateDefault);
            }
            else if (m.I())
            {
                AddRule(Cvd.AggregateSimple);
            }
            // The order of these tests is the order of execution, so each later rule sees the tree
            // as rewritten by the earlier ones.
            if (m.rI())
            {
                AddRule(Cvd.InitialChain);
            }
            if (m.rC())
            {
                AddRule(Cvd.PreRewrite);
            }
            if (m.Pr())
            {
                AddRule(Cvd.StatementVisit);
            }
            if (m.rq())
            {
                AddRule(Cvd.ExtendedRewrite);
            }
            if (m.Pb())
            {
                AddRule(Cvd.SingleSourceRewrite);
            }
            if (m.PI())
            {
                AddRule(Cvd.SourceRewrite);
            }
            if (m.Pm())
            {
                AddRule(Cvd.FilterRewrite);
            }
            if (m.PL())
            {
                AddRule(Cvd.ExpressionCollection);
            }
            // rT() is tested here and again after the expression-chain rules. When it is set,
            // ContextVisitRule runs twice: once before FourthTreePass and again after
            // ExpressionChain.
            if (m.rT())
            {
                AddRule(Cvd.ContextVisit);
            }
            if (m.rb())
            {
                AddRule(Cvd.FourthTreePass);
            }
            if (m.f())
            {
                AddRule(Cvd.TypedExpression);
            }
            if (m.rD())
            {
                AddRule(Cvd.PrimaryExpressionChain);
            }
            if (m.rP())
            {
                AddRule(Cvd.SecondaryExpressionChain);
            }
            if (m.X())
            {
                AddRule(Cvd.ExpressionChain);
            }
            // This is the second ContextVisit slot, placed after every expression-chain rule.
            if (m.rT())
            {
                AddRule(Cvd.ContextVisit);
            }
            if (m.PX())
            {
                AddRule(Cvd.GroupRewrite);
            }
            if (m.Ps())
            {
                AddRule(Cvd.NestedSelect);
            }
            if (m.rG())
            {
                // Only the DialectRewrite mode is added here, so DialectRewriteRule is always
                // built with that mode.
                AddRule(Cvd.DialectRewrite);
            }
            if (m.Pn())
            {
                AddRule(Cvd.OrderRewrite);
            }
            if (m.L())
            {
                AddRule(Cvd.ClauseRewrite);
            }
            if (m.PE())
            {
                AddRule(Cvd.ConditionSimplification);
            }
            if (m.U())
            {
                AddRule(Cvd.FirstTreePass);
            }
            if (m.E())
            {
                AddRule(Cvd.SecondTreePass);
            }
            if (m.PG())
            {
                AddRule(Cvd.ThirdTreePass);
            }
            if (m.Pf())
            {
                AddRule(Cvd.ProjectionVisit);
            }
            if (m.PU())
            {
                AddRule(Cvd.FifthTreePass);
            }
            if (m.s())
            {
                AddRule(Cvd.AliasDeduplication);
            }
            if (m.n())
            {
                AddRule(Cvd.SecondaryRewrite);
            }
            if (m.rr())
            {
                AddRule(Cvd.SetOperationRewrite);
            }
            if (m.m())
            {
                // FinalRewrite is tested last, so when it is selected its CPT pass is the final
                // rule to run.
                AddRule(Cvd.FinalRewrite);
            }
        }

        /// <summary>Add a rewrite rule to the instance.</summary>
        /// <param name="t">The rule to add.</param>
        private void AddRule(Cvd t)
        {
            // Maps each mode to its rule class. The four aggregate modes share AggregateRule and
            // pass t on, as does DialectRewrite. A Cvd value not listed here adds nothing, because
            // the switch has no default case.
            switch (t)
            {
                case Cvd.AggregateDistinctCount:
                case Cvd.AggregateCount:
                case Cvd.AggregateDefault:
                case Cvd.AggregateSimple:
                    this.rules.Add(new AggregateRule(t, constructorCache, exceptions));
                    break;
                case Cvd.ExpressionChain:
                    this.rules.Add(new ExpressionChainRule(constructorCache, exceptions));
                    break;
                case Cvd.TypedExpression:
                    this.rules.Add(new TypedExpressionRule(constructorCache, exceptions));
                    break;
                case Cvd.FirstTreePass:
                    this.rules.Add(new FirstTreePassRule(constructorCache, exceptions));
                    break;
                case Cvd.SecondTreePass:
                    this.rules.Add(new SecondTreePassRule(constructorCache, exceptions));
                    break;
                case Cvd.FinalRewrite:
                    this.rules.Add(new FinalRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.AliasDeduplication:
                    this.rules.Add(new AliasDeduplicationRule(constructorCache, exceptions));
                    break;
                case Cvd.SecondaryRewrite:
                    this.rules.Add(new SecondaryRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.ClauseRewrite:
                    this.rules.Add(new ClauseRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.StatementVisit:
                    this.rules.Add(new StatementVisitRule(constructorCache, exceptions));
                    break;
                case Cvd.SingleSourceRewrite:
                    this.rules.Add(new SingleSourceRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.SourceRewrite:
                    this.rules.Add(new SourceRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.ThirdTreePass:
                    this.rules.Add(new ThirdTreePassRule(constructorCache, exceptions));
                    break;
                case Cvd.GroupRewrite:
                    this.rules.Add(new GroupRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.ProjectionVisit:
                    this.rules.Add(new ProjectionVisitRule(constructorCache, exceptions));
                    break;
                case Cvd.FilterRewrite:
                    this.rules.Add(new FilterRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.NestedSelect:
                    this.rules.Add(new NestedSelectRule(constructorCache, exceptions));
                    break;
                case Cvd.OrderRewrite:
                    this.rules.Add(new OrderRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.ConditionSimplification:
                    this.rules.Add(new ConditionSimplificationRule(constructorCache, exceptions));
                    break;
                case Cvd.ExpressionCollection:
                    this.rules.Add(new ExpressionCollectionRule(constructorCache, exceptions));
                    break;
                case Cvd.SecondaryExpressionChain:
                    this.rules.Add(new SecondaryExpressionChainRule(constructorCache, exceptions));
                    break;
                case Cvd.PrimaryExpressionChain:
                    this.rules.Add(new PrimaryExpressionChainRule(constructorCache, exceptions));
                    break;
                case Cvd.SetOperationRewrite:
                    this.rules.Add(new SetOperationRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.ContextVisit:
                    this.rules.Add(new ContextVisitRule(constructorCache, exceptions));
                    break;
                case Cvd.FourthTreePass:
                    this.rules.Add(new FourthTreePassRule(constructorCache, exceptions));
                    break;
                case Cvd.FifthTreePass:
                    this.rules.Add(new FifthTreePassRule(constructorCache, exceptions));
                    break;
                case Cvd.PreRewrite:
                    this.rules.Add(new PreRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.InitialChain:
                    this.rules.Add(new InitialChainRule(constructorCache, exceptions));
                    break;
                case Cvd.ExtendedRewrite:
                    this.rules.Add(new ExtendedRewriteRule(constructorCache, exceptions));
                    break;
                case Cvd.DialectRewrite:
                    this.rules.Add(new DialectRewriteRule(constructorCache, exceptions, t));
                    break;
            }
        }
    }
}
