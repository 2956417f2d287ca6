/*
 * Builds and runs an ordered pipeline of rewrite rules over a single statement. Normalize rebuilds
 * the rule list from the ConnectionOptions on every call. ConfigureRules tests option methods in a
 * fixed order and, for each one that returns false, AddRule appends a NormalizationRule subclass.
 * The rules then run in list order through Run, which calls Apply only when that rule's CanApply
 * accepts the statement; no rule returns a replacement, so every effect lands on the one statement
 * object. All rules share the caller's IEngineOptions and error list, and many Apply and CanApply
 * bodies catch exceptions and add them to that list instead of letting them escape.
 */
using System;
using System.Collections.Generic;

namespace AccessDataProvider
{
	/// <summary>
	/// Holds the options, engine context and error list given at construction, and rebuilds its
	/// rule list each time Normalize is called.
	/// </summary>
	internal sealed class Normalizer
	{
		private readonly ConnectionOptions options;

		/// <summary>
		/// The same list object is handed to every rule that AddRule creates, so exceptions caught
		/// inside any rule collect here instead of stopping the pipeline.
		/// </summary>
		private readonly IList<Exception> errors;

		private readonly IEngineOptions context;

		/// <summary>
		/// Replaced at the start of every Normalize call, so this initial empty list is only what
		/// exists before the first call.
		/// </summary>
		private ResultList<NormalizationRule> rules = new ResultList<NormalizationRule>();

		public Normalizer(ConnectionOptions options, IEngineOptions context, IList<Exception> errors)
		{
			this.options = options;
			this.errors = errors;
			this.context = context;
		}

		/// <summary>
		/// Runs every configured rule against the statement in order; the statement is passed by
		/// reference to each rule, so each rule sees the state the previous ones left.
		/// </summary>
		public void Normalize(IStatement statement)
		{
			// Starting from a fresh list keeps rules from an earlier call from running a second
			// time and lets changed option values take effect on the next call.
			this.rules = new ResultList<NormalizationRule>();
			this.ConfigureRules(this.options);
			// When Diagnostics.r is true, the statement's text is written before any rule runs and
			// again after each rule, labelled with that rule's kind, so each step's effect can be
			// compared.
			bool flag = Diagnostics.r;
			if (flag)
			{
				global::System.Console.Out.WriteLine("***** Entering normalization *****");
				global::System.Console.Out.WriteLine(statement.ToString());
			}
			// The enumerator is disposed by the using block even if a rule throws; rules run
			// strictly in the order ConfigureRules added them.
			using (IEnumeratorOf<NormalizationRule> enumerator = this.rules.p())
			{
				while (enumerator.MoveNext())
				{
					NormalizationRule current = enumerator.Current;
					// Run does nothing when CanApply is false, but the diagnostic line below is
					// still written; an exception not caught inside a rule leaves Normalize and
					// the remaining rules do not run.
					current.Run(statement);
					bool flag3 = Diagnostics.r;
					if (flag3)
					{
						global::System.Console.Out.WriteLine(string.Concat(new object[]
							{
								"*****After <",
								current.GetKind(),
								"> *****"
							}));
						global::System.Console.Out.WriteLine(statement.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Each test adds its rule only when the option method returns false, and the order of the
		/// tests is the order in which the rules later run, so moving a block changes the
		/// pipeline's behaviour.
		/// </summary>
		private void ConfigureRules(ConnectionOptions options)
		{
			// At most one of the four binary-form rules is added: the first of d(), R(), Y() and
			// p() to return false picks it. For example, d() true and R() false adds
			// BinaryLeftDeep and never calls Y() or p(); if all four return true, no binary-form
			// rule is added at all.
			bool flag = options.d();
			if (!flag)
			{
				this.AddRule(RuleKind.BinaryRightDeep);
			}
			else
			{
				bool flag2 = options.R();
				if (!flag2)
				{
					this.AddRule(RuleKind.BinaryLeftDeep);
				}
				else
				{
					bool flag3 = options.Y();
					if (!flag3)
					{
						this.AddRule(RuleKind.BinaryFlat);
					}
					else
					{
						bool flag4 = options.p();
						if (!flag4)
						{
							this.AddRule(RuleKind.BinaryNested);
						}
					}
				}
			}
			// From here on each test is independent of the others, so any combination of the
			// remaining rules can end up in the list.
			bool flag5 = options.dY();
			if (!flag5)
			{
				this.AddRule(RuleKind.Prune);
			}
			bool flag6 = options.dd();
			if (!flag6)
			{
				this.AddRule(RuleKind.Trim);
			}
			bool flag7 = options.T();
			if (!flag7)
			{
				this.AddRule(RuleKind.Simplify);
			}
			bool flag8 = options.dU();
			if (!flag8)
			{
				this.AddRule(RuleKind.Nest);
			}
			bool flag9 = options.z();
			if (!flag9)
			{
				this.AddRule(RuleKind.Collapse);
			}
			bool flag10 = options.sd();
			if (!flag10)
			{
				this.AddRule(RuleKind.Power);
			}
			bool flag11 = options.sh();
			if (!flag11)
			{
				this.AddRule(RuleKind.Reorder);
			}
			bool flag12 = options.sg();
			if (!flag12)
			{
				this.AddRule(RuleKind.Term);
			}
			bool flag13 = options.dQ();
			if (!flag13)
			{
				this.AddRule(RuleKind.Visit);
			}
			bool flag14 = options.ds();
			if (!flag14)
			{
				this.AddRule(RuleKind.Negate);
			}
			bool flag15 = options.h();
			if (!flag15)
			{
				this.AddRule(RuleKind.Reduce);
			}
			bool flag16 = options.sV();
			if (!flag16)
			{
				this.AddRule(RuleKind.Stack);
			}
			bool flag17 = options.sb();
			if (!flag17)
			{
				this.AddRule(RuleKind.Aggregate);
			}
			bool flag18 = options.sR();
			if (!flag18)
			{
				this.AddRule(RuleKind.Unary);
			}
			bool flag19 = options.A();
			if (!flag19)
			{
				this.AddRule(RuleKind.Expand);
			}
			bool flag20 = options.dQ();
			if (!flag20)
			{
				this.AddRule(RuleKind.Visit);
			}
			bool flag21 = options.sp();
			if (!flag21)
			{
				this.AddRule(RuleKind.Group);
			}
			bool flag22 = options.sc();
			if (!flag22)
			{
				this.AddRule(RuleKind.Replace);
			}
			bool flag23 = options.dn();
			if (!flag23)
			{
				this.AddRule(RuleKind.ReduceSideLeft);
			}
			bool flag24 = options.dO();
			if (!flag24)
			{
				this.AddRule(RuleKind.ReduceSideRight);
			}
			bool flag25 = options.dl();
			if (!flag25)
			{
				this.AddRule(RuleKind.ExpandSideLeft);
			}
			bool flag26 = options.dX();
			if (!flag26)
			{
				this.AddRule(RuleKind.ExpandSideRight);
			}
			bool flag27 = options.sj();
			if (!flag27)
			{
				this.AddRule(RuleKind.Sort);
			}
			bool flag28 = options.b();
			if (!flag28)
			{
				this.AddRule(RuleKind.Identity);
			}
			bool flag29 = options.sF();
			if (!flag29)
			{
				this.AddRule(RuleKind.Split);
			}
			bool flag30 = options.c();
			if (!flag30)
			{
				this.AddRule(RuleKind.Sequence);
			}
			bool flag31 = options.V();
			if (!flag31)
			{
				this.AddRule(RuleKind.Validate);
			}
			bool flag32 = options.sY();
			if (!flag32)
			{
				this.AddRule(RuleKind.Merge);
			}
			bool flag33 = options.sA();
			if (!flag33)
			{
				this.AddRule(RuleKind.Root);
			}
			bool flag34 = options.F();
			if (!flag34)
			{
				this.AddRule(RuleKind.Flatten);
			}
			bool flag35 = options.g();
			if (!flag35)
			{
				this.AddRule(RuleKind.Commute);
			}
			bool flag36 = options.sT();
			if (!flag36)
			{
				this.AddRule(RuleKind.ExpandChildrenFirst);
			}
			bool flag37 = options.sz();
			if (!flag37)
			{
				this.AddRule(RuleKind.ExpandChildrenSecond);
			}
			bool flag38 = options.j();
			if (!flag38)
			{
				this.AddRule(RuleKind.Distribute);
			}
			bool flag39 = options.dE();
			if (!flag39)
			{
				this.AddRule(RuleKind.Void);
			}
			bool flag40 = options.dp();
			if (!flag40)
			{
				this.AddRule(RuleKind.Check);
			}
			bool flag41 = options.dR();
			if (!flag41)
			{
				this.AddRule(RuleKind.Alias);
			}
			bool flag42 = options.dK();
			if (!flag42)
			{
				this.AddRule(RuleKind.Dependency);
			}
			bool flag43 = options.dM();
			if (!flag43)
			{
				this.AddRule(RuleKind.Count);
			}
		}

		/// <summary>
		/// Maps a RuleKind to a new rule instance that shares this Normalizer's context and error
		/// list; a kind without a case below adds nothing and raises no error.
		/// </summary>
		private void AddRule(RuleKind kind)
		{
			switch (kind)
			{
			// The four binary kinds share one class, which keeps the kind and decides the node
			// shape from it inside Apply.
			case RuleKind.BinaryRightDeep:
			case RuleKind.BinaryLeftDeep:
			case RuleKind.BinaryFlat:
			case RuleKind.BinaryNested:
				this.rules.Add(new BinaryFormRule(kind, this.context, this.errors));
				break;
			// Each remaining single-kind rule fixes its own RuleKind in its constructor, so only
			// the context and the shared error list are passed here.
			case RuleKind.Expand:
				this.rules.Add(new ExpandRule(this.context, this.errors));
				break;
			case RuleKind.Reduce:
				this.rules.Add(new ReduceRule(this.context, this.errors));
				break;
			case RuleKind.Sequence:
				this.rules.Add(new SequenceRule(this.context, this.errors));
				break;
			case RuleKind.Validate:
				this.rules.Add(new ValidateRule(this.context, this.errors));
				break;
			case RuleKind.Distribute:
				this.rules.Add(new DistributeRule(this.context, this.errors));
				break;
			case RuleKind.Flatten:
				this.rules.Add(new FlattenRule(this.context, this.errors));
				break;
			case RuleKind.Commute:
				this.rules.Add(new CommuteRule(this.context, this.errors));
				break;
			case RuleKind.Identity:
				this.rules.Add(new IdentityRule(this.context, this.errors));
				break;
			case RuleKind.Simplify:
				this.rules.Add(new SimplifyRule(this.context, this.errors));
				break;
			case RuleKind.Collapse:
				this.rules.Add(new CollapseRule(this.context, this.errors));
				break;
			case RuleKind.Power:
				this.rules.Add(new PowerRule(this.context, this.errors));
				break;
			case RuleKind.Merge:
				this.rules.Add(new MergeRule(this.context, this.errors));
				break;
			case RuleKind.Group:
				this.rules.Add(new GroupRule(this.context, this.errors));
				break;
			case RuleKind.Alias:
				this.rules.Add(new AliasRule(this.context, this.errors));
				break;
			case RuleKind.Unary:
				this.rules.Add(new UnaryRule(this.context, this.errors));
				break;
			case RuleKind.Reorder:
				this.rules.Add(new ReorderRule(this.context, this.errors));
				break;
			case RuleKind.Replace:
				this.rules.Add(new ReplaceRule(this.context, this.errors));
				break;
			case RuleKind.Sort:
				this.rules.Add(new SortRule(this.context, this.errors));
				break;
			case RuleKind.Split:
				this.rules.Add(new SplitRule(this.context, this.errors));
				break;
			case RuleKind.Term:
				this.rules.Add(new TermRule(this.context, this.errors));
				break;
			case RuleKind.Dependency:
				this.rules.Add(new DependencyRule(this.context, this.errors));
				break;
			case RuleKind.Aggregate:
				this.rules.Add(new AggregateRule(this.context, this.errors));
				break;
			case RuleKind.Stack:
				this.rules.Add(new StackRule(this.context, this.errors));
				break;
			// Both ExpandChildren kinds share one class and differ only in the factory list passed
			// as the last argument, mXi.r or mXi.K.
			case RuleKind.ExpandChildrenFirst:
				this.rules.Add(new ExpandChildrenRule(RuleKind.ExpandChildrenFirst, this.context, this.errors, mXi.r));
				break;
			case RuleKind.ExpandChildrenSecond:
				this.rules.Add(new ExpandChildrenRule(RuleKind.ExpandChildrenSecond, this.context, this.errors, mXi.K));
				break;
			case RuleKind.Visit:
				this.rules.Add(new VisitRule(this.context, this.errors));
				break;
			case RuleKind.Negate:
				this.rules.Add(new NegateRule(this.context, this.errors));
				break;
			case RuleKind.Root:
				this.rules.Add(new RootRule(this.context, this.errors));
				break;
			case RuleKind.Trim:
				this.rules.Add(new TrimRule(this.context, this.errors));
				break;
			case RuleKind.Prune:
				this.rules.Add(new PruneRule(this.context, this.errors));
				break;
			case RuleKind.Nest:
				this.rules.Add(new NestRule(this.context, this.errors));
				break;
			// Left and right variants share one class; the kind goes in as the last argument and
			// Apply turns it into a ReplaceMode.
			case RuleKind.ReduceSideLeft:
			case RuleKind.ReduceSideRight:
				this.rules.Add(new ReduceSideRule(this.context, this.errors, kind));
				break;
			// Same pattern as the reduce-side pair above, with its own rewriter chosen inside
			// Apply.
			case RuleKind.ExpandSideLeft:
			case RuleKind.ExpandSideRight:
				this.rules.Add(new ExpandSideRule(this.context, this.errors, kind));
				break;
			// VoidRule is the only rule built here without the engine context; it receives just
			// the error list.
			case RuleKind.Void:
				this.rules.Add(new VoidRule(this.errors));
				break;
			case RuleKind.Check:
				this.rules.Add(new CheckRule(this.context, this.errors));
				break;
			case RuleKind.Count:
				this.rules.Add(new CountRule(this.context, this.errors));
				break;
			}
		}
	}

	/// <summary>
	/// Base for every rule: a subclass supplies CanApply as a guard and Apply as the change, and
	/// Normalize always goes through Run so Apply is reached only for statements the guard accepts.
	/// </summary>
	internal abstract class NormalizationRule
	{
		/// <summary>
		/// Fixed at construction; GetKind exposes it for the diagnostic output, and classes shared
		/// by several kinds read it in Apply to choose their behaviour.
		/// </summary>
		protected internal readonly RuleKind Kind;

		protected internal readonly IEngineOptions Context;

		protected internal abstract void Apply(IStatement statement);

		protected internal abstract bool CanApply(IStatement statement);

		protected internal NormalizationRule(RuleKind kind, IEngineOptions context)
		{
			this.Kind = kind;
			this.Context = context;
		}

		/// <summary>
		/// Gate-then-act entry point: CanApply is evaluated first and Apply follows only on true,
		/// with no catching at this level.
		/// </summary>
		public void Run(IStatement statement)
		{
			bool flag = this.CanApply(statement);
			if (flag)
			{
				this.Apply(statement);
			}
		}

		/// <summary>
		/// Returns true only for an IStatementSource whose lZ().Y() is not 0 and whose lE() is not
		/// null; any other statement gives false. Most rules in this file use it as their whole
		/// guard, which is what makes their casts to IStatementSource inside Apply valid.
		/// </summary>
		protected internal static bool IsPlainCall(IStatement statement)
		{
			bool flag = statement is IStatementSource;
			bool result;
			if (!flag)
			{
				result = false;
			}
			else
			{
				bool plain = true;
				// Both checks are evaluated even after the first one fails; either failure alone
				// is enough to make the result false.
				bool flag2 = statement.lZ().Y() == 0;
				if (flag2)
				{
					plain = false;
				}
				bool flag3 = statement.lE() == null;
				if (flag3)
				{
					plain = false;
				}
				result = plain;
			}
			return result;
		}

		/// <summary>
		/// Accepts only IParameterAtom, UpdateStatement or DeleteStatement. All of them need lE()
		/// non-null, and all but DeleteStatement also need lZ().Y() non-zero. For example, a
		/// DeleteStatement whose lZ().Y() is 0 still passes when lE() is set, while an
		/// UpdateStatement in that same state fails.
		/// </summary>
		protected internal static bool IsCompoundCall(IStatement statement)
		{
			bool flag = statement is IParameterAtom || statement is UpdateStatement || statement is DeleteStatement;
			bool result;
			if (flag)
			{
				result = (statement.lZ().Y() != 0 || statement is DeleteStatement) && statement.lE() != null;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public RuleKind GetKind()
		{
			return this.Kind;
		}
	}

	/// <summary>
	/// Handles all four binary kinds with one class, choosing the node shape from the stored Kind.
	/// </summary>
	internal sealed class BinaryFormRule : NormalizationRule
	{
		private IList<Exception> errors;

		public BinaryFormRule(RuleKind kind, IEngineOptions context, IList<Exception> errors) : base(kind, context)
		{
			this.errors = errors;
		}

		/// <summary>
		/// Builds one node for the rule's kind: BinaryFlat gets no inner node, while the other
		/// three wrap a fresh VariableNode. A kind outside the four leaves node null, and Apply
		/// then does nothing.
		/// </summary>
		protected internal override void Apply(IStatement statement)
		{
			BinaryFormNode node = null;
			bool flag = RuleKind.BinaryFlat == this.Kind;
			if (flag)
			{
				node = new BinaryFormNode(null, this.errors, BinaryShape.Flat);
			}
			else
			{
				bool flag2 = RuleKind.BinaryLeftDeep == this.Kind;
				if (flag2)
				{
					node = new BinaryFormNode(new VariableNode(null, this.errors), this.errors, BinaryShape.LeftDeep);
				}
				else
				{
					bool flag3 = RuleKind.BinaryRightDeep == this.Kind;
					if (flag3)
					{
						node = new BinaryFormNode(new VariableNode(null, this.errors), this.errors, BinaryShape.RightDeep);
					}
					else
					{
						bool flag4 = RuleKind.BinaryNested == this.Kind;
						if (flag4)
						{
							node = new BinaryFormNode(new VariableNode(null, this.errors), this.errors, BinaryShape.Nested);
						}
					}
				}
			}
			bool flag5 = node == null;
			if (!flag5)
			{
				// The cast holds because CanApply is IsPlainCall; nothing here catches, so an
				// exception from the node propagates out of Run.
				node.A((IStatementSource)statement, this.Context);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class ExpandRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ExpandRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Expand, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// Each rewriter is built around the one before it, passed as the first constructor
			// argument, and only the last one built, ChainRewriter, is called; PairRewriter sits
			// innermost with no inner rewriter of its own.
			IRewriter rewriter = new PairRewriter(null, this.errors);
			rewriter = new GroupRewriter(rewriter, this.errors);
			rewriter = new ChainRewriter(rewriter, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class ReduceRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ReduceRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Reduce, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// A ReduceRewriter tagged with the Reduce kind and no inner rewriter; AggregateRule
			// and StackRule reuse the same class with their own kinds at the bottom of a longer
			// chain.
			ReduceRewriter rewriter = new ReduceRewriter(RuleKind.Reduce, null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class SequenceRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SequenceRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Sequence, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// The statement is wrapped in a new SqlParser and a SequenceExecutor runs over it; any
			// exception is stored in the shared list so the remaining rules still run.
			SqlParser parser = new SqlParser(statement);
			try
			{
				new SequenceExecutor().KG(parser);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class ValidateRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ValidateRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Validate, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// Same parser-driven pattern as SequenceRule, with a ValidationPass doing the work and
			// failures stored rather than thrown.
			SqlParser parser = new SqlParser(statement);
			try
			{
				new ValidationPass().KG(parser);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class DistributeRule : NormalizationRule
	{
		private IList<Exception> errors;

		internal static int[] LookupTable;

		public DistributeRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Distribute, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// Only the ChainRewriter runs here, without the inner rewriters that ExpandRule stacks
			// beneath it.
			new ChainRewriter(null, this.errors).A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class FlattenRule : NormalizationRule
	{
		private IList<Exception> errors;

		public FlattenRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Flatten, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// The try covers the whole renaming, so a failure while renaming columns goes to the
			// error list instead of stopping the pipeline.
			try
			{
				FlattenRule.RenameDuplicateColumns((IStatementSource)statement);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}

		/// <summary>
		/// Only a SelectStatement is changed; any other source is returned untouched. Its column
		/// list is renamed in place and then handed back to the select through rZ.
		/// </summary>
		private static IStatementSource RenameDuplicateColumns(IStatementSource source)
		{
			bool flag = source is SelectStatement;
			IStatementSource result;
			if (flag)
			{
				SelectStatement select = (SelectStatement)source;
				IColumnList<IValueRow> columns = select.lZ();
				FlattenRule.MakeColumnNamesUnique(columns, select.lE());
				select.rZ(columns);
				result = select;
			}
			else
			{
				result = source;
			}
			return result;
		}

		private static void MakeColumnNamesUnique(IColumnList<IValueRow> columns, IFormulaTree table)
		{
			// A null column list leaves the select unchanged.
			bool flag = columns == null;
			if (!flag)
			{
				// Walks from the last column to the first, and a column renamed earlier in the
				// walk is compared under its new name. Example with three columns named x and no
				// Jy(): index 2 counts two matches and becomes x2; index 1 then sees x and x2,
				// counts one and becomes x1; index 0 sees x1 and x2, counts none and stays x.
				for (int i = columns.Y() - 1; i >= 0; i--)
				{
					IValueRow column = columns.W(i);
					// Only NamedVariable columns that are not IConstantVariable, and
					// NumberedVariable columns, can be renamed; the other columns they are
					// compared against may be of any type.
					bool flag2 = column is NamedVariable && !(column is IConstantVariable) || column is NumberedVariable;
					if (flag2)
					{
						string text = column.N();
						int num = 0;
						// A column with a null name is never renamed, and other columns with a
						// null name are never counted as matches.
						bool flag3 = text != null;
						if (flag3)
						{
							for (int j = 0; j < columns.Y(); j++)
							{
								IValueRow other = columns.W(j);
								bool flag4 = j == i;
								if (!flag4)
								{
									bool flag5 = other.N() != null;
									if (flag5)
									{
										bool flag6 = false;
										// Equal names count only when the Jy() sides agree: both
										// present passes their m() values to StringUtil.k; only
										// one present passes its m() and table.m() instead;
										// neither present always counts. For example, two columns
										// named id, one with no Jy() and one whose Jy().m()
										// StringUtil.k accepts against table.m(), count as a
										// match.
										bool flag7 = text.Equals(other.N());
										if (flag7)
										{
											bool flag8 = other.Jy() != null && column.Jy() != null;
											if (flag8)
											{
												string a = other.Jy().m();
												string b = column.Jy().m();
												bool flag9 = StringUtil.k(a, b);
												if (flag9)
												{
													flag6 = true;
												}
											}
											else
											{
												bool flag10 = other.Jy() != null;
												if (flag10)
												{
													string a = other.Jy().m();
													string b = table.m();
													bool flag11 = StringUtil.k(a, b);
													if (flag11)
													{
														flag6 = true;
													}
												}
												else
												{
													bool flag12 = column.Jy() != null;
													if (flag12)
													{
														string a = column.Jy().m();
														string b = table.m();
														bool flag13 = StringUtil.k(a, b);
														if (flag13)
														{
															flag6 = true;
														}
													}
													else
													{
														flag6 = true;
													}
												}
											}
										}
										bool flag14 = flag6;
										if (flag14)
										{
											num++;
										}
									}
								}
							}
							bool flag15 = num > 0;
							if (flag15)
							{
								// The suffix is the number of matching other columns, so a column
								// named col with two matches becomes col2.
								string text2 = text + num;
								// A fresh variable of the same kind is built with the new name and
								// the old column's other values, then stored back at position i
								// through g so later comparisons see it.
								bool flag16 = column is NamedVariable;
								if (flag16)
								{
									column = new NamedVariable(column.Jy(), column.A(), text2, column.JO());
								}
								else
								{
									bool flag17 = column is NumberedVariable;
									if (flag17)
									{
										column = new NumberedVariable(column.A(), text2, ((NumberedVariable)column).c(), ((NumberedVariable)column).p());
									}
								}
								columns.g(i, column);
							}
						}
					}
				}
			}
		}
	}

	internal sealed class CommuteRule : NormalizationRule
	{
		private IList<Exception> errors;

		public CommuteRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Commute, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// CommuteRewriter runs alone with no inner rewriter, and an exception from it is not
			// caught here.
			IRewriter rewriter = new CommuteRewriter(null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class IdentityRule : NormalizationRule
	{
		private IList<Exception> errors;

		public IdentityRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Identity, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// IdentityRewriter runs alone, just as CommuteRewriter does above, and is also not
			// wrapped in a try.
			IdentityRewriter rewriter = new IdentityRewriter(null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class SimplifyRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SimplifyRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Simplify, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// Same parser-driven pattern as the other passes, with failures stored in the shared
			// list.
			try
			{
				new SimplifyPass().KG(new SqlParser(statement));
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		/// <summary>
		/// Broader than IsPlainCall: any IStatementSource or UpdateStatement qualifies, with no
		/// checks on lZ() or lE(); Apply never casts, so an UpdateStatement reaches SqlParser
		/// directly.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			bool result = statement is IStatementSource || statement is UpdateStatement;
			return result;
		}
	}

	internal sealed class CollapseRule : NormalizationRule
	{
		private IList<Exception> errors;

		public CollapseRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Collapse, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			IRewriter rewriter = new CollapseRewriter(null, this.errors);
			// The statement is passed without a cast; CanApply has already required it to be an
			// IStatementSource.
			rewriter.A(statement, this.Context);
		}

		/// <summary>
		/// Needs IsPlainCall, then rejects one shape: a SelectStatement whose lE().na() is true and
		/// whose W().Y() is 1. A select with W().Y() of 2, or any other source that passes
		/// IsPlainCall, is accepted.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			bool flag = !NormalizationRule.IsPlainCall(statement);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				IStatementSource source = (IStatementSource)statement;
				bool flag2 = source is SelectStatement && source.lE().na() && ((SelectStatement)source).W().Y() == 1;
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
	}

	internal sealed class PowerRule : NormalizationRule
	{
		private IList<Exception> errors;

		public PowerRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Power, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// The work is done by a ReorderRewriter; the Power kind labels this rule in the
			// diagnostic output.
			ReorderRewriter rewriter = new ReorderRewriter(null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class MergeRule : NormalizationRule
	{
		private IList<Exception> errors;

		public MergeRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Merge, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			try
			{
				// MergePass over a new SqlParser, with any exception stored instead of thrown.
				new MergePass().KG(new SqlParser(statement));
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class GroupRule : NormalizationRule
	{
		private IList<Exception> errors;

		public GroupRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Group, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// A GroupNode with no inner rewriter; unlike the parser-based passes, nothing here
			// catches exceptions.
			GroupNode node = new GroupNode(null, this.errors);
			node.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class AliasRule : NormalizationRule
	{
		private IList<Exception> errors;

		public AliasRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Alias, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// AliasNode receives the statement uncast, after CanApply has confirmed its type.
			new AliasNode(null, this.errors).A(statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			// Beyond IsPlainCall, JQ() must be non-null and its Y() exactly 1; the && chain stops
			// early, so JQ() is not dereferenced when null and the casts are reached only after
			// IsPlainCall has confirmed the type.
			bool result = NormalizationRule.IsPlainCall(statement) && ((IStatementSource)statement).JQ() != null && ((IStatementSource)statement).JQ().Y() == 1;
			return result;
		}
	}

	internal sealed class UnaryRule : NormalizationRule
	{
		private IList<Exception> errors;

		public UnaryRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Unary, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			try
			{
				new UnaryPass().KG(new SqlParser(statement));
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		/// <summary>
		/// Like IsPlainCall but without the lE() check: any IStatementSource whose lZ().Y() is
		/// non-zero passes, even when lE() is null.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			bool flag = !(statement is IStatementSource);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = statement.lZ().Y() == 0;
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
	}

	internal sealed class ReorderRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ReorderRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Reorder, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// The work is done by a ReplaceRewriter for the Reorder kind.
			ReplaceRewriter rewriter = new ReplaceRewriter(null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class ReplaceRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ReplaceRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Replace, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// SortNode is innermost, wrapped by TermRewriter, which is wrapped by a GroupRewriter
			// built with true as its extra argument; that outermost GroupRewriter is the one
			// called.
			IRewriter rewriter = new SortNode(null, this.errors);
			rewriter = new TermRewriter(rewriter, this.errors);
			rewriter = new GroupRewriter(rewriter, this.errors, true);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		/// <summary>
		/// Guarded by a scan rather than IsPlainCall: a fresh SymbolScanner goes through
		/// statement.rw and the rule applies when it recorded a call. If the scan throws, the
		/// exception is stored and the answer reflects only what was seen before the failure.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			SymbolScanner scanner = new SymbolScanner();
			try
			{
				statement.rw(scanner);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
			bool result = scanner.SawCall();
			return result;
		}
	}

	internal sealed class SortRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SortRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Sort, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			SortRewriter rewriter = new SortRewriter(null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class SplitRule : NormalizationRule
	{
		private IList<Exception> errors;

		public SplitRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Split, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			try
			{
				SplitRule.SplitSymbols((IStatementSource)statement);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}

		/// <summary>
		/// Recurses into both sides of an IPairAtom; any other source is cast to SelectStatement,
		/// so a different type raises InvalidCastException, which Apply stores. For a select, JX()
		/// and g() are each passed through the same PairBuilder and its built result replaces them
		/// through MX and q; a null one is left alone.
		/// </summary>
		private static IStatementSource SplitSymbols(IStatementSource source)
		{
			bool flag = source is IPairAtom;
			IStatementSource result;
			if (flag)
			{
				IPairAtom pair = (IPairAtom)source;
				IStatementSource left = pair.m();
				SplitRule.SplitSymbols(left);
				IStatementSource right = pair.k();
				SplitRule.SplitSymbols(right);
				result = source;
			}
			else
			{
				SelectStatement select = (SelectStatement)source;
				PairBuilder builder = new PairBuilder();
				ISymbol symbol = select.JX();
				bool flag2 = symbol != null;
				if (flag2)
				{
					builder.A(symbol);
					select.MX((ISymbol)builder.A());
				}
				ISymbol symbol2 = select.g();
				bool flag3 = symbol2 != null;
				if (flag3)
				{
					builder.A(symbol2);
					select.q((ISymbol)builder.A());
				}
				result = select;
			}
			return result;
		}
	}

	internal sealed class TermRule : NormalizationRule
	{
		private IList<Exception> errors;

		public TermRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Term, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// A VariableNode with no inner rewriter, the same class BinaryFormRule nests inside
			// its node for three of its shapes.
			VariableNode node = new VariableNode(null, this.errors);
			node.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class AggregateRule : NormalizationRule
	{
		private IList<Exception> errors;

		public AggregateRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Aggregate, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// Same four-layer chain as StackRule, differing only in the RuleKind given to the
			// innermost ReduceRewriter.
			IRewriter rewriter = new ReduceRewriter(RuleKind.Aggregate, null, this.errors);
			rewriter = new PairRewriter(rewriter, this.errors);
			rewriter = new GroupRewriter(rewriter, this.errors);
			rewriter = new ChainRewriter(rewriter, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		/// <summary>
		/// Applies only when the scan met an IMarkerSymbol; a scan failure is stored and the flag
		/// keeps whatever was seen before it.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			SymbolScanner scanner = new SymbolScanner();
			try
			{
				statement.rw(scanner);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
			bool result = scanner.SawMarker();
			return result;
		}
	}

	/// <summary>
	/// Visitor that only records three flags, each set at most once and never cleared; every guard
	/// that uses it creates a new instance, so results never carry over between statements.
	/// </summary>
	internal sealed class SymbolScanner : IVisitor
	{
		private bool wrapperFound = false;

		private bool markerFound = false;

		private bool callFound = false;

		/// <summary>
		/// Ignores null. When nn() is true, the subtree from T() is visited and any failure is
		/// rethrown wrapped in RewriteException. When nC() is true it recurses into L(). Then,
		/// while nW() is true, it visits j().R() and moves tree to that node, walking the chain
		/// with a loop.
		/// </summary>
		public void VisitTree(IFormulaTree tree)
		{
			bool flag = tree == null;
			if (!flag)
			{
				bool flag2 = tree.nn();
				if (flag2)
				{
					try
					{
						tree.T().rw(this);
					}
					catch (System.Exception ex)
					{
						throw new RewriteException((string)null, (string)null, ex);
					}
				}
				bool flag3 = tree.nC();
				if (flag3)
				{
					this.VisitTree(tree.L());
				}
				while (tree.nW())
				{
					ITreeNode node = tree.j();
					this.VisitTree(node.R());
					tree = node.R();
				}
			}
		}

		/// <summary>
		/// Sets the call flag for an IStatementSource whose c() is true; other statements leave the
		/// flags unchanged.
		/// </summary>
		public void VisitExpression(IStatement statement)
		{
			bool flag = statement is IStatementSource && ((IStatementSource)statement).c();
			if (flag)
			{
				this.callFound = true;
			}
		}

		/// <summary>
		/// Terms carry none of the three things this scanner tracks, so nothing is recorded.
		/// </summary>
		public void VisitTerm(IValueRow term)
		{
		}

		/// <summary>
		/// The two checks are independent, so a symbol that is both kinds sets both flags.
		/// </summary>
		public void VisitSymbol(ISymbol symbol)
		{
			bool flag = symbol is IWrapperSymbol;
			if (flag)
			{
				this.wrapperFound = true;
			}
			bool flag2 = symbol is IMarkerSymbol;
			if (flag2)
			{
				this.markerFound = true;
			}
		}

		public bool SawWrapper()
		{
			return this.wrapperFound;
		}

		public bool SawMarker()
		{
			return this.markerFound;
		}

		public bool SawCall()
		{
			return this.callFound;
		}
	}

	internal sealed class StackRule : NormalizationRule
	{
		private IList<Exception> errors;

		public StackRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Stack, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// ChainRewriter is the one called, wrapping GroupRewriter, then PairRewriter, then
			// innermost a ReduceRewriter tagged with the Stack kind.
			IRewriter rewriter = new ReduceRewriter(RuleKind.Stack, null, this.errors);
			rewriter = new PairRewriter(rewriter, this.errors);
			rewriter = new GroupRewriter(rewriter, this.errors);
			rewriter = new ChainRewriter(rewriter, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		/// <summary>
		/// Applies only when the scan met an IWrapperSymbol; a scan failure is stored in the shared
		/// list.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			SymbolScanner scanner = new SymbolScanner();
			try
			{
				statement.rw(scanner);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
			bool result = scanner.SawWrapper();
			return result;
		}
	}

	internal sealed class ExpandChildrenRule : NormalizationRule
	{
		private IList<Exception> errors;

		/// <summary>
		/// The factory list from AddRule, kept as given and passed to each ChildExpander that
		/// Expand creates.
		/// </summary>
		private IList<IPairFactory> factories;

		public ExpandChildrenRule(RuleKind kind, IEngineOptions context, IList<Exception> errors, IList<IPairFactory> factories) : base(kind, context)
		{
			this.errors = errors;
			this.factories = factories;
		}

		protected internal override void Apply(IStatement statement)
		{
			try
			{
				ExpandChildrenRule.Expand((IStatementSource)statement, this.factories);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		/// <summary>
		/// IsPlainCall already requires IStatementSource, so this accepts every IStatementSource,
		/// including those IsPlainCall rejects.
		/// </summary>
		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement) || statement is IStatementSource;
			return result;
		}

		/// <summary>
		/// Recurses through both IPairAtom sides; any other source runs through a ChildExpander
		/// over a new SqlParser and is then cast to SelectStatement, so a non-select leaf throws
		/// only after the expander has already run, and Apply stores that exception.
		/// </summary>
		private static IStatementSource Expand(IStatementSource source, IList<IPairFactory> factories)
		{
			bool flag = source is IPairAtom;
			IStatementSource result;
			if (flag)
			{
				IPairAtom pair = (IPairAtom)source;
				IStatementSource left = pair.m();
				IStatementSource right = pair.k();
				ExpandChildrenRule.Expand(left, factories);
				ExpandChildrenRule.Expand(right, factories);
				result = source;
			}
			else
			{
				ChildExpander expander = new ChildExpander(factories);
				SqlParser parser = new SqlParser(source);
				expander.KG(parser);
				SelectStatement select = (SelectStatement)source;
				result = select;
			}
			return result;
		}
	}

	internal sealed class VisitRule : NormalizationRule
	{
		private IList<Exception> errors;

		public VisitRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Visit, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// VisitorPass receives the engine context and is driven through statement.rw; failures
			// are stored rather than thrown.
			VisitorPass pass = new VisitorPass(this.Context);
			try
			{
				statement.rw(pass);
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class NegateRule : NormalizationRule
	{
		private IList<Exception> errors;

		public NegateRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Negate, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			try
			{
				// NegatePass over a new SqlParser, with any exception stored in the shared list.
				new NegatePass().KG(new SqlParser(statement));
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class RootRule : NormalizationRule
	{
		private IList<Exception> errors;

		public RootRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Root, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			try
			{
				// Runs a PrunePass for the Root kind, while PruneRule further down uses rewriters
				// instead.
				new PrunePass().KG(new SqlParser(statement));
			}
			catch (System.Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class TrimRule : NormalizationRule
	{
		private IList<Exception> errors;

		public TrimRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Trim, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// TrimRewriter runs alone with no inner rewriter, and its exceptions are not caught
			// here.
			IRewriter rewriter = new TrimRewriter(null, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class PruneRule : NormalizationRule
	{
		private IList<Exception> errors;

		public PruneRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Prune, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// A GroupRewriter built with true and no inner rewriter sits inside a ChainRewriter,
			// which is the one called.
			IRewriter rewriter = new GroupRewriter((IRewriter)null, this.errors, true);
			rewriter = new ChainRewriter(rewriter, this.errors);
			rewriter.A((IStatementSource)statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class NestRule : NormalizationRule
	{
		private IList<Exception> errors;

		public NestRule(IEngineOptions context, IList<Exception> errors) : base(RuleKind.Nest, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// NestRewriter wraps a UniqueNameRewriter and receives the statement uncast.
			NestRewriter rewriter = new NestRewriter(new UniqueNameRewriter(null, this.errors), this.errors);
			rewriter.A(statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class ReduceSideRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ReduceSideRule(IEngineOptions context, IList<Exception> errors, RuleKind kind) : base(kind, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// ReduceSideLeft maps to ReplaceMode.Left; any other kind maps to Right, which from
			// AddRule can only be ReduceSideRight.
			ReduceSideRewriter rewriter = new ReduceSideRewriter(null, this.errors, (this.Kind == RuleKind.ReduceSideLeft) ? ReplaceMode.Left : ReplaceMode.Right);
			rewriter.A(statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}

	internal sealed class ExpandSideRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ExpandSideRule(IEngineOptions context, IList<Exception> errors, RuleKind kind) : base(kind, context)
		{
			this.errors = errors;
		}

		protected internal override void Apply(IStatement statement)
		{
			// ExpandSideLeft maps to ReplaceMode.Left; any other kind maps to Right, which from
			// AddRule can only be ExpandSideRight.
			ExpandSideRewriter rewriter = new ExpandSideRewriter(null, this.errors, (this.Kind == RuleKind.ExpandSideLeft) ? ReplaceMode.Left : ReplaceMode.Right);
			rewriter.A(statement, this.Context);
		}

		protected internal override bool CanApply(IStatement statement)
		{
			bool result = NormalizationRule.IsPlainCall(statement);
			return result;
		}
	}
}
