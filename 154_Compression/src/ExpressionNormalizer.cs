/*
 * Turns a set of option flags into an ordered list of NormalizationRule objects and runs each one
 * against the same tree. Normalize rebuilds the list through AddEnabledRules, which reads the
 * ICache flags, and AddRule, which maps each HAS kind to a rule class sharing this instance's
 * context and error list. Every rule is then Run on the tree in list order, so a rule sees
 * whatever earlier rules left behind. When HfX.a is true, the tree is printed before the first
 * rule, after each rule, and on exit.
 */
using System;

namespace Compression
{
	internal sealed class ExpressionNormalizer
	{
		/// <summary>
		/// Read afresh on every Normalize call through AddEnabledRules.
		/// </summary>
		private readonly ICache settings;

		/// <summary>
		/// Shared by reference with every rule built here; rules that catch exceptions add them to
		/// this list.
		/// </summary>
		private readonly RowList<Exception> errors;

		private readonly EvaluationContext context;

		/// <summary>
		/// Each thread keeps its own count, starting at zero; it only advances while tracing is on,
		/// and the pre-increment makes the first traced call on a thread print normalization 1.
		/// </summary>
		[ThreadStatic]
		private static int normalizationCounter;

		/// <summary>
		/// Rules run in the order they are added. Each call to Normalize builds the list anew.
		/// </summary>
		private RowList<NormalizationRule> rules = new RowList<NormalizationRule>();

		public ExpressionNormalizer(ICache settings, EvaluationContext context, RowList<Exception> errors)
		{
			this.settings = settings;
			this.errors = errors;
			this.context = context;
		}

		/// <summary>
		/// Each call runs every enabled rule once, because the list is replaced before
		/// AddEnabledRules fills it.
		/// </summary>
		public void Normalize(IOperation tree)
		{
			rules = new RowList<NormalizationRule>();
			AddEnabledRules(settings);
			int normalization = 0;
			// threadId and normalization only appear in the trace lines; normalization stays 0
			// when tracing is off.
			long threadId = StringUtil.T();
			if (HfX.a)
			{
				normalization = ++normalizationCounter;
				Console.Out.WriteLine("***** Entering normalization " + normalization + " (Thread Id: " + threadId + ") *****");
				Console.Out.WriteLine(tree.ToString());
			}
			using (ItemEnumerator<NormalizationRule> enumerator = rules.i())
			{
				while (enumerator.MoveNext())
				{
					NormalizationRule rule = enumerator.Current;
					// Run checks CanApply first, so a rule whose precondition fails is skipped
					// silently; an exception escaping a rule ends the loop, and the using block
					// still disposes the enumerator.
					rule.Run(tree);
					if (HfX.a)
					{
						Console.Out.WriteLine("***** After <" + rule.GetKind() + ">  (Normalization: " + normalization + "; Thread Id: " + threadId + ") *****");
						Console.Out.WriteLine(tree.ToString());
					}
				}
			}
			if (HfX.a)
			{
				// The trailing line break separates one traced call from the next.
				Console.Out.WriteLine("***** Exiting normalization " + normalization + " (Thread Id: " + threadId + ") *****\r\n");
			}
		}

		private void AddEnabledRules(ICache options)
		{
			// Only the first true flag among a(), u(), N() and l() adds a SignSwapRule kind, so at
			// most one of W, t, m and ai enters the list.
			if (options.a())
			{
				AddRule(HAS.W);
			}
			else if (options.u())
			{
				AddRule(HAS.t);
			}
			else if (options.N())
			{
				AddRule(HAS.m);
			}
			else if (options.l())
			{
				AddRule(HAS.ai);
			}
			// Each remaining flag is tested on its own and appends in this fixed order, which is
			// the order the rules run in Normalize.
			if (options.Ne())
			{
				AddRule(HAS.ao);
			}
			if (options.P())
			{
				AddRule(HAS.cd);
			}
			if (options.No())
			{
				AddRule(HAS.cg);
			}
			if (options.Nq())
			{
				AddRule(HAS.cf);
			}
			if (options.Na())
			{
				AddRule(HAS.ce);
			}
			if (options.NN())
			{
				AddRule(HAS.cc);
			}
			if (options.ND())
			{
				AddRule(HAS.bv);
			}
			if (options.Nr())
			{
				AddRule(HAS.bK);
			}
			if (options.Ni())
			{
				AddRule(HAS.ba);
			}
			if (options.Nj())
			{
				AddRule(HAS.bb);
			}
			if (options.D())
			{
				AddRule(HAS.Z);
			}
			if (options.NK())
			{
				AddRule(HAS.bL);
			}
			if (options.NY())
			{
				AddRule(HAS.bN);
			}
			if (options.Nx())
			{
				AddRule(HAS.bw);
			}
			if (options.v())
			{
				AddRule(HAS.u);
			}
			if (options.Ni())
			{
				AddRule(HAS.ba);
			}
			if (options.Nv())
			{
				AddRule(HAS.bu);
			}
			if (options.NW())
			{
				AddRule(HAS.bz);
			}
			if (options.NC())
			{
				AddRule(HAS.bx);
			}
			if (options.Nh())
			{
				AddRule(HAS.by);
			}
			if (options.Ns())
			{
				AddRule(HAS.bA);
			}
			if (options.NP())
			{
				AddRule(HAS.bB);
			}
			if (options.NZ())
			{
				AddRule(HAS.bC);
			}
			if (options.la())
			{
				AddRule(HAS.bD);
			}
			if (options.lN())
			{
				AddRule(HAS.bE);
			}
			if (options.Nt())
			{
				AddRule(HAS.bM);
			}
			if (options.s())
			{
				AddRule(HAS.v);
			}
			if (options.NM())
			{
				AddRule(HAS.bI);
			}
			if (options.r())
			{
				AddRule(HAS.p);
			}
			if (options.i())
			{
				AddRule(HAS.n);
			}
			if (options.h())
			{
				AddRule(HAS.T);
			}
			if (options.Nl())
			{
				AddRule(HAS.cB);
			}
			if (options.Nu())
			{
				AddRule(HAS.cq);
			}
			if (options.Nb())
			{
				AddRule(HAS.cx);
			}
			if (options.e())
			{
				AddRule(HAS.ab);
			}
			if (options.o())
			{
				AddRule(HAS.X);
			}
			if (options.Ng())
			{
				AddRule(HAS.ck);
			}
			if (options.NF())
			{
				AddRule(HAS.bj);
			}
			if (options.ll())
			{
				AddRule(HAS.bF);
			}
			if (options.lu())
			{
				AddRule(HAS.bH);
			}
			if (options.lv())
			{
				AddRule(HAS.bq);
			}
			if (options.lx())
			{
				AddRule(HAS.bO);
			}
			if (options.lb())
			{
				AddRule(HAS.bc);
			}
			if (options.j())
			{
				AddRule(HAS.ch);
			}
			if (options.lD())
			{
				AddRule(HAS.i);
			}
			if (options.lW())
			{
				AddRule(HAS.c);
			}
			if (options.lt())
			{
				AddRule(HAS.H);
			}
		}

		/// <summary>
		/// Maps a kind to its rule object; several kinds share one class and pass the kind on, and
		/// a kind with no case adds nothing.
		/// </summary>
		private void AddRule(HAS kind)
		{
			switch (kind)
			{
			// All four kinds go to SignSwapRule, which picks its HSw setup from the kind it
			// stores.
			case HAS.W:
			case HAS.t:
			case HAS.m:
			case HAS.ai:
				rules.Add(new SignSwapRule(kind, context, errors));
				break;
			case HAS.u:
				rules.Add(new DistributionRule(kind, context, errors));
				break;
			case HAS.Z:
				rules.Add(new NegationRule(context, errors));
				break;
			case HAS.p:
				rules.Add(new ReciprocalRule(context, errors));
				break;
			case HAS.n:
				rules.Add(new PowerRule(context, errors));
				break;
			case HAS.T:
				rules.Add(new RootRule(context, errors));
				break;
			case HAS.ch:
				rules.Add(new ConstantFoldRule(context, errors));
				break;
			case HAS.ab:
				rules.Add(new CopyExpansionRule(context, errors));
				break;
			case HAS.X:
				rules.Add(new ProductRule(context, errors));
				break;
			case HAS.v:
				rules.Add(new QuotientRule(context, errors));
				break;
			case HAS.cd:
				rules.Add(new ExponentRule(context, errors));
				break;
			case HAS.ce:
				rules.Add(new ScalarRule(context, errors));
				break;
			case HAS.cc:
				rules.Add(new ReorderRule(context, errors));
				break;
			case HAS.cB:
				rules.Add(new FactorRule(context, errors));
				break;
			case HAS.cq:
				rules.Add(new SimplifyRule(context, errors));
				break;
			case HAS.bu:
				rules.Add(new CollectRule(context, errors));
				break;
			case HAS.bO:
				rules.Add(new SingleTermRule(context, errors));
				break;
			case HAS.bw:
				rules.Add(new FlattenRule(context, errors));
				break;
			case HAS.bv:
				rules.Add(new ZeroRule(context, errors));
				break;
			case HAS.bz:
				rules.Add(new IdentityRule(context, errors));
				break;
			case HAS.bM:
				rules.Add(new LookupRule(context, errors));
				break;
			case HAS.bI:
				rules.Add(new CancelRule(context, errors));
				break;
			case HAS.bK:
				rules.Add(new TrigRule(context, errors));
				break;
			case HAS.bc:
				rules.Add(new HVD(context, errors));
				break;
			case HAS.bN:
				rules.Add(new LogRule(context, errors));
				break;
			case HAS.bL:
				rules.Add(new DivisionRule(context, errors));
				break;
			// The two RewriteRule kinds differ only by the reference list passed in, PHV.W or
			// PHV.t.
			case HAS.ck:
				rules.Add(new RewriteRule(HAS.ck, context, errors, PHV.W));
				break;
			case HAS.bj:
				rules.Add(new RewriteRule(HAS.bj, context, errors, PHV.t));
				break;
			case HAS.ba:
				rules.Add(new PrintRule(context, errors));
				break;
			case HAS.bb:
				rules.Add(new PowerSumRule(context, errors));
				break;
			case HAS.cx:
				rules.Add(new PowerProductRule(context, errors));
				break;
			case HAS.ao:
				rules.Add(new SortRule(context, errors));
				break;
			case HAS.cf:
				rules.Add(new ExpandRule(context, errors));
				break;
			case HAS.cg:
				rules.Add(new ChainRule(context, errors));
				break;
			// HVj and HVw each serve three kinds and receive the kind as their last argument.
			case HAS.bx:
			case HAS.by:
			case HAS.bA:
				rules.Add(new HVj(context, errors, kind));
				break;
			case HAS.bB:
			case HAS.bC:
			case HAS.bD:
				rules.Add(new HVw(context, errors, kind));
				break;
			case HAS.bE:
				rules.Add(new HVn(context, errors, kind));
				break;
			// HVT is built from the error list alone, without the context.
			case HAS.bF:
				rules.Add(new HVT(errors));
				break;
			case HAS.bH:
				rules.Add(new HVS(context, errors));
				break;
			case HAS.bq:
				rules.Add(new HVq(context, errors));
				break;
			case HAS.i:
				rules.Add(new HVm(context, errors));
				break;
			case HAS.c:
				rules.Add(new HVV(context, errors));
				break;
			case HAS.H:
				rules.Add(new HVf(context, errors));
				break;
			}
		}
	}
}
