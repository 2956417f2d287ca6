/*
 * Runs a CastBinder over the spec cast to ColumnDef when it has columns and a table. The binder
 * has no inner rewriter and gets the shared error list. Exceptions, including a failed cast,
 * escape Apply uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class CastRule : RuleBase
	{
		private IList<Exception> errors;
		public CastRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Cast, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			CastBinder castBinder = new CastBinder(null, this.errors);
			castBinder.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
