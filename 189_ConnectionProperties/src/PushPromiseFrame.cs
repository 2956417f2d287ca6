/*
 * Models the HTTP/3 PUSH_PROMISE frame, type 5, whose payload is a push id followed by a QPACK
 * field section. HandleFrame decodes that section into the connection's shared push-promise header
 * list.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class PushPromiseFrame : Http3Frame
	{
		private long pushId = -1L;
		private byte[] encodedFieldSection = EmptyBytes.f;
		public PushPromiseFrame()
		{
			frameType = 5L;
		}

		public byte[] GetFieldSection()
		{
			byte[] result = encodedFieldSection;
			return result;
		}

		protected internal override void SerializePayload()
		{
			FrameBuffer iee = new FrameBuffer();
			iee.WriteVarInt(pushId);
			// The field section follows the push id without a length prefix, as
			// DeserializePayload reads it.
			byte[] head = iee.F();
			byte[] all = new byte[head.Length + encodedFieldSection.Length];
			System.Buffer.BlockCopy(head, 0, all, 0, head.Length);
			System.Buffer.BlockCopy(encodedFieldSection, 0, all, head.Length, encodedFieldSection.Length);
			SetPayload(all);
		}

		protected internal override void DeserializePayload()
		{
			FrameBuffer iee = new FrameBuffer(payload);
			pushId = iee.ReadVarInt();
			// Everything after the push id is the field section, with no stored length. For
			// example, a push id followed by 30 bytes yields a 30-byte section.
			encodedFieldSection = iee.TC(iee.D());
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.PushPromiseFrame] Length(" + payload.Length + "), PushId(" + pushId + "), ");
			stringBuilder.Append("EncodedFieldSection(" + StringUtil.kQ(encodedFieldSection) + ")");
			return stringBuilder.ToString();
		}
	}
}
