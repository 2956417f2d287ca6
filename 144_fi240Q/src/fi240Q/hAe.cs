#pragma warning disable

namespace fi240Q
{
	/// <summary>
	/// Base for fixed-layout structs read straight from a shared byte array at offset K; t is the
	/// metadata version.
	/// </summary>
	internal class hAe
	{
		protected internal int K;

		protected internal byte[] l;

		protected internal int t;

		public hAe(int offset, byte[] data, int version)
		{
			this.K = offset;
			this.l = data;
			this.t = version;
		}

		public void n()
		{
			this.l = null;
		}
	}
}
