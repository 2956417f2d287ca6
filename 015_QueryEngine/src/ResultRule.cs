/*
 * Runs a ResultBinder over every spec cast to ColumnDef, because IsApplicable returns true. The
 * binder has no inner rewriter and gets the shared error list. Exceptions escape uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ResultRule : RuleBase
	{
		private IList<Exception> errors;
		public ResultRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Result, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			ResultBinder resultBinder = new ResultBinder(null, this.errors);
			resultBinder.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = true;
			return result;
		}
	}
}
