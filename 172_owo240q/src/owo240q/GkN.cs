/*
 * Nests a GkG with Gus and NvY members: sZ writes v, ihp and ihq in order into a scratch Nvz
 * before G and output.D, and nZ reads them back in that order.
 */
using System.Security.Cryptography;
namespace owo240q
{
	internal sealed class GkN : Nva
	{
		internal GkG v = new GkG();
		internal Gus ihp = new Gus();
		internal NvY ihq = new NvY();
		public GkN()
		{
			this.B = 48;
		}
		public override void sZ(Nvz output)
		{
			Nvz nvz = new Nvz();
			this.v.sZ(nvz);
			this.ihp.sZ(nvz);
			this.ihq.sZ(nvz);
			nvz.G(this.B);
			output.D(nvz.wY());
		}
		protected internal override int nZ(byte[] data, int offset)
		{
			offset = this.v.np(data, offset);
			int result;
			if (!this.v.o)
			{
				result = offset;
			}
			else
			{
				offset = this.ihp.np(data, offset);
				if (!this.ihp.o)
				{
					result = offset;
				}
				else
				{
					offset = this.ihq.np(data, offset);
					if (!this.ihq.o)
					{
						result = offset;
					}
					else
					{
						// J runs only once v, ihp and ihq all leave o true.
						offset = this.J(data, offset);
						result = offset;
					}
				}
			}
			return result;
		}
	}
}
