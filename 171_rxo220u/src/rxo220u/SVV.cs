/*
 * A sink that passes every call on to an SO object, D. Jg creates D when needed, sets two of its
 * flags, and gives it either the single entry of V or the whole list. cQ does the same with R and
 * the entries of f. Iu streams characters to D, and cg saves D.m() into h before calling D.X.
 */
namespace rxo220u
{
	internal class SVV : SVJ
	{
		public SO D;
		public SVV()
		{
		}
		public SVV(cef context) : base(context)
		{
		}
		public SVV(cef context, bool flag) : base(context, flag)
		{
		}
		/// <summary>
		/// base.cP runs first, so D receives dfi after the base has handled it.
		/// </summary>
		public override void cP()
		{
			base.cP();
			D.sa(dfi);
		}
		public override void JQ(string contentType)
		{
			D.sy(contentType);
		}
		public override void Jg(cef context)
		{
			// An SO assigned to D in advance is reused. A new one is created only when D is null.
			if (D == null)
			{
				D = new SO(context);
			}
			D.sH(true);
			D.sP(false);
			G(context);
			// With exactly one entry in V, that entry goes to so. Any other count, including zero,
			// passes the whole list to sr.
			if (this.V.oc() == 1)
			{
				D.so(this.V.Nu(0));
			}
			else
			{
				D.sr(this.V);
			}
			D.sF(H);
			D.sc(j);
		}
		public override void JX(object listener)
		{
			// Only listeners that implement Sn are registered, and a null or other listener is
			// ignored.
			if (listener != null && listener is Sn)
			{
				D.sM((Sn)listener);
			}
		}
		public override void cQ()
		{
			if (this.f.oc() == 1)
			{
				D.Y(this.R, this.f.Nu(0), true);
			}
			else
			{
				D.j(this.R, this.f, true);
			}
		}
		public override void Iu(char[] chars, int offset, int count)
		{
			D.i(chars, offset, count);
		}
		public override void cg()
		{
			this.h = D.m();
			if (D != null)
			{
				D.X();
			}
		}
	}
}
