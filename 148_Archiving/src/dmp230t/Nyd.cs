/*
 * Encodes and decodes an SPNEGO response that holds a negotiation state and a response token. io
 * writes a fixed state field and the token field inside two tag-and-length layers. ao reads the
 * same layout back, taking fields by tag and skipping unknown ones by their length.
 */
namespace dmp230t
{
	internal class Nyd : NyU
	{
		private int negState;

		private byte[] responseToken;

		public Nyd()
		{
		}

		public Nyd(int negState, byte[] responseToken)
		{
			this.negState = negState;
			this.responseToken = responseToken;
		}

		public override byte[] io()
		{
			byte[] stateField = this.BuildNegState();
			byte[] tokenField = this.BuildResponseToken();
			NWx writer = new NWm();
			writer.YG(48);
			this.D(writer, stateField.Length + tokenField.Length);
			writer.af(stateField);
			writer.af(tokenField);
			NWx writer2 = new NWm();
			byte[] body = writer.iN();
			writer2.YG(161);
			this.D(writer2, body.Length);
			writer2.af(body);
			byte[] result = writer2.iN();
			return result;
		}

		public override void ao(byte[] data)
		{
			NWy reader = new NWg(data);
			// The first two tag-and-length pairs belong to the outer layers and are read only to
			// move past them.
			reader.oR();
			this.D(reader);
			reader.oR();
			this.D(reader);
			while (reader.of())
			{
				int tag = reader.oR();
				int length = this.D(reader);
				bool flag = tag == 160;
				if (flag)
				{
					// Mirrors BuildNegState: after this field's own tag and length, the next two
					// bytes (10, 1) are skipped and the following byte is the state.
					reader.ad(2);
					this.negState = reader.oR();
				}
				else
				{
					flag = (tag == 162);
					if (flag)
					{
						reader.oR();
						int tokenLength = this.D(reader);
						this.responseToken = reader.aR(tokenLength);
					}
					else
					{
						reader.ad(length);
					}
				}
			}
		}

		public int D()
		{
			int result = this.negState;
			return result;
		}

		public byte[] x()
		{
			byte[] result = this.responseToken;
			return result;
		}

		private byte[] BuildNegState()
		{
			byte[] result = new byte[]
			{
				160,
				3,
				10,
				1,
				0
			};
			// Only the low eight bits of negState fit, so 258 is written as 2.
			result[4] = (byte)this.negState;
			return result;
		}

		private byte[] BuildResponseToken()
		{
			NWx writer = new NWm();
			byte[] octetString = this.x(this.responseToken);
			writer.YG(162);
			this.D(writer, octetString.Length);
			writer.af(octetString);
			byte[] result = writer.iN();
			return result;
		}
	}
}
