/*
 * Applies a prefix operator to one child: 11 negates, 12 is logical not and 13 is bitwise
 * complement, and a non-number operand gives "#Error!".
 */
namespace rjo150g
{
	internal sealed class UnaryNode : ExpressionNode
	{
		public UnaryNode(int op, ExpressionNode operand, int options) : base(options)
		{
			this.op = op;
			this.operand = operand;
		}

		protected internal override object Evaluate(string[] parameters)
		{
			object obj = this.operand.Evaluate(parameters);
			bool flag = ExpressionNode.IsNumber(obj);
			if (flag)
			{
				double num = ExpressionNode.ToDouble(obj);
				switch (this.op)
				{
				case 11:
					return 0.0 - num;
				case 12:
					// Zero and negatives count as false, so !0 and !-3 both give 1.
					return (!(num > 0.0)) ? 1 : 0;
				case 13:
				{
					// Truncates first: ~5.7 is ~5, which is -6.
					int num2 = (int)num;
					return ~num2;
				}
				}
			}
			return "#Error!";
		}

		public override int GetIndex()
		{
			int result = this.operand.GetIndex();
			return result;
		}

		private int op;

		private ExpressionNode operand;
	}
}
