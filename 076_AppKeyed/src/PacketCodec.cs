/*
 * Encodes and decodes a 16-byte packet header with an optional body. BuildPacket writes the marker
 * byte 83, a flags byte, a 16-bit id and three 32-bit fields (size, sequence, nonce), each with
 * its low byte first. ParseHeader reads these into a PacketHeader2, and ReadBody then fills in the
 * body when FlagHasBody is set.
 */
using System;

namespace App.Keyed
{
	internal class PacketCodec
	{
		public static bool IsSynPacket(byte[] data)
		{
			bool result = data != null && data.Length > 0 && data[0] == 83;
			return result;
		}

		public static byte[] BuildPacket(byte flags, short id, int sequence, int nonce, byte[] body, int length)
		{
			// size counts the body only when FlagHasBody is set; for example, a 100-byte body
			// gives 116, written into bytes 4 to 7.
			int size = 16;
			if (body != null && (flags & FlagHasBody) > 0L)
			{
				size += body.Length;
			}
			byte[] array = new byte[size];
			array[0] = 83;
			array[1] = flags;
			array[3] = (byte)(255 & id >> 8);
			array[2] = (byte)(255 & id);
			array[7] = (byte)(255 & size >> 24);
			array[6] = (byte)(255 & size >> 16);
			array[5] = (byte)(255 & size >> 8);
			array[4] = (byte)(255 & size);
			array[11] = (byte)(255 & sequence >> 24);
			array[10] = (byte)(255 & sequence >> 16);
			array[9] = (byte)(255 & sequence >> 8);
			array[8] = (byte)(255 & sequence);
			array[15] = (byte)(255 & nonce >> 24);
			array[14] = (byte)(255 & nonce >> 16);
			array[13] = (byte)(255 & nonce >> 8);
			array[12] = (byte)(255 & nonce);
			if (body.Length > 16)
			{
				ArrayCopier.n(body, 0, array, 16, length);
			}
			byte[] result = array;
			return result;
		}

		public static void ReadBody(PacketHeader2 header, byte[] data)
		{
			PacketReader reader = new PacketReader(data);
			try
			{
				reader.l(16);
				if ((header.flags & FlagHasBody) > 0L)
				{
					// bodyLength includes the 16 header bytes, so the body size is bodyLength
					// minus 16.
					int bodySize = (int)(header.bodyLength - 16L);
					if (data.Length >= header.bodyLength)
					{
						header.body = reader.ea(bodySize);
					}
					else
					{
						throw new ProtocolException(1, PacketMessages.BuildInvalidSizeMessage(bodySize, data.Length));
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProtocolException(1, ExceptionFormatter.u(ex));
			}
		}

		public static PacketHeader2 ParseHeader(byte[] data)
		{
			PacketReader reader = new PacketReader(data);
			PacketHeader2 result;
			try
			{
				PacketHeader2 header = new PacketHeader2();
				header.marker = (byte)reader.df();
				// A wrong first byte returns null instead of throwing, so callers must check for
				// null.
				if (header.marker != 83)
				{
					result = null;
				}
				else
				{
					header.flags = (byte)reader.df();
					header.id = (65535 & reader.dx());
					// Masking keeps only the low 32 bits, so these long fields are never negative.
					header.bodyLength = (4294967295L & reader.dw());
					header.sequence = (4294967295L & reader.dw());
					header.nonce = (4294967295L & reader.dw());
					header.salt = new byte[16];
					if (data != null && data.Length >= 16)
					{
						ArrayCopier.n(data, 0, header.salt, 0, 16);
					}
					result = header;
				}
			}
			catch (Exception ex)
			{
				throw new ProtocolException(1, ExceptionFormatter.u(ex));
			}
			return result;
		}

		public static long FlagInitial = 1L;
		public static long FlagReply = 2L;
		public static long FlagSecure = 4L;
		public static long FlagHasBody = 8L;
	}
}
