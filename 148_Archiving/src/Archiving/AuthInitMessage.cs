/*
 * Builds an outgoing initial message and offers no way to read one, since Decode always throws.
 * The mechanism list and the optional token are each wrapped in their own tagged item. They are
 * joined under a 48 tag, wrapped in a 160 item, and finally written after HeaderOid inside a 96
 * item. Each layer's length is computed from the already finished bytes of the layer inside it, so
 * the layers are built from the inside out.
 */
namespace Archiving
{
	internal class AuthInitMessage : AsnMessage
	{
		/// <summary>
		/// Must be non-null before Encode runs, because EncodeMechanismList iterates it without a
		/// check. The parameterless constructor leaves it null.
		/// </summary>
		private byte[][] mechanisms;

		/// <summary>
		/// Optional. When it is null the 162 token item is left out entirely.
		/// </summary>
		private byte[] token;

		public AuthInitMessage()
		{
		}

		public AuthInitMessage(byte[][] a, byte[] c)
		{
			this.mechanisms = a;
			this.token = c;
		}

		public override byte[] Encode()
		{
			byte[] numArray;
			BufferWriter wME = new TokenWriter();
			byte[] numArray1 = this.EncodeMechanismList();
			byte[] numArray2 = this.EncodeMechanismToken();
			wME.vm(48);
			// The sequence length has to match exactly what is written after it, so a missing
			// token adds nothing to the length.
			bool num = numArray2 == null;
			if (num)
			{
				this.WriteLength(wME, (int)numArray1.Length);
			}
			else
			{
				this.WriteLength(wME, (int)numArray1.Length + (int)numArray2.Length);
			}
			wME.vQ(numArray1);
			bool flag = numArray2 == null;
			if (!flag)
			{
				wME.vQ(numArray2);
			}
			byte[] numArray3 = wME.FW();
			BufferWriter wME1 = new TokenWriter();
			wME1.vm(160);
			this.WriteLength(wME1, (int)numArray3.Length);
			wME1.vQ(numArray3);
			numArray3 = wME1.FW();
			BufferWriter wME2 = new TokenWriter();
			wME2.vm(96);
			// The 96 item's length counts both HeaderOid and the wrapped body, because both are
			// written inside it.
			this.WriteLength(wME2, (int)AsnMessage.HeaderOid.Length + (int)numArray3.Length);
			wME2.vQ(AsnMessage.HeaderOid);
			wME2.vQ(numArray3);
			numArray = wME2.FW();
			return numArray;
		}

		public override void Decode(byte[] a)
		{
			throw ExceptionFactory.CreateDefaultError(new ErrorReport(65539, "unMarshal init message is not supported."));
		}

		/// <summary>
		/// Writes the mechanisms in array order, then wraps them twice. For example, entries of 11
		/// and 12 bytes give a 23-byte body, which becomes 25 bytes after the 48 wrap and 27 bytes
		/// after the 160 wrap.
		/// </summary>
		private byte[] EncodeMechanismList()
		{
			byte[] numArray;
			BufferWriter wME = new TokenWriter();
			byte[][] byteArrayArray = this.mechanisms;
			int num = 0;
			while (num < (int)byteArrayArray.Length)
			{
				byte[] numArray1 = byteArrayArray[num];
				wME.vQ(numArray1);
				num++;
			}
			byte[] numArray2 = wME.FW();
			BufferWriter wME1 = new TokenWriter();
			wME1.vm(48);
			this.WriteLength(wME1, (int)numArray2.Length);
			wME1.vQ(numArray2);
			numArray2 = wME1.FW();
			BufferWriter wME2 = new TokenWriter();
			wME2.vm(160);
			this.WriteLength(wME2, (int)numArray2.Length);
			wME2.vQ(numArray2);
			numArray = wME2.FW();
			return numArray;
		}

		/// <summary>
		/// Returns null when there is no token, which tells Encode to skip it. Otherwise the token
		/// is passed through WrapOctets and then prefixed with tag 162 and the wrapped length.
		/// </summary>
		private byte[] EncodeMechanismToken()
		{
			byte[] numArray;
			bool y = this.token != null;
			if (!y)
			{
				numArray = null;
			}
			else
			{
				BufferWriter wME = new TokenWriter();
				wME.vm(162);
				byte[] numArray1 = this.WrapOctets(this.token);
				this.WriteLength(wME, (int)numArray1.Length);
				wME.vQ(numArray1);
				numArray = wME.FW();
			}
			return numArray;
		}
	}
}
