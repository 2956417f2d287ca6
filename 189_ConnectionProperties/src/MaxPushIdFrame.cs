/*
 * Models the HTTP/3 MAX_PUSH_ID frame, type 13, whose payload is one variable-length integer.
 * OpenConnection sends one on the control stream right after SETTINGS.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class MaxPushIdFrame : Http3Frame
	{
		private long maxPushId = -1L;
		public MaxPushIdFrame()
		{
			frameType = 13L;
		}

		/// <summary>
		/// OpenConnection passes 2147483647, the default value returned by GetMaxFieldSectionSize.
		/// </summary>
		public void SetMaxPushId(long maxPushId)
		{
			this.maxPushId = maxPushId;
		}

		protected internal override void SerializePayload()
		{
			FrameBuffer iee = new FrameBuffer();
			iee.WriteVarInt(maxPushId);
			SetPayload(iee.F());
		}

		protected internal override void DeserializePayload()
		{
			FrameBuffer iee = new FrameBuffer(payload);
			maxPushId = iee.ReadVarInt();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.MaxPushId] Length(" + payload.Length + "), PushId(" + maxPushId + ")");
			return stringBuilder.ToString();
		}
	}
}
