/*
 * Immutable expression node joining two operand expressions with a BinaryOperator. j gives the
 * operator's SQL symbol, and Pl folds the node to a constant value through the static O, but only
 * when Po reports both operands as resolvable; otherwise it returns EqD.w(). XS creates a new node
 * that shares the same operand objects.
 */
using System;

namespace eg220n
{

	/// <summary>
	/// Specialized class to define binary expression.
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal sealed class ERX : EID
	{

		private readonly BinaryOperator op;
		private readonly EID left;

		private readonly EID right;

		public ERX(BinaryOperator op, EID left, EID right)
		{
			this.op = op;
			this.left = left;
			this.right = right;
		}

		public BinaryOperator K()
		{
			return op;
		}

		/// <summary>
		/// Returns null for an operator value not listed here.
		/// </summary>
		public string j()
		{
			if (BinaryOperator.SUM == op)
			{
				return "+";
			}

			if (BinaryOperator.SUBTRACT == op)
			{
				return "-";
			}

			if (BinaryOperator.MULTIPLY == op)
			{
				return "*";
			}

			if (BinaryOperator.DIVIDE == op)
			{
				return "/";
			}

			if (BinaryOperator.MODULO == op)
			{
				return "%";
			}

			if (BinaryOperator.CONCAT == op)
			{
				return "||";
			}

			if (BinaryOperator.BITWISE_AND == op)
			{
				return "&";
			}

			return null;
		}

		/// <summary>
		/// A missing operand makes the whole node unresolvable.
		/// </summary>
		public override bool Po()
		{
			if (null != this.left && null != right)
			{
				return this.left.Po() && right.Po();
			}

			return false;
		}

		/// <summary>
		/// An operand that is null or of UNKNOWN kind makes the result EqD.w().
		/// </summary>
		public static EqD O(BinaryOperator op, EqD c1, EqD c2)
		{
			if ((null == c1) || (Eqn.UNKNOWN == c1.V()))
			{
				return EqD.w();
			}

			if ((null == c2) || (Eqn.UNKNOWN == c2.V()))
			{
				return EqD.w();
			}

			string v1 = c1.i(null);
			string v2 = c2.i(null);

			// CONCAT, and SUM of two LITERAL operands, join the texts; for example "ab" and "cd"
			// give "abcd".
			if (BinaryOperator.CONCAT == op)
			{
				return new EqD(Eqn.LITERAL, v1 + v2);
			}

			if ((BinaryOperator.SUM == op) && (Eqn.LITERAL == c1.V()) && (Eqn.LITERAL == c2.V()))
			{
				return new EqD(Eqn.LITERAL, v1 + v2);
			}

			double val_1 = 0.0;

			try
			{
				// Text that cwn.H cannot read leaves the operand at 0.0, so "x" minus "3" gives
				// -3.0.
				val_1 = cwn.H(v1, 0.0);
			}
			catch (Exception)
			{
			}

			double val_2 = 0.0;

			try
			{
				val_2 = cwn.H(v2, 0.0);
			}
			catch (Exception)
			{
			}

			double resolve_val;

			// For example SUBTRACT on "7" and "2" gives 5.0; division or modulo by zero follows
			// double arithmetic and yields infinity or NaN, with no exception. BITWISE_AND and
			// CONCAT reach the final branch, which gives 0.0.
			if (BinaryOperator.SUM == op)
			{
				resolve_val = val_1 + val_2;
			}
			else if (BinaryOperator.SUBTRACT == op)
			{
				resolve_val = val_1 - val_2;
			}
			else if (BinaryOperator.MODULO == op)
			{
				resolve_val = val_1 % val_2;
			}
			else if (BinaryOperator.MULTIPLY == op)
			{
				resolve_val = val_1 * val_2;
			}
			else if (BinaryOperator.DIVIDE == op)
			{
				resolve_val = val_1 / val_2;
			}
			else
			{
				resolve_val = 0.0;
			}

			return new EqD(8, resolve_val, null);
		}

		public override EqD Pl()
		{
			if (Po())
			{
				return ERX.O(op, this.left.Pl(), right.Pl());
			}

			return EqD.w();
		}

		public EID x()
		{
			return left;
		}

		public EID U()
		{
			return right;
		}

		public override object XS()
		{
			return new ERX(op, this.left, right);
		}

		protected override void vJ(EID cExp)
		{
		}
	}

}
