/*
 * Static helpers that sample, transform and serialize vectors of 256-coefficient polynomials,
 * keeping coefficients in 0..3328. GenerateMatrix fills a square matrix by rejection sampling from
 * a sponge seeded with the seed plus row and column bytes. SampleNoisePoly draws small
 * coefficients from centered sums of bits in bytes made by DeriveNoiseBytes. The vector methods
 * pass each polynomial to PolyMath, and encoding lays out 384 bytes per polynomial back to back.
 * No state is kept, and the constructor is private.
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
	internal sealed class PolyOps
	{
		private PolyOps()
		{
		}

		public static void PseudoRandomBytes(byte[] output, byte[] input, int offset, int length)
		{
			KeccakSponge.Sha3_512Into(output, input, offset, length);
		}

		public static void ExpandSeed(byte[] output, byte[] input, int offset, int length)
		{
			KeccakSponge.Sha3_256Into(output, input, offset, length);
		}

		private static void DeriveNoiseBytes(byte[] output, byte[] seed, int nonce)
		{
			// Uses only the first 32 seed bytes plus the low byte of nonce, so nonces that differ
			// by 256 give identical output. The output length is set by the caller's buffer, 128
			// or 192 bytes.
			byte[] extendedSeed = new byte[33];

			Array.Copy(seed, 0, extendedSeed, 0, 32);
			extendedSeed[32] = (byte)nonce;

			KeccakSponge.Shake256(output, 0, output.Length, extendedSeed, 0, extendedSeed.Length);
		}

		private static void SampleUniform(Polynomial poly, byte[] seed)
		{
			// 672 bytes is 224 triples, so a refill never splits a triple; pos and used always
			// advance together.
			byte[] buffer = new byte[672];

			KeccakSponge sponge = new KeccakSponge();
			sponge.Init(168);
			sponge.Absorb(seed, 0, seed.Length);
			sponge.Pad(31);

			int pos = 0;
			int used = buffer.Length;
			int count = 0;

			while (count < 256)
			{
				int b0;
				int b1;
				int b2;

				if (used >= buffer.Length)
				{
					sponge.Squeeze(buffer, 0, buffer.Length);
					pos = 0;
					used = 0;
				}

				b0 = buffer[pos++] & 255;
				b1 = buffer[pos++] & 255;
				b2 = buffer[pos++] & 255;

				used += 3;

				// Two 12-bit candidates per triple, each kept only if below 3329. Example: bytes
				// 1, 35, 69 give first = 1 | (3 << 8) = 769 and second = 2 | 1104 = 1106, and both
				// are accepted.
				int first = b0 | ((b1 & 15) << 8);

				if (first < 3329)
				{
					poly.Coefficients[count++] = first;

					// Stops before the second candidate so the last triple cannot write past
					// coefficient 255.
					if (count >= 256)
					{
						break;
					}
				}

				int second = (b1 >> 4) | (b2 << 4);

				if (second < 3329)
				{
					poly.Coefficients[count++] = second;
				}
			}
		}

		private static void SampleCbd2(Polynomial poly, byte[] seed, int nonce)
		{
			byte[] buffer = new byte[128];

			DeriveNoiseBytes(buffer, seed, nonce);

			int pos = 0;
			int index = 0;

			while (index < 256)
			{
				int value = buffer[pos++] & 255;

				// Each byte gives two coefficients in -2..2, each two bits minus two bits;
				// negatives get 3329 added. Example: byte 7 gives 1 and 0; byte 12 gives -2,
				// stored as 3327. 128 bytes fill all 256 coefficients.
				int low = ((value & 1) + ((value >> 1) & 1) - ((value >> 2) & 1) - ((value >> 3) & 1));
				int high = (((value >> 4) & 1) + ((value >> 5) & 1) - ((value >> 6) & 1) - ((value >> 7) & 1));

				poly.Coefficients[index] = low < 0 ? low + 3329 : low;
				poly.Coefficients[index + 1] = high < 0 ? high + 3329 : high;

				index += 2;
			}
		}

		private static void SampleCbd3(Polynomial poly, byte[] seed, int nonce)
		{
			byte[] buffer = new byte[192];

			DeriveNoiseBytes(buffer, seed, nonce);

			int pos = 0;
			int index = 0;

			while (index < 256)
			{
				int b0 = buffer[pos++] & 255;
				int b1 = buffer[pos++] & 255;
				int b2 = buffer[pos++] & 255;

				// Three bytes hold four 6-bit groups, each three bits minus three bits, in -3..3.
				// 64 groups use exactly the 192 bytes.
				int c0 = ((b0 & 1) + ((b0 >> 1) & 1) + ((b0 >> 2) & 1) - ((b0 >> 3) & 1) - ((b0 >> 4) & 1) - ((b0 >> 5) & 1));
				int c1 = (((b0 >> 6) & 1) + ((b0 >> 7) & 1) + (b1 & 1) - ((b1 >> 1) & 1) - ((b1 >> 2) & 1) - ((b1 >> 3) & 1));
				int c2 = (((b1 >> 4) & 1) + ((b1 >> 5) & 1) + ((b1 >> 6) & 1) - ((b1 >> 7) & 1) - (b2 & 1) - ((b2 >> 1) & 1));

				int c3 = (((b2 >> 2) & 1) + ((b2 >> 3) & 1) + ((b2 >> 4) & 1) - ((b2 >> 5) & 1) - ((b2 >> 6) & 1) - ((b2 >> 7) & 1));

				poly.Coefficients[index] = c0 < 0 ? c0 + 3329 : c0;
				poly.Coefficients[index + 1] = c1 < 0 ? c1 + 3329 : c1;
				poly.Coefficients[index + 2] = c2 < 0 ? c2 + 3329 : c2;
				poly.Coefficients[index + 3] = c3 < 0 ? c3 + 3329 : c3;

				index += 4;
			}
		}

		public static void SampleNoisePoly(Polynomial poly, KeyParams parameters, byte[] seed, int nonce, bool useFirstEta)
		{
			// An eta of exactly 3 selects the three-bit sampler; every other value uses the
			// two-bit one.
			int eta = useFirstEta ? parameters.E : parameters.Y;

			if (eta == 3)
			{
				SampleCbd3(poly, seed, nonce);
			}
			else
			{
				SampleCbd2(poly, seed, nonce);
			}
		}

		public static Polynomial[] GenerateMatrix(KeyParams parameters, byte[] seed)
		{
			// Row-major b-by-b layout: entry (row, column) sits at row * b + column, so with b = 3
			// the entry (1, 2) is at index 5.
			Polynomial[] matrix = new Polynomial[parameters.b * parameters.b];
			byte[] extendedSeed = new byte[32 + 1 + 1];

			Array.Copy(seed, 0, extendedSeed, 0, 32);

			int index = 0;

			for (int row = 0; row < parameters.b; row++)
			{
				for (int column = 0; column < parameters.b; column++)
				{
					// Row and column are cast to single bytes at positions 32 and 33 after the
					// first 32 seed bytes.
					extendedSeed[32] = (byte)row;
					extendedSeed[33] = (byte)column;

					var poly = new Polynomial();

					SampleUniform(poly, extendedSeed);

					matrix[index++] = poly;
				}
			}

			return matrix;
		}

		public static void ForwardNttVector(PolyVector vector, int mode)
		{
			for (int index = 0; index < vector.Polys.Length; index++)
			{
				PolyMath.X(vector.Polys[index], mode);
			}
		}

		public static void MapVectorPairs(PolyVector target, PolyVector source)
		{
			for (int index = 0; index < target.Polys.Length; index++)
			{
				PolyMath.k(target.Polys[index], source.Polys[index]);
			}
		}

		public static void InnerProductVectors(PolyVector result, Polynomial[] matrix, PolyVector vector, int rank)
		{
			// Reads the matrix row-major in sequence. The first term of each row goes through
			// PolyMath.W and the rest through PolyMath.b, then PolyMath.l runs once per row.
			int matrixIndex = 0;

			for (int row = 0; row < rank; row++)
			{
				PolyMath.W(result.Polys[row], matrix[matrixIndex++], vector.Polys[0]);

				for (int column = 1; column < rank; column++)
				{
					PolyMath.b(result.Polys[row], matrix[matrixIndex++], vector.Polys[column]);
				}

				PolyMath.l(result.Polys[row]);
			}
		}

		public static void TransposedMatrixVectorMultiply(PolyVector result, Polynomial[] matrix, PolyVector vector, int rank)
		{
			// Reads the matrix transposed as matrix[column * rank + row]. Unlike
			// InnerProductVectors, every term, including the first, goes through PolyMath.b, and
			// there is no PolyMath.l step.
			for (int row = 0; row < rank; row++)
			{
				PolyMath.b(result.Polys[row], matrix[row], vector.Polys[0]);

				for (int column = 1; column < rank; column++)
				{
					PolyMath.b(result.Polys[row], matrix[column * rank + row], vector.Polys[column]);
				}
			}
		}

		public static void EncodeVector(byte[] output, int offset, PolyVector vector)
		{
			// Output must hold offset + 384 bytes per polynomial.
			int position = offset;

			for (int index = 0; index < vector.Polys.Length; index++)
			{
				PolyMath.E(output, position, vector.Polys[index]);

				position += 384;
			}
		}

		public static bool TryDecodeVector(PolyVector vector, byte[] input, int offset)
		{
			// Returns false at the first polynomial that PolyMath.Y rejects, without visiting
			// later ones.
			for (int index = 0, position = offset; index < vector.Polys.Length; index++)
			{
				if (!PolyMath.Y(vector.Polys[index], input, position))
				{
					return false;
				}

				position += 384;
			}

			return true;
		}
	}
}
