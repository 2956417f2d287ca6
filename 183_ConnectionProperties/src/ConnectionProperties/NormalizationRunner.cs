/*
 * Builds and runs an ordered pipeline of normalization rules over one parse tree. Each Run asks
 * the ColumnMap which phases apply, and AddPhase turns each chosen RuleKind into a rule object.
 * Process is then called on every rule in turn with the same node, so each phase sees the tree as
 * earlier phases left it. All rules share one ScopeContext and one error list; the list is never
 * cleared here, so it gathers errors across phases and across calls. A debug flag turns on console
 * tracing of the tree before, between and after the phases.
 */
using System;

namespace ConnectionProperties
{
    /// <summary>
    /// Apart from the rule list, which Run replaces, the fields are set once in the constructor and
    /// not changed afterwards.
    /// </summary>
    internal sealed class NormalizationRunner
    {
        /// <summary>
        /// Read only by AddPhases, and queried again on every Run, so its answers at call time
        /// decide the pipeline.
        /// </summary>
        private readonly ColumnMap tree;

        /// <summary>
        /// Handed to every rule that is built, so errors recorded by any phase end up in the
        /// caller's list.
        /// </summary>
        private readonly ItemList2<Exception> errors;

        /// <summary>
        /// Passed to every rule's constructor except the one for CheckForCircularReferences, which
        /// receives only the error list.
        /// </summary>
        private readonly ScopeContext context;

        /// <summary>
        /// Holds the rules in execution order; AddPhase appends to it.
        /// </summary>
        private ItemList2<NormalizationRule> rules = new ItemList2<NormalizationRule>();

        /// <summary>
        ///     The constructor.
        /// </summary>
        /// <param name="tree">The map that selects the phases to run.</param>
        /// <param name="spp">
        ///     The <see cref="T:ConnectionProperties.ScopeContext" /> instance that is passed to every phase.
        /// </param>
        /// <param name="errors">A set of errors that occurred during normalization.</param>
        public NormalizationRunner(ColumnMap tree, ScopeContext spp, ItemList2<Exception> errors)
        {
            this.tree = tree;
            this.errors = errors;
            this.context = spp;
        }

        /// <summary>
        ///     Normalizes a parse tree.
        /// </summary>
        /// <param name="act">The node to normalize.</param>
        public void Run(ParameterSetSource act)
        {
            // The phase list is built anew on every call, so each Run runs each phase once.
            this.rules = new ItemList2<NormalizationRule>();
            // Must run before the loop below, which has nothing to run until this fills the fresh
            // list.
            AddPhases(this.tree);
            int num = 0;
            // Read on every call, though it is only printed when tracing; its value is shown under
            // the Thread Id label.
            long num2 = PropertyNameValidator.c();
            if (DebugFlags.B)
            {
                // Runs are numbered per thread, and num stays 0 when tracing is off.
                num = NormalizationRunner.normalizationCount;
                NormalizationRunner.normalizationCount++;
                Console.WriteLine($"***** Entering normalization {num} (Thread Id: {num2}) *****");
                Console.WriteLine(act.ToString());
            }
            // Phases run in the order AddPhases added them.
            ColumnEnumerator<NormalizationRule> enumerator = this.rules.v();
            while (enumerator.MoveNext())
            {
                NormalizationRule current = enumerator.Current;
                // Process calls Matches first, so a rule whose test fails against the current tree
                // is skipped. An exception the rule does not catch ends this loop, and the
                // remaining phases do not run.
                current.Process(act);
                if (DebugFlags.B)
                {
                    // GetKind reports the kind set in the rule's constructor. For ElideRule that
                    // differs from the phase it was added for.
                    Console.WriteLine($"***** After <{current.GetKind()}>  (Normalization: {num}; Thread Id: {num2}) *****");
                    Console.WriteLine(act.ToString());
                }
            }
            if (DebugFlags.B)
            {
                Console.WriteLine($"***** Exiting normalization {num} (Thread Id: {num2}) *****\r\n");
            }
        }

        /// <summary>
        /// Each thread has its own counter, so runs on different threads number their traces
        /// independently.
        /// </summary>
        [ThreadStatic]
        private static int normalizationCount = 0;

        /// <summary>
        /// The order of the checks below is the execution order, so moving a check moves that phase
        /// in the pipeline.
        /// </summary>
        private void AddPhases(ColumnMap trace)
        {
            // Only the first of these four flags that holds adds a phase. For example, if both w()
            // and E() are true, only VirtualCollection is added.
            if (trace.w())
            {
                AddPhase(RuleKind.VirtualCollection);
            }
            else if (trace.E())
            {
                AddPhase(RuleKind.CurrentRowOf);
            }
            else if (trace.M())
            {
                AddPhase(RuleKind.NextRow);
            }
            else if (trace.N())
            {
                AddPhase(RuleKind.PreviousRow);
            }
            // From here on each flag is tested on its own, so any combination of the following
            // phases can be added.
            if (trace.wg())
            {
                AddPhase(RuleKind.NormalizeResultRelationalTree);
            }
            if (trace.wt())
            {
                AddPhase(RuleKind.IssueNonLinearFilterMetadata);
            }
            if (trace.wB())
            {
                AddPhase(RuleKind.RemoveVarrayPaginationProjections);
            }
            if (trace.wF())
            {
                AddPhase(RuleKind.NormalizeRelators);
            }
            if (trace.ww())
            {
                AddPhase(RuleKind.ScalarrifyExistsOperator);
            }
            if (trace.wM())
            {
                AddPhase(RuleKind.ApplyDefaultAggregation);
            }
            if (trace.wK())
            {
                AddPhase(RuleKind.ScalarrifyScalarSubquery);
            }
            if (trace.wa())
            {
                AddPhase(RuleKind.ApplyPostRewriteSortsAndFilters);
            }
            if (trace.wy())
            {
                // This is the first of two wy() checks.
                AddPhase(RuleKind.CleanUpCheckPhase);
            }
            if (trace.wu())
            {
                AddPhase(RuleKind.NormalizeRelationalTree);
            }
            if (trace.a())
            {
                AddPhase(RuleKind.ExtractHierArgFuncs);
            }
            if (trace.wr())
            {
                AddPhase(RuleKind.CreateOrderByExpressions);
            }
            if (trace.ws())
            {
                AddPhase(RuleKind.EliminateSortedSchemaTables);
            }
            if (trace.wh())
            {
                AddPhase(RuleKind.CheckForAggregatesInPlace);
            }
            if (trace.K())
            {
                AddPhase(RuleKind.NestQuantifiedSubquery);
            }
            // The second wy() check. When it holds, CleanUpCheckPhase is added again, so a
            // VisitRule runs both before NormalizeRelationalTree and after NestQuantifiedSubquery.
            if (trace.wy())
            {
                AddPhase(RuleKind.CleanUpCheckPhase);
            }
            if (trace.wo())
            {
                AddPhase(RuleKind.ExpandOfExpressions);
            }
            if (trace.wp())
            {
                AddPhase(RuleKind.ApplyPostOQTransforms);
            }
            if (trace.wx())
            {
                // This phase and the next two all go to ArgumentRule; the kind tells the rule
                // which mode to use.
                AddPhase(RuleKind.ApplyPerQueryUpdateNormalize);
            }
            if (trace.wD())
            {
                AddPhase(RuleKind.ApplyPerQueryUpdateCastForParameterizedUdtAssignment);
            }
            if (trace.wq())
            {
                AddPhase(RuleKind.ReplaceArrayStatus);
            }
            if (trace.wz())
            {
                // This phase and the next two go to fTH, with the kind passed along.
                AddPhase(RuleKind.ApplyPerQueryUpdateSimplify);
            }
            if (trace.Mt())
            {
                AddPhase(RuleKind.IntroduceDecomposedCounts);
            }
            if (trace.Mw())
            {
                AddPhase(RuleKind.ApplyPerQueryUpdateValidateAndFlagInverseCheckExpressions);
            }
            if (trace.MM())
            {
                AddPhase(RuleKind.HandleCursorTransforms);
            }
            if (trace.wJ())
            {
                AddPhase(RuleKind.ApplyRowKeyTransforms);
            }
            // ResolveCorrelations runs after the row-key phase and before the post-optimization
            // cleanups.
            if (trace.D())
            {
                AddPhase(RuleKind.ResolveCorrelations);
            }
            if (trace.wV())
            {
                AddPhase(RuleKind.ApplyPostOptimizationCleanups);
            }
            if (trace.s())
            {
                AddPhase(RuleKind.InListProjectCluster);
            }
            if (trace.L())
            {
                AddPhase(RuleKind.ProjectOnOrClause);
            }
            if (trace.x())
            {
                AddPhase(RuleKind.ProjectCase);
            }
            if (trace.wN())
            {
                AddPhase(RuleKind.ApplyPostCheckingTransforms);
            }
            if (trace.wI())
            {
                AddPhase(RuleKind.ApplyExecutionTreeTransforms);
            }
            if (trace.wE())
            {
                AddPhase(RuleKind.CleanUpPrunePhase);
            }
            if (trace.g())
            {
                AddPhase(RuleKind.ScalarrifyAggregators);
            }
            if (trace.F())
            {
                AddPhase(RuleKind.ScalarrifyHierarchicalFuncs);
            }
            if (trace.wL())
            {
                // Both filter validation phases are served by TypeRewriteRule, with different
                // targets.
                AddPhase(RuleKind.ValidateAndNormalizeFilters);
            }
            if (trace.wC())
            {
                AddPhase(RuleKind.ValidateAndNormalizeFiltersWithSystemFilterValidationRules);
            }
            if (trace.MN())
            {
                AddPhase(RuleKind.CheckForCircularReferences);
            }
            if (trace.MI())
            {
                AddPhase(RuleKind.CheckForDistributedExcept);
            }
            if (trace.Mo())
            {
                AddPhase(RuleKind.CheckForDistributedIntersect);
            }
            if (trace.Mh())
            {
                AddPhase(RuleKind.ApplyExceptTransform);
            }
            if (trace.ME())
            {
                AddPhase(RuleKind.BuildCrossJoinExpression);
            }
            if (trace.y())
            {
                AddPhase(RuleKind.ScalarrifyAbsValue);
            }
            if (trace.MK())
            {
                AddPhase(RuleKind.CollapseChildlessSortsAndFilters);
            }
            if (trace.Mp())
            {
                AddPhase(RuleKind.EliminateDuplicateOrderByClauses);
            }
            if (trace.MJ())
            {
                AddPhase(RuleKind.FlattenXmlLiterals);
            }
        }

        /// <summary>
        ///     Creates the phase for the given kind and adds it to the pipeline.
        /// </summary>
        /// <param name="currPhase">The current phase.</param>
        private void AddPhase(RuleKind currPhase)
        {
            RuleKind kind = currPhase;
            // Each kind yields one new rule appended to the list. The switch has no default, so a
            // kind without a case adds nothing.
            switch (kind)
            {
                // The four row-modifier kinds share ModifierRule, which keeps the kind to choose
                // its wrapper mode.
                case RuleKind.VirtualCollection:
                case RuleKind.CurrentRowOf:
                case RuleKind.NextRow:
                case RuleKind.PreviousRow:
                    this.rules.Add(new ModifierRule(currPhase, this.context, this.errors));
                    break;
                // PrefixRule is given the kind here, while most single-kind rules set their own
                // kind in their constructors.
                case RuleKind.NestQuantifiedSubquery:
                    this.rules.Add(new PrefixRule(currPhase, this.context, this.errors));
                    break;
                case RuleKind.ExtractHierArgFuncs:
                    this.rules.Add(new InlineRule(this.context, this.errors));
                    break;
                case RuleKind.InListProjectCluster:
                    this.rules.Add(new DesugarRule(this.context, this.errors));
                    break;
                case RuleKind.ProjectOnOrClause:
                    this.rules.Add(new ExpandRule(this.context, this.errors));
                    break;
                case RuleKind.ProjectCase:
                    this.rules.Add(new ReorderRule(this.context, this.errors));
                    break;
                case RuleKind.ScalarrifyAbsValue:
                    this.rules.Add(new StripRule(this.context, this.errors));
                    break;
                case RuleKind.ScalarrifyAggregators:
                    this.rules.Add(new DuplicateNameRule(this.context, this.errors));
                    break;
                case RuleKind.ScalarrifyHierarchicalFuncs:
                    this.rules.Add(new WrapRule(this.context, this.errors));
                    break;
                case RuleKind.ResolveCorrelations:
                    this.rules.Add(new AliasRule(this.context, this.errors));
                    break;
                case RuleKind.IssueNonLinearFilterMetadata:
                    this.rules.Add(new MoveRule(this.context, this.errors));
                    break;
                case RuleKind.ScalarrifyExistsOperator:
                    this.rules.Add(new ConstantRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyDefaultAggregation:
                    this.rules.Add(new SplitRule(this.context, this.errors));
                    break;
                // ElideRule's constructor sets its kind to ApplyExecutionTreeTransforms, not the
                // kind of this case.
                case RuleKind.ApplyPostCheckingTransforms:
                    this.rules.Add(new ElideRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyExecutionTreeTransforms:
                    this.rules.Add(new CaptureRule(this.context, this.errors));
                    break;
                case RuleKind.ExpandOfExpressions:
                    this.rules.Add(new FlattenRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyExceptTransform:
                    this.rules.Add(new UnwrapRule(this.context, this.errors));
                    break;
                case RuleKind.CheckForAggregatesInPlace:
                    this.rules.Add(new CheckRule(this.context, this.errors));
                    break;
                case RuleKind.ScalarrifyScalarSubquery:
                    this.rules.Add(new MergeRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyPostOQTransforms:
                    this.rules.Add(new ScopeRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyRowKeyTransforms:
                    this.rules.Add(new ReplaceRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyPostOptimizationCleanups:
                    this.rules.Add(new HoistRule(this.context, this.errors));
                    break;
                case RuleKind.ApplyPostRewriteSortsAndFilters:
                    this.rules.Add(new TagRule(this.context, this.errors));
                    break;
                case RuleKind.BuildCrossJoinExpression:
                    this.rules.Add(new fTQ(this.context, this.errors));
                    break;
                case RuleKind.EliminateSortedSchemaTables:
                    this.rules.Add(new SortRule(this.context, this.errors));
                    break;
                case RuleKind.CreateOrderByExpressions:
                    this.rules.Add(new RenameRule(this.context, this.errors));
                    break;
                case RuleKind.ValidateAndNormalizeFilters:
                    // Uses the same rule class as the next case; the two differ only in kind and
                    // target argument.
                    this.rules.Add(new TypeRewriteRule(RuleKind.ValidateAndNormalizeFilters, this.context, this.errors, RuleTarget.e));
                    break;
                case RuleKind.ValidateAndNormalizeFiltersWithSystemFilterValidationRules:
                    this.rules.Add(new TypeRewriteRule(RuleKind.ValidateAndNormalizeFiltersWithSystemFilterValidationRules, this.context, this.errors, RuleTarget.K));
                    break;
                // Reached twice in one run when the map's wy() holds, and each time a separate
                // VisitRule is created.
                case RuleKind.CleanUpCheckPhase:
                    this.rules.Add(new VisitRule(this.context, this.errors));
                    break;
                case RuleKind.NormalizeRelationalTree:
                    this.rules.Add(new ValidateRule(this.context, this.errors));
                    break;
                case RuleKind.CleanUpPrunePhase:
                    this.rules.Add(new CheckBodyRule(this.context, this.errors));
                    break;
                case RuleKind.NormalizeResultRelationalTree:
                    this.rules.Add(new IndexRule(this.context, this.errors));
                    break;
                case RuleKind.NormalizeRelators:
                    this.rules.Add(new NormalizeRule(this.context, this.errors));
                    break;
                case RuleKind.RemoveVarrayPaginationProjections:
                    this.rules.Add(new CopyRule(this.context, this.errors));
                    break;
                // The kind passed through lets ArgumentRule pick Normalize, CastAssignment or
                // ReplaceStatus.
                case RuleKind.ApplyPerQueryUpdateNormalize:
                case RuleKind.ApplyPerQueryUpdateCastForParameterizedUdtAssignment:
                case RuleKind.ReplaceArrayStatus:
                    this.rules.Add(new ArgumentRule(this.context, this.errors, currPhase));
                    break;
                case RuleKind.ApplyPerQueryUpdateSimplify:
                case RuleKind.IntroduceDecomposedCounts:
                case RuleKind.ApplyPerQueryUpdateValidateAndFlagInverseCheckExpressions:
                    this.rules.Add(new fTH(this.context, this.errors, currPhase));
                    break;
                // ReferenceRule takes the kind as its last argument, after the error list.
                case RuleKind.HandleCursorTransforms:
                    this.rules.Add(new ReferenceRule(this.context, this.errors, currPhase));
                    break;
                case RuleKind.CheckForCircularReferences:
                    // Built from the error list alone, without the ScopeContext.
                    this.rules.Add(new fTx(this.errors));
                    break;
                case RuleKind.CheckForDistributedExcept:
                    this.rules.Add(new fTk(this.context, this.errors));
                    break;
                case RuleKind.CheckForDistributedIntersect:
                    this.rules.Add(new fTT(this.context, this.errors));
                    break;
                case RuleKind.CollapseChildlessSortsAndFilters:
                    this.rules.Add(new fTj(this.context, this.errors));
                    break;
                case RuleKind.EliminateDuplicateOrderByClauses:
                    this.rules.Add(new fTs(this.context, this.errors));
                    break;
                // The last kind AddPhases can add, so when its flag holds, Run executes it after
                // all the others.
                case RuleKind.FlattenXmlLiterals:
                    this.rules.Add(new fTi(this.context, this.errors));
                    break;
            }
        }
    }
}
