/*
 * Walks a join tree and, at each grouped leaf, rebuilds the filter and the group filter through
 * RewriteBuilder, then stores the results back on the group. The rule runs when the spec has
 * columns and a table. Any exception is recorded in the shared error list and ends the walk.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class UnwrapRule : RuleBase
	{
		private IList<Exception> errors;
		public UnwrapRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Unwrap, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				UnwrapRule.Unwrap((ColumnDef)spec);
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

		private static ColumnDef Unwrap(ColumnDef source)
		{
			ColumnDef result;
			if (source is IReferenceJoin)
			{
				ColumnDef left = ((IReferenceJoin)source).GetLeft();
				UnwrapRule.Unwrap(left);
				ColumnDef right = ((IReferenceJoin)source).GetRight();
				UnwrapRule.Unwrap(right);
				result = source;
			}
			else
			{
				// A leaf that is not an IReferenceGroup fails this cast. One builder serves both
				// filters, and each result is read back right after its own Build. A null filter
				// is left unchanged.
				IReferenceGroup group = (IReferenceGroup)source;
				RewriteBuilder builder = new RewriteBuilder();
				OrderSpec groupFilter = group.GetGroupFilter();
				if (groupFilter != null)
				{
					builder.Build(groupFilter);
					group.SetGroupFilter((OrderSpec)builder.GetResult());
				}
				OrderSpec filter = group.GetFilter();
				if (filter != null)
				{
					builder.Build(filter);
					group.SetFilter((OrderSpec)builder.GetResult());
				}
				result = group;
			}
			return result;
		}
	}
}
