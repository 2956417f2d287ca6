/*
 * A unary-operator node: an ejT operator applied to one operand. An eiW from the operand is
 * returned unchanged; any other value goes to op.qP together with l.w.
 */
namespace rxo200P
{
	internal sealed class eHV : eHy
	{
		private eHy operand;

		private ejT op;

		public eHV(ejT op, eHy operand, eWA workbook)
			: base(workbook)
		{
			this.operand = operand;
			this.op = op;
			l = workbook;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			context.d(op.l());
			context.o(op.xj());
			object[] array = new object[1] { operand.wb(row, column, sheet, context) };
			if (array[0] is eiW)
			{
				return array[0];
			}
			return op.qP(array, l.w);
		}

		public override string DH(int row, int column, int sheet)
		{
			HFe hFe = new HFe();
			// ejd operators are written after the operand text, and ejN or eBi operators before
			// it; any other ejT type gives an empty string.
			if (op is ejd)
			{
				hFe.zj(operand.DH(row, column, sheet));
				hFe.zj(op.xx());
			}
			else if (op is ejN || op is eBi)
			{
				hFe.zj(op.xx());
				hFe.zj(operand.DH(row, column, sheet));
			}
			return hFe.V();
		}

		public override eHy Dw(int row, int column, int sheet)
		{
			if (operand != null)
			{
				// The operand field itself is replaced by its moved form before the new node is
				// built, so this node changes as well.
				operand = operand.Dw(row, column, sheet);
			}
			return new eHV(op, operand, l);
		}

		public override void xM(eWA.bM location)
		{
			if (operand != null)
			{
				operand.xM(location);
			}
		}

		public override void xL(eWA.bM location)
		{
			if (operand != null)
			{
				operand.xL(location);
			}
		}

		public override object Clone()
		{
			return new eHV(op, (eHy)operand.Clone(), l);
		}

		public override void xT()
		{
			if (operand != null)
			{
				operand.xT();
			}
		}
	}
}
