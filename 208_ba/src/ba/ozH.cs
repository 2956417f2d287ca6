/*
 * Buffers written bytes and passes them through an ICryptoTransform into the wrapped oBQ. Ov and
 * Fu fill the buffer, and a full buffer is sent with TransformBlock before more bytes are taken.
 * HM sends what is left with TransformFinalBlock, then calls HM on the inner oBQ. HP does the same
 * and then calls HP on the inner oBQ.
 */
using System;
using System.Security.Cryptography;
namespace ba
{
	internal sealed class ozH : oBQ
	{
		private oBQ inner = null;
		private ICryptoTransform transform = null;
		private byte[] buffer = null;
		private int count = 0;
		public ozH(oBQ b, ICryptoTransform d)
		{
			this.inner = b;
			this.transform = d;
			this.buffer = new byte[oiF.j(d) * 10000];
		}
		public override void HM()
		{
			this.g(true);
			this.inner.HM();
		}
		public override void Fu(int b)
		{
			bool flag = this.count < this.buffer.Length;
			if (!flag)
			{
				this.g(false);
			}
			this.buffer[this.count++] = (byte)b;
		}
		public override void Fu(byte[] b)
		{
			this.Ov(b, 0, b.Length);
		}
		/// <summary>
		/// Copies in chunks that fit the free space, flushing when full; e.g. 25000 bytes into an
		/// empty 20000-byte buffer copies 20000, flushes, then copies 5000.
		/// </summary>
		public override void Ov(byte[] b, int d, int h)
		{
			int num = 0;
			while (num < h)
			{
				bool flag = this.count < this.buffer.Length;
				if (!flag)
				{
					this.g(false);
				}
				int num2 = System.Math.Min(h - num, this.buffer.Length - this.count);
				GEH.m(b, d + num, this.buffer, this.count, num2);
				num += num2;
				this.count += num2;
			}
		}
		public void g(bool b)
		{
			bool flag = this.count == 0;
			if (!flag)
			{
				try
				{
					// A full buffer mid-stream uses TransformBlock so the transform can go on; a
					// partial buffer or a final call ends it with TransformFinalBlock.
					bool flag2 = this.count != this.buffer.Length || b;
					if (flag2)
					{
						this.inner.Fu(this.transform.TransformFinalBlock(this.buffer, 0, this.count));
					}
					else
					{
						byte[] array = new byte[oiF.f(this.transform) * 10000];
						int h = this.transform.TransformBlock(this.buffer, 0, this.count, array, 0);
						this.inner.Ov(array, 0, h);
					}
				}
				catch (Exception ex)
				{
					// Any failure is rethrown as GGM with code 2801.
					throw new GGM(2801, "Error Encrypting data: " + GGM.p(ex));
				}
				// Skipped when the transform throws, so the buffered bytes stay.
				this.count = 0;
			}
		}
		public override void HP()
		{
			// The last block is written before the inner oBQ gets HP.
			this.HM();
			this.inner.HP();
		}
	}
}
