/*
 * Base for readers of fixed-layout entries: an offset K into byte array l, plus a version t that
 * picks the layout.
 */
#pragma warning disable

namespace fi240Q
{
	internal class BufferHolder
	{
		protected internal int K;

		protected internal byte[] l;

		protected internal int t;

		public BufferHolder(int offset, byte[] data, int version)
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
