/*
 * INTEGER element whose content is decoded into a 32-bit signed int.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	internal class Asn1Integer : Asn1Object
	{
		internal int Value;

		public Asn1Integer()
		{
			Tag = 2;
		}

		public override void Encode(Asn1Validator e)
		{
			e.b(Value, Tag);
		}

		protected internal override void OnDecoded()
		{
			int e;
			// More than four content bytes cannot fit in an int, so such content is rejected.
			if (ContentLength > 4)
			{
				throw new PgpException(446, "Error decoding.");
			}
			// Seeding with all ones when the top bit is set sign-extends the result. For example,
			// content FF 7F gives -1<<8|0xFF = -1, then -1<<8|0x7F = -129.
			Value = (Content[0] & 0x80) != 0 ? -1 : 0;
			for (e = 0; e < ContentLength; e++)
			{
				Value = Value << 8 | Content[e] & 0xff;
			}
		}
	}
}
