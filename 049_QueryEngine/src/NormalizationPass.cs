/*
 * Builds and runs the ordered list of rewrite rules for one query tree. Run rebuilds the rule list
 * from the Configuration through AddConfiguredRules, which asks one settings method per rule kind;
 * AddRule maps each enabled kind to a rule object. Run then applies the rules in that order, each
 * to the same root node. Every rule receives the same Context and the same errors list, so
 * exceptions recorded by any rule collect in one place owned by the caller. When
 * NormalizationPass2.IsEnabled is true, the tree is printed to standard output before the first
 * rule and after each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class NormalizationPass
    {
        /// <summary>
        /// Read on each Run, so the settings' answers at call time decide which rules exist.
        /// </summary>
        private readonly Configuration configuration;
        /// <summary>
        /// Owned by the caller and passed as the same list object to every rule. Nothing here
        /// clears it, so errors from successive Run calls accumulate.
        /// </summary>
        private readonly IList<Exception> errors;
        /// <summary>
        /// Given to every rule as its Config, which the visitor-based rules pass to Traverse.
        /// </summary>
        private readonly Context context;
        /// <summary>
        /// Filled only by AddRule; the initial empty list is replaced at the start of each Run.
        /// </summary>
        private TypedList<RewriteRule> rules
            = new TypedList<RewriteRule>();
        /// <summary>
        /// Only stores the three collaborators; no rules are built until Run.
        /// </summary>
        public NormalizationPass(Configuration configuration, Context context, IList<Exception> errors)
        {
            this.configuration = configuration;
            this.errors = errors;
            this.context = context;
        }

        /// <summary>
        /// The rule list is replaced on every call, so each Run applies every configured rule once.
        /// </summary>
        public void Run(IQueryNode node)
        {
            // Without this reset, AddConfiguredRules would append to the previous list and a
            // second Run would apply the earlier rules again.
            rules = new TypedList<RewriteRule>();
            AddConfiguredRules(configuration);
            RewriteRule rule;
            // The debug output is the node's ToString form, printed once before any rule runs.
            if (NormalizationPass2.IsEnabled)
            {
                System.Console.Out.WriteLine("***** Entering normalization *****");
                System.Console.Out.WriteLine(node.ToString());
            }

            // Rules run in the order AddConfiguredRules added them. Each rule's Apply checks its
            // own Matches against the root node and may skip it. All rules receive the same root
            // object, so an in-place change by one rule is what the next rule sees.
            foreach (RewriteRule item
                     in
                     rules.CreateEnumerator())
            {
                rule = item;
                // There is no exception handling here: an exception that escapes a rule's Apply
                // ends the loop and leaves the later rules unapplied.
                rule.Apply(node);
                if (NormalizationPass2.IsEnabled)
                {
                    // The enum name from GetKind labels the dump, for example "*****After <Fold>
                    // *****".
                    System.Console.Out.WriteLine((("*****After <" + rule.GetKind()) + "> *****"));
                    System.Console.Out.WriteLine(node.ToString());
                }
            }
        }

        /// <summary>
        /// The order of these checks is the order the rules run in. At most one join-chain rule is
        /// added: O() wins over L(), L() over q(), and q() over g(), and none is added when all
        /// four are false. For example, with L() and g() both true, only JoinChainMerged is added.
        /// </summary>
        private void AddConfiguredRules(Configuration settings)
        {
            if (settings.O())
            {
                AddRule(VisitKind.JoinChainFull);
            }
            else
            {
                if (settings.L())
                {
                    AddRule(VisitKind.JoinChainMerged);
                }
                else
                {
                    if (settings.q())
                    {
                        AddRule(VisitKind.JoinChainSimple);
                    }
                    else
                    {
                        if (settings.g())
                        {
                            AddRule(VisitKind.JoinChainLimited);
                        }
                    }
                }
            }

            // Past the join-chain choice, every check is independent, so any combination of the
            // remaining kinds can be enabled.
            if (settings.ck())
            {
                AddRule(VisitKind.Fold);
            }

            if (settings.cL())
            {
                AddRule(VisitKind.Associate);
            }

            if (settings.Tq())
            {
                AddRule(VisitKind.Expand);
            }

            if (settings.cu())
            {
                AddRule(VisitKind.Reorder);
            }

            if (settings.Tg())
            {
                AddRule(VisitKind.Duplicate);
            }

            if (settings.TL())
            {
                AddRule(VisitKind.Collapse);
            }

            if (settings.TR())
            {
                AddRule(VisitKind.Copy);
            }

            if (settings.cT())
            {
                AddRule(VisitKind.Closure);
            }

            // cx() is asked here and again after the Pipeline check. When it is true,
            // VisitKind.Visit is added twice, so VisitRule runs once between Closure and Normalize
            // and once between Pipeline and Scope.
            if (settings.cx())
            {
                AddRule(VisitKind.Visit);
            }

            if (settings.cg())
            {
                AddRule(VisitKind.Normalize);
            }

            if (settings.u())
            {
                AddRule(VisitKind.Linearize);
            }

            if (settings.cc())
            {
                AddRule(VisitKind.Prune);
            }

            if (settings.cO())
            {
                AddRule(VisitKind.Replace);
            }

            if (settings.TB())
            {
                AddRule(VisitKind.Reflow);
            }

            if (settings.k())
            {
                AddRule(VisitKind.Pipeline);
            }

            // This is the second cx() check, which gives the second VisitRule.
            if (settings.cx())
            {
                AddRule(VisitKind.Visit);
            }

            if (settings.Tu())
            {
                AddRule(VisitKind.Scope);
            }

            if (settings.Ta())
            {
                AddRule(VisitKind.Defer);
            }

            if (settings.cy())
            {
                AddRule(VisitKind.RotateFull);
            }

            if (settings.cs())
            {
                AddRule(VisitKind.Rotate);
            }

            if (settings.cN())
            {
                AddRule(VisitKind.PushFull);
            }

            if (settings.cB())
            {
                AddRule(VisitKind.Push);
            }

            if (settings.TM())
            {
                AddRule(VisitKind.Fix);
            }

            if (settings.TO())
            {
                AddRule(VisitKind.Resolve);
            }

            if (settings.cj())
            {
                AddRule(VisitKind.Hoist);
            }

            if (settings.B())
            {
                AddRule(VisitKind.ProofCheck);
            }

            if (settings.M())
            {
                AddRule(VisitKind.SortCheck);
            }

            if (settings.Tk())
            {
                AddRule(VisitKind.Validate);
            }

            if (settings.Td())
            {
                AddRule(VisitKind.Simplify);
            }

            if (settings.R())
            {
                AddRule(VisitKind.RenameClash);
            }

            if (settings.a())
            {
                AddRule(VisitKind.IndexCache);
            }

            if (settings.cq())
            {
                AddRule(VisitKind.SubstitutePrimary);
            }

            if (settings.cV())
            {
                AddRule(VisitKind.SubstituteSecondary);
            }

            if (settings.d())
            {
                AddRule(VisitKind.Flatten);
            }

            if (settings.cH())
            {
                AddRule(VisitKind.ErrorCollect);
            }

            if (settings.cd())
            {
                AddRule(VisitKind.ExceptionAware);
            }

            if (settings.cP())
            {
                AddRule(VisitKind.Split);
            }

            if (settings.cR())
            {
                AddRule(VisitKind.ColumnError);
            }

            if (settings.ce())
            {
                AddRule(VisitKind.TableError);
            }
        }

        /// <summary>
        /// Maps a kind to one new rule object and appends it. Most rules take just the Context and
        /// errors list; the join-chain, Rotate, Push and Substitute kinds also carry their kind so
        /// one class can serve several variants. A kind with no case here adds nothing and raises
        /// no error.
        /// </summary>
        private void AddRule(VisitKind kind)
        {
            switch (kind)
            {
                // All four join-chain kinds share ScopedRule, which picks its ExecMode from the
                // kind.
                case VisitKind.JoinChainFull:
                case VisitKind.JoinChainMerged:
                case VisitKind.JoinChainSimple:
                case VisitKind.JoinChainLimited:
                {
                    rules.Add(new ScopedRule(kind, context, errors));
                    break;
                }

                case VisitKind.Pipeline:
                {
                    rules.Add(new PipelineRule(context, errors));
                    break;
                }

                case VisitKind.Linearize:
                {
                    rules.Add(new LinearizeRule(context, errors));
                    break;
                }

                case VisitKind.ProofCheck:
                {
                    rules.Add(new ProofCheckRule(context, errors));
                    break;
                }

                case VisitKind.SortCheck:
                {
                    rules.Add(new SortCheckRule(context, errors));
                    break;
                }

                case VisitKind.Flatten:
                {
                    rules.Add(new FlattenRule(context, errors));
                    break;
                }

                case VisitKind.RenameClash:
                {
                    rules.Add(new RenameClashRule(context, errors));
                    break;
                }

                case VisitKind.IndexCache:
                {
                    rules.Add(new IndexCacheRule(context, errors));
                    break;
                }

                case VisitKind.Resolve:
                {
                    rules.Add(new ResolveRule(context, errors));
                    break;
                }

                case VisitKind.Expand:
                {
                    rules.Add(new ExpandRule(context, errors));
                    break;
                }

                case VisitKind.Duplicate:
                {
                    rules.Add(new DuplicateRule(context, errors));
                    break;
                }

                case VisitKind.Collapse:
                {
                    rules.Add(new CollapseRule(context, errors));
                    break;
                }

                case VisitKind.Validate:
                {
                    rules.Add(new ValidateRule(context, errors));
                    break;
                }

                case VisitKind.Scope:
                {
                    rules.Add(new ScopeRule(context, errors));
                    break;
                }

                case VisitKind.Split:
                {
                    rules.Add(new SplitRule(context, errors));
                    break;
                }

                case VisitKind.Reflow:
                {
                    rules.Add(new ReflowRule(context, errors));
                    break;
                }

                case VisitKind.Copy:
                {
                    rules.Add(new CopyRule(context, errors));
                    break;
                }

                case VisitKind.Defer:
                {
                    rules.Add(new DeferRule(context, errors));
                    break;
                }

                case VisitKind.Fix:
                {
                    rules.Add(new FixRule(context, errors));
                    break;
                }

                case VisitKind.Hoist:
                {
                    rules.Add(new HoistRule(context, errors));
                    break;
                }

                case VisitKind.Closure:
                {
                    rules.Add(new ClosureRule(context, errors));
                    break;
                }

                // The ColumnError, TableError, ErrorCollect and ExceptionAware cases add visitor
                // classes to the same RewriteRule list, so they run through Apply like the others.
                case VisitKind.ColumnError:
                {
                    rules.Add(new ColumnErrorVisitor(context, errors));
                    break;
                }

                case VisitKind.Replace:
                {
                    rules.Add(new ReplaceRule(context, errors));
                    break;
                }

                case VisitKind.Prune:
                {
                    rules.Add(new PruneRule(context, errors));
                    break;
                }

                // Both substitute kinds use SubstituteRule and differ only in the matcher list
                // taken from RuleRegistry.
                case VisitKind.SubstitutePrimary:
                {
                    rules.Add(new SubstituteRule(VisitKind.SubstitutePrimary, context, errors, RuleRegistry.PrimaryRules));
                    break;
                }

                case VisitKind.SubstituteSecondary:
                {
                    rules.Add(new SubstituteRule(VisitKind.SubstituteSecondary, context, errors, RuleRegistry.SecondaryRules));
                    break;
                }

                case VisitKind.Visit:
                {
                    rules.Add(new VisitRule(context, errors));
                    break;
                }

                case VisitKind.Normalize:
                {
                    rules.Add(new NormalizeRule(context, errors));
                    break;
                }

                case VisitKind.Simplify:
                {
                    rules.Add(new SimplifyRule(context, errors));
                    break;
                }

                case VisitKind.Associate:
                {
                    rules.Add(new AssociateRule(context, errors));
                    break;
                }

                case VisitKind.Fold:
                {
                    rules.Add(new FoldRule(context, errors));
                    break;
                }

                case VisitKind.Reorder:
                {
                    rules.Add(new ReorderRule(context, errors));
                    break;
                }

                // RotateFull selects ResolveMode.Strict inside RotateRule and Rotate selects
                // Lenient; PushFull and Push do the same in PushRule.
                case VisitKind.RotateFull:
                case VisitKind.Rotate:
                {
                    rules.Add(new RotateRule(context, errors, kind));
                    break;
                }

                case VisitKind.PushFull:
                case VisitKind.Push:
                {
                    rules.Add(new PushRule(context, errors, kind));
                    break;
                }

                // ErrorCollectorVisitor is the only rule here built without the Context.
                case VisitKind.ErrorCollect:
                {
                    rules.Add(new ErrorCollectorVisitor(errors));
                    break;
                }

                case VisitKind.ExceptionAware:
                {
                    rules.Add(new ExceptionAwareVisitor(context, errors));
                    break;
                }

                case VisitKind.TableError:
                {
                    rules.Add(new TableErrorVisitor(context, errors));
                    break;
                }
            }
        }
    }
}
