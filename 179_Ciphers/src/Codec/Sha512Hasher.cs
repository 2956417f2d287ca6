/*
 * Computes a 512-bit digest in the SHA-512 style by collecting input bytes into a 128-byte buffer
 * and compressing each full block into eight 64-bit state words. HashCore fills the buffer and
 * counts message bits, and calls ProcessBlock whenever 128 bytes are ready. HashFinal pads once
 * through PadMessage, then serialises the state big-endian. Initialize must reset the state before
 * a new message, and subclasses override it to load different starting words.
 */
using System;
using System.Security.Cryptography;

namespace Codec
{
	internal class Sha512Hasher : HashAlgorithm
	{
		/// <summary>
		/// Eighty values, indexed by round number, with one added in each round of ProcessBlock.
		/// </summary>
		public static ulong[] RoundConstants;

		/// <summary>
		/// Eight chaining words carried from block to block; protected so a subclass's Initialize
		/// can overwrite them.
		/// </summary>
		protected ulong[] HashState;

		private byte[] buffer;

		/// <summary>
		/// highBitCount and lowBitCount together form a 128-bit count of message bits, which
		/// PadMessage writes into the final block.
		/// </summary>
		private ulong highBitCount;

		private ulong lowBitCount;

		private bool finalized;

		/// <summary>
		/// Set when the 128-bit counter wraps; HashCore then consumes no further bytes.
		/// </summary>
		private bool counterOverflow;

		private QueueTraceListener.IndexHolder bufferIndex;

		static Sha512Hasher()
		{
			Sha512Hasher.RoundConstants = new ulong[]
			{
				4794697086780616226UL, 8158064640168781261UL, 13096744586834688815UL, 16840607885511220156UL,
				4131703408338449720UL, 6480981068601479193UL, 10538285296894168987UL, 12329834152419229976UL,
				15566598209576043074UL, 1334009975649890238UL, 2608012711638119052UL, 6128411473006802146UL,
				8268148722764581231UL, 9286055187155687089UL, 11230858885718282805UL, 13951009754708518548UL,
				16472876342353939154UL, 17275323862435702243UL, 1135362057144423861UL, 2597628984639134821UL,
				3308224258029322869UL, 5365058923640841347UL, 6679025012923562964UL, 8573033837759648693UL,
				10970295158949994411UL, 12119686244451234320UL, 12683024718118986047UL, 13788192230050041572UL,
				14330467153632333762UL, 15395433587784984357UL, 489312712824947311UL, 1452737877330783856UL,
				2861767655752347644UL, 3322285676063803686UL, 5560940570517711597UL, 5996557281743188959UL,
				7280758554555802590UL, 8532644243296465576UL, 9350256976987008742UL, 10552545826968843579UL,
				11727347734174303076UL, 12113106623233404929UL, 14000437183269869457UL, 14369950271660146224UL,
				15101387698204529176UL, 15463397548674623760UL, 17586052441742319658UL, 1182934255886127544UL,
				1847814050463011016UL, 2177327727835720531UL, 2830643537854262169UL, 3796741975233480872UL,
				4115178125766777443UL, 5681478168544905931UL, 6601373596472566643UL, 7507060721942968483UL,
				8399075790359081724UL, 8693463985226723168UL, 9568029438360202098UL, 10144078919501101548UL,
				10430055236837252648UL, 11840083180663258601UL, 13761210420658862357UL, 14299343276471374635UL,
				14566680578165727644UL, 15097957966210449927UL, 16922976911328602910UL, 17689382322260857208UL,
				500013540394364858UL, 748580250866718886UL, 1242879168328830382UL, 1977374033974150939UL,
				2944078676154940804UL, 3659926193048069267UL, 4368137639120453308UL, 4836135668995329356UL,
				5532061633213252278UL, 6448918945643986474UL, 6902733635092675308UL, 7801388544844847127UL
			};
		}

		/// <summary>
		/// The hash state is loaded with the starting values here by calling Initialize.
		/// </summary>
		public Sha512Hasher()
		{
			this.bufferIndex = default(QueueTraceListener.IndexHolder);
			this.HashState = new ulong[8];
			this.bufferIndex.Value = 0;
			this.buffer = new byte[128];
			this.highBitCount = 0UL;
			this.lowBitCount = 0UL;
			this.finalized = false;
			this.counterOverflow = false;
			this.HashSizeValue = 512;
			// Initialize is virtual, so a subclass's override runs here, before the subclass
			// constructor body; HashState is allocated above so that override can write into it.
			this.Initialize();
		}

		/// <summary>
		/// Fills an existing instance whose arrays are already allocated, copying element values so
		/// the two hashers never share buffers.
		/// </summary>
		protected void CopyTo(Sha512Hasher b)
		{
			for (int i = 0; i < this.HashState.Length; i++)
			{
				b.HashState[i] = this.HashState[i];
			}
			b.bufferIndex.Value = this.bufferIndex.Value;
			for (int i = 0; i < this.buffer.Length; i++)
			{
				b.buffer[i] = this.buffer[i];
			}
			b.highBitCount = this.highBitCount;
			b.lowBitCount = this.lowBitCount;
			b.finalized = this.finalized;
			b.counterOverflow = this.counterOverflow;
		}

		public virtual object Clone()
		{
			Sha512Hasher copy = new Sha512Hasher();
			this.CopyTo(copy);
			return copy as Sha512Hasher;
		}

		public override void Initialize()
		{
			this.lowBitCount = 0UL;
			this.highBitCount = 0UL;
			this.bufferIndex.Value = 0;
			this.HashState[0] = 7640891576956012808UL;
			this.HashState[1] = 13503953896175478587UL;
			this.HashState[2] = 4354685564936845355UL;
			this.HashState[3] = 11912009170470909681UL;
			this.HashState[4] = 5840696475078001361UL;
			this.HashState[5] = 11170449401992604703UL;
			this.HashState[6] = 2270897969802886507UL;
			this.HashState[7] = 6620516959819538809UL;
			this.finalized = false;
			this.counterOverflow = false;
		}

		private ulong RotateRight(ulong b, int c)
		{
			return b >> c | b << 64 - c;
		}

		protected override byte[] HashFinal()
		{
			if (!this.finalized)
			{
				this.PadMessage();
			}
			// Once padding has been applied, the buffer and counters are cleared, but HashState
			// keeps the result until Initialize runs.
			for (int i = 0; i < this.buffer.Length; i++)
			{
				this.buffer[i] = 0;
			}
			this.lowBitCount = 0UL;
			this.highBitCount = 0UL;
			this.finalized = true;
			this.HashValue = new byte[this.HashSizeValue / 8];
			for (int i = 0; i < this.HashValue.Length; i++)
			{
				// i >> 3 picks the word and (7 - i) & 7, times 8, picks the byte, most significant
				// first; for example, i = 9 reads word 1 shifted right by 48.
				this.HashValue[i] = (byte)(this.HashState[i >> 3] >> ((7 - i & 7) << 3));
			}
			return this.HashValue as byte[];
		}

		protected override void HashCore(byte[] b, int c, int e)
		{
			if (b == null)
			{
				throw new ArgumentNullException(StringResolver.Decode(3, typeof(PathHelper.ResourceLabelA), 2007795607, null));
			}
			// Consumes e bytes starting at offset c, one at a time, until e runs out.
			while (!this.counterOverflow && --e >= 0)
			{
				this.buffer[this.bufferIndex.Value++] = b[c++];
				this.lowBitCount += 8UL;
				// lowBitCount wraps to 0 only after 2^61 bytes; the carry then moves into
				// highBitCount.
				if (this.lowBitCount == 0UL)
				{
					this.highBitCount += 1UL;
					if (this.highBitCount == 0UL)
					{
						this.counterOverflow = true;
					}
				}
				// ProcessBlock resets bufferIndex to 0, so the next byte starts a new block.
				if (this.bufferIndex.Value == 128)
				{
					this.ProcessBlock();
				}
			}
		}

		private void ProcessBlock()
		{
			ulong[] array = new ulong[80];
			for (int i = 0; i < 16; i++)
			{
				// Builds word i big-endian from bytes 8i to 8i+7, with the first byte becoming the
				// most significant.
				array[i] = ((ulong)this.buffer[i * 8] << 56 & 18374686479671623680UL | ((ulong)this.buffer[i * 8 + 1] << 48 & 71776119061217280UL | ((ulong)this.buffer[i * 8 + 2] << 40 & 280375465082880UL | ((ulong)this.buffer[i * 8 + 3] << 32 & 1095216660480UL | ((ulong)this.buffer[i * 8 + 4] << 24 & 4278190080UL | ((ulong)this.buffer[i * 8 + 5] << 16 & 16711680UL | ((ulong)this.buffer[i * 8 + 6] << 8 & 65280UL | (ulong)this.buffer[i * 8 + 7] & 255UL)))))));
			}
			for (int i = 16; i < 80; i++)
			{
				// Each later schedule word mixes words i-16, i-15, i-7 and i-2 using rotates and
				// shifts.
				ulong num = this.RotateRight(array[i - 15], 1) ^ this.RotateRight(array[i - 15], 8) ^ array[i - 15] >> 7;
				ulong num2 = this.RotateRight(array[i - 2], 19) ^ this.RotateRight(array[i - 2], 61) ^ array[i - 2] >> 6;
				array[i] = array[i - 16] + num + array[i - 7] + num2;
			}
			ulong num3 = this.HashState[0];
			ulong num4 = this.HashState[1];
			ulong num5 = this.HashState[2];
			ulong num6 = this.HashState[3];
			ulong num7 = this.HashState[4];
			ulong num8 = this.HashState[5];
			ulong num9 = this.HashState[6];
			ulong num10 = this.HashState[7];
			// num3 to num10 act as the eight working variables; each round computes two sums,
			// shifts the variables down and feeds the sums into num7 and num3.
			for (int i = 0; i < 80; i++)
			{
				ulong num = this.RotateRight(num3, 28) ^ this.RotateRight(num3, 34) ^ this.RotateRight(num3, 39);
				ulong num11 = num3 & num4 ^ num3 & num5 ^ num4 & num5;
				ulong temp2 = num + num11;
				ulong num12 = this.RotateRight(num7, 14) ^ this.RotateRight(num7, 18) ^ this.RotateRight(num7, 41);
				ulong num13 = num7 & num8 ^ ~num7 & num9;
				ulong num14 = num10 + num12 + num13 + Sha512Hasher.RoundConstants[i] + array[i];
				num10 = num9;
				num9 = num8;
				num8 = num7;
				num7 = num6 + num14;
				num6 = num5;
				num5 = num4;
				num4 = num3;
				num3 = num14 + temp2;
			}
			// Adding the round output back into the chaining state makes each block depend on all
			// earlier ones.
			this.HashState[0] += num3;
			this.HashState[1] += num4;
			this.HashState[2] += num5;
			this.HashState[3] += num6;
			this.HashState[4] += num7;
			this.HashState[5] += num8;
			this.HashState[6] += num9;
			this.HashState[7] += num10;
			this.bufferIndex.Value = 0;
		}

		private void PadMessage()
		{
			// The 16-byte length needs slots 112 to 127. At index 120, for example, 0x80 goes at
			// 120, zeros fill 121 to 127, that block is processed, and zeros then fill 0 to 111 of
			// a fresh block. At index 5, 0x80 goes at 5 and zeros fill 6 to 111.
			if (this.bufferIndex.Value > 111)
			{
				this.buffer[this.bufferIndex.Value++] = 128;
				while (this.bufferIndex.Value < 128)
				{
					this.buffer[this.bufferIndex.Value++] = 0;
				}
				this.ProcessBlock();
				while (this.bufferIndex.Value < 112)
				{
					this.buffer[this.bufferIndex.Value++] = 0;
				}
			}
			else
			{
				this.buffer[this.bufferIndex.Value++] = 128;
				while (this.bufferIndex.Value < 112)
				{
					this.buffer[this.bufferIndex.Value++] = 0;
				}
			}
			// Stores the 128-bit bit count big-endian, high word first.
			this.buffer[112] = (byte)(this.highBitCount >> 56);
			this.buffer[113] = (byte)(this.highBitCount >> 48);
			this.buffer[114] = (byte)(this.highBitCount >> 40);
			this.buffer[115] = (byte)(this.highBitCount >> 32);
			this.buffer[116] = (byte)(this.highBitCount >> 24);
			this.buffer[117] = (byte)(this.highBitCount >> 16);
			this.buffer[118] = (byte)(this.highBitCount >> 8);
			this.buffer[119] = (byte)this.highBitCount;
			this.buffer[120] = (byte)(this.lowBitCount >> 56);
			this.buffer[121] = (byte)(this.lowBitCount >> 48);
			this.buffer[122] = (byte)(this.lowBitCount >> 40);
			this.buffer[123] = (byte)(this.lowBitCount >> 32);
			this.buffer[124] = (byte)(this.lowBitCount >> 24);
			this.buffer[125] = (byte)(this.lowBitCount >> 16);
			this.buffer[126] = (byte)(this.lowBitCount >> 8);
			this.buffer[127] = (byte)this.lowBitCount;
			this.ProcessBlock();
		}
	}
}
