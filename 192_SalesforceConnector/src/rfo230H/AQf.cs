/*
 * Wraps an IRc, which must also cast to sR for the base call. It forwards gy, Hr, gw, HU, Ho and
 * Hy to the wrapped object, while Hw always returns true.
 */
namespace rfo230H
{
	internal sealed class AQf : AQW, IRc
	{
		private IRc inner;

		public AQf(IRc inner, int index) : base((sR)(object)inner, index)
		{
			this.inner = inner;
		}

		public bool gy(int index)
		{
			return this.inner.gy(index);
		}

		public int Hr()
		{
			return this.inner.Hr();
		}

		public void gw(int index)
		{
			this.inner.gw(index);
		}

		public int HU()
		{
			return this.inner.HU();
		}

		public bool Ho()
		{
			return this.inner.Ho();
		}

		public bool Hy()
		{
			return this.inner.Hy();
		}

		public bool Hw()
		{
			return true;
		}
	}
}
