/*
 * A sink over a WW object, E. Jg runs G, creates E if needed and copies V into f. cQ hands f to E,
 * adds every entry of H to R and then passes R to sI. Iu streams characters to E, cg calls E.A
 * when E exists, and cX returns E.w().
 */
namespace rxo220u
{
	internal class SVX : SVJ
	{
		public WW E;
		public SVX()
		{
		}
		public SVX(cef context) : base(context)
		{
		}
		/// <summary>
		/// base.cP runs first, then dfi is passed to E.
		/// </summary>
		public override void cP()
		{
			base.cP();
			E.Y(dfi);
		}
		public override void JQ(string contentType)
		{
			((WJ)E).i(contentType);
		}
		public override void Jg(cef context)
		{
			G(context);
			if (E == null)
			{
				E = new WW(context);
			}
			this.f.d(this.V);
		}
		public override void JX(object listener)
		{
			if (listener != null && listener is Sn)
			{
				E.i((St)listener);
			}
		}
		public override void cQ()
		{
			E.R(this.f);
			// The entries of H are added to R before R goes to E.sI, so E receives them together
			// with what R already held.
			if (H.G() > 0)
			{
				cuV keys = H.K();
				while (keys.Ft())
				{
					string key = (string)keys.FB();
					string value = (string)H.U(key);
					this.R.E(key, value);
				}
			}
			E.sI(this.R);
		}
		public override void Iu(char[] chars, int offset, int count)
		{
			E.n(chars, offset, count);
		}
		public override void cg()
		{
			if (E != null)
			{
				E.A();
			}
		}
		public override string cX()
		{
			string a = E.w();
			return a;
		}
	}
}
