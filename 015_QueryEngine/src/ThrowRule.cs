/*
 * Runs a JoinFlattener over the spec cast to ColumnDef when it has columns and a table. It has no
 * inner rewriter and gets the shared error list. Exceptions, including a failed cast, escape Apply
 * uncaught.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ThrowRule : RuleBase
	{
		private IList<Exception> errors;
		public ThrowRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Throw, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			JoinFlattener joinFlattener = new JoinFlattener(null, this.errors);
			joinFlattener.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
