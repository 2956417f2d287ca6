/*
 * Reads and writes a content type string followed by one of four payloads. On decode the payload
 * is chosen by exact match of the type against four PKCS #7 content type identifiers. On encode it
 * is the first payload field that is not null.
 */
namespace rys250J
{
	internal sealed class ContentInfo
	{

		public void Decode(eLX reader)
		{
			reader.eD();
			ContentType = reader.eu();
			reader.W(160);
			if (ContentType.Equals("1.2.840.113549.1.7.1"))
			{
				// Under tag 36 the content comes as several pieces, each fed to a buffer whose
				// result becomes Data; otherwise one value is read.
				if (reader.ex() && reader.N() == 36)
				{
					XYc buffer = new XYc();
					reader.W(36);
					while (reader.ex())
					{
						buffer.W(reader.eN());
					}
					reader.ee();
					Data = buffer.s();
				}
				else
				{
					Data = reader.eN();
				}
			}
			else if (ContentType.Equals("1.2.840.113549.1.7.2"))
			{
				SignedData = new enr();
				SignedData.e(reader);
			}
			else if (ContentType.Equals("1.2.840.113549.1.7.3"))
			{
				EnvelopedData = new enc();
				EnvelopedData.e(reader);
			}
			else if (ContentType.Equals("1.2.840.113549.1.7.6"))
			{
				EncryptedData = new eni();
				EncryptedData.e(reader);
			}
			else
			{
				throw new htc(446, "Unsupported ContentInfo.contentType " + ContentType);
			}
			reader.ee();
			reader.ec();
		}

		public void Encode(eLP writer)
		{
			writer.M();
			writer.DN(ContentType);
			writer.P(160);
			// The fields are checked in this order, so if several are set only the first non-null
			// one is written.
			if (Data != null)
			{
				writer.M(Data);
			}
			else if (SignedData != null)
			{
				SignedData.V(writer);
			}
			else if (EnvelopedData != null)
			{
				EnvelopedData.V(writer);
			}
			else if (EncryptedData != null)
			{
				EncryptedData.V(writer);
			}
			else
			{
				throw new htc(445, "SignedData must be specified.");
			}
			writer.l();
			writer.T();
		}

		public string ContentType = "";

		public byte[] Data = null;

		public enr SignedData = null;

		public enc EnvelopedData = null;

		public eni EncryptedData = null;
	}
}
