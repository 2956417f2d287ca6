/*
 * Models the HTTP/3 SETTINGS frame, type 4, as identifier and value pairs. OpenConnection sends
 * one with the local QPACK limits, and HandleFrame gives a received frame's values to the
 * connection and its field codec.
 */
using System.Text;

namespace ConnectionProperties
{
	internal sealed class SettingsFrame : Http3Frame
	{
		/// <summary>
		/// -1 means unset, so SerializePayload leaves out identifier 6. A received frame without
		/// identifier 6 keeps -1.
		/// </summary>
		private long maxFieldSectionSize = -1L;
		private long qpackMaxTableCapacity = 0L;
		/// <summary>
		/// The default of 10 applies to frames built locally; a received frame that omits setting 7 reads as 0.
		/// </summary>
		private long qpackBlockedStreams = 10L;
		public SettingsFrame()
		{
			base.frameType = 4L;
		}

		public long GetMaxFieldSectionSize()
		{
			long result = maxFieldSectionSize;
			return result;
		}

		public long GetQpackMaxTableCapacity()
		{
			long result = qpackMaxTableCapacity;
			return result;
		}

		public void SetQpackMaxTableCapacity(long qpackMaxTableCapacity)
		{
			this.qpackMaxTableCapacity = qpackMaxTableCapacity;
		}

		public long GetQpackBlockedStreams()
		{
			long result = qpackBlockedStreams;
			return result;
		}

		public void SetQpackBlockedStreams(long qpackBlockedStreams)
		{
			this.qpackBlockedStreams = qpackBlockedStreams;
		}

		protected internal override void SerializePayload()
		{
			FrameBuffer iee = new FrameBuffer();
			// Only set or positive values are written. With the 1048576 capacity and 10 blocked
			// streams from OpenConnection, the payload holds pairs 1 and 7 but no 6.
			if (maxFieldSectionSize >= 0L)
			{
				iee.WriteVarInt(6L);
				iee.WriteVarInt(maxFieldSectionSize);
			}
			if (qpackMaxTableCapacity > 0L)
			{
				iee.WriteVarInt(1L);
				iee.WriteVarInt(qpackMaxTableCapacity);
			}
			if (qpackBlockedStreams > 0L)
			{
				iee.WriteVarInt(7L);
				iee.WriteVarInt(qpackBlockedStreams);
			}
			SetPayload(iee.F());
		}

		protected internal override void DeserializePayload()
		{
			FrameBuffer iee = new FrameBuffer(payload);
			// An empty received payload never reaches this line, so that frame reports 10 rather
			// than 0.
			qpackBlockedStreams = 0L;
			while (iee.D() > 0)
			{
				long num = iee.ReadVarInt();
				if (num == 6)
				{
					maxFieldSectionSize = iee.ReadVarInt();
				}
				else if (num == 1)
				{
					qpackMaxTableCapacity = iee.ReadVarInt();
				}
				else if (num == 7)
				{
					qpackBlockedStreams = iee.ReadVarInt();
				}
				else
				{
					// The value of an unknown identifier is read and dropped so the next pair
					// stays aligned.
					iee.ReadVarInt();
				}
			}
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[Http3.Settings] Length(" + payload.Length + "), MaxFieldSectionSize(" + maxFieldSectionSize + "), ");
			stringBuilder.Append("QPackMaxTableCapacity(" + qpackMaxTableCapacity + "), QPackMaxBlockedStreams(" + qpackBlockedStreams + ")");
			return stringBuilder.ToString();
		}
	}
}
