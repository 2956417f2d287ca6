/*
 * Forwards nearly every call to the inner object j unchanged; only Zi and NHT add steps of their
 * own.
 */
namespace rfo230H
{
	internal sealed class HoD : HoH, Hot
	{
		public void NHQ(bool value)
		{
			this.j.NHQ(value);
		}

		public void NHJ(bool value)
		{
			this.j.NHJ(value);
		}

		public override void Zi()
		{
			base.Zi();
			this.j.Zi();
		}

		public void NHT(HoB target)
		{
			// A non-zero jtw goes to T.u, W.D and j.NHv, then j.k runs; jtw is then zeroed so
			// later NHT calls skip this block before j receives the new target.
			bool flag = this.jtw != 0L;
			if (flag)
			{
				T.u(this.jtw);
				W.D(this.jtw);
				this.j.NHv(this.jtw);
				this.j.k();
				this.jtw = 0L;
			}
			this.j.NHT(target);
		}

		public void fv(byte[] buffer, int offset, int count)
		{
			this.j.fv(buffer, offset, count);
		}

		public void vi(int value)
		{
			this.j.vi(value);
		}

		public void NHi(int value)
		{
			this.j.NHi(value);
		}

		public void NHA()
		{
			this.j.NHA();
		}

		public void NHf()
		{
			this.j.NHf();
		}

		public void NHc(string text)
		{
			this.j.NHc(text);
		}

		public void NHv(long handle)
		{
			this.j.NHv(handle);
		}
	}
}
