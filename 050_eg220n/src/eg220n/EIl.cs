/*
 * Binary logical node that joins two expressions with an Eou operator and can fold itself to a
 * constant. Po decides whether the result is fixed, and Pl then returns the folded TRUE or FALSE
 * value, or EqD.w() when nothing folds. PW, vn and XS recurse into child EIq nodes.
 */
using System;

namespace eg220n
{
	internal sealed class EIl : EIq
	{

		private readonly Eou op;
		private readonly EID left;
		private readonly EID right;

		public EIl(EID left, Eou op, EID right) : base()
		{
			this.left = left;
			this.op = op;
			this.right = right;
		}

		public override bool Po()
		{
			if (left != null && right != null)
			{
				// If both sides are constant, the node is constant. With only one constant side,
				// AND is fixed only by a false side and OR only by a true side; e.g. x AND FALSE
				// is constant but x AND TRUE is not.
				if (this.right.Po() && left.Po())
				{
					return true;
				}
				if (this.right.Po())
				{
					if (Eou.And == c())
					{
						return IsConstantFalse(this.right);
					}
					if (Eou.Or == c())
					{
						return IsConstantTrue(this.right);
					}
				}
				else if (left.Po())
				{
					if (Eou.And == c())
					{
						return IsConstantFalse(left);
					}
					if (Eou.Or == c())
					{
						return IsConstantTrue(left);
					}
				}
			}
			return false;
		}

		public override EqD Pl()
		{
			EqD trueValue;
			EqD falseValue;
			if (Po())
			{
				trueValue = new EqD(Eqn.Boolean, "TRUE");
				falseValue = new EqD(Eqn.Boolean, "FALSE");
				if (Eou.And == op)
				{
					if ((left.Po() && IsConstantFalse(left)) || (this.right.Po() && IsConstantFalse(this.right)))
					{
						return falseValue;
					}
					if (left.Po() && IsConstantTrue(left) && this.right.Po() && IsConstantTrue(this.right))
					{
						return trueValue;
					}
				}
				else if (Eou.Or == op)
				{
					if ((left.Po() && IsConstantTrue(left)) || (this.right.Po() && IsConstantTrue(this.right)))
					{
						return trueValue;
					}
					return falseValue;
				}
				else
				{
					// Operators other than AND and OR fold to FALSE once Po holds.
					return falseValue;
				}
			}
			// Also reached for AND when Po holds but neither rule applies, such as two constant
			// children whose values are not boolean.
			return EqD.w();
		}

		public override bool PA()
		{
			bool result = false;
			return result;
		}

		public override void PW()
		{
			if (left is EIq)
			{
				((EIq)left).PW();
			}
			if (this.right is EIq)
			{
				((EIq)this.right).PW();
			}
		}

		public EID N()
		{
			EID result = this.left;
			return result;
		}

		public EID Y()
		{
			EID result = this.right;
			return result;
		}

		public Eou c()
		{
			Eou result = op;
			return result;
		}

		public override void vn(Enw visitor)
		{
			EID leftExpression = N();
			EID rightExpression = Y();
			// Nested EIl nodes are flattened, so the visitor sees only their leaves and never an
			// EIl itself; children that are not EIq are skipped.
			if (leftExpression is EIl)
			{
				((EIl)leftExpression).vn(visitor);
			}
			else if (leftExpression is EIq)
			{
				visitor.vu((EIq)leftExpression);
			}
			if (rightExpression is EIl)
			{
				((EIl)rightExpression).vn(visitor);
			}
			else if (rightExpression is EIq)
			{
				visitor.vu((EIq)rightExpression);
			}
		}

		public override object XS()
		{
			EID leftExpression = N();
			EID rightExpression = Y();
			object result;
			// Only EIq children are cloned; any other child expression is shared by reference with
			// the copy.
			if (leftExpression is EIq)
			{
				leftExpression = (EID)((EIq)leftExpression).XS();
			}
			if (rightExpression is EIq)
			{
				rightExpression = (EID)((EIq)rightExpression).XS();
			}
			result = new EIl(leftExpression, this.c(), rightExpression);
			return result;
		}

		private static bool IsConstantFalse(EID expression)
		{
			bool isFalse = false;
			EqD value;
			bool result;
			// Any exception while evaluating the child is swallowed, and the helper then answers
			// false.
			try
			{
				value = expression.Pl();
				if (value != null)
				{
					if (Eqn.Boolean == value.V())
					{
						isFalse = !value.R(true);
					}
				}
			}
			catch (System.Exception)
			{
			}
			result = isFalse;
			return result;
		}

		private static bool IsConstantTrue(EID expression)
		{
			bool isTrue = false;
			EqD value;
			bool result;
			try
			{
				value = expression.Pl();
				if (value != null)
				{
					if (Eqn.Boolean == value.V())
					{
						isTrue = value.R(false);
					}
				}
			}
			catch (System.Exception)
			{
			}
			result = isTrue;
			return result;
		}
	}
}
