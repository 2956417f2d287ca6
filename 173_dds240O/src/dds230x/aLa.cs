/*
 * Passes every call through to the inner object l; KwG first runs a step on a nonzero value held
 * in b.
 */
namespace dds230x
{
	internal sealed class aLa : aLk, aLT
	{
		public void KwN(bool value)
		{
			l.KwN(value);
		}

		public void KwJ(bool value)
		{
			l.KwJ(value);
		}

		public override void aa()
		{
			// The base class runs its aa first, then l runs its aa.
			base.aa();
			l.aa();
		}

		public void KwG(aLL target)
		{
			// Zero in b means there is nothing to process. Resetting b to zero afterwards keeps a
			// repeated KwG call from running the four calls again.
			bool c = b != 0L;
			if (c)
			{
				mqu.d(b);
				M.x(b);
				l.Kwz(b);
				l.C();
				b = 0L;
			}
			l.KwG(target);
		}

		public void RT(byte[] buffer, int offset, int count)
		{
			l.RT(buffer, offset, count);
		}

		public void Gc(int value)
		{
			l.Gc(value);
		}

		public void Kwc(int value)
		{
			l.Kwc(value);
		}

		public void KwV()
		{
			l.KwV();
		}

		public void Kwf()
		{
			l.Kwf();
		}

		public void Kwa(string value)
		{
			l.Kwa(value);
		}

		public void Kwz(long value)
		{
			l.Kwz(value);
		}
	}
}
