/*
 * A binary-operator node holding left and right operands and an ejP operator, which g and d
 * expose. Every tree pass recurses into both sides, and eHX derives from this class for ranges.
 */
namespace rxo200P
{
	internal class eHj : eHy
	{
		private eHy left;

		private eHy right;

		private ejP op;

		public eHj(ejP op, eHy left, eHy right, eWA workbook)
			: base(workbook)
		{
			this.left = left;
			this.right = right;
			this.op = op;
			l = workbook;
		}

		public eHy g()
		{
			return left;
		}

		public eHy d()
		{
			return right;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			// A missing operand is reported through l.l as an eie, and evaluation returns eiW.a
			// instead of throwing.
			if (left == null || right == null)
			{
				l.l(new eie(eii.n, "Argument is null."));
				return eiW.a;
			}
			context.d(op.l());
			context.o(op.xj());
			// Both sides are evaluated before either is checked, and a left eiW wins over a right
			// one; only two values that are not eiW reach op.qG.
			object obj = left.wb(row, column, sheet, context);
			object obj2 = right.wb(row, column, sheet, context);
			if (obj is eiW)
			{
				return obj;
			}
			if (obj2 is eiW)
			{
				return obj2;
			}
			object[] array = new object[2] { obj, obj2 };
			return op.qG(array, l.w);
		}

		public override string DH(int row, int column, int sheet)
		{
			// No parentheses are added here; grouping text comes from eHq nodes.
			HFe hFe = new HFe();
			hFe.zj(left.DH(row, column, sheet));
			hFe.zj(op.xx());
			hFe.zj(right.DH(row, column, sheet));
			return hFe.V();
		}

		public override eHy Dw(int row, int column, int sheet)
		{
			// left and right are replaced in place, so this node also holds the moved operands.
			if (left != null)
			{
				left = left.Dw(row, column, sheet);
			}
			if (right != null)
			{
				right = right.Dw(row, column, sheet);
			}
			return new eHj(op, left, right, l);
		}

		public override void xM(eWA.bM location)
		{
			if (left != null)
			{
				left.xM(location);
			}
			if (right != null)
			{
				right.xM(location);
			}
		}

		public override void xL(eWA.bM location)
		{
			if (left != null)
			{
				left.xL(location);
			}
			if (right != null)
			{
				right.xL(location);
			}
		}

		public override object Clone()
		{
			return new eHj(op, (eHy)left.Clone(), (eHy)right.Clone(), l);
		}

		public override void xT()
		{
			if (left != null)
			{
				left.xT();
			}
			if (right != null)
			{
				right.xT();
			}
		}
	}
}
