/*
 * Builds and parses packets made of a fixed 16-byte header and an optional payload. F writes the
 * header low byte first: byte 0 is the marker C, byte 1 the flags, bytes 2-3 the command, 4-7 the
 * total length, 8-11 the connection id and 12-15 the request id. i reads those fields back into a
 * pWF, and r then fills that pWF's payload from the same packet, so i must run before r. Flag bit
 * p (8) marks a payload as present.
 */
using System;

namespace rno150J
{
	internal class pWA
	{
		public static short C = 83;

		public static short S = 16;

		public static long l = 1L;

		public static long f = 2L;

		public static long D = 4L;

		public static long p = 8L;

		/// <summary>
		/// True only for a non-empty array whose first byte equals the marker C.
		/// </summary>
		public static bool c(byte[] packet)
		{
			bool result = packet != null && packet.Length > 0 && packet[0] == pWA.C;
			return result;
		}

		public static byte[] F(byte flags, short command, int connectionId, int requestId, byte[] payload, int payloadLength)
		{
			// The length field covers header plus payload, e.g. a 10-byte payload with flag 8 set
			// gives 16 + 10 = 26; without flag 8 the payload is dropped and the length stays 16.
			int length = (int)pWA.S;
			bool hasPayload = payload != null && ((long)flags & pWA.p) > 0L;
			if (hasPayload)
			{
				length += payload.Length;
			}
			byte[] array = new byte[length];
			array[0] = (byte)pWA.C;
			array[1] = flags;
			// Each multi-byte field is stored low byte first, so command 0x0102 puts 0x02 at index
			// 2 and 0x01 at index 3.
			array[3] = (byte)(255 & command >> 8);
			array[2] = (byte)(255 & command);
			array[7] = (byte)(255 & length >> 24);
			array[6] = (byte)(255 & length >> 16);
			array[5] = (byte)(255 & length >> 8);
			array[4] = (byte)(255 & length);
			array[11] = (byte)(255 & connectionId >> 24);
			array[10] = (byte)(255 & connectionId >> 16);
			array[9] = (byte)(255 & connectionId >> 8);
			array[8] = (byte)(255 & connectionId);
			array[15] = (byte)(255 & requestId >> 24);
			array[14] = (byte)(255 & requestId >> 16);
			array[13] = (byte)(255 & requestId >> 8);
			array[12] = (byte)(255 & requestId);
			// payloadLength bytes are copied when the payload is present, so it must fit both the
			// payload and the allocated array.
			if (hasPayload)
			{
				XAY.T(payload, 0, array, (int)pWA.S, payloadLength);
			}
			byte[] result = array;
			return result;
		}

		/// <summary>
		/// Reads the payload after the header when flag 8 is set; a packet shorter than the
		/// declared length throws ProtocolException code 1.
		/// </summary>
		public static void r(pWF header, byte[] packet)
		{
			pXC reader = new pXC(packet);
			try
			{
				// Skips the 16 header bytes so the next read starts at the payload.
				reader.o((int)pWA.S);
				bool hasPayload = ((long)header.i & pWA.p) > 0L;
				if (hasPayload)
				{
					// The payload length is the declared total minus the header, e.g. y = 26 gives
					// 10 bytes.
					int length = (int)(header.y - pWA.S);
					bool complete = packet.Length >= header.y;
					if (!complete)
					{
						throw new ProtocolException(1, PacketMessages.p(length, packet.Length));
					}
					header.cma = reader.T(length);
				}
			}
			catch (System.Exception ex)
			{
				// Every failure inside the try, including the size check above, is rethrown as
				// code 1 with a message taken from XTv.c.
				throw new ProtocolException(1, XTv.c(ex));
			}
		}

		/// <summary>
		/// Returns null when the first byte is not the marker C; otherwise reads the fields in the
		/// order F writes them.
		/// </summary>
		public static pWF i(byte[] packet)
		{
			pXC reader = new pXC(packet);
			pWF result;
			try
			{
				pWF header = new pWF();
				header.H = (byte)reader.o();
				bool invalid = header.H != pWA.C;
				if (invalid)
				{
					result = null;
				}
				else
				{
					header.i = (byte)reader.o();
					// The masks keep the low 16 or 32 bits as non-negative values, so a 32-bit
					// read of -1 becomes 4294967295.
					header.t = (65535 & reader.i());
					header.y = (4294967295L & reader.N());
					header.N = (4294967295L & reader.N());
					header.D = (4294967295L & reader.N());
					header.b = new byte[16];
					// b holds a raw copy of the first 16 bytes and stays all zeros when the packet
					// is shorter.
					bool hasHeader = packet != null && packet.Length >= 16;
					if (hasHeader)
					{
						XAY.T(packet, 0, header.b, 0, 16);
					}
					result = header;
				}
			}
			catch (System.Exception ex)
			{
				throw new ProtocolException(1, XTv.c(ex));
			}
			return result;
		}
	}
}
