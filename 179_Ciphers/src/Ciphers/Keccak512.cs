/*
 * Computes a 512-bit Keccak-family hash through the .NET HashAlgorithm pipeline. HashCore buffers
 * input and feeds whole rate-sized blocks to Absorb, which XORs each block into the 5x5 lane State
 * and runs the 24-round Permute. HashFinal pads the leftover buffered bytes, absorbs them and
 * reads the digest from the first lanes. State, BlockBuffer and BufferedCount are shared mutable
 * fields, and Initialize must allocate them before any data is hashed.
 */
namespace Ciphers {
	internal class Keccak512 : System.Security.Cryptography.HashAlgorithm {
		/// <summary>
		/// Read by Permute, one entry per round, and XORed into lane [0][0] at the end of each
		/// Round.
		/// </summary>
		public static ulong[] RoundConstants;

		/// <summary>
		/// Indexed [x][y], matching State, and gives each lane's left-rotation amount in Round.
		/// </summary>
		public static ulong[][] RotationOffsets;

		/// <summary>
		/// Bytes absorbed per block: 200 minus 128, which is 72 here, or nine 64-bit lanes.
		/// </summary>
		protected int RateBytes;

		/// <summary>
		/// Selects the first padding byte in Pad: 2 gives 6, and any other value gives 1.
		/// </summary>
		protected int PaddingVariant;

		protected ulong[][] State = null;

		protected byte[] BlockBuffer = null;

		/// <summary>
		/// Number of bytes held in BlockBuffer that have not yet been absorbed; it stays below
		/// RateBytes between calls.
		/// </summary>
		protected int BufferedCount = 0;
		public Keccak512 (){
			HashSizeValue = 512;
			RateBytes = 200 - 128;
			PaddingVariant = 1;
			try {
				Sha224Core.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, 'ĩ', 335);
			}
			catch(System.Exception) {
			}
		}

		/// <summary>Functional copy of fields into a new SHA3 object.</summary>
		protected void CopyStateTo(Keccak512 target) {
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					target.State[x][y] = State[x][y];
				}
			}
			GeneralHelpers.CopyArray(BlockBuffer, 0, target.BlockBuffer, 0, BlockBuffer.Length);
			target.BufferedCount = BufferedCount;
			target.RateBytes = RateBytes;
			target.HashSizeValue = HashSizeValue;
			target.PaddingVariant = PaddingVariant;
		}

		public virtual object CloneHash() {
			Keccak512 copy = new Keccak512();
			this.CopyStateTo(copy);
			return copy;
		}

		protected override byte[] HashFinal()
		{
			// Pad always returns whole blocks, so Absorb's length check passes.
			byte[] padded = Pad(BlockBuffer, BufferedCount);
			this.Absorb(padded, RateBytes);
			HashValue = new byte[HashSizeValue / 8];
			int index = 0;
			for (int y = 0; y < 5; y++) {
				for (int x = 0; x < 5; x++) {
					// Only lanes with index x + 5y below RateBytes/8 (nine) are output, and they
					// are read in the same order Absorb fills them.
					if (x + 5 * y >= RateBytes / 8) {
						continue;
					}
					ulong lane = State[x][y];
					for (int k = 0; k < 8; k++) {
						if (index < HashSizeValue / 8) {
							// Lanes are emitted little-endian: the low byte first, then shifting
							// right by 8.
							HashValue[index] = (byte)lane;
							index++;
						}
						lane >>= 8;
					}
				}
			}
			return HashValue;
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null) {
				throw new System.ArgumentNullException(StringResolver.DecodeString(null, 4, null, 985240935));
			}
			// Input that still leaves the buffer short of a full block is only appended; an exact
			// fill falls through so the block is absorbed.
			if (cbSize < RateBytes - BufferedCount) {
				GeneralHelpers.CopyArray(array, ibStart, BlockBuffer, BufferedCount, cbSize);
				BufferedCount += cbSize;
				return;
			}
			// Example with a rate of 72, 50 bytes buffered and cbSize 100: 22 bytes complete and
			// absorb the buffer, 72 are absorbed directly, and the last 6 are buffered.
			int consumed = 0;
			if (BufferedCount > 0) {
				consumed = RateBytes - BufferedCount;
				GeneralHelpers.CopyArray(array, ibStart, BlockBuffer, BufferedCount, consumed);
				this.Absorb(BlockBuffer, RateBytes);
			}
			if (cbSize - consumed >= RateBytes) {
				byte[] blocks = new byte[cbSize - consumed - (cbSize - consumed) % RateBytes];
				GeneralHelpers.CopyArray(array, ibStart + consumed, blocks, 0, blocks.Length);
				this.Absorb(blocks, blocks.Length);
			}
			BufferedCount = (cbSize - consumed) % RateBytes;
			if (BufferedCount > 0) {
				GeneralHelpers.CopyArray(array, ibStart + cbSize - BufferedCount, BlockBuffer, 0, BufferedCount);
			}
		}

		public override void Initialize()
		{
			BufferedCount = 0;
			State = new ulong[5][];
			for (int i = 0; i < State.Length; i++) {
				State[i] = new ulong[5];
			}
			BlockBuffer = new byte[144];
		}
		#region Padding stage
		private byte[] Pad(byte[] data, int length)
		{
			// Always adds between 1 and RateBytes bytes. With a rate of 72, a length of 10 gives
			// 72, and a length of 72 gives 144.
			int paddedLength = length + RateBytes - length % RateBytes;
			byte[] padded = new byte[paddedLength];
			GeneralHelpers.CopyArray(data, 0, padded, 0, length);
			// When only one padding byte fits (for example a length of 71 with a rate of 72), the
			// start and end markers share one byte, 129.
			if (length % RateBytes <= RateBytes - 2) {
				if (PaddingVariant == 2) {
					padded[length] = 6;
				}
				else {
					padded[length] = 1;
				}
				padded[paddedLength - 1] = 128;
			}
			else {
				padded[length] = 129;
			}
			return padded;
		}
		#endregion

		#region Absorb stage
		private void Absorb(byte[] data, int length)
		{
			if (length % RateBytes != 0) {
				throw new TextCodecException(StringTable2.DecodeString(1617506190, typeof(ICommandSink), 3));
			}
			int laneCount = RateBytes / 8;
			for (int block = 0; block < length / RateBytes; block++) {
				for (int y = 0; y < 5; y++) {
					for (int x = 0; x < 5; x++) {
						if (x + 5 * y >= laneCount) {
							continue;
						}
						// The lane index x + 5y within the block, times 8, gives the byte offset
						// of that lane.
						State[x][y] ^= ReadLane(data, (x + block * laneCount + 5 * y) * 8);
					}
				}
				Permute(State);
			}
		}

		static ulong ReadLane(byte[] data, int offset)
		{
			// Assembles 8 bytes as a little-endian 64-bit value.
			return (ulong)(data[offset + 7] & 255) << 56|(ulong)(data[offset + 6] & 255) << 48|(ulong)(data[offset + 5] & 255) << 40|(ulong)(data[offset + 4] & 255) << 32|(ulong)(data[offset + 3] & 255) << 24|(ulong)(data[offset + 2] & 255) << 16|(ulong)(data[offset + 1] & 255) << 8|(ulong)(data[offset] & 255);
		}
		#endregion

		#region SHA-3 functions
		private static void Permute(ulong[][] state)
		{
			for (int round = 0; round < 24; round++) {
				Round(state, RoundConstants[round]);
			}
		}
		#region Step mapping
		private static void Round(ulong[][] state, ulong roundConstant)
		{
			// Theta: c holds the column parities, and d mixes each column's neighbours into it.
			ulong[] c = new ulong[5];
			ulong[] d = new ulong[5];
			ulong[][] b = new ulong[5][];
			for (int i = 0; i < 5; i++) {
				b[i] = new ulong[5];
			}
			for (int i = 0; i < 5; i++) {
				c[i] = state[i][0] ^ state[i][1] ^ state[i][2] ^ state[i][3] ^ state[i][4];
			}
			for (int i = 0; i < 5; i++) {
				d[i] = c[(i + 4) % 5] ^ (c[(i + 1) % 5] << 1 | c[(i + 1) % 5] >> 63);
			}
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					state[x][y] = state[x][y] ^ d[x];
				}
			}
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					// Rotates each lane by its offset (rho) and moves lane (x,y) to (y, 2x+3y mod
					// 5) (pi).
					b[y][Mod(2 * x + 3 * y, 5)] = state[x][y] << (int)RotationOffsets[x][y] | state[x][y] >> 64 - (int)RotationOffsets[x][y];
				}
			}
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					// Chi: a nonlinear combination along each row, read from b so the updates do
					// not disturb their inputs.
					state[x][y] = b[x][y] ^ ~b[Mod(x + 1, 5)][y] & b[Mod(x + 2, 5)][y];
				}
			}
			state[0][0] = state[0][0] ^ roundConstant;
		}
		#endregion Step mapping
		#region Numeric Helper functions
		/// <summary>
		/// Returns a remainder with the divisor's sign, for example Mod(-1, 5) = 4, so negative
		/// indices wrap.
		/// </summary>
		static int Mod(int value, int modulus)
		{
			if (modulus < 0) {
				return Mod(-value, -modulus);
			}
			int result = value % modulus;
			if (result < 0) {
				result += modulus;
			}
			return result;
		}
		#endregion Numeric Helper functions
		#endregion SHA-3 functions
		[System.Security.SecuritySafeCritical]
		static Keccak512()
		{
			ResourceProvider.RegisterResourceResolver();
			RoundConstants = new ulong[]{1ul, 32898ul, 9223372036854808714ul, 9223372039002292224ul, 32907ul, 2147483649ul, 9223372039002292353ul, 9223372036854808585ul, 138ul, 136ul, 2147516425ul, 2147483658ul, 2147516555ul, 9223372036854775947ul, 9223372036854808713ul, 9223372036854808579ul, 9223372036854808578ul, 9223372036854775936ul, 32778ul, 9223372039002259466ul, 9223372039002292353ul, 9223372036854808704ul, 2147483649ul, 9223372039002292232ul};
			ulong[][] offsets = new ulong[5][];
			offsets[0] = new ulong[]{0, 36, 3, 41, 18};
			offsets[1] = new ulong[]{1, 44, 10, 45, 2};
			offsets[2] = new ulong[]{62, 6, 43, 15, 61};
			offsets[3] = new ulong[]{28, 55, 25, 21, 56};
			offsets[4] = new ulong[]{27, 20, 39, 8, 14};
			RotationOffsets = offsets;
		}
	}
}
