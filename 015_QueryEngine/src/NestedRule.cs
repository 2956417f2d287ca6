/*
 * Walks a join tree depth first and binds each leaf with NestedBinder. The rule runs for every
 * spec. Any exception is recorded in the shared error list and ends the walk at the node that
 * failed.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class NestedRule : RuleBase
	{
		private IList<Exception> errors;
		public NestedRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.Nested, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				NestedRule.BindNested((ColumnDef)spec);
			}
			catch (Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Joins recurse into the left side, then the right side, and return themselves. A leaf is
		/// bound first and only then cast to IReferenceGroup, so a leaf of any other type fails
		/// after binding. Apply ignores the returned node.
		/// </summary>
		private static ColumnDef BindNested(ColumnDef source)
		{
			ColumnDef result;
			if (source is IReferenceJoin)
			{
				IReferenceJoin join = (IReferenceJoin)source;
				ColumnDef left = join.GetLeft();
				ColumnDef right = join.GetRight();
				NestedRule.BindNested(left);
				NestedRule.BindNested(right);
				result = source;
			}
			else
			{
				NestedBinder nestedBinder = new NestedBinder();
				ColumnCheck check = new ColumnCheck((ColumnSpec)source);
				nestedBinder.Bind(check);
				IReferenceGroup group = (IReferenceGroup)source;
				result = group;
			}
			return result;
		}
	}
}
