/*
 * Models the HTTP/3 GOAWAY frame, type 7, whose payload is one variable-length integer holding a
 * stream or push id. HandleFrame receives it but takes no action on it.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class GoAwayFrame : Http3Frame
	{
		/// <summary>
		/// Keeps -1 when an empty payload skips DeserializePayload.
		/// </summary>
		private long streamId = -1L;
		public GoAwayFrame()
		{
			frameType = 7L;
		}

		protected internal override void SerializePayload()
		{
			FrameBuffer iee = new FrameBuffer();
			iee.WriteVarInt(streamId);
			SetPayload(iee.F());
		}

		protected internal override void DeserializePayload()
		{
			FrameBuffer iee = new FrameBuffer(payload);
			streamId = iee.ReadVarInt();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.Goaway] Length(" + payload.Length + "), PushId/StreamId(" + streamId + ")");
			return stringBuilder.ToString();
		}
	}
}
