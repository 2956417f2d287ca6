/*
 * CTX backed by a Cb. jy creates the Cb once, sets p(true) and Z(false), and passes it E, i and X.
 * Bn passes h with D, XL feeds characters, and BO stores R() in dct before calling C.
 */
namespace zenrovik
{
	internal class CTa : CTX
	{
		public Cb D = null;

		public CTa()
		{
		}

		public CTa(XRV item)
			: base(item)
		{
		}

		public override void BV()
		{
			base.BV();
			D.K(M);
		}

		public override void jL(string contentType)
		{
			D.m(contentType);
		}

		public override void jy(XRV item)
		{
			if (D == null)
			{
				D = new Cb(item);
			}
			D.p(true);
			D.Z(false);
			v(item);
			// A single E entry is passed as a value through Q; otherwise the whole list goes to l.
			// Bn treats D the same way.
			if (base.E.dS() == 1)
			{
				D.Q(base.E.aV(0));
			}
			else
			{
				D.l(base.E);
			}
			D.Y(i);
			D.N(X);
		}

		public override void jj(object listener)
		{
			if (listener != null && listener is Ce)
			{
				D.D((Ce)listener);
			}
		}

		public override void Bn()
		{
			if (base.D.dS() == 1)
			{
				D.E(h, base.D.aV(0), true);
			}
			else
			{
				D.S(h, base.D, true);
			}
		}

		public override void XL(char[] buffer, int offset, int count)
		{
			D.I(buffer, offset, count);
		}

		public override void BO()
		{
			dct = D.R();
			if (D != null)
			{
				D.C();
			}
		}
	}
}
