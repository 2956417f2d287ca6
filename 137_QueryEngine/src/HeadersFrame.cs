/*
 * Holds a frame of type 1 whose payload is an already encoded field section.
 * SetEncodedFieldSection stores it. GetFrameType hides the base method of the same name and
 * returns those payload bytes rather than the numeric type, which is how the connection gets the
 * section to decode.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class HeadersFrame : Http3Frame
	{
		public HeadersFrame()
		{
			this.frameType = 1L;
		}

		public new byte[] GetFrameType()
		{
			return this.payload;
		}

		public void SetEncodedFieldSection(byte[] buf)
		{
			AssignPayload(buf);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[5];
			array[0] = "[Http3.Headers] Length(";
			array[1] = this.payload.Length;
			array[2] = "), EncodedFieldSection(";
			array[3] = ByteStringHelper.As(this.payload);
			array[4] = ")";
			stringBuilder2.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
