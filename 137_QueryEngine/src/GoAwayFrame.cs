/*
 * Models a frame of type 7 that carries one varint, kept in streamId. WritePayload turns that
 * value into the payload that Http3Frame.WriteTo writes after the type and length, and ReadPayload
 * reads it back from a parsed payload. The field stays -1 until a payload is read.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class GoAwayFrame : Http3Frame
	{
		private long streamId = -1L;

		public GoAwayFrame()
		{
			this.frameType = 7L;
		}

		protected internal override void WritePayload()
		{
			QuicBuffer kz = new QuicBuffer();
			kz.WriteVarInt(this.streamId);
			this.AssignPayload(kz.Q());
		}

		protected internal override void ReadPayload()
		{
			QuicBuffer kz = new QuicBuffer(this.payload);
			this.streamId = kz.ReadVarInt();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[5];
			array[0] = "[Http3.Goaway] Length(";
			array[1] = this.payload.Length;
			array[2] = "), PushId/StreamId(";
			array[3] = this.streamId;
			array[4] = ")";
			stringBuilder2.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
