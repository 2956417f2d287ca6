/*
 * Decodes an authentication request. The first four bytes give a type code, and for some codes the
 * rest of the packet is kept as data. The boolean methods each test for one code value.
 */
namespace frp200W
{
	internal sealed class Jby : JbI
	{
		private int authType;

		private byte[] authData;

		public override JbP UX()
		{
			JbP result = Jbx.D;
			return result;
		}

		public byte[] V()
		{
			byte[] result = this.authData;
			return result;
		}

		protected internal override byte[] Oy(byte[] packet, Jcx connection)
		{
			this.authType = JJG.s(packet, 0);
			if (this.n())
			{
				// Type 4 keeps exactly the two bytes at offsets 4 and 5.
				this.authData = new byte[2];
				this.authData[0] = packet[4];
				this.authData[1] = packet[5];
			}
			else if (this.w() || this.j() || this.m() || this.F() || this.e() || this.u())
			{
				// These types keep every byte after the first four; for example, a 12-byte packet
				// gives 8 bytes. Any other type leaves authData null, so V returns null.
				this.authData = new byte[packet.Length - 4];
				int target = 0;
				int source = 4;
				while (target < this.authData.Length)
				{
					this.authData[target++] = packet[source++];
				}
			}
			return packet;
		}

		public bool c()
		{
			bool result = this.authType == 0;
			return result;
		}

		public bool K()
		{
			bool result = this.authType == 3;
			return result;
		}

		public bool n()
		{
			bool result = this.authType == 4;
			return result;
		}

		public bool w()
		{
			bool result = this.authType == 5;
			return result;
		}

		public bool j()
		{
			bool result = this.authType == 10;
			return result;
		}

		public bool m()
		{
			bool result = this.authType == 11;
			return result;
		}

		public bool F()
		{
			bool result = this.authType == 12;
			return result;
		}

		public bool e()
		{
			bool result = this.authType == 7;
			return result;
		}

		public bool u()
		{
			bool result = this.authType == 8;
			return result;
		}
	}
}
