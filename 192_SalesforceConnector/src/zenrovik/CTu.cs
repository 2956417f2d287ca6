/*
 * CTX backed by a Ys. jy loads the settings and creates the Ys once. Bn passes D, copies every
 * entry of i into h, and passes h to nX. Content type, listener, characters and the finish call
 * are forwarded to the Ys.
 */
namespace zenrovik
{
	internal class CTu : CTX
	{
		public Ys w = null;

		public CTu()
		{
		}

		public CTu(XRV item)
			: base(item)
		{
		}

		public override void BV()
		{
			base.BV();
			w.b(M);
		}

		public override void jL(string contentType)
		{
			w.C(contentType);
		}

		public override void jy(XRV item)
		{
			v(item);
			if (w == null)
			{
				w = new Ys(item);
			}
			D.t(E);
		}

		public override void jj(object listener)
		{
			if (listener != null && listener is Ce)
			{
				w.F((CR)listener);
			}
		}

		public override void Bn()
		{
			w.m(D);
			if (i.i() > 0)
			{
				// Each i entry is added to h; for example, i holding a→x leads to h.F("a", "x").
				Xba keys = i.C();
				while (keys.jG())
				{
					string key = (string)keys.jI();
					string value = (string)i.i(key);
					h.F(key, value);
				}
			}
			w.nX(h);
		}

		public override void XL(char[] buffer, int offset, int count)
		{
			w.K(buffer, offset, count);
		}

		public override void BO()
		{
			if (w != null)
			{
				w.Y();
			}
		}

		public override string Bh()
		{
			string result = w.U();
			return result;
		}
	}
}
