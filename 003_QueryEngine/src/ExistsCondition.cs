/*
 * A comparison whose right operand wraps a subquery in ExpressionWrapper2, plus a boolean flag. It
 * never reports itself resolved, so the inherited Evaluate always returns the null DataValue.
 * Right() here returns the flag, not the right expression, and Clone rebuilds from the left
 * operand, subquery, flag and operator.
 */
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class ExistsCondition : ComparisonCondition
	{
		private readonly bool flag;
		private readonly IQueryTarget subquery;
		public ExistsCondition(SqlExpression left, IQueryTarget subquery, bool flag, ToggleFlag op) : base(left, op, new ExpressionWrapper2(subquery))
		{
			this.subquery = subquery;
			this.flag = flag;
		}
		public override bool IsResolved()
		{
			bool resolved = false;
			return resolved;
		}

		public override bool IsBoolean()
		{
			bool isBoolean = true;
			return isBoolean;
		}

		public override void Prepare()
		{
		}

		public override void Accept(IVisitor visitor)
		{
			visitor.OnProcedureVisit(this);
		}

		public IQueryTarget GetSubquery()
		{
			IQueryTarget value = subquery;
			return value;
		}

		public bool Right()
		{
			bool value = flag;
			return value;
		}

		public override object Clone()
		{
			object copy = new ExistsCondition(Left(), GetSubquery(), Right(), GetOperator());
			return copy;
		}
	}
}
