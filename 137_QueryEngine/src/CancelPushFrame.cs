/*
 * Represents a frame of type 3 whose payload is a single varint push id. WritePayload encodes the
 * id before Http3Frame.WriteTo adds the type and length prefix, and ReadPayload decodes it after
 * ParseFrom stores a non-empty payload. ToString shows the length and id for frame logs.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class CancelPushFrame : Http3Frame
	{
		private long pushId = -1L;

		public CancelPushFrame()
		{
			this.frameType = 3L;
		}

		protected internal override void WritePayload()
		{
			QuicBuffer kz = new QuicBuffer();
			kz.WriteVarInt(this.pushId);
			this.AssignPayload(kz.Q());
		}

		protected internal override void ReadPayload()
		{
			QuicBuffer kz = new QuicBuffer(this.payload);
			this.pushId = kz.ReadVarInt();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[5];
			array[0] = "[Http3.CancelPush] Length(";
			array[1] = this.payload.Length;
			array[2] = "), PushId(";
			array[3] = this.pushId;
			array[4] = ")";
			stringBuilder2.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
