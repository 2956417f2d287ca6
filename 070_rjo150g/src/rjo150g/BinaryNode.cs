/*
 * Evaluates one infix operator over two child nodes, choosing numeric or string handling at run
 * time. Evaluate computes both children and sends two numbers to EvaluateNumbers. It sends any
 * other pair to EvaluateStrings, but only when the string-mode bit in Options is set; otherwise it
 * returns the "#Error!" marker, which EvaluateToString turns into an exception. Comparison and
 * logical operators return boxed int 1 or 0, which IsNumber accepts, so their results can feed
 * further arithmetic.
 */
using System;

namespace rjo150g
{
	internal sealed class BinaryNode : ExpressionNode
	{
		/// <summary>
		/// ApplyOperator passes the node it takes first as right, so right is the operand written
		/// after the operator.
		/// </summary>
		public BinaryNode(int op, ExpressionNode right, ExpressionNode left, int options) : base(options)
		{
			this.right = right;
			this.left = left;
			this.op = op;
		}

		protected internal override object Evaluate(string[] parameters)
		{
			// The right child is evaluated before the left, so a right side that throws does so
			// before the left is touched.
			object obj = this.right.Evaluate(parameters);
			object obj2 = this.left.Evaluate(parameters);
			bool flag = !ExpressionNode.IsNumber(obj) || !ExpressionNode.IsNumber(obj2);
			object result;
			if (flag)
			{
				flag = !this.IsStringMode();
				if (flag)
				{
					result = "#Error!";
				}
				else
				{
					// In string mode a numeric side is turned into text with Xor.XC, so "a" + 1
					// joins "a" with XC's text for 1.0.
					result = this.EvaluateStrings((ExpressionNode.IsNumber(obj) ? Xor.XC(ExpressionNode.ToDouble(obj)) : obj.ToString()), (ExpressionNode.IsNumber(obj2) ? Xor.XC(ExpressionNode.ToDouble(obj2)) : obj2.ToString()));
				}
			}
			else
			{
				result = this.EvaluateNumbers(ExpressionNode.ToDouble(obj), ExpressionNode.ToDouble(obj2));
			}
			return result;
		}

		private object EvaluateStrings(string right, string left)
		{
			object result;
			switch (this.op)
			{
			case 41:
				result = left + right;
				break;
			case 51:
				// String.CompareTo orders by the current culture; cases 52 and 53 give 1 for <=
				// and >= by inverting the strict tests.
				result = ((left.CompareTo(right) < 0) ? 1 : 0);
				break;
			case 52:
				result = ((left.CompareTo(right) > 0) ? 0 : 1);
				break;
			case 53:
				result = ((left.CompareTo(right) < 0) ? 0 : 1);
				break;
			case 54:
				result = ((left.CompareTo(right) > 0) ? 1 : 0);
				break;
			case 61:
				// Equality here is exact ordinal string equality, unlike the culture ordering used
				// above.
				result = (left.Equals(right) ? 1 : 0);
				break;
			case 62:
				result = (left.Equals(right) ? 0 : 1);
				break;
			case 63:
				result = (yHC.b(left, right) ? 1 : 0);
				break;
			case 64:
				// right is the pattern and left the input; a new Regex is built on every
				// evaluation, and an invalid pattern throws out of Evaluate.
				result = (new System.Text.RegularExpressions.Regex(right).Match(left).Success ? 1 : 0);
				break;
			case 101:
				try
				{
					// If Xor.Ak throws for either side, the catch computes the result from Xor.Xk
					// on both strings instead.
					result = ((Xor.Ak(left, false) && Xor.Ak(right, false)) ? 1 : 0);
				}
				catch (Exception)
				{
					result = ((!Xor.Xk(left) && !Xor.Xk(right)) ? 1 : 0);
				}
				break;
			case 111:
				try
				{
					result = ((Xor.Ak(left, false) || Xor.Ak(right, false)) ? 1 : 0);
				}
				catch (Exception)
				{
					result = ((!Xor.Xk(left) || !Xor.Xk(right)) ? 1 : 0);
				}
				break;
			default:
				result = "#Error!";
				break;
			}
			return result;
		}

		private object EvaluateNumbers(double right, double left)
		{
			object result;
			switch (this.op)
			{
			case 21:
				result = Math.Pow(left, right);
				break;
			case 31:
				result = left * right;
				break;
			case 32:
				result = left / right;
				break;
			case 33:
				result = left % right;
				break;
			case 34:
				// The cast truncates toward zero: 7 \ 2 gives 3 and -7 \ 2 gives -3.
				result = (int)(left / right);
				break;
			case 41:
				result = left + right;
				break;
			case 42:
				result = left - right;
				break;
			case 51:
				result = ((left < right) ? 1 : 0);
				break;
			case 52:
				result = ((left <= right) ? 1 : 0);
				break;
			case 53:
				result = ((left >= right) ? 1 : 0);
				break;
			case 54:
				result = ((left > right) ? 1 : 0);
				break;
			case 61:
				result = ((left == right) ? 1 : 0);
				break;
			case 62:
				result = ((left == right) ? 0 : 1);
				break;
			case 71:
			{
				// Bitwise operators truncate both sides to int first, so 5.9 & 3 is 5 & 3 = 1.
				int rightValue = (int)right;
				int leftValue = (int)left;
				result = (leftValue & rightValue);
				break;
			}
			case 81:
			{
				int rightValue = (int)right;
				int leftValue = (int)left;
				result = (leftValue ^ rightValue);
				break;
			}
			case 91:
			{
				int rightValue = (int)right;
				int leftValue = (int)left;
				result = (leftValue | rightValue);
				break;
			}
			case 101:
				// Only values above zero count as true, so -1 && 1 gives 0.
				result = ((left > 0.0 && right > 0.0) ? 1 : 0);
				break;
			case 111:
				result = ((left > 0.0 || right > 0.0) ? 1 : 0);
				break;
			default:
				result = "#Error!";
				break;
			}
			return result;
		}

		public override int GetIndex()
		{
			// Reports the left operand's index, so errors point at the leftmost leaf of the
			// subtree.
			int result = this.left.GetIndex();
			return result;
		}

		private int op;

		private ExpressionNode right;

		private ExpressionNode left;
	}
}
