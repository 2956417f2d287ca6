/*
 * Binary node joining two CQt operands with a Cxm operator. WZ reports whether the operands
 * already fix its truth value, and Xy returns that value as a Cyk TRUE or FALSE. IsTrue and
 * IsFalse read an operand's Xy. kp and WO walk the operands and recurse through nested CtN nodes.
 */
namespace ljo230d
{
	internal sealed class CtN : CQz
	{
		private readonly Cxm op;
		private readonly CQt left;
		private readonly CQt right;

		public CtN(CQt b, Cxm d, CQt e)
		{
			left = b;
			op = d;
			right = e;
		}

		/// <summary>
		/// With both operands WZ the node is WZ for any operator. Otherwise a WZ right side is
		/// tested first and the left is then skipped. Under Cxs the node is WZ only if that side is
		/// false; under Cdz only if it is true. For example, Cdz with a right side of Cyk TRUE
		/// gives true. A null operand gives false.
		/// </summary>
		public override bool WZ()
		{
			bool result;
			if (left != null && right != null)
			{
				if (right.WZ() && left.WZ())
				{
					result = true;
					return result;
				}

				if (right.WZ())
				{
					if (Cxm.Cxs == g())
					{
						result = IsFalse(right);
						return result;
					}

					if (Cxm.Cdz == g())
					{
						result = IsTrue(right);
						return result;
					}
				}
				else if (left.WZ())
				{
					if (Cxm.Cxs == g())
					{
						result = IsFalse(left);
						return result;
					}

					if (Cxm.Cdz == g())
					{
						result = IsTrue(left);
						return result;
					}
				}
			}

			result = false;
			return result;
		}

		/// <summary>
		/// Under Cxs, any known-false side gives FALSE, two known-true sides give TRUE, and
		/// anything else gives CoH.J(). Under Cdz, any known-true side gives TRUE and otherwise
		/// FALSE. Any other operator gives FALSE. A node that is not WZ gives CoH.J().
		/// </summary>
		public override CoH Xy()
		{
			CoH result;
			if (WZ())
			{
				CoH cOH = new CoH(CoK.Cyk, "TRUE");
				CoH cOH2 = new CoH(CoK.Cyk, "FALSE");
				if (op == Cxm.Cxs)
				{
					if ((left.WZ() && IsFalse(left)) || (right.WZ() && IsFalse(right)))
					{
						result = cOH2;
						return result;
					}

					if (left.WZ() && IsTrue(left) && right.WZ() && IsTrue(right))
					{
						result = cOH;
						return result;
					}
				}
				else if (op == Cxm.Cdz)
				{
					if ((left.WZ() && IsTrue(left)) || (right.WZ() && IsTrue(right)))
					{
						result = cOH;
						return result;
					}

					result = cOH2;
					return result;
				}
				else
				{
					result = cOH2;
					return result;
				}
			}

			result = CoH.J();
			return result;
		}

		public override bool Xv()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Passes Xq down to CQz operands only.
		/// </summary>
		public override void Xq()
		{
			if (left is CQz)
			{
				((CQz) left).Xq();
			}

			if (right is CQz)
			{
				((CQz) right).Xq();
			}
		}

		public CQt L()
		{
			CQt result = left;
			return result;
		}

		public CQt r()
		{
			CQt result = right;
			return result;
		}

		public Cxm g()
		{
			Cxm result = op;
			return result;
		}

		/// <summary>
		/// Visits the operands, not this node itself. Nested CtN operands recurse, and operands
		/// that are not CQz are never visited.
		/// </summary>
		public override void kp(CED b)
		{
			CQt cQt = L();
			CQt cQt2 = r();
			if (cQt is CtN)
			{
				((CtN) cQt).kp(b);
			}
			else if (cQt is CQz)
			{
				b.kC((CQz) cQt);
			}

			if (cQt2 is CtN)
			{
				((CtN) cQt2).kp(b);
				return;
			}

			if (cQt2 is CQz)
			{
				b.kC((CQz) cQt2);
				return;
			}
		}

		/// <summary>
		/// CQz operands are copied through their own WO; any other operand is shared with the copy.
		/// </summary>
		public override object WO()
		{
			CQt cQt = L();
			CQt cQt2 = r();
			if (cQt is CQz)
			{
				cQt = (CQt) ((CQz) cQt).WO();
			}

			if (cQt2 is CQz)
			{
				cQt2 = (CQt) ((CQz) cQt2).WO();
			}

			object result = new CtN(cQt, g(), cQt2);
			return result;
		}

		/// <summary>
		/// False only for a non-null Cyk value whose J(true) is false. Any exception from Xy or J
		/// is swallowed and counts as not false.
		/// </summary>
		private static bool IsFalse(CQt b)
		{
			bool result = false;
			CoH cOH;
			bool flag;
			try
			{
				cOH = b.Xy();
				if (cOH != null)
				{
					if (CoK.Cyk == cOH.x())
					{
						result = !cOH.J(true);
					}
				}
			}
			catch (System.Exception)
			{
			}

			flag = result;
			return flag;
		}

		/// <summary>
		/// True only for a non-null Cyk value whose J(false) is true. Exceptions count as not true.
		/// </summary>
		private static bool IsTrue(CQt b)
		{
			bool result = false;
			CoH cOH;
			bool flag;
			try
			{
				cOH = b.Xy();
				if (cOH != null)
				{
					if (CoK.Cyk == cOH.x())
					{
						result = cOH.J(false);
					}
				}
			}
			catch (System.Exception)
			{
			}

			flag = result;
			return flag;
		}
	}
}
