using System;
namespace dxo200P
{
	/// <summary>
	/// Class represents a logical operator, such as AND and OR.
	/// </summary>
	public abstract class OxH : OxU, OFc
	{
		/// <summary>
		/// Returns whether this operator is negated.
		/// </summary>
		public abstract bool Ga();

		/// <summary>
		/// Clears out the left and right hand side of an OxH.
		/// </summary>
		public abstract void Gy();

		/// <summary>
		/// Accepts a checker that is attached to this OxH.
		/// </summary>
		public abstract void aa(OFl checker);

		/// <summary>
		/// Copies an OxU to this OxU, which is required behavior for the 'DoClone' operation.
		/// </summary>
		protected override void aU(OxU source)
		{
		}
	}
	internal sealed class OxT : OxH
	{
		public OxT(OxU left, Oak operatorKind, OxU right)
		{
			this.left = left;
			this.operatorKind = operatorKind;
			this.right = right;
		}

		/// <summary>
		/// Sees if this operator can be reduced to a constant: both sides are
		/// constants, or one side is a constant that decides the result alone.
		/// </summary>
		public override bool Gj()
		{
			bool ret;
			// An operator missing either side never reduces.
			bool flag = this.left == null || right == null;
			if (!flag)
			{
				// Two constant sides always reduce, whatever the kind, though GO may still give
				// unknown for them.
				flag = !right.Gj() || !this.left.Gj();
				if (!flag)
				{
					ret = true;
					return ret;
				}
				flag = !right.Gj();
				if (!flag)
				{
					// With one constant side, kind 1 reduces only if that side is a false
					// constant, and kind 2 only if it is a true one. For example, kind 1 with
					// right FALSE and a column on the left reduces.
					flag = (Oak)1 == this.V();
					if (flag)
					{
						ret = IsFalseConstant(right);
						return ret;
					}
					else
					{
						flag = (Oak)2 == this.V();
						if (flag)
						{
							ret = IsTrueConstant(right);
							return ret;
						}
					}
				}
				else
				{
					flag = !this.left.Gj();
					if (!flag)
					{
						flag = (Oak)1 == this.V();
						if (flag)
						{
							ret = IsFalseConstant(this.left);
							return ret;
						}
						else
						{
							flag = (Oak)2 == this.V();
							if (flag)
							{
								ret = IsTrueConstant(this.left);
								return ret;
							}
						}
					}
				}
			}
			ret = false;
			return ret;
		}

		/// <summary>
		/// Gets an OGc constant if this OxU can be reduced to
		/// a constant value, and returns the result.
		/// </summary>
		public override OGc GO()
		{
			OGc true_const, false_const, ret;
			bool flag = !this.Gj();
			if (!flag)
			{
				// Results carry type 3 with text "TRUE" or "FALSE", the same type the constant
				// tests below require.
				true_const = new OGc((OGl)3, "TRUE");
				false_const = new OGc((OGl)3, "FALSE");
				flag = T_IsNot((Oak)1);
				if (!flag)
				{
					// Kind 1: any FALSE side gives FALSE and two TRUE sides give TRUE. Any other
					// mix falls through to the unknown constant.
					flag = (!this.left.Gj() || !IsFalseConstant(this.left)) && (!right.Gj() || !IsFalseConstant(right));
					if (!flag)
					{
						ret = false_const;
						return ret;
					}
					flag = !this.left.Gj() || !IsTrueConstant(this.left) || (!right.Gj() || !IsTrueConstant(right));
					if (!flag)
					{
						ret = true_const;
						return ret;
					}
				}
				else
				{
					flag = T_IsNot((Oak)2);
					if (!flag)
					{
						// Kind 2: any TRUE side gives TRUE, otherwise FALSE. Every other kind also
						// gives FALSE.
						flag = (!this.left.Gj() || !IsTrueConstant(this.left)) && (!right.Gj() || !IsTrueConstant(right));
						if (!flag)
						{
							ret = true_const;
							return ret;
						}
						ret = false_const;
						return ret;
					}
					ret = false_const;
					return ret;
				}
			}
			ret = OGc.Q();
			return ret;
		}

		private bool T_IsNot(Oak kind)
		{
			// True when the kind differs, so callers negate it to test for a kind.
			return operatorKind != kind;
		}

		/// <summary>
		/// Returns whether this operator is negated, which it never is.
		/// </summary>
		public override bool Ga()
		{
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Passes the clearing on to the left and right operators.
		/// </summary>
		public override void Gy()
		{
			// Only OxH children are cleared; plain operands are left as they are.
			bool flag = !(this.left is OxH);
			if (!flag)
			{
				((OxH)this.left).Gy();
			}
			flag = !(right is OxH);
			if (!flag)
			{
				((OxH)right).Gy();
			}
		}

		/// <summary>
		/// Gets a reference to the left expression of this OxH.
		/// </summary>
		public OxU X()
		{
			OxU ret = this.left;
			return ret;
		}

		/// <summary>
		/// Gets a reference to the right expression of this OxH.
		/// </summary>
		public OxU L()
		{
			OxU ret = right;
			return ret;
		}

		/// <summary>
		/// Gets the operation kind of this OxH and returns the result.
		/// </summary>
		public Oak V()
		{
			Oak ret = operatorKind;
			return ret;
		}

		/// <summary>
		/// Accepts a checker and passes it on to the operators on both sides.
		/// </summary>
		public override void aa(OFl checker)
		{
			OxU leftOp = this.X();
			OxU rightOp = this.L();
			// OxT children are walked further, and other OxH children go to the checker whole.
			// Non-OxH operands are not visited.
			bool flag = !(leftOp is OxT);
			if (!flag)
			{
				((OxT)leftOp).aa(checker);
			}
			else
			{
				flag = !(leftOp is OxH);
				if (!flag)
				{
					checker.ay((OxH)leftOp);
				}
			}
			flag = !(rightOp is OxT);
			if (!flag)
			{
				((OxT)rightOp).aa(checker);
			}
			else
			{
				flag = !(rightOp is OxH);
				if (!flag)
				{
					checker.ay((OxH)rightOp);
				}
			}
		}

		/// <summary>
		/// Deep copies this OxH, and returns the result.
		/// </summary>
		public override object yI()
		{
			OxU newLeft = this.X();
			OxU newRight = this.L();
			// Only OxH children are deep-copied; other operands are shared with the original.
			bool flag = !(newLeft is OxH);
			if (!flag)
			{
				newLeft = (OxU)((OxH)newLeft).yI();
			}
			flag = !(newRight is OxH);
			if (!flag)
			{
				newRight = (OxU)((OxH)newRight).yI();
			}
			object ret = new OxT(newLeft, this.V(), newRight);
			return ret;
		}

		private static bool IsFalseConstant(OxU val)
		{
			bool ret = false;
			OGc valConst;
			bool val2;
			try
			{
				// Any exception from GO() or J() is swallowed and counts as not false. Null or
				// non-type-3 constants also give false.
				valConst = val.GO();
				bool flag = valConst == null;
				if (!flag)
				{
					flag = (OGl)3 != valConst.f();
					if (!flag)
					{
						ret = false == valConst.J(true);
					}
				}
			}
			catch (Exception)
			{
			}
			val2 = ret;
			return val2;
		}

		private static bool IsTrueConstant(OxU val)
		{
			bool ret = false;
			OGc valConst;
			bool val2;
			try
			{
				valConst = val.GO();
				bool flag = valConst == null;
				if (!flag)
				{
					flag = (OGl)3 != valConst.f();
					if (!flag)
					{
						// Only a type-3 constant whose J(false) returns true counts, and
						// exceptions count as not true.
						ret = valConst.J(false);
					}
				}
			}
			catch (Exception)
			{
			}
			val2 = ret;
			return val2;
		}
		private readonly Oak operatorKind;
		private readonly OxU left;
		private readonly OxU right;
	}
	internal sealed class Oxk : OxH
	{
		/// <summary>
		/// Accepts a visitor, which is presumably interested in the contents of an expression.
		/// </summary>
		public override void aa(OFl checker)
		{
			// The whole expression goes to the checker as one OxH, and its contents are not walked
			// here.
			checker.ay((OxH) this);
		}
		private readonly OyN expression;

		/// <summary>
		/// Sees if the expression is a known constant; this function always returns false.
		/// </summary>
		public override bool Gj()
		{
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Gets the unknown constant.
		/// </summary>
		public override OGc GO()
		{
			OGc ret = OGc.Q();
			return ret;
		}

		/// <summary>
		/// Returns whether this operator is negated, which it never is.
		/// </summary>
		public override bool Ga()
		{
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Clears the left and right OxH values, which has no meaning here.
		/// </summary>
		public override void Gy()
		{
		}

		/// <summary>
		/// Gets the expression that this logical operation represents.
		/// </summary>
		public OyN i()
		{
			OyN ret = this.expression;
			return ret;
		}

		/// <summary>
		/// Deep copies this OxK.
		/// </summary>
		public override object yI()
		{
			// The copy shares the same OyN with the original.
			object ret = new Oxk(i());
			return ret;
		}
		public Oxk(OyN expr)
		{
			this.expression = expr;
		}
	}
	internal sealed class Oaj : OxZ
	{
		/// <summary>
		/// Sees if this expression is a known constant - this
		/// function always returns false.
		/// </summary>
		public override bool Gj()
		{
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Returns whether this operator is negated; this function always returns true.
		/// </summary>
		public override bool Ga()
		{
			bool ret = true;
			return ret;
		}

		/// <summary>
		/// Sets lhs and rhs to null, which has no meaning here.
		/// </summary>
		public override void Gy()
		{
		}

		/// <summary>
		/// Accepts a visitor, which is presumably interested in the contents of an expression.
		/// </summary>
		public override void aa(OFl checker)
		{
			checker.ay((OxH)this);
		}

		/// <summary>
		/// Gets the right hand side of this OxL.
		/// </summary>
		public OyN i()
		{
			OyN ret = rightHandSide;
			return ret;
		}

		/// <summary>
		/// Gets a flag which indicates if the operator was negated with NOT.
		/// </summary>
		public bool o()
		{
			bool ret = this.isNot;
			return ret;
		}

		/// <summary>
		/// Deep copies this OxL.
		/// </summary>
		public override object yI()
		{
			// The copy reuses the same right-hand OyN and keeps the NOT flag.
			object ret = new Oaj(C(), i(), o(), base.i());
			return ret;
		}
		private readonly bool isNot;
		private readonly OyN rightHandSide;
		/// <summary>
		/// The right side is wrapped in OGj for the base and also kept unwrapped for i().
		/// </summary>
		public Oaj(OxU left, OyN right, bool not, OFF rVisitor) : base(left, rVisitor, new OGj(right))
		{
			this.rightHandSide = right;
			this.isNot = not;
		}
	}
}
