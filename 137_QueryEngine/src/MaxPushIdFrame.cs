/*
 * Represents a frame of type 13 that holds one varint, set through SetMaxPushId before sending.
 * WritePayload encodes it as the payload that WriteTo writes after the type and length, and
 * ReadPayload decodes it from a parsed payload. ToString logs the length and the value.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class MaxPushIdFrame : Http3Frame
	{
		private long maxPushId = -1L;

		public MaxPushIdFrame()
		{
			this.frameType = 13L;
		}

		public void SetMaxPushId(long pushId)
		{
			this.maxPushId = pushId;
		}

		protected internal override void WritePayload()
		{
			QuicBuffer kz = new QuicBuffer();
			kz.WriteVarInt(this.maxPushId);
			this.AssignPayload(kz.Q());
		}

		protected internal override void ReadPayload()
		{
			QuicBuffer kz = new QuicBuffer(this.payload);
			this.maxPushId = kz.ReadVarInt();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[5];
			array[0] = "[Http3.MaxPushId] Length(";
			array[1] = this.payload.Length;
			array[2] = "), PushId(";
			array[3] = this.maxPushId;
			array[4] = ")";
			stringBuilder2.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
