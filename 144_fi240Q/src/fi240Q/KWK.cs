/*
 * Forwards each call to the object held in o, except that MJR also runs the base MJR first and MbS
 * first processes a nonzero kse.
 */
namespace fi240Q
{
	internal sealed class KWK : KWO, KWI
	{
		public void MbV(bool value)
		{
			this.o.MbV(value);
		}

		public void MbR(bool value)
		{
			this.o.MbR(value);
		}

		public override void MJR()
		{
			base.MJR();
			this.o.MJR();
		}

		public void MbS(KWB state)
		{
			// A zero kse skips this block; resetting kse to zero afterwards keeps a repeated MbS
			// call from passing the same value to ksd, C and o again.
			bool flag = this.kse != 0L;
			if (flag)
			{
				this.ksd.j(this.kse);
				this.C.MEH(this.kse);
				this.o.MbG(this.kse);
				this.o.D();
				this.kse = 0L;
			}
			this.o.MbS(state);
		}

		public void EY(byte[] buffer, int offset, int count)
		{
			this.o.EY(buffer, offset, count);
		}

		public void MMY(int value)
		{
			this.o.MMY(value);
		}

		public void MbY(int value)
		{
			this.o.MbY(value);
		}

		public void MXq()
		{
			this.o.MXq();
		}

		public void MXW()
		{
			this.o.MXW();
		}

		public void MbO(string value)
		{
			this.o.MbO(value);
		}

		public void MbG(long handle)
		{
			this.o.MbG(handle);
		}
	}
}
