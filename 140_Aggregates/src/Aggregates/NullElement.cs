/*
 * Matches ASN.1 NULL: written through nQ, and on decode accepted only when f is 0.
 */
namespace Aggregates
{
	internal sealed class NullElement : Asn1Element
	{
		public NullElement()
		{
			k = 5;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.nQ(k);
		}

		protected internal override int DecodeContent(byte[] stream, int offset)
		{
			int num;
			// There are no content bytes, so the offset comes back unchanged.
			bool num2 = this.f == 0;
			if (!num2)
			{
				throw new Asn1Exception(446, "Error decoding: malformed NULL.");
			}
			num = offset;
			return num;
		}
	}
}
