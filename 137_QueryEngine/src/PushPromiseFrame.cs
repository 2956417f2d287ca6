/*
 * Models a frame of type 5 whose payload is a varint push id followed by an encoded field section
 * that runs to the end of the payload. WritePayload joins the two and ReadPayload splits them
 * apart again. The connection decodes GetEncodedFieldSection with its codec and keeps the result
 * as the latest push promise headers.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class PushPromiseFrame : Http3Frame
	{
		private long pushId = -1L;
		private byte[] encodedFieldSection = SessionBase.EmptyBytes;

		public PushPromiseFrame()
		{
			this.frameType = 5L;
		}

		public byte[] GetEncodedFieldSection()
		{
			return this.encodedFieldSection;
		}

		protected internal override void WritePayload()
		{
			QuicBuffer kz = new QuicBuffer();
			kz.WriteVarInt(this.pushId);
			byte[] head = kz.Q();
			// The field section carries no length prefix of its own; its end is the payload's end,
			// and ReadPayload takes the rest after the id.
			byte[] all = new byte[head.Length + this.encodedFieldSection.Length];
			System.Buffer.BlockCopy(head, 0, all, 0, head.Length);
			System.Buffer.BlockCopy(this.encodedFieldSection, 0, all, head.Length, this.encodedFieldSection.Length);
			this.AssignPayload(all);
		}

		protected internal override void ReadPayload()
		{
			QuicBuffer kz = new QuicBuffer(this.payload);
			this.pushId = kz.ReadVarInt();
			this.encodedFieldSection = kz.Wv(kz.M());
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[7];
			array[0] = "[Http3.PushPromiseFrame] Length(";
			array[1] = this.payload.Length;
			array[2] = "), PushId(";
			array[3] = this.pushId;
			array[4] = "), EncodedFieldSection(";
			array[5] = ByteStringHelper.As(this.encodedFieldSection);
			array[6] = ")";
			stringBuilder2.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
