/*
 * Builds a rule list from the EnD option flags and runs each rule on the same statement, so later
 * rules see earlier changes. AddRules adds rules in a fixed sequence, and AddRule maps each Enn
 * kind to its rule class with the shared context and errors list. When EVf.esl is set, the
 * statement is printed to standard output before the first rule and after each one.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class QueryNormalizer
	{
		/// <summary>
		/// Read on each Normalize call to decide which rules are present.
		/// </summary>
		private readonly EnD options;

		/// <summary>
		/// Handed to every rule that AddRule creates.
		/// </summary>
		private readonly IList<Exception> errors;

		/// <summary>
		/// Passed to every rule except Eul, which is built with errors only.
		/// </summary>
		private readonly cyb context;

		/// <summary>
		/// Filled by AddRules and enumerated through R() in Normalize.
		/// </summary>
		private EDh<NormalizationRule> rules = new EDh<NormalizationRule>();

		public QueryNormalizer(EnD options, cyb context, IList<Exception> errors)
		{
			this.options = options;
			this.errors = errors;
			this.context = context;
		}

		/// <summary>
		/// The rule list is built anew on every call, so each call runs each rule once.
		/// </summary>
		public void Normalize(EnZ statement)
		{
			rules = new EDh<NormalizationRule>();
			// Options are read here on each call rather than once in the constructor.
			AddRules(options);
			if (EVf.esl)
			{
				Console.Out.WriteLine("***** Entering normalization *****");
				Console.Out.WriteLine(statement.ToString());
			}
			// The enumerator is disposed in finally even when a rule throws. A rule that does not
			// catch lets its exception end the loop and leave Normalize.
			bZl<NormalizationRule> enumerator = rules.R();
			try
			{
				while (enumerator.MoveNext())
				{
					NormalizationRule current = enumerator.Current;
					// Run skips Execute when IsApplicable rejects the statement, but the debug
					// print below still follows.
					current.Run(statement);
					if (EVf.esl)
					{
						Console.Out.WriteLine("*****After <" + current.GetKind() + "> *****");
						Console.Out.WriteLine(statement.ToString());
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

		private void AddRules(EnD options)
		{
			// The four mode kinds are exclusive: t() wins over L(), L() over N(), and N() over
			// K(). So at most one ModeRule is added, and it is added first.
			if (options.t())
			{
				AddRule(Enn.bwc);
			}
			else if (options.L())
			{
				AddRule(Enn.bwd);
			}
			else if (options.N())
			{
				AddRule(Enn.bwe);
			}
			else if (options.K())
			{
				AddRule(Enn.bwf);
			}
			// From here on each flag is tested on its own, so any combination of the following
			// rules can be added.
			if (options.Ec())
			{
				AddRule(Enn.bgc);
			}
			if (options.Eh())
			{
				AddRule(Enn.bgb);
			}
			if (options.EN())
			{
				AddRule(Enn.bfl);
			}
			if (options.EU())
			{
				AddRule(Enn.bgd);
			}
			if (options.EK())
			{
				AddRule(Enn.bfm);
			}
			if (options.EX())
			{
				AddRule(Enn.bfn);
			}
			if (options.Eo())
			{
				AddRule(Enn.bfr);
			}
			if (options.Ey())
			{
				AddRule(Enn.bfv);
			}
			if (options.Eb())
			{
				AddRule(Enn.bfy);
			}
			if (options.Eg())
			{
				AddRule(Enn.bfz);
			}
			if (options.w())
			{
				AddRule(Enn.bfe);
			}
			if (options.EF())
			{
				AddRule(Enn.bfx);
			}
			if (options.ES())
			{
				AddRule(Enn.bfw);
			}
			if (options.EJ())
			{
				AddRule(Enn.bfq);
			}
			if (options.D())
			{
				AddRule(Enn.bfd);
			}
			if (options.Eb())
			{
				AddRule(Enn.bfy);
			}
			if (options.EL())
			{
				AddRule(Enn.bfp);
			}
			if (options.ED())
			{
				AddRule(Enn.bfs);
			}
			// Er() and Ez() can both be true, which adds two KindStageRule instances that differ
			// only in their kind.
			if (options.Er())
			{
				AddRule(Enn.bge);
			}
			if (options.Ez())
			{
				AddRule(Enn.bgf);
			}
			if (options.Pt())
			{
				AddRule(Enn.bgg);
			}
			if (options.PE())
			{
				AddRule(Enn.bgh);
			}
			if (options.Em())
			{
				AddRule(Enn.bft);
			}
			if (options.EP())
			{
				AddRule(Enn.bfk);
			}
			if (options.EA())
			{
				AddRule(Enn.bfu);
			}
			if (options.g())
			{
				AddRule(Enn.bff);
			}
			if (options.EE())
			{
				AddRule(Enn.bfg);
			}
			if (options.Eq())
			{
				AddRule(Enn.bfo);
			}
			if (options.Ev())
			{
				AddRule(Enn.bga);
			}
			if (options.U())
			{
				AddRule(Enn.bfi);
			}
			if (options.Et())
			{
				AddRule(Enn.bfj);
			}
			// Ew() and EI() add MappingRule instances that differ in kind and in mapping list,
			// EVX.O versus EVX.s.
			if (options.Ew())
			{
				AddRule(Enn.bbz);
			}
			if (options.EI())
			{
				AddRule(Enn.bca);
			}
			if (options.c())
			{
				AddRule(Enn.bfh);
			}
			if (options.PP())
			{
				AddRule(Enn.bcg);
			}
			if (options.PN())
			{
				AddRule(Enn.bch);
			}
			if (options.PK())
			{
				AddRule(Enn.bci);
			}
			if (options.PX())
			{
				AddRule(Enn.bcj);
			}
			if (options.Pq())
			{
				AddRule(Enn.bck);
			}
		}

		/// <summary>
		/// Creates one rule for a kind. A kind with no case adds nothing. Some kinds share a class
		/// and are told apart by the kind passed in: bwc to bwf use ModeRule, bge and bgf use
		/// KindStageRule, and bgg and bgh use Euq.
		/// </summary>
		private void AddRule(Enn kind)
		{
			switch (kind)
			{
			case Enn.bwc:
			case Enn.bwd:
			case Enn.bwe:
			case Enn.bwf:
				// The kind is passed on so ModeRule can choose its Elm variant from it.
				rules.Add(new ModeRule(kind, context, errors));
				return;
			case Enn.bfd:
				rules.Add(new ThreeStageRule(context, errors));
				return;
			case Enn.bfe:
				rules.Add(new ExpressionStageRule(context, errors));
				return;
			case Enn.bff:
				rules.Add(new FirstTreeVisitorRule(context, errors));
				return;
			case Enn.bfg:
				rules.Add(new SecondTreeVisitorRule(context, errors));
				return;
			case Enn.bfh:
				rules.Add(new SingleStageRule(context, errors));
				return;
			case Enn.bfi:
				rules.Add(new DuplicateColumnNameRule(context, errors));
				return;
			case Enn.bfj:
				rules.Add(new FirstStageRule(context, errors));
				return;
			case Enn.bfk:
				rules.Add(new SecondStageRule(context, errors));
				return;
			case Enn.bfl:
				rules.Add(new StatementTreeVisitorRule(context, errors));
				return;
			case Enn.bfm:
				rules.Add(new MultipleSourceRule(context, errors));
				return;
			case Enn.bfn:
				rules.Add(new ThirdStageRule(context, errors));
				return;
			case Enn.bfo:
				rules.Add(new ThirdTreeVisitorRule(context, errors));
				return;
			case Enn.bfp:
				rules.Add(new FourthStageRule(context, errors));
				return;
			case Enn.bci:
				rules.Add(new SingleGroupRule(context, errors));
				return;
			case Enn.bfq:
				rules.Add(new ColumnTreeVisitorRule(context, errors));
				return;
			case Enn.bfr:
				rules.Add(new FifthStageRule(context, errors));
				return;
			case Enn.bfs:
				rules.Add(new FlaggedStatementRule(context, errors));
				return;
			case Enn.bft:
				rules.Add(new SixthStageRule(context, errors));
				return;
			case Enn.bfu:
				rules.Add(new BoundaryValueRule(context, errors));
				return;
			case Enn.bfv:
				rules.Add(new SeventhStageRule(context, errors));
				return;
			case Enn.bcj:
				rules.Add(new EuV(context, errors));
				return;
			case Enn.bfw:
				rules.Add(new SecondKindRule(context, errors));
				return;
			case Enn.bfx:
				rules.Add(new FirstKindRule(context, errors));
				return;
			case Enn.bbz:
				// The mapping list, not the rule class, separates this kind from bca.
				rules.Add(new MappingRule(Enn.bbz, context, errors, EVX.O));
				return;
			case Enn.bca:
				rules.Add(new MappingRule(Enn.bca, context, errors, EVX.s));
				return;
			case Enn.bfy:
				rules.Add(new ContextVisitorRule(context, errors));
				return;
			case Enn.bfz:
				rules.Add(new FourthTreeVisitorRule(context, errors));
				return;
			case Enn.bga:
				rules.Add(new FifthTreeVisitorRule(context, errors));
				return;
			case Enn.bgb:
				rules.Add(new EighthStageRule(context, errors));
				return;
			case Enn.bgc:
				rules.Add(new TwoStageRule(context, errors));
				return;
			case Enn.bgd:
				rules.Add(new NestedStageRule(context, errors));
				return;
			case Enn.bge:
			case Enn.bgf:
				rules.Add(new KindStageRule(context, errors, kind));
				return;
			case Enn.bgg:
			case Enn.bgh:
				rules.Add(new Euq(context, errors, kind));
				return;
			case Enn.bcg:
				// Eul is built without the context.
				rules.Add(new Eul(errors));
				return;
			case Enn.bch:
				rules.Add(new Eum(context, errors));
				return;
			case Enn.bck:
				rules.Add(new Euu(context, errors));
				return;
			}
		}
	}
}
