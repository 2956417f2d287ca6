/*
 * Encodes an SPNEGO init message from a list of mechanism type entries and an optional mechanism
 * token. Each part is wrapped in tag-and-length layers with NyU's helpers, working from the inside
 * out. The outermost layer puts NyU.p before the body. Only encoding is supported, since ao always
 * throws.
 */
namespace dmp230t
{
	internal class NyL : NyU
	{
		private byte[][] mechTypes;

		private byte[] mechToken;

		public NyL()
		{
		}

		public NyL(byte[][] mechTypes, byte[] mechToken)
		{
			this.mechTypes = mechTypes;
			this.mechToken = mechToken;
		}

		public override byte[] io()
		{
			NWx writer = new NWm();
			byte[] typesField = this.BuildMechTypes();
			byte[] tokenField = this.BuildMechToken();
			writer.YG(48);
			bool flag = tokenField != null;
			if (flag)
			{
				// The length includes the token field only when a token was given.
				this.D(writer, typesField.Length + tokenField.Length);
			}
			else
			{
				this.D(writer, typesField.Length);
			}
			writer.af(typesField);
			flag = (tokenField != null);
			if (flag)
			{
				writer.af(tokenField);
			}
			byte[] body = writer.iN();
			NWx writer2 = new NWm();
			writer2.YG(160);
			this.D(writer2, body.Length);
			writer2.af(body);
			body = writer2.iN();
			NWx writer3 = new NWm();
			writer3.YG(96);
			// This length counts NyU.p and the body together, because both follow the tag.
			this.D(writer3, NyU.p.Length + body.Length);
			writer3.af(NyU.p);
			writer3.af(body);
			byte[] result = writer3.iN();
			return result;
		}

		public override void ao(byte[] data)
		{
			throw new AN("SPNEGO", "unMarshal init message is not supported.");
		}

		private byte[] BuildMechTypes()
		{
			NWx writer = new NWm();
			byte[][] array = this.mechTypes;
			for (int i = 0; i < array.Length; i++)
			{
				byte[] value = array[i];
				// Entries are written as given, so each must already carry its own tag and length.
				writer.af(value);
			}
			byte[] body = writer.iN();
			NWx writer2 = new NWm();
			writer2.YG(48);
			this.D(writer2, body.Length);
			writer2.af(body);
			body = writer2.iN();
			NWx writer3 = new NWm();
			writer3.YG(160);
			this.D(writer3, body.Length);
			writer3.af(body);
			byte[] result = writer3.iN();
			return result;
		}

		private byte[] BuildMechToken()
		{
			// Without a token the field is left out entirely rather than written empty.
			bool flag = this.mechToken != null;
			byte[] result;
			if (flag)
			{
				NWx writer = new NWm();
				writer.YG(162);
				byte[] octetString = this.x(this.mechToken);
				this.D(writer, octetString.Length);
				writer.af(octetString);
				result = writer.iN();
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
