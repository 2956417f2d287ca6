/*
 * Base of the formula node tree. Subclasses override wb to evaluate, DH to render text, Dw to
 * move, Clone to copy, and xM, xL and xT to walk the tree. Here wb, DH and Clone throw
 * NotSupportedException, Dw returns this, and the walks do nothing.
 */
using System;

namespace rxo200P
{
	internal class eHy : ICloneable
	{
		/// <summary>
		/// Shared marker nodes compared by reference: eHg uses t for an unresolved target and R for
		/// a failed parse, and eHP checks arguments against L.
		/// </summary>
		public static eHy R = new eHy(null);

		public static eHy t = new eHy(null);

		public static eHy L = new eHy(null);

		public static object C = new object();

		protected internal eWA l;

		protected internal eHy(eWA workbook)
		{
			l = workbook;
		}

		/// <summary>
		/// Starts each evaluation with a fresh eHc.
		/// </summary>
		public virtual object s(int row, int column, int sheet)
		{
			return wb(row, column, sheet, new eHc());
		}

		protected internal virtual object wb(int row, int column, int sheet, eHc context)
		{
			throw new NotSupportedException();
		}

		public virtual string DH(int row, int column, int sheet)
		{
			throw new NotSupportedException();
		}

		public virtual eHy Dw(int row, int column, int sheet)
		{
			return this;
		}

		public virtual void xM(eWA.bM location)
		{
		}

		public virtual void xL(eWA.bM location)
		{
		}

		public virtual object Clone()
		{
			throw new NotSupportedException();
		}

		public virtual void xT()
		{
		}
	}
}
