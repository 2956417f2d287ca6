/*
 * A sink over a Wc object, l, that passes calls on to it. Jg runs G, keeps any l already assigned
 * and copies V into f. When H has entries, they are handed to l.sI. cQ passes f and then R to l.
 */
namespace rxo220u
{
	internal class SVh : SVJ
	{
		public Wc l;
		public SVh()
		{
		}
		public SVh(cef context) : base(context)
		{
		}
		public override void cP()
		{
			base.cP();
			this.l.Y(dfi);
		}
		public override void JQ(string contentType)
		{
			((WJ)this.l).i(contentType);
		}
		public override void Jg(cef context)
		{
			G(context);
			if (this.l == null)
			{
				// A new l is chosen only when none was assigned in advance, which is how SVM and
				// SVn supply their own. With entries in H it is a WW, and otherwise a plain Wc.
				this.l = H.G() == 0 ? new Wc(context) : new WW(context);
			}
			this.f.d(this.V);
			if (H.G() > 0)
			{
				this.l.sI(H);
			}
		}
		public override void JX(object listener)
		{
			if (listener != null && listener is Sn)
			{
				this.l.i((St)listener);
			}
		}
		public override void cQ()
		{
			this.l.R(this.f);
			this.l.sI(this.R);
		}
		public override void Iu(char[] chars, int offset, int count)
		{
			this.l.n(chars, offset, count);
		}
		public override void cg()
		{
			if (this.l != null)
			{
				this.l.A();
			}
		}
		public override string cX()
		{
			string a = this.l.w();
			return a;
		}
	}
}
