/*
 * Binds the spec through ArrayBinder when it has columns and a table. Any exception from building
 * the ColumnCheck or from binding goes into the shared error list, so the remaining rules still
 * run.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ArrayRule : RuleBase
	{
		private IList<Exception> errors;
		public ArrayRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Array, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				new ArrayBinder().Bind(new ColumnCheck(spec));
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
