/*
 * Nmx passes each call to the object in H; sRR first flushes any nonzero static kaa before
 * forwarding its item.
 */
namespace ruo240C
{
	internal sealed class Nmx : NmE, NmW
	{
		public void sRV(bool value)
		{
			this.H.sRV(value);
		}

		public void sRM(bool value)
		{
			this.H.sRM(value);
		}

		public override void ssa()
		{
			base.ssa();
			this.H.ssa();
		}

		public void sRR(NmF item)
		{
			// A nonzero kaa goes to jzy.j, kah.v and H.sRF, then H.t runs; resetting kaa to zero
			// keeps later sRR calls from repeating this.
			bool flag2 = Nmx.kaa != 0L;
			if (flag2)
			{
				jzy.j(Nmx.kaa);
				kah.v(Nmx.kaa);
				this.H.sRF(Nmx.kaa);
				this.H.t();
				Nmx.kaa = 0L;
			}
			this.H.sRR(item);
		}

		public void lB(byte[] buffer, int offset, int count)
		{
			this.H.lB(buffer, offset, count);
		}

		public void Zg(int value)
		{
			this.H.Zg(value);
		}

		public void sRg(int value)
		{
			this.H.sRg(value);
		}

		public void sRg()
		{
			this.H.sRg();
		}

		public void sRV()
		{
			this.H.sRV();
		}

		public void sRN(string text)
		{
			this.H.sRN(text);
		}

		public void sRF(long value)
		{
			this.H.sRF(value);
		}
	}
}
