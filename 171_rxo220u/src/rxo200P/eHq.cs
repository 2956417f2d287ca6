/*
 * A parenthesis node. Evaluation, moving and the xM/xL/xT passes go straight to the inner node;
 * only the text differs, which wraps the inner text in ( and ).
 */
namespace rxo200P
{
	internal sealed class eHq : eHy
	{
		private eHy inner;

		public eHq(eHy inner, eWA workbook)
			: base(workbook)
		{
			this.inner = inner;
			l = workbook;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			return inner.wb(row, column, sheet, context);
		}

		public override string DH(int row, int column, int sheet)
		{
			HFe hFe = new HFe();
			hFe.zj("(");
			hFe.zj(inner.DH(row, column, sheet));
			hFe.zj(")");
			return hFe.V();
		}

		public override eHy Dw(int row, int column, int sheet)
		{
			// Starts from the current inner node, so a null inner is carried into the result; this
			// node's own field stays unchanged.
			eHy moved = inner;
			if (inner != null)
			{
				// The moved node returned here is wrapped by the result.
				moved = inner.Dw(row, column, sheet);
			}
			return new eHq(moved, l);
		}

		public override void xM(eWA.bM location)
		{
			if (inner != null)
			{
				inner.xM(location);
			}
		}

		public override void xL(eWA.bM location)
		{
			if (inner != null)
			{
				inner.xL(location);
			}
		}

		public override object Clone()
		{
			return new eHq((eHy)inner.Clone(), l);
		}

		public override void xT()
		{
			if (inner != null)
			{
				inner.xT();
			}
		}
	}
}
