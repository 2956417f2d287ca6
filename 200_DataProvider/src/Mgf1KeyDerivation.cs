/*
 * Derives mask bytes from a seed in the MGF1 manner. The seed, followed by a 4-byte big-endian
 * counter, is hashed for counter values 0, 1, 2 and so on. The digests are laid end to end and cut
 * to the requested length. The digest name defaults to SHA1.
 */
using System.Security.Cryptography;
using System;

namespace DataProvider {
	internal sealed class Mgf1KeyDerivation : KeyDerivationBase {
		private string hashName;

		public Mgf1KeyDerivation () : base() {
			hashName = "SHA1";
		}

		public void SetDigestName (string value) {
			if (value == null)
				throw new ArgumentNullException("value");
			hashName = value;
		}

		public override byte[] DeriveKeyBytes(byte[] rgbSeed, int cbReturn) {
			if (rgbSeed == null)
				throw new ArgumentNullException("rgbSeed");

			if (cbReturn < 0)
				throw new ArgumentOutOfRangeException("Argument cannot be neagtive (cbReturn).");

			// A cbReturn of zero skips the loop and returns an empty array.
			byte[] output = new byte[cbReturn];

			HashAlgorithm hash = ArrayUtil.o(hashName);
			byte[] tempCounter = new byte[4];

			// HLen is the number of bytes taken from each round. With HLen 20, a 50-byte request
			// runs three rounds and keeps only 10 bytes of the last digest.
			int HLen = ArrayUtil.n(hash) / 8;

			int count = 0;

			int pos = 0;

			while (pos < cbReturn) {
				// The counter is written most significant byte first, so round 1 uses 00 00 00 01.
				tempCounter[0] = (byte)(count >> 24);
				tempCounter[1] = (byte)(count >> 16);
				tempCounter[2] = (byte)(count >> 8);
				tempCounter[3] = (byte)(count);

				byte[] tempHash = new byte[rgbSeed.Length];
				hash.TransformBlock(rgbSeed, 0, rgbSeed.Length, tempHash, 0);
				hash.TransformFinalBlock(tempCounter, 0, 4);
				byte[] rgbT = ArrayUtil.A(hash);

				if (HLen <= (cbReturn - pos)) {
					Array.Copy(rgbT, 0, output, pos, HLen);
				} else {
					Array.Copy(rgbT, 0, output, pos, (cbReturn - pos));
				}

				// The hash is reset so that each round hashes only the seed and its own counter.
				hash.Initialize();
				count++;

				pos = pos + HLen;
			}

			byte[] keyMaterial;
			keyMaterial = output;

			return keyMaterial;
		}
	}
}
