/*
 * Result of hAA.KJ: a message together with the absolute offset and length of its body in the same
 * buffer.
 */
#pragma warning disable

namespace fi240Q
{
	internal class heC
	{
		private int bodyOffset;

		private int bodyLength;

		private heh message;

		public heC(heh header, int offset, int length)
		{
			this.bodyOffset = offset;
			this.bodyLength = length;
			this.message = header;
		}

		public heh n()
		{
			return this.message;
		}

		public int B()
		{
			return this.bodyOffset;
		}

		public int F()
		{
			return this.bodyLength;
		}
	}
}
