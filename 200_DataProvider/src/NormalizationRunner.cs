/*
 * Builds an ordered list of normalization rules from a settings object and runs each one over a
 * statement node in turn. Normalize rebuilds the list through AddRules, which tests the settings
 * flags in a fixed order and has AddRule turn each chosen stage kind into a rule object sharing
 * the runner's lookup provider and error list. When QueryNormalizer.IsEnabled is set, the node is
 * printed to the console on entry and after every rule, tagged with a per-thread run number.
 */
using System;

namespace DataProvider
{
	internal sealed class NormalizationRunner
	{
		/// <summary>
		/// Counts traced normalizations per thread; being thread-static, each thread starts from
		/// zero and numbers its own runs.
		/// </summary>
		[ThreadStatic]
		private static int normalizationCount;

		private readonly ColumnNames settings;

		private readonly RecordList2<Exception> errors;

		private readonly ILookupProvider lookupProvider;

		/// <summary>
		/// Instance state replaced at the start of each Normalize; rules run in the order they were
		/// added.
		/// </summary>
		private RecordList2<NormalizationRule> rules = new RecordList2<NormalizationRule>();

		public NormalizationRunner(ColumnNames settings, ILookupProvider lookupProvider, RecordList2<Exception> errors)
		{
			this.settings = settings;
			this.errors = errors;
			this.lookupProvider = lookupProvider;
		}

		public void Normalize(ColumnSchemaRow node)
		{
			// The rule list is built anew on every call, so each Normalize runs each rule once.
			this.rules = new RecordList2<NormalizationRule>();
			this.AddRules(this.settings);
			int num = 0;
			// Value printed as the thread id in every trace line; it is read even when tracing is
			// off.
			long threadId = StringUtil.r();
			if (QueryNormalizer.IsEnabled)
			{
				// The counter advances only when tracing is on, so num stays 0 otherwise; example:
				// the first traced call on a thread prints normalization 1, the next prints 2.
				num = NormalizationRunner.normalizationCount;
				int next = num + 1;
				NormalizationRunner.normalizationCount = next;
				num = next;
				Console.Out.WriteLine(string.Concat(new object[]
				{
					"***** Entering normalization ",
					num,
					" (Thread Id: ",
					threadId,
					") *****"
				}));
				Console.Out.WriteLine(node.ToString());
			}
			ItemEnumerator<NormalizationRule> enumerator = this.rules.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					NormalizationRule current = enumerator.Current;
					// Each rule decides through Matches whether it touches the node, and the node
					// is changed in place, so later rules see earlier rewrites. An exception that
					// a rule does not catch ends the loop and leaves Normalize without the exiting
					// trace line.
					current.Run(node);
					if (QueryNormalizer.IsEnabled)
					{
						// The label comes from the rule's own GetKind, which need not equal the
						// kind passed to AddRule.
						Console.Out.WriteLine(string.Concat(new object[]
						{
							"***** After <",
							current.GetKind(),
							">  (Normalization: ",
							num,
							"; Thread Id: ",
							threadId,
							") *****"
						}));
						Console.Out.WriteLine(node.ToString());
					}
				}
			}
			finally
			{
				// The enumerator is disposed even when a rule throws.
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			if (QueryNormalizer.IsEnabled)
			{
				Console.Out.WriteLine(string.Concat(new object[]
				{
					"***** Exiting normalization ",
					num,
					" (Thread Id: ",
					threadId,
					") *****\r\n"
				}));
			}
		}

		private void AddRules(ColumnNames options)
		{
			// At most one join-rewrite kind is added, tested in the order U(), g(), r(), C(); the
			// first that holds wins and the rest are skipped.
			if (options.U())
			{
				this.AddRule(StageKind.ml);
			}
			else if (options.g())
			{
				this.AddRule(StageKind.hl);
			}
			else if (options.r())
			{
				this.AddRule(StageKind.Nl);
			}
			else if (options.C())
			{
				this.AddRule(StageKind.Ol);
			}
			// Every later flag is tested on its own, and the order of these tests is the order the
			// rules run in, so moving a block changes what each later rule receives.
			if (options.tN())
			{
				this.AddRule(StageKind.rm);
			}
			if (options.tt())
			{
				this.AddRule(StageKind.PP);
			}
			if (options.tJ())
			{
				this.AddRule(StageKind.nm);
			}
			if (options.tw())
			{
				this.AddRule(StageKind.bK);
			}
			if (options.tU())
			{
				this.AddRule(StageKind.xR);
			}
			if (options.tr())
			{
				this.AddRule(StageKind.bg);
			}
			if (options.tE())
			{
				this.AddRule(StageKind.YO);
			}
			if (options.ti())
			{
				this.AddRule(StageKind.Om);
			}
			// tA is tested here and again after o(), so when it holds a ConsumerStage is added at
			// both points and runs twice in one pass.
			if (options.tA())
			{
				this.AddRule(StageKind.Bf);
			}
			if (options.tV())
			{
				this.AddRule(StageKind.dg);
			}
			if (options.E())
			{
				this.AddRule(StageKind.Bo);
			}
			if (options.tQ())
			{
				this.AddRule(StageKind.pg);
			}
			if (options.tl())
			{
				this.AddRule(StageKind.Hm);
			}
			if (options.to())
			{
				this.AddRule(StageKind.Gg);
			}
			if (options.o())
			{
				this.AddRule(StageKind.Ml);
			}
			if (options.tA())
			{
				this.AddRule(StageKind.Bf);
			}
			if (options.tb())
			{
				this.AddRule(StageKind.jm);
			}
			if (options.tH())
			{
				this.AddRule(StageKind.Pe);
			}
			if (options.ty())
			{
				this.AddRule(StageKind.ck);
			}
			if (options.tS())
			{
				this.AddRule(StageKind.ZQ);
			}
			if (options.tz())
			{
				this.AddRule(StageKind.ak);
			}
			if (options.UP())
			{
				this.AddRule(StageKind.QD);
			}
			if (options.Ut())
			{
				this.AddRule(StageKind.fa);
			}
			if (options.UU())
			{
				this.AddRule(StageKind.ff);
			}
			if (options.Ur())
			{
				this.AddRule(StageKind.Ba);
			}
			if (options.tF())
			{
				this.AddRule(StageKind.Nk);
			}
			if (options.tP())
			{
				this.AddRule(StageKind.jl);
			}
			if (options.tX())
			{
				this.AddRule(StageKind.Xj);
			}
			if (options.H())
			{
				this.AddRule(StageKind.bf);
			}
			if (options.F())
			{
				this.AddRule(StageKind.Af);
			}
			if (options.z())
			{
				this.AddRule(StageKind.Ze);
			}
			if (options.tC())
			{
				this.AddRule(StageKind.Ra);
			}
			if (options.tg())
			{
				this.AddRule(StageKind.QQ);
			}
			if (options.tk())
			{
				this.AddRule(StageKind.Vg);
			}
			if (options.m())
			{
				this.AddRule(StageKind.KQ);
			}
			if (options.A())
			{
				this.AddRule(StageKind.Uf);
			}
			if (options.tD())
			{
				this.AddRule(StageKind.Cc);
			}
			if (options.tm())
			{
				this.AddRule(StageKind.dQ);
			}
			if (options.UC())
			{
				this.AddRule(StageKind.Ne);
			}
			if (options.Ug())
			{
				this.AddRule(StageKind.K);
			}
			if (options.Ub())
			{
				this.AddRule(StageKind.di);
			}
			if (options.Uo())
			{
				this.AddRule(StageKind.SL);
			}
			if (options.Uk())
			{
				this.AddRule(StageKind.S);
			}
			if (options.l())
			{
				this.AddRule(StageKind.Vc);
			}
			if (options.UE())
			{
				this.AddRule(StageKind.G);
			}
			if (options.UH())
			{
				this.AddRule(StageKind.mc);
			}
			if (options.UF())
			{
				this.AddRule(StageKind.Ga);
			}
		}

		/// <summary>
		/// Maps each stage kind to its rule object; several kinds share one class and pass the kind
		/// along so the class can tell them apart. Every kind that AddRules passes has a case here;
		/// any other value falls to default and adds nothing.
		/// </summary>
		private void AddRule(StageKind kind)
		{
			switch (kind)
			{
			// All four join kinds become a JoinRewriteRule, which picks its applier setup from the
			// kind.
			case StageKind.ml:
			case StageKind.hl:
			case StageKind.Nl:
			case StageKind.Ol:
				this.rules.Add(new JoinRewriteRule(kind, this.lookupProvider, this.errors));
				return;
			case StageKind.Ml:
				this.rules.Add(new ProjectionRule(kind, this.lookupProvider, this.errors));
				return;
			case StageKind.Bo:
				this.rules.Add(new SubqueryRule(this.lookupProvider, this.errors));
				return;
			case StageKind.bf:
				this.rules.Add(new MergeSubqueriesRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Af:
				this.rules.Add(new FlattenRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Ze:
				this.rules.Add(new ConstantFoldRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Vc:
				this.rules.Add(new AggregateRule(this.lookupProvider, this.errors));
				return;
			case StageKind.KQ:
				this.rules.Add(new ColumnPruneRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Uf:
				this.rules.Add(new ExistsToJoinRule(this.lookupProvider, this.errors));
				return;
			case StageKind.jl:
				this.rules.Add(new DistinctRule(this.lookupProvider, this.errors));
				return;
			case StageKind.PP:
				this.rules.Add(new SetOperationRule(this.lookupProvider, this.errors));
				return;
			case StageKind.xR:
				this.rules.Add(new SingleRowRule(this.lookupProvider, this.errors));
				return;
			case StageKind.bg:
				this.rules.Add(new LimitRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Ra:
				this.rules.Add(new PredicatePushdownRule(this.lookupProvider, this.errors));
				return;
			case StageKind.QQ:
				this.rules.Add(new OuterJoinRule(this.lookupProvider, this.errors));
				return;
			case StageKind.jm:
				this.rules.Add(new GroupByRule(this.lookupProvider, this.errors));
				return;
			case StageKind.SL:
				this.rules.Add(new WindowFunctionRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Gg:
				this.rules.Add(new ApplyRemovalRule(this.lookupProvider, this.errors));
				return;
			case StageKind.YO:
				this.rules.Add(new UnionRule(this.lookupProvider, this.errors));
				return;
			case StageKind.Pe:
				this.rules.Add(new ChainedFilterStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Nk:
				this.rules.Add(new PlainFilterStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Xj:
				this.rules.Add(new BareFilterStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Om:
				this.rules.Add(new AliasFilterStage(this.lookupProvider, this.errors));
				return;
			case StageKind.S:
				this.rules.Add(new OrderStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Hm:
				this.rules.Add(new ChainedResolveStage(this.lookupProvider, this.errors));
				return;
			case StageKind.pg:
				this.rules.Add(new ChainedResolveFlagStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Cc:
				// Cc and dQ share SubtreeRewriteStage and differ in the rule set given:
				// ForwardRules for Cc, ReverseRules for dQ.
				this.rules.Add(new SubtreeRewriteStage(StageKind.Cc, this.lookupProvider, this.errors, RuleRegistry.ForwardRules));
				return;
			case StageKind.dQ:
				this.rules.Add(new SubtreeRewriteStage(StageKind.dQ, this.lookupProvider, this.errors, RuleRegistry.ReverseRules));
				return;
			case StageKind.Bf:
				this.rules.Add(new ConsumerStage(this.lookupProvider, this.errors));
				return;
			case StageKind.dg:
				this.rules.Add(new MacroExpandStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Vg:
				this.rules.Add(new AltMacroExpandStage(this.lookupProvider, this.errors));
				return;
			case StageKind.rm:
				this.rules.Add(new NullableStage(this.lookupProvider, this.errors));
				return;
			case StageKind.bK:
				this.rules.Add(new ChainedBindStage(this.lookupProvider, this.errors));
				return;
			case StageKind.nm:
				this.rules.Add(new ColumnStage(this.lookupProvider, this.errors));
				return;
			// ck, ZQ and ak share DynamicStage, and QD, fa and ff share ModeStage, each told its
			// own kind.
			case StageKind.ck:
			case StageKind.ZQ:
			case StageKind.ak:
				this.rules.Add(new DynamicStage(this.lookupProvider, this.errors, kind));
				return;
			case StageKind.QD:
			case StageKind.fa:
			case StageKind.ff:
				this.rules.Add(new ModeStage(this.lookupProvider, this.errors, kind));
				return;
			case StageKind.Ba:
				this.rules.Add(new IndexStage(this.lookupProvider, this.errors, kind));
				return;
			case StageKind.Ne:
				// QueryRootStage is the only rule built without the lookup provider.
				this.rules.Add(new QueryRootStage(this.errors));
				return;
			case StageKind.K:
				this.rules.Add(new ScopeStage(this.lookupProvider, this.errors));
				return;
			case StageKind.di:
				this.rules.Add(new AltScopeStage(this.lookupProvider, this.errors));
				return;
			case StageKind.G:
				this.rules.Add(new MarkerStage(this.lookupProvider, this.errors));
				return;
			case StageKind.mc:
				this.rules.Add(new ReindexStage(this.lookupProvider, this.errors));
				return;
			case StageKind.Ga:
				this.rules.Add(new RebuildStage(this.lookupProvider, this.errors));
				return;
			default:
				return;
			}
		}
	}
}
