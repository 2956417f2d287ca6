/*
 * Applies a prefix operator to one subtree: negation (11), logical not (12) or bitwise not (13).
 * Any case it cannot handle returns "#Error!".
 */
namespace QueryRewriting
{
	internal sealed class UnaryNode : ExpressionNode
	{
		private int operatorCode;
		private ExpressionNode operand;
		public UnaryNode(int code, ExpressionNode operand, int options) : base(options)
		{
			operatorCode = code;
			this.operand = operand;
		}
		protected internal override object Evaluate(string[] parameters)
		{
			object value = operand.Evaluate(parameters);
			if (ExpressionNode.IsNumeric(value))
			{
				double number = ExpressionNode.ToNumber(value);
				switch (operatorCode)
				{
				case 11:
					return 0.0 - number;
				case 12:
					// Yields int 0 for values above 0 and 1 otherwise, so !2.5 is 0 and !-1 is 1.
					return (number > 0.0) ? 0 : 1;
				case 13:
					// The value is truncated to int first, so ~5.7 becomes ~5, which is -6.
					return ~(int)number;
				}
			}
			else
			{
				// In formatted mode, ! also works on text that passes StringUtil.ni against "true"
				// or "false", returning bool false or true respectively.
				if (operatorCode == 12 && IsFormatted() && value != null)
				{
					if (StringUtil.ni((string)value, "true"))
					{
						return false;
					}
					if (StringUtil.ni((string)value, "false"))
					{
						return true;
					}
				}
			}
			object result = "#Error!";
			return result;
		}
		public override int Position()
		{
			int position = operand.Position();
			return position;
		}
	}
}
