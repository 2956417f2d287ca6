/*
 * Wraps the HTTP/3 HEADERS frame, type 1, whose payload is a QPACK-encoded field section kept as
 * opaque bytes. SendHeaders fills it, and HandleFrame passes it to the field codec for decoding.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class HeadersFrame : Http3Frame
	{
		public HeadersFrame()
		{
			base.frameType = 1L;
		}

		public byte[] GetEncodedFieldSection()
		{
			byte[] result = payload;
			return result;
		}

		public void SetEncodedFieldSection(byte[] a)
		{
			SetPayload(a);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.Headers] Length(" + payload.Length + "), EncodedFieldSection(" + StringUtil.kQ(payload) + ")");
			return stringBuilder.ToString();
		}
	}
}
