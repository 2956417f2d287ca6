/*
 * Runs an AssignBinder over the spec cast to ColumnDef when it has columns and a table. The binder
 * has no inner rewriter and gets the shared error list. Exceptions, including a failed cast,
 * escape Apply uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class AssignRule : RuleBase
	{
		private IList<Exception> errors;
		public AssignRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Assign, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			AssignBinder assignBinder = new AssignBinder(null, this.errors);
			assignBinder.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
