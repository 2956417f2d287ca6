/*
 * Decodes a chunked stream. ReadChunk parses one chunk header, a type byte plus a 3-byte
 * little-endian length, and appends that chunk's verified data to decoded. Read serves bytes from
 * decoded and pulls in chunks until it holds enough or source.Zs() reports none. Compressed chunks
 * go through a fresh LzDecoder over an in-memory source, and both data chunk types are checked
 * against a masked checksum stored in their first four bytes.
 */
using System.IO;

namespace ConnectionProperties
{
	internal sealed class SnappyFrameDecoder : ByteStream
	{
		private bool ownsSource;

		private ByteStream source;

		private ByteBuffer2 decoded;

		public override int ReadByte()
		{
			throw new EdiException("not implemented read()");
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] data;
			int available;
			int result;
			bool needMore = decoded.V() < count && source.Zs() > 0;
			while (needMore)
			{
				ReadChunk();
				needMore = decoded.V() < count && source.Zs() > 0;
			}
			data = decoded.t();
			// When count covers everything in decoded, all of it goes out and decoded.y() is
			// called; otherwise count bytes go out and decoded.a(0, count) is called.
			bool partial = count < decoded.V();
			if (!partial)
			{
				available = decoded.V();
				ArrayUtil.xL(data, 0, buffer, offset, available);
				decoded.y();
				result = available;
			}
			else
			{
				ArrayUtil.xL(data, 0, buffer, offset, count);
				decoded.a(0, count);
				result = count;
			}
			return result;
		}

		public override void Close()
		{
			bool keepOpen = !ownsSource;
			if (!keepOpen)
			{
				try
				{
					source.Close();
				}
				catch (System.IO.IOException ex)
				{
					throw new EdiException(ex);
				}
			}
		}

		private void ReadChunk()
		{
			int chunkType = source.ReadByte();
			byte[] lengthBytes = new byte[3];
			ReadFully(lengthBytes);
			// For example, length bytes 16, 0, 1 give 16 + 65536 = 65552.
			int length = lengthBytes[0] & 255;
			length |= (lengthBytes[1] & 255) << 8;
			length |= (lengthBytes[2] & 255) << 16;
			byte[] crcBytes;
			long expectedCrc;
			byte[] compressed;
			MemoryInputSource input;
			LzDecoder decoder;
			long size;
			byte[] data;
			int dataLength;
			Crc32Calculator2 crc;
			long checksum;
			long masked;
			// Types 255 and 128 to 254 pass their length to source.cZ, type 0 is compressed data,
			// type 1 is stored data, and types 2 to 127 throw. Other values, such as -1, fall
			// through without effect.
			bool other = !(chunkType == 255);
			if (!other)
			{
				source.cZ(length);
			}
			else
			{
				other = !(chunkType == 0);
				if (!other)
				{
					crcBytes = new byte[4];
					ReadFully(crcBytes);
					expectedCrc = crcBytes[0] & 255L;
					expectedCrc |= (crcBytes[1] & 255L) << 8;
					expectedCrc |= (crcBytes[2] & 255L) << 16;
					expectedCrc |= (crcBytes[3] & 255L) << 24;
					// The length includes the four checksum bytes, so anything shorter is
					// malformed.
					if (length < crcBytes.Length)
					{
						throw new EdiException("Snappy format error, chunk too short");
					}
					compressed = new byte[length - crcBytes.Length];
					ReadFully(compressed);
					input = new MemoryInputSource(compressed);
					decoder = new LzDecoder(input);
					decoder.ReadUncompressedSize();
					size = decoder.GetUncompressedSize();
					// Caps the allocation below at 65536 bytes per chunk.
					if (size < 0L || size > MaxUncompressedChunkLength)
					{
						throw new EdiException("Snappy format error, invalid uncompressed length");
					}
					data = new byte[(int)(size & 4294967295L)];
					dataLength = decoder.hO(data);
					crc = new Crc32Calculator2();
					// The checksum covers the uncompressed bytes, not the compressed ones.
					crc.t(data, 0, dataLength);
					checksum = crc.YsR();
					masked = ComputeMaskedCrc(checksum);
					bool matches = masked == expectedCrc;
					if (!matches)
					{
						throw new EdiException("CRC failed.");
					}
					decoded.V(data, 0, dataLength);
				}
				else
				{
					other = !(chunkType == 1);
					if (!other)
					{
						crcBytes = new byte[4];
						ReadFully(crcBytes);
						expectedCrc = crcBytes[0] & 255L;
						expectedCrc |= (crcBytes[1] & 255L) << 8;
						expectedCrc |= (crcBytes[2] & 255L) << 16;
						expectedCrc |= (crcBytes[3] & 255L) << 24;
						if (length < crcBytes.Length)
						{
							throw new EdiException("Snappy format error, chunk too short");
						}
						data = new byte[length - crcBytes.Length];
						ReadFully(data);
						crc = new Crc32Calculator2();
						crc.t(data, 0, data.Length);
						checksum = crc.YsR();
						masked = ComputeMaskedCrc(checksum);
						bool matches = masked == expectedCrc;
						if (!matches)
						{
							throw new EdiException("CRC failed.");
						}
						decoded.m(data);
					}
					else
					{
						bool notSkippable = chunkType < 128 || chunkType > 254;
						if (!notSkippable)
						{
							source.cZ(length);
						}
						else
						{
							bool notReserved = chunkType < 2 || chunkType > 127;
							if (!notReserved)
							{
								throw new EdiException("Snappy format error, unskippable block");
							}
						}
					}
				}
			}
		}

		public long ComputeMaskedCrc(long crc)
		{
			// A 32-bit right rotation by 15 plus a fixed constant, all modulo 2^32.
			long value = crc & 4294967295L;
			long delta = 2726488792L;
			long masked = (value >> 15 | value << 17 & 4294967295L) + delta & 4294967295L;
			return masked;
		}

		private void ReadFully(byte[] target)
		{
			int offset = 0;
			int remaining = target.Length;
			while (remaining > 0)
			{
				// Short reads are repeated, and a read that returns zero or fewer bytes throws
				// "stream end".
				int read = source.Read(target, offset, remaining);
				bool gotData = read > 0;
				if (!gotData)
				{
					throw new EdiException("stream end");
				}
				offset += read;
				remaining -= read;
			}
		}

		private const long MaxUncompressedChunkLength = 65536L;

		/// <summary>
		/// ReadChunk parses this as a type-255 chunk of length 6, so the six bytes after its header
		/// go to source.cZ.
		/// </summary>
		public static byte[] StreamIdentifier = new byte[]
		{
			255,
			6,
			0,
			0,
			115,
			78,
			97,
			80,
			112,
			89
		};
	}
}
