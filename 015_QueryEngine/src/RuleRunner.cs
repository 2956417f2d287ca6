/*
 * Builds a list of rules from a ValidationContext's flags and applies each one to a column spec.
 * Every rule gets the same resolver and the same error list the runner was given, so failures that
 * rules catch pile up in one list the caller can inspect. Run rebuilds the list from the context
 * on each call. It then drives every rule through RuleBase.Process, which skips a rule when its
 * IsApplicable rejects the spec.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class RuleRunner
	{
		/// <summary>
		/// Source of the flags that ConfigureRules reads on every Run.
		/// </summary>
		private readonly ValidationContext context;
		/// <summary>
		/// Supplied by the caller and handed to every rule; the runner only passes it on.
		/// </summary>
		private readonly IList<Exception> errors;
		private readonly IQueryResolver resolver;
		/// <summary>
		/// Replaced at the start of each Run, so every call applies the configured rules once.
		/// </summary>
		private ItemCollection<RuleBase> rules = new ItemCollection<RuleBase>();
		public RuleRunner(ValidationContext context, IQueryResolver resolver, IList<Exception> errors)
		{
			this.context = context;
			this.errors = errors;
			this.resolver = resolver;
		}

		public void Run(ColumnSpec spec)
		{
			rules = new ItemCollection<RuleBase>();
			// Flags are read from the context again on every call, so changes made to the context
			// between runs take effect on the next run.
			ConfigureRules(context);
			ItemEnumerator<RuleBase> enumerator = rules.Iterate();
			try
			{
				// If a rule's Apply lets an exception escape, the loop ends and later rules do not
				// run for this spec. The rewriter-based rules have no catch. The exception leaves
				// Run after the finally disposes the enumerator.
				while (enumerator.MoveNext())
				{
					RuleBase rule = enumerator.Current;
					rule.Process(spec);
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

		/// <summary>
		/// Reads each Uses flag from the settings and adds the matching rule through AddRule.
		/// Nothing is removed, so the list holds only rules whose flags are set.
		/// </summary>
		private void ConfigureRules(ValidationContext settings)
		{
			// Adds at most one Kind rule, with Kind0 first, then Kind1, Kind2 and Kind3. For
			// example, with Kind1 and Kind3 both enabled, only Kind1's rule is added.
			if (settings.UsesKind0())
			{
				this.AddRule(RuleCode.Kind0);
			}
			else
			{
				if (settings.UsesKind1())
				{
					this.AddRule(RuleCode.Kind1);
				}
				else
				{
					if (settings.UsesKind2())
					{
						this.AddRule(RuleCode.Kind2);
					}
					else
					{
						if (settings.UsesKind3())
						{
							this.AddRule(RuleCode.Kind3);
						}
					}
				}
			}
			// The remaining flags are independent of each other. Each adds its rule when set, in
			// the order written below.
			if (settings.UsesField())
			{
				this.AddRule(RuleCode.Field);
			}
			if (settings.UsesReturn())
			{
				this.AddRule(RuleCode.Return);
			}
			if (settings.UsesLoop())
			{
				this.AddRule(RuleCode.Loop);
			}
			if (settings.UsesThrow())
			{
				this.AddRule(RuleCode.Throw);
			}
			if (settings.UsesSwitch())
			{
				this.AddRule(RuleCode.Switch);
			}
			if (settings.UsesAssign())
			{
				this.AddRule(RuleCode.Assign);
			}
			if (settings.UsesVisit())
			{
				this.AddRule(RuleCode.Visit);
			}
			if (settings.UsesArray())
			{
				this.AddRule(RuleCode.Array);
			}
			if (settings.UsesAlias())
			{
				this.AddRule(RuleCode.Alias);
			}
			if (settings.UsesIndex())
			{
				this.AddRule(RuleCode.Index);
			}
			if (settings.UsesProperty())
			{
				this.AddRule(RuleCode.Property);
			}
			if (settings.UsesScope())
			{
				this.AddRule(RuleCode.Scope);
			}
			if (settings.UsesVisit())
			{
				this.AddRule(RuleCode.Visit);
			}
			if (settings.UsesResult())
			{
				this.AddRule(RuleCode.Result);
			}
			if (settings.UsesTry())
			{
				this.AddRule(RuleCode.Try);
			}
			if (settings.UsesCast())
			{
				this.AddRule(RuleCode.Cast);
			}
			if (settings.UsesConstant())
			{
				this.AddRule(RuleCode.Constant);
			}
			if (settings.UsesUnwrap())
			{
				this.AddRule(RuleCode.Unwrap);
			}
			if (settings.UsesExpr())
			{
				this.AddRule(RuleCode.Expr);
			}
			if (settings.UsesStatement())
			{
				this.AddRule(RuleCode.Statement);
			}
			if (settings.UsesClosure())
			{
				this.AddRule(RuleCode.Closure);
			}
			if (settings.UsesGoto())
			{
				this.AddRule(RuleCode.Goto);
			}
			if (settings.UsesLambda())
			{
				this.AddRule(RuleCode.Lambda);
			}
			if (settings.UsesDuplicateName())
			{
				this.AddRule(RuleCode.DuplicateName);
			}
			if (settings.UsesOperator())
			{
				this.AddRule(RuleCode.Operator);
			}
			if (settings.UsesNested())
			{
				this.AddRule(RuleCode.Nested);
			}
			if (settings.UsesForward())
			{
				this.AddRule(RuleCode.Forward);
			}
		}

		/// <summary>
		/// Creates a new rule instance for a code, sharing the runner's resolver and error list.
		/// </summary>
		private void AddRule(RuleCode code)
		{
			switch (code)
			{
			case RuleCode.Kind0:
			case RuleCode.Kind1:
			case RuleCode.Kind2:
			case RuleCode.Kind3:
				// The four Kind codes share KindRule. Passing the code through is what lets
				// KindRule.Apply pick its FeatureKind2 value.
				this.rules.Add(new KindRule(code, this.resolver, this.errors));
				return;
			case RuleCode.Scope:
				this.rules.Add(new ScopeRule(this.resolver, this.errors));
				return;
			case RuleCode.Alias:
				this.rules.Add(new AliasRule(this.resolver, this.errors));
				return;
			case RuleCode.Expr:
				this.rules.Add(new ExprRule(this.resolver, this.errors));
				return;
			case RuleCode.Statement:
				this.rules.Add(new StatementRule(this.resolver, this.errors));
				return;
			case RuleCode.Forward:
				this.rules.Add(new ForwardRule(this.resolver, this.errors));
				return;
			case RuleCode.DuplicateName:
				this.rules.Add(new DuplicateNameRule(this.resolver, this.errors));
				return;
			case RuleCode.Operator:
				this.rules.Add(new OperatorRule(this.resolver, this.errors));
				return;
			case RuleCode.Constant:
				this.rules.Add(new ConstantRule(this.resolver, this.errors));
				return;
			case RuleCode.Return:
				this.rules.Add(new ReturnRule(this.resolver, this.errors));
				return;
			case RuleCode.Loop:
				this.rules.Add(new LoopRule(this.resolver, this.errors));
				return;
			case RuleCode.Throw:
				this.rules.Add(new ThrowRule(this.resolver, this.errors));
				return;
			case RuleCode.Closure:
				this.rules.Add(new ClosureRule(this.resolver, this.errors));
				return;
			case RuleCode.Result:
				this.rules.Add(new ResultRule(this.resolver, this.errors));
				return;
			case RuleCode.Goto:
				this.rules.Add(new GotoRule(this.resolver, this.errors));
				return;
			case RuleCode.Switch:
				this.rules.Add(new SwitchRule(this.resolver, this.errors));
				return;
			case RuleCode.Try:
				this.rules.Add(new TryRule(this.resolver, this.errors));
				return;
			case RuleCode.Cast:
				this.rules.Add(new CastRule(this.resolver, this.errors));
				return;
			case RuleCode.Unwrap:
				this.rules.Add(new UnwrapRule(this.resolver, this.errors));
				return;
			case RuleCode.Assign:
				this.rules.Add(new AssignRule(this.resolver, this.errors));
				return;
			case RuleCode.Property:
				this.rules.Add(new PropertyRule(this.resolver, this.errors));
				return;
			case RuleCode.Index:
				this.rules.Add(new IndexRule(this.resolver, this.errors));
				return;
			case RuleCode.Nested:
				this.rules.Add(new NestedRule(this.resolver, this.errors));
				return;
			case RuleCode.Visit:
				this.rules.Add(new VisitRule(this.resolver, this.errors));
				return;
			case RuleCode.Array:
				this.rules.Add(new ArrayRule(this.resolver, this.errors));
				return;
			case RuleCode.Lambda:
				this.rules.Add(new LambdaRule(this.resolver, this.errors));
				return;
			case RuleCode.Field:
				this.rules.Add(new FieldRule(this.resolver, this.errors));
				return;
			// Codes with no case above add no rule and raise no error.
			default:
				return;
			}
		}
	}
}
