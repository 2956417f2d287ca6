/*
 * Binds the spec through ExpressionBinder when it has columns and a table. The ColumnCheck is
 * built before the try, so only binding exceptions reach the shared error list; a failure while
 * building the check escapes.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ExprRule : RuleBase
	{
		private IList<Exception> errors;
		public ExprRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Expr, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			ColumnCheck check = new ColumnCheck(spec);
			try
			{
				new ExpressionBinder().Bind(check);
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
