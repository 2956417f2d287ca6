/*
 * Binds the spec through LambdaBinder when it has columns and a table. Any exception from building
 * the ColumnCheck or from binding goes into the shared error list, so the remaining rules still
 * run.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class LambdaRule : RuleBase
	{
		private IList<Exception> errors;
		public LambdaRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Lambda, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				new LambdaBinder().Bind(new ColumnCheck(spec));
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
