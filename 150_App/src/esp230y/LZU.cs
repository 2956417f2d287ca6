/*
 * Implements LoN by forwarding each member to one sDf channel; Aq reports whether the channel's f
 * count is positive.
 */
namespace esp230y
{
	internal class LZU : LoN
	{
		public override void Az()
		{
			this.channel.D();
		}

		public override void pm()
		{
			this.channel.M();
		}

		public override void xK(int size)
		{
			this.channel.i(size);
		}

		public override int pS()
		{
			return this.channel.f();
		}

		public override bool Aq()
		{
			return this.channel.f() > 0;
		}

		public override void xz(int size)
		{
			// A fresh array of size bytes is allocated on every call and is not kept after
			// channel.S returns.
			byte[] data = new byte[size];
			this.channel.S(data, size);
		}

		public override int Ip(byte[] buffer, int offset, int count)
		{
			return this.channel.E(buffer, offset, count);
		}

		private sDf channel;
	}
}
