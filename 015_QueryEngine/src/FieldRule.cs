/*
 * Runs a FieldBinder, held as a Rewriter, over the spec cast to ColumnDef when it has columns and
 * a table. The binder has no inner rewriter. Exceptions are not caught here.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class FieldRule : RuleBase
	{
		private IList<Exception> errors;
		public FieldRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Field, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			Rewriter rewriter = new FieldBinder(null, this.errors);
			rewriter.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
