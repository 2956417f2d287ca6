/*
 * Binary node that joins two PTX operands with a PLN kind such as And or Or, and folds to a
 * constant where it can. sK() says whether the value is known: either both operands are constant,
 * or one constant operand decides the result alone (false under And, true under Or). su() then
 * returns a Boolean PNu of "TRUE" or "FALSE", or PNu.W() when the value is unknown. Visiting and
 * copying recurse into nested PTH operands.
 */
using System;
using dwk6j;

namespace dgp230B
{
	internal sealed class PTH : PTM
	{
		private readonly PLN kind;
		private readonly PTX left;
		private readonly PTX right;

		public PTH(PTX left, PLN kind, PTX right)
		{
			this.left = left;
			this.kind = kind;
			this.right = right;
			return;
		}

		/// <summary>
		/// Example: And with a non-constant left and a constant right that evaluates to FALSE is
		/// constant, since the left side cannot change the result; with a right of TRUE it is not.
		/// A null operand makes the node non-constant.
		/// </summary>
		public override bool sK()
		{
			bool result = false;
			if (this.left != null && this.right != null)
			{
				if (this.right.sK() && this.left.sK())
				{
					result = true;
				}
				else if (this.right.sK())
				{
					if (PLN.And == this.D())
					{
						result = PTH.IsFalse(this.right);
					}
					else if (PLN.Or == this.D())
					{
						result = PTH.IsTrue(this.right);
					}
				}
				else if (this.left.sK())
				{
					if (PLN.And == this.D())
					{
						result = PTH.IsFalse(this.left);
					}
					else if (PLN.Or == this.D())
					{
						result = PTH.IsTrue(this.left);
					}
				}
			}
			return result;
		}

		public override PNu su()
		{
			PNu trueValue;
			PNu falseValue;
			PNu result;
			if (this.sK())
			{
				trueValue = new PNu(PNO.Boolean, "TRUE");
				falseValue = new PNu(PNO.Boolean, "FALSE");
				// Under And, when both sides are constant but one is not Boolean, neither test
				// matches and the result falls through to PNu.W().
				if (this.kind == PLN.And)
				{
					if ((this.left.sK() && PTH.IsFalse(this.left)) || (this.right.sK() && PTH.IsFalse(this.right)))
					{
						result = falseValue;
					}
					else if (this.left.sK() && PTH.IsTrue(this.left) && this.right.sK() && PTH.IsTrue(this.right))
					{
						result = trueValue;
					}
					else
					{
						result = PNu.W();
					}
				}
				else if (this.kind == PLN.Or)
				{
					if ((this.left.sK() && PTH.IsTrue(this.left)) || (this.right.sK() && PTH.IsTrue(this.right)))
					{
						result = trueValue;
					}
					else
					{
						result = falseValue;
					}
				}
				else
				{
					// A kind other than And or Or, with both operands constant, folds to FALSE.
					result = falseValue;
				}
			}
			else
			{
				result = PNu.W();
			}
			return result;
		}

		public override bool sx()
		{
			bool result = false;
			return result;
		}

		public override void sT()
		{
			if (this.left is PTM)
			{
				((PTM)this.left).sT();
			}
			if (this.right is PTM)
			{
				((PTM)this.right).sT();
			}
		}

		public PTX k()
		{
			PTX result = this.left;
			return result;
		}

		public PTX c()
		{
			PTX result = this.right;
			return result;
		}

		public PLN D()
		{
			PLN result = this.kind;
			return result;
		}

		/// <summary>
		/// Nested PTH nodes are walked, not handed to the visitor, so the visitor sees only leaf
		/// PTM operands. Operands that are not PTM are never visited.
		/// </summary>
		public override void TN(PHI visitor)
		{
			PTX leftOperand = this.k();
			PTX rightOperand = this.c();
			if (leftOperand is PTH)
			{
				((PTH)leftOperand).TN(visitor);
			}
			else if (leftOperand is PTM)
			{
				visitor.TH((PTM)leftOperand);
			}
			if (rightOperand is PTH)
			{
				((PTH)rightOperand).TN(visitor);
			}
			else if (rightOperand is PTM)
			{
				visitor.TH((PTM)rightOperand);
			}
			return;
		}

		public override object Ag()
		{
			PTX leftOperand = this.k();
			PTX rightOperand = this.c();
			// Only PTM operands are copied. Other operands are shared with the original.
			if (leftOperand is PTM)
			{
				leftOperand = (PTX)((PTM)leftOperand).Ag();
			}
			if (rightOperand is PTM)
			{
				rightOperand = (PTX)((PTM)rightOperand).Ag();
			}
			object result = new PTH(leftOperand, this.D(), rightOperand);
			return result;
		}

		private static bool IsFalse(PTX expression)
		{
			bool isFalse = false;
			PNu value;
			bool result;
			// Any exception from evaluating the operand is swallowed and counts as not false, so a
			// failing operand never stops folding. A non-Boolean value also counts as not false.
			try
			{
				value = expression.su();
				if (value != null)
				{
					if (PNO.Boolean == value.o())
					{
						isFalse = !value.G(true);
					}
				}
			}
			catch (Exception)
			{
			}
			result = isFalse;
			return result;
		}

		private static bool IsTrue(PTX expression)
		{
			bool isTrue = false;
			PNu value;
			bool result;
			try
			{
				value = expression.su();
				if (value != null)
				{
					if (PNO.Boolean == value.o())
					{
						isTrue = value.G(false);
					}
				}
			}
			catch (Exception)
			{
			}
			result = isTrue;
			return result;
		}
	}
}
