/*
 * Represents a condition that joins two expressions with an EgJ operator, and folds it to a
 * constant where it can. TA reports the result as known when both sides are constant, or when one
 * constant side settles it alone: a false operand for Hu, a true operand for Hz. TR then yields a
 * TRUE or FALSE EpY of kind Hj, or EpY.E() when the result is not known. Visiting and cloning
 * recurse into nested operands.
 */
using System;

namespace sx230X
{
	internal sealed class Evh : Eva
	{
		private readonly EgJ operation;
		private readonly EvT left;
		private readonly EvT right;
		public Evh(EvT lhs, EgJ op, EvT rhs)
		{
			this.left = lhs;
			this.operation = op;
			this.right = rhs;
		}
		public override bool TA()
		{
			if(this.left != null && this.right != null)
			{
				if((this.right.TA() && this.left.TA()))
				{
					return true;
				}
				// Only one side is constant here. With Hu and a right side that evaluates to
				// FALSE, the result is known to be false whatever the left side holds.
				if(this.right.TA())
				{
					if(EgJ.Hu == this.i())
					{
						return IsFalse(this.right);
					}
					if(EgJ.Hz == this.i())
					{
						return IsTrue(this.right);
					}
				}
				else if(this.left.TA())
				{
					if(EgJ.Hu == this.i())
					{
						return IsFalse(this.left);
					}
					if(EgJ.Hz == this.i())
					{
						return IsTrue(this.left);
					}
				}
			}
			return false;
		}
		public override EpY TR()
		{
			if(this.TA())
			{
				EpY equalTrue = new EpY(EpU.Hj, "TRUE");
				EpY equalFalse = new EpY(EpU.Hj, "FALSE");
				if(EgJ.Hu == this.operation)
				{
					// For Hu, any constant false side gives FALSE, and two constant true sides
					// give TRUE. Other combinations fall through to EpY.E().
					if((this.left.TA() && IsFalse(this.left)) || (this.right.TA() && IsFalse(this.right)))
					{
						return equalFalse;
					}
					if(this.left.TA() && IsTrue(this.left) && this.right.TA() && IsTrue(this.right))
					{
						return equalTrue;
					}
				}
				else if(EgJ.Hz == this.operation)
				{
					// For Hz, a constant true side gives TRUE and everything else gives FALSE,
					// because TA has already confirmed the result is fixed.
					if((this.left.TA() && IsTrue(this.left)) || (this.right.TA() && IsTrue(this.right)))
					{
						return equalTrue;
					}
					return equalFalse;
				}
				else
				{
					// Any other operator with both sides constant gives FALSE.
					return equalFalse;
				}
			}
			return EpY.E();
		}
		public override bool TO()
		{
			return false;
		}
		public override void TB()
		{
			if(this.left is Eva)
			{
				((Eva)this.left).TB();
			}
			if(this.right is Eva)
			{
				((Eva)this.right).TB();
			}
		}
		public EvT d()
		{
			return this.left;
		}
		public EvT P()
		{
			return this.right;
		}
		public EgJ i()
		{
			return this.operation;
		}
		public override void BZ(EIx visitor)
		{
			EvT lhs = this.d();
			EvT rhs = this.P();
			// Nested Evh nodes are walked recursively, so the visitor receives only their leaf Eva
			// operands, left before right. Operands that are not Eva are never visited.
			if(lhs is Evh)
			{
				((Evh)lhs).BZ(visitor);
			}
			else if(lhs is Eva)
			{
				visitor.SA((Eva)lhs);
			}
			if(rhs is Evh)
			{
				((Evh)rhs).BZ(visitor);
			}
			else if(rhs is Eva)
			{
				visitor.SA((Eva)rhs);
			}
		}
		public override object lG()
		{
			EvT clonedLhs = this.d();
			EvT clonedRhs = this.P();
			// Only Eva operands are cloned. Other operands are shared between the original and the
			// clone.
			if(clonedLhs is Eva)
			{
				clonedLhs = (EvT)((Eva)clonedLhs).lG();
			}
			if(clonedRhs is Eva)
			{
				clonedRhs = (EvT)((Eva)clonedRhs).lG();
			}
			object returnObj = new Evh(clonedLhs, this.i(), clonedRhs);
			return returnObj;
		}
		/// <summary>
		/// Counts only values of kind Hj. Any exception thrown during evaluation is swallowed and
		/// gives false, so a side that cannot be evaluated never settles the result.
		/// </summary>
		private static bool IsFalse(EvT expression)
		{
			bool returnBool = false;
			try
			{
				EpY value = expression.TR();
				if(value != null)
				{
					if((EpU.Hj == value.W()))
					{
						returnBool = !(value.u(true));
					}
				}
			}
			catch(System.Exception)
			{
			}
			return returnBool;
		}
		private static bool IsTrue(EvT expression)
		{
			bool returnBool = false;
			try
			{
				EpY value = expression.TR();
				if(value != null)
				{
					if((EpU.Hj == value.W()))
					{
						returnBool = value.u(false);
					}
				}
			}
			catch(System.Exception)
			{
			}
			return returnBool;
		}
	}
}
