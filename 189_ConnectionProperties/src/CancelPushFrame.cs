/*
 * Models the HTTP/3 CANCEL_PUSH frame, type 3, whose payload is a single push id written and read
 * as one variable-length integer through FrameBuffer.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class CancelPushFrame : Http3Frame
	{
		/// <summary>
		/// Stays -1 when ParsePayload receives an empty payload, because DeserializePayload is then
		/// skipped.
		/// </summary>
		private long pushId = -1L;
		public CancelPushFrame()
		{
			frameType = 3L;
		}

		protected internal override void SerializePayload()
		{
			FrameBuffer iee = new FrameBuffer();
			iee.WriteVarInt(pushId);
			SetPayload(iee.F());
		}

		protected internal override void DeserializePayload()
		{
			FrameBuffer iee = new FrameBuffer(payload);
			pushId = iee.ReadVarInt();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.CancelPush] Length(" + payload.Length + "), PushId(" + pushId + ")");
			return stringBuilder.ToString();
		}
	}
}
