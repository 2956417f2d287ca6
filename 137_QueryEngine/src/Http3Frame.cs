/*
 * Serves as the base for every frame type: a subclass sets frameType in its constructor and
 * overrides WritePayload and ReadPayload to move its fields into and out of payload. WriteTo calls
 * WritePayload, then writes the type as a varint and the payload with a length prefix. DecodeFrame
 * reads one type and length header from a QuicBuffer, builds the matching subclass and passes its
 * bytes to ParseFrom.
 */
using System;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal class Http3Frame
	{
		public long GetFrameType()
		{
			return this.frameType;
		}

		public void WriteTo(QuicBuffer A_1)
		{
            WritePayload();
			A_1.WriteVarInt(this.frameType);
			A_1.WriteLengthPrefixedBytes(this.payload);
		}

		/// <summary>
		/// ReadPayload runs only for a non-empty payload, so an empty frame keeps the subclass
		/// defaults.
		/// </summary>
		public void ParseFrom(byte[] A_1)
		{
			this.payload = ByteStringHelper.L(A_1);
			if (this.payload.Length > 0)
			{
				this.ReadPayload();
			}
		}

		protected internal virtual void WritePayload()
		{
		}

		protected internal virtual void ReadPayload()
		{
		}

		/// <summary>
		/// A null buffer is replaced by SessionBase.EmptyBytes instead of being stored.
		/// </summary>
		protected internal void AssignPayload(byte[] buf)
		{
			if (buf == null)
			{
				this.payload = SessionBase.EmptyBytes;
				return;
			}
			this.payload = ByteStringHelper.L(buf);
		}

		public static Http3Frame DecodeFrame(QuicBuffer buf)
		{
			// Fewer than two bytes cannot hold both a type varint and a length varint, so null is
			// returned.
			nextFrame:
			if (((IBufferCursor)buf).C() < 2)
			{
				return null;
			}
			int num = -1;
			int num2 = -1;
			int position = ((IBufferCursor)buf).W();
			Http3Frame xD = null;
			long type = -1L;
			long length = -1L;
			try
			{
				type = buf.ReadVarInt();
				length = buf.ReadVarInt();
			}
			catch (Exception)
			{
				buf.g(position);
				return null;
			}
			// For a negative length or one beyond buf.M(), g receives the start position saved
			// before the reads and null is returned, so the header is read again on a later call.
			if (length < 0L || buf.M() < length)
			{
				buf.g(position);
				return null;
			}
			// Types outside int range become -1 and take the default case. An unknown type such as
			// 33 has its length passed to Wv, the same C and F calls follow, and decoding restarts
			// at nextFrame, so unknown frames are dropped and never returned.
			num = (type >= 0L && type <= int.MaxValue) ? (int)type : -1;
			num2 = (int)length;
			switch (num)
			{
			case 0:
				xD = new DataFrame();
				break;
			case 1:
				xD = new HeadersFrame();
				break;
			case 3:
				xD = new CancelPushFrame();
				break;
			case 4:
				xD = new SettingsFrame();
				break;
			case 5:
				xD = new PushPromiseFrame();
				break;
			case 7:
				xD = new GoAwayFrame();
				break;
			case 13:
				xD = new MaxPushIdFrame();
				break;
			default:
				if (num2 > 0)
				{
					buf.Wv(num2);
				}
				buf.C(0, ((IBufferCursor)buf).W());
				buf.F();
				goto nextFrame;
			}
			xD.ParseFrom(buf.Wv(num2));
			buf.C(0, ((IBufferCursor)buf).W());
			buf.F();
			return xD;
		}

		protected internal long frameType = 0L;
		protected internal byte[] payload = SessionBase.EmptyBytes;
	}
}
