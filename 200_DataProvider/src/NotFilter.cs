using System;
namespace DataProvider
{
	/// <summary>
	/// Logical NOT over a condition: true becomes false, everything else non-empty becomes true,
	/// and an empty value becomes unknown.
	/// </summary>
	internal class NotFilter : ProjectionWrapper, IEntrySet, IBaseNode, IExpression, IMatchable, IElement
	{
		private bool assignment;
		private PredicateWrapper2 filter;
		private Projection projection;
		private ICompilationContext context;
		public NotFilter(PredicateWrapper2 filter,
			IExpression operand,
			Projection projection,
			bool assignment) : base("NOT",
			operand)
		{
			this.assignment = assignment;
			Assign(filter);
			this.filter = filter;
			this.projection = projection;
		}
		public Projection GetSource()
		{
			Projection result = projection;
			return result;
		}
		public Predicate GetCondition()
		{
			Predicate result = filter;
			return result;
		}
		public override void Prepare(ICompilationContext context)
		{
			base.Prepare(context);
			this.context = context;
			IExpression source = GetSource2();
			bool missing = source == null;
			if (!missing)
			{
				// The source expression's target is appended only when a source exists.
				Append(source.GetTarget());
			}
		}
		public override bool IsConstant()
		{
			bool result = true;
			return result;
		}
		public override bool IsAssignment()
		{
			bool result = base.IsAssignment() || assignment;
			return result;
		}
		public override bool IsReturn()
		{
			bool result = projection != null || base.IsReturn();
			return result;
		}
		public override string GetKind()
		{
			// Yields null when there is no projection or the projection gives no g value.
			string result = projection == null ? null : projection.g() == null ? null : projection.g().U();
			return result;
		}
		protected override IElement RewriteResult(IElement value)
		{
			IElement result = RewriteValue(value);
			return result;
		}
		protected override IElement RewriteValue(IElement value)
		{
			IElement result;
			bool present = !value.IsEmpty();
			if (!present)
			{
				result = BooleanLiteral.Unknown;
			}
			else
			{
				// Any value not equal to true, including false, yields true.
				result = value.CompareTo(BooleanLiteral.True,
					context) == 0 ? BooleanLiteral.False : BooleanLiteral.True;
			}
			return result;
		}
	}
}
