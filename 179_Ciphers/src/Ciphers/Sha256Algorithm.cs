/*
 * Implements SHA-256 as a HashAlgorithm. HashCore copies input bytes into the 64-byte buffer
 * context.Ⴍ, counting message bits in context.Ⴀ (low word) and context.Ⴓ (high word). Each full
 * buffer goes to ProcessBlock, which folds it into the eight State words. HashFinal pads once and
 * then writes State out big-endian. Initialize loads the starting state and resets counts and
 * flags; the constructor only allocates buffers and sets sizes.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal class Sha256Algorithm : HashAlgorithm
	{
		/// <summary>
		/// Sixty-four per-round constants indexed by round number k in ProcessBlock, shared by
		/// every instance including the SHA-224 subclass.
		/// </summary>
		public static uint[] RoundConstants;

		/// <summary>
		/// Eight 32-bit chaining words, updated by ProcessBlock and read big-endian by HashFinal.
		/// </summary>
		protected uint[] State;

		/// <summary>
		/// Number of bytes currently held in context.Ⴍ, from 0 to 64; ProcessBlock resets it to 0.
		/// </summary>
		private int bufferLength;

		/// <summary>
		/// Set once HashFinal has padded, so a later HashFinal call returns the same digest without
		/// padding again.
		/// </summary>
		private bool finalized;

		private DerReader.HashContext context;

		[SecuritySafeCritical]
		static Sha256Algorithm()
		{
			ResourceProvider.RegisterResourceResolver();
			RoundConstants = new uint[]
			{
				1116352408u, 1899447441u, 3049323471u, 3921009573u, 961987163u, 1508970993u, 2453635748u, 2870763221u,
				3624381080u, 310598401u, 607225278u, 1426881987u, 1925078388u, 2162078206u, 2614888103u, 3248222580u,
				3835390401u, 4022224774u, 264347078u, 604807628u, 770255983u, 1249150122u, 1555081692u, 1996064986u,
				2554220882u, 2821834349u, 2952996808u, 3210313671u, 3336571891u, 3584528711u, 113926993u, 338241895u,
				666307205u, 773529912u, 1294757372u, 1396182291u, 1695183700u, 1986661051u, 2177026350u, 2456956037u,
				2730485921u, 2820302411u, 3259730800u, 3345764771u, 3516065817u, 3600352804u, 4094571909u, 275423344u,
				430227734u, 506948616u, 659060556u, 883997877u, 958139571u, 1322822218u, 1537002063u, 1747873779u,
				1955562222u, 2024104815u, 2227730452u, 2361852424u, 2428436474u, 2756734187u, 3204031479u, 3329325298u
			};
		}

		public Sha256Algorithm()
		{
			State = new uint[8];
			bufferLength = 0;
			context.Ⴍ = new byte[64];
			context.Ⴓ = 0u;
			context.Ⴀ = 0u;
			finalized = false;
			context.Ⴈ = false;
			HashSizeValue = 256;
			try
			{
				Sha224Core.InitializeHash((HashAlgorithm)this, 'Ǌ', 428);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies element by element into target's existing arrays, so target must already hold
		/// arrays of equal length, as the constructor provides.
		/// </summary>
		protected void CopyStateTo(Sha256Algorithm target)
		{
			for (int i = 0; i < State.Length; i++)
			{
				target.State[i] = State[i];
			}
			target.bufferLength = bufferLength;
			for (int j = 0; j < context.Ⴍ.Length; j++)
			{
				target.context.Ⴍ[j] = context.Ⴍ[j];
			}
			target.context.Ⴓ = context.Ⴓ;
			target.context.Ⴀ = context.Ⴀ;
			target.finalized = finalized;
			target.context.Ⴈ = context.Ⴈ;
		}

		public virtual object Clone()
		{
			Sha256Algorithm copy = new Sha256Algorithm();
			this.CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			context.Ⴀ = 0u;
			context.Ⴓ = 0u;
			bufferLength = 0;
			State[0] = 1779033703u;
			State[1] = 3144134277u;
			State[2] = 1013904242u;
			State[3] = 2773480762u;
			State[4] = 1359893119u;
			State[5] = 2600822924u;
			State[6] = 528734635u;
			State[7] = 1541459225u;
			finalized = false;
			context.Ⴈ = false;
		}

		/// <summary>
		/// Called only with shifts from 2 to 25, so both shift amounts stay within 1 to 31.
		/// </summary>
		private uint RotateRight(uint value, int bits)
		{
			return value >> bits | value << 32 - bits;
		}

		protected override byte[] HashFinal()
		{
			if (!finalized)
			{
				Pad();
				// The last block is already folded into State, so the buffer and bit counts can be
				// cleared.
				for (int i = 0; i < context.Ⴍ.Length; i++)
				{
					context.Ⴍ[i] = 0;
				}
				context.Ⴀ = 0u;
				context.Ⴓ = 0u;
				finalized = true;
			}
			// Output length follows HashSizeValue: 32 bytes for 256 bits, and 28 for the 224-bit
			// subclass, which drops State[7].
			HashValue = new byte[HashSizeValue / 8];
			for (int j = 0; j < HashValue.Length; j++)
			{
				// Big-endian unpacking: j = 5 reads State[1] shifted right by ((3-5)&3)<<3 = 2<<3
				// = 16 bits, which is its second-highest byte.
				HashValue[j] = (byte)(State[j >> 2] >> (((3 - j) & 3) << 3));
			}
			return HashValue;
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null)
			{
				throw new ArgumentNullException(StringResolver.DecodeString(null, 0, null, 985240931));
			}
			// Once the bit count has overflowed both counter words, context.Ⴈ is set and further
			// input is ignored.
			while (cbSize > 0 && !context.Ⴈ)
			{
				cbSize--;
				context.Ⴍ[bufferLength++] = array[ibStart++];
				// Each byte adds 8 bits; when context.Ⴀ wraps from 4294967288 to 0, the carry goes
				// into context.Ⴓ.
				context.Ⴀ += 8u;
				if (context.Ⴀ == 0)
				{
					context.Ⴓ++;
					if (context.Ⴓ == 0)
					{
						context.Ⴈ = true;
					}
				}
				// A full 64-byte buffer is compressed at once, which also resets bufferLength to
				// 0.
				if (bufferLength == 64)
				{
					ProcessBlock();
				}
			}
		}

		private void ProcessBlock()
		{
			uint[] w = new uint[64];
			// Packs each 4 buffer bytes into one big-endian word; for example, bytes
			// 0x61,0x62,0x63,0x80 give 0x61626380.
			for (int i = 0; i < 16; i++)
			{
				w[i] = (uint)((context.Ⴍ[i * 4] << 24) & 0xFF000000u);
				w[i] |= (uint)((context.Ⴍ[i * 4 + 1] << 16) & 0xFF0000);
				w[i] |= (uint)((context.Ⴍ[i * 4 + 2] << 8) & 0xFF00);
				w[i] |= (uint)(context.Ⴍ[i * 4 + 3] & 0xFF);
			}
			// Expands the 16 words to 64, each built from four earlier words mixed by rotations
			// and shifts.
			for (int j = 16; j < 64; j++)
			{
				uint s0 = RotateRight(w[j - 15], 7) ^ RotateRight(w[j - 15], 18) ^ (w[j - 15] >> 3);
				uint s1 = RotateRight(w[j - 2], 17) ^ RotateRight(w[j - 2], 19) ^ (w[j - 2] >> 10);
				w[j] = w[j - 16] + s0 + w[j - 7] + s1;
			}
			uint a = State[0];
			uint b = State[1];
			uint c = State[2];
			uint d = State[3];
			uint e = State[4];
			uint f = State[5];
			uint g = State[6];
			uint h = State[7];
			// Each round shifts the working variables down one place, adding t1 into e and putting
			// t1+t2 into a.
			for (int k = 0; k < 64; k++)
			{
				uint sigma0 = RotateRight(a, 2) ^ RotateRight(a, 13) ^ RotateRight(a, 22);
				uint maj = (a & b) ^ (a & c) ^ (b & c);
				uint t2 = sigma0 + maj;
				uint sigma1 = RotateRight(e, 6) ^ RotateRight(e, 11) ^ RotateRight(e, 25);
				uint ch = (e & f) ^ (~e & g);
				uint t1 = h + sigma1 + ch + RoundConstants[k] + w[k];
				h = g;
				g = f;
				f = e;
				e = d + t1;
				d = c;
				c = b;
				b = a;
				a = t1 + t2;
			}
			// Adding into State rather than replacing it chains this block onto all earlier ones.
			State[0] += a;
			State[1] += b;
			State[2] += c;
			State[3] += d;
			State[4] += e;
			State[5] += f;
			State[6] += g;
			State[7] += h;
			bufferLength = 0;
		}

		private void Pad()
		{
			// With at most 55 bytes buffered, the 0x80 marker and the 8-byte length still fit in
			// this block.
			if (bufferLength <= 55)
			{
				context.Ⴍ[bufferLength++] = 128;
				while (bufferLength < 56)
				{
					context.Ⴍ[bufferLength++] = 0;
				}
			}
			else
			{
				// Otherwise, say with 60 bytes, the marker goes at index 60 and indexes 61-63 are
				// zeroed before that block is compressed; a second block of 56 zeros then takes
				// the length.
				context.Ⴍ[bufferLength++] = 128;
				while (bufferLength < 64)
				{
					context.Ⴍ[bufferLength++] = 0;
				}
				ProcessBlock();
				while (bufferLength < 56)
				{
					context.Ⴍ[bufferLength++] = 0;
				}
			}
			// The message length in bits, high word context.Ⴓ first, fills bytes 56-63 big-endian.
			context.Ⴍ[56] = (byte)(context.Ⴓ >> 24);
			context.Ⴍ[57] = (byte)(context.Ⴓ >> 16);
			context.Ⴍ[58] = (byte)(context.Ⴓ >> 8);
			context.Ⴍ[59] = (byte)context.Ⴓ;
			context.Ⴍ[60] = (byte)(context.Ⴀ >> 24);
			context.Ⴍ[61] = (byte)(context.Ⴀ >> 16);
			context.Ⴍ[62] = (byte)(context.Ⴀ >> 8);
			context.Ⴍ[63] = (byte)context.Ⴀ;
			ProcessBlock();
		}
	}
}
