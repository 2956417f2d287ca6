/*
 * Wraps a YY handler in the CTX lifecycle. jy loads the path settings and creates the handler,
 * then content type, listener, character chunks and the finish call are each forwarded to it.
 */
namespace zenrovik
{
	internal class CTP : CTX
	{
		public YY s = null;

		public CTP()
		{
		}

		public CTP(XRV item)
			: base(item)
		{
		}

		public override void BV()
		{
			base.BV();
			s.b(M);
		}

		public override void jL(string contentType)
		{
			s.C(contentType);
		}

		public override void jy(XRV item)
		{
			v(item);
			if (s == null)
			{
				// s is created here only if a subclass's jy has not already set it. A Ys is chosen
				// when i holds entries, and a plain YY otherwise.
				s = ((i.i() != 0) ? ((YY)new Ys(item)) : ((YY)new YY(item)));
			}
			D.t(E);
			if (i.i() > 0)
			{
				s.nX(i);
			}
		}

		public override void jj(object listener)
		{
			if (listener != null && listener is Ce)
			{
				s.F((CR)listener);
			}
		}

		public override void Bn()
		{
			s.m(D);
			s.nX(h);
		}

		public override void XL(char[] buffer, int offset, int count)
		{
			s.K(buffer, offset, count);
		}

		public override void BO()
		{
			// BO does nothing when no handler was created.
			if (s != null)
			{
				s.Y();
			}
		}

		public override string Bh()
		{
			string result = s.U();
			return result;
		}
	}
}
