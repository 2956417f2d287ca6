/*
 * Writer that forwards its buffer to output.y and calls clz.o() whenever 4096 or more bytes have
 * collected; Rk always returns null.
 */
namespace rno150J
{
	internal sealed class pWq : pWG
	{
		private XMM output;

		public pWq(XMM output)
		{
			this.output = output;
		}

		public override byte[] Rk(byte sequence)
		{
			byte[] result = null;
			return result;
		}

		public override void RM(byte[] data)
		{
			base.RM(data);
			if (this.clz.X() >= 4096L)
			{
				this.output.y(this.clz.m());
				this.clz.o();
			}
		}
	}
}
