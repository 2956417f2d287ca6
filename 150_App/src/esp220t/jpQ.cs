/*
 * Decompresses one LZ4 frame from a boA stream and exposes the result as a boA itself. The
 * constructor reads the magic number, skipping any skippable frames, then reads the frame
 * descriptor and checks its header checksum. Each read drains the current block stream. When that
 * stream ends, bT closes it, verifies the optional block checksum and opens the next block through
 * NextBlock, which reads the block header and returns either a raw length-limited hu or a jpX
 * decoder that shares the window. When the descriptor enables them, output is appended to the
 * window and fed to the content checksum, and a zero block size ends the frame.
 */
using System;
namespace esp220t
{
		internal class jpQ : boA, System.IDisposable
		{
			/// <summary>
			/// ReadMagicNumber fills P and ReadFrameDescriptor fills n, whose y holds one bool per
			/// descriptor flag bit.
			/// </summary>
			public sealed class hN
			{
				public byte[] P = new byte[4];

				public hN.hM n = new hN.hM();

				public sealed class hM
				{
					public byte T;

					public int dvb;

					public int r;

					public hN.hM.hX y = new hN.hM.hX();

					public byte[] C = new byte[8];

					public byte[] x = new byte[4];

					public sealed class hX
					{
						public bool W;

						public bool I;

						public bool C;

						public bool n;

						public bool v;

						public bool E;
					}
				}
			}

			private boA input;

			private boA blockStream;

			private readonly jpQ.hN frameInfo = new jpQ.hN();

			private byte[] singleByte;

			private byte[] window;

			private int windowPosition;

			private bool finished = false;

			private jpi contentChecksum;

			private jpi blockChecksum;

			/// <summary>
			/// Top bit of the 4-byte block header; when it is set the block is stored uncompressed,
			/// and the other 31 bits give the block size.
			/// </summary>
			private static long UncompressedFlag = 2147483648L;

			private static byte[] FrameMagic = new byte[]
			{
				4,
				34,
				77,
				24
			};

			private static byte[] SkippableFrameMagic = new byte[]
			{
				80,
				42,
				77,
				24
			};

			/// <summary>
			/// Indexed by bits 4 to 6 of the BD byte: 0x70 gives index 7 and 4194304 bytes, and
			/// indexes 0 to 3 map to 65536 like index 4.
			/// </summary>
			private static int[] BlockSizes = new int[]
			{
				65536,
				65536,
				65536,
				65536,
				65536,
				262144,
				1048576,
				4194304
			};

			public jpQ(boA source)
			{
				this.input = source;
				this.singleByte = new byte[1];
				// The window holds up to 64 KiB of earlier output so dependent blocks can refer
				// back to it; NextBlock slides it back to the last 65536 bytes before each block.
				this.window = new byte[196608];
				this.ReadFrameHeader();
			}

			public void Dispose()
			{
				try
				{
					this.AR();
				}
				catch (System.Exception)
				{
				}
				System.GC.SuppressFinalize(this);
			}

			/// <summary>
			/// The input is closed in the finally block, so it is released even when closing the
			/// block stream throws.
			/// </summary>
			public override void AR()
			{
				this.window = null;
				this.singleByte = null;
				try
				{
					if (this.blockStream != null)
					{
						this.blockStream.AR();
						this.blockStream = null;
					}
				}
				finally
				{
					if (this.input != null)
					{
						this.input.AR();
						this.input = null;
					}
				}
			}

			public override int Ap()
			{
				int result;
				if (-1 != this.bT(this.singleByte, 0, 1))
				{
					result = (int)this.singleByte[0] & 255;
				}
				else
				{
					result = -1;
				}
				return result;
			}

			public override int bT(byte[] buffer, int offset, int count)
			{
				if (this.finished)
				{
					int result = -1;
					return result;
				}
				if (count == 0)
				{
					int result = 0;
					return result;
				}
				int read;
				// A missing or exhausted block stream triggers a switch: the old block is closed,
				// its checksum is verified, and then the next block is opened. A block checksum
				// mismatch therefore surfaces on the read that follows the block's last byte.
				if (this.blockStream == null || -1 == (read = this.blockStream.bT(buffer, offset, count)))
				{
					if (this.blockStream != null)
					{
						this.blockStream.AR();
						this.blockStream = null;
						this.VerifyBlockChecksum();
					}
					this.NextBlock();
					if (this.finished)
					{
						int result = -1;
						return result;
					}
					read = this.blockStream.bT(buffer, offset, count);
				}
				// Output goes into the window only when flag W is clear, and into the content
				// checksum only when flag n is set, so both see every byte delivered to the
				// caller, in order.
				if (read != -1)
				{
					if (!this.frameInfo.n.y.W)
					{
						this.AppendToWindow(buffer, offset, read);
					}
					if (this.frameInfo.n.y.n)
					{
						this.contentChecksum.V(buffer, offset, read);
					}
				}
				return read;
			}

			private void ReadFrameHeader()
			{
				this.ReadMagicNumber();
				this.ReadFrameDescriptor();
			}

			private void ReadMagicNumber()
			{
				// Fewer than four bytes throws. Skippable frames are skipped next, and only the
				// magic that follows them is compared with FrameMagic.
				int read = jpN.U(this.input, this.frameInfo.P, 0, 4);
				if (read < 4)
				{
					throw new System.IO.IOException("Expecting more stream data while reading frame magic number");
				}
				this.SkipSkippableFrames();
				if (!jpN.U(this.frameInfo.P, jpQ.FrameMagic))
				{
					throw new System.IO.IOException("Unknown LZ4 frame format header");
				}
			}

			private void ReadFrameDescriptor()
			{
				int flags = jpN.c(this.input);
				if (flags == -1)
				{
					throw new System.IO.IOException("Expecting more stream data while reading 'FLG' field of frame descriptor");
				}
				// The top two FLG bits are kept as the version and must equal 64, binary 01 in
				// those bits; each remaining bit becomes one bool in y.
				this.frameInfo.n.T = (byte)(flags & 192);
				this.frameInfo.n.y.W = ((flags & 32) != 0);
				this.frameInfo.n.y.I = ((flags & 16) != 0);
				this.frameInfo.n.y.C = ((flags & 8) != 0);
				this.frameInfo.n.y.n = ((flags & 4) != 0);
				this.frameInfo.n.y.v = ((flags & 2) != 0);
				this.frameInfo.n.y.E = ((flags & 1) != 0);
				if (64 != this.frameInfo.n.T)
				{
					throw new System.IO.IOException("Unsupported LZ4 version " + (flags >> 6));
				}
				int blockDescriptor = jpN.c(this.input);
				if (blockDescriptor == -1)
				{
					throw new System.IO.IOException("Expecting more stream data while reading 'BD' field of frame descriptor");
				}
				int blockSizeIndex = (blockDescriptor & 112) >> 4;
				this.frameInfo.n.dvb = jpQ.BlockSizes[blockSizeIndex];
				byte[] contentSize = null;
				// With the content-size flag set, exactly eight bytes follow and are kept in n.C;
				// a short read throws, wrapped with a message that names the field.
				if (this.frameInfo.n.y.C)
				{
					contentSize = this.frameInfo.n.C;
					try
					{
						int read = jpN.U(this.input, contentSize, 0, contentSize.Length);
						if (read < contentSize.Length)
						{
							throw new System.IO.IOException("Expecting more stream data");
						}
					}
					catch (System.Exception ex)
					{
						throw new System.IO.IOException("Expecting more stream data while reading 'Content Size' field of frame descriptor", ex);
					}
				}
				if (this.frameInfo.n.y.E)
				{
					throw new System.IO.IOException("Unsupported the 'Dictionary ID' flag of LZ4 frame descriptor");
				}
				int headerChecksum = jpN.c(this.input);
				if (headerChecksum == -1)
				{
					throw new System.IO.IOException("Expecting more stream data while reading 'HC' field of frame descriptor");
				}
				// The header checksum covers FLG, BD and any content-size bytes, and the expected
				// HC byte is bits 8 to 15 of the result. l() is called before the same object is
				// reused for the frame content.
				this.contentChecksum = new jpi(0);
				this.contentChecksum.a(flags);
				this.contentChecksum.a(blockDescriptor);
				this.contentChecksum.V(contentSize, 0, (contentSize == null) ? 0 : contentSize.Length);
				int expectedChecksum = (int)(this.contentChecksum.S() >> 8 & 255L);
				this.contentChecksum.l();
				if ((this.frameInfo.n.r = headerChecksum) != expectedChecksum)
				{
					throw new System.IO.IOException("Detected the checksum of LZ4 frame header mismatch");
				}
			}

			private void NextBlock()
			{
				// Block headers are 4-byte little-endian values: 0x80000010 yields a 16-byte
				// uncompressed block, while 0x00000010 yields a 16-byte compressed one.
				long header = jpN.F(this.input, 4);
				int blockSize = (int)(header & ~jpQ.UncompressedFlag);
				// Size zero is the end mark. The content checksum, if present, follows it, and
				// every later read returns -1.
				if (blockSize == 0)
				{
					this.VerifyContentChecksum();
					this.finished = true;
					return;
				}
				// Only the last 64 KiB of earlier output is kept for the new block.
				if (this.windowPosition > 65536)
				{
					// For example, with windowPosition 100000, bytes 34464 to 99999 move to the
					// front and the next block starts writing at 65536.
					System.Array.Copy(this.window, this.windowPosition - 65536, this.window, 0, 65536);
					this.windowPosition = 65536;
				}
				// The block shares singleByte with this reader and yields only blockSize bytes of
				// input before returning -1.
				jpQ.hu block = new jpQ.hu(this.input, blockSize, this.singleByte);
				// One block checksum object is created on first use and reused for every block;
				// VerifyBlockChecksum calls l() on it after each comparison.
				if (this.frameInfo.n.y.I)
				{
					if (this.blockChecksum == null)
					{
						this.blockChecksum = new jpi(0);
					}
					block.B(this.blockChecksum);
				}
				if ((header & jpQ.UncompressedFlag) == 0L)
				{
					this.blockStream = new jpX(block, this.singleByte, this.window, this.windowPosition);
					return;
				}
				this.blockStream = block;
			}

			private void VerifyContentChecksum()
			{
				if (this.frameInfo.n.y.n)
				{
					// The 4-byte trailing checksum is read only when flag n is set, but l() runs
					// either way.
					long actual = jpN.F(this.input, 4);
					long expected = this.contentChecksum.S();
					if (actual != expected)
					{
						throw new System.IO.IOException("Detected the checksum of the frame content mismatch");
					}
				}
				this.contentChecksum.l();
			}

			private void VerifyBlockChecksum()
			{
				if (this.frameInfo.n.y.I)
				{
					long actual = jpN.F(this.input, 4);
					long expected = this.blockChecksum.S();
					if (actual != expected)
					{
						throw new System.IO.IOException("Detected the checksum of the data block mismatch");
					}
					this.blockChecksum.l();
				}
			}

			private void SkipSkippableFrames()
			{
				// Each pass reads a 4-byte little-endian frame size, skips that many bytes and
				// reads the next four bytes as a new magic, throwing if the skip or the read comes
				// up short.
				while ((this.frameInfo.P[0] & jpQ.SkippableFrameMagic[0]) != 0 && this.frameInfo.P[1] == jpQ.SkippableFrameMagic[1] && this.frameInfo.P[2] == jpQ.SkippableFrameMagic[2] && this.frameInfo.P[3] == jpQ.SkippableFrameMagic[3])
				{
					int frameSize = (int)jpN.F(this.input, 4);
					int skipped = jpN.B(this.input, frameSize);
					if (skipped != frameSize)
					{
						throw new System.IO.IOException("Expecting more stream data while skipping skippable frame");
					}
					int read = jpN.U(this.input, this.frameInfo.P, 0, 4);
					if (read != 4)
					{
						throw new System.IO.IOException("Expecting more stream data while reading frame magic number");
					}
				}
			}

			private void AppendToWindow(byte[] buffer, int offset, int count)
			{
				// The window holds up to 64 KiB of earlier blocks followed by the current block,
				// which the block decoder also writes here, so it is only slid between blocks.
				// An append past 131072 bytes throws.
				if ((count > 65536) || (this.windowPosition + count > 131072))
				{
					throw new System.IO.IOException("Detected the block length was larger then the LZ4 WINDOWS SIZE");
				}
				bNp.J(buffer, offset, this.window, this.windowPosition, count);
				this.windowPosition += count;
			}

			/// <summary>
			/// Limits reads from the input to blockSize bytes, and feeds every byte read into the
			/// block checksum when one is attached through B.
			/// </summary>
			public sealed class hu : boA
			{
				private readonly byte[] singleByte;

				private readonly boA input;

				private readonly int blockSize;

				private int position;

				private jpi checksum;

				public hu(boA source, int size, byte[] oneByteBuffer)
				{
					this.input = source;
					this.blockSize = size;
					this.singleByte = oneByteBuffer;
					this.position = 0;
				}

				public void B(jpi blockChecksum)
				{
					this.checksum = blockChecksum;
				}

				public override int Ap()
				{
					int result;
					if (-1 != this.bT(this.singleByte, 0, 1))
					{
						result = ((int)this.singleByte[0] & 255);
					}
					else
					{
						result = -1;
					}
					return result;
				}

				public override int bT(byte[] buffer, int offset, int count)
				{
					int remaining = this.blockSize - this.position;
					int result;
					if (remaining <= 0)
					{
						result = -1;
					}
					else
					{
						// Requests are clipped to what is left of the block; with 10 bytes left, a
						// 4096-byte request asks the input for at most 10.
						count = System.Math.Min(count, remaining);
						int read = this.input.bT(buffer, offset, count);
						if (read != -1)
						{
							this.position += read;
							if (this.checksum != null)
							{
								this.checksum.V(buffer, offset, read);
							}
						}
						result = read;
					}
					return result;
				}

				public override int AD()
				{
					return System.Math.Max(this.blockSize - this.position, 0);
				}
			}
		}
}
