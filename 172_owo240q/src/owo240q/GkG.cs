/*
 * Encodes and decodes four members in one fixed order: sZ writes v, ihr, u and h into a scratch
 * Nvz, calls G with B, and passes wY's result to output.D; nZ reads them from data in that order,
 * then calls J.
 */
using System.Security.Cryptography;
namespace owo240q
{
	internal sealed class GkG : Nva
	{
		internal Guh v = new Guh();
		internal Guk ihr = new Guk();
		internal Gpa u = new Gpa();
		internal Guf h = new Guf();
		public GkG()
		{
			this.B = 48;
			this.h.B = 160;
		}
		public override void sZ(Nvz output)
		{
			Nvz nvz = new Nvz();
			this.v.sZ(nvz);
			this.ihr.sZ(nvz);
			this.u.sZ(nvz);
			this.h.sZ(nvz);
			nvz.G(this.B);
			output.D(nvz.wY());
		}
		protected internal override int nZ(byte[] data, int offset)
		{
			offset = this.v.np(data, offset);
			int result;
			// If np leaves o false, the offset reached is returned, and the later members and J
			// are skipped.
			if (!this.v.o)
			{
				result = offset;
			}
			else
			{
				offset = this.ihr.np(data, offset);
				if (!this.ihr.o)
				{
					result = offset;
				}
				else
				{
					offset = this.u.np(data, offset);
					if (!this.u.o)
					{
						result = offset;
					}
					else
					{
						offset = this.h.np(data, offset);
						if (!this.h.o)
						{
							result = offset;
						}
						else
						{
							offset = this.J(data, offset);
							result = offset;
						}
					}
				}
			}
			return result;
		}
	}
}
