/*
 * Runs a CodeRewriter tagged with RuleCode.Alias over the spec, cast to ColumnDef, when
 * HasValidShape passes. The rewriter has no inner rewriter and gets the shared error list.
 * Exceptions from Rewrite are not caught here.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class AliasRule : RuleBase
	{
		private IList<Exception> errors;
		public AliasRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Alias, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			CodeRewriter codeRewriter = new CodeRewriter(RuleCode.Alias, null, this.errors);
			codeRewriter.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
