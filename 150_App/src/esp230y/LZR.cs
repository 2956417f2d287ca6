/*
 * Decodes an LZ4 frame from a source fGL and serves the result as a readable fGL. The constructor
 * reads the magic number, skipping skippable frames, and checks the frame descriptor, so a bad
 * header throws IOException at construction. Each read drains the current block stream. When that
 * stream ends, the block checksum is checked and NextBlock reads the next block header, wrapping
 * the bounded MH reader in an LZV decoder for compressed blocks. Decoded bytes feed the history
 * window unless blocks are flagged independent, and feed the content hash when enabled; the
 * content hash is verified at the zero-length end mark.
 */
using System;
using System.IO;

namespace esp230y
{
	internal class LZR : fGL, IDisposable
	{
		public LZR(fGL source)
			: base()
		{
			this.source = source;
			this.frameInfo = new MT();
			// Shared one-byte scratch buffer, also handed to every MH and LZV created in
			// NextBlock.
			this.singleByte = new byte[1];
			// Three 65536-byte units, although AppendToWindow stops at 131072 bytes; LZV receives
			// this same array together with the current offset.
			this.window = new byte[196608];
			this.ReadFrameHeader();
		}

		/// <summary>
		/// Exceptions from xJ are swallowed, so Dispose never throws while closing.
		/// </summary>
		public void Dispose()
		{
			try
			{
				this.xJ();
			}
			catch (Exception)
			{
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closes the block stream before the source, with the source in a finally block so it is
		/// closed even if the block close throws. Both fields are nulled, so a second call closes
		/// nothing.
		/// </summary>
		public override void xJ()
		{
			this.window = null;
			this.singleByte = null;
			try
			{
				if (this.blockStream != null)
				{
					this.blockStream.xJ();
					this.blockStream = null;
				}
			}
			finally
			{
				if (this.source != null)
				{
					this.source.xJ();
					this.source = null;
				}
			}
		}

		/// <summary>
		/// Returns the next byte as 0..255, or -1 at the end, by reading through If into the shared
		/// one-byte buffer.
		/// </summary>
		public override int xn()
		{
			int n;
			if (-1 != this.If(this.singleByte, 0, 1))
			{
				n = (int)(this.singleByte[0] & 0xFF);
			}
			else
			{
				n = -1;
			}
			return n;
		}

		public override int If(byte[] array, int offset, int count)
		{
			// After the frame end every call returns -1. A zero count returns 0 without touching
			// the block stream, so it never starts a new block.
			if (this.finished)
			{
				return -1;
			}
			if (count == 0)
			{
				return 0;
			}
			int read;
			// A missing or exhausted block stream triggers the advance: the finished block is
			// closed, and its stored checksum, which directly follows its data, is read before the
			// next block header.
			if (this.blockStream == null || (read = this.blockStream.If(array, offset, count)) == -1)
			{
				if (this.blockStream != null)
				{
					this.blockStream.xJ();
					this.blockStream = null;
					this.VerifyBlockChecksum();
				}
				this.NextBlock();
				if (this.finished)
				{
					return -1;
				}
				read = this.blockStream.If(array, offset, count);
			}
			// Only bytes actually returned are recorded, so a partial read adds just the bytes
			// that were read.
			if (read != -1)
			{
				if (!this.frameInfo.U.E.g)
				{
					this.AppendToWindow(array, offset, read);
				}
				if (this.frameInfo.U.E.q)
				{
					this.contentChecksum.L(array, offset, read);
				}
			}
			return read;
		}

		private void ReadFrameHeader()
		{
			this.ReadMagic();
			this.ReadDescriptor();
		}

		private void ReadMagic()
		{
			if (LZW.D(this.source, this.frameInfo.I, 0, 4) < 4)
			{
				throw new IOException("Expecting more stream data while reading frame magic number");
			}
			this.SkipSkippableFrames();
			if (!LZW.W(this.frameInfo.I, FrameMagic))
			{
				throw new IOException("Unknown LZ4 frame format header");
			}
		}

		private void ReadDescriptor()
		{
			int flags;
			if ((flags = LZW.R(this.source)) == -1)
			{
				throw new IOException("Expecting more stream data while reading 'FLG' field of frame descriptor");
			}
			// The top two bits are the version and must be 01; for example, FLG 0x80 fails and the
			// message reports version 2. Lower bits set flags: 0x20 independent blocks (no
			// window), 0x10 block checksums, 0x08 content size present, 0x04 content checksum,
			// 0x01 dictionary id, which is rejected below.
			this.frameInfo.U.s = (byte)(flags & 0xC0);
			this.frameInfo.U.E.g = ((flags & 0x20) != 0x0);
			this.frameInfo.U.E.X = ((flags & 0x10) != 0x0);
			this.frameInfo.U.E.f = ((flags & 0x8) != 0x0);
			this.frameInfo.U.E.q = ((flags & 0x4) != 0x0);
			this.frameInfo.U.E.a = ((flags & 0x2) != 0x0);
			this.frameInfo.U.E.M = ((flags & 0x1) != 0x0);
			if (0x40 != this.frameInfo.U.s)
			{
				throw new IOException("Unsupported LZ4 version " + (flags >> 6));
			}
			int blockDescriptor;
			if ((blockDescriptor = LZW.R(this.source)) == -1)
			{
				throw new IOException("Expecting more stream data while reading 'BD' field of frame descriptor");
			}
			// Bits 4..6 of BD index BlockSizes. For example, 0x70 gives index 7 and 4194304, 0x40
			// gives 65536, and indices 0 through 3 also give 65536.
			int n = (blockDescriptor & 0x70) >> 4;
			this.frameInfo.U.g = BlockSizes[n];
			byte[] contentSize = null;
			if (this.frameInfo.U.E.f)
			{
				contentSize = this.frameInfo.U.dph;
				try
				{
					if (LZW.D(this.source, contentSize, 0, contentSize.Length) < contentSize.Length)
					{
						throw new IOException("Expecting more stream data");
					}
				}
				catch (Exception t)
				{
					throw new IOException("Expecting more stream data while reading 'Content Size' field of frame descriptor", t);
				}
			}
			if (this.frameInfo.U.E.M)
			{
				throw new IOException("Unsupported the 'Dictionary ID' flag of LZ4 frame descriptor");
			}
			int headerChecksum;
			if ((headerChecksum = LZW.R(this.source)) == -1)
			{
				throw new IOException("Expecting more stream data while reading 'HC' field of frame descriptor");
			}

			// The header check hashes FLG, BD and any content-size bytes with seed 0, then
			// compares the stored byte with bits 8..15 of the hash. The hasher is reset afterwards
			// and reused for the content checksum.
			this.contentChecksum = new LZX(0);
			this.contentChecksum.G(flags);
			this.contentChecksum.G(blockDescriptor);
			this.contentChecksum.L(contentSize, 0, (contentSize != null) ? contentSize.Length : 0);
			int expected = (int)(this.contentChecksum.a() >> 8 & 255L);
			this.contentChecksum.i();
			if ((this.frameInfo.U.dpi = headerChecksum) != expected)
			{
				throw new IOException("Detected the checksum of LZ4 frame header mismatch");
			}
		}

		private void NextBlock()
		{
			// The block header is a 4-byte little-endian word. Its top bit marks a block stored
			// uncompressed, and the remaining 31 bits give its length; for example, 0x80000010 is
			// an uncompressed 16-byte block. A length of zero marks the frame end.
			long header = LZW.o(this.source, 4);
			int length = (int)(header & ~UncompressedFlag);
			if (0 == length)
			{
				this.VerifyContentChecksum();
				this.finished = true;
			}
			else
			{
				// Only the last 65536 bytes of earlier output are kept for the new block.
				if (this.windowOffset > 65536)
				{
					LLE.E(this.window, this.windowOffset - 65536, this.window, 0, 65536);
					this.windowOffset = 65536;
				}
				MH block = new MH(this.source, length, this.singleByte);
				if (this.frameInfo.U.E.X)
				{
					if (this.blockChecksum == null)
					{
						this.blockChecksum = new LZX(0);
					}
					// One hasher is shared by all blocks; VerifyBlockChecksum resets it after each
					// comparison.
					block.E(this.blockChecksum);
				}
				if ((header & UncompressedFlag) == 0x0L)
				{
					this.blockStream = new LZV(block, this.singleByte, this.window, this.windowOffset);
				}
				else
				{
					this.blockStream = block;
				}
			}
		}

		private void VerifyContentChecksum()
		{
			if (this.frameInfo.U.E.q)
			{
				// The stored content hash follows the end mark directly; the hasher is reset
				// whether or not the flag is set.
				long stored = LZW.o(this.source, 4);
				if (stored != this.contentChecksum.a())
				{
					throw new IOException("Detected the checksum of the frame content mismatch");
				}
			}
			this.contentChecksum.i();
		}

		private void VerifyBlockChecksum()
		{
			if (this.frameInfo.U.E.X)
			{
				long stored = LZW.o(this.source, 4);
				if (stored != this.blockChecksum.a())
				{
					throw new IOException("Detected the checksum of the data block mismatch");
				}
				this.blockChecksum.i();
			}
		}

		private void SkipSkippableFrames()
		{
			// The first byte is tested with a bitwise AND against the table's first byte rather
			// than for equality, while the other three must match exactly. Each skippable frame is
			// a 4-byte little-endian length followed by that many bytes, after which the next four
			// bytes are read as a new magic number.
			while ((this.frameInfo.I[0] & SkippableMagic[0]) != 0x0 && this.frameInfo.I[1] == SkippableMagic[1] && this.frameInfo.I[2] == SkippableMagic[2] && this.frameInfo.I[3] == SkippableMagic[3])
			{
				int length = (int)LZW.o(this.source, 4);
				if (LZW.T(this.source, length) != length)
				{
					throw new IOException("Expecting more stream data while skipping skippable frame");
				}
				if (LZW.D(this.source, this.frameInfo.I, 0, 4) != 4)
				{
					throw new IOException("Expecting more stream data while reading frame magic number");
				}
			}
		}

		private void AppendToWindow(byte[] array, int offset, int count)
		{
			// The window holds up to 65536 bytes of earlier blocks followed by the current block,
			// which the block decoder also writes here, so it is only slid between blocks.
			// Throws once the window would pass 131072 bytes.
			if (count > 65536 || this.windowOffset + count > 131072)
			{
				throw new IOException("Detected the block length was larger then the LZ4 WINDOWS SIZE");
			}
			LLE.E(array, offset, this.window, this.windowOffset, count);
			this.windowOffset += count;
		}

		private static long UncompressedFlag = 2147483648L;
		private static readonly byte[] FrameMagic = new byte[] {
			4,
			34,
			77,
			24
		};
		private static readonly byte[] SkippableMagic = new byte[] {
			80,
			42,
			77,
			24
		};
		private static readonly int[] BlockSizes = new int[] {
			65536,
			65536,
			65536,
			65536,
			65536,
			262144,
			1048576,
			4194304
		};

		private fGL source;
		private fGL blockStream;
		private readonly MT frameInfo;
		private byte[] singleByte;
		private byte[] window;
		private int windowOffset;
		private bool finished;
		private LZX contentChecksum;
		private LZX blockChecksum;

		public sealed class MT
		{
			public MT()
				: base()
			{
				this.I = new byte[4];
				this.U = new ME();
			}

			/// <summary>
			/// The frame's four magic-number bytes as read; they are overwritten for each skippable
			/// frame.
			/// </summary>
			public byte[] I;

			public ME U;

			public sealed class ME
			{
				public ME()
					: base()
				{
					this.E = new Mf();
					this.dph = new byte[8];
					this.X = new byte[4];
				}

				/// <summary>
				/// Version bits of FLG kept in their original position, so the only accepted value
				/// is 0x40.
				/// </summary>
				public byte s;

				public int g;

				public int dpi;

				public Mf E;

				/// <summary>
				/// Eight-byte content-size field, filled only when its flag is set.
				/// </summary>
				public byte[] dph;

				public byte[] X;

				public sealed class Mf
				{
					public Mf()
						: base()
					{
					}

					public bool g;

					public bool X;

					public bool f;

					public bool q;

					public bool a;

					public bool M;
				}
			}
		}

		/// <summary>
		/// Bounded view of the source that yields at most one block length of bytes and then -1. It
		/// adds every byte it returns to the block hasher when one is set, so the hash covers the
		/// block as stored.
		/// </summary>
		public sealed class MH : fGL
		{
			public MH(fGL source, int length, byte[] singleByte)
				: base()
			{
				this.source = source;
				this.length = length;
				this.singleByte = singleByte;
				this.position = 0;
			}

			public void E(LZX checksum)
			{
				this.checksum = checksum;
			}

			public override int xn()
			{
				int n;
				if (-1 != this.If(this.singleByte, 0, 1))
				{
					n = (int)(this.singleByte[0] & 0xFF);
				}
				else
				{
					n = -1;
				}
				return n;
			}

			public override int If(byte[] array, int offset, int count)
			{
				int remaining = this.length - this.position;
				if (remaining <= 0)
				{
					return -1;
				}
				count = Math.Min(count, remaining);
				int read = this.source.If(array, offset, count);
				if (read != -1)
				{
					this.position += read;
					if (this.checksum != null)
					{
						this.checksum.L(array, offset, read);
					}
				}
				return read;
			}

			/// <summary>
			/// Remaining block bytes, never negative.
			/// </summary>
			public override int xd()
			{
				return Math.Max(this.length - this.position, 0);
			}

			private readonly byte[] singleByte;

			private readonly fGL source;

			private readonly int length;

			private int position;

			private LZX checksum;
		}
	}
}
