/*
 * Derives a tag of tagLength bytes from a password and an input slice by filling a large table of
 * 1024-byte blocks and mixing them over several passes. DeriveKey first hashes every parameter and
 * input into an initial hash and expands that into the first two blocks of each lane. It then
 * fills the rest slice by slice, compressing each new block with FillBlock from its predecessor
 * and an earlier block chosen pseudo-randomly. The choice is driven either by the previous block's
 * contents or by counter-based address blocks, depending on variant. The last blocks of all lanes
 * are XORed and hashed down to the tag. The setters only store values, and DeriveKey reads but
 * never changes them.
 */
using System;
using System.Data.Common;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Net.Sockets;

namespace QueryRewriting
{
	internal sealed class MemoryHardHash
	{
		/// <summary>
		/// 0 makes every reference data-dependent. 2 uses address blocks for the first half of the
		/// first pass and data-dependent references after that. Any other value uses address blocks
		/// throughout. The value is also hashed into the initial hash and written into each address
		/// input block.
		/// </summary>
		public void SetVariant(int value)
		{
			this.variant = value;
		}

		public void SetPasses(int value)
		{
			this.passes = value;
		}

		/// <summary>
		/// Counted in 1024-byte blocks and rounded down to a multiple of 4 * parallelism. Example:
		/// 1000 with parallelism 3 gives segment 83, lane 332 and 996 blocks. A value below 4 *
		/// parallelism makes the block table empty, and DeriveKey then throws when indexing it.
		/// </summary>
		public void SetMemoryCost(int value)
		{
			this.memoryCost = value;
		}

		/// <summary>
		/// Number of lanes; DeriveKey divides by it, so zero fails there.
		/// </summary>
		public void SetParallelism(int value)
		{
			this.parallelism = value;
		}

		public void SetTagLength(int value)
		{
			this.tagLength = value;
		}

		/// <summary>
		/// Must be non-null before DeriveKey, which reads its Length directly; secret and
		/// associatedData may stay null.
		/// </summary>
		public void SetPassword(byte[] value)
		{
			this.password = value;
		}

		public void SetSecret(byte[] value)
		{
			this.secret = value;
		}

		public void SetAssociatedData(byte[] value)
		{
			this.associatedData = value;
		}

		/// <summary>
		/// Hashes input[offset .. offset+length) together with its length. Every variable-length
		/// field is preceded by its 4-byte little-endian length, so shifting bytes between fields
		/// changes the hash.
		/// </summary>
		public byte[] DeriveKey(byte[] input, int offset, int length)
		{
			Blake2bHash hash = (Blake2bHash)(AlgorithmFactory.E("blake2B"));

			hash.TransformBlock(IntToBytes(this.parallelism), 0, 4, null, 0);
			hash.TransformBlock(IntToBytes(this.tagLength), 0, 4, null, 0);
			hash.TransformBlock(IntToBytes(this.memoryCost), 0, 4, null, 0);
			hash.TransformBlock(IntToBytes(this.passes), 0, 4, null, 0);
			// The fixed value 19 sits between passes and variant in every initial hash, so
			// changing it changes every tag.
			hash.TransformBlock(IntToBytes(19), 0, 4, null, 0);
			hash.TransformBlock(IntToBytes(this.variant), 0, 4, null, 0);
			hash.TransformBlock(IntToBytes(length), 0, 4, null, 0);
			hash.TransformBlock(input, offset, length, null, 0);
			hash.TransformBlock(IntToBytes(this.password.Length), 0, 4, null, 0);
			hash.TransformBlock(this.password, 0, this.password.Length, null, 0);

			// A null secret and an empty one hash identically: a zero length and no bytes. The
			// same holds for associatedData below.
			if (this.secret == null || this.secret.Length == 0)
			{
				hash.TransformBlock(IntToBytes(0), 0, 4, null, 0);
			}
			else
			{
				hash.TransformBlock(IntToBytes(this.secret.Length), 0, 4, null, 0);
				hash.TransformBlock(this.secret, 0, this.secret.Length, null, 0);
			}

			if (this.associatedData == null || this.associatedData.Length == 0)
			{
				hash.TransformFinalBlock(IntToBytes(0), 0, 4);
			}
			else
			{
				hash.TransformBlock(IntToBytes(this.associatedData.Length), 0, 4, null, 0);
				hash.TransformFinalBlock(this.associatedData, 0, this.associatedData.Length);
			}

			byte[] initialHash = AlgorithmFactory.A(hash);

			// Example: memoryCost 4096 and parallelism 4 give segmentLength 256, laneLength 1024
			// and 4096 blocks. Each lane is four segments, one per slice.
			int segmentLength = this.memoryCost / (4 * this.parallelism);
			int laneLength = 4 * segmentLength;
			int blockCount = laneLength * this.parallelism;
			var blocks = new byte[blockCount][];

			for (int index = 0; index < blockCount; index++)
			{
				blocks[index] = new byte[1024];
			}

			// The first block of each lane expands the initial hash with 0 and the lane number,
			// and the loop below uses 1 for the second. These two seeded blocks are why filling
			// starts at index 2.
			for (int lane = 0; lane < this.parallelism; lane++)
			{
				hash = ResetHash(hash, 1024);
				hash.TransformBlock(initialHash, 0, 64, null, 0);
				hash.TransformBlock(IntToBytes(0), 0, 4, null, 0);
				hash.TransformFinalBlock(IntToBytes(lane), 0, 4);

				this.ExpandHash(hash, 1024, blocks[lane * laneLength], 0);
			}

			for (int lane = 0; lane < this.parallelism; lane++)
			{
				hash = ResetHash(hash, 1024);
				hash.TransformBlock(initialHash, 0, 64, null, 0);
				hash.TransformBlock(IntToBytes(1), 0, 4, null, 0);
				hash.TransformFinalBlock(IntToBytes(lane), 0, 4);

				this.ExpandHash(hash, 1024, blocks[lane * laneLength + 1], 0);
			}

			// startIndex is 2 only for pass 0, slice 0; it is set to 0 after the first slice
			// finishes.
			int startIndex = 2;
			bool dataDependent = this.variant == 0;
			byte[] addressBlock = new byte[1024];

			for (int pass = 0; pass < this.passes; pass++)
			{
				for (int slice = 0; slice < 4; slice++)
				{
					// Once switched on here, data dependence stays on for every later slice and
					// pass.
					if (pass == 0 && slice == 2 && this.variant == 2)
					{
						dataDependent = true;
					}

					for (int lane = 0; lane < this.parallelism; lane++)
					{
						for (int index = startIndex; index < segmentLength; index++)
						{
							int current = slice * segmentLength + index;
							// previous wraps to the lane's last block only when current is 0,
							// which first happens in pass 1 at slice 0, index 0.
							int previous = current == 0 ? laneLength - 1 : current - 1;

							int random1 = 0;
							int random2 = 0;

							if (dataDependent)
							{
								// Data-dependent case: the two 32-bit values are the first 8 bytes
								// of the previous block in the same lane.
								random1 = this.ReadInt32(blocks[lane * laneLength + previous], 0);
								random2 = this.ReadInt32(blocks[lane * laneLength + previous], 4);
							}
							else
							{
								// One address block yields 128 pairs of 32-bit values, 8 bytes per
								// index. It is rebuilt at the first filled index of each segment
								// and at every multiple of 128. The counter index/128+1 is 1 for
								// indices 2-127 and 2 from 128 on.
								if (index == startIndex || index % 128 == 0)
								{
									var inputBlock = new byte[1024];

									this.WriteInt64(inputBlock, 0, pass);
									this.WriteInt64(inputBlock, 8, lane);
									this.WriteInt64(inputBlock, 16, slice);
									this.WriteInt64(inputBlock, 24, blockCount);
									this.WriteInt64(inputBlock, 32, this.passes);
									this.WriteInt64(inputBlock, 40, this.variant);
									this.WriteInt64(inputBlock, 48, index / 128 + 1);

									var zeroBlock = new byte[1024];

									// Two compressions: a zero block with the input block, then a
									// zero block with that result. FillBlock XORs into its
									// destination, so both destinations are fresh zero arrays.
									this.FillBlock(zeroBlock, 0, zeroBlock, 0, inputBlock, 0);

									addressBlock = new byte[1024];
									this.FillBlock(addressBlock, 0, addressBlock, 0, zeroBlock, 0);
								}

								random1 = this.ReadInt32(addressBlock, 8 * (index % 128));
								random2 = this.ReadInt32(addressBlock, 8 * (index % 128) + 4);
							}

							// In pass 0, slice 0 no other lane has a finished segment, so the own
							// lane is forced. Otherwise random2, read as unsigned, picks the lane
							// modulo parallelism.
							int refLane = pass == 0 && slice == 0 ? lane : (int)((random2 & 4294967295L) % this.parallelism);
							// In later passes the window starts at the segment after the current
							// one. For slice 3 with laneLength above 4, that start equals
							// laneLength and is brought back to 0 by the % in refIndex.
							int startPosition = pass == 0 ? 0 : ((slice + 1) % laneLength) * segmentLength;
							int position;

							// Same lane: the window ends at the previous block. Another lane: it
							// covers only that lane's finished segments, and at index 0 it is
							// shortened by one more block.
							if (refLane == lane)
							{
								position = previous;
							}
							else
							{
								position = segmentLength * slice;

								if (index == 0)
								{
									position = (position + laneLength - 1) % laneLength;
								}
							}

							int areaSize;

							areaSize = (position + laneLength - startPosition) % laneLength;

							// The masks read both ints as unsigned. Squaring then scaling favours
							// recent blocks. Example: areaSize 100 and random1 = 2^31 give squared
							// 2^30, scaled 25 and relativePosition 74, counted from startPosition.
							int squared = (int)((random1 & 4294967295L) * (random1 & 4294967295L) >> 32);
							int scaled = (int)((areaSize & 4294967295L) * (squared & 4294967295L) >> 32);

							int relativePosition = areaSize - 1 - scaled;
							int refIndex = (startPosition + relativePosition) % laneLength;

							// FillBlock XORs its result into the block's old contents. In pass 0
							// those are still zero, so the block simply takes the result; later
							// passes fold in the previous pass's value.
							this.FillBlock(blocks[lane * laneLength + current], 0, blocks[lane * laneLength + previous], 0, blocks[refLane * laneLength + refIndex], 0);
						}
					}

					startIndex = 0;
				}
			}

			var finalBlock = new byte[1024];

			// The final block is the XOR of the last block of every lane, starting from lane 0's
			// copy.
			Array.Copy(blocks[laneLength - 1], 0, finalBlock, 0, 1024);

			for (int lane = 1; lane < this.parallelism; lane++)
			{
				this.XorBlocks(finalBlock, 0, finalBlock, 0, blocks[lane * laneLength + (laneLength - 1)], 0, 1024);
			}

			var tag = new byte[this.tagLength];

			// The tag is a fresh hash of the final block, prefixed with tagLength and expanded to
			// that many bytes.
			hash = ResetHash(hash, this.tagLength);
			hash.TransformFinalBlock(finalBlock, 0, 1024);

			this.ExpandHash(hash, this.tagLength, tag, 0);

			byte[] result = tag;

			return result;
		}

		// Private fields

		private int variant = 0;
		private int passes = 0;
		private int memoryCost = 0;
		private int parallelism = 0;
		/// <summary>
		/// Used when SetTagLength is never called. Lengths above 64 go through the chained
		/// expansion in ExpandHash.
		/// </summary>
		private int tagLength = 80;
		private byte[] password = null;
		private byte[] secret = null;
		private byte[] associatedData = null;

		// Private methods

		private byte[] IntToBytes(int value)
		{
			// Little-endian; a negative value gives its two's-complement bytes. Each call returns
			// a new array.
			var bytes = new byte[4];

			bytes[0] = (byte)(value & 255);
			bytes[1] = (byte)((value >> 8) & 255);
			bytes[2] = (byte)((value >> 16) & 255);
			bytes[3] = (byte)((value >> 24) & 255);

			byte[] _bytes = bytes;

			return _bytes;
		}

		private void XorBlocks(byte[] dest, int destOffset, byte[] left, int leftOffset, byte[] right, int rightOffset, int length)
		{
			// Only lengths that are multiples of 16 are processed; any other length leaves dest
			// unchanged. dest may be the same array as left, as the final-block loop uses it.
			if ((length & 15) == 0)
			{
				for (; length >= 16; length -= 16)
				{
					for (int k = 0; k < 16; k++)
					{
						dest[destOffset++] = (byte)(left[leftOffset++] ^ right[rightOffset++]);
					}
				}
			}
		}

		private int ReadInt32(byte[] data, int offset)
		{
			// Little-endian into a signed int; callers that need the unsigned value mask it with
			// 4294967295L.
			int result = ((data[offset] & 255) | ((data[offset + 1] & 255) << 8) | ((data[offset + 2] & 255) << 16) | ((data[offset + 3] & 255) << 24));

			return result;
		}

		private void WriteInt32(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value & 255);
			data[offset + 1] = (byte)((value >> 8) & 255);
			data[offset + 2] = (byte)((value >> 16) & 255);
			data[offset + 3] = (byte)((value >> 24) & 255);
		}

		private void WriteInt64(byte[] data, int offset, long value)
		{
			// Little-endian eight bytes, used for the counters in each address input block.
			data[offset] = (byte)(value & 255);
			data[offset + 1] = (byte)((value >> 8) & 255);
			data[offset + 2] = (byte)((value >> 16) & 255);
			data[offset + 3] = (byte)((value >> 24) & 255);
			data[offset + 4] = (byte)((value >> 32) & 255);
			data[offset + 5] = (byte)((value >> 40) & 255);
			data[offset + 6] = (byte)((value >> 48) & 255);
			data[offset + 7] = (byte)((value >> 56) & 255);
		}

		private Blake2bHash ResetHash(Blake2bHash hash, int outputLength)
		{
			// Restarts the same object, passes the output length capped at 64 to hash.t, and
			// prefixes the full outputLength as 4 bytes, so every expansion is bound to its
			// length. The same instance is returned.
			hash.Initialize();
			hash.t(outputLength > 64 ? 64 : outputLength);
			hash.TransformBlock(IntToBytes(outputLength), 0, 4, null, 0);

			Blake2bHash _hash = hash;

			return _hash;
		}

		private Blake2bHash ExpandHash(Blake2bHash hash, int outputLength, byte[] output, int offset)
		{
			// Expects a hash that has already been fed and finished. Example for 1024: 30 loop
			// rounds write 960 bytes in 32-byte pieces, and the last digest supplies 64 more. For
			// 80: one 32-byte piece, then 48 bytes.
			int position = offset;
			byte[] digest = null;

			while (outputLength > 64)
			{
				digest = AlgorithmFactory.A(hash);

				Array.Copy(digest, 0, output, position, 32);

				position += 32;
				outputLength -= 32;

				hash.Initialize();
				hash.t(outputLength > 64 ? 64 : outputLength);
				// Each next digest hashes all 64 bytes of the previous one, not only the 32 bytes
				// kept.
				hash.TransformFinalBlock(digest, 0, 64);
			}

			digest = AlgorithmFactory.A(hash);

			Array.Copy(digest, 0, output, position, outputLength);

			Blake2bHash _hash = hash;

			return _hash;
		}

		private int MulHigh(int left, int right)
		{
			// Returns the high 32 bits of the unsigned 64-bit product of both bit patterns, built
			// from 16-bit halves so that int overflow only hits bits that are dropped. Example:
			// 65536 * 65536 gives 1 here and 0 from MulLow.
			int highLeft = (left >> 16) & 65535;
			int lowLeft = left & 65535;
			int highRight = (right >> 16) & 65535;
			int lowRight = right & 65535;

			// The carry adds the low 16 bits of the cross terms to the top 16 bits of the low
			// product and keeps what spills past bit 16.
			int carry = (((highLeft * lowRight + lowLeft * highRight) & 65535) + ((lowLeft * lowRight >> 16) & 65535)) >> 16;
			int result = ((int)(((long)highLeft * lowRight + (long)lowLeft * highRight) >> 16) & 1048575) + highLeft * highRight + carry;

			return result;
		}

		private int MulLow(int left, int right)
		{
			// Low 32 bits of the same unsigned product; overflow of the int sums wraps mod 2^32,
			// which is the wanted result.
			int highLeft = (left >> 16) & 65535;
			int lowLeft = left & 65535;
			int highRight = (right >> 16) & 65535;
			int lowRight = right & 65535;

			int result = (((highLeft * lowRight + lowLeft * highRight) & 65535) << 16) + lowLeft * lowRight;

			return result;
		}

		private void Mix(int[] v, int a, int b, int c, int d)
		{
			// v holds 64-bit words as (high, low) int pairs, and a, b, c and d index the high
			// half. Each add step computes a + b + 2 * (low a) * (low b) over 64 bits. The XOR
			// steps rotate d right by 32 (a half swap), b right by 24, d right by 16 and b left by
			// 1.
			int high = 0;
			int low = 0;
			long sum = 0L;

			high = MulHigh(v[a + 1], v[b + 1]);
			low = MulLow(v[a + 1], v[b + 1]);
			// Doubling the 64-bit product: high shifts left and takes the top bit of low.
			high = (high << 1) + (((low >> 24) & 255) >> 7);
			low <<= 1;
			// The low halves and the doubled low product are summed as unsigned in a long;
			// everything above bit 31 is carried into the high half.
			sum = (v[a + 1] & 4294967295L) + (v[b + 1] & 4294967295L) + (low & 4294967295L);
			v[a] += v[b] + high + (int)(sum >> 32);
			v[a + 1] = (int)(sum & 4294967295L);

			high = v[d] ^ v[a];
			low = v[d + 1] ^ v[a + 1];
			v[d] = low;
			v[d + 1] = high;

			high = MulHigh(v[c + 1], v[d + 1]);
			low = MulLow(v[c + 1], v[d + 1]);
			high = (high << 1) + (((low >> 24) & 255) >> 7);
			low <<= 1;
			sum = (v[c + 1] & 4294967295L) + (v[d + 1] & 4294967295L) + (low & 4294967295L);
			v[c] += v[d] + high + (int)(sum >> 32);
			v[c + 1] = (int)(sum & 4294967295L);

			high = v[b] ^ v[c];
			low = v[b + 1] ^ v[c + 1];
			v[b] = (low << 8) | ((high >> 24) & 255);
			v[b + 1] = (high << 8) | ((low >> 24) & 255);

			high = MulHigh(v[a + 1], v[b + 1]);
			low = MulLow(v[a + 1], v[b + 1]);
			high = (high << 1) + (((low >> 24) & 255) >> 7);
			low <<= 1;
			sum = (v[a + 1] & 4294967295L) + (v[b + 1] & 4294967295L) + (low & 4294967295L);
			v[a] += v[b] + high + (int)(sum >> 32);
			v[a + 1] = (int)(sum & 4294967295L);

			high = v[d] ^ v[a];
			low = v[d + 1] ^ v[a + 1];
			v[d] = (low << 16) ^ ((high >> 16) & 65535);
			v[d + 1] = (high << 16) ^ ((low >> 16) & 65535);

			high = MulHigh(v[c + 1], v[d + 1]);
			low = MulLow(v[c + 1], v[d + 1]);
			high = (high << 1) + (((low >> 24) & 255) >> 7);
			low <<= 1;
			sum = (v[c + 1] & 4294967295L) + (v[d + 1] & 4294967295L) + (low & 4294967295L);
			v[c] += v[d] + high + (int)(sum >> 32);
			v[c + 1] = (int)(sum & 4294967295L);

			high = v[b] ^ v[c];
			low = v[b + 1] ^ v[c + 1];
			v[b] = (high << 1) ^ (((low >> 24) & 255) >> 7);
			v[b + 1] = (low << 1) ^ (((high >> 24) & 255) >> 7);
		}

		private void PermuteRow(int[] dest, int destIndex, int destStride, int[] source, int sourceIndex, int sourceStride)
		{
			// Copies eight pairs of 64-bit words at the given stride into dest, then runs eight
			// Mix calls on dest: four on the columns of a 4x4 grouping and four on its diagonals.
			// Word indices are doubled to get int offsets. Row use (index 16m, stride 2) covers 16
			// consecutive words; column use (index 2m, stride 16) covers words 2m and 2m+1 of
			// every row.
			for (int j = 0; j < 8; j++)
			{
				dest[(destIndex + j * destStride) * 2] = source[(sourceIndex + j * sourceStride) * 2];
				dest[(destIndex + j * destStride) * 2 + 1] = source[(sourceIndex + j * sourceStride) * 2 + 1];
				dest[(destIndex + j * destStride) * 2 + 2] = source[(sourceIndex + j * sourceStride) * 2 + 2];
				dest[(destIndex + j * destStride) * 2 + 3] = source[(sourceIndex + j * sourceStride) * 2 + 3];
			}

			int e = destIndex;
			int f = destStride;

			this.Mix(dest, e * 2, (e + 2 * f) * 2, (e + 4 * f) * 2, (e + 6 * f) * 2);
			this.Mix(dest, (e + 1) * 2, (e + 2 * f + 1) * 2, (e + 4 * f + 1) * 2, (e + 6 * f + 1) * 2);
			this.Mix(dest, (e + f) * 2, (e + 3 * f) * 2, (e + 5 * f) * 2, (e + 7 * f) * 2);
			this.Mix(dest, (e + f + 1) * 2, (e + 3 * f + 1) * 2, (e + 5 * f + 1) * 2, (e + 7 * f + 1) * 2);
			this.Mix(dest, e * 2, (e + 2 * f + 1) * 2, (e + 5 * f) * 2, (e + 7 * f + 1) * 2);
			this.Mix(dest, (e + 1) * 2, (e + 3 * f) * 2, (e + 5 * f + 1) * 2, (e + 6 * f) * 2);
			this.Mix(dest, (e + f) * 2, (e + 3 * f + 1) * 2, (e + 4 * f) * 2, (e + 6 * f + 1) * 2);
			this.Mix(dest, (e + f + 1) * 2, (e + 2 * f) * 2, (e + 4 * f + 1) * 2, (e + 7 * f) * 2);
		}

		private void FillBlock(byte[] dest, int destOffset, byte[] previous, int previousOffset, byte[] reference, int referenceOffset)
		{
			// Works even when dest is also previous or reference, as in the address-block step,
			// because state is built completely before any write to dest.
			var state = new int[256];
			var rowMixed = new int[256];
			var columnMixed = new int[256];

			for (int m = 0; m < 256; m += 2)
			{
				// The int at byte 4m holds the low half, so it is stored at m+1 and the next int
				// goes to m, giving Mix its (high, low) layout.
				state[m + 1] = this.ReadInt32(previous, previousOffset + 4 * m) ^ this.ReadInt32(reference, referenceOffset + 4 * m);
				state[m] = this.ReadInt32(previous, previousOffset + 4 * m + 4) ^ this.ReadInt32(reference, referenceOffset + 4 * m + 4);
			}

			for (int m = 0; m < 8; m++)
			{
				this.PermuteRow(rowMixed, 16 * m, 2, state, 16 * m, 2);
			}

			for (int m = 0; m < 8; m++)
			{
				this.PermuteRow(columnMixed, 2 * m, 16, rowMixed, 2 * m, 16);
			}

			for (int m = 0; m < 256; m += 2)
			{
				// The result is state XOR the row-and-column mixed state, XORed again into dest's
				// existing bytes.
				this.WriteInt32(dest, destOffset + 4 * m, this.ReadInt32(dest, destOffset + 4 * m) ^ state[m + 1] ^ columnMixed[m + 1]);
				this.WriteInt32(dest, destOffset + 4 * m + 4, this.ReadInt32(dest, destOffset + 4 * m + 4) ^ state[m] ^ columnMixed[m]);
			}
		}
	}
}
