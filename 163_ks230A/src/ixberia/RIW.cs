/*
 * Writes four sub-parts into a scratch buffer in fixed order and then passes the buffer's result
 * to the target. Reads them back in the same order, stopping at the first part whose D flag is
 * unset.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace ixberia
{
	internal sealed class RIW : dTq
	{
		internal RsK T = new RsK();

		internal RsV c = new RsV();

		internal RGq i = new RGq();

		internal Rsd s = new Rsd();

		public RIW()
		{
			fso = 48;
			// The fourth part gets its own fso value, separate from the container's 48.
			this.s.fso = 160;
		}

		public override void MV(dTF target)
		{
			dTF buffer = new dTF();
			T.MV(buffer);
			c.MV(buffer);
			i.MV(buffer);
			this.s.MV(buffer);
			buffer.K(fso);
			target.GU(buffer.Gt());
		}

		protected internal override int Xg(byte[] data, int offset)
		{
			offset = T.XR(data, offset);
			if (T.D)
			{
				offset = c.XR(data, offset);
				if (c.D)
				{
					offset = i.XR(data, offset);
					if (i.D)
					{
						offset = this.s.XR(data, offset);
						if (this.s.D)
						{
							// Reached only when all four parts parsed with D set; otherwise the
							// offset after the last attempted part is returned.
							offset = x(data, offset);
						}
					}
				}
			}
			return offset;
		}
	}
}
