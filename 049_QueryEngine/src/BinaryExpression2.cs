/*
 * Represents a binary arithmetic or string operator over two expressions and can fold it to a
 * constant. GetToken folds only when IsIdentifier holds for both operands, passing their tokens to
 * the static Fold. Fold returns a null value if either side is null, joins the text for
 * concatenation or string plus, and otherwise computes in double precision.
 */
using System;
namespace QueryEngine
{
	internal sealed	class BinaryExpression2 : ExpressionBase
	{
		private readonly	BinaryOperator	op;

		private readonly	ExpressionBase	left;
		private readonly	ExpressionBase	right;

		// 1-5:  +, -, *, /, %.
		public BinaryExpression2(BinaryOperator opValue, ExpressionBase leftValue, ExpressionBase rightValue)
		{
			op = opValue;

			left = leftValue;
			right = rightValue;
		}

		public BinaryOperator	Operator()
		{
			return op;
		}

		public string	Symbol()
		{
			if(BinaryOperator.EPlus == op)
				return "+";
			else if(BinaryOperator.EMinus == op)
				return "-";
			else if(BinaryOperator.EMultiply == op)
				return "*";
			else if(BinaryOperator.EDivide == op)
				return "/";
			else if(BinaryOperator.EModulo == op)
				return "%";
			else if(BinaryOperator.EConcat == op)
				return "||";
			else if(BinaryOperator.EAmpersand == op)
				return "&";
			else
				return null;
		}

		public override bool	IsIdentifier()
		{
			if(null != left && null != right)
				return left.IsIdentifier() && right.IsIdentifier();
			else
				return false;
		}

		#region math arithmetic

		public static ColumnMeta	Fold(BinaryOperator opValue, ColumnMeta leftValue, ColumnMeta rightValue)
		{
			// A missing operand or one of null kind makes the result null before any text is
			// formatted.
			if(null == leftValue || ValueKind2.ENull == leftValue.GetKind())
				return ColumnMeta.GetNull();
			if(null == rightValue || ValueKind2.ENull == rightValue.GetKind())
				return ColumnMeta.GetNull();

			string	leftText = leftValue.FormatDefault(null);	// leftValue may be a number type.
			string	rightText = rightValue.FormatDefault(null);

			if(BinaryOperator.EConcat == opValue)
			{
				return new ColumnMeta(ValueKind2.ECaString, leftText + rightText);
			}
			else if((BinaryOperator.EPlus == opValue) && (leftValue.GetKind() == ValueKind2.ECaString && rightValue.GetKind() == ValueKind2.ECaString))
			{
				return new ColumnMeta(ValueKind2.ECaString, leftText + rightText);
			}
			else
			{

			// 1. Get two operands. Try to translate to double.
			double	leftNumber = 0;

			// Text that cannot be parsed leaves the operand at 0, either through the default
			// passed in or through the swallowed exception.
			try
			{
				leftNumber = StringUtil.ParseDouble(leftText, 0);
			}
			catch(Exception)
			{
			}

			double	rightNumber = 0;

			try
			{
				rightNumber = StringUtil.ParseDouble(rightText, 0);
			}
			catch(Exception)
			{
			}
	
			// 2. Do operate.
			double	result;
			// Doubles follow IEEE rules, so 7 % 3 gives 1, 1 / 0 gives infinity and 5 % 0 gives
			// NaN rather than throwing; an operator not listed here gives 0.
			if(BinaryOperator.EPlus == opValue)
				result = leftNumber + rightNumber;
			else if(BinaryOperator.EMinus == opValue)
				result = leftNumber - rightNumber;	// - operator.
			else if(BinaryOperator.EModulo == opValue)
				result = leftNumber % rightNumber;
			else if(BinaryOperator.EMultiply == opValue)
				result = leftNumber * rightNumber;
			else if(BinaryOperator.EDivide == opValue)
				result = leftNumber / rightNumber;
			else
				result = 0;

			// 3. Return result.
			return	new ColumnMeta(8, (object)result, (ConnectionInfo)null);
			}
		}

		#endregion

		public override ColumnMeta	GetToken()
		{
			if(IsIdentifier())
				return Fold(op, left.GetToken(), right.GetToken());
			else
				return ColumnMeta.GetNull();
		}

		public ExpressionBase	LeftOperand()
		{
			return left;
		}
		public ExpressionBase	RightOperand()
		{
			return right;
		}

		public override object	GetValue()
		{
			// Makes a new node with the same operator but shares the operand objects rather than
			// copying them.
			object	copy = new BinaryExpression2(	this.op,
										this.left
									 ,
										this.right
									 );

			return copy;
		}

		protected override void	CopyFrom(ExpressionBase	source)
		{
		}
	}
}
