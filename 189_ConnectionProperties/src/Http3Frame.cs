/*
 * Base type for HTTP/3 frames. Subclasses set frameType and convert their fields to payload bytes
 * and back. WriteTo emits type, length and payload, and ParseFrame takes one complete, known frame
 * off a FrameBuffer.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
	internal class Http3Frame
	{
		public long GetFrameType()
		{
			long result = frameType;
			return result;
		}

		public void WriteTo(FrameBuffer a)
		{
			// SerializePayload runs first, so frames built from fields, such as SETTINGS, refresh
			// payload before its length is written.
			SerializePayload();
			a.WriteVarInt(frameType);
			a.WriteLengthPrefixed(payload);
		}

		public void ParsePayload(byte[] a)
		{
			payload = StringUtil.p(a);
			// An empty payload skips DeserializePayload, so subclass fields keep their constructor
			// defaults.
			if (payload.Length > 0)
			{
				DeserializePayload();
			}
		}

		protected internal virtual void SerializePayload()
		{
		}

		protected internal virtual void DeserializePayload()
		{
		}

		protected internal void SetPayload(byte[] a)
		{
			if (a == null)
			{
				payload = EmptyBytes.f;
				return;
			}
			payload = StringUtil.p(a);
		}

		public static Http3Frame ParseFrame(FrameBuffer a)
		{
			while (true)
			{
				// Fewer than 2 bytes cannot hold a type and a length, so null tells the caller to
				// wait for more data.
				if (a.N() < 2)
				{
					return null;
				}
				long num = -1L;
				long length = -1L;
				int num3 = a.Q();
				Http3Frame frame = null;
				try
				{
					num = a.ReadVarInt();
					length = a.ReadVarInt();
				}
				catch (Exception)
				{
					a.u(num3);
					return null;
				}
				// A length that is negative or above int.MaxValue throws, and OnStreamData catches
				// and reports it. A valid length beyond the bytes present returns null instead.
				if (length < 0L || length > int.MaxValue)
				{
					throw new InvalidDataException("Invalid HTTP/3 frame length: " + length);
				}
				int num2 = (int)length;
				if (a.D() < num2)
				{
					a.u(num3);
					return null;
				}
				switch (num)
				{
				case 0:
					frame = new DataFrame();
					break;
				case 1:
					frame = new HeadersFrame();
					break;
				case 3:
					frame = new CancelPushFrame();
					break;
				case 4:
					frame = new SettingsFrame();
					break;
				case 5:
					frame = new PushPromiseFrame();
					break;
				case 7:
					frame = new GoAwayFrame();
					break;
				case 13:
					frame = new MaxPushIdFrame();
					break;
				default:
					// Unknown types have their payload skipped, and the loop moves on to the next
					// frame.
					if (num2 > 0)
					{
						a.TC(num2);
					}
					a.bx(0, a.Q());
					a.m();
					continue;
				}
				frame.ParsePayload(a.TC(num2));
				a.bx(0, a.Q());
				a.m();
				return frame;
			}
		}

		protected internal long frameType = 0L;

		protected internal byte[] payload = EmptyBytes.f;
	}
}
