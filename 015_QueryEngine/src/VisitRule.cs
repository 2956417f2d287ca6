/*
 * Applies an UnusedColumnPruner, built with the resolver, to the spec through Accept when the spec
 * has columns and a table. Exceptions during the visit are recorded. The pruner is created before
 * the try, so an exception from creating it escapes.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class VisitRule : RuleBase
	{
		private IList<Exception> errors;
		public VisitRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Visit, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			UnusedColumnPruner visitor = new UnusedColumnPruner(this.Options);
			try
			{
				spec.Accept(visitor);
			}
			catch (Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
