/*
 * Wraps a frame of type 0 whose payload is carried as it is. SetPayload stores bytes through
 * AssignPayload and GetPayload returns the stored array. With no WritePayload override, WriteTo
 * sends exactly those bytes, and ToString renders them for logs.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class DataFrame : Http3Frame
	{
		public DataFrame()
		{
			this.frameType = 0L;
		}

		public byte[] GetPayload()
		{
			return this.payload;
		}

		public void SetPayload(byte[] buf)
		{
			AssignPayload(buf);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[5];
			array[0] = "[Http3.Data] Length(";
			array[1] = this.payload.Length;
			array[2] = "), Payload(";
			array[3] = ByteStringHelper.As(this.payload);
			array[4] = ")";
			stringBuilder2.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
