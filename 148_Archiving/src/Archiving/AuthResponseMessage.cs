/*
 * Carries a state value and a response token. Encode writes them as a 160 state item and a 162
 * token item inside a 48 sequence, all wrapped in a 161 item. Decode walks a received buffer: it
 * skips two leading headers and then dispatches on each item's tag, skipping any tag it does not
 * know. The two getters return whatever the constructor set or Decode read.
 */
namespace Archiving
{
	internal class AuthResponseMessage : AsnMessage
	{
		private int state;

		private byte[] responseToken;

		public AuthResponseMessage()
		{
		}

		public AuthResponseMessage(int a, byte[] c)
		{
            this.state = a;
            responseToken = c;
        }

		public override byte[] Encode()
		{
			byte[] fv = this.EncodeState();
			byte[] fz = this.EncodeToken();
			BufferWriter wME = new TokenWriter();
			wME.vm(48);
			this.WriteLength(wME, (int)fv.Length + (int)fz.Length);
			wME.vQ(fv);
			wME.vQ(fz);
			BufferWriter wME1 = new TokenWriter();
			byte[] numArray = wME.FW();
			wME1.vm(161);
			this.WriteLength(wME1, (int)numArray.Length);
			wME1.vQ(numArray);
			byte[] numArray1 = wME1.FW();
			return numArray1;
		}

		public override void Decode(byte[] a)
		{
			// The first two tag reads and ReadLength calls step over the outer wrapper and the
			// sequence header. Their values are not checked.
			IPacketReader wMT = new PacketReader(a);
			wMT.aB();
			this.ReadLength(wMT);
			wMT.aB();
			this.ReadLength(wMT);
			while (wMT.aS())
			{
				int num = wMT.aB();
				int num1 = this.ReadLength(wMT);
				bool num2 = num != 160;
				if (!num2)
				{
					// This matches the layout EncodeState writes, which is 160, 3, 10, 1 and then
					// the state. After the tag and the length, vC(2) passes the 10 and the 1, so
					// aB lands on the state.
					wMT.vC(2);
					this.state = wMT.aB();
				}
				else
				{
					bool num3 = num != 162;
					if (!num3)
					{
						// Inside the 162 item the inner tag is skipped and the inner length
						// decides how many values form the token.
						wMT.aB();
						int num4 = this.ReadLength(wMT);
						this.responseToken = wMT.vE(num4);
					}
					else
					{
						// An unrecognised item is skipped by its declared length, so the loop
						// stays aligned on the next tag.
						wMT.vC(num1);
					}
				}
			}
		}

		public int GetProtocolVersion()
		{
			int num = this.state;
			return num;
		}

		public byte[] GetAuthData()
		{
			byte[] numArray = this.responseToken;
			return numArray;
		}

		private byte[] EncodeState()
		{
			byte[] numArray;
			// A fixed five-value template whose last entry is replaced by the state. The byte cast
			// keeps only the low eight bits, so a state of 256 is written as 0.
			byte[] numArray1 = new byte[] { 160, 3, 10, 1, 0 };
			numArray1[4] = (byte)this.state;
			numArray = numArray1;
			return numArray;
		}

		/// <summary>
		/// Needs responseToken to be non-null, because WrapOctets reads its Length.
		/// </summary>
		private byte[] EncodeToken()
		{
			BufferWriter wME = new TokenWriter();
			byte[] numArray = this.WrapOctets(this.responseToken);
			wME.vm(162);
			this.WriteLength(wME, (int)numArray.Length);
			wME.vQ(numArray);
			byte[] numArray1 = wME.FW();
			return numArray1;
		}
	}
}
